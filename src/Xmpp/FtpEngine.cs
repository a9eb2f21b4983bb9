using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;

namespace Xmpp {
  /// <summary>
  /// FTP client engine (RFC 959): logon on the control connection, listings and transfers over a
  /// passive (PASV) or active (PORT) data connection, and the file commands. One action runs at a
  /// time; direction 0 is an upload, 1 a download.
  /// </summary>
  internal class FtpEngine : IReplyProvider {
    private IDirectoryListEvents ev;
    private string user = "", password = "", account = "", remoteFile = "", remotePath = "";
    private long startByte = 0;
    private bool passive = true, overwrite = false;
    private volatile bool aborting = false;
    private int transferMode = 0;
    private MessageStream downloadStream = null, uploadStream = null;
    // The data connection of the transfer in progress.
    private Socket data = null;
    private ObjectList dirList = new ObjectList();

    public FtpEngine(object owner, object syncRoot) : base(owner, syncRoot) {
      eY(IEngineAccess.l);
      D(true);
      eb(21);
    }

    public override void SetEventSink(object sink) {
      base.SetEventSink(sink);
      ev = sink as IDirectoryListEvents;
    }

    #region events
    public override void OnConnectionStatus(string connectionEvent, int statusCode, string description, string extra) {
      if (ev != null) ev.FireConnectionStatus(connectionEvent, statusCode, description);
    }
    private void OnPITrail(int direction, string message) {
      if (ev != null) ev.FirePITrail(direction, message);
    }
    public override void OnStartTransfer(int direction) {
      if (ev != null) ev.FireStartTransfer(direction);
    }
    public override void OnTransfer(int direction, long bytesTransferred, byte[] text) {
      if (ev != null) ev.FireTransfer(direction, bytesTransferred, je[direction].M(bytesTransferred), text);
    }
    public override void OnEndTransfer(int direction) {
      if (ev != null) ev.FireEndTransfer(direction);
    }
    public override void FireError(int errorCode, string description) {
      if (ev != null) ev.FireError(errorCode, description);
    }
    #endregion

    #region properties
    public string getAccount() { return account; }
    public void setAccount(string value) { account = value; }
    public string getUser() { return user; }
    public void setUser(string value) { user = value; }
    public string getPassword() { return password; }
    public void setPassword(string value) { password = value; }
    public string getRemoteFile() { return remoteFile; }
    public void setRemoteFile(string value) { remoteFile = value; }
    public void setLocalFile(string value) { localFile = value; }
    public string getLocalHost() { return GetLocalHost(); }
    public void setLocalHost(string value) { SetLocalHost(value); }
    public string getRemoteHost() { return Nw(); }
    public void setRemoteHost(string value) { ef(value); }
    public int getRemotePort() { return Nr(); }
    public void setRemotePort(int value) { eb(value); }
    public bool getOverwrite() { return overwrite; }
    public void setOverwrite(bool value) { overwrite = value; }
    public bool getPassive() { return passive; }
    public void setPassive(bool value) { passive = value; }
    public string getStartByte() { return startByte.ToString(); }
    public void setStartByte(string value) { startByte = long.Parse(value); }
    public int getTimeout() { return q(); }
    public void setTimeout(int value) { W(value); }
    /// <summary>0 keeps the server's type, 1 ASCII (TYPE A), 2 binary (TYPE I).</summary>
    public int getTransferMode() { return transferMode; }
    public void setTransferMode(int value) { transferMode = value; }
    public FirewallSettings getFirewall() { return GetFirewall(); }
    public void setFirewall(FirewallSettings value) { SetFirewall(value); }
    public string getLastReply() { return it; }
    public bool getIdle() { return !running; }
    public bool getConnected() { return NA(); }
    public void setConnected(bool value) { if (value) _Logon(); else _Logoff(); }
    public void SetSync(object value) { SetSyncRoot(value); }
    /// <summary>The entries of the last listing (FtpDirEntry).</summary>
    public ObjectList getDirList() { return dirList; }
    public void _SetDownloadStream(MessageStream value) { downloadStream = value; }
    public void _SetUploadStream(MessageStream value) { uploadStream = value; }

