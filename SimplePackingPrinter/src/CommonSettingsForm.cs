/*
 * A settings screen with five toggle rows, each bound to one boolean on the shared
 * Settings.Instance. BuildLayout creates the buttons, attaches their click handlers and only then
 * fills in their labels. Each click flips its setting and calls the matching Update method, so the
 * label shows the new ВКЛ./ВЫКЛ. state. The auto-load toggle also writes or removes a start-up
 * command file under /home/user/apps.
 */
using System;
using System.IO;
using BusinessSolutions.Intermec.Gui.Controls;
using BusinessSolutions.Intermec.Gui.Forms;

namespace SimplePackingPrinter
{
	public class CommonSettingsForm : Form
	{
		/// <summary>
		/// Left-hand captions for Button.FormatButton; the right-hand part is the on/off word
		/// picked from the current setting.
		/// </summary>
		private const string AutoLoadText = "Автозагрузка";
		private const string PrintByScannerText = "Печать по сканеру";
		private const string FastBoxClosing = "Быстр. закр. ящиков";
		private const string FastPalletClosing = "Быстр. закр. паллет";
		private const string AskNumberOfCopies = "Пользов. кол-во копий";
		private Button m_autoLoadButton;
		private Button m_scannerPrintByScannerButton;
		private Button m_fastBoxClosing;
		private Button m_fastPalletClosing;
		private Button m_askNumberOfCopies;

		public CommonSettingsForm()
		{
			Caption = "НАСТРОЙКИ. ОБЩИЕ";

		}

		protected override void BuildLayout(FormLayoutBuilder builder)
		{
		    m_autoLoadButton = builder.AddButton(row: 1);
            m_autoLoadButton.Click += OnAutoLoadButtonClick;

            m_scannerPrintByScannerButton = builder.AddButton(row: 2);
			m_scannerPrintByScannerButton.Click += OnPrintByScannerButtonClick;

            m_fastBoxClosing = builder.AddButton(row: 3);
		    m_fastBoxClosing.Click += OnFastBoxClosingButtonClick;

            m_fastPalletClosing = builder.AddButton(row: 4);
            m_fastPalletClosing.Click += OnFastPalletClosingButtonClick;

		    m_askNumberOfCopies = builder.AddButton(row: 5);
            m_askNumberOfCopies.Click += OnAskNumberOfCopiesClick;

            // Labels are set only after every button exists, because each Update method
            // dereferences its button field; calling one before its AddButton would hit a null
            // field.
            UpdateAutoLoadButtonText();
			UpdatePrintByScannerButtonText ();
		    UpdateFastBoxClosingButtonText();
            UpdateFastPalletClosingButtonText();
		    UpdateAskNumberOfCopiesButtonText();
		}

		private void UpdateAutoLoadButtonText()
		{
			// The setting is read at call time, so the label matches whatever the singleton holds
			// when the form is built or the button is clicked.
			m_autoLoadButton.Text = Button.FormatButton(AutoLoadText, Settings.Instance.AutoLoad ? "ВКЛ." : "ВЫКЛ.");
		}

		private void UpdatePrintByScannerButtonText()
		{
			m_scannerPrintByScannerButton.Text = Button.FormatButton(PrintByScannerText, Settings.Instance.PrintOnScanner ? "ВКЛ." : "ВЫКЛ.");
        }

        private void UpdateFastBoxClosingButtonText()
		{
			m_fastBoxClosing.Text = Button.FormatButton(FastBoxClosing, Settings.Instance.FastBoxClosing ? "ВКЛ." : "ВЫКЛ.");
        }

        private void UpdateFastPalletClosingButtonText()
		{
			m_fastPalletClosing.Text = Button.FormatButton(FastPalletClosing, Settings.Instance.FastPalletClosing ? "ВКЛ." : "ВЫКЛ.");
		}

		private void UpdateAskNumberOfCopiesButtonText()
		{
            m_askNumberOfCopies.Text = Button.FormatButton(AskNumberOfCopies, Settings.Instance.AskNumberOfCopies ? "ВКЛ." : "ВЫКЛ.");
        }

		private void OnAskNumberOfCopiesClick(object sender, EventArgs e)
		{
			// The setting is flipped before the relabel, so the Update call reads the new value;
			// the same order holds in every handler below.
			Settings.Instance.AskNumberOfCopies = !Settings.Instance.AskNumberOfCopies;
			UpdateAskNumberOfCopiesButtonText ();
		}

		private void OnFastPalletClosingButtonClick(object sender, EventArgs args)
		{
			Settings.Instance.FastPalletClosing = !Settings.Instance.FastPalletClosing;
			UpdateFastPalletClosingButtonText ();
		}

		private void OnFastBoxClosingButtonClick(object sender, EventArgs args)
		{
			Settings.Instance.FastBoxClosing = !Settings.Instance.FastBoxClosing;
			UpdateFastBoxClosingButtonText ();
		}

		private void OnPrintByScannerButtonClick(object sender, EventArgs args)
		{
			Settings.Instance.PrintOnScanner = !Settings.Instance.PrintOnScanner;
			UpdatePrintByScannerButtonText ();
		}

		private void OnAutoLoadButtonClick(object sender, EventArgs args)
		{
		    // The flag is flipped first, so the branch below acts on the new value: switching on
		    // writes the start file and switching off removes it.
		    Settings.Instance.AutoLoad = !Settings.Instance.AutoLoad;

            if (Settings.Instance.AutoLoad)
            {
                // WriteAllText creates or overwrites the file, so enabling twice still leaves one
                // command line that runs the program under mono.
                File.WriteAllText("/home/user/apps/start-system", $@"mono /home/user/apps/SimplePackingPrinter.exe");
            }
            else
            {
                // The file is deleted only when it is present, e.g. when auto-load was never
                // switched on.
                if (File.Exists(@"/home/user/apps/start-system"))
                {
                    File.Delete(@"/home/user/apps/start-system");
                }
            }

            UpdateAutoLoadButtonText();
        }
	}
}
