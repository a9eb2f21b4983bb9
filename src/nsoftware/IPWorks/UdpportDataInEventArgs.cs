using System;
using Xmpp;
namespace nsoftware.IPWorks  {
    
    /// <summary>
    /// Event data for OnDataIn. The fields are filled by Udpport before the event is raised.
    /// </summary>
    public class UdpportDataInEventArgs : EventArgs {

        /// <summary>Gets the data that was received.</summary>
        /// <remarks>A byte array containing the data.</remarks>
        public byte[] DatagramB {
            // Returns the stored array itself, so changes made by a handler are visible to other
            // handlers of the same event.
            get { return _DatagramB; }
        }
        /// <summary>Gets the data that was received.</summary>
        /// <remarks>A string containing the data.</remarks>
        public string Datagram {
            // Decoded again on every read, using the component charset captured when the event was
            // raised.
            get { return TextDecoder.Decode(DatagramB, Charset); }
        }
        /// <summary>Gets the source address.</summary>
        /// <remarks>
        ///This is the IP address in dotted format of the host that sent the datagram.
        ///
        ///This parameter is mandatory.
        /// </remarks>
        public string SourceAddress {
            get { return _SourceAddress; }
        }
        /// <summary>Gets the source port.</summary>
        /// <remarks>
        ///This is the port number of the host that sent the datagram.
        ///
        ///This parameter is mandatory.
        /// </remarks>
        public int SourcePort {
            get { return _SourcePort; }
        }

        internal string Charset = null;
        internal byte[] _DatagramB = null;
        internal string _SourceAddress = null;
        internal int _SourcePort = 0;
    }

}
