namespace nsoftware.IPWorks {
  using System;
  using System.Collections;
  using System.ComponentModel;
  using System.Drawing.Design;
  using System.Web.UI;
  using global::Xmpp;

  [Serializable]
  public class IPWorksOdataException : IPWorksException {
    public IPWorksOdataException() : base() {}
    public IPWorksOdataException(string msg) : base(msg) {}
    public IPWorksOdataException(string msg, Exception e) : base(msg, e) {}
    protected IPWorksOdataException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) {}
    internal IPWorksOdataException(EngineException e) : base(e) {}
  }

  /// <summary>A link of the current entry to related data (rel, title, href).</summary>
  public sealed class OEntryLink {
    private AtomLink l;
    internal OEntryLink(AtomLink link) { l = link; }
    public string Rel { get { return l.Rel(); } }
    public string Title { get { return l.Title(); } }
    public string URL { get { return l.Href(); } }
  }

  /// <summary>A property of the current entry; a complex property's parts are named "Address/City".</summary>
  public sealed class OEntryProperty {
    private EntryProperty p;
    internal OEntryProperty(EntryProperty property) { p = property; }
    public string Name { get { return p.GetPath(); } }
    public string Type { get { return p.GetEdmType(); } }
    public string XPath { get { return p.GetFullPath(); } }
    public string Attributes { get { return p.GetAttributes(); } }
    public bool IsNull { get { return p.IsNull(); } set { p.SetNull(value); } }
    /// <summary>Setting it changes what UpdateEntry and CreateEntry send.</summary>
    public string Value { get { return p.GetValue(); } set { p.SetValue(value); } }
  }

  public sealed class OEntryLinkList : IEnumerable {
    private IList m;
    internal OEntryLinkList(IList list) { m = list ?? new ObjectList(); }
    public int Count { get { return m.Count; } }
    public OEntryLink this[int index] { get { return new OEntryLink((AtomLink) m[index]); } }
    public IEnumerator GetEnumerator() { ArrayList a = new ArrayList(); for (int i = 0; i < Count; i++) a.Add(this[i]); return a.GetEnumerator(); }
  }

  public sealed class OEntryPropertyList : IEnumerable {
    private IList m;
    internal OEntryPropertyList(IList list) { m = list ?? new ObjectList(); }
    public int Count { get { return m.Count; } }
    public OEntryProperty this[int index] { get { return new OEntryProperty((EntryProperty) m[index]); } }
    public IEnumerator GetEnumerator() { ArrayList a = new ArrayList(); for (int i = 0; i < Count; i++) a.Add(this[i]); return a.GetEnumerator(); }
  }

  /// <summary>
  /// Client of an OData (Atom/XML) service: reads its schema ($metadata), queries entity sets into
  /// entries and creates, updates and deletes entries (DataServiceClient engine). Product id 81.
  /// </summary>
  [DefaultEvent("OnEntry")]
  [LicenseProvider(typeof(OdataExtraValues))]
  public class Odata : Control, IFeedEntryEvents {
    private static object GetHttpContext() {
      try {
        return System.Web.HttpContext.Current;
      } catch {
        return null;
      }
    }
    private static readonly object licenseManagerLock = new object();

    private DataServiceClient obj;
    private object syncObj;
    private string rtk;
    private License lob;
    bool rtk_pass = false;

    public Odata() : this(null, null) {}
    public Odata(string rtk) : this(null, rtk) {}
    public Odata(IContainer container) : this(container, null) {}

    public Odata(IContainer container, string rtk) {
      if (container != null) container.Add(this);
      try {
        syncObj = new Object();
        obj = new DataServiceClient(this, syncObj);
        obj.W(60);
      } catch (EngineException) {}

      if (IEngineAccess.R()) {
        rtk_pass = true;
      } else if (rtk != null) {
        this.rtk = rtk;
        LicenseHelper.L(81, typeof(Odata), rtk);
        rtk_pass = true;
      } else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
        lock (typeof(LicenseManager)) {
          LicenseContext saved = LicenseManager.CurrentContext;
          try {
            LicenseManager.CurrentContext = new RuntimeLicenseContext();
            LicenseManager.LockContext(licenseManagerLock);
            LicenseManager.Validate(typeof(Odata), this);
          } catch (Exception) {
          } finally {
            LicenseManager.UnlockContext(licenseManagerLock);
            LicenseManager.CurrentContext = saved;
          }
        }
      } else {
        lob = LicenseManager.Validate(typeof(Odata), this);
      }
    }

    public override void Dispose() {
      try {
        if (lob != null) { lob.Dispose(); lob = null; }
        if (obj != null) obj.Dispose();
      } finally {
        base.Dispose();
      }
    }

    [DefaultValue("")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public string RuntimeLicense {
      get {
        if (rtk != null && rtk.Length > 0) return rtk;
        try {
          int hresult = 0;
          rtk = LicenseHelper.b(81, typeof(Odata), ref hresult);
        } catch (Exception) {}
        return rtk ?? String.Empty;
      }
      set {
        if (value != null && value.Length > 0) rtk = value;
        if (value == "-") rtk = null;
      }
    }

    protected override void Render(HtmlTextWriter output) {
      if (System.Web.HttpContext.Current == null) output.Write("<div><b>" + this + "</b> - " + ID + "</div>");
    }

    [DefaultValue("IP*Works! V9 - www.vendor.example")]
    [ParenthesizePropertyName(true)]
    [Editor(typeof(AboutOdataTypeEditor), typeof(UITypeEditor))]
    public string About {
      get { return "IP*Works! V9 [Build 6083]"; }
      set { ; }
    }

    #region Events

    public delegate void OnConnectedHandler(object sender, OdataConnectedEventArgs e);
    public event OnConnectedHandler OnConnected;
    public delegate void OnDisconnectedHandler(object sender, OdataDisconnectedEventArgs e);
    public event OnDisconnectedHandler OnDisconnected;
    public delegate void OnEndTransferHandler(object sender, OdataEndTransferEventArgs e);
    public event OnEndTransferHandler OnEndTransfer;
    public delegate void OnEntityHandler(object sender, OdataEntityEventArgs e);
    public event OnEntityHandler OnEntity;
    public delegate void OnEntryHandler(object sender, OdataEntryEventArgs e);
    public event OnEntryHandler OnEntry;
    public delegate void OnErrorHandler(object sender, OdataErrorEventArgs e);
    public event OnErrorHandler OnError;
    public delegate void OnHeaderHandler(object sender, OdataHeaderEventArgs e);
    public event OnHeaderHandler OnHeader;
    public delegate void OnPropertyHandler(object sender, OdataPropertyEventArgs e);
    public event OnPropertyHandler OnProperty;
    public delegate void OnSetCookieHandler(object sender, OdataSetCookieEventArgs e);
    public event OnSetCookieHandler OnSetCookie;
    public delegate void OnStartTransferHandler(object sender, OdataStartTransferEventArgs e);
    public event OnStartTransferHandler OnStartTransfer;
    public delegate void OnStatusHandler(object sender, OdataStatusEventArgs e);
    public event OnStatusHandler OnStatus;
    public delegate void OnTransferHandler(object sender, OdataTransferEventArgs e);
    public event OnTransferHandler OnTransfer;

    // An exception from a handler is reported through OnError (unless it came from OnError) and
    // recorded on the engine.
    private void Failed(Exception exc, bool error) {
      EngineException exs = new EngineException(exc, -1, "External application error: " + exc.Message);
      if (!error && OnError != null) {
        OdataErrorEventArgs e = new OdataErrorEventArgs();
        e._ErrorCode = exs.e();
        e._Description = exs.f();
        OnError(this, e);
      }
      obj.d(exs);
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireConnected(int statusCode, string description) {
      if (OnConnected == null) return;
      OdataConnectedEventArgs e = new OdataConnectedEventArgs();
      e.Charset = obj.GetCharset(); e._StatusCode = statusCode; e._Description = description;
      try { OnConnected(this, e); } catch (Exception x) { Failed(x, false); }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireDisconnected(int statusCode, string description) {
      if (OnDisconnected == null) return;
      OdataDisconnectedEventArgs e = new OdataDisconnectedEventArgs();
      e.Charset = obj.GetCharset(); e._StatusCode = statusCode; e._Description = description;
      try { OnDisconnected(this, e); } catch (Exception x) { Failed(x, false); }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireEndTransfer(int direction) {
      if (OnEndTransfer == null) return;
      OdataEndTransferEventArgs e = new OdataEndTransferEventArgs();
      e.Charset = obj.GetCharset(); e._Direction = direction;
      try { OnEndTransfer(this, e); } catch (Exception x) { Failed(x, false); }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireEntity(string name) {
      if (OnEntity == null) return;
      OdataEntityEventArgs e = new OdataEntityEventArgs();
      e.Charset = obj.GetCharset(); e._Name = name;
      try { OnEntity(this, e); } catch (Exception x) { Failed(x, false); }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireEntry(string id, string title, string summary, string eTag) {
      if (OnEntry == null) return;
      OdataEntryEventArgs e = new OdataEntryEventArgs();
      e.Charset = obj.GetCharset(); e._Id = id; e._Title = title; e._Summary = summary; e._ETag = eTag;
      try { OnEntry(this, e); } catch (Exception x) { Failed(x, false); }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description) {
      if (OnError == null) return;
      OdataErrorEventArgs e = new OdataErrorEventArgs();
      e.Charset = obj.GetCharset(); e._ErrorCode = errorCode; e._Description = description;
      try { OnError(this, e); } catch (Exception x) { Failed(x, true); }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireHeader(string field, string value) {
      if (OnHeader == null) return;
      OdataHeaderEventArgs e = new OdataHeaderEventArgs();
      e.Charset = obj.GetCharset(); e._Field = field; e._Value = value;
      try { OnHeader(this, e); } catch (Exception x) { Failed(x, false); }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireProperty(string name, string typeName, bool nullable) {
      if (OnProperty == null) return;
      OdataPropertyEventArgs e = new OdataPropertyEventArgs();
      e.Charset = obj.GetCharset(); e._Name = name; e._TypeName = typeName; e._Nullable = nullable;
      try { OnProperty(this, e); } catch (Exception x) { Failed(x, false); }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure) {
      if (OnSetCookie == null) return;
      OdataSetCookieEventArgs e = new OdataSetCookieEventArgs();
      e.Charset = obj.GetCharset(); e._Name = name; e._Value = value; e._Expires = expires; e._Domain = domain; e._Path = path; e._Secure = secure;
      try { OnSetCookie(this, e); } catch (Exception x) { Failed(x, false); }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireStartTransfer(int direction) {
      if (OnStartTransfer == null) return;
      OdataStartTransferEventArgs e = new OdataStartTransferEventArgs();
      e.Charset = obj.GetCharset(); e._Direction = direction;
      try { OnStartTransfer(this, e); } catch (Exception x) { Failed(x, false); }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireStatus(string HTTPVersion, int statusCode, string description) {
      if (OnStatus == null) return;
      OdataStatusEventArgs e = new OdataStatusEventArgs();
      e.Charset = obj.GetCharset(); e._HTTPVersion = HTTPVersion; e._StatusCode = statusCode; e._Description = description;
      try { OnStatus(this, e); } catch (Exception x) { Failed(x, false); }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) {
      if (OnTransfer == null) return;
      OdataTransferEventArgs e = new OdataTransferEventArgs();
      e.Charset = obj.GetCharset(); e._Direction = direction; e._BytesTransferred = bytesTransferred; e._PercentDone = percentDone; e._TextB = text;
      try { OnTransfer(this, e); } catch (Exception x) { Failed(x, false); }
    }

    #endregion Events

    #region Properties

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public object SyncRoot {
      get { return obj.GetSyncRoot(); }
      set { obj.SetSyncRoot(value); }
    }

    [DefaultValue(OdataAuthSchemes.authBasic)]
    public OdataAuthSchemes AuthScheme { get { return (OdataAuthSchemes) obj.GetAuthScheme(); } set { obj.SetAuthScheme((int) value); } }
    [DefaultValue("")]
    public string User { get { return obj.GetUser(); } set { obj.yZ(value); } }
    [DefaultValue("")]
    public string Password { get { return obj.GetPassword(); } set { obj.KB(value); } }

    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public Firewall Firewall {
      get { FirewallSettings val = obj.GetFirewall(); return val != null ? new Firewall(val) : null; }
      set { obj.SetFirewall(value != null ? value.Unwrap() : null); }
    }

    /// <summary>Headers added to each request.</summary>
    [DefaultValue("")]
    public string OtherHeaders { get { return obj.GetRequestUri(); } set { obj.SetRequestUri(value); } }

    [DefaultValue(60)]
    public int Timeout { get { return obj.q(); } set { obj.W(value); } }

    /// <summary>The root of the service, e.g. "http://host/service.svc/".</summary>
    [DefaultValue("")]
    public string ServiceRootURI { get { return obj.GetServiceRootUri(); } set { obj.SetServiceRootUri(value); } }

    /// <summary>The path below the root that queries and entry changes go to, e.g. "Products(1)"; selecting an entry sets it to the entry's edit link.</summary>
    [DefaultValue("")]
    public string ResourcePath { get { return obj.GetResourcePath(); } set { obj.SetResourcePath(value); } }

    [DefaultValue("")] public string QueryCustomOptions { get { return obj.GetCustomQueryOptions(); } set { obj.SetCustomQueryOptions(value); } }
    [DefaultValue("")] public string QueryFilter { get { return obj.GetFilterExpression(); } set { obj.SetFilterExpression(value); } }
    [DefaultValue("")] public string QueryOrderBy { get { return obj.GetOrderByExpression(); } set { obj.SetOrderByExpression(value); } }
    [DefaultValue("")] public string QuerySelect { get { return obj.GetSelectExpression(); } set { obj.SetSelectExpression(value); } }
    [DefaultValue("")] public string QuerySkip { get { return obj.GetSkipExpression(); } set { obj.SetSkipExpression(value); } }
    /// <summary>Set from the next link of a paged feed, so the next QueryService reads the next page.</summary>
    [DefaultValue("")] public string QuerySkipToken { get { return obj.GetSkipToken(); } set { obj.SetSkipToken(value); } }
    [DefaultValue("")] public string QueryTop { get { return obj.GetTopExpression(); } set { obj.SetTopExpression(value); } }

    // The entries of the last response; the Entry properties show the one EntryIndex selects.
    [Browsable(false)] public int EntryCount { get { return obj.GetEntryCount(); } }
    /// <summary>-1 drops the entries, leaving an empty entry to fill and create.</summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public int EntryIndex {
      get { return obj.GetCurrentEntryIndex(); }
      set { try { obj.SetCurrentEntryIndex(value); } catch (EngineException e) { throw new IPWorksOdataException(e); } }
    }
    [Browsable(false)] public string EntryAuthor { get { return obj.GetCurrentEntryAuthor(); } set { obj.SetCurrentEntryAuthor(value); } }
    [Browsable(false)] public string EntryETag { get { return obj.GetCurrentEntryETag(); } set { obj.SetCurrentEntryETag(value); } }
    [Browsable(false)] public string EntryId { get { return obj.GetCurrentEntryId(); } set { obj.SetCurrentEntryId(value); } }
    [Browsable(false)] public string EntrySummary { get { return obj.GetCurrentEntrySummary(); } set { obj.SetCurrentEntrySummary(value); } }
    [Browsable(false)] public string EntryTitle { get { return obj.GetCurrentEntryTitle(); } set { obj.SetCurrentEntryTitle(value); } }
    [Browsable(false)] public string EntryUpdated { get { return obj.GetCurrentEntryUpdated(); } }
    [Browsable(false)] public OEntryLinkList EntryLinks { get { return new OEntryLinkList(obj.GetCurrentEntryLinks()); } }
    [Browsable(false)] public OEntryPropertyList EntryProperties { get { return new OEntryPropertyList(obj.GetCurrentEntryProperties()); } }
    /// <summary>The entry as XML; setting it replaces the entry.</summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string EntryXML {
      get { return obj.GetCurrentEntryXml(); }
      set { try { obj.SetCurrentEntryXml(value); } catch (EngineException e) { throw new IPWorksOdataException(e); } }
    }

    // The schema read by GetSchema: the entity sets, and for the selected one the properties and
    // navigation properties (associations) of its entity type. An entity set whose type the schema
    // lacks fails with error 903.
    private T S<T>(Func<T> get) { try { return get(); } catch (EngineException e) { throw new IPWorksOdataException(e); } }
    private void S(Action set) { try { set(); } catch (EngineException e) { throw new IPWorksOdataException(e); } }

    [Browsable(false)] public int SchemaEntityCount { get { return obj.GetEntitySetCount(); } }
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public int SchemaEntityIndex { get { return obj.GetEntitySetIndex(); } set { S(() => obj.SetEntitySetIndex(value)); } }
    [Browsable(false)] public string SchemaEntityName { get { EntitySet s = obj.GetCurrentEntitySet(); return s == null ? "" : s.GetName(); } }
    /// <summary>The set's entity type, as "Namespace.Name".</summary>
    [Browsable(false)] public string SchemaEntityType { get { EntitySet s = obj.GetCurrentEntitySet(); return s == null ? "" : s.GetEntityType(); } }
    /// <summary>The key property names of the set's entity type, comma-separated.</summary>
    [Browsable(false)] public string SchemaEntityKeys { get { return S(() => { string[] k = obj.GetCurrentEntityKeys(); return k == null ? "" : String.Join(",", k); }); } }

    [Browsable(false)] public int SchemaPropertyCount { get { return S(() => obj.GetPropertyCount()); } }
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public int SchemaPropertyIndex { get { return obj.GetPropertyIndex(); } set { S(() => obj.SetPropertyIndex(value)); } }
    private EdmProperty P() { return S(() => obj.GetCurrentProperty()) ?? new EdmProperty(); }
    [Browsable(false)] public string SchemaPropertyName { get { return P().GetName(); } }
    [Browsable(false)] public string SchemaPropertyType { get { return P().GetEdmType(); } }
    [Browsable(false)] public bool SchemaPropertyNullable { get { return P().IsNullable(); } }
    /// <summary>Whether the type is not an "Edm." one, i.e. a complex type the SchemaTypeField properties describe.</summary>
    [Browsable(false)] public bool SchemaPropertyIsComplexType { get { return !P().IsPrimitive(); } }
    /// <summary>The property element's attributes as name="value" pairs.</summary>
    [Browsable(false)] public string SchemaPropertyAttributes { get { return P().GetAttributeText(); } }

    // The fields of the complex type of the selected property.
    [Browsable(false)] public int SchemaTypeFieldCount { get { return obj.GetComplexPropertyCount(); } }
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public int SchemaTypeFieldIndex { get { return obj.GetComplexPropertyIndex(); } set { S(() => obj.SetComplexPropertyIndex(value)); } }
    private EdmProperty F() { return obj.GetCurrentComplexProperty() ?? new EdmProperty(); }
    [Browsable(false)] public string SchemaTypeFieldName { get { return F().GetName(); } }
    [Browsable(false)] public string SchemaTypeFieldType { get { return F().GetEdmType(); } }
    [Browsable(false)] public bool SchemaTypeFieldNullable { get { return F().IsNullable(); } }

    [Browsable(false)] public int SchemaAssociationCount { get { return S(() => obj.GetAssociationCount()); } }
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public int SchemaAssociationIndex { get { return obj.GetAssociationIndex(); } set { S(() => obj.SetAssociationIndex(value)); } }
    private NavigationProperty A() { return S(() => obj.GetCurrentAssociation()) ?? new NavigationProperty(); }
    /// <summary>The navigation property's name, which ResourcePath follows, e.g. "Products(1)/Category".</summary>
    [Browsable(false)] public string SchemaAssociationName { get { return A().GetName(); } }
    [Browsable(false)] public string SchemaAssociationRelationship { get { return A().GetRelationship(); } }
    [Browsable(false)] public string SchemaAssociationFromRole { get { return A().GetFromRole(); } }
    [Browsable(false)] public string SchemaAssociationToRole { get { return A().GetToRole(); } }
    // The entity types (without namespace) and multiplicities of the two ends.
    [Browsable(false)] public string SchemaAssociationFromEntity { get { return A().GetToType(); } }
    [Browsable(false)] public string SchemaAssociationToEntity { get { return A().GetNavigationName(); } }
    [Browsable(false)] public AssociationMultiplicities SchemaAssociationFromMultiplicity { get { return (AssociationMultiplicities) A().GetFromMultiplicity(); } }
    [Browsable(false)] public AssociationMultiplicities SchemaAssociationToMultiplicity { get { return (AssociationMultiplicities) A().GetOrdinal(); } }
    /// <summary>daCascade when either end deletes on cascade.</summary>
    [Browsable(false)] public AssociationDeleteActions SchemaAssociationDeleteAction { get { return (AssociationDeleteActions) A().GetToMultiplicity(); } }

    // The parsed response, browsed by XPath.
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string XPath { get { return obj.GetReaderCurrentPath(); } set { S(() => obj.NavigateReader(value)); } }
    [Browsable(false)] public XMLAttributeList XAttributes { get { return new XMLAttributeList(obj.GetReaderItems(), true); } }
    [Browsable(false)] public XMLElementList XChildren { get { return new XMLElementList(obj.GetReaderAttributes(), true); } }
    [Browsable(false)] public string XElement { get { return obj.GetReaderNamespace(); } }
    [Browsable(false)] public string XNamespace { get { return obj.GetReaderName(); } }
    [Browsable(false)] public string XParent { get { return obj.GetReaderPath(); } }
    [Browsable(false)] public string XPrefix { get { return obj.GetReaderValue(); } }
    [Browsable(false)] public string XSubTree { get { return obj.GetReaderText(); } }
    [Browsable(false)] public string XText { get { return obj.GetReaderContent(); } }

    #endregion Properties

    #region Methods

    private void Check() {
      if (!rtk_pass) { LicenseHelper.L(81, typeof(Odata), rtk); rtk_pass = true; }
    }

    public void AddCookie(string cookieName, string cookieValue) {
      Check();
      S(() => obj.E(cookieName, cookieValue));
    }

    public string Config(string configurationString) {
      Check();
      if (configurationString == "NodeID") return NodeIdProvider.GetNodeId();
      return S(() => obj.Config(configurationString));
    }

    /// <summary>Posts the current entry (after EntryIndex = -1, the new one) to ResourcePath.</summary>
    public void CreateEntry() {
      Check();
      S(() => obj.CreateEntry());
    }

    /// <summary>Sends postData to url with the given HTTP method (GET, POST, PUT, MERGE, DELETE ...) and parses the reply.</summary>
    public void CustomRequest(string HTTPMethod, string URL, string postData) {
      Check();
      S(() => obj.SendWithMethod(HTTPMethod, URL, postData));
    }

    /// <summary>Deletes the entry at ResourcePath (the current entry's edit link) and drops it from the entries.</summary>
    public void DeleteEntry() {
      Check();
      S(() => obj.DeleteEntry());
    }

    public void DoEvents() {
      Check();
      S(() => obj.DoEvents());
    }

    /// <summary>The value of an entry property, e.g. "Name", "entry[2]/content/properties/Name".</summary>
    public string GetEntryProperty(string XPath) {
      Check();
      return S(() => obj.GetPropertyValue(XPath));
    }

    /// <summary>Reads the service's $metadata into the Schema properties.</summary>
    public void GetSchema() {
      Check();
      S(() => obj.LoadSchema());
    }

    public bool HasXPath(string XPath) {
      Check();
      return S(() => obj.HasReaderAttribute(XPath));
    }

    public void Interrupt() {
      Check();
      S(() => obj.Interrupt());
    }

    /// <summary>Gets ResourcePath with the Query options and reads the returned feed or entry.</summary>
    public void QueryService() {
      Check();
      S(() => obj.ExecuteQuery());
    }

    public void Reset() {
      Check();
      S(() => obj.Reset());
    }

    public void SelectSchemaEntity(string entityName) {
      Check();
      S(() => obj.SelectEntitySet(entityName));
    }

    public void SelectSchemaProperty(string propertyName) {
      Check();
      S(() => obj.SelectProperty(propertyName));
    }

    public void SelectSchemaType(string typeName) {
      Check();
      S(() => obj.SelectComplexType(typeName));
    }

    /// <summary>Sets an entry property locally, e.g. "Name" or, for a new entry, "entry/properties/Name".</summary>
    public void SetEntryProperty(string XPath, string value) {
      Check();
      S(() => obj.SetPropertyValue(XPath, value));
    }

    /// <summary>Puts the current entry to ResourcePath, with its ETag as If-Match.</summary>
    public void UpdateEntry() {
      Check();
      S(() => obj.UpdateEntry());
    }

    /// <summary>Puts one property's new value to ResourcePath (e.g. "Products(1)/Name"); XPath points at it in the response.</summary>
    public void UpdateProperty(string XPath, string value) {
      Check();
      S(() => obj.SaveEntryXml(XPath, value));
    }

    #endregion Methods
  }
}
