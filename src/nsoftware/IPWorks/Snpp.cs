using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Security;
using System.Web;
using System.Web.UI;
using System.Drawing.Design;
using Xmpp;

namespace nsoftware.IPWorks {
  /// <summary>
  ///  The Snpp component is used to send the pager of choice a message via the Simple Network Paging Protocol (SNPP).
  /// </summary>
  ///  <remarks>
  ///  The Snpp component is used to send alphanumeric messages to a pager. It implements clients side of the Simple Network Paging Protocol (SNPP) and allows for sending messages to pagers via a SNPP server.
  ///  
  /// <p>To send a message to a pager, first set the PagerId as well as the Message. Also specify values for <b>ServerName</b>, CallerId, and any other required properties for your pager system (for example, some systems may require that you set ServerPort). To send the message to the pager, simply call the <b>Send</b> method (the component will automatically call <b>Connect</b> and <b>Disconnect</b> unless you are already connected).</p>
  ///  
  ///  Note that different systems may have different requirements for sending a message. This is especially true when specifying the CallerId. Please check with your provider for the exact specifications required for sending messages.
  /// </remarks>
  [DefaultEvent("OnPITrail")]
  [LicenseProvider(typeof(SnppExtraValues))]
  public class Snpp : System.Web.UI.Control, IPiTrailEvents {
    /// <summary>
    /// Private lock token passed to LicenseManager.LockContext so only this class can unlock the
    /// context it installs.
    /// </summary>
    private static readonly object licenseManagerLock = new object();
    /// <summary>
    /// Always null here, so GetHttpContext falls through to HttpContext.Current.
    /// </summary>
    private static object httpCtx = null;

    /// <summary>
    /// Placeholders: {0} the control, {1} its ID, {2} product text.
    /// </summary>
    private static string aspxRenderTemplate = "<div style='display:inline-block;padding:4px;font:messagebox;color:buttontext;background-color:buttonface;border:solid 1px;border-color:buttonhighlight buttonshadow buttonshadow buttonhighlight;white-space:nowrap;'><b>{0}</b> - {1}<br/>{2}</div>";

    /// <summary>
    /// All properties and methods delegate to this engine; wrapper calls convert EngineException to
    /// IPWorksSnppException.
    /// </summary>
    SnppPagerClient  obj;
    object syncObj;
    /// <summary>
    /// Explicit runtime key, if any; used by RuntimeLicense and passed on before the first engine
    /// call.
    /// </summary>
    private string rtk; // OEM RUNTIME

    /// <summary>
    /// License returned by validation at design time; released in MyDispose.
    /// </summary>
    System.ComponentModel.License lob;

    public delegate void OnConnectionStatusHandler(object sender, SnppConnectionStatusEventArgs e);
    public delegate void OnErrorHandler(object sender, SnppErrorEventArgs e);
    public delegate void OnPITrailHandler(object sender, SnppPITrailEventArgs e);

    private static object GetHttpContextBase() {
      return System.Web.HttpContext.Current;
    }

    /// <summary>
    /// Any failure while reading the web context is treated as no context.
    /// </summary>
    private static object GetHttpContext() {
      try {
        return httpCtx ?? GetHttpContextBase();
      } catch {
        return null;
      }
    }

    /// <summary>
    /// Creates a new instance of Snpp.
    /// </summary>
    public Snpp() : this(null, null) {
    }

    /// <summary>
    /// Creates a new instance of Snpp.
    /// <param name="rtk">Runtime license key (OEM only).</param>
    /// </summary>
    public Snpp(string rtk) : this(null, rtk) { }

    /// <summary>
    /// Creates a new instance of Snpp.
    /// <param name="container">An IContainer that represents the container for the component.</param>
    /// </summary>
    public Snpp(System.ComponentModel.IContainer container) : this(container, null) { }

    /// <summary>
    /// Set once a runtime key has been registered; the guarded methods register it lazily when
    /// still false.
    /// </summary>
    private bool rtk_pass = false;

