/*
 * Settings form with one button that opens SelectScaleForm and shows the friendly name of the
 * selected scale; the Tab key closes the form.
 */
using System;
using GuiLib;
using Application2 = GuiLib.Application2;
using BSScaleLib;

namespace SimplePackingPrinter
{
	public class DevicesForm : Form
	{
		readonly Button m_scaleButton;
		
		public DevicesForm ()
		{
			Caption = "НАСТРОЙКИ. ПОДКЛ. ОБОРУДОВАНИЕ";
			VBoxLayout layout = new VBoxLayout();
			m_scaleButton = new Button();
			m_scaleButton.Click +=OnScaleButton_Click;
			UpdateScaleButton();
			layout.Controls.Add (m_scaleButton);
			layout.Size = ClientRect.Size;
			layout.Location = ClientRect.TopLeft;
			Controls.Add (layout);
		}
		
		void OnScaleButton_Click (object sender, EventArgs args)
		{
			using (SelectScaleForm form = new SelectScaleForm()) {
				Application2.Exec(form);
				// The button is refreshed after Exec returns, because SelectScaleForm writes the
				// new id into Settings.
				UpdateScaleButton();
			}
		}
		
		/// <summary>
		/// An empty stored id and an id that ScaleEnumerator does not resolve both give the same
		/// "not selected" text, so a stored scale that is not currently enumerated shows as
		/// unselected.
		/// </summary>
		void UpdateScaleButton ()
		{
			string id = Settings.Instance.ScaleId;
			if (string.IsNullOrEmpty(id)) {
				m_scaleButton.Text = Button.FormatButton("Весы:", "Весы не выбраны");
				return;
			}
			IScale scale = ScaleEnumerator.GetScaleById (id);
			if (scale == null) {
				m_scaleButton.Text = Button.FormatButton("Весы:", "Весы не выбраны");
				return;
			}
			m_scaleButton.Text = Button.FormatButton("Весы:", scale.GetFriendlyName());
		}

		protected override void ProcessKeyDown (Intermec.Printer.UI.Keypad.KeyEventArgs e)
		{
			if (e.KeyChar == '\t') {
				Application2.ExitForm();
			}
		}
	}
}
