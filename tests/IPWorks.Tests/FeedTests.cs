using System;
using System.Collections.Generic;
using System.IO;
using nsoftware.IPWorks;
using Xunit;

namespace IPWorks.Tests {
  // Peer from tests/peers/feeds.sh: stubs/servers/feed_server.py on 127.0.0.1:18680, serving the
  // files of tests/peers/feeds/ and keeping what is put or posted (an AtomPub-like store).
  public class FeedTests {
    const string Server = "http://127.0.0.1:18680";

    static string Unique() { return "/t" + Guid.NewGuid().ToString("N").Substring(0, 12); }

    static Rss NewRss() {
      var rss = Licensed.Pass(new Rss());
      rss.Timeout = 10;
      return rss;
    }

    static Atom NewAtom() {
      var atom = Licensed.Pass(new Atom());
      atom.Timeout = 10;
      return atom;
    }

    // --- Rss ---

    [Fact]
    public void RssGetFeedFillsChannelAndItems() {
      var rss = NewRss();
      var status = new List<int>();
      var headers = new Dictionary<string, string>();
      long received = 0;
      rss.OnStatus += (s, e) => status.Add(e.StatusCode);
      rss.OnHeader += (s, e) => headers[e.Field] = e.Value;
      rss.OnTransfer += (s, e) => { if (e.Direction == 1) received = e.BytesTransferred; };
      rss.GetFeed(Server + "/news.xml");
      Assert.Equal(new[] { 200 }, status);
      Assert.Equal("application/rss+xml", headers["Content-Type"]);
      Assert.Equal(long.Parse(headers["Content-Length"]), received);
      Assert.Equal(RssRSSVersions.rssVersion200, rss.RSSVersion);
      Assert.Equal("Example News", rss.ChannelTitle);
      Assert.Equal("http://news.example/", rss.ChannelLink);
      Assert.Equal("News & notes", rss.ChannelDescription);
      Assert.Equal("30", rss.ChannelTtl);
      Assert.Equal("http://news.example/logo.png", rss.ChannelImageUrl);
      Assert.Equal(2, rss.Items.Count);
      RSSItem first = rss.Items[0];
      Assert.Equal("First story", first.Title);
      Assert.Equal("The <b>first</b> one", first.Description);
      Assert.Equal("ann@news.example", first.Author);
      Assert.Equal("World", first.Category);
      Assert.Equal("http://news.example/cat", first.CategoryDomain);
      Assert.Equal("story-1", first.Guid);
      Assert.False(first.GuidIsPermaLink);
      Assert.Equal("1234", first.EnclosureLength);
      Assert.Equal("audio/mpeg", first.EnclosureType);
      Assert.Equal("Second story", rss.Items[1].Title);
      Assert.True(rss.Items[1].GuidIsPermaLink);   // a guid without isPermaLink
      Assert.Equal("story-1", rss.GetProperty("item[1]/guid"));
      Assert.Equal("false", rss.GetProperty("item[1]/guid@isPermaLink"));
      Assert.Equal("http://news.example/logo.png", rss.GetProperty("image/url"));
      Assert.Equal("Ann", rss.GetProperty("item[1]/dc:creator"));
    }

    [Theory]
    [InlineData("old.xml", RssRSSVersions.rssVersion091, 1)]
    [InlineData("news.xml", RssRSSVersions.rssVersion200, 2)]
    public void RssReadsTheVersionsItKnows(string file, RssRSSVersions version, int items) {
      var rss = NewRss();
      rss.GetFeed(Server + "/" + file);
      Assert.Equal(version, rss.RSSVersion);
      Assert.Equal(items, rss.Items.Count);
      rss.Config("MaxItems=1");
      rss.GetFeed(Server + "/" + file);
      Assert.Single(rss.Items);
    }

    static Rss BuildFeed() {
      var rss = NewRss();
      rss.ChannelTitle = "Built feed";
      rss.ChannelLink = "http://built.example/";
      rss.ChannelDescription = "Made by <test> & co";
      rss.AddItem("Older", "first added", "http://built.example/1");
      rss.AddItem("Newer", "second added", "http://built.example/2");
      rss.Items[0].Author = "me@built.example";
      rss.Items[0].Guid = "g-2";
      return rss;
    }

