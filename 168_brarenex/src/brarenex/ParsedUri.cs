/*
 * Parses an address string once into a System.Uri and exposes selected parts of it through
 * read-only getters.
 */
using System;

namespace brarenex
{

internal class ParsedUri
{
    private Uri uri;

    public ParsedUri(string address)
    {
        // Malformed or relative addresses throw here, so every getter works on a valid absolute
        // Uri.
        this.uri = new Uri(address);
    }

    public string GetHost()
    {
        return this.uri.Host;
    }

    public string GetAbsolutePath()
    {
        return this.uri.AbsolutePath;
    }

    public string GetLocalPath()
    {
        return this.uri.LocalPath;
    }

    public int GetPort()
    {
        return this.uri.Port;
    }

    public string GetScheme()
    {
        return this.uri.Scheme;
    }

    public bool IsDefaultPort()
    {
        return this.uri.IsDefaultPort;
    }
}
}
