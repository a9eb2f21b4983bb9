using System;

namespace nsoftware.IPWorks {
/// <summary>
///   The data for the Redirect event of the JSON component.
/// </summary>
/// <remarks>
///   This event is fired before a redirected URL is followed.
///   
///   Set Accept to False if the redirect should not be followed.
/// </remarks>
public class JsonRedirectEventArgs : System.EventArgs{

  internal string Charset = null;
  internal string _Location = null;
  /// <summary>
  /// Starts as false here, so the component must set it before raising the event; a handler that
  /// leaves it untouched keeps whatever value the component chose.
  /// </summary>
  internal bool _Accept = false;


    #region Public Properties

    /// <summary>
    ///   The location to which the component is about to redirect the request.
    /// </summary>
    public string Location { 
      get { return _Location; }
    }

    /// <summary>
    ///   Whether the redirect should be accepted.
    /// </summary>
    /// <remarks>
    ///   If set to False, the redirect will not be followed.
    /// </remarks>
    public bool Accept { 
      get { return _Accept; }
      // The only writable member in these event types; the component reads it back after the
      // handler returns to decide whether to follow Location.
      set { _Accept = value; }
    }
  #endregion

}

}
