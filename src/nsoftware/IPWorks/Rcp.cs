/*
 * Rcp is an ASP.NET control that forwards to a ComponentCore held in obj. Each property getter and
 * setter calls the core and rethrows any EngineException as IPWorksRcpException. Each public
 * method first runs a one-time license check, guarded by rtk_pass, and then calls the core. The
 * Fire methods build event arguments stamped with the core's charset and invoke any subscribed
 * handler. A handler that throws is wrapped, reported through OnError where one is set, and passed
 * to obj.d. The constructor seeds the core's defaults and then takes one of four license paths.
 */
namespace nsoftware.IPWorks {
using System;
using System.Web;
using System.ComponentModel;
using global::Xmpp;

/// <summary>
/// The exception type every Rcp property and method throws in place of the core's EngineException.
/// </summary>
[Serializable]
public class IPWorksRcpException : IPWorksException {
  public IPWorksRcpException() : base() {
  }

  public IPWorksRcpException(string msg) : base(msg) {
  }

  public IPWorksRcpException(string msg, System.Exception e) : base(msg, e) {
  }

  protected IPWorksRcpException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) {
  }

  /// <summary>
  /// Adds nothing to the serialized state; the attribute requires serialization-formatter
  /// permission from callers.
  /// </summary>
  [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter=true)]
  public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
    base.GetObjectData(info, context);
  }

  /// <summary>
  /// Used by each catch block in Rcp to rewrap an EngineException.
  /// </summary>
  internal IPWorksRcpException(EngineException e) : base(e) {
  }
}

/// <summary>
/// The fields are internal, so only the Fire methods fill them and handlers see read-only values;
/// the same layout is repeated in the other event-argument classes below.
/// </summary>
public class RcpConnectedEventArgs : EventArgs {
  /// <summary>
  /// Set from obj.GetCharset() when the event fires; this class exposes no getter for it.
  /// </summary>
  internal string Charset = null;
  internal int _StatusCode = 0;
  public int StatusCode {
    get { return _StatusCode; }
  }
  internal string _Description = null;
  public string Description {
    get { return _Description; }
  }
  public RcpConnectedEventArgs() {
  }
}

public class RcpConnectionStatusEventArgs : EventArgs {
  internal string Charset = null;
  internal string _ConnectionEvent = null;
  public string ConnectionEvent {
    get { return _ConnectionEvent; }
  }
  internal int _StatusCode = 0;
  public int StatusCode {
    get { return _StatusCode; }
  }
  internal string _Description = null;
  public string Description {
    get { return _Description; }
  }
  public RcpConnectionStatusEventArgs() {
  }
}

public class RcpDisconnectedEventArgs : EventArgs {
  internal string Charset = null;
  internal int _StatusCode = 0;
  public int StatusCode {
    get { return _StatusCode; }
  }
  internal string _Description = null;
  public string Description {
    get { return _Description; }
  }
  public RcpDisconnectedEventArgs() {
  }
}

public class RcpErrorEventArgs : EventArgs {
  internal string Charset = null;
  internal int _ErrorCode = 0;
  public int ErrorCode {
    get { return _ErrorCode; }
  }
  internal string _Description = null;
  public string Description {
    get { return _Description; }
  }
  public RcpErrorEventArgs() {
  }
}

public class RcpProgressEventArgs : EventArgs {
  internal string Charset = null;
  internal int _PercentDone = 0;
  public int PercentDone {
    get { return _PercentDone; }
  }
  public RcpProgressEventArgs() {
  }
}

/// <summary>
/// Because of the license provider attribute, LicenseManager.Validate(typeof(Rcp), ...) consults
/// RcpExtraValues.
/// </summary>
[DefaultEvent("OnProgress")]
[LicenseProviderAttribute(typeof(RcpExtraValues))]
public class Rcp : System.Web.UI.Control, global::Xmpp.IProgressEvents {
  /* private */
  private global::Xmpp.ComponentCore obj;
  /// <summary>
  /// The lock object handed to the core at construction.
  /// </summary>
  private object syncObj;
  /// <summary>
  /// Runtime key from the constructor, from the RuntimeLicense setter or from the getter's lookup;
  /// null means none is known.
  /// </summary>
  private string rtk;
  /// <summary>
  /// Holds the license returned by LicenseManager.Validate on the plain path; it is disposed and
  /// cleared in MyDispose.
  /// </summary>
  private System.ComponentModel.License lob;

