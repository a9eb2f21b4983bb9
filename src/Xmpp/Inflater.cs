namespace Xmpp {
using System;
using System.IO;
using System.IO.Compression;

/// <summary>
/// Raw DEFLATE decoding with a DeflateStream whose source, this stream, hands over one byte of
/// the BufferedInflateStream per read, so the decoder never takes input past the compressed data.
/// </summary>
internal sealed class Inflater : Stream {
	internal BufferedInflateStream source;
	private DeflateStream decoder;

	internal int Inflate(byte[] buffer, int offset, int count) {
		if (decoder == null) decoder = new DeflateStream(this, CompressionMode.Decompress, true);
		return decoder.Read(buffer, offset, count);
	}

	public override int Read(byte[] buffer, int offset, int count) {
		int value = count > 0 ? source.NextByte() : -1;
		if (value < 0) return 0;
		buffer[offset] = (byte)value;
		return 1;
	}

	public override bool CanRead { get { return true; } }
	public override bool CanSeek { get { return false; } }
	public override bool CanWrite { get { return false; } }
	public override long Length { get { throw new NotSupportedException(); } }
	public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
	public override void Flush() { }
	public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
	public override void SetLength(long value) { throw new NotSupportedException(); }
	public override void Write(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
}
}
