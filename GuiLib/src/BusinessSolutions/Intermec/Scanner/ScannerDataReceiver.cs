using System;

namespace BusinessSolutions.Intermec.Scanner
{
    public class ScannerEventArgs : GuiLib.ScannerEventArgs
    {
        public ScannerEventArgs(string data)
            : base(data)
        {
        }
    }

    /// <summary>
    /// Reads the scanned lines of one HID device: one GuiLib ScannerControl per port of the device.
    /// Scanned is raised on the reading threads.
    /// </summary>
    public class ScannerDataReceiver : HIDInputDeviceReceiver
    {
        public event EventHandler<ScannerEventArgs> Scanned;

        internal override IDisposable OpenPort(string port)
        {
            var control = new GuiLib.ScannerControl(port);
            control.Scanned += OnControl_Scanned;
            return control;
        }

        private void OnControl_Scanned(object sender, GuiLib.ScannerEventArgs e)
        {
            if (Scanned != null)
                Scanned(this, new ScannerEventArgs(e.Data));
        }
    }
}
