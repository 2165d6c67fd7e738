/*
 * Lets the user choose an operator from the project's Operators table, either by tapping a list
 * line or by scanning a code that matches a row's Identifier. Show builds one item per row,
 * preselects the current operator by Id, runs the form and stores the chosen row back into the
 * project.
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
    public class SelectOperatorForm : ListViewForm
    {
        protected override bool OnEvent(IEvent evt)
        {
            if (evt is ScannerEvent)
            {
                var scannerEvent = evt as ScannerEvent;

                // A scan matches when the row's Identifier value Equals the scanned data, and the
                // first matching row wins.
                var operatorObj = Items.Cast<OperatorListViewItem>()
                    .FirstOrDefault(x => x.DataRow["Identifier"].Equals(scannerEvent.Data));

                if (operatorObj != null)
                {
                    // A match selects the operator and closes the form in one step.
                    this.SelectedObject = operatorObj;
                    this.Close();
                }

                // The scanner event is consumed even when nothing matched, so it never reaches the
                // base form.
                return true;
            }

            return base.OnEvent(evt);
        }

        private class OperatorListViewItem
        {
            public DataRow DataRow { get; private set; }

            public OperatorListViewItem(DataRow dataRow)
            {
                this.DataRow = dataRow;
            }

            public override string ToString()
            {
                return (string) DataRow["Name"];
            }
        }

        private SelectOperatorForm(List<object> objects, int selectedObjectIdx)
            : base("СМЕНА ОПЕРАТОРА", objects, selectedObjectIdx)
        {
            MustSelect = true;
        }

        public static void Show(ICanvasProvider canvasProvider, Common.Project project)
        {
            var objects = project.DataSet.Tables["Operators"].AsEnumerable()
                .Select(x => new OperatorListViewItem(x)).ToList();

            var selectedObjectIdx = -1;

            if (project.SelectedOperator != null)
            {
                // If no row has the current operator's Id, FirstOrDefault gives null and IndexOf
                // returns -1, so nothing is preselected.
                selectedObjectIdx = objects.IndexOf(objects.FirstOrDefault(x => x.DataRow["Id"].Equals(project.SelectedOperator["Id"])));
            }

            var selectedOperator = Show(canvasProvider, new SelectOperatorForm(objects.Cast<object>().ToList(), selectedObjectIdx))
                as OperatorListViewItem;

            project.SelectedOperator = selectedOperator.DataRow;
        }
    }
}
