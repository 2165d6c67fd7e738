/*
 * Moves files between the device and an FTP server whose address and port come from
 * Settings.Instance, using one fixed account, a shared SP folder and a per-printer subfolder named
 * from the configuration and serial numbers. Each public transfer first calls
 * CheckDirectoriesStructure, which lists the server and creates missing folders, then builds its
 * own target URL. The static m_path is reassigned by every public call, so its value only means
 * something inside the call that set it. Names listed from the printer subfolder carry the [*]
 * prefix, which Download strips to pick that subfolder.
 */
using System;
using System.IO;
using System.Linq;
using BusinessSolutions.Intermec.Gui;
using BusinessSolutions.Intermec.Gui.Controls;
using System.Net;
using BusinessSolutions.Intermec.Gui.Forms;
using Common;
using System.Collections.Generic;
using BSLogs;

namespace SimplePackingPrinter
{
    public class FTP
    {
        const string userName = "sp";
        const string password = "<ftp-password>";
        const string folderName = "SP";
        /// <summary>
        /// Marks names that live in the printer subfolder; GetFileListFromServer adds it and
        /// Download removes it.
        /// </summary>
        private const string m_subPrefix = "[*]";

        static string m_path;
        /// <summary>
        /// Milliseconds applied to every request, i.e. ten seconds.
        /// </summary>
        static int m_timeout = 10000;
        /// <summary>
        /// Built once at type initialization, e.g. configuration 5 and serial 1234 give the folder
        /// 5_1234.
        /// </summary>
        static string printerFolderName = 
            PrinterInfo.ConfigurationNumber + "_" + PrinterInfo.SerialNumber;

        /// <summary>
        /// The static constructor already talks to the server; a failure is only logged, since each
        /// transfer checks the folders again.
        /// </summary>
        static FTP()
        {
            try
            {
                CheckDirectoriesStructure();
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }
        }

        static void CheckDirectoriesStructure()
        {
            // UriBuilder with host and port gives the server root URL ending in a slash, so
            // Path.Combine appends the folder name straight after it.
            UriBuilder ftpUri = new UriBuilder(Uri.UriSchemeFtp, Settings.Instance.IPAddress, Settings.Instance.Port);
            Logger.Trace (ftpUri.Uri.ToString ());
            string folderPath = Path.Combine(ftpUri.Uri.ToString(), folderName);
            // The listing returns plain names, so membership tells whether the folder exists; a
            // failed listing throws out of this method to the caller's catch.
            if (!GetFileList(ftpUri.Uri.ToString()).Contains(folderName))
                FtpMakeDirectory(folderPath);

            string subdirPath = Path.Combine(folderPath, printerFolderName);
            if (!GetFileList(folderPath + "/").Contains(printerFolderName))
                FtpMakeDirectory(subdirPath);

            // Leaves m_path at the printer subfolder, though Download and Upload reassign it right
            // afterwards.
            m_path = subdirPath;
        }

        public static bool Download(string targetDir, string fileName)
        {
            try
            {
                CheckDirectoriesStructure();
                UriBuilder ftpUri = new UriBuilder(Uri.UriSchemeFtp, Settings.Instance.IPAddress, Settings.Instance.Port);
                // The path is reset to SP; only a prefixed name switches to the printer subfolder,
                // e.g. "[*]box.spb" reads SP/<printer>/box.spb while "box.spb" reads SP/box.spb.
                m_path = Path.Combine(ftpUri.Uri.ToString(), folderName);

                string parsedFileName = fileName;
                if (fileName.StartsWith(m_subPrefix))
                {
                    parsedFileName = fileName.Remove(0, m_subPrefix.Length);
                    m_path = Path.Combine(m_path, printerFolderName);
                }

                string filePath = m_path + "/" + parsedFileName;
                // The local target is resolved before the download request is opened, so a name
                // that escapes targetDir fails without transferring anything.
                string localPath = GetLocalPath(targetDir, fileName);
                Logger.Trace("Start download from " + filePath + " to " + targetDir);
                
                FtpWebRequest request = (FtpWebRequest)WebRequest.Create(filePath);
                request.Credentials = new NetworkCredential(userName, password);
                request.Timeout = m_timeout;
                request.UseBinary = true;
                request.Method = WebRequestMethods.Ftp.DownloadFile;

                using (FtpWebResponse response = (FtpWebResponse)request.GetResponse())
                {
                    using (Stream responseStream = response.GetResponseStream())
                    {
                        // FileMode.Create truncates an existing local file; data is copied in 1 KB
                        // chunks until Read returns 0.
                        using (var stream = new FileStream(localPath, FileMode.Create, FileAccess.Write))
                        {
                            byte[] buffer = new byte[1024];
                            int resultLength;
                            while ((resultLength = responseStream.Read(buffer, 0, buffer.Length)) > 0)
                            {
                                stream.Write(buffer, 0, resultLength);
                            }
                        }
                    }
                }
                Logger.Trace("Stop download from " + filePath + " to " + targetDir);
                return true;
            }
            catch(Exception e)
            {
                // Any failure, including a rejected local path or a missing remote file, is logged
                // and reported as false instead of thrown.
                Logger.Error (e);
                return false;
            }
        }

