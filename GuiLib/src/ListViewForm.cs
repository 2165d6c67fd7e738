/*
 * Base for full-screen forms that pick one item from a paged list: a subclass supplies the items
 * and decides whether a selection closes the form. The constructor places the list inside the
 * client area with one margin on every side and gives it focus, but it does not fill the list.
 * Subclasses call InitList for that, and each call appends the items again. A selection that
 * OnItemSelected accepts sets Result to OK and exits, and the tab key sets CANCEL and exits.
 */
using System.Collections.Generic;
using System.Linq;
using Intermec.Printer;
using Intermec.Printer.UI;
using KeypadKeyEventArgs = Intermec.Printer.UI.Keypad.KeyEventArgs;

namespace GuiLib
{
    public abstract class ListViewForm : Form
    {
        public const int OK = 0;
        public const int CANCEL = 1;

        /// <summary>
        /// Starts at 0, which equals OK, until a selection or a cancel sets it.
        /// </summary>
        public int Result { get; protected set; }

        protected abstract IEnumerable<ListView.ListViewItem> EnumerateItems();

        protected abstract bool OnItemSelected(ListView.ListViewItem item);

        private ListView m_listView = new ListView();

        protected void InitList()
        {
            EnumerateItems().ToList().ForEach(m_listView.Items.Add);
        }

        public ListViewForm()
        {
            Log.Print("ListViewForm.ctor begin");

            m_listView.Location = new Point(Application2.Theme.Margin, ClientRect.TopLeft.Y + Application2.Theme.Margin);
            m_listView.Size = new Size(ClientRect.Width - Application2.Theme.Margin * 2, ClientRect.Height - Application2.Theme.Margin * 2);

            m_listView.ItemSelected += OnListView_ItemSelected;

            Controls.Add(m_listView);
            SelectControl(m_listView);

            Log.Print("ListViewForm.ctor end");
        }

        void OnListView_ItemSelected(object sender, ListView.ItemSelectedEventArgs args)
        {
            if (OnItemSelected(args.Item))
            {
                Result = OK;
                Application2.ExitForm();
            }
        }

        /// <summary>
        /// Only the tab key is acted on here; the base handler is never called.
        /// </summary>
        protected override void ProcessKeyDown(KeypadKeyEventArgs e)
        {
            if (e.KeyChar == '\t')
            {
                Result = CANCEL;
                Application2.ExitForm();
            }
        }
    }
}
