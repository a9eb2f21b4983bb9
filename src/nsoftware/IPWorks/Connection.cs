namespace nsoftware.IPWorks {
  /// <summary>One client connected to an Ipdaemon.</summary>
  public class Connection {
    private global::Xmpp.ClientConnection conn;

    internal Connection(global::Xmpp.ClientConnection conn) {
      this.conn = conn;
    }

    /// <summary>The identifier of this connection, as passed to the Ipdaemon methods.</summary>
    public string ConnectionId {
      get { return conn.GetKey(); }
    }
  }
}
