namespace SalesforceConnector
{
	internal class SoapRequestBase : OperationBase, IResultHandler
	{
		internal SqlBuilder ErrorBuilder = new SqlBuilder();
		internal bool ThrowSoapErrors = false;
		internal bool HasErrors = false;
		private bool ignoreBatchContent = false;
		public SoapRequestBase()
		{
			OutputXml = "";
			base.SetAutoPush(false);
		}
		/// <summary>
		/// Perform the request and handle the response.
		/// </summary>
		/// <param name="state">The current query execution state.</param>
		/// <param name="builder">The SOAP request builder.</param>
		/// <param name="action">The action to perform.</param>
		/// <param name="objectName">The Salesforce object name.</param>
		public void WriteRequest(IStatementContext state, SoapServiceClient builder, string action, string objectName)
		{
			string endpoint = GetApiNamespace(state);
			builder.SetSoapNamespace(endpoint);
			builder.SetRequestTag("");
			string xpath = null;
			bool multiInput = false;
			bool anonymousUpdate = false;
			// ** Build the XML document **
			// Insert the user's custom SOAP body if specified.
			if ((anonymousUpdate = !DataUtils.IsNullOrEmpty(state.GetValue("soapbody"))))
			{
				builder.SetBodyXml(state.GetValue("soapbody"));
			}
			// Insert the other properties as elements of the body
            string str;

			if(action == "add")
			{
				if (!anonymousUpdate)
				{
					// If more than one row, we need an array object
					string[] newFields = state.GetInputs().GetNames("new:*");
					for (int i = 0; i < newFields.Length; i++)
					{
						if (state.GetValueCount(newFields[i]) > 0)
						{
							multiInput = true;
							break;
						}
					}
					builder.SetOperationName("create");
					if (multiInput)
					{
						WriteRecords(state, builder, objectName);
					}
					else
					{
						if (DataUtils.IsNullOrEmpty(state.GetValue("XMLBatchContent")) || this.ignoreBatchContent)
						{
							WriteSObjects(state, builder, objectName);
						}
						else
						{
							builder.AddRawBodyPart(state.GetValue("XMLBatchContent"));
						}
					}
				}
				xpath = "/soapenv:Envelope/soapenv:Body/createResponse/result";
			}
			else if(action == "update")
			{
				if (!anonymousUpdate)
				{
					builder.SetOperationName("update");
					if (state.GetValueCount("id") == 1)
					{
						builder.AddRawBodyPart("<ns:Id>" + DataUtils.EscapeXml(state.GetValue("id")) + "</ns:Id>");
						WriteSObjects(state, builder, objectName);
					}
					else
					{
						multiInput = true;
						WriteRecords(state, builder, objectName);
					}
				}
				xpath = "/soapenv:Envelope/soapenv:Body/updateResponse/result";
			}
			else if(action == "upsert")
			{
				if (!anonymousUpdate)
				{
					// If more than one row, we need an array object
					string[] newFields = state.GetInputs().GetNames("new:*");
					for (int i = 0; i < newFields.Length; i++)
					{
						if (state.GetValueCount(newFields[i]) > 0)
						{
							multiInput = true;
							break;
						}
					}
					builder.SetOperationName("upsert");
					builder.AddBodyElement("externalIDFieldName",state.GetValue("externalidcolumn"));
					if (multiInput)
					{
						WriteRecords(state, builder, objectName);
					}
					else
					{
						WriteSObjects(state, builder, objectName);
					}
				}
				xpath = "/soapenv:Envelope/soapenv:Body/upsertResponse/result";
			}
			else if(action == "delete")
			{
                str = state.GetValue("isUndelete");
				bool isUndelete = DataUtils.ToBoolean(str, false);
				if (!anonymousUpdate)
				{
					builder.SetOperationName(isUndelete ? "undelete" : "delete");
					for (int i = 0; i < state.GetValueCount("id"); i++)
					{
						builder.AddHeaderElement("ids", state.GetValueAt("id", i));
					}
					if (state.GetValueCount("id") > 1)
					{
						multiInput = true;
					}
				}
				xpath = "/soapenv:Envelope/soapenv:Body/deleteResponse/result";
				if (isUndelete)
				{
					xpath = "/soapenv:Envelope/soapenv:Body/undeleteResponse/result";
				}
			}
			else if(action == "query")
			{
				if (!anonymousUpdate)
				{
					builder.SetOperationName("query");

					if(DataUtils.IsNullOrEmpty(state.GetValue("batchsize"))==false)
					{
						str = builder.GetHeaderText();
						str += "<QueryOptions><batchSize>" + DataUtils.EscapeXml(state.GetValue("batchsize")) + "</batchSize></QueryOptions>";
						builder.SetHeaderText(str);
                    }

					builder.AddHeaderElement("queryString",state.GetValue("query"));
				}
				xpath = "/soapenv:Envelope/soapenv:Body/queryResponse/result/records";
			}
			else if(action == "getDeleted")
			{
				if (!anonymousUpdate)
				{
					builder.SetOperationName("getDeleted");
					builder.AddHeaderElement("sObjectType",objectName);
					builder.AddHeaderElement("startDate",state.GetValue("startdate"));
					builder.AddHeaderElement("endDate",state.GetValue("enddate"));
				}
				xpath = "/soapenv:Envelope/soapenv:Body/getDeletedResponse/result/deletedRecords";
			}
			else
			{
				throw ErrorMessages.CreateException("SoapException", "Invalid action type.");
			}
			builder.AddDefaultNamespace(endpoint);

            str = builder.GetHeaderText();
            // Add the header if not empty.
            str += GetSessionHeader(state);
			// Add the all or none header if not empty. Default is FALSE.
			if (DataUtils.IsNullOrEmpty(state.GetValue("AllOrNone")) == false && DataUtils.ToBoolean(state.GetValue("AllOrNone"), false))
			{
				str += "<AllOrNoneHeader><allOrNone>" + DataUtils.ToBoolean(state.GetValue("AllOrNone"), false) + "</allOrNone></AllOrNoneHeader>";
			}

			// Calloptions needs to be passed through the 'client' attribute
			if (DataUtils.IsNullOrEmpty(state.GetValue("calloptionsclient")) == false)
			{
				str += GetCallOptions(state,state.GetValue("calloptionsclient"));
			}

			builder.SetHeaderText(str);
			builder.SetBufferResponses(true);
			builder.Execute();
			string xml = builder.GetBufferedResponse();
			builder.SetBufferResponses(false);

			// ** Generate the request and handle the response **
			ErrorBuilder = new SqlBuilder();
			HasErrors = false;
			ThrowSoapErrors = DataUtils.ToBoolean(state.GetValue("throwsoaperrors"), true);
			SoapClient connector = new SoapClient(state);
			connector.SetContentType("text/xml; charset=utf-8");
			connector.SetResultHandler(this);
			connector.Send(xml, null, xpath, true);

			if (HasErrors && ThrowSoapErrors)
			{
				throw new ServiceException(ErrorBuilder.ToString());
			}

			RawResponses = builder.GetRawResponses();
			ResponseBytes = builder.GetResponseBytes();
			builder.ResetState();
		}
		/// <summary>
		/// Given a response, handle the results.
		/// </summary>
		/// <param name="outputs">The response from the SOAP invoke.</param>
		public void ProcessResults(ObjectList<IResultRow> outputs)
		{
		}
        /// <summary>
        /// Handle the XML element.
        /// </summary>
        /// <param name="state">The current state of the query.</param>
        public void HandleResult(IStatementContext state)
        {
            IResultRow elem = state.GetOutput();

            string statusCode;

            if ((statusCode = elem.GetValue("errors_statuscode")) != null && ThrowSoapErrors != false)
			{
				if (DataUtils.ToBoolean(elem.GetValue("success"), false) == false)
				{
					HasErrors = true;
					ErrorBuilder.Append(statusCode);
					var message = elem.GetValue("errors_message");
					if (DataUtils.IsNullOrEmpty(message) == false)
					{
						ErrorBuilder.Append(":").Append(message);
					}
					ErrorBuilder.Append(". ");
				}
				else
				{
					state.PushOutput();
				}
			}
			else
			{
				// The API returns the results in rows by default
				state.PushOutput();
			}
		}
		public void WriteSObjects(
			IStatementContext state, 
			SoapServiceClient builder, 
            string sfType)
		{
			builder.AddTrailerElement(
				"sObjects", "xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' xsi:type='ns:" + sfType + "' xmlns:ns='urn:sobject.enterprise.soap.sforce.com'");
			// Tokenize the input and escape the XML elements
			string[] newFields = state.GetInputs().GetNames("new:*");
			newFields = DataUtils.Normalize(newFields);
			for (int i = 0; i < newFields.Length; i++)
			{
				string s = newFields[i];
				if (DataUtils.IsNullOrEmpty(state.GetValue(s)))
				{
					builder.AddRawBodyPart("<ns:fieldsToNull>" + DataUtils.ToXmlName(StringHelper.SubstringFrom(s,4)) + "</ns:fieldsToNull>");
					continue;
				}
				builder.AddRawBodyPart("<ns:" + DataUtils.ToXmlName(StringHelper.SubstringFrom(s,4)) + ">" + (s.EndsWith("__r") ? state.GetValue(s) : DataUtils.EscapeXml(state.GetValue(s))) + "</ns:" + DataUtils.ToXmlName(StringHelper.SubstringFrom(s,4)) + ">");
			}

			// Handle polymorphic calls
			int numberOfPolyTypes = state.GetInputs().GetValueCount("polymorphicRelationshipName");
			for (int i = 0; i < numberOfPolyTypes; i++)
			{
				string polyTypeName = DataUtils.ToXmlName(state.GetInputs().GetValueAt("polymorphicRelationshipName", i));
				string polyTypeValue = DataUtils.EscapeXml(state.GetInputs().GetValueAt("polymorphicFieldValue", i));
				string polyFieldType = DataUtils.ToXmlName(state.GetInputs().GetValueAt("polymorphicFieldType", i));
				string polyExternalFieldName = DataUtils.ToXmlName(state.GetInputs().GetValueAt("polymorphicExternalFieldName", i));
				builder.AddRawBodyPart("<ns:" + polyTypeName + " xsi:type='ns:" + polyFieldType + "'> <ns:" + polyExternalFieldName + ">" + polyTypeValue + "</ns:" + polyExternalFieldName + "></ns:" + polyTypeName + ">");
			}

			// Note: Body is special, it is the name of an element, but it is
			// allowed to be mixed content
			// <Entries><Body>Content text here</Body></Entries>
			if(DataUtils.IsNullOrEmpty(state.GetValue("fileData")))
			{
				if(DataUtils.IsNullOrEmpty(state.GetValue("file"))==false)
				{
					builder.AddRawBodyPart("<ns:Body>" + EncodeBase64(state,state.GetValue("file")) + "</ns:Body>");
				}
			}
			else
			{
                builder.AddRawBodyPart("<ns:Body>" + state.GetValue("fileData") + "</ns:Body>");
            }
		}

