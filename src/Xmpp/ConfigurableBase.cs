using System;
using System.Threading;

namespace Xmpp {
  /// <summary>
  /// Engine settings base: Config parses the setting and hands it to GetConfigValue, which each
  /// engine overrides for its own names and passes on to base for the rest. Also holds the action
  /// timeout, the event pump and the culture of the thread that made the engine.
  /// </summary>
  internal class ConfigurableBase : IEngineAccess {
    internal static int v, D, E;

    private int timeout = 0;
    private int actionStart = 0;
    private bool interrupted = false;
    private string culture = Thread.CurrentThread.CurrentCulture.Name;
    private string uiCulture = Thread.CurrentThread.CurrentUICulture.Name;

    /// <summary>Thread that alone parses received data; null lets any thread do it.</summary>
    internal Thread fi;

    public ConfigurableBase(object syncRoot = null) : base(syncRoot) {}

    public override string Config(string setting) {
      return GetConfigValue(new ClientOptions(setting));
    }

    protected internal virtual string GetConfigValue(ClientOptions option) {
      if (option.Is("NodeID") && option.IsQuery()) return NodeIdProvider.GetNodeId();
      return "";
    }

    /// <summary>Timeout of an action in seconds; 0 waits without limit.</summary>
    public int q() { return timeout; }
    public void W(int value) { timeout = value; }

    /// <summary>Starts timing an action, clearing an earlier interrupt (U), and ends it (C).</summary>
    internal void U() { interrupted = false; actionStart = Environment.TickCount; if (actionStart == 0) actionStart = 1; }
    internal void C() { actionStart = 0; }

    /// <summary>Gives other threads the lock for a moment so their events can run.</summary>
    public void DoEvents() {
      lock (fc) Monitor.Wait(fc, 10);
    }

    /// <summary>Wait step of a blocking action: pumps events, then fails once interrupted or once the timeout has passed.</summary>
    internal void eG() {
      DoEvents();
      if (interrupted) throw new EngineException(302, "Interrupted.");
      if (actionStart != 0 && timeout > 0 && unchecked(Environment.TickCount - actionStart) >= timeout * 1000)
        throw new EngineException(201, "Timeout.");
    }

    /// <summary>Stops the current action; an engine's Hangup that passes on to this one ends a wait in eG.</summary>
    public void Interrupt() { Hangup(); }
    internal virtual void Hangup() { interrupted = true; }

    public void Dispose() { Dispose(true); }
    public virtual void Dispose(bool disposing) {}

    /// <summary>Culture (h) and UI culture (x) that worker threads of this engine take on.</summary>
    internal string h() { return culture; }
    internal void N(string value) { culture = value; }
    internal string x() { return uiCulture; }
    internal void g(string value) { uiCulture = value; }

    /// <summary>Data passing a connection of this engine: direction 0 sent, 1 received.</summary>
    internal virtual void R(int direction, byte[] data, int offset, int count) {}

    /// <summary>Count bytes of received data handed on to the engine.</summary>
    internal virtual void r(int count) {}
  }
}
