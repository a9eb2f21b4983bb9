/*
 * Splits CRLF-separated header text into HeaderEntry name/value pairs stored in an ObjectList.
 * Lines that begin with a space or tab are folded into the logical line before them, and a colon
 * inside double quotes does not end the name. An instance holds the raw text and its parsed list,
 * while the static helpers work on any caller-supplied list or string, so they can be used without
 * an instance.
 */
using System;
using System.ComponentModel.Design;
using System.Security.Cryptography.X509Certificates;
using nsoftware.IPWorks;


namespace Xmpp{
internal sealed class HeaderLineParser {
  private static bool IsWhitespace(char ch) {
    return ch == ' ' || ch == '\t';
  }
  private string text = "";
  private ObjectList entries = new ObjectList();
  internal HeaderLineParser() {
  }
  /// <summary>
  /// Parses at once; with the empty constructor the caller must call SetText and then ParseEntries
  /// before the entries hold anything.
  /// </summary>
  internal HeaderLineParser(string value) {
    this.SetText(value);
    this.ParseEntries();
  }
  /// <summary>
  /// Does not reparse, so the entries stay stale until ParseEntries runs.
  /// </summary>
  public void SetText(string value) {
    this.text = value;
  }
  public int EntryCount() {
    return entries.Size();
  }
  public string GetName(int index) {
    return((HeaderEntry)entries.GetItem(index)).GetName();
  }
  public string GetValue(int index) {
    return((HeaderEntry)entries.GetItem(index)).y();
  }
  public void ParseEntries() {
    ParseLines(entries, this.text);
  }
  /// <summary>
  /// A line starting with whitespace is a continuation and has no name; a line without a colon is
  /// all name, so "Host: a" gives "Host" and "Host" gives "Host".
  /// </summary>
  internal static string ExtractName(string line) {
    if(line == null || line.Length == 0 || IsWhitespace(line[0])) {
      return "";
    }
    int index = line.IndexOf(':');
    if(index == -1) {
      index = line.Length;
    }
    return BufferUtil.Substring(line, 0, index);
  }
  /// <summary>
  /// "Host: a" and "Host:a" both give "a", "Host" gives "", and a continuation line is returned
  /// whole.
  /// </summary>
  internal static string ExtractValue(string line) {
    if(line == null || line.Length == 0 || IsWhitespace(line[0])) {
      return BufferUtil.Substring(line, 0);
    }
    int index = line.IndexOf(": ");
    if(index != -1) {
      return BufferUtil.Substring(line, index + 2);
    }
    index = line.IndexOf(':');
    return index == -1 ? "" : BufferUtil.Substring(line, index + 1);
  }
  public static void ParseLines(ObjectList list,string data) {
    // Cleared first, so null or empty data leaves an empty list rather than old entries.
    list.Clear();
    if(data == null || data.Length == 0) {
      // no data: just return
      return;
    }
    // process each line of data
    for(int pos = 0;pos < data.Length;) {
      // read a logical line of data
      string line = "";
      // Joins physical lines while the next one starts with space or tab, keeping the CRLF between
      // them: "A: 1\r\n 2\r\nB: 3" yields the logical line "A: 1\r\n 2" and then "B: 3".
      for(;pos < data.Length;) {
        int end = data.IndexOf("\r\n",pos);
        if(end == -1) {
          int start = pos;
          pos = data.Length;
          line += BufferUtil.Substring(data, start);
          break;
        }
        line += BufferUtil.Substring(data,pos,end);
        pos = end + 2;
        if(pos == data.Length || !IsWhitespace(data[pos])) {
          break;
        }
        line += "\r\n";
      }
      // and process it
      if(line.Length == 0) {
        continue;
      }
      // find the header name
      int index = 0;
      // Toggled on each double quote so that a colon inside quotes stays part of the name.
      bool quoted = false;
      for(;index < line.Length;index++) {
        char ch = line[index];
        if(ch == '"') quoted = !quoted;
        if(ch == ':' && !quoted) {
          break;
        }
      }
      // see if there was a valid header
      if(index >= line.Length) {
        // no header. just continue
        continue;
      }
      else {
        // get and store the value
        string name = BufferUtil.Substring(line,0,index++).Trim();
        // Skips the spaces and tabs after the colon; the value is also trimmed, so "A: 1\r\n 2"
        // stores "A" with "1\r\n 2".
        for(;index < line.Length && IsWhitespace(line[index]);index++) ;
        string value = BufferUtil.Substring(line,index).Trim();
        // A line that begins with a colon has an empty name and is appended to the previous
        // entry's value.
        if(name.Length == 0) {
          // value...continuation line
          ((HeaderEntry)list.GetLast()).AppendValue(value);
        }
        else {
          list.AddItem(new HeaderEntry(name,value));
        }
      }
    }
  }
  /// <summary>
  /// Writes each entry as "Name: value\r\n"; an entry with an empty name becomes " value\r\n", a
  /// folded continuation.
  /// </summary>
  public static string FormatEntries(ObjectList list) {
    string result = "";
    for(int i = 0;i < list.Size();i++) {
      HeaderEntry entry = ((HeaderEntry)list.GetItem(i));
      if(entry.GetName().Length > 0) {
        result += entry.GetName() + ":";
      }
      result += " " + entry.y() + "\r\n";
    }
    return result;
  }
  public static bool HasEntry(ObjectList list,string name) {
    for(int i = 0;i < list.Size();i++) {
      HeaderEntry entry = ((HeaderEntry)list.GetItem(i));
      if(entry.Matches(name)) return true;
    }
    return false;
  }
  /// <summary>
  /// Returns the first matching entry; a null list or no match gives null.
  /// </summary>
  public static HeaderEntry FindEntry(ObjectList list,string name) {
    if(list == null) return null;
    for(int i = 0;i < list.Size();i++) {
      HeaderEntry entry = ((HeaderEntry)list.GetItem(i));
      if(entry.Matches(name)) return entry;
    }
    return null;
  }
  /// <summary>
  /// Drops each CRLF that comes before a space or tab, and the final CRLF, but keeps the
  /// whitespace: "a\r\n b\r\nc\r\n" becomes "a b\r\nc".
  /// </summary>
  public static string UnfoldLines(string data) {
    // removes header continuation folding from the given string
    string result = "";
    for(int pos = 0;pos < data.Length;) {
      int end = data.IndexOf("\r\n",pos);
      if(end < 0) {
        // didn't find any more CRLFs: append the rest of the data and return
        result += BufferUtil.Substring(data, pos);
        pos = data.Length;
        continue;
      }
      // found CRLF: append from current position to CRLF, not inclusive
      result += BufferUtil.Substring(data, pos, end);
      // need to determine if next line is continuation line
      pos = end + 2;
      if(pos >= data.Length || IsWhitespace(data[pos])) {
        continue;
      }
      result += "\r\n";
    }
    return result;
  }
}
}
