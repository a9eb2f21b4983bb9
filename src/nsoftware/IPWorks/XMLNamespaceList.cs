using System;
using System.Collections;

namespace nsoftware.IPWorks {
  /// <summary>
  /// Read-only view of the namespace declarations of the current element of an Xmlp document
  /// (while parsing: the namespaces in scope).
  /// </summary>
  public sealed class XMLNamespaceList : IEnumerable {
    private IList m_List;

    internal XMLNamespaceList(IList list, bool readOnly) {
      m_List = list;
    }
    public int Count { get { return m_List.Count; } }
    public XMLNamespace this[int index] { get { return new XMLNamespace((global::Xmpp.NamespaceBinding) m_List[index]); } }
    public IEnumerator GetEnumerator() {
      ArrayList items = new ArrayList();
      for (int i = 0; i < Count; i++) items.Add(this[i]);
      return items.GetEnumerator();
    }
  }

  /// <summary>One namespace declaration: prefix ("" for the default namespace) and URI.</summary>
  public sealed class XMLNamespace {
    private global::Xmpp.NamespaceBinding n;
    internal XMLNamespace(global::Xmpp.NamespaceBinding binding) { n = binding; }
    public string Prefix { get { return n.GetPrefix(); } }
    public string URI { get { return n.GetUri(); } }
  }
}
