/*
 * Builds five buttons that each read or change a value in Settings.Instance and then rewrite their
 * own caption from that value. BuildLayout must run first, because the click handlers and Update
 * helpers write to the button fields it assigns. Scale choice goes through ScaleEnumerator: the
 * list is built on demand, and the stored id is turned back into a name whenever the caption is
 * redrawn.
 */
using System;
using System.Linq;
using BSLogs;
using BSScaleLib;
using BusinessSolutions.Intermec.Gui;
using BusinessSolutions.Intermec.Gui.Forms;
using Button = BusinessSolutions.Intermec.Gui.Controls.Button;

namespace SimplePackingPrinter
{
    /// <summary>
    /// Scale settings: stability printing, scale choice, print mode, minimum weight and beeper.
    /// </summary>
    public class ScaleSettingsForm : Form
    {
        /// <summary>
        /// These fields stay null until BuildLayout assigns them, so no Update helper or click
        /// handler can run before the layout is built.
        /// </summary>
        private Button m_buttonStable;
        private Button m_buttonScale;
        private Button m_weightProcessorButton;
        private Button m_minStableWeightButton;
        private Button m_beeperButton;

        public ScaleSettingsForm()
        {
            Caption = "НАСТРОЙКИ. ВЕСЫ";
        }

        /// <summary>
        /// The button caption is redrawn right after the toggle, so it shows the new value on the
        /// same click.
        /// </summary>
        private void OnPrintByStable_Click(object sender, EventArgs args)
        {
            Settings.Instance.PrintByStable = !Settings.Instance.PrintByStable;
            UpdatePrintByStableButton();
        }

        /// <summary>
        /// Reads the setting again on every call, so the caption shows whatever value is stored,
        /// not a cached copy.
        /// </summary>
        private void UpdatePrintByStableButton()
        {
            m_buttonStable.Text = Button.FormatButton("Печать по стабилиз.:", Settings.Instance.PrintByStable ? "ВКЛ." : "ВЫКЛ.");
        }

        /// <summary>
        /// Each Update call below needs its button field assigned first, because it writes that
        /// field's text.
        /// </summary>
        protected override void BuildLayout(FormLayoutBuilder builder)
        {
            m_buttonStable = builder.AddButton(1, 1, 1);
            m_buttonStable.Click += OnPrintByStable_Click;
            UpdatePrintByStableButton();

            Button buttonScale = builder.AddButton(2, 1, 1);
            buttonScale.Click += OnButtonScale_Click;
            // Assigned before UpdateScaleButtonText, which writes through m_buttonScale rather
            // than the local.
            m_buttonScale = buttonScale;
            UpdateScaleButtonText();

            m_weightProcessorButton = builder.AddButton(3, 1, 1);
            m_weightProcessorButton.Click += WeightProcessorButtonOnClick;
            UpdateWeightProcessorButton();

            m_minStableWeightButton = builder.AddButton(4, 1, 1);
            m_minStableWeightButton.Click += OnMinStableWeight_Click;
            UpdateMinStableWeightButton();

            Button beeperButton = builder.AddButton(5, 1, 1);
            // Unlike the other buttons, this caption is plain concatenation rather than
            // Button.FormatButton, and the click handler builds the same text again; a change to
            // one must be copied to the other.
            beeperButton.Text = "Звук.сигнализация: " + (Settings.Instance.Beeper ? "ВКЛ." : "ВЫКЛ.");
            beeperButton.Click += OnBeeperButtonClick;
            m_beeperButton = beeperButton;
        }

        private void OnBeeperButtonClick(object sender, EventArgs args)
        {
            Settings.Instance.Beeper = !Settings.Instance.Beeper;
            m_beeperButton.Text = "Звук.сигнализация: " + (Settings.Instance.Beeper ? "ВКЛ." : "ВЫКЛ.");
        }

        private void OnMinStableWeight_Click(object sender, EventArgs args)
        {
            // The value entered replaces the setting unconditionally, with no range check here.
            var val = BusinessSolutions.Intermec.Gui.Forms.NumericInputForm.GetDecimal(this, "ВВЕДИТЕ МИНИМАЛЬНЫЙ ВЕС", Settings.Instance.MinStableWeight);
            Settings.Instance.MinStableWeight = val;
            UpdateMinStableWeightButton();
        }

