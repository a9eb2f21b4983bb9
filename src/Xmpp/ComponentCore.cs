using System;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace Xmpp {
  /// <summary>
  /// Rcp engine: copies one file from (Gs, remote "rcp -f") or to (GL, remote "rcp -t") the remote
  /// host, running rcp there over rexec (protocol 0, port 512, User and Password) or rsh (protocol
  /// 1, port 514, from a local port below 1024, trusted through the remote user's .rhosts).
  /// </summary>
  internal class ComponentCore : IReplyProvider {
    private IProgressEvents events;
    private string fileMode = "0600", password = "", remoteFile = "", user = "";
    private int protocol = 0;
    private bool busy = false, stop = false;
    // The received chunk being read and the read position in it.
    private byte[] chunk = new byte[0];
    private int chunkPos = 0;

    public ComponentCore(object owner, object syncRoot) : base(owner, syncRoot) {
      events = owner as IProgressEvents;
    }

    public override void OnConnected(int statusCode, string description) { if (events != null) events.FireConnected(statusCode, description); }
    public override void OnConnectionStatus(string connectionEvent, int statusCode, string description, string extra) {
      if (events != null) events.FireConnectionStatus(connectionEvent, statusCode, description);
    }
    public override void OnDisconnected(int statusCode, string description) { if (events != null) events.FireDisconnected(statusCode, description); }
    public override void FireError(int errorCode, string description) { if (events != null) events.FireError(errorCode, description); }

    public string Gi() { return fileMode; }
    public void h(string value) { fileMode = BufferUtil.NotNull(value); }
    public new string C() { return localFile; }
    public string Ga() { return password; }
    public void k(string value) { password = BufferUtil.NotNull(value); }
    public int Gt() { return protocol; }
    public void g(int value) { protocol = value; }
    public string GP() { return remoteFile; }
    public new void w(string value) { remoteFile = BufferUtil.NotNull(value); }
    public string GH() { return user; }
    public new void x(string value) { user = BufferUtil.NotNull(value); }
    public bool Gj() { return !busy; }
    public void e(object value) { SetSyncRoot(value); }
    public string d() { return GetLocalHost(); }
    public void Z(string value) { SetLocalHost(value); }
    public int c() { return GetLocalPort(); }
    public void ou(int value) { SetLocalPort(value); }

    /// <summary>GetFile: copies RemoteFile into LocalFile.</summary>
    public void Gs() { Run(false); }

    /// <summary>PutFile: copies LocalFile to RemoteFile with FileMode.</summary>
    public void GL() { Run(true); }

    internal override void Hangup() {
      stop = true;
      base.Hangup();
    }

    private void Run(bool put) {
      lock (fc) {
        if (busy) throw new EngineException(531, "Busy performing current action.");
        busy = true;
        stop = false;
      }
      int port = Nr(), local = GetLocalPort();
      Stream f = null;
      try {
        if (put) f = File.OpenRead(localFile);
        if (port == 0) eb(protocol == 0 ? 512 : 514);
        if (protocol != 0 && local == 0) SetLocalPort(PrivilegedPort());
        a(true, true);
        string cmd = "rcp " + (put ? "-t " : "-f ") + remoteFile + "\0";
        // No separate error stream ("0"); then the user and password (rexec) or the local and
        // remote user names (rsh), then the command.
        Send(protocol == 0 ? "0\0" + user + "\0" + password + "\0" + cmd : "0\0" + Environment.UserName + "\0" + user + "\0" + cmd);
        Ack();
        if (put) Put(f); else Get();
      } catch (Exception ex) when (!(ex is EngineException)) {
        throw Wrap(ex);
      } finally {
        if (f != null) f.Close();
        try { a(false, true); } catch (EngineException) {}
        eb(port);
        SetLocalPort(local);
        chunk = new byte[0];
        chunkPos = 0;
        lock (fc) busy = false;
      }
    }

    private void Put(Stream f) {
      Ack();
      long size = f.Length, done = 0;
      Send("C" + fileMode + " " + size + " " + Path.GetFileName(localFile) + "\n");
      Ack();
      byte[] b = new byte[16384];
      int n;
      while ((n = f.Read(b, 0, b.Length)) > 0) {
        w(b, 0, n);
        Progress(done += n, size);
      }
      if (size == 0) Progress(0, 0);
      Send("\0");
      Ack();
    }

    private void Get() {
      Send("\0");
      int c;
      string line;
      // Times ("T...") come only when asked for; a file starts with "Cmode size name".
      while ((c = Byte()) == 'T') {
        Line();
        Send("\0");
      }
      line = Line();
      if (c != 'C') throw Fail(c == 1 ? 1 : 2, c <= 2 ? line : "Unexpected reply: " + (char) c + line);
      long size = long.Parse(line.Split(' ')[1]), done = 0;
      Send("\0");
      using (Stream f = File.Create(localFile)) {
        byte[] b = new byte[16384];
        while (done < size) {
          int n = Recv(b, (int) Math.Min(b.Length, size - done));
          f.Write(b, 0, n);
          Progress(done += n, size);
        }
        if (size == 0) Progress(0, 0);
      }
      Ack();
      Send("\0");
    }

    private void Progress(long done, long size) {
      if (events != null) events.FireProgress(size == 0 ? 100 : (int) (done * 100 / size));
      A();
    }

    private void Send(string text) { eD(Encode(text)); }

    /// <summary>Reads an answer: 0 is OK; 1 (error) or 2 (fatal) comes with a message line.</summary>
    private void Ack() {
      int c = Byte();
      if (c != 0) throw Fail(c, Line());
    }

    /// <summary>Reports an error of the remote side through OnError and returns it to throw.</summary>
    private EngineException Fail(int code, string description) {
      FireError(code, description);
      return new EngineException(code, description);
    }

    private int Byte() {
      byte[] b = new byte[1];
      Recv(b, 1);
      return b[0];
    }

    private string Line() {
      MemoryStream m = new MemoryStream();
      int c;
      while ((c = Byte()) != '\n') m.WriteByte((byte) c);
      return Decode(m.ToArray());
    }

    /// <summary>Waits for received data and copies up to max bytes of it into b.</summary>
    private int Recv(byte[] b, int max) {
      lock (fc) {
        if (chunkPos == chunk.Length) {
          Z();
          WaitFor(delegate { return Lines.Count > 0 || !NA() || stop; });
          if (stop) throw new EngineException(302, "Interrupted.");
          if (Lines.Count == 0) throw Fail(32000, "Connection closed by the remote host.");
          chunk = Lines.Dequeue();
          chunkPos = 0;
        }
        int n = Math.Min(max, chunk.Length - chunkPos);
        Buffer.BlockCopy(chunk, chunkPos, b, 0, n);
        chunkPos += n;
        return n;
      }
    }

    /// <summary>A free local port from 1023 down to 512, as rshd takes only these.</summary>
    private static int PrivilegedPort() {
      for (int p = 1023; p >= 512; p--) {
        Socket s = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        try {
          s.Bind(new IPEndPoint(IPAddress.Any, p));
          return p;
        } catch (SocketException) {
        } finally {
          s.Close();
        }
      }
      throw new EngineException(10048, "No free local port below 1024.");
    }
  }
}
