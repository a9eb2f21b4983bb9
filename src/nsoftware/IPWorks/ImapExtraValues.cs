using System;
using System.Text;
using System.ComponentModel;
using Xmpp;

namespace nsoftware.IPWorks {
internal sealed class ImapExtraValues : LicenseProvider {



/// <summary>
/// Runtime usage returns the license saved for the type, whatever its content. Otherwise, or when
/// nothing was saved, it fetches the development license and stores it in the context. The method
/// never returns null except when context is null.
/// </summary>
public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
            

            int keyRespBuf = 0;
            ComponentLicense licFile = null;
            string licString;
            Imap c = null;

            if (null == context) {
                return null;
            }

            // Only runtime contexts have a saved key worth reading; design-time goes straight to
            // fetching the development license below.
            if (context.UsageMode == LicenseUsageMode.Runtime) {
                licString = null;
                try {
                    licString = context.GetSavedLicenseKey(type, null);
                } catch (System.Security.SecurityException) {
                    // This exception may happen in ASP.NET under medium trust. 
                } catch (UriFormatException) {
                    // This exception may happen (so far only seen in ASP.NET under medium trust. 
                }

                // The cast assumes the instance is an Imap; any other non-null instance throws
                // InvalidCastException here.
                if (licString != null) {
                    // The key is terminated with one NUL character before encoding, so a key of 10
                    // characters becomes 11 bytes under the system default code page.
                    licFile = new ComponentLicense(System.Text.Encoding.Default.GetBytes(licString + "\0"));
                    c = (Imap)instance;
                    c.RuntimeLicense = licString;
                }
                
                if (licFile != null) {
                    return licFile;    
                }   
            }

            // This is reached at design time, or at runtime when no key was saved. A successful
            // runtime lookup has already returned.
            if (licFile == null) {
                // Check for changes in set license string:
                licString = null;
                try {
                    // Any failure is swallowed so that license lookup never throws to the caller.
                    // licString then stays null and nothing is saved.
                    licString = LicenseHelper.b( (int)31, type, ref keyRespBuf);                    
                } catch (System.Exception) {
                }
    
                if (licString != null) {
                    // Saving the key here lets a later runtime context find it through
                    // GetSavedLicenseKey.
                    context.SetSavedLicenseKey(type, licString);
                }
            }
            // An empty license is returned even when no key was found, so LicenseManager.Validate
            // does not fail for lack of a license.
            return new ComponentLicense(null);
            
        }

}// ImapExtraValues

/// <summary>
/// Displays the component's About Box at design time.
/// </summary>
[System.Runtime.InteropServices.ComVisible(false)]
public class AboutImapTypeEditor : TypeEditorBase {

	/// <summary>
	/// Shows the About Box.
	/// </summary>
	public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value) {
		// The same product number is passed here as in LicenseHelper.b above.
		return this.p((int)31, context, provider, value);
	}

}

}
