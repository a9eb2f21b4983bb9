namespace nsoftware.IPWorks {
  using System;
  using System.ComponentModel;
  using System.Drawing.Design;
  using System.IO;
  using System.Web.UI;
  using global::Xmpp;
  /// <summary>
  /// The designer wires OnDirList by default. LicenseManager.Validate looks for this type's license
  /// through the provider named here.
  /// </summary>
  [DefaultEvent("OnDirList")]
  [LicenseProvider(typeof(WebdavExtraValues))]
  public class Webdav : Control, IWebDavEvents {
    /// <summary>
    /// Any failure while reading HttpContext.Current counts as running outside a web request.
    /// </summary>
    private static object GetHttpContext() {
      try {
        return System.Web.HttpContext.Current;
      } catch {
        return null;
      }
    }

    /// <summary>
    /// Shared by every instance. LockContext and UnlockContext must receive the same object, so it
    /// is static and never replaced.
    /// </summary>
    private static readonly object licenseManagerLock = new object();
    private WebDavResource obj;
    private object syncObj;
    private string rtk;
    private License lob;
    bool rtk_pass = false;

    public Webdav() : this(null, null) {}
    public Webdav(string rtk) : this(null, rtk) {}
    public Webdav(IContainer container) : this(container, null) {}

    public Webdav(IContainer container, string rtk) {
      if (container != null)
        container.Add(this);
      try {
        // The engine is given this object when it is created. SyncRoot can later read or replace
        // the engine's sync root.
        syncObj = new object();
        obj = new WebDavResource(this, syncObj);
        // Same value as the [DefaultValue(60)] on Timeout, whose setter makes the same call.
        obj.W(60);
      } catch (EngineException) {}

      // Checks run in order and the first branch that applies wins. Only the first two branches
      // set rtk_pass, so in the other two the first method call runs the key check again.
      if (IEngineAccess.R()) {
        rtk_pass = true;
      } else if (rtk != null) {
        this.rtk = rtk;
        LicenseHelper.L(57, typeof(Webdav), rtk);
        rtk_pass = true;
      } else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
        // CurrentContext is process-wide. This lock stops two instances from interleaving their
        // swap and restore.
        lock (typeof(LicenseManager)) {
          LicenseContext saved = LicenseManager.CurrentContext;
          try {
            LicenseManager.CurrentContext = new RuntimeLicenseContext();
            // While locked, other code cannot replace the context during Validate.
            LicenseManager.LockContext(licenseManagerLock);
            LicenseManager.Validate(typeof(Webdav), this);
          } catch (Exception) {
          } finally {
            // Unlock has to come first, because setting CurrentContext while it is locked throws
            // InvalidOperationException.
            LicenseManager.UnlockContext(licenseManagerLock);
            LicenseManager.CurrentContext = saved;
          }
        }
      } else {
        // Outside a web request, Validate throws LicenseException when no valid license exists, so
        // the constructor fails. The license it returns is kept and released in Dispose.
        lob = LicenseManager.Validate(typeof(Webdav), this);
      }
    }

    /// <summary>
    /// base.Dispose sits in the finally, so the control is disposed even if releasing the license
    /// or the engine throws.
    /// </summary>
    public override void Dispose() {
      try {
        if (lob != null) {
          lob.Dispose();
          lob = null;
        }
        // obj is null if engine creation threw in the constructor.
        if (obj != null) obj.Dispose();
      } finally {
        base.Dispose();
      }
    }

    [DefaultValue("")]
    [Browsable(false)]
    [Description("Runtime license key (derived automatically from the development license).")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Category("Webdav")]
    public string RuntimeLicense {
      get {
        // A non-empty key, whether set or derived earlier, is returned without deriving it again.
        if (rtk != null && rtk.Length > 0) return rtk;
        try {
          int hresult = 0;
          // The result is cached in rtk. If the call throws or yields null, the getter returns
          // String.Empty and tries again on the next read.
          rtk = LicenseHelper.b(57, typeof(Webdav), ref hresult);
        } catch (Exception) {}
        return rtk ?? String.Empty;
      }
      set {
        // Null or empty values are ignored and keep the current key. "-" is stored first and then
        // cleared to null, so the next read derives a key again.
        if (value != null && value.Length > 0) rtk = value;
        if (value == "-") rtk = null;
      }
    }

    protected override void Render(HtmlTextWriter output) {
      // Writes the placeholder box only when there is no current request. During a request the
      // control renders nothing.
      if (System.Web.HttpContext.Current == null) {
        output.Write(String.Format("<div style='display:inline-block;padding:4px;border:solid 1px;white-space:nowrap;'><b>{0}</b> - {1}<br/>{2}</div>", this, this.ID, "IP*Works! V9 from Example Vendor - <a href='http://www.vendor.example/'>www.vendor.example</a>."));
      }
    }

    [DefaultValue("IP*Works! V9 - www.vendor.example")]
    [Description("Information about the component. Click to visit the product web page.")]
    [ParenthesizePropertyName(true)]
    [Editor(typeof(AboutWebdavTypeEditor), typeof(UITypeEditor))]
    public string About {
      get { return "IP*Works! V9 [Build 6083]"; }
      // Assignments are discarded, so the getter always returns the same text.
      set { ; }
    }

    public delegate void OnConnectedHandler(object sender, WebdavConnectedEventArgs e);
    [Description("Fired immediately after a connection completes (or fails).")]
    public event OnConnectedHandler OnConnected;
    public delegate void OnConnectionStatusHandler(object sender, WebdavConnectionStatusEventArgs e);
    [Description("Fired to indicate changes in connection state.")]
    public event OnConnectionStatusHandler OnConnectionStatus;
    public delegate void OnDirListHandler(object sender, WebdavDirListEventArgs e);
    [Description("Fired for each resource ListDirectory finds.")]
    public event OnDirListHandler OnDirList;
    public delegate void OnDisconnectedHandler(object sender, WebdavDisconnectedEventArgs e);
    [Description("Fired when a connection is closed.")]
    public event OnDisconnectedHandler OnDisconnected;
    public delegate void OnEndTransferHandler(object sender, WebdavEndTransferEventArgs e);
    [Description("Fired when a document completes transferring.")]
    public event OnEndTransferHandler OnEndTransfer;
    public delegate void OnErrorHandler(object sender, WebdavErrorEventArgs e);
    [Description("Information about errors during data delivery.")]
    public event OnErrorHandler OnError;
    public delegate void OnHeaderHandler(object sender, WebdavHeaderEventArgs e);
    [Description("Fired every time a header line comes in.")]
    public event OnHeaderHandler OnHeader;
    public delegate void OnRedirectHandler(object sender, WebdavRedirectEventArgs e);
    [Description("Fired when a redirection is received from the server.")]
    public event OnRedirectHandler OnRedirect;
    public delegate void OnResourcePropertiesHandler(object sender, WebdavResourcePropertiesEventArgs e);
    [Description("Fired with the properties of each resource FindProperties finds.")]
    public event OnResourcePropertiesHandler OnResourceProperties;
    public delegate void OnSetCookieHandler(object sender, WebdavSetCookieEventArgs e);
    [Description("Fired for every cookie set by the server.")]
    public event OnSetCookieHandler OnSetCookie;
    public delegate void OnStartTransferHandler(object sender, WebdavStartTransferEventArgs e);
    [Description("Fired when a document starts transferring (after the headers).")]
    public event OnStartTransferHandler OnStartTransfer;
    public delegate void OnStatusHandler(object sender, WebdavStatusEventArgs e);
    [Description("Fired when the HTTP status line is received from the server.")]
    public event OnStatusHandler OnStatus;
    public delegate void OnTransferHandler(object sender, WebdavTransferEventArgs e);
    [Description("Fired while a document transfers (delivers document).")]
    public event OnTransferHandler OnTransfer;
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireConnected(int statusCode, string description) {
      // Arguments are built only when a handler is attached; with no subscriber the call does
      // nothing.
      if (OnConnected != null) {
        WebdavConnectedEventArgs e = new WebdavConnectedEventArgs();
        // The charset is read from the engine at the moment the event is raised. Decoding in the
        // arguments follows that value, not later changes.
        e.Charset = obj.GetCharset();
        e._StatusCode = statusCode;
        e._Description = description;
        try {
          OnConnected(this, e);
        } catch (Exception exc_event) {
          // A handler exception never leaves this method. It is wrapped as an EngineException with
          // code -1 and the message prefixed, then passed to obj.d.
          obj.d(new EngineException(exc_event, -1, "External application error: " + exc_event.Message));
        }
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireConnectionStatus(string connectionEvent, int statusCode, string description) {
      if (OnConnectionStatus != null) {
        WebdavConnectionStatusEventArgs e = new WebdavConnectionStatusEventArgs();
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
    public void FireDirList(string resourceURI, string displayName, string contentLanguage, string contentLength, string contentType, string lastModified) {
      if (OnDirList != null) {
        WebdavDirListEventArgs e = new WebdavDirListEventArgs();
        e.Charset = obj.GetCharset();
        e._ResourceURI = resourceURI;
        e._DisplayName = displayName;
        e._ContentLanguage = contentLanguage;
        e._ContentLength = contentLength;
        e._ContentType = contentType;
        e._LastModified = lastModified;
        try {
          OnDirList(this, e);
        } catch (Exception exc_event) {
          obj.d(new EngineException(exc_event, -1, "External application error: " + exc_event.Message));
        }
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireDisconnected(int statusCode, string description) {
      if (OnDisconnected != null) {
        WebdavDisconnectedEventArgs e = new WebdavDisconnectedEventArgs();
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
        WebdavEndTransferEventArgs e = new WebdavEndTransferEventArgs();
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
        WebdavErrorEventArgs e = new WebdavErrorEventArgs();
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
        WebdavHeaderEventArgs e = new WebdavHeaderEventArgs();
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
        WebdavRedirectEventArgs e = new WebdavRedirectEventArgs();
        e.Charset = obj.GetCharset();
        e._Location = location;
        // accept must hold at least one element. Index 0 carries a value in from the caller, and
        // the handler's value goes back out through it.
        e._Accept = accept[0];
        try {
          OnRedirect(this, e);
        } catch (Exception exc_event) {
          obj.d(new EngineException(exc_event, -1, "External application error: " + exc_event.Message));
        }
        // Copied back after the try, so the value is returned even when the handler throws.
        accept[0] = e._Accept;
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireResourceProperties(string resourceURI, string resourceProperties) {
      if (OnResourceProperties != null) {
        WebdavResourcePropertiesEventArgs e = new WebdavResourcePropertiesEventArgs();
        e.Charset = obj.GetCharset();
        e._ResourceURI = resourceURI;
        e._ResourceProperties = resourceProperties;
        try {
          OnResourceProperties(this, e);
        } catch (Exception exc_event) {
          obj.d(new EngineException(exc_event, -1, "External application error: " + exc_event.Message));
        }
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure) {
      if (OnSetCookie != null) {
        WebdavSetCookieEventArgs e = new WebdavSetCookieEventArgs();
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
        WebdavStartTransferEventArgs e = new WebdavStartTransferEventArgs();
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
        WebdavStatusEventArgs e = new WebdavStatusEventArgs();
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
        WebdavTransferEventArgs e = new WebdavTransferEventArgs();
        e.Charset = obj.GetCharset();
        e._Direction = direction;
        e._BytesTransferred = bytesTransferred;
        e._PercentDone = percentDone;
        // The caller's buffer is stored as is, not copied.
        e._TextB = text;
        try {
          OnTransfer(this, e);
        } catch (Exception exc_event) {
          obj.d(new EngineException(exc_event, -1, "External application error: " + exc_event.Message));
        }
      }
    }
    public object SyncRoot {
      // Passes straight through to the engine, with no wrapping of EngineException.
      get { return obj.GetSyncRoot(); }
      set { obj.SetSyncRoot(value); }
    }
    [Description("The authentication scheme to use when server authentication is required.")]
    [DefaultValue(WebdavAuthSchemes.authBasic)]
    public WebdavAuthSchemes AuthScheme {
      // Every accessor below converts EngineException to IPWorksWebdavException, so callers only
      // see the public exception type. Enums cross to the engine as int casts.
      get { try { return (WebdavAuthSchemes)obj.GetAuthScheme(); } catch (EngineException e) { throw new IPWorksWebdavException(e); } }
      set { try { obj.SetAuthScheme((int)value); } catch (EngineException e) { throw new IPWorksWebdavException(e); } }
    }
    [Description("Shows whether the component is connected.")]
    public bool Connected {
      get { try { return obj.NA(); } catch (EngineException e) { throw new IPWorksWebdavException(e); } }
      set { try { obj.es(value); } catch (EngineException e) { throw new IPWorksWebdavException(e); } }
    }
    [Description("The depth associated with the current operation.")]
    [DefaultValue(WebdavDepths.dpUnspecified)]
    public WebdavDepths Depth {
      get { try { return (WebdavDepths)obj.GetDepth(); } catch (EngineException e) { throw new IPWorksWebdavException(e); } }
      set { try { obj.SetDepth((int)value); } catch (EngineException e) { throw new IPWorksWebdavException(e); } }
    }
    [Description("A set of properties related to firewall access.")]
    public Firewall Firewall {
      // Each read builds a new Firewall wrapper around the engine value, and null stays null.
      get { try { return obj.GetFirewall() == null ? null : new Firewall(obj.GetFirewall()); } catch (EngineException e) { throw new IPWorksWebdavException(e); } }
      // Assigning null passes null to the engine.
      set { try { obj.SetFirewall(value == null ? null : value.Unwrap()); } catch (EngineException e) { throw new IPWorksWebdavException(e); } }
    }
    [Description("Determines what happens when the server issues a redirect.")]
    [DefaultValue(WebdavFollowRedirects.frNever)]
    public WebdavFollowRedirects FollowRedirects {
      get { try { return (WebdavFollowRedirects)obj.GetFollowRedirects(); } catch (EngineException e) { throw new IPWorksWebdavException(e); } }
      set { try { obj.SetFollowRedirects((int)value); } catch (EngineException e) { throw new IPWorksWebdavException(e); } }
    }
    [Description("The path to a local file for downloading or uploading. If the file exists, it is overwritten.")]
    [DefaultValue("")]
    public string LocalFile {
      get { try { return obj.GetIfCondition(); } catch (EngineException e) { throw new IPWorksWebdavException(e); } }
      set { try { obj.SetIfCondition(value); } catch (EngineException e) { throw new IPWorksWebdavException(e); } }
    }
    [Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
    [DefaultValue("")]
    public string LocalHost {
      get { try { return obj.GetLocalHost(); } catch (EngineException e) { throw new IPWorksWebdavException(e); } }
      set { try { obj.SetLocalHost(value); } catch (EngineException e) { throw new IPWorksWebdavException(e); } }
    }
    [Description("The owner of the lock.")]
    [DefaultValue("")]
    public string LockOwner {
      get { try { return obj.GetLockOwner(); } catch (EngineException e) { throw new IPWorksWebdavException(e); } }
      set { try { obj.SetLockOwner(value); } catch (EngineException e) { throw new IPWorksWebdavException(e); } }
    }
    [Description("The scope of the lock.")]
    [DefaultValue("")]
    public string LockScope {
      get { try { return obj.GetLockScope(); } catch (EngineException e) { throw new IPWorksWebdavException(e); } }
      set { try { obj.SetLockScope(value); } catch (EngineException e) { throw new IPWorksWebdavException(e); } }
    }
    [Description("The timeout of the lock in seconds (-1 for infinite).")]
    [DefaultValue(0)]
    public int LockTimeout {
      get { try { return obj.GetTimeoutSeconds(); } catch (EngineException e) { throw new IPWorksWebdavException(e); } }
      set { try { obj.SetTimeout(value); } catch (EngineException e) { throw new IPWorksWebdavException(e); } }
    }
    [Description("The lock string to be used when submitting operations on a locked resource.")]
    [DefaultValue("")]
    public string LockTokens {
      get { try { return obj.GetLockToken(); } catch (EngineException e) { throw new IPWorksWebdavException(e); } }
      set { try { obj.SetLockToken(value); } catch (EngineException e) { throw new IPWorksWebdavException(e); } }
    }
    [Description("The type of the lock.")]
    [DefaultValue("write")]
    public string LockType {
      get { try { return obj.GetLockType(); } catch (EngineException e) { throw new IPWorksWebdavException(e); } }
      set { try { obj.SetLockType(value); } catch (EngineException e) { throw new IPWorksWebdavException(e); } }
    }
    [Description("A collection of namespaces in the current namespace scope.")]
    public XMLNamespaceList Namespaces {
      // Each read wraps the current engine collection in a new list object.
      get { try { return new XMLNamespaceList(obj.GetNamespaces(), true); } catch (EngineException e) { throw new IPWorksWebdavException(e); } }
    }
    [Description("Other headers as determined by the user (optional).")]
    [DefaultValue("")]
    public string OtherHeaders {
      get { try { return obj.GetBaseUrl(); } catch (EngineException e) { throw new IPWorksWebdavException(e); } }
      set { try { obj.SetBaseUrl(value); } catch (EngineException e) { throw new IPWorksWebdavException(e); } }
    }
    [Description("A password if authentication is to be used.")]
    [DefaultValue("")]
    public string Password {
      get { try { return obj.GetPassword(); } catch (EngineException e) { throw new IPWorksWebdavException(e); } }
      set { try { obj.SetPassword(value); } catch (EngineException e) { throw new IPWorksWebdavException(e); } }
    }
    [Description("The properties of the resource (found by FindProperties, or set for FindProperties and PatchProperties).")]
    public DAVPropertyList Properties {
      get { try { return new DAVPropertyList(obj.GetProperties(), false); } catch (EngineException e) { throw new IPWorksWebdavException(e); } }
    }
    [Description("The resources found by ListDirectory.")]
    public DAVResourceList Resources {
      // A new wrapper is built on every read, so ListDirectory results are seen through a fresh
      // object each time.
      get { try { return new DAVResourceList(obj.GetDirectoryEntries(), true); } catch (EngineException e) { throw new IPWorksWebdavException(e); } }
    }
    [Description("The first line of the last server response.")]
    public string StatusLine {
      get { try { return obj.GetStatusLine(); } catch (EngineException e) { throw new IPWorksWebdavException(e); } }
    }
    [Description("A timeout for the component.")]
    [DefaultValue(60)]
    public int Timeout {
      get { try { return obj.q(); } catch (EngineException e) { throw new IPWorksWebdavException(e); } }
      set { try { obj.W(value); } catch (EngineException e) { throw new IPWorksWebdavException(e); } }
    }
    [Description("The contents of the last response from the server.")]
    public string TransferredData {
      // Decoded with the charset in effect at the time of reading. Event arguments instead use the
      // charset captured when their event fired.
      get { try { return TextDecoder.Decode(obj.GetResponseBody(), obj.GetCharset()); } catch (EngineException e) { throw new IPWorksWebdavException(e); } }
    }
    [Description("The contents of the last response from the server.")]
    public byte[] TransferredDataB {
      // Returns the engine's array directly.
      get { try { return obj.GetResponseBody(); } catch (EngineException e) { throw new IPWorksWebdavException(e); } }
    }
    [Description("The full set of headers as received from the server.")]
    public string TransferredHeaders {
      get { try { return obj.GetResponseHeaders(); } catch (EngineException e) { throw new IPWorksWebdavException(e); } }
    }
    [Description("A user name if authentication is to be used.")]
    [DefaultValue("")]
    public string User {
      get { try { return obj.GetUserName(); } catch (EngineException e) { throw new IPWorksWebdavException(e); } }
      set { try { obj.SetUserName(value); } catch (EngineException e) { throw new IPWorksWebdavException(e); } }
    }
    [Description("Adds a cookie and the corresponding value to the outgoing request headers.")]
    public void AddCookie(string cookieName, string cookieValue) {
      // rtk_pass is false only when the constructor did not set it. In that case the first method
      // call runs LicenseHelper.L with the stored key, which may be null. The flag is set only
      // after the call returns, so a check that throws runs again on the next call.
      if (!rtk_pass) {
        LicenseHelper.L(57, typeof(Webdav), rtk);
        rtk_pass = true;
      }
      try { obj.E(cookieName, cookieValue); } catch (EngineException e) { throw new IPWorksWebdavException(e); }
    }
    [Description("Adds a namespace to the Namespaces property.")]
    public void AddNamespace(string prefix, string namespaceURI) {
      if (!rtk_pass) {
        LicenseHelper.L(57, typeof(Webdav), rtk);
        rtk_pass = true;
      }
      try { obj.AddNamespace(prefix, namespaceURI); } catch (EngineException e) { throw new IPWorksWebdavException(e); }
    }
    [Description("Sets or retrieves a configuration setting.")]
    public string Config(string configurationString) {
      // Same one-time check as AddCookie. It runs even for a pure read of a setting.
      if (!rtk_pass) {
        LicenseHelper.L(57, typeof(Webdav), rtk);
        rtk_pass = true;
      }
      // Returns the engine's answer unchanged.
      try { return obj.Config(configurationString); } catch (EngineException e) { throw new IPWorksWebdavException(e); }
    }
    [Description("Copy a resource.")]
    public void CopyResource(string sourceResourceURI, string destinationResourceURI) {
      if (!rtk_pass) {
        LicenseHelper.L(57, typeof(Webdav), rtk);
        rtk_pass = true;
      }
      try { obj.CopyResource(sourceResourceURI, destinationResourceURI); } catch (EngineException e) { throw new IPWorksWebdavException(e); }
    }
    [Description("Delete a resource.")]
    public void DeleteResource(string resourceURI) {
      if (!rtk_pass) {
        LicenseHelper.L(57, typeof(Webdav), rtk);
        rtk_pass = true;
      }
      try { obj.DeleteResource(resourceURI); } catch (EngineException e) { throw new IPWorksWebdavException(e); }
    }
    [Description("Processes events from the internal message queue.")]
    public void DoEvents() {
      if (!rtk_pass) {
        LicenseHelper.L(57, typeof(Webdav), rtk);
        rtk_pass = true;
      }
      try { obj.DoEvents(); } catch (EngineException e) { throw new IPWorksWebdavException(e); }
    }
    [Description("Find properties for a resource; ResourceProperties fires for each resource found.")]
    public void FindProperties(string resourceURI) {
      if (!rtk_pass) {
        LicenseHelper.L(57, typeof(Webdav), rtk);
        rtk_pass = true;
      }
      try { obj.FindProperties(resourceURI); } catch (EngineException e) { throw new IPWorksWebdavException(e); }
    }
    [Description("Find the property names of a resource.")]
    public void FindPropertyNames(string resourceURI) {
      if (!rtk_pass) {
        LicenseHelper.L(57, typeof(Webdav), rtk);
        rtk_pass = true;
      }
      try { obj.ListPropertyNames(resourceURI); } catch (EngineException e) { throw new IPWorksWebdavException(e); }
    }
    [Description("Returns the value of a property of the resource.")]
    public string GetProperty(string propertyName) {
      if (!rtk_pass) {
        LicenseHelper.L(57, typeof(Webdav), rtk);
        rtk_pass = true;
      }
      try { return obj.GetPropertyValue(propertyName); } catch (EngineException e) { throw new IPWorksWebdavException(e); }
    }
    [Description("Get a resource (to LocalFile, the download stream or TransferredData).")]
    public void GetResource(string resourceURI) {
      if (!rtk_pass) {
        LicenseHelper.L(57, typeof(Webdav), rtk);
        rtk_pass = true;
      }
      try { obj.PutResource(resourceURI); } catch (EngineException e) { throw new IPWorksWebdavException(e); }
    }
    [Description("Interrupt the current method.")]
    public void Interrupt() {
      // Passes through the same one-time check, so a first call to Interrupt can itself throw from
      // the license check.
      if (!rtk_pass) {
        LicenseHelper.L(57, typeof(Webdav), rtk);
        rtk_pass = true;
      }
      try { obj.Interrupt(); } catch (EngineException e) { throw new IPWorksWebdavException(e); }
    }
    [Description("List the resources of a collection; DirList fires for each resource found.")]
    public void ListDirectory(string resourceURI) {
      if (!rtk_pass) {
        LicenseHelper.L(57, typeof(Webdav), rtk);
        rtk_pass = true;
      }
      try { obj.ListDirectory(resourceURI); } catch (EngineException e) { throw new IPWorksWebdavException(e); }
    }
    [Description("Obtain a lock on a resource.")]
    public void LockResource(string resourceURI) {
      if (!rtk_pass) {
        LicenseHelper.L(57, typeof(Webdav), rtk);
        rtk_pass = true;
      }
      try { obj.LockResource(resourceURI); } catch (EngineException e) { throw new IPWorksWebdavException(e); }
    }
    [Description("Create a collection.")]
    public void MakeDirectory(string resourceURI) {
      if (!rtk_pass) {
        LicenseHelper.L(57, typeof(Webdav), rtk);
        rtk_pass = true;
      }
      try { obj.CreateCollection(resourceURI); } catch (EngineException e) { throw new IPWorksWebdavException(e); }
    }
    [Description("Move a resource.")]
    public void MoveResource(string sourceResourceURI, string destinationResourceURI) {
      if (!rtk_pass) {
        LicenseHelper.L(57, typeof(Webdav), rtk);
        rtk_pass = true;
      }
      try { obj.MoveResource(sourceResourceURI, destinationResourceURI); } catch (EngineException e) { throw new IPWorksWebdavException(e); }
    }
    [Description("Set or remove the properties that have an operation.")]
    public void PatchProperties(string resourceURI) {
      if (!rtk_pass) {
        LicenseHelper.L(57, typeof(Webdav), rtk);
        rtk_pass = true;
      }
      try { obj.PatchProperties(resourceURI); } catch (EngineException e) { throw new IPWorksWebdavException(e); }
    }
    [Description("Post data to a resource.")]
    public void PostToResource(string resourceURI, byte[] postData) {
      // The post data array is handed to the engine as given.
      if (!rtk_pass) {
        LicenseHelper.L(57, typeof(Webdav), rtk);
        rtk_pass = true;
      }
      try { obj.PutData(resourceURI, postData); } catch (EngineException e) { throw new IPWorksWebdavException(e); }
    }
    [Description("Send a resource (from LocalFile or the upload stream) to the server.")]
    public void PutResource(string resourceURI) {
      if (!rtk_pass) {
        LicenseHelper.L(57, typeof(Webdav), rtk);
        rtk_pass = true;
      }
      try { obj.GetResource(resourceURI); } catch (EngineException e) { throw new IPWorksWebdavException(e); }
    }
    [Description("Reset the component.")]
    public void Reset() {
      if (!rtk_pass) {
        LicenseHelper.L(57, typeof(Webdav), rtk);
        rtk_pass = true;
      }
      try { obj.ResetState(); } catch (EngineException e) { throw new IPWorksWebdavException(e); }
    }
    [Description("Sets the stream to which the downloaded data from the server will be written.")]
    public void SetDownloadStream(Stream downloadStream) {
      if (!rtk_pass) {
        LicenseHelper.L(57, typeof(Webdav), rtk);
        rtk_pass = true;
      }
      try { obj.ApplyCredentials(downloadStream); } catch (EngineException e) { throw new IPWorksWebdavException(e); }
    }
    [Description("Sets the value of a property of the resource.")]
    public void SetProperty(string propertyName, string propertyValue) {
      if (!rtk_pass) {
        LicenseHelper.L(57, typeof(Webdav), rtk);
        rtk_pass = true;
      }
      try { obj.SetProperty(propertyName, propertyValue); } catch (EngineException e) { throw new IPWorksWebdavException(e); }
    }
    [Description("Sets the stream from which data is read when uploading.")]
    public void SetUploadStream(Stream uploadStream) {
      if (!rtk_pass) {
        LicenseHelper.L(57, typeof(Webdav), rtk);
        rtk_pass = true;
      }
      try { obj.SetCredentials(uploadStream); } catch (EngineException e) { throw new IPWorksWebdavException(e); }
    }
    [Description("Unlock a resource.")]
    public void UnLockResource(string resourceURI) {
      if (!rtk_pass) {
        LicenseHelper.L(57, typeof(Webdav), rtk);
        rtk_pass = true;
      }
      try { obj.UnlockResource(resourceURI); } catch (EngineException e) { throw new IPWorksWebdavException(e); }
    }
  }
}
