using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Web;
using System.Web.UI;
using System.Configuration;
using System.Security.Cryptography;
using System.ComponentModel.Design;
using Xmpp;
namespace nsoftware.IPWorks {
    [LicenseProvider(typeof(McastExtraValues))]
    [DefaultEvent("OnReadyToSend")]
    public class Mcast : System.Web.UI.Control, IBinaryDataEvents {
        private static object GetHttpContextBase()
        {
            return System.Web.HttpContext.Current;
        }
        /// <summary>
        /// A set httpCtx takes precedence over HttpContext.Current. Any failure while reading the
        /// context yields null.
        /// </summary>
        private static object GetHttpContext()
        {
            try
            {
                return httpCtx ?? GetHttpContextBase();
            }
            catch{
                return null;
            }
        }

        private static readonly Object licenseManagerLock = new object();


        private static object httpCtx = null;

#region Constructors and Destructor
	    public Mcast() : this(null, null) {	    
	    }
        public Mcast(string rtk) : this(null, rtk) {
        }
	    public Mcast(IContainer container) : this(container, null) {
	    }

        bool rtk_pass = false;
	    /// <summary>
	    /// Engine defaults are applied first: local port 0, empty group, empty remote host, remote
	    /// port 0 and TTL 7. An engine error here is swallowed, so the object is still constructed.
	    /// </summary>
	    public Mcast(IContainer container, string rtk) {
            if (container != null) {
			    container.Add(this);
		    }
		    try{
		    syncObj = new object();
		    obj = new MulticastSocket(this,syncObj);
			    obj.SetLocalPort(0);
			    obj.ChangeMembership("");
			    obj.SetRemoteHost("");
			    obj.SetRemotePort(0);
			    obj.SetTimeToLive(7);

		    } catch (EngineException ) {
		    }
            // Licensing is settled in a fixed order: design time, then an explicit key, then a web
            // request at runtime, then plain validation.
            if (IEngineAccess.R()) {
                    rtk_pass = true;
            }
            else if (rtk != null) {
                this.rtk = rtk;
                LicenseHelper.L(26, typeof(Mcast), rtk);
                rtk_pass = true;
            }
            else if (GetHttpContext()!=null && (LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime))
            {
                // LicenseManager.CurrentContext is process-wide, so it is swapped under a lock and
                // always restored in finally.
                lock (typeof(LicenseManager))
                {
                LicenseContext save = LicenseManager.CurrentContext;
                try {
                LicenseManager.CurrentContext = new RuntimeLicenseContext();
                LicenseManager.LockContext(licenseManagerLock);
                // Any validation failure is ignored here. The first Active, Config, DoEvents or
                // Send call then registers the key instead.
                LicenseManager.Validate(typeof(Mcast),this);
                } catch (Exception) {} 
                finally {
                LicenseManager.UnlockContext(licenseManagerLock);					
                LicenseManager.CurrentContext = save;
                }
                }
            }
            else lob = LicenseManager.Validate(typeof(Mcast), this);
	    }
    #endregion
    
        private void MyDispose() {
            if (lob != null) { 
                lob.Dispose();
                lob = null;
            }
            if (obj != null) obj.Dispose();
        }

