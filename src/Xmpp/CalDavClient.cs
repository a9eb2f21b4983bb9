/*
 * Acts as a CalDAV client on top of WebDavResource. It builds XML request bodies for MKCALENDAR,
 * calendar-query and free-busy-query REPORTs, writes iCalendar text for PUT, and reads iCalendar
 * responses back into the event fields. ConvertToXml first rewrites incoming iCalendar text as
 * XML. ParseCalendar and ParseEvent then read that XML by XPath, fill the fields through the
 * public setters, and report each component through FireEventDetails. The fields describe one
 * current event, which ResetEvent clears before each fetch. eventText caches the last fetched or
 * imported text, and the saved* snapshots let PutCalendar and ExportCalendar reuse that text
 * unchanged until something is edited. Status and transfer callbacks from the base class go to the
 * owner only when it implements ICalendarEvents.
 */
using System;
using System.Text;

namespace Xmpp {
  internal sealed class CalDavClient : WebDavResource
  {
    private string serverProductId;
    private string serverVersion;
    private string productId;
    private string displayName;
    private string descriptionLanguage;
    private string maxDateTime;
    private string minDateTime;
    private string calendarContentType;
    private string version;
    /// <summary>
    /// Raw text of the latest response body or imported event; ParseCalendar in mode 1 passes it to
    /// FireEventDetails as the event data unless debugTrace is on.
    /// </summary>
    private string calendarData;
    private bool expandRecurringEvents;
    private string attendees;
    private string categories;
    private string eventClass;
    private string completed;
    private string created;
    private string description;
    private string dtEnd;
    private string lastModified;
    private string location;
    private string organizer;
    private string statusCode;
    /// <summary>
    /// Holds the href of the current multistatus response, but ParseEvent overwrites it with the
    /// event's URL property, and WriteEvent writes it back out as URL.
    /// </summary>
    private string statusPath;
    private string etag;
    private string dtStart;
    private string status;
    private string summary;
    private string dtStamp;
    private string transp;
    private string uid;
    private string duration;
    private string dueDate;
    /// <summary>
    /// Stays null when the owner does not implement ICalendarEvents; every Fire and On method
    /// checks it, so events are then dropped without error.
    /// </summary>
    private ICalendarEvents calendarEvents = null;
    private ValueMirror lockMirror = new ValueMirror();
    /// <summary>
    /// Query settings read by the builders: GetLocation and GetDescription give the time-range
    /// start and end, GetEnd and GetSummary the recurrence range, GetUid and GetStart the alarm
    /// range, GetUrl the UID match, and GetCategories the extra property filters.
    /// </summary>
    private EventRecord reportFilter = new EventRecord();
    private VTimeZone timeZones = new VTimeZone();
    /// <summary>
    /// The saved* fields are snapshots taken by SaveEventState; IsEventStateCurrent compares the
    /// live values against them, and ClearEventState sets them all to null.
    /// </summary>
    private VTimeZone savedTimeZones = new VTimeZone();
    /// <summary>
    /// alarms holds AlarmComponent items, exposed through GetParaAttachments, and freeBusy holds
    /// StringPair2 pairs of FBTYPE and period collected from responses.
    /// </summary>
    private ObjectList alarms = new ObjectList();
    private ObjectList freeBusy = new ObjectList();
    /// <summary>
    /// ParameterPair items added by SetAddCustomProperty; ResetEvent leaves this list alone, so
    /// custom properties carry over into every later PUT until the list is replaced.
    /// </summary>
    private ObjectList customProperties = new ObjectList();
    private ObjectList savedAlarms = new ObjectList();
    private ObjectList savedFreeBusy = new ObjectList();
    private ObjectList savedCustomProperties = new ObjectList();
    /// <summary>
    /// Limits for the MKCALENDAR body; each is written only when greater than zero, and Initialize
    /// sets all three to zero.
    /// </summary>
    private int maxInstances = 0;
    private int maxAttendeesPerInstance = 0;
    private int maxResourceSize = 0;
    private int eventType = 0;
    private int sequence = 0;
    private int priority = 0;
    /// <summary>
    /// Cached calendar text of the current event; empty means there is no cache. Every event setter
    /// except SetEtag empties it, so any edit forces the text to be rebuilt.
    /// </summary>
    private string eventText = "";
    /// <summary>
    /// Collects one calendar across the StartCalendar, BuildEvent and EndCalendar options handled
    /// by GetConfigValue.
    /// </summary>
    private CalWriter calendarBuilder = new CalWriter();
    /// <summary>
    /// Its fields carry the recurrence properties: Street is RDATE, City the comma list of EXDATE
    /// values, Phone their parameters, Region EXRULE, PostalCode RECURRENCE-ID and Country RRULE.
    /// </summary>
    private PostalAddress recurrence = new PostalAddress();
    private PostalAddress savedRecurrence = new PostalAddress();
    /// <summary>
    /// When true, ParseCalendar sends the converted XML to OnTransfer, and each component's own XML
    /// becomes the data reported for it.
    /// </summary>
    internal bool debugTrace = false;

    /// <summary>
    /// An EngineException from Initialize is caught, so the constructor still returns, leaving
    /// whatever state Initialize had reached.
    /// </summary>
    public CalDavClient(object owner, object seObj) : base(owner, seObj) 
    { 
      // The owner is stored as the event sink only if it implements ICalendarEvents; any other
      // owner simply gets no calendar callbacks.
      if (owner is ICalendarEvents) calendarEvents = (ICalendarEvents)owner;
      try {
        this.Initialize();
      } catch (EngineException) {
      }
    }
  
    public void FireFreeBusy(string FBType, string Period)
    {
      if (calendarEvents != null) calendarEvents.FireFreeBusy(FBType, Period);
    }
  
    public void FireEventDetails(string Href, string Status, string ETag, string EventData)
    {
      if (calendarEvents != null) calendarEvents.FireEventDetails(Href, Status, ETag, EventData);
    }
  
    public override void FireError(int ErrorCode, string Description)
    {
      if (calendarEvents != null) calendarEvents.FireError(ErrorCode, Description);
    }
  
    public override void OnTransfer(int Direction, long BytesTransferred, byte[] Text)
    {
      // Forwards the transfer to the owner first, then lets the base class handle it as well.
      if (calendarEvents != null) calendarEvents.FireTransfer(Direction, BytesTransferred, je[Direction].M(BytesTransferred), Text);
      base.OnTransfer(Direction, BytesTransferred, Text);
    }
  
    public override void OnConnectionStatus(string ConnectionEvent, int StatusCode, string Description, string Connection)
    {
      if (calendarEvents != null) calendarEvents.FireConnectionStatus(ConnectionEvent, StatusCode, Description);
    }
  
    public override void OnConnected(int StatusCode, string Description)
    {
      if (calendarEvents != null) calendarEvents.FireConnected(StatusCode, Description);
    }
  
    public override void OnHeader(string Field, string Value)
    {
      // Forwards the header only when calendarEvents is set and o is null; in every other case it
      // is not passed on.
      if (!(calendarEvents == null || this.o != null)) calendarEvents.FireHeader(Field, Value);
    }
  
    public override void OnRedirect(string Location, bool [] Accept)
    {
      if (calendarEvents != null) calendarEvents.FireRedirect(Location, Accept);
    }
  
    public override void OnStatus(string HTTPVersion, int StatusCode, string Description)
    {
      if (calendarEvents != null) calendarEvents.FireStatus(HTTPVersion, StatusCode, Description);
    }
  
    public override void OnStartTransfer(int Direction)
    {
      if (calendarEvents != null) calendarEvents.FireStartTransfer(Direction);
    }

    public override void OnEndTransfer(int Direction)
    {
      if (calendarEvents != null) calendarEvents.FireEndTransfer(Direction);
    }

    public override void OnSetCookie(string Name, string Value, string Expires, string Domain, string Path, bool Secure)
    {
      // Uses the same condition as OnHeader: the cookie reaches the owner only when calendarEvents
      // is set and o is null.
      if (!(calendarEvents == null || this.o != null)) calendarEvents.FireSetCookie(Name, Value, Expires, Domain, Path, Secure);
    }
  
