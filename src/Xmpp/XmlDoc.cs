using System;
using System.Text;

namespace Xmpp {
  /// <summary>
  /// XML engine: an incremental SAX-style parser fed with text (R), which raises events to the
  /// owner (IXmlContentEvents) through virtual hooks, optionally builds a DOM of XmlElement nodes
  /// and lets callers walk it with a simple XPath (SetXPath, TrySetXPath, HasXPath and the getters
  /// of the current element).
  /// Positions kept on each element are offsets into the cached input: startPosition at '&lt;' of
  /// the start tag, lineNumber just after it, columnNumber at '&lt;' of the end tag and
  /// endPosition just after it, so M(lineNumber, columnNumber) is the element's raw inner text.
  /// </summary>
  internal class XmlDoc : IEngineAccess {
    private IXmlContentEvents events;
    /// <summary>
    /// Defaults: a DOM is built, errors throw, input is cached, and undeclared prefixes are let
    /// through.
    /// </summary>
    private bool buildDom = true, flushOnEol, validate = true, cacheContent = true, preserveWhitespace;
    private bool ignoreBadElementPrefixes = true, ignoreBadAttributePrefixes = true;
    private string extraNameChars = "", extraSpaceChars = "";

    private XmlElement root, current;
    private ObjectList attributes = new ObjectList();
    private ObjectList namespaces = new ObjectList();     // in-scope bindings while parsing
    /// <summary>
    /// Entry layout is {qname, ns, local, decl count, XmlElement}. The count says how many bindings
    /// this element pushed onto namespaces; CloseElement pops exactly that many. The element is
    /// null when buildDom was off at the start tag.
    /// </summary>
    private ObjectList open = new ObjectList();           // open elements: {qname, ns, local, decl count, XmlElement}
    private StringBuilder source = new StringBuilder();
    private StringBuilder text = new StringBuilder();
    private StringBuilder markup = new StringBuilder();
    /// <summary>
    /// state 0 means text and 1 means inside markup. markupStart is the offset of the '&lt;' of the
    /// latest markup, which StartTag and CloseElement turn into element positions.
    /// </summary>
    private int state, offset, markupStart, bracketDepth;
    private char quote;
    /// <summary>
    /// Once a run holds real text, later blank pieces of it flushed at end of line are reported as
    /// characters, not as ignorable white space.
    /// </summary>
    private bool textRun;                                 // this run of text (since the last markup) is not blank
    private EngineException pending;

    public XmlDoc(object owner, object syncRoot) : base(syncRoot) {
      events = owner as IXmlContentEvents;
    }

    // ---- options ----
    public bool GetBuildDom() { return buildDom; }
    public void SetBuildDom(bool value) { buildDom = value; }
    public bool GetFlushOnEol() { return flushOnEol; }
    public void SetFlushOnEol(bool value) { flushOnEol = value; }
    public bool GetValidate() { return validate; }
    public void SetValidate(bool value) { validate = value; }
    public string GetExtraNameChars() { return extraNameChars; }
    /// <summary>
    /// Null is stored as "" so that IndexOf in IsSpace and IsNameChar always has a string.
    /// </summary>
    public void SetExtraNameChars(string value) { extraNameChars = value == null ? "" : value; }
    public string GetExtraSpaceChars() { return extraSpaceChars; }
    public void SetExtraSpaceChars(string value) { extraSpaceChars = value == null ? "" : value; }
    /// <summary>CacheContent: keep the input text for M and GetElementXml.</summary>
    public void SetCacheContent(bool value) { cacheContent = value; }
    /// <summary>PreserveWhitespace: report white space only text as characters.</summary>
    public void T(bool value) { preserveWhitespace = value; }
    /// <summary>Strict element prefixes: f(false) lets an undeclared prefix pass, as the XMPP
    /// stanzas cut out of a stream (stream:features, stream:error) need.</summary>
    public void f(bool value) { ignoreBadElementPrefixes = !value; }
    public int GetOffset() { return offset; }

