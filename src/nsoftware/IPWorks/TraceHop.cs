using System;
using System.ComponentModel;

namespace nsoftware.IPWorks {
  /// <summary>
  /// ExpandableObjectConverter lets designers show each hop's fields in a property grid.
  /// </summary>
  [TypeConverter(typeof(ExpandableObjectConverter))]
  public class TraceHop : ICloneable, IDisposable, global::Xmpp.ISerializableProps {
    /// <summary>
    /// The engine hop backs all properties. The public surface is read-only, and only the engine
    /// fills it.
    /// </summary>
    private global::Xmpp.NativeTraceHop obj = null;

    public TraceHop() {
      obj = new global::Xmpp.NativeTraceHop();
    }

    /// <summary>
    /// This wraps an existing engine hop without copying it, so it reflects whatever the engine
    /// holds.
    /// </summary>
    internal TraceHop(global::Xmpp.NativeTraceHop obj) {
      this.obj = obj;
    }
    internal global::Xmpp.NativeTraceHop Unwrap() {
      return obj;
    }

#region Properties
    /// <summary>
    /// Error code returned for this hop.
    /// </summary>
    [DefaultValue(0)]
    public int ErrorCode { 
      get {
        try {
          // Engine errors are rethrown as IPWorksException so callers handle a single exception
          // type. All getters below follow this pattern.
          return obj.GetErrorCode();
        }
        catch(global::Xmpp.EngineException ex) {
          throw new IPWorksException(ex);
        }
      }
    }

    /// <summary>
    /// Error description, if any, obtained for this hop.
    /// </summary>
    [DefaultValue("")]
    public string ErrorDescription { 
      get {
        try {
          return obj.GetErrorDescription();
        }
        catch(global::Xmpp.EngineException ex) {
          throw new IPWorksException(ex);
        }
      }
    }

    /// <summary>
    /// The IP address of this hop.
    /// </summary>
    [DefaultValue("")]
    public string HostAddress { 
      get {
        try {
          return obj.GetHostAddress();
        }
        catch(global::Xmpp.EngineException ex) {
          throw new IPWorksException(ex);
        }
      }
    }

    /// <summary>
    /// The fully qualified domain name of this hop.
    /// </summary>
    [DefaultValue("")]
    public string HostName { 
      get {
        try {
          return obj.GetHostName();
        }
        catch(global::Xmpp.EngineException ex) {
          throw new IPWorksException(ex);
        }
      }
    }

    /// <summary>
    /// The time it took to traceroute this hop in milliseconds.
    /// </summary>
    [DefaultValue(0)]
    public int Time { 
      get {
        try {
          // The engine value is returned unchanged, in the milliseconds stated above.
          return obj.GetTime();
        }
        catch(global::Xmpp.EngineException ex) {
          throw new IPWorksException(ex);
        }
      }
    }
#endregion

#region Methods
    /// <summary>
    /// The engine hop is disposed only if it is IDisposable. Afterwards obj is null, so any getter
    /// or Clone throws NullReferenceException. Repeated calls are harmless.
    /// </summary>
    public void Dispose() {
      if(obj!=null && obj is IDisposable) {
        ((IDisposable)obj).Dispose();
      }

      obj = null;
    }

    /// <summary>
    /// This operation clones a TraceHop object
    /// </summary> 
    public object Clone() {
      return new TraceHop((global::Xmpp.NativeTraceHop) obj.Clone());
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public string[] GetDescriptiveProps() {
      if(obj is global::Xmpp.ISerializableProps)
        return ((global::Xmpp.ISerializableProps)obj).GetDescriptiveProps();

      return new string[0];
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool GetShouldSerialize() {
      if(obj is global::Xmpp.ISerializableProps)
        return ((global::Xmpp.ISerializableProps)obj).GetShouldSerialize();
      return false;
    }
#endregion
  }
}
