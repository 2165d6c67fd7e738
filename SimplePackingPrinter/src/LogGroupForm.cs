/*
 * Settings screen with three actions on the packing journals and the diagnostic log under
 * /home/user. Taking the log sends the single and batch journal CSV files to FTP, or to a chosen
 * USB mass-storage device when the ReportByFTP setting is off. Clearing deletes whichever journals
 * exist after a yes/no prompt. The diagnostic action does the same for the application log file,
 * choosing FTP by the separate LogByFTP setting. Both USB paths list /dev entries named like sd
 * devices, let the user pick one, copy into /media/<device>/data and ask before overwriting an
 * existing file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using BusinessSolutions.Intermec.Gui.Forms;
using BSLogs;

namespace SimplePackingPrinter
{
    public class LogGroupForm : Form
    {

        public LogGroupForm()
        {
            base.Caption = "НАСТРОЙКИ. ЛОГ";
        }

        protected override void BuildLayout(FormLayoutBuilder builder)
        {
            var takeLogButton = builder.AddButton(1, 1, 1);
            takeLogButton.Text = "Забрать лог";
            takeLogButton.Click += ButtonTakeLog_Click;

            var clearLogButton = builder.AddButton(2, 1, 1);
            clearLogButton.Text = "Очистить лог";
            clearLogButton.Click += ButtonClearLog_Click;

            var takeLoggerButton = builder.AddButton(3, 1, 1);
            takeLoggerButton.Text = "Диагност. инф.";
            takeLoggerButton.Click += ButtonTakeLogger_Click;
        }

        private void ButtonClearLog_Click(object sender, EventArgs e)
        {
            // Only an explicit No cancels; any other dialog result goes on to delete.
            if (Dialog.ShowDialog(this, "Очистить лог?", DialogButtons.YesNo) == DialogResult.No)
                return;

            // Each journal is deleted only if it is present, so clearing when one or both are
            // missing still ends with the success message.
            if (File.Exists("/home/user/.sp/log.csv"))
                File.Delete("/home/user/.sp/log.csv");

            if (File.Exists("/home/user/.sp/log_batch.csv"))
                File.Delete("/home/user/.sp/log_batch.csv");

            Dialog.ShowDialog(this, "Лог очищен", DialogButtons.Continue);
        }

        private void UploadJournalsUsingFTP()
        {

            // Each journal is uploaded and reported separately; a missing file is skipped without
            // a message.
            if (File.Exists("/home/user/.sp/log.csv"))
            {
                if (FTP.Upload("/home/user/.sp/log.csv"))
                    Dialog.ShowDialog(this,
                        "Журнал единичной маркировки успешно выгружен на FTP", DialogButtons.Continue);
                else
                    Dialog.ShowDialog(this,
                        "Не удалось выгрузить журнал единичной маркировки на FTP", DialogButtons.Continue);

            }
            if (File.Exists("/home/user/.sp/log_batch.csv"))
            {
                if (FTP.Upload("/home/user/.sp/log_batch.csv"))
                    Dialog.ShowDialog(this,
                        "Журнал групповой маркировки успешно выгружен на FTP", DialogButtons.Continue);
                else
                    Dialog.ShowDialog(this,
                        "Не удалось выгрузить журнал групповой маркировки на FTP", DialogButtons.Continue);
            }
        }

        /// <summary>
        /// Copies one file into the data folder of the named device's mount. Returns false when the
        /// user declines to overwrite or when any step throws; errors are logged and shown before
        /// returning.
        /// </summary>
        private bool CopyFile(string source, string massStorageDevice)
        {
            try
            {
                string destinationFolder = string.Format("/media/{0}/data", massStorageDevice);

                // For example, source /home/user/.sp/log.csv and device sda1 give
                // /media/sda1/data/log.csv.
                destinationFolder = System.IO.Path.Combine(destinationFolder, System.IO.Path.GetFileName(source));
                if (File.Exists(destinationFolder))
                {
                    if (Dialog.ShowDialog(this, "Перезаписать файл " + System.IO.Path.GetFileName(source) + "\r\nна USB-Flash?", DialogButtons.YesNo) == DialogResult.No)
                        return false;

                    // The existing file is removed first because File.Copy without the overwrite
                    // flag throws when the target exists.
                    File.Delete(destinationFolder);
                }

                File.Copy(source, destinationFolder);
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                Dialog.ShowDialog(this, ex.Message, DialogButtons.Continue);

                return false;
            }

        }

        private void SaveJournalsOnFlash()
        {

            var regexp = new Regex(@"sd[a-zA-Z]+\d*");
            // Match(x).Length == x.Length requires the pattern to cover the whole name. For
            // example, sda and sdb1 pass. The match for sda1p stops at sda1 (4 of 5 characters),
            // so that name is dropped, and so is any name with no match (length 0).
            string[] massStorageDevices = Directory.GetFiles("/dev").Select(x => x.Replace(@"/dev/", String.Empty)).Where(x => regexp.Match(x).Length == x.Length).ToArray();
            if (massStorageDevices.Length == 0)
            {
                Dialog.ShowDialog(this,
                    "USB-Flash накопитель\r\nне подсоединен!", DialogButtons.Continue);
                return;
            }
            List<FilelistViewItem> filelist = new List<FilelistViewItem>();
            massStorageDevices.ToList().ForEach(x => filelist.Add(new FilelistViewItem { FullFileName = x }));


            var res =
                (FilelistViewItem)
                ListViewForm.Show(this, "ВЫБЕРИТЕ УСТРОЙСТВО", filelist.Cast<object>().ToList(), null);

            // A cancelled list returns null, and nothing is copied.
            if (res == null)
                return;

            // Starts as true, so a journal that does not exist does not count as a failure.
            bool copyResult = true;
            if (File.Exists("/home/user/.sp/log.csv"))
            {
                copyResult = CopyFile("/home/user/.sp/log.csv", res.ToString());
            }

            if (File.Exists("/home/user/.sp/log_batch.csv"))
            {
                // CopyFile comes first in the && so the batch journal is still copied after the
                // single journal failed. The flag stays false if either copy failed.
                copyResult = CopyFile("/home/user/.sp/log_batch.csv", res.ToString()) && copyResult;
            }


            // Failures already showed their own dialog in CopyFile, and a declined overwrite shows
            // none. So the success message appears only when every attempted copy succeeded.
            if (copyResult)
            {
                Dialog.ShowDialog(this, "Лог успешно \r\nскопирован",
                                  DialogButtons.Continue);
            }

        }

        private void ButtonTakeLog_Click(object sender, EventArgs e)
        {
            // Goes on when at least one of the two journals exists.
            if (!File.Exists("/home/user/.sp/log.csv") && !File.Exists("/home/user/.sp/log_batch.csv"))
            {
                Dialog.ShowDialog(this, "Лог пустой", DialogButtons.Continue);
                return;
            }

            // FTP takes precedence; the USB path runs only when ReportByFTP is off.
            if (Settings.Instance.ReportByFTP)
            {
                UploadJournalsUsingFTP();
                return;
            }

            SaveJournalsOnFlash();
        }

        private void ButtonTakeLogger_Click(object sender, EventArgs e)
        {
            if (!File.Exists("/home/user/.simplepacking.log"))
            {
                Dialog.ShowDialog(this, "Нет диагност.\r\n информ.", DialogButtons.Continue);
                return;
            }

            // Uses LogByFTP, not ReportByFTP, so the diagnostic log can go to a different
            // destination than the journals.
            if (Settings.Instance.LogByFTP)
            {

                if (FTP.Upload("/home/user/.simplepacking.log"))
                    Dialog.ShowDialog(this,
                                      "Диагност. инф. \r\nвыгружена на FTP", DialogButtons.Continue);
                else
                    Dialog.ShowDialog(this,
                                      "Неудалось выгрузить\r\n диагн. инф. на FTP", DialogButtons.Continue);

                return;
            }

            // The same whole-name sd device filter as in SaveJournalsOnFlash.
            var regexp = new Regex(@"sd[a-zA-Z]+\d*");
            string[] massStorageDevices = Directory.GetFiles("/dev").Select(x => x.Replace(@"/dev/", String.Empty)).Where(x => regexp.Match(x).Length == x.Length).ToArray();
            if (massStorageDevices.Length == 0)
            {
                Dialog.ShowDialog(this,
                    "USB-Flash накопитель\r\nне подсоединен!", DialogButtons.Continue);
                return;
            }
            List<FilelistViewItem> filelist = new List<FilelistViewItem>();
            massStorageDevices.ToList().ForEach(x => filelist.Add(new FilelistViewItem { FullFileName = x }));


            var res =
                (FilelistViewItem)
                ListViewForm.Show(this, "ВЫБЕРИТЕ УСТРОЙСТВО", filelist.Cast<object>().ToList(), null);

            if (res == null)
                return;

            try
            {
                // res is formatted through its string form, which gives the device folder name
                // under /media.
                string destinationFolder = string.Format("/media/{0}/data", res);

                destinationFolder = System.IO.Path.Combine(destinationFolder, System.IO.Path.GetFileName("/home/user/.simplepacking.log"));
                if (File.Exists(destinationFolder))
                {
                    if (Dialog.ShowDialog(this, "Перезаписать файл \r\nна USB-Flash?", DialogButtons.YesNo) == DialogResult.No)
                        return;

                    File.Delete(destinationFolder);
                }

                // Creates /media/<device>/data when it is absent, so File.Copy has a target
                // folder.
                string destDirectory = System.IO.Path.GetDirectoryName(destinationFolder);
                if (!System.IO.Directory.Exists(destDirectory))
                    System.IO.Directory.CreateDirectory(destDirectory);

                File.Copy("/home/user/.simplepacking.log", destinationFolder);
                Dialog.ShowDialog(this, "Диагност. инф. \r\nскопирована",
                                  DialogButtons.Continue);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                Dialog.ShowDialog(this, ex.Message, DialogButtons.Continue);
            }
        }
    }
}
