/*
 * Declares accessors over a URI: scheme, user info, host, ports, authority, path, segments, query
 * parts, fragment, search and a normalized form. It also declares setters for scheme, host and
 * path, segment encoding and decoding, and the request stream and method.
 */
namespace QueryEngine {
internal interface IUriBuilder {
bool IsAbsolute();

bool HasSegment(string segment);

string GetHost();

string[] GetSegments();

string GetPathPart(string name);

string GetPath();

string[] GetQueryParts();

string SetScheme(string scheme);

string GetScheme();

string GetUserInfo();

string GetFragment();

string SetHost(string host);

string[] GetPorts();

int GetPort();

string GetSearch();

string GetAuthority();

string GetUserName();

string GetNormalizedUrl();

IFileStream GetRequest();

string ResolvePath(string path);

string[] GetFileParts();

string[] SplitValues(string value);

string EncodeSegment(string segment);

string DecodeSegment(string segment);

string[] GetBaseParts();

string[] GetAllParts();

string GetHash();

string GetMethod();

void SetPath(string path);
}
}
