/*
 * Provides abstract ADO.NET bases for a provider: a batching data adapter, a data reader over a
 * result reader, and bases for parameters, parameter collections and the provider factory. The
 * adapter passes each command from AddToBatch to a batch executor that it creates on first use
 * from the connection's session info. ExecuteBatch runs the queued commands, and per-command
 * counts and errors are reported by the identifier AddToBatch returned. Update sizes the batch
 * from session options and opens the connection for the call if it was closed. The reader caches
 * column types, unsigned flags and lower-cased ordinals in LoadColumnMetadata, which has to run
 * after each result-set change before rows are read. Read then advances row by row, and the typed
 * getters convert the reader's mapped values, with an optional interceptor allowed to replace
 * them.
 */
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;

namespace QueryEngine
{
    ///<summary>
    ///An abstract class for building a data adapter
    ///</summary>
    internal abstract class BatchingDataAdapter : DbDataAdapter
    {
        /// <summary>
        /// Created from the first batched command and dropped in TerminateBatching; while it is
        /// null, ExecuteBatch returns 0 and GetBatchedRecordsAffected reports false.
        /// </summary>
        IBatchExecutor batchExecutor;
        /// <summary>
        /// Next command identifier; AddToBatch returns it before incrementing, so the first command
        /// is 0, the second 1, and so on, matching its index in commands.
        /// </summary>
        int commandCount = 0;
        IDbCommand lastCommand = null;
        /// <summary>
        /// Batched commands in identifier order, so GetBatchedParameter can find a command's
        /// parameters by identifier.
        /// </summary>
        List<IDbCommand> commands = new List<IDbCommand>();

        protected abstract ConnectionBase GetConnectionWrapper();
        /// <summary>
        /// Used by ExecuteBatch to wrap the first error the executor reports into the provider's
        /// own exception type.
        /// </summary>
        protected abstract DbException CreateException (string message, Exception inner);

