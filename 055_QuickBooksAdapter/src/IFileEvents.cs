/*
 * File callbacks on top of ITransferEvents and SyncBase: entries, properties, and an item report
 * with size, times, permissions and directory and link flags. OnEnd here takes a name and
 * overloads the OnEnd(int) of ITransferEvents.
 */
namespace QuickBooksAdapter {
    interface IFileEvents : ITransferEvents, SyncBase {
        void OnEntry(string name, string type, string owner, string path);
        void OnProperty(string name, string value);
        void OnItem(string name, string path, long size, string created, string modified, string accessed, string permissions, string type, bool isDirectory, bool isLink);
        void OnEnd(string name);
    }
}
