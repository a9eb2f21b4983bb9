/*
 * Wraps an FTP engine object as a server control, so that each public property reads or writes a
 * matching getter or setter on the private engine and each method forwards to an
 * underscore-prefixed engine call. Engine failures arrive as EngineException and are rethrown
 * wrapped in the component's public exception types. The engine calls back through the public Fire
 * methods, which build event-argument objects, raise the matching event, and send any exception
 * thrown by a handler to OnError and then back into the engine. A license check runs in the
 * constructor and, if it has not passed there, again at the start of each method until it
 * succeeds; the rtk_pass flag records that it is done.
 */
using System;
using System.IO;
using System.Security;
using System.ComponentModel;
using Xmpp;
using System.Linq;

namespace nsoftware.IPWorks {
	/// <summary>
	/// LicenseProvider ties the LicenseManager.Validate calls in the constructor to the
	/// FtpExtraValues provider type; DefaultEvent names the event a designer selects first.
	/// </summary>
	[LicenseProvider(typeof(FtpExtraValues))]
	[DefaultEvent("OnTransfer")]
	public class Ftp : System.Web.UI.Control, IDirectoryListEvents {
		#region Event Handlers
		/// <summary>
		/// Each delegate takes the component as sender and a dedicated event-args type that the
		/// matching Fire method fills in.
		/// </summary>
		public delegate void OnConnectionStatusHandler(object sender, FtpConnectionStatusEventArgs e);
		public delegate void OnDirListHandler(object sender, FtpDirListEventArgs e);
		public delegate void OnEndTransferHandler(object sender, FtpEndTransferEventArgs e);
		public delegate void OnErrorHandler(object sender, FtpErrorEventArgs e);
		public delegate void OnPITrailHandler(object sender, FtpPITrailEventArgs e);
		public delegate void OnStartTransferHandler(object sender, FtpStartTransferEventArgs e);
		public delegate void OnTransferHandler(object sender, FtpTransferEventArgs e);
		#endregion
		
		#region Private Members
		/// <summary>
		/// Engine that does the protocol work; it is created in the constructor with this component
		/// as its callback target, and every property and method dereferences it.
		/// </summary>
		private FtpEngine       obj;
		/// <summary>
		/// Lock object handed to the engine at construction; SyncRoot reads and replaces the
		/// engine's sync object rather than this field.
		/// </summary>
		private Object   syncObj;
		/// <summary>
		/// Runtime key, taken from the constructor, set through RuntimeLicense, or derived lazily
		/// by its getter; methods pass it to LicenseHelper.L while rtk_pass is false.
		/// </summary>
		private string   rtk;
		/// <summary>
		/// Set to true once a license check has passed; each method tests it before forwarding to
		/// the engine.
		/// </summary>
		private bool     rtk_pass;
		/// <summary>
		/// Static key for LicenseManager.LockContext and UnlockContext; the same object must be
		/// passed to unlock that was used to lock.
		/// </summary>
		private static readonly object licenseManagerLock = new Object();
		/// <summary>
		/// Returns the HttpContext of the current request, or null outside a request.
		/// </summary>
		private static object GetHttpContextBase() { return System.Web.HttpContext.Current; }
		private static object httpCtx = null;
		/// <summary>
		/// Prefers httpCtx when set; any exception while reading the request context yields null,
		/// so the constructor then treats the host as non-web.
		/// </summary>
		private static object GetHttpContext() { 
			try { return httpCtx ?? GetHttpContextBase(); } catch { return null; }
		}
		/// <summary>
		/// Format string with three placeholders: {0} the component, {1} the control ID, {2} a text
		/// line; only Render uses it.
		/// </summary>
		private static string aspxRenderTemplate =	"<div style='display:inline-block;padding:4px;font:messagebox;color:buttontext;background-color:buttonface;border:solid 1px;border-color:buttonhighlight buttonshadow buttonshadow buttonhighlight;white-space:nowrap;'><b>{0}</b> - {1}<br/>{2}</div>";

		/// <summary>
		/// License object returned by LicenseManager.Validate in the constructor's last branch;
		/// MyDispose disposes and clears it.
		/// </summary>
		private System.ComponentModel.License lob;

		#endregion
		
		#region Constructors and Destructors
		/// <summary>
		/// The shorter constructors all chain into the two-argument one, passing null for the
		/// missing container or key.
		/// </summary>
		public Ftp() : this(null, null) {}

		public Ftp(string rtk) : this(null, rtk) { }

		public Ftp(System.ComponentModel.IContainer container) : this(container, null) { }
		
