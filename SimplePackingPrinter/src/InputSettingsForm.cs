/*
 * Lets the user choose which enumerated HID input device acts as the barcode scanner and which
 * acts as the keyboard. BuildLayout creates two buttons, and a click on either goes through
 * SelectDevice. SelectDevice lists every device except the one held by the other role, with a
 * not-used entry at the top. A real change is written to ScannerId or KeyboardId on
 * Settings.Instance, and UpdateButtonsText then re-reads the device list to refresh both captions.
 */
using System;
using System.Linq;
using BusinessSolutions.Intermec.Gui.Controls;
using BusinessSolutions.Intermec.Gui.Forms;
using BusinessSolutions.Intermec.Scanner;
using BSLogs;

namespace SimplePackingPrinter
{
    public class InputSettingsForm : Form
    {
        private Button m_scannerButton;
        private Button m_keyboardButton;

        public InputSettingsForm()
        {
            base.Caption = "НАСТРОЙКИ. ВВОД";


            Logger.Trace("InputSettingsForm opened");
        }

        protected override void OnClosed()
        {
            base.OnClosed();
            Logger.Trace("InputSettingsForm closed");
        }

        protected override void BuildLayout(FormLayoutBuilder builder)
        {
            m_scannerButton = builder.AddButton(1, 1, 1);
            m_scannerButton.Click += OnButtonScanner_Click;

            m_keyboardButton = builder.AddButton(2, 1, 1);
            m_keyboardButton.Click += OnButtonKeyboard_Click;

            // Runs after both buttons exist, because it writes to their Text.
            UpdateButtonsText();
        }

        private void UpdateButtonsText()
        {
            HIDInputDevice[] devices = HIDInputDeviceEnumerator.GetDevices();
            // A stored id that is null, or that is not among the devices enumerated now, finds no
            // match, so the caption falls back to the not-used label.
            string scannerName = devices.FirstOrDefault(x => x.Id == Settings.Instance.ScannerId)?.Name ?? "НЕ ИСПОЛЬЗУЕТСЯ";
            string keyboardName = devices.FirstOrDefault(x => x.Id == Settings.Instance.KeyboardId)?.Name ?? "НЕ ИСПОЛЬЗУЕТСЯ";

            m_scannerButton.Text = Button.FormatButton("СКАНЕР ШК:", scannerName);
            m_keyboardButton.Text = Button.FormatButton("КЛАВИАТУРА:", keyboardName);
        }

        /// <summary>
        /// Returns the chosen device id, or null for the not-used entry; isSelected is false when
        /// the pick equals the current one or the list was cancelled, so callers only save real
        /// changes.
        /// </summary>
        private string SelectDevice(string selectedDeviceId, string excludedDeviceId, string listViewFormHeader, out bool isSelected)
        {
            // Dropping the device held by the other role keeps one device from being the scanner
            // and the keyboard at the same time.
            var items = HIDInputDeviceEnumerator.GetDevices()
                .Where(device => device.Id != excludedDeviceId)
                .Select(device => new DeviceListItem(device))
                .ToList();

            // This entry at index 0 has a null Device; picking it yields a null id, which the
            // click handlers store to clear the role.
            items.Insert(0, DeviceListItem.NotSelectedDevice);

            // With no stored id (null), this matches the not-used entry, because its Device?.Id is
            // also null. The result is passed to ListViewForm.Show and is also what the new pick
            // is compared against.
            var currentSelectedDevice = items.FirstOrDefault(x => x.Device?.Id == selectedDeviceId);

            var newSelectedDevice = (DeviceListItem)ListViewForm.Show(this, listViewFormHeader, items.Cast<object>().ToList(), currentSelectedDevice);

            // A cancelled list (null result) and re-picking the same device (compared by id) do
            // not count as a change.
            if (newSelectedDevice == null || Equals(currentSelectedDevice?.Device?.Id, newSelectedDevice.Device?.Id))
            {
                isSelected = false;
                return null;
            }

            isSelected = true;
            return newSelectedDevice?.Device?.Id;
        }

        private void OnButtonKeyboard_Click(object sender, EventArgs args)
        {
            // Passes the scanner id as excluded, so the keyboard list never offers the current
            // scanner.
            string deviceId = SelectDevice(Settings.Instance.KeyboardId, Settings.Instance.ScannerId, "ВЫБЕРИТЕ КЛАВИАТУРУ", out var isSelected);
            if (isSelected)
            {
                Logger.Info("New keyboard selected: " + deviceId);
                Settings.Instance.KeyboardId = deviceId;
                UpdateButtonsText();
            }
        }

        private void OnButtonScanner_Click(object sender, EventArgs args)
        {
            string deviceId = SelectDevice(Settings.Instance.ScannerId, Settings.Instance.KeyboardId, "ВЫБЕРИТЕ СКАНЕР ШК", out var isSelected);
            if (isSelected)
            {
                Logger.Info("New scanner selected: " + deviceId);
                Settings.Instance.ScannerId = deviceId;
                UpdateButtonsText();
            }
        }

        private class DeviceListItem
        {
            /// <summary>
            /// One shared instance with a null Device, placed first in every list that SelectDevice
            /// builds.
            /// </summary>
            public static DeviceListItem NotSelectedDevice = new DeviceListItem(null);

            public HIDInputDevice Device { get; }

            public DeviceListItem(HIDInputDevice device)
            {
                Device = device;
            }

            public override string ToString()
            {
                return Device?.Name ?? "НЕ ИСПОЛЬЗУЕТСЯ";
            }
        }
    }
}
