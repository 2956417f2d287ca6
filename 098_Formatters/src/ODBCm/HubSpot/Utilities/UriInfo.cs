using System;
namespace ODBCm.HubSpot.Utilities
{
	internal class UriInfo
	{
		public UriInfo(string text)
		{
			// new Uri throws on null or on text that is not an absolute URI, so a bad address
			// fails here rather than in the getters.
			this.uri = new Uri(text);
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

		/// <summary>
		/// True when no port is written or the written port equals the scheme's default.
		/// </summary>
		public bool IsDefaultPort()
		{
			bool isDefaultPort = this.uri.IsDefaultPort;
			return isDefaultPort;
		}

		private Uri uri;
	}
}
