/*
 * These tests check that installing a project package copies its project and fonts into place,
 * that the installed project loads, and how entry names in the package's archive are handled. Each
 * install test builds and installs a package through the Package helpers and then checks the
 * result and the files on disk. The last test drives the settings screens with simulated key
 * presses. It cancels a data load from a USB stick whose package is a named pipe, then checks the
 * cancel message and that the form's task ends.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using SimplePackingPrinter;
using Xunit;

namespace Printer.Tests
{
    public class ProjectInstallTests
    {
        [Fact]
        public void APackageInstallsItsProjectAndFontsAndLoads()
        {
            var project = Package.Installed(operators: false);

            // Checks that the installed project is recorded, that its font was copied to the fonts
            // folder, and that the data loaded with it can be read back.
            Assert.True(Extractor.ProjectInstalled());
            Assert.True(File.Exists("/home/user/fonts/Test Font.ttf"));
            Assert.Equal("Сыры", project.Name);
            // The label names must come back in this exact order, so reordering labels in the
            // package fails the test.
            Assert.Equal(new[] { "1_portion", "1_box", "1_container" }, project.Labels.Select(x => x.Name));
            // Rows[1] is the second row of the Products table.
            Assert.Equal("Эдам", project.DataSet.Tables["Products"].Rows[1]["Name"]);
        }

        [Fact]
        public void AnEntryInASubfolderIsInstalledInThatFolder()
        {
            // The package is saved with one extra entry under the given archive name, and the
            // install returns a result that carries IsOk, Message and Exception.
            var done = Package.Install(Package.Save(Package.Create(false), "images/logo.png"));

            // Passing the exception text as the failure message shows why an install failed.
            Assert.True(done.IsOk, done.Exception?.ToString());
            // The entry's subfolder is kept under the data folder, so images/logo.png lands in
            // /home/user/.sp/images, holding the single byte 4 that this test expects.
            Assert.Equal(new byte[] { 4 }, File.ReadAllBytes("/home/user/.sp/images/logo.png"));
        }

        [Fact]
        public void AnEntryOutsideTheDataFolderStopsTheInstall()
        {
            // The entry name uses ../ to climb out of the data folder, which would resolve to
            // /home/user/outside.txt.
            var done = Package.Install(Package.Save(Package.Create(false), "../outside.txt"));

            Assert.False(done.IsOk);
            Assert.Equal("Недопустимое имя файла\r\nв архиве проекта", done.Message);
            // The install must fail before writing anything, so no file may appear one level above
            // the data folder.
            Assert.False(File.Exists("/home/user/outside.txt"));
        }

        /// <summary>A USB stick as in LogGroupTests; its package is a FIFO, so the load waits on it until it is opened.</summary>
        [Fact]
        public void CancellingADataLoadFromUsb_SaysTheLoadWasCancelled()
        {
            const string package = "/media/sdz8/data/test.spb";
            // An empty file at the device path and a data folder under the stick's mount point
            // make the stick appear present.
            File.WriteAllText("/dev/sdz8", "");
            Directory.CreateDirectory("/media/sdz8/data");
            // A FIFO blocks whoever opens it for reading until some process opens it for writing,
            // which holds the load at the unpacking step.
            Process.Start("mkfifo", package).WaitForExit();
            try
            {
                Host.Run(host =>
                {
                    var form = new SettingsDataForm();
                    // ExecForm blocks until the form closes, so it runs on a task and the test
                    // drives it from this thread.
                    var run = Task.Run(() => GuiLib.Application2.ExecForm(form));
                    Ui.Until(() => GuiLib.Application2.EventLoop?.Focusable == form ? form : null);
                    Ui.Sync();
                    // Next moves the focus and Enter opens the file window without waiting,
                    // because the key opens a window.
                    Ui.Press(Ui.Next);
                    Ui.Press(Ui.Enter, wait: false);
                    Ui.Until(() => GuiLib.Application2.EventLoop?.Focusable as OpenFileForm);
                    Ui.Sync();
                    Ui.Press(Ui.Next);
                    Ui.Press(Ui.Enter, wait: false);
                    var dialog = Ui.Until(() => GuiLib.Application2.EventLoop?.Focusable as DownloadFromUsbDialog);
                    // The dialog holds one container, and the single label in it shows the load's
                    // progress text.
                    var info = dialog.Controls.Single().Controls.OfType<GuiLib.Label>().Single();
                    Ui.Until(() => info.Text == "Распаковка данных..." ? info : null);   // the load has begun and waits on the package
                    Ui.Press(Ui.Next);
                    // The dialog's loop is captured before the cancel so that the action below
                    // still goes to that loop after the top loop changes.
                    var loop = GuiLib.Application2.EventLoop;
                    Ui.Press(Ui.Enter, wait: false);           // ОТМЕНА
                    // after the cancel the package is opened and closed, so a load still waiting on it goes on to its end
                    loop.Push(null, new GuiLib.ActionEventArgs(() => new FileStream(package, FileMode.Open, FileAccess.ReadWrite).Dispose()),
                              GuiLib.EventLoop.EventType.Action);
                    LogGroupTests.Answer("Загрузка данных отменена");
                    Ui.Until(() => GuiLib.Application2.EventLoop?.Focusable == form ? form : null);
                    // Back closes the settings form, which ends ExecForm, and the task must finish
                    // within 10 s.
                    Ui.Press(Ui.Back, wait: false);
                    Assert.True(run.Wait(10000));
                });
            }
            finally
            {
                // The fake device file and the whole mount folder, FIFO included, are removed even
                // when the test fails.
                File.Delete("/dev/sdz8");
                Directory.Delete("/media/sdz8", true);
            }
        }
    }
}
