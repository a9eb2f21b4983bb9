/*
 * Event arguments with no data except an internal Charset field.
 */
namespace nsoftware.IPWorks {
using global::Xmpp;
using System;

public class IpportReadyToSendEventArgs : EventArgs {
#region Properties
  internal string Charset = null;

#endregion

}

}
