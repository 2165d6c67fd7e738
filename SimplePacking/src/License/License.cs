using Newtonsoft.Json;

namespace Common
{
    /// <summary>
    /// A licence as the licence server lists it: its code, the request code of the printer it is
    /// bound to, and how many binds are left.
    /// </summary>
    public class License
    {
        [JsonProperty("lic")]
        public string LicenseCode { get; set; }

        [JsonProperty("req")]
        public string RequestCode { get; set; }

        [JsonProperty("binds_left")]
        public int BindsLeft { get; set; }
    }
}
