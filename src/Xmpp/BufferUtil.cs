namespace Xmpp {
using System;
using System.Text;
using System.Web;
using System.Security.Cryptography;

/// <summary>
/// Static string and byte helpers. Text without a named charset is UTF-8. The codec modes of
/// Encode, Decode, EncodeText and DecodeText follow the Netcode formats: 1 Base64, 3 URL, 6 MD5,
/// 7 SHA-1, 8 hex (6 and 7 only encode).
/// </summary>
internal static class BufferUtil {
	// Substring from start up to, not including, end.
	internal static string Substring(string s, int start, int end) {
		return s.Substring(start, end - start);
	}

	internal static string Substring(string s, int start) {
		return s.Substring(start);
	}

	// A decimal number, so "010" gives 10; anything else throws.
	internal static int ParseInt(string s) {
		return int.Parse(s);
	}

	internal static bool EqualsIgnoreCase(string a, string b) {
		return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
	}

	internal static bool IsNullOrEmpty(string s) {
		return s == null || s.Length == 0;
	}

	// Null becomes "".
	internal static string NotNull(string s) {
		return s == null ? "" : s;
	}

	// Header text: null becomes "", and non-empty text is ended with CRLF.
	internal static string HeaderLine(string s) {
		if (s == null) return "";
		return s.Length > 0 && !s.EndsWith("\r\n") ? s + "\r\n" : s;
	}

	internal static Encoding TextEncoding() {
		return Encoding.UTF8;
	}

	private static Encoding Charset(string name) {
		return name == null || name.Length == 0 ? TextEncoding() : Encoding.GetEncoding(name);
	}

	internal static byte[] ToBytes(string s) {
		return TextEncoding().GetBytes(s);
	}

	internal static string ToText(byte[] b) {
		return TextEncoding().GetString(b);
	}

	internal static string ToText(byte[] b, int offset, int length) {
		return TextEncoding().GetString(b, offset, length);
	}

	internal static byte[] ToBytes(string s, string charset) {
		return Charset(charset).GetBytes(s);
	}

	internal static string ToText(byte[] b, string charset) {
		return Charset(charset).GetString(b);
	}

	internal static byte[] CopyRange(byte[] b, int offset, int length) {
		byte[] r = new byte[length];
		Array.Copy(b, offset, r, 0, length);
		return r;
	}

	internal static byte[] Copy(byte[] b) {
		return (byte[])b.Clone();
	}

	// Splits s at each sep; trim trims the parts, and empty parts are kept only with keepEmpty.
	internal static string[] Split(string s, string sep, bool trim, bool keepEmpty) {
		string[] parts = s.Split(new string[] { sep }, StringSplitOptions.None);
		System.Collections.ArrayList list = new System.Collections.ArrayList();
		foreach (string part in parts) {
			string item = trim ? part.Trim() : part;
			if (keepEmpty || item.Length > 0) list.Add(item);
		}
		return (string[])list.ToArray(typeof(string));
	}

	internal static string[] Split(string s, string sep) {
		return Split(s, sep, false, false);
	}

	internal static string Join(string[] parts, string sep) {
		return string.Join(sep, parts);
	}

	internal static long ParseLong(string s) {
		return long.Parse(s);
	}

	// Lower-case hex without leading zeros.
	internal static string ToHex(int value) {
		return value.ToString("x");
	}

	internal static long ReadBigEndian(byte[] b, int offset, int length) {
		long v = 0;
		for (int i = 0; i < length; i++) v = (v << 8) | b[offset + i];
		return v;
	}

	internal static void WriteBigEndian(long value, byte[] b, int offset, int length) {
		for (int i = length - 1; i >= 0; i--, value >>= 8) b[offset + i] = (byte)value;
	}

	internal static long ReadLittleEndian(byte[] b, int offset, int length) {
		long v = 0;
		for (int i = length - 1; i >= 0; i--) v = (v << 8) | b[offset + i];
		return v;
	}

	internal static void WriteLittleEndian(long value, byte[] b, int offset, int length) {
		for (int i = 0; i < length; i++, value >>= 8) b[offset + i] = (byte)value;
	}

	internal static int ReadInt(byte[] b, int offset, int length) {
		return (int)ReadBigEndian(b, offset, length);
	}

	// Four bytes, big-endian.
	internal static byte[] IntBytes(int value) {
		byte[] r = new byte[4];
		WriteBigEndian(value, r, 0, 4);
		return r;
	}

	// GUID bytes in the Windows order, and back.
	internal static string GuidString(byte[] raw) {
		return new Guid(raw).ToString();
	}

	internal static byte[] GuidBytes(string s) {
		return new Guid(s).ToByteArray();
	}

	internal static byte[] Encode(int mode, byte[] data) {
		switch (mode) {
		case 1: return Encoding.ASCII.GetBytes(Convert.ToBase64String(data));
		case 3: return HttpUtility.UrlEncodeToBytes(data);
		case 6: return MD5.Create().ComputeHash(data);
		case 7: return SHA1.Create().ComputeHash(data);
		case 8:
			StringBuilder hex = new StringBuilder();
			foreach (byte v in data) hex.Append(v.ToString("x2"));
			return Encoding.ASCII.GetBytes(hex.ToString());
		}
		throw new ArgumentOutOfRangeException("mode");
	}

	internal static byte[] Decode(int mode, byte[] data) {
		switch (mode) {
		case 1: return Convert.FromBase64String(Encoding.ASCII.GetString(data));
		case 3: return HttpUtility.UrlDecodeToBytes(data);
		case 8:
			byte[] r = new byte[data.Length / 2];
			for (int i = 0; i < r.Length; i++) r[i] = Convert.ToByte(Encoding.ASCII.GetString(data, 2 * i, 2), 16);
			return r;
		}
		throw new ArgumentOutOfRangeException("mode");
	}

	internal static string EncodeText(int mode, string s) {
		return ToText(Encode(mode, ToBytes(s)));
	}

	internal static string DecodeText(int mode, string s) {
		return ToText(Decode(mode, ToBytes(s)));
	}

	// Base64 text to bytes.
	internal static byte[] FromBase64(string s) {
		return Decode(1, ToBytes(s));
	}
}
}
