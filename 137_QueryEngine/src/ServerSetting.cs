/*
 * Immutable host and port pair produced by ServerListParser.
 */
namespace QueryEngine
{
	internal sealed class ServerSetting
	{
		public readonly string Host;

		public readonly int Port;

		public ServerSetting(string name, int port)
		{
			Host = name;
			Port = port;
		}
	}
}
