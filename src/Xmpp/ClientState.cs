using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Xmpp {
  /// <summary>
  /// Common base of the socket engines (TCP client, TCP server, UDP and raw sockets).
  /// </summary>
  internal class ClientState : SocketOptions {
    public ClientState(object syncRoot) : base(syncRoot) {}

    /// <summary>While false, received data waits (under fc) instead of being handed on.</summary>
    internal bool acceptData = true;

    public bool GetAcceptData() { return acceptData; }

    public void SetAcceptData(bool value) {
      lock (fc) { acceptData = value; Monitor.PulseAll(fc); }
    }

    /// <summary>
    /// Reads datagrams from s until it is no longer the engine's socket (current() differs), and
    /// hands each one to handle under fc once AcceptData allows.
    /// </summary>
    internal void ReceiveDatagrams(Socket s, Func<Socket> current, Action<byte[], string, int> handle) {
      byte[] buffer = new byte[65536];
      while (true) {
        EndPoint from = new IPEndPoint(s.AddressFamily == AddressFamily.InterNetworkV6 ? IPAddress.IPv6Any : IPAddress.Any, 0);
        int n;
        try {
          n = s.ReceiveFrom(buffer, ref from);
        } catch (SocketException e) {
          if (current() != s) return;
          // An ICMP "port unreachable" for an earlier datagram; the socket stays usable.
          if (e.SocketErrorCode == SocketError.ConnectionReset) continue;
          lock (fc) { if (current() == s) FireError((int) e.SocketErrorCode, e.Message); }
          return;
        } catch (ObjectDisposedException) {
          return;
        }
        byte[] data = new byte[n];
        Buffer.BlockCopy(buffer, 0, data, 0, n);
        IPEndPoint source = (IPEndPoint) from;
        lock (fc) {
          while (!acceptData && current() == s) Monitor.Wait(fc, 100);
          if (current() != s) return;
          try {
            handle(data, source.Address.ToString(), source.Port);
          } catch (EngineException e) {
            J(e);
          }
          Monitor.PulseAll(fc);
        }
      }
    }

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
