/*
 * Type editor attached to Mcast's About property; EditValue forwards 26 and its own arguments to
 * the inherited p.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.ComponentModel.Design;
using Xmpp;
namespace nsoftware.IPWorks{
    [ComVisible(false)]
    public class AboutMcastTypeEditor: TypeEditorBase {
        public override object EditValue( ITypeDescriptorContext context,  IServiceProvider provider,  Object value ) {
            return p(26, context, provider, value);
        }
    }
}
