/*
 * Unpacks a project archive into the project folder on a background thread, and checks whether the
 * installed project is covered by a signed license file. A caller builds an Extractor for one
 * archive, subscribes to Progress and Done, and then calls Extract. ThreadProc runs Unzip and
 * reports the outcome through Done, with readable text only for ExtractException. Unzip wipes the
 * project folder, writes each file entry, sends .ttf entries to the fonts folder and installs
 * them, and reports a running percentage. The static CheckLicense and ProjectInstalled methods
 * read the files that extraction leaves behind.
 */
using System;
using BSLogs;
using System.IO;
using Ionic.Zip;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Linq;

namespace SimplePackingPrinter
{
    public class ProgressEventArgs : EventArgs
    {
        public readonly int Progress;
        public readonly string Message;

        public ProgressEventArgs(string message, int progress)
        {
            Message = message;
            Progress = progress;
        }
    }

    /// <summary>
    /// On success, IsOk is true, Exception is null and Message is empty. On failure, Exception
    /// holds the caught error, and Message is its text only for an ExtractException; otherwise
    /// Message is empty.
    /// </summary>
    public class DoneEventArgs : EventArgs
    {
        public readonly bool IsOk;
        public readonly Exception Exception;
        public readonly string Message;

        public DoneEventArgs(bool isOK, Exception exp, string message)
        {
            IsOk = isOK;
            Exception = exp;
            Message = message;
        }
    }

    /// <summary>
    /// Carries text meant for the user as it stands. ThreadProc forwards it as the Done message,
    /// while other exceptions arrive with an empty message.
    /// </summary>
    public class ExtractException : Exception
    {
        public readonly string FriendlyMessage;

        public ExtractException(string friendlyMessage)
            : base(friendlyMessage)
        {
            FriendlyMessage = friendlyMessage;
        }
    }

    public class Extractor
    {
        const string SALT = "YOUR_LICENSE_SALT";
        const string RSA_PUB_KEY = "<RSAKeyValue><Modulus>tjs2heRNZUQe7YyppPAi88iz/fFkkz5LinuiTPAehbM95SLHiMQI8AstbEZCr1p2uIAeC9l12CNIuGkqR+LUQL/vltpcTSrRSqzeXkxoxp/0d9YJErrs1ct84biGVEK/aU4025MS1h6Hu7Pqu0BB7uiYY7+dNvLhDuIoMeCRC5QJKx714A8be+xvvgjOj569nvASBjBFb3a0JUtf1p3P2hmVMxAG5PSxCujUE/mFXiSL0UHR1Mih/Abq29iOPK4aLacWA0TKNDrnWf7ASktcsp/GppfAvNHVryfRBBaQs9swsgx1MSm+S7NVuDd/8r5QpnArpII6JVfC7eGA9bKLRw==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";

        /// <summary>
        /// The thread is created in the constructor and started by Extract. A Thread cannot be
        /// started twice, so each Extractor runs at most one extraction.
        /// </summary>
        readonly Thread m_thread;
        readonly string m_fileName;
        const string ProjectFilePath = @"/home/user/.sp/project.xml";
        
        #region Events
        public event EventHandler<ProgressEventArgs> Progress;
        public event EventHandler<DoneEventArgs> Done;
        #endregion

        /// <summary>
        /// Progress and Done are raised on the extraction thread, not on the caller's thread.
        /// ProjectSettingsForm bridges this with ReportProgress and an AutoResetEvent.
        /// </summary>
        private void OnProgress(string message, int progress)
        {
            if (Progress != null)
            {
                Progress(this, new ProgressEventArgs(message, progress));
            }
        }

        private void ThreadProc()
        {
            try
            {
                Unzip();

                if (Done != null) Done(this, new DoneEventArgs(true, null, String.Empty));
            }
            catch (ExtractException exp) 
            {
                Logger.Error(exp);
                if (Done != null) Done(this, new DoneEventArgs(false, exp, exp.Message));
            }
            catch (Exception exp)
            {
                Logger.Error(exp);
                if (Done != null) Done(this, new DoneEventArgs(false, exp, String.Empty));
            }
        }

        public Extractor(string fileName)
        {
            m_fileName = fileName;
            m_thread = new Thread(ThreadProc);
        }

        #region Unzip

