/*
 * Carries an error code and description to an error handler; the fields are internal so the
 * raising code fills them and handlers can only read them.
 */
namespace nsoftware.IPWorks {
using nsoftware.IPWorks;
using System;

public class TracerouteErrorEventArgs : EventArgs {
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
  public TracerouteErrorEventArgs() { }
}
}
