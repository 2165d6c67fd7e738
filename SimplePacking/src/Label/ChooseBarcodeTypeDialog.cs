/*
 * Provides a list dialog base class and two pickers built on it. One picker lists the barcode type
 * names from BarcodeLabelItem.PossibleBarcodes; the other lists the .svg files of two symbol
 * folders. The base supplies the list and the OK and Cancel buttons, and refuses to close with OK
 * while nothing is selected. A caller that reads BarcodeType or FileName after an OK result
 * therefore gets a selected entry.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Common.Label;

namespace SimplePacking.Label
{
    /// <summary>
    /// A list to pick one entry from; OK (or a double click) closes with the entry chosen.
    /// </summary>
    public class ChooseFromListDialog : Form
    {
        /// <summary>
        /// Protected so derived dialogs can fill Items and read SelectedItem.
        /// </summary>
        protected readonly ListBox m_list = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };

        public ChooseFromListDialog()
        {
            ClientSize = new System.Drawing.Size(300, 400);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = ShowInTaskbar = false;
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Right };
            var cancel = new Button { Text = "Отмена", DialogResult = DialogResult.Cancel, Dock = DockStyle.Right };
            var buttons = new Panel { Dock = DockStyle.Bottom, Height = 30, Padding = new Padding(3) };
            buttons.Controls.AddRange(new Control[] { ok, cancel });
            Controls.Add(m_list);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;
            // A double click with nothing selected does nothing, so the dialog stays open.
            m_list.DoubleClick += (sender, e) => { if (m_list.SelectedItem != null) DialogResult = DialogResult.OK; };
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            // Cancelling the close keeps the dialog open when OK or Enter is used with no
            // selection.
            if (DialogResult == DialogResult.OK && m_list.SelectedItem == null)
                e.Cancel = true;
        }
    }

    /// <summary>
    /// Picks one of the printer's barcode types.
    /// </summary>
    public class ChooseBarcodeTypeDialog : ChooseFromListDialog
    {
        public ChooseBarcodeTypeDialog()
        {
            Text = "Тип штрихкода";
            m_list.Items.AddRange(BarcodeLabelItem.PossibleBarcodes);
        }

        public string BarcodeType => (string)m_list.SelectedItem;
    }

    /// <summary>
    /// Picks a handling symbol: an SVG file from the program's SvgSymbols folder or the user's
    /// %APPDATA%\SimplePacking\SvgSymbols.
    /// </summary>
    public class ChooseManipulativeSymbolsDialog : ChooseFromListDialog
    {
        public ChooseManipulativeSymbolsDialog()
        {
            Text = "Манипуляционные знаки";
            // Items are FileInfo objects; the list shows each Name, while FileName returns the
            // full path.
            m_list.DisplayMember = nameof(FileInfo.Name);
            var folders = new[]
            {
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SvgSymbols"),
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "SimplePacking", "SvgSymbols")
            };
            // Missing folders are skipped. Files from the program folder come first, and a name
            // present in both folders appears twice.
            m_list.Items.AddRange(folders.Where(Directory.Exists).SelectMany(folder => new DirectoryInfo(folder).GetFiles("*.svg")).ToArray());
        }

        public string FileName => ((FileInfo)m_list.SelectedItem).FullName;
    }
}
