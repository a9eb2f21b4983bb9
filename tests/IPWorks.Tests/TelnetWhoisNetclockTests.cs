using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using nsoftware.IPWorks;
using Xunit;

namespace IPWorks.Tests {
  // Peers (tests/peers/telnetwhoisnetclock.sh): telnetd on TCP 17023 (user twuser/twpass), RFC 868
  // time on UDP 17037, chronyd SNTP on UDP 17123, the whois stand-in on TCP 17043.
  public class TelnetWhoisNetclockTests {
    const string Host = "127.0.0.1";
    const int TelnetPort = 17023, TimePort = 17037, SntpPort = 17123, WhoisPort = 17043;

    static void WaitFor(Func<bool> done, Action pump, string what) {
      DateTime end = DateTime.UtcNow.AddSeconds(15);
      while (!done()) {
        Assert.True(DateTime.UtcNow < end, "timed out waiting for " + what);
        pump();
      }
    }

    static int ClosedPort() {
      var l = new TcpListener(IPAddress.Loopback, 0);
      l.Start();
      int port = ((IPEndPoint) l.LocalEndpoint).Port;
      l.Stop();
      return port;
    }

    // A telnet session whose received text collects in Text; negotiation events go to Log as
    // "DO 24", "WILL 3", "SB 24 1", "CMD 242".
    static readonly Encoding Latin1 = Encoding.GetEncoding(28591);

    class Session {
      public readonly Telnet T = Licensed.Pass(new Telnet());
      readonly StringBuilder text = new StringBuilder();
      public readonly List<string> Log = new List<string>();
      public Session(int timeout) {
        T.RemotePort = TelnetPort;
        T.Timeout = timeout;
        T.OnDataIn += (s, e) => { lock (text) text.Append(Latin1.GetString(e.TextB)); };
        T.OnDo += (s, e) => Add("DO " + e.OptionCode);
        T.OnDont += (s, e) => Add("DONT " + e.OptionCode);
        T.OnWill += (s, e) => Add("WILL " + e.OptionCode);
        T.OnWont += (s, e) => Add("WONT " + e.OptionCode);
        T.OnCommand += (s, e) => Add("CMD " + e.CommandCode);
        T.OnSubOption += (s, e) => Add("SB " + string.Join(" ", e.SubOptionB));
      }
      void Add(string entry) { lock (Log) Log.Add(entry); }
      public string Text { get { lock (text) return text.ToString(); } }
      public void Expect(string entry) { WaitFor(() => { lock (Log) return Log.Contains(entry); }, T.DoEvents, entry); }
      public void ExpectText(string part) { WaitFor(() => Text.Contains(part), T.DoEvents, "\"" + part + "\" in " + Text); }
    }

    [Fact]
    public void TelnetConnectsAndDisconnects() {
      var s = new Session(0);
      var events = new List<string>();
      // The events come on the connection's own thread: the list is read and written under a lock.
      s.T.OnConnected += (o, e) => { lock (events) events.Add("connected " + e.StatusCode); };
      s.T.OnConnectionStatus += (o, e) => { lock (events) events.Add(e.ConnectionEvent); };
      s.T.OnDisconnected += (o, e) => { lock (events) events.Add("disconnected"); };
      s.T.Connect(Host);   // Timeout 0: the connection completes in the background
      // Connected turns true just before the connect events are raised: wait for both.
      WaitFor(() => { if (!s.T.Connected) return false; lock (events) return events.Contains("connected 0"); }, s.T.DoEvents, "Connected");
      lock (events) {
        Assert.Contains("connected 0", events);
        Assert.Contains("RemoteHostConnected", events);
      }
      s.T.Disconnect();
      Assert.False(s.T.Connected);
      lock (events) Assert.Equal("disconnected", events[events.Count - 1]);
    }

    [Fact]
    public void TelnetRefusedConnectionThrows() {
      var s = new Session(5);
      s.T.RemotePort = ClosedPort();
      Assert.ThrowsAny<IPWorksException>(() => s.T.Connect(Host));
      Assert.False(s.T.Connected);
    }

    [Fact]
    public void TelnetNegotiatesOptions() {
      var s = new Session(10);
      s.T.Connect(Host);
      s.Expect("DO 39");              // telnetd offers authentication and asks for terminal details
      s.T.DontOption = 37;
      s.T.DontOption = 38;
      foreach (int option in new[] { 32, 35, 39, 36 }) s.T.WontOption = option;
      s.T.WillOption = 24;
      s.Expect("SB 24 1");            // TTYPE SEND, once every answer is in
      s.T.DoSubOptionB = new byte[] { 24, 0, (byte) 'V', (byte) 'T', (byte) '1', (byte) '0', (byte) '0' };
      s.T.WillOption = 98;            // an option telnetd does not know
      s.Expect("DONT 98");
      s.T.DoOption = 99;
      s.Expect("WONT 99");
      s.T.Command = 246;              // IAC AYT
      s.ExpectText("[Yes]");
      s.T.Command = 245;              // IAC AO: telnetd answers with IAC DM, its IAC sent urgent
      s.T.Command = 246;              // (the DM follows with the next output)
      s.Expect("CMD 242");
      s.T.Disconnect();
    }

