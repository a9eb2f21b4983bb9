using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using nsoftware.IPWorks;
using Xunit;

namespace IPWorks.Tests {
  public class AboutTests {
    // A designer's property grid: the context of the edited property, and an editor service that
    // records the dialog it is asked to show instead of showing it.
    class Designer : ITypeDescriptorContext, IWindowsFormsEditorService {
      public object Instance { get; set; }
      public string Title, Text;
      public IContainer Container => null;
      public PropertyDescriptor PropertyDescriptor => null;
      public void OnComponentChanged() {}
      public bool OnComponentChanging() => true;
      /// <summary>
      /// The editor asks the context for IWindowsFormsEditorService; any other service type gives
      /// null.
      /// </summary>
      public object GetService(Type type) => type == typeof(IWindowsFormsEditorService) ? this : null;
      public void DropDownControl(Control control) {}
      public void CloseDropDown() {}
      public DialogResult ShowDialog(Form form) {
        Title = form.Text;
        // Only the form's top-level controls are read, so text in nested controls is not recorded.
        Text = string.Join("\n", form.Controls.Cast<Control>().Select(c => c.Text));
        return DialogResult.OK;
      }
    }

    [Fact]
    public void AboutEditorShowsTheComponentsAboutBox() {
      var ftp = Licensed.Pass(new Ftp());
      var editor = (UITypeEditor)TypeDescriptor.GetProperties(ftp)["About"].GetEditor(typeof(UITypeEditor));
      var designer = new Designer { Instance = ftp };
      Assert.IsType<AboutFtpTypeEditor>(editor);
      Assert.Equal(UITypeEditorEditStyle.Modal, editor.GetEditStyle(designer));
      // The editor hands back the value it was given.
      Assert.Equal(ftp.About, editor.EditValue(designer, designer, ftp.About));
      Assert.Contains("Ftp", designer.Title);
      Assert.Contains(ftp.About, designer.Text);
      Assert.Contains("No licence", designer.Text);
    }
  }
}
