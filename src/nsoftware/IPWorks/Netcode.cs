/*
 * Netcode exposes an internal Base64Encoder engine, held in obj, as a web control component: each
 * property and method forwards to a one- or two-letter engine member and rethrows any
 * EngineException as IPWorksNetcodeException. The constructor builds the engine with default
 * settings and then settles licensing by one of four routes. When none of them sets rtk_pass,
 * Config, Decode, Encode, ResetData and the stream setters run the license check on first use.
 * FireError and FireProgress raise the public events and pass handler exceptions back to the
 * engine. NetcodeExtraValues is the LicenseProvider named on the class, and AboutNetcodeTypeEditor
 * is the designer editor for About.
 */
using System;
using System.Runtime.CompilerServices;
using Xmpp;

namespace nsoftware.IPWorks {

/// <summary>
/// Exception raised by the Netcode component.
/// </summary>
[Serializable]
public class IPWorksNetcodeException : IPWorksException {
  public IPWorksNetcodeException() { }
  public IPWorksNetcodeException(String msg) : base(msg) { }
  public IPWorksNetcodeException(String msg, Exception e) : base(msg, e) { }
  /// <summary>
  /// Used when a serialized instance is rebuilt; it hands the stored state to the base class.
  /// </summary>
  protected IPWorksNetcodeException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
  [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter=true)]
  public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
   base.GetObjectData(info, context);
  }
  /// <summary>
  /// Lets the public wrappers below turn any EngineException into this type, so the engine's
  /// exception type never reaches callers.
  /// </summary>
  internal IPWorksNetcodeException(global::Xmpp.EngineException e) : base(e) {}
}

/// <summary>
/// Netcode is a component that can be used to encode/decode data in formats such as UUEncode.
/// </summary>
[System.ComponentModel.LicenseProvider(typeof(NetcodeExtraValues))]
[System.ComponentModel.DefaultEvent("OnProgress")]
public class Netcode : System.Web.UI.Control, IProgressErrorEvents{
  /// <summary>
  /// Holds all of the component's data and settings; created once in the constructor, disposed in
  /// MyDispose and never replaced.
  /// </summary>
  private Base64Encoder obj;
  /// <summary>
  /// Lock object given to the engine at construction; SyncRoot then reads and replaces the engine's
  /// copy, not this field.
  /// </summary>
  private Object syncObj;
  /// <summary>
  /// Runtime license key; set by the constructor or the RuntimeLicense setter, or fetched and
  /// cached by the RuntimeLicense getter, and passed to LicenseHelper.L on deferred checks.
  /// </summary>
  private String rtk;
  /// <summary>
  /// License returned by LicenseManager.Validate on the default constructor route; only MyDispose
  /// releases it.
  /// </summary>
  private System.ComponentModel.License lob;

  /// <summary>
  /// The same object must be passed to LockContext and to UnlockContext, because LicenseManager
  /// only unlocks for the object that locked it; that is why it is static.
  /// </summary>
  private static readonly Object licenseManagerLock = new Object();

  /// <summary>
  /// Both handler fields are multicast delegates built up by the event accessors; null means no
  /// subscriber, and the Fire methods then do nothing.
  /// </summary>
  private OnErrorHandler errorHandler;
  private OnProgressHandler progressHandler;

  /// <summary>
  /// GetHttpContext uses this in place of HttpContext.Current when it is non-null.
  /// </summary>
  private static Object httpCtx = null;
  /// <summary>
  /// Filled by Render: {0} becomes the component's ToString text, {1} its ID and {2} the product
  /// line.
  /// </summary>
  private static String aspxRenderTemplate = "<div style='display:inline-block;padding:4px;font:messagebox;color:buttontext;background-color:buttonface;border:solid 1px;border-color:buttonhighlight buttonshadow buttonshadow buttonhighlight;white-space:nowrap;'><b>{0}</b> - {1}<br/>{2}</div>";

  /// <summary>
  /// Returns the HttpContext of the current request, or null outside a request.
  /// </summary>
  private static Object GetHttpContextBase() {
   return System.Web.HttpContext.Current;
  }

