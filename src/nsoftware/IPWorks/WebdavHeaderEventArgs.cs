/*
 * Carries one header field name and its value, read-only.
 */
using System;
namespace nsoftware.IPWorks {
public class WebdavHeaderEventArgs : System.EventArgs {
  internal string Charset = null;
  internal string _Field = null;
  public string Field {get { return _Field; } }
  internal string _Value = null;
  public string Value {get { return _Value; } }
}

}
