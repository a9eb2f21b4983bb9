using System;

namespace Xmpp {
  /// <summary>Error raised inside an engine: a numeric code and its description (the Message).</summary>
  internal class EngineException : Exception {
    private int code;

    public EngineException(Exception inner, int code, string message) : base(message, inner) { this.code = code; }
    public EngineException(int code, string message) : base(message) { this.code = code; }
    // Wrapping another engine error keeps its code; any other cause gets -1.
    public EngineException(Exception inner) : this(inner, inner is EngineException ? ((EngineException) inner).code : -1, inner.Message) {}
    public EngineException(string message) : this(-1, message) {}

    /// <summary>Error code.</summary>
    public int e() { return code; }

    /// <summary>Error description.</summary>
    public string f() { return Message; }

    /// <summary>The text used when a caught exception is quoted in a new error message.</summary>
    public static string T(Exception ex) { return ex.Message; }
  }

  /// <summary>Engine error raised by the socket, adapter and dial-up engines.</summary>
  internal class ProtocolException : EngineException {
    public ProtocolException(int code, string message) : base(code, message) {}
  }
}
