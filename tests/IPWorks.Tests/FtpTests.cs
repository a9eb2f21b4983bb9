using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using nsoftware.IPWorks;
using Xunit;

namespace IPWorks.Tests {
  // Peer (tests/peers/ftp.sh): pyftpdlib on 127.0.0.1:18021, user "user" / "pass", writable root
  // /tmp/ipworks-ftp. Each test works in its own new directory there and checks the disk directly.
  public class FtpTests : IDisposable {
    /// <summary>
    /// Tests check files at this local path, so they must run on the machine whose disk the server
    /// serves.
    /// </summary>
    const string Root = "/tmp/ipworks-ftp";
    readonly List<string> made = new List<string>();

    /// <summary>
    /// File.Delete does not throw when the file is absent, so temp names that were never written
    /// are harmless here.
    /// </summary>
    public void Dispose() {
      foreach (string p in made) {
        if (Directory.Exists(p)) Directory.Delete(p, true);
        else File.Delete(p);
      }
    }

    // A fresh remote directory (its local path in dir) and a component logged on inside it.
    Ftp Logon(out string dir, bool passive = true, Firewall firewall = null) {
      // A random directory name keeps tests from touching each other's files.
      string name = "t" + Guid.NewGuid().ToString("N");
      dir = Path.Combine(Root, name);
      Directory.CreateDirectory(dir);
      made.Add(dir);
      var f = Licensed.Pass(new Ftp());
      f.RemoteHost = "127.0.0.1";
      f.RemotePort = 18021;
      f.User = "user";
      f.Password = "pass";
      f.Passive = passive;
      f.Firewall = firewall;
      // RemotePath set before Logon makes the component change to that directory once logged in.
      f.RemotePath = "/" + name;
      f.Logon();
      return f;
    }

    /// <summary>
    /// Only a name is made here, and it is registered for cleanup. The file exists once a test
    /// writes it.
    /// </summary>
    string Temp() {
      string p = Path.Combine(Path.GetTempPath(), "ipworks-ftp-" + Guid.NewGuid().ToString("N"));
      made.Add(p);
      return p;
    }

    [Fact]
    public void LogonChangesDirectoryListsAndLogsOff() {
      string dir;
      var status = new List<string>();
      var trail = new List<string>();
      var f = Licensed.Pass(new Ftp());
      f.OnConnectionStatus += (o, e) => { lock (status) status.Add(e.ConnectionEvent); };
      f.OnPITrail += (o, e) => trail.Add(e.Direction + " " + e.Message);
      f.RemoteHost = "127.0.0.1";
      f.RemotePort = 18021;
      f.User = "user";
      f.Password = "pass";
      f.Logon();
      Assert.True(f.Connected);
      // Without RemotePath, logon leaves the component at the server's root.
      Assert.Equal("/", f.RemotePath);
      f.Logoff();
      f = Logon(out dir);
      Directory.CreateDirectory(Path.Combine(dir, "sub"));
      File.WriteAllText(Path.Combine(dir, "a b.txt"), "12345");
      // A relative RemotePath resolves against the current directory, and the property then reads
      // back the absolute path.
      f.RemotePath = "sub";
      Assert.Equal("/" + Path.GetFileName(dir) + "/sub", f.RemotePath);
      f.RemotePath = "..";
      var entries = new List<FtpDirListEventArgs>();
      f.OnDirList += (o, e) => entries.Add(e);
      f.ListDirectoryLong();
      // The listing holds only the two entries made above, without "." or "..".
      Assert.Equal(2, entries.Count);
      var file = entries.Single(e => e.FileName == "a b.txt");
      Assert.False(file.IsDir);
      Assert.Equal(5, file.FileSize);
      Assert.NotEqual("", file.FileTime);
      Assert.StartsWith("-", file.DirEntry);
      Assert.True(entries.Single(e => e.FileName == "sub").IsDir);
      Assert.Equal(2, f.DirList.Count);
      entries.Clear();
      f.ListDirectory();
      Assert.Equal(new[] { "a b.txt", "sub" }, entries.Select(e => e.FileName).OrderBy(n => n));
      Assert.Equal("a b.txt", f.DirList.Cast<DirEntry>().Select(e => e.FileName).OrderBy(n => n).First());
      f.Logoff();
      Assert.False(f.Connected);
      string[] seen;
      lock (status) seen = status.ToArray();
      Assert.Contains("RemoteHostConnected", seen);
      Assert.Contains("RemoteHostDisconnected", seen);
      // In the trail, direction 0 is a command the client sent and 1 is a server reply.
      Assert.Contains("0 USER user", trail);
      Assert.Contains(trail, t => t.StartsWith("1 230"));
      Assert.Contains("0 QUIT", trail);
    }

