/*
 * Type editor whose EditValue forwards 33 and its own arguments to the inherited p, returning p's
 * result.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.ComponentModel.Design;
using Xmpp;
namespace nsoftware.IPWorks{
    [ComVisible(false)]
    public class AboutLdapTypeEditor: TypeEditorBase {
        public override object EditValue( ITypeDescriptorContext context,  IServiceProvider provider,  Object value ) {
            return p(33, context, provider, value);
        }
    }
}
