/*
 * Shows a text-box label item in the sticker editor and draws it, and passes the formula, font,
 * font height and box size properties straight through to the item for the property grid. Drawing
 * keeps one font until the item's font name or height changes. It scales the graphics by the
 * item's magnification and draws the item's value inside the box. A drag resize calls BeginResize,
 * then Resize for each step, then EndResize, and the macro those calls open and close puts the
 * steps together in the editor's history.
 */
using DevExpress.Utils;
using DevExpress.XtraBars;
using Common.Label;
using BSLogs;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;
using DevExpress.XtraEditors;
using Common;
using SimplePacking.Fonts;

namespace SimplePacking.Label.Sticker.Views.Texts
{
  public class TextBoxLabelItemView : BaseView
  {
    private static readonly FontsService mS_fonts = new FontsService();
    /// <summary>
    /// The cached font and the name and height it was made from; DrawContent compares them with the
    /// item's to decide when to rebuild the font.
    /// </summary>
    private Pen m_pen;
    private Font m_font;
    private int m_fontHeight;
    private string m_fontName = string.Empty;
    private int m_boxHeight = -1;
    private int m_boxWidth = -1;
    private int m_boxLineWidth = -1;

    private readonly TextBoxLabelItem m_item;

    public TextBoxLabelItemView(Project project, TextBoxLabelItem textBoxLabelItem) : base(project, textBoxLabelItem)
    {
      m_item = textBoxLabelItem;
    }

    [System.ComponentModel.Category("Текст"), System.ComponentModel.DisplayName("Формула"), System.ComponentModel.Editor(typeof(SimplePacking.Formula.FormulaUIEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public string Formula
    {
      get => m_item.Formula;
      set => m_item.Formula = value;
    }

    [System.ComponentModel.Category("Текст"), System.ComponentModel.DisplayName("Шрифт"), System.ComponentModel.TypeConverter(typeof(TextLabelItem.Fonts))]
    public string FontName
    {
      get => m_item.FontName;
      set => m_item.FontName = value;
    }

    [System.ComponentModel.Category("Текст"), System.ComponentModel.DisplayName("Высота шрифта, пт")]
    public int FontHeight
    {
      get => m_item.Height;
      set => m_item.Height = value;
    }

    [System.ComponentModel.Category("Текст"), UnitDisplayName("Ширина блока"), System.ComponentModel.TypeConverter(typeof(PointToUnitTypeConverterX))]
    public int BoxWidth
    {
      get => m_item.BoxWidth;
      // The width never goes below MinWidth, so Resize's width change is also clamped here: 12
      // with dx -5 gives 7, stored as 10.
      set => m_item.BoxWidth = Math.Max(value, MinWidth);
    }

    [System.ComponentModel.Category("Текст"), UnitDisplayName("Высота блока"), System.ComponentModel.TypeConverter(typeof(PointToUnitTypeConverterY))]
    public int BoxHeight
    {
      get => m_item.BoxHeight;
      set => m_item.BoxHeight = value;
    }

    protected override Size ContentSize => new Size(m_item.BoxWidth, m_item.BoxHeight);

    public override void Resize(int dx, int dy)
    {
      BoxWidth += dx;
      // Height has no floor in its setter, so Resize keeps it at least 1 itself.
      BoxHeight = Math.Max(1, BoxHeight + dy);
    }

    /// <summary>
    /// The formula's value, wrapped at spaces inside the box, in the item's font; the font height
    /// is in points.
    /// </summary>
    protected override void DrawContent(Graphics g)
    {
      // The old font is disposed before it is replaced, so each rebuild leaves only one live font.
      if (m_font == null || m_fontName != m_item.FontName || m_fontHeight != m_item.Height)
      {
        m_font?.Dispose();
        m_fontName = m_item.FontName;
        m_fontHeight = m_item.Height;
        // The height is in points at the printer's resolution; the font maker's size is in points at g's.
        m_font = mS_fonts.MakeFont(m_fontName, m_fontHeight * Utils.GetDpiY() / g.DpiY);
      }
      // The saved state is restored after drawing, so the magnification scale does not reach later
      // drawing on g.
      var state = g.Save();
      g.ScaleTransform(m_item.WidthMagnification, m_item.HeightMagnification);
      // The box is divided by the magnification so that scaling brings it back to the real size:
      // width 100 at magnification 2 becomes 50, which is drawn as 100.
      g.DrawString(m_item.Value, m_font, mS_brush, new RectangleF(0, 0, m_item.BoxWidth / (float)m_item.WidthMagnification, m_item.BoxHeight / (float)m_item.HeightMagnification));
      g.Restore(state);
    }

    public override void BeginResize()
    {
      // The macro opened here stays open until EndResize closes it.
      FluentMainForm.HistoryManager.BeginMacro();
      m_sizeBindings.ForEach(x =>
      {
        x.Block = true;
      });
    }

    public override void EndResize()
    {
      // Bindings are unblocked before they are refreshed.
      m_sizeBindings.ForEach(x =>
      {
        x.Block = false;
      });
      m_sizeBindings.ForEach(x =>
      {
        x.RefreshSource();
      });
      FluentMainForm.HistoryManager.EndMacro();
    }

    [System.ComponentModel.Browsable(false)]
    public int MinWidth
    {
      get
      {
        return 10;
      }
    }

    public List<string> SplitIntoLines(string inputString, int maxLengthString)
    {
      List<string> lst = new List<string>();
      if (String.IsNullOrEmpty(inputString))
      {
        lst.Add(String.Empty);
        return lst;
      }
      string[] words = inputString.Split(new char[] { ' ' });
      int i = 0;
      var stringBld = new System.Text.StringBuilder();
      do
      {
        // Greedy wrap that counts one trailing space per word. With "ab cd ef" and max 6 this
        // gives "ab cd \r\n" and "ef \r\n". A word longer than the maximum stays whole on its
        // line.
        if ((stringBld.Length + words[i].Length + 1) > maxLengthString)
        {
          lst.Add(stringBld.ToString() + "\r\n");
          stringBld.Remove(0, stringBld.Length);
        }
        stringBld.Append(words[i]);
        stringBld.Append(" ");
        i++;
      }
      while (i != words.Length);

      lst.Add(stringBld.ToString() + "\r\n");
      return lst;
    }
    /// <summary>
    /// Shared black brush that every view uses for its text.
    /// </summary>
    private static readonly Brush mS_brush = new SolidBrush(Color.Black);
    private readonly List<TwoWayPropertyBinding> m_sizeBindings = new List<TwoWayPropertyBinding>();
    public static void ChangeScales()
    {
    }
  }
}
