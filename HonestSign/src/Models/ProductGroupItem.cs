/*
 * Describes a product group by its API name, its numeric API value, its display text and its
 * marking-code template number. ToString shows the display text, and equality compares the
 * API-facing fields.
 */
using System;

namespace HonestSign.Models
{
    [Serializable()]
    public class ProductGroupItem
    {
        public string ApiName { get; private set; }
        public int ApiValue { get; private set; }
        public string FrendlyName { get; private set; }
        public int TemplateOfMarkingCodes { get; private set; }
        /// <summary>
        /// Конструктор класса
        /// </summary>
        /// <param name="apiName">Наименование группы товаров</param>
        /// <param name="apiValue">Значение для передачи в API</param>
        /// <param name="frendlyName">что выводится в комбобоксе</param>
        /// <param name="templateOfMarkingCodes">Шаблон маркировки</param>
        public ProductGroupItem(string apiName, int apiValue, string frendlyName, int templateOfMarkingCodes)
        {
            ApiName = apiName;
            ApiValue = apiValue;
            FrendlyName = frendlyName;
            TemplateOfMarkingCodes = templateOfMarkingCodes;
        }

        public override string ToString()
        {
            return FrendlyName;
        }

        /// <summary>
        /// FrendlyName is left out of the comparison, so two items that differ only in display text
        /// are equal. Because 'is' accepts derived types, an instance of a subclass can also equal
        /// a base instance.
        /// </summary>
        public override bool Equals(object obj)
        {
            if(obj is ProductGroupItem)
            {
                ProductGroupItem item = (ProductGroupItem)obj;
                return 
                    item.ApiName == this.ApiName &&
                    item.ApiValue == this.ApiValue &&
                    item.TemplateOfMarkingCodes == this.TemplateOfMarkingCodes;
            }
            return false;
        }
    }
}
