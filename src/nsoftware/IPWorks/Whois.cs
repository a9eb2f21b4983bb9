/*
 * Whois is a web control that forwards all of its work to a WhoisClient engine, which it builds
 * with a private lock object and calls back through the Fire methods. The constructor settles
 * licensing by one of four paths and sets rtk_pass on two of them. When rtk_pass is false, Config,
 * DoEvents, Interrupt and Query first call LicenseHelper.L with rtk and then set the flag. Most
 * properties and methods catch EngineException and rethrow it as IPWorksWhoisException. A handler
 * that throws inside a Fire method is reported to OnError handlers and then handed to the engine's
 * d.
 */
using System;
using System.Text;
using System.Data;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Xmpp;


namespace nsoftware.IPWorks
{
	/// <summary>
	/// Most members of Whois that call the engine rethrow EngineException as this type, using the
	/// internal constructor below.
	/// </summary>
	[Serializable()]
    public class IPWorksWhoisException : IPWorksException
	{
		public IPWorksWhoisException() : base() { }
		public IPWorksWhoisException(string msg) : base(msg) { }
		public IPWorksWhoisException(string msg, Exception e) : base(msg, e) { }
	    protected IPWorksWhoisException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
	    /// <summary>
	    /// GetObjectData adds nothing of its own; it demands serialization-formatter permission and
	    /// then defers to the base class.
	    /// </summary>
	    [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter=true)]
		public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) { base.GetObjectData(info, context);}
		internal IPWorksWhoisException(EngineException e) : base(e) { }
	}

	/// <summary>
	/// Each args class is filled by the matching Fire method through its internal fields, so
	/// handlers see read-only values.
	/// </summary>
	public class WhoisConnectedEventArgs : EventArgs
	{
		/// <summary>
		/// Charset is copied from the engine when the event fires, but no public member of this
		/// class reads it.
		/// </summary>
		internal string Charset = null;
		public int StatusCode
		{ get { return _StatusCode; } }
		internal int _StatusCode = 0;
		public string Description
		{ get { return _Description; } }
		internal string _Description = null;
		public WhoisConnectedEventArgs()
		{
		}
	}

	/// <summary>
	/// ConnectionEvent carries whatever string the engine passes to FireConnectionStatus, together
	/// with its status code and description.
	/// </summary>
	public class WhoisConnectionStatusEventArgs : EventArgs
	{
		internal string Charset = null;
		public string ConnectionEvent
		{ get { return _ConnectionEvent; } }
		internal string _ConnectionEvent = null;
		public int StatusCode
		{ get { return _StatusCode; } }
		internal int _StatusCode = 0;
		public string Description
		{ get { return _Description; } }
		internal string _Description = null;
		public WhoisConnectionStatusEventArgs()
		{
		}
	}

	public class WhoisDisconnectedEventArgs : EventArgs
	{
		internal string Charset = null;
		public int StatusCode
		{ get { return _StatusCode; } }
		internal int _StatusCode = 0;
		public string Description
		{ get { return _Description; } }
		internal string _Description = null;
		public WhoisDisconnectedEventArgs()
		{
		}
	}

	/// <summary>
	/// FireError fills these args with Charset. The args built inside the other Fire methods' catch
	/// blocks leave Charset null.
	/// </summary>
	public class WhoisErrorEventArgs : EventArgs
	{
		internal string Charset = null;
		public int ErrorCode
		{ get { return _ErrorCode; } }
		internal int _ErrorCode = 0;
		public string Description
		{ get { return _Description; } }
		internal string _Description = null;
		public WhoisErrorEventArgs()
		{
		}
	}
}

