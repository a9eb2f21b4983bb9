/*
 * Design-time property editor that hands the editing call, together with the number 19 and its own
 * arguments, to the base class's p.
 */
namespace nsoftware.IPWorks {
using global::Xmpp;
using System;
using System.Security;
using System.ComponentModel;
using System.Drawing.Design;
using System.Resources;

[System.Runtime.InteropServices.ComVisible(false)]
public class AboutTelnetTypeEditor : TypeEditorBase {
  
  public override Object EditValue(ITypeDescriptorContext context, IServiceProvider provider, Object value) {
    return p(19, context, provider, value);
  }
}
}
