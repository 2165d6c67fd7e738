/*
 * Image label element that allows an empty formula; its added properties are plain auto-properties
 * that raise no change events.
 */
namespace Common.Label
{
	[DrawingType(Name = "Image")]
	public class ImageLabelItem : DynamicLabelItemEx
	{
		protected override string ElementName => "Image";

		protected override bool AllowEmptyExpression => true;

		public bool IsSvgSymbol { get; set; }

		[DrawingProperty(TargetProperty = "FileName")]
		public string ImageFileName { get; set; }

		public string ImageBase64 { get; set; }

		public int Width { get; set; }

		public int Height { get; set; }
	}
}
