/*
 * Adds a tag, category, comment and keyword list to entity metadata.
 */
namespace AccessDataProvider {
    internal interface IEntityTagged : IEntityBase {
        string GetTag();
        string GetCategory();

        string GetComment();

        ResultList<string> GetKeywords();
    }
}
