using System;

namespace nsoftware.IPWorks {
	/// <summary>
	/// Event data for one page of search results: message id, DN, result code and description are
	/// read-only.
	/// </summary>
	public class LdapSearchPageEventArgs : EventArgs {
		public int MessageId {
			get {return _MessageId;}
		}
		public String DN {
			get {return _DN;}
		}
		public int ResultCode {
			get {return _ResultCode;}
		}
		public String Description {
			get {return _Description;}
		}
		/// <summary>
		/// The only member a handler can write; it starts false, and the raising code can read the
		/// value after handlers return.
		/// </summary>
		public bool CancelSearch {
			get {return _CancelSearch;}
			set {_CancelSearch = value;}
		}
		internal String Charset = null;
		internal int                _MessageId = 0;
		internal String             _DN = null;
		internal int                _ResultCode = 0;
		internal String             _Description = null;
		internal bool               _CancelSearch = false;
	}
}
