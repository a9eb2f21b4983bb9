/*
 * Event argument classes for an HTTP component's events: connection state, status lines, headers,
 * cookies, redirects, transfer progress and errors. Their data sits in internal fields so that
 * code in the same assembly can fill them. The fields are exposed through get-only properties,
 * except HttpRedirectEventArgs.Accept, which also has a setter. Every class carries an internal
 * Charset field, but only HttpTransferEventArgs reads it, to turn its raw TextB bytes into Text.
 */
using System;

namespace nsoftware.IPWorks{
	public class HttpConnectedEventArgs : System.EventArgs{
		#region Private Variables...
		internal string Charset = null;
		internal int _StatusCode = 0;
		public int StatusCode {
			get { return _StatusCode; }
		}
		internal string _Description = null;
		public string Description {
			get { return _Description; }
		}
		#endregion
	}

	public class HttpConnectionStatusEventArgs : System.EventArgs{
		#region Private Variables...
		internal string Charset = null;
		internal string _ConnectionEvent = null;
		public string ConnectionEvent {
			get { return _ConnectionEvent; }
		}
		internal int _StatusCode = 0;
		public int StatusCode {
			get { return _StatusCode; }
		}
		internal string _Description = null;
		public string Description {
			get { return _Description; }
		}
		#endregion
	}

	public class HttpDisconnectedEventArgs : System.EventArgs{
		#region Private Variables...
		internal string Charset = null;
		internal int _StatusCode = 0;
		public int StatusCode {
			get { return _StatusCode; }
		}
		internal string _Description = null;
		public string Description {
			get { return _Description; }
		}
		#endregion
	}

	public class HttpEndTransferEventArgs : System.EventArgs{
		#region Private Variables...
		internal string Charset = null;
		/// <summary>
		/// Direction is an int code. The same field appears on the start-transfer, transfer and
		/// end-transfer arguments, so one handler can match the three events by it.
		/// </summary>
		internal int _Direction = 0;
		public int Direction {
			get { return _Direction; }
		}
		#endregion
	}

	public class HttpErrorEventArgs : System.EventArgs{
		#region Private Variables...
		internal string Charset = null;
		internal int _ErrorCode = 0;
		public int ErrorCode {
			get { return _ErrorCode; }
		}
		internal string _Description = null;
		public string Description {
			get { return _Description; }
		}
		#endregion
	}

	public class HttpHeaderEventArgs : System.EventArgs{
		#region Private Variables...
		internal string Charset = null;
		internal string _Field = null;
		public string Field {
			get { return _Field; }
		}
		internal string _Value = null;
		public string Value {
			get { return _Value; }
		}
		#endregion
	}

	public class HttpRedirectEventArgs : System.EventArgs{
		#region Private Variables...
		internal string Charset = null;
		internal string _Location = null;
		public string Location {
			get { return _Location; }
		}
		/// <summary>
		/// Accept starts false. Because it has a setter, a handler can change it, and the new value
		/// stays on this object after the handler returns.
		/// </summary>
		internal bool _Accept = false;
		public bool Accept {
			get { return _Accept; }
			set { _Accept = value; }
		}
		#endregion
	}

	public class HttpSetCookieEventArgs : System.EventArgs{
		#region Private Variables...
		internal string Charset = null;
		internal string _Name = null;
		public string Name {
			get { return _Name; }
		}
		internal string _Value = null;
		public string Value {
			get { return _Value; }
		}
		/// <summary>
		/// Expires is kept as the raw string, with no date parsing. An unset value reads as null.
		/// </summary>
		internal string _Expires = null;
		public string Expires {
			get { return _Expires; }
		}
		internal string _Domain = null;
		public string Domain {
			get { return _Domain; }
		}
		internal string _Path = null;
		public string Path {
			get { return _Path; }
		}
		/// <summary>
		/// Secure reads false unless the internal field was set to true before the event is raised.
		/// </summary>
		internal bool _Secure = false;
		public bool Secure {
			get { return _Secure; }
		}
		#endregion
	}

	public class HttpStartTransferEventArgs : System.EventArgs{
		#region Private Variables...
		internal string Charset = null;
		internal int _Direction = 0;
		public int Direction {
			get { return _Direction; }
		}
		#endregion
	}

	public class HttpStatusEventArgs : System.EventArgs{
		#region Private Variables...
		internal string Charset = null;
		internal string _HTTPVersion = null;
		public string HTTPVersion {
			get { return _HTTPVersion; }
		}
		internal int _StatusCode = 0;
		public int StatusCode {
			get { return _StatusCode; }
		}
		internal string _Description = null;
		public string Description {
			get { return _Description; }
		}
		#endregion
	}

	public class HttpTransferEventArgs : System.EventArgs{
		#region Private Variables...
		internal string Charset = null;
		internal int _Direction = 0;
		public int Direction {
			get { return _Direction; }
		}
		/// <summary>
		/// BytesTransferred is a long, so counts beyond int's limit of 2,147,483,647 bytes still
		/// fit. PercentDone stays an int.
		/// </summary>
		internal long _BytesTransferred = 0;
		public long BytesTransferred {
			get { return _BytesTransferred; }
		}
		internal int _PercentDone = 0;
		public int PercentDone {
			get { return _PercentDone; }
		}
		/// <summary>
		/// TextB holds the raw bytes. The getter returns this same array reference, so changes a
		/// handler makes to its elements are seen by anything else holding it.
		/// </summary>
		internal byte[] _TextB = null;
		public byte[] TextB {
			get { return _TextB; }
		}
		/// <summary>
		/// Text is decoded again from TextB with Charset on every read. Reading it twice gives two
		/// separate decode calls, and how a null array or charset comes out rests with
		/// TextDecoder.Decode.
		/// </summary>
		public string Text {
			get { return global::Xmpp.TextDecoder.Decode(TextB, Charset); }
		}
		#endregion
	}

}
