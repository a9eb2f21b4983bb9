namespace Xmpp {
using System.IO;
using System.IO.Compression;

/// <summary>
/// The zlib stream of XMPP stream compression (XEP-0138), one per direction pair: Compress(data)
/// turns outgoing bytes into whole deflate blocks the peer can inflate at once, Decompress(...)
/// inflates incoming bytes as they arrive, and End() ends both. Each direction starts with the
/// 2-byte zlib header.
/// Outgoing blocks are stored (not compressed): the DeflateStream of Mono cannot end a block in
/// the middle of a stream.
/// </summary>
internal class ZlibCompressor {
	private bool started;
	private Feed input = new Feed();
	private DeflateStream inflater;
	private int headerLeft = 2;

	public byte[] Compress(byte[] data) {
		MemoryStream r = new MemoryStream();
		if (!started) { r.WriteByte(0x78); r.WriteByte(0x01); started = true; }
		int offset = 0;
		do {
			int n = System.Math.Min(65535, data.Length - offset);
			r.WriteByte(0);
			r.WriteByte((byte)n); r.WriteByte((byte)(n >> 8));
			r.WriteByte((byte)~n); r.WriteByte((byte)(~n >> 8));
			r.Write(data, offset, n);
			offset += n;
		} while (offset < data.Length);
		return r.ToArray();
	}

	public byte[] Decompress(byte[] data, int offset, int count) {
		while (headerLeft > 0 && count > 0) { headerLeft--; offset++; count--; }
		if (inflater == null) inflater = new DeflateStream(input, CompressionMode.Decompress, true);
		input.Add(data, offset, count);
		MemoryStream r = new MemoryStream();
		byte[] buf = new byte[4096];
		int n;
		while ((n = inflater.Read(buf, 0, buf.Length)) > 0) r.Write(buf, 0, n);
		return r.ToArray();
	}

	public void End() {
		if (inflater != null) inflater.Dispose();
		inflater = null;
	}

	// The compressed bytes received so far and not yet taken by the inflater.
	private class Feed : MemoryStream {
		private long readPos;
		internal void Add(byte[] data, int offset, int count) {
			Position = Length;
			Write(data, offset, count);
		}
		public override int Read(byte[] buffer, int offset, int count) {
			Position = readPos;
			int n = base.Read(buffer, offset, count);
			readPos += n;
			return n;
		}
	}
}
}
