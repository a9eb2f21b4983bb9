/*
 * ASP.NET control that wraps a RawPacketReceiver. It forwards property access and method calls to
 * the receiver and rethrows any EngineException from it as an IPWorksIpmonitorException. The
 * receiver is created with this component, which implements IIPPacketEvents. The Fire methods
 * build event-argument objects, raise OnError, OnIPAddress or OnIPPacket, and send any handler
 * exception to the receiver's d. The constructor tries to settle licensing and records success in
 * rtk_pass. Active's setter, Config, DoEvents and ListIPAddresses repeat the LicenseHelper.L check
 * with code 60 on first use if rtk_pass is still false.
 */
namespace nsoftware.IPWorks {
using global::Xmpp;
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

[LicenseProvider(typeof(IpmonitorExtraValues))]
[DefaultEvent("OnIPPacket")]
public class Ipmonitor : Control, IIPPacketEvents {
#region Service stuff
/// <summary>
/// Token passed to LicenseManager.LockContext and UnlockContext, so only this class can unlock the
/// context it swaps in during construction.
/// </summary>
private static readonly object licenseManagerLock = new object();
private static object httpCtx = null;
private static object GetHttpContextBase() { return HttpContext.Current; }
private static object GetHttpContext() {
  // Falls back to HttpContext.Current when httpCtx is null, and turns any exception into null, so
  // the constructor can test for a web request without its own try block.
  try { return httpCtx ?? GetHttpContextBase(); } catch { return null; }
}
#endregion
  private RawPacketReceiver obj; // the base
  /// <summary>
  /// Handed to the receiver at construction; SyncRoot later reads or replaces the lock object
  /// through the receiver.
  /// </summary>
  private object syncObj; // synchronization object

  // Runtime license key
  private string rtk;

  // Licensing stuff
  private System.ComponentModel.License lob;
  
  // Rendering 
  private static string aspxRenderTemplate = "<div style='display:inline-block;padding:4px;font:messagebox;color:buttontext;background-color:buttonface;border:solid 1px;border-color:buttonhighlight buttonshadow buttonshadow buttonhighlight;white-space:nowrap;'><b>{0}</b> - {1}<br/>{2}</div>";

#region Constructors
  public Ipmonitor() : this(null, null) { }
  public Ipmonitor(string rtk) : this(null, rtk) { }
  
  public Ipmonitor(IContainer container) : this(container, null) {}
  private bool rtk_pass = false;
  public Ipmonitor(IContainer container, string rtk) {
      System.ComponentModel.LicenseContext savedContext;
      // A container that holds this component can dispose it together with its other members.
      if(null != container)
        container.Add(this);

      // An EngineException while creating the receiver is swallowed and leaves obj null; MyDispose
      // checks for that.
      try {
        syncObj = new object();
        obj = new RawPacketReceiver(this, syncObj);
      } catch (EngineException) {
      }

      // The first branch that applies settles licensing: IEngineAccess.R, an explicit runtime key,
      // a runtime web request, or otherwise a plain LicenseManager.Validate.
      if (IEngineAccess.R()) {
        rtk_pass = true;
      }
      else if (rtk != null) {
        // The explicit key is kept so RuntimeLicense returns it, and is checked with
        // LicenseHelper.L under code 60.
        this.rtk = rtk;
        LicenseHelper.L(60, typeof(Ipmonitor), rtk);
        rtk_pass = true;
      }
      else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
        // CurrentContext is process-wide, so locking on the LicenseManager type keeps other
        // instances from swapping it at the same time.
        lock(typeof(LicenseManager)) {
          savedContext = LicenseManager.CurrentContext;
          try {
            try {
              // Validate goes through the attribute's provider, IpmonitorExtraValues, with a fresh
              // RuntimeLicenseContext. The result and any failure are discarded, so rtk_pass stays
              // false and the first licensed call checks again.
              LicenseManager.CurrentContext = new RuntimeLicenseContext();
              LicenseManager.LockContext(licenseManagerLock);
              LicenseManager.Validate(typeof(Ipmonitor), this);
            }
            catch (Exception) {
            }
          }
          finally {
            // Unlocking comes before the restore because CurrentContext cannot be set while
            // locked. The finally block runs even when validation throws.
            LicenseManager.UnlockContext(licenseManagerLock);
            LicenseManager.CurrentContext = savedContext;
          }
        }
      } else {
        // Validate throws LicenseException when no valid license is granted. A granted license is
        // kept in lob until MyDispose, and rtk_pass stays false here.
        lob = LicenseManager.Validate(typeof(Ipmonitor), this);
      }
  }

