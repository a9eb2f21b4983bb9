namespace Xmpp {
  // Hop behind TraceHop. The traceroute engine that fills hops is not part of this code.
  internal class NativeTraceHop {
    private int errorCode, time;
    private string errorDescription = "", hostAddress = "", hostName = "";
    public int GetErrorCode() { return errorCode; }
    public string GetErrorDescription() { return errorDescription; }
    public string GetHostAddress() { return hostAddress; }
    public string GetHostName() { return hostName; }
    public int GetTime() { return time; }
    public object Clone() { return MemberwiseClone(); }
  }
}
