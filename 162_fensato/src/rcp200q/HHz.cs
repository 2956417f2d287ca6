namespace rcp200q {
internal sealed class HHz 	
{	
public readonly string M;
public readonly int C;

public HHz(string host, int port)
{
    this.M = host;
    this.C = port;
}}
}
