namespace nsoftware.IPWorks {
  using System;
  using System.ComponentModel;
  using System.Drawing.Design;
  using System.Web.UI;
  using global::Xmpp;

  [Serializable]
  public class IPWorksRssException : IPWorksException {
    public IPWorksRssException() : base() {}
    public IPWorksRssException(string msg) : base(msg) {}
    public IPWorksRssException(string msg, Exception e) : base(msg, e) {}
    protected IPWorksRssException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) {}
    /// <summary>
    /// Internal, so only this assembly can turn an EngineException into this type.
    /// </summary>
    internal IPWorksRssException(EngineException e) : base(e) {}
  }

  /// <summary>
  /// Reads, edits, writes and uploads RSS feeds (RssFeed engine). Licensing goes through
  /// RssExtraValues, product id 59.
  /// </summary>
  [DefaultEvent("OnError")]
  [LicenseProvider(typeof(RssExtraValues))]
  public class Rss : System.Web.UI.Control, IOpmlHttpEvents {
    private static object GetHttpContextBase() { return System.Web.HttpContext.Current; }
    /// <summary>
    /// Any exception getting the context yields null, which the constructor treats as no web
    /// context.
    /// </summary>
    private static object GetHttpContext() {
      try {
        return httpCtx ?? GetHttpContextBase();
      } catch {
        return null;
      }
    }
    /// <summary>
    /// LockContext and UnlockContext must receive this same object. It is static, so all instances
    /// share it.
    /// </summary>
    private static readonly object licenseManagerLock = new object();
    private static object httpCtx = null;

    private RssFeed obj;
    private object syncObj;
    private string rtk;
    /// <summary>
    /// Set only by the last constructor branch and released in Dispose.
    /// </summary>
    private System.ComponentModel.License lob;
    /// <summary>
    /// Once true, methods skip LicenseHelper.L. It stays false after the web-context branch and the
    /// plain Validate branch.
    /// </summary>
    bool rtk_pass = false;

    public Rss() : this(null, null) {}
    public Rss(string rtk) : this(null, rtk) {}
    public Rss(IContainer container) : this(container, null) {}

    /// <summary>
    /// If RssFeed's constructor throws, obj stays null and later members throw
    /// NullReferenceException. If W throws, the timeout stays at the engine default.
    /// </summary>
    public Rss(IContainer container, string rtk) {
      if (container != null) container.Add(this);
      try {
        syncObj = new Object();
        obj = new RssFeed(this, syncObj);
        obj.W(60);
      } catch (EngineException) {}

      // Checked in order: R(), then an explicit key, then a web runtime context, then plain
      // LicenseManager validation.
      if (IEngineAccess.R()) {
        rtk_pass = true;
      } else if (rtk != null) {
        this.rtk = rtk;
        // rtk is kept so RuntimeLicense returns this key instead of asking the helper.
        LicenseHelper.L(59, typeof(Rss), rtk);
        rtk_pass = true;
      } else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
        // Serializes the context swap with other code in the process that locks on the same type
        // object.
        lock (typeof(LicenseManager)) {
          LicenseContext saved = LicenseManager.CurrentContext;
          try {
            LicenseManager.CurrentContext = new RuntimeLicenseContext();
            LicenseManager.LockContext(licenseManagerLock);
            LicenseManager.Validate(typeof(Rss), this);
          } catch (Exception) {
          } finally {
            // Unlock must come first: LicenseManager rejects setting CurrentContext while the
            // context is locked.
            LicenseManager.UnlockContext(licenseManagerLock);
            LicenseManager.CurrentContext = saved;
          }
        }
      } else {
        // Validate throws LicenseException when no license is granted, and nothing here catches
        // it, so construction fails.
        lob = LicenseManager.Validate(typeof(Rss), this);
      }
    }

    /// <summary>
    /// lob goes first, then the engine. base.Dispose runs even if either throws. obj is not
    /// cleared, so a second Dispose calls obj.Dispose again.
    /// </summary>
    public override void Dispose() {
      try {
        if (lob != null) { lob.Dispose(); lob = null; }
        if (obj != null) obj.Dispose();
      } finally {
        base.Dispose();
      }
    }

    [DefaultValue("")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public string RuntimeLicense {
      // A non-empty rtk wins. Otherwise the helper result is cached in rtk. A helper exception
      // leaves rtk unchanged, and null is reported as "".
      get {
        if (rtk != null && rtk.Length > 0) return rtk;
        try {
          int hresult = 0;
          rtk = LicenseHelper.b(59, typeof(Rss), ref hresult);
        } catch (Exception) {}
        return rtk ?? String.Empty;
      }
      // Null or "" is ignored. "-" clears rtk, so the next read asks the helper again.
      set {
        if (value != null && value.Length > 0) rtk = value;
        if (value == "-") rtk = null;
      }
    }

    /// <summary>
    /// Draws a placeholder only when there is no HttpContext. During a request nothing is written.
    /// </summary>
    protected override void Render(HtmlTextWriter output) {
      if (System.Web.HttpContext.Current == null) output.Write("<div><b>" + this + "</b> - " + ID + "</div>");
    }

    [DefaultValue("IP*Works! V9 - www.vendor.example")]
    [ParenthesizePropertyName(true)]
    [Editor(typeof(AboutRssTypeEditor), typeof(UITypeEditor))]
    public string About {
      get { return "IP*Works! V9 [Build 6083]"; }
      // The setter ignores its value, so the designer can assign the default without effect.
      set { ; }
    }

    #region Events

    public delegate void OnConnectedHandler(object sender, RssConnectedEventArgs e);
    public event OnConnectedHandler OnConnected;
    public delegate void OnConnectionStatusHandler(object sender, RssConnectionStatusEventArgs e);
    public event OnConnectionStatusHandler OnConnectionStatus;
    public delegate void OnDisconnectedHandler(object sender, RssDisconnectedEventArgs e);
    public event OnDisconnectedHandler OnDisconnected;
    public delegate void OnEndTransferHandler(object sender, RssEndTransferEventArgs e);
    public event OnEndTransferHandler OnEndTransfer;
    public delegate void OnErrorHandler(object sender, RssErrorEventArgs e);
    public event OnErrorHandler OnError;
    public delegate void OnHeaderHandler(object sender, RssHeaderEventArgs e);
    public event OnHeaderHandler OnHeader;
    public delegate void OnOPMLHeaderHandler(object sender, RssOPMLHeaderEventArgs e);
    public event OnOPMLHeaderHandler OnOPMLHeader;
    public delegate void OnOPMLOutlineHandler(object sender, RssOPMLOutlineEventArgs e);
    public event OnOPMLOutlineHandler OnOPMLOutline;
    public delegate void OnRedirectHandler(object sender, RssRedirectEventArgs e);
    public event OnRedirectHandler OnRedirect;
    public delegate void OnSetCookieHandler(object sender, RssSetCookieEventArgs e);
    public event OnSetCookieHandler OnSetCookie;
    public delegate void OnStartTransferHandler(object sender, RssStartTransferEventArgs e);
    public event OnStartTransferHandler OnStartTransfer;
    public delegate void OnStatusHandler(object sender, RssStatusEventArgs e);
    public event OnStatusHandler OnStatus;
    public delegate void OnTransferHandler(object sender, RssTransferEventArgs e);
    public event OnTransferHandler OnTransfer;

    // An exception from a handler is reported through OnError (unless it came from OnError) and
    // recorded on the engine.
    private void Failed(Exception exc, bool error) {
      EngineException exs = new EngineException(exc, -1, "External application error: " + exc.Message);
      if (!error && OnError != null) {
        RssErrorEventArgs e = new RssErrorEventArgs();
        e._ErrorCode = exs.e();
        e._Description = exs.f();
        OnError(this, e);
      }
      obj.d(exs);
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireConnected(int statusCode, string description) {
      // With no handler, no args are built and GetCharset is not called. The same holds for every
      // Fire method below.
      if (OnConnected == null) return;
      RssConnectedEventArgs e = new RssConnectedEventArgs();
      e.Charset = obj.GetCharset(); e._StatusCode = statusCode; e._Description = description;
      try { OnConnected(this, e); } catch (Exception x) { Failed(x, false); }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireConnectionStatus(string connectionEvent, int statusCode, string description) {
      if (OnConnectionStatus == null) return;
      RssConnectionStatusEventArgs e = new RssConnectionStatusEventArgs();
      e.Charset = obj.GetCharset(); e._ConnectionEvent = connectionEvent; e._StatusCode = statusCode; e._Description = description;
      try { OnConnectionStatus(this, e); } catch (Exception x) { Failed(x, false); }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireDisconnected(int statusCode, string description) {
      if (OnDisconnected == null) return;
      RssDisconnectedEventArgs e = new RssDisconnectedEventArgs();
      e.Charset = obj.GetCharset(); e._StatusCode = statusCode; e._Description = description;
      try { OnDisconnected(this, e); } catch (Exception x) { Failed(x, false); }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireEndTransfer(int direction) {
      if (OnEndTransfer == null) return;
      RssEndTransferEventArgs e = new RssEndTransferEventArgs();
      e.Charset = obj.GetCharset(); e._Direction = direction;
      try { OnEndTransfer(this, e); } catch (Exception x) { Failed(x, false); }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description) {
      if (OnError == null) return;
      RssErrorEventArgs e = new RssErrorEventArgs();
      e.Charset = obj.GetCharset(); e._ErrorCode = errorCode; e._Description = description;
      try { OnError(this, e); } catch (Exception x) { Failed(x, true); }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireHeader(string field, string value) {
      if (OnHeader == null) return;
      RssHeaderEventArgs e = new RssHeaderEventArgs();
      e.Charset = obj.GetCharset(); e._Field = field; e._Value = value;
      try { OnHeader(this, e); } catch (Exception x) { Failed(x, false); }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireOPMLHeader(string field, string value) {
      if (OnOPMLHeader == null) return;
      RssOPMLHeaderEventArgs e = new RssOPMLHeaderEventArgs();
      e.Charset = obj.GetCharset(); e._Field = field; e._Value = value;
      try { OnOPMLHeader(this, e); } catch (Exception x) { Failed(x, false); }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireOPMLOutline(int level, string text, string typeName, string title, string URL, string XMLURL, string HTMLURL, string created, string description, string otherAttrs) {
      if (OnOPMLOutline == null) return;
      RssOPMLOutlineEventArgs e = new RssOPMLOutlineEventArgs();
      e.Charset = obj.GetCharset(); e._Level = level; e._Text = text; e._TypeName = typeName; e._Title = title; e._URL = URL;
      e._XMLURL = XMLURL; e._HTMLURL = HTMLURL; e._Created = created; e._Description = description; e._OtherAttrs = otherAttrs;
      try { OnOPMLOutline(this, e); } catch (Exception x) { Failed(x, false); }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireRedirect(string location, bool[] accept) {
      if (OnRedirect == null) return;
      RssRedirectEventArgs e = new RssRedirectEventArgs();
      e.Charset = obj.GetCharset(); e._Location = location; e._Accept = accept[0];
      try { OnRedirect(this, e); } catch (Exception x) { Failed(x, false); }
      accept[0] = e._Accept;
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure) {
      if (OnSetCookie == null) return;
      RssSetCookieEventArgs e = new RssSetCookieEventArgs();
      e.Charset = obj.GetCharset(); e._Name = name; e._Value = value; e._Expires = expires; e._Domain = domain; e._Path = path; e._Secure = secure;
      try { OnSetCookie(this, e); } catch (Exception x) { Failed(x, false); }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireStartTransfer(int direction) {
      if (OnStartTransfer == null) return;
      RssStartTransferEventArgs e = new RssStartTransferEventArgs();
      e.Charset = obj.GetCharset(); e._Direction = direction;
      try { OnStartTransfer(this, e); } catch (Exception x) { Failed(x, false); }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireStatus(string HTTPVersion, int statusCode, string description) {
      if (OnStatus == null) return;
      RssStatusEventArgs e = new RssStatusEventArgs();
      e.Charset = obj.GetCharset(); e._HTTPVersion = HTTPVersion; e._StatusCode = statusCode; e._Description = description;
      try { OnStatus(this, e); } catch (Exception x) { Failed(x, false); }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) {
      if (OnTransfer == null) return;
      RssTransferEventArgs e = new RssTransferEventArgs();
      e.Charset = obj.GetCharset(); e._Direction = direction; e._BytesTransferred = bytesTransferred; e._PercentDone = percentDone; e._TextB = text;
      try { OnTransfer(this, e); } catch (Exception x) { Failed(x, false); }
    }

    #endregion Events

    #region Properties

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public object SyncRoot {
      get { return obj.GetSyncRoot(); }
      set { obj.SetSyncRoot(value); }
    }

    // The channel accessors cannot fail; several RssChannel members hide FeedNode ones under other
    // names (HasContent is the copyright, GetLast/FindChild the generator, GetAttribute the image URL).
    [Browsable(false)] public string ChannelCategory { get { return obj.GetChannel().GetCategory(); } set { obj.GetChannel().SetCategory(value); } }
    [Browsable(false)] public string ChannelCategoryDomain { get { return obj.GetChannel().GetCategoryDomain(); } set { obj.GetChannel().SetCategoryDomain(value); } }
    [Browsable(false)] public string ChannelCopyright { get { return obj.GetChannel().HasContent(); } set { obj.GetChannel().SetCopyright(value); } }
    [Browsable(false)] public string ChannelDescription { get { return obj.GetChannel().GetDescription(); } set { obj.GetChannel().SetDescription(value); } }
    [Browsable(false)] public string ChannelDocs { get { return obj.GetChannel().GetDocs(); } set { obj.GetChannel().SetDocs(value); } }
    [Browsable(false)] public string ChannelGenerator { get { return obj.GetChannel().GetLast(); } set { obj.GetChannel().FindChild(value); } }
    [Browsable(false)] public string ChannelImageDescription { get { return obj.GetChannel().GetImageDescription(); } set { obj.GetChannel().SetImageDescription(value); } }
    [Browsable(false)] public string ChannelImageHeight { get { return obj.GetChannel().GetImageHeight(); } set { obj.GetChannel().SetImageHeight(value); } }
    [Browsable(false)] public string ChannelImageLink { get { return obj.GetChannel().GetImageLink(); } set { obj.GetChannel().SetImageLink(value); } }
    [Browsable(false)] public string ChannelImageTitle { get { return obj.GetChannel().GetImageTitle(); } set { obj.GetChannel().SetImageTitle(value); } }
    [Browsable(false)] public string ChannelImageUrl { get { return obj.GetChannel().GetImageUrl(); } set { obj.GetChannel().GetAttribute(value); } }
    [Browsable(false)] public string ChannelImageWidth { get { return obj.GetChannel().GetImageWidth(); } set { obj.GetChannel().SetImageWidth(value); } }
    [Browsable(false)] public string ChannelLanguage { get { return obj.GetChannel().GetLanguage(); } set { obj.GetChannel().SetLanguage(value); } }
    [Browsable(false)] public string ChannelLastBuildDate { get { return obj.GetChannel().GetLastBuildDate(); } set { obj.GetChannel().SetLastBuildDate(value); } }
    [Browsable(false)] public string ChannelLink { get { return obj.GetChannel().GetLink(); } set { obj.GetChannel().SetLink(value); } }
    [Browsable(false)] public string ChannelManagingEditor { get { return obj.GetChannel().GetManagingEditor(); } set { obj.GetChannel().SetManagingEditor(value); } }
    [Browsable(false)] public string ChannelPubDate { get { return obj.GetChannel().GetPubDate(); } set { obj.GetChannel().SetPubDate(value); } }
    [Browsable(false)] public string ChannelSkipDays { get { return obj.GetChannel().GetSkipDays(); } set { obj.GetChannel().SetSkipDays(value); } }
    [Browsable(false)] public string ChannelSkipHours { get { return obj.GetChannel().GetSkipHours(); } set { obj.GetChannel().SetSkipHours(value); } }
    [Browsable(false)] public string ChannelTextInputDescription { get { return obj.GetChannel().GetTextInputDescription(); } }
    [Browsable(false)] public string ChannelTextInputLink { get { return obj.GetChannel().GetTextInputLink(); } }
    [Browsable(false)] public string ChannelTextInputName { get { return obj.GetChannel().GetTextInputName(); } }
    [Browsable(false)] public string ChannelTextInputTitle { get { return obj.GetChannel().GetTextInputTitle(); } }
    [Browsable(false)] public string ChannelTitle { get { return obj.GetChannel().GetTitle(); } set { obj.GetChannel().SetTitle(value); } }
    [Browsable(false)] public string ChannelTtl { get { return obj.GetChannel().GetTtl(); } set { obj.GetChannel().SetTtl(value); } }
    [Browsable(false)] public string ChannelWebMaster { get { return obj.GetChannel().GetWebMaster(); } set { obj.GetChannel().SetWebMaster(value); } }

    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public Firewall Firewall {
      // Each read returns a new wrapper, or null when the engine holds none. Assigning null passes
      // null to the engine.
      get { FirewallSettings val = obj.GetFirewall(); return val != null ? new Firewall(val) : null; }
      set { obj.SetFirewall(value != null ? value.Unwrap() : null); }
    }

    /// <summary>The items of the feed; changes to the list change the feed.</summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public RSSItemList Items { get { return new RSSItemList(obj.GetItems(), false); } }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public XMLNamespaceList Namespaces { get { return new XMLNamespaceList(obj.GetRootAttributes(), true); } }

    /// <summary>Headers added to each request.</summary>
    [DefaultValue("")]
    public string OtherHeaders {
      get { return obj.GetOtherHeaders(); }
      set { obj.SetOtherHeaders(value); }
    }

    /// <summary>The feed as XML: rebuilt from the properties when changed; setting it parses it.</summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string RSSData {
      get { return obj.GetDocument(); }
      set {
        try { obj.SetRawData(value); } catch (EngineException e) { throw new IPWorksRssException(e); }
      }
    }

    [DefaultValue(RssRSSVersions.rssVersion200)]
    public RssRSSVersions RSSVersion {
      // The int is cast without range checking, so an engine value outside the enum still comes
      // back.
      get { return (RssRSSVersions) obj.GetRssVersion(); }
      set {
        try { obj.SetRssVersion((int) value); } catch (EngineException e) { throw new IPWorksRssException(e); }
      }
    }

    [DefaultValue(60)]
    public int Timeout {
      get { return obj.q(); }
      // Not wrapped in try, so an EngineException from W surfaces as is.
      set { obj.W(value); }
    }

    #endregion Properties

    #region Methods

    /// <summary>Adds an item at the top of the feed.</summary>
    public void AddItem(string title, string description, string link) {
      // rtk may be null here. rtk_pass is set only after L returns, so if L throws, the next call
      // checks again. Every method below uses the same gate.
      if (!rtk_pass) { LicenseHelper.L(59, typeof(Rss), rtk); rtk_pass = true; }
      // Only EngineException is rewrapped as IPWorksRssException. Other exceptions pass through.
      try { obj.AddItem(title, description, link); } catch (EngineException e) { throw new IPWorksRssException(e); }
    }

    /// <summary>Declares a namespace on the rss element of the written feed.</summary>
    public void AddNamespace(string prefix, string namespaceURI) {
      if (!rtk_pass) { LicenseHelper.L(59, typeof(Rss), rtk); rtk_pass = true; }
      // Unlike the other methods, engine exceptions here are not rewrapped.
      obj.AddRootAttribute(prefix, namespaceURI);
    }

    public string Config(string configurationString) {
      if (!rtk_pass) { LicenseHelper.L(59, typeof(Rss), rtk); rtk_pass = true; }
      // Exact, case-sensitive match. "NodeID" is answered locally and never reaches the engine.
      if (configurationString == "NodeID") return NodeIdProvider.GetNodeId();
      try { return obj.Config(configurationString); } catch (EngineException e) { throw new IPWorksRssException(e); }
    }

    public void DoEvents() {
      if (!rtk_pass) { LicenseHelper.L(59, typeof(Rss), rtk); rtk_pass = true; }
      try { obj.DoEvents(); } catch (EngineException e) { throw new IPWorksRssException(e); }
    }

    /// <summary>Fetches the feed at url and parses it into the channel and items.</summary>
    public void GetFeed(string URL) {
      if (!rtk_pass) { LicenseHelper.L(59, typeof(Rss), rtk); rtk_pass = true; }
      try { obj.LoadAtom(URL); } catch (EngineException e) { throw new IPWorksRssException(e); }
    }

    /// <summary>A value by path, e.g. "title", "item[2]/guid@isPermaLink" or "image/url".</summary>
    public string GetProperty(string propertyName) {
      if (!rtk_pass) { LicenseHelper.L(59, typeof(Rss), rtk); rtk_pass = true; }
      try { return obj.GetProperty(propertyName); } catch (EngineException e) { throw new IPWorksRssException(e); }
    }

    /// <summary>Uploads the feed to url with PUT.</summary>
    public void Put(string URL) {
      if (!rtk_pass) { LicenseHelper.L(59, typeof(Rss), rtk); rtk_pass = true; }
      try { obj.ReplaceDocument(URL); } catch (EngineException e) { throw new IPWorksRssException(e); }
    }

    /// <summary>Fetches the OPML document at url; OnOPMLHeader and OnOPMLOutline report it.</summary>
    public void ReadOPML(string URL) {
      if (!rtk_pass) { LicenseHelper.L(59, typeof(Rss), rtk); rtk_pass = true; }
      try { obj.ReadOpml(URL); } catch (EngineException e) { throw new IPWorksRssException(e); }
    }

    public void ReadFile(string fileName) {
      if (!rtk_pass) { LicenseHelper.L(59, typeof(Rss), rtk); rtk_pass = true; }
      try { obj.LoadFile(fileName); } catch (EngineException e) { throw new IPWorksRssException(e); }
    }

    public void Reset() {
      if (!rtk_pass) { LicenseHelper.L(59, typeof(Rss), rtk); rtk_pass = true; }
      try { obj.Reset(); } catch (EngineException e) { throw new IPWorksRssException(e); }
    }

    public void SetProperty(string propertyName, string propertyValue) {
      if (!rtk_pass) { LicenseHelper.L(59, typeof(Rss), rtk); rtk_pass = true; }
      try { obj.SetProperty(propertyName, propertyValue); } catch (EngineException e) { throw new IPWorksRssException(e); }
    }

    public void WriteFile(string fileName) {
      if (!rtk_pass) { LicenseHelper.L(59, typeof(Rss), rtk); rtk_pass = true; }
      try { obj.SaveFile(fileName); } catch (EngineException e) { throw new IPWorksRssException(e); }
    }

    #endregion Methods
  }
}
