using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using nsoftware.IPWorks;
using Xmpp;
namespace nsoftware.IPWorks {
/// <summary>
/// Serializable so the exception can cross serialization boundaries; it adds no fields of its own.
/// </summary>
[Serializable()]
public class IPWorksCaldavException : nsoftware.IPWorks.IPWorksException {
  public IPWorksCaldavException() : base() {}

  public IPWorksCaldavException(string msg) : base(msg) {}

  public IPWorksCaldavException(string msg, Exception e) : base(msg, e) {}

  protected IPWorksCaldavException(SerializationInfo info, StreamingContext context) : base(info, context) {}

  /// <summary>
  /// Adds no extra state, but keeps the serialization formatter permission demand in place.
  /// </summary>
  [SecurityPermission(SecurityAction.Demand, SerializationFormatter=true)]
  public override void GetObjectData(SerializationInfo info, StreamingContext context) {
    base.GetObjectData(info, context);
  }

  /// <summary>
  /// Wraps an engine exception so the component exposes its own exception type.
  /// </summary>
  internal IPWorksCaldavException(EngineException e) : base(e) { }
}

}
