/*
 * Holds one ODBC descriptor record: the attributes of one column or parameter, plus the data,
 * indicator and length pointers an application binds. It also computes the values the record does
 * not store. The constructor fills defaults through Init and then attaches the owning
 * OdbcDescHandle and the column number. That handle's ArraySize and BindType drive the offset
 * arithmetic in GetIndicator when parameter arrays are bound, and ReadData applies the same
 * arithmetic using a binding type passed in by the caller. SetConciseType derives Type and
 * DatetimeIntervalCode from a concise type through TypeIdentity, and ReadData hands the bound
 * buffer at the computed offset to CTypeReader. Input accumulates bytes into execData across
 * calls, and Clone copies every attribute into a new record.
 */
using System;
using System.Collections.Generic;

namespace TorreDex
{
    /// <summary>
    /// Descriptor read/cached by SQLDescribeParam and SQLColAttr
    /// </summary>
    internal sealed class OdbcDescRecord : ICloneable
    {
        private bool isCType;
        /// <summary>
        /// One-based column or parameter number; Index subtracts one from it.
        /// </summary>
        private int columnNumber;

        /// <summary>
        /// Bytes collected by Input across successive calls. It is null until Input first creates
        /// it, and it is shared by reference with any record produced by Clone.
        /// </summary>
        internal List<byte> execData;
        /// <summary>
        /// Owning descriptor whose ArraySize and BindType GetIndicator reads; when it is null,
        /// GetIndicator uses offset 0.
        /// </summary>
        private OdbcDescHandle desc;
        
        public int AutoUniqueValue; // 11 (SQL_DESC_AUTO_UNIQUE_VALUE)
        public string BaseColumnName; // 22 (SQL_DESC_BASE_COLUMN_NAME)
        public string BaseTableName; // 23 (SQL_DESC_BASE_TABLE_NAME)
        public int CaseSensitive; // 12 (SQL_DESC_CASE_SENSITIVE)
        public string CatalogName; // 17 (SQL_DESC_CATALOG_NAME)
        /// <summary>2 (SQL_DESC_CONCISE_TYPE)</summary>
        public short ConciseType;
        public int? CachedType;
        /// <summary>1010 (SQL_DESC_DATA_PTR)</summary>
        public IntPtr DataPtr;
        /// <summary>1007 (SQL_DESC_DATETIME_INTERVAL_CODE)</summary>
        public short DatetimeIntervalCode;
        /// <summary>26 (SQL_DESC_DATETIME_INTERVAL_PRECISION)</summary>
        private short? datetimeIntervalPrecision;
        /// <summary>6 (SQL_DESC_DISPLAY_SIZE)</summary>
        public int DisplaySize;
        /// <summary>9 (SQL_DESC_FIXED_PREC_SCALE)</summary>
        public short FixedPrecScale;
        /// <summary>1009 (SQL_DESC_INDICATOR_PTR)</summary>
        private IntPtr indicatorPtr;
        /// <summary>18 (SQL_DESC_LABEL)</summary>
        public string Label;
        /// <summary>1003 (SQL_DESC_LENGTH)</summary>
        public int Length;
        /// <summary>27 (SQL_DESC_LITERAL_PREFIX)</summary>
        public string LiteralPrefix;
        /// <summary>28 (SQL_DESC_LITERAL_SUFFIX)</summary>
        public string LiteralSuffix;
        /// <summary>29 (SQL_DESC_LOCAL_TYPE_NAME)</summary>
        public string LocalTypeName;
        /// <summary>1011 (SQL_DESC_NAME)</summary>
        public string Name;
        /// <summary>1008 (SQL_DESC_NULLABLE)</summary>
        public short Nullable;
        /// <summary>32 (SQL_DESC_NUM_PREC_RADIX)</summary>
        public int? numPrecRadix;
        /// <summary>1013 (SQL_DESC_OCTET_LENGTH)</summary>
        public int OctetLength;
        /// <summary>1004 (SQL_DESC_OCTET_LENGTH_PTR)</summary>
        public IntPtr OctetLengthPtr;
        /// <summary>33 (SQL_DESC_PARAMETER_TYPE)</summary>
        public short ParameterType;
        /// <summary>1005 (SQL_DESC_PRECISION)</summary>
        private short? precision;
        /// <summary>35 (SQL_DESC_ROWVER)</summary>
        public short RowVer;
        /// <summary>1006 (SQL_DESC_SCALE)</summary>
        public short Scale;
        /// <summary>16 (SQL_DESC_SCHEMA_NAME)</summary>
        public string SchemaName;
        /// <summary>13 (SQL_DESC_SEARCHABLE)</summary>
        public short Searchable;
        /// <summary>15 (SQL_DESC_TABLE_NAME)</summary>
        public string TableName;
        /// <summary>1002 (SQL_DESC_TYPE)</summary>
        public short Type;
        /// <summary>14 (SQL_DESC_TYPE_NAME)</summary>
        public string TypeName;
        /// <summary>1012 (SQL_DESC_UNNAMED)</summary>
        public short Unnamed;
        /// <summary>10 (SQL_DESC_UPDATABLE)</summary>
        public short Updatable;

