/*
 * Parses a URL string once into a System.Uri and exposes its host, paths, port and scheme through
 * getters over that parsed value.
 */
namespace FeedDriver
{
	using System;

	internal class UrlParts
	{
		private Uri uri;
		// Methods
		public UrlParts(string url)
		{
			// A relative or malformed URL throws here, so every getter works on an absolute URI.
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
	}
}
