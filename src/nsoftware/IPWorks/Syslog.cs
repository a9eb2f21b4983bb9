/*
 * Exposes a syslog client as an ASP.NET control. The constructor creates a SyslogClient, passing
 * itself as the IPacketEvents sink along with a private lock object, sets the port defaults and
 * then settles licensing. Properties and methods forward to that engine and rethrow each
 * EngineException as IPWorksSyslogException. FirePacketIn and FireError copy values into
 * event-argument objects and raise the public events; an exception from a handler becomes an
 * EngineException passed back to the engine through d. Config, DoEvents and SendPacket check
 * rtk_pass first and call LicenseHelper.L once if no license was settled at construction.
 */
namespace nsoftware.IPWorks {
    using System;
    using System.ComponentModel;


    using System.Drawing.Design;
    using global::Xmpp;
    using System.Web.UI;
    using System.Runtime.InteropServices;

    #region IPWorksSyslogException

    [Serializable]
    public class IPWorksSyslogException : IPWorksException {
        public IPWorksSyslogException() : base() {
        }

        public IPWorksSyslogException(string msg) : base(msg) {
        }

        public IPWorksSyslogException(string msg, Exception e) : base(msg, e) {
        }

        /// <summary>
        /// This constructor is needed to deserialize this [Serializable] exception; neither it nor
        /// GetObjectData adds fields beyond the base.
        /// </summary>
        protected IPWorksSyslogException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) {
        }

