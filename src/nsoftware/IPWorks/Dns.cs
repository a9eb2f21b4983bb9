using System;
using System.ComponentModel;
using System.Security;
using System.Threading;
using System.Runtime.CompilerServices;

namespace nsoftware.IPWorks {
  /// <summary>
  ///   The Dns component is used to resolve information about Internet domains from designated DNS servers.
  /// </summary>
  /// <remarks>
  ///   The Dns Component is used for implementing DNS queries.  It allows the programmer to query a DNS
  ///   server for records concerning specified Internet domains.
  /// 
  /// </remarks>
  [DefaultEvent("OnResponse")]
  [LicenseProviderAttribute(typeof(DnsExtraValues))]
  public class Dns : System.Web.UI.Control, global::Xmpp.IResponseEvents {
    /// <summary>
    /// Every property and method forwards to this resolver. If its construction throws an
    /// EngineException, it stays null.
    /// </summary>
    private global::Xmpp.DnsResolver obj;
    /// <summary>
    /// The same lock object is handed to the resolver when it is created.
    /// </summary>
    private object syncObj;
    private string rtk;
    private License lob;

    /// <summary>
    /// Kept apart from GetHttpContext so any failure while reading HttpContext.Current is caught by
    /// that caller.
    /// </summary>
    private static object GetHttpContextBase() {
      return System.Web.HttpContext.Current;
    }
    private static object GetHttpContext() {
      try {
        // A non-null httpCtx takes precedence over the live request context.
        return (httpCtx == null) ? GetHttpContextBase() : httpCtx;
      }
      catch {
        return null;
      }
    }
    /// <summary>
    /// Private key passed to LockContext and UnlockContext, so only this code can unlock the
    /// licence context it set.
    /// </summary>
    private static readonly object licenseManagerLock = new object();

    /// <summary>
    ///   Creates a new instance of Dns.
    /// </summary>
    public Dns() : this(null, null) {}

    /// <summary>
    ///   Creates a new instance of Dns.
    /// </summary>
    public Dns(String rtk) : this(null, rtk) {}

    /// <summary>
    ///   Creates a new instance of Dns.
    /// </summary>
    public Dns(IContainer container) : this(container, null) {}

    /// <summary>
    /// Set once a licence check has passed. The public methods check it before doing any work.
    /// </summary>
    private bool rtk_pass = false;
    /// <summary>
    ///   Creates a new instance of Dns.
    /// </summary>
    public Dns(IContainer container, String rtk)
    {
      // Joining a container lets the container dispose this component.
      if (container != null) { container.Add(this); }
      try {
        this.syncObj = new System.Object();
        this.obj = new global::Xmpp.DnsResolver(this, this.syncObj);
        // Sets the default timeout to 60, which matches the DefaultValue on Timeout.
        this.obj.W(60);
      }
      catch (global::Xmpp.EngineException e) {  }
      if (global::Xmpp.IEngineAccess.R()) { rtk_pass = true; }
      else {
        // A key given explicitly takes precedence over any LicenseManager lookup.
        if (rtk != null) {
          this.rtk = rtk;
          global::Xmpp.LicenseHelper.L(58, typeof(Dns), rtk);
          rtk_pass = true;
        }
        else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
          // Locks on the LicenseManager type so that concurrent instances do not overwrite each
          // other's CurrentContext.
          lock (typeof(System.ComponentModel.LicenseManager)) {
            System.ComponentModel.LicenseContext oldCtx = System.ComponentModel.LicenseManager.CurrentContext;
            try {
              System.ComponentModel.LicenseManager.CurrentContext = new global::Xmpp.RuntimeLicenseContext();
              System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
              System.ComponentModel.LicenseManager.Validate(typeof(Dns), this);
            } catch (Exception e) {  }
            finally
            {
              // Unlocks before restoring the old context, because CurrentContext cannot be set
              // while the context is locked.
              System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
              System.ComponentModel.LicenseManager.CurrentContext = oldCtx;
            }
          }
        }
        else lob = System.ComponentModel.LicenseManager.Validate(typeof(Dns), this);
      }
    }

    /// <summary>
    /// Clears lob after disposing it, so a second call does not dispose it twice.
    /// </summary>
    private void MyDispose() {
      if (lob != null) {
        lob.Dispose();
        lob = null;
      }
      if (obj != null) obj.Dispose();
    }

    [DefaultValue("")]
    [Category("DNS")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Description("Runtime license key (derived automatically from the development license).")]
    public string RuntimeLicense {
      get {
        try {
          int rtk_len = 0;
          // When no key is held, one is derived on the first read. A failure leaves the key null.
          if (this.rtk == null || this.rtk.Length <= 0) {
            this.rtk = global::Xmpp.LicenseHelper.b(58, typeof(Dns), ref rtk_len);
          }
        }
        catch (Exception ex) { }
        // Never returns null, so designer serialization sees the empty default.
        return (this.rtk == null) ? "" : this.rtk;
      }
      set {
        // Null and empty values are ignored, so they never clear a key already held.
        if (value != null && value.Length > 0) this.rtk = value;
        // The value "-" is the only way to clear the key.
        if (value == "-") this.rtk = null;
      }
    }

