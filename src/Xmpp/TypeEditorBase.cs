using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Xmpp {
  /// <summary>Base of the About property editors: shows the component's About box at design time.</summary>
  public abstract class TypeEditorBase : UITypeEditor {
    /// <summary>The About property is edited in a modal dialog, so a property grid offers the editor.</summary>
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
      return UITypeEditorEditStyle.Modal;
    }

    /// <summary>
    /// Shows the About box of the component being edited (product <paramref name="productId"/>): the
    /// About text and whether a licence for the product is installed. It only reports; the value
    /// comes back unchanged.
    /// </summary>
    protected object p(int productId, ITypeDescriptorContext context, IServiceProvider provider, object value) {
      Type type = context != null && context.Instance != null ? context.Instance.GetType() : GetType();
      int err = 0;
      string key = LicenseHelper.b(productId, type, ref err);
      using (Form form = new Form()) {
        form.Text = "About " + type.Name;
        form.FormBorderStyle = FormBorderStyle.FixedDialog;
        form.MinimizeBox = form.MaximizeBox = form.ShowInTaskbar = false;
        form.StartPosition = FormStartPosition.CenterParent;
        Label text = new Label();
        text.Text = value + Environment.NewLine + Environment.NewLine +
          (key == null ? "No licence for this component is installed." : "A licence for this component is installed.");
        text.Dock = DockStyle.Fill;
        text.Padding = new Padding(12);
        Button ok = new Button();
        ok.Text = "OK";
        ok.DialogResult = DialogResult.OK;
        ok.Dock = DockStyle.Bottom;
        form.Controls.Add(text);
        form.Controls.Add(ok);
        form.AcceptButton = ok;
        IWindowsFormsEditorService service = provider == null ? null :
          provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
        if (service != null) service.ShowDialog(form);
        else form.ShowDialog();
      }
      return value;
    }
  }
}
