using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using nsoftware.IPWorks;
using Xunit;

namespace IPWorks.Tests {
  // Ipport against Ipdaemon, two Udpports and two Mcasts, all on 127.0.0.1 (Mcast needs the lo
  // multicast route of tests/peers/mcast.sh).
  public class SocketTests {
    /// <summary>
    /// Polls up to 500 times at 10 ms (about 5 s), then checks once more, so a condition that turns
    /// true during the last sleep still passes.
    /// </summary>
    static void Until(Func<bool> done) {
      for (int i = 0; i < 500 && !done(); i++) Thread.Sleep(10);
      Assert.True(done(), "timed out");
    }

    /// <summary>
    /// Binding port 0 lets the system pick an unused port; the socket is closed on return, so the
    /// port is only known to have been free at that moment.
    /// </summary>
    static int FreePort(SocketType type, ProtocolType proto) {
      using (var s = new Socket(AddressFamily.InterNetwork, type, proto)) {
        s.Bind(new IPEndPoint(IPAddress.Loopback, 0));
        return ((IPEndPoint) s.LocalEndPoint).Port;
      }
    }

    // A listening Ipdaemon on 127.0.0.1 that records what each connection sends.
    class Server : IDisposable {
      /// <summary>
      /// Events arrive on the component's own threads, so Connected, Disconnected and In are
      /// touched only under lock (this).
      /// </summary>
      public Ipdaemon D = Licensed.Pass(new Ipdaemon());
      public List<string> Connected = new List<string>(), Disconnected = new List<string>();
      public Dictionary<string, MemoryStream> In = new Dictionary<string, MemoryStream>();
      public Server(bool accept = true) {
        // Every request must come from loopback; the accept argument decides whether it is taken,
        // so Server(false) denies every connection.
        D.OnConnectionRequest += (s, e) => { Assert.StartsWith("127.0.0.", e.Address); e.Accept = accept; };
        // The connection's buffer is created here, before any DataIn for that id, because the
        // DataIn handler indexes In without checking.
        D.OnConnected += (s, e) => { lock (this) { Connected.Add(e.ConnectionId); In[e.ConnectionId] = new MemoryStream(); } };
        D.OnDisconnected += (s, e) => { lock (this) Disconnected.Add(e.ConnectionId); };
        D.OnDataIn += (s, e) => { lock (this) In[e.ConnectionId].Write(e.TextB, 0, e.TextB.Length); };
        // LocalHost is set before Listening so the daemon binds to loopback; LocalPort is left
        // unset and is nonzero once listening.
        D.LocalHost = "127.0.0.1";
        D.Listening = true;
      }
      /// <summary>
      /// Decodes a copy taken under the lock, so the caller gets a snapshot while data keeps
      /// arriving.
      /// </summary>
      public string Text(string id) { lock (this) return Encoding.ASCII.GetString(In[id].ToArray()); }
      public void Dispose() { D.Dispose(); }
    }

    /// <summary>
    /// Timeout 10 makes Connect block until connected. The wait proves only that the server has
    /// recorded some connection, which is this one only when it is the first.
    /// </summary>
    static Ipport Client(Server server) {
      var p = Licensed.Pass(new Ipport());
      p.Timeout = 10;
      p.Connect("127.0.0.1", server.D.LocalPort);
      Until(() => server.Connected.Count > 0);
      return p;
    }

