/*
 * Parses a string once into a System.Uri and exposes parts of it through getters.
 */
using System;

namespace UriUtilities
{
	internal class UriParts
	{
		internal static char[] CharacterTable;

		#region UriParts

		/// <summary>
		/// A null string throws ArgumentNullException; a relative or malformed one throws
		/// UriFormatException.
		/// </summary>
		public UriParts(string s)
		{
			this.uri = new Uri(s);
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
		#endregion
	}
}
