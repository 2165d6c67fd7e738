/*
 * Draws a ruler on a user control, horizontally or vertically, with ticks in inches or millimetres
 * that run in both directions from a movable zero point. Changing the mode, orientation or scale
 * goes through UpdateVariables, which works out how many pixels lie between small ticks; every
 * setter that changes a value then calls Invalidate. OnPaint chooses the drawing routine by
 * orientation. Each routine fills the background, then walks forward from the zero point to the
 * far edge and backward from it to the near edge, drawing a tick at every step.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SimplePacking.Label.Sticker
{
   public class Ruler : UserControl
   {
      /// <summary>
      /// The constructor calls UpdateVariables, which replaces this text with the unit text for the
      /// current mode.
      /// </summary>
      private string m_unitStr = "пикс.";
      private Modes m_mode = Modes.Inches;
      /// <summary>
      /// Multiplies the pixel spacing between ticks, so 2 draws every tick twice as far apart.
      /// </summary>
      private float m_scaleVal = 1f;
      /// <summary>
      /// How much the ruler value grows per small tick, in the current unit: 0.1 for inches, 1 for
      /// millimetres.
      /// </summary>
      private float m_step = 10;
      /// <summary>
      /// Pixel distance between neighbouring small ticks. It is set only by UpdateVariables.
      /// </summary>
      private float m_smallStepPx = 10;
      private Orientations m_orientation = Orientations.Horizontal;

      /// <summary>
      /// These brushes and pens are static, so every ruler instance shares them.
      /// </summary>
      private static readonly Pen DashPen = new Pen(Color.Black, 2);
      private static readonly SolidBrush TextBrush = new SolidBrush(Color.Black);
      private static readonly SolidBrush BackColorBrush = new SolidBrush(Color.LemonChiffon);
      private static readonly Pen BorderPen = new Pen(Color.Black, 1);
      /// <summary>
      /// Every fifth tick is drawn at medium length, and every tenth is drawn long and gets a
      /// label.
      /// </summary>
      private const int HalfStepCount = 5;
      private const int BigStepCount = 10;
      /// <summary>
      /// The pixel position where value zero is drawn. Ticks extend from it toward both edges.
      /// </summary>
      private float m_startY;
      private float m_startX;

      public enum Modes
      {
         Inches = 1,
         Millimetres = 3,
      }

      public enum Orientations
      {
         Horizontal = 1,
         Vertical = 2
      }

      public Ruler()
      {
         // Step, spacing and unit follow the starting mode, as they follow each mode set later.
         UpdateVariables();
      }

      private bool m_showUnits;

      public bool ShowUnits
      {
         get => m_showUnits;
         set
         {
            if (m_showUnits == value)
            {
               return;
            }
            m_showUnits = value;
            Invalidate();
         }
      }

      public Orientations Orientation
      {
         get => m_orientation;
         set
         {
            if (m_orientation == value)
            {
               return;
            }

            m_orientation = value;
            UpdateVariables();
            Invalidate();
         }
      }

      public Modes Mode
      {
         get => m_mode;
         set
         {
            if (m_mode == value)
            {
               return;
            }

            m_mode = value;
            UpdateVariables();
            Invalidate();
         }
      }

      /// <summary>
      /// Works out the step and pixel spacing from the mode, the scale and the DPI of the axis that
      /// the orientation selects. Each setter that changes mode, orientation, scale or start calls
      /// it before repainting.
      /// </summary>
      private void UpdateVariables()
      {
         using (CreateGraphics())
         {
            switch (m_mode)
            {
               case Modes.Inches:
                  m_step = 0.1f;
                  // For example, at 96 DPI and scale 1 this gives 0.1 × 1 × 96 = 9.6 px per tick,
                  // so a labelled tick falls every 96 px, once per inch.
                  m_smallStepPx =
                      m_step
                      * m_scaleVal
                      * (Orientation == Orientations.Horizontal ? Utils.GetDpiX() : Utils.GetDpiY());
                  m_unitStr = "дюйм";
                  break;
               case Modes.Millimetres:
                  m_step = 1f;
                  // Dividing by 25.4 turns pixels per inch into pixels per millimetre, so 96 DPI
                  // gives about 3.78 px per tick.
                  m_smallStepPx =
                      m_step
                      * m_scaleVal
                      * (Orientation == Orientations.Horizontal ? Utils.GetDpiX() : Utils.GetDpiY())
                      / 25.4f;
                  m_unitStr = "мм";
                  break;
               default:
                  // A Modes value outside the two declared ones is rejected here.
                  throw new ArgumentOutOfRangeException();
            }
         }
      }

      public float ScaleVal
      {
         get => m_scaleVal;
         set
         {
            // Only a real change rebuilds the spacing and repaints.
            if (Math.Abs(m_scaleVal - value) < float.Epsilon)
            {
               return;
            }

            m_scaleVal = value;
            UpdateVariables();
            Invalidate();
         }
      }

      public float StartY
      {
         get => m_startY;
         set
         {
            if (Math.Abs(m_startY - value) < float.Epsilon)
            {
               return;
            }

            m_startY = value;
            UpdateVariables();
            Invalidate();
         }
      }

      public float StartX
      {
         get => m_startX;
         set
         {
            if (Math.Abs(m_startX - value) < float.Epsilon)
            {
               return;
            }

            m_startX = value;
            UpdateVariables();
            Invalidate();
         }
      }

      protected override void OnLoad(EventArgs e)
      {
         base.OnLoad(e);

         // Double buffering keeps the ruler from flickering when it repaints after a property
         // change.
         DoubleBuffered = true;
      }

      protected override void OnPaint(PaintEventArgs e)
      {
         base.OnPaint(e);

         // An orientation value outside the enum draws nothing beyond the base painting.
         switch (this.Orientation)
         {
            case Orientations.Horizontal:
               DrawHorizontalRuler(e.Graphics);
               break;
            case Orientations.Vertical:
               DrawVerticalRuler(e.Graphics);
               break;
         }
      }

      private void DrawVerticalRuler(Graphics graphics)
      {
         // Width and height are reduced by one so that the right and bottom border lines stay
         // inside the control.
         var rc = new Rectangle(0, 0, this.Width - 1, this.Height - 1);
         graphics.FillRectangle(BackColorBrush, rc);
         graphics.DrawRectangle(BorderPen, rc);

         var i = 0;
         var val = 0f;

         var y = this.StartY;

         // The forward pass starts at the zero point with tick index 0 and ends at the bottom
         // edge.
         while (y < this.Height)
         {
            float len;
            // Index 0 and every multiple of 10 get a long tick. Other multiples of 5 get a medium
            // tick, and the rest get a short one.
            if ((i % BigStepCount) == 0)
            {
               len = this.Width * 0.8f;
            }
            else if ((i % HalfStepCount) == 0)
            {
               len = this.Width * 0.4f;
            }
            else
            {
               len = this.Width * 0.2f;
            }
            graphics.DrawLine(DashPen, 0, y, len, y);
            if ((i % BigStepCount) == 0)
            {
               // N0 rounds to a whole number, so a float sum such as ten 0.1 steps (about
               // 1.0000001) still prints as "1".
               var valStr = m_showUnits ? $"{val.ToString("N0")} {m_unitStr}" : val.ToString("N0");
               var sz = graphics.MeasureString(valStr, Font);
               // The label is right-aligned against the control edge and placed just below its
               // tick.
               graphics.DrawString(valStr, Font, TextBrush, new PointF(this.Width - sz.Width - 1, y + 1));
            }

            y += m_smallStepPx;
            i++;
            val += m_step;
         }

         // The backward pass starts one step before zero with index −1. In C#, a remainder keeps
         // the sign of the dividend, so −10 % 10 is 0 and index −10 gets a long tick labelled −1
         // inch or −10 mm.
         val = -m_step;
         i = -1;
         y = this.StartY - m_smallStepPx;
         // The loop stops before y reaches 0, so no tick is drawn on the top border line.
         while (y > 0)
         {
            float len;
            if ((i % BigStepCount) == 0)
            {
               len = this.Width * 0.8f;
            }
            else if ((i % HalfStepCount) == 0)
            {
               len = this.Width * 0.4f;
            }
            else
            {
               len = this.Width * 0.2f;
            }
            graphics.DrawLine(DashPen, 0, y, len, y);
            if ((i % BigStepCount) == 0)
            {
               var valStr = m_showUnits ? $"{val.ToString("N0")} {m_unitStr}" : val.ToString("N0");
               var sz = graphics.MeasureString(valStr, Font);
               graphics.DrawString(valStr, Font, TextBrush, new PointF(this.Width - sz.Width - 1, y + 1));
            }

            y -= m_smallStepPx;
            i--;
            val -= m_step;
         }
      }

      private void DrawHorizontalRuler(Graphics graphics)
      {
         var rc = new Rectangle(0, 0, this.Width - 1, this.Height - 1);
         graphics.FillRectangle(BackColorBrush, rc);
         graphics.DrawRectangle(BorderPen, rc);

         var i = 0;
         var val = 0f;

         // The same two passes as the vertical ruler, run along x: ticks hang down from the top
         // edge and their lengths are fractions of the height.
         var x = this.StartX;

         while (x < this.Width)
         {
            float len;
            if ((i % BigStepCount) == 0)
            {
               len = this.Height * 0.8f;
            }
            else if ((i % HalfStepCount) == 0)
            {
               len = this.Height * 0.4f;
            }
            else
            {
               len = this.Height * 0.2f;
            }
            graphics.DrawLine(DashPen, x, 0, x, len);
            if ((i % BigStepCount) == 0)
            {
               var valStr = m_showUnits ? $"{val.ToString("N0")} {m_unitStr}" : val.ToString("N0");
               var sz = graphics.MeasureString(valStr, Font);
               // The label sits just to the right of its tick, along the bottom edge.
               graphics.DrawString(valStr, Font, TextBrush, new PointF(x + 1, this.Height - sz.Height));
            }

            x += m_smallStepPx;
            i++;
            val += m_step;
         }

         // The backward pass toward the left edge uses negative indices, as in the vertical ruler.
         val = -m_step;
         i = -1;
         x = this.StartX - m_smallStepPx;
         while (x > 0)
         {
            float len;
            if ((i % BigStepCount) == 0)
            {
               len = this.Height * 0.8f;
            }
            else if ((i % HalfStepCount) == 0)
            {
               len = this.Height * 0.4f;
            }
            else
            {
               len = this.Height * 0.2f;
            }
            graphics.DrawLine(DashPen, x, 0, x, len);
            if ((i % BigStepCount) == 0)
            {
               var valStr = m_showUnits ? $"{val.ToString("N0")} {m_unitStr}" : val.ToString("N0");
               var sz = graphics.MeasureString(valStr, Font);
               graphics.DrawString(valStr, Font, TextBrush, new PointF(x + 1, this.Height - sz.Height));
            }

            x -= m_smallStepPx;
            i--;
            val -= m_step;
         }
      }
   }
}
