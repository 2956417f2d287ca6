/*
 * Five request handlers each implement IKeyProvider2. In each, ApplyKey reads named inputs from a
 * RequestContext, drives the inherited client, and returns results as rows: SetOutput is called
 * for each column, then PushRow. QueryExecutor and QueryFieldReader extend SapTypedConnection;
 * they run a named query or list its output and selection fields. RfcFunctionCaller,
 * FunctionSignatureReader and FieldInfoReader extend SapConnectionBase; they call a function
 * module, describe its parameters, or fetch field information for tables. Each handler puts its
 * client work in try/finally so Disconnect runs; in the SapConnectionBase handlers this happens
 * only when HasClient(connection) is false. RfcFunctionCaller also overrides three data callbacks
 * that, while inCall is set, fill fields which PushIterateResults later turns into rows.
 */
using System;
using System.Data;
using System.Text;
using QueryRewriting;

namespace QueryRewriting {
    /// <summary>
    /// Runs the query named by the Queryname input for the UserGroup input, applies selection
    /// criteria given as parallel Param* input lists, and outputs one row per result row, with one
    /// column per query field.
    /// </summary>
    internal class QueryExecutor : SapTypedConnection, IKeyProvider2
    {

        public string GetKeyText()
        {
            string keyText = "";

            return keyText;
        }

        /// <summary>
        /// The order matters: inputs are validated, the client is initialized and given workspace,
        /// query name and user group, then ExecuteFieldListQuery runs. Only after that are the
        /// limit, the selection criteria (checked against GetSelectionCount) and the variant set,
        /// and then ExecuteQuery runs and its rows are read.
        /// </summary>
        public void ApplyKey(RequestContext context)
        {
            try
            {
                // Both inputs are checked before Initialize, so a missing UserGroup or Queryname
                // fails before any client work is done.
                ParameterUtils.EnsureSpecified(context, "UserGroup");
                ParameterUtils.EnsureSpecified(context, "Queryname");

                Initialize(context);

                string userGroup = context.GetInput("UserGroup");

                // The Workspace input is lowercased before comparing, so "Local" selects Mode0. An
                // empty value or "global" selects Mode1, and any other value leaves SetWorkSpace
                // uncalled.
                if (StringUtil2.IsEmpty(context.GetInput("Workspace")))
                    client.SetWorkSpace(RemoteQueryTable.Mode1);
                else if (context.GetInput("Workspace").ToLower().Equals("global"))
                    client.SetWorkSpace(RemoteQueryTable.Mode1);
                else if (context.GetInput("Workspace").ToLower().Equals("local"))
                    client.SetWorkSpace(RemoteQueryTable.Mode0);

                client.SetQueryName(context.GetInput("Queryname"));
                client.SetUserGroup(userGroup);

                // hasError is cleared on both sides of each execute call. The catch block reports
                // errorCode and errorMessage only when hasError is true when the exception reaches
                // it.
                hasError = false;

                client.ExecuteFieldListQuery();

                hasError = false;

                // A non-empty Limit is parsed and passed to SetAccessMode; for example, "50" gives
                // SetAccessMode(50). Without a Limit, -1 is passed.
                if (!StringUtil2.IsEmpty(context.GetInput("Limit")))
                    client.SetAccessMode(StringUtil2.ToInt(context.GetInput("Limit")));
                else
                    client.SetAccessMode(-1);

                // The chain of comparisons forces all five lists to the same length. For example,
                // two ParamIndex values with one ParamName value fail here before any criterion is
                // applied.
                if (context.GetInputCount("ParamIndex") != context.GetInputCount("ParamUpperLimit") ||
                    context.GetInputCount("ParamUpperLimit") != context.GetInputCount("ParamLowerLimit") ||
                    context.GetInputCount("ParamLowerLimit") != context.GetInputCount("ParamRangeOption") ||
                    context.GetInputCount("ParamLowerLimit") != context.GetInputCount("ParamName"))
                    throw SapMessages.CreateError("An error occurred while reading the selection criteria.", new object[] { });

                // Position i across the five lists forms one criterion: the selection index, its
                // upper and lower limits, and its range option.
                for (int i = 0; i < context.GetInputCount("ParamIndex"); i++)
                {
                    int ParamIndex = StringUtil2.ToInt(context.GetInputAt("ParamIndex", i));
                    string ParamUpperLimit = context.GetInputAt("ParamUpperLimit", i);
                    string ParamLowerLimit = context.GetInputAt("ParamLowerLimit", i);
                    string ParamRangeOption = context.GetInputAt("ParamRangeOption", i);

                    // The option codes EQ, NE, GT, LT, GE, LE, BT, NB, CP and NP map in that order
                    // to 0 through 9. The match is case-sensitive, and any other text keeps the
                    // starting value 0, the same as EQ.
                    int RangeOption = 0;
                    // Indexes below zero or above GetSelectionCount are rejected. The message is
                    // formatted with the ParamName input rather than the value at position i.
                    if (ParamIndex < 0 || ParamIndex > client.GetSelectionCount())
                        throw SapMessages.CreateError("The specified parameter {0} is not recognized as a valid selection criteria.", new object[] { context.GetInput("ParamName") });

                    if (ParamRangeOption.Equals("EQ"))
                        RangeOption = 0;
                    else if (ParamRangeOption.Equals("NE"))
                        RangeOption = 1;
                    else if (ParamRangeOption.Equals("GT"))
                        RangeOption = 2;
                    else if (ParamRangeOption.Equals("LT"))
                        RangeOption = 3;
                    else if (ParamRangeOption.Equals("GE"))
                        RangeOption = 4;
                    else if (ParamRangeOption.Equals("LE"))
                        RangeOption = 5;
                    else if (ParamRangeOption.Equals("BT"))
                        RangeOption = 6;
                    else if (ParamRangeOption.Equals("NB"))
                        RangeOption = 7;
                    else if (ParamRangeOption.Equals("CP"))
                        RangeOption = 8;
                    else if (ParamRangeOption.Equals("NP"))
                        RangeOption = 9;

                    // The selection is chosen first, and the TraceLog is then added to the list
                    // that IsProcessLogged returns. The upper limit is passed before the lower
                    // limit, followed by the option code and 0.
                    client.SelectIndex(ParamIndex);
                    client.IsProcessLogged().Add(new TraceLog(ParamUpperLimit, ParamLowerLimit, RangeOption, 0));
                }

                // The variant is set only when one is given, and its text first goes through
                // StringUtil2.Normalize.
                if (!StringUtil2.IsEmpty(context.GetInput("Variant")))
                {
                    client.SetVariant(StringUtil2.Normalize(context.GetInput("Variant")));
                }


                hasError = false;
                client.ExecuteQuery();
                hasError = false;

                // The row count is logged only when a tracer exists and traceLevel is at least 3.
                if (tracer != null && traceLevel >= 3)
                    tracer.Log(3, LogCategory.SourceGeneral, "Executed query " + context.GetInput("Queryname") + ", found " + client.GetCurrentRowCount() + " results.");

                // Each result row is selected with SelectRow2, and its columns are read from
                // GetIncludeTableRows. Column i is named from the client property
                // "QueryFieldsOriginalName[i]", trimmed and sanitized; for i = 2 the property read
                // is "QueryFieldsOriginalName[2]". PushRow follows the last column, so each result
                // row becomes exactly one output row.
                for (int row = 0; row < client.GetCurrentRowCount(); row++)
                {
                    client.SelectRow2(row);

                    RowValues columns = client.GetIncludeTableRows();
                    for (int i = 0; i < columns.GetCount(); i++)
                    {
                        RfcParameter column = (RfcParameter)columns.GetItem(i);
                        string value = column.GetText();
                        context.SetOutput(StringUtil2.SanitizeName(client.GetProperty("QueryFieldsOriginalName[" + i + "]").Trim()), value);
                        // Values are logged only for row 0, so at most one row's values reach the
                        // trace.
                        if (row == 0 && tracer != null && traceLevel >= 3)
                        {
                            tracer.Log(3, LogCategory.SourceGeneral, "Found result value \"" + value + "\", for SAP Query column [" + client.GetProperty("QueryFieldsOriginalName[" + i + "]").Trim() + "].");
                        }
                    }
                    context.PushRow();
                }
            }
            catch (System.Exception ex)
            {
                // An exception whose message contains NO_DATA_SELECTED is swallowed, so a query
                // with no matches ends normally with no rows. Any other exception is rethrown as a
                // SapMessages error built from errorCode and errorMessage when hasError is set and
                // RFCUrl is given; otherwise it is wrapped in an EncodingException carrying the
                // original message.
                string message = ex.Message;

                if (message.IndexOf("NO_DATA_SELECTED") == -1)
                {
                    if (hasError && !StringUtil2.IsEmpty(context.GetInput("RFCUrl")))
                        throw SapMessages.CreateError("ERROR: {0}. Message: {1}", new object[] { errorCode, errorMessage });
                    else
                        throw new EncodingException(message);
                }
            }
            finally
            {
                // Disconnect runs on every path, including after a swallowed NO_DATA_SELECTED
                // error.
                client.Disconnect();
            }
        }
    }


