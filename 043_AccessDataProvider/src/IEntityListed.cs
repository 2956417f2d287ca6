/*
 * Adds item and column lists, a header, a footer and a source to entity metadata.
 */
namespace AccessDataProvider {
    internal interface IEntityListed : IEntityBase {
        ResultList<string> GetItems();
        string GetHeader();
        string GetFooter();
        ResultList<string> GetColumns();
        string GetSource();
    }
}
