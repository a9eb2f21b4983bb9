namespace nsoftware.IPWorks {
using nsoftware.IPWorks;
using System;

/// <summary>
/// Data for OnStartTransfer, fired once before a transfer's progress events.
/// </summary>
public class TftpStartTransferEventArgs : EventArgs {
  #region Properties
  internal String Charset = null;

  // direction
  //
  // : Direction the file is being transfered.
  internal int _Direction = 0;
  public int Direction {
    get { return _Direction; }
  }
  #endregion

  // constructor
  public TftpStartTransferEventArgs() { }
}
}
