/*
 * Extends storage with copy, move, rename and link between paths, listing by pattern and filter,
 * existence checks, and combining and parent paths.
 */
namespace DataProviderSettings {
    internal interface IStoreRouter : IStorage {
        void Copy(string source, string target, string mode);
        void Move(string source, string target);
        void Rename(string source, string target);
        StoreItem[] List(string path, string pattern, string filter);
        bool Exists(string path, string name);
        string Combine(string path, string name);
        string GetParent(string path);
        void Link(string source, string target, string mode);
    }
}
