using System;
using App.Labels;

namespace App.Labels
{
	class UriInspector
	{
		private Uri uri;

		public UriInspector(string uriString)
		{
			// Throws ArgumentNullException on null and UriFormatException on malformed or relative
			// input, so every getter can rely on an absolute uri.
			uri=new Uri(uriString);
		}

		public string GetHost()
		{
			string host=uri.Host;
			return host;
		}

		public string GetAbsolutePath()
		{
			string absolutePath=uri.AbsolutePath;
			return absolutePath;
		}

		public string GetLocalPath()
		{
			string localPath=uri.LocalPath;
			return localPath;
		}

		/// <summary>
		/// Returns -1 when no port is given and the scheme has no default.
		/// </summary>
		public int GetPort()
		{
			int port=uri.Port;
			return port;
		}

		public string GetScheme()
		{
			string scheme=uri.Scheme;
			return scheme;
		}

		public bool HasDefaultPort()
		{
			bool isDefaultPort=uri.IsDefaultPort;
			return isDefaultPort;
		}
	}
}