  /* private event handlers */
  private OnConnectedHandler connectedHandler;
  private OnConnectionStatusHandler connectionStatusHandler;
  private OnDisconnectedHandler disconnectedHandler;
  private OnErrorHandler errorHandler;
  private OnProgressHandler progressHandler;

  /// <summary>
  /// Passed to LockContext and UnlockContext so the temporary context installed during web
  /// validation stays fixed while Validate runs.
  /// </summary>
  private static readonly object licenseManagerLock = new object();

  private static object httpCtx = null;
  /// <summary>
  /// The HttpContext reference sits in its own method, so any failure to resolve System.Web happens
  /// at the call made inside GetHttpContext's try block.
  /// </summary>
  private static object GetHttpContextBase() {
    return HttpContext.Current;
  }
  /// <summary>
  /// Returns httpCtx when it is non-null and HttpContext.Current otherwise; null outside a request
  /// or when the lookup throws.
  /// </summary>
  private static object GetHttpContext() {
    try {
      return httpCtx ?? GetHttpContextBase();
    } catch {
      // Will fail if System.Web.dll is not available
      return null;
    }
  }

  /// <summary>
  /// Each shorter constructor chains to the two-argument one, with null for a missing container or
  /// key.
  /// </summary>
  public Rcp() : this(null, null) {  }

  public Rcp(string rtk) : this(null, rtk) {  }

