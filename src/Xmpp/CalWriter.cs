namespace Xmpp {
using System.Text;

/// <summary>
/// A growing text: S sets it, d and g append a string or a character, n drops that character
/// where the text ends with it, h returns the text.
/// </summary>
internal class CalWriter {
	private StringBuilder text = new StringBuilder();

	public void S(string value) { text.Length = 0; text.Append(value); }
	public void d(string value) { text.Append(value); }
	public void g(char c) { text.Append(c); }
	public void n(char c) { while (text.Length > 0 && text[text.Length - 1] == c) text.Length--; }
	public string h() { return text.ToString(); }
	// For CimdMessage: v appends a number, k is the length, x clears, H appends count copies of c,
	// E drops the first count characters, w returns the text's bytes.
	public void v(int value) { text.Append(value); }
	public int k() { return text.Length; }
	public void x() { text.Length = 0; }
	public void H(int count, char c) { text.Append(c, count); }
	public void E(int count) { text.Remove(0, count); }
	public byte[] w() { return BufferUtil.ToBytes(text.ToString()); }
}
}
