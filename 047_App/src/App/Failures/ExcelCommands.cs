/*
 * Implements the commands a host dispatches by operation key: row update, append and delete,
 * column and table listing, select, and connection testing, plus the registry, value parsing and
 * ADO.NET factory that support them. Each command's SetPlace stores the CommandContext as Host,
 * builds a fresh settings record through ApplyConnectionSettings, fills it from request parameters
 * and the parsed query, and hands it to a lower-level operation through Execute or Run. Commands
 * that implement IRecordHandler pass themselves to Execute, so each produced record comes back
 * through HandleRecord, where it is collected or turned into an output row with PushOutput.
 * ProviderRegistry's static constructor sets the default options these commands read.
 */
using System;
using System.Data.Common;
using System.IO;

namespace App.Failures
{
    /// <summary>
    /// Runs one row operation (UpdateRow, AppendRow or DeleteRow) named by the "operation"
    /// parameter, either from the literal values in the statement or from rows held in a temp
    /// table, and reports the affected row ids.
    /// </summary>
    internal class ExecuteOperationCommand : ExcelOperation, IPlaceInfo, IRecordHandler
    {
        /// <summary>
        /// Operation name from the request, saved in SetPlace and passed on to the execute path
        /// that is chosen.
        /// </summary>
        private string operation;
        /// <summary>
        /// Entry point. Host must be assigned before either execute path runs, because both read
        /// inputs and outputs through this.Host.
        /// </summary>
        public void SetPlace(CommandContext context)
        {
            this.operation = context.GetParameter("operation");
            // A null or empty parameter both count as missing, so "" fails here with
            // ExecuteOperationException before any settings are built.
            bool hasOperation = (this.operation != null) && (this.operation.Length > 0);
            if (!hasOperation)
            {
                throw ExceptionFactory.Create("ExecuteOperationException", "The operation to execute was not specified.");
            }
            this.Host = context;
            ConfigProvider settings = RecordFactory.Create();
            this.ApplyConnectionSettings(settings);
            // With no parsed query there is no statement to inspect, so the direct path is taken.
            bool usesTempTable = (this.Query != null) && QueryHelper.UsesTempTable(this.Query.GetStatement());
            if (usesTempTable)
            {
                this.ExecuteFromTempTable(this.Host, this.operation, settings);
            }
            else
            {
                this.ExecuteDirect(this.Host, this.operation, settings);
            }
            // CloseFile is read after the operation has run, so closing the workbook never
            // precedes the write; a missing value falls back to false.
            bool closeFile = StringUtil2.ToBool(settings.Get("CloseFile"), false);
            if (closeFile)
            {
                this.Host.Execute(new CloseWorkbookOperation(), settings, new SuccessResult());
            }
        }

        /// <summary>
        /// Returns an empty place name.
        /// </summary>
        public string GetPlaceName()
        {
            string name = "";
            return name;
        }

        /// <summary>
        /// Receives each record the delegated operation produces; the execute paths read the
        /// collected list once Execute returns.
        /// </summary>
        public void HandleRecord(ConfigProvider record)
        {
            this.results.Add(record);
        }

        /// <summary>
        /// Copies only the RowId column and the "rows@next" paging value from the request into the
        /// operation settings; every other input is ignored.
        /// </summary>
        private void CopyRequestParameters(ConfigProvider target)
        {
            ConfigProvider inputs = this.Host.GetInputs();
            string[] names = inputs.GetNames();
            for (int i = 0; i < names.Length; i++)
            {
                // Routing parameters used to select this command are skipped first; since they
                // match neither name below, removing this check leaves the copied values
                // unchanged.
                bool isOwnParameter = PathUtil.Matches(names[i], "table") || PathUtil.Matches(names[i], "@x-http-method") || PathUtil.Matches(names[i], "operation");
                if (isOwnParameter)
                {
                    continue;
                }
                if (PathUtil.Matches(names[i], ExcelOperation.RowIdColumnName))
                {
                    target.Set(ExcelOperation.RowIdColumnName, inputs.Get(names[i]));
                }
                else if (PathUtil.Matches(names[i], "rows@next"))
                {
                    target.Set("rows@next", inputs.Get(names[i]));
                }
            }
        }

