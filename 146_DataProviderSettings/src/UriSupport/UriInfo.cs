/*
 * Parses a URL string once into a System.Uri and returns its host, paths, port, scheme and
 * default-port flag through getter methods.
 */
using System;

namespace UriSupport
{
	internal class UriInfo
	{
		public UriInfo(string url)
		{
			// The Uri constructor throws on a null or malformed string, so a bad URL fails here at
			// construction.
			uri = new Uri(url);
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

		private Uri uri;
	}

}
