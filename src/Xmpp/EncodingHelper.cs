namespace Xmpp {
  internal static class EncodingHelper {
    // text to bytes in the system default encoding
    internal static byte[] e(string text) {
      return TextDecoder.Encode(text, null);
    }
  }
}
