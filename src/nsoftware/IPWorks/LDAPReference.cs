/*
 * Wraps native text values, exposing their text through the read-only URL property. It also
 * provides a list and an enumerator that translate between these wrappers and the native objects
 * kept in an inner IList. Writes and lookups unwrap the caller's object, while reads create a new
 * wrapper around the stored native value. A read-only flag set at construction makes each list
 * mutator throw NotSupportedException.
 */
namespace nsoftware.IPWorks {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.ComponentModel;
	using nsoftware;

	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class LDAPReference: ICloneable, IDisposable, global::Xmpp.ISerializableProps
	{
		/// <summary>
		/// The wrapped native value. URL and Clone read it, and Dispose sets it to null.
		/// </summary>
		private global::Xmpp.TextValue obj = null;
		/// <summary>
		/// Creates a new LDAPReference instance.
		/// </summary>
		public LDAPReference()
		{
			obj = new global::Xmpp.TextValue();
		}

		/// <summary>
		/// Stores the given native value without copying, so wrappers over the same object share
		/// it.
		/// </summary>
		internal LDAPReference(global::Xmpp.TextValue obj)
		{
			this.obj = obj;
		}
		internal global::Xmpp.TextValue Unwrap()
		{
			return obj;
		}

		/// <summary>
		/// The LDAP URL.
		/// </summary>
		[DefaultValue("")]
		public string URL {
			get {
				try {
					return obj.GetText();
				} catch(global::Xmpp.EngineException ex) {
					// Only engine exceptions become IPWorksException. A null reference after
					// Dispose propagates as it is.
					throw new IPWorksException(ex);
				}
			}
		}

		#region ICloneable Members

		public void Dispose() {
			if (obj != null && obj is IDisposable) {
				// Disposes the native value if it is IDisposable, then clears obj. Later URL or
				// Clone calls throw, while the diagnostic methods return empty defaults.
				obj.Dispose();
			}
			obj = null;
		}

		public object Clone() {
			return new LDAPReference((global::Xmpp.TextValue)obj.Clone());
		}

		#endregion

		#region Unique IPWorks Identifiers
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string[] GetDescriptiveProps() {
			// Delegates when the native value supports ISerializableProps. Otherwise, including
			// after Dispose, it returns an empty array.
			if (obj is global::Xmpp.ISerializableProps)
				return obj.GetDescriptiveProps();
			return new string[0];
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool GetShouldSerialize() {
			if (obj is global::Xmpp.ISerializableProps)
				return obj.GetShouldSerialize();
			return false;
		}
		#endregion

	}
		public sealed class LDAPReferenceList: ICloneable, System.Collections.Generic.IList<LDAPReference>, IList
		{
			private IList m_List = null;
			private bool readOnly = false;
			/// <summary>
			/// m_List holds native values only. readOnly is fixed here and reported by IsReadOnly.
			/// </summary>
			internal LDAPReferenceList(IList list, bool readOnly)
			{
				m_List = list;
				this.readOnly = readOnly;
			}
			#region IList<LDAPReference> Members

			public void Add(LDAPReference value)
			{
				if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
				// Stores the caller's native value itself, so the list and the caller's wrapper
				// share it. A null value is stored as null.
				m_List.Add(UnwrapHelper(value));
			}

			public bool Contains(LDAPReference value)
			{
				return m_List.Contains(UnwrapHelper(value));
			}

			public int IndexOf(LDAPReference value)
			{
				return m_List.IndexOf(UnwrapHelper(value));
			}

			public void Insert(int index, LDAPReference value)
			{
				if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
				m_List.Insert(index, UnwrapHelper(value));
			}

			public bool Remove(LDAPReference value)
			{
				if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
				// The result comes from Contains before the removal, so an absent reference gives
				// false.
				bool ret = m_List.Contains(UnwrapHelper(value));
				m_List.Remove(UnwrapHelper(value));
				return ret;
			}

			public void CopyTo(LDAPReference[] array, int index)
			{
				IEnumerator e = GetEnumerator();
				// The loop stops once the array is full, dropping the remaining elements without
				// an exception. Items are already wrapped, so WrapHelper returns them as they are.
				while(e.MoveNext() && index < array.Length)
					array.SetValue(WrapHelper(e.Current), index++);
			}

			public new System.Collections.Generic.IEnumerator<LDAPReference> GetEnumerator()
			{
				return new LDAPReferenceEnumerator(m_List.GetEnumerator(), new global::Xmpp.ValueTransform(Wrap)); 
			}

			#endregion

			#region IList Members

			public int Add(object value)
			{
				if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
				// Returns the index the inner list reports. An object of an unrelated type fails
				// the cast in Unwrap.
				return m_List.Add(UnwrapHelper(value));
			}

			public bool Contains(object value)
			{
				return m_List.Contains(UnwrapHelper(value));
			}

			public int IndexOf(object value)
			{
				return m_List.IndexOf(UnwrapHelper(value));
			}

			public void Insert(int index, object value)
			{
				if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
				m_List.Insert(index, UnwrapHelper(value));
			}

			object System.Collections.IList.this[int index]
			{
				get { return WrapHelper(m_List[index]); }
				set { 
					if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
					m_List[index] = UnwrapHelper(value); 
				}
			}

			public void Remove(object value)
			{
				if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
				m_List.Remove(UnwrapHelper(value));
			}

			public void CopyTo(Array array, int index)
			{
				IEnumerator e = m_List.GetEnumerator();
				while(e.MoveNext() && index < array.Length)
					array.SetValue(WrapHelper(e.Current), index++);
			}

			#endregion

			private static object Wrap(object o) {
				if (o is LDAPReference) return o;
				// Each read builds a new LDAPReference over the stored native value, so repeated
				// reads return different wrapper instances.
				return new LDAPReference((global::Xmpp.TextValue)o);
			}
			private static object Unwrap(object o) {
				// Native values pass through unchanged. Anything else must be an LDAPReference, or
				// the cast throws.
				if (o is global::Xmpp.TextValue) return o;
				return ((LDAPReference)o).Unwrap();
			}

			private object WrapHelper(object o) { return o == null ? null : Wrap(o); }
			private object UnwrapHelper(object o) { return o == null ? null : Unwrap(o); }

			#region ICollection<LDAPReference> Members

			public int Count
			{
				get { return m_List.Count; }
			}
			public bool IsSynchronized
			{
				get { return m_List.IsSynchronized; }
			}
			public object SyncRoot
			{
				get { return m_List.SyncRoot; }
			}

				public void Clear()
				{
					if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
					m_List.Clear();
				}
				public bool IsFixedSize
				{
					get { return m_List.IsFixedSize; }
				}
				public bool IsReadOnly
				{
					// Reflects only this list's flag, not the inner list's own IsReadOnly.
					get { return readOnly; }
				}
				public void RemoveAt(int index)
				{
					if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
					m_List.RemoveAt(index);
				}

			#endregion

			#region IList<LDAPReference> Members

		new public LDAPReference this[int index]
		{
			get { return (LDAPReference)WrapHelper(m_List[index]); }
			set {
				if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
				m_List[index] = UnwrapHelper(value);
			}
		}

			#endregion

			#region IEnumerable Members

			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
			{
				return new global::Xmpp.WrappingEnumerator(m_List.GetEnumerator(), new global::Xmpp.ValueTransform(Wrap));
			}

			#endregion

			#region ICloneable Members

			public object Clone()
			{
				global::Xmpp.ObjectList obj = new global::Xmpp.ObjectList();
				for (int i = 0; i < Count; i++) {
					// Null slots stay null. Other elements are cloned and unwrapped into a new
					// ObjectList, and the copy keeps this list's read-only flag.
					obj.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
				}
				return new LDAPReferenceList(obj, readOnly);
			}

			#endregion

			#region AddRange
			public void AddRange(LDAPReferenceList coll) {
				foreach (LDAPReference i in coll) {
					// Clones each source element before adding it. A read-only target throws at
					// the first element, while an empty source adds nothing and does not throw.
					Add((LDAPReference)i.Clone());
				}
			}
			#endregion
		}

		public class LDAPReferenceEnumerator : IEnumerator<LDAPReference>, IDisposable
		{
			private global::Xmpp.ValueTransform Wrap;
			private System.Collections.IEnumerator m_Enumerator = null;

			internal LDAPReferenceEnumerator(System.Collections.IEnumerator enumerator, global::Xmpp.ValueTransform wrap)
			{
				m_Enumerator = enumerator;
				Wrap = wrap;
			}

			protected object WrapHelper(object o) { return o == null ? null : Wrap(o); }

			public LDAPReference Current {
				get { return (LDAPReference)WrapHelper(m_Enumerator.Current); }
			}
			object System.Collections.IEnumerator.Current {
				get { return WrapHelper(m_Enumerator.Current); }
			}

			public bool MoveNext() { return m_Enumerator.MoveNext(); }
			public void Reset() { m_Enumerator.Reset(); }

			#region IDisposable Members

			public void Dispose()
			{
				// Only drops the inner enumerator reference. Using MoveNext, Reset or Current
				// afterward dereferences null.
				m_Enumerator = null;
			}

			#endregion

		}

}
