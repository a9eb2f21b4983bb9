namespace Xmpp {
using System.IO;

/// <summary>
/// An existing file opened for reading; others may read it at the same time.
/// </summary>
internal sealed class FileReadStream : FileStream {
	internal FileReadStream(string path) : base(path, FileMode.Open, FileAccess.Read, FileShare.Read) {
	}
}
}
