using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using nsoftware.IPWorks;
using Xunit;

namespace IPWorks.Tests {
  // Peer (tests/peers/rcp.sh): in.rexecd on TCP 19012 and in.rshd on TCP 19014 through xinetd;
  // the remote commands run rcp as rcpuser (password rcppass, home /tmp/ipworks-rcpuser), whose
  // .rhosts trusts root on localhost.
  public class RcpTests {
    const string Home = "/tmp/ipworks-rcpuser";

    /// <summary>
    /// Every handler locks the log because the component may raise events on another thread. The
    /// port follows the protocol: 19012 is rexecd and 19014 is rshd.
    /// </summary>
    static Rcp Make(RcpProtocols protocol, List<string> log) {
      Rcp r = Licensed.Pass(new Rcp());
      r.RemoteHost = "127.0.0.1";
      r.Protocol = protocol;
      r.RemotePort = protocol == RcpProtocols.protRexec ? 19012 : 19014;
      r.User = "rcpuser";
      r.Password = "rcppass";
      r.Timeout = 15;
      r.OnConnected += (s, e) => { lock (log) log.Add("connected " + e.StatusCode); };
      r.OnConnectionStatus += (s, e) => { lock (log) log.Add(e.ConnectionEvent); };
      r.OnDisconnected += (s, e) => { lock (log) log.Add("disconnected"); };
      r.OnError += (s, e) => { lock (log) log.Add("error " + e.Description); };
      r.OnProgress += (s, e) => { lock (log) log.Add("progress " + e.PercentDone); };
      return r;
    }

    // Binary data with every byte value (CR, LF and NUL among them), spread over many reads.
    static byte[] Data() {
      byte[] data = new byte[70000];
      new Random(7).NextBytes(data);
      // The first 256 bytes are overwritten so that every byte value appears whatever the seed
      // gives. 70000 bytes is large enough to need many reads.
      for (int i = 0; i < 256; i++) data[i] = (byte) i;
      return data;
    }

    /// <summary>
    /// Twelve hex digits of a new GUID, so theory cases and reruns never share a file.
    /// </summary>
    static string Name() { return "rcp-" + Guid.NewGuid().ToString("N").Substring(0, 12); }

    static void CheckEvents(List<string> log) {
      List<string> seen;
      lock (log) seen = new List<string>(log);
      Assert.Contains("RemoteHostConnected", seen);
      // The last progress report must be 100. The connect must come before the first progress and
      // the disconnect after the last.
      Assert.Equal("progress 100", seen.FindLast(x => x.StartsWith("progress")));
      Assert.True(seen.IndexOf("connected 0") < seen.FindIndex(x => x.StartsWith("progress")));
      Assert.True(seen.IndexOf("disconnected") > seen.FindLastIndex(x => x.StartsWith("progress")));
      Assert.DoesNotContain(seen, x => x.StartsWith("error"));
    }

    [Theory]
    [InlineData(RcpProtocols.protRexec)]
    [InlineData(RcpProtocols.protRshell)]
    public void GetFileCopiesRemoteFileHere(RcpProtocols protocol) {
      byte[] data = Data();
      string name = Name(), local = Path.Combine(Path.GetTempPath(), name);
      // The peer runs on this machine, so the remote file is written straight into rcpuser's home.
      // The bare RemoteFile name resolves there.
      File.WriteAllBytes(Path.Combine(Home, name), data);
      var log = new List<string>();
      Rcp r = Make(protocol, log);
      r.RemoteFile = name;
      r.LocalFile = local;
      r.GetFile();
      Assert.Equal(data, File.ReadAllBytes(local));
      CheckEvents(log);
      File.Delete(local);
      File.Delete(Path.Combine(Home, name));
    }

    [Theory]
    [InlineData(RcpProtocols.protRexec, "0640")]
    [InlineData(RcpProtocols.protRshell, "0604")]
    public void PutFileCopiesLocalFileThereWithMode(RcpProtocols protocol, string mode) {
      byte[] data = Data();
      string name = Name(), local = Path.Combine(Path.GetTempPath(), name);
      File.WriteAllBytes(local, data);
      var log = new List<string>();
      Rcp r = Make(protocol, log);
      // Absolute remote path, so it does not depend on the remote working directory.
      r.RemoteFile = Home + "/" + name + ".copy";
      r.LocalFile = local;
      r.FileMode = mode;
      r.PutFile();
      string remote = Home + "/" + name + ".copy";
      Assert.Equal(data, File.ReadAllBytes(remote));
      Process p = Process.Start(new ProcessStartInfo("stat", "-c %a:%U " + remote) { RedirectStandardOutput = true, UseShellExecute = false });
      // stat %a prints the mode without its leading zero, so "0640" is expected as "640:rcpuser".
      // The owner is the remote login user.
      Assert.Equal(mode.TrimStart('0') + ":rcpuser", p.StandardOutput.ReadToEnd().Trim());
      CheckEvents(log);
      Assert.True(r.Idle);
      File.Delete(local);
      File.Delete(remote);
    }

    // The login refused: rexecd drops the connection on a wrong password, rshd answers
    // "Permission denied." for a user whose .rhosts does not trust this one.
    [Theory]
    [InlineData(RcpProtocols.protRexec, "rcpuser", "wrong")]
    [InlineData(RcpProtocols.protRshell, "nobody", "")]
    public void RefusedLoginFiresErrorAndThrows(RcpProtocols protocol, string user, string password) {
      string local = Path.Combine(Path.GetTempPath(), Name());
      var log = new List<string>();
      Rcp r = Make(protocol, log);
      r.User = user;
      r.Password = password;
      r.RemoteFile = "anything";
      r.LocalFile = local;
      var ex = Assert.Throws<IPWorksRcpException>(() => r.GetFile());
      string[] seen;
      lock (log) seen = log.ToArray();
      // The exception message and the OnError description are the same text.
      Assert.Contains("error " + ex.Message, seen);
      Assert.False(File.Exists(local));
      Assert.Contains("disconnected", seen);
      Assert.True(r.Idle);
    }

    // rcp on the remote side refuses: a missing file to get, a missing directory to put into.
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void RemoteRcpErrorFiresErrorAndThrows(bool put) {
      string name = Name(), local = Path.Combine(Path.GetTempPath(), name);
      if (put) File.WriteAllText(local, "data");
      var log = new List<string>();
      Rcp r = Make(RcpProtocols.protRexec, log);
      r.RemoteFile = put ? Home + "/missing/" + name : name;
      r.LocalFile = local;
      var ex = Assert.Throws<IPWorksRcpException>(() => { if (put) r.PutFile(); else r.GetFile(); });
      Assert.Contains("No such file or directory", ex.Message);
      string[] seen;
      lock (log) seen = log.ToArray();
      Assert.Contains("error " + ex.Message, seen);
      // A failed put leaves the local source in place, and a failed get creates no local file.
      Assert.Equal(put, File.Exists(local));
      Assert.DoesNotContain(seen, x => x.StartsWith("progress"));
      if (put) File.Delete(local);
    }

    [Fact]
    public void PutFileWithMissingLocalFileThrowsWithoutConnecting() {
      var log = new List<string>();
      Rcp r = Make(RcpProtocols.protRexec, log);
      r.RemoteFile = Name();
      r.LocalFile = Path.Combine(Path.GetTempPath(), Name());
      Assert.Throws<IPWorksRcpException>(() => r.PutFile());
      // The missing local file is caught before any connection is made, so no event fires at all.
      Assert.Empty(log);
    }
  }
}
