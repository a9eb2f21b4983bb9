using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using nsoftware.IPWorks;
using Xunit;

namespace IPWorks.Tests {
  // Peer (tests/peers/nntp.sh): the stand-in news server stubs/servers/nntp_server.py on
  // 127.0.0.1:18919. Groups local.test (posting allowed, created 1999, article 1 seeded with a
  // folded header and a body line starting with "."), local.readonly (no posting, 1999) and
  // local.new (created when the server starts); user tester/secret. Posts stay in memory, so
  // tests that post use a subject of their own.
  public class NntpTests {
    static Nntp NewNntp() {
      var n = Licensed.Pass(new Nntp());
      n.NewsServer = "127.0.0.1";
      n.NewsPort = 18919;
      return n;
    }

    static string Unique() { return "T" + Guid.NewGuid().ToString("N"); }

    [Fact]
    public void ConnectsAndListsGroupsAndNewGroups() {
      var n = NewNntp();
      var trail = new List<string>();
      var groups = new List<string>();
      // Additions and the copy at 47 share a lock on the list, so the QUIT line is read whole.
      n.OnPITrail += (o, e) => { lock (trail) trail.Add(e.Direction + " " + e.Message); };
      n.OnGroupList += (o, e) => groups.Add(e.Group + " " + e.CanPost);
      n.Connect();
      Assert.True(n.Connected);
      // Exactly one server line arrives on connect, the NNTP 200 greeting that allows posting.
      Assert.StartsWith("1 200 ", trail.Single(t => t.StartsWith("1 ")));
      n.ListGroups();
      Assert.Equal(new[] { "local.new True", "local.readonly False", "local.test True" }, groups);
      groups.Clear();
      // Only local.new, created when the server started, is newer than the date in use. The 1999
      // groups are not listed.
      n.ListNewGroups();
      Assert.Equal(new[] { "local.new True" }, groups);
      // NEWGROUPS takes a two-digit-year "yyMMdd HHmmss" date. One day ahead leaves no group
      // newer.
      n.NewGroupsDate = DateTime.UtcNow.AddDays(1).ToString("yyMMdd HHmmss");
      groups.Clear();
      n.ListNewGroups();
      Assert.Empty(groups);
      n.Disconnect();
      Assert.False(n.Connected);
      string[] seen;
      lock (trail) seen = trail.ToArray();
      Assert.Contains("0 QUIT", seen);
    }

    [Fact]
    public void SelectsGroupListsOverviewAndSearchesHeaders() {
      var n = NewNntp();
      var overview = new List<NntpGroupOverviewEventArgs>();
      var found = new List<string>();
      n.OnGroupOverview += (o, e) => overview.Add(e);
      n.OnGroupSearch += (o, e) => found.Add(e.ArticleNumber + " " + e.Header);
      // Selecting a group connects on its own; there is no Connect call.
      n.CurrentGroup = "local.test";
      Assert.True(n.Connected);
      Assert.Equal(1, n.FirstArticle);
      // Article 1 is never removed, but other tests post to the group, so only the lower bound is
      // fixed.
      Assert.True(n.LastArticle >= 1 && n.ArticleCount == n.LastArticle);
      n.OverviewRange = "1-1";
      n.GroupOverview();
      var seed = overview.Single();
      Assert.Equal(new object[] { 1, "Seed article", "Seed <seed@example.test>", "<seed@example.test>", 42, 3, "Xref: stand-in local.test:1" },
        new object[] { seed.ArticleNumber, seed.Subject, seed.From, seed.MessageId, seed.ArticleSize, seed.ArticleLines, seed.OtherHeaders });
      Assert.Equal("Mon, 01 Jan 2001 00:00:00 +0000", seed.ArticleDate);
      n.SearchHeader = "Subject";
      // An open-ended range reaches to the last article.
      n.SearchRange = "1-";
      n.SearchPattern = "Seed*";
      n.GroupSearch();
      // The engine passes the first word after the number as the match.
      Assert.Equal(new[] { "1 Seed" }, found);
      n.SearchPattern = "nothing-matches*";
      found.Clear();
      n.GroupSearch();
      Assert.Empty(found);
      n.Disconnect();
    }

