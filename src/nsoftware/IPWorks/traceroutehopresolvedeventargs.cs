namespace nsoftware.IPWorks {
using nsoftware.IPWorks;
using System;

/// <summary>
/// Result of a reverse name lookup for a hop, matched to the hop by HopNumber.
/// </summary>
public class TracerouteHopResolvedEventArgs : EventArgs {
  #region Properties
  internal String Charset = null;

  // hopNumber
  //
  // : The TTL at which the response was received.
  internal int _HopNumber = 0;
  public int HopNumber {
    get { return _HopNumber; }
  }


  // statusCode
  //
  // : The status code for the DNS query.
  internal int _StatusCode = 0;
  /// <summary>
  /// Status of the lookup; check it before using HopHostName, which may be null.
  /// </summary>
  public int StatusCode {
    get { return _StatusCode; }
  }


  // hopHostName
  //
  // : The host name of the host at this hop.
  internal String _HopHostName = null;
  public String HopHostName {
    get { return _HopHostName; }
  }
  #endregion

  // constructor
  public TracerouteHopResolvedEventArgs() { }
}
}
