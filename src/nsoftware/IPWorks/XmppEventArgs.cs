using System;
using Xmpp;

namespace nsoftware.IPWorks
{
	// Data of the Xmpp component's events; the component fills the internal fields, and reads back
	// the settable ones (Ignore, Filename, Accept, Cancel) after the handler returns.

	public class XmppBuddyUpdateEventArgs : EventArgs
	{
		/// <summary>
		/// Every args class carries Charset, but in this file only XmppTransferEventArgs.Text reads
		/// it.
		/// </summary>
		internal string Charset = null;
		public int BuddyIdx
		{ get { return _BuddyIdx; } }
		internal int _BuddyIdx;
	}

	public class XmppConnectedEventArgs : EventArgs
	{
		internal string Charset = null;
		public int StatusCode
		{ get { return _StatusCode; } }
		internal int _StatusCode;
		public string Description
		{ get { return _Description; } }
		internal string _Description;
	}

	public class XmppConnectionStatusEventArgs : EventArgs
	{
		internal string Charset = null;
		public string ConnectionEvent
		{ get { return _ConnectionEvent; } }
		internal string _ConnectionEvent;
		public int StatusCode
		{ get { return _StatusCode; } }
		internal int _StatusCode;
		public string Description
		{ get { return _Description; } }
		internal string _Description;
	}

	public class XmppDisconnectedEventArgs : EventArgs
	{
		internal string Charset = null;
		public int StatusCode
		{ get { return _StatusCode; } }
		internal int _StatusCode;
		public string Description
		{ get { return _Description; } }
		internal string _Description;
	}

	public class XmppEndTransferEventArgs : EventArgs
	{
		internal string Charset = null;
		public int Direction
		{ get { return _Direction; } }
		internal int _Direction;
		public string FileId
		{ get { return _FileId; } }
		internal string _FileId;
		public string Filename
		{ get { return _Filename; } }
		internal string _Filename;
		public bool Success
		{ get { return _Success; } }
		internal bool _Success;
	}

	public class XmppErrorEventArgs : EventArgs
	{
		internal string Charset = null;
		public int ErrorCode
		{ get { return _ErrorCode; } }
		internal int _ErrorCode;
		public string Description
		{ get { return _Description; } }
		internal string _Description;
	}

	public class XmppIQEventArgs : EventArgs
	{
		internal string Charset = null;
		public string Iq
		{ get { return _Iq; } }
		internal string _Iq;
		public string Id
		{ get { return _Id; } }
		internal string _Id;
		public string From
		{ get { return _From; } }
		internal string _From;
		public string IqType
		{ get { return _IqType; } }
		internal string _IqType;
		/// <summary>
		/// Starts false unless the component fills _Ignore before raising the event.
		/// </summary>
		public bool Ignore
		{ get { return _Ignore; } set { _Ignore = value; } }
		internal bool _Ignore;
	}

	public class XmppMessageInEventArgs : EventArgs
	{
		internal string Charset = null;
		public string MessageId
		{ get { return _MessageId; } }
		internal string _MessageId;
		public string From
		{ get { return _From; } }
		internal string _From;
		public string Domain
		{ get { return _Domain; } }
		internal string _Domain;
		public string Resource
		{ get { return _Resource; } }
		internal string _Resource;
		public int MessageType
		{ get { return _MessageType; } }
		internal int _MessageType;
		public string Subject
		{ get { return _Subject; } }
		internal string _Subject;
		public string MessageThread
		{ get { return _MessageThread; } }
		internal string _MessageThread;
		public string MessageText
		{ get { return _MessageText; } }
		internal string _MessageText;
		public string MessageHTML
		{ get { return _MessageHTML; } }
		internal string _MessageHTML;
		public string Other
		{ get { return _Other; } }
		internal string _Other;
	}

	public class XmppPITrailEventArgs : EventArgs
	{
		internal string Charset = null;
		public int Direction
		{ get { return _Direction; } }
		internal int _Direction;
		public string Pi
		{ get { return _Pi; } }
		internal string _Pi;
	}

	public class XmppPresenceEventArgs : EventArgs
	{
		internal string Charset = null;
		public string User
		{ get { return _User; } }
		internal string _User;
		public string Domain
		{ get { return _Domain; } }
		internal string _Domain;
		public string Resource
		{ get { return _Resource; } }
		internal string _Resource;
		public int Availability
		{ get { return _Availability; } }
		internal int _Availability;
		public string Status
		{ get { return _Status; } }
		internal string _Status;
	}

	public class XmppReadyToSendEventArgs : EventArgs
	{
		internal string Charset = null;
	}

	public class XmppStartTransferEventArgs : EventArgs
	{
		internal string Charset = null;
		public int Direction
		{ get { return _Direction; } }
		internal int _Direction;
		public string FileId
		{ get { return _FileId; } }
		internal string _FileId;
		public string User
		{ get { return _User; } }
		internal string _User;
		public string Domain
		{ get { return _Domain; } }
		internal string _Domain;
		public string Resource
		{ get { return _Resource; } }
		internal string _Resource;
		/// <summary>
		/// Holds what the component put in _Filename (null if nothing) until a handler assigns a
		/// new name.
		/// </summary>
		public string Filename
		{ get { return _Filename; } set { _Filename = value; } }
		internal string _Filename;
		public string Datetime
		{ get { return _Datetime; } }
		internal string _Datetime;
		/// <summary>
		/// A long, so sizes past int.MaxValue (about 2 GB) are kept whole.
		/// </summary>
		public long Size
		{ get { return _Size; } }
		internal long _Size;
		/// <summary>
		/// Starts false unless the component fills it, so a handler that never sets it hands false
		/// back.
		/// </summary>
		public bool Accept
		{ get { return _Accept; } set { _Accept = value; } }
		internal bool _Accept;
	}

	public class XmppSubscriptionRequestEventArgs : EventArgs
	{
		internal string Charset = null;
		public string From
		{ get { return _From; } }
		internal string _From;
		public string Domain
		{ get { return _Domain; } }
		internal string _Domain;
		/// <summary>
		/// Starts false unless the component fills it, so a handler that never sets it hands false
		/// back.
		/// </summary>
		public bool Accept
		{ get { return _Accept; } set { _Accept = value; } }
		internal bool _Accept;
	}

	public class XmppSyncEventArgs : EventArgs
	{
		internal string Charset = null;
	}

	public class XmppTransferEventArgs : EventArgs
	{
		internal string Charset = null;
		public int Direction
		{ get { return _Direction; } }
		internal int _Direction;
		public string FileId
		{ get { return _FileId; } }
		internal string _FileId;
		public string Filename
		{ get { return _Filename; } }
		internal string _Filename;
		/// <summary>
		/// A long, so counts past int.MaxValue (about 2 GB) are kept whole.
		/// </summary>
		public long BytesTransferred
		{ get { return _BytesTransferred; } }
		internal long _BytesTransferred;
		public int PercentDone
		{ get { return _PercentDone; } }
		internal int _PercentDone;
		/// <summary>
		/// Returns the array itself, so a handler that changes its bytes changes them for every
		/// later reader, Text included.
		/// </summary>
		public byte[] TextB
		{ get { return _TextB; } }
		internal byte[] _TextB;
		/// <summary>
		/// Decodes again on every read, using whatever Charset the component set, null included.
		/// </summary>
		public string Text
		{ get { return TextDecoder.Decode(TextB, Charset); } }
		/// <summary>
		/// Starts false unless the component fills it.
		/// </summary>
		public bool Cancel
		{ get { return _Cancel; } set { _Cancel = value; } }
		internal bool _Cancel;
	}
}
