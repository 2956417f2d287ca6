/*
 * Parses a URL string once into a Uri and exposes its host, paths, port, scheme and default-port
 * flag through getters.
 */
using System;

namespace Records
{
	internal class UriInfo
	{
		private Uri uri;

		public UriInfo(string url)
		{
			// Throws on null, relative or malformed input, so each getter can rely on a parsed
			// absolute URI.
			this.uri = new Uri(url);
		}

		public string GetHost()
		{
			return this.uri.Host;
		}

		public string GetAbsolutePath()
		{
			return this.uri.AbsolutePath;
		}

		public string GetLocalPath()
		{
			return this.uri.LocalPath;
		}

		public int GetPort()
		{
			return this.uri.Port;
		}

		public string GetScheme()
		{
			return this.uri.Scheme;
		}

		public bool IsDefaultPort()
		{
			return this.uri.IsDefaultPort;
		}
	}
}
