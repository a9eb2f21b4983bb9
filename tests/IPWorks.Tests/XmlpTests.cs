using System;
using System.Collections.Generic;
using System.IO;
using nsoftware.IPWorks;
using Xunit;

namespace IPWorks.Tests {
  public class XmlpTests {
    // A parser whose every SAX event is written to log as one line.
    static Xmlp Traced(List<string> log) {
      // Each event becomes one line. "|empty" marks the self-closing form, so <c/> can be told
      // apart from <c></c>. Whitespace is logged only by its length.
      var x = Licensed.Pass(new Xmlp());
      x.OnStartElement += (s, e) => log.Add("start " + e.QName + "|" + e.Element + "|" + e.Namespace + (e.IsEmpty ? "|empty" : ""));
      x.OnEndElement += (s, e) => log.Add("end " + e.QName + (e.IsEmpty ? "|empty" : ""));
      x.OnCharacters += (s, e) => log.Add("chars " + e.Text);
      x.OnComment += (s, e) => log.Add("comment " + e.Text);
      x.OnPI += (s, e) => log.Add("pi " + e.Text);
      x.OnMeta += (s, e) => log.Add("meta " + e.Text);
      x.OnSpecialSection += (s, e) => log.Add("special " + e.SectionId + "|" + e.Text);
      x.OnStartPrefixMapping += (s, e) => log.Add("map " + e.Prefix + "=" + e.URI);
      x.OnEndPrefixMapping += (s, e) => log.Add("unmap " + e.Prefix);
      x.OnIgnorableWhitespace += (s, e) => log.Add("ws " + e.Text.Length);
      x.OnError += (s, e) => log.Add("error " + e.ErrorCode);
      return x;
    }

    /// <summary>
    /// Whitespace runs here are "\n" (logged as ws 1) between top-level items, and "\n " (logged as
    /// ws 2) before each child of r.
    /// </summary>
    const string Doc = "<?xml version=\"1.0\"?>\n<!DOCTYPE r>\n<r xmlns:p=\"urn:p\" id=\"1\">\n <p:a k=\"v\">one</p:a>\n <b>two<c/></b>\n <b n=\"2\">three</b>\n <!--note-->\n</r>";

    [Fact]
    public void InputRaisesSaxEventsInDocumentOrder() {
      var log = new List<string>();
      var x = Traced(log);
      x.Input(Doc);
      Assert.Equal(new[] {
        "pi <?xml version=\"1.0\"?>", "ws 1", "meta <!DOCTYPE r>", "ws 1",
        "map p=urn:p", "start r|r|", "ws 2", "start p:a|a|urn:p", "chars one", "end p:a", "ws 2",
        "start b|b|", "chars two", "start c|c||empty", "end c|empty", "end b", "ws 2",
        "start b|b|", "chars three", "end b", "ws 2", "comment note", "ws 1", "end r", "unmap p" }, log);
      // Offset reaching Doc.Length shows the whole input was consumed and none is held back.
      Assert.Equal(Doc.Length, x.Offset);
    }

    [Fact]
    public void ParseFileParsesTheFileAndPointsXPathAtTheRoot() {
      string file = Path.GetTempFileName();
      File.WriteAllText(file, Doc);
      var log = new List<string>();
      var x = Traced(log);
      // The file is deleted straight after parsing, so every check below reads the in-memory
      // result. Parsing leaves XPath at the root.
      x.ParseFile(file);
      File.Delete(file);
      Assert.Contains("chars three", log);
      Assert.Equal("r", x.XElement);
      Assert.Equal("/r", x.XPath);
    }

