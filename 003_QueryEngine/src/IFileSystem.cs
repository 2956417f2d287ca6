/*
 * Declares opening streams for reading and writing, copying, deleting, creating directories, and
 * looking up file names and sizes by path.
 */
namespace QueryEngine {
internal interface IFileSystem {
System.IO.Stream OpenRead(string path, string mode, bool create);

System.IO.Stream OpenWrite(string path, string mode, bool append);

void Copy(string source, string destination);

void Delete(string path);

void CreateDirectory(string path);

string GetFileName(string path);

long GetFileSize(string path);
}
}
