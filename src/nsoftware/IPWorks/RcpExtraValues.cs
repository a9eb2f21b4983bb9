/*
 * Supplies licenses for Rcp. At runtime a saved key, if present, is wrapped, copied into the Rcp
 * instance's RuntimeLicense and returned. Otherwise LicenseHelper.b is called with code 45, any
 * key found is saved into the context, and a ComponentLicense built from null is returned.
 */
namespace nsoftware.IPWorks {
	using System;
	using System.ComponentModel;
	using global::Xmpp;

	internal sealed class RcpExtraValues : LicenseProvider {
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
			if (null == context) return null;
			int status = 0;
			License license = null;

			if (context.UsageMode == LicenseUsageMode.Runtime) {
				string key = null;
				try {
					key = context.GetSavedLicenseKey(type, null);
				} catch (System.Security.SecurityException) {
				} catch (UriFormatException) {
				}
				if (key != null) {
					license = new global::Xmpp.ComponentLicense(System.Text.Encoding.Default.GetBytes(key + '\0'));
					// The cast assumes the instance is an Rcp; the key stored here is the rtk that
					// Rcp's later deferred license step uses.
					Rcp c = (Rcp) instance;
					c.RuntimeLicense = key;
				}
				if (license != null) return license;
			}

			if (license == null) {
				string key = null;
				try {
					key = global::Xmpp.LicenseHelper.b(45, type, ref status);
				} catch (Exception) {
				}
				if (key != null) {
					context.SetSavedLicenseKey(type, key);
				}
			}

			return new ComponentLicense(null);
		}
	}

}
