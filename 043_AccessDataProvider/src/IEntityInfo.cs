/*
 * Adds a definition, a connect string and a source name to extended entities.
 */
namespace AccessDataProvider {
    internal interface IEntityInfo : IEntityExtended, IEntityBase {
        string GetDefinition();

        string GetConnectString();

        string GetSourceName();
    }
}
