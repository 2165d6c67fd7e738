using HonestSign.Models;
using System;

namespace HonestSign
{
    /// <summary>
    /// Сериализуемый класс с настройками.
    /// </summary>
    [Serializable]
    public class Settings
    {
        /// <summary>
        /// Identifiers and token are kept as plain strings and are stored along with the other
        /// settings.
        /// </summary>
        public string OMSId { get; set; }
        public string ConnIdentifier { get; set; }
        /// <summary>
        /// Сертификат
        /// </summary>
        public string Certificate { get; set; }
        /// <summary>
        /// Тестовый сервер
        /// </summary>
        public bool IsSandbox { get; set; }        
        /// <summary>
        /// TokenCreateDateTime records when this value was obtained.
        /// </summary>
        public string Token { get; set; }
        /// <summary>
        /// Дата создания Token
        /// </summary>
        public DateTime TokenCreateDateTime { get; set; }
        /// <summary>
        /// Выбранная ранее товарная группа
        /// </summary>
        public ProductGroupItem ProductGroup { get; set; }
        /// <summary>
        /// Address of one server serving both the auth and the orders calls instead of the fixed hosts (empty: the fixed hosts)
        /// </summary>
        [field: System.Runtime.Serialization.OptionalField]
        public string Server { get; set; }
    }
}
