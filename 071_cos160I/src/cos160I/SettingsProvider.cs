using System.Configuration;

namespace cos160I {
    /// <summary>
    /// The provider's own settings (such as "UndocumentedProperties"), read from the appSettings
    /// of the running program's configuration file.
    /// </summary>
    internal sealed class SettingsProvider {
        public static readonly SettingsProvider Current = new SettingsProvider();

        /// <summary>
        /// The setting's text, or null when it is not set.
        /// </summary>
        public string GetValue(string name) {
            return ConfigurationManager.AppSettings[name];
        }
    }
}
