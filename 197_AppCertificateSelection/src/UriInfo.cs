/*
 * Parses a URI string once, then gives read-only access to its host, paths, port, scheme and
 * default-port flag from that one System.Uri.
 */
using System;


using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace App.CertificateSelection
{
	class UriInfo {
		private System.Uri uri;

		/// <summary>
		/// System.Uri throws here if the string is null, malformed or relative.
		/// </summary>
		public UriInfo(string uri) {
			this.uri = new System.Uri(uri);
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