        /// <summary>
        /// 获取指定列的信息
        /// </summary>
        /// <param name="target">参数</param>
        /// <param name="includeValues">是否返回Value属性</param>
        private void AddColumnValues(ConfigProvider target, bool includeValues)
        {
            // Walks the statement's columns, matches each against the sheet's columns by name, and
            // appends one cell/dataType/value entry per kept column; includeValues is true only on
            // the append path, which also gets the RowId and last-column handling.
            try
            {
                Node statement = this.Query.GetStatement();
                Expr table = statement.GetTable();
                string catalog = table.GetCatalog();
                string schema = table.GetSchema();
                string tableName = table.GetName();
                // The sheet's real column list comes from the connection, using the catalog,
                // schema and table name of the statement's target table.
                IndexList sheetColumns = QueryHelper.GetColumns(this.Connection, catalog, schema, tableName);
                // 获取工作表所有的列
                ExpressionList<ColumnExpression> columns = statement.GetColumns();
                // 开启内部名称
                bool useInternalNames = ProviderRegistry.defaultSettings.GetBool(ProviderOption.UseInternalColumnNames);
                // 是否返回标题行列名
                bool returnHeader = this.Connection.GetBool("Header", true);

                int sheetColumnCount = sheetColumns.Count();
                bool found = false;
                bool lastColumnUsed = false;
                // The sheet's last column is tracked so that an append which does not mention it
                // can still write it, as done after the loop.
                ColumnInfo lastColumn = sheetColumns.Get(sheetColumnCount - 1);
                for (int i = 0; i < columns.Count(); i++)
                {
                    ColumnExpression column = columns.Get(i);
                    string cellName = column.GetName();
                    // Defaults for a column with no sheet match: the null-cell marker as value and
                    // data type 16.
                    string value = CellValues.Null.ToString();
                    int dataType = 16;
                    // Reset per statement column, so a match for one column never carries into the
                    // next.
                    found = false;
                    for (int j = 0; j < sheetColumnCount; j++)
                    {
                        ColumnInfo sheetColumn = sheetColumns.Get(j);
                        // Matching ignores case and stops at the first sheet column with that
                        // name.
                        bool matches = StringUtil2.EqualsIgnoreCase(cellName, sheetColumn.GetName());
                        if (matches)
                        {
                            found = true;
                            if (useInternalNames)
                            {
                                // From here on cellName may be the internal name, which is why the
                                // last-column test below checks both forms.
                                cellName = sheetColumn.GetProperty("internalcolumnname");
                            }
                            // Pseudo columns keep the default data type even when their name
                            // matches.
                            if (sheetColumn != null && !sheetColumn.IsPseudoColumn())
                            {
                                dataType = sheetColumn.GetDataType();
                            }
                            break;
                        }
                    }
                    // Columns with a value expression are evaluated with no row context; those
                    // without keep the null-cell marker.
                    bool hasNoValue = column.HasNoValue();
                    if (!hasNoValue)
                    {
                        value = column.GetValue().Evaluate(null);
                    }
                    bool isLastColumn = StringUtil2.EqualsIgnoreCase(cellName, lastColumn.GetName()) || StringUtil2.EqualsIgnoreCase(cellName, lastColumn.GetProperty("internalcolumnname"));
                    if (isLastColumn)
                    {
                        lastColumnUsed = true;
                    }
                    // On append, a non-null value for a column named "RowId" becomes the fixed
                    // RowId attribute rather than a cell to write.
                    bool isRowId = includeValues && StringUtil2.EqualsIgnoreCase("RowId", cellName) && value != null;
                    if (isRowId)
                    {
                        // RowId的列以固定属性返回Value属性的值
                        target.Set(ExcelOperation.RowIdColumnName, value);
                    } else {
                        // Unmatched columns are dropped unless this is an append and Header is
                        // false. Example: append with Header=false and an unknown column "X" gives
                        // skip = !false || ... = false && ..., so X is written with data type 16;
                        // with Header=true it is skipped.
                        bool skip = !found && (!includeValues || returnHeader);
                        if (!skip)
                        {
                            // Setting a name ending in "#" adds a new entry each call, so cell,
                            // dataType and value stay parallel lists with one index per kept
                            // column.
                            target.Set("cell#", cellName);
                            target.Set("dataType#", dataType + "");
                            target.Set("value#", value);
                        }
                    }
                }

                // When an append did not touch the sheet's last column, that column is written
                // with a null value. The update and delete paths never add this entry.
                bool addLastColumn = includeValues && !lastColumnUsed;
                if (addLastColumn)
                {
                    string lastCellName = lastColumn.GetName();
                    if (useInternalNames)
                    {
                        lastCellName = lastColumn.GetProperty("internalcolumnname");
                    }
                    int lastDataType = lastColumn.GetDataType();
                    target.Set("cell#", lastCellName);
                    target.Set("dataType#", lastDataType + "");
                    target.Set("value#", CellValues.Null.ToString());
                }
                // A RowId comparison in the WHERE clause supplies the target row for update and
                // delete, and overrides any RowId copied earlier from the request.
                SqlExpression rowIdCondition = QueryHelper.FindCondition(statement.GetCondition(), ExcelOperation.RowIdColumnName, false);
                if (rowIdCondition != null)
                {
                    target.Set(ExcelOperation.RowIdColumnName, rowIdCondition.GetOperand().Evaluate(null));
                }
            } catch (Exception e) {
                // Any failure while reading columns, including a failed evaluation, is rethrown as
                // one ExcelException that keeps the cause.
                throw new QueryWrapperException("ExcelException", "The retrieving columns operation failed.", e);
            }
        }

