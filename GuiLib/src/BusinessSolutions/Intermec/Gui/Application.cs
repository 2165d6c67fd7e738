using System.Collections.Generic;
using BusinessSolutions.Intermec.Gui.Events;
using BusinessSolutions.Intermec.Gui.Forms;

namespace BusinessSolutions.Intermec.Gui
{
    /// <summary>
    /// The application: GuiLib's Application2 under the names the BusinessSolutions forms call. Forms
    /// run modally on their own event loops; device events posted from any thread go to the form on top.
    /// </summary>
    public static class Application
    {
        private static readonly List<Form> mS_forms = new List<Form>();

        /// <summary>
        /// Starts the display; the program binds its scanner, keyboard and scale itself, so GuiLib opens no ports.
        /// </summary>
        public static void Init()
        {
            GuiLib.Application2.MonitorPorts = false;
            GuiLib.Application2.Start();
        }

        /// <summary>
        /// Shows the form and returns when it has closed. When the last form closes the application
        /// stops, as the end of the main form ends the program.
        /// </summary>
        public static void ExecLoop(Form form)
        {
            Form.ShownCount++;
            lock (mS_forms)
                mS_forms.Add(form);
            try
            {
                GuiLib.Application2.ExecForm(form);
            }
            finally
            {
                lock (mS_forms)
                    mS_forms.Remove(form);
            }

            if (GuiLib.Application2.EventLoop == null)
                GuiLib.Application2.Stop();
        }

        /// <summary>
        /// Queues the event on the loop of the form on top; it reaches that form's OnEvent there.
        /// With no form shown the event is dropped.
        /// </summary>
        public static void PostEvent(IEvent evt)
        {
            Form top;
            lock (mS_forms)
                top = mS_forms.Count == 0 ? null : mS_forms[mS_forms.Count - 1];
            if (top != null)
                top.EventLoop.QueueMessage(evt, true);
        }
    }
}
