using System.Text;

namespace Xmpp {
  /// <summary>
  /// Converts between bytes and text in a named charset ("UTF-8", "iso-8859-1", ...). A null or
  /// empty charset means the system default encoding.
  /// </summary>
  internal static class TextDecoder {
    internal static Encoding Get(string charset) {
      return string.IsNullOrEmpty(charset) ? Encoding.Default : Encoding.GetEncoding(charset);
    }

    public static string Decode(byte[] data, string charset) {
      return Get(charset).GetString(data);
    }

    public static byte[] Encode(string text, string charset) {
      return Get(charset).GetBytes(text);
    }
  }
}
