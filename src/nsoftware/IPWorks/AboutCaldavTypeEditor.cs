/*
 * Property type editor that forwards each EditValue call unchanged, together with the code 98, to
 * the inherited p.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
namespace nsoftware.IPWorks {
[ComVisible(false)]
public class AboutCaldavTypeEditor : global::Xmpp.TypeEditorBase
{
  public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
  {
    return p(98, context, provider, value);
  }
}
}
