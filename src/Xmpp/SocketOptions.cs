using System.Net.Sockets;

namespace Xmpp {
  /// <summary>
  /// TCP socket options shared by the client and server engines, applied to each socket they open.
  /// </summary>
  internal class SocketOptions : ConfigurableBase {
    // Set when any server hands a positive default timeout to its connections.
    internal static bool TimedConnections = false;

    private bool keepAlive = false;
    private bool linger = true;
    private int lingerTime = 0;
    private int keepAliveTime = 0;
    private int keepAliveInterval = 0;
    private bool noDelay = false;
    private int inBufferSize = 0;
    private int outBufferSize = 0;
    private int backlog = 5;
    private string localHost = "";
    private int localPort = 0;

    public SocketOptions(object syncRoot) : base(syncRoot) {}

    public static void mW(bool timed) { TimedConnections = timed; }

    public int GetConnectionBacklog() { return backlog; }
    public void SetConnectionBacklog(int value) { backlog = value; }
    public bool GetKeepAlive() { return keepAlive; }
    public void SetKeepAlive(bool value) { keepAlive = value; }
    public bool GetLinger() { return linger; }
    public void SetLinger(bool value) { linger = value; }
    public int GetLingerTime() { return lingerTime; }
    public void SetLingerTime(int value) { lingerTime = value; }
    public int GetKeepAliveTime() { return keepAliveTime; }
    public void SetKeepAliveTime(int value) { keepAliveTime = value; }
    public int GetKeepAliveInterval() { return keepAliveInterval; }
    public void SetKeepAliveInterval(int value) { keepAliveInterval = value; }
    public bool GetNoDelay() { return noDelay; }
    public void SetNoDelay(bool value) { noDelay = value; }
    public int GetInBufferSize() { return inBufferSize; }
    public void SetInBufferSize(int value) { inBufferSize = value; }
    public int GetOutBufferSize() { return outBufferSize; }
    public void SetOutBufferSize(int value) { outBufferSize = value; }
    // Options a server copies to the connections it accepts; their meaning is not known.
    private bool optionF, optionX, optionM, optionL;
    public bool f() { return optionF; }
    public void f(bool value) { optionF = value; }
    public void x(bool value) { optionX = value; }
    public bool M() { return optionM; }
    public void E(bool value) { optionM = value; }
    public bool l() { return optionL; }
    public void b(bool value) { optionL = value; }

    public virtual string GetLocalHost() { return localHost; }
    public virtual void SetLocalHost(string value) { localHost = value == null ? "" : value; }
    public virtual int GetLocalPort() { return localPort; }
    public virtual void SetLocalPort(int value) { localPort = value; }

    /// <summary>Applies the stored options to a TCP socket.</summary>
    internal void ApplyOptions(Socket s) {
      s.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, keepAlive);
      s.LingerState = new LingerOption(!linger || lingerTime > 0, linger ? lingerTime : 0);
      s.NoDelay = noDelay;
      if (inBufferSize > 0) s.ReceiveBufferSize = inBufferSize;
      if (outBufferSize > 0) s.SendBufferSize = outBufferSize;
    }

    /// <summary>The local end point to bind to, or null when neither host nor port is set.</summary>
    internal System.Net.IPEndPoint LocalEndPoint() {
      if (localHost.Length == 0 && localPort == 0) return null;
      return new System.Net.IPEndPoint(localHost.Length == 0 ? System.Net.IPAddress.Any : ClientState.Resolve(localHost), localPort);
    }
  }
}
