using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using NCalc;
using SimplePacking.Label.Sticker.Views;

namespace SimplePacking.Formula
{
    /// <summary>
    /// The "..." button of a formula property in the label editor's property grid: opens the
    /// formula editor over the view's project, with the tokens a CompileOptionsAttribute on the
    /// property prohibits.
    /// </summary>
    public class FormulaUIEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            var options = (context?.PropertyDescriptor?.Attributes[typeof(CompileOptionsAttribute)] as CompileOptionsAttribute)?.CompileOptions ?? CompileOptions.None;
            using (var form = new FormulaEditorForm(((BaseView)context.Instance).Project, (string)value, options))
            {
                return form.ShowDialog() == DialogResult.OK ? form.Formula : value;
            }
        }
    }
}
