/*
 * License provider and about-box editor for Netclock, following the same steps as Netcode's but
 * using product number 43.
 */
using System;
using Xmpp;

namespace nsoftware.IPWorks {
    internal sealed class NetclockExtraValues : System.ComponentModel.LicenseProvider {
    public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, Type type, Object instance, bool allowExceptions) {
  int retcode = 0; ComponentLicense l = null;

  // Returning null tells LicenseManager there is no license.
  if (null == context) {return null;}

  if (context.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
   String savedKey = null;
   try {
    // Security and URI errors while reading the saved key count as no saved key.
    savedKey = context.GetSavedLicenseKey(type, null);
   } catch (System.Security.SecurityException) {
   } catch (UriFormatException) {
   }

   // The instance must be a Netclock, because a null or different instance would make the
   // RuntimeLicense assignment throw.
   if (savedKey != null) {
    l = new ComponentLicense(System.Text.Encoding.Default.GetBytes(savedKey + "\0"));
    ((Netclock)instance).RuntimeLicense = savedKey;
   }

   if (l != null) return l;
  }

  if (l == null) {
   String key = null;
   try {
    key = LicenseHelper.b(43, type, ref retcode);
   } catch (Exception) {
   }
   if (key!=null) {
    // Saves the key in the context; GetSavedLicenseKey in the run-time branch is where a saved key
    // is read.
    context.SetSavedLicenseKey(type, key);
   }
  }

  // Returns a license with no key whenever no saved key was used.
  return new ComponentLicense(null);
 }
}

[System.Runtime.InteropServices.ComVisible(false)]
public class AboutNetclockTypeEditor : global::Xmpp.TypeEditorBase {
 public override Object EditValue(System.ComponentModel.ITypeDescriptorContext context, System.IServiceProvider provider, Object value) {
  // Hands the call to the base editor with 43, the number this file passes to LicenseHelper.
  return p(43, context, provider, value);
 }
}
}
