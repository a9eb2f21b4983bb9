using System;

namespace nsoftware.IPWorks {
/// <summary>
///   The data for the Disconnected event of the JSON component.
/// </summary>
/// <remarks>
///   This event is fired when a connection is closed. The StatusCode
///   indicates the reason for the disconnect.
/// </remarks>
public class JsonDisconnectedEventArgs : System.EventArgs{

  internal string Charset = null;
  /// <summary>
  /// Defaults to 0 when the component does not assign a status.
  /// </summary>
  internal int _StatusCode = 0;
  internal string _Description = null;


    #region Public Properties

    /// <summary>
    ///   Specifies the level of success or failure for the connection.
    /// </summary>
    /// <remarks>
    ///   This indicates the result of the connection and also, possibly, the need for further action.
    ///   
    ///   For a list of possible values, refer to the StatusCode property.
    /// </remarks>
    public int StatusCode { 
      // Read-only; it gives the reason the connection closed, so handlers should check it rather
      // than assume a normal close.
      get { return _StatusCode; }
    }

    /// <summary>
    ///   A textual description of the status code.
    /// </summary>
    /// <remarks>
    ///   Contains a textual description of the StatusCode.
    /// </remarks>
    public string Description { 
      get { return _Description; }
    }
  #endregion

}

}
