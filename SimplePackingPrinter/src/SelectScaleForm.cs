/*
 * Lists scales for selection: a fixed "none" entry first, then one entry per enumerated scale,
 * tagged with its IScale. The choice is stored in Settings and the scale is restarted.
 */
using System.Collections.Generic;
using System.Linq;
using GuiLib;
using static GuiLib.ListView;
using BSScaleLib;

namespace SimplePackingPrinter
{
	public class SelectScaleForm : ListViewForm
	{
		public SelectScaleForm ()
		{
			Caption = "ВЫБЕРИТЕ ВЕСЫ";
			InitList ();
		}

		protected override IEnumerable<ListViewItem> EnumerateItems ()
		{
			return from x in new ListViewItem[] {new ListViewItem ("Отсутствутют")}.Concat (
					   from x in ScaleEnumerator.Enumerate ()
					   select new ListViewItem (x.GetFriendlyName ()) {
						   Tag = x
					   })
				   select x;
		}
		
		protected override bool OnItemSelected (ListViewItem item)
		{
			// The "none" entry has no Tag, so choosing it stores an empty id. The scale is
			// restarted with the new setting, and true is returned.
			IScale scale = item.Tag as IScale;
			Settings.Instance.ScaleId = scale == null? string.Empty: scale.Id.ToString();
			Application2.RestartScale();
			return true;
		}
	}
}
