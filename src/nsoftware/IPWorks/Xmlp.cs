/*
 * Wraps an XmlDoc engine as an ASP.NET control that exposes parser settings, current-element
 * queries and one event per kind of parsed content. The constructor creates the engine and passes
 * it this instance and a shared lock object, sets defaults, then runs one of several license
 * paths, which decides whether rtk_pass starts true. Every public method first runs a one-time
 * LicenseHelper.L call if rtk_pass is still false, then delegates to obj and rethrows
 * EngineException as IPWorksXmlpException; the three collection properties rethrow as
 * IPWorksException instead. Each Fire method builds event args stamped with obj's charset, calls
 * the subscriber, and turns a subscriber's exception into an EngineException that goes to the
 * error event and then to obj.d. Dispose releases the license object and the engine before the
 * base control.
 */
using System;
using System.Runtime.CompilerServices;
using System.ComponentModel;
namespace nsoftware.IPWorks {
using global::Xmpp;
/*
 * IPWorks Xmlp Component
 */
  [LicenseProvider(typeof(XmlpExtraValues))]
  [DefaultEvent("OnStartPrefixMapping")]
  public class Xmlp: System.Web.UI.Control, IXmlContentEvents {
    /// <summary>
    /// Static key handed to LicenseManager.LockContext and UnlockContext, so that while the
    /// constructor has swapped in its own license context, other code that does not hold this key
    /// cannot replace it.
    /// </summary>
    private static readonly object licenseManagerLock = new object();
    /// <summary>
    /// Reads the live HttpContext in a method of its own, so any exception from touching it is
    /// raised inside GetHttpContext's try block.
    /// </summary>
    private static object GetHttpContextBase() {
      return System.Web.HttpContext.Current;
    }
    /// <summary>
    /// When this holds a value, GetHttpContext returns it in place of the live HttpContext.
    /// </summary>
    private static object httpCtx = null;
    /// <summary>
    /// Turns any exception raised while reading the context into null. The constructor then treats
    /// the process as having no HTTP context and takes the plain LicenseManager.Validate branch.
    /// </summary>
    private static object GetHttpContext() {
      try {
        return httpCtx ?? GetHttpContextBase();
      }
      catch {
        return null;
      }
    }
    /// <summary>
    /// Engine that holds all parser state; every property and public method delegates to it. It
    /// stays null if the XmlDoc constructor itself throws, because the constructor's catch swallows
    /// EngineException.
    /// </summary>
    private XmlDoc obj;
    /// <summary>
    /// Lock object created per instance and passed to the engine at construction. The SyncRoot
    /// property reads and writes through obj and does not consult this field.
    /// </summary>
    private object syncObj;
    public Xmlp() : this(null, null) {
    }

    public Xmlp(string rtk) : this(null, rtk) {
    }

    public Xmlp(System.ComponentModel.IContainer container): this(container, null) {
    }

    /// <summary>
    /// Runtime key. It is set by the key-taking constructor or the RuntimeLicense setter, or filled
    /// lazily by the RuntimeLicense getter, and it is passed to LicenseHelper.L on the first public
    /// call.
    /// </summary>
    private string rtk;
    /// <summary>
    /// License returned by the non-web LicenseManager.Validate branch; it stays null on every other
    /// path and is disposed in MyDispose.
    /// </summary>
    private System.ComponentModel.License lob;
    /// <summary>
    /// Once true, public methods skip their LicenseHelper.L prelude. The first two constructor
    /// branches set it; after the web or plain Validate branches it stays false until the first
    /// public call.
    /// </summary>
    private bool rtk_pass = false;
    public Xmlp(System.ComponentModel.IContainer container, string rtk) {
      // Adding to the container lets the container dispose this control along with its other
      // components.
      if (container != null)
        container.Add(this);

      // The engine is configured before any license work, so a failing license check in the last
      // branch leaves a configured engine that is never returned to a caller.
      try {
        syncObj = new object();
        obj = new XmlDoc(this, syncObj);
        // These start values match the DefaultValue attributes on BuildDOM, FlushOnEOL, Validate
        // and XPath, so a designer does not serialize them when they are unchanged.
        this.obj.SetBuildDom(true);
        this.obj.SetFlushOnEol(true);
        this.obj.SetValidate(true);
        this.obj.SetXPath("");
      } catch (EngineException) {}

      // When IEngineAccess.R() returns true, no key is stored and LicenseManager is never
      // consulted; only rtk_pass is set.
      if (IEngineAccess.R()) {
        rtk_pass = true;
      } else {
      // An explicit key is stored and checked at once through LicenseHelper.L. The early return
      // skips LicenseManager entirely, and if L throws, the exception leaves the constructor
      // before rtk_pass is set.
      if (rtk != null) {
        this.rtk = rtk;
        LicenseHelper.L(54, typeof(Xmlp), rtk);
        rtk_pass = true;
        return;
      }

      // Web runtime branch: Validate runs under a RuntimeLicenseContext, its result is dropped and
      // any exception is swallowed. lob therefore stays null and rtk_pass stays false, which
      // leaves the real check to the first public call.
      if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
        // Locking on the LicenseManager type serializes this context swap across threads that
        // construct controls at the same time.
        lock (typeof(System.ComponentModel.LicenseManager)) {
          // Put opening of licensing providers into our special context for handling non-UI applications.
          System.ComponentModel.LicenseContext oldContext = System.ComponentModel.LicenseManager.CurrentContext;
          // Order matters: CurrentContext must be set before LockContext, and restored only after
          // UnlockContext, because LicenseManager refuses to change its context while it is
          // locked.
          try {
            System.ComponentModel.LicenseManager.CurrentContext = new RuntimeLicenseContext();
            System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
            System.ComponentModel.LicenseManager.Validate(typeof(Xmlp), this);
          } catch (Exception) {
          } finally {
            System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
            System.ComponentModel.LicenseManager.CurrentContext = oldContext;
          }
        }
      } else {
        // Outside a web request, or at design time, Validate throws LicenseException when no
        // license is granted, and that exception escapes the constructor; a granted license is
        // kept in lob for disposal.
        lob = System.ComponentModel.LicenseManager.Validate(typeof(Xmlp), this);
      }
      }
    }

