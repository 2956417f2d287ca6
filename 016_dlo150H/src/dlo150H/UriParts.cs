/*
 * Parses an address once into a System.Uri and returns its host, paths, port, scheme and
 * default-port flag.
 */
namespace dlo150H {
	internal class UriParts {
		private System.Uri uri;

		/// <summary>
		/// Throws UriFormatException for a malformed or relative address.
		/// </summary>
		public UriParts(string address) {
			this.uri = new System.Uri(address);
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
