/*
 * Defines the exception type raised for WebDAV errors. Its public constructors only forward to the
 * base exception, and the serialization constructor and GetObjectData override let instances cross
 * runtime serialization boundaries.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using nsoftware.IPWorks;
using Xmpp;
namespace nsoftware.IPWorks {
[Serializable()]
public class IPWorksWebdavException : nsoftware.IPWorks.IPWorksException {
  public IPWorksWebdavException() : base() {}

  public IPWorksWebdavException(string msg) : base(msg) {}

  public IPWorksWebdavException(string msg, Exception e) : base(msg, e) {}

  /// <summary>
  /// Needed by the runtime serializer to rebuild the exception. All stored state is restored by the
  /// base class.
  /// </summary>
  protected IPWorksWebdavException(SerializationInfo info, StreamingContext context) : base(info, context) {}

  [SecurityPermission(SecurityAction.Demand, SerializationFormatter=true)]
  public override void GetObjectData(SerializationInfo info, StreamingContext context) {
    base.GetObjectData(info, context);
  }

  /// <summary>
  /// Wraps an EngineException so the base type can carry its error data.
  /// </summary>
  internal IPWorksWebdavException(EngineException e) : base(e) { }
}

}
