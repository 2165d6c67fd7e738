/*
 * Shows the packing menu as a column of buttons and records what the user did in public flags that
 * the caller reads after the form closes. BuildLayout adds only the buttons that the project
 * settings and data allow, numbering rows in order. Each button opens a child form or dialog over
 * the shared Project. Closing the pallet and choosing an operator both close this menu, while
 * tara, variables and counters return to it and accumulate their flags.
 */
using System;
using Intermec.DataCollection;
using BSLogs;
using BusinessSolutions.Intermec.Gui;
using BusinessSolutions.Intermec.Gui.Events;
using BusinessSolutions.Intermec.Gui.Forms;
using BusinessSolutions.Intermec.Gui.Controls;
using Common;

namespace SimplePackingPrinter
{
    public class BoxMenuForm : Form
    {
        /// <summary>
        /// Null unless BuildLayout created the operator button, and UpdateOperatorButton is only
        /// reached after it has been assigned.
        /// </summary>
        private Button m_selectedOperatorButton = null;
        private readonly Project m_project = null;
        /// <summary>
        /// When true, the close-pallet button is left out even if the project has containers
        /// enabled.
        /// </summary>
        private readonly bool m_forceDisablePallets = false;

        public bool ClosePallet { get; private set; }
        public bool OperatorUpdated { get; private set; }
        public bool VariablesUpdated { get; private set; }
        public bool CountersUpdated { get; private set; }
        public bool TaraUpdated { get; private set; }

        public BoxMenuForm(Project project, bool forceDisablePallets)
        {
            m_project = project;
            m_forceDisablePallets = forceDisablePallets;

            Caption = "МЕНЮ МАРКИРОВКИ";
        }

        private void OnButtonCloseContainer_Click(object sender, EventArgs e)
        {
            ClosePallet = true;
            Close();
        }

        private void UpdateOperatorButton()
        {
            string staticText = "ОПЕРАТОР:";
            string operatorNameText = m_project.SelectedOperator?["Name"].ToString()
                ?? "Не выбран";

            // Pads to a 27-character line: "ОПЕРАТОР:" is 9 characters long, so a 6-character name
            // gets 12 spaces, and a name longer than 18 characters gets none and runs past 27.
            var rest = 27 - staticText.Length - operatorNameText.Length;
            var padding = new string(' ', rest > 0 ? rest : 0);

            m_selectedOperatorButton.Text = staticText + padding + operatorNameText;
        }

        private void OnButtonSelectedTaraButton_Click(object sender, EventArgs args)
        {
            var form = new BoxTaraForm(m_project);
            Application.ExecLoop(form);

            Update();
            // The tara form raises these flags through project events. So TaraUpdated is only true
            // if a selection actually fired a change event, in this or an earlier visit.
            TaraUpdated |= form.PortionTaraChanged || form.BoxTaraChanged || form.ContainerTaraChanged;
        }

        private void OnButtonSelectedOperatorButton_Click(object sender, EventArgs args)
        {
            // Show writes the chosen row into the project, so the button is relabeled from the
            // project afterwards.
            SelectOperatorForm.Show(this, m_project);
            UpdateOperatorButton();
            OperatorUpdated = true;

            // OperatorUpdated was just set, so the menu always closes after an operator choice.
            if (OperatorUpdated)
            {
                Close();
            }
        }

        protected override void BuildLayout(FormLayoutBuilder builder)
        {
            // One row counter is shared by all the optional buttons, so an omitted button leaves
            // no gap: with pallets off and operators on, the operator button takes row 1 and the
            // tara button takes row 2.
            var currLine = 1;

            if (!m_forceDisablePallets && m_project.ProjectSettings.ContainerEnabled)
            {
                var button = builder.AddButton(currLine++, 1, 1);
                button.Text = "ЗАКРЫТЬ ПАЛЕТУ";
                button.Click += new EventHandler(OnButtonCloseContainer_Click);
            }

            // The operator button needs both the setting and at least one row in the Operators
            // table.
            if (m_project.ProjectSettings.OperatorEnabled && m_project.DataSet.Tables["Operators"].Rows.Count > 0)
            {
                m_selectedOperatorButton = builder.AddButton(currLine++, 1, 1);
                m_selectedOperatorButton.Click += new EventHandler(OnButtonSelectedOperatorButton_Click);

                UpdateOperatorButton();
            }

            var tarabutton = builder.AddButton(currLine++, 1, 1);
            tarabutton.Text = "ВЫБОР ТАРЫ";
            tarabutton.Click += new EventHandler(OnButtonSelectedTaraButton_Click);

            if (m_project.UserRequestVariables.Count > 0)
            {
                var button = builder.AddButton(currLine++, 1, 1);
                button.Text = "ПЕРЕМЕННЫЕ";
                button.Click += new EventHandler(VariablesButtonOnClick);
            }

            if (m_project.UserCounters.Count > 0 || m_project.ProductCounters.Count > 0)
            {

                var button = builder.AddButton(currLine++, 1, 1);
                button.Text = "СЧЕТЧИКИ";
                button.Click += new EventHandler(CountersButtonOnClick);
            }
        }

        private void CountersButtonOnClick(object sender, EventArgs eventArgs)
        {
            var form = new CountersEditSelectionForm(m_project);
            Application.ExecLoop(form);
            // The or-assignment keeps a true value from an earlier visit to the counters form.
            CountersUpdated |= form.CountersUpdated;
            Update();
        }

        private void VariablesButtonOnClick(object sender, EventArgs eventArgs)
        {
            VariableCollectionEditorForm.Show(this, "ПЕРЕМЕННЫЕ", m_project.UserRequestVariables);
            // Set on every visit, whether or not any value was edited.
            VariablesUpdated = true;
        }
    }
}