        public void WriteRecords(IStatementContext state, SoapServiceClient builder, string sfType)
		{
			// row based processing for page at a time
			string[] newFields = state.GetInputs().GetNames("new:*");

			bool[] evdefenRel = new bool[newFields.Length];
			int totalrows = 0;
			for (int i = 0; i < newFields.Length; i++)
			{
				if (state.GetValueCount(newFields[i]) > totalrows)
				{
					totalrows = state.GetValueCount(newFields[i]);
				}
				evdefenRel[i] = newFields[i].EndsWith("__r") || newFields[i].EndsWith("@evdefen_relation");
			}
			bool hasIds = false;
			if (state.GetValueCount("id") > 1)
			{
				if (state.GetValueCount("id") != totalrows)
				{
					throw ErrorMessages.CreateException("QueryException","The number of input rows does not match the number of input id's! Please make sure that there is an id for each updated row.");
				}
				hasIds = true;
			}

			for (int j = 0; j < totalrows; j++)
			{
				builder.AddRawBodyPart("<sObjects xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' xsi:type='ns:" + sfType +"' xmlns:ns='urn:sobject.enterprise.soap.sforce.com'>");
				if (hasIds)
				{
					builder.AddRawBodyPart("<ns:Id>" + DataUtils.EscapeXml(state.GetValueAt("id", j)) + "</ns:Id>");
				}
				for (int i = 0; i < newFields.Length; i++)
				{
					if (state.GetValueCount(newFields[i]) <= j)
					{
						continue;
					}
					string fieldName = newFields[i];
					string fieldValue = state.GetValueAt(fieldName, j);
					if (DataUtils.IsNullOrEmpty(fieldValue))
					{
						if (state.GetValueCount("null:" + StringHelper.SubstringFrom(fieldName, 4)) > j && (DataUtils.IsNullOrEmpty(state.GetValueAt("null:" + StringHelper.SubstringFrom(fieldName, 4), j)) == false) && state.GetValueAt("null:" + StringHelper.SubstringFrom(fieldName, 4), j).Equals("true"))
						{
							builder.AddRawBodyPart("<ns:fieldsToNull>" + DataUtils.ToXmlName(StringHelper.SubstringFrom(fieldName, 4)) + "</ns:fieldsToNull>");
						}
						continue;
					}
					if (evdefenRel[i])
					{
						if (newFields[i].EndsWith("@evdefen_relation"))
						{
							fieldName = newFields[i].Substring(0, newFields[i].IndexOf("@evdefen_relation"));
						}
					}

					builder.AddRawBodyPart("<ns:" + DataUtils.ToXmlName(StringHelper.SubstringFrom(fieldName, 4)) + ">" + (evdefenRel[i] ? fieldValue : DataUtils.EscapeXml(fieldValue)) + "</ns:" + DataUtils.ToXmlName(StringHelper.SubstringFrom(fieldName, 4)) + ">");
				}

				int numberOfPolyTypes = state.GetInputs().GetValueCount("polymorphicRelationshipName");
				for (int i = 0; i < numberOfPolyTypes; i++)
				{
					string polyTypeName = DataUtils.ToXmlName(state.GetInputs().GetValueAt("polymorphicRelationshipName", i));
					string polyTypeValue = DataUtils.EscapeXml(state.GetInputs().GetValueAt("polymorphicFieldValue", i));
					string polyFieldType = DataUtils.ToXmlName(state.GetInputs().GetValueAt("polymorphicFieldType", i));
					string polyExternalFieldName = DataUtils.ToXmlName(state.GetInputs().GetValueAt("polymorphicExternalFieldName", i));
					builder.AddRawBodyPart("<ns:" + polyTypeName + " xsi:type='ns:" + polyFieldType + "'> <ns:" + polyExternalFieldName + ">" + polyTypeValue + "</ns:" + polyExternalFieldName + "></ns:" + polyTypeName + ">");
				}
				if (j < totalrows - 1)
				{
					builder.AddRawBodyPart("</sObjects>");
				}
			}
			// Note: Body is special, it is the name of an element, but it
			// is allowed to be mixed content
			// <Entries><Body>Content text here</Body></Entries>
			if(DataUtils.IsNullOrEmpty(state.GetValue("fileData")))
			{
				if(DataUtils.IsNullOrEmpty(state.GetValue("file"))==false)
				{
					builder.AddRawBodyPart("<ns:Body>" + EncodeBase64(state,state.GetValue("file")) + "</ns:Body>");
				}
			}
			else
			{
				builder.AddRawBodyPart("<ns:Body>" + state.GetValue("fileData") + "</ns:Body>");
			}
			if (totalrows > 0)
			{
				builder.AddRawBodyPart("</sObjects>");
			}
		}
		/// <summary>
		/// Add the Salesforce call options to the request header if
		/// necessary. The header will be sent if the length of the string is
		/// non-zero.
		/// </summary>
		/// <param name="state">The query execution state.</param>
		/// <param name="builder">The XML request builder.</param>
		/// <param name="session">The client value for the call options.</param>
		static public void WriteHeader(IStatementContext state, SoapServiceClient builder, string session)
		{
			if (DataUtils.IsNullOrEmpty(session) == false)
			{
				string s = builder.GetHeaderText();
                s += GetCallOptions(state, session);
				builder.SetHeaderText(s);
			}
		}
		/// <summary>
		/// Return the SOAP namespace to use for the given tooling flag.
		/// </summary>
		/// <param name="isTooling">Boolean indicating tooling vs. regular
		/// Salesforce API usage.</param>
		/// <returns>The endpoint to use.</returns>
		static public string GetNamespace(bool isTooling)
		{
			string endpoint = isTooling ? "urn:tooling.soap.sforce.com" : "urn:enterprise.soap.sforce.com";
			return endpoint;
		}
		/// <summary>
		/// Return the SOAP namespace to use.
		/// </summary>
		/// <param name="state">The query state.</param>
		/// <returns>The endpoint to use.</returns>
		static public string GetApiNamespace(IStatementContext state)
		{
			string endpoint = GetNamespace(((ConnectionHandle)state.GetObject("connection")).GetBoolean("usetoolingapi", false));
			return endpoint;
		}
		/// <summary>
		/// Build a Salesforce session header.
		/// </summary>
		/// <param name="state">The query execution state.</param>
		static public string GetSessionHeader(IStatementContext state)
		{
			string session = "<SessionHeader xmlns=\"" + GetApiNamespace(state) + "\"><sessionId>{0}</sessionId></SessionHeader>";
			return session;
		}
		/// <summary>
		/// Build the CallOptions string.
		/// </summary>
		/// <param name="state">The query execution state.</param>
		/// <param name="client">Value of the client.</param>
		static public string GetCallOptions(IStatementContext state, string client)
		{
			string callOptions = "<CallOptions xmlns=\"" + GetApiNamespace(state) + "\"><client>" + DataUtils.EscapeXml(client) + "</client></CallOptions>";
			return callOptions;
		}
		/// <summary>
		/// Replace the legacy /c/ Salesforce SOAP endpoint with the current /m/
		/// endpoint.
		/// </summary>
		/// <param name="state">The query state.</param>
		/// <param name="endpoint">The original endpoint to transform to
		/// /m/.</param>
		static public string ToMetadataUrl(IStatementContext state, string endpoint)
		{
			string newEndpoint = ((ConnectionHandle)state.GetObject("connection")).GetBoolean("usetoolingapi", false) ? DataUtils.Replace(endpoint, "/T/", "/m/") : DataUtils.Replace(
				endpoint, "/c/", "/m/");
			return newEndpoint;
		}
		/// <summary>
		/// Get the decoder replacement string.
		/// </summary>
		/// <param name="state">The query state.</param>
		/// <returns>The decoder replacement string.</returns>
		static public string GetDecoderReplacement(IStatementContext state)
		{
			try
			{
				return state.GetValue("decoderReplacementString");
			}
			catch(System.Exception)
			{
			}
			return null;
		}

