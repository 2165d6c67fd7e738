/*
 * Contract for a response that exposes its parsed JSON body.
 */
using Newtonsoft.Json.Linq;

namespace HonestSign.Helpers.Interfaces
{
    public interface IApiResponse
    {
        JToken ResponceObject { get; }
    }
}
