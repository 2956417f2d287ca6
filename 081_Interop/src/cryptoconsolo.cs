/*
 * Maps stored connection properties onto the settings used to log in to Salesforce, and implements
 * connector operations that generate schema files, delete rows, download attachments, run stored
 * procedures, fetch deleted rows, describe columns and list tables. Most operations fetch the
 * "_connection" result through the "language.service" host, fill a settings result, and hand it to
 * OperationHost.XL with themselves as the row collector, so their Collect methods gather or emit
 * the returned rows. ApplyConnectionSettings is the shared login step. When no live session is
 * cached, it calls SessionTokenProvider and writes the new session id, server and expiry ticks
 * back into the connection for later calls. LabelFormatter and ResourceWrapper supply localized
 * text.
 */
using System;

namespace Interop {
    /// <summary>
    /// Static helpers that read the shared "_connection" result; both methods fetch it again on
    /// each call rather than holding it.
    /// </summary>
    internal class LoginSettingsBuilder {
        /// <summary>
        /// Copies connection properties into settings in a fixed order and may write a new session
        /// back into connection, so callers must pass the same context that later operations read.
        /// A value is passed on only when ConnectorUtil.HY returns false for it.
        /// </summary>
        public static void ApplyConnectionSettings (IConnectorContext context, IQueryResult settings) {
            // The host and its "_connection" result are the source of every value read below and
            // the target of the cached session written near the end.
            ConnectionHost host = (ConnectionHost)context.UV ("language.service");
            IQueryResult connection = host.UC ("_connection");
            string loginUrl;
            int sessionState, timeoutMinutes;
            System.DateTime now;
            string storedTimeout;
            System.DateTime expiry;
            KeyValueMap ssoProperties;
            ItemCursor cursor;
            string key, cleanKey;
            SessionTokenProvider provider;
            // The same pattern repeats throughout: skip holds the HY result for one connection
            // value, and that value goes to settings.IH only when skip is false.
            bool skip = ConnectorUtil.HY (connection.yN ("user"));
            if (!skip) {
                settings.IH ("user", connection.yN ("user"));
            }
            skip = ConnectorUtil.HY (connection.yN ("password"));
            if (!skip) {
                settings.IH ("password", connection.yN ("password"));
            }
            // securitytoken takes precedence; accesstoken is consulted only when securitytoken is
            // skipped, and either one lands under the single key accesstoken.
            skip = ConnectorUtil.HY (connection.yN ("securitytoken"));
            if (!skip) {
                settings.IH ("accesstoken", connection.yN ("securitytoken"));
            } else {
                skip = ConnectorUtil.HY (connection.yN ("accesstoken"));
                if (!skip) {
                    settings.IH ("accesstoken", connection.yN ("accesstoken"));
                }
            }
            skip = ConnectorUtil.HY (connection.yN ("allornone"));
            if (!skip) {
                settings.IH ("allornone", connection.yN ("allornone"));
            }
            // Default SOAP login endpoint for API 33.0, kept unless a loginurl value passes the
            // check below.
            loginUrl = "https://login.salesforce.com/services/Soap/c/33.0";
            skip = ConnectorUtil.HY (connection.yN ("loginurl"));
            if (!skip) {
                loginUrl = connection.yN ("loginurl");
            }
            // Sandbox handling runs only when usesandbox is present and ConnectorUtil.l, with a
            // false default, accepts it.
            skip = ConnectorUtil.HY (connection.yN ("usesandbox")) || !ConnectorUtil.l (connection.yN ("usesandbox"), false);
            if (!skip) {
                // The host can be swapped in place only when "://" appears after the first
                // character and a case-insensitive "/services/" appears after it. Otherwise, for
                // example for a bare host with no scheme, the whole URL falls back to the fixed
                // sandbox endpoint.
                skip = loginUrl.IndexOf ("://") <= 0 || !(loginUrl.ToLower ().IndexOf ("/services/") > loginUrl.IndexOf ("://"));
                if (!skip) {
                    loginUrl = StringHelper.w (loginUrl, 0, loginUrl.IndexOf ("://") + 3) + "test.salesforce.com" + StringHelper.B (loginUrl, loginUrl.ToLower ().IndexOf ("/services/"));
                } else {
                    loginUrl = "https://test.salesforce.com/services/Soap/c/33.0";
                }
            }
            // The resolved login URL and the keep-alive flag are written on every call, even when
            // neither loginurl nor usesandbox was set.
            settings.IH ("loginurl", loginUrl);
            settings.IH ("UseHTTPKeepAlive", "true");
            ConnectorUtil.xz (settings, connection);
            skip = ConnectorUtil.HY (connection.yN (""));
            if (!skip) {
                settings.IH ("__httptestfile", connection.yN (""));
            }
            // sessionState starts at -1 (no session), and 1 means both _sfsession and _sfserver
            // are cached. The expiry comparison below can overwrite it, and only a value of 1 or
            // more prevents a new login.
            sessionState = -1;
            skip = ConnectorUtil.HY (connection.yN ("_sfsession")) || ConnectorUtil.HY (connection.yN ("_sfserver"));
            if (!skip) {
                sessionState = 1;
            }
            // Timeout in minutes for a new session, default 10. sessiontimeout replaces it only
            // when ConnectorUtil.HW accepts the value, which ConnectorUtil.HQ then turns into the
            // int.
            timeoutMinutes = 10;
            skip = ConnectorUtil.HY (connection.yN ("sessiontimeout"));
            if (!skip) {
                skip = !ConnectorUtil.HW (connection.yN ("sessiontimeout"));
                if (!skip) {
                    timeoutMinutes = ConnectorUtil.HQ (connection.yN ("sessiontimeout"));
                }
            }
            // _sessiontimeout holds the expiry as a decimal tick count written by
            // SessionTokenProvider, and long.Parse throws on any other text. When present, it
            // alone decides sessionState, even if _sfsession or _sfserver is missing.
            skip = ConnectorUtil.HY (connection.yN ("_sessiontimeout"));
            if (!skip) {
                now = default (System.DateTime);
                storedTimeout = connection.yN ("_sessiontimeout");
                expiry = new System.DateTime (long.Parse (storedTimeout));
                now = System.DateTime.Now;
                // DateTime.CompareTo is positive while the expiry is still ahead of now, and zero
                // or negative once it has passed, which lets the login below run again.
                sessionState = expiry.CompareTo (now);
            }
            // ssoproperties is parsed by SsoPropertyReader.qt into a map. Each key, passed through
            // ConnectorUtil.T with the pattern \s+ and an empty replacement, becomes a settings
            // key holding that entry's value.
            skip = ConnectorUtil.HY (connection.yN ("ssoproperties"));
            if (!skip) {
                // Any exception while reading the SSO properties is swallowed: keys copied before
                // the failure stay in settings, the rest are dropped, and the login steps
                // continue.
                try {
                    ssoProperties = SsoPropertyReader.qt (connection.yN ("ssoproperties"));
                    cursor = ssoProperties.l ();
                    while (cursor.yb ()) {
                        key = (string)cursor.yV ();
                        cleanKey = ConnectorUtil.T (key, "\\s+", "");
                        settings.IH (cleanKey, (string)ssoProperties.a (key));
                    }
                } catch (System.Exception ) {
                }
            }
            skip = ConnectorUtil.HY (connection.yN ("ssologinurl"));
            if (!skip) {
                settings.IH ("ssologinurl", connection.yN ("ssologinurl"));
            }
            skip = ConnectorUtil.HY (connection.yN ("ssotokenurl"));
            if (!skip) {
                settings.IH ("ssotokenurl", connection.yN ("ssotokenurl"));
            }
            // A new session is requested only when sessionState is below 1, a user is set, and
            // OAuthAccessToken is empty by the HY check. A cached unexpired session or an OAuth
            // token therefore avoids the login call.
            skip = sessionState >= 1 || ConnectorUtil.HY (connection.yN ("user")) || !ConnectorUtil.HY (connection.yN ("OAuthAccessToken"));
            if (!skip) {
                provider = new SessionTokenProvider ();
                // RequestSession runs the login with the settings built so far, so every
                // credential and SSO key must be written before this point.
                provider.RequestSession (context, settings, timeoutMinutes);
                // The session, server and expiry are cached in the connection, so the next call
                // finds them and checks _sessiontimeout instead of logging in again. If the login
                // returned no rows, these are the provider's empty defaults.
                connection.IH ("_sfsession", provider.SessionId);
                connection.IH ("_sfserver", provider.ServerUrl);
                connection.IH ("_sessiontimeout", provider.SessionTimestamp);
            }
            // Cached session values go to sessionid and serverurl first. The OAuth values below
            // are written to the same two keys afterwards, so when both exist the OAuth ones are
            // the later writes.
            skip = ConnectorUtil.HY (connection.yN ("_sfsession"));
            if (!skip) {
                settings.IH ("sessionid", connection.yN ("_sfsession"));
            }
            skip = ConnectorUtil.HY (connection.yN ("_sfserver"));
            if (!skip) {
                settings.IH ("serverurl", connection.yN ("_sfserver"));
            }
            skip = ConnectorUtil.HY (connection.yN ("oauthaccesstoken"));
            if (!skip) {
                settings.IH ("sessionid", connection.yN ("oauthaccesstoken"));
            }
            skip = ConnectorUtil.HY (connection.yN ("oauthserverurl"));
            if (!skip) {
                settings.IH ("serverurl", connection.yN ("oauthserverurl"));
            }
            // The OAuth refresh token is renamed to refresh_token, and the client id and secret
            // below are each written under two key names, consumer_* and oauth_client_*.
            skip = ConnectorUtil.HY (connection.yN ("oauthrefreshtoken"));
            if (!skip) {
                settings.IH ("refresh_token", connection.yN ("oauthrefreshtoken"));
            }
            skip = ConnectorUtil.HY (connection.yN ("oauthclientid"));
            if (!skip) {
                settings.IH ("consumer_key", connection.yN ("oauthclientid"));
                settings.IH ("oauth_client_id", connection.yN ("oauthclientid"));
            }
            skip = ConnectorUtil.HY (connection.yN ("oauthclientsecret"));
            if (!skip) {
                settings.IH ("consumer_secret", connection.yN ("oauthclientsecret"));
                settings.IH ("oauth_client_secret", connection.yN ("oauthclientsecret"));
            }
            skip = ConnectorUtil.HY (connection.yN ("callbackurl"));
            if (!skip) {
                settings.IH ("callbackurl", connection.yN ("callbackurl"));
            }
            // SSLEnabledProtocols is always set to the same fixed value, last, after all keys
            // derived from the connection.
            settings.IH ("SSLEnabledProtocols", "0xFC0");
        }
        /// <summary>
        /// Returns the connectionobject value from the shared connection; several operations copy
        /// it into their own settings before running.
        /// </summary>
        public static string GetConnectionObject (IConnectorContext context) {
            ConnectionHost host = (ConnectionHost)context.UV ("language.service");
            IQueryResult connection = host.UC ("_connection");
            string connectionObject = connection.yN ("connectionobject");
            return connectionObject;
        }
    }
    /// <summary>
    /// Plain holder of a name, a value and two flags, defaulting to empty strings and false.
    /// </summary>
    internal sealed class SettingFlags {
        public string Name = "";
        public string Value = "";
        public bool IsEnabled = false;
        public bool IsHidden = false;
    }
    /// <summary>
    /// Creates a schema file from a report. The column query's rows feed CollectReportColumns,
    /// which fills columnsBuilder, and ExecuteReportSchema then writes schemaTemplate filled with
    /// those columns.
    /// </summary>
    internal class ReportSchemaOperation : OperationBase, IOperation, IRowCollector {
        /// <summary>
        /// Accumulates one attr line per distinct column across all collected rows; nothing in this
        /// class clears it, so a reused instance keeps earlier columns.
        /// </summary>
        private XPathBuilder columnsBuilder = new XPathBuilder ();
        /// <summary>
        /// Column names already written, so a column that repeats in later rows is added only once.
        /// </summary>
        private NameSet<string> seenColumns = new NameSet<string> ();
        /// <summary>
        /// Placeholders are {0} title, {1} description, {2} column lines and {3} report id. The
        /// template has no other braces, so string.Format fills it directly, and any literal brace
        /// added later would need doubling.
        /// </summary>
        private string schemaTemplate = "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2/\">\r\n  <rsb:info title=\"{0}\"    desc=\"{1}\">\r\n\r\n    <!-- Column definitions -->\r\n{2}  </rsb:info>\r\n\r\n  <rsb:set attr=\"reportid\" value=\"{3}\" />\r\n  <rsb:set attr=\"operationname\" value=\"salesforceGetCustomReport\" />\r\n\r\n  <rsb:script method=\"GET\">\r\n    <rsb:call op=\"salesforceadoExecuteOperation\" output=\"out\">\r\n      <rsb:map from=\"out\" to=\"mappedout\" map=\"* = sf:*\"/>\r\n      <rsb:push item=\"mappedout\" />\r\n    </rsb:call>\r\n  </rsb:script>\r\n\r\n</rsb:script>";
        /// <summary>
        /// {0} is the column name, inserted as given with no XML escaping.
        /// </summary>
        private string columnTemplate = "    <attr  name=\"{0}\"  xs:type=\"string\"  readonly=\"true\"  required=\"false\" />\r\n";
        public ReportSchemaOperation () {
        }
        /// <summary>
        /// Returns a fixed operation description of inputs and outputs that does not depend on
        /// instance state.
        /// </summary>
        public string GetReportDescription () {
            XPathBuilder builder = new XPathBuilder ();
            builder.oC ("<rsb:info                     desc='Creates a custom schema file based on the specified report.'>");
            builder.oC ("<input name='ReportName'       desc='The name for the new table.' required='true' />");
            builder.oC ("<input name='Description'     desc='An optional description for the table.' />");
            builder.oC ("<input name='OutputFolder'    desc='The path to output the new schema file to. The value for the Location connection string property will be used by default.' />");
            builder.oC ("<input name='ReportId'        desc='The Id for the report in Salesforce.' />");
            builder.oC ("<output name='Success'        desc='Whether or not the schema was created successfully.' />");
            builder.oC ("<output name='SchemaFile'     desc='The generated schema file.' />");
            builder.oC ("</rsb:info>");
            string description = builder.ToString ();
            return description;
        }
        public void ExecuteReportSchema (IConnectorContext context) {
            os (context);
            ConnectorUtil.wB (context.Ur (), this.k, false);
            // The connection object is added to the copied inputs, then the column query runs with
            // this instance as collector, so columnsBuilder is filled before the template is
            // formatted.
            this.k.IH ("connectionobject", LoginSettingsBuilder.GetConnectionObject (context));
            ((OperationHost)(object)context).XL (new ColumnQuery (), this.k, this);
            ConnectionHost host = (ConnectionHost)context.UV ("language.service");
            IQueryResult connection = host.UC ("_connection");
            // OutputFolder falls back to the connection's location when HY returns true for it. A
            // null Description becomes an empty string, while ReportName and ReportId are taken as
            // given.
            string outputFolder = ConnectorUtil.HY (cul.Uf ("outputfolder")) ? connection.yN ("location") : cul.Uf ("outputfolder"), tableName = cul.Uf ("reportname"), description = cul.Uf ("description") == null ? "" : cul.Uf ("description"), reportId = cul.Uf ("reportid");
            string schemaFile;
            // Both checks throw a CreateReportSchemaException fault before any file is written.
            bool valid = !ConnectorUtil.HY (outputFolder);
            if (!valid) {
                throw SoapFaultFactory.Y ("CreateReportSchemaException", "An output folder was not specified. If the OutputFolder input is not set, the Location connection property will be used.", new object[0]);
            }
            valid = !ConnectorUtil.HY (tableName);
            if (!valid) {
                throw SoapFaultFactory.Y ("CreateReportSchemaException", "The table name is null or empty.", new object[0]);
            }
            // The file name is the table name plus .rsd, joined with the output folder through
            // ConnectorUtil.e.
            schemaFile = ConnectorUtil.e (outputFolder, tableName + ".rsd");
            object[] formatArgs;
            // Only DecodeException is rewrapped, as a CreateReportSchemaException carrying its
            // message; other exceptions from formatting or writing pass through unchanged.
            try {
                IConnectorContext target = cul;
                string template = schemaTemplate;
                formatArgs = new object[4];
                // Title, description and report id are XML-escaped because they sit inside
                // attribute values; the column block is already markup and goes in unescaped.
                formatArgs[0] = System.Security.SecurityElement.Escape(tableName);
                formatArgs[1] = System.Security.SecurityElement.Escape(description);
                formatArgs[2] = columnsBuilder.ToString ();
                formatArgs[3] = System.Security.SecurityElement.Escape(reportId);
                ConnectorUtil.S (target, string.Format (template, formatArgs), schemaFile, false);
            } catch (DecodeException ex) {
                string errorCode = "CreateReportSchemaException";
                string errorFormat = "An error occurred when writing to the file: {0}";
                formatArgs = new object[1];
                formatArgs[0] = ex.Message;
                throw SoapFaultFactory.Y (errorCode, errorFormat, formatArgs);
            }
        }
        /// <summary>
        /// Called per returned row. It reads every sf: name, passes the prefix length 3 to
        /// StringHelper.B, and appends a column line the first time a name is seen, so column order
        /// follows first appearance.
        /// </summary>
        public void CollectReportColumns (IQueryResult row) {
            string[] names = row.yV ("sf:*");
            string fullName, column;
            for (int index = 0; index < names.Length; index++) {
                fullName = names[index];
                column = StringHelper.B (fullName, "sf:".Length);
                bool known = this.seenColumns.Contains ((object)column);
                if (!known) {
                    columnsBuilder.oC (string.Format (columnTemplate, (object)column));
                    this.seenColumns.Add ((object)column);
                }
            }
        }
    }
    /// <summary>
    /// Builds a schema file for a SOQL query by running it once with LIMIT 1 and turning the
    /// returned field names into columns.
    /// </summary>
    internal class TableSchemaOperation : OperationBase, IOperation, IRowCollector {
        public void ExecuteTableSchema (IConnectorContext context) {
            os (context);
            ConnectionHost host = (ConnectionHost)context.UV ("language.service");
            IQueryResult connection = host.UC ("_connection");
            string tableName = context.Uf ("TableName"), soql = context.Uf ("SOQL"), location = connection.yN ("Location");
            XPathBuilder builder;
            string description;
            int limitPosition, index;
            // Location is the only output folder here; unlike the report operation, there is no
            // per-call override.
            bool valid = !ConnectorUtil.HY (location);
            if (!valid) {
                throw new ConnectorException ("Please set the Location connection string property. The Location is the folder where schema files are created; it must be specified to define new schemas.");
            }
            // A trailing limit is replaced so the probe query fetches one row. For "SELECT Id FROM
            // Account LIMIT 50", LastIndexOf gives 23, and the first 23 characters go to
            // StringHelper.w before " LIMIT 1" is added. A match at position 0 counts as no match.
            limitPosition = soql.ToLower ().LastIndexOf ("limit");
            this.k.IH ("query", limitPosition > 0 ? StringHelper.w (soql, 0, limitPosition) + " LIMIT 1" : soql + " LIMIT 1");
            // Runs the probe query with this instance as collector, so CollectTableColumns fills
            // columnNames before the checks below.
            this.n.Clear ();
            ((OperationHost)(object)context).XL (new RecordQuery (), this.k, this);
            // With no returned row, columnNames stays empty and a DecodeException "500" is thrown
            // before any file is built.
            valid = this.columnNames.D () >= 1;
            if (!valid) {
                throw new DecodeException ("500", "No results returned. Cannot build schema file.");
            }
            description = context.Uf ("TableDescription");
            // A null or empty TableDescription gets a fixed default text.
            valid = description != null && !description.Equals ("");
            if (!valid) {
                description = "A view for a predefined SOQL query.";
            }
            // The PathBuilder.Y () value is appended only when location does not already end with
            // it, so it occurs once before the file name.
            valid = location.EndsWith (PathBuilder.Y ());
            if (!valid) {
                location += PathBuilder.Y ();
            }
            location = location + tableName + ".rsd";
            builder = new XPathBuilder();
            builder.oC ("");
            string[] parts = new string[5];
            parts[0] = "  <rsb:info title='";
            // tableName goes into the single-quoted attribute as given, while the description goes
            // through SecurityElement.Escape.
            parts[1] = tableName;
            parts[2] = "' desc='";
            parts[3] = System.Security.SecurityElement.Escape(description);
            parts[4] = "'>\n";
            builder.oC (string.Concat (parts));

            builder.oC ("    <!-- You can modify the name, type, and column size here.  The name must match the values in the rsb:script block below -->\n");
            // Every column gets the same string type and size 2000. Both loops over columnNames
            // run in the same order, so the info block and the mapping block line up.
            for (index = 0; index < this.columnNames.D (); index++) {
                builder.oC ("    <attr name='" + this.columnNames.J (index) + "' xs:type='string' columnsize='2000' />\n");
            }
            // The rows@next input and a fixed BatchSize of 500 are written into every generated
            // file.
            builder.oC ("\n    <input name='rows@next' xs:type='string' desc='This is a system column used to page through the results in Salesforce.'/>\n");
            builder.oC ("  </rsb:info>\n\n");
            builder.oC ("  <rsb:set attr='BatchSize' value='500'/>\n");
            // The original SOQL, not the LIMIT 1 probe, is stored in the file after passing
            // through ConnectorUtil.HT.
            builder.oC ("  <rsb:set attr='Query' value='" + ConnectorUtil.HT (soql) + "'/>\n\n");
            builder.oC ("  <rsb:script method='GET'>\n  <rsb:set attr='table' value='" + tableName + "'/>\n");
            builder.oC ("    <rsb:call op='salesforceadoExecuteSOQL' output='out'>\n");
            builder.oC ("      <!-- You can modify the names of the fields here.  The attr name must match the values in the rsb:info block.  Do not modify the names in the value attribute. -->\n");
            for (index = 0; index < this.columnNames.D (); index++) {
                parts = new string[5];
                parts[0] = "      <rsb:set attr='";
                parts[1] = this.columnNames.J (index);
                // Each mapping line uses the column name both as the attr and inside the bracketed
                // value with def('').
                parts[2] = "'  value=\"[";
                parts[3] = this.columnNames.J (index);
                parts[4] = " | def('')]\" />\n";
                builder.oC (string.Concat (parts));
            }
            builder.oC ("      <rsb:push/>\n");
            builder.oC ("    </rsb:call>\n");
            builder.oC ("\n  </rsb:script>\n");
            builder.oC ("</rsb:script>");
            // The file is written at location first, and only then are result, schemafile and a
            // summary entry passed to the context.
            ConnectorUtil.S (context, builder.ToString (), location, false);
            context.df ("result", "success");
            context.df ("schemafile", location);
            context.dN ("Schema: " + tableName + ".rsd", "The schema " + location + " was created.");
        }
        public string GetTableDescription () {
            XPathBuilder builder = new XPathBuilder ();
            builder.oC ("<rsb:info title='CreateTableSchema' desc='Creates a schema file for the specified SOQL query.'>");
            builder.oC ("<input name='TableName'       desc='The name of the table for which to create a schema.' required='True'/>");
            builder.oC ("<input name='SOQL'             desc='The SOQL query to issue to Salesforce.' required='True'/>");
            builder.oC ("<input name='TableDescription' desc='An optional description of the table.'/>");
            builder.oC ("<output name='Result'          desc='Returns Success or Failure.'/>");
            builder.oC ("<output name='SchemaFile'      desc='The generated schema file.'/>");
            builder.oC ("</rsb:info>");
            string description = builder.ToString ();
            return description;
        }

