/*
 * Presents a list of engine Xmpp.RssItem objects as a typed list of RSSItem wrappers. Items stay
 * unwrapped in m_List: writes go through UnwrapHelper and reads go through WrapHelper, so a raw
 * element gets a new RSSItem on every read. The readOnly flag, set by the internal constructor,
 * makes every mutating member throw NotSupportedException before m_List is touched.
 * RSSItemEnumerator applies the same wrapping while the caller walks m_List.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace nsoftware.IPWorks {
  public sealed class RSSItemList : ICloneable, IList<RSSItem>, IList {
    /// <summary>
    /// Elements must be Xmpp.RssItem, RSSItem or null; Wrap and Unwrap cast anything else and throw
    /// InvalidCastException.
    /// </summary>
    private IList m_List = null;
    private bool readOnly = false;

    internal RSSItemList(IList list, bool readOnly) {
      m_List = list;
      this.readOnly = readOnly;
    }

    public void Add(RSSItem value) {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Add(UnwrapHelper(value));
    }
    public bool Contains(RSSItem value) {
      return m_List.Contains(UnwrapHelper(value));
    }
    public int IndexOf(RSSItem value) {
      return m_List.IndexOf(UnwrapHelper(value));
    }
    public void Insert(int index, RSSItem value) {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Insert(index, UnwrapHelper(value));
    }
    /// <summary>
    /// IList.Remove returns nothing, so Contains runs first to report whether a match existed;
    /// removing an absent item returns false and leaves m_List unchanged.
    /// </summary>
    public bool Remove(RSSItem value) {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
      bool ret = m_List.Contains(UnwrapHelper(value));
      m_List.Remove(UnwrapHelper(value));
      return ret;
    }
    /// <summary>
    /// Stops silently once the array is full: five items copied into a length-3 array at index 1
    /// fill slots 1 and 2 and drop the rest. RSSItemEnumerator already yields RSSItem, which
    /// WrapHelper returns as is.
    /// </summary>
    public void CopyTo(RSSItem[] array, int index) {
      IEnumerator e = GetEnumerator();
      while(e.MoveNext() && index < array.Length) array.SetValue(WrapHelper(e.Current), index++);
    }
    public IEnumerator<RSSItem> GetEnumerator() {
      return new RSSItemEnumerator(m_List.GetEnumerator(), Wrap);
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
    /// Performs the wrap operation on an unwrapped rssitem object 
    /// </summary>
    private static object Wrap(object o) {
      // Wrapping twice is harmless because an RSSItem comes back unchanged; a raw item gets a
      // fresh wrapper, so two reads of one slot return two distinct RSSItem objects.
      if (o is RSSItem) return o;
      else return new RSSItem((global::Xmpp.RssItem)o);
    }
    /// <summary>
    /// Performs the unwrap operation on a wrapped RSSItem object
    /// </summary>
    private static object Unwrap(object o) {
      // Inverse of Wrap: a raw item passes through and any other value is cast to RSSItem, so
      // Add((object)"text") throws InvalidCastException.
      if (o is global::Xmpp.RssItem) return o;
      else return ((RSSItem)o).Unwrap();
    }
    /// <summary>
    /// Provides NULL-safety for wrapping rssitem objects
    /// </summary>
    private object WrapHelper(object o) {
      return o==null ? null : Wrap(o);
    }
    /// <summary>
    /// Provides NULL-safety for unwrapping rssitem objects
    /// </summary>
    private object UnwrapHelper(object o) {
      // Null maps to null, so null slots can be stored, are returned as null by the indexer and
      // survive Clone.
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
    /// This operation adds in bulk to the RSSItemList
    /// </summary>
    public void AddRange(RSSItemList coll) {
      // Adds a clone of each item rather than the item itself, through Add, so a read-only target
      // throws on the first item and an empty coll changes nothing.
      foreach (RSSItem item in coll)
        Add((RSSItem) item.Clone());
    }
    /// <summary>
    /// This operation clears the RSSItemList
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
    /// Gets whether or not the RSSItemList is read only 
    /// </summary>
    public bool IsReadOnly {
      get {
        return readOnly;
      }
    }
    /// <summary>
    /// This operation will remove an element from the RSSItemList given its index
    /// </summary>
    /// <param name="index">Element index</param>
    public void RemoveAt(int index) {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.RemoveAt(index);
    }
    public RSSItem this[int index] {
      get {
        return (RSSItem) WrapHelper(m_List[index]);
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
    /// This operation clones a RSSItemList object
    /// </summary> 
    public object Clone() {
      // The copy always lands in a new Xmpp.ObjectList, whatever type m_List was. Each non-null
      // item is replaced by its wrapper's Clone, unwrapped before storing, and nulls stay null.
      // The readOnly flag carries over, so a clone of a read-only list is read-only too.
      global::Xmpp.ObjectList arr;
      arr = new global::Xmpp.ObjectList();
      for (int ix = 0; ix < Count; ix++) {
        arr.Add(this[ix] == null ? null : UnwrapHelper(this[ix].Clone()));
      }
      return new RSSItemList(arr, readOnly);
    }
  }

  /// <summary>
  /// Applies the Wrap delegate on each read of Current, so wrapping happens only on demand and two
  /// reads over a raw element yield two different wrappers.
  /// </summary>
  public class RSSItemEnumerator : IEnumerator<RSSItem> {
    private global::Xmpp.ValueTransform Wrap;
    private IEnumerator m_Enumerator = null;

    internal RSSItemEnumerator(IEnumerator enumerator, global::Xmpp.ValueTransform wrap) {
      m_Enumerator = enumerator;
      Wrap = wrap;
    }
    protected object WrapHelper(object o) {
      return o == null ? null : Wrap(o);
    }

    public RSSItem Current {
      get {
        return (RSSItem) WrapHelper(m_Enumerator.Current);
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
      // Only drops the reference without disposing the inner enumerator; any later MoveNext, Reset
      // or Current throws NullReferenceException.
      m_Enumerator = null;
    }
  }
}
