/*
 * Design-time editor attached to Tftp's About property by its Editor attribute; it forwards to p
 * with the number 46.
 */
namespace nsoftware.IPWorks {
using global::Xmpp;
using System;
using System.ComponentModel;

[System.Runtime.InteropServices.ComVisible(false)]
public class AboutTftpTypeEditor : TypeEditorBase {

  public override Object EditValue(ITypeDescriptorContext context, IServiceProvider provider, Object value) {
    return p(46, context, provider, value);
  }
}
}
