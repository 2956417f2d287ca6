using System;

namespace HubSpotDriver
{
	internal class UriParts
	{
		private Uri uri;

		public UriParts(string address)
		{
			// Throws UriFormatException for a relative or malformed address and
			// ArgumentNullException for null, so every instance holds a parsed absolute URI.
			uri = new Uri(address);
		}

		public string Host()
		{
			string host = uri.Host;
			return host;
		}

		public string AbsolutePath()
		{
			string path = uri.AbsolutePath;
			return path;
		}

		public string LocalPath()
		{
			string path = uri.LocalPath;
			return path;
		}

		public int Port()
		{
			int port = uri.Port;
			return port;
		}

		public string Scheme()
		{
			string scheme = uri.Scheme;
			return scheme;
		}

		public bool IsDefaultPort()
		{
			bool isDefault = uri.IsDefaultPort;
			return isDefault;
		}
	}
}
