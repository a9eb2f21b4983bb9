using System;

namespace nsoftware.IPWorks {
	/// <summary>
	/// Read-only event data for one search result entry, giving its message id and DN.
	/// </summary>
	public class LdapSearchResultEventArgs : EventArgs {
		public int MessageId {
			get {return _MessageId;}
		}
		public String DN {
			get {return _DN;}
		}
		internal String Charset = null;
		internal int                _MessageId = 0;
		internal String             _DN = null;
	}
}