        /// <summary>
        /// Reads the keys of the collected row. Only sf: names count, minus the query bookkeeping
        /// keys ending in querylocator, totalrecords, done or _size.
        /// </summary>
        public void CollectTableColumns (IQueryResult result) {
            RecordRow row = ((IQueryResultWriter)(object)result).n ();
            KeyValueMap values = row.w ();
            ItemCursor cursor = ConnectorUtil.gH (values);
            while (cursor.yb ()) {
                string name = cursor.yV ().ToString ();
                int position;
                bool skip = !name.StartsWith ("sf:") || name.EndsWith ("querylocator") || name.EndsWith ("totalrecords") || name.EndsWith ("done") || name.EndsWith ("_size");
                if (!skip) {
                    name = StringHelper.B (name, "sf:".Length);
                    // Names holding the _records_ marker are split around it. For
                    // "Contacts_records_Name", position is 8, so the two StringHelper calls
                    // receive 9 and 17.
                    skip = !name.ToLower ().Contains ("_records_");
                    if (!skip) {
                        position = name.IndexOf ("_records_");
                        this.columnNames.Add ((object)(StringHelper.w (name, 0, position + 1) + StringHelper.B (name, position + "_records_".Length)));
                    } else {
                        this.columnNames.Add ((object)name);
                    }
                }
            }
        }
        /// <summary>
        /// Column names gathered by CollectTableColumns and read twice when the file is built.
        /// </summary>
        private NameSet<string> columnNames = new NameSet<string> ();
    }
    /// <summary>
    /// Deletes rows of the queried table. It tries the path chosen by usebulkapi first and falls
    /// back to a per-id delete call.
    /// </summary>
    internal class DeleteOperation2 : OperationBase, IOperation, IRowCollector {
        public void ExecuteDelete (IConnectorContext context) {
            os (context);
            bool bulkHandled = false;
            bool batchHandled = false;
            ConnectionHost host = (ConnectionHost)cul.UV ("language.service");
            IQueryResult connection = host.UC ("_connection"), query = host.UC ("_query");
            this.k.IH ("objectname", query.yN ("table"));
            // When usebulkapi is accepted, T runs; otherwise Y runs. Each call returns whether it
            // handled the delete.
            bool useBulkApi = ConnectorUtil.l (connection.yN ("usebulkapi"), false);
            string[] ids;
            bool flag = !useBulkApi;
            if (!flag) {
                bulkHandled = (T ("salesforceDeleteRow", this));
            } else {
                batchHandled = (Y ("salesforceDeleteRow", this));
            }
            // The per-id delete runs only when neither path returned true.
            flag = bulkHandled ? true : batchHandled;
            if (!flag) {
                // The id input is split on commas with ConnectorUtil.xJ, and each part is passed
                // under id#, so "a,b" passes two values before the single delete call.
                ids = ConnectorUtil.xJ (cul.Uf ("id"), ",");
                for (int index = 0; index < ids.Length; index++) {
                    this.k.IH ("id#", ids[index]);
                }
                this.k.IH ("connectionobject", LoginSettingsBuilder.GetConnectionObject (context));
                this.n.Clear ();
                ((OperationHost)(object)context).XL (new DeleteOperation (), this.k, this);
            }
            // Results go to og only when Y handled the delete; in every other case, including when
            // T did, PushFirstResult reads the collected rows.
            flag = !batchHandled;
            if (!flag) {
                this.og (this.n);
            } else {
                PushFirstResult (this.n);
            }
        }
        public string GetDeleteDescription () {
            XPathBuilder builder = new XPathBuilder ();
            builder.oC ("<rsb:info                     desc='Executes a delete.'>");
            builder.oC ("<input name='*'               desc='Inputs may vary for various operations.' />");
            builder.oC ("<output name='id'             desc='Id of the deleted entity.' />");
            builder.oC ("<output name='*'              desc='Entities may be returned with additional values.' />");
            builder.oC ("</rsb:info>");
            string description = builder.ToString ();
            return description;
        }

