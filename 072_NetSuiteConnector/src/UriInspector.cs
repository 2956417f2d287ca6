/*
 * Parses a URI string once in the constructor and exposes parts of the parsed System.Uri through
 * getters that each read the stored instance.
 */
using System;

namespace NetSuiteConnector
{
    class UriInspector
    {
        // Constructors

        public UriInspector(string uriString)
        {
            // A null string throws ArgumentNullException and a malformed one throws
            // UriFormatException, so no instance exists without a parsed URI.
            uri = new System.Uri(uriString);
        }


        // Accessors

        public string GetHost() // Host
        {
            return uri.Host;
        }

        public string GetAbsolutePath() // AbsolutePath
        {
            return uri.AbsolutePath;
        }

        public string GetLocalPath() // LocalPath
        {
            return uri.LocalPath;
        }

        public int GetPort() // Port
        {
            return uri.Port;
        }

        public string GetScheme() // Scheme
        {
            return uri.Scheme;
        }

        public bool IsDefaultPort() // IsDefaultPort
        {
            return uri.IsDefaultPort;
        }


        // Private Fields

        private System.Uri uri;
    }
}