    /// <summary>
    /// Calls the function module named by the Function input. It loads import and changing
    /// parameters from param:* inputs and table rows from the InputTable* inputs, then returns
    /// results in one of three layouts chosen by PushType: View, FunctionModule or Iterate.
    /// </summary>
    internal class RfcFunctionCaller : SapConnectionBase, IKeyProvider2
    {
        public string GetKeyText()
        {
            string keyText = "";

            return keyText;
        }


        /// <summary>
        /// The work is done in two phases. Inside try/finally the inputs are loaded and the call is
        /// made. After the finally block has run, a second phase turns the results into rows
        /// according to pushType.
        /// </summary>
        public void ApplyKey(RequestContext context)
        {
            try
            {
                // The context is stored in a field because PushIterateResults uses it after this
                // method's local work is finished.
                callContext = context;
                ParameterUtils.EnsureSpecified(context, "Function");
                Connect(context);

                // MapRAWToVarchar is read from the connection settings and defaults to false.
                // ConvertValue reads it to decide how values with type code 4 are decoded.
                mapRawToVarchar = connection.GetBoolean("MapRAWToVarchar", false);

                // The function name goes to SetCharset, and GetExportParameters runs before the
                // import and changing parameter lists are read below.
                client.SetCharset(context.GetInput("Function"));
                client.GetExportParameters();

                client.SetConfig("Charset=" + charset);

                // Each key matching "param:*" has its first six characters removed, which is the
                // length of "param" plus one. For example, "param:matnr" gives "matnr", which is
                // compared against the lowercased name of each import parameter and each changing
                // parameter.
                string[] ImportParamArray = context.GetParameters().GetKeys("param:*");
                if (ImportParamArray != null && ImportParamArray.Length > 0)
                {
                    for (int i = 0; i < ImportParamArray.Length; i++)
                    {
                        string ParamName = ImportParamArray[i].Substring("param".Length + 1);
                        string ParamValue = context.GetInput(ImportParamArray[i]);
                        byte[] valueBytes;

                        RowValues importParameters = client.GetImportParameters();
                        for (int j = 0; j < importParameters.GetCount(); j++)
                        {
                            RfcTableField parameter = (RfcTableField)importParameters.GetItem(j);
                            if (parameter.GetName().ToLower().Equals(ParamName))
                            {
                                // When charset is empty the value is encoded with
                                // Encoding.Default; otherwise it is encoded with charset. The
                                // bytes, their length and charset are then passed to
                                // LoadBytesWithCodePage.
                                if (StringUtil2.IsEmpty(charset))
                                {
                                    valueBytes = System.Text.Encoding.Default.GetBytes(ParamValue);
                                }
                                else
                                    valueBytes = StringUtil2.GetBytes(ParamValue, charset);

                                parameter.LoadBytesWithCodePage(valueBytes, valueBytes.Length, charset);
                            }
                        }

                        // Changing parameters are matched the same way, so a name found among both
                        // the import and the changing parameters is loaded into both.
                        RowValues changingParameters = ((RfcConnection)client).GetChangingParameters();
                        for (int j = 0; j < changingParameters.GetCount(); j++)
                        {
                            RfcTableField parameter = (RfcTableField)changingParameters.GetItem(j);
                            if (parameter.GetName().ToLower().Equals(ParamName))
                            {
                                if (StringUtil2.IsEmpty(charset))
                                {
                                    valueBytes = System.Text.Encoding.Default.GetBytes(ParamValue);
                                }
                                else
                                    valueBytes = StringUtil2.GetBytes(ParamValue, charset);

                                parameter.LoadBytesWithCodePage(valueBytes, valueBytes.Length, charset);
                            }
                        }
                    }
                }

                // A single counter numbers the OutputParams entries and then the OutputHashKeys
                // entries in columnMap. For example, OutputParams "A,B" and OutputHashKeys "T.X"
                // give A→0, B→1 and T.X→2.
                int index = 0;

                // Each InputTableName value needs a matching InputTableRow value at the same
                // position, otherwise an error is raised.
                if (context.GetInputCount("InputTableName") > 0)
                {
                    if (context.GetInputCount("InputTableName") != context.GetInputCount("InputTableRow"))
                        throw SapMessages.CreateError("An equal number of input values for the table names, table columns, table values, and table rows must be specified.", new object[] { });

                    // For each table name and row pair, the first table whose name matches
                    // ignoring case is filled. Each of its columns looks for an input whose id
                    // joins table name, column name and row with bapiNameSeparator, such as ITEMS,
                    // MATNR and 0 joined in that order. Columns without such an input are left
                    // unchanged.
                    for (int i = 0; i < context.GetInputCount("InputTableName"); i++)
                    {
                        string InputTableName = context.GetInputAt("InputTableName", i);
                        int InputTableRow = StringUtil2.ToInt(context.GetInputAt("InputTableRow", i));

                        int InputTableRowSize = InputTableRow;
                        for (int j = 0; j < ((RfcConnection)client).GetTableCount(); j++)
                        {
                            client.SelectTable(j);

                            if (!StringUtil2.EqualsIgnoreCase(InputTableName, client.GetCurrentTableName()))
                                continue;

                            RowValues columns = client.GetColumns();

                            for (int k = 0; k < columns.GetCount(); k++)
                            {
                                string InputTableColumn = ((RfcParameter)columns.GetItem(k)).GetName();

                                string InputTableParamId = ParameterUtils.JoinWithSeparator(new string[] { InputTableName, InputTableColumn, "" + InputTableRow }, bapiNameSeparator);

                                if (context.GetInputCount(InputTableParamId) > 0)
                                {
                                    // When the requested row is at or beyond the current row
                                    // count, SetTableMode is called with that count plus one, and
                                    // the target becomes the new count minus one. With 2 rows and
                                    // row 5 requested, the value goes into the third row. The
                                    // target is kept for the remaining columns of this pair, so
                                    // they fill the same row.
                                    if (InputTableRowSize >= client.GetCurrentRowCount())
                                    {
                                        client.SetTableMode(client.GetCurrentRowCount() + 1);
                                        InputTableRowSize = client.GetCurrentRowCount() - 1;
                                    }
                                    client.SelectRow(InputTableRowSize);

                                    RfcParameter column = (RfcParameter)client.GetColumns().GetItem(k);
                                    column.SetString(context.GetInput(InputTableParamId));
                                }
                            }
                            break;
                        }
                    }
                }

                // outputParamNames is rebuilt on every call. When it stays empty, no export
                // parameter is filtered out in FunctionModule mode or in OnRecordData.
                outputParamNames = new ColumnList<string>();
                string[] OutputParams = new string[] { };

                // An empty OutputParams leaves pushing on with no name filter. "PushNone", in any
                // case, turns pushing off. Any other value is split into the list of parameter
                // names to output.
                pushOutputParams = true;
                if (!StringUtil2.IsEmpty(context.GetInput("OutputParams")) && !StringUtil2.EqualsIgnoreCase(context.GetInput("OutputParams"), "PushNone"))
                {
                    OutputParams = StringUtil2.SplitList(context.GetInput("OutputParams"), true);
                }
                else if (StringUtil2.EqualsIgnoreCase(context.GetInput("OutputParams"), "PushNone"))
                    pushOutputParams = false;

                if (pushOutputParams)
                {
                    foreach (string OutputParam in OutputParams)
                    {
                        outputParamNames.Add(OutputParam.ToLower());
                        columnMap.Put(OutputParam, index++);
                    }
                }

                // Table names are added to outputTables. Later filters treat an empty outputTables
                // as allowing every table.
                if (!StringUtil2.IsEmpty(context.GetInput("OutputTables")))
                {
                    string[] OutputTables = StringUtil2.SplitList(context.GetInput("OutputTables"), true);
                    foreach (string OutputTable in OutputTables)
                    {
                        outputTables.Add(OutputTable);
                    }
                }

                // OutputHashKeys take columnMap positions after the output parameters.
                // OnStructureData looks up keys of the form table plus separator plus field, and
                // OnBinaryData looks for a RESULT_TABLE key.
                if (!StringUtil2.IsEmpty(context.GetInput("OutputHashKeys")))
                {
                    string[] OutputHashKeys = StringUtil2.SplitList(context.GetInput("OutputHashKeys"), true);
                    for (int i = 0; i < OutputHashKeys.Length; i++)
                    {
                        columnMap.Put(OutputHashKeys[i], index++);
                    }
                }

                // The default is "View". Only View, FunctionModule and Iterate produce rows after
                // the call; any other PushType yields none.
                pushType = "View";
                if (!StringUtil2.IsEmpty(context.GetInput("PushType")))
                {
                    pushType = context.GetInput("PushType");
                }

                // In Iterate mode the result row is switched to iterating and given columnMap
                // before the call, because the callbacks fill values while the call is running.
                if (pushType.Equals("Iterate"))
                {
                    client.SetConfig("ParseTables=false");

                    ResultRow resultRow = context.GetResultRow();
                    resultRow.SetIterating(true);
                    resultRow.SetColumnMap(columnMap);
                }

                // inCall is true only around GetTransactionMode. Because every callback checks it,
                // data delivered outside that window, including the commit call below, is ignored.
                inCall = true;

                client.GetTransactionMode();
                inCall = false;

                // When HasClient(connection) is false and GetChangingParameters starts with
                // "BAPI_", a second call follows. The same SetCharset, GetExportParameters and
                // GetTransactionMode steps run for BAPI_TRANSACTION_COMMIT, with WAIT required to
                // be "X".
                if (!HasClient(connection) && StringUtil2.StartsWith(client.GetChangingParameters(), "BAPI_", true))
                {
                    client.SetCharset("BAPI_TRANSACTION_COMMIT");
                    client.GetExportParameters();
                    ParameterUtils.SetRequiredParameter(client, "WAIT", "X");
                    client.GetTransactionMode();
                }
            }
            catch (LogException)
            {
                if (hasError && !StringUtil2.IsEmpty(context.GetInput("RFCUrl")))
                {
                    throw SapMessages.CreateError("ERROR: {0}. Message: {1}", errorCode, errorMessage);
                }
                else
                    throw;
            }
            finally
            {
                // The output section below runs after this finally block, whether or not
                // Disconnect was called.
                if (!HasClient(connection))
                {
                    client.Disconnect();
                }
            }


            // View layout: one row per table row, carrying the table name and row number. Column#,
            // Name# and Value# are set once per column, and Name# and Value# once per export
            // parameter, before a single PushRow. Export parameters therefore repeat on every row,
            // and a function with no table rows yields no rows at all.
            if (StringHelper.AreEqual(pushType, "View"))
            {
                for (int i = 0; i < ((RfcConnection)client).GetTableCount(); i++)
                {
                    client.SelectTable(i);
                    if (outputTables.GetCount() != 0 && !outputTables.Contains(client.GetCurrentTableName()))
                        continue;

                    for (int k = 0; k < client.GetCurrentRowCount(); k++)
                    {
                        client.SelectRow(k);
                        context.SetOutput("Table", client.GetCurrentTableName());
                        context.SetOutput("Row", "" + k);

                        RowValues columns = client.GetColumns();
                        for (int j = 0; j < columns.GetCount(); j++)
                        {
                            RfcParameter column = (RfcParameter)columns.GetItem(j);

                            context.SetOutput("Column#", "" + j);
                            context.SetOutput("Name#", column.GetName());
                            context.SetOutput("Value#", ParameterUtils.ReadParameterString(column.GetData(), charset, false));
                        }

                        RowValues exportParameters = ((RfcConnection)client).GetExportParameters();
                        for (int j = 0; j < exportParameters.GetCount(); j++)
                        {
                            RfcTableField parameter = (RfcTableField)exportParameters.GetItem(j);
                            {
                                context.SetOutput("Name#", parameter.GetName());
                                context.SetOutput("Value#", parameter.GetText());
                            }
                        }
                        context.PushRow();
                    }
                }
            }
            else if (StringHelper.AreEqual(pushType, "FunctionModule"))
            {
                // FunctionModule layout: the export parameters that pass the name filter are put
                // into one row, pushed only when at least one passed. After that comes one row per
                // table row, with columns named table plus separator plus column.
                if (pushOutputParams)
                {
                    RowValues exportParameters = ((RfcConnection)client).GetExportParameters();
                    if (exportParameters.GetCount() > 0)
                    {
                        int OutDs = 0;
                        for (int j = 0; j < exportParameters.GetCount(); j++)
                        {
                            RfcTableField parameter = (RfcTableField)exportParameters.GetItem(j);
                            {
                                if (outputParamNames.GetCount() == 0 || outputParamNames.Contains(parameter.GetName().ToLower()))
                                {
                                    context.SetOutput("Name#", parameter.GetName());
                                    context.SetOutput("Value#", parameter.GetText());

                                    OutDs++;
                                }
                            }
                        }

                        if (OutDs > 0)
                            context.PushRow();
                    }
                }

                for (int i = 0; i < ((RfcConnection)client).GetTableCount(); i++)
                {
                    client.SelectTable(i);
                    if (outputTables.GetCount() != 0 && !outputTables.Contains(client.GetCurrentTableName()))
                        continue;

                    for (int k = 0; k < client.GetCurrentRowCount(); k++)
                    {
                        client.SelectRow(k);

                        RowValues columns = client.GetColumns();
                        for (int j = 0; j < columns.GetCount(); j++)
                        {
                            RfcParameter column = (RfcParameter)columns.GetItem(j);

                            context.SetOutput(ParameterUtils.JoinWithSeparator(new string[] { client.GetCurrentTableName(), column.GetName() }, bapiNameSeparator), ParameterUtils.ReadParameterString(column.GetData(), charset, whitespaceToNull));
                        }
                        context.PushRow();
                    }
                }
            }
            else if (StringHelper.AreEqual(pushType, "Iterate"))
            {
                // An error captured by a callback during the call is raised here, after cleanup
                // and before any row is pushed.
                if (pendingError != null)
                    throw pendingError;

                PushIterateResults();
            }
        }

