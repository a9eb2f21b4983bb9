using System;

namespace nsoftware.IPWorks {
  /// <summary>
  ///  The Error event is fired when a error from the server is encountered.
  ///  
  /// </summary>
  
  public class SoapErrorEventArgs : EventArgs {
    /// <summary>
    /// Read-only to handlers; set internally before firing.
    /// </summary>
    public int ErrorCode {
      get { return this._ErrorCode; }
    }
	internal int _ErrorCode = 0;
    public string Description {
      get { return this._Description; }
    }
	internal string _Description = null;
	/// <summary>
	/// Charset of the engine at fire time, kept internal.
	/// </summary>
	internal string Charset = null;
  }
}
