using System;

namespace DataProvider
{
	/// <summary>
	/// Builds fault objects and error messages from the response data of a request.
	/// </summary>
	internal class ResponseBuilder
	{
        /// <summary>
		/// The default error code.
        /// </summary>
        protected internal static readonly string DefaultErrorCode = "500";

		/// <summary>
		/// The response charset, defaults to utf-8.
		/// </summary>
        private string charset = "utf-8";

        /// <summary>
		/// The response xml data.
        /// </summary>
        private XmlNavigator xml = null;

        /// <summary>
		/// The response json object.
        /// </summary>
        private JsonResponseReader json = null;

        /// <summary>
		/// The error code found in the response.
        /// </summary>
        private string lastError = null;

        /// <summary>
		/// String builder for the error messages.
        /// </summary>
        private SqlBuilder errors = new SqlBuilder();

        /// <summary>
        /// Collection of the error messages.
        /// </summary>
        internal ItemList<string> seenMessages = new ItemList<string>();

        /// <summary>
        /// Boolean to indicate if all values of a message node are joined instead of taking the first one.
        /// </summary>
        private bool joinAllValues = false;

        /// <summary>
		/// Paths of the error codes in the response.
        /// </summary>
        protected internal ItemList<string> primaryEntries = null;

        /// <summary>
		/// Paths of the error messages in the response.
        /// </summary>
        protected internal ItemList<string> secondaryEntries = null;

        /// <summary>
		/// Rules matching known faults in the response.
        /// </summary>
        protected internal ItemList<ParseErrorDetails> errorRules = null;

        /// <summary>
		/// The status code from the response.
        /// </summary>
        private int statusCode = 0;

        /// <summary>
        /// Instantiates a new instance of the class for the response of the given request.
        /// </summary>
        /// <param name="request">Request for connection details.</param>
        /// <param name="protocol">Protocol with the supported fault formats.</param>
        public ResponseBuilder(HttpRequest request, HttpRequest2 protocol) : this(request.GetContentType(), protocol)
        {
            // The status code is set after the delegated constructor has already chosen the JSON
            // or XML reader from the content type.
            SetStatusCode(request.GetStatusCode());
        }

        /// <summary>
        /// Instantiates a new instance of the class.
        /// </summary>
        /// <param name="contentType">The response content type attribute.</param>
        /// <param name="protocol">Protocol with the supported fault formats.</param>
        public ResponseBuilder(string contentType, HttpRequest2 protocol)
        {
            string[] parts;
            string found;
            int index;
            string[] pair;
            if (!StringUtil.vO(contentType))
            {
                parts = StringUtil.ti(contentType, true, ";");
                found = null;
                index = 0;
                while (index < parts.Length)
                {
                    // A parameter named charset is found only if it starts the segment exactly,
                    // and when several appear the last valid one wins.
                    if (parts[index].StartsWith("charset"))
                    {
                        pair = StringUtil.ti(parts[index], true, "=");
                        if (pair.Length == 2)
                        {
                            found = pair[1];
                        }
                    }
                    index++;
                }

                if (!StringUtil.vO(found))
                {
                    charset = found;
                }

                contentType = StringUtil.vS(contentType);
                // The type is checked for json first, so a type containing both json and xml is
                // read as JSON.
                if (contentType.IndexOf("json") > -1)
                {
                    json = new JsonResponseReader();
                    json.p(true);
                    json.C("CacheContent=False");
                    json.C("Charset=" + charset);
                }
                else if (contentType.IndexOf("xml") > -1)
                {
                    xml = new XmlNavigator();
                    xml.A(true);
                    xml.AA("CacheContent=False");
                    xml.AA("Charset=" + charset);
                }
            }

            // The protocol paths are loaded even when no reader was created, so the entry lists
            // are always filled from the protocol.
            this.ApplyProtocol(protocol);
        }
		
        /// <summary>
        /// Get a string of the collected error messages.
        /// </summary>
        /// <returns>String of error messages.</returns>
		public string GetErrorText()
		{
		    string result = errors.ToString();
		    return result;
		}
		
