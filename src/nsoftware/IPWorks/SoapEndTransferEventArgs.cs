using System;

namespace nsoftware.IPWorks {
  /// <summary>
  ///  The EndTransfer event is fired when a document transfer ends.
  ///  
  /// </summary>
  
  public class SoapEndTransferEventArgs : EventArgs {
    /// <summary>
    /// Read-only to handlers; set internally before firing.
    /// </summary>
    public int Direction {
      get { return this._Direction; }
    }
	internal int _Direction = 0;
	internal string Charset = null;
  }
}
