/*
 * Provides ODBC-style helpers in three groups. ValueConverter copies raw bytes into caller
 * buffers, adding a terminator whose width depends on the target type code, and turns values into
 * text or encoded bytes. CatalogTable subclasses each declare a fixed column list through
 * AddColumn inside DefineColumns, collect rows whose values follow that column order, and expose
 * them through CreateReader, so DefineColumns must run before rows are added or a reader is built.
 * RewindableReader wraps another yP reader and adds one extra state that lets a caller step back
 * before the first row and read it again.
 */
namespace dxo200P
{
    internal sealed class ValueConverter
    {
        /// <summary>
        /// Sentinel returned by CopyToBuffer on failure; when it appears, the cause is in lastError
        /// and can be read through GetLastError.
        /// </summary>
        public static readonly System.Int32 ErrorResult = -10000;
        private System.Text.Encoding           charEncoding;
        private System.Text.Encoding           wcharEncoding;
        private System.IFormatProvider         formatProvider;
        private Mxe                            lastError;
        private System.Text.StringBuilder      messageLog;
        private CharBuffer                     charBuffer;
        private System.UInt64                  position;
        private System.UInt64                  length;
        /// <summary>
        /// Growable char array: Capacity always equals Data.Length, and Length counts the chars in
        /// use, so Reset empties the buffer without freeing or clearing the array.
        /// </summary>
        private sealed class CharBuffer
        {
            public System.Char[]    Data;
            public System.Int32     Capacity;
            public System.Int32     Length;

            public CharBuffer(System.Int32 capacity)
            {
                this.Length     = 0;
                Capacity        = capacity;
                Data            = new System.Char[capacity];
            }

            public void Reset()
            {
                Length = 0;
            }

            /// <summary>
            /// Doubles the array and hands Maj.Y the old contents. The byte count Capacity * 2 is
            /// computed before Capacity changes, and each Char is two bytes, so it equals the old
            /// array's full size: with 1024 chars, 2048 bytes are passed and the new array holds
            /// 2048 chars. Length is left as it was.
            /// </summary>
            public unsafe void Grow()
            {
                System.Char[]   previous    = this.Data;
                System.Int32    newCapacity = (Capacity * 2);
                Data                        = new System.Char[newCapacity];

                fixed (System.Char* source = previous)
                {
                    fixed (System.Char* destination = this.Data)
                    {
                        Maj.Y((System.Byte*)destination, (System.Byte*)source, (Capacity * 2));
                    }
                }

                // Updated only after the transfer so that the byte count above is based on the old
                // capacity.
                Capacity = newCapacity;
            }
        }

        /// <summary>
        /// Starts with a 1024-char buffer, position and length at zero, and no message log until
        /// SetMessageLog is called.
        /// </summary>
        public ValueConverter(System.Text.Encoding charEncoding, System.Text.Encoding wcharEncoding, System.Int32 charSize, System.Int32 wcharSize, System.IFormatProvider formatProvider)
        {
            this.charEncoding   = charEncoding;
            this.wcharEncoding  = wcharEncoding;
            this.formatProvider = formatProvider;
            messageLog          = null;
            charBuffer          = new CharBuffer(1024);
            position            = 0UL;
            length              = 0UL;
        }

        public void SetMessageLog(System.Text.StringBuilder log)
        {
            messageLog = log;
        }

        public void SetPosition(System.UInt64 value)
        {
            position = value;
        }

        public void SetLength(System.UInt64 value)
        {
            length = value;
        }

        /// <summary>
        /// Copies up to sourceLength bytes from source into target and returns the number of data
        /// bytes written, not counting any terminator. Type code -8 adds a zero terminator as wide
        /// as a wide char in wcharEncoding, code 1 adds one zero byte, and code -2 adds none. A
        /// null target or any other code returns ErrorResult and records the cause.
        /// </summary>
        public unsafe System.Int32 CopyToBuffer(System.Byte* source, System.Int32 sourceLength, System.Int32 targetType, System.Byte* target, System.Int64 targetLength)
        {
            System.Int32    available;
            System.Int32    count;
            System.Int32    terminatorSize;
            System.Int32    result;

            // A null target is rejected before the type is checked, so no code path writes through
            // a null pointer.
            if (null == target)
            {
                lastError   = Mxb.w;
                result      = ErrorResult;
            }
            else
            {
                switch (targetType)
                {
                    case -8:
                        // Terminator width in bytes: 2 when wcharEncoding equals Encoding.Unicode,
                        // 4 for UTF32, and 1 for UTF8 or any other encoding.
                        terminatorSize = ((System.Text.Encoding.Unicode.Equals(this.wcharEncoding))
                            ? 2
                            : ((System.Text.Encoding.UTF32.Equals(this.wcharEncoding))
                            ? 4
                            : ((System.Text.Encoding.UTF8.Equals(this.wcharEncoding))
                            ? 1
                            : 1)));

                        // A buffer that can hold only the terminator, or less, gets nothing
                        // written at all, not even a terminator, and the call returns 0.
                        if (targetLength <= terminatorSize)
                        {
                            result = 0;
                            break;
                        }

                        // Space is reserved for the terminator first. For example, targetLength 10
                        // with a 2-byte terminator leaves 8; with sourceLength 20 only 8 bytes are
                        // copied, the terminator fills bytes 8 and 9, and the call returns 8.
                        available = ((System.Int32)targetLength - terminatorSize);
                        count = ((sourceLength < available) ? sourceLength : available);

                        Maj.Y(target, source, count);

                        // The terminator goes right after the copied bytes and is written as one
                        // 2- or 4-byte zero, so the whole wide char is zero.
                        if (2 == terminatorSize)
                        {
                            *((System.Int16*)(target + count)) = 0;
                        }
                        else if (4 == terminatorSize)
                        {
                            *((System.Int32*)(target + count)) = 0;
                        }
                        else
                        {
                            target[count] = 0;
                        }

                        result = count;
                        break;

                    case -2:

                        // No terminator is written here, so the copy may fill the entire buffer.
                        // For example, sourceLength 5 and targetLength 8 copy 5 bytes and return
                        // 5.
                        count = ((sourceLength < targetLength) ? sourceLength : (System.Int32)targetLength);

                        Maj.Y(target, source, count);

                        result = count;
                        break;

                    case 1:

                        // One byte is kept for the zero terminator. targetLength 4 with
                        // sourceLength 10 copies 3 bytes, puts the zero at index 3 and returns 3.
                        if (targetLength <= 1)
                        {
                            result = 0;
                            break;
                        }

                        available = (System.Int32)targetLength - 1;
                        count = ((sourceLength < available) ? sourceLength : available);

                        Maj.Y(target, source, count);
                        target[count] = 0;

                        result = count;
                        break;

                    // Any type code other than -8, -2 and 1 fails with ErrorResult and records
                    // Mxb.q.
                    default:

                        lastError   = Mxb.q;
                        result      = ErrorResult;
                        break;
                }
            }

            return result;
        }

