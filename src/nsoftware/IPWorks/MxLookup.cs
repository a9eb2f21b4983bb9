using nsoftware.IPWorks;

using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing.Design;
using System.Security;                             
using System.Runtime.InteropServices;              

namespace nsoftware.IPWorks
{
	/// <summary>IPWorks MxLookup Class.</summary>
	[LicenseProviderAttribute(typeof(MxExtraValues)), DefaultEvent("OnResponse")]
	public class MxLookup : System.Web.UI.Control, global::Xmpp.IQueryResponseEvents
	{
		/// <summary>
		/// Shared by every instance so that only code holding this object can unlock the
		/// LicenseManager context it locked during runtime validation.
		/// </summary>
		private static readonly object licenseManagerLock = new object();
		
		/// <summary>A delegate to fire an OnError event when an error occurs.</summary>
		/// <param name="e">An OnErrorEventArgs object containing the event data.</param>
		public delegate void OnErrorHandler(object sender, MxErrorEventArgs e);
		/// <summary>Fires for each mail server accepting email for the domain.</summary>
		/// <param name="e">An OnResponseEventArgs object containing the event data.</param>
		public delegate void OnResponseHandler(object sender, MxResponseEventArgs e);
		
		global::Xmpp.DnsClient obj;
		object syncObj;
		string rtk;
		System.ComponentModel.License lob;
		
			
			
			
		/// <summary>
		/// Null unless set elsewhere; when null the current ASP.NET request context is used.
		/// </summary>
		private static object httpCtx = null;
		
		private static object GetHttpContextBase() {
			
			return System.Web.HttpContext.Current;
			
			
		}
		
		/// <summary>
		/// Any exception from reading the context becomes null, so callers treat "cannot tell" the
		/// same as "not running in a request".
		/// </summary>
		private static object GetHttpContext() {
			try {
				return httpCtx ?? GetHttpContextBase();
			}
			catch { return null; }
		}
		//Overloaded constructors
		///<summary>Creates an instance of this class with a default container.</summary>
		public MxLookup() : this(null, null)
		{
			
		}
		
		///<summary>Creates an instance of this class with a default container and runtime license.</summary>
		public MxLookup(string rtk) : this(null, rtk)
		{
			
			
			


			
		}

		///<summary>Creates an instance of this class.</summary>
		/// <param name="container">An IContainer that represents the parent of this instance.</param>
		public MxLookup(System.ComponentModel.IContainer container) : this(container, null)
		{
		}



		///<summary>Creates an instance of this class with the given container and runtime license.</summary>
		bool rtk_pass = false;
		/// <summary>
		/// All other constructors delegate here. The engine is created first; the licence path then
		/// runs in order: engine-side pass, an explicit runtime key, the web runtime path, and only
		/// otherwise the standard LicenseManager check, which can throw.
		/// </summary>
		public MxLookup(System.ComponentModel.IContainer container, string rtk)
		{
			//This is required for the Windows.Forms Designer.
			if (container != null)
			    {
					container.Add(this);
				}

			try
			{
				syncObj = new object();
				// The engine receives this instance and the lock object so that it can raise
				// events back through FireError and FireResponse.
				obj = new global::Xmpp.DnsClient(this, syncObj);
				obj.W(60);
			}
			catch (global::Xmpp.EngineException e) {
				// An engine failure here is swallowed, leaving obj null; later property and method
				// calls on obj would then fail.
				;
			}
			if (global::Xmpp.IEngineAccess.R())
			{
				rtk_pass = true;
			}
			else if (rtk != null) {
				this.rtk = rtk;
				// An explicit key is checked once here, so later method calls skip the check.
				global::Xmpp.LicenseHelper.L(29, typeof(MxLookup), rtk);
				rtk_pass = true;
			}
			//If this component is being used in an ASP page, we have an extra check to make sure the
			//HttpContext is not null. If it is null, then this is likely an object that was created as part
			//of the GlobalAsax workaround, and we do not really know if they are trying to design in an ASP
			//environment that does design time validation or not, so just act as if they have a runtime
			//license to avoid causing licensing errors.
			else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode ==
			   System.ComponentModel.LicenseUsageMode.Runtime)
			{
				// The static CurrentContext is swapped for the whole process, so the swap and the
				// restore must run under one lock to keep other threads from seeing the temporary
				// context.
				lock(typeof(System.ComponentModel.LicenseManager)) {
					var currentContext = System.ComponentModel.LicenseManager.CurrentContext;
					try {
						// The context is replaced before LockContext, because a locked context
						// cannot be changed until it is unlocked with the same object.
						System.ComponentModel.LicenseManager.CurrentContext = new global::Xmpp.RuntimeLicenseContext();
						System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
						System.ComponentModel.LicenseManager.Validate(typeof(MxLookup), this);
					} catch (Exception) {
						
					} finally {
						// Unlock must come before the restore, or assigning CurrentContext would
						// be refused while it is still locked.
						System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
						System.ComponentModel.LicenseManager.CurrentContext = currentContext;
					}
				}
			} else {
				// The returned licence is kept so that MyDispose can release it.
				lob = System.ComponentModel.LicenseManager.Validate(typeof(MxLookup), this);
			}
		}
		
