/*
 * Holds a host and port pair, fixed once the constructor assigns the readonly fields.
 */
namespace rcp200q {
internal sealed class ServerAddress 	
{	
public readonly string M;
public readonly int C;

public ServerAddress(string host, int port)
{
    this.M = host;
    this.C = port;
}}
}
