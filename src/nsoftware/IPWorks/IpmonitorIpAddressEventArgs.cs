/*
 * Passes one IP address string to OnIPAddress handlers; FireIPAddress fills it before raising.
 */
namespace nsoftware.IPWorks {
using global::Xmpp;
using System;

public class IpmonitorIPAddressEventArgs : EventArgs {
#region Properties
  internal string Charset = null;

  internal string _IpAddress = null;
  public string IpAddress {
    get {
      return _IpAddress;
    }
  }

#endregion

}

}
