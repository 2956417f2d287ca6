using System.Configuration;

namespace App.Records {
    /// <summary>
    /// The provider's own settings (such as "UndocumentedProperties"), read from the appSettings
    /// of the running program's configuration file.
    /// </summary>
    internal sealed class ProviderResources {
        public static readonly ProviderResources e = new ProviderResources();

        /// <summary>
        /// The setting's text, or null when it is not set.
        /// </summary>
        public string d(string name) {
            return ConfigurationManager.AppSettings[name];
        }
    }
}
