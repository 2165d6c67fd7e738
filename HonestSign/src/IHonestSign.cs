using System.Threading.Tasks;
using Newtonsoft.Json;

namespace HonestSign
{
    /// <summary>
    ///     Статус заказа, сохраняется в бинарном файле.
    /// </summary>
    public enum OrderStatus
    {
        /// <summary>
        /// Statuses are stored in the binary file by numeric value, so reordering or inserting
        /// members changes the meaning of saved orders.
        /// </summary>
        InProcessing, // В обработке
        Rejected, // Отказано
        Ready, // Готов
        Completed, // Выполнен
        Created, // Создан
        Sent, // Отправлен
        Received, // КМ получены
        Error, // Ошибка
    }

    // Product group (код номенклатурной группы)
    public enum ProductGroup
    {
        /// <summary>
        /// The numeric value is sent as the product group code, so it must not be renumbered.
        /// </summary>
        milk = 8
    }

    // Serial number type
    public enum SerialNumberType
    {
        SELF_MADE = 0, // самостоятельно [SELF_MADE]
        OPERATOR = 1 // Оператор [OPERATOR]
    }

    internal interface IHonestSign
    {
        Task<UUIDAndDataResponse> GetUUIDAndDataAsync();
        Task<string> GetTokenAsync(UUIDAndDataResponse uUIDAndDataResponse);
        Task<MarkingCodesOrderResponse> CreateAnOrderForTheIssueOfMarkingCodesAsync(string token,
            MarkingCodesOrderReques orderForTheIssueOfMarkingCodesReques);
        /// <summary>
        /// The token from GetTokenAsync is required for both order creation and code retrieval.
        /// </summary>
        Task<MarkingCodesFromOrderResponse> GetMarkingCodesFromTheOrderAsync(string orderId, int quantity, string token, string gtin);
    }
}
