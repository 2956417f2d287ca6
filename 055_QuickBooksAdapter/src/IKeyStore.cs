/*
 * Keyed store with text read and write, delete and an existence check. It has a numeric write but
 * no numeric read.
 */
namespace QuickBooksAdapter {
    interface IKeyStore {
        string ReadText(string key);
        void WriteText(string key, string value);
        void WriteNumber(string key, int value);
        void Delete(string key);
        bool Exists(string key);
    }
}
