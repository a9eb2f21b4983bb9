using System;
using Xmpp;
namespace nsoftware.IPWorks  {
    
    /// <summary>
    /// Carries no data beyond the charset captured when the event is raised.
    /// </summary>
    public class UdpportReadyToSendEventArgs : EventArgs {
	    internal string Charset = null;
    }
}
