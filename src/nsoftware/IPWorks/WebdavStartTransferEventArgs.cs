/*
 * Carries the direction of a WebDAV transfer that is starting.
 */
using System;
namespace nsoftware.IPWorks {
public class WebdavStartTransferEventArgs : System.EventArgs {
  internal string Charset = null;
  internal int _Direction = 0;
  public int Direction {get { return _Direction; } }

}
}