    [Fact]
    public void TelnetLogsInAndExchangesData() {
      var s = new Session(10);
      // Refuse every option, so telnetd goes on to the login prompt.
      s.T.OnDo += (o, e) => s.T.WontOption = e.OptionCode;
      s.T.OnWill += (o, e) => s.T.DontOption = e.OptionCode;
      bool closed = false;
      s.T.OnDisconnected += (o, e) => closed = true;
      s.T.Connect(Host);
      s.ExpectText("login:");
      s.T.DataToSend = "twuser\r\n";
      s.ExpectText("Password:");
      s.T.Send(Encoding.ASCII.GetBytes("twpass\r\n"));
      s.ExpectText("$ ");
      s.T.DataToSend = "echo tw9-$((6*7))\r\n";
      s.ExpectText("tw9-42");
      s.T.SetDataToSend(Encoding.ASCII.GetBytes("xxecho tw9-$((6*8))\r\nxx"), 2, 19);
      Assert.Equal(19, s.T.BytesSent);
      s.ExpectText("tw9-48");
      s.T.UrgentData = "echo tw9-$((6*9))\r\n";
      s.ExpectText("tw9-54");
      s.T.DataToSend = "printf 'a\\377b\\n'\r\n";   // telnetd sends the 0xFF byte as IAC IAC
      s.ExpectText("a\u00ffb");
      s.T.DataToSend = "exit\r\n";
      WaitFor(() => closed, s.T.DoEvents, "the server to close");
      Assert.False(s.T.Connected);
    }

    [Fact]
    public void TelnetTransparentPassesCommandsAsData() {
      var s = new Session(10);
      s.T.Transparent = true;
      s.T.Connect(Host);
      WaitFor(() => s.Text.Length > 0, s.T.DoEvents, "data");
      Assert.Equal('\xff', s.Text[0]);
      lock (s.Log) Assert.Empty(s.Log);
      s.T.Disconnect();
    }

    // A session connected to a listener of the test itself; returns the accepted peer.
    static Socket Peer(Session s) {
      var l = new TcpListener(IPAddress.Loopback, 0);
      l.Start();
      s.T.RemotePort = ((IPEndPoint) l.LocalEndpoint).Port;
      s.T.Connect(Host);
      Socket peer = l.AcceptSocket();
      l.Stop();
      peer.ReceiveTimeout = 5000;
      return peer;
    }

    [Fact]
    public void TelnetWithoutLingerResetsOnDisconnect() {
      var s = new Session(5);
      s.T.Linger = false;
      using (Socket peer = Peer(s)) {
        s.T.Disconnect();
        var ex = Assert.Throws<SocketException>(() => peer.Receive(new byte[1]));
        Assert.Equal(SocketError.ConnectionReset, ex.SocketErrorCode);
      }
    }

    [Fact]
    public void TelnetSendsUrgentDataOutOfBand() {
      var s = new Session(5);
      using (Socket peer = Peer(s)) {
        s.T.UrgentData = "U1!";
        byte[] b = new byte[8];
        Assert.Equal(2, peer.Receive(b));   // TCP marks the last byte urgent: "U1" comes in line
        Assert.Equal(1, peer.Receive(b, SocketFlags.OutOfBand));
        Assert.Equal((byte) '!', b[0]);
        s.T.Disconnect();
      }
    }

    [Fact]
    public void TelnetSubOptionSplitAcrossReadsIsOneEvent() {
      var s = new Session(5);
      using (Socket peer = Peer(s)) {
        peer.Send(new byte[] { 255, 250, 24, 1 });   // IAC SB TTYPE SEND, then a pause
        System.Threading.Thread.Sleep(500);
        s.T.DoEvents();
        peer.Send(new byte[] { 255, 240, (byte) 'o', (byte) 'k' });   // IAC SE, then text
        s.ExpectText("ok");
        s.Expect("SB 24 1");
        Assert.Equal("ok", s.Text);
        s.T.Disconnect();
      }
    }

    static Whois NewWhois(List<string> errors) {
      var w = Licensed.Pass(new Whois());
      w.ServerPort = WhoisPort;
      w.Timeout = 10;
      w.OnError += (o, e) => errors.Add(e.ErrorCode + " " + e.Description);
      return w;
    }

    // stubs/servers/whois_server.py: the registry on 127.0.0.1 and the registrar on 127.0.0.2,
    // both on WhoisPort, answering from stubs/servers/whois_records.txt.
    const string Registrar = "127.0.0.2";

