/*
 * Carries an error code and its description, both exposed read-only.
 */
using System;
namespace nsoftware.IPWorks {
public class WebdavErrorEventArgs : System.EventArgs {
  internal string Charset = null;
  internal int _ErrorCode = 0;
  public int ErrorCode {get { return _ErrorCode; } }

  internal string _Description = null;
  public string Description {get { return _Description; } }

}
}
