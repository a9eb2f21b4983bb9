/*
 * Error code and description for OnError handlers. Ipmonitor fills the internal fields before
 * raising the event, and handlers can only read them.
 */
namespace nsoftware.IPWorks {
using global::Xmpp;
using System;
using System.ComponentModel;

public class IpmonitorErrorEventArgs : EventArgs {
#region Properties
  internal string Charset = null;

  internal int _ErrorCode = 0;
  public int ErrorCode {
    get {
      return _ErrorCode;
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
