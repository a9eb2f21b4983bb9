/*
 * Carries one mail-server result to MxLookup's OnResponse handlers. FireResponse creates a new
 * instance on each call and sets every field before invoking the handlers, so the values handlers
 * see are read-only.
 */
using System;
using nsoftware.IPWorks;

namespace nsoftware.IPWorks {
public class MxResponseEventArgs : System.EventArgs {

  private string _Charset;

  internal string Charset {
    get { return _Charset; }
    set { _Charset = value; }
  }

  internal int _RequestId;
  public int RequestId {
    get { return _RequestId; }
  }

  internal string _Domain;
  public string Domain {
    get { return _Domain; }
  }

  internal string _MailServer;
  public string MailServer {
    get { return _MailServer; }
  }

  /// <summary>
  /// Copied unchanged from FireResponse. MxLookup's MailServer description treats the lowest value
  /// as the lowest cost.
  /// </summary>
  internal int _Precedence;
  public int Precedence {
    get { return _Precedence; }
  }

  internal int _TimeToLive;
  public int TimeToLive {
    get { return _TimeToLive; }
  }

  internal int _StatusCode;
  public int StatusCode {
    get { return _StatusCode; }
  }

  internal string _Description;
  public string Description {
    get { return _Description; }
  }

  internal bool _Authoritative;
  public bool Authoritative {
    get { return _Authoritative; }
  }

}

}
