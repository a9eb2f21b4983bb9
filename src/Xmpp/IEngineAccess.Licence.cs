using System;

namespace Xmpp {
  public abstract partial class IEngineAccess {
    /// <summary>Shared empty buffer.</summary>
    internal static readonly byte[] X = new byte[0];

    /// <summary>Line end (CR LF).</summary>
    internal static readonly byte[] l = { 13, 10 };

    /// <summary>Whether the engine itself is licensed; this build holds no licence.</summary>
    internal static bool R() { return false; }

    /// <summary>Whether the code runs under Mono.</summary>
    internal static bool IsMono() { return Type.GetType("Mono.Runtime") != null; }
  }
}
