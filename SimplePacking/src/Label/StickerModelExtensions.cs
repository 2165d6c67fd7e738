using System.Runtime.CompilerServices;
using Common.Label;
using SimplePacking.Label.Sticker;

namespace Common.Extensions
{
    /// <summary>
    /// LabelTemplate.StickerModel: the designer's model of a template, made on first use and kept
    /// for as long as the template lives. It lives here because Common does not know the designer.
    /// </summary>
    public static class StickerModelExtensions
    {
        private static readonly ConditionalWeakTable<LabelTemplate, StickerModel> mS_models = new ConditionalWeakTable<LabelTemplate, StickerModel>();

        extension(LabelTemplate labelTemplate)
        {
            public StickerModel StickerModel => mS_models.GetValue(labelTemplate, t => new StickerModel(t.Width, t.Height, 0, t));
        }
    }
}
