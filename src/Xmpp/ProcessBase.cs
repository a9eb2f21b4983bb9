namespace Xmpp {
  // Base of EventForwarder. The Rexec/Rshell engine that runs the remote process and calls these
  // hooks is not part of this code.
  internal class ProcessBase : ClientState {
    private int flags;
    private string text = "", title = "";
    public ProcessBase(object context) : base(context) {}
    public virtual void RaiseConnected(int code, string description) {}
    public virtual void RaiseConnectionStatus(string connectionEvent, int code, string description, string extra) {}
    public virtual void RaiseDisconnected(int code, string description) {}
    public virtual void RaiseStdout(byte[] text, bool eol) {}
    public virtual void RaiseStderr(byte[] text, bool eol) {}
    public virtual void FireError(int code, string description) {}
    internal void SetFlags(int value) { flags = value; }
    internal string ReadText() { return text; }
    internal void WriteText(string value) { text = value; }
    internal string ReadTitle() { return title; }
    internal void WriteTitle(string value) { title = value; }
  }
}
