using System;

namespace nsoftware.IPWorks {
  /// <summary>
  ///  The Transfer event is fired for progress updates about the status of the document transfer.
  ///  
  /// </summary>
  
  public class SoapTransferEventArgs : EventArgs {
    public int Direction {
      get { return this._Direction; }
    }
	internal int _Direction = 0;
    /// <summary>
    /// A long, so transfers larger than int range still report correctly.
    /// </summary>
    public long BytesTransferred {
      get { return this._BytesTransferred; }
    }
	internal long _BytesTransferred = 0L;
    /// <summary>
    /// Progress as a percentage; it stays 0 unless set internally.
    /// </summary>
    public int PercentDone {
      get { return this._PercentDone; }
    }
	internal int _PercentDone = 0;
	internal string Charset = null;
  }
}