    [Fact]
    public void IpportConnectsAndDisconnects() {
      using (var server = new Server()) {
        Assert.NotEqual(0, server.D.LocalPort);
        var p = Licensed.Pass(new Ipport());
        var events = new List<string>();
        p.OnConnectionStatus += (s, e) => events.Add(e.ConnectionEvent);
        p.OnConnected += (s, e) => events.Add("Connected " + e.StatusCode);
        p.OnDisconnected += (s, e) => events.Add("Disconnected " + e.StatusCode);
        p.Connect("127.0.0.1", server.D.LocalPort);
        Assert.True(p.Connected);
        Assert.Equal("127.0.0.1", p.LocalHost);
        Until(() => server.Connected.Count == 1);
        Assert.Equal(1, server.D.Connections.Count);
        p.Disconnect();
        Assert.False(p.Connected);
        Until(() => server.Disconnected.Count == 1);
        // ConnectionStatus is raised before Connected, and before Disconnected; both report status
        // 0.
        Assert.Equal(new[] { "RemoteHostConnected", "Connected 0", "RemoteHostDisconnected", "Disconnected 0" }, events);
        Until(() => server.D.Connections.Count == 0);
      }
    }

    [Fact]
    public void IpportSendsBytesLinesFilesAndStreams() {
      using (var server = new Server()) {
        var p = Client(server);
        string file = Path.GetTempFileName();
        File.WriteAllText(file, "file;");
        p.Send(Encoding.ASCII.GetBytes("bytes;"));
        p.SendLine("line");
        p.SendFile(file);
        p.SetSendStream(new MemoryStream(Encoding.ASCII.GetBytes("stream;")));
        p.DataToSend = "prop";
        string id = server.Connected[0];
        // 28 = "bytes;" 6 + "line\r\n" 6 + "file;" 5 + "stream;" 7 + "prop" 4. The five ways of
        // sending arrive in the order they were called.
        Until(() => server.Text(id).Length >= 28);
        Assert.Equal("bytes;line\r\nfile;stream;prop", server.Text(id));
        File.Delete(file);
        p.Disconnect();
      }
    }

    [Fact]
    public void IpportReceivesByEolSingleLineModeGetLineAndStream() {
      using (var server = new Server()) {
        var p = Client(server);
        string id = server.Connected[0];
        var got = new List<string>();
        p.OnDataIn += (s, e) => { lock (got) got.Add(e.Text + (e.EOL ? "|" : "~")); };

        p.EOL = "##";
        // "tw" is held until "o##" completes the line. The EOL is stripped from Text and reported
        // through e.EOL.
        server.D.Send(id, Encoding.ASCII.GetBytes("one##tw"));
        server.D.Send(id, Encoding.ASCII.GetBytes("o##"));
        Until(() => got.Count == 2);
        Assert.Equal(new[] { "one|", "two|" }, got);

        // With EOL empty and SingleLineMode on, lines end at CRLF ("three") and at a bare LF
        // ("four\n").
        p.EOL = "";
        p.SingleLineMode = true;
        server.D.SendLine(id, "three");
        server.D.Send(id, Encoding.ASCII.GetBytes("four\n"));
        Until(() => got.Count == 4);
        Assert.Equal(new[] { "three|", "four|" }, got.Skip(2));

        // GetLine takes the next line that arrives while it waits; DataIn does not see it.
        new Thread(() => { Thread.Sleep(300); server.D.SendLine(id, "five"); }).Start();
        Assert.Equal("five", p.GetLine());
        // The line taken by GetLine raised no DataIn.
        Assert.Equal(4, got.Count);

        p.SingleLineMode = false;
        var sink = new MemoryStream();
        // Once a receive stream is set, data goes there and DataIn stays silent: got is still 4.
        p.SetReceiveStream(sink);
        server.D.Send(id, Encoding.ASCII.GetBytes("raw"));
        Until(() => sink.Length == 3);
        Assert.Equal(4, got.Count);
        p.Disconnect();
      }
    }

    [Fact]
    public void IpportHoldsDataWhileAcceptDataIsOff() {
      using (var server = new Server()) {
        var p = Client(server);
        var got = new StringBuilder();
        p.OnDataIn += (s, e) => { lock (got) got.Append(e.Text); };
        Thread.Sleep(100);
        // Data sent while AcceptData is off raises no DataIn within 300 ms; it is delivered after
        // AcceptData is turned back on.
        p.AcceptData = false;
        server.D.Send(server.Connected[0], Encoding.ASCII.GetBytes("held"));
        Thread.Sleep(300);
        Assert.Equal("", got.ToString());
        p.AcceptData = true;
        Until(() => got.ToString() == "held");
        p.Disconnect();
      }
    }

