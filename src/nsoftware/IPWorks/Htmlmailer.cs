/*
 * Exposes an HTML mail sender as an ASP.NET server control, where each property, method and event
 * is a thin layer over a private HtmlmailerEngine that holds the message and connection state. The
 * constructor creates the engine, seeds the message fields with default values, then follows one
 * of several license paths. A public method on an instance not yet cleared first runs a deferred
 * license check, then forwards its call. Accessors and methods turn EngineException into IPWorks
 * exception types. The public Fire methods raise the events. When a user handler throws, they wrap
 * the exception, report it through OnError and then hand it back to the engine, which was given
 * this control at construction.
 */
using System;
using System.ComponentModel;
using System.Web.UI;
using System.Security.Permissions;
using Xmpp;

namespace nsoftware.IPWorks
{
  /// <summary>
  ///   The Htmlmailer component and its event classes provide fast and
  ///   efficient mail sending with/without a Rich Text message object.
  /// </summary>
  [LicenseProvider(typeof(HtmlmailerExtraValues))]
  [DefaultEvent("OnTransfer")]
  public class Htmlmailer : System.Web.UI.Control, IFtpClientEvents
  {
    /// <summary>
    /// Engine that holds every property value and receives every forwarded call. It is created once
    /// in the constructor and released by Dispose. The members below dereference it without a null
    /// check.
    /// </summary>
    private HtmlmailerEngine obj;
    /// <summary>
    /// Per-instance lock object handed to the engine at construction. Nothing else in this class
    /// reads it afterward, and SyncRoot asks the engine instead of this field.
    /// </summary>
    private object syncObj;    

    /// <summary>
    /// Each public constructor forwards to the two-argument one and passes null for whatever it
    /// lacks. A null rtk sends construction down the IEngineAccess or LicenseManager branches
    /// instead of the runtime-key branch.
    /// </summary>
    public Htmlmailer () : this(null, null)
    {
    }

    /// <summary>
    /// With a non-null key, the constructor calls LicenseHelper.L at once and marks the instance as
    /// cleared. Later method calls then skip the deferred check.
    /// </summary>
    public Htmlmailer (string rtk):this((IContainer)null, rtk)
    {
    }

    /// <summary>
    /// Registers the control with the container, if one is given, and leaves licensing to the
    /// LicenseManager branches.
    /// </summary>
    public Htmlmailer (IContainer container):this(container, null)
    {
    }

    /// <summary>
    /// Runtime key. It is set by the constructor or the RuntimeLicense setter, or filled lazily by
    /// the RuntimeLicense getter. When no key was ever supplied, the deferred checks pass it to
    /// LicenseHelper.L as null.
    /// </summary>
    private string rtk = null;
    /// <summary>
    /// True once licensing is settled for this instance. Each public method checks it first and,
    /// while it is false, runs LicenseHelper.L and then sets it. In the constructor only the
    /// IEngineAccess.R() branch and the explicit-key branch set it; both LicenseManager branches
    /// leave it false.
    /// </summary>
    private bool rtk_pass = false;
    /// <summary>
    /// License object returned by LicenseManager.Validate, kept only in the last constructor
    /// branch. MyDispose disposes it and clears the field.
    /// </summary>
    private License lob;
    /// <summary>
    /// Key object for LicenseManager.LockContext and UnlockContext. UnlockContext must receive the
    /// same object that was passed to LockContext, and keeping this static gives every instance the
    /// same key.
    /// </summary>
    private static readonly object licenseManagerLock = new object();
    /// <summary>
    /// Cached HTTP context that GetHttpContext returns in preference to HttpContext.Current when it
    /// is non-null. It is static, so all instances share it.
    /// </summary>
    private static object httpCtx = null;

    public Htmlmailer (IContainer container, string rtk)
    {
      // A standard Container disposes the components added to it, so registering here ties this
      // control's disposal to the container's.
      if (container != null) container.Add(this);

      // If the engine constructor or any setter throws EngineException, the catch discards it and
      // the remaining defaults are skipped. Construction still goes on to the license checks, with
      // obj left null if the engine constructor itself failed.
      try
      {
        syncObj = new object();
        // The engine receives this control and the lock object. The Fire methods are public, so
        // they can be reached through this reference.
        obj = new HtmlmailerEngine(this, syncObj);
        // The string and boolean seed values match the DefaultValue attributes on the matching
        // properties: empty strings, and true for ParseHTML. The designer therefore treats them as
        // unchanged and does not serialize them.
        obj.SetAuthMechanism(0);
        obj.SetBCc("");
        obj.SetCc("");
        obj.SetDeliveryNotificationTo("");
        obj.SetFrom("");
        obj.SetImportance(0);
        obj.SetMailServer("");
        obj.SetMessageHTML("");
        obj.SetMessageText("");
        obj.SetParseHTML(true);
        obj.SetPriority(0);
        obj.SetReadReceiptTo("");
        obj.SetReplyTo("");
        obj.SetSendTo("");
        obj.SetSensitivity(0);
        obj.SetSubject("");
        // The Timeout setter passes its value to this same call, so the component starts at 60,
        // the DefaultValue declared on Timeout.
        obj.W(60);
      }
      catch (EngineException)
      {
      }

      // When IEngineAccess.R() returns true, licensing is marked done and none of the checks below
      // run.
      if (IEngineAccess.R()) { rtk_pass = true; return; }

      // An explicit key takes precedence over the LicenseManager paths. It is stored, passed to
      // LicenseHelper.L right away, and the instance is marked cleared. The RuntimeLicense getter
      // then returns this same stored value.
      if (rtk != null)
      {
        this.rtk = rtk;
        LicenseHelper.L(42, typeof(Htmlmailer), rtk);
        rtk_pass = true;
      }
      else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime)
      {
        // Reached only when an HTTP context is present and LicenseManager reports run-time usage.
        // LicenseManager.CurrentContext is process-wide, so this lock makes the swap, validate and
        // restore sequence run for one caller at a time among those locking the same type.
        lock (typeof(LicenseManager))
        {
          LicenseContext oldLicenseContext = LicenseManager.CurrentContext;

          try
          {
            // The RuntimeLicenseContext is installed first and then locked, so the context cannot
            // be replaced while Validate runs.
            LicenseManager.CurrentContext = new RuntimeLicenseContext();
            LicenseManager.LockContext(licenseManagerLock);
            // The returned license is not kept and rtk_pass stays false. The first public method
            // call therefore still runs the deferred LicenseHelper.L check. Any exception raised
            // here is caught and discarded.
            LicenseManager.Validate(typeof(Htmlmailer), this);
          }
          catch (System.Exception ex)
          {
          }
          finally
          {
            // The unlock must come before the restore, because LicenseManager refuses to change
            // CurrentContext while it is locked. Reversing these two lines would throw from the
            // finally block and leave the RuntimeLicenseContext installed.
            LicenseManager.UnlockContext(licenseManagerLock);
            LicenseManager.CurrentContext = oldLicenseContext;
          }
        }
      }
      else
      {
        // Used when there is no HTTP context or the usage mode is not run time.
        // LicenseManager.Validate throws LicenseException when no valid license is granted, and
        // that exception leaves the constructor. On success the license is held in lob until
        // disposal, and rtk_pass stays false.
        lob = LicenseManager.Validate(typeof(Htmlmailer), this);
      }
    }