        /// <summary>
        /// lastError is only assigned on failure and no successful call resets it, so the value
        /// returned may come from an earlier call.
        /// </summary>
        public Mxe GetLastError()
        {
            Mxe error = lastError;
            return error;
        }

        /// <summary>
        /// Fills target with as many bytes as fit and returns any overflow in a new array. For
        /// example, sourceLength 10 and targetLength 4 copy 4 bytes, return 4, and give a 6-byte
        /// remainder. When the source fits, it is copied whole and remainder stays null.
        /// </summary>
        private unsafe System.Int32 SplitBytes(System.Byte* source, System.Int32 sourceLength, System.Byte* target, System.Int32 targetLength, out System.Byte[] remainder)
        {
            remainder = null;
            System.Int32 copied = 0;
            System.Int32 rest, result;

            // A targetLength of zero or less copies nothing and returns 0 with a null remainder.
            if (0 < targetLength)
            {
                rest = (sourceLength - targetLength);

                if (0 < rest)
                {
                    copied = targetLength;

                    Maj.Y(target, source, targetLength);
                    remainder = new System.Byte[rest];

                    fixed (System.Byte* pinned = remainder)
                    {
                        Maj.Y(pinned, (source + targetLength), rest);
                    }
                }
                else
                {
                    copied = sourceLength;
                    Maj.Y(target, source, sourceLength);
                }
            }

            {
                result  = copied;
                return result;
            }
        }

        /// <summary>
        /// Turns a value into text and reports whether that worked. Strings pass through unchanged.
        /// DateTime values get a fixed pattern chosen by typeCode, and every other value goes
        /// through Convert.ToString with the given provider.
        /// </summary>
        private static System.Boolean TryFormatString(System.Object value, System.Int32 typeCode, System.IFormatProvider provider, out System.String text)
        {
            System.DateTime date;
            System.Boolean ok;

            if (value is System.String)
            {
                text = (System.String)value;
                ok = true;
            }
            else
            {
                // A vy is replaced by what its gE returns before the type checks run, so a wrapped
                // DateTime still gets the date patterns below.
                if (value is vy)
                {
                    value = ((vy)value).gE();
                }

                try
                {
                    if (value is System.DateTime)
                    {
                        date = (System.DateTime)value;

                        // Code 5 gives a date only, code 17 a time only, and any other code gives
                        // date and time together. In custom patterns ':' is the culture time
                        // separator, so the provider decides which character appears there.
                        if (5 == typeCode)
                        {
                            text = date.ToString("yyyy-MM-dd", provider);
                        }
                        else if (17 == typeCode)
                        {
                            // Milliseconds are added only when nonzero, and FFF drops trailing
                            // zeros. For example, 120 ms formats as 14:05:09.12, while 0 ms uses
                            // the shorter pattern and gives 14:05:09.
                            if (0 < date.Millisecond)
                            {
                                text = date.ToString("HH:mm:ss.FFF", provider);
                            }
                            else
                            {
                                text = date.ToString("HH:mm:ss", provider);
                            }
                        }
                        else
                        {
                            if (0 < date.Millisecond)
                            {
                                text = date.ToString("yyyy-MM-dd HH:mm:ss.FFF", provider);
                            }
                            else
                            {
                                text = date.ToString("yyyy-MM-dd HH:mm:ss", provider);
                            }
                        }
                    }
                    else
                    {
                        // TimeSpan, numbers and any other non-DateTime value are formatted by
                        // Convert.ToString with the provider.
                        text = System.Convert.ToString(value, provider);
                    }

                    ok = true;
                }
                catch
                {
                    text = null;
                    ok = false;
                }
            }

            return ok;
        }

        /// <summary>
        /// Produces bytes for a value. A byte array is returned as the same array, not a copy.
        /// DateTime and TimeSpan are first turned into text by TryFormatString, and a string is
        /// encoded with the Encoding that Maj.d returns for codePage.
        /// </summary>
        private static System.Boolean TryGetBytes(System.Object value, System.Int32 typeCode, System.IFormatProvider provider, System.Int32 codePage, out System.Byte[] bytes)
        {
            System.String           text;
            System.Text.Encoding    encoding;
            System.Boolean          ok;

            if (value is System.Byte[])
            {
                bytes   = (System.Byte[])value;
                ok      = true;
            }
            else
            {
                try
                {
                    // If formatting fails, value stays a DateTime or TimeSpan and falls into the
                    // non-string branch, which returns false.
                    if ((value is System.DateTime) || (value is System.TimeSpan))
                    {
                        if (TryFormatString(value, typeCode, provider, out text))
                        {
                            value = text;
                        }
                    }

                    if (value is System.String)
                    {
                        encoding    = Maj.d(codePage);
                        bytes       = encoding.GetBytes((value as System.String));
                        ok          = true;
                    }
                    else
                    {
                        bytes   = null;
                        ok      = false;
                    }
                }
                catch
                {
                    bytes   = null;
                    ok      = false;
                }
            }
            return ok;
        }

