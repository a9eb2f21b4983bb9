using System;

namespace Xmpp {
  /// <summary>
  /// One configuration setting as handed to an engine: "Name" queries it, "Name=Value" sets it, and
  /// "Name[Index]" addresses one item of a list.
  /// </summary>
  internal sealed class ClientOptions {
    private string name;
    private string value = "";
    private string index = "";
    private bool query;

    public ClientOptions(string setting) {
      if (setting == null) setting = "";
      int eq = setting.IndexOf('=');
      query = eq < 0;
      name = query ? setting : setting.Substring(0, eq);
      if (!query) value = setting.Substring(eq + 1);
      name = name.Trim();
      int open = name.IndexOf('[');
      if (open > 0 && name.EndsWith("]")) {
        index = name.Substring(open + 1, name.Length - open - 2).Trim();
        name = name.Substring(0, open).Trim();
      }
    }

    /// <summary>Whether the setting is the one named (case-insensitive).</summary>
    public bool Is(string settingName) { return string.Equals(name, settingName, StringComparison.OrdinalIgnoreCase); }

    /// <summary>The setting name, without its index.</summary>
    public string GetName() { return name; }

    /// <summary>True for a query, false for an assignment.</summary>
    public bool IsQuery() { return query; }

    public string GetValue() { return value; }
    public int GetIntValue() { return int.Parse(value.Trim()); }
    public bool GetBoolValue() {
      string v = value.Trim();
      return string.Equals(v, "True", StringComparison.OrdinalIgnoreCase) || v == "1";
    }

    /// <summary>The index text between the brackets, and as a number, -1 when absent.</summary>
    public string GetIndexText() { return index; }
    public int GetIndex() { return index.Length == 0 ? -1 : int.Parse(index); }
  }
}
