using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Security.Permissions;
using System.Runtime.CompilerServices;
using System.Web;
using System.Web.UI;
using Xmpp;

namespace nsoftware.IPWorks {
	/// <summary>
	/// Web Forms control that exposes the local machine's network adapter settings and host,
	/// address and service lookups. Each public method checks the license before it reaches the
	/// engine in obj. Engine failures always reach callers as IPWorksIpinfoException, never as
	/// EngineException.
	/// </summary>
	[LicenseProviderAttribute(typeof(IpinfoExtraValues))]
	[DefaultEventAttribute("OnRequestComplete")]
	public class Ipinfo : System.Web.UI.Control, IRequestEvents {
		/// <summary>
		/// Engine that does all the network work; every property and method forwards to it. It can
		/// stay null if its constructor throws EngineException, because that exception is
		/// swallowed.
		/// </summary>
		private NetworkInfoProvider obj;
		/// <summary>
		/// Created before the engine and handed to it, so the engine and SyncRoot start out sharing
		/// one lock object.
		/// </summary>
		private object syncObject;
		/// <summary>
		/// Key given to the constructor or through RuntimeLicense. Null means none has been set or
		/// derived yet.
		/// </summary>
		private string rtk;
		/// <summary>
		/// Set only on the design-time path, where LicenseManager.Validate returns a license. It is
		/// released in MyDispose.
		/// </summary>
		private License license;

		#region Http context
		/// <summary>Returns the current HTTP context.</summary>
		/// <remarks>Kept in its own method so that a failure only occurs when it is executed.</remarks>
		/// <returns>HttpContext.Current</returns>
		private static object GetHttpContextBase() {
			// This call is the only place System.Web is touched, so a failure to load it is caught
			// by GetHttpContext instead of breaking whatever calls it.
			return HttpContext.Current;
		}

		/// <summary>Cached HTTP context, if any.</summary>
		private static object httpCtx = null;
		
		/// <summary>Helper function which attempts to get the HttpContextBase</summary>
		/// <returns>An object or null if none was found</returns>
		private static object GetHttpContext() {
			try {
				// Any exception while reading the context returns null, so "no request" and
				// "context cannot be read" take the same licensing path.
				return httpCtx ?? GetHttpContextBase();
			} catch {
				return null;
			}
		}

		/// <summary>
		/// One token shared by all instances. LockContext and UnlockContext must receive the same
		/// object, or the unlock throws.
		/// </summary>
		private static readonly object licenseManagerLock = new object();
		/// <summary>
		/// Placeholders: {0} is the control itself (its ToString), {1} its ID, {2} the banner text.
		/// </summary>
		private static string aspxRenderTemplate = "<div style='display:inline-block;padding:4px;font:messagebox;color:buttontext;background-color:buttonface;border:solid 1px;border-color:buttonhighlight buttonshadow buttonshadow buttonhighlight;white-space:nowrap;'><b>{0}</b> - {1}<br/>{2}</div>";
		#endregion
		
		#region Constructors
		/// <summary>Creates a new instance of Ipinfo.</summary>
		public Ipinfo() : this(null, null) {
		}

		/// <summary>Creates a new instance of Ipinfo.</summary>
		/// <param name="rtk">A design-time license key.</param>
		public Ipinfo(string rtk) : this(null, rtk) {
		}

		/// <summary>Creates a new instance of Ipinfo.</summary>
		/// <param name="container">The IContainer instance to add this instance to.</param>
		public Ipinfo(IContainer container) : this(container, null) {
		}

