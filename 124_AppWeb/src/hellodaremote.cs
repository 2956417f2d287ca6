/*
 * Wraps a System.Uri parsed once at construction, which throws on malformed strings, and exposes
 * its host, paths, port and scheme.
 */
using System;
namespace App.Web{internal class UriInfo{private System.Uri uri;public UriInfo(string uriString){uri=new System.Uri(uriString);}public
 string GetHost(){return uri.Host;}public string GetAbsolutePath(){return uri.AbsolutePath;
}public string GetLocalPath(){return uri.LocalPath;}public int GetPort(){int port=uri.Port;
// For https with no explicit port, GetPort returns 443 and IsDefaultPort returns true.
return port;}public string GetScheme(){return uri.Scheme;}public bool IsDefaultPort(){return uri.IsDefaultPort;}}}
