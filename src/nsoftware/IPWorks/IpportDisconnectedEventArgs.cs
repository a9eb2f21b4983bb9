/*
 * Read-only status code and description for a disconnection event. Code in the same assembly fills
 * the internal fields before raising it.
 */
namespace nsoftware.IPWorks {
using global::Xmpp;
using System;
using System.ComponentModel;

public class IpportDisconnectedEventArgs : EventArgs {
#region Properties
  internal string Charset = null;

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
