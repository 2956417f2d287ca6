/*
 * Runs Marketo SOAP-style operations. MarketoOperation.Execute merges the activity's inputs, loads
 * the table's column schema, and writes column mappings into the input. It then chooses a reader
 * or query class from the SOAPOperation value and passes itself along with the input.
 * AdvanceNextPage counts rows against MaxOutputItems and writes a rows@next token, which Execute
 * reads back on a later call to resume paging. MarketoConfiguration sets static connection
 * defaults and registers operation types, QueryParameterMapper copies query values into the input,
 * and MarketoConnectionTester runs a minimal lead lookup over SOAP or REST.
 * SslCertificateValidator compares a server certificate with the configured sslcert value and logs
 * the decision, and MarketoSoapClient extends it with envelope, signed header, where-clause and
 * fault helpers.
 */
using System;
using System.Text;

namespace App.MarketoLeads {
/// <summary>
/// Holds paging and schema state between Execute and AdvanceNextPage, so one instance serves one
/// operation run.
/// </summary>
internal class MarketoOperation : IOperationInfo, Or {
    protected internal ActivityContext context;
    
    /// <summary>
    /// A negative value means no row limit; AdvanceNextPage only applies a limit when this is 0 or
    /// more.
    /// </summary>
    protected internal int maxOutputItems = -1;
    
    /// <summary>
    /// Counts rows emitted so far across pages; Execute restores it from the first part of the
    /// rows@next token.
    /// </summary>
    protected internal int offset = 0;
    
    protected internal string soapOperation;
    
    /// <summary>
    /// Filled by Execute from the schema query; AddColumnMappings, GetKeyColumn and
    /// AddUpdateAttributes all read it, so it must be set before any of them runs.
    /// </summary>
    protected internal IAttributeSource[] columns;
    
    /// <summary>
    /// Set by AddUpdateAttributes from the first column flagged isKey; stays empty when no column
    /// is a key.
    /// </summary>
    protected internal string keyColumn = "";
    
    protected internal string keyValue = "";
    
    /// <summary>
    /// Returns a fixed rsb:info block declaring wildcard inputs and the outputs id and *.
    /// </summary>
    public string GetMetadata() {
        TextBuilder info = new TextBuilder();
        info.RJ("<rsb:info                    desc='Performs the desired procedure, setting up the connection first.'>");
        info.RJ("<input name='*'              desc='Inputs may vary for various operations.' />");
        info.RJ("<output name='id'            desc='Id of the returned entity.' />");
        info.RJ("<output name='*'             desc='Entities may be returned with many values.' />");
        info.RJ("</rsb:info>");
        return info.ToString();
    }
    
