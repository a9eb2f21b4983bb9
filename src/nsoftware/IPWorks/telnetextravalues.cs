/*
 * License provider for Telnet: at runtime a key already saved in the license context becomes a
 * ComponentLicense and is copied onto the Telnet instance. Otherwise a key is requested from
 * LicenseHelper, saved into the context if one comes back, and a license without key data is
 * returned.
 */
namespace nsoftware.IPWorks {
using System;
using System.Data;
using System.Text;
using System.ComponentModel;
using nsoftware.IPWorks;
using global::Xmpp;
internal sealed class TelnetExtraValues : System.ComponentModel.LicenseProvider {
  
  public override License GetLicense(LicenseContext context, Type type, Object instance, bool allowExceptions) {
    int check = 0;
    ComponentLicense license = null;
    String key;
    if (context == null) return null;

    if (context.UsageMode == LicenseUsageMode.Runtime) {
      key = null;
      // Security and URI format errors while reading the saved key are swallowed, leaving key null
      // so control falls through to the LicenseHelper path.
      try {
        key = context.GetSavedLicenseKey(type, null);
      } catch(System.Security.SecurityException) {
      } catch(UriFormatException) {
      }
      if (key != null) {
        license = new ComponentLicense(Encoding.Default.GetBytes(key + "\0"));
        ((Telnet)instance).RuntimeLicense = key;
      }
      if (license != null) return license;
    }

    key = null;
    try {
      key = LicenseHelper.b(19, type, ref check);
    } catch(Exception) { }
    if (key != null) {
      context.SetSavedLicenseKey(type, key);
    }
    // Returned whether or not a key was found; a null context earlier yields no license at all.
    return new ComponentLicense(null);
  }

}
}
