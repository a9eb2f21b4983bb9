using System;

namespace nsoftware.IPWorks {
/// <summary>
///   The data for the Connected event of the JSON component.
/// </summary>
/// <remarks>
///   This event reports that a connection attempt is complete.
/// </remarks>
public class JsonConnectedEventArgs : System.EventArgs{

  internal string Charset = null;
  /// <summary>
  /// Defaults to 0 if never assigned, which matches no HTTP status.
  /// </summary>
  internal int _StatusCode = 0;
  internal string _Description = null;


    #region Public Properties

    /// <summary>
    ///   The HTTP status code.
    /// </summary>
    /// <remarks>
    ///   The meaning of the value should be self-explanatory.
    ///   
    ///   StatusCode parameter values include those defined in the HTTP standard.  StatusCodes between 200 and 299 indicate a success while status
    ///   codes between 300 and 399 indicate a redirection. Note that all StatusCodes sent by the server will be 300 and above with FollowRedirect = False.
    ///   
    ///   If a StatusCode indicates an error, 
    ///   error information may be available in the associated Description parameter.
    ///   
    ///   For a list of possible values, refer to the StatusCode property.
    /// </remarks>
    public int StatusCode { 
      // Read-only; reports the result of the connection attempt. 2xx means success and 3xx means
      // redirection, and per the remarks codes below 300 do not appear with FollowRedirect set to
      // False.
      get { return _StatusCode; }
    }

    /// <summary>
    ///   The textual description supplied along with the status code.
    /// </summary>
    /// <remarks>
    ///   This parameter contains a textual description of the status code received (and possible error information).
    /// </remarks>
    public string Description { 
      // May carry error details when StatusCode indicates a failure.
      get { return _Description; }
    }
  #endregion

}

}
