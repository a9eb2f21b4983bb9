/*
 * Adapts an untyped enumerator into a typed FileVar enumerator by passing each item through a
 * supplied transform. FileVarList hands in its Wrap, so stored parts come out as FileVar wrappers
 * while MoveNext and Reset go straight to the inner enumerator.
 */
using System.Collections;
using System.Collections.Generic;
using nsoftware.IPWorks;
using Xmpp;

namespace nsoftware.IPWorks {
	public class FileVarEnumerator : IEnumerator<FileVar> {
		private ValueTransform Wrap;
		private IEnumerator m_Enumerator = null;

		internal FileVarEnumerator(IEnumerator enumerator, ValueTransform wrap) {
			m_Enumerator = enumerator;
			Wrap = wrap;
		}

		/// <summary>
		/// A null item is returned as null without calling the transform.
		/// </summary>
		protected object WrapHelper(object o) {
            return o == null ? null : Wrap(o);
        }

		public FileVar Current {
			get {
				// The cast succeeds only if the transform returns a FileVar or null.
				return (FileVar) WrapHelper(m_Enumerator.Current);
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
		/// After Dispose the inner enumerator is gone, so any later MoveNext, Reset or Current
		/// throws NullReferenceException.
		/// </summary>
		public void Dispose() {
			m_Enumerator = null;
		}

	}
}
