/*
 * Parses a URL string once and returns parts of the parsed URI through getter methods.
 */
using System;

namespace cos160A
{
    class UriParts
    {
        private Uri u;
		public UriParts(String url)
		{
			// The Uri constructor throws on a null, relative or malformed string, so an instance
			// never exists without a parsed absolute URI.
			u = new Uri(url);
		}

	    public String GetHost() {
		    return u.Host;
	    }

	    public String GetAbsolutePath() {
		    return u.AbsolutePath;
	    }

	    public String GetLocalPath() {
		    return u.LocalPath;
	    }

        public int GetPort()
        {
            return u.Port;
        }

	    public string GetScheme() {
		    return u.Scheme;
	    }

	    public bool IsDefaultPort() {
		    return u.IsDefaultPort;
	    }
    }
}