    static void AssertBuiltFeed(Rss rss) {
      Assert.Equal("Built feed", rss.ChannelTitle);
      Assert.Equal("Made by <test> & co", rss.ChannelDescription);
      Assert.Equal(2, rss.Items.Count);
      // AddItem puts the new item first.
      Assert.Equal("Newer", rss.Items[0].Title);
      Assert.Equal("me@built.example", rss.Items[0].Author);
      Assert.Equal("g-2", rss.Items[0].Guid);
      Assert.True(rss.Items[0].GuidIsPermaLink);
      Assert.Equal("http://built.example/1", rss.Items[1].Link);
    }

    [Fact]
    public void RssWritesABuiltFeedAndReadsItBack() {
      string file = Path.GetTempFileName();
      try {
        BuildFeed().WriteFile(file);
        var back = NewRss();
        back.ReadFile(file);
        AssertBuiltFeed(back);
        Assert.Equal(RssRSSVersions.rssVersion200, back.RSSVersion);
      } finally {
        File.Delete(file);
      }
    }

    [Fact]
    public void RssItemCloneHoldsTheCopiedChildrenOnce() {
      var copy = (RSSItem) BuildFeed().Items[1].Clone();
      Assert.Equal("Older", copy.Title);
      Assert.Equal("first added", copy.Description);
      Assert.Equal("http://built.example/1", copy.Link);
      Assert.Equal(1, copy.XML.Split(new[] { "<title>" }, StringSplitOptions.None).Length - 1);
    }

    [Fact]
    public void RssPutsAFeedAndGetsItBack() {
      string url = Server + Unique() + "/feed.xml";
      BuildFeed().Put(url);
      var back = NewRss();
      back.GetFeed(url);
      AssertBuiltFeed(back);
    }

    [Fact]
    public void RssPutsAnEditedChannel() {
      string url = Server + Unique() + "/feed.xml";
      var rss = NewRss();
      rss.GetFeed(Server + "/news.xml");
      rss.ChannelTitle = "Edited News";
      rss.Put(url);
      var back = NewRss();
      back.GetFeed(url);
      Assert.Equal("Edited News", back.ChannelTitle);
      Assert.Equal(2, back.Items.Count);
    }

    [Fact]
    public void RssKeepsTheNamespacesOfAFeedItChanges() {
      var rss = NewRss();
      rss.GetFeed(Server + "/news.xml");
      rss.AddItem("Third", "added", "http://news.example/3");
      var back = NewRss();
      back.RSSData = rss.RSSData;
      Assert.Equal(3, back.Items.Count);
      Assert.Equal("Third", back.Items[0].Title);
      Assert.Equal("Ann", back.GetProperty("item[2]/dc:creator"));
    }

    [Theory]
    [InlineData("/missing.xml", 151)] // 404
    [InlineData("/blog.atom", 230)]   // Atom content is refused
    [InlineData("/bad.xml", -1)]      // malformed XML
    public void RssGetFeedFailures(string path, int code) {
      var rss = NewRss();
      var e = Assert.Throws<IPWorksRssException>(() => rss.GetFeed(Server + path));
      if (code != -1) Assert.Equal(code, e.Code);
      if (code == 151) Assert.Contains("404", e.Message);
    }

    [Fact]
    public void RssRefusesUnknownPropertyPaths() {
      var rss = NewRss();
      rss.GetFeed(Server + "/news.xml");
      Assert.Equal(233, Assert.Throws<IPWorksRssException>(() => rss.GetProperty("nothere")).Code);
      Assert.Equal(233, Assert.Throws<IPWorksRssException>(() => rss.GetProperty("item[1]/guid@nothere")).Code);
      Assert.Equal(233, Assert.Throws<IPWorksRssException>(() => rss.GetProperty("bogus/title")).Code);
      rss.SetProperty("item[2]/title", "Renamed");
      Assert.Equal("Renamed", rss.Items[1].Title);
    }

