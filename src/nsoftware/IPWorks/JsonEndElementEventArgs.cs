using System;

namespace nsoftware.IPWorks {
/// <summary>
///   The data for the EndElement event of the JSON component.
/// </summary>
/// <remarks>
///   This event is fired when the end of an element is encountered.
/// </remarks>
public class JsonEndElementEventArgs : System.EventArgs{

  internal string Charset = null;
  /// <summary>
  /// Set internally; should name the same element reported by the matching StartElement event.
  /// </summary>
  internal string _Element = null;


    #region Public Properties

    /// <summary>
    ///   The name of the element that ends.
    /// </summary>
    public string Element { 
      get { return _Element; }
    }
  #endregion

}

}