    /// <summary>Configuration settings of the parser.</summary>
    public string c(ClientOptions option) {
      bool value = option.GetBoolValue();
      // A query returns the current value as "True" or "False". A set takes the value read above.
      // Unknown settings fall through and return "".
      if (option.Is("IgnoreBadAttributePrefixes")) { if (option.IsQuery()) return "" + ignoreBadAttributePrefixes; ignoreBadAttributePrefixes = value; }
      else if (option.Is("IgnoreBadElementPrefixes")) { if (option.IsQuery()) return "" + ignoreBadElementPrefixes; ignoreBadElementPrefixes = value; }
      else if (option.Is("CacheContent")) { if (option.IsQuery()) return "" + cacheContent; cacheContent = value; }
      else if (option.Is("PreserveWhitespace")) { if (option.IsQuery()) return "" + preserveWhitespace; preserveWhitespace = value; }
      return "";
    }
    public override string Config(string setting) { return c(new ClientOptions(setting)); }
    public void Dispose() { Reset(); }

    // ---- parsing ----
    /// <summary>Clears the parser, the DOM and the cached input; options are kept.</summary>
    public virtual void Reset() {
      root = current = null;
      attributes = new ObjectList();
      namespaces = new ObjectList();
      open.Clear();
      // One chained assignment sets all three buffers to length 0.
      source.Length = text.Length = markup.Length = 0;
      state = offset = bracketDepth = 0;
      quote = '\0';
      textRun = false;
      pending = null;
    }

    /// <summary>Parses the next piece of input.</summary>
    public void R(string data) {
      if (data == null) return;
      for (int i = 0; i < data.Length; i++) OnChar(data[i]);
      A();
    }

    /// <summary>Parses a whole document, after a Reset if reset is true, and points XPath at its root.</summary>
    public void g(string data, bool reset) {
      // S flushes trailing text before XPath moves to the root, so the root's content is complete.
      if (reset) Reset();
      R(data);
      S();
      current = root;
      if (root != null) attributes = root.attributes;
    }

    /// <summary>Parses a file.</summary>
    public void z(string fileName) {
      string data;
      try {
        data = System.IO.File.ReadAllText(fileName);
      } catch (Exception e) {
        // Any read failure, such as a missing file or no access, reaches the caller as an
        // EngineException.
        throw new EngineException(e);
      }
      g(data, true);
    }

    /// <summary>Flushes text held back by the parser.</summary>
    public void S() {
      // Only text is flushed. Unterminated markup at the end stays in the markup buffer and raises
      // no event.
      if (state == 0 && text.Length > 0) FlushText();
      A();
    }

    public override void FireError(int code, string description) {
      if (events != null) events.FireError(code, description);
    }

    public QualifiedName2 d(string qualifiedName, string prefix, string localName, string namespaceUri) {
      return new QualifiedName2(prefix, localName, namespaceUri, qualifiedName);
    }

    /// <summary>Takes one input character.</summary>
    protected internal virtual void OnChar(char c) {
      // Offsets count every character, but source grows only while caching. Element positions
      // match source only if caching was on since the last Reset; otherwise M returns "" or
      // another part of the input.
      if (cacheContent) source.Append(c);
      offset++;
      if (state == 0) {
        if (c == '<') {
          if (text.Length > 0) FlushText();
          textRun = false;
          // offset was already incremented, so offset - 1 is the index of this '<'.
          markupStart = offset - 1;
          markup.Append(c);
          state = 1;
          quote = '\0';
          bracketDepth = 0;
        } else {
          text.Append(c);
          // With flushOnEol, each newline flushes the line. Leading blank lines before any text
          // stay held, so indentation is not sent one line at a time.
          if (c == '\n' && flushOnEol && (textRun || !IsBlank(text.ToString()))) FlushText();
        }
        return;
      }
      markup.Append(c);
      // The buffer is cleared and the state is back to text before Markup runs. If Markup throws,
      // the next character starts fresh.
      if (EndOfMarkup(c)) {
        string m = markup.ToString();
        markup.Length = 0;
        state = 0;
        Markup(m);
      }
    }

