/*
 * Runs an SQL statement against HPCC ws_sql and writes back a column schema followed by data rows.
 * Execute parses the query, lets preprocessStar rename the selected columns and record their
 * source names in columnMapping, then either sends the text directly as Stored SQL or, when
 * parameterValues is given, first calls PrepareSQL for a workunit id and then sends
 * ExecutePreparedSQL with the values. The Result text of the reply is split at the first <Dataset
 * into schema and data. WriteSchemaColumns must run before WriteResultRows, because it fills
 * listColumnMapping, which WriteResultRows uses to name the data columns; nothing in this class
 * clears either mapping between Execute calls on one instance.
 */
using System;

namespace Compression.Tables
{
    internal class QueryService : SqlServiceBase, IClusterOperation
    {
        /// <summary>
        /// Log file path read in Execute; preprocessStar writes a warning to it only when its
        /// rewrite fails and the Tw test on this path is false.
        /// </summary>
        private string logfile;

        /// <summary>
        /// Maps a renamed output column name to the source name of that column; filled by
        /// preprocessStar and consulted by WriteSchemaColumns so the schema can show the source
        /// name again.
        /// </summary>
        private XmlNamespaceMap columnMapping = new XmlNamespaceMap();

        /// <summary>
        /// Maps each lower-cased schema column name to the name actually written in the schema;
        /// filled by WriteSchemaColumns and read by WriteResultRows so that data columns carry the
        /// same names as the schema.
        /// </summary>
        private XmlNamespaceMap listColumnMapping = new XmlNamespaceMap();

        /// <summary>
        /// Describes the inputs and outputs of this service.
        /// </summary>
        /// <returns></returns>
        public string GetInfo()
        {
            string req_content = "<rsb:info desc='Execute Query'><input name='query' desc='The query we want to execute.' required='true'/><input name='Cluster' desc='The name of target cluster.' required='true'/><input name='parameterValues' desc='The values of prepare query parameter.'/><output name=* desc='The query result.'/></rsb:info>";

            return req_content;
        }
        /// <summary>
        /// Invoke the HPCC service ws_sql ExecuteSQL.
        /// Output the schema which can indicate the columns in the result set and the data extracted from service result.
        /// </summary>
        /// <param name="p"></param>
        public void Execute(IServiceContext p)
        {
            string query = p.hS("query");
            logfile = p.hS("logfile");
            string parameterValues = p.hS("parameterValues");

            //Whether this execution maps to a Prepared Statement
            Boolean isPreparedStatement = false;
            // Any parameterValues that fails the Tw test switches the call to Prepared SQL mode,
            // which also makes preprocessStar rewrite the star tokens of the statement.
            if (!TextValidator.Tw(parameterValues))
            {
                isPreparedStatement = true;
            }
            try
            {

                // A parse failure here, like every other failure in this block, is caught below
                // and rethrown as OperationException.
                SqlStatement tableStatement = SqlStatement.a(query);

                // preprocessStar changes tableStatement in place and returns the rebuilt text, or
                // null when it could not rebuild it; on null the original query text is sent
                // unchanged.
                String extractClause = preprocessStar(tableStatement, isPreparedStatement);
                if (extractClause != null)
                {
                    query = extractClause;
                }

                // When bcn is null, preprocessStar has already failed on it inside its own catch
                // and returned null, so the error surfaces here instead.
                if (null == tableStatement.bcn)
                {
                    throw new SchemaException("get Statment error");
                }

                // The table name from the parsed statement is used only to label the schema
                // columns written by WriteSchemaColumns.
                string tableName = tableStatement.bcn.bbw;

                if (TextValidator.Tw(tableName))
                {
                    throw new SchemaException("get tableName error");
                }

                if (TextValidator.Tw(query))
                {
                    throw new SchemaException("get query error");
                }
                String cluster = p.hS("cluster");
                //HPCC support two modes: Stored SQL and Prepared SQL

                //Issue the execution request via Stored SQL mode
                String request_content = null;
                String responseElementName = null;
                if (!isPreparedStatement)
                {
                    request_content = buildStoredSQLRequest(query, cluster);
                    responseElementName = "ExecuteSQLResponse";
                }
                else //Issue the execution request via Prepared SQL mode
                {
                    // Prepared mode takes two round trips: PrepareSQL is sent the query text and
                    // returns a workunit id, and the ExecutePreparedSQL request then names that
                    // workunit together with the values.
                    String wuid=buildPrepareSQLRequest(p,query, cluster);
                    request_content = buildPreparedSQLRequest(wuid, parameterValues, cluster);
                    responseElementName = "ExecutePreparedSQLResponse";
                }
                String response = SendSoapRequest(p, "ExecuteSQL", request_content);

                // ExtractSoapResult throws when the reply carries exception messages or holds no
                // Result, so the steps below only see a non-empty result.
                String resultOfSQL = ExtractSoapResult(p, responseElementName, response);

                // Both parts are checked with Tw before anything is written, so a failed split
                // throws without producing a partial schema or data output.
                string[] results = SplitSchemaAndData(resultOfSQL);
                string schemaResult = results[0];
                string dataResult = results[1];
                if (TextValidator.Tw(schemaResult))
                {
                    throw new SchemaException("get schemaResult error");
                }
                if (TextValidator.Tw(dataResult))
                {
                    throw new SchemaException("get dataResult error");
                }
                //Print the schema with column definitions
                WriteSchemaColumns(p, schemaResult, tableName, columnMapping);

                //Print the data result
                WriteResultRows(p, dataResult);
            }
            catch (Exception e)
            {
                // Every failure, including the SchemaExceptions above, leaves this method as an
                // OperationException tagged query, with its text taken from ExceptionFormatter.Q
                // applied to the caught exception.
                throw new OperationException("query", ExceptionFormatter.Q(e));
            }
        }



