using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using nsoftware.IPWorks;
using Xunit;

namespace IPWorks.Tests {
  // Peer (tests/peers/smtp.sh): aiosmtpd on 127.0.0.1:12525 saving each message in
  // /tmp/ipworks-smtp with X-Env-From / X-Env-To envelope lines first; AUTH accepts user/secret.
  // MailTests reads every new message there, hence the shared collection.
  [Collection("SMTP peer")]
  public class HtmlmailerTests {
    const string Dir = "/tmp/ipworks-smtp";
    /// <summary>
    /// Compared byte for byte with the decoded image part after the trip through base64.
    /// </summary>
    static readonly byte[] Png = { 0x89, 0x50, 0x4E, 0x47, 0, 1, 2, 3 };

    // One MIME entity of a saved message: its headers, its decoded body and its parts.
    class Part {
      public string Headers;
      public byte[] Body;
      public List<Part> Parts = new List<Part>();
      public string Type { get { return Header("Content-Type").Split(';')[0].Trim().ToLower(); } }
      public string Text { get { return Encoding.UTF8.GetString(Body); } }
      public string Header(string name) {
        // Only the first matching header line is read, and a missing header gives "". With
        // Multiline, $ stops before \n, so the CR of the CRLF stays and is trimmed off.
        var m = Regex.Match(Headers, "^" + name + ":[ \t]*(.*)$", RegexOptions.Multiline | RegexOptions.IgnoreCase);
        return m.Success ? m.Groups[1].Value.TrimEnd('\r') : "";
      }
      // The tree of content types, e.g. "multipart/mixed(text/plain,image/png)".
      public string Shape() { return Type + (Parts.Count == 0 ? "" : "(" + string.Join(",", Parts.Select(p => p.Shape())) + ")"); }
      public IEnumerable<Part> All() { return new[] { this }.Concat(Parts.SelectMany(p => p.All())); }
    }

    static Part Parse(string s) {
      // Headers end at the first blank line. They keep their last CRLF (split + 2) so every header
      // line ends alike, and the body starts after the four-character CRLFCRLF.
      int split = s.IndexOf("\r\n\r\n");
      var p = new Part { Headers = s.Substring(0, split + 2) };
      string body = s.Substring(split + 4);
      var b = Regex.Match(p.Header("Content-Type"), "boundary=\"?([^\";]+)");
      if (p.Type.StartsWith("multipart/")) {
        // Splitting on "--boundary" gives the preamble first, then one piece per part, then the
        // closing piece that starts with "--". Each part piece still has the CRLF after its
        // delimiter and the CRLF before the next one, hence Substring(2, Length - 4): "\r\nX\r\n"
        // gives "X".
        string[] pieces = body.Split(new[] { "--" + b.Groups[1].Value }, StringSplitOptions.None);
        Assert.StartsWith("--", pieces[pieces.Length - 1]);
        for (int i = 1; i < pieces.Length - 1; i++) p.Parts.Add(Parse(pieces[i].Substring(2, pieces[i].Length - 4)));
        // A container has no body of its own, so its Text is "".
        p.Body = new byte[0];
      } else if (p.Header("Content-Transfer-Encoding") == "base64") {
        p.Body = Convert.FromBase64String(body);
      } else if (p.Header("Content-Transfer-Encoding") == "quoted-printable") {
        // Soft line breaks go first so that an "=" escape split across two lines is joined again.
        string t = body.Replace("=\r\n", "");
        var bytes = new List<byte>();
        for (int i = 0; i < t.Length; i++)
          if (t[i] == '=') { bytes.Add(Convert.ToByte(t.Substring(i + 1, 2), 16)); i += 2; } else bytes.Add((byte) t[i]);
        p.Body = bytes.ToArray();
      } else {
        p.Body = Encoding.UTF8.GetBytes(body);
      }
      return p;
    }

    // Runs send and returns the saved messages with this subject, parsed without the CRLF that ends
    // the DATA (envelope lines stay in the headers).
    static Part[] Received(string subject, Action send) {
      Directory.CreateDirectory(Dir);
      // Files already present are left out, and the subject filter drops mail from other tests
      // that share the peer.
      var before = new HashSet<string>(Directory.GetFiles(Dir));
      send();
      // Sorted by file name. The test that sends twice relies on this order matching the order of
      // the sends.
      return Directory.GetFiles(Dir).Where(f => !before.Contains(f)).OrderBy(f => f)
        .Select(f => Encoding.GetEncoding(28591).GetString(File.ReadAllBytes(f)))
        .Where(m => m.Contains("Subject: " + subject + "\r\n")).Select(m => Parse(m.Substring(0, m.Length - 2))).ToArray();
    }

    static Htmlmailer NewMailer(string subject) {
      var h = Licensed.Pass(new Htmlmailer());
      h.MailServer = "127.0.0.1";
      h.MailPort = 12525;
      h.From = "sender@example.test";
      h.SendTo = "to@example.test";
      h.Subject = subject;
      return h;
    }