		/// <summary>
		/// Checks whether the connection is OAuth or Username password
		/// authentication.
		/// </summary>
		/// <param name="connection">The connection.</param>
		/// <returns>bool indicating OAuth</returns>
		static public bool IsOAuthEnabled(ConnectionHandle connection)
		{
			string authScheme = connection.GetProperty("");
            bool flag;


            flag = DataUtils.ContainsValue(new string[] { "oauth", "OAuthClient", "oauthpassword", "oauthjwt", "azuread", "oauthpkce" }, authScheme, true) || (DataUtils.EqualsIgnoreCase(authScheme, "auto") && DataUtils.IsNullOrEmpty(connection.GetProperty("initiateoauth")) == false &&
				(DataUtils.IsNullOrEmpty(connection.GetProperty("user")) || DataUtils.IsNullOrEmpty(connection.GetProperty("password"))));

			return flag;
		}
		static public bool GetRemoveBom(IStatementContext state)
		{
			try
			{
				ConnectionHandle connection = (ConnectionHandle)state.GetObject("connection");
				return connection.GetBoolean("RemoveBOMCharacter", false);
			}
			catch(System.Exception)
			{
			}
			return false;
		}

		static public bool GetRemovePrivateChar(IStatementContext state)
		{
			try
			{
				ConnectionHandle connection = (ConnectionHandle)state.GetObject("connection");
				return connection.GetBoolean("RemovePrivateChar", false);
			}
			catch(System.Exception)
			{
			}
			return false;
		}

