using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
namespace nsoftware.IPWorks {
  /// <summary>
  /// Base of the exceptions the components throw. Message is the error description and Code the
  /// error number.
  /// </summary>
  [Serializable]
  public class IPWorksException : Exception {
    private int code;
    public IPWorksException() : base() { }
    public IPWorksException(String msg) : base(msg) { }
    public IPWorksException(String msg, Exception e) : base(msg, e) { }
    protected IPWorksException(SerializationInfo info, StreamingContext context) : base(info, context) { code = info.GetInt32("Code"); }
    internal IPWorksException(global::Xmpp.EngineException e) : base(e.f()) { code = e.e(); }

    /// <summary>The error code.</summary>
    public int Code { get { return code; } }

    [SecurityPermissionAttribute(SecurityAction.Demand,SerializationFormatter=true)]
    public override void GetObjectData(SerializationInfo info, StreamingContext context)
      { base.GetObjectData(info, context); info.AddValue("Code", code); }
  }
}
