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
    // The stream the caller gave for a transfer (null none), and the file whose content is sent (u).
    protected internal MessageStream ix = null;
    protected internal string u = "";
    // Bytes sent so far by j and T (0 starts an upload), and the last byte sent (-1 none).
    protected internal long jb = 0;
    private int lastSent = -1;
    // The file U opened for received data.
    private System.IO.Stream download = null;

    public IReplyProvider(object owner, object syncRoot) : base(owner, syncRoot) {}

    protected internal override string GetConfigValue(ClientOptions option) {
      if (!option.Is("CloseStreamAfterTransfer")) return base.GetConfigValue(option);
      if (option.IsQuery()) return "" + hx;
      hx = option.GetBoolValue();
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
    public void x(string value) { localFile = BufferUtil.NotNull(value); }

    /// <summary>Begins an action: clears the queued replies and restarts the timeout clock.</summary>
    public void p() {
      lock (fc) Lines.Clear();
      Z();
    }

    /// <summary>Ends an action: wakes every thread waiting on the sync root.</summary>
    public void Q() { HostInfo.p(fc); }

    /// <summary>Whether RunAction is performing an action.</summary>
    protected bool running;

    /// <summary>Runs one action at a time; an action that times out drops the connection.</summary>
    protected void RunAction(System.Action body) {
      lock (fc) {
        if (running) throw new EngineException(118, "Busy performing current action.");
        p();
        running = true;
      }
      try {
        body();
      } catch (EngineException e) {
        if (e.e() == 201) try { a(false, false); } catch (EngineException) {}
        throw;
      } finally {
        lock (fc) {
          running = false;
          Q();
        }
      }
      this.A();
    }

    public virtual void Close() { a(false, false); }

    public void f(MessageStream stream) { ix = stream; }

    /// <summary>1 when received text is kept in memory: no local file and no stream take it.</summary>
    protected internal int L { get { return localFile.Length == 0 && ix == null ? 1 : 0; } }

    /// <summary>Size of what T sends: the rest of the stream (-1 unknown), else of file u.</summary>
    protected internal long b() {
      if (ix != null) { System.IO.Stream s = ix; return s.CanSeek ? s.Length - s.Position : -1; }
      try {
        return u.Length > 0 ? new System.IO.FileInfo(u).Length : 0;
      } catch (System.Exception e) {
        throw new EngineException(e, 3, "Cannot open file \"" + u + "\".");
      }
    }

    /// <summary>Sends upload data; mode 2 is text, whose bare LFs go out as CRLF.</summary>
    protected internal void j(byte[] data, int mode) { Upload(data, data.Length, mode, false); }

    /// <summary>
    /// Sends the stream, else file, in upload mode (j); with dots 1 a '.' starting a line is
    /// doubled. A file is closed after, a caller's stream when close or CloseStreamAfterTransfer.
    /// </summary>
    protected internal void T(string file, int mode, int dots, bool close) {
      System.IO.Stream s = ix;
      try {
        if (s == null) s = System.IO.File.OpenRead(file);
      } catch (System.Exception e) {
        throw new EngineException(e, 3, "Cannot open file \"" + file + "\".");
      }
      try {
        byte[] buffer = new byte[16384];
        for (int n; (n = s.Read(buffer, 0, buffer.Length)) > 0;) Upload(buffer, n, mode, dots == 1);
      } finally {
        if (ix == null || close || hx) s.Close();
      }
    }

    private void Upload(byte[] data, int count, int mode, bool dots) {
      if (jb == 0) lastSent = '\n';
      System.IO.MemoryStream output = new System.IO.MemoryStream();
      for (int i = 0; i < count; i++) {
        if (dots && data[i] == '.' && lastSent == '\n') output.WriteByte((byte) '.');
        if (mode == 2 && data[i] == '\n' && lastSent != '\r') output.WriteByte(13);
        output.WriteByte(data[i]);
        lastSent = data[i];
      }
      w(output.GetBuffer(), 0, (int) output.Length);
      jb += count;
      OnTransfer(0, jb, BufferUtil.CopyRange(data, 0, count));
    }

    /// <summary>Ends an upload: sends eol unless the data sent ends with it (or none was sent).</summary>
    protected internal void O(byte[] eol) {
      if (jb > 0 && lastSent != eol[eol.Length - 1]) w(eol, 0, eol.Length);
      jb = 0;
    }

    /// <summary>Opens the local file for received data, written from byte start on.</summary>
    protected internal void U(int start) {
      try {
        download = new System.IO.FileStream(localFile, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.Write);
        download.SetLength(start);
        download.Position = start;
      } catch (System.Exception e) {
        throw new EngineException(e, 3, "Cannot create file \"" + localFile + "\".");
      }
    }

    /// <summary>Writes received data and then eol to the file U opened, else to the stream.</summary>
    protected internal void d(byte[] data, byte[] eol) {
      System.IO.Stream s = download != null ? download : (System.IO.Stream) ix;
      if (s == null) return;
      try {
        s.Write(data, 0, data.Length);
        s.Write(eol, 0, eol.Length);
      } catch (System.Exception e) {
        throw new EngineException(e, 3, "Cannot write the received data.");
      }
    }

    /// <summary>Ends a download: closes the file U opened; the stream is closed when CloseStreamAfterTransfer.</summary>
    protected internal void y() {
      if (download != null) download.Close();
      else if (ix != null && hx) ix.Close();
      else if (ix != null) ix.Flush();
      download = null;
    }

    /// <summary>
    /// Starts (true) or ends a data phase: lines already queued as replies go to OnData in order,
    /// and later ones reach it as they come; those OnData passes back to base queue as replies again.
    /// </summary>
    protected internal void en(bool start) {
      if (!start) return;
      lock (fc) {
        byte[][] queued = Lines.ToArray();
        Lines.Clear();
        foreach (byte[] line in queued) OnData(line, true);
      }
    }
  }
}
