/*
 * Decides the Odata license for LicenseManager, and a null context yields null. At runtime, a
 * saved key that can be read (security or URI errors count as none) becomes a ComponentLicense
 * over its zero-terminated bytes. The key is also copied into the instance's RuntimeLicense, and
 * that license is returned. Otherwise LicenseHelper.b with 81 supplies a key, which is saved into
 * the context if it is non-null, and a ComponentLicense built from null is returned.
 */
namespace nsoftware.IPWorks {
	using System;
	using System.Text;
	using System.Security;
	using System.ComponentModel;
	
	using global::Xmpp;

	internal sealed class OdataExtraValues : LicenseProvider
	{
		public override License GetLicense( LicenseContext context, Type type, object instance, bool allowExceptions )
		{
			int Status = 0;
			ComponentLicense savedLicense = null;
			if( context == null ) return null;
			if( context.UsageMode == LicenseUsageMode.Runtime ) {
				string savedLicenseKey = null;
				try {
					savedLicenseKey = context.GetSavedLicenseKey( type, null );
				} catch( SecurityException ) {
				} catch( UriFormatException ) {}
				if( savedLicenseKey != null ) {
					byte[] savedLicenseKeyBytes = Encoding.Default.GetBytes( savedLicenseKey + "\0" );
					savedLicense = new ComponentLicense(savedLicenseKeyBytes);
					Odata c = (Odata) instance;
					c.RuntimeLicense = savedLicenseKey;
				}
				if( savedLicense != null ) {
					return savedLicense;
				}
			}
			if ( savedLicense == null ) {
				string licenseKey = null;
				try {
					licenseKey = LicenseHelper.b(81, type, ref Status);
				} catch( Exception ) {}
				if( licenseKey != null ) {
					context.SetSavedLicenseKey( type, licenseKey );
				}
			}
			return new ComponentLicense(null);
		}
	}
}