        /// <summary>
        /// Keeps every row returned by the delete call for PushFirstResult.
        /// </summary>
        public void CollectDeletedRecord (IQueryResult result) {
            RecordRow row = ((IQueryResultWriter)(object)result).n ();
            this.n.Add ((object)row);
        }
        /// <summary>
        /// Reads only the row at index 0 and passes its id and sf:success values to cul; with no
        /// rows, nothing is passed.
        /// </summary>
        private void PushFirstResult (ObjectList results) {
            RecordRow row;
            bool empty = results.e () <= 0;
            if (!empty) {
                row = (RecordRow)results.J (0);
                cul.df ("id", row.D ("id"));
                cul.df ("successs", row.D ("sf:success"));
                cul.UI ();
            }
        }
    }
    /// <summary>
    /// Downloads attachments of a parent record (by Id, by Name, or all of them) and writes each
    /// body to a file under the local folder.
    /// </summary>
    internal class AttachmentDownloadOperation : IOperation, IRowCollector {
        private ObjectList records = new ObjectList ();

        internal static byte[] TemplateBytes;
        public AttachmentDownloadOperation () {
        }

        public void ExecuteAttachmentDownload (IConnectorContext context) {
            string queryLocator = "";
            // This request result carries the login settings and the query for every call in the
            // loop.
            IQueryResult request = context.Ud ();
            ConnectorUtil.wB (context.Ur (), request, false);
            LoginSettingsBuilder.ApplyConnectionSettings (context, request);
            string folder;
            int index;
            RecordRow record;
            string path, body;
            // ObjectId is required even when Id alone would select the attachment.
            bool flag = !ConnectorUtil.HY (context.Uf ("ObjectId"));
            if (!flag) {
                throw new ConnectorException ("The ObjectId field must be specified to retrieve attachments.");
            }
            folder = "";
            // Without localpath, the folder comes from PathBuilder(".").S ().
            flag = !ConnectorUtil.HY (context.Uf ("localpath"));
            if (!flag) {
                folder = new PathBuilder (".").S ();
            } else {
                folder = context.Uf ("localpath");
            }
            // Each pass runs one query and processes its rows. The loop repeats only while the
            // last written record carried a querylocator value that HY does not reject.
            do {
                // The query is chosen by Id first, then by Name within ObjectId, then all
                // attachments of ObjectId, and on later passes by the saved querylocator. Each
                // user value goes through ConnectorUtil.Hs before being placed inside the quotes.
                flag = ConnectorUtil.HY (context.Uf ("Id"));
                if (!flag) {
                    request.IH ("query", "SELECT Name,Body FROM Attachment WHERE Id = '" + ConnectorUtil.Hs (context.Uf ("Id")) + "'");
                    ((OperationHost)(object)context).XL (new RecordQuery (), request, this);
                } else {
                    flag = ConnectorUtil.HY (context.Uf ("Name"));
                    if (!flag) {
                        string[] parts = new string[5];
                        parts[0] = "SELECT Name,Body FROM Attachment WHERE Name = '";
                        parts[1] = ConnectorUtil.Hs (context.Uf ("Name"));
                        parts[2] = "' And ParentId='";
                        parts[3] = ConnectorUtil.Hs (context.Uf ("ObjectId"));
                        parts[4] = "'";
                        request.IH ("query", string.Concat (parts));
                        ((OperationHost)(object)context).XL (new RecordQuery (), request, this);
                    } else {
                        flag = !ConnectorUtil.HY (queryLocator);
                        if (!flag) {
                            request.IH ("query", "SELECT Name,Body FROM Attachment WHERE ParentId = '" + ConnectorUtil.Hs (context.Uf ("ObjectId")) + "'");
                            ((OperationHost)(object)context).XL (new RecordQuery (), request, this);
                        } else {
                            request.IH ("querylocator", queryLocator);
                            ((OperationHost)(object)context).XL (new QueryLocatorQuery (), request, this);
                        }
                    }
                }
                // Records missing a body or name are skipped, and they also leave queryLocator
                // unchanged.
                for (index = 0; index < records.e (); index++) {
                    record = (RecordRow)records.Y (index);
                    flag = ConnectorUtil.HY (record.D ("body")) || ConnectorUtil.HY (record.D ("name"));
                    if (!flag) {
                        // The target path is checked to stay inside the folder before anything is
                        // written.
                        path = ResolveAttachmentPath (folder, record.D ("name"));
                        body = record.D ("body");
                        ConnectorUtil.w (context, ConnectorUtil.na (body), path);
                        context.df ("filename", record.D ("name"));
                        context.df ("fullpath", path);
                        queryLocator = record.D ("querylocator");
                        context.UI ();
                    }
                }
                // Clearing keeps rows from this pass from being written again on the next one.
                records.Clear ();
                flag = !ConnectorUtil.HY (queryLocator);
            } while (flag);
        }
        public void CollectAttachmentRecord (IQueryResult result) {
            RecordRow row = ((IQueryResultWriter)(object)result).n ();
            records.Add ((object)row);
        }
        /// <summary>
        /// Joins folder and name with a backslash and throws if the full path leaves the folder.
        /// With folder C:\out and name ..\x.txt, the full path is C:\x.txt, which does not start
        /// with C:\out\, so it throws. An empty folder is checked against the current directory.
        /// </summary>
        private static string ResolveAttachmentPath (string folder, string name) {
            string path = folder + "\\" + name;
            string baseFull = System.IO.Path.GetFullPath (string.IsNullOrEmpty (folder) ? "." : folder);
            string separator = System.IO.Path.DirectorySeparatorChar.ToString ();
            // The trailing separator stops a sibling such as C:\out2 from passing the prefix test
            // for C:\out.
            if (!baseFull.EndsWith (separator)) {
                baseFull += separator;
            }
            string full = System.IO.Path.GetFullPath (path);
            if (!full.StartsWith (baseFull, StringComparison.OrdinalIgnoreCase)) {
                throw new ConnectorException ("The attachment name '" + name + "' does not resolve to a file inside the local path.");
            }
            // The joined path is returned as built, not the normalized full path.
            return path;
        }
        public string GetAttachmentDescription () {
            XPathBuilder builder = new XPathBuilder ();
            builder.oC ("<rsb:info                     desc='Perform a SalesforceOps operation.'>");
            builder.oC ("<input name='*'               desc='Inputs may vary for various operations.' />");
            builder.oC ("<output name='id'             desc='Id of the returned entity.' />");
            builder.oC ("<output name='*'              desc='Entities may be returned with many values.' />");
            builder.oC ("</rsb:info>");
            string description = builder.ToString ();
            return description;
        }
    }
    /// <summary>
    /// Runs the session login query and keeps the first returned row's session id and server URL,
    /// plus an expiry as a tick string.
    /// </summary>
    internal class SessionTokenProvider : IRowCollector {
        public string SessionId = "";
        public string ServerUrl = "";
        public string SessionTimestamp = "";
        private ObjectList records = new ObjectList ();
        public SessionTokenProvider () {
        }
        /// <summary>
        /// With no returned rows, the three public fields keep their earlier values, which are
        /// empty on a new instance.
        /// </summary>
        public void RequestSession (IConnectorContext context, IQueryResult settings, int timeoutMinutes) {
            ConnectionResolver resolver = ((OperationHost)(object)context).B ();
            RecordRow connectionRow = resolver.c ("_connection");
            ((OperationHost)(object)context).XL (new SessionLoginQuery (), settings, this);
            RecordRow row;
            bool empty = records.e () <= 0;
            if (!empty) {
                row = (RecordRow)records.J (0);
                this.SessionId = row.D ("sessionid");
                ServerUrl = row.D ("serverurl");
                empty = timeoutMinutes <= 0;
                if (!empty) {
                    // 600000000 ticks is one minute (10,000,000 ticks per second), so a 10-minute
                    // timeout adds 6,000,000,000 ticks. ApplyConnectionSettings reads the decimal
                    // string back with long.Parse, so it must stay a plain tick count.
                    SessionTimestamp = string.Concat (System.DateTime.Now.Ticks + 600000000L * (long)timeoutMinutes);
                } else {
                    // A zero or negative timeout stores the current time, so the session counts as
                    // expired on the next check.
                    SessionTimestamp = string.Concat (System.DateTime.Now.Ticks);
                }
            }
            // Clearing lets the same provider run another login without seeing old rows.
            records.Clear ();
        }
        public void CollectLoginRecord (IQueryResult result) {
            RecordRow row = ((IQueryResultWriter)(object)result).n ();
            records.Add ((object)row);
        }
    }
    /// <summary>
    /// Runs the operation named by the operationname input, with all inputs and connectionobject in
    /// the shared settings.
    /// </summary>
    internal class StoredProcedureOperation : OperationBase, IOperation {
        public void ExecuteStoredProcedure (IConnectorContext context) {
            os (context);
            ConnectorUtil.wB (context.Ur (), this.k, false);
            // operationname is read from the context and handed to OperationBase.oH, whose result
            // goes to dj with the settings.
            operationName = context.Uf ("operationname");
            this.k.IH ("connectionobject", LoginSettingsBuilder.GetConnectionObject (context));
            this.n.Clear ();
            ((OperationHost)(object)context).dj (OperationBase.oH (operationName), this.k);
        }
        public string GetStoredProcedureDescription () {
            XPathBuilder builder = new XPathBuilder ();
            builder.oC ("<rsb:info                     desc='Executes a stored procedure.'>");
            builder.oC ("<input name='operationname'   desc='The name of the operation being executed.' required='true' />");
            builder.oC ("<input name='*'               desc='Inputs may vary for various operations.' />");
            builder.oC ("<output name='id'             desc='Id of the returned entity.' />");
            builder.oC ("<output name='*'              desc='Entities may be returned with many values.' />");
            builder.oC ("</rsb:info>");
            string description = builder.ToString ();
            return description;
        }
        private string operationName = "";
    }
    /// <summary>
    /// Fetches deleted rows of the queried table between a start and an end timestamp taken from
    /// the parsed query.
    /// </summary>
    internal class GetDeletedOperation2 : OperationBase, IOperation, IRowCollector {
        public void ExecuteGetDeleted (IConnectorContext context) {
            os (context);
            ConnectionHost host = (ConnectionHost)cul.UV ("language.service");
            IQueryResult query = host.UC ("_query");
            this.k.IH ("objectname", query.yN ("table"));
            string startDate = query.yN ("SFGetDeletedStart");
            string endDate;
            TimestampRange range;
            // A GETDELETED query without the SystemModstamp lower bound fails with
            // InvalidGetDeletedQuery before any call is made.
            bool flag = !ConnectorUtil.HY (startDate);
            if (!flag) {
                throw new DecodeException ("InvalidGetDeletedQuery", "The SystemModstamp must be specified to get deleted rows. Please use the query of the form: GETDELETED FROM [TableName] WHERE SystemModstamp > 2013-05-10T15:00:00.");
            }
            this.k.IH ("startdate", startDate);
            endDate = query.yN ("SFGetDeletedEnd");
            // Without an end bound, TimestampRange.P ().Ch ("") supplies the enddate value.
            flag = ConnectorUtil.HY (endDate);
            if (!flag) {
                this.k.IH ("enddate", endDate);
            } else {
                range = TimestampRange.P ();
                this.k.IH ("enddate", range.Ch (""));
            }
            this.n.Clear ();
            ((OperationHost)(object)context).XL (new GetDeletedOperation (), this.k, this);
        }
        public string GetDeletedDescription () {
            XPathBuilder builder = new XPathBuilder ();
            builder.oC ("<rsb:info                     desc='Retrieves deleted entities for a given table.'>");
            builder.oC ("<input name='*'               desc='Inputs may vary for various operations.' />");
            builder.oC ("<output name='id'             desc='Id of the returned entity.' />");
            builder.oC ("<output name='*'              desc='Entities may be returned with many values.' />");
            builder.oC ("</rsb:info>");
            string description = builder.ToString ();
            return description;
        }

