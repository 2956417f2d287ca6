/*
 * Factory override that builds a new HubSpotProvider on every call and returns it as
 * HubSpotProviderBase.
 */
using System.Xml.Serialization;

namespace Formatters {
    sealed class ProviderFactory : ServiceFactory {
        public override HubSpotProviderBase CreateExecutor() {
            HubSpotProviderBase provider = new HubSpotProvider();
            return provider;
        }
    }
}
