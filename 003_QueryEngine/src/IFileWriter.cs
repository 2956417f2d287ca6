/*
 * Declares opening a path and writing bytes with a name, content type, path and flags.
 */
namespace QueryEngine {
internal interface IFileWriter {
void Open(string path);

void Write(byte[] data, string name, string contentType, string path, bool[] flags);
}
}
