/*
 * Loads a mapping file, registers source-to-target mappings by name, stores value trees by name,
 * and formats templates from names with values, an entry, or one value.
 */
namespace DataProviderSettings {
    internal interface IFileMapper {
        void Load(string path);
        void Map(string name, string source, string target);
        string Format(string template, string[] names, string[] values);
        string Format(string template, IValueTree entry, string[] names);
        string Format(string template, string value, string[] names);
        IValueTree Get(string name);
        void Set(string name, IValueTree entry);
    }
}