    /// <summary>
    /// Releases the license first and then the engine. Clearing lob keeps a second call from
    /// disposing the license again.
    /// </summary>
    void MyDispose()
    {
      if (lob != null) { lob.Dispose(); lob = null; }

      if (obj != null) obj.Dispose();
    }

    [Description("Runtime license key (derived automatically from the development license)."), Category("HTMLMailer"), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), DefaultValue("")]
    public string RuntimeLicense
    {
      get
      {
        // A non-empty stored key is returned as is. Otherwise LicenseHelper.b is asked for one and
        // its result is cached in rtk, so a non-empty result is reused by later reads and by the
        // deferred checks.
        if (rtk != null && rtk.Length > 0) return rtk; 

        // An exception from LicenseHelper.b is ignored and leaves rtk unchanged. The getter then
        // returns rtk or an empty string, never null.
        try
        {
          int errCode = 0; rtk = LicenseHelper.b(42, typeof(Htmlmailer), ref errCode);
        }
        catch (Exception)
        {
        }

        return (rtk != null) ? rtk : "";
      }

      set
      {
        // Null and empty values leave the key untouched. The value "-" is a reset token: the first
        // line stores it, then the second replaces it with null, so the next get asks
        // LicenseHelper.b again. Example: setting "abc" gives rtk "abc", setting "" keeps "abc",
        // and setting "-" gives null.
        if (value != null && value.Length > 0) rtk = value;
        if (value == "-") rtk = null;
      }
    }

    #region Handling OnConnectionStatus

    /// <summary>
    ///   Fired to indicate changes in connection state.
    /// </summary>
    [Description("Fired to indicate changes in connection state.")]
    public event OnConnectionStatusHandler OnConnectionStatus;
    /// <summary>
    /// Every event below uses the same pattern: a delegate type, and an editor-hidden Fire method
    /// that builds the args with the engine's current Charset. A catch in that method turns any
    /// exception thrown by a handler into an EngineException with code -1.
    /// </summary>
    public delegate void OnConnectionStatusHandler(object sender, HtmlmailerConnectionStatusEventArgs e);
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireConnectionStatus(string connectionEvent, int statusCode, string description)
    {
      // With no subscribers, no args object is built and GetCharset is not called.
      if (OnConnectionStatus != null)
      {
        HtmlmailerConnectionStatusEventArgs e = new HtmlmailerConnectionStatusEventArgs();
        e.Charset = obj.GetCharset();
        // The args are filled through their underscore fields before any handler sees them.
        e._ConnectionEvent = connectionEvent; e._StatusCode = statusCode; e._Description = description;
        try
        {
          // Invoking the multicast delegate runs the handlers in subscription order. The first
          // handler that throws stops the rest from running.
          OnConnectionStatus(this, e);
        }
        catch (System.Exception ex)
        {
          // The handler exception is wrapped with code -1 and the message "External application
          // error: " plus its own message. For example, a handler throwing "bad" produces
          // "External application error: bad".
          EngineException oExt = new EngineException(ex, -1, "External application error: " + ex.Message);
          // OnError subscribers are told first, with the error code and description taken from the
          // wrapper. Only after that is the wrapper passed to the engine through obj.d.
          if (OnError != null)
          {
            HtmlmailerErrorEventArgs errInfo = new HtmlmailerErrorEventArgs();
            errInfo._ErrorCode = oExt.e(); errInfo._Description = oExt.f();
            OnError(this, errInfo);
          }
          // If an OnError handler throws at this point, that exception is not caught here, so it
          // leaves the method before obj.d is reached.
          obj.d(oExt);
        }
      }
    }

    #endregion

    #region OnEndTransfer

    /// <summary>
    ///   Fired when the message text completes transferring.
    /// </summary>
    [Description("Fired when the message text completes transferring.")]
    public event OnEndTransferHandler OnEndTransfer;
    /// <summary>
    /// Same pattern as ConnectionStatus, with only the direction passed through.
    /// </summary>
    public delegate void OnEndTransferHandler(object sender, HtmlmailerEndTransferEventArgs e);
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireEndTransfer(int direction)
    {
      if (OnEndTransfer != null)
      {
        HtmlmailerEndTransferEventArgs e = new HtmlmailerEndTransferEventArgs();
        e.Charset = obj.GetCharset();
        // The direction is the int supplied by the caller, and this wrapper applies no mapping to
        // it.
        e._Direction = direction; 
        try
        {
          OnEndTransfer(this, e);
        }
        catch (System.Exception ex)
        {
          // A handler exception follows the ConnectionStatus path: OnError first, then obj.d.
          EngineException oExt = new EngineException(ex, -1, "External application error: " + ex.Message);
          if (OnError != null)
          {
            HtmlmailerErrorEventArgs errInfo = new HtmlmailerErrorEventArgs();
            errInfo._ErrorCode = oExt.e(); errInfo._Description = oExt.f();
            OnError(this, errInfo);
          }
          obj.d(oExt);
        }
      }
    }

    #endregion

    #region Handling OnError

    /// <summary>
    ///   Information about errors during data delivery.
    /// </summary>
    [Description("Information about errors during data delivery.")]
    public event OnErrorHandler OnError;
    /// <summary>
    /// OnError is raised through FireError, and also by every other Fire method when one of its
    /// handlers throws.
    /// </summary>
    public delegate void OnErrorHandler(object sender, HtmlmailerErrorEventArgs e);
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description)
    {
      if (OnError != null)
      {
        HtmlmailerErrorEventArgs e = new HtmlmailerErrorEventArgs();
        e.Charset = obj.GetCharset();
        // The code and description are copied unchanged into the args.
        e._ErrorCode = errorCode; e._Description = description;
        try
        {
          OnError(this, e);
        }
        catch (System.Exception ex)
        {
          // Unlike the other Fire methods, this catch does not raise OnError again, because the
          // handler that failed is OnError itself and calling it would repeat the failure. The
          // wrapper goes straight to obj.d.
          EngineException oExt = new EngineException(ex, -1, "External application error: " + ex.Message);
          obj.d(oExt);
        }
      }
    }

    #endregion

    #region Handling OnPITrail

    /// <summary>
    ///   Traces the commands sent to the mail server, and the respective
    ///      replies.
    /// </summary>
    [Description("Traces the commands sent to the mail server, and the respective replies.")]
    public event OnPITrailHandler OnPITrail;
    public delegate void OnPITrailHandler(object sender, HtmlmailerPITrailEventArgs e);
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FirePITrail(int direction, string message)
    {
      if (OnPITrail != null)
      {
        HtmlmailerPITrailEventArgs e = new HtmlmailerPITrailEventArgs();
        e.Charset = obj.GetCharset();
        // The message text and direction are passed through unchanged.
        e._Direction = direction; e._Message = message;
        try
        {
          OnPITrail(this, e);
        }
        catch (System.Exception ex)
        {
          // Same handler-exception path as the other events.
          EngineException oExt = new EngineException(ex, -1, "External application error: " + ex.Message);
          if (OnError != null)
          {
            HtmlmailerErrorEventArgs errInfo = new HtmlmailerErrorEventArgs();
            errInfo._ErrorCode = oExt.e(); errInfo._Description = oExt.f();
            OnError(this, errInfo);
          }
          obj.d(oExt);
        }
      }
    }

    #endregion

    #region OnStartTransfer

    /// <summary>
    ///   Fired when the message text starts transferring.
    /// </summary>
    [Description("Fired when the message text starts transferring.")]
    public event OnStartTransferHandler OnStartTransfer;
    public delegate void OnStartTransferHandler(object sender, HtmlmailerStartTransferEventArgs e);
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireStartTransfer(int direction)
    {
      if (OnStartTransfer != null)
      {
        HtmlmailerStartTransferEventArgs e = new HtmlmailerStartTransferEventArgs();
        e.Charset = obj.GetCharset();
        // As with EndTransfer, only the direction is carried.
        e._Direction = direction; 
        try
        {
          OnStartTransfer(this, e);
        }
        catch (System.Exception ex)
        {
          // Same handler-exception path: OnError first, then obj.d.
          EngineException oExt = new EngineException(ex, -1, "External application error: " + ex.Message);
          if (OnError != null)
          {
            HtmlmailerErrorEventArgs errInfo = new HtmlmailerErrorEventArgs();
            errInfo._ErrorCode = oExt.e(); errInfo._Description = oExt.f();
            OnError(this, errInfo);
          }
          obj.d(oExt);
        }
      }
    }

    #endregion

    #region OnTransfer

    /// <summary>
    ///   Fired while the message text gets transferred to MailServer .
    /// </summary>
    [Description("Fired while the message text gets transferred to MailServer .")]
    public event OnTransferHandler OnTransfer;
    public delegate void OnTransferHandler(object sender, HtmlmailerTransferEventArgs e);
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTransfer(int direction, long bytesTransferred, int percentDone)
    {
      if (OnTransfer != null)
      {
        HtmlmailerTransferEventArgs e = new HtmlmailerTransferEventArgs();
        e.Charset = obj.GetCharset();
        // All three values are copied as given, and nothing here checks that percentDone lies
        // between 0 and 100.
        e._Direction = direction; e._BytesTransferred = bytesTransferred; e._PercentDone = percentDone; 
        try
        {
          OnTransfer(this, e);
        }
        catch (System.Exception ex)
        {
          EngineException oExt = new EngineException(ex, -1, "External application error: " + ex.Message);
          if (OnError != null)
          {
            HtmlmailerErrorEventArgs errInfo = new HtmlmailerErrorEventArgs();
            errInfo._ErrorCode = oExt.e(); errInfo._Description = oExt.f();
            OnError(this, errInfo);
          }
          obj.d(oExt);
        }
      }
    }

    #endregion

    #region Properties

    /// <summary>
    ///   The paths of files to attach to the message.
    /// </summary>
    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Description("The paths of files to attach to the message."), Category("HTMLMailer")]
    public FileAttachmentList Attachments
    {
      get
      {
        try
        {
          // Each read builds a new FileAttachmentList from what the engine returns, so two reads
          // give two distinct wrapper objects.
          return new FileAttachmentList(obj.GetAttachments(), false);
        }
        catch (EngineException ex)
        {
          // The collection getters wrap failures in IPWorksException, while the scalar properties
          // use IPWorksHtmlmailerException. Code that catches only the latter will miss these.
          throw new IPWorksException(ex);
        }
      }
    }


    /// <summary>
    ///   A set of properties related to firewall access.
    /// </summary>
    [Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Description("A set of properties related to firewall access."), Category("HTMLMailer")]
    public Firewall Firewall
    {
      get
      {
        try
        {
          FirewallSettings value = obj.GetFirewall();
          // A null engine value maps to null. Otherwise a new Firewall wrapper is built on each
          // read.
          return (value != null) ? new Firewall(value) : null;
        }
        catch (EngineException ipeX)
        {
          throw new IPWorksHtmlmailerException(ipeX);
        }
      }
      set
      {
        try
        {
          // A null value is passed to the engine as null. A non-null Firewall is passed through
          // Unwrap.
          obj.SetFirewall((value != null) ? value.Unwrap() : null);
        }
        catch (EngineException ipeX)
        {
          throw new IPWorksHtmlmailerException(ipeX);
        }
      }
    }

        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeFirewall()
        {
          // Designer serialization finds this method by its ShouldSerialize name. It returns true
          // whenever the engine has firewall settings, and each call builds a throwaway Firewall
          // wrapper through the getter.
          return this.Firewall != null;
        }
        

    /// <summary>
    ///   The embedded images in the HTML message.
    /// </summary>
    [Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Description("The embedded images in the HTML message."), Category("HTMLMailer")]
    public HTMLImageList Images
    {
      get
      {
        try
        {
          // Same per-read wrapping as Attachments.
          return new HTMLImageList(obj.GetImages(), false);
        }
        catch (EngineException ex)
        {
          throw new IPWorksException(ex);
        }
      }
    }

    /// <summary>
    ///   The collection of recipients of the message.
    /// </summary>
    [Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Description("The collection of recipients of the message."), Category("HTMLMailer")]
    public MessageRecipientList MessageRecipients
    {
      get
      {
        try
        {
          // Same per-read wrapping as Attachments.
          return new MessageRecipientList(obj.GetMessageRecipients(), false);
        }
        catch (EngineException ex)
        {
          throw new IPWorksException(ex);
        }
      }
    }

    /// <summary>
    ///   Used when connecting to the mail server.
    /// </summary>
    [Category("HTMLMailer"), Description("Used when connecting to the mail server."), DefaultValue(HtmlmailerAuthMechanisms.amUserPassword), Browsable(true)]
    public HtmlmailerAuthMechanisms AuthMechanism
    {
      get
      {
        try
        {
          // The engine stores an int, and the casts in both directions are unchecked. An int with
          // no named member therefore comes back as a bare enum value.
          return (HtmlmailerAuthMechanisms) (obj.GetAuthMechanism());
        }
        catch (EngineException ex)
        {
          throw new IPWorksHtmlmailerException(ex);
        }
      }
      set
      {
        try
        {
          obj.SetAuthMechanism((int)value);
        }
        catch (EngineException ex)
        {
          throw new IPWorksHtmlmailerException(ex);
        }
      }
    }

    /// <summary>
    ///   A comma separated list of addresses for blind carbon copies (optional).
    /// </summary>
    [DefaultValue(""), Description("A comma separated list of addresses for blind carbon copies (optional)."), Category("HTMLMailer"), Browsable(true)]
    public string BCc
    {
      get
      {
        try
        {
          // Plain pass-through; the comma-separated format is not checked here.
          return obj.GetBCc();
        }
        catch (EngineException ex)
        {
          throw new IPWorksHtmlmailerException(ex);
        }
      }
      set
      {
        try
        {
          obj.SetBCc(value);
        }
        catch (EngineException ex)
        {
          throw new IPWorksHtmlmailerException(ex);
        }
      }
    }

    /// <summary>
    ///   A comma separated list of addresses for carbon copies (optional).
    /// </summary>
    [DefaultValue(""), Browsable(true), Category("HTMLMailer"), Description("A comma separated list of addresses for carbon copies (optional).")]
    public string Cc
    {
      get
      {
        try
        {
          return obj.GetCc();
        }
        catch (EngineException ex)
        {
          throw new IPWorksHtmlmailerException(ex);
        }
      }
      set
      {
        try
        {
          obj.SetCc(value);
        }
        catch (EngineException ex)
        {
          throw new IPWorksHtmlmailerException(ex);
        }
      }
    }

    /// <summary>
    ///   Used to send additional commands directly to the server.
    /// </summary>
    [DefaultValue(""), Category("HTMLMailer"), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false), Description("Used to send additional commands directly to the server.")]
    public string Command
    {
      get
      {
        try
        {
          // Reads always return an empty string. The value is only sent to SetCommand on write.
          return "";
        }
        catch (EngineException ex)
        {
          throw new IPWorksHtmlmailerException(ex);
        }
      }
      set
      {
        try
        {
          obj.SetCommand(value);
        }
        catch (EngineException ex)
        {
          throw new IPWorksHtmlmailerException(ex);
        }
      }
    }

    /// <summary>
    ///   Shows whether the component is connected.
    /// </summary>
    [DefaultValue(false), Category("HTMLMailer"), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false), Description("Shows whether the component is connected.")]
    public bool Connected
    {
      get
      {
        try
        {
          // Connected is both read from and written to the engine. Unlike Connect, setting it runs
          // no license check.
          return obj.GetConnected();
        }
        catch (EngineException ex)
        {
          throw new IPWorksHtmlmailerException(ex);
        }
      }
      set
      {
        try
        {
          obj.SetConnected(value);
        }
        catch (EngineException ex)
        {
          throw new IPWorksHtmlmailerException(ex);
        }
      }
    }

    /// <summary>
    ///   Email address to send to which to send a delivery notification.
    /// </summary>
    [DefaultValue(""), Category("HTMLMailer"), Browsable(true), Description("Email address to send to which to send a delivery notification.")]
    public string DeliveryNotificationTo
    {
      get
      {
        try
        {
          return obj.GetDeliveryNotificationTo();
        }
        catch (EngineException ex)
        {
          throw new IPWorksHtmlmailerException(ex);
        }
      }
      set
      {
        try
        {
          obj.SetDeliveryNotificationTo(value);
        }
        catch (EngineException ex)
        {
          throw new IPWorksHtmlmailerException(ex);
        }
      }
    }

    /// <summary>
    ///   The email address of the sender (required).
    /// </summary>
    [DefaultValue(""), Category("HTMLMailer"), Browsable(true), Description("The email address of the sender (required).")]
    public string From
    {
      get
      {
        try
        {
          return obj.GetFrom();
        }
        catch (EngineException ex)
        {
          throw new IPWorksHtmlmailerException(ex);
        }
      }
      set
      {
        try
        {
          obj.SetFrom(value);
        }
        catch (EngineException ex)
        {
          throw new IPWorksHtmlmailerException(ex);
        }
      }
    }

    /// <summary>
    ///   The path to a local HTML file.
    /// </summary>
    [DefaultValue(""), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false), Category("HTMLMailer"), Description("The path to a local HTML file.")]
    public string HTMLFile
    {
      get
      {
        try
        {
          // Hidden from designer serialization, so a value set in the designer is not written into
          // generated code.
          return obj.GetHTMLFile();
        }
        catch (EngineException ex)
        {
          throw new IPWorksHtmlmailerException(ex);
        }
      }
      set
      {
        try
        {
          obj.SetHTMLFile(value);
        }
        catch (EngineException ex)
        {
          throw new IPWorksHtmlmailerException(ex);
        }
      }
    }


    /// <summary>
    ///   The current status of the component.
    /// </summary>
    [Category("HTMLMailer"), Browsable(true), ReadOnly(true), Description("The current status of the component."), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DefaultValue(true)]
    public bool Idle
    {
      get
      {
        try
        {
          // Read-only; the value comes straight from the engine's IsIdle.
          return obj.IsIdle();
        }
        catch (EngineException ex)
        {
          throw new IPWorksHtmlmailerException(ex);
        }
      }
    }

    /// <summary>
    ///   Importance of the mail message (optional).
    /// </summary>
    [DefaultValue(HtmlmailerImportances.miUnspecified), Category("HTMLMailer"), Browsable(true), Description("Importance of the mail message (optional).")]
    public HtmlmailerImportances Importance
    {
      get
      {
        try
        {
          // Same unchecked int-to-enum cast as AuthMechanism.
          return (HtmlmailerImportances) obj.GetImportance();
        }
        catch (EngineException ex)
        {
          throw new IPWorksHtmlmailerException(ex);
        }
      }
      set
      {
        try
        {
          obj.SetImportance((int)value);
        }
        catch (EngineException ex)
        {
          throw new IPWorksHtmlmailerException(ex);
        }
      }
    }

    /// <summary>
    ///   The last reply from the server.
    /// </summary>
    [Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DefaultValue(""), ReadOnly(true), Description("The last reply from the server."), Category("HTMLMailer")]
    public string LastReply
    {
      get
      {
        try
        {
          // Read-only, and reports whatever the engine last stored.
          return obj.GetLastReply();
        }
        catch (EngineException ex)
        {
          throw new IPWorksHtmlmailerException(ex);
        }
      }
    }


    /// <summary>
    ///   The name of the local host or user-assigned IP interface through which connections are initiated or accepted.
    /// </summary>
    [Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DefaultValue(""), Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted."), Category("HTMLMailer")]
    public string LocalHost
    {
      get
      {
        try
        {
          return obj.GetLocalHost();
        }
        catch (EngineException ex)
        {
          throw new IPWorksHtmlmailerException(ex);
        }
      }
      set
      {
        try
        {
          obj.SetLocalHost(value);
        }
        catch (EngineException ex)
        {
          throw new IPWorksHtmlmailerException(ex);
        }
      }
    }

    /// <summary>
    ///   The server port for SMTP (default 25).
    /// </summary>
    [Category("HTMLMailer"), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false), DefaultValue(25), Description("The server port for SMTP (default 25).")]
    public int MailPort
    {
      get
      {
        try
        {
          // The constructor does not set MailPort, so reads return whatever the engine starts
          // with.
          return obj.GetMailPort();
        }
        catch (EngineException ex)
        {
          throw new IPWorksHtmlmailerException(ex);
        }
      }
      set
      {
        try
        {
          obj.SetMailPort(value);
        }
        catch (EngineException ex)
        {
          throw new IPWorksHtmlmailerException(ex);
        }
      }
    }

    /// <summary>
    ///   The name or address of a mail server (mail relay).
    /// </summary>
    [Browsable(true), DefaultValue(""), Category("HTMLMailer"), Description("The name or address of a mail server (mail relay).")]
    public string MailServer
    {
      get
      {
        try
        {
          return obj.GetMailServer();
        }
        catch (EngineException ex)
        {
          throw new IPWorksHtmlmailerException(ex);
        }
      }
      set
      {
        try
        {
          obj.SetMailServer(value);
        }
        catch (EngineException ex)
        {
          throw new IPWorksHtmlmailerException(ex);
        }
      }
    }

    /// <summary>
    ///   Date of the mail message (optional).
    /// </summary>
    [DefaultValue("*"), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false), Category("HTMLMailer"), Description("Date of the mail message (optional).")]
    public string MessageDate
    {
      get
      {
        try
        {
          // The constructor does not set this, so the designer's "*" default and the engine's
          // initial value are separate things.
          return obj.GetMessageDate();
        }
        catch (EngineException ex)
        {
          throw new IPWorksHtmlmailerException(ex);
        }
      }
      set
      {
        try
        {
          obj.SetMessageDate(value);
        }
        catch (EngineException ex)
        {
          throw new IPWorksHtmlmailerException(ex);
        }
      }
    }

    /// <summary>
    ///   The HTML version of the message.
    /// </summary>
    [DefaultValue(""), Browsable(true), Description("The HTML version of the message."), Category("HTMLMailer")]
    public string MessageHTML
    {
      get
      {
        try
        {
          return obj.GetMessageHTML();
        }
        catch (EngineException ex)
        {
          throw new IPWorksHtmlmailerException(ex);
        }
      }
      set
      {
        try
        {
          obj.SetMessageHTML(value);
        }
        catch (EngineException ex)
        {
          throw new IPWorksHtmlmailerException(ex);
        }
      }
    }

    /// <summary>
    ///   The Message Identifier for the message.
    /// </summary>
    [Category("HTMLMailer"), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DefaultValue("*"), Browsable(false), Description("The Message Identifier for the message.")]
    public string MessageId
    {
      get
      {
        try
        {
          // Like MessageDate, this is not seeded by the constructor and is hidden from designer
          // serialization.
          return obj.GetMessageId();
        }
        catch (EngineException ex)
        {
          throw new IPWorksHtmlmailerException(ex);
        }
      }
      set
      {
        try
        {
          obj.SetMessageId(value);
        }
        catch (EngineException ex)
        {
          throw new IPWorksHtmlmailerException(ex);
        }
      }
    }

    /// <summary>
    ///   The plain text version of the message.
    /// </summary>
    [DefaultValue(""), Category("HTMLMailer"), Browsable(true), Description("The plain text version of the message.")]
    public string MessageText
    {
      get
      {
        try
        {
          return obj.GetMessageText();
        }
        catch (EngineException ex)
        {
          throw new IPWorksHtmlmailerException(ex);
        }
      }
      set
      {
        try
        {
          obj.SetMessageText(value);
        }
        catch (EngineException ex)
        {
          throw new IPWorksHtmlmailerException(ex);
        }
      }
    }

    /// <summary>
    ///   An RFC 822 compliant string consisting of extra headers.
    /// </summary>
    [DefaultValue(""), Category("HTMLMailer"), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false), Description("An RFC 822 compliant string consisting of extra headers.")]
    public string OtherHeaders
    {
      get
      {
        try
        {
          // The header text is passed through without any format check here.
          return obj.GetOtherHeaders();
        }
        catch (EngineException ex)
        {
          throw new IPWorksHtmlmailerException(ex);
        }
      }
      set
      {
        try
        {
          obj.SetOtherHeaders(value);
        }
        catch (EngineException ex)
        {
          throw new IPWorksHtmlmailerException(ex);
        }
      }
    }

    /// <summary>
    ///   Controls the behavior of the MessageHTML property.
    /// </summary>
    [DefaultValue(true), Category("HTMLMailer"), Browsable(true), Description("Controls the behavior of the MessageHTML property.")]
    public bool ParseHTML
    {
      get
      {
        try
        {
          return obj.GetParseHTML();
        }
        catch (EngineException ex)
        {
          throw new IPWorksHtmlmailerException(ex);
        }
      }
      set
      {
        try
        {
          obj.SetParseHTML(value);
        }
        catch (EngineException ex)
        {
          throw new IPWorksHtmlmailerException(ex);
        }
      }
    }

    /// <summary>
    ///   A password for logon to the MailServer .
    /// </summary>
    [Category("HTMLMailer"), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false), DefaultValue(""), Description("A password for logon to the MailServer .")]
    public string Password
    {
      get
      {
        try
        {
          // Hidden from designer serialization, so a password is never written into generated
          // code.
          return obj.GetPassword();
        }
        catch (EngineException ex)
        {
          throw new IPWorksHtmlmailerException(ex);
        }
      }
      set
      {
        try
        {
          obj.SetPassword(value);
        }
        catch (EngineException ex)
        {
          throw new IPWorksHtmlmailerException(ex);
        }
      }
    }

    /// <summary>
    ///   Priority of the mail message (optional).
    /// </summary>
    [Browsable(true), DefaultValue(HtmlmailerPriorities.epUnspecified), Category("HTMLMailer"), Description("Priority of the mail message (optional).")]
    public HtmlmailerPriorities Priority
    {
      get
      {
        try
        {
          // Same unchecked int-to-enum cast as AuthMechanism.
          return (HtmlmailerPriorities) obj.GetPriority();
        }
        catch (EngineException ex)
        {
          throw new IPWorksHtmlmailerException(ex);
        }
      }
      set
      {
        try
        {
          obj.SetPriority((int)value);
        }
        catch (EngineException ex)
        {
          throw new IPWorksHtmlmailerException(ex);
        }
      }
    }

    /// <summary>
    ///   Email address to send a read receipt to.
    /// </summary>
    [Category("HTMLMailer"), Browsable(true), DefaultValue(""), Description("Email address to send a read receipt to.")]
    public string ReadReceiptTo
    {
      get
      {
        try
        {
          return obj.GetReadReceiptTo();
        }
        catch (EngineException ex)
        {
          throw new IPWorksHtmlmailerException(ex);
        }
      }
      set
      {
        try
        {
          obj.SetReadReceiptTo(value);
        }
        catch (EngineException ex)
        {
          throw new IPWorksHtmlmailerException(ex);
        }
      }
    }

    /// <summary>
    ///   A mail address to which to reply (optional).
    /// </summary>
    [Browsable(true), DefaultValue(""), Category("HTMLMailer"), Description("A mail address to which to reply (optional).")]
    public string ReplyTo
    {
      get
      {
        try
        {
          return obj.GetReplyTo();
        }
        catch (EngineException ex)
        {
          throw new IPWorksHtmlmailerException(ex);
        }
      }
      set
      {
        try
        {
          obj.SetReplyTo(value);
        }
        catch (EngineException ex)
        {
          throw new IPWorksHtmlmailerException(ex);
        }
      }
    }

    /// <summary>
    ///   A comma separated list of addresses for destinations (required).
    /// </summary>
    [DefaultValue(""), Browsable(true), Category("HTMLMailer"), Description("A comma separated list of addresses for destinations (required).")]
    public string SendTo
    {
      get
      {
        try
        {
          return obj.GetSendTo();
        }
        catch (EngineException ex)
        {
          throw new IPWorksHtmlmailerException(ex);
        }
      }
      set
      {
        try
        {
          obj.SetSendTo(value);
        }
        catch (EngineException ex)
        {
          throw new IPWorksHtmlmailerException(ex);
        }
      }
    }

    /// <summary>
    ///   Sensitivity of the mail message (optional).
    /// </summary>
    [Category("HTMLMailer"), Browsable(true), DefaultValue(HtmlmailerSensitivities.esUnspecified), Description("Sensitivity of the mail message (optional).")]
    public HtmlmailerSensitivities Sensitivity
    {
      get
      {
        try
        {
          // Same unchecked int-to-enum cast as AuthMechanism.
          return (HtmlmailerSensitivities) obj.GetSensitivity();
        }
        catch (EngineException ex)
        {
          throw new IPWorksHtmlmailerException(ex);
        }
      }
      set
      {
        try
        {
          obj.SetSensitivity((int)value);
        }
        catch (EngineException ex)
        {
          throw new IPWorksHtmlmailerException(ex);
        }
      }
    }

    /// <summary>
    ///   The subject of the mail message (optional).
    /// </summary>
    [Browsable(true), Description("The subject of the mail message (optional)."), DefaultValue(""), Category("HTMLMailer")]
    public string Subject
    {
      get
      {
        try
        {
          return obj.GetSubject();
        }
        catch (EngineException ex)
        {
          throw new IPWorksHtmlmailerException(ex);
        }
      }
      set
      {
        try
        {
          obj.SetSubject(value);
        }
        catch (EngineException ex)
        {
          throw new IPWorksHtmlmailerException(ex);
        }
      }
    }

    /// <summary>
    ///   A timeout for the component.
    /// </summary>
    [Description("A timeout for the component."), Category("HTMLMailer"), Browsable(true), DefaultValue(60)]
    public int Timeout
    {
      get
      {
        try
        {
          // Timeout reads through q and writes through W. The constructor's W(60) call is what
          // sets the initial 60.
          return obj.q();
        }
        catch (EngineException ex)
        {
          throw new IPWorksHtmlmailerException(ex);
        }
      }
      set
      {
        try
        {
          // The value is forwarded without a range check here.
          obj.W(value);
        }
        catch (EngineException ex)
        {
          throw new IPWorksHtmlmailerException(ex);
        }
      }
    }

    /// <summary>
    ///   A user identifier to login as in the MailServer .
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Category("HTMLMailer"), Browsable(false), DefaultValue(""), Description("A user identifier to login as in the MailServer .")]
    public string User
    {
      get
      {
        try
        {
          // Hidden from designer serialization, like Password.
          return obj.GetUser();
        }
        catch (EngineException ex)
        {
          throw new IPWorksHtmlmailerException(ex);
        }
      }
      set
      {
        try
        {
          obj.SetUser(value);
        }
        catch (EngineException ex)
        {
          throw new IPWorksHtmlmailerException(ex);
        }
      }
    }

    #endregion

    #region Methods

    /// <summary>
    ///   Adds a file to the attachments of the message.
    /// </summary>
    public void AddAttachment(string fileName)
    {
      // Deferred license check, repeated at the start of every method. It runs at most once per
      // instance: after a successful LicenseHelper.L, rtk_pass short-circuits later calls, and
      // a failure throws before the engine is touched.
      if (!rtk_pass) { LicenseHelper.L(42, typeof(Htmlmailer), rtk); rtk_pass = true; }

      try
      {
        // The path is forwarded unchanged; nothing here checks that the file exists.
        obj.AddAttachment(fileName);
      }
      catch (EngineException ex)
      {
        throw new IPWorksHtmlmailerException(ex);
      }
    }

    /// <summary>
    ///   Sets or retrieves a configuration setting of the component.
    /// </summary>
    public string Config(string configurationString)
    {
      // The license check runs even for the NodeID query, which is answered locally.
      if (!rtk_pass) { LicenseHelper.L(42, typeof(Htmlmailer), rtk); rtk_pass = true; }

      // The == comparison matches "NodeID" exactly and case-sensitively, and NodeIdProvider
      // answers it without the engine. For example, "nodeid" would go to obj.Config instead.
      if (configurationString == "NodeID") return NodeIdProvider.GetNodeId();
      try
      {
        return obj.Config(configurationString);
      }
      catch (EngineException ex)
      {
        throw new IPWorksHtmlmailerException(ex);
      }
    }

    /// <summary>
    ///   Establishes a connection with the mail server.
    /// </summary>
    public void Connect()
    {
      // Setting Connected goes through SetConnected without this license check, whereas Connect
      // always passes it.
      if (!rtk_pass) { LicenseHelper.L(42, typeof(Htmlmailer), rtk); rtk_pass = true; }

      try
      {
        obj.Connect();
      }
      catch (EngineException ex)
      {
        throw new IPWorksHtmlmailerException(ex);
      }
    }

    /// <summary>
    ///   Closes the connection.
    /// </summary>
    public void Disconnect()
    {
      if (!rtk_pass) { LicenseHelper.L(42, typeof(Htmlmailer), rtk); rtk_pass = true; }

      try
      {
        // Forwarded unchanged; any EngineException is translated as in the other methods.
        obj.Disconnect();
      }
      catch (EngineException ex)
      {
        throw new IPWorksHtmlmailerException(ex);
      }
    }

    /// <summary>
    ///   Processes events from the internal message queue.
    /// </summary>
    public void DoEvents()
    {
      if (!rtk_pass) { LicenseHelper.L(42, typeof(Htmlmailer), rtk); rtk_pass = true; }

      try
      {
        // Forwarded to the engine's DoEvents after the license check.
        obj.DoEvents();
      }
      catch (EngineException ex)
      {
        throw new IPWorksHtmlmailerException(ex);
      }
    }

    /// <summary>
    ///   This method interrupts the method currently being executed, and resets the state of the component to idle.
    /// </summary>
    public void Interrupt()
    {
      if (!rtk_pass) { LicenseHelper.L(42, typeof(Htmlmailer), rtk); rtk_pass = true; }

      try
      {
        // Forwarded to the engine's Interrupt after the license check.
        obj.Interrupt();
      }
      catch (EngineException ex)
      {
        throw new IPWorksHtmlmailerException(ex);
      }
    }

    /// <summary>
    ///   Parses queued messages, if any, delivers them, and removes them from the queue.
    /// </summary>
    public void ProcessQueue(string queueDir)
    {
      if (!rtk_pass) { LicenseHelper.L(42, typeof(Htmlmailer), rtk); rtk_pass = true; }

      try
      {
        // The queue directory is passed as given.
        obj.ProcessQueue(queueDir);
      }
      catch (EngineException ex)
      {
        throw new IPWorksHtmlmailerException(ex);
      }
    }

    /// <summary>
    ///   Delivers the mail message to the queue.
    /// </summary>
    public string Queue(string queueDir)
    {
      if (!rtk_pass) { LicenseHelper.L(42, typeof(Htmlmailer), rtk); rtk_pass = true; }

      try
      {
        // Returns the engine's string result unchanged.
        return obj.Queue(queueDir);
      }
      catch (EngineException ex)
      {
        throw new IPWorksHtmlmailerException(ex);
      }
    }

    /// <summary>
    ///   Resets the message headers.
    /// </summary>
    public void ResetHeaders()
    {
      if (!rtk_pass) { LicenseHelper.L(42, typeof(Htmlmailer), rtk); rtk_pass = true; }

      try
      {
        // Forwarded to the engine's ResetHeaders after the license check.
        obj.ResetHeaders();
      }
      catch (EngineException ex)
      {
        throw new IPWorksHtmlmailerException(ex);
      }
    }

    /// <summary>
    ///   Delivers the mail message.
    /// </summary>
    public void Send()
    {
      if (!rtk_pass) { LicenseHelper.L(42, typeof(Htmlmailer), rtk); rtk_pass = true; }

      try
      {
        // An EngineException raised during delivery leaves here as IPWorksHtmlmailerException.
        obj.Send();
      }
      catch (EngineException ex)
      {
        throw new IPWorksHtmlmailerException(ex);
      }
    }

    /// <summary>
    ///   Sets the MessageHTML property from a stream.
    /// </summary>
    public void SetMessageHTMLStream(System.IO.Stream messageStream)
    {
      if (!rtk_pass) { LicenseHelper.L(42, typeof(Htmlmailer), rtk); rtk_pass = true; }

      try
      {
        // Any Stream converts to the engine's MessageStream, which reads through it.
        obj.SetMessageHTMLStream((MessageStream)messageStream);
      }
      catch (EngineException ex)
      {
        throw new IPWorksHtmlmailerException(ex);
      }
    }

    #endregion

    /// <summary>
    /// Composite format string for the placeholder box: {0} receives this control's ToString, {1}
    /// its ID, and {2} a fixed HTML line.
    /// </summary>
    static private string aspxRenderTemplate = "<div style='display:inline-block;padding:4px;font:messagebox;color:buttontext;background-color:buttonface;border:solid 1px;border-color:buttonhighlight buttonshadow buttonshadow buttonhighlight;white-space:nowrap;'><b>{0}</b> - {1}<br/>{2}</div>";

    /// <summary>
    /// Reads HttpContext.Current in a method of its own. GetHttpContext calls it only when no
    /// cached context exists.
    /// </summary>
    static private object GetHttpContextBase()
    {
      return System.Web.HttpContext.Current;
    }

    static private object GetHttpContext()
    {
      // Any exception while obtaining the context yields null, which makes the constructor take
      // the plain LicenseManager.Validate branch.
      try
      {
        if (httpCtx != null) return httpCtx; else return GetHttpContextBase();
      }
      catch
      {
        return null;
      }
    }

    protected override void Render(HtmlTextWriter output)
    {
      // Output is written only when no HttpContext is current, such as when a designer renders the
      // control. During a request nothing is written, so the control adds no markup to pages.
      if (System.Web.HttpContext.Current == null)
      {
        output.Write(string.Format(aspxRenderTemplate, this, ID, "IP*Works! V9 from Component Vendor - <a href='http://www.componentvendor.example/'>www.componentvendor.example</a>."));
      }
    }
    /// <summary>
    ///   Information about the component. Click to visit the product web page.
    /// </summary>
    [ParenthesizePropertyName(true), Description("Information about the component. Click to visit the product web page."), Editor(typeof(AboutHtmlmailerTypeEditor), typeof(System.Drawing.Design.UITypeEditor)), DefaultValue("IP*Works! V9 - www.componentvendor.example")]
    public string About
    {
      get
      {
        // Fixed text. The setter discards any value, so assignments have no effect.
        return "IP*Works! V9 [Build 6083]";
      }
      set
      {
      }
    }

    /// <summary>
    ///   Gets or sets an object that can be used to synchronize access to this component.
    /// </summary>
    [Browsable(false), Description("Gets or sets an object that can be used to synchronize access to this component."), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public object SyncRoot
    {
      get
      {
        // Unlike the other properties, SyncRoot runs no license check and does not translate
        // EngineException.
        return obj.GetSyncRoot();
      }

      set
      {
        obj.SetSyncRoot(value);
      }
    }

    public override void Dispose()
    {
      try
      {
        // base.Dispose runs in finally, so the Control's own disposal still happens if releasing
        // the license or the engine throws.
        MyDispose();
      }
      finally
      {
        base.Dispose();
      }
    }
  }

}