        /// <summary>
        /// Bind the response data to a fault object, if data is in the expected fault format.
        /// </summary>
        /// <returns>Fault object or null.</returns>
        /// <param name="data">The response body.</param>
        public ParseErrorDetails ParseBytes(byte[] data)
        {
            ParseErrorDetails fault = ParseRange(data, 0, data.Length);
            return fault;
        }

        /// <summary>
        /// Bind the response data to a fault object, if data is in the expected fault format.
        /// </summary>
        /// <returns>Fault object or null.</returns>
        /// <param name="data">The response body.</param>
        /// <param name="offset">
        /// The offset to start reading the byte array.
        /// </param>
        /// <param name="count">
        /// The number of bytes to read.
        /// </param>
        public ParseErrorDetails ParseRange(byte[] data, int offset, int count)
        {
            ParseErrorDetails fault;
            try
            {
                string text = StringUtil.N(data, offset, count, charset);
                if (json != null)
                {
                    json.P(text);
                }
                else if (xml != null)
                {
                    xml.Al(text);
                }
                else
                {
                    // Without a JSON or XML reader no fault can be read from the body, so the
                    // result is null.
                    return null;
                }

                fault = this.BuildFault();
            }
            catch (System.Exception)
            {
                // Any failure to decode or read the body is swallowed and reported as null, the
                // same as finding no fault.
                fault = null;
            }

            return fault;
        }

        /// <summary>
		/// Assign the response code sent from the service.
        /// </summary>
        /// <param name="code">Response code.</param>
        public void SetStatusCode(int code)
        {
            statusCode = code;
        }

        /// <summary>
        /// Build a fault object based upon the specified response code.
        /// </summary>
        /// <param name="code">Response code.</param>
        /// <returns>
        /// A fault object if the code is a handled one, null if not.
        /// </returns>
        public ParseErrorDetails CreateStatusError(int code)
        {
            ParseErrorDetails fault = null;
            if (code == 429)
            {
                fault = new ParseErrorDetails(code.ToString(), "HTTP 429: Too many requests");
            }
            else if (code == 502)
            {
                fault = new ParseErrorDetails(code.ToString(), "HTTP 502: Bad Gateway");
            }
            else if (code == 503)
            {
                fault = new ParseErrorDetails(code.ToString(), "HTTP 503: Service Unavailable");
            }
            else if (code == 504)
            {
                fault = new ParseErrorDetails(code.ToString(), "HTTP 504: Gateway Timeout");
            }
            else if (code == 524)
            {
                fault = new ParseErrorDetails(code.ToString(), "HTTP 524: A Timeout Occurred");
            }

            // The status code is stored for every code, even when no fault is built for it.
            statusCode = code;
            ParseErrorDetails result = fault;
            return result;
        }

        /// <summary>
        /// Build a fault object from JSON or XML response data.
        /// </summary>
        /// <returns>The fault object based upon the provided response data.</returns>
        private ParseErrorDetails BuildFault()
        {
            ParseErrorDetails fault;
            if (json != null)
            {
                fault = this.BuildJsonFault();
            }
            else if (xml != null)
            {
                fault = BuildXmlFault();
            }
            else
            {
                fault = null;
            }

            return fault;
        }

