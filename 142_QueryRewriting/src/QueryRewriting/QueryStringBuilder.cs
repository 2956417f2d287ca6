/*
 * Builds a resource string followed by a query string made from named parameters, each holding a
 * list of values in insertion order. The constructor splits any "?" query off the resource and
 * loads its name=value pairs through AddParam. AddParam appends values, and PrependParam passes a
 * value with index 0 to an existing list's F. ToString reassembles everything, joining each name's
 * values with commas when joinValues is set and passing values through ImportHelpers.dk while
 * encoding is on. Values parsed from the resource are stored as written, so with encoding on they
 * pass through dk again on output.
 */
using System;

namespace QueryRewriting
{
    internal class QueryStringBuilder
    {
        private readonly string baseResource;
        /// <summary>
        /// Each name maps to its values; the order of names in the output follows parameters.kt().
        /// </summary>
        private ContextVariableDictionary<string, ItemList<string>> parameters;
        /// <summary>
        /// On by default; SetEncodeValues can switch it off.
        /// </summary>
        private bool encodeValues = true;
        private bool joinValues = true;

        public QueryStringBuilder(string resource)
        {
            parameters = new ContextVariableDictionary<string, ItemList<string>>();
            baseResource = ParseResource(resource);
        }

        public void AddParam(string name, string value)
        {
            // The first value for a name creates its list, so AddParam never leaves a name mapped
            // to an empty list.
            if (!parameters.ContainsKey(name))
            {
                parameters.D(name, new ItemList<string>());
            }
            parameters.m(name).Add(value);
        }

        public void PrependParam(string name, string value)
        {
            // An unknown name is ignored; this method never creates a parameter.
            if (parameters.ContainsKey(name))
            {
                parameters.m(name).F(0, value);
            }
        }

        public bool HasParam(string name)
        {
            bool found = parameters.ContainsKey(name);
            return found;
        }

        private void AppendParam(CharBuffer buffer, string name, string value, bool first)
        {
            // Every pair except the first gets an "&" in front.
            if (!first)
            {
                buffer.pI("&");
            }
            buffer.pI(name);
            buffer.pI("=");
            buffer.pI(encodeValues ? ImportHelpers.dk(value) : value);
        }

        public override string ToString()
        {
            string result;
            // With no parameters the bare resource is returned, with no "?".
            if (parameters.kC() == 0)
            {
                result = baseResource;
            }
            else
            {
                CharBuffer buffer = new CharBuffer(baseResource);
                KeyEnumerator keys = parameters.kt();
                // The separator is "?" unless the base already contains one, in which case it is
                // "&".
                bool first = !baseResource.Contains("?");
                buffer.pI(first ? "?" : "&");
                // Reset to true because the separator was just written, so the first pair must not
                // add its own "&".
                first = true;
                while (keys.If())
                {
                    string name = (string) keys.Iq();
                    if (joinValues)
                    {
                        // Example: name "ids" with values "1" and "2" gives "ids=1,2"; with
                        // encoding on, the joined string passes through dk as a whole.
                        string value = ImportHelpers.SU(",", parameters.m(name));
                        AppendParam(buffer, name, value, first);
                        first = false;
                    }
                    else
                    {
                        ItemEnumerator<string> values = parameters.m(name).m();
                        try
                        {
                            while (values.MoveNext())
                            {
                                AppendParam(buffer, name, values.Current, first);
                                first = false;
                            }
                        }
                        finally
                        {
                            if (values != null)
                            {
                                ((IDisposable) values).Dispose();
                            }
                        }
                    }
                }
                result = buffer.ToString();
            }
            return result;
        }

        public void SetEncodeValues(bool encode)
        {
            encodeValues = encode;
        }

        /**
     * If the string contains a query string, parse it and add the query parameters
     * to the map.
     * @param resource the resource string.
     * @return resource string without the query string.
     */
        private string ParseResource(string resource)
        {
            string result;
            // Only parts[0] and parts[1] are used. Pairs without "=" are dropped, and the split is
            // at the first "=", so "a=b=c" gives name "a" and value "b=c".
            if (ImportHelpers.be(resource, "?", false))
            {
                string[] parts = ImportHelpers.SN(resource, "?");
                string path = parts[0];
                string query = parts[1];
                string[] pairs = ImportHelpers.SN(query, "&");
                foreach (string pair in pairs)
                {
                    if (ImportHelpers.be(pair, "=", false))
                    {
                        int separator = pair.IndexOf('=');
                        AddParam(pair.Substring(0, separator), pair.Substring(separator + 1));
                    }
                }
                result = path;
            }
            else
            {
                result = resource;
            }
            return result;
        }
    }
}
