/*
 * Exposes a list of Xmpp.NativeSmppRecipient objects as SMPPRecipient wrappers while storing only
 * the native objects in m_List. Each incoming value is unwrapped by UnwrapHelper before any IList
 * call, so Contains and IndexOf compare native objects. Each outgoing value is wrapped by
 * WrapHelper, which builds a new SMPPRecipient sharing the stored native instance. When readOnly
 * is set, each mutating member throws NotSupportedException; SMPPRecipientEnumerator wraps
 * elements as enumeration proceeds.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace nsoftware.IPWorks {
  public sealed class SMPPRecipientList : ICloneable, IList<SMPPRecipient>, IList {
    private IList m_List = null;
    /// <summary>
    /// Chosen once at construction and carried into clones; IsReadOnly returns it and ignores
    /// m_List's own IsReadOnly.
    /// </summary>
    private bool readOnly = false;

    internal SMPPRecipientList(IList list, bool readOnly) {
      m_List = list;
      this.readOnly = readOnly;
    }

    public void Add(SMPPRecipient value) {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Add(UnwrapHelper(value));
    }
    public bool Contains(SMPPRecipient value) {
      return m_List.Contains(UnwrapHelper(value));
    }
    public int IndexOf(SMPPRecipient value) {
      return m_List.IndexOf(UnwrapHelper(value));
    }
    public void Insert(int index, SMPPRecipient value) {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Insert(index, UnwrapHelper(value));
    }
    /// <summary>
    /// Contains is checked before the void IList.Remove so the caller learns whether anything
    /// matched; a missing recipient returns false.
    /// </summary>
    public bool Remove(SMPPRecipient value) {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
      bool ret = m_List.Contains(UnwrapHelper(value));
      m_List.Remove(UnwrapHelper(value));
      return ret;
    }
    /// <summary>
    /// Copies from index onward until either the list or the array runs out, with no exception for
    /// a short array: a list of 4 copied into a length-2 array at index 0 fills both slots and
    /// drops 2 items.
    /// </summary>
    public void CopyTo(SMPPRecipient[] array, int index) {
      IEnumerator e = GetEnumerator();
      while(e.MoveNext() && index < array.Length) array.SetValue(WrapHelper(e.Current), index++);
    }
    public IEnumerator<SMPPRecipient> GetEnumerator() {
      return new SMPPRecipientEnumerator(m_List.GetEnumerator(), Wrap);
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
    /// Performs the wrap operation on an unwrapped recipient object 
    /// </summary>
    private static object Wrap(object o) {
      // A value that is already an SMPPRecipient is returned as is; a native recipient gets a new
      // wrapper that shares it, so setting Address on that wrapper changes the stored recipient.
      if (o is SMPPRecipient) return o;
      else return new SMPPRecipient((global::Xmpp.NativeSmppRecipient)o);
    }
    /// <summary>
    /// Performs the unwrap operation on a wrapped SMPPRecipient object
    /// </summary>
    private static object Unwrap(object o) {
      // A native recipient passes through; any other non-null value must be an SMPPRecipient,
      // whose Unwrap returns its own native object, or the cast throws InvalidCastException.
      if (o is global::Xmpp.NativeSmppRecipient) return o;
      else return ((SMPPRecipient)o).Unwrap();
    }
    /// <summary>
    /// Provides NULL-safety for wrapping recipient objects
    /// </summary>
    private object WrapHelper(object o) {
      return o==null ? null : Wrap(o);
    }
    /// <summary>
    /// Provides NULL-safety for unwrapping recipient objects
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
    /// This operation adds in bulk to the SMPPRecipientList
    /// </summary>
    public void AddRange(SMPPRecipientList coll) {
      // Each source item is cloned before Add, so the native object stored is the one from the
      // clone, not the source's; Add's read-only check applies to every item.
      foreach (SMPPRecipient item in coll)
        Add((SMPPRecipient) item.Clone());
    }
    /// <summary>
    /// This operation clears the SMPPRecipientList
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
    /// Gets whether or not the SMPPRecipientList is read only 
    /// </summary>
    public bool IsReadOnly {
      get {
        return readOnly;
      }
    }
    /// <summary>
    /// This operation will remove an element from the SMPPRecipientList given its index
    /// </summary>
    /// <param name="index">Element index</param>
    public void RemoveAt(int index) {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.RemoveAt(index);
    }
    public SMPPRecipient this[int index] {
      get {
        return (SMPPRecipient) WrapHelper(m_List[index]);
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
    /// This operation clones a SMPPRecipientList object
    /// </summary> 
    public object Clone() {
      global::Xmpp.ObjectList arr;
      arr = new global::Xmpp.ObjectList();
      // Builds the copy in a new Xmpp.ObjectList regardless of m_List's type. Each non-null entry
      // is cloned through its wrapper, then unwrapped so the new list holds native objects, and
      // nulls are copied as null. The copy inherits readOnly.
      for (int ix = 0; ix < Count; ix++) {
        arr.Add(this[ix] == null ? null : UnwrapHelper(this[ix].Clone()));
      }
      return new SMPPRecipientList(arr, readOnly);
    }
  }

  /// <summary>
  /// Wraps lazily: each read of Current passes the inner enumerator's element through the Wrap
  /// delegate, so every read makes a new wrapper for a native element.
  /// </summary>
  public class SMPPRecipientEnumerator : IEnumerator<SMPPRecipient> {
    private global::Xmpp.ValueTransform Wrap;
    private IEnumerator m_Enumerator = null;

    internal SMPPRecipientEnumerator(IEnumerator enumerator, global::Xmpp.ValueTransform wrap) {
      m_Enumerator = enumerator;
      Wrap = wrap;
    }
    protected object WrapHelper(object o) {
      return o == null ? null : Wrap(o);
    }

    public SMPPRecipient Current {
      get {
        return (SMPPRecipient) WrapHelper(m_Enumerator.Current);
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
      // Releases only the reference; the inner enumerator is left undisposed, and calls made after
      // this throw NullReferenceException.
      m_Enumerator = null;
    }
  }
}
