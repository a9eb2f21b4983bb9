using System;

namespace nsoftware.IPWorks {
  /// <summary>
  ///  The ConnectionStatus contains information about the status of a connection to the server.
  ///  
  /// </summary>
  
  public class SnppConnectionStatusEventArgs : EventArgs {
    /// <summary>
    /// Values are set internally before the event fires; handlers only read them.
    /// </summary>
    public string ConnectionEvent {
      get { return this._ConnectionEvent; }
    }
	internal string _ConnectionEvent = null;
    public int StatusCode {
      get { return this._StatusCode; }
    }
	internal int _StatusCode = 0;
    public string Description {
      get { return this._Description; }
    }
	internal string _Description = null;
	/// <summary>
	/// Charset of the engine at fire time, not exposed to handlers.
	/// </summary>
	internal string Charset = null;
  }
}