        /// <summary>
        /// Each returned row passes only its id to cul, followed by cul.UI ().
        /// </summary>
        public void CollectDeletedId (IQueryResult result) {
            cul.df ("id", result.yN ("id"));
            cul.UI ();
        }
    }
    /// <summary>
    /// Describes the columns of one table. The metadata query calls CollectColumnMetadata per
    /// field, which writes that field's properties through the saved context, and pseudo columns
    /// are added afterwards.
    /// </summary>
    internal class ColumnMetadataOperation : OperationBase, IOperation, IRowCollector {
        /// <summary>
        /// Set by ExecuteColumnMetadata before the query runs; CollectColumnMetadata relies on it,
        /// as it does on connectionSettings and tableName.
        /// </summary>
        private IConnectorContext currentContext = null;
        private string tableName = "";
        private IQueryResult connectionSettings = null;
        /// <summary>
        /// Returns an empty description.
        /// </summary>
        public string GetColumnMetadataDescription () {
            string description = "";
            return description;
        }
        public void ExecuteColumnMetadata (IConnectorContext context) {
            currentContext = context;
            ConnectionHost host = (ConnectionHost)context.UV ("language.service");
            connectionSettings = host.UC ("_connection");
            os (context);
            tableName = context.Uf ("tableName");
            // The table name is lowercased so the later site comparison matches any input casing;
            // a null name stays null.
            tableName = tableName != null ? tableName.ToLower () : tableName;
            string columnName = context.Uf ("ColumnName");
            this.k.IH ("objectname", tableName);
            this.k.IH ("fieldname", columnName);
            ((OperationHost)(object)context).V (new ColumnMetadataQuery (), this.k, this, context.Ud ());
            string pseudoColumns = connectionSettings.yN ("pseudocolumns");
            // Pseudo columns are added only when pseudocolumns is exactly *=*. Each one is a group
            // of df values closed by one dN call.
            bool skip = pseudoColumns == null || !pseudoColumns.Equals ("*=*");
            if (!skip) {
                context.df ("ColumnName", "SOQL");
                context.df ("IsKey", "false");
                context.df ("IsNullable", "false");
                context.df ("ColumnSize", "2000");
                context.df ("NumericScale", "0");
                context.df ("SystemDataType", "String");
                context.df ("IsPseudoColumn", "true");
                context.df ("IsReadOnly", "false");
                context.df ("Description", "Specifies the SOQL query to execute against the Salesforce servers. If this pseudo column is set from the WHERE clause it will take precedence over the original query.");

                context.dN ("SOQL", "SQOL");
                context.df ("ColumnName", "ExternalIdColumn");
                context.df ("IsKey", "false");
                context.df ("IsNullable", "false");
                context.df ("ColumnSize", "2000");
                context.df ("NumericScale", "0");
                context.df ("SystemDataType", "String");
                context.df ("IsPseudoColumn", "true");
                context.df ("IsReadOnly", "false");
                context.df ("Description", "Specifies the external Id column to use if performing an insert. If this value is specified, upsert will be used when the INSERT command is called.");

                context.dN ("ExternalIdColumn", "ExternalIdColumn");
            }
        }
        /// <summary>
        /// Maps one field description to column properties; each df call sets a value that the
        /// final dN call closes, and address fields return before dN.
        /// </summary>
        public void CollectColumnMetadata (IQueryResult column) {
            currentContext.UX ().yb (null);
            currentContext.df ("relationshipnames", column.yN ("relationshipnames"));
            currentContext.df ("childtableRelatedFields", column.yN ("childtableRelatedFields"));
            currentContext.df ("childtables", column.yN ("childtables"));
            string name = column.yN ("name");
            int referenceCount;
            string references;
            int index;
            string relationshipName, soapType;
            int picklistCount;
            string columnSize, updatable, nillable, createable, description;
            // The key flag depends only on StringHelper.v comparing the field name with ID.
            bool flag = !StringHelper.v (name, "ID");
            if (!flag) {
                currentContext.df ("iskey", "true");
            } else {
                currentContext.df ("iskey", "false");
            }
            currentContext.df ("columnname", name);
            // referenceto targets are joined with commas: [Account] gives Account, and [Account,
            // Contact] gives Account,Contact.
            referenceCount = column.yj ("referenceto");
            references = "";
            for (index = 0; index < referenceCount; index++) {
                flag = index <= 0;
                if (!flag) {
                    references += ",";
                }
                references += column.Is ("referenceto", index);
            }
            currentContext.df ("referenceto", references);
            // references is set only for exactly one target, as Account.Id; several targets or
            // none give an empty string.
            flag = references.Length <= 0 || !(references.IndexOf (",") == -1);
            if (!flag) {
                references += ".Id";
                currentContext.df ("references", references);
            } else {
                currentContext.df ("references", "");
            }
            relationshipName = column.yN ("relationshipname");
            flag = !(relationshipName == null);
            if (!flag) {
                relationshipName = "";
            }
            currentContext.df ("relationshipName", relationshipName);
            soapType = column.yN ("soaptype");
            string fieldType = column.yN ("type");
            // Address-typed fields stop here, after the key and relationship values but before
            // type values and dN.
            flag = !StringHelper.v (fieldType, "address");
            if (!flag) {
                return;
            }
            currentContext.df ("int_DSType", soapType);
            currentContext.df ("numericscale", "0");
            // isdbgenerated is the text of ConnectorUtil.l over defaultedOnCreate with a false
            // default.
            currentContext.df ("isdbgenerated", string.Concat (ConnectorUtil.l (column.yN ("defaultedOnCreate"), false)));
            // Picklist values are written as indexed entries, four per value, with the count taken
            // from picklistvalues_value.
            picklistCount = column.yj ("picklistvalues_value");
            for (index = 0; index < picklistCount; index++) {
                currentContext.XA ("picklist_isactive", column.Is ("picklistvalues_active", index), index);
                currentContext.XA ("picklist_isdefault", column.Is ("picklistvalues_defaultvalue", index), index);
                currentContext.XA ("picklist_label", column.Is ("picklistvalues_label", index), index);
                currentContext.XA ("picklist_value", column.Is ("picklistvalues_value", index), index);
            }
            // A non-empty columnsize connection setting overrides the field length for every
            // column, but the double and int branches below then replace it with precision or
            // digits.
            columnSize = connectionSettings.yN ("columnsize");
            flag = columnSize == null || columnSize.Equals ("");
            if (!flag) {
                currentContext.df ("columnsize", columnSize ?? "");
            } else {
                currentContext.df ("columnsize", column.yN ("length"));
            }
            // SOAP types are matched in order: double, boolean, int, date, datetime; any other
            // type becomes string.
            flag = !StringHelper.v (soapType, "xsd:double");
            if (!flag) {
                currentContext.df ("systemdatatype", "double");
                currentContext.df ("datatype", "double");
                currentContext.df ("columnsize", column.yN ("precision"));
                currentContext.df ("numericscale", column.yN ("scale"));
            } else {
                flag = !StringHelper.v (soapType, "xsd:boolean");
                if (!flag) {
                    currentContext.df ("systemdatatype", "boolean");
                    currentContext.df ("datatype", "boolean");
                } else {
                    flag = !StringHelper.v (soapType, "xsd:int");
                    if (!flag) {
                        currentContext.df ("systemdatatype", "int");
                        currentContext.df ("datatype", "int");
                        currentContext.df ("columnsize", column.yN ("digits"));
                        currentContext.df ("numericscale", column.yN ("scale"));
                    } else {
                        flag = !StringHelper.v (soapType, "xsd:date");
                        if (!flag) {
                            currentContext.df ("systemdatatype", "datetime");
                            currentContext.df ("datatype", "date");
                        } else {
                            flag = !StringHelper.v (soapType, "xsd:datetime");
                            if (!flag) {
                                currentContext.df ("systemdatatype", "datetime");
                                currentContext.df ("datatype", "datetime");
                            } else {
                                currentContext.df ("systemdatatype", "string");
                                currentContext.df ("datatype", "string");
                            }
                        }
                    }
                }
            }
            updatable = column.yN ("updatable");
            nillable = column.yN ("nillable");
            createable = column.yN ("createable");
            // A column is writable when either updatable or createable is true; isreadonly becomes
            // true only when neither is.
            flag = updatable == null || !StringHelper.v (updatable, "true");
            if (!flag) {
                currentContext.df ("isreadonly", "false");
            } else {
                flag = createable == null || !StringHelper.v (createable, "true");
                if (!flag) {
                    currentContext.df ("isreadonly", "false");
                } else {
                    currentContext.df ("isreadonly", "true");
                }
            }
            // isnullable is true only when nillable is present and matches true; a missing value
            // counts as not nullable.
            flag = nillable == null || !StringHelper.v (nillable, "true");
            if (!flag) {
                currentContext.df ("isnullable", "true");
            } else {
                currentContext.df ("isnullable", "false");
            }
            string labelFormat = "Label {0} corresponds to this field.";
            object[] labelArgs = new object[1];
            labelArgs[0] = column.yN ("label");
            // The label sentence goes through LabelFormatter, with the field label as its only
            // argument.
            description = LabelFormatter.FormatLabel (labelFormat, labelArgs);
            currentContext.df ("description", description);
            // For the site table, dailybandwidthused and dailyrequesttimeused are forced to double
            // with size 10 and scale 2, overriding whatever the type mapping set.
            flag = !tableName.Equals ("site");
            if (!flag) {
                flag = !name.ToLower ().Equals ("dailybandwidthused") && !name.ToLower ().Equals ("dailyrequesttimeused");
                if (!flag) {
                    currentContext.df ("systemdatatype", "double");
                    currentContext.df ("datatype", "double");
                    currentContext.df ("columnsize", "10");
                    currentContext.df ("numericscale", "2");
                }
            }
            // Closes the column entry with its name, after all its values are set.
            currentContext.dN (name, name);
        }
    }
    /// <summary>
    /// Lists tables through ListObjectsOperation; only rows reporting queryable as true lead to
    /// cul.UI ().
    /// </summary>
    internal class TableListOperation : OperationBase, IOperation, IRowCollector {
        public void ExecuteTableList (IConnectorContext context) {
            os (context);
            ConnectorUtil.wB (context.Ur (), this.k, false);
            this.k.IH ("connectionobject", LoginSettingsBuilder.GetConnectionObject (context));
            this.n.Clear ();
            ((OperationHost)(object)context).XL (new ListObjectsOperation (), this.k, this);
        }
        public string GetTableListDescription () {
            XPathBuilder builder = new XPathBuilder ();
            builder.oC ("<rsb:info                     desc='Lists the tables available in Salesforce.'>");
            builder.oC ("<input name='*'               desc='Inputs may vary for various operations.' />");
            builder.oC ("<output name='id'             desc='Id of the returned entity.' />");
            builder.oC ("<output name='*'              desc='Entities may be returned with many values.' />");
            builder.oC ("</rsb:info>");
            string description = builder.ToString ();
            return description;
        }