    /// <summary>
    /// The order matters: the paging token is read first, the schema is loaded next because the
    /// column helpers depend on it, and only then is the operation dispatched.
    /// </summary>
    public void Execute(ActivityContext activity) {
        this.context = activity;
        IAttributeSource input = this.context.YY();
        input.RF(this.context.Yb());
        // The token has the form offset|page, as written by AdvanceNextPage. For "200|abc", offset
        // becomes 200 and the Offset input becomes "abc".
        if (!Strings.LC(input.Rl("rows@next"))) {
            string[] next = Strings.um(input.Rl("rows@next"), "|");
            offset = Strings.c(next[0], 0);
            input.lu("Offset", next[1]);
        }
        sOg.s(this.context, input);
        // The schema request carries the table name from the parsed query's Table value and the
        // connection object, so the columns match the queried table.
        IAttributeSource schemaQuery = this.context.YY();
        sCX language = (sCX)this.context.YS("language.service");
        IAttributeSource query = language.YY("_query");
        IAttributeSource update = language.YY("_update");
        schemaQuery.lu("query:table", Strings.uL(query.Rl("Table"), ""));
        schemaQuery.lu("connectionobject", Strings.uL(input.Rl("connectionobject"), ""));
        columns = this.context.be(new qs(), schemaQuery);
        AddColumnMappings(input);
        // Defaults to an empty string, so an absent or unknown operation matches no branch and
        // Execute returns without dispatching.
        soapOperation = Strings.uL(input.Rl("SOAPOperation"), "");
        if (soapOperation.Equals("GetMultipleLeads")) {
            // Limit is copied as MaxOutputItems by QueryParameterMapper, which is why
            // MaxOutputItems is read right after.
            QueryParameterMapper.CopyQueryParameters(query, input, new string[] { "SOAPWhere", "SOAPIncludeAttributes", "Limit" });
            if (!Strings.LC(input.Rl("MaxOutputItems"))) {
                maxOutputItems = Strings.c(input.Rl("MaxOutputItems"), -1);
                // BatchSize asks only for the rows still allowed. With MaxOutputItems 500 and
                // offset 200, BatchSize is 300; once offset reaches the limit, BatchSize is not
                // set.
                if (maxOutputItems - offset > 0) {
                    input.lu("BatchSize", Strings.LY(maxOutputItems - offset));
                }
            }

            // When GetLeadIdsForRest is set, the included attributes are replaced by Id alone.
            if (Strings.uQ(input.Rl("GetLeadIdsForRest"), false)) {
                input.lu("soapincludeattributes", "Id");
            }

            this.context.ux(new MarketoLeadsReader(), input, this);
        } else if (soapOperation.Equals("SyncMultipleLeads")) {
            // Turns the parsed update values into xmlRequestAttrName#/xmlRequestAttrValue# pairs
            // before the reader runs.
            AddUpdateAttributes(update, input);
            this.context.ux(new MarketoLeadsReader(), input, this);
        } else if (soapOperation.Equals("GetMObjects")) {
            // This branch and the other read-only branches below record MaxOutputItems but set no
            // BatchSize, unlike the lead and lead-change branches.
            QueryParameterMapper.CopyQueryParameters(query, input, new string[] { "SOAPWhere", "Limit" });
            if (!Strings.LC(input.Rl("MaxOutputItems"))) {
                maxOutputItems = Strings.c(input.Rl("MaxOutputItems"), -1);
            }

            this.context.ux(new sfq(), input, this);
        } else if (soapOperation.Equals("SyncMObjects")) {
            AddUpdateAttributes(update, input);
            this.context.ux(new sfq(), input, this);
        } else if (soapOperation.Equals("GetTags")) {
            QueryParameterMapper.CopyQueryParameters(query, input, new string[] { "SOAPWhere", "Limit" });
            if (!Strings.LC(input.Rl("MaxOutputItems"))) {
                maxOutputItems = Strings.c(input.Rl("MaxOutputItems"), -1);
            }

            this.context.ux(new sfh(), input, this);
        } else if (soapOperation.Equals("GetChannels")) {
            QueryParameterMapper.CopyQueryParameters(query, input, new string[] { "SOAPWhere", "Limit" });
            if (!Strings.LC(input.Rl("MaxOutputItems"))) {
                maxOutputItems = Strings.c(input.Rl("MaxOutputItems"), -1);
            }

            this.context.ux(new ChannelsQuery(), input, this);
        } else if (soapOperation.Equals("GetLeadChanges")) {
            // Uses the same remaining-rows BatchSize rule as GetMultipleLeads, so lead-change
            // paging also stops at MaxOutputItems.
            QueryParameterMapper.CopyQueryParameters(query, input, new string[] { "SOAPWhere", "Limit" });
            if (!Strings.LC(input.Rl("MaxOutputItems"))) {
                maxOutputItems = Strings.c(input.Rl("MaxOutputItems"), -1);
                if (maxOutputItems - offset > 0) {
                    input.lu("BatchSize", Strings.LY(maxOutputItems - offset));
                }
            }

            this.context.ux(new ActivitiesQuery(), input, this);
        } else if (soapOperation.Equals("GetCampaignsForSource")) {
            QueryParameterMapper.CopyQueryParameters(query, input, new string[] { "SOAPWhere", "Limit" });
            if (!Strings.LC(input.Rl("MaxOutputItems"))) {
                maxOutputItems = Strings.c(input.Rl("MaxOutputItems"), -1);
            }

            this.context.ux(new CampaignsQuery(), input, this);
        } else if (soapOperation.Equals("RequestCampaign")) {
            // Maps lowercase names to their declared spelling, covering the schema columns plus
            // the three campaign fields. A where name only matches when it is given in lowercase.
            KeyValueMap<string, string> fieldNames = new KeyValueMap<string, string>();
            for (int n = 0; n < columns.Length; n++) {
                fieldNames.L(columns[n].Rl("columnName").ToLower(), columns[n].Rl("columnName"));
            }

            string[] campaignFields = new string[] { "CampaignSource", "CampaignId", "CampaignName" };
            for (int n = 0; n < campaignFields.Length; n++) {
                fieldNames.L(campaignFields[n].ToLower(), campaignFields[n]);
            }

            IAttributeSource where = language.YY("_where");
            string[] whereNames = language.YY("_where").YM();
            TextBuilder soapWhere = new TextBuilder();
            // Builds Name<EQ>value terms joined by ';'. A where value campaignid=5 becomes
            // CampaignId<EQ>5. Names missing from the map add no term.
            for (int n = 0; n < whereNames.Length; n++) {
                if (n > 0) {
                    soapWhere.RJ(";");
                }

                if (fieldNames.ContainsKey(whereNames[n])) {
                    soapWhere.RJ(fieldNames.m(whereNames[n])).RJ("<EQ>").RJ(where.Rl(whereNames[n]));
                }
            }

            // Overwrites any SOAPWhere already in the input with the terms built here.
            input.lu("SOAPWhere", soapWhere.ToString());
            this.context.ux(new CampaignsQuery(), input, this);
        }
    }
    
