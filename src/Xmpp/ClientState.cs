using System.Net;

namespace Xmpp {
  /// <summary>
  /// Common base of the socket engines (TCP client, TCP server, UDP and raw sockets).
  /// </summary>
  internal class ClientState : SocketOptions {
    public ClientState(object syncRoot) : base(syncRoot) {}

    /// <summary>Resolves a host name or dotted address, preferring IPv4.</summary>
    internal static IPAddress Resolve(string host) {
      IPAddress address;
      if (IPAddress.TryParse(host, out address)) return address;
      IPAddress[] list;
      try {
        list = Dns.GetHostAddresses(host);
      } catch (System.Exception e) {
        throw new EngineException(e, 11001, "Host not found: " + host + ".");
      }
      foreach (IPAddress a in list)
        if (a.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork) return a;
      if (list.Length == 0) throw new EngineException(11001, "Host not found: " + host + ".");
      return list[0];
    }
  }
}
