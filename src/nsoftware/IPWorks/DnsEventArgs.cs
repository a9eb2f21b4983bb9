/*
 * Argument types for Dns.OnError and Dns.OnResponse; each public property reads an internal field
 * that Dns.FireError or FireResponse fills before invoking handlers.
 */
using System;

namespace nsoftware.IPWorks {
  public class DnsErrorEventArgs : EventArgs {
    public int ErrorCode {
      get {
        return _ErrorCode;
      }
    }
    public string Description {
      get {
        return _Description;
      }
    }

    /// <summary>
    /// Taken from the resolver's charset in FireError, but left null on the error args FireResponse
    /// builds when a response handler throws.
    /// </summary>
    internal string Charset = null;
    internal int _ErrorCode = 0;
    internal string _Description = null;

  }

  public class DnsResponseEventArgs : EventArgs {
    public int RequestId {
      get {
        return _RequestId;
      }
    }
    public string Domain {
      get {
        return _Domain;
      }
    }
    public int StatusCode {
      get {
        return _StatusCode;
      }
    }
    public string Description {
      get {
        return _Description;
      }
    }
    public bool Authoritative {
      get {
        return _Authoritative;
      }
    }

    internal string Charset = null;
    internal int _RequestId = 0;
    internal string _Domain = null;
    internal int _StatusCode = 0;
    internal string _Description = null;
    internal bool _Authoritative = false;

  }

}