    [Fact]
    public void IpdaemonAppliesDefaultEolAndMaxLineLength() {
      using (var server = new Server()) {
        var lines = new List<string>();
        server.D.OnDataIn += (s, e) => { lock (lines) lines.Add(e.Text + (e.EOL ? "|" : "~")); };
        // Both defaults are set before the client connects. With "ab\ncdefgh\n" and a 4-byte
        // limit: "ab" ends at the EOL, "cdef" is cut at 4 with EOL false, "gh" ends at the EOL.
        server.D.DefaultEOL = "\n";
        server.D.DefaultMaxLineLength = 4;
        var p = Client(server);
        p.Send(Encoding.ASCII.GetBytes("ab\ncdefgh\n"));
        Until(() => lines.Count == 3);
        Assert.Equal(new[] { "ab|", "cdef~", "gh|" }, lines);
        p.Disconnect();
      }
    }

    [Fact]
    public void IpdaemonTalksToEachConnection() {
      using (var server = new Server()) {
        var ready = new List<string>();
        server.D.OnReadyToSend += (s, e) => { lock (ready) ready.Add(e.ConnectionId); };
        var a = Client(server);
        var b = Licensed.Pass(new Ipport());
        b.Connect("127.0.0.1", server.D.LocalPort);
        // ReadyToSend is raised once per connection with its id, so the two id sets match.
        Until(() => server.Connected.Count == 2 && ready.Count == 2);
        Assert.Equal(server.Connected.OrderBy(x => x), ready.OrderBy(x => x));
        var got = new[] { new StringBuilder(), new StringBuilder() };
        a.OnDataIn += (s, e) => { lock (got) got[0].Append(e.Text); };
        b.OnDataIn += (s, e) => { lock (got) got[1].Append(e.Text); };
        string file = Path.GetTempFileName();
        File.WriteAllText(file, "F");
        foreach (string id in server.Connected) {
          server.D.Send(id, Encoding.ASCII.GetBytes(id + ":"));
          server.D.SendLine(id, "L");
          server.D.SendFile(id, file);
        }
        // Each client sends a line; the server sees it under that client's id.
        a.SendLine("from a");
        b.SendLine("from b");
        // 8 = "from a\r\n". Each connection's buffer holds only its own client's line.
        Until(() => server.Connected.All(id => server.Text(id).Length == 8));
        Assert.Equal(new[] { "from a\r\n", "from b\r\n" }, server.Connected.Select(server.Text).OrderBy(x => x));
        Until(() => got.All(g => g.Length > 0 && g.ToString().EndsWith("F")));
        // Each client gets its own id followed by ":L\r\nF". Sorting is used because which id
        // belongs to a or to b is not known.
        Assert.Equal(server.Connected.Select(id => id + ":L\r\nF").OrderBy(x => x), got.Select(g => g.ToString()).OrderBy(x => x));
        Assert.NotEqual(got[0].ToString(), got[1].ToString());
        File.Delete(file);
      }
    }

    [Fact]
    public void IpdaemonDropsConnectionsAndShutsDown() {
      using (var server = new Server()) {
        var clients = new List<Ipport>();
        var drops = 0;
        for (int i = 0; i < 3; i++) {
          var p = Licensed.Pass(new Ipport());
          p.OnDisconnected += (s, e) => Interlocked.Increment(ref drops);
          p.Connect("127.0.0.1", server.D.LocalPort);
          clients.Add(p);
        }
        Until(() => server.Connected.Count == 3);
        // Disconnect and Interrupt of one id each raise the client's OnDisconnected and the
        // server's Disconnected, and leave the other connections open.
        server.D.Disconnect(server.Connected[0]);
        Until(() => drops == 1 && server.Disconnected.Count == 1);
        server.D.Interrupt(server.Connected[1]);
        Until(() => drops == 2 && server.Disconnected.Count == 2);
        Assert.Equal(1, server.D.Connections.Count);
        // Shutdown stops listening and drops the last connection; a new Connect to the port then
        // fails.
        server.D.Shutdown();
        Assert.False(server.D.Listening);
        Until(() => drops == 3);
        Assert.Equal(0, server.D.Connections.Count);
        Assert.Throws<IPWorksIpportException>(() => Licensed.Pass(new Ipport()).Connect("127.0.0.1", server.D.LocalPort));
      }
    }

