/*
 * Wraps one Xmpp.SoapParameter and exposes its name, value and XML attributes as properties,
 * converting each Xmpp.EngineException raised by the wrapped object into an IPWorksException. The
 * internal constructor adopts an existing native parameter and Unwrap returns it, which is how the
 * list class moves between stored native objects and wrappers. Dispose releases the native object
 * and sets obj to null.
 */
using System;
using System.ComponentModel;

namespace nsoftware.IPWorks {
  /// <summary>
  /// With ExpandableObjectConverter a property grid shows Attrs, Name and Value as nested entries.
  /// </summary>
  [TypeConverter(typeof(ExpandableObjectConverter))]
  public class SOAPParam : ICloneable, IDisposable, global::Xmpp.ISerializableProps {
    private global::Xmpp.SoapParameter obj = null;

    public SOAPParam() {
      obj = new global::Xmpp.SoapParameter();
    }
    public SOAPParam(string name, string value) {
      obj = new global::Xmpp.SoapParameter(name, value);
    }

    /// <summary>
    /// No copy is made: this wrapper and any other holder of obj see the same native parameter.
    /// </summary>
    internal SOAPParam(global::Xmpp.SoapParameter obj) {
      this.obj = obj;
    }
    internal global::Xmpp.SoapParameter Unwrap() {
      return obj;
    }

#region Properties
    /// <summary>
    /// Optional XML attributes to associate with the parameter element.
    /// </summary>
    [DefaultValue("")]
    public string Attrs { 
      get {
        try {
          return obj.GetAttrs();
        }
        catch(global::Xmpp.EngineException ex) {
          throw new IPWorksException(ex);
        }
      }
      set {
        try {
          obj.SetAttrs(value);
        }
        catch(global::Xmpp.EngineException ex) {
          throw new IPWorksException(ex);
        }
      }
    }

    /// <summary>
    /// The name of the parameter.
    /// </summary>
    [DefaultValue("")]
    public string Name { 
      get {
        try {
          return obj.GetName();
        }
        catch(global::Xmpp.EngineException ex) {
          throw new IPWorksException(ex);
        }
      }
      set {
        try {
          obj.SetName(value);
        }
        catch(global::Xmpp.EngineException ex) {
          throw new IPWorksException(ex);
        }
      }
    }

    /// <summary>
    /// The Value of the parameter.
    /// </summary>
    [DefaultValue("")]
    public string Value { 
      get {
        try {
          return obj.GetValue();
        }
        catch(global::Xmpp.EngineException ex) {
          throw new IPWorksException(ex);
        }
      }
      set {
        try {
          obj.SetValue(value);
        }
        catch(global::Xmpp.EngineException ex) {
          throw new IPWorksException(ex);
        }
      }
    }
#endregion

#region Methods
    public void Dispose() {
      if(obj!=null && obj is IDisposable) {
        obj.Dispose();
      }

      // Once obj is null, every property and Clone throws NullReferenceException, which the
      // EngineException handlers do not translate.
      obj = null;
    }

    /// <summary>
    /// This operation clones a SOAPParam object
    /// </summary> 
    public object Clone() {
      return new SOAPParam((global::Xmpp.SoapParameter) obj.Clone());
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public string[] GetDescriptiveProps() {
      // Null after Dispose fails the type test, so an empty array is returned instead of an
      // exception.
      if(obj is global::Xmpp.ISerializableProps)
        return obj.GetDescriptiveProps();

      return new string[0];
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool GetShouldSerialize() {
      // Likewise reports false for a disposed wrapper.
      if(obj is global::Xmpp.ISerializableProps)
        return obj.GetShouldSerialize();
      return false;
    }
#endregion
  }
}
