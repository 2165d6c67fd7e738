using System.Collections.Generic;
using System.Linq;
using BusinessSolutions.Intermec.Gui.Events;

namespace BusinessSolutions.Intermec.Gui.Forms
{
    /// <summary>
    /// A form listing objects by their text on GuiLib's paged ListView. Clicking an object selects
    /// it and closes the form unless OnListViewItemClick handles the click; the back key closes the
    /// form with nothing selected, unless MustSelect.
    /// </summary>
    public class ListViewForm : Form
    {
        private const char BackKey = '\t';

        private readonly GuiLib.ListView m_listView = new GuiLib.ListView();
        private readonly List<object> m_objects;
        private object m_selectedObject;

        protected ListViewForm(string caption, List<object> objects, int selectedObjectIdx)
        {
            Caption = caption;
            m_objects = objects;

            int margin = GuiLib.Application2.Theme.Margin;
            m_listView.Location = new global::Intermec.Printer.Point(margin, ClientRect.TopLeft.Y + margin);
            m_listView.Size = new global::Intermec.Printer.Size(ClientRect.Width - margin * 2, ClientRect.Height - margin * 2);
            foreach (var obj in objects)
                m_listView.Items.Add(new GuiLib.ListView.ListViewItem(obj.ToString()) { Tag = obj });
            m_listView.ItemSelected += OnListView_ItemSelected;

            Controls.Add(m_listView);
            SelectControl(m_listView);

            if (selectedObjectIdx >= 0)
                SelectedObject = objects[selectedObjectIdx];
        }

        public IEnumerable<object> Items
        {
            get { return m_objects; }
        }

        /// <summary>
        /// The object picked; setting it moves the list's current item to it.
        /// </summary>
        public object SelectedObject
        {
            get { return m_selectedObject; }
            set
            {
                m_selectedObject = value;
                m_listView.CurrentItem = m_listView.Items.FirstOrDefault(x => Equals(x.Tag, value));
            }
        }

        public bool MustSelect { get; set; }

        /// <summary>
        /// True when the click is handled here; the form then stays open.
        /// </summary>
        protected virtual bool OnListViewItemClick(object obj)
        {
            return false;
        }

        protected override bool OnInputEvent(InputEvent evt)
        {
            var keyEvent = evt as KeyEvent;
            if (keyEvent != null && !(keyEvent is KeyUpEvent) && (int)keyEvent.Key == BackKey)
            {
                if (!MustSelect)
                {
                    m_selectedObject = null;
                    Close();
                }
                return true;
            }
            return base.OnInputEvent(evt);
        }

        private void OnListView_ItemSelected(object sender, GuiLib.ListView.ItemSelectedEventArgs args)
        {
            if (OnListViewItemClick(args.Item.Tag))
            {
                // The click may have changed what the objects show (a value edited, a counter reset).
                foreach (var item in m_listView.Items)
                    item.Text = item.Tag.ToString();
                return;
            }
            SelectedObject = args.Item.Tag;
            Close();
        }

        /// <summary>
        /// Shows the form and returns the object selected, or null.
        /// </summary>
        public static object Show(ICanvasProvider owner, ListViewForm form)
        {
            Application.ExecLoop(form);
            return form.SelectedObject;
        }

        public static object Show(ICanvasProvider owner, string caption, List<object> objects, object selectedObject)
        {
            return Show(owner, new ListViewForm(caption, objects, objects.IndexOf(selectedObject)));
        }
    }
}
