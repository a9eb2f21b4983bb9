using System;

namespace Xmpp {
  internal static class Defaults {
    /// <summary>Empty value.</summary>
    public static readonly byte[] B = new byte[0];

    /// <summary>Major version of the operating system.</summary>
    public static int W() { return Environment.OSVersion.Version.Major; }
  }
}
