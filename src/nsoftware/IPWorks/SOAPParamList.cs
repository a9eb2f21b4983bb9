/*
 * Keeps Xmpp.SoapParameter objects in m_List and shows them to callers as SOAPParam wrappers.
 * Input values are reduced to their native parameter by UnwrapHelper before any IList call. Output
 * values are wrapped by WrapHelper, which creates a new SOAPParam sharing the stored native object
 * each time a raw element is read. Every mutating member first tests readOnly and throws
 * NotSupportedException when it is set; SOAPParamEnumerator wraps elements one at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace nsoftware.IPWorks {
  public sealed class SOAPParamList : ICloneable, IList<SOAPParam>, IList {
    /// <summary>
    /// May hold Xmpp.SoapParameter, SOAPParam or null entries; Wrap and Unwrap pass those through
    /// and throw InvalidCastException for anything else.
    /// </summary>
    private IList m_List = null;
    private bool readOnly = false;

    internal SOAPParamList(IList list, bool readOnly) {
      m_List = list;
      this.readOnly = readOnly;
    }

    public void Add(SOAPParam value) {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Add(UnwrapHelper(value));
    }
    public bool Contains(SOAPParam value) {
      return m_List.Contains(UnwrapHelper(value));
    }
    public int IndexOf(SOAPParam value) {
      return m_List.IndexOf(UnwrapHelper(value));
    }
    public void Insert(int index, SOAPParam value) {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Insert(index, UnwrapHelper(value));
    }
    /// <summary>
    /// The return value comes from a Contains check made before the removal, since IList.Remove
    /// itself reports nothing; removing a parameter that was never added returns false.
    /// </summary>
    public bool Remove(SOAPParam value) {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
      bool ret = m_List.Contains(UnwrapHelper(value));
      m_List.Remove(UnwrapHelper(value));
      return ret;
    }
    /// <summary>
    /// Writes from index until the list ends or the array fills, never past the array's end: 3
    /// parameters copied into a length-4 array at index 2 fill slots 2 and 3, and the third is
    /// dropped.
    /// </summary>
    public void CopyTo(SOAPParam[] array, int index) {
      IEnumerator e = GetEnumerator();
      while(e.MoveNext() && index < array.Length) array.SetValue(WrapHelper(e.Current), index++);
    }
    public IEnumerator<SOAPParam> GetEnumerator() {
      return new SOAPParamEnumerator(m_List.GetEnumerator(), Wrap);
    }

    //IList pass-through methods
    public int Add(object value) {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
      return m_List.Add(UnwrapHelper(value));
    }
    public bool Contains(object value) {
      return m_List.Contains(UnwrapHelper(value));
    }
    public int IndexOf(object value) {
      return m_List.IndexOf(UnwrapHelper(value));
    }
    public void Insert(int index, object value) {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Insert(index, UnwrapHelper(value));
    }
    object IList.this[int index] {
      get {
        return WrapHelper(m_List[index]);
      }
      set {
        if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
        m_List[index] = UnwrapHelper(value);
      }
    }
    public void Remove(object value) {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Remove(UnwrapHelper(value));
    }
    public void CopyTo(Array array, int index) {
      IEnumerator e = m_List.GetEnumerator();
      while(e.MoveNext() && index < array.Length) array.SetValue(WrapHelper(e.Current), index++);
    }
    /// <summary>
    /// Performs the wrap operation on an unwrapped param object 
    /// </summary>
    private static object Wrap(object o) {
      // A SOAPParam is returned untouched, so WrapHelper can be applied to already wrapped values;
      // a native parameter gets a new wrapper over the same object, so setting Name or Value on it
      // changes the stored entry.
      if (o is SOAPParam) return o;
      else return new SOAPParam((global::Xmpp.SoapParameter)o);
    }
    /// <summary>
    /// Performs the unwrap operation on a wrapped SOAPParam object
    /// </summary>
    private static object Unwrap(object o) {
      // Reverses Wrap: a native parameter is returned directly, and a SOAPParam yields its own
      // native object; other types fail the cast.
      if (o is global::Xmpp.SoapParameter) return o;
      else return ((SOAPParam)o).Unwrap();
    }
    /// <summary>
    /// Provides NULL-safety for wrapping param objects
    /// </summary>
    private object WrapHelper(object o) {
      return o==null ? null : Wrap(o);
    }
    /// <summary>
    /// Provides NULL-safety for unwrapping param objects
    /// </summary>
    private object UnwrapHelper(object o) {
      return o==null ? null : Unwrap(o);
    }
    public int Count {
      get {	
        return m_List.Count;
      }
    }

    public bool IsSynchronized {
      get {
        return m_List.IsSynchronized;
      }
    }
    public object SyncRoot {
      get {
        return m_List.SyncRoot;
      }
    }
    /// <summary>
    /// This operation adds in bulk to the SOAPParamList
    /// </summary>
    public void AddRange(SOAPParamList coll) {
      // Stores clones rather than the caller's items, and each goes through Add, so a read-only
      // list rejects the call unless coll is empty.
      foreach (SOAPParam item in coll)
        Add((SOAPParam) item.Clone());
    }
    /// <summary>
    /// This operation clears the SOAPParamList
    /// </summary>
    public void Clear() {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Clear();
    }
    public bool IsFixedSize {
      get {
        return m_List.IsFixedSize;
      }
    }
    /// <summary>
    /// Gets whether or not the SOAPParamList is read only 
    /// </summary>
    public bool IsReadOnly {
      get {
        return readOnly;
      }
    }
    /// <summary>
    /// This operation will remove an element from the SOAPParamList given its index
    /// </summary>
    /// <param name="index">Element index</param>
    public void RemoveAt(int index) {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.RemoveAt(index);
    }
    public SOAPParam this[int index] {
      get {
        return (SOAPParam) WrapHelper(m_List[index]);
      }
      set {
        if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
        m_List[index] = UnwrapHelper(value);
      }
    }

    IEnumerator IEnumerable.GetEnumerator() {
      return new global::Xmpp.WrappingEnumerator(m_List.GetEnumerator(), Wrap);
    }

    /// <summary>
    /// This operation clones a SOAPParamList object
    /// </summary> 
    public object Clone() {
      // Copies into a new Xmpp.ObjectList: for each non-null entry the wrapper's Clone result is
      // unwrapped and stored, null entries are stored as null, and readOnly carries over to the
      // copy.
      global::Xmpp.ObjectList arr;
      arr = new global::Xmpp.ObjectList();
      for (int ix = 0; ix < Count; ix++) {
        arr.Add(this[ix] == null ? null : UnwrapHelper(this[ix].Clone()));
      }
      return new SOAPParamList(arr, readOnly);
    }
  }

  /// <summary>
  /// Takes the inner enumerator and a Wrap delegate and wraps the current element only when Current
  /// is read; two reads of Current over a native element give two different SOAPParam objects.
  /// </summary>
  public class SOAPParamEnumerator : IEnumerator<SOAPParam> {
    private global::Xmpp.ValueTransform Wrap;
    private IEnumerator m_Enumerator = null;

    internal SOAPParamEnumerator(IEnumerator enumerator, global::Xmpp.ValueTransform wrap) {
      m_Enumerator = enumerator;
      Wrap = wrap;
    }
    protected object WrapHelper(object o) {
      return o == null ? null : Wrap(o);
    }

    public SOAPParam Current {
      get {
        return (SOAPParam) WrapHelper(m_Enumerator.Current);
      }
    }
    object IEnumerator.Current {
      get {
        return WrapHelper(m_Enumerator.Current);
      }
    }
    /// <summary>
    /// Moves to next element in the enumerator 
    /// </summary>
    /// <returns>True if the enumerator advanced to an element</returns>
    public bool MoveNext() {
      return m_Enumerator.MoveNext();
    }
    /// <summary>
    /// Resets enumerator point to first Element
    /// </summary>
    public void Reset() {
      m_Enumerator.Reset();
    }
    public void Dispose() {
      // Clears the reference only; the inner enumerator is not disposed, and any later use of this
      // enumerator throws NullReferenceException.
      m_Enumerator = null;
    }
  }
}
