/*
 * Carries a transfer direction, read-only outside the assembly and 0 until set.
 */
using System;

namespace nsoftware.IPWorks {
	public class SmtpEndTransferEventArgs : EventArgs {
		internal string Charset = null;
		internal int _Direction = 0;
		public int Direction {
			get { return _Direction; }
		}
	}
}
