/*
 * Tracks one file transfer: the input and output MessageStreams, whether this object opened them,
 * and a running byte count that GetProgress turns into a percentage through PercentCalculator.
 * Callers open streams with OpenInput or OpenOutput, move data with ReadBytes or WriteBytes, then
 * call CloseStreams.
 */
namespace Xmpp {
using System;
internal sealed class FileTransfer : PercentCalculator {
internal string Tag = "";
internal string Comment = "";
internal MessageStream Output = null;
	// True if the output file was opened here.
internal bool OwnsOutput = false;
internal MessageStream Input = null;
	// True if the input file was opened here.
internal bool OwnsInput = false;
internal long BytesTransferred = 0L;
	// The file name.
internal string FileName = "";
	// Date of file last modified, only meaningful for a file on disk.
internal string LastModified = "";
internal int ChunkCount = 0;
internal int BlockSize = 0;
internal bool IsClosed = false;
internal FileTransfer(int blockSize) {
		BlockSize = blockSize;
	}
/// <summary>
/// A stream from the caller takes priority and is not closed unless forced. Otherwise the file path
/// is directory plus FileName. If neither case applies, Output keeps its earlier value.
/// </summary>
public void OpenOutput(string directory, MessageStream stream, bool overwrite) {
		if (stream != null) {
			OwnsOutput = false;
			Output = stream;
		}
		else if (directory != null && directory.Length > 0 && FileName != null && FileName.Length > 0) {
			// join all together.
			OwnsOutput = true;
			if (!directory.EndsWith("/")) directory += "/";
			// Without overwrite, an existing target aborts with error 613 before any file is
			// created.
			if (!overwrite && new FileHandle(directory + FileName).Exists()) {
				throw new EngineException(613, "LocalFile exists and Overwrite is set to False.");
			}
			try {
				Output = new DelegatingStream(new FileWriteStream(directory + FileName));
			}
			catch (System.IO.IOException ex) {
				throw new EngineException(ex);
			}
		}
	}
public void OpenInput(string path, MessageStream stream, string name) {
		if (stream != null) {
			OwnsInput = false;
			Input = stream;
			if (name != null && name.Length > 0) {
				FileName = name;
			}
			else {
				FileName = "unnamedfile";
			}
		}
		else if (path != null && path.Length > 0) {
			OwnsInput = true;
			Input = new ForwardingStream(new FileReadStream(path));
			System.IO.FileInfo info = new System.IO.FileInfo(path);
			FileName = info.Name;
			LastModified = TextCodec.g(info.LastWriteTime, "yyyy'-'MM'-'dd'T'HH':'mm':'ss'Z'");
		}
		if (Input != null) {
			// SetTotal receives the bytes available when the input is opened, which becomes the
			// 100% mark for GetProgress.
			SetTotal(Input.Available());
		}
	}
public void WriteBytes(byte[] data) {
		if (data != null && data.Length > 0) {
			// Bytes are counted even when there is no Output to write to.
			BytesTransferred += data.Length;
			if (Output != null) {
				Output.Write(data);
			}
		}
	}
public int ReadBytes(byte[] buffer) {
		int count = Input.Read(buffer);
		if (count > 0) {
			BytesTransferred += count;
		}
		return count;
	}
public void CloseStreams(bool force) {
		// Force also closes streams that the caller supplied.
		if (Output != null && (OwnsOutput || force)) {
			Output.Close();
		}
		if (Input != null && (OwnsInput || force)) {
			Input.Close();
		}
	}
public void TryCloseStreams(bool force) {
		try {
			CloseStreams(force);
		}
		catch (System.IO.IOException) {
		}
	}
public int GetProgress() {
		return GetPercent(BytesTransferred);
	}
}
}
