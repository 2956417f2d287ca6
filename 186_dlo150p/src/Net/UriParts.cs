namespace Net
{
	using System;

	/// <summary>
	/// Thin wrapper over System.Uri; the address is parsed once in the constructor, so every getter
	/// reads the same immutable parsed value.
	/// </summary>
	class UriParts
	{
		private Uri uri;

		public UriParts(string address)
		{
			// System.Uri throws on a null or relative address, so a bad address fails here rather
			// than in a later getter.
			this.uri = new Uri(address);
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
			// True when the port is omitted or equals the scheme's standard port, such as 443 for
			// https.
			bool isDefaultPort = this.uri.IsDefaultPort;
			return isDefaultPort;
		}
	}
}
