using System.Configuration;

namespace CertificateSelector {
    /// <summary>
    /// The provider's own settings (such as "UndocumentedProperties"), read from the appSettings
    /// of the running program's configuration file.
    /// </summary>
    internal sealed class ConfigurationReader {
        public static readonly ConfigurationReader o = new ConfigurationReader();

        /// <summary>
        /// The setting's text, or null when it is not set.
        /// </summary>
        public string f(string name) {
            return ConfigurationManager.AppSettings[name];
        }
    }
}
