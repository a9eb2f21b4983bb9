namespace nsoftware.IPWorks {
using global::Xmpp;
using System;
using nsoftware.IPWorks;

/// <summary>
/// Data for OnTransfer; Charset is set before firing and decides how Text is decoded.
/// </summary>
public class TftpTransferEventArgs : EventArgs {
  #region Properties
  internal String Charset = null;

  // direction
  //
  // : Direction the file is being transferred
  internal int _Direction = 0;
  public int Direction {
    get { return _Direction; }
  }


  // bytesTransferred
  //
  // : The number of bytes transferred at the time of firing.
  internal long _BytesTransferred = 0;
  public long BytesTransferred {
    get { return _BytesTransferred; }
  }


  // percentDone
  //
  // : The percentage of the file that has been transferred.
  internal int _PercentDone = 0;
  public int PercentDone {
    get { return _PercentDone; }
  }


  // text
  //
  // : The data being transferred.
  internal byte[] _TextB = null;
  /// <summary>
  /// Raw bytes of the chunk; may be null if the engine passes none.
  /// </summary>
  public byte[] TextB {
    get { return _TextB; }
  }
  /// <summary>
  /// Decoded on every read, so callers reading it in a loop should cache the result.
  /// </summary>
  public String Text {
    get { return TextDecoder.Decode(TextB, Charset); }
  }
  #endregion

  // constructor
  public TftpTransferEventArgs() { }
}
}
