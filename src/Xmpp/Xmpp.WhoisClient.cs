/*
 * Looks up a domain over the whois protocol. With no server set, Lookup first asks the default
 * server with "domain <name>" and reads lines until one names a whois server. It then sends the
 * plain domain to that server and gathers every reply line into the result. A state flag under fc
 * allows one lookup at a time and blocks server changes meanwhile, and connection events go to an
 * IConnectionErrorEvents owner.
 */
namespace Xmpp {
  using System;
  using System.Text;
  internal sealed class WhoisClient : IReplyProvider {
    private int state = 0;
    /// <summary>
    /// Registrar server. Once found it is kept, so later lookups skip the first query until it is
    /// cleared.
    /// </summary>
    private string server = "";
    private string defaultServer = "whois.internic.net";
    private StringBuilder result = new StringBuilder();

    private IConnectionErrorEvents events = null;

    public WhoisClient(object owner, object syncRoot) : base(owner, syncRoot) {
      if (owner is IConnectionErrorEvents) {
        events = (IConnectionErrorEvents)owner;
      }
      try {
        // Errors from this initial setup are ignored.
        SetTimeout(43);
        D(true);
      } catch (EngineException) {}
    }

    public bool IsIdle()
    {
      return state == 0;
    }

    public void Lookup(string domain)
    {
      // A null domain does nothing, and an empty one calls Interrupt instead of looking up.
      if (domain == null) {
        return;
      }
      if (domain.Length == 0) {
        Interrupt();
        return;
      }
      lock (fc) {
        if (state != 0) {
          throw new EngineException(531, "Busy performing current action.");
        }
        p();
        state = 1;
        hb = domain;
      }
      try {
        if (server.Length == 0) {
          ef(defaultServer);
          lock (fc) {
            a(true, true);
          }
          eD(BufferUtil.ToBytes("domain " + domain + "\r\n"));
          while (server.Length == 0) {
            this.r();
            // The marker is matched case-insensitively. Spaces and tabs after it are skipped, and
            // the name ends at the next space or tab. If the name runs to the line's end, the
            // out-of-range read is caught and the name takes the rest of the line.
            int start = it.ToLower().IndexOf("whois server:");
            int end = 0;
            if (start != -1) {
              try {
                start += "whois server:".Length;
                while (it[start] == ' ' || it[start] == '\t') {
                  start++;
                }
              }
              catch (Exception) {
              }
              try {
                end = start;
                while (it[end] != ' ' && it[end] != '\t') {
                  end++;
                }
              }
              catch (Exception) {
              }
              server = BufferUtil.Substring(it, start, end);
            }
          }
          lock (fc) {
            a(false, true);
          }
        }
        result.Length = 0;
        ef(server);
        this.w();
        eD(BufferUtil.ToBytes(domain + "\r\n"));
        try {
          // Reads while NA() is true or lines remain queued, ending each with CRLF. Exception code
          // 32000 ends the read quietly; any other is rethrown.
          while (NA() || Lines.Count > 0) {
            this.r();
            result.Append(it).Append("\r\n");
          }
        }
        catch (EngineException ex) {
          if (ex.e() != 32000) {
            throw;
          }
        }
      }
      finally {
        lock (fc) {
          try {
            a(false, true);
          }
          catch (EngineException) {
          }
          state = 0;
          this.Q();
        }
        // Checked after cleanup in finally, so a lookup that never found a registrar server fails
        // with error 125.
        if (server.Length == 0) {
          throw new EngineException(125, "Can't find registrar server for domain. Please supply in the Server property.");
        }
      }
    }

    public string GetResult()
    {
      return result.ToString();
    }

    public string GetServer()
    {
      return server;
    }

    public void SetServer(string value)
    {
      lock (fc) {
        if (state != 0) {
          throw new EngineException(531, "Busy performing current action.");
        }
        // Null is stored as an empty string, which makes the next lookup query the default server
        // again.
        server = value != null ? value : "";
      }
    }

    public string GetDefaultServer()
    {
      return defaultServer;
    }

    public void SetDefaultServer(string value)
    {
      lock (fc) {
        if (state != 0) {
          throw new EngineException(531, "Busy performing current action.");
        }
        defaultServer = value != null ? value : "";
      }
    }

    public int GetTimeout()
    {
      return Nr();
    }

    public void SetTimeout(int value)
    {
      eb(value);
    }

    public override void OnConnected(int statusCode, string description) {
      if (events != null) {
        events.FireConnected(statusCode, description);
      }
    }

    public override void OnConnectionStatus(string connectionEvent, int statusCode, string description, string extra) {
      if (events != null) {
        events.FireConnectionStatus(connectionEvent, statusCode, description);
      }
    }

    public override void OnDisconnected(int statusCode, string description)
    {
      if (events != null) {
        events.FireDisconnected(statusCode, description);
      }
    }

    public override void FireError(int errorCode, string description) {
      if (events != null) {
        events.FireError(errorCode, description);
      }
    }
  }
}
