using System;

namespace nsoftware.IPWorks {
    
    /// <summary>
    /// Event data for OnError. Handlers read the code and description.
    /// </summary>
    public class UdpportErrorEventArgs : EventArgs {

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
        /// Not set on the error arguments built after a handler failure.
        /// </summary>
        internal string Charset = null;
        internal int _ErrorCode = 0;
        internal string _Description = null;
    }
}
