/*
 * Supplies the license provider that LicenseManager uses for Webupload, and a type editor that
 * forwards editing to the inherited p with 51, the same number the key lookup uses.
 */
using System;
using System.Text;
using System.Data;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Runtime.InteropServices;
using Xmpp;

namespace nsoftware.IPWorks
{
	internal sealed class WebuploadExtraValues : LicenseProvider
	{
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
		{
			int dt = 0; ComponentLicense l = null; string ks;
			if (context == null)return null;
			if (context.UsageMode == LicenseUsageMode.Runtime)
			{
				ks = null;
				// Security and URI-format errors from reading the saved key are swallowed, so a
				// missing key just falls through to the lookup below.
				try {ks = context.GetSavedLicenseKey(type, null);} catch (System.Security.SecurityException) {} catch (UriFormatException) {}
				if (ks != null)
				{
					l = new ComponentLicense(System.Text.Encoding.Default.GetBytes(ks + "\0"));
					((Webupload) instance).RuntimeLicense = ks;
				}
				if (l != null) return l;
			}
			if (l == null) 
			{											 
				ks = null;
				// This runs at design time, or at runtime when no saved key was found; a non-null
				// key is saved into the context.
				try {ks = LicenseHelper.b(51, type, ref dt);} catch (Exception) {}
				if (ks != null) context.SetSavedLicenseKey(type, ks);
			}
			// Whatever the lookup gave, this path returns a license built from null rather than
			// failing.
			return new ComponentLicense(null);
		}	
	}
}

namespace nsoftware.IPWorks
{
	[System.Runtime.InteropServices.ComVisible(false)]
	public class AboutWebuploadTypeEditor : TypeEditorBase
	{
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) { return p(51, context, provider, value);}
	}
}
