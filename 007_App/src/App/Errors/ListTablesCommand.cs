/*
 * Lists table names with one ListTables request and writes each returned value as an output named
 * after its JSON path. Execute builds a small request body, sends it, and runs a JsonParser whose
 * PushPath, PopPath and OnValue callbacks track the current path in sbCurrentPath. Values below
 * /json are set as outputs and flushed as one row when a new root object begins or when parsing
 * ends. Errors inside callbacks are stored in lastError and rethrown as a CommandException after
 * parsing.
 */
using System;

namespace App.Errors {
	internal class ListTablesCommand : OperationBase, IOperation, IJsonHandler {
		/// <summary>
		/// Set at the start of Execute so the parser callbacks can write outputs and flush.
		/// </summary>
		private IOperationContext moContext;

		// Returns the entire config element describing the inputs and outputs of the operation.
		public string GetDescription() {
			return "<rsb:info desc='Lists the available tables in a DynamoDB instance.'>" + csv_prefixNS
				+ "<ns prefix='meta' name='http://www.schemas.example/ns?meta/' /><input name=secretkey desc='The Amazon Web Services access key.' required=true source=aws_secretkey style='password' /><input name=accesskey desc='The Amazon Web Services secret key.' required=true source=aws_accesskey />"
				+ dds_params_common + dds_params_common_nofilenames
				+ "<input name=tablestartname      desc='The table name to start listing tables at. Useful for paging.' />"
				+ "<input name=limit               desc='The maximim number of tables to return.' />"
				+ "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />"
				+ "<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' />"
				+ "<input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' />"
				+ "<input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' />"
				+ "<input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' />"
				+ "<input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' />"
				+ "<input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' />"
				+ "<input name='proxy_authtoken'   desc='The proxy authentication token.' />"
				+ "<input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>"
				+ "<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' />"
				+ "<input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' />"
				+ "<input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' />"
				+ "<input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' />"
				+ "<input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>"
				+ "<input name=internalconfig#     desc='Sets a configuration setting on component.'/>"
				+ "<output name=lastevaluatedtablename       desc='The value of the last tablename that was returned if there are further Tables beyond this one.' />"
				+ "<output name=tablenames#                  desc='The returned table names from dynamodb' />"
				+ "</rsb:info>";
		}

		// Builds the request, sends it and writes the returned table names.
		public void Execute(IOperationContext oConfig) {
			moContext = oConfig;
			SetupParams(oConfig);

			TextBuffer sbDynamoJSON = new TextBuffer();

			sbDynamoJSON.Append("{\r\n");

			if (!JsonHelper.IsNullOrEmpty(oConfig.GetConfigElement("tablestartname"))) {
				// A comma follows the start name only when Limit comes after it, since Limit is
				// the last possible member; with neither input the body is just an empty object.
				sbDynamoJSON.Append("  \"ExclusiveStartTableName\": " + JsonHelper.MakeEmbedded(oConfig.GetConfigElement("tablestartname")) + (JsonHelper.IsNullOrEmpty(oConfig.GetConfigElement("limit")) ? "\r\n" : ",\r\n"));
			}
			if (!JsonHelper.IsNullOrEmpty(oConfig.GetConfigElement("limit"))) {
				// The limit text is inserted unquoted and unconverted.
				sbDynamoJSON.Append("  \"Limit\": " + oConfig.GetConfigElement("limit") + "\r\n");
			}

			sbDynamoJSON.Append("}");

			DynamoDBPrepareWebRequest(sbDynamoJSON, "ListTables");

			// A failed request is reported with the message parsed from the response body when
			// there is one, otherwise with the exception's message.
			try {
				HttpRequester.DoRequest(miTimeout);
			} catch (Exception ex) {
				String sErrMsg = DynamoCreateWebRequestFormatErrorMessage(HttpRequester.GetTextContent());
				if (!JsonHelper.IsNullOrEmpty(sErrMsg)) {
					throw new CommandException(sErrMsg);
				} else {
					throw new CommandException(JsonHelper.GetExceptionMessage(ex));
				}
			}

			String sJSONResults = HttpRequester.GetTextContent();

			// parse the JSON response, the handler methods below write the table names
			JsonParser XRetValParser = new JsonParser(this);
			XRetValParser.Init(this);
			XRetValParser.SetTransformFromRSS(false);
			XRetValParser.Parse(sJSONResults);

			// The last row is still pending after parsing, because PushPath flushes only when
			// another root object starts.
			if (lastError == null && mFlush) {
				try { moContext.Flush(); } catch (PipelineException e) { lastError = e; }
			}
			if (lastError != null) {
				throw new CommandException(JsonHelper.GetExceptionMessage(lastError));
			}
		}

