using System;

namespace Xmpp {
  /// <summary>
  /// One Atom entry over its element: in the feed tree when read from a feed, else an element of
  /// its own. u is set once the entry changed since the feed was last written.
  /// </summary>
  internal class EntryNode {
    protected internal XmlElement element;
    internal bool u = false;
    private ObjectList namespaces = new ObjectList();

    public EntryNode() {
      element = new XmlElement();
      element.SetName("", "entry", "http://www.w3.org/2005/Atom");
    }

    // root and index place the element in its feed, which the element itself knows; text is not used.
    public EntryNode(XmlElement element, XmlElement root, int index, string text) {
      this.element = element;
    }

    public XmlElement A() { return element; }

    /// <summary>Namespaces declared on the entry when IS writes it.</summary>
    public void I(ObjectList value) { namespaces = value; }

    /// <summary>Replaces the entry by the parsed xml, in its place in the feed.</summary>
    public virtual void SetXml(string xml) {
      XmlDoc doc = new XmlDoc(this, new object());
      doc.g(xml, true);
      XmlElement parent = element.Parent();
      if (parent != null) {
        int i = 0;
        while (parent.GetChildAt(i) != element) i++;
        parent.InsertAfterIndex(doc.RootElement, i);
        parent.RemoveChild(element);
      }
      element = doc.RootElement;
      u = true;
    }

    public string GetId() { return Get("id"); }
    public string GetTitle() { return Get("title"); }
    public string GetSummary() { return Get("summary"); }
    public string GetAuthorName() { return Get("author/name"); }
    public string GetAuthorEmail() { return Get("author/email"); }
    public string GetCategory() { return Get("category@term"); }
    public void SetAuthorName(string value) { UpdateNode("author/name", value); }
    public void SetAuthorEmail(string value) { UpdateNode("author/email", value); }

    /// <summary>
    /// The content type: 0 text (or none), 1 html, 2 xhtml, 3 other XML such as application/xml.
    /// </summary>
    public int GetFormat() {
      string type = Get("content@type").ToLower();
      return type == "html" ? 1 : type == "xhtml" ? 2 : type.EndsWith("xml") ? 3 : 0;
    }

    // The text of a child path such as "author/name", or of an attribute ("category@term"); "" if absent.
    internal string Get(string path) {
      int at = path.IndexOf('@');
      XmlElement e = Find(at < 0 ? path : BufferUtil.Substring(path, 0, at), false);
      if (e == null) return "";
      if (at < 0) return e.GetContent();
      NamedXmlAttribute a = FindAttribute(e.attributes, BufferUtil.Substring(path, at + 1));
      return a == null ? "" : a.GetValue();
    }

    private XmlElement Find(string path, bool create) {
      XmlElement e = element;
      foreach (string part in BufferUtil.Split(path, "/")) {
        if (part.Length == 0) continue;
        XmlElement child = e.FindChild(part);
        if (child == null) {
          if (!create) return null;
          child = new XmlElement();
          child.SetName("", part, element.GetNamespace());
          e.AppendChild(child);
        }
        e = child;
      }
      return e;
    }

    /// <summary>Sets the text of a child path (or "path@attribute"), adding what is missing.</summary>
    public void UpdateNode(string name, string value) {
      int at = name.IndexOf('@');
      XmlElement e = Find(at < 0 ? name : BufferUtil.Substring(name, 0, at), true);
      if (at < 0) e.SetContent(value);
      else {
        NamedXmlAttribute a = FindAttribute(e.attributes, BufferUtil.Substring(name, at + 1));
        if (a == null) e.attributes.Add(new NamedXmlAttribute(BufferUtil.Substring(name, at + 1), "", "", value));
        else a.Value = value;
      }
      u = true;
    }

    protected internal NamedXmlAttribute FindAttribute(ObjectList attributes, string name) {
      for (int i = 0; i < attributes.Size(); i++) {
        if (((NamedXmlAttribute) attributes.GetItem(i)).GetName().Equals(name))
          return (NamedXmlAttribute) attributes.GetItem(i);
      }
      return null;
    }

    /// <summary>
    /// Writes the entry as an XML document, declaring the namespaces set by I and those the entry
    /// element declares for prefixes I leaves out.
    /// </summary>
    public void IS(ByteBuffer buffer) {
      ObjectList declared = new ObjectList();
      declared.AddRange(namespaces);
      foreach (NamespaceBinding n in element.namespaces) {
        bool seen = false;
        foreach (NamespaceBinding d in namespaces) seen |= Prefix(d) == Prefix(n);
        if (!seen) declared.Add(n);
      }
      buffer.AppendText("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n");
      Write(element, buffer, declared);
    }

    // The engine marks the default namespace with the prefix "xmlns" or "".
    private static string Prefix(NamespaceBinding n) { return n.GetPrefix() == "xmlns" ? "" : n.GetPrefix(); }

    private static void Write(XmlElement e, ByteBuffer buffer, ObjectList declared) {
      buffer.AppendText("<" + e.GetQualifiedName());
      foreach (NamespaceBinding n in declared) {
        buffer.AppendText(" xmlns" + (Prefix(n).Length > 0 ? ":" + Prefix(n) : "") + "=\"" + Escape(n.GetUri()) + "\"");
      }
      foreach (NamedXmlAttribute a in e.attributes)
        buffer.AppendText(" " + (a.GetPrefix().Length > 0 ? a.GetPrefix() + ":" : "") + a.GetName() + "=\"" + Escape(a.GetValue()) + "\"");
      if (e.GetContent().Length == 0 && e.FirstChild() == null) {
        buffer.AppendText("/>");
        return;
      }
      buffer.AppendText(">" + Escape(e.GetContent()));
      for (XmlElement child = e.FirstChild(); child != null; child = child.NextSibling())
        Write(child, buffer, child.namespaces);
      buffer.AppendText("</" + e.GetQualifiedName() + ">");
    }

    private static string Escape(string s) {
      return s.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;");
    }
  }
}