    /// <summary>
    ///   Frees resources held by the Dns component.
    /// </summary>
    public override void Dispose() {
      // The finally block makes sure base.Dispose runs even if MyDispose throws.
      try {
        MyDispose();
      } finally { base.Dispose(); }
    }

    /// <summary>
    ///   Renders the Dns component in design mode.
    /// </summary>
    protected override void Render(System.Web.UI.HtmlTextWriter output)
    {
        // Writes output only when there is no live request, such as on a design surface. At
        // runtime this control renders nothing.
        if ( System.Web.HttpContext.Current == null )
            output.Write( String.Format(aspxRenderTemplate, this, ID, "IP*Works! V9 from Component Vendor - <a href='http://www.componentvendor.example/'>www.componentvendor.example</a>.") );
    }
    static object httpCtx = null;
    /// <summary>
    /// Template arguments: {0} is the control, {1} its ID and {2} the product line.
    /// </summary>
    static string aspxRenderTemplate = "<div style='display:inline-block;padding:4px;font:messagebox;color:buttontext;background-color:buttonface;border:solid 1px;border-color:buttonhighlight buttonshadow buttonshadow buttonhighlight;white-space:nowrap;'><b>{0}</b> - {1}<br/>{2}</div>";

    /// <summary>Returns version information.</summary>
    [Editor(typeof(AboutDnsTypeEditor),typeof(System.Drawing.Design.UITypeEditor))]
    [DefaultValue("IP*Works! V9 - www.componentvendor.example")]
    [Description("Information about the component. Click to visit the product web page.")]
    [ParenthesizePropertyName(true)]
    public string About {
      get { return "IP*Works! V9 [Build 6083]"; }
      // The setter does nothing, so the designer can show the property without it ever changing.
      set  {}
    }

    [Description("Information about errors during data delivery.")]
    public event OnErrorHandler OnError;

    public delegate void OnErrorHandler(object sender, DnsErrorEventArgs e);

    [Description("Fires after a DNS query.")]
    public event OnResponseHandler OnResponse;

    public delegate void OnResponseHandler(object sender, DnsResponseEventArgs e);

