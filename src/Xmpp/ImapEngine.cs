namespace Xmpp {
  // The Imap engine is not part of this code; only the helper ValueReader calls is here.
  internal static class ImapEngine {
    // The length of an IMAP literal, the decimal number between its braces.
    internal static int yw(string s) { return BufferUtil.ParseInt(s); }
  }
}