        /// <summary>
        /// Temp-table counterpart of AddColumnValues: adds cell, columnname and dataType entries
        /// for each statement column found in the table, with no values; AddRowValues fills those
        /// in afterwards.
        /// </summary>
        private void AddColumns(ConfigProvider target, NativeCommand command)
        {
            try
            {
                ExpressionList<ColumnExpression> columns = command.GetStatement().GetColumns();
                ColumnInfo[] tableColumns = QueryHelper.GetTableColumns((IBaseContext)this.Connection, command.GetStatement().GetTableName());
                // If the table's columns cannot be resolved nothing is added and the operation
                // runs with no column entries.
                if (tableColumns == null)
                {
                    return;
                }
                bool useInternalNames = ProviderRegistry.defaultSettings.GetBool(ProviderOption.UseInternalColumnNames);
                for (int i = 0; i < columns.Count(); i++)
                {
                    ColumnExpression column = columns.Get(i);
                    for (int j = 0; j < tableColumns.Length; j++)
                    {
                        ColumnInfo info = tableColumns[j];
                        // Statement columns that match no non-pseudo table column add no entries
                        // at all.
                        bool matches = StringUtil2.EqualsIgnoreCase(column.GetName(), info.GetName()) && !info.IsPseudoColumn();
                        if (matches)
                        {
                            string cellName = null;
                            if (useInternalNames)
                            {
                                cellName = info.GetProperty("internalcolumnname");
                            }
                            // An empty or missing internal name falls back to the display name, so
                            // a cell entry is never blank.
                            bool noCellName = StringUtil2.IsNullOrEmpty(cellName);
                            if (noCellName)
                            {
                                cellName = info.GetName();
                            }
                            target.Set("cell#", cellName);
                            // The display name is stored separately because AddRowValues uses it
                            // to look up each row's values.
                            target.Set("columnname#", info.GetName());
                            int dataType = info.GetDataType();
                            target.Set("dataType#", dataType + "");
                            break;
                        }
                    }
                }
            } catch (Exception e) {
                throw new QueryWrapperException("ExcelException", "The retrieving columns operation failed.", e);
            }
        }

        /// <summary>
        /// Adds one value list per temp-table row, aligned by index with the columnname entries
        /// from AddColumns, plus that row's RowId and the name of its value list.
        /// </summary>
        private void AddRowValues(ConfigProvider target, ConfigProvider[] rows)
        {
            if (rows != null)
            {
                // The column count comes from the entries AddColumns appended, so AddColumns must
                // run first or no values are written.
                int columnCount = target.GetCount("columnname");
                for (int i = 0; i < rows.Length; i++)
                {
                    // The first row uses "value" and later rows use "value1", "value2", and so on;
                    // three rows produce value, value1 and value2.
                    string valueName = "value" + (i == 0 ? "" : i + "");
                    for (int j = 0; j < columnCount; j++)
                    {
                        string columnName = target.GetAt("columnname", j);
                        string value = rows[i].Get(columnName);
                        // A column missing from a row is written as an empty string, keeping every
                        // value list the same length as the column list.
                        target.SetAt(valueName, (value == null) ? "" : value, j);
                    }
                    target.Set("RowId#", rows[i].Get(ExcelOperation.RowIdColumnName));
                    // RowValueAttr tells the operation which value list belongs to the RowId added
                    // on the line above.
                    target.Set("RowValueAttr#", valueName);
                }
            }
        }

        /// <summary>
        /// Runs a single-row operation from the statement's literal values, then pushes the
        /// affected-row count and, if a record came back, its RowId as a second output row.
        /// </summary>
        private void ExecuteDirect(CommandContext context, string operationName, ConfigProvider settings)
        {
            CopyRequestParameters(settings);
            if (PathUtil.Matches(operationName, "UpdateRow"))
            {
                // Update and delete pass false, so unmatched columns are dropped and no
                // last-column entry is added.
                AddColumnValues(settings, false);
                context.Execute(new UpdateRowOperation(), settings, this);
            }
            else if (PathUtil.Matches(operationName, "AppendRow"))
            {
                AddColumnValues(settings, true);
                // useFastInsert is a connection setting, defaulting to false, that picks
                // FastInsertCommand instead of InsertRowOperation.
                bool useFastInsert = this.Connection.GetBool("useFastInsert", false);
                if (useFastInsert)
                {
                    context.Execute(new FastInsertCommand(), settings, this);
                }
                else
                {
                    context.Execute(new InsertRowOperation(), settings, this);
                }
            }
            else if (PathUtil.Matches(operationName, "DeleteRow"))
            {
                AddColumnValues(settings, false);
                // Delete always targets exactly one row on this path.
                settings.Set("count", "1");
                context.Execute(new DeleteRowOperation(), settings, this);
            }
            else
            {
                var code = "ExcecuteOperationException";
                var message = "The operation [{0}] is not supported.";
                object[] args = new object[1];
                args[0] = operationName;
                throw ExceptionFactory.Create(code, message, args);
            }
            // The count is capped: no records gives "0", and one or more gives "1".
            context.SetOutput("@affectedrows", this.results.Size() < 1 ? "0" : "1");
            context.PushOutput();
            if (this.results.Size() > 0)
            {
                // Only the first collected record's RowId is reported.
                context.SetOutput(ExcelOperation.RowIdColumnName, ((ConfigProvider)this.results.Get(0)).Get(ExcelOperation.RowIdColumnName));
                context.PushOutput();
            }
        }

