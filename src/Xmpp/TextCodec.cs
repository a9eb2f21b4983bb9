using System;
using System.Globalization;

namespace Xmpp {
  /// <summary>
  /// A moment in time (the time of construction) formatted as text, plus static text helpers.
  /// Formats use the invariant culture, so month names are English.
  /// </summary>
  internal sealed class TextCodec {
    private DateTime time = DateTime.Now;

    // day of the month, local time
    internal int x() { return time.Day; }

    // formatted in local time
    internal string Q(string format) { return time.ToString(format, CultureInfo.InvariantCulture); }

    // formatted in UTC
    internal string k(string format) { return time.ToUniversalTime().ToString(format, CultureInfo.InvariantCulture); }

    // t formatted in UTC
    internal static string g(DateTime t, string format) {
      return t.ToUniversalTime().ToString(format, CultureInfo.InvariantCulture);
    }

    // text as an RFC 2047 encoded word ("=?charset?B?...?=") in CharsetInfo.N(), or unchanged
    // when it is plain printable ASCII
    internal static string D(string text) {
      foreach (char c in text) {
        if (c < ' ' || c > '~') {
          string charset = CharsetInfo.N().Length > 0 ? CharsetInfo.N() : TextDecoder.Get(null).WebName;
          return "=?" + charset + "?B?" + Convert.ToBase64String(CharsetInfo.e(text)) + "?=";
        }
      }
      return text;
    }
  }
}