        /// <summary>
        /// Reads a column through reader.RM. When columnInfo.p() is 3, the column is first read
        /// with code 3; a null result returns null, and a Boolean is mapped to 1 or 0 of the type
        /// that targetType selects.
        /// </summary>
        private static System.Object ReadAs(yP reader, System.Int32 column, System.Int32 targetType, OlT columnInfo)
        {
            System.Object value;

            if (3 == columnInfo.p())
            {
                value = reader.RM(column, 3);

                if (null == value)
                {
                    return null;
                }

                if (value is System.Boolean)
                {
                    System.Boolean flag = (System.Boolean)value;

                    // Code 3 returns the Boolean itself, 2 gives a Byte, 10 an Int16, 11 an Int32,
                    // 12 an Int64, 15 a Single, and 7, 8 or 21 a Double. For example, true with
                    // code 12 returns (Int64)1.
                    switch (targetType)
                    {
                        case 3:

                            return flag;

                        case 2:

                            return (flag ? (System.Byte)1 : (System.Byte)0);

                        case 10:

                            return (flag ? (System.Int16)1 : (System.Int16)0);

                        case 11:

                            return (flag ? (System.Int32)1 : (System.Int32)0);

                        case 12:

                            return (flag ? (System.Int64)1 : (System.Int64)0);

                        case 15:

                            return (flag ? (System.Single)1.0f : (System.Single)0.0f);

                        case 8:
                        case 7:
                        case 21:

                            return (flag ? (System.Double)1.0d : (System.Double)0.0d);

                    }
                }
            }

            // Reached for other columns, for non-Boolean values, and for target codes not listed
            // above; in the last two cases the column is read a second time, now with targetType.
            return reader.RM(column, targetType);
        }
    }
}
namespace dxo200P
{
    /// <summary>
    /// Base for in-memory catalog result sets. A subclass lists its columns in DefineColumns, rows
    /// are added whose values follow that column order, and CreateReader builds a query over those
    /// columns and returns the resulting reader.
    /// </summary>
    internal abstract class CatalogTable
    {
        /// <summary>
        /// Column set built by AddColumn; rows is created lazily by EnsureRows or AddRow and stays
        /// null until one of them runs.
        /// </summary>
        private DN          columns = new DN();
        private Rly<Rla>    rows    = null;
        private yq          context = null;

        protected void EnsureRows()
        {
            if (null == rows)
            {
                rows = new Rly<Rla>();
            }
        }

        [System.Runtime.CompilerServices.SpecialName]
        public abstract System.String GetTableName();

        public abstract void DefineColumns();

        /// <summary>
        /// Adds one column definition. ordinal is 1-based and is stored as ordinal - 1, so the
        /// first column ends up at 0. The table name from GetTableName fills both table-name slots
        /// of the definition.
        /// </summary>
        protected void AddColumn(System.Int32 ordinal, System.String name, Max kind, System.String sourceName)
        {
            System.Int32    dataType;
            System.Int32    size   = 0;

            // Integer maps to type 11 with size 4, SmallInt to 10 with size 2, and String to 16
            // with size 512. Date gives type 5 and any other kind gives 16, and both of these keep
            // size 0.
            switch (kind)
            {
                case Max.Integer:

                    dataType = 11;
                    size = 4;
                    break;

                case Max.SmallInt:

                    dataType = 10;
                    size = 2;
                    break;

                case Max.String:

                    dataType = 16;
                    size = 512;
                    break;

                case Max.Date:

                    dataType = 5;
                    break;

                default:

                    dataType = 16;
                    break;
            }

            ODw column = new ODw((ordinal - 1), System.String.Empty, System.String.Empty, GetTableName(), GetTableName(), name, name, dataType, 0, size, size, 0, false, false, false, true, true, false, false, System.String.Empty, System.String.Empty, new OMl<System.String>());
            columns.vx(column);
        }

        /// <summary>
        /// Creates the row list on first use, so rows can be added even if DefineColumns never
        /// called EnsureRows.
        /// </summary>
        public void AddRow(Rla row)
        {
            if (null == rows)
            {
                EnsureRows();
            }

            rows.Add(row);
        }

        public void SetContext(yq value)
        {
            context = value;
        }

        /// <summary>
        /// Builds a select list with one entry per defined column, in definition order, from each
        /// column's f() value. It then attaches a FROM target named __DUMMY_TABLE__ and hands the
        /// column set, the collected rows and that query to OSM, returning the reader from its f().
        /// </summary>
        public yP CreateReader(yq connection)
        {
            Oxc<OxP>    selectList  = new Oxc<OxP>();
            OlT         column;
            RlN<OlT>    enumerator  = columns.Fj().g();

            try
            {
                while (enumerator.MoveNext())
                {
                    column = enumerator.Current;
                    selectList.Add(new Oac(column.f()));
                }
            }
            finally
            {
                if (null != enumerator)
                {
                    ((System.IDisposable)enumerator).Dispose();
                }
            }

            OyH query = new OyH((GF)null);
            query.aG(selectList);
            query.al(new OGO("__DUMMY_TABLE__"));

            // rows may still be null here if neither EnsureRows nor AddRow has run; every subclass
            // in this namespace calls EnsureRows at the end of DefineColumns.
            OSM statement   = new OSM(connection, null).u(columns.W(), rows).Q(null, new Mak(columns), query, false);
            yP reader       = statement.f();
            return reader;
        }
    }
}
namespace dxo200P
{
    internal sealed class TablesCatalog : CatalogTable
    {
	    /// <summary>
	    /// Static keys and values shared with code that builds rows for this table; TableTypeKey is
	    /// also passed as the source name of the TABLE_TYPE column.
	    /// </summary>
	    public static System.String TableTypeKey = "ODBC_TABLE_TYPE";
	    public static System.String TableTypeTable = "TABLE";
	    public static System.String TableTypeView = "VIEW";

        [System.Runtime.CompilerServices.SpecialName]
        public override System.String GetTableName()
        {
            System.String name = "Tables";
            return name;
        }

        public override void DefineColumns()
        {
            AddColumn(1, "TABLE_CAT", Max.String, "catalogname");
            AddColumn(2, "TABLE_SCHEM", Max.String, "schemaname");
            AddColumn(3, "TABLE_NAME", Max.String, "tablename");
            AddColumn(4, "TABLE_TYPE", Max.String, TableTypeKey);
            AddColumn(5, "REMARKS", Max.String, "");
            // Creating the row list here means a table with no matching rows still gives
            // CreateReader an empty list.
            EnsureRows();
        }
    }
}
namespace dxo200P
{
    internal sealed class StatisticsCatalog : CatalogTable
    {
        /// <summary>
        /// Rows collected and adjusted before CommitRows moves them into the base row list;
        /// rowComparison caches the comparer delegate across all instances.
        /// </summary>
        private OMl<Rla>    pendingRows   = new OMl<Rla>();
        private static System.Comparison<Rla>   rowComparison;

