namespace nsoftware.IPWorks {
  using System;
  using System.Collections;
  using System.Collections.ObjectModel;
  using System.ComponentModel;
  using global::Xmpp;

  /// <summary>
  /// A VALARM of an event. A CalAlarm read from a component shares its inner object with it.
  /// </summary>
  [TypeConverter(typeof(ExpandableObjectConverter))]
  public class CalAlarm : ICloneable {
    /// <summary>
    /// The wrapped alarm. Every property reads and writes it directly, so a CalAlarm keeps no state
    /// of its own.
    /// </summary>
    private AlarmComponent obj;

    public CalAlarm() { obj = new AlarmComponent(); }
    /// <summary>
    /// Action and Trigger are set after this() has run, so they write into the new AlarmComponent.
    /// </summary>
    public CalAlarm(Actions action, string trigger) : this() { Action = action; Trigger = trigger; }
    /// <summary>
    /// Wraps the given alarm without copying it, so changes made through this wrapper show up
    /// wherever that AlarmComponent is held.
    /// </summary>
    internal CalAlarm(AlarmComponent obj) { this.obj = obj; }
    /// <summary>
    /// CalAlarmList puts this shared inner object into the component's list, not a copy of it.
    /// </summary>
    internal AlarmComponent Unwrap() { return obj; }

    [Description("What the alarm does; aNoAlarm writes no alarm.")]
    [DefaultValue(Actions.aNoAlarm)]
    public Actions Action { get { return (Actions)obj.action; } set { obj.action = (int)value; } }
    [Description("When the alarm goes off (TRIGGER), e.g. -PT15M.")]
    [DefaultValue("")]
    public string Trigger { get { return obj.values[0]; } set { obj.values[0] = value; } }
    [Description("The delay between repeats of the alarm.")]
    [DefaultValue("")]
    public string Duration { get { return obj.values[1]; } set { obj.values[1] = value; } }
    [Description("How often the alarm repeats.")]
    [DefaultValue("")]
    public string Repeat { get { return obj.values[2]; } set { obj.values[2] = value; } }
    [Description("A sound or file the alarm uses (ATTACH).")]
    [DefaultValue("")]
    public string Attachment { get { return obj.values[3]; } set { obj.values[3] = value; } }
    [Description("The text a display or email alarm shows.")]
    [DefaultValue("")]
    public string Message { get { return obj.values[4]; } set { obj.values[4] = value; } }
    [Description("The subject of an email alarm.")]
    [DefaultValue("")]
    public string Subject { get { return obj.values[5]; } set { obj.values[5] = value; } }
    [Description("Who an email alarm is sent to (ATTENDEE).")]
    [DefaultValue("")]
    public string Recipient { get { return obj.values[6]; } set { obj.values[6] = value; } }

    /// <summary>
    /// Clone wraps what AlarmComponent.V returns rather than obj, unlike the internal constructor.
    /// </summary>
    public object Clone() { return new CalAlarm(AlarmComponent.V(obj)); }
  }

  /// <summary>The alarms of a Caldav event; changes go straight to the component.</summary>
  public sealed class CalAlarmList : Collection<CalAlarm> {
    /// <summary>
    /// The component's own alarm list. Items holds one wrapper for each entry, at the same index.
    /// </summary>
    private IList inner;

    internal CalAlarmList(IList inner) {
      this.inner = inner;
      // Each wrapper shares its AlarmComponent with inner, so setting a CalAlarm's properties
      // changes the component without going through this list. The cast throws
      // InvalidCastException if inner holds anything else.
      foreach (object o in inner) Items.Add(new CalAlarm((AlarmComponent)o));
    }

    /// <summary>
    /// inner is changed before the base list. If inner throws, for example on a bad index or a
    /// fixed-size list, Items is left as it was and both lists keep the same order.
    /// </summary>
    protected override void InsertItem(int index, CalAlarm item) { inner.Insert(index, item.Unwrap()); base.InsertItem(index, item); }
    protected override void SetItem(int index, CalAlarm item) { inner[index] = item.Unwrap(); base.SetItem(index, item); }
    protected override void RemoveItem(int index) { inner.RemoveAt(index); base.RemoveItem(index); }
    /// <summary>
    /// inner is cleared first for the same reason: if it throws, Items still matches it.
    /// </summary>
    protected override void ClearItems() { inner.Clear(); base.ClearItems(); }
  }
}
