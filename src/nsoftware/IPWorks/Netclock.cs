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
	/// <summary>IPWorks Netclock Class.</summary>
	[DefaultEvent("OnError"), LicenseProviderAttribute(typeof(NetclockExtraValues))]
	public class Netclock : System.Web.UI.Control, global::Xmpp.IErrorEvents
	{
		/// <summary>
		/// Shared by every instance so that only code holding this object can unlock the
		/// LicenseManager context it locked.
		/// </summary>
		private static readonly object licenseManagerLock = new object();
		
		/// <summary>A delegate to fire an OnError event when an error occurs.</summary>
		/// <param name="e">An OnErrorEventArgs object containing the event data.</param>
		public delegate void OnErrorHandler(object sender, NetclockErrorEventArgs e);
		
		global::Xmpp.NistTimeClient obj;
		object syncObj;
		string rtk;
		System.ComponentModel.License lob;
		
			
			
			
		private static object httpCtx = null;
		
		private static object GetHttpContextBase() {
			
			return System.Web.HttpContext.Current;
			
			
		}
		
		private static object GetHttpContext() {
			try {
				return httpCtx ?? GetHttpContextBase();
			}
			catch { return null; }
		}
		//Overloaded constructors
		///<summary>Creates an instance of this class with a default container.</summary>
		public Netclock() : this(null, null)
		{
			
		}
		
		///<summary>Creates an instance of this class with a default container and runtime license.</summary>
		public Netclock(string rtk) : this(null, rtk)
		{
			
			
			


			
		}

		///<summary>Creates an instance of this class.</summary>
		/// <param name="container">An IContainer that represents the parent of this instance.</param>
		public Netclock(System.ComponentModel.IContainer container) : this(container, null)
		{
		}



		///<summary>Creates an instance of this class with the given container and runtime license.</summary>
		bool rtk_pass = false;
		/// <summary>
		/// All other constructors delegate here. The engine gets defaults of protocol 0, timeout 60
		/// and the NIST host before the licence checks run in the same order as in MxLookup.
		/// </summary>
		public Netclock(System.ComponentModel.IContainer container, string rtk)
		{
			//This is required for the Windows.Forms Designer.
			if (container != null)
			    {
					container.Add(this);
				}

			try
			{
				syncObj = new object();
				obj = new global::Xmpp.NistTimeClient(this, syncObj);
				obj.SetProtocol(0);
				obj.W(60);
				// Matches the TimeServer DefaultValue, so the designer sees the default as
				// unchanged.
				obj.SetHost("time.nist.gov");
			}
			catch (global::Xmpp.EngineException e) {
				// Swallowed; obj stays null and later calls on it fail.
				;
			}
			if (global::Xmpp.IEngineAccess.R())
			{
				rtk_pass = true;
			}
			else if (rtk != null) {
				this.rtk = rtk;
				// Id 43 is used for every Netclock licence call.
				global::Xmpp.LicenseHelper.L(43, typeof(Netclock), rtk);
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
				// The process-wide context swap and restore must happen under one lock so no other
				// thread sees the temporary context.
				lock(typeof(System.ComponentModel.LicenseManager)) {
					var currentContext = System.ComponentModel.LicenseManager.CurrentContext;
					try {
						System.ComponentModel.LicenseManager.CurrentContext = new global::Xmpp.RuntimeLicenseContext();
						// Locked after being replaced, because a locked context cannot be
						// reassigned.
						System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
						System.ComponentModel.LicenseManager.Validate(typeof(Netclock), this);
					} catch (Exception) {
						
					} finally {
						// Unlock first; reassigning a context that is still locked is refused.
						System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
						System.ComponentModel.LicenseManager.CurrentContext = currentContext;
					}
				}
			} else {
				// Kept so MyDispose can release it.
				lob = System.ComponentModel.LicenseManager.Validate(typeof(Netclock), this);
			}
		}
		
		///<summary>Releases unmanaged and optionally managed resources</summary>
		private void MyDispose()
		{
			// Cleared after disposal so a second call skips it.
			if (lob != null)
			{
				lob.Dispose();
				lob = null;
			}

			if (obj != null) obj.Dispose();
		}

		/// <summary>Runtime license key (derived automatically from the development license).</summary>
		[DefaultValue(""), Category("NetClock"), Browsable(false), Description("Runtime license key (derived automatically from the development license)."), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public string RuntimeLicense {
			get {
				// A held key wins; derivation is tried only when rtk is null or empty.
				if (rtk != null && rtk.Length > 0) return rtk;
				
				
				try
				{
					int rtkType = 0;
					rtk = global::Xmpp.LicenseHelper.b(43, typeof(Netclock), ref rtkType);
				}
				catch(Exception) {
				}
				// Never returns null.
				return rtk ?? "";
				
			}
			set {
				// Empty values are ignored; only "-" clears the key.
				if (value != null && value.Length > 0) rtk = value;
				if (value == "-") rtk = null;
			}
		}
		
		
		
		/// <summary>Unmanaged resource clean-up code.</summary>
		public override void Dispose()
		{
			try
			{
				// base.Dispose runs even if cleanup throws.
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
			// Drawn only at design time, when there is no request context.
			if (System.Web.HttpContext.Current == null) {
				output.Write(String.Format(aspxRenderTemplate, this, this.ID, "IP*Works! V9 from Component Vendor - <a href='http://www.vendor.example/'>www.vendor.example</a>."));
			}
		}

		///<summary>Information about the component.  Click to visit the product web page.</summary>
		[ParenthesizePropertyName(true), DefaultValue("IP*Works! V9 - www.vendor.example"), Description("Information about the component. Click to visit the product web page."), Editor(typeof(AboutNetclockTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public string About {
			get { return "IP*Works! V9 [Build 6083]"; }
			// Discards input so designer serialization works.
			set {



			}
		}
		
	    //************* Events ****************************	
		
		
		/// <summary><para>Information about errors during data delivery.</para></summary>
		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError;
		
		/// <summary>Gets or sets an object that can be used to synchronize access to this component.</summary>
		[Browsable(false), Description("Gets or sets an object that can be used to synchronize access to this component."), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object SyncRoot	  
		{
			get { return obj.GetSyncRoot(); }
			set { obj.SetSyncRoot(value); }
		}//property SyncRoot
		
//************* Events Raising Code ************************************
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			// Errors are dropped when no handler is attached.
			if(OnError != null) {
				NetclockErrorEventArgs e = new NetclockErrorEventArgs();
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
		
			
		// *** properties ***
		
		/// <summary>The current status of the component.</summary>

		[Browsable(true), ReadOnly(true), Category("NetClock"), DefaultValue(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Description("The current status of the component.")]
		public bool Idle
		{
			get {
				try { return obj.IsIdle(); }
				catch(global::Xmpp.EngineException e) { throw new IPWorksNetclockException(e); }
			}
			
		}
			
		/// <summary>The name of the local host or user-assigned IP interface through which connections are initiated or accepted.</summary>

		[Browsable(true), Category("NetClock"), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted."), DefaultValue("")]
		public string LocalHost
		{
			get { 
				try { return obj.GetLocalHost(); }
				catch(global::Xmpp.EngineException e) { throw new IPWorksNetclockException(e); }
			}
			set {
				try { obj.SetLocalHost(value); }
				catch(global::Xmpp.EngineException e) { throw new IPWorksNetclockException(e); }
			}   
		}
			
		/// <summary>The time returned by the TimeServer converted to local time.</summary>

		[DefaultValue(""), ReadOnly(true), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Category("NetClock"), Description("The time returned by the TimeServer converted to local time.")]
		public string LocalTime
		{
			get {
				try { return obj.GetLocalTime(); }
				catch(global::Xmpp.EngineException e) { throw new IPWorksNetclockException(e); }
			}
			
		}
			
		/// <summary>The protocol used by the component.</summary>

		[Browsable(true), Category("NetClock"), DefaultValue(NetclockProtocols.tpTime), Description("The protocol used by the component.")]
		public NetclockProtocols Protocol
		{
			get { 
				// The cast does not check the value, so an int with no enum member passes through
				// unchanged.
				try { return (NetclockProtocols) obj.GetProtocol(); }
				catch(global::Xmpp.EngineException e) { throw new IPWorksNetclockException(e); }
			}
			set {
				try { obj.SetProtocol((int) value); }
				catch(global::Xmpp.EngineException e) { throw new IPWorksNetclockException(e); }
			}   
		}
			
		/// <summary>The time returned by the TimeServer .</summary>

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DefaultValue(""), ReadOnly(true), Browsable(false), Category("NetClock"), Description("The time returned by the TimeServer .")]
		public string ServerTime
		{
			get {
				try { return obj.GetTimeText(); }
				catch(global::Xmpp.EngineException e) { throw new IPWorksNetclockException(e); }
			}
			
		}
			
		/// <summary>A timeout for the component.</summary>

		[Browsable(true), Category("NetClock"), DefaultValue(60), Description("A timeout for the component.")]
		public int Timeout
		{
			get { 
				try { return obj.q(); }
				catch(global::Xmpp.EngineException e) { throw new IPWorksNetclockException(e); }
			}
			set {
				try { obj.W(value); }
				catch(global::Xmpp.EngineException e) { throw new IPWorksNetclockException(e); }
			}   
		}
			
		/// <summary>The UDP port where the remote Time server is listening.</summary>

		[DefaultValue(37), Category("NetClock"), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Description("The UDP port where the remote Time server is listening.")]
		public int TimePort
		{
			get { 
				try { return obj.GetPort(); }
				catch(global::Xmpp.EngineException e) { throw new IPWorksNetclockException(e); }
			}
			set {
				try { obj.SetPort(value); }
				catch(global::Xmpp.EngineException e) { throw new IPWorksNetclockException(e); }
			}   
		}
			
		/// <summary>The time server from which to request the time.</summary>

		[DefaultValue("time.nist.gov"), Category("NetClock"), Browsable(true), Description("The time server from which to request the time.")]
		public string TimeServer
		{
			get { 
				try { return obj.GetHost(); }
				catch(global::Xmpp.EngineException e) { throw new IPWorksNetclockException(e); }
			}
			set {
				try { obj.SetHost(value); }
				catch(global::Xmpp.EngineException e) { throw new IPWorksNetclockException(e); }
			}   
		}
			
		//*************************** Methods Exposed ************************
		
		public string Config(string configurationString) {
			if (!rtk_pass) { global::Xmpp.LicenseHelper.L(43, typeof(Netclock), rtk); rtk_pass = true; }
			// "NodeID" is answered locally and never reaches the engine.
			if (configurationString == "NodeID") { return global::Xmpp.NodeIdProvider.GetNodeId(); }
			try { return obj.Config(configurationString); }
			catch(global::Xmpp.EngineException e) { throw new IPWorksNetclockException(e); }
		}

		
		/// <summary>Processes events from the internal message queue.</summary>
		public void DoEvents() {
			if (!rtk_pass) { global::Xmpp.LicenseHelper.L(43, typeof(Netclock), rtk); rtk_pass = true; }
			try { obj.DoEvents(); }
			catch(global::Xmpp.EngineException e) { throw new IPWorksNetclockException(e); }
		}
				
		/// <summary>Requests the time from the TimeServer at the TimePort and sets the system clock to it.</summary>
		public void GetAndSetTime() {
			if (!rtk_pass) { global::Xmpp.LicenseHelper.L(43, typeof(Netclock), rtk); rtk_pass = true; }
			// Also changes the local system clock, which normally needs OS privileges.
			try { obj.SetSystemClock(); }
			catch(global::Xmpp.EngineException e) { throw new IPWorksNetclockException(e); }
		}
				
		/// <summary>Requests the time from the TimeServer at the TimePort.</summary>
		public void GetTime() {
			if (!rtk_pass) { global::Xmpp.LicenseHelper.L(43, typeof(Netclock), rtk); rtk_pass = true; }
			try { obj.GetTime(); }
			catch(global::Xmpp.EngineException e) { throw new IPWorksNetclockException(e); }
		}
				
		/// <summary>Interrupt the current method.</summary>
		public void Interrupt() {
			if (!rtk_pass) { global::Xmpp.LicenseHelper.L(43, typeof(Netclock), rtk); rtk_pass = true; }
			try { obj.Interrupt(); }
			catch(global::Xmpp.EngineException e) { throw new IPWorksNetclockException(e); }
		}
				
	}  // End of Netclock class.

	
	
	
	
	/// <summary>
	/// Licence provider for Netclock; same flow as the MX provider, using id 43.
	/// </summary>
	internal sealed class NetclockExtraValues : LicenseProvider
	{
		public override License GetLicense(LicenseContext context, Type type, Object instance, bool allowExceptions)		
		{
			int[] rtkLType = new int[1];
		
			string st;
			global::Xmpp.ComponentLicense license = null;
			
			// A null context means not licensed.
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
					// NUL-terminated and encoded with the system default code page.
					license = new global::Xmpp.ComponentLicense(System.Text.Encoding.Default.GetBytes(st + "\0"));
					// Throws InvalidCastException if the instance is not a Netclock.
					Netclock c = (Netclock)instance;
					c.RuntimeLicense = st;
				}
				

				if(license != null)	{
					return license;
				}
				
			}
			
			
			
			if (license == null) {
				
				st = null;
				try {
				    st = global::Xmpp.LicenseHelper.b(43,type, ref rtkLType[0]);
				}
				catch (Exception) {
				}
				
				if(st != null) {
					context.SetSavedLicenseKey(type,st);
				}
			}
			
			// Always returns a licence object, so validation never fails here.
			return new global::Xmpp.ComponentLicense(null);
		}
	}
	
//************* UITypeEditor for AboutNetclock ************************
	[ComVisible(false)]
	public class AboutNetclockTypeEditor: global::Xmpp.TypeEditorBase {
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
			return p(43, context, provider, value);
		}
	}
}