  public Rcp(System.ComponentModel.IContainer container) : this(container, null) {  }
  /// <summary>
  /// Set to true once a license step has run; while it is false, the first call to Config,
  /// DoEvents, GetFile, Interrupt or PutFile runs LicenseHelper.L with rtk.
  /// </summary>
  private bool rtk_pass = false;
  public Rcp(System.ComponentModel.IContainer container, string rtk) {
    // Registers with the designer or container when one is given.
    if (container != null) container.Add(this);
    try {
      syncObj = new object();
      obj = new global::Xmpp.ComponentCore(this, syncObj);
      // Seeds the defaults through the same core calls used by the setters of FileMode ("0600"),
      // LocalFile, Password, Protocol (0), RemoteFile, RemoteHost, Timeout (60) and User, in that
      // order.
      obj.h("0600");
      ((global::Xmpp.IReplyProvider)obj).x("");
      obj.k("");
      obj.g(0);
      obj.w("");
      obj.ef("");
      obj.W(60);
      obj.x("");
    } catch (global::Xmpp.EngineException) {
    }
    // The license paths are tried in order: IEngineAccess.R, then an explicit key, then a web
    // request at runtime, then plain LicenseManager validation. Only the first two set rtk_pass
    // here.
    if (global::Xmpp.IEngineAccess.R()) {
      rtk_pass = true;
    } else if (rtk != null) {
      this.rtk = rtk;
      global::Xmpp.LicenseHelper.L(45, typeof(Rcp), rtk);
      rtk_pass = true;
    } else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
      lock (typeof(LicenseManager)) {
        System.ComponentModel.LicenseContext oldContext = LicenseManager.CurrentContext;
        try {
          LicenseManager.CurrentContext = new global::Xmpp.RuntimeLicenseContext();
          LicenseManager.LockContext(licenseManagerLock);
          LicenseManager.Validate(typeof(Rcp), this);
        }
        catch (System.Exception) {
        }
        finally {
          // Unlocking must come first, because LicenseManager rejects a change to CurrentContext
          // while the context is locked.
          LicenseManager.UnlockContext(licenseManagerLock);
          LicenseManager.CurrentContext = oldContext;
        }
      }
    } else {
      // LicenseManager.Validate throws a LicenseException when no valid license is granted, so on
      // this path construction fails and no object is returned.
      lob = LicenseManager.Validate(typeof(Rcp), this);
    }
  }

 /// <summary>
 /// Releases the validated license, then the core; Dispose calls it ahead of base.Dispose.
 /// </summary>
 private void MyDispose() {
    if (lob != null) {
      lob.Dispose();
      lob = null;
    }
    if (obj != null) obj.Dispose();
  }

  [Browsable(false)]
  [Description("Runtime license key (derived automatically from the development license).")]
  [Category("RCP")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [DefaultValue("")]
  public String RuntimeLicense {
    get {
      // A non-empty cached key is returned at once. Otherwise the key is looked up with code 45
      // and cached, any failure is ignored, and "" is returned when none is found.
      if (!((rtk == null || rtk.Length <= 0))) return rtk;
      else {
        try {
          int dummy = 0;
          rtk = global::Xmpp.LicenseHelper.b(45, typeof(Rcp), ref dummy);
        } catch (Exception) {
        }
        return rtk == null ? "" : rtk;
      }
    }
    set {
      // Null or empty values leave the key unchanged. "-" clears it: the first line stores "-"
      // because its length is 1, and the second line then resets rtk to null.
      if ((value != null && value.Length > 0)) rtk = value;
      if ((value == "-")) rtk = null;
    }
  }

  public override void Dispose()
  {
    // The finally block makes base.Dispose run even when MyDispose throws.
    try { 
    	MyDispose() ; 
    } finally {
    	base.Dispose() ;
    }
  }

  /// <summary>
  /// {0} is this control's ToString(), {1} its ID and {2} a product line.
  /// </summary>
  static string aspxRenderTemplate = "<div style='display:inline-block;padding:4px;font:messagebox;color:buttontext;background-color:buttonface;border:solid 1px;border-color:buttonhighlight buttonshadow buttonshadow buttonhighlight;white-space:nowrap;'><b>{0}</b> - {1}<br/>{2}</div>";
  protected override void Render(System.Web.UI.HtmlTextWriter output) {
    // Writes the placeholder box only when there is no current HttpContext, as on a design
    // surface; during a real request the control renders nothing.
    if (System.Web.HttpContext.Current == null) {
      output.Write(string.Format(aspxRenderTemplate,
      	this, this.ID,
      	"IP*Works! V9 from Example Vendor - <a href='http://www.vendor.example/'>www.vendor.example</a>."
      ));
    }
  }

  [Editor(typeof(AboutRcpTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
  [ParenthesizePropertyName(true)]
  [DefaultValue("IP*Works! V9 - www.vendor.example")]
  [Description("Information about the component. Click to visit the product web page.")]
  public string About {
    // Returns a fixed string; the empty setter lets the designer show the property, with
    // AboutRcpTypeEditor, without storing anything.
    get { return "IP*Works! V9 [Build 6083]"; }
    set { }
  }

  // begin event handler support
  public delegate void OnConnectedHandler(object sender, RcpConnectedEventArgs e);
  [Description("Fired immediately after a connection completes (or fails).")]
  public event OnConnectedHandler OnConnected {
    // With Synchronized, each add and remove locks on this instance, so concurrent subscriptions
    // cannot lose a handler from the multicast delegate.
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    add { connectedHandler += value; }
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    remove { connectedHandler -= value; }
  }

  public delegate void OnConnectionStatusHandler(object sender, RcpConnectionStatusEventArgs e);
  [Description("Fired to indicate changes in connection state.")]
  public event OnConnectionStatusHandler OnConnectionStatus {
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    add { connectionStatusHandler += value; }
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    remove { connectionStatusHandler -= value; }
  }

  public delegate void OnDisconnectedHandler(object sender, RcpDisconnectedEventArgs e);
  [Description("Fired when a connection is closed.")]
  public event OnDisconnectedHandler OnDisconnected {
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    add { disconnectedHandler += value; }
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    remove { disconnectedHandler -= value; }
  }

  public delegate void OnErrorHandler(object sender, RcpErrorEventArgs e);
  [Description("Information about errors during data delivery.")]
  public event OnErrorHandler OnError {
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    add { errorHandler += value; }
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    remove { errorHandler -= value; }
  }

  public delegate void OnProgressHandler(object sender, RcpProgressEventArgs e);
  [Description("Fired whenever data is being transferred between the localhost and RemoteHost .")]
  public event OnProgressHandler OnProgress {
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    add { progressHandler += value; }
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    remove { progressHandler -= value; }
  }
  // end event handler support
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Browsable(false)]
  [Description("Gets or sets an object that can be used to synchronize access to this component.")]
  public object SyncRoot {
    // For general sync purposes, à la Control.Invoke, or any manner of locking this component.
    get {
      // Returns the core's sync root; the setter hands the new object to obj.e.
      return obj.GetSyncRoot();
    }
    set {
      obj.e(value);
    }
  }

  /* Exposed methods */
  /* The Fire methods are public so that event sinks can be attached to the */
  /* class instead of the component to catch events. */
  /* Do not call these directly unless you wish to simulate the */
  /* event. */

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireConnected(int statusCode, string description) {
    // With no subscriber, no arguments are built and nothing else happens.
    if (connectedHandler != null) {
      RcpConnectedEventArgs e = new RcpConnectedEventArgs();
      e.Charset = obj.GetCharset();
      e._StatusCode = statusCode;
      e._Description = description;
      try {
        connectedHandler(this, e);
      } catch (Exception ex) {
        // Any exception from the handler is wrapped with code -1 and an "External application
        // error: " prefix on its message.
        global::Xmpp.EngineException evex = new EngineException(ex, -1, "External application error: " + ex.Message);

        // OnError gets the wrapper's code and text. This call is not itself guarded, so an
        // exception thrown by the OnError handler leaves the method before obj.d runs.
        if (errorHandler != null) {
          RcpErrorEventArgs errev = new RcpErrorEventArgs();
          errev._ErrorCode = evex.e();
          errev._Description = evex.f();
          errorHandler(this, errev);
        }

        obj.d(evex);
      }
    }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireConnectionStatus(string connectionEvent, int statusCode, string description) {
    // Same flow as FireConnected, adding the connection-event text.
    if (connectionStatusHandler != null) {
      RcpConnectionStatusEventArgs e = new RcpConnectionStatusEventArgs();
      e.Charset = obj.GetCharset();
      e._ConnectionEvent = connectionEvent;
      e._StatusCode = statusCode;
      e._Description = description;
      try {
        connectionStatusHandler(this, e);
      } catch (Exception ex) {
        global::Xmpp.EngineException evex = new EngineException(ex, -1, "External application error: " + ex.Message);

        if (errorHandler != null) {
          RcpErrorEventArgs errev = new RcpErrorEventArgs();
          errev._ErrorCode = evex.e();
          errev._Description = evex.f();
          errorHandler(this, errev);
        }

        obj.d(evex);
      }
    }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireDisconnected(int statusCode, string description) {
    // Same flow as FireConnected, for OnDisconnected.
    if (disconnectedHandler != null) {
      RcpDisconnectedEventArgs e = new RcpDisconnectedEventArgs();
      e.Charset = obj.GetCharset();
      e._StatusCode = statusCode;
      e._Description = description;
      try {
        disconnectedHandler(this, e);
      } catch (Exception ex) {
        global::Xmpp.EngineException evex = new EngineException(ex, -1, "External application error: " + ex.Message);

        if (errorHandler != null) {
          RcpErrorEventArgs errev = new RcpErrorEventArgs();
          errev._ErrorCode = evex.e();
          errev._Description = evex.f();
          errorHandler(this, errev);
        }

        obj.d(evex);
      }
    }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireError(int errorCode, string description) {
    // Unlike the other Fire methods, a failing OnError handler is not reported back to OnError; it
    // goes straight to obj.d, so error reporting cannot re-enter itself.
    if (errorHandler != null) {
      RcpErrorEventArgs e = new RcpErrorEventArgs();
      e.Charset = obj.GetCharset();
      e._ErrorCode = errorCode;
      e._Description = description;
      try {
        errorHandler(this, e);
      } catch (Exception ex) {
        global::Xmpp.EngineException evex = new EngineException(ex, -1, "External application error: " + ex.Message);

        obj.d(evex);
      }
    }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireProgress(int percentDone) {
    // Same flow as FireConnected, carrying only PercentDone.
    if (progressHandler != null) {
      RcpProgressEventArgs e = new RcpProgressEventArgs();
      e.Charset = obj.GetCharset();
      e._PercentDone = percentDone;
      try {
        progressHandler(this, e);
      } catch (Exception ex) {
        global::Xmpp.EngineException evex = new EngineException(ex, -1, "External application error: " + ex.Message);

        if (errorHandler != null) {
          RcpErrorEventArgs errev = new RcpErrorEventArgs();
          errev._ErrorCode = evex.e();
          errev._Description = evex.f();
          errorHandler(this, errev);
        }

        obj.d(evex);
      }
    }
  }

  /* End of exposed method declarations */

  /* Overriding ShouldSerialize prevents Visual Studio from serializing */
  /* properties to the form  (.Designer.cs file) when codegen is used. */


  [Browsable(true)]
  [Category("RCP")]
  [Description("A set of properties related to firewall access.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  public Firewall Firewall {
    get {
      try {
        // Each read builds a new Firewall wrapper around the core's settings, or returns null when
        // the core has none.
        global::Xmpp.FirewallSettings p = obj.GetFirewall();
        return p != null ? new Firewall(p) : null;
      } catch (global::Xmpp.EngineException ex) {
        throw new IPWorksRcpException(ex);
      }
    }
    set {
      try {
        // A null value is passed on as null; otherwise the wrapped settings are taken back out
        // with Unwrap.
        obj.SetFirewall(value != null ? value.Unwrap() : null);
      } catch (global::Xmpp.EngineException e) {
        throw new IPWorksRcpException(e);
      }
    }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeFirewall() {
    return (this.Firewall != null);
  }

  [Browsable(true)]
  [Category("RCP")]
  [Description("The file mode for the RemoteFile .")]
  [DefaultValue("0600")]
  public string FileMode {
    get {
      try {
        return obj.Gi();
      } catch (global::Xmpp.EngineException e) {
        throw new IPWorksRcpException(e);
      }
    }
    set {
      try {
        // The constructor sets "0600" through this same call.
        obj.h(value);
      } catch (global::Xmpp.EngineException e) {
        throw new IPWorksRcpException(e);
      }
    }
  }

  [Browsable(true)]
  [Category("RCP")]
  [ReadOnly(true)]
  [DefaultValue(true)]
  [Description("The current status of the component.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public bool Idle {
    get {
      try {
        // Read-only; the value comes straight from the core on each read.
        return obj.Gj();
      } catch (global::Xmpp.EngineException e) {
        throw new IPWorksRcpException(e);
      }
    }
  }

  [Browsable(true)]
  [Category("RCP")]
  [DefaultValue("")]
  [Description("The file on the local host.")]
  public string LocalFile {
    get {
      try {
        return obj.C();
      } catch (global::Xmpp.EngineException e) {
        throw new IPWorksRcpException(e);
      }
    }
    set {
      try {
        ((global::Xmpp.IReplyProvider) obj).x(value);
      } catch (global::Xmpp.EngineException e) {
        throw new IPWorksRcpException(e);
      }
    }
  }

  [Browsable(true)]
  [Category("RCP")]
  [DefaultValue("")]
  [Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public string LocalHost {
    get {
      try {
        return obj.d();
      } catch (global::Xmpp.EngineException e) {
        throw new IPWorksRcpException(e);
      }
    }
    set {
      try {
        // Hidden from designer serialization, so it is never written to generated code.
        obj.Z(value);
      } catch (global::Xmpp.EngineException e) {
        throw new IPWorksRcpException(e);
      }
    }
  }

  [Browsable(false)]
  [Category("RCP")]
  [DefaultValue(0)]
  [Description("The TCP port in the local host where the component binds.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public int LocalPort {
    get {
      try {
        return obj.c();
      } catch (global::Xmpp.EngineException e) {
        throw new IPWorksRcpException(e);
      }
    }
    set {
      try {
        // Both ports are hidden and non-browsable; their default is 0.
        obj.ou(value);
      } catch (global::Xmpp.EngineException e) {
        throw new IPWorksRcpException(e);
      }
    }
  }

  [Browsable(true)]
  [Category("RCP")]
  [DefaultValue("")]
  [Description("The password associated with User .")]
  public string Password {
    get {
      try {
        return obj.Ga();
      } catch (global::Xmpp.EngineException e) {
        throw new IPWorksRcpException(e);
      }
    }
    set {
      try {
        obj.k(value);
      } catch (global::Xmpp.EngineException e) {
        throw new IPWorksRcpException(e);
      }
    }
  }

  [Browsable(true)]
  [Category("RCP")]
  [DefaultValue(RcpProtocols.protRexec)]
  [Description("Sets the protocol to use for the transfer.")]
  public RcpProtocols Protocol {
    get {
      try {
        // Enum casts do not validate, so an integer from the core with no matching RcpProtocols
        // member comes back as that raw number.
        return (RcpProtocols) obj.Gt();
      } catch (global::Xmpp.EngineException e) {
        throw new IPWorksRcpException(e);
      }
    }
    set {
      try {
        // The constructor sets 0 through this same call, matching the protRexec default.
        obj.g((int) value);
      } catch (global::Xmpp.EngineException e) {
        throw new IPWorksRcpException(e);
      }
    }
  }

  [Browsable(true)]
  [Category("RCP")]
  [DefaultValue("")]
  [Description("The file on the remote host.")]
  public string RemoteFile {
    get {
      try {
        return obj.GP();
      } catch (global::Xmpp.EngineException e) {
        throw new IPWorksRcpException(e);
      }
    }
    set {
      try {
        obj.w(value);
      } catch (global::Xmpp.EngineException e) {
        throw new IPWorksRcpException(e);
      }
    }
  }

  [Browsable(true)]
  [Category("RCP")]
  [DefaultValue("")]
  [Description("The remote host to which to connect.")]
  public string RemoteHost {
    get {
      try {
        return obj.Nw();
      } catch (global::Xmpp.EngineException e) {
        throw new IPWorksRcpException(e);
      }
    }
    set {
      try {
        obj.ef(value);
      } catch (global::Xmpp.EngineException e) {
        throw new IPWorksRcpException(e);
      }
    }
  }

  [Browsable(false)]
  [Category("RCP")]
  [DefaultValue(0)]
  [Description("The port for the service (REXEC or RSHELL).")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public int RemotePort {
    get {
      try {
        return obj.Nr();
      } catch (global::Xmpp.EngineException e) {
        throw new IPWorksRcpException(e);
      }
    }
    set {
      try {
        obj.eb(value);
      } catch (global::Xmpp.EngineException e) {
        throw new IPWorksRcpException(e);
      }
    }
  }

  [Browsable(true)]
  [Category("RCP")]
  [DefaultValue(60)]
  [Description("A timeout for the component.")]
  public int Timeout {
    get {
      try {
        return obj.q();
      } catch (global::Xmpp.EngineException e) {
        throw new IPWorksRcpException(e);
      }
    }
    set {
      try {
        // The constructor sets 60 through this same call.
        obj.W(value);
      } catch (global::Xmpp.EngineException e) {
        throw new IPWorksRcpException(e);
      }
    }
  }

  [Browsable(true)]
  [Category("RCP")]
  [DefaultValue("")]
  [Description("The identification of the remote user for a transfer.")]
  public string User {
    get {
      try {
        return obj.GH();
      } catch (global::Xmpp.EngineException e) {
        throw new IPWorksRcpException(e);
      }
    }
    set {
      try {
        // The constructor sets "" through this same call.
        obj.x(value);
      } catch (global::Xmpp.EngineException e) {
        throw new IPWorksRcpException(e);
      }
    }
  }

  /* Methods */
  public string Config(string configurationString) {
    // The deferred license step runs once per instance, before the first call that reaches the
    // core.
    if (!rtk_pass) {
      global::Xmpp.LicenseHelper.L(45, typeof(Rcp), rtk);
      rtk_pass = true;
    }
    // The exact, case-sensitive string "NodeID" is answered by NodeIdProvider without asking the
    // core; any other string goes to obj.Config.
    if (("NodeID" == configurationString)) {
      return global::Xmpp.NodeIdProvider.GetNodeId();
    }
    try {
      return obj.Config(configurationString);
    } catch (global::Xmpp.EngineException e) {
      throw new IPWorksRcpException(e);
    }
  }

  public void DoEvents() {
    if (!rtk_pass) {
      global::Xmpp.LicenseHelper.L(45, typeof(Rcp), rtk);
      rtk_pass = true;
    }
    try {
      // Each of the remaining methods does the same license step and then makes a single core
      // call, rethrowing EngineException as IPWorksRcpException.
      obj.DoEvents();
    } catch (global::Xmpp.EngineException e) {
      throw new IPWorksRcpException(e);
    }
  }

  public void GetFile() {
    if (!rtk_pass) {
      global::Xmpp.LicenseHelper.L(45, typeof(Rcp), rtk);
      rtk_pass = true;
    }
    try {
      obj.Gs();
    } catch (global::Xmpp.EngineException e) {
      throw new IPWorksRcpException(e);
    }
  }

  public void Interrupt() {
    if (!rtk_pass) {
      global::Xmpp.LicenseHelper.L(45, typeof(Rcp), rtk);
      rtk_pass = true;
    }
    try {
      obj.Interrupt();
    } catch (global::Xmpp.EngineException e) {
      throw new IPWorksRcpException(e);
    }
  }

  public void PutFile() {
    if (!rtk_pass) {
      global::Xmpp.LicenseHelper.L(45, typeof(Rcp), rtk);
      rtk_pass = true;
    }
    try {
      obj.GL();
    } catch (global::Xmpp.EngineException e) {
      throw new IPWorksRcpException(e);
    }
  }

  /* End of exposed method declarations */
}
}