        [System.Runtime.CompilerServices.SpecialName]
        public override System.String GetTableName()
        {
            System.String name = "Statistics";
            return name;
        }

        public override void DefineColumns()
        {
            AddColumn(1, "TABLE_CAT", Max.String, "CatalogName");
            AddColumn(2, "TABLE_SCHEM", Max.String, "SchemaName");
            AddColumn(3, "TABLE_NAME", Max.String, "TableName");
            AddColumn(4, "NON_UNIQUE", Max.SmallInt, "NON_UNIQUE");
            AddColumn(5, "INDEX_QUALIFIER", Max.String, "");
            AddColumn(6, "INDEX_NAME", Max.String, "INDEX_NAME");
            AddColumn(7, "TYPE", Max.SmallInt, "TYPE");
            AddColumn(8, "ORDINAL_POSITION", Max.SmallInt, "Ordinal");
            AddColumn(9, "COLUMN_NAME", Max.String, "ColumnName");
            AddColumn(10, "ASC_OR_DESC", Max.String, "");
            AddColumn(11, "CARDINALITY", Max.Integer, "CARDINALITY");
            AddColumn(12, "PAGES", Max.Integer, "PAGES");
            AddColumn(13, "FILTER_CONDITION", Max.String, "FILTER_CONDITION");
            EnsureRows();
        }

        /// <summary>
        /// Each addition re-runs NormalizeRows over every pending row, so rows added earlier are
        /// checked again once a second row arrives.
        /// </summary>
        public void AddStatistic(Rla row)
        {
            pendingRows.Add(row);
            NormalizeRows();
        }

        /// <summary>
        /// Orders rows by the value Q(3) returns, read as an Int32. A null row sorts before a
        /// non-null row, and a null value sorts before a non-null value.
        /// </summary>
        private static System.Int32 CompareRows(Rla first, Rla second)
        {
            System.Object    firstValue;
            System.Object    secondValue;
            System.Int32     result;

            if ((null == first) && (null == second))
            {
                result = 0;
            }
            else if (null == first)
            {
                result = -1;
            }
            else if (null == second)
            {
                result = 1;
            }
            else
            {
                firstValue = first.Q(3);
                secondValue = second.Q(3);

                if ((null != firstValue) && (null != secondValue))
                {
                    // The difference gives the sign: 5 against 2 gives 3, so the first row sorts
                    // after the second; equal values give 0.
                    result = (((System.Int32)firstValue) - ((System.Int32)secondValue));
                }
                else if (null != firstValue)
                {
                    result = 1;
                }
                else if (null != secondValue)
                {
                    result = -1;
                }
                else
                {
                    result = 0;
                }
            }

            return result;
        }

        /// <summary>
        /// The comparison delegate is created once on first use and passed to pendingRows.m.
        /// </summary>
        public void SortRows()
        {
            if (null == rowComparison) { rowComparison = new System.Comparison<Rla>(CompareRows); }
            pendingRows.m(rowComparison);
        }

        /// <summary>
        /// Copies pending rows into the base table in their current order, so SortRows should run
        /// first if ordering matters. pendingRows is not cleared, so a second call adds the same
        /// rows again.
        /// </summary>
        public void CommitRows()
        {
            RlN<Rla> enumerator = pendingRows.g();

            try
            {
                while (enumerator.MoveNext())
                {
                    AddRow(enumerator.Current);
                }
            }
            finally
            {
                if (null != enumerator)
                {
                    ((System.IDisposable)enumerator).Dispose();
                }
            }
        }

        /// <summary>
        /// Once at least two rows are pending, each row whose Q(3) value is zero gets index 3 and
        /// index 5 set to null and index 6 set to 0. With only one pending row, nothing changes.
        /// </summary>
        private void NormalizeRows()
        {
            System.Int32    count       = 0;
            System.Boolean  multiple    = false;
            RlN<Rla>        enumerator  = pendingRows.g();

            try
            {
                while (enumerator.MoveNext())
                {
                    // Counting stops at two because the method only needs to know whether more
                    // than one row exists.
                    ++count;
                    if (2 <= count)
                    {
                        multiple   = true;
                        break;
                    }
                }
            }
            finally
            {
                if (null != enumerator)
                {
                    ((System.IDisposable)enumerator).Dispose();
                }
            }

            if (multiple)
            {
                enumerator = pendingRows.g();

                try
                {
                    while (enumerator.MoveNext())
                    {
                        Rla row = enumerator.Current;

                        // This cast assumes index 3 holds a boxed Int32 or null; a null there,
                        // including one set by an earlier call to this method, is skipped.
                        if (null != row.Q(3) && ((System.Int32)row.Q(3)) == 0)
                        {
                            row.Q(null, 3);
                            row.Q(null, 5);
                            row.Q(0, 6);
                        }
                    }
                }
                finally
                {
                    if (null != enumerator)
                    {
                        ((System.IDisposable)enumerator).Dispose();
                    }
                }
            }
        }
    }
}
namespace dxo200P
{
    /// <summary>
    /// Column list for the SpecialColumns result; ColumnSizeKey is the source name given to
    /// COLUMN_SIZE.
    /// </summary>
    internal sealed class SpecialColumnsCatalog : CatalogTable
    {
        public static System.String ColumnSizeKey = "ODBC_COLUMN_TYPE_COLUMN_SIZE";

        [System.Runtime.CompilerServices.SpecialName]
        public override System.String GetTableName()
        {
            System.String name = "SpecialColumns";
            return name;
        }

        public override void DefineColumns()
        {
            AddColumn(1, "SCOPE", Max.SmallInt, "SCOPE");
            AddColumn(2, "COLUMN_NAME", Max.String, "ColumnName");
            AddColumn(3, "DATA_TYPE", Max.SmallInt, "DataType");
            AddColumn(4, "TYPE_NAME", Max.String, "DataTypeName");
            AddColumn(5, "COLUMN_SIZE", Max.Integer, ColumnSizeKey);
            AddColumn(6, "BUFFER_LENGTH", Max.Integer, "BUFFER_LENGTH");
            AddColumn(7, "DECIMAL_DIGITS", Max.SmallInt, "NumericScale");
            AddColumn(8, "PSEUDO_COLUMN", Max.SmallInt, "PSEUDO_COLUMN");
            EnsureRows();
        }
    }
}

