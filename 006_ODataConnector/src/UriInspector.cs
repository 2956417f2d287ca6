namespace ODataConnector{internal class UriInspector{private System.Uri uri;public UriInspector(string url){
// Parsing happens once here; a relative or malformed url throws, so every getter can assume an
// absolute address.
uri=new System.Uri(url);}public string GetHost(){string host=uri.Host;return host;}public string
GetAbsolutePath(){string path=uri.AbsolutePath;return path;}public string GetLocalPath(){string path=uri.LocalPath;
// Port is the scheme default when none is written, e.g. 443 for https.
return path;}public int GetPort(){int port=uri.Port;return port;}public string GetScheme(){string scheme=uri.
Scheme;return scheme;}public bool IsDefaultPort(){bool isDefault=uri.IsDefaultPort;return isDefault;}}}
