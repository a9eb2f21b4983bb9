/*
 * Carries the status code and description reported for a WebDAV connection. The fields are
 * internal and exposed read-only.
 */
using System;
namespace nsoftware.IPWorks {
public class WebdavConnectedEventArgs : System.EventArgs {
internal string Charset = null;
  internal int _StatusCode = 0;
  public int StatusCode {get { return _StatusCode; } }

  internal string _Description = null;
  public string Description {get { return _Description; } }

}
}
