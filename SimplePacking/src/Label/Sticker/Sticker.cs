/*
 * Draws a label on a WinForms control and lets the user select, move, resize and delete the item
 * views on it. Drawing and hit testing work in label pixels: GetTransform maps them to control
 * pixels (place, scale, turn), and ToLabel inverts it for mouse points. Mouse down either starts a
 * resize through the selection's handle, or selects a view and starts dragging it. Moves and
 * resizes pass whole-pixel deltas to the view, and mouse up ends the HistoryManager macro or the
 * view's resize. Add and Detach hook and unhook each item to the shared HistoryManager.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using Common;
using Common.Extensions;
using Common.Label;
using SimplePacking.Label.Sticker.Views;

namespace SimplePacking.Label.Sticker
{
    /// <summary>
    /// The label canvas: the label (the model's size in millimetres, or WidthMM x HeightMM while
    /// the model has none) centred in the control at ScaleVal, turned by the model's direction,
    /// with the views of the template's items. A click selects the smallest item under the mouse
    /// (so a frame round the label does not hide what it frames), dragging moves it and dragging
    /// the handle at its bottom right corner resizes it (one undo step each), Delete removes it.
    /// </summary>
    public class Sticker : UserControl
    {
        /// <summary>
        /// The minimum gap, in control pixels, between the label and the control's edges.
        /// </summary>
        private const int LabelMargin = 20;
        private const int GridStepMM = 5;
        /// <summary>
        /// Handle edge in screen pixels; HandleBounds divides it by ScaleVal so it stays 8 pixels
        /// at any zoom.
        /// </summary>
        private const int HandleSize = 8;
        private readonly List<BaseView> m_views = new List<BaseView>();
        /// <summary>
        /// Starts as a template-less model so the StickerModel setter can always unhook the old
        /// model's handler.
        /// </summary>
        private StickerModel m_stickerModel = new StickerModel(0, 0, 0, null);
        private LabelEditor m_labelEditor;
        private BaseView m_selectedView;
        private float m_scaleVal = 1f;
        private int m_widthMM = 60;
        private int m_heightMM = 60;
        private bool m_highlightObjects;
        private bool m_showCrosshair;
        private bool m_showGrid;
        /// <summary>
        /// The last mouse position, for the crosshair; it is null while the mouse is outside the
        /// control.
        /// </summary>
        private Point? m_mouse;
        private bool m_dragging;
        private bool m_resizing;
        /// <summary>
        /// The label-pixel point the next move delta is measured from. It advances only by the
        /// whole pixels applied, so fractions carry over.
        /// </summary>
        private PointF m_dragFrom;

        public Sticker()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint
                     | ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
            m_stickerModel.PropertyChanged += StickerModelOnPropertyChanged;
        }

        /// <summary>
        /// The sticker of the label editor opened last.
        /// </summary>
        public static Sticker Current { get; private set; }

        public new bool DoubleBuffered
        {
            get => base.DoubleBuffered;
            set => base.DoubleBuffered = value;
        }

        public int WidthMM
        {
            get => m_widthMM;
            set { m_widthMM = value; Invalidate(); }
        }

        public int HeightMM
        {
            get => m_heightMM;
            set { m_heightMM = value; Invalidate(); }
        }

        public float ScaleVal
        {
            get => m_scaleVal;
            set { m_scaleVal = value; Invalidate(); }
        }

        public bool HighlightObjects
        {
            get => m_highlightObjects;
            set { m_highlightObjects = value; Invalidate(); }
        }

        public bool ShowCrosshair
        {
            get => m_showCrosshair;
            set { m_showCrosshair = value; Invalidate(); }
        }

        public bool ShowGrid
        {
            get => m_showGrid;
            set { m_showGrid = value; Invalidate(); }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public LabelEditor LabelEditor
        {
            get => m_labelEditor;
            set
            {
                m_labelEditor = value;
                // Setting null leaves Current pointing at this or another sticker.
                if (value != null)
                    Current = this;
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public StickerModel StickerModel
        {
            get => m_stickerModel;
            set
            {
                // Unhooks the old model so its changes no longer repaint this control; a null
                // value is not accepted here.
                m_stickerModel.PropertyChanged -= StickerModelOnPropertyChanged;
                m_stickerModel = value;
                m_stickerModel.PropertyChanged += StickerModelOnPropertyChanged;
                Invalidate();
            }
        }

        [Browsable(false)]
        public BaseView SelectedView
        {
            get => m_selectedView;
            private set
            {
                // Selecting the same view again causes no repaint and no SelectedChanged.
                if (m_selectedView == value)
                    return;
                m_selectedView = value;
                Invalidate();
                SelectedChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler SelectedChanged;

        /// <summary>
        /// The user deleted a view; the item is still in its template.
        /// </summary>
        public event EventHandler<LabelItemRemovedEventArgs> ViewRemoved;

        /// <summary>
        /// Shows a view. One lying left of or above the label (new items come at -100, -100) is
        /// moved in to its top left corner first. Changes of its item are undo steps from here on.
        /// </summary>
        public void Add(BaseView view)
        {
            var bounds = view.Bounds;
            // A view at left -100 moves right by 100 to left 0, and one already inside is not
            // moved; Ceiling makes a left of -2.5 move by 3, to 0.5.
            if (bounds.Left < 0 || bounds.Top < 0)
                view.Move((int)Math.Ceiling(Math.Max(0, -bounds.Left)), (int)Math.Ceiling(Math.Max(0, -bounds.Top)));
            m_views.Add(view);
            view.PropertyChanged += ViewOnPropertyChanged;
            // Item changes reach the shared HistoryManager only while the view is shown; Detach
            // removes the handler.
            view.LabelItem.PropertyChangedEx += FluentMainForm.HistoryManager.OnPropertyChangedEx;
            Invalidate();
        }

        public void Remove(LabelItem labelItem)
        {
            var view = m_views.FirstOrDefault(v => v.LabelItem == labelItem);
            if (view != null)
                Detach(view);
        }

        public void Clear()
        {
            // Iterates a copy because Detach removes from m_views.
            m_views.ToList().ForEach(Detach);
        }

        private void Detach(BaseView view)
        {
            m_views.Remove(view);
            view.PropertyChanged -= ViewOnPropertyChanged;
            view.LabelItem.PropertyChangedEx -= FluentMainForm.HistoryManager.OnPropertyChangedEx;
            // Cleared through the property so SelectedChanged fires and the control repaints.
            if (SelectedView == view)
                SelectedView = null;
            Invalidate();
        }

        /// <summary>
        /// Gives every template of the editor's project that has no size yet the sticker's size,
        /// so a saved project carries the sizes the labels are shown with.
        /// </summary>
        public void RefreshAllLabelStickerModels(bool invalidate)
        {
            foreach (var template in LabelEditor?.Project?.Labels ?? Enumerable.Empty<LabelTemplate>())
            {
                // A template counts as unsized when either dimension is 0; sized templates keep
                // their size.
                if (template.StickerModel.WidthMM == 0 || template.StickerModel.HeightMM == 0)
                {
                    template.StickerModel.SetLabelWidth(WidthMM);
                    template.StickerModel.SetLabelHeight(HeightMM);
                }
            }
            if (invalidate)
                Invalidate();
        }

        /// <summary>
        /// The label's top left corner in the control.
        /// </summary>
        public Point GetStickerLeftTop()
        {
            var size = ShownLabelSize;
            // Centred when there is room, otherwise pinned at LabelMargin. For example, a
            // 500-pixel label in a 400-pixel control starts at 20, not -50.
            return new Point(Math.Max(LabelMargin, (Width - size.Width) / 2), Math.Max(LabelMargin, (Height - size.Height) / 2));
        }

        /// <summary>
        /// At least the proposed size, and large enough for the label and its margins.
        /// </summary>
        public override Size GetPreferredSize(Size proposedSize)
        {
            var size = ShownLabelSize;
            // For example, a 300x200 label with a proposed size of 100x100 gives 340x240.
            return new Size(Math.Max(proposedSize.Width, size.Width + 2 * LabelMargin), Math.Max(proposedSize.Height, size.Height + 2 * LabelMargin));
        }

        /// <summary>
        /// A direction that does not parse is treated as 0.
        /// </summary>
        private int Direction => int.TryParse(StickerModel.DirectionString, out var direction) ? direction : 0;

        /// <summary>
        /// Label size in label pixels (screen pixels at scale 1), before it is turned.
        /// </summary>
        private SizeF LabelPixels
        {
            get
            {
                var hasModelSize = StickerModel.WidthMM > 0 && StickerModel.HeightMM > 0;
                // The model's size is used only when both its sides are above 0. Millimetres
                // become pixels via dpi / 25.4, so 60 mm at 96 dpi is about 226.8 px.
                return new SizeF((hasModelSize ? StickerModel.WidthMM : WidthMM) * Utils.GetDpiX() / 25.4f,
                                 (hasModelSize ? StickerModel.HeightMM : HeightMM) * Utils.GetDpiY() / 25.4f);
            }
        }

        private Size ShownLabelSize
        {
            get
            {
                var size = LabelPixels;
                // At 90 and 270 degrees the shown width and height swap.
                var turned = Direction == 90 || Direction == 270;
                return Size.Ceiling(new SizeF((turned ? size.Height : size.Width) * ScaleVal, (turned ? size.Width : size.Height) * ScaleVal));
            }
        }

        /// <summary>
        /// Maps label pixels to control pixels.
        /// </summary>
        private Matrix GetTransform()
        {
            var leftTop = GetStickerLeftTop();
            var size = LabelPixels;
            var m = new Matrix();
            m.Translate(leftTop.X, leftTop.Y);
            m.Scale(ScaleVal, ScaleVal);
            // Without this shift, rotating by 90 would put the label at x from -height to 0;
            // translating by the unscaled height first brings it back into view. 180 shifts both
            // axes, and 270 shifts y by the width.
            switch (Direction)
            {
                case 90: m.Translate(size.Height, 0); break;
                case 180: m.Translate(size.Width, size.Height); break;
                case 270: m.Translate(0, size.Width); break;
            }
            m.Rotate(Direction);
            return m;
        }

        private PointF ToLabel(Point point)
        {
            var points = new PointF[] { point };
            using (var m = GetTransform())
            {
                // Inverting the transform lets a mouse point be compared with view Bounds in label
                // pixels.
                m.Invert();
                m.TransformPoints(points);
            }
            return points[0];
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var g = e.Graphics;
            var label = new Rectangle(GetStickerLeftTop(), ShownLabelSize);
            // Shadow offset 3 pixels right and down, drawn before the white label covers most of
            // it.
            g.FillRectangle(Brushes.DarkGray, label.X + 3, label.Y + 3, label.Width, label.Height);
            g.FillRectangle(Brushes.White, label);
            if (ShowGrid)
            {
                // For example, 5 mm at scale 1 and 96 dpi gives a step of about 18.9 control
                // pixels.
                var step = GridStepMM * ScaleVal * Utils.GetDpiX() / 25.4f;
                for (var x = label.Left + step; x < label.Right; x += step)
                    g.DrawLine(Pens.Gainsboro, x, label.Top, x, label.Bottom);
                step = GridStepMM * ScaleVal * Utils.GetDpiY() / 25.4f;
                for (var y = label.Top + step; y < label.Bottom; y += step)
                    g.DrawLine(Pens.Gainsboro, label.Left, y, label.Right, y);
            }
            g.DrawRectangle(Pens.Gray, label);

            var state = g.Save();
            // Clipping keeps views that reach past the label from drawing outside it.
            g.SetClip(label);
            g.SmoothingMode = SmoothingMode.AntiAlias;
            using (var m = GetTransform())
                g.MultiplyTransform(m);
            // Widths are divided by ScaleVal because they are drawn under the scaled transform, so
            // they show as 1 and 2 pixels.
            using (var highlightPen = new Pen(Color.SteelBlue, 1 / ScaleVal) { DashStyle = DashStyle.Dash })
            using (var selectionPen = new Pen(Color.DodgerBlue, 2 / ScaleVal))
            {
                foreach (var view in m_views)
                {
                    // A view that throws is logged and skipped so the rest still draw.
                    try
                    {
                        view.Draw(g);
                    }
                    catch (Exception ex)
                    {
                        BSLogs.Logger.Error(ex, "Can't draw " + view.Name);
                    }
                    if (HighlightObjects)
                        DrawRectangle(g, highlightPen, view.Bounds);
                }
                if (SelectedView != null)
                {
                    DrawRectangle(g, selectionPen, SelectedView.Bounds);
                    g.FillRectangle(Brushes.DodgerBlue, HandleBounds);
                }
            }
            // Restores the clip and transform so the crosshair is drawn in control pixels across
            // the whole control.
            g.Restore(state);

            if (ShowCrosshair && m_mouse.HasValue)
            {
                g.DrawLine(Pens.Red, 0, m_mouse.Value.Y, Width, m_mouse.Value.Y);
                g.DrawLine(Pens.Red, m_mouse.Value.X, 0, m_mouse.Value.X, Height);
            }
        }

        private static void DrawRectangle(Graphics g, Pen pen, RectangleF rect)
        {
            g.DrawRectangle(pen, rect.X, rect.Y, rect.Width, rect.Height);
        }

        /// <summary>
        /// The resize handle of the selected view, in label pixels.
        /// </summary>
        private RectangleF HandleBounds
        {
            get
            {
                var bounds = SelectedView.Bounds;
                var size = HandleSize / ScaleVal;
                // The square is centred on the view's bottom right corner.
                return new RectangleF(bounds.Right - size / 2, bounds.Bottom - size / 2, size, size);
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Taking focus lets the Delete key reach OnKeyDown.
            Focus();
            var point = ToLabel(e.Location);
            // The handle is tested first, so it wins over selecting a smaller view under the
            // pointer.
            if (SelectedView != null && e.Button == MouseButtons.Left && HandleBounds.Contains(point))
            {
                m_resizing = true;
                m_dragFrom = point;
                SelectedView.BeginResize();
                return;
            }
            // The smallest area wins: a 10x10 item inside a 50x30 frame is chosen. A click on
            // empty label area clears the selection.
            SelectedView = m_views.Where(v => v.Bounds.Contains(point)).OrderBy(v => v.Bounds.Width * v.Bounds.Height).FirstOrDefault();
            if (SelectedView != null && e.Button == MouseButtons.Left)
            {
                m_dragging = true;
                m_dragFrom = point;
                // Only a left-button drag opens a macro, so every Move until OnMouseUp becomes one
                // undo step.
                FluentMainForm.HistoryManager.BeginMacro();
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            m_mouse = e.Location;
            if (m_dragging || m_resizing)
            {
                var point = ToLabel(e.Location);
                // Truncates toward zero: a move of 2.7 applies 2, and m_dragFrom advances by 2 so
                // the 0.7 carries into the next move.
                int dx = (int)(point.X - m_dragFrom.X), dy = (int)(point.Y - m_dragFrom.Y);
                if (dx != 0 || dy != 0)
                {
                    if (m_resizing)
                        SelectedView.Resize(dx, dy);
                    else
                        SelectedView.Move(dx, dy);
                    m_dragFrom = new PointF(m_dragFrom.X + dx, m_dragFrom.Y + dy);
                }
            }
            // Repaints on every move so the crosshair follows the pointer.
            if (ShowCrosshair)
                Invalidate();
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (m_dragging)
            {
                m_dragging = false;
                // Balances the BeginMacro of OnMouseDown.
                FluentMainForm.HistoryManager.EndMacro();
            }
            if (m_resizing)
            {
                m_resizing = false;
                SelectedView.EndResize();
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            m_mouse = null;
            if (ShowCrosshair)
                Invalidate();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode == Keys.Delete && SelectedView != null)
            {
                var view = SelectedView;
                // Detach runs first, so the view is unselected and its item is unhooked from
                // history before ViewRemoved is raised.
                Detach(view);
                ViewRemoved?.Invoke(this, new LabelItemRemovedEventArgs(view.LabelItem));
            }
        }

        private void ViewOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Invalidate();
        }

        private void StickerModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Invalidate();
        }
    }
}