        [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter=true)]
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
            base.GetObjectData(info, context);
        }

        /// <summary>
        /// Every property and method wrapper below uses this constructor to rethrow an engine
        /// failure as this component's exception type.
        /// </summary>
        internal IPWorksSyslogException(EngineException e) : base(e) {
        }
    }

    #endregion

    #region EventArg Classes

    public class SyslogErrorEventArgs : System.EventArgs {
        public int ErrorCode {
            get { return _ErrorCode; }
        }
        public string Description {
            get { return _Description; }
        }

        internal string Charset = null;

        // member variables
        internal int _ErrorCode = 0;
        internal string _Description = null;
    }

    public class SyslogPacketInEventArgs : System.EventArgs {
        public int FacilityCode {
            get { return _FacilityCode; }
        }
        public string Facility {
            get { return _Facility; }
        }
        public int SeverityCode {
            get { return _SeverityCode; }
        }
        public string Severity {
            get { return _Severity; }
        }
        public string Timestamp {
            get { return _Timestamp; }
        }
        public string Hostname {
            get { return _Hostname; }
        }
        public string Message {
            get { return _Message; }
        }
        public bool Conforms {
            get { return _Conforms; }
        }
        /// <summary>
        /// Returns the array that was given to FirePacketIn, not a copy, so a change made by one
        /// handler is seen by later handlers of the same event.
        /// </summary>
        public byte[] PacketB {
            get { return _PacketB; }
        }
        /// <summary>
        /// Decodes the raw bytes with the engine charset captured when the event fired, and builds
        /// a new string on each read.
        /// </summary>
        public string Packet {
            get { return TextDecoder.Decode(PacketB, Charset); }
        }
        public string SourceAddress {
            get { return _SourceAddress; }
        }
        public int SourcePort {
            get { return _SourcePort; }
        }

        internal string Charset = null;

        // member variables
        internal int _FacilityCode = 0;
        internal string _Facility = null;
        internal int _SeverityCode = 0;
        internal string _Severity = null;
        internal string _Timestamp = null;
        internal string _Hostname = null;
        internal string _Message = null;
        internal bool _Conforms = false;
        internal byte[] _PacketB = null;
        internal string _SourceAddress = null;
        internal int _SourcePort = 0;

    }

    #endregion

    #region Control Class

    /// <summary>
    /// DefaultEvent makes designers wire OnPacketIn on double-click, and LicenseProvider routes
    /// LicenseManager.Validate for this type to SyslogExtraValues.
    /// </summary>
    [DefaultEvent("OnPacketIn")]
    [LicenseProvider(typeof(SyslogExtraValues))]
    public class Syslog : System.Web.UI.Control, IPacketEvents {

        private static object GetHttpContextBase() { return System.Web.HttpContext.Current; } 
        /// <summary>
        /// Prefers the static httpCtx and otherwise uses the current request's context; any
        /// exception while reading it yields null, which steers the constructor away from the
        /// ASP.NET branch.
        /// </summary>
        private static object GetHttpContext() {
            try {
                return httpCtx ?? GetHttpContextBase();
            }
            catch {
                return null;
            }
        }

        // member variables
        private static readonly object licenseManagerLock = new object();
        private static object httpCtx = null;

        /// <summary>
        /// The engine behind every property, method and event; it stays null if its constructor
        /// throws an EngineException, because that exception is swallowed below.
        /// </summary>
        private SyslogClient obj;
        /// <summary>
        /// Lock object handed to the engine at construction; SyncRoot reads and replaces the
        /// engine's copy.
        /// </summary>
        private object syncObj;
        private string rtk;
        /// <summary>
        /// Holds the license returned by Validate in the design-time branch; MyDispose disposes and
        /// clears it.
        /// </summary>
        private System.ComponentModel.License lob;

        public Syslog() : this(null, null) {}
        public Syslog(string rtk) : this(null, rtk) {}
        public Syslog(IContainer container) : this(container, null) {}

        /// <summary>
        /// Set once licensing is settled; while it is false, the first Config, DoEvents or
        /// SendPacket call runs LicenseHelper.L and then sets it.
        /// </summary>
        bool rtk_pass = false;
        public Syslog(IContainer container, string rtk) {
            if (container != null)
                container.Add(this);

            try {
                syncObj = new Object();

                obj = new SyslogClient(this, syncObj);
                // set default values for properties
                obj.SetLocalPort (514);
                obj.eb ("255.255.255.255");
                obj.eC (514);
            }
            catch (EngineException) {
            }

            // IPWorks runtime license
            if (IEngineAccess.R()) {
                // When IEngineAccess.R() holds, no license call is made at all.
                rtk_pass = true;
            } else {
                // if runtime key, don't call Validate
                if (rtk != null){
                    this.rtk = rtk;
                    // With an explicit key, no LicenseManager validation runs; the key goes to
                    // LicenseHelper.L under code 62 and the lazy check is marked done.
                    LicenseHelper.L (62, typeof(Syslog), rtk);
                    rtk_pass = true;
                } else if (GetHttpContext() != null && (LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime)) {
                    // asp.net preview -- temporarily revert CurrentContext for design license
                    lock (typeof(LicenseManager)) {
                        // Inside an ASP.NET request in runtime mode, validation runs under a fresh
                        // RuntimeLicenseContext; the lock on typeof(LicenseManager) serialises
                        // this swap between instances built on different threads.
                        LicenseContext savedLicenseContext = LicenseManager.CurrentContext;
                        try {
                            LicenseManager.CurrentContext = new RuntimeLicenseContext();
                            // Locking after the assignment stops other code from replacing
                            // CurrentContext while Validate runs.
                            LicenseManager.LockContext(licenseManagerLock);
                            // Any failure here is swallowed and the returned license is discarded;
                            // rtk_pass stays false, so the license is checked again on first use.
                            LicenseManager.Validate(typeof(Syslog), this);
                        }
                        catch(Exception) {
                        }
                        finally {
                            // UnlockContext must come before CurrentContext is restored, because
                            // LicenseManager refuses to change the context while it is locked.
                            LicenseManager.UnlockContext(licenseManagerLock);
                            LicenseManager.CurrentContext = savedLicenseContext;
                        }
                    }
                } else {
                    // design time, runtime license, bubble up exception
                    lob = LicenseManager.Validate(typeof(Syslog), this);
                }
            }
        }

        private void MyDispose () {
            // Clearing lob after disposal stops a second Dispose from disposing the license again.
            if (lob != null) {
                lob.Dispose();
                lob = null;
            }

            if (obj != null)
               obj.Dispose();

        }
        #region Runtime and Help
        [DefaultValue("")]
        [Browsable(false)]
        [Description("Runtime license key (derived automatically from the development license).")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Category("SysLog")]
        public string RuntimeLicense {
            get {
                // A stored non-empty key wins. Otherwise a key is fetched with code 62 and cached
                // in rtk; an exception leaves rtk as it was, and a null rtk is returned as an
                // empty string.
                if (rtk != null && rtk.Length > 0) {
                    return rtk;
                }
                try {
                    int hresult = 0;
                    rtk = LicenseHelper.b(62, typeof(Syslog), ref hresult);
                }
                catch (Exception) {
                }
                return rtk ?? String.Empty;
            }
            set {
                // Null and empty values are ignored. The value "-" passes the length test and is
                // stored, then the next line clears rtk, so the getter fetches a key again.
                if (value != null && value.Length > 0) rtk = value;
                if (value == "-") rtk = null;
            }
        }

        /// <summary>
        /// The finally block makes base.Dispose run even when MyDispose throws.
        /// </summary>
        public override void Dispose() {
            try {
                MyDispose();
            }
            finally {
                base.Dispose();
            }
        }

        protected override void Render(HtmlTextWriter output) {
            // The control writes markup only when there is no live HTTP request, as on a design
            // surface; {0} is the control's ToString(), {1} its ID and {2} the banner text.
            if (System.Web.HttpContext.Current == null) {
                output.Write(String.Format(aspxRenderTemplate, this, this.ID, "IP*Works! V9 from Example Vendor - <a href='http://www.vendor.example/'>www.vendor.example</a>."));
            }
        }
        private static string aspxRenderTemplate = "<div style='display:inline-block;padding:4px;font:messagebox;color:buttontext;background-color:buttonface;border:solid 1px;border-color:buttonhighlight buttonshadow buttonshadow buttonhighlight;white-space:nowrap;'><b>{0}</b> - {1}<br/>{2}</div>";

        // About
        [DefaultValue("IP*Works! V9 - www.vendor.example")]
        [Description("Information about the component. Click to visit the product web page.")]
        [ParenthesizePropertyName(true)]
        [Editor(typeof(AboutSyslogTypeEditor), typeof(UITypeEditor))]
        public string About {
            get { return "IP*Works! V9 [Build 6083]"; }
            // The setter discards the value, and the getter always returns the same fixed text.
            set { ; }
        }

        #endregion Runtime and Help

        #region Events

        public delegate void OnErrorHandler (object sender, SyslogErrorEventArgs e);
        [Description("Information about errors during data delivery.")]
        public event OnErrorHandler OnError;

        public delegate void OnPacketInHandler (object sender, SyslogPacketInEventArgs e);
        [Description("Fires whenever a system log packet is received.")]
        public event OnPacketInHandler OnPacketIn;

        #endregion Events

        #region Public instance methods and properties

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("Gets or sets an object that can be used to synchronize access to this component.")]
        [Browsable(false)]
        public object SyncRoot {
            // Both accessors go straight to the engine; this control keeps no copy of its own.
            get { return obj.GetSyncRoot(); }
            set { obj.SetSyncRoot(value);  }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireError (int errorCode, string description) {
            // Arguments are built only when a handler is attached. A handler exception is wrapped
            // with code -1 and the prefix "External application error: " and passed to obj.d;
            // OnError is not raised again here, so a failing error handler cannot recurse.
            if (null != OnError) {
                SyslogErrorEventArgs e = new SyslogErrorEventArgs();
                e.Charset = obj.GetCharset();
                e._ErrorCode = errorCode;
                e._Description = description;
                try {
                    OnError(this, e);
                }
                catch (Exception exc_event) {
                    EngineException exs = new EngineException (exc_event, -1, "External application error: " + exc_event.Message);
                    obj.d(exs);
                }
            }
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FirePacketIn (int facilityCode, string facility, int severityCode, string severity, string timestamp, string hostname, string message, bool conforms, byte[] packet, string sourceAddress, int sourcePort) {
            // Copies each engine value into the event arguments; Charset is captured now, so
            // Packet later decodes with the charset in force when the packet arrived.
            if (null != OnPacketIn) {
                SyslogPacketInEventArgs e = new SyslogPacketInEventArgs();
                e.Charset = obj.GetCharset();
                e._FacilityCode = facilityCode;
                e._Facility = facility;
                e._SeverityCode = severityCode;
                e._Severity = severity;
                e._Timestamp = timestamp;
                e._Hostname = hostname;
                e._Message = message;
                e._Conforms = conforms;
                e._PacketB = packet;
                e._SourceAddress = sourceAddress;
                e._SourcePort = sourcePort;
                try {
                    OnPacketIn(this, e);
                }
                catch (Exception exc_event) {
                    // A handler exception becomes an EngineException with code -1. OnError
                    // receives that exception's e() and f() values, with no Charset set, before
                    // obj.d receives the exception. If the OnError handler throws in turn, that
                    // exception leaves this method and obj.d is not called.
                    EngineException exs = new EngineException (exc_event, -1, "External application error: " + exc_event.Message);
                    if (null != OnError) {
                        SyslogErrorEventArgs errArgs = new SyslogErrorEventArgs();
                        errArgs._ErrorCode = exs.e();
                        errArgs._Description = exs.f();
                        OnError(this, errArgs);
                    }
                    obj.d(exs);
                }
            }
        }

        [Category("SysLog")]
        [Description("Enables or disables sending and receiving of data.")]
        [DefaultValue(false)]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool Active {
            // Unlike Config, DoEvents and SendPacket, neither accessor consults rtk_pass before
            // reaching the engine.
            get {
                try {
                    return obj.b();
                }
                catch (EngineException e) {
                    throw new IPWorksSyslogException(e);
                }
            }
            set {
                try {
                    obj.C(value);
                }
                catch (EngineException e) {
                    throw new IPWorksSyslogException(e);
                }
            }
        }

        [Browsable(true)]
        [Category("SysLog")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue("")]
        [Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
        public string LocalHost {
            get {
                try {
                    return obj.GetLocalHost();
                }
                catch (EngineException e) {
                    throw new IPWorksSyslogException(e);
                }
            }
            set {
                try {
                    obj.SetLocalHost(value);
                }
                catch (EngineException e) {
                    throw new IPWorksSyslogException(e);
                }
            }
        }

        /// <summary>
        /// DefaultValue 514 matches the SetLocalPort(514) call in the constructor, so designers
        /// serialise this property only when it differs.
        /// </summary>
        [Description("The port in the local host where Syslog binds.")]
        [DefaultValue(514)]
        [Category("SysLog")]
        [Browsable(true)]
        public int LocalPort {
            get {
                try {
                    return obj.GetLocalPort();
                }
                catch (EngineException e) {
                    throw new IPWorksSyslogException(e);
                }
            }
            set {
                try {
                    obj.SetLocalPort(value);
                }
                catch (EngineException e) {
                    throw new IPWorksSyslogException(e);
                }
            }
        }

        [Description("Sets a specific host for outgoing log packets.")]
        [Browsable(true)]
        [Category("SysLog")]
        [DefaultValue("255.255.255.255")]
        public string RemoteHost {
            get {
                try {
                    return obj.eW();
                }
                catch (EngineException e) {
                    throw new IPWorksSyslogException(e);
                }
            }
            set {
                try {
                    obj.eb(value);
                }
                catch (EngineException e) {
                    throw new IPWorksSyslogException(e);
                }
            }
        }

        [Browsable(true)]
        [Category("SysLog")]
        [Description("Sets a specific port for outgoing log packets.")]
        [DefaultValue(514)]
        public int RemotePort {
            // The getter reads through eo and the setter writes through eC; the constructor's
            // eC(514) supplies the default.
            get {
                try {
                    return obj.eo();
                }
                catch (EngineException e) {
                    throw new IPWorksSyslogException(e);
                }
            }
            set {
                try {
                    obj.eC(value);
                }
                catch (EngineException e) {
                    throw new IPWorksSyslogException(e);
                }
            }
        }

        public string Config(string configurationString) {
            // On an instance whose constructor did not settle licensing, the first call runs
            // LicenseHelper.L with code 62 and the stored rtk, which may be null; later calls skip
            // it.
            if (!rtk_pass) {
                LicenseHelper.L (62, typeof(Syslog), rtk);
                rtk_pass = true;
            }

            // An exact, case-sensitive match on "NodeID" is answered by NodeIdProvider without
            // reaching the engine; every other string goes to obj.Config.
            if (configurationString == "NodeID")
                return NodeIdProvider.GetNodeId();

            try {
                return obj.Config(configurationString);
            }
            catch (EngineException e) {
                throw new IPWorksSyslogException(e);
            }
        }

        public void DoEvents() {
            if (!rtk_pass) {
                LicenseHelper.L (62, typeof(Syslog), rtk);
                rtk_pass = true;
            }

            try {
                obj.DoEvents();
            }
            catch (EngineException e) {
                throw new IPWorksSyslogException(e);
            }
        }

        /// <summary>
        /// facility and severity are passed to SendMessage unchanged; this wrapper makes no range
        /// check.
        /// </summary>
        public void SendPacket(int facility, int severity, string message) {
            if (!rtk_pass) {
                LicenseHelper.L (62, typeof(Syslog), rtk);
                rtk_pass = true;
            }

            try {
                obj.SendMessage(facility, severity, message);
            }
            catch (EngineException e) {
                throw new IPWorksSyslogException(e);
            }
        }

        #endregion Public instance methods and properties

        // End Class
    }

    #endregion Control Class

    #region AboutSyslogTypeEditor Type Editor

    [ComVisible(false)]
    public class AboutSyslogTypeEditor : TypeEditorBase
    {
        /// <summary>
        /// Hands the editing call to the base class's p with this component's code 62.
        /// </summary>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, Object value) {
            return p(62, context, provider, value);
        }
        public AboutSyslogTypeEditor() {
        }
    }

    #endregion AboutSyslogTypeEditor Type Editor

    /// <summary>
    /// Uses the same provider logic as SoapExtraValues, but under code 62 and with the instance
    /// cast to Syslog.
    /// </summary>
    internal sealed class SyslogExtraValues : LicenseProvider {
        public override License GetLicense (LicenseContext context, Type type, object instance, bool allowExceptions) {
            int hr = 0;
            ComponentLicense r = null;

            // A null context is the only case in which this provider returns null.
            if (null == context)
                return null;

            if (context.UsageMode == LicenseUsageMode.Runtime) {
                string exprvalue = null;
                // obtain runtime key
                try {
                    exprvalue = context.GetSavedLicenseKey(type, null);
                }
                catch (System.Security.SecurityException){
                    // ignore
                }
                catch (UriFormatException) {
                    // ignore
                }

                if (null != exprvalue) {
                    // A saved runtime key becomes a NUL-terminated byte license and is copied into
                    // the instance's RuntimeLicense; the cast throws unless the validated instance
                    // is a Syslog.
                    r = new ComponentLicense(System.Text.Encoding.Default.GetBytes(exprvalue + "\0"));
                    // save on component
                    ((Syslog)instance).RuntimeLicense = exprvalue;
                }

                if (null != r)
                    return r;
            }

            if (null == r) {
                String exprkey = null;
                try {
                    // This is reached in design mode, or at runtime with no saved key; a key
                    // obtained here is stored in the context, and a ComponentLicense with no data
                    // is returned either way.
                    exprkey = LicenseHelper.b (62, type, ref hr);
                }
                catch (Exception) {
					// ignore
                }
                if (exprkey != null) {
                    context.SetSavedLicenseKey(type, exprkey);
                }
            }

            return new ComponentLicense(null);
        }
    }

    // End Namespace
}
