namespace nsoftware.IPWorks {
  using System;
  using System.ComponentModel;
  using System.Drawing.Design;
  using System.Web.UI;
  using global::Xmpp;
  /// <summary>
  /// Event argument classes expose read-only values to handlers. Only
  /// WebuploadRedirectEventArgs.Accept is writable. The backing fields are internal so that only
  /// the component fills them.
  /// </summary>
  public class WebuploadConnectedEventArgs : EventArgs {
    public int StatusCode {
      get { return _StatusCode; }
    }
    internal int _StatusCode;
    public string Description {
      get { return _Description; }
    }
    internal string _Description;
    internal string Charset = null;
  }
  public class WebuploadConnectionStatusEventArgs : EventArgs {
    public string ConnectionEvent {
      get { return _ConnectionEvent; }
    }
    internal string _ConnectionEvent;
    public int StatusCode {
      get { return _StatusCode; }
    }
    internal int _StatusCode;
    public string Description {
      get { return _Description; }
    }
    internal string _Description;
    internal string Charset = null;
  }
  public class WebuploadDisconnectedEventArgs : EventArgs {
    public int StatusCode {
      get { return _StatusCode; }
    }
    internal int _StatusCode;
    public string Description {
      get { return _Description; }
    }
    internal string _Description;
    internal string Charset = null;
  }
  public class WebuploadEndTransferEventArgs : EventArgs {
    public int Direction {
      get { return _Direction; }
    }
    internal int _Direction;
    internal string Charset = null;
  }
  public class WebuploadErrorEventArgs : EventArgs {
    public int ErrorCode {
      get { return _ErrorCode; }
    }
    internal int _ErrorCode;
    public string Description {
      get { return _Description; }
    }
    internal string _Description;
    internal string Charset = null;
  }
  public class WebuploadHeaderEventArgs : EventArgs {
    public string Field {
      get { return _Field; }
    }
    internal string _Field;
    public string Value {
      get { return _Value; }
    }
    internal string _Value;
    internal string Charset = null;
  }
  public class WebuploadRedirectEventArgs : EventArgs {
    public string Location {
      get { return _Location; }
    }
    internal string _Location;
    public bool Accept {
      get { return _Accept; }
      set { _Accept = value; }
    }
    /// <summary>
    /// Starts false, but FireRedirect overwrites it with the caller's accept[0] before the handler
    /// runs.
    /// </summary>
    internal bool _Accept = false;
    internal string Charset = null;
  }
  public class WebuploadSetCookieEventArgs : EventArgs {
    public string Name {
      get { return _Name; }
    }
    internal string _Name;
    public string Value {
      get { return _Value; }
    }
    internal string _Value;
    public string Expires {
      get { return _Expires; }
    }
    internal string _Expires;
    public string Domain {
      get { return _Domain; }
    }
    internal string _Domain;
    public string Path {
      get { return _Path; }
    }
    internal string _Path;
    public bool Secure {
      get { return _Secure; }
    }
    internal bool _Secure;
    internal string Charset = null;
  }
  public class WebuploadStartTransferEventArgs : EventArgs {
    public int Direction {
      get { return _Direction; }
    }
    internal int _Direction;
    internal string Charset = null;
  }
  public class WebuploadStatusEventArgs : EventArgs {
    public string HTTPVersion {
      get { return _HTTPVersion; }
    }
    internal string _HTTPVersion;
    public int StatusCode {
      get { return _StatusCode; }
    }
    internal int _StatusCode;
    public string Description {
      get { return _Description; }
    }
    internal string _Description;
    internal string Charset = null;
  }
  public class WebuploadTransferEventArgs : EventArgs {
    public int Direction {
      get { return _Direction; }
    }
    internal int _Direction;
    public long BytesTransferred {
      get { return _BytesTransferred; }
    }
    internal long _BytesTransferred;
    public int PercentDone {
      get { return _PercentDone; }
    }
    internal int _PercentDone;
    /// <summary>
    /// Returns the same array passed to FireTransfer, not a copy. It may be null.
    /// </summary>
    public byte[] TextB {
      get { return _TextB; }
    }
    public string Text {
      // Decodes on each read, using the Charset captured when the event was fired.
      get { return TextDecoder.Decode(_TextB, Charset); }
    }
    internal byte[] _TextB = null;
    internal string Charset = null;
  }
  public class WebuploadUploadProgressEventArgs : EventArgs {
    public int PercentDone {
      get { return _PercentDone; }
    }
    internal int _PercentDone;
    internal string Charset = null;
  }
  [DefaultEvent("OnTransfer")]
  [LicenseProvider(typeof(WebuploadExtraValues))]
  public class Webupload : Control, IUploadEvents {
    /// <summary>
    /// Returns null both when there is no current request and when reading HttpContext.Current
    /// throws. The constructor therefore treats either case as "not hosted in a web request".
    /// </summary>
    private static object GetHttpContext() {
      try {
        return System.Web.HttpContext.Current;
      } catch {
        return null;
      }
    }

