/*
 * Extends IFileSystem with uploading, renaming and moving files, listing by pattern, existence and
 * link lookups, reading metadata and sharing with a recipient and permission.
 */
namespace QueryEngine {
internal interface IRemoteFileSystem :  IFileSystem {
void Upload(string source, string destination, string options);

void Rename(string path, string newName);

void Move(string source, string destination);

FileEntry[] ListFiles(string path, string pattern, string options);

bool Exists(string path, string name);

string GetLink(string path, string name);

string GetMetadata(string path);

void Share(string path, string recipient, string permission);
}
}
