/*
 * Carries an error code and a description, read-only outside the assembly; they stay 0 and null
 * unless set.
 */
using System;
using System.ComponentModel;

namespace nsoftware.IPWorks {
	public class SmtpErrorEventArgs : EventArgs {
		internal string Charset = null;
		internal int _ErrorCode = 0;
		public int ErrorCode {
			get { return _ErrorCode; }
		}
		internal string _Description = null;
		public string Description {
			get { return _Description; }
		}
	}
}