    // Download in passive and active (PORT) mode, with the transfer events.
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void DownloadsToLocalFile(bool passive) {
      string dir, local = Temp();
      var f = Logon(out dir, passive);
      // 100000 bytes cycling through 0..255 make any dropped, changed or translated byte show.
      byte[] content = Enumerable.Range(0, 100000).Select(i => (byte) i).ToArray();
      File.WriteAllBytes(Path.Combine(dir, "data.bin"), content);
      var events = new List<string>();
      var trail = new List<string>();
      long last = 0;
      f.OnPITrail += (o, e) => trail.Add(e.Message);
      f.OnStartTransfer += (o, e) => events.Add("start " + e.Direction);
      f.OnTransfer += (o, e) => last = e.BytesTransferred;
      f.OnEndTransfer += (o, e) => events.Add("end " + e.Direction);
      f.TransferMode = FtpTransferModes.tmBinary;
      f.RemoteFile = "data.bin";
      f.LocalFile = local;
      f.Download();
      Assert.Equal(content, File.ReadAllBytes(local));
      // Direction 1 is a download and 0 an upload. Each transfer fires one start and one end.
      Assert.Equal(new[] { "start 1", "end 1" }, events);
      Assert.Equal(content.Length, last);
      Assert.StartsWith("226", f.LastReply);
      // PORT gives the client address as comma-separated bytes, then the port as two bytes:
      // 127,0,0,1,p1,p2 means port p1*256+p2.
      Assert.Contains(trail, t => t.StartsWith(passive ? "PASV" : "PORT 127,0,0,1,"));
      f.Logoff();
    }

    [Fact]
    public void DownloadKeepsExistingFileResumesAndFillsStream() {
      string dir, local = Temp();
      var f = Logon(out dir);
      File.WriteAllText(Path.Combine(dir, "r.txt"), "0123456789");
      File.WriteAllText(local, "01234xx");
      f.TransferMode = FtpTransferModes.tmBinary;
      f.RemoteFile = "r.txt";
      f.LocalFile = local;
      var ex = Assert.Throws<IPWorksFtpException>(() => f.Download());
      // 613 refuses to overwrite an existing local file when no StartByte is set, and the file is
      // left as it was.
      Assert.Equal(613, ex.Code);
      Assert.Equal("01234xx", File.ReadAllText(local));
      // Resuming at byte 5 keeps "01234" and writes "56789" over the rest, so "xx" is replaced.
      f.StartByte = "5";
      f.Download();
      Assert.Equal("0123456789", File.ReadAllText(local));
      // StartByte goes back to 0 so the stream receives the whole file.
      f.StartByte = "0";
      var m = new MemoryStream();
      f.SetDownloadStream(m);
      f.Download();
      Assert.Equal("0123456789", Encoding.ASCII.GetString(m.ToArray()));
      f.Logoff();
    }

    // TYPE A makes the server send line ends as CRLF; TYPE I sends the bytes as stored.
    [Theory]
    [InlineData(FtpTransferModes.tmASCII, "a\r\nb\r\n")]
    [InlineData(FtpTransferModes.tmBinary, "a\nb\n")]
    public void TransferModeSetsType(FtpTransferModes mode, string expected) {
      string dir;
      var f = Logon(out dir);
      // WriteAllText stores "\n" as written, so the only CRLFs are those TYPE A adds.
      File.WriteAllText(Path.Combine(dir, "t.txt"), "a\nb\n");
      var m = new MemoryStream();
      f.TransferMode = mode;
      f.RemoteFile = "t.txt";
      f.SetDownloadStream(m);
      f.Download();
      Assert.Equal(expected, Encoding.ASCII.GetString(m.ToArray()));
      f.Logoff();
    }

