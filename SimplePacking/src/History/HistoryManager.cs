/*
 * Keeps undo and redo stacks whose entries are lists of (undo, redo) action pairs; one entry is
 * one user step. Add records a pair either into the open macro list or as a new single-pair step.
 * Push puts a step on the undo stack and empties the redo stack, so any new change discards the
 * redoable future. Undo runs a step's undo actions in reverse and moves the step to redo; Redo
 * runs the redo actions in order and moves it back. While either runs, m_applying makes Add ignore
 * the changes those actions raise.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using Common;

namespace SimplePacking.History
{
    /// <summary>
    /// Undo and redo of the changes the editors report: item property changes (PropertyChangedEx)
    /// and the cell and row changes of database grids. Changes between BeginMacro and EndMacro are
    /// one step. Changes made by Undo or Redo themselves are not recorded.
    /// </summary>
    public class HistoryManager
    {
        private readonly Stack<List<Tuple<Action, Action>>> m_undo = new Stack<List<Tuple<Action, Action>>>();
        private readonly Stack<List<Tuple<Action, Action>>> m_redo = new Stack<List<Tuple<Action, Action>>>();
        /// <summary>
        /// Collects pairs while m_macroDepth is above zero, and is null otherwise.
        /// </summary>
        private List<Tuple<Action, Action>> m_macro;
        /// <summary>
        /// Nesting count, so inner BeginMacro/EndMacro pairs fold into the outermost step.
        /// </summary>
        private int m_macroDepth;
        private bool m_applying;

        public event EventHandler Changed;

        public bool CanUndo => m_undo.Count > 0;

        public bool CanRedo => m_redo.Count > 0;

        public void Add(Action undo, Action redo)
        {
            if (m_applying)
                return;
            var step = Tuple.Create(undo, redo);
            if (m_macroDepth > 0)
            {
                m_macro.Add(step);
                return;
            }
            Push(new List<Tuple<Action, Action>> { step });
        }

        public void Clear()
        {
            m_undo.Clear();
            m_redo.Clear();
            Changed?.Invoke(this, EventArgs.Empty);
        }

        public void BeginMacro()
        {
            // Only the outermost call creates the list: going from depth 0 to 1 creates it, and 1
            // to 2 reuses it.
            if (m_macroDepth++ == 0)
                m_macro = new List<Tuple<Action, Action>>();
        }

        public void EndMacro()
        {
            // An EndMacro at depth 0 is ignored. A macro that recorded nothing, such as a click
            // without movement, pushes no step, so the redo stack is kept.
            if (m_macroDepth == 0 || --m_macroDepth > 0)
                return;
            if (m_macro.Count > 0)
                Push(m_macro);
            m_macro = null;
        }

        public void Undo()
        {
            if (CanUndo)
                Apply(m_undo, m_redo, steps => steps.AsEnumerable().Reverse().ToList().ForEach(step => step.Item1()));
        }

        public void Redo()
        {
            if (CanRedo)
                Apply(m_redo, m_undo, steps => steps.ForEach(step => step.Item2()));
        }

        /// <summary>
        /// Records a property change of a label item (or any object) by property name.
        /// </summary>
        public void OnPropertyChangedEx(object sender, PropertyChangedEx e)
        {
            // The lookup ignores case, so a reported name need not match the property's casing;
            // unknown or read-only properties are not recorded.
            var property = sender.GetType().GetProperty(e.PropertyName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            if (property == null || !property.CanWrite)
                return;
            Add(() => property.SetValue(sender, e.BeforeValue), () => property.SetValue(sender, e.AfterValue));
        }

        /// <summary>
        /// Records the edits a database grid reports.
        /// </summary>
        public void Watch(IDataSetChangedNotify notify)
        {
            notify.CellChanged_Legacy += (sender, e) => Add(() => e.Row[e.Column] = e.BeforeValue ?? DBNull.Value, () => e.Row[e.Column] = e.AfterValue ?? DBNull.Value);
            notify.RowAdded += (sender, e) => Add(() => e.Row.Delete(), () => e.Table.Rows.Add(e.Row));
            notify.RowDeleted += (sender, e) => Add(() =>
            {
                // A row still in its table in Deleted state is restored by RejectChanges. A
                // detached row (an Added row leaves the table when deleted) is added back to its
                // table.
                if (e.Row.RowState == DataRowState.Deleted)
                    e.Row.RejectChanges();
                else
                    e.Table.Rows.Add(e.Row);
            }, () => e.Row.Delete());
        }

        private void Push(List<Tuple<Action, Action>> steps)
        {
            m_undo.Push(steps);
            m_redo.Clear();
            Changed?.Invoke(this, EventArgs.Empty);
        }

        private void Apply(Stack<List<Tuple<Action, Action>>> from, Stack<List<Tuple<Action, Action>>> to, Action<List<Tuple<Action, Action>>> apply)
        {
            var steps = from.Pop();
            m_applying = true;
            try
            {
                apply(steps);
            }
            finally
            {
                m_applying = false;
                // Done in finally, so a step whose action threw still moves to the other stack and
                // the flag is cleared.
                to.Push(steps);
                Changed?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
