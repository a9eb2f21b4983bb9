/*
 * Exposes an SMPP messaging client as a web control whose properties, methods and events forward
 * to one ComponentEngine created in the constructor. The constructor loads default settings into
 * the engine, then settles licensing by one of four routes, recording success in rtk_pass or
 * keeping a validated license in lob. Each method in the Methods region repeats the license check
 * lazily before forwarding, and engine failures surface as IPWorks exception types. The engine
 * reports activity back through the Fire methods. Each one builds event arguments and calls any
 * attached handler. Handler exceptions go to OnError and then back into the engine.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using Xmpp;

namespace nsoftware.IPWorks {
  /// <summary>
  /// Makes OnReadyToSend the event a designer wires up when the control is double-clicked.
  /// </summary>
  [DefaultEvent("OnReadyToSend")]
  [LicenseProviderAttribute(typeof(SmppExtraValues))]
  public class Smpp : Control, IImMessageEvents {
    /// <summary>
    /// Key passed to both LockContext and UnlockContext in the web-runtime licensing path;
    /// unlocking needs the very object that locked, so it is static and readonly to stay identical
    /// across instances.
    /// </summary>
    private static readonly Object licenseManagerLock = new Object();
    /// <summary>
    /// Consulted before HttpContext.Current by GetHttpContext; while it is null, the live request
    /// context alone decides whether the web-runtime licensing path is taken.
    /// </summary>
    private static Object httpCtx = null;
    /// <summary>
    /// This event is fired after a successful bind operation.
    /// </summary>
    public delegate void OnConnectedHandler(object sender, SmppConnectedEventArgs e);
    /// <summary>
    /// Fired to indicate changes in connection state.
    /// </summary>
    public delegate void OnConnectionStatusHandler(object sender, SmppConnectionStatusEventArgs e);
    /// <summary>
    /// This event is fired when connection to the SMS service is lost.
    /// </summary>
    public delegate void OnDisconnectedHandler(object sender, SmppDisconnectedEventArgs e);
    /// <summary>
    /// This event is fired when the server detects an error.
    /// </summary>
    public delegate void OnErrorHandler(object sender, SmppErrorEventArgs e);
    /// <summary>
    /// This event is fired upon receipt of a message.
    /// </summary>
    public delegate void OnMessageInHandler(object sender, SmppMessageInEventArgs e);
    /// <summary>
    /// This event is fired upon receipt of a message.
    /// </summary>
    public delegate void OnMessageStatusHandler(object sender, SmppMessageStatusEventArgs e);
    /// <summary>
    /// This event is fired once for each PDU sent between the client and server.
    /// </summary>
    public delegate void OnPITrailHandler(object sender, SmppPITrailEventArgs e);
    /// <summary>
    /// Fired when IPPort is ready to send data.
    /// </summary>
    public delegate void OnReadyToSendHandler(object sender, SmppReadyToSendEventArgs e);

    /// <summary>
    /// Engine holding all settings and protocol state; properties and methods delegate to it, and
    /// MyDispose releases it.
    /// </summary>
    private ComponentEngine obj;
    /// <summary>
    /// Lock object handed to the engine at construction; SyncRoot later reads or replaces the
    /// engine's sync root.
    /// </summary>
    private Object syncObj;
    /// <summary>
    /// Runtime license key, either passed to the constructor or filled in by the RuntimeLicense
    /// getter, and handed to LicenseHelper.L whenever the lazy check in the methods runs.
    /// </summary>
    private string rtk;
    /// <summary>
    /// License returned by LicenseManager.Validate on the final constructor route; kept so
    /// MyDispose can dispose it, and null on every other route.
    /// </summary>
    System.ComponentModel.License lob;

    /// <summary>
    /// Reads HttpContext.Current directly; kept apart so GetHttpContext can catch anything thrown
    /// while reaching System.Web.
    /// </summary>
    private static object GetHttpContextBase() {
      return HttpContext.Current;
    }
    /// <summary>
    /// Any exception raised during the lookup yields null, which the constructor treats the same as
    /// not being inside a web request.
    /// </summary>
    private static object GetHttpContext() {
      try {
        return httpCtx ?? GetHttpContextBase();
      }
      catch { return null; }
    }

    /// <summary>
    /// All overloads funnel into the two-argument constructor, with null meaning no container and
    /// no license key.
    /// </summary>
    public Smpp() : this(null, null)
    {
    }
    public Smpp(string rtk) : this((IContainer) null, rtk)
    {
    }
    public Smpp(IContainer container) : this(container, null)
    {
    }
    /// <summary>
    /// Set once licensing has succeeded; while it stays false, every method in the Methods region
    /// runs the key check before touching the engine.
    /// </summary>
    private bool rtk_pass = false;
    public Smpp(IContainer container, string rtk) {
      // Registering with a container lets the container dispose this control along with its other
      // components.
      if (container != null) container.Add(this);
      try {
        this.syncObj = new Object();
        // The engine receives the same lock object stored in syncObj, so the two start out sharing
        // one sync root.
        this.obj = new ComponentEngine(this, this.syncObj);
        // These defaults mirror the DefaultValue attributes on the matching properties, such as
        // port 2775 and timeout 60. The designer serializes a property only when its value differs
        // from the attribute, so the two must stay in step. An EngineException from any setter is
        // swallowed and construction moves on to licensing.
        this.obj.SetMessageExpiration("");
        this.obj.SetMessagePriority(1);
        this.obj.SetPassword("");
        this.obj.SetProtocol(0);
        this.obj.SetScheduledDelivery("");
        this.obj.SetSenderAddress("");
        this.obj.SetServiceType(0);
        this.obj.SetSMPPPort(2775);
        this.obj.SetSMPPServer("");
        this.obj.SetSMPPVersion(1);
        this.obj.SetSystemType("");
        this.obj.SetTimeout(60);
        this.obj.SetUserId("");
      } catch (EngineException) { }
      // Routes are tried in order. A true result from IEngineAccess.R() passes at once, and
      // otherwise an explicit key is checked. Inside a web request at runtime, validation runs
      // under a temporary context. In every remaining case LicenseManager.Validate runs directly,
      // which throws on failure.
      if(IEngineAccess.R()) { rtk_pass = true; }
      else if (rtk != null) 
      { 
        // Stored before checking, so a later read of RuntimeLicense returns this key instead of
        // asking LicenseHelper.b.
        this.rtk = rtk;
        // LicenseHelper.L is expected to throw on a bad key. rtk_pass is set only if it
        // returns, so a rejected key leaves the flag false and the constructor fails.
        LicenseHelper.L(71, typeof(Smpp), rtk);
        rtk_pass = true;
      }
      else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime)
      {
		// Locking on the LicenseManager type serializes the swap of the process-wide
		// CurrentContext across concurrently constructed instances, so one instance cannot restore
		// another's context midway.
		lock (typeof(System.ComponentModel.LicenseManager)) {
		  // Saved so the finally block can put the earlier context back even when validation
		  // throws.
		  LicenseContext prev = System.ComponentModel.LicenseManager.CurrentContext;
		  try {
			// A fresh RuntimeLicenseContext replaces the current one, so this single validation
			// runs in runtime mode.
			System.ComponentModel.LicenseManager.CurrentContext = new RuntimeLicenseContext();
			System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
			// Failures are swallowed and neither rtk_pass nor lob is set on this route, so the
			// first call to a method in the Methods region performs the LicenseHelper.L check with
			// whatever rtk holds at that time.
			System.ComponentModel.LicenseManager.Validate(typeof(Smpp), this);
		  }
		  catch (Exception) { }
		  finally {
		    // Unlocking comes before restoring CurrentContext because LicenseManager refuses to
		    // change the context while it is locked.
		    System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
		    System.ComponentModel.LicenseManager.CurrentContext = prev;
		  }
		}
      }
      else lob = System.ComponentModel.LicenseManager.Validate(typeof(Smpp), this);
    }
    /// <summary>
    /// Disposes the held license first, then the engine; nulling lob keeps a second call from
    /// disposing the license again.
    /// </summary>
    private void MyDispose() {
      if (lob != null) {
        lob.Dispose();
        lob = null;
      }
      if (obj != null) obj.Dispose();
    }
    [Category("SMPP"),DefaultValue(""),Description("Runtime license key (derived automatically from the development license)."),Browsable(false),DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public string RuntimeLicense {
      get {
        // A null or empty key is fetched from LicenseHelper.b and cached in rtk. Any exception
        // there is ignored and a null result is returned as an empty string, so reading this
        // property does not throw.
        if (rtk == null || rtk.Length <= 0) {
          try {
            int _status = 0;
            rtk = LicenseHelper.b(71, typeof(Smpp), ref _status);
          }catch (Exception) { }
          return rtk == null ? "" : rtk;
        }
        return rtk;
      }
      set {
        // A non-empty value replaces the key, while null or empty leaves it unchanged. The single
        // character "-" is non-empty, so it is stored and then cleared to null by the next check.
        // As a result, the next read fetches a key from LicenseHelper.b again.
        if (value != null && value.Length > 0) rtk = value;
        if (value == "-") rtk = null;
      }
    }
    /// <summary>
    /// base.Dispose sits in finally so the control is still disposed if releasing the license or
    /// the engine throws.
    /// </summary>
    public override void Dispose() {
      try {
        MyDispose();
      } finally {
        base.Dispose();
      }
    }
    /// <summary>
    /// Markup for the placeholder box: {0} receives the control's ToString text, {1} its ID and {2}
    /// a caption line.
    /// </summary>
    private static string aspxRenderTemplate = 
      "<div style='display:inline-block;padding:4px;font:messagebox;color:buttontext;background-color:buttonface;border:solid 1px;border-color:buttonhighlight buttonshadow buttonshadow buttonhighlight;white-space:nowrap;'>" + 
      "<b>{0}</b> - {1}" + 
      "<br/>" + 
      "{2}" +
      "</div>";

    /// <summary>
    /// Writes output only when no HTTP request is active, so a live page renders nothing for this
    /// non-visual control while a design surface shows the box.
    /// </summary>
    protected override void Render(HtmlTextWriter output) {
      if (HttpContext.Current == null) 
        output.Write(String.Format(aspxRenderTemplate, this, this.ID, "IP*Works! V9 from Vendor - <a href='http://www.nsoftware.example/'>www.nsoftware.example</a>."));
    }
    #region Events

    [Description("This event is fired after a successful bind operation.")]
    public event OnConnectedHandler OnConnected;
    [Description("Fired to indicate changes in connection state.")]
    public event OnConnectionStatusHandler OnConnectionStatus;
    [Description("This event is fired when connection to the SMS service is lost.")]
    public event OnDisconnectedHandler OnDisconnected;
    [Description("This event is fired when the server detects an error.")]
    public event OnErrorHandler OnError;
    [Description("This event is fired upon receipt of a message.")]
    public event OnMessageInHandler OnMessageIn;
    [Description("This event is fired upon receipt of a message.")]
    public event OnMessageStatusHandler OnMessageStatus;
    [Description("This event is fired once for each PDU sent between the client and server.")]
    public event OnPITrailHandler OnPITrail;
    [Description("Fired when IPPort is ready to send data.")]
    public event OnReadyToSendHandler OnReadyToSend;
    #endregion

    #region Events accessors

    /// <summary>
    /// Gets or sets an object that can be used to synchronize access to this component.
    /// </summary>
    [Description("Gets or sets an object that can be used to synchronize access to this component."),Browsable(false),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Object SyncRoot {
      // Unlike the other properties, SyncRoot passes engine calls through without converting
      // EngineException.
      get {return obj.GetSyncRoot(); }
      set { obj.SetSyncRoot( value); }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireConnected(int statusCode, String description) {
      if (OnConnected != null) {
        SmppConnectedEventArgs e = new SmppConnectedEventArgs();
        e.Charset = obj.GetCharset();
        e._StatusCode = statusCode;
        e._Description = description;
        try {
          OnConnected(this, e);
        }catch (Exception E) {
          // The wrapper keeps the original exception and prefixes its text; a handler throwing
          // "boom" produces the message "External application error: boom".
          EngineException __ex__ = new EngineException(E, -1, "External application error: " + E.Message);
          if (OnError != null) {
            SmppErrorEventArgs e1 = new SmppErrorEventArgs();
            e1._ErrorCode = __ex__.e();
            e1._Description = __ex__.f();
            OnError(this, e1);
          }
          // Runs whether or not an OnError handler exists, so the engine receives the wrapped
          // exception in both cases.
          obj.d( __ex__);
        }
      }

    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireConnectionStatus(String connectionEvent, int statusCode, String description) {
      if (OnConnectionStatus != null) {
        SmppConnectionStatusEventArgs e = new SmppConnectionStatusEventArgs();
        e.Charset = obj.GetCharset();
        e._ConnectionEvent = connectionEvent;
        e._StatusCode = statusCode;
        e._Description = description;
        try {
          OnConnectionStatus(this, e);
        }catch (Exception E) {
          EngineException __ex__ = new EngineException(E, -1, "External application error: " + E.Message);
          if (OnError != null) {
            SmppErrorEventArgs e1 = new SmppErrorEventArgs();
            e1._ErrorCode = __ex__.e();
            e1._Description = __ex__.f();
            OnError(this, e1);
          }
          obj.d( __ex__);
        }
      }

    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireDisconnected(int statusCode, String description) {
      if (OnDisconnected != null) {
        SmppDisconnectedEventArgs e = new SmppDisconnectedEventArgs();
        e.Charset = obj.GetCharset();
        e._StatusCode = statusCode;
        e._Description = description;
        try {
          OnDisconnected(this, e);
        }catch (Exception E) {
          EngineException __ex__ = new EngineException(E, -1, "External application error: " + E.Message);
          if (OnError != null) {
            SmppErrorEventArgs e1 = new SmppErrorEventArgs();
            e1._ErrorCode = __ex__.e();
            e1._Description = __ex__.f();
            OnError(this, e1);
          }
          obj.d( __ex__);
        }
      }

    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, String description) {
      // A throwing OnError handler is not reported back through OnError here, which keeps an error
      // handler from being re-entered for its own exception; the wrapper goes straight to the
      // engine.
      if (OnError != null) {
        SmppErrorEventArgs e = new SmppErrorEventArgs();
        e.Charset = obj.GetCharset();
        e._ErrorCode = errorCode;
        e._Description = description;
        try {
          OnError(this, e);
        }catch (Exception E) {
          EngineException __ex__ = new EngineException(E, -1, "External application error: " + E.Message);
          obj.d( __ex__);
        }
      }

    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireMessageIn(String sourceAddress, String scheduleDeliveryTime, String validityPeriod, String message, int messagePart, int messagePartCount, int messagePartReference, String destinationAddress, int[] responseErrorCode) {
      if (OnMessageIn != null) {
        SmppMessageInEventArgs e = new SmppMessageInEventArgs();
        e.Charset = obj.GetCharset();
        e._SourceAddress = sourceAddress;
        e._ScheduleDeliveryTime = scheduleDeliveryTime;
        e._ValidityPeriod = validityPeriod;
        e._Message = message;
        e._MessagePart = messagePart;
        e._MessagePartCount = messagePartCount;
        e._MessagePartReference = messagePartReference;
        e._DestinationAddress = destinationAddress;
        // responseErrorCode is a one-element in/out array whose first entry seeds the event
        // argument. It must have at least one element, or this line throws. Nothing is read or
        // written when no handler is attached.
        e._ResponseErrorCode = responseErrorCode[0];
        try {
          OnMessageIn(this, e);
        }catch (Exception E) {
          EngineException __ex__ = new EngineException(E, -1, "External application error: " + E.Message);
          if (OnError != null) {
            SmppErrorEventArgs e1 = new SmppErrorEventArgs();
            e1._ErrorCode = __ex__.e();
            e1._Description = __ex__.f();
            OnError(this, e1);
          }
          obj.d( __ex__);
        }
        // Writes the handler's value back even after the handler threw. For example, an array
        // holding 0 whose handler sets the response code to 8 leaves 8 in responseErrorCode[0]
        // when this method returns.
        responseErrorCode[0] = e._ResponseErrorCode;
      }

    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireMessageStatus(String messageId, int messageState, int messageError, String finalDate) {
      // messageState and messageError reach the handler as the raw integers the engine supplies,
      // and finalDate stays a string.
      if (OnMessageStatus != null) {
        SmppMessageStatusEventArgs e = new SmppMessageStatusEventArgs();
        e.Charset = obj.GetCharset();
        e._MessageId = messageId;
        e._MessageState = messageState;
        e._MessageError = messageError;
        e._FinalDate = finalDate;
        try {
          OnMessageStatus(this, e);
        }catch (Exception E) {
          EngineException __ex__ = new EngineException(E, -1, "External application error: " + E.Message);
          if (OnError != null) {
            SmppErrorEventArgs e1 = new SmppErrorEventArgs();
            e1._ErrorCode = __ex__.e();
            e1._Description = __ex__.f();
            OnError(this, e1);
          }
          obj.d( __ex__);
        }
      }

    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FirePITrail(int direction, byte[] PDU, int commandLength, int commandId, String commandDescription, String commandStatus, int sequenceNumber) {
      if (OnPITrail != null) {
        // The raw PDU bytes travel alongside the separate length, id, description, status and
        // sequence values supplied with them.
        SmppPITrailEventArgs e = new SmppPITrailEventArgs();
        e.Charset = obj.GetCharset();
        e._Direction = direction;
        e._PDUB = PDU;
        e._CommandLength = commandLength;
        e._CommandId = commandId;
        e._CommandDescription = commandDescription;
        e._CommandStatus = commandStatus;
        e._SequenceNumber = sequenceNumber;
        try {
          OnPITrail(this, e);
        }catch (Exception E) {
          EngineException __ex__ = new EngineException(E, -1, "External application error: " + E.Message);
          if (OnError != null) {
            SmppErrorEventArgs e1 = new SmppErrorEventArgs();
            e1._ErrorCode = __ex__.e();
            e1._Description = __ex__.f();
            OnError(this, e1);
          }
          obj.d( __ex__);
        }
      }

    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireReadyToSend() {
      if (OnReadyToSend != null) {
        // Carries nothing beyond the charset; the event only signals readiness to a handler that
        // is attached.
        SmppReadyToSendEventArgs e = new SmppReadyToSendEventArgs();
        e.Charset = obj.GetCharset();
        try {
          OnReadyToSend(this, e);
        }catch (Exception E) {
          EngineException __ex__ = new EngineException(E, -1, "External application error: " + E.Message);
          if (OnError != null) {
            SmppErrorEventArgs e1 = new SmppErrorEventArgs();
            e1._ErrorCode = __ex__.e();
            e1._Description = __ex__.f();
            OnError(this, e1);
          }
          obj.d( __ex__);
        }
      }

    }
    #endregion

    #region Properties

    [Description("A set of properties related to firewall access."),Category("SMPP"),Browsable(true),DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public Firewall Firewall {
      get {
        try {
          FirewallSettings _object = obj.GetFirewall();
          // Each read builds a new Firewall wrapper around the engine's settings; a null from the
          // engine is returned as null.
          return _object == null ? null : new Firewall(_object);
        }catch (EngineException __ex__) {
          throw new IPWorksSmppException(__ex__);
        }

      }
      set {
        try {
          // Unwrap hands the engine the settings held inside the wrapper; a null value is passed
          // on as null.
          obj.SetFirewall(value == null ? null : value.Unwrap() );
        }catch (EngineException __ex__) {
          throw new IPWorksSmppException(__ex__);
        }

      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeFirewall() {
      return (this.Firewall != null);
    }

    [Description("A list of message recipients."),Category("SMPP"),Browsable(true),DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public SMPPRecipientList Recipients {
      get {try {
         // Each read builds a new SMPPRecipientList over the engine's list; the property has no
         // setter.
         return new SMPPRecipientList(obj.GetRecipients(), false);
        }catch (EngineException __ex__) {
          // Failures here surface as IPWorksException, not the IPWorksSmppException the other
          // properties throw.
          throw new IPWorksException(__ex__);
        }
      }
    }

    [Description("Indicates whether or not the component is bound."),Category("SMPP"),DefaultValue(false),Browsable(false),ReadOnly(true),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool Connected {
      get {
        try {
          return obj.GetConnected();
        }catch (EngineException __ex__) {
          throw new IPWorksSmppException(__ex__);
        }
      }
    }

    [Description("The current status of the component."),Category("SMPP"),DefaultValue(true),Browsable(true),ReadOnly(true),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool Idle {
      get {
        try {
          return obj.GetIdle();
        }catch (EngineException __ex__) {
          throw new IPWorksSmppException(__ex__);
        }
      }
    }

    [Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted."),Category("SMPP"),DefaultValue(""),Browsable(true),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string LocalHost {
      get {
        try {
          return obj.GetLocalHost();
        }catch (EngineException __ex__) {
          throw new IPWorksSmppException(__ex__);
        }

      }
      set {
        try {
          obj.SetLocalHost( value);

        }catch (EngineException __ex__) {
          throw new IPWorksSmppException(__ex__);
        }

      }
    }

    [Description("Denotes the validity period of the current message."),Category("SMPP"),DefaultValue(""),Browsable(true),DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string MessageExpiration {
      get {
        try {
          return obj.GetMessageExpiration();
        }catch (EngineException __ex__) {
          throw new IPWorksSmppException(__ex__);
        }

      }
      set {
        try {
          obj.SetMessageExpiration( value);

        }catch (EngineException __ex__) {
          throw new IPWorksSmppException(__ex__);
        }

      }
    }

    [Description("The identifier of the most recently sent message."),Category("SMPP"),DefaultValue(""),Browsable(false),ReadOnly(true),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string MessageId {
      get {
        try {
          return obj.GetMessageId();
        }catch (EngineException __ex__) {
          throw new IPWorksSmppException(__ex__);
        }
      }
    }

    [Description("The priority level of the current message."),Category("SMPP"),DefaultValue(SmppMessagePriorities.smppMessagePriorityNormal),Browsable(true),DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public SmppMessagePriorities MessagePriority {
      get {
        try {
          // The cast accepts any integer, so an engine value outside the enum's named members
          // comes back as an unnamed enum value instead of failing.
          return (SmppMessagePriorities) obj.GetMessagePriority();
        }catch (EngineException __ex__) {
          throw new IPWorksSmppException(__ex__);
        }

      }
      set {
        try {
          obj.SetMessagePriority( (int)value);

        }catch (EngineException __ex__) {
          throw new IPWorksSmppException(__ex__);
        }

      }
    }

    [Description("Contains the user's password."),Category("SMPP"),DefaultValue(""),Browsable(true),DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string Password {
      get {
        try {
          return obj.GetPassword();
        }catch (EngineException __ex__) {
          throw new IPWorksSmppException(__ex__);
        }
      }
      set {
        try {
          obj.SetPassword( value);

        }catch (EngineException __ex__) {
          throw new IPWorksSmppException(__ex__);
        }

      }
    }

    [Description("The SMPP protocol to be used."),Category("SMPP"),DefaultValue(SmppProtocols.smppSMPP),Browsable(true),DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public SmppProtocols Protocol {
      get {
        try {
          return (SmppProtocols) obj.GetProtocol();
        }catch (EngineException __ex__) {
          throw new IPWorksSmppException(__ex__);
        }

      }
      set {
        try {
          obj.SetProtocol( (int)value);

        }catch (EngineException __ex__) {
          throw new IPWorksSmppException(__ex__);
        }

      }
    }

    [Description("Tells the server when to deliver the current message."),Category("SMPP"),DefaultValue(""),Browsable(true),DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string ScheduledDelivery {
      get {
        try {
          return obj.GetScheduledDelivery();
        }catch (EngineException __ex__) {
          throw new IPWorksSmppException(__ex__);
        }

      }
      set {
        try {
          obj.SetScheduledDelivery( value);

        }catch (EngineException __ex__) {
          throw new IPWorksSmppException(__ex__);
        }

      }
    }

    [Description("The address of the ESME."),Category("SMPP"),DefaultValue(""),Browsable(true),DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string SenderAddress {
      get {
        try {
          return obj.GetSenderAddress();
        }catch (EngineException __ex__) {
          throw new IPWorksSmppException(__ex__);
        }

      }
      set {
        try {
          obj.SetSenderAddress( value);

        }catch (EngineException __ex__) {
          throw new IPWorksSmppException(__ex__);
        }

      }
    }

    [Description("Indicates the type of service for the current message."),Category("SMPP"),DefaultValue(SmppServiceTypes.smppServiceDefault),Browsable(true),DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public SmppServiceTypes ServiceType {
      get {
        try {
          return (SmppServiceTypes) obj.GetServiceType();
        }catch (EngineException __ex__) {
          throw new IPWorksSmppException(__ex__);
        }

      }
      set {
        try {
          obj.SetServiceType( (int)value);

        }catch (EngineException __ex__) {
          throw new IPWorksSmppException(__ex__);
        }

      }
    }

    [Description("The server port for SMPP (default 2775)."),Category("SMPP"),DefaultValue(2775),Browsable(true),DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public int SMPPPort {
      get {
        try {
          return obj.GetSMPPPort();
        }catch (EngineException __ex__) {
          throw new IPWorksSmppException(__ex__);
        }

      }
      set {
        try {
          obj.SetSMPPPort( value);

        }catch (EngineException __ex__) {
          throw new IPWorksSmppException(__ex__);
        }

      }
    }

    [Description("The SMPP entity to which the component will connect."),Category("SMPP"),DefaultValue(""),Browsable(true),DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string SMPPServer {
      get {
        try {
          return obj.GetSMPPServer();
        }catch (EngineException __ex__) {
          throw new IPWorksSmppException(__ex__);
        }

      }
      set {
        try {
          obj.SetSMPPServer( value);

        }catch (EngineException __ex__) {
          throw new IPWorksSmppException(__ex__);
        }

      }
    }

    [Description("The SMPP version to be used throughout the connection."),Category("SMPP"),DefaultValue(SmppSMPPVersions.smppVersion34),Browsable(true),DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public SmppSMPPVersions SMPPVersion {
      get {
        try {
          return (SmppSMPPVersions) obj.GetSMPPVersion();
        }catch (EngineException __ex__) {
          throw new IPWorksSmppException(__ex__);
        }

      }
      set {
        try {
          obj.SetSMPPVersion( (int)value);

        }catch (EngineException __ex__) {
          throw new IPWorksSmppException(__ex__);
        }

      }
    }

    [Description("A string representing the type of system during a connection."),Category("SMPP"),DefaultValue(""),Browsable(true),DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string SystemType {
      get {
        try {
          return obj.GetSystemType();
        }catch (EngineException __ex__) {
          throw new IPWorksSmppException(__ex__);
        }

      }
      set {
        try {
          obj.SetSystemType( value);

        }catch (EngineException __ex__) {
          throw new IPWorksSmppException(__ex__);
        }

      }
    }

    [Description("A timeout for the component."),Category("SMPP"),DefaultValue(60),Browsable(true),DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public int Timeout {
      get {
        try {
          return obj.GetTimeout();
        }catch (EngineException __ex__) {
          throw new IPWorksSmppException(__ex__);
        }

      }
      set {
        try {
          obj.SetTimeout( value);

        }catch (EngineException __ex__) {
          throw new IPWorksSmppException(__ex__);
        }

      }
    }

    [Description("Used for identification with the SMPP service."),Category("SMPP"),DefaultValue(""),Browsable(true),DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string UserId {
      get {
        try {
          return obj.GetUserId();
        }catch (EngineException __ex__) {
          throw new IPWorksSmppException(__ex__);
        }

      }
      set {
        try {
          obj.SetUserId( value);

        }catch (EngineException __ex__) {
          throw new IPWorksSmppException(__ex__);
        }

      }
    }

    [Description("Information about the component. Click to visit the product web page."),DefaultValue("IP*Works! V9 - www.nsoftware.example"),ParenthesizePropertyName(true),Editor(typeof(AboutSmppTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public string About {
      get {
        // Returns a fixed build string whatever was assigned; the empty setter lets the designer
        // offer the property through its type editor without storing anything.
        return "IP*Works! V9 [Build 6083]";
      }
      set {}
    }
    #endregion


    #region Methods
    
    public void AddRecipient(int recipientType, string recipientAddress) {
      // The constructor's explicit-key check is repeated at the start of every method below. It
      // runs before the engine call, so an instance that has not passed reaches no engine code,
      // and once it succeeds later calls skip it.
      if (!rtk_pass) { 
        LicenseHelper.L(71, typeof(Smpp), rtk);
        rtk_pass = true;
      }
      try {
        // recipientType and recipientAddress go to the engine as given, and engine errors come
        // back as IPWorksSmppException.
        obj.AddRecipient( recipientType, recipientAddress);
      }catch (EngineException __ex__) {
        throw new IPWorksSmppException(__ex__);
      }
    }
    public void CancelMessage(string messageId) {
      if (!rtk_pass) { 
        LicenseHelper.L(71, typeof(Smpp), rtk);
        rtk_pass = true;
      }
      try {
        obj.CancelMessage( messageId);
      }catch (EngineException __ex__) {
        throw new IPWorksSmppException(__ex__);
      }
    }
    public void CheckLink() {
      if (!rtk_pass) { 
        LicenseHelper.L(71, typeof(Smpp), rtk);
        rtk_pass = true;
      }
      try {
        obj.CheckLink();
      }catch (EngineException __ex__) {
        throw new IPWorksSmppException(__ex__);
      }
    }
    public void CheckMessageStatus(string messageId) {
      if (!rtk_pass) { 
        LicenseHelper.L(71, typeof(Smpp), rtk);
        rtk_pass = true;
      }
      try {
        obj.CheckMessageStatus( messageId);
      }catch (EngineException __ex__) {
        throw new IPWorksSmppException(__ex__);
      }
    }
    public string Config(string configurationString) {
      if (!rtk_pass) { 
        LicenseHelper.L(71, typeof(Smpp), rtk);
        rtk_pass = true;
      }
      // Only the exact, case-sensitive string "NodeID" is answered by NodeIdProvider without
      // touching the engine; any other string, including "nodeid", goes to obj.Config.
      if (configurationString == "NodeID") { return NodeIdProvider.GetNodeId(); }
      try {
        return obj.Config( configurationString);
      }catch (EngineException __ex__) {
        throw new IPWorksSmppException(__ex__);
      }
    }
    /// <summary>
    /// userId and password are passed as arguments here, separately from the UserId and Password
    /// properties stored in the engine.
    /// </summary>
    public void Connect(string userId, string password) {
      if (!rtk_pass) { 
        LicenseHelper.L(71, typeof(Smpp), rtk);
        rtk_pass = true;
      }
      try {
        obj.Connect( userId, password);
      }catch (EngineException __ex__) {
        throw new IPWorksSmppException(__ex__);
      }
    }
    public void Disconnect() {
      if (!rtk_pass) { 
        LicenseHelper.L(71, typeof(Smpp), rtk);
        rtk_pass = true;
      }
      try {
        obj.Disconnect();
      }catch (EngineException __ex__) {
        throw new IPWorksSmppException(__ex__);
      }
    }
    /// <summary>
    /// Passes straight to the engine after the license check, and converts an EngineException into
    /// IPWorksSmppException like the methods around it.
    /// </summary>
    public void DoEvents() {
      if (!rtk_pass) { 
        LicenseHelper.L(71, typeof(Smpp), rtk);
        rtk_pass = true;
      }
      try {
        obj.DoEvents();
      }catch (EngineException __ex__) {
        throw new IPWorksSmppException(__ex__);
      }
    }
    public void Interrupt() {
      if (!rtk_pass) { 
        LicenseHelper.L(71, typeof(Smpp), rtk);
        rtk_pass = true;
      }
      try {
        obj.Interrupt();
      }catch (EngineException __ex__) {
        throw new IPWorksSmppException(__ex__);
      }
    }
    public void ReplaceMessage(string messageId, string newMessage) {
      if (!rtk_pass) { 
        LicenseHelper.L(71, typeof(Smpp), rtk);
        rtk_pass = true;
      }
      try {
        obj.ReplaceMessage( messageId, newMessage);
      }catch (EngineException __ex__) {
        throw new IPWorksSmppException(__ex__);
      }
    }
    /// <summary>
    /// commandId and payload go to the engine unchanged, and the engine's byte array result is
    /// returned as is.
    /// </summary>
    public byte[] SendCommand(int commandId, byte[] payload) {
      if (!rtk_pass) { 
        LicenseHelper.L(71, typeof(Smpp), rtk);
        rtk_pass = true;
      }
      try {
        return obj.SendCommand( commandId, payload);
      }catch (EngineException __ex__) {
        throw new IPWorksSmppException(__ex__);
      }
    }
    /// <summary>
    /// The engine's string result for the sent bytes is returned to the caller unchanged.
    /// </summary>
    public string SendData(byte[] data) {
      if (!rtk_pass) { 
        LicenseHelper.L(71, typeof(Smpp), rtk);
        rtk_pass = true;
      }
      try {
        return obj.SendData( data);
      }catch (EngineException __ex__) {
        throw new IPWorksSmppException(__ex__);
      }
    }
    /// <summary>
    /// The engine's string result for the sent text is returned to the caller unchanged.
    /// </summary>
    public string SendMessage(string message) {
      if (!rtk_pass) { 
        LicenseHelper.L(71, typeof(Smpp), rtk);
        rtk_pass = true;
      }
      try {
        return obj.SendMessage( message);
      }catch (EngineException __ex__) {
        throw new IPWorksSmppException(__ex__);
      }
    }

    #endregion

  }

}
