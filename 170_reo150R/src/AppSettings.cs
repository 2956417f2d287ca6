using System;
using System.Configuration;

namespace reo150R {
  /// <summary>
  /// The provider's own settings (such as "UndocumentedProperties"), read from the appSettings of
  /// the running program's configuration file.
  /// </summary>
  internal sealed class AppSettings {
    public static readonly AppSettings p = new AppSettings();

    /// <summary>
    /// The setting's text, or null when it is not set.
    /// </summary>
    public string f(string name) {
      return ConfigurationManager.AppSettings[name];
    }
  }
}
