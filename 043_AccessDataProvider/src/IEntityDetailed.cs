/*
 * Adds query text, filter, ordering and parameter names to an extended entity.
 */
namespace AccessDataProvider {
    internal interface IEntityDetailed : IEntityExtended, IEntityBase {
        string GetText();
        string GetFilter();
        string GetOrderBy();
        ResultList<string> GetParameters();
    }
}
