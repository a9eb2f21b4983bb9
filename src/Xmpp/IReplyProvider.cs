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

    public IReplyProvider(object owner, object syncRoot) : base(owner, syncRoot) {}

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
