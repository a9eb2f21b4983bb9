using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using nsoftware.IPWorks;
using Xunit;

namespace IPWorks.Tests {
  // Peer (tests/peers/xmpp.sh): prosody on 127.0.0.1:18322, domain "localhost", no TLS, users
  // alice/alicepw and bob/bobpw, in-band registration open. Roster and presence tests use accounts
  // they register themselves and remove at the end, so runs leave nothing behind.
  // tests/peers/xmpp-digest.sh: ejabberd on 127.0.0.1:18323 (same domain and users) offers DIGEST-MD5.
  public class XmppTests {
    const int Port = 18322;

    /// <summary>
    /// The component is pumped with DoEvents on every pass so queued events can fire. The 15-second
    /// limit is longer than the 10-second component Timeout.
    /// </summary>
    static void WaitFor(Func<bool> done, Action pump, string what) {
      DateTime end = DateTime.UtcNow.AddSeconds(15);
      while (!done()) {
        Assert.True(DateTime.UtcNow < end, "timed out waiting for " + what);
        pump();
      }
    }

    // A component pointed at the peer, with the events it fires logged as text.
    class Client : IDisposable {
      public readonly nsoftware.IPWorks.Xmpp X = Licensed.Pass(new nsoftware.IPWorks.Xmpp());
      public readonly List<string> Log = new List<string>();
      public Client(int port = Port) {
        X.IMServer = "127.0.0.1";
        X.IMPort = port;
        X.ServerDomain = "localhost";
        X.Resource = "test";
        X.Timeout = 10;
        X.OnConnected += (s, e) => Add("connected " + e.StatusCode);
        X.OnConnectionStatus += (s, e) => Add("status " + e.ConnectionEvent);
        X.OnDisconnected += (s, e) => Add("disconnected");
        X.OnSync += (s, e) => Add("sync");
        X.OnPITrail += (s, e) => Add("pi " + e.Direction + " " + e.Pi);
        X.OnError += (s, e) => Add("error " + e.ErrorCode + " " + e.Description);
        X.OnPresence += (s, e) => Add("presence " + e.User + "@" + e.Domain + " " + e.Availability + " " + e.Status);
        X.OnBuddyUpdate += (s, e) => Add("buddy " + e.BuddyIdx);
      }
      /// <summary>
      /// All access to Log goes through its lock.
      /// </summary>
      public void Add(string entry) { lock (Log) Log.Add(entry); }
      public bool Has(Func<string, bool> match) { lock (Log) return Log.Exists(l => match(l)); }
      public void Expect(Func<string, bool> match, string what) { WaitFor(() => Has(match), X.DoEvents, what); }
      public void Clear() { lock (Log) Log.Clear(); }
      /// <summary>
      /// Errors from Disconnect are swallowed so that Dispose still runs.
      /// </summary>
      public void Dispose() { try { if (X.Connected) X.Disconnect(); } catch (IPWorksXmppException) {} X.Dispose(); }
    }

    static Client Connected(string user, string password) {
      var c = new Client();
      // Connect can return before the roster arrives, so callers wait for "sync" before using the
      // connection.
      c.X.Connect(user + "@localhost", password);
      c.Expect(l => l == "sync", "sync of " + user);
      return c;
    }

    // Registers a fresh account in-band through its registration fields (Register on a new
    // component, which connects for it).
    static string NewAccount() {
      // A random 12-hex-digit name avoids clashes with other accounts and other runs.
      string user = "t" + Guid.NewGuid().ToString("N").Substring(0, 12);
      using (var c = new Client()) {
        c.X.SetUserInfoField("username", user);
        c.X.SetUserInfoField("password", "pw1");
        c.X.Register("127.0.0.1");
      }
      return user;
    }

    static void Drop(Client c) {
      // The account is unregistered before disposal, so the server keeps nothing from the test.
      c.X.Unregister();
      c.Dispose();
    }

