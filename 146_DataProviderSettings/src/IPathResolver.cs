/*
 * Resolves an entry, optionally with names, to a path, and exposes the root and separator.
 */
namespace DataProviderSettings {
    internal interface IPathResolver {
        string Resolve(IValueTree entry, string[] names);
        string Resolve(IValueTree entry);
        string GetRoot();
        string GetSeparator();
    }
}