    private static readonly object licenseManagerLock = new object();
    private MultipartFormUploader obj;
    private object syncObj;
    private string rtk;
    private License lob;
    bool rtk_pass = false;

    public Webupload() : this(null, null) {}
    public Webupload(string rtk) : this(null, rtk) {}
    public Webupload(IContainer container) : this(container, null) {}

    public Webupload(IContainer container, string rtk) {
      if (container != null)
        container.Add(this);
      try {
        syncObj = new object();
        obj = new MultipartFormUploader(this, syncObj);
        // Sets the timeout to 60, matching the DefaultValue on Timeout.
        obj.W(60);
      } catch (EngineException) {}

      // The branches are tried in order: engine access, then an explicit key, then a live web
      // request at runtime, then plain LicenseManager validation. Only the first two set rtk_pass.
      // The other two leave the check to the first method call.
      if (IEngineAccess.R()) {
        rtk_pass = true;
      } else if (rtk != null) {
        this.rtk = rtk;
        LicenseHelper.L(51, typeof(Webupload), rtk);
        rtk_pass = true;
      } else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
        // Validation here runs under a RuntimeLicenseContext while LicenseManager is locked, so no
        // other thread sees the swapped context. The finally block unlocks with the same lock
        // object and then restores the saved context, even when Validate throws. Any exception
        // from Validate is dropped, so lob stays null and rtk_pass stays false on this path.
        lock (typeof(LicenseManager)) {
          LicenseContext saved = LicenseManager.CurrentContext;
          try {
            LicenseManager.CurrentContext = new RuntimeLicenseContext();
            LicenseManager.LockContext(licenseManagerLock);
            LicenseManager.Validate(typeof(Webupload), this);
          } catch (Exception) {
          } finally {
            LicenseManager.UnlockContext(licenseManagerLock);
            LicenseManager.CurrentContext = saved;
          }
        }
      } else {
        lob = LicenseManager.Validate(typeof(Webupload), this);
      }
    }

    /// <summary>
    /// lob is disposed and nulled, so a second Dispose does not release it again. base.Dispose runs
    /// in finally even if either release throws.
    /// </summary>
    public override void Dispose() {
      try {
        if (lob != null) {
          lob.Dispose();
          lob = null;
        }
        if (obj != null) obj.Dispose();
      } finally {
        base.Dispose();
      }
    }

    [DefaultValue("")]
    [Browsable(false)]
    [Description("Runtime license key (derived automatically from the development license).")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Category("Webupload")]
    public string RuntimeLicense {
      get {
        // A non-empty key is cached and returned unchanged. Otherwise the key is derived again on
        // every read. If that derivation throws, or yields null, the getter returns an empty
        // string, never null.
        if (rtk != null && rtk.Length > 0) return rtk;
        try {
          int hresult = 0;
          rtk = LicenseHelper.b(51, typeof(Webupload), ref hresult);
        } catch (Exception) {}
        return rtk ?? String.Empty;
      }
      set {
        // Null or empty values are ignored. The value "-" first passes this test (length 1), so
        // rtk becomes "-", and then the next line clears it to null. The getter will then derive
        // the key again.
        if (value != null && value.Length > 0) rtk = value;
        if (value == "-") rtk = null;
      }
    }

