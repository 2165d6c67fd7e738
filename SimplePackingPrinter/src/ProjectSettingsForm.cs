/*
 * Settings screen for the project with three actions: load a project archive, toggle counter
 * saving, and delete the saved counter state files. Loading gathers .spb files from mounted USB
 * drives or from the FTP list and lets the user pick one. An FTP choice is first downloaded to a
 * temporary folder. The method then checks free space, asks before discarding the log or state,
 * and removes the installed .ttf fonts. It runs Extractor inside a progress dialog and blocks a
 * background worker until Done arrives.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using BSLogs;
using BusinessSolutions.Intermec.Gui;
using BusinessSolutions.Intermec.Gui.Controls;
using BusinessSolutions.Intermec.Gui.Forms;
using Button = BusinessSolutions.Intermec.Gui.Controls.Button;
using Dialog = BusinessSolutions.Intermec.Gui.Forms.Dialog;

namespace SimplePackingPrinter
{
    public class ProjectSettingsForm : Form
    {
        /// <summary>
        /// A 5 MiB margin that must stay free beyond the archive's uncompressed size.
        /// </summary>
        private const long m_reservedSize = 5 * 1024 * 1024;

        /// <summary>
        /// This field is filled in BuildLayout through a local of the same name, so the toggle
        /// handler can relabel the button.
        /// </summary>
        private Button m_saveCountersButton;

        public ProjectSettingsForm()
        {
            Caption = "НАСТРОЙКИ. ПРОЕКТ";
        }

        protected override void BuildLayout(FormLayoutBuilder builder)
        {
            Button loadProjectButton = builder.AddButton(1, 1, 1);
            loadProjectButton.Text = "Загрузить";
            loadProjectButton.Click += OnLoadProject_Click;

            Button m_saveCountersButton = builder.AddButton(2, 1, 1);
            m_saveCountersButton.Text = "Сохранять счетчики: " + (Settings.Instance.SaveCounters ? "ВКЛ." : "ВЫКЛ.");
            m_saveCountersButton.Click += SaveCountersButton_Click;
            this.m_saveCountersButton = m_saveCountersButton;

            Button deleteStateFileButton = builder.AddButton(3, 1, 1);
            deleteStateFileButton.Text = "Сбросить состояние счетчиков";
            deleteStateFileButton.Click += DeleteStateFile_Click;
        }

        /// <summary>
        /// Each state file is deleted only if it exists, and only after the user confirms with Ok.
        /// </summary>
        private void DeleteStateFile_Click(object sender, EventArgs e)
        {
            var result = Dialog.ShowDialog(this, "Сбросить текущее\r\n состояние?", DialogButtons.OkCancel);
            if (result == DialogResult.Ok)
            {
                if (File.Exists("/home/user/.sp/state.xml"))
                {
                    File.Delete("/home/user/.sp/state.xml");
                }
                if (File.Exists("/home/user/.sp/state_batch.xml"))
                {
                    File.Delete("/home/user/.sp/state_batch.xml");
                }
            }
        }

        private void SaveCountersButton_Click(object sender, EventArgs e)
        {
            Settings.Instance.SaveCounters = !Settings.Instance.SaveCounters;
            m_saveCountersButton.Text = "Сохранять счетчики: " + (Settings.Instance.SaveCounters ? "ВКЛ." : "ВЫКЛ.");
        }

        private void OnLoadProject_Click(object sender, EventArgs e)
        {
            List<FilelistViewItem> files = new List<FilelistViewItem>();
            if (!Settings.Instance.ProjectByFTP)
            {
                var regexp = new Regex("sd[a-zA-Z]+\\d*");
                // A device name counts only if the regex match spans the whole name. For example,
                // "sdb1" and "sda" pass, while "msda1" matches just "sda1" and is dropped.
                string[] targets = Directory.GetFiles("/dev").Select(x => x.Replace("/dev/", string.Empty)).Where(x => regexp.Match(x).Length == x.Length).ToArray();
                if (targets.Length == 0)
                {
                    Dialog.ShowDialog(this, "USB-Flash накопитель\r\nне подсоединен!");
                    return;
                }
                // Each device is looked for at /media/<name>/data, and a device without that
                // folder adds no files.
                targets.ToList().ForEach(d =>
                {
                    string media = $@"/media/{d}/data";
                    if (Directory.Exists(media))
                    {
                        List<FilelistViewItem> curFiles = Directory.GetFiles(media, "*.spb").Select(x => new FilelistViewItem { FullFileName = x }).ToList();
                        files.AddRange(curFiles);
                    }
                });
            }
            else
            {
                FTP.GetFileListFromServer().ForEach(f => files.Add(new FilelistViewItem { FullFileName = f }));
            }

            if (files.Count == 0)
            {
                Dialog.ShowDialog(this, "Файлы проектов\r\nне найдены!");
                return;
            }

            FilelistViewItem file = (FilelistViewItem)ListViewForm.Show(this, "ВЫБЕРИТЕ ПРОЕКТ", files.Cast<object>().ToList(), null);
            if (file == null)
            {
                return;
            }

            if (Settings.Instance.ProjectByFTP)
            {
                Logger.Trace($"Selected project file: {file.FullFileName}");
                //Временное хранение
                if (Directory.Exists("/home/user/apps/.tmp"))
                {
                    Directory.Delete("/home/user/apps/.tmp", true);
                }
                // The temporary folder is recreated empty, so only the newly downloaded archive is
                // there.
                Directory.CreateDirectory("/home/user/apps/.tmp");
                //Скачиваем файл
                if (FTP.Download("/home/user/apps/.tmp", file.FullFileName))
                {
                    // The path is rewritten only on a successful download; otherwise loading
                    // stops with a message.
                    file.FullFileName = Path.Combine("/home/user/apps/.tmp", Path.GetFileName(file.FullFileName));
                    Logger.Trace($"Downloaded file from FTP: {file.FullFileName}");
                }
                else
                {
                    Dialog.ShowDialog(this, "Не удалось загрузить\r\nпроект с FTP");
                    return;
                }
            }

            long requiredSize = GetUncompressedSize(file.FullFileName);
            long freeSpace = FreeSpaceOnHome.GetFreeSpaceOnHome();
            // Loading is refused unless more than the archive size plus the reserve is free. With
            // 14 MiB required, 20 MiB free passes, while 19 MiB leaves exactly 0 and is refused.
            // The refusal message shows the required figure as 19 MB, because it adds the reserve.
            if (freeSpace - requiredSize - m_reservedSize <= 0)
            {
                Dialog.ShowDialog(this, string.Format("Недостаточно места!\r\nТребуется: {0}мб\r\nСвободно: {1}мб", Math.Round((requiredSize + m_reservedSize) / (1024.0f * 1024.0f), 2), Math.Round(freeSpace / (1024.0f * 1024.0f), 2)));
                return;
            }

            // Extraction wipes the project folder, so an existing log or state file needs the
            // user's consent first.
            if (File.Exists(Path.Combine("/home/user/.sp", "log.csv")))
            {
                if (Dialog.ShowDialog(this, "Лог и сохраненные шрифты\r\nбудут потеряны, продолжить?", DialogButtons.YesNo) == DialogResult.No)
                {
                    return;
                }
            }

            if (File.Exists("/home/user/.sp/state.xml"))
            {
                if (Dialog.ShowDialog(this, "Текущее состояние\r\n будет потеряно, \r\nпродолжить?", DialogButtons.YesNo) == DialogResult.No)
                {
                    return;
                }
            }

            string fontsDir = @"/home/user/fonts";
            Directory.CreateDirectory(fontsDir);
            // Every .ttf in the fonts folder is deleted, with an AutoUninstall result logged for
            // each file. After this, only the fonts from the new archive remain.
            foreach (var fontFile in Directory.GetFiles(fontsDir, "*.ttf"))
            {
                var res = FontManager.AutoUninstall(fontsDir);
                Logger.Info($"UNINSTALLING FONT {fontsDir} RES: {res}");
                File.Delete(fontFile);
            }

            // The worker thread blocks on the event until Extractor's Done handler stores the
            // outcome. ThreadProc raises Done on success and in both catch blocks, so WaitOne
            // returns once extraction ends. Progress is forwarded through ReportProgress.
            DoneEventArgs doneArgs = (DoneEventArgs)ProgressDialog.Show(this, BackgroundWorker.Create(worker =>
            {
                DoneEventArgs result = null;
                var doneEvent = new System.Threading.AutoResetEvent(false);

                var extractor = new Extractor(file.FullFileName);
                extractor.Progress += delegate (object o, ProgressEventArgs args)
                {
                    worker.ReportProgress(args.Progress, args.Message);
                };
                extractor.Done += delegate (object o, DoneEventArgs args)
                {
                    result = args;
                    doneEvent.Set();
                };
                extractor.Extract();

                doneEvent.WaitOne();
                doneEvent.Close();

                return result;
            }), false);

            if (doneArgs.IsOk == false)
            {
                Logger.Error("Can't load project\r\n" + Logger.FormatException(doneArgs.Exception));
                // For an ExtractException this shows its user text; for any other failure Message
                // is empty.
                Dialog.ShowDialog(this, doneArgs.Message);
                return;
            }

            Dialog.ShowDialog(this, "Проект загружен успешно");
        }

        /// <summary>
        /// Sums the UncompressedSize of every entry, the same total Extractor uses as the base for
        /// its progress.
        /// </summary>
        private long GetUncompressedSize(string file)
        {
            using (var zipFile = new Ionic.Zip.ZipFile(file, Encoding.UTF8))
            {
                return zipFile.Entries.Sum(x => x.UncompressedSize);
            }
        }
    }
} // SimplePackingPrinter
