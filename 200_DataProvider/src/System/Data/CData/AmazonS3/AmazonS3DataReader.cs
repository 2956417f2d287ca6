/*
 * Exposes ResultReaderBase as a public reader with the standard DbDataReader properties. Each
 * getter also has an overload that takes a column name; the name is resolved case-insensitively
 * through GetOrdinal and then the ordinal version is called. The Closed event stores its handlers
 * in the base's closedHandler, which Close invokes once. CDataBigDecimal wraps the DecimalValue
 * returned by the big-decimal getter. The two event-argument classes pass their arguments
 * unchanged to the DbDataAdapter row-updating and row-updated event types.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;

namespace System.Data.CData.AmazonS3
{
    using DataProvider;

    public class AmazonS3DataReader : DataProvider.ResultReaderBase
    {

        internal AmazonS3DataReader(ResultSet results, string schemaTableName, int behavior) : base(results, schemaTableName, behavior) {

        }

        /// <summary>
        /// Handlers run at most once, on the first Close of an open reader, and are then cleared.
        /// </summary>
        public event EventHandler Closed
        {
            add {
                closedHandler += value;
            }
            remove
            {
                closedHandler -= value;
            }
            
        }


        /// <summary>
        /// Goes through GetValue, so null columns come back as DBNull.Value and mapper conversions
        /// apply.
        /// </summary>
        public override object this[int ordinal] { get { object v = base.GetValue(ordinal); return v; } }
        /// <summary>
        /// Unknown names throw from GetOrdinal before any value is read.
        /// </summary>
        public override object this[string name] { get { object v = this[base.GetOrdinal(name)]; return v; } }
        /// <summary>
        /// Always 0; nested readers are not produced.
        /// </summary>
        public override int Depth { get { int v = GetDepth(); return v; } }
        /// <summary>
        /// Throws when the reader is closed instead of returning 0.
        /// </summary>
        public override int FieldCount { get { int v = ColumnCount(); return v; } }
        /// <summary>
        /// Reflects the row read ahead for the current result set, not whether Read has been
        /// called.
        /// </summary>
        public override bool HasRows { get { bool v = ReadHasRows(); return v; } }
        public override bool IsClosed { get { bool v = IsClosedState(); return v; } }
        /// <summary>
        /// Follows the totalRows rules in AdvanceResultSet, so it can be negative.
        /// </summary>
        public override int RecordsAffected { get { int v = ReadRecordsAffected(); return v; } }
        public override int VisibleFieldCount { get { int v = base.VisibleFieldCount; return v; } }
        public override bool Read() { bool v = base.Read(); return v; }
        public override bool NextResult() { bool v = base.NextResult(); return v; }
        public override DataTable GetSchemaTable() { DataTable v = base.GetSchemaTable(); return v; }
        public override string GetName(int ordinal) { string v = base.GetName(ordinal); return v; }
        public override object GetValue(int ordinal) { object v = base.GetValue(ordinal); return v; }
        /// <summary>
        /// The name lookup adds one hash lookup per call; for repeated reads, resolve the ordinal
        /// once.
        /// </summary>
        public object GetValue(string name) { object v = this.GetValue(GetOrdinal(name)); return v; }
        public override int GetValues(object[] values) { int v = base.GetValues(values); return v; }
        public override bool IsDBNull(int ordinal) { bool v = base.IsDBNull(ordinal); return v; }
        public bool IsDBNull(string name) { bool v = this.IsDBNull(GetOrdinal(name)); return v; }
        public override Type GetFieldType(int ordinal) { Type v = base.GetFieldType(ordinal); return v; }
        public Type GetFieldType(string name) { Type v = this.GetFieldType(GetOrdinal(name)); return v; }
        public override string GetDataTypeName(int ordinal) { string v = base.GetDataTypeName(ordinal); return v; }
        public string GetDataTypeName(string name) { string v = this.GetDataTypeName(GetOrdinal(name)); return v; }
        public override bool GetBoolean(int ordinal) { bool v = base.GetBoolean(ordinal); return v; }
        public bool GetBoolean(string name) { bool v = this.GetBoolean(GetOrdinal(name)); return v; }
        public override byte GetByte(int ordinal) { byte v = base.GetByte(ordinal); return v; }
        public byte GetByte(string name) { byte v = this.GetByte(GetOrdinal(name)); return v; }
        /// <summary>
        /// sbyte shares type code 14 with byte and char and differs only in the final cast.
        /// </summary>
        public sbyte GetSByte(int ordinal) { sbyte v = this.GetSByteValue(ordinal); return v; }
        public sbyte GetSByte(string name) { sbyte v = this.GetSByte(GetOrdinal(name)); return v; }
        public override char GetChar(int ordinal) { char v = base.GetChar(ordinal); return v; }
        public char GetChar(string name) { char v = this.GetChar(GetOrdinal(name)); return v; }
        public override DateTime GetDateTime(int ordinal) { DateTime v = base.GetDateTime(ordinal); return v; }
        public DateTime GetDateTime(string name) { DateTime v = this.GetDateTime(GetOrdinal(name)); return v; }
        /// <summary>
        /// Goes through the internal TimeSpan getter with code 17, the same code GetValue uses for
        /// its conversion.
        /// </summary>
        public TimeSpan GetTimeSpan(int ordinal) { TimeSpan v = this.GetTimeSpanValue(ordinal); return v; }
        public TimeSpan GetTimeSpan(string name) { TimeSpan v = this.GetTimeSpanValue(GetOrdinal(name)); return v; }
        public override decimal GetDecimal(int ordinal) { decimal v = base.GetDecimal(ordinal); return v; }
        public decimal GetDecimal(string name) { decimal v = this.GetDecimal(GetOrdinal(name)); return v; }
        public override double GetDouble(int ordinal) { double v = base.GetDouble(ordinal); return v; }
        public double GetDouble(string name) { double v = this.GetDouble(GetOrdinal(name)); return v; }
        public override float GetFloat(int ordinal) { float v = base.GetFloat(ordinal); return v; }
        public float GetFloat(string name) { float v = this.GetFloat(GetOrdinal(name)); return v; }
        public override Guid GetGuid(int ordinal) { Guid v = base.GetGuid(ordinal); return v; }
        public Guid GetGuid(string name) { Guid v = this.GetGuid(GetOrdinal(name)); return v; }
        public override Int16 GetInt16(int ordinal) { Int16 v = base.GetInt16(ordinal); return v; }
        public Int16 GetInt16(string name) { Int16 v = this.GetInt16(GetOrdinal(name)); return v; }
        public override int GetInt32(int ordinal) { int v = base.GetInt32(ordinal); return v; }
        public int GetInt32(string name) { int v = this.GetInt32(GetOrdinal(name)); return v; }
        public override long GetInt64(int ordinal) { long v = base.GetInt64(ordinal); return v; }
        public long GetInt64(string name) { long v = this.GetInt64(GetOrdinal(name)); return v; }
        /// <summary>
        /// Unsigned getters reuse the signed type codes; the result must already hold the unsigned
        /// type for the cast to succeed.
        /// </summary>
        public UInt16 GetUInt16(int ordinal) { UInt16 v = this.GetUInt16Value(ordinal); return v; }
        public UInt16 GetUInt16(string name) { UInt16 v = this.GetUInt16(GetOrdinal(name)); return v; }
        public UInt32 GetUInt32(int ordinal) { UInt32 v = this.GetUInt32Value(ordinal); return v; }
        public UInt32 GetUInt32(string name) { UInt32 v = this.GetUInt32(GetOrdinal(name)); return v; }
        public UInt64 GetUInt64(int ordinal) { UInt64 v = this.GetUInt64Value(ordinal); return v; }
        public UInt64 GetUInt64(string name) { UInt64 v = this.GetUInt64(GetOrdinal(name)); return v; }
        public override string GetString(int ordinal) { string v = base.GetString(ordinal); return v; }
        public string GetString(string name) { string v = this.GetString(GetOrdinal(name)); return v; }
        public override int GetOrdinal(string name) { int v = base.GetOrdinal(name); return v; }
        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) { long v = base.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length); return v; }
        /// <summary>
        /// As with the ordinal version, a null buffer returns the total blob length.
        /// </summary>
        public long GetBytes(string name, long dataOffset, byte[] buffer, int bufferOffset, int length) { long v = this.GetBytes(GetOrdinal(name), dataOffset, buffer, bufferOffset, length); return v; }
        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) { long v = base.GetChars(ordinal, dataOffset, buffer, bufferOffset, length); return v; }
        public long GetChars(string name, long dataOffset, char[] buffer, int bufferOffset, int length) { long v = this.GetChars(GetOrdinal(name), dataOffset, buffer, bufferOffset, length); return v; }
        /// <summary>
        /// Each call creates a new wrapper around a freshly read DecimalValue.
        /// </summary>
        public CDataBigDecimal GetBigDecimal(int ordinal) { CDataBigDecimal v = new CDataBigDecimal(this.GetBigDecimalValue(ordinal)); return v; }
        public CDataBigDecimal GetBigDecimal(string name) { CDataBigDecimal v = this.GetBigDecimal(GetOrdinal(name)); return v; }
        /// <summary>
        /// Returns null when the current result collects no warnings or the reader is closed.
        /// </summary>
        public override List<ErrorInfo> GetWarnings() { List<ErrorInfo> v = base.GetWarnings(); return v; }
        public override void ClearWarnings() { base.ClearWarnings(); }
    }

    /// <summary>
    /// Thin wrapper: each method forwards to the wrapped DecimalValue, and the constructor is
    /// internal, so only the reader creates instances.
    /// </summary>
    public class CDataBigDecimal
    {
        internal CDataBigDecimal(DecimalValue bigDecimal) {
            _bigDecimal = bigDecimal;
        }
        DecimalValue _bigDecimal;

        public int GetScale() { int temp = _bigDecimal.GetScale(); return temp; }
        public int GetPrecision() { int temp = _bigDecimal.GetPrecision(); return temp; }
        public bool IsPositive() { bool temp = _bigDecimal.IsNegative(); return temp; }
        public override string ToString() { string temp = _bigDecimal.ToString(); return temp; }
    }

    /// <summary>
    /// Adds no members; the arguments go straight to RowUpdatingEventArgs.
    /// </summary>
    internal sealed class TemplateRowUpdatingEventArgs : RowUpdatingEventArgs
    {
        public TemplateRowUpdatingEventArgs(
                  DataRow row,
                  IDbCommand command,
                  StatementType statementType,
                  System.Data.Common.DataTableMapping tableMapping
              )
        : base(row, command, statementType, tableMapping)
        {
        }
    }
    /// <summary>
    /// Adds no members; the arguments go straight to RowUpdatedEventArgs.
    /// </summary>
    internal sealed class TemplateRowUpdatedEventArgs : RowUpdatedEventArgs
    {
        public TemplateRowUpdatedEventArgs(
                  DataRow row,
                  IDbCommand command,
                  StatementType statementType,
                  System.Data.Common.DataTableMapping tableMapping
              )
        : base(row, command, statementType, tableMapping)
        {
        }
    }


}