		/// Check if the character in the array is valid. Replace it with '?'
		/// if necessary. This operates on the line from the index i to
		/// i + length.
		/// @param array    The line with characters.
		/// @param index    The start of the line.
		/// @param length   The end of the line.
		static public void ReplaceInvalidChars(char[] array, int index, int length)
		{
			for (int i = 0; i < length; i++)
			{
				if (IsInvalidXmlChar(array[i + index]))
				{
					array[i + index] = '?';
				}
			}
		}

		/// <summary>
		/// Check whether the character lies in one of the Unicode private use
		/// areas.
		/// </summary>
		/// <param name="ch">The character to check.</param>
		/// <returns>True if the character is a private use character.</returns>
		static public bool IsInvalidXmlChar(char ch)
		{
			int c = ch;

			bool det = (c >= 0x0000E000 && c <= 0x0000F8FF)
						|| (c >= 0x000F0000 && c <= 0x000FFFFD)
							|| (c >= 0x00100000 && c <= 0x0010FFFD);

			return det;
		}

		/// <summary>
		/// Create the response streamer for the given request.
		/// </summary>
		/// <param name="con">The HTTP request.</param>
		/// <param name="nodes">The response source.</param>
		/// <param name="state">The query execution state.</param>
		/// <returns>The response streamer.</returns>
		static public ResponseStreamer CreateWriter(
			HttpRequestBuilder con,
			IResponseSource nodes,
            IStatementContext state
			) 
		{
			ResponseStreamer rp = new ResponseStreamer(con,nodes,GetDecoderReplacement(state));
			return rp;
		}