        /// <summary>
        /// Stores a scalar value received during the call, but only in Iterate mode with pushing
        /// on. The field must pass the lowercased name filter and appear in columnMap under its
        /// name as received. recordValues is sized to columnMap's count on first use, and the value
        /// goes to that field's position. A LogException is kept in pendingError, after which all
        /// later callbacks do nothing.
        /// </summary>
        protected internal override void OnRecordData(string fieldName, int dataType, byte[] value)
        {
            if (pendingError == null && pushType.Equals("Iterate") && pushOutputParams && inCall)
            {
                try
                {
                    if ((outputParamNames.GetCount() == 0 || outputParamNames.Contains(fieldName.ToLower())) && columnMap.ContainsKey(fieldName))
                    {
                        if (!recordValues.IsInitialized())
                            recordValues.Initialize(columnMap.GetCount());

                        recordValues.SetAt(ConvertValue(value, dataType), columnMap.GetValue(fieldName));
                    }
                }
                catch (LogException ex)
                {
                    pendingError = ex;
                }
            }
        }

        /// <summary>
        /// Stores a structure or table field received during the call. It is keyed by table name
        /// joined to field name with bapiNameSeparator and filtered by outputTables, but not by
        /// pushOutputParams. The value goes into the current result-table row while inResultTable
        /// is set, and into recordValues otherwise.
        /// </summary>
        protected internal override void OnStructureData(string tableName, string tableFieldName, int dataType, byte[] value)
        {
            if (pendingError == null && pushType.Equals("Iterate") && inCall)
            {
                try
                {
                    string FieldNameF = ParameterUtils.JoinWithSeparator(new string[] { tableName, tableFieldName }, bapiNameSeparator);

                    if ((outputTables.GetCount() == 0 || outputTables.Contains(tableName)) && columnMap.ContainsKey(FieldNameF))
                    {
                        int columnIndex = columnMap.GetValue(FieldNameF);
                        string text = ConvertValue(value, dataType);

                        if (inResultTable)
                        {
                            tableRow.SetAt(text, columnIndex);
                        }
                        else
                        {
                            if (!recordValues.IsInitialized())
                                recordValues.Initialize(columnMap.GetCount());

                            recordValues.SetAt(text, columnIndex);
                        }
                    }
                }
                catch (LogException ex)
                {
                    pendingError = ex;
                }
            }
        }

