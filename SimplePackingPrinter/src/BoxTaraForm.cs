/*
 * Lets the user pick the tara for a portion, a box and a pallet from the rows of the project's
 * Containers table, and writes each pick straight into the project. Each button opens
 * SelectTaraForm and then relabels itself from the project's current value. The project's change
 * events set the three public flags that the menu reads after this form closes.
 */
using System;
using System.Linq;
using Intermec.DataCollection;
using BusinessSolutions.Intermec.Gui;
using BusinessSolutions.Intermec.Gui.Forms;
using Common;
using BSLogs;
using System.Data;
using BusinessSolutions.Intermec.Gui.Controls;

namespace SimplePackingPrinter
{
    public class BoxTaraForm : Form
    {
        readonly Project m_project;

        /// <summary>
        /// The box and pallet buttons stay null when their settings are off, so they never match a
        /// sender in OnButton_Click.
        /// </summary>
        Button m_portionButton;
        Button m_boxButton;
        Button m_containerButton;

        public bool PortionTaraChanged { get; private set; }
        public bool BoxTaraChanged { get; private set; }
        public bool ContainerTaraChanged { get; private set; }

        public BoxTaraForm(Project project)
        {
            Caption = "ВЫБОР ТАРЫ";

            m_project = project;
            // These handlers are removed when the form closes, so only changes made while it is
            // open set the flags.
            m_project.SelectedPortionTaraChanged += Project_SelectedPortionTaraChanged;
            m_project.SelectedBoxTaraChanged += Project_SelectedBoxTaraChanged;
            m_project.SelectedContainerTaraChanged += Project_SelectedContainerTaraChanged;
        }

        protected override void OnClosed()
        {
            base.OnClosed();
            m_project.SelectedPortionTaraChanged -= Project_SelectedPortionTaraChanged;
            m_project.SelectedBoxTaraChanged -= Project_SelectedBoxTaraChanged;
            m_project.SelectedContainerTaraChanged -= Project_SelectedContainerTaraChanged;
        }

        private void Project_SelectedPortionTaraChanged(object sender, EventArgs e)
        {
            PortionTaraChanged = true;
        }

        private void Project_SelectedBoxTaraChanged(object sender, EventArgs e)
        {
            BoxTaraChanged = true;
        }

        private void Project_SelectedContainerTaraChanged(object sender, EventArgs e)
        {
            ContainerTaraChanged = true;
        }

        /// <summary>
        /// One handler serves all three buttons and picks the branch by which button raised the
        /// click.
        /// </summary>
        private void OnButton_Click(object sender, EventArgs args)
        {
            if (sender == m_portionButton)
            {
                // A null result, which comes from the default entry, is stored as it is, and the
                // button then shows "По умолчанию".
                m_project.SelectedPortionTara = SelectTaraForm.GetUserSelectedTara(this,
                    "ТАРА ДЛЯ ПОРЦИИ",
                    m_project.DataSet.Tables["Containers"].AsEnumerable().ToList(),
                    m_project.SelectedPortionTara);

                UpdateButton(m_portionButton, 
                    "ПОРЦИЯ:",
                    m_project.SelectedPortionTara?["Name"].ToString() ?? "По умолчанию");
            }
            else if(sender == m_boxButton)
            {
                m_project.SelectedBoxTara = SelectTaraForm.GetUserSelectedTara(this,
                    "ТАРА ДЛЯ ЯЩИКА",
                    m_project.DataSet.Tables["Containers"].AsEnumerable().ToList(),
                    m_project.SelectedBoxTara);

                UpdateButton(m_boxButton,
                    "ЯЩИК:",
                    m_project.SelectedBoxTara?["Name"].ToString() ?? "По умолчанию");

            }
            else if (sender == m_containerButton)
            {
                m_project.SelectedContainerTara = SelectTaraForm.GetUserSelectedTara(this,
                    "ТАРА ДЛЯ ПАЛЛЕТА",
                    m_project.DataSet.Tables["Containers"].AsEnumerable().ToList(),
                    m_project.SelectedContainerTara);

                UpdateButton(m_containerButton,
                    "ПАЛЛЕТ:",
                    m_project.SelectedContainerTara?["Name"].ToString() ?? "По умолчанию");
            }
        }

        private void UpdateButton(Button button, string captionText, string valueText)
        {
            // Pads to a 27-character line: "ПОРЦИЯ:" (7 characters) with "По умолчанию" (12
            // characters) gets 8 spaces, and "ЯЩИК:" (5 characters) with the same value gets 10;
            // when caption plus value exceed 27, no padding is added.
            var rest = 27 - captionText.Length - valueText.Length;
            var padding = new string(' ', rest > 0 ? rest : 0);

            button.Text = captionText + padding + valueText;
        }

        protected override void BuildLayout(FormLayoutBuilder builder)
        {
            // The portion button is always shown, on row 1.
            m_portionButton = builder.AddButton(1, 1, 1);
            m_portionButton.Click += OnButton_Click;

            UpdateButton(m_portionButton, 
                "ПОРЦИЯ:",
                m_project.SelectedPortionTara?["Name"].ToString() ?? "По умолчанию");

            if (m_project.ProjectSettings.BoxEnabled)
            {
                m_boxButton = builder.AddButton(2, 1, 1);
                m_boxButton.Click += OnButton_Click;

                UpdateButton(m_boxButton,
                    "ЯЩИК:",
                    m_project.SelectedBoxTara?["Name"].ToString() ?? "По умолчанию");

                // This check sits inside the box setting, so the pallet button appears only when
                // both box and container are enabled, and then always on row 3.
                if (m_project.ProjectSettings.ContainerEnabled)
                {
                    m_containerButton = builder.AddButton(3, 1, 1);
                    m_containerButton.Click += OnButton_Click;

                    UpdateButton(m_containerButton,
                        "ПАЛЛЕТ:",
                        m_project.SelectedContainerTara?["Name"].ToString() ?? "По умолчанию");                    
                }
            }
        }
    }
}
