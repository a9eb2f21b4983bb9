using System;

namespace nsoftware.IPWorks {
    
    /// <summary>
    /// Event data for MIME progress reports. PercentDone is documented to range from 0 to 100.
    /// </summary>
    public class MimeProgressEventArgs : EventArgs {

        /// <summary>Gets the percent complete.</summary>
        /// <remarks>
        ///The percentage complete. Ranges from 0 to 100%.
        ///
        ///This parameter is mandatory.
        /// </remarks>
        public int PercentDone {
            get { return _PercentDone; }
        }

        internal string Charset = null;
        internal int _PercentDone = 0;
    }
}
