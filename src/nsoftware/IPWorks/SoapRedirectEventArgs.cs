using System;

namespace nsoftware.IPWorks {
  /// <summary>
  ///  The Redirect event is fired when the server returns a new location for the requested resource.
  ///  
  /// </summary>
  
  public class SoapRedirectEventArgs : EventArgs {
    /// <summary>
    /// Target given by the server for the redirect.
    /// </summary>
    public string Location {
      get { return this._Location; }
    }
	internal string _Location = null;
    /// <summary>
    /// The only writable member: the handler sets it to follow the redirect. It defaults to false,
    /// so redirects are refused unless accepted.
    /// </summary>
    public bool Accept {
      get { return this._Accept; }
      set { this._Accept = value; }
	}
	internal bool _Accept = false;
	internal string Charset = null;
  }
}
