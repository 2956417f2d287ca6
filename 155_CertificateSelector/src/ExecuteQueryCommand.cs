/*
 * Runs an SQL query against the ws_sql SOAP service and turns the reply into schema records and
 * data rows on the command context. Execute parses the query, lets RewriteQuery rename columns and
 * fill aliasMap, and then takes one of two paths. It either sends one ExecuteSQL request, or it
 * first prepares the query for a workunit id and sends a prepared request with the parameter
 * values. ExtractResultData pulls the payload from the SOAP envelope and SplitSchemaAndData cuts
 * it at the dataset. AddSchemaColumns then emits the schema and fills resultColumnMap, which
 * AddResultRows needs to name the data columns, so that order is required.
 */
using System;

namespace CertificateSelector
{
    // Base class containing common features of Execute Query and Execute Call
    internal class ExecuteQueryCommand : CommandHelper, ICommand
    {
        /// <summary>
        /// Maps a generated or shortened output column name back to the name the query used.
        /// RewriteQuery fills it and Execute hands it to AddSchemaColumns.
        /// </summary>
        private NameMap aliasMap = new NameMap();
        /// <summary>
        /// Maps a lower-cased schema column name to the name reported for it. AddSchemaColumns
        /// fills it and AddResultRows reads it, so the schema must be processed before the rows.
        /// </summary>
        private NameMap resultColumnMap = new NameMap();
        /// <summary>
        /// Set from the "logfile" input at the start of Execute. RewriteQuery writes its warning
        /// there only when StringUtil.vS(logFile) is false.
        /// </summary>
        private string logFile;

        // Declare the parameter set the sp accepts
        public string Describe()
        {
            // The block lists query and Cluster as required inputs, parameterValues as optional,
            // and output name=* for the result columns.
            string info = "<rsb:info desc='Execute Query'>" +
                "<input name='query' desc='The query we want to execute.' required='true'/>" +
                "<input name='Cluster' desc='The name of target cluster.' required='true'/>" +
                "<input name='parameterValues' desc='The values of prepare query parameter.'/>" +
                "<output name=* desc='The query result.'/>" +
            "</rsb:info>";


            return info;
        }

        // Recieves the Stored procedure input from the user and sends back the results.
        public void Execute(CommandContext context)
        {
            string query = context.VR("query");
            this.logFile = context.VR("logfile");
            string parameterValues = context.VR("parameterValues");
            // flag picks the prepared path and is true only when StringUtil.vS(parameterValues) is
            // false. RewriteQuery also receives it to decide whether every parameter marker gets
            // "@".
            bool flag = false;
            bool flag2 = !StringUtil.vS(parameterValues);
            if (flag2)
            {
                flag = true;
            }
            // Any exception raised in this block, including the ServiceExceptions thrown below,
            // leaves Execute as a QueryException tagged "query" with the text from
            // ExceptionFormatter.i.
            try
            {
                ParsedStatement statement = ParsedStatement.O(query);
                // RewriteQuery returns null for a null statement or when renaming fails, and in
                // those cases the original query text is kept.
                string s = this.RewriteQuery(statement, flag);
                flag2 = s != null;
                if (flag2)
                {
                    query = s;
                }
                // The clause set is checked only after RewriteQuery, which catches its own
                // failures. When statement.bfl is null, Execute stops with "get Statment error".
                flag2 = statement.bfl == null;
                if (flag2)
                {
                    throw new ServiceException("get Statment error");
                }
                // This table name is later written into every schema record by AddSchemaColumns.
                string tableName = statement.bfl.X;
                flag2 = StringUtil.vS(tableName);
                if (flag2)
                {
                    throw new ServiceException("get tableName error");
                }
                flag2 = StringUtil.vS(query);
                if (flag2)
                {
                    throw new ServiceException("get query error");
                }
                string cluster = context.VR("cluster");
                string text;
                string text2;
                // Without parameter values the query goes out in one ExecuteSQL request. With
                // them, PrepareQuery first obtains a workunit id, the query is then run by that
                // id, and the answer is read from ExecutePreparedSQLResponse instead.
                flag2 = !flag;
                if (flag2)
                {
                    text = this.BuildExecuteRequest(query, cluster);
                    text2 = "ExecuteSQLResponse";
                }
                else
                {
                    string wuId = this.PrepareQuery(context, query, cluster);
                    text = this.BuildPreparedRequest(wuId, parameterValues, cluster);
                    text2 = "ExecutePreparedSQLResponse";
                }
                // Both paths pass "ExecuteSQL" as the action name to CommandHelper.f. Only the
                // response element name given to ExtractResultData differs between them.
                string dataSoap = CommandHelper.f(context, "ExecuteSQL", text);
                string dataxml = this.ExtractResultData(context, text2, dataSoap);
                // If StringUtil.vS holds for either part, an exception is thrown before
                // AddSchemaColumns runs, so no schema records are emitted without data.
                string[] array = this.SplitSchemaAndData(dataxml);
                string text3 = array[0];
                string text4 = array[1];
                flag2 = StringUtil.vS(text3);
                if (flag2)
                {
                    throw new ServiceException("get schemaResult error");
                }
                flag2 = StringUtil.vS(text4);
                if (flag2)
                {
                    throw new ServiceException("get dataResult error");
                }
                // Schema comes first because AddSchemaColumns fills resultColumnMap, which
                // AddResultRows uses to rename the data columns.
                this.AddSchemaColumns(context, text3, tableName, this.aliasMap);
                this.AddResultRows(context, text4);
            }
            catch (Exception ex)
            {
                throw new QueryException("query", ExceptionFormatter.i(ex));
            }
        }