namespace dxo200P
{
    internal sealed class ProceduresCatalog : CatalogTable
    {
        [System.Runtime.CompilerServices.SpecialName]
        public override System.String GetTableName()
        {
            System.String name = "Procedures";
            return name;
        }

        public override void DefineColumns()
        {
            // Columns declared with an empty source name here and in the other catalogs still
            // count toward the column order that row values must follow.
            AddColumn(1, "PROCEDURE_CAT", Max.String, "PROCEDURE_CAT");
            AddColumn(2, "PROCEDURE_SCHEM", Max.String, "PROCEDURE_SCHEM");
            AddColumn(3, "PROCEDURE_NAME", Max.String, "PROCEDURE_NAME");
            AddColumn(4, "NUM_INPUT_PARAMS", Max.String, "");
            AddColumn(5, "NUM_OUTPUT_PARAMS", Max.String, "");
            AddColumn(6, "NUM_RESULT_SETS", Max.String, "");
            AddColumn(7, "REMARKS", Max.String, "");
            AddColumn(8, "PROCEDURE_TYPE", Max.SmallInt, "PROCEDURE_TYPE");
            EnsureRows();
        }
    }
}
namespace dxo200P
{
    internal sealed class ForeignKeysCatalog : CatalogTable
    {
        [System.Runtime.CompilerServices.SpecialName]
        public override System.String GetTableName()
        {
            System.String name = "ForeignKeys";
            return name;
        }

        public override void DefineColumns()
        {
            AddColumn(1, "PKTABLE_CAT", Max.String, "PKTABLE_CAT");
            AddColumn(2, "PKTABLE_SCHEM", Max.String, "PKTABLE_SCHEM");
            AddColumn(3, "PKTABLE_NAME", Max.String, "PKTABLE_NAME");
            AddColumn(4, "PKCOLUMN_NAME", Max.String, "PKCOLUMN_NAME");
            AddColumn(5, "FKTABLE_CAT", Max.String, "FKTABLE_CAT");
            AddColumn(6, "FKTABLE_SCHEM", Max.String, "FKTABLE_SCHEM");
            AddColumn(7, "FKTABLE_NAME", Max.String, "FKTABLE_NAME");
            AddColumn(8, "FKCOLUMN_NAME", Max.String, "FKCOLUMN_NAME");
            AddColumn(9, "KEY_SEQ", Max.SmallInt, "KEY_SEQ");
            AddColumn(10, "UPDATE_RULE", Max.SmallInt, "UPDATE_RULE");
            AddColumn(11, "DELETE_RULE", Max.SmallInt, "DELETE_RULE");
            AddColumn(12, "FK_NAME", Max.String, "FK_NAME");
            AddColumn(13, "PK_NAME", Max.String, "PK_NAME");
            AddColumn(14, "DEFERRABILITY", Max.SmallInt, "DEFERRABILITY");
            EnsureRows();
        }
    }
}
namespace dxo200P
{
    internal sealed class PrimaryKeysCatalog : CatalogTable
    {
        [System.Runtime.CompilerServices.SpecialName]
        public override System.String GetTableName()
        {
            System.String name = "PrimaryKeys";
            return name;
        }

        public override void DefineColumns()
        {
            AddColumn(1, "TABLE_CAT", Max.String, "CatalogName");
            AddColumn(2, "TABLE_SCHEM", Max.String, "SchemaName");
            AddColumn(3, "TABLE_NAME", Max.String, "TableName");
            AddColumn(4, "COLUMN_NAME", Max.String, "ColumnName");
            AddColumn(5, "KEY_SEQ", Max.SmallInt, "KEY_SEQ");
            AddColumn(6, "PK_NAME", Max.String, "PK_NAME");
            EnsureRows();
        }
    }
}
namespace dxo200P
{
    internal sealed class ProcedureColumnsCatalog : CatalogTable
    {
        /// <summary>
        /// Instance defaults only; nothing in this class reads them.
        /// </summary>
        private System.Int32    odbcVersion     = 3;
        private System.Boolean  catalogsEnabled = true;
        private System.Boolean  schemasEnabled  = false;

        [System.Runtime.CompilerServices.SpecialName]
        public override System.String GetTableName()
        {
            System.String name = "ProcedureColumns";
            return name;
        }

        public override void DefineColumns()
        {
            AddColumn(1, "PROCEDURE_CAT", Max.String, "PROCEDURE_CAT");
            AddColumn(2, "PROCEDURE_SCHEM", Max.String, "PROCEDURE_SCHEM");
            AddColumn(3, "PROCEDURE_NAME", Max.String, "PROCEDURE_NAME");
            AddColumn(4, "COLUMN_NAME", Max.String, "COLUMN_NAME");
            AddColumn(5, "COLUMN_TYPE", Max.SmallInt, "COLUMN_TYPE");
            AddColumn(6, "DATA_TYPE", Max.SmallInt, "DATA_TYPE");
            AddColumn(7, "TYPE_NAME", Max.String, "TYPE_NAME");
            AddColumn(8, "COLUMN_SIZE", Max.Integer, "COLUMN_SIZE");
            AddColumn(9, "BUFFER_LENGTH", Max.Integer, "BUFFER_LENGTH");
            AddColumn(10, "DECIMAL_DIGITS", Max.SmallInt, "scale");
            AddColumn(11, "NUM_PREC_RADIX", Max.SmallInt, "");
            AddColumn(12, "NULLABLE", Max.SmallInt, "NULLABLE");
            AddColumn(13, "REMARKS", Max.String, "description");
            AddColumn(14, "COLUMN_DEF", Max.String, "");
            AddColumn(15, "SQL_DATA_TYPE", Max.SmallInt, "SQL_DATA_TYPE");
            AddColumn(16, "SQL_DATETIME_SUB", Max.SmallInt, "");
            AddColumn(17, "CHAR_OCTET_LENGTH", Max.Integer, "");
            AddColumn(18, "ORDINAL_POSITION", Max.Integer, "ORDINAL_POSITION");
            AddColumn(19, "IS_NULLABLE", Max.String, "IS_NULLABLE");
            EnsureRows();
        }
    }
}
namespace dxo200P
{
    internal sealed class ColumnsCatalog : CatalogTable
    {
	    /// <summary>
	    /// Static keys; several are the source names of the matching columns in DefineColumns.
	    /// </summary>
	    public static System.String DataTypeKey = "ODBC_COLUMN_TYPE_DATA_TYPE";
	    public static System.String SqlDataTypeKey = "ODBC_COLUMN_TYPE_SQL_DATA_TYPE";
	    public static System.String NullableKey = "ODBC_COLUMN_TYPE_NULLABLE";
	    public static System.String IsNullableKey = "ODBC_COLUMN_TYPE_IS_NULLABLE";
	    public static System.String OrdinalPositionKey = "ODBC_COLUMN_TYPE_ORDINAL_POSITION";
	    public static System.String ColumnSizeKey = "ODBC_COLUMN_TYPE_COLUMN_SIZE";

