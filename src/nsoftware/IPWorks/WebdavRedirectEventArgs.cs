/*
 * Carries a redirect target, along with a flag the handler can set.
 */
using System;
namespace nsoftware.IPWorks {
public class WebdavRedirectEventArgs : System.EventArgs {
  internal string Charset = null;
  internal string _Location = null;
  public string Location {get { return _Location; } }
  internal bool _Accept = false;

  /// <summary>
  /// The only writable property, so a handler can store its decision in _Accept. It defaults to
  /// false.
  /// </summary>
  public bool Accept { 
    get { return _Accept; } 
    set { _Accept = value; }
  }

}

}
