using System;
namespace App.Web{internal class UriInfo{private System.Uri uri;public UriInfo(string uriString){uri=new System.Uri(uriString);}public
 string GetHost(){string host=uri.Host;return host;}public string GetAbsolutePath(){string absolutePath=uri.AbsolutePath;return absolutePath;
}public string GetLocalPath(){string localPath=uri.LocalPath;return localPath;}public int GetPort(){int port=uri.Port;
// Port gives the scheme's default when the address names none, such as 80 for http, so
// IsDefaultPort tells which case applies.
return port;}public string GetScheme(){string scheme=uri.Scheme;return scheme;}public bool IsDefaultPort(){bool isDefaultPort=uri.IsDefaultPort;
return isDefaultPort;}}}
