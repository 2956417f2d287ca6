/*
 * Parses a URI string once at construction and answers host, path, port and scheme queries from
 * that stored System.Uri, with no further parsing.
 */
using System;
namespace ODBCm.HubSpot.Utilities
{
	internal class UriInfo
	{
		public UriInfo(string text)
		{
			// A relative or malformed string throws UriFormatException, and null throws
			// ArgumentNullException.
			this.uri = new Uri(text);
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

		private Uri uri;
	}
}