    /// <summary>
    /// For each column, an API name takes precedence over an XPath. A column with neither adds
    /// nothing. The colAPIName/colName entries are the ones BuildColumnNameMap later reads back by
    /// index.
    /// </summary>
    private void AddColumnMappings(IAttributeSource input) {
        foreach (IAttributeSource column in columns) {
            if (!Strings.LC(column.Rl("other:apiname"))) {
                input.lu("colAPIName#", column.Rl("other:apiname"));
                input.lu("colName#", column.Rl("columnName"));
            } else if (!Strings.LC(column.Rl("other:xpath"))) {
                input.lu("XMLResponsePath#", column.Rl("other:xpath"));
                input.lu("XMLResponseAttrName#", column.Rl("columnName"));
            }
        }
    }
    
    /// <summary>
    /// Returns the name of the first column whose isKey flag is set, or an empty string when none
    /// is.
    /// </summary>
    private string GetKeyColumn() {
        foreach (IAttributeSource column in columns) {
            if (Strings.uQ(column.Rl("isKey"), false)) {
                return column.Rl("columnName");
            }
        }

        return "";
    }
    
    /// <summary>
    /// The lookup is keyed by lowercase column name, so update names match columns regardless of
    /// case.
    /// </summary>
    private void AddUpdateAttributes(IAttributeSource updates, IAttributeSource input) {
        KeyValueMap<string, int> columnIndex = new KeyValueMap<string, int>();
        for (int e = 0; e < columns.Length; e++) {
            columnIndex.L(columns[e].Rl("columnName").ToLower(), e);
        }

        keyColumn = GetKeyColumn();
        keyValue = Strings.uL(input.Rl(keyColumn), "");
        // The key pair is added before any update pair, and only when the input carries a key
        // value.
        if (keyValue.Length > 0) {
            input.lu("xmlRequestAttrName#", keyColumn);
            input.lu("xmlRequestAttrValue#", keyValue);
        }

        string[] names = updates.YM();
        foreach (string name in names) {
            // A name given more than once is rejected, so each repeated line item needs its own #n
            // suffix.
            if (updates.RG(name) > 1) {
                throw new MarketoException("MarketoADO", "If you wish to update multiple line items, you must use the hash notation; for example, LineItem_Description#1 or LineItem_Description#2.");
            }

            string columnName = name;
            int itemIndex = 0;
            int hashPosition = columnName.IndexOf("#");
            // hashPosition marks where the item index text starts; itemIndex stays 0 for names
            // without '#'.
            if (hashPosition >= 0) {
                itemIndex = Strings.c(stM.y(columnName, hashPosition + 1), 0);
                columnName = stM.c(columnName, 0, hashPosition);
            }

            // Names that match no column, and columns flagged isreadonly, are skipped without an
            // error.
            if (columnIndex.ContainsKey(columnName.ToLower())) {
                int position = columnIndex.m(columnName.ToLower());
                string dataType = columns[position].Rl("datatype");
                string readOnly = columns[position].Rl("isreadonly");
                if (Strings.uQ(readOnly, false)) {
                    continue;
                }

                // Only a positive itemIndex is written back as columnName#itemIndex; otherwise the
                // bare column name is sent.
                if (itemIndex > 0) {
                    input.lu("xmlRequestAttrName#", string.Concat(columnName, "#", itemIndex));
                } else {
                    input.lu("xmlRequestAttrName#", columnName);
                }

                // Columns whose datatype matches boolean send the lowercased value; all other
                // values pass through Strings.LF.
                if (stM.B(dataType, "boolean")) {
                    input.lu("xmlRequestAttrValue#", updates.Rl(name).ToLower());
                } else {
                    input.lu("xmlRequestAttrValue#", Strings.LF(updates.Rl(name)));
                }
            }
        }
    }
    