    /// <summary>
    /// head holds at most 9 characters, the length of "&lt;![CDATA[".
    /// </summary>
    private bool EndOfMarkup(char c) {
      int n = markup.Length;
      string head = markup.ToString(0, Math.Min(n, 9));
      // The minimum lengths stop the opening from also counting as the close. "<!-->" (5) does not
      // end a comment; "<!---->" (7) does.
      if (head.StartsWith("<!--")) return n >= 7 && c == '>' && markup[n - 2] == '-' && markup[n - 3] == '-';
      // 12 is 9 for "<![CDATA[" plus 3 for "]]>".
      if (head.StartsWith("<![CDATA[")) return n >= 12 && c == '>' && markup[n - 2] == ']' && markup[n - 3] == ']';
      // Until "<!" can no longer become "<!--" or "<![CDATA[", a '>' does not end the markup.
      if ("<!--".StartsWith(head) || "<![CDATA[".StartsWith(head)) return false;
      if (head.StartsWith("<?")) return n >= 4 && c == '>' && markup[n - 2] == '?';
      // A '>' inside a quoted attribute value, or inside [...] as in a DOCTYPE internal subset,
      // does not end the markup.
      if (quote != '\0') { if (c == quote) quote = '\0'; return false; }
      if (c == '"' || c == '\'') quote = c;
      else if (c == '[') bracketDepth++;
      else if (c == ']') bracketDepth--;
      return c == '>' && bracketDepth <= 0;
    }

    private void Markup(string m) {
      // Comments and CDATA are tested before the general "<!" branch, since both also start with
      // "<!".
      if (m.StartsWith("<!--")) {
        // 4 strips "<!--" and 7 strips it together with "-->".
        if (events != null) events.FireComment(m.Substring(4, m.Length - 7));
      } else if (m.StartsWith("<![CDATA[")) {
        // CDATA text is added without entity expansion and raised as a special section, not as
        // characters.
        string data = m.Substring(9, m.Length - 12);
        AddContent(data);
        OnEntityData("CDATA", data);
      } else if (m.StartsWith("<?")) {
        if (events != null) events.FirePI(m);
      } else if (m.StartsWith("<!")) {
        if (events != null) events.FireMeta(m);
      } else if (m.StartsWith("</")) {
        // Trim allows white space before the '>', as in "</a >".
        EndTag(m.Substring(2, m.Length - 3).Trim());
      } else {
        StartTag(m);
      }
    }

    private object[] Top() { return (object[]) open[open.Count - 1]; }

    /// <summary>
    /// Text goes only to the innermost open element. All text of an element is joined into one
    /// content string, with no record of where it stood between children.
    /// </summary>
    private void AddContent(string data) {
      if (buildDom && open.Count > 0) {
        XmlElement e = (XmlElement) Top()[4];
        if (e != null) e.content.Append(data);
      }
    }

    private void FlushText() {
      string data = text.ToString();
      text.Length = 0;
      // Entities are expanded before the blank test, so "&#32;" counts as white space.
      data = Expand(data);
      bool blank = IsBlank(data);
      // Blank text before any real text in the run is only reported as ignorable white space and
      // is not added to the DOM, unless preserveWhitespace is set.
      if (blank && !textRun && !preserveWhitespace) {
        if (events != null) events.FireIgnorableWhitespace(data);
        return;
      }
      if (open.Count == 0) {
        // Text outside the document element is dropped without an event. It is an error only when
        // validating and not blank.
        if (validate && !blank) Error(202, "Text outside the document element.");
        return;
      }
      textRun = true;
      AddContent(data);
      OnCharacters(data);
    }

    private bool IsBlank(string data) {
      for (int i = 0; i < data.Length; i++) if (!IsSpace(data[i])) return false;
      return true;
    }

    /// <summary>
    /// Each "&amp;name;" is replaced through ResolveEntity: "a&amp;lt;b" becomes "a&lt;b". An
    /// '&amp;' with no later ';' and everything after it is copied as is, so "a &amp; b" is
    /// unchanged.
    /// </summary>
    private string Expand(string data) {
      int amp = data.IndexOf('&');
      if (amp < 0) return data;
      StringBuilder result = new StringBuilder();
      int pos = 0;
      while (amp >= 0) {
        int semi = data.IndexOf(';', amp);
        if (semi < 0) break;
        result.Append(data, pos, amp - pos);
        StringBuilder value = new StringBuilder();
        ResolveEntity(data.Substring(amp + 1, semi - amp - 1), value);
        result.Append(value.ToString());
        pos = semi + 1;
        amp = data.IndexOf('&', pos);
      }
      result.Append(data, pos, data.Length - pos);
      return result.ToString();
    }

    private bool IsSpace(char c) { return c == ' ' || c == '\t' || c == '\r' || c == '\n' || extraSpaceChars.IndexOf(c) >= 0; }
    private bool IsNameChar(char c) { return Char.IsLetterOrDigit(c) || c == '_' || c == ':' || c == '-' || c == '.' || extraNameChars.IndexOf(c) >= 0; }

