/*
 * A license provider for the Htmlmailer component. At runtime it builds a license from the key
 * that the license context saved for the type, and records that key on the instance. Otherwise it
 * asks a helper for a key, saves any key it gets into the context, and returns a license built
 * from null. With no context it returns null. The type editor class passes its design-time edits
 * to its base.
 */
using System;
using System.ComponentModel;
using nsoftware.IPWorks;

namespace nsoftware.IPWorks{
	internal sealed class HtmlmailerExtraValues : LicenseProvider
	{
		public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, System.Type type, object instance, bool allowExceptions){

			int numlics = 0;

			global::Xmpp.ComponentLicense result = null;

			if (null != context){

				if (context.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime){
					string searchData = null;
					
					// Security and URI-format exceptions from reading the saved key are swallowed.
					// This leaves searchData null, so control falls through to the key-lookup
					// block below.
					try{
						searchData = context.GetSavedLicenseKey(type, null);
					}
					catch (System.Security.SecurityException ){
					}
					catch (System.UriFormatException ){
					}
					
					if (searchData != null ){
					
						// The saved key is converted with the platform default encoding, and a
						// trailing NUL is appended before the bytes go to the license object.
						result = new global::Xmpp.ComponentLicense( System.Text.Encoding.Default.GetBytes(searchData + "\0") );
						
						Htmlmailer instanceConverted = (Htmlmailer) instance;
						
						instanceConverted.RuntimeLicense = searchData;
					}

					if ( result != null )
					{
						return result;
					}

				}

				if ( result == null )
				{
				   string licenseKey = null;
				   try{
					  licenseKey = global::Xmpp.LicenseHelper.b(42, type, ref numlics);
					}
					catch (Exception)
					{
					}
					// Only a non-null key is written back into the context. The license returned
					// next is built from null in either case.
					if (licenseKey != null)
					{
						context.SetSavedLicenseKey(type, licenseKey);
					}
					
				}

				return new global::Xmpp.ComponentLicense(null);

			}

			return null;

		}

	}

	///<summary>Designer enabled type editor used with the object properties.</summary>
    [System.Runtime.InteropServices.ComVisible(false)]
	public class AboutHtmlmailerTypeEditor : global::Xmpp.TypeEditorBase {
		public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value) {
			return base.p(42, context, provider, value);
		}

	}

}
