/*
 * Parses a URI string once when constructed, then returns its host, paths, port, scheme and
 * default-port flag from that stored result.
 */
using System;

namespace reo150g
{
   class UriParts
   {
       System.Uri uri;
       public UriParts(string uriString)
       {
// A null or malformed string throws here, before any getter can be called.
uri = new System.Uri(uriString);
       }
       public string Host()
       {
return uri.Host;
       }
       public string AbsolutePath()
       {
return uri.AbsolutePath;
       }
       public string LocalPath()
       {
           return uri.LocalPath;
       }
       public int Port()
       {
   // If no port is written and the scheme has no known default, System.Uri reports -1.
   return uri.Port;
       }
       public string Scheme()
       {
return uri.Scheme;
       }
       public bool IsDefaultPort()
       {
    return uri.IsDefaultPort;
}
    }
}