    /// <summary>
    /// With validate off, errors are skipped and each caller goes on with its own fallback.
    /// </summary>
    private void Error(int code, string message) {
      if (validate) throw new EngineException(code, message);
    }

    /// <summary>
    /// "xml" is always bound. The search runs newest first, so an inner declaration hides an outer
    /// one. Prefix "" finds the default namespace, and no binding gives null.
    /// </summary>
    private string Lookup(string prefix) {
      if (prefix == "xml") return "http://www.w3.org/XML/1998/namespace";
      for (int i = namespaces.Count - 1; i >= 0; i--) {
        NamespaceBinding b = (NamespaceBinding) namespaces[i];
        if (b.GetPrefix() == prefix) return b.GetUri();
      }
      return null;
    }

    private void StartTag(string m) {
      bool empty = m.EndsWith("/>");
      // Strips '<' and '>' or "/>": "<a x='1'/>" gives body "a x='1'".
      string body = m.Substring(1, m.Length - (empty ? 3 : 2));
      int i = 0;
      while (i < body.Length && IsNameChar(body[i])) i++;
      string qname = body.Substring(0, i);
      if (qname.Length == 0) { Error(202, "Invalid element name."); return; }
      ObjectList attrNames = new ObjectList(), attrValues = new ObjectList();
      while (i < body.Length) {
        while (i < body.Length && IsSpace(body[i])) i++;
        if (i >= body.Length) break;
        int start = i;
        while (i < body.Length && IsNameChar(body[i])) i++;
        string name = body.Substring(start, i - start);
        while (i < body.Length && IsSpace(body[i])) i++;
        string value = "";
        // A character that is neither a name character nor a space is skipped one at a time, so
        // parsing goes on when not validating.
        if (name.Length == 0) { Error(202, "Invalid attribute in element " + qname + "."); i++; continue; }
        if (i < body.Length && body[i] == '=') {
          i++;
          while (i < body.Length && IsSpace(body[i])) i++;
          if (i < body.Length && (body[i] == '"' || body[i] == '\'')) {
            int close = body.IndexOf(body[i], i + 1);
            // An unclosed quote takes the rest of the tag as the value.
            if (close < 0) close = body.Length;
            value = body.Substring(i + 1, close - i - 1);
            i = close + 1;
          } else {
            Error(202, "Attribute value of " + name + " is not quoted.");
            start = i;
            while (i < body.Length && !IsSpace(body[i])) i++;
            value = body.Substring(start, i - start);
          }
        } else Error(202, "Attribute " + name + " has no value.");
        attrNames.Add(name);
        attrValues.Add(Expand(value));
      }
      // namespace declarations come first
      ObjectList declared = new ObjectList();
      // Declarations are bound before any attribute is resolved, so a prefix declared on the same
      // tag works: <a xmlns:p="u" p:x="1"/>.
      for (int k = 0; k < attrNames.Count; k++) {
        string name = (string) attrNames[k];
        if (name == "xmlns" || name.StartsWith("xmlns:")) {
          // "xmlns" gives the default prefix "", and "xmlns:p" gives "p".
          string prefix = name.Length > 5 ? name.Substring(6) : "";
          NamespaceBinding binding = new NamespaceBinding((string) attrValues[k], prefix);
          namespaces.Add(binding);
          declared.Add(binding);
          OnNamespaceDeclared(prefix, binding.GetUri());
        }
      }
      ObjectList list = new ObjectList();
      for (int k = 0; k < attrNames.Count; k++) {
        string name = (string) attrNames[k];
        if (name == "xmlns" || name.StartsWith("xmlns:")) continue;
        // An unprefixed attribute gets namespace "", never the default namespace.
        string prefix = "", local = name, ns = "";
        int colon = name.IndexOf(':');
        // colon > 0, so a leading ':' leaves the whole name as the local name.
        if (colon > 0) {
          prefix = name.Substring(0, colon);
          local = name.Substring(colon + 1);
          ns = Lookup(prefix);
          if (ns == null) {
            if (!ignoreBadAttributePrefixes) Error(202, "Undeclared prefix in attribute " + name + ".");
            ns = "";
          }
        }
        list.Add(new NamedXmlAttribute(local, ns, prefix, (string) attrValues[k]));
      }
      string elPrefix = "", elLocal = qname;
      int c = qname.IndexOf(':');
      if (c > 0) { elPrefix = qname.Substring(0, c); elLocal = qname.Substring(c + 1); }
      // An unprefixed element takes the default namespace through Lookup(""), or "" when none is
      // declared.
      string elNs = Lookup(elPrefix);
      if (elNs == null) {
        if (elPrefix.Length > 0 && !ignoreBadElementPrefixes) Error(202, "Undeclared prefix in element " + qname + ".");
        elNs = "";
      }
      XmlElement element = null;
      if (buildDom) {
        XmlElement parent = open.Count > 0 ? (XmlElement) Top()[4] : null;
        // startPosition is the '<' and lineNumber is just after the '>'. columnNumber and
        // endPosition start there too, so an empty element has inner text "" and ends after "/>".
        element = new XmlElement(parent, elNs, qname, elPrefix, elLocal, list, declared, markupStart, offset);
        element.columnNumber = element.endPosition = offset;
        if (parent != null) parent.AppendChild(element);
        else if (open.Count == 0) root = element;
        current = element;
      }
      // attributes points at this tag's list, so D and N read it during OnStartElement.
      attributes = list;
      open.Add(new object[] { qname, elNs, elLocal, declared.Count, element });
      OnStartElement(elNs, elLocal, qname, empty);
      // An empty tag is pushed first, so CloseElement can pop it and raise its end right after its
      // start.
      if (empty) CloseElement(true);
    }

