/*
 * Runs a read-table function against an SAP table and emits a single Count row. It fills the
 * function's FIELDS and OPTIONS tables from the cols and Query values and sets QUERY_TABLE,
 * NO_DATA, ROWCOUNT and ROWSKIPS before the call. For RFC_READ_TABLE the count comes from the
 * first row of a DATA or ET_DATA table; for a custom function it comes from the TABLE_ROWS export
 * parameter. The client is disconnected after the call unless HasClient accepts the connection.
 */
using EvdeFen.Sql;
using System;
using System.Text;

namespace QueryRewriting
{
    internal class SapTableReadCommand : SapConnectionBase, IKeyProvider2
    {
        /// <summary>
        /// Empty key text for this command.
        /// </summary>
        public string GetKeyText()
        {
            string NoData = "";
            return (NoData);
        }
        public void ApplyKey(RequestContext context)
        {
            // Table must be present before anything connects.
            ParameterUtils.EnsureSpecified(context, "Table");
            bool noData = false;
            Connect(context);
            // ReadTableFunction passes through uX with RFC_READ_TABLE. Only that exact standard
            // name takes the DATA table path below; any other name counts as a custom function
            // that must export TABLE_ROWS.
            string functionName = StringUtil2.uX(context.aa("ReadTableFunction"), "RFC_READ_TABLE");
            bool isStandardFunction = StringUtil2.uQ(functionName, "RFC_READ_TABLE");
            bool useEtData = StringUtil2.uD(context.aa("USE_ET_DATA_4_RETURN"), false);
            try
            {
                // SetCharset receives the function name here, as it does in SapTableRowReader.
                client.SetCharset(functionName);
                // hasError is cleared around each client call. The reset after a call runs only
                // when the call returns, so a flag raised by a call that throws survives into the
                // catch below.
                hasError = false;
                client.GetExportParameters();
                hasError = false;

                string[] columns = GetColumnNames(context, "cols");
                // A single "*" means no column list, so no FIELDS rows are written. GetColumnNames
                // never returns null, so null here marks only the "*" case.
                if (columns != null && columns.Length == 1 && columns[0].Equals("*"))
                    columns = null;
                string query = context.aa("Query");

                for (int tableIndex = 0; tableIndex < ((RfcConnection)client).GetTableCount(); tableIndex++)
                {
                    client.SelectTable(tableIndex);
                    // Writes one FIELDS row per requested column and sets its fieldname parameter,
                    // so two column names produce two rows.
                    if (client.GetCurrentTableName().ToLower().Equals("fields"))
                    {
                        if (columns != null && columns.Length > 0)
                        {
                            client.SetTableMode(columns.Length);
                            for (int c = 0; c < columns.Length; c++)
                            {
                                client.SelectRow(c);
                                RowValues fieldValues = client.GetColumns();
                                for (int p = 0; p < fieldValues.p(); ++p)
                                {
                                    RfcParameter parameter = (RfcParameter)fieldValues.U(p);
                                    if (StringUtil2.uQ(parameter.GetName(), "fieldname"))
                                        parameter.SetString(columns[c]);
                                }
                            }
                        }
                    }
                    else if (client.GetCurrentTableName().ToLower().Equals("options"))
                    {
                        // The query is split by ParameterUtils.SplitIntoSegments, and each segment
                        // goes into the text parameter of its own OPTIONS row.
                        if (query != null && query.Length > 0)
                        {
                            RowValues segments = ParameterUtils.SplitIntoSegments(query);
                            client.SetTableMode(segments.p());
                            for (int m = 0; m < segments.p(); m++)
                            {
                                client.SelectRow(m);
                                RowValues fieldValues = client.GetColumns();
                                for (int p = 0; p < fieldValues.p(); ++p)
                                {
                                    RfcParameter parameter = (RfcParameter)fieldValues.U(p);
                                    if (StringUtil2.uQ(parameter.GetName(), "text"))
                                    {
                                        // hasError is true only while SetString runs. If SetString
                                        // throws, the catch reports this prepared message with
                                        // code 500, the parameter's maximum length and the length
                                        // of xW(query); if it returns, the flag is cleared and the
                                        // message goes unused.
                                        hasError = true;
                                        errorMessage = ("Failed on condition \"" + (String)segments.F(m) + "\". The entered condition exceeds the maximum length allowed by SAP. Please enter a shorter condition. The allowed length is: " + parameter.GetMaxLength() + ", the entered length is: " + StringUtil2.xW(query).Length + ".");
                                        errorCode = 500;
                                        parameter.SetString((String)segments.F(m));
                                        hasError = false;
                                    }
                                }
                            }
                        }
                    }
                }

                ParameterUtils.SetBinaryParameter(client, "QUERY_TABLE", context.aa("Table"), charset);
                // The standard function always gets NO_DATA "C". A custom one gets the raw NoData
                // value only when uD accepts it, and otherwise gets no NO_DATA at all.
                if (isStandardFunction)
                {
                    ParameterUtils.SetRequiredParameter(client, "NO_DATA", "C");
                    noData = false;
                }
                else
                {
                    noData = StringUtil2.uD(context.aa("NoData"), false);
                    if (noData)
                        ParameterUtils.SetRequiredParameter(client, "NO_DATA", context.aa("NoData"));
                }
                if (useEtData)
                {
                    ParameterUtils.SetRequiredParameter(client, "USE_ET_DATA_4_RETURN", "X");
                }

                // ROWCOUNT and ROWSKIPS are set only when CZ is false for RowCount and RowIndex.
                String rowCount = context.aa("RowCount");
                if (!StringUtil2.CZ(rowCount))
                {
                    ParameterUtils.SetRequiredParameter(client, "ROWCOUNT", context.aa("RowCount"));
                }
                String rowIndex = context.aa("RowIndex");
                if (!StringUtil2.CZ(rowIndex))
                {
                    ParameterUtils.SetRequiredParameter(client, "ROWSKIPS", context.aa("RowIndex"));
                }

                hasError = false;
                // GetTransactionMode is the last client call; the Count is read from the client's
                // tables after the finally block.
                client.GetTransactionMode();
                hasError = false;
            }
            catch (System.Exception b)
            {
                String message = b.Message;
                // A DATA_BUFFER_EXCEEDED failure gets the buffer hint, but that text only survives
                // on the EncodingException path, because an RFCUrl request with hasError set
                // throws the errorCode and errorMessage pair instead.
                if (message.IndexOf("DATA_BUFFER_EXCEEDED") != -1)
                {
                    message = SapMessages.Format("{0} SAP row buffer exceeded. Fewer columns must be selected.", new Object[] { message });
                }

                if (hasError && !StringUtil2.CZ(context.aa("RFCUrl")))
                    throw SapMessages.CreateError("ERROR: {0}. Message: {1}", new Object[] { errorCode, errorMessage });

                throw new EncodingException(message);
            }
            finally
            {
                if (!HasClient(connection))
                {
                    client.Disconnect();
                }
            }

            // Scans the tables in order and stops at the first match, emitting Count from
            // ColumnStr[0] of its first row. With useEtData only ET_DATA qualifies; otherwise DATA
            // or a name UU matches with DATA_ does. If nothing matches, no row is emitted and no
            // error is raised.
            if (isStandardFunction)
            {
                String tableName = "";
                String count = "";
                for (int tableIndex = 0; tableIndex < ((RfcConnection)client).GetTableCount(); tableIndex++)
                {
                    client.SelectTable(tableIndex);
                    tableName = client.GetCurrentTableName();

                    if (useEtData)
                    {
                        if (StringUtil2.uQ(tableName, "ET_DATA"))
                        {
                            client.SelectRow(0);
                            count = client.E("ColumnStr[0]");
                            context.rw("Count", count);
                            context.ew();
                            break;
                        }
                    }
                    else
                    {
                        if (StringUtil2.uQ(tableName, "DATA") || StringUtil2.UU(tableName, "DATA_", true))
                        {
                            client.SelectRow(0);
                            count = client.E("ColumnStr[0]");
                            context.rw("Count", count);
                            context.ew();
                            break;
                        }
                    }
                }
            }
            else
            {
                // A custom function must export TABLE_ROWS, whose bytes go through xy into Count.
                // If it is absent, the "row count could not be determined" error is thrown.
                bool found = false;
                foreach (RfcTableField field in ((RfcConnection)client).GetExportParameters())
                {
                    if (StringUtil2.uQ(field.GetName(), "TABLE_ROWS"))
                    {
                        context.rw("Count", StringUtil2.xy(field.GetBytes()));
                        context.ew();
                        found = true;
                        break;
                    }
                }

                if (!found)
                    throw SapMessages.CreateError("The row count could not be determined. Make sure the custom RFC_READ_TABLE has been added.", new object[0]);
            }

        }
        /// <summary>
        /// Null or empty input gives an empty array; otherwise each comma part from ky is trimmed,
        /// so the caller's length check covers both cases.
        /// </summary>
        protected internal String[] GetColumnNames(RequestContext context, String name)
        {
            string text = context.aa(name);
            string[] parts;

            if (text == null)
                return new string[0];

            if ("".Equals(text))
                return new string[0];

            parts = StringUtil2.ky(text, ",");
            String[] trimmed = new String[parts.Length];
            for (int index = 0; index < parts.Length; index++)
            {
                trimmed[index] = parts[index].Trim();
            }

            return (trimmed);
        }
    }
}
