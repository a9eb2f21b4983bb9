/*
 * Parses a WebDAV multistatus reply from parser events and feeds the results into the owning
 * WebDavResource. A state value marks the position (0 outside multistatus, 1 in multistatus, 2 in
 * response, 3 in propstat, 4 in prop), and depth counts nesting, so unknown elements are skipped
 * and only direct children of prop count as properties. With the resource's suppressBody flag set,
 * five listing values are gathered and each propstat is reported through OnDirectoryEntry.
 * Otherwise each property is added to the resource with its name, namespace, attributes, inner
 * text and propstat status, and each response's raw XML goes to OnResourceProperties.
 */
namespace Xmpp {
  using System;
  using System.Text;
  internal sealed class DavMultiStatusParser : XmlDoc {
    private WebDavResource resource;
    /// <summary>
    /// Outside state 4 this counts the elements of a subtree being skipped; in state 4 it counts
    /// open elements below prop, so 1 means inside a property's own element.
    /// </summary>
    private int depth;
    /// <summary>
    /// Buffer that OnCharacters and CDATA append to. It is null when no text is wanted and is reset
    /// to null at every start tag.
    /// </summary>
    private StringBuilder currentText;
    /// <summary>
    /// Raw text of the current property element. It starts with a rebuilt start tag, grows through
    /// OnChar until the property ends, and is null otherwise.
    /// </summary>
    private StringBuilder propertyXml;
    /// <summary>
    /// Raw text of the current response element, handed to the resource when the response ends;
    /// null outside a response.
    /// </summary>
    private ByteBuffer responseXml;

    /// <summary>
    /// Text gathered for the current response and propstat. The five listing buffers are filled
    /// only when suppressBody is set and are replaced after each propstat.
    /// </summary>
    private StringBuilder href = new StringBuilder();
    private StringBuilder status = new StringBuilder();
    private StringBuilder responseDescription = new StringBuilder();
    private StringBuilder displayName = new StringBuilder();
    private StringBuilder contentLanguage = new StringBuilder();
    private StringBuilder contentLength = new StringBuilder();
    private StringBuilder contentType = new StringBuilder();
    private StringBuilder lastModified = new StringBuilder();
    private int state = 0;
    /// <summary>
    /// Resource property count when the current propstat began, so its status is applied only to
    /// the properties added inside it; -1 outside a propstat.
    /// </summary>
    private int firstPropertyIndex = -1;

    /// <summary>
    /// Parallel lists, index for index, of the prefixes and URIs of namespaces in scope, used to
    /// re-emit xmlns declarations on rebuilt start tags.
    /// </summary>
    private ObjectList nsPrefixes = new ObjectList();
    private ObjectList nsUris = new ObjectList();
    /// <summary>
    /// Snapshot of the attributes of the element last passed to BuildAttributes, read and cleared
    /// when a property ends.
    /// </summary>
    private ObjectList elementAttributes = new ObjectList();

    internal DavMultiStatusParser(WebDavResource owner, object syncRoot) : base(null, syncRoot) {
      resource = owner;
      SetBuildDom(false);
      SetValidate(true);
    }

    /// <summary>
    /// Every raw character is copied into whichever property and response recordings are open,
    /// which is how their full XML text is captured.
    /// </summary>
    protected internal override void OnChar(char c) {
      if (propertyXml != null) propertyXml.Append(c);
      if (responseXml != null) responseXml.AppendChar(c);
      base.OnChar(c);
    }

    /// <summary>
    /// Rebuilds the attribute text of the element being started: first an xmlns declaration for
    /// each tracked prefix (bare xmlns for the empty prefix), then each attribute, e.g. '
    /// xmlns:D="DAV:" id="1"'. An error on one entry drops only that entry, and the attribute list
    /// is snapshotted for OnEndElement.
    /// </summary>
    private string BuildAttributes() {
      StringBuilder result = new StringBuilder();
      for (int i = 0; i < nsPrefixes.Size(); i++) {
        try {
          string prefix = (string)nsPrefixes.GetItem(i);
          result.Append(prefix.Length > 0 ? " xmlns:" : " xmlns").Append(prefix).Append("=\"").Append((string)nsUris.GetItem(i)).Append("\"");
        }
        catch (Exception) {
        }
      }
      for (int i = 0; i < base.D.Size(); i++) {
        NamedXmlAttribute attribute = (NamedXmlAttribute)base.D.GetItem(i);
        try {
          result.Append(" ").Append(attribute.GetName()).Append("=\"").Append(attribute.GetValue()).Append("\"");
        }
        catch (EngineException ex) {
          J(ex);
        }
      }
      elementAttributes = (ObjectList)base.D.Clone();
      return result.ToString();
    }

