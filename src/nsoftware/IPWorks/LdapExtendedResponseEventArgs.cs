/*
 * Read-only event data for an extended-operation response: message id, DN, result code,
 * description, response name and the raw response bytes, with a text view of those bytes derived
 * from them.
 */
using System;

namespace nsoftware.IPWorks {
	public class LdapExtendedResponseEventArgs : EventArgs {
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
		public String ResponseName {
			get {return _ResponseName;}
		}
		public byte[] ResponseValueB {
			get {return _ResponseValueB;}
		}
		/// <summary>
		/// Not stored; each read decodes ResponseValueB using the internal Charset, so the text
		/// follows whatever bytes and charset the component set.
		/// </summary>
		public string ResponseValue {
			get {return global::Xmpp.TextDecoder.Decode(ResponseValueB, Charset);}
		}
		internal String Charset = null;
		internal int                _MessageId = 0;
		internal String             _DN = null;
		internal int                _ResultCode = 0;
		internal String             _Description = null;
		internal String             _ResponseName = null;
		internal byte[]             _ResponseValueB = null;
	}
}
