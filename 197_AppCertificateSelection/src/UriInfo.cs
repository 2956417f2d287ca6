using System;


using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace App.CertificateSelection
{
	class UriInfo {
		private System.Uri uri;

		public UriInfo(string uri) {
			// System.Uri throws ArgumentNullException on null and UriFormatException on text it
			// cannot parse, so a bad address fails here rather than in later getters.
			this.uri = new System.Uri(uri);
		}

		public string GetHost() {
			string ret = uri.Host;
			return ret;
		}

		public string GetAbsolutePath() {
			string ret = uri.AbsolutePath;
			return ret;
		}

		public string GetLocalPath() {
			string ret = uri.LocalPath;
			return ret;
		}

		public int GetPort() {
			int ret = uri.Port;
			return ret;
		}

		public string GetScheme() {
			string ret = uri.Scheme;
			return ret;
		}

		/// <summary>
		/// True when the port is the scheme default, for example 443 for https.
		/// </summary>
		public bool IsDefaultPort() {
			bool ret = uri.IsDefaultPort;
			return ret;
		}
	}
}
