/*
 * Wraps a TftpTransfer engine as a System.Web.UI.Control component: the constructor creates the
 * engine, applies defaults, then settles licensing. Most properties and methods forward to the
 * engine and rethrow any EngineException as IPWorksTftpException. The Fire methods raise the
 * public events, report exceptions from handlers through OnError and hand them to the engine. Each
 * public method checks rtk_pass first, so a licensing check the constructor left open runs on the
 * first call.
 */
namespace nsoftware.IPWorks {
using System;
using System.Web;
using System.ComponentModel;
using System.IO;
using nsoftware.IPWorks;
using global::Xmpp;
using System.Threading;
using ComponentModel = System.ComponentModel;

/// <summary>
/// LicenseManager.Validate in the constructor finds TftpExtraValues through this attribute.
/// </summary>
[ComponentModel.LicenseProvider(typeof(TftpExtraValues))]
[ComponentModel.DefaultEvent("OnTransfer")]
public class Tftp : System.Web.UI.Control, ITransferEvents {
  /// <summary>
  /// Private token for LockContext and UnlockContext; the context can only be unlocked with the
  /// same object that locked it.
  /// </summary>
  private static readonly Object licenseManagerLock = new Object();

  #region Object Model
  public delegate void OnEndTransferHandler(Object sender, TftpEndTransferEventArgs e);
  public delegate void OnErrorHandler(Object sender, TftpErrorEventArgs e);
  public delegate void OnStartTransferHandler(Object sender, TftpStartTransferEventArgs e);
  public delegate void OnTransferHandler(Object sender, TftpTransferEventArgs e);

  /// <summary>
  /// The engine that does the work; created once in the constructor and released in MyDispose.
  /// </summary>
  private TftpTransfer obj;
  /// <summary>
  /// Created per instance and passed to the engine's constructor; SyncRoot reads and writes through
  /// the engine rather than this field.
  /// </summary>
  private Object syncObj;
  /// <summary>
  /// Runtime key: set by the constructor or RuntimeLicense, fetched lazily by the RuntimeLicense
  /// getter, and passed to LicenseHelper.L by the first licensed call.
  /// </summary>
  private String rtk;
  /// <summary>
  /// License returned by LicenseManager.Validate on the non-web path, kept only so MyDispose can
  /// dispose it.
  /// </summary>
  private System.ComponentModel.License lob;
  #endregion

  #region Shared
  /// <summary>
  /// When this stays null, GetHttpContext falls back to HttpContext.Current.
  /// </summary>
  private static Object httpCtx = null;
  private static Object GetHttpContextBase() {
    return HttpContext.Current;
  }

  /// <summary>
  /// Yields null outside a request or if reading the context throws, so the constructor can choose
  /// a licensing path without failing.
  /// </summary>
  private static Object GetHttpContext() {
    try {
      return httpCtx != null ? httpCtx : GetHttpContextBase();
    } catch {
      return null;
    }
  }
  #endregion

  #region Constructors
  /// <summary>
  /// Every constructor ends in the (container, rtk) overload.
  /// </summary>
  public Tftp() : this(null, null) {
  }

  public Tftp(String rtk) : this((IContainer)null, rtk) {
  }

  public Tftp(IContainer container) : this(container, null) {
  }

