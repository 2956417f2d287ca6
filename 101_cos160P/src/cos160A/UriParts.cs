using System;

namespace cos160A
{
    class UriParts
    {
        private Uri u;
		public UriParts(String url)
		{
			// Throws UriFormatException on a malformed or relative address and
			// ArgumentNullException on null, so a bad address fails here rather than in later
			// getters.
			u = new Uri(url);
		}

	    public String GetHost() {
		    String v = u.Host;
		    return v;
	    }

	    public String GetAbsolutePath() {
		    String v = u.AbsolutePath;
		    return v;
	    }

	    public String GetLocalPath() {
		    String v = u.LocalPath;
		    return v;
	    }

        public int GetPort()
        {
            // For a known scheme with no explicit port this is the scheme default, such as 443 for
            // https, and -1 if the scheme has none.
            int v = u.Port;
            return v;
        }

	    public string GetScheme() {
		    string v = u.Scheme;
		    return v;
	    }

	    public bool IsDefaultPort() {
		    bool v = u.IsDefaultPort;
		    return v;
	    }
    }
}
