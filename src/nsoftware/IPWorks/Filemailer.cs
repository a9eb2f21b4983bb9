/*
 * Wraps an engine message object in an ASP.NET server control that sends mail with file
 * attachments. Every property and method forwards to the single engine instance held in obj, which
 * the constructor creates and seeds with defaults. Getters and setters pass values straight
 * through and rewrap engine exceptions as component exceptions. Each method first makes a one-time
 * license call unless construction already settled licensing. The engine calls back into the Fire
 * methods, which build event arguments, invoke subscribers, and send any handler exception to
 * OnError and then back to the engine through d.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using System.Web;
using System.Web.UI;
using nsoftware.IPWorks;
using Xmpp;
namespace nsoftware.IPWorks {
	/// <summary>
	/// Implements the engine's callback interface, so the engine created in the constructor can
	/// raise events on this instance. The LicenseProvider attribute makes LicenseManager.Validate
	/// consult FilemailerExtraValues for this type.
	/// </summary>
	[System.ComponentModel.DefaultEvent("OnTransfer")]
	[System.ComponentModel.LicenseProviderAttribute(typeof(FilemailerExtraValues))]
	public class Filemailer : System.Web.UI.Control, global::Xmpp.IFtpTransferEvents {
		/// <summary>
		/// Engine object that holds all message and connection state. Every property and method
		/// delegates to it. It is created once in the constructor and disposed in MyDispose.
		/// </summary>
		private global::Xmpp.MimeMessage obj;
		/// <summary>
		/// Lock object handed to the engine at construction. SyncRoot reads and writes the lock
		/// through the engine, not through this field.
		/// </summary>
		private object syncObj;
		/// <summary>
		/// Runtime license key. It is supplied to the constructor or to the RuntimeLicense setter,
		/// or fetched lazily by the RuntimeLicense getter. It is passed to LicenseHelper.L when a
		/// method first runs without a prior license pass.
		/// </summary>
		private string rtk;
		/// <summary>
		/// License returned by LicenseManager.Validate on the final constructor branch, and
		/// released in MyDispose. It stays null on every other constructor path.
		/// </summary>
		private System.ComponentModel.License lob = null;
		/// <summary>
		/// Static key for LicenseManager.LockContext and UnlockContext. Locking and unlocking must
		/// use the same object, and this one is shared by every instance of the class.
		/// </summary>
		private static readonly object licenseManagerLock = new object();
		/// <summary>
		/// Returns the live ASP.NET request context, which is null when no request is being
		/// processed on this thread.
		/// </summary>
		private static object GetHttpContextBase() {
			return global::System.Web.HttpContext.Current;
		}
		/// <summary>
		/// Static override consulted before the live context. While it is null, GetHttpContext
		/// falls through to HttpContext.Current.
		/// </summary>
		private static object httpCtx = null;
		/// <summary>
		/// Any exception from reading the context is swallowed and reported as null. The
		/// constructor's web branch is then skipped instead of construction failing.
		/// </summary>
		private static object GetHttpContext() {
			try {
				return httpCtx ?? GetHttpContextBase();
			} catch {
				return null;
			}
		}
		/// <summary>
		/// All three short constructors chain to the two-argument one. Passing null for both
		/// arguments means no container registration and no explicit runtime key.
		/// </summary>
		public Filemailer() : this(null, null) {
		}
		public Filemailer(string rtk) : this(null, rtk) {
		}
		public Filemailer(System.ComponentModel.IContainer container) : this(container, null) {
		}
    
		/// <summary>
		/// Records that a licensing step has already run. While it is false, each public method
		/// calls LicenseHelper.L before doing its work and then sets the flag. If L throws, the
		/// flag stays false and the next call tries again.
		/// </summary>
		private bool rtk_pass = false;
		/// <summary>
		/// Registers with a container, creates and seeds the engine, then takes exactly one
		/// licensing path, checked in order: the engine's R check, an explicit key, a web runtime
		/// context, or a plain LicenseManager validation.
		/// </summary>
		public Filemailer(System.ComponentModel.IContainer container, string rtk) {
			// Registering with the container lets that container dispose this component together
			// with its other components.
			if (container != null) {
				container.Add(this);
			}
			try {
				// The lock must exist before the engine, because the engine receives it in its
				// constructor.
				syncObj = new object();
				// Passing this gives the engine the IFtpTransferEvents callbacks, which lead to
				// the Fire methods below.
				obj = new global::Xmpp.MimeMessage(this, syncObj);
				// Writes empty strings and zeros into the engine before any user code runs, so a
				// fresh instance starts with blank addresses, subject and body text.
				obj.SetAuthMechanism(0);
				obj.SetBCc("");
				obj.SetCc("");
				obj.SetDeliveryNotificationTo("");
				obj.SetFrom("");
				obj.SetImportance(0);
				obj.SetMailServer("");
				obj.SetTextBody("");
				obj.SetPriority(0);
				obj.SetReadReceiptTo("");
				obj.SetReplyTo("");
				obj.SetSendTo("");
				obj.SetSensitivity(0);
				obj.SetSubject("");
				// W with 60 is the same call the Timeout setter makes, matching Timeout's declared
				// designer default of 60.
				obj.W(60);
			}
			catch(global::Xmpp.EngineException ex) {}
			// When R returns true, no key or LicenseManager check happens here and methods skip
			// their own license call.
			if (global::Xmpp.IEngineAccess.R()) {
				rtk_pass = true;
			}
			else if (rtk != null) {
				this.rtk = rtk;
				global::Xmpp.LicenseHelper.L(41, typeof(Filemailer), rtk);
				rtk_pass = true;
			}
			else if ((GetHttpContext() != null) && (System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime)) {
				// Locking on the LicenseManager type serializes this context swap with any other
				// code in the process that locks the same type object.
				lock(typeof(System.ComponentModel.LicenseManager)) {
					// The previous context is saved so the finally block can put it back whatever
					// Validate does.
					System.ComponentModel.LicenseContext ctx = System.ComponentModel.LicenseManager.CurrentContext;
					try {
						System.ComponentModel.LicenseManager.CurrentContext = new global::Xmpp.RuntimeLicenseContext();
						// LockContext stops other code from replacing CurrentContext while
						// Validate runs under the temporary context.
						System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
						System.ComponentModel.LicenseManager.Validate(typeof(Filemailer), this);
					}
					catch(Exception e) {}
					finally {
						// Unlocking must come before the restore, because LicenseManager rejects
						// assignments to CurrentContext while the context is locked.
						System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
						System.ComponentModel.LicenseManager.CurrentContext = ctx;
					}
				}
			}
			else {
				// This call is not wrapped, so a failed validation throws LicenseException out of
				// the constructor. On success the returned License is held in lob until disposal,
				// and rtk_pass stays false.
				lob = System.ComponentModel.LicenseManager.Validate(typeof(Filemailer), this);
			}
		}
    
		/// <summary>
		/// Releases the stored license first and then the engine. lob is nulled so a repeated call
		/// does not dispose the license twice.
		/// </summary>
		private void MyDispose() {
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			if (obj != null) obj.Dispose();
		}
    
		/// <summary>
		///  Runtime license key (derived automatically from the development license).
		/// </summary>
		[System.ComponentModel.Category("FileMailer")]
		[System.ComponentModel.Description("Runtime license key (derived automatically from the development license).")]
		[System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Content)]
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.DefaultValue("")]
		public string RuntimeLicense {
			// A key already held is returned as is. Otherwise LicenseHelper.b is asked for one and
			// the result is cached in rtk. An exception is swallowed, so the getter returns an
			// empty string instead of throwing.
			get { 
				if ((rtk != null) && (rtk.Length > 0)) return rtk; else {
					try {
						int mRet = 0;
						this.rtk = global::Xmpp.LicenseHelper.b(41, typeof(Filemailer), ref mRet);
					}
					catch(Exception e) {}
					return (this.rtk == null) ? "" : this.rtk;
				} 
			}
			// Null and empty values are ignored and the current key is kept. The single value "-"
			// first passes the length test and is stored, then is cleared back to null, so the
			// next get looks the key up again.
			set { if ((value != null) && (value.Length > 0)) rtk = value; if (value == "-") rtk = null; }
		}
    
		/// <summary>
		/// The finally block makes base.Dispose run even when releasing the license or the engine
		/// throws.
		/// </summary>
		public override void Dispose() {
			try {
				MyDispose();
			}
			finally {
				base.Dispose();
			}
		}
    
		/// <summary>
		/// Writes markup only when there is no live HTTP request. During an actual request the
		/// control renders nothing.
		/// </summary>
		protected override void Render(System.Web.UI.HtmlTextWriter output) {
			if (System.Web.HttpContext.Current == null)
			{
				output.Write(string.Format(aspxRenderTemplate, this, ID, "IP*Works! V9 from Example Vendor - <a href='http://www.vendor.example/'>www.vendor.example</a>."));
			}
		}
    
		/// <summary>
		/// Format slots: {0} receives the control itself, written through its ToString; {1} its ID;
		/// {2} the caption text passed by Render.
		/// </summary>
		private static string aspxRenderTemplate = "<div style='display:inline-block;padding:4px;font:messagebox;color:buttontext;background-color:buttonface;border:solid 1px;border-color:buttonhighlight buttonshadow buttonshadow buttonhighlight;white-space:nowrap;'><b>{0}</b> - {1}<br/>{2}</div>";
    
		/// <summary>
		/// The getter returns a fixed string and the setter discards any value; the property exists
		/// for the designer's About editor.
		/// </summary>
		[ParenthesizePropertyName(true)]
		[System.ComponentModel.Description("Information about the component. Click to visit the product web page.")]
		[System.ComponentModel.Editor(typeof(AboutFilemailerTypeEditor), typeof(UITypeEditor))]
		[System.ComponentModel.DefaultValue("IP*Works! V9 - www.vendor.example")]
		public string About {
			get { return "IP*Works! V9 [Build 6083]"; } 
			set { }
		}
    
		/// <summary>
		/// Every event in this class is declared with MethodImplOptions.Synchronized, so adding or
		/// removing a handler locks on this instance.
		/// </summary>
		public delegate void OnConnectionStatusHandler( object sender, FilemailerConnectionStatusEventArgs e);
		/// <summary>
		/// Fired to indicate changes in connection state.
		///
		/// </summary>
		[System.ComponentModel.Description("Fired to indicate changes in connection state.")]
		[method: MethodImpl(MethodImplOptions.Synchronized)]
		public event OnConnectionStatusHandler OnConnectionStatus;
    
		public delegate void OnEndTransferHandler( object sender, FilemailerEndTransferEventArgs e);
		/// <summary>
		/// Fired when the message text completes transferring.
		///
		/// </summary>
		[System.ComponentModel.Description("Fired when the message text completes transferring.")]
		[method: MethodImpl(MethodImplOptions.Synchronized)]
		public event OnEndTransferHandler OnEndTransfer;
    
		public delegate void OnErrorHandler( object sender, FilemailerErrorEventArgs e);
		/// <summary>
		/// Information about errors during data delivery.
		///
		/// </summary>
		[System.ComponentModel.Description("Information about errors during data delivery.")]
		[method: MethodImpl(MethodImplOptions.Synchronized)]
		public event OnErrorHandler OnError;
    
		public delegate void OnPITrailHandler( object sender, FilemailerPITrailEventArgs e);
		/// <summary>
		/// Traces the commands sent to the mail server, and the respective replies.
		///
		/// </summary>
		[System.ComponentModel.Description("Traces the commands sent to the mail server, and the respective replies.")]
		[method: MethodImpl(MethodImplOptions.Synchronized)]
		public event OnPITrailHandler OnPITrail;
    
		public delegate void OnStartTransferHandler( object sender, FilemailerStartTransferEventArgs e);
		/// <summary>
		/// Fired when the message text starts transferring.
		///
		/// </summary>
		[System.ComponentModel.Description("Fired when the message text starts transferring.")]
		[method: MethodImpl(MethodImplOptions.Synchronized)]
		public event OnStartTransferHandler OnStartTransfer;
    
		public delegate void OnTransferHandler( object sender, FilemailerTransferEventArgs e);
		/// <summary>
		/// Fired while the message text gets transferred to MailServer .
		///
		/// </summary>
		[System.ComponentModel.Description("Fired while the message text gets transferred to MailServer .")]
		[method: MethodImpl(MethodImplOptions.Synchronized)]
		public event OnTransferHandler OnTransfer;
    
		/// <summary>
		///  Gets or sets an object that can be used to synchronize access to this component.
		/// </summary>
		[System.ComponentModel.Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.Browsable(false)]
		public object SyncRoot { 
			// Goes through the engine's own lock accessors, so the syncObj field is not read or
			// changed by this property.
			get { return obj.GetSyncRoot(); } 
			set { obj.SetSyncRoot(value); }
		}
    
		/// <summary>
		/// This event is fired to indicate changes in the connection. 
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnectionStatus(string connectionEvent, int statusCode, string description) {
			// Called by the engine; the argument object is built only when someone is subscribed.
			// A handler exception becomes an EngineException with code -1, is offered to OnError,
			// and is then handed to the engine through d.
			if (OnConnectionStatus != null) {
				FilemailerConnectionStatusEventArgs e = new FilemailerConnectionStatusEventArgs();
				// The charset is read from the engine when the event fires, so handlers see
				// whatever charset the engine holds at that moment.
				e.Charset = obj.GetCharset();
				e._ConnectionEvent = connectionEvent;
				e._StatusCode = statusCode;
				e._Description = description;
				try {
					OnConnectionStatus(this, e);
				} catch (System.Exception ex) {
					// For example, a handler that throws with message "boom" produces an
					// EngineException built with the message "External application error: boom".
					EngineException exx = new EngineException(ex, -1, "External application error: " + ex.Message);
					if (OnError != null) {
						FilemailerErrorEventArgs ez = new FilemailerErrorEventArgs();
						ez._ErrorCode = exx.e();
						ez._Description = exx.f();
						// OnError is raised directly rather than through FireError. An exception
						// from an OnError handler here is therefore not caught and leaves this
						// method.
						OnError(this, ez);
					}
					// d is called whether or not OnError has subscribers.
					obj.d(exx);
				}
			}
		}
    
		/// <summary>
		/// This event is fired after the message text is completely transfered. 
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndTransfer(int direction) {
			// Follows the same pattern as FireConnectionStatus, carrying only the direction value
			// to handlers.
			if (OnEndTransfer != null) {
				FilemailerEndTransferEventArgs e = new FilemailerEndTransferEventArgs();
				e.Charset = obj.GetCharset();
				e._Direction = direction;
				try {
					OnEndTransfer(this, e);
				} catch (System.Exception ex) {
					EngineException exx = new EngineException(ex, -1, "External application error: " + ex.Message);
					if (OnError != null) {
						FilemailerErrorEventArgs ez = new FilemailerErrorEventArgs();
						ez._ErrorCode = exx.e();
						ez._Description = exx.f();
						OnError(this, ez);
					}
					obj.d(exx);
				}
			}
		}
    
		/// <summary>
		/// Information about errors during data delivery. 
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			// An exception thrown by an OnError handler is wrapped and sent only to d; it is not
			// raised to OnError a second time.
			if (OnError != null) {
				FilemailerErrorEventArgs e = new FilemailerErrorEventArgs();
				e.Charset = obj.GetCharset();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					OnError(this, e);
				} catch (System.Exception ex) {
					EngineException exx = new EngineException(ex, -1, "External application error: " + ex.Message);
					obj.d(exx);
				}
			}
		}
    
		/// <summary>
		/// This event shows the commands sent to the Server and the respective replies. 
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FirePITrail(int direction, string message) {
			// Same subscribe check and error routing as FireConnectionStatus, carrying a direction
			// and the protocol line text.
			if (OnPITrail != null) {
				FilemailerPITrailEventArgs e = new FilemailerPITrailEventArgs();
				e.Charset = obj.GetCharset();
				e._Direction = direction;
				e._Message = message;
				try {
					OnPITrail(this, e);
				} catch (System.Exception ex) {
					EngineException exx = new EngineException(ex, -1, "External application error: " + ex.Message);
					if (OnError != null) {
						FilemailerErrorEventArgs ez = new FilemailerErrorEventArgs();
						ez._ErrorCode = exx.e();
						ez._Description = exx.f();
						OnError(this, ez);
					}
					obj.d(exx);
				}
			}
		}
    
		/// <summary>
		/// This event is fired before the message text is transfered. 
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartTransfer(int direction) {
			// Same pattern as FireEndTransfer, raised for the start of the transfer.
			if (OnStartTransfer != null) {
				FilemailerStartTransferEventArgs e = new FilemailerStartTransferEventArgs();
				e.Charset = obj.GetCharset();
				e._Direction = direction;
				try {
					OnStartTransfer(this, e);
				} catch (System.Exception ex) {
					EngineException exx = new EngineException(ex, -1, "External application error: " + ex.Message);
					if (OnError != null) {
						FilemailerErrorEventArgs ez = new FilemailerErrorEventArgs();
						ez._ErrorCode = exx.e();
						ez._Description = exx.f();
						OnError(this, ez);
					}
					obj.d(exx);
				}
			}
		}
    
		/// <summary>
		/// This event is fired while the message text is transfered. 
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTransfer(int direction, long bytesTransferred, int percentDone) {
			// bytesTransferred arrives as a long, so counts beyond the int range reach handlers
			// intact. percentDone is passed through without any clamping.
			if (OnTransfer != null) {
				FilemailerTransferEventArgs e = new FilemailerTransferEventArgs();
				e.Charset = obj.GetCharset();
				e._Direction = direction;
				e._BytesTransferred = bytesTransferred;
				e._PercentDone = percentDone;
				try {
					OnTransfer(this, e);
				} catch (System.Exception ex) {
					EngineException exx = new EngineException(ex, -1, "External application error: " + ex.Message);
					if (OnError != null) {
						FilemailerErrorEventArgs ez = new FilemailerErrorEventArgs();
						ez._ErrorCode = exx.e();
						ez._Description = exx.f();
						OnError(this, ez);
					}
					obj.d(exx);
				}
			}
		}
    
		/// <summary>
		/// The paths of files to attach to the message.
		///
		/// </summary>
		[System.ComponentModel.Description("The paths of files to attach to the message.")]
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.Category("FileMailer")]
		[System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Content)]
		public FileAttachmentList Attachments {
			get {
				try {
					// Each read wraps the engine's current part list in a new FileAttachmentList.
					// Engine errors here surface as IPWorksException rather than
					// IPWorksFilemailerException.
					return new FileAttachmentList(obj.GetParts(), false);
				}
				catch(global::Xmpp.EngineException ex) {
					throw new IPWorksException(ex);
				}
			}
		}
    
		/// <summary>
		/// A set of properties related to firewall access.
		///
		/// </summary>
		[System.ComponentModel.Description("A set of properties related to firewall access.")]
		[System.ComponentModel.Category("FileMailer")]
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Content)]
		public Firewall Firewall { 
			get {
				try {
					// A null engine settings object maps to null. Otherwise each read builds a new
					// Firewall wrapper around the engine's settings.
					global::Xmpp.FirewallSettings nw = obj.GetFirewall();
					return nw != null ? new Firewall(nw) : null;
				}
				catch(global::Xmpp.EngineException ex) {
					throw new IPWorksFilemailerException(ex);
				}
			}
			set { 
				try {
					// Unwrap gives the engine the inner settings object; assigning null passes
					// null to the engine.
					obj.SetFirewall(value != null ? value.Unwrap() : null);
				}
				catch(global::Xmpp.EngineException ex) {
					throw new IPWorksFilemailerException(ex);
				}
			}
		}
    
		/// <summary>
		/// The designer finds this private method by name and writes Firewall into generated code
		/// only when the getter returns non-null.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeFirewall() { return this.Firewall != null; }
    
		/// <summary>
		/// The collection of recipients of the message.
		///
		/// </summary>
		[System.ComponentModel.Description("The collection of recipients of the message.")]
		[System.ComponentModel.Category("FileMailer")]
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Content)]
		public MessageRecipientList MessageRecipients {
			get {
				try {
					// Each read builds a new MessageRecipientList around the engine's recipient
					// collection; engine errors surface as IPWorksException.
					return new MessageRecipientList(obj.GetMessageRecipients(), false);
				}
				catch(global::Xmpp.EngineException ex) {
					throw new IPWorksException(ex);
				}
			}
		}
    
		/// <summary>
		/// Used when connecting to the mail server.
		///
		/// </summary>
		[System.ComponentModel.Description("Used when connecting to the mail server.")]
		[System.ComponentModel.Category("FileMailer")]
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.DefaultValue(FilemailerAuthMechanisms.amUserPassword)]
		public FilemailerAuthMechanisms AuthMechanism { 
			get {
				try {
					// The enum is cast to and from the engine's int without a range check, so an
					// engine value outside the enum comes back as an unnamed enum value.
					return (FilemailerAuthMechanisms)(obj.GetAuthMechanism());
				}
				catch(global::Xmpp.EngineException ex) {
					throw new IPWorksFilemailerException(ex);
				}
			}
			set {
				try {
					obj.SetAuthMechanism((int)value);
				}
				catch(global::Xmpp.EngineException ex) {
					throw new IPWorksFilemailerException(ex);
				}
			}
		}
    
		/// <summary>
		/// A comma separated list of addresses for blind carbon copies (optional).
		///
		/// </summary>
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("FileMailer")]
		[System.ComponentModel.Description("A comma separated list of addresses for blind carbon copies (optional).")]
		public string BCc { 
			get {
				try {
					// The comma-separated string goes to the engine unparsed; this layer checks no
					// addresses.
					return obj.GetBCc();
				}
				catch(global::Xmpp.EngineException ex) {
					throw new IPWorksFilemailerException(ex);
				}
			}
			set {
				try {
					obj.SetBCc(value);
				}
				catch(global::Xmpp.EngineException ex) {
					throw new IPWorksFilemailerException(ex);
				}
			}
		}
    
		/// <summary>
		/// A comma separated list of addresses for carbon copies (optional).
		///
		/// </summary>
		[System.ComponentModel.Category("FileMailer")]
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Description("A comma separated list of addresses for carbon copies (optional).")]
		public string Cc { 
			get {
				try {
					return obj.GetCc();
				}
				catch(global::Xmpp.EngineException ex) {
					throw new IPWorksFilemailerException(ex);
				}
			}
			set {
				try {
					obj.SetCc(value);
				}
				catch(global::Xmpp.EngineException ex) {
					throw new IPWorksFilemailerException(ex);
				}
			}
		}
    
		/// <summary>
		/// Used to send additional commands directly to the server.
		///
		/// </summary>
		[System.ComponentModel.Description("Used to send additional commands directly to the server.")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.Category("FileMailer")]
		[System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		public string Command { 
			get {
				try {
					// Always returns an empty string. Values written are sent only to the engine
					// and are never read back through this property.
					return "";
				}
				catch(global::Xmpp.EngineException ex) {
					throw new IPWorksFilemailerException(ex);
				}
			}
			set {
				try {
					obj.SetCommand(value);
				}
				catch(global::Xmpp.EngineException ex) {
					throw new IPWorksFilemailerException(ex);
				}
			}
		}
    
		/// <summary>
		/// Shows whether the component is connected.
		///
		/// </summary>
		[System.ComponentModel.DefaultValue(false)]
		[System.ComponentModel.Description("Shows whether the component is connected.")]
		[System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.Category("FileMailer")]
		public bool Connected { 
			get {
				try {
					// Reads and writes go straight to the engine's connection state, with engine
					// errors rewrapped.
					return obj.GetConnected();
				}
				catch(global::Xmpp.EngineException ex) {
					throw new IPWorksFilemailerException(ex);
				}
			}
			set {
				try {
					obj.SetConnected(value);
				}
				catch(global::Xmpp.EngineException ex) {
					throw new IPWorksFilemailerException(ex);
				}
			}
		}
    
		/// <summary>
		/// Email address to send to which to send a delivery notification.
		///
		/// </summary>
		[System.ComponentModel.Description("Email address to send to which to send a delivery notification.")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("FileMailer")]
		[System.ComponentModel.Browsable(true)]
		public string DeliveryNotificationTo { 
			get {
				try {
					return obj.GetDeliveryNotificationTo();
				}
				catch(global::Xmpp.EngineException ex) {
					throw new IPWorksFilemailerException(ex);
				}
			}
			set {
				try {
					obj.SetDeliveryNotificationTo(value);
				}
				catch(global::Xmpp.EngineException ex) {
					throw new IPWorksFilemailerException(ex);
				}
			}
		}
    
		/// <summary>
		/// The email address of the sender (required).
		///
		/// </summary>
		[System.ComponentModel.Description("The email address of the sender (required).")]
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("FileMailer")]
		public string From { 
			get {
				try {
					return obj.GetFrom();
				}
				catch(global::Xmpp.EngineException ex) {
					throw new IPWorksFilemailerException(ex);
				}
			}
			set {
				try {
					obj.SetFrom(value);
				}
				catch(global::Xmpp.EngineException ex) {
					throw new IPWorksFilemailerException(ex);
				}
			}
		}
    
		/// <summary>
		/// The current status of the component.
		///
		/// </summary>
		[System.ComponentModel.Category("FileMailer")]
		[System.ComponentModel.Description("The current status of the component.")]
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.ReadOnly(true)]
		[System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.DefaultValue(true)]
		public bool Idle { 
			get {
				try {
					// Read-only view of the engine's IsIdle; there is no setter.
					return obj.IsIdle();
				}
				catch(global::Xmpp.EngineException ex) {
					throw new IPWorksFilemailerException(ex);
				}
			}
		}
    
		/// <summary>
		/// Importance of the mail message (optional).
		///
		/// </summary>
		[System.ComponentModel.Category("FileMailer")]
		[System.ComponentModel.Description("Importance of the mail message (optional).")]
		[System.ComponentModel.DefaultValue(FilemailerImportances.miUnspecified)]
		[System.ComponentModel.Browsable(true)]
		public FilemailerImportances Importance { 
			get {
				try {
					return (FilemailerImportances)(obj.GetImportance());
				}
				catch(global::Xmpp.EngineException ex) {
					throw new IPWorksFilemailerException(ex);
				}
			}
			set {
				try {
					obj.SetImportance((int)value);
				}
				catch(global::Xmpp.EngineException ex) {
					throw new IPWorksFilemailerException(ex);
				}
			}
		}
    
		/// <summary>
		/// The last reply from the server.
		///
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.ReadOnly(true)]
		[System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.Category("FileMailer")]
		[System.ComponentModel.Description("The last reply from the server.")]
		[System.ComponentModel.DefaultValue("")]
		public string LastReply { 
			get {
				try {
					// Read-only; the text comes from the engine as received, with no trimming in
					// this layer.
					return obj.GetLastReply();
				}
				catch(global::Xmpp.EngineException ex) {
					throw new IPWorksFilemailerException(ex);
				}
			}
		}
    
		/// <summary>
		/// The name of the local host or user-assigned IP interface through which connections are initiated or accepted.
		///
		/// </summary>
		[System.ComponentModel.Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
		[System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("FileMailer")]
		[System.ComponentModel.DefaultValue("")]
		public string LocalHost {
			get {
				try {
					return obj.GetLocalHost();
				}
				catch(global::Xmpp.EngineException ex) {
					throw new IPWorksFilemailerException(ex);
				}
			}
			set {
				try {
					obj.SetLocalHost(value);
				}
				catch(global::Xmpp.EngineException ex) {
					throw new IPWorksFilemailerException(ex);
				}
			}
		}
    
		/// <summary>
		/// The server port for SMTP (default 25).
		///
		/// </summary>
		[System.ComponentModel.DefaultValue(25)]
		[System.ComponentModel.Category("FileMailer")]
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.Description("The server port for SMTP (default 25).")]
		public int MailPort {
			get {
				try {
					// Any int reaches the engine with no range check here; the designer default
					// declared above is 25.
					return obj.GetMailPort();
				}
				catch(global::Xmpp.EngineException ex) {
					throw new IPWorksFilemailerException(ex);
				}
			}
			set {
				try {
					obj.SetMailPort(value);
				}
				catch(global::Xmpp.EngineException ex) {
					throw new IPWorksFilemailerException(ex);
				}
			}
		}
    
		/// <summary>
		/// The name or address of a mail server (mail relay).
		///
		/// </summary>
		[System.ComponentModel.Category("FileMailer")]
		[System.ComponentModel.Description("The name or address of a mail server (mail relay).")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Browsable(true)]
		public string MailServer {
			get {
				try {
					return obj.GetMailServer();
				}
				catch(global::Xmpp.EngineException ex) {
					throw new IPWorksFilemailerException(ex);
				}
			}
			set {
				try {
					obj.SetMailServer(value);
				}
				catch(global::Xmpp.EngineException ex) {
					throw new IPWorksFilemailerException(ex);
				}
			}
		}
    
		/// <summary>
		/// Date of the mail message (optional).
		///
		/// </summary>
		[System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.Category("FileMailer")]
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.DefaultValue("*")]
		[System.ComponentModel.Description("Date of the mail message (optional).")]
		public string MessageDate {
			get {
				try {
					// The designer default is "*", which differs from the empty defaults of the
					// other string properties.
					return obj.GetMessageDate();
				}
				catch(global::Xmpp.EngineException ex) {
					throw new IPWorksFilemailerException(ex);
				}
			}
			set {
				try {
					obj.SetMessageDate(value);
				}
				catch(global::Xmpp.EngineException ex) {
					throw new IPWorksFilemailerException(ex);
				}
			}
		}
    
		/// <summary>
		/// The Message Identifier for the message.
		///
		/// </summary>
		[System.ComponentModel.Category("FileMailer")]
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.Description("The Message Identifier for the message.")]
		[System.ComponentModel.DefaultValue("*")]
		[System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		public string MessageId {
			get {
				try {
					// As with MessageDate, the designer default is "*", and the value is passed to
					// and from the engine unchanged.
					return obj.GetMessageId();
				}
				catch(global::Xmpp.EngineException ex) {
					throw new IPWorksFilemailerException(ex);
				}
			}
			set {
				try {
					obj.SetMessageId(value);
				}
				catch(global::Xmpp.EngineException ex) {
					throw new IPWorksFilemailerException(ex);
				}
			}
		}
    
		/// <summary>
		/// The full text of the message to send (without headers).
		///
		/// </summary>
		[System.ComponentModel.Category("FileMailer")]
		[System.ComponentModel.Description("The full text of the message to send (without headers).")]
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.DefaultValue("")]
		public string MessageText {
			get {
				try {
					// Reads come from GetBodyText, while writes go to SetTextBody, the setter the
					// constructor seeds with an empty string.
					return obj.GetBodyText();
				}
				catch(global::Xmpp.EngineException ex) {
					throw new IPWorksFilemailerException(ex);
				}
			}
			set {
				try {
					obj.SetTextBody(value);
				}
				catch(global::Xmpp.EngineException ex) {
					throw new IPWorksFilemailerException(ex);
				}
			}
		}
    
		/// <summary>
		/// An RFC 822 compliant string consisting of extra headers.
		///
		/// </summary>
		[System.ComponentModel.Description("An RFC 822 compliant string consisting of extra headers.")]
		[System.ComponentModel.Category("FileMailer")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		public string OtherHeaders { 
			get {
				try {
					// Reads go to the engine's GetEncodedContent and writes to SetOtherHeaders.
					return obj.GetEncodedContent();
				}
				catch(global::Xmpp.EngineException ex) {
					throw new IPWorksFilemailerException(ex);
				}
			}
			set {
				try {
					obj.SetOtherHeaders(value);
				}
				catch(global::Xmpp.EngineException ex) {
					throw new IPWorksFilemailerException(ex);
				}
			}
		}
    
		/// <summary>
		/// A password for logon to the MailServer .
		///
		/// </summary>
		[System.ComponentModel.Description("A password for logon to the MailServer .")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.Category("FileMailer")]
		public string Password { 
			get {
				try {
					// Hidden from designer serialization, so the password is not written into
					// generated code.
					return obj.GetPassword();
				}
				catch(global::Xmpp.EngineException ex) {
					throw new IPWorksFilemailerException(ex);
				}
			}
			set {
				try {
					obj.SetPassword(value);
				}
				catch(global::Xmpp.EngineException ex) {
					throw new IPWorksFilemailerException(ex);
				}
			}
		}
    
		/// <summary>
		/// Priority of the mail message (optional).
		///
		/// </summary>
		[System.ComponentModel.Description("Priority of the mail message (optional).")]
		[System.ComponentModel.DefaultValue(FilemailerPriorities.epUnspecified)]
		[System.ComponentModel.Category("FileMailer")]
		[System.ComponentModel.Browsable(true)]
		public FilemailerPriorities Priority {
			get {
				try {
					// Cast between the enum and the engine's int, like AuthMechanism, with no
					// range check.
					return (FilemailerPriorities)(obj.GetPriority());
				}
				catch(global::Xmpp.EngineException ex) {
					throw new IPWorksFilemailerException(ex);
				}
			}
			set {
				try {
					obj.SetPriority((int)value);
				}
				catch(global::Xmpp.EngineException ex) {
					throw new IPWorksFilemailerException(ex);
				}
			}
		}
    
		/// <summary>
		/// Email address to send a read receipt to.
		///
		/// </summary>
		[System.ComponentModel.Description("Email address to send a read receipt to.")]
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("FileMailer")]
		[System.ComponentModel.DefaultValue("")]
		public string ReadReceiptTo {
			get {
				try {
					return obj.GetReadReceiptTo();
				}
				catch(global::Xmpp.EngineException ex) {
					throw new IPWorksFilemailerException(ex);
				}
			}
			set {
				try {
					obj.SetReadReceiptTo(value);
				}
				catch(global::Xmpp.EngineException ex) {
					throw new IPWorksFilemailerException(ex);
				}
			}
		}
    
		/// <summary>
		/// A mail address to which to reply (optional).
		///
		/// </summary>
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("FileMailer")]
		[System.ComponentModel.Description("A mail address to which to reply (optional).")]
		public string ReplyTo { 
			get {
				try {
					return obj.GetReplyTo();
				}
				catch(global::Xmpp.EngineException ex) {
					throw new IPWorksFilemailerException(ex);
				}
			}
			set {
				try {
					obj.SetReplyTo(value);
				}
				catch(global::Xmpp.EngineException ex) {
					throw new IPWorksFilemailerException(ex);
				}
			}
		}
    
		/// <summary>
		/// A comma separated list of addresses for destinations (required).
		///
		/// </summary>
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("FileMailer")]
		[System.ComponentModel.Description("A comma separated list of addresses for destinations (required).")]
		public string SendTo { 
			get {
				try {
					// Passed unparsed to the engine as a comma-separated list, like BCc and Cc.
					return obj.GetSendTo();
				}
				catch(global::Xmpp.EngineException ex) {
					throw new IPWorksFilemailerException(ex);
				}
			}
			set {
				try {
					obj.SetSendTo(value);
				}
				catch(global::Xmpp.EngineException ex) {
					throw new IPWorksFilemailerException(ex);
				}
			}
		}
    
		/// <summary>
		/// Sensitivity of the mail message (optional).
		///
		/// </summary>
		[System.ComponentModel.Description("Sensitivity of the mail message (optional).")]
		[System.ComponentModel.DefaultValue(FilemailerSensitivities.esUnspecified)]
		[System.ComponentModel.Category("FileMailer")]
		[System.ComponentModel.Browsable(true)]
		public FilemailerSensitivities Sensitivity {
			get {
				try {
					return (FilemailerSensitivities)(obj.GetSensitivity());
				}
				catch(global::Xmpp.EngineException ex) {
					throw new IPWorksFilemailerException(ex);
				}
			}
			set {
				try {
					obj.SetSensitivity((int)value);
				}
				catch(global::Xmpp.EngineException ex) {
					throw new IPWorksFilemailerException(ex);
				}
			}
		}
    
		/// <summary>
		/// The subject of the mail message (optional).
		///
		/// </summary>
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("FileMailer")]
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Description("The subject of the mail message (optional).")]
		public string Subject { 
			get {
				try {
					return obj.GetSubject();
				}
				catch(global::Xmpp.EngineException ex) {
					throw new IPWorksFilemailerException(ex);
				}
			}
			set {
				try {
					obj.SetSubject(value);
				}
				catch(global::Xmpp.EngineException ex) {
					throw new IPWorksFilemailerException(ex);
				}
			}
		}
    
		/// <summary>
		/// A timeout for the component.
		///
		/// </summary>
		[System.ComponentModel.Category("FileMailer")]
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.DefaultValue(60)]
		[System.ComponentModel.Description("A timeout for the component.")]
		public int Timeout { 
			get {
				try {
					// Read through q and written through W, the call the constructor makes with
					// 60.
					return obj.q();
				}
				catch(global::Xmpp.EngineException ex) {
					throw new IPWorksFilemailerException(ex);
				}
			}
			set {
				try {
					obj.W(value);
				}
				catch(global::Xmpp.EngineException ex) {
					throw new IPWorksFilemailerException(ex);
				}
			}
		}
    
		/// <summary>
		/// A user identifier to login as in the MailServer .
		///
		/// </summary>
		[System.ComponentModel.Category("FileMailer")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.Description("A user identifier to login as in the MailServer .")]
		public string User { 
			get {
				try {
					// Like Password, hidden from designer serialization and not browsable.
					return obj.GetUser();
				}
				catch(global::Xmpp.EngineException ex) {
					throw new IPWorksFilemailerException(ex);
				}
			}
			set {
				try {
					obj.SetUser(value);
				}
				catch(global::Xmpp.EngineException ex) {
					throw new IPWorksFilemailerException(ex);
				}
			}
		}
    
		/// <summary>
		/// Add a new attachment to the message.
		///
		/// </summary>
		public void AddAttachment(string fileName) {
			// Every public method opens with this same one-time license check on rtk_pass. After
			// the web or LicenseManager constructor paths, this is where LicenseHelper.L first
			// runs, possibly with rtk null.
			if (!rtk_pass) {
				global::Xmpp.LicenseHelper.L(41, typeof(Filemailer), rtk);
				rtk_pass = true;
			}
			try {
				// The file name is handed to the engine's AddTextPart; the file is not opened or
				// checked here.
				obj.AddTextPart(fileName);
			}
			catch(global::Xmpp.EngineException ex) {
				throw new IPWorksFilemailerException(ex);
			}
		}
    
		///	<summary>
		/// Sets the value of the input configuration setting.
		///	</summary>
		public string Config(string configurationString) {
			if (!rtk_pass) {
				global::Xmpp.LicenseHelper.L(41, typeof(Filemailer), rtk);
				rtk_pass = true;
			}
			// The exact key "NodeID" is answered locally from NodeIdProvider and never reaches the
			// engine. The comparison is case-sensitive, so "nodeid" goes to the engine.
			if (configurationString == "NodeID") {
				return global::Xmpp.NodeIdProvider.GetNodeId();
			}
			try {
				return obj.Config(configurationString);
			}
			catch(global::Xmpp.EngineException ex) {
				throw new IPWorksFilemailerException(ex);
			}
		}
    
		/// <summary>
		/// Connect to the MailServer .
		///
		/// </summary>
		public void Connect() {
			if (!rtk_pass) {
				global::Xmpp.LicenseHelper.L(41, typeof(Filemailer), rtk);
				rtk_pass = true;
			}
			try {
				// Engine connection failures surface as IPWorksFilemailerException wrapping the
				// engine exception.
				obj.Connect();
			}
			catch(global::Xmpp.EngineException ex) {
				throw new IPWorksFilemailerException(ex);
			}
		}
    
		/// <summary>
		/// Disconnect from the MailServer .
		///
		/// </summary>
		public void Disconnect() {
			if (!rtk_pass) {
				global::Xmpp.LicenseHelper.L(41, typeof(Filemailer), rtk);
				rtk_pass = true;
			}
			try {
				obj.Disconnect();
			}
			catch(global::Xmpp.EngineException ex) {
				throw new IPWorksFilemailerException(ex);
			}
		}
    
		/// <summary>
		/// Processes events from the internal message queue.
		///
		/// </summary>
		public void DoEvents() {
			if (!rtk_pass) {
				global::Xmpp.LicenseHelper.L(41, typeof(Filemailer), rtk);
				rtk_pass = true;
			}
			try {
				// Forwards to the engine's DoEvents after the license check.
				obj.DoEvents();
			}
			catch(global::Xmpp.EngineException ex) {
				throw new IPWorksFilemailerException(ex);
			}
		}
    
		/// <summary>
		/// Interrupt the current method.
		///
		/// </summary>
		public void Interrupt() {
			if (!rtk_pass) {
				global::Xmpp.LicenseHelper.L(41, typeof(Filemailer), rtk);
				rtk_pass = true;
			}
			try {
				// Interrupt maps to the engine's Cancel.
				obj.Cancel();
			}
			catch(global::Xmpp.EngineException ex) {
				throw new IPWorksFilemailerException(ex);
			}
		}
    
		/// <summary>
		/// Sends all email messages in the specified queue directory.
		///
		/// </summary>
		public void ProcessQueue(string queueDir) {
			if (!rtk_pass) {
				global::Xmpp.LicenseHelper.L(41, typeof(Filemailer), rtk);
				rtk_pass = true;
			}
			try {
				// The directory string is passed unchanged; any engine error while processing it
				// is rewrapped.
				obj.ProcessQueue(queueDir);
			}
			catch(global::Xmpp.EngineException ex) {
				throw new IPWorksFilemailerException(ex);
			}
		}
    
		/// <summary>
		/// Moves the contents of the message for later delivery.
		///
		/// </summary>
		public string Queue(string queueDir) {
			if (!rtk_pass) {
				global::Xmpp.LicenseHelper.L(41, typeof(Filemailer), rtk);
				rtk_pass = true;
			}
			try {
				// Returns whatever string the engine's Queue produces for the given directory.
				return obj.Queue(queueDir);
			}
			catch(global::Xmpp.EngineException ex) {
				throw new IPWorksFilemailerException(ex);
			}
		}
    
		/// <summary>
		/// Reset the headers of the message.
		///
		/// </summary>
		public void ResetHeaders() {
			if (!rtk_pass) {
				global::Xmpp.LicenseHelper.L(41, typeof(Filemailer), rtk);
				rtk_pass = true;
			}
			try {
				// Forwards to the engine; the property values set through this class are not
				// touched in this layer.
				obj.ResetHeaders();
			}
			catch(global::Xmpp.EngineException ex) {
				throw new IPWorksFilemailerException(ex);
			}
		}
    
		/// <summary>
		/// Send the email.
		///
		/// </summary>
		public void Send() {
			if (!rtk_pass) {
				global::Xmpp.LicenseHelper.L(41, typeof(Filemailer), rtk);
				rtk_pass = true;
			}
			try {
				// Engine failures during sending surface as IPWorksFilemailerException wrapping
				// the engine exception.
				obj.Send();
			}
			catch(global::Xmpp.EngineException ex) {
				throw new IPWorksFilemailerException(ex);
			}
		}
    
		/// <summary>
		/// Specify a stream to send as the message.
		///
		/// </summary>
		public void SetMessageStream(System.IO.Stream messageStream) {
			// Only EngineException is rewrapped; an exception thrown by the cast to MessageStream
			// is not an EngineException and leaves this method unwrapped.
			if (!rtk_pass) {
				global::Xmpp.LicenseHelper.L(41, typeof(Filemailer), rtk);
				rtk_pass = true;
			}
			try {
				// Any Stream converts to the engine's MessageStream, which reads through it.
				obj.SetMessageStream((global::Xmpp.MessageStream)messageStream);
			}
			catch(global::Xmpp.EngineException ex) {
				throw new IPWorksFilemailerException(ex);
			}
		}
	}
}
