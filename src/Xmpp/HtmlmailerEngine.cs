using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace Xmpp {
  /// <summary>
  /// SMTP engine of the Htmlmailer: builds the message as MIME before each Send or Queue, the
  /// HTML (MessageHTML, HTMLFile or a stream) with its images as multipart/related, MessageText as
  /// the plain multipart/alternative and the attachments as multipart/mixed.
  /// </summary>
  internal class HtmlmailerEngine : IConnectionControl {
    private string html = "", htmlFile = "", text = "", mimeHeader = "";
    private bool parseHtml = true;
    private MessageStream htmlStream = null;
    private ObjectList attachments = new ObjectList(), images = new ObjectList();

    public HtmlmailerEngine(object owner, object syncRoot) : base(owner, syncRoot) {}

    public string GetMessageHTML() { return html; }
    public void SetMessageHTML(string value) { html = BufferUtil.NotNull(value); }
    public string GetHTMLFile() { return htmlFile; }
    public void SetHTMLFile(string value) { htmlFile = BufferUtil.NotNull(value); }
    /// <summary>A stream whose content is the HTML of the next message.</summary>
    public void SetMessageHTMLStream(MessageStream value) { htmlStream = value; }
    public new string GetMessageText() { return text; }
    public new void SetMessageText(string value) { text = BufferUtil.NotNull(value); }
    public bool GetParseHTML() { return parseHtml; }
    public void SetParseHTML(bool value) { parseHtml = value; }
    public ObjectList GetAttachments() { return attachments; }
    public ObjectList GetImages() { return images; }
    public void AddAttachment(string file) { attachments.Add(new MimePart(file)); }

    /// <summary>
    /// mimeHeader is rebuilt on each Send or Queue, so it is empty before the first build.
    /// </summary>
    public override string GetEncodedContent() { return base.GetEncodedContent() + mimeHeader; }

    public override void Send() { Build(); base.Send(); }
    public new string Queue(string dir) { Build(); return base.Queue(dir); }

    protected internal override void Reset() {
      html = htmlFile = text = "";
      htmlStream = null;
      attachments.Clear();
      images.Clear();
      base.Reset();
    }

    /// <summary>Builds the MIME header lines and body of the message.</summary>
    private void Build() {
      string h = html;
      // A stream takes precedence over HTMLFile, which takes precedence over MessageHTML. The
      // stream is read once and then dropped.
      if (htmlStream != null) {
        MemoryStream m = new MemoryStream();
        byte[] buf = new byte[8192];
        int n;
        while ((n = htmlStream.Read(buf, 0, buf.Length)) > 0) m.Write(buf, 0, n);
        h = TextDecoder.Decode(m.ToArray(), CharsetInfo.N());
        htmlStream = null;
      } else if (htmlFile.Length > 0) {
        try { h = TextDecoder.Decode(File.ReadAllBytes(htmlFile), CharsetInfo.N()); }
        catch (Exception ex) { throw new EngineException(ex, 301, "Cannot open file \"" + htmlFile + "\": " + ex.Message); }
      }
      // With ParseHTML off, Images keeps its parts as they are and they are still attached.
      if (parseHtml) h = Embed(h);
      ObjectList alt = new ObjectList(), related = new ObjectList(), mixed = new ObjectList();
      if (text.Length > 0) alt.Add(TextPart("plain", text));
      // An HTML part is made even when both bodies are empty, so the message always has a body
      // part.
      if (h.Length > 0 || alt.Count == 0) {
        related.Add(TextPart("html", h));
        related.AddRange(images);
        alt.Add(Multi("related", related));
      }
      mixed.Add(Multi("alternative", alt));
      mixed.AddRange(attachments);
      MimeEntity top = Multi("mixed", mixed);
      mimeHeader = "MIME-Version: 1.0\r\n" + top.Headers(true);
      // When the whole message is a single text part, its body is quoted-printable encoded here.
      SetMessage(top.GetEncoding() == 1 ? MimeBuilder.QuotedPrintable(top.Data()) : top.Data());
    }

    private static MimeEntity TextPart(string subtype, string value) {
      Encoding enc = TextDecoder.Get(CharsetInfo.N());
      MimeEntity p = new MimeEntity();
      p.SetContentType("text/" + subtype);
      p.W.Add("charset=\"" + enc.WebName + "\"");
      p.SetEncoding(1);
      p.SetContentBytes(enc.GetBytes(value));
      return p;
    }

    /// <summary>A multipart entity of the given subtype over parts; a single part stands alone.</summary>
    private static MimeEntity Multi(string subtype, ObjectList parts) {
      // One part alone is returned as is, so HTML without images goes as text/html, not
      // multipart/related.
      if (parts.Count == 1) return (MimeEntity) parts[0];
      MimeBuilder b = new MimeBuilder(null, null);
      b.GetParts().AddRange(parts);
      b.Build();
      MimeEntity m = new MimeEntity();
      m.SetContentType("multipart/" + subtype);
      m.W.Add("boundary=\"" + b.GetBoundary() + "\"");
      m.SetContentBytes(b.GetResult());
      return m;
    }

    /// <summary>
    /// Replaces the src and background links to local image files with cid: links and lists each
    /// file once in the Images.
    /// </summary>
    private string Embed(string h) {
      images.Clear();
      string dir = htmlFile.Length > 0 ? Path.GetDirectoryName(Path.GetFullPath(htmlFile)) : Environment.CurrentDirectory;
      // Group 1 keeps everything up to the '='. The link may be double-quoted, single-quoted or
      // unquoted, and is always rewritten with double quotes.
      return Regex.Replace(h, "(<[^>]*?\\s(?:src|background)\\s*=\\s*)(?:\"([^\"]*)\"|'([^']*)'|([^\\s>\"']+))", delegate(Match m) {
        string url = m.Groups[2].Value + m.Groups[3].Value + m.Groups[4].Value, path = url;
        try {
          if (url.StartsWith("file:", StringComparison.OrdinalIgnoreCase)) path = new Uri(url).LocalPath;
          else if (Regex.IsMatch(url, "^[A-Za-z][A-Za-z0-9+.-]+:")) return m.Value;
          // Relative paths resolve against the HTML file's folder, or else the working directory.
          path = Path.GetFullPath(Path.Combine(dir, path));
        } catch (Exception) { return m.Value; }
        if (!File.Exists(path)) return m.Value;
        MimePart image = null;
        // The same file found twice reuses one part and one Content-ID.
        foreach (MimePart p in images) if (p.GetFile() == path) image = p;
        if (image == null) {
          image = new MimePart(path);
          string ext = Path.GetExtension(path).TrimStart('.').ToLower();
          // For example, jpg maps to image/jpeg and tif to image/tiff, while png stays image/png.
          image.SetContentType("image/" + (ext == "jpg" ? "jpeg" : ext == "svg" ? "svg+xml" : ext == "tif" ? "tiff" : ext));
          image.SetDisposition("inline");
          image.C("ipw" + Guid.NewGuid().ToString("N"));
          images.Add(image);
        }
        return m.Groups[1].Value + "\"cid:" + image.C() + "\"";
      });
    }
  }
}
