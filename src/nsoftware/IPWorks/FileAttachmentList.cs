/*
 * Exposes an inner list of engine MimePart objects as a typed FileAttachment list. Values passed
 * in are unwrapped to their MimePart before the inner list sees them. Values read out are wrapped
 * again on each access. When readOnly is set, every method that changes contents throws
 * NotSupportedException before touching the list. Count, IsFixedSize and the synchronization
 * members come from the inner list.
 */
namespace nsoftware.IPWorks {
  using global::Xmpp;
  using System;
  using System.Collections;
  using System.Collections.Generic;

  /// <summary><para>Represents a collection of FileAttachment.</para></summary>
 #region FileAttachmentList
 public  sealed class FileAttachmentList: ICloneable, IList<FileAttachment>, IEnumerable<FileAttachment>, IList {
    /// <summary>
    /// Holds the caller's list itself, not a copy, so contents are shared with whatever created
    /// this wrapper.
    /// </summary>
    IList m_List = null;

    internal FileAttachmentList(IList list, bool readOnly) {
      m_List = list; this.readOnly = readOnly;
    }

    public void Add(FileAttachment value) {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Add(UnwrapHelper(value));
    }

    public bool Contains(FileAttachment value) {
      return m_List.Contains(UnwrapHelper(value));
    }

    public int IndexOf(FileAttachment value) {
      return m_List.IndexOf(UnwrapHelper(value));
    }

    public void Insert(int index, FileAttachment value) {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Insert(index, UnwrapHelper(value));
    }

    public bool Remove(FileAttachment value) {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
      // The earlier Contains call lets the method report whether the MimePart was present, which
      // IList.Remove cannot.
      bool ret = m_List.Contains(UnwrapHelper(value));
      m_List.Remove(UnwrapHelper(value));
      return ret;
    }

    /// <summary>
    /// Enumerated items are already FileAttachment, so WrapHelper returns them as they are. The
    /// loop also ends at array.Length, so a short array receives only the first items.
    /// </summary>
    public void CopyTo(FileAttachment[] array, int index) {
      IEnumerator rator = GetEnumerator();
      while (rator.MoveNext() && index < array.Length)
        array.SetValue(WrapHelper(rator.Current), index++);
    }

    public IEnumerator<FileAttachment> GetEnumerator() {
      return new FileAttachmentEnumerator(m_List.GetEnumerator(), new ValueTransform(Wrap));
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
    /// Uses the inner list's enumerator, so wrapping is done here per element.
    /// </summary>
    public void CopyTo(Array array, int index) {
      IEnumerator rator = m_List.GetEnumerator();
      while (rator.MoveNext() && index < array.Length)
        array.SetValue(WrapHelper(rator.Current), index++);
    }

    /// <summary>
    /// Each call makes a new FileAttachment over the MimePart, so wrappers from separate reads are
    /// different objects over the same part.
    /// </summary>
    private static object Wrap(object o) {
      if (o is FileAttachment) return o; else return new FileAttachment((MimePart)o);
    }

    /// <summary>
    /// Takes a FileAttachment back to its MimePart, which is what the inner list stores and
    /// compares against.
    /// </summary>
    private static object Unwrap(object o) {
      if (o is MimePart) return o; else return ((FileAttachment)o).Unwrap();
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

    public void AddRange(FileAttachmentList coll) {
      // Each attachment is cloned first, and FileAttachment.Clone clones its MimePart, so the
      // lists do not share parts. A read-only list throws on the first Add.
      foreach (FileAttachment item in coll) Add((FileAttachment)item.Clone());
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

    public FileAttachment this[int index] {
      get {
        return (FileAttachment)WrapHelper(m_List[index]);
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
        // Non-null elements are cloned through FileAttachment.Clone and stored as MimePart. Nulls
        // remain null, and readOnly carries over to the copy.
        list.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
      }
      return new FileAttachmentList(list, readOnly);
    }
 }
 
 #endregion
}
