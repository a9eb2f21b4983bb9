/*
 * Carries the direction of a finished WebDAV transfer.
 */
using System;
namespace nsoftware.IPWorks {
public class WebdavEndTransferEventArgs : System.EventArgs {
  internal string Charset = null;
  internal int _Direction = 0;
  public int Direction {get { return _Direction; } }
}

}