    [Theory]
    [InlineData("example.test", "Domain Name: example.test\r\nRegistrar: Example Registrar, Inc.\r\n" +
      "Registrant Name: Test Owner\r\nRegistrant Email: owner@example.test\r\nAdmin Email: hostmaster@example.test\r\n" +
      "Name Server: ns1.example.test\r\nCreation Date: 2001-02-03\r\n")]
    [InlineData("nosuch.test", "No match for \"NOSUCH.TEST\".\r\n")]
    public void WhoisQueriesExplicitServer(string domain, string info) {
      var errors = new List<string>();
      var w = NewWhois(errors);
      int connected = 0, disconnected = 0;
      w.OnConnected += (o, e) => { if (e.StatusCode == 0) connected++; };
      w.OnDisconnected += (o, e) => disconnected++;
      w.Server = Registrar;
      w.Query(domain);
      Assert.Equal(info, w.DomainInfo);
      Assert.Equal(1, connected);
      Assert.Equal(1, disconnected);
      Assert.True(w.Idle);
      Assert.Empty(errors);
    }

    [Fact]
    public void WhoisFollowsDefaultServerReferral() {
      var errors = new List<string>();
      var w = NewWhois(errors);
      w.DefaultServer = Host;   // the registry: answers "domain X" with a Registrar WHOIS Server: line
      w.Query("example.test");
      Assert.Equal(Registrar, w.Server);
      Assert.StartsWith("Domain Name: example.test\r\nRegistrar: Example Registrar, Inc.\r\nRegistrant Name: Test Owner", w.DomainInfo);
      Assert.DoesNotContain("Registry Domain ID", w.DomainInfo);
    }

    [Fact]
    public void WhoisWithoutReferralAsksForServer() {
      var w = NewWhois(new List<string>());
      w.DefaultServer = Host;   // the registry holds no such name: no referral
      var ex = Assert.Throws<IPWorksWhoisException>(() => w.Query("nosuch.test"));
      Assert.Equal(125, ex.Code);
      Assert.Equal("", w.Server);
    }

    [Fact]
    public void WhoisReportsRefusedConnection() {
      var errors = new List<string>();
      var w = NewWhois(errors);
      w.Server = Host;
      w.ServerPort = ClosedPort();
      var ex = Assert.Throws<IPWorksWhoisException>(() => w.Query("example.test"));
      Assert.Equal((int) SocketError.ConnectionRefused, ex.Code);
      Assert.Single(errors);
      Assert.True(w.Idle);
    }

    static Netclock NewNetclock(NetclockProtocols protocol, int port) {
      var n = Licensed.Pass(new Netclock());
      n.Protocol = protocol;
      n.TimeServer = Host;
      n.TimePort = port;
      n.Timeout = 5;
      return n;
    }

    static DateTime Parse(string s) {
      return DateTime.ParseExact(s, new[] { "MM/dd/yyyy HH:mm:ss", "MM/dd/yyyy HH:mm:ss.ffff" },
        System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None);
    }

    [Theory]
    [InlineData(NetclockProtocols.tpTime, TimePort)]
    [InlineData(NetclockProtocols.tpSNTP, SntpPort)]
    public void NetclockGetsTime(NetclockProtocols protocol, int port) {
      var n = NewNetclock(protocol, port);
      n.GetTime();
      Assert.InRange((Parse(n.ServerTime) - DateTime.UtcNow).TotalSeconds, -3, 3);
      Assert.InRange((Parse(n.LocalTime) - DateTime.Now).TotalSeconds, -3, 3);
      Assert.True(n.Idle);
    }

    [Fact]
    public void NetclockSntpReturnsSecondsFraction() {
      var n = NewNetclock(NetclockProtocols.tpSNTP, SntpPort);
      n.Config("ReturnSecondsFraction=true");
      n.GetTime();
      Assert.Matches(@"^\d\d/\d\d/\d{4} \d\d:\d\d:\d\d\.\d{4}$", n.ServerTime);
    }

    [Fact]
    public void NetclockGetAndSetTimeHandsTheServerTimeOn() {
      var n = NewNetclock(NetclockProtocols.tpTime, TimePort);
      n.GetAndSetTime();
      var set = nsoftware.Sys.Internal.Public.CSystemTime.LastSet;
      Assert.InRange((set - DateTime.Now).Duration().TotalSeconds, 0, 3);
      Assert.True(n.Idle);
    }

    [Fact]
    public void NetclockTimesOutWithoutAnswer() {
      var n = NewNetclock(NetclockProtocols.tpTime, ClosedPort());
      n.Timeout = 1;
      var ex = Assert.Throws<IPWorksNetclockException>(() => n.GetTime());
      Assert.Equal(201, ex.Code);
      Assert.True(n.Idle);
    }
  }
}
