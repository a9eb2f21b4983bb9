namespace Xmpp {
/// <summary>
/// Reads len bytes of data from index.
/// </summary>
internal sealed class ByteStreamContent : MessageStream {
	internal ByteStreamContent(byte[] data, int index, int len) {
		a = new System.IO.MemoryStream(data, index, len, false);
	}
}
}
