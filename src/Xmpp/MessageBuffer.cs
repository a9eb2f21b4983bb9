namespace Xmpp {
using System;

/// <summary>
/// A message held in a byte array: l, g, y and M add bytes at the end (tq bytes are held), while
/// V and C read at the cursor ua.
/// </summary>
internal class MessageBuffer {
	private byte[] buf;
	protected internal int tq;
	protected internal int ua;

	public MessageBuffer() {
		buf = new byte[256];
	}

	public MessageBuffer(byte[] dat) {
		buf = dat;
		tq = dat.Length;
	}

	public virtual int GetPayloadCapacity() {
		return tq;
	}

	// A four-byte big-endian length, then the bytes.
	public virtual void WriteLengthPrefixed(byte[] dat) {
		M(dat.Length);
		y(dat);
	}

	public virtual byte[] ReadLengthPrefixed() {
		return C(BufferUtil.ReadInt(C(4), 0, 4));
	}

	public void g(byte[] dat, int offset, int length) {
		if (tq + length > buf.Length) Array.Resize(ref buf, Math.Max(2 * buf.Length, tq + length));
		Array.Copy(dat, offset, buf, tq, length);
		tq += length;
	}

	public void y(byte[] dat) {
		g(dat, 0, dat.Length);
	}

	public void l(int value) {
		g(new byte[] { (byte)value }, 0, 1);
	}

	// Four bytes, big-endian.
	public void M(int value) {
		y(BufferUtil.IntBytes(value));
	}

	// Adds n zero bytes.
	public void x(int n) {
		g(new byte[n], 0, n);
	}

	// Every byte held.
	public byte[] M() {
		return BufferUtil.CopyRange(buf, 0, tq);
	}

	// The read cursor.
	public int g() {
		return ua;
	}

	public byte O(int position) {
		return buf[position];
	}

	public byte V() {
		return buf[ua++];
	}

	public byte[] C(int count) {
		byte[] r = BufferUtil.CopyRange(buf, ua, count);
		ua += count;
		return r;
	}
}
}
