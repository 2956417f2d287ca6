using System.Data.Common;

namespace QueryRewriting
{
    internal sealed class ColumnMapping2
    {
        public ColumnDescriptor SourceColumn;
        public ColumnDescriptor TargetColumn;
        public int Flags;

        public ColumnMapping2(ColumnDescriptor source, ColumnDescriptor target, int flags)
        {
            SourceColumn = source;
            this.TargetColumn = target;
            this.Flags = flags;
        }

        public bool HasFlag(int flag)
        {
            bool result = (this.Flags & flag) > 0;
            return result;
        }
    }

    internal abstract class BulkWriterBase
    {
        protected bool RowByRow = true;
        protected internal RealDbDataAccess Context;
        protected internal CommandContext Logger;
        protected internal int Options;
        protected internal ReplicatorBase NameResolver;
        protected internal LookupTable<string, object> RowCache;
        protected internal BulkWriterOptions ValueConverter;
        protected internal ValueParser2 Culture;

        public abstract WriteResult Execute(DataReaderWrapper reader, MappingSpec table, ColumnDescriptor[] columns, int[] columnMap, BulkOptions options);
        protected internal abstract string BuildCommandText(MappingSpec table, ColumnDescriptor[] columns, int[] columnMap, BulkOptions options);

        protected internal BulkWriterBase(RealDbDataAccess context, CommandContext logger, int options)
        {
            Context = context;
            this.Logger = logger;
            this.Options = options;
        }

        public void SetResolver(ReplicatorBase resolver)
        {
            this.NameResolver = resolver;
        }

        public void SetRowByRow(bool rowByRow)
        {
            RowByRow = rowByRow;
        }

