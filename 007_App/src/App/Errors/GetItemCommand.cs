/*
 * Sends one DynamoDB GetItem request and writes the returned item's values as outputs. Execute
 * builds the request JSON by hand from the configured attributes, keys and table name, and sends
 * it through the inherited HttpRequester. It then runs a JsonParser that calls back into PushPath,
 * PopPath and OnValue. Those callbacks keep sbCurrentPath as a slash-joined path of the current
 * parse position and turn each value below /json into an output named after that path. Errors
 * raised inside callbacks are stored in pendingException instead of thrown, and Execute rethrows
 * them as a CommandException once parsing ends.
 */
using System;

namespace App.Errors {
	internal class GetItemCommand : OperationBase, IOperation, IJsonHandler {
		/// <summary>
		/// Set at the start of Execute so the parser callbacks, which get no context argument, can
		/// write outputs and flush rows.
		/// </summary>
		private IOperationContext moContext;

		// Returns the entire config element describing the inputs and outputs of the operation.
		public string GetDescription() {
			// Input names such as tablename, key_name and attributestoget are the names Execute
			// reads; the inherited csv_prefixNS and dds_params fragments are spliced in after the
			// opening tag.
			return "<rsb:info desc='Gets an item into a table.'>" + csv_prefixNS
				+ "<ns prefix='meta' name='http://www.schemas.example/ns?meta/' /><input name=secretkey desc='The Amazon Web Services access key.' required=true source=aws_secretkey style='password' /><input name=accesskey desc='The Amazon Web Services secret key.' required=true source=aws_accesskey />"
				+ dds_params_common + dds_params_common_nofilenames
				+ "<input name=tablename           desc='The name of the table to get items from. A minimum of 3 characters and maximum of 255 characters are allowed.' required='true' />"
				+ "<input name=attributestoget#    desc='The attributes to return.' />"
				+ "<input name=consistentread      desc='If set to true, then the operation uses strongly consistent reads; otherwise, eventually consistent reads are used. False by default.' />"
				+ "<input name=key_name#           desc='The name of the primary key or keys to match against when retrieving the item.' />"
				+ "<input name=key_value#          desc='The value of the primary key.' />"
				+ "<input name=key_valuetype#      desc='The type of the primary key. Required if expected_value is specified. Available values are: B, BS, N, NS, S, SS.' />"
				+ "<input name=returnconsumedcapacity          desc='If set to TOTAL, the response includes ConsumedCapacity data for tables and indexes. If set to INDEXES, the response includes ConsumedCapacity for indexes. If set to NONE (the default), ConsumedCapacity is not included in the response.' values='INDEXES,TOTAL,NONE' />"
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
				+ "<output name=meta:itemname      desc='The name of the item.' />"
				+ "<output name=meta:nexttoken     desc='The next token for the query.  Returned only in the last item if the query results exceed the limits imposed by Amazon.' />"
				+ "<output name=*                  desc='Output varies depending on the &apos;query&apos; and the atttributes in the items retrieved.' />"
				+ "</rsb:info>";
		}

