/*
 * License provider that Snpp's LicenseProvider attribute names, reached through
 * LicenseManager.Validate. At runtime, a saved key becomes a ComponentLicense over the key's
 * NUL-terminated bytes and fills the Snpp instance's RuntimeLicense. Otherwise a key from
 * LicenseHelper is saved if one is obtained, and an empty license is returned.
 */
using System;
using System.ComponentModel;
using System.Text;
using Xmpp;

namespace nsoftware.IPWorks {
	internal sealed class SnppExtraValues : LicenseProvider {
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
			int sp = 0;
			ComponentLicense lic = null;

			if ( null == context ) return null;

			if (context.UsageMode == LicenseUsageMode.Runtime) {
				string s = null;

				try {
					s = context.GetSavedLicenseKey(type, null);
				}
				catch (System.Security.SecurityException) {}
				catch (System.UriFormatException) {}

				// Set a runtime license key on the component.
				if ( null != s ) {
					byte[] bytes = System.Text.Encoding.Default.GetBytes(s + "\0");
					lic = new ComponentLicense(bytes);

					// Throws InvalidCastException if instance is not a Snpp.
					Snpp c = (Snpp)instance;
					c.RuntimeLicense = s;
				}

				if ( null != lic ) return lic;
			}

			if (lic == null) {
				string key = null;

				try {
					key = LicenseHelper.b(32, type, ref sp);
				} catch(Exception) {}

				if ( null != key ) context.SetSavedLicenseKey(type, key);
			}

			return new ComponentLicense(null);
		}
	}
}
