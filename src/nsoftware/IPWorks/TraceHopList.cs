/*
 * Exposes stored Xmpp.NativeTraceHop objects as TraceHop wrappers through both IList<TraceHop> and
 * IList. m_List keeps the native objects; UnwrapHelper converts incoming values, and WrapHelper
 * builds a new TraceHop over the stored native hop on each read of a raw element. A readOnly flag
 * given to the internal constructor makes every mutating member throw NotSupportedException. Typed
 * enumeration goes through TraceHopEnumerator, which is handed the same Wrap transform.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace nsoftware.IPWorks {
  public sealed class TraceHopList : ICloneable, IList<TraceHop>, IList {
    private IList m_List = null;
    /// <summary>
    /// Fixed at construction and preserved by Clone; only this flag, not m_List's IsReadOnly,
    /// decides whether mutation throws.
    /// </summary>
    private bool readOnly = false;

    internal TraceHopList(IList list, bool readOnly) {
      m_List = list;
      this.readOnly = readOnly;
    }

    public void Add(TraceHop value) {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Add(UnwrapHelper(value));
    }
    public bool Contains(TraceHop value) {
      return m_List.Contains(UnwrapHelper(value));
    }
    public int IndexOf(TraceHop value) {
      return m_List.IndexOf(UnwrapHelper(value));
    }
    public void Insert(int index, TraceHop value) {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Insert(index, UnwrapHelper(value));
    }
    /// <summary>
    /// Because IList.Remove has no return value, presence is checked with Contains first; the
    /// result is true only if a match existed before removal.
    /// </summary>
    public bool Remove(TraceHop value) {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
      bool ret = m_List.Contains(UnwrapHelper(value));
      m_List.Remove(UnwrapHelper(value));
      return ret;
    }
    /// <summary>
    /// Copies until either side runs out, without throwing for a short array: 2 hops copied into a
    /// length-5 array at index 4 fill slot 4 only.
    /// </summary>
    public void CopyTo(TraceHop[] array, int index) {
      IEnumerator e = GetEnumerator();
      while(e.MoveNext() && index < array.Length) array.SetValue(WrapHelper(e.Current), index++);
    }
    public IEnumerator<TraceHop> GetEnumerator() {
      return new TraceHopEnumerator(m_List.GetEnumerator(), Wrap);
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
    /// Performs the wrap operation on an unwrapped hop object 
    /// </summary>
    private static object Wrap(object o) {
      // An existing TraceHop is passed back untouched; a native hop is cast and wrapped anew, so
      // each read creates a separate wrapper that shares the one stored hop.
      if (o is TraceHop) return o;
      else return new TraceHop((global::Xmpp.NativeTraceHop)o);
    }
    /// <summary>
    /// Performs the unwrap operation on a wrapped TraceHop object
    /// </summary>
    private static object Unwrap(object o) {
      // A native hop passes through and a TraceHop gives up the native object it holds; any other
      // type throws InvalidCastException.
      if (o is global::Xmpp.NativeTraceHop) return o;
      else return ((TraceHop)o).Unwrap();
    }
    /// <summary>
    /// Provides NULL-safety for wrapping hop objects
    /// </summary>
    private object WrapHelper(object o) {
      return o==null ? null : Wrap(o);
    }
    /// <summary>
    /// Provides NULL-safety for unwrapping hop objects
    /// </summary>
    private object UnwrapHelper(object o) {
      // Null stays null, so null hops can be added, read and cloned.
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
    /// This operation adds in bulk to the TraceHopList
    /// </summary>
    public void AddRange(TraceHopList coll) {
      // Each source hop is cloned and the clone goes through Add, so a read-only target throws on
      // the first hop and an empty coll adds nothing.
      foreach (TraceHop item in coll)
        Add((TraceHop) item.Clone());
    }
    /// <summary>
    /// This operation clears the TraceHopList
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
    /// Gets whether or not the TraceHopList is read only 
    /// </summary>
    public bool IsReadOnly {
      get {
        return readOnly;
      }
    }
    /// <summary>
    /// This operation will remove an element from the TraceHopList given its index
    /// </summary>
    /// <param name="index">Element index</param>
    public void RemoveAt(int index) {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.RemoveAt(index);
    }
    public TraceHop this[int index] {
      get {
        return (TraceHop) WrapHelper(m_List[index]);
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
    /// This operation clones a TraceHopList object
    /// </summary> 
    public object Clone() {
      // The copy is always a new Xmpp.ObjectList holding native hops: each non-null hop's wrapper
      // Clone is unwrapped, nulls stay null, and the copy keeps readOnly.
      global::Xmpp.ObjectList arr;
      arr = new global::Xmpp.ObjectList();
      for (int ix = 0; ix < Count; ix++) {
        // Reads each slot once into a local, so only one wrapper is built per entry before
        // cloning.
        TraceHop hop = this[ix];
        arr.Add(hop == null ? null : UnwrapHelper(hop.Clone()));
      }
      return new TraceHopList(arr, readOnly);
    }
  }
}
