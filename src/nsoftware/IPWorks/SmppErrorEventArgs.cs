/*
 * Event data carrying an error code and description, set within the assembly; handlers can only
 * read them, defaulting to 0 and null.
 */
#pragma warning disable 1591
using System;

namespace nsoftware.IPWorks {
	public class SmppErrorEventArgs : EventArgs {
		internal string Charset = null;



  internal int _ErrorCode = 0;
	public int ErrorCode {
		get {
			return _ErrorCode;
		}
	}

  internal String _Description = null;
	public String Description {
		get {
			return _Description;
		}
	}

  }
}
#pragma warning restore 1591
