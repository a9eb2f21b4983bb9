/*
 * Event data naming a connection event with its status code and description, filled inside the
 * assembly and read-only to handlers.
 */
#pragma warning disable 1591
using System;

namespace nsoftware.IPWorks {
	public class SmppConnectionStatusEventArgs : EventArgs {
		internal string Charset = null;

  internal String _ConnectionEvent = null;
	public String ConnectionEvent {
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

  internal String _Description = null;
	public String Description {
		get {
			return _Description;
		}
	}

  }
}
#pragma warning restore 1591
