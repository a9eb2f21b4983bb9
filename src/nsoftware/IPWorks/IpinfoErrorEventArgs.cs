namespace nsoftware.IPWorks {
using System;

/// <summary>
/// Error data for Ipinfo. The fields are internal, so only the component fills them.
/// </summary>
public class IpinfoErrorEventArgs : EventArgs {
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
