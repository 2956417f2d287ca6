using System;
using System.Configuration;

namespace TorreDex {
    /// <summary>
    /// The driver's own settings (such as "UndocumentedProperties"), read from the appSettings of
    /// the running program's configuration file.
    /// </summary>
    internal sealed class DriverSettings {
        public static readonly DriverSettings Current = new DriverSettings();

        /// <summary>
        /// The setting's text, or null when it is not set.
        /// </summary>
        public string GetValue(string name) {
            return ConfigurationManager.AppSettings[name];
        }
    }
}
