using System.Collections;

namespace Xmpp {
  /// <summary>Named settings kept for an engine: Set("name=value") stores, Get(name) reads.</summary>
  internal sealed class ConfigTable {
    private Hashtable values = new Hashtable();

    public ConfigTable(object owner, object syncRoot) {}

    public void Set(string setting) {
      ClientOptions option = new ClientOptions(setting);
      // Names are stored lower-cased, so Get matches them in any case.
      values[option.GetName().ToLowerInvariant()] = option.GetValue();
    }

    public string Get(string name) {
      string value = (string) values[new ClientOptions(name).GetName().ToLowerInvariant()];
      // An unknown name gives an empty string, never null.
      return value == null ? "" : value;
    }

    public void Reset() { values.Clear(); }

    public void Dispose() { values.Clear(); }
  }
}