    /// <summary>
    /// Order matters: the engine is created and given defaults before licensing runs, because the
    /// license provider writes RuntimeLicense on this instance.
    /// </summary>
    public Snpp(System.ComponentModel.IContainer container, string rtk) {
      if(container != null)
        container.Add(this);

      try {
        syncObj = new object();
        // The shared syncObj lets the engine and SyncRoot lock on the same object.
        obj = new SnppPagerClient(this, syncObj);
        obj.SetCallNumber("");
        obj.SetMessageText("");
        obj.SetPagerId("");
        obj.SendRaw("");
        // Default timeout of 60 seconds, matching the Timeout DefaultValue.
        obj.W(60);
      } catch (EngineException) {}

      if (IEngineAccess.R()) {
        rtk_pass = true;
      } else if(null != rtk) {
        this.rtk = rtk;
        LicenseHelper.L(32, typeof(Snpp), rtk);
        rtk_pass = true;
      } else if(null != GetHttpContext() && (System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime)) {
        // Locking on the LicenseManager type serializes the context swap across threads in the
        // process.
        lock(typeof(System.ComponentModel.LicenseManager)) {
          System.ComponentModel.LicenseContext ctx = System.ComponentModel.LicenseManager.CurrentContext;

          try {
            System.ComponentModel.LicenseManager.CurrentContext = new RuntimeLicenseContext();
            System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
            System.ComponentModel.LicenseManager.Validate(typeof(Snpp), this);
          } catch (System.Exception) {
          } finally {
            // Unlock must come before the context is restored; a locked context cannot be
            // reassigned.
            System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
            System.ComponentModel.LicenseManager.CurrentContext = ctx;
          }
        }
      } else {
        // Outside a web request, validation may throw LicenseException out of the constructor.
        lob = System.ComponentModel.LicenseManager.Validate(typeof(Snpp), this);
      }
    }

    /// <summary>
    /// Safe to call more than once for the license, which is nulled after disposal.
    /// </summary>
    private void MyDispose() {
      if (null != lob) {
        lob.Dispose();
        lob = null;
      }

      if (null != obj) obj.Dispose();
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(false)]
    [Category("SNPP")]
    [Description("Runtime license key (derived automatically from the development license).")]
    [DefaultValue("")]
    public string RuntimeLicense {
      get {
        // A non-empty cached key is returned without touching LicenseHelper.
        if (null != rtk && rtk.Length > 0) return rtk;
        else {
          try {
            int just = 0;
            // The key is derived on demand and cached; a failure leaves rtk unchanged.
            rtk = LicenseHelper.b(32, typeof(Snpp), ref just);
          } catch (Exception) {}

          // Never returns null; an absent key reads as an empty string.
          return null == rtk ? "" : rtk;
        }
      }
      set {
        // Null or empty assignments are ignored so the designer cannot clear the key by accident.
        if (null != value && value.Length > 0) rtk = value;
        // "-" is the only way to clear the cached key.
        if (value == "-") rtk = null;
      }
    }

    /// <summary>
    /// MyDispose runs first, and base.Dispose runs even if it throws.
    /// </summary>
    public override void Dispose() {
      try {
        MyDispose();
      } finally {
        base.Dispose();
      }
    }

    protected override void Render(HtmlTextWriter output) {
      // Draws a placeholder only when there is no HTTP context, as in a designer surface.
      if (System.Web.HttpContext.Current == null) {
        output.Write(string.Format(aspxRenderTemplate, this, ID, "IP*Works! V9 from Example Vendor - <a href='http://www.vendor.example/'>www.vendor.example</a>."));
      }
    }

    /// <summary>
    /// Information about the component. Click to visit the product web page.
    /// </summary>
    [Description("Information about the component. Click to visit the product web page.")]
    [DefaultValue("IP*Works! V9 - www.vendor.example")]
    [ParenthesizePropertyName(true)]
    [Editor(typeof(AboutSnppTypeEditor), typeof(UITypeEditor))]
    public string About {
      // Read-only in effect: the setter discards values so the designer can still show the editor.
      get { return "IP*Works! V9 [Build 6083]"; }
      set { }
    }
    
    #region Events

