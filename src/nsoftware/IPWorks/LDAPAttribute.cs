/*
 * Wraps native LDAP attribute values, each with a type name, a modification operation and a byte
 * value. It also provides a list and an enumerator that convert between wrapper and native
 * objects. Accessors forward to the native value and translate engine exceptions into
 * IPWorksException. The list keeps native objects in an inner IList, unwraps whatever the caller
 * passes in and builds a new wrapper on each read. A read-only flag fixed at construction blocks
 * every mutator. Clone and AddRange pass each element through its Clone rather than reusing it.
 */
namespace nsoftware.IPWorks {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.ComponentModel;
	using nsoftware;

	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class LDAPAttribute: ICloneable, IDisposable, global::Xmpp.ISerializableProps
	{
		/// <summary>
		/// The wrapped native value. Every accessor reads or writes it, and Dispose sets it to
		/// null.
		/// </summary>
		private global::Xmpp.BinaryValue obj = null;
		/// <summary>
		/// Creates a new LDAPAttribute instance.
		/// </summary>
		public LDAPAttribute()
		{
			obj = new global::Xmpp.BinaryValue();
		}

		/// <summary>
		/// Creates a new LDAPAttribute instance.
		/// </summary>
		public LDAPAttribute(string attributeType)
		{
			obj = new global::Xmpp.BinaryValue(attributeType);
		}

		/// <summary>
		/// Creates a new LDAPAttribute instance.
		/// </summary>
		public LDAPAttribute(string attributeType, string value)
		{
			obj = new global::Xmpp.BinaryValue(attributeType, value);
		}

		/// <summary>
		/// Creates a new LDAPAttribute instance.
		/// </summary>
		public LDAPAttribute(string attributeType, string value, LDAPAttributeModOps LDAPAttributeModOp)
		{
			// The enum is passed as its integer value, and ModOp casts the integer back. Any
			// integer the native value reports therefore becomes an LDAPAttributeModOps value,
			// even one that is not a named member.
			obj = new global::Xmpp.BinaryValue(attributeType, value, (int)LDAPAttributeModOp);
		}

		/// <summary>
		/// Stores the given native value without copying it, so changes made through this wrapper
		/// land in that same object.
		/// </summary>
		internal LDAPAttribute(global::Xmpp.BinaryValue obj)
		{
			this.obj = obj;
		}
		internal global::Xmpp.BinaryValue Unwrap()
		{
			return obj;
		}

		/// <summary>
		/// The LDAP attribute type.
		/// </summary>
		[DefaultValue("")]
		public string AttributeType {
			get {
				try {
					return obj.GetName();
				} catch(global::Xmpp.EngineException ex) {
					// Only engine exceptions are converted. A null reference after Dispose
					// surfaces as a plain NullReferenceException.
					throw new IPWorksException(ex);
				}
			}
			set {
				try {
					obj.SetName(value);
				} catch(global::Xmpp.EngineException ex) {
					throw new IPWorksException(ex);
				}
			}
		}

		/// <summary>
		/// The type of modification to perform on the attribute.
		/// </summary>
		[DefaultValue(LDAPAttributeModOps.amoAdd)]
		public LDAPAttributeModOps ModOp {
			get {
				try {
					return (LDAPAttributeModOps)obj.GetModOp();
				} catch(global::Xmpp.EngineException ex) {
					throw new IPWorksException(ex);
				}
			}
			set {
				try {
					obj.SetModOp((int)value);
				} catch(global::Xmpp.EngineException ex) {
					throw new IPWorksException(ex);
				}
			}
		}

		/// <summary>
		/// The value for this LDAP attribute.
		/// </summary>
		public byte[] ValueB {
			get {
				try {
					// Returns the stored bytes as the native value reports them. Value below
					// decodes these same bytes as text.
					return obj.GetConvertedValue();
				} catch(global::Xmpp.EngineException ex) {
					throw new IPWorksException(ex);
				}
			}
			set {
				try {
					// The incoming array is cloned, so later changes to the caller's array do not
					// alter the stored value. Null is passed on as null.
					obj.SetValue(value != null ? (byte[])value.Clone() : null);
				} catch(global::Xmpp.EngineException ex) {
					throw new IPWorksException(ex);
				}
			}
		}

		/// <summary>
		/// The value for this LDAP attribute.
		/// </summary>
		public string Value {
			get {
				try {
					// Decodes with the charset the native value reports, and the setter encodes
					// with that same charset. Value and ValueB are therefore two views of one
					// stored byte sequence.
					return global::Xmpp.TextDecoder.Decode(obj.GetConvertedValue(), obj.GetCharset());
				} catch(global::Xmpp.EngineException ex) {
					throw new IPWorksException(ex);
				}
			}
			set {
				try {
					obj.SetValue(global::Xmpp.TextDecoder.Encode(value, obj.GetCharset()));
				} catch(global::Xmpp.EngineException ex) {
					throw new IPWorksException(ex);
				}
			}
		}

		/// <summary>
		/// For internal use.
		/// </summary>
		public void SetValue(byte[] value, int offset, int length) {
			try {
				// Hands the caller's array and range straight to the native value. Unlike the
				// ValueB setter, this method makes no copy of its own.
				obj.SetValueRange(value, offset, length);
			} catch(global::Xmpp.EngineException ex) {
				throw new IPWorksException(ex);
			}
		}

		#region ICloneable Members

		public void Dispose() {
			if (obj != null && obj is IDisposable) {
				// Disposes the native value if it is IDisposable and then clears obj. After that,
				// properties and Clone throw, while the two diagnostic methods return their empty
				// defaults.
				obj.Dispose();
			}
			obj = null;
		}

		public object Clone() {
			return new LDAPAttribute((global::Xmpp.BinaryValue)obj.Clone());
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
		public sealed class LDAPAttributeList: ICloneable, System.Collections.Generic.IList<LDAPAttribute>, IList
		{
			private IList m_List = null;
			private bool readOnly = false;
			/// <summary>
			/// The inner list holds native values only. readOnly is fixed here and is the sole
			/// source of IsReadOnly.
			/// </summary>
			internal LDAPAttributeList(IList list, bool readOnly)
			{
				m_List = list;
				this.readOnly = readOnly;
			}
			#region IList<LDAPAttribute> Members

			public void Add(LDAPAttribute value)
			{
				if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
				m_List.Add(UnwrapHelper(value));
			}

			public bool Contains(LDAPAttribute value)
			{
				return m_List.Contains(UnwrapHelper(value));
			}

			public int IndexOf(LDAPAttribute value)
			{
				return m_List.IndexOf(UnwrapHelper(value));
			}

			public void Insert(int index, LDAPAttribute value)
			{
				if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
				m_List.Insert(index, UnwrapHelper(value));
			}

			public bool Remove(LDAPAttribute value)
			{
				if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
				// Returns whether the element was present, checked before the removal. An absent
				// element gives false.
				bool ret = m_List.Contains(UnwrapHelper(value));
				m_List.Remove(UnwrapHelper(value));
				return ret;
			}

			public void CopyTo(LDAPAttribute[] array, int index)
			{
				IEnumerator e = GetEnumerator();
				// Copying ends quietly when the array is full. With two elements, an array of
				// length 1 and index 0, only the first element is copied.
				while(e.MoveNext() && index < array.Length)
					array.SetValue(WrapHelper(e.Current), index++);
			}

			public new System.Collections.Generic.IEnumerator<LDAPAttribute> GetEnumerator()
			{
				return new LDAPAttributeEnumerator(m_List.GetEnumerator(), new global::Xmpp.ValueTransform(Wrap)); 
			}

			#endregion

			#region IList Members

			public int Add(object value)
			{
				if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
				// Returns the position reported by the inner list. A value that is neither an
				// LDAPAttribute nor the native type fails the cast in Unwrap.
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
				if (o is LDAPAttribute) return o;
				// Wraps without copying. Edits through the returned LDAPAttribute, such as setting
				// AttributeType, change the element held in the list even when the list is
				// read-only, because the flag guards only the list's own mutators.
				return new LDAPAttribute((global::Xmpp.BinaryValue)o);
			}
			private static object Unwrap(object o) {
				// Native values pass through. Anything else is cast to LDAPAttribute, so an object
				// of another type throws InvalidCastException.
				if (o is global::Xmpp.BinaryValue) return o;
				return ((LDAPAttribute)o).Unwrap();
			}

			private object WrapHelper(object o) { return o == null ? null : Wrap(o); }
			private object UnwrapHelper(object o) { return o == null ? null : Unwrap(o); }

			#region ICollection<LDAPAttribute> Members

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
					// Reports this list's flag, not the inner list's own IsReadOnly.
					get { return readOnly; }
				}
				public void RemoveAt(int index)
				{
					if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
					m_List.RemoveAt(index);
				}

			#endregion

			#region IList<LDAPAttribute> Members

		new public LDAPAttribute this[int index]
		{
			get { return (LDAPAttribute)WrapHelper(m_List[index]); }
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
					// Null slots stay null. Other elements are cloned and unwrapped into a fresh
					// ObjectList, and the copy keeps this list's read-only flag.
					obj.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
				}
				return new LDAPAttributeList(obj, readOnly);
			}

			#endregion

			#region AddRange
			public void AddRange(LDAPAttributeList coll) {
				foreach (LDAPAttribute i in coll) {
					// Each source element is cloned before Add. If this list is read-only, Add
					// throws at the first element, but an empty source adds nothing and does not
					// throw.
					Add((LDAPAttribute)i.Clone());
				}
			}
			#endregion
		}

		public class LDAPAttributeEnumerator : IEnumerator<LDAPAttribute>, IDisposable
		{
			private global::Xmpp.ValueTransform Wrap;
			private System.Collections.IEnumerator m_Enumerator = null;

			internal LDAPAttributeEnumerator(System.Collections.IEnumerator enumerator, global::Xmpp.ValueTransform wrap)
			{
				m_Enumerator = enumerator;
				Wrap = wrap;
			}

			protected object WrapHelper(object o) { return o == null ? null : Wrap(o); }

			public LDAPAttribute Current {
				get { return (LDAPAttribute)WrapHelper(m_Enumerator.Current); }
			}
			object System.Collections.IEnumerator.Current {
				get { return WrapHelper(m_Enumerator.Current); }
			}

			public bool MoveNext() { return m_Enumerator.MoveNext(); }
			public void Reset() { m_Enumerator.Reset(); }

			#region IDisposable Members

			public void Dispose()
			{
				// Only drops the inner enumerator reference. MoveNext, Reset or Current called
				// after this dereference null.
				m_Enumerator = null;
			}

			#endregion

		}

}
