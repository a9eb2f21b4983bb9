/*
 * Declares an IPWorksException subclass that adds no state; each constructor forwards to the base,
 * including an internal overload that wraps an EngineException, matching how Tftp wraps engine
 * failures in its own exception type.
 */
namespace nsoftware.IPWorks {
using System;
using System.Security.Permissions;
using System.Runtime.Serialization;
using global::Xmpp;

[SerializableAttribute()]
public class IPWorksTracerouteException : IPWorksException {
  #region Constructors
  public IPWorksTracerouteException() : base() {}
  public IPWorksTracerouteException(string msg) : base(msg) {}
  public IPWorksTracerouteException(string msg, Exception e) : base(msg, e) {}
  protected IPWorksTracerouteException(SerializationInfo info, StreamingContext context) : base(info, context) {}

  [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter=true)]
  public override void GetObjectData(SerializationInfo info, StreamingContext context) {
    base.GetObjectData(info, context);
  }
  #endregion

  #region Internal
  /// <summary>
  /// Internal, so only code in this assembly can build one from an engine failure.
  /// </summary>
  internal IPWorksTracerouteException(EngineException e) : base(e) {}
  #endregion
} // class IPWorksTracerouteException
} // namespace
