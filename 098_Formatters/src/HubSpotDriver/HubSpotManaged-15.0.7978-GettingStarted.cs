/*
 * Parses an address string into a System.Uri once, then exposes its host, paths, port, scheme and
 * default-port flag through accessor methods.
 */
using System;

namespace HubSpotDriver
{
	internal class UriParts
	{
		private Uri uri;

		public UriParts(string address)
		{
			// A null, relative or malformed address throws here, so a built instance always holds
			// a parsed absolute Uri.
			uri = new Uri(address);
		}

		public string Host()
		{
			return uri.Host;
		}

		public string AbsolutePath()
		{
			return uri.AbsolutePath;
		}

		public string LocalPath()
		{
			return uri.LocalPath;
		}

		public int Port()
		{
			return uri.Port;
		}

		public string Scheme()
		{
			return uri.Scheme;
		}

		public bool IsDefaultPort()
		{
			// True when the port matches the scheme's usual one, as with port 443 for https.
			return uri.IsDefaultPort;
		}
	}
}
