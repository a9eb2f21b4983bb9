using System;
using System.IO;
using System.Text;

namespace Xmpp {
  /// <summary>
  /// Builds a multipart body from the entities in GetParts(), in memory (RunAction(4), read with
  /// GetResult()) or into the file named by SetOutputFile(path) (RunAction(3)). Entity 0 of a mail
  /// message is its text.
  /// </summary>
  internal class MimeBuilder : IDisposable {
    private ObjectList parts = new ObjectList();
    private string boundary = "";
    private string outFile = "";
    private byte[] result = new byte[0];
    private int lineLength = 76;
    private bool writeEncoding = true;

    public MimeBuilder(object owner, object syncRoot) {}

    public ObjectList GetParts() { return parts; }

    /// <summary>Longest line the transport takes (SMTP: 1000); base64 lines stay within 76 characters
    /// and this. 0 or less writes base64 unbroken.</summary>
    public void SetLineLength(int value) { lineLength = value; }
    /// <summary>Whether parts get a Content-Transfer-Encoding line.</summary>
    public void SetWriteEncoding(bool value) { writeEncoding = value; }

    /// <summary>Keeps only the first count entities.</summary>
    public void KeepParts(int count) {
      while (parts.Size() > count) parts.RemoveAt(parts.Size() - 1);
    }

    private MimeEntity Part(int i) { return (MimeEntity) parts.ItemAt(i); }
    public void SetPartEncoding(int i, int encoding) { Part(i).SetEncoding(encoding); }
    public void SetPartContentType(int i, string type) { Part(i).SetContentType(type); }
    /// <summary>Sets the Content-Type parameters of entity i.</summary>
    public void SetPartParameters(int i, string parameters) { Part(i).W.Clear(); Part(i).W.Add(parameters); }
    public void SetPartData(int i, byte[] data) { Part(i).SetContentBytes(data); }
    public byte[] GetPartData(int i) { byte[] d = Part(i).content; return d == null ? new byte[0] : d; }

    public string GetBoundary() { return boundary; }
    public void SetOutputFile(byte[] path) { outFile = Encoding.UTF8.GetString(path); }
    public byte[] GetResult() { return result; }

    /// <summary>The message header lines of the built multipart body.</summary>
    public string GetHeaders() {
      return "MIME-Version: 1.0\r\nContent-Type: multipart/mixed; boundary=\"" + boundary + "\"\r\n";
    }

    public void Build() { RunAction(4); }

    /// <summary>3 builds into the file set by SetOutputFile, 4 builds in memory, 5 clears the entities.</summary>
    public void RunAction(int action) {
      if (action == 5) { parts.Clear(); result = new byte[0]; return; }
      boundary = "boundary." + Guid.NewGuid().ToString("N");
      Stream output = action == 3 ? (Stream) new FileStream(outFile, FileMode.Create, FileAccess.Write) : new MemoryStream();
      try {
        for (int i = 0; i < parts.Size(); i++) {
          MimeEntity p = Part(i);
          Write(output, "--" + boundary + "\r\n" + p.Headers(writeEncoding) + "\r\n");
          byte[] data = Encode(p.Data(), p.GetEncoding());
          output.Write(data, 0, data.Length);
          Write(output, "\r\n");
        }
        Write(output, "--" + boundary + "--\r\n");
        result = action == 3 ? new byte[0] : ((MemoryStream) output).ToArray();
      } finally {
        output.Close();
      }
    }

    private static void Write(Stream s, string text) {
      byte[] b = Encoding.UTF8.GetBytes(text);
      s.Write(b, 0, b.Length);
    }

    private byte[] Encode(byte[] data, int encoding) {
      if (encoding == 2) {
        string b64 = Convert.ToBase64String(data);
        if (lineLength > 0) {
          StringBuilder sb = new StringBuilder();
          for (int i = 0, n = Math.Min(lineLength, 76); i < b64.Length; i += n) {
            if (i > 0) sb.Append("\r\n");
            sb.Append(b64, i, Math.Min(n, b64.Length - i));
          }
          b64 = sb.ToString();
        }
        return Encoding.ASCII.GetBytes(b64);
      }
      if (encoding == 1) return QuotedPrintable(data);
      return data;
    }

    /// <summary>Quoted-printable (RFC 2045): CRLF kept, soft breaks before 76 characters.</summary>
    internal static byte[] QuotedPrintable(byte[] data) {
      StringBuilder sb = new StringBuilder();
      int col = 0;
      for (int i = 0; i < data.Length; i++) {
        byte b = data[i];
        if (b == 13 && i + 1 < data.Length && data[i + 1] == 10) { sb.Append("\r\n"); i++; col = 0; continue; }
        bool lineEnd = i + 1 == data.Length || (data[i + 1] == 13 && i + 2 < data.Length && data[i + 2] == 10);
        string t = (b >= 33 && b <= 126 && b != 61) || ((b == 32 || b == 9) && !lineEnd) ? ((char) b).ToString() : "=" + b.ToString("X2");
        if (col + t.Length > 75) { sb.Append("=\r\n"); col = 0; }
        sb.Append(t);
        col += t.Length;
      }
      return Encoding.ASCII.GetBytes(sb.ToString());
    }

    /// <summary>Configuration settings of the builder; it has none of its own.</summary>
    public string c(ClientOptions option) { return ""; }

    public void Dispose() { parts.Clear(); }
  }
}
