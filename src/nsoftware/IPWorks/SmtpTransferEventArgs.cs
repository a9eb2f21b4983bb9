/*
 * Carries a direction, a byte count held as a long so it can exceed int range, and a percentage,
 * all read-only outside the assembly and 0 until set.
 */
using System;

namespace nsoftware.IPWorks {
	public class SmtpTransferEventArgs : EventArgs {
		internal string Charset = null;
		internal int _Direction = 0;
		public int Direction {
			get { return _Direction; }
		}
		internal long _BytesTransferred = 0;
		public long BytesTransferred {
			get { return _BytesTransferred; }
		}
		internal int _PercentDone = 0;
		public int PercentDone {
			get { return _PercentDone; }
		}
	}
}
