/*
 * Supplies localized text for known messages and creates SinkException values through
 * Localization.CreateError, using one shared instance. A translation applies only when the culture
 * equals Localization.JapaneseCulture; otherwise the message comes back unchanged.
 */
using System;
using System.Security;


namespace QueryEngine {
  internal class UrlResolver: ErrorCatalogBase {
    public static readonly string InvalidUrlMessage;
    private static UrlResolver instance;


    /// <summary>
    /// InvalidUrlMessage must be assigned before the instance is built, because the constructor
    /// uses it as a table key.
    /// </summary>
    static UrlResolver() {
      InvalidUrlMessage = "The url must begin with http:// or https://";

      instance = new UrlResolver();
    }


    private SynchronizedTable<string, string> translations = null;


    private UrlResolver() {
      translations = new SynchronizedTable<string, string>();

      translations.Swap(InvalidUrlMessage, "");
    }


    /// <summary>
    /// A translation that StringUtil.yv flags leaves the original message in place. culture must
    /// not be null, because Equals is called on it.
    /// </summary>
    public string Resolve(string culture, string message) {
      string result = message;
      if (culture.Equals(Localization.JapaneseCulture)) {
        string translated = translations.GetItem(message);
        if (!StringUtil.yv(translated)) {
          result = translated;
        }
      }
      return result;
    }


    public static SinkException CreateRequest(string key, string message, params object[] args) {
      SinkException error = Localization.CreateError(instance, key, message, args);
      return error;
    }
  }
}
