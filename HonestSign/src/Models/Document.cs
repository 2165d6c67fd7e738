/*
 * Carries a signed product document; the JsonProperty attributes map each property to the
 * snake_case field name it has in JSON.
 */
using Newtonsoft.Json;

namespace HonestSign.Models
{
    public class Document
    {
        [JsonProperty(PropertyName = "document_format")]
        public string DocumentFormat { get; set; }
        [JsonProperty(PropertyName = "product_document")]
        public string ProductDocument { get; set; }
        [JsonProperty(PropertyName = "signature")]
        public string Signature { get; set; }
        [JsonProperty(PropertyName = "type")]
        public string Type { get; set; }
    }

}