    /// <summary>The current directory; set while connected it changes to the new one (CWD).</summary>
    public string getRemotePath() { return remotePath; }
    public void setRemotePath(string value) {
      if (NA()) Run(delegate { ChangeDir(value); });
      else remotePath = value;
    }

    public bool getFileExists() {
      bool found = false;
      Run(delegate { found = Command("MDTM " + remoteFile, true) == 213; });
      return found;
    }
    public long getFileSize() {
      long size = 0;
      Run(delegate { SetType(); Command("SIZE " + remoteFile); size = long.Parse(it.Substring(4).Trim()); });
      return size;
    }
    /// <summary>The MDTM time of RemoteFile (YYYYMMDDhhmmss, UTC).</summary>
    public string getFileTime() {
      string time = "";
      Run(delegate { Command("MDTM " + remoteFile); time = it.Substring(4).Trim(); });
      return time;
    }
    #endregion

    #region actions
    public void _Logon() { Run(Logon); }
    public void _Logoff() {
      Run(delegate {
        if (NA()) try { Command("QUIT", true); } finally { a(false, false); }
      });
    }
    public void _ListDirectory() { Run(delegate { List("NLST"); }); }
    public void _ListDirectoryLong() { Run(delegate { List("LIST"); }); }
    public void _Download() { Run(Download); }
    public void _Upload() { Run(delegate { Upload("STOR " + remoteFile); }); }
    public void _Append() { Run(delegate { Upload("APPE " + remoteFile); }); }
    /// <summary>Uploads under a name the server chooses (STOU); RemoteFile becomes that name.</summary>
    public void _StoreUnique() { Run(delegate { Upload("STOU"); }); }
    public void _DeleteFile(string fileName) { Run(delegate { Command("DELE " + fileName); }); }
    /// <summary>Renames RemoteFile to newName, which becomes RemoteFile.</summary>
    public void _RenameFile(string newName) {
      Run(delegate { Command("RNFR " + remoteFile); Command("RNTO " + newName); remoteFile = newName; });
    }
    public void _MakeDirectory(string newDir) { Run(delegate { Command("MKD " + newDir); }); }
    public void _RemoveDirectory(string dirName) { Run(delegate { Command("RMD " + dirName); }); }
    /// <summary>Sends a raw command; its reply, whatever its code, is read into LastReply.</summary>
    public void setCommand(string command) { Run(delegate { Command(command, true); }); }
    public void _DoEvents() { DoEvents(); }
    public void _Interrupt() { Interrupt(); }

    /// <summary>Stops the transfer in progress (ABOR); when idle, sends ABOR alone.</summary>
    public void _Abort() {
      if (running) aborting = true;
      else if (NA()) Run(delegate { Command("ABOR", true); });
    }

    /// <summary>Runs one action at a time (RunAction); the data connection is closed after it.</summary>
    private void Run(Action body) {
      RunAction(delegate {
        aborting = false;
        try {
          body();
        } catch (IOException e) {
          throw new EngineException(e);
        } finally {
          Socket s = data;
          data = null;
          if (s != null) s.Close();
        }
      });
    }

    internal override void Hangup() {
      Socket s = data;
      data = null;
      if (s != null) s.Close();
      base.Hangup();
    }
    #endregion

    #region protocol
    /// <summary>Connects and reads the greeting unless connected, then logs in and reads the current directory.</summary>
    private void Logon() {
      try {
        if (!NA()) {
          w();
          Command(null);
        }
        int code = Command("USER " + user);
        if (code == 331) code = Command("PASS " + password);
        if (code == 332) Command("ACCT " + account);
        ChangeDir(remotePath);
      } catch (EngineException) {
        a(false, false);
        throw;
      }
    }

    private void ChangeDir(string path) {
      if (path.Length > 0) Command("CWD " + path);
      Command("PWD");
      int i = it.IndexOf('"'), j = it.LastIndexOf('"');
      if (j > i) remotePath = it.Substring(i + 1, j - i - 1).Replace("\"\"", "\"");
    }

