/*
 * Presents a POP mail engine as an ASP.NET control. Most properties forward to the engine object
 * and rethrow EngineException as IPWorksPopException; the two collection properties use
 * IPWorksException instead. Action methods first pass a one-time license gate keyed by 24. The
 * constructor writes engine defaults and then chooses among the same four licensing paths as Ping,
 * backed by PopExtraValues. Eight Fire methods build argument objects with the engine charset and
 * raise their event. On a handler exception they raise OnError, except from FireError, and then
 * pass a wrapped EngineException to obj.d.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Web;
using System.Web.UI;

#pragma warning disable 1591

namespace nsoftware.IPWorks {
	/// <summary>
	/// LicenseProviderAttribute makes LicenseManager.Validate for Pop consult PopExtraValues.
	/// DefaultEvent names OnTransfer as the event designers open by default.
	/// </summary>
	[DefaultEvent("OnTransfer")]
	[System.ComponentModel.LicenseProviderAttribute(typeof(PopExtraValues))]
	public class Pop : Control, global::Xmpp.IMailListEvents {
		/// <summary>
		/// Backs most members and is built with this control and syncObj. The Fire methods read its
		/// charset and hand failures to its d.
		/// </summary>
		private global::Xmpp.ProtocolEngine obj;
		private object syncObj;
		private string rtk;
		/// <summary>
		/// Holds the license returned by LicenseManager.Validate in the constructor's last branch.
		/// MyDispose disposes and clears it.
		/// </summary>
		private License lob;

		/// <summary>
		/// Static so LockContext and UnlockContext receive the same object around the context swap.
		/// </summary>
		private static readonly object licenseManagerLock = new object();
		/// <summary>
		/// When non-null, GetHttpContext returns this ahead of HttpContext.Current.
		/// </summary>
		private static object httpCtx = null;

		/// <summary>
		/// Keeps the HttpContext.Current access in its own method, so the try block in
		/// GetHttpContext can catch a failure while reaching it.
		/// </summary>
		private static object GetHttpContextBase() {
			return HttpContext.Current;
		}

		/// <summary>
		/// Returns null outside a request or on any exception, which rules out the web-request
		/// licensing branch.
		/// </summary>
		private static object GetHttpContext() {
			try {
				return httpCtx == null ? GetHttpContextBase() : httpCtx;
			} catch {
				return null;
			}
		}

		/// <summary>
		/// {0} receives this control's ToString(), {1} its ID, and {2} a fixed line of HTML text;
		/// only Render uses the template.
		/// </summary>
		private static string aspxRenderTemplate = "<div style='display:inline-block;padding:4px;font:messagebox;color:buttontext;background-color:buttonface;border:solid 1px;border-color:buttonhighlight buttonshadow buttonshadow buttonhighlight;white-space:nowrap;'><b>{0}</b> - {1}<br/>{2}</div>";

		#region Contructors and Destructors
		/// <summary>
		/// Each overload passes null for the missing container or key into the full constructor.
		/// </summary>
		public Pop() : this(null, null) { }
		public Pop(string rtk) : this(null, rtk) { }
		public Pop(IContainer container) : this(container, null) { }

		/// <summary>
		/// Turns true once licensing is settled. Each public method calls LicenseHelper.L with 24
		/// only while it is still false.
		/// </summary>
		private bool rtk_pass = false;
		/// <summary>
		/// The steps run in order: container registration, engine defaults, then licensing. An
		/// EngineException during setup is caught, so licensing still runs.
		/// </summary>
		public Pop(IContainer container, string rtk) {
			if(container != null) container.Add(this);

			try {
				// Created first, because the engine is constructed with this object.
				syncObj = new object();
				obj = new global::Xmpp.ProtocolEngine(this, syncObj);
				// This call and the eight after it are the ones the property setters below use.
				// Together they give AuthMechanism 0, IncludeHeaders false, LocalFile "",
				// MailServer "", MaxLines 0, MessageNumber 1, Password "", Timeout 60 and User "".
				obj.oG(0);
				obj.OO(false);
				obj.x("");
				obj.S("");
				obj.OX(0);
				obj.b(1);
				obj.Q("");
				obj.W(60);
				obj.T("");
				
			} catch (global::Xmpp.EngineException) {
			}

			// When IEngineAccess.R() returns true, licensing is marked passed and the constructor
			// returns, leaving rtk and lob unset.
			if (global::Xmpp.IEngineAccess.R()) {
				rtk_pass = true;
				return;
			} else if (rtk != null) {
				// The explicit key is stored, checked through LicenseHelper.L with 24 and
				// typeof(Pop), and marks licensing passed without going through LicenseManager.
				this.rtk = rtk;
				global::Xmpp.LicenseHelper.L(24, typeof(Pop), rtk);
				rtk_pass = true;
			} else if (GetHttpContext() != null &&
					LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
				// ASP.NET -> RuntimeLicenseContext
				lock (typeof(LicenseManager)) {
					// Saved so the finally block can restore it. The lock on
					// typeof(LicenseManager) is the same one Ping takes, so swaps of the
					// process-wide context from either control never overlap.
					LicenseContext oldctx = LicenseManager.CurrentContext;
					try {
						LicenseManager.CurrentContext = new global::Xmpp.RuntimeLicenseContext();
						// The unlock must use this same object and must happen before the old
						// context is restored, because assigning CurrentContext while it is locked
						// throws.
						LicenseManager.LockContext(licenseManagerLock);
						// A failure here is caught, leaving lob null and rtk_pass false. The first
						// method call then runs LicenseHelper.L with whatever rtk holds by then.
						LicenseManager.Validate(typeof(Pop), this);
					} catch (Exception) { } finally {
						LicenseManager.UnlockContext(licenseManagerLock);
						LicenseManager.CurrentContext = oldctx;
					}
				}
			} else {
				// This path covers design time and runtime outside a web request. Validate throws
				// when no license is granted, and the result is kept in lob for disposal.
				this.lob = LicenseManager.Validate(typeof(Pop), this);
			}
		}

		/// <summary>
		/// lob is disposed and nulled, so a second call skips it. The engine is disposed
		/// afterwards.
		/// </summary>
		private void MyDispose() {
			if (this.lob != null) { this.lob.Dispose(); this.lob = null; }
			
			if (obj != null) obj.Dispose();
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		[DefaultValue("")]
		[Category("POP")]
		[Description("Runtime license key (derived automatically from the development license).")]
		public string RuntimeLicense {
			// A non-empty rtk is returned as it is. Otherwise LicenseHelper.b with 24 is asked,
			// its answer is cached, and null is reported as "". An empty rtk never counts as
			// cached, so each such read repeats the lookup.
			get {
				if (this.rtk != null && this.rtk.Length > 0)
					return this.rtk;
				try {
					int ret_code = 0;
					this.rtk = global::Xmpp.LicenseHelper.b(24, typeof(Pop), ref ret_code);
				} catch (System.Exception) { }
				return this.rtk != null ? this.rtk : "";
			}
			// Null and "" are ignored. "-" is stored briefly and then reset to null, which clears
			// the key so the next read looks it up again.
			set {
				if (value != null && value.Length > 0)
					this.rtk = value;
				if (value == "-") this.rtk = null;
			}
		}

		public override void Dispose() {
			// The finally block makes base.Dispose run even if MyDispose throws.
			try { MyDispose(); } finally { base.Dispose(); }
		}

		protected override void Render(HtmlTextWriter output) {
			// The box is written only when no request is active, so live pages render nothing for
			// this control.
			if (System.Web.HttpContext.Current == null) {
				output.Write(string.Format(aspxRenderTemplate, this, this.ID, "IP*Works! V9 from Example Vendor - <a href='http://www.vendor.example/'>www.vendor.example</a>."));
			}
		}
		#endregion
		#region Properties

		[Description("Information about the component. Click to visit the product web page.")]
		[ParenthesizePropertyName(true)]
		[Editor(typeof(AboutPopTypeEditor), typeof(UITypeEditor))]
		[DefaultValue("IP*Works! V9 - www.vendor.example")]
		public string About {
			// Constant text. The setter ignores assignments.
			get {return "IP*Works! V9 [Build 6083]";}
			set {}
		}

		#endregion
		#region Events

		/// <summary>
		/// Field-like events: the null test at the top of each Fire method tells whether anyone
		/// subscribed. If nobody did, no argument object is built.
		/// </summary>
		[Description("Fired to indicate changes in connection state.")]
		public event OnConnectionStatusHandler OnConnectionStatus;
		public delegate void OnConnectionStatusHandler(Object sender, PopConnectionStatusEventArgs e);
		[Description("Fired when the message completes transferring.")]
		public event OnEndTransferHandler OnEndTransfer;
		public delegate void OnEndTransferHandler(Object sender, PopEndTransferEventArgs e);
		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError;
		public delegate void OnErrorHandler(Object sender, PopErrorEventArgs e);
		[Description("Fired for every message header being retrieved.")]
		public event OnHeaderHandler OnHeader;
		public delegate void OnHeaderHandler(Object sender, PopHeaderEventArgs e);
		[Description("Fired for every message listed by ListMessageSizes and/or ListMessageUIDs .")]
		public event OnMessageListHandler OnMessageList;
		public delegate void OnMessageListHandler(Object sender, PopMessageListEventArgs e);
		[Description("Traces the commands sent to the mail server, and the respective replies.")]
		public event OnPITrailHandler OnPITrail;
		public delegate void OnPITrailHandler(Object sender, PopPITrailEventArgs e);
		[Description("Fired when the message starts transferring.")]
		public event OnStartTransferHandler OnStartTransfer;
		public delegate void OnStartTransferHandler(Object sender, PopStartTransferEventArgs e);
		[Description("Fired while the message gets transferred from MailServer .")]
		public event OnTransferHandler OnTransfer;
		public delegate void OnTransferHandler(Object sender, PopTransferEventArgs e);
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public Object SyncRoot{
			// Exposes the engine's sync root directly. Unlike the data properties, engine errors
			// here are not rewrapped.
			get { return obj.GetSyncRoot(); }
			set { obj.SetSyncRoot(value); }
		}

		#endregion

		#region Event Trigger Methods
		/// <summary>
		/// Builds the args, stamps the engine charset and calls the subscribers. If a subscriber
		/// throws, the exception is wrapped with code -1 and "External application error: " plus
		/// its message. OnError subscribers receive the wrapper's e() and f() as code and
		/// description, and then obj.d receives the wrapper.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnectionStatus(string connectionEvent, int statusCode, string description) {
			if (this.OnConnectionStatus != null) {
				PopConnectionStatusEventArgs e = new PopConnectionStatusEventArgs();
				e.Charset = obj.GetCharset();
				e._ConnectionEvent = connectionEvent;
				e._StatusCode = statusCode;
				e._Description = description;

				try {
					this.OnConnectionStatus(this, e);
				} catch (System.Exception ex) {
					global::Xmpp.EngineException exa = new global::Xmpp.EngineException(ex, -1, "External application error: " + ex.Message);
					if (this.OnError != null) {
						PopErrorEventArgs f = new PopErrorEventArgs();
						f._ErrorCode = exa.e();
						f._Description = exa.f();
						this.OnError(this, f);
					}
					obj.d(exa);
				}
			}
		}
		/// <summary>
		/// Follows the FireConnectionStatus pattern, with only the direction in the args. Handler
		/// failures take the same route: OnError first, then obj.d.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndTransfer(int direction) {
			if (this.OnEndTransfer != null) {
				PopEndTransferEventArgs e = new PopEndTransferEventArgs();
				e.Charset = obj.GetCharset();
				e._Direction = direction;

				try {
					this.OnEndTransfer(this, e);
				} catch (System.Exception ex) {
					global::Xmpp.EngineException exa = new global::Xmpp.EngineException(ex, -1, "External application error: " + ex.Message);
					if (this.OnError != null) {
						PopErrorEventArgs f = new PopErrorEventArgs();
						f._ErrorCode = exa.e();
						f._Description = exa.f();
						this.OnError(this, f);
					}
					obj.d(exa);
				}
			}
		}
		/// <summary>
		/// An exception from an OnError handler goes straight to obj.d. Raising OnError for it
		/// would call the handler that just failed.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (this.OnError != null) {
				PopErrorEventArgs e = new PopErrorEventArgs();
				e.Charset = obj.GetCharset();
				e._ErrorCode = errorCode;
				e._Description = description;

				try {
					this.OnError(this, e);
				} catch (System.Exception ex) {
					global::Xmpp.EngineException exa = new global::Xmpp.EngineException(ex, -1, "External application error: " + ex.Message);

					obj.d(exa);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireHeader(string field, string value) {
			if (this.OnHeader != null) {
				PopHeaderEventArgs e = new PopHeaderEventArgs();
				e.Charset = obj.GetCharset();
				e._Field = field;
				e._Value = value;

				try {
					this.OnHeader(this, e);
				} catch (System.Exception ex) {
					global::Xmpp.EngineException exa = new global::Xmpp.EngineException(ex, -1, "External application error: " + ex.Message);
					if (this.OnError != null) {
						PopErrorEventArgs f = new PopErrorEventArgs();
						f._ErrorCode = exa.e();
						f._Description = exa.f();
						this.OnError(this, f);
					}
					obj.d(exa);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireMessageList(int messageNumber, string messageUID, int messageSize) {
			if (this.OnMessageList != null) {
				PopMessageListEventArgs e = new PopMessageListEventArgs();
				e.Charset = obj.GetCharset();
				e._MessageNumber = messageNumber;
				e._MessageUID = messageUID;
				e._MessageSize = messageSize;

				try {
					this.OnMessageList(this, e);
				} catch (System.Exception ex) {
					global::Xmpp.EngineException exa = new global::Xmpp.EngineException(ex, -1, "External application error: " + ex.Message);
					if (this.OnError != null) {
						PopErrorEventArgs f = new PopErrorEventArgs();
						f._ErrorCode = exa.e();
						f._Description = exa.f();
						this.OnError(this, f);
					}
					obj.d(exa);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FirePITrail(int direction, string message) {
			if (this.OnPITrail != null) {
				PopPITrailEventArgs e = new PopPITrailEventArgs();
				e.Charset = obj.GetCharset();
				e._Direction = direction;
				e._Message = message;

				try {
					this.OnPITrail(this, e);
				} catch (System.Exception ex) {
					global::Xmpp.EngineException exa = new global::Xmpp.EngineException(ex, -1, "External application error: " + ex.Message);
					if (this.OnError != null) {
						PopErrorEventArgs f = new PopErrorEventArgs();
						f._ErrorCode = exa.e();
						f._Description = exa.f();
						this.OnError(this, f);
					}
					obj.d(exa);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartTransfer(int direction) {
			if (this.OnStartTransfer != null) {
				PopStartTransferEventArgs e = new PopStartTransferEventArgs();
				e.Charset = obj.GetCharset();
				e._Direction = direction;

				try {
					this.OnStartTransfer(this, e);
				} catch (System.Exception ex) {
					global::Xmpp.EngineException exa = new global::Xmpp.EngineException(ex, -1, "External application error: " + ex.Message);
					if (this.OnError != null) {
						PopErrorEventArgs f = new PopErrorEventArgs();
						f._ErrorCode = exa.e();
						f._Description = exa.f();
						this.OnError(this, f);
					}
					obj.d(exa);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text, bool EOL) {
			if (this.OnTransfer != null) {
				PopTransferEventArgs e = new PopTransferEventArgs();
				e.Charset = obj.GetCharset();
				e._Direction = direction;
				e._BytesTransferred = bytesTransferred;
				e._PercentDone = percentDone;
				e._TextB = text;
				e._EOL = EOL;

				try {
					this.OnTransfer(this, e);
				} catch (System.Exception ex) {
					global::Xmpp.EngineException exa = new global::Xmpp.EngineException(ex, -1, "External application error: " + ex.Message);
					if (this.OnError != null) {
						PopErrorEventArgs f = new PopErrorEventArgs();
						f._ErrorCode = exa.e();
						f._Description = exa.f();
						this.OnError(this, f);
					}
					obj.d(exa);
				}
			}
		}

		#endregion

		#region Config Properties
		[Description("A set of properties related to firewall access.")]
		[Category("POP")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		public Firewall Firewall {
			// Each get wraps the engine's settings in a new Firewall object, or returns null when
			// the engine returns null. The setter unwraps the value and passes null straight
			// through.
			get {
				try {
					global::Xmpp.FirewallSettings ret = obj.GetFirewall();
					return (ret == null) ? null : new Firewall(ret);
				} catch (global::Xmpp.EngineException e) {
					throw new IPWorksPopException(e);
				}
			}
			set {
				try {
					obj.SetFirewall(value == null ? null : value.Unwrap());
				} catch (global::Xmpp.EngineException e) {
					throw new IPWorksPopException(e);
				}
			}
		}

		/// <summary>
		/// Follows the designer's ShouldSerialize convention: the Firewall content is serialized
		/// only while the getter returns non-null.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeFirewall() {
			return Firewall != null;
		}

		[Description("Collection of the message headers as retrieved from the server.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		[Category("POP")]
		public HeaderList MessageHeaders {
			// Builds a new HeaderList over obj.Pl() on every read. Engine errors surface here as
			// the general IPWorksException, not IPWorksPopException.
			get {
				try {
					return new HeaderList(obj.Pl(), true);
				} catch (global::Xmpp.EngineException e) {
					throw new IPWorksException(e);
				}
			}
		}
		[Category("POP")]
		[Description("A collection of recipients for the current message.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(false)]
		public MessageRecipientList MessageRecipients {
			// Builds a new MessageRecipientList over obj.PT() on every read, with engine errors
			// surfacing as IPWorksException.
			get {
				try {
					return new MessageRecipientList(obj.PT(), true);
				} catch (global::Xmpp.EngineException e) {
					throw new IPWorksException(e);
				}
			}
		}
		[Description("The authentication mechanism to be used when connecting to the mail server.")]
		[DefaultValue(PopAuthMechanisms.amUserPassword)]
		[Browsable(true)]
		[Category("POP")]
		public PopAuthMechanisms AuthMechanism {
			// The engine's int is cast to PopAuthMechanisms without a range check, so a value with
			// no named member comes back unchanged as an unnamed enum value.
			get {
				try {
					return (PopAuthMechanisms)obj.R();
				} catch (global::Xmpp.EngineException e) {
					throw new IPWorksPopException(e);
				}
			}
			set {
				try {
					obj.oG((int)value);
				} catch (global::Xmpp.EngineException e) {
					throw new IPWorksPopException(e);
				}
			}
		}
		[Browsable(false)]
		[Description("Used to send additional commands directly to the server.")]
		[DefaultValue("")]
		[Category("POP")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string Command {
			// Reads return "" in every case, so Command is effectively write-only. Each assignment
			// goes to obj.Ow.
			get {
				try {
					return "";
				} catch (global::Xmpp.EngineException e) {
					throw new IPWorksPopException(e);
				}
			}
			set {
				try {
					obj.Ow(value);
				} catch (global::Xmpp.EngineException e) {
					throw new IPWorksPopException(e);
				}
			}
		}
		[Description("Shows whether the component is connected.")]
		[DefaultValue(false)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("POP")]
		public bool Connected {
			// Both reading and writing go to the engine. The setter forwards true or false
			// unchanged, and this wrapper adds no connect logic of its own.
			get {
				try {
					return obj.NA();
				} catch (global::Xmpp.EngineException e) {
					throw new IPWorksPopException(e);
				}
			}
			set {
				try {
					obj.es(value);
				} catch (global::Xmpp.EngineException e) {
					throw new IPWorksPopException(e);
				}
			}
		}
		[Browsable(true)]
		[ReadOnly(true)]
		[Category("POP")]
		[Description("The current status of the component.")]
		[DefaultValue(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Idle {
			get {
				try {
					return obj.Pd();
				} catch (global::Xmpp.EngineException e) {
					throw new IPWorksPopException(e);
				}
			}
		}
		[Browsable(true)]
		[Description("Instructs the component to include the headers in the MessageText and LocalFile.")]
		[Category("POP")]
		[DefaultValue(false)]
		public bool IncludeHeaders {
			get {
				try {
					return obj.Pv();
				} catch (global::Xmpp.EngineException e) {
					throw new IPWorksPopException(e);
				}
			}
			set {
				try {
					obj.OO(value);
				} catch (global::Xmpp.EngineException e) {
					throw new IPWorksPopException(e);
				}
			}
		}
		[Description("The last reply from the server.")]
		[DefaultValue("")]
		[Category("POP")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(true)]
		public string LastReply {
			get {
				try {
					return obj.GetLastReply();
				} catch (global::Xmpp.EngineException e) {
					throw new IPWorksPopException(e);
				}
			}
		}
		[Browsable(true)]
		[DefaultValue("")]
		[Category("POP")]
		[Description("The path to a local file for downloading the message body.  If the file exists, it is overwritten (optional).")]
		public string LocalFile {
			get {
				try {
					return obj.C();
				} catch (global::Xmpp.EngineException e) {
					throw new IPWorksPopException(e);
				}
			}
			set {
				try {
					obj.x(value);
				} catch (global::Xmpp.EngineException e) {
					throw new IPWorksPopException(e);
				}
			}
		}
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
		[Category("POP")]
		public string LocalHost {
			get {
				try {
					return obj.d();
				} catch (global::Xmpp.EngineException e) {
					throw new IPWorksPopException(e);
				}
			}
			set {
				try {
					obj.Z(value);
				} catch (global::Xmpp.EngineException e) {
					throw new IPWorksPopException(e);
				}
			}
		}
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(110)]
		[Description("The server port for POP (default 110).")]
		[Browsable(false)]
		[Category("POP")]
		public int MailPort {
			get {
				try {
					return obj.PA();
				} catch (global::Xmpp.EngineException e) {
					throw new IPWorksPopException(e);
				}
			}
			set {
				try {
					obj.J(value);
				} catch (global::Xmpp.EngineException e) {
					throw new IPWorksPopException(e);
				}
			}
		}
		[Category("POP")]
		[DefaultValue("")]
		[Browsable(true)]
		[Description("The name or address of a mail server (internet post office server).")]
		public string MailServer {
			get {
				try {
					return obj.PH();
				} catch (global::Xmpp.EngineException e) {
					throw new IPWorksPopException(e);
				}
			}
			set {
				try {
					obj.S(value);
				} catch (global::Xmpp.EngineException e) {
					throw new IPWorksPopException(e);
				}
			}
		}
		[Browsable(true)]
		[Category("POP")]
		[DefaultValue(0)]
		[Description("The maximum number of message lines besides headers to retrieve.")]
		public int MaxLines {
			get {
				try {
					return obj.PU();
				} catch (global::Xmpp.EngineException e) {
					throw new IPWorksPopException(e);
				}
			}
			set {
				try {
					obj.OX(value);
				} catch (global::Xmpp.EngineException e) {
					throw new IPWorksPopException(e);
				}
			}
		}
		[Category("POP")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Provides the raw message content.")]
		[ReadOnly(true)]
		[Browsable(false)]
		public byte[] MessageB {
			// Returns the engine's byte array from obj.PE(). Message below decodes the same bytes.
			get {
				try {
					return obj.PE();
				} catch (global::Xmpp.EngineException e) {
					throw new IPWorksPopException(e);
				}
			}
		}
		[Description("Provides the raw message content.")]
		[Category("POP")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[DefaultValue("")]
		public string Message {
			// Decodes obj.PE() with the engine's charset on each read; nothing is cached in this
			// wrapper.
			get {
				try {
					return global::Xmpp.TextDecoder.Decode(obj.PE(), obj.GetCharset());
				} catch (global::Xmpp.EngineException e) {
					throw new IPWorksPopException(e);
				}
			}
		}
		[Category("POP")]
		[Browsable(true)]
		[Description("The value of the CC header of the last retrieved message.")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		public string MessageCc {
			get {
				try {
					return obj.YP();
				} catch (global::Xmpp.EngineException e) {
					throw new IPWorksPopException(e);
				}
			}
		}
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Browsable(true)]
		[Description("The number of messages in the mailbox.")]
		[Category("POP")]
		[DefaultValue(0)]
		public int MessageCount {
			get {
				try {
					return obj.PO();
				} catch (global::Xmpp.EngineException e) {
					throw new IPWorksPopException(e);
				}
			}
		}
		[DefaultValue("")]
		[Description("The value of the date header of the last retrieved message.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("POP")]
		[ReadOnly(true)]
		[Browsable(true)]
		public string MessageDate {
			get {
				try {
					return obj.Ys();
				} catch (global::Xmpp.EngineException e) {
					throw new IPWorksPopException(e);
				}
			}
		}
		[Description("The value of the from header of the last retrieved message.")]
		[ReadOnly(true)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("POP")]
		[DefaultValue("")]
		public string MessageFrom {
			get {
				try {
					return obj.PZ();
				} catch (global::Xmpp.EngineException e) {
					throw new IPWorksPopException(e);
				}
			}
		}
		[DefaultValue("")]
		[Description("A string representation of the full headers of the message as retrieved from the server.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Browsable(true)]
		[Category("POP")]
		public string MessageHeadersString {
			get {
				try {
					return obj.Pq();
				} catch (global::Xmpp.EngineException e) {
					throw new IPWorksPopException(e);
				}
			}
		}
		[Browsable(true)]
		[Category("POP")]
		[Description("Current (selected) message.")]
		[DefaultValue(1)]
		public int MessageNumber {
			// The constructor's b(1) gives this its DefaultValue of 1.
			get {
				try {
					return obj.Pn();
				} catch (global::Xmpp.EngineException e) {
					throw new IPWorksPopException(e);
				}
			}
			set {
				try {
					obj.b(value);
				} catch (global::Xmpp.EngineException e) {
					throw new IPWorksPopException(e);
				}
			}
		}
		[DefaultValue("")]
		[Browsable(true)]
		[Category("POP")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Description("The value of the Reply-To header of the last retrieved message.")]
		public string MessageReplyTo {
			get {
				try {
					return obj.YY();
				} catch (global::Xmpp.EngineException e) {
					throw new IPWorksPopException(e);
				}
			}
		}
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(0)]
		[Category("POP")]
		[ReadOnly(true)]
		[Browsable(true)]
		[Description("The size in bytes of the current message.")]
		public int MessageSize {
			get {
				try {
					return obj.PI();
				} catch (global::Xmpp.EngineException e) {
					throw new IPWorksPopException(e);
				}
			}
		}
		[DefaultValue("")]
		[Description("The value of the Subject header of the last retrieved message.")]
		[ReadOnly(true)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("POP")]
		public string MessageSubject {
			get {
				try {
					return obj.PG();
				} catch (global::Xmpp.EngineException e) {
					throw new IPWorksPopException(e);
				}
			}
		}
		[Browsable(true)]
		[DefaultValue("")]
		[ReadOnly(true)]
		[Category("POP")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("The full text of the message as retrieved from the server.")]
		public string MessageText {
			get {
				try {
					return obj.PK();
				} catch (global::Xmpp.EngineException e) {
					throw new IPWorksPopException(e);
				}
			}
		}
		[Category("POP")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("The value of the To header of the last retrieved message.")]
		[ReadOnly(true)]
		[DefaultValue("")]
		public string MessageTo {
			get {
				try {
					return obj.Yd();
				} catch (global::Xmpp.EngineException e) {
					throw new IPWorksPopException(e);
				}
			}
		}
		[DefaultValue("")]
		[Category("POP")]
		[Browsable(true)]
		[ReadOnly(true)]
		[Description("The unique identifier of the message as specified by the server.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string MessageUID {
			get {
				try {
					return obj.Pw();
				} catch (global::Xmpp.EngineException e) {
					throw new IPWorksPopException(e);
				}
			}
		}
		[Description("The password for the mailbox user.")]
		[Category("POP")]
		[Browsable(true)]
		[DefaultValue("")]
		public string Password {
			get {
				try {
					return obj.PB();
				} catch (global::Xmpp.EngineException e) {
					throw new IPWorksPopException(e);
				}
			}
			set {
				try {
					obj.Q(value);
				} catch (global::Xmpp.EngineException e) {
					throw new IPWorksPopException(e);
				}
			}
		}
		[Browsable(true)]
		[Category("POP")]
		[DefaultValue(60)]
		[Description("A timeout for the component.")]
		public int Timeout {
			get {
				try {
					return obj.q();
				} catch (global::Xmpp.EngineException e) {
					throw new IPWorksPopException(e);
				}
			}
			set {
				try {
					obj.W(value);
				} catch (global::Xmpp.EngineException e) {
					throw new IPWorksPopException(e);
				}
			}
		}
		[DefaultValue(0L)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(true)]
		[ReadOnly(true)]
		[Description("Cumulative size in bytes of messages in the mailbox (including headers).")]
		[Category("POP")]
		public long TotalSize {
			// A long, so mailbox totals past int.MaxValue still fit.
			get {
				try {
					return obj.Pj();
				} catch (global::Xmpp.EngineException e) {
					throw new IPWorksPopException(e);
				}
			}
		}
		[Browsable(true)]
		[Category("POP")]
		[DefaultValue("")]
		[Description("The user identifier for the mailbox.")]
		public string User {
			get {
				try {
					return obj.PM();
				} catch (global::Xmpp.EngineException e) {
					throw new IPWorksPopException(e);
				}
			}
			set {
				try {
					obj.T(value);
				} catch (global::Xmpp.EngineException e) {
					throw new IPWorksPopException(e);
				}
			}
		}
		#endregion

		#region Methods

		/// <summary>
		/// Runs the license gate first. "NodeID", as an exact and case-sensitive match, is answered
		/// by NodeIdProvider; every other string goes to the engine's Config.
		/// </summary>
		public string Config(string configurationString) {
			if (!rtk_pass) {
				global::Xmpp.LicenseHelper.L(24, typeof(Pop), rtk);
				rtk_pass = true;
			}
			if (configurationString == "NodeID")
				return global::Xmpp.NodeIdProvider.GetNodeId();
			try {
				return obj.Config(configurationString);
			} catch (global::Xmpp.EngineException e) {
				throw new IPWorksPopException(e);
			}
		}
		/// <summary>
		/// Every method from here down opens with the same license gate and rethrows
		/// EngineException as IPWorksPopException.
		/// </summary>
		public void Connect() {
			if (!rtk_pass) {
				global::Xmpp.LicenseHelper.L(24, typeof(Pop), rtk);
				rtk_pass = true;
			}
			try {
				obj.x();
			} catch (global::Xmpp.EngineException e) {
				throw new IPWorksPopException(e);
			}
		}
		public void Delete() {
			if (!rtk_pass) {
				global::Xmpp.LicenseHelper.L(24, typeof(Pop), rtk);
				rtk_pass = true;
			}
			try {
				obj.f();
			} catch (global::Xmpp.EngineException e) {
				throw new IPWorksPopException(e);
			}
		}
		public void Disconnect() {
			if (!rtk_pass) {
				global::Xmpp.LicenseHelper.L(24, typeof(Pop), rtk);
				rtk_pass = true;
			}
			try {
				obj.T();
			} catch (global::Xmpp.EngineException e) {
				throw new IPWorksPopException(e);
			}
		}
		public void DoEvents() {
			if (!rtk_pass) {
				global::Xmpp.LicenseHelper.L(24, typeof(Pop), rtk);
				rtk_pass = true;
			}
			try {
				obj.DoEvents();
			} catch (global::Xmpp.EngineException e) {
				throw new IPWorksPopException(e);
			}
		}
		public void Interrupt() {
			if (!rtk_pass) {
				global::Xmpp.LicenseHelper.L(24, typeof(Pop), rtk);
				rtk_pass = true;
			}
			try {
				obj.Interrupt();
			} catch (global::Xmpp.EngineException e) {
				throw new IPWorksPopException(e);
			}
		}
		public void ListMessageSizes() {
			if (!rtk_pass) {
				global::Xmpp.LicenseHelper.L(24, typeof(Pop), rtk);
				rtk_pass = true;
			}
			try {
				obj.O();
			} catch (global::Xmpp.EngineException e) {
				throw new IPWorksPopException(e);
			}
		}
		public void ListMessageUIDs() {
			if (!rtk_pass) {
				global::Xmpp.LicenseHelper.L(24, typeof(Pop), rtk);
				rtk_pass = true;
			}
			try {
				obj.I();
			} catch (global::Xmpp.EngineException e) {
				throw new IPWorksPopException(e);
			}
		}
		/// <summary>
		/// The engine's result for dateTime is returned unchanged.
		/// </summary>
		public string LocalizeDate(string dateTime) {
			if (!rtk_pass) {
				global::Xmpp.LicenseHelper.L(24, typeof(Pop), rtk);
				rtk_pass = true;
			}
			try {
				return obj.O(dateTime);
			} catch (global::Xmpp.EngineException e) {
				throw new IPWorksPopException(e);
			}
		}
		public void Reset() {
			if (!rtk_pass) {
				global::Xmpp.LicenseHelper.L(24, typeof(Pop), rtk);
				rtk_pass = true;
			}
			try {
				obj.A();
			} catch (global::Xmpp.EngineException e) {
				throw new IPWorksPopException(e);
			}
		}
		public void Retrieve() {
			if (!rtk_pass) {
				global::Xmpp.LicenseHelper.L(24, typeof(Pop), rtk);
				rtk_pass = true;
			}
			try {
				obj.M();
			} catch (global::Xmpp.EngineException e) {
				throw new IPWorksPopException(e);
			}
		}
		public void RetrieveHeaders() {
			if (!rtk_pass) {
				global::Xmpp.LicenseHelper.L(24, typeof(Pop), rtk);
				rtk_pass = true;
			}
			try {
				obj.w();
			} catch (global::Xmpp.EngineException e) {
				throw new IPWorksPopException(e);
			}
		}
		/// <summary>
		/// Any Stream converts to the engine stream type, which writes through it. Null passes
		/// through unchanged.
		/// </summary>
		public void SetMessageStream(System.IO.Stream messageStream) {
			// The license gate runs before the stream is converted and handed to the engine.
			if (!rtk_pass) {
				global::Xmpp.LicenseHelper.L(24, typeof(Pop), rtk);
				rtk_pass = true;
			}
			try {
				obj.w((global::Xmpp.MessageStream)messageStream);
			} catch (global::Xmpp.EngineException e) {
				throw new IPWorksPopException(e);
			}
		}
		#endregion
	}


}
#pragma warning restore 1591