namespace nsoftware.IPWorks
{
	/// <summary>
	/// This provider follows the same flow as the Webupload one, but it uses 53 and casts the
	/// instance to Whois.
	/// </summary>
	internal sealed class WhoisExtraValues : LicenseProvider
	{
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
		{
			int dt = 0; ComponentLicense l = null; string ks;
			if (context == null)return null;
			if (context.UsageMode == LicenseUsageMode.Runtime)
			{
				ks = null;
				try {ks = context.GetSavedLicenseKey(type, null);} catch (System.Security.SecurityException) {} catch (UriFormatException) {}
				if (ks != null)
				{
					l = new ComponentLicense(System.Text.Encoding.Default.GetBytes(ks + "\0"));
					((Whois) instance).RuntimeLicense = ks;
				}
				if (l != null) return l;
			}
			if (l == null) 
			{											 
				ks = null;
				try {ks = LicenseHelper.b(53, type, ref dt);} catch (Exception) {}
				if (ks != null) context.SetSavedLicenseKey(type, ks);
			}
			return new ComponentLicense(null);
		}	
	}

    /// <summary>
    /// This attribute makes LicenseManager.Validate(typeof(Whois), ...) call
    /// WhoisExtraValues.GetLicense.
    /// </summary>
    [LicenseProvider(typeof(WhoisExtraValues))]
	[DefaultEvent("OnError")]
	public class Whois:
	System.Web.UI.Control
	,IConnectionErrorEvents
	{
		/// <summary>
		/// obj is the engine; it receives this control so that it can call the Fire methods, and it
		/// shares syncObj.
		/// </summary>
		private WhoisClient obj;
		private object syncObj;
		/// <summary>
		/// rtk is set by the string constructor, by the RuntimeLicense setter, or by the lookup in
		/// the RuntimeLicense getter.
		/// </summary>
		private string rtk;
		/// <summary>
		/// lob holds only the license from the final else branch of the constructor; MyDispose
		/// disposes it and clears it.
		/// </summary>
		private License lob;
		private OnConnectedHandler connectedHandlers;
		private OnConnectionStatusHandler connectionStatusHandlers;
		private OnDisconnectedHandler disconnectedHandlers;
		private OnErrorHandler errorHandlers;
		/// <summary>
		/// rtk_pass ensures that the lazy LicenseHelper.L call in the public methods runs at most
		/// once per instance.
		/// </summary>
		private bool rtk_pass = false;
		private static readonly object licenseManagerLock = new object();
		/// <summary>
		/// When httpCtx is non-null, GetHttpContext returns it in preference to
		/// HttpContext.Current.
		/// </summary>
		private static object httpCtx = null;
		/// <summary>
		/// The template's placeholders are {0} for the control itself, {1} for its ID and {2} for a
		/// text line. Render fills them.
		/// </summary>
		private static string aspxRenderTemplate = "<div style='display:inline-block;padding:4px;font:messagebox;color:buttontext;background-color:buttonface;border:solid 1px;border-color:buttonhighlight buttonshadow buttonshadow buttonhighlight;white-space:nowrap;'><b>{0}</b> - {1}<br/>{2}</div>";

		private static object GetHttpContextBase() { return System.Web.HttpContext.Current; }
		/// <summary>
		/// Any exception yields null, and a null result makes the constructor skip the web-runtime
		/// license branch.
		/// </summary>
		private static object GetHttpContext() { try { return httpCtx ?? GetHttpContextBase(); } catch { return null; } }

		public Whois() : this((IContainer)null, (string)null) { }
		public Whois(string rtk) : this((IContainer)null, rtk) { }
		public Whois(IContainer container) : this(container, (string)null) { }
		/// <summary>
		/// The engine is set up first, and an EngineException during setup is swallowed. Licensing
		/// then follows the first branch that applies: IEngineAccess.R() is true, a key is given, a
		/// web context exists at runtime, or else LicenseManager.Validate runs and its result is
		/// kept in lob.
		/// </summary>
		public Whois(IContainer container, string rtk)
		{
			if (container != null) container.Add(this);
			try
			{
				syncObj = new object();
				obj = new WhoisClient(this, syncObj);
				// These values match the DefaultValue attributes on DefaultServer and Server. W is
				// the call the Timeout setter makes, so 60 matches Timeout's default.
				obj.SetDefaultServer("whois.internic.net");
				obj.SetServer("");
				obj.W(60);
			}
			catch (EngineException) {}
			if (IEngineAccess.R()) rtk_pass = true;
			else if (rtk != null) { this.rtk = rtk; LicenseHelper.L(53, typeof(Whois), rtk); rtk_pass = true; }
			else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime)
			{
				// CurrentContext is process-wide, so it is swapped under a type lock and locked
				// with licenseManagerLock while Validate runs. The finally block unlocks it and
				// restores the saved context. Validate errors are swallowed and its license is not
				// kept, so rtk_pass stays false.
				lock (typeof(LicenseManager))
				{
					LicenseContext savedContext = LicenseManager.CurrentContext;
					try
					{
						try { LicenseManager.CurrentContext = new RuntimeLicenseContext(); LicenseManager.LockContext(licenseManagerLock); LicenseManager.Validate(typeof(Whois), this); }
						catch (Exception) {}
					}
					finally { LicenseManager.UnlockContext(licenseManagerLock); LicenseManager.CurrentContext = savedContext; }
				}
			}
			else lob = LicenseManager.Validate(typeof(Whois), this);
		}

