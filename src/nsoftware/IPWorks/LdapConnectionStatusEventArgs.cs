/*
 * Read-only event data for a connection status change: the event text, a status code and a
 * description, all filled internally and null or zero by default.
 */
using System;

namespace nsoftware.IPWorks {
	public class LdapConnectionStatusEventArgs : EventArgs {
		public String ConnectionEvent {
			get {return _ConnectionEvent;}
		}
		public int StatusCode {
			get {return _StatusCode;}
		}
		public String Description {
			get {return _Description;}
		}
		internal String Charset = null;
		internal String             _ConnectionEvent = null;
		internal int                _StatusCode = 0;
		internal String             _Description = null;
	}
}
