using System;
using System.Configuration;

namespace dto150P {
  /// <summary>
  /// The provider's own settings (such as "UndocumentedProperties"), read from the appSettings of
  /// the running program's configuration file.
  /// </summary>
  internal sealed class AppSettings {
    public static readonly AppSettings f = new AppSettings();

    /// <summary>
    /// The setting's text, or null when it is not set.
    /// </summary>
    public string i(string name) {
      return ConfigurationManager.AppSettings[name];
    }
  }
}
