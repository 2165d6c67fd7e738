using System;
using GuiLib;
using Common;

namespace SimplePackingPrinter
{
	public class VariableAndCountersForm: Form
	{
		readonly Project m_project;
		readonly Button m_variables = new Button () {Text = "ПЕРЕМЕННЫЕ"};
		readonly Button m_counters = new Button () {Text = "СЧЕТЧИКИ"};
		public VariableAndCountersForm (Project project)
		{
			Caption = "ПЕРЕМЕННЫЕ И СЧЕТЧИКИ";
			m_project = project;
			VBoxLayout layout = new VBoxLayout ();
			// Layout is suspended while children and size are set, then recomputed once on resume.
			layout.SuspendLayout();
			layout.Controls.Add (m_variables);
			layout.Controls.Add (m_counters);
			layout.Size = ClientRect.Size;
			layout.Location = ClientRect.TopLeft;
			layout.ResumeLayout();
			Controls.Add (layout);
			
			m_variables.Click +=OnVariables_Click;
			m_counters.Click +=OnCounters_Click;
		}
		
		void OnCounters_Click (object sender, EventArgs args)
		{
			// The editors receive the project's collections, so their edits act on the project
			// passed in.
			using (CountersEditorForm form = new CountersEditorForm(m_project.UserCounters)) {
				Application2.Exec (form);
			}
		}
		
		void OnVariables_Click (object sender, EventArgs args)
		{
			using (VariableCollectionEditorForm form = new VariableCollectionEditorForm(m_project.UserRequestVariables)) {
				Application2.Exec (form);
			}
		}
		
		/// <summary>
		/// The Tab key closes this form, as on the other settings forms.
		/// </summary>
		protected override void ProcessKeyDown (Intermec.Printer.UI.Keypad.KeyEventArgs e)
		{
			if (e.KeyChar == '\t') {
				Application2.ExitForm();
			}
		}
	}
}
