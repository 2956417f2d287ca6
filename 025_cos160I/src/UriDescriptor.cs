using System;

internal class UriDescriptor
{
    private Uri uri;

    public UriDescriptor(string uriString)
    {
        // Throws on null, or on a relative or malformed string, so no instance ever holds an
        // unparsed address; callers must catch before using the getters.
        uri = new Uri(uriString);
    }

    public string GetHost()
    {
        String host = uri.Host;
        return host;
    }

    public string GetAbsolutePath()
    {
        string absolutePath = uri.AbsolutePath;
        return absolutePath;
    }

    public string GetLocalPath()
    {
        // For a file address this gives the platform path, while for web addresses it matches the
        // unescaped path.
        String localPath = uri.LocalPath;
        return localPath;
    }

    public int GetPort()
    {
        // With no explicit port, this returns the scheme's default, e.g. 443 for https.
        int port = uri.Port;
        return port;
    }

    public String GetScheme()
    {
        String scheme = uri.Scheme;
        return scheme;
    }

    public bool IsUsingDefaultPort()
    {
        bool isDefaultPort = uri.IsDefaultPort;
        return isDefaultPort;
    }
}
