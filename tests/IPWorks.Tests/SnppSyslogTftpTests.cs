using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using nsoftware.IPWorks;
using Xunit;

namespace IPWorks.Tests {
  // Peers from tests/peers/snppsyslogtftp.sh: the SNPP stand-in on TCP 14444 (pages logged to
  // /tmp/ipworks-snpp.log), rsyslogd on UDP 15514 (writing /tmp/ipworks-syslog.log as
  // "facility.severity host msg") and tftpd-hpa on UDP 16969 serving /tmp/ipworks-tftp.
  public class SnppSyslogTftpTests {
    const string SnppLog = "/tmp/ipworks-snpp.log", SyslogLog = "/tmp/ipworks-syslog.log", TftpDir = "/tmp/ipworks-tftp";

    /// <summary>
    /// A tick suffix plus four random digits. The peers' logs persist between runs, so each pager
    /// and text must be new.
    /// </summary>
    static string Unique() { return DateTime.Now.Ticks.ToString().Substring(8) + new Random().Next(1000, 9999); }

    /// <summary>
    /// Contains rather than StartsWith, because syslog lines carry a facility and host prefix.
    /// </summary>
    static string WaitForLine(string file, string part) {
      for (int i = 0; i < 50; i++) {
        if (File.Exists(file)) {
          string line = File.ReadAllLines(file).FirstOrDefault(l => l.Contains(part));
          if (line != null) return line;
        }
        Thread.Sleep(100);
      }
      return null;
    }

    static Snpp NewSnpp() {
      var snpp = Licensed.Pass(new Snpp());
      snpp.ServerName = "127.0.0.1";
      snpp.ServerPort = 14444;
      snpp.Timeout = 10;
      return snpp;
    }

    // --- Snpp ---

    [Theory]
    [InlineData(false)] // the message goes through DATA, ended by "."
    [InlineData(true)]  // SingleLineMessage: one MESS command
    public void SnppSendsAPageAndDisconnects(bool singleLine) {
      var snpp = NewSnpp();
      var trail = new List<string>();
      snpp.OnPITrail += (s, e) => { lock (trail) trail.Add(e.Direction + " " + e.Message); };
      if (singleLine) snpp.Config("SingleLineMessage=true");
      string pager = Unique();
      snpp.PagerId = pager;
      snpp.CallerId = "5551234";
      snpp.Message = "Server down";
      snpp.Send();
      Assert.Equal(pager + "|5551234|Server down", WaitForLine(SnppLog, pager + "|"));
      // Send connects, pages and quits when it was not already connected, so LastReply holds the
      // QUIT reply.
      Assert.StartsWith("221", snpp.LastReply); // the reply to QUIT
      string[] seen;
      lock (trail) seen = trail.ToArray();
      Assert.Contains("0 PAGE " + pager, seen);
      Assert.Contains(seen, t => t.StartsWith("1 220"));
      // MESS appears in the trail only in single-line mode.
      Assert.Equal(singleLine, seen.Contains("0 MESS Server down"));
      Assert.False(snpp.Connected);
    }

    [Fact]
    public void SnppSessionControlAndRawCommands() {
      var snpp = NewSnpp();
      var status = new List<string>();
      snpp.OnConnectionStatus += (s, e) => { lock (status) status.Add(e.ConnectionEvent); };
      snpp.Connect();
      Assert.True(snpp.Connected);
      // Assigning Command sends it at once.
      snpp.Command = "HELP"; // 214 lines are read through to the closing 250
      Assert.StartsWith("250 End of Help", snpp.LastReply);
      snpp.Reset();
      snpp.Command = "RESE";
      Assert.StartsWith("250 RESET", snpp.LastReply);
      snpp.PagerId = Unique();
      snpp.Message = "kept open";
      snpp.Send(); // already connected: the session stays open
      Assert.True(snpp.Connected);
      snpp.Disconnect();
      Assert.False(snpp.Connected);
      Assert.StartsWith("221", snpp.LastReply);
      string[] seen;
      lock (status) seen = status.ToArray();
      // Only one connect and one disconnect, which shows that Send reused the open session.
      Assert.Equal(new[] { "RemoteHostConnected", "RemoteHostDisconnected" }, seen);
    }

    [Fact]
    public void SnppRefusedPageThrowsTheServerReply() {
      var snpp = NewSnpp();
      snpp.PagerId = "not-a-pager";
      snpp.Message = "x";
      var e = Assert.Throws<IPWorksSnppException>(() => snpp.Send());
      // A page the server refuses gives 321, and the message carries the server's 550 reply.
      Assert.Equal(321, e.Code);
      Assert.Contains("550", e.Message);
      snpp.PagerId = "";
      Assert.Equal(324, Assert.Throws<IPWorksSnppException>(() => snpp.Send()).Code);
      snpp.Disconnect();
    }

