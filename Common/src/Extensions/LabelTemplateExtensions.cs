using System.Collections.Generic;
using Common.Label;

namespace Common.Extensions
{
    public static class LabelTemplateExtensions
    {
        /// <summary>
        /// Evaluates each formula item once: text and barcode items give their string Value, image
        /// items their bytes. An evaluation error is thrown to the caller.
        /// </summary>
        public static IDictionary<LabelItem, object> CalculateLabelItemValues(this LabelTemplate labelTemplate)
        {
            var values = new Dictionary<LabelItem, object>();
            foreach (var item in labelTemplate.Items)
            {
                if (item is DynamicLabelItem dynamicItem)
                    values[item] = dynamicItem.Value;
                else if (item is DynamicLabelItemEx dynamicItemEx)
                    values[item] = dynamicItemEx.Value;
            }

            return values;
        }

        /// <summary>
        /// Templates are named "productTypeId_portion", "_box" or "_container".
        /// </summary>
        public static bool IsBoxTemplate(this LabelTemplate labelTemplate)
        {
            return labelTemplate.Name != null && labelTemplate.Name.EndsWith("_box");
        }

        public static bool IsPalletTemplate(this LabelTemplate labelTemplate)
        {
            return labelTemplate.Name != null && labelTemplate.Name.EndsWith("_container");
        }
    }
}
