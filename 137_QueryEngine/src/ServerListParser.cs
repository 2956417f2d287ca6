/*
 * Turns a comma-separated server list into ServerSetting entries. Parse must be called before
 * GetServers, which otherwise returns null. Each entry is host[:port] or [host][:port], and the
 * default port is used when no digits follow.
 */
using System;

namespace QueryEngine
{
	internal sealed class ServerListParser
	{
		private ServerSetting[] servers;

		private readonly string serverList;

		private readonly int defaultPort;

		public ServerListParser(string val, int d)
		{
			serverList = val;
			defaultPort = d;
		}

		public void Parse()
		{
			string[] array = StringUtil.wo(serverList, ",");
			servers = new ServerSetting[array.Length];
			for (int i = 0; i < array.Length; i++)
			{
				string text = array[i];
				int num = 0;
				SqlBuilder host = new SqlBuilder();
				SqlBuilder port = new SqlBuilder();
				for (int j = 0; j < text.Length; j++)
				{
					char c = text[j];
					// States: 0 reads the first character, 1 is inside brackets, 2 is a plain
					// host, and 3 reads port digits, where ':' is skipped and any other non-digit
					// throws.
					switch (num)
					{
					case 0:
						if (c == '[')
						{
							num = 1;
						}
						else
						{
							num = 2;
							host.Py(c);
						}
						break;
					case 1:
						if (c == ']')
						{
							num = 3;
						}
						else
						{
							host.Py(c);
						}
						break;
					case 2:
						// A colon starts the port only if it is the entry's last colon and the
						// host so far contains none. So "db1:5432" splits, but "a:b:c" stays a
						// host with the default port; writing "[::1]:1433" gives such a host a
						// port.
						if (c == ':')
						{
							bool flag = true;
							for (int k = j + 1; k < text.Length; k++)
							{
								if (text[k] == ':')
								{
									flag = false;
									break;
								}
							}
							string text2 = host.ToString();
							if (flag && text2.IndexOf(':') == -1)
							{
								num = 3;
							}
							else
							{
								host.Py(c);
							}
						}
						else
						{
							host.Py(c);
						}
						break;
					case 3:
						if (c != ':')
						{
							if (!char.IsDigit(c))
							{
								throw new Exception(StringUtil.wl("The server setting '{0}' is invalid.", text));
							}
							port.Py(c);
						}
						break;
					}
				}
				// A digit run too large for int makes int.Parse throw OverflowException.
				servers[i] = ((port.C() <= 0) ? new ServerSetting(host.ToString(), defaultPort) : new ServerSetting(host.ToString(), int.Parse(port.ToString())));
			}
		}

		internal ServerSetting[] GetServers()
		{
			return servers;
		}
	}
}
