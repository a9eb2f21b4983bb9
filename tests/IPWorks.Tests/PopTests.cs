using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using nsoftware.IPWorks;
using Xunit;

namespace IPWorks.Tests {
  // Peer (tests/peers/pop.sh): dovecot-pop3d on 127.0.0.1:18110. User pop/secret holds three seeded
  // messages (sizes 269, 88, 206) that these tests only read; user drop/secret gets messages the
  // tests write into its maildir, to delete them.
  public class PopTests {
    const string Host = "127.0.0.1";
    const int Port = 18110;
    const string DropDir = "/tmp/ipworks-dovecot/mail/drop/new";

    static Pop NewPop(string user = "pop", string password = "secret") {
      var p = Licensed.Pass(new Pop());
      p.MailServer = Host;
      p.MailPort = Port;
      p.User = user;
      p.Password = password;
      return p;
    }

    [Theory]
    [InlineData(PopAuthMechanisms.amUserPassword, "0 USER pop")]
    [InlineData(PopAuthMechanisms.amAPOP, "0 APOP pop ")]
    [InlineData(PopAuthMechanisms.amCRAMMD5, "0 AUTH CRAM-MD5")]
    [InlineData(PopAuthMechanisms.amSASLPlain, "0 AUTH PLAIN")]
    [InlineData(PopAuthMechanisms.amSASLDigestMD5, "0 AUTH DIGEST-MD5")]
    public void ConnectLogsOnReadsMailboxAndDisconnectQuits(PopAuthMechanisms mechanism, string sent) {
      var p = NewPop();
      p.AuthMechanism = mechanism;
      var trail = new List<string>();
      var status = new List<string>();
      p.OnPITrail += (o, e) => trail.Add(e.Direction + " " + e.Message);
      p.OnConnectionStatus += (o, e) => { lock (status) status.Add(e.ConnectionEvent); };
      p.Connect();
      Assert.True(p.Connected);
      Assert.Equal(3, p.MessageCount);
      // 269 + 88 + 206 = 563, the three seeded messages.
      Assert.Equal(563L, p.TotalSize);
      Assert.Contains(trail, t => t.StartsWith(sent));
      p.Disconnect();
      Assert.False(p.Connected);
      Assert.StartsWith("+OK", p.LastReply);
      // QUIT is second to last because the server's final reply follows it.
      Assert.Equal("0 QUIT", trail[trail.Count - 2]);
      string[] seen;
      lock (status) seen = status.ToArray();
      Assert.Equal(new[] { "RemoteHostConnected", "RemoteHostDisconnected" }, seen);
    }

    [Fact]
    public void WrongPasswordFailsAndLeavesDisconnected() {
      // The same object can log on again after a refused password.
      var p = NewPop(password: "wrong");
      var e = Assert.Throws<IPWorksPopException>(() => p.Connect());
      Assert.Contains("-ERR", e.Message);
      Assert.False(p.Connected);
      p.Password = "secret";
      p.Connect();
      Assert.Equal(3, p.MessageCount);
      p.Disconnect();
    }

    [Fact]
    public void ListsSizesAndUIDs() {
      var p = NewPop();
      var sizes = new List<string>();
      var uids = new Dictionary<int, string>();
      p.OnMessageList += (o, e) => {
        // Both listings raise OnMessageList. Size listing leaves MessageUID empty. UID listing
        // fills it and reports size 0, which 749 checks.
        if (e.MessageUID.Length > 0) uids[e.MessageNumber] = e.MessageUID + "/" + e.MessageSize;
        else sizes.Add(e.MessageNumber + ":" + e.MessageSize);
      };
      p.Connect();
      p.ListMessageSizes();
      p.ListMessageUIDs();
      Assert.Equal(new[] { "1:269", "2:88", "3:206" }, sizes);
      Assert.Equal(3, uids.Values.Distinct().Count());
      Assert.All(uids.Values, u => Assert.EndsWith("/0", u));
      p.MessageNumber = 2;
      p.Retrieve();
      // Retrieve fills MessageUID, which matches the UID listing for message 2.
      Assert.Equal(uids[2], p.MessageUID + "/0");
      p.Disconnect();
    }

