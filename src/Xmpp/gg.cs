namespace Xmpp {
using System.IO;
using System.IO.Compression;

/// <summary>
/// The zlib stream of XMPP stream compression (XEP-0138), one per direction pair: C(data)
/// compresses outgoing bytes and flushes them whole (sync flush), M(...) inflates incoming bytes
/// as they arrive, and C() ends both streams. Each direction starts with the 2-byte zlib header.
/// </summary>
internal class gg {
	private MemoryStream output = new MemoryStream();
	private DeflateStream deflater;
	private Feed input = new Feed();
	private DeflateStream inflater;
	private int headerLeft = 2;

	public byte[] C(byte[] data) {
		bool first = deflater == null;
		if (first) deflater = new DeflateStream(output, CompressionMode.Compress, true);
		output.SetLength(0);
		if (first) { output.WriteByte(0x78); output.WriteByte(0x9c); }
		deflater.Write(data, 0, data.Length);
		deflater.Flush();
		return output.ToArray();
	}

	public byte[] M(byte[] data, int offset, int count) {
		while (headerLeft > 0 && count > 0) { headerLeft--; offset++; count--; }
		if (inflater == null) inflater = new DeflateStream(input, CompressionMode.Decompress, true);
		input.Add(data, offset, count);
		MemoryStream r = new MemoryStream();
		byte[] buf = new byte[4096];
		int n;
		while ((n = inflater.Read(buf, 0, buf.Length)) > 0) r.Write(buf, 0, n);
		return r.ToArray();
	}

	public void C() {
		if (deflater != null) deflater.Dispose();
		if (inflater != null) inflater.Dispose();
		deflater = inflater = null;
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