  /// <summary>
  /// Set once licensing is settled; the public methods call LicenseHelper.L only while it is still
  /// false.
  /// </summary>
  private bool rtk_pass = false;
  public Tftp(IContainer container, String rtk) {
    // Adding to a container lets the container dispose this component along with its others.
    if (container != null) {
      container.Add(this);
    }

    // Engine defaults here match the DefaultValue attributes of LocalFile, MaxRetransmits (3),
    // RemoteFile, RetransmitTimeout (5) and TFTPServer; an EngineException while applying them is
    // ignored and licensing still runs.
    try {
      syncObj = new Object();
      obj = new TftpTransfer(this, syncObj);
      obj.SetLocalFilePath("");
      obj.SetRetries(3);
      obj.SetRemoteFileName("");
      obj.SetTimeoutSeconds(5);
      obj.SetRemoteEndpoint("");
      // The same setter the Timeout property uses, so Timeout starts at 60.
      obj.W(60);
    } catch(EngineException) {}

    // Licensing order: IEngineAccess.R() first, then an explicit key, then a web request at
    // runtime, else plain LicenseManager validation; only the first two set rtk_pass here.
    if (IEngineAccess.R()) {
      rtk_pass = true;
    }
    else if (rtk != null) {
      this.rtk = rtk;
      // An explicit key goes straight to LicenseHelper.L and skips LicenseManager entirely.
      LicenseHelper.L(46, typeof(Tftp), rtk);
      rtk_pass = true;
    }
    else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
      LicenseContext savedContext;
      // Locking on the LicenseManager type serializes the swap of the process-wide CurrentContext
      // among threads taking the same lock.
      lock(typeof(LicenseManager)) {
        savedContext = LicenseManager.CurrentContext;
        try {
          // The context must be replaced before LockContext, because CurrentContext cannot be
          // changed while it is locked.
          LicenseManager.CurrentContext = new RuntimeLicenseContext();
          LicenseManager.LockContext(licenseManagerLock);
          LicenseManager.Validate(typeof(Tftp), this);
        } catch {
        } finally {
          // Unlocking comes first for the same reason: the saved context can only be restored once
          // the lock is released.
          LicenseManager.UnlockContext(licenseManagerLock);
          LicenseManager.CurrentContext = savedContext;
        }
      }
    }
    else {
      // Outside a web request a validation failure propagates out of the constructor as
      // LicenseException.
      lob = LicenseManager.Validate(typeof(Tftp), this);
    }
  }

  /// <summary>
  /// Releases the license and then the engine; nulling lob keeps a second call from disposing it
  /// twice.
  /// </summary>
  private void MyDispose() {
    if (lob != null) {
      lob.Dispose();
      lob = null;
    }
    if (obj != null) obj.Dispose();
  }
  #endregion

