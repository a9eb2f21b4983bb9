using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Xmpp {
  /// <summary>
  /// Datagram or raw socket of the multicast (Mcast) and packet-monitor (Ipmonitor) engines. While
  /// active a background thread reads the socket and hands each packet to OnDataIn under fc.
  /// </summary>
  internal class SocketBase : ClientState {
    private string remoteHost = "";
    private int remotePort = 0;
    private int receiveBufferSize = 0;

    /// <summary>The open socket, or null while inactive.</summary>
    internal Socket wb = null;
    /// <summary>Destination end point (RemoteHost:RemotePort), set by oH().</summary>
    internal EndPoint wi = null;
    /// <summary>The time-to-live in use.</summary>
    internal int vp = 0;
    /// <summary>QoS traffic type (vw) and DSCP value (vx); both 0 leaves QoS off.</summary>
    internal int vw = 0, vx = 0;
    /// <summary>QoS handle and flow id of the socket.</summary>
    internal IntPtr vy = IntPtr.Zero;
    internal int G = 0;

    public SocketBase(object syncRoot) : base(syncRoot) {}

    #region hooks
    protected virtual SocketType GetSocketType() { return SocketType.Dgram; }
    protected virtual ProtocolType GetProtocolType() { return ProtocolType.Udp; }
    protected virtual bool UsesRawSocket() { return false; }
    /// <summary>Runs when a new socket is open and bound.</summary>
    protected virtual void OnSocketOpen() {}
    /// <summary>Runs when the socket is reading (after OnSocketOpen).</summary>
    protected virtual void OnStarted() {}
    /// <summary>Runs before the socket closes.</summary>
    protected virtual void OnStopping() {}
    /// <summary>Takes a packet received from sourceAddress:sourcePort.</summary>
    public virtual void OnDataIn(byte[] receiveBuffer, string sourceAddress, int sourcePort) {}
    #endregion

    #region properties
    /// <summary>True when the socket is (or would be) IPv6, after its LocalHost.</summary>
    internal bool vo {
      get {
        Socket s = wb;
        if (s != null) return s.AddressFamily == AddressFamily.InterNetworkV6;
        IPAddress a;
        return IPAddress.TryParse(GetLocalHost(), out a) && a.AddressFamily == AddressFamily.InterNetworkV6;
      }
    }

    public bool b() { return wb != null; }

    /// <summary>Opens (binding LocalHost:LocalPort) or closes the socket.</summary>
    public void C(bool value) {
      lock (fc) {
        if (value == (wb != null)) return;
        if (!value) {
          OnStopping();
          Socket old = wb;
          wb = null;
          old.Close();
          Monitor.PulseAll(fc);
          return;
        }
        IPEndPoint local = LocalEndPoint();
        if (local == null) local = new IPEndPoint(IPAddress.Any, 0);
        Socket s = new Socket(local.AddressFamily, GetSocketType(), GetProtocolType());
        try {
          if (!UsesRawSocket()) s.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
          s.Bind(local);
          wb = s;
          OnSocketOpen();
          if (vp > 0) SetTimeToLive(vp);
        } catch (Exception e) {
          wb = null;
          s.Close();
          throw e as EngineException ?? ISyncRootSetter.Wrap(e);
        }
        Thread t = new Thread(Receive);
        t.IsBackground = true;
        t.Start(s);
        OnStarted();
      }
    }


    public string GetRemoteHost() { return remoteHost; }
    public void SetRemoteHost(string value) { remoteHost = value == null ? "" : value; }
    public int GetRemotePort() { return remotePort; }
    public void SetRemotePort(int value) { remotePort = value; }

    public override int GetLocalPort() {
      Socket s = wb;
      if (s != null) return ((IPEndPoint) s.LocalEndPoint).Port;
      return base.GetLocalPort();
    }

    internal virtual int GetTimeToLive() { return vp; }

    internal virtual void SetTimeToLive(int value) {
      vp = value;
      Socket s = wb;
      if (s != null && value > 0) s.Ttl = (short) value;
    }

    /// <summary>Receive buffer size of the socket (0 keeps the system default).</summary>
    internal int eY() { return receiveBufferSize; }

    internal void ei(int value) {
      receiveBufferSize = value;
      Socket s = wb;
      if (s != null && value > 0) s.ReceiveBufferSize = value;
    }
    #endregion

    #region sending
    /// <summary>Resolves RemoteHost:RemotePort into wi.</summary>
    internal void oH() {
      if (remoteHost.Length == 0) throw new EngineException(102, "The RemoteHost address is invalid.");
      wi = new IPEndPoint(ClientState.Resolve(remoteHost), remotePort);
    }

    /// <summary>Sends data as one datagram (the DataToSend property).</summary>
    public void SetDataToSend(byte[] data) {
      if (data != null) Send(data);
    }

    public void Send(byte[] data) {
      Socket s = wb;
      if (s == null) throw new EngineException(109, "Control must be Active for this operation.");
      oH();
      try {
        s.SendTo(data, 0, data.Length, SocketFlags.None, wi);
      } catch (SocketException e) {
        throw ISyncRootSetter.Wrap(e);
      }
    }
    #endregion

    private void Receive(object param) {
      Socket s = (Socket) param;
      ReceiveDatagrams(s, () => wb, OnDataIn);
    }

    public override void Dispose(bool disposing) {
      if (disposing) {
        try { C(false); } catch (Exception) {}
      }
      base.Dispose(disposing);
    }
  }
}
