namespace nsoftware.IPWorks {
  using global::Xmpp;

  /// <summary>
  /// Handlers only read these properties; the component fills the internal fields before raising
  /// the event. Charset is never exposed and only CaldavTransferEventArgs.Text reads it.
  /// </summary>
  public class CaldavConnectedEventArgs : System.EventArgs {
    internal string Charset = null;
    internal int _StatusCode;
    public int StatusCode { get { return _StatusCode; } }
    internal string _Description;
    public string Description { get { return _Description; } }
  }

  public class CaldavConnectionStatusEventArgs : System.EventArgs {
    internal string Charset = null;
    internal string _ConnectionEvent;
    public string ConnectionEvent { get { return _ConnectionEvent; } }
    internal int _StatusCode;
    public int StatusCode { get { return _StatusCode; } }
    internal string _Description;
    public string Description { get { return _Description; } }
  }

  public class CaldavDisconnectedEventArgs : System.EventArgs {
    internal string Charset = null;
    internal int _StatusCode;
    public int StatusCode { get { return _StatusCode; } }
    internal string _Description;
    public string Description { get { return _Description; } }
  }

  public class CaldavEndTransferEventArgs : System.EventArgs {
    internal string Charset = null;
    internal int _Direction;
    public int Direction { get { return _Direction; } }
  }

  public class CaldavErrorEventArgs : System.EventArgs {
    internal string Charset = null;
    internal int _ErrorCode;
    public int ErrorCode { get { return _ErrorCode; } }
    internal string _Description;
    public string Description { get { return _Description; } }
  }

  public class CaldavEventDetailsEventArgs : System.EventArgs {
    internal string Charset = null;
    internal string _ResourceURI;
    public string ResourceURI { get { return _ResourceURI; } }
    internal string _ResponseStatus;
    public string ResponseStatus { get { return _ResponseStatus; } }
    internal string _ETag;
    public string ETag { get { return _ETag; } }
    internal string _CalendarData;
    public string CalendarData { get { return _CalendarData; } }
  }

  public class CaldavFreeBusyEventArgs : System.EventArgs {
    internal string Charset = null;
    internal string _BusyType;
    public string BusyType { get { return _BusyType; } }
    internal string _BusyRange;
    public string BusyRange { get { return _BusyRange; } }
  }

  public class CaldavHeaderEventArgs : System.EventArgs {
    internal string Charset = null;
    internal string _Field;
    public string Field { get { return _Field; } }
    internal string _Value;
    public string Value { get { return _Value; } }
  }

  public class CaldavRedirectEventArgs : System.EventArgs {
    internal string Charset = null;
    internal string _Location;
    public string Location { get { return _Location; } }
    /// <summary>
    /// Accept is the only property here a handler can write. It starts false, so the redirect is
    /// followed only if a handler sets it to true.
    /// </summary>
    internal bool _Accept = false;
    public bool Accept { get { return _Accept; } set { _Accept = value; } }
  }

  public class CaldavSetCookieEventArgs : System.EventArgs {
    internal string Charset = null;
    internal string _Name;
    public string Name { get { return _Name; } }
    internal string _Value;
    public string Value { get { return _Value; } }
    internal string _Expires;
    public string Expires { get { return _Expires; } }
    internal string _Domain;
    public string Domain { get { return _Domain; } }
    internal string _Path;
    public string Path { get { return _Path; } }
    internal bool _Secure;
    public bool Secure { get { return _Secure; } }
  }

  public class CaldavStartTransferEventArgs : System.EventArgs {
    internal string Charset = null;
    internal int _Direction;
    public int Direction { get { return _Direction; } }
  }

  public class CaldavStatusEventArgs : System.EventArgs {
    internal string Charset = null;
    internal string _HTTPVersion;
    public string HTTPVersion { get { return _HTTPVersion; } }
    internal int _StatusCode;
    public int StatusCode { get { return _StatusCode; } }
    internal string _Description;
    public string Description { get { return _Description; } }
  }

  public class CaldavTransferEventArgs : System.EventArgs {
    internal string Charset = null;
    internal int _Direction;
    public int Direction { get { return _Direction; } }
    /// <summary>
    /// This is a long, so byte counts above int range do not overflow.
    /// </summary>
    internal long _BytesTransferred;
    public long BytesTransferred { get { return _BytesTransferred; } }
    internal int _PercentDone;
    public int PercentDone { get { return _PercentDone; } }
    internal byte[] _TextB = null;
    /// <summary>
    /// The getter returns the internal array itself, not a copy, so changes a handler makes are
    /// seen by any later reader.
    /// </summary>
    public byte[] TextB { get { return _TextB; } }
    /// <summary>
    /// The text is decoded from _TextB with Charset on every read, so a handler that uses it more
    /// than once should keep the result.
    /// </summary>
    public string Text { get { return TextDecoder.Decode(_TextB, Charset); } }
  }

}
