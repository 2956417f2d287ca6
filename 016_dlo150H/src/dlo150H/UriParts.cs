namespace dlo150H {
	internal class UriParts {
		private System.Uri uri;

		public UriParts(string address) {
			// System.Uri throws on a relative or malformed address, so an object is only built for
			// a valid absolute address.
			this.uri = new System.Uri(address);
		}

		public string GetHost() {
			string result = uri.Host;
			return result;
		}

		public string GetAbsolutePath() {
			string result = uri.AbsolutePath;
			return result;
		}

		public string GetLocalPath() {
			string result = uri.LocalPath;
			return result;
		}

		/// <summary>
		/// When the address has no explicit port, the scheme's default port is returned.
		/// </summary>
		public int GetPort() {
			int result = uri.Port;
			return result;
		}

		public string GetScheme() {
			string result = uri.Scheme;
			return result;
		}

		public bool IsDefaultPort() {
			bool result = uri.IsDefaultPort;
			return result;
		}
	}
}
