/*
 * String lookup by key, with or without a default, plus the keys.
 */
namespace DataProviderSettings {
    internal interface IStringSource {
        string Get(string key);
        string Get(string key, string defaultValue);
        string[] GetKeys();
        string GetDefault();
    }
}