        /// <summary>
        /// settings, odbcVersion and patternMode are fixed at construction and feed type sizing and
        /// pattern matching during LoadColumns.
        /// </summary>
        private Mxq                settings;
        private System.Int32       odbcVersion  = 3;
        private System.Int32       patternMode  = 0;

        public ColumnsCatalog(Mxq settings, System.Int32 odbcVersion, System.Int32 patternMode)
        {
            this.settings       = settings;
            this.odbcVersion    = odbcVersion;
            this.patternMode    = patternMode;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public override System.String GetTableName()
        {
            System.String name = "Columns";
            return name;
        }

        public override void DefineColumns()
        {
            AddColumn(1, "TABLE_CAT", Max.String, "CatalogName");
            AddColumn(2, "TABLE_SCHEM", Max.String, "SchemaName");
            AddColumn(3, "TABLE_NAME", Max.String, "TableName");
            AddColumn(4, "COLUMN_NAME", Max.String, "ColumnName");
            AddColumn(5, "DATA_TYPE", Max.SmallInt, DataTypeKey);
            AddColumn(6, "TYPE_NAME", Max.String, "TYPE_NAME");
            AddColumn(7, "COLUMN_SIZE", Max.Integer, ColumnSizeKey);
            AddColumn(8, "BUFFER_LENGTH", Max.Integer, "BUFFER_LENGTH");
            AddColumn(9, "DECIMAL_DIGITS", Max.SmallInt, "DECIMAL_DIGITS");
            AddColumn(10, "NUM_PREC_RADIX", Max.SmallInt, "");
            AddColumn(11, "NULLABLE", Max.SmallInt, NullableKey);
            AddColumn(12, "REMARKS", Max.String, "Description");
            AddColumn(13, "COLUMN_DEF", Max.String, "");
            AddColumn(14, "SQL_DATA_TYPE", Max.SmallInt, SqlDataTypeKey);
            AddColumn(15, "SQL_DATETIME_SUB", Max.SmallInt, "");
            AddColumn(16, "CHAR_OCTET_LENGTH", Max.Integer, "CHAR_OCTET_LENGTH");
            AddColumn(17, "ORDINAL_POSITION", Max.Integer, OrdinalPositionKey);
            AddColumn(18, "IS_NULLABLE", Max.String, IsNullableKey);
            EnsureRows();
        }

        /// <summary>
        /// Reads each row of a schema reader and adds one catalog row for each column whose
        /// catalog, schema and table names match the patterns. The DATA_TYPE, size, buffer and
        /// scale values are derived through MxU helpers, and the 18 row values are added in the
        /// same order as the 18 columns in DefineColumns.
        /// </summary>
        public void LoadColumns(yP reader, System.String catalogPattern, System.String schemaPattern, System.String tablePattern, System.Boolean includeCatalog, System.Boolean includeSchema)
        {
            DN     schema   = new DN(reader.Mx());
            MxP    typeInfo = new MxP();

            while (reader.Mv())
            {
                Rla     row = new Rla();
                
                // Catalog and schema names are read only when the matching include flag is set;
                // otherwise they stay null, and Matches then compares the pattern with an empty
                // string.
                System.String catalog = includeCatalog ? ((System.String)reader.SU(schema.Y("CatalogName", null))) : null;
                System.String schemaName = includeSchema ? ((System.String)reader.SU(schema.Y("SchemaName", null))) : null;
                System.String table = ((System.String)reader.SU(schema.Y("TableName", null)));
                System.String column = ((System.String)reader.SU(schema.Y("ColumnName", null)));

                if (Matches(catalogPattern, catalog, true) && Matches(schemaPattern, schemaName, false) && Matches(tablePattern, table, false))
                {
                    System.Boolean isKey        = System.Convert.ToBoolean(reader.SU(schema.Y("IsKey", null)));
                    System.Boolean isNullable   = System.Convert.ToBoolean(reader.SU(schema.Y("IsNullable", null)));
                    // Ordinal is read 0-based and stored 1-based, so schema ordinal 0 becomes
                    // ORDINAL_POSITION 1.
                    System.Int32 ordinal        = (System.Convert.ToInt32(reader.SU(schema.Y("Ordinal", null))) + 1);
                    System.Int64 length         = System.Convert.ToInt64(reader.SU(schema.Y("Length", null)));
                    System.Int32 rawPrecision   = System.Convert.ToInt32(reader.SU(schema.Y("NumericPrecision", null)));
                    System.Int32 rawScale       = System.Convert.ToInt32(reader.SU(schema.Y("NumericScale", null)));
                    System.Int32 providerType   = ((System.Int32)reader.SU(schema.Y("DataType", null)));
                    // The provider type is mapped through MxU.Y and then MxU.r, using the ODBC
                    // version, the column length and settings, to get the type code reported in
                    // DATA_TYPE and SQL_DATA_TYPE.
                    System.Int32 sqlType        = MxU.Y(Mxl.Provider, Mxl.Odbc, providerType, 0);
                    System.Int32 odbcType       = MxU.r(sqlType, odbcVersion, (System.Int32)length, settings);

                    // A mapped type of 0 stops the whole load with an exception, so one column
                    // that cannot be mapped ends the listing for every table.
                    if (0 == odbcType)
                    {
                        throw new System.SystemException(UT.Re("Invalid data type"));
                    }
                    else
                    {
                        MxU.i(odbcType, ref typeInfo);
                    }

                    // Column size is worked out in stages: first from sqlType, length and
                    // precision; then adjusted for sqlType only when mapping changed the type;
                    // then for odbcType; and finally by MxU.u using the key flag and settings.
                    System.Int64 columnSize     = MxU.C(sqlType, length, rawPrecision);

                    if (odbcType != sqlType)
                    {
                        columnSize = MxU.i(MxD.ColumnSize, sqlType, columnSize, rawPrecision, rawScale);
                    }

                    columnSize = MxU.i(MxD.ColumnSize, odbcType, columnSize, rawPrecision, rawScale);

                    columnSize = MxU.u(odbcType, columnSize, isKey, settings);

                    // Precision and scale are taken from the final column size, and the buffer
                    // length from those, so the order of these steps matters.
                    System.Int32 precision       = (System.Int32)MxU.i(MxD.Precision, odbcType, columnSize, rawPrecision, rawScale);
                    System.Int16 decimalDigits   = (System.Int16)MxU.i(MxD.Scale, odbcType, columnSize, precision, rawScale);

                    System.Int64 bufferLength    = MxU.i(MxD.BufferLength, odbcType, columnSize, precision, decimalDigits);
                    bufferLength                 = MxU.o(odbcType, bufferLength);

                    // CHAR_OCTET_LENGTH repeats the buffer length when any of the three MxU checks
                    // on odbcType is true; otherwise it is 0.
                    System.Int64 octetLength     = (MxU.s(odbcType) || MxU.E(odbcType) || MxU.C(odbcType)) ? bufferLength : 0;

                    row.Add(catalog);
                    row.Add(schemaName);
                    row.Add(table);
                    row.Add(column);
                    row.Add(odbcType);
                    row.Add(typeInfo.C());

                    // The mask keeps the low 31 bits, so the value is never negative. For example,
                    // 5 stays 5, while -1 becomes 2147483647.
                    row.Add((System.Int32)(2147483647 & columnSize));
                    row.Add((System.Int32)(2147483647 & bufferLength));

                    row.Add(decimalDigits);
                    row.Add(typeInfo.Y());
                    row.Add(isNullable ? 1 : 0);
                    row.Add(reader.SU(schema.Y("Description", null)));
                    // Placeholder for COLUMN_DEF, which is never filled.
                    row.Add(null);
                    row.Add(odbcType);
                    row.Add(typeInfo.W());
                    row.Add((System.Int32)(2147483647 & octetLength));
                    row.Add(ordinal);
                    // IS_NULLABLE is text, while the NULLABLE column above holds 1 or 0 from the
                    // same flag.
                    row.Add(isNullable ? "YES" : "NO");

                    AddRow(row);
                }
            }
        }

        /// <summary>
        /// A null pattern matches everything. Otherwise single quotes are trimmed from both sides
        /// of the pattern and the value, a null value becomes an empty string, and the result comes
        /// from MaT.yH or Fe.hW.
        /// </summary>
        private System.Boolean Matches(System.String pattern, System.String value, System.Boolean isCatalog)
        {
            System.Boolean exact;

            if (null != pattern)
            {
                pattern = pattern.Trim('\'');
                value = (null != value) ? value.Trim('\'') : System.String.Empty;

                exact = false;

                // MaT.yH is chosen only when patternMode is 0 and, for catalogs, odbcVersion is 3.
                // For example, a catalog pattern with patternMode 0 and odbcVersion 2 goes to
                // Fe.hW, and any pattern with a nonzero patternMode goes to Fe.hW too.
                if (0 == patternMode)
                {
                    if (isCatalog)
                    {
                        exact = (3 == odbcVersion);
                    }
                    else
                    {
                        exact = true;
                    }
                }

                exact = exact ? MaT.yH(pattern, value) : Fe.hW(pattern, value);
            }
            else
            {
                exact = true;
            }

            return exact;
        }
    }
}
namespace dxo200P
{
    /// <summary>
    /// Type-list catalog whose rows come from Myc entries; settings can cap the reported
    /// COLUMN_SIZE.
    /// </summary>
    internal sealed class TypeInfoCatalog : CatalogTable
    {
        private Mxq settings;

