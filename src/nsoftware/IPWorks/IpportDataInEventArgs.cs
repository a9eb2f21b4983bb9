/*
 * Received data as bytes, plus an end-of-line flag. Text decodes TextB with Charset on every read,
 * and the raiser sets all fields internally.
 */
namespace nsoftware.IPWorks {
using global::Xmpp;
using System;

public class IpportDataInEventArgs : EventArgs {
#region Properties
  internal string Charset = null;

  internal byte[] _TextB = null;
  public byte[] TextB {
    get {
      return _TextB;
    }
  }
  public string Text {
    get {
      return TextDecoder.Decode(TextB, Charset);
    }
  }

  internal bool _EOL = false;
  public bool EOL {
    get {
      return _EOL;
    }
  }

#endregion

}

}