    public override void OnDisconnected(int StatusCode, string Description)
    {
      // The base class runs before the owner is told, so the owner's handler sees the state after
      // the base has processed the disconnect.
      base.OnDisconnected(StatusCode, Description);
      if (calendarEvents != null) {
        calendarEvents.FireDisconnected(StatusCode, Description);
      }
    }
    /// <summary>
    /// Makes sure the lock mirror exists and is attached to this client before each request,
    /// because SetLockMirror can replace it with null or with a mirror bound to another target.
    /// </summary>
    private void AttachLockMirror()
    {
      if (lockMirror == null) lockMirror = new ValueMirror();
      if (lockMirror.GetTarget() != this) lockMirror.Attach(this);
    }

    public ValueMirror GetLockMirror() {return lockMirror;}
    public EventRecord GetParaReportFilter() {return reportFilter;}
    public PostalAddress GetParaRecurrenceProperties() {return recurrence;}
    public VTimeZone GetParaTimeZones() {return timeZones;}
    public ObjectList GetParaAttachments() {return alarms;}
    public ObjectList GetParaCustomProperties() {return customProperties;}
    public ObjectList GetParaFreeBusyProperties() {return freeBusy;}
    /// <summary>
    /// May store null or a mirror bound elsewhere; AttachLockMirror repairs both cases before the
    /// next request.
    /// </summary>
    public void SetLockMirror(ValueMirror val) {lockMirror=val;}
    public void SetParaReportFilter(EventRecord val) {reportFilter=val;}
    public void SetParaRecurrenceProperties(PostalAddress val) {recurrence=val;}
    public void SetParaTimeZones(VTimeZone val) {timeZones=val;}
    public string GetDisplayName() {return displayName;}
    public string GetProductId() {return productId;}
    public void SetDisplayName(string DisplayName ) {
    displayName = DisplayName;}
    /// <summary>
    /// Codes map as 0 VEVENT, 1 VTODO, 2 VJOURNAL and 3 VFREEBUSY, as WriteEvent and ParseEvent use
    /// them; a negative value or 4 and above raises error 222.
    /// </summary>
    public void SetEventType(int EventType ) {if (EventType < 0 || EventType >= 4) throw new EngineException(222, "Invalid value for EventType.");
    // Emptying eventText makes IsEventStateCurrent report false, so PutCalendar and ExportCalendar
    // rebuild the text. This happens even when the new value equals the old one.
    eventText = "";
    eventType = EventType;}
    public void SetPriority(int Priority ) {
    eventText = "";
    priority = Priority;}
    public void SetSequence(int Sequence ) {
    eventText = "";
    sequence = Sequence;}
    public void SetAttendees(string Attendees ) {
    eventText = "";
    attendees = Attendees;}
    public void SetCategories(string Categories ) {
    eventText = "";
    categories = Categories;}
    public void SetClass(string Class ) {
    eventText = "";
    eventClass = Class;}
    public void SetCompleted(string Completed ) {
    eventText = "";
    completed = Completed;}
    public void SetCreated(string Created ) {
    eventText = "";
    created = Created;}
    public void SetDescription(string Description ) {
    eventText = "";
    description = Description;}
    public void SetDuration(string Duration ) {
    eventText = "";
    duration = Duration;}
    public void SetDueDate(string Due ) {
    eventText = "";
    dueDate = Due;}
    public void SetDtEnd(string DtEnd ) {
    eventText = "";
    dtEnd = DtEnd;}
    public void SetLastModified(string LastModified ) {
    eventText = "";
    lastModified = LastModified;}
    public void SetLocation(string Location ) {
    eventText = "";
    location = Location;}
    public void SetOrganizer(string Organizer ) {
    eventText = "";
    organizer = Organizer;}
    public void SetDtStart(string DtStart ) {
    eventText = "";
    dtStart = DtStart;}
    public void SetStatus(string Status ) {
    eventText = "";
    status = Status;}
    public void SetSummary(string Summary ) {
    eventText = "";
    summary = Summary;}
    public void SetDtStamp(string DtStamp ) {
    eventText = "";
    dtStamp = DtStamp;}
    public void SetTransp(string Transp ) {
    eventText = "";
    transp = Transp;}
    public void SetUid(string Uid ) {
    eventText = "";
    uid = Uid;}
    /// <summary>
    /// SetEtag leaves eventText alone because the ETag is not part of the calendar text being
    /// cached.
    /// </summary>
    public void SetEtag(string ETag ) {
    etag = ETag;}
    public int GetEventType() {return eventType;}
    public int GetPriority() {return priority;}
    public int GetSequence() {return sequence;}
    public string GetStatusPath() {return statusPath;}
    public string GetStatusCode() {return statusCode;}
    public string GetAttendees() {return attendees;}
    public string GetCategories() {return categories;}
    public string GetClass() {return eventClass;}
    public string GetCompleted() {return completed;}
    public string GetCreated() {return created;}
    public string GetDescription() {return description;}
    public string GetDuration() {return duration;}
    public string GetDueDate() {return dueDate;}
    public string GetDtEnd() {return dtEnd;}
    public string GetLastModified() {return lastModified;}
    public string GetLocation() {return location;}
    public string GetOrganizer() {return organizer;}
    public string GetDtStart() {return dtStart;}
    public string GetStatus() {return status;}
    public string GetSummary() {return summary;}
    public string GetDtStamp() {return dtStamp;}
    public string GetTransp() {return transp;}
    public string GetUid() {return uid;}
    public string GetEtag() {return etag;}
    /// <summary>
    /// Clears only the response fields and keeps the event fields, because BuildMkCalendarBody
    /// reads the display name, description and time zones from them.
    /// </summary>
    public void MkCalendar(string URL) {AttachLockMirror();
    ResetResponseState();
    SendDavRequest(URL, "MKCALENDAR", BuildMkCalendarBody());
}
    /// <summary>
    /// Sends the current event. The request body is either the cached text or a freshly built
    /// calendar, and afterwards the new ETag is read back.
    /// </summary>
    public void PutCalendar(string DestURL) {AttachLockMirror();
    ResetResponseState();
    PrepareRequest();
    SetRequestContentType("text/calendar");
    SendText(CreateRequestBuilder().ToString());
    // When nothing has changed since the last GetCalendar, ImportCalendar or ExportCalendar, the
    // cached text is sent byte for byte. Otherwise BuildCalendar writes it again without a METHOD
    // line. The check also drops stale snapshots as a side effect.
    if (IsEventStateCurrent())
      SetPostData(BufferUtil.ToBytes(eventText));
    else
      SetPostData(BufferUtil.ToBytes(BuildCalendar()));
    SetUrl(DestURL);
    DoRequest(5);
    // Updates GetEtag from the ETag response header; without that header the ETag becomes empty.
    UpdateEtag();
}
    public void GetCalendar(string ResourceURL) {AttachLockMirror();
    // ResetEvent runs first so that fields from an earlier event cannot leak into the one being
    // fetched.
    ResetEvent();
    this.PutResource(ResourceURL);
    this.calendarData = BufferUtil.ToText(GetResponseBody());
    // Mode 1 reports every component found in the body through FireEventDetails.
    ParseCalendar(this.calendarData, 1);
    // Must follow the parse, because the setters called by ParseEvent empty eventText; saving last
    // makes the fetched text the valid cache for a later unchanged PutCalendar.
    SaveEventState(BufferUtil.ToText(GetResponseBody()));
}
    public void Options(string DestURL) {AttachLockMirror();
    ResetEvent();
    PrepareRequest();
    SetUrl(DestURL);
    SetVerb("OPTIONS");
    SendText(CreateRequestBuilder().ToString());
    try {
      // The verb is cleared in finally, so a failed OPTIONS request does not leave later requests
      // using OPTIONS.
      DoRequest(1);
    }
    finally {
      SetVerb("");
    }
}
    public void CalendarQuery(string URL) {AttachLockMirror();
    ResetEvent();
    SendDavRequest(URL, "REPORT", BuildCalendarQueryBody());
    // Each response element in the multistatus body becomes one or more FireEventDetails calls;
    // see ParseCalendarQueryResponse.
    ParseCalendarQueryResponse();
}
    public void FreeBusyQuery(string URL) {AttachLockMirror();
    ResetEvent();
    // Requires a reportFilter whose GetLocation value is non-empty, because BuildFreeBusyQueryBody
    // uses that value as the time-range start; otherwise error 704 is raised before any request is
    // sent.
    if (!(reportFilter == null ? false : !(reportFilter.GetLocation().Length == 0))) {
      throw new EngineException(704, "You must set a ReportFilter.StartDate before requesting a Free/Busy report.");
    }
    SendDavRequest(URL, "REPORT", BuildFreeBusyQueryBody());
    this.calendarData = BufferUtil.ToText(GetResponseBody());
    // Mode 0 reads only the first component; ParseEvent reports each FREEBUSY period through
    // FireFreeBusy along the way.
    this.ParseCalendar(this.calendarData);
    UpdateEtag();
    // One details event covers the whole response; the status comes from the status line and the
    // ETag from the response header.
    FireEventDetails(base.S(), GetStatusLine(), GetEtag(), this.calendarData);
}
    public void SetSetProperty(string Name, string Value) {AttachLockMirror();
    E(Name, Value);
}
    public void SetParseEventProperty(string Name, string Value) {AttachLockMirror();
    this.MoveResource(Name, Value);
}
    /// <summary>
    /// The XML content type is set before delegating to UnlockResource; PostXmlResponse does the
    /// same before calling LockResource.
    /// </summary>
    public void PostXmlRequest(string DestURL) {SetRequestContentType("text/xml; charset=\"utf-8\"");
    AttachLockMirror();
    UnlockResource(DestURL);
}
    public void PostXmlResponse(string DestURL) {SetRequestContentType("text/xml; charset=\"utf-8\"");
    AttachLockMirror();
    LockResource(DestURL);
}
    public void SendRequest(string URL) {AttachLockMirror();
    DeleteResource(URL);
    // After the delete, the ETag reflects the ETag header of the response, or becomes empty if
    // there is none.
    UpdateEtag();
}
    public string ExportCalendar() {string beginTag;
    int beginIndex;
    string withMethod;
    bool isCurrent = IsEventStateCurrent();
    if (isCurrent){
      // Looks for the text "METHOD:" anywhere in the cached text; if it appears anywhere, the text
      // is returned unchanged.
      bool noMethod = eventText.IndexOf("METHOD:") == -1;
      if (noMethod){
        beginTag = "BEGIN:VCALENDAR";
        beginIndex = eventText.IndexOf(beginTag);
        if (beginIndex == -1)
          throw new EngineException(704, "Unable to export this calendar. Missing BEGIN:VCALENDAR.");

        // The method line is inserted right after the first BEGIN:VCALENDAR, so
        // "BEGIN:VCALENDAR\r\nVERSION:2.0..." becomes
        // "BEGIN:VCALENDAR\r\nMETHOD:REQUEST\r\nVERSION:2.0...".
        withMethod = BufferUtil.Substring(eventText, 0, beginIndex + beginTag.Length);
        withMethod += "\r\nMETHOD:REQUEST";
        withMethod += BufferUtil.Substring(eventText, beginIndex + beginTag.Length);
        // Saving the changed text keeps the cache valid, so later exports and PutCalendar reuse it
        // and the line is not inserted twice.
        SaveEventState(withMethod);
      }
      return eventText;
    }
    else {
      // With a stale or empty cache, the calendar is built with METHOD:REQUEST; the result is
      // stored in calendarData but not cached in eventText.
      this.calendarData = BuildCalendar(true);
      return this.calendarData;
    }
}
    /// <summary>
    /// Unlike GetCalendar, this does not call ResetEvent. ParseEvent overwrites the scalar fields
    /// it reads, while custom properties stay as they were and new free/busy entries are appended
    /// to the existing list.
    /// </summary>
    public void ImportCalendar(string Event) {
    this.calendarData = Event;
    // Mode 1 fires FireEventDetails for each component, using whatever status and ETag the last
    // response left behind.
    ParseCalendar(Event, 1);
    // Saved after parsing for the same reason as in GetCalendar: the setters used while parsing
    // empty eventText.
    SaveEventState(Event);
}
    /// <summary>
    /// Empties the cache like the other setters, then appends the pair; duplicate names are kept,
    /// and WriteEvent writes them in insertion order after the alarms.
    /// </summary>
    public void SetAddCustomProperty(string Name, string Value) {
    eventText = "";
    if (customProperties == null)
      customProperties = new ObjectList();
    customProperties.Add(new ParameterPair(Name, Value));
}
    public void Initialize() {
    // Base state is reset first, then the response and event fields, so later defaults are not
    // overwritten by those resets.
    ResetState();
    SetHttpKeepAlive(true);
    ResetResponseState();
    ResetEvent();
    reportFilter = new EventRecord();
    // Registers the D and C prefixes; EnsureDavNamespace adds these same bindings again if they
    // are missing from the list.
    AddNamespace("D", "DAV:");
    AddNamespace("C", "urn:ietf:params:xml:ns:caldav");
    maxInstances = 0;
    maxAttendeesPerInstance = 0;
    maxResourceSize = 0;
    displayName = "";
    descriptionLanguage = "";
    maxDateTime = "";
    minDateTime = "";
    // These defaults feed the MKCALENDAR supported-calendar-data element and the VERSION line of
    // every built calendar.
    calendarContentType = "text/calendar";
    version = "2.0";
    productId = "/Example Vendor IPWorks CALDAV/S Component - www.vendor.example";
    this.expandRecurringEvents = false;
    if (calendarBuilder == null) calendarBuilder = new CalWriter();
    // Runs calendarBuilder.x() so the builder starts out the same way as when StartCalendar is
    // queried.
    calendarBuilder.x();
    SetMaxBodyLength(0L);
}
    /// <summary>
    /// Clears per-response results. freeBusy is replaced with a new list, so a list obtained
    /// earlier from GetParaFreeBusyProperties no longer tracks the client.
    /// </summary>
    private void ResetResponseState() {
    string empty = "";
    statusCode = empty;
    statusPath = empty;
    calendarData = empty;
    etag = empty;
    freeBusy = new ObjectList();
    serverProductId = "";
    serverVersion = "";
}
    /// <summary>
    /// Clears the event fields, alarms, time zones and recurrence, and empties the cache. It does
    /// not touch customProperties, reportFilter, the saved snapshots or debugTrace, and it ends by
    /// resetting the response fields too.
    /// </summary>
    private void ResetEvent() {
    serverProductId = "";
    serverVersion = "";
    eventText = "";
    freeBusy = new ObjectList();
    alarms = new ObjectList();
    timeZones = new VTimeZone();
    version = "2.0";
    serverProductId = "";
    attendees = "";
    categories = "";
    eventClass = "";
    completed = "";
    created = "";
    description = "";
    dueDate = "";
    dtEnd = "";
    lastModified = "";
    location = "";
    organizer = "";
    recurrence = new PostalAddress();
    dtStart = "";
    status = "";
    summary = "";
    dtStamp = "";
    transp = "";
    uid = "";
    duration = "";
    eventType = 0;
    sequence = 0;
    priority = 0;
    ResetResponseState();
}
    /// <summary>
    /// Builds the MKCALENDAR XML from the current display name, description, time zones and limits,
    /// using whichever prefixes are bound to the DAV and CalDAV namespaces.
    /// </summary>
    private string BuildMkCalendarBody() {
    CalWriter body = new CalWriter();
    string davPrefix = GetNamespacePrefix();
    string calPrefix = GetCalDavPrefix();
    body.d("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
    body.d("\r\n<" + calPrefix + "mkcalendar" + BuildNamespaceDeclarations() + ">\r\n");
    body.d("<" + davPrefix + "set>\r\n<" + davPrefix + "prop>\r\n");
    if (this.GetDisplayName().Length > 0) WriteElement(body, davPrefix, "displayname", this.GetDisplayName());
    if (GetDescription().Length > 0) {
      // The description's language defaults to "en", giving xml:lang="en" unless
      // descriptionLanguage holds another tag.
      string langAttribute = "xml:lang=\"" + (descriptionLanguage.Length == 0 ? "en" : descriptionLanguage) + "\"";
      WriteElement(body, calPrefix, "calendar-description", GetDescription(), langAttribute);
    }
    // The time zones are wrapped in CDATA as a minimal VCALENDAR with PRODID and VERSION, so the
    // property carries a complete iCalendar object.
    if (timeZones.HasData()) {
      body.d("<" + calPrefix + "calendar-timezone><![CDATA[");
      WriteProperty(body, "BEGIN", "VCALENDAR");
      WriteProperty(body, "PRODID", GetProductId());
      WriteProperty(body, "VERSION", version);
      body.d(timeZones.Build());
      WriteProperty(body, "END", "VCALENDAR");
      body.d("]]></" + calPrefix + "calendar-timezone>\r\n");
    }
    // With the default values this writes <C:supported-calendar-data> holding <C:calendar-data
    // version="2.0" content-type="text/calendar"/>; an empty content type leaves the element out.
    if (calendarContentType.Length > 0) {
      string dataAttributes = "version=\"" + version + "\" content-type=\"" + calendarContentType + "\"";
      body.d("<" + calPrefix + "supported-calendar-data>\r\n");
      WriteElement(body, calPrefix, "calendar-data", "", dataAttributes);
      body.d("</" + calPrefix + "supported-calendar-data>\r\n");
    }
    if (maxInstances > 0) WriteElement(body, calPrefix, "max-instances", maxInstances);
    if (maxResourceSize > 0) WriteElement(body, calPrefix, "max-resource-size", maxResourceSize);
    if (maxAttendeesPerInstance > 0) WriteElement(body, calPrefix, "max-attendees-per-instance", maxAttendeesPerInstance);
    if (maxDateTime.Length > 0) WriteElement(body, calPrefix, "max-date-time", maxDateTime);
    if (minDateTime.Length > 0) WriteElement(body, calPrefix, "min-date-time", minDateTime);
    body.d("</" + davPrefix + "prop>\r\n</" + davPrefix + "set>\r\n</" + calPrefix + "mkcalendar>\r\n");
    return body.h();
}
    /// <summary>
    /// Builds the calendar-query REPORT body. The prop section depends on the filter's event type
    /// and date ranges, and the filter section nests comp-filters with optional time range, alarm
    /// range, UID and property matches.
    /// </summary>
    private string BuildCalendarQueryBody() {
    CalWriter body = new CalWriter();
    string davPrefix = GetNamespacePrefix();
    string calPrefix = GetCalDavPrefix();
    body.d("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<" + calPrefix + "calendar-query" + BuildNamespaceDeclarations() + ">\r\n");
    WriteStartElement(body, davPrefix, "prop");
    // A null reportFilter is replaced with a fresh one, so all the getter calls below have an
    // object to read.
    if (reportFilter == null) reportFilter = new EventRecord();
    string rangeStart = reportFilter.GetLocation();
    string rangeEnd = reportFilter.GetDescription();
    string recurrenceStart = reportFilter.GetEnd();
    string recurrenceEnd = reportFilter.GetSummary();
    string alarmStart = reportFilter.GetUid();
    string alarmEnd = reportFilter.GetStart();
    // Free/busy queries with calendar data enabled and a time range ask the server to limit the
    // returned free/busy set to that range.
    if (reportFilter.GetEventType() == 3 && reportFilter.IsEnabled() && (rangeStart.Length > 0 || rangeEnd.Length > 0)) {
      WriteStartElement(body, calPrefix, "calendar-data");
      WriteTimeRange(body, calPrefix, "limit-freebusy-set", rangeStart, rangeEnd);
      WriteEndElement(body, calPrefix, "calendar-data");
    }
    else if (recurrenceStart.Length > 0 || recurrenceEnd.Length > 0) {
      // Filtering by recurrence dates needs calendar data in the response, so IsEnabled must be
      // true; otherwise error 704 is raised.
      if (!reportFilter.IsEnabled()) throw new EngineException(704, "The ReturnCalendarData field must be true when filtering by Recurrence dates.");
      WriteStartElement(body, calPrefix, "calendar-data");
      // expandRecurringEvents, set through the ExpandRecurringEvents option, chooses between
      // expanding the instances and limiting the recurrence set.
      WriteTimeRange(body, calPrefix, this.expandRecurringEvents ? "expand" : "limit-recurrence-set", recurrenceStart, recurrenceEnd);
      WriteEndElement(body, calPrefix, "calendar-data");
    }
    else {
      // With no special range, only the ETag is requested, plus calendar-data when IsEnabled is
      // true.
      WriteElement(body, davPrefix, "getetag", "");
      if (reportFilter.IsEnabled()) {
        WriteElement(body, calPrefix, "calendar-data", "");
      }
    }
    WriteEndElement(body, davPrefix, "prop");
    WriteStartElement(body, calPrefix, "filter");
    WriteStartElement(body, calPrefix, "comp-filter", "name=\"VCALENDAR\"");
    // Event type 4 leaves out the inner comp-filter, so the following filters apply directly to
    // VCALENDAR; the matching check before the closing tags keeps the element nesting balanced.
    if (reportFilter.GetEventType() != 4) {
      body.d("<" + calPrefix + "comp-filter name=\"");
      switch (reportFilter.GetEventType()) {
        case 0:
          body.d("VEVENT");
          break;
        case 1:
          body.d("VTODO");
          break;
        case 3:
          body.d("VFREEBUSY");
          break;
        case 2:
          body.d("VJOURNAL");
          break;
      }
      body.d("\">\r\n");
    }
    // Placed inside the innermost open comp-filter and left out entirely when both range ends are
    // empty.
    WriteTimeRange(body, calPrefix, "time-range", rangeStart, rangeEnd);
    if (alarmStart.Length > 0 || alarmEnd.Length > 0) {
      WriteStartElement(body, calPrefix, "comp-filter", "name=\"VALARM\"");
      WriteTimeRange(body, calPrefix, "time-range", alarmStart, alarmEnd);
      WriteEndElement(body, calPrefix, "comp-filter");
    }
    if (reportFilter.GetUrl().Length > 0) {
      WriteStartElement(body, calPrefix, "prop-filter", "name=\"UID\"");
      WriteElement(body, calPrefix, "text-match", reportFilter.GetUrl());
      WriteEndElement(body, calPrefix, "prop-filter");
    }
    if (reportFilter.GetCategories().Length > 0) {
      // ParseParameters fills the parallel Keys and Values lists from the categories text, and
      // index i pairs a name with its match text.
      reportFilter.ParseParameters();
      for (int i = 0; i < reportFilter.Keys.Size(); i++) {
        string nameAttribute = "name=\"" + (string)reportFilter.Keys.GetItem(i) + "\"";
        string matchText = (string)reportFilter.Values.GetItem(i);
        // A non-empty value gives a prop-filter containing a text-match; an empty value gives a
        // self-closing prop-filter with only the name.
        if (matchText.Length > 0) {
          WriteStartElement(body, calPrefix, "prop-filter", nameAttribute);
          WriteElement(body, calPrefix, "text-match", matchText);
          WriteEndElement(body, calPrefix, "prop-filter");
        }
        else {
          WriteElement(body, calPrefix, "prop-filter", "", nameAttribute);
        }
      }
    }
    if (reportFilter.GetEventType() != 4) {
      WriteEndElement(body, calPrefix, "comp-filter");
    }
    WriteEndElement(body, calPrefix, "comp-filter");
    WriteEndElement(body, calPrefix, "filter");
    // The GetRecurrence text is inserted after the filter exactly as it is, without escaping.
    body.d(reportFilter.GetRecurrence());
    WriteEndElement(body, calPrefix, "calendar-query");
    return body.h();
}
    /// <summary>
    /// Scans every binding, so the last non-empty prefix other than "C" bound to the CalDAV
    /// namespace wins. Bindings (caldav, "C") and (caldav, "cal") give "cal:"; with no such binding
    /// the result is "C:".
    /// </summary>
    private string GetCalDavPrefix() {
    string prefix = "C:";
    for (int i = 0; i < namespaceDeclarations.Size(); i++) {
      NamespaceBinding binding = (NamespaceBinding)namespaceDeclarations.ItemAt(i);
      if (binding.GetUri().Equals("urn:ietf:params:xml:ns:caldav") && binding.GetPrefix().Length > 0 && !binding.GetPrefix().Equals("C"))
        prefix = binding.GetPrefix() + ":";
    }
    return prefix;
}
    /// <summary>
    /// Same rule for the DAV namespace: the last non-empty prefix other than "D" wins, and
    /// otherwise the result is "D:".
    /// </summary>
    protected internal override string GetNamespacePrefix() {
    string prefix = "D:";
    for (int i = 0; i < namespaceDeclarations.Size(); i++) {
      NamespaceBinding binding = (NamespaceBinding)namespaceDeclarations.ItemAt(i);
      if (binding.GetUri().Equals("DAV:") && binding.GetPrefix().Length > 0 && !binding.GetPrefix().Equals("D"))
        prefix = binding.GetPrefix() + ":";
    }
    return prefix;
}
    /// <summary>
    /// Start "S" with end "E" gives start="S" end="E". End alone gives " end=\"E\"", whose leading
    /// space stops WriteElement from adding another one. With both empty, nothing is written.
    /// </summary>
    private void WriteTimeRange(CalWriter writer, string prefix, string name, string start, string end) {
    if (start.Length == 0 && end.Length == 0) return;
    string attributes = "";
    if (start.Length > 0) attributes = "start=\"" + start + "\"";
    if (end.Length > 0) attributes = attributes + " end=\"" + end + "\"";
    WriteElement(writer, prefix, name, "", attributes);
}
    /// <summary>
    /// Only a time range is written; its start comes from GetLocation, which FreeBusyQuery has
    /// already checked is non-empty.
    /// </summary>
    private string BuildFreeBusyQueryBody() {
    CalWriter body = new CalWriter();
    string calPrefix = GetCalDavPrefix();
    body.d("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
    body.d("\r\n<" + calPrefix + "free-busy-query" + BuildNamespaceDeclarations() + ">\r\n");
    WriteTimeRange(body, calPrefix, "time-range", reportFilter.GetLocation(), reportFilter.GetDescription());
    WriteEndElement(body, calPrefix, "free-busy-query");
    return body.h();
}
    /// <summary>
    /// Adds the D binding for DAV and the C binding for CalDAV when no existing binding uses those
    /// URIs; existing prefixes are never changed.
    /// </summary>
    protected internal override void EnsureDavNamespace() {bool hasDav = false;
    bool hasCalDav = false;
    int index = 0;
    while (index < namespaceDeclarations.Size()) {
      NamespaceBinding binding = (NamespaceBinding)namespaceDeclarations.ItemAt(index);
      bool notMatched = !"DAV:".Equals(binding.GetUri());
      if (!notMatched) hasDav = true;
      notMatched = !"urn:ietf:params:xml:ns:caldav".Equals(binding.GetUri());
      if (!notMatched) hasCalDav = true;
      index = index + 1;
    }
    bool found = hasDav;
    if (!found) namespaceDeclarations.Add(new NamespaceBinding("DAV:", "D"));
    found = hasCalDav;
    if (!found) namespaceDeclarations.Add(new NamespaceBinding("urn:ietf:params:xml:ns:caldav", "C"));
}
    private string BuildCalendar() {
    return BuildCalendar(false);
}
    /// <summary>
    /// Header, one event, then footer; includeMethod adds METHOD:REQUEST for ExportCalendar only.
    /// </summary>
    private string BuildCalendar(bool includeMethod) {
    CalWriter writer = new CalWriter();
    WriteCalendarHeader(writer, includeMethod);
    WriteEvent(writer);
    this.WriteCalendarFooter(writer);
    return writer.h();
}
    private void WriteCalendarHeader(CalWriter writer, bool includeMethod) {
    // recurrence is recreated if null here because WriteEvent reads its fields right after the
    // header is written.
    if (recurrence == null) recurrence = new PostalAddress();
    // As a side effect, building a calendar also sets the request content type to text/calendar.
    SetRequestContentType("text/calendar");
    WriteProperty(writer, "BEGIN", "VCALENDAR");
    WriteProperty(writer, "PRODID", GetProductId());
    WriteProperty(writer, "VERSION", version);
    if (includeMethod) {
      WriteProperty(writer, "METHOD", "REQUEST");
    }
    if (timeZones != null) {
      writer.d(timeZones.Build());
    }
}
    /// <summary>
    /// Writes the current fields as one component chosen by the event type; type 3 raises error 222
    /// because free/busy data cannot be sent.
    /// </summary>
    private void WriteEvent(CalWriter writer) {
    string component = "VEVENT";
    switch (this.GetEventType()) {
      case 0:
        component = "VEVENT";
        break;
      case 2:
        component = "VJOURNAL";
        break;
      case 1:
        component = "VTODO";
        break;
      case 3:
        throw new EngineException(222, "You cannot Put VFREEBUSY events.");
    }
    // WriteProperty skips empty values, so unset text fields produce no line at all.
    WriteProperty(writer, "BEGIN", component);
    WriteProperty(writer, "UID", GetUid());
    WriteProperty(writer, "DTSTAMP", GetDtStamp());
    WriteProperty(writer, "DTSTART", GetDtStart());
    // The comma-separated attendees become one ATTENDEE line each, as WriteListProperty splits
    // them.
    WriteListProperty(writer, "ATTENDEE", this.GetAttendees());
    WriteProperty(writer, "CATEGORIES", this.GetCategories());
    WriteProperty(writer, "CLASS", this.GetClass());
    WriteProperty(writer, "COMPLETED", this.GetCompleted());
    WriteProperty(writer, "CREATED", GetCreated());
    WriteProperty(writer, "DESCRIPTION", GetDescription());
    WriteProperty(writer, "DURATION", GetDuration());
    WriteProperty(writer, "DUE", GetDueDate());
    WriteProperty(writer, "DTEND", GetDtEnd());
    WriteProperty(writer, "LAST-MODIFIED", this.GetLastModified());
    WriteProperty(writer, "LOCATION", this.GetLocation());
    WriteProperty(writer, "ORGANIZER", this.GetOrganizer());
    // PRIORITY and SEQUENCE are integers, so they are always written, as PRIORITY:0 and SEQUENCE:0
    // when unset.
    WriteProperty(writer, "PRIORITY", GetPriority());
    WriteProperty(writer, "RDATE", recurrence.GetStreet());
    // Each EXDATE value is paired by position with a comma-separated parameter from the
    // recurrence's Phone field.
    this.WriteListProperty(writer, "EXDATE", recurrence.GetCity(), recurrence.GetPhone());
    WriteProperty(writer, "EXRULE", recurrence.GetRegion());
    WriteProperty(writer, "RECURRENCE-ID", recurrence.GetPostalCode());
    WriteProperty(writer, "RRULE", recurrence.GetCountry());
    WriteProperty(writer, "SEQUENCE", GetSequence());
    WriteProperty(writer, "STATUS", GetStatus());
    WriteProperty(writer, "SUMMARY", this.GetSummary());
    WriteProperty(writer, "TRANSP", this.GetTransp());
    // statusPath goes out as the URL property, so an href or URL read earlier is sent back with
    // the event.
    WriteProperty(writer, "URL", statusPath);
    if (alarms == null) alarms = new ObjectList();
    if (customProperties == null) customProperties = new ObjectList();
    for (int i = 0; i < alarms.Size(); i++) {
      AlarmComponent alarm = (AlarmComponent)alarms.GetItem(i);
      writer.d(alarm.dB());
    }
    for (int i = 0; i < customProperties.Size(); i++) {
      ParameterPair property = (ParameterPair)customProperties.GetItem(i);
      WriteProperty(writer, property.Q(), property.T(), property.M());
    }
    WriteProperty(writer, "END", component);
}
    private void WriteCalendarFooter(CalWriter writer) {
    WriteProperty(writer, "END", "VCALENDAR");
}
    /// <summary>
    /// Writes a comma list as repeated properties, pairing each value with the parameter at the
    /// same position.
    /// </summary>
    private void WriteListProperty(CalWriter writer, string name, string values) {
    this.WriteListProperty(writer, name, values, "");
}
    /// <summary>
    /// For values "a@x,b@x" and parameters "ROLE=CHAIR", the first pass writes
    /// ATTENDEE;ROLE=CHAIR:a@x, and the second writes ATTENDEE:b@x with no parameters because none
    /// are left.
    /// </summary>
    private void WriteListProperty(CalWriter writer, string name, string values, string parameters) {
    if (values == null || values.Length == 0) return;
    string value = "";
    string parameter = "";
    int valueComma = 0;
    int parameterComma = 0;
    do {
      valueComma = values.IndexOf(",");
      // The loop ends once no comma is found after position 0; the remaining text is then written
      // as the last value together with all remaining parameters.
      if (valueComma > 0) {
        value = BufferUtil.Substring(values, 0, valueComma);
        values = BufferUtil.Substring(values, valueComma + 1);
        parameterComma = parameters.IndexOf(",");
        if (parameterComma >= 0) {
          parameter = BufferUtil.Substring(parameters, 0, parameterComma);
          parameters = BufferUtil.Substring(parameters, parameterComma + 1);
        }
        else {
          parameter = parameters;
          parameters = "";
        }
      }
      else {
        value = values;
        values = "";
        parameter = parameters;
        parameters = "";
      }
      WriteProperty(writer, name, value, parameter);
    } while (valueComma > 0);
}
    private void ParseCalendarQueryResponse() {
    // An empty body is reported through FireError with code 701 instead of an exception, and
    // nothing is parsed.
    if (GetResponseBody().Length == 0) {
      FireError(701, "Calendar is empty.");
      return;
    }
    XPathReader reader = new XPathReader();
    XmlDoc doc = new XmlDoc(calendarEvents, new object());
    doc.SetBuildDom(true);
    doc.SetCacheContent(true);
    doc.R(BufferUtil.ToText(GetResponseBody()));
    doc.SetXPath("/");
    // The root name only has to contain "multistatus", so a prefixed name such as D:multistatus is
    // accepted; anything else raises error 700.
    if (doc.GetElementName().IndexOf("multistatus") == -1) throw new EngineException(700, "Unrecognized response.");
    int responseCount = doc.GetChildCount();
    for (int i = 0; i < responseCount; i++) {
      // Each response starts from cleared fields so values from the previous response do not carry
      // over; the href, status, ETag and data are then read for this index.
      ResetEvent();
      statusPath = reader.r(doc, "/multistatus/[%i]/href", i);
      statusCode = reader.r(doc, "/multistatus/[%i]/propstat/status", i);
      SetEtag(reader.r(doc, "/multistatus/[%i]/propstat/prop/getetag", i));
      this.calendarData = reader.r(doc, "/multistatus/[%i]/propstat/prop/calendar-data", i);
      if (statusCode.Length == 0) {
        // When propstat has no status, the status of the response element itself is used.
        statusCode = reader.r(doc, "/multistatus/[%i]/status", i);
      }
      // Calendar data is parsed and reported per component; without data, one event still reports
      // the href, status and ETag with empty data.
      if (this.calendarData.Length > 0) ParseCalendar(this.calendarData, 1); else FireEventDetails(GetStatusPath(), this.GetStatusCode(), GetEtag(), this.calendarData);
      eG();
    }
}
    /// <summary>
    /// Fills the event fields from one component element. Unknown component names stop early, after
    /// the attendees, recurrence and alarms have been reset.
    /// </summary>
    private void ParseEvent(XmlDoc doc, string path) {
    XPathReader reader = new XPathReader();
    recurrence = new PostalAddress();
    alarms = new ObjectList();
    // Attendees are cleared because ATTENDEE children are appended to them in the loop below.
    this.SetAttendees("");
    if (freeBusy == null) freeBusy = new ObjectList();
    this.SetEventType(0);
    doc.SetXPath(path);
    string component = doc.GetElementName();
    if (BufferUtil.EqualsIgnoreCase(component, "VEVENT")) this.SetEventType(0);
    else if (BufferUtil.EqualsIgnoreCase(component, "VTODO")) this.SetEventType(1);
    else if (BufferUtil.EqualsIgnoreCase(component, "VJOURNAL")) this.SetEventType(2);
    else if (BufferUtil.EqualsIgnoreCase(component, "VFREEBUSY")) this.SetEventType(3);
    else return;
    this.SetPriority(reader.T(reader.P(doc, path, "/PRIORITY")));
    SetSequence(reader.T(reader.P(doc, path, "/SEQUENCE")));
    SetCategories(reader.P(doc, path, "/CATEGORIES"));
    SetClass(reader.P(doc, path, "/CLASS"));
    SetCompleted(reader.P(doc, path, "/COMPLETED"));
    SetCreated(reader.P(doc, path, "/CREATED"));
    SetDescription(reader.P(doc, path, "/DESCRIPTION"));
    SetDuration(reader.P(doc, path, "/DURATION"));
    SetDueDate(reader.P(doc, path, "/DUE"));
    SetDtEnd(reader.P(doc, path, "/DTEND"));
    SetLastModified(reader.P(doc, path, "/LAST-MODIFIED"));
    SetLocation(reader.P(doc, path, "/LOCATION"));
    SetOrganizer(reader.P(doc, path, "/ORGANIZER"));
    // RDATE, EXRULE, RECURRENCE-ID and RRULE are stored in the recurrence fields; EXDATE is
    // gathered in the loop because it may repeat.
    recurrence.SetStreet(reader.P(doc, path, "/RDATE"));
    recurrence.SetRegion(reader.P(doc, path, "/EXRULE"));
    recurrence.SetPostalCode(reader.P(doc, path, "/RECURRENCE-ID"));
    recurrence.SetCountry(reader.P(doc, path, "/RRULE"));
    SetDtStart(reader.P(doc, path, "/DTSTART"));
    SetStatus(reader.P(doc, path, "/STATUS"));
    SetSummary(reader.P(doc, path, "/SUMMARY"));
    SetDtStamp(reader.P(doc, path, "/DTSTAMP"));
    SetTransp(reader.P(doc, path, "/TRANSP"));
    SetUid(reader.P(doc, path, "/UID"));
    // Overwrites the href with the URL property, making it empty when the component has none.
    statusPath = reader.P(doc, path, "/URL");
    doc.SetXPath(path);
    int childCount = doc.GetChildCount();
    // Child indices start at 1 here, covering every direct child of the component.
    for (int i = 1; i <= childCount; i++) {
      string childPath = path + "/[" + i + "]";
      doc.SetXPath(childPath);
      if (doc.GetElementName().Equals("VALARM")) {
        AlarmComponent alarm = new AlarmComponent();
        alarm.B(doc, childPath);
        alarms.AddItem(alarm);
      }
      else if (doc.GetElementName().Equals("FREEBUSY")) {
        // Each FREEBUSY child is kept as a pair of its FBTYPE attribute and the period text, and
        // is also fired to the owner.
        string period = doc.GetElementText();
        string fbType = doc.N("FBTYPE");
        freeBusy.AddItem(new StringPair2(fbType, period));
        FireFreeBusy(fbType, period);
        eG();
      }
      else if (doc.GetElementName().Equals("ATTENDEE") && doc.GetElementText().Length > 0) {
        // Repeated children are joined with commas: ATTENDEE lines "a" and "b" give "a,b", the
        // form WriteListProperty splits again on output.
        if (attendees.Length > 0) attendees += ",";
        attendees += doc.GetElementText();
      }
      else if (doc.GetElementName().Equals("EXDATE") && doc.GetElementText().Length > 0) {
        // EXDATE values are collected into the recurrence's City field in the same comma-joined
        // form.
        string exceptionDates = recurrence.GetCity();
        if (exceptionDates != null && exceptionDates.Length > 0) exceptionDates += ",";
        exceptionDates += doc.GetElementText();
        recurrence.SetCity(exceptionDates);
      }
    }
}
    private void ParseCalendar(string text) {
    ParseCalendar(text, 0);
}
    /// <summary>
    /// Mode 0 parses only the first component found, in the order VEVENT, VTODO, VJOURNAL,
    /// VFREEBUSY. Mode 1 parses every component and fires one details event for each.
    /// </summary>
    private void ParseCalendar(string text, int mode) {
    string xml = this.ConvertToXml(text);
    if (debugTrace) {
      OnTransfer(0, 0L, BufferUtil.ToBytes(xml));
    }
    XmlDoc doc = new XmlDoc(calendarEvents, new object());
    doc.SetCacheContent(true);
    doc.SetBuildDom(true);
    // Property parameters become unquoted attributes (FBTYPE=BUSY), so the text is not validated.
    doc.SetValidate(false);
    doc.R(xml);
    // Time zones are read from the same document before the component fields, and VERSION falls
    // back to 2.0 when absent.
    timeZones.Parse(doc);
    XPathReader reader = new XPathReader();
    serverProductId = reader.ReadValue(doc, "/VCALENDAR/PRODID");
    version = reader.ReadValue(doc, "/VCALENDAR/VERSION");
    if (version.Length == 0) version = "2.0";
    if (mode == 0) {
      this.SetEventType(0);
      string componentPath = "";
      if (doc.HasXPath("/VCALENDAR/VEVENT")) componentPath = "/VCALENDAR/VEVENT";
      else if (doc.HasXPath("/VCALENDAR/VTODO")) componentPath = "/VCALENDAR/VTODO";
      else if (doc.HasXPath("/VCALENDAR/VJOURNAL")) componentPath = "/VCALENDAR/VJOURNAL";
      else if (doc.HasXPath("/VCALENDAR/VFREEBUSY")) componentPath = "/VCALENDAR/VFREEBUSY";
      else return;
      this.ParseEvent(doc, componentPath);
    }
    else if (mode == 1) {
      // UpdateEtag empties the ETag when the response has no ETag header, so the value read from
      // multistatus getetag is kept and used instead.
      string previousEtag = GetEtag();
      UpdateEtag();
      string itemStatus = this.GetStatusCode().Length > 0 ? this.GetStatusCode() : GetStatusLine();
      string itemEtag = GetEtag().Length > 0 ? GetEtag() : previousEtag;
      string itemData = this.calendarData;
      // The fallback href is captured before the loop because ParseEvent replaces statusPath with
      // each component's URL property.
      string defaultHref = statusPath.Length > 0 ? statusPath : base.S();
      doc.SetXPath("/VCALENDAR");
      int childCount = doc.GetChildCount();
      for (int i = 1; i <= childCount; i++) {
        string childPath = "/VCALENDAR/[" + i + "]";
        doc.SetXPath(childPath);
        string component = doc.GetElementName();
        if (BufferUtil.EqualsIgnoreCase(component, "VEVENT") || BufferUtil.EqualsIgnoreCase(component, "VTODO") || BufferUtil.EqualsIgnoreCase(component, "VJOURNAL") || BufferUtil.EqualsIgnoreCase(component, "VFREEBUSY")) {
          if (debugTrace) itemData = doc.GetElementXml();
          this.ParseEvent(doc, childPath);
          // A component with its own URL property is reported under that URL; otherwise the
          // response href or the value from base.S() is used.
          FireEventDetails(statusPath.Length > 0 ? statusPath : defaultHref, itemStatus, itemEtag, itemData);
          eG();
        }
      }
    }
}
    /// <summary>
    /// Turns iCalendar text into XML. BEGIN and END lines become opening and closing tags named
    /// after their value, and every other line becomes an element whose name is the property name.
    /// </summary>
    private string ConvertToXml(string text) {
    CalWriter xml = new CalWriter();
    ObjectList lines = new ObjectList();
    StringBuilder normalized = new StringBuilder();
    for (int i = 0; i < text.Length; i++) {
      // Line endings are normalized to CRLF: "A\nB" and "A\rB" both become "A\r\nB", while
      // existing "\r\n" pairs are left unchanged.
      if (i > 0 && text[i] == '\n' && text[i - 1] != '\r') normalized.Append('\r');
      normalized.Append(text[i]);
      if (text[i] == '\r' && (i == text.Length - 1 || text[i + 1] != '\n')) normalized.Append('\n');
    }
    HeaderLineParser.ParseLines(lines, normalized.ToString());
    for (int i = 0; i < lines.Size(); i++) {
      HeaderEntry entry = (HeaderEntry)lines.GetItem(i);
      if (entry.Matches("BEGIN")) xml.d("<" + entry.y() + ">\r\n");
      else if (entry.Matches("END")) xml.d("</" + entry.y() + ">\r\n");
      else {
        // Parameters split on ';' become unquoted attributes, so "DTSTART;TZID=X" opens as
        // <DTSTART TZID=X>, which is why ParseCalendar turns validation off.
        StringTokenizer tokens = new StringTokenizer(entry.GetName(), ";");
        string name = tokens.NextToken();
        string parameters = "";
        while (tokens.HasMoreTokens()) {
          parameters = parameters + " " + tokens.NextToken();
        }
        xml.d("<" + name + parameters + ">");
        // Folded continuation sequences "\r\n " are removed to rejoin long lines, and the text is
        // then XML-escaped.
        xml.d(EscapeXml(entry.y().Replace("\r\n ", "")));
        xml.d("</" + name + ">\r\n");
      }
    }
    return xml.h();
}
    private void UpdateEtag() {
    // Looks up an ETag entry in nn; the ETag becomes empty when no entry is found.
    HeaderEntry header = HeaderLineParser.FindEntry(nn, "ETag");
    if (header == null) SetEtag(""); else SetEtag(header.y());
}
    /// <summary>
    /// Caches the text and snapshots the alarms, free/busy entries, custom properties, time zones
    /// and recurrence for IsEventStateCurrent to compare against; null or empty text clears
    /// everything instead.
    /// </summary>
    private void SaveEventState(string text) {
    if (text == null || text.Length == 0) {
      ClearEventState();
      return;
    }
    eventText = text;
    savedAlarms = new ObjectList();
    this.savedFreeBusy = new ObjectList();
    savedCustomProperties = new ObjectList();
    for (int i = 0; alarms != null && i < alarms.Size(); i++) {
      savedAlarms.AddItem(AlarmComponent.V(alarms.ItemAt(i)));
    }
    for (int i = 0; freeBusy != null && i < freeBusy.Size(); i++) {
      this.savedFreeBusy.AddItem(StringPair2.FromObject(freeBusy.ItemAt(i)));
    }
    for (int i = 0; customProperties != null && i < customProperties.Size(); i++) {
      savedCustomProperties.AddItem(ParameterPair.h(customProperties.ItemAt(i)));
    }
    savedTimeZones = VTimeZone.FromObject(timeZones);
    savedRecurrence = PostalAddress.FromObject(recurrence);
}
    private void ClearEventState() {
    eventText = "";
    savedAlarms = null;
    this.savedFreeBusy = null;
    savedCustomProperties = null;
    savedTimeZones = null;
    savedRecurrence = null;
}
    /// <summary>
    /// True only when a cache exists and the alarms, free/busy entries, custom properties, time
    /// zones and recurrence all still match their snapshots. Null lists count as empty, and items
    /// are compared in order. Any mismatch clears the cache.
    /// </summary>
    private bool IsEventStateCurrent() {
    if (eventText == null || eventText.Length == 0) {
      ClearEventState();
      return false;
    }
    ObjectList current = alarms;
    ObjectList saved = savedAlarms;
    if (current == null) current = new ObjectList();
    if (saved == null) saved = new ObjectList();
    if (current.Size() != saved.Size()) {
      ClearEventState();
      return false;
    }
    for (int i = 0; i < current.Size(); i++) {
      if (!AlarmComponent.d(current.ItemAt(i), saved.ItemAt(i))) {
        ClearEventState();
        return false;
      }
    }
    current = freeBusy;
    saved = this.savedFreeBusy;
    if (current == null) current = new ObjectList();
    if (saved == null) saved = new ObjectList();
    if (current.Size() != saved.Size()) {
      ClearEventState();
      return false;
    }
    for (int i = 0; i < current.Size(); i++) {
      if (!StringPair2.ValuesEqual(current.ItemAt(i), saved.ItemAt(i))) {
        ClearEventState();
        return false;
      }
    }
    current = customProperties;
    saved = savedCustomProperties;
    if (current == null) current = new ObjectList();
    if (saved == null) saved = new ObjectList();
    if (current.Size() != saved.Size()) {
      ClearEventState();
      return false;
    }
    for (int i = 0; i < current.Size(); i++) {
      if (!ParameterPair.O(current.ItemAt(i), saved.ItemAt(i))) {
        ClearEventState();
        return false;
      }
    }
    if (!VTimeZone.ValuesEqual(timeZones, savedTimeZones)) {
      ClearEventState();
      return false;
    }
    if (!PostalAddress.ValuesEqual(recurrence, savedRecurrence)) {
      ClearEventState();
      return false;
    }
    return true;
}
    /// <summary>
    /// Replaces the five XML special characters with entities; all other characters pass through
    /// unchanged.
    /// </summary>
    private static string EscapeXml(string text) {
    StringBuilder escaped = new StringBuilder();
    char current;
    int index = 0;
    for (; index < text.Length; index++) {
      current = text[index];
      switch(current) {
        case '<':
          escaped.Append("&lt;");
          break;
        case '>':
          escaped.Append("&gt;");
          break;
        case '\'':
          escaped.Append("&apos;");
          break;
        case '"':
          escaped.Append("&quot;");
          break;
        case '&':
          escaped.Append("&amp;");
          break;
        default:
          escaped.Append(current);
          break;
      }
    }
    return escaped.ToString();
}
    internal static void WriteStartElement(CalWriter writer, string prefix, string name) {
    WriteStartElement(writer, prefix, name, "");
}
    /// <summary>
    /// A space is added before the attributes unless they already begin with one.
    /// </summary>
    internal static void WriteStartElement(CalWriter writer, string prefix, string name, string attributes) {
    writer.d("<" + prefix + name);
    bool noAttributes = attributes.Length <= 0;
    if (!noAttributes) {
      bool startsWithSpace = attributes[0] == ' ';
      if (!startsWithSpace) writer.g(' ');
      writer.d(attributes);
    }
    writer.d(">\r\n");
}
    internal static void WriteEndElement(CalWriter writer, string prefix, string name) {
    writer.d("</" + prefix + name + ">\r\n");
}
    internal static void WriteElement(CalWriter writer, string prefix, string name, int value) {
    WriteElement(writer, prefix, name, value, "");
}
    internal static void WriteElement(CalWriter writer, string prefix, string name, int value, string attributes) {
    WriteElement(writer, prefix, name, ("" + value), attributes);
}
    internal static void WriteElement(CalWriter writer, string prefix, string name, string value) {
    WriteElement(writer, prefix, name, value, "");
}
    internal static void WriteElement(CalWriter writer, string prefix, string name, string value, string attributes) {
    writer.d("<" + prefix + name);
    if (attributes.Length > 0) {
      if (attributes[0] != ' ') writer.g(' ');
      writer.d(attributes);
    }
    // An empty or null value gives a self-closing element. The value is escaped as XML text.
    if (value == null || value.Length == 0) {
      writer.d("/>\r\n");
    }
    else {
      writer.d(">" + EscapeXml(value) + "</" + prefix + name + ">\r\n");
    }
}
    internal static void WriteProperty(CalWriter writer, string name, int value) {
    WriteProperty(writer, name, value, "");
}
    internal static void WriteProperty(CalWriter writer, string name, string value) {
    WriteProperty(writer, name, value, "");
}
    internal static void WriteProperty(CalWriter writer, string name, int value, string parameters) {
    WriteProperty(writer, name, "" + value, parameters);
}
    /// <summary>
    /// Null or empty values write nothing, so optional properties can be passed freely; name
    /// "ATTENDEE", parameters "ROLE=CHAIR" and value "x" give "ATTENDEE;ROLE=CHAIR:x\r\n".
    /// </summary>
    internal static void WriteProperty(CalWriter writer, string name, string value, string parameters) {
    bool isEmpty = value == null || !(value.Length > 0);
    if (!isEmpty) {
      writer.d(name);
      bool noParameters = parameters.Length <= 0;
      if (!noParameters) writer.d(";" + parameters);
      writer.d(":" + value + "\r\n");
    }
}
    /// <summary>
    /// Handles named options. Each one is either queried, returning its value, or set, returning an
    /// empty string; names not handled here go to the base class.
    /// </summary>
    protected internal override string GetConfigValue(ClientOptions option) {
    bool isOther = !option.Is("FullRequest");
    if (!isOther){
      // FullRequest returns the text of ne followed by the text of nf.
      return BufferUtil.ToText(ne) + BufferUtil.ToText(nf.ToArray());
    }
    else{
      isOther = !option.Is("FullResponse");
      if (!isOther){
        // FullResponse joins the status line, the headers and the body, with CRLF separators
        // between them.
        string[] parts = new string[5];
        parts[0] = GetStatusLine();
        parts[1] = "\r\n";
        parts[2] = GetResponseHeaders();
        parts[3] = "\r\n";
        parts[4] = BufferUtil.ToText(GetResponseBody());
        return parts[0] + parts[1] + parts[2] + parts[3] + parts[4];
      }
      else {
        isOther = !option.Is("Version");
        if (!isOther){
          isOther = !option.IsQuery();
          if (!isOther)
            return version;
          else {
            // A new Version value is used by later built calendars and MKCALENDAR bodies, but
            // ParseCalendar overwrites it with the parsed VERSION.
            version = option.GetValue();
            return "";
          }
        }
        else {
          isOther = !option.Is("ServerVersion");
          if (!isOther){
            isOther = !option.IsQuery();
            if (!isOther)
              return serverVersion;
            else {
              serverVersion = option.GetValue();
              return "";
            }
          }
          else {
            isOther = !option.Is("ProductId");
            if (!isOther){
              isOther = !option.IsQuery();
              if (!isOther)
                return productId;
              else {
                productId = option.GetValue();
                return "";
              }
            }
            else {
              isOther = !option.Is("ServerProductId");
              if (!isOther){
                isOther = !option.IsQuery();
                if (!isOther)
                  return serverProductId;
                else {
                  serverProductId = option.GetValue();
                  return "";
                }
              }
              else {
                isOther = !option.Is("DebugTrace");
                if (!isOther){
                  isOther = !option.IsQuery();
                  if (!isOther)
                    return debugTrace? "True": "False";
                  else {
                    debugTrace = option.GetBoolValue();
                    return "";
                  }
                }
                else {
                  isOther = !option.Is("AuthScheme");
                  if (!isOther){
                    isOther = !option.IsQuery();
                    if (!isOther)
                      return "" + GetAuthScheme();
                    else {
                      SetAuthScheme(option.GetIntValue());
                      return "";
                    }
                  }
                  else {
                    isOther = !option.Is("ExpandRecurringEvents");
                    if (!isOther){
                      isOther = !option.IsQuery();
                      if (!isOther)
                        return this.expandRecurringEvents? "True": "False";
                      else {
                        this.expandRecurringEvents = option.GetBoolValue();
                        return "";
                      }
                    }
                    else {
                      isOther = !option.Is("DueDate");
                      if (!isOther){
                        isOther = !option.IsQuery();
                        if (!isOther)
                          return GetDueDate();
                        else {
                          SetDueDate(option.GetValue());
                          return "";
                        }
                      }
                      else {
                        // StartCalendar, BuildEvent and EndCalendar act when queried, not when
                        // set. StartCalendar runs calendarBuilder.x() and writes the header,
                        // BuildEvent writes the current fields as one event, and EndCalendar
                        // writes the footer and returns the text.
                        isOther = !option.Is("StartCalendar");
                        if (!isOther){
                          isOther = !option.IsQuery();
                          if (!isOther){
                            calendarBuilder.x();
                            WriteCalendarHeader(calendarBuilder, false);
                          }
                          return "";
                        }
                        else {
                          isOther = !option.Is("BuildEvent");
                          if (!isOther){
                            isOther = !option.IsQuery();
                            if (!isOther){
                              // Can be queried once per event after its fields are set; an event
                              // type of 3 raises error 222 from WriteEvent.
                              WriteEvent(calendarBuilder);
                            }
                            return "";
                          }
                          else {
                            isOther = !option.Is("EndCalendar");
                            if (!isOther){
                              isOther = !option.IsQuery();
                              if (!isOther){
                                this.WriteCalendarFooter(calendarBuilder);
                                return calendarBuilder.h();
                              }
                              else {
                                return "";
                              }
                            }
                            else {
                              isOther = !option.Is("RecurrenceExceptionDatesAttrs");
                              if (!isOther){
                                isOther = !option.IsQuery();
                                if (!isOther){
                                  // This value is the comma list of parameters paired by position
                                  // with the EXDATE values when the event is written.
                                  return recurrence.GetPhone();
                                }
                                else {
                                  recurrence.SetPhone(option.GetValue());
                                  return "";
                                }
                              }
                              else return base.GetConfigValue(option);
                            }
                          }
                        }
                      }
                    }
                  }
                }
              }
            }
          }
        }
      }
    }
}
}
}
