namespace rcp240Y {
// This class keeps a server IP address or host name and a port number.
internal sealed class ServerAddress {
/// <summary>
/// The port is already resolved by COC, which uses the default when the entry gives none.
/// </summary>
public readonly string m;
public readonly int dfj;
public ServerAddress(string host, int port) : base() {
this.m = host;
this.dfj = port;
}
}
}
