/*
 * Turns a stored connection into Salesforce request settings, logs in and caches sessions, and
 * carries out script operations: writing schema files from a report or a SOQL query, deleting
 * rows, saving attachments to disk, listing queryable tables and deleted ids, and describing
 * columns. LAK.d copies connection attributes into a settings item and, when no cached session
 * counts as usable, logs in through LqF and writes the session back onto the connection item, so
 * later calls can skip login. LAK.r returns the connectionobject value that several ty methods
 * attach before running. Most ty methods call the context's Ra or B with a request object and this
 * instance, and then read the buffers that DK fills, so rows are expected to reach DK during that
 * call. Iy returns the XML info block that declares each operation's inputs and outputs.
 */
using System;
using System.IO;

namespace rfo150y {

  internal class LAK {
		/// <summary>
		/// Reads the _connection item of the language service and writes into settings. Each
		/// attribute is copied only when LcM.ma returns false for it. Later writes win, so
		/// oauthaccesstoken and oauthserverurl replace the sessionid and serverurl taken from the
		/// cached session.
		/// </summary>
		public static void d(LMd context, LEM settings){
			Lpq locService = (Lpq)context.wB("language.service");
			LEM conn = locService.we("_connection");
			bool innerHit200;

			innerHit200 = LcM.ma(conn.GetAttr("user"));
			if (!innerHit200) {
				settings.SetAttr("user", conn.GetAttr("user"));
			}
			innerHit200 = LcM.ma(conn.GetAttr("password"));
			if (!innerHit200) {
				settings.SetAttr("password", conn.GetAttr("password"));
			}
			// securitytoken takes precedence: accesstoken is consulted only when LcM.ma returns
			// true for securitytoken, and both feed the same accesstoken setting.
			innerHit200 = LcM.ma(conn.GetAttr("securitytoken"));
			if (!innerHit200) {
				settings.SetAttr("accesstoken", conn.GetAttr("securitytoken"));
			} else {
				innerHit200 = LcM.ma(conn.GetAttr("accesstoken"));
				if (!innerHit200) {
					settings.SetAttr("accesstoken", conn.GetAttr("accesstoken"));
				}
			}
			innerHit200 = LcM.ma(conn.GetAttr("allornone"));
			if (!innerHit200) {
				settings.SetAttr("allornone", conn.GetAttr("allornone"));
			}
			// This default is replaced by loginurl from the connection when that is present, and
			// it may then be rewritten for a sandbox below.
			string loginUrl = "https://login.salesforce.com/services/Soap/c/33.0";
			innerHit200 = LcM.ma(conn.GetAttr("loginurl"));
			if (!innerHit200) {
				loginUrl = conn.GetAttr("loginurl");
			}
			// The sandbox branch runs only when usesandbox is present and LcM.z returns true for
			// it.
			innerHit200 = LcM.ma(conn.GetAttr("usesandbox")) || !LcM.z(conn.GetAttr("usesandbox"), false);
			if (!innerHit200) {
				// The host is swapped only when '://' appears after position 0 and a
				// case-insensitive '/services/' appears after it. Otherwise a fixed test URL
				// replaces even a custom login URL.
				innerHit200 = loginUrl.IndexOf("://") <= 0 ||
								!(loginUrl.ToLower().IndexOf("/services/") > loginUrl.IndexOf("://"));
				if (!innerHit200) {
					// The test host goes between the part that ends just after '://' and the part
					// that starts at '/services/', so the scheme and the service path are kept.
					// With '://' at index 5, the first cut falls at 8.
					loginUrl = LRL.l(loginUrl, 0, loginUrl.IndexOf("://") + 3) +
							"test.salesforce.com" +
							LRL.IH(loginUrl, loginUrl.ToLower().IndexOf("/services/"));
				} else {
					loginUrl = "https://test.salesforce.com/services/Soap/c/33.0";
				}
			}
			settings.SetAttr("loginurl", loginUrl);
			settings.SetAttr("UseHTTPKeepAlive", "true");
			LcM.FH(settings, conn);
			innerHit200 = LcM.ma(conn.GetAttr("httptestfile"));
			if (!innerHit200) {
				settings.SetAttr("__httptestfile", conn.GetAttr("httptestfile"));
			}

			// Despite the name, a value of 1 or more means the cached session is treated as
			// usable. It starts at -1 and becomes 1 when both _sfsession and _sfserver pass. If
			// _sessiontimeout exists, it is then replaced by the expiry comparison.
			int sfSessionExpired = -1;
			innerHit200 = LcM.ma(conn.GetAttr("_sfsession")) ||
							LcM.ma(conn.GetAttr("_sfserver"));
			if (!innerHit200) {
				sfSessionExpired = 1;
			}

			// Session lifetime in minutes, passed to LqF.J. It stays 10 unless sessiontimeout is
			// present and LcM.mX accepts it.
			int sessionTimeout = 10;
			innerHit200 = LcM.ma(conn.GetAttr("sessiontimeout"));
			if (!innerHit200) {
				innerHit200 = !LcM.mX(conn.GetAttr("sessiontimeout"));
				if (!innerHit200) {
					sessionTimeout = LcM.my(conn.GetAttr("sessiontimeout"));
				}
			}

			innerHit200 = LcM.ma(conn.GetAttr("_sessiontimeout"));
			if (!innerHit200) {
				DateTime sfSessionExpirationTime = new DateTime();
				String tempsfSessionExpirationTime = conn.GetAttr("_sessiontimeout");
				// _sessiontimeout holds the tick count written by LqF.J. long.Parse throws on text
				// that is not an integer, and nothing here catches that.
				sfSessionExpirationTime = new DateTime(
							long.Parse(tempsfSessionExpirationTime));
				DateTime now = DateTime.Now;
				// CompareTo is positive when the stored expiry is later than now and zero or
				// negative otherwise. With a 10-minute timeout, the session counts as usable for
				// 10 minutes after login.
				sfSessionExpired = sfSessionExpirationTime.CompareTo(
							now);
			}

			innerHit200 = LcM.ma(conn.GetAttr("ssoproperties"));
			if (!innerHit200) {
				// Any exception while parsing or copying the SSO properties is swallowed.
				// Properties already copied stay set and the method carries on toward login.
				try {
					LVU ssoPropertiesMap = Jq.r(conn.GetAttr("ssoproperties"));
											LVo enumerator = ssoPropertiesMap.W();
											while (enumerator.wv()){
																String key = (string)enumerator.wu();
																// The property key, after LcM.P with the pattern \s+
																// and an empty string, becomes the setting name, and
																// the property value is cast to string.
																String attrName = LcM.P(key, "\\s+", "");
																settings.SetAttr(attrName, (string)ssoPropertiesMap.X(key));
											}
				} catch (Exception) {
				}
			}
			innerHit200 = LcM.ma(conn.GetAttr("ssologinurl"));
			if (!innerHit200) {
				settings.SetAttr("ssologinurl", conn.GetAttr("ssologinurl"));
			}
			innerHit200 = LcM.ma(conn.GetAttr("ssotokenurl"));
			if (!innerHit200) {
				settings.SetAttr("ssotokenurl", conn.GetAttr("ssotokenurl"));
			}
			// Login runs only when the usable-session value is below 1, user passes LcM.ma, and
			// LcM.ma returns true for OAuthAccessToken. For example, a stored expiry five minutes
			// in the past gives a negative value and triggers a new login.
			innerHit200 = sfSessionExpired >= 1 || LcM.ma(conn.GetAttr("user")) || !LcM.ma(conn.GetAttr("OAuthAccessToken"));
			if (!innerHit200) {
				LqF loginResult = new LqF();
				loginResult.J(context, settings, sessionTimeout);

				// Caching the session, server and expiry ticks on the connection item lets the
				// next call pass the checks above and skip login.
				conn.SetAttr("_sfsession", loginResult.x);
				conn.SetAttr("_sfserver", loginResult.d);
				conn.SetAttr("_sessiontimeout", loginResult.Q);
			}
			innerHit200 = LcM.ma(conn.GetAttr("_sfsession"));
			if (!innerHit200) {
				settings.SetAttr("sessionid", conn.GetAttr("_sfsession"));
			}
			innerHit200 = LcM.ma(conn.GetAttr("_sfserver"));
			if (!innerHit200) {
				settings.SetAttr("serverurl", conn.GetAttr("_sfserver"));
			}

			// These lines come after the cached-session values, so an OAuth token and server URL
			// override sessionid and serverurl.
			innerHit200 = LcM.ma(conn.GetAttr("oauthaccesstoken"));
			if (!innerHit200) {
				settings.SetAttr("sessionid", conn.GetAttr("oauthaccesstoken"));
			}
			innerHit200 = LcM.ma(conn.GetAttr("oauthserverurl"));
			if (!innerHit200) {
				settings.SetAttr("serverurl", conn.GetAttr("oauthserverurl"));
			}
			innerHit200 = LcM.ma(conn.GetAttr("oauthrefreshtoken"));
			if (!innerHit200) {
				settings.SetAttr("refresh_token",
					conn.GetAttr("oauthrefreshtoken"));
			}
			innerHit200 = LcM.ma(conn.GetAttr("oauthclientid"));
			// The client id and the client secret are each written under two setting names.
			if (!innerHit200) {
				settings.SetAttr("consumer_key",
					conn.GetAttr("oauthclientid"));
				settings.SetAttr("oauth_client_id",
					conn.GetAttr("oauthclientid"));
			}
			innerHit200 = LcM.ma(conn.GetAttr("oauthclientsecret"));
			if (!innerHit200) {
				settings.SetAttr("consumer_secret",
					conn.GetAttr("oauthclientsecret"));
				settings.SetAttr("oauth_client_secret",
					conn.GetAttr("oauthclientsecret"));
			}
			innerHit200 = LcM.ma(conn.GetAttr("callbackurl"));
			if (!innerHit200) {
				settings.SetAttr("callbackurl", conn.GetAttr("callbackurl"));
			}
			settings.SetAttr("SSLEnabledProtocols", "0xFC0");
		}

