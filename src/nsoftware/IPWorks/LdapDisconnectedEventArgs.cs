/*
 * Read-only event data for a disconnection, holding the status code and description that the
 * component fills internally.
 */
using System;

namespace nsoftware.IPWorks {
	public class LdapDisconnectedEventArgs : EventArgs {
		public int StatusCode {
			get {return _StatusCode;}
		}
		public String Description {
			get {return _Description;}
		}
		internal String Charset = null;
		internal int                _StatusCode = 0;
		internal String             _Description = null;
	}
}
