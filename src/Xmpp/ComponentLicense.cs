using System;
using System.ComponentModel;
using System.Text;

namespace Xmpp {
  /// <summary>Licence object handed back by the license providers; holds the saved key bytes, or null.</summary>
  internal sealed class ComponentLicense : License {
    private byte[] key;

    public ComponentLicense(byte[] key) { this.key = key; }

    public override string LicenseKey {
      get { return key == null ? null : Encoding.Default.GetString(key).TrimEnd('\0'); }
    }

    public override void Dispose() { key = null; }
  }
}