    /// <summary>
    /// Fired to indicate changes in connection state.
    /// </summary>
    [Description("Fired to indicate changes in connection state.")]
    public event OnConnectionStatusHandler OnConnectionStatus;
    /// <summary>
    /// Information about errors during data delivery.
    /// </summary>
    [Description("Information about errors during data delivery.")]
    public event OnErrorHandler OnError;
    /// <summary>
    /// Traces the commands sent to the server, and the respective replies.
    /// </summary>
    [Description("Traces the commands sent to the server, and the respective replies.")]
    public event OnPITrailHandler OnPITrail;

    #endregion
    
    #region Methods


    /// <summary>
    /// Gets or sets an object that can be used to synchronize access to this component.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    public object SyncRoot {
      // Reads the sync root through the engine's interface; setting it replaces what callers lock
      // on.
      get { return obj.GetSyncRoot(); }
      set { obj.SetSyncRoot(value); }
    }


    /// <summary>
    /// This method is called internally to fire the ConnectionStatus event.
    /// <param name='connectionEvent'>A description of the connection event.</param>
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireConnectionStatus(string connectionEvent, int statusCode, string description) {
	  if(OnConnectionStatus != null) {
        SnppConnectionStatusEventArgs e = new SnppConnectionStatusEventArgs();
			e.Charset = obj.GetCharset();
      e._ConnectionEvent = connectionEvent;
      e._StatusCode = statusCode;
      e._Description = description;
      // A handler exception is reported to OnError, then to the engine, rather than propagating to
      // the caller.
      try {
        OnConnectionStatus(this, e);
      } catch (Exception ex) {
        // Code -1 marks errors raised by application handlers.
        EngineException exc = new EngineException(ex, -1, "External application error: " + ex.Message);
        if (OnError != null) {
          SnppErrorEventArgs err = new SnppErrorEventArgs();
          err._ErrorCode = exc.e();
          err._Description = exc.f();
          OnError(this, err);
        }
        obj.d(exc);
      }
	  }
    }

