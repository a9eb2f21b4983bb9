namespace Xmpp {
  /// <summary>
  /// Line-protocol TCP client: incoming lines queue up as replies that r() reads into it, and
  /// P sends a command and reads its first reply line.
  /// </summary>
  internal class IReplyProvider : ISyncRootSetter {
    // The last reply line read by r().
    protected internal string it = "";
    // The request of the current action (e.g. the queried domain).
    protected internal string hb = "";
    // Transfer progress by direction (0 sent, 1 received).
    protected internal TransferProgress[] je = { new TransferProgress(), new TransferProgress() };
    // The local file of a transfer.
    protected internal string localFile = "";
    // Whether streams the caller gave are closed too after a transfer (CloseStreamAfterTransfer).
    protected internal bool hx = true;
    // Whether the connection runs over SSL/TLS; this client has none, so it stays false.
    protected internal bool ih = false;

    public IReplyProvider(object owner, object syncRoot) : base(owner, syncRoot) {}

    protected internal override string GetConfigValue(ClientOptions option) {
      if (!option.Q("CloseStreamAfterTransfer")) return base.GetConfigValue(option);
      if (option.R()) return "" + hx;
      hx = option.p();
      return "";
    }

    // NTLM and Kerberos tokens (S, E) and the Kerberos service name (V) come from the Windows
    // security packages, which this platform does not have.
    protected internal string V() { return ""; }
    protected internal string S(string package, string user, string password, string target, string challenge) {
      throw new EngineException(607, package + " authentication is not available on this platform.");
    }
    protected internal string E(string challenge, string user) { return S("Kerberos", user, "", "", challenge); }

    public override void OnData(byte[] data, bool endOfLine) {
      Lines.Enqueue(data);
    }

    public virtual void OnTrace(int direction, string text) {}
    public virtual void OnStartTransfer(int direction) {}
    public virtual void OnEndTransfer(int direction) {}
    public virtual void OnTransfer(int direction, long bytesTransferred, byte[] text) {}

    /// <summary>Reads the next reply line into it.</summary>
    public void r() { it = Decode(ReadLine()); }

    /// <summary>Sends command followed by eol (nothing when command is null), then reads a reply line.</summary>
    public void P(string command, string eol) {
      if (command != null) w(command + eol);
      r();
    }

    public string GetLastReply() { return it; }
    public string getLocalFile() { return localFile; }

    /// <summary>Begins an action: clears the queued replies and restarts the timeout clock.</summary>
    public void p() {
      lock (fc) Lines.Clear();
      Z();
    }

    /// <summary>Ends an action: wakes every thread waiting on the sync root.</summary>
    public void Q() { HostInfo.p(fc); }

    public virtual void Close() { a(false, false); }
  }
}
