/*
 * Parses an address once into a Uri and exposes its host, paths, port and scheme through getters.
 */
using System;

namespace SharePointProvider
{
		internal class UriInspector
		{
				private Uri uri;
				/// <summary>
				/// Throws UriFormatException for malformed or relative addresses.
				/// </summary>
				public UriInspector(string address){uri = new Uri(address);}
				public string GetHost(){return uri.Host;}
				public string GetAbsolutePath(){return uri.AbsolutePath;}
				public string GetLocalPath(){return uri.LocalPath;}
				public int GetPort(){return uri.Port;}
				public string GetScheme(){return uri.Scheme;}
				public bool IsDefaultPort(){return uri.IsDefaultPort;}
		}
}