    public override void OnStartElement(string ns, string localName, string qualifiedName, bool isEmpty)
    {
      // Text is collected only for the element just opened; each branch below sets a buffer again
      // if it wants this element's text.
      currentText = null;
      // Inside a skipped subtree, each nested start only deepens the count; inside prop the count
      // is handled at the end of this method.
      if (depth > 0 && state != 4) {
        depth++;
        return;
      }
      // Names are compared as namespace URI plus local name, so <D:href> with D bound to DAV:
      // gives "DAV:href".
      string name = ns + localName;
      switch (state) {
        case 0:
          if (name.Equals("DAV:multistatus")) {
            state = 1;
            return;
          }
          // Any top-level element other than multistatus is skipped as a whole subtree.
          depth++;
          return;
        case 1:
          if (name.Equals("DAV:response")) {
            state = 2;
            // Each response starts with an empty property list and a new href. Its raw XML
            // recording opens with a rebuilt start tag, so the reported text carries its namespace
            // declarations.
            resource.ClearProperties();
            responseXml = new ByteBuffer();
            href = new StringBuilder();
            responseXml.AppendText("<").AppendText(qualifiedName).AppendText(BuildAttributes()).AppendText(">");
            return;
          }
          depth++;
          return;
        case 2:
          if (name.Equals("DAV:href")) {
            // href still falls through to depth++, so its end tag is taken by the skip branch of
            // OnEndElement while its text lands in href.
            currentText = href;
          }
          else if (name.Equals("DAV:propstat")) {
            state = 3;
            firstPropertyIndex = resource.PropertyCount();
            status = new StringBuilder();
            return;
          }
          depth++;
          return;
        case 3:
          if (name.Equals("DAV:status")) {
            currentText = status;
          }
          else if (name.Equals("DAV:prop")) {
            state = 4;
            return;
          }
          else if (name.Equals("DAV:responsedescription")) {
            currentText = responseDescription;
          }
          // status and responsedescription are counted like skipped children, which lets their end
          // tags unwind through the skip branch while their text is captured.
          depth++;
          return;
        case 4:
          break;
        default:
          return;
      }
      // depth 0 here means a direct child of prop, that is, a property element.
      if (depth == 0) {
        // In listing mode only the five listed properties get a text buffer; any other property is
        // passed over without recording.
        if (resource.suppressBody) {
          if (name.Equals("DAV:displayname")
              || name.Equals("DAV:getcontentlanguage")
              || name.Equals("DAV:getcontentlength")
              || name.Equals("DAV:getcontenttype")
              || name.Equals("DAV:getlastmodified")) {
            currentText = new StringBuilder();
          }
        }
        else {
          // Otherwise the property's raw XML recording starts from a rebuilt start tag; an empty
          // element closes it at once with "/>".
          propertyXml = new StringBuilder();
          propertyXml.Append("<").Append(qualifiedName).Append(BuildAttributes()).Append(isEmpty ? "/>" : ">");
        }
      }
      // Every element inside prop is counted, so the matching end can tell a property's own end
      // (count back to 0) from nested ends.
      depth++;
    }