    [Theory]
    [InlineData("*", "mechanism='PLAIN'", Port)]
    [InlineData("SASL/PLAIN", "mechanism='PLAIN'", Port)]
    [InlineData("AuthIQ/Plaintext", "jabber:iq:auth", Port)]
    [InlineData("SASL/DIGEST-MD5", "mechanism='DIGEST-MD5'", 18323)]
    public void ConnectAuthenticatesSyncsAndDisconnects(string methods, string seen, int port) {
      var c = new Client(port);
      c.X.AuthMethods = methods;
      c.X.Connect("alice@localhost", "alicepw");
      Assert.True(c.X.Connected);
      c.Expect(l => l == "sync", "sync");
      Assert.True(c.Has(l => l == "connected 0"));
      Assert.True(c.Has(l => l == "status RemoteHostConnected"));
      // The direction-0 trail must show the chosen method, and the direction-1 trail must show
      // roster traffic.
      Assert.True(c.Has(l => l.StartsWith("pi 0 ") && l.Contains(seen)), seen);
      Assert.True(c.Has(l => l.StartsWith("pi 1 ") && l.Contains("jabber:iq:roster")));
      c.X.Disconnect();
      Assert.False(c.X.Connected);
      Assert.True(c.Has(l => l == "disconnected"));
    }

    [Theory]
    [InlineData("*", "wrong", 607)]
    [InlineData("SASL/DIGEST-MD5", "alicepw", 607)]   // the server offers no DIGEST-MD5
    [InlineData("AuthIQ/Digest", "alicepw", 607)]     // nor a jabber:iq:auth digest field
    // A refused jabber:iq:auth answer is an iq error, not the awaited result: it goes to OnError
    // and the login waits until Timeout.
    [InlineData("AuthIQ/Plaintext", "wrong", 201)]
    public void FailedLoginThrowsAndDisconnects(string methods, string password, int code) {
      var c = new Client();
      // The short Timeout bounds the 201 case, which only ends when Timeout runs out.
      c.X.Timeout = 3;
      c.X.AuthMethods = methods;
      var ex = Assert.ThrowsAny<IPWorksXmppException>(() => c.X.Connect("alice@localhost", password));
      Assert.Equal(code, ex.Code);
      Assert.False(c.X.Connected);
      // Only the refused jabber:iq:auth answer reaches OnError, as error 600.
      Assert.Equal(code == 201, c.Has(l => l.StartsWith("error 600 ")));
    }

    const string Html = "<html xmlns='http://jabber.org/protocol/xhtml-im'><body xmlns='http://www.w3.org/1999/xhtml'><b>hello</b> bob</body></html>";

    // With ParseHTML the plain text of MessageHTML becomes the message body.
    [Theory]
    [InlineData(false, "hello bob")]
    [InlineData(true, null)]
    public void MessageArrivesAtOtherAccount(bool parseHtml, string text) {
      using (var alice = Connected("alice", "alicepw"))
      using (var bob = Connected("bob", "bobpw")) {
        var got = new List<XmppMessageInEventArgs>();
        bob.X.OnMessageIn += (s, e) => { lock (got) got.Add(e); };
        alice.X.Config("ParseHTML=" + parseHtml);
        // Subject and thread contain "&" and "<", which must arrive unchanged through XML
        // escaping.
        alice.X.MessageSubject = "Q&A <draft>";
        alice.X.MessageThread = "Q&A <draft>";
        alice.X.MessageType = XmppMessageTypes.mtChat;
        alice.X.MessageHTML = Html;
        // When text is null, MessageText is left unset. The received body "hello bob" then has to
        // come from the HTML "<b>hello</b> bob".
        if (text != null) alice.X.MessageText = text;
        string id = alice.X.SendMessage("bob@localhost/test");
        WaitFor(() => { lock (got) return got.Count > 0; }, bob.X.DoEvents, "message");
        var m = got[0];
        Assert.Equal(id, m.MessageId);
        Assert.Equal("alice", m.From);
        Assert.Equal("localhost", m.Domain);
        Assert.Equal("test", m.Resource);
        Assert.Equal((int)XmppMessageTypes.mtChat, m.MessageType);
        Assert.Equal("Q&A <draft>", m.Subject);
        Assert.Equal("Q&A <draft>", m.MessageThread);
        Assert.Equal("hello bob", m.MessageText);
        Assert.StartsWith("<html", m.MessageHTML);
        Assert.Contains("<b>hello</b> bob", m.MessageHTML);
      }
    }

