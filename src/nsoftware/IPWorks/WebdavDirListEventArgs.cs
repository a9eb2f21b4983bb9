/*
 * Describes one resource from a WebDAV directory listing: its URI, display name, language, length,
 * content type and modification time. Each value is exposed read-only.
 */
using System;
namespace nsoftware.IPWorks {
public class WebdavDirListEventArgs : System.EventArgs {
  internal string Charset = null;
  internal string _ResourceURI = null;
  public string ResourceURI {get { return _ResourceURI; } }
  internal string _DisplayName = null;
  public string DisplayName {get { return _DisplayName; } }
  internal string _ContentLanguage = null;
  public string ContentLanguage {get { return _ContentLanguage; } }
  /// <summary>
  /// The content length is kept as text and is not parsed. A missing value stays null.
  /// </summary>
  internal string _ContentLength = null;
  public string ContentLength {get { return _ContentLength; } }
  internal string _ContentType = null;
  public string ContentType {get { return _ContentType; } }
  /// <summary>
  /// The modification time is also a raw string, not a DateTime.
  /// </summary>
  internal string _LastModified = null;
  public string LastModified {get { return _LastModified; } }

}

}
