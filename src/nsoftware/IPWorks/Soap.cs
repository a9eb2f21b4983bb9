namespace nsoftware.IPWorks {
  using System;
  using System.ComponentModel;
  using System.Drawing.Design;
  using System.Web.UI;
  using global::Xmpp;
  [DefaultEvent("OnTransfer")]
  [LicenseProvider(typeof(SoapExtraValues))]
  public class Soap : Control, IHttpDownloadEvents {
    /// <summary>
    /// Any failure to reach HttpContext, including a host where System.Web cannot be used, counts
    /// as "no web context", so the constructor falls through to the standard LicenseManager path.
    /// </summary>
    private static object GetHttpContext() {
      try {
        return System.Web.HttpContext.Current;
      } catch {
        return null;
      }
    }

    /// <summary>
    /// Static key for LockContext and UnlockContext. The same object must be passed to both calls,
    /// or the unlock throws and the license context stays locked.
    /// </summary>
    private static readonly object licenseManagerLock = new object();
    private SoapClient obj;
    private object syncObj;
    private string rtk;
    private License lob;
    bool rtk_pass = false;

    /// <summary>
    /// All constructors funnel into Soap(IContainer, string); a null container or null key just
    /// skips that step.
    /// </summary>
    public Soap() : this(null, null) {}
    public Soap(string rtk) : this(null, rtk) {}
    public Soap(IContainer container) : this(container, null) {}

    /// <summary>
    /// Licensing is tried in a fixed order: engine-level access, then an explicit runtime key, then
    /// ASP.NET runtime validation, then standard component validation. Only the first two set
    /// rtk_pass here. In the other cases the first method call still runs LicenseHelper.L.
    /// </summary>
    public Soap(IContainer container, string rtk) {
      if (container != null)
        container.Add(this);
      // If the engine cannot be created, the EngineException is swallowed and obj and syncObj stay
      // null. Every member below assumes obj is set.
      try {
        syncObj = new object();
        obj = new SoapClient(this, syncObj);
        // Sets the same value that Timeout writes, so a new instance starts at 60, matching
        // Timeout's DefaultValue.
        obj.W(60);
      } catch (EngineException) {}

      if (IEngineAccess.R()) {
        rtk_pass = true;
      } else if (rtk != null) {
        this.rtk = rtk;
        LicenseHelper.L(55, typeof(Soap), rtk);
        rtk_pass = true;
      } else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
        // Locking on the LicenseManager type serializes this swap across all instances in the
        // process, so two constructors cannot overwrite each other's saved context.
        lock (typeof(LicenseManager)) {
          LicenseContext saved = LicenseManager.CurrentContext;
          try {
            LicenseManager.CurrentContext = new RuntimeLicenseContext();
            LicenseManager.LockContext(licenseManagerLock);
            LicenseManager.Validate(typeof(Soap), this);
          } catch (Exception) {
          } finally {
            // Unlock must come before restoring CurrentContext, because LicenseManager refuses to
            // change a locked context.
            LicenseManager.UnlockContext(licenseManagerLock);
            LicenseManager.CurrentContext = saved;
          }
        }
      } else {
        // The returned License is owned by this instance and released in Dispose.
        lob = LicenseManager.Validate(typeof(Soap), this);
      }
    }

    /// <summary>
    /// The license is disposed and cleared first, so a second Dispose does not release it twice.
    /// The finally block makes base.Dispose run even if either release throws.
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
    [Category("Soap")]
    public string RuntimeLicense {
      // A non-empty cached key wins. Otherwise a key is derived from the installed license, and
      // any failure leaves rtk unchanged. Never returns null. The hresult from the derivation is
      // discarded.
      get {
        if (rtk != null && rtk.Length > 0) return rtk;
        try {
          int hresult = 0;
          rtk = LicenseHelper.b(55, typeof(Soap), ref hresult);
        } catch (Exception) {}
        return rtk ?? String.Empty;
      }
      // Null or empty values are ignored and keep the previous key. "-" clears the key; it is
      // briefly stored by the first test and then nulled by the second.
      set {
        if (value != null && value.Length > 0) rtk = value;
        if (value == "-") rtk = null;
      }
    }

    protected override void Render(HtmlTextWriter output) {
      // Draws the placeholder box only when there is no current request, i.e. on a design surface,
      // never into a served page.
      if (System.Web.HttpContext.Current == null) {
        output.Write(String.Format("<div style='display:inline-block;padding:4px;border:solid 1px;white-space:nowrap;'><b>{0}</b> - {1}<br/>{2}</div>", this, this.ID, "IP*Works! V9 from Example Vendor - <a href='http://www.vendor.example/'>www.vendor.example</a>."));
      }
    }

    [DefaultValue("IP*Works! V9 - www.vendor.example")]
    [Description("Information about the component. Click to visit the product web page.")]
    [ParenthesizePropertyName(true)]
    [Editor(typeof(AboutSoapTypeEditor), typeof(UITypeEditor))]
    public string About {
      get { return "IP*Works! V9 [Build 6083]"; }
      // Writes are ignored; the value is fixed by the getter.
      set { ; }
    }

    public delegate void OnConnectedHandler(object sender, SoapConnectedEventArgs e);
    [Description("Fired immediately after a connection completes (or fails).")]
    public event OnConnectedHandler OnConnected;
    public delegate void OnConnectionStatusHandler(object sender, SoapConnectionStatusEventArgs e);
    [Description("Fired to indicate changes in connection state.")]
    public event OnConnectionStatusHandler OnConnectionStatus;
    public delegate void OnDisconnectedHandler(object sender, SoapDisconnectedEventArgs e);
    [Description("Fired when a connection is closed.")]
    public event OnDisconnectedHandler OnDisconnected;
    public delegate void OnEndTransferHandler(object sender, SoapEndTransferEventArgs e);
    [Description("Fired when a document completes transferring.")]
    public event OnEndTransferHandler OnEndTransfer;
    public delegate void OnErrorHandler(object sender, SoapErrorEventArgs e);
    [Description("Information about errors during data delivery.")]
    public event OnErrorHandler OnError;
    public delegate void OnHeaderHandler(object sender, SoapHeaderEventArgs e);
    [Description("Fired every time a header line comes in.")]
    public event OnHeaderHandler OnHeader;
    public delegate void OnRedirectHandler(object sender, SoapRedirectEventArgs e);
    [Description("Fired when a redirection is received from the server.")]
    public event OnRedirectHandler OnRedirect;
    public delegate void OnSetCookieHandler(object sender, SoapSetCookieEventArgs e);
    [Description("Fired for every cookie set by the server.")]
    public event OnSetCookieHandler OnSetCookie;
    public delegate void OnStartTransferHandler(object sender, SoapStartTransferEventArgs e);
    [Description("Fired when a document starts transferring (after the headers).")]
    public event OnStartTransferHandler OnStartTransfer;
    public delegate void OnStatusHandler(object sender, SoapStatusEventArgs e);
    [Description("Fired when the HTTP status line is received from the server.")]
    public event OnStatusHandler OnStatus;
    public delegate void OnTransferHandler(object sender, SoapTransferEventArgs e);
    [Description("Fired while a document transfers (delivers document).")]
    public event OnTransferHandler OnTransfer;
    /// <summary>
    /// The Fire* methods are called by the engine. Each one does nothing when no handler is
    /// attached. It fills Charset from the engine so the event args can convert text. An exception
    /// from user code is not rethrown into the engine: it is wrapped as an EngineException with
    /// code -1 and handed to obj.d.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireConnected(int statusCode, string description) {
      if (OnConnected != null) {
        SoapConnectedEventArgs e = new SoapConnectedEventArgs();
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
        SoapConnectionStatusEventArgs e = new SoapConnectionStatusEventArgs();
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
        SoapDisconnectedEventArgs e = new SoapDisconnectedEventArgs();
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
        SoapEndTransferEventArgs e = new SoapEndTransferEventArgs();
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
        SoapErrorEventArgs e = new SoapErrorEventArgs();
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
        SoapHeaderEventArgs e = new SoapHeaderEventArgs();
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
    /// accept is a one-element in/out array. Its first slot seeds e.Accept, and the handler's
    /// choice is written back. It must be non-null with at least one element even when no handler
    /// is attached only if a handler exists; with no handler it is not read.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireRedirect(string location, bool[] accept) {
      if (OnRedirect != null) {
        SoapRedirectEventArgs e = new SoapRedirectEventArgs();
        e.Charset = obj.GetCharset();
        e._Location = location;
        e._Accept = accept[0];
        try {
          OnRedirect(this, e);
        } catch (Exception exc_event) {
          obj.d(new EngineException(exc_event, -1, "External application error: " + exc_event.Message));
        }
        // Runs after the catch, so the handler's Accept value is written back even when the
        // handler threw after setting it.
        accept[0] = e._Accept;
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure) {
      if (OnSetCookie != null) {
        SoapSetCookieEventArgs e = new SoapSetCookieEventArgs();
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
        SoapStartTransferEventArgs e = new SoapStartTransferEventArgs();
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
        SoapStatusEventArgs e = new SoapStatusEventArgs();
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
    public void FireTransfer(int direction, long bytesTransferred, int percentDone) {
      if (OnTransfer != null) {
        SoapTransferEventArgs e = new SoapTransferEventArgs();
        e.Charset = obj.GetCharset();
        e._Direction = direction;
        e._BytesTransferred = bytesTransferred;
        e._PercentDone = percentDone;
        try {
          OnTransfer(this, e);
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
    [DefaultValue(SoapAuthSchemes.authBasic)]
    [Category("Soap")]
    [Description("The authentication scheme to use when server authorization is required.")]
    public SoapAuthSchemes AuthScheme {
      // Every property accessor below follows this pattern: an EngineException from the engine is
      // rethrown as IPWorksSoapException with the original as its inner cause. Other exception
      // types pass through unchanged.
      get {
        try {
          // The int is cast without range checking, so a code with no matching enum member still
          // comes back as an undefined SoapAuthSchemes value.
          return (SoapAuthSchemes)obj.GetAuthScheme();
        } catch (EngineException e) {
          throw new IPWorksSoapException(e);
        }
      }
      set {
        try {
          // The setter passes the numeric enum value, so undefined values reach the engine
          // unchecked.
          obj.SetAuthScheme((int)value);
        } catch (EngineException e) {
          throw new IPWorksSoapException(e);
        }
      }
    }
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("Soap")]
    [Description("Shows whether the component is connected.")]
    public bool Connected {
      get {
        try {
          return obj.NA();
        } catch (EngineException e) {
          throw new IPWorksSoapException(e);
        }
      }
      set {
        try {
          obj.es(value);
        } catch (EngineException e) {
          throw new IPWorksSoapException(e);
        }
      }
    }
    [DefaultValue("")]
    [Category("Soap")]
    [Description("Content type of the request (empty for the SOAP default).")]
    public string ContentType {
      get {
        try {
          return obj.GetRequestContentType();
        } catch (EngineException e) {
          throw new IPWorksSoapException(e);
        }
      }
      set {
        try {
          obj.SetRequestContentType(value);
        } catch (EngineException e) {
          throw new IPWorksSoapException(e);
        }
      }
    }
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("Soap")]
    [Description("Who caused the fault (SOAP fault).")]
    public string FaultActor {
      get {
        try {
          return obj.GetFaultActor();
        } catch (EngineException e) {
          throw new IPWorksSoapException(e);
        }
      }
    }
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("Soap")]
    [Description("The code of the SOAP fault.")]
    public string FaultCode {
      get {
        try {
          return obj.GetFaultCode();
        } catch (EngineException e) {
          throw new IPWorksSoapException(e);
        }
      }
    }
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("Soap")]
    [Description("The text of the SOAP fault.")]
    public string FaultString {
      get {
        try {
          return obj.GetFaultString();
        } catch (EngineException e) {
          throw new IPWorksSoapException(e);
        }
      }
    }
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("Soap")]
    [Description("A set of properties related to firewall access.")]
    public Firewall Firewall {
      get {
        try {
          // Returns a new Firewall wrapper on every read, or null when the engine holds none. Two
          // reads never return the same instance.
          return obj.GetFirewall() == null ? null : new Firewall(obj.GetFirewall());
        } catch (EngineException e) {
          throw new IPWorksSoapException(e);
        }
      }
      set {
        try {
          // Null is passed through to the engine rather than replaced with an empty Firewall.
          obj.SetFirewall(value == null ? null : value.Unwrap());
        } catch (EngineException e) {
          throw new IPWorksSoapException(e);
        }
      }
    }
    [DefaultValue(SoapFollowRedirects.frNever)]
    [Category("Soap")]
    [Description("Determines what happens when the server issues a redirect.")]
    public SoapFollowRedirects FollowRedirects {
      get {
        try {
          return (SoapFollowRedirects)obj.GetFollowRedirects();
        } catch (EngineException e) {
          throw new IPWorksSoapException(e);
        }
      }
      set {
        try {
          obj.SetFollowRedirects((int)value);
        } catch (EngineException e) {
          throw new IPWorksSoapException(e);
        }
      }
    }
    [DefaultValue("")]
    [Category("Soap")]
    [Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
    public string LocalHost {
      get {
        try {
          return obj.GetLocalHost();
        } catch (EngineException e) {
          throw new IPWorksSoapException(e);
        }
      }
      set {
        try {
          obj.SetLocalHost(value);
        } catch (EngineException e) {
          throw new IPWorksSoapException(e);
        }
      }
    }
    [DefaultValue("")]
    [Category("Soap")]
    [Description("The SOAP method to call.")]
    public string Method {
      get {
        try {
          return obj.GetMethodName();
        } catch (EngineException e) {
          throw new IPWorksSoapException(e);
        }
      }
      set {
        try {
          obj.SetMethodName(value);
        } catch (EngineException e) {
          throw new IPWorksSoapException(e);
        }
      }
    }
    [DefaultValue("")]
    [Category("Soap")]
    [Description("The namespace URI of the SOAP method.")]
    public string MethodURI {
      get {
        try {
          return obj.GetMethodNamespace();
        } catch (EngineException e) {
          throw new IPWorksSoapException(e);
        }
      }
      set {
        try {
          obj.SetMethodNamespace(value);
        } catch (EngineException e) {
          throw new IPWorksSoapException(e);
        }
      }
    }
    [DefaultValue("")]
    [Category("Soap")]
    [Description("Other headers as determined by the user (optional).")]
    public string OtherHeaders {
      get {
        try {
          return obj.GetOtherHeaders();
        } catch (EngineException e) {
          throw new IPWorksSoapException(e);
        }
      }
      set {
        try {
          obj.SetOtherHeaders(value);
        } catch (EngineException e) {
          throw new IPWorksSoapException(e);
        }
      }
    }
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("Soap")]
    [Description("The parameters of the request, and of the response once it is read.")]
    public SOAPParamList Params {
      get {
        try {
          // A new list wrapper is built on every read.
          return new SOAPParamList(obj.GetParameters(), false);
        } catch (EngineException e) {
          throw new IPWorksSoapException(e);
        }
      }
    }
    [DefaultValue("")]
    [Category("Soap")]
    [Description("A password if authentication is to be used.")]
    public string Password {
      get {
        try {
          return obj.GetPassword();
        } catch (EngineException e) {
          throw new IPWorksSoapException(e);
        }
      }
      set {
        try {
          obj.KB(value);
        } catch (EngineException e) {
          throw new IPWorksSoapException(e);
        }
      }
    }
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("Soap")]
    [Description("The value of the first parameter of the response.")]
    public string ReturnValue {
      get {
        try {
          return obj.GetFirstParameterValue();
        } catch (EngineException e) {
          throw new IPWorksSoapException(e);
        }
      }
    }
    [DefaultValue("")]
    [Category("Soap")]
    [Description("The SOAPAction header of the request.")]
    public string SOAPAction {
      get {
        try {
          return obj.GetSoapAction();
        } catch (EngineException e) {
          throw new IPWorksSoapException(e);
        }
      }
      set {
        try {
          obj.SetSoapAction(value);
        } catch (EngineException e) {
          throw new IPWorksSoapException(e);
        }
      }
    }
    [DefaultValue("http://schemas.xmlsoap.org/soap/encoding/")]
    [Category("Soap")]
    [Description("The encoding style of the SOAP packet.")]
    public string SOAPEncoding {
      get {
        try {
          return obj.GetEncodingStyleUri();
        } catch (EngineException e) {
          throw new IPWorksSoapException(e);
        }
      }
      set {
        try {
          obj.SetEncodingStyleUri(value);
        } catch (EngineException e) {
          throw new IPWorksSoapException(e);
        }
      }
    }
    [DefaultValue("")]
    [Category("Soap")]
    [Description("The SOAP header of the request.")]
    public string SOAPHeader {
      get {
        try {
          return obj.GetHeaderXml();
        } catch (EngineException e) {
          throw new IPWorksSoapException(e);
        }
      }
      set {
        try {
          obj.SetHeaderXml(value);
        } catch (EngineException e) {
          throw new IPWorksSoapException(e);
        }
      }
    }
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("Soap")]
    [Description("The SOAP packet sent, or received once the response is in.")]
    public string SOAPPacket {
      get {
        try {
          return obj.GetResponseBodyText();
        } catch (EngineException e) {
          throw new IPWorksSoapException(e);
        }
      }
      set {
        try {
          obj.SetRequestText(value);
        } catch (EngineException e) {
          throw new IPWorksSoapException(e);
        }
      }
    }
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("Soap")]
    [Description("The first line of the last server response.")]
    public string StatusLine {
      get {
        try {
          return obj.GetStatusLine();
        } catch (EngineException e) {
          throw new IPWorksSoapException(e);
        }
      }
    }
    [DefaultValue(60)]
    [Category("Soap")]
    [Description("A timeout for the component.")]
    public int Timeout {
      get {
        try {
          return obj.q();
        } catch (EngineException e) {
          throw new IPWorksSoapException(e);
        }
      }
      set {
        try {
          obj.W(value);
        } catch (EngineException e) {
          throw new IPWorksSoapException(e);
        }
      }
    }
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("Soap")]
    [Description("The full set of headers as received from the server.")]
    public string TransferredHeaders {
      get {
        try {
          return obj.GetResponseHeaders();
        } catch (EngineException e) {
          throw new IPWorksSoapException(e);
        }
      }
    }
    [DefaultValue("")]
    [Category("Soap")]
    [Description("The URL to which the request is sent.")]
    public string URL {
      get {
        try {
          return obj.S();
        } catch (EngineException e) {
          throw new IPWorksSoapException(e);
        }
      }
      set {
        try {
          obj.SetUrl(value);
        } catch (EngineException e) {
          throw new IPWorksSoapException(e);
        }
      }
    }
    [DefaultValue("")]
    [Category("Soap")]
    [Description("A user name if authentication is to be used.")]
    public string User {
      get {
        try {
          return obj.GetUser();
        } catch (EngineException e) {
          throw new IPWorksSoapException(e);
        }
      }
      set {
        try {
          obj.yZ(value);
        } catch (EngineException e) {
          throw new IPWorksSoapException(e);
        }
      }
    }
    [DefaultValue(SoapValueFormats.vfFullXML)]
    [Category("Soap")]
    [Description("The format of XText and parameter values.")]
    public SoapValueFormats ValueFormat {
      get {
        try {
          return (SoapValueFormats)obj.GetOutputMode();
        } catch (EngineException e) {
          throw new IPWorksSoapException(e);
        }
      }
      set {
        try {
          obj.SetOutputMode((int)value);
        } catch (EngineException e) {
          throw new IPWorksSoapException(e);
        }
      }
    }
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("Soap")]
    [Description("The attributes of the element that XPath points to.")]
    public XMLAttributeList XAttributes {
      get {
        try {
          // A new list wrapper is built on every read.
          return new XMLAttributeList(obj.GetEnvelopeElements(), true);
        } catch (EngineException e) {
          throw new IPWorksSoapException(e);
        }
      }
    }
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("Soap")]
    [Description("The number of children of the element that XPath points to.")]
    public int XChildCount {
      get {
        try {
          return obj.GetEnvelopeElementCount();
        } catch (EngineException e) {
          throw new IPWorksSoapException(e);
        }
      }
    }
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("Soap")]
    [Description("The name of the element that XPath points to.")]
    public string XElement {
      get {
        try {
          return obj.GetResultElementName();
        } catch (EngineException e) {
          throw new IPWorksSoapException(e);
        }
      }
    }
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("Soap")]
    [Description("The namespace of the element that XPath points to.")]
    public string XNamespace {
      get {
        try {
          return obj.GetResultNamespace();
        } catch (EngineException e) {
          throw new IPWorksSoapException(e);
        }
      }
    }
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("Soap")]
    [Description("The namespaces of the request.")]
    public XMLNamespaceList XNamespaces {
      get {
        try {
          // A new list wrapper is built on every read.
          return new XMLNamespaceList(obj.GetHeaders(), false);
        } catch (EngineException e) {
          throw new IPWorksSoapException(e);
        }
      }
    }
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("Soap")]
    [Description("The parent of the element that XPath points to.")]
    public string XParent {
      get {
        try {
          return obj.GetResultEncodingStyle();
        } catch (EngineException e) {
          throw new IPWorksSoapException(e);
        }
      }
    }
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("Soap")]
    [Description("Points to an element of the response.")]
    public string XPath {
      get {
        try {
          return obj.GetResultType();
        } catch (EngineException e) {
          throw new IPWorksSoapException(e);
        }
      }
      set {
        try {
          obj.SelectEnvelopeNode(value);
        } catch (EngineException e) {
          throw new IPWorksSoapException(e);
        }
      }
    }
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("Soap")]
    [Description("The prefix of the element that XPath points to.")]
    public string XPrefix {
      get {
        try {
          return obj.GetResultPrefix();
        } catch (EngineException e) {
          throw new IPWorksSoapException(e);
        }
      }
    }
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("Soap")]
    [Description("The element that XPath points to, as XML.")]
    public string XSubTree {
      get {
        try {
          return obj.GetEnvelopeNamespacePrefix();
        } catch (EngineException e) {
          throw new IPWorksSoapException(e);
        }
      }
    }
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("Soap")]
    [Description("The text of the element that XPath points to, as ValueFormat says.")]
    public string XText {
      get {
        try {
          return obj.GetResponseContent();
        } catch (EngineException e) {
          throw new IPWorksSoapException(e);
        }
      }
    }
    /// <summary>
    /// Every public method below first runs the runtime license check once, if the constructor did
    /// not already pass it. rtk_pass is set only after LicenseHelper.L returns. If the check
    /// throws, the flag stays false and the next call repeats the check. rtk may still be null here
    /// unless RuntimeLicense was assigned.
    /// </summary>
    public void AddCookie(string cookieName, string cookieValue) {
      if (!rtk_pass) {
        LicenseHelper.L(55, typeof(Soap), rtk);
        rtk_pass = true;
      }
      // As with the properties, engine failures surface as IPWorksSoapException.
      try {
        obj.E(cookieName, cookieValue);
      } catch (EngineException e) {
        throw new IPWorksSoapException(e);
      }
    }
    public void AddNamespace(string namespacePrefix, string namespaceURI) {
      if (!rtk_pass) {
        LicenseHelper.L(55, typeof(Soap), rtk);
        rtk_pass = true;
      }
      try {
        obj.AddHeader(namespacePrefix, namespaceURI);
      } catch (EngineException e) {
        throw new IPWorksSoapException(e);
      }
    }
    public void AddParam(string paramName, string paramValue) {
      if (!rtk_pass) {
        LicenseHelper.L(55, typeof(Soap), rtk);
        rtk_pass = true;
      }
      try {
        obj.AddParameter(paramName, paramValue);
      } catch (EngineException e) {
        throw new IPWorksSoapException(e);
      }
    }
    public string Attr(string attrName) {
      if (!rtk_pass) {
        LicenseHelper.L(55, typeof(Soap), rtk);
        rtk_pass = true;
      }
      try {
        return obj.GetOptionValue(attrName);
      } catch (EngineException e) {
        throw new IPWorksSoapException(e);
      }
    }
    public void BuildPacket() {
      if (!rtk_pass) {
        LicenseHelper.L(55, typeof(Soap), rtk);
        rtk_pass = true;
      }
      try {
        obj.BuildRequest();
      } catch (EngineException e) {
        throw new IPWorksSoapException(e);
      }
    }
    /// <summary>
    /// Returns whatever the engine reports for the configuration string, so one call can both set
    /// and read.
    /// </summary>
    public string Config(string configurationString) {
      if (!rtk_pass) {
        LicenseHelper.L(55, typeof(Soap), rtk);
        rtk_pass = true;
      }
      try {
        return obj.Config(configurationString);
      } catch (EngineException e) {
        throw new IPWorksSoapException(e);
      }
    }
    public void DoEvents() {
      if (!rtk_pass) {
        LicenseHelper.L(55, typeof(Soap), rtk);
        rtk_pass = true;
      }
      try {
        obj.ResetOperation();
      } catch (EngineException e) {
        throw new IPWorksSoapException(e);
      }
    }
    public void EvalPacket() {
      if (!rtk_pass) {
        LicenseHelper.L(55, typeof(Soap), rtk);
        rtk_pass = true;
      }
      try {
        obj.ParseResponse();
      } catch (EngineException e) {
        throw new IPWorksSoapException(e);
      }
    }
    public bool HasXPath(string xpath) {
      if (!rtk_pass) {
        LicenseHelper.L(55, typeof(Soap), rtk);
        rtk_pass = true;
      }
      try {
        return obj.HasOption(xpath);
      } catch (EngineException e) {
        throw new IPWorksSoapException(e);
      }
    }
    public void Interrupt() {
      if (!rtk_pass) {
        LicenseHelper.L(55, typeof(Soap), rtk);
        rtk_pass = true;
      }
      try {
        obj.Interrupt();
      } catch (EngineException e) {
        throw new IPWorksSoapException(e);
      }
    }
    public void Reset() {
      if (!rtk_pass) {
        LicenseHelper.L(55, typeof(Soap), rtk);
        rtk_pass = true;
      }
      try {
        obj.AbortRequest();
      } catch (EngineException e) {
        throw new IPWorksSoapException(e);
      }
    }
    public void SendPacket() {
      if (!rtk_pass) {
        LicenseHelper.L(55, typeof(Soap), rtk);
        rtk_pass = true;
      }
      try {
        obj.ReceiveResponse();
      } catch (EngineException e) {
        throw new IPWorksSoapException(e);
      }
    }
    public void SendRequest() {
      if (!rtk_pass) {
        LicenseHelper.L(55, typeof(Soap), rtk);
        rtk_pass = true;
      }
      try {
        obj.SendRequest();
      } catch (EngineException e) {
        throw new IPWorksSoapException(e);
      }
    }
    /// <summary>
    /// Looks the parameter up by name in the engine.
    /// </summary>
    public string Value(string paramName) {
      if (!rtk_pass) {
        LicenseHelper.L(55, typeof(Soap), rtk);
        rtk_pass = true;
      }
      try {
        return obj.GetParameterValue(paramName);
      } catch (EngineException e) {
        throw new IPWorksSoapException(e);
      }
    }
  }
}
