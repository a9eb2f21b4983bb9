using System;
using System.Web;
using System.Web.UI;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xmpp;

namespace nsoftware.IPWorks {
/// <summary>
/// Exception thrown within when a method or set call fails.
/// </summary>
[Serializable]
public class IPWorksIpdaemonException : IPWorksException {
	/// <summary>
	/// Initializes a new instance of the exception.
	/// </summary>
	public IPWorksIpdaemonException() {}

	/// <summary>
	/// Initializes a new instance of the exception.
	/// </summary>
	/// <param name="msg">The string to be assigned to the Message property.</param>
	public IPWorksIpdaemonException(string msg) : base(msg) {}

	/// <summary>
	/// Initializes a new instance of the exception.
	/// </summary>
	/// <param name="msg">The string to be assigned to the Message property.</param>
	/// <param name="e">An exception that indicates the reason for this exception.</param>
	public IPWorksIpdaemonException(string msg, Exception e) : base(msg, e) {}

	/// <summary>
	/// Initializes a new instance of the exception.
	/// </summary>
	/// <param name="info">The SerializationInfo instance containing data.</param>
	/// <param name="context">The StreamingContext instance containing context information.</param>
	protected IPWorksIpdaemonException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) {}

	/// <summary>
	/// Serializes this instance of the exception.
	/// </summary>
	/// <param name="info">The SerializationInfo instance that information is to be added to.</param>
	/// <param name="context">The StreamingContext instance that the serialization occurs in.</param>
	[System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand,SerializationFormatter=true)] 
	public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
		base.GetObjectData(info,context);
	}

	internal IPWorksIpdaemonException(EngineException e) : base(e) {}

}

/// <summary>
/// Describes the event parameters of the <see cref="Ipdaemon.OnConnected">OnConnected</see> event.
/// </summary>
public class IpdaemonConnectedEventArgs : EventArgs {
	/// <summary>
	/// Returns the connection Id.
	/// </summary>
	public string ConnectionId {
		get { return _ConnectionId; }
	}
	internal string Charset = null;
	internal string _ConnectionId = null;

	/// <summary>
	/// The status code of the connection.
	/// </summary>
	public int StatusCode {
		get { return _StatusCode; }
	}
	internal int _StatusCode = 0;

	/// <summary>
	/// A description of the status code.
	/// </summary>
	public string Description {
		get { return _Description; }
	}
	internal string _Description = null;
}

/// <summary>
/// Describes the event parameters of the <see cref="Ipdaemon.OnConnectionRequest">OnConnectionRequest</see> event.
/// </summary>
public class IpdaemonConnectionRequestEventArgs : EventArgs {
	/// <summary>
	/// The IP of the host requesting a connection.
	/// </summary>
	public string Address {
		get { return _Address; }
	}
	internal string Charset = null;
	internal string _Address = null;

	/// <summary>
	/// The TCP port of the host requesting a connection.
	/// </summary>
	public int Port {
		get { return _Port; }
	}
	internal int _Port = 0;

	/// <summary>
	/// Set to True to accept the connection, False to reject.
	/// </summary>
	public bool Accept {
		get { return _Accept; }
		set { _Accept = value; }
	}
	internal bool _Accept = false;
}

/// <summary>
/// Describes the event parameters of the <see cref="Ipdaemon.OnDataIn">OnDataIn</see> event.
/// </summary>
public class IpdaemonDataInEventArgs : EventArgs {
	/// <summary>
	/// The Id assigned to the connection.
	/// </summary>
	public string ConnectionId {
		get { return _ConnectionId; }
	}
	internal string Charset = null;
	internal string _ConnectionId = null;

	/// <summary>
	/// The incoming data.
	/// </summary>
	/// <remarks>
	/// This parameter contains the data as it was received by the socket.
	/// </remarks>
	public byte[] TextB {
		get { return _TextB; }
	}
	internal byte[] _TextB = null;
	public string Text {
		get { return TextDecoder.Decode(TextB, this.Charset); }
	}

	/// <summary>
	/// EOL encountered.
	/// </summary>
	/// <remarks>
	/// This parameter is True if the EOL is encountered by the component, otherwise it is False.
	/// </remarks>
	public bool EOL {
		get { return _EOL; }
	}
	internal bool _EOL = false;
}

/// <summary>
/// Describes the event parameters of the <see cref="Ipdaemon.OnDisconnected">OnDisconnected</see> event.
/// </summary>
public class IpdaemonDisconnectedEventArgs : EventArgs {
	/// <summary>
	/// The Id assigned to the connection.
	/// </summary>
	public string ConnectionId {
		get { return _ConnectionId; }
	}
	internal string Charset = null;
	internal string _ConnectionId = null;

