using System;

namespace nsoftware.IPWorks {
/// <summary>
///   The data for the SetCookie event of the JSON component.
/// </summary>
/// <remarks>
///   This event is fired whenever the component receives a set-cookie response header from the server.
///   
///   This event fires once per each cookie received from the server.
/// </remarks>
public class JsonSetCookieEventArgs : System.EventArgs{

  internal string Charset = null;
  internal string _Name = null;
  internal string _Value = null;
  /// <summary>
  /// Kept as the raw string from the header rather than a parsed date, so handlers must parse it
  /// themselves.
  /// </summary>
  internal string _Expires = null;
  internal string _Domain = null;
  internal string _Path = null;
  /// <summary>
  /// Defaults to false; only becomes true when the component sets it for this cookie.
  /// </summary>
  internal bool _Secure = false;


    #region Public Properties

    /// <summary>
    ///   The name of the cookie.
    /// </summary>
    public string Name { 
      // All cookie properties are read-only; one instance describes a single cookie, since the
      // event fires once per cookie.
      get { return _Name; }
    }

    /// <summary>
    ///   The value of the cookie.
    /// </summary>
    public string Value { 
      get { return _Value; }
    }

    /// <summary>
    ///   The expiration date of the cookie.
    /// </summary>
    public string Expires { 
      get { return _Expires; }
    }

    /// <summary>
    ///   The domain name of the cookie.
    /// </summary>
    public string Domain { 
      get { return _Domain; }
    }

    /// <summary>
    ///   The path for the cookie on the server.
    /// </summary>
    public string Path { 
      get { return _Path; }
    }

    /// <summary>
    ///   Whether this is a secure cookie.
    /// </summary>
    public bool Secure { 
      get { return _Secure; }
    }
  #endregion

}

}
