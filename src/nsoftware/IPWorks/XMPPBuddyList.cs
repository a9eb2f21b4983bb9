/*
 * Presents an untyped list of PresenceInfo objects as a list of XMPPBuddy wrappers. Each write or
 * lookup unwraps its argument to the underlying PresenceInfo first, so Contains, IndexOf and
 * Remove compare those objects rather than wrappers. Each read wraps again, so a stored
 * PresenceInfo yields a fresh XMPPBuddy every time. A read-only flag set at construction makes
 * every mutating member, including AddRange, throw NotSupportedException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using nsoftware.IPWorks;
using Xmpp;

namespace nsoftware.IPWorks {
	public sealed class XMPPBuddyList: IList<XMPPBuddy>, ICloneable, IList {
		private IList m_List = null;
		private bool readOnly = false;

		/// <summary>
		/// The list is stored by reference, not copied; edits here and by the creator affect the
		/// same storage.
		/// </summary>
		internal XMPPBuddyList(IList list, bool readOnly) {
			m_List = list;
			this.readOnly = readOnly;
		}

		public void Add(XMPPBuddy value) {
			// Checking the flag before the backing call means a refused write changes nothing.
			if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Add(UnwrapHelper(value));
		}

		public bool Contains(XMPPBuddy value) {
			// Null is passed on as null; otherwise the search runs on the unwrapped PresenceInfo.
			return m_List.Contains(UnwrapHelper(value));
		}

		public int IndexOf(XMPPBuddy value) {
			return m_List.IndexOf(UnwrapHelper(value));
		}

		public void Insert(int index, XMPPBuddy value) {
			if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Insert(index, UnwrapHelper(value));
		}

		public bool Remove(XMPPBuddy value) {
			if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
			// Contains runs first because IList.Remove returns nothing; the result tells whether
			// an element was removed.
			bool result = m_List.Contains(UnwrapHelper(value));
			m_List.Remove(UnwrapHelper(value));
			return result;
		}

		public void CopyTo(XMPPBuddy[] array, int index) {
			// The typed enumerator already yields XMPPBuddy, which Wrap leaves unchanged. Copying
			// ends when either the source or the array runs out, without an exception: 3 items
			// into a length-5 array at index 4 copies 1.
			IEnumerator e = GetEnumerator();
			while (e.MoveNext() && index < array.Length) array.SetValue(WrapHelper(e.Current), index++);
		}

		public IEnumerator<XMPPBuddy> GetEnumerator() {
			// A new delegate over the static Wrap is built for every enumerator.
			return new XMPPBuddyEnumerator(m_List.GetEnumerator(), new ValueTransform(Wrap));
		}

		/// <summary>
		/// Returns the index the backing list reports for the new element.
		/// </summary>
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
		/// Enumerates the backing list directly and wraps each item, stopping by the same rule as
		/// the typed CopyTo.
		/// </summary>
		public void CopyTo(Array array, int index) {
			IEnumerator e = m_List.GetEnumerator();
			while (e.MoveNext() && index < array.Length) array.SetValue(WrapHelper(e.Current), index++);
		}

		/// <summary>
		/// An XMPPBuddy passes through, making double wrapping harmless; any other non-null value
		/// must be a PresenceInfo or the cast throws InvalidCastException.
		/// </summary>
		private static object Wrap(object o) {
			if (o is XMPPBuddy) return o;
			return new XMPPBuddy((PresenceInfo) o);
		}

		/// <summary>
		/// The inverse of Wrap: PresenceInfo passes through, an XMPPBuddy gives up its
		/// PresenceInfo, other types fail the cast.
		/// </summary>
		private static object Unwrap(object o) {
			if (o is PresenceInfo) return o;
			return ((XMPPBuddy) o).Unwrap();
		}

		private object WrapHelper(object o) {
            return o == null ? null : Wrap(o);
        }

		/// <summary>
		/// Null bypasses Unwrap, so null elements can be stored and found.
		/// </summary>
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
		/// Each element of coll is cloned before it is added; a read-only target throws on the
		/// first Add with nothing added.
		/// </summary>
		public void AddRange(XMPPBuddyList coll) {
			foreach (XMPPBuddy v in coll) {
				Add((XMPPBuddy) v.Clone());
			}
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

		/// <summary>
		/// Returns the construction-time flag, independent of the backing list's own IsReadOnly.
		/// </summary>
		public bool IsReadOnly {
			get {
				return readOnly;
			}
		}

		public void RemoveAt(int index) {
			if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.RemoveAt(index);
		}

		public XMPPBuddy this[int index] {
			get {
				return (XMPPBuddy) WrapHelper(m_List[index]);
			}
			set {
				if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
				m_List[index] = UnwrapHelper(value);
			}
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return new WrappingEnumerator(m_List.GetEnumerator(), new ValueTransform(Wrap));
		}

		/// <summary>
		/// Fills a new ObjectList with clones of each element, unwrapped back to PresenceInfo.
		/// Nulls are kept, and the read-only flag is passed on to the copy.
		/// </summary>
		public object Clone() {
			ObjectList list = new ObjectList();
			for (int i = 0; i < Count; i++) {
				list.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
			}
			return new XMPPBuddyList(list, readOnly);
		}

	}
}
