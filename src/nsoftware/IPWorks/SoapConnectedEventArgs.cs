using System;

namespace nsoftware.IPWorks {
  /// <summary>
  ///  The Connected event is fired when a connection with a server is established.
  ///  
  /// </summary>
  
  public class SoapConnectedEventArgs : EventArgs {
    /// <summary>
    /// Status of the connect attempt; fields are set internally and read-only to handlers.
    /// </summary>
    public int StatusCode {
      get { return this._StatusCode; }
    }
	internal int _StatusCode = 0;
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
