// Stands in for the Intermec printer SDK (a device): Intermec.Printer.PrintControl, the print engine. Each printed
// label becomes one PNG file, label-NNNNNN.png, in the folder that the setting "Label Folder" of the stand-in's
// settings file names; the print head's resolution is its setting "Printhead Resolution".
using System;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;

namespace Intermec.Printer
{
    public class PrintControl : IDisposable
    {
        private static readonly object Sync = new object();

        public bool BatchOptimization { get; set; }

        /// <summary>Dots per inch: 203 or 300.</summary>
        public int PrintheadResolution
        {
            get { return StandInSettings.GetInt(StandInSettings.PrintheadResolution); }
        }

        /// <summary>Whether the last label has been taken away; a label written to a file has always left the printer.</summary>
        public bool GetLabelTaken()
        {
            return true;
        }

        /// <summary>Prints the drawing on the given number of labels, one PNG file each.</summary>
        public State PrintFeed(Drawing drawing, int copies)
        {
            using (var bitmap = drawing.RenderBitmap())
            {
                lock (Sync)
                {
                    var folder = StandInSettings.Get(StandInSettings.LabelFolder);
                    try
                    {
                        Directory.CreateDirectory(folder);
                        var next = Directory.GetFiles(folder, "label-*.png")
                            .Select(f => Path.GetFileNameWithoutExtension(f).Substring("label-".Length))
                            .Select(n => { int i; return int.TryParse(n, out i) ? i : 0; })
                            .DefaultIfEmpty(0).Max() + 1;
                        for (var i = 0; i < copies; i++)
                            bitmap.Save(Path.Combine(folder, string.Format("label-{0:D6}.png", next + i)), ImageFormat.Png);
                    }
                    catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is System.Runtime.InteropServices.ExternalException)
                    {
                        throw new GeneralException(GeneralException.OutputFailed, "Label cannot be written to \"" + folder + "\": " + ex.Message);
                    }
                }
            }
            return State.Ok;
        }

        /// <summary>Feeds a label to measure the media; the stand-in's media is the size its settings give.</summary>
        public State TestFeed()
        {
            return State.Success;
        }

        /// <summary>Feeds one blank label out; a blank label leaves no file.</summary>
        public State FormFeed()
        {
            return State.Success;
        }

        public void Dispose()
        {
        }
    }
}