        /// <summary>
        /// Opens a new result-table row when columnMap has a RESULT_TABLE key and the table is
        /// allowed. The row is sized to columnMap, holds the table name at the RESULT_TABLE
        /// position, and is added to tableRows at once; later OnStructureData calls fill it through
        /// tableRow. Otherwise inResultTable is cleared, so following structure values go to
        /// recordValues. Unlike the other callbacks, this one does not check pushType.
        /// </summary>
        protected internal override void OnBinaryData(string tableName, byte[] tableInfo)
        {
            if (inCall)
            {
                if (columnMap.ContainsKey("RESULT_TABLE") && (outputTables.GetCount() == 0 || outputTables.Contains(tableName)))
                {
                    inResultTable = true;
                    tableRow = new ColumnList<string>(columnMap.GetCount());
                    tableRow.Initialize(columnMap.GetCount());
                    tableRow.SetAt(tableName, columnMap.GetValue("RESULT_TABLE"));
                    tableRows.Add(tableRow);
                }
                else
                    inResultTable = false;
            }
        }




        /// <summary>
        /// Holds the first LogException raised inside a callback, because callbacks cannot throw
        /// into the call itself; ApplyKey raises it in Iterate mode.
        /// </summary>
        LogException pendingError = null;
        ColumnList<string> outputParamNames = new ColumnList<string>();
        ResultList<string> outputTables = new ResultList<string>();
        RequestContext callContext;
        bool pushOutputParams = true;
        /// <summary>
        /// Limits the callbacks to data that arrives during the main function call.
        /// </summary>
        bool inCall = false;
        string pushType = "View";

