using System;

namespace brarenex
{

internal class ParsedUri
{
    private Uri uri;

    public ParsedUri(string address)
    {
        // Throws UriFormatException for a relative or malformed address, and ArgumentNullException
        // on null.
        this.uri = new Uri(address);
    }

    public string GetHost()
    {
        var host = this.uri.Host;
        return host;
    }

    public string GetAbsolutePath()
    {
        var absolutePath = this.uri.AbsolutePath;
        return absolutePath;
    }

    /// <summary>
    /// Unlike GetAbsolutePath, returns unescaped text and a native path for file addresses.
    /// </summary>
    public string GetLocalPath()
    {
        var localPath = this.uri.LocalPath;
        return localPath;
    }

    public int GetPort()
    {
        var port = this.uri.Port;
        return port;
    }

    public string GetScheme()
    {
        var scheme = this.uri.Scheme;
        return scheme;
    }

    public bool IsDefaultPort()
    {
        var isDefaultPort = this.uri.IsDefaultPort;
        return isDefaultPort;
    }
}
}
