using System.Configuration;

namespace TorreDex.Properties {
    /// <summary>
    /// The provider's application settings, read from the applicationSettings section
    /// ("TorreDex.Properties.Settings") of the running program's configuration file.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase {
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default {
            get { return defaultInstance; }
        }

        /// <summary>
        /// Comma-separated keyword names the connection-string builder accepts besides its own.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("")]
        public string UndocumentedProperties {
            get { return (string)this["UndocumentedProperties"]; }
        }
    }
}