        private void Unzip()
        {
            OnProgress("Распаковка данных...", 0);

            // Deleting the whole folder also removes state.xml, log.csv and any .lic file kept
            // there. This is why ProjectSettingsForm asks before loading.
            if (Directory.Exists("/home/user/.sp"))
            {
                Directory.Delete("/home/user/.sp", true);
            }

            Directory.CreateDirectory("/home/user/.sp");

            long current;
            long lastTransferred = 0;
            long total;
            using (var zip = new ZipFile(m_fileName, Encoding.UTF8))
            {

                zip.AlternateEncodingUsage = ZipOption.AsNecessary;

                foreach (var entry in zip.Entries)
                {
                    Logger.Message(Logger.MessageType.INFO_MESSAGE, string.Format("{0}", entry.UncompressedSize));
                }

                // This sum is the fixed base for every percentage reported by the handler below.
                total = zip.Entries.Sum(x => x.UncompressedSize);
                current = 0;
                zip.ExtractProgress += delegate(object sender, ExtractProgressEventArgs e)
                {
                    // BytesTransferred restarts for each entry, so only the growth since the last
                    // event is added. With a total of 4000, events at 400 and 1000 on the first
                    // entry give 10 and 25 percent. After the reset, an event at 500 on the second
                    // entry brings current to 1500, which is 37 percent.
                    current += Math.Max(e.BytesTransferred - lastTransferred, 0);
                    lastTransferred = e.BytesTransferred;
                    long percent = current * 100 / total;
                    OnProgress("Распаковка данных...", (int)percent);
                };

                foreach (ZipEntry entry in zip.Entries)
                {
                    lastTransferred = 0;
                    // Names ending in .ttf, in any letter case, go under the fonts folder. All
                    // other entries go under the project folder and keep their relative path.
                    string targetPath = GetEntryPath(entry.FileName.ToUpper().EndsWith(".TTF") ? "/home/user/fonts" : "/home/user/.sp", entry.FileName);
                    // An entry in a subfolder needs that folder first; a folder entry is only the folder.
                    Directory.CreateDirectory(Path.GetDirectoryName(targetPath));
                    if (entry.IsDirectory) continue;
                    using (FileStream fs = File.Create(targetPath))
                    {
                        entry.Extract(fs);
                    }
                    // The font is installed only after its stream is closed, and AutoInstall's
                    // result is only logged.
                    if (entry.FileName.ToUpper().EndsWith(".TTF"))
                    {
                        Logger.Trace($"Installing font {entry.FileName}");
                        
                        var res = FontManager.AutoInstall(targetPath);
                        Logger.Trace($"Installing font result is {res}");
                    }
                }

            }
        }

        /// <summary>
        /// Rejects the entry with an ExtractException unless its resolved absolute path lies inside
        /// baseDir. Because of the trailing separator, "/home/user/.sp2/x" fails the prefix test
        /// for "/home/user/.sp". A name like "../x" resolves outside the base and is refused.
        /// </summary>
        private static string GetEntryPath(string baseDir, string entryName)
        {
            string basePath = Path.GetFullPath(baseDir).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(Path.Combine(baseDir, entryName));
            if (!fullPath.StartsWith(basePath, StringComparison.Ordinal))
            {
                throw new ExtractException("Недопустимое имя файла\r\nв архиве проекта");
            }
            return fullPath;
        }

        #endregion

        public void Extract()
        {
            m_thread.Start();
        }

        /// <summary>
        /// Stops a running extraction; Done then reports it as failed.
        /// </summary>
        public void Abort()
        {
            m_thread.Abort();
        }

        public static bool ProjectInstalled()
        {
            return File.Exists(ProjectFilePath);
        }

        /// <summary>
        /// Returns false when this request code's license file or project.xml is missing. Otherwise
        /// it verifies a signature over the client info, the request code and two hashes of
        /// project.xml. Changing project.xml or the request code therefore makes verification fail.
        /// Read and decrypt errors are not caught here.
        /// </summary>
        public static bool CheckLicense()
        {
            // Hyphens are removed only for the file name; the signed string below uses the request
            // code with them.
            string file = string.Format(@"/home/user/.sp/{0}.lic", Crypto.RequestCode().Replace("-", string.Empty));

            if (!File.Exists(file)) return false;
            if (!ProjectInstalled()) return false;

            using(MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider())
            using(SHA512CryptoServiceProvider cryptHashSha512 =
                                       new SHA512CryptoServiceProvider())
            using(SHA1CryptoServiceProvider sha1 = new SHA1CryptoServiceProvider())
            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
            {
                byte[] projFile = File.ReadAllBytes(ProjectFilePath);
                byte[] liceFile = File.ReadAllBytes(file);

                // The first 256 bytes are the signature; the rest is encrypted client info stored
                // as UTF-8 text.
                string clientInfo = Crypto.Decrypt(Encoding.UTF8.GetString(liceFile.Skip(256).ToArray()));
                byte[] data = liceFile.Take(256).ToArray();

                string checkSum = Convert.ToBase64String(md5.ComputeHash(projFile));
                string checkSumSha512 = Convert.ToBase64String(cryptHashSha512.ComputeHash(projFile));

                rsa.FromXmlString(RSA_PUB_KEY);
                // The signer must join these parts in exactly this order and encode them as UTF-8,
                // or verification fails.
                byte[] key = Encoding.UTF8.GetBytes(clientInfo + Crypto.RequestCode()
                    + checkSum + checkSumSha512 + SALT);

                return rsa.VerifyData(key, sha1, data);
            }
        }

        
    }
} // SimplePackingPrinter
