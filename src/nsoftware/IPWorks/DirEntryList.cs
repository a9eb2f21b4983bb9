using System;
using System.Collections;

namespace nsoftware.IPWorks {
  /// <summary>
  /// Read-only view of the entries of an Ftp component's last directory listing.
  /// </summary>
  public sealed class DirEntryList : IEnumerable {
    private IList m_List;

    internal DirEntryList(IList list, bool readOnly) {
      m_List = list;
    }
    public int Count { get { return m_List.Count; } }
    public DirEntry this[int index] { get { return new DirEntry((global::Xmpp.FtpDirEntry) m_List[index]); } }
    public IEnumerator GetEnumerator() {
      ArrayList items = new ArrayList();
      for (int i = 0; i < Count; i++) items.Add(this[i]);
      return items.GetEnumerator();
    }
  }

  /// <summary>One listing entry: the line as received, the file name, whether it is a directory, its size and time.</summary>
  public sealed class DirEntry {
    private global::Xmpp.FtpDirEntry e;
    internal DirEntry(global::Xmpp.FtpDirEntry entry) { e = entry; }
    public string Entry { get { return e.Entry; } }
    public string FileName { get { return e.FileName; } }
    public bool IsDir { get { return e.IsDir; } }
    public long FileSize { get { return e.FileSize; } }
    public string FileTime { get { return e.FileTime; } }
  }
}
