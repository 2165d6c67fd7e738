/*
 * A menu form that offers up to two buttons, one per non-empty counter list of the project, each
 * opening its own editor. CountersUpdated keeps the result of the most recently opened editor, so
 * a caller reads it after this form closes.
 */
using System;
using BusinessSolutions.Intermec.Gui.Controls;
using BusinessSolutions.Intermec.Gui.Forms;
using Common;

namespace SimplePackingPrinter
{
    public class CountersEditSelectionForm : Form
    {
        public bool CountersUpdated { get; private set; }

	    private readonly Project m_project;

        protected override void BuildLayout(FormLayoutBuilder builder)
        {
            int row = 1;
            // row is advanced only when the first button is added, so with no user counters the
            // product button takes row 1 and no row is left empty.
            if(m_project.UserCounters.Count > 0)
            {
                Button countersButton = builder.AddButton(row: row++);
                countersButton.Text = "ПО ЗАПРОСУ";
                countersButton.Click += CountersButtonOnClick;
            }

            if(m_project.ProductCounters.Count > 0)
            {
                Button productCountersButton = builder.AddButton(row: row);
                productCountersButton.Text = "ДЛЯ НОМЕКЛАТУРЫ";
                productCountersButton.Click += ProductCountersButtonOnClick;
            }
        }

        public CountersEditSelectionForm(Project project)
        {
            m_project = project;
            Caption = "СЧЕТЧИКИ";
        }

        private void ProductCountersButtonOnClick(object sender, EventArgs e)
        {
            // Each click overwrites the flag: an editor that reports changes followed by one that
            // reports none leaves CountersUpdated false.
            CountersUpdated = ProductCountersEditorForm.Show(this, m_project);
        }

        private void CountersButtonOnClick(object sender, EventArgs e)
        {
            CountersUpdated = CountersEditorForm.Show(this, "СЧЕТЧИКИ ПО ЗАПРОСУ", m_project.UserCounters);
        }
    }
}
