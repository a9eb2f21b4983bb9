/*
 * Read-only event data for an operation result, pairing the message id and DN with the result code
 * and its description, all set internally by the component.
 */
using System;

namespace nsoftware.IPWorks {
	public class LdapResultEventArgs : EventArgs {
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
		internal String Charset = null;
		internal int                _MessageId = 0;
		internal String             _DN = null;
		internal int                _ResultCode = 0;
		internal String             _Description = null;
	}
}