    private void EndTag(string qname) {
      // The nearest matching open element is taken, searching from the innermost.
      int match = open.Count - 1;
      while (match >= 0 && (string) ((object[]) open[match])[0] != qname) match--;
      // When validating, a mismatch throws before anything is closed. Otherwise every element
      // above the match closes too: <a><b></a> closes b, then a. An end tag matching nothing is
      // dropped.
      if (match < 0 || (match != open.Count - 1 && validate)) {
        Error(202, "Unexpected end tag </" + qname + ">.");
        if (match < 0) return;
      }
      while (open.Count - 1 >= match) CloseElement(false);
    }

    private void CloseElement(bool empty) {
      object[] top = Top();
      open.RemoveAt(open.Count - 1);
      XmlElement element = (XmlElement) top[4];
      if (element != null) {
        // For <a>hi</a> read from offset 0: lineNumber 3, columnNumber 5 (the '<' of "</a>"),
        // endPosition 9, and M(3, 5) is "hi".
        if (!empty) element.columnNumber = markupStart;
        element.endPosition = offset;
      }
      // The end event comes before the element's prefix mappings end, and the bindings are popped
      // newest first.
      OnEndElement((string) top[1], (string) top[2], (string) top[0], empty);
      for (int k = (int) top[3]; k > 0; k--) {
        NamespaceBinding binding = (NamespaceBinding) namespaces[namespaces.Count - 1];
        namespaces.RemoveAt(namespaces.Count - 1);
        RemoveAttribute(binding.GetPrefix());
      }
      // After the document element closes, XPath points at the root again.
      if (open.Count == 0 && root != null) {
        current = root;
        attributes = root.attributes;
      }
    }