		// Builds the request, sends it and writes the returned item.
		public void Execute(IOperationContext oConfig) {
			moContext = oConfig;
			SetupParams(oConfig);

			TextBuffer sbDynamoJSON = new TextBuffer();

			// Every member written before TableName ends with a comma, and TableName is written
			// last without one, so the object stays well formed whichever optional members are
			// present.
			sbDynamoJSON.Append("{\r\n");

			// The first attribute opens the AttributesToGet array and each later one is preceded
			// by a comma, so attributes a and b give a two-element array; with none, the member is
			// left out entirely because the closing step below is skipped too.
			for (int i = 0; i < oConfig.GetConfigElementsCount("attributestoget"); i++) {
				if (i == 0) {
					sbDynamoJSON.Append("  \"AttributesToGet\": [\r\n");
				} else {
					sbDynamoJSON.Append(",\r\n");
				}
				sbDynamoJSON.Append("    " + JsonHelper.MakeEmbedded(oConfig.GetConfigElement("attributestoget", i)));
			}

			if (oConfig.GetConfigElementsCount("attributestoget") > 0) {
				sbDynamoJSON.Append("\r\n  ],\r\n");
			}

			// ConsistentRead is passed through MakeEmbedded as given, so its text is not checked
			// against true or false here.
			if (!JsonHelper.IsNullOrEmpty(oConfig.GetConfigElement("consistentread"))) {
				sbDynamoJSON.Append("  \"ConsistentRead\": " + JsonHelper.MakeEmbedded(oConfig.GetConfigElement("consistentread")) + ",\r\n");
			}

			// Keys are checked only after the attribute members are buffered, but nothing has been
			// sent yet, so throwing here just discards the buffer. For example, two key_name, two
			// key_value and one key_valuetype entries fail, and so does having no key_name at all.
			if ( !(
				(oConfig.GetConfigElementsCount("key_name") != 0) &&
				(oConfig.GetConfigElementsCount("key_name") == oConfig.GetConfigElementsCount("key_value")) &&
				(oConfig.GetConfigElementsCount("key_name") == oConfig.GetConfigElementsCount("key_valuetype")) )) {

				throw ErrorFactory.Create("GetItemException", "At least one attribute must be specified. A value and value type must be specified for each input attribute.", new object[0]);
			}

			for (int i = 0; i < oConfig.GetConfigElementsCount("key_name"); i++) {
				if (i == 0) {
					sbDynamoJSON.Append("  \"Key\": {\r\n");
				} else {
					sbDynamoJSON.Append(",\r\n");
				}

				sbDynamoJSON.Append("    " + JsonHelper.MakeEmbedded(oConfig.GetConfigElement("key_name", i)) + ": {\r\n");
				// Upper-cased so the type match ignores case; the error below still shows the type
				// as the user wrote it.
				String sValType = oConfig.GetConfigElement("key_valuetype", i).ToUpper();

				// For set types the key_value text is placed between brackets unchanged, so it
				// must already be a list of JSON elements.
				if (sValType.Equals("BS") || sValType.Equals("NS") || sValType.Equals("SS")) {
					sbDynamoJSON.Append("      " + JsonHelper.MakeEmbedded(sValType) + ": [\r\n");
					sbDynamoJSON.Append("        " + oConfig.GetConfigElement("key_value", i) + "\r\n");
					sbDynamoJSON.Append("      ]\r\n");
				} else if (sValType.Equals("B") || sValType.Equals("S")) {
					// B and S values go through MakeEmbedded, while N values on the next branch
					// are appended unchanged; for key_name id, type n and value 5, the N branch
					// writes an N member whose value is the bare text 5.
					sbDynamoJSON.Append("      " + JsonHelper.MakeEmbedded(sValType) + ": " + JsonHelper.MakeEmbedded(oConfig.GetConfigElement("key_value", i)) + "\r\n");
				} else if (sValType.Equals("N")) {
					sbDynamoJSON.Append("      " + JsonHelper.MakeEmbedded(sValType) + ": " + oConfig.GetConfigElement("key_value", i) + "\r\n");
				} else {
					throw ErrorFactory.Create("GetItemException", "The input value type of {0} is invalid. Only the value types of B, BS, S, SS, N, and NS are available.", new object[] { oConfig.GetConfigElement("key_valuetype", i) });
				}

				// Closes this key's object; the separating comma is added at the start of the next
				// iteration, so the last key has none.
				sbDynamoJSON.Append("    }");
			}

			if (oConfig.GetConfigElementsCount("key_name") > 0) {
				sbDynamoJSON.Append("\r\n  },\r\n");
			}

			if (!JsonHelper.IsNullOrEmpty(oConfig.GetConfigElement("ReturnConsumedCapacity"))) {
				sbDynamoJSON.Append("  \"ReturnConsumedCapacity\": " + JsonHelper.MakeEmbedded(oConfig.GetConfigElement("ReturnConsumedCapacity")) + ",\r\n");
			}

			sbDynamoJSON.Append("  \"TableName\": " + JsonHelper.MakeEmbedded(oConfig.GetConfigElement("tablename")) + "\r\n");

			sbDynamoJSON.Append("}");


			DynamoDBPrepareWebRequest(sbDynamoJSON, "GetItem");
			HttpRequester.SetTextContent(JsonHelper.Encode(sbDynamoJSON.ToString(), "utf-8"));

			// A failed request is reported with the message parsed from the response body when
			// there is one, otherwise with the exception's own message; either way it surfaces as
			// a CommandException.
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

			// At trace level 3 or higher, the raw response is written to the trace before it is
			// parsed.
			if (miTracelevel >= 3) {
				Trace(oConfig, "RESPONSE", "\r\n" + sJSONResults, mTraceWriter);
			}

			// parse the JSON response, the handler methods below write the item values
			JsonParser XRetValParser = new JsonParser(this);
			XRetValParser.Init(this);
			XRetValParser.SetTransformFromRSS(false);
			XRetValParser.Parse(sJSONResults);

			// PushPath flushes only when another root object starts, so the last item's outputs
			// are still pending here and are flushed once; a flush failure joins the same deferred
			// error path.
			if (pendingException == null && mFlush) {
				try { moContext.Flush(); } catch (PipelineException e) { pendingException = e; }
			}
			if (pendingException != null) {
				throw new CommandException(JsonHelper.GetExceptionMessage(pendingException));
			}
		}

