namespace Common.Label
{    
    /// <summary>
    /// Serialized under the "Image" element.
    /// </summary>
    [DrawingType(Name = "Image")]
    public class ImageLabelItem : LabelItem
    {
        public ImageLabelItem()
        {
        }

        protected override string ElementName
        {
            get { return "Image"; }
        }

        /// <summary>
        /// Путь до файла картинки
        /// </summary>
        [DrawingProperty(TargetProperty = "FileName")]
        public string ImageFileName { get; set; }

        /// <summary>
        /// В кодировке base64 картинка
        /// </summary>
        public string ImageBase64 { get; set; }
    }
}
