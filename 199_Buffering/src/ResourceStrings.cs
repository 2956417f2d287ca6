using System;
using System.Configuration;

namespace Buffering
{
    /// <summary>
    /// The provider's own settings (such as "UndocumentedProperties"), read from the appSettings of
    /// the running program's configuration file.
    /// </summary>
    internal sealed class ResourceStrings
    {
        public static readonly ResourceStrings o = new ResourceStrings();

        /// <summary>
        /// The setting's text, or null when it is not set.
        /// </summary>
        public string I(string name)
        {
            return ConfigurationManager.AppSettings[name];
        }
    }
}
