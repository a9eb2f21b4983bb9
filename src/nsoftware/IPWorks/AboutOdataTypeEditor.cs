/*
 * Editor whose EditValue passes the constant 81, the context, the service provider and the current
 * value to the inherited p, and returns p's result unchanged.
 */
#region Using directives

using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

#endregion

namespace nsoftware.IPWorks
{
    [ComVisible(false)]
    public class AboutOdataTypeEditor : global::Xmpp.TypeEditorBase
    {
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            return p(81, context, provider, value);
        }
    }
}
