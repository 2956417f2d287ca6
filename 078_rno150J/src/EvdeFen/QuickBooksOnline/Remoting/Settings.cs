using System;
using System.Configuration;

namespace EvdeFen.QuickBooksOnline.Remoting {
  /// <summary>
  /// The driver's named settings, read from the appSettings of the running program's .config file.
  /// </summary>
  internal sealed class Settings {
    private static readonly Settings instance = new Settings();

    public static Settings Instance {
      get { return instance; }
    }

    /// <summary>
    /// Null when the setting is not configured.
    /// </summary>
    public string GetString(string name) {
      return ConfigurationManager.AppSettings[name];
    }
  }
}
