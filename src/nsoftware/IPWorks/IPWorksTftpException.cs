/*
 * Supplies the exception that Tftp throws in place of each EngineException it catches from its
 * engine, so callers of Tftp deal with one type; every constructor only forwards its arguments to
 * IPWorksException.
 */
namespace nsoftware.IPWorks {
using System;
using System.Security.Permissions;
using System.Runtime.Serialization;
using global::Xmpp;

[SerializableAttribute()]
public class IPWorksTftpException : IPWorksException {
  #region Constructors
  public IPWorksTftpException() : base() {}
  public IPWorksTftpException(string msg) : base(msg) {}
  public IPWorksTftpException(string msg, Exception e) : base(msg, e) {}
  protected IPWorksTftpException(SerializationInfo info, StreamingContext context) : base(info, context) {}

  /// <summary>
  /// No fields are added, so serialization defers wholly to the base class and the demand only
  /// guards who may call it.
  /// </summary>
  [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter=true)]
  public override void GetObjectData(SerializationInfo info, StreamingContext context) {
    base.GetObjectData(info, context);
  }
  #endregion

  #region Internal
  internal IPWorksTftpException(EngineException e) : base(e) {}
  #endregion
} // class IPWorksTftpException
} // namespace
