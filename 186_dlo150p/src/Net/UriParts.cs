/*
 * Parses an address once into a System.Uri and exposes parts of it through getters.
 */
namespace Net
{
	using System;

	class UriParts
	{
		private Uri uri;

		public UriParts(string address)
		{
			// The Uri constructor throws on a null or unparseable address, so an instance always
			// holds a parsed URI.
			this.uri = new Uri(address);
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
			// When the address gives no port, this is the scheme's default, such as 80 for http.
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