		private void MyDispose()
		{
			// obj is disposed but not set to null, so a second Dispose calls obj.Dispose again.
			if (lob != null) { lob.Dispose(); lob = null; }
			if (obj != null) obj.Dispose();
		}

		/// <summary>
		/// base.Dispose runs even if MyDispose throws.
		/// </summary>
		public override void Dispose() { try { MyDispose(); } finally { base.Dispose(); } }

		protected override void Render(System.Web.UI.HtmlTextWriter output)
		{
			// Output is written only when there is no current HTTP request. During a request, this
			// control writes nothing.
			if (System.Web.HttpContext.Current == null) output.Write(string.Format(aspxRenderTemplate, this, ID, "IP*Works! V9 from /n software - <a href='http://www.nsoftware.example/'>www.nsoftware.example</a>."));
		}

     	[Browsable(false), DefaultValue(""), Category("Whois"), Description("Runtime license key (derived automatically from the development license)."), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
     	public string RuntimeLicense 
        {
	        // A cached non-empty key is returned as is. Otherwise the lookup runs on every read,
	        // its errors are swallowed, and null is reported as "".
	        get { if (rtk != null && rtk.Length > 0) return rtk; try{int dt = 0;rtk = LicenseHelper.b(53, typeof(Whois), ref dt);}catch(Exception){} return rtk == null ? "" : rtk;}
            // null and "" are ignored, so neither clears a stored key. "-" is first stored and
            // then reset to null, which lets the next get repeat the lookup.
            set { if (value != null && value.Length > 0) rtk = value; if (value == "-")rtk = null;}
        }
        
		[ParenthesizePropertyName(true), DefaultValue("IP*Works! V9 - www.nsoftware.example"), Description("Information about the component. Click to visit the product web page."), Editor(typeof(AboutWhoisTypeEditor), typeof(UITypeEditor))]
		public string About { get { return "IP*Works! V9 [Build 6083]"; } set { } }

		[Description("Fired immediately after a connection completes (or fails).")]
		public event OnConnectedHandler OnConnected 
			{ [MethodImpl(MethodImplOptions.Synchronized)]add{connectedHandlers += value;} [MethodImpl(MethodImplOptions.Synchronized)]remove{connectedHandlers -= value;} }
		public delegate void OnConnectedHandler(object sender, WhoisConnectedEventArgs e);

		[Description("Fired to indicate changes in connection state.")]
		public event OnConnectionStatusHandler OnConnectionStatus 
			{ [MethodImpl(MethodImplOptions.Synchronized)]add{connectionStatusHandlers += value;} [MethodImpl(MethodImplOptions.Synchronized)]remove{connectionStatusHandlers -= value;} }
		public delegate void OnConnectionStatusHandler(object sender, WhoisConnectionStatusEventArgs e);

		[Description("Fired when a connection is closed.")]
		public event OnDisconnectedHandler OnDisconnected 
			{ [MethodImpl(MethodImplOptions.Synchronized)]add{disconnectedHandlers += value;} [MethodImpl(MethodImplOptions.Synchronized)]remove{disconnectedHandlers -= value;} }
		public delegate void OnDisconnectedHandler(object sender, WhoisDisconnectedEventArgs e);

		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError 
			{ [MethodImpl(MethodImplOptions.Synchronized)]add{errorHandlers += value;} [MethodImpl(MethodImplOptions.Synchronized)]remove{errorHandlers -= value;} }
		public delegate void OnErrorHandler(object sender, WhoisErrorEventArgs e);

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public object SyncRoot { get { return obj.GetSyncRoot(); } set { obj.SetSyncRoot(value); } }

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnected(int statusCode, string description)
		{if (connectedHandlers != null){WhoisConnectedEventArgs e = new WhoisConnectedEventArgs();e.Charset = obj.GetCharset();e._StatusCode = statusCode;e._Description = description;try {connectedHandlers(this, e);}catch(Exception exc){EngineException x = new EngineException(exc, -1, "External application error: " + exc.Message);if (errorHandlers != null){WhoisErrorEventArgs ee = new WhoisErrorEventArgs();ee._ErrorCode = x.e();ee._Description = x.f();errorHandlers(this, ee);}obj.d(x);}}}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnectionStatus(string connectionEvent, int statusCode, string description)
		{if (connectionStatusHandlers != null){WhoisConnectionStatusEventArgs e = new WhoisConnectionStatusEventArgs();e.Charset = obj.GetCharset();e._ConnectionEvent = connectionEvent;e._StatusCode = statusCode;e._Description = description;try {connectionStatusHandlers(this, e);}catch(Exception exc){EngineException x = new EngineException(exc, -1, "External application error: " + exc.Message);if (errorHandlers != null){WhoisErrorEventArgs ee = new WhoisErrorEventArgs();ee._ErrorCode = x.e();ee._Description = x.f();errorHandlers(this, ee);}obj.d(x);}}}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDisconnected(int statusCode, string description)
		{if (disconnectedHandlers != null){WhoisDisconnectedEventArgs e = new WhoisDisconnectedEventArgs();e.Charset = obj.GetCharset();e._StatusCode = statusCode;e._Description = description;try {disconnectedHandlers(this, e);}catch(Exception exc){EngineException x = new EngineException(exc, -1, "External application error: " + exc.Message);if (errorHandlers != null){WhoisErrorEventArgs ee = new WhoisErrorEventArgs();ee._ErrorCode = x.e();ee._Description = x.f();errorHandlers(this, ee);}obj.d(x);}}}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description)
		{if (errorHandlers != null){WhoisErrorEventArgs e = new WhoisErrorEventArgs();e.Charset = obj.GetCharset();e._ErrorCode = errorCode;e._Description = description;try {errorHandlers(this, e);}catch(Exception exc){EngineException x = new EngineException(exc, -1, "External application error: " + exc.Message);obj.d(x);}}}