        protected internal WriteResult TransferRows(System.Data.Common.DbCommand command, System.Data.DataTable table, DataReaderWrapper reader, ColumnDescriptor[] columns, int[] columnMap, BulkOptions options)
        {
            WriteResult result = new WriteResult();
            int batchSize = options.BatchSize, commitInterval = options.CommitInterval;
            bool intervalValid = (commitInterval > 0) ? (commitInterval >= batchSize) : true;
            ColumnDescriptor[] sourceColumns;
            bool checkLength;
            System.Data.Common.DbTransaction transaction;
            System.Data.Common.DbDataAdapter adapter;
            int paramCount, i;
            object[] values;
            int[] sourceTypes, targetTypes;
            bool[] warned = null;
            int rowCount;
            TextBuilder keyBuilder;
            bool hasKeys;
            int[] sourceIndexes;
            IValueConverter[] converters;
            int col;
            bool[] unsignedFlags;
            ErrorCategory category;
            bool hasLogger, logInfo, logError, logDebug;
            long nextTime, processTime, commitTime, totalNext, totalProcess, totalCommit, now, last;
            TextBuilder paramText;
            int param, keyCount;
            bool hasKeyValue;
            ColumnDescriptor sourceColumn;
            object value;
            ColumnDescriptor targetColumn;
            string text;
            bool[] truncated;
            byte[] bytes;
            string key;
            long commitStart;
            TextBuilder details, message;
            WriteResult finalResult;
            if (!intervalValid) commitInterval = batchSize;
            sourceColumns = reader.GetColumns();
            checkLength = (options.HasOption(2) && columns != null && columns.Length > 0) ? Context.GetConnectionFactory().CheckStringLength() : false;
            transaction = Context.GetTransaction();
            adapter = Context.CreateDataAdapter();
            if (adapter == null) throw MessageFormatter.CreateException(Context.ProviderName(), "Could not create a DataAdapter");
            adapter.InsertCommand = command;
            Context.SetCommandTimeout(adapter.InsertCommand, options.CommandTimeout);
            if (RowByRow) adapter.UpdateBatchSize = batchSize;
            paramCount = 0; i = 0;
            while (i < columnMap.Length) { if (columnMap[i] != -1) paramCount++; i++; }
            values = new object[paramCount];
            sourceTypes = new int[paramCount]; targetTypes = new int[paramCount]; warned = null;
            RowCache = new LookupTable<string, object>();
            rowCount = 0;
            keyBuilder = null; hasKeys = AnyIsSigned(columns);
            if (options.SkipDuplicates && hasKeys) keyBuilder = new TextBuilder();
            sourceIndexes = new int[columns.Length];
            i = 0;
            while (i < columnMap.Length) { sourceIndexes[i] = SyncHelper.FindColumn(reader.GetColumns(), columns[i].GetNativeTypeName(), options.IgnoreCase); i++; }
            converters = new IValueConverter[columnMap.Length];
            col = 0;
            while (col < columnMap.Length)
            {
                if (columnMap[col] != -1) converters[col] = ConverterFactory2.CreateConverter(sourceColumns[sourceIndexes[columnMap[col]]], columns[columnMap[col]], options, GetValueParser(options.CultureName));
                col++;
            }
            unsignedFlags = new bool[sourceColumns.Length];
            i = 0;
            while (i < sourceColumns.Length)
            { unsignedFlags[i] = (sourceColumns[i].GetColumnSize() == 14) ? StringUtil.ToBoolean(sourceColumns[i].GetStringProperty("isUnsigned"), false) : true; unsignedFlags[i] = unsignedFlags[i] ? StringUtil.ToBoolean(sourceColumns[i].GetStringProperty("isUnsigned"), false) : true; i++; }

            try
            {
                category = LogCategory.SqlBulk.WithSource(Context.GetConnectionId());
                hasLogger = Logger != null;
                logInfo = hasLogger ? Logger.IsEnabled(RealDbDataAccess.LogInfoLevel, category) : false;
                logError = hasLogger ? Logger.IsEnabled(RealDbDataAccess.LogErrorLevel, category) : false;
                logDebug = hasLogger ? Logger.IsEnabled(RealDbDataAccess.LogDebugLevel, category) : false;
                nextTime = 0L; processTime = 0L; commitTime = 0L; totalNext = 0L; totalProcess = 0L; totalCommit = 0L; now = 0L;
                last = ArrayUtil.CurrentMillis();
                while (reader.Read())
                {
                    now = ArrayUtil.CurrentMillis(); nextTime += (now - last); last = now;
                    rowCount++;
                    if (options.Progress != null && ((rowCount - 1) % 100) == 0 && !ProgressTracker.ShouldContinue(options.Progress)) throw new System.Exception("Operation interrupted.");
                    if (options.UseTransactions)
                    {
                        if (transaction == null) { transaction = BeginTransaction(); if (logDebug) Logger.Log(RealDbDataAccess.LogDebugLevel, category, MessageFormatter.Format("Started transaction"), new object[0]); }
                        if (adapter.InsertCommand != null) adapter.InsertCommand.Transaction = transaction;
                    }
                    paramText = null; param = 0; keyCount = 0; hasKeyValue = false;
                    col = 0;
                    while (col < columnMap.Length)
                    {
                        if (columnMap[col] == -1) { col++; continue; }
                        sourceColumn = sourceColumns[sourceIndexes[columnMap[col]]];
                        value = null;
                        if (rowCount == 1) { sourceTypes[param] = sourceColumn.GetColumnSize(); targetTypes[param] = columns[columnMap[col]].GetColumnSize(); }
                        if (unsignedFlags[sourceIndexes[columnMap[col]]]) { value = reader.GetValue(sourceIndexes[columnMap[col]], SyncHelper.ToUnsignedType(sourceTypes[param])); }
                        else { value = reader.GetValue(sourceIndexes[columnMap[col]], sourceTypes[param]); }
                        if (converters[col] != null) value = converters[col].Convert(value, options);
                        else { try { value = ConvertValue(value, sourceColumn, options); } catch (System.Exception) { if (logInfo && Logger != null) Logger.Log(RealDbDataAccess.LogInfoLevel, category, MessageFormatter.Format("The value [{0}] for column [{1}] is not suitable for type: [{2}].", (value != null) ? ("" + value) : "<NULL>", sourceColumn.GetNativeTypeName(), sourceColumn.GetDataTypeName())); value = System.DBNull.Value; } }
                        if (checkLength && value != null && value != System.DBNull.Value && (sourceTypes[param] == 16 || sourceTypes[param] == 23) && !sourceColumn.IsSigned())
                        {
                            targetColumn = columns[columnMap[col]];
                            text = value.ToString();
                            truncated = new bool[1]; truncated[0] = false;
                            if (targetColumn.GetScale() != -1 && (targetColumn.GetScale() != 0))
                            {
                                if (options.HasFlag(2)) { value = Context.TruncateToLength(text, targetColumn.GetScale() / options.BytesPerChar, truncated); }
                                else { Context.TruncateToLength(text, targetColumn.GetScale() / options.BytesPerChar, truncated); }
                                if (truncated[0] && logError) { if (warned == null) warned = new bool[columns.Length]; if (!warned[col]) { warned[col] = true; Logger.Log(RealDbDataAccess.LogErrorLevel, category, "Warning: The size of data for the column '{0}' with size '{1}' is too large and {2} truncated to '{3}'.", new object[] { targetColumn.GetNativeTypeName(), "" + text.Length, !truncated[0] ? "may be" : "is", "" + targetColumn.GetScale() }); } }
                                if (truncated[0] && !options.HasFlag(2) && options.HasErrorMode(1)) { throw new System.Exception(string.Concat(new object[] { "Warning: The size of string data for the column '", targetColumn.GetNativeTypeName(), "' with size '", text.Length, "' is too large." })); }
                            }
                        }
                        else
                        {
                            if (value != null && value != System.DBNull.Value && (sourceTypes[param] == 1 || sourceTypes[param] == 1 || sourceTypes[param] == 1) && !sourceColumn.IsSigned())
                            {
                                targetColumn = columns[columnMap[col]];
                                if (targetColumn.GetScale() != -1 && (targetColumn.GetScale() != 0))
                                {
                                    if (value is byte[])
                                    {
                                        bytes = (byte[])value;
                                        if (bytes.Length > targetColumn.GetScale())
                                        {
                                            if (logError) { if (warned == null) warned = new bool[columns.Length]; if (!warned[col]) { warned[col] = true; Logger.Log(RealDbDataAccess.LogErrorLevel, category, "Warning: The size of data for the column '{0}' with size '{1}' is too large and may be truncated to '{2}'.", new object[] { targetColumn.GetNativeTypeName(), "" + bytes.Length, "" + targetColumn.GetScale() }); } }
                                            if (!options.HasFlag(8) && options.HasErrorMode(1)) { throw new System.Exception(string.Concat(new object[] { "Warning: The size of binary data for the column '", targetColumn.GetNativeTypeName(), "' with size '", bytes.Length, "' is too large." })); }
                                            if (options.HasFlag(8)) { byte[] shortened = new byte[targetColumn.GetScale()]; System.Array.Copy(bytes, shortened, System.Math.Min(bytes.Length, targetColumn.GetScale())); value = shortened; }
                                        }
                                    }
                                }
                            }
                        }
                        if (sourceColumn.IsSigned() && keyBuilder != null)
                        {
                            if (value != null && value != System.DBNull.Value)
                            {
                                if (value is System.DateTime) { System.DateTime dateValue = (System.DateTime)value; keyBuilder.Append(dateValue.Ticks).Append('\0'); }
                                else { keyBuilder.Append("" + value).Append('\0'); }
                                hasKeyValue = true;
                            }
                            else keyBuilder.Append('\u0001');
                            keyCount++;
                        }
                        if (logDebug)
                        {
                            if (paramText == null) paramText = new TextBuilder(); else paramText.Append(", ");
                            paramText.Append(MessageFormatter.Format("[Parameter Column:{0}, DataType:{1}, Value:{2}]", sourceColumn.GetBaseColumnName(), sourceTypes[param], (value != null) ? SyncHelper.FormatValue(value, System.Globalization.CultureInfo.InvariantCulture, StringUtil.DefaultFormat) : "<NULL>"));
                        }
                        values[param] = value; param++;
                        col++;
                    }
                    if (keyBuilder != null && !hasKeyValue) keyBuilder.SetLength(0);
                    if (keyBuilder != null && keyBuilder.GetLength() > 0)
                    {
                        key = keyBuilder.ToString(); keyBuilder.SetLength(0);
                        if (RowCache.ContainsKey(key))
                        {
                            rowCount--;
                            if (values.Length > keyCount) RowCache.Put(key, values.Clone());
                            if (logError) Logger.Log(RealDbDataAccess.LogErrorLevel, category, "The current row with key = '{0}' is a duplicate.", key);
                            continue;
                        }
                        else RowCache.Put(key, null);
                    }
                    if (options.UseBatch) AddRow(table, values); else result.Add(ExecuteRow(command, values));
                    if (options.Progress != null) ProgressTracker.Advance(options.Progress, 1);
                    if (logDebug) Logger.Log(RealDbDataAccess.LogDebugLevel, category, MessageFormatter.Format("Prepared Parameters: {0}.", paramText.ToString()));
                    if (options.UseBatch && batchSize > 0 && ((rowCount % batchSize) == 0))
                    {
                        commitStart = ArrayUtil.CurrentMillis();
                        if (logError) Logger.Log(RealDbDataAccess.LogErrorLevel, category, "" + rowCount + " rows are being committed.");
                        result.Add(CommitBatch(adapter, transaction, table));
                        now = ArrayUtil.CurrentMillis(); commitTime = now - commitStart; last = now;
                        if (logError) Logger.Log(RealDbDataAccess.LogErrorLevel, category, "" + rowCount + " rows are committed. Elapsed time: " + (nextTime + processTime + commitTime) + "ms, Next time: " + nextTime + "ms, Process time: " + processTime + "ms, Commit time: " + commitTime + "ms");
                        totalNext += nextTime; totalProcess += processTime; totalCommit += commitTime; nextTime = 0L; processTime = 0L;
                    }
                    if (options.UseTransactions && commitInterval > 0 && ((rowCount % commitInterval) == 0))
                    {
                        if (options.UseBatch && table.Rows.Count > 0) result.Add(CommitBatch(adapter, transaction, table));
                        CommitTransaction(ref transaction);
                        if (logDebug) Logger.Log(RealDbDataAccess.LogDebugLevel, category, MessageFormatter.Format("Ended transaction"));
                    }
                    now = ArrayUtil.CurrentMillis(); processTime += (now - last); last = now;
                }
                if (options.UseBatch)
                {
                    commitStart = ArrayUtil.CurrentMillis();
                    if (logError) Logger.Log(RealDbDataAccess.LogErrorLevel, category, "" + rowCount + " rows are being committed.");
                    result.Add(CommitBatch(adapter, transaction, table));
                    now = ArrayUtil.CurrentMillis(); commitTime = now - commitStart;
                    if (logError) Logger.Log(RealDbDataAccess.LogErrorLevel, category, "" + rowCount + " rows are committed. Elapsed time: " + (nextTime + processTime + commitTime) + "ms, Next time: " + nextTime + "ms, Process time: " + processTime + "ms, Commit time: " + commitTime + "ms");
                    totalNext += nextTime; totalProcess += processTime; totalCommit += commitTime;
                }
                if (options.UseTransactions) CommitTransaction(ref transaction);
                if (logError) Logger.Log(RealDbDataAccess.LogErrorLevel, category, "The transfer is finished. Elapsed time: " + (totalNext + totalProcess + totalCommit) + "ms, Next time: " + totalNext + "ms, Process time: " + totalProcess + "ms, Commit time: " + totalCommit + "ms");
            }
            catch (System.Exception ex)
            {
                details = new TextBuilder();
                message = new TextBuilder();
                if (!StringUtil.IsNullOrEmpty(Context.GetErrorMessages())) { details.Append(Context.GetErrorMessages()).Append(System.Environment.NewLine); message.Append(Context.GetErrorMessages()); }
                else { details.Append("Failed to cache row [").Append(rowCount).Append("] ").Append(StringUtil.GetFullMessage(ex)).Append(System.Environment.NewLine); message.Append("Failed to cache row [").Append(rowCount).Append("] ").Append(ex.Message); }
                details.Append("StackTrace:\r\n").Append(StringUtil.GetStackTrace(ex));
                result.Error = new System.Exception(message.ToString(), ex);
                if (options.UseTransactions) { try { RollbackTransaction(ref transaction); } catch (System.Exception rollbackError) { details.Append("Failed to rollback transaction ").Append(StringUtil.GetFullMessage(rollbackError)).Append(System.Environment.NewLine); } }
                if (Logger != null) Logger.Log(0, LogCategory.SqlBulk.WithSource(Context.GetConnectionId()), details.ToString());
                throw result.Error;
            }
            finally { table.Dispose(); Context.ReleaseDataAdapter(adapter); }
            finalResult = result;
            return finalResult;
        }