    [Fact]
    public void XPathNavigatesTheDom() {
      var x = Licensed.Pass(new Xmlp());
      x.Input(Doc);
      // Indexes are 1-based and count only siblings with the same name, so b[2] is the element
      // holding "three".
      x.XPath = "/r/b[2]";
      Assert.Equal("b", x.XElement);
      Assert.Equal("three", x.XText);
      Assert.Equal("/r", x.XParent);
      Assert.Equal("2", x.Attr("n"));
      Assert.Equal("<b n=\"2\">three</b>", x.XSubTree);
      x.XPath = "/r/p:a";
      Assert.Equal("p:a", x.XElement);
      Assert.Equal("p", x.XPrefix);
      Assert.Equal("urn:p", x.XNamespace);
      // The path read back is normalized with an explicit [1] even though it was set without one.
      Assert.Equal("/r/p:a[1]", x.XPath);
      Assert.Equal("k", x.XAttributes[0].Name);
      Assert.Equal("v", x.XAttributes[0].Value);
      x.XPath = "/r";
      // Only element children count: p:a and the two b elements make 3. Text and the comment are
      // not counted.
      Assert.Equal(3, x.XChildren.Count);
      Assert.Equal("p:a", x.XChildren[0].Name);
      Assert.Equal("two", x.XChildren[1].XText);
      Assert.Equal("1", x.Attr("id"));
      Assert.Equal("p", x.Namespaces[0].Prefix);
      Assert.Equal("urn:p", x.Namespaces[0].URI);
      // A path without a leading slash is resolved from the current element, which is /r here.
      x.XPath = "b[@n='2']";
      Assert.Equal("three", x.XText);
      x.XPath = "/r/b[last()]";
      Assert.Equal("three", x.XText);
      x.XPath = "/r/b[1]/c";
      Assert.Equal("c", x.XElement);
      // From /r/b[1]/c, ".." goes back to the first b, whose text is "two".
      x.XPath = "..";
      Assert.Equal("two", x.XText);
    }

    [Fact]
    public void HasXPathTellsWithoutMovingAndAMissingXPathThrows() {
      var x = Licensed.Pass(new Xmlp());
      x.Input(Doc);
      x.XPath = "/r/b[1]";
      Assert.True(x.HasXPath("/r/b[2]"));
      Assert.False(x.HasXPath("/r/zz"));
      Assert.False(x.HasXPath("/r/b[9]"));
      // HasXPath must leave the current position where it was, including after a path that is
      // missing or out of range.
      Assert.Equal("/r/b[1]", x.XPath);
      var ex = Assert.Throws<IPWorksXmlpException>(() => x.XPath = "/r/zz");
      // Setting a path that does not exist throws with code 203 instead of moving.
      Assert.Equal(203, ex.Code);
    }

    [Fact]
    public void SaveDomThenLoadDomRestoresTheTree() {
      string file = Path.GetTempFileName();
      var x = Licensed.Pass(new Xmlp());
      x.Input(Doc);
      x.SaveDOM(file);
      var y = Licensed.Pass(new Xmlp());
      y.LoadDOM(file);
      File.Delete(file);
      y.XPath = "/r/p:a";
      Assert.Equal("one", y.XText);
      Assert.Equal("urn:p", y.XNamespace);
      Assert.Equal("v", y.Attr("k"));
      y.XPath = "/r/b[2]";
      Assert.Equal("2", y.Attr("n"));
      Assert.Equal("three", y.XText);
      y.XPath = "/r";
      Assert.Equal(3, y.XChildren.Count);
    }

    [Fact]
    public void LoadDomOfAFileThatIsNoSavedDomThrows() {
      string file = Path.GetTempFileName();
      // A plain XML file is not in the saved-DOM format, so LoadDOM throws 204 rather than parsing
      // it.
      File.WriteAllText(file, "<r/>");
      var x = Licensed.Pass(new Xmlp());
      var ex = Assert.Throws<IPWorksXmlpException>(() => x.LoadDOM(file));
      File.Delete(file);
      Assert.Equal(204, ex.Code);
    }

    [Fact]
    public void ResetClearsTheDocumentSoANewOneCanBeParsed() {
      var x = Licensed.Pass(new Xmlp());
      x.Input("<a><b>1</b></a>");
      x.Reset();
      // After Reset there is no current element. The next Input starts a new tree, and the old
      // root is no longer found.
      Assert.Equal("", x.XElement);
      x.Input("<z>2</z>");
      Assert.Equal("z", x.XElement);
      Assert.Equal("2", x.XText);
      Assert.False(x.HasXPath("/a"));
    }