        /// <summary>
        /// Applies the operation to every row stored in the temp table named by the statement,
        /// commits the store, then writes one LastResultInfo record per row describing the outcome.
        /// </summary>
        private void ExecuteFromTempTable(CommandContext context, string operationName, ConfigProvider settings)
        {
            string tempTableName = QueryHelper.GetTempTableName(this.Query.GetStatement());
            ITempTableStore store = this.Connection.GetTempTables();
            ConfigProvider[] rows;
            try
            {
                rows = store.Read(tempTableName);
            } catch (Exception ex) {
                // A failed read is rethrown with only the original message.
                throw new QueryWrapperException("ExecuteOperation", StringUtil2.GetMessage(ex));
            }
            bool noRows = rows == null || rows.Length == 0;
            // With no rows the method returns before running any operation, committing or writing
            // result info, so the caller gets no output at all.
            if (noRows)
            {
                return;
            }
            if (PathUtil.Matches(operationName, "UpdateRow"))
            {
                // Update and append share column setup here; unlike ExecuteDirect, request
                // parameters are not copied on this path.
                this.AddColumns(settings, this.Query);
                this.AddRowValues(settings, rows);
                context.Execute(new UpdateRowOperation(), settings, this);
            }
            else if (PathUtil.Matches(operationName, "AppendRow"))
            {
                this.AddColumns(settings, this.Query);
                this.AddRowValues(settings, rows);
                bool useFastInsert = this.Connection.GetBool("useFastInsert", false);
                if (useFastInsert)
                {
                    // batchInsert is set only for fast inserts from a temp table, telling
                    // FastInsertCommand that several value lists follow.
                    settings.Set("batchInsert", "true");
                    context.Execute(new FastInsertCommand(), settings, this);
                }
                else
                {
                    context.Execute(new InsertRowOperation(), settings, this);
                }
            }
            else if (PathUtil.Matches(operationName, "DeleteRow"))
            {
                settings.Set("count", "1");
                // All rows are deleted in one Execute call, with one RowId entry appended per row.
                for (int i = 0; i < rows.Length; i++)
                {
                    settings.Set("RowId#", rows[i].Get(ExcelOperation.RowIdColumnName));
                }
                context.Execute(new DeleteRowOperation(), settings, this);
            }
            else
            {
                string code = "ExcecuteOperationException";
                string message = "The operation [{0}] is not supported.";
                object[] args = new object[1];
                args[0] = operationName;
                throw ExceptionFactory.Create(code, message, args);
            }
            try
            {
                // The commit happens after the operation and before the result records are
                // written.
                store.Commit(null);
            } catch (Exception ex) {
                throw new QueryWrapperException("", ExceptionUtil.GetMessage(ex));
            }
            // Column positions of each result record; the values added below must follow this same
            // order: Success, ErrorStatusCode, ErrorMessage, ErrorDescription, RowId,
            // AffectedRows.
            IndexedValues resultColumns = new IndexedValues();
            int index = 0;
            resultColumns.Put("Success", index++);
            resultColumns.Put("ErrorStatusCode", index++);
            resultColumns.Put("ErrorMessage", index++);
            resultColumns.Put("ErrorDescription", index++);
            resultColumns.Put(ExcelOperation.RowIdColumnName, index++);
            resultColumns.Put("AffectedRows", index++);
            ObjectList affectedRowIds = new ObjectList();
            if (this.results.Size() > 0)
            {
                ConfigProvider result = (ConfigProvider)this.results.Get(0);
                // The RowId entries of the first collected record are taken as the set of rows the
                // operation actually touched.
                int rowIdCount = result.GetCount(ExcelOperation.RowIdColumnName);
                for (int i = 0; i < rowIdCount; i++)
                {
                    affectedRowIds.Add(result.GetAt(ExcelOperation.RowIdColumnName, i));
                }
            }
            for (int i = 0; i < rows.Length; i++)
            {
                ConfigProvider row = rows[i];
                ConfigProvider resultInfo = RecordFactory.Create();
                resultInfo.SetIndexed(true);
                ObjectList values = new ObjectList();
                string rowId = row.Get(ExcelOperation.RowIdColumnName);
                if (PathUtil.Matches(operationName, "AppendRow"))
                {
                    // Appends always report success for every row.
                    values.Add("true");
                }
                else
                {
                    // For update and delete, success is whether the row's RowId was reported as
                    // touched; concatenating a bool gives "True" or "False".
                    values.Add(affectedRowIds.Contains(rowId) + "");
                }
                // The three error columns are always left empty.
                values.Add("");
                values.Add("");
                values.Add("");
                values.Add(rowId);
                // AffectedRows is "1" for every row, whatever the success value.
                values.Add("1");
                resultInfo.SetIndex(resultColumns);
                resultInfo.SetValues(values);
                try
                {
                    // One record is written per input row, in input order; a write failure stops
                    // the loop and is rethrown.
                    store.Write("LastResultInfo", resultInfo);
                } catch (Exception ex) {
                    throw new QueryWrapperException("", ExceptionUtil.GetMessage(ex));
                }
            }
        }

        /// <summary>
        /// Filled by HandleRecord while Execute runs and read afterwards; nothing in this class
        /// clears it, so each instance is meant for one SetPlace call.
        /// </summary>
        private ObjectList results = new ObjectList();
    }

    /// <summary>
    /// Returns column metadata by running the selector's second output operation with only the
    /// header row requested, then sets the catalog and schema names.
    /// </summary>
    internal class CatalogInfoCommand : ExcelOperation, IPlaceInfo, IRecordHandler
    {
        public string GetPlaceName()
        {
            string name = "";
            return name;
        }

        public void SetPlace(CommandContext context)
        {
            this.Host = context;
            ConfigProvider settings = RecordFactory.Create();
            this.ApplyConnectionSettings(settings);
            // HeaderOnly with limit 1 keeps the delegated operation from reading data rows beyond
            // the header.
            settings.Set("HeaderOnly", "true");
            settings.Set("limit", "1");
            IOutputProvider provider = this.OperationSelector.GetOutputProvider();
            IPlaceInfo operation = provider.GetOutputB();
            ((IOperationHost)this.Host).Execute(operation, settings, this);
            // These are set after all rows have been pushed.
            this.Host.SetOutput("BaseCatalogName", this.Connection.GetDisplayName());
            this.Host.SetOutput("BaseSchemaName", this.Connection.GetDescription());
        }

