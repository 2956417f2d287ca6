/*
 * Host and port picked for a connection by endpoint selection.
 */
namespace ApiScript.Translation
{
	internal sealed class ServerEndpoint
	{
		public readonly string Host;

		public readonly int Port;

		public ServerEndpoint(string host, int port)
		{
			this.Host = host;
			this.Port = port;
		}
	}
}
