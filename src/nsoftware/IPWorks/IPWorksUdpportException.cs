using System;
using System.Runtime.Serialization;
using System.Security;
using System.Security.Permissions;
namespace nsoftware.IPWorks {
  /// <summary>
  /// Serializable lets the exception cross serialization boundaries, which works only with the
  /// protected constructor below.
  /// </summary>
  [Serializable]
  public class IPWorksUdpportException : IPWorksException {
    public IPWorksUdpportException() : base() { }
    public IPWorksUdpportException(String msg) : base(msg) { }
    public IPWorksUdpportException(String msg, Exception e) : base(msg, e) { }
    /// <summary>
    /// The protected constructor rebuilds the exception from serialized data. Without it, a
    /// serialized instance could not be read back.
    /// </summary>
    protected IPWorksUdpportException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    /// <summary>
    /// Callers must hold the serialization-formatter permission. Data is stored only by the base
    /// class.
    /// </summary>
    [SecurityPermissionAttribute(SecurityAction.Demand,SerializationFormatter=true)]
    public override void GetObjectData(SerializationInfo info, StreamingContext context)
      { base.GetObjectData(info, context); }
    /// <summary>
    /// Only code in this assembly can wrap an engine exception this way.
    /// </summary>
    internal IPWorksUdpportException(global::Xmpp.EngineException e) : base(e) {}
  }
}
