/*
 * The main window of the program: the constructor builds the menu, ties the undo and redo items to
 * the shared HistoryManager and then opens the project it was given. Open replaces m_project and
 * attaches it to the label editor and to the formula functions' resolvers, and every menu command
 * reads m_project when it runs, so each one works on whichever project is open at that moment. The
 * Edit items follow HistoryManager.Changed, which also fires for edits made in DataBaseForm's
 * grid, since that form watches the same static manager.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Common;
using Common.Formula;
using Common.Label;
using SimplePacking.DataBase;
using SimplePacking.Deploy;
using SimplePacking.Fonts;
using SimplePacking.History;
using SimplePacking.Label;
using SimplePacking.License;
using SimplePacking.License.LicenseManagementDialog;

namespace SimplePacking
{
    /// <summary>
    /// The main window: the label editor over the open project, and a menu with the screens and
    /// actions that have no other way in.
    /// </summary>
    public class FluentMainForm : Form
    {
        private const string PackageFilter = "Файл пакета Simple Packing|*.spb";
        private readonly LabelEditor m_labelEditor = new LabelEditor { Dock = DockStyle.Fill };
        /// <summary>
        /// One creator, kept for the window's lifetime, writes every package file.
        /// </summary>
        private readonly DeployToFileDemo m_deployToFile = new DeployToFileDemo();
        private readonly ToolStripMenuItem m_undo;
        private readonly ToolStripMenuItem m_redo;
        private Project m_project;

        /// <summary>
        /// Undo and redo of the whole program.
        /// </summary>
        public static HistoryManager HistoryManager { get; } = new HistoryManager();

        public FluentMainForm(string projectFileName)
        {
            Text = "Simple Packing";
            Size = new System.Drawing.Size(1280, 800);
            var menu = new MenuStrip();
            menu.Items.Add(new ToolStripMenuItem("Проект", null,
                new ToolStripMenuItem("Открыть...", null, (sender, e) => OpenProject(), Keys.Control | Keys.O),
                new ToolStripMenuItem("Сохранить", null, (sender, e) => SaveProject(), Keys.Control | Keys.S)));
            // m_undo and m_redo are assigned inside this expression, so they already exist when
            // UpdateHistoryCommands runs below.
            menu.Items.Add(new ToolStripMenuItem("Правка", null,
                m_undo = new ToolStripMenuItem("Отменить", null, (sender, e) => HistoryManager.Undo(), Keys.Control | Keys.Z),
                m_redo = new ToolStripMenuItem("Повторить", null, (sender, e) => HistoryManager.Redo(), Keys.Control | Keys.Y)));
            // Each handler reads m_project when clicked, not when the menu is built. The tables
            // window opens modeless beside this one; the marking-codes dialog is modal and
            // disposed on close.
            menu.Items.Add(new ToolStripMenuItem("Данные", null,
                new ToolStripMenuItem("Таблицы базы данных...", null, (sender, e) => new DataBaseForm(m_project).Show(this)),
                new ToolStripMenuItem("Заказы кодов маркировки...", null, (sender, e) => ShowDialog(new MarkingCodesOrdersForm(m_project)))));
            menu.Items.Add(new ToolStripMenuItem("Развертывание", null,
                new ToolStripMenuItem("Файл пакета...", null, (sender, e) => DeployToFile()),
                new ToolStripMenuItem("Пакет данных с подписью...", null, (sender, e) => SavePackage(creator => creator.CreateDataPackageAsync(m_project, SettingsDialog.GetCreds().Value))),
                new ToolStripMenuItem("Пакет данных без подписи...", null, (sender, e) => SavePackage(creator => creator.CreateDemoDataPackageAsync(m_project))),
                new ToolStripMenuItem("Настройки лицензирования...", null, (sender, e) => ShowDialog(new SettingsDialog())),
                new ToolStripMenuItem("Лицензии...", null, (sender, e) => ShowLicenses())));
            Controls.Add(m_labelEditor);
            Controls.Add(menu);
            MainMenuStrip = menu;
            // Edits from any screen change the shared history, so the items are refreshed on every
            // change, not only after the menu's own Undo and Redo.
            HistoryManager.Changed += (sender, e) => UpdateHistoryCommands();
            UpdateHistoryCommands();
            // A failure here is not caught and leaves the constructor; OpenProject catches the
            // same failure when a project is opened later.
            Open(projectFileName);
        }

        public LabelEditor LabelEditor => m_labelEditor;

        /// <summary>
        /// Shows the project (a new one for null) with its first template; formula previews resolve
        /// against it.
        /// </summary>
        private void Open(string projectFileName)
        {
            // The project is loaded into a local first, so a failed Load changes nothing: the old
            // project, its resolvers and its history stay as they were.
            var project = new Project();
            if (projectFileName != null)
                project.Load(projectFileName);
            var resolver = new Resolver(project);
            // Formula previews resolve fields, weights, variables and CRPT codes against the
            // project from here on.
            Functions.SetFieldResolver(resolver);
            Functions.SetWeightResolver(resolver);
            Functions.SetVariableResolver(resolver);
            Functions.SetCRPTResolver(resolver);
            m_project = project;
            m_labelEditor.AttachProject(project);
            m_labelEditor.LabelTemplate = project.Labels.FirstOrDefault();
            // Undo steps recorded against the previous project must not run on the new one.
            HistoryManager.Clear();
            Text = "Simple Packing - " + (projectFileName ?? "новый проект");
        }

        private void OpenProject()
        {
            using (var dialog = new OpenFileDialog { Filter = "Проект|*.xml" })
            {
                if (dialog.ShowDialog(this) != DialogResult.OK)
                    return;
                try
                {
                    Open(dialog.FileName);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(this, ex.Message, "Не удалось открыть проект", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        private void SaveProject()
        {
            // A project with no file name yet, such as a new one, asks for a file; cancelling
            // saves nothing.
            var fileName = m_project.FileName;
            if (string.IsNullOrEmpty(fileName))
            {
                using (var dialog = new SaveFileDialog { Filter = "Проект|*.xml", FileName = "project.xml" })
                {
                    if (dialog.ShowDialog(this) != DialogResult.OK)
                        return;
                    fileName = dialog.FileName;
                }
            }
            m_project.Save(fileName);
            Text = "Simple Packing - " + fileName;
        }

        /// <summary>
        /// The package takes along the font files of the fonts the project's texts name.
        /// </summary>
        private void DeployToFile()
        {
            var fonts = new FontsService();
            // Only fonts the project's text items name and that are installed are taken; each file
            // is stored under its name in FontsDB, replacing an earlier entry with that name.
            foreach (var name in m_project.Labels.SelectMany(label => label.Items).OfType<TextLabelItem>().Select(text => text.FontName).Where(fonts.FontFamilies.Contains))
                m_project.FontsDB[name] = fonts.GetFontDataByName(name);
            m_deployToFile.CreatePacket(m_project, this);
        }

        /// <summary>
        /// The licences of the provider the settings name; its login dialog opens over this window.
        /// </summary>
        private void ShowLicenses()
        {
            var provider = new LicenseProvider();
            provider.SetParentForm(this);
            ShowDialog(new LicensesDialog(provider));
        }

        /// <summary>
        /// Builds a data package for the printer and writes it to the file the user names.
        /// </summary>
        private async void SavePackage(Func<DataPackageCreator, Task<byte[]>> create)
        {
            using (var dialog = new SaveFileDialog { Filter = PackageFilter })
            {
                if (dialog.ShowDialog(this) != DialogResult.OK)
                    return;
                try
                {
                    // The sticker models are refreshed before the creator reads the project.
                    m_labelEditor.Sticker.RefreshAllLabelStickerModels(true);
                    // The await stays inside the try, so a failed package build, such as a refused
                    // signature, ends in the message box below instead of escaping the async void
                    // method.
                    File.WriteAllBytes(dialog.FileName, await create(new DataPackageCreator()));
                }
                catch (Exception ex)
                {
                    MessageBox.Show(this, ex.Message, "Не удалось создать пакет данных", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        private void ShowDialog(Form form)
        {
            // The form is disposed when its modal session ends, whatever result it returns.
            using (form)
                form.ShowDialog(this);
        }

        private void UpdateHistoryCommands()
        {
            m_undo.Enabled = HistoryManager.CanUndo;
            m_redo.Enabled = HistoryManager.CanRedo;
        }
    }
}