        /// <summary>
        /// The record itself is not read; the push emits whatever outputs are currently set on the
        /// host.
        /// </summary>
        public void HandleRecord(ConfigProvider record)
        {
            this.Host.PushOutput();
        }
    }

    /// <summary>
    /// Lists sheets, named ranges and defined table names as tables, one output row each, when the
    /// request asks for a table list.
    /// </summary>
    internal class ListTablesCommand : ExcelOperation, IPlaceInfo, IRecordHandler
    {
        public string GetPlaceName()
        {
            string name = "";
            return name;
        }

        public void SetPlace(CommandContext context)
        {
            // When no table list is requested the command returns without setting Host or
            // producing any output.
            bool skip = !QueryHelper.IsTableListRequested(context);
            if (skip)
            {
                return;
            }
            else
            {
                this.Host = context;
                ConfigProvider settings = RecordFactory.Create();
                this.ApplyConnectionSettings(settings);
                // A non-empty TableName narrows the listing; otherwise the lister returns all
                // tables.
                string tableName = this.Host.GetParameter("TableName");
                bool noTableName = StringUtil2.IsNullOrEmpty(tableName);
                if (!noTableName)
                {
                    settings.Set("TableName", tableName);
                }
                // includecustomnames asks the lister for custom names as well; the defined names
                // it finds are read back from the same settings record below.
                settings.Set("includecustomnames", "true");
                ((IOperationHost)this.Host).Execute(new SheetLister(), settings, this);
                // Defined names are pushed after all sheet rows, each described as a defined
                // table.
                int definedCount = settings.GetCount("DefineTableName");
                for (int i = 0; i < definedCount; i++)
                {
                    string definedName = settings.GetAt("DefineTableName", i);
                    this.Host.SetOutput("tablename", definedName);
                    this.Host.SetOutput("TableType", "TABLE");
                    this.Host.SetOutput("description", "Retrieve data from the \"" + definedName + "\" defined table.");
                    this.Host.PushOutput();
                }
                this.Host.SetOutput("BaseCatalogName", this.Connection.GetDisplayName());
                this.Host.SetOutput("BaseSchemaName", this.Connection.GetDescription());
            }
        }

        public void HandleRecord(ConfigProvider record)
        {
            // Copies the sheet name into tablename and marks every entry as TABLE.
            string sheet = record.Get("sheet");
            record.Set("tablename", sheet);
            record.Set("TableType", "TABLE");
            // ishidden is normalised through ToBool with a false default, so a missing value
            // becomes "False".
            record.Set("ishidden", "" + StringUtil2.ToBool(record.Get("ishidden"), false));
            string range = record.Get("value");
            // A non-empty "value" field is treated as the named range's reference and shown in the
            // description; without one the entry is described as a sheet.
            bool hasRange = !StringUtil2.IsNullOrEmpty(range);
            if (!hasRange)
            {
                this.Host.SetOutput("description", "Retrieve data from the \"" + sheet + "\" sheet. ");
            }
            else
            {
                this.Host.SetOutput("description", "Retrieve data from the \"" + sheet + "\" named range. The range is \"" + range + "\"");
            }
            this.Host.PushOutput();
        }
    }

    /// <summary>
    /// Runs a select through the selector's first output operation, after adding paging, RowId and
    /// column mapping settings.
    /// </summary>
    internal class SelectCommand : ExcelOperation, IPlaceInfo
    {
        public void SetPlace(CommandContext context)
        {
            this.Host = context;
            ConfigProvider settings = RecordFactory.Create();
            this.ApplyConnectionSettings(settings);
            this.CopyRequestParameters(settings);
            // The query setting is set to an empty string before the mappings are added and the
            // operation runs.
            settings.Set("query", "");
            IOutputProvider provider = this.OperationSelector.GetOutputProvider();
            this.AddColumnMappings(settings);
            context.Run(provider.GetOutputA(), settings);
        }

        public string GetPlaceName()
        {
            string name = "";
            return name;
        }

        /// <summary>
        /// Same two parameters as the update command copies, but compared with a case-insensitive
        /// string check instead of PathUtil.Matches.
        /// </summary>
        private void CopyRequestParameters(ConfigProvider target)
        {
            ConfigProvider inputs = this.Host.GetInputs();
            string[] names = inputs.GetNames();
            for (int i = 0; i < names.Length; i++)
            {
                if (StringUtil2.EqualsIgnoreCase(names[i], ExcelOperation.RowIdColumnName))
                {
                    target.Set(ExcelOperation.RowIdColumnName, inputs.Get(names[i]));
                }
                else if (StringUtil2.EqualsIgnoreCase(names[i], "rows@next"))
                {
                    target.Set("rows@next", inputs.Get(names[i]));
                }
            }
        }