    /// <summary>
    /// Counts one row and decides whether another page follows. With maxOutputItems 3 and offset 2,
    /// offset becomes 3 and 3 &gt;= 3 marks the last page, so no token is written. With -1, only an
    /// empty nextpage ends paging. Once the limit is reached, further rows are neither counted nor
    /// passed to YR.
    /// </summary>
    public void AdvanceNextPage(IAttributeSource row) {
        if (maxOutputItems < 0 || offset < maxOutputItems) {
            offset++;
            bool lastPage = Strings.LC(row.Rl("nextpage")) || offset >= maxOutputItems && maxOutputItems >= 0;
            if (!lastPage) {
                // Writes the token in the offset|page form that Execute splits on '|'.
                row.lu("rows@next", string.Concat(offset, "|", row.Rl("nextpage")));
            }

            this.context.YR();
        }
    }
}

/// <summary>
/// Process-wide settings shared by every caller through static fields.
/// </summary>
internal class MarketoConfiguration {
    public static bool isLoaded;
    
    public static bool isConfigured;
    
    public static string[] reservedNames;
    
    public static string[] ignoredNames;
    
    public static KeyValueMap<string, System.Type> operationTypes;
    
    public static KeyValueMap<string, System.Type> extraOptions;
    
    public static fP connectionSettings;
    /// <summary>
    /// Runs once before first use of the class, so the defaults and operation registrations below
    /// exist before any field is read.
    /// </summary>
    static MarketoConfiguration() {
        isLoaded = false;
        isConfigured = false;
        reservedNames = null;
        ignoredNames = null;
        operationTypes = new KeyValueMap<string, System.Type>();
        extraOptions = null;
        connectionSettings = new fP();
        // Each entry is a Name=value connection option applied to every connection using these
        // settings.
        connectionSettings.s("UseOAuth=*");
        connectionSettings.s("AllowUpdateWithoutKey=true");
        connectionSettings.s("AllowNonKeyColumnInWhereClause=true");
        connectionSettings.s("AllowMultipleSchemas=true");
        connectionSettings.s("IsBulkModeSupport=true");
        connectionSettings.s("ReplicationTimeCheckColumn=UpdatedAt,ActivityDate");
        connectionSettings.s("ReplicationSupportDeleted=false");
        hY.K(new sfI());
        // Maps an upper-case operation name to the type that implements it; the connection test
        // maps to MarketoConnectionTester.
        operationTypes.L("MELMETRO.MARKETOADOOPS.MARKETO", typeof (sfX));
        operationTypes.L("MELMETRO.MARKETOADOOPS.GETACCESSTOKEN", typeof (sOz));
        operationTypes.L("MELMETRO.MARKETOADOOPS.TESTCONNECTION", typeof (MarketoConnectionTester));
    }
}

/// <summary>
/// Copies selected query values into an input, translating the limit name into MaxOutputItems.
/// </summary>
internal class QueryParameterMapper {
    public static void CopyQueryParameters(IAttributeSource source, IAttributeSource target, string[] names) {
        foreach (string name in names) {
            // The limit name is written to the target as MaxOutputItems; every other name keeps
            // its own name.
            if (stM.B(name, "limit")) {
                if (!Strings.LC(source.Rl("Limit"))) {
                    target.lu("MaxOutputItems", Strings.uL(source.Rl("Limit"), ""));
                }
            } else {
                string value = source.Rl(name);
                // A value is copied only when Strings.LC is false for it, so an existing target
                // value is left as is otherwise.
                if (!Strings.LC(value)) {
                    target.lu(name, value);
                }
            }
        }
    }
}

/// <summary>
/// Checks connectivity by making one small request and reporting success when it completes.
/// </summary>
internal class MarketoConnectionTester : IOperationInfo {
    public string GetMetadata() {
        TextBuilder info = new TextBuilder();
        info.RJ("<rsb:info                      desc='Test the connection to Marketo.'>");
        info.RJ("<input name='Schema'           desc='The Schema to use.' default='REST' values='REST,SOAP' />");
        info.RJ("<input name='Token'            desc='The request token for OAuth.'/>");
        info.RJ("<input name='ClientId'         desc='The client Id.'/>");
        info.RJ("<input name='ClientSecret'     desc='The client secret.'/>");
        info.RJ("<input name='RESTEndpoint'     desc='The URL of the Marketo REST web service.' />");
        info.RJ("<input name='UserID'           desc='The User Id used to authenticate to the Marketo SOAP web service.' />");
        info.RJ("<input name='EncryptionKey'    desc='The encryption key used to authenticate to the Marketo SOAP web service.' />");
        info.RJ("<input name='SOAPEndpoint'     desc='The URL of the Marketo SOAP web service.' />");
        info.RJ("<output name='success'         desc='Whether the test was successful or not.' />");
        info.RJ("</rsb:info>");
        return info.ToString();
    }
    
