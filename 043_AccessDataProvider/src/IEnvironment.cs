/*
 * Exposes environment variables and paths, resolves paths and can create them, and reloads on
 * Refresh.
 */
namespace AccessDataProvider {
    internal interface IEnvironment {
        CodeMap<string, string> GetVariables();
        ResultList<string> GetPaths();
        string GetDirectory(bool create);
        string ResolvePath(string path, bool create);
        void Refresh();
    }
}
