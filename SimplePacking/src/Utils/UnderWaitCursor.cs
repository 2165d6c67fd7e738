/*
 * Shows the wait cursor on a control and sets its Enabled flag to the given value for as long as
 * the object returned by Do lives, typically inside a using block. Dispose clears the cursor and
 * always re-enables the control, whatever its earlier state.
 */
using System;
using System.Windows.Forms;

namespace SimplePacking.Utils
{
    internal class UnderWaitCursor : IDisposable
    {
        private readonly Control m_control;
        private UnderWaitCursor(Control control, bool enabled)
        {
            m_control = control;
            // Off the UI thread, the change is queued with BeginInvoke, so it runs later and the
            // constructor does not wait for it.
            if (control.InvokeRequired)
            {
                control.BeginInvoke(new Action(() =>
                {
                    control.UseWaitCursor = true;
                    control.Enabled = enabled;
                }));
            }
            else
            {
                control.UseWaitCursor = true;
                control.Enabled = enabled;
            }

        }

        public void Dispose()
        {
            if (m_control.InvokeRequired)
            {
                m_control.BeginInvoke(new Action(() =>
                {
                    m_control.UseWaitCursor = false;
                    m_control.Enabled = true;
                }));
            }
            else
            {
                m_control.UseWaitCursor = false;
                m_control.Enabled = true;
            }
        }

        public static UnderWaitCursor Do(Control control, bool enabled = true)
        {
            return new UnderWaitCursor(control, enabled);
        }
    }
}