		/// <summary>
		/// Removes the last segment by cutting its name plus the slash before it: popping id from
		/// /json/Item/id cuts 3 characters and leaves /json/Item. Pops must mirror pushes with the
		/// same name, and empty names, which were never appended, change nothing.
		/// </summary>
		public void PopPath(string name) {
			if (!name.Equals("")) {
				int iNewLength = sbCurrentPath.Length() - (name.Length + 1);
				sbCurrentPath.SetLength(iNewLength);
			}
		}

		public void PushPath(string name) {
			if (!name.Equals("")) {
				sbCurrentPath.Append("/" + name);
			}
			// Reaching the root again with outputs pending flushes them as one row and clears
			// mFlush, so each later root object starts a fresh row; a flush failure is stored
			// rather than thrown because this runs inside the parser.
			if (StringUtil.Substring(sbCurrentPath, 0).Equals(sRootPath) && name.Equals(sRootName) && mFlush) {
				try {
					moContext.Flush();
				} catch (PipelineException e) {
					pendingException = e;
				}
				mFlush = false;
			}
		}

		public void OnValue(byte[] value) {
			// Once an error is stored, later values are ignored, so no more outputs are set after
			// it.
			if (pendingException == null) {
				try {
					// Only values strictly below the root are written, because a value at /json
					// itself has no column name; the output name gets # appended, and the value is
					// quote-stripped and then unescaped.
					if (sbCurrentPath.IndexOf(sRootPath) > -1 && sbCurrentPath.Length() > sRootPath.Length) {
						string sValue = JsonHelper.BytesToString(value);
						string sColumnName = GetColumnName();
						moContext.SetOutput(sColumnName + "#", JsonHelper.Unescape(StripQuotes(sValue)));
						// Marks the row as pending so that the next root push or the end of
						// Execute flushes it.
						mFlush = true;
					}
				} catch (Exception ex) {
					pendingException = ex;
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
			// Example: for /json/Item/name/S the text after /json/ is Item/name/S, which becomes
			// Item_name_S; a path no longer than the root yields an empty name.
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

		/// <summary>
		/// Slash-joined path of the parse position, grown by PushPath and cut back by PopPath.
		/// </summary>
		private TextBuffer sbCurrentPath = new TextBuffer();
		private string sRootPath = "/json";
		private string sRootName = "json";
		/// <summary>
		/// True while outputs have been set since the last flush.
		/// </summary>
		private bool mFlush = false;
		/// <summary>
		/// Holds an error caught in a callback or a flush, and Execute rethrows it after parsing;
		/// OnValue stops writing once it is set, but PushPath can still replace it.
		/// </summary>
		internal Exception pendingException = null;

		public GetItemCommand() {}
	}
}