    /// <summary>
    /// Sends command (null sends nothing) and reads the whole reply, lines joined with "\n", into
    /// LastReply; returns its code. Unless any, a 4xx or 5xx reply is thrown with that code.
    /// </summary>
    private int Command(string command, bool any = false) {
      if (command != null) OnPITrail(0, command);
      P(command, "\r\n");
      OnPITrail(1, it);
      string reply = it, code = it.Length < 3 ? it : it.Substring(0, 3);
      if (it.Length > 3 && it[3] == '-') {
        do {
          r();
          OnPITrail(1, it);
          reply += "\n" + it;
        } while (!(it.StartsWith(code) && (it.Length == 3 || it[3] == ' ')));
      }
      it = reply;
      int n;
      if (!int.TryParse(code, out n)) n = 0;
      if (!any && (n < 100 || n >= 400))
        throw new EngineException(n > 0 ? n : 118, "FTP protocol error: " + it.Substring(it.LastIndexOf('\n') + 1));
      return n;
    }

    private void SetType() {
      if (transferMode > 0) Command(transferMode == 1 ? "TYPE A" : "TYPE I");
    }

    private int Ms() { return q() > 0 ? q() * 1000 : -1; }

    /// <summary>Opens the data connection (PASV or PORT) and sends command, which must be accepted with 1xx.</summary>
    private Socket Open(string command) {
      Socket s = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
      data = s;
      if (passive) {
        Command("PASV");
        Match m = Regex.Match(it, @"(\d+),(\d+),(\d+),(\d+),(\d+),(\d+)");
        IPEndPoint ep = new IPEndPoint(IPAddress.Parse(m.Groups[1] + "." + m.Groups[2] + "." + m.Groups[3] + "." + m.Groups[4]),
          int.Parse(m.Groups[5].Value) * 256 + int.Parse(m.Groups[6].Value));
        FirewallSettings fw = GetFirewall();
        bool proxy = fw != null && fw.GetFirewallType() != 0;
        IAsyncResult ar = s.BeginConnect(proxy ? new IPEndPoint(ClientState.Resolve(fw.GetHost()), fw.GetPort()) : ep, null, null);
        if (!ar.AsyncWaitHandle.WaitOne(Ms())) throw new EngineException(201, "Timeout.");
        Catch(delegate { s.EndConnect(ar); });
        if (proxy) Through(s, fw, ep.Address.ToString(), ep.Port, Math.Max(Ms(), 0));
        if (Command(command) >= 200) throw new EngineException(118, "FTP protocol error: " + it);
      } else {
        s.Bind(new IPEndPoint(IPAddress.Parse(GetLocalHost()), 0));
        s.Listen(1);
        IPEndPoint ep = (IPEndPoint) s.LocalEndPoint;
        Command("PORT " + ep.Address.ToString().Replace('.', ',') + "," + (ep.Port >> 8) + "," + (ep.Port & 255));
        if (Command(command) >= 200) throw new EngineException(118, "FTP protocol error: " + it);
        if (!s.Poll(q() > 0 ? q() * 1000000 : -1, SelectMode.SelectRead)) throw new EngineException(201, "Timeout.");
        Catch(delegate { data = s.Accept(); });
        s.Close();
        s = data;
      }
      s.ReceiveTimeout = s.SendTimeout = Math.Max(Ms(), 0);
      return s;
    }

    /// <summary>Runs a socket call; a failure becomes a timeout (201), an interruption (302) or a socket error.</summary>
    private void Catch(Action call) {
      try {
        call();
      } catch (Exception e) {
        if (data == null) throw new EngineException(302, "Interrupted.");
        SocketException se = e as SocketException;
        if (se != null && se.SocketErrorCode == SocketError.TimedOut) throw new EngineException(201, "Timeout.");
        throw Wrap(e);
      }
    }

    /// <summary>Reads the final reply of a transfer, or on Abort sends ABOR and reads its two replies.</summary>
    private void Finish(Socket s, int direction) {
      if (aborting) {
        OnPITrail(0, "ABOR");
        w("ABOR\r\n");
        s.Close();
        Command(null, true);
        Command(null, true);
        return;
      }
      s.Close();
      Command(null);
      OnEndTransfer(direction);
    }