    public void Execute(ActivityContext activity) {
        IAttributeSource input = activity.YY();
        input.RF(activity.Yb());
        sOg.s(activity, input);
        // Only a Schema of SOAP in any letter case takes the SOAP path; every other value,
        // including the declared REST default, uses REST.
        if (input.Rl("Schema").ToUpper().Equals("SOAP")) {
            input.lu("SoapOperation", "GetMultipleLeads");
            // Asks for the lead with Id 0. Success means the call returned without an exception,
            // whatever rows came back.
            input.lu("SOAPWhere", "Id<EQ>0");
            try {
                activity.bp(new MarketoLeadsReader(), input);
                activity.bR("success", "true");
                activity.YR();
            } catch (System.Exception ex) {
                throw new MarketoException("Connection failed", ex.Message);
            }
        } else {
            input.lu("Resource", "/leads.json");
            // Query parameters are added as name/value entries in order: filterType=id,
            // filterValues=0, fields=id.
            input.lW("QueryParamName", "filterType");
            input.lW("QueryParamValue", "id");
            input.lW("QueryParamName", "filterValues");
            input.lW("QueryParamValue", "0");
            input.lW("QueryParamName", "fields");
            input.lW("QueryParamValue", "id");
            try {
                activity.bp(new sfO(), input);
                activity.bR("success", "true");
                activity.YR();
            } catch (System.Exception ex) {
                throw new MarketoException("Connection failed", ex.Message);
            }
        }
    }
}

/// <summary>
/// Decides whether a server certificate matches the sslcert value set on the connection and logs
/// each decision.
/// </summary>
internal class SslCertificateValidator {
    protected internal sbd certificateList = new sbd();
    
    protected internal ActivityContext connection = null;
    
    protected internal byte[] serverCertificate = null;
    
    protected internal sbd acceptedCertificates = new sbd();
    
    protected internal bool isAccepted = true;
    
    /// <summary>
    /// With no activity, returns defaultResult without logging; otherwise reads the sslcert and
    /// logfile settings.
    /// </summary>
    public static bool IsCertificateTrusted(ActivityContext activity, byte[] certificate, bool defaultResult) {
        if (activity == null) {
            return defaultResult;
        }

        string sslCert = activity.YD("sslcert");
        string logFile = activity.YD("logfile");
        return ValidateCertificate(sslCert, logFile, certificate, defaultResult);
    }
    
