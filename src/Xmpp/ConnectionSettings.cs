namespace Xmpp {
  /// <summary>Proxy settings of an HTTP engine: Gi() is the proxy server (empty for none).</summary>
  internal class ConnectionSettings {
    private string server = "";
    public string Gi() { return server; }
    public object Clone() { return MemberwiseClone(); }
  }
}
