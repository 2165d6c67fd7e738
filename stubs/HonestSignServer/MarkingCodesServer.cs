// Stands in for the marking-codes API servers HonestSign calls (the auth/true-API host and the orders host), both on one
// 127.0.0.1 port: hands out challenges and tokens for signatures that verify, keeps orders and issues their codes,
// accepts reports and documents and gives them a status. State lives as long as the server.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace HonestSignServer
{
    public class MarkingCodesServer : IDisposable
    {
        private const string SerialAlphabet = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz";

        private readonly HttpListener m_listener = new HttpListener();
        private readonly Dictionary<string, string> m_challenges = new Dictionary<string, string>();
        private readonly HashSet<string> m_tokens = new HashSet<string>();
        private readonly Dictionary<string, Order> m_orders = new Dictionary<string, Order>();
        private readonly HashSet<string> m_issuedCodes = new HashSet<string>();
        private readonly Dictionary<string, string> m_reports = new Dictionary<string, string>();
        private readonly Dictionary<string, string> m_documents = new Dictionary<string, string>();
        private readonly Random m_random = new Random();

        public MarkingCodesServer(int port)
        {
            Url = "http://127.0.0.1:" + port;
            m_listener.Prefixes.Add(Url + "/");
        }

        public string Url { get; }

        public void Start()
        {
            m_listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Dispose() => m_listener.Close();

        private void Serve()
        {
            // Requests are served one at a time on this single background thread, so the
            // dictionaries are only touched from it and take no lock; the real hosts serve
            // requests concurrently.
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = m_listener.GetContext();
                }
                catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException)
                {
                    return;
                }
                Handle(context);
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            byte[] body;
            using (var buffer = new MemoryStream())
            {
                request.InputStream.CopyTo(buffer);
                body = buffer.ToArray();
            }
            var status = 200;
            JToken answer;
            try
            {
                answer = Route(request, body);
            }
            catch (ApiError e)
            {
                status = e.Status;
                answer = e.Answer;
            }
            catch (Exception e) when (e is JsonException || e is FormatException || e is InvalidCastException || e is NullReferenceException)
            {
                status = 400;
                answer = GlobalError("Malformed request: " + e.Message);
            }
            var bytes = Encoding.UTF8.GetBytes(answer.ToString(Formatting.None));
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
            Console.WriteLine("{0} {1} -> {2} {3}", request.HttpMethod, request.Url.PathAndQuery, status, answer.ToString(Formatting.None));
        }

        private JToken Route(HttpListenerRequest request, byte[] body)
        {
            var path = request.Url.AbsolutePath;
            var query = request.QueryString;
            var post = request.HttpMethod == "POST";
            if (!post && path == "/api/v3/auth/cert/key")
                return Challenge();
            if (post && path.StartsWith("/api/v3/auth/cert/"))
                return Token(JObject.Parse(Encoding.UTF8.GetString(body)));
            if (post && path == "/api/v3/true-api/lk/documents/create")
            {
                CheckToken((request.Headers["Authorization"] ?? "").Replace("Bearer ", ""));
                return CreateDocument(JObject.Parse(Encoding.UTF8.GetString(body)));
            }

            CheckToken(request.Headers["clientToken"]);
            var omsId = query["omsId"];
            if (string.IsNullOrEmpty(omsId))
                throw new ApiError(400, GlobalError("omsId is required"));
            if (post && path == "/api/v3/order")
                return CreateOrder(omsId, Signed(body, request.Headers["X-Signature"]));
            if (!post && path.StartsWith("/api/v2/") && path.EndsWith("/codes"))
                return Codes(omsId, query["orderId"], query["gtin"], int.Parse(query["quantity"]));
            if (post && (path == "/api/v3/utilisation" || path == "/api/v3/dropout"))
                return Report(omsId, Signed(body, request.Headers["X-Signature"]));
            if (!post && path == "/api/v3/report/info")
                return ReportInfo(omsId, query["reportId"]);
            throw new ApiError(404, GlobalError("No such method: " + request.HttpMethod + " " + path));
        }

        private JToken Challenge()
        {
            var uuid = Guid.NewGuid().ToString();
            var data = RandomString(30, SerialAlphabet);
            m_challenges[uuid] = data;
            return new JObject { ["uuid"] = uuid, ["data"] = data };
        }

        private JToken Token(JObject answer)
        {
            var uuid = (string)answer["uuid"];
            if (uuid == null || !m_challenges.TryGetValue(uuid, out var data))
                throw AuthError("Unknown or used uuid: " + uuid);
            m_challenges.Remove(uuid);
            var cms = new SignedCms();
            try
            {
                cms.Decode(Convert.FromBase64String((string)answer["data"]));
                // With true, only the signature is checked against the certificate it carries, not
                // that certificate's chain, so a signature made with any certificate passes.
                cms.CheckSignature(true);
            }
            catch (Exception e) when (e is CryptographicException || e is FormatException || e is ArgumentNullException)
            {
                throw AuthError("The signature does not verify: " + e.Message);
            }
            if (Encoding.UTF8.GetString(cms.ContentInfo.Content) != data)
                throw AuthError("The signed data is not the data handed out");
            var token = Guid.NewGuid().ToString();
            m_tokens.Add(token);
            return new JObject { ["token"] = token };
        }

        private void CheckToken(string token)
        {
            // A token here never expires and is good for every call for as long as the server
            // runs, while the real hosts' tokens expire.
            if (token == null || !m_tokens.Contains(token))
                throw new ApiError(401, GlobalError("Token is missing or unknown"));
        }

        /// <summary>The request body as JSON, once its detached CMS signature verifies.</summary>
        private static JObject Signed(byte[] body, string signature)
        {
            Verify(body, signature);
            return JObject.Parse(Encoding.UTF8.GetString(body));
        }

        private static void Verify(byte[] content, string signature)
        {
            var cms = new SignedCms(new ContentInfo(content), true);
            try
            {
                cms.Decode(Convert.FromBase64String(signature));
                cms.CheckSignature(true);
            }
            catch (Exception e) when (e is CryptographicException || e is FormatException || e is ArgumentNullException)
            {
                throw new ApiError(400, GlobalError("The signature does not verify: " + e.Message));
            }
        }

        private JToken CreateOrder(string omsId, JObject request)
        {
            var products = request["products"] as JArray;
            if (string.IsNullOrEmpty((string)request["productGroup"]) || products == null || products.Count == 0)
                throw FieldError("productGroup and products are required");
            var order = new Order { OmsId = omsId, Created = DateTime.Now };
            foreach (var product in products)
            {
                var gtin = (string)product["gtin"];
                var quantity = (int)product["quantity"];
                if (string.IsNullOrEmpty(gtin) || gtin.Length > 14 || !gtin.All(char.IsDigit))
                    throw FieldError("gtin must be up to 14 digits: " + gtin);
                if (quantity <= 0)
                    throw FieldError("quantity must be greater than 0 for gtin " + gtin);
                order.Left[gtin.PadLeft(14, '0')] = quantity;
            }
            // Issuing codes takes a time that grows with their number.
            order.ExpectedMilliseconds = 100 + 10 * order.Left.Values.Sum();
            var orderId = Guid.NewGuid().ToString();
            m_orders[orderId] = order;
            return new JObject { ["omsId"] = omsId, ["orderId"] = orderId, ["expectedCompleteTimestamp"] = order.ExpectedMilliseconds };
        }

        private JToken Codes(string omsId, string orderId, string gtin, int quantity)
        {
            if (orderId == null || !m_orders.TryGetValue(orderId, out var order) || order.OmsId != omsId)
                throw new ApiError(404, GlobalError("Order not found: " + orderId));
            gtin = (gtin ?? "").PadLeft(14, '0');
            if (!order.Left.TryGetValue(gtin, out var left))
                throw new ApiError(400, GlobalError("The order has no product with gtin " + gtin));
            if (DateTime.Now < order.Created.AddMilliseconds(order.ExpectedMilliseconds))
                throw new ApiError(400, GlobalError("The order is not ready yet"));
            if (quantity <= 0 || quantity > left)
                throw new ApiError(400, GlobalError(string.Format("Quantity {0} asked, {1} codes left for gtin {2}", quantity, left, gtin)));
            order.Left[gtin] = left - quantity;
            var codes = new JArray();
            while (codes.Count < quantity)
            {
                // GS1 data: (01) GTIN, (21) serial number, GS, (93) verification key.
                var code = "01" + gtin + "21" + RandomString(6, SerialAlphabet) + "\u001d93" + RandomString(4, SerialAlphabet);
                if (m_issuedCodes.Add(code))
                    codes.Add(code);
            }
            return new JObject { ["omsId"] = omsId, ["blockId"] = Guid.NewGuid().ToString(), ["codes"] = codes };
        }

        private JToken Report(string omsId, JObject report)
        {
            var sntins = report["sntins"] as JArray;
            if (string.IsNullOrEmpty((string)report["product_group"]) || sntins == null || sntins.Count == 0)
                throw FieldError("product_group and sntins are required");
            var reportId = Guid.NewGuid().ToString();
            m_reports[reportId] = StatusOf(sntins.Select(x => (string)x), "SUCCESS", "PARTIALLY", "FAILED");
            return new JObject { ["omsId"] = omsId, ["reportId"] = reportId };
        }

        private JToken ReportInfo(string omsId, string reportId)
        {
            if (reportId == null || !m_reports.TryGetValue(reportId, out var status))
                throw new ApiError(404, GlobalError("Report not found: " + reportId));
            return new JObject { ["omsId"] = omsId, ["reportId"] = reportId, ["reportStatus"] = status };
        }

        private JToken CreateDocument(JObject document)
        {
            var content = Convert.FromBase64String((string)document["product_document"]);
            Verify(content, (string)document["signature"]);
            if (string.IsNullOrEmpty((string)document["type"]))
                throw FieldError("type is required");
            var productDocument = JObject.Parse(Encoding.UTF8.GetString(content));
            var productionType = (string)productDocument["production_type"];
            if (productionType != "OWN_PRODUCTION" && productionType != "CONTRACT_PRODUCTION")
                throw FieldError("production_type must be OWN_PRODUCTION or CONTRACT_PRODUCTION: " + productionType);
            var codes = productDocument["products"]?.Select(x => (string)x["uit_code"]);
            var documentId = Guid.NewGuid().ToString();
            m_documents[documentId] = StatusOf(codes ?? new string[0], "CHECKED_OK", "CHECKED_NOT_OK", "CHECKED_NOT_OK");
            return new JValue(documentId);
        }

        /// <summary>A report or document is as good as the share of its codes that this server issued.</summary>
        private string StatusOf(IEnumerable<string> codes, string all, string some, string none)
        {
            var list = codes.ToList();
            var known = list.Count(m_issuedCodes.Contains);
            // The status is settled when the report or document arrives, so ReportInfo never shows
            // a pending one: a report of 3 codes with 2 issued here gets PARTIALLY, and an empty
            // list gets the last choice.
            return list.Count > 0 && known == list.Count ? all : known > 0 ? some : none;
        }

        private string RandomString(int length, string alphabet)
        {
            return new string(Enumerable.Range(0, length).Select(_ => alphabet[m_random.Next(alphabet.Length)]).ToArray());
        }

        private static JObject GlobalError(string error)
        {
            return new JObject { ["success"] = false, ["globalErrors"] = new JArray(new JObject { ["error"] = error }) };
        }

        private static ApiError FieldError(string error)
        {
            return new ApiError(400, new JObject { ["success"] = false, ["fieldErrors"] = new JArray(new JObject { ["fieldError"] = error }) });
        }

        private static ApiError AuthError(string error)
        {
            return new ApiError(401, new JObject { ["code"] = 401, ["error_message"] = error, ["description"] = "Authentication failed" });
        }

        private class Order
        {
            public string OmsId;
            public DateTime Created;
            public long ExpectedMilliseconds;
            public readonly Dictionary<string, int> Left = new Dictionary<string, int>();
        }

        private class ApiError : Exception
        {
            public ApiError(int status, JObject answer) : base(answer.ToString())
            {
                Status = status;
                Answer = answer;
            }

            public int Status { get; }
            public JObject Answer { get; }
        }
    }
}
