namespace Xmpp {
/// <summary>
/// Buffer helpers for message bodies.
/// </summary>
internal static class BufferHelper {
	// Dot-stuffs a body for sending: a '.' that starts a line is doubled.
	internal static ByteBuffer rr(ByteBuffer body) {
		byte[] data = body.ToArray();
		ByteBuffer result = new ByteBuffer();
		for (int i = 0; i < data.Length; i++) {
			if (data[i] == '.' && (i == 0 || data[i - 1] == '\n')) result.AppendByte((byte)'.');
			result.AppendByte(data[i]);
		}
		return result;
	}
}
}
