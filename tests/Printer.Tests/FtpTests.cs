/*
 * Runs the FTP exchange against the local server: Server sends raw requests as the printer's
 * account, PrinterFolder reads the private folder name FTP uses under SP, and the tests place
 * files there or in the home folder before calling FTP or the project settings form. One test
 * checks what the file list shows and that Download writes only inside its target folder; the
 * other checks that a listed entry which fails to download gives a message and leaves the settings
 * screen open. Each test removes what it put on the server in a finally block.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using BusinessSolutions.Intermec.Gui;
using BusinessSolutions.Intermec.Gui.Forms;
using SimplePackingPrinter;
using Xunit;

namespace Printer.Tests
{
    /// <summary>Against the exchange server on 127.0.0.1 (vsftpd, account sp, started by stubs/setup.sh).</summary>
    public class FtpTests
    {
        /// <summary>Runs one request on the server as the printer's account; a path is relative to its home.</summary>
        internal static void Server(string path, string method, string text = null)
        {
            var request = (FtpWebRequest)WebRequest.Create("ftp://127.0.0.1/" + path);
            request.Credentials = new NetworkCredential("sp", "<ftp-password>");
            request.Method = method;
            // Only uploads carry a body; other methods go straight to GetResponse.
            if (text != null)
                using (var stream = request.GetRequestStream())
                    stream.Write(Encoding.UTF8.GetBytes(text), 0, text.Length);
            // GetResponse is what sends the request; closing the response frees it.
            request.GetResponse().Close();
        }

        internal static string PrinterFolder()
        {
            // printerFolderName is a private static field of FTP, read by reflection; this
            // printer's own files sit in that folder under SP.
            return "SP/" + typeof(FTP).GetField("printerFolderName", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        }

        [Fact]
        public void FileList_HoldsTheSharedAndThePrintersPackages_AndDownloadKeepsToItsFolder()
        {
            Settings.Instance.IPAddress = "127.0.0.1";
            Settings.Instance.Port = 21;
            // dir is an "in" folder under a unique temp folder; the package to upload is written
            // one level up, next to it.
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "in")).FullName;
            var own = Path.Combine(dir, "../test-own.spb");
            File.WriteAllText(own, "own");
            try
            {
                // Upload puts the file into the printer's own folder, which is why cleanup deletes
                // it from PrinterFolder().
                Assert.True(FTP.Upload(own));
                Server("SP/test-shared.spb", WebRequestMethods.Ftp.UploadFile, "shared");
                Server("test-escape.spb", WebRequestMethods.Ftp.UploadFile, "escape");
                File.Delete(own);

                var files = FTP.GetFileListFromServer();
                // Packages in SP are listed by name, those in the printer's folder with a [*]
                // prefix; the file in the home root is checked only through Download.
                Assert.Contains("test-shared.spb", files);
                Assert.Contains("[*]test-own.spb", files);

                // The downloaded file keeps the [*] name it was listed under.
                Assert.True(FTP.Download(dir, "[*]test-own.spb"));
                Assert.Equal("own", File.ReadAllText(Path.Combine(dir, "[*]test-own.spb")));
                // A name that climbs out of dir is refused, and nothing is written in the parent
                // folder.
                Assert.False(FTP.Download(dir, "../test-escape.spb"));
                Assert.False(File.Exists(Path.Combine(dir, "../test-escape.spb")));
            }
            finally
            {
                // Deletes the unique temp folder with everything under it.
                Directory.Delete(Path.GetDirectoryName(dir), true);
                Server(PrinterFolder() + "/test-own.spb", WebRequestMethods.Ftp.DeleteFile);
                Server("SP/test-shared.spb", WebRequestMethods.Ftp.DeleteFile);
                Server("test-escape.spb", WebRequestMethods.Ftp.DeleteFile);
            }
        }

        [Fact]
        public void AProjectListedButNotDownloaded_IsReportedAndTheScreenStays()
        {
            SettingsTests.KeepSettings(() =>
            {
                Settings.Instance.IPAddress = "127.0.0.1";
                Settings.Instance.Port = 21;
                // With projects by FTP on, the project list opened below comes from the server and
                // includes the folder made next.
                Settings.Instance.ProjectByFTP = true;
                // SP and the printer's folder, made as the program makes them before each transfer
                typeof(FTP).GetMethod("CheckDirectoriesStructure", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
                // a folder with a package's name is listed among the packages, but cannot be downloaded
                Server("SP/test-folder.spb", WebRequestMethods.Ftp.MakeDirectory);
                try
                {
                    Host.Run(host =>
                    {
                        var form = new ProjectSettingsForm();
                        var run = Task.Run(() => Application.ExecLoop(form));
                        Host.Shown(form);
                        Ui.Press(Ui.Down);
                        Ui.Press(Ui.Enter, wait: false);
                        var projects = Ui.Until(() => GuiLib.Application2.EventLoop?.Focusable as ListViewForm);
                        Ui.Sync();
                        // Listed names drop the .spb extension.
                        var folder = projects.Items.Select(x => x.ToString()).ToList().IndexOf("test-folder");
                        Assert.True(folder >= 0);
                        // Next is pressed one more time than the index, so the first press lands
                        // on item 0.
                        for (var i = 0; i <= folder; i++)
                            Ui.Press(Ui.Next);
                        Ui.Press(Ui.Enter, wait: false);
                        // The failure shows in a message box that Answer checks and closes, and
                        // the settings form must then be back on top.
                        LogGroupTests.Answer("Не удалось загрузить проект с FTP");
                        Host.Shown(form);
                        Ui.Press(Ui.Back, wait: false);
                        Assert.True(run.Wait(10000));
                    });
                }
                finally
                {
                    // The folder is removed even when the test fails, so later runs do not list it
                    // again.
                    Server("SP/test-folder.spb", WebRequestMethods.Ftp.RemoveDirectory);
                }
            });
        }
    }
}
