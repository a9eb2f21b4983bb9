/*
 * Read-only event data whose Direction comes from an internal field set within the assembly.
 */
using System;

namespace nsoftware.IPWorks {
	public class AtomStartTransferEventArgs : EventArgs {
		public int Direction {
			get { return _Direction; }
		}
		internal string Charset = null;
		internal int _Direction = 0;
		public AtomStartTransferEventArgs() {}
	}
}