		/// <summary>Creates a new instance of Ipinfo.</summary>
		/// <param name="container">The IContainer instance to add this instance to.</param>
		/// <param name="rtk">A design-time license key.</param>
		public Ipinfo(IContainer container, string rtk) {
			// Optional designer container; with null the control is simply not sited.
			if (container != null) {
				container.Add(this);
			}

			try {
				syncObject = new object();
				// The engine receives this control so it can call back through IRequestEvents
				// (FireError, FireRequestComplete).
				obj = new NetworkInfoProvider(this, syncObject);

				// Start on adapter 0 with no pending requests, which matches the DefaultValue(0)
				// on AdapterIndex and PendingRequests. If the engine rejects either call the error
				// is dropped here and shows up on first use instead.
				obj.SelectAdapter(0);
				obj.TrimRequests(0);
			}
			catch (EngineException) {
				
			}

			// Under Mono no key is checked at all, and every later method skips verification.
			if (IEngineAccess.IsMono()) { rtk_pass = true; }
			else if (rtk!=null) {
				this.rtk = rtk;
				// An explicit key is checked at once. rtk_pass is set only if LicenseHelper.L returns, so a
				// key that fails never marks the instance as licensed.
				LicenseHelper.L(15, typeof(Ipinfo), rtk);
				rtk_pass = true;
			} else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
				// LicenseManager.CurrentContext is process-wide. Locking on its type keeps
				// concurrent constructions from swapping contexts under each other.
				lock(typeof(LicenseManager)) {
					LicenseContext prevContext = LicenseManager.CurrentContext;
					try {
						// A fresh RuntimeLicenseContext makes Validate look up the runtime license
						// instead of whatever context the host installed. LockContext then stops
						// other code from replacing it mid-check.
						LicenseManager.CurrentContext = new RuntimeLicenseContext();
						LicenseManager.LockContext(licenseManagerLock);
						// The result is not kept and failures are swallowed. rtk_pass stays false,
						// so the first method call runs LicenseHelper.L instead.
						LicenseManager.Validate(typeof(Ipinfo), this);
					} catch(Exception) {
					} finally {
						// Unlock must come before the context is restored, because assigning
						// CurrentContext while it is locked throws.
						LicenseManager.UnlockContext(licenseManagerLock);
						LicenseManager.CurrentContext = prevContext; //restore previous context
					}
				}
			} else {
				// Design time or no web request: the returned license is kept so MyDispose can
				// release it.
				license = LicenseManager.Validate(typeof(Ipinfo), this);
			}
		}

		/// <summary>Tasks to be performed when control is disposed.</summary>
		private void MyDispose() {
			// Nulled after disposal so a second Dispose does not dispose the license twice.
			if (license != null) {
				license.Dispose();
				license = null;
			}
				
			// obj can be null when the constructor's engine setup failed.
			if (obj != null) obj.Dispose();
		}
		#endregion

		#region Runtime key handling
		/// <summary>
		/// Becomes true after the first successful license check. Every public method tests it, so
		/// verification runs at most once per instance once it passes.
		/// </summary>
		private bool rtk_pass = false;
		
