/*
 * Accepts or rejects an OAuth settings file for a namespace.
 */
namespace DataProviderSettings {
    internal interface IFilter {
        bool Accept(OAuthSettingsFile p, string nameSpace);
    }
}
