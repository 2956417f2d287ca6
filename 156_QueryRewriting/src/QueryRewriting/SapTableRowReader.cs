/*
 * Reads the rows of an SAP table through a read-table function and returns them as result rows.
 * ApplyKey reuses a client cached in the connection's StateStore under "sapclient"; when there is
 * none, it connects and PrepareParameters caches the new client. While the call runs,
 * OnStructureData gets callbacks: FIELDS entries build the column names, offsets and lengths, and
 * data-table entries append raw row strings to rows. After the client is released, each raw row is
 * cut into columns by delimiter, by byte offsets in non-Unicode mode or by character offsets, and
 * then emitted.
 */
using EvdeFen.Sql;
using System;

namespace QueryRewriting
{
    internal class SapTableRowReader : SapConnectionBase, IKeyProvider2
    {
        /// <summary>
        /// Holds the first LogException raised inside OnStructureData; later callbacks are skipped,
        /// and ApplyKey throws it once the call returns.
        /// </summary>
        private LogException pendingError = null;
        /// <summary>
        /// Per-column start positions, filled with columnNames and lengths by BuildColumnLayout;
        /// they count bytes in non-Unicode mode and characters otherwise.
        /// </summary>
        private int[] offsets;
        /// <summary>
        /// Receives each lowercased column name with its position in BuildColumnLayout and is
        /// handed to the result through Bi.
        /// </summary>
        private FPS columnIndex = new FPS();
        /// <summary>
        /// FIELDS values in callback order. For each name, BuildColumnLayout reads the same index
        /// from all three lists, so offsets and lengths need at least as many entries as names.
        /// </summary>
        private ColumnList<String> fieldNames = new ColumnList<String>();
        private ColumnList<int> fieldOffsets = new ColumnList<int>();
        private ColumnList<int> fieldLengths = new ColumnList<int>();
        private String[] columnNames = null;
        private int[] lengths = null;
        /// <summary>
        /// Raw row strings collected during the call and parsed only after the finally block has
        /// run.
        /// </summary>
        private ResultList<string> rows = new ResultList<string>();
        /// <summary>
        /// True when a delimiter is in effect; ParseRow then splits rows instead of slicing by
        /// offsets.
        /// </summary>
        private bool useDelimiter = false;
        private bool useEtData = false;
        private string delimiter = null;
        /// <summary>
        /// Set when NonUnicodeMode passes uD (with true as fallback) and the settings value E() is
        /// not 3. It selects byte-based slicing in ParseRow and raw-byte decoding of data rows.
        /// </summary>
        private bool nonUnicode = false;
        private RequestContext context;

