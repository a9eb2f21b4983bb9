using System;

namespace nsoftware.IPWorks {
  /// <summary>
  ///  The Error event contains all information about any errors that may occur while an application is running.
  ///  
  /// </summary>
  
  public class SnppErrorEventArgs : EventArgs {
    /// <summary>
    /// Code taken from an EngineException or passed in by the engine.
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
