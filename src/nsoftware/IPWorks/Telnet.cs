using System;
using System.ComponentModel;
using Xmpp;

namespace nsoftware.IPWorks {
	/// <summary>
	/// Represents a Telnet connection.
	/// The Telnet component provides a client-side implementation of the telnet protocol. Telnet was optimally designed to transfer text <i>without</i> modification or parsing.
	/// Through the Telnet component, users can send data to a specific host address and port, and receive data from that host.
	/// </summary>
	[LicenseProvider(typeof(IPWorks.TelnetExtraValues))]
	[System.ComponentModel.DefaultEvent("OnWont")]
	public class Telnet : System.Web.UI.Control, ITelnetEvents {
		/// <summary>
		/// Every property and method delegates to this engine. It is created in the constructor and
		/// released in MyDispose.
		/// </summary>
		private TelnetClient obj;
		private object syncObj;
		private string rtk;
		private System.ComponentModel.License lic;
		
		/// <summary>
		/// All public constructors chain into the two-argument one, so default setup and license
		/// handling run the same way whichever overload is used.
		/// </summary>
		public Telnet() : this(null, null) {
		}
		
		public Telnet(string rtk) : this(null, rtk) {
		}
		
		public Telnet(System.ComponentModel.IContainer container) : this(container, null) {
		}
		
		/// <summary>
		/// This is false until the runtime key has been registered once. Config, the Connected
		/// setter, Connect, DoEvents, Disconnect and Send each register on first use with whatever
		/// rtk holds then, which may be null. After that they never register again, so a
		/// RuntimeLicense assigned after the first registration is not registered.
		/// </summary>
		private bool rtk_pass = false;

		public Telnet(System.ComponentModel.IContainer container, string rtk) {
			if (container != null) container.Add(this);
			
			// Engine defaults are set to match the DefaultValue attributes on KeepAlive, Linger,
			// LocalPort, RemoteHost, Timeout and Transparent. An EngineException while applying
			// them is swallowed so the license handling below still runs.
			try {
				// This is the initial lock object handed to the engine. SyncRoot reads and
				// replaces the lock through the engine, not through this field.
				syncObj = new object();
				obj = new TelnetClient(this, syncObj);
				obj.SetKeepAlive(false); 
				obj.SetLinger(true); 
				obj.SetLocalPort(0); 
				obj.ef(""); 
				obj.W(0); 
				obj.SetBuffering(false); 
			}
			catch (EngineException) {
			}
			// When license checks are disabled, both registration and Validate are skipped, and
			// later calls never register.
			if (IEngineAccess.R()) {
				rtk_pass = true;
				return;
			}
			
			// An explicit key is registered at once, so the lazy registration in later calls is
			// skipped.
			if (rtk != null) {
				this.rtk = rtk;
				LicenseHelper.L(19, typeof(Telnet), rtk);
				rtk_pass = true;
				return;
			}
			
			// Under a web request at runtime, the license is checked against a
			// RuntimeLicenseContext swapped in for this call only. The lock on the LicenseManager
			// type keeps instances in the same process from swapping the shared context at the
			// same time. Any exception from Validate is swallowed, so construction never fails
			// here and lic stays null on this path.
			if (GetHttpContext() != null && (System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime)) {
				lock(typeof(System.ComponentModel.LicenseManager)) {
					// Kept so the finally block can put back whatever context was current before,
					// so later code in the process sees the same context as before this
					// constructor ran.
					System.ComponentModel.LicenseContext __oldContext = System.ComponentModel.LicenseManager.CurrentContext;
					try {
						System.ComponentModel.LicenseManager.CurrentContext = new RuntimeLicenseContext();
						// LockContext stops any other code from changing CurrentContext while
						// Validate runs. UnlockContext must be given this same static key object,
						// or the context stays locked.
						System.ComponentModel.LicenseManager.LockContext(LicenseManagerLock);
						System.ComponentModel.LicenseManager.Validate(typeof(Telnet), this);
				    } catch (System.Exception) {
				    } finally {
						// Unlock comes before restoring the old context, because CurrentContext
						// cannot be set while the context is locked.
						System.ComponentModel.LicenseManager.UnlockContext(LicenseManagerLock);
						System.ComponentModel.LicenseManager.CurrentContext = __oldContext;
					}
				}
			} else {
				// Outside a web request, or at design time, Validate throws LicenseException when
				// no valid license is found, so the constructor fails. The returned license is
				// kept so MyDispose can release it.
				lic = System.ComponentModel.LicenseManager.Validate(typeof(Telnet), this);
			}
		}

		/// <summary>
		/// This is static so every instance locks and unlocks with the same key.
		/// </summary>
		private static readonly object LicenseManagerLock = new object();
		private static object GetHttpContextBase() {
			return System.Web.HttpContext.Current;
		}

		private static object httpCtx = null; 
		/// <summary>
		/// Any exception while reading the current HttpContext gives null. That sends the
		/// constructor to the plain Validate path instead of the web runtime path.
		/// </summary>
		private static object GetHttpContext() {
			try {
				object ctx = httpCtx;
				if (ctx != null) return ctx;
				return GetHttpContextBase();
			} catch {
				return null;
			}
		}

		/// <summary>
		/// lic is set to null after release so a second Dispose does not release it again. obj is
		/// not cleared, so each Dispose call reaches obj.Dispose.
		/// </summary>
		private void MyDispose() {
			if (lic != null) {
				lic.Dispose();
				lic = null;
			}
			if (obj != null) obj.Dispose();
		}

