/*
 * Opens data sources by path and mode, optionally with a config section, and closes, deletes or
 * closes them all.
 */
namespace DataProviderSettings {
    internal interface IFileSystem {
        IDataSource Open(string path, string mode);
        IDataSource Open(string path, string mode, ConfigSection section);
        void Close(IDataSource source);
        void Delete(string path);
        void CloseAll();
    }
}
