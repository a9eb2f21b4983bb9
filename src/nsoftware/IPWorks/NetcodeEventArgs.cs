/*
 * Event argument types for Netcode's error and progress events: each public getter reads an
 * internal field that Netcode fills before calling the handlers.
 */
using System;

namespace nsoftware.IPWorks {
  /// <summary>The Netcode error event.</summary>
  public class NetcodeErrorEventArgs : System.EventArgs {
    /// <summary>
    /// Set from the engine's charset by FireError and not exposed publicly; OnError arguments
    /// raised from a failed progress handler leave it null.
    /// </summary>
    internal string Charset = null;
    public int ErrorCode {
      get { return _ErrorCode; }
    }
    internal int _ErrorCode = 0;
    public string Description {
      get { return _Description; }
    }
    internal string _Description = null;
  }

  /// <summary>The Netcode progress event.</summary>
  public class NetcodeProgressEventArgs : System.EventArgs {
    internal string Charset = null;
    public int PercentDone {
      get { return _PercentDone; }
    }
    /// <summary>
    /// Zero until FireProgress copies in the percentage.
    /// </summary>
    internal int _PercentDone = 0;
  }


}
