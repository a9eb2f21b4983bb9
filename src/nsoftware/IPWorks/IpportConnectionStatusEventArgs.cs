/*
 * Read-only connection event name, status code and description for a connection status event. The
 * internal fields are filled within the assembly, and Charset is kept but not read here.
 */
namespace nsoftware.IPWorks {
using global::Xmpp;
using System;
using System.ComponentModel;

public class IpportConnectionStatusEventArgs : EventArgs {
#region Properties
  internal string Charset = null;

  internal string _ConnectionEvent = null;
  public string ConnectionEvent {
    get {
      return _ConnectionEvent;
    }
  }

  internal int _StatusCode = 0;
  public int StatusCode {
    get {
      return _StatusCode;
    }
  }

  internal string _Description = null;
  public string Description {
    get {
      return _Description;
    }
  }

#endregion

}

}
