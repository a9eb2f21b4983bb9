/*
 * Event data with no public members; only an internal Charset field.
 */
#pragma warning disable 1591
using System;

namespace nsoftware.IPWorks {
	public class SmppReadyToSendEventArgs : EventArgs {
		internal string Charset = null;

  }
}
#pragma warning restore 1591
