/*
 * Opens read and write streams by directory and file name with a sharing flag, and moves, deletes,
 * creates directories, resolves full paths and measures length.
 */
using System.IO;

namespace AccessDataProvider {
    internal interface IStreamProvider {
        Stream OpenRead(string directory, string fileName, bool shared);
        Stream OpenWrite(string directory, string fileName, bool shared);
        void Move(string source, string target);
        void Delete(string path);
        void CreateDirectory(string path);
        string GetFullPath(string path);
        long GetLength(string path);
    }
}
