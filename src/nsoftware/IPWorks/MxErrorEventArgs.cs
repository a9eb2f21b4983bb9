/*
 * Holds the data for MxLookup's OnError event. FireError fills the internal fields before raising
 * the event, and handlers can only read them.
 */
using System;
using nsoftware.IPWorks;

namespace nsoftware.IPWorks {
public class MxErrorEventArgs : System.EventArgs {

  private string _Charset;

  internal string Charset {
    get { return _Charset; }
    set { _Charset = value; }
  }

  internal int _ErrorCode;
  public int ErrorCode {
    get { return _ErrorCode; }
  }

  internal string _Description;
  public string Description {
    get { return _Description; }
  }

}

}