        /// <summary>Runtime license key (derived automatically from the development license).</summary>
        [Browsable(false)]
        [Category("MCast")]
        [Description("Runtime license key (derived automatically from the development license).")]
        [DefaultValue("")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public string RuntimeLicense {
            get {
                // An empty stored key counts as unset and triggers a fresh lookup. A failed lookup
                // yields an empty string, never null.
                if (rtk != null && rtk.Length > 0) return rtk;
                else {
                    try {
                        int re = 0; 
                        rtk = LicenseHelper.b(26, typeof(Mcast), ref re);
                        } catch (Exception ) {}
                    return rtk ?? "";
                }
            }
            set {
                // Null or empty values are ignored. "-" clears the key.
                if (value != null && value.Length > 0) rtk = value;
                if (value == "-") rtk = null;
            }
        }

        public override void Dispose() {
            // base.Dispose runs even if releasing the licence or the engine throws.
            try {MyDispose();} finally {
            base.Dispose();
            }
        }
        protected override void Render(HtmlTextWriter output) {
            // The placeholder box is drawn only when there is no HTTP context, which is the
            // designer case.
            if (HttpContext.Current == null) {
                output.Write(string.Format(aspxRenderTemplate, this, this.ID, "IP*Works! V9 from Example Vendor - <a href='http://www.componentvendor.example/'>www.componentvendor.example</a>."));
            }
        }
        static string aspxRenderTemplate = "<div style='display:inline-block;padding:4px;font:messagebox;color:buttontext;background-color:buttonface;border:solid 1px;border-color:buttonhighlight buttonshadow buttonshadow buttonhighlight;white-space:nowrap;'><b>{0}</b> - {1}<br/>{2}</div>";
        /// <summary>Information about the component. Click to visit the product web page.</summary>
        [ParenthesizePropertyName(true)]
        [Editor(typeof(AboutMcastTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [Description("Information about the component. Click to visit the product web page.")]
        [DefaultValue("IP*Works! V9 - www.componentvendor.example")]
        public string About {
            get { return "IP*Works! V9 [Build 6083]"; }
        set {}
        }


        /// <summary>Fired when data is received.</summary>
        /// <remarks>See the DataIn type for the fields available in the event argument.</remarks>
        [Description("Fired when data is received.")]
        public event OnDataInHandler OnDataIn;
        /// <summary>Delegate for the OnDataIn event.</summary>
        /// <remarks>See McastDataInEventArgs for details.</remarks>
        public delegate void OnDataInHandler(object sender, McastDataInEventArgs e);
        
        /// <summary>Information about errors during data delivery.</summary>
        /// <remarks>See the Error type for the fields available in the event argument.</remarks>
        [Description("Information about errors during data delivery.")]
        public event OnErrorHandler OnError;
        /// <summary>Delegate for the OnError event.</summary>
        /// <remarks>See McastErrorEventArgs for details.</remarks><seealso cref="OnError">OnError Event</seealso>
        public delegate void OnErrorHandler(object sender, McastErrorEventArgs e);
        
        /// <summary>Fired when the component is ready to send data.</summary>
        /// <remarks>See the ReadyToSend type for the fields available in the event argument.</remarks>
        [Description("Fired when the component is ready to send data.")]
        public event OnReadyToSendHandler OnReadyToSend;
        /// <summary>Delegate for the OnReadyToSend event.</summary>
        /// <remarks>See McastReadyToSendEventArgs for details.</remarks><seealso cref="OnReadyToSend">OnReadyToSend Event</seealso>
        public delegate void OnReadyToSendHandler(object sender, McastReadyToSendEventArgs e);

	
	/// <summary>Gets or sets an object that can be used to synchronize access to this component.</summary>
	/// 
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Browsable(false)]
	[Description("Gets or sets an object that can be used to synchronize access to this component.")]
	public object SyncRoot {
	    // Relies on obj having been created by the constructor.
	    get { return obj.GetSyncRoot(); }
		set { obj.SetSyncRoot(value); }
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
    public void FireDataIn(byte[] datagram, string sourceAddress, int sourcePort) {
           if (OnDataIn != null) {
            McastDataInEventArgs e = new McastDataInEventArgs();  
            e.Charset = obj.GetCharset();  
            e._DatagramB = datagram;
            e._SourceAddress = sourceAddress;
            e._SourcePort = sourcePort;
            try {OnDataIn(this, e); } catch (Exception ex) { 
            EngineException exc = new EngineException(ex, -1, "External application error: " + ex.Message);  
            if (OnError != null) {
                   McastErrorEventArgs errev = new McastErrorEventArgs();
                   errev._ErrorCode = exc.e();
                   errev._Description = exc.f();
                   OnError(this, errev);
            }
            obj.d(exc); } ;
            }
    }

	[EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description) {
           if (OnError != null) {
            McastErrorEventArgs e = new McastErrorEventArgs();  
            e.Charset = obj.GetCharset();  
            e._ErrorCode = errorCode;
            e._Description = description;
            try {OnError(this, e); } catch (Exception ex) { 
            EngineException exc = new EngineException(ex, -1, "External application error: " + ex.Message);  
            obj.d(exc); } ;
            }
    }

	[EditorBrowsable(EditorBrowsableState.Never)]
    public void FireReadyToSend() {
           if (OnReadyToSend != null) {
            McastReadyToSendEventArgs e = new McastReadyToSendEventArgs();  
            e.Charset = obj.GetCharset();  
            try {OnReadyToSend(this, e); } catch (Exception ex) { 
            EngineException exc = new EngineException(ex, -1, "External application error: " + ex.Message);  
            if (OnError != null) {
                   McastErrorEventArgs errev = new McastErrorEventArgs();
                   errev._ErrorCode = exc.e();
                   errev._Description = exc.f();
                   OnError(this, errev);
            }
            obj.d(exc); } ;
            }
    }

	// locals

    private MulticastSocket obj = null;
    private object syncObj = null;
    private string rtk = null;
	///a class for handling license key state.
	private License lob = null;

    /// <summary>Enables or disables data reception (the DataIn event).</summary>
    /// <remarks>
    ///If set to TRUE, this component will fire a DataIn event for each packet received.
    ///
    ///This property is useful for fine-tuning your application in periods that the component has to be kept quiet so that no events occurr as a result of incoming packets.
    ///       
    ///This property is not available at design time.
    /// </remarks>
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("MCast")]
    [Description("Enables or disables data reception (the DataIn event).")]
    [DefaultValue(true)]
    [Browsable(false)]
    public bool AcceptData {
        get {
        try {
        return obj.GetAcceptData();
        }
        catch (EngineException e) {
            throw new IPWorksMcastException(e);
        }
        }
        set {
        try {
        obj.SetAcceptData(value);
        }
        catch (EngineException e) {
            throw new IPWorksMcastException(e);
        }
        }
    }

    /// <summary>Enables or disables sending and receiving data.</summary>
    /// <remarks>
    ///Setting this property to TRUE opens a UDP port in the local host where data will be sent to and received from. The port to open is determined by the LocalPort property. When the UDP port is open and waiting for data, Active will be TRUE.
    ///Setting this property to TRUE results in the component's joining the multicast group specified in the MulticastGroup property. When the component is joined to the multicast group, Active will be TRUE.
    ///
    ///When Active is FALSE, data cannot be sent or received.
    ///
    ///Setting this property to FALSE closes the UDP port in the local host. It results in the component's leaving the multicast group specified in the MulticastGroup property.
    ///
    ///This property is not available at design time.
    /// </remarks>
    [Category("MCast")]
    [Description("Enables or disables sending and receiving data.")]
    [DefaultValue(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public bool Active {
        get {
        try {
        return obj.b();
        }
        catch (EngineException e) {
            throw new IPWorksMcastException(e);
        }
        }
        // Registers the runtime key once before the first activation when construction did not
        // already do so.
        set {
        if (!(rtk_pass)) {
            LicenseHelper.L(26, typeof(Mcast), rtk);
            rtk_pass = true;
        }
        try {
        obj.C(value);
        }
        catch (EngineException e) {
            throw new IPWorksMcastException(e);
        }
        }
    }

    /// <summary>A string of data to be sent to the remote host. Write-only property.</summary>
    /// <remarks>
    ///Write-only property. Use this to enter in the data to be sent to the remote host. This property takes byte data. For text data use the DataToSend property.
    ///
    ///This property is not available at design time.
    /// </remarks>
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("MCast")]
    [Browsable(false)]
    [Description("A string of data to be sent to the remote host. Write-only property.")]
    public byte[] DataToSendB {
        get {
        try {
        // Write-only: always reads back as an empty array.
        return new byte[0];
        }
        catch (EngineException e) {
            throw new IPWorksMcastException(e);
        }
        }
        set {
        try {
        // The array is copied, so the caller may reuse its buffer after the set.
        obj.SetDataToSend((value != null) ? (byte[])(value.Clone()) : null);
        }
        catch (EngineException e) {
            throw new IPWorksMcastException(e);
        }
        }
    }

    /// <summary>A string of data to be sent to the remote host. Write-only property.</summary>
    /// <remarks>
    ///Write-only property. Use this to enter in the data to be sent to the remote host. This property takes string data. For byte data use SetDataToSend or the DataToSendB property.
    ///
    ///This property is not available at design time.
    /// </remarks>
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("MCast")]
    [Description("A string of data to be sent to the remote host. Write-only property.")]
    [DefaultValue("")]
    [Browsable(false)]
    public string DataToSend {
        get {
        try {
        // Write-only: always reads back as an empty string.
        return "";
        }
        catch (EngineException e) {
            throw new IPWorksMcastException(e);
        }
        }
        set {
        try {
        // The text is encoded with the engine's current charset.
        obj.SetDataToSend(TextDecoder.Encode(value, obj.GetCharset()));
        }
        catch (EngineException e) {
            throw new IPWorksMcastException(e);
        }
        }
    }

    /// <summary>
    /// Sends only length bytes starting at offset; for example, offset 2 and length 3 of a 10-byte
    /// array gives bytes 2 to 4.
    /// </summary>
    public void SetDataToSend(byte[] value, int offset, int length) {
        try {
        obj.SetDataToSend(BufferUtil.CopyRange(value, offset, length));
        }
        catch (EngineException e) {
            throw new IPWorksMcastException(e);
        }
    }

    /// <summary>The name of the local host or user-assigned IP interface through which connections are initiated or accepted.</summary>
    /// <remarks>
    ///Typically this property has to be set only if multiple IP interfaces are present, and a specific one is to be used for outgoing/incoming connections.
    /// </remarks>
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("MCast")]
    [Browsable(true)]
    [Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
    [DefaultValue("")]
    public string LocalHost {
        get {
        try {
        return obj.GetLocalHost();
        }
        catch (EngineException e) {
            throw new IPWorksMcastException(e);
        }
        }
        set {
        try {
        obj.SetLocalHost(value);
        }
        catch (EngineException e) {
            throw new IPWorksMcastException(e);
        }
        }
    }

    /// <summary>The UDP port in the local host where MCast binds.</summary>
    /// <remarks>
    ///Use this property to specify the port from which datagrams are to be sent and where they are to be received.
    /// </remarks>
    [Category("MCast")]
    [DefaultValue(0)]
    [Description("The UDP port in the local host where MCast binds.")]
    [Browsable(true)]
    public int LocalPort {
        get {
        try {
        return obj.GetLocalPort();
        }
        catch (EngineException e) {
            throw new IPWorksMcastException(e);
        }
        }
        set {
        try {
        obj.SetLocalPort(value);
        }
        catch (EngineException e) {
            throw new IPWorksMcastException(e);
        }
        }
    }

    /// <summary>Enables or disables loopback of data sent to the multicast group.</summary>
    /// <remarks>
    ///If this property is set to TRUE, local applications may receive data sent to the component.
    ///
    ///If FALSE,the component will not receive local datagrams.
    ///
    ///This property is not available at design time.
    /// </remarks>
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("MCast")]
    [DefaultValue(true)]
    [Description("Enables or disables loopback of data sent to the multicast group.")]
    [Browsable(false)]
    public bool Loopback {
        get {
        try {
        return obj.IsLoopbackEnabled();
        }
        catch (EngineException e) {
            throw new IPWorksMcastException(e);
        }
        }
        set {
        try {
        obj.SetLoopbackEnabled(value);
        }
        catch (EngineException e) {
            throw new IPWorksMcastException(e);
        }
        }
    }

    /// <summary>Multicast group to join or leave.</summary>
    /// <remarks>
    ///Set this property to the multicast group address to send datagrams to or join. It may be any number from 224.0.0.0 to 239.255.255.255. If it is not yet an active member when Active is set to TRUE, the component will join this multicast group automatically.
    ///
    ///By default, this property holds an empty string.
    /// </remarks>
    [Category("MCast")]
    [DefaultValue("")]
    [Description("Multicast group to join or leave.")]
    [Browsable(true)]
    public string MulticastGroup {
        get {
        try {
        return obj.GetMembershipGroup();
        }
        catch (EngineException e) {
            throw new IPWorksMcastException(e);
        }
        }
        set {
        try {
        // Setting the group goes through ChangeMembership, so a new value can change which group
        // is joined.
        obj.ChangeMembership(value);
        }
        catch (EngineException e) {
            throw new IPWorksMcastException(e);
        }
        }
    }

    /// <summary>The interface with which to receive multicast packets. If empty, default is used.</summary>
    /// <remarks>
    ///Typically this property has to be set only if multiple IP interfaces are present, and a specific one is to be used for sending/receiving datagrams.
    ///
    ///By default, this property holds an empty string.
    ///
    ///This property is not available at design time.
    /// </remarks>
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("MCast")]
    [DefaultValue("")]
    [Description("The interface with which to receive multicast packets. If empty, default is used.")]
    [Browsable(false)]
    public string ReceiveInterface {
        get {
        try {
        return obj.GetMembershipHost();
        }
        catch (EngineException e) {
            throw new IPWorksMcastException(e);
        }
        }
        set {
        try {
        obj.SetMembershipHost(value);
        }
        catch (EngineException e) {
            throw new IPWorksMcastException(e);
        }
        }
    }

    /// <summary>The address of the remote host (multicast group).</summary>
    /// <remarks>
    ///This property is set when data is received via the DataIn event, and holds the source address from which the data was received. Before calling the Send method, set this property to the address where the datagram is to be sent.
    ///
    ///This property contains either an IP address of the form "1.2.3.4" or a host name of a host in the domain.
    ///
    ///By default, this property holds an empty string.
    /// </remarks>
    [Category("MCast")]
    [DefaultValue("")]
    [Description("The address of the remote host (multicast group).")]
    [Browsable(true)]
    public string RemoteHost {
        get {
        try {
        return obj.GetRemoteHost();
        }
        catch (EngineException e) {
            throw new IPWorksMcastException(e);
        }
        }
        set {
        try {
        obj.SetRemoteHost(value);
        }
        catch (EngineException e) {
            throw new IPWorksMcastException(e);
        }
        }
    }

    /// <summary>The UDP port in the remote host.</summary>
    /// <remarks>
    ///This property is set when data is received via the DataIn event, and holds the port of the remote host from which the data was received.
    ///
    ///Before data is sent via the Send method, this property must be set to the port of the destination.
    /// </remarks>
    [Category("MCast")]
    [Browsable(true)]
    [Description("The UDP port in the remote host.")]
    [DefaultValue(0)]
    public int RemotePort {
        get {
        try {
        return obj.GetRemotePort();
        }
        catch (EngineException e) {
            throw new IPWorksMcastException(e);
        }
        }
        set {
        try {
        obj.SetRemotePort(value);
        }
        catch (EngineException e) {
            throw new IPWorksMcastException(e);
        }
        }
    }

    /// <summary>The interface from which multicast packets are sent. If empty, default is used.</summary>
    /// <remarks>
    ///Typically this property has to be set only if multiple IP interfaces are present, and a specific one is to be used for sending/receiving datagrams.
    ///
    ///By default, this property holds an empty string.
    ///
    ///This property is not available at design time.
    /// </remarks>
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("MCast")]
    [Browsable(false)]
    [DefaultValue("")]
    [Description("The interface from which multicast packets are sent. If empty, default is used.")]
    public string SendInterface {
        get {
        try {
        return obj.GetSendInterface();
        }
        catch (EngineException e) {
            throw new IPWorksMcastException(e);
        }
        }
        set {
        try {
        obj.SetSendInterface(value);
        }
        catch (EngineException e) {
            throw new IPWorksMcastException(e);
        }
        }
    }

