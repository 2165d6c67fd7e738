/*
 * Defines the request-builder contract, whose setters return the request for chaining, the four
 * supported HTTP methods, and a SetCondition helper.
 */
using System;
using System.Collections.Generic;

namespace HonestSign.Helpers.Interfaces
{
    public static class IApiRequestExtensions
    {
        public static IApiRequest SetCondition(this IApiRequest request, string var, string oprtr, string value)
        {
            // Stores the whole condition as a parameter key with an empty value, so ("price", ">",
            // "10") is sent as the query pair "price%3E10=" after escaping.
            return request.SetParameter(var + oprtr + value, String.Empty);
        }
    }

    public enum ApiRequestMethod
    {
        GET,
        POST,
        PUT,
        DELETE
    }

    public interface IApiRequest
    {
        IDictionary<string, string> Headers { get; }
        IDictionary<string, string> QueryParameters { get; }
        string Path { get; }
        ApiRequestMethod Method { get; }
        object Content { get; }

        IApiRequest SetMethod(ApiRequestMethod method);
        IApiRequest SetParameter(string key, string value);
        IApiRequest SetHeader(string key, string value);
        IApiRequest SetPath(string path);
        IApiRequest SetContent(object content);
    }
}
