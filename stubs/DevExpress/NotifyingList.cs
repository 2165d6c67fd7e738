// Stands in for DevExpress WinForms: the collections its components expose (Bars, Items, Columns, ...),
// as plain lists that tell their owner when they change.
using System;
using System.Collections.ObjectModel;

namespace DevExpress.StandIn
{
    public class NotifyingList<T> : Collection<T>
    {
        internal event EventHandler Changed;

        public void AddRange(params T[] items)
        {
            foreach (T item in items)
                Add(item);
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            OnChanged();
        }

        protected override void SetItem(int index, T item)
        {
            base.SetItem(index, item);
            OnChanged();
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            OnChanged();
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            OnChanged();
        }

        protected void OnChanged() => Changed?.Invoke(this, EventArgs.Empty);
    }
}