    [Fact]
    public void SnppNoServerFails() {
      var snpp = NewSnpp();
      snpp.ServerPort = 1; // nothing listens there
      var errors = new List<int>();
      snpp.OnError += (s, e) => errors.Add(e.ErrorCode);
      snpp.PagerId = "1";
      snpp.Message = "x";
      Assert.Throws<IPWorksSnppException>(() => snpp.Send());
      // Besides throwing, the failed connect is reported through OnError as 322.
      Assert.Contains(322, errors);
      Assert.False(snpp.Connected);
      Assert.True(snpp.Idle);
    }

    // --- Syslog ---

    [Fact]
    public void SyslogSendPacketReachesTheCollector() {
      var syslog = Licensed.Pass(new Syslog());
      // Port 0 lets the system choose the sending port.
      syslog.LocalPort = 0;
      syslog.RemoteHost = "127.0.0.1";
      syslog.RemotePort = 15514;
      string text = "ipworks-" + Unique();
      syslog.SendPacket(19, 4, "tst: " + text); // local3.warning
      string line = WaitForLine(SyslogLog, text);
      Assert.NotNull(line);
      // The collector writes "facility.severity host msg", so local3.warning becomes "19.4".
      Assert.StartsWith("19.4 " + Environment.MachineName + " tst: " + text, line);
      syslog.Active = false;
    }

    [Theory]
    [InlineData("--rfc3164", true)]
    [InlineData("--rfc5424", false)]
    public void SyslogReceivesPackets(string format, bool conforms) {
      var syslog = Licensed.Pass(new Syslog());
      syslog.LocalHost = "127.0.0.1";
      // A different port from the collector's 15514, so both can run at once.
      syslog.LocalPort = 15515;
      SyslogPacketInEventArgs got = null;
      var done = new ManualResetEvent(false);
      syslog.OnPacketIn += (s, e) => { got = e; done.Set(); };
      syslog.Active = true;
      try {
        string text = "ipworks-" + Unique();
        // -d sends over UDP to the given host and port. The RFC 3164 form parses as conforming and
        // the RFC 5424 form does not, so fields are only checked when it conforms.
        var p = Process.Start(new ProcessStartInfo("logger", format + " -d -n 127.0.0.1 -P 15515 -p local3.warning -t tst " + text) { UseShellExecute = false });
        p.WaitForExit();
        Assert.True(done.WaitOne(5000));
        Assert.Equal(conforms, got.Conforms);
        Assert.Contains(text, got.Packet);
        Assert.Equal("127.0.0.1", got.SourceAddress);
        if (conforms) {
          Assert.Equal(19, got.FacilityCode);
          Assert.Equal("Local Use 3", got.Facility);
          Assert.Equal(4, got.SeverityCode);
          Assert.Equal("Warning Condition", got.Severity);
          Assert.Equal("tst: " + text, got.Message);
          Assert.NotEqual("", got.Timestamp);
          Assert.NotEqual("", got.Hostname);
        }
      } finally {
        // Always closed, so the next theory case can bind 15515 again even after a failed
        // assertion.
        syslog.Active = false;
      }
    }

    // --- Tftp ---

    static Tftp NewTftp(List<string> events) {
      var tftp = Licensed.Pass(new Tftp());
      tftp.TFTPServer = "127.0.0.1";
      tftp.TFTPPort = 16969;
      tftp.RetransmitTimeout = 2;
      // Direction 1 is a download and 0 an upload.
      tftp.OnStartTransfer += (s, e) => events.Add("start" + e.Direction);
      tftp.OnTransfer += (s, e) => events.Add(e.Direction + ":" + e.BytesTransferred);
      tftp.OnEndTransfer += (s, e) => events.Add("end" + e.Direction);
      return tftp;
    }

    static byte[] Data(int n) {
      var b = new byte[n];
      // Seeded with n, so the same size always gives the same bytes. The no-retransmit test relies
      // on this.
      new Random(n).NextBytes(b);
      return b;
    }

