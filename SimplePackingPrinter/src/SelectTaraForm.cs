/*
 * Offers a list of tara rows headed by a "По умолчанию" entry and returns the chosen row, or null
 * for the default. Scanning a code whose Identifier matches a row moves the selection to that row
 * without closing the form.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Data;
using BusinessSolutions.Intermec.Gui;
using BusinessSolutions.Intermec.Gui.Controls;
using BusinessSolutions.Intermec.Gui.Events;
using BusinessSolutions.Intermec.Gui.Forms;

namespace SimplePackingPrinter
{
    public class SelectTaraForm : ListViewForm
    {
        protected override bool OnEvent(IEvent evt)
        {
            if (evt is ScannerEvent)
            {
                var scannerEvent = evt as ScannerEvent;

                // OfType skips the default string entry, which has no DataRow.
                var taraObj = Items.OfType<TaraListViewItem>()
                    .FirstOrDefault(x => x.DataRow["Identifier"].Equals(scannerEvent.Data));

                if (taraObj != null)
                {
                    this.SelectedObject = taraObj;
                }

                return true;
            }

            return base.OnEvent(evt);
        }

        private class TaraListViewItem
        {
            public DataRow DataRow { get; private set; }

            public TaraListViewItem(DataRow dataRow)
            {
                this.DataRow = dataRow;
            }

            public override string ToString()
            {
                return (string)DataRow["Name"];
            }
        }

        public SelectTaraForm(string caption, List<object> objects, int selectedObjectIdx)
            : base(caption, objects, selectedObjectIdx)
        {
        }

        public static DataRow GetUserSelectedTara(ICanvasProvider owner, string caption, List<DataRow> collection, DataRow selected)
        {
            var objects = collection.Select(x => new TaraListViewItem(x)).ToList();

            var selectedObjectIdx = -1;

            if (selected != null)
            {
                // Matching is by row reference, so a row that is not in this collection gives -1
                // here and falls back to the default entry.
                selectedObjectIdx = objects.IndexOf(objects.FirstOrDefault(x => x.DataRow == selected));
            }

            var objectsMem = objects.Cast<object>().ToList();
            // The default entry at index 0 shifts every row down by one, so the preselected index
            // is raised to match: a selected row at position 2 becomes 3, and no selection becomes
            // 0.
            objectsMem.Insert(0, "По умолчанию");

            if (selectedObjectIdx != -1)
                ++selectedObjectIdx;
            else
                selectedObjectIdx = 0;

            var form = new SelectTaraForm(caption, objectsMem, selectedObjectIdx);
            var selectedTara = Show(owner, form);

            owner.Update();

            // Picking the default string returns null, meaning no specific tara.
            if (selectedTara is string)
                return null;

            return (selectedTara as TaraListViewItem)?.DataRow;
        }
    }
}
