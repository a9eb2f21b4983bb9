namespace Xmpp {
    /// <summary>
    /// Enumerates an inner enumerator and passes each item through a transform; null items stay
    /// null.
    /// </summary>
    internal sealed class WrappingEnumerator : System.Collections.IEnumerator {

        private ValueTransform transform;
        private System.Collections.IEnumerator inner = null;

        internal WrappingEnumerator(System.Collections.IEnumerator enumerator, ValueTransform valueTransform) {
            inner = enumerator;
            transform = valueTransform;
        }

        public object Current {
            get {
                object value = inner.Current;
                return value == null ? null : transform.Invoke(value);
            }
        }

        public bool MoveNext() {
            return inner.MoveNext();
        }

        public void Reset() {
            inner.Reset();
        }
    }
}
