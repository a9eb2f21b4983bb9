using System;

namespace nsoftware.IPWorks {
  /// <summary>
  ///  The Status event is fired when the server returns a status line.
  ///  
  /// </summary>
  
  public class SoapStatusEventArgs : EventArgs {
    /// <summary>
    /// Parts of the server status line, read-only to handlers.
    /// </summary>
    public string HTTPVersion {
      get { return this._HTTPVersion; }
    }
	internal string _HTTPVersion = null;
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