        bool mapRawToVarchar = false;
        /// <summary>
        /// Maps output names to column positions, and is shared by recordValues, every tableRow and
        /// the result row. It is created once per instance, and ApplyKey adds to it without
        /// clearing it.
        /// </summary>
        PropertyDictionary<string, int> columnMap = new PropertyDictionary<string, int>();
        /// <summary>
        /// The single row of scalar and non-table structure values, filled by position from
        /// columnMap.
        /// </summary>
        ColumnList<string> recordValues = new ColumnList<string>();
        ColumnList<string> tableRow = null;
        bool inResultTable = false;
        /// <summary>
        /// Completed and in-progress result-table rows, in the order OnBinaryData opened them.
        /// </summary>
        ResultList<ColumnList<string>> tableRows = new ResultList<ColumnList<string>>();

        /// <summary>
        /// Pushes at most one row from recordValues, when it holds any values, and then one row per
        /// tableRows entry, all laid out by columnMap. For example, with A→0, RESULT_TABLE→1 and
        /// T.X→2, scalar A fills position 0 of the first row, and each T block adds a row holding
        /// "T" at 1 and its X value at 2.
        /// </summary>
        private void PushIterateResults()
        {
            ResultRow resultRow = callContext.GetResultRow();
            resultRow.SetIterating(true);
            if (recordValues.GetCount() > 0)
            {
                resultRow.SetColumnMap(columnMap);
                resultRow.SetValues(recordValues);
                callContext.PushRow();
            }

            using (RowEnumerator<ColumnList<string>> rows = tableRows.CreateEnumerator())
            {
                while (rows.MoveNext())
                {
                    ColumnList<string> values = rows.Current;

                    resultRow.SetColumnMap(columnMap);
                    resultRow.SetValues(values);
                    callContext.PushRow();
                }
            }
        }

