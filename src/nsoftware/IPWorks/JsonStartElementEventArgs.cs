using System;

namespace nsoftware.IPWorks {
/// <summary>
///   The data for the StartElement event of the JSON component.
/// </summary>
/// <remarks>
///   This event is fired when the start of an element is encountered.
/// </remarks>
public class JsonStartElementEventArgs : System.EventArgs{

  internal string Charset = null;
  /// <summary>
  /// Set internally before the event is raised; null until then.
  /// </summary>
  internal string _Element = null;


    #region Public Properties

    /// <summary>
    ///   The name of the element that starts.
    /// </summary>
    public string Element { 
      // Read-only, so a handler cannot rename the element.
      get { return _Element; }
    }
  #endregion

}

}