        [System.Runtime.CompilerServices.SpecialName]
        public override System.String GetTableName()
        {
            System.String name = "TypeInfo";
            return name;
        }

        public TypeInfoCatalog(Mxq settings)
        {
            this.settings = settings;
        }

        public override void DefineColumns()
        {
            AddColumn(1, "TYPE_NAME", Max.String, "TYPE_NAME");
            AddColumn(2, "DATA_TYPE", Max.SmallInt, "DATA_TYPE");
            AddColumn(3, "COLUMN_SIZE", Max.Integer, "COLUMN_SIZE");
            AddColumn(4, "LITERAL_PREFIX", Max.String, "LITERAL_PREFIX");
            AddColumn(5, "LITERAL_SUFFIX", Max.String, "LITERAL_SUFFIX");
            AddColumn(6, "CREATE_PARAMS", Max.String, "CREATE_PARAMS");
            AddColumn(7, "NULLABLE", Max.SmallInt, "NULLABLE");
            AddColumn(8, "CASE_SENSITIVE", Max.SmallInt, "CASE_SENSITIVE");
            AddColumn(9, "SEARCHABLE", Max.SmallInt, "SEARCHABLE");
            AddColumn(10, "UNSIGNED_ATTRIBUTE", Max.SmallInt, "UNSIGNED_ATTRIBUTE");
            AddColumn(11, "FIXED_PREC_SCALE", Max.SmallInt, "FIXED_PREC_SCALE");
            AddColumn(12, "AUTO_UNIQUE_VALUE", Max.SmallInt, "AUTO_UNIQUE_VALUE");
            AddColumn(13, "LOCAL_TYPE_NAME", Max.String, "LOCAL_TYPE_NAME");
            AddColumn(14, "MINIMUM_SCALE", Max.SmallInt, "MINIMUM_SCALE");
            AddColumn(15, "MAXIMUM_SCALE", Max.SmallInt, "MAXIMUM_SCALE");
            AddColumn(16, "SQL_DATA_TYPE", Max.SmallInt, "SQL_DATA_TYPE");
            AddColumn(17, "SQL_DATETIME_SUB", Max.SmallInt, "SQL_DATETIME_SUB");
            AddColumn(18, "NUM_PREC_RADIX", Max.Integer, "NUM_PREC_RADIX");
            AddColumn(19, "INTERVAL_PRECISION", Max.SmallInt, "INTERVAL_PRECISION");
            EnsureRows();
        }

