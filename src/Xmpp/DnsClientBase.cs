using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Xmpp {
  /// <summary>
  /// The UDP engine (Udpport) and the base of the UDP clients. While active a background thread
  /// reads the socket and hands each datagram to ParseResponse under the sync root fc.
  /// </summary>
  internal class DnsClientBase : ITimeoutProvider {
    private IStreamEvents events = null;
    private Socket socket = null;
    private string remoteHost = "";
    private int remotePort = 0;
    private int timeToLive = 0;
    private bool dontRoute = false;
    private bool reuseAddress = false;

    /// <summary>Milliseconds per second of the timeout (q()).</summary>
    internal const int fh = 1000;

    public DnsClientBase(object owner, object syncRoot) : base(syncRoot) {
      if (owner is IStreamEvents) events = (IStreamEvents) owner;
    }

    #region hooks
    /// <summary>Takes a datagram received from remoteHost:remotePort.</summary>
    public virtual void ParseResponse(byte[] response, string remoteHost, int remotePort) {
      if (events != null) events.FireDataIn(response, remoteHost, remotePort);
    }

    public override void FireError(int errorCode, string errorDescription) {
      if (events != null) events.FireError(errorCode, errorDescription);
    }

    /// <summary>Stops the current request: closes the socket and ends any waiting call (302).</summary>
    internal override void Hangup() {
      C(false);
      base.Hangup();
    }
    #endregion

    #region properties
    public bool b() { return socket != null; }

    /// <summary>Opens (binding LocalHost:LocalPort) or closes the socket.</summary>
    public void C(bool value) {
      lock (fc) {
        if (value == (socket != null)) return;
        if (!value) {
          Socket old = socket;
          socket = null;
          old.Close();
          Monitor.PulseAll(fc);
          return;
        }
        IPEndPoint local = LocalEndPoint();
        if (local == null) local = new IPEndPoint(IPAddress.Any, 0);
        Socket s = new Socket(local.AddressFamily, SocketType.Dgram, ProtocolType.Udp);
        try {
          s.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, true);
          if (reuseAddress) s.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
          if (dontRoute) s.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.DontRoute, true);
          if (timeToLive > 0) s.Ttl = (short) timeToLive;
          s.Bind(local);
        } catch (Exception e) {
          s.Close();
          throw ISyncRootSetter.Wrap(e);
        }
        socket = s;
        U();
        Thread t = new Thread(Receive);
        t.IsBackground = true;
        t.Start(s);
      }
      if (events != null) events.FireReadyToSend();
    }


    public string eW() { return remoteHost; }
    public void eb(string value) { remoteHost = value == null ? "" : value; }
    public int eo() { return remotePort; }
    public void eC(int value) { remotePort = value; }

    public override int GetLocalPort() {
      Socket s = socket;
      if (s != null) return ((IPEndPoint) s.LocalEndPoint).Port;
      return base.GetLocalPort();
    }

    public int GetTimeToLive() { return timeToLive; }

    public void SetTimeToLive(int value) {
      timeToLive = value;
      Socket s = socket;
      if (s != null && value > 0) s.Ttl = (short) value;
    }

    /// <summary>Lets the socket share its local port with other sockets (from the next open).</summary>
    public void h(bool value) { reuseAddress = value; }

    public bool GetDontRoute() { return dontRoute; }

    public void SetDontRoute(bool value) {
      dontRoute = value;
      Socket s = socket;
      if (s != null) s.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.DontRoute, value);
    }
    #endregion

    #region sending
    /// <summary>Sends data as one datagram (the DataToSend property).</summary>
    public void SetDataToSend(byte[] data) {
      if (data != null) O(data);
    }

    public void O(byte[] data) { L(data, 0, data.Length); }

    /// <summary>Sends length bytes of data from offset to RemoteHost:RemotePort.</summary>
    public void L(byte[] data, int offset, int length) {
      Socket s = socket;
      if (s == null) throw new EngineException(109, "Control must be Active for this operation.");
      if (remoteHost.Length == 0) throw new EngineException(102, "The RemoteHost address is invalid.");
      try {
        s.SendTo(data, offset, length, SocketFlags.None, new IPEndPoint(ClientState.Resolve(remoteHost), remotePort));
      } catch (SocketException e) {
        throw ISyncRootSetter.Wrap(e);
      }
    }
    #endregion

    #region receiving
    private void Receive(object param) {
      Socket s = (Socket) param;
      ReceiveDatagrams(s, () => socket, ParseResponse);
    }

    /// <summary>Waits under fc for at most ms milliseconds, or until a datagram is handled.</summary>
    internal virtual void WaitForResponse(int ms) {
      lock (fc) Monitor.Wait(fc, ms > 0 ? ms : 0);
    }
    #endregion

    public override void Dispose(bool disposing) {
      if (disposing) {
        try { C(false); } catch (Exception) {}
      }
      base.Dispose(disposing);
    }
  }
}