    public override void OnEndElement(string ns, string localName, string qualifiedName, bool isEmpty)
    {
      // Ends inside a skipped subtree only unwind the count.
      if (depth > 0 && state != 4) {
        depth--;
        return;
      }
      switch (state) {
        case 1:
          state = 0;
          return;
        case 2:
          // A response end hands its href and raw XML to the resource unless suppressBody is set,
          // then drops both buffers.
          state = 1;
          if (!resource.suppressBody) {
            resource.OnResourceProperties(href.ToString(), responseXml.GetText());
          }
          href = null;
          responseXml = null;
          return;
        case 3:
          state = 2;
          // A propstat end reports a directory entry in listing mode; otherwise it attaches the
          // status text to each property added inside this propstat.
          if (resource.suppressBody) {
            resource.OnDirectoryEntry(href.ToString(), displayName.ToString(), contentLanguage.ToString(), contentLength.ToString(), contentType.ToString(), lastModified.ToString());
          }
          else {
            try {
              string code = GetStatusCode(status.ToString());
              string text = GetStatusText(status.ToString());
              // For status "HTTP/1.1 404 Not Found" with description "gone", code is "404" and
              // text becomes "Not Found: gone". A "200" status never gets the description added.
              if (!code.Equals("200") && responseDescription.Length > 0) {
                text = text + ": " + responseDescription.ToString();
              }
              // Skipped when the propstat carried no status element.
              if (firstPropertyIndex > -1 && status.Length > 0) {
                for (int i = firstPropertyIndex; i < resource.PropertyCount(); i++) {
                  resource.GetProperty(i).SetLanguage(text);
                }
              }
            }
            catch (EngineException) {
            }
          }
          // Fresh buffers keep values from one propstat out of the next; the listing fields may
          // hold the currentText buffers assigned in OnEndElement.
          displayName = new StringBuilder();
          contentLanguage = new StringBuilder();
          contentLength = new StringBuilder();
          contentType = new StringBuilder();
          lastModified = new StringBuilder();
          firstPropertyIndex = -1;
          status = new StringBuilder();
          responseDescription = new StringBuilder();
          return;
        case 4:
          break;
        default:
          return;
      }
      // depth 0 in state 4 means the prop element itself is closing.
      if (depth == 0) {
        state = 3;
        return;
      }
      depth--;
      // A whole property element has closed only when the count returns to 0; deeper ends just
      // unwind.
      if (depth != 0) {
        return;
      }
      string name = ns + localName;
      try {
        if (resource.suppressBody) {
          if (name.Equals("DAV:displayname")) {
            // In listing mode the gathered buffer itself is kept, replacing the empty default.
            displayName = currentText;
          }
          else if (name.Equals("DAV:getcontentlanguage")) {
            contentLanguage = currentText;
          }
          else if (name.Equals("DAV:getcontentlength")) {
            contentLength = currentText;
          }
          else if (name.Equals("DAV:getcontenttype")) {
            contentType = currentText;
          }
          else if (name.Equals("DAV:getlastmodified")) {
            lastModified = currentText;
          }
        }
        else {
          // Grows the resource's property list by one and fills the new last slot.
          int index = resource.PropertyCount();
          resource.ResizeProperties(index + 1);
          DavProperty property = resource.GetProperty(index);
          string attributes = "";
          // The attributes become the property value as space-separated prefix:name="value" items.
          // The snapshot is then cleared.
          for (int i = 0; i < elementAttributes.Size(); i++) {
            if (i > 0) {
              attributes += " ";
            }
            NamedXmlAttribute attribute = (NamedXmlAttribute)elementAttributes.ItemAt(i);
            attributes += attribute.GetPrefix() + ":" + attribute.GetName() + "=\"" + attribute.GetValue() + "\"";
          }
          elementAttributes.Clear();
          // The prefix of the qualified name (empty when there is no colon) is resolved through
          // the resource's bindings; an unknown prefix gives an empty namespace.
          string prefix = qualifiedName.IndexOf(":") >= 0 ? BufferUtil.Substring(qualifiedName, 0, qualifiedName.IndexOf(":")) : "";
          property.SetValue(attributes);
          property.SetName(localName);
          property.SetXmlNamespace(LookupNamespace(prefix));
          string xml = propertyXml.ToString();
          // Content is the text between the first ">" and the last "<" of the recording, e.g.
          // "<D:getetag>abc</D:getetag>" gives "abc". A recording such as "<D:x/>" has no such
          // span, and no content is set.
          int start = xml.IndexOf(">") + 1;
          int end = xml.LastIndexOf("<");
          if (start > 0 && end > start) {
            property.SetContent(BufferUtil.Substring(xml, start, end));
          }
          propertyXml = null;
        }
      }
      catch (EngineException) {
      }
    }

