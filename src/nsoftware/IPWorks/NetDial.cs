/*
 * Wraps a RasDialer engine in an ASP.NET control that exposes dialing properties, methods and
 * events. Property accessors and public methods forward to the engine and turn any EngineException
 * into IPWorksNetdialException. Before forwarding, each public method first runs a one-time
 * LicenseHelper.L check if the constructor has not already done one. The engine calls back through
 * the Fire* methods, which build event arguments, invoke subscribers and send handler exceptions
 * to OnError and then to the engine's d. NetdialExtraValues is the LicenseProvider consulted by
 * LicenseManager.Validate; the rest of the file holds an exception type and read-only
 * event-argument classes.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Security.Permissions;

using System.ComponentModel.Design;

using System.ComponentModel;
using System.Text;

using Xmpp;

namespace nsoftware.IPWorks {
	/// <summary>
	/// DefaultEvent makes OnStatus the event a designer opens by default. LicenseProvider makes
	/// LicenseManager.Validate calls for this type go through NetdialExtraValues.GetLicense.
	/// </summary>
	[DefaultEvent("OnStatus")]
	[LicenseProvider(typeof(NetdialExtraValues))]
	public class Netdial : System.Web.UI.Control, IPhonebookEvents {
		/// <summary>
		/// The engine that every property, method and Fire* helper delegates to; it is assigned
		/// once in the constructor.
		/// </summary>
		private RasDialer obj;
		/// <summary>
		/// Handed to the engine at construction; the SyncRoot property reads and writes through the
		/// engine rather than through this field.
		/// </summary>
		private object syncObj;
		/// <summary>
		/// Runtime key. It starts empty and can be filled by the string constructor, the
		/// RuntimeLicense getter or setter, or NetdialExtraValues when it finds a saved key.
		/// </summary>
		private String rtk = "";
		/// <summary>
		/// License returned by the plain Validate path, held only so MyDispose can release it.
		/// </summary>
		private System.ComponentModel.License lob = null;
		/// <summary>
		/// Static key object for LockContext/UnlockContext; the same object must unlock the context
		/// it locked.
		/// </summary>
		private static readonly Object licenseManagerLock = new Object();
		/// <summary>
		/// Becomes true once a license check has run. Each public method tests it and calls
		/// LicenseHelper.L itself while it is still false.
		/// </summary>
		private bool rtk_pass = false;
		/// <summary>
		/// When non-null, GetHttpContext returns this value in preference to HttpContext.Current.
		/// </summary>
		private static object httpCtx = null;
		/// <summary>
		/// Kept separate so that any exception raised while reaching System.Web lands in the
		/// caller's catch block.
		/// </summary>
		private static object GetHttpContextBase() {
			return System.Web.HttpContext.Current;
		}
		/// <summary>
		/// Any exception here yields null, and the constructor reads null as "not inside a web
		/// request".
		/// </summary>
		private static object GetHttpContext() {
			try {
				return httpCtx ?? GetHttpContextBase();
			} catch {
				return null;
			}
		}

		/// <summary>
		/// With no container and no key, licensing falls to either the web-runtime branch or plain
		/// Validate.
		/// </summary>
		public Netdial() : this(null, null) { }
		/// <summary>
		/// A non-null key routes licensing through LicenseHelper.L and skips LicenseManager
		/// entirely.
		/// </summary>
		public Netdial(string rtk) : this(null, rtk) { }
		public Netdial(System.ComponentModel.IContainer container) : this(container, null) { }

		/// <summary>
		/// The steps run in a fixed order: the IEngineAccess.R check, container registration,
		/// engine creation with each property reset to its default, then exactly one license
		/// branch.
		/// </summary>
		public Netdial(System.ComponentModel.IContainer container, String rtk)
		{
			// When IEngineAccess.R() returns true, construction stops here, before the container
			// or the engine is touched.
			if (IEngineAccess.R() == true)
				throw new IPWorksNetdialException("The Netdial component is not available in Mono.");
			// Registering with the container means that disposing the container also disposes this
			// control.
			if (container != null)
				  container.Add(this);
			// The engine is created and each string property is cleared. An EngineException from
			// any call is swallowed, and the setters after the failing one do not run.
			try {
				syncObj = new object();
				obj = new RasDialer(this, syncObj);
				obj.CallbackNumber("");
				obj.Domain("");
				obj.DeviceName("");
				obj.DeviceType("");
				obj.DnsAddress("");
				obj.IpAddress("");
				obj.LocalPhoneNumber("");
				obj.WinsAddress("");
				obj.Password("");
				obj.PhonebookPath("");
				obj.EntryName("");
				obj.PhoneNumber("");
				// W is the setter the Timeout property uses, so this sets the starting value to
				// 60, matching its DefaultValue(60).
				obj.W(60);
				obj.UserName("");
			} catch (EngineException) {}
			if (IEngineAccess.R() == true) {
				rtk_pass = true;
			}
			else if (rtk != null)
			{
				// Storing the key lets the RuntimeLicense getter return it without asking
				// LicenseHelper.b.
				this.rtk = rtk;
				LicenseHelper.L(27, typeof(Netdial), rtk);
				// Setting rtk_pass here stops the public methods from repeating the
				// LicenseHelper.L call.
				rtk_pass = true;
			}
			else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime)
			{
				// Locking on LicenseManager's type serializes the swap of the process-wide
				// CurrentContext with any other code that locks on the same type.
				lock(typeof(System.ComponentModel.LicenseManager)) {
					System.ComponentModel.LicenseContext prevCtx = System.ComponentModel.LicenseManager.CurrentContext;
					try {
						// Installs a RuntimeLicenseContext for the Validate call and locks it, so
						// other code cannot replace the context until it is unlocked with
						// licenseManagerLock.
						System.ComponentModel.LicenseManager.CurrentContext = new RuntimeLicenseContext();
						System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
						// The result is discarded and lob stays null. Because exceptions are
						// swallowed and rtk_pass stays false, the first public method call still
						// runs LicenseHelper.L.
						System.ComponentModel.LicenseManager.Validate(typeof(Netdial), this);
					} catch(Exception ){
						// we want to ignore exceptions, especially in sdk licensing
					} finally {
						// The context is unlocked before CurrentContext is restored, because
						// LicenseManager throws InvalidOperationException when CurrentContext is
						// set while it is locked.
						System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
						System.ComponentModel.LicenseManager.CurrentContext = prevCtx;
					}
				}
			}
			else
			{
				// On this path a failed Validate throws LicenseException out of the constructor;
				// on success the License is kept for disposal.
				lob = System.ComponentModel.LicenseManager.Validate(typeof(Netdial), this);
			}
		}

		/// <summary>
		/// lob is cleared after disposal so a second call does not dispose it again. obj is not
		/// cleared, so it is disposed on every call.
		/// </summary>
		private void MyDispose() {
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			if (obj != null) obj.Dispose();
		}

    /// <summary>
    /// The getter returns the stored key or asks LicenseHelper for one; NetdialExtraValues also
    /// writes a saved key here at runtime.
    /// </summary>
    [Category("NetDial")]
    [Description("Runtime license key (derived automatically from the development license).")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(false)]
    [DefaultValue("")]
    public string RuntimeLicense {
			get {
				// A stored non-empty key is returned as is.
				if (!(rtk == null || rtk.Length <= 0)) return rtk;
				try {
					int ls0 = 0;
					// Otherwise the generated key is cached in rtk. If b throws, rtk keeps its
					// previous value; if b returns null, the getter yields "".
					rtk = LicenseHelper.b(27, typeof(Netdial), ref ls0);
				}
				catch(Exception){}
				return (rtk == null) ? "" : rtk;
			}
			// Null and "" are ignored, so assigning "" does not clear the key. Assigning "-" first
			// stores "-" and then sets rtk to null, so the next get asks LicenseHelper.b for a new
			// key.
			set { if (value != null && value.Length > 0) rtk = value; if (value == "-") rtk = null; }
		}


/// <summary>
/// Placeholders: {0} is the control itself, {1} its ID and {2} the trailing text; Render is the
/// only user.
/// </summary>
private static string aspxRenderTemplate = @"<div style='display:inline-block;padding:4px;font:messagebox;color:buttontext;background-color:buttonface;border:solid 1px;border-color:buttonhighlight buttonshadow buttonshadow buttonhighlight;white-space:nowrap;'><b>{0}</b> - {1}<br/>{2}</div>";

		/// <summary>
		/// The try/finally makes base.Dispose run even when MyDispose throws.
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
		/// Output is written only when HttpContext.Current is null, such as in a designer. During a
		/// real request the control renders nothing. This check reads HttpContext.Current directly
		/// and does not use GetHttpContext.
		/// </summary>
		protected override void Render(HtmlTextWriter output) {
			if (System.Web.HttpContext.Current == null) {
				output.Write(string.Format(aspxRenderTemplate, this, ID, "IP*Works! V9 from /n software - <a href='http://www.nsoftware.example/'>www.nsoftware.example</a>."));
			}
		}
		[Description("Information about the component. Click to visit the product web page.")]
		[Editor(typeof(AboutNetdialTypeEditor), typeof(UITypeEditor))]
		[ParenthesizePropertyName(true)]
		[DefaultValue("IP*Works! V9 - www.nsoftware.example")]
		public string About {
			// The getter returns a fixed string and the setter discards its value, so assigning
			// About changes nothing.
			get {
				return "IP*Works! V9 [Build 6083]";
			}
			set {
			}
		}

	/// <summary>
	/// For every event, MethodImplOptions.Synchronized locks the add and remove accessors on this
	/// instance, so concurrent subscriptions are not lost. The Fire* methods read the delegate
	/// fields without taking that lock.
	/// </summary>
	public delegate void OnConnectedEntryHandler(object sender, NetdialConnectedEntryEventArgs e);
	[Description("Fired for every connected device when the ListConnections method is called.")]
	public event OnConnectedEntryHandler OnConnectedEntry {
		[MethodImpl(MethodImplOptions.Synchronized)]
		add {
			connectedEntryHandler += value;
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove {
			connectedEntryHandler -= value;
		}
	}
		private OnConnectedEntryHandler connectedEntryHandler;
	public delegate void OnDeviceHandler(object sender, NetdialDeviceEventArgs e);
	[Description("Fired for every dial device when the ListDevices method is called.")]
	public event OnDeviceHandler OnDevice {
		[MethodImpl(MethodImplOptions.Synchronized)]
		add {
			deviceHandler += value;
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove {
			deviceHandler -= value;
		}
	}
		private OnDeviceHandler deviceHandler;
	public delegate void OnErrorHandler(object sender, NetdialErrorEventArgs e);
	[Description("Information about errors during data delivery.")]
	public event OnErrorHandler OnError {
		[MethodImpl(MethodImplOptions.Synchronized)]
		add {
			errorHandler += value;
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove {
			errorHandler -= value;
		}
	}
		private OnErrorHandler errorHandler;
	public delegate void OnPhonebookEntryHandler(object sender, NetdialPhonebookEntryEventArgs e);
	[Description("Fired for every Phonebook entry when the ListPhonebook method is called.")]
	public event OnPhonebookEntryHandler OnPhonebookEntry {
		[MethodImpl(MethodImplOptions.Synchronized)]
		add {
			phonebookEntryHandler += value;
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove {
			phonebookEntryHandler -= value;
		}
	}
		private OnPhonebookEntryHandler phonebookEntryHandler;
	public delegate void OnStatusHandler(object sender, NetdialStatusEventArgs e);
	[Description("Fired during connection or disconnection attempts.")]
	public event OnStatusHandler OnStatus {
		[MethodImpl(MethodImplOptions.Synchronized)]
		add {
			statusHandler += value;
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove {
			statusHandler -= value;
		}
	}
		private OnStatusHandler statusHandler;

	/// <summary>
	/// The sync object is held by the engine; this property only forwards to GetSyncRoot and
	/// SetSyncRoot.
	/// </summary>
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Description("Gets or sets an object that can be used to synchronize access to this component.")]
	public object SyncRoot {
		get {
			return obj.GetSyncRoot();
		}
		set {
			obj.SetSyncRoot(value);
		}
	}
	/// <summary>
	/// Called by the engine and a no-op without subscribers. If a handler throws "boom", the
	/// exception is wrapped as an EngineException with code -1 and message "External application
	/// error: boom". It is raised through OnError first and then passed to obj.d.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireConnectedEntry(object handle, string entry, string deviceName, string deviceType, string statusDescription) {
		if (connectedEntryHandler != null) {
			NetdialConnectedEntryEventArgs e = new NetdialConnectedEntryEventArgs();
			e.Charset = obj.GetCharset();
			e._Handle = handle;
			e._Entry = entry;
			e._DeviceName = deviceName;
			e._DeviceType = deviceType;
			e._StatusDescription = statusDescription;
			try {
				connectedEntryHandler(this, e);
			}
			catch(Exception ex) {
				EngineException ex__ = 
					new EngineException(ex, -1, "External application error: " + ex.Message);
				if (errorHandler != null) {
					NetdialErrorEventArgs errayr = new NetdialErrorEventArgs();
					errayr._ErrorCode = ex__.e();
					errayr._Description = ex__.f();
					errorHandler(this, errayr);
				}
				obj.d(ex__);
			}
		}
	}
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireDevice(string deviceName, string deviceType) {
		if (deviceHandler != null) {
			NetdialDeviceEventArgs e = new NetdialDeviceEventArgs();
			e.Charset = obj.GetCharset();
			e._DeviceName = deviceName;
			e._DeviceType = deviceType;
			try {
				deviceHandler(this, e);
			}
			catch(Exception ex) {
				EngineException ex__ = 
					new EngineException(ex, -1, "External application error: " + ex.Message);
				if (errorHandler != null) {
					NetdialErrorEventArgs errayr = new NetdialErrorEventArgs();
					errayr._ErrorCode = ex__.e();
					errayr._Description = ex__.f();
					errorHandler(this, errayr);
				}
				obj.d(ex__);
			}
		}
	}
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireError(int errorCode, string description) {
		if (errorHandler != null) {
			NetdialErrorEventArgs e = new NetdialErrorEventArgs();
			e.Charset = obj.GetCharset();
			e._ErrorCode = errorCode;
			e._Description = description;
			try {
				errorHandler(this, e);
			}
			catch(Exception ex) {
				EngineException ex__ = 
					new EngineException(ex, -1, "External application error: " + ex.Message);
				obj.d(ex__);
			}
		}
	}
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FirePhonebookEntry(string entry) {
		if (phonebookEntryHandler != null) {
			NetdialPhonebookEntryEventArgs e = new NetdialPhonebookEntryEventArgs();
			e.Charset = obj.GetCharset();
			e._Entry = entry;
			try {
				phonebookEntryHandler(this, e);
			}
			catch(Exception ex) {
				EngineException ex__ = 
					new EngineException(ex, -1, "External application error: " + ex.Message);
				if (errorHandler != null) {
					NetdialErrorEventArgs errayr = new NetdialErrorEventArgs();
					errayr._ErrorCode = ex__.e();
					errayr._Description = ex__.f();
					errorHandler(this, errayr);
				}
				obj.d(ex__);
			}
		}
	}
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireStatus(int operation, int statusCode, string operationDescription, string statusDescription) {
		if (statusHandler != null) {
			NetdialStatusEventArgs e = new NetdialStatusEventArgs();
			e.Charset = obj.GetCharset();
			e._Operation = operation;
			e._StatusCode = statusCode;
			e._OperationDescription = operationDescription;
			e._StatusDescription = statusDescription;
			try {
				statusHandler(this, e);
			}
			catch(Exception ex) {
				EngineException ex__ = 
					new EngineException(ex, -1, "External application error: " + ex.Message);
				if (errorHandler != null) {
					NetdialErrorEventArgs errayr = new NetdialErrorEventArgs();
					errayr._ErrorCode = ex__.e();
					errayr._Description = ex__.f();
					errorHandler(this, errayr);
				}
				obj.d(ex__);
			}
		}
	}
	/// <summary>
	/// Each property forwards to one engine member, often under a different name. Only
	/// EngineException is converted to IPWorksNetdialException; other exceptions pass through
	/// unchanged.
	/// </summary>
	[DefaultValue("")]
	[Description("The callback number to give when directly dialing the remote machine.")]
	[Category("NetDial")]
	[Browsable(true)]
	 public string CallbackNumber  {
		get {
			try {
				
				return obj.CallbackNumber();
			}
			catch(EngineException e) {
				throw new IPWorksNetdialException(e);
			}
		}
		set {
			try {
				
				obj.CallbackNumber(value);
			}
			catch(EngineException e) {
				throw new IPWorksNetdialException(e);
			}
		}
	}

	[DefaultValue("")]
	[Description("The name of the domain to join when dialing the RAS connection.")]
	[Category("NetDial")]
	[Browsable(true)]
	 public string Domain  {
		get {
			try {
				
				return obj.Domain();
			}
			catch(EngineException e) {
				throw new IPWorksNetdialException(e);
			}
		}
		set {
			try {
				
				obj.Domain(value);
			}
			catch(EngineException e) {
				throw new IPWorksNetdialException(e);
			}
		}
	}

	[DefaultValue("")]
	[Description("The device of the phonebook entry pointed to by PhonebookEntry .")]
	[Category("NetDial")]
	[Browsable(true)]
	 public string EntryDeviceName  {
		get {
			try {
				
				return obj.DeviceName();
			}
			catch(EngineException e) {
				throw new IPWorksNetdialException(e);
			}
		}
		set {
			try {
				
				obj.DeviceName(value);
			}
			catch(EngineException e) {
				throw new IPWorksNetdialException(e);
			}
		}
	}

	[DefaultValue("")]
	[Description("The device type of the phonebook entry pointed to by PhonebookEntry .")]
	[Category("NetDial")]
	[Browsable(true)]
	 public string EntryDeviceType  {
		get {
			try {
				
				return obj.DeviceType();
			}
			catch(EngineException e) {
				throw new IPWorksNetdialException(e);
			}
		}
		set {
			try {
				
				obj.DeviceType(value);
			}
			catch(EngineException e) {
				throw new IPWorksNetdialException(e);
			}
		}
	}

	[DefaultValue("")]
	[Description("The DNS server of the phonebook entry pointed to by PhonebookEntry .")]
	[Category("NetDial")]
	[Browsable(true)]
	 public string EntryDNSServer  {
		get {
			try {
				
				return obj.DnsAddress();
			}
			catch(EngineException e) {
				throw new IPWorksNetdialException(e);
			}
		}
		set {
			try {
				
				obj.DnsAddress(value);
			}
			catch(EngineException e) {
				throw new IPWorksNetdialException(e);
			}
		}
	}

	[DefaultValue("")]
	[Description("The IP address of the phonebook entry pointed to by PhonebookEntry .")]
	[Category("NetDial")]
	[Browsable(true)]
	 public string EntryIPAddress  {
		get {
			try {
				
				return obj.IpAddress();
			}
			catch(EngineException e) {
				throw new IPWorksNetdialException(e);
			}
		}
		set {
			try {
				
				obj.IpAddress(value);
			}
			catch(EngineException e) {
				throw new IPWorksNetdialException(e);
			}
		}
	}

	[DefaultValue("")]
	[Description("The phone number for the phonebook entry pointed to by PhonebookEntry .")]
	[Category("NetDial")]
	[Browsable(true)]
	 public string EntryPhoneNumber  {
		get {
			try {
				
				return obj.LocalPhoneNumber();
			}
			catch(EngineException e) {
				throw new IPWorksNetdialException(e);
			}
		}
		set {
			try {
				
				obj.LocalPhoneNumber(value);
			}
			catch(EngineException e) {
				throw new IPWorksNetdialException(e);
			}
		}
	}

	[DefaultValue("")]
	[Description("The WINS server of the phonebook entry pointed to by PhonebookEntry .")]
	[Category("NetDial")]
	[Browsable(true)]
	 public string EntryWINSServer  {
		get {
			try {
				
				return obj.WinsAddress();
			}
			catch(EngineException e) {
				throw new IPWorksNetdialException(e);
			}
		}
		set {
			try {
				
				obj.WinsAddress(value);
			}
			catch(EngineException e) {
				throw new IPWorksNetdialException(e);
			}
		}
	}

	[DefaultValue(null)]
	[Description("The handle of the connection. 0 if invalid or not connected.")]
	[Category("NetDial")]
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	 public object Handle  {
		get {
			try {
				
				return obj.ConnectionHandle();
			}
			catch(EngineException e) {
				throw new IPWorksNetdialException(e);
			}
		}
		set {
			try {
				
				obj.ConnectionHandle(value);
			}
			catch(EngineException e) {
				throw new IPWorksNetdialException(e);
			}
		}
	}

	[Category("NetDial")]
	[DefaultValue(true)]
	[ReadOnly(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Description("The current status of the component.")]
	[Browsable(true)]
	 public bool Idle  {
		get {
			try {
				
				return obj.IsReady();
			}
			catch(EngineException e) {
				throw new IPWorksNetdialException(e);
			}
		}
	}

	[DefaultValue("")]
	[Description("The password to use when direct dialing the remote machine.")]
	[Category("NetDial")]
	[Browsable(true)]
	 public string Password  {
		get {
			try {
				
				return obj.Password();
			}
			catch(EngineException e) {
				throw new IPWorksNetdialException(e);
			}
		}
		set {
			try {
				
				obj.Password(value);
			}
			catch(EngineException e) {
				throw new IPWorksNetdialException(e);
			}
		}
	}

	[DefaultValue("")]
	[Description("This property reads the PhonebookEntry when dialing the remote machine.")]
	[Category("NetDial")]
	[Browsable(true)]
	 public string Phonebook  {
		get {
			try {
				
				return obj.PhonebookPath();
			}
			catch(EngineException e) {
				throw new IPWorksNetdialException(e);
			}
		}
		set {
			try {
				
				obj.PhonebookPath(value);
			}
			catch(EngineException e) {
				throw new IPWorksNetdialException(e);
			}
		}
	}

	[DefaultValue("")]
	[Description("The name of PhonebookEntry to use when dialing the remote machine.")]
	[Category("NetDial")]
	[Browsable(true)]
	 public string PhonebookEntry  {
		get {
			try {
				
				return obj.EntryName();
			}
			catch(EngineException e) {
				throw new IPWorksNetdialException(e);
			}
		}
		set {
			try {
				
				obj.EntryName(value);
			}
			catch(EngineException e) {
				throw new IPWorksNetdialException(e);
			}
		}
	}

	[DefaultValue("")]
	[Description("The number to dial when directly dialing the remote machine without the help of a PhonebookEntry .")]
	[Category("NetDial")]
	[Browsable(true)]
	 public string PhoneNumber  {
		get {
			try {
				
				return obj.PhoneNumber();
			}
			catch(EngineException e) {
				throw new IPWorksNetdialException(e);
			}
		}
		set {
			try {
				
				obj.PhoneNumber(value);
			}
			catch(EngineException e) {
				throw new IPWorksNetdialException(e);
			}
		}
	}

	[Category("NetDial")]
	[DefaultValue(true)]
	[ReadOnly(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Description("When true, Remote Access System (RAS) is available on the system.")]
	[Browsable(true)]
	 public bool RASAvailable  {
		get {
			try {
				
				return obj.CanConnect();
			}
			catch(EngineException e) {
				throw new IPWorksNetdialException(e);
			}
		}
	}

	[DefaultValue(60)]
	[Description("A timeout for the component.")]
	[Category("NetDial")]
	[Browsable(true)]
	 public int Timeout  {
		get {
			try {
				
				return obj.q();
			}
			catch(EngineException e) {
				throw new IPWorksNetdialException(e);
			}
		}
		set {
			try {
				
				obj.W(value);
			}
			catch(EngineException e) {
				throw new IPWorksNetdialException(e);
			}
		}
	}

	[DefaultValue("")]
	[Description("The name of the login user when directly dialing the remote machine.")]
	[Category("NetDial")]
	[Browsable(true)]
	 public string User  {
		get {
			try {
				
				return obj.UserName();
			}
			catch(EngineException e) {
				throw new IPWorksNetdialException(e);
			}
		}
		set {
			try {
				
				obj.UserName(value);
			}
			catch(EngineException e) {
				throw new IPWorksNetdialException(e);
			}
		}
	}

	/// <summary>
	/// The NodeID request is answered by NodeIdProvider without calling the engine. The comparison
	/// is exact and case-sensitive, so "nodeid" is passed to obj.Config.
	/// </summary>
	public string Config(string configurationString) {
			// The check runs outside the try, so anything LicenseHelper.L throws is not rewrapped.
			// rtk_pass is set only after L returns, so a failure is retried on the next call.
			if (rtk_pass == false) { LicenseHelper.L(27, typeof(Netdial), rtk); rtk_pass = true; }
		if (configurationString == "NodeID") {
			
			return NodeIdProvider.GetNodeId(); } else {
			try {
				
				return obj.Config(configurationString);
			}
			catch(EngineException e) {
				throw new IPWorksNetdialException(e);
			}
		}
	}
	/// <summary>
	/// Each method repeats the lazy license check and then calls one engine member; Connect calls
	/// Dial.
	/// </summary>
	public void Connect() {
			if (rtk_pass == false) { LicenseHelper.L(27, typeof(Netdial), rtk); rtk_pass = true; }
		try {
			obj.Dial();
		}
		catch(EngineException e) {
			throw new IPWorksNetdialException(e);
		}
	}
	/// <summary>
	/// CreateEntry maps to the engine's AddEntry.
	/// </summary>
	public void CreateEntry() {
			if (rtk_pass == false) { LicenseHelper.L(27, typeof(Netdial), rtk); rtk_pass = true; }
		try {
			obj.AddEntry();
		}
		catch(EngineException e) {
			throw new IPWorksNetdialException(e);
		}
	}
	public void DeleteEntry() {
			if (rtk_pass == false) { LicenseHelper.L(27, typeof(Netdial), rtk); rtk_pass = true; }
		try {
			obj.DeleteEntry();
		}
		catch(EngineException e) {
			throw new IPWorksNetdialException(e);
		}
	}
	public void Disconnect() {
			if (rtk_pass == false) { LicenseHelper.L(27, typeof(Netdial), rtk); rtk_pass = true; }
		try {
			obj.Disconnect();
		}
		catch(EngineException e) {
			throw new IPWorksNetdialException(e);
		}
	}
	public void DoEvents() {
			if (rtk_pass == false) { LicenseHelper.L(27, typeof(Netdial), rtk); rtk_pass = true; }
		try {
			obj.DoEvents();
		}
		catch(EngineException e) {
			throw new IPWorksNetdialException(e);
		}
	}
	public void Interrupt() {
			if (rtk_pass == false) { LicenseHelper.L(27, typeof(Netdial), rtk); rtk_pass = true; }
		try {
			obj.Interrupt();
		}
		catch(EngineException e) {
			throw new IPWorksNetdialException(e);
		}
	}
	public void ListConnections() {
			if (rtk_pass == false) { LicenseHelper.L(27, typeof(Netdial), rtk); rtk_pass = true; }
		try {
			obj.ListConnections();
		}
		catch(EngineException e) {
			throw new IPWorksNetdialException(e);
		}
	}
	public void ListDevices() {
			if (rtk_pass == false) { LicenseHelper.L(27, typeof(Netdial), rtk); rtk_pass = true; }
		try {
			obj.ListDevices();
		}
		catch(EngineException e) {
			throw new IPWorksNetdialException(e);
		}
	}
	/// <summary>
	/// ListPhonebook maps to the engine's ListEntries.
	/// </summary>
	public void ListPhonebook() {
			if (rtk_pass == false) { LicenseHelper.L(27, typeof(Netdial), rtk); rtk_pass = true; }
		try {
			obj.ListEntries();
		}
		catch(EngineException e) {
			throw new IPWorksNetdialException(e);
		}
	}
	/// <summary>
	/// ShowDialDialog maps to the engine's DialInteractive.
	/// </summary>
	public void ShowDialDialog() {
			if (rtk_pass == false) { LicenseHelper.L(27, typeof(Netdial), rtk); rtk_pass = true; }
		try {
			obj.DialInteractive();
		}
		catch(EngineException e) {
			throw new IPWorksNetdialException(e);
		}
	}
 } // end class Netdial

	internal sealed class NetdialExtraValues : LicenseProvider {
		/// <summary>
		/// Returning null for a null context makes LicenseManager.Validate throw LicenseException.
		/// </summary>
		public override License GetLicense(LicenseContext context, Type type, Object instance, bool allowExceptions) {
			int i = 0;
			global::Xmpp.ComponentLicense x = null;
			if (null == context) return null;
			// At runtime the saved key is looked up first. SecurityException and
			// UriFormatException are treated as "no saved key".
			if (context.UsageMode == LicenseUsageMode.Runtime) {
				string ruk = null;
				try {
					ruk = context.GetSavedLicenseKey(type, null);
				} catch(System.Security.SecurityException){}
				catch(System.UriFormatException){}
				if (ruk != null) {
					// The key is encoded with Encoding.Default plus a trailing NUL and copied into
					// the instance's RuntimeLicense. This cast requires the instance to be a
					// Netdial, which the constructor ensures by passing this to Validate.
					x = new global::Xmpp.ComponentLicense(System.Text.Encoding.Default.GetBytes(ruk + "\0"));
					Netdial comp = (Netdial)instance;
					comp.RuntimeLicense = ruk;
				}
				if (x != null) {
					return x;
				}
			}
			// This is reached at design time, or at runtime when no saved key was found. In a
			// design-time context, SetSavedLicenseKey records the generated key for later runtime
			// lookup.
			if (x == null)
			{
				string key = null;
				try {
					key = LicenseHelper.b(27, type, ref i);
				}
				catch(Exception){}
				if (key != null) {
					context.SetSavedLicenseKey(type, key);
				}
			}
			// A non-null license is returned even without a key, so Validate does not fail because
			// of this provider.
			return new global::Xmpp.ComponentLicense(null);
		}
	}

} // end namespace nsoftware.IPWorks

namespace nsoftware.IPWorks {
	/// <summary>
	/// The About property's editor; it delegates to the base helper p with the same number the
	/// component passes to LicenseHelper.
	/// </summary>
	[ComVisible(false)]
	public class AboutNetdialTypeEditor : TypeEditorBase {
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
			return p(27, context, provider, value);
		}
	}
} // end namespace nsoftware.IPWorks

namespace nsoftware.IPWorks {

	/// <summary>
	/// Each constructor forwards to IPWorksException. The protected one supports deserialization,
	/// and the internal one wraps an EngineException.
	/// </summary>
	[Serializable]
	public class IPWorksNntpException : IPWorksException {

		public IPWorksNntpException() : base() { }

		public IPWorksNntpException(string msg) : base(msg) { }

		public IPWorksNntpException(string msg, Exception e) : base(msg, e) { }

		protected IPWorksNntpException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) {}

		/// <summary>
		/// The override adds only the serialization-formatter permission demand; the serialized
		/// data comes entirely from the base class.
		/// </summary>
		[System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter=true)]
		public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
			base.GetObjectData(info, context);
		}

		internal IPWorksNntpException(EngineException e) : base(e) {}

	}

} // end namespace nsoftware.IPWorks

namespace nsoftware.IPWorks {
	using System;
	using global::Xmpp;
	/// <summary>
	/// Fields are internal so code in this assembly can fill them, while callers get read-only
	/// getters. Charset has no public getter, and values stay null, 0 or false until set.
	/// </summary>
	public class NntpConnectionStatusEventArgs : System.EventArgs {
		internal string Charset = null;
		internal string _ConnectionEvent = null;
		public string ConnectionEvent {
			get {
				return _ConnectionEvent;
			}
		}
		internal int _StatusCode = 0;
		public int StatusCode {
			get {
				return _StatusCode;
			}
		}
		internal string _Description = null;
		public string Description {
			get {
				return _Description;
			}
		}

		public NntpConnectionStatusEventArgs() {}
	}
	/// <summary>
	/// Only the direction code is exposed; it reads 0 if never assigned.
	/// </summary>
	public class NntpEndTransferEventArgs : System.EventArgs {
		internal string Charset = null;
		internal int _Direction = 0;
		public int Direction {
			get {
				return _Direction;
			}
		}

		public NntpEndTransferEventArgs() {}
	}
	/// <summary>
	/// Holds the same error code and description pair as the other error arguments.
	/// </summary>
	public class NntpErrorEventArgs : System.EventArgs {
		internal string Charset = null;
		internal int _ErrorCode = 0;
		public int ErrorCode {
			get {
				return _ErrorCode;
			}
		}
		internal string _Description = null;
		public string Description {
			get {
				return _Description;
			}
		}

		public NntpErrorEventArgs() {}
	}
	/// <summary>
	/// The group name, first and last article numbers and the posting flag are exposed read-only.
	/// </summary>
	public class NntpGroupListEventArgs : System.EventArgs {
		internal string Charset = null;
		internal string _Group = null;
		public string Group {
			get {
				return _Group;
			}
		}
		internal int _FirstArticle = 0;
		public int FirstArticle {
			get {
				return _FirstArticle;
			}
		}
		internal int _LastArticle = 0;
		public int LastArticle {
			get {
				return _LastArticle;
			}
		}
		internal bool _CanPost = false;
		public bool CanPost {
			get {
				return _CanPost;
			}
		}

		public NntpGroupListEventArgs() {}
	}
} // end namespace nsoftware.IPWorks
