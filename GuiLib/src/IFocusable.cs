/*
 * Lets a control take and leave focus, handle keypad keys and report its tab order.
 */
using static Intermec.Printer.UI.Keypad;

namespace GuiLib
{
    public interface IFocusable
    {
        void OnGotFocus();
        void OnLeaveFocus();
        bool OnKeyDown( KeyEventArgs keyArgs );
        bool OnKeyUp( KeyEventArgs keyArgs );

        int TabIndex { get; }
    }
}
