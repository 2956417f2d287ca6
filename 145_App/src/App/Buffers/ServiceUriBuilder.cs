namespace App.Buffers {
    using System;

    /// <summary>
    /// Helper class to parse and reconstruct URLs
    /// </summary>
    internal class ServiceUriBuilder {
        // URL scheme, e.g. "https"
        private string scheme;

        // domain or host name 
        private string host;

        private readonly IntList<string> pathSegments = new IntList<string>();

        private readonly KeyValueMap<string, string> queryParameters = new KeyValueMap<string, string>();

        // port number, or -1 if not set
        private int port = -1;

        // true if the path ends with a slash
        private bool trailingSlash = false;

        /// <summary>
        /// Utility object to assist with series of URL manipulations.
        /// </summary>
        public ServiceUriBuilder() : 
                base() {
        }

        /// <inherits/>
        public override string ToString() {
            // The string form is always URL-encoded.
            string result = Build(true);
            return result;
        }

        /// <summary>
        /// Convert back to a string
        /// </summary>
        /// <param name="encode">true if should do URL encoding</param>
        /// <returns>string</returns>
        public string Build(bool encode) {
            string baseUrl = BuildBase(encode);
            StringBuilderWrapper builder = new StringBuilderWrapper(baseUrl);
            string query = BuildQuery(encode);
            // "?" is only added when at least one query parameter exists.
            if (!StringHelper.Uh(query)) {
                builder.sT("?").sT(query);
            }
            string result = builder.ToString();
            return result;
        }

        /// <summary>
        /// Convert back to a string for headers
        /// </summary>
        /// <param name="encode">true if should do URL encoding</param>
        /// <returns>string</returns>
        public string BuildBase(bool encode) {
            StringBuilderWrapper builder = new StringBuilderWrapper();
            if (scheme != null) {
                builder.sT(scheme).sT("://");
            }
            string authority = this.GetAuthority();
            if (authority != null) {
                builder.sT(authority);
            }
            string path = BuildPath(encode);
            builder.sT(path);
            string result = builder.ToString();
            return result;
        }

        /// <summary>
        /// Convert back to a string for path
        /// </summary>
        /// <param name="encode">true if should do URL encoding</param>
        /// <returns>string</returns>
        public string BuildPath(bool encode) {
            IntList<string> segments;
            if (encode) {
                segments = new IntList<string>(pathSegments.qX());
                ItemEnumerator<string> items = pathSegments.L();
                try {
                    while (true == items.MoveNext()) {
                        string segment = (string)items.get_Current();
                        segments.Add(StringHelper.Uo(segment));
                    }
                } finally {
                    if (items != null) {
                        ((IDisposable)items).Dispose();
                    }
                }
            } else {
                segments = pathSegments;
            }
            StringBuilderWrapper builder = new StringBuilderWrapper();
            if (segments.qX() != 0) {
                // With no segments there is no leading slash, so an empty path with trailingSlash
                // gives "/".
                builder.sT("/").sT(StringHelper.yH("/", segments));
            }
            if (trailingSlash) {
                builder.sT("/");
            }
            string result = builder.ToString();
            return result;
        }

        /// <summary>
        /// Convert back to a string for query string
        /// </summary>
        /// <param name="encode">true if should do URL encoding</param>
        /// <returns>string</returns>
        public string BuildQuery(bool encode) {
            StringBuilderWrapper builder = new StringBuilderWrapper();
            string[] keys = StringHelper.Rh<string, string>(this.queryParameters);
            for (int index = 0; index < keys.Length; index++) {
                string key = (string)(keys[index]);
                string value = ((string)this.queryParameters.K(key));
                string name = (encode ? StringHelper.Uo(key) : key);
                string text = (encode ? StringHelper.Uo(value) : value);
                // Each pair is followed by "&", and the last one is removed below, e.g. a=1&b=2.
                builder.sT(name).sT("=").sT(text).sT("&");
            }
            if (builder.S() != 0) {
                builder.v(builder.S() - 1);
            }
            string result = builder.ToString();
            return result;
        }

        /// <summary>
        /// Convert back to a <code>domain:port</code> string.
        /// </summary>
        /// <returns>domain and possibly port number</returns>
        public string GetAuthority() {
            string result;
            if (host == null) {
                result = null;
            } else if (port < 0) {
                result = host;
            } else {
                // The port is only added when it is zero or more.
                result = host + ":" + port;
            }
            return result;
        }
    }
}