  /// <summary>
  /// Releases the license first, then the receiver, which may be null if its creation failed.
  /// </summary>
  private void MyDispose() {
    if (lob != null) {
      lob.Dispose();
      lob = null;
    }
    if(obj != null)
      obj.Dispose();
  }
#endregion
#region "IpmonitorExtraValues"

  // RuntimeLicense ("" default designtime licensing)
  [System.ComponentModel.Description("Runtime license key (derived automatically from the development license).")] 
  [System.ComponentModel.Category("IPMonitor")]
  [System.ComponentModel.Browsable(false)]
  [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
  
  [System.ComponentModel.DefaultValue("")]
  public string RuntimeLicense {
    get {
     // A non-empty stored key is returned as is. Otherwise LicenseHelper.b is asked under code 60,
     // its result is cached in rtk, and "" is returned when it gives null or throws.
     if(rtk != null && rtk.Length > 0)
       return rtk;
     
     try {
        int ret=0;
       rtk = LicenseHelper.b(60, typeof(Ipmonitor), ref ret);
       } catch (Exception) {
       }

       return rtk == null ? "" : rtk;
    }
    set {
       // Null or empty values leave rtk unchanged. "-" is first stored and then cleared to null,
       // so the next get asks LicenseHelper.b again.
       if (value != null && value.Length > 0)
         rtk = value;
       if(value == "-")
         rtk = null;
    }
  }
#endregion // IpmonitorExtraValues

#region Runtime Overrides
  public override void Dispose() {
    // The finally block makes base.Dispose run even if releasing the license or the receiver
    // throws.
    try {
      MyDispose();
    } finally {
      base.Dispose();
    }
  }

  protected override void Render(HtmlTextWriter output) {
    // Output is written only when there is no current HttpContext; during a request the control
    // renders nothing. The template's three slots take this control's ToString, its ID and a fixed
    // text line.
    if (HttpContext.Current == null) {
      output.Write(
        String.Format(aspxRenderTemplate, this, ID, "IP*Works! V9 from Component Vendor - <a href='http://www.componentvendor.example/'>www.componentvendor.example</a>.")
      );
    }
  }
#endregion

  // Component properties.
  [ParenthesizePropertyName(true), Editor(typeof(AboutIpmonitorTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
  [DefaultValue("IP*Works! V9 - www.componentvendor.example"), Description("Information about the component. Click to visit the product web page.")]
  public string About { get { return "IP*Works! V9 \x005B" + "Build " + ("6083") + "\x005D"; } set {} }


#region Exposed Events
  /// <summary>
  /// Handler signatures for the three events; the matching Fire method builds each argument object.
  /// </summary>
  public delegate void OnErrorHandler(object sender, IpmonitorErrorEventArgs e);
  public delegate void OnIPAddressHandler(object sender, IpmonitorIPAddressEventArgs e);
  public delegate void OnIPPacketHandler(object sender, IpmonitorIPPacketEventArgs e);




    // Component events.
    [Description("Information about errors during data delivery.")] 
   public event OnErrorHandler OnError;

    [Description("Fired for each valid IP address on this host.")] 
   public event OnIPAddressHandler OnIPAddress;

    [Description("Fired whenever a packet is received.")] 
   public event OnIPPacketHandler OnIPPacket;

  // Define an object with which to lock (synchronize on) this component.
  [Browsable(false), Description("Gets or sets an object that can be used to synchronize access to this component.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public object SyncRoot { get { return obj.GetSyncRoot(); } set { obj.SetSyncRoot(value); } }


  // Methods for raising events.
   [EditorBrowsable(EditorBrowsableState.Never)]
   public void FireError(int errorCode, string description) {
     // Does nothing without a handler. A handler's exception is wrapped with code -1 and sent to
     // the receiver's d. Unlike the other Fire methods, it does not raise OnError again for a
     // failing OnError handler.
     if(OnError != null) {
      IpmonitorErrorEventArgs ev = new IpmonitorErrorEventArgs();
      ev.Charset = obj.GetCharset();
      ev._ErrorCode = errorCode;
      ev._Description = description;
      try {
        OnError(this, ev);
      } catch (Exception ex) {
        EngineException xwex = new EngineException(ex, -1, "External application error: " + ex.Message);
        obj.d(xwex);
      }
    }
  }

   [EditorBrowsable(EditorBrowsableState.Never)]
   public void FireIPAddress(string ipAddress) {
     if(OnIPAddress != null) {
      IpmonitorIPAddressEventArgs ev = new IpmonitorIPAddressEventArgs();
      // The receiver's charset is copied into the args like the other fields, though this args
      // type only exposes the address string.
      ev.Charset = obj.GetCharset();
      ev._IpAddress = ipAddress;
      try {
        OnIPAddress(this, ev);
      } catch (Exception ex) {
        // The handler's exception is first reported through OnError, with the wrapped exception's
        // e and f as code and text, then sent to d. If that OnError handler throws, its exception
        // escapes before d runs.
        EngineException xwex = new EngineException(ex, -1, "External application error: " + ex.Message);
        if (OnError != null) {
          IpmonitorErrorEventArgs errev = new IpmonitorErrorEventArgs();
          errev._ErrorCode = xwex.e();
          errev._Description = xwex.f();
          OnError(this, errev);
        }
        obj.d(xwex);
      }
    }
  }

   [EditorBrowsable(EditorBrowsableState.Never)]
   public void FireIPPacket(string sourceAddress, int sourcePort, string destinationAddress, int destinationPort, int IPVersion, int TOS, int id, int flags, int offset, int TTL, int checksum, int IPProtocol, byte[] payload) {
     if(OnIPPacket != null) {
      IpmonitorIPPacketEventArgs ev = new IpmonitorIPPacketEventArgs();
      // Copying the receiver's charset lets the Payload property decode PayloadB after the event
      // returns.
      ev.Charset = obj.GetCharset();
      ev._SourceAddress = sourceAddress;
      ev._SourcePort = sourcePort;
      ev._DestinationAddress = destinationAddress;
      ev._DestinationPort = destinationPort;
      ev._IPVersion = IPVersion;
      ev._TOS = TOS;
      ev._Id = id;
      ev._Flags = flags;
      ev._Offset = offset;
      ev._TTL = TTL;
      ev._Checksum = checksum;
      ev._IPProtocol = IPProtocol;
      // The payload array is stored as given, not copied here, so every handler of this event
      // shares it.
      ev._PayloadB = payload;
      try {
        OnIPPacket(this, ev);
      } catch (Exception ex) {
        EngineException xwex = new EngineException(ex, -1, "External application error: " + ex.Message);
        if (OnError != null) {
          IpmonitorErrorEventArgs errev = new IpmonitorErrorEventArgs();
          errev._ErrorCode = xwex.e();
          errev._Description = xwex.f();
          OnError(this, errev);
        }
        obj.d(xwex);
      }
    }
  }




#endregion

#region PublicProperties
  // Component properties.
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Description("Enables or disables data reception (the IPPacket event).")]
  [Browsable(false), Category("IPMonitor"), DefaultValue(true)]
  public bool AcceptData {
    get {
      try {
       // Each accessor forwards to the receiver and rethrows an EngineException as an
       // IPWorksIpmonitorException built from it.
       return obj.GetAcceptData();
      } catch (EngineException e) {
        throw new IPWorksIpmonitorException(e);
      }
    }
    set {
      try {
       obj.SetAcceptData(value);
      } catch (EngineException e) {
        throw new IPWorksIpmonitorException(e);
      }
    }
  }

  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Description("Enables or disables network monitoring.")]
  [Browsable(false), Category("IPMonitor"), DefaultValue(false)]
  public bool Active {
    get {
      try {
       return obj.b();
      } catch (EngineException e) {
        throw new IPWorksIpmonitorException(e);
      }
    }
    // This setter is the only property accessor that repeats the license check. If construction
    // left rtk_pass false, LicenseHelper.L runs with the current rtk, possibly null, before C
    // switches monitoring.
    set {
    if(!rtk_pass)
      {
        LicenseHelper.L(60, typeof(Ipmonitor), rtk);
        rtk_pass = true;
      }
      try {
       obj.C(value);
      } catch (EngineException e) {
        throw new IPWorksIpmonitorException(e);
      }
    }
  }

  [ReadOnly(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Description("The contents of the current packet.")]
  [Browsable(false), Category("IPMonitor")]
  public byte[] IPPacketB {
    get {
      try {
       // Returns the receiver's buffer for the current packet; IPPacket decodes the same bytes
       // with the receiver's charset.
       return obj.GetReceiveBuffer();
      } catch (EngineException e) {
        throw new IPWorksIpmonitorException(e);
      }
    }
  }

  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Description("The contents of the current packet.")]
  [Browsable(false), Category("IPMonitor"), DefaultValue("")]
 public string IPPacket {
    get {
      try {
       // A new string is decoded on each read.
       return TextDecoder.Decode(obj.GetReceiveBuffer(), obj.GetCharset());
      } catch (EngineException e) {
        throw new IPWorksIpmonitorException(e);
      }
    }
  }

  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
  [Category("IPMonitor"), DefaultValue("")]
  public string LocalHost {
    get {
      try {
       // Gets and sets pass straight to the receiver, with the same exception wrapping as the
       // other properties.
       return obj.GetLocalHost();
      } catch (EngineException e) {
        throw new IPWorksIpmonitorException(e);
      }
    }
    set {
      try {
       obj.SetLocalHost(value);
      } catch (EngineException e) {
        throw new IPWorksIpmonitorException(e);
      }
    }
  }


#endregion

#region PublicMethods
  // Methods.
  public string Config(string configurationString) {
    // The first-use license check runs before any configuration, even for the locally answered
    // query.
    if(!rtk_pass)
      {
        LicenseHelper.L(60, typeof(Ipmonitor), rtk);
        rtk_pass = true;
      }

    // "NodeID" is answered by NodeIdProvider without reaching the receiver, so its errors are not
    // wrapped in IPWorksIpmonitorException.
    if(configurationString == "NodeID")
      return NodeIdProvider.GetNodeId();

    try {
     return obj.Config(configurationString); 
    } catch (EngineException e) {
      throw new IPWorksIpmonitorException(e);
    }
  }

  public void DoEvents() {
    // Runs the first-use license check, then forwards to the receiver's DoEvents.
    if(!rtk_pass)
      {
        LicenseHelper.L(60, typeof(Ipmonitor), rtk);
        rtk_pass = true;
      }
    try {
     obj.DoEvents(); 
    } catch (EngineException e) {
      throw new IPWorksIpmonitorException(e);
    }
  }

  public void ListIPAddresses() {
    // Runs the first-use license check, then calls the receiver's NotifyLocalAddresses.
    if(!rtk_pass)
      {
        LicenseHelper.L(60, typeof(Ipmonitor), rtk);
        rtk_pass = true;
      }
    try {
     obj.NotifyLocalAddresses(); 
    } catch (EngineException e) {
      throw new IPWorksIpmonitorException(e);
    }
  }

#endregion
}

}
