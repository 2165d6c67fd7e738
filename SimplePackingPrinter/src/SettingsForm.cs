/*
 * Top-level settings menu with five buttons: project, common, scale, input devices and exchange.
 * Each button opens its own settings form in a nested loop through Application.ExecLoop, then
 * refreshes this form once that loop returns.
 */
using System;
using BSScaleLib;
using BusinessSolutions.Intermec.Gui;
using BusinessSolutions.Intermec.Gui.Forms;
using Button = BusinessSolutions.Intermec.Gui.Controls.Button;

namespace SimplePackingPrinter
{
    public class SettingsForm : Form
    {
        public SettingsForm()
        {
            Caption = "НАСТРОЙКИ";
        }

        protected override void BuildLayout(FormLayoutBuilder builder)
        {
            Button projectButton = builder.AddButton(1, 1, 1);
            projectButton.Text = "ПРОЕКТ";
            projectButton.Click += delegate(object a, EventArgs b)
            {
                // ExecLoop runs the sub-form before Update is called. Update therefore repaints
                // after changes such as a newly loaded project.
                Application.ExecLoop(new ProjectSettingsForm());
                Update();
            };

            Button commonButton = builder.AddButton(2, 1, 1);
            commonButton.Text = "ОБЩИЕ";
            commonButton.Click += delegate (object a, EventArgs b)
            {
                Application.ExecLoop(new CommonSettingsForm());
                Update();
            };

            Button scaleButton = builder.AddButton(3, 1, 1);
            scaleButton.Text = "ВЕСЫ";
            scaleButton.Click += delegate(object a, EventArgs b)
            {
                Application.ExecLoop(new ScaleSettingsForm());
                Update();
            };

            Button inputButton = builder.AddButton(4, 1, 1);
            inputButton.Text = "УСТРОЙСТВА ВВОДА";
            inputButton.Click += delegate (object a, EventArgs b)
            {
                Application.ExecLoop(new InputSettingsForm());
                Update();
            };

            Button tradeButton = builder.AddButton(5, 1, 1);
            tradeButton.Text = "ОБМЕН";
            tradeButton.Click += delegate (object a, EventArgs b)
            {
                Application.ExecLoop(new TradeSettingsForm());
                Update();
            };
        }

        /// <summary>
        /// List wrapper that shows a scale by its friendly name. ToString returns an empty string
        /// when Scale or its name is null.
        /// </summary>
        private class ScaleListViewItem
        {
            public IScale Scale { get; set; }

            public override string ToString()
            {
                return Scale?.GetFriendlyName() ?? "";
            }
        }
    }
} // SimplePackingPrinter