		/// <summary>
		/// Sets up the engine first, then picks one of four license paths depending on
		/// IEngineAccess.R(), a supplied key, and whether the code runs inside a web request at
		/// runtime.
		/// </summary>
		public Ftp(System.ComponentModel.IContainer container, string rtk){
			rtk_pass = false;
			// Registering with a designer container makes the container's disposal dispose this
			// component too.
			if(container != null) {
				container.Add(this);
			}
			// The defaults written here match the DefaultValue attributes on the properties
			// (Passive true, Timeout 60, TransferMode tmDefault, strings empty); an
			// EngineException while applying them is swallowed so construction goes on.
			try	{
				syncObj = new Object();
				obj = new FtpEngine(this, syncObj);
				obj.setAccount("");
				obj.setLocalFile("");
				obj.setOverwrite(false);
				obj.setPassive(true);
				obj.setPassword("");
				obj.setRemoteFile("");
				obj.setRemoteHost("");
				obj.setRemotePath("");
				obj.setTimeout(60);
				obj.setTransferMode((int) FtpTransferModes.tmDefault);
				obj.setUser("");
			}
			catch (EngineException) { }

			// When R() reports true, no license check is done at all and methods never call
			// LicenseHelper.L.
			if(IEngineAccess.R()) {
				rtk_pass = true;
			} 
			else {
				// A supplied key is checked at once; if L throws, the exception leaves the
				// constructor and rtk_pass is not set.
				if(rtk != null){
					this.rtk = rtk;
					LicenseHelper.L(17, typeof(Ftp), rtk);
					rtk_pass = true;
				}
				else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime){
					// CurrentContext is process-wide, so the swap is serialized for every thread
					// that locks on the same LicenseManager type object.
					lock (typeof(System.ComponentModel.LicenseManager)) {
						System.ComponentModel.LicenseContext origContext = System.ComponentModel.LicenseManager.CurrentContext;
						try {
							// The context is replaced before LockContext, because LicenseManager
							// rejects changes to CurrentContext while it is locked.
							System.ComponentModel.LicenseManager.CurrentContext = new RuntimeLicenseContext();
							System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
							System.ComponentModel.LicenseManager.Validate(typeof(Ftp),this);
						}
						catch (Exception) { }
						finally {
							// Unlocking must come before restoring origContext; assigning
							// CurrentContext while it is still locked throws
							// InvalidOperationException.
							System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
							System.ComponentModel.LicenseManager.CurrentContext = origContext;
						}
					}
				}
				else {
					// Outside a web request, Validate throws LicenseException when no valid
					// license is found; even on success rtk_pass stays false, so methods still run
					// LicenseHelper.L on their first call.
					lob = System.ComponentModel.LicenseManager.Validate(typeof(Ftp),this);
				}
			}
		}

		/// <summary>
		/// Releases the license before the engine; clearing lob keeps a later call from disposing
		/// it a second time.
		/// </summary>
		private void MyDispose() {
			if(lob != null){
				lob.Dispose();
				lob = null;
			}
			if(obj != null) obj.Dispose();
		}
		// Dispose provided with supporting code below
		#endregion

