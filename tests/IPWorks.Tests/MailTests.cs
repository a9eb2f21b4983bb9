using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using nsoftware.IPWorks;
using Xunit;

namespace IPWorks.Tests {
  // Peer (tests/peers/smtp.sh): aiosmtpd on 127.0.0.1:12525 saving each message in
  // /tmp/ipworks-smtp with X-Env-Verb / X-Env-From / X-Env-To envelope lines first; "reject@..." gets 550;
  // AUTH accepts user/secret; VRFY knows user@example.test; EXPN knows list@example.test (Ann, Bob).
  // HtmlmailerTests shares the peer's folder, so they do not run in parallel.
  [Collection("SMTP peer")]
  public class MailTests {
    const string Host = "127.0.0.1";
    const int Port = 12525;
    const string Dir = "/tmp/ipworks-smtp";

    // Runs send and returns the messages the server saved meanwhile.
    static string[] Received(Action send) {
      Directory.CreateDirectory(Dir);
      var before = new HashSet<string>(Directory.GetFiles(Dir));
      send();
      return Directory.GetFiles(Dir).Where(f => !before.Contains(f)).OrderBy(f => f).Select(File.ReadAllText).ToArray();
    }

    // The decoded base64 part of a message; its lines are at most 76 characters.
    static byte[] Attachment(string m) {
      int start = m.IndexOf("\r\n\r\n", m.IndexOf("Content-Transfer-Encoding: base64")) + 4;
      string b64 = m.Substring(start, m.IndexOf("\r\n--", start) - start);
      Assert.All(b64.Split('\n'), l => Assert.True(l.TrimEnd('\r').Length <= 76));
      return Convert.FromBase64String(b64);
    }

    static Filemailer NewFilemailer(string att) {
      var f = Licensed.Pass(new Filemailer());
      f.MailServer = Host;
      f.MailPort = Port;
      f.From = "sender@example.test";
      f.SendTo = "to@example.test";
      f.Subject = "With file";
      f.MessageText = "see attached";
      f.AddAttachment(att);
      return f;
    }

    static Smtp NewSmtp() {
      var s = Licensed.Pass(new Smtp());
      s.MailServer = Host;
      s.MailPort = Port;
      s.From = "Sender <sender@example.test>";
      return s;
    }

    [Fact]
    public void SmtpSendsToAllRecipientsWithDotStuffing() {
      var s = NewSmtp();
      s.SendTo = "a@example.test, B <b@example.test>";
      s.Cc = "c@example.test";
      s.BCc = "d@example.test";
      s.Subject = "Hello";
      s.MessageText = "line one\r\n.starts with a dot\r\n";
      var trail = new List<string>();
      long sent = 0;
      s.OnPITrail += (o, e) => trail.Add(e.Direction + " " + e.Message);
      s.OnTransfer += (o, e) => sent = e.BytesTransferred;
      var got = Received(() => s.Send());
      Assert.Single(got);
      string m = got[0];
      Assert.Contains("X-Env-Verb: MAIL\r\nX-Env-From: sender@example.test", m);
      foreach (var r in new[] { "a", "b", "c", "d" }) Assert.Contains("X-Env-To: " + r + "@example.test", m);
      Assert.Contains("Subject: Hello\r\n", m);
      Assert.DoesNotContain("d@example.test", m.Substring(m.IndexOf("\r\nFrom:")));
      Assert.Contains("\r\n\r\nline one\r\n.starts with a dot\r\n", m);
      Assert.Matches(@"\r\nDate: [A-Z][a-z]{2}, \d\d [A-Z][a-z]{2} \d{4} \d\d:\d\d:\d\d [+-]\d{4}\r\n", m);
      Assert.Matches("\r\nMessage-ID: <[^<>@ ]+@[^<>@ ]+>\r\n", m);
      Assert.Contains(trail, t => t.StartsWith("0 EHLO"));
      Assert.Contains(trail, t => t.StartsWith("0 QUIT"));
      Assert.True(sent > 0);
      Assert.False(s.Connected);
    }

    [Fact]
    public void SmtpKeepsSessionForSeveralMailsAndLogsIn() {
      var s = NewSmtp();
      s.User = "user";
      s.Password = "secret";
      s.Connect();
      Assert.True(s.Connected);
      var got = Received(() => {
        s.SendTo = "one@example.test";
        s.Send();
        s.SendTo = "two@example.test";
        s.Send();
      });
      Assert.True(s.Connected);
      s.Disconnect();
      Assert.False(s.Connected);
      Assert.Equal(2, got.Length);
      Assert.Contains("X-Env-To: two@example.test", got[1]);
      Assert.StartsWith("221", s.LastReply);
    }

    [Fact]
    public void SmtpSendsHeaderProperties() {
      var s = NewSmtp();
      s.SendTo = "h@example.test";
      s.Importance = SmtpImportances.miHigh;
      s.Priority = SmtpPriorities.epUrgent;
      s.Sensitivity = SmtpSensitivities.esPrivate;
      s.ReadReceiptTo = "rr@example.test";
      s.DeliveryNotificationTo = "dn@example.test";
      s.OtherHeaders = "X-A: 1\r\nX-B: 2";
      s.MessageDate = "Tue, 01 Jul 2025 10:00:00 +0000";
      s.MessageId = "";
      string m = Received(() => s.Send()).Single();
      Assert.DoesNotContain("Message-ID", m);
      foreach (var h in new[] { "Importance: High", "Priority: urgent", "Sensitivity: Private", "Disposition-Notification-To: rr@example.test",
          "Return-Receipt-To: dn@example.test", "X-A: 1", "X-B: 2", "Date: Tue, 01 Jul 2025 10:00:00 +0000" })
        Assert.Contains("\r\n" + h + "\r\n", m);
    }

