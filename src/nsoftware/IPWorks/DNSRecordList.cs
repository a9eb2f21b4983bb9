/*
 * Shows an inner list of engine DnsRecord objects as a typed DNSRecord list. Incoming values are
 * unwrapped to their DnsRecord before any inner-list call. Outgoing values are wrapped on each
 * read, so the inner list never holds the wrappers. The readOnly flag, fixed at construction,
 * guards every change with NotSupportedException. Size and synchronization queries are forwarded
 * to the inner list.
 */
namespace nsoftware.IPWorks {
  using global::Xmpp;
  using System;
  using System.Collections;
  using System.Collections.Generic;

  /// <summary><para>Represents a collection of DNSRecord.</para></summary>
 #region DNSRecordList
 public  sealed class DNSRecordList: ICloneable, IList<DNSRecord>, IEnumerable<DNSRecord>, IList {
    /// <summary>
    /// Stored by reference, so this wrapper and the code that built it work on the same list.
    /// </summary>
    IList m_List = null;

    internal DNSRecordList(IList list, bool readOnly) {
      m_List = list; this.readOnly = readOnly;
    }

    public void Add(DNSRecord value) {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Add(UnwrapHelper(value));
    }

    public bool Contains(DNSRecord value) {
      return m_List.Contains(UnwrapHelper(value));
    }

    public int IndexOf(DNSRecord value) {
      return m_List.IndexOf(UnwrapHelper(value));
    }

    public void Insert(int index, DNSRecord value) {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Insert(index, UnwrapHelper(value));
    }

    public bool Remove(DNSRecord value) {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
      // Checks membership before removing, so the bool says whether a matching DnsRecord existed
      // beforehand.
      bool ret = m_List.Contains(UnwrapHelper(value));
      m_List.Remove(UnwrapHelper(value));
      return ret;
    }

    /// <summary>
    /// Items from GetEnumerator are already DNSRecord, so WrapHelper passes them through. Copying
    /// halts when index reaches array.Length, and later items are skipped.
    /// </summary>
    public void CopyTo(DNSRecord[] array, int index) {
      IEnumerator rator = GetEnumerator();
      while (rator.MoveNext() && index < array.Length)
        array.SetValue(WrapHelper(rator.Current), index++);
    }

    public IEnumerator<DNSRecord> GetEnumerator() {
      return new DNSRecordEnumerator(m_List.GetEnumerator(), new ValueTransform(Wrap));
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
    /// Goes through the raw inner enumerator and wraps each element here instead.
    /// </summary>
    public void CopyTo(Array array, int index) {
      IEnumerator rator = m_List.GetEnumerator();
      while (rator.MoveNext() && index < array.Length)
        array.SetValue(WrapHelper(rator.Current), index++);
    }

    /// <summary>
    /// Creates a fresh DNSRecord around the DnsRecord each time, so the same element read twice is
    /// not reference-equal.
    /// </summary>
    private static object Wrap(object o) {
      if (o is DNSRecord) return o; else return new DNSRecord((DnsRecord)o);
    }

    /// <summary>
    /// Reduces a DNSRecord to its DnsRecord, so lookups match on the engine record rather than on
    /// the wrapper.
    /// </summary>
    private static object Unwrap(object o) {
      if (o is DnsRecord) return o; else return ((DNSRecord)o).Unwrap();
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

    public void AddRange(DNSRecordList coll) {
      // Adds clones rather than the caller's records, since DNSRecord.Clone clones the DnsRecord
      // underneath. A read-only target throws on the first Add.
      foreach (DNSRecord item in coll) Add((DNSRecord)item.Clone());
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

    public DNSRecord this[int index] {
      get {
        return (DNSRecord)WrapHelper(m_List[index]);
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
        // Each element is copied through DNSRecord.Clone, which clones the DnsRecord, and the copy
        // is stored unwrapped. Nulls are kept as null, and the new list inherits readOnly.
        list.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
      }
      return new DNSRecordList(list, readOnly);
    }
 }
 
 #endregion
}