        public String GetKeyText()
        {
            string NoData = "";
            return (NoData);
        }
        public void ApplyKey(RequestContext requestContext)
        {
            ParameterUtils.EnsureSpecified(requestContext, "Table");
            // The client cache lives in the connection's notifier, cast to StateStore, so commands
            // on the same connection share it.
            Connection currentConnection = (Connection)requestContext.Bn("connection");
            StateStore state = (StateStore)currentConnection.GetNotifier();
            SapClientWrapper cachedClient = (SapClientWrapper)state.LC("sapclient");
            context = requestContext;

            base.connection = (Connection)requestContext.Bn("connection");
            try
            {
                // A reused client is rebound to this instance as callback handler, and the
                // columns, import parameters and export parameters of the previous call are
                // cleared before new ones are set. It reconnects only when it is not connected.
                if (cachedClient != null)
                {
                    ReadBaseSettings(requestContext);
                    client = cachedClient.Client;
                    client.SetCallbackHandler(this);
                    client.GetColumns().Clear();
                    client.GetImportParameters().Clear();
                    ((RfcConnection)client).GetExportParameters().Clear();

                    if (!client.IsConnected())
                    {
                        client.Connect();
                    }
                }
                else
                {
                    Connect(requestContext);
                }

                if (StringUtil2.uD(client.E("NonUnicodeMode"), true) && client.GetConnectionSettings().E() != 3)
                {
                    nonUnicode = true;
                }

                // SetCharset receives the function name, and hasError is reset around
                // GetExportParameters as in SapTableReadCommand.
                String functionName = StringUtil2.uX(requestContext.aa("ReadTableFunction"), "RFC_READ_TABLE");
                client.SetCharset(functionName);
                hasError = false;
                client.GetExportParameters();
                hasError = false;

                // PrepareParameters also sets useEtData and caches the client, so it must run
                // before the USE_ET_DATA_4_RETURN check below.
                PrepareParameters(state);

                String rowCount = requestContext.aa("RowCount");
                String rowIndex = requestContext.aa("RowIndex");
                // A missing RowCount or RowIndex is sent as null rather than left out.
                if (!StringUtil2.CZ(rowCount))
                {
                    ParameterUtils.SetRequiredParameter(client, "ROWCOUNT", rowCount);
                }
                else
                {
                    ParameterUtils.SetRequiredParameter(client, "ROWCOUNT", null);
                }
                if (!StringUtil2.CZ(rowIndex))
                {
                    ParameterUtils.SetRequiredParameter(client, "ROWSKIPS", rowIndex);
                }
                else
                {
                    ParameterUtils.SetRequiredParameter(client, "ROWSKIPS", null);
                }

                // FETCHSIZE follows RowCount through uB with 50000 as fallback, and a result of
                // zero or below also becomes 50000.
                int fetchSize = StringUtil2.uB(rowCount, 50000);
                if (fetchSize <= 0)
                    fetchSize = 50000;

                ParameterUtils.SetParameter(client, "FETCHSIZE", StringUtil2.CS(fetchSize), false);

                // ORDER_BY is sent only when SupportOrderBy, the same name SapTableMetadataCommand
                // emits, passes uD.
                if (StringUtil2.uD(requestContext.aa("SupportOrderBy"), false))
                    ParameterUtils.SetBinaryParameter(client, "ORDER_BY", requestContext.aa("OrderBy"), charset);
                if (useEtData)
                {
                    ParameterUtils.SetRequiredParameter(client, "USE_ET_DATA_4_RETURN", "X");
                }

                hasError = false;
                // pendingError is cleared before the call so that an earlier failure on this
                // instance cannot resurface. IncludeColumnStr stays True only until the finally
                // block.
                pendingError = null;
                client.E("IncludeColumnStr=True");
                client.E("IncludeTableRowData=False");
                client.GetTransactionMode();
                hasError = false;
                // Once rethrown here, a callback error is caught by the catch below like any other
                // error. It leaves either wrapped in an ErrorRecord or, when hasError and RFCUrl
                // apply, as the errorCode and errorMessage pair.
                if (pendingError != null)
                    throw pendingError;
            }
            catch (System.Exception ex)
            {
                if (hasError && !StringUtil2.CZ(requestContext.aa("RFCUrl")))
                    throw SapMessages.CreateError("ERROR: {0}. Message: {1}", new object[] { errorCode, errorMessage });

                String message = StringUtil2.xq(ex);
                // At trace level 5 or above, the message and the xD text of the exception are
                // logged.
                if (tracer != null && traceLevel >= 5)
                {
                    tracer.dd(5, LogCategory.SourceGeneral, "Encountered an error during CallFunction: " + message);
                    tracer.dd(5, LogCategory.SourceGeneral, StringUtil2.xD(ex));
                }

                // When UV finds DATA_BUFFER_EXCEEDED in the message, a hint to select fewer
                // columns is appended.
                if (StringUtil2.UV(message, "DATA_BUFFER_EXCEEDED", true))
                {
                    message = message + " You may only select limited columns at a time to avoid exceeding the SAP row buffer. Please select fewer columns and try again.";
                }

                throw ExceptionConverter.WrapRecord(new ErrorRecord(message));
            }
            finally
            {
                if (client != null)
                {
                    // IncludeColumnStr is set back to False so that a cached client does not keep
                    // it. The client is disconnected only when HasClient rejects the connection.
                    client.E("IncludeColumnStr=False");
                    if (!HasClient(base.connection))
                    {
                        client.Disconnect();
                    }
                }
            }

            // columnIndex is handed to the result before it is filled; BuildColumnLayout fills it
            // during the first ProcessRow. When no rows were collected, neither Bi nor any row
            // output happens.
            if (rows.ra() > 0)
            {
                requestContext.ef().BC(true);
                requestContext.ef().Bi(columnIndex);
                using (RowEnumerator<string> rowEnumerator = rows.c())
                {
                    while (rowEnumerator.MoveNext())
                    {
                        ProcessRow(rowEnumerator.Current);
                    }
                }
            }
        }
        private void PrepareParameters(StateStore state)
        {
            // Cols "*" means no FIELDS rows are written, as in SapTableReadCommand.
            string[] columns = GetListParam(context, "Cols");

            if (columns != null && columns.Length == 1 && columns[0].Equals("*"))
                columns = null;
            String query = context.aa("Query");

            for (int tableIndex = 0; tableIndex < ((RfcConnection)client).GetTableCount(); tableIndex++)
            {
                client.SelectTable(tableIndex);
                // Every table first gets SetTableMode(0); only FIELDS and OPTIONS are then set to
                // their own row counts, and only when columns or a query are given.
                client.SetTableMode(0);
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
                                if (parameter.GetName().ToLower().Equals("fieldname"))
                                    parameter.SetString(columns[c]);
                            }
                        }
                    }
                }
                else
                    if (client.GetCurrentTableName().ToLower().Equals("options"))
                {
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
                                    // Same hasError pattern as SapTableReadCommand: a SetString
                                    // that throws leaves hasError true, so with RFCUrl set
                                    // ApplyKey reports this message with code 500.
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

            client.E("IncludeColumnStr=True");

            // The table name is uppercased here, unlike in SapTableReadCommand.
            ParameterUtils.SetBinaryParameter(client, "QUERY_TABLE", context.aa("Table").ToUpper(), charset);

            if (StringUtil2.uD(context.aa("GET_SORTED"), false))
            {
                ParameterUtils.SetRequiredParameter(client, "GET_SORTED", "X");
            }
            // NO_DATA is "X" here, where SapTableReadCommand sends "C" for the standard function.
            if (StringUtil2.uD(context.aa("NoData"), false))
            {
                ParameterUtils.SetRequiredParameter(client, "NO_DATA", "X");
            }

            useEtData = StringUtil2.uD(context.aa("USE_ET_DATA_4_RETURN"), false);

            delimiter = context.aa("Delimiter");
            // With ET_DATA return and no Delimiter, "~" is used, so ET_DATA mode always parses
            // rows by delimiter.
            if (StringUtil2.CZ(delimiter) && useEtData)
                delimiter = "~";

            useDelimiter = !StringUtil2.CZ(delimiter);
            if (useDelimiter)
            {
                ParameterUtils.SetBinaryParameter(client, "DELIMITER", delimiter, charset);
            }

            // The wrapper is stored only when none exists, and an existing wrapper keeps its own
            // client.
            SapClientWrapper wrapper = (SapClientWrapper)state.LC("sapclient");
            if (wrapper == null)
            {
                wrapper = new SapClientWrapper(client);
                state.oz("sapclient", wrapper);
            }
        }
        /// <summary>
        /// Null or empty input gives an empty array; otherwise each comma part from ky is trimmed.
        /// </summary>
        protected internal String[] GetListParam(RequestContext requestContext, String name)
        {
            string text = requestContext.aa(name);
            string[] parts;

            if (text == null)
                return new String[0];

            if ("".Equals(text))
                return new String[0];

            parts = StringUtil2.ky(text, ",");

            string[] trimmed = new string[parts.Length];
            for (int index = 0; index < parts.Length; index++)
            {
                trimmed[index] = parts[index].Trim();
            }
            return trimmed;
        }
        private void BuildColumnLayout()
        {
            // Runs only while columnNames is null, so the layout comes from the FIELDS entries
            // seen before the first parsed row and is kept for the life of this instance.
            if (columnNames == null)
            {
                columnNames = new String[fieldNames.U()];
                offsets = new int[fieldOffsets.U()];
                lengths = new int[fieldLengths.U()];
                for (int index = 0; index < fieldNames.U(); ++index)
                {
                    columnNames[index] = fieldNames.O(index);
                    offsets[index] = fieldOffsets.O(index);
                    lengths[index] = fieldLengths.O(index);

                    columnIndex.b(columnNames[index].ToLower(), index);
                }
            }
        }
        private void AddFieldInfo(String fieldName, byte[] data)
        {
            // Each value is decoded with gD and charset when CZ rejects charset, and with vE
            // otherwise, then trimmed. length and offset go through int.Parse, whose
            // FormatException is not a LogException, so OnStructureData does not capture it.
            if (StringUtil2.uQ(fieldName, "fieldname"))
            {
                if (!StringUtil2.CZ(charset))
                {
                    fieldNames.Add(StringUtil2.gD(data, charset).Trim());
                }
                else
                {
                    fieldNames.Add(StringUtil2.vE(data).Trim());
                }
            }
            else
                if (StringUtil2.uQ(fieldName, "length"))
            {
                if (!StringUtil2.CZ(charset))
                {
                    fieldLengths.Add((int.Parse(StringUtil2.gD(data, charset).Trim())));
                }
                else
                {
                    fieldLengths.Add((int.Parse(StringUtil2.vE(data).Trim())));
                }
            }
            else
                    if (StringUtil2.uQ(fieldName, "offset"))
            {
                if (!StringUtil2.CZ(charset))
                {
                    fieldOffsets.Add((int.Parse(StringUtil2.gD(data, charset).Trim())));
                }
                else
                {
                    fieldOffsets.Add((int.Parse(StringUtil2.vE(data).Trim())));
                }
            }
        }
        /// <summary>
        /// Each parsed row is handed to the result through Bv and emitted with ew.
        /// </summary>
        private void ProcessRow(String row)
        {
            RowValues values = ParseRow(row);
            context.ef().Bv(values);
            context.ew();
        }
        private RowValues ParseRow(String row)
        {
            BuildColumnLayout();

            RowValues values = new RowValues(columnNames.Length);
            // Each delimited row is split once. When it has fewer parts than columns, the rest
            // become empty strings; two parts for three columns leave the third column "".
            string[] parts = (useDelimiter ? (StringUtil2.I(row, false, delimiter, false)) : null);

            for (int index = 0; index < columnNames.Length; index++)
            {
                string value = "";

                if (useDelimiter)
                {
                    value = index < parts.Length ? parts[index] : "";
                }
                else
                    if (nonUnicode)
                {
                    // In byte mode the row is re-encoded with charset and each column is sliced at
                    // its byte offset. For offset 10 and length 5, a 15-byte row fails the first
                    // test (15 > 15) but passes the second and takes 5 bytes from 10, while a
                    // 10-byte row yields "".
                    byte[] bytes = StringUtil2.gl(row, charset);
                    int offset = offsets[index];
                    int fieldLength = lengths[index];

                    if (bytes.Length > (offset + fieldLength))
                    {
                        value = (StringUtil2.Yu(bytes, offset, fieldLength, charset));
                    }
                    else
                        if (bytes.Length > offset)
                    {
                        value = (StringUtil2.Yu(bytes, offset, bytes.Length - offset, charset));
                    }
                }
                else
                {
                    // Character mode passes offset and offset plus length to StringHelper.Y, or
                    // offset and row.Length for a short row. Offset 4 and length 3 on a
                    // 6-character row take the second branch with 4 and 6.
                    int offset = offsets[index];
                    int fieldLength = lengths[index];

                    if (row.Length > (offset + fieldLength))
                    {
                        value = (StringHelper.Y(row, offset, offset + fieldLength));
                    }
                    else
                        if (row.Length > offset)
                    {
                        value = (StringHelper.Y(row, offset, row.Length));
                    }
                }
                values.Add(value);
            }
            return values;
        }

        protected internal override void OnStructureData(String tableName, String fieldName, int length, byte[] data)
        {
            // Once a callback has failed, later callbacks are ignored, so the first error is the
            // one rethrown.
            if (pendingError == null)
            {
                try
                {
                    if (StringUtil2.uQ(tableName, "fields"))
                    {
                        AddFieldInfo(fieldName, data);
                    }
                    else
                    {
                        // When the value from GetChangingParameters is /SAPDS/RFC_READ_TABLE2,
                        // rows come only from the table named by the OUT_TABLE export parameter,
                        // which is looked up again on each callback.
                        String functionName = client.GetChangingParameters();
                        if (StringUtil2.uQ("/SAPDS/RFC_READ_TABLE2", functionName))
                        {
                            String outTable = "";
                            RowValues exportParameters = ((RfcConnection)client).GetExportParameters();
                            for (int index = 0; index < exportParameters.p(); index++)
                            {
                                RfcTableField field = (RfcTableField)exportParameters.U(index);
                                if (StringUtil2.uQ(field.GetName(), "OUT_TABLE"))
                                {
                                    outTable = field.GetText();
                                    break;
                                }
                            }
                            if (!StringUtil2.CZ(outTable) && StringUtil2.uQ(tableName, outTable))
                            {
                                string row = client.E("ColumnStr[0]");
                                rows.Add(row);
                            }
                        }
                        else
                            if (useEtData)
                        {
                            if (StringUtil2.uQ(tableName, "et_data"))
                            {
                                string row = "";
                                // ET_DATA rows are decoded from the raw bytes when the settings
                                // value E() is 1 or 2, and are taken from ColumnStr[0] otherwise.
                                if (client.GetConnectionSettings().E() == 1 || client.GetConnectionSettings().E() == 2)
                                {
                                    row = StringUtil2.gD(data, charset);
                                }
                                else
                                {
                                    row = client.E("ColumnStr[0]");
                                }
                                rows.Add(row);
                            }
                        }
                        else
                        {
                            // Without ET_DATA, rows come from the data table and from tables whose
                            // lowercased name starts with data_. Raw bytes are decoded only in
                            // non-Unicode mode with settings value 1.
                            if (StringUtil2.uQ(tableName, "data") || tableName.ToLower().StartsWith("data_"))
                            {
                                string row = "";
                                if (nonUnicode && client.GetConnectionSettings().E() == 1)
                                {
                                    row = StringUtil2.gD(data, charset);
                                }
                                else
                                {
                                    row = client.E("ColumnStr[0]");
                                }
                                rows.Add(row);
                            }
                        }
                    }
                }
                catch (LogException error)
                {
                    // Stored instead of thrown; ApplyKey rethrows it after the call returns.
                    pendingError = error;
                }
            }
        }
    }
}
