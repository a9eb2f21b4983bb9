/*
 * Event data reporting a message status: its id, numeric state and error, and final date as an
 * unparsed string, all read-only to handlers.
 */
#pragma warning disable 1591
using System;

namespace nsoftware.IPWorks {
	public class SmppMessageStatusEventArgs : EventArgs {
		internal string Charset = null;

  internal String _MessageId = null;
	public String MessageId {
		get {
			return _MessageId;
		}
	}

  internal int _MessageState = 0;
	public int MessageState {
		get {
			return _MessageState;
		}
	}

  internal int _MessageError = 0;
	public int MessageError {
		get {
			return _MessageError;
		}
	}

  internal String _FinalDate = null;
	public String FinalDate {
		get {
			return _FinalDate;
		}
	}

  }
}
#pragma warning restore 1591
