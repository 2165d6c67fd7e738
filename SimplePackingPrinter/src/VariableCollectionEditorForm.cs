/*
 * Lists variables and lets the user enter a new decimal value for a clicked one, which is written
 * straight back to the Variable object. Show wraps each variable, prefixes the caption with
 * "ПЕРЕМЕННЫЕ. " and opens the list with nothing preselected.
 */
using System.Collections.Generic;
using System.Linq;
using BusinessSolutions.Intermec.Gui;
using BusinessSolutions.Intermec.Gui.Controls;
using BusinessSolutions.Intermec.Gui.Forms;
using Common;

namespace SimplePackingPrinter
{
    public class VariableCollectionEditorForm : ListViewForm
    {
        public static void Show(Form owner, string collectionName, IEnumerable<global::Common.Variable> variables)
        {
            var model = variables.Select(x => new VariableListViewItem { Variable = x }).ToList();

            Show(owner, new VariableCollectionEditorForm("ПЕРЕМЕННЫЕ. " + collectionName, model.OfType<object>().ToList(), -1));
        }

        private VariableCollectionEditorForm(string caption, List<object> objects, int selectedObjectIdx)
            : base(caption, objects, selectedObjectIdx)
        {
        }

        protected override bool OnListViewItemClick(object o)
        {
            var item = (VariableListViewItem)o;

            // The current value is cast to decimal to seed the numeric input.
            decimal result = NumericInputForm.GetDecimal(this, "ПЕРЕМЕННАЯ: " + item.Variable.Name, (decimal)item.Variable.Value);

            // The result is assigned without comparing it to the old value.
            item.Variable.Value = result;

            return true;
        }

        private class VariableListViewItem
        {
            public global::Common.Variable Variable { get; set; }

            public override string ToString()
            {
                // Name and value are laid out in a 25-character button line.
                return Button.FormatButton(Variable.Name, Variable.Value.ToString(), 25);
            }
        }
    }
}
