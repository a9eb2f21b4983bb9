using System;
using System.Security;
using System.Security.Permissions;
using System.ComponentModel;
using System.Text;
using System.Runtime.InteropServices;

namespace nsoftware.IPWorks {
/// <summary>
/// Licence provider for Webdav. A saved key is returned as the licence only in runtime mode;
/// otherwise a key is looked up and saved, and a licence with no key bytes is returned.
/// </summary>
internal sealed class WebdavExtraValues : LicenseProvider {
  public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
  {
    {
      int lic_len = 0;
      global::Xmpp.ComponentLicense lic_worker = null;
      string lic_tmp;
      Webdav lic_obj;
      // With no context there is nothing to read or save, so no licence is given.
      if (null == context) { return null; }
      if (context.UsageMode == LicenseUsageMode.Runtime) {
        lic_tmp = null;
        try {
          lic_tmp = context.GetSavedLicenseKey(type, null);
        } catch (SecurityException e) {
        } catch (UriFormatException e) {
        }
        if (null != lic_tmp) {
          // The key is passed on as bytes with a trailing zero character appended.
          lic_worker = new global::Xmpp.ComponentLicense(Encoding.Default.GetBytes(lic_tmp + (char)0));
          // The cast throws InvalidCastException if the instance is not a Webdav.
          lic_obj = (Webdav)instance;
          lic_obj.RuntimeLicense = lic_tmp;
        }
        if (null != lic_worker) { return lic_worker; }
      }
      if (null == lic_worker) {
        lic_tmp = null;
        try {
          lic_tmp = global::Xmpp.LicenseHelper.b(57, type, ref lic_len);
        } catch (Exception e) {
        }
        if (null != lic_tmp) {
          // Saving the key here lets a later runtime lookup find it through GetSavedLicenseKey.
          context.SetSavedLicenseKey(type, lic_tmp);
        }
      }
      return new global::Xmpp.ComponentLicense((byte[])null);
    }
  }
  }
[ComVisible(false)]
public class AboutWebdavTypeEditor : global::Xmpp.TypeEditorBase
{
  /// <summary>
  /// Hands the about-box edit to the shared base with the code this component uses.
  /// </summary>
  public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
  {
    return p(57, context, provider, value);
  }
}
}
