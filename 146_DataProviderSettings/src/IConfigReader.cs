/*
 * Reads one configuration: whether it is loaded, and its keys, sections, groups and per-key
 * values, defaults, type names, aliases, labels and comments. It also gives document-level name,
 * version, path, kind, format, locale, encoding, title and owner, splits keys into required,
 * optional and hidden lists, and exposes the root as a ConfigNode. SetPath is its one mutator.
 */
namespace DataProviderSettings {
    internal interface IConfigReader {
        bool IsLoaded();
        bool HasKey(string key);
        string GetName();
        string[] GetSections();
        string GetValue(string key);
        string GetVersion();
        string[] GetKeys();
        string GetDefault(string key);
        string GetPath();
        string GetKind();
        string GetDescription();
        string GetDescription(string key);
        string[] GetGroups();
        int GetCount();
        string GetTitle();
        string GetOwner();
        string GetCategory();
        string[] GetValues(string key);
        string GetFormat();
        ConfigNode GetRoot();
        string GetTypeName(string key);
        string[] GetRequiredKeys();
        string[] GetAliases(string key);
        string GetLabel(string key);
        string GetComment(string key);
        string[] GetOptionalKeys();
        string[] GetHiddenKeys();
        string GetLocale();
        string GetEncoding();
        void SetPath(string path);
    }
}