        #region [.ctor.]

        /// <summary>
        /// Init runs first because it resets columnNumber to 0; assigning the arguments afterwards
        /// keeps Init from overwriting them.
        /// </summary>
        public OdbcDescRecord(OdbcDescHandle desc, int columnNumber)
        {
            Init();

            this.desc = desc;
            this.columnNumber = columnNumber;
        }

        #endregion
        #region [.properties.]

        /// <summary>
        /// Return indicator of the given set.
        /// If the indicator pointer is not defined returns 0.
        /// </summary>
        /// <param name="paramSetIndex"></param>
        /// <returns></returns>
        public int GetIndicator(int paramSetIndex)
        {
            // Byte offset of this parameter set's indicator. With more than one set, column-wise
            // binding (BindType 0) steps by the pointer size, so on a 64-bit process set 2 sits at
            // offset 16. Row-wise binding steps by BindType, the row length, so set 2 with a
            // 40-byte row sits at offset 80. A single set or no descriptor keeps the offset at 0.
            int offset = 0;
            if (desc != null && desc.ArraySize > 1)
            {
                if (desc.BindType == 0/*Columns*/)
                {
                    int sizeptr = IntPtr.Size;// (same as ODBC compares with 8 or 4 to know architecture, this method is quick dirty)

                    offset = paramSetIndex * sizeptr;
                }
                else
                {
                    offset = paramSetIndex * desc.BindType;
                }
            }
            // Without a bound indicator there is nothing to read, so 0 is returned whatever the
            // set index.
            if (IndicatorPtr == IntPtr.Zero)
            {
                return 0;
            }
            int ind;
            // Reads a 32-bit int from the indicator buffer at the computed offset.
            OdbcMarshal.ReadMemory<int>(IndicatorPtr, offset, out ind, 0);
            return ind;
        }
        /// <summary>
        /// Returns true if data at execution
        /// </summary>
        /// <param name="paramSetIndex">paramset index</param> 
        public bool IsDataAtExec(int paramSetIndex)
        {
            int ind = GetIndicator(paramSetIndex);
            // An indicator counts as data-at-execution when it equals SQL_DATA_AT_EXEC or is -100
            // or below, the range ODBC uses for length-at-execution markers. For example, -110
            // returns true while -1 returns false.
            return (ind == (int)ODBC_Constants.SQL_DATA_AT_EXEC || ind <= -100);
        }

