/*
 * Parses an absolute URI once, then returns its parts through getters.
 */
using System;
using App.Labels;

namespace App.Labels
{
	class UriInspector
	{
		private Uri uri;

		public UriInspector(string uriString)
		{
			// Throws on null, relative or malformed input.
			uri=new Uri(uriString);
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

		/// <summary>
		/// Gives the scheme's default port, such as 80 for http, when the string names none.
		/// </summary>
		public int GetPort()
		{
			return uri.Port;
		}

		public string GetScheme()
		{
			return uri.Scheme;
		}

		public bool HasDefaultPort()
		{
			return uri.IsDefaultPort;
		}
	}
}
