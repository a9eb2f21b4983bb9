/*
 * Wraps a DnsClientBase engine object as a System.Web.UI.Control. The engine's settings appear as
 * properties, and its callbacks appear as the DataIn, Error and ReadyToSend events. Every property
 * and method passes its work to the engine and turns an EngineException into an
 * IPWorksUdpportException. The engine calls back into the public Fire* methods, which build
 * event-args objects and run the subscribed handlers. If a handler throws, its exception is
 * reported through OnError and then handed to the engine. Licensing is checked in the constructor
 * through LicenseManager and the UdpportExtraValues provider. When that check leaves rtk_pass
 * false, the first call to Active's setter, Config, DoEvents or Send runs LicenseHelper.L before
 * doing any work.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Runtime.CompilerServices;
using System.Web;
using System.Web.UI;
using Xmpp;
namespace nsoftware.IPWorks {
/// <summary>
/// Makes LicenseManager.Validate on this type use UdpportExtraValues.GetLicense as its provider.
/// </summary>
[LicenseProvider(typeof(nsoftware.IPWorks.UdpportExtraValues))]
[DefaultEvent("OnReadyToSend")]
public class Udpport : System.Web.UI.Control, IStreamEvents {
  /// <summary>
  /// Key passed to LicenseManager.LockContext and UnlockContext. While it is locked, the temporary
  /// runtime context installed in the constructor cannot be replaced by code holding a different
  /// key.
  /// </summary>
  private static readonly object licenseManagerLock = new object();

  private static object httpCtx = null;

  /// <summary>
  /// Three placeholders: {0} is the control's ToString text, {1} its ID and {2} the descriptive
  /// text built in Render.
  /// </summary>
  private static string aspxRenderTemplate = "<div style='display:inline-block;padding:4px;font:messagebox;color:buttontext;background-color:buttonface;border:solid 1px;border-color:buttonhighlight buttonshadow buttonshadow buttonhighlight;white-space:nowrap;'><b>{0}</b> - {1}<br/>{2}</div>";

  private static object GetHttpContextBase() {
    return HttpContext.Current;
  }

  /// <summary>
  /// Prefers httpCtx when it is non-null, otherwise HttpContext.Current. Any exception while
  /// reading it gives null, so callers treat that case as running outside a web request.
  /// </summary>
  private static object GetHttpContext() {
    try {
      return httpCtx ?? GetHttpContextBase();
    } catch {
      return null;
    }
  }
  /// <summary>
  /// Engine that holds every setting and does all I/O. It is created in the constructor and
  /// released in MyDispose.
  /// </summary>
  private DnsClientBase obj;
  /// <summary>
  /// Lock object handed to the engine at construction. SyncRoot can later pass a different object
  /// to the engine.
  /// </summary>
  private object syncObj;

  /// <summary>
  /// Runtime license key. It is null when none was given or cached, and is set by the constructor
  /// or by RuntimeLicense.
  /// </summary>
  private string rtk;

  /// <summary>
  /// Backing delegates for the events. They are null while nothing is subscribed, and each Fire*
  /// method checks for that before building event args.
  /// </summary>
  private OnDataInHandler on_data_in;
  private OnErrorHandler on_error;
  private OnReadyToSendHandler on_ready_to_send;

  /// <summary>
  /// Creates a new instance of <see cref="Udpport" />.
  /// </summary>
  public Udpport() : this(null, null) {}

  /// <summary>
  /// Creates a new instance of <see cref="Udpport" />.
  /// </summary>
  /// <param name="rtk">Runtime license key. </param>
  public Udpport(string rtk) : this(null, rtk) {}

  /// <summary>
  /// Creates a new instance of <see cref="Udpport" />.
  /// </summary>
  /// <param name="container">IContainer that hosts this control implementation.</param>
  public Udpport(IContainer container) : this(container, null) {}

  /// <summary>
  /// License returned by LicenseManager.Validate outside the web runtime path. It is kept only so
  /// MyDispose can dispose it.
  /// </summary>
  private System.ComponentModel.License lob;
  /// <summary>
  /// True once a license check has run. When it is false, the members that guard on it call
  /// LicenseHelper.L on first use and then set it true.
  /// </summary>
  private bool rtk_pass = false;

  /// <summary>
  /// Creates a new instance of <see cref="Udpport" />.
  /// </summary>
  /// <param name="container">IContainer that hosts this control implementation.</param>
  /// <param name="rtk">Run-time license key.</param>
  public Udpport(IContainer container, string rtk) { if (container != null) {container.Add(this);}
    try { syncObj = new object();
      obj  = new DnsClientBase(this, syncObj);
      obj.SetLocalPort(0);
      obj.eb("");
      obj.eC(0);
      obj.SetTimeToLive(0);
    } catch (EngineException) {}

    // Three paths, tried in order. If IEngineAccess.R() returns true, the check passes at once.
    // Otherwise an explicit key goes to LicenseHelper.L and is cached in rtk. Otherwise validation
    // goes through LicenseManager.
    if (IEngineAccess.R()) { rtk_pass = true; } else if (rtk != null) { this.rtk = rtk; LicenseHelper.L(13, typeof(Udpport), rtk); rtk_pass = true; } else {
      // Inside a web request at runtime, validation runs with a fresh RuntimeLicenseContext under
      // a lock on the LicenseManager type. Any exception from it is ignored, and the saved context
      // is put back in finally. rtk_pass stays false on this path, so the check runs again on
      // first use.
      if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
        System.ComponentModel.LicenseContext savedContext;
        lock (typeof(System.ComponentModel.LicenseManager)) {
          savedContext = System.ComponentModel.LicenseManager.CurrentContext;
          try {
            try {
              System.ComponentModel.LicenseManager.CurrentContext = new RuntimeLicenseContext();
              System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
              System.ComponentModel.LicenseManager.Validate(typeof(Udpport), this);
            } catch (Exception) { }
          } finally {
            System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
            System.ComponentModel.LicenseManager.CurrentContext = savedContext;
          }
        }
      } else {
        // At design time or outside a web request, the returned license is kept in lob.
        lob = System.ComponentModel.LicenseManager.Validate(typeof(Udpport), this);
      }
    }
  }

  /// <summary>
  /// Disposes the license first and nulls lob, so a second call skips it. obj is not nulled, so a
  /// second call disposes the engine again.
  /// </summary>
  private void MyDispose() {
    if(lob!=null){
      lob.Dispose();
      lob=null;
    }
    if (obj != null)
      obj.Dispose();
  }



  [
  Browsable(false),
  Category("UDPPort"),
  DefaultValue(""),
  Description("Runtime license key (derived automatically from the development license).")
  ]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  public string RuntimeLicense {
    // Returns the cached key when it is non-empty. Otherwise it asks LicenseHelper.b for one and
    // caches the result, ignoring any exception. It returns "" rather than null when no key is
    // available.
    get {
      if (rtk != null && rtk.Length > 0) return rtk; else { try { int stateValidationResult = 0; rtk = LicenseHelper.b(13, typeof(Udpport), ref stateValidationResult); } catch (Exception) { } return rtk == null ? "" : rtk; }
    }
    // Null or empty values are ignored. "-" is first stored, because its length is greater than
    // zero, and then cleared to null, which makes the getter look the key up again.
    set {if ((value != null) && (value.Length > 0)) rtk = value; if (value == "-") rtk = null;}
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

  /// <summary>
  /// Writes the info box only when HttpContext.Current is null, as when a designer renders the
  /// control. During a real request nothing is written.
  /// </summary>
  protected override void Render(HtmlTextWriter output) {
    if (HttpContext.Current == null) {
      output.Write(string.Format(aspxRenderTemplate, this, ID, "IP*Works! V9 from /n software - <a href='http://www.nsoftware.com/'>www.nsoftware.com</a>."));
    }
  }

  /// <summary>
  ///   Information about the component. Click to visit the product web page.
  /// </summary>
  [
  Description("Information about the component. Click to visit the product web page."),
  Editor(typeof(AboutUdpportTypeEditor), typeof(UITypeEditor)),
  ParenthesizePropertyName(true),
  DefaultValue("IP*Works! V9 - www.nsoftware.com")
  ]
  public string About { get { return "IP*Works! V9 [Build 6083]"; } set {} }

  /// <summary>
  /// MethodImplOptions.Synchronized on these instance accessors locks on this, so concurrent
  /// subscribe and unsubscribe calls don't lose handlers.
  /// </summary>
  [Description("Fired when data is received.")]
  public event OnDataInHandler OnDataIn { 
    [MethodImpl(MethodImplOptions.Synchronized)]
    add { 
      on_data_in += value;
    }
    [MethodImpl(MethodImplOptions.Synchronized)]
    remove { 
      on_data_in -= value;
    }
  }
  public delegate void OnDataInHandler(object sender, UdpportDataInEventArgs e);

  [Description("Information about errors during data delivery.")]
  public event OnErrorHandler OnError { 
    [MethodImpl(MethodImplOptions.Synchronized)]
    add { 
      on_error += value;
    }
    [MethodImpl(MethodImplOptions.Synchronized)]
    remove { 
      on_error -= value;
    }
  }
  public delegate void OnErrorHandler(object sender, UdpportErrorEventArgs e);

  [Description("Fired when the component is ready to send data.")]
  public event OnReadyToSendHandler OnReadyToSend { 
    [MethodImpl(MethodImplOptions.Synchronized)]
    add { 
      on_ready_to_send += value;
    }
    [MethodImpl(MethodImplOptions.Synchronized)]
    remove { 
      on_ready_to_send -= value;
    }
  }
  public delegate void OnReadyToSendHandler(object sender, UdpportReadyToSendEventArgs e);

  /// <summary>
  /// Reads and writes go straight to the engine. Replacing the lock object affects the engine's
  /// locking from then on.
  /// </summary>
  [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Description("Gets or sets an object that can be used to synchronize access to this component.")]
  public object SyncRoot {
    get {
      return obj.GetSyncRoot();
    }
    set {
      obj.SetSyncRoot(value);
    }
  }

  /// <summary>
  /// With no DataIn subscriber the datagram is not surfaced. The args take the engine's current
  /// charset so any text views decode consistently.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireDataIn(byte[] datagram, string sourceAddress, int sourcePort) {
    if (on_data_in != null) {
      UdpportDataInEventArgs e = new UdpportDataInEventArgs();
      e.Charset = obj.GetCharset();
      // The array is stored without copying, unlike the DataToSendB setter, so the handler sees
      // the caller's buffer.
      e._DatagramB = datagram;
      e._SourceAddress = sourceAddress;
      e._SourcePort = sourcePort;
      try {
        on_data_in(this, e);
      } catch (Exception ex) {
        // A handler exception is wrapped with error code -1 and its message prefixed. The wrapped
        // exception is offered to OnError subscribers and then passed to obj.d.
        EngineException ipwe = new EngineException(ex, -1, "External application error: " + ex.Message);
        if (on_error != null) {
          UdpportErrorEventArgs err = new UdpportErrorEventArgs();
          err._ErrorCode = ipwe.e();
          err._Description = ipwe.f();
          on_error(this, err);
        }
        obj.d(ipwe);
      }
    }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireError(int errorCode, string description) {
    if (on_error != null) {
      UdpportErrorEventArgs e = new UdpportErrorEventArgs();
      e.Charset = obj.GetCharset();
      e._ErrorCode = errorCode;
      e._Description = description;
      try {
        on_error(this, e);
      } catch (Exception ex) {
        EngineException ipwe = new EngineException(ex, -1, "External application error: " + ex.Message);
        obj.d(ipwe);
      }
    }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireReadyToSend() {
    if (on_ready_to_send != null) {
      UdpportReadyToSendEventArgs e = new UdpportReadyToSendEventArgs();
      e.Charset = obj.GetCharset();
      try {
        on_ready_to_send(this, e);
      } catch (Exception ex) {
        EngineException ipwe = new EngineException(ex, -1, "External application error: " + ex.Message);
        if (on_error != null) {
          UdpportErrorEventArgs err = new UdpportErrorEventArgs();
          err._ErrorCode = ipwe.e();
          err._Description = ipwe.f();
          on_error(this, err);
        }
        obj.d(ipwe);
      }
    }
  }




  /// <summary>
  /// Like every property below, both accessors convert an EngineException into an
  /// IPWorksUdpportException built from it, so callers only see the public exception type.
  /// </summary>
  [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Category("UDPPort"), DefaultValue(true), Description("Enables or disables data reception (the DataIn event).")]
  public bool AcceptData {
    get {
      try {
        return obj.GetAcceptData();
      }
      catch(EngineException ipwe) {
        throw new IPWorksUdpportException(ipwe);
      }
    }
    set {
      try {
        obj.SetAcceptData(value );
      }
      catch(EngineException ipwe) {
        throw new IPWorksUdpportException(ipwe);
      }
    }
  }




  [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Category("UDPPort"), DefaultValue(false), Description("Enables or disables sending and receiving of data.")]
  public bool Active {
    get {
      try {
        return obj.b();
      }
      catch(EngineException ipwe) {
        throw new IPWorksUdpportException(ipwe);
      }
    }
    // Only the setter runs the deferred license check. Reading Active never triggers it.
    set {
      if (!rtk_pass) { LicenseHelper.L(13, typeof(Udpport), rtk); rtk_pass = true;}
      try {
        obj.C(value );
      }
      catch(EngineException ipwe) {
        throw new IPWorksUdpportException(ipwe);
      }
    }
  }




  [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Category("UDPPort"), Description("A string of data to be sent to the remote host.  Write-only property.")]
  public byte[] DataToSendB {
    // The property is write-only in effect: the getter always returns a new empty array.
    get {
      return new byte[0];
    }
    set {
      try {
        // The clone keeps later changes to the caller's array from reaching data already handed to
        // the engine. Null is passed through as null.
        obj.SetDataToSend(value != null ? (byte[])value.Clone() : null);
      }
      catch(EngineException ipwe) {
        throw new IPWorksUdpportException(ipwe);
      }
    }
  }




  [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Category("UDPPort"), DefaultValue(""), Description("A string of data to be sent to the remote host.  Write-only property.")]
  public string DataToSend {
    get {
      return "";
    }
    set {
      try {
        // The text is encoded with the engine's current charset, so changing the charset later
        // doesn't re-encode data already set.
        obj.SetDataToSend(TextDecoder.Encode(value, obj.GetCharset()));
      }
      catch(EngineException ipwe) {
        throw new IPWorksUdpportException(ipwe);
      }
    }
  }

  /// <summary>
  /// Lets a caller send part of a larger buffer. The slice is taken by BufferUtil.CopyRange before
  /// it reaches the engine.
  /// </summary>
  public void SetDataToSend(byte[] value, int offset, int length) {
    try {
      obj.SetDataToSend(BufferUtil.CopyRange(value, offset, length));
    }
    catch(EngineException ipwe) {
      throw new IPWorksUdpportException(ipwe);
    }
  }




  [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Category("UDPPort"), DefaultValue(false), Description("If set to True, it forces the socket to send data directly to interface (no routing).")]
  public bool DontRoute {
    get {
      try {
        return obj.GetDontRoute();
      }
      catch(EngineException ipwe) {
        throw new IPWorksUdpportException(ipwe);
      }
    }
    set {
      try {
        obj.SetDontRoute(value );
      }
      catch(EngineException ipwe) {
        throw new IPWorksUdpportException(ipwe);
      }
    }
  }




  [Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Category("UDPPort"), DefaultValue(""), Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
  public string LocalHost {
    get {
      try {
        return obj.GetLocalHost();
      }
      catch(EngineException ipwe) {
        throw new IPWorksUdpportException(ipwe);
      }
    }
    set {
      try {
        obj.SetLocalHost(value );
      }
      catch(EngineException ipwe) {
        throw new IPWorksUdpportException(ipwe);
      }
    }
  }




  [Browsable(true), Category("UDPPort"), DefaultValue(0), Description("The UDP port in the local host where UDPPort binds.")]
  public int LocalPort {
    get {
      try {
        return obj.GetLocalPort();
      }
      catch(EngineException ipwe) {
        throw new IPWorksUdpportException(ipwe);
      }
    }
    set {
      try {
        // The constructor sets 0 here, matching DefaultValue(0).
        obj.SetLocalPort(value );
      }
      catch(EngineException ipwe) {
        throw new IPWorksUdpportException(ipwe);
      }
    }
  }




  [Browsable(true), Category("UDPPort"), DefaultValue(""), Description("The address of the remote host.  Domain names are resolved to IP addresses.")]
  public string RemoteHost {
    get {
      try {
        return obj.eW();
      }
      catch(EngineException ipwe) {
        throw new IPWorksUdpportException(ipwe);
      }
    }
    set {
      try {
        // The constructor passes "" to this same engine member, matching DefaultValue("").
        obj.eb(value );
      }
      catch(EngineException ipwe) {
        throw new IPWorksUdpportException(ipwe);
      }
    }
  }




  [Browsable(true), Category("UDPPort"), DefaultValue(0), Description("The UDP port in the remote host.")]
  public int RemotePort {
    get {
      try {
        return obj.eo();
      }
      catch(EngineException ipwe) {
        throw new IPWorksUdpportException(ipwe);
      }
    }
    set {
      try {
        // The constructor passes 0 to this same engine member, matching DefaultValue(0).
        obj.eC(value );
      }
      catch(EngineException ipwe) {
        throw new IPWorksUdpportException(ipwe);
      }
    }
  }




  [Browsable(true), Category("UDPPort"), DefaultValue(0), Description("The maximum number of subnets that a datagram can traverse.")]
  public int TimeToLive {
    get {
      try {
        return obj.GetTimeToLive();
      }
      catch(EngineException ipwe) {
        throw new IPWorksUdpportException(ipwe);
      }
    }
    set {
      try {
        // The constructor sets 0, matching DefaultValue(0).
        obj.SetTimeToLive(value );
      }
      catch(EngineException ipwe) {
        throw new IPWorksUdpportException(ipwe);
      }
    }
  }

  /// <summary>
  /// The license check runs even for the locally answered key. The match is exact and
  /// case-sensitive, so "NodeID" never reaches the engine, while "nodeid" does.
  /// </summary>
  public string Config(string configurationString) {if (!rtk_pass) { LicenseHelper.L(13, typeof(Udpport), rtk); rtk_pass = true;}
    if (configurationString == "NodeID") { return NodeIdProvider.GetNodeId(); }
    try {
      return obj.Config(configurationString);
    }
    catch(EngineException ipwe) {
      throw new IPWorksUdpportException(ipwe);
    }
  }

  /// <summary>
  /// Runs the deferred license check, then hands control to the engine.
  /// </summary>
  public void DoEvents() {
    if (!rtk_pass) { LicenseHelper.L(13, typeof(Udpport), rtk); rtk_pass = true;}
    try {
      obj.DoEvents();
    }
    catch(EngineException ipwe) {
      throw new IPWorksUdpportException(ipwe);
    }
  }

  /// <summary>
  /// Unlike the DataToSendB setter, the array is passed without cloning.
  /// </summary>
  public void Send(byte[] text) {
    if (!rtk_pass) { LicenseHelper.L(13, typeof(Udpport), rtk); rtk_pass = true;}
    try {
      obj.O(text);
    }
    catch(EngineException ipwe) {
      throw new IPWorksUdpportException(ipwe);
    }
  }

}
/// <summary>
/// License provider for Udpport. At runtime it uses a key saved in the context. Otherwise it asks
/// LicenseHelper.b for a key and saves it into the context.
/// </summary>
internal sealed class UdpportExtraValues : LicenseProvider {
  public override System.ComponentModel.License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {

    int stateValidationResult = 0;
    ComponentLicense license_object = null;
    string licenseKey;

    // A null context returns a null license instead of throwing.
    if (null == context) { return null; }
    if (context.UsageMode == LicenseUsageMode.Runtime) {
      licenseKey = null;
      try {
        // SecurityException and UriFormatException while reading the saved key are ignored,
        // leaving licenseKey null.
        licenseKey = context.GetSavedLicenseKey(type, null);
      } catch (System.Security.SecurityException) {
      } catch (UriFormatException) {
      }
      if (licenseKey != null) {
        // The key is converted with Encoding.Default and given a trailing NUL. The cast assumes
        // instance is a Udpport, which holds when LicenseManager.Validate is called from that
        // class.
        license_object = new ComponentLicense(System.Text.Encoding.Default.GetBytes(licenseKey + "\0"));
        Udpport comp = (Udpport)instance;
        comp.RuntimeLicense = licenseKey;
      }
      if (license_object != null) { return license_object; }
    } 

    if (license_object == null) {
      licenseKey = null;
      try {
        licenseKey = LicenseHelper.b(13, type, ref stateValidationResult);
      } catch (Exception) {
      }
      if (licenseKey != null) {
        // Stores the looked-up key in the current context.
        context.SetSavedLicenseKey(type, licenseKey);
      }
    }
    // Reached when no saved runtime key exists. It returns a license object holding null, so
    // LicenseManager.Validate does not throw from this provider.
    return new ComponentLicense(null);
  }
}

/// <summary>
/// Property editor for About. The work is delegated to the inherited p member. ComVisible(false)
/// keeps it out of COM registration.
/// </summary>
[System.Runtime.InteropServices.ComVisible(false)]
public class AboutUdpportTypeEditor : TypeEditorBase {
  public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
    return p(13, context, provider, value);
  }
}

}
