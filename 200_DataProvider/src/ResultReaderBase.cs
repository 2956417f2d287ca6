/*
 * Reads rows from a ResultSet and exposes them as a DbDataReader. AdvanceResultSet prepares each
 * result set: it reads the first row ahead to learn HasRows, and caches per-column type codes,
 * unsigned flags and a lowercase name-to-ordinal table. GetValue, GetOrdinal and the typed getters
 * rely on these caches. Read hands out the row that was read ahead before pulling further rows.
 * Typed getters go through Get<T>, which asks the result for the value under a type code, lets an
 * optional IColumnMapper convert it, and casts. A null result marks the reader closed; Close
 * raises the statement-executed and closed callbacks before releasing the result.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;

namespace DataProvider
{
    abstract public class ResultReaderBase : System.Data.Common.DbDataReader
    {
        /// <summary>
        /// Null means closed; Close sets it to null even when ResetCursor throws.
        /// </summary>
        private ResultSet result;
        private string tableSchemaName;
        /// <summary>
        /// Maps each lowercase column name to its first ordinal; null when the current result has
        /// no column metadata.
        /// </summary>
        private Hashtable fieldNameTable;
        /// <summary>
        /// Per-column type codes from GetPort, filled only by AdvanceResultSet; they choose the
        /// conversions in GetValue and GetFieldType.
        /// </summary>
        private int[] types;
        private bool[] unsigned;
        /// <summary>
        /// Running RecordsAffected total; see AdvanceResultSet for how negative counts are handled.
        /// </summary>
        private int totalRows;
        private int behavior;
        /// <summary>
        /// A value of 1 means cancelled: Read throws, and AdvanceResultSet reports no rows.
        /// </summary>
        private int cancelFlag;
        private IColumnMapper converter;
        /// <summary>
        /// Assigned when the statement-executed event is raised by Close or by NextResult, so Close
        /// raises it at most once.
        /// </summary>
        private ConnectionHandle clientStatement;
        private event EventHandler clientStatementExecutedEvent;
        /// <summary>
        /// Despite its name, this becomes true once ReadRow reports no more rows; Read then returns
        /// false and value access throws error 302.
        /// </summary>
        private bool IsInitialized = false;
        /// <summary>
        /// True when the previous result set reported a negative count; the next AdvanceResultSet
        /// then restarts totalRows from 0.
        /// </summary>
        private bool cumulativeResults = false;
        private bool hasRows = false;
        /// <summary>
        /// True while the row read ahead by AdvanceResultSet has not yet been returned by Read.
        /// </summary>
        private bool first = true;

        /// <summary>
        /// Invoked by the first Close on an open reader and then cleared.
        /// </summary>
        internal System.EventHandler closedHandler;

        internal void AddInfoHandler(EventHandler handler) { clientStatementExecutedEvent += handler; }

        internal ResultReaderBase(ResultSet result, string tableSchemaName, int behavior) { this.result = result; this.tableSchemaName = tableSchemaName; this.behavior = behavior; }
        ~ResultReaderBase() { try { this.Dispose(true); } catch { } }

        protected sealed override void Dispose(bool disposing) { try { Close(); } catch { } base.Dispose(true); GC.SuppressFinalize(this); }

        public override void Close()
        {
            // Raises the event only when NextResult has not already raised it; a second Close
            // finds result null and does nothing.
            if (result is ConnectionHandle && clientStatement == null) {
                clientStatement = (ConnectionHandle)result;
                if (clientStatementExecutedEvent != null) {
                    clientStatementExecutedEvent(clientStatement, new System.EventArgs());
                }
            }

            if (!IsClosedState()) {
                if (closedHandler != null) {
                    closedHandler(this, EventArgs.Empty);
                    closedHandler = null;
                }

                try { if (result != null) { result.ResetCursor(); } } finally { result = null; }
            }
        }

        public override bool NextResult()
        {
            if (IsClosedState()) throw ProviderErrors.CreateDbException(500, "Invalid attempt to call NextResult when reader is closed.");

            if (result is ResultCursor)
            {
                ResultCursor rs = result as ResultCursor;
                // A further result set needs its caches rebuilt and its first row read ahead
                // before Read is called.
                if (rs.AdvanceResult()) { this.AdvanceResultSet(); return true; }
                else if (rs is ConnectionHandle && clientStatementExecutedEvent != null)
                {
                    this.clientStatementExecutedEvent(result, new System.EventArgs());
                    clientStatement = (ConnectionHandle)rs;
                    return false;
                }
            }

            return false;
        }

        public override bool Read()
        {
            if (cancelFlag == 1) { throw ErrorFactory5.d("Cancel", "The operation is cancelled!"); }
            if (result == null) throw ProviderErrors.CreateDbException(300, null, null);

            // A current result that reports a non-negative count is skipped by moving to the next
            // result before reading.
            if (result is MultiResultReader && ((MultiResultReader)result).GetCurrent().GetRecordsAffected() >= 0) { this.NextResult(); }

            if (this.IsInitialized) { return false; }

            // For a two-row result, the first Read returns the row read ahead, the second calls
            // ReadRow and gets row 2, the third gets false and sets IsInitialized, and later calls
            // return false at once.
            if (this.hasRows && first)
            {
                first = false;
                this.IsInitialized = false;
            }
            else { this.IsInitialized = !result.ReadRow(); }

            return !this.IsInitialized;
        }

        public override IEnumerator GetEnumerator() { return new DbEnumerator(this); }
        public override string GetName(int i)
        {
            // An ordinal past the column array fails inside the array access, not with a provider
            // error.
            return result.GetColumns() == null ? string.Empty : result.GetColumns()[i].GetUnitName();
        }

        public override int GetOrdinal(string name)
        {
            // Lookup is case-insensitive through ToLower. It returns -1 when there is no column
            // metadata, and throws for a name that is not present.
            string loweredName = name.ToLower();
            return fieldNameTable == null ? -1 : fieldNameTable.ContainsKey(loweredName) ? (int)fieldNameTable[loweredName] : throw ErrorFactory5.d("DataException", "The column [{0}] does not exist", name);
        }

        public override DataTable GetSchemaTable()
        {
            // Any failure is rethrown as provider error 400 with the original exception as inner.
            try { return ReaderDefaults.p(result.GetColumns(), tableSchemaName, SchemaFlags.U(behavior) | SchemaFlags.C(behavior)); }
            catch (Exception ex) { throw ProviderErrors.CreateDbException(400, ex.Message, ex); }
        }

        public override object GetValue(int i)
        {
            this.ThrowIfResultNotSet(); object value = result.GetValue(i);
            // Null from the result becomes DBNull.Value before any conversion is applied.
            if (value == null) return DBNull.Value;

            int type = this.types[i];
            switch (type)
            {
                case 17: value = ReaderDefaults.d(value); break;
                case 5:
                case 6: value = ReaderDefaults.r(value); break;
                case 9: value = ReaderDefaults.U(value); break;
            }

            // A mapper that accepts the column takes precedence, so the unsigned handling below is
            // skipped for that column.
            if (converter != null)
            {
                ConnectionSettings5 f = result.GetColumns()[i];
                if (converter.CheckColumnLength(f, type))
                {
                    return converter.ConvertValue(value, f, type);
                }
            }

            // For unsigned columns with codes 10, 11 or 12, the value computed above is discarded
            // and the column is re-read through the unsigned getter.
            if (this.unsigned[i])
            {
                if (type == 10)
                {
                    return GetUInt16Value(i);
                }
                else if (type == 11)
                {
                    return GetUInt32Value(i);
                }
                else if (type == 12)
                {
                    return GetUInt64Value(i);
                }
            }

            return value;
        }

        public override int GetValues(object[] values)
        {
            if (values == null) throw new System.ArgumentNullException(ErrorFactory5.q("DataReader values are null."));
            this.ThrowIfResultNotSet();

            // Copies min(array length, FieldCount) values; e.g. an array of 10 with 4 columns
            // fills 4 and returns 4.
            int length = System.Math.Min(values.Length, FieldCount);

            for (int i = 0; i < length; i++)
            {
                values[i] = this.GetValue(i);
            }
            return length;
        }

        /// <summary>
        /// Runs the full GetValue path, including mapper conversion, just to test for DBNull.
        /// </summary>
        public override bool IsDBNull(int i) { return GetValue(i) is DBNull; }

        public override System.Type GetFieldType(int i)
        {
            // The unsigned flag is read from column metadata here rather than from the cached
            // unsigned array, and defaults to false without metadata.
            bool unsigned = false;
            ConnectionSettings5[] columns = result.GetColumns();
            if (columns != null && columns.Length > 0 && columns[i] != null)
            {
                unsigned = StringUtil.tX(columns[i].ResolveName("IsUnsigned"), false);
            }

            return ReaderDefaults.C(types[i], unsigned);
        }

        public override string GetDataTypeName(int i)
        {
            // Returns the assembly-qualified CLR type name, not a server type name.
            Type type = this.GetFieldType(i);
            return type != null ? type.AssemblyQualifiedName : null;
        }

        /// <summary>
        /// Each getter passes a type code to Get&lt;T&gt;; byte, sbyte and char share code 14.
        /// </summary>
        public override bool GetBoolean(int i) { return Get<bool>(i, 3); }
        public override byte GetByte(int i) { return Get<byte>(i, 14); }
        public sbyte GetSByteValue(int i) { return Get<sbyte>(i, 14); }
        public override char GetChar(int i) { return Get<char>(i, 14); }
        public override DateTime GetDateTime(int i) { return Get<DateTime>(i, 6); }
        public override decimal GetDecimal(int i) { return Get<decimal>(i, 7); }
        public override double GetDouble(int i) { return Get<double>(i, 8); }
        public override float GetFloat(int i) { return Get<float>(i, 15); }



        public override Guid GetGuid(int i)
        {
            // Fetched with code 16, the same code GetString uses, and then parsed unless the
            // mapper accepts the column under code 9.
            object oGuid = result.GetValueAt(i, 16);
            if (oGuid == null) this.ThrowOverflow();

            if (converter != null)
            {
                ConnectionSettings5 f = result.GetColumns()[i];
                if (converter.CheckColumnLength(f, 9))
                {
                    return (Guid)converter.ConvertValue(oGuid, f, 9);
                }
            }

            // A value that is not a string or does not parse results in error 401 instead of the
            // cast or format exception.
            try { return new Guid((string)oGuid); }
            catch (Exception) { this.ThrowOverflow(); return Guid.Empty; }
        }

        /// <summary>
        /// Signed and unsigned getters share codes 10, 11 and 12; only the final cast differs.
        /// </summary>
        public override Int16 GetInt16(int i) { return Get<Int16>(i, 10); }
        public UInt16 GetUInt16Value(int i) { return Get<UInt16>(i, 10); }

        public override int GetInt32(int i) { return Get<int>(i, 11); }
        public UInt32 GetUInt32Value(int i) { return Get<UInt32>(i, 11); }

        public override long GetInt64(int i) { return Get<long>(i, 12); }
        public UInt64 GetUInt64Value(int i) { return Get<UInt64>(i, 12); }

        public override string GetString(int i)
        {
            return Get<string>(i, 16);
        }


        public override long GetBytes(int i, long dataOffset, byte[] buffer, int bufferOffset, int length)
        {
            byte[] blob = (byte[])result.GetValueAt(i, 1);
            if (blob == null) this.ThrowOverflow();

            // A null buffer returns the full blob length, which lets callers size the buffer
            // first.
            if (buffer == null) { return (long)blob.Length; }
            if (bufferOffset >= buffer.Length || bufferOffset < 0) { throw new IndexOutOfRangeException("bufferOffset"); }
            // The buffer must fit the requested length before it is clamped to the data that
            // remains.
            if (buffer.Length < bufferOffset + length) { throw new IndexOutOfRangeException("bufferOffset"); }
            if (dataOffset < 0) { throw new IndexOutOfRangeException("dataOffset"); }
            // Clamps to what remains; e.g. a 10-byte blob with dataOffset 6 and length 8 copies 4
            // bytes.
            if (blob.Length < dataOffset + length) { length = (int)(blob.Length - dataOffset); }
            if (length > 0) { System.Buffer.BlockCopy(blob, (int)dataOffset, buffer, bufferOffset, length); return length; }
            return 0L;
        }

        public override long GetChars(int i, long dataOffset, char[] buffer, int bufferOffset, int length)
        {
            string data = GetString(i);
            if (buffer == null) { return data == null ? 0L : (long)data.Length; }
            if (string.IsNullOrEmpty(data)) { return 0L; }

            int dataLen = data.Length;
            // Copies min(remaining data, remaining buffer, length) chars; e.g. "hello" with
            // dataOffset 2, a 10-char buffer and length 2 copies "ll".
            int size = System.Math.Min(dataLen - (int)dataOffset, buffer.Length - bufferOffset);
            size = System.Math.Min(size, length);

            for (int n = 0; n < size; n++)
            {
                buffer[n + bufferOffset] = data[n + (int)dataOffset];
            }

            return size;
        }

        public DecimalValue GetBigDecimalValue(int i) { return this.Get<DecimalValue>(i, 1002); }
        internal System.TimeSpan GetTimeSpanValue(int i) { return this.Get<System.TimeSpan>(i, 17); }

        private T Get<T>(int ordinal, int targetType)
        {
            object value = result.GetValueAt(ordinal, targetType);
            // ThrowOverflow always throws error 401, so the return that follows is never reached.
            if (value == null) { this.ThrowOverflow(); return default(T); }

            if (converter != null)
            {
                ConnectionSettings5 f = result.GetColumns()[ordinal];
                if (converter.CheckColumnLength(f, targetType))
                {
                    return (T)converter.ConvertValue(value, f, targetType);
                }
            }

            switch (targetType)
            {
                case 17: value = ReaderDefaults.d(value); break;
                case 6: value = ReaderDefaults.r(value); break;
            }

            // This is a plain object cast, so the boxed value must already be of type T.
            T retValue = (T)value;

            return retValue;
        }

        private void ThrowIfResultNotSet()
        {
            // Error 300 means the reader is closed; error 302 means the rows have been exhausted.
            if (result == null) throw ProviderErrors.CreateDbException(300, null, null);
            if (IsInitialized == true) throw ProviderErrors.CreateDbException(302, null, null);
        }


        /// <summary>
        /// Throws when the reader is closed; returns 0 when the result has no column metadata.
        /// </summary>
        internal int ColumnCount() { if (result == null) throw ErrorFactory5.d("DataException", "No result set is currently available."); return result.GetColumns() == null ? 0 : result.GetColumns().Length; }
        internal int ReadRecordsAffected() { return totalRows; }
        internal int GetDepth() { return 0; }
        internal bool ReadHasRows() { return hasRows; }
        internal bool IsClosedState() { return this.result == null; }
        private void ThrowOverflow() { throw ProviderErrors.CreateDbException(401, null, null); }
        /// <summary>
        /// Prepares the current result set; it must run before value or ordinal lookups, because it
        /// builds every per-column cache.
        /// </summary>
        internal void AdvanceResultSet()
        {
            // The early returns leave totalRows and the column caches from the previous result
            // unchanged.
            if (this.result == null)
            {
                this.hasRows = false;
                return;
            }

            if (this.cancelFlag == 1)
            {
                this.hasRows = false;
                return;
            }

            // Reads the first row ahead; Read returns it later without calling ReadRow again.
            if (result.ReadRow())
            {
                this.hasRows = true;
                first = true;
            }
            else
            {
                this.hasRows = false;
            }

            // Counts 3 then 2 total 5. A first count of -1 sets the total to -1, and a following
            // count of 4 restarts it at 4. A -1 after 3 leaves the total at 3.
            bool negative = this.cumulativeResults;
            if (negative) { totalRows = 0; }

            int num = 0;
            if (this.result != null)
            {
                num = this.result.GetRecordsAffected();
            }

            this.cumulativeResults = num < 0;
            if (this.cumulativeResults && totalRows <= 0) { totalRows = num; }
            else if (!this.cumulativeResults) { totalRows += num; }

            this.IsInitialized = false;

            ConnectionSettings5[] f = this.result.GetColumns();
            if (f == null)
            {
                types = null;
                fieldNameTable = null;
                return;
            }

            types = new int[f.Length];
            unsigned = new bool[f.Length];
            fieldNameTable = new Hashtable();
            for (int i = 0; i < f.Length; ++i)
            {
                types[i] = f[i].GetPort();
                unsigned[i] = StringUtil.tX(f[i].ResolveName("IsUnsigned"), false);

                string name = f[i].GetUnitName().ToLower();
                // Duplicate column names keep the first ordinal, so GetOrdinal never finds the
                // later ones.
                if (!fieldNameTable.ContainsKey(name))
                {
                    fieldNameTable.Add(name, i);
                }
            }
        }
        /// <summary>
        /// A null mapper disables conversion in GetValue, GetGuid and Get&lt;T&gt;.
        /// </summary>
        internal void SetValueConverter(IColumnMapper x) { this.converter = x; }
        /// <summary>
        /// Only the value 1 counts as cancelled; any other value clears the state.
        /// </summary>
        internal void SetCancelState(int i) { cancelFlag = i; }

        public virtual System.Collections.Generic.List<ErrorInfo> GetWarnings() {
            // Returns null when the reader is closed or the result does not collect items.
            if (this.result != null && this.result is IItemCollector)
            {
                return ((IItemCollector)this.result).GetItems();
            }
            else { return null; }
        }

        public virtual void ClearWarnings() {
            if (this.result != null && this.result is IItemCollector)
            {
                ((IItemCollector)this.result).Flush();
            }
        }
    }
}
