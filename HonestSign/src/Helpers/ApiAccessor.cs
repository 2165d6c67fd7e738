/*
 * Sends HTTP calls relative to a fixed base address and returns the reply either as raw bytes or
 * parsed as JSON. A caller gets a blank request from MakeRequest, fills in its path, method, query
 * pairs, headers and body, and passes it to DoRequestAsync. DoRequestAsync hands the transport
 * work to DoRequestRawAsync and then parses the bytes. Each instance carries an optional
 * Authorization value fixed at construction, plus a cookie string that every response overwrites
 * and the next request sends, so calls made through one instance share a session.
 */
using HonestSign.Helpers.Interfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace HonestSign.Helpers
{
    public class ApiAccessor : IApiAccessor
    {
        public Uri BaseURI { get; }

        /// <summary>
        /// Sent verbatim as the Authorization header on every request; it stays null when the
        /// single-argument constructor is used, and then no such header is added.
        /// </summary>
        private readonly string m_authToken;
        /// <summary>
        /// Raw Set-Cookie value of the most recent response, replayed as the Cookie header of the
        /// next request; null until a response sets it.
        /// </summary>
        private string m_cookies;
        /// <summary>
        /// Guards m_cookies, because concurrent calls on one instance read and write it from
        /// different continuations.
        /// </summary>
        private readonly object m_cookiesLock = new object();

        public ApiAccessor(Uri baseUri)
        {
            this.BaseURI = baseUri ?? throw new ArgumentNullException("baseUri is null");
        }

        public ApiAccessor(Uri baseUri, string authToken) : this(baseUri)
        {
            // Rejects an empty token as well as null, so a non-null m_authToken is never empty.
            if (String.IsNullOrEmpty(authToken))
            {
                throw new ArgumentException("authToken is null or empty");
            }

            this.m_authToken = authToken;
        }

        /// <summary>
        /// Делает запрос к api.
        /// </summary>
        /// <param name="request">Запрос.</param>
        /// <returns>Ответ конвертированный и десериализованный в Jobject.</returns>
        public async Task<IApiResponse> DoRequestAsync(IApiRequest request)
        {
            var rawResp = await DoRequestRawAsync(request);

            // response to json and return
            using (var stream = new MemoryStream(rawResp.RawData))
            using (var textReader = new StreamReader(stream, Encoding.UTF8))
            {                
                // Loads a JToken rather than a JObject, so a body holding an array or a bare value
                // also parses; the bytes are decoded as UTF-8.
                var response = await JToken.LoadAsync(new JsonTextReader(textReader));

                return new ApiResponse() { ResponceObject = response };
            }
        }

        /// <summary>
        /// Создает объект запроса
        /// </summary>
        /// <returns>Объект запроса</returns>
        public IApiRequest MakeRequest() => new ApiRequest();


        /// <summary>
        /// Делает запрос к api.
        /// </summary>
        /// <param name="request">Запрос.</param>
        /// <returns>Бинарный ответ.</returns>
        public async Task<IApiRawResponse> DoRequestRawAsync(IApiRequest request)
        {
            if (request is null)
            {
                throw new ArgumentNullException("request is null");
            }

            // make url
            if (String.IsNullOrEmpty(request.Path))
            {
                throw new InvalidOperationException("Path can't be null or empty");
            }

            // UriBuilder keeps the scheme, host and port of BaseURI and replaces only its path;
            // any query already on BaseURI remains unless query parameters are added below.
            var baseUrlPath = (new UriBuilder(this.BaseURI) { Path = request.Path });

            var querystringBuilder = new StringBuilder();

            foreach (var param in request.QueryParameters)
            {
                // Key and value are percent-escaped separately and each pair ends in '&'; for {a:
                // "1", b: "x y"} this yields "a=1&b=x%20y&".
                querystringBuilder.Append(Uri.EscapeDataString(param.Key) + "=" + Uri.EscapeDataString(param.Value) + "&");
            }

            var queryString = querystringBuilder.ToString();

            // remove the last character
            if (!String.IsNullOrEmpty(queryString))
            {
                // Drops the trailing '&', giving "a=1&b=x%20y" in that example; with no parameters
                // this step and the Query assignment are skipped.
                queryString = queryString.Remove(queryString.Length - 1);
                baseUrlPath.Query = queryString;
            }

            var webRequest = (HttpWebRequest)HttpWebRequest.Create(baseUrlPath.Uri);
            // Requests without a body go out with an explicit zero length; the content branch
            // below overwrites this value.
            webRequest.ContentLength = 0;

            // seting up HttpWebRequest method
            switch (request.Method)
            {
                case ApiRequestMethod.GET:
                    webRequest.Method = "GET";
                    break;

                case ApiRequestMethod.POST:
                    webRequest.Method = "POST";
                    break;

                case ApiRequestMethod.DELETE:
                    webRequest.Method = "DELETE";
                    break;

                case ApiRequestMethod.PUT:
                    webRequest.Method = "PUT";
                    break;
                default:
                    throw new InvalidOperationException($"unknown ApiRequestMethod value {request.Method}");
            }


            if (this.m_authToken != null)
            {
                webRequest.Headers.Add("Authorization", this.m_authToken ?? "");
            }


            // making headers
            foreach (var header in request.Headers)
            {
                // Applied after Authorization and through the indexer, so a request header with
                // the same name replaces the earlier value.
                webRequest.Headers[header.Key] = header.Value;
            }

            // A new connection is opened per call, so session state between calls is carried by
            // the cookie string rather than by a reused connection.
            webRequest.KeepAlive = false;
            lock (this.m_cookiesLock)
            {
                if (m_cookies != null)
                {
                    webRequest.Headers.Add("Cookie", m_cookies);
                }
            }

            // making request content
            if (request.Content != null)
            {
                byte[] contentData;

                if (request.Content is JObject jobj)
                {
                    webRequest.ContentType = "application/json";
                    // Serialized without indentation.
                    contentData = Encoding.UTF8.GetBytes(jobj.ToString(Formatting.None));
                }
                else if (request.Content is string str)
                {
                    // No encoding happens here; the string's UTF-8 bytes are sent unchanged, and
                    // the header only labels them.
                    webRequest.ContentType = "application/base64";
                    contentData = Encoding.UTF8.GetBytes(str);
                }
                else
                {
                    // Any other content type fails here, before anything is sent.
                    throw new InvalidDataException("Неверный тип Content");
                }

                // The length has to be set before GetRequestStreamAsync opens the body stream.
                webRequest.ContentLength = contentData.Length;

                using (var stream = await webRequest.GetRequestStreamAsync())
                {
                    await stream.WriteAsync(contentData, 0, contentData.Length);
                }
            }

            // geting response and parsing it 
            using (var webResponse = (HttpWebResponse)(await webRequest.GetResponseAsync()))
            {
                lock (this.m_cookiesLock)
                {
                    // Overwritten on every response, so a response without Set-Cookie clears the
                    // stored value; when GetResponseAsync throws, as HttpWebRequest does for error
                    // status codes, this line is not reached and the previous cookies are kept.
                    m_cookies = webResponse.Headers["Set-Cookie"];
                }

                using (var stream = webResponse.GetResponseStream())
                {
                    // case 1: no knowen content length
                    if (webResponse.ContentLength == -1)
                    {
                        // Length unknown: reads 1024-byte pieces until a read returns nothing,
                        // copying only the bytes actually read from each piece.
                        var resp = new List<byte>();
                        while (stream.CanRead)
                        {
                            var respChunk = new byte[1024];

                            int readed = await stream.ReadAsync(respChunk, 0, respChunk.Length);
                            if (readed <= 0)
                            {
                                break;
                            }

                            resp.AddRange(respChunk.Take(readed));
                        }

                        return new ApiRawResponse() { RawData = resp.AsEnumerable().ToArray() };
                    }

                    // case 2
                    var resp2 = new byte[webResponse.ContentLength];
                    // Length known: fills a buffer of exactly ContentLength bytes, asking each
                    // read only for the bytes still missing; the loop also stops if the stream
                    // ends first.
                    int totalReaded = 0;
                    while (totalReaded != resp2.Length)
                    {
                        var readed = await stream.ReadAsync(resp2, totalReaded, resp2.Length - totalReaded);
                        if (readed <= 0)
                        {
                            break;
                        }
                        totalReaded += readed;
                    }

                    return new ApiRawResponse() { RawData = resp2 };
                }


            }
        }
    }
}