        protected internal virtual System.Data.Common.DbCommand BuildInsertCommand(MappingSpec table, ColumnDescriptor[] columns, int[] columnMap, out System.Data.DataTable schemaTable, BulkOptions options)
        {
            string sql = BuildCommandText(table, columns, columnMap, options);
            ConnectionScope formatter;
            System.Data.Common.DbCommand command;
            bool plainNames;
            int i;
            ColumnDescriptor column;
            System.Data.Common.DbParameter parameter;
            System.Data.Common.DbCommand finalCommand;
            if (Logger != null) Logger.Log(4, LogCategory.ExecOrigin.WithSource(Context.GetConnectionId()), "Preparing statement: [{0}].", sql);
            formatter = Context.GetNameFormatter();
            command = Context.GetConnection().CreateCommand();
            command.CommandText = sql; command.UpdatedRowSource = System.Data.UpdateRowSource.None;
            schemaTable = new System.Data.DataTable();
            plainNames = Context.GetKeywordSet().PrepareStatements;
            i = 0;
            while (i < columns.Length)
            {
                if (columnMap[i] == -1) { i++; continue; }
                column = columns[columnMap[i]];
                parameter = command.CreateParameter();
                parameter.SourceColumn = column.GetNativeTypeName(); parameter.DbType = (System.Data.DbType)column.GetColumnSize();
                parameter.ParameterName = plainNames ? ("p" + (i + 1)) : new RowMatch("@p" + (i + 1)).Format(formatter);
                command.Parameters.Add(parameter);
                schemaTable.Columns.Add(new System.Data.DataColumn(column.GetNativeTypeName(), typeof(object)));
                i++;
            }
            if (Context.GetKeywordSet().PrepareStatements) command.Prepare();
            finalCommand = command;
            return finalCommand;
        }

