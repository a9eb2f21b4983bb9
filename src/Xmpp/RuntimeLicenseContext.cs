using System;
using System.ComponentModel;
using System.Reflection;

namespace Xmpp {
  /// <summary>Runtime licence context used inside web requests; it holds no saved key.</summary>
  internal sealed class RuntimeLicenseContext : LicenseContext {
    public override LicenseUsageMode UsageMode { get { return LicenseUsageMode.Runtime; } }

    public override string GetSavedLicenseKey(Type type, Assembly resourceAssembly) { return null; }
  }
}