        /// <summary>
        /// Writes the table's internal column names and type names as semicolon lists, and maps
        /// each RTF(column) call in the select list to its internal column and alias.
        /// </summary>
        private void AddColumnMappings(ConfigProvider target)
        {
            // Table is preferred; TableName is used only when Table is null or empty, and with
            // neither nothing is added.
            string tableName = this.Host.GetParameter("Table");
            bool hasTable = !StringUtil2.IsNullOrEmpty(tableName);
            if (!hasTable)
            {
                tableName = this.Host.GetParameter("TableName");
            }
            bool noTable = StringUtil2.IsNullOrEmpty(tableName);
            if (!noTable)
            {
                XmlBuilder rtfColumns = new XmlBuilder();
                XmlBuilder rtfMappings = new XmlBuilder();
                XmlBuilder internalColumns = new XmlBuilder();
                XmlBuilder columnTypes = new XmlBuilder();
                ExpressionList<ColumnExpression> columns = this.Query.GetSelectStatement().GetColumns();
                ColumnInfo[] tableColumns = QueryHelper.GetTableColumns((IBaseContext)this.Connection, tableName);
                if (tableColumns == null)
                {
                    return;
                }
                int length = tableColumns.Length;
                // The RowId column is left out of both lists. Example: columns A, RowId and B give
                // internalcolumns "A;B", with the two matching type names in columntypes.
                for (int i = 0; i < length; i++)
                {
                    bool isRowId = StringUtil2.EqualsIgnoreCase(ExcelOperation.RowIdColumnName, tableColumns[i].GetProperty("internalcolumnname"));
                    if (!isRowId)
                    {
                        // The separator goes in only when something has already been written, so
                        // neither list starts or ends with ";".
                        if (internalColumns.Length() != 0)
                        {
                            internalColumns.Append(";");
                            columnTypes.Append(";");
                        }
                        internalColumns.Append(tableColumns[i].GetProperty("internalcolumnname"));
                        columnTypes.Append(DataTypeMapper.ToTypeName(tableColumns[i].GetDataType()));
                    }
                }
                target.Set("internalcolumns", internalColumns.ToString());
                target.Set("columntypes", columnTypes.ToString());
                // Only function calls are examined here; plain column references add nothing in
                // this loop.
                for (int i = 0; i < columns.Count(); i++)
                {
                    ColumnExpression column = columns.Get(i);
                    if (column is FunctionCall)
                    {
                        FunctionCall function = (FunctionCall)column;
                        bool isRtf = StringUtil2.EqualsIgnoreCase(column.GetName(), "RTF");
                        if (isRtf)
                        {
                            ExpressionList<SqlExpression> arguments = function.GetArguments();
                            string mappedColumn = null;
                            // Only RTF with exactly one argument that is a column reference can be
                            // mapped.
                            if ((arguments.Count() == 1) && (arguments.Get(0) is ColumnReference))
                            {
                                string sourceColumn = ((ColumnReference)arguments.Get(0)).GetName();
                                for (int j = 0; j < tableColumns.Length; j++)
                                {
                                    // Unlike the case-insensitive matching elsewhere in this file,
                                    // this lookup compares names exactly.
                                    if (tableColumns[j].GetName().Equals(sourceColumn))
                                    {
                                        mappedColumn = tableColumns[j].GetProperty("internalcolumnname");
                                        break;
                                    }
                                }
                                bool mapped = (!StringUtil2.IsNullOrEmpty(sourceColumn) && !StringUtil2.IsNullOrEmpty(mappedColumn));
                                if (mapped)
                                {
                                    // Each mapping ends with ";", so two RTF calls give RTFColumns
                                    // like "C1;C2;" with the aliases in the same order in
                                    // RTFMappingColumns.
                                    rtfColumns.Append(mappedColumn).Append(";");
                                    rtfMappings.Append(((ColumnExpression)function).GetAlias()).Append(";");
                                    continue;
                                }
                            }
                        }
                        // Any other function, or an RTF call that could not be mapped, fails the
                        // whole select.
                        throw new QueryWrapperException("ExcelException", "The '" + function.GetName() + "' is not supported.");
                    }
                }
                bool hasRtfColumns = rtfColumns.Length() > 0;
                if (hasRtfColumns)
                {
                    target.Set("RTFColumns", rtfColumns.ToString());
                    target.Set("RTFMappingColumns", rtfMappings.ToString());
                }
            }
        }
    }

    /// <summary>
    /// Checks that the workbook can be reached, either as an open readable stream or as an existing
    /// file path, and outputs success="true".
    /// </summary>
    internal class TestConnectionCommand : ExcelOperation, IPlaceInfo
    {
        public void SetPlace(CommandContext context)
        {
            Stream file;
            this.Host = context;
            // Settings start as a copy of all request inputs, with the operation forced to
            // GetTables and the connection object taken from the "_connection" variable of the
            // language service.
            ConfigProvider settings = RecordFactory.CreateFrom(context.GetInputs());
            settings.Set("operation", "GetTables");
            ILanguageService languageService = (ILanguageService)context.GetService("language.service");
            ConfigProvider connection = languageService.GetVariable("_connection");
            settings.Set("connectionobject", connection.Get("connectionobject"));
            try
            {
                this.ApplyConnectionSettings(settings);
                // A stream object named "file" on the host takes priority over any file path.
                bool isStream = this.Host.GetObject("file") is Stream;
                if (isStream)
                {
                    file = (Stream)(this.Host.GetObject("file"));
                    bool canRead = file.CanRead;
                    if (canRead)
                    {
                        context.SetOutput("success", "true");
                        context.PushOutput();
                    } else {
                        throw ExceptionFactory.Create("ExecuteOperationException", "Error loading file: System error: Cannot access a closed file.");
                    }
                } else {
                    // The test passes if either the "file" parameter or the "file" setting names
                    // an existing file.
                    bool missing = !StringUtil2.FileExists(this.Host.GetParameter("file")) && !StringUtil2.FileExists(settings.Get("file"));
                    if (!missing)
                    {
                        context.SetOutput("success", "true");
                        context.PushOutput();
                    } else {
                        throw ExceptionFactory.Create("ExecuteOperationException", "The excel file doesn't exist");
                    }
                }
            } catch (Exception ex) {
                // Every failure, including the two thrown inside this try block, is rethrown with
                // the "Test connection failed" prefix and the inner message.
                throw ExceptionFactory.Create("ExecuteOperationException", "Test connection failed: {0}", ExceptionUtil.GetMessage(ex));
            }
        }

