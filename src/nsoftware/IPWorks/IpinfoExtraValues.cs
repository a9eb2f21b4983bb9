/*
 * License provider for Ipinfo. At runtime, a saved license key becomes a ComponentLicense and is
 * also copied into the instance's RuntimeLicense. If no key was saved, or outside runtime, it asks
 * LicenseHelper.b for a key under code 15, saves any result in the context, and returns a
 * ComponentLicense built from null.
 */
namespace nsoftware.IPWorks {
using global::Xmpp;
using System;
using System.Security;
using System.ComponentModel;
using System.Text;

internal sealed class IpinfoExtraValues : LicenseProvider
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
        // The key is null-terminated before conversion with the system default encoding.
        license = new ComponentLicense(Encoding.Default.GetBytes(key + "\0"));
        
        // The cast throws if the instance is not an Ipinfo.
        Ipinfo c_instance = (Ipinfo)instance; 
        c_instance.RuntimeLicense = key;
      }

      if (license != null) {
        return license;
      }
    }

    if(license == null) {
      string licenseStr = null;
      try {
        licenseStr = LicenseHelper.b(15, type, ref ret);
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
