/*
 * Offers the files of one directory that match a wildcard search pattern, such as *.spb, as a pick
 * list, and keeps the chosen file's full path in FileName.
 */
using System.Collections.Generic;
using System.Linq;
using System.IO;
using GuiLib;
using static GuiLib.ListView;

namespace SimplePackingPrinter
{
	public class OpenFileForm : ListViewForm
	{
		readonly string m_dir;
		readonly string m_filter;
		
		public OpenFileForm (string dir, string filter)
		{
			m_dir = dir;
			m_filter = filter;
			InitList ();
		}
		
		public string FileName { get; private set; }

		protected override IEnumerable<ListViewItem> EnumerateItems ()
		{
			// Items show the name without extension while Tag keeps the full path returned as
			// FileName.
			return from x in Directory.GetFiles (m_dir, m_filter)
				   select new ListViewItem (Path.GetFileNameWithoutExtension (x)) {Tag = x};
		}

		protected override bool OnItemSelected (ListViewItem item)
		{
			// FileName stays null until an item is selected, and the as cast also gives null when
			// an item's Tag is not a string.
			FileName = item.Tag as string;
			return true;
		}
	}
}
