namespace Xmpp {
using System.IO;

/// <summary>
/// A Java-style byte stream over the .NET stream a: Read returns -1 at the end and Write(int)
/// writes one byte. Subclasses that do not set a override the members they use. A
/// System.IO.Stream converts to a MessageStream over it, and back to its a.
/// </summary>
internal class MessageStream {
	protected internal Stream a;

	public static implicit operator MessageStream(Stream s) {
		if (s == null) return null;
		MessageStream m = new MessageStream();
		m.a = s;
		return m;
	}

	public static implicit operator Stream(MessageStream m) {
		return m == null ? null : m.a;
	}

	public virtual long Seek(long position) {
		return a.Seek(position, SeekOrigin.Begin);
	}

	// The bytes left before the end, or 0 when that is not known.
	public virtual int Available() {
		return a.CanSeek ? (int)(a.Length - a.Position) : 0;
	}

	public virtual bool CanSeek() {
		return a.CanSeek;
	}

	public virtual int ReadByte() {
		return a.ReadByte();
	}

	public virtual int Read(byte[] buffer) {
		return Read(buffer, 0, buffer.Length);
	}

	public virtual int Read(byte[] buffer, int offset, int count) {
		if (count == 0) return 0;
		int read = a.Read(buffer, offset, count);
		return read > 0 ? read : -1;
	}

	public virtual void Write(int value) {
		a.WriteByte((byte)value);
	}

	public virtual void Write(char value) {
		Write((int)value);
	}

	public virtual void Write(long value) {
		Write((int)value);
	}

	public virtual void Write(string text) {
		Write(BufferUtil.ToBytes(text));
	}

	public virtual void Write(byte[] buffer) {
		Write(buffer, 0, buffer.Length);
	}

	public virtual void Write(byte[] buffer, int offset, int count) {
		a.Write(buffer, offset, count);
	}

	public virtual void Flush() {
		a.Flush();
	}

	public virtual void Close() {
		a.Close();
	}
}
}
