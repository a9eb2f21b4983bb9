using System;

namespace nsoftware.IPWorks {
  /// <summary>
  ///  The PITrail event shows the instructions sent to and the replies received from a server.
  ///  
  /// </summary>
  
  public class SnppPITrailEventArgs : EventArgs {
    /// <summary>
    /// 0 means client to server, 1 means server to client, as documented on FirePITrail.
    /// </summary>
    public int Direction {
      get { return this._Direction; }
    }
	internal int _Direction = 0;
    public string Message {
      get { return this._Message; }
    }
	internal string _Message = null;
	/// <summary>
	/// Charset of the engine at fire time, kept internal.
	/// </summary>
	internal string Charset = null;
  }
}
