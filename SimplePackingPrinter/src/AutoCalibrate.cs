/*
 * Runs printer auto-calibration for a target media size and retries at the user's request. Each
 * attempt sets the target size inside a progress dialog's background worker, then runs a test feed
 * followed by two form feeds, and the first non-success result ends the attempt. On success the
 * target size stays set. On cancel the size read before the first attempt is restored.
 */
using System;
using BusinessSolutions.Intermec.Gui;
using BusinessSolutions.Intermec.Gui.Controls;
using BusinessSolutions.Intermec.Gui.Forms;
using BSLogs;
using Intermec.Printer;
using SimplePackingPrinter.Print;
using SimplePackingPrinter.Storage;

namespace SimplePackingPrinter
{
    public static class AutoCalibrate
    {
        public static bool ShowCalibrateDialog(Form owner, int targetWidthMM, int targetHeightMM)
        {
            // The worker lambda captures this counter and increments it at each trace, so it
            // counts logged steps, not retries.
            int i = 1;
            //save current media size
            int currWidth;
            int currHeight;
            // The size is read once before the loop so the cancel path can roll back to the
            // pre-calibration size.
            Engine.Instance.GetMediaSize(out currWidth, out currHeight);

            while (true)
            {
                State res = (State)ProgressDialog.Show(owner, BackgroundWorker.Create(wrk =>
                {

                    Engine.Instance.SetMediaSize(targetWidthMM, targetHeightMM);

                    wrk.ReportProgress(0, "Идет калибровка...");
                    State r = Engine.Instance.TestFeed();
                    Logger.Trace(String.Format("AutoCalibrate TestFeed #{0} result is {1}", i++, r));
                    if (r == State.Success)
                    {
                        r = Engine.Instance.FormFeed();
                        if (r == State.Success)
                        {
                            r = Engine.Instance.FormFeed();
                            Logger.Trace(String.Format("AutoCalibrate FormFeed #{0} result is {1}", i++, r));
                        }
                    }
                    return r;


                }), true);

                if (res == State.Success)
                {
                    Dialog.ShowDialog(owner, "Калибровка выполнена успешно!");
                    Logger.Trace("AutoCalibrate succeded");
                    return true;
                }

                // Cancel leaves the loop for the rollback below, and OK starts another attempt
                // with the same target size.
                if (Dialog.ShowDialog(owner, string.Format("Ошибка калибровки\r\n{0}\r\nПовторить попытку?", res), DialogButtons.OKCancel) == DialogResult.Cancel)
                    break;
            }

            Engine.Instance.SetMediaSize(currWidth, currHeight);
            Logger.Trace(String.Format("AutoCalibrate cancelled, media size is rolled back to {0}, {1}", currWidth, currHeight));

            return false;
        }


    }
}