		/// <summary>Runtime license key (derived automatically from the development license).</summary>
		[Browsable(false)]
		[Category("IPInfo")]
		[DefaultValue("")]
		[Description("Runtime license key (derived automatically from the development license).")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public string RuntimeLicense {
			get {
				// A stored non-empty key wins over deriving one.
				if (rtk != null && rtk.Length > 0)
					return rtk;
				try {
					int _v = 0;
					// _v is only an out slot for LicenseHelper.b and is not read afterwards. If LicenseHelper.b
					// throws, rtk keeps its previous value.
					rtk = LicenseHelper.b(15, typeof(Ipinfo), ref _v);
				}
				catch (Exception) {
				}
				// Callers never see null; with no key they get "".
				return rtk == null ? "" : rtk;
			}
			set {
				// Null and "" leave the stored key unchanged. Only "-" clears it. For example,
				// setting "" keeps "ABC", while setting "-" makes the next get derive a key again.
				if (value != null && value.Length > 0)
					rtk = value;
				if (value == "-")
					rtk = null;
			}
		}
		#endregion

		#region Protected Methods

		/// <summary>Clean up server-side resources.</summary>
		public override void Dispose() {
			// base.Dispose runs even when releasing the license or engine throws.
			try {
				MyDispose();
			} finally {
				base.Dispose();
			}
		}

		/// <summary>Outputs a small banner upon rendering.</summary>
		protected override void Render(HtmlTextWriter output) {
			// With no HttpContext (the designer surface) a banner is rendered. During a real
			// request the control writes nothing.
			if (HttpContext.Current == null) {
				output.Write(String.Format(aspxRenderTemplate, this, this.ID, "IP*Works! V9 from Example Vendor - <a href='http://www.vendor.example/'>www.vendor.example</a>."));
			}
		}
		#endregion

		#region Public Properties

		/// <summary>Information about the component. Click to visit the product web page.</summary>
		[ParenthesizePropertyNameAttribute(true)]
		[DefaultValue("IP*Works! V9 - www.vendor.example")]
		[EditorAttribute(typeof(AboutIpinfoTypeEditor), typeof(UITypeEditor))]
		[Description("Information about the component. Click to visit the product web page.")]
		public string About {
			// Fixed text; the value never changes at run time.
			get { return "IP*Works! V9 [Build 6083]"; }
			// Empty setter so the designer and serializer can assign About without error; the
			// value is discarded.
			set { }
		}

		/// <summary>Information about errors during data delivery.</summary>
		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError;

		[Browsable(false)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object SyncRoot {
			get {
				// The lock object lives in the engine. Setting it replaces the object that was
				// passed in at construction.
				return obj.GetSyncRoot();
			}
			set {
				obj.SetSyncRoot(value);
			}
		}


		#endregion

		#region Events (Public)
		/// <summary>Fired after an asynchronous request completes.</summary>
		[Description("Fired after an asynchronous request completes.")]
		public event OnRequestCompleteHandler OnRequestComplete;

		/// <summary>This event is fired in case a previous call encountered an error.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			// With no handler attached the error is dropped.
			if (OnError != null) {
				IpinfoErrorEventArgs args = new IpinfoErrorEventArgs();
				// Charset is copied so the args can decode text in the same encoding the engine
				// uses.
				args.Charset = obj.GetCharset();
				args._ErrorCode = errorCode;
				args._Description = description;
				try {
					// A handler's exception is not allowed to escape into the engine. It is
					// wrapped with code -1 and handed to ReportException.
					OnError(this, args);
				}
				catch (Exception e) {
					EngineException ipwkse = new EngineException(e, -1, "External application error: " + e.Message);
					obj.d(ipwkse);
				}
			}
		}

		/// <summary>Signals to the client that the request has been completed.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireRequestComplete(int requestId, int statusCode, string description) {
			// With no handler attached the completion is dropped.
			if (OnRequestComplete != null) {
				IpinfoRequestCompleteEventArgs args = new IpinfoRequestCompleteEventArgs();
				args.Charset = obj.GetCharset();
				args._RequestId = requestId;
				args._StatusCode = statusCode;
				args._Description = description;
				try {
					OnRequestComplete(this, args);
				}
				catch (Exception e) {
				  // A throwing completion handler is first surfaced through OnError (these args
				  // get no Charset), then reported to the engine the same way FireError does.
				  EngineException ipwkse = new EngineException(e, -1, "External application error: " + e.Message);
					if (OnError != null) {
						IpinfoErrorEventArgs errArgs = new IpinfoErrorEventArgs();
						errArgs._ErrorCode = ipwkse.e();
						errArgs._Description = ipwkse.f();
						OnError(this, errArgs);
					}
					obj.d(ipwkse);
				}
			}
		}
		#endregion

		#region Accessors

