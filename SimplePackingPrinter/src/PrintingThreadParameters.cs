using Common.Label;

namespace SimplePackingPrinter
{
    /// <summary>
    /// What one run of the batch printing thread prints; RequiredLabels counts down as labels print.
    /// </summary>
    internal class PrintingThreadParameters
    {
        public LabelTemplate LabelTemplate { get; set; }
        public LabelTemplate LabelTemplateBox { get; set; }
        public LabelTemplate LabelTemplatePallet { get; set; }
        public int NumberOfCopies { get; set; }
        public int RequiredLabels { get; set; }
    }
}
