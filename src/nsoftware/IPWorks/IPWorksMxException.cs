/*
 * Exception type that MxLookup throws: each of its property accessors and methods catches an
 * engine exception and rethrows it wrapped in this type.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using nsoftware.IPWorks;

namespace nsoftware.IPWorks {
  [Serializable]
  public class IPWorksMxException : IPWorksException {

    public IPWorksMxException() : base() { }

    public IPWorksMxException(string msg) :
      base(msg) { }

    public IPWorksMxException(string msg, Exception e) :
      base(msg, e) { }

    protected IPWorksMxException(SerializationInfo info,
              StreamingContext context) : base(info, context) { }

    /// <summary>
    /// Adds no fields of its own, so serialization stores only what the base class writes. Callers
    /// need serialization-formatter permission.
    /// </summary>
    [SecurityPermissionAttribute(SecurityAction.Demand,
      SerializationFormatter=true)]
    public override void GetObjectData(SerializationInfo info,
               StreamingContext context) {
      base.GetObjectData(info, context);
    }

    internal IPWorksMxException(global::Xmpp.EngineException e) : base(e) { }

  }

}
