/*
 * Names a configuration location and hands out its reader, writer and name list, with direct key
 * lookups.
 */
namespace DataProviderSettings {
    internal interface IConfigSource {
        string GetName();
        IConfigReader GetReader();
        IConfigWriter GetWriter();
        IConfigNames GetNames();
        string GetPath();
        bool Exists();
        bool HasKey(string key);
        string GetValue(string key);
    }
}
