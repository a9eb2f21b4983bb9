using System;
using System.Web;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Xml.Serialization;

#pragma warning disable 1591

namespace nsoftware.IPWorks {
	/// <summary>
	/// All event-argument classes expose read-only properties; the internal fields are filled by
	/// the library before raising the event. Unset strings stay null and numbers stay zero.
	/// </summary>
	public class HtmlmailerConnectionStatusEventArgs : EventArgs {
		/// <summary>
		/// Charset is internal and has no public property in any of these classes.
		/// </summary>
		internal string Charset = null;

		/// <summary>
		/// Return the connection event.
		/// </summary>
		internal string _ConnectionEvent = null;
		public string ConnectionEvent {
				get { return _ConnectionEvent; }
			}

		/// <summary>
		/// Return the status code from the server.
		/// </summary>
		internal int _StatusCode = 0;
		public int StatusCode {
				get { return _StatusCode; }
			}

		/// <summary>
		/// Return the connection status message.
		/// </summary>
		internal string _Description = null;
		public string Description {
				get { return _Description; }
			}
	}

	public class HtmlmailerEndTransferEventArgs : EventArgs {
		internal string Charset = null;

		/// <summary>
		/// Indicates the direction of the last completed transfer.
		/// </summary>
		internal int _Direction = 0;
		public int Direction {
				get { return _Direction; }
			}

	}

	public class HtmlmailerErrorEventArgs : EventArgs {
		internal string Charset = null;

		/// <summary>
		/// Return the number of the error that occurred.
		/// </summary>
		internal int _ErrorCode = 0;
		public int ErrorCode {
				get { return _ErrorCode; }
			}

		/// <summary>
		/// Return the description of the error that occurred.
		/// </summary>
		internal string _Description = null;
		public string Description {
				get { return _Description; }
			}
	}

	public class HtmlmailerPITrailEventArgs : EventArgs {
		internal string Charset = null;

		/// <summary>
		/// Unlike the other fields, this direction has no summary; it is a plain int whose values
		/// are not defined here.
		/// </summary>
		internal int _Direction = 0;
		public int Direction {
				get { return _Direction; }
			}

		/// <summary>
		/// Return the trace line.
		/// </summary>
		internal string _Message = null;
		public string Message {
				get { return _Message; }
			}
	}

	public class HtmlmailerStartTransferEventArgs : EventArgs {
		internal string Charset = null;

		/// <summary>
		/// Indicates the direction of the current transfer.
		/// </summary>
		internal int _Direction = 0;
		public int Direction {
				get { return _Direction; }
			}

	}

	public class HtmlmailerTransferEventArgs : EventArgs {
		internal string Charset = null;

		/// <summary>
		/// Indicates the direction of the ongoing transfer.
		/// </summary>
		internal int _Direction = 0;
		public int Direction {
				get { return _Direction; }
			}

		/// <summary>
		/// The number of bytes transferred so far.
		/// </summary>
		internal long _BytesTransferred = 0;
		public long BytesTransferred {
				get { return _BytesTransferred; }
			}

		/// <summary>
		/// The percentage of the file transferred.
		/// </summary>
		internal int _PercentDone = 0;
		public int PercentDone {
				get { return _PercentDone; }
			}

	}
}

#pragma warning restore 1591
