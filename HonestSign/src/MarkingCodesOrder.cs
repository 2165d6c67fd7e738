using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using Newtonsoft.Json;

namespace HonestSign
{
    /// <summary>
    ///     Используется для обработки событий в ComboBox,
    ///     в коде формы(UsingGetMarkingCodesFromTheOrder.cs)
    /// </summary>
    public class GtinComboBoxItem
    {
        public string Name { get; private set; }
        public string GTIN { get; private set; }

        public GtinComboBoxItem(string name, string gtin)
        {
            Name = name;
            GTIN = gtin;
        }

        /// <summary>
        /// The combo box displays this text, so changing the format changes what the user sees in
        /// the list.
        /// </summary>
        public override string ToString()
        {
            return $"{Name} - {GTIN}";
        }
    }

    /// <summary>
    ///     Используется для сериализации объекта-заказа(orderIdList) в бинарный файл.
    /// </summary>
    [Serializable]
    public class MarkingCodesOrder
    {
        public string OrderId { get; set; } // ID заказа
        public string Product { get; set; } // Наименование товара
        public string GTIN { get; set; } // GTIN
        /// <summary>
        /// Qty is the number of codes ordered and later passed as the quantity when fetching codes
        /// from the order.
        /// </summary>
        public int Qty { get; set; } // Количество ед. товара (равно количеству сгенерированных КМ)
        /// <summary>
        /// DateTime1 is set when the order is created and DateTime2 when its codes are fetched;
        /// they are not interchangeable.
        /// </summary>
        public DateTime DateTime1 { get; set; } // Дата и время создания заказа
        public OrderStatus Status { get; set; } // Статус заказа
        public DateTime DateTime2 { get; set; } // Дата и время получения КМ из заказа
    }
}