    [Fact]
    public void UdpportSendsAndReceivesDatagrams() {
      var a = Licensed.Pass(new Udpport());
      var b = Licensed.Pass(new Udpport());
      var got = new List<string>();
      bool ready = false;
      a.OnReadyToSend += (s, e) => ready = true;
      b.OnDataIn += (s, e) => { lock (got) got.Add(e.Datagram + "@" + e.SourceAddress + ":" + e.SourcePort); };
      b.LocalHost = "127.0.0.1";
      b.Active = true;
      a.LocalHost = "127.0.0.1";
      a.Active = true;
      // ReadyToSend was raised by the time Active = true returned.
      Assert.True(ready);
      a.RemoteHost = "127.0.0.1";
      a.RemotePort = b.LocalPort;
      a.Send(Encoding.ASCII.GetBytes("one"));
      a.DataToSend = "two";
      Until(() => got.Count == 2);
      // The source is a's own local port, and the datagrams arrive in send order.
      Assert.Equal(new[] { "one@127.0.0.1:" + a.LocalPort, "two@127.0.0.1:" + a.LocalPort }, got);
      a.Dispose();
      b.Dispose();
    }

    [Fact]
    public void McastJoinsSendsAndReceives() {
      int port = FreePort(SocketType.Dgram, ProtocolType.Udp);
      var rx = Licensed.Pass(new Mcast());
      var tx = Licensed.Pass(new Mcast());
      var got = new List<string>();
      bool ready = false;
      tx.OnReadyToSend += (s, e) => ready = true;
      rx.OnDataIn += (s, e) => { lock (got) got.Add(e.Datagram); };
      rx.LocalPort = port;
      rx.ReceiveInterface = "127.0.0.1";
      // The socket is activated before the group is joined through MulticastGroup.
      rx.Active = true;
      rx.MulticastGroup = "239.1.2.3";
      Assert.Equal("239.1.2.3", rx.MulticastGroup);
      tx.SendInterface = "127.0.0.1";
      tx.Active = true;
      Assert.True(ready);
      Assert.True(tx.Loopback); // the socket's own setting: on by default
      tx.Loopback = true;
      tx.RemoteHost = "239.1.2.3";
      tx.RemotePort = port;
      tx.DataToSend = "to the group";
      Until(() => got.Count == 1);
      Assert.Equal("to the group", got[0]);
      // After leaving, 300 ms pass with no second datagram.
      rx.MulticastGroup = "-239.1.2.3"; // leaves the group
      tx.DataToSend = "after leaving";
      Thread.Sleep(300);
      Assert.Single(got);
      tx.Dispose();
      rx.Dispose();
    }

    [Fact]
    public void IpportReportsRefusedConnect() {
      // Nothing listens on this port. 10061 is the Winsock code for a refused connection; it is
      // thrown, passed to Connected, and raised once through Error.
      int port = FreePort(SocketType.Stream, ProtocolType.Tcp);
      var p = Licensed.Pass(new Ipport());
      var errors = new List<int>();
      int connected = -1;
      p.OnError += (s, e) => errors.Add(e.ErrorCode);
      p.OnConnected += (s, e) => connected = e.StatusCode;
      var ex = Assert.Throws<IPWorksIpportException>(() => p.Connect("127.0.0.1", port));
      Assert.Equal(10061, ex.Code);
      Assert.Equal(10061, connected);
      Assert.Equal(new[] { 10061 }, errors);
      Assert.False(p.Connected);
      // Sending after a failed connect throws as well.
      Assert.Throws<IPWorksIpportException>(() => p.SendLine("x"));
    }

