/*
 * Disables the form a control sits on for the span of a using block and enables it again when the
 * block is disposed.
 */
using System;
using System.Windows.Forms;

namespace SimplePacking.Utils
{
    /// <summary>
    /// Disables the form the control sits on until disposed.
    /// </summary>
    internal class UsingDisabledForm : IDisposable
    {
        private readonly Form m_form;

        private UsingDisabledForm(Control control)
        {
            m_form = control.FindForm();
            // A control not yet placed on a form gives null, and then nothing is disabled or
            // re-enabled.
            if (m_form != null)
                m_form.Enabled = false;
        }

        public void Dispose()
        {
            if (m_form != null)
                m_form.Enabled = true;
        }

        public static IDisposable Do(Control control)
        {
            return new UsingDisabledForm(control);
        }
    }
}
