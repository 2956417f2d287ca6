/*
 * Exposes metadata from arrays held in fields: GetProviders returns the stored table list whatever
 * filter arguments are passed, and GetProviderTypes returns the stored schema list.
 */
namespace DataProviderSettings
{
    internal class ComponentCatalog : MetadataContextBase
    {
        public override TableInfo[] GetProviders(string catalog, string schema, string table, string[] types)
        {
            TableInfo[] tables = this.tables;
            return tables;
        }

        public override SchemaInfo2[] GetProviderTypes(string catalog)
        {
            SchemaInfo2[] array = this.schemas;
            return array;
        }
    }
}
