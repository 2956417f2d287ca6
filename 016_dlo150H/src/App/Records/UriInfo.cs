/*
 * Parses a URI string once and exposes its host, paths, port and scheme through getters.
 */
namespace App.Records
{
	internal class UriInfo
	{
		private System.Uri uri;

		public UriInfo(string uriString)
		{
			// Throws for a null, relative or malformed string, so every instance holds an absolute
			// URI.
			this.uri = new System.Uri(uriString);
		}
		public string GetHost() {
            return this.uri.Host;
        }

        public string GetAbsolutePath() {
            return this.uri.AbsolutePath;
        }

        public string GetLocalPath() {
            return this.uri.LocalPath;
        }

        public int GetPort() {
            return this.uri.Port;
        }
        public string GetScheme() {
            return this.uri.Scheme;
        }
        public bool IsDefaultPort() {
            return this.uri.IsDefaultPort;
        }
	}
}
