namespace Xmpp {
	/// <summary>
	///  Proxy (and/or Firewall) settings.
	/// </summary>
	internal sealed class FirewallSettings : SettingsBase {
		private bool connected = false;
		private string authorization = "";
		private string host = "";
		private string password = "";
		private int port = 0;
		private int firewallType = 0;
		private string user = "";
		private bool autoDetect = false;
		private string proxyAgent = "";
		private string domain = "";

		public FirewallSettings() {
		}
		public string GetAuthorization() {
			return authorization;
		}
		public string GetHost() {
			return host;
		}
		public string GetPassword() {
			return password;
		}
		public int GetPort() {
			return port;
		}
		public int GetFirewallType() {
			return firewallType;
		}
		public string GetUser() {
			return user;
		}
		public bool IsConnected() {
			return connected;
		}
		public bool GetAutoDetect() {
			return this.autoDetect;
		}
		public string GetProxyAgent() {
			return this.proxyAgent;
		}
		public string GetDomain() {
			return domain;
		}
		public void SetAuthorization(string newvalue) {
			if (connected) 
			throw new EngineException(211, "Cannot change Firewall Authorization while connected.");
			authorization = newvalue == null ? "" : newvalue;
		}

		public void SetHost(string newvalue) {
			if (connected) 
			throw new EngineException(211, "Cannot change Firewall Host while connected.");
			host = newvalue == null ? "" : newvalue;
		}

		public void SetPassword(string newvalue) {
			if (connected) 
			throw new EngineException(211, "Cannot change Firewall Password while connected.");
			password = newvalue == null ? "" : newvalue;
			UpdateAuthorization();
		}

		public void SetPort(int newvalue) {
			if (connected) 
			throw new EngineException(211, "Cannot change Firewall Port while connected.");
			port = newvalue;
		}

		public void SetFirewallType(int newvalue) {
			if (connected) 
			throw new EngineException(211, "Cannot change Firewall Type while connected.");
			firewallType = newvalue;
			if (port == 0) {
				// The default port is filled only while port is still zero. Type 1 gets 80 and any
				// other type gets 1080. Changing the type later does not replace an earlier
				// default, so set the port explicitly if it must follow the type.
				port = newvalue == 1 ? 80 : 1080;
			}
		}

		public void SetUser(string newvalue) {
			if (connected) 
			throw new EngineException(211, "Cannot change Firewall User while connected.");
			user = newvalue == null ? "" : newvalue;
			UpdateAuthorization();
		}

		public void SetAutoDetect(bool newvalue) {
			if (connected) 
			throw new EngineException(211, "Cannot change Firewall AutoDetect while connected.");
			this.autoDetect = newvalue;
		}

		public void SetDomain(string newvalue) {
			// Unlike the other setters, this one neither checks the connected state nor maps null
			// to an empty string.
			domain = newvalue;
		}
		
		private void UpdateAuthorization() 
		{
			if (user.Length == 0 && password.Length == 0) 
			{
			authorization = "";
			} else 
			{
			Base64Encoder br = new Base64Encoder(null,new object());
			br.ajr = 1;
			// The value encoded is "user:password" joined by a single colon, e.g. user "a" and
			// password "b" encode the three bytes "a:b".
			br.y(BufferUtil.ToBytes(user + ":" + password));
			try 
			{
			// A failure in this step is swallowed, and whatever br.S() then returns becomes the
			// authorization value.
			br.uk(2);
			} catch (EngineException) 
			{
			}
			authorization = BufferUtil.ToText(br.S());
			}
		}
		
		public void SetConnected(bool c) 
		{
			connected = c;
		}		
	}
}
