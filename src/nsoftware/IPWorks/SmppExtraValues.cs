/*
 * Grants Smpp licenses: at runtime a key saved in the license context becomes the license and is
 * copied onto the instance; otherwise LicenseHelper.b supplies a key to save in the context, and a
 * license built from null is returned.
 */
using System;
using System.ComponentModel;

namespace nsoftware.IPWorks {
	internal sealed class SmppExtraValues : LicenseProvider {
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
			int codebase = 0;
			global::Xmpp.ComponentLicense retval = null;
			string key;
			Smpp target;

			if (null == context) {
				return null;
			}

			if (context.UsageMode == LicenseUsageMode.Runtime) {
				key = null;
				try {
					key = context.GetSavedLicenseKey(type, null);
				} catch (System.Security.SecurityException) {
				} catch (System.UriFormatException) {
				}

				if (null != key) {
					// The key's bytes in the default code page, followed by a trailing zero byte.
					retval = new global::Xmpp.ComponentLicense(System.Text.Encoding.Default.GetBytes(key + '\0'));
					target = (Smpp)instance;
					target.RuntimeLicense = key;
				}

				if (null != retval) {
					return retval;
				}
			}

			if (null == retval) {
				key = null;
				try {
					// Any failure here is swallowed, so key stays null and nothing is saved.
					key = global::Xmpp.LicenseHelper.b(71, type, ref codebase);
				} catch (Exception) {
				}
				if (null != key) {
					context.SetSavedLicenseKey(type, key);
				}
			}

			return new global::Xmpp.ComponentLicense(null);
		}
	}
}
