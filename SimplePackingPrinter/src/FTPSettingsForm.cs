/*
 * A settings screen that edits Settings.Instance directly: five buttons for the FTP address, the
 * port and three FTP-or-USB switches. Each click writes its new value into the shared settings at
 * once, then calls its Update method to redraw that button's label. BuildLayout creates each
 * button and calls its Update once, so the labels show the current values when the form opens. The
 * form itself has no confirm or cancel step.
 */
using System;
using BusinessSolutions.Intermec.Gui.Controls;
using BusinessSolutions.Intermec.Gui.Forms;

namespace SimplePackingPrinter
{
	/// <summary>
	/// FTP connection settings plus three switches that choose FTP or USB for projects, reports and
	/// logs.
	/// </summary>
	public class FTPSettingsForm : Form
	{
		private Button m_ipAddressButton;
		private Button m_portButton;
		private Button m_projectByFTPButton;
		private Button m_reportByFTPButton;
		private Button m_logByFTPButton;

		public FTPSettingsForm()
		{
			Caption = "НАСТРОЙКИ. FTP";

		}

		protected override void BuildLayout(FormLayoutBuilder builder)
		{
			// Each button must be created before its Update method runs, because that method
			// writes to the field's Text, and the field is null until BuildLayout assigns it.
			m_ipAddressButton = builder.AddButton(row: 1);
			m_ipAddressButton.Click += OnIpAddressButton_Click;
			UpdateIpAddressButton ();

			m_portButton = builder.AddButton(row: 2);
			m_portButton.Click += OnPortButton_Click;
			UpdatePortButton();

			m_projectByFTPButton = builder.AddButton(row: 3);
			m_projectByFTPButton.Click += OnProjectByFTPButton_Click;
			UpdateProjectByFTPButton();

			m_reportByFTPButton = builder.AddButton(row: 4);
			m_reportByFTPButton.Click += OnReportByFTPButton_Click;
			UpdateReportByFTPButton();

			m_logByFTPButton = builder.AddButton(row: 5);
			m_logByFTPButton.Click += OnLogByFTPButton_Click;
			UpdateLogByFTPButton();
		}

		private void OnPortButton_Click(object sender, EventArgs e)
		{
			// The decimal is truncated to int with no range check, so any entered value is stored
			// as the port.
			int newPort = (int)NumericInputForm.GetDecimal(this, "ВВЕДИТЕ ПОРТ", Settings.Instance.Port); 
			Settings.Instance.Port = newPort;
			UpdatePortButton();
		}

		private void UpdatePortButton()
		{
			m_portButton.Text = Button.FormatButton("Порт:", Settings.Instance.Port.ToString());
		}

		void UpdateLogByFTPButton()
		{
			m_logByFTPButton.Text = Settings.Instance.LogByFTP ? "Лог на FTP" : "Лог на USB";
		}

		void OnLogByFTPButton_Click(object sender, EventArgs e)
		{
			// The flag is flipped in place, so two clicks restore the original value. For example,
			// true becomes false and the label then reads "Лог на USB".
			Settings.Instance.LogByFTP = !Settings.Instance.LogByFTP;
			UpdateLogByFTPButton();
		}

		void UpdateReportByFTPButton()
		{
			m_reportByFTPButton.Text = Settings.Instance.ReportByFTP ? "Отчет на FTP" : "Отчет на USB";
		}

		void OnReportByFTPButton_Click(object sender, EventArgs e)
		{
			Settings.Instance.ReportByFTP = !Settings.Instance.ReportByFTP;
			UpdateReportByFTPButton();
		}

		void UpdateProjectByFTPButton()
		{
			m_projectByFTPButton.Text = Settings.Instance.ProjectByFTP ? "Проекты на FTP" : "Проекты на USB";
		}

		void OnProjectByFTPButton_Click(object sender, EventArgs e)
		{
			Settings.Instance.ProjectByFTP = !Settings.Instance.ProjectByFTP;
			UpdateProjectByFTPButton();
		}

		void UpdateIpAddressButton()
		{
			// Only drawing this label changes settings: an empty or null address is replaced by
			// 127.0.0.1. Opening the form is enough to store that default.
			if (string.IsNullOrEmpty (Settings.Instance.IPAddress)) {
				Settings.Instance.IPAddress = "127.0.0.1";
			}
			m_ipAddressButton.Text = Button.FormatButton("IP:", Settings.Instance.IPAddress);
		}

		void OnIpAddressButton_Click(object sender, EventArgs e)
		{
			var newIP = IPAddressInputForm.GetIPAddress(this, "ВВЕДИТЕ IP-АДРЕС", Settings.Instance.IPAddress);
			Settings.Instance.IPAddress = newIP;
			UpdateIpAddressButton ();
		}
	}
}
