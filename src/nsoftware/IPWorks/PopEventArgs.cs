using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

using global::Xmpp;

namespace nsoftware.IPWorks
{
    using System;

    /// <summary>
    ///   Reports information about the connection.
    /// </summary>
    public class PopConnectionStatusEventArgs : EventArgs
    {

        public string ConnectionEvent {
            get { return _ConnectionEvent; }
        }

        public int StatusCode {
            get { return _StatusCode; }
        }

        public string Description {
            get { return _Description; }
        }

        internal string Charset = null;
        internal string _ConnectionEvent = null;
        internal int _StatusCode = 0;
        internal string _Description = null;

    }

    /// <summary>
    ///   Fired when a transfer is ended.
    /// </summary>
    public class PopEndTransferEventArgs : EventArgs
    {

        public int Direction {
            get { return _Direction; }
        }

        internal string Charset = null;
        internal int _Direction = 0;

    }

    /// <summary>
    ///   Information about errors during data delivery.
    /// </summary>
    public class PopErrorEventArgs : EventArgs
    {

        public int ErrorCode {
            get { return _ErrorCode; }
        }

        public string Description {
            get { return _Description; }
        }

        internal string Charset = null;
        internal int _ErrorCode = 0;
        internal string _Description = null;

    }

    /// <summary>
    ///   Information about a parsed header line when downloading a stored message.
    /// </summary>
    public class PopHeaderEventArgs : EventArgs
    {

        public string Field {
            get { return _Field; }
        }

        public string Value {
            get { return _Value; }
        }

        internal string Charset = null;
        internal string _Field = null;
        internal string _Value = null;

    }

    /// <summary>
    ///   Fired for each entry in the message list on the server, when the MessageList method is called.
    /// </summary>
    public class PopMessageListEventArgs : EventArgs
    {

        public int MessageNumber {
            get { return _MessageNumber; }
        }

        public string MessageUID {
            get { return _MessageUID; }
        }

        public int MessageSize {
            get { return _MessageSize; }
        }

        internal string Charset = null;
        internal int _MessageNumber = 0;
        internal string _MessageUID = null;
        internal int _MessageSize = 0;

    }

    /// <summary>
    ///   This event shows informational trail messages between the component and server.
    /// </summary>
    public class PopPITrailEventArgs : EventArgs
    {

        public int Direction {
            get { return _Direction; }
        }

        public string Message {
            get { return _Message; }
        }

        internal string Charset = null;
        internal int _Direction = 0;
        internal string _Message = null;

    }

    /// <summary>
    ///   Fired immediately before a transfer begins.
    /// </summary>
    public class PopStartTransferEventArgs : EventArgs
    {

        public int Direction {
            get { return _Direction; }
        }

        internal string Charset = null;
        internal int _Direction = 0;

    }

    /// <summary>
    ///   Fired while a transfer is in progress.
    /// </summary>
    public class PopTransferEventArgs : EventArgs
    {

        public int Direction {
            get { return _Direction; }
        }

        public long BytesTransferred {
            get { return _BytesTransferred; }
        }

        public int PercentDone {
            get { return _PercentDone; }
        }

        /// <summary>
        /// Raw bytes as received from the engine.
        /// </summary>
        public byte[] TextB {
            get { return _TextB; }
        }

        /// <summary>
        /// Decoded again on each read, using the charset the event was raised with.
        /// </summary>
        public string Text {
            get { return TextDecoder.Decode(TextB, Charset); }
        }

        public bool EOL {
            get { return _EOL; }
        }

        /// <summary>
        /// Set by whoever raises the event; Text uses it for decoding.
        /// </summary>
        internal string Charset = null;
        internal int _Direction = 0;
        internal long _BytesTransferred = 0L;
        internal int _PercentDone = 0;
        internal byte[] _TextB = null;
        internal bool _EOL = false;

    }
}