	/// <summary>
	/// The status code of the disconnect.
	/// </summary>
	public int StatusCode {
		get { return _StatusCode; }
	}
	internal int _StatusCode = 0;

	/// <summary>
	/// A description of the status code.
	/// </summary>
	public string Description {
		get { return _Description; }
	}
	internal string _Description = null;
}

/// <summary>
/// Describes the event parameters of the <see cref="Ipdaemon.OnError">OnError</see> event.
/// </summary>
public class IpdaemonErrorEventArgs : EventArgs {
	/// <summary>
	/// The Id associated with the connection that has had an error.
	/// </summary>
	public string ConnectionId {
		get { return _ConnectionId; }
	}
	internal string Charset = null;
	internal string _ConnectionId = null;

	/// <summary>
	/// The error code.
	/// </summary>
	/// <remarks>
	/// This is a code associated with the error.
	/// </remarks>
	public int ErrorCode {
		get { return _ErrorCode; }
	}
	internal int _ErrorCode = 0;

	/// <summary>
	/// A text description of the error.
	/// </summary>
	/// <remarks>
	/// This is a description of the error that occurred.
	/// </remarks>
	public string Description {
		get { return _Description; }
	}
	internal string _Description = null;
}

/// <summary>
/// Describes the event parameters of the <see cref="Ipdaemon.OnReadyToSend">OnReadyToSend</see> event.
/// </summary>
public class IpdaemonReadyToSendEventArgs : EventArgs {
	/// <summary>
	/// The Id associated with the connection.
	/// </summary>
	public string ConnectionId {
		get { return _ConnectionId; }
	}
	internal string Charset = null;
	internal string _ConnectionId = null;
}

/// <summary>
///   Programmable TCP server for special-purpose nonstandard services.
/// </summary>
[DefaultEvent("OnReadyToSend")]
[LicenseProviderAttribute(typeof(IpdaemonExtraValues))]
public class Ipdaemon : Control, IMultiSocketEvents
{
  private static readonly object licenseManagerLock = new object();
  /// <summary>
  /// HttpContext is touched only inside this separate method, so GetHttpContext can catch failures
  /// when System.Web is unusable.
  /// </summary>
  private static object GetHttpContextBase() { return HttpContext.Current; }
  private static object GetHttpContext() {
      try {
          // A non-null httpCtx takes precedence over the current request context.
          return httpCtx ?? GetHttpContextBase();
      } catch { // could be a BoxedExceptionWithoutStackTrace
          return null;
      }
  }
  private static object httpCtx = null;
  /// <summary>
  /// The placeholders are the component, its ID and a product line. Braces in the markup would
  /// break string.Format, so the template must contain none besides these.
  /// </summary>
  private static string aspxRenderTemplate = "<div " +
      "style='display:inline-block;padding:4px;font:messagebox;color:buttontext;background-color:buttonface;border:solid 1px;" +
      "border-color:buttonhighlight buttonshadow buttonshadow buttonhighlight;white-space:nowrap;'>" +
      "<b>{0}</b> - {1}<br/>{2}</div>";

  private SocketServer obj;
  private object syncObj;
  public Ipdaemon() : this((IContainer)null, (string)null) { }
  public Ipdaemon(string rtk) : this((IContainer)null, rtk) { }
  public Ipdaemon(IContainer container) : this(container, (string)null) { }

