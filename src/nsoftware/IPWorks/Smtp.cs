/*
 * Wraps an SMTP mail-sending engine as an ASP.NET server control. Every property and method
 * forwards to one IConnectionControl instance held in obj, and an EngineException it raises is
 * rethrown as IPWorksSmtpException, or as IPWorksException for the two collection properties. The
 * public Fire* methods build event-argument objects stamped with the engine's current charset and
 * raise the matching On* event. A handler that throws is reported through OnError and passed back
 * to the engine. The constructor creates the engine, seeds its defaults and runs a licensing
 * check; the rtk_pass flag records whether a check has passed, and each public method repeats the
 * check first while it has not.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.IO;
using System.Runtime.CompilerServices;
using System.Drawing.Design;
using Xmpp;

namespace nsoftware.IPWorks {
  using System.Threading;

/// <summary>
/// obj and syncObj are created together in the constructor, and the engine receives both this
/// control and syncObj there; apart from the license fields, every setting lives in the engine
/// rather than in this class.
/// </summary>
[DefaultEvent("OnTransfer")]
[LicenseProvider(typeof(SmtpExtraValues))]
public class Smtp : System.Web.UI.Control, IDirectoryEvents {
  /// <summary>
  /// The engine behind every property and method. Only the constructor assigns it. If creating it
  /// throws an EngineException, the constructor swallows that and obj stays null.
  /// </summary>
  private IConnectionControl obj;
  /// <summary>
  /// Created just before the engine and passed into the engine's constructor. SyncRoot does not
  /// read this field; it goes to the engine's GetSyncRoot and SetSyncRoot.
  /// </summary>
  private object syncObj;

  /// <summary>
  /// Returns the current request context, which is null outside a request. GetHttpContext calls
  /// this inside a try, so an exception from reading it becomes null.
  /// </summary>
  private static object GetHttpContextBase() {
    return HttpContext.Current; // We just want a reference to this type. If this doesn't work, we can't use ASP.NET anyway.
  }
  /// <summary>
  /// Uses the static httpCtx when it is non-null and otherwise asks GetHttpContextBase. A null
  /// result, whether from having no request or from an exception, makes the constructor skip its
  /// ASP.NET licensing branch.
  /// </summary>
  private static object GetHttpContext() {
    try {
      return httpCtx ?? GetHttpContextBase();
    } catch {
      return null;
    }
  }
  
  /// <summary>
  /// The shorter constructors all chain into Smtp(IContainer, string) and pass null for what they
  /// omit. A null key there means the key-validation branch is not taken.
  /// </summary>
  public Smtp() : this(null, null) {}
  
  /// <summary>
  /// A non-null key sends the main constructor into the branch that stores and checks this key
  /// directly.
  /// </summary>
  public Smtp(string rtk) : this(null, rtk) {}
  
  /// <summary>
  /// The container gets this control through container.Add before the engine is created.
  /// </summary>
  public Smtp(System.ComponentModel.IContainer container) : this(container, null) { }

  /// <summary>
  /// Disposes the license object and sets lob to null, so a second Dispose does not release it
  /// again. Then disposes the engine; obj keeps its reference afterwards.
  /// </summary>
  private void MyDispose() {
    if (lob != null) {
      lob.Dispose();
      lob = null;
    }
    if (obj != null) obj.Dispose();
  }
  /// <summary>
  /// The getter returns the stored key when it is non-empty. Otherwise it asks LicenseHelper.b to
  /// derive one, ignores any exception from that call, and returns an empty string instead of null.
  /// </summary>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Browsable(false)]
  [DefaultValue("")]
  [Description("Runtime license key (derived automatically from the development license).")]
  [Category("SMTP")]
  public string RuntimeLicense {
    get {
      if (rtk != null && rtk.Length > 0) return rtk;
      try {
        int command = 0;
        // The result is written to rtk even when it is null or empty, so a later read tries the
        // derivation again for as long as rtk stays empty.
        rtk = LicenseHelper.b(23, typeof(Smtp), ref command);
      } catch (Exception) {}
      return (rtk == null ? "" : rtk);
    }
    set {
      // Null or empty assignments are ignored and the current key is kept.
      if (value != null && value.Length > 0) rtk = value;
      // The line above stores "-" like any other key, and this line then replaces it with null.
      // Assigning "-" therefore clears the key, and the next get falls back to derivation.
      if (value == "-") rtk = null;
    }
  }

  /// <summary>
  /// MyDispose runs in the try and base.Dispose in the finally, so the control's own disposal still
  /// happens if releasing the license or engine throws. That exception still propagates afterwards.
  /// </summary>
  public override void Dispose() {
    try {
      MyDispose();
    } finally {
      base.Dispose();
    }
  }

  /// <summary>
  /// Writes the placeholder box only when there is no current HTTP request. During a real request
  /// this control emits no markup.
  /// </summary>
  protected override void Render(HtmlTextWriter output) {
    if (HttpContext.Current == null) {
      // The template's {0} receives this control's ToString() result, {1} its ID and {2} the fixed
      // text.
      output.Write(String.Format(aspxRenderTemplate,
                                 this,
                                 ID,
                                 "IP*Works! V9 from Example Vendor - <a href='http://www.vendor.example/'>www.vendor.example</a>."));
    }
  }

  /// <summary>
  /// A static key passed to LicenseManager.LockContext and UnlockContext. The unlock must use the
  /// same object as the lock, so all instances share this one.
  /// </summary>
  private static readonly object licenseManagerLock = new object();
  /// <summary>
  /// The key used by every LicenseHelper.L call. It is set from the constructor argument, the
  /// RuntimeLicense setter or the getter's derivation.
  /// </summary>
  private string rtk = null;
  /// <summary>
  /// Holds the license returned by LicenseManager.Validate. Only the constructor's last branch
  /// stores it, and MyDispose releases it.
  /// </summary>
  private System.ComponentModel.License lob = null;

  /// <summary>
  /// The getter returns a fixed build string whatever was assigned, and the setter discards its
  /// value.
  /// </summary>
  [ParenthesizePropertyName(true)]
  [Editor(typeof(AboutSmtpTypeEditor), typeof(UITypeEditor))]
  [DefaultValue("IP*Works! V9 - www.vendor.example")]
  [Description("Information about the component. Click to visit the product web page.")]
  public string About {
    get {
      return "IP*Works! V9 [Build 6083]";
    }
    set {} // to force parenthesize
  }

  /// <summary>
  /// GetHttpContext checks this first; when it is non-null it is used in place of
  /// HttpContext.Current.
  /// </summary>
  static object httpCtx = null;
  /// <summary>
  /// A format string for Render with three placeholders. Any literal brace added to it must be
  /// doubled, because String.Format reads single braces as placeholders.
  /// </summary>
  static string aspxRenderTemplate = "<div style='display:inline-block;padding:4px;font:messagebox;color:buttontext;background-color:buttonface;border:solid 1px;border-color:buttonhighlight buttonshadow buttonshadow buttonhighlight;white-space:nowrap;'><b>{0}</b> - {1}<br/>{2}</div>";

  // delegate declarations for events
  public delegate void OnConnectionStatusHandler(object sender, SmtpConnectionStatusEventArgs e);
  /// <summary>
  /// Each handler gets this control as sender and a new args object for every raise, built in the
  /// matching Fire* method below.
  /// </summary>
  public delegate void OnEndTransferHandler(object sender, SmtpEndTransferEventArgs e);
  public delegate void OnErrorHandler(object sender, SmtpErrorEventArgs e);
  public delegate void OnExpandHandler(object sender, SmtpExpandEventArgs e);
  public delegate void OnPITrailHandler(object sender, SmtpPITrailEventArgs e);
  public delegate void OnStartTransferHandler(object sender, SmtpStartTransferEventArgs e);
  public delegate void OnTransferHandler(object sender, SmtpTransferEventArgs e);


  /// <summary>
  /// All seven events are raised only from the Fire* methods. Each of those returns without
  /// building arguments when no handler is attached.
  /// </summary>
  [Description("Fired to indicate changes in connection state.")]
  public event OnConnectionStatusHandler OnConnectionStatus;

  [Description("Fired when the message text completes transferring.")]
  public event OnEndTransferHandler OnEndTransfer;

  /// <summary>
  /// FireError raises this event, and so does every other Fire* method when its own handler throws.
  /// In that case the code and description come from the wrapping EngineException.
  /// </summary>
  [Description("Information about errors during data delivery.")]
  public event OnErrorHandler OnError;

  [Description("Fired for every email address returned by the server when the Expand method is called.")]
  public event OnExpandHandler OnExpand;

  [Description("Traces the commands sent to the mail server, and the respective replies.")]
  public event OnPITrailHandler OnPITrail;

  [Description("Fired when the message text starts transferring.")]
  public event OnStartTransferHandler OnStartTransfer;

  /// <summary>
  /// The class's DefaultEvent attribute names this event, so designers treat it as the default.
  /// </summary>
  [Description("Fired while the message text gets transferred to MailServer .")]
  public event OnTransferHandler OnTransfer;

  // property accessors for Objects
  /***************************************/
  /* SyncRoot property                   */
  /***************************************/

  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Description("Gets or sets an object that can be used to synchronize access to this component.")]
  public object SyncRoot 
  { 
    // Both accessors call the engine without the EngineException translation the other properties
    // use, so errors here surface in the engine's own type.
    get { return obj.GetSyncRoot(); } 
    set { obj.SetSyncRoot(value); } 
  } 

  // function to allow events to be called from derived classes
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireConnectionStatus(string connectionEvent, int statusCode, string description) {
    if (OnConnectionStatus != null) {
      SmtpConnectionStatusEventArgs e = new SmtpConnectionStatusEventArgs();
      // The charset is read from the engine at raise time, so each raise reflects any charset
      // change made since the last one.
      e.Charset = obj.GetCharset();
      e._ConnectionEvent = connectionEvent;
      e._StatusCode = statusCode;
      e._Description = description;
      try {
        OnConnectionStatus(this, e);
        
      } catch (Exception ex) {
        // A handler exception is wrapped with code -1 and a message prefixed "External application
        // error: ", which sets it apart from errors that originate in the engine.
        EngineException exception = new EngineException(ex, -1, "External application error: " + ex.Message);
        // OnError is raised with the wrapper's e() and f() values before obj.d receives it. An
        // exception thrown by that OnError handler is not caught here, so it leaves the method
        // before obj.d runs.
        if(OnError != null) {
          SmtpErrorEventArgs e2 = new SmtpErrorEventArgs();
          e2._ErrorCode = exception.e();
          e2._Description = exception.f();
          OnError(this, e2);
        }
        // The wrapped exception goes to the engine through obj.d instead of being rethrown, so it
        // does not propagate out of this method.
        obj.d(exception);
      }
    }
  }

  /// <summary>
  /// Follows the same raise, wrap, report and forward pattern as FireConnectionStatus, carrying
  /// only the direction value.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireEndTransfer(int direction) {
    if (OnEndTransfer != null) {
      SmtpEndTransferEventArgs e = new SmtpEndTransferEventArgs();
      e.Charset = obj.GetCharset();
      e._Direction = direction;
      try {
        OnEndTransfer(this, e);
        
      } catch (Exception ex) {
        EngineException exception = new EngineException(ex, -1, "External application error: " + ex.Message);
        if(OnError != null) {
          SmtpErrorEventArgs e2 = new SmtpErrorEventArgs();
          e2._ErrorCode = exception.e();
          e2._Description = exception.f();
          OnError(this, e2);
        }
        obj.d(exception);
      }
    }
  }

  /// <summary>
  /// Raises OnError directly. If that handler throws, the wrapper goes to obj.d without raising
  /// OnError again, which would re-enter the handler that just failed.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireError(int errorCode, string description) {
    if (OnError != null) {
      SmtpErrorEventArgs e = new SmtpErrorEventArgs();
      e.Charset = obj.GetCharset();
      e._ErrorCode = errorCode;
      e._Description = description;
      try {
        OnError(this, e);
        
      } catch (Exception ex) {
        EngineException exception = new EngineException(ex, -1, "External application error: " + ex.Message);
        
        obj.d(exception);
      }
    }
  }

  /// <summary>
  /// Raises OnExpand once per call with the single address given. A throwing handler takes the
  /// usual wrap, report and forward path.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireExpand(string address) {
    if (OnExpand != null) {
      SmtpExpandEventArgs e = new SmtpExpandEventArgs();
      e.Charset = obj.GetCharset();
      e._Address = address;
      try {
        OnExpand(this, e);
        
      } catch (Exception ex) {
        EngineException exception = new EngineException(ex, -1, "External application error: " + ex.Message);
        if(OnError != null) {
          SmtpErrorEventArgs e2 = new SmtpErrorEventArgs();
          e2._ErrorCode = exception.e();
          e2._Description = exception.f();
          OnError(this, e2);
        }
        obj.d(exception);
      }
    }
  }

  /// <summary>
  /// Passes the direction and the message text to handlers unchanged; nothing here filters or
  /// formats the trace.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FirePITrail(int direction, string message) {
    if (OnPITrail != null) {
      SmtpPITrailEventArgs e = new SmtpPITrailEventArgs();
      e.Charset = obj.GetCharset();
      e._Direction = direction;
      e._Message = message;
      try {
        OnPITrail(this, e);
        
      } catch (Exception ex) {
        EngineException exception = new EngineException(ex, -1, "External application error: " + ex.Message);
        if(OnError != null) {
          SmtpErrorEventArgs e2 = new SmtpErrorEventArgs();
          e2._ErrorCode = exception.e();
          e2._Description = exception.f();
          OnError(this, e2);
        }
        obj.d(exception);
      }
    }
  }

  /// <summary>
  /// Mirrors FireEndTransfer: only the direction is carried, and a handler exception is reported
  /// through OnError and then obj.d.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireStartTransfer(int direction) {
    if (OnStartTransfer != null) {
      SmtpStartTransferEventArgs e = new SmtpStartTransferEventArgs();
      e.Charset = obj.GetCharset();
      e._Direction = direction;
      try {
        OnStartTransfer(this, e);
        
      } catch (Exception ex) {
        EngineException exception = new EngineException(ex, -1, "External application error: " + ex.Message);
        if(OnError != null) {
          SmtpErrorEventArgs e2 = new SmtpErrorEventArgs();
          e2._ErrorCode = exception.e();
          e2._Description = exception.f();
          OnError(this, e2);
        }
        obj.d(exception);
      }
    }
  }

  /// <summary>
  /// bytesTransferred is a long, so counts above int.MaxValue reach handlers intact, while
  /// percentDone stays an int as given. No range check is applied to either value here.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireTransfer(int direction, long bytesTransferred, int percentDone) {
    if (OnTransfer != null) {
      SmtpTransferEventArgs e = new SmtpTransferEventArgs();
      e.Charset = obj.GetCharset();
      e._Direction = direction;
      e._BytesTransferred = bytesTransferred;
      e._PercentDone = percentDone;
      try {
        OnTransfer(this, e);
        
      } catch (Exception ex) {
        EngineException exception = new EngineException(ex, -1, "External application error: " + ex.Message);
        if(OnError != null) {
          SmtpErrorEventArgs e2 = new SmtpErrorEventArgs();
          e2._ErrorCode = exception.e();
          e2._Description = exception.f();
          OnError(this, e2);
        }
        obj.d(exception);
      }
    }
  }



  /// <summary>
  /// Registers with the container first, then builds and seeds the engine, then settles licensing.
  /// The container registration stays in place even if licensing later throws.
  /// </summary>
  public Smtp(IContainer container, string rtk) {
    if (container != null)
      container.Add(this);

    // One catch covers the whole setup. An EngineException from any setter skips the defaults
    // after it, and one from the engine's construction leaves obj null.
    try {
     // Created first because the engine's constructor takes it.
     syncObj = new object();
     obj = new IConnectionControl(this, syncObj);
     // Seeds empty strings for the address and text settings and zero for the four enum-backed
     // settings: AuthMechanism, Importance, Priority and Sensitivity.
     obj.SetAuthMechanism(0);
     obj.SetBCc("");
     obj.SetCc("");
     obj.SetDeliveryNotificationTo("");
     obj.SetFrom("");
     obj.SetImportance(0);
     obj.SetMailServer("");
     obj.SetMessageText("");
     obj.SetPriority(0);
     obj.SetReadReceiptTo("");
     obj.SetReplyTo("");
     obj.SetReturnPath("");
     obj.SetSendTo("");
     obj.SetSensitivity(0);
     obj.SetSubject("");
     // The Timeout setter makes this same call, so the timeout starts at 60, which matches that
     // property's DefaultValue.
     obj.W(60);
    } catch (EngineException) {
    }


    // The first branch that applies decides licensing. When IEngineAccess.R() returns true, the
    // control is marked as licensed without any key check.
    if (IEngineAccess.R()) {
      rtk_pass = true;
    } else if (rtk != null) {
      // The key is stored before the check, so it stays in rtk even when LicenseHelper.L throws
      // and construction fails.
      this.rtk = rtk;
      // A supplied key is checked here, and that check is what sets rtk_pass. An exception from
      // LicenseHelper.L leaves rtk_pass false, so every later method checks the key again.
      LicenseHelper.L(23, typeof(Smtp), rtk);
      rtk_pass = true;
    } else if (GetHttpContext() != null 
        && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
      // Replace the LicenseContext during construction so that our own context is used
      // instead of the default. Only when used in ASP.NET.
      lock (typeof(LicenseManager))
      {
        // The previous context is captured so the finally block can restore it whether or not
        // validation succeeds.
        LicenseContext oldCtx = LicenseManager.CurrentContext;
        try {
          // Swapping in a RuntimeLicenseContext makes Validate use that context for this one call.
          LicenseManager.CurrentContext = new RuntimeLicenseContext();
          // While the context is locked, LicenseManager.CurrentContext cannot be changed by other
          // code, so the swap and Validate happen as one step. The surrounding lock on the
          // LicenseManager type serializes instances that do the same swap.
          LicenseManager.LockContext(licenseManagerLock);
          // Any validation failure is swallowed and the returned license is not kept. rtk_pass
          // stays false in this branch, so the first public method call runs LicenseHelper.L with
          // whatever rtk holds at that point.
          LicenseManager.Validate(typeof(Smtp), this);
        } catch (Exception) {
        } finally {
          // The unlock must come before the restore, because assigning CurrentContext while the
          // context is locked throws.
          LicenseManager.UnlockContext(licenseManagerLock);
          LicenseManager.CurrentContext = oldCtx;
        }
      }
    } else {
      // In every remaining case, LicenseManager.Validate throws when no valid license is found,
      // which aborts construction. The returned license is kept in lob for Dispose, and rtk_pass
      // stays false here as well.
      lob = LicenseManager.Validate(typeof(Smtp), this);
    }
  }

  /* Firewall property */

  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Category("SMTP")]
  [Description("A set of properties related to firewall access.")]
  public Firewall Firewall
  {
    // Wraps the engine's settings in a new Firewall on every read, so two reads return different
    // objects. A null from the engine stays null.
    get {
      try {
        FirewallSettings retVal = obj.GetFirewall();
        return( retVal != null ? new Firewall( retVal ) : null );
      }
      catch(EngineException ex) {
        throw new IPWorksSmtpException(ex);
      }
    }
    set {
      try {
        // Unwrap gives the engine the underlying settings object, and a null value is passed
        // through as null.
        obj.SetFirewall( value != null ? value.Unwrap() : null );
      } catch(EngineException ex) {
        throw new IPWorksSmtpException(ex);
      }
    }
  }
  /// <summary>
  /// Follows the designer's ShouldSerialize naming convention, so Firewall is serialized only when
  /// it is non-null. It reads through the getter, so an engine error here throws
  /// IPWorksSmtpException.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeFirewall() {
    return this.Firewall != null;
  }

  /* MessageHeaders property */

  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Category("SMTP")]
  [Description("Collection of RFC822-encoded headers of the message.")]
  public HeaderList MessageHeaders
  {
    // Builds a new HeaderList over the engine's headers on every read. Unlike most properties,
    // engine errors here become IPWorksException.
    get {
      try {
        return( new HeaderList( obj.GetMessageHeaders(), true ) );
      }
      catch(EngineException ex) {
        throw new IPWorksException(ex);
      }
    }
  }
  /* MessageRecipients property */

  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Category("SMTP")]
  [Description("The collection of recipients of the message.")]
  public MessageRecipientList MessageRecipients
  {
    // Also rebuilt on every read, with false where MessageHeaders passes true. Engine errors here
    // are likewise translated to IPWorksException.
    get {
      try {
        return( new MessageRecipientList( obj.GetMessageRecipients(), false ) );
      }
      catch(EngineException ex) {
        throw new IPWorksException(ex);
      }
    }
  }

    /* class properties */

  /* AllowExtensions property */
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Category("SMTP")]
  [Description("A switch allowing the component to use ESMTP features (SMTP extensions).")]
  [DefaultValue(true)]
  public bool AllowExtensions
  {
    get {
      try {
        return obj.GetAllowExtensions();
      }
      catch(EngineException ex) {
        throw new IPWorksSmtpException(ex);
      }
    }
    set {
      try {
        obj.SetAllowExtensions(value);
      }
      catch(EngineException ex) {
        throw new IPWorksSmtpException(ex);
      }
    }
  }
  /* AuthMechanism property */
  [Browsable(true)]
  [Category("SMTP")]
  [Description("Used when connecting to the mail server.")]
  [DefaultValue(SmtpAuthMechanisms.amUserPassword)]
  public SmtpAuthMechanisms AuthMechanism
  {
    // The engine stores this as an int. The cast back is unchecked, so an int that matches no
    // SmtpAuthMechanisms member comes back as an unnamed enum value.
    get {
      try {
        return (SmtpAuthMechanisms)obj.GetAuthMechanism();
      }
      catch(EngineException ex) {
        throw new IPWorksSmtpException(ex);
      }
    }
    set {
      try {
        // The cast to int is unchecked too, so any SmtpAuthMechanisms value, named or not, reaches
        // the engine.
        obj.SetAuthMechanism((int)value);
      }
      catch(EngineException ex) {
        throw new IPWorksSmtpException(ex);
      }
    }
  }
  /* BCc property */
  [Browsable(true)]
  [Category("SMTP")]
  [Description("A comma separated list of addresses for blind carbon copies (optional).")]
  [DefaultValue("")]
  public string BCc
  {
    // The whole comma-separated list travels as one string; nothing here splits or validates the
    // addresses.
    get {
      try {
        return obj.GetBCc();
      }
      catch(EngineException ex) {
        throw new IPWorksSmtpException(ex);
      }
    }
    set {
      try {
        obj.SetBCc(value);
      }
      catch(EngineException ex) {
        throw new IPWorksSmtpException(ex);
      }
    }
  }
  /* Cc property */
  [Browsable(true)]
  [Category("SMTP")]
  [Description("A comma separated list of addresses for carbon copies (optional).")]
  [DefaultValue("")]
  public string Cc
  {
    get {
      try {
        return obj.GetCc();
      }
      catch(EngineException ex) {
        throw new IPWorksSmtpException(ex);
      }
    }
    set {
      try {
        obj.SetCc(value);
      }
      catch(EngineException ex) {
        throw new IPWorksSmtpException(ex);
      }
    }
  }
  /* Command property */
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Category("SMTP")]
  [Description("Used to send additional commands directly to the server.")]
  [DefaultValue("")]
  public string Command
  {
    // The getter never consults the engine and always returns an empty string, so a command set
    // through the setter cannot be read back. Its try block can never catch anything.
    get {
      try {
        return "";
      }
      catch(EngineException ex) {
        throw new IPWorksSmtpException(ex);
      }
    }
    set {
      try {
        // Every assignment goes to the engine, even a repeat of the same text.
        obj.SetCommand(value);
      }
      catch(EngineException ex) {
        throw new IPWorksSmtpException(ex);
      }
    }
  }
  /* Connected property */
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Category("SMTP")]
  [Description("Shows whether the component is connected.")]
  [DefaultValue(false)]
  public bool Connected
  {
    // Reads the engine's connection state on each access instead of caching it.
    get {
      try {
        return obj.GetConnected();
      }
      catch(EngineException ex) {
        throw new IPWorksSmtpException(ex);
      }
    }
    // The value goes straight to the engine's SetConnected, and any effect on the connection is
    // decided there.
    set {
      try {
        obj.SetConnected(value);
      }
      catch(EngineException ex) {
        throw new IPWorksSmtpException(ex);
      }
    }
  }
  /* DeliveryNotificationTo property */
  [Browsable(true)]
  [Category("SMTP")]
  [Description("Email address to send to which to send a delivery notification.")]
  [DefaultValue("")]
  public string DeliveryNotificationTo
  {
    get {
      try {
        return obj.GetDeliveryNotificationTo();
      }
      catch(EngineException ex) {
        throw new IPWorksSmtpException(ex);
      }
    }
    set {
      try {
        obj.SetDeliveryNotificationTo(value);
      }
      catch(EngineException ex) {
        throw new IPWorksSmtpException(ex);
      }
    }
  }
  /* From property */
  [Browsable(true)]
  [Category("SMTP")]
  [Description("The email address of the sender (required).")]
  [DefaultValue("")]
  public string From
  {
    get {
      try {
        return obj.GetFrom();
      }
      catch(EngineException ex) {
        throw new IPWorksSmtpException(ex);
      }
    }
    set {
      try {
        obj.SetFrom(value);
      }
      catch(EngineException ex) {
        throw new IPWorksSmtpException(ex);
      }
    }
  }
  /* Idle property */
  [Browsable(true)]
  [ReadOnly(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Category("SMTP")]
  [Description("The current status of the component.")]
  [DefaultValue(true)]
  public bool Idle
  {
    // Forwards to IsIdle. The ReadOnly attribute stops designers from offering to edit it.
    get {
      try {
        return obj.IsIdle();
      }
      catch(EngineException ex) {
        throw new IPWorksSmtpException(ex);
      }
    }
  }
  /* Importance property */
  [Browsable(true)]
  [Category("SMTP")]
  [Description("Importance of the mail message (optional).")]
  [DefaultValue(SmtpImportances.miUnspecified)]
  public SmtpImportances Importance
  {
    get {
      try {
        // Uses the same unchecked int-to-enum round trip as AuthMechanism.
        return (SmtpImportances)obj.GetImportance();
      }
      catch(EngineException ex) {
        throw new IPWorksSmtpException(ex);
      }
    }
    set {
      try {
        obj.SetImportance((int)value);
      }
      catch(EngineException ex) {
        throw new IPWorksSmtpException(ex);
      }
    }
  }
  /* LastReply property */
  [Browsable(true)]
  [ReadOnly(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Category("SMTP")]
  [Description("The last reply from the server.")]
  [DefaultValue("")]
  public string LastReply
  {
    get {
      try {
        // Returns only what the engine last stored; reading it sends nothing to the server.
        return obj.GetLastReply();
      }
      catch(EngineException ex) {
        throw new IPWorksSmtpException(ex);
      }
    }
  }

  /* LocalHost property */
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Category("SMTP")]
  [Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
  [DefaultValue("")]
  public string LocalHost
  {
    get {
      try {
        return obj.GetLocalHost();
      }
      catch(EngineException ex) {
        throw new IPWorksSmtpException(ex);
      }
    }
    set {
      try {
        obj.SetLocalHost(value);
      }
      catch(EngineException ex) {
        throw new IPWorksSmtpException(ex);
      }
    }
  }
  /* MailPort property */
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Category("SMTP")]
  [Description("The server port for SMTP (default 25).")]
  [DefaultValue(25)]
  public int MailPort
  {
    // There is no range check here, so any int, including zero or a negative, reaches the engine
    // unchanged.
    get {
      try {
        return obj.GetMailPort();
      }
      catch(EngineException ex) {
        throw new IPWorksSmtpException(ex);
      }
    }
    set {
      try {
        obj.SetMailPort(value);
      }
      catch(EngineException ex) {
        throw new IPWorksSmtpException(ex);
      }
    }
  }
  /* MailServer property */
  [Browsable(true)]
  [Category("SMTP")]
  [Description("The name or address of a mail server (mail relay).")]
  [DefaultValue("")]
  public string MailServer
  {
    get {
      try {
        return obj.GetMailServer();
      }
      catch(EngineException ex) {
        throw new IPWorksSmtpException(ex);
      }
    }
    set {
      try {
        obj.SetMailServer(value);
      }
      catch(EngineException ex) {
        throw new IPWorksSmtpException(ex);
      }
    }
  }
  /* MessageB property */
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Category("SMTP")]
  [Description("Provides a way to set the raw message content.")]
  public byte[] MessageB
  {
    get {
      try {
        // Reads the same byte store that Message and SetMessage write, so all three refer to one
        // message.
        return obj.GetMessage();
      }
      catch(EngineException ex) {
        throw new IPWorksSmtpException(ex);
      }
    }
    set {
      try {
        // The array is cloned before it is handed over, so later changes to the caller's array do
        // not affect the stored message. Null is passed through.
        obj.SetMessage(value != null ? (byte[])value.Clone() : null);
      }
      catch(EngineException ex) {
        throw new IPWorksSmtpException(ex);
      }
    }
  }
  /* Message property */
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Category("SMTP")]
  [Description("Provides a way to set the raw message content.")]
  [DefaultValue("")]
  public string Message
  {
    get {
      try {
        // Decodes with the engine's charset at read time, so a charset change between a write and
        // a read can yield different text from the same bytes.
        return TextDecoder.Decode(obj.GetMessage(), obj.GetCharset());
      }
      catch(EngineException ex) {
        throw new IPWorksSmtpException(ex);
      }
    }
    set {
      try {
        // Encodes with the engine's current charset. Message and MessageB therefore differ only by
        // this conversion.
        obj.SetMessage(TextDecoder.Encode(value, obj.GetCharset()));
      }
      catch(EngineException ex) {
        throw new IPWorksSmtpException(ex);
      }
    }
  }
  /// <summary>
  /// Stores the result of BufferUtil.CopyRange over value, offset and length in the same place
  /// MessageB and Message use. This method does no bounds checking of its own.
  /// </summary>
  public void SetMessage(byte[] value, int offset, int length) {
    try {
      obj.SetMessage(BufferUtil.CopyRange(value, offset, length));
    }
    catch(EngineException ex) {
      throw new IPWorksSmtpException(ex);
    }
  }

  /* MessageDate property */
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Category("SMTP")]
  [Description("Date of the mail message (optional).")]
  [DefaultValue("*")]
  public string MessageDate
  {
    get {
      try {
        return obj.GetMessageDate();
      }
      catch(EngineException ex) {
        throw new IPWorksSmtpException(ex);
      }
    }
    set {
      try {
        obj.SetMessageDate(value);
      }
      catch(EngineException ex) {
        throw new IPWorksSmtpException(ex);
      }
    }
  }
  /* MessageHeadersString property */
  [Browsable(true)]
  [ReadOnly(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Category("SMTP")]
  [Description("String representation of RFC822-encoded headers of the message.")]
  [DefaultValue("")]
  public string MessageHeadersString
  {
    get {
      try {
        // A read-only string form of the headers, fetched from the engine on every read and kept
        // apart from the MessageHeaders collection object.
        return obj.GetMessageHeadersString();
      }
      catch(EngineException ex) {
        throw new IPWorksSmtpException(ex);
      }
    }
  }
  /* MessageId property */
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Category("SMTP")]
  [Description("The Message Identifier for the message.")]
  [DefaultValue("*")]
  public string MessageId
  {
    get {
      try {
        return obj.GetMessageId();
      }
      catch(EngineException ex) {
        throw new IPWorksSmtpException(ex);
      }
    }
    set {
      try {
        obj.SetMessageId(value);
      }
      catch(EngineException ex) {
        throw new IPWorksSmtpException(ex);
      }
    }
  }
  /* MessageText property */
  [Browsable(true)]
  [Category("SMTP")]
  [Description("The full text of the message to send (without headers).")]
  [DefaultValue("")]
  public string MessageText
  {
    get {
      try {
        return obj.GetMessageText();
      }
      catch(EngineException ex) {
        throw new IPWorksSmtpException(ex);
      }
    }
    set {
      try {
        obj.SetMessageText(value);
      }
      catch(EngineException ex) {
        throw new IPWorksSmtpException(ex);
      }
    }
  }
  /* OtherHeaders property */
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Category("SMTP")]
  [Description("An RFC 822 compliant string consisting of extra headers.")]
  [DefaultValue("")]
  public string OtherHeaders
  {
    get {
      try {
        return obj.GetOtherHeaders();
      }
      catch(EngineException ex) {
        throw new IPWorksSmtpException(ex);
      }
    }
    set {
      try {
        obj.SetOtherHeaders(value);
      }
      catch(EngineException ex) {
        throw new IPWorksSmtpException(ex);
      }
    }
  }
  /* Password property */
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Category("SMTP")]
  [Description("A password for logon to the MailServer .")]
  [DefaultValue("")]
  public string Password
  {
    get {
      try {
        // Returned as the engine holds it. The attributes hide it from the property grid and from
        // designer serialization.
        return obj.GetPassword();
      }
      catch(EngineException ex) {
        throw new IPWorksSmtpException(ex);
      }
    }
    set {
      try {
        obj.SetPassword(value);
      }
      catch(EngineException ex) {
        throw new IPWorksSmtpException(ex);
      }
    }
  }
  /* Priority property */
  [Browsable(true)]
  [Category("SMTP")]
  [Description("Priority of the mail message (optional).")]
  [DefaultValue(SmtpPriorities.epUnspecified)]
  public SmtpPriorities Priority
  {
    get {
      try {
        return (SmtpPriorities)obj.GetPriority();
      }
      catch(EngineException ex) {
        throw new IPWorksSmtpException(ex);
      }
    }
    set {
      try {
        obj.SetPriority((int)value);
      }
      catch(EngineException ex) {
        throw new IPWorksSmtpException(ex);
      }
    }
  }
  /* ReadReceiptTo property */
  [Browsable(true)]
  [Category("SMTP")]
  [Description("Email address to send a read receipt to.")]
  [DefaultValue("")]
  public string ReadReceiptTo
  {
    get {
      try {
        return obj.GetReadReceiptTo();
      }
      catch(EngineException ex) {
        throw new IPWorksSmtpException(ex);
      }
    }
    set {
      try {
        obj.SetReadReceiptTo(value);
      }
      catch(EngineException ex) {
        throw new IPWorksSmtpException(ex);
      }
    }
  }
  /* ReplyTo property */
  [Browsable(true)]
  [Category("SMTP")]
  [Description("A mail address to which to reply (optional).")]
  [DefaultValue("")]
  public string ReplyTo
  {
    get {
      try {
        return obj.GetReplyTo();
      }
      catch(EngineException ex) {
        throw new IPWorksSmtpException(ex);
      }
    }
    set {
      try {
        obj.SetReplyTo(value);
      }
      catch(EngineException ex) {
        throw new IPWorksSmtpException(ex);
      }
    }
  }
  /* ReturnPath property */
  [Browsable(true)]
  [Category("SMTP")]
  [Description("Sets the Return-Path to be used for sending email.")]
  [DefaultValue("")]
  public string ReturnPath
  {
    get {
      try {
        return obj.GetReturnPath();
      }
      catch(EngineException ex) {
        throw new IPWorksSmtpException(ex);
      }
    }
    set {
      try {
        obj.SetReturnPath(value);
      }
      catch(EngineException ex) {
        throw new IPWorksSmtpException(ex);
      }
    }
  }
  /* SendTo property */
  [Browsable(true)]
  [Category("SMTP")]
  [Description("A comma separated list of addresses for destinations (required).")]
  [DefaultValue("")]
  public string SendTo
  {
    get {
      try {
        return obj.GetSendTo();
      }
      catch(EngineException ex) {
        throw new IPWorksSmtpException(ex);
      }
    }
    set {
      try {
        obj.SetSendTo(value);
      }
      catch(EngineException ex) {
        throw new IPWorksSmtpException(ex);
      }
    }
  }
  /* Sensitivity property */
  [Browsable(true)]
  [Category("SMTP")]
  [Description("Sensitivity of the mail message (optional).")]
  [DefaultValue(SmtpSensitivities.esUnspecified)]
  public SmtpSensitivities Sensitivity
  {
    get {
      try {
        return (SmtpSensitivities)obj.GetSensitivity();
      }
      catch(EngineException ex) {
        throw new IPWorksSmtpException(ex);
      }
    }
    set {
      try {
        obj.SetSensitivity((int)value);
      }
      catch(EngineException ex) {
        throw new IPWorksSmtpException(ex);
      }
    }
  }
  /* Subject property */
  [Browsable(true)]
  [Category("SMTP")]
  [Description("The subject of the mail message (optional).")]
  [DefaultValue("")]
  public string Subject
  {
    get {
      try {
        return obj.GetSubject();
      }
      catch(EngineException ex) {
        throw new IPWorksSmtpException(ex);
      }
    }
    set {
      try {
        obj.SetSubject(value);
      }
      catch(EngineException ex) {
        throw new IPWorksSmtpException(ex);
      }
    }
  }
  /* Timeout property */
  [Browsable(true)]
  [Category("SMTP")]
  [Description("A timeout for the component.")]
  [DefaultValue(60)]
  public int Timeout
  {
    get {
      try {
        // Reads through obj.q and writes through obj.W, the same W call the constructor makes with
        // 60.
        return obj.q();
      }
      catch(EngineException ex) {
        throw new IPWorksSmtpException(ex);
      }
    }
    set {
      try {
        // There is no range check here, so zero and negative values go to the engine as given.
        obj.W(value);
      }
      catch(EngineException ex) {
        throw new IPWorksSmtpException(ex);
      }
    }
  }
  /* User property */
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Category("SMTP")]
  [Description("A user identifier to login as in the MailServer .")]
  [DefaultValue("")]
  public string User
  {
    get {
      try {
        return obj.GetUser();
      }
      catch(EngineException ex) {
        throw new IPWorksSmtpException(ex);
      }
    }
    set {
      try {
        obj.SetUser(value);
      }
      catch(EngineException ex) {
        throw new IPWorksSmtpException(ex);
      }
    }
  }

  

  /// <summary>
  /// Set by the constructor or by the first successful LicenseHelper.L. Every public method reads
  /// it before touching the engine.
  /// </summary>
  private bool rtk_pass = false;

  /* Methods */
  public string Config(string configurationString) {
    	// Runs the license step every public method shares. The LicenseHelper.L call sits outside
    	// the try, so its exception escapes untranslated and leaves rtk_pass false for the next
    	// call.
    	if (!rtk_pass) {
		LicenseHelper.L(23, typeof(Smtp), rtk);
		rtk_pass = true;
	}
	// Only the exact, case-sensitive string "NodeID" is answered locally by NodeIdProvider, and
	// the engine is never asked. That branch is outside the try, so its exceptions are not
	// translated.
	if (configurationString == "NodeID") {
	    return NodeIdProvider.GetNodeId();
	}
    try {
      // Returns the engine's reply string unchanged.
      return obj.Config(configurationString);
    }
    catch(EngineException ex) {
      throw new IPWorksSmtpException(ex);
    }
  }
  /// <summary>
  /// Uses the same license step, then asks the engine to connect; an EngineException becomes
  /// IPWorksSmtpException.
  /// </summary>
  public void Connect() {
    if (!rtk_pass) {
      LicenseHelper.L(23, typeof(Smtp), rtk);
      rtk_pass = true;
    }
    try {
      obj.Connect();
    }
    catch(EngineException ex) {
      throw new IPWorksSmtpException(ex);
    }
  }

  /// <summary>
  /// The license step runs here too. With rtk_pass false and a key that fails the check, Disconnect
  /// throws before the engine is reached.
  /// </summary>
  public void Disconnect() {
    if (!rtk_pass) {
      LicenseHelper.L(23, typeof(Smtp), rtk);
      rtk_pass = true;
    }
    try {
      obj.Disconnect();
    }
    catch(EngineException ex) {
      throw new IPWorksSmtpException(ex);
    }
  }

  /// <summary>
  /// Runs the license step, then forwards to the engine's DoEvents with no arguments.
  /// </summary>
  public void DoEvents() {
    if (!rtk_pass) {
      LicenseHelper.L(23, typeof(Smtp), rtk);
      rtk_pass = true;
    }
    try {
      obj.DoEvents();
    }
    catch(EngineException ex) {
      throw new IPWorksSmtpException(ex);
    }
  }

  /// <summary>
  /// The address goes to the engine without any null, empty or format check here.
  /// </summary>
  public void Expand(string emailAddress) {
    if (!rtk_pass) {
      LicenseHelper.L(23, typeof(Smtp), rtk);
      rtk_pass = true;
    }
    try {
      obj.Expand(emailAddress);
    }
    catch(EngineException ex) {
      throw new IPWorksSmtpException(ex);
    }
  }

  /// <summary>
  /// Interrupt also runs the license step first, so its first call can throw from LicenseHelper.L
  /// instead of reaching the engine.
  /// </summary>
  public void Interrupt() {
    if (!rtk_pass) {
      LicenseHelper.L(23, typeof(Smtp), rtk);
      rtk_pass = true;
    }
    try {
      obj.Interrupt();
    }
    catch(EngineException ex) {
      throw new IPWorksSmtpException(ex);
    }
  }

  /// <summary>
  /// queueDir is passed to the engine unchanged, with no existence or path check here.
  /// </summary>
  public void ProcessQueue(string queueDir) {
    if (!rtk_pass) {
      LicenseHelper.L(23, typeof(Smtp), rtk);
      rtk_pass = true;
    }
    try {
      obj.ProcessQueue(queueDir);
    }
    catch(EngineException ex) {
      throw new IPWorksSmtpException(ex);
    }
  }

  /// <summary>
  /// Returns the engine's string result unchanged once the license step has passed.
  /// </summary>
  public string Queue(string queueDir) {
    if (!rtk_pass) {
      LicenseHelper.L(23, typeof(Smtp), rtk);
      rtk_pass = true;
    }
    try {
      return obj.Queue(queueDir);
    }
    catch(EngineException ex) {
      throw new IPWorksSmtpException(ex);
    }
  }

  /// <summary>
  /// Runs the license step, then forwards to the engine's ResetHeaders.
  /// </summary>
  public void ResetHeaders() {
    if (!rtk_pass) {
      LicenseHelper.L(23, typeof(Smtp), rtk);
      rtk_pass = true;
    }
    try {
      obj.ResetHeaders();
    }
    catch(EngineException ex) {
      throw new IPWorksSmtpException(ex);
    }
  }

  /// <summary>
  /// Takes no arguments; the engine works from the state set through the properties above.
  /// </summary>
  public void Send() {
    if (!rtk_pass) {
      LicenseHelper.L(23, typeof(Smtp), rtk);
      rtk_pass = true;
    }
    try {
      obj.Send();
    }
    catch(EngineException ex) {
      throw new IPWorksSmtpException(ex);
    }
  }

  /// <summary>
  /// SendToTerminalAndEmail, SendToTerminalOnly and SendToTerminalOrEmail differ only in which
  /// engine method they call, and each follows the same license-then-forward pattern.
  /// </summary>
  public void SendToTerminalAndEmail() {
    if (!rtk_pass) {
      LicenseHelper.L(23, typeof(Smtp), rtk);
      rtk_pass = true;
    }
    try {
      obj.SendToTerminalAndEmail();
    }
    catch(EngineException ex) {
      throw new IPWorksSmtpException(ex);
    }
  }

  public void SendToTerminalOnly() {
    if (!rtk_pass) {
      LicenseHelper.L(23, typeof(Smtp), rtk);
      rtk_pass = true;
    }
    try {
      obj.SendToTerminalOnly();
    }
    catch(EngineException ex) {
      throw new IPWorksSmtpException(ex);
    }
  }

  public void SendToTerminalOrEmail() {
    if (!rtk_pass) {
      LicenseHelper.L(23, typeof(Smtp), rtk);
      rtk_pass = true;
    }
    try {
      obj.SendToTerminalOrEmail();
    }
    catch(EngineException ex) {
      throw new IPWorksSmtpException(ex);
    }
  }

  /// <summary>
  /// The license step runs before the stream is converted and handed over, so a license failure
  /// leaves the engine's current message source unchanged.
  /// </summary>
  public void SetMessageStream(System.IO.Stream messageStream) {
    if (!rtk_pass) {
      LicenseHelper.L(23, typeof(Smtp), rtk);
      rtk_pass = true;
    }
    try {
      // Any Stream converts to the engine's MessageStream, which reads through it.
      obj.SetMessageStream((MessageStream)messageStream);
    }
    catch(EngineException ex) {
      throw new IPWorksSmtpException(ex);
    }
  }

  /// <summary>
  /// Runs the license step, then passes the address to the engine unchanged.
  /// </summary>
  public void Verify(string emailAddress) {
    if (!rtk_pass) {
      LicenseHelper.L(23, typeof(Smtp), rtk);
      rtk_pass = true;
    }
    try {
      obj.Verify(emailAddress);
    }
    catch(EngineException ex) {
      throw new IPWorksSmtpException(ex);
    }
  }
}
}