    static string TempDir() {
      // A fresh directory per test keeps relative image links from meeting files written by
      // another test.
      string d = Path.Combine(Path.GetTempPath(), "html11-" + Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(d);
      return d;
    }

    [Fact]
    public void SendsHtmlWithPlainAlternative() {
      string subject = "alt " + Guid.NewGuid();
      var h = NewMailer(subject);
      h.MessageHTML = "<html><body><p>Caf\u00e9 <b>bold</b></p></body></html>";
      h.MessageText = "Caf\u00e9 bold";
      var trail = new List<string>();
      h.OnPITrail += (o, e) => trail.Add(e.Message);
      var got = Received(subject, () => h.Send());
      Assert.Single(got);
      Assert.Equal("multipart/alternative(text/plain,text/html)", got[0].Shape());
      Assert.Equal("1.0", got[0].Header("MIME-Version"));
      Assert.Equal("Caf\u00e9 bold", got[0].Parts[0].Text);
      Assert.Equal(h.MessageHTML, got[0].Parts[1].Text);
      // The non-ASCII text must travel with an explicit UTF-8 charset.
      Assert.Contains("charset=\"utf-8\"", got[0].Parts[1].Header("Content-Type"));
      Assert.Contains(trail, t => t.StartsWith("DATA"));
      // Send leaves the message properties as they were.
      Assert.Equal("Caf\u00e9 bold", h.MessageText);
      // Without an explicit Connect, Send closes its own session.
      Assert.False(h.Connected);
    }

    [Fact]
    public void HtmlAloneIsASinglePart() {
      string subject = "single " + Guid.NewGuid();
      var h = NewMailer(subject);
      h.MessageHTML = "<p>only html</p>";
      var got = Received(subject, () => h.Send());
      Assert.Equal("text/html", got.Single().Shape());
      Assert.Equal("<p>only html</p>", got[0].Text);
    }

    [Fact]
    public void ParseHtmlEmbedsLocalImagesAsRelatedParts() {
      string dir = TempDir(), subject = "img " + Guid.NewGuid();
      Directory.CreateDirectory(Path.Combine(dir, "img"));
      File.WriteAllBytes(Path.Combine(dir, "img", "a.png"), Png);
      File.WriteAllBytes(Path.Combine(dir, "b.jpg"), new byte[] { 0xFF, 0xD8, 0xFF });
      string html = Path.Combine(dir, "page.html");
      File.WriteAllText(html, "<html><body background='b.jpg'><img src=\"img/a.png\"><img src=img/a.png>"
        + "<img src=\"http://example.test/x.png\"><img src=\"missing.png\"><img src=\"file://" + dir + "/b.jpg\"></body></html>");
      var h = NewMailer(subject);
      h.HTMLFile = html;
      h.MessageText = "plain";
      var got = Received(subject, () => h.Send());
      // Only existing local files become parts. They come in order of first reference, the
      // background first, and the repeated link shares one part.
      Assert.Equal("multipart/alternative(text/plain,multipart/related(text/html,image/jpeg,image/png))", got.Single().Shape());
      Part related = got[0].Parts[1];
      string sent = related.Parts[0].Text;
      Part jpg = related.Parts[1], png = related.Parts[2];
      Assert.Equal(Png, png.Body);
      string cidJpg = jpg.Header("Content-ID").Trim('<', '>'), cidPng = png.Header("Content-ID").Trim('<', '>');
      // Every rewritten attribute is double-quoted, and the remote and missing links pass through
      // unchanged.
      Assert.Equal("<html><body background=\"cid:" + cidJpg + "\"><img src=\"cid:" + cidPng + "\"><img src=\"cid:" + cidPng + "\">"
        + "<img src=\"http://example.test/x.png\"><img src=\"missing.png\"><img src=\"cid:" + cidJpg + "\"></body></html>", sent);
      Assert.StartsWith("inline", jpg.Header("Content-Disposition"));
      Assert.Equal(new[] { cidJpg, cidPng }, h.Images.Select(i => i.Id));
      Assert.Equal(Path.Combine(dir, "img", "a.png"), h.Images[1].File);
      Assert.Equal("image/png", h.Images[1].ImageType);
    }

    [Fact]
    public void WithoutParseHtmlLinksStayAsTheyAre() {
      string dir = TempDir(), subject = "noparse " + Guid.NewGuid();
      File.WriteAllBytes(Path.Combine(dir, "a.png"), Png);
      var h = NewMailer(subject);
      h.ParseHTML = false;
      h.MessageHTML = "<img src=\"" + Path.Combine(dir, "a.png") + "\">";
      var got = Received(subject, () => h.Send());
      Assert.Equal("text/html", got.Single().Shape());
      Assert.Equal(h.MessageHTML, got[0].Text);
      // With ParseHTML off, no image is collected.
      Assert.Empty(h.Images);
    }

    [Fact]
    public void AttachmentsMakeMultipartMixed() {
      string dir = TempDir(), subject = "att " + Guid.NewGuid();
      File.WriteAllBytes(Path.Combine(dir, "a.png"), Png);
      string att = Path.Combine(dir, "data.bin");
      // A fixed seed gives the same 70000 bytes on every run, enough for many base64 lines.
      var data = new byte[70000];
      new Random(29).NextBytes(data);
      File.WriteAllBytes(att, data);
      var h = NewMailer(subject);
      h.MessageHTML = "<img src=\"" + Path.Combine(dir, "a.png") + "\">";
      h.MessageText = "text";
      h.AddAttachment(att);
      Assert.Single(h.Attachments);
      var got = Received(subject, () => h.Send());
      Assert.Equal("multipart/mixed(multipart/alternative(text/plain,multipart/related(text/html,image/png)),application/octet-stream)", got.Single().Shape());
      Part file = got[0].Parts[1];
      Assert.Equal(data, file.Body);
      Assert.Contains("filename=\"data.bin\"", file.Header("Content-Disposition"));
      // Each of the three containers must carry a Content-Type of its own, so its boundary differs
      // from the others.
      var boundaries = got[0].All().Where(p => p.Parts.Count > 0).Select(p => p.Header("Content-Type")).Distinct();
      Assert.Equal(3, boundaries.Count());
    }

    [Fact]
    public void HtmlFromStreamIsReadOnce() {
      string subject = "stream " + Guid.NewGuid();
      var h = NewMailer(subject);
      h.MessageHTML = "<p>property</p>";
      // The stream takes precedence over MessageHTML for one Send only. The second Send falls back
      // to the property.
      h.SetMessageHTMLStream(new MemoryStream(Encoding.UTF8.GetBytes("<p>from stream</p>")));
      var got = Received(subject, () => { h.Send(); h.Send(); });
      Assert.Equal(2, got.Length);
      Assert.Equal("<p>from stream</p>", got[0].Text);
      Assert.Equal("<p>property</p>", got[1].Text);
    }

    [Fact]
    public void KeepsSessionAndTakesCommands() {
      string subject = "session " + Guid.NewGuid();
      var h = NewMailer(subject);
      h.User = "user";
      h.Password = "secret";
      h.MessageHTML = "<p>one</p>";
      h.Connect();
      Assert.True(h.Connected);
      var got = Received(subject, () => {
        h.Send();
        // Setting Command sends it over the open session, and LastReply holds the server's answer.
        h.Command = "NOOP";
        Assert.StartsWith("250", h.LastReply);
        h.MessageHTML = "<p>two</p>";
        h.Send();
      });
      // After an explicit Connect, the session survives both sends until Disconnect.
      Assert.True(h.Connected);
      h.Disconnect();
      Assert.False(h.Connected);
      Assert.Equal(new[] { "<p>one</p>", "<p>two</p>" }, got.Select(p => p.Text));
    }

    [Fact]
    public void QueueStoresBuiltMessageForProcessQueue() {
      string q = TempDir(), subject = "queue " + Guid.NewGuid();
      var h = NewMailer(subject);
      h.MessageHTML = "<p>queued</p>";
      h.MessageText = "queued";
      // Queue writes the built message, envelope included, to a file. ProcessQueue sends it and
      // removes the file.
      string file = h.Queue(q);
      Assert.True(File.Exists(file));
      var got = Received(subject, () => h.ProcessQueue(q));
      Assert.Equal("multipart/alternative(text/plain,text/html)", got.Single().Shape());
      Assert.Contains("X-Env-To: to@example.test", got[0].Headers);
      Assert.Empty(Directory.GetFiles(q));
    }

    [Fact]
    public void ResetHeadersClearsMessage() {
      var h = NewMailer("reset");
      h.MessageHTML = "<p>x</p>";
      h.MessageText = "x";
      // The path is not read when the attachment is added, so a missing file is accepted here.
      h.AddAttachment("/nonexistent");
      h.ResetHeaders();
      Assert.Equal("", h.MessageHTML);
      Assert.Equal("", h.MessageText);
      Assert.Equal("", h.SendTo);
      Assert.Empty(h.Attachments);
    }

    [Fact]
    public void MissingHtmlFileOrRecipientsFail() {
      var h = NewMailer("fail");
      h.HTMLFile = "/nonexistent/page.html";
      Assert.Equal(301, Assert.Throws<IPWorksHtmlmailerException>(() => h.Send()).Code);
      // Clearing HTMLFile makes the empty recipient list the only cause of the second failure.
      h.HTMLFile = "";
      h.SendTo = "";
      Assert.Throws<IPWorksHtmlmailerException>(() => h.Send());
      // Neither failed Send leaves an operation running.
      Assert.True(h.Idle);
    }
  }
}
