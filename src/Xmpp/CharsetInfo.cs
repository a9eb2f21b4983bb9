using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Text;

namespace Xmpp {
  /// <summary>
  /// Charset state shared by the engines that use it: N() names the charset text is sent in
  /// (e), C() the one received bytes are read with (w, v). "" means the system default.
  /// </summary>
  internal static class CharsetInfo {
    private static string local = "";
    private static string remote = "";

    // back to the defaults
    internal static void x() { local = ""; remote = ""; }

    // one charset both ways
    internal static void SetCharset(string charset) { local = charset; remote = charset; }

    internal static void h(string charset) { local = charset; }
    internal static void C(string charset) { remote = charset; }
    internal static string N() { return local; }
    internal static string C() { return remote; }

    // 1 when the current culture is Japanese
    internal static int V() {
      return CultureInfo.CurrentCulture.TwoLetterISOLanguageName == "ja" ? 1 : 0;
    }

    internal static byte[] e(string text) { return TextDecoder.Encode(text, local); }
    internal static string w(byte[] data) { return TextDecoder.Decode(data, remote); }
    internal static string v(byte[] data, int offset, int count) {
      return TextDecoder.Get(remote).GetString(data, offset, count);
    }

    // take the received charset from a Content-Type value ("text/plain; charset=...")
    internal static void rV(string contentType) {
      Match m = Regex.Match(contentType, "charset\\s*=\\s*\"?([^\";\\s]+)", RegexOptions.IgnoreCase);
      if (m.Success) remote = m.Groups[1].Value;
    }

    // decode the RFC 2047 encoded words in a header value; blanks between two words are dropped
    internal static string I(string value) {
      return Regex.Replace(value, "=\\?([^?]+)\\?([BbQq])\\?([^?]*)\\?=(\\s+(?==\\?))?", delegate(Match m) {
        string t = m.Groups[3].Value;
        byte[] data;
        if (m.Groups[2].Value == "B" || m.Groups[2].Value == "b") {
          data = Convert.FromBase64String(t);
        } else {
          List<byte> q = new List<byte>();
          for (int i = 0; i < t.Length; i++) {
            if (t[i] == '=' && i + 2 < t.Length) {
              q.Add(Convert.ToByte(t.Substring(i + 1, 2), 16));
              i += 2;
            } else {
              q.Add((byte) (t[i] == '_' ? ' ' : t[i]));
            }
          }
          data = q.ToArray();
        }
        return TextDecoder.Decode(data, m.Groups[1].Value);
      });
    }

    // header line name + value, the value encoded as needed, folded at width
    internal static string T(string name, string value, int width) {
      return y(name + TextCodec.D(value), width);
    }

    // fold a header line at blanks so lines stay within width where possible (0: no folding);
    // the first line is never folded right after the header name
    internal static string y(string line, int width) {
      if (width <= 0) return line;
      StringBuilder result = new StringBuilder();
      int min = line.IndexOf(' ') + 1;
      while (line.Length > width) {
        int p = line.LastIndexOf(' ', width);
        if (p < min) p = line.IndexOf(' ', min);
        if (p <= 0) break;
        min = 1;
        result.Append(line.Substring(0, p)).Append("\r\n");
        line = line.Substring(p);
      }
      return result.Append(line).ToString();
    }
  }
}
