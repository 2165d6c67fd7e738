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
		private Button nan_ipAddressButton;
		private Button nan_portButton;
		private Button nan_projectByFTPButton;
		private Button nan_reportByFTPButton;
		private Button nan_logByFTPButton;

		public FTPSettingsForm()
		{
			Caption = "НАСТРОЙКИ. FTP";

		}

		protected override void BuildLayout(FormLayoutBuilder builder)
		{
			nan_ipAddressButton = builder.AddButton(row: 1);
			nan_ipAddressButton.Click += Nan_ipAddressButton_Click;
			UpdateIpAddressButton ();

			nan_portButton = builder.AddButton(row: 2);
			nan_portButton.Click += Nan_portButton_Click;
			UpdatePortButton();

			nan_projectByFTPButton = builder.AddButton(row: 3);
			nan_projectByFTPButton.Click += Nan_projectByFTPButton_Click;
			UpdateProjectByFTPButton();

			nan_reportByFTPButton = builder.AddButton(row: 4);
			nan_reportByFTPButton.Click += Nan_reportByFTPButton_Click;
			UpdateReportByFTPButton();

			nan_logByFTPButton = builder.AddButton(row: 5);
			nan_logByFTPButton.Click += Nan_logByFTPButton_Click;
			UpdateLogByFTPButton();
		}

		private void Nan_portButton_Click(object sender, EventArgs e)
		{
			// The decimal is truncated to int with no range check, so any entered value is stored
			// as the port.
			int newPort = (int)NumericInputForm.GetDecimal(this, "ВВЕДИТЕ ПОРТ", Settings.Instance.Port); 
			Settings.Instance.Port = newPort;
			UpdatePortButton();
		}

		private void UpdatePortButton()
		{
			nan_portButton.Text = Button.FormatButton("Порт:", Settings.Instance.Port.ToString());
		}

		void UpdateLogByFTPButton()
		{
			nan_logByFTPButton.Text = Settings.Instance.LogByFTP ? "Лог на FTP" : "Лог на USB";
		}

		void Nan_logByFTPButton_Click(object sender, EventArgs e)
		{
			Settings.Instance.LogByFTP = !Settings.Instance.LogByFTP;
			UpdateLogByFTPButton();
		}

		void UpdateReportByFTPButton()
		{
			nan_reportByFTPButton.Text = Settings.Instance.ReportByFTP ? "Отчет на FTP" : "Отчет на USB";
		}

		void Nan_reportByFTPButton_Click(object sender, EventArgs e)
		{
			Settings.Instance.ReportByFTP = !Settings.Instance.ReportByFTP;
			UpdateReportByFTPButton();
		}

		void UpdateProjectByFTPButton()
		{
			nan_projectByFTPButton.Text = Settings.Instance.ProjectByFTP ? "Проекты на FTP" : "Проекты на USB";
		}

		void Nan_projectByFTPButton_Click(object sender, EventArgs e)
		{
			Settings.Instance.ProjectByFTP = !Settings.Instance.ProjectByFTP;
			UpdateProjectByFTPButton();
		}

		void UpdateIpAddressButton()
		{
			if (string.IsNullOrEmpty (Settings.Instance.IPAddress)) {
				Settings.Instance.IPAddress = "127.0.0.1";
			}
			nan_ipAddressButton.Text = Button.FormatButton("IP:", Settings.Instance.IPAddress);
		}

		void Nan_ipAddressButton_Click(object sender, EventArgs e)
		{
			var newIP = IPAddressInputForm.GetIPAddress(this, "ВВЕДИТЕ IP-АДРЕС", Settings.Instance.IPAddress);
			Settings.Instance.IPAddress = newIP;
			UpdateIpAddressButton ();
		}
	}
}
