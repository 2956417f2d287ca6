using System.Configuration;

namespace NetSuiteConnector {
    /// <summary>
    /// The provider's own settings (such as "UndocumentedProperties"), read from the appSettings
    /// of the running program's configuration file.
    /// </summary>
    internal static class AppSettings {
        public static readonly Section I = new Section();

        internal sealed class Section {
            /// <summary>
            /// The setting's text, or null when it is not set.
            /// </summary>
            public string I(string name) {
                return ConfigurationManager.AppSettings[name];
            }
        }
    }
}