    /// <summary>
    /// Resolves the five predefined XML entities and decimal references, e.g. "#65" gives "A".
    /// Anything else, including "#x41", which int.Parse rejects, is written back as the literal
    /// "&amp;name;".
    /// </summary>
    public override void ResolveEntity(string name, StringBuilder result)
    {
      result.Length = 0;
      if (name.Equals("lt")) {
        result.Append("<");
      }
      else if (name.Equals("gt")) {
        result.Append(">");
      }
      else if (name.Equals("amp")) {
        result.Append("&");
      }
      else if (name.Equals("apos")) {
        result.Append("'");
      }
      else if (name.Equals("quot")) {
        result.Append("\"");
      }
      else if (name.StartsWith("#")) {
        try {
          char c = (char)int.Parse(BufferUtil.Substring(name, 1));
          result.Append(c);
        }
        catch (Exception) {
        }
      }
      if (result.Length == 0) {
        result.Append("&" + name + ";");
      }
    }

    /// <summary>
    /// Returns the URI of the first binding with this prefix, or an empty string if none matches.
    /// </summary>
    private string LookupNamespace(string prefix)
    {
      for (int i = 0; i < resource.GetNamespaces().Size(); i++) {
        NamespaceBinding binding = (NamespaceBinding)resource.GetNamespaces().ItemAt(i);
        if (binding.GetPrefix().Equals(prefix)) {
          return binding.GetUri();
        }
      }
      return "";
    }

    /// <summary>
    /// Returns the second whitespace-separated token of a status line, e.g. "404" from "HTTP/1.1
    /// 404 Not Found"; if tokenizing fails it falls back to "200".
    /// </summary>
    protected internal string GetStatusCode(string statusLine)
    {
      StringTokenizer tokens = new StringTokenizer(statusLine);
      try {
        tokens.NextToken();
        return tokens.NextToken();
      } catch (Exception) {
        return "200";
      }
    }

    /// <summary>
    /// Returns what follows the code and one separator character, so "HTTP/1.1 207 Multi-Status"
    /// gives "Multi-Status"; any failure gives "OK".
    /// </summary>
    protected internal string GetStatusText(string statusLine)
    {
      StringTokenizer tokens = new StringTokenizer(statusLine);
      try {
        tokens.NextToken();
        string code = tokens.NextToken();
        return BufferUtil.Substring(statusLine, statusLine.IndexOf(code) + code.Length + 1);
      } catch (Exception) {
        return "OK";
      }
    }

    /// <summary>
    /// The resource gets a new binding only when no existing binding has this URI, so a URI keeps
    /// the first prefix seen for it. The local lists instead keep the latest URI for each prefix.
    /// </summary>
    public override void OnNamespaceDeclared(string prefix, string uri)
    {
      ObjectList namespaces = resource.GetNamespaces();
      bool known = false;
      for (int i = 0; i < namespaces.Size(); i++) {
        if (((NamespaceBinding)namespaces.ItemAt(i)).GetUri().Equals(uri)) {
          known = true;
        }
      }
      if (!known) {
        resource.GetNamespaces().Add(new NamespaceBinding(uri, prefix));
      }
      int index = nsPrefixes.IndexOf(prefix);
      if (index < 0) {
        nsPrefixes.AddItem(prefix);
        nsUris.AddItem(uri);
      }
      else {
        nsUris.SetItem(uri, index);
      }
    }

    /// <summary>
    /// Drops a prefix from the local in-scope lists; the resource's bindings stay as they are.
    /// </summary>
    public override void RemoveAttribute(string prefix)
    {
      int index = nsPrefixes.IndexOf(prefix);
      if (index > -1) {
        nsPrefixes.RemoveAtIndex(index);
        nsUris.RemoveAtIndex(index);
      }
    }

    /// <summary>
    /// Text goes only to the buffer chosen at the last start tag.
    /// </summary>
    public override void OnCharacters(string text)
    {
      if (currentText != null) {
        currentText.Append(text);
      }
    }

    /// <summary>
    /// Only CDATA sections count as text here; other entity data is ignored.
    /// </summary>
    public override void OnEntityData(string type, string text) {
      if (currentText != null && type.Equals("CDATA")) {
        currentText.Append(text);
      }
    }
  }
}
