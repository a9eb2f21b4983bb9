/*
 * Exposes an XMPP engine as an ASP.NET control that a designer or page code can configure,
 * subscribe to and call. The constructor builds the engine around a lock object, seeds its
 * defaults through the same calls the property setters use, and then settles licensing along one
 * of four branches. It records in rtk_pass whether a license step is still owed on the first
 * method call. Properties and methods forward to the engine and rethrow its EngineException as the
 * library's own exception types. The engine is handed this instance, whose Fire methods build
 * event args, raise the public events, route handler exceptions to OnError and the engine, and
 * copy changed out-values back through one-element arrays.
 */
using System;
using System.Web;
using System.Web.UI;
using System.ComponentModel;
using nsoftware.IPWorks;
using Xmpp;

namespace nsoftware.IPWorks {
  /// <summary>Extended IPWorks XMPP class to include licensing information.</summary>
  [System.ComponentModel.LicenseProvider(typeof(XmppExtraValues))]
  [System.ComponentModel.DefaultEvent("OnTransfer")]
  public class Xmpp : System.Web.UI.Control, IXmppEvents
  {
    // The main implementation object.
    private XmppClient obj;
    
    // The lock object.
    internal object syncObj;

    // The runtime license.
    private string rtk;

    /// <summary>
    /// LockContext and UnlockContext must be given the same object, so this one is static, shared
    /// by every instance and never replaced.
    /// </summary>
    internal static readonly object licenseManagerLock = new object();
    /// <summary>
    /// When this is non-null, GetHttpContext returns it instead of reading HttpContext.Current.
    /// </summary>
    internal static object httpCtx = null;
    /// <summary>
    /// HttpContext.Current is null outside an ASP.NET request, for example on a design surface or
    /// in a console or service host.
    /// </summary>
    internal static object GetHttpContextBase() { return System.Web.HttpContext.Current;  }
    /// <summary>
    /// Yields httpCtx if it is set, otherwise the live request context. Any exception thrown while
    /// reading it is turned into null, so the constructor treats a failed lookup the same as having
    /// no request.
    /// </summary>
    internal static object GetHttpContext()
    {
      try {
        return httpCtx ?? GetHttpContextBase();
      } catch {
        return null;
      }
    }


    /// <summary>
    /// Holds the License returned by LicenseManager.Validate on the constructor's last branch. The
    /// other branches leave it null, and MyDispose disposes and clears it.
    /// </summary>
    private System.ComponentModel.License lob;

    /// <summary>Creates a new Xmpp with the default license.</summary>
    public Xmpp() 
      : this(null, null) 
    {
    }

        /// <summary>Creates a new Xmpp with a runtime license.</summary>
    public Xmpp(string rtk)
      : this(null, rtk)
    {
    }

    /// <summary>Creates a new Xmpp with a container.</summary>
    /// <param name="container">An IContainer that contains the component.</param>
    public Xmpp(System.ComponentModel.IContainer container)
      : this(container, null)
    {
    }

    /// <summary>
    /// Once this is true, public methods skip the license step. While it is false, the next method
    /// call passes the current rtk to LicenseHelper.L and then sets it. If L throws, the flag stays
    /// false, so the following call tries again.
    /// </summary>
    private bool rtk_pass = false;

    /// <summary>Creates a new Xmpp with both a container and a runtime license.</summary>
    public Xmpp(System.ComponentModel.IContainer container, string rtk)
    {
            // Adding the control to a container lets that container dispose it along with its
            // other components. The parameterless and key-only constructors pass null, which skips
            // this.
            if (container != null)
        container.Add(this);

      
      // If any seeding call below throws EngineException, the calls after it are skipped. The
      // constructor still goes on to licensing, so the object can be built with only part of its
      // defaults applied.
      try {
        // The lock object is created before the engine because the engine is built around it.
        // SyncRoot later reads and replaces the engine's sync root, not this field.
        syncObj = new object();
        // Passing this, which implements IXmppEvents, gives the engine the object whose Fire
        // methods raise the public events below.
        obj = new XmppClient(this, syncObj);
        // Each seeding call is the one the matching property setter makes, with the value that
        // property's DefaultValue attribute declares. For example, SetServiceDomain("") pairs with
        // AuthDomain, SetAuthMethodList("*") with AuthMethods and SetPort(5222) with IMPort.
        obj.SetServiceDomain("");
        obj.SetAuthMethodList("*");
        obj.SetPort(5222);
        obj.SetServerHost("");
        obj.SetSavePath("");
        obj.SetLocalFilePath("");
        obj.SetOutgoingBuffer("");
        obj.SetPassword("");
        // This resource string is the same text as the DefaultValue on the Resource property,
        // whose setter also calls ChangeResource.
        obj.ChangeResource("IP*Works! XMPP Agent");
        obj.SetServerName("");
        // Timeout's setter makes this same call with its value, and 60 matches Timeout's
        // DefaultValue of 60.
        obj.W(60);
        obj.ChangeUserName("");
        obj.SetServerOverride("");
      } catch (EngineException) {
        
      }
      // The first applicable branch wins. If IEngineAccess.R() is true, licensing is settled. A
      // supplied key is stored and passed to LicenseHelper.L immediately. Inside a request at
      // runtime, the type is validated under a temporary license context and any failure is
      // ignored. Otherwise Validate runs and its license is kept in lob. Only the first two
      // branches set rtk_pass, so under the last two the first public method call still runs
      // LicenseHelper.L.
      if (IEngineAccess.R()) {
        rtk_pass = true;
      } else if (rtk != null) {
        // The key is stored before L runs, so RuntimeLicense can return it without asking
        // LicenseHelper.b. If L throws, the exception leaves the constructor.
        this.rtk = rtk;
        LicenseHelper.L(70, typeof(Xmpp), rtk);
        rtk_pass = true;
      } else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
        // LicenseManager.CurrentContext is process-wide static state. Locking on the
        // LicenseManager type serializes this swap-and-restore among instances of this class
        // running on different request threads.
        lock (typeof(System.ComponentModel.LicenseManager)) {
          // The ambient context is saved here so the finally block can put it back whatever
          // Validate does.
          System.ComponentModel.LicenseContext ctx = System.ComponentModel.LicenseManager.CurrentContext;          
          try {
            // The context must be replaced before LockContext is called, because once the context
            // is locked LicenseManager rejects assignments to CurrentContext with
            // InvalidOperationException.
            System.ComponentModel.LicenseManager.CurrentContext = new RuntimeLicenseContext();
            System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
            // Any exception from Validate, including a LicenseException, is swallowed by the empty
            // catch. The returned License is not kept, so lob stays null on this branch and
            // MyDispose has nothing to release for it.
            System.ComponentModel.LicenseManager.Validate(typeof(Xmpp), this);
          } catch(Exception) {
          } finally {
            // Unlocking comes before the restore because the restore is itself a CurrentContext
            // assignment, which would throw while the context is still locked.
            System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
            System.ComponentModel.LicenseManager.CurrentContext = ctx;
          }
        }
      } else {
        // This branch covers design time and hosts with no request, using whatever license context
        // is ambient. A LicenseException from Validate is not caught here, so it leaves the
        // constructor. The returned license is held in lob until MyDispose releases it.
        lob = System.ComponentModel.LicenseManager.Validate(typeof(Xmpp), this);
      }
    }

    /// <summary>
    /// Releases the validated license first and then the engine. lob is set to null after disposal,
    /// so a repeated call does not dispose the same license twice.
    /// </summary>
    private void MyDispose()
    {
      if (lob != null) {
        lob.Dispose();
        lob = null;
      }
      if (obj != null) obj.Dispose();
    }