		#region Public Properties
		[Description("Runtime license key (derived automatically from the development license).")]
		[Category("FTP")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		public string RuntimeLicense {
			// A cached non-empty key is returned as is; otherwise LicenseHelper.b derives one, its
			// error code is discarded and exceptions are swallowed. Example: with rtk null and b
			// returning null, the getter returns "" and the next read tries b again.
			get { 
				if(rtk != null && rtk.Length > 0) return rtk;
				try {
					int rtk_errcode = 0;
					rtk = LicenseHelper.b(17, typeof(Ftp), ref rtk_errcode);
				} catch (Exception) { }					
				return rtk != null ? rtk : "";
			}
			// Null or empty values leave the current key unchanged, and "-" clears it: the first
			// line stores "-", the second sets rtk to null, so the next get derives a key again.
			set { 
				if(value != null && value.Length > 0) rtk = value;
				if(value == "-") rtk = null;
			}
		}
		#endregion

		#region Public Methods

		/// <summary>
		/// The finally block makes base.Dispose run even if MyDispose throws.
		/// </summary>
		public override void Dispose(){
			try {
				MyDispose();
			}
			finally{
				base.Dispose();
			}
		}
		/// <summary>
		/// Writes the labeled box only when there is no current HTTP request, such as on a design
		/// surface; during a real request the control renders nothing. {0} is filled with the
		/// component's ToString result.
		/// </summary>
		protected override void Render(System.Web.UI.HtmlTextWriter output) {
			if (System.Web.HttpContext.Current == null) {
				output.Write(string.Format(aspxRenderTemplate, this, ID, "IP*Works! V9 from /n software - <a href='http://www.nsoftware.com/'>www.nsoftware.com</a>."));
			}
		}
		#endregion

		#region Events
		
		/// <summary>
		/// These events are raised only through the Fire methods below, which the engine calls.
		/// </summary>
		[Description("Fired to indicate changes in connection state.")]
		public event OnConnectionStatusHandler OnConnectionStatus;
		
		[Description("Fired when a directory entry is received.")]
		public event OnDirListHandler OnDirList;
		
		[Description("Fired when a file completes downloading/uploading.")]
		public event OnEndTransferHandler OnEndTransfer;
		
		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError;
		
		[Description("Traces the commands sent to the server, and the respective replies.")]
		public event OnPITrailHandler OnPITrail;
		
		[Description("Fired when a file starts downloading/uploading.")]
		public event OnStartTransferHandler OnStartTransfer;
		
		[Description("Fired during file download/upload.")]
		public event OnTransferHandler OnTransfer;

	#endregion
		
		#region Event Trigger Methods
		/// <summary>
		/// With no subscriber the method returns without building arguments. A handler exception is
		/// wrapped with code -1 and an "External application error" prefix, shown to OnError if
		/// subscribed, and then handed to the engine through obj.d; an exception thrown by the
		/// OnError handler itself is not caught and escapes before obj.d runs.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireConnectionStatus(string connectionEvent, int statusCode, string description)
		{
			if (OnConnectionStatus != null)
			{
				FtpConnectionStatusEventArgs e = new FtpConnectionStatusEventArgs();
				e.Charset = obj.GetCharset();
				e._ConnectionEvent = connectionEvent;
				e._StatusCode = statusCode;
				e._Description = description;

			   	try {
					OnConnectionStatus(this, e);
				} catch (Exception ex) {
					EngineException iwex = new EngineException(ex, -1, "External application error: " + ex.Message);
					if (OnError != null)
					{
						FtpErrorEventArgs errargs = new FtpErrorEventArgs();
						errargs._ErrorCode = iwex.e();
						errargs._Description = iwex.Message;
						OnError(this,errargs);
					}
					obj.d(iwex);
				}
			}
		}

		/// <summary>
		/// Raised for each directory entry the engine parses, carrying both the raw line and its
		/// split fields; handler exceptions take the same OnError-then-engine path as
		/// FireConnectionStatus.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireDirList(string dirEntry, string fileName, bool isDir, long fileSize, string fileTime)
		{
			if (OnDirList != null)
			{
				FtpDirListEventArgs e = new FtpDirListEventArgs();
				e.Charset = obj.GetCharset();
				e._DirEntry = dirEntry;
				e._FileName = fileName;
				e._IsDir = isDir;
				e._FileSize = fileSize;
				e._FileTime = fileTime;

			   	try {
					OnDirList(this, e);
				} catch (Exception ex) {
					EngineException iwex = new EngineException(ex, -1, "External application error: " + ex.Message);
					if (OnError != null)
					{
						FtpErrorEventArgs errargs = new FtpErrorEventArgs();
						errargs._ErrorCode = iwex.e();
						errargs._Description = iwex.Message;
						OnError(this,errargs);
					}
					obj.d(iwex);
				}
			}
		}

		/// <summary>
		/// direction is passed through as an int without checking; handler exceptions are routed as
		/// in the other Fire methods.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireEndTransfer(int direction)
		{
			if (OnEndTransfer != null)
			{
				FtpEndTransferEventArgs e = new FtpEndTransferEventArgs();
				e.Charset = obj.GetCharset();
				e._Direction = direction;

			   	try {
					OnEndTransfer(this, e);
				} catch (Exception ex) {
					EngineException iwex = new EngineException(ex, -1, "External application error: " + ex.Message);
					if (OnError != null)
					{
						FtpErrorEventArgs errargs = new FtpErrorEventArgs();
						errargs._ErrorCode = iwex.e();
						errargs._Description = iwex.Message;
						OnError(this,errargs);
					}
					obj.d(iwex);
				}
			}
		}

		/// <summary>
		/// Unlike the other Fire methods, a handler exception here is not passed to OnError again,
		/// which would re-enter the failing handler; it goes straight to the engine through obj.d.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireError(int errorCode, string description)
		{
			if (OnError != null)
			{
				FtpErrorEventArgs e = new FtpErrorEventArgs();
				e.Charset = obj.GetCharset();
				e._ErrorCode = errorCode;
				e._Description = description;

            	try {
					OnError(this, e);
				} catch (Exception ex) {
					EngineException iwex = new EngineException(ex, -1, "External application error: " + ex.Message);
					obj.d(iwex);
				}
			}
		}

		/// <summary>
		/// Carries each command and reply line with its direction; called once per line, so a slow
		/// handler slows the whole session.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
	public void FirePITrail(int direction, string message)
		{
			if (OnPITrail != null)
			{
				FtpPITrailEventArgs e = new FtpPITrailEventArgs();
				e.Charset = obj.GetCharset();
				e._Direction = direction;
				e._Message = message;

			   	try {
					OnPITrail(this, e);
				} catch (Exception ex) {
					EngineException iwex = new EngineException(ex, -1, "External application error: " + ex.Message);
					if (OnError != null)
					{
						FtpErrorEventArgs errargs = new FtpErrorEventArgs();
						errargs._ErrorCode = iwex.e();
						errargs._Description = iwex.Message;
						OnError(this,errargs);
					}
					obj.d(iwex);
				}
			}
		}

		/// <summary>
		/// Mirrors FireEndTransfer for the start of a transfer, with the same error routing.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireStartTransfer(int direction)
		{
			if (OnStartTransfer != null)
			{
				FtpStartTransferEventArgs e = new FtpStartTransferEventArgs();
				e.Charset = obj.GetCharset();
				e._Direction = direction;

			   	try {
					OnStartTransfer(this, e);
				} catch (Exception ex) {
					EngineException iwex = new EngineException(ex, -1, "External application error: " + ex.Message);
					if (OnError != null)
					{
						FtpErrorEventArgs errargs = new FtpErrorEventArgs();
						errargs._ErrorCode = iwex.e();
						errargs._Description = iwex.Message;
						OnError(this,errargs);
					}
					obj.d(iwex);
				}
			}
		}

		/// <summary>
		/// The byte array is stored in the args as given, without copying, so a handler sees the
		/// engine's buffer for this chunk.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text)
		{
			if (OnTransfer != null)
			{
				FtpTransferEventArgs e = new FtpTransferEventArgs();
				e.Charset = obj.GetCharset();
				e._Direction = direction;
				e._BytesTransferred = bytesTransferred;
				e._PercentDone = percentDone;
				e._TextB = text;

			   	try {
					OnTransfer(this, e);
				} catch (Exception ex) {
					EngineException iwex = new EngineException(ex, -1, "External application error: " + ex.Message);
					if (OnError != null)
					{
						FtpErrorEventArgs errargs = new FtpErrorEventArgs();
						errargs._ErrorCode = iwex.e();
						errargs._Description = iwex.Message;
						OnError(this,errargs);
					}
					obj.d(iwex);
				}
			}
		}
		#endregion

#region Properties
		
		/// <summary>
		/// Each read builds a new DirEntryList around the engine's current list; unlike the other
		/// properties, a failure here is rethrown as IPWorksException.
		/// </summary>
		[Description("Collection of entries resulting in the last directory listing.")]
		[Category("FTP")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public DirEntryList DirList {
			get {
				try	{
					return new DirEntryList(obj.getDirList(), true);
				}
				catch (EngineException ex) {
					throw new IPWorksException(ex);
				}
			}
		}

		/// <summary>
		/// The getter wraps the engine's FirewallSettings in a new Firewall on each read, or
		/// returns null when the engine has none; the setter unwraps the value, and null is passed
		/// to the engine as null.
		/// </summary>
		[Description("A set of properties related to firewall access.")]
		[Category("FTP")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public Firewall Firewall {
			get {
				try	{
					FirewallSettings ret = obj.getFirewall();
					if(ret == null) return null;
					return new Firewall(ret);
				}
				catch (EngineException ex) {
					throw new IPWorksFtpException(ex);
				}
			}
			set {
				try	{
					obj.setFirewall(value != null ? value.Unwrap() : null);
				}
				catch (EngineException ex) {
					throw new IPWorksFtpException(ex);
				}
			}
		}
		
		/// <summary>
		/// Found by the designer through the ShouldSerialize naming convention; it reads the
		/// Firewall getter, so an engine error surfaces during serialization.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		bool ShouldSerializeFirewall() {  return this.Firewall != null;  }

		/// <summary>
		/// Like the other simple properties, both accessors forward to the engine and rethrow
		/// EngineException as IPWorksFtpException with no local caching.
		/// </summary>
		[Description("The user account to login with.")]
		[Category("FTP")]
		[Browsable(true)]
		[DefaultValue("")]
		public string Account {
			get {
				try	{
					return obj.getAccount();
				}
				catch (EngineException ex) {
					throw new IPWorksFtpException(ex);
				}
			}
			set {
				try	{
					obj.setAccount(value);
				}
				catch (EngineException ex) {
					throw new IPWorksFtpException(ex);
				}
			}
		}
		
		/// <summary>
		/// Effectively write-only: the getter always returns "" whatever was sent, and the setter
		/// passes the text to the engine.
		/// </summary>
		[Description("Used to send additional commands directly to the server.")]
		[Category("FTP")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		public string Command {
			get {
				try	{
					return "";
				}
				catch (EngineException ex) {
					throw new IPWorksFtpException(ex);
				}
			}
			set {
				try	{
					obj.setCommand(value);
				}
				catch (EngineException ex) {
					throw new IPWorksFtpException(ex);
				}
			}
		}
		
		/// <summary>
		/// Assigning true or false goes to the engine, which decides whether to open or close the
		/// connection.
		/// </summary>
		[Description("Shows whether the component is connected.")]
		[Category("FTP")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(false)]
		public bool Connected {
			get {
				try	{
					return obj.getConnected();
				}
				catch (EngineException ex) {
					throw new IPWorksFtpException(ex);
				}
			}
			set {
				try	{
					obj.setConnected(value);
				}
				catch (EngineException ex) {
					throw new IPWorksFtpException(ex);
				}
			}
		}
		
		/// <summary>
		/// Read-only values that the engine reports for the file named by RemoteFile.
		/// </summary>
		[Description("Returns True if the file specified by RemoteFile exists on the remote server.")]
		[Category("FTP")]
		[Browsable(false)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(false)]
		public bool FileExists {
			get {
				try	{
					return obj.getFileExists();
				}
				catch (EngineException ex) {
					throw new IPWorksFtpException(ex);
				}
			}
		}
		
		[Description("The size of the file pointed to by RemoteFile .")]
		[Category("FTP")]
		[Browsable(false)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue((long)0)]
		public long FileSize {
			get {
				try	{
					return obj.getFileSize();
				}
				catch (EngineException ex) {
					throw new IPWorksFtpException(ex);
				}
			}
		}
		
		[Description("The last modification time of the file pointed to by RemoteFile .")]
		[Category("FTP")]
		[Browsable(false)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		public string FileTime {
			get {
				try	{
					return obj.getFileTime();
				}
				catch (EngineException ex) {
					throw new IPWorksFtpException(ex);
				}
			}
		}
		
		/// <summary>
		/// Read-only; reflects the engine's current busy state.
		/// </summary>
		[Description("The current status of the component.")]
		[Category("FTP")]
		[Browsable(true)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(true)]
		public bool Idle {
			get {
				try	{
					return obj.getIdle();
				}
				catch (EngineException ex) {
					throw new IPWorksFtpException(ex);
				}
			}
		}
		
		[Description("The last reply from the server.")]
		[Category("FTP")]
		[Browsable(true)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		public string LastReply {
			get {
				try	{
					return obj.getLastReply();
				}
				catch (EngineException ex) {
					throw new IPWorksFtpException(ex);
				}
			}
		}
		
		[Description("The path to a local file for download/upload.  If the file exists, it is overwritten.")]
		[Category("FTP")]
		[Browsable(true)]
		[DefaultValue("")]
		public string LocalFile {
			get {
				try	{
					return obj.getLocalFile();
				}
				catch (EngineException ex) {
					throw new IPWorksFtpException(ex);
				}
			}
			set {
				try	{
					obj.setLocalFile(value);
				}
				catch (EngineException ex) {
					throw new IPWorksFtpException(ex);
				}
			}
		}
		
		[Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
		[Category("FTP")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		public string LocalHost {
			get {
				try	{
					return obj.getLocalHost();
				}
				catch (EngineException ex) {
					throw new IPWorksFtpException(ex);
				}
			}
			set {
				try	{
					obj.setLocalHost(value);
				}
				catch (EngineException ex) {
					throw new IPWorksFtpException(ex);
				}
			}
		}
		
		[Description("Indicates whether or not the component should overwrite files during transfer.")]
		[Category("FTP")]
		[Browsable(true)]
		[DefaultValue(false)]
		public bool Overwrite {
			get {
				try	{
					return obj.getOverwrite();
				}
				catch (EngineException ex) {
					throw new IPWorksFtpException(ex);
				}
			}
			set {
				try	{
					obj.setOverwrite(value);
				}
				catch (EngineException ex) {
					throw new IPWorksFtpException(ex);
				}
			}
		}
		
		[Description("Controls whether to direct the server into passive mode.  Recommended if behind a firewall.")]
		[Category("FTP")]
		[Browsable(true)]
		[DefaultValue(true)]
		public bool Passive {
			get {
				try	{
					return obj.getPassive();
				}
				catch (EngineException ex) {
					throw new IPWorksFtpException(ex);
				}
			}
			set {
				try	{
					obj.setPassive(value);
				}
				catch (EngineException ex) {
					throw new IPWorksFtpException(ex);
				}
			}
		}
		
		[Description("The password to log in.")]
		[Category("FTP")]
		[Browsable(true)]
		[DefaultValue("")]
		public string Password {
			get {
				try	{
					return obj.getPassword();
				}
				catch (EngineException ex) {
					throw new IPWorksFtpException(ex);
				}
			}
			set {
				try	{
					obj.setPassword(value);
				}
				catch (EngineException ex) {
					throw new IPWorksFtpException(ex);
				}
			}
		}
		
		[Description("The name of the remote file for uploading, downloading, etc.")]
		[Category("FTP")]
		[Browsable(true)]
		[DefaultValue("")]
		public string RemoteFile {
			get {
				try	{
					return obj.getRemoteFile();
				}
				catch (EngineException ex) {
					throw new IPWorksFtpException(ex);
				}
			}
			set {
				try	{
					obj.setRemoteFile(value);
				}
				catch (EngineException ex) {
					throw new IPWorksFtpException(ex);
				}
			}
		}
		
		[Description("The domain name or IP address of the FTP server.")]
		[Category("FTP")]
		[Browsable(true)]
		[DefaultValue("")]
		public string RemoteHost {
			get {
				try	{
					return obj.getRemoteHost();
				}
				catch (EngineException ex) {
					throw new IPWorksFtpException(ex);
				}
			}
			set {
				try	{
					obj.setRemoteHost(value);
				}
				catch (EngineException ex) {
					throw new IPWorksFtpException(ex);
				}
			}
		}
		
		[Description("The current path in the FTP server.")]
		[Category("FTP")]
		[Browsable(true)]
		[DefaultValue("")]
		public string RemotePath {
			get {
				try	{
					return obj.getRemotePath();
				}
				catch (EngineException ex) {
					throw new IPWorksFtpException(ex);
				}
			}
			set {
				try	{
					obj.setRemotePath(value);
				}
				catch (EngineException ex) {
					throw new IPWorksFtpException(ex);
				}
			}
		}
		
		/// <summary>
		/// The constructor does not set this, so its starting value is whatever the engine starts
		/// with.
		/// </summary>
		[Description("The port for the FTP service (default is 21).")]
		[Category("FTP")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(21)]
		public int RemotePort {
			get {
				try	{
					return obj.getRemotePort();
				}
				catch (EngineException ex) {
					throw new IPWorksFtpException(ex);
				}
			}
			set {
				try	{
					obj.setRemotePort(value);
				}
				catch (EngineException ex) {
					throw new IPWorksFtpException(ex);
				}
			}
		}
		
		/// <summary>
		/// Held as a string, with a default of "0"; the constructor does not set it, so its
		/// starting value comes from the engine.
		/// </summary>
		[Description("The byte index in RemoteFile and LocalFile from which to start the transmission.")]
		[Category("FTP")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("0")]
		public string StartByte {
			get {
				try	{
					return obj.getStartByte();
				}
				catch (EngineException ex) {
					throw new IPWorksFtpException(ex);
				}
			}
			set {
				try	{
					obj.setStartByte(value);
				}
				catch (EngineException ex) {
					throw new IPWorksFtpException(ex);
				}
			}
		}
		
		[Description("A timeout for the component.")]
		[Category("FTP")]
		[Browsable(true)]
		[DefaultValue(60)]
		public int Timeout {
			get {
				try	{
					return obj.getTimeout();
				}
				catch (EngineException ex) {
					throw new IPWorksFtpException(ex);
				}
			}
			set {
				try	{
					obj.setTimeout(value);
				}
				catch (EngineException ex) {
					throw new IPWorksFtpException(ex);
				}
			}
		}
		
		/// <summary>
		/// Cast between int and the enum in both directions with no range check, so any int the
		/// engine returns becomes an enum value.
		/// </summary>
		[Description("The transfer mode (ASCII or Binary).  If the value is 0 (default), the initial server mode will be used.")]
		[Category("FTP")]
		[Browsable(true)]
		[DefaultValue(FtpTransferModes.tmDefault)]
		public FtpTransferModes TransferMode {
			get {
				try	{
					return (FtpTransferModes)obj.getTransferMode();
				}
				catch (EngineException ex) {
					throw new IPWorksFtpException(ex);
				}
			}
			set {
				try	{
					obj.setTransferMode((int)value);
				}
				catch (EngineException ex) {
					throw new IPWorksFtpException(ex);
				}
			}
		}
		
		[Description("The user identifier to use for login.")]
		[Category("FTP")]
		[Browsable(true)]
		[DefaultValue("")]
		public string User {
			get {
				try	{
					return obj.getUser();
				}
				catch (EngineException ex) {
					throw new IPWorksFtpException(ex);
				}
			}
			set {
				try	{
					obj.setUser(value);
				}
				catch (EngineException ex) {
					throw new IPWorksFtpException(ex);
				}
			}
		}
		
		/// <summary>
		/// The setter discards assignments, so values a designer writes back have no effect.
		/// </summary>
		[Description("Information about the component. Click to visit the product web page.")]
		[ParenthesizePropertyName(true)]
		[DefaultValue("IP*Works! V9 - www.nsoftware.com")]
		[Editor(typeof(nsoftware.IPWorks.AboutFtpTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public string About {
			get{ return "IP*Works! V9 [Build 6083]"; }
			set {}
		}
		#endregion
		
		#region Methods

		/// <summary>
		/// Both accessors go to the engine, which received syncObj in the constructor.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public object SyncRoot {
				get { return obj.GetSyncRoot(); }
				set { obj.SetSync(value); }
		}
		/// <summary>
		/// Like every method below, it first runs LicenseHelper.L if no check has passed; success
		/// sets rtk_pass so later calls skip it, while an exception leaves the flag false and the
		/// check runs again on the next call.
		/// </summary>
		public void Abort() {
			if(!rtk_pass) {
				LicenseHelper.L(17, typeof(Ftp), rtk);
				rtk_pass = true;
			}
			try	{
				obj._Abort();
			}
			catch (EngineException ex) {
				throw new IPWorksFtpException(ex);
			}
		}
		
		public void Append() {
			if(!rtk_pass) {
				LicenseHelper.L(17, typeof(Ftp), rtk);
				rtk_pass = true;
			}
			try	{
				obj._Append();
			}
			catch (EngineException ex) {
				throw new IPWorksFtpException(ex);
			}
		}
		
		/// <summary>
		/// The license gate runs before the shortcut; only the exact, case-sensitive string
		/// "NodeID" is answered by NodeIdProvider without the engine, and every other string goes
		/// to obj.Config.
		/// </summary>
		public string Config(string configurationString) {
			if(!rtk_pass) {
				LicenseHelper.L(17, typeof(Ftp), rtk);
				rtk_pass = true;
			}
			if(configurationString == "NodeID"){
				return NodeIdProvider.GetNodeId();
			}
			try	{
				return obj.Config(configurationString);
			}
			catch (EngineException ex) {
				throw new IPWorksFtpException(ex);
			}
		}
		
		/// <summary>
		/// The file name goes to the engine unchanged.
		/// </summary>
		public void DeleteFile(string fileName) {
			if(!rtk_pass) {
				LicenseHelper.L(17, typeof(Ftp), rtk);
				rtk_pass = true;
			}
			try	{
				obj._DeleteFile(fileName);
			}
			catch (EngineException ex) {
				throw new IPWorksFtpException(ex);
			}
		}
		
		/// <summary>
		/// Lets the engine handle pending work; errors are wrapped like those of the other methods.
		/// </summary>
		public void DoEvents() {
			if(!rtk_pass) {
				LicenseHelper.L(17, typeof(Ftp), rtk);
				rtk_pass = true;
			}
			try	{
				obj._DoEvents();
			}
			catch (EngineException ex) {
				throw new IPWorksFtpException(ex);
			}
		}
		
		/// <summary>
		/// During the transfer the engine calls FireStartTransfer, FireTransfer and FireEndTransfer
		/// on this component.
		/// </summary>
		public void Download() {
			if(!rtk_pass) {
				LicenseHelper.L(17, typeof(Ftp), rtk);
				rtk_pass = true;
			}
			try	{
				obj._Download();
			}
			catch (EngineException ex) {
				throw new IPWorksFtpException(ex);
			}
		}
		
		public void Interrupt() {
			if(!rtk_pass) {
				LicenseHelper.L(17, typeof(Ftp), rtk);
				rtk_pass = true;
			}
			try	{
				obj._Interrupt();
			}
			catch (EngineException ex) {
				throw new IPWorksFtpException(ex);
			}
		}
		
		/// <summary>
		/// Each entry the engine receives is reported through FireDirList.
		/// </summary>
		public void ListDirectory() {
			if(!rtk_pass) {
				LicenseHelper.L(17, typeof(Ftp), rtk);
				rtk_pass = true;
			}
			try	{
				obj._ListDirectory();
			}
			catch (EngineException ex) {
				throw new IPWorksFtpException(ex);
			}
		}
		
		public void ListDirectoryLong() {
			if(!rtk_pass) {
				LicenseHelper.L(17, typeof(Ftp), rtk);
				rtk_pass = true;
			}
			try	{
				obj._ListDirectoryLong();
			}
			catch (EngineException ex) {
				throw new IPWorksFtpException(ex);
			}
		}
		
		public void Logoff() {
			if(!rtk_pass) {
				LicenseHelper.L(17, typeof(Ftp), rtk);
				rtk_pass = true;
			}
			try	{
				obj._Logoff();
			}
			catch (EngineException ex) {
				throw new IPWorksFtpException(ex);
			}
		}
		
		public void Logon() {
			if(!rtk_pass) {
				LicenseHelper.L(17, typeof(Ftp), rtk);
				rtk_pass = true;
			}
			try	{
				obj._Logon();
			}
			catch (EngineException ex) {
				throw new IPWorksFtpException(ex);
			}
		}
		
		public void MakeDirectory(string newDir) {
			if(!rtk_pass) {
				LicenseHelper.L(17, typeof(Ftp), rtk);
				rtk_pass = true;
			}
			try	{
				obj._MakeDirectory(newDir);
			}
			catch (EngineException ex) {
				throw new IPWorksFtpException(ex);
			}
		}
		
		public void RemoveDirectory(string dirName) {
			if(!rtk_pass) {
				LicenseHelper.L(17, typeof(Ftp), rtk);
				rtk_pass = true;
			}
			try	{
				obj._RemoveDirectory(dirName);
			}
			catch (EngineException ex) {
				throw new IPWorksFtpException(ex);
			}
		}
		
		/// <summary>
		/// Only the new name is passed to the engine.
		/// </summary>
		public void RenameFile(string newName) {
			if(!rtk_pass) {
				LicenseHelper.L(17, typeof(Ftp), rtk);
				rtk_pass = true;
			}
			try	{
				obj._RenameFile(newName);
			}
			catch (EngineException ex) {
				throw new IPWorksFtpException(ex);
			}
		}
		
		/// <summary>
		/// Any Stream converts to the engine's MessageStream, which writes through it.
		/// </summary>
		public void SetDownloadStream(Stream downloadStream) {
			// The cast runs inside the try, but only EngineException is caught, so any other
			// exception from the cast reaches the caller unwrapped.
			if(!rtk_pass) {
				LicenseHelper.L(17, typeof(Ftp), rtk);
				rtk_pass = true;
			}
			try	{
				obj._SetDownloadStream((MessageStream)downloadStream);
			}
			catch (EngineException ex) {
				throw new IPWorksFtpException(ex);
			}
		}
		
		/// <summary>
		/// Any Stream converts to the engine's MessageStream, which reads through it.
		/// </summary>
		public void SetUploadStream(Stream uploadStream) {
			// Same cast and catch behavior as SetDownloadStream.
			if(!rtk_pass) {
				LicenseHelper.L(17, typeof(Ftp), rtk);
				rtk_pass = true;
			}
			try	{
				obj._SetUploadStream((MessageStream)uploadStream);
			}
			catch (EngineException ex) {
				throw new IPWorksFtpException(ex);
			}
		}
		
		/// <summary>
		/// Forwards to the engine's unique-store operation.
		/// </summary>
		public void StoreUnique() {
			if(!rtk_pass) {
				LicenseHelper.L(17, typeof(Ftp), rtk);
				rtk_pass = true;
			}
			try	{
				obj._StoreUnique();
			}
			catch (EngineException ex) {
				throw new IPWorksFtpException(ex);
			}
		}
		
		/// <summary>
		/// Progress is reported through the same transfer events as Download.
		/// </summary>
		public void Upload() {
			if(!rtk_pass) {
				LicenseHelper.L(17, typeof(Ftp), rtk);
				rtk_pass = true;
			}
			try	{
				obj._Upload();
			}
			catch (EngineException ex) {
				throw new IPWorksFtpException(ex);
			}
		}
		
		#endregion
	}

}
