/*
 * Error code and description for an error event. Code in the same assembly fills the internal
 * fields, and handlers can only read them.
 */
namespace nsoftware.IPWorks {
using global::Xmpp;
using System;
using System.ComponentModel;

public class IpportErrorEventArgs : EventArgs {
#region Properties
  internal string Charset = null;

  internal int _ErrorCode = 0;
  public int ErrorCode {
    get {
      return _ErrorCode;
    }
  }

  internal string _Description = null;
  public string Description {
    get {
      return _Description;
    }
  }

#endregion

}

}
