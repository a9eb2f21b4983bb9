using System;
using System.Collections;

namespace nsoftware.IPWorks {
  /// <summary>
  /// Read-only view of the child elements of the current element of an Xmlp document.
  /// </summary>
  public sealed class XMLElementList : IEnumerable {
    private IList m_List;

    internal XMLElementList(IList list, bool readOnly) {
      m_List = list;
    }
    public int Count { get { return m_List.Count; } }
    public XMLElement this[int index] { get { return new XMLElement((global::Xmpp.XmlElement) m_List[index]); } }
    public IEnumerator GetEnumerator() {
      ArrayList items = new ArrayList();
      for (int i = 0; i < Count; i++) items.Add(this[i]);
      return items.GetEnumerator();
    }
  }

  /// <summary>One element: its name (with prefix), prefix, namespace URI and text.</summary>
  public sealed class XMLElement {
    private global::Xmpp.XmlElement e;
    internal XMLElement(global::Xmpp.XmlElement element) { e = element; }
    public string Name { get { return e.GetQualifiedName(); } }
    public string Prefix { get { return e.GetPrefix(); } }
    public string Namespace { get { return e.GetNamespace(); } }
    public string XText { get { return e.GetContent(); } }
  }
}
