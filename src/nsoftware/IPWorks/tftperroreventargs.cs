/*
 * Carries an error code and description to Tftp's OnError handlers; FireError passes engine
 * values, while the other Fire methods pass values read from a wrapped handler exception.
 */
namespace nsoftware.IPWorks {
using nsoftware.IPWorks;
using System;

public class TftpErrorEventArgs : EventArgs {
  #region Properties
  internal String Charset = null;

  // errorCode
  //
  // : The error code.
  internal int _ErrorCode = 0;
  public int ErrorCode {
    get { return _ErrorCode; }
  }


  // description
  //
  // : The error description.
  internal String _Description = null;
  public String Description {
    get { return _Description; }
  }
  #endregion

  // constructor
  public TftpErrorEventArgs() { }
}
}