    [Fact]
    public void RosterSubscriptionAndPresence() {
      // Fresh accounts give both sides an empty roster and no existing subscriptions.
      string u1 = NewAccount(), u2 = NewAccount();
      var a = Connected(u1, "pw1");
      var b = Connected(u2, "pw1");
      try {
        var requests = new List<string>();
        b.X.OnSubscriptionRequest += (s, e) => { requests.Add(e.From + "@" + e.Domain); e.Accept = true; };
        a.X.Add(u2 + "@localhost", "Bee", "Friends");
        a.Expect(l => l.StartsWith("buddy "), "buddy update");
        a.X.SubscribeTo(u2 + "@localhost");
        WaitFor(() => requests.Count > 0, b.X.DoEvents, "subscription request");
        Assert.Equal(u1 + "@localhost", requests[0]);
        // Presence is seen only once b accepts. The availability logged here is 1, and 2 after
        // ChangePresence with pcAway.
        a.Expect(l => l.StartsWith("presence " + u2 + "@localhost 1"), "presence of " + u2);
        Assert.Single(a.X.Buddies);
        Assert.Equal(u2 + "@localhost", a.X.Buddies[0].Id);
        Assert.Equal("Bee", a.X.Buddies[0].RealName);
        Assert.Equal("Friends", a.X.Buddies[0].Group);

        a.Clear();
        b.X.ChangePresence((int)XmppPresences.pcAway, "R&D <lab>");
        a.Expect(l => l == "presence " + u2 + "@localhost 2 R&D <lab>", "away");
        a.Clear();
        a.X.ProbePresence(u2 + "@localhost");
        a.Expect(l => l == "presence " + u2 + "@localhost 2 R&D <lab>", "probe answer");

        // Fetching the roster again must end in "sync" without adding a second entry for the same
        // buddy.
        a.X.RetrieveRoster();
        a.Expect(l => l == "sync", "roster");
        Assert.Single(a.X.Buddies);

        // b cancels a's subscription: a is told b is gone and its roster item loses "to".
        Assert.Equal(XMPPBuddySubscriptions.stTo, a.X.Buddies[0].Subscription);
        a.Clear();
        b.X.Cancel(u1 + "@localhost");
        a.Expect(l => l.StartsWith("presence " + u2 + "@localhost 0"), "cancelled subscription");
        // The roster change can arrive after the presence, so Subscription is polled rather than
        // read once.
        WaitFor(() => a.X.Buddies[0].Subscription == XMPPBuddySubscriptions.stNone, a.X.DoEvents, "subscription none");

        a.Clear();
        a.X.UnsubscribeTo(u2 + "@localhost");
        a.Expect(l => l.StartsWith("buddy "), "update after unsubscribe");
        a.X.Remove(u2 + "@localhost", "", "");
        WaitFor(() => a.X.Buddies.Count == 0, a.X.DoEvents, "buddy removed");
      } finally {
        Drop(a);
        Drop(b);
      }
    }

    [Fact]
    public void RefusedSubscriptionLeavesNoPresence() {
      string u1 = NewAccount(), u2 = NewAccount();
      var a = Connected(u1, "pw1");
      var b = Connected(u2, "pw1");
      try {
        bool asked = false;
        b.X.OnSubscriptionRequest += (s, e) => { asked = true; e.Accept = false; };
        a.X.SubscribeTo(u2 + "@localhost");
        WaitFor(() => asked, b.X.DoEvents, "subscription request");
        a.Expect(l => l.StartsWith("presence " + u2 + "@localhost 0"), "unsubscribed");
        Assert.False(a.Has(l => l.StartsWith("presence " + u2 + "@localhost 1")));
      } finally {
        Drop(a);
        Drop(b);
      }
    }

    [Fact]
    public void RegisterChangePasswordAndUnregister() {
      using (var q = new Client()) {
        q.X.QueryRegister("127.0.0.1");
        Assert.False(q.X.Connected);
        Assert.True(q.X.UserInfo.ContainsKey("username"));
        Assert.True(q.X.UserInfo.ContainsKey("password"));
      }
      string user = NewAccount();
      using (var c = Connected(user, "pw1")) {
        c.X.ChangePassword("pw2");
      }
      // After ChangePassword the old password is refused with 607.
      Assert.Equal(607, Assert.ThrowsAny<IPWorksXmppException>(() => Connected(user, "pw1")).Code);
      var d = Connected(user, "pw2");
      d.X.Unregister();
      Assert.False(d.X.Connected);
      Assert.Equal(607, Assert.ThrowsAny<IPWorksXmppException>(() => Connected(user, "pw2")).Code);
    }

    [Fact]
    public void RegisteringATakenNameFails() {
      using (var c = new Client()) {
        c.X.User = "alice";
        c.X.Password = "other";
        Assert.ThrowsAny<IPWorksXmppException>(() => c.X.Register("127.0.0.1"));
      }
      // alice can still log in with alicepw, which shows the failed Register left her password
      // unchanged.
      using (var c = Connected("alice", "alicepw")) {}
    }

