/*
 * Event data for one received message: addresses, schedule and validity strings, text, and
 * multipart numbering, all read-only except the response code.
 */
#pragma warning disable 1591
using System;

namespace nsoftware.IPWorks {
	public class SmppMessageInEventArgs : EventArgs {
		internal string Charset = null;

  internal String _SourceAddress = null;
	public String SourceAddress {
		get {
			return _SourceAddress;
		}
	}

  /// <summary>
  /// Schedule and validity times are kept as strings, with no parsing here.
  /// </summary>
  internal String _ScheduleDeliveryTime = null;
	public String ScheduleDeliveryTime {
		get {
			return _ScheduleDeliveryTime;
		}
	}

  internal String _ValidityPeriod = null;
	public String ValidityPeriod {
		get {
			return _ValidityPeriod;
		}
	}

  internal String _Message = null;
	public String Message {
		get {
			return _Message;
		}
	}

  /// <summary>
  /// Part fields default to 0.
  /// </summary>
  internal int _MessagePart = 0;
	public int MessagePart {
		get {
			return _MessagePart;
		}
	}

  internal int _MessagePartCount = 0;
	public int MessagePartCount {
		get {
			return _MessagePartCount;
		}
	}

  internal int _MessagePartReference = 0;
	public int MessagePartReference {
		get {
			return _MessagePartReference;
		}
	}

  internal String _DestinationAddress = null;
	public String DestinationAddress {
		get {
			return _DestinationAddress;
		}
	}

  /// <summary>
  /// Unlike the other properties this one has a setter, so a handler can change it; it starts at 0.
  /// </summary>
  internal int _ResponseErrorCode = 0;
	public int ResponseErrorCode {
		get {
			return _ResponseErrorCode;
		}

		set {
			_ResponseErrorCode = value;
		}
	}

  }
}
#pragma warning restore 1591