        /// <summary>
        /// Resolves fileName inside targetDir (the current directory when empty) and throws when
        /// the result lies outside it. The separator is added to the prefix so that a base of /data
        /// does not accept /database/x; a name such as ../x resolves above the base and also
        /// throws.
        /// </summary>
        private static string GetLocalPath(string targetDir, string fileName)
        {
            string baseDir = Path.GetFullPath(string.IsNullOrEmpty(targetDir) ? "." : targetDir);
            string fullPath = Path.GetFullPath(Path.Combine(baseDir, fileName));
            string prefix = baseDir.EndsWith(Path.DirectorySeparatorChar.ToString())
                ? baseDir
                : baseDir + Path.DirectorySeparatorChar;
            if (!fullPath.StartsWith(prefix, StringComparison.Ordinal))
                throw new InvalidOperationException("File name " + fileName + " points outside " + targetDir);
            return fullPath;
        }

        public static void UploadJournalFileUsingFTP(ICanvasProvider canvasProvider, string fileName, bool deleteAfterSuccess)
        {
            // The local file is removed only after a successful upload and only when asked; both
            // outcomes are reported to the user in a dialog.
            bool status = Upload(fileName);
            if (status)
            {
                if (deleteAfterSuccess)
                    File.Delete(fileName);

                Dialog.ShowDialog(canvasProvider, "Лог успешно выгружен на FTP");
            }
            else
                Dialog.ShowDialog(canvasProvider, "Не удалось выгрузить лог на FTP");
        }

        public static bool Upload (string fileName)
        {
            try
            {
                CheckDirectoriesStructure();
                UriBuilder ftpUri = new UriBuilder(Uri.UriSchemeFtp, Settings.Instance.IPAddress, Settings.Instance.Port);   
                m_path = Path.Combine(ftpUri.Uri.ToString(), folderName);
                // The upload goes to the printer subfolder when it exists, otherwise to SP itself.
                if(!string.IsNullOrEmpty(printerFolderName) && FtpDirectoryExist(m_path, printerFolderName))
                {
                    m_path = Path.Combine (m_path, printerFolderName);
                }
                // Only the file name is kept, so a local /home/log/a.txt is stored as a.txt on the
                // server.
                string filePath = (Path.Combine(m_path, Path.GetFileName(fileName))) ?? "";
                Logger.Trace("Start upload from " + fileName + " to " + filePath);
                FtpWebRequest request = (FtpWebRequest)WebRequest.Create(filePath);
                request.Credentials = new NetworkCredential(userName, password);
                request.Timeout = m_timeout;
                request.UseBinary = true;
                request.Method = WebRequestMethods.Ftp.UploadFile;
                // The whole file is read into memory so ContentLength can be set before the
                // request stream is opened.
                var data = File.ReadAllBytes(fileName);
                request.ContentLength = data.Length;
                using (Stream requestStream = request.GetRequestStream())
                {
                    requestStream.Write(data, 0, data.Length);
                }
                // Getting the response completes the transfer; its status text is only logged.
                using (FtpWebResponse response = (FtpWebResponse)request.GetResponse())
                {
                    Logger.Trace("Upload result " + response.StatusDescription);
                }
                Logger.Trace("Stop upload from " + fileName + " to " + filePath);
                return true;
            }
            catch (Exception e)
            {
                Logger.Error (e);
                return false;
            }
        }

