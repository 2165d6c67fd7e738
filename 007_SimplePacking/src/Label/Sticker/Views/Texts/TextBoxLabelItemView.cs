using DevExpress.Utils;
using DevExpress.XtraBars;
using Common.Label;
using Common.Label.Code.Orientation;
using Common.Label.DSMarker;
using BSLogs;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;
using DevExpress.XtraEditors;
using HonestSign.Helpers.GoodsCodesParsers;
using Common;

namespace SimplePacking.Label.Sticker.Views.Texts
{
  public class TextBoxLabelItemView
  {
    private Pen m_pen;
    private Font m_font;
    private int m_fontHeight;
    private string m_fontName = string.Empty;
    private int m_boxHeight = -1;
    private int m_boxWidth = -1;
    private int m_boxLineWidth = -1;

    public TextBoxLabelItemView(Project project, TextBoxLabelItem textBoxLabelItem)
    {
    }

    public void BeginResize()
    {
      FluentMainForm.HistoryManager.BeginMacro();
      m_sizeBindings.ForEach(x =>
      {
        x.Block = true;
      });
    }

    public void EndResize()
    {
      m_sizeBindings.ForEach(x =>
      {
        x.Block = false;
      });
      // Bindings are unblocked before refreshing, and EndMacro comes last, so the refreshed sizes
      // fall into the same undo step.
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

    public List<string> IQSplitter(string inputString, int maxLengthString)
    {
      List<string> lst = new List<string>();
      // Null or empty input yields one empty line.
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
        // Counts the trailing space: with max 6, "ab cd ef" gives "ab cd \r\n" and "ef \r\n". A
        // word longer than max stays whole, and if it comes first an empty "\r\n" line is added
        // before it.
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
    private static readonly Brush mS_brush = new SolidBrush(Color.Black);
    private readonly List<TwoWayPropertyBinding> m_sizeBindings = new List<TwoWayPropertyBinding>();
    public static void ChangeScales()
    {
    }
  }
}
