using System;

namespace DataProvider
{
    /// <summary>
    /// The cookie class represents a persistent client side state HTTP cookie..
    /// </summary>
    internal class Cookie
    {
        /// <summary>
        /// The cookie domain.
        /// </summary>
        private string domain;

        /// <summary>
        /// The cookie expiry.
        /// </summary>
        private string expires;

        /// <summary>
        /// The cookie name.
        /// </summary>
        private string name;

        /// <summary>
        /// The cookie path.
        /// </summary>
        private string path;

        /// <summary>
        /// The secure flag.
        /// </summary>
        private bool secure;

        /// <summary>
        /// The cookie value.
        /// </summary>
        private string value;

        /// <summary>
        /// The cookie version.
        /// </summary>
        private bool version;

        /// <summary>
        /// Create a cookie object from an http cookie header string.
        /// </summary>
        /// <returns>A new instance of the Cookie class.</returns>
        /// <param name="header">The cookie header received from an http response.</param>
        public static Cookie Parse(string header)
        {
            TypeMappingList parameters = HeaderParameter.ParseHeader(header);
            // The first name=value pair is the cookie itself, and the later pairs are its
            // attributes.
            if (parameters.U() > 0)
            {
                HeaderParameter first = (HeaderParameter)parameters.U(0);
                string cookieName = first.GetName();
                string cookieValue = first.GetValue();
                // An attribute that is not present comes back as an empty string, not null.
                string cookieExpires = HeaderParameter.GetParamValue(parameters, "expires");
                string cookieDomain = HeaderParameter.GetParamValue(parameters, "domain");
                string cookiePath = HeaderParameter.GetParamValue(parameters, "path");
                // An attribute written without a value, such as a bare secure flag, never enters
                // the parsed list because the parser only keeps items with an equals sign, so the
                // raw header segments are checked for it as well.
                bool isSecure = HeaderParameter.ContainsName(parameters, "secure")
                    || HasBareAttribute(header, "secure");
                // A parsed cookie gets false for the version flag, while the no-argument
                // constructor sets it to true.
                Cookie cookie = new Cookie(cookieName, cookieValue, cookieExpires, cookieDomain, cookiePath, isSecure, false);
                return cookie;
            }

            // A header without any name=value pair gives null rather than an empty cookie.
            return null;
        }

