namespace nsoftware.IPWorks {
  using System;
  using System.ComponentModel;
  using System.Drawing.Design;
  using System.IO;
  using System.Web.UI;
  using global::Xmpp;
  /// <summary>
  /// A CalDAV client exposed as a web control. Properties and methods forward to obj, and an
  /// EngineException from it is rethrown as IPWorksCaldavException; any other exception passes
  /// through unchanged.
  /// </summary>
  [DefaultEvent("OnEventDetails")]
  [LicenseProvider(typeof(CaldavExtraValues))]
  public class Caldav : Control, ICalendarEvents {
    /// <summary>
    /// Returns null instead of throwing when HttpContext.Current cannot be read, so the constructor
    /// can test for a web request anywhere.
    /// </summary>
    private static object GetHttpContext() {
      try {
        return System.Web.HttpContext.Current;
      } catch {
        return null;
      }
    }

    /// <summary>
    /// LockContext and UnlockContext must be given the same object, so this one static instance is
    /// shared by every Caldav.
    /// </summary>
    private static readonly object licenseManagerLock = new object();
    private CalDavClient obj;
    private object syncObj;
    private string rtk;
    private License lob;
    /// <summary>
    /// Once true, the public methods skip their license call. It is set in the constructor only on
    /// the first two license paths.
    /// </summary>
    bool rtk_pass = false;

    public Caldav() : this(null, null) {}
    public Caldav(string rtk) : this(null, rtk) {}
    public Caldav(IContainer container) : this(container, null) {}

    public Caldav(IContainer container, string rtk) {
      if (container != null)
        container.Add(this);
      // An EngineException while making the engine is swallowed. If CalDavClient's constructor
      // throws, obj stays null, which Dispose checks for.
      try {
        syncObj = new object();
        obj = new CalDavClient(this, syncObj);
        // 60 is the DefaultValue of Timeout, whose setter makes the same call.
        obj.W(60);
      } catch (EngineException) {}

      // License paths are tried in order: the check on IEngineAccess, then a key passed in, then
      // the ASP.NET runtime path, then plain LicenseManager validation.
      if (IEngineAccess.R()) {
        rtk_pass = true;
      } else if (rtk != null) {
        this.rtk = rtk;
        // rtk_pass is set only after this call returns. If it throws, the constructor fails.
        LicenseHelper.L(98, typeof(Caldav), rtk);
        rtk_pass = true;
      } else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
        // Locking on typeof(LicenseManager) keeps threads from swapping the process-wide
        // CurrentContext at the same time.
        lock (typeof(LicenseManager)) {
          // The caller's context is restored in finally, so other code sees it again even if
          // Validate throws.
          LicenseContext saved = LicenseManager.CurrentContext;
          try {
            // CurrentContext must be set before LockContext, and UnlockContext must come before it
            // is restored. Setting CurrentContext while it is locked throws
            // InvalidOperationException.
            LicenseManager.CurrentContext = new RuntimeLicenseContext();
            LicenseManager.LockContext(licenseManagerLock);
            // The result is dropped and any exception swallowed, so this path stores no lob and
            // leaves rtk_pass false. The first method call then goes through the license call.
            LicenseManager.Validate(typeof(Caldav), this);
          } catch (Exception) {
          } finally {
            LicenseManager.UnlockContext(licenseManagerLock);
            LicenseManager.CurrentContext = saved;
          }
        }
      } else {
        // On this path Validate throws LicenseException when no license is found, so the
        // constructor fails. The License it returns is kept so Dispose can release it.
        lob = LicenseManager.Validate(typeof(Caldav), this);
      }
    }

    /// <summary>
    /// lob is set to null after disposal, so a second Dispose does not dispose it again.
    /// </summary>
    public override void Dispose() {
      try {
        if (lob != null) {
          lob.Dispose();
          lob = null;
        }
        if (obj != null) obj.Dispose();
      } finally {
        // base.Dispose runs in finally, so the control is still disposed if the License or the
        // engine throws while disposing.
        base.Dispose();
      }
    }

    [DefaultValue("")]
    [Browsable(false)]
    [Description("Runtime license key (derived automatically from the development license).")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Category("Caldav")]
    public string RuntimeLicense {
      get {
        // An empty key counts as unset and causes a new lookup.
        if (rtk != null && rtk.Length > 0) return rtk;
        try {
          // Only needed for the ref parameter. Its value is not read afterwards.
          int hresult = 0;
          rtk = LicenseHelper.b(98, typeof(Caldav), ref hresult);
        } catch (Exception) {}
        // If the lookup threw or gave null, the getter returns an empty string and rtk stays
        // unset, so the next get tries again.
        return rtk ?? String.Empty;
      }
      set {
        // Null or empty values are ignored and the previous key is kept.
        if (value != null && value.Length > 0) rtk = value;
        // This must come after the line above: "-" is first stored and then cleared here. In the
        // other order, "-" would stay as the key.
        if (value == "-") rtk = null;
      }
    }

