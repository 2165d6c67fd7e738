/*
 * A container that keeps one focused child among those of its controls that implement IFocusable,
 * in TabIndex order. Key presses go to the focused child first. Unhandled Up and Down keys move
 * focus backward or forward with wrap-around. All focus changes go through SelectControl, which
 * calls the leave and got-focus handlers and raises CurrentFocusedChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static Intermec.Printer.UI.Keypad;

namespace GuiLib
{
    public class Layout : Control, IFocusable
    {
        public Layout()
        {
        }

        #region IFocusable members
        public event EventHandler<EventArgs> CurrentFocusedChanged;

        /// <summary>
        /// Set only by SelectControl.
        /// </summary>
        public IFocusable CurrentFocused { get; private set; }

        public virtual void OnGotFocus ()
        {
            if (CurrentFocused == null)
            {
                // The first time focus arrives, the child with the lowest TabIndex is selected.
                SelectNextControl();
            }
            else
            {
                CurrentFocused.OnGotFocus();
            }
        }

        public virtual void OnLeaveFocus ()
        {
            if (CurrentFocused != null)
            {
                CurrentFocused.OnLeaveFocus();
            }
        }

        public void SelectNextControl ()
        {
            ThrowIfDisposed();
            // OrderBy is stable, so children with the same TabIndex keep their order in Controls.
            List<IFocusable> focusables = Controls.OfType<IFocusable>().OrderBy(f => f.TabIndex).ToList();
            if (CurrentFocused != null)
            {
                // After the last child, focus wraps to the first. With three children and index 2
                // focused, 3 equals Count and the index becomes 0. A focused child no longer in
                // the list gives -1 + 1 = 0.
                int index = focusables.IndexOf (CurrentFocused) + 1;
                if (index == focusables.Count)
                {
                    index = 0;
                }
                SelectControl (focusables[index]);
            }
            else if (focusables.Count > 0)
            {
                SelectControl (focusables[0]);
            }
        }

        public void SelectPreviousControl ()
        {
            ThrowIfDisposed();
            List<IFocusable> focusables = Controls.OfType<IFocusable>().OrderBy(f => f.TabIndex).ToList();
            if (CurrentFocused != null)
            {
                int index = focusables.IndexOf (CurrentFocused);
                // Moving before the first child wraps around to the last, and so does a focused
                // child that was removed (-1).
                if (index <= 0)
                {
                    SelectControl (focusables[focusables.Count - 1]);
                }
                else
                {
                    SelectControl (focusables[index - 1]);
                }
            }
            else if (focusables.Count > 0)
            {
                SelectControl (focusables[0]);
            }
        }

        /// <summary>
        /// The previous child always gets OnLeaveFocus before the new one gets OnGotFocus. Passing
        /// null clears focus. CurrentFocusedChanged is raised after every call.
        /// </summary>
        public void SelectControl (IFocusable focusable)
        {
            ThrowIfDisposed();
            if (CurrentFocused != null)
            {
                CurrentFocused.OnLeaveFocus();
            }
            CurrentFocused = focusable;
            if (CurrentFocused != null)
            {
                CurrentFocused.OnGotFocus();
            }
            OnCurrentFocusedChanged();
        }

        public virtual bool OnKeyDown (KeyEventArgs e)
        {
            ThrowIfDisposed();
            if (CurrentFocused != null && CurrentFocused.OnKeyDown(e))
            {
                return true;
            }

            // Up and Down are consumed even when there is only one child to select.
            if (e.KeyChar == (int)Keys.Up)
            {
                SelectPreviousControl();
                return true;
            }

            if (e.KeyChar == (int)Keys.Down)
            {
                SelectNextControl();
                return true;
            }
                      
            return false;
        }

        public virtual bool OnKeyUp (KeyEventArgs e)
        {
            ThrowIfDisposed();
            if (CurrentFocused != null && CurrentFocused.OnKeyUp(e))
            {
                return true;
            }
            return false;
        }
        #endregion

        /// <summary>
        /// Orders this layout among its siblings when it is itself a child of another Layout.
        /// </summary>
        public int TabIndex { get; set; }

        #region Protected methods
        /// <summary>
        /// Also called by GridLayout after its own arrow navigation.
        /// </summary>
        protected virtual void OnCurrentFocusedChanged()
        {
            if (CurrentFocusedChanged != null)
            {
                CurrentFocusedChanged(this, EventArgs.Empty);
            }
        }
        #endregion
    }
}