    [Fact]
    public void RetrieveFillsMessageFieldsAndEvents() {
      var p = NewPop();
      var headers = new List<string>();
      var events = new List<string>();
      long last = 0;
      int percent = 0;
      p.OnHeader += (o, e) => headers.Add(e.Field);
      p.OnStartTransfer += (o, e) => events.Add("start " + e.Direction);
      p.OnTransfer += (o, e) => { last = e.BytesTransferred; percent = e.PercentDone; };
      p.OnEndTransfer += (o, e) => events.Add("end " + e.Direction);
      p.Connect();
      p.MessageNumber = 1;
      p.Retrieve();
      Assert.Equal("Line one\r\n.dot line\r\nLine three\r\n", p.MessageText);
      Assert.Equal(p.MessageText, p.Message);
      // The quoted display name keeps its comma inside one address.
      Assert.Equal("\"Doe, John\" <john@example.test>", p.MessageFrom);
      Assert.Equal("pop@example.test, \"Ann\" <ann@example.test>", p.MessageTo);
      Assert.Equal("cc@example.test", p.MessageCc);
      Assert.Equal("replies@example.test", p.MessageReplyTo);
      Assert.Equal("First message", p.MessageSubject);
      Assert.Equal("Tue, 01 Jan 2019 10:00:00 +0200", p.MessageDate);
      Assert.Equal(269, p.MessageSize);
      Assert.NotEqual("", p.MessageUID);
      Assert.StartsWith("From: \"Doe, John\"", p.MessageHeadersString);
      Assert.Contains(" part two\r\n", p.MessageHeadersString);
      Assert.Equal(new[] { "From", "To", "Cc", "Reply-To", "Subject", "Date", "X-Folded" }, headers);
      Assert.Equal(headers, p.MessageHeaders.Select(h => h.Field));
      Assert.Contains("part two", p.MessageHeaders[6].Value);
      // Recipients come from To and Cc only; Reply-To is not listed.
      Assert.Equal(new[] { "pop@example.test/rtTo", "ann@example.test/rtTo", "cc@example.test/rtCc" },
        p.MessageRecipients.Select(r => r.Address + "/" + r.RecipientType));
      Assert.Equal("Ann", p.MessageRecipients[1].Name);
      Assert.Equal(new[] { "start 1", "end 1" }, events);
      // The last OnTransfer reports the full 269 bytes, equal to MessageSize.
      Assert.Equal(269L, last);
      Assert.Equal(100, percent);
      p.Disconnect();
    }

    // A stream the caller passes stays open after Retrieve.
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void RetrieveWritesToFileOrStreamWithHeaders(bool toStream) {
      var p = NewPop();
      p.IncludeHeaders = true;
      string path = Path.Combine(Path.GetTempPath(), "pop12-" + Guid.NewGuid().ToString("N") + ".eml");
      // ReadWrite access so the same stream can be rewound and read back at 810.
      var stream = toStream ? new FileStream(path, FileMode.Create, FileAccess.ReadWrite) : null;
      if (toStream) p.SetMessageStream(stream); else p.LocalFile = path;
      p.Connect();
      p.MessageNumber = 2;
      p.Retrieve();
      p.Disconnect();
      string got;
      if (toStream) {
        stream.Position = 0;
        got = new StreamReader(stream).ReadToEnd();
        stream.Close();
      } else got = File.ReadAllText(path);
      File.Delete(path);
      Assert.Equal("From: sender@example.test\r\nTo: pop@example.test\r\nSubject: Second message\r\n\r\nShort body\r\n", got);
      // With output sent to a file or stream, MessageText stays empty while header fields are
      // still filled.
      Assert.Equal("", p.MessageText);
      Assert.Equal("Second message", p.MessageSubject);
    }

    [Fact]
    public void RetrieveHeadersAndMaxLinesUseTop() {
      var p = NewPop();
      var trail = new List<string>();
      p.OnPITrail += (o, e) => { if (e.Direction == 0) trail.Add(e.Message); };
      p.Connect();
      p.MessageNumber = 2;
      // Message 2's body stays in MessageText; RetrieveHeaders of message 3 does not replace it
      // (see 832).
      p.Retrieve();
      p.MessageNumber = 3;
      p.RetrieveHeaders();
      // TOP with 0 lines asks for headers only.
      Assert.Contains("TOP 3 0", trail);
      Assert.Equal("Third message", p.MessageSubject);
      Assert.Equal("Short body\r\n", p.MessageText);
      p.MaxLines = 2;
      p.Retrieve();
      // A non-zero MaxLines makes Retrieve send TOP with that count instead of RETR.
      Assert.Contains("TOP 3 2", trail);
      Assert.Equal("Body line 1\r\nBody line 2\r\n", p.MessageText);
      p.Disconnect();
    }

