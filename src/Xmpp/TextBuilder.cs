using System.Text;

namespace Xmpp {
  /// <summary>
  /// Growable text buffer. Kr appends and returns this builder, so calls can be chained.
  /// </summary>
  internal sealed class TextBuilder {
    private StringBuilder text;

    internal TextBuilder() { text = new StringBuilder(); }
    internal TextBuilder(int capacity) { text = new StringBuilder(capacity); }
    internal TextBuilder(string value) { text = new StringBuilder(value); }

    internal TextBuilder Kr(string value) { text.Append(value); return this; }
    internal TextBuilder Kr(char value) { text.Append(value); return this; }

    // the text so far
    internal string h() { return text.ToString(); }

    // the length in characters
    internal int V() { return text.Length; }

    // cut the text to the given length (0 empties it)
    internal void b(int length) { text.Length = length; }
  }
}