        public void CollectQueryableTable (IQueryResult result) {
            // queryable is compared after ToLower, so True and TRUE also pass.
            bool skip = !result.yN ("queryable").ToLower ().Equals ("true");
            if (!skip) {
                cul.UI ();
            }
        }
    }
    /// <summary>
    /// Holds a single translation entry and formats field-label text through ResourceHelper.x with
    /// the shared Instance.
    /// </summary>
    internal class LabelFormatter : LabelBase {
        private StringMap<string, string> translations = null;
        protected internal LabelFormatter () {
            translations = new StringMap<string, string> ();
            // One entry keyed by the exact English label format; any other text has no
            // translation.
            translations.l ("Label {0} corresponds to this field.", "'{0}' ラベルはこのフィールドに一致します。");
        }
        /// <summary>
        /// Returns the translation only when language equals ResourceHelper.u and the text has an
        /// entry; otherwise returns the text unchanged.
        /// </summary>
        public string LocalizeText (string language, string text) {
            string localized = text;
            string translated, result;
            bool skip = !language.Equals (ResourceHelper.u);
            if (!skip) {
                translated = translations.O (text);
                skip = translated == null;
                if (!skip) {
                    localized = translated;
                }
            }
            result = localized;
            return result;
        }
        /// <summary>
        /// Passes the shared Instance, along with the format and arguments, to ResourceHelper.x.
        /// </summary>
        public static string FormatLabel (string format, params object[] args) {
            string formatted = ResourceHelper.x (Instance, format, args);
            return formatted;
        }
        /// <summary>
        /// Created once by the static initializer; its constructor fills the translation map.
        /// </summary>
        public static LabelFormatter Instance = new LabelFormatter ();
    }
    /// <summary>
    /// Forwards key listing and text lookup to an InnerResources created in the constructor.
    /// </summary>
    internal class ResourceWrapper : ResourceBase {
        private InnerResources inner = null;
        public ResourceWrapper () {
            this.inner = new InnerResources ();
        }
        public override ValueSet<string> GetKeys () {
            ValueSet<string> keys = this.inner.tK ();
            return keys;
        }
        public override string GetText (string key, ResultOptions options) {
            string text = this.inner.CH (key, options);
            return text;
        }
    }
}
