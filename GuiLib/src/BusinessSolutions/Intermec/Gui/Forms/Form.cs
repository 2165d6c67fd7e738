using System.Threading;
using BusinessSolutions.Intermec.Gui.Controls;
using BusinessSolutions.Intermec.Gui.Events;
using KeyEventArgs = Intermec.Printer.UI.Keypad.KeyEventArgs;

namespace BusinessSolutions.Intermec.Gui.Forms
{
    /// <summary>
    /// GuiLib's form with a layout built on a grid when the form is first shown (BuildLayout), and
    /// events: keys and posted events come to OnEvent, and keys it leaves to OnInputEvent, whose
    /// base passes them on to GuiLib (focus, buttons) and closes the form on the back key.
    /// </summary>
    public class Form : GuiLib.Form, GuiLib.IFocusable, ICanvasProvider
    {
        private const int Columns = 2;
        private const int Rows = 5;
        private const char BackKey = '\t';

        /// <summary>
        /// Counts the forms and dialogs shown; a key released after one was shown over this form was
        /// pressed there.
        /// </summary>
        internal static int ShownCount;

        private EventLoop m_eventLoop;
        private int m_keyDown = -1;
        private int m_shownAtKeyDown;
        private Thread m_loopThread;
        private GuiLib.GridLayout m_grid;

        /// <summary>
        /// Places controls on the form's grid of 5 rows by 2 columns, counted from 1; a span
        /// covers columns to the right.
        /// </summary>
        public class FormLayoutBuilder
        {
            private readonly GuiLib.GridLayout m_grid;

            internal FormLayoutBuilder(GuiLib.GridLayout grid)
            {
                m_grid = grid;
            }

            public Button AddButton(int row, int column = 1, int span = 1)
            {
                var button = new Button();
                m_grid.AddControl(button, column - 1, row - 1, span, 1);
                return button;
            }

            public Label AddLabel(int row, int column = 1, int span = 1)
            {
                var label = new Label();
                m_grid.AddControl(label, column - 1, row - 1, span, 1);
                return label;
            }
        }

        public new EventLoop EventLoop
        {
            get { return m_eventLoop ?? (m_eventLoop = new EventLoop(this)); }
        }

        internal bool OnLoopThread
        {
            get { return m_loopThread == Thread.CurrentThread; }
        }

        protected virtual void BuildLayout(FormLayoutBuilder builder)
        {
        }

        /// <summary>
        /// True when the event was handled.
        /// </summary>
        protected virtual bool OnEvent(IEvent evt)
        {
            return false;
        }

        protected virtual bool OnInputEvent(InputEvent evt)
        {
            var keyEvent = evt as KeyEvent;
            if (keyEvent == null)
                return false;

            var args = new KeyEventArgs { KeyChar = (int)keyEvent.Key };
            if (keyEvent is KeyUpEvent)
                return base.OnKeyUp(args);
            if (args.KeyChar == BackKey)
            {
                Close();
                return true;
            }
            return base.OnKeyDown(args);
        }

        /// <summary>
        /// False keeps the form open.
        /// </summary>
        protected virtual bool OnClosing()
        {
            return true;
        }

        protected virtual void OnClosed()
        {
        }

        /// <summary>
        /// True while OnClosing runs: work another thread hands to the loop then runs on that thread, because
        /// OnClosing may wait for it (batch printing waits for its thread, which may be asking to close a box).
        /// </summary>
        internal bool Closing { get; private set; }

        public void Close()
        {
            Closing = true;
            try
            {
                if (!OnClosing())
                    return;
            }
            finally
            {
                Closing = false;
            }
            GuiLib.Application2.ExitForm();
            OnClosed();
        }

        /// <summary>
        /// Redraws the display, e.g. after a form shown over this one has closed.
        /// </summary>
        public void Update()
        {
            GuiLib.Application2.InvokeAction(() => GuiLib.Application2.Canvas.Refresh());
        }

        /// <summary>
        /// Shows the form and returns when it has closed.
        /// </summary>
        public void Show()
        {
            Application.ExecLoop(this);
        }

        /// <summary>
        /// The first event of the form's loop: the layout is built here, on the loop's thread.
        /// </summary>
        public override void OnLoaded()
        {
            base.OnLoaded();
            m_loopThread = Thread.CurrentThread;
            if (m_grid != null)
                return;

            m_grid = new GuiLib.GridLayout(Columns, Rows);
            m_grid.SuspendLayout();
            BuildLayout(new FormLayoutBuilder(m_grid));
            if (m_grid.Controls.Count == 0)
                return;

            int margin = GuiLib.Application2.Theme.Margin;
            m_grid.Location = new global::Intermec.Printer.Point(margin, ClientRect.Y + margin);
            m_grid.Size = new global::Intermec.Printer.Size(ClientRect.Width - margin * 2, ClientRect.Height - margin * 2);
            Controls.Add(m_grid);
            m_grid.Visible = Visible;
            m_grid.ResumeLayout();
            SelectControl(m_grid);
        }

        internal void DispatchEvent(IEvent evt)
        {
            var call = evt as CallEvent;
            if (call != null)
            {
                call.Action();
                return;
            }
            if (!OnEvent(evt) && evt is InputEvent)
                OnInputEvent((InputEvent)evt);
        }

        bool GuiLib.IFocusable.OnKeyDown(KeyEventArgs e)
        {
            m_keyDown = e.KeyChar;
            m_shownAtKeyDown = ShownCount;
            DispatchEvent(new KeyEvent((Keys)e.KeyChar));
            return true;
        }

        /// <summary>
        /// Only the release of a key pressed on this form reaches it, not that of a key which closed
        /// a form or dialog shown over it.
        /// </summary>
        bool GuiLib.IFocusable.OnKeyUp(KeyEventArgs e)
        {
            if (e.KeyChar != m_keyDown || ShownCount != m_shownAtKeyDown)
                return true;
            m_keyDown = -1;
            DispatchEvent(new KeyUpEvent((Keys)e.KeyChar));
            return true;
        }
    }
}
