/*
 * Read-only event data for a transfer step: direction, byte count, percent done and the raw chunk,
 * with Text offering those bytes as a string.
 */
using System;

namespace nsoftware.IPWorks {
	public class AtomTransferEventArgs : EventArgs {
		public int Direction {
			get { return _Direction; }
		}
		public long BytesTransferred {
			get { return _BytesTransferred; }
		}
		public int PercentDone {
			get { return _PercentDone; }
		}
		public byte[] TextB {
			get { return _TextB; }
		}
		public string Text {
			// Decodes TextB with Charset on every read instead of caching a string.
			get { return global::Xmpp.TextDecoder.Decode(TextB, Charset); }
		}
		internal string Charset = null;
		internal int _Direction = 0;
		internal long _BytesTransferred = 0;
		internal int _PercentDone = 0;
		internal byte[] _TextB = null;
		public AtomTransferEventArgs() {}
	}
}
