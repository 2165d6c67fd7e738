/*
 * Builds a deployment package as a zip archive. The user first picks a target in a save dialog
 * filtered to .spb files. The project is then serialized to a project.xml entry, and each FontsDB
 * item is added as a .ttf entry. A wait cursor is shown and the control's form is disabled while
 * the archive is built and written. The outcome is reported in a message box owned by the given
 * control. Both constructors call InitializeComponent, which creates the dialog that CreatePacket
 * relies on.
 */
using Common;
using ExtensionMethods;
using SimplePacking.Label.Sticker;
using SimplePacking.Utils;
using Ionic.Zip;
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;

namespace SimplePacking.Deploy
{
    /// <summary>
    /// Компонент работы с файлом пакета развертывания более упрощенного формата, представляет собой zip-архив, в котором размещается файл project.xml и файлы шрифтов .ttf
    /// </summary>
    public class DeployToFileDemo : Component
    {
        private System.Windows.Forms.SaveFileDialog saveFileDialog;

        public DeployToFileDemo()
        {
            InitializeComponent();
        }

        public DeployToFileDemo(System.ComponentModel.IContainer container)
        {
            // Registering with the container lets the container dispose this component along with
            // its other members.
            container.Add(this);
            InitializeComponent();
        }

        /// <summary>
        /// Создание файла-пакета (через save file dialog)
        /// </summary>
        /// <param name="project">Проект для сохранения в файл</param>
        /// <param name="control">Элемент управления, от имени которого выводятся сообщения</param>
        public void CreatePacket(Project project, Control control)
        {
            // вывод сообщения SaveFileDialog и получение результата
            if (saveFileDialog.ShowDialog() != DialogResult.OK) return;

            // This runs before the project is serialized, so anything the refresh changes ends up
            // in project.xml.
            if (Sticker.Current != null)
            {
                Sticker.Current.RefreshAllLabelStickerModels(true);
            }

            string path = saveFileDialog.FileName;

            try
            {
                using (UnderWaitCursor.Do(control))
                {
                    using (UsingDisabledForm.Do(control))
                    {
                        using (var zip = new ZipFile(System.Text.Encoding.UTF8))
                        {
                            // With AsNecessary, an entry name is stored in UTF-8 only when the
                            // default code page cannot represent it, for example a font key with
                            // Cyrillic letters.
                            zip.AlternateEncodingUsage = ZipOption.AsNecessary;

                            using (MemoryStream ms = new MemoryStream())
                            {
                                project.SaveToStream(ms);
                                // ToArray copies the serialized bytes, so the entry keeps its
                                // content after the stream is disposed and before zip.Save runs.
                                zip.AddEntry("project.xml", ms.ToArray());
                            }

                            foreach (var item in project.FontsDB)
                            {
                                // The entry name is the key plus ".ttf", so the key "Arial" gives
                                // "Arial.ttf"; the value is written as the entry's content.
                                zip.AddEntry(item.Key + ".ttf", item.Value);
                            }

                            zip.Save(path);
                        }
                    }
                }

                // The success message appears only after every using block has closed, so the
                // cursor and the form are already restored.
                MessageBox.Show
                (
                    control,
                    "Файл пакета успешно создан!", "",
                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk
                );
            }
            catch (Exception ex)
            {
                ex.Print();

                // Any exception from serialization, zipping or writing the file lands here instead
                // of propagating to the caller.
                MessageBox.Show
                (
                    control,
                    "Не удалось создать файл пакета!", "Ошибка",
                    MessageBoxButtons.OK, MessageBoxIcon.Stop
                );
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components;
        private void InitializeComponent()
        {
            this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            // 
            // saveFileDialog
            // 
            this.saveFileDialog.Filter = "Файл пакета Simple Packing|*.spb";
            this.saveFileDialog.Title = "Укажите файл для развертывания";
        }
    }
}
