namespace Xmpp {
using System;
/// <summary>
/// Wraps a path and a FileInfo. The FileInfo is null when the path is empty or rejected by
/// FileInfo, and most queries then report false, empty or zero.
/// </summary>
internal sealed class FileHandle {
	private System.IO.FileInfo info = null;
	private string path = null;
	private System.IO.FileNotFoundException notFound = null;
/**
 *
 * Constructor.
 */
internal FileHandle(string path) {
		// A null path throws here; an empty path yields a handle with no FileInfo.
		this.path = path;
		if (path.Equals("")) {
			info = null;
		}
		else {
			try {
				info = new System.IO.FileInfo(path);
			}
			catch (System.Exception) {
				info = null;
			}
		}
		// Built once up front and rethrown as the same instance by GetFullPathOrThrow.
		notFound = new System.IO.FileNotFoundException("File " + path + " not found.");
	}
internal FileHandle(string directory, string name) : this(Combine(directory, name)) {
	}
private static string Combine(string directory, string name) {
		// Both parts empty stays empty, which keeps the handle without a FileInfo.
		if (directory.Equals("") && name.Equals("")) {
			return "";
		}
		return System.IO.Path.Combine(directory, name);
	}
/**
 * Return the file name.
 */
internal string GetName() {
		if (info == null) {
			return "";
		}
		return info.Name;
	}
/**
 * Return the fully qualified path.
 */
public string GetFullName() {
		// Needs a valid path; unlike GetPath there is no fallback when the FileInfo is null.
		return info.FullName;
	}
/**
 * Determine whether file exists.
 */
internal bool Exists() {
		if (info == null) {
			return false;
		}
		// FileInfo.Exists is false for directories, so directories are checked separately.
		// FileInfo caches attributes after the first access, so later disk changes may not show.
		return info.Exists || IsDirectory();
	}
/**
 * Delete the file or directory.
 */
internal bool Delete() {
		try {
			if (IsDirectory()) {
				// This is a non-recursive delete, so a non-empty directory fails and returns
				// false.
				System.IO.Directory.Delete(info.FullName);
			}
			else {
				info.Delete();
			}
			return true;
		}
		catch (System.Exception) {
			return false;
		}
	}
/**
 * Get file length.
 */
internal long GetLength() {
		try {
			// A missing file or a directory throws here, which is reported as length 0.
			return info.Length;
		}
		catch (System.Exception) {
			return 0L;
		}
	}
/**
 * Returns a temporary file name.
 */
private static string GetTempName() {
		return System.IO.Path.GetTempFileName();
	}
/**
 * Create a temporary file.
 */
internal static FileHandle CreateTemp(string directory, string name) {
		// The arguments are not used; GetTempFileName also creates an empty file on disk.
		return new FileHandle(GetTempName());
	}
internal static FileHandle CreateInDirectory(string directory) {
		string fileName = null;
		if (string.IsNullOrEmpty(directory)) {
			fileName = System.IO.Path.GetTempFileName();
		}
		else {
			// GetRandomFileName only produces a name, so in this branch no file exists yet. The
			// other branch creates an empty one.
			fileName = System.IO.Path.Combine(directory, System.IO.Path.GetRandomFileName());
		}
		return new FileHandle(fileName);
	}
/**
 * Returns the directory separator string.
 */
public static string GetDirectorySeparator() {
		return "" + System.IO.Path.DirectorySeparatorChar;
	}
/**
 * Move the file to another destination.
 */
internal bool MoveTo(FileHandle target) {
		try {
			// If the target has no FileInfo, its not-found exception is caught and the move
			// reports false.
			info.MoveTo(target.GetFullPathOrThrow());
		}
		catch (System.Exception) {
			return false;
		}
		return true;
	}
/**
 * Returns the full path of the File/Directory
 */
internal string GetFullPathOrThrow() {
		if (info == null) {
			throw notFound;
		}
		return info.FullName;
	}
/**
 * Returns the full path of the File/Directory, or name if file is not found.
 */
internal string GetPath() {
		if (info != null) {
			return info.FullName;
		}
		return path;
	}
/**
 * Determine whether path is a directory.
 */
internal bool IsDirectory() {
		if (info == null) {
			return false;
		}
		return System.IO.Directory.Exists(info.FullName);
	}
/**
  * Make a directory.
  */
internal bool EnsureDirectory() {
		try {
			// this path can come as a combined path as well as a directory path.
			if (System.IO.Path.HasExtension(info.FullName)) {
				System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(info.FullName));
			}
			else {
				System.IO.Directory.CreateDirectory(System.IO.Path.GetFullPath(info.FullName));
			}
		}
		catch (System.Exception) {
			return false;
		}
		return true;
	}
/**
 * Lists the files matching the filter in this directory.
 * Returns an array of names.
 */
internal string[] ListNames(IRequestFilter filter) {
		try {
			// Returns full paths, and any failure, including a missing directory or a throwing
			// filter, makes the whole listing null.
			string[] entries = System.IO.Directory.GetFileSystemEntries(info.FullName);
			System.Collections.ArrayList names = new System.Collections.ArrayList();
			for (int index = 0; index < entries.Length; index++) {
				string name = BufferUtil.NotNull(entries[index]);
				// Properly strip the file name out.
				int slash = name.LastIndexOf('/');
				// Both separators are stripped, so names come out bare whichever separator the
				// path uses.
				name = name.Substring(slash + 1);
				int backslash = name.LastIndexOf('\\');
				name = name.Substring(backslash + 1);
				// The filter sees this handle plus the bare name, and accepted names keep the
				// enumeration order.
				if (filter.Accept(this, name)) names.Add(name);
			}
			string[] result = new string[names.Count];
			for (int index = 0; index < result.Length; index++) {
				result[index] = ((string)names[index]);
			}
			return result;
		}
		catch (System.Exception) {
			return null;
		}
	}
/**
 * Return a .NET specific file Stream object.
 */
internal static System.IO.Stream OpenStream(string path, System.IO.FileMode mode, System.IO.FileAccess access, System.IO.FileShare share) {
		// A file is being opened
		return new System.IO.FileStream(path, mode, access, share);
	}
}
}
