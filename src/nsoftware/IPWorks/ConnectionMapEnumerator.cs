/*
 * Adapts a non-generic dictionary enumerator into a typed enumerator of key and Connection pairs.
 * Keys pass through unchanged, and each value goes through the supplied transform at the moment it
 * is read.
 */
namespace nsoftware.IPWorks {
    using System;
    using System.Collections;
    using System.Collections.Generic;

    public class ConnectionMapEnumerator : IEnumerator<KeyValuePair<object, Connection>>, IDisposable
    {
        private global::Xmpp.ValueTransform Wrap;
        private IEnumerator m_Enumerator = null;

        internal ConnectionMapEnumerator(IEnumerator enumerator, global::Xmpp.ValueTransform wrap)
        {
            m_Enumerator = enumerator;
            Wrap = wrap;
        }

        protected object WrapHelper(object o) { return o == null ? null : Wrap(o); }

        public KeyValuePair<object, Connection> Current {
            get {
                // The inner enumerator must yield DictionaryEntry items, or this cast throws. A
                // null value stays null and never reaches the transform.
                DictionaryEntry i = (DictionaryEntry)m_Enumerator.Current; 
                return new KeyValuePair<object, Connection>(i.Key, (Connection)WrapHelper(i.Value));
            }
        }
        object System.Collections.IEnumerator.Current {
            get {
                DictionaryEntry i = (DictionaryEntry)m_Enumerator.Current; 
                // The non-generic view returns only the wrapped value, not the key and value pair.
                return WrapHelper(i.Value); 
            }
        }

        public bool MoveNext() { return m_Enumerator.MoveNext(); }
        public void Reset() { m_Enumerator.Reset(); }

        #region IDisposable Members

        public void Dispose()
        {
            m_Enumerator = null;
        }

        #endregion
    }

}
