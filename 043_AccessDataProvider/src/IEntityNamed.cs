/*
 * Adds schema and catalog names to base entity metadata.
 */
namespace AccessDataProvider {
    internal interface IEntityNamed : IEntityBase {
        string GetSchemaName();
        string GetCatalogName();
    }
}
