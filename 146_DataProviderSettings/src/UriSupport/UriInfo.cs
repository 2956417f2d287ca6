using System;

namespace UriSupport
{
	internal class UriInfo
	{
		public UriInfo(string url)
		{
			// Throws ArgumentNullException on null and UriFormatException on text that isn't an
			// absolute URI, so a constructed instance always holds a parsed address.
			uri = new Uri(url);
		}

		public string GetHost()
		{
			var host = uri.Host;
			return host;
		}

		public string GetAbsolutePath()
		{
			var absolutePath = uri.AbsolutePath;
			return absolutePath;
		}

		public string GetLocalPath()
		{
			var localPath = uri.LocalPath;
			return localPath;
		}

		/// <summary>
		/// Without an explicit port, returns the scheme's default, e.g. 443 for https.
		/// </summary>
		public int GetPort()
		{
			var port = uri.Port;
			return port;
		}

		public string GetScheme()
		{
			var scheme = uri.Scheme;
			return scheme;
		}

		public bool IsDefaultPort()
		{
			var isDefaultPort = uri.IsDefaultPort;
			return isDefaultPort;
		}

		private Uri uri;
	}

}
