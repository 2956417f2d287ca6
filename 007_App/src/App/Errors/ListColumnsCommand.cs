/*
 * Finds the columns of a DynamoDB table by scanning it, and writes one output row per distinct
 * column path and type. Execute sends Scan requests in a loop, and for each response a JsonParser
 * drives PushPath, PopPath and OnValue, which do two jobs at once. They track attribute names and
 * type tags under /json/Items to collect ColumnInfo entries in mColumns. They also rebuild the
 * response's LastEvaluatedKey as JSON text in sbAWSDDPostJSONRespEXSK, so the next page can start
 * from it. ScannedCount is read into miJSONNodesReadCountTillOS, and Execute weighs it against the
 * limit input to decide whether to fetch another page.
 */
using System;

namespace App.Errors {
	internal class ListColumnsCommand : OperationBase, IOperation, IJsonHandler {
		// Returns the entire config element describing the inputs and outputs of the operation.
		public string GetDescription() {
			return "<rsb:info desc='Lists columns available in a given table. DynamoDB is schemaless, so this operation just returns the available columns in the first number of rows returned.'>" + csv_prefixNS
				+ "<ns prefix='meta' name='http://www.schemas.example/ns?meta/' /><input name=secretkey desc='The Amazon Web Services access key.' required=true source=aws_secretkey style='password' /><input name=accesskey desc='The Amazon Web Services secret key.' required=true source=aws_accesskey />"
				+ dds_params_common + dds_params_common_nofilenames
				+ "<input name=tablename           desc='The name of the table to return columns from. A minimum of 3 characters and maximum of 255 characters are allowed.' required='true' />"
				+ "<input name=limit               desc='The maximum number of items to evaluate (not necessarily the number of matching items).' />"
				+ "<input name=SeparatorCharacter               desc='A separator to use when distinguishing a heirarchy between different values.' />"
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
				+ "<output name=columnname            desc='The name of a column in the table.' />"
				+ "<output name=xpath                 desc='The xpath to the column. Mostly only neded for document paths.' />"
				+ "<output name=type                  desc='The type of column in the table.' />"
				+ "</rsb:info>";
		}