        public short DatetimeIntervalPrecision
        {
            get
            {
                // An explicitly set value wins; otherwise interval types default to 2 and every
                // other type to 0.
                if (datetimeIntervalPrecision.HasValue)
                {
                    return datetimeIntervalPrecision.Value;
                }
                else if (Type == (short)SQL_Type.SQL_INTERVAL)
                {
                    return 2;
                }
                else
                {
                    return 0;
                }
            }
            set
            {
                datetimeIntervalPrecision = value;
            }
        }
        public short Precision
        {
            get
            {
                if (precision.HasValue)
                {
                    return precision.Value;
                }
                // Unset precision falls back to GetPrecision on Type, for example 6 for
                // SQL_INTERVAL and 10 for SQL_NUMERIC.
                return GetPrecision(this.Type);
            }
            set
            {
                precision = value;
            }
        }
        public int NumPrecRadix
        {
            get
            {
                // Init assigns 0 through this property's setter, so numPrecRadix already has a
                // value after construction. The switch below applies only once the public field is
                // set back to null.
                if (numPrecRadix.HasValue)
                {
                    return numPrecRadix.Value;
                }
                // Fallback radix: 10 for the listed integer types, 2 for the floating types and 0
                // for anything else.
                switch (Type)
                {
                    case (short)C_Type.SQL_C_UTINYINT:
                    case (short)C_Type.SQL_C_UBIGINT:
                    case (short)C_Type.SQL_C_STINYINT:
                    case (short)C_Type.SQL_C_SBIGINT:
                    case (short)C_Type.SQL_C_ULONG:
                    case (short)C_Type.SQL_C_USHORT:
                    case (short)C_Type.SQL_C_SLONG:
                    case (short)C_Type.SQL_C_SSHORT:
                    case (short)SQL_Type.SQL_TINYINT:
                    case (short)SQL_Type.SQL_INTEGER:
                    case (short)SQL_Type.SQL_SMALLINT:
                        return 10;

                    case (short)SQL_Type.SQL_REAL:
                    case (short)SQL_Type.SQL_DOUBLE:
                        return 2;
                }
                return 0;
            }
            set
            {
                numPrecRadix = value;
            }
        }
        public IntPtr IndicatorPtr
        {
            get
            {
                var val = indicatorPtr;
                return val;
            }
            set { indicatorPtr = value; }
        }
        public short Unsigned
        {
            get
            {
                // Reports 1 only for the four unsigned C integer types; every other Type,
                // including the SQL integer types, gives 0.
                switch (Type)
                {
                    case (short)C_Type.SQL_C_UTINYINT:
                    case (short)C_Type.SQL_C_UBIGINT:
                    case (short)C_Type.SQL_C_ULONG:
                    case (short)C_Type.SQL_C_USHORT:
                        return 1;
                    default:
                        return 0;
                }
            }
        }
        public int Index
        {
            get
            {
                // Zero-based position derived from the one-based column number, so column 1 maps
                // to 0.
                var val = columnNumber - 1;
                return val;
            }
        }
        public int ColumnNumber
        {
            get
            {
                var val = columnNumber;
                return val;
            }
        }

        #endregion
        #region [.public methods.]

        public void SetConciseType(short val)
        {
            ConciseType = val;// save the original type for nice representation
            int verbose = 0;
            int intervalCode = 0;

            // first get the type identity from the concise type
            TypeIdentityItem<C_Type> ctype = TypeIdentity.FindCTypeIdentity((C_Type)val);
            // A known C type supplies the verbose type and interval code, and only when that
            // lookup fails is the value tried as an SQL type. If neither matches, both stay 0 and
            // the else branch below applies.
            if (ctype != null)
            {
                verbose = ctype.Verbose;
                intervalCode = ctype.IntervalCode;
            }
            else
            {
                TypeIdentityItem<SQL_Type> stype = TypeIdentity.FindSQLTypeIdentity((SQL_Type)val);
                if (stype != null)
                {
                    verbose = stype.Verbose;
                    intervalCode = stype.IntervalCode;
                }
            }
            // Datetime and interval concise types split into a verbose Type plus an interval code;
            // every other type uses the concise value for Type and clears the code.
            if (verbose == (short)SQL_Type.SQL_DATETIME || verbose == (short)SQL_Type.SQL_INTERVAL)
            {
                this.Type = (short)verbose;
                this.DatetimeIntervalCode = (short)intervalCode;
            }
            else
            {
                this.Type = ConciseType;
                this.DatetimeIntervalCode = 0;
            }
        }

