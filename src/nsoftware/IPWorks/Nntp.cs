namespace nsoftware.IPWorks {
  using System;
  using System.ComponentModel;
  using System.Drawing.Design;
  using System.Web.UI;
  using global::Xmpp;

  public class NntpGroupOverviewEventArgs : EventArgs {
    internal string Charset = null;
    public int ArticleNumber { get { return _ArticleNumber; } }
    internal int _ArticleNumber = 0;
    public string Subject { get { return _Subject; } }
    internal string _Subject = null;
    public string From { get { return _From; } }
    internal string _From = null;
    public string ArticleDate { get { return _ArticleDate; } }
    internal string _ArticleDate = null;
    public string MessageId { get { return _MessageId; } }
    internal string _MessageId = null;
    public string References { get { return _References; } }
    internal string _References = null;
    public int ArticleSize { get { return _ArticleSize; } }
    internal int _ArticleSize = 0;
    public int ArticleLines { get { return _ArticleLines; } }
    internal int _ArticleLines = 0;
    public string OtherHeaders { get { return _OtherHeaders; } }
    internal string _OtherHeaders = null;
  }
  public class NntpGroupSearchEventArgs : EventArgs {
    internal string Charset = null;
    public int ArticleNumber { get { return _ArticleNumber; } }
    internal int _ArticleNumber = 0;
    public string Header { get { return _Header; } }
    internal string _Header = null;
  }
  public class NntpHeaderEventArgs : EventArgs {
    internal string Charset = null;
    public string Field { get { return _Field; } }
    internal string _Field = null;
    public string Value { get { return _Value; } }
    internal string _Value = null;
  }
  public class NntpPITrailEventArgs : EventArgs {
    internal string Charset = null;
    public int Direction { get { return _Direction; } }
    internal int _Direction = 0;
    public string Message { get { return _Message; } }
    internal string _Message = null;
  }
  public class NntpStartTransferEventArgs : EventArgs {
    internal string Charset = null;
    public int Direction { get { return _Direction; } }
    internal int _Direction = 0;
  }
  public class NntpTransferEventArgs : EventArgs {
    internal string Charset = null;
    public int Direction { get { return _Direction; } }
    internal int _Direction = 0;
    public long BytesTransferred { get { return _BytesTransferred; } }
    internal long _BytesTransferred = 0L;
    public int PercentDone { get { return _PercentDone; } }
    internal int _PercentDone = 0;
    internal byte[] _TextB;
    public byte[] TextB { get { return _TextB; } }
    /// <summary>
    /// Decodes _TextB with Charset on every read. FireTransfer copies Charset from the engine
    /// before the handler runs.
    /// </summary>
    public string Text { get { return TextDecoder.Decode(_TextB, Charset); } }
    public bool EOL { get { return _EOL; } }
    internal bool _EOL = false;
  }

  /// <summary>
  /// News client (NNTP, RFC 977 with XOVER and XPAT): lists groups, selects one, lists and searches
  /// its articles, fetches and posts articles (NntpConnection engine). Product id 25.
  /// </summary>
  [DefaultEvent("OnHeader")]
  [LicenseProvider(typeof(NntpExtraValues))]
  public class Nntp : System.Web.UI.Control, INewsGroupEvents {
    /// <summary>
    /// This is its own method so that a failure to resolve System.Web is raised when it is called,
    /// inside the try of GetHttpContext, rather than when GetHttpContext itself is compiled.
    /// </summary>
    private static object GetHttpContextBase() { return System.Web.HttpContext.Current; }
    private static object GetHttpContext() {
      try {
        // When httpCtx is set, it takes precedence over the current request's context. Any
        // exception here yields null, which sends the constructor to the plain Validate branch.
        return httpCtx ?? GetHttpContextBase();
      } catch {
        return null;
      }
    }
    /// <summary>
    /// LockContext and UnlockContext must get this same object. The context can only be unlocked
    /// with the key that locked it.
    /// </summary>
    private static readonly object licenseManagerLock = new object();
    private static object httpCtx = null;

    /// <summary>
    /// Stays null when the engine constructor throws EngineException, because that exception is
    /// swallowed below. Dispose checks for null.
    /// </summary>
    private NntpConnection obj;
    private object syncObj;
    private string rtk;
    private System.ComponentModel.License lob;
    /// <summary>
    /// Once this is true, the methods skip LicenseHelper.L. If L throws, it stays false and the
    /// next call checks again.
    /// </summary>
    bool rtk_pass = false;

    public Nntp() : this(null, null) {}
    public Nntp(string rtk) : this(null, rtk) {}
    public Nntp(IContainer container) : this(container, null) {}

    /// <summary>
    /// The engine is built before any licensing step, so the timeout is set whichever branch runs.
    /// A true R() skips checking. An explicit key is checked by L. Under a web request at runtime,
    /// Validate runs in a runtime context and its failure is swallowed, leaving rtk_pass false so
    /// the first method call checks. Otherwise Validate throws LicenseException on failure.
    /// </summary>
    public Nntp(IContainer container, string rtk) {
      if (container != null) container.Add(this);
      try {
        syncObj = new Object();
        obj = new NntpConnection(this, syncObj);
        // Matches the DefaultValue(60) of Timeout, which sets the same engine value through W.
        obj.W(60);
      } catch (EngineException) {}

      if (IEngineAccess.R()) {
        rtk_pass = true;
      } else if (rtk != null) {
        this.rtk = rtk;
        LicenseHelper.L(25, typeof(Nntp), rtk);
        rtk_pass = true;
      } else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
        // Serializes the swap of the process-wide CurrentContext between instances built at the
        // same time. The finally unlocks and restores the saved context even when Validate throws.
        lock (typeof(LicenseManager)) {
          LicenseContext saved = LicenseManager.CurrentContext;
          try {
            LicenseManager.CurrentContext = new RuntimeLicenseContext();
            LicenseManager.LockContext(licenseManagerLock);
            // The result is dropped and any exception is swallowed, so rtk_pass stays false here.
            LicenseManager.Validate(typeof(Nntp), this);
          } catch (Exception) {
          } finally {
            LicenseManager.UnlockContext(licenseManagerLock);
            LicenseManager.CurrentContext = saved;
          }
        }
      } else {
        // The License is kept so Dispose can release it.
        lob = LicenseManager.Validate(typeof(Nntp), this);
      }
    }

    /// <summary>
    /// lob is nulled after disposal so a second Dispose does not release it twice. base.Dispose
    /// runs in the finally even when the engine's Dispose throws.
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
      get {
        // A key that is already known is returned without asking LicenseHelper.b again.
        if (rtk != null && rtk.Length > 0) return rtk;
        try {
          int hresult = 0;
          // Failures are swallowed. When b yields null, rtk stays null, the getter returns "", and
          // the next read tries again.
          rtk = LicenseHelper.b(25, typeof(Nntp), ref hresult);
        } catch (Exception) {}
        return rtk ?? String.Empty;
      }
      set {
        // Null or "" leaves the key unchanged. "-" is first stored, then cleared by the next line,
        // so it resets the key to null.
        if (value != null && value.Length > 0) rtk = value;
        if (value == "-") rtk = null;
      }
    }

    protected override void Render(HtmlTextWriter output) {
      // Writes a placeholder only when there is no request context. During a request the control
      // renders nothing.
      if (System.Web.HttpContext.Current == null) output.Write("<div><b>" + this + "</b> - " + ID + "</div>");
    }

    [DefaultValue("IP*Works! V9 - www.vendor.example")]
    [ParenthesizePropertyName(true)]
    [Editor(typeof(AboutNntpTypeEditor), typeof(UITypeEditor))]
    public string About {
      get { return "IP*Works! V9 [Build 6083]"; }
      // The value is discarded. The property exists only for the designer's editor.
      set { ; }
    }

    #region Events

    public delegate void OnConnectionStatusHandler(object sender, NntpConnectionStatusEventArgs e);
    public event OnConnectionStatusHandler OnConnectionStatus;
    public delegate void OnEndTransferHandler(object sender, NntpEndTransferEventArgs e);
    public event OnEndTransferHandler OnEndTransfer;
    public delegate void OnErrorHandler(object sender, NntpErrorEventArgs e);
    public event OnErrorHandler OnError;
    public delegate void OnGroupListHandler(object sender, NntpGroupListEventArgs e);
    public event OnGroupListHandler OnGroupList;
    public delegate void OnGroupOverviewHandler(object sender, NntpGroupOverviewEventArgs e);
    public event OnGroupOverviewHandler OnGroupOverview;
    public delegate void OnGroupSearchHandler(object sender, NntpGroupSearchEventArgs e);
    public event OnGroupSearchHandler OnGroupSearch;
    public delegate void OnHeaderHandler(object sender, NntpHeaderEventArgs e);
    public event OnHeaderHandler OnHeader;
    public delegate void OnPITrailHandler(object sender, NntpPITrailEventArgs e);
    public event OnPITrailHandler OnPITrail;
    public delegate void OnStartTransferHandler(object sender, NntpStartTransferEventArgs e);
    public event OnStartTransferHandler OnStartTransfer;
    public delegate void OnTransferHandler(object sender, NntpTransferEventArgs e);
    public event OnTransferHandler OnTransfer;

    // An exception from a handler is reported through OnError (unless it came from OnError) and
    // recorded on the engine.
    private void Failed(Exception exc, bool error) {
      // -1 marks errors raised by handler code. A handler throwing "boom" gives the description
      // "External application error: boom".
      EngineException exs = new EngineException(exc, -1, "External application error: " + exc.Message);
      // When error is true the exception came from an OnError handler. Raising OnError again could
      // recurse, so it is skipped.
      if (!error && OnError != null) {
        NntpErrorEventArgs e = new NntpErrorEventArgs();
        e._ErrorCode = exs.e();
        e._Description = exs.f();
        OnError(this, e);
      }
      // The engine records the error whether or not an OnError handler is attached.
      obj.d(exs);
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireConnectionStatus(string connectionEvent, int statusCode, string description) {
      // Returns before building the arguments when no handler is attached. The charset is taken
      // from the engine at firing time.
      if (OnConnectionStatus == null) return;
      NntpConnectionStatusEventArgs e = new NntpConnectionStatusEventArgs();
      e.Charset = obj.GetCharset(); e._ConnectionEvent = connectionEvent; e._StatusCode = statusCode; e._Description = description;
      try { OnConnectionStatus(this, e); } catch (Exception x) { Failed(x, false); }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireEndTransfer(int direction) {
      if (OnEndTransfer == null) return;
      NntpEndTransferEventArgs e = new NntpEndTransferEventArgs();
      e.Charset = obj.GetCharset(); e._Direction = direction;
      try { OnEndTransfer(this, e); } catch (Exception x) { Failed(x, false); }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description) {
      if (OnError == null) return;
      NntpErrorEventArgs e = new NntpErrorEventArgs();
      e.Charset = obj.GetCharset(); e._ErrorCode = errorCode; e._Description = description;
      // true marks the exception as thrown by OnError itself, so Failed does not raise OnError
      // again.
      try { OnError(this, e); } catch (Exception x) { Failed(x, true); }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireGroupList(string group, int firstArticle, int lastArticle, bool canPost) {
      if (OnGroupList == null) return;
      NntpGroupListEventArgs e = new NntpGroupListEventArgs();
      e.Charset = obj.GetCharset(); e._Group = group; e._FirstArticle = firstArticle; e._LastArticle = lastArticle; e._CanPost = canPost;
      try { OnGroupList(this, e); } catch (Exception x) { Failed(x, false); }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireGroupOverview(int articleNumber, string subject, string from, string articleDate, string messageId, string references, int articleSize, int articleLines, string otherHeaders) {
      if (OnGroupOverview == null) return;
      NntpGroupOverviewEventArgs e = new NntpGroupOverviewEventArgs();
      e.Charset = obj.GetCharset(); e._ArticleNumber = articleNumber; e._Subject = subject; e._From = from; e._ArticleDate = articleDate;
      e._MessageId = messageId; e._References = references; e._ArticleSize = articleSize; e._ArticleLines = articleLines; e._OtherHeaders = otherHeaders;
      try { OnGroupOverview(this, e); } catch (Exception x) { Failed(x, false); }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireGroupSearch(int articleNumber, string header) {
      if (OnGroupSearch == null) return;
      NntpGroupSearchEventArgs e = new NntpGroupSearchEventArgs();
      e.Charset = obj.GetCharset(); e._ArticleNumber = articleNumber; e._Header = header;
      try { OnGroupSearch(this, e); } catch (Exception x) { Failed(x, false); }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireHeader(string field, string value) {
      if (OnHeader == null) return;
      NntpHeaderEventArgs e = new NntpHeaderEventArgs();
      e.Charset = obj.GetCharset(); e._Field = field; e._Value = value;
      try { OnHeader(this, e); } catch (Exception x) { Failed(x, false); }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FirePITrail(int direction, string message) {
      if (OnPITrail == null) return;
      NntpPITrailEventArgs e = new NntpPITrailEventArgs();
      e.Charset = obj.GetCharset(); e._Direction = direction; e._Message = message;
      try { OnPITrail(this, e); } catch (Exception x) { Failed(x, false); }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireStartTransfer(int direction) {
      if (OnStartTransfer == null) return;
      NntpStartTransferEventArgs e = new NntpStartTransferEventArgs();
      e.Charset = obj.GetCharset(); e._Direction = direction;
      try { OnStartTransfer(this, e); } catch (Exception x) { Failed(x, false); }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text, bool EOL) {
      if (OnTransfer == null) return;
      NntpTransferEventArgs e = new NntpTransferEventArgs();
      // The byte array is stored as given, without a copy. TextB hands out that same array.
      e.Charset = obj.GetCharset(); e._Direction = direction; e._BytesTransferred = bytesTransferred; e._PercentDone = percentDone; e._TextB = text; e._EOL = EOL;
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

    /// <summary>Number of articles in CurrentGroup, as GROUP reported it.</summary>
    [Browsable(false)] public int ArticleCount { get { return obj.GetArticleCount(); } }
    [Browsable(false)] public string ArticleDate { get { return obj.GetDateHeader(); } }
    /// <summary>
    /// Each read builds a new HeaderList over the engine's list.
    /// </summary>
    [Browsable(false)] public HeaderList ArticleHeaders { get { return new HeaderList(obj.GetHeaderList(), true); } }
    [Browsable(false)] public string ArticleId { get { return obj.GetMessageIdHeader(); } }
    /// <summary>The headers and body of the last article fetched, when no LocalFile or stream takes it.</summary>
    [Browsable(false)] public string ArticleText { get { return obj.GetArticleText(); } }

    /// <summary>A file whose content is posted after BodyText.</summary>
    [DefaultValue("")]
    public string AttachedFile {
      get { return obj.u; }
      // Null is stored as "".
      set { obj.u = value ?? ""; }
    }

    /// <summary>The body of the article to post, or of the last one fetched.</summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string BodyText {
      get { return obj.GetBodyText(); }
      set { obj.SetBodyText(value); }
    }

    /// <summary>Sends a raw command; its reply is read into LastReply.</summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string Command {
      // Always reads "". The command is sent only by assigning it.
      get { return ""; }
      // Only EngineException is wrapped in IPWorksNntpException. Other exceptions pass through
      // unchanged.
      set { try { obj.SendRawCommand(value); } catch (EngineException e) { throw new IPWorksNntpException(e); } }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool Connected {
      get { return obj.NA(); }
      // true calls the engine's Connect and false its Disconnect, the same calls the Connect and
      // Disconnect methods make.
      set { try { if (value) obj.Connect(); else obj.Disconnect(); } catch (EngineException e) { throw new IPWorksNntpException(e); } }
    }

    /// <summary>Article number or message id that the fetch methods take ("" the current article).</summary>
    [DefaultValue("")]
    public string CurrentArticle {
      get { return obj.GetArticleSelector(); }
      set { obj.SetArticleSelector(value); }
    }

    /// <summary>The selected group; setting it sends GROUP and reads ArticleCount, FirstArticle and LastArticle.</summary>
    [DefaultValue("")]
    public string CurrentGroup {
      get { return obj.GetCurrentGroup(); }
      set { try { obj.SetCurrentGroup(value); } catch (EngineException e) { throw new IPWorksNntpException(e); } }
    }

    [Browsable(false)] public int FirstArticle { get { return obj.GetFirstArticle(); } }
    [Browsable(false)] public int LastArticle { get { return obj.GetLastArticle(); } }

    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public Firewall Firewall {
      // Each read wraps the engine's settings in a new Firewall. A null from the engine reads as
      // null, and assigning null passes null through.
      get { FirewallSettings val = obj.GetFirewall(); return val != null ? new Firewall(val) : null; }
      set { obj.SetFirewall(value != null ? value.Unwrap() : null); }
    }

    [DefaultValue("")] public string From { get { return obj.GetFrom(); } set { obj.SetFrom(value); } }
    [Browsable(false)] public bool Idle { get { return obj.IsIdle(); } }
    [Browsable(false)] public string LastReply { get { return obj.GetLastReply(); } }

    /// <summary>A file the body of a fetched article is written to.</summary>
    [DefaultValue("")]
    public string LocalFile {
      get { return obj.getLocalFile(); }
      set { obj.x(value); }
    }

    [DefaultValue("")] public string LocalHost { get { return obj.GetLocalHost(); } set { obj.SetLocalHost(value); } }

    /// <summary>Most body lines kept in BodyText (0 all).</summary>
    [DefaultValue(0)] public int MaxLines { get { return obj.GetBodyLineLimit(); } set { obj.SetBodyLineLimit(value); } }

    /// <summary>"yymmdd hhmmss" from which ListNewGroups lists groups.</summary>
    [DefaultValue("000101 000000")] public string NewGroupsDate { get { return obj.GetNewGroupsDate(); } set { obj.SetNewGroupsDate(value); } }
    /// <summary>Groups to post to ("" CurrentGroup).</summary>
    [DefaultValue("")] public string Newsgroups { get { return obj.GetNewsgroups(); } set { obj.SetNewsgroups(value); } }

    [DefaultValue(119)]
    public int NewsPort {
      get { return obj.GetPort(); }
      set { try { obj.SetPort(value); } catch (EngineException e) { throw new IPWorksNntpException(e); } }
    }

    [DefaultValue("")]
    public string NewsServer {
      get { return obj.GetHost(); }
      set { try { obj.SetHost(value); } catch (EngineException e) { throw new IPWorksNntpException(e); } }
    }

    [DefaultValue("")] public string Organization { get { return obj.GetOrganization(); } set { obj.SetOrganization(value); } }
    /// <summary>Header lines added to the article posted, each ended with CRLF.</summary>
    [DefaultValue("")] public string OtherHeaders { get { return obj.GetExtraHeaders(); } set { obj.SetExtraHeaders(value); } }
    /// <summary>The articles GroupOverview lists ("first-last"; "-" all).</summary>
    [DefaultValue("-")] public string OverviewRange { get { return obj.GetOverviewRange(); } set { obj.SetOverviewRange(value); } }
    [DefaultValue("")] public string Password { get { return obj.GetPassword(); } set { obj.SetPassword(value); } }
    [DefaultValue("")] public string References { get { return obj.GetReferences(); } set { obj.SetReferences(value); } }
    [DefaultValue("")] public string ReplyTo { get { return obj.GetReplyTo(); } set { obj.SetReplyTo(value); } }
    /// <summary>Header, pattern and article range that GroupSearch passes to XPAT.</summary>
    [DefaultValue("")] public string SearchHeader { get { return obj.GetXpatHeader(); } set { obj.SetXpatHeader(value); } }
    [DefaultValue("")] public string SearchPattern { get { return obj.GetXpatPattern(); } set { obj.SetXpatPattern(value); } }
    [DefaultValue("")] public string SearchRange { get { return obj.GetXpatRange(); } set { obj.SetXpatRange(value); } }
    [DefaultValue("")] public string Subject { get { return obj.GetSubject(); } set { obj.SetSubject(value); } }
    /// <summary>
    /// q and W read and write the same engine value the constructor set to 60.
    /// </summary>
    [DefaultValue(60)] public int Timeout { get { return obj.q(); } set { obj.W(value); } }
    [DefaultValue("")] public string User { get { return obj.GetUserName(); } set { obj.SetUserName(value); } }

    #endregion Properties

    #region Methods

    public string Config(string configurationString) {
      // The license check comes first. "NodeID" is then answered locally, without the engine.
      if (!rtk_pass) { LicenseHelper.L(25, typeof(Nntp), rtk); rtk_pass = true; }
      if (configurationString == "NodeID") return NodeIdProvider.GetNodeId();
      try { return obj.Config(configurationString); } catch (EngineException e) { throw new IPWorksNntpException(e); }
    }

    public void Connect() {
      // Every method below follows this pattern: a one-time license check, then the engine call,
      // with EngineException rethrown as IPWorksNntpException.
      if (!rtk_pass) { LicenseHelper.L(25, typeof(Nntp), rtk); rtk_pass = true; }
      try { obj.Connect(); } catch (EngineException e) { throw new IPWorksNntpException(e); }
    }

    public void Disconnect() {
      if (!rtk_pass) { LicenseHelper.L(25, typeof(Nntp), rtk); rtk_pass = true; }
      try { obj.Disconnect(); } catch (EngineException e) { throw new IPWorksNntpException(e); }
    }

    public void DoEvents() {
      if (!rtk_pass) { LicenseHelper.L(25, typeof(Nntp), rtk); rtk_pass = true; }
      try { obj.DoEvents(); } catch (EngineException e) { throw new IPWorksNntpException(e); }
    }

    /// <summary>Fetches CurrentArticle whole (ARTICLE): Header events, then the body as transfer events.</summary>
    public void FetchArticle() {
      if (!rtk_pass) { LicenseHelper.L(25, typeof(Nntp), rtk); rtk_pass = true; }
      try { obj.GetArticle(); } catch (EngineException e) { throw new IPWorksNntpException(e); }
    }

    public void FetchArticleBody() {
      if (!rtk_pass) { LicenseHelper.L(25, typeof(Nntp), rtk); rtk_pass = true; }
      try { obj.GetBody(); } catch (EngineException e) { throw new IPWorksNntpException(e); }
    }

    public void FetchArticleHeaders() {
      if (!rtk_pass) { LicenseHelper.L(25, typeof(Nntp), rtk); rtk_pass = true; }
      try { obj.GetHead(); } catch (EngineException e) { throw new IPWorksNntpException(e); }
    }

    /// <summary>One GroupOverview event per article of OverviewRange in CurrentGroup (XOVER).</summary>
    public void GroupOverview() {
      if (!rtk_pass) { LicenseHelper.L(25, typeof(Nntp), rtk); rtk_pass = true; }
      try { obj.GetOverview(); } catch (EngineException e) { throw new IPWorksNntpException(e); }
    }

    /// <summary>One GroupSearch event per article whose SearchHeader matches SearchPattern (XPAT).</summary>
    public void GroupSearch() {
      if (!rtk_pass) { LicenseHelper.L(25, typeof(Nntp), rtk); rtk_pass = true; }
      try { obj.SearchHeaders(); } catch (EngineException e) { throw new IPWorksNntpException(e); }
    }

    public void Interrupt() {
      if (!rtk_pass) { LicenseHelper.L(25, typeof(Nntp), rtk); rtk_pass = true; }
      try { obj.Interrupt(); } catch (EngineException e) { throw new IPWorksNntpException(e); }
    }

    /// <summary>One GroupList event per group on the server (LIST).</summary>
    public void ListGroups() {
      if (!rtk_pass) { LicenseHelper.L(25, typeof(Nntp), rtk); rtk_pass = true; }
      try { obj.ListGroups(); } catch (EngineException e) { throw new IPWorksNntpException(e); }
    }

    /// <summary>One GroupList event per group created since NewGroupsDate (NEWGROUPS).</summary>
    public void ListNewGroups() {
      if (!rtk_pass) { LicenseHelper.L(25, typeof(Nntp), rtk); rtk_pass = true; }
      try { obj.ListNewGroups(); } catch (EngineException e) { throw new IPWorksNntpException(e); }
    }

    /// <summary>Posts From, Subject, the other header properties, BodyText and AttachedFile (POST).</summary>
    public void PostArticle() {
      if (!rtk_pass) { LicenseHelper.L(25, typeof(Nntp), rtk); rtk_pass = true; }
      try { obj.PostArticle(); } catch (EngineException e) { throw new IPWorksNntpException(e); }
    }

    /// <summary>Clears the article fields.</summary>
    public void Reset() {
      if (!rtk_pass) { LicenseHelper.L(25, typeof(Nntp), rtk); rtk_pass = true; }
      try { obj.Reset(); } catch (EngineException e) { throw new IPWorksNntpException(e); }
    }

    /// <summary>A stream that a fetched body is written to, and a post sends, instead of LocalFile and AttachedFile.</summary>
    public void SetArticleStream(System.IO.Stream articleStream) {
      if (!rtk_pass) { LicenseHelper.L(25, typeof(Nntp), rtk); rtk_pass = true; }
      try { obj.AttachStream(articleStream); } catch (EngineException e) { throw new IPWorksNntpException(e); }
    }

    #endregion Methods
  }
}
