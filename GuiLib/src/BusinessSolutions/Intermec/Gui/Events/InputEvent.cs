namespace BusinessSolutions.Intermec.Gui.Events
{
    /// <summary>
    /// An event from the printer's own keys.
    /// </summary>
    public abstract class InputEvent : IEvent
    {
    }

    /// <summary>
    /// A key pressed; KeyUpEvent is the key released.
    /// </summary>
    public class KeyEvent : InputEvent
    {
        public KeyEvent(Keys key)
        {
            Key = key;
        }

        public Keys Key { get; private set; }
    }

    public class KeyUpEvent : KeyEvent
    {
        public KeyUpEvent(Keys key)
            : base(key)
        {
        }
    }

    /// <summary>
    /// Keys by the printer keypad's key codes (Keypad.KeyEventArgs.KeyChar).
    /// </summary>
    public enum Keys
    {
        Enter = '\n',
        Left = (int)global::Intermec.Printer.UI.Keypad.Keys.Left,
        /// <summary>The menu key: the code after the arrow keys.</summary>
        Menu = (int)global::Intermec.Printer.UI.Keypad.Keys.Right + 1,
    }
}