    [Fact]
    public void RssReadsOpmlHeaderAndNestedOutlines() {
      var rss = NewRss();
      var head = new List<string>();
      var outlines = new List<RssOPMLOutlineEventArgs>();
      rss.OnOPMLHeader += (s, e) => head.Add(e.Field + "=" + e.Value);
      rss.OnOPMLOutline += (s, e) => outlines.Add(e);
      rss.ReadOPML(Server + "/subscriptions.opml");
      Assert.Equal(new[] { "title=My feeds", "ownerName=Ann & Bob", "dateCreated=Mon, 01 Jan 2024 10:00:00 GMT" }, head);
      Assert.Equal(new[] { "0 News", "1 Example News", "1 Old", "2 Old site", "0 Blog" }, outlines.ConvertAll(o => o.Level + " " + o.Text));
      Assert.Equal("News folder", outlines[0].Title);
      Assert.Equal("Mon, 01 Jan 2024 10:00:00 GMT", outlines[0].Created);
      RssOPMLOutlineEventArgs feed = outlines[1];
      Assert.Equal("rss", feed.TypeName);
      Assert.Equal("http://127.0.0.1:18680/news.xml", feed.XMLURL);
      Assert.Equal("http://news.example/", feed.HTMLURL);
      Assert.Equal("Daily", feed.Description);
      Assert.Equal("language=\"en\"", feed.OtherAttrs);
      Assert.Equal("http://old.example/", outlines[3].URL);
      Assert.Equal("", outlines[3].XMLURL);
    }

    [Fact]
    public void RssReadOpmlOfMalformedXmlFiresNoOutline() {
      var rss = NewRss();
      int events = 0;
      rss.OnOPMLHeader += (s, e) => events++;
      rss.OnOPMLOutline += (s, e) => events++;
      Assert.Equal(202, Assert.Throws<IPWorksRssException>(() => rss.ReadOPML(Server + "/bad.opml")).Code);
      Assert.Equal(0, events);
    }

    // --- Atom ---

    [Fact]
    public void AtomGetFeedFillsChannelAndEntries() {
      var atom = NewAtom();
      var status = new List<int>();
      atom.OnStatus += (s, e) => status.Add(e.StatusCode);
      atom.GetFeed(Server + "/blog.atom");
      Assert.Equal(new[] { 200 }, status);
      Assert.Equal("Example Blog", atom.ChannelTitle);
      Assert.Equal(ChannelTitleTextTypes.ttText, atom.ChannelTitleTextType);
      Assert.Equal("All <i>about</i> examples", atom.ChannelSubtitle);
      Assert.Equal(ChannelSubtitleTextTypes.ttHTML, atom.ChannelSubtitleTextType);
      Assert.Equal("urn:uuid:60a76c80-d399-11d9-b93C-0003939e0af6", atom.ChannelId);
      Assert.Equal("http://blog.example/feed", atom.ChannelLinkHref);
      Assert.Equal("Bob", atom.ChannelAuthorName);
      Assert.Equal(2, atom.EntryCount);
      atom.EntryIndex = 0;
      Assert.Equal("Post one", atom.EntryTitle);
      Assert.Equal("urn:post:1", atom.EntryId);
      Assert.Equal("The first post", atom.EntrySummary);
      Assert.Equal("Carol", atom.EntryAuthorName);
      Assert.Equal("carol@blog.example", atom.EntryAuthorEmail);
      Assert.Equal("news", atom.EntryCategoryTerm);
      atom.EntryIndex = 1;
      Assert.Equal("Post two", atom.EntryTitle);
      Assert.Equal("", atom.EntryAuthorName);
      Assert.Equal("Post two", atom.GetProperty("/feed/entry[2]/title"));
      Assert.Equal("self", atom.GetProperty("/feed/link@rel"));
    }

