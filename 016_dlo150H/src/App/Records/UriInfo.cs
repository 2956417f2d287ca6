namespace App.Records
{
	/// <summary>
	/// Wraps one System.Uri parsed once at construction; every getter reads from that instance, so
	/// the address cannot change after creation.
	/// </summary>
	internal class UriInfo
	{
		private System.Uri uri;

		public UriInfo(string uriString)
		{
			// Throws for a null, relative or malformed string, so a constructed instance always
			// holds an absolute address.
			this.uri = new System.Uri(uriString);
		}
		public string GetHost() {
            string host = this.uri.Host;
            return host;
        }

        public string GetAbsolutePath() {
            string absolutePath = this.uri.AbsolutePath;
            return absolutePath;
        }

        public string GetLocalPath() {
            // Unlike AbsolutePath, this is unescaped.
            string localPath = this.uri.LocalPath;
            return localPath;
        }

        public int GetPort() {
            int port = this.uri.Port;
            return port;
        }
        public string GetScheme() {
            string scheme = this.uri.Scheme;
            return scheme;
        }
        public bool IsDefaultPort() {
            bool isDefaultPort = this.uri.IsDefaultPort;
            return isDefaultPort;
        }
	}
}