		static public IStreamWriter CreateStreamWriter(IBatchFileSource enc, IStatementContext state)
		{
            IStreamWriter ec = new IStreamWriter(4096, "utf-8", GetDecoderReplacement(state), enc);
            return ec;
        }

		static public char[] StripBomChars(char[] line, int offset, int length)
		{
			int charCount = 0;
			for (int i = 0; i < length; i++)
			{
				if (line[i + offset] == '\uFEFF')
					++charCount;
			}
			if (charCount > 0)
			{
				char[] temp = new char[length - charCount];

				int j = 0;
				for (int i = 0; i < length; ++i)
				{
					if (line[i + offset] == '\uFEFF')
						continue;
					temp[j] = line[i + offset];
					++j;
				}
				line = temp;
			}
			return line;
		}

		static public bool IsOktaMfaRequired(ConnectionSettings state)
		{
			bool oktaMfaType = false;

			if (DataUtils.EqualsIgnoreCase(state.GetProperty(""), "okta") && DataUtils.IsNullOrEmpty(state.GetProperty("SSOProperties")) == false)
			{
				try
				{
					ConnectionStringReader jArray = new ConnectionStringReader(state.GetProperty("SSOProperties"));
					ConnectionStringPair cur;
					while ((cur = jArray.Next()) != null)
					{
						if (DataUtils.IsNullOrEmpty(cur.Key) == false && DataUtils.EqualsIgnoreCase(cur.Key, "mfatype"))
						{
							oktaMfaType = true;
						}
					}
				}
				catch(System.Exception)
				{
					// swallow; In our case it means that there's no MFA factor.
				}
			}

			return oktaMfaType;
		}

