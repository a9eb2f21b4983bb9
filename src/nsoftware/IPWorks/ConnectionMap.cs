namespace nsoftware.IPWorks {
  using System.Collections;
  using System.Collections.Generic;

  /// <summary>The connections of an Ipdaemon, keyed by connection id.</summary>
  public class ConnectionMap : IEnumerable<KeyValuePair<object, Connection>> {
    private Hashtable table;

    internal ConnectionMap(Hashtable table) {
      this.table = table;
    }

    public int Count {
      get { return table.Count; }
    }

    public Connection this[string connectionId] {
      // Each lookup builds a new Connection wrapper, so two reads of one id give distinct objects.
      // An unknown id gives null.
      get { object c = table[connectionId]; return c == null ? null : (Connection) Wrap(c); }
    }

    private static object Wrap(object value) {
      return new Connection((global::Xmpp.ClientConnection) value);
    }

    public IEnumerator<KeyValuePair<object, Connection>> GetEnumerator() {
      // Enumeration runs over a clone of the table, so connections added or removed meanwhile do
      // not disturb it.
      return new ConnectionMapEnumerator(((Hashtable) table.Clone()).GetEnumerator(), new global::Xmpp.ValueTransform(Wrap));
    }

    IEnumerator IEnumerable.GetEnumerator() {
      return GetEnumerator();
    }
  }
}
