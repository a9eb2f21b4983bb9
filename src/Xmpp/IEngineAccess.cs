using System;

namespace Xmpp {
  /// <summary>
  /// Root of every engine: the sync root the engine locks (fc), the charset its text events use,
  /// the configuration entry point and the pending error of the current action (o).
  /// </summary>
  public abstract partial class IEngineAccess {
    internal object fc;
    private string charset = "";

    /// <summary>The error recorded during the current action; A() throws it.</summary>
    internal EngineException o;

    internal IEngineAccess(object syncRoot) { fc = syncRoot; }

    /// <summary>Sets ("name=value") or queries ("name") a configuration setting.</summary>
    public abstract string Config(string setting);

    /// <summary>Charset of the engine's text; empty means the system default.</summary>
    public string GetCharset() { return charset; }
    public void Q(string value) { charset = value; }

    public object GetSyncRoot() { return fc; }
    public void SetSyncRoot(object value) { fc = value; }

    /// <summary>Records ex (wrapped as an EngineException) as the pending error; null clears it.</summary>
    internal void d(Exception ex) {
      o = ex == null ? null : (ex as EngineException ?? new EngineException(ex));
    }

    /// <summary>Throws the pending error, if any, and clears it.</summary>
    internal void A() {
      EngineException e = o;
      if (e == null) return;
      o = null;
      throw e;
    }

    /// <summary>Reports an error through the Error event without stopping the action.</summary>
    internal void J(EngineException e) { FireError(e.e(), e.f()); }

    public virtual void FireError(int code, string description) {}
  }
}