		// Scans the table page by page and writes one row per distinct column found.
		public void Execute(IOperationContext oConfig) {
			SetupParams(oConfig);

			// -1 stands for no limit, which leaves Limit out of the request.
			int iCountRecs = -1;

			if (!JsonHelper.IsNullOrEmpty(oConfig.GetConfigElement("limit"))) {
				iCountRecs = JsonHelper.ToInt(oConfig.GetConfigElement("limit"), iCountRecs);
			}

			int recordsSoFar = 0;

			// The first pass always runs because the key buffer starts empty. A later pass needs a
			// captured LastEvaluatedKey, a nonzero running ScannedCount total and a limit above
			// that total. With limit 100 and a first page scanning 40 items, recordsSoFar becomes
			// 40 and a second Scan starts from the captured key.
			while (sbAWSDDPostJSONRespEXSK.Length() == 0 || (sbAWSDDPostJSONRespEXSK.Length() > 0 && recordsSoFar > 0 && iCountRecs > recordsSoFar)) {
				TextBuffer sbDynamoJSON = new TextBuffer();
				sbDynamoJSON.Append("{\r\n");

				if (sbAWSDDPostJSONRespEXSK.Length() > 0) {
					// The captured text begins with the LastEvaluatedKey name, so only the part
					// from its first brace is sent as the start key object.
					string sESKs = StringUtil.Substring(sbAWSDDPostJSONRespEXSK, sbAWSDDPostJSONRespEXSK.IndexOf("{"));
					sbDynamoJSON.Append("  \"ExclusiveStartKey\": " + sESKs + ",\r\n");
				}

				// The same Limit is sent on every page, not the remaining count.
				if (!(iCountRecs < 0)) {
					sbDynamoJSON.Append("  \"Limit\": " + iCountRecs + ",\r\n");
				}
				// ALL_ATTRIBUTES makes every attribute of each item appear in the response, so all
				// of its columns can be seen.
				sbDynamoJSON.Append("  \"Select\": \"" + "ALL_ATTRIBUTES" + "\",\r\n");
				sbDynamoJSON.Append("  \"TableName\": " + JsonHelper.MakeEmbedded(oConfig.GetConfigElement("tablename")) + "\r\n");

				sbDynamoJSON.Append("}");

				// Cleared before parsing so the buffer holds only this response's
				// LastEvaluatedKey; the count is reset so that a response without ScannedCount
				// reads as 0 and ends the loop.
				sbAWSDDPostJSONRespEXSK.SetLength(0);
				miJSONNodesReadCountTillOS = 0;

				HttpRequester.SetTextContent(JsonHelper.Encode(sbDynamoJSON.ToString(), "utf-8"));
				DynamoDBPrepareWebRequest(sbDynamoJSON, "Scan");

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

				// Read before parsing because PushPath and PopPath use SeparatorCharacter to build
				// and trim display names.
				SeparatorCharacter = SeparatorParser.Parse(oConfig.GetConfigElement("SeparatorCharacter"));

				JsonParser XRetValParser = new JsonParser(this);
				XRetValParser.Init(this);
				XRetValParser.SetTransformFromRSS(false);
				XRetValParser.Parse(sJSONResults);

				// mColumns lives across pages and is never cleared, so columns already written
				// on earlier pages are skipped through mWrittenColumns.
				ResultIterator columns = mColumns.GetValueIterator();
				while (columns.MoveNext()) {
					ColumnInfo column = (ColumnInfo)columns.GetCurrent();
					if (mWrittenColumns.ContainsKey(column.xpath + "_" + column.columnType)) {
						continue;
					}
					mWrittenColumns.Add(column.xpath + "_" + column.columnType, column);
					oConfig.SetOutput("columnname", column.columnName);
					oConfig.SetOutput("xpath", column.xpath);
					oConfig.SetOutput("type", column.columnType);
					// Each new column is flushed as its own output row.
					oConfig.Flush();
				}

				recordsSoFar += miJSONNodesReadCountTillOS;
				// No captured key means the response carried no LastEvaluatedKey; a zero count
				// stops paging even when a key was returned.
				if (sbAWSDDPostJSONRespEXSK.Length() == 0 || miJSONNodesReadCountTillOS == 0) {
					break;
				}
			}
		}