    [Fact]
    public void UploadsAppendsAndStoresUnique() {
      string dir, local = Temp();
      var f = Logon(out dir);
      File.WriteAllText(local, "hello");
      var events = new List<string>();
      int percent = 0;
      f.OnStartTransfer += (o, e) => events.Add("start " + e.Direction);
      f.OnTransfer += (o, e) => percent = e.PercentDone;
      f.OnEndTransfer += (o, e) => events.Add("end " + e.Direction);
      f.TransferMode = FtpTransferModes.tmBinary;
      f.RemoteFile = "up.txt";
      f.LocalFile = local;
      f.Upload();
      Assert.Equal("hello", File.ReadAllText(Path.Combine(dir, "up.txt")));
      Assert.Equal(new[] { "start 0", "end 0" }, events);
      // The last transfer event reports 100 percent.
      Assert.Equal(100, percent);
      // The upload stream takes the place of LocalFile as the data to send. Append adds it to the
      // end of RemoteFile.
      f.SetUploadStream(new MemoryStream(Encoding.ASCII.GetBytes(" world")));
      f.Append();
      Assert.Equal("hello world", File.ReadAllText(Path.Combine(dir, "up.txt")));
      f.SetUploadStream(new MemoryStream(Encoding.ASCII.GetBytes("unique")));
      f.StoreUnique();
      // StoreUnique lets the server choose the name and sets RemoteFile to it.
      Assert.NotEqual("up.txt", f.RemoteFile);
      Assert.Equal("unique", File.ReadAllText(Path.Combine(dir, f.RemoteFile)));
      f.Logoff();
    }

    // danted (tests/peers/firewall.sh) connects onwards from 127.0.0.2, and pyftpdlib refuses a
    // data connection from another address than the control connection's.
    [Fact]
    public void TransfersThroughSocks5Firewall() {
      string dir;
      var f = Logon(out dir, true, new Firewall { FirewallType = FirewallTypes.fwSOCKS5, Host = "127.0.0.1", Port = 18481, User = "proxyuser", Password = "proxypass" });
      File.WriteAllText(Path.Combine(dir, "down.txt"), "down");
      var m = new MemoryStream();
      f.RemoteFile = "down.txt";
      f.SetDownloadStream(m);
      f.Download();
      Assert.Equal("down", Encoding.ASCII.GetString(m.ToArray()));
      f.RemoteFile = "up.txt";
      f.SetUploadStream(new MemoryStream(Encoding.ASCII.GetBytes("up")));
      f.Upload();
      Assert.Equal("up", File.ReadAllText(Path.Combine(dir, "up.txt")));
      f.Logoff();
    }

    [Fact]
    public void UploadFromStartByteResumes() {
      string dir, local = Temp();
      var f = Logon(out dir);
      File.WriteAllText(Path.Combine(dir, "part.txt"), "01234");
      File.WriteAllText(local, "0123456789");
      f.TransferMode = FtpTransferModes.tmBinary;
      f.RemoteFile = "part.txt";
      f.LocalFile = local;
      // With StartByte 5, the upload sends the local bytes from offset 5, so "01234" on the server
      // grows to "0123456789".
      f.StartByte = "5";
      f.Upload();
      Assert.Equal("0123456789", File.ReadAllText(Path.Combine(dir, "part.txt")));
      f.Logoff();
    }

