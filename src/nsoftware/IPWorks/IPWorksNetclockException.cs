/*
 * Exception type that Netclock throws: each of its property accessors and methods catches an
 * engine exception and rethrows it wrapped in this type.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using nsoftware.IPWorks;

namespace nsoftware.IPWorks {
  [Serializable]
  public class IPWorksNetclockException : IPWorksException {

    public IPWorksNetclockException() : base() { }

    public IPWorksNetclockException(string msg) :
      base(msg) { }

    public IPWorksNetclockException(string msg, Exception e) :
      base(msg, e) { }

    protected IPWorksNetclockException(SerializationInfo info,
              StreamingContext context) : base(info, context) { }

    [SecurityPermissionAttribute(SecurityAction.Demand,
      SerializationFormatter=true)]
    public override void GetObjectData(SerializationInfo info,
               StreamingContext context) {
      base.GetObjectData(info, context);
    }

    /// <summary>
    /// Only Netclock's catch blocks call this constructor, which turns an internal engine exception
    /// into the public type.
    /// </summary>
    internal IPWorksNetclockException(global::Xmpp.EngineException e) : base(e) { }

  }

}
