/*
 * Carries a connection event text, a status code and a description, all read-only outside the
 * assembly and null or 0 until set.
 */
using System;
using System.ComponentModel;

namespace nsoftware.IPWorks {
	public class SmtpConnectionStatusEventArgs : EventArgs {
		internal string Charset = null;
		internal string _ConnectionEvent = null;
		public string ConnectionEvent {
			get { return _ConnectionEvent; }
		}
		internal int _StatusCode = 0;
		public int StatusCode {
			get { return _StatusCode; }
		}
		internal string _Description = null;
		public string Description {
			get { return _Description; }
		}
	}
}
