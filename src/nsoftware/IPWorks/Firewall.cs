namespace nsoftware.IPWorks {
  /// <summary>A set of properties related to firewall access.</summary>
  public class Firewall {
    private global::Xmpp.FirewallSettings settings;

    internal Firewall(global::Xmpp.FirewallSettings settings) {
      this.settings = settings;
    }

    internal global::Xmpp.FirewallSettings Unwrap() {
      return settings;
    }
  }
}
