using System;
using System.Net;
using System.Net.Sockets;

namespace Xmpp {
  /// <summary>
  /// Raw socket that sends whole messages to RemoteHost and hands each received packet to
  /// ReceivePacket: the base of the ICMP engines. Active opens (CreateIcmpHandle) or closes it.
  /// </summary>
  internal class ComponentActivity : SocketBase {
    private int maxMessageSize = 65536;

    /// <summary>Milliseconds per unit of the timeout q().</summary>
    internal int fh = 1000;

    public ComponentActivity(object syncRoot) : base(syncRoot) {}

    /// <summary>The RemoteHost address, or null when none is set.</summary>
    internal IPAddress wh { get { return GetRemoteHost().Length == 0 ? null : ClientState.Resolve(GetRemoteHost()); } }

    /// <summary>The LocalHost address (any address when unset).</summary>
    internal IPAddress wc {
      get { IPEndPoint e = LocalEndPoint(); return e != null ? e.Address : vo ? IPAddress.IPv6Any : IPAddress.Any; }
    }

    /// <summary>True when no timeout applies to an action (q() is 0).</summary>
    internal bool fd { get { return q() == 0; } }

    /// <summary>Largest message (with its IP header) sent or taken.</summary>
    internal int S() { return maxMessageSize; }
    internal void x(int value) { maxMessageSize = value; }

    public bool IsActive() { return b(); }

    public void SetActive(bool value) {
      lock (fc) {
        if (value) CreateIcmpHandle(); else CloseIcmpHandle();
      }
    }

    protected virtual void ResolveRemoteEndPoint() { oH(); }
    protected virtual void CreateIcmpHandle() { C(true); }
    protected virtual void CloseIcmpHandle() { C(false); }
    /// <summary>Applies the engine's options to a newly opened socket.</summary>
    protected virtual void ApplyOptions() {}
    protected override void OnSocketOpen() { ApplyOptions(); }

    internal virtual void SendPacket(byte[] buffer, int offset, int length) {
      ResolveRemoteEndPoint();
      try {
        wb.SendTo(buffer, offset, length, SocketFlags.None, wi);
      } catch (SocketException e) {
        throw ISyncRootSetter.Wrap(e);
      }
    }

    public override void OnDataIn(byte[] receiveBuffer, string sourceAddress, int sourcePort) {
      ReceivePacket(receiveBuffer, sourceAddress, receiveBuffer.Length);
    }

    /// <summary>Takes a packet (for IPv4 with its IP header) received from remoteAddress.</summary>
    public virtual void ReceivePacket(byte[] packet, String remoteAddress, int length) {}
  }
}