    protected override void Render(HtmlTextWriter output) {
      // Writes a placeholder box only when there is no current request, which is the case on a
      // design surface. During a live request the control renders no markup.
      if (System.Web.HttpContext.Current == null) {
        output.Write(String.Format("<div style='display:inline-block;padding:4px;border:solid 1px;white-space:nowrap;'><b>{0}</b> - {1}<br/>{2}</div>", this, this.ID, "IP*Works! V9 from Example Vendor - <a href='http://www.vendor.example/'>www.vendor.example</a>."));
      }
    }

    [DefaultValue("IP*Works! V9 - www.vendor.example")]
    [Description("Information about the component. Click to visit the product web page.")]
    [ParenthesizePropertyName(true)]
    [Editor(typeof(AboutWebuploadTypeEditor), typeof(UITypeEditor))]
    public string About {
      // Always the fixed build string. The setter discards any value.
      get { return "IP*Works! V9 [Build 6083]"; }
      set { ; }
    }

    public delegate void OnConnectedHandler(object sender, WebuploadConnectedEventArgs e);
    [Description("Fired immediately after a connection completes (or fails).")]
    public event OnConnectedHandler OnConnected;
    public delegate void OnConnectionStatusHandler(object sender, WebuploadConnectionStatusEventArgs e);
    [Description("Fired to indicate changes in connection state.")]
    public event OnConnectionStatusHandler OnConnectionStatus;
    public delegate void OnDisconnectedHandler(object sender, WebuploadDisconnectedEventArgs e);
    [Description("Fired when a connection is closed.")]
    public event OnDisconnectedHandler OnDisconnected;
    public delegate void OnEndTransferHandler(object sender, WebuploadEndTransferEventArgs e);
    [Description("Fired when a document completes transferring.")]
    public event OnEndTransferHandler OnEndTransfer;
    public delegate void OnErrorHandler(object sender, WebuploadErrorEventArgs e);
    [Description("Information about errors during data delivery.")]
    public event OnErrorHandler OnError;
    public delegate void OnHeaderHandler(object sender, WebuploadHeaderEventArgs e);
    [Description("Fired every time a header line comes in.")]
    public event OnHeaderHandler OnHeader;
    public delegate void OnRedirectHandler(object sender, WebuploadRedirectEventArgs e);
    [Description("Fired when a redirection is received from the server.")]
    public event OnRedirectHandler OnRedirect;
    public delegate void OnSetCookieHandler(object sender, WebuploadSetCookieEventArgs e);
    [Description("Fired for every cookie set by the server.")]
    public event OnSetCookieHandler OnSetCookie;
    public delegate void OnStartTransferHandler(object sender, WebuploadStartTransferEventArgs e);
    [Description("Fired when a document starts transferring (after the headers).")]
    public event OnStartTransferHandler OnStartTransfer;
    public delegate void OnStatusHandler(object sender, WebuploadStatusEventArgs e);
    [Description("Fired when the HTTP status line is received from the server.")]
    public event OnStatusHandler OnStatus;
    public delegate void OnTransferHandler(object sender, WebuploadTransferEventArgs e);
    [Description("Fired while a document transfers (delivers document).")]
    public event OnTransferHandler OnTransfer;
    public delegate void OnUploadProgressHandler(object sender, WebuploadUploadProgressEventArgs e);
    [Description("Fired as progress is made while uploading.")]
    public event OnUploadProgressHandler OnUploadProgress;
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireConnected(int statusCode, string description) {
      // Args are built only when a handler is attached. Charset is captured now so that text
      // properties decode with the charset current at fire time. A handler exception does not
      // reach the caller. It is wrapped with code -1 and handed to obj.d. Every Fire method below
      // follows this pattern.
      if (OnConnected != null) {
        WebuploadConnectedEventArgs e = new WebuploadConnectedEventArgs();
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
        WebuploadConnectionStatusEventArgs e = new WebuploadConnectionStatusEventArgs();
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
        WebuploadDisconnectedEventArgs e = new WebuploadDisconnectedEventArgs();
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
        WebuploadEndTransferEventArgs e = new WebuploadEndTransferEventArgs();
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
        WebuploadErrorEventArgs e = new WebuploadErrorEventArgs();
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
    public void FireHeader(string field, string value) {
      if (OnHeader != null) {
        WebuploadHeaderEventArgs e = new WebuploadHeaderEventArgs();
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
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireRedirect(string location, bool[] accept) {
      if (OnRedirect != null) {
        WebuploadRedirectEventArgs e = new WebuploadRedirectEventArgs();
        e.Charset = obj.GetCharset();
        e._Location = location;
        e._Accept = accept[0];
        try {
          OnRedirect(this, e);
        } catch (Exception exc_event) {
          obj.d(new EngineException(exc_event, -1, "External application error: " + exc_event.Message));
        }
        // The handler's choice is copied back even when the handler threw, because this runs after
        // the catch.
        accept[0] = e._Accept;
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure) {
      if (OnSetCookie != null) {
        WebuploadSetCookieEventArgs e = new WebuploadSetCookieEventArgs();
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
        WebuploadStartTransferEventArgs e = new WebuploadStartTransferEventArgs();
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
        WebuploadStatusEventArgs e = new WebuploadStatusEventArgs();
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
        WebuploadTransferEventArgs e = new WebuploadTransferEventArgs();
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
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireUploadProgress(int percentDone) {
      if (OnUploadProgress != null) {
        WebuploadUploadProgressEventArgs e = new WebuploadUploadProgressEventArgs();
        e.Charset = obj.GetCharset();
        e._PercentDone = percentDone;
        try {
          OnUploadProgress(this, e);
        } catch (Exception exc_event) {
          obj.d(new EngineException(exc_event, -1, "External application error: " + exc_event.Message));
        }
      }
    }
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    public object SyncRoot {
      get { return obj.GetSyncRoot(); }
      set { obj.SetSyncRoot(value); }
    }
    [DefaultValue(WebuploadAuthSchemes.authBasic)]
    [Category("Webupload")]
    [Description("The authentication scheme to use when server authorization is required.")]
    public WebuploadAuthSchemes AuthScheme {
      // Only EngineException is translated into IPWorksWebuploadException. Any other exception
      // type propagates unchanged. Every property and method below follows the same rule.
      get {
        try {
          return (WebuploadAuthSchemes)obj.GetAuthScheme();
        } catch (EngineException e) {
          throw new IPWorksWebuploadException(e);
        }
      }
      set {
        try {
          obj.SetAuthScheme((int)value);
        } catch (EngineException e) {
          throw new IPWorksWebuploadException(e);
        }
      }
    }
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("Webupload")]
    [Description("Shows whether the component is connected.")]
    public bool Connected {
      get {
        try {
          return obj.NA();
        } catch (EngineException e) {
          throw new IPWorksWebuploadException(e);
        }
      }
      set {
        try {
          obj.es(value);
        } catch (EngineException e) {
          throw new IPWorksWebuploadException(e);
        }
      }
    }
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("Webupload")]
    [Description("The files to upload.")]
    public FileVarList Files {
      get {
        try {
          // A new wrapper is created on each read.
          return new FileVarList(obj.GetFiles(), false);
        } catch (EngineException e) {
          throw new IPWorksWebuploadException(e);
        }
      }
    }
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("Webupload")]
    [Description("A set of properties related to firewall access.")]
    public Firewall Firewall {
      get {
        try {
          // A null engine firewall reads as null, and assigning null passes null through.
          // Otherwise each read creates a new wrapper.
          return obj.GetFirewall() == null ? null : new Firewall(obj.GetFirewall());
        } catch (EngineException e) {
          throw new IPWorksWebuploadException(e);
        }
      }
      set {
        try {
          obj.SetFirewall(value == null ? null : value.Unwrap());
        } catch (EngineException e) {
          throw new IPWorksWebuploadException(e);
        }
      }
    }
    [DefaultValue(WebuploadFollowRedirects.frNever)]
    [Category("Webupload")]
    [Description("Determines what happens when the server issues a redirect.")]
    public WebuploadFollowRedirects FollowRedirects {
      get {
        try {
          return (WebuploadFollowRedirects)obj.GetFollowRedirects();
        } catch (EngineException e) {
          throw new IPWorksWebuploadException(e);
        }
      }
      set {
        try {
          obj.SetFollowRedirects((int)value);
        } catch (EngineException e) {
          throw new IPWorksWebuploadException(e);
        }
      }
    }
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("Webupload")]
    [Description("The form variables sent with the files.")]
    public FormVarList FormVars {
      get {
        try {
          return new FormVarList(obj.GetFormVars(), false);
        } catch (EngineException e) {
          throw new IPWorksWebuploadException(e);
        }
      }
    }
    [DefaultValue("")]
    [Category("Webupload")]
    [Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
    public string LocalHost {
      get {
        try {
          return obj.GetLocalHost();
        } catch (EngineException e) {
          throw new IPWorksWebuploadException(e);
        }
      }
      set {
        try {
          obj.SetLocalHost(value);
        } catch (EngineException e) {
          throw new IPWorksWebuploadException(e);
        }
      }
    }
    [DefaultValue("")]
    [Category("Webupload")]
    [Description("Other headers as determined by the user (optional).")]
    public string OtherHeaders {
      get {
        try {
          return obj.GetOtherHeaders();
        } catch (EngineException e) {
          throw new IPWorksWebuploadException(e);
        }
      }
      set {
        try {
          obj.SetOtherHeaders(value);
        } catch (EngineException e) {
          throw new IPWorksWebuploadException(e);
        }
      }
    }
    [DefaultValue("")]
    [Category("Webupload")]
    [Description("A password if authentication is to be used.")]
    public string Password {
      get {
        try {
          return obj.GetPassword();
        } catch (EngineException e) {
          throw new IPWorksWebuploadException(e);
        }
      }
      set {
        try {
          obj.KB(value);
        } catch (EngineException e) {
          throw new IPWorksWebuploadException(e);
        }
      }
    }
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("Webupload")]
    [Description("The first line of the last server response.")]
    public string StatusLine {
      get {
        try {
          return obj.GetStatusLine();
        } catch (EngineException e) {
          throw new IPWorksWebuploadException(e);
        }
      }
    }
    [DefaultValue(60)]
    [Category("Webupload")]
    [Description("A timeout for the component.")]
    public int Timeout {
      get {
        try {
          return obj.q();
        } catch (EngineException e) {
          throw new IPWorksWebuploadException(e);
        }
      }
      set {
        try {
          obj.W(value);
        } catch (EngineException e) {
          throw new IPWorksWebuploadException(e);
        }
      }
    }
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("Webupload")]
    [Description("The contents of the last response from the server.")]
    public string TransferredData {
      get {
        try {
          // Decodes the same bytes that TransferredDataB returns, using the component's current
          // charset.
          return TextDecoder.Decode(obj.GetResponseBody(), obj.GetCharset());
        } catch (EngineException e) {
          throw new IPWorksWebuploadException(e);
        }
      }
    }
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("Webupload")]
    [Description("The contents of the last response from the server.")]
    public byte[] TransferredDataB {
      get {
        try {
          return obj.GetResponseBody();
        } catch (EngineException e) {
          throw new IPWorksWebuploadException(e);
        }
      }
    }
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("Webupload")]
    [Description("The full set of headers as received from the server.")]
    public string TransferredHeaders {
      get {
        try {
          return obj.GetResponseHeaders();
        } catch (EngineException e) {
          throw new IPWorksWebuploadException(e);
        }
      }
    }
    [DefaultValue("")]
    [Category("Webupload")]
    [Description("The URL to which the request is sent.")]
    public string URL {
      get {
        try {
          return obj.S();
        } catch (EngineException e) {
          throw new IPWorksWebuploadException(e);
        }
      }
      set {
        try {
          obj.SetUrl(value);
        } catch (EngineException e) {
          throw new IPWorksWebuploadException(e);
        }
      }
    }
    [DefaultValue("")]
    [Category("Webupload")]
    [Description("A user name if authentication is to be used.")]
    public string User {
      get {
        try {
          return obj.GetUser();
        } catch (EngineException e) {
          throw new IPWorksWebuploadException(e);
        }
      }
      set {
        try {
          obj.yZ(value);
        } catch (EngineException e) {
          throw new IPWorksWebuploadException(e);
        }
      }
    }
    public void AddCookie(string cookieName, string cookieValue) {
      // Deferred license check for instances whose constructor left rtk_pass false. It passes rtk,
      // which may be null. If L throws, rtk_pass stays false and the next call checks again. After
      // one success, later calls skip it. The same guard opens every public method below.
      if (!rtk_pass) {
        LicenseHelper.L(51, typeof(Webupload), rtk);
        rtk_pass = true;
      }
      try {
        obj.E(cookieName, cookieValue);
      } catch (EngineException e) {
        throw new IPWorksWebuploadException(e);
      }
    }
    public void AddFileVar(string fileVar, string fileName) {
      if (!rtk_pass) {
        LicenseHelper.L(51, typeof(Webupload), rtk);
        rtk_pass = true;
      }
      try {
        obj.AddFile(fileVar, fileName);
      } catch (EngineException e) {
        throw new IPWorksWebuploadException(e);
      }
    }
    public void AddFormVar(string varName, string varValue) {
      if (!rtk_pass) {
        LicenseHelper.L(51, typeof(Webupload), rtk);
        rtk_pass = true;
      }
      try {
        obj.AddFormVar(varName, varValue);
      } catch (EngineException e) {
        throw new IPWorksWebuploadException(e);
      }
    }
    public string Config(string configurationString) {
      if (!rtk_pass) {
        LicenseHelper.L(51, typeof(Webupload), rtk);
        rtk_pass = true;
      }
      try {
        return obj.Config(configurationString);
      } catch (EngineException e) {
        throw new IPWorksWebuploadException(e);
      }
    }
    public void DoEvents() {
      if (!rtk_pass) {
        LicenseHelper.L(51, typeof(Webupload), rtk);
        rtk_pass = true;
      }
      try {
        obj.SendUrlEncoded();
      } catch (EngineException e) {
        throw new IPWorksWebuploadException(e);
      }
    }
    public void Interrupt() {
      if (!rtk_pass) {
        LicenseHelper.L(51, typeof(Webupload), rtk);
        rtk_pass = true;
      }
      try {
        obj.Interrupt();
      } catch (EngineException e) {
        throw new IPWorksWebuploadException(e);
      }
    }
    public void Reset() {
      if (!rtk_pass) {
        LicenseHelper.L(51, typeof(Webupload), rtk);
        rtk_pass = true;
      }
      try {
        obj.SendRaw();
      } catch (EngineException e) {
        throw new IPWorksWebuploadException(e);
      }
    }
    public void Upload() {
      if (!rtk_pass) {
        LicenseHelper.L(51, typeof(Webupload), rtk);
        rtk_pass = true;
      }
      try {
        obj.SendMultipart();
      } catch (EngineException e) {
        throw new IPWorksWebuploadException(e);
      }
    }
    public void UploadTo(string URL) {
      if (!rtk_pass) {
        LicenseHelper.L(51, typeof(Webupload), rtk);
        rtk_pass = true;
      }
      try {
        obj.SendMultipartTo(URL);
      } catch (EngineException e) {
        throw new IPWorksWebuploadException(e);
      }
    }
  }
  /// <summary>
  /// Public exception type for this component. The internal constructor wraps engine errors, so
  /// only the component raises it from an EngineException.
  /// </summary>
  [Serializable]
  public class IPWorksWebuploadException : IPWorksException {
    public IPWorksWebuploadException() {}
    public IPWorksWebuploadException(string msg) : base(msg) {}
    public IPWorksWebuploadException(string msg, Exception e) : base(msg, e) {}
    protected IPWorksWebuploadException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) {}
    /// <summary>
    /// Adds no state of its own and defers entirely to the base class for serialization.
    /// </summary>
    [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter=true)]
    public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
      base.GetObjectData(info, context);
    }
    internal IPWorksWebuploadException(EngineException e) : base(e) {}
  }
}
