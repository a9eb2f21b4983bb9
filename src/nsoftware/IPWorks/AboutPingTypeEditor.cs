/*
 * Editor attached to Ping.About through that property's Editor attribute. EditValue passes the
 * constant 44, the context, the provider and the value to the inherited p, and returns its result.
 */
#region Using directives

using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

#endregion

namespace nsoftware.IPWorks
{
    [ComVisible(false)]
    public class AboutPingTypeEditor : global::Xmpp.TypeEditorBase
    {
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            return p(44, context, provider, value);
        }
    }
}
