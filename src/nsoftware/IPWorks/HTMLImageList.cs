namespace nsoftware.IPWorks {
  using System;
  using System.Collections;
  using global::Xmpp;

  /// <summary>The images embedded in an HTML message.</summary>
  public sealed class HTMLImageList : RecordList<HTMLImage> {
    internal HTMLImageList(IList list, bool readOnly) : base(list, readOnly) {}
    internal override HTMLImage Wrap(object o) { return new HTMLImage((MimePart) o); }
    internal override object Unwrap(HTMLImage o) { return o.obj; }
  }

  /// <summary>An image file sent as a related part, linked from the HTML as cid:Id.</summary>
  public class HTMLImage : ICloneable {
    internal MimePart obj;
    internal HTMLImage(MimePart obj) { this.obj = obj; }
    public string File { get { return obj.GetFile(); } }
    public string Id { get { return obj.C(); } }
    public string ImageType { get { return obj.GetContentType(); } }
    public object Clone() {
      MimePart p = new MimePart(obj.GetFile());
      p.SetContentType(obj.GetContentType());
      p.SetDisposition("inline");
      p.C(obj.C());
      return new HTMLImage(p);
    }
  }
}
