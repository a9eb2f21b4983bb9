using System.Text.RegularExpressions;
using System.Text;

namespace Xmpp {
  /// <summary>
  /// The matches of one pattern in a string. Group reads (w, O) use the first match.
  /// </summary>
  internal sealed class PatternMatch {
    private string input;
    private MatchCollection matches;

    internal PatternMatch(string s, MatchCollection m) {
      input = s;
      matches = m;
    }

    // whether the pattern matched at all
    internal bool A() { return matches.Count > 0; }

    // text of group n in the first match ("" when the group did not take part)
    internal string w(int n) { return matches[0].Groups[n].Value; }

    // whether group n is absent from the first match
    internal bool O(int n) { return !matches[0].Groups[n].Success; }

    // the input with every match replaced by n; $1 and the like refer to the match's groups
    internal string l(string n) {
      StringBuilder result = new StringBuilder();
      int p = 0;
      foreach (Match m in matches) {
        result.Append(input.Substring(p, m.Index - p)).Append(m.Result(n));
        p = m.Index + m.Length;
      }
      return result.Append(input.Substring(p)).ToString();
    }
  }
}