        /// <summary>
        /// Values with type code 30, and with type code 4 when mapRawToVarchar is false, are
        /// decoded with BytesToString. All other values go through ReadParameterString with charset
        /// and whitespaceToNull.
        /// </summary>
        private string ConvertValue(byte[] value, int dataType)
        {
            string text;
            if ((dataType == 4 && !mapRawToVarchar) || (dataType == 30)) //Character
            {
                text = StringUtil2.BytesToString(value);
            }
            else
                text = ParameterUtils.ReadParameterString(value, charset, whitespaceToNull);

            return text;
        }
    }





    /// <summary>
    /// Describes the parameters of the function module named by the Function input: its import and
    /// export parameters, and one pushed row per table column.
    /// </summary>
    internal class FunctionSignatureReader : SapConnectionBase, IKeyProvider2
    {
        public string GetKeyText()
        {
            string keyText = "";

            return keyText;
        }

        /// <summary>
        /// Loading happens inside try/finally with the same error handling as RfcFunctionCaller.
        /// The description is built afterwards from the client's parameter and table lists.
        /// </summary>
        public void ApplyKey(RequestContext context)
        {
            try
            {
                Connect(context);

                client.SetCharset(context.GetInput("Function"));
                client.GetExportParameters();
            }
            catch (LogException)
            {
                if (hasError && !StringUtil2.IsEmpty(context.GetInput("RFCUrl")))
                {
                    throw SapMessages.CreateError("ERROR: {0}. Message: {1}", errorCode, errorMessage);
                }
                else
                    throw;
            }
            finally
            {
                if (!HasClient(connection))
                {
                    client.Disconnect();
                }
            }

            // When usesapclient is true, the method returns after loading, without any output; the
            // default is false.
            if (StringUtil2.ToBool(context.GetInput("usesapclient"), false))
                return;

            // Collects the names of import parameters whose type name, derived from GetSize, is
            // Table or Structure. Tables named here are labelled REQUESTCOLUMN, and all others
            // RESPONSECOLUMN.
            RowValues request = new RowValues();

            RowValues importParameters = client.GetImportParameters();
            for (int i = 0; i < importParameters.GetCount(); i++)
            {
                RfcTableField parameter = (RfcTableField)importParameters.GetItem(i);
                string ParameterName = parameter.GetName();
                context.SetOutput("ParamType", "REQUEST");
                context.SetOutput("ParamName", ParameterName);
                context.SetOutput("ParamDataType", "" + parameter.GetSize());
                context.SetOutput("ColLength", "" + parameter.GetLevel());
                context.SetOutput("IsOptional", StringUtil2.BoolToString(parameter.IsEnabled()));

                string _type = ParameterUtils.GetDataTypeName(parameter.GetSize());
                if (_type.Equals("Table") || _type.Equals("Structure"))
                {
                    request.Add(ParameterName);
                }

                // Each import parameter name is registered on the context with a null value;
                // export parameter names are registered the same way below.
                context.AddParameter(ParameterName, null);
            }

            RowValues exportParameters = ((RfcConnection)client).GetExportParameters();
            for (int i = 0; i < exportParameters.GetCount(); i++)
            {
                RfcTableField parameter = (RfcTableField)exportParameters.GetItem(i);
                string ParameterName = parameter.GetName();
                context.SetOutput("ParamType", "RESPONSE");
                context.SetOutput("ParamName", ParameterName);
                context.SetOutput("ParamDataType", "" + parameter.GetSize());
                context.SetOutput("ColLength", "" + parameter.GetLevel());
                context.AddParameter(ParameterName, null);
            }

            for (int i = 0; i < ((RfcConnection)client).GetTableCount(); i++)
            {
                client.SelectTable(i);

                string TableName = client.GetCurrentTableName();
                RowValues columns = client.GetColumns();
                // The table object is cast to TableParameterBuilder so that GetKeepNulls can
                // supply IsOptional for every column of this table.
                TableParameterBuilder table = (TableParameterBuilder)client.GetTable(i);

                for (int k = 0; k < columns.GetCount(); k++)
                {
                    RfcParameter column = (RfcParameter)columns.GetItem(k);
                    string ColumnName = column.GetName();
                    int DataType = column.GetTypeCode();
                    int ColumnSize = column.GetMaxLength();

                    context.SetOutput("TableName", TableName);
                    context.SetOutput("ParamType", request.Contains(TableName) ? "REQUESTCOLUMN" : "RESPONSECOLUMN");
                    context.SetOutput("ParamName", ColumnName);
                    context.SetOutput("ParamDataType", "" + DataType);
                    context.SetOutput("ColType", ParameterUtils.GetDataTypeName(DataType));
                    context.SetOutput("ColLength", "" + ColumnSize);
                    context.SetOutput("IsOptional", StringUtil2.BoolToString(table.GetKeepNulls()));
                    context.PushRow();
                }
            }
        }
    
