/*
 * Storage keyed by path and name: opens System.IO streams for reading or writing with a create
 * flag, deletes, creates and removes directories, and gives full paths and lengths.
 */
using System.IO;
using System.Security.Cryptography;

namespace DataProviderSettings {
    internal interface IStorage {
        Stream OpenRead(string path, string name, bool create);
        Stream OpenWrite(string path, string name, bool create);
        void Delete(string path, string name);
        void CreateDirectory(string path);
        void DeleteDirectory(string path);
        string GetFullPath(string path);
        long GetLength(string path);
    }
}
