/*
 * Exposes native JSON element objects through a public wrapper, plus a list and an enumerator that
 * convert between the two at their boundary. Each JSONElement holds one native element, forwards
 * property reads to it and turns engine exceptions into IPWorksException. JSONElementList keeps
 * native objects in an inner IList. It unwraps the caller's object on every write or lookup and
 * builds a fresh wrapper on every read. JSONElementEnumerator applies the same wrapping step
 * lazily during iteration. A read-only flag set at construction makes the list's mutators throw
 * NotSupportedException, while reads still work.
 */
namespace nsoftware.IPWorks {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.ComponentModel;

	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class JSONElement: ICloneable, IDisposable, global::Xmpp.ISerializableProps
	{
		/// <summary>
		/// The wrapped native element. Every property and Clone go through it, and Dispose sets it
		/// to null.
		/// </summary>
		private global::Xmpp.NativeJsonElement obj = null;
		/// <summary>
		/// Creates a new JSONElement instance.
		/// </summary>
		public JSONElement()
		{
			obj = new global::Xmpp.NativeJsonElement();
		}

		/// <summary>
		/// Stores the given native element without copying it, so wrappers built over the same
		/// object share its state.
		/// </summary>
		internal JSONElement(global::Xmpp.NativeJsonElement obj)
		{
			this.obj = obj;
		}
		internal global::Xmpp.NativeJsonElement Unwrap()
		{
			return obj;
		}

		/// <summary>
		/// Gets the tag name of the JSON element.
		/// </summary>
		[DefaultValue("")]
		public string Name {
			get {
				try {
					return obj.GetName();
				} catch(global::Xmpp.EngineException ex) {
					// Only engine exceptions are translated. Any other exception, such as the null
					// reference that follows Dispose, propagates unchanged.
					throw new IPWorksException(ex);
				}
			}
		}

		/// <summary>
		/// Gets the inner text of the JSON element.
		/// </summary>
		[DefaultValue("")]
		public string XText {
			get {
				try {
					return obj.GetText();
				} catch(global::Xmpp.EngineException ex) {
					throw new IPWorksException(ex);
				}
			}
		}

		#region ICloneable Members

		public void Dispose() {
			// The native object is disposed only if it implements IDisposable, but obj is cleared
			// either way. Afterward the two diagnostic methods below return their empty defaults
			// instead of throwing.
			if (obj != null && obj is IDisposable) {
				((IDisposable)obj).Dispose();
			}
			obj = null;
		}

		public object Clone() {
			// Wraps whatever the native Clone returns in a new JSONElement. After Dispose, obj is
			// null and this call throws.
			return new JSONElement((global::Xmpp.NativeJsonElement)obj.Clone());
		}

		#endregion

		#region Unique IPWorks Identifiers
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string[] GetDescriptiveProps() {
			// Delegates when the native element supports ISerializableProps. Otherwise, including
			// after Dispose, it returns an empty array.
			if (obj is global::Xmpp.ISerializableProps)
				return ((global::Xmpp.ISerializableProps)obj).GetDescriptiveProps();
			return new string[0];
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool GetShouldSerialize() {
			if (obj is global::Xmpp.ISerializableProps)
				return ((global::Xmpp.ISerializableProps)obj).GetShouldSerialize();
			return false;
		}
		#endregion

	}
		/// <summary>
		/// Presents the native elements held in m_List as JSONElement values. Every incoming value
		/// passes through UnwrapHelper, and every outgoing one passes through WrapHelper.
		/// </summary>
		public sealed class JSONElementList: ICloneable, System.Collections.Generic.IList<JSONElement>, IList
		{
			private IList m_List = null;
			private bool readOnly = false;
			internal JSONElementList(IList list, bool readOnly)
			{
				m_List = list;
				this.readOnly = readOnly;
			}
			#region IList<JSONElement> Members

			public void Add(JSONElement value)
			{
				if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
				// The list keeps the caller's native element itself, not a copy, so later edits
				// through the caller's wrapper show up in the list. A null value is stored as
				// null.
				m_List.Add(UnwrapHelper(value));
			}

			public bool Contains(JSONElement value)
			{
				// Matching compares native elements, so a wrapper obtained from an earlier read of
				// this list matches, since it holds the same native object.
				return m_List.Contains(UnwrapHelper(value));
			}

			public int IndexOf(JSONElement value)
			{
				return m_List.IndexOf(UnwrapHelper(value));
			}

			public void Insert(int index, JSONElement value)
			{
				if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
				m_List.Insert(index, UnwrapHelper(value));
			}

			public bool Remove(JSONElement value)
			{
				if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
				// The result comes from a Contains check made before the removal. Removing a
				// stored element yields true, and an absent one yields false.
				bool ret = m_List.Contains(UnwrapHelper(value));
				m_List.Remove(UnwrapHelper(value));
				return ret;
			}

			public void CopyTo(JSONElement[] array, int index)
			{
				IEnumerator e = GetEnumerator();
				// Copying stops silently at the end of the array. With three elements, an array of
				// length 4 and index 2, elements 0 and 1 land in slots 2 and 3, and the third is
				// dropped without an exception. Items from GetEnumerator are already wrapped, so
				// WrapHelper returns them as they are.
				while(e.MoveNext() && index < array.Length)
					array.SetValue(WrapHelper(e.Current), index++);
			}

			public new System.Collections.Generic.IEnumerator<JSONElement> GetEnumerator()
			{
				return new JSONElementEnumerator(m_List.GetEnumerator(), new global::Xmpp.ValueTransform(Wrap)); 
			}

			#endregion

			#region IList Members

			public int Add(object value)
			{
				if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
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
				if (o is JSONElement) return o;
				// Builds a new wrapper on each call, so two reads of the same index give distinct
				// JSONElement instances over one shared native element.
				return new JSONElement((global::Xmpp.NativeJsonElement)o);
			}
			private static object Unwrap(object o) {
				if (o is global::Xmpp.NativeJsonElement) return o;
				// Native objects pass through. Anything else is cast to JSONElement, so a value of
				// another type makes Add(object) or Insert throw InvalidCastException.
				return ((JSONElement)o).Unwrap();
			}

			private object WrapHelper(object o) { return o == null ? null : Wrap(o); }
			private object UnwrapHelper(object o) { return o == null ? null : Unwrap(o); }

			#region ICollection<JSONElement> Members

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
					// Reports this list's own flag, not the inner list's IsReadOnly.
					get { return readOnly; }
				}
				public void RemoveAt(int index)
				{
					if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
					m_List.RemoveAt(index);
				}

			#endregion

			#region IList<JSONElement> Members

		new public JSONElement this[int index]
		{
			get { return (JSONElement)WrapHelper(m_List[index]); }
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
					// Null slots stay null. Other elements are cloned and then unwrapped into a
					// fresh ObjectList, and the copy keeps this list's read-only flag.
					obj.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
				}
				return new JSONElementList(obj, readOnly);
			}

