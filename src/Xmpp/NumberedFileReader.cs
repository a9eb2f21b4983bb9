/*
 * Reads a file, or a numbered series of files, as one MessageStream. A run of '?' after the first
 * character of the name is replaced by the zero-padded index, so 'part??.dat' is read as
 * 'part00.dat', then 'part01.dat', and so on. The next part is opened whenever the open part has
 * nothing available.
 */
using System;

namespace Xmpp {
internal sealed class NumberedFileReader : MessageStream {
	private MessageStream stream;
	private string fileNamePattern = "";
	private bool numbered = false;
	private int fileIndex = 0;
	
	public NumberedFileReader(string fileName) {
		fileNamePattern = fileName;
		OpenNextFile(fileName);
	}
	
	private void OpenNextFile(string fileName) {
		try {
			if (stream != null) stream.Close();
        } catch (System.IO.IOException) {
			throw new EngineException(304, "Error closing file \"" + fileName + "\"."); 
		}

		// A '?' at index 0 turns numbering off. An index wider than the run is not cut: index 123
		// with '??' gives '123'.
		if (fileName.IndexOf("?") > 0) {
			numbered = true;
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
		// Only the first part must exist. Only the first open finds stream still null, so a
		// missing later part just ends the stream.
		if ((stream == null) && (!exists)) {
            throw new EngineException(4, "File \"" + fileName + "\" does not exist."); 
		}
		try {
			stream = (MessageStream) (new ForwardingStream(new FileReadStream(fileName)));
		} catch (System.IO.IOException) {
            // A later part that fails to open sets stream to null, ends numbering and steps
            // fileIndex back, so GetFileIndex counts the parts that opened.
            if (stream != null) {
                stream = null;
                numbered = false;
                fileIndex--;
            } else
                throw new EngineException(4, "Cannot open file \"" + fileName + "\" for reading.");
        }
	}
	
	public override int ReadByte() {
		if ((numbered) && (Available() == 0) && (stream != null)) OpenNextFile(fileNamePattern);
		return stream == null ? -1 : stream.ReadByte();
	}
	
	public override int Read(byte[] buffer) {
		return this.Read(buffer, 0, buffer.Length);
	}
	
	/// <summary>
	/// Fills the buffer byte by byte through ReadByte, so one read can span parts. It returns -1
	/// only when no byte is available at all, and an IOException after the first byte returns the
	/// count read so far.
	/// </summary>
	public override int Read(byte[] buffer, int offset, int count) {
		if (buffer == null) {
			throw new System.NullReferenceException();
		}
		if (offset < 0 || offset > buffer.Length || count < 0 || offset + count > buffer.Length || offset + count < 0) {
			throw new System.Exception();
		}
		if (count == 0) {
			return 0;
		}
		
		int value = ReadByte();
		if (value == -1) {
			return -1;
		}
		buffer[offset] = (byte) value;
		int read = 1;
		
		try {
			while (read < count) {
				value = ReadByte();
				if (value == -1) {
					break;
				}
				if (buffer != null) {
                    buffer[offset + read] = (byte) value;
                }
				read++;
			}
		} catch (System.IO.IOException ) { 
		}
		
		return read;
	}
	
	public override long Seek(long position) {
		return stream.Seek(position);
	}


	public override int Available() {
		if ((numbered) && (stream.Available() == 0)) OpenNextFile(fileNamePattern);
		return stream == null ? 0 : stream.Available();
	}
	
	public override void Close() {
		if (stream != null) stream.Close();
	}
	
	public override bool CanSeek() {
		return stream.CanSeek();
	}

    public int GetFileIndex()
    {
        return fileIndex;
    }
}
}