        /// <summary>
        /// num is the index of the first "&lt;Dataset", or -1 when it does not occur.
        /// StringHelper.l and StringHelper.u both receive num to produce entry 0, which callers
        /// treat as schema, and entry 1, their data. For "&lt;XmlSchema/&gt;&lt;Dataset&gt;" num is
        /// 12.
        /// </summary>
        protected internal string[] SplitSchemaAndData(string dataxml)
        {
            string[] array2 = new string[2];
            int num = dataxml.IndexOf("<Dataset");
            array2[0] = StringHelper.l(dataxml, 0, num);
            array2[1] = StringHelper.u(dataxml, num);
            string[] array = array2;
            return array;
        }

        /// <summary>
        /// Renames the statement's output columns, records each new name in aliasMap against the
        /// name the query used, and returns the statement text rendered by statement.b. It returns
        /// null for a null statement. If any step throws, it also returns null and the failure is
        /// written as a warning to logFile when StringUtil.vS(logFile) is false.
        /// </summary>
        private string RewriteQuery(ParsedStatement statement, bool istrue)
        {
            string result = null;
            bool flag4 = statement == null;
            if (flag4)
            {
                return result;
            }
            try
            {
                StatementClauses clauses = statement.bfl;
                XmlNodeList<ColumnDefinition> columns = clauses.o;
                XmlNodeList<ParameterDefinition> parameters = clauses.bev;
                XmlNodeList<ParameterValue> values = clauses.bew;
                // With parameter values present, each marker from clauses.v() gets V set to "@"
                // before any column is processed.
                bool flag = istrue;
                if (flag)
                {
                    XmlNodeList<ParameterValue> markers = clauses.v();
                    int i = 0;
                    while (i < markers.b())
                    {
                        ParameterValue marker = markers.u(i);
                        marker.V = "@";
                        i++;
                    }
                }
                for (int j = 0; j < columns.b(); j++)
                {
                    ColumnDefinition column = columns.u(j);
                    // text is the column's current bfg, text2 its R and text3 its g. text, the old
                    // name, is what parameter definitions and values are matched against below.
                    string text = column.bfg;
                    string text2 = column.R;
                    string text3 = column.g;
                    // An expression column gets a generated name: R "Price" at index 2 gives
                    // "priceout3". aliasMap then maps "priceout3" back to the old bfg.
                    bool flag2 = column.Q == ParameterKind.Expression;
                    if (flag2)
                    {
                        column.bfg = this.BuildOutputColumnName(text2, j);
                        this.aliasMap.v(column.bfg, text);
                    }
                    else
                    {
                        // A plain column is left alone only when bfg equals R and g + "." + bfg
                        // also equals R. Otherwise R becomes the new bfg, passed through
                        // StringHelper.u from just past its first dot when it has one, and
                        // aliasMap maps it back to the old bfg.
                        string b = text3 + "." + text;
                        bool flag3 = text.Equals(text2) && b.Equals(text2);
                        if (!flag3)
                        {
                            int num = text2.IndexOf(".");
                            flag3 = num > -1;
                            if (flag3)
                            {
                                text2 = StringHelper.u(text2, num + 1);
                            }
                            this.aliasMap.v(text2, text);
                            column.bfg = text2;
                        }
                    }
                    // Each parameter definition whose l equals the old name is renamed like the
                    // column: the generated name for expressions, text2 otherwise. Definitions for
                    // which StringUtil.vS(l) is true are left unchanged.
                    flag = (parameters != null && parameters.b() > 0);
                    if (flag)
                    {
                        for (int k = 0; k < parameters.b(); k++)
                        {
                            ParameterDefinition parameter = parameters.u(k);
                            string s = parameter.l;
                            flag = !(StringUtil.vS(s) || !s.Equals(text));
                            if (flag)
                            {
                                flag = (column.Q == ParameterKind.Expression);
                                if (flag)
                                {
                                    parameter.l = this.BuildOutputColumnName(text2, j);
                                }
                                else
                                {
                                    parameter.l = text2;
                                }
                            }
                        }
                    }
                    // Parameter values whose ToString equals the old name get V set to text2. For
                    // an expression column text2 is still R, not the generated name.
                    flag = (values != null && values.b() > 0);
                    if (flag)
                    {
                        for (int l = 0; l < values.b(); l++)
                        {
                            ParameterValue value = values.u(l);
                            string b2 = value.ToString();
                            flag = b2.Equals(text);
                            if (flag)
                            {
                                value.V = text2;
                            }
                        }
                    }
                }
                // The whole statement, with all renames applied, is rendered with a
                // ParameterMarker of "{0}" and "?". Execute sends this string instead of the
                // original query.
                result = statement.b(new ParameterMarker("{0}", "?", true, false, true, false, false));
            }
            catch (Exception ex)
            {
                // The failure is not rethrown, so Execute goes on with the unmodified query and
                // the column names the query gave.
                flag4 = !StringUtil.vS(this.logFile);
                if (flag4)
                {
                    Logger.x(this.logFile).v(1, "Warning:" + ExceptionFormatter.i(ex));
                }
                result = null;
            }
            return result;
        }