		/// <summary>
		/// Returns the connectionobject attribute of the language service's _connection item.
		/// Callers copy it onto their request item before running.
		/// </summary>
		public static String r(LMd context){
			Lpq locService =
						(Lpq)context.wB("language.service");
			LEM conn =
						locService.we("_connection");
			String connStr =
						conn.GetAttr("connectionobject");
			return connStr;
		}
    }
    internal sealed class LAJ{
				public string m = "";
				public string R = "";
				public bool r = false;
				public bool k = false;
    }
    internal class LAA :
		LAt, Kt, Ao{
		/// <summary>
		/// Collects one columnTemplate line per distinct column across all rows; seenColumns blocks
		/// repeats, so a column seen in many rows is written once.
		/// </summary>
		private LRp columnDefinitions = new LRp();
		private LVM<string> seenColumns = new LVM<string>();

		/// <summary>
		/// Builds the XML info block that declares this operation's inputs and outputs. The other
		/// classes' Iy methods build theirs the same way.
		/// </summary>
		public string Iy(){
			LRp sb = new LRp();
			sb.fp("<rsb:info                     desc='Creates a custom schema file based on the specified report.'>");
			sb.fp("<input name='ReportName'       desc='The name for the new table.' required='true' />");
			sb.fp("<input name='Description'     desc='An optional description for the table.' />");
			sb.fp("<input name='OutputFolder'    desc='The path to output the new schema file to. The value for the Location connection string property will be used by default.' />");
			sb.fp("<input name='ReportId'        desc='The Id for the report in Salesforce.' />");
			sb.fp("<output name='Success'        desc='Whether or not the schema was created successfully.' />");
			sb.fp("<output name='SchemaFile'     desc='The generated schema file.' />");
			sb.fp("</rsb:info>");
			string str = sb.ToString();
			return str;
		}

		/// <summary>
		/// The report runs before the file is written. That way DK has filled columnDefinitions
		/// from every returned row by the time string.Format inserts them as {2}.
		/// </summary>
		public void ty(LMd context){
			P(context);
			LcM.V(context.wK(), x, false);
			x.SetAttr("connectionobject",
						LAK.r(context));
			((LMN) context).Ra(new LiV(), x, this);

			Lpq locService =
						(Lpq)context.wB("language.service");
			LEM conn =
						locService.we("_connection");
			// OutputFolder falls back to the connection's location when LcM.ma returns true for
			// the input.
			string outputfolder = LcM.ma(cmu.wc("outputfolder")) ?
								conn.GetAttr("location") :
								cmu.wc("outputfolder");
			string reportname =
						cmu.wc("reportname");
			string description = cmu.wc("description") == null ? "" : cmu.wc("description");
			string reportId = cmu.wc("reportid");
			{
				// These checks run after the report call, so a missing folder or table name is
				// reported only after the report has been executed.
				bool innerHit209 = !LcM.ma(outputfolder);
				if (!innerHit209) {
					throw Lii.O("CreateReportSchemaException", "An output folder was not specified. If the OutputFolder input is not set, the Location connection property will be used.");
				}

				innerHit209 = !LcM.ma(reportname);
				if (!innerHit209) {
					throw Lii.O("CreateReportSchemaException", "The table name is null or empty.");
				}
				String fileName = LcM.V(outputfolder, reportname + ".rsd");
				try {
					LcM.F(cmu,
						string.Format(schemaTemplate, reportname, description, columnDefinitions.ToString(), reportId),
						fileName, false);
				} catch (LMM ex) {
					throw Lii.O("CreateReportSchemaException", "An error occurred when writing to the file: {0}", ex.Message);
				}
			}
	}

		/// <summary>
		/// Each attribute matching sf:* yields the name after the three-character prefix. For
		/// example, 'sf:Amount' gives 'Amount', added once however many rows carry it.
		/// </summary>
		public void DK(LEM row){
			string[] attrNames = row.ListAttrs("sf:*");
			foreach (string attrName in attrNames) {
				string columnName = LRL.IH(attrName, "sf:".Length);
				bool alreadyAdded = seenColumns.Contains(columnName);
				if (!alreadyAdded) {
					columnDefinitions.fp(string.Format(columnTemplate, columnName));
					seenColumns.Add(columnName);
				}
			}
		}

		/// <summary>
		/// Placeholders: {0} is the ReportName title, {1} the description, {2} the accumulated
		/// column lines and {3} the report id. The template has no other braces, so string.Format
		/// accepts it.
		/// </summary>
		private string schemaTemplate = "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2/\">\r\n" +
			"  <rsb:info title=\"{0}\"    desc=\"{1}\">\r\n" +
			"\r\n" +
			"    <!-- Column definitions -->\r\n" +
			"{2}  </rsb:info>\r\n" +
			"\r\n" +
			"  <rsb:set attr=\"reportid\" value=\"{3}\" />\r\n" +
			"  <rsb:set attr=\"operationname\" value=\"salesforceGetCustomReport\" />\r\n" +
			"\r\n" +
			"  <rsb:script method=\"GET\">\r\n" +
			"    <rsb:call op=\"salesforceadoExecuteOperation\" output=\"out\">\r\n" +
			"      <rsb:map from=\"out\" to=\"mappedout\" map=\"* = sf:*\"/>\r\n" +
			"      <rsb:push item=\"mappedout\" />\r\n" +
			"    </rsb:call>\r\n" +
			"  </rsb:script>\r\n" +
			"\r\n" +
			"</rsb:script>";
		/// <summary>
		/// Each column line ends with a line break, so the closing info tag that follows {2} starts
		/// on its own line.
		/// </summary>
		private string columnTemplate = "    <attr  name=\"{0}\"  xs:type=\"string\"  readonly=\"true\"  required=\"false\" />\r\n";
    }
    internal class LAq :
		LAt, Kt, Ao{
		/// <summary>
		/// Runs the SOQL with LIMIT 1 only to learn the column names through DK. It then writes a
		/// schema file into Location whose info block declares each column and whose script calls
		/// salesforceadoExecuteSOQL.
		/// </summary>
		public void ty(LMd context){
			P(context);
			Lpq locService =
						(Lpq)context.wB("language.service");
			LEM conn =
						locService.we("_connection");
			string pTableName =
						context.wc("TableName");

			string pSOQL =
						context.wc("SOQL");
			string folder =
						conn.GetAttr("Location");
			{
				bool innerHit220 = !LcM.ma(folder);
				if (!innerHit220) {
					throw new Lcd("Please set the Location connection string property. The Location is the folder where schema files are created; it must be specified to define new schemas.");
				}
				// The last case-insensitive 'limit' is taken as the limit clause. 'SELECT Id FROM
				// Account LIMIT 50' has it at index 23, so the text before that index plus ' LIMIT
				// 1' is sent. At index 0, or with no match, ' LIMIT 1' is simply appended.
				int limitClauseIndex = pSOQL.ToLower().LastIndexOf("limit");
				x.SetAttr("query",
							limitClauseIndex > 0 ?
							LRL.l(pSOQL, 0, limitClauseIndex) + " LIMIT 1" :
							pSOQL + " LIMIT 1");
				f.Clear();
				((LMN) context).Ra(new LiJ(),
							x, this);
				// With no returned row no column is known, so an LMM with code 500 is thrown
				// instead of writing an empty schema.
				innerHit220 = columnNames.wu() >= 1;
				if (!innerHit220) {
					throw new LMM("500", "No results returned. Cannot build schema file.");
				}
				string description =
							context.wc("TableDescription");
				// A null or empty description gets default text; SecurityElement.Escape is applied
				// to it when it is written.
				innerHit220 = description != null &&
							!description.Equals("");
				if (!innerHit220) {
					description =
								"A view for a predefined SOQL query.";
				}
				// The folder is suffixed with LVp.N() only when it does not already end with it,
				// so the value is not doubled before the file name.
				innerHit220 = folder.EndsWith(LVp.N());
				if (!innerHit220) {
					folder +=
								LVp.N();
				}
				folder = folder + pTableName + ".rsd";
				LRp sb = new LRp();
				sb.fp("");
				sb.fp("  <rsb:info title='" + pTableName +
							"' desc='" + System.Security.SecurityElement.Escape(description) + "'>\n");
				sb.fp("    <!-- You can modify the name, type, and column size here.  The name must match the values in the rsb:script block below -->\n");
				// The same columnNames list drives both loops, so the attr lines and the rsb:set
				// lines share names and order.
				for (int i = 0; i < columnNames.wu(); i++) {
					sb.fp("    <attr name='" + columnNames.h(i) +
								"' xs:type='string' columnsize='2000' />\n");
				}
				sb.fp("\n    <input name='rows@next' xs:type='string' desc='This is a system column used to page through the results in Salesforce.'/>\n");
				sb.fp("  </rsb:info>\n\n");
				sb.fp("  <rsb:set attr='BatchSize' value='500'/>\n");
				// The file stores the original SOQL through LcM.mD, not the LIMIT 1 variant used
				// for discovery.
				sb.fp("  <rsb:set attr='Query' value='" +
							LcM.mD(pSOQL) + "'/>\n\n");
				sb.fp("  <rsb:script method='GET'>\n  <rsb:set attr='table' value='" + pTableName + "'/>\n");
				sb.fp("    <rsb:call op='salesforceadoExecuteSOQL' output='out'>\n");
				sb.fp("      <!-- You can modify the names of the fields here.  The attr name must match the values in the rsb:info block.  Do not modify the names in the value attribute. -->\n");
				for (int i = 0; i < columnNames.wu(); i++) {
					sb.fp("      <rsb:set attr='" + columnNames.h(i) + "'  value=\"[" + columnNames.h(i) + " | def('')]\" />\n");
				}

				sb.fp("      <rsb:push/>\n");
				sb.fp("    </rsb:call>\n");

				sb.fp("\n  </rsb:script>\n");
				sb.fp("</rsb:script>");

				LcM.F(context, sb.ToString(), folder, false);
				context.qc("result", "success");
				context.qc("schemafile", folder);
				context.qH("Schema: " +
							pTableName + ".rsd", "The schema " +
							folder + " was created.");
			}
	}

		public string Iy(){
			LRp sb = new LRp();
			sb.fp("<rsb:info title='CreateTableSchema' desc='Creates a schema file for the specified SOQL query.'>");
			sb.fp("<input name='TableName'       desc='The name of the table for which to create a schema.' required='True'/>");
			sb.fp("<input name='SOQL'             desc='The SOQL query to issue to Salesforce.' required='True'/>");
			sb.fp("<input name='TableDescription' desc='An optional description of the table.'/>");
			sb.fp("<output name='Result'          desc='Returns Success or Failure.'/>");
			sb.fp("<output name='SchemaFile'      desc='The generated schema file.'/>");
			sb.fp("</rsb:info>");
			string str = sb.ToString();
			return str;
		}

		/// <summary>
		/// Keeps only sf:-prefixed names and skips those ending in querylocator, totalrecords, done
		/// or _size. After the prefix is dropped, '_records_' is collapsed: in
		/// 'Account_records_Name' the index is 7, so the pieces up to 8 and from 16 give
		/// 'Account_Name'.
		/// </summary>
		public void DK(LEM row){
			LMY resultRow = ((LES)row).X();
			LVU values = resultRow.h();
			LVo enumerator = LcM.uw(values);
			while (enumerator.wv()){
				string resultSetName = enumerator.wu().ToString();
				bool innerHit227 = !resultSetName.StartsWith("sf:") ||
							resultSetName.EndsWith("querylocator") ||
							resultSetName.EndsWith("totalrecords") ||
							resultSetName.EndsWith("done") ||
							resultSetName.EndsWith("_size");
				if (!innerHit227) {
					resultSetName = LRL.IH(resultSetName, 3);
					innerHit227 = !resultSetName.ToLower().Contains("_records_");
					if (!innerHit227) {
						int rrIndex = resultSetName.IndexOf("_records_");
						columnNames.Add(LRL.l(resultSetName, 0,
						rrIndex + 1) +
								LRL.IH(resultSetName, rrIndex + ("_records_").Length));
					} else {
						columnNames.Add(resultSetName);
					}
				}
			}
		}
		private LVM<string> columnNames = new LVM<string>();
    }
    internal class LAi :
		LAt, Kt, Ao{
		/// <summary>
		/// Targets the query's table. With usebulkapi the inherited i is tried, otherwise d. When
		/// the chosen call returns false, the ids are sent through LiM with the connection object,
		/// and DK buffers the returned rows in f.
		/// </summary>
		public void ty(LMd context){
			P(context);
			bool soapOp =
						false;
			bool bulkOp =
						false;
			Lpq locService =
						(Lpq)cmu.wB("language.service");
			LEM conn =
						locService.we("_connection");
			LEM query =
						locService.we("_query");
			x.SetAttr("objectname",
						query.GetAttr("table"));

			bool useBulkApi =
						LcM.z(conn.GetAttr("usebulkapi"), false);
			{
				bool innerHit230 = !useBulkApi;
				if (!innerHit230) {
					bulkOp = this.i("salesforceDeleteRow", this);
				} else {
					soapOp = this.d("salesforceDeleteRow", this);
				}

				innerHit230 = bulkOp ? true : soapOp;
				if (!innerHit230) {
					// Every piece of the comma split is set under id#, one SetAttr call per id, so
					// 'a,b' makes two calls.
					String[] ids =
								LcM.Hw(cmu.wc("id"), ",");
					for (int i =
								0; i < ids.Length; i++) {
						x.SetAttr("id#", ids[i]);
					}
					x.SetAttr("connectionobject",
								LAK.r(context));

					f.Clear();
					((LMN) context).Ra(new LiM(), x,
								this);
				}

				// When the SOAP call returned true, f goes to the inherited F. On the bulk and
				// fallback paths, T reports from the buffer instead.
				innerHit230 = !soapOp;
				if (!innerHit230) {
					this.F(f);
				} else {
					T(f);
				}
			}
	}

		public string Iy(){
			LRp sb = new LRp();
			sb.fp("<rsb:info                     desc='Executes a delete.'>");
			sb.fp("<input name='*'               desc='Inputs may vary for various operations.' />");
			sb.fp("<output name='id'             desc='Id of the deleted entity.' />");
			sb.fp("<output name='*'              desc='Entities may be returned with additional values.' />");
			sb.fp("</rsb:info>");
			string str = sb.ToString();
			return str;
		}

		/// <summary>
		/// Buffers each result row so T or F can read it after the request returns.
		/// </summary>
		public void DK(LEM row){
			LMY resultRow = ((LES)row).X();
			f.Add(resultRow);
		}

		/// <summary>
		/// Emits one output from the first buffered row only: its id, and its sf:success value
		/// under the name successs. An empty buffer emits nothing.
		/// </summary>
		private void T(LVh sessions){
			bool innerHit231 = sessions.wu() <= 0;
			if (!innerHit231) {
				LMY session = (LMY)
							sessions.i(0);
				cmu.qc("id", session.fI("id"));
				cmu.qc("successs", session.fI("sf:success"));
				cmu.wI();
			}
		}
    }
    internal class LAz :
		Kt, Ao{
		/// <summary>
		/// Writes Attachment bodies into localpath, or into the path from LVp(".").z() when LcM.ma
		/// returns true for localpath. ObjectId is required up front even when Id alone selects the
		/// attachment. Rows arrive through DK into attachmentRows.
		/// </summary>
		public void ty(LMd context){
			String querylocator =
						"";
			LEM conn =
						context.wq();
			LcM.V(context.wK(), conn, false);
			LAK.d(context, conn);
			{
				bool innerHit234 = !LcM.ma(context.wc("ObjectId"));
				if (!innerHit234) {
					throw new Lcd("The ObjectId field must be specified to retrieve attachments.");
				}
				String outputFile =
							"";
				innerHit234 = !LcM.ma(context.wc("localpath"));
				if (!innerHit234) {
					outputFile = new LVp(".").z();
				} else {
					outputFile = context.wc("localpath");
				}
				// Each pass picks one query: by Id when given, else by Name within ObjectId, else
				// all attachments of ObjectId. Once querylocator is set, the last case goes
				// through LiA with that locator instead.
				do {
					innerHit234 = LcM.ma(context.wc("Id"));
					if (!innerHit234) {
						conn.SetAttr("query",
									"SELECT Name,Body FROM Attachment WHERE Id = '" +
									LcM.mf(context.wc("Id")) + "'");
						((LMN) context).Ra(new LiJ(), conn, this);
					} else {
						innerHit234 = LcM.ma(context.wc("Name"));
						if (!innerHit234) {
							conn.SetAttr("query",
										"SELECT Name,Body FROM Attachment WHERE Name = '" +
										LcM.mf(context.wc("Name")) +
										"' And ParentId='" +
										LcM.mf(context.wc("ObjectId")) +
										"'");
							((LMN) context).Ra(new LiJ(), conn, this);
						} else {
							innerHit234 = !LcM.ma(querylocator);

							if (!innerHit234) {
								conn.SetAttr("query",
											"SELECT Name,Body FROM Attachment WHERE ParentId = '" +
											LcM.mf(context.wc("ObjectId")) + "'");
								((LMN) context).Ra(new LiJ(), conn, this);
							} else {
								conn.SetAttr("querylocator",
											querylocator);
								((LMN) context).Ra(new LiA(), conn, this);
							}
						}
					}
					// Rows whose body or name fail LcM.ma are skipped. Each written row updates
					// querylocator, so the last written row decides whether another pass runs.
					for (int i = 0; i < attachmentRows.wu(); i++) {
						LMY row =
									(LMY)attachmentRows.X(i);
						innerHit234 = LcM.ma(row.fI("body")) ||
									LcM.ma(row.fI("name"));
						if (!innerHit234) {
							String filePath =
										outputFile +
										"\\" +
										row.fI("name");
							// Rejects names such as '..\x.txt' that would resolve outside the
							// output folder, before anything is written.
							if (!IsInsideFolder(outputFile, filePath)) {
								throw new Lcd("The attachment name '" + row.fI("name") + "' does not resolve to a file inside the output folder.");
							}
							String fileContents =
										row.fI("body");
							LcM.s(context, LcM.cP(fileContents),
										filePath);
							context.qc("filename",
										row.fI("name"));
							context.qc("fullpath", filePath);
							querylocator = row.fI("querylocator");
							context.wI();
						}
					}
					// DK only appends, so clearing here keeps one pass's rows from being written
					// again in the next pass.
					attachmentRows.Clear();
					// The loop repeats while LcM.ma returns false for querylocator, which only
					// rows written in this pass can change.
					innerHit234 = !LcM.ma(querylocator);
				} while (innerHit234) ;
			}
	}
		private LVh attachmentRows = new LVh();

		/// <summary>
		/// Resolves both paths with Path.GetFullPath, which collapses '..' segments. The folder
		/// gets exactly one trailing separator, so 'C:\out' does not match 'C:\outside\a'. The
		/// comparison ignores case, and the length test rejects the folder itself. 'C:\out' with
		/// 'C:\out\..\a.txt' resolves to 'C:\a.txt' and returns false.
		/// </summary>
		private static bool IsInsideFolder(string folder, string filePath){
			string basePath = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
			string fullPath = Path.GetFullPath(filePath);
			return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase) && fullPath.Length > basePath.Length;
		}

