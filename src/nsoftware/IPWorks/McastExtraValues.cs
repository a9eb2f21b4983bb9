/*
 * License provider that Mcast's constructor reaches through LicenseManager.Validate. At run time a
 * key saved in the context becomes a ComponentLicense and is copied into the instance's
 * RuntimeLicense. Otherwise LicenseHelper.b is asked for a key, which is saved into the context
 * unless null, and an empty ComponentLicense is returned.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Web.UI;
using Xmpp;
namespace nsoftware.IPWorks  {
    internal sealed class McastExtraValues : LicenseProvider {
        public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
            int retError = 0;
            ComponentLicense license = null;
            bool licResult;
            if (null == context) {
            return null;
            }
            licResult = (context.UsageMode == LicenseUsageMode.Runtime);
            if (licResult) {
            string cachedKey = null;
            try
            {
            // Security or URI format errors while reading count as no saved key.
            cachedKey = context.GetSavedLicenseKey(type, null);
            }
            catch (System.Security.SecurityException) {
            }
            catch (System.UriFormatException){
            }
            // instance must be a Mcast here, or the cast throws.
            if (cachedKey != null) {
                license = new ComponentLicense(Encoding.Default.GetBytes(cachedKey + "\0"));
                    ((Mcast)instance).RuntimeLicense = cachedKey;
            }
            if (license != null) {return license;}
            }
            if (license == null) {
            string key = null;
            try {
            key = LicenseHelper.b(26, type, ref retError);
            } catch (Exception ) {}
            if (key != null) {
                    context.SetSavedLicenseKey(type, key);
            }
            }
            // Design mode and a missing saved key both end here.
            return new ComponentLicense(null);
        }
    }
}