		public string EncodeBase64(IStatementContext state, string path)
		{
			byte[] b = ContentEncoder.ReadFile(state, path, 2);
			string base64data = "";

			base64data = System.Convert.ToBase64String(b);
			return base64data;
		}

		public string PostJobState(string closeUrl)
		{
			string closeBody = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><jobInfo xmlns=\"http://www.force.com/2009/06/asyncapi/dataload\"><state>Closed</state></jobInfo>";
			string closeJobUrl = GetAsyncUrl(Context.GetValue("serverurl")) + closeUrl;
			ServiceQueryRunner pf = new ApiRequestBuilder(Context).SendQuery(closeJobUrl);
			pf.SetRequestId(closeBody);
			string log = pf.RunQuery("post");
			return log;
		}

		/// <summary>
		/// Configures the session handling of the request and hides the
		/// session properties.
		/// </summary>
		/// <param name="m"></param>
		/// <param name="credentials"></param>
		static public void ConfigureSession(HttpRequestBuilder m, bool credentials)
		{
			if (credentials)
			{
				m.SetUseCredentials(true);
			}

			// Hide private properties or redundant connection properties.
			m.SetHidePrivate(true);
			m.GetHiddenProperties().Add("SessionId");
			m.GetRedactedProperties().Add("SessionId");
			m.GetRedactedProperties().Add("access_token");
			m.GetRedactedProperties().Add("refresh_token");
		}

		protected internal QueryResultParser BuildQueryOptions()
		{
			QueryResultParser quemgr = new QueryResultParser(Context);
			bool isCountQuery = DataUtils.ToBoolean(Context.GetValue(SoapInputs.CountQuery), false);

			if (isCountQuery)
			{
				quemgr.SetCountQuery();
			}
			else
			{
				string[] include = new string[Context.GetValueCount(SoapInputs.Headers)];
				for (int i = 0; i < include.Length; i++)
				{
					include[i]=Context.GetValueAt(SoapInputs.Headers, i);
				}
				quemgr.AddHeaders(include);
				int count = Context.GetValueCount(SoapInputs.TrackedKeys);
				if (count > 0)
				{
					ObjectList<string> customQueries = new ObjectList<string>();
					for (int j = 0; j < count; j++)
					{
						customQueries.Add(Context.GetValueAt(SoapInputs.TrackedKeys, j).ToLower());
					}
					quemgr.SetTrackedKeys(customQueries);
				}
				int aggResultNames = Context.GetValueCount("aggregateresultname");
				if (aggResultNames > 0)
				{
					LookupMap<string, string> keyValuePairs = new LookupMap<string, string>();
					for (int i = 0; i < aggResultNames; i++)
					{
						string[] values = DataUtils.Split(Context.GetValueAt(SoapInputs.AggregateResultName, i), "=");

						if (values.Length == 2)
						{
							keyValuePairs.Put(values[0].ToLower(), values[1]);
						}
					}
					quemgr.SetColumnMap(keyValuePairs);
				}
			}
			return quemgr;
		}

