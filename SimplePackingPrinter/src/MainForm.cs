/*
 * Shows the main menu of the packing printer and provides a dialog for editing product counters.
 * Both marking buttons go through LoadProjectSafe, which requires an installed project. It then
 * calls LoadProject, which checks the license on a background worker, loads the project behind a
 * progress dialog and rejects it unless the printer DPI and media size match the project settings.
 * A loaded project is wrapped in a Journal and, when Settings.Instance.SaveCounters is set, a
 * StateSaver; a JournalWriter lives exactly as long as the nested BoxForm or BatchPrintingForm
 * event loop. ProductCountersEditorForm lists the runtime counter groups of a project, with a
 * leading entry that resets all of them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Common;
using BSLogs;
using BusinessSolutions.Intermec.Gui;
using BusinessSolutions.Intermec.Gui.Controls;
using BusinessSolutions.Intermec.Gui.Events;
using BusinessSolutions.Intermec.Gui.Forms;
using SimplePackingPrinter.Data;
using SimplePackingPrinter.Print;

namespace SimplePackingPrinter
{
    public class MainForm : Form
    {
        #region Constructors
        public MainForm()
        {
            // The caption shows the first three components of the assembly version, e.g. 1.4.2 for
            // assembly version 1.4.2.0.
            Caption = "SIMPLE PACKING " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString(3);
        }
        #endregion Constructors

        
        #region Methods

        /// <summary>
        /// Returns a project ready for printing, or null when the user declines or a check fails.
        /// Each failure has already been reported in a dialog, so callers only test for null.
        /// </summary>
        private Project LoadProject()
        {
            // The license check runs on a background worker behind a progress dialog. Any
            // exception is logged and counts as unlicensed, so the cast to bool receives false
            // rather than an error.
            bool licensed = (bool)ProgressDialog.Show(this, BackgroundWorker.Create(
                worker =>
                {
                    worker.ReportProgress(0, "Проверка лицензии...");
                    try
                    {
                        return Extractor.CheckLicense();
                    }
                    catch (Exception ex)
                    {
                        Logger.Error("Can't check licence\r\n" + ex.Message);
                        return false;
                    }
                }), false);

            // Without a license the user may continue in demo mode; Cancel aborts before the
            // project is touched.
            if (!licensed && Dialog.ShowDialog(this, "Лицензия не найдена!\r\nПродолжить в демо режиме?",
                    DialogButtons.OkCancel) == DialogResult.Cancel)
                return null;

            // Demo mode is set on the shared engine before loading, so everything that follows
            // sees the licensing result.
            Engine.Instance.DemoMode = !licensed;
            Logger.Warning(string.Format("Demo mode {0}", Engine.Instance.DemoMode));

            // The worker lambda captures this variable so the error text can be shown here after
            // the progress dialog returns. If the loader returns null without throwing, the
            // null-conditional access leaves the message part empty.
            Exception loadingException = null;
            object loadingResult = ProgressDialog.Show(this, BackgroundWorker.Create(
                worker =>
                {
                    worker.ReportProgress(0, "Загрузка проекта...");
                    try
                    {
                        // Progress reports from the loader are forwarded to the same progress
                        // dialog.
                        return ProjectLoader.LoadProject(worker.ReportProgress);
                    }
                    catch (Exception ex)
                    {
                        loadingException = ex;
                        Logger.Error(string.Format("Can't load project\r\n{0}", Logger.FormatException(ex)));
                        return null;
                    }
                }), false);

            if (loadingResult == null)
            {
                Dialog.ShowDialog(this, "Ошибка загрузки проекта.\r\n" + loadingException?.Message, DialogButtons.Ok);
                return null;
            }

            Project project = (Project)loadingResult;

            // A DPI mismatch is not offered calibration; it simply rejects the project.
            if (Engine.Instance.PrintHeadDPI != project.ProjectSettings.Dpi)
            {
                Dialog.ShowDialog(this, "DPI проекта и принтера не совпадают.", DialogButtons.Ok);
                return null;
            }

            // Проверка размеров проекта и печатающего устройства
            int mediaWidth;
            int mediaHeight;

            // Width is checked first, and when it differs the height is not compared separately,
            // because calibration receives both project width and height. Example: a 100 x 60 mm
            // project on 80 x 60 mm media asks about width; an 80 x 50 mm project on 80 x 60 mm
            // media asks about height.
            Engine.Instance.GetMediaSize(out mediaWidth, out mediaHeight);

            if (mediaWidth != project.ProjectSettings.Width)
            {
                if (Dialog.ShowDialog(this, string.Format("Ширина проекта {0}мм больше ширины этикетки {1}мм. Выставить размеры и провести калибровку?", project.ProjectSettings.Width, mediaWidth),
                        DialogButtons.OkCancel) == DialogResult.Ok)
                {
                    // If calibration fails or is cancelled, the project is rejected. If it
                    // succeeds, the project is returned without reading the media size again.
                    if (!AutoCalibrate.ShowCalibrateDialog(this,
                        project.ProjectSettings.Width, project.ProjectSettings.Height))
                        return null;
                }
                else
                    return null;
            }
            else if (mediaHeight != project.ProjectSettings.Height)
            {
                if (Dialog.ShowDialog(this, string.Format("Высота проекта {0}мм больше высоты этикетки {1}мм. Выставить размеры и провести калибровку?", project.ProjectSettings.Height, mediaHeight),
                        DialogButtons.OkCancel) == DialogResult.Ok)
                {
                    if (!AutoCalibrate.ShowCalibrateDialog(this,
                        project.ProjectSettings.Width, project.ProjectSettings.Height))
                        return null;
                }
                else
                    return null;
            }

            return project;
        }

        /// <summary>
        /// Requires an installed project, then turns any exception escaping LoadProject into an
        /// error dialog. The out value is non-null exactly when true is returned.
        /// </summary>
        private bool LoadProjectSafe(out Project project)
        {
            project = null;

            if (!Extractor.ProjectInstalled())
            {
                Dialog.ShowDialog(this, "Проект не загружен!\r\nЗагрузите проект в меню настроек",
                                  DialogButtons.Ok);
                return false;
            }

            try
            {
                project = LoadProject();

                if (project == null)
                    return false;

                return true;
            }
            catch (Exception ex)
            {
                Dialog.ShowDialog(this, "Ошибка загрузки проекта\r\n" + ex.Message, DialogButtons.Ok);
                return false;
            }
        }

        #region Custom event handler methods



        /// <summary>
        /// Single marking loads the project and restores saved counters if saving is enabled. It
        /// then runs BoxForm as a nested loop that returns when that form closes.
        /// </summary>
        private void OnButtonStartClick(object sender, EventArgs args)
        {
            Project project;

            if (!LoadProjectSafe(out project))
                return;

            Journal journal = new Journal(project);
            // StateSaver is null when counter saving is off; BoxForm receives that null and no
            // state is loaded here.
            StateSaver stateSaver = Settings.Instance.SaveCounters
                ? new StateSaver(project, Program.StateFileName)
                : null;
            
            if (stateSaver != null)
                stateSaver.LoadState();

            // The JournalWriter is disposed when ExecLoop returns or throws, so it exists for the
            // whole marking session and no longer.
            using (new JournalWriter(Program.JournalFileName, journal))
            {
                Application.ExecLoop(new BoxForm(project, journal, stateSaver));
                Update();
            }
        }

        /// <summary>
        /// Batch marking follows the same steps as single marking but uses its own state and
        /// journal files, so the two modes keep separate counters and logs.
        /// </summary>
        private void OnButtonStartBatchingClick(object sender, EventArgs args)
        {
            Project project;

            if (!LoadProjectSafe(out project))
                return;

            Journal journal = new Journal(project);
            StateSaver stateSaver = Settings.Instance.SaveCounters
                ? new StateSaver(project, Program.BatchStateFileName)
                : null;
            if (stateSaver != null) stateSaver.LoadState();

            using (new JournalWriter(Program.BatchJournalFileName, journal))
            {
                Application.ExecLoop(new BatchPrintingForm(project, journal, stateSaver));
                Update();
            }
        }

        /// <summary>
        /// Enter key-up is consumed here and never reaches the base handling; all other input goes
        /// to the base implementation.
        /// </summary>
        protected override bool OnInputEvent(InputEvent evt)
        {
            if (evt is KeyUpEvent && ((KeyEvent) evt).Key == Keys.Enter)
                return true;

            return base.OnInputEvent(evt);
        }

        /// <summary>
        /// Вызывается при нажатии на кнопку "О системе"
        /// </summary>
        private void OnButtonAboutClick(object sender, EventArgs args)
        {
            (new AboutForm()).Show();
            Update();
        }

        /// <summary>
        /// Вызывается при нажатии на кнопку "Настройки"
        /// </summary>
        private void OnButtonSettingsClick(object sender, EventArgs args)
        {
            (new SettingsForm()).Show();
            // Settings changes to device ids reach Program through
            // Settings.Instance.PropertyChanged; this form only calls Update after Show returns.
            Update();
        }

        /// <summary>
        /// Вызывается при нажатии на кнопку "Выход"
        /// </summary>
        private void OnButtonExitClick(object sender, EventArgs args)
        {
            // Close runs only after the user confirms with Ok; Cancel leaves the menu open.
            if (Dialog.ShowDialog(this, "Выйти из приложения?", DialogButtons.OkCancel) == DialogResult.Ok)
            {
                Close();
                Logger.Trace("MainForm closed");
            }
        }

        /// <summary>
        /// Вызывается при построении разметки формы
        /// </summary>
        protected override void BuildLayout(FormLayoutBuilder builder)
        {
            // Buttons are placed by the builder's three numeric arguments. Settings and About
            // share the first value 3 and use a last value of 1, while the other buttons use 2.
            Button buttonSingle = builder.AddButton(1, 1, 2);
            buttonSingle.Text = "ЕДИНИЧНАЯ МАРКИРОВКА";
            buttonSingle.Click += OnButtonStartClick;

            Button buttonMass = builder.AddButton(2, 1, 2);
            buttonMass.Text = "ГРУППОВАЯ МАРКИРОВКА";
            buttonMass.Click += OnButtonStartBatchingClick;

            Button buttonSettings = builder.AddButton(3, 1, 1);
            buttonSettings.Click += OnButtonSettingsClick;
            buttonSettings.Text = "НАСТРОЙКИ";

            Button buttonAbout = builder.AddButton(3, 2, 1);
            buttonAbout.Click += OnButtonAboutClick;
            buttonAbout.Text = "О СИСТЕМЕ";

            Button buttonExit = builder.AddButton(4, 1, 2);
            buttonExit.Click += OnButtonExitClick;
            buttonExit.Text = "ВЫХОД";
            
            Label labelCaption = builder.AddLabel(5, 1, 2);
            labelCaption.Text = "© 2014 - 2021. ООО Примерная компания.";
            labelCaption.FontSize = 13;


            // When the firmware flag is false, a warning with the current firmware version is
            // shown through EventLoop.InvokeSync rather than directly during layout building.
            if (!PrinterInfo.FirmwareVersion_Late1017)
            {
                EventLoop.InvokeSync(() =>
                {
                    Dialog.ShowDialog(this, 
                        "Обнаружена устаревшая прошивка " + PrinterInfo.FirmwareVersion + ".\r\nРекомендуется обновить прошивку принтера.\r\nСм. инструкцию https://vendor.example/upgrade17",
                        DialogButtons.Ok);
                });
            }

        }
        #endregion

        #endregion Methods
    }

    /// <summary>
    /// Lets the user pick a product's counter group to edit, or reset all groups. Show reports
    /// whether anything was changed.
    /// </summary>
    internal class ProductCountersEditorForm : ListViewForm
    {
        /// <summary>
        /// Set by item clicks. Once true it stays true for the rest of the dialog, because later
        /// clicks either assign true or combine with |=.
        /// </summary>
        public bool CountersUpdated { get; private set; }

        private readonly Project m_project;

        /// <summary>
        /// Looks up the product name by parsing the Id column of the Products table. Rows whose Id
        /// is not an integer are skipped, and null is returned when no row matches, leaving that
        /// entry's ProductName null.
        /// </summary>
        private static string GetProductNameById(int productId, Project project)
        {
            DataRow dataRow = project.DataSet.Tables["Products"].Rows.OfType<DataRow>()
                                     .FirstOrDefault(x =>
                                                     {
                                                         int id;
                                                         return int.TryParse(x["Id"].ToString(), out id) &&
                                                                id == productId;
                                                     });

            return dataRow == null ? null : dataRow["Name"].ToString();
        }

        public static bool Show(Form owner, Project project)
        {
            // Builds one entry per key of RuntimeProductCounters, in that collection's enumeration
            // order.
            List<ProductSelectionItem> items = project.RuntimeProductCounters.Select(x =>
                                                                                     new ProductSelectionItem
                                                                                     {
                                                                                         ProductId = x.Key,
                                                                                         ProductName =
                                                                                             GetProductNameById(
                                                                                                 x.Key, project)
                                                                                     }).ToList();

            // The reset-all entry is inserted at index 0 and has no ProductId; OnListViewItemClick
            // uses that null to tell it apart from real products.
            items.Insert(0, new ProductSelectionItem
            {
                ProductName = "СБРОСИТЬ ВСЕ"
            });

            // Items are passed as plain objects, with -1 as the selected index.
            var form = new ProductCountersEditorForm("ВЫБЕРИТЕ НОМЕНКЛАТУРУ", items.OfType<object>().ToList(), -1,
                                                     project);

            ListViewForm.Show(owner, form);

            // CountersUpdated is read only after ListViewForm.Show returns.
            return form.CountersUpdated;
        }

        private ProductCountersEditorForm(string caption, List<object> objects, int selectedObjectIdx, Project project)
            : base(caption, objects, selectedObjectIdx)
        {
            m_project = project;
        }

        protected override bool OnListViewItemClick(object obj)
        {
            var item = (ProductSelectionItem)obj;
            // A null ProductId marks the reset-all entry. After confirmation, Reset is called on
            // every counter of every product group.
            if (item.ProductId == null) {
                string question = "Сбросить счетчики для" + Environment.NewLine + "всей номенклатуры?";
                if (Dialog.ShowDialog(this, question, DialogButtons.OkCancel) == DialogResult.Ok)
                    m_project.RuntimeProductCounters.SelectMany(x => x.Value).ToList().ForEach(x => x.Reset());
                CountersUpdated = true;
            } else {
                // A real product opens the counter editor for that product's group. ProductId
                // cannot be null here, and its key came from RuntimeProductCounters itself.
                bool updated = CountersEditorForm.Show(this, "СЧЕТЧИКИ ДЛЯ НОМЕНЛАТУРЫ", m_project.RuntimeProductCounters[item.ProductId.Value]);
                CountersUpdated |= updated;
            }
            return true;
        }

        /// <summary>
        /// List entry that pairs an optional product id with the text shown for it; ToString
        /// supplies that text.
        /// </summary>
        private class ProductSelectionItem
        {
            public int? ProductId { get; set; }
            public string ProductName { get; set; }

            public override string ToString()
            {
                return ProductName;
            }
        }
    }

    /// <summary>
    /// Display wrapper for a data row. ToString returns Name, so lists show the name while Id and
    /// DataRow stay available to whatever code picks the item.
    /// </summary>
    internal class ProductListViewItem
    {
        public object Id { get; set; }
        public string Name { get; set; }
        public DataRow DataRow { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
