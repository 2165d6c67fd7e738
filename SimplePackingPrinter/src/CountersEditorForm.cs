/*
 * Lists counters as "Name: Value" lines and resets a clicked counter after the user confirms with
 * OK. Show wraps each counter, runs the form with nothing preselected and returns whether any
 * reset was confirmed.
 */
using System.Collections.Generic;
using System.Linq;
using BusinessSolutions.Intermec.Gui;
using BusinessSolutions.Intermec.Gui.Controls;
using BusinessSolutions.Intermec.Gui.Forms;
using Common;

namespace SimplePackingPrinter
{
    public class CountersEditorForm : ListViewForm
    {
        public bool CounterUpdated { get; private set; }

        public static bool Show(ICanvasProvider owner, string collectionName, IEnumerable<Counter> counters)
        {
            var model = counters.Select(x => new CounterListViewItem { Counter = x }).ToList();
            var form = new CountersEditorForm(collectionName, model.OfType<object>().ToList(), -1);
            ListViewForm.Show(owner, form);

            // Read after ListViewForm.Show returns, so it covers every reset confirmed during this
            // visit.
            return form.CounterUpdated;
        }

        private CountersEditorForm(string caption, List<object> objects, int selectedObjectIdx) : base(caption, objects, selectedObjectIdx)
        {
        }

        protected override bool OnListViewItemClick(object obj)
        {
            var item = (CounterListViewItem)obj;

            // Cancel leaves both the counter and the flag untouched.
            if (Dialog.ShowDialog(this, "Сбросить счетчик?", DialogButtons.OKCancel) == DialogResult.OK)
            {
                item.Counter.Reset();
                CounterUpdated = true;
            }

            return true;
        }

        private class CounterListViewItem
        {
            public Counter Counter { get; set; }

            public override string ToString()
            {
                return $"{Counter.Name}: {Counter.Value}";
            }
        }
    }
}
