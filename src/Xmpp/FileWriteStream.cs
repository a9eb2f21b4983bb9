/*
 * Opens a file for writing, either appending or creating it anew, and turns any failure while
 * opening into an IOException.
 */
using System;
using System.IO;

namespace Xmpp
{
	internal sealed class FileWriteStream : MessageStream
	{
		internal FileWriteStream(FileHandle handle) : this(handle.GetFullPathOrThrow(), false)
		{
		}
		
		internal FileWriteStream(FileHandle handle, bool append) : this(handle.GetPath(), append)
		{
		}
		
		internal FileWriteStream(string path) : this(path, false)
		{
		}
		
		/// <summary>
		/// Every shorter constructor ends here, so they all open with FileShare.None.
		/// </summary>
		internal FileWriteStream(string path, bool append) : this(path, append, FileShare.None)
		{
		}
		
		internal FileWriteStream(string path, bool append, FileShare share)
		{
			try
			{
				a = FileHandle.OpenStream(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
			}
			catch (Exception e)
			{
				// The original exception is kept as the inner exception, so callers only need to
				// catch IOException.
				throw new IOException(e.Message, e);
			}
		}
	}
}