    /// <summary>
    /// Checks run in order and the first match decides. An empty value or trusted in any case
    /// returns defaultResult, and * accepts any certificate. Next come matches against received.P()
    /// and received.t(), then the PEM forms, and finally a raw comparison. Any exception yields
    /// false.
    /// </summary>
    public static bool ValidateCertificate(string sslCert, string logFile, byte[] certificate, bool defaultResult) {
        bool accepted = defaultResult;
        string expected = "";
        try {
            expected = sslCert;
            if (!(expected != null && expected.Length > 0 && !expected.ToLower().Equals("trusted"))) {
                LogCertificateDecision(logFile, expected, certificate, accepted);
                return accepted;
            }

            if (expected.Equals("*")) {
                LogCertificateDecision(logFile, expected, certificate, true);
                return true;
            }

            Yb received = new Yb();
            received.s(certificate);
            if (stM.B(expected, received.P())) {
                accepted = true;
            } else if (stM.B(expected, received.t())) {
                accepted = true;
            } else if (expected.StartsWith("-----BEGIN RSA PUBLIC KEY-----")) {
                string pem = expected.Replace(" ", "\r\n");
                pem = pem.Replace("\r\nRSA\r\nPUBLIC\r\n", " RSA PUBLIC ");
                // These checks handle a value that began with a space. A trailing CRLF is then
                // ensured, so the text can equal received.X() exactly.
                if (pem.StartsWith("\r")) {
                    pem = stM.y(pem, 1);
                }

                if (pem.StartsWith("\n")) {
                    pem = stM.y(pem, 1);
                }

                if (!pem.EndsWith("\r\n")) {
                    pem += "\r\n";
                }

                accepted = false;
                if (received.X().Equals(pem)) {
                    accepted = true;
                }
            } else if (expected.StartsWith("-----BEGIN CERTIFICATE-----")) {
                string pem = expected.Replace(" ", "\r\n");
                pem = pem.Replace("\r\nCERTIFICATE", " CERTIFICATE");
                if (pem.StartsWith("\r")) {
                    pem = stM.y(pem, 1);
                }

                if (pem.StartsWith("\n")) {
                    pem = stM.y(pem, 1);
                }

                if (!pem.EndsWith("\r\n")) {
                    pem += "\r\n";
                }

                byte[] expectedBytes = new ASCIIEncoding().GetBytes(pem);
                accepted = true;
                // A length difference rejects at once; otherwise the first differing byte rejects.
                if (expectedBytes.Length != certificate.Length) {
                    accepted = false;
                } else {
                    for (int o = 0; o < certificate.Length; o++) {
                        if (certificate[o] != expectedBytes[o]) {
                            accepted = false;
                            break;
                        }
                    }
                }
            } else {
                // Any other value is loaded into a Yb, and its s() bytes must equal the
                // certificate byte for byte.
                accepted = true;
                Yb expectedCertificate = new Yb();
                expectedCertificate.a(expected);
                if (expectedCertificate.s().Length != certificate.Length) {
                    accepted = false;
                } else {
                    for (int o = 0; o < certificate.Length; o++) {
                        if (certificate[o] != expectedCertificate.s()[o]) {
                            accepted = false;
                            break;
                        }
                    }
                }
            }
        } catch (System.Exception) {
            accepted = false;
        }

        LogCertificateDecision(logFile, expected, certificate, accepted);
        return accepted;
    }
    
    public void Notify(string message, int level, string source) {
    }
    
    public void SetOption(string name, string value) {
    }
    
    public void SetTimeout(int timeout) {
    }
    
    public void SetRetryCount(int count) {
    }
    
    public void AddAcceptedCertificate(int index, string certificate) {
        acceptedCertificates.Add(certificate);
    }
    
    /// <summary>
    /// Logging can never change the outcome: it is skipped when logFile fails the Strings.LC check
    /// or no log is returned, and any exception is swallowed.
    /// </summary>
    public static void LogCertificateDecision(string logFile, string expected, byte[] certificate, bool accepted) {
        try {
            if (!Strings.LC(logFile)) {
                sdY log = sdY.H(logFile);
                if (log != null) {
                    string[] values = new string[3];
                    values[0] = expected;
                    values[1] = Strings.iD(certificate);
                    values[2] = Strings.Lp(accepted);
                    // Writes at level 4 the expected value, the certificate as rendered by
                    // Strings.iD, and the decision.
                    log.U(4, "User Authorized SSL Cert: [{0}] Server Cert: [{1}] Accepted: {2}", values);
                }
            }
        } catch (System.Exception) {
        }
    }
    
