using System;

namespace nsoftware.IPWorks {
  /// <summary>
  ///  The Disconnected event is fired when a connection is closed.
  ///  
  /// </summary>
  
  public class SoapDisconnectedEventArgs : EventArgs {
    /// <summary>
    /// Status reported when the connection closed; read-only to handlers.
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
