using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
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
            if (text != null)
                using (var stream = request.GetRequestStream())
                    stream.Write(Encoding.UTF8.GetBytes(text), 0, text.Length);
            request.GetResponse().Close();
        }

        internal static string PrinterFolder()
        {
            return "SP/" + typeof(FTP).GetField("printerFolderName", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        }

        [Fact]
        public void FileList_HoldsTheSharedAndThePrintersPackages_AndDownloadKeepsToItsFolder()
        {
            Settings.Instance.IPAddress = "127.0.0.1";
            Settings.Instance.Port = 21;
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "in")).FullName;
            var own = Path.Combine(dir, "../test-own.spb");
            File.WriteAllText(own, "own");
            try
            {
                Assert.True(FTP.Upload(own));
                Server("SP/test-shared.spb", WebRequestMethods.Ftp.UploadFile, "shared");
                Server("test-escape.spb", WebRequestMethods.Ftp.UploadFile, "escape");
                File.Delete(own);

                var files = FTP.GetFileListFromServer();
                Assert.Contains("test-shared.spb", files);
                Assert.Contains("[*]test-own.spb", files);

                Assert.True(FTP.Download(dir, "[*]test-own.spb"));
                Assert.Equal("own", File.ReadAllText(Path.Combine(dir, "[*]test-own.spb")));
                Assert.False(FTP.Download(dir, "../test-escape.spb"));
                Assert.False(File.Exists(Path.Combine(dir, "../test-escape.spb")));
            }
            finally
            {
                Directory.Delete(Path.GetDirectoryName(dir), true);
                Server(PrinterFolder() + "/test-own.spb", WebRequestMethods.Ftp.DeleteFile);
                Server("SP/test-shared.spb", WebRequestMethods.Ftp.DeleteFile);
                Server("test-escape.spb", WebRequestMethods.Ftp.DeleteFile);
            }
        }
    }
}
