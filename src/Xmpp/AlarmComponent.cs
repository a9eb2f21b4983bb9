namespace Xmpp {
  /// <summary>
  /// One VALARM of an event: the action (0 none, 1 AUDIO, 2 DISPLAY, 3 EMAIL) and its text
  /// properties (TRIGGER, DURATION, REPEAT, ATTACH, DESCRIPTION, SUMMARY, ATTENDEE).
  /// </summary>
  internal sealed class AlarmComponent {
    internal static readonly string[] Names = { "TRIGGER", "DURATION", "REPEAT", "ATTACH", "DESCRIPTION", "SUMMARY", "ATTENDEE" };
    private static readonly string[] actions = { "", "AUDIO", "DISPLAY", "EMAIL" };
    internal int action = 0;
    internal string[] values = { "", "", "", "", "", "", "" };

    /// <summary>The VALARM block, or "" when the action is none.</summary>
    public string dB() {
      if (action == 0) return "";
      CalWriter writer = new CalWriter();
      CalDavClient.WriteProperty(writer, "BEGIN", "VALARM");
      CalDavClient.WriteProperty(writer, "ACTION", actions[action]);
      for (int i = 0; i < Names.Length; i++) CalDavClient.WriteProperty(writer, Names[i], values[i]);
      CalDavClient.WriteProperty(writer, "END", "VALARM");
      return writer.h();
    }

    /// <summary>Reads the alarm at path of a calendar converted to XML.</summary>
    public void B(XmlDoc doc, string path) {
      XPathReader reader = new XPathReader();
      action = System.Array.IndexOf(actions, reader.P(doc, path, "/ACTION").ToUpper());
      if (action < 0) action = 0;
      for (int i = 0; i < Names.Length; i++) values[i] = reader.P(doc, path, "/" + Names[i]);
    }

    /// <summary>A copy; null gives null, another type an empty alarm.</summary>
    public static AlarmComponent V(object obj) {
      if (obj == null) return null;
      AlarmComponent copy = new AlarmComponent();
      if (obj is AlarmComponent) {
        copy.action = ((AlarmComponent)obj).action;
        copy.values = (string[])((AlarmComponent)obj).values.Clone();
      }
      return copy;
    }

    /// <summary>Whether two alarms hold the same values; null counts as an empty alarm.</summary>
    public static bool d(object obj1, object obj2) {
      AlarmComponent left = obj1 == null ? new AlarmComponent() : (AlarmComponent)obj1;
      AlarmComponent right = obj2 == null ? new AlarmComponent() : (AlarmComponent)obj2;
      if (left.action != right.action) return false;
      for (int i = 0; i < Names.Length; i++) if (!left.values[i].Equals(right.values[i])) return false;
      return true;
    }
  }
}