    [Fact]
    public void FetchesHeadersAndBodyOfAnArticle() {
      var n = NewNntp();
      var headers = new List<string>();
      var events = new List<string>();
      var body = new List<string>();
      n.OnHeader += (o, e) => headers.Add(e.Field + "=" + e.Value);
      n.OnStartTransfer += (o, e) => events.Add("start " + e.Direction);
      // OnTransfer fires once per body line, already un-dot-stuffed (".Starts with a dot" at 99).
      n.OnTransfer += (o, e) => { body.Add(e.Text); Assert.True(e.EOL); };
      n.OnEndTransfer += (o, e) => events.Add("end " + e.Direction);
      n.CurrentGroup = "local.test";
      n.CurrentArticle = "1";
      n.FetchArticle();
      Assert.Contains("Subject=Seed article", headers);
      // A folded header arrives as its first line and then the continuation line whole, with an
      // empty name.
      Assert.Equal(new[] { "X-Long=first part", "=\tsecond part" }, headers.Skip(headers.IndexOf("X-Long=first part")).Take(2));
      Assert.Equal(new[] { "start 1", "end 1" }, events);
      Assert.Equal(new[] { "Line one", ".Starts with a dot", "Line three" }, body);
      Assert.Equal("Line one\r\n.Starts with a dot\r\nLine three\r\n", n.BodyText);
      Assert.Equal("Seed article", n.Subject);
      Assert.Equal("<seed@example.test>", n.ArticleId);
      Assert.Contains("X-Long: first part\r\n \tsecond part\r\n", n.ArticleText);
      // ArticleHeaders joins the folded value into one string.
      Assert.Equal("first part \tsecond part", n.ArticleHeaders.Single(h => h.Field == "X-Long").Value);

      headers.Clear();
      body.Clear();
      n.CurrentArticle = "<seed@example.test>";
      n.FetchArticleHeaders();
      Assert.Contains("Message-ID=<seed@example.test>", headers);
      // A headers-only fetch raises no OnTransfer and empties BodyText.
      Assert.Empty(body);
      Assert.Equal("", n.BodyText);

      headers.Clear();
      // MaxLines trims only BodyText; OnTransfer still sees all three lines (118).
      n.MaxLines = 1;
      n.FetchArticleBody();
      Assert.Empty(headers);
      Assert.Equal(3, body.Count);
      Assert.Equal("Line one\r\n", n.BodyText);
      n.Disconnect();
    }

    [Fact]
    public void FetchesTheBodyIntoLocalFileOrStream() {
      var n = NewNntp();
      string file = Path.GetTempFileName();
      File.WriteAllText(file, "old content that is longer than the body of the article");
      try {
        n.CurrentGroup = "local.test";
        n.CurrentArticle = "1";
        // The longer old content is gone afterwards, so the file is replaced, not overwritten in
        // place. ArticleText stays empty.
        n.LocalFile = file;
        n.FetchArticle();
        Assert.Equal("Line one\r\n.Starts with a dot\r\nLine three\r\n", File.ReadAllText(file));
        Assert.Equal("", n.ArticleText);
        var stream = new MemoryStream();
        // Setting a stream clears LocalFile.
        n.SetArticleStream(stream);
        Assert.Equal("", n.LocalFile);
        n.FetchArticle();
        Assert.Equal("Line one\r\n.Starts with a dot\r\nLine three\r\n", System.Text.Encoding.ASCII.GetString(stream.ToArray()));
      } finally {
        File.Delete(file);
        n.Disconnect();
      }
    }

    [Fact]
    public void PostsAnArticleThatCanBeReadBack() {
      var n = NewNntp();
      string subject = Unique();
      var sent = new List<long>();
      // Direction 0 is outgoing. The last outgoing transfer counts the body bytes.
      n.OnTransfer += (o, e) => { if (e.Direction == 0) sent.Add(e.BytesTransferred); };
      n.CurrentGroup = "local.test";
      int last = n.LastArticle;
      n.From = "Poster <poster@example.test>";
      n.Subject = subject;
      n.Organization = "Tests";
      n.OtherHeaders = "X-Test: yes";
      n.BodyText = "first\r\n.dotted\r\n.\r\nlast";
      n.PostArticle();
      Assert.StartsWith("240", n.LastReply);
      // BodyText goes out dot-stuffed: 23 bytes and two added dots.
      Assert.Equal(25L, sent.Last());

      var found = new List<int>();
      n.OnGroupSearch += (o, e) => found.Add(e.ArticleNumber);
      // Selecting the group again refreshes LastArticle, which the post raised by one.
      n.CurrentGroup = "local.test";
      Assert.Equal(last + 1, n.LastArticle);
      n.SearchHeader = "Subject";
      n.SearchRange = "1-";
      n.SearchPattern = subject;
      n.GroupSearch();
      Assert.Equal(new[] { last + 1 }, found);
      n.CurrentArticle = found[0].ToString();
      n.FetchArticle();
      // The read-back body is unstuffed and gains a CRLF after the final line.
      Assert.Equal("first\r\n.dotted\r\n.\r\nlast\r\n", n.BodyText);
      Assert.Equal("local.test", n.Newsgroups);
      Assert.Equal("Tests", n.Organization);
      Assert.Contains(n.ArticleHeaders.Cast<Header>(), h => h.Field == "X-Test" && h.Value == "yes");
      n.Disconnect();
    }

