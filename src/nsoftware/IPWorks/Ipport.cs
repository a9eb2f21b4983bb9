/*
 * Wraps a socket engine object (obj) as an ASP.NET Control that a designer can host, with runtime
 * licensing layered on top. A license is settled either in the constructor or lazily.
 * LicenseManager.Validate reaches IpportExtraValues.GetLicense through the LicenseProvider
 * attribute. Methods that do work first run LicenseHelper.L once if the rtk_pass flag is still
 * false. Every property and method forwards to obj and rethrows EngineException as
 * IPWorksIpportException. The engine raises events back through the Fire* methods. Those methods
 * catch handler exceptions, report them through OnError and hand them to obj.d.
 */
#region Using directives

using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Permissions;
using System.Text;
using System.Web.UI;
using System.Web;
using Xmpp;

#endregion

namespace nsoftware.IPWorks
{
	#region ipportlicense

	///<summary>The Ipport Component licence provider.</summary>
	internal sealed class IpportExtraValues : LicenseProvider {
		/// <summary>
		/// Called by LicenseManager.Validate for Ipport. At runtime it prefers a key already saved
		/// in the context. Failing that, it produces one with LicenseHelper.b and saves it for
		/// later runtime lookups. A null context yields a null license.
		/// </summary>
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
	// Filled by reference by LicenseHelper.b; its value is not read after the call.
	int error = 0;
	ComponentLicense lic = null;
	if (null == context) return null;

	// Only runtime usage consults the saved key; design-time usage goes straight to generating one
	// below.
	if (context.UsageMode == LicenseUsageMode.Runtime) {
	  String rtkey = null;
	  try {
		// Security and URI-format failures while reading the saved key are ignored and leave rtkey
		// null, so the method falls through to key generation.
		rtkey = context.GetSavedLicenseKey(type, null);
	  } catch (System.Security.SecurityException) {
	  } catch (UriFormatException) {
	  }

	  if (rtkey != null) {
		// The key is stored as bytes in the system default encoding with one trailing NUL
		// character. A three-character key gives four bytes when each character encodes to one
		// byte.
		lic = new ComponentLicense(System.Text.Encoding.Default.GetBytes(rtkey + '\0'));
		// The instance is cast without a type check, so GetLicense assumes it is only validated
		// for Ipport objects, as the constructor does with 'this'.
		Ipport cmp = (Ipport)instance;
		cmp.RuntimeLicense = rtkey;
	  }

	  // Returning here skips key generation whenever a saved runtime key was found.
	  if (lic != null) {
		return(lic);
	  }
	}
	
	if (lic == null) {
	  String key = null;
	  try {
		// Any exception from the generator is swallowed and leaves key null, in which case nothing
		// is saved.
		key = LicenseHelper.b(11, type, ref error);
	  } catch (Exception) {}
	  if (key != null) {
		// Saving the key lets a later runtime validation through the same context find it in the
		// branch above.
		context.SetSavedLicenseKey(type, key);
	  }
	}