        static void FtpMakeDirectory(string path)
        {
            Logger.Trace("Start make directory " + path);
            FtpWebRequest request = (FtpWebRequest)WebRequest.Create(path);
            request.Credentials = new NetworkCredential(userName, password);
            request.Timeout = m_timeout;
            request.Method = WebRequestMethods.Ftp.MakeDirectory;

            // The empty block just sends the request and disposes the response; a server refusal
            // surfaces as an exception to the caller.
            using (FtpWebResponse response = (FtpWebResponse)request.GetResponse())
            { }
        }

        /// <summary>
        /// Probes a directory by listing it: a successful listing, or any WebException other than
        /// status 550 (file unavailable), counts as existing.
        /// </summary>
        static bool FtpDirectoryExist(string directory)
        {
            try
            {
                var request = (FtpWebRequest)WebRequest.Create(directory);
                request.Credentials = new NetworkCredential(userName, password);
                request.Timeout = m_timeout;
                request.Method = WebRequestMethods.Ftp.ListDirectory;

                using (var response = (FtpWebResponse)request.GetResponse()) { }
            }
            catch (WebException ex)
            {
                if (((FtpWebResponse)(ex.Response)).StatusCode == FtpStatusCode.ActionNotTakenFileUnavailable)
                    return false;
                else
                    return true;
            }
            return true;
        }

        public static bool FtpDirectoryExist (string path, string dirName)
        {
            return FtpDirectoryExist(Path.Combine(path, dirName));
        }

        /// <summary>
        /// Returns one entry per line of the name-only listing; nothing is caught here, so network
        /// errors reach the caller.
        /// </summary>
        static List<string> GetFileList (string path)
        {
            Logger.Trace ("Getting files from path " + path);
            List<string> fileList = new List<string>();
            FtpWebRequest request = (FtpWebRequest)WebRequest.Create(path);
            request.Credentials = new NetworkCredential(userName, password);
            request.Timeout = m_timeout;
            request.Method = WebRequestMethods.Ftp.ListDirectory;

            using (FtpWebResponse response = (FtpWebResponse)request.GetResponse())
            using (Stream responseStream = response.GetResponseStream())
            using (StreamReader reader = new StreamReader(responseStream))
                while (!reader.EndOfStream)
                {
                    string filePath = reader.ReadLine();
                    Logger.Trace ("File on FTP-server: " + filePath);
                    fileList.Add(filePath);
                }
            return fileList;
        }

        /// <summary>
        /// Collects .spb names from SP and, when the printer subfolder exists, from it with the [*]
        /// prefix added; e.g. SP/a.spb and SP/&lt;printer&gt;/b.spb give "a.spb" and "[*]b.spb".
        /// Any error yields an empty list.
        /// </summary>
        public static List<string> GetFileListFromServer()
        {
            try
            {
                UriBuilder ftpUri = new UriBuilder(Uri.UriSchemeFtp, Settings.Instance.IPAddress, Settings.Instance.Port);
                m_path = Path.Combine(ftpUri.Uri.ToString(), folderName);
                // The extension comparison is case-sensitive, so a file ending in .SPB is not
                // listed.
                var files = GetFileList(m_path + "/").Where(f => Path.GetExtension(f) == ".spb").ToList();
                if (!string.IsNullOrEmpty(printerFolderName) 
                    && FtpDirectoryExist(m_path, printerFolderName))
                {
                    m_path = Path.Combine(m_path, printerFolderName);
                    foreach(var file in GetFileList(m_path + "/").Where(f => Path.GetExtension(f) == ".spb").ToList())
                    {
                        files.Add(m_subPrefix + file);
                    }
                }
                return files.Where (f => Path.GetExtension (f) == ".spb").ToList();
            }
            catch (Exception e)
            {
                Logger.Error(e);
                return new System.Collections.Generic.List<string>();
            }
        }
    }
}
