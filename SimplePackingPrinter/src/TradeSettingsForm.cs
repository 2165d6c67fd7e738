/*
 * Shows the exchange-settings menu with two buttons, one opening FTPSettingsForm and one opening
 * LogGroupForm. Each child form runs in its own loop through Application.ExecLoop, and this form
 * calls Update once that child has closed.
 */
using Intermec.DataCollection;
using BusinessSolutions.Intermec.Gui;
using BusinessSolutions.Intermec.Gui.Controls;
using BusinessSolutions.Intermec.Gui.Forms;
using System;
using Common;
using BSLogs;
using Ionic.Zip;

namespace SimplePackingPrinter
{
    public class TradeSettingsForm : Form
    {
        public TradeSettingsForm()
        {
            Caption = "НАСТРОЙКИ. ОБМЕН";
        }

        protected override void BuildLayout(FormLayoutBuilder builder)
        {
            // The two buttons sit on rows 1 and 2 of the layout.
            var ftpbutton = builder.AddButton(1, 1, 1);
            ftpbutton.Text = "Настройки FTP";
            ftpbutton.Click += OnFtpButtonClick;

            var logsbutton = builder.AddButton(2, 1, 1);
            logsbutton.Text = "Логи";
            logsbutton.Click += OnLogsButtonClick;
        }

        private void OnFtpButtonClick(object sender, EventArgs args)
        {
            var form = new FTPSettingsForm();
            Application.ExecLoop(form);
            Update();
        }

        private void OnLogsButtonClick(object sender, EventArgs args)
        {
            var form = new LogGroupForm();
            Application.ExecLoop(form);
            Update();
        }
    }
}
