using System;

namespace nsoftware.IPWorks {
/// <summary>
///   The data for the Header event of the JSON component.
/// </summary>
/// <remarks>
///   This event is fired for every header line received from the server.
/// </remarks>
public class JsonHeaderEventArgs : System.EventArgs{

  internal string Charset = null;
  /// <summary>
  /// One instance per header line, so a repeated header name arrives as separate events.
  /// </summary>
  internal string _Field = null;
  internal string _Value = null;


    #region Public Properties

    /// <summary>
    ///   The name of the HTTP header.
    /// </summary>
    public string Field { 
      get { return _Field; }
    }

    /// <summary>
    ///   The value of the HTTP header.
    /// </summary>
    public string Value { 
      // Read-only, holding the header's value as it was received.
      get { return _Value; }
    }
  #endregion

}

}
