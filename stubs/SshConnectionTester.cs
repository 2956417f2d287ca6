// Stand-in for the API server's SSH connection test, whose SSH client library is not in this
// tree: it opens the TCP connection to the SSH server and then reports that no SSH client is
// here to authenticate and read the server's fingerprint.
using System;
using System.Net.Sockets;
using ZalroRex;

namespace ZalroRex.Utils
{
	internal static class SshConnectionTester
	{
		public static string Test(string host, int port, string user, string authMode, string password, int certStoreType, string certStore, string certSubject, string certPassword, string fingerprint, XmlConfig config)
		{
			using (TcpClient client = new TcpClient())
				client.Connect(host, port);
			throw new NotSupportedException("No SSH client library is available to authenticate to " + host + ":" + port + ".");
		}
	}
}
