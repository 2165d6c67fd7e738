// Stands in for DevExpress WinForms: DevExpress.XtraEditors.Controls (editor buttons, style enums, combo items).
using System.Collections;
using DevExpress.StandIn;

namespace DevExpress.XtraEditors.Controls
{
    public enum BorderStyles { Default, Simple }

    public enum TextEditStyles { Standard, HideTextEditor }

    public enum ButtonPredefines { Combo }

    /// <summary>A button at the right of an editor; Combo opens its list.</summary>
    public class EditorButton
    {
        public EditorButton(ButtonPredefines kind)
        {
            Kind = kind;
        }

        internal ButtonPredefines Kind { get; }
    }

    public class ComboBoxItemCollection : NotifyingList<object>
    {
        public void AddRange(ICollection items)
        {
            foreach (object item in items)
                Add(item);
        }
    }
}