    // ---- event hooks ----
    public virtual void OnStartElement(string ns, string localName, string qualifiedName, bool isEmpty) {
      if (events != null) events.FireStartElement(ns, localName, qualifiedName, isEmpty);
    }
    public virtual void OnEndElement(string ns, string localName, string qualifiedName, bool isEmpty) {
      if (events != null) events.FireEndElement(ns, localName, qualifiedName, isEmpty);
    }
    public virtual void OnCharacters(string data) {
      if (events != null) events.FireCharacters(TextDecoder.Encode(data, GetCharset()));
    }
    public virtual void OnEntityData(string type, string data) {
      if (events != null) events.FireSpecialSection(type, data);
    }
    public virtual void OnNamespaceDeclared(string prefix, string uri) {
      if (events != null) events.FireStartPrefixMapping(prefix, uri);
    }
    /// <summary>End of the scope of a namespace declaration.</summary>
    public virtual void RemoveAttribute(string prefix) {
      if (events != null) events.FireEndPrefixMapping(prefix);
    }
    /// <summary>Puts the value of entity name into result; the owner may change it.</summary>
    public virtual void ResolveEntity(string name, StringBuilder result) {
      string value = null;
      if (name == "lt") value = "<";
      else if (name == "gt") value = ">";
      else if (name == "amp") value = "&";
      else if (name == "apos") value = "'";
      else if (name == "quot") value = "\"";
      else if (name.StartsWith("#")) {
        try {
          // "#65" and "#x41" both give 'A'. A value above 0xFFFF becomes a surrogate pair. A value
          // that does not parse, or one above 0x10FFFF, is caught and left unresolved.
          int code = name.StartsWith("#x") ? Convert.ToInt32(name.Substring(2), 16) : int.Parse(name.Substring(1));
          value = code > 0xFFFF ? Char.ConvertFromUtf32(code) : "" + (char) code;
        } catch (Exception) {}
      }
      if (events != null) {
        string[] v = new string[] { value == null ? "" : value };
        events.FireEvalEntity(name, v);
        // The owner sees the built-in value in v[0]. A null or empty answer keeps it, so an entity
        // cannot be mapped to "".
        if (v[0] != null && v[0].Length > 0) value = v[0];
      }
      // An entity with no value is written back as "&name;".
      result.Append(value == null ? "&" + name + ";" : value);
    }

    // ---- DOM and XPath ----
    /// <summary>The document element.</summary>
    public XmlElement RootElement {
      get { return root; }
      // Setting the root also points XPath and the attribute list at it.
      set { root = current = value; attributes = value == null ? new ObjectList() : value.attributes; }
    }
    /// <summary>The element XPath points at.</summary>
    public XmlElement F { get { return current; } }
    /// <summary>The attributes of the current element (or of the start tag being parsed).</summary>
    public ObjectList D { get { return attributes; } }

    private XmlElement Resolve(string path) {
      // Null, "" and "/" all mean the root, which may be null.
      if (path == null || path.Length == 0 || path == "/") return root;
      XmlElement start = path.StartsWith("/") ? root : current;
      if (start == null) return null;
      StringTokenizer steps = new StringTokenizer(path, "/");
      if (!steps.HasMoreTokens()) return start;
      try {
        // An exception while walking the path counts as no such element.
        return start.ResolvePath(steps, path.StartsWith("/"));
      } catch (Exception) {
        return null;
      }
    }

    /// <summary>Sets XPath; throws if it points at no element.</summary>
    public void SetXPath(string path) {
      XmlElement element = Resolve(path);
      // "" and "/" never throw, even with no root; XPath then points at nothing.
      if (element == null && !(path == null || path.Length == 0 || path == "/")) throw new EngineException(203, "XPath does not exist: " + path + ".");
      current = element;
      attributes = element == null ? new ObjectList() : element.attributes;
    }
    /// <summary>Whether path points at an element; XPath does not move.</summary>
    public bool HasXPath(string path) { return Resolve(path) != null; }
    /// <summary>Sets XPath if path exists.</summary>
    public bool TrySetXPath(string path) {
      if (!HasXPath(path)) return false;
      SetXPath(path);
      return true;
    }

    /// <summary>The XPath of the current element, with child indexes.</summary>
    public string GetXPath() { return PathOf(current); }
    private string PathOf(XmlElement e) {
      if (e == null) return "";
      XmlElement parent = e.Parent();
      // The root gets no index, and each step below it gets a 1-based index among siblings of that
      // name: the second entry under feed is "/feed/entry[2]".
      if (parent == null || e == root) return "/" + e.GetQualifiedName();
      int index = 1;
      for (XmlElement s = parent.FirstChild(); s != null && s != e; s = s.NextSibling())
        if (s.MatchesName(e.GetQualifiedName())) index++;
      return PathOf(parent) + "/" + e.GetQualifiedName() + "[" + index + "]";
    }
    public string GetElementName() { return current == null ? "" : current.GetQualifiedName(); }
    public string GetElementLocalName() { return current == null ? "" : current.GetLocalName(); }
    public string GetElementPrefix() { return current == null ? "" : current.GetPrefix(); }
    public string GetElementNamespace() { return current == null ? "" : current.GetNamespace(); }
    public string GetParentXPath() { return current == null ? "" : PathOf(current.Parent()); }
    public string GetElementText() { return current == null ? "" : current.GetContent(); }
    /// <summary>The text of the current element and of all its descendants.</summary>
    public string GetAllText() {
      StringBuilder result = new StringBuilder();
      AllText(current, result);
      return result.ToString();
    }
    private void AllText(XmlElement e, StringBuilder result) {
      if (e == null) return;
      result.Append(e.GetContent());
      for (XmlElement child = e.FirstChild(); child != null; child = child.NextSibling()) AllText(child, result);
    }
    public int GetChildCount() { return current == null ? 0 : current.GetChildCount(); }
    public ObjectList b() { return current == null ? new ObjectList() : current.GetChildren(); }
    /// <summary>The namespaces declared on the current element, or in scope while parsing.</summary>
    public ObjectList GetNamespaces() { return current == null || open.Count > 0 ? namespaces : current.namespaces; }
    public int GetNamespaceCount() { return GetNamespaces().Size(); }
    public NamespaceBinding GetNamespaceAt(int index) { return (NamespaceBinding) GetNamespaces().ItemAt(index); }

