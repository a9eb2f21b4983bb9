/*
 * Keeps an RSS feed in memory as a channel node, a list of item nodes and root namespace bindings,
 * next to the raw bytes of the last document loaded or built. Most loading paths store bytes and
 * then call ParseDocument, which resets all state and rebuilds the nodes by walking an XML DOM.
 * Edits through properties, items and settings raise a dirty flag or the nodes' Modified flags,
 * and GetDocument rebuilds the XML text lazily from the nodes only when one of those is set.
 * Output goes through GetDocument to a file or an HTTP PUT, and HTTP and OPML callbacks reach the
 * owner only when it implements IOpmlHttpEvents.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Collections;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using nsoftware.IPWorks;
using System.Text;


namespace Xmpp{
internal sealed class RssFeed : WebDavBase,IRecordSink,IXmlContentEvents {
  // the versions supported by this code
  private static string[] SupportedVersions = {"", "0.91", "0.92", "2.0"};
  // help arrays
  private RssChannel channel = new RssChannel();
  private ObjectList rootAttributes = new ObjectList();
  private ObjectList items = new ObjectList();
  // data members
  private int maxItems = -1;           // the maximum number of <item>s the parser will allow
  private int rssVersion = 0;
  private string xmlProlog = "";
  private byte[] data = IEngineAccess.X;
  /// <summary>
  /// Set by feed-level edits and cleared only by BuildDocument and ParseDocument; NeedsRebuild also
  /// checks the channel's and items' own Modified flags.
  /// </summary>
  private bool dirty = false;
  // utility objects
  private XmlDoc document = null;
  private ConfigTable configTable = null;
  private bool checkContentType = true;

  private IOpmlHttpEvents events = null;
  /// <summary>
  /// Passed to each modified item as its indent setting when the document is rebuilt.
  /// </summary>
  public int ValueFormat = 0;

  /// <summary>
  /// The XML document and config table must exist before Reset runs, because Reset resets both; an
  /// EngineException from Reset is ignored.
  /// </summary>
  public RssFeed(object owner,object context) : base(owner,context) {
    if (owner is IOpmlHttpEvents) {
      events = (IOpmlHttpEvents)owner;
    }

    SetMaxBodyLength(0L);
    document = new XmlDoc(this,context);
    CharsetInfo.SetCharset("UTF-8");
    this.configTable = new ConfigTable(this,context);

    try {
      Reset();
    } catch(EngineException) {
    }

  }
  /// <summary>
  /// Disposes the owned XML document and config table before the base class.
  /// </summary>
  public override void Dispose(bool disposing) {
    if(document != null) document.Dispose();
    if(this.configTable != null) this.configTable.Dispose();
    base.Dispose(disposing);
  }
  /// <summary>
  /// Parses at once, replacing the channel, items and root attributes.
  /// </summary>
  public void SetRawData(string value) {
    data = BufferUtil.ToBytes(value);
    this.ParseDocument();
  }
  /// <summary>
  /// An EngineException thrown while building is not rethrown; data is overwritten from the
  /// exception instead, and that is what gets returned.
  /// </summary>
  public string GetDocument() {
    if(NeedsRebuild()) {
      try {
        BuildDocument();
      }
      catch(EngineException ex) {
        data = BufferUtil.ToBytes(ex.f());
      }
    }
    return CharsetInfo.w(data);
  }
  /// <summary>
  /// True when the feed is dirty, the channel is modified, or any item is modified.
  /// </summary>
  private bool NeedsRebuild() {
    if(dirty || channel.Modified) {
      return true;
    }
    for(int i = 0;i < items.Size();i++) {
      if(GetItemAt(i).Modified) return true;
    }
    return false;
  }
  public void SetRssVersion(int version) {
    if(version < 0 || version > 3) {
      throw new EngineException(230,"Invalid RSS version.");
    }
    rssVersion = version;
    dirty = true;
  }
  public int GetRssVersion() {
    return rssVersion;
  }
  public NamespaceBinding GetRootAttribute(int index) {
    EnsureRootAttribute(index);
    return (NamespaceBinding)rootAttributes.GetItem(index);
  }
  /// <summary>
  /// Fills a null slot with an empty binding, so a valid index never yields null; an index outside
  /// the list throws 232.
  /// </summary>
  internal void EnsureRootAttribute(int index) {
    if(index < 0 || index >= rootAttributes.Size()) {
      throw new EngineException(232,"Invalid array index.");
    }
    if(rootAttributes.GetItem(index) == null) {
      rootAttributes.SetItem(new NamespaceBinding(),index);
    }
  }
  public ObjectList GetRootAttributes() {
    return rootAttributes;
  }
  public RssChannel GetChannel() {
    return this.channel;
  }
  /// <summary>
  /// Does not set dirty; only the new channel's own Modified flag can trigger a rebuild.
  /// </summary>
  public void SetChannel(RssChannel value) {
    this.channel = value;
  }
  public ObjectList GetItems() {
    return items;
  }
  public int GetItemCount() {
    return items.Size();
  }
  private void CheckItemIndex(int index) {
    if(index < 0 || index >= items.Size()) {
      throw new EngineException(232,"Invalid array index.");
    }
  }
  private RssItem GetItemAt(int index) {
    CheckItemIndex(index);
    return (RssItem)items.ItemAt(index);
  }
  /// <summary>
  /// Only 0 and 1 are accepted; any other value throws 202.
  /// </summary>
  public void SetValueFormat(int format) {
		  if (format == 0 || format == 1)
     ValueFormat = format;
   else
     throw new EngineException(202, "Invalid value for ValueFormat.");
	}
  public int GetValueFormat() {
    return ValueFormat;
  }
  static Hashtable ChannelRules;
  static int[] VersionCodes;

  static Hashtable ExtraRules;
  static Hashtable SpareRules;
  static Hashtable ItemRules;
  /// <summary>
  /// Fills the rule tables keyed by element name, with slash paths for elements nested in image and
  /// textInput; ExtraRules and SpareRules are left empty here.
  /// </summary>
  static RssFeed() {
    VersionCodes = new int[]{0,1,2,4};
    ChannelRules = new Hashtable();
    ExtraRules = new Hashtable();
    SpareRules = new Hashtable();
    ItemRules = new Hashtable();
    SyncHelper.Put(ChannelRules,"title",new ElementRule(1,1));
    SyncHelper.Put(ChannelRules,"link",new ElementRule(1,1));
    SyncHelper.Put(ChannelRules,"description",new ElementRule(1,1));
    SyncHelper.Put(ChannelRules,"language",new ElementRule(1,1));
    SyncHelper.Put(ChannelRules,"copyright",new ElementRule(1,0));
    SyncHelper.Put(ChannelRules,"managingEditor",new ElementRule(1,0));
    SyncHelper.Put(ChannelRules,"webMaster",new ElementRule(1,0));
    SyncHelper.Put(ChannelRules,"pubDate",new ElementRule(1,0));
    SyncHelper.Put(ChannelRules,"lastBuildDate",new ElementRule(1,0));
    SyncHelper.Put(ChannelRules,"docs",new ElementRule(1,0));
    SyncHelper.Put(ChannelRules,"ttl",new ElementRule(4,0));
    SyncHelper.Put(ChannelRules,"generator",new ElementRule(4,0));
    SyncHelper.Put(ChannelRules,"rating",new ElementRule(1,0));
    SyncHelper.Put(ChannelRules,"skipHours",new ElementRule(1,0));
    SyncHelper.Put(ChannelRules,"skipDays",new ElementRule(1,0));
    SyncHelper.Put(ChannelRules,"category",new ElementRule(4,0));
    SyncHelper.Put(ChannelRules,"cloud",new ElementRule(2,0));
    SyncHelper.Put(ChannelRules,"image/description",new ElementRule(1,1));
    SyncHelper.Put(ChannelRules,"image/url",new ElementRule(1,1));
    SyncHelper.Put(ChannelRules,"image/title",new ElementRule(1,1));
    SyncHelper.Put(ChannelRules,"image/link",new ElementRule(1,1));
    SyncHelper.Put(ChannelRules,"image/width",new ElementRule(1,0));
    SyncHelper.Put(ChannelRules,"image/height",new ElementRule(1,0));
    SyncHelper.Put(ChannelRules,"textInput/title",new ElementRule(1,1));
    SyncHelper.Put(ChannelRules,"textInput/description",new ElementRule(1,1));
    SyncHelper.Put(ChannelRules,"textInput/name",new ElementRule(1,1));
    SyncHelper.Put(ChannelRules,"textInput/link",new ElementRule(1,1));
    SyncHelper.Put(ItemRules,"title",new ElementRule(1,1));
    SyncHelper.Put(ItemRules,"description",new ElementRule(1,1));
    SyncHelper.Put(ItemRules,"link",new ElementRule(1,0));
    SyncHelper.Put(ItemRules,"author",new ElementRule(4,0));
    SyncHelper.Put(ItemRules,"comments",new ElementRule(4,0));
    SyncHelper.Put(ItemRules,"pubDate",new ElementRule(4,0));
    SyncHelper.Put(ItemRules,"source",new ElementRule(2,0));
    SyncHelper.Put(ItemRules,"category",new ElementRule(2,0));
    SyncHelper.Put(ItemRules,"guid",new ElementRule(4,0));
    SyncHelper.Put(ItemRules,"enclosure",new ElementRule(2,0));
  }
  /// <summary>
  /// A query returns the current value as text, while a set stores it and returns ""; names not
  /// handled here go to the base class.
  /// </summary>
  protected internal override string GetConfigValue(ClientOptions option) {
    if(option.Is("ValueFormat")) {
      if(option.IsQuery()) return "" + GetValueFormat();
      SetValueFormat(option.GetIntValue());
    }
    else if(option.Is("GetPropertyCount")) {
      return CountProperty(option.GetIndexText());
    }
    else if(option.Is("MaxItems")) {
      if(option.IsQuery()) return "" + maxItems;
      // Affects only documents parsed afterwards.
      maxItems = option.GetIntValue();
    }
    else if(option.Is("XMLProlog")) {
      if(option.IsQuery()) return xmlProlog;
      xmlProlog = option.GetValue();
      dirty = true;
    }
    else if(option.Is("ItemAdditionalData") && !option.IsQuery()) {
      // A set with an out-of-range index is ignored, and a query of this option falls through to
      // the base class.
      int index = option.GetIndex();
      if(index >= 0 && index < items.Size()) {
        ((RssItem)items.GetItem(index)).SetTrailer(option.GetValue());
      }
    }
    else if(option.Is("CheckContentType")) {
      if(option.IsQuery()) return "" + checkContentType;
      checkContentType = option.GetBoolValue();
    }
    else return base.GetConfigValue(option);

    return "";
  }
  /// <summary>
  /// For "item[2]/category" this takes the second item and asks it about "category".
  /// </summary>
  private string CountProperty(string path) {
    string[] parts = SplitPath(path);
    FeedNode node = GetNode(parts[0]);
    return node.CountMismatched(parts[1]);
  }
  /// <summary>
  /// Returns node, element and attribute: "title" gives channel, title and "";
  /// "item[1]/enclosure@url" gives item[1], enclosure and url; "channel/image/url" gives channel
  /// and "image/url".
  /// </summary>
  private string[] SplitPath(string path) {
    string[] parts = new string[3];
    int index = path.IndexOf("/");
    if(index <= 0) {
      parts[0] = "channel";
      index = 0;
    }
    else if(index > 0) {
      parts[0] = BufferUtil.Substring(path, 0, index);
      path = BufferUtil.Substring(path, index + 1);
    }
    index = path.IndexOf("@");
    if(index < 0) {
      parts[1] = path;
      parts[2] = "";
    }
    else {
      parts[1] = BufferUtil.Substring(path, 0, index);
      parts[2] = BufferUtil.Substring(path, index + 1);
    }

    return parts;
  }
  public string GetProperty(string name) {
    // Image and textInput names, case-insensitive, are prefixed with "channel/" because they are
    // stored under the channel: "image/url" resolves to the channel's child "image/url".
    if(name.ToLower().StartsWith("image") || name.ToLower().StartsWith("textinput")) {
      name = "channel/" + name;
    }
    string[] parts = SplitPath(name);
    FeedNode node = GetNode(parts[0]);
    FeedNode child = node.FindChild(parts[1]);
    if(child == null) {
      throw new EngineException(233,"Invalid property name (" + name + ").");
    }
    // With an attribute part the attribute is returned, and a missing attribute throws 233 rather
    // than returning null.
    if(parts[2].Length > 0) {
      string value = child.GetAttribute(parts[2]);
      if(value == null) {
        throw new EngineException(233,"Invalid attribute name (" + name + ").");
      }
      return value;
    }
    else return child.GetContent();
  }
  public void SetProperty(string name,string value) {
    if(name.ToLower().StartsWith("image") || name.ToLower().StartsWith("textinput")) {
      name = "channel/" + name;
    }
    string[] parts = SplitPath(name);
    FeedNode node = GetNode(parts[0]);
    FeedNode child = node.FindChild(parts[1]);
    if(child == null) {
      throw new EngineException(233,"Invalid property name (" + name + ").");
    }
    if(parts[2].Length > 0) {
      child.SetAttribute(parts[2],value);
    }
    else {
      child.SetContent(value);
    }

    // Set after every successful write, so the next GetDocument rebuilds.
    dirty = true;
  }
  /// <summary>
  /// Sends a GET to url and copies the response body into data without parsing it; LoadAtom and
  /// ReadOpml parse afterwards.
  /// </summary>
  public void LoadFromString(string url) {
    SendGet(url);
    data = BufferUtil.Copy(GetResponseBody());
  }
  /// <summary>
  /// PUTs the current document, rebuilt if needed, and then data holds the PUT response body while
  /// the channel and items stay as they were.
  /// </summary>
  public void ReplaceDocument(string url) {
    SetPostData(CharsetInfo.e(GetDocument()));
    base.SendPut(url);
    data = BufferUtil.Copy(GetResponseBody());
  }
  public void LoadAtom(string url) {
    LoadFromString(url);
    // Refuses a response whose content type equals application/atom+xml, ignoring case, unless
    // CheckContentType is off; otherwise the body is parsed as RSS.
    if(checkContentType && BufferUtil.EqualsIgnoreCase(GetResponseContentType(), "application/atom+xml")) {
      throw new EngineException(230,"Cannot parse Atom data.");
    }
    this.ParseDocument();
  }
  // Reads the OPML document at url in place of the feed: each element of head is reported as a
  // pair, each outline of body with its depth (0 directly in body) and its attributes.
  public void ReadOpml(string url) {
    LoadFromString(url);
    // Parsing resets the feed, so reading OPML discards any feed held before.
    this.ParseDocument();
    for(XmlElement part = document.RootElement == null ? null : document.RootElement.FirstChild();part != null;part = part.NextSibling()) {
      for(XmlElement child = part.FirstChild();child != null;child = child.NextSibling()) {
        if(BufferUtil.EqualsIgnoreCase(part.GetQualifiedName(),"head")) ReportPair(child.GetQualifiedName(),child.GetContent());
        else if(BufferUtil.EqualsIgnoreCase(part.GetQualifiedName(),"body")) ReadOutline(child,0);
      }
    }
  }
  /// <summary>
  /// Order matches ReportDetails' parameters after level; attribute names are matched
  /// case-sensitively.
  /// </summary>
  static string[] OutlineFields = {"text","type","title","url","xmlUrl","htmlUrl","created","description"};
  /// <summary>
  /// Reports the outline before its children, each child one level deeper; for text="A" foo="1" the
  /// text field is "A" and other is foo="1".
  /// </summary>
  private void ReadOutline(XmlElement outline,int level) {
    string[] v = {"","","","","","","",""};
    string other = "";
    for(int i = 0;i < outline.attributes.Size();i++) {
      NamedXmlAttribute a = (NamedXmlAttribute)outline.attributes.ItemAt(i);
      int k = Array.IndexOf(OutlineFields,a.GetName());
      if(k >= 0) v[k] = a.GetValue();
      else other += (other.Length > 0 ? " " : "") + a.GetName() + "=\"" + a.GetValue() + "\"";
    }
    ReportDetails(level,v[0],v[1],v[2],v[3],v[4],v[5],v[6],v[7],other);
    for(XmlElement child = outline.FirstChild();child != null;child = child.NextSibling()) ReadOutline(child,level + 1);
  }
  /// <summary>
  /// Inserts at position 0, so each new item goes before the existing ones.
  /// </summary>
  public void AddItem(string title,string description,string link) {
    InsertItem(0,title,description,link);
  }
  public void InsertItem(int index,string title,string description,string link) {
    // With items present the index must be below ItemCount, so an item goes before an existing
    // one; with no items only a negative index is rejected.
    if(index < 0 || (this.GetItemCount() > 0 && index >= this.GetItemCount())) {
      throw new EngineException(202,"Index must be between 0 and ItemCount.");
    }
    this.items.InsertAt(new RssItem(title,description,link),index);
    dirty = true;
  }
  public void AddRootAttribute(string prefix,string uri) {
    // The binding takes the URI first and then the prefix; an empty prefix is written as a default
    // xmlns.
    this.rootAttributes.Add(new NamespaceBinding(uri,prefix));
    dirty = true;
  }
  public void Reset() {
    this.channel.Reset();
    this.items.Clear();
    this.data = IEngineAccess.X;
    // Index 3 in SupportedVersions, which is "2.0".
    rssVersion = 3;

    // clear handled attributes
    this.rootAttributes.Clear();
    // initialize them again
    document.Reset();
    // ParseDocument and ReadOpml walk the DOM from RootElement.
    document.SetBuildDom(true);
    xmlProlog = "";
    dirty = false;
    this.SetValueFormat(0);

    this.configTable.Reset();
  }
  public string GetConfig(string name) {
    return this.configTable.Get(name);
  }
  public void SetConfig(string setting) {
    this.configTable.Set(setting);
  }

  public void LoadFile(string fileName) {
    ByteBuffer buffer = new ByteBuffer();

    MessageStream stream = null;
    try {
      stream = new ForwardingStream(new FileReadStream(fileName));

      // Reads in 16384-byte chunks until Read returns 0.
      byte[] chunk = new byte[1024 * 16];

      int count;
      while((count = stream.Read(chunk,0,chunk.Length)) > 0) {
        buffer.AppendRange(chunk,0,count);
      }
    }
    catch(System.IO.IOException) {
      // now throw exception
      throw new EngineException(305,"Can't read file \"" + fileName + "\".");
    }
    finally {
      // IMPORTANT: close the file now...
      if(stream != null) {
        try {
          stream.Close();
        }
        catch(IOException) {
          // oh well we tried to close the file...
        }
      }
    }

    // Parsing happens only after the file is closed, and only when reading succeeded.
    this.data = buffer.ToArray();
    this.ParseDocument();
  }

  public void SaveFile(string fileName) {
    MessageStream stream = null;

    try {
      stream = new DelegatingStream(new FileWriteStream(fileName));

      // Writes the document from GetDocument, which rebuilds it first if it is out of date.
      stream.Write(CharsetInfo.e(GetDocument()));
    }
    catch(IOException) {
      // now throw exception
      throw new EngineException(304,"Can't write to file \"" + fileName + "\".");
    }
    finally {
      // IMPORTANT: close the file now...
      if(stream != null) {
        try {
          stream.Close();
        }
        catch(IOException) {
          // oh well we tried to close the file...
        }
      }
    }
  }
  /// <summary>
  /// Accepts "channel" or "item[n]" with n counted from 1: "item[2]" reads "2" between '[' and ']'
  /// and gives index 1; "item" alone throws 232 and "items" throws 233.
  /// </summary>
  private FeedNode GetNode(string name) {
    if(BufferUtil.EqualsIgnoreCase(name,"channel")) {
      return channel;
    }
    else if(name.ToLower().StartsWith("item")) {
      int index = -1;
      if(name.Length > 4) {
        if(name[4] != '[') throw new EngineException(233,"Invalid property name (" + name + ").");
        else index = name.IndexOf("]",4);
      }
      if(index > -1) {
        index = Int32.Parse(BufferUtil.Substring(name, 5, index)) - 1;
      }
      else {
        throw new EngineException(232,"Invalid array index.");
      }
      return (FeedNode)items.GetItem(index);
    }
    else throw new EngineException(233,"Invalid property name (" + name + ").");
  }
  /// <summary>
  /// Writes, in order, the prolog or a default UTF-8 declaration, the rss element with its version
  /// and xmlns attributes, the channel's open tag, content, image and textInput, the items, and
  /// then the closing tags.
  /// </summary>
  private void BuildDocument() {
    // rssVersion 3 gives version="2.0", while 0 leaves "<rss " with no attribute.
    string version = (rssVersion != 0) ? "version=\"" + SupportedVersions[rssVersion] + "\"" : "";

    if(channel.GetLast().Equals("")) {
      channel.FindChild("IP*Works! Version 7.0 RSS Component");
    }
    StringBuilder builder = new StringBuilder();
    if(xmlProlog != null && xmlProlog.Length > 0) {
      builder.Append(xmlProlog);
      // A caller-supplied prolog always ends up followed by CRLF.
      if(!xmlProlog.EndsWith("\r\n")) {
        builder.Append("\r\n");
      }
    }
    else {
      builder.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n");
    }
    builder.Append("<rss " + version);
    for(int i = 0;i < rootAttributes.Size();i++) {
      NamespaceBinding binding = GetRootAttribute(i);
      builder.Append(" xmlns");
      if(binding.GetPrefix().Length > 0) {
        builder.Append(":");
        builder.Append(binding.GetPrefix());
      }
      builder.Append("=\"");
      builder.Append(binding.GetUri());
      builder.Append("\"");
    }
    builder.Append(">\r\n");
    channel.WriteOpenTag(builder);
    channel.WriteContent(builder);
    channel.WriteImage(builder);
    channel.WriteTextInput(builder);
    for(int i = 0;i < items.Size();i++) {
      // Modified items are serialized again with the current ValueFormat, while unmodified ones
      // reuse their stored XML as it is.
      if(GetItemAt(i).Modified) {
        ((FeedNode)items.GetItem(i)).SetIndent(GetValueFormat());
        ((FeedNode)items.GetItem(i)).WriteTo(builder);
      }
      else builder.Append(this.GetItemAt(i).GetXml());
    }
    channel.WriteCloseTag(builder);
    builder.Append("</rss>");

    data = BufferUtil.ToBytes(builder.ToString());
    dirty = false;
  }
  private void ParseDocument() {
    string text = CharsetInfo.w(this.data);

    // The encoding is used only when it comes before the first '>' after "<?xml"; for
    // encoding="ISO-8859-1" the charset is switched and the text decoded again.
    int declStart = text.IndexOf("<?xml");
    int encodingStart = text.IndexOf("encoding=\"");
    // Skips the 10 characters of encoding=" so the index points at the name.
    encodingStart = encodingStart > 0 ? encodingStart + 10 : encodingStart;
    if(declStart >= 0 && encodingStart > 0 && encodingStart < text.IndexOf(">",declStart)) {
      string encoding = BufferUtil.Substring(text, encodingStart, text.IndexOf("\"",encodingStart));
      CharsetInfo.SetCharset(encoding);

      // chop off the data portion with un-supported encoding (if necc)
      text = CharsetInfo.w(this.data);
    }

    // save a copy of the current data and restore it after the reset,
    // to preserve the original encoding
    byte[] saved = BufferUtil.Copy(this.data); // save a copy
    this.Reset();
    // Reset empties data, so the copy taken before it is put back; the charset set above is kept.
    this.data = saved;

    if(text != null && text.Length > 0) {
      if(text.StartsWith("ȹƇƑ")) {
        text = BufferUtil.Substring(text, "ȹƇƑ".Length);
      }
      document.R(text);
      // Stays 3 unless the version attribute equals one of the supported strings, such as "0.92",
      // which gives 2.
      this.rssVersion = 3;

      document.SetXPath("/");
      // store the headers.
      this.rootAttributes = document.GetNamespaces();

      string version = document.N("version");
      for(int i = 0;i < SupportedVersions.Length;i++) {
        if(SupportedVersions[i].Equals(version)) {
          this.rssVersion = i;
        }
      }
      this.ReadElements(null,document.RootElement);
    }
    dirty = false;
  }
  /// <summary>
  /// The channel element loads into the channel node, and the contents of image and textInput are
  /// added under the channel too; each item becomes an RssItem whose children attach to it even
  /// when MaxItems keeps it out of the list; any other element becomes a child of parent and is
  /// dropped at the top level, where parent is null.
  /// </summary>
  private void ReadElements(FeedNode parent,XmlElement element) {
    for(XmlElement child = element.FirstChild();child != null;child = child.NextSibling()) {
      string name = child.GetQualifiedName();
      FeedNode node = null;
      if(BufferUtil.EqualsIgnoreCase(name,"channel")) {
        channel.LoadFrom(document,child,false);
        ReadElements(channel,child);
      }
      else if(BufferUtil.EqualsIgnoreCase(name,"image")) {
        ReadElements(channel,child);
      }
      else if(BufferUtil.EqualsIgnoreCase(name,"textInput")) {
        ReadElements(channel,child);
      }
      else if(BufferUtil.EqualsIgnoreCase(name,"item")) {
        node = new RssItem(document,child,false);
        if(maxItems == -1 || items.Size() < maxItems) {
          items.Add(node);
        }
        ReadElements(node,child);
      }
      else {
        node = new FeedNode(document,child,true);
        if(parent != null) {
          parent.Add(node);
        }
      }
    }
  }
  /// <summary>
  /// Each HTTP callback below is passed to the owner's matching Fire method only when the owner
  /// implements IOpmlHttpEvents.
  /// </summary>
  public override void OnConnected(int code,string description) {
    if(events!=null) events.FireConnected(code,description);
  }
  /// <summary>
  /// The extra argument is not passed on.
  /// </summary>
  public override void OnConnectionStatus(string connectionEvent,int code,string description,string extra) {
    if(events!=null) {
      events.FireConnectionStatus(connectionEvent,code,description);
    }
  }
  public override void OnDisconnected(int code,string description) {
    if(events!=null) {
      events.FireDisconnected(code,description);
    }
  }
  public override void OnStartTransfer(int direction) {
    if(events!=null) {
      events.FireStartTransfer(direction);
    }
  }
  public override void OnTransfer(int direction,long bytesTransferred,byte[] text) {
    if(events!=null) {
      events.FireTransfer(direction,bytesTransferred,je[direction].M(bytesTransferred),text);
    }
  }
  public override void OnEndTransfer(int direction) {
    if(events!=null) {
      events.FireEndTransfer(direction);
    }
  }
  public override void FireError(int code,string description) {
    if(events!=null) {
      events.FireError(code,description);
    }
  }
  public override void OnHeader(string field,string value) {
    if(events!=null) {
      events.FireHeader(field,value);
    }
  }
  public override void OnRedirect(string location,bool[] accept) {
    if(events!=null) {
      events.FireRedirect(location,accept);
    }
  }
  public override void OnSetCookie(string name,string value,string expires,string domain,string path,bool secure) {

    if(events!=null) {
      events.FireSetCookie(name,value,expires,domain,path,secure);
    }
  }
  public override void OnStatus(string httpVersion,int statusCode,string description) {
    if(events!=null) {
      events.FireStatus(httpVersion,statusCode,description);
    }
  }
  /// <summary>
  /// Reports one element of the OPML head as its name and content.
  /// </summary>
  public void ReportPair(string field,string value) {
    if(events!=null) {
      events.FireOPMLHeader(field,value);
    }
  }
  public void ReportDetails(int level,string text,string typeName,string title,string url,string xmlUrl,string htmlUrl,string created,string description,string other) {
    if(events!=null) {
      events.FireOPMLOutline(level, text, typeName, title, url, xmlUrl, htmlUrl, created, description, other);
    }
  }
  public void FireCharacters(byte[] text) {
  }
  public void FireComment(string text) {
  }
  public void FireEndElement(string namespaceUri,string element,string qName,bool isEmpty) {
  }
  public void FireEndPrefixMapping(string prefix) {
  }
  public void FireEvalEntity(string entity,string [] value) {
  }
  public void FireIgnorableWhitespace(string text) {
  }
  public void FireMeta(string text) {
  }
  /// <summary>
  /// The only XML content callback that does anything: each processing instruction is added to the
  /// prolog with CRLF, which BuildDocument writes before the rss element.
  /// </summary>
  public void FirePI(string text) {
    xmlProlog = xmlProlog + text + "\r\n";
  }
  public void FireSpecialSection(string sectionId,string text) {
  }
  public void FireStartElement(string namespaceUri,string element,string qName,bool isEmpty) {
  }
  public void FireStartPrefixMapping(string prefix,string uri) {
  }
}
/// <summary>
/// Holds the kind and required values each entry of the static rule tables is built with.
/// </summary>
internal sealed class ElementRule {
  private int kind = 0;
  private int required = 0;
  internal ElementRule(int kind,int required) {
    this.kind = kind;
    this.required = required;
  }
}
}
