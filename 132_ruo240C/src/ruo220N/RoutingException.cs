/*
 * An exception that carries the protocol byte, port and server name taken from a type 20
 * environment change; w returns the port and t returns the server name.
 */
using System;

namespace ruo220N
{
	internal sealed class RoutingException : System.Exception
	{
		private readonly byte protocol;

		private readonly int port;

		private readonly string server;

		public RoutingException(byte protocol, int port, string server)
		{
			this.protocol = protocol;
			this.port = port;
			this.server = server;
		}

		public int w()
		{
			return this.port;
		}

		public string t()
		{
			return server;
		}
	}
}
