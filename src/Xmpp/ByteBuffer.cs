namespace Xmpp {
using System;

/// <summary>
/// A growable byte buffer. Strings are added and read back in the charset set by p (UTF-8 until
/// then).
/// </summary>
internal sealed class ByteBuffer {
	private byte[] data = new byte[64];
	private int count = 0;
	private string charset = "";

	// Whether data starts with prefix.
	internal static bool C(byte[] data, byte[] prefix) {
		if (data.Length < prefix.Length) return false;
		for (int i = 0; i < prefix.Length; i++) {
			if (data[i] != prefix[i]) return false;
		}
		return true;
	}

	internal void p(string name) {
		charset = name;
	}

	internal int R() {
		return count;
	}

	internal void b() {
		count = 0;
	}

	internal byte[] y() {
		return BufferUtil.CopyRange(data, 0, count);
	}

	// The bytes from start up to, not including, end.
	internal byte[] w(int start, int end) {
		return BufferUtil.CopyRange(data, start, end - start);
	}

	internal string k() {
		return BufferUtil.ToText(y(), charset);
	}

	// Adds the bytes of src from start up to, not including, end.
	internal ByteBuffer R(byte[] src, int start, int end) {
		int length = end - start;
		if (count + length > data.Length) Array.Resize(ref data, Math.Max(2 * data.Length, count + length));
		Array.Copy(src, start, data, count, length);
		count += length;
		return this;
	}

	internal ByteBuffer f(byte[] src) {
		return R(src, 0, src.Length);
	}

	internal ByteBuffer l(byte value) {
		return R(new byte[] { value }, 0, 1);
	}

	internal ByteBuffer I(string s) {
		return f(BufferUtil.ToBytes(s, charset));
	}

	internal void h(char c) {
		I(c.ToString());
	}

	internal void S(long value) {
		I(value.ToString());
	}

	// Replaces the contents.
	internal void w(byte[] src) {
		b();
		f(src);
	}

	internal void U(string s) {
		b();
		I(s);
	}

	// The last index of pattern, or -1.
	internal int dK(byte[] pattern) {
		for (int i = count - pattern.Length; i >= 0; i--) {
			int j = 0;
			while (j < pattern.Length && data[i + j] == pattern[j]) j++;
			if (j == pattern.Length) return i;
		}
		return -1;
	}
}
}