    // The proxies of tests/peers/firewall.sh; they connect onwards from 127.0.0.2.
    static Ipport Proxied(FirewallTypes type, string password) {
      var p = Licensed.Pass(new Ipport());
      p.Timeout = 10;
      p.Firewall = new Firewall { FirewallType = type, Host = "127.0.0.1", Port = type == FirewallTypes.fwTunnel ? 18480 : 18481, User = "proxyuser", Password = password };
      return p;
    }

    [Theory]
    [InlineData(FirewallTypes.fwTunnel)]
    [InlineData(FirewallTypes.fwSOCKS4)]
    [InlineData(FirewallTypes.fwSOCKS5)]
    public void IpportExchangesDataThroughFirewall(FirewallTypes type) {
      using (var server = new Server()) {
        string from = null;
        server.D.OnConnectionRequest += (s, e) => from = e.Address;
        var p = Proxied(type, "proxypass");
        var got = new StringBuilder();
        p.OnDataIn += (s, e) => { lock (got) got.Append(e.Text); };
        p.Connect("127.0.0.1", server.D.LocalPort);
        Until(() => server.Connected.Count == 1);
        Assert.Equal("127.0.0.2", from);
        string id = server.Connected[0];
        p.SendLine("up");
        server.D.SendLine(id, "down");
        Until(() => server.Text(id) == "up\r\n");
        Until(() => { lock (got) return got.ToString() == "down\r\n"; });
        p.Disconnect();
      }
    }

    [Theory]
    [InlineData(FirewallTypes.fwTunnel)]
    [InlineData(FirewallTypes.fwSOCKS5)]
    public void IpportReportsFirewallRefusal(FirewallTypes type) {
      var p = Proxied(type, "wrong");
      var errors = new List<int>();
      p.OnError += (s, e) => errors.Add(e.ErrorCode);
      var ex = Assert.Throws<IPWorksIpportException>(() => p.Connect("127.0.0.1", FreePort(SocketType.Stream, ProtocolType.Tcp)));
      // 280 comes from the proxy rejecting the wrong password, and Error reports it exactly once.
      Assert.Equal(280, ex.Code);
      Assert.Equal(new[] { 280 }, errors);
      Assert.False(p.Connected);
    }

    [Fact]
    public void IpportConnectsInTheBackgroundWithoutTimeout() {
      using (var server = new Server()) {
        var p = Licensed.Pass(new Ipport());
        // Timeout 0: Connect returns at once. A later failure arrives as Connected with 10061 and
        // then Error, which is negated here to tell the two apart.
        p.Timeout = 0;
        var codes = new List<int>();
        p.OnConnected += (s, e) => { lock (codes) codes.Add(e.StatusCode); };
        p.OnError += (s, e) => { lock (codes) codes.Add(-e.ErrorCode); };
        p.Connect("127.0.0.1", server.D.LocalPort);
        Until(() => p.Connected && server.Connected.Count == 1);
        p.Disconnect();
        p.Connect("127.0.0.1", FreePort(SocketType.Stream, ProtocolType.Tcp));
        Until(() => codes.Count == 3);
        Assert.Equal(new[] { 0, 10061, -10061 }, codes);
        Assert.False(p.Connected);
      }
    }