		public void PopPath(string name) {
			// The path still ends in ScannedCount here because the segment is cut further down, so
			// the last value seen under it becomes this page's count; a conversion that throws is
			// ignored and the count keeps its earlier value.
			if (StringUtil.Substring(sbCurrentPath, 0).StartsWith("/json/ScannedCount") && !name.Equals("")) {
				try {
					miJSONNodesReadCountTillOS = JsonHelper.ToInt(sCurrentValue, 0);
				} catch (Exception) {
				}
			}

			// Empty names were never appended to the path; they close an anonymous container
			// opened while a column was being tracked, so they only unwind miNestedLevel.
			if (!name.Equals("")) {
				int iNewLength = sbCurrentPath.Length() - (name.Length + 1);
				sbCurrentPath.SetLength(iNewLength);
			} else if (miNestedLevel > 0) {
				miNestedLevel--;
			}

			// Column bookkeeping runs only for named pops outside anonymous containers while a
			// column path is open. Depths alternate: odd depths are attribute names and even
			// depths are the type tags beneath them.
			if (miNestedLevel == 0 && !name.Equals("") && sbColumnXPath.Length() > 0) {
				// A pending type means a type tag just closed, so the current path and type form a
				// column; attribute name with type S gives key name_S. In a map addr holding M and
				// then city holding S, the M tag is replaced by S before any pop, so only the city
				// leaf column is recorded.
				if (!JsonHelper.IsNullOrEmpty(sPendingType)) {
					if (!mColumns.ContainsKey(sbColumnXPath.ToString() + "_" + sPendingType)) {
						ColumnInfo column = new ColumnInfo();
						column.columnName = sbColumnName.ToString();
						column.xpath = sbColumnXPath.ToString();
						column.columnType = sPendingType;
						mColumns.Add(sbColumnXPath.ToString() + "_" + sPendingType, column);
					}
					sPendingType = "";
				}
				// Closing an odd depth closes an attribute name: nested names are trimmed from
				// both buffers, while closing the top-level name clears them for the next
				// attribute.
				if (miColumnDepth % 2 == 1) {
					if (miColumnDepth > 1) {
						// Each segment being removed is the marker "___melmetro___" followed by the
						// name in the XPath, and the separator followed by the name in the display
						// name.
						sbColumnXPath.SetLength(sbColumnXPath.Length() - (name.Length + "___melmetro___".Length));
						sbColumnName.SetLength(sbColumnName.Length() - (name.Length + SeparatorCharacter.Length));
					} else {
						sbColumnXPath.SetLength(0);
						sbColumnName.SetLength(0);
					}
				}
				miColumnDepth--;
			}

			// sPath is read after the cut, so it names the parent of the popped node, and its last
			// slash gives the level. 0 means LastEvaluatedKey itself closed (path /json). 5 means
			// a key attribute closed (path /json/LastEvaluatedKey, and /json is 5 characters). 22
			// means a type tag closed under an attribute, because /json/LastEvaluatedKey is 22
			// characters long.
			string sPath = StringUtil.Substring(sbCurrentPath, 0);
			if (!name.Equals("") && !name.Equals("{") && !name.Equals("[")
				&& (sPath.StartsWith("/json/LastEvaluatedKey") || (sPath.Equals("/json") && name.Equals("LastEvaluatedKey")))) {
				int iLastSlash = sPath.LastIndexOf("/");
				if (iLastSlash == 0) {
					sbAWSDDPostJSONRespEXSK.Append("\r\n  }");
				} else if (iLastSlash == 5) {
					sbAWSDDPostJSONRespEXSK.Append("}");
				} else if (iLastSlash == 22) {
					// Only set types were opened with a bracket in PushPath, so only they are
					// closed with one.
					if (name.Equals("NS") || name.Equals("SS") || name.Equals("BS")) {
						sbAWSDDPostJSONRespEXSK.Append("]");
					}
				}
			}
			// Clearing the value here keeps a later pop from reading a value that belonged to
			// another node.
			sCurrentValue = "";
		}