    /// <summary>The maximum number of subnets that a multicast datagram can traverse.</summary>
    /// <remarks>
    ///This property specifies the maximum number of subnets that a multicast datagram can traverse. The value must be between 0 and 255. It is normally left at its default value of 7 unless the application needs to be restricted to traverse fewer subnets.
    /// </remarks>
    [Category("MCast")]
    [DefaultValue(7)]
    [Description("The maximum number of subnets that a multicast datagram can traverse.")]
    [Browsable(true)]
    public int TimeToLive {
        get {
        try {
        return obj.GetTimeToLive();
        }
        catch (EngineException e) {
            throw new IPWorksMcastException(e);
        }
        }
        set {
        try {
        obj.SetTimeToLive(value);
        }
        catch (EngineException e) {
            throw new IPWorksMcastException(e);
        }
        }
    }

    /// <summary>Sets a configuration parameter of MCast, or returns its current value.</summary>
    public string Config(string configurationString) {
        // Every public operation registers the runtime key once before first use when construction
        // did not already do so.
        if (!(rtk_pass)) {
            LicenseHelper.L(26, typeof(Mcast), rtk);
            rtk_pass = true;
        }

        // "NodeID" is answered locally and never reaches the engine.
        if (configurationString == "NodeID")  {
          return NodeIdProvider.GetNodeId();
        }


        try {
          return obj.Config(configurationString);
        }
        catch (EngineException e) {
            throw new IPWorksMcastException(e);
        }
    }


    /// <summary>Processes events from the internal message queue.</summary>
    /// <remarks>
    ///This method processes events from the internal message queue. It can be used
    ///to yield control to IPWorks for a short period of time. It is often used in a loop
    ///when waiting for a certain value to change. When using this method, IPWorks should be the only
    ///place time is spent using a loop. All other processing should be done using events such as
    ///the ReadyToSend event.
    /// </remarks>
    public void DoEvents() {
        if (!(rtk_pass)) {
            LicenseHelper.L(26, typeof(Mcast), rtk);
            rtk_pass = true;
        }
        try {
        obj.DoEvents();
        }
        catch (EngineException e) {
            throw new IPWorksMcastException(e);
        }
    }

    /// <summary>Sends data to the remote host.</summary>
    /// <remarks>
    ///Before sending new data with Send, set the RemoteHost and RemotePort properties to the destination of the new data.
    /// </remarks>
    public void Send(byte[] text) {
        // A null array is passed to the engine unchanged.
        if (!(rtk_pass)) {
            LicenseHelper.L(26, typeof(Mcast), rtk);
            rtk_pass = true;
        }
        try {
        obj.Send(text);
        }
        catch (EngineException e) {
            throw new IPWorksMcastException(e);
        }
    }
    }
}
