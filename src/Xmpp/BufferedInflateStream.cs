namespace Xmpp {
using System.IO;

/// <summary>
/// Inflates raw DEFLATE data read from B through a buffer of the given size. The Inflater takes
/// one byte at a time, so no byte after the compressed data is consumed and f reads what follows
/// it; bcs counts the compressed bytes taken. VerifyChecksum runs once the data ends.
/// </summary>
internal class BufferedInflateStream : MessageStream {
	protected internal MessageStream B;
	protected internal long bcs;
	private Inflater inflater;
	private byte[] input;
	private int position;
	private int end;
	private bool finished;

	public BufferedInflateStream(MessageStream stream, Inflater inflater, int size) {
		B = stream;
		this.inflater = inflater;
		inflater.source = this;
		input = new byte[size];
	}

	// The next compressed byte, or -1 at the end of B.
	internal int NextByte() {
		if (position == end) {
			int read = B.Read(input, 0, input.Length);
			if (read <= 0) return -1;
			position = 0;
			end = read;
		}
		bcs++;
		return input[position++];
	}

	protected internal byte[] f(int count) {
		byte[] r = new byte[count];
		for (int i = 0; i < count; i++) {
			int value = NextByte();
			if (value < 0) throw new EndOfStreamException();
			r[i] = (byte)value;
		}
		return r;
	}

	protected internal virtual void VerifyChecksum() {
	}

	public override int Read(byte[] buffer, int offset, int count) {
		if (finished) return -1;
		if (count == 0) return 0;
		int read = inflater.Inflate(buffer, offset, count);
		if (read > 0) return read;
		finished = true;
		VerifyChecksum();
		return -1;
	}

	public override int ReadByte() {
		byte[] one = new byte[1];
		return Read(one, 0, 1) == 1 ? one[0] : -1;
	}

	public override int Available() {
		return finished ? 0 : 1;
	}

	public override void Close() {
		B.Close();
	}
}
}
