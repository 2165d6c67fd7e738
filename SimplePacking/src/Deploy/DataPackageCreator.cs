/*
 * Builds zip archives in memory from a serialized project. The demo path packs only the project
 * XML. The full path hashes those same XML bytes with SHA-256 and sends the hash with the caller's
 * credentials to the license server's sign endpoint. It then packs the returned signature next to
 * the project, plus an entry taken from the license info endpoint. The shared WebClient keeps the
 * Authorization header set during signing, so the info request made afterwards reuses it.
 */
using Common;
using Ionic.Zip;
using Newtonsoft.Json;
using SimplePacking.License.LicenseManagementDialog;
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace SimplePacking.Deploy
{
    internal class DataPackageCreator
    {
        readonly WebClient m_webClient;
        readonly SHA256 m_sha256;

        const string DefaultBaseUrl = "https://license.example/api/license";

        /// <summary>
        /// The LicenseServer setting, when set, takes the place of the server's scheme, host and port.
        /// </summary>
        static string BaseUrl => string.IsNullOrEmpty(Properties.Settings.Default.LicenseServer) ? DefaultBaseUrl : Properties.Settings.Default.LicenseServer.TrimEnd('/') + new Uri(DefaultBaseUrl).AbsolutePath;

        public DataPackageCreator()
        {
            m_webClient = new WebClient();
            m_webClient.Encoding = Encoding.UTF8;
            m_sha256 = SHA256.Create();
        }

        void AddProject(byte[] projectXmlBytes, ZipFile zip)
        {
            zip.AddEntry("project.xml", projectXmlBytes);
        }

        void AddSign(byte[] sign, ZipFile zip)
        {
            zip.AddEntry("sign.json", sign);
        }

        /// <summary>
        /// Produces an archive holding only project.xml, with no server call and no credentials
        /// involved.
        /// </summary>
        public async Task<byte[]> CreateDemoDataPackageAsync(Project project)
        {
            byte[] projectXmlBytes;
            using (var stream = new MemoryStream())
            {
                project.SaveToStream(stream);
                projectXmlBytes = stream.ToArray();
            }

            using (var zip = new ZipFile(Encoding.UTF8))
            {
                AddProject(projectXmlBytes, zip);

                byte[] result;
                using (var stream = new MemoryStream())
                {
                    zip.Save(stream);
                    result = stream.ToArray();
                }
                return result;
            }
        }

        public async Task<byte[]> CreateDataPackageAsync(Project project, Creds creds)
        {
            byte[] projectXmlBytes;
            using (var stream = new MemoryStream())
            {
                project.SaveToStream(stream);
                projectXmlBytes = stream.ToArray();
            }
            // The hash covers exactly the bytes later stored as project.xml, so the signature
            // returned for it matches the packed entry.
            var hashBytes = m_sha256.ComputeHash(projectXmlBytes);
            var hashBase64 = Convert.ToBase64String(hashBytes);

            byte[] sign;
            // Credentials are sent as login:decrypted-password, UTF-8 encoded and then
            // Base64-encoded; for example, login a and password b become YTpi.
            m_webClient.Headers.Add("Authorization", $"basic {Convert.ToBase64String(Encoding.UTF8.GetBytes($"{creds.Login}:{creds.Password.Decrypt()}"))}");
            m_webClient.Encoding = Encoding.UTF8;
            try
            {
                // Posts projectHash as a form field. The raw response body is stored as sign.json
                // without being parsed.
                sign = await m_webClient.UploadValuesTaskAsync(
                        new Uri(BaseUrl + "/sign"),
                        new NameValueCollection()
                        {
                            { "projectHash", hashBase64 }
                        }
                    );
            }
            catch(WebException ex)
            {
                // Only a 400 with a JSON body or a 401 is turned into DataPackageCreateException
                // with a user-facing message. Any other status, or a failure with no HTTP
                // response, rethrows the original WebException.
                var response = ex.Response as HttpWebResponse;
                if(response != null)
                {
                    if(response.StatusCode == HttpStatusCode.BadRequest)
                    {
                        using(StreamReader streamReader = new StreamReader(response.GetResponseStream()))
                        using(JsonReader jsonReader = new JsonTextReader(streamReader))
                        {
                            SpLicError res;
                            try
                            {
                                res = JsonSerializer.Create().Deserialize<SpLicError>(jsonReader);
                            }
                            catch(Exception innerEx)
                            {
                                // An unparseable 400 body surfaces as a plain Exception wrapping
                                // the parse error, not as DataPackageCreateException.
                                throw new Exception("Failed to parse response", innerEx);
                            }
                            throw new DataPackageCreateException(res.GetErrorText());
                        }
                    }
                    else if (response.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        throw new DataPackageCreateException("Неверный логин или пароль");
                    }
                }
                throw;
            }

            using (var zip = new ZipFile(Encoding.UTF8))
            {
                AddProject(projectXmlBytes, zip);
                AddSign(sign, zip);
                // Runs after signing, so the info request goes out with the Authorization header
                // already on the client.
                AddSubscriptionEndDate(zip, creds);

                byte[] result;
                using (var stream = new MemoryStream())
                {
                    zip.Save(stream);
                    result = stream.ToArray();
                }
                return result;
            }
        }

        void AddSubscriptionEndDate(ZipFile zip, Creds creds)
        {
            try
            {
                // Any failure here, whether from the download, the parsing or a null result, is
                // logged and swallowed. The package is then still returned, just without this
                // entry.
                var license = JsonConvert.DeserializeObject<SimplePacking.License.LicenseManagementDialog.LicenseInfo>(m_webClient.DownloadString(new Uri(BaseUrl + "/info")));
                // Stores the expiry as long-date text in the current culture, UTF-8 encoded and
                // then Base64-encoded, rather than as a parseable timestamp.
                string base64String = Convert.ToBase64String(Encoding.UTF8.GetBytes($"{license.ExpiresAt.ToLongDateString()}"));
                zip.AddEntry("230120251633.dat", base64String);
            }
            catch (Exception ex)
            {
                BSLogs.Logger.Error(ex);
            }
        }

        /// <summary>
        /// Shape of the JSON error body returned with a 400 from the sign endpoint; only errorCode
        /// is read.
        /// </summary>
        internal class SpLicError
        {
            [JsonProperty("errorCode")]
            public ErrorCodes ErrorCode { get; set; }

            internal enum ErrorCodes
            {
                Expired = 0,
                NoDevicesAreRegistered = 1,
            }

            public string GetErrorText()
            {
                switch(ErrorCode)
                {
                    case ErrorCodes.Expired: return "Подписка истекла, продлите подписку";
                    case ErrorCodes.NoDevicesAreRegistered: return "Не зарегистрировано ни одного устройства";
                    // An undefined code, such as 5, has no enum name, so the message shows the
                    // number itself.
                    default: return $"Неизвестная ошибка, код {ErrorCode}";
                }
            }
        }
    }
}
