using System;

namespace nsoftware.IPWorks {
/// <summary>
///   The data for the Status event of the JSON component.
/// </summary>
/// <remarks>
///   This event is fired once the initial response line has been received from the server (this is the first line of the response).
///   
///   Status provides the HTTP version, the status code, and a textual description of the status code received from the server.
/// </remarks>
public class JsonStatusEventArgs : System.EventArgs{

  internal string Charset = null;
  /// <summary>
  /// Kept as a string exactly as sent in the response line, not parsed into a version number.
  /// </summary>
  internal string _HTTPVersion = null;
  /// <summary>
  /// Defaults to 0 until assigned; the real code comes from the first line of the response.
  /// </summary>
  internal int _StatusCode = 0;
  internal string _Description = null;


    #region Public Properties

    /// <summary>
    ///   The HTTP version.
    /// </summary>
    /// <remarks>
    ///   This is the HTTP version the server is using within a response.
    /// </remarks>
    public string HTTPVersion { 
      get { return _HTTPVersion; }
    }

    /// <summary>
    ///   The HTTP status code.
    /// </summary>
    /// <remarks>
    ///   The StatusCode of the HTTP request as sent by the server.
    ///   
    ///   For a list of possible values, refer to the StatusCode property.
    /// </remarks>
    public int StatusCode { 
      // Comes from the first response line, so it is reported even when the status is a redirect
      // or an error.
      get { return _StatusCode; }
    }

    /// <summary>
    ///   The textual description of the status code.
    /// </summary>
    /// <remarks>
    ///   Along with the StatusCode and the HTTPVersion the server will send some descriptive text.  This
    ///   parameter contains that information.
    /// </remarks>
    public string Description { 
      // The server's reason text; it can differ from the standard phrase for the same code.
      get { return _Description; }
    }
  #endregion

}

}