    [Theory]
    [InlineData(1300, false, "", "127.0.0.1")]              // short last block, to LocalFile
    [InlineData(1024, true, "", "localhost")]               // block-size multiple: an empty last block, to a stream; server by name
    [InlineData(3000, false, "BlockSize=1024", "127.0.0.1")] // blksize option acknowledged by the server
    public void TftpGetFile(int size, bool stream, string config, string server) {
      string name = "get-" + Unique() + ".bin";
      byte[] data = Data(size);
      File.WriteAllBytes(Path.Combine(TftpDir, name), data);
      var events = new List<string>();
      var tftp = NewTftp(events);
      tftp.TFTPServer = server;
      if (config.Length > 0) tftp.Config(config);
      tftp.RemoteFile = name;
      var ms = new MemoryStream();
      // GetTempFileName creates an empty file, which the download then overwrites.
      string local = Path.GetTempFileName();
      if (stream) tftp.SetDownloadStream(ms); else tftp.LocalFile = local;
      tftp.GetFile();
      Assert.Equal(data, stream ? ms.ToArray() : File.ReadAllBytes(local));
      Assert.Equal("start1", events.First());
      Assert.Equal("end1", events.Last());
      Assert.Contains("1:" + size, events);
      // BlockSize=1024 gives progress at 0, 1024, 2048 and 3000; the last block is 3000 − 2048 =
      // 952 bytes. Skip(1) passes over the start event.
      if (config.Length > 0) Assert.Equal(new[] { "1:0", "1:1024", "1:2048", "1:3000" }, events.Skip(1).Take(4).ToArray());
    }

    [Theory]
    [InlineData(1300, false)]
    [InlineData(1024, true)]
    public void TftpPutFile(int size, bool stream) {
      string name = "put-" + Unique() + ".bin";
      byte[] data = Data(size);
      var events = new List<string>();
      var tftp = NewTftp(events);
      tftp.RemoteFile = name;
      if (stream) {
        tftp.SetUploadStream(new MemoryStream(data));
      } else {
        string local = Path.GetTempFileName();
        File.WriteAllBytes(local, data);
        tftp.LocalFile = local;
      }
      tftp.PutFile();
      Assert.Equal(data, File.ReadAllBytes(Path.Combine(TftpDir, name)));
      Assert.Equal("start0", events.First());
      Assert.Equal("end0", events.Last());
      Assert.Contains("0:" + size, events);
    }

    [Fact]
    public void TftpWithNoRetransmitsStillWaitsForTheReply() {
      string name = "get-" + Unique() + ".bin";
      File.WriteAllBytes(Path.Combine(TftpDir, name), Data(600));
      var tftp = NewTftp(new List<string>());
      tftp.MaxRetransmits = 0;
      tftp.RemoteFile = name;
      var ms = new MemoryStream();
      tftp.SetDownloadStream(ms);
      tftp.GetFile();
      Assert.Equal(Data(600), ms.ToArray());
    }

    [Fact]
    public void TftpMissingRemoteFileIsAServerError() {
      var events = new List<string>();
      var tftp = NewTftp(events);
      tftp.RemoteFile = "missing-" + Unique();
      tftp.SetDownloadStream(new MemoryStream());
      var e = Assert.Throws<IPWorksTftpException>(() => tftp.GetFile());
      // TFTP error code 1 (file not found) shows up as "[1]" in the message. No start event fires
      // before the server's error.
      Assert.Equal(124, e.Code);
      Assert.Contains("[1]", e.Message);
      Assert.Empty(events);
      Assert.True(tftp.Idle);
    }

    [Fact]
    public void TftpNoServerTimesOutAfterRetransmits() {
      var tftp = NewTftp(new List<string>());
      tftp.TFTPPort = 16970; // nothing answers there
      tftp.MaxRetransmits = 1;
      tftp.RetransmitTimeout = 1;
      tftp.RemoteFile = "x";
      tftp.SetDownloadStream(new MemoryStream());
      var watch = Stopwatch.StartNew();
      Assert.Equal(201, Assert.Throws<IPWorksTftpException>(() => tftp.GetFile()).Code);
      // One retransmit at a 1 s timeout; the range allows for scheduling slack on either side.
      Assert.InRange(watch.ElapsedMilliseconds, 900, 4000);
    }

    [Fact]
    public void TftpInterruptStopsATransfer() {
      var tftp = NewTftp(new List<string>());
      tftp.TFTPPort = 16970;
      tftp.RetransmitTimeout = 10;
      tftp.RemoteFile = "x";
      tftp.SetDownloadStream(new MemoryStream());
      // Interrupt comes from another thread after 300 ms, long before the 10 s retransmit timeout.
      // The short elapsed time shows it ended the wait, with code 302.
      new Thread(() => { Thread.Sleep(300); tftp.Interrupt(); }).Start();
      var watch = Stopwatch.StartNew();
      Assert.Equal(302, Assert.Throws<IPWorksTftpException>(() => tftp.GetFile()).Code);
      Assert.InRange(watch.ElapsedMilliseconds, 200, 3000);
      Assert.True(tftp.Idle);
    }
  }
}