        /// <summary>
        /// Exposes the client this reader loaded, so callers can inspect the function after
        /// ApplyKey.
        /// </summary>
        public RfcSoapConnection GetFunction()
        {
            RfcSoapConnection function = client;
            return function;
        }

    }

    /// <summary>
    /// Calls DDIF_FIELDINFO_GET once for each non-empty name in the Tables input list, and outputs
    /// one row per DFIES_TAB row, with column number, name and value, tagged with the table name.
    /// </summary>
    internal class FieldInfoReader : SapConnectionBase, IKeyProvider2
    {
        public string GetKeyText()
        {
            string keyText = "";

            return keyText;
        }

        public void ApplyKey(RequestContext context)
        {
            string TableName = "";

            try
            {
                Connect(context);

                client.SetCharset("DDIF_FIELDINFO_GET");
                client.GetExportParameters();

                // The positions of ALL_TYPES and TABNAME are found by exact name match. TABNAME is
                // required and raises an error when absent; ALL_TYPES is set to "T" only when
                // present.
                int INDEX_ALL_TYPES = -1;
                int INDEX_TABNAME = -1;

                RowValues importParameters = client.GetImportParameters();
                for (int i = 0; i < importParameters.GetCount(); i++)
                {
                    RfcTableField parameter = (RfcTableField)importParameters.GetItem(i);

                    if ("ALL_TYPES".Equals(parameter.GetName()))
                        INDEX_ALL_TYPES = i;
                    else if ("TABNAME".Equals(parameter.GetName()))
                        INDEX_TABNAME = i;
                }

                if (INDEX_TABNAME == -1)
                    throw SapMessages.CreateError("Unable to find the parameter {0} on function module {1}.", new object[] { "TABNAME", "DDIF_FIELDINFO_GET" });

                // Empty table names are skipped. For each remaining name the parameters are set,
                // GetTransactionMode runs, and only the table named DFIES_TAB is read.
                for (int i = 0; i < context.GetInputCount("Tables"); i++)
                {
                    TableName = context.GetInputAt("Tables", i);
                    if (!StringUtil2.IsEmpty(TableName))
                    {
                        if (INDEX_ALL_TYPES != -1)
                            ((RfcTableField)importParameters.GetItem(INDEX_ALL_TYPES)).SetContent("T");

                        ((RfcTableField)importParameters.GetItem(INDEX_TABNAME)).SetContent(TableName);

                        client.GetTransactionMode();
                        for (int j = 0; j < ((RfcConnection)client).GetTableCount(); j++)
                        {
                            client.SelectTable(j);

                            if (!"DFIES_TAB".Equals(client.GetCurrentTableName()))
                                continue;

                            for (int k = 0; k < client.GetCurrentRowCount(); k++)
                            {
                                client.SelectRow(k);

                                context.SetOutput("Row", "" + k);

                                RowValues columns = client.GetColumns();
                                for (int l = 0; l < columns.GetCount(); l++)
                                {
                                    RfcParameter column = (RfcParameter)columns.GetItem(l);

                                    context.SetOutput("Column#", "" + l);
                                    context.SetOutput("Name#", column.GetName());
                                    // With a charset the bytes are decoded through GetString;
                                    // without one, DecodeBytes is used.
                                    if (!StringUtil2.IsEmpty(charset))
                                        context.SetOutput("Value#", StringUtil2.GetString(column.GetData(), charset));
                                    else
                                        context.SetOutput("Value#", StringUtil2.DecodeBytes(column.GetData()));
                                }

                                // The table name is echoed on every row so that rows from
                                // different input tables can be told apart.
                                context.SetOutput("Tables", TableName);
                                context.PushRow();
                            }
                        }
                    }
                }
            }
            catch (LogException)
            {
                // Only LogException is converted here; other exceptions pass through unchanged.
                if (hasError && !StringUtil2.IsEmpty(context.GetInput("RFCUrl")))
                {
                    throw SapMessages.CreateError("ERROR: {0}. Message: {1}", errorCode, errorMessage);
                }
                else
                    throw;
            }
            finally
            {
                if (!HasClient(connection))
                {
                    client.Disconnect();
                }
            }
        }    
    }

    /// <summary>
    /// Lists the fields of the query named by the Query input. Output fields come from
    /// GetParseTables, and selection criteria are then merged in: a criterion matching an output
    /// field by name marks that field as an input, and any other criterion is added as an input
    /// field.
    /// </summary>
    internal class QueryFieldReader : SapTypedConnection, IKeyProvider2
    {
        public string GetKeyText()
        {
            string keyText = "";

            return keyText;
        }

