using System;

namespace nsoftware.IPWorks {
/// <summary>
///   The data for the ConnectionStatus event of the JSON component.
/// </summary>
/// <remarks>
///   This event reports the progress of the connection.
/// </remarks>
public class JsonConnectionStatusEventArgs : System.EventArgs{

  internal string Charset = null;
  /// <summary>
  /// The ConnectionEvent, StatusCode and Description fields are internal, so only code inside this
  /// assembly fills them; handlers see them read-only.
  /// </summary>
  internal string _ConnectionEvent = null;
  /// <summary>
  /// Defaults to 0, which is outside the HTTP ranges described below, so a handler seeing 0 is
  /// reading a value that was never assigned.
  /// </summary>
  internal int _StatusCode = 0;
  internal string _Description = null;


    #region Public Properties

    /// <summary>
    ///   The connection event.
    /// </summary>
    /// <remarks>
    ///   The event can be read to determine which connection event fired this event.
    /// </remarks>
    public string ConnectionEvent { 
      get { return _ConnectionEvent; }
    }

    /// <summary>
    ///   The HTTP status code.
    /// </summary>
    /// <remarks>
    ///   On the client side, this parameter indicates the result of the connection attempt.  The meaning of the value should be
    ///   self-explanatory.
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
      // Read-only; changing it in a handler has no effect on the connection. Per the remarks, 200
      // to 299 means success and 300 to 399 means redirection.
      get { return _StatusCode; }
    }

    /// <summary>
    ///   The textual description supplied along with the status code.
    /// </summary>
    /// <remarks>
    ///   On the client side, this parameter contains a textual description of the status code received (and possible error
    ///   information) from the server.  
    /// </remarks>
    public string Description { 
      get { return _Description; }
    }
  #endregion

}

}
