/*
 * Writes one stream across several files, each holding at most maxFileSize bytes. When maxFileSize
 * is positive and the name has a run of '?' after its first character, the run is replaced by the
 * zero-padded index, so 'out??.bin' becomes 'out00.bin', then 'out01.bin'. A maxFileSize of 0
 * writes a single unsplit file. An existing file is refused unless overwrite is set.
 */
using System;

namespace Xmpp {
internal sealed class SplitFileWriter : MessageStream {
	internal MessageStream InnerStream = null;
	private bool overwrite = false;
	private string fileNamePattern = "";
	private long maxFileSize = 0;
	private long bytesWritten = 0;
	private int fileIndex = 0;
	
	public SplitFileWriter(string fileName, long maxSize, bool overwriteExisting) {
		maxFileSize = maxSize;
		fileNamePattern = fileName;
		overwrite = overwriteExisting;
		
		OpenNextFile(fileName);
	}
	
	private void OpenNextFile(string fileName) {
		try {
			if (InnerStream != null) {
				InnerStream.Close();
			}
		} catch (System.IO.IOException) {
			throw new EngineException(304, "Error closing file \"" + fileName + "\"."); 
		}
		
		bytesWritten = 0;
		
		if (maxFileSize > 0 && fileName.IndexOf("?") > 0) {
			int start = fileName.IndexOf("?");
			int size = 0;
			for (int x = fileName.IndexOf("?"); x < fileName.Length && fileName[x] == '?'; x++) {
				size++;
			}
			string number = "" + fileIndex;
			for (; size > number.Length; number = "0" + number) {
			}
			fileName = BufferUtil.Substring(fileName, 0, start) + number + BufferUtil.Substring(fileName, start + size);
			fileIndex++;
		}
		
		bool exists = new FileHandle(fileName).Exists();
		if (overwrite || !exists) {
		} else {
            throw new EngineException(8, "File \"" + fileName + "\" exists and Overwrite is set to false.");
        }
		
		try {
			InnerStream = (MessageStream) (new DelegatingStream(new FileWriteStream(fileName)));
        } catch (System.IO.IOException) {
            throw new EngineException(3, "Cannot create file \"" + fileName + "\"."); 
        }
	}
	
	public override void Write(string text) {
		Write(BufferUtil.TextEncoding().GetBytes(text));
	}
	
	/// <summary>
	/// Long and char values are narrowed to int and go through Write(int).
	/// </summary>
	public override void Write(long value) {
		Write((int) value);
	}
	
	public override void Write(char value) {
		Write((int) value);
	}
	
	public override void Write(byte[] buffer) {
		Write(buffer, 0, buffer.Length);
	}
	
	public override void Write(byte[] buffer, int offset, int count) {
		int chunk;
		
		if (buffer == null) {
			throw new System.NullReferenceException();
		}
		if (offset < 0 || offset > buffer.Length || count < 0 || offset + count > buffer.Length || offset + count < 0) {
			throw new System.Exception();
		}
		
		if (count == 0) {
		} else {
			// Each pass writes as much as fits in the current file. Example: with max 100, 90
			// already written and 25 to write, it writes 10, opens the next file, then writes 15.
			// A write that fills a file exactly opens the next file at once.
			while (count > 0) {
				chunk = count;
				if (maxFileSize > 0) {
					chunk = (int) System.Math.Min(count, maxFileSize - bytesWritten);
				}
				InnerStream.Write(buffer, offset, chunk);
				offset += chunk;
				count -= chunk;
				bytesWritten += chunk;
				
				if (maxFileSize > 0 && bytesWritten >= maxFileSize) {
					OpenNextFile(fileNamePattern);
				}
			}
		}
	}

	override public void Flush() {
		InnerStream.Flush();
	}


	override public void Close() {
		InnerStream.Close();
	}


	override public void Write(int value) {
		// Opens the next file before writing when an earlier write filled the current one.
		if (maxFileSize > 0 && bytesWritten >= maxFileSize) {
			OpenNextFile(fileNamePattern);
		}
		try {
			InnerStream.Write(value);
		} catch (System.IO.IOException ) { 
			throw new EngineException(3, "Cannot create file \"" + fileNamePattern + "\"."); }
		bytesWritten++;
	}
	
	public int GetFileIndex() {
		return fileIndex;
	}

}
}
