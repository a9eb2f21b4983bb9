/*
 * Presents a dictionary whose values are StringPair objects as a map from keys to XMPPUserInfo.
 * Add and the indexer setter unwrap a value before storing it, and every read wraps it again. The
 * backing dictionary is kept by reference and the map keeps no read-only flag of its own:
 * IsReadOnly and any refusal to write come from that dictionary. Values is a copy, while Keys is
 * built over the backing dictionary's key collection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using nsoftware.IPWorks;
using Xmpp;

namespace nsoftware.IPWorks {
	public sealed class XMPPUserInfoMap: IDictionary<object, XMPPUserInfo>, ICloneable {
		public void Add(object key, XMPPUserInfo value) {
			// The value is unwrapped to its StringPair, or kept null, before it reaches the
			// backing dictionary.
			map.Add(key, UnwrapHelper(value));
		}

		public void Add(KeyValuePair<object, XMPPUserInfo> item) {
			Add(item.Key, item.Value);
		}

		public bool ContainsKey(object key) {
			return map.Contains(key);
		}

		public bool Contains(KeyValuePair<object, XMPPUserInfo> item) {
			return map.Contains(item.Key);
		}

		public ICollection<object> Keys {
			get {
				return new KeyCollectionView(map.Keys, true);
			}
		}

		public bool Remove(object key) {
			// Membership is read before removing because IDictionary.Remove returns nothing;
			// removing an absent key does not throw.
			bool result = ContainsKey(key);
			map.Remove(key);
			return result;
		}

		public bool TryGetValue(object key, out XMPPUserInfo value) {
			bool result = ContainsKey(key);
			value = this[key];
			return result;
		}

		public void CopyTo(KeyValuePair<object, XMPPUserInfo>[] array, int index) {
			// Casting to the generic enumerable selects the key/value pair enumerator rather than
			// the public non-generic one. There is no bounds check, so the array must have room
			// from index onward.
			foreach (KeyValuePair<object, XMPPUserInfo> p in (IEnumerable<KeyValuePair<object, XMPPUserInfo>>) this) {
				array.SetValue(p, index++);
			}
		}

		public bool Remove(KeyValuePair<object, XMPPUserInfo> item) {
			bool result = ContainsKey(item.Key);
			map.Remove(item.Key);
			return result;
		}

		IEnumerator<KeyValuePair<object, XMPPUserInfo>> IEnumerable<KeyValuePair<object, XMPPUserInfo>>.GetEnumerator() {
			return new XMPPUserInfoMapEnumerator(map.GetEnumerator(), new ValueTransform(Wrap));
		}

		public ICollection<XMPPUserInfo> Values {
			get {
				// XMPPUserInfoList copies map.Values into its own ArrayList, so this is a
				// read-only snapshot that later map changes do not reach.
				return new XMPPUserInfoList(map.Values, true);
			}
		}

		public IEnumerator GetEnumerator() {
			// Untyped enumeration goes through WrappingDictionaryEnumerator with the same Wrap
			// transform.
			return new WrappingDictionaryEnumerator(map.GetEnumerator(), new ValueTransform(Wrap));
		}

		private IDictionary map = null;

		internal XMPPUserInfoMap(IDictionary map) {
			this.map = map;
		}

		private static object Wrap(object o) {
			// Returning an XMPPUserInfo unchanged matters here: Clone stores wrappers, not pairs,
			// as values.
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

		public void Clear() {
			map.Clear();
		}

		public bool IsReadOnly {
			get {
				return map.IsReadOnly;
			}
		}

		public XMPPUserInfo this[object key] {
			get {
				return (XMPPUserInfo) WrapHelper(map[key]);
			}
			set {
				map[key] = UnwrapHelper(value);
			}
		}

		public int Count {
			get {
				return map.Count;
			}
		}

		public object Clone() {
			// The copy is a new Hashtable whose values are cloned XMPPUserInfo objects; reads
			// still work because Wrap leaves wrappers as they are. A new Hashtable is writable, so
			// the clone accepts writes even when the original's dictionary does not.
			Hashtable ht = new Hashtable();
			ICollection<object> coll = Keys;
			IEnumerator e = coll.GetEnumerator();
			while (e.MoveNext()) {
				object key = e.Current;
				ht.Add(key, this[key].Clone());
			}
			return new XMPPUserInfoMap(ht);
		}

	}
}
