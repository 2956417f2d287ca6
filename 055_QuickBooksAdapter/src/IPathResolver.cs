/*
 * Path resolver with validity and existence tests and a root that can be set. It returns
 * well-known locations (base, temp, home, data, config, log, cache and working directory), search
 * paths and extensions. It also normalizes paths, gives full and relative forms, lists files,
 * directories and drives, and returns recent items, machine and user names, a separator and an EMl
 * options object.
 */
namespace QuickBooksAdapter {
    interface IPathResolver {
        bool IsValid();
        bool Exists(string path);
        string GetRoot();
        string[] GetPaths();
        string Resolve(string path);
        string GetBase();
        string[] GetSearchPaths();
        string GetDirectory(string path);
        string GetTemp();
        string GetHome();
        string GetData();
        string GetFileName(string path);
        string[] GetExtensions();
        int GetDepth();
        string GetConfig();
        string GetLog();
        string GetCache();
        string[] GetFiles(string path);
        string GetWorkingDirectory();
        EMl GetOptions();
        string Normalize(string path);
        string[] GetDirectories();
        string[] GetSubdirectories(string path);
        string GetFullPath(string path);
        string GetRelativePath(string path);
        string[] GetDrives();
        string[] GetRecent();
        string GetMachine();
        string GetUser();
        string GetSeparator();
        void SetRoot(string path);
    }
}