        protected internal virtual void AddRow(System.Data.DataTable table, object[] values)
        {
            table.Rows.Add(values);
        }

        protected internal virtual WriteResult CommitBatch(System.Data.Common.DbDataAdapter adapter, System.Data.Common.DbTransaction transaction, System.Data.DataTable table)
        {
            WriteResult result = new WriteResult();
            try { result.RowsAffected = adapter.Update(table); }
            catch (System.Exception) { throw; }
            finally { table.Rows.Clear(); }
            WriteResult finalResult = result;
            return finalResult;
        }

        protected internal System.Data.Common.DbTransaction BeginTransaction()
        {
            Context.BeginTransaction();
            System.Data.Common.DbTransaction transaction = Context.GetTransaction();
            return transaction;
        }

        protected internal void CommitTransaction(ref System.Data.Common.DbTransaction transaction)
        {
            Context.CommitTransaction();
            transaction = Context.GetTransaction();
        }

        protected internal void RollbackTransaction(ref System.Data.Common.DbTransaction transaction)
        {
            Context.RollbackTransaction();
            transaction = Context.GetTransaction();
        }

        protected internal object ConvertValue(object value, ColumnDescriptor column, BulkOptions options)
        {
            int mode = 0;
            object converted;
            if (options.HasFlag(4)) mode = RealDbDataAccess.DateReplaceMode;
            if (ValueConverter != null) mode |= RealDbDataAccess.LogTraceLevel;
            converted = Context.ConvertValue(value, column.GetColumnSize(), mode);
            return converted;
        }

        protected internal WriteResult ExecuteRow(System.Data.Common.DbCommand command, object[] values)
        {
            int i = 0;
            while (i < values.Length) { command.Parameters[i].Value = values[i]; i++; }
            WriteResult result, finalResult;
            result = new WriteResult();
            result.RowsAffected = command.ExecuteNonQuery();
            finalResult = result;
            return finalResult;
        }

        protected internal LookupTable<string, object> GetRowCache()
        {
            LookupTable<string, object> cache = RowCache;
            return cache;
        }

        private bool AnyIsSigned(ColumnDescriptor[] columns)
        {
            int i;
            if (columns != null)
            {
                i = 0;
                while (i < columns.Length)
                {
                    if (columns[i].IsSigned()) return true;
                    i++;
                }
            }
            return false;
        }

        private ValueParser2 GetValueParser(string cultureName)
        {
            ValueParser2 parser;
            if (Culture == null) { Culture = ValueParser2.Default.Clone(); Culture.SetCulture(new System.Globalization.CultureInfo(cultureName)); }
            parser = Culture;
            return parser;
        }
    }
}