		///<summary>Releases unmanaged and optionally managed resources</summary>
		private void MyDispose()
		{
			// lob is cleared after disposal so a second call does not dispose it again.
			if (lob != null)
			{
				lob.Dispose();
				lob = null;
			}

			if (obj != null) obj.Dispose();
		}

		/// <summary>Runtime license key (derived automatically from the development license).</summary>
		[DefaultValue(""), Category("MX"), Description("Runtime license key (derived automatically from the development license)."), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public string RuntimeLicense {
			get {
				// A key that is already held wins; derivation is tried only when rtk is null or
				// empty.
				if (rtk != null && rtk.Length > 0) return rtk;
				
				
				try
				{
					int rtkType = 0;
					rtk = global::Xmpp.LicenseHelper.b(29, typeof(MxLookup), ref rtkType);
				}
				catch(Exception) {
				}
				// If derivation throws or yields nothing, callers get an empty string, never null.
				return rtk ?? "";
				
			}
			set {
				// Null or empty values are ignored rather than clearing the key; "-" is the only
				// value that clears it.
				if (value != null && value.Length > 0) rtk = value;
				if (value == "-") rtk = null;
			}
		}
		
		
		
		/// <summary>Unmanaged resource clean-up code.</summary>
		public override void Dispose()
		{
			try
			{
				// base.Dispose runs even if releasing the licence or engine throws.
				MyDispose();
			}
			finally
			{
				base.Dispose();
			}
		}
		
		// Gives the visual indication that this control is a custom server control for ASP.NET.
		const string aspxRenderTemplate = "<div style='display:inline-block;padding:4px;font:messagebox;color:buttontext;background-color:buttonface;border:solid 1px;border-color:buttonhighlight buttonshadow buttonshadow buttonhighlight;white-space:nowrap;'><b>{0}</b> - {1}<br/>{2}</div>";

		// Gives the visual indication that this control is a custom server control for ASP.NET.
		protected override void Render(System.Web.UI.HtmlTextWriter output) {
			// The placeholder box is drawn only when there is no request context, so live pages
			// render nothing for this control.
			if (System.Web.HttpContext.Current == null) {
				output.Write(String.Format(aspxRenderTemplate, this, this.ID, "IP*Works! V9 from Component Vendor - <a href='http://www.vendor.example/'>www.vendor.example</a>."));
			}
		}
		

		///<summary>Information about the component.  Click to visit the product web page.</summary>
		[DefaultValue("IP*Works! V9 - www.vendor.example"), Description("Information about the component. Click to visit the product web page."), Editor(typeof(AboutMxTypeEditor), typeof(System.Drawing.Design.UITypeEditor)), ParenthesizePropertyName(true)]
		public string About {
			get { return "IP*Works! V9 [Build 6083]"; }
			// Assignments are accepted and discarded so designers can serialize the property
			// without error.
			set {



			}
		}
		
	    //************* Events ****************************	
		
		
		/// <summary><para>Information about errors during data delivery.</para></summary>
		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError;
		
		
			
		/// <summary><para>Fired for each MailServer accepting email for the domain.</para></summary>
		[Description("Fired for each MailServer accepting email for the domain.")]
		public event OnResponseHandler OnResponse;
		
		/// <summary>Gets or sets an object that can be used to synchronize access to this component.</summary>
		[Browsable(false), Description("Gets or sets an object that can be used to synchronize access to this component."), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object SyncRoot	  
		{
			// Delegates to the engine, so it throws if engine creation failed in the constructor.
			get { return obj.GetSyncRoot(); }
			set { obj.SetSyncRoot(value); }
		}//property SyncRoot
		
//************* Events Raising Code ************************************
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			// With no handler attached, errors are dropped silently.
			if(OnError != null) {
				MxErrorEventArgs e = new MxErrorEventArgs();
				e.Charset = obj.GetCharset();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					OnError(this,e);
				}
				catch (Exception exc) {
					global::Xmpp.EngineException ex = new global::Xmpp.EngineException(exc, -1,
						"External application error: " + exc.Message);
					obj.d(ex);				
				}
			}
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireResponse(int requestId, string domain, string mailServer, int precedence, int timeToLive, int statusCode, string description, bool authoritative) {
			if(OnResponse != null) {
                
				MxResponseEventArgs e = new MxResponseEventArgs();
				e.Charset = obj.GetCharset();
				e._RequestId = requestId;
				e._Domain = domain;
				e._MailServer = mailServer;
				e._Precedence = precedence;
				e._TimeToLive = timeToLive;
				e._StatusCode = statusCode;
				e._Description = description;
				e._Authoritative = authoritative;
				try {
					OnResponse(this,e);
				}
				catch (Exception exc) {
					global::Xmpp.EngineException ex = new global::Xmpp.EngineException(exc, -1, "External application error: " + exc.Message);
					if(OnError != null) {
						// Charset is not set on this error object, unlike in FireError.
						MxErrorEventArgs err = new MxErrorEventArgs();
						err._ErrorCode = ex.e();
						err._Description = ex.f();
						OnError(this,err);
					}
					obj.d(ex);
				}
            }
        }
			
		// *** properties ***
		
		/// <summary>The port where the DNS server is listening.</summary>

		[Category("MX"), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DefaultValue(53), Browsable(false), Description("The port where the DNS server is listening.")]
		public int DNSPort
		{
			get { 
				// The engine's GetTimeout and SetTimeout read and set its remote port, the DNS port.
				try { return obj.GetTimeout(); }
				catch(global::Xmpp.EngineException e) { throw new IPWorksMxException(e); }
			}
			set {
				try { obj.SetTimeout(value); }
				catch(global::Xmpp.EngineException e) { throw new IPWorksMxException(e); }
			}   
		}
			
		/// <summary>The address of the DNS server.</summary>

		[Category("MX"), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DefaultValue(""), Browsable(false), Description("The address of the DNS server.")]
		public string DNSServer
		{
			get { 
				try { return obj.GetDnsServer(); }
				catch(global::Xmpp.EngineException e) { throw new IPWorksMxException(e); }
			}
			set {
				try { obj.SetDnsServer(value); }
				catch(global::Xmpp.EngineException e) { throw new IPWorksMxException(e); }
			}   
		}
			
		/// <summary>The current status of the component.</summary>

		[Browsable(true), Category("MX"), DefaultValue(true), Description("The current status of the component."), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), ReadOnly(true)]
		public bool Idle
		{
			get {
				try { return obj.IsIdle(); }
				catch(global::Xmpp.EngineException e) { throw new IPWorksMxException(e); }
			}
			
		}
			
