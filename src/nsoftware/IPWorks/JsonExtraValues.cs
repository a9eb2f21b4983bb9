/*
 * License provider for the Json component. At runtime it first tries a key saved in the license
 * context; if one is found, it builds the license from it and copies the key onto the Json
 * instance. Otherwise it asks LicenseHelper.b for a key, saves any result to the context, and
 * returns a license built with no key.
 */
using System;
using System.ComponentModel;
using System.Security;

namespace nsoftware.IPWorks{
 	internal sealed class JsonExtraValues : LicenseProvider {
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
			int err = 0; global::Xmpp.ComponentLicense lic = null; String key; Json p1;
			// A null context yields no license at all, before any key is looked up.
			if (context == null) return null;

			/* At runtime, try saved key first. */
			if (context.UsageMode == LicenseUsageMode.Runtime) {
				key = null;
				try { key = context.GetSavedLicenseKey(type, null); }
				catch (SecurityException) {}
				catch (UriFormatException) {}
				
				if (key != null) {
					lic = new global::Xmpp.ComponentLicense((System.Text.Encoding.Default.GetBytes(key + "\0")));
					p1 = (Json)instance; p1.RuntimeLicense = key;
				}
				if (lic != null)
					return lic;
			}

			// Reached at design time, or at runtime when no saved key exists; any exception from b
			// is swallowed, so key stays null and nothing is saved.
			if (lic == null) {
				key = null;							
				try { key = global::Xmpp.LicenseHelper.b(68, type, ref err); }
				catch (Exception) {}
				if (key != null) context.SetSavedLicenseKey(type, key);
			}
			return new global::Xmpp.ComponentLicense(null);
		}
 	}
}