		[Category("Whois"), Browsable(true), Description("A set of properties related to firewall access."),DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public Firewall Firewall
		{ get { try{FirewallSettings p = obj.GetFirewall();return p != null ? new Firewall(p) : null;}catch (EngineException e){throw new IPWorksWhoisException(e);}} set {try{obj.SetFirewall(value != null ? value.Unwrap() : null);}catch (EngineException e){throw new IPWorksWhoisException(e);}} }
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeFirewall() { return this.Firewall != null; }

		[Category("Whois"), Browsable(true), Description("The default server from which to retrieve registrar information."),DefaultValue("whois.internic.net")]
		public string DefaultServer
		{ get { try{return obj.GetDefaultServer();}catch(EngineException e){throw new IPWorksWhoisException(e);}} set {try{obj.SetDefaultServer(value);}catch(EngineException e){throw new IPWorksWhoisException(e);}} }

		[Category("Whois"), Browsable(true), Description("The information that is returned by the Server ."),DefaultValue(""),ReadOnly(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string DomainInfo
		{ get { try{return obj.GetResult();}catch(EngineException e){throw new IPWorksWhoisException(e);}} }

		[Category("Whois"), Browsable(true), Description("The current status of the component."),DefaultValue(true),ReadOnly(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Idle
		{ get { try{return obj.IsIdle();}catch(EngineException e){throw new IPWorksWhoisException(e);}} }

		[Category("Whois"), Browsable(true), Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted."),DefaultValue(""), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string LocalHost
		{ get { try{return obj.GetLocalHost();}catch(EngineException e){throw new IPWorksWhoisException(e);}} set {try{obj.SetLocalHost(value);}catch(EngineException e){throw new IPWorksWhoisException(e);}} }

		[Category("Whois"), Browsable(true), Description("The server to request domain information from."),DefaultValue("")]
		public string Server
		{ get { try{return obj.GetServer();}catch(EngineException e){throw new IPWorksWhoisException(e);}} set {try{obj.SetServer(value);}catch(EngineException e){throw new IPWorksWhoisException(e);}} }

		[Category("Whois"), Browsable(false), Description("The server port for Whois (default 43).")
			,DefaultValue(43), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int ServerPort
		{ get { try{return obj.GetTimeout();}catch(EngineException e){throw new IPWorksWhoisException(e);}} set {try{obj.SetTimeout(value);}catch(EngineException e){throw new IPWorksWhoisException(e);}} }

		[Category("Whois"), Browsable(true), Description("A timeout for the component."),DefaultValue(60)]
		public int Timeout
		{ get { try{return obj.q();}catch(EngineException e){throw new IPWorksWhoisException(e);}} set {try{obj.W(value);}catch(EngineException e){throw new IPWorksWhoisException(e);}} }

		/// <summary>
		/// "NodeID" is answered locally without calling the engine. Any other string goes to the
		/// engine's Config through IEngineAccess.
		/// </summary>
		public string Config(string configurationString)
		{if (!rtk_pass){LicenseHelper.L(53, typeof(Whois), rtk);rtk_pass = true;}if (configurationString == "NodeID")return NodeIdProvider.GetNodeId();try{return ((IEngineAccess) obj).Config(configurationString);}catch(EngineException e){throw new IPWorksWhoisException(e);}}
		public void DoEvents()
		{if (!rtk_pass){LicenseHelper.L(53, typeof(Whois), rtk);rtk_pass = true;}try{obj.DoEvents();}catch(EngineException e){throw new IPWorksWhoisException(e);}}
		public void Interrupt()
		{if (!rtk_pass){LicenseHelper.L(53, typeof(Whois), rtk);rtk_pass = true;}try{obj.Interrupt();}catch(EngineException e){throw new IPWorksWhoisException(e);}}
		/// <summary>
		/// The domain is passed unchanged to the engine's Lookup, after the same one-time license
		/// step that Config uses.
		/// </summary>
		public void Query(string domain)
		{if (!rtk_pass){LicenseHelper.L(53, typeof(Whois), rtk);rtk_pass = true;}try{obj.Lookup(domain);}catch(EngineException e){throw new IPWorksWhoisException(e);}}
	}
}

namespace nsoftware.IPWorks
{
	[System.Runtime.InteropServices.ComVisible(false)]
	public class AboutWhoisTypeEditor : TypeEditorBase
	{
		/// <summary>
		/// This editor hands editing to the inherited p with 53, the same number the Whois license
		/// calls use.
		/// </summary>
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) { return p(53, context, provider, value);}
	}
}
