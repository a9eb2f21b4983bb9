/*
 * License provider for Smtp; a null context yields null. At runtime, a saved key becomes a
 * ComponentLicense over the key's NUL-terminated bytes and is copied into the Smtp instance's
 * RuntimeLicense. Otherwise a key from LicenseHelper is saved to the context if one is obtained,
 * and an empty ComponentLicense is returned.
 */
using System;
using System.ComponentModel;
using System.Text;
using Xmpp;

namespace nsoftware.IPWorks {
	internal sealed class SmtpExtraValues : LicenseProvider {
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

					Smtp c = (Smtp)instance;
					c.RuntimeLicense = s;
				}

				if ( null != lic ) return lic;
			}

			if (lic == null) {
				string key = null;

				try {
					// Failures are swallowed, so no key gets saved.
					key = LicenseHelper.b(23, type, ref sp);
				} catch(Exception) {}

				if ( null != key ) context.SetSavedLicenseKey(type, key);
			}

			return new ComponentLicense(null);
		}
	}
}