	// Reached both at design time and when no runtime key was saved; the license returned here
	// carries no key bytes.
	return (new ComponentLicense(null));
		}
	}

	#endregion

	/// <summary>
	/// Ties LicenseManager.Validate(typeof(Ipport), ...) to IpportExtraValues, so the constructor's
	/// validation calls run its GetLicense.
	/// </summary>
	[LicenseProvider(typeof(IpportExtraValues))]
	[DefaultEvent("OnReadyToSend")]
	public class Ipport : Control, ISocketEvents {
		#region Event Handler sigs

		public delegate void OnConnectedHandler(object sender, IpportConnectedEventArgs e);
		public delegate void OnConnectionStatusHandler(object sender, IpportConnectionStatusEventArgs e);
		public delegate void OnDataInHandler(object sender, IpportDataInEventArgs e);
		public delegate void OnDisconnectedHandler(object sender, IpportDisconnectedEventArgs e);
		public delegate void OnErrorHandler(object sender, IpportErrorEventArgs e);
		public delegate void OnReadyToSendHandler(object sender, IpportReadyToSendEventArgs e);

		#endregion

		#region Constructors

		///<summary>Initializes an instance of the class with a given IContainer and license key.</summary>
		public Ipport(IContainer container, string rtk) {
			#region init

			// A non-null container takes ownership of the component and will dispose it with the
			// container.
			if (container != null) container.Add(this);

			try {
				syncObj = new System.Object();
				// syncObj is the default lock object handed to the engine; assigning SyncRoot
				// later replaces it via SetSyncRoot.
				obj = new ISyncRootSetter(this, syncObj);
				// The values passed here match the DefaultValue attributes on the matching
				// properties. eY is the EOL setters' call, ef RemoteHost's, eb RemotePort's and W
				// Timeout's. The others match KeepAlive false, Linger true, LocalPort 0, an empty
				// RemoteHost, RemotePort 0 and Timeout 60.
				obj.eY(new byte[0]);
				obj.SetKeepAlive(false);
				obj.SetLinger(true);
				obj.SetLocalPort(0);
				obj.ef("");
				obj.eb(0);
				obj.W(60);

			} catch (EngineException e) { }

			// Only the first two branches set rtk_pass. After the web and default branches the
			// flag stays false, so the first licensed call later runs LicenseHelper.L.
			if (IEngineAccess.R()) {
				rtk_pass = true;
			}
			else if (rtk != null) {
				// A key passed to the constructor is kept in rtk, so the RuntimeLicense getter
				// returns it without calling LicenseHelper.b.
				this.rtk = rtk;
				LicenseHelper.L(11, typeof(Ipport), rtk);
				rtk_pass = true;
			}
			else if (GetHttpContext() != null &&
				(LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime)
			)
			{
					// CurrentContext is process-wide, so this lock keeps two Ipport constructors
					// from swapping and restoring it at the same time.
					lock(typeof(LicenseManager)) {
					// The caller's context is kept so the finally block can put it back whatever
					// Validate does.
					LicenseContext savedLicense = LicenseManager.CurrentContext;
					try {
						LicenseManager.CurrentContext = new RuntimeLicenseContext();
						// LockContext stops other code from replacing CurrentContext until
						// UnlockContext is called with the same static lock object.
						LicenseManager.LockContext(licenseManagerLock);
						// The returned license is not kept and any exception is swallowed, so a
						// failed validation here does not stop construction during a web request.
						LicenseManager.Validate(typeof(Ipport), this);
					}
					catch(Exception e) {}
					finally {
						// Unlock must come before the restore, because assigning CurrentContext
						// while it is locked throws.
						LicenseManager.UnlockContext(licenseManagerLock);
						LicenseManager.CurrentContext = savedLicense;
					}
				}
		}
			else {
		// Outside the web runtime case, Validate throws LicenseException if no license is granted,
		// so construction fails. A granted license is kept in lob until Dispose.
		lob = LicenseManager.Validate(typeof(Ipport), this);
	}
		#endregion
		}

		/// <summary>
		/// Shared by all instances so that UnlockContext is always given the same object that
		/// LockContext received.
		/// </summary>
		private static readonly object licenseManagerLock = new object();

		private static object httpCtx = null;

		/// <summary>
		/// Returns httpCtx when set, otherwise the current request's context; any exception while
		/// looking it up gives null. A null result makes the constructor skip the web licensing
		/// branch.
		/// </summary>
		private static object GetHttpContext() {
			try {
				return httpCtx == null ? GetHttpContextBase() : httpCtx;
			}
			catch (Exception e) {
				return null;
			}
		}

		/// <summary>
		/// Because System.Web.HttpContext is referenced only in this separate method, a failure to
		/// resolve it arises at the call inside GetHttpContext's try block and becomes null there.
		/// </summary>
		private static object GetHttpContextBase() {
			return System.Web.HttpContext.Current;
		}

		/// <summary>
		/// Format slots: {0} is the control itself via ToString, {1} its ID and {2} the caption
		/// passed in Render.
		/// </summary>
		private static string aspxRenderTemplate = "<div style='display:inline-block;padding:4px;font:messagebox;color:buttontext;background-color:buttonface;border:solid 1px;border-color:buttonhighlight buttonshadow buttonshadow buttonhighlight;white-space:nowrap;'><b>{0}</b> - {1}<br/>{2}</div>";
		#endregion

		#region Control Support
	#region Constructors

		///<summary>Parameter-less license constructor.</summary>
		public Ipport(IContainer container) : this(container, null) {}

		///<summary>License constructor with key.</summary>
		public Ipport(string rtk) : this(null, rtk) {}

		///<summary>Initializes an instance of the class without container or license key.</summary>
		public Ipport() : this(null, null) {}

		#endregion

		/// <summary>
		/// Hidden from the property grid; the getter reads a cached or generated key, and the
		/// setter only changes the cache.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("IPPort")]
		[Description("Runtime license key (derived automatically from the development license).")]
		[Browsable(false)]
		[DefaultValue("")]
		public string RuntimeLicense {
			get {
				// A non-empty cached key wins, whether it came from the constructor, GetLicense or
				// the setter.
				if (rtk != null && rtk.Length > 0) return rtk;
				try {
				int error = 0;
			// A generated key is cached in rtk, so later reads skip LicenseHelper.b unless it
			// returned null or an empty string.
			rtk = LicenseHelper.b(11, typeof(Ipport), ref error);
				}
				catch(Exception e) {}
				// Callers never see null: a missing key reads as an empty string.
				return (rtk == null ? "" : rtk);
			}
			set {
			// Null or an empty string leaves the cached key untouched; use "-" to clear it.
			if (value != null && value.Length > 0) rtk = value;
			// "-" passes the first test and is stored briefly, then this line resets rtk to null.
			// The next get then regenerates the key.
			if (value == "-") rtk = null;
		}
		}

		/// <summary>
		/// lob is nulled so a second Dispose does not dispose it again; obj is disposed but the
		/// field keeps its reference.
		/// </summary>
		private void MyDispose() {
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			if (obj != null) obj.Dispose();
		}

		/// <summary>
		/// The finally block makes base.Dispose run even if disposing the license or engine throws.
		/// </summary>
		public override void Dispose() {
			try {
			MyDispose();
			} finally {
			base.Dispose();
		}
		}

		#endregion


		#region Runtime Licensing

		private String rtk;
		private Boolean rtk_pass;
		private System.ComponentModel.License lob;

		#endregion

		#region Control Support

		/// <summary>
		/// Output is written only when there is no current HTTP request, as on a design surface.
		/// During a live request the control renders nothing.
		/// </summary>
		protected override void Render(HtmlTextWriter output) {
			if(HttpContext.Current == null) {
				output.Write(string.Format(aspxRenderTemplate, this, ID, "IP*Works! V9 from Example Vendor - <a href='http://www.vendor.example/'>www.vendor.example</a>."));
			}
		}

		/// <summary>
		/// The getter returns a fixed build string, and the setter discards any value, so designer
		/// assignments have no effect.
		/// </summary>
		[DefaultValue("IP*Works! V9 - www.vendor.example")]
		[ParenthesizePropertyName(true)]
		[Description("Information about the component. Click to visit the product web page.")]
		[Editor(typeof(AboutIpportTypeEditor), typeof(UITypeEditor))]
		public string About {
			get {
				return "IP*Works! V9 [Build 6083]";
			}
			set {
			}
		}

		#endregion


		#region Properties

		/// <summary>
		/// Both accessors forward to obj; the object returned or assigned is whatever the engine
		/// holds as its lock.
		/// </summary>
		[Browsable(false)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object SyncRoot	{
			get {
				return obj.GetSyncRoot();
			}
			set {
				obj.SetSyncRoot(value);
			}
		}

		#endregion

		#region Events

		/// <summary>
		/// Each add and remove accessor below is marked Synchronized, which locks on this Ipport
		/// instance while the handler list changes.
		/// </summary>
		[Description("Fired immediately after a connection completes (or fails).")]
		public event OnConnectedHandler OnConnected {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { _OnConnected += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { _OnConnected -= value; }
		}

		[Description("Fired to indicate changes in connection state.")]
		public event OnConnectionStatusHandler OnConnectionStatus {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { _OnConnectionStatus += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { _OnConnectionStatus -= value; }
		}

		[Description("Fired when data (complete lines) comes in.")]
		public event OnDataInHandler OnDataIn {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { _OnDataIn += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { _OnDataIn -= value; }
		}

		[Description("Fired when a connection is closed.")]
		public event OnDisconnectedHandler OnDisconnected {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { _OnDisconnected += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { _OnDisconnected -= value; }
		}

		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { _OnError += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { _OnError -= value; }
		}

		[Description("Fired when IPPort is ready to send data.")]
		public event OnReadyToSendHandler OnReadyToSend {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { _OnReadyToSend += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { _OnReadyToSend -= value; }
		}

		/// <summary>
		/// Called by the engine. Arguments are built only when a handler is subscribed, and Charset
		/// is copied from the engine so the args can decode text.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnected(int statusCode, string description) {
			if (_OnConnected != null) {
				IpportConnectedEventArgs e = new IpportConnectedEventArgs();
				e.Charset = obj.GetCharset();
				e._StatusCode = statusCode;
				e._Description = description;
				try {
					_OnConnected(this, e);
				} catch (Exception e2) {
					// A handler exception becomes an EngineException with code -1, and its message
					// keeps the original text after the prefix.
					EngineException exception = new EngineException(e2, -1, "External application error: " + e2.Message);

					// OnError sees the failure first when subscribed; obj.d always receives it
					// whether or not OnError is handled.
					if (_OnError != null) {
						IpportErrorEventArgs e3 = new IpportErrorEventArgs();
						e3._ErrorCode = exception.e();
						e3._Description = exception.Message;
						_OnError(this, e3);
					}

					obj.d(exception);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnectionStatus(string connectionEvent, int statusCode, string description) {
			if (_OnConnectionStatus != null) {
				IpportConnectionStatusEventArgs e = new IpportConnectionStatusEventArgs();
				e.Charset = obj.GetCharset();
				e._ConnectionEvent = connectionEvent;
				e._StatusCode = statusCode;
				e._Description = description;
				try {
					_OnConnectionStatus(this, e);
				} catch (Exception e2) {
					EngineException exception = new EngineException(e2, -1, "External application error: " + e2.Message);

					if (_OnError != null) {
						IpportErrorEventArgs e3 = new IpportErrorEventArgs();
						e3._ErrorCode = exception.e();
						e3._Description = exception.Message;
						_OnError(this, e3);
					}

					obj.d(exception);
				}
			}
		}

		/// <summary>
		/// The received bytes go into the args as given; EOL is passed through from the engine
		/// alongside them.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDataIn(byte[] text, bool EOL) {
			if (_OnDataIn != null) {
				IpportDataInEventArgs e = new IpportDataInEventArgs();
				e.Charset = obj.GetCharset();
				e._TextB = text;
				e._EOL = EOL;
				try {
					_OnDataIn(this, e);
				} catch (Exception e2) {
					EngineException exception = new EngineException(e2, -1, "External application error: " + e2.Message);

					if (_OnError != null) {
						IpportErrorEventArgs e3 = new IpportErrorEventArgs();
						e3._ErrorCode = exception.e();
						e3._Description = exception.Message;
						_OnError(this, e3);
					}

					obj.d(exception);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDisconnected(int statusCode, string description) {
			if (_OnDisconnected != null) {
				IpportDisconnectedEventArgs e = new IpportDisconnectedEventArgs();
				e.Charset = obj.GetCharset();
				e._StatusCode = statusCode;
				e._Description = description;
				try {
					_OnDisconnected(this, e);
				} catch (Exception e2) {
					EngineException exception = new EngineException(e2, -1, "External application error: " + e2.Message);

					if (_OnError != null) {
						IpportErrorEventArgs e3 = new IpportErrorEventArgs();
						e3._ErrorCode = exception.e();
						e3._Description = exception.Message;
						_OnError(this, e3);
					}

					obj.d(exception);
				}
			}
		}

		/// <summary>
		/// A failing OnError handler is passed only to obj.d and is not raised through OnError
		/// again, so one bad handler cannot loop back into itself.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (_OnError != null) {
				IpportErrorEventArgs e = new IpportErrorEventArgs();
				e.Charset = obj.GetCharset();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					_OnError(this, e);
				} catch (Exception e2) {
					EngineException exception = new EngineException(e2, -1, "External application error: " + e2.Message);

					obj.d(exception);
				}
			}
		}

		/// <summary>
		/// Carries no data apart from Charset; handlers only learn that sending may proceed.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireReadyToSend() {
			if (_OnReadyToSend != null) {
				IpportReadyToSendEventArgs e = new IpportReadyToSendEventArgs();
				e.Charset = obj.GetCharset();
				try {
					_OnReadyToSend(this, e);
				} catch (Exception e2) {
					EngineException exception = new EngineException(e2, -1, "External application error: " + e2.Message);

					if (_OnError != null) {
						IpportErrorEventArgs e3 = new IpportErrorEventArgs();
						e3._ErrorCode = exception.e();
						e3._Description = exception.Message;
						_OnError(this, e3);
					}

					obj.d(exception);
				}
			}
		}

		#endregion

		#region Public Properties

    /// <summary>A set of properties related to firewall access.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("IPPort")]
    [Description("A set of properties related to firewall access.")]
		[Browsable(true)]
    public Firewall Firewall
    {
      get { 

			try {
        // Each get builds a new Firewall around the engine's settings, so two reads return
        // different wrapper objects; null engine settings read as null.
        FirewallSettings temp = obj.GetFirewall();
				return (temp != null) ? new Firewall(temp) : null;
			}
			catch (EngineException ex) {
				throw new IPWorksIpportException(ex);
			} }
      set { 

			try { 
				// Assigning null passes null through; otherwise the wrapper's underlying settings
				// are handed to the engine.
				obj.SetFirewall((value != null) ? value.Unwrap() : null); 
			}
			catch (EngineException ex) {
				throw new IPWorksIpportException(ex);
			} }
    }
		/// <summary>
		/// The designer serializes Firewall only when the getter returns non-null. The check calls
		/// that getter, so it can throw IPWorksIpportException.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeFirewall() { return (Firewall != null); }

    /// <summary>Enables or disables data reception (the DataIn event).</summary>
		[Category("IPPort")]
    [Description("Enables or disables data reception (the DataIn event).")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(true)]
    public bool AcceptData
    {
      get { 

			try {
				return obj.GetAcceptData(); 
			}
			catch (EngineException ex) {
				throw new IPWorksIpportException(ex);
			} }
      set { 

			try {
				obj.SetAcceptData(value); 
			}
			catch (EngineException ex) {
				throw new IPWorksIpportException(ex);
			} }
    }

    /// <summary>The number of bytes actually sent after an assignment to DataToSend .</summary>
		[Category("IPPort")]
    [Description("The number of bytes actually sent after an assignment to DataToSend .")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[DefaultValue(0)]
    public int BytesSent
    {
      // Read-only; it reports the engine's count and has no setter.
      get { 

			try {
				return obj.GetBytesSent(); 
			}
			catch (EngineException ex) {
				throw new IPWorksIpportException(ex);
			} }
    }

    /// <summary>Triggers a connection or disconnection.</summary>
		[Category("IPPort")]
    [Description("Triggers a connection or disconnection.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(false)]
    public bool Connected
    {
      get { 

			try {
				return obj.NA(); 
			}
			catch (EngineException ex) {
				throw new IPWorksIpportException(ex);
			} }
      // Changing the connection state first settles the license once, like the public methods;
      // reading Connected does not.
      set { 
      // rtk may still be null here when the constructor took the web or default branch.
      if (!rtk_pass) {
        LicenseHelper.L(11, typeof(Ipport), rtk);
        rtk_pass = true;
      }

			try {
				obj.es(value); 
			}
			catch (EngineException ex) {
				throw new IPWorksIpportException(ex);
			} }
    }

    /// <summary>A string of data to be sent to the remote host.</summary>
		[Category("IPPort")]
    [Description("A string of data to be sent to the remote host.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public byte[] DataToSendB
    {
      get { 

			try {
				// The getter never reads back from the engine; it always returns a new empty
				// array, so this property works as write-only.
				return new byte[0]; 
			}
			catch (EngineException ex) {
				throw new IPWorksIpportException(ex);
			} }
      set { 

			try { 
				// The array is cloned, so changes the caller makes afterwards do not reach the
				// engine.
				obj.eD(value != null ? (byte[])value.Clone() : null); 
			}
			catch (EngineException ex) {
				throw new IPWorksIpportException(ex);
			} }
    }

    /// <summary>A string of data to be sent to the remote host.</summary>
		[Category("IPPort")]
    [Description("A string of data to be sent to the remote host.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
    public string DataToSend
    {
      get { 

			try {
				// Reads always return an empty string, like DataToSendB.
				return ""; 
			}
			catch (EngineException ex) {
				throw new IPWorksIpportException(ex);
			} }
      set { 

			try {
				// The text becomes bytes in the engine's current charset before the same eD call
				// that DataToSendB and Send use.
				obj.eD(TextDecoder.Encode(value, obj.GetCharset())); 
			}
			catch (EngineException ex) {
				throw new IPWorksIpportException(ex);
			} }
    }
    /// <summary>
    /// Only the slice from offset spanning length bytes is sent; BufferUtil.V performs the
    /// copy and any range checks.
    /// </summary>
    public void SetDataToSend(Byte[] value, int offset, int length) {
			try {
				// Only the copied range reaches eD, so the caller's array is not held by the
				// engine.
				obj.eD(BufferUtil.CopyRange(value, offset, length));
			}
			catch (EngineException ex) {
				throw new IPWorksIpportException(ex);
			}
    }

    /// <summary>Used to break the incoming data stream into chunks separated by EOL.</summary>
		[Category("IPPort")]
    [Description("Used to break the incoming data stream into chunks separated by EOL.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public byte[] EOLB
    {
      get { 

			try {
				// The array comes from obj.GetEOL without the clone the setter makes.
				return obj.GetEOL(); 
			}
			catch (EngineException ex) {
				throw new IPWorksIpportException(ex);
			} }
      set { 

			try { 
				// Cloned on the way in, as DataToSendB does.
				obj.eY(value != null ? (byte[])value.Clone() : null); 
			}
			catch (EngineException ex) {
				throw new IPWorksIpportException(ex);
			} }
    }

    /// <summary>Used to break the incoming data stream into chunks separated by EOL.</summary>
		[Category("IPPort")]
    [Description("Used to break the incoming data stream into chunks separated by EOL.")]
		[Browsable(true)]
    [DefaultValue("")]
    public string EOL
    {
      get { 

			try {
				// EOL as text depends on the charset at the time of reading, so a charset change
				// alters how existing EOL bytes decode.
				return TextDecoder.Decode(obj.GetEOL(), obj.GetCharset()); 
			}
			catch (EngineException ex) {
				throw new IPWorksIpportException(ex);
			} }
      set { 

			try {
				// Encoded with the current charset, so the stored EOL bytes depend on the charset
				// at the moment of assignment.
				obj.eY(TextDecoder.Encode(value, obj.GetCharset())); 
			}
			catch (EngineException ex) {
				throw new IPWorksIpportException(ex);
			} }
    }
    public void SetEOL(Byte[] value, int offset, int length) {
			try {
				// Only the given slice becomes the EOL bytes, through the same eY call as the
				// other EOL setters.
				obj.eY(BufferUtil.CopyRange(value, offset, length));
			}
			catch (EngineException ex) {
				throw new IPWorksIpportException(ex);
			}
    }

    /// <summary>When True, KEEPALIVE packets are enabled (for long connections).</summary>
		[Category("IPPort")]
    [Description("When True, KEEPALIVE packets are enabled (for long connections).")]
		[Browsable(true)]
		[DefaultValue(false)]
    public bool KeepAlive
    {
      get { 

			try {
				return obj.GetKeepAlive(); 
			}
			catch (EngineException ex) {
				throw new IPWorksIpportException(ex);
			} }
      set { 

			try {
				obj.SetKeepAlive(value); 
			}
			catch (EngineException ex) {
				throw new IPWorksIpportException(ex);
			} }
    }

    /// <summary>When set to True, connections are terminated gracefully.</summary>
		[Category("IPPort")]
    [Description("When set to True, connections are terminated gracefully.")]
		[Browsable(true)]
		[DefaultValue(true)]
    public bool Linger
    {
      get { 

			try {
				return obj.GetLinger(); 
			}
			catch (EngineException ex) {
				throw new IPWorksIpportException(ex);
			} }
      set { 

			try {
				obj.SetLinger(value); 
			}
			catch (EngineException ex) {
				throw new IPWorksIpportException(ex);
			} }
    }

    /// <summary>The name of the local host or user-assigned IP interface through which connections are initiated or accepted.</summary>
		[Category("IPPort")]
    [Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
    public string LocalHost
    {
      get { 

			try {
				return obj.GetLocalHost(); 
			}
			catch (EngineException ex) {
				throw new IPWorksIpportException(ex);
			} }
      set { 

			try {
				obj.SetLocalHost(value); 
			}
			catch (EngineException ex) {
				throw new IPWorksIpportException(ex);
			} }
    }

    /// <summary>The TCP port in the local host where IPPort binds.</summary>
		[Category("IPPort")]
    [Description("The TCP port in the local host where IPPort binds.")]
		[Browsable(true)]
		[DefaultValue(0)]
    public int LocalPort
    {
      get { 

			try {
				return obj.GetLocalPort(); 
			}
			catch (EngineException ex) {
				throw new IPWorksIpportException(ex);
			} }
      set { 

			try {
				obj.SetLocalPort(value); 
			}
			catch (EngineException ex) {
				throw new IPWorksIpportException(ex);
			} }
    }

    /// <summary>The address of the remote host.  Domain names are resolved to IP addresses.</summary>
		[Category("IPPort")]
    [Description("The address of the remote host.  Domain names are resolved to IP addresses.")]
		[Browsable(true)]
		[DefaultValue("")]
    public string RemoteHost
    {
      get { 

			try {
				// RemoteHost and RemotePort read through obj.Nw and obj.Nr but write through
				// obj.ef and obj.eb.
				return obj.Nw(); 
			}
			catch (EngineException ex) {
				throw new IPWorksIpportException(ex);
			} }
      set { 

			try {
				obj.ef(value); 
			}
			catch (EngineException ex) {
				throw new IPWorksIpportException(ex);
			} }
    }

    /// <summary>The TCP port in the remote host.</summary>
		[Category("IPPort")]
    [Description("The TCP port in the remote host.")]
		[Browsable(true)]
		[DefaultValue(0)]
    public int RemotePort
    {
      get { 

			try {
				return obj.Nr(); 
			}
			catch (EngineException ex) {
				throw new IPWorksIpportException(ex);
			} }
      set { 

			try {
				obj.eb(value); 
			}
			catch (EngineException ex) {
				throw new IPWorksIpportException(ex);
			} }
    }

    /// <summary>Special mode for line-oriented protocols.</summary>
		[Category("IPPort")]
    [Description("Special mode for line-oriented protocols.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(false)]
    public bool SingleLineMode
    {
      get { 

			try {
				return obj.GetSingleLineMode(); 
			}
			catch (EngineException ex) {
				throw new IPWorksIpportException(ex);
			} }
      set { 

			try {
				// Written through obj.D and read through obj.GetSingleLineMode.
				obj.D(value); 
			}
			catch (EngineException ex) {
				throw new IPWorksIpportException(ex);
			} }
    }

    /// <summary>A timeout for the component.</summary>
		[Category("IPPort")]
    [Description("A timeout for the component.")]
		[Browsable(true)]
		[DefaultValue(60)]
    public int Timeout
    {
      get { 

			try {
				// Read through obj.q and written through obj.W, which the constructor calls with
				// 60.
				return obj.q(); 
			}
			catch (EngineException ex) {
				throw new IPWorksIpportException(ex);
			} }
      set { 

			try {
				obj.W(value); 
			}
			catch (EngineException ex) {
				throw new IPWorksIpportException(ex);
			} }
    }

		#endregion

		#region Public Methods

    /// <summary>Set properties related to the component.</summary>
    public string Config(string configurationString) {
      // The license check runs before the NodeID shortcut, so even a NodeID query settles the
      // license.
      if (!rtk_pass) {
        LicenseHelper.L(11, typeof(Ipport), rtk);
        rtk_pass = true;
      }
      // The comparison is exact and case-sensitive; only "NodeID" is answered by NodeIdProvider,
      // and every other string goes to the engine.
      if (configurationString == "NodeID") {
        return NodeIdProvider.GetNodeId();
      }
			try {
	  return obj.Config(configurationString); 
			}
			catch (EngineException ex) {
				throw new IPWorksIpportException(ex);
			}
    }

    /// <summary>Connects to a remote host.</summary>
    public void Connect(string host, int port) {
      if (!rtk_pass) {
        LicenseHelper.L(11, typeof(Ipport), rtk);
        rtk_pass = true;
      }

			try {
      // Connect's host and port are passed straight to the engine, separately from the RemoteHost
      // and RemotePort properties.
      obj.Connect(host, port);
			}
			catch (EngineException ex) {
				throw new IPWorksIpportException(ex);
			} }

    /// <summary>Disconnects from the remote host.</summary>
    public void Disconnect() {
      if (!rtk_pass) {
        LicenseHelper.L(11, typeof(Ipport), rtk);
        rtk_pass = true;
      }

			try {
      obj.Disconnect();
			}
			catch (EngineException ex) {
				throw new IPWorksIpportException(ex);
			} }

    /// <summary>Processes events from the internal message queue.</summary>
    public void DoEvents() {
      if (!rtk_pass) {
        LicenseHelper.L(11, typeof(Ipport), rtk);
        rtk_pass = true;
      }

			try {
      obj.DoEvents();
			}
			catch (EngineException ex) {
				throw new IPWorksIpportException(ex);
			} }

    /// <summary>Reads a line from the internal buffer.</summary>
    public string GetLine() {
      if (!rtk_pass) {
        LicenseHelper.L(11, typeof(Ipport), rtk);
        rtk_pass = true;
      }

			try {
	  // The engine's line is returned as is, and engine errors surface as IPWorksIpportException.
	  return obj.GetLine(); 
			}
			catch (EngineException ex) {
				throw new IPWorksIpportException(ex);
			} }

    /// <summary>Interrupts the current method.</summary>
    public void Interrupt() {
      if (!rtk_pass) {
        LicenseHelper.L(11, typeof(Ipport), rtk);
        rtk_pass = true;
      }

			try {
      obj.Interrupt();
			}
			catch (EngineException ex) {
				throw new IPWorksIpportException(ex);
			} }

    /// <summary>Sends data to the remote host.</summary>
    public void Send(byte[] text) {
      if (!rtk_pass) {
        LicenseHelper.L(11, typeof(Ipport), rtk);
        rtk_pass = true;
      }

			try {
      // The array goes to eD as given, without the clone the DataToSendB setter makes.
      obj.eD(text);
			}
			catch (EngineException ex) {
				throw new IPWorksIpportException(ex);
			} }

    /// <summary>Sends a file to the remote host.</summary>
    public void SendFile(string fileName) {
      if (!rtk_pass) {
        LicenseHelper.L(11, typeof(Ipport), rtk);
        rtk_pass = true;
      }

			try {
      // The file name is passed unchanged; any engine failure opening or sending it comes back as
      // IPWorksIpportException.
      obj.SendFile(fileName);
			}
			catch (EngineException ex) {
				throw new IPWorksIpportException(ex);
			} }

    /// <summary>Sends a text string to the remote host.</summary>
    public void SendLine(string text) {
      if (!rtk_pass) {
        LicenseHelper.L(11, typeof(Ipport), rtk);
        rtk_pass = true;
      }

			try {
      obj.SendLine(text);
			}
			catch (EngineException ex) {
				throw new IPWorksIpportException(ex);
			} }

    /// <summary>Sets the stream that receives incoming data.</summary>
    public void SetReceiveStream(Stream receiveStream) {
      if (!rtk_pass) {
        LicenseHelper.L(11, typeof(Ipport), rtk);
        rtk_pass = true;
      }

			try {
      // Any Stream converts to the engine's MessageStream, which writes through it. The same
      // holds for SetSendStream.
      obj.SetReceiveStream((MessageStream)receiveStream);
			}
			catch (EngineException ex) {
				throw new IPWorksIpportException(ex);
			} }

    /// <summary>Sets the stream whose data is sent to the remote host.</summary>
    public void SetSendStream(Stream sendStream) {
      if (!rtk_pass) {
        LicenseHelper.L(11, typeof(Ipport), rtk);
        rtk_pass = true;
      }

			try {
      // Converted to MessageStream, as in SetReceiveStream.
      obj.SetSendStream((MessageStream)sendStream);
			}
			catch (EngineException ex) {
				throw new IPWorksIpportException(ex);
			} }

		#endregion

		#region Private Members

		/// <summary>
		/// Created in the constructor. Every property, method and Fire* method forwards to it, and
		/// Dispose releases it.
		/// </summary>
		private ISyncRootSetter obj;
		/// <summary>
		/// Default lock object passed to the engine at construction.
		/// </summary>
		private System.Object syncObj;
		#region Event Handlers

		/// <summary>
		/// Backing delegates for the public events. The Fire* methods test and invoke these fields
		/// directly.
		/// </summary>
		private OnConnectedHandler _OnConnected;
		private OnConnectionStatusHandler _OnConnectionStatus;
		private OnDataInHandler _OnDataIn;
		private OnDisconnectedHandler _OnDisconnected;
		private OnErrorHandler _OnError;
		private OnReadyToSendHandler _OnReadyToSend;

		#endregion

		#endregion
	}

	

	#region EventArg Classes

	[ComVisible(false)]
	public class AboutIpportTypeEditor : TypeEditorBase {
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
			// Passes the same number 11 that the licensing calls use, together with the designer's
			// context, provider and current value, to the inherited p.
			return p(11, context, provider, value);
		}
	}
	#region Exception

	/// <summary>
	/// Serializable, so the protected constructor and GetObjectData below carry its state across
	/// serialization.
	/// </summary>
	[Serializable]
	public class IPWorksJsonException : IPWorksException {
		public IPWorksJsonException() {}

		public IPWorksJsonException(string msg) : base(msg) {}

		public IPWorksJsonException(String msg, Exception e) : base(msg, e) { }

		/// <summary>
		/// The deserialization constructor hands everything to the base type; no extra fields are
		/// restored here.
		/// </summary>
		protected IPWorksJsonException(SerializationInfo info, StreamingContext context)
		: base(info, context) {}

		/// <summary>
		/// Requires serialization-formatter permission from callers and adds nothing beyond the
		/// base type's data.
		/// </summary>
		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context) {
			base.GetObjectData(info, context);
		}


		/// <summary>
		/// Internal, so only code in this assembly can wrap an EngineException in this type.
		/// </summary>
		internal IPWorksJsonException(EngineException e) : base (e) { }
	}

	#endregion

	#endregion
}
