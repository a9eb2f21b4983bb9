namespace nsoftware.IPWorks {
  using System;
  using System.Collections;
  using System.Collections.Generic;

  /// <summary>
  /// A list of public records over a list of engine values: items are wrapped on each read and
  /// unwrapped on each write. A read-only list refuses changes.
  /// </summary>
  public abstract class RecordList<T> : IList<T>, IList, ICloneable where T : class, ICloneable {
    /// <summary>
    /// Holds engine values, not public wrappers. Clone replaces it, so a copy never shares it.
    /// </summary>
    internal IList m_List;
    private bool readOnly;

    /// <summary>
    /// The read-only flag is fixed at construction. Nothing here changes it later.
    /// </summary>
    internal RecordList(IList list, bool readOnly) { m_List = list; this.readOnly = readOnly; }

    internal abstract T Wrap(object o);
    internal abstract object Unwrap(T o);

    /// <summary>
    /// Called first in every mutator, so a read-only list throws before m_List is touched.
    /// </summary>
    private void Check() { if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only."); }
    /// <summary>
    /// Null maps to null without calling Unwrap. Through IList, a value that is not a T throws
    /// InvalidCastException at this cast.
    /// </summary>
    private object U(object o) { return o == null ? null : Unwrap((T) o); }
    /// <summary>
    /// Null engine entries read back as null rather than as an empty wrapper.
    /// </summary>
    private T Wr(object o) { return o == null ? null : Wrap(o); }

    /// <summary>
    /// Each read builds a new wrapper, so two reads of the same index return different objects.
    /// </summary>
    public T this[int index] { get { return Wr(m_List[index]); } set { Check(); m_List[index] = U(value); } }
    object IList.this[int index] { get { return this[index]; } set { this[index] = (T) value; } }
    public int Count { get { return m_List.Count; } }
    public bool IsReadOnly { get { return readOnly; } }
    public bool IsFixedSize { get { return m_List.IsFixedSize; } }
    public bool IsSynchronized { get { return m_List.IsSynchronized; } }
    public object SyncRoot { get { return m_List.SyncRoot; } }

    public void Add(T value) { Check(); m_List.Add(U(value)); }
    int IList.Add(object value) { Check(); return m_List.Add(U(value)); }
    /// <summary>
    /// The match is decided by the engine items' equality, not wrapper identity. For example, new
    /// Header("A", "b") wraps a fresh entry and only matches if the engine entry type compares
    /// equal.
    /// </summary>
    public bool Contains(T value) { return m_List.Contains(U(value)); }
    bool IList.Contains(object value) { return Contains((T) value); }
    public int IndexOf(T value) { return m_List.IndexOf(U(value)); }
    int IList.IndexOf(object value) { return IndexOf((T) value); }
    public void Insert(int index, T value) { Check(); m_List.Insert(index, U(value)); }
    void IList.Insert(int index, object value) { Insert(index, (T) value); }
    /// <summary>
    /// The result is taken before removal, so it reports whether a match existed. m_List.Remove
    /// gives no such result.
    /// </summary>
    public bool Remove(T value) { Check(); bool had = Contains(value); m_List.Remove(U(value)); return had; }
    void IList.Remove(object value) { Remove((T) value); }
    public void RemoveAt(int index) { Check(); m_List.RemoveAt(index); }
    public void Clear() { Check(); m_List.Clear(); }

    /// <summary>
    /// Stops at the end of the array instead of throwing. For example, 5 items copied into a 4-slot
    /// array at index 2 fill slots 2 and 3, and the last 3 are dropped.
    /// </summary>
    public void CopyTo(T[] array, int index) { foreach (T item in this) { if (index >= array.Length) break; array[index++] = item; } }
    void ICollection.CopyTo(Array array, int index) { foreach (T item in this) { if (index >= array.Length) break; array.SetValue(item, index++); } }

    /// <summary>
    /// Wraps items lazily. Changing m_List during enumeration follows the rules of m_List's own
    /// enumerator.
    /// </summary>
    public IEnumerator<T> GetEnumerator() { foreach (object o in m_List) yield return Wr(o); }
    IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

    /// <summary>A copy of the list holding copies of the items.</summary>
    public object Clone() {
      // MemberwiseClone carries the read-only flag over, so a copy of a read-only list is
      // read-only too.
      RecordList<T> copy = (RecordList<T>) MemberwiseClone();
      copy.m_List = new global::Xmpp.ObjectList();
      // Each item is cloned before unwrapping, so the copy's engine entries are new objects. Null
      // items stay null.
      foreach (T item in this) copy.m_List.Add(U(item == null ? null : item.Clone()));
      return copy;
    }
  }

  public sealed class MessageRecipientList : RecordList<MessageRecipient> {
    internal MessageRecipientList(IList list, bool readOnly) : base(list, readOnly) {}
    /// <summary>
    /// An element that is not an Identity throws InvalidCastException on read.
    /// </summary>
    internal override MessageRecipient Wrap(object o) { return new MessageRecipient((global::Xmpp.Identity) o); }
    internal override object Unwrap(MessageRecipient o) { return o.Unwrap(); }
  }

  public sealed class HeaderList : RecordList<Header> {
    internal HeaderList(IList list, bool readOnly) : base(list, readOnly) {}
    internal override Header Wrap(object o) { return new Header((global::Xmpp.HeaderEntry) o); }
    /// <summary>
    /// Returns the wrapped entry itself, so the list and the Header share one HeaderEntry.
    /// </summary>
    internal override object Unwrap(Header o) { return o.obj; }
  }

  /// <summary>One message header: its field name and value.</summary>
  public class Header : ICloneable {
    internal global::Xmpp.HeaderEntry obj;
    internal Header(global::Xmpp.HeaderEntry obj) { this.obj = obj; }
    public Header(string field, string value) { obj = new global::Xmpp.HeaderEntry(field, value); }
    /// <summary>
    /// Field and Value are read from the entry on each call. With no setters, a Header cannot be
    /// changed through this class.
    /// </summary>
    public string Field { get { return obj.GetName(); } }
    public string Value { get { return obj.y(); } }
    /// <summary>
    /// Builds a new entry from the current name and value, so the clone shares nothing with the
    /// original.
    /// </summary>
    public object Clone() { return new Header(obj.GetName(), obj.y()); }
  }
}
