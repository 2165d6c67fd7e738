/*
 * Holds fixed look settings: a margin of 6 and a padding of 2 pixels, one font name, a black
 * background, a white foreground and a green focus colour. Only FontSize can be changed, and only
 * its setter raises PropertyChanged; every other value is read-only.
 */
using Intermec.Printer;
using System.ComponentModel;

namespace GuiLib
{
    public class Theme : INotifyPropertyChanged
    {
        /// <summary>
        /// Spacing in pixels between neighbouring controls and around layouts, used by the list,
        /// pager and message box layout code.
        /// </summary>
        const int m_margin = 6;
        const int m_padding = 2;

        const string m_fontName = "Andale Mono Bold";

        Color m_background = new Color(0, 0, 0);
        Color m_foreground = new Color(255, 255, 255);
        Color m_focused = new Color(0, 255, 0);

        int m_fontSize = 18;

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        public int Margin
        {
            get
            {
                return m_margin;
            }
        }

        public int Padding
        {
            get
            {
                return m_padding;
            }
        }

        public Color Foreground
        {
            get
            {
                return m_foreground;
            }
        }

        public Color Background
        {
            get
            {
                return m_background;
            }
        }

        public Color Focused
        {
            get
            {
                return m_focused;
            }
        }

        public string FontName
        {
            get
            {
                return m_fontName;
            }
        }

        public int FontSize
        {
            get
            {
                return m_fontSize;
            }
            // Raises the change even when the new size equals the old one.
            set
            {
                m_fontSize = value;
                OnPropertyChanged("FontSize");
            }
        }
    }
}
