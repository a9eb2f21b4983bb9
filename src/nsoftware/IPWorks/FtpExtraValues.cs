/*
 * Supplies licenses for Ftp components. At runtime a saved license key becomes a ComponentLicense
 * and is copied into the Ftp instance's RuntimeLicense. With no saved key, or outside runtime, a
 * key is requested from LicenseHelper and saved to the context, and a license without key bytes is
 * returned.
 */
using System;
using System.ComponentModel;
using Xmpp;

namespace nsoftware.IPWorks
{
	internal sealed class FtpExtraValues : LicenseProvider
	{
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
		{
			int _ratnum = 0;
			ComponentLicense temp_lic = null;

			if (context == null)
			{
				return null;
			}

			if (context.UsageMode == LicenseUsageMode.Runtime)
			{
				string key = null;
				try
				{
					key = context.GetSavedLicenseKey(type, null);
				}
				catch (System.Security.SecurityException) { }
				catch (UriFormatException) { }

				if (key != null)
				{
					// The key gets a trailing null character before conversion to bytes in the
					// system default encoding.
					temp_lic = new ComponentLicense(System.Text.Encoding.Default.GetBytes(key + "\0"));
					Ftp dobj = (Ftp)instance;
					dobj.RuntimeLicense = key;
				}

				if (temp_lic != null)
				{
					return temp_lic;
				}
			}
			
			if (temp_lic == null)
			{
				string _lk = null;
				try
				{
					 _lk = LicenseHelper.b( 17, type, ref _ratnum );
				}
				catch (Exception) { }
				if (_lk != null) context.SetSavedLicenseKey(type, _lk);
			}

			return new ComponentLicense( null );
		}
	}
}
