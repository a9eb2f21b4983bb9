using System;
using System.Collections;

namespace nsoftware.IPWorks {
  /// <summary>
  /// Read-only view of the attributes of the current element of an Xmlp document.
  /// </summary>
  public sealed class XMLAttributeList : IEnumerable {
    private IList m_List;

    internal XMLAttributeList(IList list, bool readOnly) {
      m_List = list;
    }
    public int Count { get { return m_List.Count; } }
    public XMLAttribute this[int index] { get { return new XMLAttribute((global::Xmpp.NamedXmlAttribute) m_List[index]); } }
    public IEnumerator GetEnumerator() {
      ArrayList items = new ArrayList();
      for (int i = 0; i < Count; i++) items.Add(this[i]);
      return items.GetEnumerator();
    }
  }

  /// <summary>One attribute: its local name, prefix, namespace URI and value.</summary>
  public sealed class XMLAttribute {
    private global::Xmpp.NamedXmlAttribute a;
    internal XMLAttribute(global::Xmpp.NamedXmlAttribute attribute) { a = attribute; }
    public string Name { get { return a.GetName(); } }
    public string Prefix { get { return a.GetPrefix(); } }
    public string Namespace { get { return a.GetNamespace(); } }
    public string Value { get { return a.GetValue(); } }
  }
}