        private void UpdateMinStableWeightButton()
        {
            string name = "Мин. вес:";
            // Uses the same FormatInfo as the input form, so the caption matches how the value was
            // entered.
            string value = Settings.Instance.MinStableWeight.ToString(BusinessSolutions.Intermec.Gui.Forms.NumericInputForm.FormatInfo);
            m_minStableWeightButton.Text = Button.FormatButton(name, value);
        }

        private void WeightProcessorButtonOnClick(object sender, EventArgs eventArgs)
        {
            // Cycles through the three modes in a fixed order; any other value leaves the mode
            // unchanged.
            switch (Settings.Instance.WeightProcessor)
            {
                case Settings.WeightProcessors.Bizerba:
                    // Traced from Bizerba, three clicks give ZeroRequeired, then LessThanMinimum,
                    // then Bizerba again.
                    Settings.Instance.WeightProcessor = Settings.WeightProcessors.ZeroRequeired;
                    break;
                case Settings.WeightProcessors.ZeroRequeired:
                    Settings.Instance.WeightProcessor = Settings.WeightProcessors.LessThanMinimum;
                    break;
                case Settings.WeightProcessors.LessThanMinimum:
                    Settings.Instance.WeightProcessor = Settings.WeightProcessors.Bizerba;
                    break;
            }
            UpdateWeightProcessorButton();
        }

        private void UpdateWeightProcessorButton()
        {
            // The labels here and the cycle in the click handler list the same three modes; a new
            // mode needs a case in both switches.
            string name = "Реж. печати:";
            string value = string.Empty;
            switch (Settings.Instance.WeightProcessor)
            {
                case Settings.WeightProcessors.Bizerba:
                    value = "Простой";
                    break;
                case Settings.WeightProcessors.ZeroRequeired:
                    value = "Проход через 0";
                    break;
                case Settings.WeightProcessors.LessThanMinimum:
                    value = "Проход через мин. вес";
                    break;
                // An unknown mode shows an empty value next to the label.
                default:
                    break;
            }
            m_weightProcessorButton.Text = Button.FormatButton(name, value);
        }

        private void UpdateScaleButtonText()
        {
            string id = Settings.Instance.ScaleId;
            string caption;
            // A stored id that no longer matches any connected scale is shown as not selected, the
            // same as an empty id.
            if (string.IsNullOrEmpty(id))
            {
                caption = "НЕ ВЫБРАНЫ";
            }
            else
            {
                var scale = ScaleEnumerator.GetScaleById(id);
                // GetScaleById may return null for an unknown id, and the friendly name itself may
                // be null; either case falls back to the not-selected caption.
                caption = scale?.GetFriendlyName() ?? "НЕ ВЫБРАНЫ";
            }
            m_buttonScale.Text = Button.FormatButton("ВЕСЫ:", caption);
        }

        private void OnButtonScale_Click(object sender, EventArgs args)
        {
            // Enumerates the connected scales each time the button is pressed and sorts them by
            // friendly name, so the list reflects what is attached now.
            var scalesItems = ScaleEnumerator.Enumerate().Select(x => new ScaleListViewItem { Scale = x }).OrderBy(x => x.Scale.GetFriendlyName()).ToList();
            foreach (var scale in scalesItems)
            {
                // A scale with no friendly name is logged as an empty line rather than failing.
                Logger.Trace(scale.Scale.GetFriendlyName() ?? "");
            }
            // Preselects the current scale by comparing string ids; null when it is absent.
            var selectedScale = scalesItems.FirstOrDefault(x => x.Scale.Id.ToString() == Settings.Instance.ScaleId);
            // ListViewForm shows each item through ScaleListViewItem.ToString, so entries appear
            // by friendly name.
            var result = (ScaleListViewItem)ListViewForm.Show(this, "ВЫБЕРИТЕ ВЕСЫ", scalesItems.Cast<object>().ToList(), selectedScale);
            // The setting is written only when a different item is picked; cancelling returns null
            // and keeps the old scale.
            if (result != null && !ReferenceEquals(selectedScale, result))
            {
                // The id is stored as its string form, which is the form UpdateScaleButtonText and
                // the preselection comparison expect.
                Settings.Instance.ScaleId = result.Scale.Id.ToString();
                UpdateScaleButtonText();
            }
        }

        /// <summary>
        /// Wraps an IScale so the list view can display it and return the chosen scale.
        /// </summary>
        private class ScaleListViewItem
        {
            public IScale Scale { get; set; }

            public override string ToString()
            {
                // A missing scale or a null name shows as a blank entry instead of throwing.
                return Scale?.GetFriendlyName() ?? "";
            }
        }
    }
} // SimplePackingPrinter
