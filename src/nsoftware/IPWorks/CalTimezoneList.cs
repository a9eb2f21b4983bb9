/*
 * Presents an inner list of engine VTimeZone objects as a typed CalTimezone list that may be
 * read-only. Writes and lookups unwrap a CalTimezone to its VTimeZone before they reach the inner
 * list. Reads wrap whatever the list holds, so callers only see wrappers. Every mutating member
 * checks readOnly first and throws NotSupportedException. Count and the synchronization properties
 * are forwarded to the inner list.
 */
namespace nsoftware.IPWorks {
  using global::Xmpp;
  using System;
  using System.Collections;
  using System.Collections.Generic;

  /// <summary><para>Represents a collection of CalTimezone.</para></summary>
 #region CalTimezoneList
 public  sealed class CalTimezoneList: ICloneable, IList<CalTimezone>, IEnumerable<CalTimezone>, IList {
    /// <summary>
    /// Kept by reference and not copied, so changes made here and by any other holder of the same
    /// list are visible to each other.
    /// </summary>
    IList m_List = null;

    internal CalTimezoneList(IList list, bool readOnly) {
      m_List = list; this.readOnly = readOnly;
    }

    public void Add(CalTimezone value) {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Add(UnwrapHelper(value));
    }

    public bool Contains(CalTimezone value) {
      return m_List.Contains(UnwrapHelper(value));
    }

    public int IndexOf(CalTimezone value) {
      return m_List.IndexOf(UnwrapHelper(value));
    }

    public void Insert(int index, CalTimezone value) {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Insert(index, UnwrapHelper(value));
    }

    public bool Remove(CalTimezone value) {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
      // Contains runs first so the result says whether the value was present before removal,
      // because IList.Remove returns nothing.
      bool ret = m_List.Contains(UnwrapHelper(value));
      m_List.Remove(UnwrapHelper(value));
      return ret;
    }

    /// <summary>
    /// The typed enumerator has already wrapped each item, and WrapHelper then returns it unchanged
    /// because Wrap passes a CalTimezone through. Copying stops at the end of the array, so surplus
    /// items are dropped without an error.
    /// </summary>
    public void CopyTo(CalTimezone[] array, int index) {
      IEnumerator rator = GetEnumerator();
      while (rator.MoveNext() && index < array.Length)
        array.SetValue(WrapHelper(rator.Current), index++);
    }

    public IEnumerator<CalTimezone> GetEnumerator() {
      return new CalTimezoneEnumerator(m_List.GetEnumerator(), new ValueTransform(Wrap));
    }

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

    /// <summary>
    /// Reads the inner list directly and wraps each raw element itself, so nulls stay null in the
    /// array.
    /// </summary>
    public void CopyTo(Array array, int index) {
      IEnumerator rator = m_List.GetEnumerator();
      while (rator.MoveNext() && index < array.Length)
        array.SetValue(WrapHelper(rator.Current), index++);
    }

    /// <summary>
    /// Builds a new CalTimezone on every read, so reading one index twice gives two distinct
    /// wrappers over the same VTimeZone.
    /// </summary>
    private static object Wrap(object o) {
      if (o is CalTimezone) return o; else return new CalTimezone((VTimeZone)o);
    }

    /// <summary>
    /// The reverse of Wrap. Because of it, Contains, IndexOf and Remove compare the engine objects
    /// rather than the wrapper instances.
    /// </summary>
    private static object Unwrap(object o) {
      if (o is VTimeZone) return o; else return ((CalTimezone)o).Unwrap();
    }

    private object WrapHelper(object o) {
      return o == null ? null : Wrap(o);
    }

    private object UnwrapHelper(object o) {
      return o == null ? null : Unwrap(o);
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
    /// Each item is cloned before it is added, so the two lists share no elements. On a read-only
    /// target the first Add throws.
    /// </summary>
    public void AddRange(CalTimezoneList coll) {
      foreach (CalTimezone item in coll) Add((CalTimezone)item.Clone());
    }

    public void Clear() {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Clear();
    }

    public bool IsFixedSize {
      get {
        return m_List.IsFixedSize;
      }
    }

    public bool IsReadOnly {
      get {
        return readOnly;
      }
    }

    public void RemoveAt(int index) {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.RemoveAt(index);
    }

    public CalTimezone this[int index] {
      get {
        return (CalTimezone)WrapHelper(m_List[index]);
      }
      set {
        if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
        m_List[index] = UnwrapHelper(value);
      }
    }

    IEnumerator IEnumerable.GetEnumerator() {
      return new WrappingEnumerator(m_List.GetEnumerator(), new ValueTransform(Wrap));
    }

    private bool readOnly = false;

    public object Clone() {
      ObjectList list = new ObjectList();
      for (int i = 0; i < Count; i++) {
        // Each non-null element is cloned and stored unwrapped, and nulls stay null. The new list
        // keeps this list's readOnly flag.
        list.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
      }
      return new CalTimezoneList(list, readOnly);
    }
 }
 
 #endregion
}
