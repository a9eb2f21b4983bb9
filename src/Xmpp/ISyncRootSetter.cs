using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Xmpp {
  /// <summary>
  /// The TCP client engine (Ipport) and the base of the line-protocol clients and of the server's
  /// per-connection object. A background thread reads the socket and fires the hooks under the
  /// sync root fc; with a positive timeout (q()) connect and disconnect block until done.
  /// </summary>
  internal class ISyncRootSetter : ITimeoutProvider {
    private ISocketEvents sink = null;
    private Socket socket = null;
    private Socket accepted = null;
    private int state = 0; // 0 disconnected, 1 connecting, 2 connected
    private bool interrupted = false;
    private EngineException connectError = null;
    private readonly object sendLock = new object();
    private string remoteHost = "";
    private int remotePort = 0;
    private byte[] eol = new byte[0];
    private bool singleLine = false;
    private int maxLineLength = 2048;
    private int bytesSent = 0;
    private FirewallSettings firewall = null;
    private Stream receiveStream = null;
    private bool lastWasCR = false;
    private MemoryStream pending = new MemoryStream();
    /// <summary>
    /// While positive, a ReadLine caller is waiting and complete lines go to Lines instead of
    /// OnData.
    /// </summary>
    private int capture = 0;
    // Complete lines received while a reader waits in GetLine or a reply is expected.
    protected internal Queue<byte[]> Lines = new Queue<byte[]>();

    public ISyncRootSetter(object owner, object syncRoot) : base(syncRoot) {
      SetEventSink(owner);
    }

    /// <summary>Wraps a socket the server has accepted; a(true, …) starts it.</summary>
    public ISyncRootSetter(object owner, Socket socket, object syncRoot) : base(syncRoot) {
      SetEventSink(owner);
      accepted = socket;
      IPEndPoint ep = (IPEndPoint) socket.RemoteEndPoint;
      remoteHost = ep.Address.ToString();
      remotePort = ep.Port;
    }

    public virtual void SetEventSink(object sink) {
      if (sink is ISocketEvents) this.sink = (ISocketEvents) sink;
    }

    #region hooks
    public virtual void OnConnected(int statusCode, string description) {
      if (sink != null) sink.FireConnected(statusCode, description);
    }
    public virtual void OnConnectionStatus(string connectionEvent, int statusCode, string description, string extra) {
      if (sink != null) sink.FireConnectionStatus(connectionEvent, statusCode, description);
    }
    public virtual void OnData(byte[] data, bool endOfLine) {
      if (sink != null) sink.FireDataIn(data, endOfLine);
    }
    public virtual void OnDisconnected(int statusCode, string description) {
      if (sink != null) sink.FireDisconnected(statusCode, description);
    }
    public virtual void OnReadyToSend() {
      if (sink != null) sink.FireReadyToSend();
    }
    public override void FireError(int errorCode, string description) {
      if (sink != null) sink.FireError(errorCode, description);
    }
    #endregion

    #region properties
    public string Nw() { return remoteHost; }
    public void ef(string value) { remoteHost = value == null ? "" : value; }
    public int Nr() { return remotePort; }
    public void eb(int value) { remotePort = value; }
    public bool NA() { return state == 2; }
    public void es(bool value) { a(value, q() > 0); }
    public byte[] GetEOL() { return eol; }
    /// <summary>
    /// An empty eol turns line splitting off unless single-line mode is on.
    /// </summary>
    public void eY(byte[] value) { lock (fc) { eol = value == null ? new byte[0] : value; } }
    public bool GetSingleLineMode() { return singleLine; }
    public void D(bool value) { lock (fc) { singleLine = value; } }
    public void er(int value) { maxLineLength = value; }
    public int GetBytesSent() { return bytesSent; }
    public FirewallSettings GetFirewall() { return firewall; }
    public void SetFirewall(FirewallSettings value) { firewall = value; }
    public void SetReceiveStream(MessageStream value) { receiveStream = value; }

    public override string GetLocalHost() {
      Socket s = socket;
      // The socket's own endpoint is reported only while connected; otherwise the base value is
      // used.
      if (s != null && state == 2) return ((IPEndPoint) s.LocalEndPoint).Address.ToString();
      return base.GetLocalHost();
    }
    public override int GetLocalPort() {
      Socket s = socket;
      if (s != null && state == 2) return ((IPEndPoint) s.LocalEndPoint).Port;
      return base.GetLocalPort();
    }
    #endregion

    #region connecting
    public void Connect(string host, int port) {
      ef(host);
      eb(port);
      a(true, q() > 0);
    }

    /// <summary>Connects (waiting for the result) unless already connected.</summary>
    public void w() { a(true, true); }

    public void Disconnect() { a(false, q() > 0); }

    /// <summary>
    /// Connects (connect true) or disconnects. With wait a connect returns only when it is done
    /// (bounded by the timeout when it is positive); otherwise it runs in the background.
    /// </summary>
    public void a(bool connect, bool wait) {
      if (connect) {
        lock (fc) {
          // A connect while connecting or connected returns at once, even with wait.
          if (state != 0) return;
          state = 1;
          interrupted = false;
          connectError = null;
          // Lines and partial data left from an earlier connection are dropped.
          Lines.Clear();
          pending.SetLength(0);
          Z();
        }
        if (accepted != null) {
          Socket s = accepted;
          // An accepted socket is used only once; a later connect dials the peer address taken
          // from it.
          accepted = null;
          Start(s);
        } else if (wait) {
          // With wait the connect runs on the calling thread, and Open throws its own error.
          Open();
        } else {
          // Errors are dropped here because Open already reported them through OnConnected and
          // FireError.
          ThreadPool.QueueUserWorkItem(delegate { try { Open(); } catch (EngineException) {} });
        }
        if (wait) {
          WaitFor(delegate { return state != 1 || interrupted; });
          if (connectError != null) throw connectError;
          CheckInterrupted();
        }
      } else {
        Socket s = socket;
        if (s == null) return;
        // Under fc, so the reader woken by the shutdown finds the socket closed and reports nothing.
        // With Linger off there is no shutdown: the close alone resets the connection.
        lock (fc) {
          if (GetLinger()) try { s.Shutdown(SocketShutdown.Both); } catch (Exception) {}
          Close(s, 0, "");
        }
      }
    }

    private void Open() {
      Socket s = null;
      try {
        if (remoteHost.Length == 0) throw new EngineException(1117, "RemoteHost is not set.");
        bool proxy = firewall != null && firewall.GetFirewallType() != 0;
        IPAddress address = ClientState.Resolve(proxy ? firewall.GetHost() : remoteHost);
        s = new Socket(address.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
        ApplyOptions(s);
        // Urgent data then arrives inline with the normal data.
        s.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.OutOfBandInline, true);
        IPEndPoint local = LocalEndPoint();
        if (local != null) s.Bind(local);
        if (firewall != null) firewall.SetConnected(true);
        IAsyncResult ar = s.BeginConnect(new IPEndPoint(address, proxy ? firewall.GetPort() : remotePort), null, null);
        int timeout = q();
        // The value is taken in seconds: 30 waits 30000 ms, and zero or less waits without limit.
        if (!ar.AsyncWaitHandle.WaitOne(timeout > 0 ? timeout * 1000 : Timeout.Infinite)) {
          s.Close();
          throw new EngineException(201, "Timeout.");
        }
        s.EndConnect(ar);
        // The TCP connect went to the proxy; the handshake asks it for the real host.
        if (proxy) Through(s, firewall, remoteHost, remotePort, timeout > 0 ? timeout * 1000 : 0);
      } catch (Exception e) {
        if (s != null) s.Close();
        if (firewall != null) firewall.SetConnected(false);
        EngineException ex = e as EngineException;
        if (ex == null) ex = Wrap(e);
        lock (fc) {
          // Hangup has already reset the state and left its 302 for the waiter, so nothing more is
          // reported.
          if (state != 1) return;
          state = 0;
          connectError = ex;
          // This wakes a caller waiting in a().
          Monitor.PulseAll(fc);
          OnConnected(ex.e(), ex.Message);
          FireError(ex.e(), ex.Message);
        }
        throw ex;
      }
      Start(s);
    }

    /// <summary>
    /// Asks the proxy of fw, to which s is connected, for a connection to host:port: HTTP CONNECT
    /// (type 1), SOCKS4 (2) or SOCKS5 (3); waits up to ms milliseconds (0: no limit) for each reply.
    /// A refusal throws error 280.
    /// </summary>
    internal static void Through(Socket s, FirewallSettings fw, string host, int port, int ms) {
      int type = fw.GetFirewallType(), old = s.ReceiveTimeout;
      // The port is sent high byte first: 8080 becomes {31, 144}.
      byte[] user = System.Text.Encoding.UTF8.GetBytes(fw.GetUser()), p = { (byte) (port >> 8), (byte) port }, r;
      s.ReceiveTimeout = ms;
      try {
        if (type == 1) {
          string auth = user.Length > 0 ? "Proxy-Authorization: Basic " + fw.GetAuthorization() + "\r\n" : "";
          Put(s, System.Text.Encoding.ASCII.GetBytes("CONNECT " + host + ":" + port + " HTTP/1.0\r\nHost: " + host + ":" + port + "\r\n" + auth + "\r\n"));
          string head = "";
          while (!head.EndsWith("\r\n\r\n")) head += (char) Get(s, 1)[0];
          head = head.Substring(0, head.IndexOf('\r'));
          string[] status = head.Split(' ');
          // Only a status line "HTTP/... 2xx" opens the tunnel.
          if (status.Length < 2 || !status[0].StartsWith("HTTP/") || !status[1].StartsWith("2")) throw new EngineException(280, "Firewall error: " + head);
        } else if (type == 2) {
          // SOCKS4 uses version 4 and command 1 (connect), then port, IPv4 address, user ID and a
          // closing NUL. The host is resolved here, and reply byte 1 must be 90.
          Put(s, new byte[] { 4, 1 }, p, ClientState.Resolve(host).GetAddressBytes(), user, new byte[1]);
          if ((r = Get(s, 8))[1] != 90) throw new EngineException(280, "Firewall error: SOCKS4 request refused (" + r[1] + ").");
        } else {
          // SOCKS5 offers method 0 (none) and, when a user is set, 2 (user and password).
          Put(s, user.Length > 0 ? new byte[] { 5, 2, 0, 2 } : new byte[] { 5, 1, 0 });
          byte method = Get(s, 2)[1];
          if (method == 2) {
            byte[] password = System.Text.Encoding.UTF8.GetBytes(fw.GetPassword());
            // Sub-negotiation version 1: user and password, each preceded by its length byte.
            Put(s, new byte[] { 1, (byte) user.Length }, user, new byte[] { (byte) password.Length }, password);
            if (Get(s, 2)[1] != 0) throw new EngineException(280, "Firewall error: SOCKS5 authentication failed.");
          } else if (method != 0) throw new EngineException(280, "Firewall error: no SOCKS5 authentication method accepted.");
          byte[] name = System.Text.Encoding.ASCII.GetBytes(host);
          // Address type 3 sends the host name for the proxy to resolve.
          Put(s, new byte[] { 5, 1, 0, 3, (byte) name.Length }, name, p);
          if ((r = Get(s, 5))[1] != 0) throw new EngineException(280, "Firewall error: SOCKS5 request refused (" + r[1] + ").");
          // The 5 bytes read already hold the first address byte, so this reads the rest of the
          // address plus the 2 port bytes: IPv4 3 + 2, IPv6 15 + 2, and a name r[4] + 2.
          Get(s, (r[3] == 1 ? 3 : r[3] == 4 ? 15 : r[4]) + 2);
        }
      } catch (SocketException e) {
        throw Wrap(e);
      }
      s.ReceiveTimeout = old;
    }

    private static void Put(Socket s, params byte[][] parts) {
      MemoryStream m = new MemoryStream();
      foreach (byte[] part in parts) m.Write(part, 0, part.Length);
      s.Send(m.ToArray());
    }

    private static byte[] Get(Socket s, int n) {
      byte[] b = new byte[n];
      for (int got = 0, k; got < n; got += k)
        if ((k = s.Receive(b, got, n - got, SocketFlags.None)) <= 0) throw new EngineException(280, "Firewall error: connection closed by the proxy.");
      return b;
    }

    private void Start(Socket s) {
      lock (fc) {
        // The connect was interrupted or abandoned meanwhile, so the socket is discarded.
        if (state != 1) { s.Close(); return; }
        socket = s;
        state = 2;
        Monitor.PulseAll(fc);
        OnConnectionStatus("RemoteHostConnected", 0, "OK", "");
        OnConnected(0, "OK");
        OnReadyToSend();
      }
      Thread t = new Thread(Read);
      t.IsBackground = true;
      if (SocketOptions.TimedConnections) t.Priority = ThreadPriority.AboveNormal;
      t.Start(s);
    }

    private void Read(object param) {
      Socket s = (Socket) param;
      byte[] buffer = new byte[GetInBufferSize() > 0 ? GetInBufferSize() : 16384];
      int code = 0;
      string description = "";
      try {
        while (true) {
          int n = s.Receive(buffer);
          if (n <= 0) break;
          byte[] data = new byte[n];
          Buffer.BlockCopy(buffer, 0, data, 0, n);
          lock (fc) {
            while (!acceptData && socket == s) Monitor.Wait(fc, 100);
            // Another path already closed this socket and reported it, so Close is skipped.
            if (socket != s) return;
            Deliver(data);
            Monitor.PulseAll(fc);
          }
        }
      } catch (SocketException e) {
        code = (int) e.SocketErrorCode;
        description = e.Message;
      } catch (ObjectDisposedException) {
      } catch (EngineException e) {
        code = e.e();
        description = e.Message;
      }
      // An orderly close by the peer reports code 0 and "OK".
      Close(s, code, description);
    }

    private void Close(Socket s, int code, string description) {
      lock (fc) {
        // Only the first close of a socket acts, whether from Disconnect, Hangup or the reader.
        if (socket != s) return;
        socket = null;
        state = 0;
        try { s.Close(); } catch (Exception) {}
        if (firewall != null) firewall.SetConnected(false);
        if (pending.Length > 0) {
          byte[] rest = pending.ToArray();
          pending.SetLength(0);
          // A line cut short by the close goes to a waiting reader, or is delivered with endOfLine
          // false.
          if (capture > 0) Lines.Enqueue(rest); else DeliverLine(rest, false);
        }
        Monitor.PulseAll(fc);
        OnConnectionStatus("RemoteHostDisconnected", code, description, "");
        OnDisconnected(code, description.Length == 0 ? "OK" : description);
      }
    }

    /// <summary>Interrupt: stops the current operation and drops the connection at once.</summary>
    internal override void Hangup() {
      Socket s;
      lock (fc) {
        // This also sets the error for a caller waiting in a() on a connect.
        interrupted = true;
        s = socket;
        if (state == 1) {
          state = 0;
          connectError = new EngineException(302, "Interrupted.");
        }
        Monitor.PulseAll(fc);
        if (s != null) Close(s, 302, "Interrupted.");
      }
    }

    private void CheckInterrupted() {
      if (interrupted) {
        // The flag is cleared, so one interrupt throws only once.
        interrupted = false;
        throw new EngineException(302, "Interrupted.");
      }
    }

    internal static EngineException Wrap(Exception e) {
      SocketException se = e as SocketException;
      if (se != null) return new EngineException(e, (int) se.SocketErrorCode, se.Message);
      return new EngineException(e, -1, e.Message);
    }
    #endregion

    #region receiving
    private void Deliver(byte[] data) {
      // The receive stream takes the raw data unless a reader is waiting for a line.
      if (receiveStream != null && capture == 0) {
        receiveStream.Write(data, 0, data.Length);
        return;
      }
      // With no eol and no single-line mode, data is passed on in the chunks it arrived in.
      if (capture == 0 && !singleLine && eol.Length == 0) {
        OnData(data, false);
        return;
      }
      foreach (byte b in data) {
        if (capture > 0 || singleLine) {
          // CR LF ends one line, not two, and a bare CR or LF also ends one: "a\r\nb\n" gives "a"
          // and "b".
          if (b == 10 && lastWasCR) { lastWasCR = false; continue; }
          lastWasCR = b == 13;
          if (b == 10 || b == 13) {
            byte[] line = pending.ToArray();
            pending.SetLength(0);
            if (capture > 0) Lines.Enqueue(line); else DeliverLine(line, true);
            continue;
          }
          pending.WriteByte(b);
        } else {
          pending.WriteByte(b);
          // eol may be several bytes; the line is delivered without it.
          if (EndsWithEol()) {
            byte[] line = new byte[pending.Length - eol.Length];
            Array.Copy(pending.GetBuffer(), line, line.Length);
            pending.SetLength(0);
            DeliverLine(line, true);
            continue;
          }
        }
        // With 2048, a 5000-byte line goes out as 2048 and 2048, then the rest when eol arrives;
        // lines queued for a reader are never split.
        if (capture == 0 && maxLineLength > 0 && pending.Length >= maxLineLength) {
          byte[] part = pending.ToArray();
          pending.SetLength(0);
          DeliverLine(part, false);
        }
      }
    }

    private bool EndsWithEol() {
      long n = pending.Length;
      if (n < eol.Length) return false;
      byte[] buf = pending.GetBuffer();
      for (int i = 0; i < eol.Length; i++)
        if (buf[n - eol.Length + i] != eol[i]) return false;
      return true;
    }

    private void DeliverLine(byte[] line, bool endOfLine) {
      if (receiveStream != null) receiveStream.Write(line, 0, line.Length);
      else OnData(line, endOfLine);
    }

    /// <summary>Waits up to ms milliseconds for activity on the connection.</summary>
    public void F(int ms) {
      lock (fc) Monitor.Wait(fc, ms);
    }

    /// <summary>Waits for the next incoming line (without its terminator) and returns it.</summary>
    public string GetLine() {
      return Decode(ReadLine());
    }

    protected internal byte[] ReadLine() {
      lock (fc) {
        // This is raised under fc, so the reader thread, which delivers under fc, queues lines for
        // this call.
        capture++;
        try {
          Z();
          WaitFor(delegate { return Lines.Count > 0 || state != 2 || interrupted; });
          CheckInterrupted();
          // A connection that closed with nothing queued ends the read with 32000.
          if (Lines.Count == 0) throw new EngineException(32000, "Connection closed.");
          return Lines.Dequeue();
        } finally {
          capture--;
        }
      }
    }
    #endregion

    #region sending
    /// <summary>Sends data at once (the DataToSend property and the Send method).</summary>
    public void eD(byte[] data) {
      if (data == null) return;
      w(data, 0, data.Length);
    }

    public void w(byte[] data, int offset, int length, SocketFlags flags = SocketFlags.None) {
      Socket s = socket;
      if (s == null || state != 2) throw new EngineException(1117, "Action impossible while not connected.");
      // sendLock keeps concurrent sends from mixing their bytes without holding fc, so the reader
      // is not blocked by a slow send.
      lock (sendLock) {
        bytesSent = 0;
        try {
          while (bytesSent < length) bytesSent += s.Send(data, offset + bytesSent, length - bytesSent, flags);
        } catch (Exception e) {
          throw Wrap(e);
        }
      }
    }

    public void w(string text) { eD(Encode(text)); }

    public void SendLine(string text) { eD(Encode(text + "\r\n")); }

    public void SendFile(string fileName) {
      using (FileStream f = File.OpenRead(fileName)) SendStream(f);
    }

    public void SetSendStream(MessageStream value) {
      if (value != null) SendStream(value);
    }

    private void SendStream(Stream input) {
      byte[] buffer = new byte[16384];
      int n;
      while ((n = input.Read(buffer, 0, buffer.Length)) > 0) w(buffer, 0, n);
    }

    protected internal byte[] Encode(string text) {
      return TextDecoder.Encode(text, GetCharset());
    }

    protected internal string Decode(byte[] data) {
      return TextDecoder.Decode(data, GetCharset());
    }
    #endregion

    public override void Dispose(bool disposing) {
      if (disposing) {
        // Errors from closing are ignored during dispose.
        try { a(false, false); } catch (EngineException) {}
      }
      base.Dispose(disposing);
    }
  }
}