  /// <summary>
  /// Any exception while looking up the context is swallowed and becomes null, which the
  /// constructor treats as not running in a web request.
  /// </summary>
  private static Object GetHttpContext() {
   try {
    return httpCtx ?? GetHttpContextBase();
   } catch {
    return null;
   }
  }


  /// <summary>The Netcode delegate.</summary>
  public delegate void OnErrorHandler(Object sender, NetcodeErrorEventArgs e);
  /// <summary>The Netcode delegate.</summary>
  public delegate void OnProgressHandler(Object sender, NetcodeProgressEventArgs e);

  /// <summary>
  /// The convenience constructors all chain to the two-argument one, so licensing and engine setup
  /// happen in one place.
  /// </summary>
  public Netcode() : this((System.ComponentModel.IContainer) null, (String) null) {}
  public Netcode(String rtk) : this((System.ComponentModel.IContainer) null, rtk) {}
  /// <summary>The Netcode component constructor.</summary>
  public Netcode(System.ComponentModel.IContainer container) : this(container, null) {}
  
  /// <summary>
  /// True once licensing has been settled for this instance; each guarded method calls
  /// LicenseHelper.L and then sets this flag if it is still false.
  /// </summary>
  bool rtk_pass = false;
    
/// <summary>
///Netcode component constructor. 
///</summary>
public Netcode(System.ComponentModel.IContainer container, String rtk) {
   // Saved so the process-wide license context can be put back after the temporary swap below.
   System.ComponentModel.LicenseContext previousContext;

  // The component is added to the container first, so the container can dispose it along with its
  // other components.
  if (container!=null) container.Add(this);
  // Gives the engine its starting values: empty file names, format 0, mode "0755", no overwrite
  // and a progress step of 1. An EngineException from any of these calls is swallowed, so
  // construction goes on to licensing either way.
  try {
      syncObj = new Object();
      obj = new Base64Encoder(this, syncObj);
      obj.C(""); // DecodedFile
      obj.h(""); // EncodedFile
      obj.V(""); // FileName
      obj.g(0); // Format
      obj.uV("0755"); // Mode
      obj.T(false); // Overwrite
      obj.A(1); // ProgressStep
  } catch (EngineException) {}

  // Licensing is checked in order: IEngineAccess.R() true; then an explicit key checked by
  // LicenseHelper.L; then a web request at run time; and otherwise standard validation. Only the
  // first two routes set rtk_pass here.
  if (IEngineAccess.R()) {
    rtk_pass = true;
  } else if (rtk != null) {
   this.rtk = rtk;
   LicenseHelper.L(14, typeof(Netcode), rtk);
   rtk_pass = true;
  } else if ((GetHttpContext() != null) && (System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime)) {
      // LicenseManager.CurrentContext is shared by the whole process, so the lock keeps
      // constructors running at the same time from swapping it over each other.
      lock (typeof(System.ComponentModel.LicenseManager)) {
        previousContext = System.ComponentModel.LicenseManager.CurrentContext;

        try {
            // Validate calls NetcodeExtraValues.GetLicense with this runtime-mode context, which
            // reads any saved key and copies it into RuntimeLicense. Any failure is swallowed,
            // rtk_pass stays false, and the check then runs at the first guarded call.
            System.ComponentModel.LicenseManager.CurrentContext = new RuntimeLicenseContext();
            // Locking stops other code from changing CurrentContext while Validate runs.
            System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
            System.ComponentModel.LicenseManager.Validate(typeof(Netcode), (Object) this);
        } catch (Exception) {
        } finally {
            // Unlock must come before restoring the context, because LicenseManager refuses to set
            // CurrentContext while it is locked.
            System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
            System.ComponentModel.LicenseManager.CurrentContext = previousContext;

        }
      }
  } else {
   // LicenseManager.Validate throws LicenseException when the provider gives no valid license, so
   // construction can fail here; rtk_pass stays false on this route too.
   lob  = System.ComponentModel.LicenseManager.Validate(typeof(Netcode), (Object)this);
  }
}  // end 'Netcode'

