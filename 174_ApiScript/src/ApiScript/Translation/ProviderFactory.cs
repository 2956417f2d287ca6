/*
 * Picks the provider for a connection: a CachingMetadataProvider over a SchemaProvider, built with
 * the "SchemaCachePrefix" property, when StringHelper.SM of "cachemetadata" with false is true,
 * otherwise a DirectMetadataProvider.
 */
namespace ApiScript.Translation
{
    internal sealed class ProviderFactory
    {
        public MetadataProvider CreateProvider(ConnectionProperties properties)
        {
            MetadataProvider result;
            if (StringHelper.SM(properties.IS("cachemetadata"), false))
            {
                string text = properties.IS("SchemaCachePrefix");
                result = new CachingMetadataProvider(new SchemaProvider(properties, text), properties);
            }
            else
            {
                result = new DirectMetadataProvider(properties);
            }
            return result;
        }
    }
}
