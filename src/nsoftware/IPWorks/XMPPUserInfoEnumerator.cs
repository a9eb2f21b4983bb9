/*
 * Adapts an untyped enumerator into a typed XMPPUserInfo enumerator by passing each item through a
 * supplied transform. XMPPUserInfoList hands in its Wrap, so stored StringPair objects come out as
 * XMPPUserInfo; MoveNext and Reset simply forward.
 */
using System.Collections;
using System.Collections.Generic;
using nsoftware.IPWorks;
using Xmpp;

namespace nsoftware.IPWorks {
	public class XMPPUserInfoEnumerator : IEnumerator<XMPPUserInfo> {
		private ValueTransform Wrap;
		private IEnumerator m_Enumerator = null;

		internal XMPPUserInfoEnumerator(IEnumerator enumerator, ValueTransform wrap) {
			m_Enumerator = enumerator;
			Wrap = wrap;
		}

		/// <summary>
		/// Null items come back as null without invoking the transform.
		/// </summary>
		protected object WrapHelper(object o) {
            return o == null ? null : Wrap(o);
        }

		public XMPPUserInfo Current {
			get {
				// The cast holds only when the transform returns an XMPPUserInfo or null.
				return (XMPPUserInfo) WrapHelper(m_Enumerator.Current);
			}
		}

		object IEnumerator.Current {
			get {
				return WrapHelper(m_Enumerator.Current);
			}
		}

		public bool MoveNext() {
			return m_Enumerator.MoveNext();
		}

		public void Reset() {
			m_Enumerator.Reset();
		}

		/// <summary>
		/// Disposing drops the inner enumerator, so later MoveNext, Reset or Current throws
		/// NullReferenceException.
		/// </summary>
		public void Dispose() {
			m_Enumerator = null;
		}

	}
}
