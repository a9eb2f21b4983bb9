/*
 * Read-only event data for an error, holding the numeric error code and its text description, both
 * filled internally.
 */
using System;

namespace nsoftware.IPWorks {
	public class LdapErrorEventArgs : EventArgs {
		public int ErrorCode {
			get {return _ErrorCode;}
		}
		public String Description {
			get {return _Description;}
		}
		internal String Charset = null;
		internal int                _ErrorCode = 0;
		internal String             _Description = null;
	}
}