		/// <summary>
		/// Runtime license key (derived automatically from the development license).
		/// </summary>
		[DefaultValue("")]
		[Browsable(false)]
		[Category("Telnet")]
		[Description("Runtime license key (derived automatically from the development license).")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public string RuntimeLicense {
			get {
				// A stored non-empty key is returned as is. Otherwise a key is asked from
				// LicenseHelper and cached in rtk, so lazy registration later uses the derived
				// key. If that lookup throws or gives null, the result is an empty string.
				if ( ! ( ( rtk == null ) || ( rtk.Length <= 0 ) ) ) return rtk;
				try {
				   int n = 0; 
				   rtk = LicenseHelper.b(19, typeof(Telnet), ref n);
				} catch (System.Exception) {
				}
				return ( rtk != null ) ? rtk : "";
			}
			set {
				// Null and empty values are ignored and the old key stays. "-" is the only way to
				// clear it: it passes the first test, then it is reset to null, and the next read
				// of the getter derives a key again. Setting "" leaves "abc" in place; setting "-"
				// turns "abc" into null.
				if ((value != null) && (value.Length > 0)) rtk = value;
				if (value == "-") rtk = null;
			}
	    }

		/// <summary>
		/// Information about the component. Click to visit the product web page.
		/// </summary>
		[System.ComponentModel.DefaultValue("IP*Works! V9 - www.nsoftware.com")]
		[System.ComponentModel.Editor(typeof(nsoftware.IPWorks.AboutTelnetTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[System.ComponentModel.ParenthesizePropertyName(true)]
		[System.ComponentModel.Description("Information about the component. Click to visit the product web page.")]
		public string About {
			// The getter always returns the fixed build string. The setter drops any value
			// assigned to it.
			get { return "IP*Works! V9 [Build 6083]"; }
			set { }
		}
		#region Events

		/// <summary>
		/// Fired when a Telnet command comes from the Telnet server.
		/// </summary>
		public delegate void OnCommandHandler(object sender, TelnetCommandEventArgs e);
		
		[Description("Fired when a Telnet command comes from the Telnet server.")]
		public event OnCommandHandler OnCommand;
		
		/// <summary>
		/// Fired immediately after a connection completes (or fails).
		/// </summary>
		public delegate void OnConnectedHandler(object sender, TelnetConnectedEventArgs e);
		
		[Description("Fired immediately after a connection completes (or fails).")]
		public event OnConnectedHandler OnConnected;
		
		/// <summary>
		/// Fired to indicate changes in connection state.
		/// </summary>
		public delegate void OnConnectionStatusHandler(object sender, TelnetConnectionStatusEventArgs e);
		
		[Description("Fired to indicate changes in connection state.")]
		public event OnConnectionStatusHandler OnConnectionStatus;
		
		/// <summary>
		/// Fired when data is received from the remote host.
		/// </summary>
		public delegate void OnDataInHandler(object sender, TelnetDataInEventArgs e);
		
		[Description("Fired when data is received from the remote host.")]
		public event OnDataInHandler OnDataIn;
		
		/// <summary>
		/// Fired when a connection is closed.
		/// </summary>
		public delegate void OnDisconnectedHandler(object sender, TelnetDisconnectedEventArgs e);
		
		[Description("Fired when a connection is closed.")]
		public event OnDisconnectedHandler OnDisconnected;
		
		/// <summary>
		/// Fired when a Telnet DO OPTION command comes from the Telnet server.
		/// </summary>
		public delegate void OnDoHandler(object sender, TelnetDoEventArgs e);
		
		[Description("Fired when a Telnet DO OPTION command comes from the Telnet server.")]
		public event OnDoHandler OnDo;
		
		/// <summary>
		/// Fired when a Telnet DONT OPTION command comes from the Telnet server.
		/// </summary>
		public delegate void OnDontHandler(object sender, TelnetDontEventArgs e);
		
		[Description("Fired when a Telnet DONT OPTION command comes from the Telnet server.")]
		public event OnDontHandler OnDont;
		
		/// <summary>
		/// Information about errors during data delivery.
		/// </summary>
		public delegate void OnErrorHandler(object sender, TelnetErrorEventArgs e);
		
		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError;
		
		/// <summary>
		/// Fired when the component is ready to send data.
		/// </summary>
		public delegate void OnReadyToSendHandler(object sender, TelnetReadyToSendEventArgs e);
		
		[Description("Fired when the component is ready to send data.")]
		public event OnReadyToSendHandler OnReadyToSend;
		
		/// <summary>
		/// Fired when a Telnet SubOption command comes from the Telnet server.
		/// </summary>
		public delegate void OnSubOptionHandler(object sender, TelnetSubOptionEventArgs e);
		
		[Description("Fired when a Telnet SubOption command comes from the Telnet server.")]
		public event OnSubOptionHandler OnSubOption;
		
		/// <summary>
		/// Fired when a Telnet WILL OPTION command comes from the Telnet server.
		/// </summary>
		public delegate void OnWillHandler(object sender, TelnetWillEventArgs e);
		
		[Description("Fired when a Telnet WILL OPTION command comes from the Telnet server.")]
		public event OnWillHandler OnWill;
		
		/// <summary>
		/// Fired when a Telnet WONT OPTION command comes from the Telnet server.
		/// </summary>
		public delegate void OnWontHandler(object sender, TelnetWontEventArgs e);
		
		[Description("Fired when a Telnet WONT OPTION command comes from the Telnet server.")]
		public event OnWontHandler OnWont;
		#endregion
		
		/// <summary>
		/// The engine is released inside try so base.Dispose still runs if that release throws.
		/// </summary>
		public override void Dispose() {
			try {
				MyDispose();
			} finally {
				base.Dispose();
			}
		}

		/// <summary>
		/// Output is written only when there is no current HttpContext, that is, when the control
		/// is drawn outside a live request. During a request the control renders nothing.
		/// </summary>
		protected override void Render(System.Web.UI.HtmlTextWriter output) {
			const string aspxRenderTemplate = "<div style='display:inline-block;padding:4px;font:messagebox;color:buttontext;background-color:buttonface;border:solid 1px;border-color:buttonhighlight buttonshadow buttonshadow buttonhighlight;white-space:nowrap;'><b>{0}</b> - {1}<br/>{2}</div>";
			if (System.Web.HttpContext.Current == null) {
				output.Write(string.Format(aspxRenderTemplate, this, this.ID, @"IP*Works! V9 from /n software - <a href='http://www.nsoftware.com/'>www.nsoftware.com</a>."));
			}
		}
		
		/// <summary>
		/// Gets or sets an object that can be used to synchronize access to this component.
		/// </summary>
		[Browsable(false)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object SyncRoot {
			get {
				// Both get and set go to the engine, so a lock object set here replaces the one
				// created in the constructor.
				return obj.GetSyncRoot();
			}
			set {
				obj.SetSyncRoot(value);
			}
		}
		
		#region Idl

		/// <summary>
		/// Provides access to less commonly used configuration options.
		/// </summary>
		public string Config(string configurationString) {
			// Config counts as a licensed call, so it registers the key on first use like the
			// action methods.
			if (!rtk_pass) {
				LicenseHelper.L(19, typeof(Telnet), rtk);
				rtk_pass = true;
			}
			
			// "NodeID" is answered locally and never reaches the engine. Every other string goes
			// to the engine, and engine failures come back as IPWorksTelnetException.
			if (configurationString == "NodeID") {
				return NodeIdProvider.GetNodeId();
			}
			try {
				return obj.Config(configurationString);
			}
			catch (EngineException ex) {
				throw new nsoftware.IPWorks.IPWorksTelnetException(ex);
			}
		}
		/// <summary>
		/// Fire the FireCommand event with the given parameters.  This allows descendants to raise the event, which may otherwise be protected in some cases.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireCommand(int commandCode) {
			// Every Fire method follows the same pattern. It does nothing when no handler is
			// attached. The event args carry the engine's current charset so their string
			// accessors decode with it. An exception from the handler is wrapped with code -1,
			// reported to OnError if one is attached, and then handed to the engine with
			// PostError, instead of escaping into the engine's call.
			if (OnCommand != null) {
				TelnetCommandEventArgs e = new TelnetCommandEventArgs();
				e.Charset = obj.GetCharset();
				e._CommandCode = commandCode;
				try {
						OnCommand(this, e);
				} catch (System.Exception ex) {
					EngineException _ex = new EngineException(ex, -1, "External application error: " + ex.Message);
					if (OnError != null) {
						TelnetErrorEventArgs errArgs = new TelnetErrorEventArgs();
						errArgs._ErrorCode = _ex.e();
						errArgs._Description = _ex.f();
						OnError(this, errArgs);
					}
					obj.d(_ex); 
				}
			}
		}
		/// <summary>
		/// Fire the FireConnected event with the given parameters.  This allows descendants to raise the event, which may otherwise be protected in some cases.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnected(int statusCode, string description) {
			if (OnConnected != null) {
				TelnetConnectedEventArgs e = new TelnetConnectedEventArgs();
				e.Charset = obj.GetCharset();
				e._StatusCode = statusCode;
				e._Description = description;
				try {
						OnConnected(this, e);
				} catch (System.Exception ex) {
					EngineException _ex = new EngineException(ex, -1, "External application error: " + ex.Message);
					if (OnError != null) {
						TelnetErrorEventArgs errArgs = new TelnetErrorEventArgs();
						errArgs._ErrorCode = _ex.e();
						errArgs._Description = _ex.f();
						OnError(this, errArgs);
					}
					obj.d(_ex); 
				}
			}
		}
		/// <summary>
		/// Fire the FireConnectionStatus event with the given parameters.  This allows descendants to raise the event, which may otherwise be protected in some cases.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnectionStatus(string connectionEvent, int statusCode, string description) {
			if (OnConnectionStatus != null) {
				TelnetConnectionStatusEventArgs e = new TelnetConnectionStatusEventArgs();
				e.Charset = obj.GetCharset();
				e._ConnectionEvent = connectionEvent;
				e._StatusCode = statusCode;
				e._Description = description;
				try {
						OnConnectionStatus(this, e);
				} catch (System.Exception ex) {
					EngineException _ex = new EngineException(ex, -1, "External application error: " + ex.Message);
					if (OnError != null) {
						TelnetErrorEventArgs errArgs = new TelnetErrorEventArgs();
						errArgs._ErrorCode = _ex.e();
						errArgs._Description = _ex.f();
						OnError(this, errArgs);
					}
					obj.d(_ex); 
				}
			}
		}
		/// <summary>
		/// Fire the FireDataIn event with the given parameters.  This allows descendants to raise the event, which may otherwise be protected in some cases.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDataIn(byte[] text) {
			if (OnDataIn != null) {
				TelnetDataInEventArgs e = new TelnetDataInEventArgs();
				e.Charset = obj.GetCharset();
				// The received array is passed to the handler as is, not cloned, whereas the send
				// setters clone what they are given.
				e._TextB = text;
				try {
						OnDataIn(this, e);
				} catch (System.Exception ex) {
					EngineException _ex = new EngineException(ex, -1, "External application error: " + ex.Message);
					if (OnError != null) {
						TelnetErrorEventArgs errArgs = new TelnetErrorEventArgs();
						errArgs._ErrorCode = _ex.e();
						errArgs._Description = _ex.f();
						OnError(this, errArgs);
					}
					obj.d(_ex); 
				}
			}
		}
		/// <summary>
		/// Fire the FireDisconnected event with the given parameters.  This allows descendants to raise the event, which may otherwise be protected in some cases.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDisconnected(int statusCode, string description) {
			if (OnDisconnected != null) {
				TelnetDisconnectedEventArgs e = new TelnetDisconnectedEventArgs();
				e.Charset = obj.GetCharset();
				e._StatusCode = statusCode;
				e._Description = description;
				try {
						OnDisconnected(this, e);
				} catch (System.Exception ex) {
					EngineException _ex = new EngineException(ex, -1, "External application error: " + ex.Message);
					if (OnError != null) {
						TelnetErrorEventArgs errArgs = new TelnetErrorEventArgs();
						errArgs._ErrorCode = _ex.e();
						errArgs._Description = _ex.f();
						OnError(this, errArgs);
					}
					obj.d(_ex); 
				}
			}
		}
		/// <summary>
		/// Fire the FireDo event with the given parameters.  This allows descendants to raise the event, which may otherwise be protected in some cases.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDo(int optionCode) {
			if (OnDo != null) {
				TelnetDoEventArgs e = new TelnetDoEventArgs();
				e.Charset = obj.GetCharset();
				e._OptionCode = optionCode;
				try {
						OnDo(this, e);
				} catch (System.Exception ex) {
					EngineException _ex = new EngineException(ex, -1, "External application error: " + ex.Message);
					if (OnError != null) {
						TelnetErrorEventArgs errArgs = new TelnetErrorEventArgs();
						errArgs._ErrorCode = _ex.e();
						errArgs._Description = _ex.f();
						OnError(this, errArgs);
					}
					obj.d(_ex); 
				}
			}
		}
		/// <summary>
		/// Fire the FireDont event with the given parameters.  This allows descendants to raise the event, which may otherwise be protected in some cases.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDont(int optionCode) {
			if (OnDont != null) {
				TelnetDontEventArgs e = new TelnetDontEventArgs();
				e.Charset = obj.GetCharset();
				e._OptionCode = optionCode;
				try {
						OnDont(this, e);
				} catch (System.Exception ex) {
					EngineException _ex = new EngineException(ex, -1, "External application error: " + ex.Message);
					if (OnError != null) {
						TelnetErrorEventArgs errArgs = new TelnetErrorEventArgs();
						errArgs._ErrorCode = _ex.e();
						errArgs._Description = _ex.f();
						OnError(this, errArgs);
					}
					obj.d(_ex); 
				}
			}
		}
		/// <summary>
		/// Fire the FireError event with the given parameters.  This allows descendants to raise the event, which may otherwise be protected in some cases.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			// A throwing OnError handler is only posted to the engine, not reported to OnError
			// again, so an error handler cannot call itself in a loop.
			if (OnError != null) {
				TelnetErrorEventArgs e = new TelnetErrorEventArgs();
				e.Charset = obj.GetCharset();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
						OnError(this, e);
				} catch (System.Exception _ex) {
					EngineException ex = new EngineException(_ex, -1, "External application error: " + _ex.Message);
					obj.d(ex); 
				}
			}
		}
		/// <summary>
		/// Fire the FireReadyToSend event with the given parameters.  This allows descendants to raise the event, which may otherwise be protected in some cases.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireReadyToSend() {
			if (OnReadyToSend != null) {
				TelnetReadyToSendEventArgs e = new TelnetReadyToSendEventArgs();
				e.Charset = obj.GetCharset();
				try {
						OnReadyToSend(this, e);
				} catch (System.Exception ex) {
					EngineException _ex = new EngineException(ex, -1, "External application error: " + ex.Message);
					if (OnError != null) {
						TelnetErrorEventArgs errArgs = new TelnetErrorEventArgs();
						errArgs._ErrorCode = _ex.e();
						errArgs._Description = _ex.f();
						OnError(this, errArgs);
					}
					obj.d(_ex); 
				}
			}
		}
		/// <summary>
		/// Fire the FireSubOption event with the given parameters.  This allows descendants to raise the event, which may otherwise be protected in some cases.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSubOption(byte[] subOption) {
			if (OnSubOption != null) {
				TelnetSubOptionEventArgs e = new TelnetSubOptionEventArgs();
				e.Charset = obj.GetCharset();
				e._SubOptionB = subOption;
				try {
						OnSubOption(this, e);
				} catch (System.Exception ex) {
					EngineException _ex = new EngineException(ex, -1, "External application error: " + ex.Message);
					if (OnError != null) {
						TelnetErrorEventArgs errArgs = new TelnetErrorEventArgs();
						errArgs._ErrorCode = _ex.e();
						errArgs._Description = _ex.f();
						OnError(this, errArgs);
					}
					obj.d(_ex); 
				}
			}
		}
		/// <summary>
		/// Fire the FireWill event with the given parameters.  This allows descendants to raise the event, which may otherwise be protected in some cases.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireWill(int optionCode) {
			if (OnWill != null) {
				TelnetWillEventArgs e = new TelnetWillEventArgs();
				e.Charset = obj.GetCharset();
				e._OptionCode = optionCode;
				try {
						OnWill(this, e);
				} catch (System.Exception ex) {
					EngineException _ex = new EngineException(ex, -1, "External application error: " + ex.Message);
					if (OnError != null) {
						TelnetErrorEventArgs errArgs = new TelnetErrorEventArgs();
						errArgs._ErrorCode = _ex.e();
						errArgs._Description = _ex.f();
						OnError(this, errArgs);
					}
					obj.d(_ex); 
				}
			}
		}
		/// <summary>
		/// Fire the FireWont event with the given parameters.  This allows descendants to raise the event, which may otherwise be protected in some cases.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireWont(int optionCode) {
			if (OnWont != null) {
				TelnetWontEventArgs e = new TelnetWontEventArgs();
				e.Charset = obj.GetCharset();
				e._OptionCode = optionCode;
				try {
						OnWont(this, e);
				} catch (System.Exception ex) {
					EngineException _ex = new EngineException(ex, -1, "External application error: " + ex.Message);
					if (OnError != null) {
						TelnetErrorEventArgs errArgs = new TelnetErrorEventArgs();
						errArgs._ErrorCode = _ex.e();
						errArgs._Description = _ex.f();
						OnError(this, errArgs);
					}
					obj.d(_ex); 
				}
			}
		}
		/// <summary>
		/// A set of properties related to firewall access.
		/// </summary>
		[Category("Telnet")]
		[Description("A set of properties related to firewall access.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public Firewall Firewall {
			get {
				try {
					FirewallSettings tmp = obj.GetFirewall();
					// Each read builds a new Firewall wrapper around the engine's settings, or
					// returns null when the engine has none. Two reads are never the same object.
					return (tmp != null) ? new Firewall(tmp) : null;
				}
				catch (EngineException ex) {
					throw new nsoftware.IPWorks.IPWorksTelnetException(ex);
				}
			}
			set {
				try {
					obj.SetFirewall((value != null) ? value.Unwrap() : null);
				}
				catch (EngineException ex) {
					throw new nsoftware.IPWorks.IPWorksTelnetException(ex);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeFirewall() { 
			// The designer writes Firewall into the page only when the getter returns a value.
			return ( this.Firewall != null );
		}
		
		/// <summary>
		/// Enables or disables data reception (the DataIn event).
		/// </summary>
		[Category("Telnet")]
		[Description("Enables or disables data reception (the DataIn event).")]
		[Browsable(false)]
		[DefaultValue(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool AcceptData {
			get {
				try {
					return obj.GetAcceptData();
				}
				catch (EngineException ex) {
					throw new nsoftware.IPWorks.IPWorksTelnetException(ex);
				}
			}
			set {
				try {
					obj.SetAcceptData(value);
				}
				catch (EngineException ex) {
					throw new nsoftware.IPWorks.IPWorksTelnetException(ex);
				}
			}
		}
		
		/// <summary>
		/// The number of bytes actually sent after an assignment to DataToSend .
		/// </summary>
		[Category("Telnet")]
		[Description("The number of bytes actually sent after an assignment to DataToSend .")]
		[Browsable(false)]
		[DefaultValue(0)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int BytesSent {
			// This reports the count from the last DataToSend assignment only, since each
			// assignment hands a new buffer to the engine.
			get {
				try {
					return obj.GetBytesSent();
				}
				catch (EngineException ex) {
					throw new nsoftware.IPWorks.IPWorksTelnetException(ex);
				}
			}
		}
		
		/// <summary>
		/// A single character Telnet command code to be sent to the server.
		/// </summary>
		[Category("Telnet")]
		[Description("A single character Telnet command code to be sent to the server.")]
		[Browsable(false)]
		[DefaultValue(0)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int Command {
			// Command is a trigger, not stored state. Each assignment sends the code at once, and
			// the getter always returns 0. DontOption, DoOption, WillOption and WontOption behave
			// the same way with their own negotiation command.
			get {
				try {
					return 0;
				}
				catch (EngineException ex) {
					throw new nsoftware.IPWorks.IPWorksTelnetException(ex);
				}
			}
			set {
				try {
					obj.SendEscapedByte(value);
				}
				catch (EngineException ex) {
					throw new nsoftware.IPWorks.IPWorksTelnetException(ex);
				}
			}
		}
		
		/// <summary>
		/// Triggers a connection or disconnection.
		/// </summary>
		[Category("Telnet")]
		[Description("Triggers a connection or disconnection.")]
		[Browsable(false)]
		[DefaultValue(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Connected {
			get {
				try {
					return obj.NA();
				}
				catch (EngineException ex) {
					throw new nsoftware.IPWorks.IPWorksTelnetException(ex);
				}
			}
			set {
				// Registration comes before SetConnected so the connection attempt already carries
				// the registered key.
				if (!rtk_pass) {
					LicenseHelper.L(19, typeof(Telnet), rtk);
					rtk_pass = true;
				}
				try {
					obj.es(value);
				}
				catch (EngineException ex) {
					throw new nsoftware.IPWorks.IPWorksTelnetException(ex);
				}
			}
		}
		/// <summary>
		/// Connects to the given host.
		/// </summary>
		public void Connect(string host) {
			if (!rtk_pass) {
				LicenseHelper.L(19, typeof(Telnet), rtk);
				rtk_pass = true;
			}
			try {
				obj.Connect(host);
			}
			catch (EngineException ex) {
				throw new nsoftware.IPWorks.IPWorksTelnetException(ex);
			}
		}
		
		/// <summary>
		/// A string of data to be sent to the remote host.
		/// </summary>
		[Category("Telnet")]
		[Description("A string of data to be sent to the remote host.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public byte[] DataToSendB {
			// The getter always returns an empty array. The data is not kept after it is handed to
			// the engine.
			get {
				try {
					return new byte[0];
				}
				catch (EngineException ex) {
					throw new nsoftware.IPWorks.IPWorksTelnetException(ex);
				}
			}
			set {
				try {
					// The array is cloned so changes the caller makes after assigning do not alter
					// the bytes passed to the engine. A null value is passed through as null.
					obj.eD(value != null ? (byte[])value.Clone() : null);
				}
				catch (EngineException ex) {
					throw new nsoftware.IPWorks.IPWorksTelnetException(ex);
				}
			}
		}
		
		[Category("Telnet")]
		[DefaultValue("")]
		[Description("A string of data to be sent to the remote host.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string DataToSend {
			get {
				try {
					return "";
				}
				catch (EngineException ex) {
					throw new nsoftware.IPWorks.IPWorksTelnetException(ex);
				}
			}
			set {
				try {
					// Text is encoded with the engine's current charset, the same charset the
					// event args use to decode, so text sent and text received go through one
					// encoding.
					obj.eD(TextDecoder.Encode(value, obj.GetCharset()));
				}
				catch (EngineException ex) {
					throw new nsoftware.IPWorks.IPWorksTelnetException(ex);
				}
			}
		}
		/// <summary>
		/// Only the slice value[offset .. offset+length-1] is sent. For a 10-byte array with offset
		/// 2 and length 3, bytes 2, 3 and 4 are sent.
		/// </summary>
		public void SetDataToSend(byte[] value, int offset, int length) {
			try {
				obj.eD(BufferUtil.CopyRange(value, offset, length));
			}
			catch (EngineException ex) {
				throw new nsoftware.IPWorks.IPWorksTelnetException(ex);
			}
		}
		/// <summary>
		/// A single character Telnet option code to be sent to the server with the Telnet DONT command.
		/// </summary>
		[Category("Telnet")]
		[Description("A single character Telnet option code to be sent to the server with the Telnet DONT command.")]
		[Browsable(false)]
		[DefaultValue(0)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int DontOption {
			get {
				try {
					return 0;
				}
				catch (EngineException ex) {
					throw new nsoftware.IPWorks.IPWorksTelnetException(ex);
				}
			}
			set {
				try {
					obj.SendDont(value);
				}
				catch (EngineException ex) {
					throw new nsoftware.IPWorks.IPWorksTelnetException(ex);
				}
			}
		}
		
		/// <summary>
		/// A single character Telnet option code to be sent to the server with the Telnet DO command.
		/// </summary>
		[Category("Telnet")]
		[Description("A single character Telnet option code to be sent to the server with the Telnet DO command.")]
		[Browsable(false)]
		[DefaultValue(0)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int DoOption {
			get {
				try {
					return 0;
				}
				catch (EngineException ex) {
					throw new nsoftware.IPWorks.IPWorksTelnetException(ex);
				}
			}
			set {
				try {
					obj.SendDo(value);
				}
				catch (EngineException ex) {
					throw new nsoftware.IPWorks.IPWorksTelnetException(ex);
				}
			}
		}
		
		/// <summary>
		/// A Telnet SubOption to send to the server with the SubOption command.
		/// </summary>
		[Category("Telnet")]
		[Description("A Telnet SubOption to send to the server with the SubOption command.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public byte[] DoSubOptionB {
			get {
				try {
					return new byte[0];
				}
				catch (EngineException ex) {
					throw new nsoftware.IPWorks.IPWorksTelnetException(ex);
				}
			}
			set {
				try {
					// Each assignment sends the suboption at once, and the getter always returns
					// an empty array. The bytes are cloned for the same reason as in DataToSendB.
					obj.SendSubOption(value != null ? (byte[])value.Clone() : null);
				}
				catch (EngineException ex) {
					throw new nsoftware.IPWorks.IPWorksTelnetException(ex);
				}
			}
		}
		
		[Category("Telnet")]
		[DefaultValue("")]
		[Description("A Telnet SubOption to send to the server with the SubOption command.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string DoSubOption {
			get {
				try {
					return "";
				}
				catch (EngineException ex) {
					throw new nsoftware.IPWorks.IPWorksTelnetException(ex);
				}
			}
			set {
				try {
					// The string is encoded with the engine's charset before it is sent as a
					// suboption.
					obj.SendSubOption(TextDecoder.Encode(value, obj.GetCharset()));
				}
				catch (EngineException ex) {
					throw new nsoftware.IPWorks.IPWorksTelnetException(ex);
				}
			}
		}
		/// <summary>
		/// Only length bytes starting at offset are sent as the suboption. For an 8-byte array with
		/// offset 1 and length 4, bytes 1 to 4 are sent.
		/// </summary>
		public void SetDoSubOption(byte[] value, int offset, int length) {
			try {
				obj.SendSubOption(BufferUtil.CopyRange(value, offset, length));
			}
			catch (EngineException ex) {
				throw new nsoftware.IPWorks.IPWorksTelnetException(ex);
			}
		}
		/// <summary>
		/// When True, KEEPALIVE packets are enabled (for long connections).
		/// </summary>
		[Category("Telnet")]
		[Description("When True, KEEPALIVE packets are enabled (for long connections).")]
		[Browsable(true)]
		[DefaultValue(false)]
		public bool KeepAlive {
			get {
				try {
					return obj.GetKeepAlive();
				}
				catch (EngineException ex) {
					throw new nsoftware.IPWorks.IPWorksTelnetException(ex);
				}
			}
			set {
				try {
					obj.SetKeepAlive(value);
				}
				catch (EngineException ex) {
					throw new nsoftware.IPWorks.IPWorksTelnetException(ex);
				}
			}
		}
		
		/// <summary>
		/// When set to True, connections are terminated gracefully.
		/// </summary>
		[Category("Telnet")]
		[Description("When set to True, connections are terminated gracefully.")]
		[Browsable(true)]
		[DefaultValue(true)]
		public bool Linger {
			get {
				try {
					return obj.GetLinger();
				}
				catch (EngineException ex) {
					throw new nsoftware.IPWorks.IPWorksTelnetException(ex);
				}
			}
			set {
				try {
					obj.SetLinger(value);
				}
				catch (EngineException ex) {
					throw new nsoftware.IPWorks.IPWorksTelnetException(ex);
				}
			}
		}
		
		/// <summary>
		/// The name of the local host or user-assigned IP interface through which connections are initiated or accepted.
		/// </summary>
		[Category("Telnet")]
		[Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
		[Browsable(true)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string LocalHost {
			get {
				try {
					return obj.GetLocalHost();
				}
				catch (EngineException ex) {
					throw new nsoftware.IPWorks.IPWorksTelnetException(ex);
				}
			}
			set {
				try {
					obj.SetLocalHost(value);
				}
				catch (EngineException ex) {
					throw new nsoftware.IPWorks.IPWorksTelnetException(ex);
				}
			}
		}
		
		/// <summary>
		/// The TCP port in the local host where IPPort binds.
		/// </summary>
		[Category("Telnet")]
		[Description("The TCP port in the local host where IPPort binds.")]
		[Browsable(true)]
		[DefaultValue(0)]
		public int LocalPort {
			get {
				try {
					return obj.GetLocalPort();
				}
				catch (EngineException ex) {
					throw new nsoftware.IPWorks.IPWorksTelnetException(ex);
				}
			}
			set {
				try {
					obj.SetLocalPort(value);
				}
				catch (EngineException ex) {
					throw new nsoftware.IPWorks.IPWorksTelnetException(ex);
				}
			}
		}
		
		/// <summary>
		/// The address of the remote host.  Domain names are resolved to IP addresses.
		/// </summary>
		[Category("Telnet")]
		[Description("The address of the remote host.  Domain names are resolved to IP addresses.")]
		[Browsable(true)]
		[DefaultValue("")]
		public string RemoteHost {
			get {
				try {
					return obj.Nw();
				}
				catch (EngineException ex) {
					throw new nsoftware.IPWorks.IPWorksTelnetException(ex);
				}
			}
			set {
				try {
					obj.ef(value);
				}
				catch (EngineException ex) {
					throw new nsoftware.IPWorks.IPWorksTelnetException(ex);
				}
			}
		}
		
		/// <summary>
		/// The Telnet port in the remote host (default is 23).
		/// </summary>
		[Category("Telnet")]
		[Description("The Telnet port in the remote host (default is 23).")]
		[Browsable(false)]
		[DefaultValue(23)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int RemotePort {
			get {
				try {
					return obj.Nr();
				}
				catch (EngineException ex) {
					throw new nsoftware.IPWorks.IPWorksTelnetException(ex);
				}
			}
			set {
				try {
					obj.eb(value);
				}
				catch (EngineException ex) {
					throw new nsoftware.IPWorks.IPWorksTelnetException(ex);
				}
			}
		}
		
		/// <summary>
		/// A timeout for the component.
		/// </summary>
		[Category("Telnet")]
		[Description("A timeout for the component.")]
		[Browsable(true)]
		[DefaultValue(0)]
		public int Timeout {
			get {
				try {
					// The timeout is read through ITimeoutProvider but written directly on the
					// engine.
					return obj.q();
				}
				catch (EngineException ex) {
					throw new nsoftware.IPWorks.IPWorksTelnetException(ex);
				}
			}
			set {
				try {
					obj.W(value);
				}
				catch (EngineException ex) {
					throw new nsoftware.IPWorks.IPWorksTelnetException(ex);
				}
			}
		}
		
		/// <summary>
		/// When True, Telnet command processing is disabled.
		/// </summary>
		[Category("Telnet")]
		[Description("When True, Telnet command processing is disabled.")]
		[Browsable(true)]
		[DefaultValue(false)]
		public bool Transparent {
			get {
				try {
					return obj.IsBuffering();
				}
				catch (EngineException ex) {
					throw new nsoftware.IPWorks.IPWorksTelnetException(ex);
				}
			}
			set {
				try {
					obj.SetBuffering(value);
				}
				catch (EngineException ex) {
					throw new nsoftware.IPWorks.IPWorksTelnetException(ex);
				}
			}
		}
		
		/// <summary>
		/// A string of data to be sent urgently (out-of-band) to the remote host.
		/// </summary>
		[Category("Telnet")]
		[Description("A string of data to be sent urgently (out-of-band) to the remote host.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public byte[] UrgentDataB {
			get {
				try {
					return new byte[0];
				}
				catch (EngineException ex) {
					throw new nsoftware.IPWorks.IPWorksTelnetException(ex);
				}
			}
			set {
				try {
					// Urgent data is written at once on each assignment. The array is cloned, and
					// the getter always returns an empty array.
					obj.WriteAllBytes(value != null ? (byte[])value.Clone() : null);
				}
				catch (EngineException ex) {
					throw new nsoftware.IPWorks.IPWorksTelnetException(ex);
				}
			}
		}
		
		[Category("Telnet")]
		[DefaultValue("")]
		[Description("A string of data to be sent urgently (out-of-band) to the remote host.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string UrgentData {
			get {
				try {
					return "";
				}
				catch (EngineException ex) {
					throw new nsoftware.IPWorks.IPWorksTelnetException(ex);
				}
			}
			set {
				try {
					obj.WriteAllBytes(TextDecoder.Encode(value, obj.GetCharset()));
				}
				catch (EngineException ex) {
					throw new nsoftware.IPWorks.IPWorksTelnetException(ex);
				}
			}
		}
		/// <summary>
		/// Only the slice starting at offset with the given length is written as urgent data. For a
		/// 6-byte array with offset 0 and length 2, bytes 0 and 1 are written.
		/// </summary>
		public void SetUrgentData(byte[] value, int offset, int length) {
			try {
				obj.WriteAllBytes(BufferUtil.CopyRange(value, offset, length));
			}
			catch (EngineException ex) {
				throw new nsoftware.IPWorks.IPWorksTelnetException(ex);
			}
		}
		/// <summary>
		/// A single character Telnet option code to be sent to the server with the Telnet WILL command.
		/// </summary>
		[Category("Telnet")]
		[Description("A single character Telnet option code to be sent to the server with the Telnet WILL command.")]
		[Browsable(false)]
		[DefaultValue(0)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int WillOption {
			get {
				try {
					return 0;
				}
				catch (EngineException ex) {
					throw new nsoftware.IPWorks.IPWorksTelnetException(ex);
				}
			}
			set {
				try {
					obj.SendWill(value);
				}
				catch (EngineException ex) {
					throw new nsoftware.IPWorks.IPWorksTelnetException(ex);
				}
			}
		}
		
		/// <summary>
		/// A single character Telnet option code to be sent to the server with the Telnet WONT command.
		/// </summary>
		[Category("Telnet")]
		[Description("A single character Telnet option code to be sent to the server with the Telnet WONT command.")]
		[Browsable(false)]
		[DefaultValue(0)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int WontOption {
			get {
				try {
					return 0;
				}
				catch (EngineException ex) {
					throw new nsoftware.IPWorks.IPWorksTelnetException(ex);
				}
			}
			set {
				try {
					obj.SendWont(value);
				}
				catch (EngineException ex) {
					throw new nsoftware.IPWorks.IPWorksTelnetException(ex);
				}
			}
		}
		/// <summary>
		/// Manages asynchronous method calls.
		/// </summary>
		public void DoEvents() {
			// DoEvents counts as a licensed call and registers the key on first use.
			if (!rtk_pass) {
				LicenseHelper.L(19, typeof(Telnet), rtk);
				rtk_pass = true;
			}
			try {
				obj.DoEvents();
			}
			catch (EngineException ex) {
				throw new nsoftware.IPWorks.IPWorksTelnetException(ex);
			}
		}
		/// <summary>
		/// Closes the connection.
		/// </summary>
		public void Disconnect() {
			// Disconnect is reached through ISyncRootSetter, not directly on the engine, and it
			// also registers the key on first use.
			if (!rtk_pass) {
				LicenseHelper.L(19, typeof(Telnet), rtk);
				rtk_pass = true;
			}
			try {
				obj.Disconnect();
			}
			catch (EngineException ex) {
				throw new nsoftware.IPWorks.IPWorksTelnetException(ex);
			}
		}
		/// <summary>
		/// Sends the specified data.
		/// </summary>
		public void Send(byte[] text) {
			// Send registers on first use. The array goes to the engine uncloned, unlike the
			// DataToSendB setter.
			if (!rtk_pass) {
				LicenseHelper.L(19, typeof(Telnet), rtk);
				rtk_pass = true;
			}
			try {
				obj.eD(text);
			}
			catch (EngineException ex) {
				throw new nsoftware.IPWorks.IPWorksTelnetException(ex);
			}
		}
		#endregion

	}

}
