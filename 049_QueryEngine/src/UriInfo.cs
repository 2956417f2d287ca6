/*
 * Wraps System.Uri to expose a few of its parts; the constructor throws UriFormatException for a
 * string that is not an absolute URI.
 */
using System;

namespace QueryEngine {
	internal class UriInfo {
		private Uri uri;
		private readonly string original;

		public UriInfo(string str) {
			uri = new Uri(str);
			original = str;
		}

		public string GetHost() {
			return uri.Host;
		}

		public string GetAbsolutePath() {
			return uri.AbsolutePath;
		}

		public string GetLocalPath() {
			return uri.LocalPath;
		}

		public int GetPort() {
			return uri.Port;
		}

		public string GetScheme() {
			return uri.Scheme;
		}

		public bool IsDefaultPort() {
			return uri.IsDefaultPort;
		}
	}
}