    /// <summary>
    /// Releases the license first, then the engine. lob is nulled so a second call does not dispose
    /// it twice; obj is checked for null because engine construction may have failed.
    /// </summary>
    private void MyDispose() {
      if (lob != null) {
        lob.Dispose();
        lob = null;
      }
      if (obj != null)
        obj.Dispose();
    }
    [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
    [System.ComponentModel.DefaultValue("")]
    [System.ComponentModel.Category("XMLp")]
    [System.ComponentModel.Description("Runtime license key (derived automatically from the development license).")]
    [System.ComponentModel.Browsable(false)]
    public string RuntimeLicense {
      // Returns a stored non-empty key as is. Otherwise it asks LicenseHelper.b for one, stores
      // whatever comes back, and ignores keyStatus and any exception; a null key is reported as
      // "".
      get {
        if (!((rtk == null ? true : rtk.Length <= 0)))
          return rtk;
        try {
          int keyStatus = 0;
          rtk = LicenseHelper.b(54, typeof(Xmlp), ref keyStatus);
        }
        catch (System.Exception) {}
        return (rtk == null) ? "" : rtk;
      }
      // Null or empty values are ignored, so they cannot clear the key. Setting "-" first stores
      // "-" through the first test and then the second test sets rtk to null, which makes the next
      // get ask LicenseHelper.b again.
      set { if (value != null && value.Length > 0) rtk = value; if (value == "-") rtk = null; }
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
    /// Placeholders: {0} is this control's ToString(), {1} is its ID and {2} is a line of trailing
    /// text; the inline styles draw a raised, button-like box.
    /// </summary>
    private static string aspxRenderTemplate = @"<div style='display:inline-block;padding:4px;font:messagebox;color:buttontext;background-color:buttonface;border:solid 1px;border-color:buttonhighlight buttonshadow buttonshadow buttonhighlight;white-space:nowrap;'>" +
      @"<b>{0}</b> - {1}<br/>" +
      @"{2}</div>";

    /// <summary>
    /// Writes the placeholder box only when there is no current HttpContext, as on a design
    /// surface. During a real request the control renders no markup. This check reads
    /// HttpContext.Current directly rather than through GetHttpContext.
    /// </summary>
    protected override void Render(System.Web.UI.HtmlTextWriter output) {
      if (System.Web.HttpContext.Current == null) {
        output.Write(String.Format(aspxRenderTemplate, this, this.ID, "IP*Works! V9 from Sample Vendor - <a href='http://www.vendor.example/'>www.vendor.example</a>."));
      }
    }

    [System.ComponentModel.DefaultValue("IP*Works! V9 - www.vendor.example")]
    [System.ComponentModel.Description("Information about the component. Click to visit the product web page.")]
    [System.ComponentModel.Editor(typeof(AboutXmlpTypeEditor),typeof(System.Drawing.Design.UITypeEditor))]
    [System.ComponentModel.ParenthesizePropertyName(true)]
    public string About {
      // Returns a fixed string, and the setter discards its value, so the property can be shown in
      // a property grid without being changed.
      get { return "IP*Works! V9 [Build 6083]"; }
      set { }
    }

    /* events */
    public delegate void OnCharactersHandler(System.Object sender, XmlpCharactersEventArgs e);
    public delegate void OnCommentHandler(System.Object sender, XmlpCommentEventArgs e);
    public delegate void OnEndElementHandler(System.Object sender, XmlpEndElementEventArgs e);
    public delegate void OnEndPrefixMappingHandler(System.Object sender, XmlpEndPrefixMappingEventArgs e);
    public delegate void OnErrorHandler(System.Object sender, XmlpErrorEventArgs e);
    public delegate void OnEvalEntityHandler(System.Object sender, XmlpEvalEntityEventArgs e);
    public delegate void OnIgnorableWhitespaceHandler(System.Object sender, XmlpIgnorableWhitespaceEventArgs e);
    public delegate void OnMetaHandler(System.Object sender, XmlpMetaEventArgs e);
    public delegate void OnPIHandler(System.Object sender, XmlpPIEventArgs e);
    public delegate void OnSpecialSectionHandler(System.Object sender, XmlpSpecialSectionEventArgs e);
    public delegate void OnStartElementHandler(System.Object sender, XmlpStartElementEventArgs e);
    public delegate void OnStartPrefixMappingHandler(System.Object sender, XmlpStartPrefixMappingEventArgs e);

    /// <summary>
    /// Each event keeps its own multicast delegate field. Its add and remove accessors are
    /// Synchronized, which locks on this instance, so concurrent subscribe and unsubscribe calls do
    /// not lose updates.
    /// </summary>
    private OnCharactersHandler charactersHandler;
    [System.ComponentModel.Description("Fired for plain text segments of the input stream.")]
    public event OnCharactersHandler OnCharacters {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add { charactersHandler += value; }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove { charactersHandler -= value; }
    }

    private OnCommentHandler commentHandler;
    [System.ComponentModel.Description("Fired when a comment section is encountered.")]
    public event OnCommentHandler OnComment {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add { commentHandler += value; }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove { commentHandler -= value; }
    }

    private OnEndElementHandler endElementHandler;
    [System.ComponentModel.Description("Fired when an end-element tag is encountered.")]
    public event OnEndElementHandler OnEndElement {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add { endElementHandler += value; }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove { endElementHandler -= value; }
    }

    private OnEndPrefixMappingHandler endPrefixMappingHandler;
    [System.ComponentModel.Description("Fired when leaving the scope of a namespace declaration.")]
    public event OnEndPrefixMappingHandler OnEndPrefixMapping {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add { endPrefixMappingHandler += value; }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove { endPrefixMappingHandler -= value; }
    }

    /// <summary>
    /// Besides raising OnError for FireError, every other Fire method also invokes this handler to
    /// report an exception thrown by its own subscriber.
    /// </summary>
    private OnErrorHandler errorHandler;
    [System.ComponentModel.Description("Information about errors during data delivery.")]
    public event OnErrorHandler OnError {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add { errorHandler += value; }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove { errorHandler -= value; }
    }

    /// <summary>
    /// The only event whose arguments flow back to the caller: FireEvalEntity copies e._Value into
    /// the caller's array after the handler runs.
    /// </summary>
    private OnEvalEntityHandler evalEntityHandler;
    [System.ComponentModel.Description("Fired every time an entity needs to be evaluated.")]
    public event OnEvalEntityHandler OnEvalEntity {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add { evalEntityHandler += value; }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove { evalEntityHandler -= value; }
    }

    private OnIgnorableWhitespaceHandler ignorableWhitespaceHandler;
    [System.ComponentModel.Description("Fired when a section of ignorable whitespace is encountered.")]
    public event OnIgnorableWhitespaceHandler OnIgnorableWhitespace {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add { ignorableWhitespaceHandler += value; }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove { ignorableWhitespaceHandler -= value; }
    }

    private OnMetaHandler metaHandler;
    [System.ComponentModel.Description("Fired when a meta section is encountered.")]
    public event OnMetaHandler OnMeta {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add { metaHandler += value; }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove { metaHandler -= value; }
    }

    private OnPIHandler piHandler;
    [System.ComponentModel.Description("Fired when a processing instruction section is encountered.")]
    public event OnPIHandler OnPI {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add { piHandler += value; }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove { piHandler -= value; }
    }

    private OnSpecialSectionHandler specialSectionHandler;
    [System.ComponentModel.Description("Fired when a special section is encountered.")]
    public event OnSpecialSectionHandler OnSpecialSection {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add { specialSectionHandler += value; }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove { specialSectionHandler -= value; }
    }

    private OnStartElementHandler startElementHandler;
    [System.ComponentModel.Description("Fired when a begin-element tag is encountered in the document.")]
    public event OnStartElementHandler OnStartElement {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add { startElementHandler += value; }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove { startElementHandler -= value; }
    }

    private OnStartPrefixMappingHandler startPrefixMappingHandler;
    [System.ComponentModel.Description("Fired when entering the scope of a namespace declaration.")]
    public event OnStartPrefixMappingHandler OnStartPrefixMapping {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add { startPrefixMappingHandler += value; }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove { startPrefixMappingHandler -= value; }
    }

    /* additional fields */
    [System.ComponentModel.Browsable(false)]
    [System.ComponentModel.Description("Gets or sets an object that can be used to synchronize access to this component.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Object SyncRoot {
      // Both accessors go straight to the engine; nothing is cached in this class.
      get { return obj.GetSyncRoot(); }
      set { obj.SetSyncRoot(value); }
    }

    /* event invocation */
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireCharacters(byte[] text) {
      // With no subscriber, nothing is allocated and obj's charset is not read; the call returns
      // at once.
      if (charactersHandler != null) {
        XmlpCharactersEventArgs e = new XmlpCharactersEventArgs();
        e.Charset = obj.GetCharset();
        // The raw bytes are stored unchanged, together with the Charset read just above.
        e._TextB = text;
        try {
          charactersHandler(this, e);
        }
        catch (System.Exception ex) {
          // Code -1 and the "External application error:" prefix mark the failure as raised by
          // subscriber code. The original exception is passed into the EngineException constructor
          // along with them.
          EngineException appError = new EngineException(ex, -1, "External application error: " + ex.Message);
          // OnError sees the failure first, then appError goes to obj.d. This call is not guarded,
          // so if the error handler throws too, that exception leaves FireCharacters and obj.d is
          // never reached. The same order holds in every Fire method except FireError.
          if (errorHandler != null) {
            XmlpErrorEventArgs ef = new XmlpErrorEventArgs();
            ef._ErrorCode = appError.e();
            ef._Description = appError.f();
            errorHandler(this, ef);
          }
          obj.d(appError);
        }
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireComment(string text) {
      if (commentHandler != null) {
        XmlpCommentEventArgs e = new XmlpCommentEventArgs();
        e.Charset = obj.GetCharset();
        e._Text = text;
        try {
          commentHandler(this, e);
        }
        catch (System.Exception ex) {
          EngineException appError = new EngineException(ex, -1, "External application error: " + ex.Message);
          if (errorHandler != null) {
            XmlpErrorEventArgs ef = new XmlpErrorEventArgs();
            ef._ErrorCode = appError.e();
            ef._Description = appError.f();
            errorHandler(this, ef);
          }
          obj.d(appError);
        }
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireEndElement(string nameSpace, string element, string QName, bool isEmpty) {
      if (endElementHandler != null) {
        XmlpEndElementEventArgs e = new XmlpEndElementEventArgs();
        e.Charset = obj.GetCharset();
        e._Namespace = nameSpace;
        e._Element = element;
        e._QName = QName;
        e._IsEmpty = isEmpty;
        try {
          endElementHandler(this, e);
        }
        catch (System.Exception ex) {
          EngineException appError = new EngineException(ex, -1, "External application error: " + ex.Message);
          if (errorHandler != null) {
            XmlpErrorEventArgs ef = new XmlpErrorEventArgs();
            ef._ErrorCode = appError.e();
            ef._Description = appError.f();
            errorHandler(this, ef);
          }
          obj.d(appError);
        }
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireEndPrefixMapping(string prefix) {
      if (endPrefixMappingHandler != null) {
        XmlpEndPrefixMappingEventArgs e = new XmlpEndPrefixMappingEventArgs();
        e.Charset = obj.GetCharset();
        e._Prefix = prefix;
        try {
          endPrefixMappingHandler(this, e);
        }
        catch (System.Exception ex) {
          EngineException appError = new EngineException(ex, -1, "External application error: " + ex.Message);
          if (errorHandler != null) {
            XmlpErrorEventArgs ef = new XmlpErrorEventArgs();
            ef._ErrorCode = appError.e();
            ef._Description = appError.f();
            errorHandler(this, ef);
          }
          obj.d(appError);
        }
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description) {
      // A throwing error handler is not reported back to itself, which would loop; its wrapped
      // exception goes only to obj.d.
      if (errorHandler != null) {
        XmlpErrorEventArgs e = new XmlpErrorEventArgs();
        e.Charset = obj.GetCharset();
        e._ErrorCode = errorCode;
        e._Description = description;
        try {
          errorHandler(this, e);
        }
        catch (System.Exception ex) {
          EngineException appError = new EngineException(ex, -1, "External application error: " + ex.Message);
          obj.d(appError);
        }
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireEvalEntity(string entity, string[] value) {
      if (evalEntityHandler != null) {
        XmlpEvalEntityEventArgs e = new XmlpEvalEntityEventArgs();
        e.Charset = obj.GetCharset();
        e._Entity = entity;
        e._Value = value[0];
        try {
          evalEntityHandler(this, e);
        }
        catch (System.Exception ex) {
          EngineException appError = new EngineException(ex, -1, "External application error: " + ex.Message);
          if (errorHandler != null) {
            XmlpErrorEventArgs ef = new XmlpErrorEventArgs();
            ef._ErrorCode = appError.e();
            ef._Description = appError.f();
            errorHandler(this, ef);
          }
          obj.d(appError);
        }
        // The write-back runs after the catch as well, so any value the handler set before
        // throwing is still returned. With no handler attached, value[0] is left untouched.
        value[0] = e._Value;
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireIgnorableWhitespace(string text) {
      if (ignorableWhitespaceHandler != null) {
        XmlpIgnorableWhitespaceEventArgs e = new XmlpIgnorableWhitespaceEventArgs();
        e.Charset = obj.GetCharset();
        e._Text = text;
        try {
          ignorableWhitespaceHandler(this, e);
        }
        catch (System.Exception ex) {
          EngineException appError = new EngineException(ex, -1, "External application error: " + ex.Message);
          if (errorHandler != null) {
            XmlpErrorEventArgs ef = new XmlpErrorEventArgs();
            ef._ErrorCode = appError.e();
            ef._Description = appError.f();
            errorHandler(this, ef);
          }
          obj.d(appError);
        }
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireMeta(string text) {
      if (metaHandler != null) {
        XmlpMetaEventArgs e = new XmlpMetaEventArgs();
        e.Charset = obj.GetCharset();
        e._Text = text;
        try {
          metaHandler(this, e);
        }
        catch (System.Exception ex) {
          EngineException appError = new EngineException(ex, -1, "External application error: " + ex.Message);
          if (errorHandler != null) {
            XmlpErrorEventArgs ef = new XmlpErrorEventArgs();
            ef._ErrorCode = appError.e();
            ef._Description = appError.f();
            errorHandler(this, ef);
          }
          obj.d(appError);
        }
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FirePI(string text) {
      if (piHandler != null) {
        XmlpPIEventArgs e = new XmlpPIEventArgs();
        e.Charset = obj.GetCharset();
        e._Text = text;
        try {
          piHandler(this, e);
        }
        catch (System.Exception ex) {
          EngineException appError = new EngineException(ex, -1, "External application error: " + ex.Message);
          if (errorHandler != null) {
            XmlpErrorEventArgs ef = new XmlpErrorEventArgs();
            ef._ErrorCode = appError.e();
            ef._Description = appError.f();
            errorHandler(this, ef);
          }
          obj.d(appError);
        }
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSpecialSection(string sectionId, string text) {
      if (specialSectionHandler != null) {
        XmlpSpecialSectionEventArgs e = new XmlpSpecialSectionEventArgs();
        e.Charset = obj.GetCharset();
        e._SectionId = sectionId;
        e._Text = text;
        try {
          specialSectionHandler(this, e);
        }
        catch (System.Exception ex) {
          EngineException appError = new EngineException(ex, -1, "External application error: " + ex.Message);
          if (errorHandler != null) {
            XmlpErrorEventArgs ef = new XmlpErrorEventArgs();
            ef._ErrorCode = appError.e();
            ef._Description = appError.f();
            errorHandler(this, ef);
          }
          obj.d(appError);
        }
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireStartElement(string nameSpace, string element, string QName, bool isEmpty) {
      if (startElementHandler != null) {
        XmlpStartElementEventArgs e = new XmlpStartElementEventArgs();
        e.Charset = obj.GetCharset();
        e._Namespace = nameSpace;
        e._Element = element;
        e._QName = QName;
        e._IsEmpty = isEmpty;
        try {
          startElementHandler(this, e);
        }
        catch (System.Exception ex) {
          EngineException appError = new EngineException(ex, -1, "External application error: " + ex.Message);
          if (errorHandler != null) {
            XmlpErrorEventArgs ef = new XmlpErrorEventArgs();
            ef._ErrorCode = appError.e();
            ef._Description = appError.f();
            errorHandler(this, ef);
          }
          obj.d(appError);
        }
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireStartPrefixMapping(string prefix, string URI) {
      if (startPrefixMappingHandler != null) {
        XmlpStartPrefixMappingEventArgs e = new XmlpStartPrefixMappingEventArgs();
        e.Charset = obj.GetCharset();
        e._Prefix = prefix;
        e._URI = URI;
        try {
          startPrefixMappingHandler(this, e);
        }
        catch (System.Exception ex) {
          EngineException appError = new EngineException(ex, -1, "External application error: " + ex.Message);
          if (errorHandler != null) {
            XmlpErrorEventArgs ef = new XmlpErrorEventArgs();
            ef._ErrorCode = appError.e();
            ef._Description = appError.f();
            errorHandler(this, ef);
          }
          obj.d(appError);
        }
      }
    }
    // Provider interface properties
    [System.ComponentModel.Browsable(false)]
    [System.ComponentModel.Description("Collection of namespaces in the current namespace stack.")]
    [System.ComponentModel.Category("XMLp")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public XMLNamespaceList Namespaces {
      get {
        try {
          // Each get builds a new XMLNamespaceList around obj.GetNamespaces(). Callers holding an
          // older list keep that wrapper, not a shared one.
          return new XMLNamespaceList(this.obj.GetNamespaces(), true);
        }
        catch (EngineException ex) {
          throw new IPWorksException(ex);
        }
      }
    }
    [System.ComponentModel.Browsable(false)]
    [System.ComponentModel.Description("A collection of attributes of the current element.")]
    [System.ComponentModel.Category("XMLp")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public XMLAttributeList XAttributes {
      get {
        try {
          // Built fresh on every get from the engine's D member; failures surface as
          // IPWorksException, like Namespaces.
          return new XMLAttributeList(this.obj.D, true);
        }
        catch (EngineException ex) {
          throw new IPWorksException(ex);
        }
      }
    }
    [System.ComponentModel.Browsable(false)]
    [System.ComponentModel.Description("Collection of child elements of the current element.")]
    [System.ComponentModel.Category("XMLp")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public XMLElementList XChildren {
      get {
        try {
          // Wraps the result of obj.b() in a new XMLElementList on every get.
          return new XMLElementList(this.obj.b(), true);
        }
        catch (EngineException ex) {
          throw new IPWorksException(ex);
        }
      }
    }

    /* property accessors */
    [System.ComponentModel.DefaultValue(true)]
    [System.ComponentModel.Category("XMLp")]
    [System.ComponentModel.Description("When True, an internal object model of the XML document is created.")]
    [System.ComponentModel.Browsable(true)]
    public bool BuildDOM {
      // Plain pass-through to the engine; the constructor's default of true matches the
      // DefaultValue attribute.
      get {
        try {
          return this.obj.GetBuildDom();
        }
        catch (EngineException ex) {
          throw new IPWorksXmlpException(ex);
        }
      }
      set {
        try {
          this.obj.SetBuildDom(value);
        }
        catch (EngineException ex) {
          throw new IPWorksXmlpException(ex);
        }
      }
    }

    [System.ComponentModel.DefaultValue("")]
    [System.ComponentModel.Category("XMLp")]
    [System.ComponentModel.Description("Extra characters for the parser to consider as name characters.")]
    [System.ComponentModel.Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string ExtraNameChars {
      get {
        try {
          return this.obj.GetExtraNameChars();
        }
        catch (EngineException ex) {
          throw new IPWorksXmlpException(ex);
        }
      }
      // The value, including null, is passed unchanged to the engine, which decides how to treat
      // it.
      set {
        try {
          this.obj.SetExtraNameChars(value);
        }
        catch (EngineException ex) {
          throw new IPWorksXmlpException(ex);
        }
      }
    }

    [System.ComponentModel.DefaultValue("")]
    [System.ComponentModel.Category("XMLp")]
    [System.ComponentModel.Description("Extra characters for the parser to consider as white space.")]
    [System.ComponentModel.Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string ExtraSpaceChars {
      get {
        try {
          return this.obj.GetExtraSpaceChars();
        }
        catch (EngineException ex) {
          throw new IPWorksXmlpException(ex);
        }
      }
      set {
        try {
          this.obj.SetExtraSpaceChars(value);
        }
        catch (EngineException ex) {
          throw new IPWorksXmlpException(ex);
        }
      }
    }

    [System.ComponentModel.DefaultValue(true)]
    [System.ComponentModel.Category("XMLp")]
    [System.ComponentModel.Description("If set, the parser flushes its text buffer after every line of text.")]
    [System.ComponentModel.Browsable(true)]
    public bool FlushOnEOL {
      get {
        try {
          return this.obj.GetFlushOnEol();
        }
        catch (EngineException ex) {
          throw new IPWorksXmlpException(ex);
        }
      }
      set {
        try {
          this.obj.SetFlushOnEol(value);
        }
        catch (EngineException ex) {
          throw new IPWorksXmlpException(ex);
        }
      }
    }

    [System.ComponentModel.DefaultValue(0)]
    [System.ComponentModel.Category("XMLp")]
    [System.ComponentModel.Description("Current offset of the document being parsed.")]
    [System.ComponentModel.ReadOnly(true)]
    [System.ComponentModel.Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public int Offset {
      // Read-only and not cached, so each read reports the engine's offset at that moment.
      get {
        try {
          return this.obj.GetOffset();
        }
        catch (EngineException ex) {
          throw new IPWorksXmlpException(ex);
        }
      }
    }

    [System.ComponentModel.DefaultValue(true)]
    [System.ComponentModel.Category("XMLp")]
    [System.ComponentModel.Description("When True, the parser checks that the document consists of well-formed XML.")]
    [System.ComponentModel.Browsable(true)]
    public bool Validate {
      get {
        try {
          return this.obj.GetValidate();
        }
        catch (EngineException ex) {
          throw new IPWorksXmlpException(ex);
        }
      }
      set {
        try {
          this.obj.SetValidate(value);
        }
        catch (EngineException ex) {
          throw new IPWorksXmlpException(ex);
        }
      }
    }

    [System.ComponentModel.DefaultValue("")]
    [System.ComponentModel.Category("XPath")]
    [System.ComponentModel.Description("The name of the current element.")]
    [System.ComponentModel.ReadOnly(true)]
    [System.ComponentModel.Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string XElement {
      // This and the other XPath-category getters that follow query the engine afresh on each read
      // and never store a value in this class.
      get {
        try {
          return this.obj.GetElementName();
        }
        catch (EngineException ex) {
          throw new IPWorksXmlpException(ex);
        }
      }
    }

    [System.ComponentModel.DefaultValue("")]
    [System.ComponentModel.Category("XPath")]
    [System.ComponentModel.Description("The namespace of the current element.")]
    [System.ComponentModel.ReadOnly(true)]
    [System.ComponentModel.Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string XNamespace {
      get {
        try {
          return this.obj.GetElementNamespace();
        }
        catch (EngineException ex) {
          throw new IPWorksXmlpException(ex);
        }
      }
    }

    [System.ComponentModel.DefaultValue("")]
    [System.ComponentModel.Category("XPath")]
    [System.ComponentModel.Description("The parent of the current element.")]
    [System.ComponentModel.ReadOnly(true)]
    [System.ComponentModel.Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string XParent {
      get {
        try {
          return this.obj.GetParentXPath();
        }
        catch (EngineException ex) {
          throw new IPWorksXmlpException(ex);
        }
      }
    }

    [System.ComponentModel.DefaultValue("")]
    [System.ComponentModel.Category("XPath")]
    [System.ComponentModel.Description("Provides a way to point to a specific element in the document.")]
    [System.ComponentModel.Browsable(true)]
    public string XPath {
      get {
        try {
          return this.obj.GetXPath();
        }
        catch (EngineException ex) {
          throw new IPWorksXmlpException(ex);
        }
      }
      // Setting XPath is the only writable member of the XPath category. The read-only X
      // properties that follow have no setter of their own.
      set {
        try {
          this.obj.SetXPath(value);
        }
        catch (EngineException ex) {
          throw new IPWorksXmlpException(ex);
        }
      }
    }

    [System.ComponentModel.DefaultValue("")]
    [System.ComponentModel.Category("XPath")]
    [System.ComponentModel.Description("The prefix of the current element.")]
    [System.ComponentModel.ReadOnly(true)]
    [System.ComponentModel.Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string XPrefix {
      get {
        try {
          return this.obj.GetElementPrefix();
        }
        catch (EngineException ex) {
          throw new IPWorksXmlpException(ex);
        }
      }
    }

    [System.ComponentModel.DefaultValue("")]
    [System.ComponentModel.Category("XPath")]
    [System.ComponentModel.Description("A snapshot of the current element in the document.")]
    [System.ComponentModel.ReadOnly(true)]
    [System.ComponentModel.Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string XSubTree {
      get {
        try {
          return this.obj.GetElementXml();
        }
        catch (EngineException ex) {
          throw new IPWorksXmlpException(ex);
        }
      }
    }

    [System.ComponentModel.DefaultValue("")]
    [System.ComponentModel.Category("XPath")]
    [System.ComponentModel.Description("The text of the current element.")]
    [System.ComponentModel.ReadOnly(true)]
    [System.ComponentModel.Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string XText {
      get {
        try {
          return this.obj.GetElementText();
        }
        catch (EngineException ex) {
          throw new IPWorksXmlpException(ex);
        }
      }
    }

    /// <summary>
    /// The license prelude runs LicenseHelper.L with the current rtk, which may be null, at most
    /// once. If L throws, rtk_pass stays false and the next public call tries again. Every public
    /// method below repeats this prelude.
    /// </summary>
    public string Attr(string attrName) {
      if (!rtk_pass) {
        LicenseHelper.L(54, typeof(Xmlp), rtk);
        rtk_pass = true;
      }
      try {
        return this.obj.N(attrName);
      }
      catch (EngineException ex) {
        throw new IPWorksXmlpException(ex);
      }
    }

    public string Config(string configurationString) {
      if (!rtk_pass) {
        LicenseHelper.L(54, typeof(Xmlp), rtk);
        rtk_pass = true;
      }
      // The exact, case-sensitive string "NodeID" is answered by NodeIdProvider without touching
      // the engine; all other strings go to obj.Config.
      if (configurationString == "NodeID")
        return NodeIdProvider.GetNodeId();

      try {
        return obj.Config(configurationString);
      }
      catch (EngineException ex) {
        throw new IPWorksXmlpException(ex);
      }
    }

    /// <summary>
    /// Passes straight to obj.S(); engine failures surface as IPWorksXmlpException.
    /// </summary>
    public void Flush() {
      if (!rtk_pass) {
        LicenseHelper.L(54, typeof(Xmlp), rtk);
        rtk_pass = true;
      }
      try {
        this.obj.S();
      }
      catch (EngineException ex) {
        throw new IPWorksXmlpException(ex);
      }
    }

    /// <summary>
    /// The XPath argument is passed to the engine as given; it does not change the XPath property.
    /// </summary>
    public bool HasXPath(string XPath) {
      if (!rtk_pass) {
        LicenseHelper.L(54, typeof(Xmlp), rtk);
        rtk_pass = true;
      }
      try {
        return this.obj.HasXPath(XPath);
      }
      catch (EngineException ex) {
        throw new IPWorksXmlpException(ex);
      }
    }

    /// <summary>
    /// The text goes to obj.R. Subscriber exceptions raised by Fire methods in the meantime are
    /// caught there and passed to obj.d rather than thrown directly.
    /// </summary>
    public void Input(string text) {
      if (!rtk_pass) {
        LicenseHelper.L(54, typeof(Xmlp), rtk);
        rtk_pass = true;
      }
      try {
        this.obj.R(text);
      }
      catch (EngineException ex) {
        throw new IPWorksXmlpException(ex);
      }
    }

    /// <summary>
    /// fileName goes to obj.LoadDom unchanged; file or engine failures surface only if they arrive
    /// as EngineException, which is rewrapped.
    /// </summary>
    public void LoadDOM(string fileName) {
      if (!rtk_pass) {
        LicenseHelper.L(54, typeof(Xmlp), rtk);
        rtk_pass = true;
      }
      try {
        this.obj.LoadDom(fileName);
      }
      catch (EngineException ex) {
        throw new IPWorksXmlpException(ex);
      }
    }

    /// <summary>
    /// fileName is handed to obj.z unchanged, and any EngineException from it is rethrown as
    /// IPWorksXmlpException.
    /// </summary>
    public void ParseFile(string fileName) {
      if (!rtk_pass) {
        LicenseHelper.L(54, typeof(Xmlp), rtk);
        rtk_pass = true;
      }
      try {
        this.obj.z(fileName);
      }
      catch (EngineException ex) {
        throw new IPWorksXmlpException(ex);
      }
    }

    /// <summary>
    /// Only the engine is reset: event subscriptions, rtk and rtk_pass live in this class and keep
    /// their values.
    /// </summary>
    public void Reset() {
      if (!rtk_pass) {
        LicenseHelper.L(54, typeof(Xmlp), rtk);
        rtk_pass = true;
      }
      try {
        this.obj.Reset();
      }
      catch (EngineException ex) {
        throw new IPWorksXmlpException(ex);
      }
    }

    /// <summary>
    /// fileName is passed unchanged to obj.SaveDom, and any EngineException is rethrown as
    /// IPWorksXmlpException.
    /// </summary>
    public void SaveDOM(string fileName) {
      if (!rtk_pass) {
        LicenseHelper.L(54, typeof(Xmlp), rtk);
        rtk_pass = true;
      }
      try {
        this.obj.SaveDom(fileName);
      }
      catch (EngineException ex) {
        throw new IPWorksXmlpException(ex);
      }
    }

  }

}
