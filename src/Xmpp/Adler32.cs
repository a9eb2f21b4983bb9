namespace Xmpp {
/// <summary>
/// The Adler-32 checksum of zlib (RFC 1950).
/// </summary>
internal sealed class Adler32 {
	private long s1 = 1;
	private long s2 = 0;

	internal void a(byte[] buffer, int offset, int count) {
		for (int i = offset; i < offset + count; i++) {
			s1 = (s1 + buffer[i]) % 65521;
			s2 = (s2 + s1) % 65521;
		}
	}

	// The checksum as four big-endian bytes, as stored after zlib data.
	internal byte[] GX() {
		byte[] r = new byte[4];
		BufferUtil.WriteBigEndian((s2 << 16) | s1, r, 0, 4);
		return r;
	}
}
}
