using System;
using Xmpp;

namespace nsoftware.IPWorks {
internal sealed class XmlpExtraValues : System.ComponentModel.LicenseProvider {
    public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, Type type, Object instance, bool allowExceptions) {
  int retcode = 0; ComponentLicense l = null;

  // A null context gives no license at all, not the keyless one returned at the end.
  if (null == context) {return null;}

  if (context.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
   String savedKey = null;
   try {
    // Both exceptions count as no saved key.
    savedKey = context.GetSavedLicenseKey(type, null);
   } catch (System.Security.SecurityException) {
   } catch (UriFormatException) {
   }

   if (savedKey != null) {
    // The key is passed as NUL-terminated bytes in the system default encoding, and instance must
    // be an Xmlp or the cast below throws.
    l = new ComponentLicense(System.Text.Encoding.Default.GetBytes(savedKey + "\0"));
    ((Xmlp)instance).RuntimeLicense = savedKey;
   }

   if (l != null) return l;
  }

  if (l == null) {
   String key = null;
   try {
    key = LicenseHelper.b(54, type, ref retcode);
   } catch (Exception) {
   }
   if (key!=null) {
    context.SetSavedLicenseKey(type, key);
   }
  }

  // Also reached after saving a new key, and this license carries no key.
  return new ComponentLicense(null);
 }
}

[System.Runtime.InteropServices.ComVisible(false)]
public class AboutXmlpTypeEditor : global::Xmpp.TypeEditorBase {
 public override Object EditValue(System.ComponentModel.ITypeDescriptorContext context, System.IServiceProvider provider, Object value) {
  // Code 54 selects Xmlp's about information.
  return p(54, context, provider, value);
 }
}
}
