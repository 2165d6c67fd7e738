using System;
using System.ComponentModel;
using Common.Label;

namespace SimplePacking.Label.Sticker
{
    /// <summary>
    /// The label's own settings shown in the property grid while no item is selected: its size in
    /// millimetres (kept in the template's Width and Height, in printer dots: 8 per mm at 203 dpi,
    /// 12 at 300, as Project sizes them) and the direction the sticker shows it in. A model made
    /// without a template keeps the size itself.
    /// </summary>
    public class StickerModel : INotifyPropertyChanged
    {
        private static readonly string[] mS_directions = { "0", "90", "180", "270" };
        private readonly LabelTemplate m_template;
        private int m_widthMM;
        private int m_heightMM;
        private string m_direction;

        public StickerModel(int widthMM, int heightMM, int direction, LabelTemplate template)
        {
            m_template = template;
            m_widthMM = widthMM;
            m_heightMM = heightMM;
            m_direction = direction.ToString();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private static int DotsPerMM => (int)Math.Round(Utils.GetDpiX() / 25.4f);

        [Category("Этикетка"), DisplayName("Ширина, мм")]
        public int WidthMM
        {
            get => m_template != null ? m_template.Width / DotsPerMM : m_widthMM;
            set => SetLabelWidth(value);
        }

        [Category("Этикетка"), DisplayName("Высота, мм")]
        public int HeightMM
        {
            get => m_template != null ? m_template.Height / DotsPerMM : m_heightMM;
            set => SetLabelHeight(value);
        }

        /// <summary>
        /// Angle in degrees, one of 0, 90, 180, 270, the sticker turns the label by.
        /// </summary>
        [Category("Этикетка"), DisplayName("Поворот"), TypeConverter(typeof(DirectionConverter))]
        public string DirectionString
        {
            get => m_direction;
            set
            {
                if (Array.IndexOf(mS_directions, value) < 0)
                    throw new ArgumentException(string.Format("value {0} is not possible value for Direction", value));
                m_direction = value;
                OnPropertyChanged(nameof(DirectionString));
            }
        }

        public void SetLabelWidth(decimal widthMM)
        {
            if (m_template != null)
                m_template.Width = (int)widthMM * DotsPerMM;
            else
                m_widthMM = (int)widthMM;
            OnPropertyChanged(nameof(WidthMM));
        }

        public void SetLabelHeight(decimal heightMM)
        {
            if (m_template != null)
                m_template.Height = (int)heightMM * DotsPerMM;
            else
                m_heightMM = (int)heightMM;
            OnPropertyChanged(nameof(HeightMM));
        }

        internal void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        private class DirectionConverter : StringConverter
        {
            public override bool GetStandardValuesSupported(ITypeDescriptorContext context) => true;

            public override bool GetStandardValuesExclusive(ITypeDescriptorContext context) => true;

            public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context) => new StandardValuesCollection(mS_directions);
        }
    }
}
