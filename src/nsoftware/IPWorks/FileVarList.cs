/*
 * Presents an untyped list of FormDataPart objects as a list of FileVar wrappers. Writes and
 * lookups first unwrap the argument to its underlying part, so Contains, IndexOf and Remove
 * compare parts, not wrappers. Every read wraps again, so a stored part yields a new FileVar on
 * each read. A read-only flag fixed at construction makes all mutating members, AddRange included,
 * throw NotSupportedException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using nsoftware.IPWorks;
using Xmpp;

namespace nsoftware.IPWorks {
	public sealed class FileVarList: IList<FileVar>, ICloneable, IList {
		private IList m_List = null;
		private bool readOnly = false;

		/// <summary>
		/// The given list is kept by reference, not copied, so changes made here and by its owner
		/// are visible to both.
		/// </summary>
		internal FileVarList(IList list, bool readOnly) {
			m_List = list;
			this.readOnly = readOnly;
		}

		public void Add(FileVar value) {
			// The read-only check runs before touching the backing list, so a rejected call leaves
			// it unchanged.
			if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Add(UnwrapHelper(value));
		}

		public bool Contains(FileVar value) {
			// A null argument is passed through as null; otherwise the search uses the underlying
			// part.
			return m_List.Contains(UnwrapHelper(value));
		}

		public int IndexOf(FileVar value) {
			return m_List.IndexOf(UnwrapHelper(value));
		}

		public void Insert(int index, FileVar value) {
			if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Insert(index, UnwrapHelper(value));
		}

		public bool Remove(FileVar value) {
			if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
			// Presence is checked first because IList.Remove reports nothing; the result says
			// whether an item was actually removed.
			bool result = m_List.Contains(UnwrapHelper(value));
			m_List.Remove(UnwrapHelper(value));
			return result;
		}

		public void CopyTo(FileVar[] array, int index) {
			// Items from the typed enumerator are already FileVar, so WrapHelper returns them
			// unchanged. Copying stops quietly when the source ends or the array is full: 5 items
			// into a length-4 array at index 2 copies 2.
			IEnumerator e = GetEnumerator();
			while (e.MoveNext() && index < array.Length) array.SetValue(WrapHelper(e.Current), index++);
		}

		public IEnumerator<FileVar> GetEnumerator() {
			// Each enumerator gets a new delegate over the static Wrap.
			return new FileVarEnumerator(m_List.GetEnumerator(), new ValueTransform(Wrap));
		}

		/// <summary>
		/// Returns the position the backing list reports for the added part.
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
		/// Reads the backing list directly and wraps each item, with the same stop rule as the
		/// typed CopyTo.
		/// </summary>
		public void CopyTo(Array array, int index) {
			IEnumerator e = m_List.GetEnumerator();
			while (e.MoveNext() && index < array.Length) array.SetValue(WrapHelper(e.Current), index++);
		}

		/// <summary>
		/// A FileVar is returned as is, so wrapping twice is harmless; anything else must be a
		/// FormDataPart or the cast throws InvalidCastException.
		/// </summary>
		private static object Wrap(object o) {
			if (o is FileVar) return o;
			return new FileVar((FormDataPart) o);
		}

		/// <summary>
		/// The inverse of Wrap: a part passes through, a FileVar gives up its part, and any other
		/// type makes the cast throw.
		/// </summary>
		private static object Unwrap(object o) {
			if (o is FormDataPart) return o;
			return ((FileVar) o).Unwrap();
		}

		private object WrapHelper(object o) {
            return o == null ? null : Wrap(o);
        }

		/// <summary>
		/// Null skips Unwrap, so null elements can be stored and looked up.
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
		/// Adds a clone of each element rather than the element itself; on a read-only target the
		/// first Add throws before anything is added.
		/// </summary>
		public void AddRange(FileVarList coll) {
			foreach (FileVar v in coll) {
				Add((FileVar) v.Clone());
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
		/// Reports the flag given at construction, not the backing list's own IsReadOnly.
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

		public FileVar this[int index] {
			get {
				return (FileVar) WrapHelper(m_List[index]);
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
		/// Builds a new ObjectList from a clone of each element, unwrapped back to a part. Null
		/// elements stay null, and the read-only flag carries over, so a read-only list clones to a
		/// read-only list.
		/// </summary>
		public object Clone() {
			ObjectList list = new ObjectList();
			for (int i = 0; i < Count; i++) {
				list.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
			}
			return new FileVarList(list, readOnly);
		}

	}
}