		/// <summary>The name of the local host or user-assigned IP interface through which connections are initiated or accepted.</summary>

		[Browsable(true), DefaultValue(""), Category("MX"), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
		public string LocalHost
		{
			get { 
				try { return obj.GetLocalHost(); }
				catch(global::Xmpp.EngineException e) { throw new IPWorksMxException(e); }
			}
			set {
				try { obj.SetLocalHost(value); }
				catch(global::Xmpp.EngineException e) { throw new IPWorksMxException(e); }
			}   
		}
			
		/// <summary>Mail server with lowest precedence value (lowest cost to reach).</summary>

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DefaultValue(""), Category("MX"), Browsable(true), ReadOnly(true), Description("Mail server with lowest precedence value (lowest cost to reach).")]
		public string MailServer
		{
			get {
				try { return obj.GetResult(); }
				catch(global::Xmpp.EngineException e) { throw new IPWorksMxException(e); }
			}
			
		}
			
		/// <summary>Identifies each request.</summary>

		[Category("MX"), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DefaultValue(0), Browsable(false), Description("Identifies each request.")]
		public int RequestId
		{
			get { 
				try { return obj.GetRequestId(); }
				catch(global::Xmpp.EngineException e) { throw new IPWorksMxException(e); }
			}
			set {
				try { obj.SetRequestId(value); }
				catch(global::Xmpp.EngineException e) { throw new IPWorksMxException(e); }
			}   
		}
			