    /// <summary>Value of attribute name ("prefix:name" or "name") of the current element, or "".</summary>
    public string N(string name) {
      for (int i = 0; i < attributes.Count; i++) {
        NamedXmlAttribute a = (NamedXmlAttribute) attributes[i];
        // The local name alone also matches a prefixed attribute, so "x" finds "p:x". The first
        // match wins.
        if (a.GetName() == name || (a.GetPrefix().Length > 0 && a.GetPrefix() + ":" + a.GetName() == name)) return a.GetValue();
      }
      return "";
    }
    public int GetAttributeCount() { return attributes.Count; }
    public string GetAttributeName(int index) {
      NamedXmlAttribute a = (NamedXmlAttribute) attributes[index];
      return a.GetPrefix().Length > 0 ? a.GetPrefix() + ":" + a.GetName() : a.GetName();
    }
    public string GetAttributeValue(int index) { return ((NamedXmlAttribute) attributes[index]).GetValue(); }

    /// <summary>Raw input between two offsets (see the class summary); "" when not cached.</summary>
    public string M(int start, int end) {
      // Offsets outside the cached input give "".
      if (start < 0 || end > source.Length || end < start) return "";
      return source.ToString(start, end - start);
    }

    /// <summary>The current element as XML: its source text, or rebuilt when not cached.</summary>
    public string GetElementXml() {
      if (current == null) return "";
      // Cached source is used when the element's whole span is in it. Otherwise XML is rebuilt
      // from the DOM, with all text placed before the child elements.
      if (current.endPosition > current.startPosition && current.endPosition <= source.Length)
        return M(current.startPosition, current.endPosition);
      StringBuilder result = new StringBuilder();
      Write(current, result);
      return result.ToString();
    }
    /// <summary>
    /// '&amp;' is replaced first so the entities added after it are not escaped again. Values are
    /// written inside double quotes, so '\'' is left as is.
    /// </summary>
    private static string Escape(string s) { return s.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;"); }
    private void Write(XmlElement e, StringBuilder result) {
      result.Append('<').Append(e.GetQualifiedName());
      foreach (NamespaceBinding n in e.namespaces)
        result.Append(n.GetPrefix().Length > 0 ? " xmlns:" + n.GetPrefix() : " xmlns").Append("=\"").Append(Escape(n.GetUri())).Append('"');
      foreach (NamedXmlAttribute a in e.attributes)
        result.Append(' ').Append(a.GetPrefix().Length > 0 ? a.GetPrefix() + ":" : "").Append(a.GetName()).Append("=\"").Append(Escape(a.GetValue())).Append('"');
      // No text and no children are written as a self-closing tag.
      if (e.GetContent().Length == 0 && e.FirstChild() == null) { result.Append("/>"); return; }
      result.Append('>').Append(Escape(e.GetContent()));
      for (XmlElement child = e.FirstChild(); child != null; child = child.NextSibling()) Write(child, result);
      result.Append("</").Append(e.GetQualifiedName()).Append('>');
    }

    /// <summary>SaveDOM / LoadDOM.</summary>
    public void SaveDom(string fileName) { new DocumentFileWriter().SaveToFile(this, fileName); }
    public void LoadDom(string fileName) { new DocumentReader().LoadFromFile(this, fileName); }
  }
}
