/*
 * Menu form for the given project with two buttons that open editors for the project's user
 * request variables and its user counters. Tab closes the form.
 */
using System;
using GuiLib;
using Common;

namespace SimplePackingPrinter
{
	public class VariableAndCountersForm: BusinessSolutions.Intermec.Gui.Forms.Form
	{
		readonly Project m_project;
		readonly Button m_variables = new Button () {Text = "ПЕРЕМЕННЫЕ"};
		readonly Button m_counters = new Button () {Text = "СЧЕТЧИКИ"};
		public VariableAndCountersForm (Project project)
		{
			Caption = "ПЕРЕМЕННЫЕ И СЧЕТЧИКИ";
			m_project = project;
			VBoxLayout layout = new VBoxLayout ();
			// Layout is suspended while both buttons are added and its size and position are set,
			// then resumed once at the end.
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
			// Opens the counters editor on UserCounters of the project stored at construction,
			// with this form as the first argument.
			CountersEditorForm.Show (this, "СЧЕТЧИКИ ПО ЗАПРОСУ", m_project.UserCounters);
		}
		
		void OnVariables_Click (object sender, EventArgs args)
		{
			// Opens the variables editor on UserRequestVariables of the same stored project.
			VariableCollectionEditorForm.Show (this, "ПЕРЕМЕННЫЕ", m_project.UserRequestVariables);
		}
		
		protected override void ProcessKeyDown (Intermec.Printer.UI.Keypad.KeyEventArgs e)
		{
			if (e.KeyChar == '\t') {
				Application2.ExitForm();
			}
		}
	}
}
