using System;
using Common.Label;

namespace SimplePacking.Label.Sticker
{
    /// <summary>
    /// Raised by the sticker after the user deleted a view; carries the item the view showed.
    /// </summary>
    public class LabelItemRemovedEventArgs : EventArgs
    {
        public LabelItemRemovedEventArgs(LabelItem labelItem)
        {
            LabelItem = labelItem;
        }

        public LabelItem LabelItem { get; }
    }
}