        /// <summary>
        /// Exceptions are swallowed here because a throwing finalizer would end the process.
        /// </summary>
        ~BatchingDataAdapter ()
        {
            try
            {
                this.Dispose (true);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Errors from ReleaseResources are swallowed so that base disposal and finalizer
        /// suppression still run; subclasses add cleanup through ReleaseResources, since this
        /// override is sealed.
        /// </summary>
        protected sealed override void Dispose (bool disposing)
        {
            try
            {
                this.ReleaseResources ();
            }
            catch
            {
            }
            base.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void ReleaseResources ()
        {
        }

        /// <summary>
        /// Called by DbDataAdapter before a batched update, so identifiers restart at 0 and no
        /// commands from an earlier update remain.
        /// </summary>
        protected override void InitializeBatching()
        {
            commandCount = 0;
            lastCommand = null;
            commands.Clear();
        }

        protected override int AddToBatch(IDbCommand command)
        {
            lastCommand = command;
            commands.Add(command);

            // The cast requires every batched command to derive from DataCommandBase; any other
            // IDbCommand throws InvalidCastException here.
            DataCommandBase raw = (DataCommandBase) command;
            CommandParameter rs = raw.CreateParameter(command.CommandText);

            // The executor is built from the first command's DbObject, and every later command in
            // the session is added to that same executor.
            if ( batchExecutor == null )
            {
                this.InitBatchExecutor (rs.GetDbObject());
            }

            // Hands the executor the cursor of the command's existing result set, or null when the
            // command has none.
            IResultCursor oldData = (raw.CreateResultSet() != null) ? raw.CreateResultSet().Cursor : null;

            batchExecutor.AddCommand (oldData, rs, raw.CreatePlan()); 

            // Post-increment: with two commands already queued, this returns 2 and leaves
            // commandCount at 3.
            return commandCount++;
        }

        /// <summary>
        /// Unlike TerminateBatching, this keeps the executor and only clears its contents, so the
        /// next batch reuses it.
        /// </summary>
        protected override void ClearBatch()
        {
            commandCount = 0;
            lastCommand = null;
            commands.Clear();

            if ( batchExecutor != null )
            {
                batchExecutor.Clear();
            }
        }

        protected override int ExecuteBatch()
        {
            int sum = 0;

            // Position in the result list, used to look up the matching error for each result.
            int ri = 0;
            if (batchExecutor != null)
            {
                // Only executors that support it are told whether this is the first run since
                // batching started or was terminated.
                if (batchExecutor is ResettableBatch)
                {
                    (batchExecutor as ResettableBatch).SetFirstExecution(isFirstExecution);
                }

                var rsA = batchExecutor.ExecuteAll();
                isFirstExecution = false;

                // Only the first error is kept, and the loop still visits every result before
                // throwing. For example, with results [2, 3] and an error at index 1, the sum 5 is
                // discarded and that error is thrown.
                Exception earlyE = null;
                foreach (int ra in rsA)
                {
                    sum += ra;

                    Exception rE = batchExecutor.GetError (ri++);
                    if (rE != null)
                    {
                        if (earlyE == null)
                        {
                            earlyE = rE;
                        }
                    }
                }

                if (earlyE != null)
                {
                    // The original error stays attached as the inner exception, and its message is
                    // reused.
                    throw this.CreateException (earlyE.Message, earlyE);
                }
            }

            return sum;
        }

        /// <summary>
        /// Ends the batching session: the executor is discarded so the next session builds a new
        /// one, and the first-execution flag is set back to true.
        /// </summary>
        protected override void TerminateBatching()
        {
            if ( batchExecutor != null )
            {
                batchExecutor.Clear();
                batchExecutor = null;
            }

            isFirstExecution = true;
            commandCount = 0;
            lastCommand = null;
            commands.Clear();
        }

        protected override IDataParameter GetBatchedParameter(int commandIdentifier, int parameterIndex)
        {
            // Validated against the executor's command count, so this throws whenever no executor
            // exists yet.
            this.CheckCommandIdentifier (commandIdentifier);

            // A null command or a null parameter list counts as zero parameters, so any index
            // is rejected before the command is dereferenced.
            var cmd = (commandIdentifier < commands.Count) ? commands[commandIdentifier] : null;
            // A null command or parameter list counts as zero parameters, so any index is rejected
            // before the command is dereferenced.
            var pc = (cmd == null || cmd.Parameters == null) ? 0 : cmd.Parameters.Count;
            if (parameterIndex < 0 || parameterIndex >= pc)
            {
                throw new ArgumentOutOfRangeException(nameof(parameterIndex));
            }

            // The parameters come from the command the identifier names.
            var rz = (IDataParameter)cmd.Parameters[parameterIndex];
            return rz;
        }

        /// <summary>
        /// With no executor, this reports zero records, no error and false, meaning no result is
        /// available for the identifier.
        /// </summary>
        protected override bool GetBatchedRecordsAffected (int commandIdentifier, out int recordsAffected, out Exception error)
        {
            if (batchExecutor == null)
            {
                recordsAffected = 0;
                error = null;
                return false;
            }

            recordsAffected = batchExecutor.GetRecordsAffected (commandIdentifier);
            error = batchExecutor.GetError (commandIdentifier);
            return true;
        }
        
        private void CheckCommandIdentifier (int commandIdentifier)
        {
            // Valid identifiers run from 0 up to one less than the executor's count; a negative
            // value or a missing executor is rejected.
            if (commandIdentifier < 0 || batchExecutor == null || commandIdentifier >= batchExecutor.GetCommandCount())
            {
                throw new ArgumentOutOfRangeException(nameof(commandIdentifier));
            }
        }
        
        protected override int Update(DataRow[] dataRow, DataTableMapping tableMapping)
        {
            ConnectionBase con = this.GetConnectionWrapper();

            // Unless fixedBatchSize is set, the batch size is read from the session on every
            // Update call.
            if ( (con != null) && (!fixedBatchSize) )
            {
                if ( con.GetSessionInfo().GetBoolean (ConnectionOption.UnlimitedBatchSize, false) )
                {
                    // For DbDataAdapter, an UpdateBatchSize of 0 means the largest batch the
                    // server can handle.
                    this.UpdateBatchSize = 0;
                }
                else
                {
                    // A session without a BatchSize value also yields 0, so batching is unlimited
                    // in that case too.
                    this.UpdateBatchSize = con.GetSessionInfo().GetInt32("BatchSize", 0);
                }
            }

            // Records whether this call opened the connection, so that only a connection opened
            // here is closed afterwards.
            bool oWasClosed = false;

            try
            {
                if (con.State == ConnectionState.Closed)
                {
                    con.Open();
                    oWasClosed = true;
                }

                return base.Update (dataRow, tableMapping);
            }
            finally
            {
                if (oWasClosed)
                {
                    // Runs in finally, so the connection is closed again even when base.Update
                    // throws.
                    con.Close();
                }
            }
        }

        private void InitBatchExecutor (DbObject dbObject)
        {
            ConnectionBase con = this.GetConnectionWrapper();
            if (con != null)
            {
                // If GetConnectionWrapper returns null, batchExecutor stays null.
                batchExecutor = con.GetSessionInfo().CreateBatchExecutor (dbObject);
            }
        }

        bool fixedBatchSize = false;
        /// <summary>
        /// Passed to a ResettableBatch executor on the next ExecuteBatch, then cleared;
        /// TerminateBatching sets it back to true.
        /// </summary>
        bool isFirstExecution = true;
    }

    ///<summary>
    ///An abstract class for building a data reader
    /// </summary>
    internal abstract class ProviderDataReader : DbDataReader
    {
        //query result/schema filled from network
        DataReader reader;

        //whether all the records have been read
        bool isFinished;

        //total record count computed here
        int recordsAffected;

        //whether the last records affected count was negative
        bool recordsAffectedUnknown;

        //has more rows
        bool hasRows;

        //the first row was already fetched while loading the column metadata
        bool firstRowPending;

        //query string
        string query;

        //network values to provider values (i.e. from VarChar to String)
        int[] columnTypes;

        //unsigned flag per column
        bool[] unsignedColumns;

        //cached column names
        Hashtable columnOrdinals;

        //type behavior
        int behavior;

        //the current state of the statement
        int state;

        /// <summary>
        /// Raised at most once, by the first Close on an open reader, and then cleared.
        /// </summary>
        internal EventHandler ReaderClosed;

        //interceptor
        NameFormulaSource interceptor;

        //interceptor
        IRowReader closedReader;
        /// <summary>
        /// Invoked with the row reader when Close runs for the first time or when NextResult finds
        /// no further result set.
        /// </summary>
        EventHandler closeHandler;
        
        /// <summary>
        /// Exceptions are swallowed because a throwing finalizer would end the process.
        /// </summary>
        ~ProviderDataReader ()
        {
            try
            {
                this.Dispose(true);
            }
            catch { }
        }

        /// <summary>
        /// Close errors are swallowed so that base disposal and finalizer suppression always run.
        /// </summary>
        protected sealed override void Dispose(bool disposing)
        {
            try
            {
                Close();
            }
            catch
            {
            }
            base.Dispose (true);
            GC.SuppressFinalize (this);
        }

        public override void Close()
        {
            //"Close optimization" for select + nextresult style datareaders
            if ((reader is IRowReader) && (closedReader == null))
            {
                // Set before the handler runs, so later Close calls skip this block and the
                // handler is called once per row reader.
                closedReader = (IRowReader) reader;
            
                closeHandler.Invoke(closedReader, new EventArgs());
            }

            // The open check makes Close repeatable: a second call finds reader null and does
            // nothing.
            if (!IsClosed())
            {
                if ( ReaderClosed != null )
                {
                    ReaderClosed (this, EventArgs.Empty);
                    ReaderClosed = null;
                }

                try
                {
                    if (reader != null)
                    {
                        reader.Close();
                    }
                }
                finally
                {
                    // Cleared in finally, so the reader counts as closed even when reader.Close
                    // throws.
                    reader = null;
                }
            }
        }
        
        /// <summary>
        /// Only readers implementing IMultiResult can advance; any other reader returns false at
        /// once.
        /// </summary>
        public override bool NextResult()
        {
            if ( IsClosed () )
            {
                throw ErrorHelper.Create (500, "Invalid attempt to call NextResult when reader is closed.", new object[0]);
            }

            if (reader is IMultiResult)
            {
                IMultiResult res = reader as IMultiResult;

                if (res.NextResultSet())
                {
                    // Column caches and the record count are rebuilt for the new result set before
                    // any getter reads it.
                    LoadColumnMetadata();
                    return true;
                }
                else
                {
                    if ((res is IRowReader) &&
                        (closeHandler != null))
                    {
                        closeHandler.Invoke(reader, new EventArgs());
                        // Stored after the handler runs, so a later Close does not invoke the
                        // handler again for this reader.
                        closedReader = (IRowReader) res;
                    }

                    return false;
                }
            }

            return false;
        }

        //called after select before any getters
        public override bool Read()
        {
            // A state of 1 makes Read throw the cancel error; LoadColumnMetadata also treats that
            // state as having no rows.
            if (state == 1)
            {
                throw ErrorFactory2.CreateException("Cancel", "The operation is cancelled!",
                            new object[0]);
            }

            if (reader == null)
            {
                throw ErrorHelper.Create (300, null, null);
            }

            // When the current inner reader reports a row count of 0 or more, Read first moves to
            // the next result set.
            if ((reader is MultiResultReader) && ((reader as MultiResultReader).GetCurrentReader().RowCount() >= 0))
            {
                NextResult();
            }
            
            //Already read all the records
            if ( this.isFinished )
            {
                return false;
            }

            //the first row was already fetched while loading the column metadata
            if ( (hasRows) && (firstRowPending) )
            {
                // LoadColumnMetadata already saw a row, so the first Read only consumes that
                // pending flag and returns true.
                firstRowPending = false;
                this.isFinished = false;
            }
            else
            {
                // Later calls set isFinished from reader.HasRows(); once that returns false, every
                // further Read returns false through the check above.
                this.isFinished = !reader.HasRows();
            }
            return !this.isFinished;

        }
        
        public override System.Collections.IEnumerator GetEnumerator()
        {
            // DbEnumerator walks the rows by calling Read on this reader.
            return new System.Data.Common.DbEnumerator(this);
        }

        ///<summary>
        ///Gets the name at the specified column.
        ///</summary>
        public override string GetName(int ordinal)
        {
            // Without column metadata, every ordinal yields an empty name instead of an error.
            if (reader.GetColumns() == null)
                return string.Empty;

            return reader.GetColumns()[ordinal].GetName();
        }
        
        ///<summary>
        ///Gets the column ordinal based upon the name of the column.
        ///</summary>
        public override int GetOrdinal(string name)
        {
            // Names are lower-cased on both sides, so lookup ignores case: "ID" and "id" find the
            // same ordinal.
            string lowerName = name.ToLower();
            if (columnOrdinals == null)
            {
                // Without metadata this returns -1, whereas an unknown name with metadata present
                // throws.
                return -1;
            }

            if (columnOrdinals.ContainsKey(lowerName))
            {
                return ((int)columnOrdinals[lowerName]);
            }
            else
            {
                throw ErrorFactory2.CreateException ("DataException", "The column [{0}] does not exist", new object[] { name });
            }
        }

        ///<summary>
        ///Gets the schema table of the result set.
        ///<link>http://support.microsoft.com/default.aspx?kbid=310107</link>
        ///</summary>
        public override DataTable GetSchemaTable ()
        {
            try
            {
                // Key and schema details are requested when the command behavior asks for either
                // KeyInfo or SchemaOnly.
                return SchemaDefinitions.BuildSchemaTable (reader.GetColumns(), query, PageOps.IsKeyInfo(behavior) | PageOps.IsSchemaOnly(behavior));
            }
            catch(Exception g)
            {
                throw ErrorHelper.Create (400, g.Message, new object[] { g });
            }
        }
        
        ///<summary>
        ///Gets the value at the specified column.
        ///</summary>
        public override Object GetValue(int ordinal)
        {
            // GetValue and GetValues are the only shown getters that check for a closed reader or
            // a finished read first.
            this.EnsureReadable();

            object oldValue = reader.GetValue (ordinal);
            if (oldValue == null) {
            // A null from the underlying reader is reported as DBNull, which is what IsDBNull
            // relies on.
            return System.DBNull.Value;
            }

            int ct = columnTypes[ordinal];

            //post processing
            switch (ct)
            {
                // Codes 5 and 6 go through ToDateTime, 17 through ToTimeSpan and 9 through ToGuid,
                // while 7, 8 and any other code pass through unchanged.
                case 5:
                    oldValue = SchemaDefinitions.ToDateTime(oldValue);
                    break;
                case 6:
                    oldValue = SchemaDefinitions.ToDateTime(oldValue);
                    break;
                case 17:
                    oldValue = SchemaDefinitions.ToTimeSpan(oldValue);
                    break;
                case 9:
                    oldValue = SchemaDefinitions.ToGuid(oldValue);
                    break;
                case 7:
                    break;
                case 8:
                    break;
            }

            if (interceptor != null)
            {
                var rca = reader.GetColumns()[ordinal];
                // When the interceptor claims the column, its converted value is returned directly
                // and skips the unsigned mapping below.
                if (interceptor.IsAutoIncrement (rca, ct))
                {
                    return interceptor.ConvertValue (oldValue, rca, ct);
                }
            }

            // deal with complex type mappings
            if (unsignedColumns[ordinal])
            {
                // Unsigned columns with codes 10, 11 or 12 are read again through the matching
                // unsigned getter, so the value is fetched a second time.
                switch (ct)
                {
                    case 10:
                        return this.GetUInt16(ordinal);

                    case 11:
                        return this.GetUInt32(ordinal);

                    case 12:
                        return this.GetUInt64(ordinal);
                }
            }

            return oldValue;
        }
        
        ///<summary>
        ///Gets all values at once into an object array
        ///</summary>
        public override int GetValues(object[] values)
        {
            if (values == null) {
            throw new System.ArgumentNullException (ErrorFactory2.FormatMessage ("DataReader values are null.", new object[0]));
            }

            this.EnsureReadable();

            // Copies only as many values as both the array and the row hold: a 3-slot array on a
            // 5-column row fills 3 and returns 3.
            int num = Math.Min(values.Length, this.FieldCount);

            int i = 0;
            while (i < num)
            {
                values[i] = this.GetValue(i);
                i++;
            }

            return num;
        }

        ///<summary>
        ///Gets a value indicating whether the column contains nonexistent or missing data.
        ///</summary>
        public override bool IsDBNull(int ordinal)
        {
            // Computes the full converted value just to test for DBNull, so conversion errors can
            // surface here.
            return this.GetValue(ordinal) is DBNull;
        }

        ///<summary>
        ///Gets the type of the data at the specified column.
        ///</summary>
        public override Type GetFieldType(int ordinal)
        { 
            bool isUnsigned = false;

            IColumnInfo[] columnMetaData = reader.GetColumns();

            if (columnMetaData != null && columnMetaData.Length > 0 && columnMetaData[ordinal] != null)
            {
                // A missing or unparsable IsUnsigned property counts as false.
                isUnsigned = StringUtil.ToBoolean (columnMetaData[ordinal].GetProperty ("IsUnsigned"), false);
            }

            return SchemaDefinitions.GetClrType (columnTypes[ordinal], isUnsigned);
        }

        public override string GetDataTypeName(int ordinal)
        {
            Type fieldType = this.GetFieldType(ordinal);

            if (fieldType != null)
            {
                // Returns the assembly-qualified name of the CLR type, not a database type name.
                return fieldType.AssemblyQualifiedName;
            }

            return (string) null;
        }
        
        public override bool GetBoolean(int ordinal)
        {
            var rz = this.GetTypedValue<Boolean> (ordinal, 3);
            return rz;
        }

        public override byte GetByte (int ordinal)
        {
            return this.GetTypedValue<Byte> (ordinal, 2);
        }

        public override char GetChar(int ordinal)
        {
            // GetChar asks for the same code as GetByte; only the unboxing cast differs.
            return this.GetTypedValue<char> (ordinal, 2);
        }

        public override DateTime GetDateTime (int ordinal)
        {
            return this.GetTypedValue<DateTime> (ordinal, 6);
        }

        public override Decimal GetDecimal(int ordinal)
        {
            return this.GetTypedValue<Decimal> (ordinal, 7);
        }

        public override Double GetDouble(int ordinal)
        {
            return this.GetTypedValue<Double> (ordinal, 8);
        }

        public override Single GetFloat (int ordinal)
        {
            return this.GetTypedValue<Single> (ordinal, 15);
        }

        public override Guid GetGuid(int ordinal)
        {
            // The value is requested with the same code GetString uses and is then parsed as text.
            object value = reader.GetMappedValue(ordinal, 16);
            
            if (value == null)
            {
                this.ThrowInvalidValue ();
            }

            if (interceptor != null)
            {
                var raz = reader.GetColumns()[ordinal];
                if (interceptor.IsAutoIncrement (raz, 9))
                {
                    return (Guid) (interceptor.ConvertValue (value, raz, 9));
                }
            }

            try
            {
                string values = (string) value;
                return new Guid (values);
            }
            catch (Exception)
            {
                this.ThrowInvalidValue ();
                // Only satisfies the compiler, since ThrowInvalidValue always throws.
                return Guid.Empty;
            }
        }

        public override Int16 GetInt16 (int ordinal)
        {
            return this.GetTypedValue<Int16> (ordinal, 10);
        }

        public UInt16 GetUInt16 (int ordinal)
        {
            // The short is sign-extended to int and then masked, so -1 becomes 65535 and 100 stays
            // 100.
            return (UInt16) ((65535 & GetInt16 (ordinal)));
        }

        public override Int32 GetInt32 (int ordinal)
        {
            return this.GetTypedValue<Int32> (ordinal, 11);
        }

        public UInt32 GetUInt32 (int ordinal)
        {
            // The int is widened to long and masked to its low 32 bits, so -1 becomes 4294967295.
            return (UInt32) ((4294967295L & GetInt32 (ordinal)));
        }

        public override Int64 GetInt64 (int ordinal)
        {
            return this.GetTypedValue<Int64> (ordinal, 12);
        }

        public UInt64 GetUInt64(int ordinal)
        {
            // The cast keeps the bit pattern in an unchecked context, so -1 becomes
            // 18446744073709551615.
            return (ulong) GetInt64 (ordinal);
        }

        public override String GetString(int ordinal)
        {
            return this.GetTypedValue<String> (ordinal, 16);
        }

        public override long GetBytes(int ordinal, long dataOffset, Byte[] buffer, int bufferOffset, int length)
        {
            Byte[] value = (Byte[]) reader.GetMappedValue(ordinal, 1);
            if (value == null)
            {
                this.ThrowInvalidValue ();
            }

            if (buffer == null)
            {
                // With no buffer, only the total byte length is returned, as ADO.NET callers
                // expect when sizing a buffer.
                return value.Length;
            }

            if (bufferOffset >= buffer.Length || bufferOffset < 0)
            {
                throw new IndexOutOfRangeException(nameof(bufferOffset));
            }

            // This checks the requested length before any truncation, so the buffer must have room
            // for the full request.
            if (buffer.Length < bufferOffset + length)
            {
                throw new IndexOutOfRangeException(nameof(bufferOffset));
            }

            if (dataOffset < 0)
            {
                throw new IndexOutOfRangeException(nameof(dataOffset));
            }

            if (value.Length < dataOffset + length)
            {
                // Trims the request to the bytes that remain: for 10 bytes at dataOffset 6 with
                // length 8, length becomes 4 and 4 bytes are copied.
                length = (int) (value.Length - dataOffset);
            }

            if (length > 0)
            {
                System.Buffer.BlockCopy(value, (int)dataOffset, buffer, bufferOffset, length);
                return length;
            }

            return 0;
        }

        public override long GetChars (int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length)
        {
            string value = this.GetString(ordinal);
            if(buffer == null)
            {
                // With no buffer, the string's full length is returned so the caller can size one.
                return value == null ? 0 : value.Length;
            }
            
            if (string.IsNullOrEmpty(value))
            {
                return 0;
            }

            int num = value.Length;

            // The count is the smallest of the characters left, the room left and the requested
            // length. For "abcdef" with dataOffset 2, a 10-char buffer at offset 0 and length 3,
            // the result is min(4, 10, 3) = 3, so "cde" is copied.
            int count = Math.Min(num - (int)dataOffset, buffer.Length - bufferOffset);

            count = Math.Min(count, length);

            int i = 0;

            while (i < count)
            {
                buffer[i + bufferOffset] = value[i + (int)dataOffset];
                i++;
            }

            return (long)count;
        }

        /// <summary>
        /// Shared by the typed getters: it fetches the value mapped to the requested code, throws
        /// on null, and lets the interceptor convert it first. Otherwise codes 17 and 6 are
        /// converted to TimeSpan and DateTime before unboxing.
        /// </summary>
        private T GetTypedValue<T> (int ordinal, int type)
        {
            object value = reader.GetMappedValue(ordinal, type);
            if (value == null)
            {
                this.ThrowInvalidValue ();
            }

            if (interceptor != null)
            {
                var raz = reader.GetColumns()[ordinal];
                if (interceptor.IsAutoIncrement (raz, type))
                {
                    return (T) (interceptor.ConvertValue(value, raz, type));
                }
            }

            switch (type)
            {
                case 17:
                    value = SchemaDefinitions.ToTimeSpan (value);
                    break;
                case 6:
                    value = SchemaDefinitions.ToDateTime (value);
                    break;
            }

            // This is an unboxing cast, so the boxed value must be exactly T; for example, a boxed
            // int read as Int64 throws InvalidCastException.
            return (T)value;
        }

        private void EnsureReadable ()
        {
            // Both checks depend on state that Close and Read maintain: reader is null after
            // Close, and isFinished is set once Read runs out of rows.
            if (reader == null)
            {
                throw ErrorHelper.Create (300, null, null);
            }

            if (isFinished)
            {
                throw ErrorHelper.Create (302, null, null);
            }
        }
        
        internal bool IsClosed ()
        {
            return reader == null;
        }

        private void ThrowInvalidValue ()
        {
            throw ErrorHelper.Create (401, null, null);
        }

        /// <summary>
        /// Called for each new result set; it refreshes the row flags, accumulates the
        /// affected-record count, and rebuilds the per-column caches that the getters index by
        /// ordinal.
        /// </summary>
        internal void LoadColumnMetadata ()
        {
            if (reader == null)
            {
                hasRows = false;
            }
            else
            {
                if (state == 1)
                {
                    hasRows = false;
                }
                else
                {
                    if (reader.HasRows ())
                    {
                        hasRows = true;
                        firstRowPending = true;
                    }
                    else
                    {
                        hasRows = false;
                    }

                    if ( recordsAffectedUnknown )
                    {
                        // A count left unknown by the previous result set is cleared before the
                        // new count is added.
                        recordsAffected = 0;
                    }

                    int rowCount = 0;
                    if (reader != null)
                    {
                        rowCount = reader.RowCount ();
                    }

                    // Trace: a result set with a row count of -1 stores -1 here; a following
                    // result set with a count of 4 first resets the total to 0 and then adds 4,
                    // giving 4.
                    recordsAffectedUnknown = (rowCount < 0);
                    if (recordsAffectedUnknown && recordsAffected <= 0)
                    {
                        recordsAffected = rowCount;
                    }
                    else if ( !recordsAffectedUnknown )
                    {
                        // Known counts accumulate across result sets, so counts of 3 and 2 give 5.
                        recordsAffected += rowCount;
                    }

                    isFinished = false;

                    //cached values
                    IColumnInfo[] meta = reader.GetColumns();
                    if (meta == null)
                    {
                        columnTypes = null;
                        columnOrdinals = null;
                    }
                    else
                    {
                        columnTypes = new int[meta.Length];
                        unsignedColumns = new bool[meta.Length];
                        columnOrdinals = new Hashtable();
                        for (int i = 0; i < meta.Length; i++)
                        {
                            columnTypes[i] = (int)meta[i].GetDataType ();
                            unsignedColumns[i] = StringUtil.ToBoolean (meta[i].GetProperty ("IsUnsigned"), false);

                            string columnName = meta[i].GetName ().ToLower();
                            // With duplicate names, the first column keeps the ordinal, so
                            // GetOrdinal returns the lowest index.
                            if (!columnOrdinals.ContainsKey(columnName))
                            {
                                columnOrdinals.Add (columnName, i);
                            }
                        }
                    }
                }
            }
        }

        public virtual List<Notice> GetNotices()
        {
            // Readers that do not implement IItemProvider yield null rather than an empty list.
            if ((reader == null) || !(reader is IItemProvider))
            {
                return null;
            }
            return ((IItemProvider) reader).GetItems();
        }

        public virtual void ClearNotices()
        {
            // Does nothing when the reader is closed or does not implement IItemProvider.
            if ((reader == null) || !(reader is IItemProvider))
            {
            }
            else
            {
                ((IItemProvider) reader).Refresh();
            }
        }
    }

    /// <summary>
    /// A base class for parameter collections
    /// </summary>
    internal abstract class ProviderParameterCollection : DbParameterCollection
    {
        protected ProviderParameterCollection ()
        {
        }
    }
    
    ///<summary>
    ///A base class for DbParameters
    ///</summary>
    internal abstract class ProviderParameter : DbParameter
    {
        internal DbType dbType;
        internal int size;
        internal object value;
        /// <summary>
        /// Tracks whether DbType was set explicitly; ResetDbType clears it along with the type.
        /// </summary>
        internal bool dbTypeSet;

        public ProviderParameter ()
        {
            dbTypeSet = false;
            // A size of -1 means no size was set.
            size = -1;
        }

        public override void ResetDbType()
        {
            // Reset goes back to DbType.Object and marks the type as not explicitly set.
            dbType = DbType.Object;
            dbTypeSet = false;
        }
    }

    /// <summary>
    /// A base class for all provider factory classes.
    /// It is the object that creates the provider elements:
    /// DataAdapter, Connection, Parameter, Command, CommandBuilder, DataReader, etc.
    /// </summary>
    internal abstract class ProviderDbFactory : DbProviderFactory
    {
        /// <summary>
        /// Constructor
        /// </summary>
        protected ProviderDbFactory ()
        {
        }
    }
}
