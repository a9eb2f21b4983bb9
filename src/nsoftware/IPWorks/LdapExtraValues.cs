/*
 * License provider for Ldap. At run time it turns a key saved in the license context into a
 * ComponentLicense and copies the key into the instance's RuntimeLicense. Otherwise it asks
 * LicenseHelper.b for a key, saves any non-null key into the context, and returns an empty
 * ComponentLicense. A null context yields null.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Web.UI;
using Xmpp;
namespace nsoftware.IPWorks  {
    internal sealed class LdapExtraValues : LicenseProvider {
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
            // Security or URI format errors while reading are treated as having no saved key.
            cachedKey = context.GetSavedLicenseKey(type, null);
            }
            catch (System.Security.SecurityException) {
            }
            catch (System.UriFormatException){
            }
            // instance must be an Ldap here, or the cast throws.
            if (cachedKey != null) {
                license = new ComponentLicense(Encoding.Default.GetBytes(cachedKey + "\0"));
                    ((Ldap)instance).RuntimeLicense = cachedKey;
            }
            if (license != null) {return license;}
            }
            if (license == null) {
            string key = null;
            try {
            key = LicenseHelper.b(33, type, ref retError);
            } catch (Exception ) {}
            if (key != null) {
                    context.SetSavedLicenseKey(type, key);
            }
            }
            // Reached in design mode or when no key was saved; either way the license carries no
            // bytes.
            return new ComponentLicense(null);
        }
    }
}