    // Sent from a stream to a stream, or from LocalFile into LocalDirectory.
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void FileGoesToOtherAccountInBand(bool files) {
      byte[] content = new byte[10000];
      // A fixed seed makes the 10000 bytes the same on every run.
      new Random(7).NextBytes(content);
      string dir = Path.Combine(Path.GetTempPath(), "xmpp-" + Guid.NewGuid().ToString("N")), inDir = Path.Combine(dir, "in");
      Directory.CreateDirectory(inDir);
      File.WriteAllBytes(Path.Combine(dir, "data.bin"), content);
      using (var alice = Connected("alice", "alicepw"))
      using (var bob = Connected("bob", "bobpw")) {
        var received = new MemoryStream();
        if (files) bob.X.LocalDirectory = inDir; else bob.X.SetReceiveStream(received);
        var log = new List<string>();
        bob.X.OnStartTransfer += (s, e) => { log.Add("bob start " + e.Direction + " " + e.User + " " + e.Filename + " " + e.Size); e.Accept = true; };
        bob.X.OnEndTransfer += (s, e) => log.Add("bob end " + e.Success);
        alice.X.OnStartTransfer += (s, e) => log.Add("alice start " + e.Direction + " " + e.Filename);
        alice.X.OnTransfer += (s, e) => log.Add("alice transfer " + e.BytesTransferred);
        alice.X.OnEndTransfer += (s, e) => log.Add("alice end " + e.Success);
        if (files) alice.X.LocalFile = Path.Combine(dir, "data.bin"); else alice.X.SetSendStream(new MemoryStream(content), "data.bin");
        alice.X.SendFile("bob@localhost/test");
        // Both sides are pumped because the transfer needs events from both. The timeout message
        // includes the log collected so far.
        WaitFor(() => log.Contains("bob end True") && log.Contains("alice end True"), () => { alice.X.DoEvents(); bob.X.DoEvents(); }, "end of transfer: " + string.Join(", ", log));
        Assert.Contains("alice start 0 data.bin", log);
        // The receiver sees direction 1, the sender's user name and the full size of 10000.
        Assert.Contains("bob start 1 alice data.bin 10000", log);
        Assert.Contains("alice transfer 10000", log);
        Assert.Equal(content, files ? File.ReadAllBytes(Path.Combine(inDir, "data.bin")) : received.ToArray());
      }
      Directory.Delete(dir, true);
    }

    [Fact]
    public void RefusedFileEndsUnsuccessfully() {
      using (var alice = Connected("alice", "alicepw"))
      using (var bob = Connected("bob", "bobpw")) {
        var log = new List<string>();
        bob.X.OnStartTransfer += (s, e) => e.Accept = false;
        alice.X.OnEndTransfer += (s, e) => log.Add("alice end " + e.Success);
        alice.X.SetSendStream(new MemoryStream(new byte[100]), "no.bin");
        alice.X.SendFile("bob@localhost/test");
        WaitFor(() => log.Count > 0, () => { alice.X.DoEvents(); bob.X.DoEvents(); }, "end of transfer");
        // A refused offer still ends the transfer on the sender's side, with Success False.
        Assert.Equal("alice end False", log[0]);
      }
    }

    // prosody answers ping; it has no jabber:iq:version module loaded, so that query gets an
    // error, which OnIQ shows and OnError reports.
    [Theory]
    [InlineData("<ping xmlns='urn:xmpp:ping'/>", "result")]
    [InlineData("<query xmlns='jabber:iq:version'/>", "error")]
    public void RawCommandAnswerFiresIQ(string payload, string type) {
      using (var c = Connected("alice", "alicepw")) {
        var iqs = new List<string>();
        c.X.OnIQ += (s, e) => { lock (iqs) iqs.Add(e.Id + " " + e.IqType + " " + e.From + " " + e.Iq); };
        c.X.SendCommand("<iq type='get' id='v1' to='localhost'>" + payload + "</iq>");
        // The answer is matched by the id 'v1' sent in the command.
        WaitFor(() => { lock (iqs) return iqs.Exists(i => i.StartsWith("v1 " + type + " localhost <iq")); }, c.X.DoEvents, "answer");
        Assert.Equal(type == "error", c.Has(l => l.StartsWith("error 600 ")));
      }
    }
  }
}