    // Seeds a message for drop and returns the mailbox's message count once it is there.
    static int SeedDrop(Pop p) {
      // A unique maildir name from ticks and a GUID, so repeated runs never collide. The server
      // picks the file up at the next logon.
      File.WriteAllText(Path.Combine(DropDir, DateTime.UtcNow.Ticks + ".M1P" + Guid.NewGuid().ToString("N") + ".test"),
        "From: a@example.test\nSubject: to delete\n\nbody\n");
      p.Connect();
      return p.MessageCount;
    }

    [Fact]
    public void DeleteIsUndoneByResetAndCommittedByQuit() {
      var p = NewPop("drop");
      int n = SeedDrop(p);
      Assert.True(n >= 1);
      p.MessageNumber = n;
      p.Delete();
      // RSET clears the deletion mark, so the QUIT at 856 removes nothing.
      p.Reset();
      p.Disconnect();
      p.Connect();
      Assert.Equal(n, p.MessageCount);
      p.MessageNumber = n;
      p.Delete();
      // A message marked deleted can no longer be retrieved in the same session.
      Assert.Throws<IPWorksPopException>(() => p.Retrieve());
      p.Disconnect();
      p.Connect();
      // QUIT committed the deletion made at 860.
      Assert.Equal(n - 1, p.MessageCount);
      p.Disconnect();
    }

    [Fact]
    public void CommandSendsRawLineAndKeepsReply() {
      var p = NewPop();
      p.Connect();
      p.Command = "NOOP";
      Assert.Equal("+OK", p.LastReply);
      p.Command = "BOGUS";
      Assert.StartsWith("-ERR", p.LastReply);
      // An -ERR reply to a raw command neither throws nor disconnects.
      Assert.True(p.Connected);
      p.Disconnect();
    }

    [Fact]
    public void HandlerErrorsAndInterruptStopRetrieve() {
      var p = NewPop();
      var errors = new List<string>();
      p.OnError += (o, e) => errors.Add(e.Description);
      // A handler exception becomes an IPWorksPopException carrying its text, is also reported
      // through OnError, and leaves the session connected.
      p.OnHeader += (o, e) => { if (e.Field == "Subject") throw new InvalidOperationException("boom"); };
      p.Connect();
      var e1 = Assert.Throws<IPWorksPopException>(() => p.Retrieve());
      Assert.Contains("boom", e1.Message);
      Assert.Contains(errors, d => d.Contains("boom"));
      Assert.True(p.Connected);
      // Interrupt from inside OnTransfer aborts the retrieve and drops the connection.
      p.OnTransfer += (o, e) => p.Interrupt();
      Assert.Throws<IPWorksPopException>(() => p.Retrieve());
      Assert.False(p.Connected);
    }

    [Theory]
    [InlineData("Tue, 01 Jan 2019 10:00:00 +0200", "2019-01-01T08:00:00")]
    [InlineData("1 Jan 2019 10:00:00 -0130", "2019-01-01T11:30:00")]
    [InlineData("Mon, 31 Dec 18 20:15 PST", "2019-01-01T04:15:00")]
    [InlineData("Wed, 3 Jul 2019 12:00:00 GMT (UTC)", "2019-07-03T12:00:00")]
    [InlineData("Wed, 3 Jul 2019 08:00:00 EDT", "2019-07-03T12:00:00")]
    public void LocalizeDateGivesSameInstantInLocalTime(string date, string utc) {
      string s = Licensed.Pass(new Pop()).LocalizeDate(date);
      // "ddd, dd MMM yyyy HH:mm:ss +hhmm" in the local zone.
      var local = DateTimeOffset.ParseExact(s.Insert(s.Length - 2, ":"), "ddd, dd MMM yyyy HH:mm:ss zzz", CultureInfo.InvariantCulture);
      Assert.Equal(DateTime.Parse(utc, CultureInfo.InvariantCulture), local.UtcDateTime);
      // The offset must be the local zone's offset at that instant, not the offset the input
      // carried.
      Assert.Equal(TimeZoneInfo.Local.GetUtcOffset(local.UtcDateTime), local.Offset);
    }

    [Fact]
    public void LocalizeDateRejectsText() {
      Assert.Throws<IPWorksPopException>(() => Licensed.Pass(new Pop()).LocalizeDate("not a date"));
    }
  }
}
