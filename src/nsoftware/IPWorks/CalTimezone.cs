namespace nsoftware.IPWorks {
  using System;
  using System.ComponentModel;
  using global::Xmpp;

  /// <summary>
  /// The VTIMEZONE of a calendar: its id and its STANDARD and DAYLIGHT parts. A CalTimezone read
  /// from a component shares its inner object with it, so setting a property changes the component.
  /// </summary>
  [TypeConverter(typeof(ExpandableObjectConverter))]
  public class CalTimezone : ICloneable {
    /// <summary>
    /// The wrapped time zone. Every property reads or writes it on each access and nothing is
    /// cached, so a change made on the component shows here at once.
    /// </summary>
    private VTimeZone obj;

    public CalTimezone() { obj = new VTimeZone(); }
    /// <summary>
    /// Wraps the given VTimeZone without copying it. This is how the Caldav.Timezone getter shares
    /// the component's own object.
    /// </summary>
    internal CalTimezone(VTimeZone obj) { this.obj = obj; }
    /// <summary>
    /// Caldav.Timezone's setter hands this object to the component, so later changes through this
    /// wrapper also reach the component.
    /// </summary>
    internal VTimeZone Unwrap() { return obj; }

    [Description("The identifier of the time zone (TZID).")]
    [DefaultValue("")]
    public string TZId { get { return obj.GetTzId(); } set { obj.SetTzId(value); } }
    [Description("When the time zone definition was last changed.")]
    [DefaultValue("")]
    public string LastModified { get { return obj.GetLastModified(); } set { obj.SetLastModified(value); } }
    [Description("Where a current definition of the time zone can be found.")]
    [DefaultValue("")]
    public string URL { get { return obj.GetUrl(); } set { obj.SetUrl(value); } }
    [Description("When standard time starts (DTSTART of STANDARD).")]
    [DefaultValue("")]
    public string StdStart { get { return obj.GetStandardStart(); } set { obj.SetStandardStart(value); } }
    [Description("The recurrence rule of standard time.")]
    [DefaultValue("")]
    public string StdRule { get { return obj.GetStandardRule(); } set { obj.SetStandardRule(value); } }
    [Description("The UTC offset before standard time starts.")]
    [DefaultValue("")]
    public string StdOffsetFrom { get { return obj.GetStandardOffsetFrom(); } set { obj.SetStandardOffsetFrom(value); } }
    [Description("The UTC offset during standard time.")]
    [DefaultValue("")]
    public string StdOffsetTo { get { return obj.GetStandardOffsetTo(); } set { obj.SetStandardOffsetTo(value); } }
    [Description("The name of standard time.")]
    [DefaultValue("")]
    public string StdName { get { return obj.GetStandardName(); } set { obj.SetStandardName(value); } }
    [Description("When daylight saving time starts (DTSTART of DAYLIGHT).")]
    [DefaultValue("")]
    public string DstStart { get { return obj.GetDaylightStart(); } set { obj.SetDaylightStart(value); } }
    [Description("The recurrence rule of daylight saving time.")]
    [DefaultValue("")]
    public string DstRule { get { return obj.GetDaylightRule(); } set { obj.SetDaylightRule(value); } }
    [Description("The UTC offset before daylight saving time starts.")]
    [DefaultValue("")]
    public string DstOffsetFrom { get { return obj.GetDaylightOffsetFrom(); } set { obj.SetDaylightOffsetFrom(value); } }
    [Description("The UTC offset during daylight saving time.")]
    [DefaultValue("")]
    public string DstOffsetTo { get { return obj.GetDaylightOffsetTo(); } set { obj.SetDaylightOffsetTo(value); } }
    [Description("The name of daylight saving time.")]
    [DefaultValue("")]
    public string DstName { get { return obj.GetDaylightName(); } set { obj.SetDaylightName(value); } }

    /// <summary>
    /// Clone wraps the object ShallowCopy returns, not obj. The cast to VTimeZone throws
    /// InvalidCastException if ShallowCopy returns another type.
    /// </summary>
    public object Clone() { return new CalTimezone((VTimeZone)obj.ShallowCopy()); }
  }
}
