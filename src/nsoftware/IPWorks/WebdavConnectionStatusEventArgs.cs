/*
 * Carries a named connection event with its status code and description. The internal fields are
 * set by the component and exposed read-only.
 */
using System;
namespace nsoftware.IPWorks {
public class WebdavConnectionStatusEventArgs : System.EventArgs {
  internal string Charset = null;
  internal string _ConnectionEvent = null;
  public string ConnectionEvent {get { return _ConnectionEvent; } }
  internal int _StatusCode = 0;
  public int StatusCode {get { return _StatusCode; } }
  internal string _Description = null;
  public string Description {get { return _Description; } }
}

}
