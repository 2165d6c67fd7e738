/*
 * Pairs display text with an action to run; ToString returns the text, so a list control shows
 * that text.
 */
using System;

namespace SimplePackingPrinter
{
    public class ActionListViewItem
    {
        public string Text { get; set; }
        public Action Action { get; set; }

        public override string ToString()
        {
            return Text;
        }
    }
}
