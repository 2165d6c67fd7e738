using System;
using System.Linq;
using System.Windows.Forms;
using Common.Label;

namespace SimplePacking
{
    public static class Program
    {
        /// <summary>
        /// The marking-codes (Честный знак) client the order forms use; its orders and settings
        /// are kept under %APPDATA%\SimplePacking\configs.
        /// </summary>
        public static global::HonestSign.HonestSign HonestSign { get; internal set; }

        /// <summary>
        /// SimplePacking.exe [project.xml] [--license-server=http://127.0.0.1:8790]; the second sets
        /// the LicenseServer setting for this run.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            BSLogs.Logger.RegisterLogger(new BSLogs.ConsoleLogger());
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            foreach (var arg in args.Where(arg => arg.StartsWith("--license-server=")))
                Properties.Settings.Default.LicenseServer = arg.Substring("--license-server=".Length);
            Application.Run(CreateMainForm(args.FirstOrDefault(arg => !arg.StartsWith("--"))));
        }

        /// <summary>
        /// The main window with the given project (a new one for null) opened.
        /// </summary>
        public static FluentMainForm CreateMainForm(string projectFileName)
        {
            // Label previews show a blank value for a formula that fails instead of throwing.
            DynamicLabelItem.EditorMode = true;
            HonestSign = HonestSign ?? new global::HonestSign.HonestSign();
            return new FluentMainForm(projectFileName);
        }
    }
}