    [Fact]
    public void FirstBodyFetchOfAConnectionUnstuffsALeadingDot() {
      var n = NewNntp();
      n.CurrentGroup = "local.test";
      n.From = "Poster <poster@example.test>";
      n.Subject = Unique();
      n.BodyText = ".lead\r\nend";
      n.PostArticle();
      n.CurrentGroup = "local.test";
      var fresh = NewNntp();
      fresh.CurrentGroup = "local.test";
      // The article number comes from the posting connection, so the fetch on fresh is its first
      // body fetch.
      fresh.CurrentArticle = n.LastArticle.ToString();
      fresh.FetchArticleBody();
      Assert.Equal(".lead\r\nend\r\n", fresh.BodyText);
      n.Disconnect();
      fresh.Disconnect();
    }

    [Fact]
    public void PostsAttachedFileAndStreamAfterBodyText() {
      var n = NewNntp();
      string file = Path.GetTempFileName();
      // Bare LF lines come back as CRLF, and the leading dot survives the round trip.
      File.WriteAllText(file, ".file line\nsecond");
      try {
        n.Newsgroups = "local.test";
        n.From = "poster@example.test";
        string subject = n.Subject = Unique();
        n.BodyText = "text\r\n";
        n.AttachedFile = file;
        n.PostArticle();
        n.SetArticleStream(new MemoryStream(System.Text.Encoding.ASCII.GetBytes(".stream line")));
        n.From = "poster@example.test";
        string subject2 = n.Subject = Unique();
        n.Newsgroups = "local.test";
        n.BodyText = "";
        n.PostArticle();

        var received = new MemoryStream();
        n.SetArticleStream(received);
        n.CurrentGroup = "local.test";
        // The first of the two posts sits one before the last.
        n.CurrentArticle = (n.LastArticle - 1).ToString();
        n.FetchArticle();
        Assert.Equal(subject, n.Subject);
        Assert.Equal("text\r\n.file line\r\nsecond\r\n", System.Text.Encoding.ASCII.GetString(received.ToArray()));
        received = new MemoryStream();
        n.SetArticleStream(received);
        n.CurrentArticle = n.LastArticle.ToString();
        n.FetchArticle();
        Assert.Equal(subject2, n.Subject);
        Assert.Equal(".stream line\r\n", System.Text.Encoding.ASCII.GetString(received.ToArray()));
      } finally {
        File.Delete(file);
        n.Disconnect();
      }
    }

    /// <summary>
    /// Each empty required field has its own code. 181 carries a refused server reply; 441 means
    /// the posting was refused.
    /// </summary>
    [Theory]
    [InlineData("", "s", "local.test", 184)]
    [InlineData("a@b", "", "local.test", 185)]
    [InlineData("a@b", "s", "", 186)]
    [InlineData("a@b", "s", "local.readonly", 181)]
    public void PostingWithoutRequiredFieldsOrToAReadOnlyGroupFails(string from, string subject, string groups, int code) {
      var n = NewNntp();
      n.From = from;
      n.Subject = subject;
      n.Newsgroups = groups;
      n.BodyText = "body";
      var e = Assert.Throws<IPWorksNntpException>(() => n.PostArticle());
      Assert.Equal(code, e.Code);
      if (code == 181) Assert.Contains("441", e.Message);
      n.Disconnect();
    }

    [Theory]
    [InlineData("9999", "423")]
    [InlineData("<missing@example.test>", "430")]
    public void MissingGroupOrArticleFailsWithTheServerReply(string article, string reply) {
      var n = NewNntp();
      var e = Assert.Throws<IPWorksNntpException>(() => n.CurrentGroup = "no.such.group");
      Assert.Equal(181, e.Code);
      Assert.Contains("411", e.Message);
      // A failed selection leaves no group selected.
      Assert.Equal("", n.CurrentGroup);
      n.CurrentGroup = "local.test";
      n.CurrentArticle = article;
      e = Assert.Throws<IPWorksNntpException>(() => n.FetchArticle());
      Assert.Equal(181, e.Code);
      Assert.Contains(reply, e.Message);
      // The connection stays usable after the failure.
      n.CurrentArticle = "1";
      n.FetchArticleHeaders();
      Assert.Equal("Seed article", n.Subject);
      n.Disconnect();
    }

    [Theory]
    [InlineData("secret", true)]
    [InlineData("wrong", false)]
    public void LogsOnWithUserAndPassword(string password, bool ok) {
      var n = NewNntp();
      var trail = new List<string>();
      n.OnPITrail += (o, e) => { lock (trail) trail.Add(e.Message); };
      n.User = "tester";
      n.Password = password;
      if (ok) {
        n.Connect();
        Assert.StartsWith("281", n.LastReply);
        n.Disconnect();
      } else {
        var e = Assert.Throws<IPWorksNntpException>(() => n.Connect());
        Assert.Contains("481", e.Message);
        Assert.False(n.Connected);
      }
      string[] seen;
      lock (trail) seen = trail.ToArray();
      // PITrail masks the password.
      Assert.Contains("AUTHINFO PASS ****", seen);
      Assert.DoesNotContain(seen, t => t.Contains(password));
    }
  }
}
