/*
 * Shows a one-label dialog that runs the license check from Extractor as soon as it is loaded. It
 * then closes itself with OK or FAIL as its result.
 */
using System;
using GuiLib;
using Intermec.Printer;

namespace SimplePackingPrinter
{
	public class CheckingLicenseDialog : Dialog
	{
		public const int OK = 0;
		public const int FAIL = 1;
		
		public CheckingLicenseDialog ()
		{
			Label label = new Label ();
			label.Text = "Проверка лицензии...";
			VBoxLayout vBoxLayout = new VBoxLayout ();
			vBoxLayout.Controls.Add (label);
			vBoxLayout.Location = new Point(0,0);
			vBoxLayout.Size = vBoxLayout.PreferredSize();
			Controls.Add (vBoxLayout);
			Size = vBoxLayout.PreferredSize ();
		}
		
		private void CheckLicense ()
		{
			// An exception from the check is only logged, and ok stays false, so it counts as
			// FAIL. The finally block means a result is set and the dialog exits on every path.
			bool ok = false;
			try {
				 ok = Extractor.CheckLicense ();
			} catch (Exception ex) {
				Log.Print (ex);
			} finally {
				DialogResult = ok ? OK : FAIL;
				Application2.ExitDialog();
			}
		}

		public override void OnLoaded ()
		{
			base.OnLoaded ();
			CheckLicense ();
		}
	}
}