		protected internal static string GetAsyncUrl(string url)
		{
			bool hasCommunity = url.IndexOf("/c/") + 3 < url.LastIndexOf("/");
			string result = StringHelper.SubstringBetween(url,0,url.IndexOf("/Soap/")) + "/async/" + (hasCommunity ? StringHelper.SubstringBetween(url,url.IndexOf("/c/") + 3,url.LastIndexOf("/")) : StringHelper.SubstringFrom(url,url.IndexOf("/c/") + 3)) + "/job/";
			return result;
		}

		protected internal void WriteSingle(IStatementContext state, MergeResponseParser onj, string nodePath)
		{
			WriteEntityTree(state, onj, nodePath, nodePath, "", true, "");
		}

		protected internal void WriteEntities(IStatementContext state, MergeResponseParser onj, string nodePath, bool autoNext, string cleanupId)
		{
			WriteEntityTree(state, onj, nodePath, nodePath, "", autoNext, cleanupId);
		}

		/// <summary>
		/// Iterate through a response tree and hold its values in the output
		/// row.
		/// </summary>
		/// <param name="state">The query execution state that stores results.</param>
		/// <param name="onj">The object with values to store in the output
		/// row.</param>
		/// <param name="nodePath">The tree path for the node lookup.</param>
		/// <param name="keyPath">The tree path with array brackets.</param>
		/// <param name="parent">The name of the parent element.</param>
		/// <param name="autoNext">Boolean to indicate auto iteration.</param>
		/// <param name="cleanupId">The procedure whose parameters are listed afterwards.</param>
		protected internal void WriteEntityTree(
			IStatementContext state,
			MergeResponseParser onj,
			string nodePath,
			string keyPath,
			string parent,
			bool autoNext,
			string cleanupId)
		{
			onj.Select(nodePath);

			// Determine if the keyPath has been traversed to same level as the
			// nodePath
			bool traversed = false;
			if (onj.GetPath().LastIndexOf("/") >= keyPath.LastIndexOf("/"))
			{
				traversed = true;
			}

			// Get the array count and loop.
			int num = onj.GetChildCount();
			for (int i = 0; i < num; i++)
			{
				onj.Select(nodePath + "/[" + (i + 1) + "]");
				if (onj.GetChildCount() > 0)
				{
					string p = parent;
					if (traversed)
					{
						p = p + onj.GetName() + "_";
					}
					WriteEntityTree(state, onj, nodePath + "/[" + (i + 1) + "]", keyPath, p, autoNext, cleanupId);
				}
				else
				{
					state.SetOutputValue(parent + onj.GetName(), onj.GetText());
				}
				onj.Select(nodePath);
			}

			if (DataUtils.IsNullOrEmpty(cleanupId) == false)
			{
				ListProcedureParameters(state, null, cleanupId);
			}

			// Fetch next query results.
			if (onj.GetPath().LastIndexOf("/") == keyPath.LastIndexOf("/") && autoNext)
			{
				state.PushOutput();
			}
		}

		/// <summary>
		/// Handler for Get Procedure Parameters and the resulting output
		/// parameters.
		/// </summary>
		/// <param name="state"></param>
		public static void ListProcedureParameters(IStatementContext state, ConnectionHandle conn, string procName)
		{
			// Set dynamic output parameters
			try
			{
				if (conn == null) { conn = (ConnectionHandle)state.GetObject("connection"); }
				IResultRow inputCols = state.CreateRow();
				IResultRow outputCols = state.GetOutput();
				bool outputRowRequired = outputCols.IsDynamic();
				inputCols.SetDynamic(outputRowRequired);
				DataUtils.CopyRow(outputCols, inputCols, false);
				ProcedureParameter[] parameters;
				parameters = conn.GetProcedureParameters(conn.GetCatalog(), conn.GetSchema(), procName).ToArray();
				outputCols.Remove("*");
				if (outputRowRequired)
				{
					state.GetOutput().SetProperties(new PropertyCollection());
					state.GetOutput().SetColumns(new ResultList());
				}

				for (int i = 0; i < parameters.Length; i++)
				{
					if (parameters[i].GetDirection() == 6)
					{
						string s = parameters[i].GetName().ToLower();
						string str= parameters[i].GetAttribute("other:internalname");

						if(DataUtils.IsNullOrEmpty(str) == false && DataUtils.IsNullOrEmpty(inputCols.GetValue(str)) == false)
						{
							state.SetOutputValue(s,inputCols.GetValue(str));
						}
						else
						{
							state.SetOutputValue(s,inputCols.GetValue(s));
						}
					}
				}
			}
			catch(System.Exception)
			{
				conn.GetLogger().Log(1, LogCategory.Error, "Error when listing stored procedure parameters");
			}
		}

