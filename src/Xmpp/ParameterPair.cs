namespace Xmpp {
  /// <summary>A custom calendar property: Q() its name, T() its value, M() its parameters.</summary>
  internal sealed class ParameterPair {
    private string name, value;

    public ParameterPair(string name, string value) {
      this.name = name == null ? "" : name;
      this.value = value == null ? "" : value;
    }

    public string Q() { return name; }
    public string T() { return value; }
    // No caller gives a custom property parameters, so M() is always empty.
    public string M() { return ""; }

    /// <summary>A copy; null gives null, another type an empty pair.</summary>
    public static ParameterPair h(object obj) {
      if (obj == null) return null;
      ParameterPair source = obj as ParameterPair;
      return source == null ? new ParameterPair("", "") : new ParameterPair(source.name, source.value);
    }

    /// <summary>Whether two pairs hold the same values; null counts as an empty pair.</summary>
    public static bool O(object obj1, object obj2) {
      ParameterPair left = obj1 == null ? new ParameterPair("", "") : (ParameterPair)obj1;
      ParameterPair right = obj2 == null ? new ParameterPair("", "") : (ParameterPair)obj2;
      return left.name.Equals(right.name) && left.value.Equals(right.value);
    }
  }
}
