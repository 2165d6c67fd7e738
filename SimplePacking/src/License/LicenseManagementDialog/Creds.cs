using System;
using Newtonsoft.Json;

namespace SimplePacking.License.LicenseManagementDialog
{
    /// <summary>
    /// Licence server login; the password is kept encrypted.
    /// </summary>
    public struct Creds
    {
        public string Login;
        public string Password;
    }

    /// <summary>
    /// The subscription as the licence server's info call gives it.
    /// </summary>
    public class LicenseInfo
    {
        [JsonProperty("expiresAt")]
        public DateTime ExpiresAt { get; set; }
    }
}
