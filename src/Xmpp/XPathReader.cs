namespace Xmpp {
  /// <summary>
  /// Reads element text out of an XmlDoc by XPath; a missing element reads as "". Each read
  /// leaves the document's XPath on the element read.
  /// </summary>
  internal sealed class XPathReader {
    public string ReadValue(XmlDoc doc, string path) {
      if (!doc.HasXPath(path)) return "";
      doc.SetXPath(path);
      return doc.GetElementText();
    }

    public string P(XmlDoc doc, string path, string child) {
      return ReadValue(doc, path + child);
    }

    /// <summary>Reads path with "%i" replaced by the 1-based form of the 0-based index.</summary>
    public string r(XmlDoc doc, string path, int index) {
      return ReadValue(doc, path.Replace("%i", "" + (index + 1)));
    }

    /// <summary>The number in text, or 0.</summary>
    public int T(string text) {
      int value;
      return int.TryParse(text.Trim(), out value) ? value : 0;
    }
  }
}