    [Fact]
    public void WithoutBuildDomEventsStillFireButThereIsNoTree() {
      var log = new List<string>();
      var x = Traced(log);
      x.BuildDOM = false;
      // This handler is added after the logging one, so its line follows each "start" line. Attr
      // still answers during the event without a DOM, and gives "" for an attribute that is
      // absent.
      x.OnStartElement += (s, e) => log.Add("k=" + x.Attr("k"));
      x.Input("<a><b k=\"2\">1</b></a>");
      Assert.Equal(new[] { "start a|a|", "k=", "start b|b|", "k=2", "chars 1", "end b", "end a" }, log);
      Assert.False(x.HasXPath("/a"));
    }

    // ---- input in pieces, text buffering ----

    [Fact]
    public void InputInPiecesJoinsMarkupSplitAcrossCalls() {
      var log = new List<string>();
      var x = Traced(log);
      // The splits fall inside an attribute, inside "<!--", inside the closing "--" and inside an
      // end tag. Each event must still come out whole.
      foreach (string piece in new[] { "<a x", "='1'><", "!-", "- c -", "-><b>t", "ext</b", "></a>" }) x.Input(piece);
      Assert.Equal(new[] { "start a|a|", "comment  c ", "start b|b|", "chars text", "end b", "end a" }, log);
      Assert.Equal("1", x.Attr("x"));
    }

    [Fact]
    public void FlushOnEolAndFlushDeliverHeldText() {
      var log = new List<string>();
      var x = Traced(log);
      // blank lines inside a run of text are text, not ignorable whitespace
      x.Input("<a>\none\n\n tw");
      Assert.Equal(new[] { "start a|a|", "chars \none\n", "chars \n" }, log);
      x.Flush();
      Assert.Equal("chars  tw", log[3]);
      Assert.Equal("\none\n\n tw", x.XText);
      log.Clear();
      x.Reset();
      // With FlushOnEOL off, text is held until markup ends it, so nothing follows the start until
      // "</a>" arrives.
      x.FlushOnEOL = false;
      x.Input("<a>one\ntwo");
      Assert.Equal(new[] { "start a|a|" }, log);
      x.Input("</a>");
      Assert.Equal("chars one\ntwo", log[1]);
    }

    // ---- entities, CDATA, special characters ----

    [Fact]
    public void EntitiesAreExpandedInTextAndAttributes() {
      var x = Licensed.Pass(new Xmlp());
      // 0x1F600 and 128512 are the same code point. Both the hex and the decimal forms must
      // produce the same surrogate pair.
      x.Input("<a t=\"&lt;&quot;&#65;&#x1F600;\">&amp;&gt;&apos;&#x42;&#67;&#128512;</a>");
      Assert.Equal("&>'BC\U0001F600", x.XText);
      Assert.Equal("<\"A\U0001F600", x.Attr("t"));
    }

    [Fact]
    public void EvalEntityReportsEachEntityAndMayGiveItsValue() {
      var x = Licensed.Pass(new Xmlp());
      var seen = new List<string>();
      // Predefined entities arrive with their value already filled in, and unknown ones with "".
      // Leaving Value empty keeps the reference as literal text, as with "&other;".
      x.OnEvalEntity += (s, e) => { seen.Add(e.Entity + "=" + e.Value); if (e.Entity == "me") e.Value = "Bob"; };
      x.Input("<a>&lt;&me;&other;</a>");
      Assert.Equal(new[] { "lt=<", "me=", "other=" }, seen);
      Assert.Equal("<Bob&other;", x.XText);
    }

    [Fact]
    public void CdataIsASpecialSectionWhoseTextIsKeptRaw() {
      var log = new List<string>();
      var x = Traced(log);
      // "]]]]><![CDATA[>" is the usual way to carry "]]>": the first section ends after "]]" and
      // the second holds ">". Section text is not entity-expanded.
      x.Input("<a>x<![CDATA[<b>&amp;]]]]><![CDATA[>]]></a>");
      Assert.Equal(new[] { "start a|a|", "chars x", "special CDATA|<b>&amp;]]", "special CDATA|>", "end a" }, log);
      Assert.Equal("x<b>&amp;]]>", x.XText);
    }

