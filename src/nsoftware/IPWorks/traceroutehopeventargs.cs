namespace nsoftware.IPWorks {
using nsoftware.IPWorks;
using System;

/// <summary>
/// Data for one hop; HopNumber is the TTL of the probe that drew the reply.
/// </summary>
public class TracerouteHopEventArgs : EventArgs {
  #region Properties
  internal String Charset = null;

  // hopNumber
  //
  // : The TTL at which the response was received.
  internal int _HopNumber = 0;
  public int HopNumber {
    get { return _HopNumber; }
  }


  // hostAddress
  //
  // : The address of the host at this hop.
  internal String _HostAddress = null;
  public String HostAddress {
    get { return _HostAddress; }
  }


  // duration
  //
  // : The round trip time in milliseconds.
  internal int _Duration = 0;
  /// <summary>
  /// Round trip in whole milliseconds, so very fast replies can show as zero.
  /// </summary>
  public int Duration {
    get { return _Duration; }
  }
  #endregion

  // constructor
  public TracerouteHopEventArgs() { }
}
}
