/*
 * Dns-specific exception adding no members of its own: every constructor and GetObjectData defer
 * to IPWorksException, and the internal constructor wraps the engine exceptions most Dns members
 * catch.
 */
using System;
using System.Runtime.Serialization;
using System.Security;
using System.Security.Permissions;
namespace nsoftware.IPWorks {
  [Serializable]
  public class IPWorksDnsException : IPWorksException {
    public IPWorksDnsException() : base() { }
    public IPWorksDnsException(String msg) : base(msg) { }
    public IPWorksDnsException(String msg, Exception e) : base(msg, e) { }
    protected IPWorksDnsException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    /// <summary>
    /// Callers must hold serialization-formatter permission before the state is written.
    /// </summary>
    [SecurityPermissionAttribute(SecurityAction.Demand,SerializationFormatter=true)]
    public override void GetObjectData(SerializationInfo info, StreamingContext context)
      { base.GetObjectData(info, context); }
    internal IPWorksDnsException(global::Xmpp.EngineException e) : base(e) {}
  }
}
