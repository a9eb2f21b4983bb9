/*
 * Design-time editor for an About property that passes each EditValue call, with the fixed code 15
 * and its own arguments, to the inherited p method.
 */
namespace nsoftware.IPWorks {
using global::Xmpp;
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Web.UI.Design;
using System.Runtime.InteropServices;
using System.Security.Permissions;

[ComVisible(false)]
public class AboutIpinfoTypeEditor : TypeEditorBase
{
  public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, Object value)
  {
    return p(15, context, provider, value);
  }
}

}
