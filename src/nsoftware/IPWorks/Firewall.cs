namespace nsoftware.IPWorks {
  /// <summary>A set of properties related to firewall access.</summary>
  public class Firewall {
    private global::Xmpp.FirewallSettings settings;

    public Firewall() : this(new global::Xmpp.FirewallSettings()) {}

    internal Firewall(global::Xmpp.FirewallSettings settings) {
      this.settings = settings;
    }

    internal global::Xmpp.FirewallSettings Unwrap() {
      return settings;
    }

    /// <summary>The kind of proxy to connect through; fwNone connects directly.</summary>
    public FirewallTypes FirewallType {
      get { return (FirewallTypes) settings.GetFirewallType(); }
      set { try { settings.SetFirewallType((int) value); } catch (global::Xmpp.EngineException e) { throw new IPWorksException(e); } }
    }

    /// <summary>The proxy's host name or address.</summary>
    public string Host {
      get { return settings.GetHost(); }
      set { try { settings.SetHost(value); } catch (global::Xmpp.EngineException e) { throw new IPWorksException(e); } }
    }

    /// <summary>The proxy's port; setting FirewallType fills 80 (tunnel) or 1080 (SOCKS) while it is 0.</summary>
    public int Port {
      get { return settings.GetPort(); }
      set { try { settings.SetPort(value); } catch (global::Xmpp.EngineException e) { throw new IPWorksException(e); } }
    }

    /// <summary>The user name for the proxy (the user id for SOCKS4).</summary>
    public string User {
      get { return settings.GetUser(); }
      set { try { settings.SetUser(value); } catch (global::Xmpp.EngineException e) { throw new IPWorksException(e); } }
    }

    /// <summary>The password for the proxy.</summary>
    public string Password {
      get { return settings.GetPassword(); }
      set { try { settings.SetPassword(value); } catch (global::Xmpp.EngineException e) { throw new IPWorksException(e); } }
    }
  }
}