		protected internal void AddLogEntry(ConnectionHandle state, string name, string description)
		{
			try
			{
				BulkApiClient store = state.GetMetadataStore();
				if (store.ContainsKey(BulkApiClient.TableMetadata) == true)
				{
					store.Remove(BulkApiClient.TableMetadata);
				}
				else
				{
					store.Clear();
				}
				ResultList table = new ResultList();
				table.Add("true");
				table.Add(null);
				table.Add(null);
				table.Add(null);
				table.Add("0");
				table.Add(null);
				table.Add(name);
				table.Add(description);
				table.Add(null);
				store.Set(BulkApiClient.TableMetadata, table);
			}
			catch(System.Exception)
			{
			}
		}

		/// <summary>
		/// Check for an isdeleted or isarchived metadata column that would hide
		/// rows. Return true if either of these is present
		/// </summary>
		/// <param name="state">The row holding the archive mode input.</param>
		/// <param name="result">The query whose criteria are checked.</param>
		/// <returns>True if isdeleted or isarchived is true in the criteria,
		/// or the archive mode is on.</returns>
		static public bool IsArchived(IResultRow state, OrderSource result)
		{
			bool hideResult = false;
			Expression kv;
			if (result != null && result.GetQuery().GetCriteria() != null)
			{
				try
				{
					kv = QueryMetadata.FindCondition(result.GetQuery().GetCriteria(),"isdeleted",false);
					if (kv != null)
					{
						hideResult = kv.Evaluate().ToBoolean(false);
					}
					if (hideResult == false)
					{
						kv = QueryMetadata.FindCondition(result.GetQuery().GetCriteria(),"isarchived",false);
						hideResult = kv.Evaluate().ToBoolean(false);
					}
				}
				catch(System.Exception)
				{
				}
			}
			if (hideResult == false)
			{
				hideResult = DataUtils.ToBoolean(state.GetValue("ArchiveMode"), false);
			}
			return hideResult;
		}

		static public string GetServerUrl(IStatementContext state)
		{
			string url = GetRequiredValue(state, "serverurl");
			return url;
		}

		static public string GetSessionId(IStatementContext state)
		{
			string sessionId = GetRequiredValue(state, "sessionid");
			return sessionId;
		}

		static public string GetMetadataServerUrl(IStatementContext state)
		{
			string mdUrl = GetRequiredValue(state, "metadataserverurl");
			return mdUrl;
		}

		static private string GetRequiredValue(IStatementContext state, string key)
		{
			string val = state.GetValue(key);
			if (DataUtils.IsNullOrEmpty(val))
			{
				IResultRow connDefaults = state.CreateRow();
				ConnectionConfigurator.BuildConnectionProperties(state, connDefaults);
				val = connDefaults.GetValue(key);
			}
			DataUtils.Require(val,DataUtils.Format("The input '{0}' is required.",key));
			return val;
		}

		public static string OutputXml = "<output name=ssl:issuer          desc='The issuer of the SSL certificate.' /><output name=ssl:subject         desc='The subject of the SSL certificate.' /><output name=ssl:effectivedate    desc='A date before which the certificate is not valid.'/><output name=ssl:expirationdate   desc='A date after which the certificate is not valid.'/><output name=ssl:issuer           desc='The issuer of the SSL certificate.' /><output name=ssl:publickey        desc='The public key of the certificate.'/><output name=ssl:serialnum        desc='The serial number of the certificate encoded as a String.'/><output name=ssl:status#          desc='Shows the progress of the secure connection. Only returned if &apos;showsslstatus&apos; is TRUE.'/><output name=ssl:subject          desc='The subject of the SSL certificate.' />";
		static public readonly char ByteOrderMark = '\uFEFF';
	}
}