    [Fact]
    public void IpdaemonEchoesAndHangsUpFromItsEvents() {
      using (var server = new Server()) {
        server.D.DefaultEOL = "\r\n";
        // Lines split on DefaultEOL. The empty SendLine ends the 2000-byte line, so no empty line
        // is echoed, and "quit" hangs up instead of echoing.
        server.D.OnDataIn += (s, e) => {
          if (e.Text == "quit") server.D.Disconnect(e.ConnectionId);
          else server.D.SendLine(e.ConnectionId, "echo " + e.Text);
        };
        var p = Client(server);
        var got = new List<string>();
        bool dropped = false;
        p.EOL = "\r\n";
        p.OnDataIn += (s, e) => { lock (got) got.Add(e.Text); };
        p.OnDisconnected += (s, e) => dropped = true;
        byte[] big = Encoding.ASCII.GetBytes(new string('x', 2000));
        p.SendLine("hi");
        p.Send(big);
        p.SendLine("");
        p.SendLine("quit");
        Until(() => dropped);
        Assert.Equal(new[] { "echo hi", "echo " + new string('x', 2000) }, got);
      }
    }

    [Fact]
    public void IpportInterruptDropsTheConnection() {
      using (var server = new Server()) {
        var p = Client(server);
        new Thread(() => { Thread.Sleep(300); p.Interrupt(); }).Start();
        var ex = Assert.Throws<IPWorksIpportException>(() => p.GetLine());
        // 302 is the code thrown when Interrupt ends a blocking GetLine; the connection is closed
        // as well.
        Assert.Equal(302, ex.Code);
        Assert.False(p.Connected);
        Until(() => server.Disconnected.Count == 1);
      }
    }

    [Fact]
    public void IpdaemonWaitsForRoomBeyondMaxConnections() {
      using (var server = new Server()) {
        // With MaxConnections 1, b's Connected is raised only after a leaves, and the count stays
        // at one.
        server.D.Config("MaxConnections=1");
        Assert.Equal("1", server.D.Config("MaxConnections"));
        var a = Client(server);
        var b = Licensed.Pass(new Ipport());
        b.Connect("127.0.0.1", server.D.LocalPort);
        Thread.Sleep(300);
        Assert.Single(server.Connected);
        a.Disconnect();
        Until(() => server.Connected.Count == 2);
        Assert.Equal(1, server.D.Connections.Count);
      }
    }

    [Fact]
    public void IpdaemonDeniedConnectionIsClosed() {
      using (var server = new Server(false)) {
        var p = Licensed.Pass(new Ipport());
        bool dropped = false;
        p.OnDisconnected += (s, e) => dropped = true;
        // A denied connection reaches the client as a disconnect after Connect, and the server
        // never raises Connected for it.
        p.Connect("127.0.0.1", server.D.LocalPort);
        Until(() => dropped);
        Assert.Empty(server.Connected);
        Assert.Equal(0, server.D.Connections.Count);
      }
    }

    [Fact]
    public void IpdaemonRejectsUnknownIdAndBusyPort() {
      using (var server = new Server()) {
        var ex = Assert.Throws<IPWorksIpdaemonException>(() => server.D.SendLine("nope", "x"));
        // 126: no connection with that id.
        Assert.Equal(126, ex.Code);
        var other = Licensed.Pass(new Ipdaemon());
        other.LocalHost = "127.0.0.1";
        other.LocalPort = server.D.LocalPort;
        // Listening on a port already in use throws and leaves Listening false.
        Assert.Throws<IPWorksIpdaemonException>(() => other.Listening = true);
        Assert.False(other.Listening);
      }
    }

    [Fact]
    public void UdpportAndMcastRefuseSendWhileInactive() {
      var u = Licensed.Pass(new Udpport());
      u.RemoteHost = "127.0.0.1";
      u.RemotePort = 9;
      // 109: sending while not Active, for both Udpport and Mcast.
      Assert.Equal(109, Assert.Throws<IPWorksUdpportException>(() => u.DataToSend = "x").Code);
      var m = Licensed.Pass(new Mcast());
      m.RemoteHost = "239.1.2.3";
      Assert.Equal(109, Assert.Throws<IPWorksMcastException>(() => m.DataToSend = "x").Code);
    }
  }
}
