using System;
using Xmpp;
namespace nsoftware.IPWorks {
    
    /// <summary>
    /// Event data for one MIME header of one part. The fields are filled before the event is
    /// raised.
    /// </summary>
    public class MimeHeaderEventArgs : EventArgs {

        /// <summary>Gets the part this header belongs to.</summary>
        /// <remarks>
        ///This indicates the index of the MIME part that contains this MIME header.
        ///
        ///This parameter is mandatory.
        /// </remarks>
        public int PartIndex {
            get { return _PartIndex; }
        }
        /// <summary>Gets the name of the MIME header field.</summary>
        /// <remarks>
        ///This is the name of the MIME header field being returned, such as 'Content-Type'.
        ///
        ///This parameter is mandatory.
        /// </remarks>
        public string Field {
            get { return _Field; }
        }
        /// <summary>Gets the value of the specified MIME header field.</summary>
        /// <remarks>
        ///This is the value associated with the MIME header  field being returned in the 'Field' parameter.
        ///
        ///This parameter is mandatory.
        /// </remarks>
        public byte[] ValueB {
            // Returns the stored array itself, not a copy.
            get { return _ValueB; }
        }
        /// <summary>Gets the value of the specified MIME header field.</summary>
        /// <remarks>
        ///This is the value associated with the MIME header  field being returned in the 'Field' parameter.
        ///
        ///This parameter is mandatory.
        /// </remarks>
        public string Value {
            // Decoded on every read with the charset captured at raise time; the raw bytes stay
            // available through ValueB.
            get { return TextDecoder.Decode(ValueB, Charset); }
        }

        internal string Charset = null;
        /// <summary>
        /// Part index as reported by the MIME control.
        /// </summary>
        internal int _PartIndex = 0;
        internal string _Field = null;
        internal byte[] _ValueB = null;
    }
}