    /// <summary>
    /// This method is called internally to fire the Error event.
    /// <param name='errorCode'>An error code sent by the server.</param>
    /// <param name='description'>The description of the error sent by the server.</param>
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description) {
	  // With no handler attached, errors reported here are dropped.
	  if(OnError != null) {
      SnppErrorEventArgs e = new SnppErrorEventArgs();
      e.Charset = obj.GetCharset();
      e._ErrorCode = errorCode;
    e._Description = description;
      // A throwing error handler is not re-sent to OnError, which avoids recursion; the engine
      // alone gets it.
      try {
        OnError(this, e);
      } catch (Exception ex) {
        EngineException exc = new EngineException(ex, -1, "External application error: " + ex.Message);
        obj.d(exc);
      }
	  }
    }

    /// <summary>
    /// This method is called internally to fire the PITrail event.
    /// <param name='direction'>The direction of the PITrail event (0 = Client, 1 = Server).</param>
    /// <param name='message'>The message being sent or received.</param>
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FirePITrail(int direction, string message) {
	  if(OnPITrail != null) {
        SnppPITrailEventArgs e = new SnppPITrailEventArgs();
			e.Charset = obj.GetCharset();
        e._Direction = direction;
        e._Message = message;
        // Same handling as FireConnectionStatus: report to OnError, then to the engine.
        try {
          OnPITrail(this, e);
        } catch (Exception ex) {
          EngineException exc = new EngineException(ex, -1, "External application error: " + ex.Message);
          if (OnError != null) {
            SnppErrorEventArgs err = new SnppErrorEventArgs();
            err._ErrorCode = exc.e();
            err._Description = exc.f();
            OnError(this, err);
          }
          obj.d(exc);
        }
	  }
    }

    #endregion

    #region Properties


    /// <summary>
    /// A set of properties related to firewall access.
    /// </summary>
    [Category("SNPP")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(true)]
    [Description("A set of properties related to firewall access.")]
    public Firewall Firewall {
      get {
        try {
          FirewallSettings val = obj.GetFirewall();
          // A null engine setting becomes a null property, and ShouldSerializeFirewall then skips
          // it.
          return val != null ? new Firewall(val) : null;
        } catch (EngineException ex) {
           throw new IPWorksSnppException(ex);
        }
      }
      set {
        try {
          // Null clears the engine firewall settings; otherwise the wrapped settings object is
          // passed.
          obj.SetFirewall(value != null ? value.Unwrap() : null);
        } catch (EngineException ex) {
           throw new IPWorksSnppException(ex);
        }
      }
    }

	[EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeFirewall() {
      return Firewall != null;
    }

    /// <summary>
    /// The identifier of the caller.
    /// </summary>
    /// <remarks>
    ///  This property should be set to the identifier of the caller. The value must be of the format specified by the server (generally a TelePage number), and is normally required.
    /// </remarks>
    [Category("SNPP")]
    [DefaultValue("")]    
    [Browsable(true)]
    [Description("The identifier of the caller.")]
    public string CallerId {
      get {
        try {
          return obj.GetCallNumber();
        } catch (EngineException ex) {
           throw new IPWorksSnppException(ex);
        }
      }
      set {
        try {
          obj.SetCallNumber(value);
        } catch (EngineException ex) {
           throw new IPWorksSnppException(ex);
        }
      }
    }

    /// <summary>
    /// Used to send additional commands directly to the server.
    /// </summary>
    /// <remarks>
    ///  This property allows arbitrary SNPP commands to be sent to the server. It may be useful for using extended features supported by a particular server.
    /// 
    /// <p>See RFC 1861 for a detailed description of the commands available and their expected responses.</p>
    /// </remarks>
    [Category("SNPP")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue("")]    
    [Browsable(false)]
    [Description("Used to send additional commands directly to the server.")]
    public string Command {
      get {
        try {
          return "";
        } catch (EngineException ex) {
           throw new IPWorksSnppException(ex);
        }
      }
      set {
        try {
          // Each assignment queues the text for the engine; reading always yields an empty string.
          obj.SetPendingText(value);
        } catch (EngineException ex) {
           throw new IPWorksSnppException(ex);
        }
      }
    }

    /// <summary>
    /// Shows whether the component is connected.
    /// </summary>
    ///	<remarks>
    ///  When this property is set to true, a connection will be made to the host given by ServerName using port ServerPort. When this property is set to false, the connection will be closed.
    /// </remarks>
    [Category("SNPP")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue(false)]    
    [Browsable(false)]
    [Description("Shows whether the component is connected.")]
    public bool Connected {
      get {
        try {
          return obj.NA();
        } catch (EngineException ex) {
           throw new IPWorksSnppException(ex);
        }
      }
      set {
        try {
          // Setting true connects and false disconnects, so the setter can block or throw network
          // errors.
          obj.es(value);
        } catch (EngineException ex) {
           throw new IPWorksSnppException(ex);
        }
      }
    }

    /// <summary>
    /// The current status of the component.
    /// </summary>
    ///	<remarks>
    ///  This is false if a method (e.g. Connect, Send) is in progress; otherwise it is true.
    /// </remarks>
    [Category("SNPP")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    [DefaultValue(true)]    
    [Browsable(true)]
    [Description("The current status of the component.")]
    public bool Idle {
      get {
        try {
          return obj.IsIdle();
        } catch (EngineException ex) {
           throw new IPWorksSnppException(ex);
        }
      }
    }

    /// <summary>
    /// The last reply from the server.
    /// </summary>
    ///	<remarks>
    ///  This property contains the last server response to an SNPP command.
    /// </remarks>
    [Category("SNPP")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    [DefaultValue("")]    
    [Browsable(true)]
    [Description("The last reply from the server.")]
    public string LastReply {
      get {
        try {
          return obj.GetLastReply();
        } catch (EngineException ex) {
           throw new IPWorksSnppException(ex);
        }
      }
    }

    /// <summary>
    /// The name of the local host or user-assigned IP interface through which connections are initiated or accepted.
    /// </summary>
    ///	<remarks>
    ///  This property specifies the hostname or IP address of the network interface The component initiates the connection through. If empty (default), the default interface will be used.
    /// </remarks>
    [Category("SNPP")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue("")]    
    [Browsable(true)]
    [Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
    public string LocalHost {
      get {
        try {
          return obj.GetLocalHost();
        } catch (EngineException ex) {
           throw new IPWorksSnppException(ex);
        }
      }
      set {
        try {
          obj.SetLocalHost(value);
        } catch (EngineException ex) {
           throw new IPWorksSnppException(ex);
        }
      }
    }

    /// <summary>
    /// The message being sent (alphanumeric).
    /// </summary>
    ///	<remarks>
    ///  This property is the string that is to be sent to the pager. Note that some pager services may have restrictions on the size of this message. Also note that many pager services support only alphanumeric messages.
    /// </remarks>
    [Category("SNPP")]
    [DefaultValue("")]    
    [Browsable(true)]
    [Description("The message being sent (alphanumeric).")]
    public string Message {
      get {
        try {
          return obj.GetMessageText();
        } catch (EngineException ex) {
           throw new IPWorksSnppException(ex);
        }
      }
      set {
        try {
          obj.SetMessageText(value);
        } catch (EngineException ex) {
           throw new IPWorksSnppException(ex);
        }
      }
    }

    /// <summary>
    /// The identifying number of the pager to send a Message to.
    /// </summary>
    ///	<remarks>
    ///  Set this property to the identifying number of the receiver of the message to be sent.
    /// </remarks>
    [Category("SNPP")]
    [DefaultValue("")]    
    [Browsable(true)]
    [Description("The identifying number of the pager to send a Message to.")]
    public string PagerId {
      get {
        try {
          return obj.GetPagerId();
        } catch (EngineException ex) {
           throw new IPWorksSnppException(ex);
        }
      }
      set {
        try {
          obj.SetPagerId(value);
        } catch (EngineException ex) {
           throw new IPWorksSnppException(ex);
        }
      }
    }

    /// <summary>
    /// The name or address of the SNPP server.
    /// </summary>
    ///	<remarks>
    ///  Set this property to the name or address of the server from which the Message is to be sent.
    /// </remarks>
    [Category("SNPP")]
    [DefaultValue("")]    
    [Browsable(true)]
    [Description("The name or address of the SNPP server.")]
    public string ServerName {
      get {
        try {
          return obj.GetLastResponse();
        } catch (EngineException ex) {
           throw new IPWorksSnppException(ex);
        }
      }
      set {
        try {
          obj.SendRaw(value);
        } catch (EngineException ex) {
           throw new IPWorksSnppException(ex);
        }
      }
    }

    /// <summary>
    /// The server port for SNPP (default 444).
    /// </summary>
    ///	<remarks>
    ///  This property can be used to specify a remote port for SNPP (default 444). Change this value only if the SNPP server resides on a different port.
    /// </remarks>
    [Category("SNPP")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue(444)]    
    [Browsable(false)]
    [Description("The server port for SNPP (default 444).")]
    public int ServerPort {
      get {
        try {
          return obj.GetResponseCode();
        } catch (EngineException ex) {
           throw new IPWorksSnppException(ex);
        }
      }
      set {
        try {
          obj.SetTimeout(value);
        } catch (EngineException ex) {
           throw new IPWorksSnppException(ex);
        }
      }
    }

    /// <summary>
    /// A timeout for the component.
    /// </summary>
    ///	<remarks>
    ///  If this property is nonzero, the component will wait up to this many seconds for the completion of a method before generating an error condition. If set to 0, the component will wait indefinitely before returning from a function call. For example, if Timeout is set to 0 and Connect is called, the component will not return control until a connection is made or the host is unreachable.
    /// </remarks>
    [Category("SNPP")]
    [DefaultValue(60)]    
    [Browsable(true)]
    [Description("A timeout for the component.")]
    public int Timeout {
      get {
        try {
          return obj.q();
        } catch (EngineException ex) {
           throw new IPWorksSnppException(ex);
        }
      }
      set {
        try {
          // Value in seconds; 0 means wait indefinitely, as the remarks describe.
          obj.W(value);
        } catch (EngineException ex) {
           throw new IPWorksSnppException(ex);
        }
      }
    }

    #endregion

    #region Config

    public string Config(string configurationString) {
      // Each public operation first registers the runtime key if the constructor did not, so
      // licensing is set before any engine work.
      if(!rtk_pass) {
        LicenseHelper.L(32, typeof(Snpp), rtk);
        rtk_pass = true;
      }
	  // "NodeID" is answered locally without consulting the engine.
	  if (configurationString == "NodeID") return(NodeIdProvider.GetNodeId());
      try {
        return obj.Config(configurationString);
      } catch (EngineException ex) {
        throw new IPWorksSnppException(ex);
      }
    }

    #endregion
    
    #region Connection Methods

    /// <summary>
    /// Connect to an SNPP server.
    /// </summary>
    /// <remarks>
    /// This method may be used to connect to a server prior to invoking Send to send a message(s) via an SNPP server.
    /// </remarks>
    public void Connect() {
      if(!rtk_pass) {
        LicenseHelper.L(32, typeof(Snpp), rtk);
        rtk_pass = true;
      }
      try {
        obj.Connect();
      } catch (EngineException ex) {
        throw new IPWorksSnppException(ex);
      }
    }

    /// <summary>
    /// Close a connection to an SNPP server.
    /// </summary>
    /// <remarks>
    /// This method is used to close a connection that had previously been opened with a call to Connect.
    /// </remarks>
    public void Disconnect() {
      if(!rtk_pass) {
        LicenseHelper.L(32, typeof(Snpp), rtk);
        rtk_pass = true;
      }
      try {
        obj.Disconnect();
      } catch (EngineException ex) {
        throw new IPWorksSnppException(ex);
      }
    }

    #endregion
    
    #region Other Methods

    /// <summary>
    /// Process events from the internal message queue.
    /// </summary>
    /// <remarks>
    /// This method will process pending events.
    /// 
    /// 	<p><i>Warning:</i>It is important to remember that DoEvents will cause your application to block until the method completes.</p>
    /// </remarks>
    public void DoEvents() {
      if(!rtk_pass) {
        LicenseHelper.L(32, typeof(Snpp), rtk);
        rtk_pass = true;
      }
      try {
        obj.DoEvents();
      } catch (EngineException ex) {
        throw new IPWorksSnppException(ex);
      }
    }

    /// <summary>
    /// Interrupt the current method.
    /// </summary>
    /// <remarks>
    /// This method will interrupt the current method.
    /// </remarks>
    public void Interrupt() {
      if(!rtk_pass) {
        LicenseHelper.L(32, typeof(Snpp), rtk);
        rtk_pass = true;
      }
      try {
        obj.Interrupt();
      } catch (EngineException ex) {
        throw new IPWorksSnppException(ex);
      }
    }

    /// <summary>
    /// Reset the Snpp component.
    /// </summary>
    /// <remarks>
    /// This method resets all of the component's properties to their default values.
    /// </remarks>
    public void Reset() {
      if(!rtk_pass) {
        LicenseHelper.L(32, typeof(Snpp), rtk);
        rtk_pass = true;
      }
      try {
        obj.Reset();
      } catch (EngineException ex) {
        throw new IPWorksSnppException(ex);
      }
    }

    /// <summary>
    /// Send the current message to the SNPP server.
    /// </summary>
    /// <remarks>
    /// This method may be used to send a page. The current properties will be saved for future use. If desired, you may then set new properties and call this method again.
    /// 
    /// <p>This method will automatically call Connect and Disconnect if the component is not already connected.</p>
    /// </remarks>
    public void Send() {
      if(!rtk_pass) {
        LicenseHelper.L(32, typeof(Snpp), rtk);
        rtk_pass = true;
      }
		try {
        // Send connects and disconnects itself when not already connected.
        obj.Send();
      } catch (EngineException ex) {
        throw new IPWorksSnppException(ex);
      }
    }


    #endregion
  }
}
