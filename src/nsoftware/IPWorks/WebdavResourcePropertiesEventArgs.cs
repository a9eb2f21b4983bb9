/*
 * Pairs a resource URI with its properties, both held as unparsed strings.
 */
using System;
namespace nsoftware.IPWorks {
public class WebdavResourcePropertiesEventArgs : System.EventArgs {
  internal string Charset = null;
  internal string _ResourceURI = null;
  public string ResourceURI {get { return _ResourceURI; } }
  internal string _ResourceProperties = null;
  public string ResourceProperties {get { return _ResourceProperties; } }

}

}