        //Split the result string into two strings: the schema part and the data part
        protected internal String[] SplitSchemaAndData(String resultOfSQL)
        {
            // base_I is the position of the first <Dataset; the part handed to NameMatcher.K ends
            // there and is treated as the schema, the part handed to NameMatcher.r starts there
            // and is treated as the data. IndexOf returns -1 when the marker is absent.
            String[] returnResult = new String[2];
            int base_I = resultOfSQL.IndexOf("<Dataset");
            returnResult[0] = NameMatcher.K(resultOfSQL, 0, base_I);
            returnResult[1] = NameMatcher.r(resultOfSQL, base_I);
            return returnResult;
        }

        /// <summary>
        /// Renames the selected columns so that the result columns can be mapped back
        /// to their source names, and rebuilds the query text.
        /// Returns null when the statement cannot be processed.
        /// </summary>
        /// <param name="tableStatement"></param>
        /// <param name="isPreparedStatement"></param>
        /// <returns></returns>
        private String preprocessStar(SqlStatement tableStatement, Boolean isPreparedStatement)
        {
            // A null statement skips all of the renaming and returns null.
            if (tableStatement != null)
            {
                try
                {
                    SelectParts parts = tableStatement.bcn;
                    ResultSet<ColumnRef> fds = parts.h;
                    ResultSet<ResultColumn> resultColumns = parts.bbz;
                    ResultSet<SqlToken> placeholders = parts.bca;
                    // Only in Prepared mode does each token in the list returned by s get its bcr
                    // set to @ before the statement is rebuilt.
                    if (isPreparedStatement)
                    {
                        ResultSet<SqlToken> starList = parts.s();
                        for (int j = 0; j < starList.d(); j++)
                        {
                            SqlToken derE = starList.Q(j);
                            derE.bcr = "@";
                        }
                    }

                    // For each selected column, a new output name is chosen, columnMapping records
                    // new name to source name, and any result column or placeholder that refers to
                    // the same source name is renamed to match.
                    for (int xx = 0; xx < fds.d(); xx++)
                    {
                        ColumnRef fe = fds.Q(xx);
                        String sourceName = fe.d;
                        String internalName = fe.O;
                        String alias = fe.S;
                        // Expression columns get a generated name from getOutName; for example, an
                        // expression at index 0 whose internal name is SUM becomes sumout1.
                        if (fe.V == ColumnKind.Expression)
                        {
                            fe.d = getOutName(internalName, xx);
                            columnMapping.a(fe.d, sourceName);
                        }
                        else
                        {
                            String full = alias + "." + sourceName;
                            if (!sourceName.Equals(internalName) || !full.Equals(internalName))
                            {
                                // When internalName contains a dot, it is replaced by
                                // NameMatcher.r applied from the position just after the first dot
                                // before it is recorded and set as the column name.
                                int pos = internalName.IndexOf(".");
                                if (pos > -1)
                                {
                                    internalName = NameMatcher.r(internalName, pos + 1);
                                }

                                columnMapping.a(internalName, sourceName);
                                fe.d = internalName;
                            }
                        }

                        // Result column entries whose F equals sourceName are renamed in the same
                        // way, so that they stay in step with the select list.
                        if (resultColumns != null && resultColumns.d() > 0)
                        {
                            for (int yy = 0; yy < resultColumns.d(); yy++)
                            {
                                ResultColumn dr = resultColumns.Q(yy);
                                String sourceName_cols = dr.F;
                                if (!TextValidator.Tw(sourceName_cols) && sourceName_cols.Equals(sourceName))
                                {
                                    if (fe.V == ColumnKind.Expression)
                                    {
                                        dr.F = getOutName(internalName, xx);
                                    }
                                    else
                                    {
                                        dr.F = internalName;
                                    }
                                }
                            }
                        }

                        // Placeholder tokens whose text equals sourceName get internalName as
                        // their bcr.
                        if (placeholders != null && placeholders.d() > 0)
                        {
                            for (int yy = 0; yy < placeholders.d(); yy++)
                            {
                                SqlToken ppd = placeholders.Q(yy);
                                String ppdName = ppd.ToString();

                                //Rename the placeholder
                                if (ppdName.Equals(sourceName))
                                {
                                    ppd.bcr = internalName;
                                }
                            }
                        }
                    }

                    // The rebuilt text returned here becomes the query that Execute sends to HPCC.
                    return tableStatement.J(new ReplacementOptions("{0}", "?", true, false, true, false, false));
                }
                catch (Exception e1)
                {
                    // A rewrite failure is not fatal: it is logged as a warning only when a log
                    // file is named, and null is returned so that the original text is used.
                    if (!TextValidator.Tw(logfile))
                    {
                        LoggerFactory.d(logfile).L(1, "Warning:" + ExceptionFormatter.Q(e1));
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Builds the lower-cased column name plus out plus the 1-based index; for example, COUNT
        /// at index 2 gives countout3.
        /// </summary>
        private String getOutName(string col, int index)
        {
            int i = index + 1;
            String outName = col.ToLower() + "out" + i;
            return outName;
        }

        /// <summary>
        /// According to the result returned, construct the outputSchema.
        /// </summary>
        /// <param name="p"></param>
        /// <param name="schemaResult"></param>
        /// <param name="tableName"></param>
        /// <param name="columnMapping"></param>
        protected internal void WriteSchemaColumns(IServiceContext p, string schemaResult, string tableName,
            XmlNamespaceMap columnMapping)
        {
            // Reads the element list of the schema sequence. Only the element named Row is used,
            // and each of its child elements becomes one schema column.
            SoapResponseReader eva = new SoapResponseReader(p);
            eva.B((XmlNamespaceMap)null, "/XmlSchema/schema/element/complexType/sequence/element", true);
            eva.F(schemaResult);

            ResultSet<ResultRow> evaArray = eva.E();

            //Fill the structure
            if (evaArray != null)
            {
                using (NodeEnumerator<ResultRow> enumerator = evaArray.F())
                {
                    while (enumerator.MoveNext())
                    {
                        ResultRow ec = enumerator.Current;
                        if ("Row".Equals(ec.GetAttr("_@name")))
                        {
                            String[] colNames = ec.ListAttrs("complextype_sequence_element*@name");

                            for (int i = 0; i < colNames.Length; i++)
                            {
                                String columnName = ec.GetAttr("xml:repeatelementorder", i) + "@name";
                                String columnType = ec.GetAttr("xml:repeatelementorder", i) + "@type";
                                // MapXsdToSystemType returns its input unchanged only when Tw
                                // holds for that input, and a fixed name otherwise, so this check
                                // throws only when the type attribute itself fails the Tw test.
                                String systemType = SqlServiceBase.MapXsdToSystemType(ec.GetAttr(columnType));
                                if (TextValidator.Tw(systemType))
                                {
                                    throw new SchemaException("system type error");
                                }
                                p.YY("@isschema", "true");
                                String colName = ec.GetAttr(columnName);
                                String newColName = colName;
                                // For example, if preprocessStar mapped sumout1 to its source
                                // name, a schema column named sumout1 is written under that source
                                // name.
                                if (columnMapping != null && columnMapping.K() > 0)
                                {
                                    if (columnMapping.ContainsKey(colName))
                                    {
                                        newColName = (String)(columnMapping.C(colName));
                                    }
                                }
                                // The key is lower-cased here and again at lookup in
                                // WriteResultRows, so data names match schema names regardless of
                                // case.
                                listColumnMapping.a(colName.ToLower(), newColName);

                                p.YY("columnname", newColName);
                                p.YY("systemdatatype", systemType);
                                p.YY("iskey", "false");
                                // The size, key and auto-increment values are fixed and are not
                                // read from the schema.
                                p.YY("columnsize", "2000");
                                p.YY("description", "This field is dynamic and maps to the table column with the same name");
                                p.YY("IsAutoIncrement", "false");
                                p.YY("tablename", tableName);

                                p.hY();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// After SQL is executed, the result data will be displayed in Dataset.
        /// The attribute of Row describe the column.
        /// $Sample$
        /// <Dataset name="csvqueryResult">
        ///  <Row wssqlselectqueryresultcount="1" csvresult="intrecId">
        ///  </Row>
        /// </Dataset>
        /// </summary>
        /// <param name="p"></param>
        /// <param name="dataResult"></param>
        protected internal void WriteResultRows(IServiceContext p, string dataResult)
        {
            // Reads each Row of the Dataset; the column count comes from the first row only and is
            // used for every row.
            SoapResponseReader eva = new SoapResponseReader(p);
            eva.B((XmlNamespaceMap)null, "/Dataset/Row", true);
            eva.r(false);
            eva.F(dataResult);
            ResultSet<ResultRow> rows = eva.E();

            if (rows != null && rows.d() != 0)
            {
                ResultRow output = p.hX();
                ResultRow firstRow = rows.Q(0);
                int columnCount = firstRow.GetAttrCount("xml:repeatelementorder");
                output.UseVectorItem(true);

                //Map every output column name to its position
                XmlNamespaceMap keyIndex = new XmlNamespaceMap();
                for (int n = 0; n < columnCount; n++)
                {
                    string colName = firstRow.GetAttr("xml:repeatelementorder", n);
                    if (listColumnMapping.ContainsKey(colName.ToLower()))
                    {
                        colName = string.Concat(listColumnMapping.C(colName.ToLower()));
                    }
                    keyIndex.a(colName, n);
                }

                for (int q = 0; q < rows.d(); q++)
                {
                    RowList values = new RowList();
                    ResultRow row = rows.Q(q);
                    // Rows that carry a wssqlselectqueryresultcount attribute are skipped and
                    // produce no output.
                    if (row.GetAttr("wssqlselectqueryresultcount") == null)
                    {
                        for (int n = 0; n < columnCount; n++)
                        {
                            string attrName = row.GetAttr("xml:repeatelementorder", n);
                            // Each row is read in its own attribute order, up to the count taken
                            // from the first row.
                            values.Add(row.GetAttr(attrName));
                        }
                        // The same keyIndex and a fresh values list are set on the one output row
                        // before each hY call.
                        output.SetKeyIndex(keyIndex);
                        output.SetValues(values);
                        p.hY();
                    }
                }
            }
        }

        /// <summary>
        /// Extract the result from the service response.
        /// Throws when the response reports exceptions or holds no result.
        /// </summary>
        /// <param name="p"></param>
        /// <param name="responseElementName"></param>
        /// <param name="content"></param>
        /// <returns></returns>
        protected internal String ExtractSoapResult(IServiceContext p, string responseElementName,
            string content)
        {
            // Four paths under the response element are mapped to named attributes of the first
            // row: Result, the exception message, the ECL exception message and Response.
            SoapResponseReader eva = new SoapResponseReader(p);
            XmlNamespaceMap xep = new XmlNamespaceMap();
            xep.a("/Envelope/Body/" + responseElementName + "/Result", "result");
            xep.a("/Envelope/Body/" + responseElementName + "/Exceptions/Exception/Message", "exception");
            xep.a("/Envelope/Body/" + responseElementName + "/Workunit/Exceptions/ECLException/Message", "eclexception");
            xep.a("/Envelope/Body/" + responseElementName + "/Response", "connect");

            eva.B(xep, "/", false);
            eva.F(content);
            ResultSet<ResultRow> rows = eva.E();

            TextBuilder returnResult = new TextBuilder();

            string result=null;
            if (rows.d() > 0)
            {
                ResultRow localEC = rows.Q(0);

                result = localEC.GetAttr("result");

                String exception = localEC.GetAttr("exception");
                String eclexception = localEC.GetAttr("eclexception");

                String connect = localEC.GetAttr("connect");

                // A Response value takes precedence over everything else: it is returned at once,
                // before any exception is checked.
                if (!TextValidator.Tw(connect))
                {
                    return connect;
                }


                // Both kinds of exception message are appended in turn and thrown as one
                // SchemaException, even when a Result is also present.
                if (!TextValidator.Tw(exception))
                {
                    returnResult.nc(exception);
                }
                if (!TextValidator.Tw(eclexception))
                {
                    returnResult.nc(eclexception);
                }
            }
            if (returnResult.J() > 0)
            {
                throw new SchemaException(returnResult.ToString());
            }


            // When the reader yields no rows at all, result is still null when it reaches this
            // check.
            if (TextValidator.Tw(result))
            {
                throw new SchemaException("Unable to get data from HPCC server.");
            }


            return result;

        }


        /// <summary>
        /// Invoke HPCC service endpoint PrepareSQL and get the WuId (workunit ID).
        /// We need WuId to run Prepared SQL.
        /// </summary>
        /// <param name="p"></param>
        /// <param name="query"></param>
        /// <param name="cluster"></param>
        /// <returns></returns>
        private String buildPrepareSQLRequest(IServiceContext p,string query, String cluster)
        {
            String content = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n" +
"<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns:SOAP-ENC=\"http://schemas.xmlsoap.org/soap/encoding/\" xmlns=\"urn:hpccsystems:ws:ws_sql\">\n" +
" <soap:Body>\n" +
"  <PrepareSQLRequest>\n" +
"   <SqlText>{0}</SqlText>\n" +
"   <TargetCluster>{1}</TargetCluster>\n" +
"  </PrepareSQLRequest>\n" +
" </soap:Body>\n" +
"</soap:Envelope>";
            // TextValidator.Ti is applied to the query before it is placed in SqlText, while the
            // cluster is inserted as given.
            string req_content = String.Format(content, TextValidator.Ti(query), cluster);
            
            string response=SendSoapRequest(p, "PrepareSQL", req_content);

            //parsing - begin
            SoapResponseReader eva = new SoapResponseReader(p);
            XmlNamespaceMap xep = new XmlNamespaceMap();
            // Only the Wuid under the Workunit of PrepareSQLResponse is read; a missing value
            // throws below, so ExecutePreparedSQL is never built without a workunit id.
            xep.a("/Envelope/Body/PrepareSQLResponse/Workunit/Wuid", "wuid");

            eva.B(xep, "", false);
            eva.F(response);
            ResultSet<ResultRow> rows = eva.E();

            string wuId=null;
            if (rows.d() > 0)
            {
                ResultRow localEC = rows.Q(0);
                wuId = localEC.GetAttr("wuid");
            }

            //parsing -end
            if (TextValidator.Tw(wuId))
            {
                throw new SchemaException("Unable to get WuId from HPCC server.");
            }
            return wuId;
        }

        /// <summary>
        /// Implement the build of Stored SQL request for ExecuteSQL parameters.
        /// The result is used to invoke service with content.
        /// </summary>
        /// <param name="query"></param>
        /// <param name="targetCluster"></param>
        /// <returns></returns>
        private String buildStoredSQLRequest(String query,String targetCluster)
        {
            String content="<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n" +
"<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns:SOAP-ENC=\"http://schemas.xmlsoap.org/soap/encoding/\" xmlns=\"urn:hpccsystems:ws:ws_sql\">\n" +
" <soap:Body>\n" +
"  <ExecuteSQLRequest>\n" +
"   <SqlText>{0}</SqlText>\n" +
"   <TargetCluster>{1}</TargetCluster>\n" +
"  </ExecuteSQLRequest>\n" +
" </soap:Body>\n" +
"</soap:Envelope>";
            // As in the prepare request, TextValidator.Ti is applied to the query, while the
            // cluster goes in as given.
            String req_content=String.Format(content, TextValidator.Ti(query),targetCluster);
            return req_content;
        }
        /// <summary>
        /// Implementation the build of Prepared SQL request for ExecuteSQL parameters.
        /// The result will be used to invoke the service with content.
        /// </summary>
        /// <param name="wuid"></param>
        /// <param name="parameterValues"></param>
        /// <param name="targetCluster"></param>
        /// <returns></returns>
        private String buildPreparedSQLRequest(String wuid, String parameterValues, String targetCluster)
        {

            // parameterValues is passed to TextValidator.g with a comma. Each resulting entry
            // becomes a NameValue holding only a Value, escaped with SecurityElement.Escape so
            // that characters such as < and & turn into XML entities, in input order.
            String[] paramStringArray = TextValidator.g(parameterValues, false, ',', true);

            TextBuilder xmlValues = new TextBuilder();

            for (int i = 0; i < paramStringArray.Length; i++)
            {
                xmlValues.nc("<NameValue><Value>");
                xmlValues.nc(System.Security.SecurityElement.Escape(paramStringArray[i]));
                xmlValues.nc("</Value></NameValue>");
            }

            String content = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n" +
"<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns:SOAP-ENC=\"http://schemas.xmlsoap.org/soap/encoding/\" xmlns=\"urn:hpccsystems:ws:ws_sql\">\n" +
" <soap:Body>\n" +
"  <ExecutePreparedSQLRequest>\n" +
"   <WuId>{0}</WuId>\n" +
"   <TargetCluster>{2}</TargetCluster>\n" +
"   <Variables>{1}</Variables>\n" +
"  </ExecutePreparedSQLRequest>\n" +
" </soap:Body>\n" +
"</soap:Envelope>";

            // The format indices are not in textual order: {1} is the variables list and {2} the
            // cluster, matching the argument order wuid, values, cluster.
            String req_content = String.Format(content, wuid, xmlValues.ToString(), targetCluster);

            return req_content;
        }
    }
}
