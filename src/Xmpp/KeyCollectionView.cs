using System;
using System.Collections;
using System.Collections.Generic;

namespace Xmpp {
	/// <summary>
	/// A copy of a key collection; when read-only, Add, Remove and Clear are refused.
	/// </summary>
	internal sealed class KeyCollectionView : ICollection<object> {
		private List<object> m_List = new List<object>();
		private bool readOnly = false;

		/// <summary>
		/// The keys are copied here, so later changes to the source collection are not seen.
		/// </summary>
		internal KeyCollectionView(ICollection keys, bool readOnly) {
			foreach (object key in keys) m_List.Add(key);
			this.readOnly = readOnly;
		}

		public void Add(object item) {
			// Only the mutators check readOnly. Contains, CopyTo, Count and enumeration work
			// either way.
			if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Add(item);
		}

		public bool Remove(object item) {
			if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
			return m_List.Remove(item);
		}

		public void Clear() {
			if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Clear();
		}

		public bool Contains(object item) {
			return m_List.Contains(item);
		}

		public void CopyTo(object[] array, int index) {
			m_List.CopyTo(array, index);
		}

		public int Count {
			get { return m_List.Count; }
		}

		public bool IsReadOnly {
			get { return readOnly; }
		}

		public IEnumerator<object> GetEnumerator() {
			// Adding or removing on a writable view while enumerating invalidates this enumerator,
			// as with any List.
			return m_List.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return m_List.GetEnumerator();
		}
	}
}
