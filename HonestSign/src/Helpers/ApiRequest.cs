using HonestSign.Helpers.Interfaces;
using System.Collections.Generic;

namespace HonestSign.Helpers
{
    /// <summary>
    /// Fluent builder; each Set method returns the same instance so calls can be chained.
    /// </summary>
    public class ApiRequest : IApiRequest
    {
        public IDictionary<string, string> Headers { get; } = new Dictionary<string, string>();
        public IDictionary<string, string> QueryParameters { get; } = new Dictionary<string, string>();
        public string Path { get; set; }
        public ApiRequestMethod Method { get; set; }
        /// <summary>
        /// Must be a JObject, sent as JSON, or a string, sent as UTF-8 text; anything else makes
        /// the accessor throw.
        /// </summary>
        public object Content { get; set; }
        /// <summary>
        /// Установить контент запроса
        /// </summary>
        /// <param name="content">Контент должен быть либо JObject либо String</param>
        /// <returns></returns>
        public IApiRequest SetContent(object content)
        {
            Content = content;
            return this;
        }
        /// <summary>
        /// Добавляет новый загаловок
        /// </summary>
        /// <param name="key">Ключ</param>
        /// <param name="value">Значения</param>
        /// <returns></returns>
        public IApiRequest SetHeader(string key, string value)
        {
            // Setting the same key twice keeps only the last value.
            Headers[key] = value;
            return this;
        }
        /// <summary>
        /// Устанавливает метод для запроса
        /// </summary>
        /// <param name="method">Метод запроса</param>
        /// <returns></returns>
        public IApiRequest SetMethod(ApiRequestMethod method)
        {
            Method = method;
            return this;
        }
        /// <summary>
        /// Устанавливает параметры для строки запроса
        /// </summary>
        /// <param name="key">Ключ</param>
        /// <param name="value">Значения</param>
        /// <returns></returns>
        public IApiRequest SetParameter(string key, string value)
        {
            // Keys are unique; a repeated key replaces the earlier value instead of adding a
            // second parameter.
            QueryParameters[key] = value;
            return this;
        }
        /// <summary>
        /// Устанавливает путь для запроса
        /// </summary>
        /// <param name="path">Новый путь для адреса</param>
        /// <returns></returns>
        public IApiRequest SetPath(string path)
        {
            Path = path;
            return this;
        }
    }
}