  private bool rtk_pass = false;
  /// <summary>
  /// The engine defaults set here match the DefaultValue attributes on the properties: empty EOL,
  /// 2048 line length, single-line mode off, timeout 0, KeepAlive off, Linger on, port 0.
  /// </summary>
  public Ipdaemon(IContainer container, string rtk)
  {
    if (container != null) container.Add(this);
    try
    {
      syncObj = new object();
      obj = new SocketServer(this, syncObj);
      // A zero-length array, not null, is the default EOL, matching DefaultEOL's default of an
      // empty string.
      obj.SetReceiveBuffer(new byte[0]);
      obj.SetLineLength(2048);
      obj.SetExclusiveMode(false);
      obj.SetPriority(0);
      obj.SetKeepAlive(false);
      obj.SetLinger(true);
      obj.SetLocalPort(0);
    }
    catch (EngineException e) { }

    // When the check is skipped, later calls also skip it, because rtk_pass is already true.
    if (IEngineAccess.R()) {
        rtk_pass = true;
        return;
    }

    // An explicit runtime key is validated at once and stored, so later calls need no further
    // check.
    if (rtk != null) {
        this.rtk = rtk;
        LicenseHelper.L( 12, typeof(nsoftware.IPWorks.Ipdaemon), rtk);
        rtk_pass = true;
        return;
    }

    // In ASP.NET at runtime, validation runs under a temporary RuntimeLicenseContext, and the
    // result is not kept in lob.
    if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
        // This locks the same object LicenseManager itself locks on. Concurrent construction
        // therefore cannot interleave the swap of CurrentContext.
        lock (typeof(System.ComponentModel.LicenseManager)) {
            // The previous context is kept so that the finally block can restore it, even when
            // Validate throws.
            System.ComponentModel.LicenseContext prevContext = System.ComponentModel.LicenseManager.CurrentContext;
            try {
                System.ComponentModel.LicenseManager.CurrentContext = new RuntimeLicenseContext();
                // The lock stops other code from changing CurrentContext while validation runs. It
                // must be released by UnlockContext with the same object.
                System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
                System.ComponentModel.LicenseManager.Validate(typeof(nsoftware.IPWorks.Ipdaemon), this);
            } catch(Exception) {
                // We must be running with a MachineLicenseProvider, and it's not available in medium trust.
                // No worries, falling back on the development license will do in medium trust.
            } finally {
                // The context is unlocked before it is restored, because setting CurrentContext
                // while it is locked throws.
                System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
                System.ComponentModel.LicenseManager.CurrentContext = prevContext;
            }
        }
    } else {
        // Outside ASP.NET, a failed validation throws out of the constructor. The returned license
        // is kept in lob so that Dispose can release it.
        lob = System.ComponentModel.LicenseManager.Validate(typeof(nsoftware.IPWorks.Ipdaemon), this);
    }
  }

  /// <summary>
  /// lob is set to null after disposing, so a second call does not dispose it twice. obj is not set
  /// to null and may be disposed again.
  /// </summary>
  private void MyDispose()
  {
    if (lob != null) { lob.Dispose(); lob = null; }
    if (obj != null) obj.Dispose();
  }

  [DefaultValue("")]
  [DesignerSerializationVisibility(
    DesignerSerializationVisibility.Content)]
  [Description("Runtime license key (derived automatically from the development license).")]
  [Category("IPDaemon")]
  [Browsable(false)]
  public string RuntimeLicense {
    // A non-empty stored key wins. Otherwise a development license is fetched and cached in rtk,
    // so the getter can change state.
    get { if (rtk != null && rtk.Length > 0) return rtk;
      try {  
         int keyResp = 0;
         rtk = LicenseHelper.b( 12, typeof(nsoftware.IPWorks.Ipdaemon), ref keyResp);
      }
      catch (Exception ) {}     
      return (rtk == null) ? "" : rtk; }
    // Null and empty values are ignored. "-" is the only value that clears the key, which makes
    // the next get fetch the development license again.
    set { if (value != null && value.Length > 0) rtk = value; if (value == "-") rtk = null; }
  }
  private string rtk;

  private System.ComponentModel.License lob;

  /// <summary>
  /// base.Dispose runs even when MyDispose throws.
  /// </summary>
  public override void Dispose() { try { MyDispose(); } finally { base.Dispose(); } }

  protected override void Render(HtmlTextWriter output) {
      // The placeholder box is rendered only when there is no HTTP request, that is, in the
      // designer. Live pages render nothing.
      if (System.Web.HttpContext.Current == null) {
          output.Write(string.Format(
              aspxRenderTemplate,
              this, this.ID,
              "IP*Works! V9 from Vendor Inc - <a href='http://www.vendor.example/'>www.vendor.example</a>."
          ));
      }
  }

  [ParenthesizePropertyName(true)]
  [Description("Information about the component. Click to visit the product web page.")]
  [DefaultValue(@"IP*Works! V9 - www.vendor.example")]
  [System.ComponentModel.Editor(typeof(nsoftware.IPWorks.AboutIpdaemonTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
  public string About {
    // The getter always returns a fixed string, and the setter ignores any value, so
    // designer-serialized values have no effect.
    get { return "IP*Works! V9 [Build 6083]"; }
    set {  }
  }

  #region --- OnConnected event ---

  public delegate void OnConnectedHandler(object sender, IpdaemonConnectedEventArgs e);
  /// <summary>
  /// Fired immediately after a connection completes (or fails).
  /// </summary>
  [Description("Fired immediately after a connection completes (or fails).")]
  public event OnConnectedHandler OnConnected
  {
    // Synchronized accessors lock on the instance, so concurrent subscribe and unsubscribe calls
    // do not lose handlers.
    [MethodImpl(MethodImplOptions.Synchronized)]
    add { m_OnConnected += value; }
    [MethodImpl(MethodImplOptions.Synchronized)]
    remove { m_OnConnected -= value; }
  }
  private OnConnectedHandler m_OnConnected;

  [EditorBrowsableAttribute(EditorBrowsableState.Never)]
  public void FireConnected(string connectionId, int statusCode, string description) {
    // Event args are built only when someone is subscribed. Without handlers, the event costs
    // nothing.
    if (m_OnConnected != null) {
      IpdaemonConnectedEventArgs e = new IpdaemonConnectedEventArgs();
      // The engine charset is copied into the args so that text properties decode with the
      // component's current charset.
      e.Charset = obj.GetCharset();
      
      e._ConnectionId = connectionId;
   
      e._StatusCode = statusCode;
   
      e._Description = description;
   
      // Handler exceptions never propagate to the engine thread. They are turned into an OnError
      // event and then reported to the engine.
      try {
        m_OnConnected(this, e);
      } catch (System.Exception ex) {
        // Code -1 marks errors thrown by application handlers rather than by the engine.
        EngineException xw = new EngineException(ex, -1, "External application error: " + ex.Message);
        if (m_OnError != null) {
          IpdaemonErrorEventArgs ee = new IpdaemonErrorEventArgs();
          
          ee._ErrorCode = xw.e();
          
          ee._Description = xw.f();
          
          // The error args carry no ConnectionId, even when the failing event had one.
          m_OnError(this, ee);
        }
        // The engine is told about the error even when no OnError handler is attached.
        obj.d(xw);
      }
    }
  }

  #endregion

  #region --- OnConnectionRequest event ---

  public delegate void OnConnectionRequestHandler(object sender, IpdaemonConnectionRequestEventArgs e);
  /// <summary>
  /// Fired when a request for connection comes from a remote host.
  /// </summary>
  /// <remarks>
  ///   This event fires whenever a host requests a connection.
  /// </remarks>
  [Description("Fired when a request for connection comes from a remote host.")]
  public event OnConnectionRequestHandler OnConnectionRequest
  {
    [MethodImpl(MethodImplOptions.Synchronized)]
    add { m_OnConnectionRequest += value; }
    [MethodImpl(MethodImplOptions.Synchronized)]
    remove { m_OnConnectionRequest -= value; }
  }
  private OnConnectionRequestHandler m_OnConnectionRequest;

  [EditorBrowsableAttribute(EditorBrowsableState.Never)]
  public void FireConnectionRequest(string address, int port, bool[] accept) {
    if (m_OnConnectionRequest != null) {
      IpdaemonConnectionRequestEventArgs e = new IpdaemonConnectionRequestEventArgs();
      e.Charset = obj.GetCharset();
      
      e._Address = address;
   
      e._Port = port;
   
      // The engine's proposed decision seeds Accept, so a handler that does not set it keeps that
      // decision.
      e._Accept = accept[0];
   
      try {
        m_OnConnectionRequest(this, e);
      } catch (System.Exception ex) {
        EngineException xw = new EngineException(ex, -1, "External application error: " + ex.Message);
        if (m_OnError != null) {
          IpdaemonErrorEventArgs ee = new IpdaemonErrorEventArgs();
          
          ee._ErrorCode = xw.e();
          
          ee._Description = xw.f();
          
          m_OnError(this, ee);
        }
        obj.d(xw);
      }
      // This is written back even when the handler threw, so any change made before the exception
      // still applies.
      accept[0] = e._Accept;
    }
  }

  #endregion

  #region --- OnDataIn event ---

  public delegate void OnDataInHandler(object sender, IpdaemonDataInEventArgs e);
  /// <summary>
  /// Fired when data comes in.
  /// </summary>
  [Description("Fired when data comes in.")]
  public event OnDataInHandler OnDataIn
  {
    [MethodImpl(MethodImplOptions.Synchronized)]
    add { m_OnDataIn += value; }
    [MethodImpl(MethodImplOptions.Synchronized)]
    remove { m_OnDataIn -= value; }
  }
  private OnDataInHandler m_OnDataIn;

  [EditorBrowsableAttribute(EditorBrowsableState.Never)]
  public void FireDataIn(string connectionId, byte[] text, bool EOL) {
    if (m_OnDataIn != null) {
      IpdaemonDataInEventArgs e = new IpdaemonDataInEventArgs();
      e.Charset = obj.GetCharset();
      
      e._ConnectionId = connectionId;
   
      e._TextB = text;
   
      e._EOL = EOL;
   
      try {
        m_OnDataIn(this, e);
      } catch (System.Exception ex) {
        EngineException xw = new EngineException(ex, -1, "External application error: " + ex.Message);
        if (m_OnError != null) {
          IpdaemonErrorEventArgs ee = new IpdaemonErrorEventArgs();
          
          ee._ErrorCode = xw.e();
          
          ee._Description = xw.f();
          
          m_OnError(this, ee);
        }
        obj.d(xw);
      }
    }
  }

  #endregion

  #region --- OnDisconnected event ---

  public delegate void OnDisconnectedHandler(object sender, IpdaemonDisconnectedEventArgs e);
  /// <summary>
  /// Fired when a connection is closed.
  /// </summary>
  [Description("Fired when a connection is closed.")]
  public event OnDisconnectedHandler OnDisconnected
  {
    [MethodImpl(MethodImplOptions.Synchronized)]
    add { m_OnDisconnected += value; }
    [MethodImpl(MethodImplOptions.Synchronized)]
    remove { m_OnDisconnected -= value; }
  }
  private OnDisconnectedHandler m_OnDisconnected;

  [EditorBrowsableAttribute(EditorBrowsableState.Never)]
  public void FireDisconnected(string connectionId, int statusCode, string description) {
    if (m_OnDisconnected != null) {
      IpdaemonDisconnectedEventArgs e = new IpdaemonDisconnectedEventArgs();
      e.Charset = obj.GetCharset();
      
      e._ConnectionId = connectionId;
   
      e._StatusCode = statusCode;
   
      e._Description = description;
   
      try {
        m_OnDisconnected(this, e);
      } catch (System.Exception ex) {
        EngineException xw = new EngineException(ex, -1, "External application error: " + ex.Message);
        if (m_OnError != null) {
          IpdaemonErrorEventArgs ee = new IpdaemonErrorEventArgs();
          
          ee._ErrorCode = xw.e();
          
          ee._Description = xw.f();
          
          m_OnError(this, ee);
        }
        obj.d(xw);
      }
    }
  }

  #endregion

  #region --- OnError event ---

  public delegate void OnErrorHandler(object sender, IpdaemonErrorEventArgs e);
  /// <summary>
  /// Information about errors during data delivery.
  /// </summary>
  [Description("Information about errors during data delivery.")]
  public event OnErrorHandler OnError
  {
    [MethodImpl(MethodImplOptions.Synchronized)]
    add { m_OnError += value; }
    [MethodImpl(MethodImplOptions.Synchronized)]
    remove { m_OnError -= value; }
  }
  private OnErrorHandler m_OnError;

  [EditorBrowsableAttribute(EditorBrowsableState.Never)]
  public void FireError(string connectionId, int errorCode, string description) {
    // An OnError handler that throws is not re-raised through OnError, which prevents endless
    // recursion. The error goes only to the engine.
    if (m_OnError != null) {
      IpdaemonErrorEventArgs e = new IpdaemonErrorEventArgs();
      e.Charset = obj.GetCharset();
      
      e._ConnectionId = connectionId;
   
      e._ErrorCode = errorCode;
   
      e._Description = description;
   
      try {
        m_OnError(this, e);
      } catch (System.Exception ex) {
        EngineException xw = new EngineException(ex, -1, "External application error: " + ex.Message);
        obj.d(xw);
      }
    }
  }

  #endregion

  #region --- OnReadyToSend event ---

  public delegate void OnReadyToSendHandler(object sender, IpdaemonReadyToSendEventArgs e);
  /// <summary>
  /// Fired when the component is ready to send data.
  /// </summary>
  /// <remarks>
  ///   This event fires when the component is available to send more data.
  /// </remarks>
  [Description("Fired when the component is ready to send data.")]
  public event OnReadyToSendHandler OnReadyToSend
  {
    [MethodImpl(MethodImplOptions.Synchronized)]
    add { m_OnReadyToSend += value; }
    [MethodImpl(MethodImplOptions.Synchronized)]
    remove { m_OnReadyToSend -= value; }
  }
  private OnReadyToSendHandler m_OnReadyToSend;

  [EditorBrowsableAttribute(EditorBrowsableState.Never)]
  public void FireReadyToSend(string connectionId) {
    if (m_OnReadyToSend != null) {
      IpdaemonReadyToSendEventArgs e = new IpdaemonReadyToSendEventArgs();
      e.Charset = obj.GetCharset();
      
      e._ConnectionId = connectionId;
   
      try {
        m_OnReadyToSend(this, e);
      } catch (System.Exception ex) {
        EngineException xw = new EngineException(ex, -1, "External application error: " + ex.Message);
        if (m_OnError != null) {
          IpdaemonErrorEventArgs ee = new IpdaemonErrorEventArgs();
          
          ee._ErrorCode = xw.e();
          
          ee._Description = xw.f();
          
          m_OnError(this, ee);
        }
        obj.d(xw);
      }
    }
  }

  #endregion

  /// <summary>
  ///   An object that can be used to synchronize access to this component.
  /// </summary>
  [Browsable(false)]
  [Description("Gets or sets an object that can be used to synchronize access to this component.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public object SyncRoot {
    // SyncRoot is held by the engine. Setting it changes the lock the engine uses with the object
    // passed to its constructor.
    get { return obj.GetSyncRoot(); }
    set { obj.SetSyncRoot(value); }
  }

//******************** Advanced Properties ***********************

  /// <summary>
  ///   A collection of currently connected clients.
  /// </summary>
  [Browsable(true)]
  [Description("A collection of currently connected clients.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Category("IPDaemon")]
  public ConnectionMap Connections
  {
    get {
      // Each get builds a new ConnectionMap around the engine's current connections, so repeated
      // reads allocate.
      try { return new ConnectionMap(obj.GetConnections()); }
      catch (EngineException e) { throw new IPWorksException(e); }
    }
  }

  /// <summary>
  ///   Returns or sets the maximum number of pending connections maintained by TCP/IP.
  /// </summary>
  [Browsable(false)]
  [Description("The maximum number of pending connections maintained by the TCP/IP subsystem.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Category("IPDaemon")]
  [DefaultValue(5)]
  public int ConnectionBacklog
  {
    get {
      try { return obj.GetConnectionBacklog(); }
      catch(EngineException e) { throw new IPWorksIpdaemonException(e); }
    }
    set {
      try { obj.SetConnectionBacklog(value); }
      catch(EngineException e) { throw new IPWorksIpdaemonException(e); }
    }
  }

  /// <summary>
  ///   A default EOL value to be used by incoming connections.
  /// </summary>
  [Browsable(false)]
  [Description("A default EOL value to be used by incoming connections.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Category("IPDaemon")]
  public byte[] DefaultEOLB
  {
    get {
      // The engine's own array is returned without copying.
      try { return obj.GetReceiveBuffer(); }
      catch(EngineException e) { throw new IPWorksIpdaemonException(e); }
    }
    set {
      // The array is cloned, so later changes by the caller do not alter the EOL the engine uses.
      // Null is passed on as null.
      try { obj.SetReceiveBuffer(value != null ? (byte[]) value.Clone() : null); }
      catch(EngineException e) { throw new IPWorksIpdaemonException(e); }
    }
  }

  /// <summary>
  ///   A default EOL value to be used by incoming connections.
  /// </summary>
  [Browsable(true)]
  [Description("A default EOL value to be used by incoming connections.")]
  [DefaultValue("")]
  [Category("IPDaemon")]
  public string DefaultEOL
  {
    get {
      // DefaultEOL and DefaultEOLB share one buffer. The string form is the bytes decoded with the
      // current charset, so changing the charset changes what this returns.
      try { return TextDecoder.Decode(obj.GetReceiveBuffer(), obj.GetCharset()); }
      catch(EngineException e) { throw new IPWorksIpdaemonException(e); }
    }
    set {
      try { obj.SetReceiveBuffer(TextDecoder.Encode(value, obj.GetCharset())); }
      catch(EngineException e) { throw new IPWorksIpdaemonException(e); }
    }
  }
  /// <summary>
  /// Only value[offset .. offset+length) is copied. For example, offset 1 and length 2 on {0x0A,
  /// 0x0D, 0x0A} take the last two bytes.
  /// </summary>
  public void SetDefaultEOL(byte[] value, int offset, int length )
  {
    try { obj.SetReceiveBuffer(BufferUtil.CopyRange(value, offset, length)); }
    catch(EngineException e) { throw new IPWorksIpdaemonException(e); }
  }

  /// <summary>
  ///   The default maximum line length value for inbound connections.
  /// </summary>
  [Browsable(true)]
  [Description("The default maximum line length value for inbound connections.")]
  [DefaultValue(2048)]
  [Category("IPDaemon")]
  public int DefaultMaxLineLength
  {
    get {
      try { return obj.GetLineLength(); }
      catch(EngineException e) { throw new IPWorksIpdaemonException(e); }
    }
    set {
      try { obj.SetLineLength(value); }
      catch(EngineException e) { throw new IPWorksIpdaemonException(e); }
    }
  }

  /// <summary>
  ///   Tells the component whether or not to treat new connections as line-oriented.
  /// </summary>
  [Browsable(true)]
  [Description("Tells the component whether or not to treat new connections as line-oriented.")]
  [DefaultValue(false)]
  [Category("IPDaemon")]
  public bool DefaultSingleLineMode
  {
    get {
      try { return obj.GetExclusiveMode(); }
      catch(EngineException e) { throw new IPWorksIpdaemonException(e); }
    }
    set {
      try { obj.SetExclusiveMode(value); }
      catch(EngineException e) { throw new IPWorksIpdaemonException(e); }
    }
  }

  /// <summary>
  ///   An initial timeout value to be used by incoming connections.
  /// </summary>
  [Browsable(true)]
  [Description("An initial timeout value to be used by incoming connections.")]
  [DefaultValue(0)]
  [Category("IPDaemon")]
  public int DefaultTimeout
  {
    get {
      try { return obj.GetPriority(); }
      catch(EngineException e) { throw new IPWorksIpdaemonException(e); }
    }
    set {
      try { obj.SetPriority(value); }
      catch(EngineException e) { throw new IPWorksIpdaemonException(e); }
    }
  }

  /// <summary>
  ///   Enables/Disables KEEPALIVE for long connections.
  /// </summary>
  /// <remarks>
  ///   When True, KEEPALIVE packets are enabled (for long connections).
  /// </remarks>
  [Browsable(true)]
  [Description("When True, KEEPALIVE packets are enabled (for long connections).")]
  [DefaultValue(false)]
  [Category("IPDaemon")]
  public bool KeepAlive
  {
    get {
      try { return obj.GetKeepAlive(); }
      catch(EngineException e) { throw new IPWorksIpdaemonException(e); }
    }
    set {
      try { obj.SetKeepAlive(value); }
      catch(EngineException e) { throw new IPWorksIpdaemonException(e); }
    }
  }

  /// <summary>
  ///   Enables/disables the Lingering option.
  /// </summary>
  /// <remarks>
  ///   When set to True, connections are terminated gracefully.
  /// </remarks>
  [Browsable(true)]
  [Description("When set to True, connections are terminated gracefully.")]
  [DefaultValue(true)]
  [Category("IPDaemon")]
  public bool Linger
  {
    get {
      try { return obj.GetLinger(); }
      catch(EngineException e) { throw new IPWorksIpdaemonException(e); }
    }
    set {
      try { obj.SetLinger(value); }
      catch(EngineException e) { throw new IPWorksIpdaemonException(e); }
    }
  }

  /// <summary>
  ///   If True, the component accepts incoming connections on LocalPort.
  /// </summary>
  [Browsable(false)]
  [Description("If True, the component accepts incoming connections on LocalPort.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Category("IPDaemon")]
  [DefaultValue(false)]
  public bool Listening
  {
    get {
      try { return obj.GetListening(); }
      catch(EngineException e) { throw new IPWorksIpdaemonException(e); }
    }
    set {
      // The license is checked lazily on first use when the constructor did not already pass it. A
      // failed check throws before any state changes.
      if (!rtk_pass) {
    LicenseHelper.L( 12, typeof(nsoftware.IPWorks.Ipdaemon), rtk);
        rtk_pass = true;
       }
      // The engine starts or stops accepting connections on LocalPort with the settings that are
      // current at this point.
      try { obj.SetListening(value); }
      catch(EngineException e) { throw new IPWorksIpdaemonException(e); }
    }
  }

  /// <summary>
  ///   The name of the local host or user-assigned IP interface through which connections are initiated or accepted.
  /// </summary>
  [Browsable(true)]
  [Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [DefaultValue("")]
  [Category("IPDaemon")]
  public string LocalHost
  {
    get {
      try { return obj.GetLocalHost(); }
      catch(EngineException e) { throw new IPWorksIpdaemonException(e); }
    }
    set {
      try { obj.SetLocalHost(value); }
      catch(EngineException e) { throw new IPWorksIpdaemonException(e); }
    }
  }

  /// <summary>
  ///   The TCP port in the local host where the component listens.
  /// </summary>
  [Browsable(true)]
  [Description("The TCP port in the local host where the component listens.")]
  [DefaultValue(0)]
  [Category("IPDaemon")]
  public int LocalPort
  {
    get {
      try { return obj.GetLocalPort(); }
      catch(EngineException e) { throw new IPWorksIpdaemonException(e); }
    }
    set {
      try { obj.SetLocalPort(value); }
      catch(EngineException e) { throw new IPWorksIpdaemonException(e); }
    }
  }
  public string Config(string configurationString)
  {
     if (!rtk_pass) {
    LicenseHelper.L( 12, typeof(nsoftware.IPWorks.Ipdaemon), rtk);
        rtk_pass = true;
       }
    // This key is answered locally and never reaches the engine.
    if (configurationString == "NodeID") {
      return NodeIdProvider.GetNodeId();
    }
    try { return obj.Config(configurationString); }
    catch(EngineException e) { throw new IPWorksIpdaemonException(e); }
  }

/// <summary>
/// Terminates a connection.
/// </summary>
///<remarks>      
///    The Disconnect method terminates the connection specified in the ConnectionId parameter.
///</remarks>
[Description("Terminates a connection.")]
public void Disconnect(string connectionId) {
    if (!rtk_pass) {
    LicenseHelper.L( 12, typeof(nsoftware.IPWorks.Ipdaemon), rtk);
        rtk_pass = true;
       }
    try { obj.DisconnectClient(connectionId); }
    catch(EngineException e) { throw new IPWorksIpdaemonException(e); }
}

/// <summary>
/// Processes events from the internal message queue.
/// </summary>
[Description("Processes events from the internal message queue.")]
public void DoEvents() {
    if (!rtk_pass) {
    LicenseHelper.L( 12, typeof(nsoftware.IPWorks.Ipdaemon), rtk);
        rtk_pass = true;
       }
    try { obj.DoEvents(); }
    catch(EngineException e) { throw new IPWorksIpdaemonException(e); }
}

/// <summary>
/// Interrupts the current action.
/// </summary>
[Description("Interrupts the current action.")]
public void Interrupt(string connectionId) {
    if (!rtk_pass) {
    LicenseHelper.L( 12, typeof(nsoftware.IPWorks.Ipdaemon), rtk);
        rtk_pass = true;
       }
    // Interrupt acts on a single connection, chosen by its key.
    try { obj.CloseByKey(connectionId); }
    catch(EngineException e) { throw new IPWorksIpdaemonException(e); }
}

/// <summary>
/// Sends a block of data to the connection specified in the ConnectionId parameter.
/// </summary>
[Description("Sends a block of data.")]
public void Send(string connectionId, byte[] text) {
    if (!rtk_pass) {
    LicenseHelper.L( 12, typeof(nsoftware.IPWorks.Ipdaemon), rtk);
        rtk_pass = true;
       }
    try { obj.SendBytes(connectionId, text); }
    catch(EngineException e) { throw new IPWorksIpdaemonException(e); }
}

/// <summary>
/// Sends a file.
/// </summary>
[Description("Sends a file.")]
public void SendFile(string connectionId, string fileName) {
    if (!rtk_pass) {
    LicenseHelper.L( 12, typeof(nsoftware.IPWorks.Ipdaemon), rtk);
        rtk_pass = true;
       }
    // The file name is passed to the engine's SendText. How the file is read and sent is decided
    // there.
    try { obj.SendText(connectionId, fileName); }
    catch(EngineException e) { throw new IPWorksIpdaemonException(e); }
}

/// <summary>
/// Sends one line of text to the connection specified in the ConnectionId parameter.
/// </summary>
[Description("Sends one line of text.")]
public void SendLine(string connectionId, string text) {
    if (!rtk_pass) {
    LicenseHelper.L( 12, typeof(nsoftware.IPWorks.Ipdaemon), rtk);
        rtk_pass = true;
       }
    try { obj.SendLine(connectionId, text); }
    catch(EngineException e) { throw new IPWorksIpdaemonException(e); }
}

/// <summary>
/// Shuts down the daemon.
/// </summary>
[Description("Shuts down the daemon.")]
public void Shutdown() {
    if (!rtk_pass) {
    LicenseHelper.L( 12, typeof(nsoftware.IPWorks.Ipdaemon), rtk);
        rtk_pass = true;
       }
    try { obj.Stop(); }
    catch(EngineException e) { throw new IPWorksIpdaemonException(e); }
}

}

}
