using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Xmpp {
  /// <summary>
  /// TCP listener of the server engine (Ipdaemon): a background thread accepts sockets on
  /// LocalHost:LocalPort and hands each to AcceptSocket, which keeps it or refuses it.
  /// </summary>
  internal class ServerBase : ClientState {
    private Socket listener = null;
    // True once disposed.
    protected internal bool H = false;
    protected internal bool E = false;
    protected internal bool a = false;

    public ServerBase(object owner, object syncRoot) : base(syncRoot) {}

    protected internal virtual bool HasCapacity() { return true; }

    /// <summary>Takes an accepted socket; returns false to refuse (close) it.</summary>
    protected internal virtual bool AcceptSocket(Socket s) { return true; }

    public bool GetListening() { return listener != null; }

    public void SetListening(bool value) {
      // All listener changes happen under fc. PulseAll wakes an accept thread waiting for capacity
      // so it sees the cleared listener and exits.
      lock (fc) {
        if (value == (listener != null)) return;
        if (!value) {
          Socket old = listener;
          listener = null;
          old.Close();
          Monitor.PulseAll(fc);
          return;
        }
        IPEndPoint local = LocalEndPoint();
        // With no local endpoint it listens on every address and port 0, leaving the port to the
        // system; GetLocalPort reads the actual one.
        if (local == null) local = new IPEndPoint(IPAddress.Any, 0);
        Socket s = new Socket(local.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
        try {
          s.Bind(local);
          s.Listen(GetConnectionBacklog());
        } catch (Exception e) {
          // Closed on bind or listen failure so listener stays null.
          s.Close();
          throw ISyncRootSetter.Wrap(e);
        }
        listener = s;
        // Each thread serves only the socket it was given and exits once listener no longer refers
        // to it, so an old thread never serves a newer listener.
        Thread t = new Thread(Accept);
        t.IsBackground = true;
        t.Start(s);
      }
    }

    private void Accept(object param) {
      Socket l = (Socket) param;
      while (true) {
        lock (fc) {
          while (listener == l && !HasCapacity()) Monitor.Wait(fc, 100);
          if (listener != l) return;
        }
        Socket s;
        try {
          // Accept runs outside the lock so SetListening(false) can close the socket. The Accept
          // failure that follows ends the thread without an error event.
          s = l.Accept();
        } catch (Exception e) {
          lock (fc) {
            if (listener != l) return;
            // Any other accept failure clears listener, so GetListening turns false, and is
            // reported through FireError.
            listener = null;
          }
          EngineException ex = ISyncRootSetter.Wrap(e);
          FireError(ex.e(), ex.Message);
          return;
        }
        lock (fc) {
          ApplyOptions(s);
          if (!AcceptSocket(s)) s.Close();
        }
      }
    }

    public override int GetLocalPort() {
      // Read once, since another thread may clear listener meanwhile.
      Socket l = listener;
      if (l != null) return ((IPEndPoint) l.LocalEndPoint).Port;
      return base.GetLocalPort();
    }

    public override void Dispose(bool value) {
      if (value) {
        try { SetListening(false); } catch (EngineException) {}
        H = true;
      }
      base.Dispose(value);
    }
  }
}
