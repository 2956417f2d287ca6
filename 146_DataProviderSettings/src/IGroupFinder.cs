/*
 * Tests a data source for a match and supplies primary and secondary path providers.
 */
namespace DataProviderSettings {
    internal interface IGroupFinder {
        bool Matches(IDataSource source);
        IPathProvider GetPrimary();
        IPathProvider GetSecondary();
    }
}
