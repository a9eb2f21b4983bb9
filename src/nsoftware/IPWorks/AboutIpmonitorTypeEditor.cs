/*
 * Design-time editor used by Ipmonitor's About property; it passes each EditValue call, with code
 * 60 and its own arguments, to the inherited p method.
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
public class AboutIpmonitorTypeEditor : TypeEditorBase
{
  public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, Object value)
  {
    return p(60, context, provider, value);
  }
}

}