    [Fact]
    public void MarkupEndsOnlyAtItsOwnCloser() {
      var log = new List<string>();
      var x = Traced(log);
      // A ">" inside quotes, inside the DOCTYPE internal subset, inside a comment or inside a PI
      // must not end the markup early.
      x.Input("<!DOCTYPE r [<!ENTITY e \"v\">]><r k=\"a>b\" j='\"'><!-- 1 > 0 --><?p a>b?></r>");
      Assert.Equal(new[] { "meta <!DOCTYPE r [<!ENTITY e \"v\">]>", "start r|r|", "comment  1 > 0 ", "pi <?p a>b?>", "end r" }, log);
      Assert.Equal("a>b", x.Attr("k"));
      Assert.Equal("\"", x.Attr("j"));
    }

    [Fact]
    public void NonAsciiTextSurvivesEventsSubTreeAndSaveLoad() {
      string file = Path.GetTempFileName();
      var log = new List<string>();
      var x = Traced(log);
      // &#233; is é. The check expects it as the same character as the literal one in the text.
      x.Input("<r><caf\u00e9 k=\"\u20ac\">na\u00efve &#233;</caf\u00e9></r>");
      Assert.Contains("chars na\u00efve \u00e9", log);
      x.SaveDOM(file);
      var y = Licensed.Pass(new Xmlp());
      y.LoadDOM(file);
      File.Delete(file);
      y.XPath = "/r/caf\u00e9";
      Assert.Equal("na\u00efve \u00e9", y.XText);
      Assert.Equal("\u20ac", y.Attr("k"));
      Assert.EndsWith(" k=\"\u20ac\">na\u00efve \u00e9</caf\u00e9>", y.XSubTree);
    }

    [Fact]
    public void WithoutCacheContentXSubTreeIsRebuiltFromTheDom() {
      var x = Licensed.Pass(new Xmlp());
      // With CacheContent off, XSubTree is serialized from the DOM. Text and attribute values must
      // be escaped again, or "<" and "&" would come back bare.
      x.Config("CacheContent=false");
      x.Input("<r><a k=\"&lt;\">x &amp; y<b/></a></r>");
      x.XPath = "/r/a";
      Assert.Equal("<a k=\"&lt;\">x &amp; y<b/></a>", x.XSubTree);
    }

    [Fact]
    public void ExtraNameAndSpaceCharsWidenTheParsersClasses() {
      var log = new List<string>();
      var x = Traced(log);
      x.ExtraNameChars = "$";
      x.ExtraSpaceChars = "\u00a0";
      // "$" is accepted inside the name. A no-break space separates the name from the attribute
      // and, as content, is reported as whitespace.
      x.Input("<a$b\u00a0k=\"1\">\u00a0</a$b>");
      Assert.Equal(new[] { "start a$b|a$b|", "ws 1", "end a$b" }, log);
      Assert.Equal("1", x.Attr("k"));
    }

    [Fact]
    public void PreserveWhitespaceReportsBlankTextAsCharacters() {
      var log = new List<string>();
      var x = Traced(log);
      x.Config("PreserveWhitespace=true");
      // Config reads the boolean back as "True", not as the "true" that was set.
      Assert.Equal("True", x.Config("PreserveWhitespace"));
      x.Input("<a> </a>");
      Assert.Equal(new[] { "start a|a|", "chars  ", "end a" }, log);
    }

    // ---- namespaces ----

