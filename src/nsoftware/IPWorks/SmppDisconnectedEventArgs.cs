/*
 * Event data with a status code and description, set within the assembly and read-only to
 * handlers; unset fields read as 0 or null.
 */
#pragma warning disable 1591
using System;

namespace nsoftware.IPWorks {
	public class SmppDisconnectedEventArgs : EventArgs {
		internal string Charset = null;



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
