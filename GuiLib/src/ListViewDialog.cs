/*
 * Modal dialog that fills 95% of the canvas in each direction and holds one paged list. Picking an
 * item stores it as SelectedItem, sets OK and closes the dialog, while the tab key closes it with
 * CANCEL. The list is sized after the items are added, so that size change starts the layout pass
 * that splits the items into pages.
 */
using System.Collections.Generic;
using Intermec.Printer;
using Intermec.Printer.UI;
using KeypadKeyEventArgs = Intermec.Printer.UI.Keypad.KeyEventArgs;

namespace GuiLib
{
    public class ListViewDialog : Dialog
    {
        public const int OK = 0;
        public const int CANCEL = 1;

        public ListView.ListViewItem SelectedItem { get; private set; }

        private readonly ListView m_listView;

        public ListViewDialog(IEnumerable<ListView.ListViewItem> items)
        {
            m_listView = new ListView();

            foreach (var item in items)
            {
                m_listView.Items.Add(item);
            }

            m_listView.Location = new Point(0, 0);

            m_listView.ItemSelected += OnListView_ItemSelected;
            Controls.Add(m_listView);

            // On a 400 by 240 canvas this gives 380 by 228, because the int cast drops the
            // fraction.
            Size = new Size((int)(Application2.Canvas.Width*0.95), (int)(Application2.Canvas.Height*0.95));
            m_listView.Size = Size;

            SelectControl(m_listView);
        }

        private void OnListView_ItemSelected(object sender, ListView.ItemSelectedEventArgs args)
        {
            SelectedItem = args.Item;
            DialogResult = OK;
            Application2.ExitDialog();
        }

        public override bool OnKeyDown(KeypadKeyEventArgs e)
        {
            if (e.KeyChar == '\t')
            {
                DialogResult = CANCEL;
                Application2.ExitDialog();
                return true;
            }

            return base.OnKeyDown(e);
        }
    }
}
