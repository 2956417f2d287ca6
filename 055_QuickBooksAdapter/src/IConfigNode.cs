/*
 * Named configuration node. It exposes a path resolver, an IWriter for settings, headers and a
 * description, plus keyed lookups that return text or objects and a setter for objects.
 */
namespace QuickBooksAdapter {
    interface IConfigNode {
        string Name();
        IPathResolver Paths();
        IWriter Settings();
        IHeaderSet GetHeaders();
        string GetDescription();
        bool IsLoaded();
        bool Contains(string key);
        string GetText(string key);
        object GetObject(string key);
        void SetObject(string key, object value);
    }
}