			#endregion

			#region AddRange
			public void AddRange(JSONElementList coll) {
				foreach (JSONElement i in coll) {
					// Each source element is cloned before Add, so the two lists hold separate
					// element objects. If this list is read-only, Add throws at the first element,
					// but an empty source adds nothing and does not throw.
					Add((JSONElement)i.Clone());
				}
			}
			#endregion
		}

		public class JSONElementEnumerator : IEnumerator<JSONElement>, IDisposable
		{
			private global::Xmpp.ValueTransform Wrap;
			private System.Collections.IEnumerator m_Enumerator = null;

			internal JSONElementEnumerator(System.Collections.IEnumerator enumerator, global::Xmpp.ValueTransform wrap)
			{
				m_Enumerator = enumerator;
				Wrap = wrap;
			}

			protected object WrapHelper(object o) { return o == null ? null : Wrap(o); }

			public JSONElement Current {
				get { return (JSONElement)WrapHelper(m_Enumerator.Current); }
			}
			object System.Collections.IEnumerator.Current {
				get { return WrapHelper(m_Enumerator.Current); }
			}

			public bool MoveNext() { return m_Enumerator.MoveNext(); }
			public void Reset() { m_Enumerator.Reset(); }

			#region IDisposable Members

			public void Dispose()
			{
				// Only drops the reference to the inner enumerator. Any later MoveNext, Reset or
				// Current call dereferences null.
				m_Enumerator = null;
			}

			#endregion

		}

}