		/// <summary>Status of the request is empty while in progress, 'OK' or error message upon completion.</summary>

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DefaultValue(""), Category("MX"), ReadOnly(true), Browsable(true), Description("Status of the request is empty while in progress, 'OK' or error message upon completion.")]
		public string Status
		{
			get {
				try { return obj.GetErrorMessage(); }
				catch(global::Xmpp.EngineException e) { throw new IPWorksMxException(e); }
			}
			
		}
			
		/// <summary>A timeout for the component.</summary>

		[Browsable(true), Category("MX"), DefaultValue(60), Description("A timeout for the component.")]
		public int Timeout
		{
			get { 
				try { return obj.q(); }
				catch(global::Xmpp.EngineException e) { throw new IPWorksMxException(e); }
			}
			set {
				try { obj.W(value); }
				catch(global::Xmpp.EngineException e) { throw new IPWorksMxException(e); }
			}   
		}
			
		//*************************** Methods Exposed ************************
		
		public string Config(string configurationString) {
			// Repeated before every public method: a licence that was not cleared in the
			// constructor is checked on first use, then the check is skipped.
			if (!rtk_pass) { global::Xmpp.LicenseHelper.L(29, typeof(MxLookup), rtk); rtk_pass = true; }
			// "NodeID" is answered directly and never reaches the engine.
			if (configurationString == "NodeID") { return global::Xmpp.NodeIdProvider.GetNodeId(); }
			try { return obj.Config(configurationString); }
			catch(global::Xmpp.EngineException e) { throw new IPWorksMxException(e); }
		}

		
		/// <summary>Processes events from the internal message queue.</summary>
		public void DoEvents() {
			if (!rtk_pass) { global::Xmpp.LicenseHelper.L(29, typeof(MxLookup), rtk); rtk_pass = true; }
			try { obj.DoEvents(); }
			catch(global::Xmpp.EngineException e) { throw new IPWorksMxException(e); }
		}
				
		/// <summary>Interrupt the current method.</summary>
		public void Interrupt() {
			if (!rtk_pass) { global::Xmpp.LicenseHelper.L(29, typeof(MxLookup), rtk); rtk_pass = true; }
			try { obj.Interrupt(); }
			catch(global::Xmpp.EngineException e) { throw new IPWorksMxException(e); }
		}
				
		/// <summary>Looks up the mail servers for the domain of the specified email address.</summary>
		/// <remarks>
		/// Results are provided through the OnResponse event.
		/// </remarks>
		public void Resolve(string emailAddress) {
			if (!rtk_pass) { global::Xmpp.LicenseHelper.L(29, typeof(MxLookup), rtk); rtk_pass = true; }
			// Results arrive through OnResponse; MailServer and Status reflect the outcome.
			try { obj.Query(emailAddress); }
			catch(global::Xmpp.EngineException e) { throw new IPWorksMxException(e); }
		}
				
	}  // End of MxLookup class.


	
	
	
	
	/// <summary>
	/// Licence provider for MxLookup. At runtime it prefers a saved key from the context; otherwise
	/// it derives a key and saves it, and in both cases it returns a licence object rather than
	/// failing.
	/// </summary>
	internal sealed class MxExtraValues : LicenseProvider
	{
		public override License GetLicense(LicenseContext context, Type type, Object instance, bool allowExceptions)		
		{
			int[] rtkLType = new int[1];
		
			string st;
			global::Xmpp.ComponentLicense license = null;
			
			// With no context there is no licence; LicenseManager treats null as not licensed.
			if( null == context )
			   return null;
			   
			if(context.UsageMode == LicenseUsageMode.Runtime) {
				
				st = null;
				try {
				    st = context.GetSavedLicenseKey(type, null);
				}
				catch (SecurityException) {
				}
				catch (UriFormatException) {
				}
				
	
				if(st != null) {
					// The key gets a trailing NUL before encoding with the system default code
					// page.
					license = new global::Xmpp.ComponentLicense(System.Text.Encoding.Default.GetBytes(st + "\0"));
					MxLookup c = (MxLookup)instance;
					// The instance must be an MxLookup; any other type throws
					// InvalidCastException.
					c.RuntimeLicense = st;
				}
				

				if(license != null)	{
					return license;
				}
				
			}
			
			
			
			// Reached at design time, or at runtime when no saved key exists.
			if (license == null) {
				
				st = null;
				try {
				    st = global::Xmpp.LicenseHelper.b(29,type, ref rtkLType[0]);
				}
				catch (Exception) {
				}
				
				if(st != null) {
					context.SetSavedLicenseKey(type,st);
				}
			}
			
			// Returned even when no key was found, so this provider itself never rejects.
			return new global::Xmpp.ComponentLicense(null);
		}
	}
	
//************* UITypeEditor for AboutMx ************************
	[ComVisible(false)]
	public class AboutMxTypeEditor: global::Xmpp.TypeEditorBase {
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
			// Id 29 identifies the MX component, the same id the licence calls use.
			return p(29, context, provider, value);
		}
	}
}