    /// <summary>Receives the data of command into output, or when null into LocalFile from StartByte on.</summary>
    private void Receive(string command, Stream output) {
      Socket s = Open(command);
      bool own = output == null;
      if (own) {
        output = localFile.Length == 0 ? Stream.Null : new FileStream(localFile, FileMode.OpenOrCreate);
        output.SetLength(startByte);
        output.Position = startByte;
      }
      try {
        Match m = Regex.Match(it, @"\((\d+) bytes\)");
        je[1].u = m.Success ? long.Parse(m.Groups[1].Value) : 0;
        OnStartTransfer(1);
        byte[] buffer = new byte[16384];
        long total = 0;
        int n = 0;
        while (!aborting) {
          Catch(delegate { n = s.Receive(buffer); });
          if (n <= 0) break;
          output.Write(buffer, 0, n);
          total += n;
          OnTransfer(1, total, BufferUtil.CopyRange(buffer, 0, n));
        }
        Finish(s, 1);
      } finally {
        if (own) output.Close();
      }
    }

    private void Download() {
      if (downloadStream == null && localFile.Length > 0 && startByte == 0 && !overwrite && File.Exists(localFile))
        throw new EngineException(613, "LocalFile exists and Overwrite is set to False.");
      SetType();
      if (startByte > 0) Command("REST " + startByte);
      Receive("RETR " + remoteFile, downloadStream);
    }

    /// <summary>Lists RemoteFile (or the current directory) into DirList, firing DirList for each entry.</summary>
    private void List(string command) {
      dirList.Clear();
      MemoryStream m = new MemoryStream();
      Receive(remoteFile.Length > 0 ? command + " " + remoteFile : command, m);
      foreach (string line in Decode(m.ToArray()).Split('\n')) {
        FtpDirEntry e = new FtpDirEntry();
        e.Entry = e.FileName = line.TrimEnd('\r');
        if (e.Entry.Length == 0) continue;
        Match f = Regex.Match(e.Entry, @"^([-dl])\S*\s+\d+\s+\S+\s+\S+\s+(\d+)\s+(\S+\s+\S+\s+\S+)\s(.*)$");
        if (command == "LIST" && f.Success) {
          e.IsDir = f.Groups[1].Value == "d";
          e.FileSize = long.Parse(f.Groups[2].Value);
          e.FileTime = f.Groups[3].Value;
          e.FileName = f.Groups[4].Value;
        }
        dirList.Add(e);
        if (ev != null) ev.FireDirList(e.Entry, e.FileName, e.IsDir, e.FileSize, e.FileTime);
      }
    }

    /// <summary>Sends LocalFile or the upload stream, from StartByte on, with command.</summary>
    private void Upload(string command) {
      Stream input = uploadStream != null ? (Stream) uploadStream : File.OpenRead(localFile);
      try {
        if (startByte > 0) input.Seek(startByte, SeekOrigin.Begin);
        je[0].u = input.CanSeek ? input.Length - input.Position : 0;
        SetType();
        if (startByte > 0) Command("REST " + startByte);
        Socket s = Open(command);
        Match m = Regex.Match(it, @"FILE: (.+)");
        if (command == "STOU" && m.Success) remoteFile = m.Groups[1].Value.Trim();
        OnStartTransfer(0);
        byte[] buffer = new byte[16384];
        long total = 0;
        int n = 0;
        while (!aborting && (n = input.Read(buffer, 0, buffer.Length)) > 0) {
          Catch(delegate { for (int sent = 0; sent < n; ) sent += s.Send(buffer, sent, n - sent, SocketFlags.None); });
          total += n;
          OnTransfer(0, total, BufferUtil.CopyRange(buffer, 0, n));
        }
        Finish(s, 0);
      } finally {
        if (uploadStream == null) input.Close();
      }
    }
    #endregion
  }

  /// <summary>One entry of a listing: the line as received and what was read from it.</summary>
  internal sealed class FtpDirEntry {
    internal string Entry, FileName, FileTime = "";
    internal bool IsDir;
    internal long FileSize;
  }
}
