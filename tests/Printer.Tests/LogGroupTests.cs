/*
 * Checks the log screen against a USB stick made of a file under /dev and a folder under /media:
 * the journals are copied into the stick's data folder and then cleared. Answer, also used by
 * other tests, waits for a message box, checks its text and closes it.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BusinessSolutions.Intermec.Gui;
using BusinessSolutions.Intermec.Gui.Forms;
using SimplePackingPrinter;
using Xunit;

namespace Printer.Tests
{
    public class LogGroupTests
    {
        internal static void Answer(string text)
        {
            var box = Ui.Until(() => GuiLib.Application2.EventLoop?.Focusable as GuiLib.MessageBox);
            Ui.Sync();
            // The box holds one container, and its single label carries the message.
            var label = box.Controls.Single().Controls.OfType<GuiLib.Label>().Single();
            // Line breaks and double spaces are folded so the message compares as one line.
            Assert.Equal(text, label.Text.Replace("\r\n", " ").Replace("  ", " ").Trim());
            Ui.Press(Ui.Enter, wait: false);
            // Returns once the box is no longer on top; Until waits for a non-null value, hence
            // the inverted condition.
            Ui.Until(() => GuiLib.Application2.EventLoop?.Focusable == box ? null : box);
        }

        /// <summary>A USB stick as the printer sees one: its device node and its data folder under /media.</summary>
        [Fact]
        public void TakeLog_CopiesBothJournalsToTheStickChosen_AndClearLogDeletesThem()
        {
            var journals = new[] { Program.JournalFileName, Program.BatchJournalFileName };
            Directory.CreateDirectory("/home/user/.sp");
            foreach (var journal in journals)
                File.WriteAllText(journal, journal);
            File.WriteAllText("/dev/sdz7", "");
            Directory.CreateDirectory("/media/sdz7/data");
            try
            {
                SettingsTests.KeepSettings(() => Host.Run(host =>
                {
                    // With reports by FTP off, the second menu entry opens the list of sticks
                    // searched below.
                    Settings.Instance.ReportByFTP = false;
                    var form = new LogGroupForm();
                    var run = Task.Run(() => Application.ExecLoop(form));
                    Host.Shown(form);
                    Ui.Press(Ui.Down);
                    Ui.Press(Ui.Enter, wait: false);
                    var sticks = Ui.Until(() => GuiLib.Application2.EventLoop?.Focusable as ListViewForm);
                    Ui.Sync();
                    var stick = sticks.Items.Select(x => x.ToString()).ToList().IndexOf("sdz7");
                    // One press more than the index, so the first press reaches item 0.
                    for (var i = 0; i <= stick; i++)
                        Ui.Press(16);
                    Ui.Press(Ui.Enter, wait: false);
                    Answer("Лог успешно скопирован");
                    Host.Shown(form);
                    foreach (var journal in journals)
                        Assert.Equal(journal, File.ReadAllText("/media/sdz7/data/" + Path.GetFileName(journal)));

                    // The next entry down clears the log after a confirmation, answered below.
                    Ui.Press(Ui.Down);
                    Ui.Press(Ui.Enter, wait: false);
                    Answer("Очистить лог?");
                    Answer("Лог очищен");
                    Host.Shown(form);
                    Assert.False(journals.Any(File.Exists));
                    Ui.Press(Ui.Back, wait: false);
                    Assert.True(run.Wait(10000));
                }));
            }
            finally
            {
                // The device file and the media folder are removed even if the test fails.
                File.Delete("/dev/sdz7");
                Directory.Delete("/media/sdz7", true);
            }
        }
    }
}
