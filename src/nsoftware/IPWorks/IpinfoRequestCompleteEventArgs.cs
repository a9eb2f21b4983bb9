namespace nsoftware.IPWorks {
using System;

/// <summary>
/// Outcome of one queued lookup: its request id, status code (0 on success) and description.
/// </summary>
public class IpinfoRequestCompleteEventArgs : EventArgs {
#region Properties
  internal string Charset = null;

  internal int _RequestId = 0;
  public int RequestId {
    get {
      return _RequestId;
    }
  }

  internal int _StatusCode = 0;
  public int StatusCode {
    get {
      return _StatusCode;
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
