/*
 * Holds a regex pattern and options built from flag bits, then matches input to build a
 * PatternMatch; the static helper uses default flags.
 */
using System.Text.RegularExpressions;

namespace Xmpp
{
  internal sealed class RegexReplacer
  {
    public RegexReplacer(string s) : this(s, 0) { }

    private RegexOptions S = RegexOptions.None;

    private string h = "";

    public RegexReplacer(string s, int v)
    {
      S = RegexOptions.None;

      // Bit 1 takes priority over bit 2: v = 3 yields Singleline only, never both.
      if ((v & 1) == 1)
      {
        S |= RegexOptions.Singleline;
      }
      else if ((v & 2) == 2)
      {
        S |= RegexOptions.Multiline;
      }

      if ((v & 4) == 4)
      {
        S |= RegexOptions.IgnoreCase;
      }
      
      S |= RegexOptions.CultureInvariant;

      h = s;
    }

    public PatternMatch Match(string s)
    {
      return new PatternMatch(s, Regex.Matches(s, h, S));
    }

    /// <summary>
    /// Passes flags 0, so only CultureInvariant applies; t is the input and s the pattern.
    /// </summary>
    public static string ReplaceMatches(string t, string s, string n)
    {
      RegexReplacer re = new RegexReplacer(s);
      PatternMatch m = re.Match(t);

      if (!m.A())
      {
        return t;
      }
      else
        return m.l(n);
    }

  }

}
