using System;

namespace Records
{
	/// <summary>
	/// Parses the address once in the constructor so every getter reads the same immutable Uri
	/// instead of re-parsing the string.
	/// </summary>
	internal class UriInfo
	{
		private Uri uri;

		public UriInfo(string url)
		{
			// Throws on a null or relative address, so no instance exists without an absolute Uri.
			this.uri = new Uri(url);
		}

		public string GetHost()
		{
			string host = this.uri.Host;
			return host;
		}

		public string GetAbsolutePath()
		{
			string absolutePath = this.uri.AbsolutePath;
			return absolutePath;
		}

		public string GetLocalPath()
		{
			string localPath = this.uri.LocalPath;
			return localPath;
		}

		public int GetPort()
		{
			// Gives the scheme's default, such as 443 for https, when the address names no port.
			int port = this.uri.Port;
			return port;
		}

		public string GetScheme()
		{
			string scheme = this.uri.Scheme;
			return scheme;
		}

		public bool IsDefaultPort()
		{
			bool isDefaultPort = this.uri.IsDefaultPort;
			return isDefaultPort;
		}
	}
}
