/*
 * Walks a dictionary enumerator and turns each entry into a key/value pair whose value goes
 * through the supplied transform. XMPPUserInfoMap passes its Wrap, so stored StringPair values
 * come out as XMPPUserInfo while keys pass through unchanged.
 */
using System.Collections;
using System.Collections.Generic;
using nsoftware.IPWorks;
using Xmpp;

namespace nsoftware.IPWorks {
	public class XMPPUserInfoMapEnumerator : IEnumerator<KeyValuePair<object, XMPPUserInfo>> {
		private ValueTransform Wrap;
		private IEnumerator m_Enumerator = null;

		internal XMPPUserInfoMapEnumerator(IEnumerator enumerator, ValueTransform wrap) {
			m_Enumerator = enumerator;
			Wrap = wrap;
		}

		/// <summary>
		/// Null values are returned as null without calling the transform.
		/// </summary>
		protected object WrapHelper(object o) {
            return o == null ? null : Wrap(o);
        }

		public KeyValuePair<object, XMPPUserInfo> Current {
			get {
				// The inner enumerator must yield DictionaryEntry items; anything else makes this
				// unboxing cast throw InvalidCastException.
				DictionaryEntry de = (DictionaryEntry) m_Enumerator.Current;
				return new KeyValuePair<object, XMPPUserInfo>(de.Key, (XMPPUserInfo) WrapHelper(de.Value));
			}
		}

		object IEnumerator.Current {
			get {
				DictionaryEntry de = (DictionaryEntry) m_Enumerator.Current;
				return WrapHelper(de.Value);
			}
		}

		public bool MoveNext() {
			return m_Enumerator.MoveNext();
		}

		public void Reset() {
			m_Enumerator.Reset();
		}

		/// <summary>
		/// Disposing drops the inner enumerator, so any later call throws NullReferenceException.
		/// </summary>
		public void Dispose() {
			m_Enumerator = null;
		}

	}
}
