/*
 * Query options: case sensitivity, read-only state, name normalization, cache column per node and
 * option support.
 */
namespace DataProviderSettings {
    internal interface IOptions {
        void SetCaseSensitive(bool caseSensitive);
        bool IsCaseSensitive();
        bool IsReadOnly();
        string Normalize(string name);
        CacheColumn GetCacheColumn(CommandNode node);
        bool Supports(QueryOption option);
    }
}
