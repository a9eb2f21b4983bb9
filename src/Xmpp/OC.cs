using System;

namespace Xmpp {
  /// <summary>
  /// Reads name=value parameter lists such as an HTTP Digest challenge.
  /// </summary>
  internal static class OC {
    // split s at each separator outside double quotes; the parts are trimmed
    internal static ObjectList A(string s, char separator) {
      ObjectList parts = new ObjectList();
      bool quoted = false;
      int start = 0;
      for (int i = 0; i <= s.Length; i++) {
        if (i == s.Length || (s[i] == separator && !quoted)) {
          parts.AddItem(s.Substring(start, i - start).Trim());
          start = i + 1;
        } else if (s[i] == '"') {
          quoted = !quoted;
        }
      }
      return parts;
    }

    // value of the named parameter without its quotes, or "" when absent. The name is the last
    // word before '=', so a leading scheme ("Digest realm=...") is skipped.
    internal static string V(ObjectList parameters, string name) {
      for (int i = 0; i < parameters.Size(); i++) {
        string p = (string) parameters.GetItem(i);
        int eq = p.IndexOf('=');
        if (eq < 0) continue;
        string key = p.Substring(0, eq).Trim();
        key = key.Substring(key.LastIndexOf(' ') + 1);
        if (!string.Equals(key, name, StringComparison.OrdinalIgnoreCase)) continue;
        string value = p.Substring(eq + 1).Trim();
        if (value.Length > 1 && value[0] == '"' && value[value.Length - 1] == '"') {
          value = value.Substring(1, value.Length - 2);
        }
        return value;
      }
      return "";
    }
  }
}