		public void PushPath(string name) {
			sCurrentValue = "";
			if (!name.Equals("")) {
				// While a column is open and not inside an anonymous container, each named push
				// goes one level deeper: odd levels extend the path with the marker and the
				// display name with the separator, and even levels only remember the type tag.
				if (sbColumnXPath.Length() > 0 && miNestedLevel == 0) {
					miColumnDepth++;
					if (miColumnDepth % 2 == 1) {
						sbColumnXPath.Append("___melmetro___" + name);
						sbColumnName.Append(SeparatorCharacter + name);
					} else {
						sPendingType = name;
					}
				} else if (sbCurrentPath.ToString().Equals(sItemsPath)) {
					// A name pushed directly under /json/Items starts a new column at depth 1.
					sbColumnXPath.Append(name);
					sbColumnName.Append(name);
					miColumnDepth++;
				}
				// The path grows for every named push, including those inside anonymous
				// containers, so PopPath can always cut it back.
				sbCurrentPath.Append("/" + name);
			} else if (sbColumnXPath.Length() > 0) {
				// An empty name while a column is open opens an anonymous container, and names
				// inside it are not tracked until it closes.
				miNestedLevel++;
			}

			// sPath already includes the pushed name here. A push that follows a closing brace
			// first adds a comma. On an empty buffer, LastIndexOf returns -1, which equals
			// Length() - 1, so a comma is written too; Execute drops that leading text by sending
			// only from the first brace.
			string sPath = StringUtil.Substring(sbCurrentPath, 0);
			if (sPath.StartsWith("/json/LastEvaluatedKey") && !name.Equals("") && !name.Equals("}") && !name.Equals("]")) {
				if (sbAWSDDPostJSONRespEXSK.LastIndexOf("}") == sbAWSDDPostJSONRespEXSK.Length() - 1) {
					sbAWSDDPostJSONRespEXSK.Append(",\r\n    ");
				}
				if (sbAWSDDPostJSONRespEXSK.Length() == 0) {
					sbAWSDDPostJSONRespEXSK.Append("  ");
				}
				sbAWSDDPostJSONRespEXSK.Append(JsonHelper.MakeEmbedded(name) + ": ");
				// For /json/LastEvaluatedKey the last slash is at 5 and the start-key object
				// opens. For an attribute at /json/LastEvaluatedKey/id it is at 22 and that
				// attribute's object opens. Deeper type tags open a bracket only for NS, SS and
				// BS.
				int iLastSlash = sPath.LastIndexOf("/");
				if (iLastSlash == 5) {
					sbAWSDDPostJSONRespEXSK.Append("{\r\n    ");
				} else if (iLastSlash == 22) {
					sbAWSDDPostJSONRespEXSK.Append(" {");
				} else if (iLastSlash > 22) {
					if (name.Equals("NS") || name.Equals("SS") || name.Equals("BS")) {
						sbAWSDDPostJSONRespEXSK.Append("[");
					}
				}
			}
		}

		public void OnValue(byte[] value) {
			// Every value is kept for the ScannedCount read in PopPath. Inside LastEvaluatedKey it
			// is also copied into the key text, with a comma first when that text ends in a quote,
			// which separates consecutive elements of a set such as two SS strings.
			sCurrentValue = JsonHelper.BytesToString(value);
			if (StringUtil.Substring(sbCurrentPath, 0).StartsWith("/json/LastEvaluatedKey")) {
				if (sbAWSDDPostJSONRespEXSK.LastIndexOf("\"") == sbAWSDDPostJSONRespEXSK.Length() - 1) {
					sbAWSDDPostJSONRespEXSK.Append(",");
				}
				sbAWSDDPostJSONRespEXSK.Append(sCurrentValue);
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

		/// <summary>
		/// Every column seen across all pages, keyed by xpath, an underscore and type; it is not
		/// cleared between pages.
		/// </summary>
		private ColumnDictionary mColumns = new ColumnDictionary();
		/// <summary>
		/// Keys of columns already written as rows, using the same key form as mColumns.
		/// </summary>
		private ColumnDictionary mWrittenColumns = new ColumnDictionary();
		private TextBuffer sbCurrentPath = new TextBuffer();
		/// <summary>
		/// The latest response's LastEvaluatedKey rebuilt as JSON text; empty when the response had
		/// none.
		/// </summary>
		private TextBuffer sbAWSDDPostJSONRespEXSK = new TextBuffer();
		private string sCurrentValue = "";
		private string sItemsPath = "/json/Items";
		private string sPendingType = "";
		private string SeparatorCharacter = "";
		private TextBuffer sbColumnXPath = new TextBuffer();
		private TextBuffer sbColumnName = new TextBuffer();
		/// <summary>
		/// Depth inside the open column: odd values are attribute names and even values are type
		/// tags.
		/// </summary>
		private int miColumnDepth = 0;
		/// <summary>
		/// Number of anonymous containers currently open inside the tracked column.
		/// </summary>
		private int miNestedLevel = 0;
		/// <summary>
		/// ScannedCount of the latest page, added to the running total in Execute.
		/// </summary>
		private int miJSONNodesReadCountTillOS = 0;

		public ListColumnsCommand() {}
	}
}
