/*
 * Adapts an untyped enumerator into a typed XMPPBuddy enumerator by passing each item through a
 * supplied transform. XMPPBuddyList supplies its Wrap so stored PresenceInfo objects come out as
 * XMPPBuddy; moving and resetting go straight to the inner enumerator.
 */
using System.Collections;
using System.Collections.Generic;
using nsoftware.IPWorks;
using Xmpp;

namespace nsoftware.IPWorks {
	public class XMPPBuddyEnumerator : IEnumerator<XMPPBuddy> {
		private ValueTransform Wrap;
		private IEnumerator m_Enumerator = null;

		internal XMPPBuddyEnumerator(IEnumerator enumerator, ValueTransform wrap) {
			m_Enumerator = enumerator;
			Wrap = wrap;
		}

		/// <summary>
		/// Null items are returned as null without calling the transform.
		/// </summary>
		protected object WrapHelper(object o) {
            return o == null ? null : Wrap(o);
        }

		public XMPPBuddy Current {
			get {
				// The cast holds only if the transform yields an XMPPBuddy or null.
				return (XMPPBuddy) WrapHelper(m_Enumerator.Current);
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
		/// Once disposed, the inner enumerator is null and further calls throw
		/// NullReferenceException.
		/// </summary>
		public void Dispose() {
			m_Enumerator = null;
		}

	}
}