        /// <summary>
        /// Unboxes a nullable value, or gives a boxed Int32 0 when it has no value, whatever T is;
        /// a null short? therefore yields an int 0.
        /// </summary>
        private static System.Object ValueOrZero<T>(System.Nullable<T> value) where T : struct
        {
            System.Object result = value.HasValue ? (System.Object)value.Value : (System.Object)0;
            return result;
        }

        /// <summary>
        /// Adds one row for a type code and returns a message saying whether the type was added or
        /// is not supported. Code 0 instead processes a fixed list of codes in turn and joins their
        /// messages with no separator.
        /// </summary>
        public System.String AddType(System.Int32 sqlType)
        {
            System.Text.StringBuilder report = new System.Text.StringBuilder();

            if (0 == sqlType)
            {
                // 26 nonzero codes, so each recursive call goes to the single-type branch and the
                // recursion is only one level deep.
                System.Int32[] allTypes = new System.Int32[]
                {
                    1, 12, -1, -8, -9, -10, 5, -6, 4, -5, 7, 6, 3, 8,
                    -7, -2, -3, -4, 2, -11, 91, 92, 93, 9, 10, 11
                };

                foreach (System.Int32 type in allTypes)
                {
                    report.Append(AddType(type));
                }
            }
            else
            {
                Myy<Mya> entry = Myc.V((Mya)sqlType);

                // A code with no entry, or an entry whose o() is null, adds no row and only
                // reports that the type is not supported.
                if ((null != entry) && (null != entry.o()))
                {
                    var info = entry.o();
                    Rla row = new Rla();

                    row.Add(info.B);
                    row.Add(info.c);

                    // A positive limit from settings.A() caps COLUMN_SIZE. For example, a limit of
                    // 8000 reports 8000 for a type size of 2147483647; a limit of 0 or less leaves
                    // the size unchanged.
                    if ((0 < settings.A()) && (info.T > settings.A()))
                    {
                        row.Add(settings.A());
                    }
                    else
                    {
                        row.Add(info.T);
                    }

                    row.Add(info.e);
                    row.Add(info.R);
                    row.Add(info.w);
                    row.Add(info.L);
                    row.Add(info.N);
                    row.Add(info.i);
                    // The 19 values below follow the 19 columns of DefineColumns in order, with
                    // missing nullable fields reported as 0.
                    row.Add(ValueOrZero(info.fup));
                    row.Add(info.fuq);
                    row.Add(ValueOrZero(info.u));
                    row.Add(info.J);
                    row.Add(ValueOrZero(info.g));
                    row.Add(ValueOrZero(info.x));
                    row.Add(info.s);
                    row.Add(ValueOrZero(info.o));
                    row.Add(ValueOrZero(info.fur));
                    row.Add(ValueOrZero(info.a));

                    AddRow(row);
                    report.Append(System.String.Format("The type '{0}' is added.", sqlType));
                }
                else
                {
                    report.Append(System.String.Format("The type '{0}' is not supported.", sqlType));
                }
            }

            return report.ToString();
        }
    }
}
namespace dxo200P
{
    /// <summary>
    /// Passes every call on to an inner reader, but tracks its own position so that a reader
    /// sitting on its first row can step back once and then step forward to the same row without
    /// moving the inner reader.
    /// </summary>
    internal sealed class RewindableReader : yP
    {
        /// <summary>
        /// -1 before the first row, 0 on the first row, counting up from there, and -2 after
        /// stepping back from row 0.
        /// </summary>
        private System.Int32 position;
        private yP           inner;

        public RewindableReader(yP source)
        {
            inner       = source;
            position    = -1;
        }

        /// <summary>
        /// Moving to -1 while on row 0 only marks the -2 state and does not call the inner reader;
        /// any other move is passed on, and on success position becomes the requested value.
        /// </summary>
        public System.Boolean SD(System.Int32 a)
        {
            System.Boolean moved;

            // Example: after one successful Mv, position is 0; SD(-1) sets -2, and the next Mv
            // returns to 0 while the inner reader still holds its first row.
            if ((-1 == a) && (0 == position))
            {
                position    = -2;
                moved       = true;
            }
            else if (null != inner && inner.SD(a))
            {
                position    = a;
                moved       = true;
            }
            else
            {
                moved   = false;
            }

            return moved;
        }

        public void SP(PO a)
        {
            inner.SP(a);
        }

        public void MF()
        {
            inner.MF();
        }

        public System.Int32 Ma()
        {
            System.Int32 result = inner.Ma();
            return result;
        }

        public OlT[] Mx()
        {
            OlT[] result = inner.Mx();
            return result;
        }

        public System.Int32 My()
        {
            System.Int32 result = inner.My();
            return result;
        }

        public System.Object SU(System.Int32 a)
        {
            System.Object result = inner.SU(a);
            return result;
        }

        public System.Object RM(System.Int32 a, System.Int32 c)
        {
            System.Object result = inner.RM(a, c);
            return result;
        }

        public System.Boolean Mv()
        {
            System.Boolean moved;

            // From the stepped-back state, this returns to row 0 without calling the inner reader,
            // so the row it already holds is read again.
            if (position == -2)
            {
                position    = 0;
                moved       = true;
            }
            else
            {
                // On success the inner reader has advanced, and the local counter follows it.
                if (null != inner && inner.Mv())
                {
                    position++;
                    moved = true;
                }
                else
                {
                    moved = false;
                }
            }

            return moved;
        }

        /// <summary>
        /// Stepping back from row 0 is handled locally by entering -2; from any other position the
        /// inner reader moves back and the counter drops by one.
        /// </summary>
        public System.Boolean MM()
        {
            System.Boolean moved;

            if (position == 0)
            {
                position    = -2;
                moved       = true;
            }
            else
            {
                if (inner.MM())
                {
                    position--;
                    moved = true;
                }
                else
                {
                    moved = false;
                }
            }

            return moved;
        }
    }
}
