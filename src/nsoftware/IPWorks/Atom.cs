namespace nsoftware.IPWorks {
  using System;
  using System.ComponentModel;
  using System.Drawing.Design;
  using System.Runtime.InteropServices;
  using System.Web.UI;
  using global::Xmpp;

  [Serializable]
  public class IPWorksAtomException : IPWorksException {
    public IPWorksAtomException() : base() {}
    public IPWorksAtomException(string msg) : base(msg) {}
    public IPWorksAtomException(string msg, Exception e) : base(msg, e) {}
    protected IPWorksAtomException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) {}
    /// <summary>
    /// Wraps an engine error so callers see this component's exception type.
    /// </summary>
    internal IPWorksAtomException(EngineException e) : base(e) {}
  }

  public class AtomConnectedEventArgs : EventArgs {
    internal string Charset = null;
    public int StatusCode { get { return _StatusCode; } }
    internal int _StatusCode = 0;
    public string Description { get { return _Description; } }
    internal string _Description = null;
  }
  public class AtomConnectionStatusEventArgs : EventArgs {
    internal string Charset = null;
    public string ConnectionEvent { get { return _ConnectionEvent; } }
    internal string _ConnectionEvent = null;
    public int StatusCode { get { return _StatusCode; } }
    internal int _StatusCode = 0;
    public string Description { get { return _Description; } }
    internal string _Description = null;
  }
  public class AtomDisconnectedEventArgs : EventArgs {
    internal string Charset = null;
    public int StatusCode { get { return _StatusCode; } }
    internal int _StatusCode = 0;
    public string Description { get { return _Description; } }
    internal string _Description = null;
  }
  public class AtomEndTransferEventArgs : EventArgs {
    internal string Charset = null;
    public int Direction { get { return _Direction; } }
    internal int _Direction = 0;
  }
  public class AtomErrorEventArgs : EventArgs {
    internal string Charset = null;
    public int ErrorCode { get { return _ErrorCode; } }
    internal int _ErrorCode = 0;
    public string Description { get { return _Description; } }
    internal string _Description = null;
  }
  public class AtomHeaderEventArgs : EventArgs {
    internal string Charset = null;
    public string Field { get { return _Field; } }
    internal string _Field = null;
    public string Value { get { return _Value; } }
    internal string _Value = null;
  }
  public class AtomRedirectEventArgs : EventArgs {
    internal string Charset = null;
    public string Location { get { return _Location; } }
    internal string _Location = null;
    /// <summary>
    /// Only Accept can be set by the handler; FireRedirect copies it back to the engine.
    /// </summary>
    public bool Accept { get { return _Accept; } set { _Accept = value; } }
    internal bool _Accept = false;
  }
  public class AtomSetCookieEventArgs : EventArgs {
    internal string Charset = null;
    public string Name { get { return _Name; } }
    internal string _Name = null;
    public string Value { get { return _Value; } }
    internal string _Value = null;
    public string Expires { get { return _Expires; } }
    internal string _Expires = null;
    public string Domain { get { return _Domain; } }
    internal string _Domain = null;
    public string Path { get { return _Path; } }
    internal string _Path = null;
    public bool Secure { get { return _Secure; } }
    internal bool _Secure = false;
  }

  /// <summary>
  /// Reads and writes Atom feeds and publishes entries and resources (AtomFeedClient engine).
  /// Licensing goes through AtomExtraValues, product id 82: the files give Atom no id, so it takes
  /// the one after Odata (81), which shares its entry model.
  /// </summary>
  [DefaultEvent("OnError")]
  [LicenseProvider(typeof(AtomExtraValues))]
  public class Atom : System.Web.UI.Control, IHttpRequestEvents {
    /// <summary>
    /// Kept in its own method, so a failure to load System.Web is thrown at the call below and
    /// caught there.
    /// </summary>
    private static object GetHttpContextBase() { return System.Web.HttpContext.Current; }
    private static object GetHttpContext() {
      try {
        return httpCtx ?? GetHttpContextBase();
      } catch {
        return null;
      }
    }
    private static readonly object licenseManagerLock = new object();
    private static object httpCtx = null;

    private AtomFeedClient obj;
    private object syncObj;
    private string rtk;
    private System.ComponentModel.License lob;
    bool rtk_pass = false;

    public Atom() : this(null, null) {}
    public Atom(string rtk) : this(null, rtk) {}
    public Atom(IContainer container) : this(container, null) {}

    /// <summary>
    /// License order: the engine's own check; then an explicit key; then, under ASP.NET at runtime,
    /// validation in a runtime context with failures swallowed; otherwise LicenseManager.Validate,
    /// which throws when no license is granted.
    /// </summary>
    public Atom(IContainer container, string rtk) {
      if (container != null) container.Add(this);
      try {
        syncObj = new Object();
        obj = new AtomFeedClient(this, syncObj);
        // Matches the Timeout default of 60.
        obj.W(60);
      } catch (EngineException) {}

      if (IEngineAccess.R()) {
        rtk_pass = true;
      } else if (rtk != null) {
        this.rtk = rtk;
        LicenseHelper.L(82, typeof(Atom), rtk);
        rtk_pass = true;
      } else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
        // CurrentContext is process-wide. It is locked while swapped and restored in finally, so
        // other callers never see the temporary context.
        lock (typeof(LicenseManager)) {
          LicenseContext saved = LicenseManager.CurrentContext;
          try {
            LicenseManager.CurrentContext = new RuntimeLicenseContext();
            LicenseManager.LockContext(licenseManagerLock);
            LicenseManager.Validate(typeof(Atom), this);
          } catch (Exception) {
          } finally {
            LicenseManager.UnlockContext(licenseManagerLock);
            LicenseManager.CurrentContext = saved;
          }
        }
      } else {
        // Kept so Dispose can release the license.
        lob = LicenseManager.Validate(typeof(Atom), this);
      }
    }

    public override void Dispose() {
      try {
        if (lob != null) { lob.Dispose(); lob = null; }
        if (obj != null) obj.Dispose();
      } finally {
        // Runs even when releasing the license or the engine throws.
        base.Dispose();
      }
    }

    [DefaultValue("")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public string RuntimeLicense {
      get {
        // Read lazily from the installed key when none was given.
        if (rtk != null && rtk.Length > 0) return rtk;
        try {
          int hresult = 0;
          rtk = LicenseHelper.b(82, typeof(Atom), ref hresult);
        } catch (Exception) {}
        return rtk ?? String.Empty;
      }
      set {
        // Null or "" leaves the key unchanged, and "-" clears it.
        if (value != null && value.Length > 0) rtk = value;
        if (value == "-") rtk = null;
      }
    }

    protected override void Render(HtmlTextWriter output) {
      // Without a request, as on a design surface, a placeholder box is drawn. At runtime nothing
      // is rendered.
      if (System.Web.HttpContext.Current == null) output.Write("<div><b>" + this + "</b> - " + ID + "</div>");
    }

    [DefaultValue("IP*Works! V9 - www.vendor.example")]
    [ParenthesizePropertyName(true)]
    [Editor(typeof(AboutAtomTypeEditor), typeof(UITypeEditor))]
    public string About {
      get { return "IP*Works! V9 [Build 6083]"; }
      // Setting is ignored; the value is fixed.
      set { ; }
    }

    #region Events

    public delegate void OnConnectedHandler(object sender, AtomConnectedEventArgs e);
    public event OnConnectedHandler OnConnected;
    public delegate void OnConnectionStatusHandler(object sender, AtomConnectionStatusEventArgs e);
    public event OnConnectionStatusHandler OnConnectionStatus;
    public delegate void OnDisconnectedHandler(object sender, AtomDisconnectedEventArgs e);
    public event OnDisconnectedHandler OnDisconnected;
    public delegate void OnEndTransferHandler(object sender, AtomEndTransferEventArgs e);
    public event OnEndTransferHandler OnEndTransfer;
    public delegate void OnErrorHandler(object sender, AtomErrorEventArgs e);
    public event OnErrorHandler OnError;
    public delegate void OnHeaderHandler(object sender, AtomHeaderEventArgs e);
    public event OnHeaderHandler OnHeader;
    public delegate void OnRedirectHandler(object sender, AtomRedirectEventArgs e);
    public event OnRedirectHandler OnRedirect;
    public delegate void OnSetCookieHandler(object sender, AtomSetCookieEventArgs e);
    public event OnSetCookieHandler OnSetCookie;
    public delegate void OnStartTransferHandler(object sender, AtomStartTransferEventArgs e);
    public event OnStartTransferHandler OnStartTransfer;
    public delegate void OnStatusHandler(object sender, AtomStatusEventArgs e);
    public event OnStatusHandler OnStatus;
    public delegate void OnTransferHandler(object sender, AtomTransferEventArgs e);
    public event OnTransferHandler OnTransfer;

    // An exception from a handler is reported through OnError (unless it came from OnError) and
    // recorded on the engine.
    private void Failed(Exception exc, bool error) {
      // Code -1 marks an error raised by application code.
      EngineException exs = new EngineException(exc, -1, "External application error: " + exc.Message);
      // An error from OnError itself is not sent back to OnError, which would recurse.
      if (!error && OnError != null) {
        AtomErrorEventArgs e = new AtomErrorEventArgs();
        e._ErrorCode = exs.e();
        e._Description = exs.f();
        OnError(this, e);
      }
      obj.d(exs);
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireConnected(int statusCode, string description) {
      if (OnConnected == null) return;
      AtomConnectedEventArgs e = new AtomConnectedEventArgs();
      e.Charset = obj.GetCharset(); e._StatusCode = statusCode; e._Description = description;
      try { OnConnected(this, e); } catch (Exception x) { Failed(x, false); }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireConnectionStatus(string connectionEvent, int statusCode, string description) {
      if (OnConnectionStatus == null) return;
      AtomConnectionStatusEventArgs e = new AtomConnectionStatusEventArgs();
      e.Charset = obj.GetCharset(); e._ConnectionEvent = connectionEvent; e._StatusCode = statusCode; e._Description = description;
      try { OnConnectionStatus(this, e); } catch (Exception x) { Failed(x, false); }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireDisconnected(int statusCode, string description) {
      if (OnDisconnected == null) return;
      AtomDisconnectedEventArgs e = new AtomDisconnectedEventArgs();
      e.Charset = obj.GetCharset(); e._StatusCode = statusCode; e._Description = description;
      try { OnDisconnected(this, e); } catch (Exception x) { Failed(x, false); }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireEndTransfer(int direction) {
      if (OnEndTransfer == null) return;
      AtomEndTransferEventArgs e = new AtomEndTransferEventArgs();
      e.Charset = obj.GetCharset(); e._Direction = direction;
      try { OnEndTransfer(this, e); } catch (Exception x) { Failed(x, false); }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description) {
      if (OnError == null) return;
      AtomErrorEventArgs e = new AtomErrorEventArgs();
      e.Charset = obj.GetCharset(); e._ErrorCode = errorCode; e._Description = description;
      try { OnError(this, e); } catch (Exception x) { Failed(x, true); }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireHeader(string field, string value) {
      if (OnHeader == null) return;
      AtomHeaderEventArgs e = new AtomHeaderEventArgs();
      e.Charset = obj.GetCharset(); e._Field = field; e._Value = value;
      try { OnHeader(this, e); } catch (Exception x) { Failed(x, false); }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireRedirect(string location, bool[] accept) {
      if (OnRedirect == null) return;
      AtomRedirectEventArgs e = new AtomRedirectEventArgs();
      e.Charset = obj.GetCharset(); e._Location = location; e._Accept = accept[0];
      try { OnRedirect(this, e); } catch (Exception x) { Failed(x, false); }
      accept[0] = e._Accept;
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure) {
      if (OnSetCookie == null) return;
      AtomSetCookieEventArgs e = new AtomSetCookieEventArgs();
      e.Charset = obj.GetCharset(); e._Name = name; e._Value = value; e._Expires = expires; e._Domain = domain; e._Path = path; e._Secure = secure;
      try { OnSetCookie(this, e); } catch (Exception x) { Failed(x, false); }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireStartTransfer(int direction) {
      if (OnStartTransfer == null) return;
      AtomStartTransferEventArgs e = new AtomStartTransferEventArgs();
      e.Charset = obj.GetCharset(); e._Direction = direction;
      try { OnStartTransfer(this, e); } catch (Exception x) { Failed(x, false); }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireStatus(string HTTPVersion, int statusCode, string description) {
      if (OnStatus == null) return;
      AtomStatusEventArgs e = new AtomStatusEventArgs();
      e.Charset = obj.GetCharset(); e._HTTPVersion = HTTPVersion; e._StatusCode = statusCode; e._Description = description;
      try { OnStatus(this, e); } catch (Exception x) { Failed(x, false); }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) {
      if (OnTransfer == null) return;
      AtomTransferEventArgs e = new AtomTransferEventArgs();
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

    /// <summary>The feed as XML, rebuilt when the channel changed; setting it parses it.</summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string AtomData {
      get { return CharsetInfo.w(obj.GetContent()); }
      set {
        try { obj.ParseBytes(CharsetInfo.e(value)); } catch (EngineException e) { throw new IPWorksAtomException(e); }
      }
    }

    // The channel: the feed's own elements. Setting one marks the feed for rebuilding.
    private FeedModel Edit() {
      // Re-sets the same feed so it is marked changed. Getters read through GetFeed and do not
      // mark it.
      obj.SetFeed(obj.GetFeed());
      return obj.GetFeed();
    }
    [Browsable(false)] public string ChannelAuthorEmail { get { return obj.GetFeed().GetAuthorEmail(); } set { Edit().SetAuthorEmail(value); } }
    [Browsable(false)] public string ChannelAuthorName { get { return obj.GetFeed().GetAuthorName(); } set { Edit().SetAuthorName(value); } }
    [Browsable(false)] public string ChannelAuthorUri { get { return obj.GetFeed().GetAuthorUri(); } set { Edit().SetAuthorUri(value); } }
    [Browsable(false)] public string ChannelCategoryLabel { get { return obj.GetFeed().GetCategoryLabel(); } set { Edit().SetCategoryLabel(value); } }
    [Browsable(false)] public string ChannelCategoryScheme { get { return obj.GetFeed().GetCategoryScheme(); } set { Edit().SetCategoryScheme(value); } }
    [Browsable(false)] public string ChannelCategoryTerm { get { return obj.GetFeed().GetCategoryTerm(); } set { Edit().SetCategoryTerm(value); } }
    [Browsable(false)] public string ChannelContributorEmail { get { return obj.GetFeed().GetContributorEmail(); } set { Edit().SetContributorEmail(value); } }
    [Browsable(false)] public string ChannelContributorName { get { return obj.GetFeed().GetContributorName(); } set { Edit().SetContributorName(value); } }
    [Browsable(false)] public string ChannelContributorUri { get { return obj.GetFeed().GetContributorUri(); } set { Edit().SetContributorUri(value); } }
    [Browsable(false)] public string ChannelGenerator { get { return obj.GetFeed().GetGenerator(); } set { Edit().SetGenerator(value); } }
    [Browsable(false)] public string ChannelIcon { get { return obj.GetFeed().GetIcon(); } set { Edit().SetIcon(value); } }
    [Browsable(false)] public string ChannelId { get { return obj.GetFeed().GetId(); } set { Edit().SetId(value); } }
    [Browsable(false)] public string ChannelLinkHref { get { return obj.GetFeed().GetLinkHref(); } set { Edit().SetLinkHref(value); } }
    [Browsable(false)] public string ChannelLinkHreflang { get { return obj.GetFeed().GetLinkHreflang(); } set { Edit().SetLinkHreflang(value); } }
    [Browsable(false)] public string ChannelLinkLength { get { return obj.GetFeed().GetLinkLength(); } set { Edit().SetLinkLength(value); } }
    [Browsable(false)] public string ChannelLinkRel { get { return obj.GetFeed().GetLinkRel(); } set { Edit().SetLinkRel(value); } }
    [Browsable(false)] public string ChannelLinkTitle { get { return obj.GetFeed().GetLinkTitle(); } set { Edit().SetLinkTitle(value); } }
    [Browsable(false)] public string ChannelLinkType { get { return obj.GetFeed().GetLinkType(); } set { Edit().SetLinkType(value); } }
    [Browsable(false)] public string ChannelLogo { get { return obj.GetFeed().GetLogo(); } set { Edit().SetLogo(value); } }
    [Browsable(false)] public string ChannelRights { get { return obj.GetFeed().GetRights(); } set { Edit().SetRights(value); } }
    [Browsable(false)] public ChannelRightsTextTypes ChannelRightsTextType { get { return (ChannelRightsTextTypes) obj.GetFeed().GetRightsType(); } set { Edit().SetRightsType((int) value); } }
    [Browsable(false)] public string ChannelSubtitle { get { return obj.GetFeed().GetSubtitle(); } set { Edit().SetSubtitle(value); } }
    [Browsable(false)] public ChannelSubtitleTextTypes ChannelSubtitleTextType { get { return (ChannelSubtitleTextTypes) obj.GetFeed().GetSubtitleType(); } set { Edit().SetSubtitleType((int) value); } }
    [Browsable(false)] public string ChannelTitle { get { return obj.GetFeed().GetTitle(); } set { Edit().SetTitle(value); } }
    [Browsable(false)] public ChannelTitleTextTypes ChannelTitleTextType { get { return (ChannelTitleTextTypes) obj.GetFeed().GetTitleType(); } set { Edit().SetTitleType((int) value); } }
    [Browsable(false)] public string ChannelUpdated { get { return obj.GetFeed().GetUpdated(); } set { Edit().SetUpdated(value); } }

    /// <summary>Content-Type of the resource sent by PostResource and PutResource.</summary>
    [DefaultValue("")]
    public string ContentType {
      get { return obj.GetContentType(); }
      set { obj.SetContentType(value); }
    }

    [Browsable(false)]
    public int EntryCount { get { return obj.GetEntryList().Size(); } }

    /// <summary>Selects the entry that the Entry properties show and the publishing methods send.</summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public int EntryIndex {
      get { return obj.GetEntryList().IndexOf(obj.GetEntry()); }
      set {
        // Valid range is 0 to EntryCount - 1; anything else throws code 201.
        if (value < 0 || value >= EntryCount) throw new IPWorksAtomException(new EngineException(201, "Invalid entry index."));
        obj.SetEntry((EntryNode) obj.GetEntryList().GetItem(value));
      }
    }

    [Browsable(false)] public string EntryAuthorEmail { get { return obj.GetEntry().GetAuthorEmail(); } set { obj.GetEntry().SetAuthorEmail(value); } }
    [Browsable(false)] public string EntryAuthorName { get { return obj.GetEntry().GetAuthorName(); } set { obj.GetEntry().SetAuthorName(value); } }
    [Browsable(false)] public string EntryCategoryTerm { get { return obj.GetEntry().GetCategory(); } }
    [Browsable(false)] public string EntryId { get { return obj.GetEntry().GetId(); } }
    [Browsable(false)] public string EntrySummary { get { return obj.GetEntry().GetSummary(); } }
    [Browsable(false)] public string EntryTitle { get { return obj.GetEntry().GetTitle(); } }

    /// <summary>The entry as XML; setting it replaces the entry.</summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string EntryXML {
      get {
        ByteBuffer buffer = new ByteBuffer();
        obj.GetEntry().IS(buffer);
        return buffer.GetText();
      }
      set {
        try { obj.GetEntry().SetXml(value); } catch (EngineException e) { throw new IPWorksAtomException(e); }
      }
    }

    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public Firewall Firewall {
      // A new wrapper on each read, or null when the engine has no settings.
      get { FirewallSettings val = obj.GetFirewall(); return val != null ? new Firewall(val) : null; }
      set { obj.SetFirewall(value != null ? value.Unwrap() : null); }
    }

    /// <summary>A file sent as the resource by PostResource and PutResource instead of the entry.</summary>
    [DefaultValue("")]
    public string LocalFile {
      get { return obj.GetFilePath(); }
      set { obj.SetFilePath(value); }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public XMLNamespaceList Namespaces { get { return new XMLNamespaceList(obj.GetNamespaces(), true); } }

    /// <summary>Headers added to each request (the engine keeps them as its base URI).</summary>
    [DefaultValue("")]
    public string OtherHeaders {
      get { return obj.GetBaseUri(); }
      set { obj.SetBaseUri(value); }
    }

    /// <summary>Sent as the Slug header, the name the server may give a new resource.</summary>
    [DefaultValue("")]
    public string Slug {
      get { return obj.GetSlug(); }
      set { obj.SetSlug(value); }
    }

    [DefaultValue(60)]
    public int Timeout {
      get { return obj.q(); }
      set { obj.W(value); }
    }

    #endregion Properties

    #region Methods

    public void AddNamespace(string prefix, string namespaceURI) {
      // The first call without a passed license checks the stored key once. Every method below
      // does the same before using the engine.
      if (!rtk_pass) { LicenseHelper.L(82, typeof(Atom), rtk); rtk_pass = true; }
      obj.AddNamespace(prefix, namespaceURI);
    }

    public string Config(string configurationString) {
      if (!rtk_pass) { LicenseHelper.L(82, typeof(Atom), rtk); rtk_pass = true; }
      // "NodeID" is answered here and never reaches the engine.
      if (configurationString == "NodeID") return NodeIdProvider.GetNodeId();
      try { return obj.Config(configurationString); } catch (EngineException e) { throw new IPWorksAtomException(e); }
    }

    /// <summary>Deletes the resource at url.</summary>
    public void DeleteResource(string URL) {
      if (!rtk_pass) { LicenseHelper.L(82, typeof(Atom), rtk); rtk_pass = true; }
      try { obj.PublishEntry(URL); } catch (EngineException e) { throw new IPWorksAtomException(e); }
    }

    public void DoEvents() {
      if (!rtk_pass) { LicenseHelper.L(82, typeof(Atom), rtk); rtk_pass = true; }
      try { obj.DoEvents(); } catch (EngineException e) { throw new IPWorksAtomException(e); }
    }

    /// <summary>Fetches the feed (or entry document) at url and parses it.</summary>
    public void GetFeed(string URL) {
      if (!rtk_pass) { LicenseHelper.L(82, typeof(Atom), rtk); rtk_pass = true; }
      try { obj.PublishText(URL); } catch (EngineException e) { throw new IPWorksAtomException(e); }
    }

    /// <summary>A value of the parsed document by XPath, e.g. "/feed/title" or "/feed/link@href".</summary>
    public string GetProperty(string propertyName) {
      if (!rtk_pass) { LicenseHelper.L(82, typeof(Atom), rtk); rtk_pass = true; }
      try { return obj.GetPropertyValue(propertyName); } catch (EngineException e) { throw new IPWorksAtomException(e); }
    }

    /// <summary>Fetches the resource at url; Atom content is parsed as a feed or entry.</summary>
    public void GetResource(string URL) {
      if (!rtk_pass) { LicenseHelper.L(82, typeof(Atom), rtk); rtk_pass = true; }
      try { obj.ParseEntryContent(URL); } catch (EngineException e) { throw new IPWorksAtomException(e); }
    }

    /// <summary>Posts the entry (or LocalFile) to the collection at url; the returned entry becomes the current one.</summary>
    public void PostResource(string URL) {
      if (!rtk_pass) { LicenseHelper.L(82, typeof(Atom), rtk); rtk_pass = true; }
      try { obj.SaveToPath(URL); } catch (EngineException e) { throw new IPWorksAtomException(e); }
    }

    /// <summary>Puts the entry (or LocalFile) at url, replacing the resource there.</summary>
    public void PutResource(string URL) {
      if (!rtk_pass) { LicenseHelper.L(82, typeof(Atom), rtk); rtk_pass = true; }
      try { obj.PublishStream(URL); } catch (EngineException e) { throw new IPWorksAtomException(e); }
    }

    public void ReadFile(string fileName) {
      if (!rtk_pass) { LicenseHelper.L(82, typeof(Atom), rtk); rtk_pass = true; }
      try { obj.ParseFeedEntries(fileName); } catch (EngineException e) { throw new IPWorksAtomException(e); }
    }

    public void Reset() {
      if (!rtk_pass) { LicenseHelper.L(82, typeof(Atom), rtk); rtk_pass = true; }
      try { obj.ResetState(); } catch (EngineException e) { throw new IPWorksAtomException(e); }
    }

    /// <summary>Sets a channel value by path, e.g. "title" or "/feed/link@href".</summary>
    public void SetProperty(string propertyName, string propertyValue) {
      if (!rtk_pass) { LicenseHelper.L(82, typeof(Atom), rtk); rtk_pass = true; }
      try { obj.SetFeedProperty(propertyName, propertyValue); } catch (EngineException e) { throw new IPWorksAtomException(e); }
    }

    public void WriteFile(string fileName) {
      if (!rtk_pass) { LicenseHelper.L(82, typeof(Atom), rtk); rtk_pass = true; }
      try { obj.WriteToFile(fileName); } catch (EngineException e) { throw new IPWorksAtomException(e); }
    }

    #endregion Methods
  }

  [ComVisible(false)]
  public class AboutAtomTypeEditor : TypeEditorBase {
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
      // Passes the product id 82, the same one used for licensing.
      return p(82, context, provider, value);
    }
  }

  /// <summary>
  /// At runtime a saved key is used and copied onto the Atom instance; otherwise the design-time
  /// key, if any, is saved in the context.
  /// </summary>
  internal sealed class AtomExtraValues : LicenseProvider {
    public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
      int hr = 0;
      // A null context gives no license.
      if (null == context) return null;
      if (context.UsageMode == LicenseUsageMode.Runtime) {
        string key = null;
        try {
          key = context.GetSavedLicenseKey(type, null);
        } catch (System.Security.SecurityException) {
        } catch (UriFormatException) {}
        if (key != null) {
          ((Atom) instance).RuntimeLicense = key;
          // The key is stored with a trailing '\0'.
          return new ComponentLicense(System.Text.Encoding.Default.GetBytes(key + "\0"));
        }
      }
      string devKey = null;
      try {
        devKey = LicenseHelper.b(82, type, ref hr);
      } catch (Exception) {}
      // At design time, or with no saved key, the installed key is saved into the context.
      if (devKey != null) context.SetSavedLicenseKey(type, devKey);
      // A license object is returned even when no key was found.
      return new ComponentLicense(null);
    }
  }
}
