namespace FeedDriver
{
	using System;

	internal class UrlParts
	{
		private Uri uri;
		// Methods
		public UrlParts(string url)
		{
			// Throws UriFormatException on a relative or malformed address and
			// ArgumentNullException on null, so every instance holds an absolute address.
			uri = new Uri(url);
		}


		public string GetHost()
		{
			string host = uri.Host;
			return host;
		}
		public string GetAbsolutePath()
		{
			string path = uri.AbsolutePath;
			return path;
		}
		public string GetLocalPath()
		{
			// For file addresses this gives an OS-style path with escapes decoded, while
			// AbsolutePath keeps them escaped.
			string path = uri.LocalPath;
			return path;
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
			bool isDefault = uri.IsDefaultPort;
			return isDefault;
		}
	}
}
