using System.Configuration;

/// <summary>
/// The provider's own settings (such as "UndocumentedProperties"), read from the appSettings of
/// the running program's configuration file.
/// </summary>
internal static class ConfigurationReader
{
  /// <summary>
  /// The setting's text, or null when it is not set.
  /// </summary>
  public static string Y(string name)
  {
    return ConfigurationManager.AppSettings[name];
  }
}