    /// <summary>
    /// Markup is written only when there is no current HttpContext, so nothing is rendered while
    /// serving a request.
    /// </summary>
    protected override void Render(HtmlTextWriter output) {
      if (System.Web.HttpContext.Current == null) {
        output.Write(String.Format("<div style='display:inline-block;padding:4px;border:solid 1px;white-space:nowrap;'><b>{0}</b> - {1}<br/>{2}</div>", this, this.ID, "IP*Works! V9 from Example Vendor - <a href='http://www.vendor.example/'>www.vendor.example</a>."));
      }
    }

    [DefaultValue("IP*Works! V9 - www.vendor.example")]
    [Description("Information about the component. Click to visit the product web page.")]
    [ParenthesizePropertyName(true)]
    [Editor(typeof(AboutCaldavTypeEditor), typeof(UITypeEditor))]
    public string About {
      get { return "IP*Works! V9 [Build 6083]"; }
      // The value is ignored, so the designer can assign About without changing it.
      set { ; }
    }

    public delegate void OnConnectedHandler(object sender, CaldavConnectedEventArgs e);
    [Description("Fired immediately after a connection completes (or fails).")]
    public event OnConnectedHandler OnConnected;
    public delegate void OnConnectionStatusHandler(object sender, CaldavConnectionStatusEventArgs e);
    [Description("Fired to indicate changes in connection state.")]
    public event OnConnectionStatusHandler OnConnectionStatus;
    public delegate void OnDisconnectedHandler(object sender, CaldavDisconnectedEventArgs e);
    [Description("Fired when a connection is closed.")]
    public event OnDisconnectedHandler OnDisconnected;
    public delegate void OnEndTransferHandler(object sender, CaldavEndTransferEventArgs e);
    [Description("Fired when a document completes transferring.")]
    public event OnEndTransferHandler OnEndTransfer;
    public delegate void OnErrorHandler(object sender, CaldavErrorEventArgs e);
    [Description("Information about errors during data delivery.")]
    public event OnErrorHandler OnError;
    public delegate void OnEventDetailsHandler(object sender, CaldavEventDetailsEventArgs e);
    [Description("Fired for each event in a response.")]
    public event OnEventDetailsHandler OnEventDetails;
    public delegate void OnFreeBusyHandler(object sender, CaldavFreeBusyEventArgs e);
    [Description("Fired for each free/busy period in a response.")]
    public event OnFreeBusyHandler OnFreeBusy;
    public delegate void OnHeaderHandler(object sender, CaldavHeaderEventArgs e);
    [Description("Fired every time a header line comes in.")]
    public event OnHeaderHandler OnHeader;
    public delegate void OnRedirectHandler(object sender, CaldavRedirectEventArgs e);
    [Description("Fired when a redirection is received from the server.")]
    public event OnRedirectHandler OnRedirect;
    public delegate void OnSetCookieHandler(object sender, CaldavSetCookieEventArgs e);
    [Description("Fired for every cookie set by the server.")]
    public event OnSetCookieHandler OnSetCookie;
    public delegate void OnStartTransferHandler(object sender, CaldavStartTransferEventArgs e);
    [Description("Fired when a document starts transferring (after the headers).")]
    public event OnStartTransferHandler OnStartTransfer;
    public delegate void OnStatusHandler(object sender, CaldavStatusEventArgs e);
    [Description("Fired when the HTTP status line is received from the server.")]
    public event OnStatusHandler OnStatus;
    public delegate void OnTransferHandler(object sender, CaldavTransferEventArgs e);
    [Description("Fired while a document transfers (delivers document).")]
    public event OnTransferHandler OnTransfer;
    /// <summary>
    /// Each Fire method builds its args only when a handler is attached and sets Charset first. A
    /// handler's exception is not thrown back into the engine: it is passed to obj.d in an
    /// EngineException with code -1, and the method returns normally.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireConnected(int statusCode, string description) {
      if (OnConnected != null) {
        CaldavConnectedEventArgs e = new CaldavConnectedEventArgs();
        e.Charset = obj.GetCharset();
        e._StatusCode = statusCode;
        e._Description = description;
        try {
          OnConnected(this, e);
        } catch (Exception exc_event) {
          obj.d(new EngineException(exc_event, -1, "External application error: " + exc_event.Message));
        }
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireConnectionStatus(string connectionEvent, int statusCode, string description) {
      if (OnConnectionStatus != null) {
        CaldavConnectionStatusEventArgs e = new CaldavConnectionStatusEventArgs();
        e.Charset = obj.GetCharset();
        e._ConnectionEvent = connectionEvent;
        e._StatusCode = statusCode;
        e._Description = description;
        try {
          OnConnectionStatus(this, e);
        } catch (Exception exc_event) {
          obj.d(new EngineException(exc_event, -1, "External application error: " + exc_event.Message));
        }
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireDisconnected(int statusCode, string description) {
      if (OnDisconnected != null) {
        CaldavDisconnectedEventArgs e = new CaldavDisconnectedEventArgs();
        e.Charset = obj.GetCharset();
        e._StatusCode = statusCode;
        e._Description = description;
        try {
          OnDisconnected(this, e);
        } catch (Exception exc_event) {
          obj.d(new EngineException(exc_event, -1, "External application error: " + exc_event.Message));
        }
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireEndTransfer(int direction) {
      if (OnEndTransfer != null) {
        CaldavEndTransferEventArgs e = new CaldavEndTransferEventArgs();
        e.Charset = obj.GetCharset();
        e._Direction = direction;
        try {
          OnEndTransfer(this, e);
        } catch (Exception exc_event) {
          obj.d(new EngineException(exc_event, -1, "External application error: " + exc_event.Message));
        }
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description) {
      if (OnError != null) {
        CaldavErrorEventArgs e = new CaldavErrorEventArgs();
        e.Charset = obj.GetCharset();
        e._ErrorCode = errorCode;
        e._Description = description;
        try {
          OnError(this, e);
        } catch (Exception exc_event) {
          obj.d(new EngineException(exc_event, -1, "External application error: " + exc_event.Message));
        }
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireEventDetails(string resourceURI, string responseStatus, string eTag, string calendarData) {
      if (OnEventDetails != null) {
        CaldavEventDetailsEventArgs e = new CaldavEventDetailsEventArgs();
        e.Charset = obj.GetCharset();
        e._ResourceURI = resourceURI;
        e._ResponseStatus = responseStatus;
        e._ETag = eTag;
        e._CalendarData = calendarData;
        try {
          OnEventDetails(this, e);
        } catch (Exception exc_event) {
          obj.d(new EngineException(exc_event, -1, "External application error: " + exc_event.Message));
        }
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireFreeBusy(string busyType, string busyRange) {
      if (OnFreeBusy != null) {
        CaldavFreeBusyEventArgs e = new CaldavFreeBusyEventArgs();
        e.Charset = obj.GetCharset();
        e._BusyType = busyType;
        e._BusyRange = busyRange;
        try {
          OnFreeBusy(this, e);
        } catch (Exception exc_event) {
          obj.d(new EngineException(exc_event, -1, "External application error: " + exc_event.Message));
        }
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireHeader(string field, string value) {
      if (OnHeader != null) {
        CaldavHeaderEventArgs e = new CaldavHeaderEventArgs();
        e.Charset = obj.GetCharset();
        e._Field = field;
        e._Value = value;
        try {
          OnHeader(this, e);
        } catch (Exception exc_event) {
          obj.d(new EngineException(exc_event, -1, "External application error: " + exc_event.Message));
        }
      }
    }
    /// <summary>
    /// accept is a one-element in/out array. With no handler it is left untouched; with a handler,
    /// accept[0] must exist or indexing throws.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireRedirect(string location, bool[] accept) {
      if (OnRedirect != null) {
        CaldavRedirectEventArgs e = new CaldavRedirectEventArgs();
        e.Charset = obj.GetCharset();
        e._Location = location;
        e._Accept = accept[0];
        try {
          OnRedirect(this, e);
        } catch (Exception exc_event) {
          obj.d(new EngineException(exc_event, -1, "External application error: " + exc_event.Message));
        }
        // This runs after the catch, so a value the handler set before throwing still takes
        // effect.
        accept[0] = e._Accept;
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure) {
      if (OnSetCookie != null) {
        CaldavSetCookieEventArgs e = new CaldavSetCookieEventArgs();
        e.Charset = obj.GetCharset();
        e._Name = name;
        e._Value = value;
        e._Expires = expires;
        e._Domain = domain;
        e._Path = path;
        e._Secure = secure;
        try {
          OnSetCookie(this, e);
        } catch (Exception exc_event) {
          obj.d(new EngineException(exc_event, -1, "External application error: " + exc_event.Message));
        }
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireStartTransfer(int direction) {
      if (OnStartTransfer != null) {
        CaldavStartTransferEventArgs e = new CaldavStartTransferEventArgs();
        e.Charset = obj.GetCharset();
        e._Direction = direction;
        try {
          OnStartTransfer(this, e);
        } catch (Exception exc_event) {
          obj.d(new EngineException(exc_event, -1, "External application error: " + exc_event.Message));
        }
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireStatus(string HTTPVersion, int statusCode, string description) {
      if (OnStatus != null) {
        CaldavStatusEventArgs e = new CaldavStatusEventArgs();
        e.Charset = obj.GetCharset();
        e._HTTPVersion = HTTPVersion;
        e._StatusCode = statusCode;
        e._Description = description;
        try {
          OnStatus(this, e);
        } catch (Exception exc_event) {
          obj.d(new EngineException(exc_event, -1, "External application error: " + exc_event.Message));
        }
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) {
      if (OnTransfer != null) {
        CaldavTransferEventArgs e = new CaldavTransferEventArgs();
        e.Charset = obj.GetCharset();
        e._Direction = direction;
        e._BytesTransferred = bytesTransferred;
        e._PercentDone = percentDone;
        e._TextB = text;
        try {
          OnTransfer(this, e);
        } catch (Exception exc_event) {
          obj.d(new EngineException(exc_event, -1, "External application error: " + exc_event.Message));
        }
      }
    }
    public object SyncRoot {
      get { return obj.GetSyncRoot(); }
      set { obj.SetSyncRoot(value); }
    }
    [Description("The alarms of the event.")]
    public CalAlarmList Alarms {
      // Each get builds a new CalAlarmList over the engine's list. Two lists from two gets share
      // the inner list, but an item added through one does not appear in the other's Items.
      get { try { return new CalAlarmList(obj.GetParaAttachments()); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
    }
    [Description("The attendees of the event, separated by commas.")]
    [DefaultValue("")]
    public string Attendees {
      // Like every accessor below, this turns EngineException into IPWorksCaldavException with the
      // original as its cause.
      get { try { return obj.GetAttendees(); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
      set { try { obj.SetAttendees(value); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
    }
    [Description("The authentication scheme to use when server authentication is required.")]
    [DefaultValue(CaldavAuthSchemes.authBasic)]
    public CaldavAuthSchemes AuthScheme {
      get { try { return (CaldavAuthSchemes)obj.GetAuthScheme(); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
      set { try { obj.SetAuthScheme((int)value); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
    }
    [Description("The categories of the event.")]
    [DefaultValue("")]
    public string Categories {
      get { try { return obj.GetCategories(); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
      set { try { obj.SetCategories(value); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
    }
    [Description("The access classification of the event (CLASS).")]
    [DefaultValue("")]
    public string Classification {
      get { try { return obj.GetClass(); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
      set { try { obj.SetClass(value); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
    }
    [Description("When a to-do was completed.")]
    [DefaultValue("")]
    public string Completed {
      get { try { return obj.GetCompleted(); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
      set { try { obj.SetCompleted(value); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
    }
    [Description("Shows whether the component is connected.")]
    public bool Connected {
      get { try { return obj.NA(); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
      set { try { obj.es(value); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
    }
    [Description("When the event was created.")]
    [DefaultValue("")]
    public string Created {
      get { try { return obj.GetCreated(); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
      set { try { obj.SetCreated(value); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
    }
    [Description("The depth associated with the current operation.")]
    [DefaultValue(CaldavDepths.dpUnspecified)]
    public CaldavDepths Depth {
      get { try { return (CaldavDepths)obj.GetDepth(); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
      set { try { obj.SetDepth((int)value); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
    }
    [Description("The description of the event (or of the calendar, for CreateCalendar).")]
    [DefaultValue("")]
    public string Description {
      get { try { return obj.GetDescription(); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
      set { try { obj.SetDescription(value); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
    }
    [Description("The display name of the calendar made by CreateCalendar.")]
    [DefaultValue("")]
    public string DisplayName {
      get { try { return obj.GetDisplayName(); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
      set { try { obj.SetDisplayName(value); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
    }
    [Description("When a to-do is due.")]
    [DefaultValue("")]
    public string DueDate {
      get { try { return obj.GetDueDate(); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
      set { try { obj.SetDueDate(value); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
    }
    [Description("The duration of the event.")]
    [DefaultValue("")]
    public string Duration {
      get { try { return obj.GetDuration(); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
      set { try { obj.SetDuration(value); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
    }
    [Description("The ETag of the event resource.")]
    [DefaultValue("")]
    public string ETag {
      get { try { return obj.GetEtag(); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
      set { try { obj.SetEtag(value); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
    }
    [Description("When the event ends (DTEND).")]
    [DefaultValue("")]
    public string EndDate {
      get { try { return obj.GetDtEnd(); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
      set { try { obj.SetDtEnd(value); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
    }
    [Description("The type of the event.")]
    [DefaultValue(CaldavEventTypes.vEvent)]
    public CaldavEventTypes EventType {
      get { try { return (CaldavEventTypes)obj.GetEventType(); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
      set { try { obj.SetEventType((int)value); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
    }
    [Description("A set of properties related to firewall access.")]
    public Firewall Firewall {
      // A null engine firewall gives null. Otherwise every get returns a new Firewall wrapper.
      get { try { return obj.GetFirewall() == null ? null : new Firewall(obj.GetFirewall()); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
      // Setting null passes null to the engine; it does not put in an empty Firewall.
      set { try { obj.SetFirewall(value == null ? null : value.Unwrap()); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
    }
    [Description("Determines what happens when the server issues a redirect.")]
    [DefaultValue(CaldavFollowRedirects.frNever)]
    public CaldavFollowRedirects FollowRedirects {
      get { try { return (CaldavFollowRedirects)obj.GetFollowRedirects(); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
      set { try { obj.SetFollowRedirects((int)value); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
    }
    [Description("When the event was last changed.")]
    [DefaultValue("")]
    public string LastModified {
      get { try { return obj.GetLastModified(); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
      set { try { obj.SetLastModified(value); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
    }
    [Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
    [DefaultValue("")]
    public string LocalHost {
      get { try { return obj.GetLocalHost(); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
      set { try { obj.SetLocalHost(value); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
    }
    [Description("Where the event takes place.")]
    [DefaultValue("")]
    public string Location {
      get { try { return obj.GetLocation(); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
      set { try { obj.SetLocation(value); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
    }
    [Description("The owner of the lock.")]
    [DefaultValue("")]
    public string LockOwner {
      // The Lock properties call GetLockMirror on every access, so nothing is cached here.
      get { try { return obj.GetLockMirror().GetLockOwner(); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
      set { try { obj.GetLockMirror().SetLockOwner(value); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
    }
    [Description("The scope of the lock.")]
    [DefaultValue("")]
    public string LockScope {
      get { try { return obj.GetLockMirror().GetLockScope(); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
      set { try { obj.GetLockMirror().SetLockScope(value); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
    }
    [Description("The timeout of the lock in seconds (-1 for infinite).")]
    [DefaultValue(0)]
    public int LockTimeout {
      // -1 means an infinite timeout, as the description says. 0 is the default.
      get { try { return obj.GetLockMirror().GetLockTimeout(); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
      set { try { obj.GetLockMirror().SetLockTimeout(value); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
    }
    [Description("The lock string to be used when submitting operations on a locked resource.")]
    [DefaultValue("")]
    public string LockTokens {
      get { try { return obj.GetLockMirror().GetLockToken(); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
      set { try { obj.GetLockMirror().SetLockToken(value); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
    }
    [Description("The type of the lock.")]
    [DefaultValue("write")]
    public string LockType {
      get { try { return obj.GetLockMirror().GetLockType(); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
      set { try { obj.GetLockMirror().SetLockType(value); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
    }
    [Description("The organizer of the event.")]
    [DefaultValue("")]
    public string Organizer {
      get { try { return obj.GetOrganizer(); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
      set { try { obj.SetOrganizer(value); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
    }
    [Description("Other headers as determined by the user (optional).")]
    [DefaultValue("")]
    public string OtherHeaders {
      get { try { return obj.GetBaseUrl(); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
      set { try { obj.SetBaseUrl(value); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
    }
    [Description("A password if authentication is to be used.")]
    [DefaultValue("")]
    public string Password {
      get { try { return obj.GetPassword(); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
      set { try { obj.SetPassword(value); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
    }
    [Description("The priority of the event.")]
    [DefaultValue(0)]
    public int Priority {
      get { try { return obj.GetPriority(); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
      set { try { obj.SetPriority(value); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
    }
    [Description("Dates on which the event recurs (RDATE).")]
    [DefaultValue("")]
    public string RecurrenceDates {
      get { try { return obj.GetParaRecurrenceProperties().GetStreet(); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
      set { try { obj.GetParaRecurrenceProperties().SetStreet(value); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
    }
    [Description("Dates excluded from the recurrence (EXDATE), separated by commas.")]
    [DefaultValue("")]
    public string RecurrenceExceptionDates {
      get { try { return obj.GetParaRecurrenceProperties().GetCity(); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
      set { try { obj.GetParaRecurrenceProperties().SetCity(value); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
    }
    [Description("A rule for dates excluded from the recurrence (EXRULE).")]
    [DefaultValue("")]
    public string RecurrenceExceptionRule {
      get { try { return obj.GetParaRecurrenceProperties().GetRegion(); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
      set { try { obj.GetParaRecurrenceProperties().SetRegion(value); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
    }
    [Description("The instance of a recurring event this one replaces (RECURRENCE-ID).")]
    [DefaultValue("")]
    public string RecurrenceId {
      get { try { return obj.GetParaRecurrenceProperties().GetPostalCode(); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
      set { try { obj.GetParaRecurrenceProperties().SetPostalCode(value); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
    }
    [Description("The rule by which the event recurs (RRULE).")]
    [DefaultValue("")]
    public string RecurrenceRule {
      get { try { return obj.GetParaRecurrenceProperties().GetCountry(); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
      set { try { obj.GetParaRecurrenceProperties().SetCountry(value); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
    }
    [Description("The end of the alarm time range of a report.")]
    [DefaultValue("")]
    public string ReportFilterAlarmEnd {
      get { try { return obj.GetParaReportFilter().GetStart(); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
      set { try { obj.GetParaReportFilter().SetStart(value); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
    }
    [Description("The start of the alarm time range of a report.")]
    [DefaultValue("")]
    public string ReportFilterAlarmStart {
      get { try { return obj.GetParaReportFilter().GetUid(); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
      set { try { obj.GetParaReportFilter().SetUid(value); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
    }
    [Description("Text added after the filter of a report, as it is.")]
    [DefaultValue("")]
    public string ReportFilterCustomFilter {
      get { try { return obj.GetParaReportFilter().GetRecurrence(); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
      set { try { obj.GetParaReportFilter().SetRecurrence(value); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
    }
    [Description("The end of the time range of a report.")]
    [DefaultValue("")]
    public string ReportFilterEndDate {
      get { try { return obj.GetParaReportFilter().GetDescription(); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
      set { try { obj.GetParaReportFilter().SetDescription(value); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
    }
    [Description("The type of the events a report asks for.")]
    [DefaultValue(VEventTypes.vtEvent)]
    public VEventTypes ReportFilterEventType {
      get { try { return (VEventTypes)obj.GetParaReportFilter().GetEventType(); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
      set { try { obj.GetParaReportFilter().SetEventType((int)value); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
    }
    [Description("Properties the events of a report must have, as name=value pairs separated by commas.")]
    [DefaultValue("")]
    public string ReportFilterProperty {
      get { try { return obj.GetParaReportFilter().GetCategories(); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
      set { try { obj.GetParaReportFilter().SetCategories(value); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
    }
    [Description("The end of the recurrence range of a report.")]
    [DefaultValue("")]
    public string ReportFilterRecurEnd {
      get { try { return obj.GetParaReportFilter().GetSummary(); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
      set { try { obj.GetParaReportFilter().SetSummary(value); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
    }
    [Description("The start of the recurrence range of a report.")]
    [DefaultValue("")]
    public string ReportFilterRecurStart {
      get { try { return obj.GetParaReportFilter().GetEnd(); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
      set { try { obj.GetParaReportFilter().SetEnd(value); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
    }
    [Description("Whether a report returns the calendar data of the events.")]
    [DefaultValue(true)]
    public bool ReportFilterReturnCalendarData {
      get { try { return obj.GetParaReportFilter().IsEnabled(); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
      set { try { obj.GetParaReportFilter().SetEnabled(value); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
    }
    [Description("The start of the time range of a report.")]
    [DefaultValue("")]
    public string ReportFilterStartDate {
      get { try { return obj.GetParaReportFilter().GetLocation(); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
      set { try { obj.GetParaReportFilter().SetLocation(value); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
    }
    [Description("The UID of the event a report asks for.")]
    [DefaultValue("")]
    public string ReportFilterUID {
      get { try { return obj.GetParaReportFilter().GetUrl(); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
      set { try { obj.GetParaReportFilter().SetUrl(value); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
    }
    [Description("The URI (href) of the last event read from a response.")]
    public string ResourceURI {
      get { try { return obj.GetStatusPath(); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
    }
    [Description("The status of the last event read from a response.")]
    public string ResponseStatus {
      get { try { return obj.GetStatusCode(); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
    }
    [Description("The revision sequence number of the event.")]
    [DefaultValue(0)]
    public int Sequence {
      get { try { return obj.GetSequence(); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
      set { try { obj.SetSequence(value); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
    }
    [Description("When the event starts (DTSTART).")]
    [DefaultValue("")]
    public string StartDate {
      get { try { return obj.GetDtStart(); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
      set { try { obj.SetDtStart(value); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
    }
    [Description("The status of the event.")]
    [DefaultValue("")]
    public string Status {
      get { try { return obj.GetStatus(); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
      set { try { obj.SetStatus(value); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
    }
    [Description("The first line of the last server response.")]
    public string StatusLine {
      get { try { return obj.GetStatusLine(); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
    }
    [Description("The summary of the event.")]
    [DefaultValue("")]
    public string Summary {
      get { try { return obj.GetSummary(); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
      set { try { obj.SetSummary(value); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
    }
    [Description("A timeout for the component.")]
    [DefaultValue(60)]
    public int Timeout {
      // Uses the same pair of calls as the constructor, which sets 60.
      get { try { return obj.q(); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
      set { try { obj.W(value); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
    }
    [Description("When the event object was made (DTSTAMP).")]
    [DefaultValue("")]
    public string Timestamp {
      get { try { return obj.GetDtStamp(); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
      set { try { obj.SetDtStamp(value); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
    }
    [Description("The time zone of the calendar.")]
    public CalTimezone Timezone {
      // Wraps the engine's current time zone without copying it, so setting properties on the
      // result changes the component.
      get { try { return new CalTimezone(obj.GetParaTimeZones()); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
      // Setting null puts in a new empty VTimeZone rather than null.
      set { try { obj.SetParaTimeZones(value == null ? new VTimeZone() : value.Unwrap()); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
    }
    [Description("The contents of the last response from the server.")]
    public string TransferredData {
      // Decodes the current body with the charset current at the moment of reading, so each get
      // reflects the latest response.
      get { try { return TextDecoder.Decode(obj.GetResponseBody(), obj.GetCharset()); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
    }
    [Description("The contents of the last response from the server.")]
    public byte[] TransferredDataB {
      // Returns the engine's body as GetResponseBody gives it, with no decoding.
      get { try { return obj.GetResponseBody(); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
    }
    [Description("The full set of headers as received from the server.")]
    public string TransferredHeaders {
      get { try { return obj.GetResponseHeaders(); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
    }
    [Description("Whether the event blocks time (TRANSP).")]
    [DefaultValue("")]
    public string Transparency {
      get { try { return obj.GetTransp(); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
      set { try { obj.SetTransp(value); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
    }
    [Description("The unique identifier of the event.")]
    [DefaultValue("")]
    public string UID {
      get { try { return obj.GetUid(); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
      set { try { obj.SetUid(value); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
    }
    [Description("A user name if authentication is to be used.")]
    [DefaultValue("")]
    public string User {
      get { try { return obj.GetUserName(); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
      set { try { obj.SetUserName(value); } catch (EngineException e) { throw new IPWorksCaldavException(e); } }
    }
    [Description("Adds a cookie and the corresponding value to the outgoing request headers.")]
    public void AddCookie(string cookieName, string cookieValue) {
      // Every public method starts this way. When the constructor did not set rtk_pass, the
      // license call runs on the first method call, with rtk possibly null. If it throws, rtk_pass
      // stays false and the next call tries again.
      if (!rtk_pass) {
        LicenseHelper.L(98, typeof(Caldav), rtk);
        rtk_pass = true;
      }
      try { obj.SetSetProperty(cookieName, cookieValue); } catch (EngineException e) { throw new IPWorksCaldavException(e); }
    }
    [Description("Adds a property of its own to the event.")]
    public void AddCustomProperty(string varName, string varValue) {
      if (!rtk_pass) {
        LicenseHelper.L(98, typeof(Caldav), rtk);
        rtk_pass = true;
      }
      try { obj.SetAddCustomProperty(varName, varValue); } catch (EngineException e) { throw new IPWorksCaldavException(e); }
    }
    [Description("Sets or retrieves a configuration setting.")]
    public string Config(string configurationString) {
      // Config runs the same license call before reading or writing a setting, so it can throw on
      // an unlicensed instance before obj is touched.
      if (!rtk_pass) {
        LicenseHelper.L(98, typeof(Caldav), rtk);
        rtk_pass = true;
      }
      try { return obj.Config(configurationString); } catch (EngineException e) { throw new IPWorksCaldavException(e); }
    }
    [Description("Creates a calendar collection (MKCALENDAR).")]
    public void CreateCalendar(string resourceURI) {
      if (!rtk_pass) {
        LicenseHelper.L(98, typeof(Caldav), rtk);
        rtk_pass = true;
      }
      try { obj.MkCalendar(resourceURI); } catch (EngineException e) { throw new IPWorksCaldavException(e); }
    }
    [Description("Deletes an event.")]
    public void DeleteEvent(string resourceURI) {
      if (!rtk_pass) {
        LicenseHelper.L(98, typeof(Caldav), rtk);
        rtk_pass = true;
      }
      try { obj.SendRequest(resourceURI); } catch (EngineException e) { throw new IPWorksCaldavException(e); }
    }
    [Description("Processes events from the internal message queue.")]
    public void DoEvents() {
      // DoEvents and Interrupt also run the license call first. On an instance that has not yet
      // passed, Interrupt can therefore throw before reaching obj.
      if (!rtk_pass) {
        LicenseHelper.L(98, typeof(Caldav), rtk);
        rtk_pass = true;
      }
      try { obj.DoEvents(); } catch (EngineException e) { throw new IPWorksCaldavException(e); }
    }
    [Description("Returns the event as iCalendar text with METHOD:REQUEST.")]
    public string ExportICS() {
      if (!rtk_pass) {
        LicenseHelper.L(98, typeof(Caldav), rtk);
        rtk_pass = true;
      }
      try { return obj.ExportCalendar(); } catch (EngineException e) { throw new IPWorksCaldavException(e); }
    }
    [Description("Asks the server which options a resource supports (OPTIONS).")]
    public void GetCalendarOptions(string resourceURI) {
      if (!rtk_pass) {
        LicenseHelper.L(98, typeof(Caldav), rtk);
        rtk_pass = true;
      }
      try { obj.Options(resourceURI); } catch (EngineException e) { throw new IPWorksCaldavException(e); }
    }
    [Description("Reports the events of a calendar that match ReportFilter; EventDetails fires for each.")]
    public void GetCalendarReport(string resourceURI) {
      if (!rtk_pass) {
        LicenseHelper.L(98, typeof(Caldav), rtk);
        rtk_pass = true;
      }
      try { obj.CalendarQuery(resourceURI); } catch (EngineException e) { throw new IPWorksCaldavException(e); }
    }
    [Description("Gets an event.")]
    public void GetEvent(string resourceURI) {
      if (!rtk_pass) {
        LicenseHelper.L(98, typeof(Caldav), rtk);
        rtk_pass = true;
      }
      try { obj.GetCalendar(resourceURI); } catch (EngineException e) { throw new IPWorksCaldavException(e); }
    }
    [Description("Reports free and busy time of a calendar; FreeBusy fires for each period.")]
    public void GetFreeBusyReport(string resourceURI) {
      if (!rtk_pass) {
        LicenseHelper.L(98, typeof(Caldav), rtk);
        rtk_pass = true;
      }
      try { obj.FreeBusyQuery(resourceURI); } catch (EngineException e) { throw new IPWorksCaldavException(e); }
    }
    [Description("Reads an event from iCalendar text.")]
    public void ImportICS(string calendarData) {
      if (!rtk_pass) {
        LicenseHelper.L(98, typeof(Caldav), rtk);
        rtk_pass = true;
      }
      // Only EngineException from parsing is converted. Any other exception from ImportCalendar
      // reaches the caller unchanged.
      try { obj.ImportCalendar(calendarData); } catch (EngineException e) { throw new IPWorksCaldavException(e); }
    }
    [Description("Interrupt the current method.")]
    public void Interrupt() {
      if (!rtk_pass) {
        LicenseHelper.L(98, typeof(Caldav), rtk);
        rtk_pass = true;
      }
      try { obj.Interrupt(); } catch (EngineException e) { throw new IPWorksCaldavException(e); }
    }
    [Description("Obtains a lock on a calendar or event.")]
    public void LockCalendar(string resourceURI) {
      if (!rtk_pass) {
        LicenseHelper.L(98, typeof(Caldav), rtk);
        rtk_pass = true;
      }
      try { obj.PostXmlResponse(resourceURI); } catch (EngineException e) { throw new IPWorksCaldavException(e); }
    }
    [Description("Moves an event.")]
    public void MoveEvent(string sourceResourceURI, string destinationResourceURI) {
      if (!rtk_pass) {
        LicenseHelper.L(98, typeof(Caldav), rtk);
        rtk_pass = true;
      }
      try { obj.SetParseEventProperty(sourceResourceURI, destinationResourceURI); } catch (EngineException e) { throw new IPWorksCaldavException(e); }
    }
    [Description("Puts the event to the server.")]
    public void PutEvent(string resourceURI) {
      if (!rtk_pass) {
        LicenseHelper.L(98, typeof(Caldav), rtk);
        rtk_pass = true;
      }
      try { obj.PutCalendar(resourceURI); } catch (EngineException e) { throw new IPWorksCaldavException(e); }
    }
    [Description("Reset the component.")]
    public void Reset() {
      if (!rtk_pass) {
        LicenseHelper.L(98, typeof(Caldav), rtk);
        rtk_pass = true;
      }
      try { obj.Initialize(); } catch (EngineException e) { throw new IPWorksCaldavException(e); }
    }
    [Description("Removes a lock from a calendar or event.")]
    public void UnLockCalendar(string resourceURI) {
      if (!rtk_pass) {
        LicenseHelper.L(98, typeof(Caldav), rtk);
        rtk_pass = true;
      }
      try { obj.PostXmlRequest(resourceURI); } catch (EngineException e) { throw new IPWorksCaldavException(e); }
    }
  }
}