        protected internal void AddSchemaColumns(CommandContext context, string dataschemaxml, string tablename, NameMap aliases)
        {
            XmlDocumentReader reader = new XmlDocumentReader(context);
            reader.k(null, "/XmlSchema/schema/element/complexType/sequence/element", true);
            reader.i(dataschemaxml);
            XmlNodeList<XmlNode> nodes = reader.b();
            bool flag = nodes != null;
            if (flag)
            {
                XmlNodeEnumerator<XmlNode> enumerator = nodes.u();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        XmlNode node = enumerator.Current;
                        // Only an element whose _@name is "Row" is expanded; any other element at
                        // this path is skipped.
                        flag = !"Row".Equals(node.Ap("_@name"));
                        if (!flag)
                        {
                            string[] array = node.AL("complextype_sequence_element*@name");
                            for (int i = 0; i < array.Length; i++)
                            {
                                // key and key2 address the name and type attributes through the
                                // i-th xml:repeatelementorder entry returned by WU.
                                string key = string.Concat(node.WU("xml:repeatelementorder", i), "@name");
                                string key2 = string.Concat(node.WU("xml:repeatelementorder", i), "@type");
                                string text = CommandHelper.D(node.Ap(key2));
                                // A type for which StringUtil.vS holds after CommandHelper.D
                                // aborts with "system type error", and records already emitted for
                                // earlier columns remain.
                                flag = StringUtil.vS(text);
                                if (flag)
                                {
                                    throw new ServiceException("system type error");
                                }
                                context.MM("@isschema", "true");
                                string text2 = node.Ap(key);
                                string alias = text2;
                                // For example, with aliasMap holding "priceout3" → "Price", an
                                // element named priceout3 is reported as Price, and
                                // resultColumnMap gets "priceout3" → "Price".
                                flag = (aliases != null && aliases.m() > 0);
                                if (flag)
                                {
                                    flag = aliases.ContainsKey(text2);
                                    if (flag)
                                    {
                                        alias = (string)aliases.x(text2);
                                    }
                                }
                                // The key is lower-cased because AddResultRows also lower-cases
                                // before its lookup, so a name matches whatever its case in the
                                // data XML.
                                this.resultColumnMap.v(text2.ToLower(), alias);
                                context.MM("columnname", alias);
                                context.MM("systemdatatype", text);
                                context.MM("iskey", "false");
                                context.MM("columnsize", "2000");
                                context.MM("description", "This field is dynamic and maps to the table column with the same name");
                                context.MM("IsAutoIncrement", "false");
                                context.MM("tablename", tablename);
                                context.VM();
                            }
                        }
                    }
                }
                finally
                {
                    // The enumerator is disposed even when a type error is thrown in the middle of
                    // the loop.
                    if (enumerator != null)
                    {
                        ((IDisposable)enumerator).Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Builds the name for an expression column from the lower-cased name, "out" and the
        /// one-based position, so ("Total", 0) gives "totalout1".
        /// </summary>
        private string BuildOutputColumnName(string name, int index)
        {
            int num = index + 1;
            string result = name.ToLower() + "out" + num;
            return result;
        }

        /// <summary>
        /// Reads each /Dataset/Row element and emits one record per row on the node from
        /// context.VU(). Column names and their count num come from the first row only, each
        /// renamed through resultColumnMap. Every row then supplies values for positions 0 to num -
        /// 1 in its own element order. Nothing is emitted when reader.b() returns null or no rows.
        /// </summary>
        protected internal void AddResultRows(CommandContext context, string dataxml)
        {
            XmlDocumentReader reader = new XmlDocumentReader(context);
            reader.k(null, "/Dataset/Row", true);
			reader.D(false);
            reader.i(dataxml);
            XmlNodeList<XmlNode> nodes = reader.b();
            bool flag = nodes != null && nodes.b() != 0;
            if (flag)
            {
                XmlNode output = context.VU();
                XmlNode firstRow = nodes.u(0);
                int num = firstRow.Ae("xml:repeatelementorder");
                output.Ag(true);
                // columnOrder maps each reported name to its position. First-row elements
                // priceout3 and name become Price → 0 and name → 1 when resultColumnMap holds
                // priceout3 → Price and name → name.
                NameMap columnOrder = new NameMap();
                for (int i = 0; i < num; i++)
                {
                    string text = firstRow.WU("xml:repeatelementorder", i);
                    flag = this.resultColumnMap.ContainsKey(text.ToLower());
                    if (flag)
                    {
                        text = this.resultColumnMap.x(text.ToLower()) + "";
                    }
                    columnOrder.v(text, i);
                }
                for (int j = 0; j < nodes.b(); j++)
                {
                    ArrayList2 row = new ArrayList2();
                    XmlNode rowNode = nodes.u(j);
                    // Only rows for which rowNode.Ap("") is null are emitted; the others produce
                    // no record.
                    flag = rowNode.Ap("") == null;
                    if (flag)
                    {
                        for (int k = 0; k < num; k++)
                        {
                            string key = rowNode.WU("xml:repeatelementorder", k);
                            string value = rowNode.Ap(key);
                            row.Add(value);
                        }
                        // The same columnOrder map is given to output.Aq before each row's values
                        // go to output.AT, followed by one VM call per row.
                        output.Aq(columnOrder);
                        output.AT(row);
                        context.VM();
                    }
                }
            }
        }

        /// <summary>
        /// Pulls the payload out of a ws_sql SOAP reply whose body element is responseName, reading
        /// only the first matched node. A Response value for which StringUtil.vS is false is
        /// returned at once, ahead of any error. Otherwise the Exception and ECLException messages
        /// go to builder and are thrown as a ServiceException before the Result is looked at. With
        /// neither an error nor a result, it throws "Unable to get data from HPCC server.".
        /// </summary>
        protected internal string ExtractResultData(CommandContext context, string responseName, string soapResponse)
        {
            XmlDocumentReader reader = new XmlDocumentReader(context);
            NameMap map = new NameMap();
            map.v("/Envelope/Body/" + responseName + "/Result", "result");
            map.v("/Envelope/Body/" + responseName + "/Exceptions/Exception/Message", "exception");
            map.v("/Envelope/Body/" + responseName + "/Workunit/Exceptions/ECLException/Message", "eclexception");
            map.v("/Envelope/Body/" + responseName + "/Response", "connect");
            reader.k(map, "/", false);
            reader.i(soapResponse);
            XmlNodeList<XmlNode> nodes = reader.b();
            StringBuilder builder = new StringBuilder();
            string text = null;
            bool flag = nodes.b() > 0;
            string result;
            if (flag)
            {
                XmlNode node = nodes.u(0);
                text = node.Ap("result");
                string text2 = node.Ap("exception");
                string text3 = node.Ap("eclexception");
                string text4 = node.Ap("connect");
                flag = !StringUtil.vS(text4);
                if (flag)
                {
                    result = text4;
                    return result;
                }
                // When builder.Q() is above zero, the messages gathered in builder are thrown
                // together, even if a Result value is also present.
                flag = !StringUtil.vS(text2);
                if (flag)
                {
                    builder.co(text2);
                }
                flag = !StringUtil.vS(text3);
                if (flag)
                {
                    builder.co(text3);
                }
            }
            flag = builder.Q() > 0;
            if (flag)
            {
                throw new ServiceException(builder.ToString());
            }
            flag = !StringUtil.vS(text);
            if (flag)
            {
                result = text;
                return result;
            }
            throw new ServiceException("Unable to get data from HPCC server.");
        }

        /// <summary>
        /// Sends the query and cluster in a PrepareSQLRequest under the action "PrepareSQL" and
        /// returns the Wuid read from PrepareSQLResponse/Workunit. Only the first matched node is
        /// read, and when StringUtil.vS holds for the id a ServiceException is thrown. Execute
        /// hands the id to BuildPreparedRequest.
        /// </summary>
        private string PrepareQuery(CommandContext context, string query, string cluster)
        {
            string text = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns:SOAP-ENC=\"http://schemas.xmlsoap.org/soap/encoding/\" xmlns=\"urn:hpccsystems:ws:ws_sql\">\n <soap:Body>\n  <PrepareSQLRequest>\n   <SqlText>{0}</SqlText>\n   <TargetCluster>{1}</TargetCluster>\n  </PrepareSQLRequest>\n </soap:Body>\n</soap:Envelope>";
            string request = StringUtil.mI(text, new string[]
            {
                StringUtil.Of(query),
                StringUtil.Of(cluster)
            });
            string response = CommandHelper.f(context, "PrepareSQL", request);
            XmlDocumentReader reader = new XmlDocumentReader(context);
            NameMap map = new NameMap();
            map.v("/Envelope/Body/PrepareSQLResponse/Workunit/Wuid", "wuid");
            reader.k(map, "", false);
            reader.i(response);
            XmlNodeList<XmlNode> nodes = reader.b();
            string text2 = null;
            bool flag = nodes.b() > 0;
            if (flag)
            {
                XmlNode node = nodes.u(0);
                text2 = node.Ap("wuid");
            }
            flag = !StringUtil.vS(text2);
            string result;
            if (flag)
            {
                result = text2;
                return result;
            }
            throw new ServiceException("Unable to get WuId from HPCC server.");
        }

        /// <summary>
        /// Query and cluster are each passed through StringUtil.Of and given to StringUtil.mI with
        /// the ExecuteSQLRequest template in placeholder order {0}, {1}.
        /// </summary>
        private string BuildExecuteRequest(string query, string cluster)
        {
            string text = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns:SOAP-ENC=\"http://schemas.xmlsoap.org/soap/encoding/\" xmlns=\"urn:hpccsystems:ws:ws_sql\">\n <soap:Body>\n  <ExecuteSQLRequest>\n   <SqlText>{0}</SqlText>\n   <TargetCluster>{1}</TargetCluster>\n  </ExecuteSQLRequest>\n </soap:Body>\n</soap:Envelope>";
            string request = StringUtil.mI(text, new string[] {
                StringUtil.Of(query),
                StringUtil.Of(cluster)
            });
            string result = request;
            return result;
        }

        /// <summary>
        /// Each item StringUtil.g returns for ',' is passed through StringUtil.Of and wrapped in
        /// its own NameValue/Value element, in the order g returns them.
        /// </summary>
        private string BuildPreparedRequest(string wuId, string parameterValues, string cluster)
        {
            string[] array = StringUtil.g(parameterValues, false, ',', true);
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < array.Length; i++)
            {
                builder.co("<NameValue><Value>");
                builder.co(StringUtil.Of(array[i]));
                builder.co("</Value></NameValue>");
            }
            // The argument array is wuId, variables, cluster, matching placeholders {0}, {1} and
            // {2} even though TargetCluster appears before Variables in the template. The
            // variables string goes in without another Of, since its items already went through
            // it.
            string text = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns:SOAP-ENC=\"http://schemas.xmlsoap.org/soap/encoding/\" xmlns=\"urn:hpccsystems:ws:ws_sql\">\n <soap:Body>\n  <ExecutePreparedSQLRequest>\n   <WuId>{0}</WuId>\n   <TargetCluster>{2}</TargetCluster>\n   <Variables>{1}</Variables>\n  </ExecutePreparedSQLRequest>\n </soap:Body>\n</soap:Envelope>";
            string text2 = StringUtil.mI(text, new string[] {
                StringUtil.Of(wuId),
                builder.ToString(),
                StringUtil.Of(cluster)
            });
            string result = text2;
            return result;
        }
    }
}