		public void PopPath(string name) {
			// Cuts the name plus its slash: popping TableNames from /json/TableNames cuts 11
			// characters and leaves /json.
			if (!name.Equals("")) {
				int iNewLength = sbCurrentPath.Length() - (name.Length + 1);
				sbCurrentPath.SetLength(iNewLength);
			}
		}

		public void PushPath(string name) {
			if (!name.Equals("")) {
				sbCurrentPath.Append("/" + name);
			}
			// Returning to the root with outputs pending flushes them as one row; a failure is
			// stored because this runs inside the parser.
			if (StringUtil.Substring(sbCurrentPath, 0).Equals(sRootPath) && name.Equals(sRootName) && mFlush) {
				try {
					moContext.Flush();
				} catch (PipelineException e) {
					lastError = e;
				}
				mFlush = false;
			}
		}

		public void OnValue(byte[] value) {
			// After an error is stored, later values are skipped.
			if (lastError == null) {
				try {
					// Example: a value read at /json/TableNames is written to TableNames#, and one
					// at /json/LastEvaluatedTableName to LastEvaluatedTableName#.
					if (sbCurrentPath.IndexOf(sRootPath) > -1 && sbCurrentPath.Length() > sRootPath.Length) {
						string sValue = JsonHelper.BytesToString(value);
						string sColumnName = GetColumnName();
						moContext.SetOutput(sColumnName + "#", JsonHelper.Unescape(StripQuotes(sValue)));
						mFlush = true;
					}
				} catch (Exception ex) {
					lastError = ex;
				}
			}
		}

		/// <summary>
		/// These callbacks are required by IJsonHandler and ignore their events here.
		/// </summary>
		public void OnKeyIndex(int index, string name) {}

		public void OnNameValue(string name, int level, string value) {}

		public void OnLiteralInt(int level, string name) {}

		public void OnLiteralString(int level, string name) {}

		public void OnAttribute(string name, string value) {}

		public void OnBeginLabel(string name) {}

		public void OnBoolArray(string name, bool[] value) {}

		public void OnHeader(string name, string path, string type, string attributes, string value, bool flag) {}

		public void OnNumberField(string name, int level, string value) {}

		// joins the path below the root with underscores to form the column name
		private string GetColumnName() {
			// For /json/A/B the text after /json/ is A/B, which becomes A_B; a path no longer than
			// the root yields an empty name.
			string sColumnName = "";
			if (sbCurrentPath.Length() > sRootPath.Length) {
				sColumnName = StringUtil.Substring(sbCurrentPath, sRootPath.Length + 1);
				if (sColumnName.IndexOf('/') != -1) {
					string[] sParts = StringUtil.Split(sColumnName, "/");
					sColumnName = sParts[0];
					for (int i = 1; i < sParts.Length; i++) {
						sColumnName = sColumnName + "_" + sParts[i];
					}
				}
			}
			return sColumnName;
		}

		private TextBuffer sbCurrentPath = new TextBuffer();
		private string sRootPath = "/json";
		private string sRootName = "json";
		private bool mFlush = false;
		/// <summary>
		/// Error caught in a callback or flush, rethrown by Execute after parsing.
		/// </summary>
		internal Exception lastError = null;

		public ListTablesCommand() {}
	}
}