        /// <summary>
        /// Sets the three type fields directly without any TypeIdentity lookup, so the caller must
        /// keep them consistent.
        /// </summary>
        public void SetType(short verboseType, short conciseType, short intevalCode)
        {
            Type = verboseType;
            ConciseType = conciseType;
            DatetimeIntervalCode = intevalCode;
        }

        public void Input(IntPtr data, int strLen_or_Ind)
        {
            // A null marker is recorded only when an indicator is bound: execData becomes an empty
            // list and -1 is written to the indicator. With no indicator bound, a null marker
            // changes nothing.
            if (strLen_or_Ind == (int)ODBC_Constants.SQL_NULL_DATA && IndicatorPtr != IntPtr.Zero)
            {
                execData = new List<byte>();
                OdbcMarshal.WriteMemory_int(-1, IndicatorPtr);
            }
            else if (strLen_or_Ind == (int)ODBC_Constants.SQL_NTS || strLen_or_Ind > 0)
            {
                byte[] val;
                OdbcMarshal.ReadMemory(data, strLen_or_Ind, out val, 0);
                if (val != null)
                {
                    if (execData == null)
                    {
                        execData = new List<byte>();
                    }
                    execData.AddRange(val);
                }
            }
            else if (strLen_or_Ind == 0)
            {
                // A zero length still creates the list, so an empty value differs from one that
                // never received data; any other negative length is ignored.
                if (execData == null)
                {
                    execData = new List<byte>();
                }
            }
        }
        public object Clone()
        {
            // The constructor already runs Init, and the assignments below overwrite every
            // default. execData and desc are copied as references, so both records share the same
            // list and descriptor.
            var val = new OdbcDescRecord(desc, columnNumber);
            val.isCType = isCType;
            val.columnNumber = columnNumber;
            val.execData = execData;
            val.desc = desc;
            
            val.AutoUniqueValue = AutoUniqueValue;
            val.BaseColumnName = BaseColumnName;
            val.BaseTableName = BaseTableName;
            val.CaseSensitive = CaseSensitive;
            val.CatalogName = CatalogName;
            val.ConciseType = ConciseType;
            val.CachedType = CachedType;
            val.DataPtr = DataPtr;
            val.DatetimeIntervalCode = DatetimeIntervalCode;
            val.datetimeIntervalPrecision = datetimeIntervalPrecision;
            val.DisplaySize = DisplaySize;
            val.FixedPrecScale = FixedPrecScale;
            val.indicatorPtr = indicatorPtr;
            val.Label = Label;
            val.Length = Length;
            val.LiteralPrefix = LiteralPrefix;
            val.LiteralSuffix = LiteralSuffix;
            val.LocalTypeName = LocalTypeName;
            val.Name = Name;
            val.Nullable = Nullable;
            val.numPrecRadix = numPrecRadix;
            val.OctetLength = OctetLength;
            val.OctetLengthPtr = OctetLengthPtr;
            val.ParameterType = ParameterType;
            val.precision = precision;
            val.RowVer = RowVer;
            val.Scale = Scale;
            val.SchemaName = SchemaName;
            val.Searchable = Searchable;
            val.TableName = TableName;
            val.Type = Type;
            val.TypeName = TypeName;
            val.Unnamed = Unnamed;
            val.Updatable = Updatable;
            return val;
        }
        /// <summary>
        /// Default precision by verbose type: 0 for character types, 6 for intervals, 10 for
        /// numerics and 0 for anything else.
        /// </summary>
        public static short GetPrecision(int verboseType)
        {
            if (verboseType == (short)SQL_Type.SQL_WCHAR || verboseType == (short)SQL_Type.SQL_CHAR)
            {
                return 0;
            }
            if (verboseType == (short)SQL_Type.SQL_INTERVAL)
            {
                return 6;
            }
            if (verboseType == (short)SQL_Type.SQL_NUMERIC)
            {
                return 10;
            }
            return 0;
        }
        /// <summary>
        /// Static radix lookup that needs no record. Its case list differs from NumPrecRadix: it
        /// includes SQL_BIGINT and SQL_DECIMAL and omits SQL_TINYINT and the C integer types.
        /// </summary>
        public static int GetNumPrecRadix(int /*C_Type/SQL_Type*/ sqlType)
        {
            switch (sqlType)
            {
                case (int)SQL_Type.SQL_BIGINT:
                case (int)SQL_Type.SQL_INTEGER:
                case (int)SQL_Type.SQL_SMALLINT:
                case (int)SQL_Type.SQL_DECIMAL:
                    return 10;
                case (int)SQL_Type.SQL_REAL:
                case (int)SQL_Type.SQL_DOUBLE:
                    return 2;
                default:
                    return 0;
            }
        }