  /// <summary>
  /// lob is set to null after disposal so a second call skips it; obj is disposed but kept, so it
  /// is disposed again on a repeated call.
  /// </summary>
  private void MyDispose() {
   if (lob!=null) {lob.Dispose();lob=null;}
   if (obj!=null) obj.Dispose();
  }

  /// <summary>Runtime license key (derived automatically from the development license).</summary>
  [System.ComponentModel.DefaultValue("")]
  [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Content)]
  [System.ComponentModel.Description("Runtime license key (derived automatically from the development license).")]
  [System.ComponentModel.Browsable(false)]
  [System.ComponentModel.Category("NetCode")]
  public String RuntimeLicense {
   // Returns the cached key if it is non-empty; otherwise it asks LicenseHelper.b for product 14,
   // caches the result and maps null to "". Exceptions from the lookup are ignored.
   get {
    if ((rtk != null) && (rtk.Length > 0)) return rtk; else {
     try {
      int retcode = 0;
      rtk = LicenseHelper.b(14, typeof(Netcode), ref retcode);
     } catch (Exception) {
     }
     return ((rtk == null) ? "" : rtk);
    }
   }
   // Null or "" leaves the stored key unchanged, and "-" clears it. Example: setting "-" first
   // stores "-", and the next line then sets rtk to null.
   set {
    if ((value != null) && (value.Length > 0)) rtk = value;
    
    if (value == "-") rtk = null;
   }
  }


  /// <summary>
  /// The finally block makes base.Dispose run even when releasing the license or the engine throws.
  /// </summary>
  public override void Dispose() {
   try {
    MyDispose();
   } finally {
    base.Dispose();
   }
  }

  /// <summary>
  /// Writes the grey info box only when there is no current HttpContext, as in a designer; during a
  /// live request nothing is written.
  /// </summary>
  protected override void Render(System.Web.UI.HtmlTextWriter output) {
    if (System.Web.HttpContext.Current == null) {
        output.Write(String.Format(aspxRenderTemplate, this, ID, "IP*Works! V9 from /n software - <a href='http://www.nsoftware.com/'>www.nsoftware.com</a>."));
    }
}
///<summary>Information about the component. Click to visit the product web page.</summary>
[System.ComponentModel.ParenthesizePropertyName(true)]
[System.ComponentModel.Description("Information about the component. Click to visit the product web page.")]
[System.ComponentModel.Editor(typeof(AboutNetcodeTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
[System.ComponentModel.DefaultValue("IP*Works! V9 - www.nsoftware.com")]
public String About {
 // Always returns the fixed product text; the setter discards any value.
 get {return "IP*Works! V9 [Build 6083]";}
 set {}
}


  /// <summary>Information about errors during data delivery.</summary>
  [System.ComponentModel.Description("Information about errors during data delivery.")]
  public event OnErrorHandler OnError {
   // Synchronized accessors lock on the instance, so adding and removing handlers cannot lose
   // updates; FireError and FireProgress read the fields without that lock.
   [MethodImplAttribute(MethodImplOptions.Synchronized)]
   add {errorHandler = (OnErrorHandler) Delegate.Combine(errorHandler, value);}
   [MethodImplAttribute(MethodImplOptions.Synchronized)]
   remove {errorHandler = (OnErrorHandler) Delegate.Remove(errorHandler, value);}}

 /// <summary>Occurs when PercentDone of the input is read.</summary>
 [System.ComponentModel.Description("Occurs when PercentDone of the input is read.")]
 public event OnProgressHandler OnProgress {
  [MethodImplAttribute(MethodImplOptions.Synchronized)]
  add {progressHandler = (OnProgressHandler) Delegate.Combine(progressHandler, value);}
  [MethodImplAttribute(MethodImplOptions.Synchronized)]
  remove {progressHandler = (OnProgressHandler) Delegate.Remove(progressHandler, value);}}

  ///<summary>Gets or sets an object that can be used to synchronize access to this component.</summary>
  [System.ComponentModel.Description("Gets or sets an object that can be used to synchronize access to this component.")]
  [System.ComponentModel.Browsable(false)]
  [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
  public Object SyncRoot {
    // Both accessors go straight to the engine, so a value assigned here is what the engine uses,
    // not syncObj.
    get { return obj.k(); }
    set { obj.SetSyncRoot(value); }
  }

  [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
  public void FireError(int errorCode, String description) {
   // With no subscriber nothing happens. Otherwise the arguments carry the engine's charset. An
   // exception from a handler is wrapped with code -1 and the text "External application error: "
   // plus its message, then handed to the engine's d method instead of being thrown from here.
   if (errorHandler != null) {
    NetcodeErrorEventArgs e = new NetcodeErrorEventArgs();
    e.Charset = obj.GetCharset();
    e._ErrorCode = errorCode;    e._Description = description;    try{ errorHandler(this, e); }
    catch (Exception ex) {
          EngineException xwex = new EngineException(ex, -1, "External application error: " + ex.Message);  obj.d(xwex);
    }
   }
  }

  [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
  public void FireProgress(int percentDone) {
   // Same pattern as FireError, but a handler exception first raises OnError, if anyone
   // subscribes, with the code and description read from the wrapped exception, and only then goes
   // to the engine's d method.
   if (progressHandler != null) {
    NetcodeProgressEventArgs e = new NetcodeProgressEventArgs();
    e.Charset = obj.GetCharset();
    e._PercentDone = percentDone;    try{ progressHandler(this, e); }
    catch (Exception ex) {
          EngineException xwex = new EngineException(ex, -1, "External application error: " + ex.Message);
          if (errorHandler != null) {
   NetcodeErrorEventArgs e1 = new NetcodeErrorEventArgs();
           e1._ErrorCode = xwex.e();
           e1._Description = xwex.f();
           errorHandler(this, e1);
          }
          obj.d(xwex);
    }
   }
  }




///<summary>The decoded data.</summary>
[System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
[System.ComponentModel.Browsable(false)]
[System.ComponentModel.Description("The decoded data.")]
[System.ComponentModel.Category("NetCode")]
public byte[] DecodedDataB {
 // Returns the engine's decoded buffer, with engine failures rethrown as IPWorksNetcodeException.
 get {
  try {
   return obj.l();
  } catch (EngineException e) {
   throw new IPWorksNetcodeException(e);
 }
}
 // The setter clones the caller's array, so later changes to it do not reach the engine; null is
 // passed on as null.
 set {
  try {
   obj.y(value != null ? (byte[]) value.Clone() : null);
  } catch (EngineException e) {
   throw new IPWorksNetcodeException(e);
 }
}
}

[System.ComponentModel.Browsable(false)]
[System.ComponentModel.DefaultValue("")]
[System.ComponentModel.Description("The decoded data.")]
[System.ComponentModel.Category("NetCode")]
[System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
public String DecodedData {
 // A text view of the same buffer as DecodedDataB, converted with the engine's current charset in
 // both directions, so changing the charset changes how the same bytes read.
 get {
  try {
   return TextDecoder.Decode(obj.l(), obj.GetCharset());
  } catch (EngineException e) {
   throw new IPWorksNetcodeException(e);
 }
}
 set {
  try {
   obj.y(TextDecoder.Encode(value, obj.GetCharset()));
  } catch (EngineException e) {
   throw new IPWorksNetcodeException(e);
 }
}
}


///<summary>
///Sets the decoded data from a part of a buffer.
///</summary>
public void SetDecodedData(byte[] value, int offset, int length) {
 // Passes only the value[offset .. offset+length) slice from BufferUtil.CopyRange to the engine;
 // checking the range is left to CopyRange.
 try {
  obj.y(BufferUtil.CopyRange(value, offset, length));
 } catch (EngineException e) {
  throw new IPWorksNetcodeException(e);
 }
}


/// <summary>The filename of the decoded data.</summary>
[System.ComponentModel.Category("NetCode")]
[System.ComponentModel.Description("The filename of the decoded data.")]
[System.ComponentModel.DefaultValue("")]
[System.ComponentModel.Browsable(true)]
public String DecodedFile {
 // Same engine setting the constructor cleared to "".
 get {
  try {
   return obj.e();
  } catch (EngineException e) {
   throw new IPWorksNetcodeException(e);
 }
}
 set {
  try {
   obj.C(value);
  } catch (EngineException e) {
   throw new IPWorksNetcodeException(e);
 }
}
}

///<summary>The encoded data.</summary>
[System.ComponentModel.Category("NetCode")]
[System.ComponentModel.Description("The encoded data.")]
[System.ComponentModel.Browsable(false)]
[System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
public byte[] EncodedDataB {
 // Encoded-side counterpart of DecodedDataB, using the engine's S and k instead of l and y.
 get {
  try {
   return obj.S();
  } catch (EngineException e) {
   throw new IPWorksNetcodeException(e);
 }
}
 // Cloned for the same reason as DecodedDataB: the caller's array stays separate from the
 // engine's.
 set {
  try {
   obj.k(value != null ? (byte[]) value.Clone() : null);
  } catch (EngineException e) {
   throw new IPWorksNetcodeException(e);
 }
}
}

[System.ComponentModel.Category("NetCode")]
[System.ComponentModel.Description("The encoded data.")]
[System.ComponentModel.Browsable(false)]
[System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
[System.ComponentModel.DefaultValue("")]
public String EncodedData {
 // Text view of the encoded buffer, using the same charset rule as DecodedData.
 get {
  try {
   return TextDecoder.Decode(obj.S(), obj.GetCharset());
  } catch (EngineException e) {
   throw new IPWorksNetcodeException(e);
 }
}
 set {
  try {
   obj.k(TextDecoder.Encode(value, obj.GetCharset()));
  } catch (EngineException e) {
   throw new IPWorksNetcodeException(e);
 }
}
}


///<summary>
///Sets the encoded data from a part of a buffer.
///</summary>
public void SetEncodedData(byte[] value, int offset, int length) {
 // Same as SetDecodedData but fills the encoded buffer.
 try {
  obj.k(BufferUtil.CopyRange(value, offset, length));
 } catch (EngineException e) {
  throw new IPWorksNetcodeException(e);
 }
}


/// <summary>Filename of the encoded data.</summary>
[System.ComponentModel.Browsable(true)]
[System.ComponentModel.Category("NetCode")]
[System.ComponentModel.Description("Filename of the encoded data.")]
[System.ComponentModel.DefaultValue("")]
public String EncodedFile {
 // Same engine setting the constructor cleared to "".
 get {
  try {
   return obj.M();
  } catch (EngineException e) {
   throw new IPWorksNetcodeException(e);
 }
}
 set {
  try {
   obj.h(value);
  } catch (EngineException e) {
   throw new IPWorksNetcodeException(e);
 }
}
}

/// <summary>Shows the number of encoded files the component has read from or written into.</summary>
[System.ComponentModel.Category("NetCode")]
[System.ComponentModel.ReadOnly(true)]
[System.ComponentModel.DefaultValue(0)]
[System.ComponentModel.Browsable(true)]
[System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
[System.ComponentModel.Description("Shows the number of encoded files the component has read from or written into.")]
public int FileCnt {
 // Read-only count taken from the engine; the component keeps no count of its own.
 get {
  try {
   return obj.Tu();
  } catch (EngineException e) {
   throw new IPWorksNetcodeException(e);
 }
}
}

///<summary>The destination filename for the encoded data.</summary>
[System.ComponentModel.DefaultValue("")]
[System.ComponentModel.Description("The destination filename for the encoded data.")]
[System.ComponentModel.Browsable(true)]
[System.ComponentModel.Category("NetCode")]
public String FileName {
 // Same engine setting the constructor cleared to "".
 get {
  try {
   return obj.g();
  } catch (EngineException e) {
   throw new IPWorksNetcodeException(e);
 }
}
 set {
  try {
   obj.V(value);
  } catch (EngineException e) {
   throw new IPWorksNetcodeException(e);
 }
}
}

///<summary>The type of encoding to be used.</summary>
[System.ComponentModel.Category("NetCode")]
[System.ComponentModel.Description("The type of encoding to be used.")]
[System.ComponentModel.DefaultValue(NetcodeFormats.fmtUUEncode)]
[System.ComponentModel.Browsable(true)]
public NetcodeFormats Format {
 // Converted between the enum and int with plain casts and no range check, so any int the engine
 // returns comes back as an enum value even if no member is named for it.
 get {
  try {
   return (NetcodeFormats) obj.TK();
  } catch (EngineException e) {
   throw new IPWorksNetcodeException(e);
 }
}
 set {
  try {
   obj.g((int) value);
  } catch (EngineException e) {
   throw new IPWorksNetcodeException(e);
 }
}
}

/// <summary>The UNIX-style filemode when uuencoding / uudecoding.</summary>
[System.ComponentModel.Description("The UNIX-style filemode when uuencoding / uudecoding.")]
[System.ComponentModel.Browsable(true)]
[System.ComponentModel.DefaultValue("0755")]
[System.ComponentModel.Category("NetCode")]
public String Mode {
 // Passed to the engine as a string with no checking here; the constructor starts it at "0755".
 get {
  try {
   return obj.TH();
  } catch (EngineException e) {
   throw new IPWorksNetcodeException(e);
 }
}
 set {
  try {
   obj.uV(value);
  } catch (EngineException e) {
   throw new IPWorksNetcodeException(e);
 }
}
}

///<summary>Controls whether created file(s) should overwrite already existing file(s).</summary>
[System.ComponentModel.Category("NetCode")]
[System.ComponentModel.Description("Controls whether created file(s) should overwrite already existing file(s).")]
[System.ComponentModel.DefaultValue(false)]
[System.ComponentModel.Browsable(true)]
public bool Overwrite {
 // The constructor starts this at false.
 get {
  try {
   return obj.z();
  } catch (EngineException e) {
   throw new IPWorksNetcodeException(e);
 }
}
 set {
  try {
   obj.T(value);
  } catch (EngineException e) {
   throw new IPWorksNetcodeException(e);
 }
}
}

/// <summary>Controls the granularity at which the Progress event is fired.  Values 0-100.</summary>
[System.ComponentModel.DefaultValue(1)]
[System.ComponentModel.Browsable(true)]
[System.ComponentModel.Category("NetCode")]
[System.ComponentModel.Description("Controls the granularity at which the Progress event is fired.  Values 0-100.")]
public int ProgressStep {
 // The documented range is 0 to 100, but no range is enforced here; out-of-range values go to the
 // engine unchanged.
 get {
  try {
   return obj.N();
  } catch (EngineException e) {
   throw new IPWorksNetcodeException(e);
 }
}
 set {
  try {
   obj.A(value);
  } catch (EngineException e) {
   throw new IPWorksNetcodeException(e);
 }
}
}

/// <summary>Sets or queries a configuration setting.
/// </summary>
public String Config(String configurationString) {
 // The license check runs before anything else, even for "NodeID". "NodeID" must match exactly,
 // with the same case, to be answered by NodeIdProvider; every other string goes to the engine.
 bool pass = rtk_pass;
 if (!pass) {LicenseHelper.L(14, typeof(Netcode), rtk);rtk_pass=true;}
    
  if (configurationString == "NodeID") {
   return global::Xmpp.NodeIdProvider.GetNodeId();
  } else {
   try {
    return obj.Config(configurationString);
   } catch (EngineException e) {
    throw new IPWorksNetcodeException(e);
   }
  }
}


/// <summary>Decodes the encoded data.
/// </summary>
public void Decode() {
// Deferred license check: if LicenseHelper.L returns normally, the flag is set and later calls
// skip it.
if (!rtk_pass) {LicenseHelper.L(14, typeof(Netcode), rtk);rtk_pass=true;}
    
 try {
  // The engine reads its encoded input and produces decoded output.
  obj.b();
 } catch (EngineException e) {
  throw new IPWorksNetcodeException(e);
 }
}


/// <summary>Encodes the decoded data.
/// </summary>
public void Encode() {
// Same deferred license check as Decode.
if (!rtk_pass) {LicenseHelper.L(14, typeof(Netcode), rtk);rtk_pass=true;}
    
 try {
  // The engine reads its decoded input and produces encoded output.
  obj.f();
 } catch (EngineException e) {
  throw new IPWorksNetcodeException(e);
 }
}


/// <summary>Resets the component's data.
/// </summary>
public void ResetData() {
 // Same deferred license check as Decode.
 if (!rtk_pass) {LicenseHelper.L(14, typeof(Netcode), rtk);rtk_pass=true;}
    
 try {
  obj.T();
 } catch (EngineException e) {
  throw new IPWorksNetcodeException(e);
 }
}


/// <summary>Sets the stream to read input from.
/// </summary>
public void SetInputStream(System.IO.Stream inputStream) {
 // Same deferred license check as Decode, then the stream is handed to the engine.
 if (!rtk_pass) {LicenseHelper.L(14, typeof(Netcode), rtk);rtk_pass=true;}
    
 try {
  // Any Stream converts to the engine's MessageStream, which reads through it.
  obj.O((MessageStream) inputStream);
 } catch (EngineException e) {
  throw new IPWorksNetcodeException(e);
 }
}


/// <summary>Sets the stream to write output to.
/// </summary>
public void SetOutputStream(System.IO.Stream outputStream) {
 // Same deferred license check, then the stream goes to the engine through the same MessageStream
 // conversion as in SetInputStream.
 if (!rtk_pass) {LicenseHelper.L(14, typeof(Netcode), rtk);rtk_pass=true;}
    
 try {
  obj.b((MessageStream) outputStream);
 } catch (EngineException e) {
  throw new IPWorksNetcodeException(e);
 }
}
}
/// <summary>
/// LicenseProvider named in Netcode's attribute. At run time it uses a key saved in the context.
/// Otherwise it looks up a key for product 14 and saves it in the context, then returns a license
/// with no key.
/// </summary>
internal sealed class NetcodeExtraValues : System.ComponentModel.LicenseProvider {
    public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, Type type, Object instance, bool allowExceptions) {
  int retcode = 0; ComponentLicense l = null;

  // Returning null tells LicenseManager there is no license, so Validate then fails.
  if (null == context) {return null;}

  if (context.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
   String savedKey = null;
   try {
    // A context that cannot read saved keys throws a security or URI error; both count as no saved
    // key.
    savedKey = context.GetSavedLicenseKey(type, null);
   } catch (System.Security.SecurityException) {
   } catch (UriFormatException) {
   }

   // The key is stored with a trailing NUL byte, and the instance must be a Netcode, because a
   // null or different instance would make the RuntimeLicense assignment throw.
   if (savedKey != null) {
    l = new ComponentLicense(System.Text.Encoding.Default.GetBytes(savedKey + "\0"));
    ((Netcode)instance).RuntimeLicense = savedKey;
   }

   if (l != null) return l;
  }

  // Reached in design mode, or at run time with no saved key.
  if (l == null) {
   String key = null;
   try {
    key = LicenseHelper.b(14, type, ref retcode);
   } catch (Exception) {
   }
   if (key!=null) {
    // Saves the key in the context; at run time GetSavedLicenseKey is where the branch above reads
    // a saved key.
    context.SetSavedLicenseKey(type, key);
   }
  }

  // Reached whenever no saved key was used; the returned license carries no key.
  return new ComponentLicense(null);
 }
}

[System.Runtime.InteropServices.ComVisible(false)]
public class AboutNetcodeTypeEditor : global::Xmpp.TypeEditorBase {
 /// <summary>
 /// Hands the call to the base editor's p method with 14, the number Netcode also passes to
 /// LicenseHelper.
 /// </summary>
 public override Object EditValue(System.ComponentModel.ITypeDescriptorContext context, System.IServiceProvider provider, Object value) {
  return p(14, context, provider, value);
 }
}
}
