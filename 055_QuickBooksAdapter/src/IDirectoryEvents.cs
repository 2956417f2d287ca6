/*
 * Directory callbacks layered on ITransferEvents and SyncBase: entries, flag arrays, properties,
 * links with a target, and two OnItem overloads. One overload identifies an item by name and
 * carries owner, access time, type and directory and link flags. The other identifies it by index
 * with fewer fields.
 */
namespace QuickBooksAdapter {
    interface IDirectoryEvents : ITransferEvents, SyncBase {
        void OnEntry(string name, string type, string owner, string path);
        void OnFlags(int code, int index, bool[] flags);
        void OnProperty(string name, string value);
        void OnItem(string name, string path, string owner, long size, string created, string modified, string accessed, string permissions, string type, bool isDirectory, bool isLink);
        void OnItem(int index, string name, string path, long size, string created, string modified, string permissions);
        void OnLink(string name, string target);
    }
}
