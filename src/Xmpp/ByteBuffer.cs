namespace Xmpp {
using System;

/// <summary>
/// A growable byte buffer. Strings are added and read back in the charset set by SetCharset
/// (UTF-8 until then).
/// </summary>
internal sealed class ByteBuffer {
	private byte[] data = new byte[64];
	private int count = 0;
	private string charset = "";

	// Whether data starts with prefix.
	internal static bool StartsWith(byte[] data, byte[] prefix) {
		if (data.Length < prefix.Length) return false;
		for (int i = 0; i < prefix.Length; i++) {
			if (data[i] != prefix[i]) return false;
		}
		return true;
	}

	internal void SetCharset(string name) {
		charset = name;
	}

	internal int GetLength() {
		return count;
	}

	internal void Clear() {
		count = 0;
	}

	internal byte[] ToArray() {
		return BufferUtil.CopyRange(data, 0, count);
	}

	// The bytes from start up to, not including, end.
	internal byte[] GetRange(int start, int end) {
		return BufferUtil.CopyRange(data, start, end - start);
	}

	internal string GetText() {
		return BufferUtil.ToText(ToArray(), charset);
	}

	// Adds the bytes of src from start up to, not including, end.
	internal ByteBuffer AppendRange(byte[] src, int start, int end) {
		int length = end - start;
		if (count + length > data.Length) Array.Resize(ref data, Math.Max(2 * data.Length, count + length));
		Array.Copy(src, start, data, count, length);
		count += length;
		return this;
	}

	internal ByteBuffer Append(byte[] src) {
		return AppendRange(src, 0, src.Length);
	}

	internal ByteBuffer AppendByte(byte value) {
		return AppendRange(new byte[] { value }, 0, 1);
	}

	internal ByteBuffer AppendText(string s) {
		return Append(BufferUtil.ToBytes(s, charset));
	}

	internal void AppendChar(char c) {
		AppendText(c.ToString());
	}

	internal void AppendNumber(long value) {
		AppendText(value.ToString());
	}

	// Replaces the contents.
	internal void SetBytes(byte[] src) {
		Clear();
		Append(src);
	}

	internal void SetText(string s) {
		Clear();
		AppendText(s);
	}

	// The last index of pattern, or -1.
	internal int LastIndexOf(byte[] pattern) {
		for (int i = count - pattern.Length; i >= 0; i--) {
			int j = 0;
			while (j < pattern.Length && data[i + j] == pattern[j]) j++;
			if (j == pattern.Length) return i;
		}
		return -1;
	}
}
}
