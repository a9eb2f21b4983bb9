using System;

namespace nsoftware.IPWorks {
/// <summary>
///   The data for the IgnorableWhitespace event of the JSON component.
/// </summary>
/// <remarks>
///   This event is fired when ignorable whitespace is encountered between elements.
/// </remarks>
public class JsonIgnorableWhitespaceEventArgs : System.EventArgs{

  internal string Charset = null;
  /// <summary>
  /// Holds the whitespace as a string, unlike Characters, which keeps raw bytes.
  /// </summary>
  internal string _Text = null;


    #region Public Properties

    /// <summary>
    ///   The ignorable whitespace.
    /// </summary>
    public string Text { 
      // Read-only; null if the component never assigned it.
      get { return _Text; }
    }
  #endregion

}

}
