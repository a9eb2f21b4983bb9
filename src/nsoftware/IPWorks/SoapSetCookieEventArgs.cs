/*
 * Read-only data for a SetCookie event. Each public property returns an internal field that
 * assembly code fills before the event is raised, so unset strings stay null and Secure stays
 * false.
 */
using System;

namespace nsoftware.IPWorks {
  /// <summary>
  ///  The SetCookie event is fired once for each Set-Cookie received.
  ///  
  /// </summary>
  
  public class SoapSetCookieEventArgs : EventArgs {
    public string Name {
      get { return this._Name; }
    }
	internal string _Name = null;
    public string Value {
      get { return this._Value; }
    }
	internal string _Value = null;
    public string Expires {
      get { return this._Expires; }
    }
	internal string _Expires = null;
    public string Domain {
      get { return this._Domain; }
    }
	internal string _Domain = null;
    public string Path {
      get { return this._Path; }
    }
	internal string _Path = null;
    public bool Secure {
      get { return this._Secure; }
    }
	internal bool _Secure = false;
	/// <summary>
	/// Charset has no public getter, so only internal code can read it.
	/// </summary>
	internal string Charset = null;
  }
}