    [Fact]
    public void ManagesFilesAndDirectories() {
      string dir;
      var f = Logon(out dir);
      File.WriteAllText(Path.Combine(dir, "old.txt"), "1234567");
      // The time is set in UTC and read back as yyyyMMddHHmmss.
      File.SetLastWriteTimeUtc(Path.Combine(dir, "old.txt"), new DateTime(2020, 1, 2, 3, 4, 5, DateTimeKind.Utc));
      f.TransferMode = FtpTransferModes.tmBinary;
      f.RemoteFile = "old.txt";
      Assert.True(f.FileExists);
      Assert.Equal(7, f.FileSize);
      Assert.Equal("20200102030405", f.FileTime);
      // RenameFile also points RemoteFile at the new name.
      f.RenameFile("new.txt");
      Assert.Equal("new.txt", f.RemoteFile);
      Assert.True(File.Exists(Path.Combine(dir, "new.txt")));
      f.RemoteFile = "old.txt";
      Assert.False(f.FileExists);
      f.DeleteFile("new.txt");
      Assert.False(File.Exists(Path.Combine(dir, "new.txt")));
      f.MakeDirectory("made");
      Assert.True(Directory.Exists(Path.Combine(dir, "made")));
      f.RemoveDirectory("made");
      Assert.False(Directory.Exists(Path.Combine(dir, "made")));
      f.Logoff();
    }

    [Fact]
    public void CommandSetsLastReplyAndAbortStopsTransfer() {
      string dir;
      var f = Logon(out dir);
      f.Command = "FEAT";
      Assert.StartsWith("211-", f.LastReply);
      // A multi-line reply is kept whole, with lines joined by "\n" and feature lines indented by
      // one space.
      Assert.Contains("\n REST STREAM\n", f.LastReply);
      Assert.EndsWith("\n211 End FEAT.", f.LastReply);
      f.Command = "NOOP";
      Assert.StartsWith("200", f.LastReply);
      f.Command = "BOGUS";
      Assert.StartsWith("500", f.LastReply);
      // 20 MB of zeros is enough for several transfer events, so Abort in the first one stops the
      // transfer well before the end.
      File.WriteAllBytes(Path.Combine(dir, "big.bin"), new byte[20000000]);
      long got = 0;
      bool ended = false;
      f.OnTransfer += (o, e) => { got = e.BytesTransferred; f.Abort(); };
      f.OnEndTransfer += (o, e) => ended = true;
      f.TransferMode = FtpTransferModes.tmBinary;
      f.RemoteFile = "big.bin";
      f.Download();
      Assert.True(got > 0 && got < 20000000);
      // An aborted transfer fires no EndTransfer.
      Assert.False(ended);
      // The control connection is still in step after the abort.
      f.Command = "NOOP";
      Assert.StartsWith("200", f.LastReply);
      f.Logoff();
    }

    [Fact]
    public void InterruptDropsTheConnection() {
      string dir;
      var f = Logon(out dir);
      File.WriteAllBytes(Path.Combine(dir, "big.bin"), new byte[20000000]);
      // Unlike Abort, Interrupt drops the connection, so the call fails with 302 and the component
      // ends disconnected and idle.
      f.OnTransfer += (o, e) => f.Interrupt();
      f.TransferMode = FtpTransferModes.tmBinary;
      f.RemoteFile = "big.bin";
      var ex = Assert.Throws<IPWorksFtpException>(() => f.Download());
      Assert.Equal(302, ex.Code);
      Assert.False(f.Connected);
      Assert.True(f.Idle);
    }

    [Fact]
    public void ErrorsCarryTheServerCode() {
      string dir;
      var f = Logon(out dir);
      f.RemoteFile = "missing.txt";
      f.SetDownloadStream(new MemoryStream());
      var ex = Assert.Throws<IPWorksFtpException>(() => f.Download());
      // The exception code is the server's reply code, and a failed transfer keeps the session
      // open.
      Assert.Equal(550, ex.Code);
      Assert.True(f.Connected);
      f.Logoff();
      var g = Licensed.Pass(new Ftp());
      g.RemoteHost = "127.0.0.1";
      g.RemotePort = 18021;
      g.User = "user";
      g.Password = "wrong";
      ex = Assert.Throws<IPWorksFtpException>(() => g.Logon());
      Assert.Equal(530, ex.Code);
      Assert.False(g.Connected);
      var errors = new List<int>();
      g.OnError += (o, e) => errors.Add(e.ErrorCode);
      // Nothing listens on port 18099. A failed connection both throws and fires OnError exactly
      // once.
      g.RemotePort = 18099;
      Assert.Throws<IPWorksFtpException>(() => g.Logon());
      Assert.Single(errors);
    }
  }
}
