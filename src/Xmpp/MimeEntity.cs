using System;
using System.Collections.Generic;
using System.IO;

namespace Xmpp {
  /// <summary>
  /// One body part of a MIME message or form: its headers and its content, held as bytes
  /// (SetContentBytes), a stream (SetStream) or a file (SetFile). MimeBuilder writes it.
  /// </summary>
  internal class MimeEntity : SettingsBase {
    private string name = "", fileName = "", file = "", contentType = "", disposition = "", headers = "", contentId = "";
    private int encoding = 0;
    internal byte[] content = null;
    private MessageStream stream = null;
    // Content-Type parameters, such as charset="utf-8".
    internal List<string> W = new List<string>();

    /// <summary>The Content-Transfer-Encoding of the encoding code GetEncoding(); empty writes no header.</summary>
    protected internal virtual string GetTransferEncoding() {
      switch (encoding) {
        case 1: return "quoted-printable";
        case 2: return "base64";
        case 3: return "8bit";
        case 4: return "binary";
      }
      return "7bit";
    }

    // The name parameter (form field name, attachment name).
    public string GetName() { return name; }
    public void SetName(string value) { name = value == null ? "" : value; }
    // The file name given to the receiver.
    public void SetAttachmentFileName(string value) { fileName = value == null ? "" : value; }
    // The file the content is read from.
    public string GetFile() { return file; }
    public void SetFile(string value) { file = value == null ? "" : value; }
    public string GetContentType() { return contentType; }
    public void SetContentType(string value) { contentType = value == null ? "" : value; }
    public void SetDisposition(string value) { disposition = value == null ? "" : value; }
    // Encoding code: 0 7bit, 1 quoted-printable, 2 base64, 3 8bit, 4 binary.
    public int GetEncoding() { return encoding; }
    public void SetEncoding(int value) { encoding = value; }
    // Part headers set by the caller; they replace the Content-Disposition line.
    public string GetPartHeaders() { return headers; }
    public void SetPartHeaders(string value) { headers = value == null ? "" : value; }
    public string C() { return contentId; }
    public void C(string value) { contentId = value == null ? "" : value; }
    public void SetContentBytes(byte[] value) { content = value; }
    public MessageStream GetStream() { return stream; }
    public void SetStream(MessageStream value) { stream = value; }

    internal string FileName() {
      return fileName.Length > 0 || file.Length == 0 ? fileName : Path.GetFileName(file);
    }

    /// <summary>The part headers, each line ended with CRLF.</summary>
    internal string Headers(bool withEncoding) {
      string fname = FileName();
      bool form = disposition == "form-data";
      string type = contentType.Length == 0 && (fname.Length > 0 || stream != null) ? "application/octet-stream" : contentType;
      string s = "";
      if (type.Length > 0) {
        s += "Content-Type: " + type;
        foreach (string p in W) s += "; " + p;
        string n = name.Length > 0 ? name : fname;
        if (!form && n.Length > 0) s += "; name=\"" + n + "\"";
        s += "\r\n";
      }
      if (headers.Length > 0) {
        s += BufferUtil.HeaderLine(headers);
      } else if (disposition.Length > 0 || fname.Length > 0) {
        s += "Content-Disposition: " + (disposition.Length > 0 ? disposition : "attachment");
        if (form && name.Length > 0) s += "; name=\"" + name + "\"";
        if (fname.Length > 0) s += "; filename=\"" + fname + "\"";
        s += "\r\n";
      }
      if (contentId.Length > 0) s += "Content-ID: <" + contentId + ">\r\n";
      string te = GetTransferEncoding();
      if (withEncoding && te.Length > 0) s += "Content-Transfer-Encoding: " + te + "\r\n";
      return s;
    }

    /// <summary>The raw content: the bytes, else the stream, else the file.</summary>
    internal byte[] Data() {
      if (content != null) return content;
      if (stream != null) {
        MemoryStream m = new MemoryStream();
        byte[] buf = new byte[8192];
        int n;
        while ((n = stream.Read(buf, 0, buf.Length)) > 0) m.Write(buf, 0, n);
        return m.ToArray();
      }
      if (file.Length > 0) {
        try { return File.ReadAllBytes(file); }
        catch (Exception ex) { throw new EngineException(ex, 301, "Cannot open file \"" + file + "\": " + ex.Message); }
      }
      return new byte[0];
    }
  }

  /// <summary>A file attached to a mail message.</summary>
  internal class MimePart : MimeEntity {
    public MimePart() : this("", "", null, "") {}
    public MimePart(string file) : this(file, "", null, "") {}
    public MimePart(string name, string file) : this(file, name, null, "") {}
    public MimePart(string name, MessageStream stream) : this("", name, stream, "") {}
    public MimePart(string name, MessageStream stream, string encoding) : this("", name, stream, encoding) {}

    /// <summary>Content from file or stream; encoding is a Content-Transfer-Encoding name (base64 when empty).</summary>
    public MimePart(string file, string name, MessageStream stream, string encoding) {
      SetFile(file);
      SetName(name);
      SetStream(stream);
      int code = Array.IndexOf(new string[] { "7bit", "quoted-printable", "base64", "8bit", "binary" }, (encoding == null ? "" : encoding).ToLower());
      SetEncoding(code < 0 ? 2 : code);
    }
  }
}
