/*
 * Supplies design-time support for the Soap component. A type editor hands editing of the About
 * value to the base class's p with code 55. A license provider is consulted by LicenseManager when
 * a Soap is validated: in runtime mode it prefers a key saved in the license context, and
 * otherwise it asks LicenseHelper for a key under code 55 and saves that key into the context.
 */
namespace nsoftware.IPWorks {
    using System;
    using System.ComponentModel;
    using System.ComponentModel.Design.Serialization;


    using global::Xmpp;
    using System.Runtime.InteropServices;

    #region AboutSoapTypeEditor Type Editor

    [ComVisible(false)]
    public class AboutSoapTypeEditor : TypeEditorBase
    {
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, Object value) {
            return p(55, context, provider, value);
        }
        public AboutSoapTypeEditor() {
        }
    }

    #endregion AboutSoapTypeEditor Type Editor

    internal sealed class SoapExtraValues : LicenseProvider {
        public override License GetLicense (LicenseContext context, Type type, object instance, bool allowExceptions) {
            int hr = 0;
            ComponentLicense r = null;

            if (null == context)
                return null;

            if (context.UsageMode == LicenseUsageMode.Runtime) {
                string exprvalue = null;
                // obtain runtime key
                try {
                    exprvalue = context.GetSavedLicenseKey(type, null);
                }
                catch (System.Security.SecurityException){
                    // ignore
                }
                catch (UriFormatException) {
                    // ignore
                }

                if (null != exprvalue) {
                    // The key is encoded with a trailing NUL, and the cast below throws
                    // InvalidCastException unless the validated instance is a Soap.
                    r = new ComponentLicense(System.Text.Encoding.Default.GetBytes(exprvalue + "\0"));
                    // save on component
                    ((Soap)instance).RuntimeLicense = exprvalue;
                }

                if (null != r)
                    return r;
            }

            if (null == r) {
                String exprkey = null;
                try {
                    exprkey = LicenseHelper.b (55, type, ref hr);
                }
                catch (Exception) {
					// ignore
                }
                if (exprkey != null) {
                    context.SetSavedLicenseKey(type, exprkey);
                }
            }

            // This is reached in design mode, or at runtime when no key was saved; either way a
            // license is returned, so only a null context makes this provider return null.
            return new ComponentLicense(null);
        }
    }

    // End Namespace
}