    [Fact]
    public void AtomCreatesUpdatesAndDeletesAnEntry() {
      string collection = Server + Unique();
      var atom = NewAtom();
      string location = null;
      atom.OnHeader += (s, e) => { if (e.Field == "Location") location = e.Value; };
      atom.EntryXML = "<entry xmlns=\"http://www.w3.org/2005/Atom\" xmlns:dc=\"http://purl.org/dc/elements/1.1/\">" +
        "<title>Created</title><content type=\"text\">Hello</content><dc:subject>tests</dc:subject></entry>";
      atom.EntryAuthorName = "Dan";
      atom.PostResource(collection);
      // The entry the server answered with becomes the current entry.
      Assert.StartsWith("urn:entry:", atom.EntryId);
      Assert.Equal("Created", atom.EntryTitle);
      Assert.Equal("Dan", atom.EntryAuthorName);
      Assert.NotNull(location);
      string entryUrl = Server + location;

      var reader = NewAtom();
      reader.GetFeed(collection);
      Assert.Equal(1, reader.EntryCount);
      reader.EntryIndex = 0;
      Assert.Equal("Created", reader.EntryTitle);

      atom.EntryXML = atom.EntryXML.Replace("Created", "Updated");
      atom.PutResource(entryUrl);
      reader.GetResource(entryUrl);
      Assert.Equal(1, reader.EntryCount);
      reader.EntryIndex = 0;
      Assert.Equal("Updated", reader.EntryTitle);
      Assert.Equal("Dan", reader.EntryAuthorName);
      // The namespaces the entry declares go with it.
      Assert.Contains("xmlns:dc=\"http://purl.org/dc/elements/1.1/\"", reader.AtomData);
      Assert.Equal("tests", reader.GetProperty("/entry/dc:subject"));

      atom.DeleteResource(entryUrl);
      Assert.Equal(151, Assert.Throws<IPWorksAtomException>(() => reader.GetResource(entryUrl)).Code);
      Assert.Equal(151, Assert.Throws<IPWorksAtomException>(() => atom.DeleteResource(entryUrl)).Code);
    }

    [Fact]
    public void AtomPostsAndPutsAFileResource() {
      string collection = Server + Unique();
      string file = Path.GetTempFileName();
      try {
        File.WriteAllText(file, "plain text resource");
        var atom = NewAtom();
        string location = null;
        atom.OnHeader += (s, e) => { if (e.Field == "Location") location = e.Value; };
        atom.LocalFile = file;
        atom.ContentType = "text/plain";
        atom.Slug = "note";
        atom.PostResource(collection);
        Assert.Equal("plain text resource", atom.AtomData);
        var reader = NewAtom();
        reader.GetResource(Server + location);
        Assert.Equal("plain text resource", reader.AtomData);
        Assert.Equal(0, reader.EntryCount);

        atom.LocalFile = file + ".missing";
        Assert.Equal(303, Assert.Throws<IPWorksAtomException>(() => atom.PutResource(Server + location)).Code);
      } finally {
        File.Delete(file);
      }
    }

    [Fact]
    public void AtomWritesABuiltFeedAndReadsItBack() {
      string file = Path.GetTempFileName();
      try {
        var atom = NewAtom();
        atom.ChannelTitle = "Built <blog>";
        atom.ChannelTitleTextType = ChannelTitleTextTypes.ttHTML;
        atom.ChannelId = "urn:built";
        atom.ChannelAuthorName = "Eve";
        atom.SetProperty("link@href", "http://built.example/");
        atom.AddNamespace("dc", "http://purl.org/dc/elements/1.1/");
        atom.WriteFile(file);
        var back = NewAtom();
        back.ReadFile(file);
        Assert.Equal("Built <blog>", back.ChannelTitle);
        Assert.Equal(ChannelTitleTextTypes.ttHTML, back.ChannelTitleTextType);
        Assert.Equal("urn:built", back.ChannelId);
        Assert.Equal("Eve", back.ChannelAuthorName);
        Assert.Equal("http://built.example/", back.ChannelLinkHref);
        Assert.Equal(0, back.EntryCount);
      } finally {
        File.Delete(file);
      }
    }

    [Theory]
    [InlineData("/missing.atom", 151)] // 404
    [InlineData("/news.xml", -1)]      // not a feed: no feed element
    [InlineData("/bad.xml", -1)]       // malformed XML
    public void AtomGetFeedFailures(string path, int code) {
      var atom = NewAtom();
      var e = Assert.Throws<IPWorksAtomException>(() => atom.GetFeed(Server + path));
      if (code != -1) Assert.Equal(code, e.Code);
    }
  }
}