        /// <summary>
        /// Build the faults object from JSON response data.
        /// </summary>
        /// <returns>The fault object based upon the provided response data.</returns>
        private ParseErrorDetails BuildJsonFault()
        {
            ParseErrorDetails match = null;
            // The first matching rule wins, so the order of the protocol's rules decides which
            // fault is used.
            for (int index = 0; index < errorRules.d(); index++)
            {
                ParseErrorDetails rule = errorRules.K(index);
                if (json.r(rule.GetCode()))
                {
                    json.l(rule.GetCode());
                    string text = StringUtil.UE(json.o(), true);
                    // The operation CONTAINS does a substring match, and any other operation needs
                    // an exact match.
                    if (StringUtil.tA(rule.GetOperation(), "CONTAINS"))
                    {
                        if (text.Contains(rule.GetSource()))
                        {
                            match = rule;
                            break;
                        }
                    }
                    else if (text.Equals(rule.GetSource()))
                    {
                        match = rule;
                        break;
                    }
                }
            }

            for (int index = 0; index < this.primaryEntries.d(); index++)
            {
                string path = this.primaryEntries.K(index);
                if (json.r(path))
                {
                    json.l(path);
                    // A node type of 5 is skipped as having no code text.
                    string text = json.r() == 5 ? null : StringUtil.UE(json.o(), true);
                    if (!StringUtil.vO(text))
                    {
                        // Each code found is put at the front of the message, so with several code
                        // paths the last one found comes first.
                        if (errors.I() > 0)
                        {
                            errors.ab(0, "[" + text + "] ");
                        }
                        else
                        {
                            errors.NM("[" + text + "] ");
                        }

                        // The last code found wins and is later used in place of the matching
                        // rule's own code.
                        this.lastError = text;
                    }
                }
            }

            for (int index = 0; index < secondaryEntries.d(); index++)
            {
                string path = secondaryEntries.K(index);
                if (json.r(path))
                {
                    json.l(path);
                    string text = StringUtil.UE(json.o(), true);
                    // A message node with no direct text falls back to its children, joining all
                    // of them or taking the first one depending on SetAlternateNames.
                    if (StringUtil.vO(text))
                    {
                        text = joinAllValues ? JoinValues(json) : FindFirstValue(json);
                    }

                    // Messages already collected are skipped, and this list lives as long as the
                    // builder, so parsing a second body also skips text seen before.
                    if (!StringUtil.vO(text) && !this.seenMessages.Contains(text))
                    {
                        // Each message ends with a period and a space, so that sentences run
                        // together cleanly in the joined text.
                        errors.NM(text + (text.EndsWith(".") ? " " : ". "));
                        this.seenMessages.Add(text);
                    }
                }
            }

            // A fault is returned only when a rule matched, and the collected codes and messages
            // just fill its text.
            if (match != null)
            {
                string code = this.lastError;
                if (StringUtil.vO(code))
                {
                    code = ((DetailedException)match).GetCode();
                }

                ParseErrorDetails fault = new ParseErrorDetails(code, errors.ToString());
                fault.CopyFrom(match);
                ParseErrorDetails result = fault;
                return result;
            }

            return null;
        }

        /// <summary>
        /// Get the first non-empty value below the current node of the provided JSON data.
        /// </summary>
        /// <returns>
        /// The value of the specified JSON value.
        /// </returns>
        /// <param name="reader">
        /// JSON object tree.
        /// </param>
        private static string FindFirstValue(JsonResponseReader reader)
        {
            string value = null;
            string path = reader.g();
            for (int index = 0; index < reader.P(); index++)
            {
                // Child paths are numbered from one, as in path/[1].
                reader.l(path + "/[" + (index + 1) + "]");
                if (!StringUtil.vO(reader.o()))
                {
                    value = reader.o();
                }
                else
                {
                    value = FindFirstValue(reader);
                }

                if (!StringUtil.vO(value))
                {
                    break;
                }
            }

            // The reader goes back to the starting node so the caller's position is not changed by
            // the walk down.
            reader.l(path);
            string result = value;
            return result;
        }

        /// <summary>
        /// Get all values below the current node of the provided JSON data.
        /// </summary>
        /// <returns>
        /// All values joined as a string from the specified JSON value.
        /// </returns>
        /// <param name="reader">
        /// JSON object tree.
        /// </param>
        private static string JoinValues(JsonResponseReader reader)
        {
            SqlBuilder builder = new SqlBuilder();
            string path = reader.g();
            int count = reader.P();
            for (int index = 0; index < count; index++)
            {
                reader.l(path + "/[" + (index + 1) + "]");
                if (!StringUtil.vO(reader.o()))
                {
                    builder.NM(reader.o()).NM(" ");
                }
                else
                {
                    builder.NM(JoinValues(reader));
                }
            }

            reader.l(path);
            string result = builder.ToString();
            return result;
        }

