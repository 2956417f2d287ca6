/*
 * A plain holder for proxy values as strings, returned by SaveProxySettings and passed back to
 * RestoreProxySettings.
 */
using System;
namespace App.Reporting
{

internal class ProxySettings
{
    public string User;
    public string Password;
    public string Server;
    public string Port;
    public string Auto;
    public string AuthScheme;
    public string Ssl;
    public string Type;
}
}