		public void DK(LEM row){
			LMY rt =
						((LES)row).X();
			attachmentRows.Add(rt);
		}

		public string Iy(){
			LRp sb = new LRp();
			sb.fp("<rsb:info                     desc='Perform a SalesforceOps operation.'>");
			sb.fp("<input name='*'               desc='Inputs may vary for various operations.' />");
			sb.fp("<output name='id'             desc='Id of the returned entity.' />");
			sb.fp("<output name='*'              desc='Entities may be returned with many values.' />");
			sb.fp("</rsb:info>");
			return sb.ToString();
		}
    }
    internal class LqF :
		Ao{
		/// <summary>
		/// After J, x holds the first returned row's sessionid, d its serverurl and Q its expiry
		/// ticks as text. All start empty and keep their previous values when J gets no row.
		/// </summary>
		public String x =
					"";
		public string d =
					"";

		public LqF(){}

		/// <summary>
		/// Runs Lit with the settings item and this instance, then reads only the first row that DK
		/// buffered.
		/// </summary>
		public void J(LMd
					context, LEM
					conn, int sessionTimeout){
			LEd factory =
						((LMN) context).r();
			LMY connectionRow =
						factory.U("_connection");
			((LMN) context).Ra(new Lit(), conn,
						this);
			{
				bool innerHit288 = sessionRows.wu() <= 0;
				if (!innerHit288) {
					LMY session =
								(LMY)sessionRows.i(0);
					x = session.fI("sessionid");
					d = session.fI("serverurl");
					// A timeout of zero or less stores the current time, so LAK.d's next
					// comparison finds the expiry reached. Otherwise 10,000,000 ticks per second
					// times 60 makes minutes, so 10 minutes adds 6,000,000,000 ticks.
					if (sessionTimeout <= 0) {
						Q = (DateTime.Now.Ticks).ToString();
					} else {
						Q = (DateTime.Now.Ticks + 10000000L * 60 * sessionTimeout).ToString();
					}
				}
				// The buffer is cleared so a later J on the same instance starts empty.
				sessionRows.Clear();
			}
		}
		public string Q =
					"";

		public void DK(LEM row){
			LMY sessionRow =
						((LES)row).X();
			sessionRows.Add(sessionRow);
		}
		private LVh sessionRows =
					new LVh();
    }
    internal class LqL :
		LAt, Kt{

		/// <summary>
		/// Runs the operation named by the operationname input, passing the name through LAt.C
		/// together with the request item. Unlike the other ty methods, it hands no row callback to
		/// the context.
		/// </summary>
		public void ty(LMd context){
			P(context);
			LcM.V(context.wK(), x, false);
			operationName =
						context.wc("operationname");
			x.SetAttr("connectionobject",
						LAK.r(context));

			f.Clear();
			((LMN) context).qx(LAt.C(operationName),
						x);
		}
		private string operationName = "";

		public string Iy(){
			LRp sb = new LRp();
			sb.fp("<rsb:info                     desc='Executes a stored procedure.'>");
			sb.fp("<input name='operationname'   desc='The name of the operation being executed.' required='true' />");
			sb.fp("<input name='*'               desc='Inputs may vary for various operations.' />");
			sb.fp("<output name='id'             desc='Id of the returned entity.' />");
			sb.fp("<output name='*'              desc='Entities may be returned with many values.' />");
			sb.fp("</rsb:info>");
			return sb.ToString();
		}
    }
    internal class LqG :
		LAt, Kt, Ao{
		/// <summary>
		/// Reads deleted ids for the query's table between SFGetDeletedStart and SFGetDeletedEnd
		/// through LiU. DK emits each row's id as it arrives.
		/// </summary>
		public void ty(LMd context){
			P(context);
			Lpq locService =
						(Lpq)cmu.wB("language.service");
			LEM query =
						locService.we("_query");
			x.SetAttr("objectname",
						query.GetAttr("table"));
			string sfStartDate =
						query.GetAttr("SFGetDeletedStart");
			{
				// A missing start date stops the call with InvalidGetDeletedQuery before any
				// request is made.
				bool innerHit292 = !LcM.ma(sfStartDate);
				if (!innerHit292) {
					throw new LMM("InvalidGetDeletedQuery",
								"The SystemModstamp must be specified to get deleted rows. Please use the query of the form: GETDELETED FROM [TableName] WHERE SystemModstamp > 2013-05-10T15:00:00.");
				}

				x.SetAttr("startdate", sfStartDate);
				string sfEndDate =
							query.GetAttr("SFGetDeletedEnd");
				// When the end date fails LcM.ma, the value from LcL.k().C("") is used instead.
				innerHit292 = LcM.ma(sfEndDate);
				if (!innerHit292) {
					x.SetAttr("enddate", sfEndDate);
				} else {
					LcL today =
								LcL.k();
					x.SetAttr("enddate",
								today.C(""));
				}

				f.Clear();
				((LMN) context).Ra(new LiU(), x, this);
			}
	}

		public string Iy(){
			LRp sb = new LRp();
			sb.fp("<rsb:info                     desc='Retrieves deleted entities for a given table.'>");
			sb.fp("<input name='*'               desc='Inputs may vary for various operations.' />");
			sb.fp("<output name='id'             desc='Id of the returned entity.' />");
			sb.fp("<output name='*'              desc='Entities may be returned with many values.' />");
			sb.fp("</rsb:info>");
			return sb.ToString();
		}

		public void DK(LEM row){
			cmu.qc("id", row.GetAttr("id"));
			cmu.wI();
		}
    }
    internal class Lqd :
		LAt, Kt, Ao{
		private LMd scriptContext;

		public string Iy(){
			string str =
						"";
			return str;
		}

		/// <summary>
		/// scriptContext and connection are stored before the request because DK reads both while
		/// rows arrive. LiS is run with this instance, so DK emits one column per field. After
		/// that, when pseudocolumns is exactly '*=*', the SOQL and ExternalIdColumn pseudo columns
		/// are appended.
		/// </summary>
		public void ty(LMd context){
			scriptContext =
						context;
			Lpq locService =
						(Lpq)context.wB("language.service");
			connection =
						locService.we("_connection");
			P(context);
			tableName =
						context.wc("tableName");
			// tableName is lowercased so DK's comparison with 'site' matches regardless of the
			// input's case.
			tableName =
						tableName != null ? tableName.ToLower() : tableName;
			string columnName =
						context.wc("ColumnName");
			x.SetAttr("objectname",
						tableName);
			x.SetAttr("fieldname",
						columnName);

			((LMN) context).B(new LiS(), x,
						this, context.wq());
			string pseudoColumns =
						connection.GetAttr("pseudocolumns");
			{
				bool innerHit308 = pseudoColumns == null ||
							!pseudoColumns.Equals("*=*");
				if (!innerHit308) {
					context.qc("ColumnName", "SOQL");
					context.qc("IsKey", "false");
					context.qc("IsNullable", "false");
					context.qc("ColumnSize", "2000");
					context.qc("NumericScale", "0");
					context.qc("SystemDataType", "String");
					context.qc("IsPseudoColumn", "true");
					context.qc("IsReadOnly", "false");
					context.qc("Description", "Specifies the SOQL query to execute against the Salesforce servers. If this pseudo column is set from the WHERE clause it will take precedence over the original query.");
					context.qH("SOQL", "SQOL");

					context.qc("ColumnName", "ExternalIdColumn");

					context.qc("IsKey", "false");
					context.qc("IsNullable", "false");
					context.qc("ColumnSize", "2000");
					context.qc("NumericScale", "0");
					context.qc("SystemDataType", "String");
					context.qc("IsPseudoColumn", "true");
					context.qc("IsReadOnly", "false");
					context.qc("Description", "Specifies the external Id column to use if performing an insert. If this value is specified, upsert will be used when the INSERT command is called.");
					context.qH("ExternalIdColumn", "ExternalIdColumn");
				}
			}
	}
		private string tableName =
					"";
		private LEM connection =
					null;

		/// <summary>
		/// Clears the output attributes first so values from the previous field do not carry over
		/// into this one.
		/// </summary>
		public void DK(LEM field){
			scriptContext.wR().ClearAttrs(null);
			scriptContext.qc("relationshipnames", field.GetAttr("relationshipnames"));
			scriptContext.qc("childtableRelatedFields", field.GetAttr("childtableRelatedFields"));
			scriptContext.qc("childtables", field.GetAttr("childtables"));
			string name =
						field.GetAttr("name");
			{
				bool innerHit311 = !LRL.Ix(name, "ID");
				if (!innerHit311) {
					scriptContext.qc("iskey", "true");
				} else {
					scriptContext.qc("iskey", "false");
				}

				scriptContext.qc("columnname", name);
				int referenceToCount =
							field.GetAttrCount("referenceto");
				string referencetoStr =
							"";
				// Joins every referenceto value with commas, for example ['Account','Contact']
				// gives 'Account,Contact'.
				for (int i =
							0; i < referenceToCount; i++) {
					innerHit311 = i <= 0;
					if (!innerHit311) {
						referencetoStr +=
									",";
					}

					referencetoStr +=
								field.GetAttr("referenceto", i);
				}
				scriptContext.qc("referenceto",
							referencetoStr);
				// references is filled only for exactly one target: 'Account' becomes
				// 'Account.Id', while an empty or comma-joined list gives empty text.
				innerHit311 = referencetoStr.Length <=
							0 ||
							referencetoStr.
							IndexOf(",") !=
							-1;
				if (!innerHit311) {
					referencetoStr +=
								".Id";
					scriptContext.qc("references",
								referencetoStr);
				} else {
					scriptContext.qc("references",
								"");
				}

				string relationshipName =
							field.GetAttr("relationshipname");
				innerHit311 = !(relationshipName ==
							null);
				if (!innerHit311) {
					relationshipName =
								"";
				}

				scriptContext.qc("relationshipName",
							relationshipName);
				string soapType =
							field.GetAttr("soaptype");
				string type =
							field.GetAttr("type");
				// Fields whose type matches 'address' under LRL.Ix skip everything below,
				// including qH, so they yield no column.
				innerHit311 = !LRL.Ix(type, "address");
				if (innerHit311) {
					scriptContext.qc("int_DSType",
								soapType);
					scriptContext.qc("numericscale",
								"0");
					scriptContext.qc("isdbgenerated",
								"" +
								LcM.z(
							field.GetAttr("defaultedOnCreate"),
							false));
					int countOfPicklistValues =
								field.GetAttrCount("picklistvalues_value");
					for (int i =
								0; i <
								countOfPicklistValues; i++) {
						scriptContext.Rj("picklist_isactive",
									field.GetAttr("picklistvalues_active",
								i), i);
						scriptContext.Rj("picklist_isdefault",
									field.GetAttr("picklistvalues_defaultvalue",
								i), i);
						scriptContext.Rj("picklist_label",
									field.GetAttr("picklistvalues_label",
								i), i);
						scriptContext.Rj("picklist_value",
									field.GetAttr("picklistvalues_value",
								i), i);
					}
					// A connection-level columnsize overrides the field length, but the double and
					// int branches overwrite it again with precision or digits.
					string columnSize =
								connection.GetAttr("columnsize");
					innerHit311 = columnSize == null ||
								columnSize.Equals("");
					if (!innerHit311) {
						scriptContext.qc("columnsize",
									columnSize ?? "");
					} else {
						scriptContext.qc("columnsize",
									field.GetAttr("length"));
					}

					// SOAP types map as follows: double and int also take size and scale from the
					// field; date gives a datetime system type with a date datatype; datetime
					// stays datetime; anything unmatched becomes string.
					innerHit311 = !LRL.Ix(soapType,
								"xsd:double");
					if (!innerHit311) {
						scriptContext.qc("systemdatatype",
									"double");
						scriptContext.qc("datatype",
									"double");
						scriptContext.qc("columnsize",
									field.GetAttr("precision"));
						scriptContext.qc("numericscale",
									field.GetAttr("scale"));
					} else {
						innerHit311 = !LRL.Ix(soapType,
									"xsd:boolean");
						if (!innerHit311) {
							scriptContext.qc("systemdatatype",
										"boolean");
							scriptContext.qc("datatype",
										"boolean");
						} else {
							innerHit311 = !LRL.Ix(soapType,
										"xsd:int");
							if (!innerHit311) {
								scriptContext.qc("systemdatatype",
											"int");
								scriptContext.qc("datatype",
											"int");
								scriptContext.qc("columnsize",
											field.GetAttr("digits"));
								scriptContext.qc("numericscale",
											field.GetAttr("scale"));
							} else {
								innerHit311 = !LRL.Ix(soapType,
											"xsd:date");
								if (!innerHit311) {
									scriptContext.qc("systemdatatype",
												"datetime");
									scriptContext.qc("datatype",
												"date");
								} else {
									innerHit311 = !LRL.Ix(soapType,
												"xsd:datetime");
									if (!innerHit311) {
										scriptContext.qc("systemdatatype",
													"datetime");
										scriptContext.qc("datatype",
													"datetime");
									} else {
										scriptContext.qc("systemdatatype",
													"string");
										scriptContext.qc("datatype",
													"string");
									}
								}
							}
						}
					}

					string updatable =
								field.GetAttr("updatable");
					string nillable =
								field.GetAttr("nillable");
					string createable =
								field.GetAttr("createable");
					// A field is writable when updatable or createable matches 'true'; a null
					// value counts as not matching.
					innerHit311 = updatable == null ||
								!LRL.Ix(updatable,
							"true");
					if (!innerHit311) {
						scriptContext.qc("isreadonly",
									"false");
					} else {
						innerHit311 = createable == null ||
									!LRL.Ix(createable,
								"true");
						if (!innerHit311) {
							scriptContext.qc("isreadonly",
										"false");
						} else {
							scriptContext.qc("isreadonly",
										"true");
						}
					}

					innerHit311 = nillable == null ||
								!LRL.Ix(nillable,
							"true");
					if (!innerHit311) {
						scriptContext.qc("isnullable",
									"true");
					} else {
						scriptContext.qc("isnullable",
									"false");
					}

					// The description passes through Lqp.d, so it is translated when LcG's
					// language check in Lqp matches.
					string description = Lqp.d(
					"Label {0} corresponds to this field.", field.GetAttr("label"));
					scriptContext.qc("description",
								description);

					// This override comes after the type mapping, so for the site table the two
					// usage fields end up double with size 10 and scale 2, whatever their SOAP
					// type.
					innerHit311 = !tableName.Equals("site");
					if (!innerHit311) {
						innerHit311 = !name.ToLower().
									Equals(
						"dailybandwidthused") &&
									!name.ToLower().
									Equals(
						"dailyrequesttimeused");
						if (!innerHit311) {
							scriptContext.qc("systemdatatype",
										"double");
							scriptContext.qc("datatype",
										"double");
							scriptContext.qc("columnsize",
										"10");
							scriptContext.qc("numericscale",
										"2");
						}
					}

					// The column is emitted only after all its attributes are set.
					scriptContext.qH(name, name);
				}
			}
		}
    }
    internal class LqN :
		LAt, Kt, Ao{
		public void ty(LMd context){
			P(context);
			LcM.V(context.wK(), x, false);
			x.SetAttr("connectionobject",
						LAK.r(context));

			f.Clear();
			((LMN) context).Ra(new LiB(), x, this);
		}

		public string Iy(){
			LRp sb = new LRp();
			sb.fp("<rsb:info                     desc='Lists the tables available in Salesforce.'>");
			sb.fp("<input name='*'               desc='Inputs may vary for various operations.' />");
			sb.fp("<output name='id'             desc='Id of the returned entity.' />");
			sb.fp("<output name='*'              desc='Entities may be returned with many values.' />");
			sb.fp("</rsb:info>");
			return sb.ToString();
		}

		/// <summary>
		/// Emits only rows whose queryable value equals 'true', ignoring case.
		/// </summary>
		public void DK(LEM row){
			bool innerHit318 = !row.GetAttr("queryable").
						ToLower().Equals("true");
			if (!innerHit318) {
				cmu.wI();
			}
		}
    }
    /// <summary>
    /// Maps field-description format strings to translated text for one language.
    /// </summary>
    internal class Lqp :
		qG{
		private LVY<string, string> translations =
					null;

		protected internal Lqp(){
			translations = new LVY<string, string>();
			translations.k("Label {0} corresponds to this field.", "'{0}' ラベルはこのフィールドに一致します。");
		}

		/// <summary>
		/// Returns the translation only when language equals LcG.R and the key is in the map.
		/// Otherwise the key comes back unchanged, so an unknown key is returned as given.
		/// </summary>
		public string eM(string language, string key){
			string str =
						key;
			bool innerHit322 = !language.Equals(
						LcG.R);
			if (!innerHit322) {
				string text;
				text =
							translations.X(key);
				innerHit322 = text ==
							null;
				if (!innerHit322) {
					str =
								text;
				}
			}
			string result =
						str;
			return result;
		}

		/// <summary>
		/// Formats through LcG.U with the shared instance n, so callers need no instance of their
		/// own.
		/// </summary>
		public static string d(string format, params object[] args){
			string result =
						LcG.U(n, format, args);
			return result;
		}

		/// <summary>
		/// One shared instance, built with the translation map when the type is initialized.
		/// </summary>
		public static Lqp n =
					new Lqp();
	}
}
