using System;

namespace obritec
{
	internal class UriParts
	{
		private Uri uri;

		public UriParts(string address)
		{
			uri = new Uri(address);
		}

		public string GetHost()
		{
			string host = uri.Host;
			return host;
		}

		public string GetAbsolutePath()
		{
			string absolutePath = uri.AbsolutePath;
			return absolutePath;
		}

		public string GetLocalPath()
		{
			string localPath = uri.LocalPath;
			return localPath;
		}

		public int GetPort()
		{
			int port = uri.Port;
			return port;
		}

		public string GetScheme()
		{
			string scheme = uri.Scheme;
			return scheme;
		}

		public bool IsDefaultPort()
		{
			bool isDefaultPort = uri.IsDefaultPort;
			return isDefaultPort;
		}
	}
}
