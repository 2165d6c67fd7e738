/*
 * Shows a wait cursor on a control for the lifetime of a using block. Do sets UseWaitCursor and
 * the requested Enabled state, and Dispose clears UseWaitCursor and sets Enabled to true whatever
 * the earlier state was. Off the UI thread, both steps are queued with BeginInvoke and may take
 * effect after the call returns.
 */
using System;
using System.Windows.Forms;

namespace Common.Utils
{
	public class UnderWaitCursor : IDisposable
	{
		private readonly Control m_control;

		private UnderWaitCursor(Control control, bool enabled)
		{
			this.m_control = control;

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
