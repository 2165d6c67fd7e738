/*
 * Declares the data shapes for ordering marking codes and for the orders shown to the user. The
 * request classes use lowercase property names as they stand, which are the names a default JSON
 * serializer would emit. MarkingCodesOrderReques holds a product group, a list of products and
 * string attributes, and each OrderProduct names a GTIN, a quantity, a serial number type, a
 * template and a code type. MarkingCodesOrderResponse and UUIDAndDataResponse hold reply fields.
 * MarkingCodesOrder is the display record, whose column captions come from DisplayName attributes.
 */
using HonestSign.Models;
using System;
using System.Collections.Generic;

namespace HonestSign
{
    public class MarkingCodesOrderReques
    {
        public string productGroup { get; set; }
        public List<OrderProduct> products { get; set; }
        public Dictionary<string, string> attributes { get; set; }
    }

    public class OrderProduct
    {
        public string gtin { get; set; }
        public int quantity { get; set; }
        public string serialNumberType { get; set; }
        public int templateId { get; set; }
        public string cisType { get; set; }
    }

    public class MarkingCodesOrderResponse
    {
        public string OmsId { get; set; }
        public string OrderId { get; set; }
        public long ExpectedCompleteTimestamp { get; set; }
    }

    public class UUIDAndDataResponse
    {
        public string uuid { get; set; }
        public string data { get; set; }
    }
}

namespace HonestSign.Models
{
    [Serializable()]
    public class MarkingCodesOrder
    {
        [System.ComponentModel.DisplayName("ID")]
        public string OrderId { get; set; }
        [System.ComponentModel.DisplayName("Номенклатура")]
        public string Product { get; set; }
        [System.ComponentModel.DisplayName("GTIN")]
        public string GTIN { get; set; }
        [System.ComponentModel.DisplayName("Кол-во в заказа, шт.")]
        public int Qty { get; set; }
        /// <summary>
        /// Captioned as the time the order was formed.
        /// </summary>
        [System.ComponentModel.DisplayName("Сформирован")]
        public DateTime DateTime1 { get; set; }
        [System.ComponentModel.DisplayName("Статус заказа")]
        public OrderStatus Status { get; set; }
        /// <summary>
        /// Captioned as the time the order will be ready.
        /// </summary>
        [System.ComponentModel.DisplayName("Будет готов")]
        public DateTime DateTime2 { get; set; }
        [System.ComponentModel.DisplayName("КМ")]
        public List<string> Codes { get; set; }
    }

    /// <summary>
    /// Pairs the status string used by the API with the text shown to users.
    /// </summary>
    [Serializable]
    public class OrderStatus
    {
        public string ApiName { get; private set; }
        public string FrendlyName { get; private set; }
        public OrderStatus(string apiName, string frendlyName)
        {
            ApiName = apiName;
            FrendlyName = frendlyName;
        }
        /// <summary>
        /// Returns the friendly text, so list and grid controls display it instead of the API
        /// value.
        /// </summary>
        public override string ToString()
        {
            return FrendlyName;
        }
    }
}
