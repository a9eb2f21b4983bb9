/*
 * Forwards every Stream member to the constructor's stream without buffering or changing data.
 * FileTransfer wraps a FileReadStream in it when it opens an input path itself.
 */
namespace Xmpp { 
using System.IO;
internal sealed class ForwardingStream : System.IO.Stream {
	private Stream inner = null;
internal ForwardingStream(Stream stream) {
		inner = stream;
	}
public override bool CanRead {
		get {
			return inner.CanRead;
		}
	}
public override bool CanSeek {
		get {
			return inner.CanSeek;
		}
	}
public override bool CanWrite {
		get {
			return inner.CanWrite;
		}
	}
public override void Flush() {
		inner.Flush();
	}
public override long Length {
		get {
			return inner.Length;
		}
	}
public override long Position {
		get {
			return inner.Position;
		}
		set {
			inner.Position = value;
		}
	}
public override int Read(byte[] buffer, int offset, int count) {
		return inner.Read(buffer, offset, count);
	}
public override long Seek(long offset, SeekOrigin origin) {
		return inner.Seek(offset, origin);
	}
public override void SetLength(long value) {
		inner.SetLength(value);
	}
public override void Write(byte[] buffer, int offset, int count) {
		inner.Write(buffer, offset, count);
	}
/// <summary>
/// Closing the wrapper runs the base Stream close and then closes the inner stream too, so the
/// inner stream must not be reused afterwards.
/// </summary>
public override void Close() {
		base.Close();
		if (inner != null) {
			inner.Close();
		}
	}
}
}
