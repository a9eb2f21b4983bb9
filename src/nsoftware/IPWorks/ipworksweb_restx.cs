/*
 * Declares the event-argument types and the exception type for a REST component. Each
 * event-argument class keeps its values in internal fields, which code in the same assembly fills
 * before the event is raised, and exposes them through read-only properties. Most classes also
 * carry an internal Charset. In RestCharactersEventArgs, Charset decides how the raw bytes are
 * decoded into text. IPWorksRestException follows the same pattern as IPWorksRcpException.
 */
namespace nsoftware.IPWorks {
using System;
using System.Web;
using System.ComponentModel;
using global::Xmpp;

/// <summary>
/// Holds the raw character bytes in TextB; Text is derived from them.
/// </summary>
public class RestCharactersEventArgs : EventArgs {
  internal string Charset = null;
  internal byte[] _TextB = null;
  public byte[] TextB {
    get { return _TextB; }
  }
  public string Text {
    // Decodes TextB again on every read, using the Charset set at firing, so the two always agree.
    get { return global::Xmpp.TextDecoder.Decode(TextB, Charset); }
  }
  public RestCharactersEventArgs() {
  }
}

public class RestCommentEventArgs : EventArgs {
  internal string Charset = null;
  internal string _Text = null;
  public string Text {
    get { return _Text; }
  }
  public RestCommentEventArgs() {
  }

  /// <summary>
  /// Static, so a single array is shared by every instance and every thread; it is not reset
  /// between events.
  /// </summary>
  internal static byte[] CommentBytes;
}

public class RestConnectedEventArgs : EventArgs {
  internal string Charset = null;
  internal int _StatusCode = 0;
  public int StatusCode {
    get { return _StatusCode; }
  }
  internal string _Description = null;
  public string Description {
    get { return _Description; }
  }
  public RestConnectedEventArgs() {
  }
}

public class RestConnectionStatusEventArgs : EventArgs {
  internal string Charset = null;
  internal string _ConnectionEvent = null;
  public string ConnectionEvent {
    get { return _ConnectionEvent; }
  }
  internal int _StatusCode = 0;
  public int StatusCode {
    get { return _StatusCode; }
  }
  internal string _Description = null;
  public string Description {
    get { return _Description; }
  }
  public RestConnectionStatusEventArgs() {
  }
}

public class RestDisconnectedEventArgs : EventArgs {
  internal string Charset = null;
  internal int _StatusCode = 0;
  public int StatusCode {
    get { return _StatusCode; }
  }
  internal string _Description = null;
  public string Description {
    get { return _Description; }
  }
  public RestDisconnectedEventArgs() {
  }
}

public class RestEndElementEventArgs : EventArgs {
  internal string Charset = null;
  internal string _Namespace = null;
  public string Namespace {
    get { return _Namespace; }
  }
  internal string _Element = null;
  public string Element {
    get { return _Element; }
  }
  internal string _QName = null;
  public string QName {
    get { return _QName; }
  }
  /// <summary>
  /// Defaults to false when the field is left unset.
  /// </summary>
  internal bool _IsEmpty = false;
  public bool IsEmpty {
    get { return _IsEmpty; }
  }
  public RestEndElementEventArgs() {
  }
}

public class RestEndPrefixMappingEventArgs : EventArgs {
  internal string Charset = null;
  internal string _Prefix = null;
  public string Prefix {
    get { return _Prefix; }
  }
  public RestEndPrefixMappingEventArgs() {
  }
}

/// <summary>
/// The exception type that REST callers see in place of the core's EngineException.
/// </summary>
[Serializable]
public class IPWorksRestException : IPWorksException {
  public IPWorksRestException() : base() {
  }

  public IPWorksRestException(string msg) : base(msg) {
  }

  public IPWorksRestException(string msg, System.Exception e) : base(msg, e) {
  }

  protected IPWorksRestException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) {
  }

  [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter=true)]
  public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
    base.GetObjectData(info, context);
  }

  /// <summary>
  /// Wraps an EngineException in the same way as the internal constructor of IPWorksRcpException.
  /// </summary>
  internal IPWorksRestException(EngineException e) : base(e) {
  }
}
}
