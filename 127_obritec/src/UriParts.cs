/*
 * Parses an address once into a System.Uri and exposes its host, paths, port and scheme through
 * accessor methods.
 */
using System;

namespace obritec
{
	internal class UriParts
	{
		private Uri uri;

		public UriParts(string address)
		{
			// Malformed or relative addresses throw here, so an instance always holds a parsed
			// absolute URI.
			uri = new Uri(address);
		}

		public string GetHost()
		{
			return uri.Host;
		}

		public string GetAbsolutePath()
		{
			return uri.AbsolutePath;
		}

		public string GetLocalPath()
		{
			return uri.LocalPath;
		}

		public int GetPort()
		{
			// When the address has no explicit port, this is the scheme's default, such as 80 for
			// http.
			return uri.Port;
		}

		public string GetScheme()
		{
			return uri.Scheme;
		}

		public bool IsDefaultPort()
		{
			return uri.IsDefaultPort;
		}
	}
}