		#region AdapterCount
		/// <summary>The number of adapters in the system.</summary>
		[Browsable(true)]
		[Description("The number of adapters in the system.")]
		[DefaultValue(0)]
		[Category("IPInfo")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int AdapterCount {
			get {
				// Checked before touching the engine, so under Mono this property always throws
				// rather than returning 0.
				if (IEngineAccess.IsMono()) {
					throw new IPWorksIpinfoException("The AdapterCount property is not available in Mono.");
				}
				try {
					// This pattern repeats for every accessor: EngineException is wrapped, so
					// callers only ever catch IPWorksIpinfoException.
					return obj.GetAdapterCount();
				}
				catch (EngineException ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
		}
		#endregion
		#region AdapterDescription
		/// <summary>The description of the adapter identified by <c>AdapterIndex</c> .</summary>
		[Browsable(true)]
		[Description("The description of the adapter identified by AdapterIndex .")]
		[DefaultValue("")]
		[Category("IPInfo")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string AdapterDescription {
			get {
				try {
					// This and the other Adapter* getters read whichever adapter AdapterIndex last
					// selected.
					return obj.GetDescription();
				}
				catch (EngineException ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
		}
		#endregion
		#region AdapterDeviceIndex
		/// <summary>The system index of the adapter identified by <c>AdapterIndex</c> .</summary>
		[Browsable(true)]
		[Description("The system index of the adapter identified by AdapterIndex .")]
		[DefaultValue(0)]
		[Category("IPInfo")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int AdapterDeviceIndex {
			get {
				try {
					return obj.GetAdapterIndex();
				}
				catch (EngineException ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
		}
		#endregion
		#region AdapterDHCPEnabled
		/// <summary>Shows whether or not the adapter identified by <c>AdapterIndex</c> has DHCP Enabled.</summary>
		[Browsable(true)]
		[Description("Shows whether or not the adapter identified by AdapterIndex has DHCP Enabled.")]
		[DefaultValue(false)]
		[Category("IPInfo")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool AdapterDHCPEnabled {
			get {
				try {
					return obj.IsDhcpEnabled();
				}
				catch (EngineException ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
		}
		#endregion
		#region AdapterDHCPServer
		/// <summary>The DHCP server of the adapter identified by <c>AdapterIndex</c> .</summary>
		[Browsable(true)]
		[Description("The DHCP server of the adapter identified by AdapterIndex .")]
		[DefaultValue("")]
		[Category("IPInfo")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string AdapterDHCPServer {
			get {
				try {
					return obj.GetDhcpServers();
				}
				catch (EngineException ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
		}
		#endregion
		#region AdapterDNSServers
		/// <summary>The DNS server list for the adapter identified by <c>AdapterIndex</c> .</summary>
		[Browsable(true)]
		[Description("The DNS server list for the adapter identified by AdapterIndex .")]
		[DefaultValue("")]
		[Category("IPInfo")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string AdapterDNSServers {
			get {
				try {
					return obj.GetDnsServers();
				}
				catch (EngineException ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
		}
		#endregion
		#region AdapterGateway
		/// <summary>The default gateway of the adapter identified by <c>AdapterIndex</c> .</summary>
		[Browsable(true)]
		[Description("The default gateway of the adapter identified by AdapterIndex .")]
		[DefaultValue("")]
		[Category("IPInfo")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string AdapterGateway {
			get {
				try {
					return obj.GetGateways();
				}
				catch (EngineException ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
		}
		#endregion
		#region AdapterIndex
		/// <summary>Sets the current adapter.</summary>
		[Browsable(true)]
		[Description("Sets the current adapter.")]
		[DefaultValue(0)]
		[Category("IPInfo")]
		public int AdapterIndex {
			get {
				try {
					return obj.GetSelectedAdapterIndex();
				}
				catch (EngineException ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
			set {
				try {
					// Changes the adapter all Adapter* properties report. Out-of-range values
					// surface as IPWorksIpinfoException from the engine.
					obj.SelectAdapter(value);
				}
				catch (EngineException ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
		}
		#endregion
		#region AdapterIPAddress
		/// <summary>The IP address of the adapter identified by <c>AdapterIndex</c> .</summary>
		[Browsable(true)]
		[Description("The IP address of the adapter identified by AdapterIndex .")]
		[DefaultValue("")]
		[Category("IPInfo")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string AdapterIPAddress {
			get {
				try {
					return obj.GetIpAddress();
				}
				catch (EngineException ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
		}
		#endregion
		#region AdapterIPv6Address
		/// <summary>The IPv6 address of the adapter identified by <c>AdapterIndex</c> .</summary>
		[Browsable(true)]
		[Description("The IPv6 address of the adapter identified by AdapterIndex .")]
		[DefaultValue("")]
		[Category("IPInfo")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string AdapterIPv6Address {
			get {
				try {
					return obj.GetIpV6Address();
				}
				catch (EngineException ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
		}
		#endregion
		#region AdapterLeaseExpires
		/// <summary>The expiration date and time of the lease obtained by the adapter identified by <c>AdapterIndex</c> .</summary>
		[Browsable(true)]
		[Description("The expiration date and time of the lease obtained by the adapter identified by AdapterIndex .")]
		[DefaultValue("")]
		[Category("IPInfo")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string AdapterLeaseExpires {
			get {
				try {
					return obj.GetLeaseExpires();
				}
				catch (EngineException ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
		}
		#endregion
		#region AdapterLeaseObtained
		/// <summary>The date and time of when the current lease was obtained by the adapter identified by <c>AdapterIndex</c> .</summary>
		[Browsable(true)]
		[Description("The date and time of when the current lease was obtained by the adapter identified by AdapterIndex .")]
		[DefaultValue("")]
		[Category("IPInfo")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string AdapterLeaseObtained {
			get {
				try {
					return obj.GetLeaseObtained();
				}
				catch (EngineException ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
		}
		#endregion
		#region AdapterName
		/// <summary>The name of the adapter identified by <c>AdapterIndex</c> .</summary>
		[Browsable(true)]
		[Description("The name of the adapter identified by AdapterIndex .")]
		[DefaultValue("")]
		[Category("IPInfo")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string AdapterName {
			get {
				try {
					return obj.GetAdapterName();
				}
				catch (EngineException ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
		}
		#endregion
		#region AdapterOtherIPAddresses
		/// <summary>Other IP addresses leased by the adapter specified by <c>AdapterIndex</c> , if any.</summary>
		[Browsable(true)]
		[Description("Other IP addresses leased by the adapter specified by AdapterIndex , if any.")]
		[DefaultValue("")]
		[Category("IPInfo")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string AdapterOtherIPAddresses {
			get {
				try {
					return obj.GetOtherIpAddresses();
				}
				catch (EngineException ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
		}
		#endregion
		#region AdapterPhysicalAddress
		/// <summary>The physical address of the adapter identified by <c>AdapterIndex</c> .</summary>
		[Browsable(true)]
		[Description("The physical address of the adapter identified by AdapterIndex .")]
		[DefaultValue("")]
		[Category("IPInfo")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string AdapterPhysicalAddress {
			get {
				try {
					return obj.GetPhysicalAddress();
				}
				catch (EngineException ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
		}
		#endregion
		#region AdapterPrimaryWINSServer
		/// <summary>The primary WINS server of the adapter identified by <c>AdapterIndex</c> .</summary>
		[Browsable(true)]
		[Description("The primary WINS server of the adapter identified by AdapterIndex .")]
		[DefaultValue("")]
		[Category("IPInfo")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string AdapterPrimaryWINSServer {
			get {
				try {
					return obj.GetPrimaryWinsServer();
				}
				catch (EngineException ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
		}
		#endregion
		#region AdapterSecondaryWINSServer
		/// <summary>The secondary WINS server of the adapter identified by <c>AdapterIndex</c> .</summary>
		[Browsable(true)]
		[Description("The secondary WINS server of the adapter identified by AdapterIndex .")]
		[DefaultValue("")]
		[Category("IPInfo")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string AdapterSecondaryWINSServer {
			get {
				try {
					return obj.GetSecondaryWinsServer();
				}
				catch (EngineException ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
		}
		#endregion
		#region AdapterSubnetMask
		/// <summary>The subnet of the adapter identified by <c>AdapterIndex</c> .</summary>
		[Browsable(true)]
		[Description("The subnet of the adapter identified by AdapterIndex .")]
		[DefaultValue("")]
		[Category("IPInfo")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string AdapterSubnetMask {
			get {
				try {
					return obj.GetSubnetMask();
				}
				catch (EngineException ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
		}
		#endregion
		#region AdapterType
		/// <summary>The type of adapter identified by <c>AdapterIndex</c> .</summary>
		[Browsable(true)]
		[Description("The type of adapter identified by AdapterIndex .")]
		[DefaultValue("")]
		[Category("IPInfo")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string AdapterType {
			get {
				try {
					return obj.GetAdapterType();
				}
				catch (EngineException ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
		}
		#endregion
		#region AdapterUsesWINS
		/// <summary>Shows whether or not the adapter identified by <c>AdapterIndex</c> uses WINS.</summary>
		[Browsable(true)]
		[Description("Shows whether or not the adapter identified by AdapterIndex uses WINS.")]
		[DefaultValue(false)]
		[Category("IPInfo")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool AdapterUsesWINS {
			get {
				try {
					return obj.UsesWins();
				}
				catch (EngineException ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
		}
		#endregion
		#region AdapterZoneId
		/// <summary>The zone Id of the adapter identified by <c>AdapterIndex</c> .</summary>
		[Browsable(true)]
		[Description("The zone Id of the adapter identified by AdapterIndex .")]
		[DefaultValue(0)]
		[Category("IPInfo")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int AdapterZoneId {
			get {
				try {
					return obj.GetZoneId();
				}
				catch (EngineException ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
		}
		#endregion
		#region ARPProxy
		/// <summary>Shows whether the local computer is acting as an ARP proxy.</summary>
		[Browsable(true)]
		[Description("Shows whether the local computer is acting as an ARP proxy.")]
		[DefaultValue(false)]
		[Category("IPInfo")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool ARPProxy {
			get {
				try {
					return obj.IsProxyEnabled();
				}
				catch (EngineException ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
		}
		#endregion
		#region DHCPScope
		/// <summary>The DHCP Scope of the DHCP server.</summary>
		[Browsable(true)]
		[Description("The DHCP Scope of the DHCP server.")]
		[DefaultValue("")]
		[Category("IPInfo")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string DHCPScope {
			get {
				try {
					return obj.GetScopeId();
				}
				catch (EngineException ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
		}
		#endregion
		#region DNSEnabled
		/// <summary>Shows whether DNS is enabled on the local computer.</summary>
		[Browsable(true)]
		[Description("Shows whether DNS is enabled on the local computer.")]
		[DefaultValue(false)]
		[Category("IPInfo")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool DNSEnabled {
			get {
				try {
					return obj.IsDnsEnabled();
				}
				catch (EngineException ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
		}
		#endregion
		#region DNSServer
		/// <summary>The address of the <c>DNS Server</c> .</summary>
		[Browsable(true)]
		[Description("The address of the DNS Server.")]
		[DefaultValue("")]
		[Category("IPInfo")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string DNSServer {
			get {
				try {
					return obj.GetDnsServer();
				}
				catch (EngineException ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
		}
		#endregion
		#region DomainName
		/// <summary>The current network domain on which the system resides.</summary>
		[Browsable(true)]
		[Description("The current network domain on which the system resides.")]
		[DefaultValue("")]
		[Category("IPInfo")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string DomainName {
			get {
				try {
					return obj.GetDomainName();
				}
				catch (EngineException ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
		}
		#endregion
		#region HostAddress
		/// <summary>An Internet Address in dotted format.  When set, it initiates a search for the corresponding host name.</summary>
		[Browsable(true)]
		[Description("An Internet Address in dotted format.  When set, it initiates a search for the corresponding host name.")]
		[DefaultValue("")]
		[Category("IPInfo")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string HostAddress {
			get {
				try {
					return obj.GetResolvedAddress();
				}
				catch (EngineException ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
			set {
				try {
					// Setting this starts an asynchronous request; its outcome arrives through
					// OnRequestComplete and it counts toward PendingRequests.
					obj.ResolveHostAsync(value);
				}
				catch (EngineException ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
		}
		#endregion
		#region HostAliases
		/// <summary>Other names corresponding to the host with the name <c>HostName</c> .</summary>
		[Browsable(true)]
		[Description("Other names corresponding to the host with the name HostName.")]
		[DefaultValue("")]
		[Category("IPInfo")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string HostAliases {
			get {
				try {
					return obj.GetAliases();
				}
				catch (EngineException ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
		}
		#endregion
		#region HostName
		/// <summary>The Domain Name of an Internet host.  When set, it initiates a search for the corresponding address(es).</summary>
		[Browsable(true)]
		[Description("The Domain Name of an Internet host.  When set, it initiates a search for the corresponding address(es).")]
		[DefaultValue("")]
		[Category("IPInfo")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string HostName {
			get {
				try {
					return obj.GetHostName();
				}
				catch (EngineException ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
			set {
				try {
					// Also asynchronous; the value read back from the getter comes from the
					// engine's last completed lookup.
					obj.ReverseLookupAsync(value);
				}
				catch (EngineException ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
		}
		#endregion
		#region LocalHost
		/// <summary>The name of the local host.</summary>
		[Browsable(true)]
		[Description("The name of the local host.")]
		[DefaultValue("")]
		[Category("IPInfo")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string LocalHost {
			get {
				try {
					return obj.GetLocalHostName();
				}
				catch (EngineException ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
		}
		#endregion
		#region NodeType
		/// <summary>The type of node for the system.</summary>
		[Browsable(true)]
		[Description("The type of node for the system.")]
		[DefaultValue("")]
		[Category("IPInfo")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string NodeType {
			get {
				try {
					return obj.GetNodeTypeName();
				}
				catch (EngineException ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
		}
		#endregion
		#region OtherAddresses
		/// <summary>Other addresses for the host identified by <c>HostName</c> (for multihomed hosts).</summary>
		[Browsable(true)]
		[Description("Other addresses for the host identified by HostName (for multihomed hosts).")]
		[DefaultValue("")]
		[Category("IPInfo")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string OtherAddresses {
			get {
				try {
					return obj.GetIpAddresses();
				}
				catch (EngineException ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
		}
		#endregion
		#region OtherDNSServers
		/// <summary>Other DNS servers configured for the host machine.</summary>
		[Browsable(false)]
		[Description("Other DNS servers configured for the host machine.")]
		[DefaultValue("")]
		[Category("IPInfo")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string OtherDNSServers {
			get {
				try {
					return obj.GetOtherDnsServers();
				}
				catch (EngineException ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
		}
		#endregion
		#region PendingRequests
		/// <summary>The number of requests awaiting completion.</summary>
		[Browsable(true)]
		[Description("The number of requests awaiting completion.")]
		[DefaultValue(0)]
		[Category("IPInfo")]
		public int PendingRequests {
			get {
				try {
					return obj.GetPendingCount();
				}
				catch (EngineException ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
			set {
				try {
					// Assigning a number trims the pending queue toward it; the constructor used 0
					// to start with none.
					obj.TrimRequests(value);
				}
				catch (EngineException ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
		}
		#endregion
		#region RequestId
		/// <summary>The handle of the last request.</summary>
		[Browsable(true)]
		[Description("The handle of the last request.")]
		[DefaultValue(0)]
		[Category("IPInfo")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int RequestId {
			get {
				try {
					// Reads the engine's request counter, which is the identifier handed out to
					// the last request.
					return obj.GetRequestCount();
				}
				catch (EngineException ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
		}
		#endregion
		#region RoutingEnabled
		/// <summary>Shows whether routing is enabled on the local computer.</summary>
		[Browsable(false)]
		[Description("Shows whether routing is enabled on the local computer.")]
		[DefaultValue(false)]
		[Category("IPInfo")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool RoutingEnabled {
			get {
				try {
					return obj.IsRoutingEnabled();
				}
				catch (EngineException ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
		}
		#endregion
		#region ServiceAliases
		/// <summary>Other names by which the service specified by <c>ServiceName / ServicePort</c> is known.</summary>
		[Browsable(true)]
		[Description("Other names by which the service specified by ServiceName / ServicePort is known.")]
		[DefaultValue("")]
		[Category("IPInfo")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string ServiceAliases {
			get {
				try {
					return obj.GetServiceAliases();
				}
				catch (EngineException ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
		}
		#endregion
		#region ServiceName
		/// <summary>A name for a service.  When set, it initiates a search for the corresponding port number and protocol.</summary>
		[Browsable(true)]
		[Description("A name for a service.  When set, it initiates a search for the corresponding port number and protocol.")]
		[DefaultValue("")]
		[Category("IPInfo")]
		public string ServiceName {
			get {
				try {
					return obj.GetServiceName();
				}
				catch (EngineException ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
			set {
				try {
					// Setting a service name, port or protocol starts the engine's lookup for the
					// other fields of that service.
					obj.SetServiceName(value);
				}
				catch (EngineException ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
		}
		#endregion
		#region ServicePort
		/// <summary>A port number for a service.  When set, it initiates a search for the corresponding service name and protocol.</summary>
		[Browsable(true)]
		[Description("A port number for a service.  When set, it initiates a search for the corresponding service name and protocol.")]
		[DefaultValue(0)]
		[Category("IPInfo")]
		public int ServicePort {
			get {
				try {
					return obj.GetServicePort();
				}
				catch (EngineException ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
			set {
				try {
					obj.SetServicePort(value);
				}
				catch (EngineException ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
		}
		#endregion
		#region ServiceProtocol
		/// <summary>The protocol of the service specified by <c>ServiceName / ServicePort</c>  .</summary>
		[Browsable(true)]
		[Description("The protocol of the service specified by ServiceName / ServicePort .")]
		[DefaultValue("")]
		[Category("IPInfo")]
		public string ServiceProtocol {
			get {
				try {
					return obj.GetProtocolName();
				}
				catch (EngineException ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
			set {
				try {
					obj.SetProtocolName(value);
				}
				catch (EngineException ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
		}
		#endregion
		#endregion
		#region Methods
		public string Config(string configurationString) {
			// Deferred license check. It covers instances whose constructor skipped or failed
			// validation and runs again on each call until LicenseHelper.L succeeds.
			if (!rtk_pass) {
				LicenseHelper.L(15, typeof(Ipinfo), rtk);
				rtk_pass = true;
			}
			// Exact, case-sensitive match. "NodeID" is answered locally and never reaches the
			// engine, but only after the license check.
			if (configurationString == "NodeID") {
				return NodeIdProvider.GetNodeId();
			}
			try {
				return obj.Config(configurationString);
			}
			catch (EngineException ex) {
				throw new IPWorksIpinfoException(ex);
			}
		}

		/// <summary>Releases the DHCP address held by the adapter identified by <c>AdapterIndex</c> .</summary>
		public void DHCPRelease() {
			// The Mono check comes first, so under Mono this throws even before licensing is
			// considered.
			if (IEngineAccess.IsMono()) {
				throw new IPWorksIpinfoException("The DHCPRelease method is not available in Mono.");
			}
			if (!rtk_pass) {
				LicenseHelper.L(15, typeof(Ipinfo), rtk);
				rtk_pass = true;
			}
			try {
				// Acts on the adapter currently chosen by AdapterIndex.
				obj.ReleaseDhcp();
			}
			catch (EngineException ex) {
				throw new IPWorksIpinfoException(ex);
			}
		}

		/// <summary>Requests a new IP address from a DHCP server.</summary>
		public void DHCPRenew() {
			if (!rtk_pass) {
				LicenseHelper.L(15, typeof(Ipinfo), rtk);
				rtk_pass = true;
			}
			try {
				obj.RenewDhcp();
			}
			catch (EngineException ex) {
				throw new IPWorksIpinfoException(ex);
			}
		}

		/// <summary>Processes events from the internal message queue.</summary>
		/// <remarks>This method processes events from the internal message queue.  During that time, other events (those originating outside this class) will be processed as well.  Use this method when performing a lengthy operation but still need to process user events.</remarks>
		public void DoEvents() {
			if (!rtk_pass) {
				LicenseHelper.L(15, typeof(Ipinfo), rtk);
				rtk_pass = true;
			}
			try {
				// Pumps queued engine events. Handlers for OnRequestComplete and OnError can run
				// on this call.
				obj.DoEvents();
			}
			catch (EngineException ex) {
				throw new IPWorksIpinfoException(ex);
			}
		}

		/// <summary>Returns the MAC address for an IP address on Win platform.</summary>
		/// <param name="IPAddress">IP address for requests MAC address.</param>
		public string GetMAC(string IPAddress) {
			if (!rtk_pass) {
				LicenseHelper.L(15, typeof(Ipinfo), rtk);
				rtk_pass = true;
			}
			try {
				return obj.GetMacAddress(IPAddress);
			}
			catch (EngineException ex) {
				throw new IPWorksIpinfoException(ex);
			}
		}

		/// <summary>Resets the component to its original state, makes it look like the component has just been initialized.</summary>
		public void Reset() {
			if (!rtk_pass) {
				LicenseHelper.L(15, typeof(Ipinfo), rtk);
				rtk_pass = true;
			}
			try {
				// Returns the engine to its initial state. Values set through properties, such as
				// the selected adapter, are not kept by this wrapper.
				obj.ResetState();
			}
			catch (EngineException ex) {
				throw new IPWorksIpinfoException(ex);
			}
		}

		/// <summary>The <c>ResolveAddress</c> method returns the host name associated with the given address.</summary>
		/// <param name="hostAddress">Dotted string representing an IPv4 or IPv6 address to resolve.</param>
		public string ResolveAddress(string hostAddress) {
			if (!rtk_pass) {
				LicenseHelper.L(15, typeof(Ipinfo), rtk);
				rtk_pass = true;
			}
			try {
				// Synchronous, unlike the HostAddress setter, which starts the asynchronous
				// lookup.
				return obj.ResolveHostName(hostAddress);
			}
			catch (EngineException ex) {
				throw new IPWorksIpinfoException(ex);
			}
		}

		/// <summary>The <c>ResolveName</c> method returns the address of the host specified by <c>HostName</c> .</summary>
		/// <param name="hostName">The name of the host.</param>
		public string ResolveName(string hostName) {
			if (!rtk_pass) {
				LicenseHelper.L(15, typeof(Ipinfo), rtk);
				rtk_pass = true;
			}
			try {
				// Synchronous, unlike the HostName setter.
				return obj.ReverseLookup(hostName);
			}
			catch (EngineException ex) {
				throw new IPWorksIpinfoException(ex);
			}
		}
		#endregion
		#region Delegates
		/// <summary>
		/// Signatures for OnError and OnRequestComplete; sender is always this control.
		/// </summary>
		public delegate void OnErrorHandler(object sender, IpinfoErrorEventArgs e);
		public delegate void OnRequestCompleteHandler(object sender, IpinfoRequestCompleteEventArgs e);

		#endregion
	}

}