    /// <summary>
    ///   Gets/Sets the object to use for synchronization in a multi-threaded scenario.
    /// </summary>
    /// <remarks>
    ///   The SynchronizationContext object to use for synchronization in a multi-threaded scenario.
    /// </remarks>
    [Browsable(false)]
    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public object SyncRoot
    {
      // The lock object is kept in the resolver, not in the syncObj field.
      get { return obj.GetSyncRoot(); }
      set { obj.SetSyncRoot(value); }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description) {
      // When no handler is attached, no event data is built and the error is dropped here.
      if(OnError != null) {
        DnsErrorEventArgs e = new DnsErrorEventArgs();
        e.Charset = obj.GetCharset();
        e._ErrorCode = errorCode;
        e._Description = description;
        try {
          OnError(this, e);
        } catch (Exception ex) {
          // A handler exception does not escape to the caller. It is wrapped with code -1 and
          // passed back to the resolver.
          global::Xmpp.EngineException xwe = new global::Xmpp.EngineException(ex, -1, "External application error: " + ex.Message);
          obj.d(xwe);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireResponse(int requestId, string domain, int statusCode, string description, bool authoritative) {
      if(OnResponse != null) {
        DnsResponseEventArgs e = new DnsResponseEventArgs();
        e.Charset = obj.GetCharset();
        e._RequestId = requestId;
        e._Domain = domain;
        e._StatusCode = statusCode;
        e._Description = description;
        e._Authoritative = authoritative;
        try {
          OnResponse(this, e);
        } catch (Exception ex) {
          global::Xmpp.EngineException xwe = new global::Xmpp.EngineException(ex, -1, "External application error: " + ex.Message);
          // A handler exception is reported through OnError first, then passed to the resolver.
          // Note that errArgs.Charset is left null.
          if (OnError != null) {
            DnsErrorEventArgs errArgs = new DnsErrorEventArgs();
            errArgs._ErrorCode = xwe.e();
            errArgs._Description = xwe.f();
            OnError(this, errArgs);
          }
          obj.d(xwe);
        }
      }
    }

    /// <summary>
    ///   The collection of records returned in response to a query.
    /// </summary>
    /// <remarks>
    ///   This is the collection of DNS records received in response to a query. When a
    ///   response is received, the Records Record structures are populated for as many
    ///   records are as returned in the response.
    ///   The RecordSource parameter determines which records should be populated in the
    ///   Records collection.  This may be the main answer records that matched the query,
    ///   Authority records, or Additional records.
    ///   When a response is received that contains an error, the Records collection may be
    ///   empty and the caller must examine the StatusCode to determine if there is a
    ///   problem.
    /// </remarks>
    [Description("Collection of records in the last response.")]
    [Browsable(false)]
    [Category("DNS")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public DNSRecordList Records {
      get {
        try {
          // Builds a new list on each read, so keep one reference rather than reading the property
          // inside a loop.
          return new DNSRecordList(this.obj.GetCurrentRecordSection(), true);
        }
        catch (global::Xmpp.EngineException e) {
          // This getter throws the base IPWorksException, unlike the other members, which throw
          // IPWorksDnsException.
          throw new IPWorksException(e);
        }
      }
    }

    /// <summary>
    ///   The port to connect to on the DNS Server.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue(53)]
    [Description("The port to connect to on the DNS Server.")]
    [Category("DNS")]
    public int DNSPort {
      get {
        try {
          return ((global::Xmpp.DnsClient)obj).GetTimeout();
        }
        catch (global::Xmpp.EngineException e) {
          throw new IPWorksDnsException(e);
        }
      }
      set {
        try {
          this.obj.SetTimeout(value);
        }
        catch (global::Xmpp.EngineException e) {
          throw new IPWorksDnsException(e);
        }
      }
    }

    /// <summary>
    ///   The address of the DNS Server to query from.
    /// </summary>
    [Category("DNS")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [DefaultValue("")]
    [Description("The address of the DNS server.")]
    public string DNSServer {
      get {
        try {
          return obj.GetDnsServer();
        }
        catch (global::Xmpp.EngineException e) {
          throw new IPWorksDnsException(e);
        }
      }
      set {
        try {
          this.obj.ApplyDnsServer(value);
        }
        catch (global::Xmpp.EngineException e) {
          throw new IPWorksDnsException(e);
        }
      }
    }

    /// <summary>
    ///   The current status of the socket.
    /// </summary>
    [ReadOnly(true)]
    [Category("DNS")]
    [Browsable(true)]
    [Description("The current status of the component.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue(true)]
    public bool Idle {
      get {
        try {
          return this.obj.IsIdle();
        }
        catch (global::Xmpp.EngineException e) {
          throw new IPWorksDnsException(e);
        }
      }
    }

    /// <summary>
    ///   The name of the local host or user-assigned Internet interface through
    ///   which connections are initiated or accepted.
    /// </summary>
    [Category("DNS")]
    [Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
    [Browsable(true)]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string LocalHost {
      get {
        try {
          return obj.GetLocalHost();
        }
        catch (global::Xmpp.EngineException e) {
          throw new IPWorksDnsException(e);
        }
      }
      set {
        try {
          this.obj.SetLocalHost(value);
        }
        catch (global::Xmpp.EngineException e) {
          throw new IPWorksDnsException(e);
        }
      }
    }

    /// <summary>
    ///   Determines the record type to query from the DNS server specified.
    /// </summary>
    [Category("DNS")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue(DnsQueryTypes.qtAddress)]
    [Description("The record type to query.")]
    [Browsable(false)]
    public DnsQueryTypes QueryType {
      get {
        try {
          // The value is cast straight to the enum, so any integer the resolver returns passes
          // through without checking.
          return (DnsQueryTypes)obj.GetQueryType();
        }
        catch (global::Xmpp.EngineException e) {
          throw new IPWorksDnsException(e);
        }
      }
      set {
        try {
          this.obj.SetQueryType((int)value);
        }
        catch (global::Xmpp.EngineException e) {
          throw new IPWorksDnsException(e);
        }
      }
    }

    /// <summary>
    ///   Determines the source of the Records collection after a response has been received.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("The source of records provided in the Records properties .")]
    [Browsable(false)]
    [DefaultValue(DnsRecordSources.rsAnswerSection)]
    [Category("DNS")]
    public DnsRecordSources RecordSource {
      get {
        try {
          return (DnsRecordSources)obj.GetRecordSource();
        }
        catch (global::Xmpp.EngineException e) {
          throw new IPWorksDnsException(e);
        }
      }
      set {
        try {
          this.obj.SetRecordSource((int)value);
        }
        catch (global::Xmpp.EngineException e) {
          throw new IPWorksDnsException(e);
        }
      }
    }

    /// <summary>
    ///   Determines whether the component is set to perform recursive (true) or
    ///   iterative (false) queries.  True by default.
    /// </summary>
    [Category("DNS")]
    [DefaultValue(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("Determines whether to ask the DNSServer to recursively query other servers.")]
    [Browsable(false)]
    public bool Recursive {
      get {
        try {
          return this.obj.GetRecursionDesired();
        }
        catch (global::Xmpp.EngineException e) {
          throw new IPWorksDnsException(e);
        }
      }
      set {
        try {
          this.obj.SetRecursionDesired(value);
        }
        catch (global::Xmpp.EngineException e) {
          throw new IPWorksDnsException(e);
        }
      }
    }

    /// <summary>
    ///   The ID of the current DNS request.
    /// </summary>
    [Description("The ID of the current DNS request.")]
    [DefaultValue(1)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Category("DNS")]
    public int RequestId {
      get {
        try {
          return obj.GetRequestId();
        }
        catch (global::Xmpp.EngineException e) {
          throw new IPWorksDnsException(e);
        }
      }
      set {
        try {
          this.obj.SetRequestId(value);
        }
        catch (global::Xmpp.EngineException e) {
          throw new IPWorksDnsException(e);
        }
      }
    }

    /// <summary>
    ///   A human-readable interpretation of the StatusCode.
    /// </summary>
    [ReadOnly(true)]
    [Description("A standard string interpretation of StatusCode .")]
    [Category("DNS")]
    [DefaultValue("")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string Status {
      get {
        try {
          return obj.GetStatus();
        }
        catch (global::Xmpp.EngineException e) {
          throw new IPWorksDnsException(e);
        }
      }
    }

    /// <summary>
    ///   The status code from the request.
    /// </summary>
    /// <remarks>
    ///   The status code from the last request response. If this value indicates an error,
    ///   the Records collection should be studied to look for authority records that may
    ///   make reference to an alternate DNS server. If this value indicates success, look at
    ///   the Records collection for records returned in the answer section of the response.
    /// </remarks>
    [DefaultValue(0)]
    [ReadOnly(true)]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("DNS")]
    [Description("The success or error code for the DNS query.")]
    public int StatusCode {
      get {
        try {
          return this.obj.GetTimeout();
        }
        catch (global::Xmpp.EngineException e) {
          throw new IPWorksDnsException(e);
        }
      }
    }

    /// <summary>
    ///   A timeout to associate with new connections.
    /// </summary>
    [Browsable(true)]
    [Category("DNS")]
    [DefaultValue(60)]
    [Description("A timeout for the component.")]
    public int Timeout {
      get {
        try {
          return this.obj.q();
        }
        catch (global::Xmpp.EngineException e) {
          throw new IPWorksDnsException(e);
        }
      }
      set {
        try {
          this.obj.W(value);
        }
        catch (global::Xmpp.EngineException e) {
          throw new IPWorksDnsException(e);
        }
      }
    }

    public string Config(string configurationString) {
      // The licence is checked lazily on the first call when the constructor did not pass. The
      // same block appears in every public method.
      if (!this.rtk_pass) {
        global::Xmpp.LicenseHelper.L(58, typeof(Dns), rtk);
        this.rtk_pass = true;
      }
      // "NodeID" is answered locally and never reaches the resolver.
      if (configurationString == "NodeID") {
        return global::Xmpp.NodeIdProvider.GetNodeId();
      }
      try {
        return obj.Config(configurationString);
      }
      catch (global::Xmpp.EngineException e) {
        throw new IPWorksDnsException(e);
      }
    }

    public void DoEvents() {
      if (!this.rtk_pass) {
        global::Xmpp.LicenseHelper.L(58, typeof(Dns), rtk);
        this.rtk_pass = true;
      }
      try {
        this.obj.DoEvents();
      }
      catch (global::Xmpp.EngineException e) {
        throw new IPWorksDnsException(e);
      }
    }

    public string GetFieldValue(int recordIndex, string fieldName) {
      if (!this.rtk_pass) {
        global::Xmpp.LicenseHelper.L(58, typeof(Dns), rtk);
        this.rtk_pass = true;
      }
      try {
        return this.obj.GetRecordValue(recordIndex, fieldName);
      }
      catch (global::Xmpp.EngineException e) {
        throw new IPWorksDnsException(e);
      }
    }

    public void Interrupt() {
      if (!this.rtk_pass) {
        global::Xmpp.LicenseHelper.L(58, typeof(Dns), rtk);
        this.rtk_pass = true;
      }
      try {
        this.obj.Disconnect();
      }
      catch (global::Xmpp.EngineException e) {
        throw new IPWorksDnsException(e);
      }
    }

    public void Query(string domain) {
      if (!this.rtk_pass) {
        global::Xmpp.LicenseHelper.L(58, typeof(Dns), rtk);
        this.rtk_pass = true;
      }
      try {
        this.obj.Query(domain);
      }
      catch (global::Xmpp.EngineException e) {
        throw new IPWorksDnsException(e);
      }
    }

  }
}