        public OdbcError ReadData(int bindingType, int paramSetIndex, int globalOffset, out object value, int codepage)
        {
            value = null;
            OdbcError error = null;
            // Without an indicator the length is treated as SQL_NTS; otherwise the indicator of
            // the requested set is used.
            int strLen_or_Ind = (IndicatorPtr == IntPtr.Zero) ? (int)ODBC_Constants.SQL_NTS : GetIndicator(paramSetIndex);
            var baseOffset = globalOffset;
            if (bindingType == 0/*columns*/)
            {
                // Column-wise binding steps by the element size. Fixed-size C types use their type
                // size, and variable ones, where GetTypeSize yields 0, use OctetLength. For
                // example, a 4-byte integer at set 2 adds 8 to globalOffset.
                int size = TypeIdentity.GetTypeSize((C_Type)ConciseType);
                if (size == 0)
                {
                    size = OctetLength;
                }
                baseOffset += paramSetIndex * size;// this is the offset to current param set to be used on dynamic data buffer
            }
            else
            {
                // Row-wise binding steps by bindingType, the size of one row, so set 3 with
                // 24-byte rows adds 72.
                baseOffset += paramSetIndex * bindingType;
            }
            // A positive length is halved when codepage is -1, so 20 becomes 10; other lengths,
            // including SQL_NTS, pass through unchanged. Any read error is returned to the caller,
            // while value carries the result.
            error = new CTypeReader().ReadValue((C_Type)ConciseType, DataPtr, baseOffset, strLen_or_Ind > 0 && codepage == -1 ? strLen_or_Ind / 2 : strLen_or_Ind, out value, codepage);
            return error;
        }
        #endregion
        #region [.privates.]

        private void Init()
        {
            // Defaults for a fresh record. Nullable, Unnamed, Updatable and Searchable start
            // non-zero and CaseSensitive starts at SQL_TRUE, while strings start empty rather than
            // null.
            isCType = false;
            columnNumber = 0;
            execData = null;

            AutoUniqueValue = 0;
            BaseColumnName = string.Empty;
            BaseTableName = string.Empty;
            CaseSensitive = (int)ODBC_Constants.SQL_TRUE;
            CatalogName = string.Empty;
            ConciseType = 0;
            CachedType = null;
            DataPtr = IntPtr.Zero;
            DatetimeIntervalCode = 0;
            datetimeIntervalPrecision = null;
            DisplaySize = 0;
            FixedPrecScale = 0;
            indicatorPtr = IntPtr.Zero;
            Label = string.Empty;
            Length = 0;
            LiteralPrefix = string.Empty;
            LiteralSuffix = string.Empty;
            LocalTypeName = string.Empty;
            Name = string.Empty;
            Nullable = 1;
            // This goes through the NumPrecRadix setter, leaving numPrecRadix set to 0 rather than
            // null.
            NumPrecRadix = 0;
            OctetLength = 0;
            OctetLengthPtr = IntPtr.Zero;
            ParameterType = 0;
            // precision and datetimeIntervalPrecision stay null so that their properties compute
            // defaults from Type.
            precision = null;
            RowVer = 0;
            Scale = 0;
            SchemaName = string.Empty;
            Searchable = 2;
            TableName = string.Empty;
            Type = 0;
            TypeName = string.Empty;
            Unnamed = 1;
            Updatable = 1;
        }
        #endregion
    }
}
