/*
 * Carries a direction and a message text, read-only outside the assembly and 0 and null until set.
 */
using System;

namespace nsoftware.IPWorks {
	public class SmtpPITrailEventArgs : EventArgs {
		internal string Charset = null;
		internal int _Direction = 0;
		public int Direction {
			get { return _Direction; }
		}
		internal string _Message = null;
		public string Message {
			get { return _Message; }
		}
	}
}
