/*
 * Parses a URL once into a System.Uri and exposes its host, paths, port, scheme and default-port
 * flag through read-only getters.
 */
namespace ODataConnector{internal class UriInspector{private System.Uri uri;public UriInspector(string url){
// The System.Uri constructor throws on null, relative or malformed input, so construction fails
// instead of leaving uri unset.
uri=new System.Uri(url);}public string GetHost(){return uri.Host;}public string
GetAbsolutePath(){return uri.AbsolutePath;}public string GetLocalPath(){string path=uri.LocalPath;
return path;}public int GetPort(){return uri.Port;}public string GetScheme(){string scheme=uri.
Scheme;return scheme;}public bool IsDefaultPort(){return uri.IsDefaultPort;}}}
