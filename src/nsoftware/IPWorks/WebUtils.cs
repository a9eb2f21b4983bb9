/*
 * Wraps engine objects (DavProperty, XmlQualifiedName, NamedFormField, FormDataPart) in public
 * classes whose properties forward to the engine object's getters and setters and rethrow each
 * EngineException as IPWorksException. The list classes present an underlying non-generic IList of
 * engine objects as typed lists. Writes unwrap a public wrapper to its engine object before
 * storing it, and reads wrap the stored engine object in a new public wrapper. Every mutating list
 * member first checks a read-only flag fixed at construction. The enumerator classes apply the
 * same wrapping to Current through a ValueTransform delegate supplied by their creator. Because a
 * wrapper holds the stored engine object itself, setting a property on an item read from a list
 * changes the element inside that list.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.ComponentModel;
using Xmpp;

namespace nsoftware.IPWorks
{
  /// <summary>
  /// Adapts a non-generic enumerator to IEnumerator&lt;TraceHop&gt; by passing each Current value
  /// through the supplied ValueTransform; iteration order, Reset support and behaviour when the
  /// source changes all come from the inner enumerator.
  /// </summary>
  public class TraceHopEnumerator : System.Collections.Generic.IEnumerator<TraceHop>, IDisposable, System.Collections.IEnumerator
  {
    /// <summary>
    /// Inner enumerator over the stored items. Dispose sets it to null, after which MoveNext, Reset
    /// and Current throw NullReferenceException.
    /// </summary>
    private System.Collections.IEnumerator m_Enumerator = null;
    /// <summary>
    /// Conversion applied to each non-null element, chosen by the code that creates this
    /// enumerator.
    /// </summary>
    private ValueTransform Wrap;

    internal TraceHopEnumerator(System.Collections.IEnumerator enumerator, ValueTransform wrap)
    {
      m_Enumerator = enumerator;
      Wrap = wrap;
    }

    /// <summary>
    /// Null elements bypass the delegate and come back as null, so the delegate never receives
    /// null.
    /// </summary>
    protected object WrapHelper(object o)
    {
      return o == null ? null : Wrap(o);
    }

    public TraceHop Current
    {
      get
      {
        // The delegate's result is cast to TraceHop, so a delegate returning any other type makes
        // this getter throw InvalidCastException; the non-generic Current below returns the same
        // value without the cast.
        return (TraceHop) WrapHelper(m_Enumerator.Current);
      }
    }

    object System.Collections.IEnumerator.Current
    {
      get
      {
        return WrapHelper(m_Enumerator.Current);
      }
    }

    public bool MoveNext()
    {
      return m_Enumerator.MoveNext();
    }

    /// <summary>
    /// Forwards unchanged, so whatever the inner enumerator does on Reset, including throwing,
    /// happens here.
    /// </summary>
    public void Reset()
    {
      m_Enumerator.Reset();
    }

    /// <summary>
    /// Only drops the reference; the inner enumerator itself is not disposed here, and this object
    /// cannot be used again afterwards.
    /// </summary>
    public void Dispose()
    {
      m_Enumerator = null;
    }
  }

  /// <summary>
  /// A property in a DAV resource.
  /// </summary>
  [TypeConverter(typeof(ExpandableObjectConverter))]
  public class DAVProperty : ICloneable, IDisposable, ISerializableProps
  {
    /// <summary>
    /// Engine object that every property reads and writes; the wrapper keeps no values of its own,
    /// so two DAVProperty instances built on one DavProperty always show the same data. It is null
    /// only after Dispose.
    /// </summary>
    private DavProperty obj = null;

    /// <summary>
    /// Starts from a new engine object, so the values reported before any setter runs are whatever
    /// DavProperty's constructor leaves.
    /// </summary>
    public DAVProperty()
    {
      obj = new DavProperty(); 
    }

    /// <summary>
    /// Passes the name to the engine constructor; the other fields start as that constructor sets
    /// them.
    /// </summary>
    public DAVProperty(String name)
    {
      obj = new DavProperty(name); 
    }

    /// <summary>
    /// Used by the list classes. It takes an existing engine object without copying it, so changes
    /// made through this wrapper reach every other holder of that object, such as the list it came
    /// from.
    /// </summary>
    internal DAVProperty(DavProperty obj)
    {
      this.obj = obj; 
    }

    /// <summary>
    /// Hands out the same engine object, not a copy; DAVPropertyList stores this reference when a
    /// DAVProperty is added to it.
    /// </summary>
    internal DavProperty Unwrap()
    {
      return obj;
    }

    /// <summary>
    /// An optional attribute associated with the property.
    /// </summary>
    [DefaultValue("")]
    public String Attr
    {
      // Attr maps to the engine's GetValue and SetValue. Only EngineException is converted to
      // IPWorksException (carrying the original); any other exception passes out unchanged, as in
      // every property of this file.
      get
      {
        try
        {
          return(obj.GetValue());
        }
        catch(EngineException e)
        {
          throw new IPWorksException(e);
        }
      }
      set
      {
        try
        {
          obj.SetValue(value);
        }
        catch(EngineException e)
        {
          throw new IPWorksException(e);
        }
      }
    }

    /// <summary>
    /// The name of the property.
    /// </summary>
    [DefaultValue("")]
    public String Name
    {
      get
      {
        try
        {
          return(obj.GetName());
        }
        catch(EngineException e)
        {
          throw new IPWorksException(e);
        }
      }
      set
      {
        try
        {
          obj.SetName(value);
        }
        catch(EngineException e)
        {
          throw new IPWorksException(e);
        }
      }
    }

    /// <summary>
    /// The namespace URI of the property.
    /// </summary>
    [DefaultValue("")]
    public String NamespaceURI
    {
      // Maps to the engine's XML namespace field.
      get
      {
        try
        {
          return(obj.GetXmlNamespace());
        }
        catch(EngineException e)
        {
          throw new IPWorksException(e);
        }
      }
      set
      {
        try
        {
          obj.SetXmlNamespace(value);
        }
        catch(EngineException e)
        {
          throw new IPWorksException(e);
        }
      }
    }

    /// <summary>
    /// The operation to be performed on the property.
    /// </summary>
    [DefaultValue(DAVPropertyOperations.opNone)]
    public DAVPropertyOperations Operation
    {
      // The operation is kept in the engine as an int (its priority field). The cast back does not
      // check the number, so an int matching no DAVPropertyOperations member comes back as an
      // undefined enum value rather than an error.
      get
      {
        try
        {
          return (DAVPropertyOperations) (obj.GetPriority());
        }
        catch(EngineException e)
        {
          throw new IPWorksException(e);
        }
      }
      set
      {
        try
        {
          // Any enum value, including one cast from an arbitrary int, is stored as its underlying
          // number without a range check.
          obj.SetPriority((int)value);
        }
        catch(EngineException e)
        {
          throw new IPWorksException(e);
        }
      }
    }

    /// <summary>
    /// The status of the property in the document.
    /// </summary>
    [DefaultValue("")]
    public String Status
    {
      // Get-only and reads the engine's language field, so callers cannot set Status through this
      // class.
      get
      {
        try
        {
          return(obj.GetLanguage());
        }
        catch(EngineException e)
        {
          throw new IPWorksException(e);
        }
      }
    }

    /// <summary>
    /// The value of the property.
    /// </summary>
    [DefaultValue("")]
    public String Value
    {
      // Maps to the engine's content field.
      get
      {
        try
        {
          return(obj.GetContent());
        }
        catch(EngineException e)
        {
          throw new IPWorksException(e);
        }
      }
      set
      {
        try
        {
          obj.SetContent(value);
        }
        catch(EngineException e)
        {
          throw new IPWorksException(e);
        }
      }
    }


    /// <summary>
    /// Disposes the engine object only when it implements IDisposable, then drops the reference.
    /// Later property access meets a null obj and throws NullReferenceException, which the catch
    /// blocks do not convert. A DAVPropertyList that handed out this wrapper still stores the
    /// now-disposed engine object.
    /// </summary>
    public void Dispose()
    {
      if (obj != null && obj is IDisposable) obj.Dispose();
      obj = null;
    }

    /// <summary>
    /// Clones the engine object and wraps the copy, so edits to the clone do not reach this
    /// instance's engine object; how deep the copy goes is up to DavProperty.Clone. Calling this
    /// after Dispose throws NullReferenceException.
    /// </summary>
    public object Clone()
    {
      return new DAVProperty((DavProperty)obj.Clone());
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public String[] GetDescriptiveProps()
    {
      // Hidden from editors. It returns the engine's descriptive property names, or an empty array
      // when the engine object does not implement ISerializableProps, which is also the result
      // after Dispose because null matches no type.
      if (obj is ISerializableProps) return obj.GetDescriptiveProps(); else return new String[0];
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool GetShouldSerialize()
    {
      // Uses the same fallback: false when the engine object lacks ISerializableProps or has been
      // disposed.
      if (obj is ISerializableProps) return obj.GetShouldSerialize(); else return false;
    }
  }

  /// <summary>
  /// Typed view over a non-generic IList holding DavProperty engine objects. The internal
  /// constructor keeps the given list as-is, not a copy, so changes through this view and changes
  /// made by other holders of that list are visible to both.
  /// </summary>
  public sealed class DAVPropertyList : ICloneable, System.Collections.Generic.IList<DAVProperty>, System.Collections.IList
  {
    /// <summary>
    /// Backing store. Wrap and Unwrap pass through items already in the target form, so elements
    /// may be stored either as DavProperty or as DAVProperty and still read back as DAVProperty.
    /// </summary>
    System.Collections.IList m_List = null;
    /// <summary>
    /// Set once in the constructor. When true, every mutating member throws NotSupportedException
    /// before touching m_List, while reads still work; it does not change the rules of the
    /// underlying list.
    /// </summary>
    bool readOnly = false;

    internal DAVPropertyList(System.Collections.IList list, bool readOnly)
    {
      m_List = list;
      this.readOnly = readOnly;
    }

    /// <summary>
    /// Stores the wrapper's engine object, not the wrapper itself, and stores null as null. Later
    /// edits made through the same DAVProperty therefore change the stored element.
    /// </summary>
    public void Add(DAVProperty value)
    {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Add(UnwrapHelper(value));
    }

    /// <summary>
    /// Compares engine objects, so a different DAVProperty wrapping the same DavProperty is found;
    /// whether two distinct engine objects count as equal depends on DavProperty's Equals.
    /// </summary>
    public bool Contains(DAVProperty value)
    {
      return m_List.Contains(UnwrapHelper(value));
    }

    public int IndexOf(DAVProperty value)
    {
      return m_List.IndexOf(UnwrapHelper(value));
    }

    public void Insert(int index, DAVProperty value)
    {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Insert(index, UnwrapHelper(value));
    }

    /// <summary>
    /// IList.Remove reports nothing, so presence is checked first. For a list holding engine
    /// objects a and b, removing a wrapper of some other object c gives contained = false, Remove
    /// does nothing, and false is returned; removing a wrapper of a returns true and leaves only b.
    /// </summary>
    public bool Remove(DAVProperty value)
    {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
      bool contained = m_List.Contains(UnwrapHelper(value));
      m_List.Remove(UnwrapHelper(value));
      return contained;
    }

    /// <summary>
    /// Walks the typed enumerator, so each element arrives as a new wrapper. Copying stops at the
    /// end of the array without an error: with 5 elements, an array of length 4 and index 2, only
    /// the first two elements land in slots 2 and 3 and the rest are dropped.
    /// </summary>
    public void CopyTo(DAVProperty[] array, int index)
    {
      System.Collections.IEnumerator m_Enumerator = this.GetEnumerator();
      while (m_Enumerator.MoveNext() && index < array.Length) 
      {
        array[index] = (DAVProperty)m_Enumerator.Current;
        index++;
      }
    }

    public System.Collections.Generic.IEnumerator<DAVProperty> GetEnumerator()
    {
      // Each call builds a new enumerator over m_List with Wrap as its transform, so every read of
      // Current yields a new DAVProperty.
      return new DAVPropertyEnumerator(m_List.GetEnumerator(), new ValueTransform(Wrap));
    }

    /// <summary>
    /// Returns the index that m_List.Add reports. An object that is neither DAVProperty nor
    /// DavProperty makes Unwrap throw InvalidCastException before anything is stored.
    /// </summary>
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

    /// <summary>
    /// Explicit IList indexer. It wraps and unwraps like the typed indexer but returns object
    /// without a cast.
    /// </summary>
    object System.Collections.IList.this[int index] 
    {
      get 
      {
        return WrapHelper(m_List[index]);
      }
      set 
      {
        if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
        m_List[index] = UnwrapHelper(value);
      }
    }

    /// <summary>
    /// Unlike the typed overload, this does not report whether anything was removed.
    /// </summary>
    public void Remove(object value)
    {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Remove(UnwrapHelper(value));
    }

    /// <summary>
    /// Enumerates m_List directly and wraps each element itself. Array.SetValue throws
    /// InvalidCastException if the array's element type cannot hold a DAVProperty, and copying
    /// stops silently at the array's end, as in the typed overload.
    /// </summary>
    public void CopyTo(Array array, int index)
    {
      System.Collections.IEnumerator m_Enumerator = m_List.GetEnumerator();
      while (m_Enumerator.MoveNext() && index < array.Length) 
      {
        array.SetValue(WrapHelper(m_Enumerator.Current), index);
        index++;
      }
    }

    /// <summary>
    /// Returns wrappers unchanged and casts anything else to DavProperty under a new wrapper on
    /// each call. Reading one index twice therefore gives two distinct DAVProperty objects sharing
    /// one engine object.
    /// </summary>
    private static object Wrap(object o)
    {
      if (o is DAVProperty) return o;
      else return new DAVProperty((DavProperty)o);
    }

    /// <summary>
    /// Reverse of Wrap: engine objects pass through, and anything else must be a DAVProperty and
    /// yields its stored engine object.
    /// </summary>
    private static object Unwrap(object o)
    {
      if (o is DavProperty) return o;
      else return ((DAVProperty)o).Unwrap();
    }

    /// <summary>
    /// These helpers keep null away from Wrap and Unwrap, so null elements round-trip as null.
    /// </summary>
    private object WrapHelper(object o)
    {
      return o == null ? null : Wrap(o);
    }

    private object UnwrapHelper(object o)
    {
      return o == null ? null : Unwrap(o);
    }

    public int Count
    {
      get
      {
        return m_List.Count;
      }
    }

    /// <summary>
    /// IsSynchronized and SyncRoot come from the underlying list; this class adds no locking of its
    /// own.
    /// </summary>
    public bool IsSynchronized
    {
      get
      {
        return m_List.IsSynchronized;
      }
    }

    public Object SyncRoot
    {
      get
      {
        return m_List.SyncRoot;
      }
    }

    /// <summary>
    /// Clones each source item before adding it, so the two lists do not share engine objects
    /// afterwards. On a read-only list the first Add throws, though an empty coll finishes without
    /// error; a null item in coll throws NullReferenceException at Clone.
    /// </summary>
    public void AddRange(DAVPropertyList coll)
    {
      foreach(DAVProperty item in coll)
        Add((DAVProperty) item.Clone());
    }

    public void Clear()
    {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Clear();
    }

    public bool IsFixedSize
    {
      get
      {
        return m_List.IsFixedSize;
      }
    }

    /// <summary>
    /// Reports only the flag given to the constructor, not m_List.IsReadOnly.
    /// </summary>
    public bool IsReadOnly
    {
      get
      {
        return readOnly;
      }
    }

    /// <summary>
    /// Index range checks are left to the underlying list.
    /// </summary>
    public void RemoveAt(int index)
    {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.RemoveAt(index);
    }

    /// <summary>
    /// The getter wraps the stored element anew on each call. The setter stores the given wrapper's
    /// engine object, so the old element is replaced rather than edited.
    /// </summary>
    public DAVProperty this[int index] 
    {
      get 
      {
        return (DAVProperty) WrapHelper(m_List[index]);
      }
      set 
      {
        if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
        m_List[index] = UnwrapHelper(value);
      }
    }

    /// <summary>
    /// Non-generic enumeration goes through WrappingEnumerator with the same Wrap transform, so a
    /// foreach over an IEnumerable reference also yields DAVProperty items.
    /// </summary>
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      return new WrappingEnumerator(m_List.GetEnumerator(), new ValueTransform(Wrap));
    }

    /// <summary>
    /// Builds an independent copy: a new ObjectList holding a clone of each element's engine
    /// object, with nulls kept as null and the read-only flag carried over. Adding to or removing
    /// from the copy leaves this list alone. this[i] is read twice per element, creating two
    /// short-lived wrappers around one engine object.
    /// </summary>
    public object Clone()
    {
      ObjectList list = new ObjectList();
      for (int i = 0; i < Count; i++)
      {
        list.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
      }
      return new DAVPropertyList(list, readOnly);
    }
  }

  /// <summary>
  /// Same adapter as TraceHopEnumerator, typed for DAVProperty. The lists pass their Wrap method,
  /// which turns each engine object into a new DAVProperty.
  /// </summary>
  public class DAVPropertyEnumerator : System.Collections.Generic.IEnumerator<DAVProperty>, IDisposable, System.Collections.IEnumerator
  {
    private System.Collections.IEnumerator m_Enumerator = null;
    private ValueTransform Wrap;

    internal DAVPropertyEnumerator(System.Collections.IEnumerator enumerator, ValueTransform wrap)
    {
      m_Enumerator = enumerator;
      Wrap = wrap;
    }

    protected object WrapHelper(object o)
    {
      return o == null ? null : Wrap(o);
    }

    public DAVProperty Current
    {
      get
      {
        // Casts the wrapped value to DAVProperty; the non-generic Current below returns it as
        // object.
        return (DAVProperty) WrapHelper(m_Enumerator.Current);
      }
    }

    object System.Collections.IEnumerator.Current
    {
      get
      {
        return WrapHelper(m_Enumerator.Current);
      }
    }

    public bool MoveNext()
    {
      return m_Enumerator.MoveNext();
    }

    public void Reset()
    {
      m_Enumerator.Reset();
    }

    /// <summary>
    /// Only drops the inner enumerator reference; later calls throw NullReferenceException.
    /// </summary>
    public void Dispose()
    {
      m_Enumerator = null;
    }
  }

  /// <summary>
  /// A resource that can be included in a collection resource on WebDAV.
  /// </summary>
  [TypeConverter(typeof(ExpandableObjectConverter))]
  public class DAVResource : ICloneable, IDisposable, ISerializableProps
  {
    /// <summary>
    /// Engine object behind every property. All properties here are get-only, so a DAVResource's
    /// values come from the engine object, usually one handed in by DAVResourceList.
    /// </summary>
    private XmlQualifiedName obj = null;

    /// <summary>
    /// Creates a fresh engine object, whose fields this class offers no way to set.
    /// </summary>
    public DAVResource()
    {
      obj = new XmlQualifiedName(); 
    }

    internal DAVResource(XmlQualifiedName obj)
    {
      this.obj = obj; 
    }

    internal XmlQualifiedName Unwrap()
    {
      return obj;
    }

    /// <summary>
    /// The language used in the representation.
    /// </summary>
    [DefaultValue("")]
    public String ContentLanguage
    {
      get
      {
        try
        {
          // ContentLanguage reads the engine's namespace-URI field. Each getter in this class maps
          // to one differently named engine getter and converts EngineException to
          // IPWorksException.
          return(obj.GetNamespaceUri());
        }
        catch(EngineException e)
        {
          throw new IPWorksException(e);
        }
      }
    }

    /// <summary>
    /// The size of the entity-body in octets.
    /// </summary>
    [DefaultValue("")]
    public String ContentLength
    {
      get
      {
        try
        {
          // Returned as a string, exactly as the engine's local-part field gives it; no numeric
          // parsing happens here.
          return(obj.GetLocalPart());
        }
        catch(EngineException e)
        {
          throw new IPWorksException(e);
        }
      }
    }

    /// <summary>
    /// The media type of the representation.
    /// </summary>
    [DefaultValue("")]
    public String ContentType
    {
      get
      {
        try
        {
          // Maps to the engine's kind field.
          return(obj.GetKind());
        }
        catch(EngineException e)
        {
          throw new IPWorksException(e);
        }
      }
    }

    /// <summary>
    /// The human-readable value of the name of the collection.
    /// </summary>
    [DefaultValue("")]
    public String DisplayName
    {
      get
      {
        try
        {
          // Reads the engine's prefix field.
          return(obj.GetPrefix());
        }
        catch(EngineException e)
        {
          throw new IPWorksException(e);
        }
      }
    }

    /// <summary>
    /// The timestamp of the date/time at which the underlying representation was last modified.
    /// </summary>
    [DefaultValue("")]
    public String LastModified
    {
      get
      {
        try
        {
          // Passed on as the engine's format string; no date parsing happens here.
          return(obj.GetFormat());
        }
        catch(EngineException e)
        {
          throw new IPWorksException(e);
        }
      }
    }

    /// <summary>
    /// The URI of the resource that the remaining fields describe.
    /// </summary>
    [DefaultValue("")]
    public String ResourceURI
    {
      get
      {
        try
        {
          // Reads the engine's name field.
          return(obj.GetName());
        }
        catch(EngineException e)
        {
          throw new IPWorksException(e);
        }
      }
    }


    /// <summary>
    /// Same pattern as DAVProperty.Dispose: it disposes an IDisposable engine object, which a list
    /// may still hold, then nulls the reference so later property access throws
    /// NullReferenceException.
    /// </summary>
    public void Dispose()
    {
      if (obj != null && obj is IDisposable) obj.Dispose();
      obj = null;
    }

    public object Clone()
    {
      // Wraps a clone of the engine object; the copy's depth is decided by XmlQualifiedName.Clone.
      return new DAVResource((XmlQualifiedName)obj.Clone());
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public String[] GetDescriptiveProps()
    {
      // Returns an empty array when the engine object lacks ISerializableProps or after Dispose.
      if (obj is ISerializableProps) return obj.GetDescriptiveProps(); else return new String[0];
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool GetShouldSerialize()
    {
      if (obj is ISerializableProps) return obj.GetShouldSerialize(); else return false;
    }
  }

  /// <summary>
  /// Same typed view as DAVPropertyList, over XmlQualifiedName engine objects presented as
  /// DAVResource. DAVResource has no setters, so items cannot be edited in place, but they can be
  /// added, replaced or removed unless the list is read-only.
  /// </summary>
  public sealed class DAVResourceList : ICloneable, System.Collections.Generic.IList<DAVResource>, System.Collections.IList
  {
    System.Collections.IList m_List = null;
    bool readOnly = false;

    internal DAVResourceList(System.Collections.IList list, bool readOnly)
    {
      m_List = list;
      this.readOnly = readOnly;
    }

    public void Add(DAVResource value)
    {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Add(UnwrapHelper(value));
    }

    public bool Contains(DAVResource value)
    {
      return m_List.Contains(UnwrapHelper(value));
    }

    public int IndexOf(DAVResource value)
    {
      return m_List.IndexOf(UnwrapHelper(value));
    }

    public void Insert(int index, DAVResource value)
    {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Insert(index, UnwrapHelper(value));
    }

    /// <summary>
    /// Returns whether the unwrapped engine object was present before the underlying Remove, which
    /// itself reports nothing.
    /// </summary>
    public bool Remove(DAVResource value)
    {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
      bool contained = m_List.Contains(UnwrapHelper(value));
      m_List.Remove(UnwrapHelper(value));
      return contained;
    }

    /// <summary>
    /// Stops at the array's end without error, so elements beyond the array's capacity are dropped.
    /// </summary>
    public void CopyTo(DAVResource[] array, int index)
    {
      System.Collections.IEnumerator m_Enumerator = this.GetEnumerator();
      while (m_Enumerator.MoveNext() && index < array.Length) 
      {
        array[index] = (DAVResource)m_Enumerator.Current;
        index++;
      }
    }

    public System.Collections.Generic.IEnumerator<DAVResource> GetEnumerator()
    {
      return new DAVResourceEnumerator(m_List.GetEnumerator(), new ValueTransform(Wrap));
    }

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
      get 
      {
        return WrapHelper(m_List[index]);
      }
      set 
      {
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
      System.Collections.IEnumerator m_Enumerator = m_List.GetEnumerator();
      while (m_Enumerator.MoveNext() && index < array.Length) 
      {
        array.SetValue(WrapHelper(m_Enumerator.Current), index);
        index++;
      }
    }

    /// <summary>
    /// Creates a new DAVResource around each stored engine object, so reads never return the same
    /// wrapper twice; an element of any other type throws InvalidCastException.
    /// </summary>
    private static object Wrap(object o)
    {
      if (o is DAVResource) return o;
      else return new DAVResource((XmlQualifiedName)o);
    }

    private static object Unwrap(object o)
    {
      if (o is XmlQualifiedName) return o;
      else return ((DAVResource)o).Unwrap();
    }

    private object WrapHelper(object o)
    {
      return o == null ? null : Wrap(o);
    }

    private object UnwrapHelper(object o)
    {
      return o == null ? null : Unwrap(o);
    }

    public int Count
    {
      get
      {
        return m_List.Count;
      }
    }

    public bool IsSynchronized
    {
      get
      {
        return m_List.IsSynchronized;
      }
    }

    public Object SyncRoot
    {
      get
      {
        return m_List.SyncRoot;
      }
    }

    /// <summary>
    /// Adds clones of coll's items, so this list never shares engine objects with coll; a read-only
    /// target throws on its first item.
    /// </summary>
    public void AddRange(DAVResourceList coll)
    {
      foreach(DAVResource item in coll)
        Add((DAVResource) item.Clone());
    }

    public void Clear()
    {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Clear();
    }

    public bool IsFixedSize
    {
      get
      {
        return m_List.IsFixedSize;
      }
    }

    public bool IsReadOnly
    {
      get
      {
        return readOnly;
      }
    }

    public void RemoveAt(int index)
    {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.RemoveAt(index);
    }

    public DAVResource this[int index] 
    {
      get 
      {
        return (DAVResource) WrapHelper(m_List[index]);
      }
      set 
      {
        if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
        m_List[index] = UnwrapHelper(value);
      }
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      return new WrappingEnumerator(m_List.GetEnumerator(), new ValueTransform(Wrap));
    }

    /// <summary>
    /// Independent copy of the elements' engine objects in a new ObjectList, keeping nulls and the
    /// read-only flag.
    /// </summary>
    public object Clone()
    {
      ObjectList list = new ObjectList();
      for (int i = 0; i < Count; i++)
      {
        list.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
      }
      return new DAVResourceList(list, readOnly);
    }
  }

  /// <summary>
  /// Same adapter as TraceHopEnumerator, typed for DAVResource and driven by DAVResourceList's
  /// Wrap.
  /// </summary>
  public class DAVResourceEnumerator : System.Collections.Generic.IEnumerator<DAVResource>, IDisposable, System.Collections.IEnumerator
  {
    private System.Collections.IEnumerator m_Enumerator = null;
    private ValueTransform Wrap;

    internal DAVResourceEnumerator(System.Collections.IEnumerator enumerator, ValueTransform wrap)
    {
      m_Enumerator = enumerator;
      Wrap = wrap;
    }

    protected object WrapHelper(object o)
    {
      return o == null ? null : Wrap(o);
    }

    public DAVResource Current
    {
      get
      {
        return (DAVResource) WrapHelper(m_Enumerator.Current);
      }
    }

    object System.Collections.IEnumerator.Current
    {
      get
      {
        return WrapHelper(m_Enumerator.Current);
      }
    }

    public bool MoveNext()
    {
      return m_Enumerator.MoveNext();
    }

    public void Reset()
    {
      m_Enumerator.Reset();
    }

    /// <summary>
    /// Drops the inner enumerator; later MoveNext or Current calls throw NullReferenceException.
    /// </summary>
    public void Dispose()
    {
      m_Enumerator = null;
    }
  }

  /// <summary>
  /// A variable to be added to a XSend request.
  /// </summary>
  [TypeConverter(typeof(ExpandableObjectConverter))]
  public class FormVar : ICloneable, IDisposable, ISerializableProps
  {
    /// <summary>
    /// Engine form field that Name and Value read and write; null only after Dispose.
    /// </summary>
    private NamedFormField obj = null;

    public FormVar()
    {
      obj = new NamedFormField(); 
    }

    /// <summary>
    /// Hands both strings to the engine constructor, so the variable is complete without calling
    /// the setters.
    /// </summary>
    public FormVar(String name, String value)
    {
      obj = new NamedFormField(name, value); 
    }

    internal FormVar(NamedFormField obj)
    {
      this.obj = obj; 
    }

    internal NamedFormField Unwrap()
    {
      return obj;
    }

    /// <summary>
    /// The name of the variable.
    /// </summary>
    [DefaultValue("")]
    public String Name
    {
      get
      {
        try
        {
          return(obj.GetName());
        }
        catch(EngineException e)
        {
          throw new IPWorksException(e);
        }
      }
      set
      {
        try
        {
          obj.SetName(value);
        }
        catch(EngineException e)
        {
          throw new IPWorksException(e);
        }
      }
    }

    /// <summary>
    /// The value of the variable.
    /// </summary>
    [DefaultValue("")]
    public String Value
    {
      get
      {
        try
        {
          // Value maps to the engine's field-value accessors, with EngineException rethrown as
          // IPWorksException.
          return(obj.GetFieldValue());
        }
        catch(EngineException e)
        {
          throw new IPWorksException(e);
        }
      }
      set
      {
        try
        {
          obj.SetFieldValue(value);
        }
        catch(EngineException e)
        {
          throw new IPWorksException(e);
        }
      }
    }


    /// <summary>
    /// Disposes an IDisposable engine object and nulls the reference; a FormVarList that handed out
    /// this wrapper still stores that engine object.
    /// </summary>
    public void Dispose()
    {
      if (obj != null && obj is IDisposable) obj.Dispose();
      obj = null;
    }

    /// <summary>
    /// The clone holds its own engine copy, so changing the clone's Name or Value leaves this
    /// instance alone.
    /// </summary>
    public object Clone()
    {
      return new FormVar((NamedFormField)obj.Clone());
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public String[] GetDescriptiveProps()
    {
      if (obj is ISerializableProps) return obj.GetDescriptiveProps(); else return new String[0];
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool GetShouldSerialize()
    {
      if (obj is ISerializableProps) return obj.GetShouldSerialize(); else return false;
    }
  }

  /// <summary>
  /// Same typed view over NamedFormField engine objects presented as FormVar. Since FormVar has
  /// setters, changing Name or Value on an item read from here changes the stored element.
  /// </summary>
  public sealed class FormVarList : ICloneable, System.Collections.Generic.IList<FormVar>, System.Collections.IList
  {
    System.Collections.IList m_List = null;
    bool readOnly = false;

    internal FormVarList(System.Collections.IList list, bool readOnly)
    {
      m_List = list;
      this.readOnly = readOnly;
    }

    public void Add(FormVar value)
    {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Add(UnwrapHelper(value));
    }

    public bool Contains(FormVar value)
    {
      return m_List.Contains(UnwrapHelper(value));
    }

    public int IndexOf(FormVar value)
    {
      return m_List.IndexOf(UnwrapHelper(value));
    }

    public void Insert(int index, FormVar value)
    {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Insert(index, UnwrapHelper(value));
    }

    /// <summary>
    /// Checks for presence before removing, so the result is false when no equal engine object was
    /// stored.
    /// </summary>
    public bool Remove(FormVar value)
    {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
      bool contained = m_List.Contains(UnwrapHelper(value));
      m_List.Remove(UnwrapHelper(value));
      return contained;
    }

    public void CopyTo(FormVar[] array, int index)
    {
      System.Collections.IEnumerator m_Enumerator = this.GetEnumerator();
      while (m_Enumerator.MoveNext() && index < array.Length) 
      {
        array[index] = (FormVar)m_Enumerator.Current;
        index++;
      }
    }

    public System.Collections.Generic.IEnumerator<FormVar> GetEnumerator()
    {
      return new FormVarEnumerator(m_List.GetEnumerator(), new ValueTransform(Wrap));
    }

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
      get 
      {
        return WrapHelper(m_List[index]);
      }
      set 
      {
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
      System.Collections.IEnumerator m_Enumerator = m_List.GetEnumerator();
      while (m_Enumerator.MoveNext() && index < array.Length) 
      {
        array.SetValue(WrapHelper(m_Enumerator.Current), index);
        index++;
      }
    }

    /// <summary>
    /// Stored FormVar items pass through; NamedFormField items get a new wrapper on each read.
    /// </summary>
    private static object Wrap(object o)
    {
      if (o is FormVar) return o;
      else return new FormVar((NamedFormField)o);
    }

    private static object Unwrap(object o)
    {
      if (o is NamedFormField) return o;
      else return ((FormVar)o).Unwrap();
    }

    private object WrapHelper(object o)
    {
      return o == null ? null : Wrap(o);
    }

    private object UnwrapHelper(object o)
    {
      return o == null ? null : Unwrap(o);
    }

    public int Count
    {
      get
      {
        return m_List.Count;
      }
    }

    public bool IsSynchronized
    {
      get
      {
        return m_List.IsSynchronized;
      }
    }

    public Object SyncRoot
    {
      get
      {
        return m_List.SyncRoot;
      }
    }

    /// <summary>
    /// Adds a clone of each item, so editing this list's items does not affect coll's.
    /// </summary>
    public void AddRange(FormVarList coll)
    {
      foreach(FormVar item in coll)
        Add((FormVar) item.Clone());
    }

    public void Clear()
    {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Clear();
    }

    public bool IsFixedSize
    {
      get
      {
        return m_List.IsFixedSize;
      }
    }

    public bool IsReadOnly
    {
      get
      {
        return readOnly;
      }
    }

    public void RemoveAt(int index)
    {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.RemoveAt(index);
    }

    public FormVar this[int index] 
    {
      get 
      {
        return (FormVar) WrapHelper(m_List[index]);
      }
      set 
      {
        if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
        m_List[index] = UnwrapHelper(value);
      }
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      return new WrappingEnumerator(m_List.GetEnumerator(), new ValueTransform(Wrap));
    }

    /// <summary>
    /// The copy gets its own ObjectList of cloned engine objects and the same read-only flag.
    /// </summary>
    public object Clone()
    {
      ObjectList list = new ObjectList();
      for (int i = 0; i < Count; i++)
      {
        list.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
      }
      return new FormVarList(list, readOnly);
    }
  }

  /// <summary>
  /// Same adapter, typed for FormVar; each Current read produces a new wrapper around the stored
  /// engine object.
  /// </summary>
  public class FormVarEnumerator : System.Collections.Generic.IEnumerator<FormVar>, IDisposable, System.Collections.IEnumerator
  {
    private System.Collections.IEnumerator m_Enumerator = null;
    private ValueTransform Wrap;

    internal FormVarEnumerator(System.Collections.IEnumerator enumerator, ValueTransform wrap)
    {
      m_Enumerator = enumerator;
      Wrap = wrap;
    }

    protected object WrapHelper(object o)
    {
      return o == null ? null : Wrap(o);
    }

    public FormVar Current
    {
      get
      {
        return (FormVar) WrapHelper(m_Enumerator.Current);
      }
    }

    object System.Collections.IEnumerator.Current
    {
      get
      {
        return WrapHelper(m_Enumerator.Current);
      }
    }

    public bool MoveNext()
    {
      return m_Enumerator.MoveNext();
    }

    public void Reset()
    {
      m_Enumerator.Reset();
    }

    public void Dispose()
    {
      m_Enumerator = null;
    }
  }

  /// <summary>
  /// A file to be added to a XSend request.
  /// </summary>
  [TypeConverter(typeof(ExpandableObjectConverter))]
  public class FileVar : ICloneable, IDisposable, ISerializableProps
  {
    /// <summary>
    /// Engine part holding the input field name and the content to send, which may be given as a
    /// file name, a stream or bytes.
    /// </summary>
    private FormDataPart obj = null;

    public FileVar()
    {
      obj = new FormDataPart(); 
    }

    /// <summary>
    /// Only records the name and the file string in the engine object; nothing is opened or read
    /// here.
    /// </summary>
    public FileVar(String name, String file)
    {
      obj = new FormDataPart(name, file); 
    }

    public FileVar(String name, System.IO.Stream inputStream)
    {
      // Any Stream converts to the engine's MessageStream, which reads through it. A null stream
      // passes through as null.
      obj = new FormDataPart(name, (MessageStream)inputStream);
    }

    /// <summary>
    /// The array is cloned, so later changes to the caller's array do not alter the part's content;
    /// null stays null.
    /// </summary>
    public FileVar(String name, Byte[] inputData)
    {
      obj = new FormDataPart(name, inputData != null ? (byte[])inputData.Clone() : null);
    }

    internal FileVar(FormDataPart obj)
    {
      this.obj = obj; 
    }

    internal FormDataPart Unwrap()
    {
      return obj;
    }

    /// <summary>
    /// The optional content type of the file.
    /// </summary>
    [DefaultValue("")]
    public String ContentType
    {
      get
      {
        try
        {
          // Maps to the engine's content-type field.
          return(obj.GetContentType());
        }
        catch(EngineException e)
        {
          throw new IPWorksException(e);
        }
      }
      set
      {
        try
        {
          obj.SetContentType(value);
        }
        catch(EngineException e)
        {
          throw new IPWorksException(e);
        }
      }
    }

    /// <summary>
    /// The file to be sent.
    /// </summary>
    [DefaultValue("")]
    public String File
    {
      get
      {
        try
        {
          // The getter reads GetFile while the setter calls SetFileName; both map to the engine's
          // file field as named.
          return(obj.GetFile());
        }
        catch(EngineException e)
        {
          throw new IPWorksException(e);
        }
      }
      set
      {
        try
        {
          obj.SetFileName(value);
        }
        catch(EngineException e)
        {
          throw new IPWorksException(e);
        }
      }
    }

    /// <summary>
    /// A byte array containing the file to be sent.
    /// </summary>
    public Byte[] InputDataB
    {
      // Write-only. The array is cloned before storing, like in the byte-array constructor, so the
      // caller may reuse its buffer afterwards.
      set
      {
        try
        {
          obj.SetContent(value != null ? (byte[])value.Clone() : null);
        }
        catch(EngineException e)
        {
          throw new IPWorksException(e);
        }
      }
    }

    /// <summary>
    /// A string containing the file to be sent.
    /// </summary>
    public String InputData
    {
      // Write-only. The string is encoded to bytes with the charset the engine object reports when
      // this setter runs, so the stored bytes depend on that charset at that moment; null handling
      // is up to TextDecoder.Encode.
      set
      {
        try
        {
          obj.SetContent(TextDecoder.Encode(value, obj.GetCharset()));
        }
        catch(EngineException e)
        {
          throw new IPWorksException(e);
        }
      }
    }


    /// <summary>
    /// Sets InputDataB to a subarray of the provided array.
    /// </summary>
    public void SetInputData(Byte[] inputData, int offset, int length)
    {
      // No copy is made here, unlike InputDataB: the array, offset and length go straight to
      // SetContentRange, which decides the range checks. For example, a 10-byte array with offset
      // 2 and length 5 names bytes 2 through 6.
      try
      {
        obj.SetContentRange(inputData, offset, length);
      }
      catch (EngineException e)
      {
        throw new IPWorksException(e);
      }
    }

    /// <summary>
    /// The stream containing the file to be sent.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public System.IO.Stream InputStream
    {
      get
      {
        try
        {
          // Casts the engine's stream back to System.IO.Stream for callers.
          return (System.IO.Stream)obj.GetInputStream();
        }
        catch(EngineException e)
        {
          throw new IPWorksException(e);
        }
      }
      set
      {
        try
        {
          // Any Stream converts to the engine's MessageStream, as in the stream constructor.
          obj.SetInputStream((MessageStream)value);
        }
        catch(EngineException e)
        {
          throw new IPWorksException(e);
        }
      }
    }

    /// <summary>
    /// The name of the file input field.
    /// </summary>
    [DefaultValue("")]
    public String Name
    {
      get
      {
        try
        {
          // Maps to the engine's name field, the name of the form input that carries the file.
          return(obj.GetName());
        }
        catch(EngineException e)
        {
          throw new IPWorksException(e);
        }
      }
      set
      {
        try
        {
          obj.SetName(value);
        }
        catch(EngineException e)
        {
          throw new IPWorksException(e);
        }
      }
    }


    /// <summary>
    /// Disposes the engine part if it implements IDisposable and drops it; later property access
    /// throws NullReferenceException.
    /// </summary>
    public void Dispose()
    {
      if (obj != null && obj is IDisposable) obj.Dispose();
      obj = null;
    }

    public object Clone()
    {
      // Wraps a clone of the engine part; whether stream or byte content is shared with the
      // original is up to FormDataPart.Clone.
      return new FileVar((FormDataPart)obj.Clone());
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public String[] GetDescriptiveProps()
    {
      // Empty array when the engine part lacks ISerializableProps or after Dispose.
      if (obj is ISerializableProps) return obj.GetDescriptiveProps(); else return new String[0];
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool GetShouldSerialize()
    {
      // False when the engine part lacks ISerializableProps or after Dispose.
      if (obj is ISerializableProps) return obj.GetShouldSerialize(); else return false;
    }
  }
}