        /// <summary>
        /// Build the faults object from XML response data.
        /// </summary>
        /// <returns>
        /// The faults object based upon the provided request data.
        /// </returns>
        private ParseErrorDetails BuildXmlFault()
        {
            ParseErrorDetails match = null;
            for (int index = 0; index < errorRules.d(); index++)
            {
                ParseErrorDetails rule = errorRules.K(index);
                if (xml.AO(rule.GetCode()))
                {
                    xml.z(rule.GetCode());
                    string text = StringUtil.UE(xml.Y(), true);
                    if (StringUtil.tA(rule.GetOperation(), "CONTAINS"))
                    {
                        if (text.Contains(rule.GetSource()))
                        {
                            match = rule;
                            break;
                        }
                    }
                    else if (text.Equals(rule.GetSource()))
                    {
                        match = rule;
                        break;
                    }
                }
            }

            for (int index = 0; index < this.primaryEntries.d(); index++)
            {
                string entry = this.primaryEntries.K(index);
                string path = entry;
                string attribute = null;
                // An entry like path@attr reads an attribute, while a trailing at sign with no
                // name after it is treated as a plain path.
                if (entry.IndexOf('@') > -1 && entry.IndexOf('@') < entry.Length - 1)
                {
                    path = StringSlicer.g(entry, 0, entry.IndexOf('@'));
                    attribute = StringSlicer.j(entry, entry.IndexOf('@') + 1);
                }

                if (xml.AO(path))
                {
                    xml.z(path);
                    string text = "";
                    if (attribute != null)
                    {
                        text = StringUtil.vc(xml.AV(attribute));
                    }
                    else
                    {
                        text = StringUtil.vc(xml.Y());
                    }

                    if (!StringUtil.vO(text))
                    {
                        if (errors.I() > 0)
                        {
                            errors.ab(0, "[" + text + "] ");
                        }
                        else
                        {
                            errors.NM("[" + text + "] ");
                        }

                        this.lastError = text;
                    }
                }
            }

            for (int index = 0; index < secondaryEntries.d(); index++)
            {
                string entry = secondaryEntries.K(index);
                if (!StringUtil.vO(entry))
                {
                    string path = entry;
                    string attribute = null;
                    if (entry.IndexOf('@') > -1 && entry.IndexOf('@') < entry.Length - 1)
                    {
                        path = StringSlicer.g(entry, 0, entry.IndexOf('@'));
                        attribute = StringSlicer.j(entry, entry.IndexOf('@') + 1);
                    }

                    if (xml.AO(path))
                    {
                        xml.z(path);
                        string text = "";
                        if (attribute != null)
                        {
                            text = StringUtil.vc(xml.AV(attribute));
                        }
                        else
                        {
                            text = StringUtil.vc(xml.Y());
                        }

                        if (!StringUtil.vO(text) && !this.seenMessages.Contains(text))
                        {
                            errors.NM(text + (text.EndsWith(".") ? " " : ". "));
                            this.seenMessages.Add(text);
                        }
                    }
                }
            }

            // A fault is returned only when a rule matched, and the collected codes and messages
            // just fill its text.
            if (match != null)
            {
                string code = this.lastError;
                if (StringUtil.vO(code))
                {
                    code = ((DetailedException)match).GetCode();
                }

                ParseErrorDetails fault = new ParseErrorDetails(code, errors.ToString());
                fault.CopyFrom(match);
                return fault;
            }

            return null;
        }

        /// <summary>
        /// Sets the object with data about supported fault formats, as defined in the
        /// supplied protocol object.
        /// </summary>
        /// <param name="protocol">Data containing details about supported fault formats.</param>
        private void ApplyProtocol(HttpRequest2 protocol)
        {
            primaryEntries = protocol.GetErrorCodePaths();
            secondaryEntries = protocol.GetErrorMessagePaths();
            errorRules = protocol.GetRetryRules();
        }
		
        /// <summary>
		/// Set if all values of a message node are joined instead of taking the first one.
        /// </summary>
        /// <param name="joinAll">Boolean indicator for joining all values.</param>
        public void SetAlternateNames(bool joinAll)
        {
            joinAllValues = joinAll;
        }

        /// <summary>
        /// Get the error code retrieved from the response.
        /// </summary>
        /// <returns>The error code retrieved.</returns>
        public string GetLastError()
        {
            string result = this.lastError;
            return result;
        }

    }
}
