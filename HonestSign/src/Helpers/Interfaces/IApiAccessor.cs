/*
 * Contract for sending API requests, together with the raw-bytes response type; requests are
 * created through MakeRequest and then sent by either call.
 */
using System;
using System.Threading.Tasks;

namespace HonestSign.Helpers.Interfaces
{
    public interface IApiAccessor
    {
        Uri BaseURI { get; }
        IApiRequest MakeRequest();
        Task<IApiResponse> DoRequestAsync(IApiRequest request);
        Task<IApiRawResponse> DoRequestRawAsync(IApiRequest request);
    }

    public interface IApiRawResponse
    {
        byte[] RawData { get; }
    }
}
