/*
 * Passes the transfer direction to OnEndTransfer handlers; FireEndTransfer fills the internal
 * field before raising the event.
 */
namespace nsoftware.IPWorks {
using nsoftware.IPWorks;
using System;

public class TftpEndTransferEventArgs : EventArgs {
  #region Properties
  internal String Charset = null;

  // direction
  //
  // : Direction the file was transfered.
  internal int _Direction = 0;
  public int Direction {
    get { return _Direction; }
  }
  #endregion

  // constructor
  public TftpEndTransferEventArgs() { }
}
}
