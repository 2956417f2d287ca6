using System;

namespace App.ConnectionMetadata
{
    /// <summary>
    /// Encapsulates a URL and its optional querystring.
    /// </summary>
    class UrlQuery
    {
        private readonly string _urlText;
        private LookupTable<string, HeaderList<string>> _querystring;
        private bool _doEncoding = true;
        private bool _mergeMultipleValues = true;

        /// <summary>
        /// Initializes a new instance of Url, using the specified urlt.
        /// </summary>
        /// <param name="url">Base url with optional querystring.</param>
        public UrlQuery(string url)
        {
            this._querystring = new LookupTable<string, HeaderList<string>>();
            this._urlText = ParseQuerystring(url);
        }

        /// <summary>
        /// Adds a querystring to the Url.
        /// </summary>
        /// <param name="key">Key to add</param>
        /// <param name="value">Value</param>
        public void AddParameter(string key, string value) {
            // The list is created on first use so repeated keys append rather than replace.
            if (!_querystring.ContainsKey(key)) {
              _querystring.Put(key, new HeaderList<string>());
            }
            _querystring.Get(key).Add(value);
        }

        /// <summary>
        /// Gets whether the key exists in the url.
        /// </summary>
        /// <param name="key">Key to check.</param>
        /// <returns>True if exists, or false.</returns>
        public bool HasParameter(string key) {
            return _querystring.ContainsKey(key);
        }

        private void _AppendUrl(UrlBuilder sb, string key, string value, bool first) {
            sb.Append((first) ? "" : "&");
            sb.Append(key);
            sb.Append("=");
            // Only the value is encoded; the key is written as given.
            sb.Append(_doEncoding ? KeywordValidator.UrlEncode(value) : value);
        }

        /// <summary>
        /// Returns the string representation of the url.
        /// </summary>
        /// <returns>Full Url.</returns>
        public override string ToString()
        {
            bool first = true;

            // With no parameters the stored URL is returned as is, so a base URL that had only
            // malformed pairs comes back without its "?" part.
            if (_querystring.Size() == 0) return _urlText;

            UrlBuilder ret = new UrlBuilder(_urlText);
            Enumerator enm = _querystring.GetKeyEnumerator();

            // Add the beginning '?' chracter and account for the potential
            // base url with querystring.
            first = (_urlText.Contains("?")) ? false : true;
            ret.Append( (first)? "?" : "&" );

            while (enm.MoveNext()) {
                string key = (string)enm.Current();
                // Merged mode writes each key once with its values joined by commas, e.g. a=1 and
                // a=2 become "a=1,2"; the joined text is encoded as one value, so the comma is
                // encoded too when encoding is on.
                if (_mergeMultipleValues) {
                    string values = KeywordValidator.Join(",", _querystring.Get(key));
                    _AppendUrl(ret, key, values, first);
                    first = false;
                } else {
                    // Unmerged mode repeats the key once per value, e.g. "a=1&a=2".
                    ParameterEnumerator<string> lstEnm = _querystring.Get(key).Iterator();
                    try {
                        while (lstEnm.MoveNext()) {
                            string value = lstEnm.Current;
                            _AppendUrl(ret, key, value, first);
                            first = false;
                        }
                    } finally {
                        if (lstEnm != null) {
                            ((IDisposable)lstEnm).Dispose();
                        }
                    }
                }
            }
            return ret.ToString();
        }


        /// <summary>
        /// Simple method for parsing a url with querystring, and inserting
        /// them into the querystring collection. The Uri classes
        /// do not seem to handle all querystrings of the format we
        /// are expecting.
        /// </summary>
        /// <param name="full_url">The full URL to parse</param>
        /// <returns>The url without querystring.</returns>
        private string ParseQuerystring(string full_url)
        {
            string[] split;
            string url;
            string querystring;
            string[] qs;
            string[] kPair;

            if (full_url.Contains("?"))
            {
                // Split on every "?", so any text after a second "?" is dropped.
                split = full_url.Split('?');
                url = split[0];
                querystring = split[1];
                qs = querystring.Split('&');
                for (int i = 0; i < qs.Length; i++)
                {
                    string keyPair = qs[i];
                    // Pairs without "=" (such as a bare flag) are skipped and lost from the
                    // rebuilt URL.
                    if (!keyPair.Contains("=")) continue;
                    kPair = keyPair.Split(new char[] { '=' }, 2);
                    // The value is everything after the first "=", so "a=b=c" stores "b=c";
                    // repeated keys collect in one list.
                    AddParameter(kPair[0], _doEncoding ? Uri.UnescapeDataString(kPair[1]) : kPair[1]);
                }
                return url;
            }
            return full_url;
        }

    }
}
