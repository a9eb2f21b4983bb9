/*
 * License provider named by Ipmonitor's attribute. At runtime, a saved key becomes a
 * ComponentLicense and is written into the instance's RuntimeLicense. Without a saved key, or
 * outside runtime, it asks LicenseHelper.b under code 60, saves any result in the context, and
 * returns a ComponentLicense built from null.
 */
namespace nsoftware.IPWorks {
using global::Xmpp;
using System;
using System.Security;
using System.ComponentModel;
using System.Text;

internal sealed class IpmonitorExtraValues : LicenseProvider
{
  public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
    int ret = 0;
    License license = null;

    // A null context yields no license rather than an exception.
    if(null == context)
      return null;

    if (context.UsageMode == LicenseUsageMode.Runtime) {
      string key = null;

      try {
        key = context.GetSavedLicenseKey(type, null);
      }
      catch (System.Security.SecurityException) {
      }
      catch (System.UriFormatException) {
      }

      if (key != null) {
        // The key is null-terminated and converted with the system default encoding.
        license = new ComponentLicense(Encoding.Default.GetBytes(key + "\0"));
        
        // Ipmonitor's constructor passes itself as the instance, so this cast matches that call.
        Ipmonitor c_instance = (Ipmonitor)instance; 
        c_instance.RuntimeLicense = key;
      }

      if (license != null) {
        return license;
      }
    }

    if(license == null) {
      string licenseStr = null;
      try {
        licenseStr = LicenseHelper.b(60, type, ref ret);
      }
      catch (Exception) {
      }
      if (licenseStr != null) {
        context.SetSavedLicenseKey(type, licenseStr);
      }
    }
    
    return new ComponentLicense(null);
  }
}
}
