namespace App.Core {
    using System.Configuration;

    /// <summary>
    /// The provider's own settings (such as "UndocumentedProperties"), read from the appSettings
    /// of the running program's configuration file.
    /// </summary>
    internal sealed class SettingsStore {
        public static readonly SettingsStore w = new SettingsStore();

        /// <summary>
        /// The setting's text, or null when it is not set.
        /// </summary>
        public string K(string name) {
            return ConfigurationManager.AppSettings[name];
        }
    }
}