    [Fact]
    public void SmtpSendsBodyFromMessageStream() {
      var s = NewSmtp();
      s.SendTo = "st@example.test";
      s.MessageText = "not this";
      s.SetMessageStream(new MemoryStream(System.Text.Encoding.ASCII.GetBytes("from the stream\r\n")));
      string m = Received(() => s.Send()).Single();
      Assert.EndsWith("\r\n\r\nfrom the stream\r\n", m);
      Assert.DoesNotContain("not this", m);
    }

    [Theory]
    [InlineData("SEND")]
    [InlineData("SOML")]
    [InlineData("SAML")]
    public void SmtpSendsToTerminalWithItsCommand(string verb) {
      var s = NewSmtp();
      s.SendTo = "term@example.test";
      s.MessageText = "to the terminal";
      string m = Received(() => {
        if (verb == "SEND") s.SendToTerminalOnly();
        else if (verb == "SOML") s.SendToTerminalOrEmail();
        else s.SendToTerminalAndEmail();
      }).Single();
      Assert.StartsWith("X-Env-Verb: " + verb + "\r\nX-Env-From: sender@example.test\r\nX-Env-To: term@example.test\r\n", m);
      Assert.False(s.Connected);
    }

    [Fact]
    public void SmtpVerifiesAndExpandsAddresses() {
      var s = NewSmtp();
      var members = new List<string>();
      s.OnExpand += (o, e) => members.Add(e.Address);
      s.Verify("user@example.test");
      Assert.Equal("250 Mail User <user@example.test>", s.LastReply);
      Assert.Equal(550, Assert.Throws<IPWorksSmtpException>(() => s.Verify("nobody@example.test")).Code);
      s.Expand("list@example.test");
      Assert.Equal(new[] { "Ann <ann@example.test>", "Bob <bob@example.test>" }, members);
      Assert.Equal(550, Assert.Throws<IPWorksSmtpException>(() => s.Expand("nolist@example.test")).Code);
      s.Disconnect();
    }

    [Fact]
    public void SmtpWrongPasswordFailsAndNextSendLogsInAgain() {
      var s = NewSmtp();
      s.SendTo = "auth@example.test";
      s.User = "user";
      s.Password = "wrong";
      var trail = new List<string>();
      s.OnPITrail += (o, e) => trail.Add(e.Message);
      IPWorksSmtpException ex = null;
      Assert.Empty(Received(() => ex = Assert.Throws<IPWorksSmtpException>(() => s.Send())));
      Assert.Equal(535, ex.Code);
      Assert.False(s.Connected);
      s.Password = "secret";
      Assert.Single(Received(() => s.Send()));
      Assert.Contains(trail, t => t.StartsWith("235"));
    }

    [Fact]
    public void SmtpRejectedRecipientThrowsSendsNothingAndEndsTransaction() {
      var s = NewSmtp();
      s.SendTo = "ok@example.test, reject@example.test";
      s.MessageText = "x";
      IPWorksSmtpException ex = null;
      var got = Received(() => ex = Assert.Throws<IPWorksSmtpException>(() => s.Send()));
      Assert.Equal(550, ex.Code);
      Assert.Empty(got);
      Assert.False(s.Connected);
      s.Connect();
      Assert.Throws<IPWorksSmtpException>(() => s.Send());
      s.SendTo = "ok@example.test";
      Assert.Single(Received(() => s.Send()));
      s.Disconnect();
    }

    [Fact]
    public void SmtpQueuesAndProcessesQueue() {
      string q = Path.Combine(Path.GetTempPath(), "mailq" + Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(q);
      var s = NewSmtp();
      s.SendTo = "queued@example.test";
      s.Subject = "Later";
      s.MessageText = "queued body\r\n";
      string file = s.Queue(q);
      Assert.EndsWith(".queued", file);
      var got = Received(() => s.ProcessQueue(q));
      Assert.Single(got);
      Assert.Contains("X-Env-To: queued@example.test", got[0]);
      Assert.Contains("queued body", got[0]);
      Assert.Empty(Directory.GetFiles(q));
    }

    [Fact]
    public void FilemailerSendsAttachmentAsMultipart() {
      string att = Path.GetTempFileName();
      var data = new byte[70000];
      new Random(29).NextBytes(data);
      File.WriteAllBytes(att, data);
      var f = NewFilemailer(att);
      Assert.Single(f.Attachments);
      var got = Received(() => f.Send());
      Assert.Single(got);
      string m = got[0];
      Assert.Contains("Content-Type: multipart/mixed; boundary=", m);
      Assert.Contains("see attached", m);
      Assert.Contains("filename=\"" + Path.GetFileName(att) + "\"", m);
      Assert.Contains("Content-Transfer-Encoding: base64", m);
      Assert.Equal(data, Attachment(m));
      Assert.True(f.Idle);
    }

    [Fact]
    public void FilemailerQueuesBuiltMessageAfterSend() {
      string q = Path.Combine(Path.GetTempPath(), "mailq" + Guid.NewGuid().ToString("N")), att = Path.GetTempFileName();
      Directory.CreateDirectory(q);
      File.WriteAllBytes(att, new byte[] { 0, 1, 2, 250, 251, 252 });
      var f = NewFilemailer(att);
      Received(() => f.Send());
      f.Queue(q);
      string m = Received(() => f.ProcessQueue(q)).Single();
      Assert.Contains("see attached", m);
      Assert.Equal(new byte[] { 0, 1, 2, 250, 251, 252 }, Attachment(m));
    }
  }
}
