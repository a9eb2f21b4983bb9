using System;
using System.Runtime.Serialization;
using System.Security;
using System.Security.Permissions;
namespace nsoftware.IPWorks {
  /// <summary>
  /// This type adds no state. Code comes from IPWorksException and is 0 unless the exception was
  /// built from an engine exception.
  /// </summary>
  [Serializable]
  public class IPWorksSmtpException : IPWorksException {
    public IPWorksSmtpException() : base() { }
    public IPWorksSmtpException(String msg) : base(msg) { }
    public IPWorksSmtpException(String msg, Exception e) : base(msg, e) { }
    /// <summary>
    /// Deserialization calls this constructor. The base restores Code, so it must stay chained to
    /// base.
    /// </summary>
    protected IPWorksSmtpException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    /// <summary>
    /// Callers must hold the serialization-formatter permission. Data is stored only by the base
    /// class.
    /// </summary>
    [SecurityPermissionAttribute(SecurityAction.Demand,SerializationFormatter=true)]
    public override void GetObjectData(SerializationInfo info, StreamingContext context)
      { base.GetObjectData(info, context); }
    internal IPWorksSmtpException(global::Xmpp.EngineException e) : base(e) {}
  }
}
