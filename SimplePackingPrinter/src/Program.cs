/*
 * Serves as the application entry point and feeds scale, scanner and external keyboard input into
 * the GUI event loop. Main registers loggers, initializes the application, tries to correct the
 * clock and subscribes handlers that store or post each reading as a GUI event. It also starts a
 * monitor thread that polls serial and USB ports once a second and reattaches devices when ports
 * change, while SettingsOnPropertyChanged applies scale, scanner or keyboard id changes
 * immediately. After the main form's loop returns, the monitor is signalled and joined before the
 * receivers are stopped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Reflection;
using BSLogs;
using BSScaleLib;
using BusinessSolutions.Intermec.Scanner;
using BusinessSolutions.Intermec.Gui;
using BusinessSolutions.Intermec.Gui.Events;
using Intermec.Printer.Communication;

namespace SimplePackingPrinter
{
    public static class Program
    {
        /// <summary>
        /// Fixed file paths; single and batch marking each have their own state file and journal
        /// file.
        /// </summary>
        public const string StateFileName = "/home/user/.sp/state.xml";
        public const string LogFileName = "/home/user/.simplepacking.log";
        public const string AutoLoadScriptFileName = "/home/user/apps/start-system";
        public const string JournalFileName = "/home/user/.sp/log.csv";
        public const string BatchStateFileName = "/home/user/.sp/state_batch.xml";
        public const string BatchJournalFileName = "/home/user/.sp/log_batch.csv";

        /// <summary>
        /// These receivers are shared by the monitor thread, the settings handler and the shutdown
        /// code in Main; each holds the port or device currently attached.
        /// </summary>
        private static readonly ScaleWeightReceiver ScaleWeightReceiver = new ScaleWeightReceiver();
        private static readonly ScannerDataReceiver ScannerDataReceiver = new ScannerDataReceiver();
        private static readonly ExternalKeyboardDataReceiver ExternalKeyboardDataReceiver =
            new ExternalKeyboardDataReceiver();
        /// <summary>
        /// Main sets this event once to stop PortMonitorThread; waiting on it also provides the
        /// one-second poll delay.
        /// </summary>
        private static readonly AutoResetEvent mS_monitorThreadExit = new AutoResetEvent(false);

        /// <summary>
        /// Holds the latest weight from the scale and is updated before the matching GUI event is
        /// posted.
        /// </summary>
        public static WeightInfo LastKnownWeightInfo { get; private set; }



        /// <summary>
        /// Polls until signalled. Both port lists start empty, so the first poll that finds any
        /// port counts as a change; if none are present, nothing is assigned until a port appears.
        /// </summary>
        private static void PortMonitorThread()
        {
            string[] currentHIDPorts = new string[0];
            string[] currentSerialPorts = new string[0];
            // WaitOne returns false on the one-second timeout, which continues the loop, and true
            // once Main sets the event.
            while (!mS_monitorThreadExit.WaitOne(1000)) {
                // Check serial ports for changes
                string[] newSerialPorts = SerialPort.GetPortNames();
                // SequenceEqual compares names in order, so a reordered list also counts as a
                // change. The scale always gets the first serial port, or null when the list is
                // empty.
                if (!currentSerialPorts.SequenceEqual(newSerialPorts)) {
                    Logger.Trace("Serial ports have changed");
                    currentSerialPorts = newSerialPorts;
                    // update COM port
                    ScaleWeightReceiver.ScalePort = newSerialPorts.Length == 0
                        ? null
                        : newSerialPorts[0];
                }

                // Check HID ports for changes
                string[] newHIDPorts = Intermec.Printer.Communication.USBHost.GetPortNames();
                // HID devices are re-enumerated only when the USB port names change, not on every
                // poll.
                if (!currentHIDPorts.SequenceEqual(newHIDPorts)) {
                    currentHIDPorts = newHIDPorts;
                    Logger.Trace("USB ports have changed");
                    HIDInputDevice[] hidDevices = HIDInputDeviceEnumerator.GetDevices();

                    // Check for scanner changes
                    {
                        HIDInputDevice scannerDevice = GetDeviceByPort(Settings.Instance.ScannerId, hidDevices);
                        string isScannerConnected = scannerDevice == null ? "is not connected" : "is connected";
                        Logger.Trace(string.Format("The scanner device {0} {1}", Settings.Instance.ScannerId, isScannerConnected));
                        // Handles four cases. A newly connected scanner is attached, a
                        // disconnected one is detached by assigning null, and when both are
                        // present the device is replaced only if its ports differ. When both are
                        // absent nothing happens.
                        if (ScannerDataReceiver.Device == null && scannerDevice != null) {
                            ScannerDataReceiver.Device = scannerDevice;
                        } else if (ScannerDataReceiver.Device != null && scannerDevice == null) {
                            ScannerDataReceiver.Device = scannerDevice; // unsubscribing
                        } else if (ScannerDataReceiver.Device != null && scannerDevice != null) {
                            if (ScannerDataReceiver.Device.Ports.SequenceEqual(scannerDevice.Ports)) {
                                Logger.Trace("Scanner device ports have been not changed");
                            } else {
                                Logger.Trace("Scanner device ports have need changed");
                                ScannerDataReceiver.Device = scannerDevice;
                            }
                        }
                    }

                    // Check for keyboard changes
                    {
                        HIDInputDevice keyboardDevice = GetDeviceByPort(Settings.Instance.KeyboardId, hidDevices);
                        string isKeyboardConnected = keyboardDevice == null ? "is not connected" : "is connected";
                        Logger.Trace(string.Format("The keyboard device {0} {1}", Settings.Instance.KeyboardId, isKeyboardConnected));
                        // Applies the same four cases to the external keyboard id from the
                        // settings.
                        if (ExternalKeyboardDataReceiver.Device == null && keyboardDevice != null) {
                            ExternalKeyboardDataReceiver.Device = keyboardDevice;
                        } else if (ExternalKeyboardDataReceiver.Device != null && keyboardDevice == null) {
                            ExternalKeyboardDataReceiver.Device = keyboardDevice; // unsubscribing
                        } else if (ExternalKeyboardDataReceiver.Device != null && keyboardDevice != null) {
                            if (ExternalKeyboardDataReceiver.Device.Ports.SequenceEqual(keyboardDevice.Ports)) {
                                Logger.Trace("Keyboard device ports have been not changed");
                            } else {
                                Logger.Trace("Keyboard device ports have need changed");
                                ExternalKeyboardDataReceiver.Device = keyboardDevice;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Matches on device Id despite the method name, and returns null when no device has that
        /// id; callers treat null as disconnected.
        /// </summary>
        public static HIDInputDevice GetDeviceByPort(string id, IEnumerable<HIDInputDevice> devices)
        {
            return devices.FirstOrDefault(x => x.Id == id);
        }

        public static void Main(string[] args)
        {
            // Loggers are registered first, so initialization and time-check messages reach both
            // the console and the log file.
            Logger.RegisterLogger(new ConsoleLogger());
            Logger.RegisterLogger(new FileLogger(LogFileName));

            Thread.CurrentThread.Name = "main thread";
            Logger.Trace("SimplePacking. Version " + Assembly.GetExecutingAssembly().GetName().Version.ToString(3));
            Logger.Trace("Application is initializing...");
            Application.Init();
            Logger.Trace("Application has been initialized");

            // A failed time check is logged, and startup continues.
            try {
                Logger.Trace("Ensuring the actual time...");
                TimeServer.MakeSureTimeIsActual();
            }
            catch (Exception e) {
                Logger.Error(e, "Ensuring the actual time has been failed.");
            }
            
            // Handlers are subscribed before the monitor thread starts, so data from devices
            // attached on its first poll is already handled.
            ScaleWeightReceiver.WeightChanged += OnWeightChanged;
            ScannerDataReceiver.Scanned += OnScanned;
            ExternalKeyboardDataReceiver.KeyPressedEvent += OnExternalKeyPressed;

            Thread portMonitorThread = new Thread(PortMonitorThread) { Name = "ports mon" };
            portMonitorThread.Start();

            // The settings handler is subscribed before the scale id is copied, so a later change
            // to the id also reaches the receiver.
            Settings.Instance.PropertyChanged += SettingsOnPropertyChanged;
            ScaleWeightReceiver.ScaleId = Settings.Instance.ScaleId;

            Application.ExecLoop(new MainForm());

            // The monitor is stopped and joined before the receivers are stopped, so it cannot
            // assign a port or device after shutdown begins. The join can take up to one poll
            // interval.
            mS_monitorThreadExit.Set();
            portMonitorThread.Join();
            
            ScaleWeightReceiver.Stop();
            ScannerDataReceiver.Stop();
            ExternalKeyboardDataReceiver.Stop();
        }

        /// <summary>
        /// Each device handler logs the data and posts it as a GUI event, so forms receive it
        /// through the event loop.
        /// </summary>
        private static void OnExternalKeyPressed(object sender, ExternalKeyboardEventArgs e)
        {
            Logger.Trace(string.Format("ExternalKeyboardEventArgs \"{0}\"", e.Key));
            Application.PostEvent(new ExternalKeyboardEvent(e.Key));
        }

        private static void OnScanned(object sender, ScannerEventArgs scannerEventArgs)
        {
            Logger.Trace("ScannerEventArgs \"" + scannerEventArgs.Data + "\"");
            Application.PostEvent(new ScannerEvent(scannerEventArgs.Data));
        }

        private static void OnWeightChanged(object sender, WeightChangedEventArgs weightChangedEventArgs)
        {
            // The weight is stored before posting, so code reading LastKnownWeightInfo while
            // handling the event sees this reading or a newer one.
            LastKnownWeightInfo = weightChangedEventArgs.WeightInfo;
            Application.PostEvent(new WeightChangedEvent(weightChangedEventArgs.WeightInfo));
        }

        /// <summary>
        /// Applies device id changes at once, because the monitor thread re-checks devices only
        /// when USB ports change. An empty id detaches the device, and a non-empty id that matches
        /// no connected device also yields null and detaches it. Other property names are only
        /// logged.
        /// </summary>
        private static void SettingsOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs propertyChangedEventArgs)
        {
            Logger.Warning("Setting \"" + propertyChangedEventArgs.PropertyName + "\" changed");
            switch (propertyChangedEventArgs.PropertyName) {
            case "ScaleId":
                ScaleWeightReceiver.ScaleId = Settings.Instance.ScaleId;
                break;
            case "ScannerId":
                if (string.IsNullOrEmpty(Settings.Instance.ScannerId)) {
                    ScannerDataReceiver.Device = null;
                }
                else {
                    HIDInputDevice scannerDevice = GetDeviceByPort(Settings.Instance.ScannerId, HIDInputDeviceEnumerator.GetDevices());
                    ScannerDataReceiver.Device = scannerDevice;
                }
                break;
            case "KeyboardId":
                if (string.IsNullOrEmpty(Settings.Instance.KeyboardId)) {
                    ExternalKeyboardDataReceiver.Device = null;
                } else {
                    HIDInputDevice keyboardDevice = GetDeviceByPort(Settings.Instance.KeyboardId, HIDInputDeviceEnumerator.GetDevices());
                    ExternalKeyboardDataReceiver.Device = keyboardDevice;
                }
                break;
            }
        }
    }
}