        /// <summary>
        /// Returns an empty place name.
        /// </summary>
        public string GetPlaceName()
        {
            string name = "";
            return name;
        }
    }

    /// <summary>
    /// Holds process-wide static state: the option defaults read by the commands, the map from
    /// operation key to command type, and the builder for export pipelines.
    /// </summary>
    internal class ProviderRegistry
    {
        /// <summary>
        /// Keys are the uppercase operation names registered in the static constructor; values are
        /// the types that handle them.
        /// </summary>
        public static KeyValueMap<string, System.Type> operationTypes = new KeyValueMap<string, System.Type>();
        public static KeyValueMap<string, System.Type> fallbackTypes = null;
        public static OptionSet defaultSettings;
        /// <summary>
        /// Builds a chain in which each provider wraps the one before it, starting from a base
        /// provider with no inner provider, and returns the outermost OutputExportProvider.
        /// </summary>
        public static ExportProvider BuildPipeline(IBaseContext context, PipelineKind kind)
        {
            ExportProvider pipeline, root, schema, caching, filter, result;
            // The cached kind inserts a CachingExportProvider between the schema and filter
            // stages; the other kinds leave it out and are otherwise the same.
            bool isCached = kind == PipelineKind.Cached;
            if (isCached)
            {
                root = new BaseExportProvider(context, null);
                schema = new SchemaExportProvider(context, root);
                caching = new CachingExportProvider(context, schema);
                filter = new FilterExportProvider(context, caching);
                pipeline = new OutputExportProvider(context, filter);
            }
            else
            {
                root = new BaseExportProvider(context, null);
                schema = new SchemaExportProvider(context, root);
                filter = new FilterExportProvider(context, schema);
                pipeline = new OutputExportProvider(context, filter);
            }
            result = pipeline;
            return result;
        }

        /// <summary>
        /// Runs once before first use, so the defaults and registrations exist before any command
        /// reads defaultSettings.
        /// </summary>
        static ProviderRegistry()
        {
            defaultSettings = new OptionSet();
            // UseInternalColumnNames on by default is why the column helpers above substitute the
            // internal column name.
            defaultSettings.Set(ProviderOption.UseInternalColumnNames, true);
            defaultSettings.Set(ProviderOption.RealAutoFilterRows, false);
            defaultSettings.Set(ProviderOption.ReturnFormulaValue, false);
            defaultSettings.Set(ProviderOption.FetchRowId, RowIdMode.Auto);
            defaultSettings.Set(ProviderOption.FilePropertyNames, new string[] { "ExcelFile", "URI" });
            defaultSettings.Set(ProviderOption.ColumnHeaders, true);
            defaultSettings.Set(ProviderOption.DefaultFormat, "*");
            defaultSettings.Set(ProviderOption.UseCustomNumberFormat, true);
            defaultSettings.Set(ProviderOption.ExecuteOperation, true);
            // Two keys can map to the same class if needed; here every key maps to a distinct
            // type.
            operationTypes.Put("MELMETRO.EXCELOPS.OPEN", typeof(OpenWorkbookOperation));
            operationTypes.Put("MELMETRO.EXCELOPS.CLOSE", typeof(CloseWorkbookOperation));
            operationTypes.Put("MELMETRO.EXCELOPS.GET", typeof(SqlQueryCommand));
            operationTypes.Put("MELMETRO.EXCELOPS.CREATE", typeof(CreateWorkbookOperation));
            operationTypes.Put("MELMETRO.EXCELADOOPS.CREATE", typeof(CreateSheetOperation));
            operationTypes.Put("MELMETRO.EXCELADOOPS.DROP", typeof(DropSheetOperation));
            operationTypes.Put("MELMETRO.EXCELADOOPS.EXECUTEOPERATION", typeof(ExecuteOperationCommand));
            operationTypes.Put("MELMETRO.EXCELADOOPS.TESTCONNECTION", typeof(TestConnectionCommand));
            operationTypes.Put("MELMETRO.EXCELADOOPS.CLOSECONNECTION", typeof(ExcelReadOperation));
            operationTypes.Put("MELMETRO.EXCELADOOPS.LISTTABLES", typeof(ListTablesCommand));
            operationTypes.Put("MELMETRO.EXCELADOOPS.LISTCOLUMNS", typeof(CatalogInfoCommand));
            operationTypes.Put("MELMETRO.EXCELADOOPS.SELECT", typeof(SelectCommand));
            operationTypes.Put("MELMETRO.UTILADOOPS.CLOUDOAUTH", typeof(CloudOAuthCommand));
            // Registers the query-table reader with NativeCommand and declares RTF as a scalar
            // function, the only function call AddColumnMappings accepts.
            NativeCommand.RegisterReader(new QueryTableParser());
            FunctionRegistry.Register(new ScalarFunction("RTF", 16, 1, 1));
        }
    }

