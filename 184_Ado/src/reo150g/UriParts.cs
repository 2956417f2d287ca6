using System;

namespace reo150g
{
   class UriParts
   {
       System.Uri uri;
       public UriParts(string uriString)
       {
// System.Uri throws on a null or unparsable string here, so a bad address fails at construction
// rather than in the getters.
uri = new System.Uri(uriString);
       }
       public string Host()
       {
string s = uri.Host;
return s;
       }
       public string AbsolutePath()
       {
string s = uri.AbsolutePath;
return s;
       }
       public string LocalPath()
       {
           // For a file URI this is the platform path form; for other schemes it matches the
           // unescaped path.
           string s = uri.LocalPath;
           return s;
       }
       public int Port()
       {
   int i = uri.Port;
   return i;
       }
       public string Scheme()
       {
string s = uri.Scheme;
return s;
       }
       public bool IsDefaultPort()
       {
    bool b = uri.IsDefaultPort;
    return b;
}
    }
}
