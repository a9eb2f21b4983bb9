/*
 * Supplies Rss licenses through the .NET LicenseProvider mechanism and adds a design-time editor
 * that defers to an inherited helper.
 */
#pragma warning disable 1591
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Xmpp;
namespace nsoftware.IPWorks{
    internal sealed class RssExtraValues : LicenseProvider {
		public override License GetLicense(LicenseContext context, Type type, Object instance, bool allowExceptions){
			int lr = 0;
			ComponentLicense lic = null;
			if (!(null == context)){
				if (context.UsageMode == LicenseUsageMode.Runtime){
					string key = null;
					try {
						// Security and URI-format errors are swallowed, leaving key null.
						key = context.GetSavedLicenseKey(type, null);
					} catch (System.Security.SecurityException) {
					} catch (UriFormatException) {}
					if (null != key){
						// The key gets a trailing NUL before encoding and is copied onto the
						// instance, which must therefore be an Rss.
						lic = new ComponentLicense(System.Text.Encoding.Default.GetBytes(key + "\0"));
						((Rss) instance).RuntimeLicense = key;
					}
					if (lic != null) return (License) lic;
				}
				if (null == lic){
					string lr__ = null;
					try {
						lr__ = LicenseHelper.b(59, type, ref lr);
					} catch (Exception){};
					// Outside a runtime hit, a key from the helper, if any, is saved on the
					// context.
					if (null != lr__) context.SetSavedLicenseKey(type, lr__);
				}
                return new ComponentLicense(null);
			}
			return null;
		}
    }
   [ComVisible(false)]
	public class AboutRssTypeEditor : TypeEditorBase {
      public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
         return this.p(59, context, provider, value);
      }
	}
}
#pragma warning restore 1591