    /// <summary>
    /// One-way cancellation flag: once raised it stays raised, since there is no reset.
    /// </summary>
    internal class StopSignal
    {
        /// <summary>
        /// volatile makes a Raise on one thread visible to IsSignaled calls on other threads
        /// without a lock.
        /// </summary>
        private volatile bool signaled = false;
        public bool IsSignaled()
        {
            bool result = this.signaled;
            return result;
        }

        public void Raise()
        {
            this.signaled = true;
        }
    }

    /// <summary>
    /// 数据类型转换工具
    /// </summary>
    internal class ValueParser
    {
        /// <summary>
        /// 将给定的字符串解析为int值，如果给定的字符串为null，则返回0
        ///
        /// @param value 待解析的String
        /// @return 将<code>String</code>参数解析为有符号的十进制<code>int</code>
        /// @exception QueryWrapperException 如果<code>String</code>无法解析为一个int值，将抛出此异常
        /// </summary>
        public static int ParseInt(string value)
        {
            bool hasValue = (value != null);
            int result;
            if (hasValue)
            {
                try
                {
                    // Surrounding whitespace is trimmed first; an empty or blank string is not
                    // treated like null and fails to parse, producing the exception.
                    int parsed = int.Parse(value.Trim());
                    result = parsed;
                    return result;
                }
                catch (Exception)
                {
                    throw new QueryWrapperException("rsb:StrFormat", "Error parsing integer value [" + value + "]");
                }
            }
            result = 0;
            return result;
        }

        /// <summary>
        /// Same rules as ParseInt for 64-bit values: null gives 0, the text is trimmed, and
        /// unparsable text throws QueryWrapperException naming the value.
        /// </summary>
        public static long ParseLong(string value)
        {
            bool hasValue = (value != null);
            long result;
            if (hasValue)
            {
                try
                {
                    long parsed = long.Parse(value.Trim());
                    result = parsed;
                    return result;
                }
                catch (Exception)
                {
                    throw new QueryWrapperException("rsb:StrFormat", "Error parsing long value [" + value + "]");
                }
            }
            result = 0L;
            return result;
        }

        /// <summary>
        /// Parses "1", "yes" or "true" as true and "0", "no" or "false" as false after trimming,
        /// with the words matched in any case; null gives false, and any other text, including an
        /// empty string, throws.
        /// </summary>
        public static bool ParseBool(string value)
        {
            bool hasValue = (value != null);
            bool result;
            if (hasValue)
            {
                value = value.Trim();
                // Example: " Yes " trims to "Yes", lowercases to "yes" and returns true.
                bool isTrue = value.Equals("1") || (value.ToLower().Equals("yes") || value.ToLower().Equals("true"));
                if (isTrue)
                {
                    result = true;
                    return result;
                }
                else
                {
                    bool isFalse = value.Equals("0") || (value.ToLower().Equals("no") || value.ToLower().Equals("false"));
                    if (isFalse)
                    {
                        result = false;
                        return result;
                    }
                    else
                    {
                        // The message shows the trimmed value, not the original input.
                        throw new QueryWrapperException("rsb:StrFormat", "Error parsing boolean value [" + value + "]");
                    }
                }
            }
            result = false;
            return result;
        }
    }

    /// <summary>
    /// Singleton ADO.NET provider factory whose Create methods each return a new instance of the
    /// matching Excel connection, command, parameter, adapter, builder or enumerator type.
    /// </summary>
    internal class ExcelDbProviderFactory : System.Data.Common.DbProviderFactory
    {
        public static ExcelDbProviderFactory instance;
        public static object syncRoot;
        /// <summary>
        /// The static constructor runs once per type, so instance is created exactly once and the
        /// private constructor keeps other code from making more.
        /// </summary>
        static ExcelDbProviderFactory()
        {
            instance = null;
            syncRoot = new object();
            lock (syncRoot)
            {
                if (instance == null)
                {
                    instance = new ExcelDbProviderFactory();
                }
            }
        }

        private ExcelDbProviderFactory()
        {
        }

        /// <summary>
        /// Always reports false.
        /// </summary>
        public override bool CanCreateDataSourceEnumerator
        {
            get
            {
                bool result = false;
                return result;
            }
        }

        /// <summary>
        /// Each call returns a new, unconfigured command.
        /// </summary>
        public override DbCommand CreateCommand()
        {
            var command = new ExcelCommand();
            return command;
        }

        public override DbCommandBuilder CreateCommandBuilder()
        {
            var builder = new ExcelCommandBuilder();
            return builder;
        }

        public override DbConnection CreateConnection()
        {
            var connection = new ExcelConnection();
            return connection;
        }

        public override DbDataAdapter CreateDataAdapter()
        {
            var adapter = new ExcelDataAdapter();
            return adapter;
        }

        public override DbDataSourceEnumerator CreateDataSourceEnumerator()
        {
            var enumerator = new ExcelDataSourceEnumerator();
            return enumerator;
        }

        public override DbParameter CreateParameter()
        {
            var parameter = new ExcelParameter();
            return parameter;
        }

        public override DbConnectionStringBuilder CreateConnectionStringBuilder()
        {
            var builder = new ExcelConnectionStringBuilder();
            return builder;
        }
    }

}
