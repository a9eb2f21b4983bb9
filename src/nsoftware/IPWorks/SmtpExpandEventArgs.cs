/*
 * Carries one address, read-only outside the assembly and null until set.
 */
using System;

namespace nsoftware.IPWorks {
	public class SmtpExpandEventArgs : EventArgs {
		internal string Charset = null;
		internal string _Address = null;
		public string Address {
			get { return _Address; }
		}
	}
}