    [Fact]
    public void DefaultAndNestedNamespacesResolveAndGoOutOfScope() {
      var log = new List<string>();
      var x = Traced(log);
      var inScope = new List<int>();
      // Count of in-scope declarations at each start: a has 1 (the default), q:b has 2, and c is
      // back to 1 once q is unmapped.
      x.OnStartElement += (s, e) => inScope.Add(x.Namespaces.Count);
      x.Input("<a xmlns=\"urn:d\"><q:b xmlns:q=\"urn:q\" q:k=\"1\"/><c/></a>");
      // The default namespace is mapped and unmapped under the empty prefix, hence "map =urn:d"
      // and "unmap ".
      Assert.Equal(new[] { "map =urn:d", "start a|a|urn:d", "map q=urn:q", "start q:b|b|urn:q|empty", "end q:b|empty", "unmap q",
        "start c|c|urn:d|empty", "end c|empty", "end a", "unmap " }, log);
      Assert.Equal(new[] { 1, 2, 1 }, inScope);
      // a step's prefix is looked up where the step starts, so q (declared on b) is matched by local name
      Assert.False(x.HasXPath("/a/q:b"));
      x.XPath = "/a/b";
      Assert.Equal("urn:q", x.XNamespace);
      Assert.Equal("q", x.Namespaces[0].Prefix);
      Assert.Equal("urn:q", x.XAttributes[0].Namespace);
      Assert.Equal("1", x.Attr("q:k"));
    }

    [Fact]
    public void UndeclaredPrefixesAreAcceptedUnlessConfiguredOtherwise() {
      var x = Licensed.Pass(new Xmlp());
      x.Input("<u:a v:k=\"1\"/>");
      // Undeclared prefixes are accepted by default and resolve to an empty namespace.
      Assert.Equal("", x.XNamespace);
      x.Reset();
      // Reset between the cases keeps the earlier parse from carrying over. Each option governs
      // only its own kind of prefix.
      x.Config("IgnoreBadElementPrefixes=false");
      Assert.Throws<IPWorksXmlpException>(() => x.Input("<u:a/>"));
      x.Reset();
      x.Config("IgnoreBadAttributePrefixes=false");
      Assert.Throws<IPWorksXmlpException>(() => x.Input("<a v:k=\"1\"/>"));
    }

    // ---- malformed input ----

    [Theory]
    [InlineData("<a><b></a>")]
    [InlineData("<a></b>")]
    [InlineData("<a k=1/>")]
    [InlineData("<a k/>")]
    [InlineData("<a>x</a>y")]
    [InlineData("< a/>")]
    public void MalformedXmlThrowsWhenValidating(string xml) {
      var x = Licensed.Pass(new Xmlp());
      // Flush is needed so that trailing text such as the "y" after </a> is processed and
      // rejected.
      var ex = Assert.Throws<IPWorksXmlpException>(() => { x.Input(xml); x.Flush(); });
      Assert.Equal(202, ex.Code);
    }

    [Fact]
    public void WithoutValidateMalformedXmlIsParsedLeniently() {
      var log = new List<string>();
      var x = Traced(log);
      x.Validate = false;
      // In lenient mode the unclosed b is closed by </a>, and the unquoted value 1 is kept.
      x.Input("<a><b>t</a><c k=1/>");
      Assert.Equal(new[] { "start a|a|", "start b|b|", "chars t", "end b", "end a", "start c|c||empty", "end c|empty" }, log);
      Assert.Equal("1", x.Attr("k"));
    }

    [Fact]
    public void AnExceptionInAHandlerIsReportedThroughOnErrorAndThrown() {
      var x = Licensed.Pass(new Xmlp());
      var errors = new List<string>();
      x.OnError += (s, e) => errors.Add(e.ErrorCode + " " + e.Description);
      x.OnStartElement += (s, e) => { throw new InvalidOperationException("boom"); };
      // An exception thrown by a handler is reported once through OnError with code -1, then
      // rethrown as an IPWorksXmppException-style component exception carrying its message.
      var ex = Assert.Throws<IPWorksXmlpException>(() => x.Input("<a/>"));
      Assert.Equal(new[] { "-1 External application error: boom" }, errors);
      Assert.Equal(-1, ex.Code);
      Assert.Contains("boom", ex.Message);
    }

    [Fact]
    public void ParseFileOfAMissingFileThrows() {
      var x = Licensed.Pass(new Xmlp());
      Assert.Throws<IPWorksXmlpException>(() => x.ParseFile(Path.Combine(Path.GetTempPath(), "no-such-xmlp4.xml")));
    }
  }
}
