// Stands in for the Intermec printer SDK (a device): Intermec.Printer.UI.Keypad, the printer's keys. Here they are the
// keys pressed in the display window (see CanvasWindow.ControlKey for which key is which); characters come as themselves.
using System;
using System.Collections.Generic;

namespace Intermec.Printer.UI
{
    public class Keypad : IDisposable
    {
        private static readonly List<Keypad> Open = new List<Keypad>();

        public Keypad()
        {
            lock (Open)
                Open.Add(this);
        }

        public event EventHandler<KeyEventArgs> KeyDown;
        public event EventHandler<KeyEventArgs> KeyUp;

        public void Dispose()
        {
            lock (Open)
                Open.Remove(this);
        }

        internal static void Dispatch(bool down, int keyChar)
        {
            Keypad[] keypads;
            lock (Open)
                keypads = Open.ToArray();
            foreach (var keypad in keypads)
            {
                var handler = down ? keypad.KeyDown : keypad.KeyUp;
                if (handler != null)
                    handler(keypad, new KeyEventArgs { KeyChar = keyChar });
            }
        }

        public class KeyEventArgs : EventArgs
        {
            /// <summary>The key: a character code, or one of Keys.</summary>
            public int KeyChar { get; set; }
        }

        /// <summary>The arrow keys, beyond the range of character codes.</summary>
        public enum Keys
        {
            Up = 0x10001,
            Down = 0x10002,
            Left = 0x10003,
            Right = 0x10004,
        }
    }
}
