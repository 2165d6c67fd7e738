/*
 * Forms a tree of controls: adding to or removing from Controls sets or clears each child's owner.
 * Layout, visibility, location and size changes then walk down that tree, while screen position,
 * drawing layer and event loop are found by walking up the owner chain. A nesting counter lets
 * callers batch property changes and lay out once at the end. Disposal marks the control, disposes
 * its children and detaches them.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Intermec.Printer;

namespace GuiLib
{
    public class Control : IDisposable, INotifyPropertyChanged
    {
        /// <summary>
        /// Nesting depth of SuspendLayout calls; layout is skipped while it is above zero.
        /// </summary>
        private int m_layoutSuspendCounter;
        private bool m_disposed;

        private Point m_location;
        private Size m_size;
        private Control m_owner;

        /// <summary>
        /// A ControlCollection, so Clear reports each removed child and every child is detached.
        /// </summary>
        private readonly ObservableCollection<Control> m_children = new ControlCollection();
        private bool m_visible;
        private string m_name;

        public event PropertyChangedEventHandler PropertyChanged;

        protected Control()
        {
            m_children.CollectionChanged += OnChildrenCollectionChanged;
        }

        public object Tag { get; set; }

        protected bool LayoutSuspended
        {
            get { return m_layoutSuspendCounter > 0; }
        }

        protected virtual void UpdateLayoutProtected()
        {
        }

        protected virtual void UpdateLayout()
        {
            if (LayoutSuspended)
            {
                return;
            }

            Application2.InvokeAction(() =>
            {
                UpdateLayoutProtected();

                // Children are laid out after their owner so that their screen positions build on
                // it. ToList takes a snapshot, so the collection may change during the pass. Each
                // child checks its own suspend counter.
                Controls.ToList().ForEach(x => x.UpdateLayout());
            });
        }

        public void SuspendLayout()
        {
            m_layoutSuspendCounter++;
        }

        /// <summary>
        /// Two SuspendLayout calls need two ResumeLayout calls: the first leaves 1 with no layout,
        /// the second reaches 0 and lays out. An extra call at 0 is clamped back to 0 and lays out
        /// again.
        /// </summary>
        public void ResumeLayout()
        {
            m_layoutSuspendCounter--;

            if (m_layoutSuspendCounter <= 0)
            {
                m_layoutSuspendCounter = 0;

                UpdateLayout();
            }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public void Dispose()
        {
            // Marks this control disposed before its children are disposed. The Clear that follows
            // raises a Remove for each child, setting its owner to null and calling
            // OnControlRemoved.
            Dispose(true);

            Controls.ToList().ForEach(c => c.Dispose());
            Controls.Clear();

            GC.SuppressFinalize(this);
        }

        ~Control()
        {
            // Dispose(false) clears only the owner link and does not mark the control disposed.
            Dispose(false);

            //na wszelki wypadek
            Controls.Clear();
        }

        public virtual Size PreferredSize()
        {
            return Size;
        }

        /// <summary>
        /// The owner link is dropped on both paths; only an explicit Dispose sets the flag that
        /// ThrowIfDisposed checks.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            m_owner = null;

            if (disposing)
            {
                m_disposed = true;
            }
        }

        protected void ThrowIfDisposed()
        {
            if (m_disposed)
            {
                throw new ObjectDisposedException(string.Empty);
            }
        }

        public string Name
        {
            get { return m_name; }
            set
            {
                if (m_name == value)
                {
                    return;
                }
                m_name = value;
                OnPropertyChanged("Name");
            }
        }

        public Point Location
        {
            get
            {
                ThrowIfDisposed();

                return m_location;
            }
            set
            {
                ThrowIfDisposed();

                if (m_location == value)
                {
                    return;
                }

                m_location = value;

                // Layout runs before OnLocationChanged and PropertyChanged, so handlers see the
                // control already placed.
                UpdateLayout();

                OnLocationChanged();
                OnPropertyChanged("Location");
            }
        }

        public Size Size
        {
            get
            {
                ThrowIfDisposed();

                return m_size;
            }
            set
            {
                ThrowIfDisposed();

                if (m_size == value)
                {
                    return;
                }

                m_size = value;

                UpdateLayout();

                OnSizeChanged();
                OnPropertyChanged("Size");
            }
        }

        /// <summary>
        /// The flags of all descendants are set first; OnVisibleChanged is then raised once, here,
        /// and its base passes it on to each child.
        /// </summary>
        private void OnVisibleChangedInternal(bool raise)
        {
            Controls.ToList().ForEach(c =>
            {
                c.m_visible = Visible;
                c.OnVisibleChangedInternal(false);
            });
            if (raise)
            {
                OnVisibleChanged();
            }
        }

        public bool Visible
        {
            get
            {
                ThrowIfDisposed();

                return m_visible;
            }
            set
            {
                ThrowIfDisposed();

                if (m_visible == value)
                {
                    return;
                }

                // The new value is stored at once, while descendants' flags and the
                // OnVisibleChanged calls run through InvokeAction.
                m_visible = value;
                Application2.InvokeAction(() => OnVisibleChangedInternal(true));
            }
        }

        public EventLoop EventLoop { get; set; }

        protected EventLoop GetEventLoop()
        {
            // Uses this control's own loop if set, otherwise the nearest ancestor's, and returns
            // null when none is set up the chain.
            return EventLoop != null ? EventLoop : ((m_owner != null) ? m_owner.GetEventLoop() : null);
        }

        public Control Owner
        {
            get
            {
                ThrowIfDisposed();

                return m_owner;
            }
            set
            {
                ThrowIfDisposed();

                if (m_owner == value)
                {
                    return;
                }

                m_owner = value;
                OnPropertyChanged("Owner");
                if (m_owner != null)
                {
                    // Setting an owner copies its visibility. The owner's Controls collection is
                    // not changed here.
                    Visible = m_owner.Visible;
                }
            }
        }

        private void OnChildrenCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Replace attaches the new child and detaches the old one. Clear removes the children
            // one by one (ControlCollection), so each is detached.
            if (e.Action == NotifyCollectionChangedAction.Add || e.Action == NotifyCollectionChangedAction.Replace)
            {
                // The field is set directly, so a child added through Controls gets no
                // PropertyChanged("Owner") and no visibility copy, unlike the Owner setter.
                e.NewItems.OfType<Control>().ToList().ForEach(c =>
                {
                    c.m_owner = this;
                    OnControlAdded(c);
                });
            }
            if (e.Action == NotifyCollectionChangedAction.Remove || e.Action == NotifyCollectionChangedAction.Replace)
            {
                e.OldItems.OfType<Control>().ToList().ForEach(c =>
                {
                    c.m_owner = null;
                    OnControlRemoved(c);
                });
            }
        }

        public ObservableCollection<Control> Controls
        {
            get { return m_children; }
        }

        /// <summary>
        /// Clear raises Remove for each child instead of a Reset that names none of them.
        /// </summary>
        private class ControlCollection : ObservableCollection<Control>
        {
            protected override void ClearItems()
            {
                // Removing from the end raises one Remove per child with its old index.
                while (Count > 0)
                {
                    RemoveAt(Count - 1);
                }
            }
        }

        protected virtual void OnControlAdded(Control control)
        {
        }

        protected virtual void OnControlRemoved(Control control)
        {
        }

        protected virtual void OnVisibleChanged()
        {
            // Raises the event on every direct child, and each child's base implementation passes
            // it further down.
            m_children.ToList().ForEach(c => c.OnVisibleChanged());
        }

        protected virtual void OnLocationChanged()
        {
            m_children.ToList().ForEach(c => c.OnLocationChanged());
        }

        protected virtual void OnSizeChanged()
        {
            m_children.ToList().ForEach(c => c.OnSizeChanged());
        }

        protected virtual int GetBaseLayer()
        {
            return 0;
        }

        /// <summary>
        /// Each owner adds its own base layer plus one. With base layers all 0, a control with no
        /// owner gets 0, a child gets 1 and a grandchild gets 2.
        /// </summary>
        protected int GetLayer()
        {
            ThrowIfDisposed();

            return GetLayerRecursive(GetBaseLayer());
        }

        private int GetLayerRecursive(int layer)
        {
            if (m_owner != null)
            {
                return m_owner.GetLayerRecursive(m_owner.GetBaseLayer() + layer + 1);
            }

            return layer;
         }

        /// <summary>
        /// Adds the Location of every ancestor to the point, but not this control's own. For a
        /// child at (5,5) whose owner is at (10,20) and has no owner of its own, the result is
        /// (15,25).
        /// </summary>
        protected Point PointToScreen(Point point)
        {
            ThrowIfDisposed();

            var resultPoint = point;

            if (m_owner != null)
            {
                resultPoint = m_owner.PointToScreen(resultPoint);

                resultPoint.X += m_owner.Location.X;
                resultPoint.Y += m_owner.Location.Y;
            }

            return resultPoint;
        }
    }
}
