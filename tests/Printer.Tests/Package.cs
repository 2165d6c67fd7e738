using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using BSScaleLib;
using Common;
using Common.Label;
using Ionic.Zip;
using SimplePackingPrinter;
using Xunit;

namespace Printer.Tests
{
    /// <summary>A project package as the designer deploys it, installed and loaded as the printer does.</summary>
    internal static class Package
    {
        /// <summary>One cheese of type 1 with box and pallet tares; labels for portion, box and pallet.</summary>
        public static Project Create(bool operators)
        {
            var project = new Project { Name = "Сыры" };
            project.ProjectSettings.OperatorEnabled = operators;
            var tables = project.DataSet.Tables;
            tables["ProductTypes"].Rows.Add(1, "Сыр");
            tables["Containers"].Rows.Add(1, "Ящик", "B1", 0.2m);
            tables["Containers"].Rows.Add(2, "Паллета", "P1", 10m);
            tables["Products"].Rows.Add(1, "Гауда", "4600001", 1, null, 1, 2);
            tables["Products"].Rows.Add(2, "Эдам", "4600002", 1, null, 1, 2);
            if (operators)
            {
                tables["Operators"].Rows.Add(1, "Иванов", "O1");
                tables["Operators"].Rows.Add(2, "Петров", "O2");
            }
            project.BoxCounters.Add(new Counter { Name = "Порции", Formula = "1" });
            project.ProductCounters.Add(new Counter { Name = "Всего", Formula = "1" });
            project.UserRequestVariables.Add(new NumericVariable { Name = "Партия", MaxValue = 9999 });
            foreach (var kind in new[] { "portion", "box", "container" })
            {
                var template = new LabelTemplate { Name = "1_" + kind };
                template.Items.Add(new TextLabelItem { Formula = "VARIABLE('System','BoxWeight')", X = 10, Y = 10 });
                project.Labels.Add(template);
            }
            return project;
        }

        /// <summary>The package file: project.xml and a font, as DeployToFileDemo makes it.</summary>
        public static string Save(Project project, params string[] otherEntries)
        {
            var file = Path.Combine(Path.GetTempPath(), "test.spb");
            using (var zip = new ZipFile())
            using (var ms = new MemoryStream())
            {
                project.SaveToStream(ms);
                zip.AddEntry("project.xml", ms.ToArray());
                zip.AddEntry("Test Font.ttf", new byte[] { 1, 2, 3 });
                foreach (var entry in otherEntries)
                    zip.AddEntry(entry, new byte[] { 4 });
                zip.Save(file);
            }
            return file;
        }

        public static DoneEventArgs Install(string file)
        {
            // as the project settings screen does before unpacking
            Directory.CreateDirectory("/home/user/fonts");
            DoneEventArgs done = null;
            var extractor = new Extractor(file);
            extractor.Done += (sender, args) => done = args;
            extractor.Extract();
            Assert.True(SpinWait.SpinUntil(() => done != null, 10000));
            return done;
        }

        /// <summary>Installs the project and loads it back as single marking does.</summary>
        public static Project Installed(bool operators)
        {
            var done = Install(Save(Create(operators)));
            Assert.True(done.IsOk, done.Exception?.ToString());
            return SimplePackingPrinter.Data.ProjectLoader.LoadProject((percent, text) => { });
        }

        /// <summary>
        /// The stand-in printer with the project's media (60 x 80 mm at 203 dpi) and current firmware; labels go to
        /// the returned folder.
        /// </summary>
        public static string Printer()
        {
            var folder = Path.Combine(Path.GetTempPath(), "labels-" + Guid.NewGuid().ToString("N"));
            var settings = folder + ".ini";
            File.WriteAllLines(settings, new[]
            {
                "Label Folder = " + folder, "System Settings,Firmware Version = 10.17.016540",
                "Printing,Media,Print Area,Media Width = 480", "Printing,Media,Print Area,Media Length = 640"
            });
            Environment.SetEnvironmentVariable("INTERMEC_PRINTER_SETTINGS", settings);
            return folder;
        }

        public static string[] Labels(string folder)
        {
            return Directory.Exists(folder) ? Directory.GetFiles(folder, "label-*.png") : new string[0];
        }

        /// <summary>
        /// The emulator chosen in НАСТРОЙКИ → ВЕСЫ. Its readings come from the test: the program's receiver, which an
        /// earlier Program.Main leaves listening to the setting, is stopped.
        /// </summary>
        public static void ChooseEmulator()
        {
            Settings.Instance.ScaleId = BSScaleLib.ScalePlugins.Emulator.Scale.EmulatorId.ToString();
            ((ScaleWeightReceiver)typeof(Program).GetField("ScaleWeightReceiver", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Stop();
        }

        /// <summary>A reading as the scale receiver hands it on to the program.</summary>
        public static void Weigh(decimal weight, bool stable = true)
        {
            Call("OnWeightChanged", new WeightChangedEventArgs(new WeightInfo(weight, stable ? StableState.Stable : StableState.Unstable)));
        }

        /// <summary>A code as the scanner hands it on to the program.</summary>
        public static void Scan(string code)
        {
            Call("OnScanned", new BusinessSolutions.Intermec.Scanner.ScannerEventArgs(code));
        }

        private static void Call(string handler, EventArgs args)
        {
            typeof(Program).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { null, args });
            Ui.Sync();
        }
    }
}
