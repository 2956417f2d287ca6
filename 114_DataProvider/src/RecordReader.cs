/*
 * Exposes a row-by-row reader built from a cursor and a query string, where nearly every member
 * passes its work to the base type Es. Read, NextResult, GetSchemaTable, Close, the typed getters
 * and the name and type lookups call the base member of the same name. Depth, FieldCount, HasRows,
 * IsClosed and RecordsAffected come from the base helpers l, H, I, G and T. Callers step through
 * rows with Read and through result sets with NextResult, then read columns by ordinal or by name.
 * A finalizer calls Close, so a reader dropped without being closed is still closed when it is
 * finalized.
 */
using System;
using System.Data;
using System.Security.Permissions;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Data.SqlTypes;
using System.Text;
using System.Reflection.Emit;
using System.Xml.Serialization;
using Microsoft.SqlServer.Server;
using Microsoft.Win32;

namespace DataProvider
{
    internal class RecordReader : Es
    {
        /// <summary>
        /// Hands the cursor and query straight to the base constructor; this type declares no
        /// fields of its own.
        /// </summary>
        internal RecordReader(IRecordCursor cursor, string query)
            : base(cursor, query)
        {
        }

        ~RecordReader()
        {
            // Finalizers run in no fixed order, so objects this reader refers to may already have
            // been finalized when this Close runs.
            Close();
        }

        public void AddChangedHandler(EventHandler handler)
        {
            // Adds the handler to the base member n with +=, so passing the same delegate twice
            // subscribes it twice.
            base.n += handler;
        }


        public override object this[int ordinal]
        {
            get
            {
                // Calls base.GetValue directly rather than this type's GetValue override, which
                // gives the same value because that override only forwards to the base.
                object value = base.GetValue(ordinal);
                return value;
            }
        }

        public override object this[string name]
        {
            get
            {
                // Resolves the name with base.GetOrdinal and then reuses the ordinal indexer, so
                // whatever ordinal that lookup returns is the column that is read.
                object value = this[base.GetOrdinal(name)];
                return value;
            }
        }

        public override int Depth
        {
            get
            {
                // The value comes from the base helper l, not from a base Depth property.
                int depth = this.l();
                return depth;
            }
        }

        public override int FieldCount
        {
            get
            {
                int count = this.H();
                return count;
            }
        }

        public override bool HasRows
        {
            get
            {
                bool hasRows = this.I();
                return hasRows;
            }
        }

        public override bool IsClosed
        {
            get
            {
                bool closed = this.G();
                return closed;
            }
        }

        public override int RecordsAffected
        {
            get
            {
                int affected = this.T();
                return affected;
            }
        }

        public override int VisibleFieldCount
        {
            get
            {
                // Unlike FieldCount, which comes from H, this returns the base property, so the
                // two counts are reached by different paths.
                return base.VisibleFieldCount;
            }
        }

        public override bool Read()
        {
            // The typed getters below read from whichever row this call lands on.
            bool result = base.Read();
            return result;
        }

        public override bool NextResult()
        {
            bool result = base.NextResult();
            return result;
        }

        public override DataTable GetSchemaTable()
        {
            DataTable table = base.GetSchemaTable();
            return table;
        }

        public override void Close()
        {
            // The finalizer also calls this method, so Close can run twice: once from a caller and
            // once more at finalization.
            base.Close();
        }

        public override string GetName(int ordinal)
        {
            string result = base.GetName(ordinal);
            return result;
        }

        public override object GetValue(int ordinal)
        {
            object result = base.GetValue(ordinal);
            return result;
        }

        public override int GetValues(object[] values)
        {
            // The count comes from base.GetValues, and the same call fills the values array.
            int result = base.GetValues(values);
            return result;
        }

        public override bool IsDBNull(int ordinal)
        {
            bool result = base.IsDBNull(ordinal);
            return result;
        }

        public override Type GetFieldType(int ordinal)
        {
            Type result = base.GetFieldType(ordinal);
            return result;
        }

        public override string GetDataTypeName(int ordinal)
        {
            string result = base.GetDataTypeName(ordinal);
            return result;
        }

        public override bool GetBoolean(int ordinal)
        {
            bool result = base.GetBoolean(ordinal);
            return result;
        }

        public override byte GetByte(int ordinal)
        {
            byte result = base.GetByte(ordinal);
            return result;
        }

        public override char GetChar(int ordinal)
        {
            char result = base.GetChar(ordinal);
            return result;
        }

        public override DateTime GetDateTime(int ordinal)
        {
            DateTime result = base.GetDateTime(ordinal);
            return result;
        }

        public override decimal GetDecimal(int ordinal)
        {
            decimal result = base.GetDecimal(ordinal);
            return result;
        }

        public override double GetDouble(int ordinal)
        {
            double result = base.GetDouble(ordinal);
            return result;
        }

        public override float GetFloat(int ordinal)
        {
            float result = base.GetFloat(ordinal);
            return result;
        }

        public override Guid GetGuid(int ordinal)
        {
            Guid result = base.GetGuid(ordinal);
            return result;
        }

        public override short GetInt16(int ordinal)
        {
            short result = base.GetInt16(ordinal);
            return result;
        }

        public override int GetInt32(int ordinal)
        {
            int result = base.GetInt32(ordinal);
            return result;
        }

        public override long GetInt64(int ordinal)
        {
            long result = base.GetInt64(ordinal);
            return result;
        }

        public override string GetString(int ordinal)
        {
            string result = base.GetString(ordinal);
            return result;
        }

        public int FindOrdinal(string name)
        {
            // Public alias for base.GetOrdinal, the same lookup that the string indexer uses.
            int result = base.GetOrdinal(name);
            return result;
        }

        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length)
        {
            // Every argument passes through unchanged: dataOffset is a position in the column's
            // data, bufferOffset is a position in buffer, and the long that is returned comes from
            // the base call.
            long result = base.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length);
            return result;
        }

        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length)
        {
            // Same pass-through as GetBytes, but the base call reads into a char buffer.
            long result = base.GetChars(ordinal, dataOffset, buffer, bufferOffset, length);
            return result;
        }
    }
}
