using System;

namespace nsoftware.IPWorks {
	/// <summary>
	/// Read-only event data for a search result reference, giving its message id and the referenced
	/// LDAP URL.
	/// </summary>
	public class LdapSearchResultReferenceEventArgs : EventArgs {
		public int MessageId {
			get {return _MessageId;}
		}
		public String LdapUrl {
			get {return _LdapUrl;}
		}
		internal String Charset = null;
		internal int                _MessageId = 0;
		internal String             _LdapUrl = null;
	}
}
