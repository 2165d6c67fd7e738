/*
 * Holds the unparsed response body bytes produced by DoRequestRawAsync.
 */
using HonestSign.Helpers.Interfaces;

namespace HonestSign.Helpers
{
    public class ApiRawResponse : IApiRawResponse
    {
        public byte[] RawData { get; set; }
    }
}
