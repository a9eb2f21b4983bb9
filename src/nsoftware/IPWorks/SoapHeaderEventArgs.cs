using System;

namespace nsoftware.IPWorks {
  /// <summary>
  ///  The Header event is fired once for each header line returned by the server.
  ///  
  /// </summary>
  
  public class SoapHeaderEventArgs : EventArgs {
    /// <summary>
    /// One instance per header line; Field and Value are read-only.
    /// </summary>
    public string Field {
      get { return this._Field; }
    }
	internal string _Field = null;
    public string Value {
      get { return this._Value; }
    }
	internal string _Value = null;
	internal string Charset = null;
  }
}
