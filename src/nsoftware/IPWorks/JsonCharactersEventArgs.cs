using System;

namespace nsoftware.IPWorks {
using global::Xmpp;

/// <summary>
///   The data for the Characters event of the JSON component.
/// </summary>
/// <remarks>
///   This event is fired when textual data is encountered.
/// </remarks>
public class JsonCharactersEventArgs : System.EventArgs{

  /// <summary>
  /// Static, so one array is shared by every instance in the process; nothing shown here uses it.
  /// </summary>
  internal static char[] CharBuffer;

  internal string Charset = null;
  /// <summary>
  /// Raw bytes as received; Text decodes them on demand using Charset.
  /// </summary>
  internal byte[] _TextB = null;


    #region Public Properties

    /// <summary>
    ///   The content of the Element.
    /// </summary>
    /// <remarks>
    ///   Note that element content can be continued in multiple occurrences of this event.
    /// </remarks>
    public byte[] TextB { 
      get { return _TextB; }
    }

    public string Text { 
      // Decodes again on every read rather than caching, so repeated reads redo the work; a null
      // Charset is passed through unchanged.
      get { return TextDecoder.Decode(TextB, Charset); }
    }
  #endregion

}

}
