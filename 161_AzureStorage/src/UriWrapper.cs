/*
 * Parses a URI string once and exposes its host, paths, port, scheme and default-port flag through
 * getters.
 */
using System;
namespace Azure.Storage {
class UriWrapper {
private Uri uri;
/// <summary>
/// new Uri throws on null or malformed input.
/// </summary>
public UriWrapper(string uriString) { this.uri = new Uri(uriString); }
public string GetHost() { return this.uri.Host; }
public string GetAbsolutePath() { return this.uri.AbsolutePath; }
public string GetLocalPath() { return this.uri.LocalPath; }
public int GetPort() { return this.uri.Port; }
public string GetScheme() { return this.uri.Scheme; }
public bool IsDefaultPort() { return this.uri.IsDefaultPort; }
} }
