using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using Common;
using Common.Label;

namespace SimplePacking.Label.Sticker.Views
{
    /// <summary>
    /// One label item on the sticker and in the property grid. Coordinates are label pixels
    /// (screen pixels at scale 1); the grid shows them in the units of PointToUnitTypeConverterX/Y.
    /// The item is drawn at its X, Y anchor, placed by its Alignment and turned by its Direction.
    /// </summary>
    public abstract class BaseView : INotifyPropertyChanged
    {
        protected BaseView(Project project, LabelItem labelItem)
        {
            Project = project;
            LabelItem = labelItem;
            labelItem.PropertyChanged += (sender, e) => PropertyChanged?.Invoke(this, e);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [Browsable(false)]
        public Project Project { get; }

        [Browsable(false)]
        public LabelItem LabelItem { get; }

        [Category("Элемент"), DisplayName("Имя")]
        public string Name
        {
            get => LabelItem.Name;
            set => LabelItem.Name = value;
        }

        [Category("Положение"), UnitDisplayName("X"), TypeConverter(typeof(PointToUnitTypeConverterX))]
        public int X
        {
            get => LabelItem.X;
            set => LabelItem.X = value;
        }

        [Category("Положение"), UnitDisplayName("Y"), TypeConverter(typeof(PointToUnitTypeConverterY))]
        public int Y
        {
            get => LabelItem.Y;
            set => LabelItem.Y = value;
        }

        [Category("Положение"), DisplayName("Выравнивание")]
        public LabelItem.AlignmentEnum Alignment
        {
            get => LabelItem.Alignment;
            set => LabelItem.Alignment = value;
        }

        [Category("Положение"), DisplayName("Поворот")]
        public int Direction
        {
            get => LabelItem.Direction;
            set => LabelItem.Direction = value;
        }

        /// <summary>
        /// Size of the drawn content in label pixels, before it is turned.
        /// </summary>
        protected abstract Size ContentSize { get; }

        /// <summary>
        /// Draws the content with its top left corner at 0, 0.
        /// </summary>
        protected abstract void DrawContent(Graphics g);

        /// <summary>
        /// Maps content coordinates to label coordinates.
        /// </summary>
        protected virtual Matrix GetTransform()
        {
            var size = ContentSize;
            var m = new Matrix();
            m.Translate(X, Y);
            m.Rotate(Direction);
            // Alignment names the point of the content that sits on the anchor.
            int column = ((int)Alignment - 1) % 3, row = ((int)Alignment - 1) / 3;
            m.Translate(-size.Width * column / 2f, row == 0 ? -size.Height : row == 1 ? -size.Height / 2f : 0);
            return m;
        }

        public void Draw(Graphics g)
        {
            var state = g.Save();
            using (var m = GetTransform())
                g.MultiplyTransform(m);
            DrawContent(g);
            g.Restore(state);
        }

        /// <summary>
        /// The label-pixel rectangle around the drawn content.
        /// </summary>
        [Browsable(false)]
        public virtual RectangleF Bounds
        {
            get
            {
                var size = ContentSize;
                var points = new[] { new PointF(0, 0), new PointF(size.Width, 0), new PointF(0, size.Height), new PointF(size.Width, size.Height) };
                using (var m = GetTransform())
                    m.TransformPoints(points);
                float left = float.MaxValue, top = float.MaxValue, right = float.MinValue, bottom = float.MinValue;
                foreach (var p in points)
                {
                    left = Math.Min(left, p.X);
                    top = Math.Min(top, p.Y);
                    right = Math.Max(right, p.X);
                    bottom = Math.Max(bottom, p.Y);
                }
                return RectangleF.FromLTRB(left, top, right, bottom);
            }
        }

        public virtual void Move(int dx, int dy)
        {
            LabelItem.X += dx;
            LabelItem.Y += dy;
        }

        /// <summary>
        /// Grows the content by dx, dy label pixels (the sticker's resize handle); items without a
        /// size keep theirs.
        /// </summary>
        public virtual void Resize(int dx, int dy)
        {
        }

        /// <summary>
        /// A resize on the sticker is one undo step.
        /// </summary>
        public virtual void BeginResize()
        {
            FluentMainForm.HistoryManager.BeginMacro();
        }

        public virtual void EndResize()
        {
            FluentMainForm.HistoryManager.EndMacro();
        }

        /// <summary>
        /// The unit names in the grid follow PointToUnitTypeConverterX.Mode; the grid reads them
        /// anew once the cached descriptors are dropped.
        /// </summary>
        public static void ChangeScales()
        {
            TypeDescriptor.Refresh(typeof(BaseView).Assembly);
        }

        protected static Pen OutlinePen(int lineWidth)
        {
            return new Pen(Color.Black, Math.Max(1, lineWidth)) { Alignment = PenAlignment.Inset };
        }

        /// <summary>
        /// Grid caption with the current unit name, such as "X, мм".
        /// </summary>
        protected class UnitDisplayNameAttribute : DisplayNameAttribute
        {
            public UnitDisplayNameAttribute(string name) : base(name)
            {
            }

            public override string DisplayName => DisplayNameValue + ", " + LabelScales.GetScalesName();
        }
    }
}