    /// <summary>
    /// result[0] is both input and output: its incoming value is the default, and it is replaced by
    /// the decision. It uses the connection field, so while that field is null the default is
    /// returned unchanged.
    /// </summary>
    public void ValidateServerCertificate(byte[] certificate, string host, string subject, string issuer, bool[] result) {
        try {
            isAccepted = result[0] = IsCertificateTrusted(connection, certificate, result[0]);
            serverCertificate = certificate;
        } catch (System.Exception) {
        }
    }
    
    public void AddSslCertificate(string certificate) {
        this.certificateList.Add(certificate);
    }
}

/// <summary>
/// Adds SOAP request building to the certificate checks: envelope, signed authentication header,
/// where-clause splitting and fault messages.
/// </summary>
internal class MarketoSoapClient : SslCertificateValidator {
    public static string NamespaceDeclaration = "<ns name=http://www.ns-registry.example/ns?MarketoOps/v1/>";
    
    /// <summary>
    /// Used by ThrowSoapFault to build its ResponseParser.
    /// </summary>
    protected internal ActivityContext connection2;
    
    protected internal SoapClient requestBuilder;
    
    /// <summary>
    /// Read by ThrowSoapFault after parsing; when null, the generic message is used.
    /// </summary>
    protected internal IAttributeSource faultRecord;
    
    protected internal bool faultRaised;
    
    /// <summary>
    /// Both credentials must be set before BuildEnvelope, because BuildAuthHeader throws when
    /// either fails the Strings.LC check.
    /// </summary>
    protected internal string userId;
    
    protected internal string encryptionKey;
    
    /// <summary>
    /// Maps each API name to its lowercase column name by pairing colAPIName and colName entries at
    /// the same index, as AddColumnMappings wrote them.
    /// </summary>
    protected internal KeyValueMap<string, string> BuildColumnNameMap(ActivityContext activity) {
        KeyValueMap<string, string> map = new KeyValueMap<string, string>();
        for (int h = 0; h < activity.Yo("colAPIName"); h++) {
            map.L(activity.bY("colAPIName", h), activity.bY("colName", h).ToLower());
        }

        return map;
    }
    
