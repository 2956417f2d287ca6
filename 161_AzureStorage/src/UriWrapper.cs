using System;
namespace Azure.Storage {
class UriWrapper {
private Uri uri;
/// <summary>
/// new Uri throws on null, empty or relative text, so a bad address fails here rather than in a
/// getter.
/// </summary>
public UriWrapper(string uriString) { this.uri = new Uri(uriString); }
public string GetHost() { var value = this.uri.Host; return value; }
public string GetAbsolutePath() { var value = this.uri.AbsolutePath; return value; }
public string GetLocalPath() { var value = this.uri.LocalPath; return value; }
/// <summary>
/// For a known scheme with no explicit port, Port returns that scheme's default, such as 443 for
/// https.
/// </summary>
public int GetPort() { var value = this.uri.Port; return value; }
public string GetScheme() { var value = this.uri.Scheme; return value; }
public bool IsDefaultPort() { var value = this.uri.IsDefaultPort; return value; }
} }
