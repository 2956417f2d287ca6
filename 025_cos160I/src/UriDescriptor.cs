/*
 * Parses a URI string once at construction and exposes its host, paths, port, scheme and
 * default-port flag through read-only getters.
 */
using System;

internal class UriDescriptor
{
    private Uri uri;

    public UriDescriptor(string uriString)
    {
        // System.Uri throws here on a null, relative or malformed string, so an instance always
        // holds an absolute URI.
        uri = new Uri(uriString);
    }

    public string GetHost()
    {
        return uri.Host;
    }

    public string GetAbsolutePath()
    {
        return uri.AbsolutePath;
    }

    public string GetLocalPath()
    {
        return uri.LocalPath;
    }

    public int GetPort()
    {
        return uri.Port;
    }

    public String GetScheme()
    {
        return uri.Scheme;
    }

    public bool IsUsingDefaultPort()
    {
        return uri.IsDefaultPort;
    }
}
