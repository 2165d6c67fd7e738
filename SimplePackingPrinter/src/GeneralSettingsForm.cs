/*
 * Settings form with three buttons, each editing one value in Settings.Instance and showing it as
 * caption plus value. Two buttons toggle on/off flags: printing on stable weight and printing on
 * scanner. The third enters a numeric minimum stable weight through InputNumberForm. Each click
 * handler writes the setting first, then calls the matching Update method so the text matches the
 * stored value. Tab closes the form.
 */
using System;
using GuiLib;
using BSScaleLib;
using System.Linq;

namespace SimplePackingPrinter
{
	public class GeneralSettingsForm : Form
	{
		readonly Button m_printByStableButton;
		readonly Button m_minStableWeightButton;
		readonly Button m_printOnScannerButton;
		
		public GeneralSettingsForm ()
		{
			Caption = "НАСТРОЙКИ. ОБЩИЕ";
			m_printByStableButton = new Button ();
			m_printByStableButton.Click +=OnPrintByStable_Click;
			// Each Update call fills its button's text from the current settings before the form
			// is shown.
			UpdatePrintByStableButton();
			
			m_minStableWeightButton = new Button();
			m_minStableWeightButton.Click +=OnMinStableWeight_Click;
			UpdateMinStableWeightButton();
			
			m_printOnScannerButton = new Button ();
			m_printOnScannerButton.Click +=OnPrintOnScannerButton_Click;
			UpdatePrintOnScannerButton();
			
			VBoxLayout layout = new VBoxLayout ();
			new Control[] {
				m_printByStableButton,
				m_minStableWeightButton,
				m_printOnScannerButton,
			}.ToList().ForEach (layout.Controls.Add);
			layout.Size = ClientRect.Size;
			layout.Location = ClientRect.TopLeft;
			Controls.Add (layout);
		}

		void OnPrintOnScannerButton_Click (object sender, EventArgs args)
		{
			// A click flips the stored flag, so pressing twice restores the original value.
			Settings.Instance.PrintOnScanner = !Settings.Instance.PrintOnScanner;
			UpdatePrintOnScannerButton();
		}
		
		void OnPrintByStable_Click (object sender, EventArgs args)
		{
			Settings.Instance.PrintByStable = !Settings.Instance.PrintByStable;
			UpdatePrintByStableButton();
		}
		
		void OnMinStableWeight_Click (object sender, EventArgs args)
		{
			const int precision = 6;
			using (InputNumberForm form = new InputNumberForm(Settings.Instance.MinStableWeight, precision)) {
				form.Caption = "Введите минимальный вес";
				Application2.Exec(form);
				// A form Result of 0 is taken as confirmation; any other result leaves both the
				// stored minimum weight and the button text unchanged.
				if (form.Result == 0) {
					Settings.Instance.MinStableWeight = form.Value;
					UpdateMinStableWeightButton();
				}
			}
		}
		
		void UpdatePrintByStableButton ()
		{
			m_printByStableButton.Text = Button.FormatButton("Печать по стабилиз.:", Settings.Instance.PrintByStable ? "ВКЛ." : "ВЫКЛ.");
		}
		
		void UpdateMinStableWeightButton ()
		{
			const string caption = "Мин. вес:";
			// The value is formatted with InputNumberForm's own NumberFormatInfo, so the button
			// shows it the same way the input form does.
			string value = Settings.Instance.MinStableWeight.ToString(InputNumberForm.NumberFormatInfo);
			m_minStableWeightButton.Text = Button.FormatButton(caption, value);
		}
		
		void UpdatePrintOnScannerButton ()
		{
			const string caption = "Печать по сканеру:";
			m_printOnScannerButton.Text = Button.FormatButton(caption, Settings.Instance.PrintOnScanner ? "ВКЛ." : "ВЫКЛ.");
		}
		
		protected override void ProcessKeyDown (Intermec.Printer.UI.Keypad.KeyEventArgs e)
		{
			if (e.KeyChar == '\t') {
				Application2.ExitForm();
			}
		}
	}
}
