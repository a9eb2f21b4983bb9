/*
 * Editor attached to Dns.About; it hands each EditValue call, with code 58, straight to the
 * inherited p.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
namespace nsoftware.IPWorks {
[ComVisible(false)]
public class AboutDnsTypeEditor : global::Xmpp.TypeEditorBase
{
  public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
  {
    return p(58, context, provider, value);
  }
}
}
