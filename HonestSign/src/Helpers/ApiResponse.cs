/*
 * Holds a response body parsed into a Newtonsoft JSON token tree.
 */
using HonestSign.Helpers.Interfaces;
using Newtonsoft.Json.Linq;

namespace HonestSign.Helpers
{
    public class ApiResponse : IApiResponse
    {
        public JToken ResponceObject { get; set; }
    }
}
