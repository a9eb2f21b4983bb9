namespace Xmpp {
    internal sealed class WrappingDictionaryEnumerator : System.Collections.IDictionaryEnumerator, System.Collections.IEnumerator {

        private ValueTransform transform;
        private System.Collections.IDictionaryEnumerator inner = null;

        /* constructors */
        internal WrappingDictionaryEnumerator(System.Collections.IDictionaryEnumerator enumerator, ValueTransform valueTransform) {
            inner = enumerator;
            transform = valueTransform;
        }

        /// <summary>
        /// Null skips the transform, so it never receives null and missing values stay null.
        /// </summary>
        protected object TransformValue(object value) {
            if (value == null) return null;
            return transform.Invoke(value);
        }

        public System.Collections.DictionaryEntry Entry {
            get { return new System.Collections.DictionaryEntry(Key, Value); }
        }

        public object Key {
            get { return inner.Key; }
        }

        /// <summary>
        /// Converted again on every read; results are not cached.
        /// </summary>
        public object Value {
            get { return TransformValue(inner.Value); }
        }

        public bool MoveNext() {
            return inner.MoveNext();
        }

        public void Reset() {
            inner.Reset();
        }

        /// <summary>
        /// Boxes Entry, so plain IEnumerator readers also get converted values.
        /// </summary>
        public object Current {
            get { return Entry; }
        }
    }
}
