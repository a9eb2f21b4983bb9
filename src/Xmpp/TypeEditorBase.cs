using System;
using System.ComponentModel;
using System.Drawing.Design;

namespace Xmpp {
  /// <summary>Base of the About property editors.</summary>
  public abstract class TypeEditorBase : UITypeEditor {
    /// <summary>About editor for product <paramref name="productId"/>; shows nothing and returns the value unchanged.</summary>
    protected object p(int productId, ITypeDescriptorContext context, IServiceProvider provider, object value) {
      return value;
    }
  }
}
