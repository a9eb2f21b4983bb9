using System;

namespace Xmpp {
  internal sealed class QualifiedName {

    public string Namespace;
    public string Name;
    public string Prefix;
    public bool IsRequired;
    // Constructors
    public QualifiedName() : this("", "", "") {}

    /// <summary>
    /// The third argument is stored as Prefix; Namespace is what GetQualifiedName puts before the
    /// colon.
    /// </summary>
    public QualifiedName(string aNamespace, string aName, string aURI) {
      Name = aName;
      Prefix = aURI;
      Namespace = aNamespace;
    }

    // Instance Methods
    public string GetQualifiedName() {
      // An empty Namespace gives the bare Name; ("atom", "link") gives "atom:link".
      if (Namespace.Length > 0) {
        return Namespace + ":" + Name;
      }
      return Name;
    }

    public ObjectList Attributes = new ObjectList();
    public NamespaceBinding AddAttribute(string Namespace, string URI) {
      NamespaceBinding ns = new NamespaceBinding( URI, Namespace );
      Attributes.Add(ns);
      return ns;
    }

    public NamespaceBinding FindAttribute(String URI) {
      // Searches from the end, so among equal matches the binding added last wins; null when none
      // matches.
      for (int i = Attributes.Size() - 1; i >= 0; i--) {
        NamespaceBinding ns = (NamespaceBinding)Attributes.ItemAt(i);
        if (ns.GetPrefix().Equals(URI)) {
          return ns;
        }
      }
      return null;
    }
  }
}