        /// <summary>Returns the runtime license key, if set.</summary>
    [DefaultValue("")]
    [System.ComponentModel.Category("XMPP")]
    [System.ComponentModel.Description("Runtime license key (derived automatically from the development license).")]
    [System.ComponentModel.Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public string RuntimeLicense {
      // A stored non-empty key is returned as is. Otherwise LicenseHelper.b is asked for one, and
      // its result, even null, is cached in rtk. Exceptions from b are ignored. Because a null rtk
      // is reported as an empty string, the getter never returns null.
      get { 
        if (rtk != null && rtk.Length > 0) return rtk;
        try {
          int rtklen = 0;
          rtk = LicenseHelper.b(70, typeof(Xmpp), ref rtklen);
        } catch (System.Exception) {
        }
        return rtk == null ? "" : rtk; 
      }
      // A null or empty value leaves rtk unchanged. Any other value is stored. "-" is the one
      // special case: the first test stores it and the second clears rtk to null, so the next get
      // falls back to LicenseHelper.b. A key set here also feeds the deferred LicenseHelper.L call
      // made by public methods.
      set { 
        if (value != null && value.Length > 0)
          rtk = value;
        if (value == "-")
          rtk = null;
      }
    }

    /// <summary>
    /// The try/finally makes the base Control.Dispose run even if releasing the license or the
    /// engine throws. That exception still propagates after the base disposal has finished.
    /// </summary>
    public override void Dispose() {
      try {
        MyDispose();
      } finally {
        base.Dispose();
      }
    }

    /// <summary>
    /// Composite format with three slots: {0} receives the control's ToString(), {1} its ID and {2}
    /// a line of product text, wrapped in an inline-block box styled with system colors.
    /// </summary>
    private static String aspxRenderTemplate = "<div style='display:inline-block;padding:4px;font:messagebox;color:buttontext;background-color:buttonface;border:solid 1px;border-color:buttonhighlight buttonshadow buttonshadow buttonhighlight;white-space:nowrap;'><b>{0}</b> - {1}<br/>{2}</div>";

    /// <summary>
    /// Writes the banner only when there is no current HTTP request, which is the design-surface
    /// case. During a real page request nothing is rendered, so the control adds no markup to
    /// served pages.
    /// </summary>
    protected override void Render(System.Web.UI.HtmlTextWriter output) {
      if (HttpContext.Current == null) {
        output.Write(String.Format(aspxRenderTemplate, this, this.ID, "IP*Works! V9 from /n software - <a href='http://www.nsoftware.example/'>www.nsoftware.example</a>."));
      }
    }

    #region Properties
    /// <summary>This property includes about information.</summary>
    [System.ComponentModel.Description("Information about the component. Click to visit the product web page.")]
    [System.ComponentModel.Editor(typeof(AboutXmppTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [DefaultValue("IP*Works! V9 - www.nsoftware.example")]
    [ParenthesizePropertyName(true)]
    public string About
    {
      // The version text is a constant, so the value shown in the property grid never changes.
      get { return "IP*Works! V9 [Build 6083]"; }
      set {  }
    }

    /// <summary>
    /// Reads and replaces the engine's sync root. Setting it does not change the syncObj field that
    /// was handed to the engine at construction.
    /// </summary>
    [System.ComponentModel.Description("Gets or sets an object that can be used to synchronize access to this component.")]
    [System.ComponentModel.Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public object SyncRoot {
      get { return obj.GetSyncRoot(); }
      set { obj.SetSyncRoot(value); }
    }

    #endregion

    #region Events

    #region OnBuddyUpdateHandler
    /// <summary>This delegate is the event handler interface for OnBuddyUpdate.</summary>
    public delegate void OnBuddyUpdateHandler(object sender, XmppBuddyUpdateEventArgs e);

    /// <summary>This event is fired whenever a roster entry is updated.</summary>
    [System.ComponentModel.Description("This event is fired whenever a roster entry is updated.")]
    public event OnBuddyUpdateHandler OnBuddyUpdate;

    /// <summary>
    /// Raised with the engine's index of the changed roster entry. The args carry only that index
    /// and the charset, so any further details have to be looked up by the handler.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireBuddyUpdate(int buddyIdx)
    {
      // With no subscribers the method returns before building args. The charset is not read, and
      // nothing reaches OnError or the engine.
      if (OnBuddyUpdate == null) return;
      XmppBuddyUpdateEventArgs e = new XmppBuddyUpdateEventArgs();

      // The charset is read from the engine on every raise, so a change to it shows up on the next
      // event without any caching here.
      e.Charset = obj.GetCharset();

      e._BuddyIdx = buddyIdx;
      
      
      // A handler exception is not rethrown. It is wrapped in an EngineException with code -1 and
      // a message such as "External application error: boom" for a handler that threw "boom". That
      // exception is raised through OnError if anyone subscribes, and then handed to obj.d.
      try {
        OnBuddyUpdate(this, e);
      } catch (System.Exception ex) {
        EngineException exc = new EngineException(ex, -1, "External application error: " + ex.Message);
        if (OnError != null) {
          XmppErrorEventArgs errArgs = new XmppErrorEventArgs();
          errArgs._ErrorCode = exc.e();
          errArgs._Description = exc.f();
          OnError(this, errArgs);
        }
        // obj.d runs whether or not OnError had subscribers, and only after OnError has returned.
        obj.d(exc);
      }
    }
    #endregion
    
    #region OnConnectedHandler
    /// <summary>This delegate is the event handler interface for OnConnected.</summary>
    public delegate void OnConnectedHandler(object sender, XmppConnectedEventArgs e);

    /// <summary>This event is fired when a connection to the IM Server is completed.</summary>
    [System.ComponentModel.Description("This event is fired when a connection to the IM Server is completed.")]
    public event OnConnectedHandler OnConnected;

    /// <summary>
    /// Passes the engine's status code and description through unchanged, and routes handler
    /// exceptions as FireBuddyUpdate does.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireConnected(int statusCode, string description)
    {
      if (OnConnected == null) return;
      XmppConnectedEventArgs e = new XmppConnectedEventArgs();

      e.Charset = obj.GetCharset();

      e._StatusCode = statusCode;
      e._Description = description;
      
      
      try {
        OnConnected(this, e);
      } catch (System.Exception ex) {
        EngineException exc = new EngineException(ex, -1, "External application error: " + ex.Message);
        if (OnError != null) {
          XmppErrorEventArgs errArgs = new XmppErrorEventArgs();
          errArgs._ErrorCode = exc.e();
          errArgs._Description = exc.f();
          OnError(this, errArgs);
        }
        obj.d(exc);
      }
    }
    #endregion
    
    #region OnConnectionStatusHandler
    /// <summary>This delegate is the event handler interface for OnConnectionStatus.</summary>
    public delegate void OnConnectionStatusHandler(object sender, XmppConnectionStatusEventArgs e);

    /// <summary>Fired to indicate changes in connection state.</summary>
    [System.ComponentModel.Description("Fired to indicate changes in connection state.")]
    public event OnConnectionStatusHandler OnConnectionStatus;

    /// <summary>
    /// Carries a connection event name together with a status code and description. All three are
    /// copied verbatim into the args, and nothing is read back after the handler returns.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireConnectionStatus(string connectionEvent, int statusCode, string description)
    {
      if (OnConnectionStatus == null) return;
      XmppConnectionStatusEventArgs e = new XmppConnectionStatusEventArgs();

      e.Charset = obj.GetCharset();

      e._ConnectionEvent = connectionEvent;
      e._StatusCode = statusCode;
      e._Description = description;
      
      
      try {
        OnConnectionStatus(this, e);
      } catch (System.Exception ex) {
        EngineException exc = new EngineException(ex, -1, "External application error: " + ex.Message);
        if (OnError != null) {
          XmppErrorEventArgs errArgs = new XmppErrorEventArgs();
          errArgs._ErrorCode = exc.e();
          errArgs._Description = exc.f();
          OnError(this, errArgs);
        }
        obj.d(exc);
      }
    }
    #endregion
    
    #region OnDisconnectedHandler
    /// <summary>This delegate is the event handler interface for OnDisconnected.</summary>
    public delegate void OnDisconnectedHandler(object sender, XmppDisconnectedEventArgs e);

    /// <summary>This event is fired when the chat service connection is lost.</summary>
    [System.ComponentModel.Description("This event is fired when the chat service connection is lost.")]
    public event OnDisconnectedHandler OnDisconnected;

    /// <summary>
    /// Passes the engine's status code and description to handlers verbatim. A handler exception
    /// goes first to OnError and then to obj.d, like the other one-way events.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireDisconnected(int statusCode, string description)
    {
      if (OnDisconnected == null) return;
      XmppDisconnectedEventArgs e = new XmppDisconnectedEventArgs();

      e.Charset = obj.GetCharset();

      e._StatusCode = statusCode;
      e._Description = description;
      
      
      try {
        OnDisconnected(this, e);
      } catch (System.Exception ex) {
        EngineException exc = new EngineException(ex, -1, "External application error: " + ex.Message);
        if (OnError != null) {
          XmppErrorEventArgs errArgs = new XmppErrorEventArgs();
          errArgs._ErrorCode = exc.e();
          errArgs._Description = exc.f();
          OnError(this, errArgs);
        }
        obj.d(exc);
      }
    }
    #endregion
    
    #region OnEndTransferHandler
    /// <summary>This delegate is the event handler interface for OnEndTransfer.</summary>
    public delegate void OnEndTransferHandler(object sender, XmppEndTransferEventArgs e);

    /// <summary>Fired when a file transfer completes.</summary>
    [System.ComponentModel.Description("Fired when a file transfer completes.")]
    public event OnEndTransferHandler OnEndTransfer;

    /// <summary>
    /// Reports the direction code, file id, file name and success flag as given. Unlike
    /// FireStartTransfer and FireTransfer, nothing is copied back, so changes the handler makes to
    /// the args are discarded.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireEndTransfer(int direction, string fileId, string filename, bool success)
    {
      if (OnEndTransfer == null) return;
      XmppEndTransferEventArgs e = new XmppEndTransferEventArgs();

      e.Charset = obj.GetCharset();

      e._Direction = direction;
      e._FileId = fileId;
      e._Filename = filename;
      e._Success = success;
      
      
      try {
        OnEndTransfer(this, e);
      } catch (System.Exception ex) {
        EngineException exc = new EngineException(ex, -1, "External application error: " + ex.Message);
        if (OnError != null) {
          XmppErrorEventArgs errArgs = new XmppErrorEventArgs();
          errArgs._ErrorCode = exc.e();
          errArgs._Description = exc.f();
          OnError(this, errArgs);
        }
        obj.d(exc);
      }
    }
    #endregion
    
    #region OnErrorHandler
    /// <summary>This delegate is the event handler interface for OnError.</summary>
    public delegate void OnErrorHandler(object sender, XmppErrorEventArgs e);

    /// <summary>This event is fired when the server sends a protocol error message.</summary>
    [System.ComponentModel.Description("This event is fired when the server sends a protocol error message.")]
    public event OnErrorHandler OnError;

    /// <summary>
    /// Unlike the other Fire methods, a handler exception here is not raised through OnError again,
    /// since that would re-enter the handler that just failed. It goes straight to obj.d.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description)
    {
      if (OnError == null) return;
      XmppErrorEventArgs e = new XmppErrorEventArgs();

      e.Charset = obj.GetCharset();

      e._ErrorCode = errorCode;
      e._Description = description;
      try {
        OnError(this, e);
      } catch (System.Exception ex) {
        EngineException exc = new EngineException(ex, -1, "External application error: " + ex.Message);
        obj.d(exc);
      }
    }
    #endregion
    
    #region OnIQHandler
    /// <summary>This delegate is the event handler interface for OnIQ.</summary>
    public delegate void OnIQHandler(object sender, XmppIQEventArgs e);

    /// <summary>This event is fired for IQ messages not normally supported by the component.</summary>
    [System.ComponentModel.Description("This event is fired for IQ messages not normally supported by the component.")]
    public event OnIQHandler OnIQ;

    /// <summary>
    /// The ignore argument is a one-element in/out slot. Its initial value is exposed to the
    /// handler, and whatever the handler leaves is written back. Example: the engine passes
    /// {false}, the handler sets the flag, and after return ignore[0] is true.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireIQ(string iq, string id, string from, string iqType, bool[] ignore)
    {
      if (OnIQ == null) return;
      XmppIQEventArgs e = new XmppIQEventArgs();

      e.Charset = obj.GetCharset();

      e._Iq = iq;
      e._Id = id;
      e._From = from;
      e._IqType = iqType;
      // Only element 0 is read. A zero-length array throws IndexOutOfRangeException here, before
      // any handler runs and outside the try block.
      e._Ignore = ignore[0];
      
      
      try {
        OnIQ(this, e);
      } catch (System.Exception ex) {
        EngineException exc = new EngineException(ex, -1, "External application error: " + ex.Message);
        if (OnError != null) {
          XmppErrorEventArgs errArgs = new XmppErrorEventArgs();
          errArgs._ErrorCode = exc.e();
          errArgs._Description = exc.f();
          OnError(this, errArgs);
        }
        obj.d(exc);
      }
      // The write-back comes after the catch, so it also runs when the handler threw, carrying any
      // change made before the throw. With no subscribers, the early return leaves ignore
      // untouched and the engine keeps its own value.
      ignore[0] = e._Ignore;
            
    }
    #endregion
    
    #region OnMessageInHandler
    /// <summary>This delegate is the event handler interface for OnMessageIn.</summary>
    public delegate void OnMessageInHandler(object sender, XmppMessageInEventArgs e);

    /// <summary>This event is fired upon receipt of a message.</summary>
    [System.ComponentModel.Description("This event is fired upon receipt of a message.")]
    public event OnMessageInHandler OnMessageIn;

    /// <summary>
    /// Ten values are copied into the args without checks. messageType stays an int here, so it is
    /// not validated against XmppMessageTypes. Nothing flows back to the engine afterwards.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireMessageIn(string messageId, string from, string domain, string resource, int messageType, string subject, string messageThread, string messageText, string messageHTML, string other)
    {
      if (OnMessageIn == null) return;
      XmppMessageInEventArgs e = new XmppMessageInEventArgs();

      e.Charset = obj.GetCharset();

      e._MessageId = messageId;
      e._From = from;
      e._Domain = domain;
      e._Resource = resource;
      e._MessageType = messageType;
      e._Subject = subject;
      e._MessageThread = messageThread;
      e._MessageText = messageText;
      e._MessageHTML = messageHTML;
      e._Other = other;
      
      
      try {
        OnMessageIn(this, e);
      } catch (System.Exception ex) {
        EngineException exc = new EngineException(ex, -1, "External application error: " + ex.Message);
        if (OnError != null) {
          XmppErrorEventArgs errArgs = new XmppErrorEventArgs();
          errArgs._ErrorCode = exc.e();
          errArgs._Description = exc.f();
          OnError(this, errArgs);
        }
        obj.d(exc);
      }
    }
    #endregion
    
    #region OnPITrailHandler
    /// <summary>This delegate is the event handler interface for OnPITrail.</summary>
    public delegate void OnPITrailHandler(object sender, XmppPITrailEventArgs e);

    /// <summary>This event is fired for all protocol messages.</summary>
    [System.ComponentModel.Description("This event is fired for all protocol messages.")]
    public event OnPITrailHandler OnPITrail;

    /// <summary>
    /// Hands handlers the direction code and the protocol text as the engine supplied them. This
    /// event is one-way: no slot is written back.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FirePITrail(int direction, string pi)
    {
      if (OnPITrail == null) return;
      XmppPITrailEventArgs e = new XmppPITrailEventArgs();

      e.Charset = obj.GetCharset();

      e._Direction = direction;
      e._Pi = pi;
      
      
      try {
        OnPITrail(this, e);
      } catch (System.Exception ex) {
        EngineException exc = new EngineException(ex, -1, "External application error: " + ex.Message);
        if (OnError != null) {
          XmppErrorEventArgs errArgs = new XmppErrorEventArgs();
          errArgs._ErrorCode = exc.e();
          errArgs._Description = exc.f();
          OnError(this, errArgs);
        }
        obj.d(exc);
      }
    }
    #endregion
    
    #region OnPresenceHandler
    /// <summary>This delegate is the event handler interface for OnPresence.</summary>
    public delegate void OnPresenceHandler(object sender, XmppPresenceEventArgs e);

    /// <summary>This event is fired when the presence of a subscribed entity changes.</summary>
    [System.ComponentModel.Description("This event is fired when the presence of a subscribed entity changes.")]
    public event OnPresenceHandler OnPresence;

    /// <summary>
    /// The availability code is stored as the raw int from the engine, with no mapping to
    /// XmppPresences, alongside the user, domain, resource and status strings.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FirePresence(string user, string domain, string resource, int availability, string status)
    {
      if (OnPresence == null) return;
      XmppPresenceEventArgs e = new XmppPresenceEventArgs();

      e.Charset = obj.GetCharset();

      e._User = user;
      e._Domain = domain;
      e._Resource = resource;
      e._Availability = availability;
      e._Status = status;
      
      
      try {
        OnPresence(this, e);
      } catch (System.Exception ex) {
        EngineException exc = new EngineException(ex, -1, "External application error: " + ex.Message);
        if (OnError != null) {
          XmppErrorEventArgs errArgs = new XmppErrorEventArgs();
          errArgs._ErrorCode = exc.e();
          errArgs._Description = exc.f();
          OnError(this, errArgs);
        }
        obj.d(exc);
      }
    }
    #endregion
    
    #region OnReadyToSendHandler
    /// <summary>This delegate is the event handler interface for OnReadyToSend.</summary>
    public delegate void OnReadyToSendHandler(object sender, XmppReadyToSendEventArgs e);

    /// <summary>Fired when IPPort is ready to send data.</summary>
    [System.ComponentModel.Description("Fired when IPPort is ready to send data.")]
    public event OnReadyToSendHandler OnReadyToSend;

    /// <summary>
    /// The args carry only the charset. Handlers learn nothing beyond the fact that the event
    /// fired.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireReadyToSend()
    {
      if (OnReadyToSend == null) return;
      XmppReadyToSendEventArgs e = new XmppReadyToSendEventArgs();

      e.Charset = obj.GetCharset();

      
      
      try {
        OnReadyToSend(this, e);
      } catch (System.Exception ex) {
        EngineException exc = new EngineException(ex, -1, "External application error: " + ex.Message);
        if (OnError != null) {
          XmppErrorEventArgs errArgs = new XmppErrorEventArgs();
          errArgs._ErrorCode = exc.e();
          errArgs._Description = exc.f();
          OnError(this, errArgs);
        }
        obj.d(exc);
      }
    }
    #endregion
    
    #region OnStartTransferHandler
    /// <summary>This delegate is the event handler interface for OnStartTransfer.</summary>
    public delegate void OnStartTransferHandler(object sender, XmppStartTransferEventArgs e);

    /// <summary>Fired when a file transfer begins.</summary>
    [System.ComponentModel.Description("Fired when a file transfer begins.")]
    public event OnStartTransferHandler OnStartTransfer;

    /// <summary>
    /// This event has two in/out slots, filename[0] and accept[0]. Example: the engine passes
    /// {"a.txt"} and {false}; the handler renames the file to b.txt and accepts it; after return
    /// filename[0] is "b.txt" and accept[0] is true.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireStartTransfer(int direction, string fileId, string user, string domain, string resource, string[] filename, string datetime, long size, bool[] accept)
    {
      if (OnStartTransfer == null) return;
      XmppStartTransferEventArgs e = new XmppStartTransferEventArgs();

      e.Charset = obj.GetCharset();

      e._Direction = direction;
      e._FileId = fileId;
      e._User = user;
      e._Domain = domain;
      e._Resource = resource;
      e._Filename = filename[0];
      e._Datetime = datetime;
      e._Size = size;
      e._Accept = accept[0];
      
      
      try {
        OnStartTransfer(this, e);
      } catch (System.Exception ex) {
        EngineException exc = new EngineException(ex, -1, "External application error: " + ex.Message);
        if (OnError != null) {
          XmppErrorEventArgs errArgs = new XmppErrorEventArgs();
          errArgs._ErrorCode = exc.e();
          errArgs._Description = exc.f();
          OnError(this, errArgs);
        }
        obj.d(exc);
      }
      // Both slots are written back after the catch, so a handler that changed them and then threw
      // still passes its changes on, provided the catch block returns normally.
      filename[0] = e._Filename;
      accept[0] = e._Accept;
            
    }
    #endregion
    
    #region OnSubscriptionRequestHandler
    /// <summary>This delegate is the event handler interface for OnSubscriptionRequest.</summary>
    public delegate void OnSubscriptionRequestHandler(object sender, XmppSubscriptionRequestEventArgs e);

    /// <summary>This event fires when a subscription request is received.</summary>
    [System.ComponentModel.Description("This event fires when a subscription request is received.")]
    public event OnSubscriptionRequestHandler OnSubscriptionRequest;

    /// <summary>
    /// The accept slot starts with the engine's value, which the handler can change. After return,
    /// accept[0] holds the handler's decision, or the engine's own value if there are no
    /// subscribers.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSubscriptionRequest(string from, string domain, bool[] accept)
    {
      if (OnSubscriptionRequest == null) return;
      XmppSubscriptionRequestEventArgs e = new XmppSubscriptionRequestEventArgs();

      e.Charset = obj.GetCharset();

      e._From = from;
      e._Domain = domain;
      e._Accept = accept[0];
      
      
      try {
        OnSubscriptionRequest(this, e);
      } catch (System.Exception ex) {
        EngineException exc = new EngineException(ex, -1, "External application error: " + ex.Message);
        if (OnError != null) {
          XmppErrorEventArgs errArgs = new XmppErrorEventArgs();
          errArgs._ErrorCode = exc.e();
          errArgs._Description = exc.f();
          OnError(this, errArgs);
        }
        obj.d(exc);
      }
      // Written back after the catch, in the same position as the other in/out events, so a
      // throwing handler's earlier change is kept.
      accept[0] = e._Accept;
            
    }
    #endregion
    
    #region OnSyncHandler
    /// <summary>This delegate is the event handler interface for OnSync.</summary>
    public delegate void OnSyncHandler(object sender, XmppSyncEventArgs e);

    /// <summary>This event fires upon a complete information synchronization with the server.</summary>
    [System.ComponentModel.Description("This event fires upon a complete information synchronization with the server.")]
    public event OnSyncHandler OnSync;

    /// <summary>
    /// The args carry only the charset, and this event has no out-values.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSync()
    {
      if (OnSync == null) return;
      XmppSyncEventArgs e = new XmppSyncEventArgs();

      e.Charset = obj.GetCharset();

      
      
      try {
        OnSync(this, e);
      } catch (System.Exception ex) {
        EngineException exc = new EngineException(ex, -1, "External application error: " + ex.Message);
        if (OnError != null) {
          XmppErrorEventArgs errArgs = new XmppErrorEventArgs();
          errArgs._ErrorCode = exc.e();
          errArgs._Description = exc.f();
          OnError(this, errArgs);
        }
        obj.d(exc);
      }
    }
    #endregion
    
    #region OnTransferHandler
    /// <summary>This delegate is the event handler interface for OnTransfer.</summary>
    public delegate void OnTransferHandler(object sender, XmppTransferEventArgs e);

    /// <summary>Fired during file transfer.</summary>
    [System.ComponentModel.Description("Fired during file transfer.")]
    public event OnTransferHandler OnTransfer;

    /// <summary>
    /// text is a reference type, so the args hold the engine's own byte array, not a copy. cancel
    /// is a one-element in/out slot whose final value reaches the engine after the handler returns.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTransfer(int direction, string fileId, string filename, long bytesTransferred, int percentDone, byte[] text, bool[] cancel)
    {
      if (OnTransfer == null) return;
      XmppTransferEventArgs e = new XmppTransferEventArgs();

      e.Charset = obj.GetCharset();

      e._Direction = direction;
      e._FileId = fileId;
      e._Filename = filename;
      e._BytesTransferred = bytesTransferred;
      e._PercentDone = percentDone;
      e._TextB = text;
      e._Cancel = cancel[0];
      
      
      try {
        OnTransfer(this, e);
      } catch (System.Exception ex) {
        EngineException exc = new EngineException(ex, -1, "External application error: " + ex.Message);
        if (OnError != null) {
          XmppErrorEventArgs errArgs = new XmppErrorEventArgs();
          errArgs._ErrorCode = exc.e();
          errArgs._Description = exc.f();
          OnError(this, errArgs);
        }
        obj.d(exc);
      }
      // A handler that sets the cancel flag turns cancel[0] from false to true here. With no
      // subscribers the early return leaves it as the engine passed it.
      cancel[0] = e._Cancel;
            
    }
    #endregion
    #endregion


    /// <summary>Collection of buddies in the buddy list.</summary>
    [System.ComponentModel.Browsable(true)]
    [System.ComponentModel.Category("XMPP")]
    [System.ComponentModel.Description("Collection of buddies in the buddy list.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public XMPPBuddyList Buddies {
      // Every read builds a new XMPPBuddyList around obj.BuddyList(), so two reads yield distinct
      // wrapper objects. Engine errors surface as IPWorksException rather than the
      // IPWorksXmppException used by most other members.
      get {
        try {
          
          return new XMPPBuddyList(obj.BuddyList(), true); 
        }
        catch(EngineException ex) {
          throw new nsoftware.IPWorks.IPWorksException(ex);
        }
      }
      
    }

    /// <summary>A set of properties related to firewall access.</summary>
    [System.ComponentModel.Browsable(true)]
    [System.ComponentModel.Category("XMPP")]
    [System.ComponentModel.Description("A set of properties related to firewall access.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public Firewall Firewall {
      // A null firewall from the engine is reported as null. Otherwise each read wraps the
      // engine's FirewallSettings in a new Firewall object.
      get {
        try {
          FirewallSettings retval = obj.GetFirewall();
          return retval != null ? new Firewall(retval) : null;
        }
        catch(EngineException ex) {
          throw new nsoftware.IPWorks.IPWorksXmppException(ex);
        }
      }
      // Null is passed through as null. Otherwise the wrapper's Unwrap() result, not the wrapper
      // itself, is handed to the engine.
      set {
        try {
                    obj.SetFirewall(value != null ? value.Unwrap() : null);
        }
        catch(EngineException ex) {
          throw new nsoftware.IPWorks.IPWorksXmppException(ex);
        }
      }
    }
    /// <summary>
    /// ComponentModel serializers find ShouldSerialize methods by name through reflection, so this
    /// one works even though it is private. It goes through the Firewall getter, building a wrapper
    /// just to test for null.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeFirewall() {
      return Firewall != null;
    }

    /// <summary>Collection of named registration fields.</summary>
    [System.ComponentModel.Browsable(false)]
    [System.ComponentModel.Category("XMPP")]
    [System.ComponentModel.Description("Collection of named registration fields.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public XMPPUserInfoMap UserInfo {
      // Each read wraps obj.RosterTable() in a new XMPPUserInfoMap. Like Buddies, engine errors
      // here become IPWorksException.
      get {
        try {
          
          return new XMPPUserInfoMap(obj.RosterTable()); 
        }
        catch(EngineException ex) {
          throw new nsoftware.IPWorks.IPWorksException(ex);
        }
      }
      
    }



    /// <summary>The domain under which the user will be authenticated.</summary>
    [System.ComponentModel.Browsable(true)]
    [System.ComponentModel.Category("XMPP")]
    [System.ComponentModel.Description("The domain under which the user will be authenticated.")]
    [DefaultValue("")]
    public string AuthDomain {
      // Every accessor follows this pattern: one engine call, with any EngineException rethrown as
      // IPWorksXmppException built from it. Exceptions of other types pass through unchanged.
      get {
        try {
          return obj.ServiceDomain();
        }
        catch(EngineException ex) {
          throw new nsoftware.IPWorks.IPWorksXmppException(ex);
        }
      }
      set {
        try {
          obj.SetServiceDomain(value);
        }
        catch(EngineException ex) {
          throw new nsoftware.IPWorks.IPWorksXmppException(ex);
        }
      }
    }

    /// <summary>Controls how the component authenticates itself with the XMPP server.</summary>
    [System.ComponentModel.Browsable(true)]
    [System.ComponentModel.Category("XMPP")]
    [System.ComponentModel.Description("Controls how the component authenticates itself with the XMPP server.")]
    [DefaultValue("*")]
    public string AuthMethods {
      // Starts as "*", seeded by the constructor with the same SetAuthMethodList call this setter
      // makes.
      get {
        try {
          return obj.AuthMethodList();
        }
        catch(EngineException ex) {
          throw new nsoftware.IPWorks.IPWorksXmppException(ex);
        }
      }
      set {
        try {
          obj.SetAuthMethodList(value);
        }
        catch(EngineException ex) {
          throw new nsoftware.IPWorks.IPWorksXmppException(ex);
        }
      }
    }

    /// <summary>This indicates the component's login status.</summary>
    [System.ComponentModel.Browsable(false)]
    [System.ComponentModel.Category("XMPP")]
    [System.ComponentModel.Description("This indicates the component's login status.")]
    [DefaultValue(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool Connected {
      // The getter reads obj.NA(), and the setter hands the flag to SetConnected. Hidden
      // serialization keeps designers from persisting a live connection state into markup.
      get {
        try {
          return obj.NA();
        }
        catch(EngineException ex) {
          throw new nsoftware.IPWorks.IPWorksXmppException(ex);
        }
      }
      set {
        try {
          obj.SetConnected(value);
        }
        catch(EngineException ex) {
          throw new nsoftware.IPWorks.IPWorksXmppException(ex);
        }
      }
    }

    /// <summary>The server port for XMPP (default 5222).</summary>
    [System.ComponentModel.Browsable(true)]
    [System.ComponentModel.Category("XMPP")]
    [System.ComponentModel.Description("The server port for XMPP (default 5222).")]
    [DefaultValue(5222)]
    public int IMPort {
      // No range check happens here, so any int, including 0 or a negative value, is passed to the
      // engine. It starts at 5222.
      get {
        try {
          return obj.GetPort();
        }
        catch(EngineException ex) {
          throw new nsoftware.IPWorks.IPWorksXmppException(ex);
        }
      }
      set {
        try {
          obj.SetPort(value);
        }
        catch(EngineException ex) {
          throw new nsoftware.IPWorks.IPWorksXmppException(ex);
        }
      }
    }

    /// <summary>This is the instant messaging server.</summary>
    [System.ComponentModel.Browsable(true)]
    [System.ComponentModel.Category("XMPP")]
    [System.ComponentModel.Description("This is the instant messaging server.")]
    [DefaultValue("")]
    public string IMServer {
      // Reading and writing go through differently named engine calls, DefaultServerName and
      // SetServerHost. A change to one side should be checked against the other.
      get {
        try {
          return obj.DefaultServerName();
        }
        catch(EngineException ex) {
          throw new nsoftware.IPWorks.IPWorksXmppException(ex);
        }
      }
      set {
        try {
          obj.SetServerHost(value);
        }
        catch(EngineException ex) {
          throw new nsoftware.IPWorks.IPWorksXmppException(ex);
        }
      }
    }

    /// <summary>The directory to which received files are saved.</summary>
    [System.ComponentModel.Browsable(true)]
    [System.ComponentModel.Category("XMPP")]
    [System.ComponentModel.Description("The directory to which received files are saved.")]
    [DefaultValue("")]
    public string LocalDirectory {
      // Stored in the engine through SetSavePath and read back with SavePath. The constructor
      // seeds it as an empty string.
      get {
        try {
          return obj.SavePath();
        }
        catch(EngineException ex) {
          throw new nsoftware.IPWorks.IPWorksXmppException(ex);
        }
      }
      set {
        try {
          obj.SetSavePath(value);
        }
        catch(EngineException ex) {
          throw new nsoftware.IPWorks.IPWorksXmppException(ex);
        }
      }
    }

    /// <summary>The path to the file that will be sent.</summary>
    [System.ComponentModel.Browsable(true)]
    [System.ComponentModel.Category("XMPP")]
    [System.ComponentModel.Description("The path to the file that will be sent.")]
    [DefaultValue("")]
    public string LocalFile {
      // Backed by the engine's LocalFilePath and SetLocalFilePath calls, seeded empty in the
      // constructor.
      get {
        try {
          return obj.LocalFilePath();
        }
        catch(EngineException ex) {
          throw new nsoftware.IPWorks.IPWorksXmppException(ex);
        }
      }
      set {
        try {
          obj.SetLocalFilePath(value);
        }
        catch(EngineException ex) {
          throw new nsoftware.IPWorks.IPWorksXmppException(ex);
        }
      }
    }

    /// <summary>The name of the local host or user-assigned IP interface through which connections are initiated or accepted.</summary>
    [System.ComponentModel.Browsable(true)]
    [System.ComponentModel.Category("XMPP")]
    [System.ComponentModel.Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string LocalHost {
      // Unlike the neighbouring string properties, this one is not seeded by the constructor, and
      // hidden serialization keeps designers from writing it out.
      get {
        try {
          return obj.GetLocalHost();
        }
        catch(EngineException ex) {
          throw new nsoftware.IPWorks.IPWorksXmppException(ex);
        }
      }
      set {
        try {
          obj.SetLocalHost(value);
        }
        catch(EngineException ex) {
          throw new nsoftware.IPWorks.IPWorksXmppException(ex);
        }
      }
    }

    /// <summary>This is the HTML version of the current message.</summary>
    [System.ComponentModel.Browsable(false)]
    [System.ComponentModel.Category("XMPP")]
    [System.ComponentModel.Description("This is the HTML version of the current message.")]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string MessageHTML {
      // Backed by the engine's HtmlBody and SetHtmlBody calls. Hidden from the designer and from
      // serialization.
      get {
        try {
          return obj.HtmlBody();
        }
        catch(EngineException ex) {
          throw new nsoftware.IPWorks.IPWorksXmppException(ex);
        }
      }
      set {
        try {
          obj.SetHtmlBody(value);
        }
        catch(EngineException ex) {
          throw new nsoftware.IPWorks.IPWorksXmppException(ex);
        }
      }
    }

    /// <summary>This property contains extra data elements for the current message.</summary>
    [System.ComponentModel.Browsable(true)]
    [System.ComponentModel.Category("XMPP")]
    [System.ComponentModel.Description("This property contains extra data elements for the current message.")]
    [DefaultValue("")]
    public string MessageOtherData {
      // Unlike the other Message properties, this one is browsable and serializable, so a designer
      // can persist it. It maps to OutgoingBuffer, which the constructor seeds empty.
      get {
        try {
          return obj.OutgoingBuffer();
        }
        catch(EngineException ex) {
          throw new nsoftware.IPWorks.IPWorksXmppException(ex);
        }
      }
      set {
        try {
          obj.SetOutgoingBuffer(value);
        }
        catch(EngineException ex) {
          throw new nsoftware.IPWorks.IPWorksXmppException(ex);
        }
      }
    }

    /// <summary>This is the subject of the current message.</summary>
    [System.ComponentModel.Browsable(false)]
    [System.ComponentModel.Category("XMPP")]
    [System.ComponentModel.Description("This is the subject of the current message.")]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string MessageSubject {
      // Backed by the engine's Subject and SetSubject calls.
      get {
        try {
          return obj.Subject();
        }
        catch(EngineException ex) {
          throw new nsoftware.IPWorks.IPWorksXmppException(ex);
        }
      }
      set {
        try {
          obj.SetSubject(value);
        }
        catch(EngineException ex) {
          throw new nsoftware.IPWorks.IPWorksXmppException(ex);
        }
      }
    }

    /// <summary>This is the plain text of the current message.</summary>
    [System.ComponentModel.Browsable(false)]
    [System.ComponentModel.Category("XMPP")]
    [System.ComponentModel.Description("This is the plain text of the current message.")]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string MessageText {
      // Backed by the engine's Body and SetBody calls.
      get {
        try {
          return obj.Body();
        }
        catch(EngineException ex) {
          throw new nsoftware.IPWorks.IPWorksXmppException(ex);
        }
      }
      set {
        try {
          obj.SetBody(value);
        }
        catch(EngineException ex) {
          throw new nsoftware.IPWorks.IPWorksXmppException(ex);
        }
      }
    }

    /// <summary>This is the thread name of the current message.</summary>
    [System.ComponentModel.Browsable(false)]
    [System.ComponentModel.Category("XMPP")]
    [System.ComponentModel.Description("This is the thread name of the current message.")]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string MessageThread {
      // Backed by the engine's Thread and SetThread calls.
      get {
        try {
          return obj.Thread();
        }
        catch(EngineException ex) {
          throw new nsoftware.IPWorks.IPWorksXmppException(ex);
        }
      }
      set {
        try {
          obj.SetThread(value);
        }
        catch(EngineException ex) {
          throw new nsoftware.IPWorks.IPWorksXmppException(ex);
        }
      }
    }

    /// <summary>This is the type of the current message.</summary>
    [System.ComponentModel.Browsable(false)]
    [System.ComponentModel.Category("XMPP")]
    [System.ComponentModel.Description("This is the type of the current message.")]
    [DefaultValue(XmppMessageTypes.mtNormal)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public XmppMessageTypes MessageType {
      // C# enum casts do not validate, so an engine index with no named XmppMessageTypes member
      // comes back as an unnamed enum value. The setter likewise sends any cast value on as an
      // int.
      get {
        try {
          return (XmppMessageTypes) obj.MessageTypeIndex();
        }
        catch(EngineException ex) {
          throw new nsoftware.IPWorks.IPWorksXmppException(ex);
        }
      }
      set {
        try {
          obj.SetMessageTypeIndex((int)value);
        }
        catch(EngineException ex) {
          throw new nsoftware.IPWorks.IPWorksXmppException(ex);
        }
      }
    }

    /// <summary>This is the user's password.</summary>
    [System.ComponentModel.Browsable(true)]
    [System.ComponentModel.Category("XMPP")]
    [System.ComponentModel.Description("This is the user's password.")]
    [DefaultValue("")]
    public string Password {
      // Backed by the engine's Password and SetPassword calls and seeded empty by the constructor.
      get {
        try {
          return obj.Password();
        }
        catch(EngineException ex) {
          throw new nsoftware.IPWorks.IPWorksXmppException(ex);
        }
      }
      set {
        try {
          obj.SetPassword(value);
        }
        catch(EngineException ex) {
          throw new nsoftware.IPWorks.IPWorksXmppException(ex);
        }
      }
    }

    /// <summary>This is the availability of the entity.</summary>
    [System.ComponentModel.Browsable(false)]
    [System.ComponentModel.Category("XMPP")]
    [System.ComponentModel.Description("This is the availability of the entity.")]
    [DefaultValue(XmppPresences.pcChat)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public XmppPresences Presence {
      // The cast both ways is unchecked, as with MessageType. For example, an engine code outside
      // XmppPresences' members comes back as a bare numeric enum value.
      get {
        try {
          return (XmppPresences) obj.PresenceCode();
        }
        catch(EngineException ex) {
          throw new nsoftware.IPWorks.IPWorksXmppException(ex);
        }
      }
      set {
        try {
          obj.SetPresenceCode((int)value);
        }
        catch(EngineException ex) {
          throw new nsoftware.IPWorks.IPWorksXmppException(ex);
        }
      }
    }

    /// <summary>This is the resource for the current session.</summary>
    [System.ComponentModel.Browsable(true)]
    [System.ComponentModel.Category("XMPP")]
    [System.ComponentModel.Description("This is the resource for the current session.")]
    [DefaultValue("IP*Works! XMPP Agent")]
    public string Resource {
      // The setter calls ChangeResource, the same call the constructor uses to seed the default
      // text.
      get {
        try {
          return obj.Resource();
        }
        catch(EngineException ex) {
          throw new nsoftware.IPWorks.IPWorksXmppException(ex);
        }
      }
      set {
        try {
          obj.ChangeResource(value);
        }
        catch(EngineException ex) {
          throw new nsoftware.IPWorks.IPWorksXmppException(ex);
        }
      }
    }

    /// <summary>The XMPP server's domain.</summary>
    [System.ComponentModel.Browsable(true)]
    [System.ComponentModel.Category("XMPP")]
    [System.ComponentModel.Description("The XMPP server's domain.")]
    [DefaultValue("")]
    public string ServerDomain {
      // Reads go to ServerHostName and writes to SetServerName, which the constructor seeds with
      // an empty string.
      get {
        try {
          return obj.ServerHostName();
        }
        catch(EngineException ex) {
          throw new nsoftware.IPWorks.IPWorksXmppException(ex);
        }
      }
      set {
        try {
          obj.SetServerName(value);
        }
        catch(EngineException ex) {
          throw new nsoftware.IPWorks.IPWorksXmppException(ex);
        }
      }
    }

    /// <summary>Description of the availability of this entity.</summary>
    [System.ComponentModel.Browsable(false)]
    [System.ComponentModel.Category("XMPP")]
    [System.ComponentModel.Description("Description of the availability of this entity.")]
    [DefaultValue("Available for Chat.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string Status {
      // Backed by the engine's StatusText and SetStatusText calls.
      get {
        try {
          return obj.StatusText();
        }
        catch(EngineException ex) {
          throw new nsoftware.IPWorks.IPWorksXmppException(ex);
        }
      }
      set {
        try {
          obj.SetStatusText(value);
        }
        catch(EngineException ex) {
          throw new nsoftware.IPWorks.IPWorksXmppException(ex);
        }
      }
    }

    /// <summary>A timeout for the component.</summary>
    [System.ComponentModel.Browsable(true)]
    [System.ComponentModel.Category("XMPP")]
    [System.ComponentModel.Description("A timeout for the component.")]
    [DefaultValue(60)]
    public int Timeout {
      // The getter reads obj.q() and the setter calls obj.W(). No bounds are checked here, and the
      // constructor seeds 60 through W.
      get {
        try {
          return obj.q();
        }
        catch(EngineException ex) {
          throw new nsoftware.IPWorks.IPWorksXmppException(ex);
        }
      }
      set {
        try {
          obj.W(value);
        }
        catch(EngineException ex) {
          throw new nsoftware.IPWorks.IPWorksXmppException(ex);
        }
      }
    }

    /// <summary>The user portion of this entity's Jabber ID.</summary>
    [System.ComponentModel.Browsable(true)]
    [System.ComponentModel.Category("XMPP")]
    [System.ComponentModel.Description("The user portion of this entity's Jabber ID.")]
    [DefaultValue("")]
    public string User {
      // Reads UserName and writes through ChangeUserName, the same call the constructor uses to
      // seed an empty value.
      get {
        try {
          return obj.UserName();
        }
        catch(EngineException ex) {
          throw new nsoftware.IPWorks.IPWorksXmppException(ex);
        }
      }
      set {
        try {
          obj.ChangeUserName(value);
        }
        catch(EngineException ex) {
          throw new nsoftware.IPWorks.IPWorksXmppException(ex);
        }
      }
    }

    /// <summary>Gets or sets the domain value used for Jabber IDs.</summary>
    [System.ComponentModel.Browsable(true)]
    [System.ComponentModel.Category("XMPP")]
    [System.ComponentModel.Description("Gets or sets the domain value used for Jabber IDs.")]
    [DefaultValue("")]
    public string UserDomain {
      // Reads ServerAddress and writes through SetServerOverride, which the constructor seeds
      // empty.
      get {
        try {
          return obj.ServerAddress();
        }
        catch(EngineException ex) {
          throw new nsoftware.IPWorks.IPWorksXmppException(ex);
        }
      }
      set {
        try {
          obj.SetServerOverride(value);
        }
        catch(EngineException ex) {
          throw new nsoftware.IPWorks.IPWorksXmppException(ex);
        }
      }
    }



    /// <summary>Adds an entity to the buddy list.</summary>
    public void Add(string jabberId, string name, string groups) {
      // Every public method begins with this deferred license step. It passes the current rtk,
      // which may have been set later through RuntimeLicense or may be null, to LicenseHelper.L.
      // On success the flag is set, so later calls skip the step. If L throws, the exception
      // propagates before the engine is touched.
      if (!rtk_pass) {
        LicenseHelper.L(70, typeof(Xmpp), rtk);
        rtk_pass = true;
      }
      try {
        // The three strings go to AddBuddy unchanged. Any EngineException is rethrown as
        // IPWorksXmppException.
        obj.AddBuddy(jabberId, name, groups);
      }
      catch(EngineException ex) {
        throw new nsoftware.IPWorks.IPWorksXmppException(ex);
      }
    }
    

    /// <summary>Cancels a subscription request.</summary>
    public void Cancel(string jabberId) {
      if (!rtk_pass) {
        LicenseHelper.L(70, typeof(Xmpp), rtk);
        rtk_pass = true;
      }
      try {
        // Maps to the engine's DenySubscription with the given id unchanged.
        obj.DenySubscription(jabberId);
      }
      catch(EngineException ex) {
        throw new nsoftware.IPWorks.IPWorksXmppException(ex);
      }
    }
    

    /// <summary>Changes the password for the user's account.</summary>
    public void ChangePassword(string password) {
      if (!rtk_pass) {
        LicenseHelper.L(70, typeof(Xmpp), rtk);
        rtk_pass = true;
      }
      try {
        // Passes the new password to the engine's ChangePassword call.
        obj.ChangePassword(password);
      }
      catch(EngineException ex) {
        throw new nsoftware.IPWorks.IPWorksXmppException(ex);
      }
    }
    

    /// <summary>Constructs and sends a presence message to the Jabber server.</summary>
    public void ChangePresence(int presenceCode, string status) {
      if (!rtk_pass) {
        LicenseHelper.L(70, typeof(Xmpp), rtk);
        rtk_pass = true;
      }
      try {
        // The presence code is a raw int, not an XmppPresences value, so it reaches SetPresence
        // without any enum check.
        obj.SetPresence(presenceCode, status);
      }
      catch(EngineException ex) {
        throw new nsoftware.IPWorks.IPWorksXmppException(ex);
      }
    }
    

    /// <summary>Sets or retrieves a configuration setting.</summary>
    public string Config(string configurationString) {
      // The license step runs even for the NodeID query answered locally below.
      if (!rtk_pass) {
        LicenseHelper.L(70, typeof(Xmpp), rtk);
        rtk_pass = true;
      }
      // Only the exact, case-sensitive string "NodeID" is answered by NodeIdProvider without the
      // engine. Inputs such as "nodeid" or "NodeID=x" fall through to obj.Config.
      if (configurationString == "NodeID") {
        return NodeIdProvider.GetNodeId();
      }
      try {
        return obj.Config(configurationString);
      }
      catch(EngineException ex) {
        throw new nsoftware.IPWorks.IPWorksXmppException(ex);
      }
    }
    

    /// <summary>Initiates data connection and login.</summary>
    public void Connect(string user, string password) {
      if (!rtk_pass) {
        LicenseHelper.L(70, typeof(Xmpp), rtk);
        rtk_pass = true;
      }
      try {
        // The user and password arguments are passed to the engine's Login call.
        obj.Login(user, password);
      }
      catch(EngineException ex) {
        throw new nsoftware.IPWorks.IPWorksXmppException(ex);
      }
    }
    

    /// <summary>End chat session and close connection to server.</summary>
    public void Disconnect() {
      if (!rtk_pass) {
        LicenseHelper.L(70, typeof(Xmpp), rtk);
        rtk_pass = true;
      }
      try {
        // Forwards to the engine's Disconnect, with engine errors rethrown as
        // IPWorksXmppException.
        obj.Disconnect();
      }
      catch(EngineException ex) {
        throw new nsoftware.IPWorks.IPWorksXmppException(ex);
      }
    }
    

    /// <summary>This method processes events from the TCP stack.</summary>
    public void DoEvents() {
      if (!rtk_pass) {
        LicenseHelper.L(70, typeof(Xmpp), rtk);
        rtk_pass = true;
      }
      try {
        // Forwards to the engine's DoEvents.
        obj.DoEvents();
      }
      catch(EngineException ex) {
        throw new nsoftware.IPWorks.IPWorksXmppException(ex);
      }
    }
    

    /// <summary>Interrupt the current method.</summary>
    public void Interrupt() {
      if (!rtk_pass) {
        LicenseHelper.L(70, typeof(Xmpp), rtk);
        rtk_pass = true;
      }
      try {
        // Interrupt forwards to the engine's Close call.
        obj.Close();
      }
      catch(EngineException ex) {
        throw new nsoftware.IPWorks.IPWorksXmppException(ex);
      }
    }
    

    /// <summary>Requests the presence of the specified entity.</summary>
    public void ProbePresence(string jabberId) {
      if (!rtk_pass) {
        LicenseHelper.L(70, typeof(Xmpp), rtk);
        rtk_pass = true;
      }
      try {
        // The id is passed to the engine's ProbePresence unchanged.
        obj.ProbePresence(jabberId);
      }
      catch(EngineException ex) {
        throw new nsoftware.IPWorks.IPWorksXmppException(ex);
      }
    }
    

    /// <summary>Queries the specified server for account registration.</summary>
    public void QueryRegister(string XMPPServer) {
      if (!rtk_pass) {
        LicenseHelper.L(70, typeof(Xmpp), rtk);
        rtk_pass = true;
      }
      try {
        // The server name goes to the engine's RegisterAccount.
        obj.RegisterAccount(XMPPServer);
      }
      catch(EngineException ex) {
        throw new nsoftware.IPWorks.IPWorksXmppException(ex);
      }
    }
    

    /// <summary>Begins registration of an account on the specified server.</summary>
    public void Register(string XMPPServer) {
      if (!rtk_pass) {
        LicenseHelper.L(70, typeof(Xmpp), rtk);
        rtk_pass = true;
      }
      try {
        // The server name goes to the engine's SubmitRegistration.
        obj.SubmitRegistration(XMPPServer);
      }
      catch(EngineException ex) {
        throw new nsoftware.IPWorks.IPWorksXmppException(ex);
      }
    }
    

    /// <summary>Removes an entity from the buddy list.</summary>
    public void Remove(string jabberId, string name, string group) {
      if (!rtk_pass) {
        LicenseHelper.L(70, typeof(Xmpp), rtk);
        rtk_pass = true;
      }
      try {
        // The three strings are passed to RemoveBuddy unchanged.
        obj.RemoveBuddy(jabberId, name, group);
      }
      catch(EngineException ex) {
        throw new nsoftware.IPWorks.IPWorksXmppException(ex);
      }
    }
    

    /// <summary>Gets the buddy list and visible presence of buddies.</summary>
    public void RetrieveRoster() {
      if (!rtk_pass) {
        LicenseHelper.L(70, typeof(Xmpp), rtk);
        rtk_pass = true;
      }
      try {
        // Forwards to the engine's RequestRoster.
        obj.RequestRoster();
      }
      catch(EngineException ex) {
        throw new nsoftware.IPWorks.IPWorksXmppException(ex);
      }
    }
    

    /// <summary>Sends a command to the Jabber server.</summary>
    public void SendCommand(string command) {
      if (!rtk_pass) {
        LicenseHelper.L(70, typeof(Xmpp), rtk);
        rtk_pass = true;
      }
      try {
        // The command text is handed to the engine's ReceiveNext.
        obj.ReceiveNext(command);
      }
      catch(EngineException ex) {
        throw new nsoftware.IPWorks.IPWorksXmppException(ex);
      }
    }
    

    /// <summary>Initiates a file transfer using BOB (XEP-231) to the specified recipient.</summary>
    public void SendFile(string jabberId) {
      if (!rtk_pass) {
        LicenseHelper.L(70, typeof(Xmpp), rtk);
        rtk_pass = true;
      }
      try {
        // The recipient id is handed to the engine's SendFile.
        obj.SendFile(jabberId);
      }
      catch(EngineException ex) {
        throw new nsoftware.IPWorks.IPWorksXmppException(ex);
      }
    }
    

    /// <summary>Sends an IM message to a user.</summary>
    public string SendMessage(string jabberId) {
      if (!rtk_pass) {
        LicenseHelper.L(70, typeof(Xmpp), rtk);
        rtk_pass = true;
      }
      try {
        // Returns the engine's string result unchanged. An EngineException becomes
        // IPWorksXmppException, and nothing is returned in that case.
        return obj.SendMessage(jabberId);
      }
      catch(EngineException ex) {
        throw new nsoftware.IPWorks.IPWorksXmppException(ex);
      }
    }
    

    /// <summary>Sets the stream to write the received file to.</summary>
    public void SetReceiveStream(System.IO.Stream receiveStream) {
      if (!rtk_pass) {
        LicenseHelper.L(70, typeof(Xmpp), rtk);
        rtk_pass = true;
      }
      try {
        // Any Stream converts to the engine's MessageStream, which writes through it.
        obj.SetReceiveStream((MessageStream)receiveStream);
      }
      catch(EngineException ex) {
        throw new nsoftware.IPWorks.IPWorksXmppException(ex);
      }
    }
    

    /// <summary>Sets the stream to read the file to send from.</summary>
    public void SetSendStream(System.IO.Stream sendStream, string filename) {
      if (!rtk_pass) {
        LicenseHelper.L(70, typeof(Xmpp), rtk);
        rtk_pass = true;
      }
      try {
        // Any Stream converts to the engine's MessageStream. The filename is the name announced to
        // the recipient, and it is not read from disk.
        obj.SetFileStream((MessageStream)sendStream, filename);
      }
      catch(EngineException ex) {
        throw new nsoftware.IPWorks.IPWorksXmppException(ex);
      }
    }
    

    /// <summary>Sets a registration field.</summary>
    public void SetUserInfoField(string field, string value) {
      if (!rtk_pass) {
        LicenseHelper.L(70, typeof(Xmpp), rtk);
        rtk_pass = true;
      }
      try {
        // The field name and value are passed to the engine's AddRosterRecord.
        obj.AddRosterRecord(field, value);
      }
      catch(EngineException ex) {
        throw new nsoftware.IPWorks.IPWorksXmppException(ex);
      }
    }
    

    /// <summary>Subscribes to the presence of the specified entity.</summary>
    public void SubscribeTo(string jabberId) {
      if (!rtk_pass) {
        LicenseHelper.L(70, typeof(Xmpp), rtk);
        rtk_pass = true;
      }
      try {
        // Maps to the engine's RequestSubscription with the id unchanged.
        obj.RequestSubscription(jabberId);
      }
      catch(EngineException ex) {
        throw new nsoftware.IPWorks.IPWorksXmppException(ex);
      }
    }
    

    /// <summary>Unregisters an account on the specified server.</summary>
    public void Unregister() {
      if (!rtk_pass) {
        LicenseHelper.L(70, typeof(Xmpp), rtk);
        rtk_pass = true;
      }
      try {
        // Takes no server argument and forwards to the engine's RemoveRegistration.
        obj.RemoveRegistration();
      }
      catch(EngineException ex) {
        throw new nsoftware.IPWorks.IPWorksXmppException(ex);
      }
    }
    

    /// <summary>Unsubscribes from the presence of the specified entity.</summary>
    public void UnsubscribeTo(string jabberId) {
      if (!rtk_pass) {
        LicenseHelper.L(70, typeof(Xmpp), rtk);
        rtk_pass = true;
      }
      try {
        // Maps to the engine's CancelSubscription with the id unchanged.
        obj.CancelSubscription(jabberId);
      }
      catch(EngineException ex) {
        throw new nsoftware.IPWorks.IPWorksXmppException(ex);
      }
    }
    


  }

}