        /// <summary>
        /// Check the attribute segments of a cookie header for a name written without a value.
        /// </summary>
        /// <returns>True if a segment after the first equals the attribute name.</returns>
        /// <param name="header">The cookie header received from an http response.</param>
        /// <param name="attributeName">The attribute name to look for.</param>
        private static bool HasBareAttribute(string header, string attributeName)
        {
            string[] segments = header.Split(';');
            for (int index = 1; index < segments.Length; index++)
            {
                if (string.Equals(segments[index].Trim(), attributeName, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Constructor for Cookie.
        /// </summary>
        public Cookie() : this("", "", "", "", "", false, true)
        {
        }

        /// <summary>
        /// Constructor for Cookie.
        /// </summary>
        /// <param name="cookieName">Cookie name attribute.</param>
        /// <param name="cookieValue">Cookie value attribute.</param>
        /// <param name="cookieExpires">Cookie expires attribute.</param>
        /// <param name="cookieDomain">Cookie domain attribute.</param>
        /// <param name="cookiePath">Cookie path attribute.</param>
        /// <param name="isSecure">Secure attribute.</param>
        /// <param name="isVersion">Cookie version indicator.</param>
        public Cookie(string cookieName, string cookieValue, string cookieExpires, string cookieDomain, string cookiePath, bool isSecure, bool isVersion)
        {
            name = cookieName;
            value = cookieValue;
            expires = cookieExpires;
            domain = cookieDomain;
            path = cookiePath;
            secure = isSecure;
            version = isVersion;
        }

        /// <summary>
        /// Get the cookie name.
        /// </summary>
        /// <returns>The cookie name.</returns>
        public string GetName()
        {
            string result = name;
            return result;
        }

        /// <summary>
        /// Get the cookie value.
        /// </summary>
        /// <returns>The cookie value.</returns>
        public string GetValue()
        {
            string result = value;
            return result;
        }

        /// <summary>
        /// Get the cookie expiry.
        /// </summary>
        /// <returns>The cookie expiry.</returns>
        public string GetExpires()
        {
            string result = expires;
            return result;
        }
    }

    /// <summary>
    /// The Param class represents a name value pair of an item on the HTTP
    /// cookie header, or a single parameter in a WWW link header.
    /// </summary>
    internal sealed class HeaderParameter
    {
        /// <summary>
        /// The url encoding for the value.
        /// </summary>
        private string charset;

        /// <summary>
        /// The url encoding language.
        /// </summary>
        private string language;

        /// <summary>
        /// Helper method to parse a param separated by special characters, for example cookies.
        /// </summary>
        /// <returns>
        /// The parsed string.
        /// </returns>
        /// <param name="chars">
        /// The string char array.
        /// </param>
        /// <param name="start">
        /// The index of the begin of tokenizing.
        /// </param>
        /// <param name="end">
        /// The index of the end of tokeninzing.
        /// </param>
        /// <param name="trim">
        /// If leading and trailing whitespace is removed.
        /// </param>
        /// <param name="unquote">
        /// If quoted strings are allowed.
        /// </param>
        private static string Extract(char[] chars, int start, int end, bool trim, bool unquote)
        {
            if (trim)
            {
                while (start < chars.Length && char.IsWhiteSpace(chars[start]))
                {
                    start++;
                }

                // The end bound stops at start, so a value made only of whitespace becomes an
                // empty string.
                while (end > start && char.IsWhiteSpace(chars[end - 1]))
                {
                    end--;
                }
            }

            if (unquote)
            {
                // Only one quote is removed from each end, and inner or unbalanced quotes are
                // kept, so a value that is just one quote mark becomes empty.
                if (start < end && chars[start] == '"')
                {
                    start++;
                }

                if (start < end && chars[end - 1] == '"')
                {
                    end--;
                }
            }

            string result = new string(chars, start, end - start);
            return result;
        }

        /// <summary>
        /// Parse a set of cookies.
        /// </summary>
        /// <returns>A set containing the parsed params.</returns>
        /// <param name="header">The cookie string to parse.</param>
        public static TypeMappingList ParseHeader(string header)
        {
            TypeMappingList parameters = SplitParameters(header, ';');
            return parameters;
        }

        /// <summary>
        /// URL-decode a string.
        /// </summary>
        /// <param name="text">The string to decode.</param>
        /// <param name="encoding">The character encoding.</param>
        /// <param name="lang">The language encoding.</param>
        private static string UrlDecode(string text, string encoding, string lang)
        {
            byte[] bytes = StringUtil.xx(text);
            BodyStream buffer = new BodyStream();
            int index = 0;
            while (index < bytes.Length)
            {
                byte current = bytes[index++];
                // Each percent sign uses the next two bytes as an escape; a sequence cut short at
                // the end of the text is kept as literal bytes.
                if (current == '%' && index + 1 < bytes.Length)
                {
                    current = StringUtil.Uw(bytes, index);
                    index += 2;
                }
                buffer.LR(current);
            }

            // The language is passed in but only the charset takes part in decoding.
            string result = StringUtil.rH(buffer.r(), encoding);
            return result;
        }

        /// <summary>
        /// Helper method for splitting parsing for the http header stream.
        /// </summary>
        /// <returns>The set of parsed params.</returns>
        /// <param name="text">The string to parse with parameter semantics.</param>
        /// <param name="delimiter">The delimiter separating the params.</param>
        public static TypeMappingList SplitParameters(string text, char delimiter)
        {
            TypeMappingList list = new TypeMappingList();
            int state = 0;
            int start = 0;
            int pos = 0;
            string name = "";
            string value = "";
            bool inQuotes = false;
            char[] chars = new char[0];
            if (text != null && text.Length > 0)
            {
                chars = text.ToCharArray();
            }

            // State 0 reads a name up to its equals sign and state 1 reads a value up to the
            // delimiter outside quotes.
            for (start = pos = 0; pos < chars.Length; pos++)
            {
                char ch = chars[pos];
                switch (state)
                {
                case 0:
                    // Name parsing always splits on a semicolon whatever delimiter was passed, so
                    // text before an equals sign is cut at the last semicolon, and a segment with
                    // no equals sign is dropped.
                    if (ch == ';')
                    {
                        start = pos + 1;
                    }
                    else if (ch == '=')
                    {
                        name = Extract(chars, start, pos, true, false);
                        start = pos + 1;
                        state = 1;
                    }
                    break;
                case 1:
                    if (ch == '"')
                    {
                        // Quotes only toggle the state, so a delimiter inside a quoted value does
                        // not end the value.
                        inQuotes = !inQuotes;
                    }
                    else if (ch == delimiter && !inQuotes)
                    {
                        value = Extract(chars, start, pos, true, true);
                        list.x(new HeaderParameter(name, value));
                        start = pos + 1;
                        state = 0;
                    }
                    break;
                }
            }

            if (state == 1)
            {
                // The final value has no trailing delimiter and is added here, while a trailing
                // name with no equals sign is dropped.
                value = Extract(chars, start, pos, true, true);
                list.x(new HeaderParameter(name, value));
            }

            string prefix = "";
            string charsetName = "";
            string languageName = "";
            HeaderParameter continued = null;
            for (int index = 0; index < list.U(); index++)
            {
                HeaderParameter param = (HeaderParameter)list.U(index);
                name = param.GetName();
                value = param.GetValue();
                // A name like title*0* is the first part of a continued parameter, and later parts
                // such as title*1 are appended to it.
                int partIndex = name.IndexOf("*0");
                // The test needs greater than zero, so a name that starts with *0 is not treated
                // as a continuation.
                if (partIndex > 0)
                {
                    // The prefix keeps the name up to and including the asterisk, for example
                    // title*, so only parts named title* plus a number match it.
                    prefix = StringSlicer.g(name, 0, partIndex + 1);
                    continued = param;
                    param.SetName(StringSlicer.g(name, 0, partIndex));
                }

                if (name.EndsWith("*"))
                {
                    if (partIndex < 0)
                    {
                        param.SetName(StringSlicer.g(name, 0, name.Length - 1));
                    }

                    int firstQuote = value.IndexOf('\'', 0);
                    int secondQuote = value.IndexOf('\'', firstQuote + 1);
                    // An extended value written as charset'language'text is split apart, for
                    // example utf-8'en'a%20b gives charset utf-8, language en and the text a%20b.
                    if (firstQuote > 0 && secondQuote > firstQuote)
                    {
                        charsetName = StringSlicer.g(value, 0, firstQuote);
                        languageName = StringSlicer.g(value, firstQuote + 1, secondQuote);
                        value = StringSlicer.j(value, secondQuote + 1);
                        param.charset = charsetName;
                        param.language = languageName;
                    }

                    param.isEncoded = true;
                    param.SetValue(value);
                }

                // A continuation part is merged into the first part and removed, and index is
                // stepped back so the item that moves into its slot is not skipped.
                if (continued != null && partIndex < 0)
                {
                    if (name.StartsWith(prefix))
                    {
                        continued.SetValue(continued.GetValue() + value);
                        list.B(index);
                    }
                    else
                    {
                        continued = null;
                        prefix = "";
                    }

                    // When a non-matching name ends the continuation, index still steps back, so
                    // the same item is looked at again with no continuation open.
                    index--;
                }
            }

            for (int index = 0; index < list.U(); index++)
            {
                HeaderParameter param = (HeaderParameter)list.U(index);
                if (param.isEncoded)
                {
                    // Decoding happens after all parts are joined, so an escape split across two
                    // parts is still decoded correctly.
                    param.DecodeValue();
                }
            }

            TypeMappingList result = list;
            return result;
        }

        /// <summary>
        /// Check if there is a param with matching name.
        /// </summary>
        /// <returns>
        /// True if exists, and false if it does not.
        /// </returns>
        /// <param name="parameters">
        /// The set of cookie parameters.
        /// </param>
        /// <param name="name">
        /// The name of the query parameter.
        /// </param>
        public static bool ContainsName(TypeMappingList parameters, string name)
        {
            for (int index = 0; index < parameters.U(); index++)
            {
                HeaderParameter param = (HeaderParameter)parameters.U(index);
                if (param.MatchesName(name))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Get the param value with matching name.
        /// </summary>
        /// <returns>
        /// The param value, or empty string if non-existent.
        /// </returns>
        /// <param name="parameters">
        /// The set of cookie parameters.
        /// </param>
        /// <param name="name">
        /// The name of the query parameter.
        /// </param>
        public static string GetParamValue(TypeMappingList parameters, string name)
        {
            for (int index = 0; index < parameters.U(); index++)
            {
                HeaderParameter param = (HeaderParameter)parameters.U(index);
                if (param.MatchesName(name))
                {
                    return param.GetValue();
                }
            }

            return "";
        }

        /// <summary>
        /// The param name.
        /// </summary>
        private string name = "";

        /// <summary>
        /// The param value.
        /// </summary>
        private string value = "";

        /// <summary>
        /// Boolean to indicate if this param value is url encoded.
        /// </summary>
        private bool isEncoded = false;

        /// <summary>
        /// Initializes a new instance of the Param class.
        /// </summary>
        /// <param name="paramName">The param name.</param>
        /// <param name="paramValue">The param value.</param>
        public HeaderParameter(string paramName, string paramValue)
        {
            name = paramName;
            value = paramValue;
        }

        /// <summary>
        /// Set the param name.
        /// </summary>
        /// <param name="paramName">The name of the param.</param>
        public void SetName(string paramName)
        {
            name = paramName;
        }

        /// <summary>
        /// Get the param name.
        /// </summary>
        /// <returns>The param name.</returns>
        public string GetName()
        {
            string result = name;
            return result;
        }

        /// <summary>
        /// Set the param value.
        /// </summary>
        /// <param name="paramValue">The param value.</param>
        public void SetValue(string paramValue)
        {
            value = paramValue;
        }

        /// <summary>
        /// Get the param value.
        /// </summary>
        /// <returns>The param value.</returns>
        public string GetValue()
        {
            string result = value;
            return result;
        }

        /// <summary>
        /// Indicator if the name of the param matches the provided name argument.
        /// </summary>
        /// <returns>True if the name of the param matches the argument.</returns>
        /// <param name="paramName">The param name to match.</param>
        public bool MatchesName(string paramName)
        {
            // The match uses StringSlicer.I, so the result depends on that helper's handling of
            // case.
            bool matches = StringSlicer.I(paramName, name);
            return matches;
        }

        /// <summary>
        /// Get the string representation of the param.
        /// </summary>
        /// <returns>The param {name,value} pair.</returns>
        public override string ToString()
        {
            string result = name + "=\"" + value + "\"";
            return result;
        }

        /// <summary>
        /// Helper method to url decode the param value.
        /// </summary>
        private void DecodeValue()
        {
            if (!isEncoded)
            {
                return;
            }

            value = UrlDecode(value, charset, language);
        }
    }
}
