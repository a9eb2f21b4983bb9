/*
 * Read-only event data carrying an HTTP version, numeric status code and description; each public
 * getter returns an internal field that code in the same assembly assigns.
 */
using System;

namespace nsoftware.IPWorks {
	public class AtomStatusEventArgs : EventArgs {
		public string HTTPVersion {
			get { return _HTTPVersion; }
		}
		public int StatusCode {
			get { return _StatusCode; }
		}
		public string Description {
			get { return _Description; }
		}
		internal string Charset = null;
		internal string _HTTPVersion = null;
		internal int _StatusCode = 0;
		internal string _Description = null;
		public AtomStatusEventArgs() {}
	}
}