    /// <summary>
    /// The authentication header is built on every call, so each envelope gets a fresh timestamp
    /// and signature.
    /// </summary>
    public string BuildEnvelope(string body) {
        TextBuilder envelope = new TextBuilder();
        envelope.RJ("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
        envelope.RJ("<SOAP-ENV:Envelope xmlns:SOAP-ENV=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns:ns1=\"http://www.marketo.com/mktows/\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">");
        envelope.RJ(this.BuildAuthHeader());
        envelope.RJ("<SOAP-ENV:Body>");
        envelope.RJ(body);
        envelope.RJ("</SOAP-ENV:Body>");
        envelope.RJ("</SOAP-ENV:Envelope>");
        return envelope.ToString();
    }
    
    /// <summary>
    /// The signer is fed the timestamp followed by userId and keyed with encryptionKey. The same
    /// timestamp string is sent in requestTimestamp, so the signature and timestamp always belong
    /// together.
    /// </summary>
    public string BuildAuthHeader() {
        if (Strings.LC(userId)) {
            throw new MarketoException("MarketoOps", "UserID must be set.");
        }

        if (Strings.LC(encryptionKey)) {
            throw new MarketoException("MarketoOps", "EncryptionKey must be set.");
        }

        TextBuilder header = new TextBuilder();
        sjv clock = sjv.w();
        string timestamp = clock.H("");
        YI signer = new YI();
        signer.g(11);
        signer.K(true);
        signer.i(timestamp + userId);
        signer.m(encryptionKey);
        signer.X();
        header.RJ("<SOAP-ENV:Header>");
        header.RJ("<ns1:AuthenticationHeader>");
        header.RJ("<mktowsUserId>").RJ(userId).RJ("</mktowsUserId>");
        header.RJ("<requestSignature>");
        header.RJ(Strings.iC(signer.s()));
        header.RJ("</requestSignature>");
        header.RJ("<requestTimestamp>").RJ(timestamp).RJ("</requestTimestamp>");
        header.RJ("</ns1:AuthenticationHeader>");
        header.RJ("</SOAP-ENV:Header>");
        return header.ToString();
    }
    
    /// <summary>
    /// Splits a where clause of Name&lt;OP&gt;value terms separated by ';'. For
    /// Id&lt;EQ&gt;5;Id&lt;EQ&gt;7, values gets Id=5|7 and operators gets Id=EQ|EQ. Operators may
    /// be null. A term without '&lt;' or '&gt;' makes Substring throw.
    /// </summary>
    protected internal void SplitNestedFields(string where, KeyValueMap<string, string> values, KeyValueMap<string, string> operators) {
        string[] terms = Strings.m(where, true, ";");
        for (int j = 0; j < terms.Length; j++) {
            int open = terms[j].IndexOf('<');
            int close = terms[j].IndexOf('>');
            string name = terms[j].Substring(0, open);
            if (values.Contains(name)) {
                if (operators != null) {
                    operators.L(name, operators.m(name) + "|" + terms[j].Substring(open + 1, close - (open + 1)));
                }

                values.L(name, values.m(name) + "|" + terms[j].Substring(close + 1));
            } else {
                if (operators != null) {
                    operators.L(name, terms[j].Substring(open + 1, close - (open + 1)));
                }

                values.L(name, terms[j].Substring(close + 1));
            }
        }
    }
    
    /// <summary>
    /// Always throws. It first parses the response's SOAP fault into the parser, then picks a
    /// message: the service exception code and message, then faultcode, and finally the error text
    /// with the response.
    /// </summary>
    protected internal void ThrowSoapFault(IOperation operation, MarketoException error, string response, string source) {
        faultRaised = true;
        ResponseParser parser = new ResponseParser(this.connection2);
        parser.B(operation);
        parser.m(null, "/Envelope/Body/Fault", true);
        parser.s(response);
        parser.FT();
        if (faultRecord == null) {
            throw new MarketoException(source, error.d() + ":" + Strings.Lh(response));
        }

        if (!Strings.LC(faultRecord.Rl("detail_serviceException_message"))) {
            throw new MarketoException(source, faultRecord.Rl("detail_serviceException_code") + ":" + faultRecord.Rl("detail_serviceException_message"));
        }

        if (!Strings.LC(faultRecord.Rl(""))) {
            throw new MarketoException(source, faultRecord.Rl("faultcode") + ":" + faultRecord.Rl(""));
        }

        throw new MarketoException(source, error.d() + ":" + Strings.Lh(response));
    }
    
    /// <summary>
    /// Returns an empty string when the path is absent, so callers cannot tell a missing element
    /// from an empty one.
    /// </summary>
    protected internal string ExtractXmlValue(string xml, string path) {
        Yq reader = new Yq();
        reader.X(true);
        reader.Xv(xml);
        if (reader.z(path)) {
            reader.B(path);
            return Strings.uL(reader.V(), "");
        }

        return "";
    }
    
    /// <summary>
    /// Joins the map's keys with commas in enumeration order; an empty map gives an empty string.
    /// </summary>
    protected internal string JoinKeys(KeyValueMap<string, string> map) {
        string result = "";
        KeyEnumerator keys = map.E();
        while (keys.YI()) {
            string key = (string) keys.Yh();
            if (result.Length > 0) {
                result += ",";
            }

            result += key;
        }

        return result;
    }
    
    /// <summary>
    /// Only ASCII letters count, so accented letters and digits return false.
    /// </summary>
    public bool IsAsciiLetter(char value) {
        if (value >= 'a' && value <= 'z') {
            return true;
        }

        return value >= 'A' && value <= 'Z';
    }
    
    /// <summary>
    /// An empty string returns true because the loop never runs.
    /// </summary>
    public bool IsLetterOnly(string value) {
        int length = value.Length;
        for (int h = 0; h < length; h++) {
            if (!this.IsAsciiLetter(value[h])) {
                return false;
            }
        }

        return true;
    }
}
}
