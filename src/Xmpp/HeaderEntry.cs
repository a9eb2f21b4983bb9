namespace Xmpp {
  /// <summary>One header line: its name and (unfolded) value.</summary>
  internal class HeaderEntry {
    private string name, value;

    public HeaderEntry(string name, string value) {
      this.name = name == null ? "" : name;
      this.value = value == null ? "" : value;
    }

    public string GetName() { return name; }
    public string y() { return value; }

    /// <summary>Adds a continuation line to the value.</summary>
    public void AppendValue(string more) { value += " " + more; }

    /// <summary>Whether the header has this name; case does not count.</summary>
    public bool Matches(string other) { return BufferUtil.EqualsIgnoreCase(name, other); }
  }
}
