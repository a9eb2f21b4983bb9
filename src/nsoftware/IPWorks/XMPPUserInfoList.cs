/*
 * Offers a collection view of StringPair values as XMPPUserInfo wrappers. Unlike the buddy and
 * file lists, it copies the given collection into its own ArrayList, so adding or removing here
 * leaves the source collection alone while the elements are the same objects. It has no indexer;
 * writes are refused with NotSupportedException when the read-only flag is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using nsoftware.IPWorks;
using Xmpp;

namespace nsoftware.IPWorks {
	public sealed class XMPPUserInfoList: ICollection<XMPPUserInfo>, IEnumerable {
		private IList m_List = null;
		private bool readOnly = false;

		internal XMPPUserInfoList(ICollection list, bool readOnly) {
			// new ArrayList copies element references; an empty source gives an empty list and a
			// null source throws ArgumentNullException.
			m_List = new ArrayList(list);
			this.readOnly = readOnly;
		}

		public void Add(XMPPUserInfo value) {
			if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
			// The argument is unwrapped to its StringPair before storing; null is stored as null.
			m_List.Add(UnwrapHelper(value));
		}

		public bool Contains(XMPPUserInfo value) {
			return m_List.Contains(UnwrapHelper(value));
		}

		public bool Remove(XMPPUserInfo value) {
			if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
			// Presence is tested first because IList.Remove returns nothing, so the result
			// reflects whether a removal happened.
			bool result = m_List.Contains(UnwrapHelper(value));
			m_List.Remove(UnwrapHelper(value));
			return result;
		}

		public void CopyTo(XMPPUserInfo[] array, int index) {
			// Elements are already XMPPUserInfo and pass through Wrap unchanged; copying stops
			// when the source ends or the array fills, without throwing.
			IEnumerator e = GetEnumerator();
			while (e.MoveNext() && index < array.Length) array.SetValue(WrapHelper(e.Current), index++);
		}

		public IEnumerator<XMPPUserInfo> GetEnumerator() {
			return new XMPPUserInfoEnumerator(m_List.GetEnumerator(), new ValueTransform(Wrap));
		}

		/// <summary>
		/// An XMPPUserInfo passes through as is; any other non-null value must be a StringPair or
		/// the cast throws.
		/// </summary>
		private static object Wrap(object o) {
			if (o is XMPPUserInfo) return o;
			return new XMPPUserInfo((StringPair) o);
		}

		private static object Unwrap(object o) {
			if (o is StringPair) return o;
			return ((XMPPUserInfo) o).Unwrap();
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

		public void Clear() {
			if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Clear();
		}

		public bool IsReadOnly {
			get {
				return readOnly;
			}
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return new WrappingEnumerator(m_List.GetEnumerator(), new ValueTransform(Wrap));
		}

	}
}
