using System;

namespace nsoftware.IPWorks {
/// <summary>
///   The data for the Error event of the JSON component.
/// </summary>
/// <remarks>
///   This event will fire whenever an error occurs when handling requests.
/// </remarks>
public class JsonErrorEventArgs : System.EventArgs{

  /// <summary>
  /// Charset is internal with no public accessor here; Description is exposed as a string as filled
  /// in, so Charset does not alter what handlers read.
  /// </summary>
  internal string Charset = null;
  /// <summary>
  /// Stays 0 until the component assigns it; handlers only read it, as ErrorCode has no setter.
  /// </summary>
  internal int _ErrorCode = 0;
  internal string _Description = null;


    #region Public Properties

    /// <summary>
    ///   The code that indicates the error.
    /// </summary>
    /// <remarks>
    ///   This is the error code that was generated during an error condition.
    /// </remarks>
    public int ErrorCode { 
      get { return _ErrorCode; }
    }

    /// <summary>
    ///   A description of the error.
    /// </summary>
    /// <remarks>
    ///   This contains a textual description of the error condition as a result of using the component.
    /// </remarks>
    public string Description { 
      get { return _Description; }
    }
  #endregion

}

}
