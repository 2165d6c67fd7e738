using System.Configuration;

namespace SimplePacking.Properties
{
    /// <summary>
    /// User settings: the licence provider type (LicenseProvider picks the type whose name holds
    /// this text), the licence server and its login.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        [UserScopedSetting, DefaultSettingValue("RemoteLicenseProvider")]
        public string LicenseProvider
        {
            get => (string)this[nameof(LicenseProvider)];
            set => this[nameof(LicenseProvider)] = value;
        }

        /// <summary>
        /// scheme://host:port that takes the place of the licence servers' own (their paths stay);
        /// empty for the servers themselves.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string LicenseServer
        {
            get => (string)this[nameof(LicenseServer)];
            set => this[nameof(LicenseServer)] = value;
        }

        [UserScopedSetting, DefaultSettingValue("")]
        public string Login
        {
            get => (string)this[nameof(Login)];
            set => this[nameof(Login)] = value;
        }

        [UserScopedSetting]
        public string Password
        {
            get => (string)this[nameof(Password)];
            set => this[nameof(Password)] = value;
        }
    }
}
