/*
 * Event data describing one traced PDU: direction, raw bytes, header fields and sequence number,
 * set internally and read-only.
 */
#pragma warning disable 1591
using System;
using Xmpp;
namespace nsoftware.IPWorks {
	public class SmppPITrailEventArgs : EventArgs {
		/// <summary>
		/// Charset selects the text encoding used by PDU.
		/// </summary>
		internal string Charset = null;

  internal int _Direction = 0;
	public int Direction {
		get {
			return _Direction;
		}
	}

  internal byte[] _PDUB = null;
	public byte[] PDUB {
		get {
			return _PDUB;
		}
	}
	/// <summary>
	/// Decodes _PDUB with Charset anew on each read rather than caching; PDUB returns the same
	/// array that internal code stored.
	/// </summary>
	public String PDU {
		get {
			return TextDecoder.Decode(_PDUB, Charset);
		}
	}

  internal int _CommandLength = 0;
	public int CommandLength {
		get {
			return _CommandLength;
		}
	}

  internal int _CommandId = 0;
	public int CommandId {
		get {
			return _CommandId;
		}
	}

  internal String _CommandDescription = null;
	public String CommandDescription {
		get {
			return _CommandDescription;
		}
	}

  internal String _CommandStatus = null;
	public String CommandStatus {
		get {
			return _CommandStatus;
		}
	}

  internal int _SequenceNumber = 0;
	public int SequenceNumber {
		get {
			return _SequenceNumber;
		}
	}

  }
}
#pragma warning restore 1591
