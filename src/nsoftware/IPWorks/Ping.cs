/*
 * Presents a ping engine as an ASP.NET control. Most properties forward to the engine object and
 * rethrow EngineException as IPWorksPingException, and the action methods do the same after a
 * one-time license check. The constructor writes engine defaults and then settles licensing
 * through one of four paths: an engine-wide pass, an explicit runtime key, a RuntimeLicenseContext
 * swap inside a web request, or plain LicenseManager.Validate backed by PingExtraValues. FireError
 * and FireResponse build argument objects stamped with the engine charset and raise OnError and
 * OnResponse.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using System.Web;

using global::Xmpp;

namespace nsoftware.IPWorks
{
    using System;

    /// <summary>
    ///   Information about errors during data delivery.
    /// </summary>
    public class PingErrorEventArgs : EventArgs
    {

        public int ErrorCode {
            get { return _ErrorCode; }
        }

        public string Description {
            get { return _Description; }
        }

        /// <summary>
        /// FireError copies this from the engine's charset. The error args built inside
        /// FireResponse's catch block leave it null.
        /// </summary>
        internal string Charset = null;
        internal int _ErrorCode = 0;
        internal string _Description = null;

    }

    /// <summary>
    ///   Fired when a response packet is received.
    /// </summary>
    public class PingResponseEventArgs : EventArgs
    {

        public int RequestId {
            get { return _RequestId; }
        }

        public string ResponseSource {
            get { return _ResponseSource; }
        }

        public string ResponseStatus {
            get { return _ResponseStatus; }
        }

        public int ResponseTime {
            get { return _ResponseTime; }
        }

        /// <summary>
        /// FireResponse sets this from the engine's charset before any handler runs. It is internal
        /// and is not exposed through a property.
        /// </summary>
        internal string Charset = null;
        internal int _RequestId = 0;
        internal string _ResponseSource = null;
        internal string _ResponseStatus = null;
        internal int _ResponseTime = 0;

    }

    /// <summary>
    /// The LicenseProvider attribute is what makes LicenseManager.Validate(typeof(Ping), this)
    /// consult PingExtraValues.
    /// </summary>
    [LicenseProvider(typeof(PingExtraValues))]
    [DefaultEvent("OnResponse")]
    public class Ping : System.Web.UI.Control, IReplyEvents
    {
        /// <summary>
        /// Only reads HttpContext.Current. GetHttpContext calls it inside a try block, so a failure
        /// while reaching it yields null instead of an exception.
        /// </summary>
        private static object GetHttpContextBase()
        {
            return HttpContext.Current;
        }

        /// <summary>
        /// httpCtx takes precedence when it is non-null; otherwise the current request context is
        /// used. Outside a request, or on any exception, the result is null, which steers the
        /// constructor away from the web-licensing branch.
        /// </summary>
        private static object GetHttpContext()
        {
            try
            {
                return httpCtx ?? GetHttpContextBase();
            }
            catch {
                return null;
            }
        }

        #region Public Constructors
        /// <summary>
        /// Every overload funnels into the (container, rtk) constructor and passes null for
        /// whatever it omits.
        /// </summary>
        public Ping() : this(null, null) {}

        public Ping(string rtk) : this(null, rtk) {}

        public Ping(System.ComponentModel.IContainer container) : this(container, null) {}
        #endregion
        /// <summary>
        /// Backs most members. It is built with this control and syncObj, and the Fire methods call
        /// its GetCharset and d.
        /// </summary>
        private global::Xmpp.PingEngine obj;
        private Object syncObj;
        /// <summary>
        /// Turns true once a licensing path succeeds or LicenseHelper.L has run. After that, the
        /// license gate at the top of each action method is skipped.
        /// </summary>
        private bool rtk_pass = false;
 

        /// <summary>
        /// The steps run in order: container registration, engine setup, then licensing. The catch
        /// after setup lets licensing run even when building the engine throws EngineException.
        /// </summary>
        public Ping(System.ComponentModel.IContainer container, string rtk)
        {
            if( container != null )
                container.Add(this);

            //constructors
            try { 
                // syncObj must exist before the engine, because the engine is constructed with
                // this same object.
                syncObj = new Object();
                // The three setters that follow give PacketSize 64, RemoteHost "" and Timeout 60.
                // These match the DefaultValue attributes, so designer serialization treats a new
                // control as unchanged.
                obj = new global::Xmpp.PingEngine(this, syncObj);
                //default values
                obj.SetPacketSize(64);
                obj.SetRemoteHost("");
                obj.SetTimeout(60);
            }
            catch (EngineException) {}

                // When IEngineAccess.R() returns true, licensing is marked passed and the
                // constructor returns at once. rtk stays null and no license object is kept.
                if ( IEngineAccess.R() ) {
                    rtk_pass = true;
                    return;
                }
                // An explicit key is stored in rtk, checked through LicenseHelper.L with 44 and
                // typeof(Ping), and marks licensing passed without going through LicenseManager.
                if( rtk != null ){
                    this.rtk = rtk; 
                    LicenseHelper.L(44, typeof(Ping), rtk);
                    rtk_pass = true;
                }
                else if( GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
                    // CurrentContext is process-wide. Locking on typeof(LicenseManager), the same
                    // lock Pop takes, keeps concurrent constructors from interleaving their
                    // context swaps.
                    lock(typeof(LicenseManager)) {
                        // The caller's context is saved so the finally block can restore it
                        // whether or not validation succeeds.
                        LicenseContext currentContext = LicenseManager.CurrentContext;
                        try {
                            LicenseManager.CurrentContext = new RuntimeLicenseContext();
                           
                            // LockContext stops other code from replacing CurrentContext during
                            // validation. UnlockContext must receive the same object, which is why
                            // licenseManagerLock is static.
                            LicenseManager.LockContext(licenseManagerLock);
                            LicenseManager.Validate(typeof(Ping), this);
                        }
                        catch( Exception ) {}
                        finally {
                            // Unlocking has to come before the old context is restored, because
                            // assigning CurrentContext while it is locked throws.
                            LicenseManager.UnlockContext(licenseManagerLock);
                            LicenseManager.CurrentContext = currentContext;
                        }
                    }
                }
                else {
                    // This path covers design time and runtime outside a web request. Validate
                    // throws when no license is granted, and the returned license is kept so
                    // MyDispose can release it.
                    license = LicenseManager.Validate(typeof(Ping), this);
                }
        }

        /// <summary>
        /// Runtime key. It is set by the rtk constructor, by PingExtraValues through the
        /// RuntimeLicense setter, or by the getter's lookup. It is passed to LicenseHelper.L on the
        /// first gated call.
        /// </summary>
        private string rtk;
        /// <summary>
        /// Static so the object that locks LicenseManager's context is the same one that unlocks
        /// it, whichever instance runs the swap.
        /// </summary>
        private static readonly object licenseManagerLock = new object();
        private static object httpCtx = null;

        /// <summary>
        /// The license is disposed and nulled first, so a second dispose skips it. The engine is
        /// disposed afterwards.
        /// </summary>
        private void MyDispose()
        {
             if( license != null )
                {
                    license.Dispose();
                    license = null;
                }
            if( obj != null ) obj.Dispose();
        }

        #region Runtime License
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Category("Ping")]
        [DefaultValue("")]
        [Description("Runtime license key (derived automatically from the development license).")]
        [Browsable(false)]
        public string RuntimeLicense{
                // Returns rtk when it is non-empty. Otherwise it asks LicenseHelper.b with 44,
                // caches the answer in rtk, and reports null as "". An empty rtk fails the first
                // test, so an empty answer is looked up again on every read.
                get {
                    if ( (rtk != null) && (rtk.Length > 0) )
                        return rtk;
                    else{
                        try {
                            int status = 0;
                            rtk = LicenseHelper.b(44, typeof(Ping), ref status);
                        }
                        catch( Exception ) {
                        }
                        if( rtk == null )
                            return "";
                    }
                    return rtk;
                }

            // Null or empty input leaves rtk as it is. "-" is first stored (its length is 1) and
            // is then cleared to null, so the next get runs the lookup again.
            set { if( value!=null && value.Length>0) rtk = value; if ( value=="-" ) rtk = null;}
        }
        #endregion

        //What to do when the control gets disposed
        public override void Dispose()
        {
            // The finally block makes base.Dispose run even if releasing the license or the engine
            // throws.
            try
            {
                MyDispose();
            }
            finally // just to be sure
            {
                base.Dispose();
            }
        }

        /// <summary>
        /// {0} receives this control's ToString(), {1} its ID, and {2} a fixed line of HTML text;
        /// only Render uses the template.
        /// </summary>
        private static string aspxRenderTemplate = "<div style='display:inline-block;padding:4px;font:messagebox;color:buttontext;background-color:buttonface;border:solid 1px;border-color:buttonhighlight buttonshadow buttonshadow buttonhighlight;white-space:nowrap;'><b>{0}</b> - {1}<br/>{2}</div>";

        protected override void Render(System.Web.UI.HtmlTextWriter output)
        {
            // Output appears only when HttpContext.Current is null, that is, outside a live
            // request. During a page request this control renders nothing.
            if( HttpContext.Current == null )
                output.Write(string.Format(aspxRenderTemplate, this, ID, "IP*Works! V9 from nsoftware - <a href='http://www.nsoftware.example/'>www.nsoftware.example</a>."));
        }

        #region Ping Properties

        [DefaultValue("IP*Works! V9 - www.nsoftware.example")]
        [ParenthesizePropertyName(true)]
        [Editor(typeof(AboutPingTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [Description("Information about the component. Click to visit the product web page.")]
        public string About {
            // Fixed build text. The empty setter discards assignments, so designers can set the
            // property without effect.
            get {
				return "IP*Works! V9 [Build 6083]";
            }
            set { }
        }

        [Description("Enables or disables receiving of data.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("Ping")]
        [DefaultValue(false)]
        [Browsable(false)]
        public bool Active {
            // Reading Active needs no license gate; only the setter runs one.
            get {
                try {
                    return obj.IsActive();
                }
                catch (EngineException e) {
                    throw new IPWorksPingException(e);
                }
            }
            // The license gate runs before SetActive, so LicenseHelper.L has been called before
            // the engine is switched on.
            set {
                    if( !rtk_pass ){ 
                        LicenseHelper.L(44, typeof(Ping), rtk);
                        rtk_pass = true; 
                    }

                try {
                    obj.SetActive(value);
                }
                catch (EngineException e) {
                    throw new IPWorksPingException(e);
                }
            }
        }
        

        [Description("The current status of the component.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("Ping")]
        [ReadOnly(true)]
        [DefaultValue(true)]
        [Browsable(true)]
        public bool Idle {
            // Like the other engine-backed properties, this rethrows EngineException as
            // IPWorksPingException, so callers catch a single type.
            get {
                try {
                    return this.obj.GetIdle();
                 }
                 catch (EngineException e) {
                     throw new IPWorksPingException(e);
                 }
            }
        }        

        [Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("Ping")]
        [DefaultValue("")]
        [Browsable(true)]
        public string LocalHost {
            // The getter and the setter both forward unchanged to the engine. Only the exception
            // type is translated.
            get {
                try {
                    return this.obj.GetLocalHost();
                 }
                 catch (EngineException e) {
                     throw new IPWorksPingException(e);
                 }
            }
            set {
                try {
                    this.obj.SetLocalHost(value);
                }
                catch (EngineException e) {
                    throw new IPWorksPingException(e);
                }
            }
        }        

        [Category("Ping")]
        [Description("The size of the packet to send as the ping request.")]
        [DefaultValue(64)]
        [Browsable(true)]
        public int PacketSize {
            get {
                try {
                    return this.obj.GetPacketSize();
                 }
                 catch (EngineException e) {
                     throw new IPWorksPingException(e);
                 }
            }
            set {
                try {
                    this.obj.SetPacketSize(value);
                }
                catch (EngineException e) {
                    throw new IPWorksPingException(e);
                }
            }
        }        

        [Category("Ping")]
        [Description("The address of the RemoteHost.  Domain names are resolved to IP addresses.")]
        [DefaultValue("")]
        [Browsable(true)]
        public string RemoteHost {
            get {
                try {
                    return this.obj.GetRemoteHost();
                 }
                 catch (EngineException e) {
                     throw new IPWorksPingException(e);
                 }
            }
            set {
                try {
                    this.obj.SetRemoteHost(value);
                }
                catch (EngineException e) {
                    throw new IPWorksPingException(e);
                }
            }
        }        

        [ReadOnly(true)]
        [Browsable(false)]
        [Category("Ping")]
        [Description("A unique identifier for outgoing packets.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue(0)]
        public int RequestId {
            get {
                try {
                    return this.obj.GetRequestId();
                 }
                 catch (EngineException e) {
                     throw new IPWorksPingException(e);
                 }
            }
        }        

        [Category("Ping")]
        [Description("The source of the last PING response.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [ReadOnly(true)]
        [DefaultValue("")]
        [Browsable(true)]
        public string ResponseSource {
            get {
                try {
                    return this.obj.GetResponseSource();
                 }
                 catch (EngineException e) {
                     throw new IPWorksPingException(e);
                 }
            }
        }        

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("Ping")]
        [Description("Time elapsed between sending the original packet and the remote host reply.")]
        [ReadOnly(true)]
        [DefaultValue(0)]
        [Browsable(true)]
        public int ResponseTime {
            get {
                try {
                    return this.obj.GetResponseTime();
                 }
                 catch (EngineException e) {
                     throw new IPWorksPingException(e);
                 }
            }
        }        

        [Category("Ping")]
        [Description("A timeout for the component.")]
        [DefaultValue(60)]
        [Browsable(true)]
        public int Timeout {
            get {
                try {
                    return this.obj.GetTimeout();
                 }
                 catch (EngineException e) {
                     throw new IPWorksPingException(e);
                 }
            }
            set {
                try {
                    this.obj.SetTimeout(value);
                }
                catch (EngineException e) {
                    throw new IPWorksPingException(e);
                }
            }
        }        

        [Category("Ping")]
        [Description("The time to live (TTL) value for the ICMP packets sent by the component.")]
        [DefaultValue(0)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int TimeToLive {
            get {
                try {
                    return this.obj.GetTimeToLive();
                 }
                 catch (EngineException e) {
                     throw new IPWorksPingException(e);
                 }
            }
            set {
                try {
                    this.obj.SetTimeToLive(value);
                }
                catch (EngineException e) {
                    throw new IPWorksPingException(e);
                }
            }
        }        

        [Category("Ping")]
        [Description("The type of the ICMP message sent as a ping request.")]
        [DefaultValue(8)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int TypeOfService {
            get {
                try {
                    return this.obj.GetTypeOfService();
                 }
                 catch (EngineException e) {
                     throw new IPWorksPingException(e);
                 }
            }
            set {
                try {
                    this.obj.SetTypeOfService(value);
                }
                catch (EngineException e) {
                    throw new IPWorksPingException(e);
                }
            }
        }
        #endregion

        #region Ping Methods

        /// <summary>
        /// Runs the one-time license gate first. "NodeID", as an exact and case-sensitive match, is
        /// answered by NodeIdProvider without involving the engine; any other string goes to the
        /// engine's Config.
        /// </summary>
        public string Config (string configurationString) {
            if( !rtk_pass ) {
                LicenseHelper.L(44, typeof(Ping), rtk);
                rtk_pass = true;
            }
            if (configurationString == "NodeID") {
                return NodeIdProvider.GetNodeId();
            }
            try {
                return obj.Config(configurationString);
            }
            catch(EngineException e) {
                throw new IPWorksPingException(e);
            }
        }
        

        /// <summary>
        /// The same gate opens every action method and the Active setter. After it, engine errors
        /// surface as IPWorksPingException.
        /// </summary>
        public void DoEvents() {
            if( !rtk_pass ) {
                LicenseHelper.L(44, typeof(Ping), rtk);
                rtk_pass = true;
            }
            try {
                this.obj.DoEvents();
            }
            catch(EngineException e) {
                    throw new IPWorksPingException(e);
            }
        }
        

        public void Interrupt() {
            if( !rtk_pass ) {
                LicenseHelper.L(44, typeof(Ping), rtk);
                rtk_pass = true;
            }
            try {
                this.obj.Interrupt();
            }
            catch(EngineException e) {
                    throw new IPWorksPingException(e);
            }
        }
        

        /// <summary>
        /// The host string is passed through unchanged. This wrapper does not read RemoteHost for
        /// the call.
        /// </summary>
        public void PingHost(string host) {
            if( !rtk_pass ) {
                LicenseHelper.L(44, typeof(Ping), rtk);
                rtk_pass = true;
            }
            try {
                this.obj.PingHost(host);
            }
            catch(EngineException e) {
                    throw new IPWorksPingException(e);
            }
        }
        

        /// <summary>
        /// Both strings are passed to the engine unchanged once the license gate has run.
        /// </summary>
        public void WakeOnLAN(string remoteHost, string MACAddress) {
            if( !rtk_pass ) {
                LicenseHelper.L(44, typeof(Ping), rtk);
                rtk_pass = true;
            }
            try {
                this.obj.WakeOnLAN(remoteHost, MACAddress);
            }
            catch(EngineException e) {
                    throw new IPWorksPingException(e);
            }
        }
        #endregion

        #region Events

        public delegate void OnErrorHandler(object sender, PingErrorEventArgs e);
        public delegate void OnResponseHandler(object sender, PingResponseEventArgs e);

        /// <summary>
        /// The add and remove accessors are marked Synchronized, so they lock this instance and
        /// concurrent subscribe and unsubscribe calls cannot lose a handler.
        /// </summary>
        [Description("Information about errors during data delivery.")]
        public event OnErrorHandler OnError
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { errorHandler += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { errorHandler -= value; }
        }

        /// <summary>
        /// Read by both Fire methods; null means there are no subscribers, and then no argument
        /// object is built.
        /// </summary>
        private OnErrorHandler errorHandler = null;

        [Description("Fired when a response packet is received.")]
        public event OnResponseHandler OnResponse
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { responseHandler += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { responseHandler -= value; }
        }

        private OnResponseHandler responseHandler = null;
        /// <summary>
        /// Set only by the constructor's final branch and released in MyDispose.
        /// </summary>
        private License license = null;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("Gets or sets an object that can be used to synchronize access to this component.")]
        [Browsable(false)]
        public object SyncRoot{
            // Forwards directly to the engine. Unlike the data properties, an EngineException here
            // is not rewrapped.
            get{
                return obj.GetSyncRoot();
            }
            set{
                obj.SetSyncRoot(value);
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireError(int errorCode, string description){
            if (errorHandler != null) {
                PingErrorEventArgs e =  new PingErrorEventArgs();
                e.Charset = obj.GetCharset();
                e._ErrorCode = errorCode;
                e._Description = description;
                try {
                    errorHandler(this, e);
                }
                catch(Exception ex) {
                    EngineException ex1 = new EngineException(ex, -1, "External application error: " + ex.Message);
                    obj.d(ex1);
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireResponse(int requestId, string responseSource, string responseStatus, int responseTime){
            if (responseHandler != null) {
                PingResponseEventArgs e = new PingResponseEventArgs();
                e.Charset = obj.GetCharset();
                e._RequestId = requestId;
                e._ResponseSource = responseSource;
                e._ResponseStatus = responseStatus;
                e._ResponseTime = responseTime;
                try {
                    responseHandler(this, e);
                }
                catch(Exception ex) {
                    EngineException ex1 = new EngineException(ex, -1, "External application error: " + ex.Message);
                    if (errorHandler != null) {
                        PingErrorEventArgs e1 = new PingErrorEventArgs();
                        e1._ErrorCode = ex1.e();
                        e1._Description = ex1.f();
                        errorHandler(this, e1);
                    }
                    obj.d(ex1);
                }
            }
        }



        #endregion

    }
}
