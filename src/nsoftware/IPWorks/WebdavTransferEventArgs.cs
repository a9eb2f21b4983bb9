/*
 * Reports transfer progress: the direction, the bytes moved so far, the percent done and the chunk
 * of data. The chunk can be read as raw bytes or as decoded text.
 */
using System;
using nsoftware.IPWorks;
using Xmpp;
namespace nsoftware.IPWorks {
public class WebdavTransferEventArgs : System.EventArgs {
  internal string Charset = null;
  internal int _Direction = 0;
  public int Direction {get { return _Direction; } }

  internal long _BytesTransferred = 0;
  public long BytesTransferred {get { return _BytesTransferred; } }

  internal int _PercentDone = 0;
  public int PercentDone {get { return _PercentDone; } }

  /// <summary>
  /// TextB returns this array directly without copying, so changes a handler makes to it are
  /// visible to later readers.
  /// </summary>
  internal byte[] _TextB  = null;
  public byte[] TextB  {get { return _TextB; } }
  /// <summary>
  /// Decodes _TextB again on every read, using the Charset stored by the component. Reading Text
  /// repeatedly allocates a new string each time.
  /// </summary>
  public string Text {
    get {
      return TextDecoder.Decode(_TextB, Charset);
    }
  }

}
}