  #region Properties
  [ComponentModel.Browsable(false)]
  [ComponentModel.DefaultValue("")]
  [ComponentModel.Category("TFTP")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [ComponentModel.Description("Runtime license key (derived automatically from the development license).")]
  public String RuntimeLicense {
    get {
      // A non-empty stored key wins; otherwise LicenseHelper.b is asked, the result is cached in
      // rtk, and an exception or null result is reported as an empty string.
      if (rtk != null && rtk.Length > 0) return rtk;

      try {
        int check = 0;
        rtk = LicenseHelper.b(46, typeof(Tftp), ref check);
      } catch(Exception) { }
      return (rtk == null ? "" : rtk);
    }
    // Null or empty values leave the key unchanged; "-" is first stored and then cleared, so it
    // resets rtk to null and the next get asks LicenseHelper again.
    set {
      if (value != null && value.Length > 0) rtk = value;
      if (value == "-") rtk = null;
    }
  }
  #endregion

  #region Methods
  /// <summary>
  /// The finally makes base.Dispose run even if releasing the license or the engine throws.
  /// </summary>
  public override void Dispose() {
    try {
      MyDispose();
    } finally {
      base.Dispose();
    }
  }
  #endregion

  #region DesignTimeSupport
    /// <summary>
    /// Placeholder markup: {0} is the component's ToString, {1} its ID and {2} the product notice.
    /// </summary>
    const string aspxRenderTemplate = "<div style='display:inline-block;padding:4px;font:messagebox;color:buttontext;background-color:buttonface;border:solid 1px;border-color:buttonhighlight buttonshadow buttonshadow buttonhighlight;white-space:nowrap;'><b>{0}</b> - {1}<br/>{2}</div>";
    protected override void Render(System.Web.UI.HtmlTextWriter output) {
      // The placeholder is drawn only when there is no current HTTP request; during a request the
      // control writes no markup.
      if (HttpContext.Current == null) {
        output.Write(String.Format(aspxRenderTemplate, this, ID, 

               "IP*Works! V9 from Example Vendor - <a href='http://www.vendor.example/'>www.vendor.example</a>."));
      }
    }

    [ParenthesizePropertyName(true)]
    [ComponentModel.DefaultValueAttribute("IP*Works! V9 - www.vendor.example")]
    [ComponentModel.Description("Information about the component. Click to visit the product web page.")]
    [ComponentModel.Editor(typeof(AboutTftpTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public String About {
      // Fixed text; the setter discards any assigned value.
      get { return "IP*Works! V9 [Build 6083]"; }
      set { }
    }
  #endregion
  #region Events
  [ComponentModel.Description("Fired when a file completes downloading/uploading.")]
  public event OnEndTransferHandler OnEndTransfer;

  [ComponentModel.Description("Information about errors during data delivery.")]
  public event OnErrorHandler OnError;

  [ComponentModel.Description("Fired when a file starts downloading/uploading.")]
  public event OnStartTransferHandler OnStartTransfer;

  [ComponentModel.Description("Fired during file download/upload.")]
  public event OnTransferHandler OnTransfer;
  #endregion

  #region Custom Properties
  [ComponentModel.Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [ComponentModel.Description("Gets or sets an object that can be used to synchronize access to this component.")]
  public Object SyncRoot {
    get {
      // Reads and writes go through the engine, not through the syncObj field.
      return obj.GetSyncRoot();
    }
    set {
      obj.SetSyncRoot(value);
    }
  }
  #endregion

  #region FireHandlers
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireEndTransfer(int direction) {
    // Argument objects are built only when a handler is subscribed.
    if (OnEndTransfer != null) {
      TftpEndTransferEventArgs e = new TftpEndTransferEventArgs();
      e.Charset = obj.GetCharset();
      e._Direction = direction;

      try {
        OnEndTransfer(this, e);
      } catch(Exception ex) {
        // A handler's exception is wrapped with code -1 and message "External application error: "
        // plus its own message; OnError gets values read from the wrapper through e() and f().
        EngineException ex2 = new EngineException(ex, -1, "External application error: " + ex.Message);
        if (OnError != null) {
          TftpErrorEventArgs errorArgs = new TftpErrorEventArgs();
          errorArgs._ErrorCode = ex2.e();
          errorArgs._Description = ex2.f();

          OnError(this, errorArgs);
        }
        // The wrapper goes to the engine's d whether or not OnError had subscribers.
        this.obj.d(ex2);
      }
    }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireError(int errorCode, String description) {
    if (OnError != null) {
      TftpErrorEventArgs e = new TftpErrorEventArgs();
      e.Charset = obj.GetCharset();
      e._ErrorCode = errorCode;
      e._Description = description;

      try {
        // An exception from an OnError handler is not raised through OnError again, which would
        // recurse; it goes straight to the engine.
        OnError(this, e);
      } catch(Exception ex) {
        EngineException ex2 = new EngineException(ex, -1, "External application error: " + ex.Message);
        this.obj.d(ex2);
      }
    }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireStartTransfer(int direction) {
    if (OnStartTransfer != null) {
      TftpStartTransferEventArgs e = new TftpStartTransferEventArgs();
      e.Charset = obj.GetCharset();
      e._Direction = direction;

      try {
        OnStartTransfer(this, e);
      } catch(Exception ex) {
        EngineException ex2 = new EngineException(ex, -1, "External application error: " + ex.Message);
        if (OnError != null) {
          TftpErrorEventArgs errorArgs = new TftpErrorEventArgs();
          errorArgs._ErrorCode = ex2.e();
          errorArgs._Description = ex2.f();

          OnError(this, errorArgs);
        }
        this.obj.d(ex2);
      }
    }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) {
    // TextB holds the very array the engine passed, not a copy, so handlers should not keep it
    // past the event.
    if (OnTransfer != null) {
      TftpTransferEventArgs e = new TftpTransferEventArgs();
      // TftpTransferEventArgs.Text decodes TextB with this charset.
      e.Charset = obj.GetCharset();
      e._Direction = direction;
      e._BytesTransferred = bytesTransferred;
      e._PercentDone = percentDone;
      e._TextB = text;

      try {
        OnTransfer(this, e);
      } catch(Exception ex) {
        EngineException ex2 = new EngineException(ex, -1, "External application error: " + ex.Message);
        if (OnError != null) {
          TftpErrorEventArgs errorArgs = new TftpErrorEventArgs();
          errorArgs._ErrorCode = ex2.e();
          errorArgs._Description = ex2.f();

          OnError(this, errorArgs);
        }
        this.obj.d(ex2);
      }
    }
  }
  #endregion

  #region Properties
  /*
   * : The current status of the component.
   */
  [ComponentModel.DefaultValue(true)]
  [ComponentModel.Category("TFTP")]
  [ComponentModel.Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [ComponentModel.ReadOnly(true)]
  [ComponentModel.Description("The current status of the component.")]
  public bool Idle {
    // Each property rethrows engine failures as IPWorksTftpException so callers catch one type.
    get {
      try {
        return obj.IsIdle();
      }
      catch(EngineException e) {
        throw new IPWorksTftpException(e);
      }
    }
  }

  /*
   * : The file on the local host to transfer the data to/from.
   */
  [ComponentModel.DefaultValue("")]
  [ComponentModel.Category("TFTP")]
  [ComponentModel.Browsable(true)]
  [ComponentModel.Description("The file on the local host to transfer the data to/from.")]
  public String LocalFile {
    get {
      try {
        return obj.GetLocalFilePath();
      }
      catch(EngineException e) {
        throw new IPWorksTftpException(e);
      }
    }
    set {
      try {
        obj.SetLocalFilePath(value);
      }
      catch(EngineException e) {
        throw new IPWorksTftpException(e);
      }
    }
  }

  /*
   * : The name of the local host or user-assigned IP interface through which connections are initiated or accepted.
   */
  [ComponentModel.DefaultValue("")]
  [ComponentModel.Category("TFTP")]
  [ComponentModel.Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [ComponentModel.Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
  public String LocalHost {
    get {
      try {
        return obj.GetLocalHost();
      }
      catch(EngineException e) {
        throw new IPWorksTftpException(e);
      }
    }
    set {
      try {
        obj.SetLocalHost(value);
      }
      catch(EngineException e) {
        throw new IPWorksTftpException(e);
      }
    }
  }

  /*
   * : The number of times to retry sending a failed packet before disconnecting.
   */
  [ComponentModel.DefaultValue(3)]
  [ComponentModel.Category("TFTP")]
  [ComponentModel.Browsable(true)]
  [ComponentModel.Description("The number of times to retry sending a failed packet before disconnecting.")]
  public int MaxRetransmits {
    get {
      try {
        return obj.GetRetries();
      }
      catch(EngineException e) {
        throw new IPWorksTftpException(e);
      }
    }
    set {
      try {
        obj.SetRetries(value);
      }
      catch(EngineException e) {
        throw new IPWorksTftpException(e);
      }
    }
  }

  /*
   * : The file on the remote host.
   */
  [ComponentModel.DefaultValue("")]
  [ComponentModel.Category("TFTP")]
  [ComponentModel.Browsable(true)]
  [ComponentModel.Description("The file on the remote host.")]
  public String RemoteFile {
    get {
      try {
        return obj.GetRemoteFileName();
      }
      catch(EngineException e) {
        throw new IPWorksTftpException(e);
      }
    }
    set {
      try {
        obj.SetRemoteFileName(value);
      }
      catch(EngineException e) {
        throw new IPWorksTftpException(e);
      }
    }
  }

  /*
   * : Maximum time in seconds to wait for a reply packet from the server before retransmitting the last packet.
   */
  [ComponentModel.DefaultValue(5)]
  [ComponentModel.Category("TFTP")]
  [ComponentModel.Browsable(true)]
  [ComponentModel.Description("Maximum time in seconds to wait for a reply packet from the server before retransmitting the last packet.")]
  public int RetransmitTimeout {
    get {
      try {
        return obj.GetTimeoutSeconds();
      }
      catch(EngineException e) {
        throw new IPWorksTftpException(e);
      }
    }
    set {
      try {
        obj.SetTimeoutSeconds(value);
      }
      catch(EngineException e) {
        throw new IPWorksTftpException(e);
      }
    }
  }

  /*
   * : The UDP port where the remote TFTP server is listening.
   */
  [ComponentModel.DefaultValue(69)]
  [ComponentModel.Category("TFTP")]
  [ComponentModel.Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [ComponentModel.Description("The UDP port where the remote TFTP server is listening.")]
  public int TFTPPort {
    get {
      try {
        // The constructor never sets the port, so its starting value comes from the engine; the
        // attribute advertises 69.
        return obj.GetPort();
      }
      catch(EngineException e) {
        throw new IPWorksTftpException(e);
      }
    }
    set {
      try {
        obj.SetPort(value);
      }
      catch(EngineException e) {
        throw new IPWorksTftpException(e);
      }
    }
  }

  /*
   * : The address of the TFTP server to exchange files with.
   */
  [ComponentModel.DefaultValue("")]
  [ComponentModel.Category("TFTP")]
  [ComponentModel.Browsable(true)]
  [ComponentModel.Description("The address of the TFTP server to exchange files with.")]
  public String TFTPServer {
    get {
      try {
        return obj.GetRemoteEndpoint();
      }
      catch(EngineException e) {
        throw new IPWorksTftpException(e);
      }
    }
    set {
      try {
        obj.SetRemoteEndpoint(value);
      }
      catch(EngineException e) {
        throw new IPWorksTftpException(e);
      }
    }
  }

  /*
   * : A timeout for the component.
   */
  [ComponentModel.DefaultValue(60)]
  [ComponentModel.Category("TFTP")]
  [ComponentModel.Browsable(true)]
  [ComponentModel.Description("A timeout for the component.")]
  public int Timeout {
    get {
      try {
        // The getter reads through q and the setter writes through W, the same call the
        // constructor uses to set 60.
        return obj.q();
      }
      catch(EngineException e) {
        throw new IPWorksTftpException(e);
      }
    }
    set {
      try {
        obj.W(value);
      }
      catch(EngineException e) {
        throw new IPWorksTftpException(e);
      }
    }
  }
  #endregion

  #region Methods
  /*
   * Sets or retrieves a configuration setting.
   */
  public String Config(String configurationString) {

    // Deferred license check: if the constructor left licensing open, the first call of any method
    // passes rtk, which may be null, to LicenseHelper.L and marks it done.
    if (!rtk_pass) {
      LicenseHelper.L(46, typeof(nsoftware.IPWorks.Tftp), rtk);
      rtk_pass = true;
    }

    // "NodeID" is answered from NodeIdProvider and never reaches the engine; every other string
    // goes to the engine's Config.
    if (configurationString == "NodeID") {
      return NodeIdProvider.GetNodeId();
    }
    try {
      return obj.Config(configurationString);
    }
    catch(EngineException e) {
      throw new IPWorksTftpException(e);
    }
  }

  /*
   * Processes events.
   */
  public void DoEvents() {

    if (!rtk_pass) {
      LicenseHelper.L(46, typeof(nsoftware.IPWorks.Tftp), rtk);
      rtk_pass = true;
    }
    try {
      this.obj.DoEvents();
    }
    catch(EngineException e) {
      throw new IPWorksTftpException(e);
    }
  }

  /*
   * Starts downloading the remote file named RemoteFile to the file specified by LocalFile.
   */
  public void GetFile() {

    if (!rtk_pass) {
      LicenseHelper.L(46, typeof(nsoftware.IPWorks.Tftp), rtk);
      rtk_pass = true;
    }
    try {
      // Failures raised by the engine during the download come back as IPWorksTftpException.
      this.obj.Download();
    }
    catch(EngineException e) {
      throw new IPWorksTftpException(e);
    }
  }

  /*
   * Interrupts the current call.
   */
  public void Interrupt() {

    if (!rtk_pass) {
      LicenseHelper.L(46, typeof(nsoftware.IPWorks.Tftp), rtk);
      rtk_pass = true;
    }
    try {
      this.obj.Interrupt();
    }
    catch(EngineException e) {
      throw new IPWorksTftpException(e);
    }
  }

  /*
   * Starts uploading the file specified by LocalFile to the remote file named RemoteFile.
   */
  public void PutFile() {

    if (!rtk_pass) {
      LicenseHelper.L(46, typeof(nsoftware.IPWorks.Tftp), rtk);
      rtk_pass = true;
    }
    try {
      this.obj.Upload();
    }
    catch(EngineException e) {
      throw new IPWorksTftpException(e);
    }
  }

  /*
   * Sets a layer between the application and the component for data consumption.
   */
  public void SetDownloadStream(System.IO.Stream downloadStream) {

    // Any Stream converts to the engine's MessageStream, which writes through it.
    if (!rtk_pass) {
      LicenseHelper.L(46, typeof(nsoftware.IPWorks.Tftp), rtk);
      rtk_pass = true;
    }
    try {
      this.obj.SetDownloadStream((MessageStream)downloadStream);
    }
    catch(EngineException e) {
      throw new IPWorksTftpException(e);
    }
  }

  /*
   * Sets a layer between the application and the component for data feeding.
   */
  public void SetUploadStream(System.IO.Stream uploadStream) {

    // Any Stream converts to the engine's MessageStream, as in SetDownloadStream.
    if (!rtk_pass) {
      LicenseHelper.L(46, typeof(nsoftware.IPWorks.Tftp), rtk);
      rtk_pass = true;
    }
    try {
      this.obj.SetUploadStream((MessageStream)uploadStream);
    }
    catch(EngineException e) {
      throw new IPWorksTftpException(e);
    }
  }
  #endregion
}
}
