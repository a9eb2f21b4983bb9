/*
 * License provider for Tftp: at runtime a key saved in the license context is turned into a
 * ComponentLicense and copied onto the Tftp instance. Otherwise LicenseHelper supplies a key,
 * which is saved into the context when present, and a license without key data is returned.
 */
namespace nsoftware.IPWorks {
using System;
using System.Text;
using System.ComponentModel;
using nsoftware.IPWorks;
using global::Xmpp;
internal sealed class TftpExtraValues : System.ComponentModel.LicenseProvider {

  public override License GetLicense(LicenseContext context, Type type, Object instance, bool allowExceptions) {
    int check = 0;
    ComponentLicense license = null;
    String key;
    if (context == null) return null;

    if (context.UsageMode == LicenseUsageMode.Runtime) {
      key = null;
      try {
        key = context.GetSavedLicenseKey(type, null);
      } catch(System.Security.SecurityException) {
      } catch(UriFormatException) {
      }
      if (key != null) {
        // The key plus a NUL terminator, encoded with the default encoding, forms the license
        // data; for example "ab" becomes three bytes.
        license = new ComponentLicense(Encoding.Default.GetBytes(key + "\0"));
        ((Tftp)instance).RuntimeLicense = key;
      }
      if (license != null) return license;
    }

    key = null;
    try {
      key = LicenseHelper.b(46, type, ref check);
    } catch(Exception) { }
    if (key != null) {
      context.SetSavedLicenseKey(type, key);
    }
    // This path returns a license with null data whether or not a key was found and saved.
    return new ComponentLicense(null);
  }

}
}
