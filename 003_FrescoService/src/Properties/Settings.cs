using System.Configuration;

namespace FrescoService.Properties
{
    /// <summary>
    /// The library's settings: an application's config file sets them under
    /// applicationSettings/FrescoService.Properties.Settings.
    /// </summary>
    public sealed class Settings : ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        /// <summary>
        /// The update web service (ASMX) that UpdateService talks to.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("http://update-server.example/BRASATECReg/WebService.asmx")]
        public string UpdateServiceUrl => (string)this[nameof(UpdateServiceUrl)];
    }
}
