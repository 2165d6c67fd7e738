/*
 * Data settings form whose download button looks for a USB partition among the /dev entries. It
 * lets the user pick a .spb file under /media/<device>/data, runs DownloadFromUsbDialog on that
 * file and reports the outcome in a message box. Tab closes the form.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using GuiLib;
using static GuiLib.ListView;
using System.IO;

namespace SimplePackingPrinter
{
	public class SettingsDataForm : Form
	{
		public SettingsDataForm ()
		{
			Caption = "НАСТРОЙКИ. ДАННЫЕ";
			Button uploadButton = new Button();
			uploadButton.Text = "ВЫГРУЗИТЬ НА USB";
			Button downloadButton = new Button();
			downloadButton.Text = "ЗАГРУЗИТЬ С USB";
			downloadButton.Click +=OnDownloadUsbClick;
			VBoxLayout layout = new VBoxLayout ();
			layout.Controls.Add (downloadButton);
			layout.Size = ClientRect.Size;
			layout.Location = ClientRect.TopLeft;
			Controls.Add (layout);
		}
		
		void OnDownloadUsbClick (object sender, EventArgs args)
		{
			Regex regexp = new Regex ("sd[a-zA-Z]+\\d+");
			string [] entries = Directory.GetFiles ("/dev");
			entries.ToList ().ForEach (Log.Print);
			// Only names the pattern matches in full pass. For example, "sdb1" qualifies, but
			// "sdb" (no digits) does not, and neither does "sda1x", whose match "sda1" is shorter
			// than the name.
			var matches = from x in entries
						  select x.Replace ("/dev/", string.Empty) into x
						  where regexp.Match (x) is Match && regexp.Match (x).Length == x.Length
						  select x;
			string [] devices = matches.ToArray ();
			// If no partition is found, the user is told the USB is not connected and the handler
			// returns.
			if (devices.Length == 0) {
				using (MessageBox mb = new MessageBox ("USB не подсоединен!", 0)) {
					Application2.ExecDialog (mb);
				}
				return;
			}
			Log.Print (devices [0]);
			// Only the first matching device is used, in the order Directory.GetFiles returned the
			// entries.
			using (OpenFileForm form = new OpenFileForm (string.Format ("/media/{0}/data", devices [0]), "*.spb")) {
				form.Caption = "Выберите файл";
				Application2.ExecForm (form);
				// A Result of 1 is treated as leaving without choosing a file, so no download
				// runs.
				if (form.Result == 1) {
					return;
				}
				using (DownloadFromUsbDialog dialog = new DownloadFromUsbDialog (form.FileName)) {
					Application2.ExecDialog (dialog);
					MessageBox mb = null;
					// Any result other than the three known codes leaves mb null, and no message
					// is shown.
					switch (dialog.DialogResult) {
					case DownloadFromUsbDialog.OK:
						mb = new MessageBox ("Данные успешно загружены", 0);
						break;
					case DownloadFromUsbDialog.CANCELED:
						mb = new MessageBox ("Загрузка данных отменена", 0);
						break;
					case DownloadFromUsbDialog.ERROR:
						mb = new MessageBox (string.Format ("Ошибка при загрузке данных\r\n{0}", dialog.ErrorMessage), 0);
						break;
					}
					if (mb is MessageBox) {
						Application2.ExecDialog (mb);
						mb.Dispose ();
					}
				}
			}
		}

		protected override void ProcessKeyDown (Intermec.Printer.UI.Keypad.KeyEventArgs e)
		{
			if (e.KeyChar == '\t') {
				Application2.ExitForm();
			}
		}
	}
}
