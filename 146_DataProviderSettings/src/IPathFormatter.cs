/*
 * Formats a path from an entry and names, with a separator.
 */
namespace DataProviderSettings {
    internal interface IPathFormatter {
        string Format(IValueTree entry, string[] names);
        string GetSeparator();
    }
}
