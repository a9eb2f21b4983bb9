using System;

namespace nsoftware.IPWorks {
    
    /// <summary>
    /// Event data for MIME errors. Read-only to handlers; the fields are set by the control before
    /// raising the event.
    /// </summary>
    public class MimeErrorEventArgs : EventArgs {

        /// <summary>Gets the error code.</summary>
        /// <remarks>
        ///The code describing the error.
        ///
        ///This parameter is mandatory.
        /// </remarks>
        public int ErrorCode {
            get { return _ErrorCode; }
        }
        /// <summary>Gets a description for the last error.</summary>
        /// <remarks>
        ///This parameter contains a description for the last error detected.
        ///
        ///This parameter is mandatory.
        /// </remarks>
        public string Description {
            get { return _Description; }
        }

        /// <summary>
        /// Kept for symmetry with the other event data types; nothing here reads it.
        /// </summary>
        internal string Charset = null;
        internal int _ErrorCode = 0;
        internal string _Description = null;
    }
}