        public void ApplyKey(RequestContext context)
        {
            try
            {
                ParameterUtils.EnsureSpecified(context, "UserGroup");
                ParameterUtils.EnsureSpecified(context, "Query");

                Initialize(context);

                string userGroup = context.GetInput("UserGroup");

                if (StringUtil2.IsEmpty(context.GetInput("Workspace")))
                    client.SetWorkSpace(RemoteQueryTable.Mode1);
                else if (context.GetInput("Workspace").ToLower().Equals("global"))
                    client.SetWorkSpace(RemoteQueryTable.Mode1);
                else if (context.GetInput("Workspace").ToLower().Equals("local"))
                    client.SetWorkSpace(RemoteQueryTable.Mode0);

                client.SetQueryName(context.GetInput("Query"));
                client.SetUserGroup(userGroup);

                // The field list is loaded, but ExecuteQuery is not run.
                client.ExecuteFieldListQuery();

                ColumnList<FieldDescriptor> fields = new ColumnList<FieldDescriptor>();

                // Maps each output field's trimmed name to its position in fields, so selection
                // criteria can find the field they belong to.
                KeyIndexMap fieldIndexes = new KeyIndexMap();

                RowValues QueryFields1 = client.GetParseTables();

                // Each output field starts with FieldClass "output" and an empty InputIndex. Its
                // type name comes from GetDataTypeName2 applied to the type code.
                for (int i = 0; i < QueryFields1.GetCount(); i++)
                {
                    global::FieldDescriptor QueryFieldsObj = (global::FieldDescriptor)QueryFields1.GetItem(i);

                    string QueryFieldsType = GetDataTypeName2(QueryFieldsObj.GetTypeCode());

                    FieldDescriptor field = new FieldDescriptor();
                    field.Name = QueryFieldsObj.GetName().Trim();
                    field.FieldType = QueryFieldsType;
                    field.Description = QueryFieldsObj.GetDescription().Trim();
                    field.Decimals = QueryFieldsObj.GetDecimals();
                    field.InputIndex = "";
                    field.Length = QueryFieldsObj.GetLength();
                    field.FieldClass = "output";

                    fieldIndexes.Put(field.Name, i);

                    fields.Add(field);
                }

                // Each selection is chosen with SelectIndex, and its trimmed GetCurrentTableName
                // value is looked up among the output field names.
                for (int i = 0; i < client.GetSelectionCount(); i++)
                {
                    FieldDescriptor field = new FieldDescriptor();

                    client.SelectIndex(i);

                    if (fieldIndexes.ContainsKey(client.GetCurrentTableName().Trim()))
                    {
                        // The stored position is turned into text and parsed back to an int before
                        // the field is fetched.
                        int FieldIndex = StringUtil2.ToInt("" + fieldIndexes.Get(client.GetCurrentTableName().Trim()));
                        field = fields.GetAt(FieldIndex);
                        // A matched field keeps FieldClass "output" and gets its InputIndex from
                        // GetCharset. GetSystemInfo fills its Description only when the
                        // description is empty.
                        field.InputIndex = "" + client.GetCharset();

                        if (!StringUtil2.IsEmpty(client.GetSystemInfo()))
                            if (StringUtil2.IsEmpty(field.Description))
                                field.Description = client.GetSystemInfo();
                    }
                    else
                    {
                        // An unmatched selection becomes a new field with FieldClass "input". It
                        // is appended after all output fields, so input-only fields always come
                        // last.
                        string FieldType = GetDataTypeName2(client.GetColumns());
                        field.Name = client.GetCurrentTableName().Trim();
                        field.ApiName = client.GetCount().Trim();
                        field.Description = client.GetSystemInfo().Trim();
                        field.FieldType = FieldType;
                        field.InputIndex = "" + client.GetCharset();
                        field.Length = client.GetSelectionLength();
                        field.FieldClass = "input";

                        fields.Add(field);
                    }
                }

                // One row is pushed per field, and fields with an empty name are skipped.
                for (int i = 0; i < fields.GetCount(); i++)
                {
                    FieldDescriptor field = fields.GetAt(i);
                    if (!StringUtil2.IsEmpty(field.Name))
                    {
                        context.SetOutput("FieldClass", field.FieldClass);
                        context.SetOutput("FieldName", field.Name);
                        context.SetOutput("FieldApiName", field.ApiName);
                        context.SetOutput("FieldDescription", field.Description);
                        context.SetOutput("FieldType", field.FieldType);
                        context.SetOutput("FieldInputIndex", field.InputIndex);
                        context.SetOutput("FieldDecimals", "" + field.Decimals);
                        context.SetOutput("FieldLength", "" + field.Length);
                        context.PushRow();
                    }
                }
            }
            catch (System.Exception ex)
            {
                string message = ex.Message;

                if (hasError && !StringUtil2.IsEmpty(context.GetInput("RFCUrl")))
                    throw SapMessages.CreateError("ERROR: {0}. Message: {1}", errorCode, errorMessage);
                else
                    throw new EncodingException(message);
            }
            finally
            {
                // Disconnect runs on every path.
                client.Disconnect();
            }
        }

        /// <summary>
        /// A mutable holder for one output row. Unset fields keep their defaults, so they come out
        /// as "" for text and "0" for Length and Decimals.
        /// </summary>
        internal sealed class FieldDescriptor
        {
            public string FieldType = "";
            public string Description = "";
            public string ApiName = "";
            public string Name = "";
            public string FieldClass = "";
            public string InputIndex = "";
            public int Length = 0;
            public int Decimals = 0;
        }
    }
}
