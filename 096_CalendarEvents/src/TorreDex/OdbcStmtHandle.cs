/*
 * Implements the statement side of an ODBC driver: each public SQL entry point reads raw pointers
 * through OdbcMarshal and reports through Result, where a null OdbcError means success. SQLPrepare
 * and SQLExecDirect pass text to InitSql and AnalyzeSQL, which set sqlParser, parsedSPParameters
 * and, when preparing, schemaResult; ExecuteStatement turns bound parameter descriptors into named
 * query parameters and stores the reader in dataResult. Catalog calls such as SQLTables build a
 * result object and publish it as dataResult instead. Fetch and SQLGetData copy its rows into
 * application buffers, and UpdateIRD fills the row descriptor that the describe calls read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Data;
using CalendarEvents;

namespace TorreDex
{
    /// <summary>
    /// Holds four descriptor slots, each with an active field and a default field allocated from
    /// the connection in Init; SQLSetStmtAttr can point the active field at another descriptor, and
    /// OnDescDeleted points it back. At most one result is open at a time in dataResult, and nearly
    /// every entry point starts with ClearError so each call reports only its own diagnostics.
    /// </summary>
    internal sealed class OdbcStmtHandle : OdbcHandle
    {
        /// <summary>
        /// Owning connection; it supplies logging, the DataConnection used for every query, the
        /// behavior settings that shape type mapping and column sizes, and the descriptors
        /// allocated in Init. Log drops messages when it is null.
        /// </summary>
        private OdbcConnHandle conn;
        private DataCommandBuilder dataCommand;
        /// <summary>
        /// Reader for the currently open cursor, produced either by ExecuteStatement or by a
        /// catalog call. Null means no cursor, which makes SQLFetch, SQLFetchScroll,
        /// SQLExtendedFetch, SQLGetData and SQLBulkOperations return 24000.
        /// </summary>
        private ReaderBase dataResult;
        /// <summary>
        /// Column metadata obtained while preparing, before anything is executed. SQLDescribeCol,
        /// SQLColAttribute and SQLNumResultCols read it only while dataResult is null, and
        /// SQLDescribeParam reads it for its guesses; ClearDataResult closes it in every case.
        /// </summary>
        private ReaderBase schemaResult;
        /// <summary>
        /// Parsed form of the current statement, replaced by each AnalyzeSQL call;
        /// ExecuteStatement, SQLNumParams, SQLNumResultCols and SQLDescribeParam read it, and
        /// SQLExecute reuses it without reparsing.
        /// </summary>
        private SqlParser sqlParser;
        /// <summary>
        /// Code page recorded with the statement text or a catalog call; it decodes narrow
        /// data-at-exec parameter bytes and makes SQLDescribeParam default to SQL_WCHAR when it
        /// equals the Unicode code page. ClearDataResult resets it to 0.
        /// </summary>
        private int sqlCodePage;

        /// <summary>
        /// Set only by SQLCancel. The three fetch entry points check it first, close the result and
        /// return S1008; SQLExecute and ResetStatement clear it.
        /// </summary>
        private bool cancel;

        /// <summary>
        /// Record number of the data-at-exec parameter still waiting for SQLPutData, or -1 when
        /// none is pending. PrepareParam sets it, SQLPutData puts it back to -1, and SQLParamData
        /// treats -1 as the signal to execute again.
        /// </summary>
        private int needDataIpdColumnNumber;
        /// <summary>
        /// Parameter-set index recorded with needDataIpdColumnNumber, so SQLParamData checks
        /// data-at-exec status for the same row of a parameter array.
        /// </summary>
        private int needDataIpdParamSetIndex;

        /// <summary>
        /// Bytes of one column still owed to the caller by successive SQLGetData calls, together
        /// with the column number they belong to; null when no column is part way through.
        /// </summary>
        private GetDataCached getDataCached;
        /// <summary>
        /// Column whose piecewise SQLGetData is in progress or has just finished, or -1. When it
        /// matches the requested column while getDataCached is null, that column has been drained
        /// and SQLGetData answers SQL_NO_DATA.
        /// </summary>
        private int progressColumnNumber;

        /// <summary>
        /// Argument list of a call-escape statement in order: the literal argument text, or null
        /// for each ? placeholder. ExecuteStatement prefers a non-null literal over the bound value
        /// at the same position.
        /// </summary>
        private List<string> parsedSPParameters;

        /// <summary>
        /// Cursor name, allocated from the connection the first time SQLGetCursorName runs, or set
        /// directly by SQLSetCursorName.
        /// </summary>
        private string cursorName;
        /// <summary>
        /// Each active descriptor field starts equal to its Default field; SetDesc may redirect the
        /// active one to a descriptor handle passed by the application, and OnDescDeleted restores
        /// the default when that descriptor is freed.
        /// </summary>
        private OdbcDescHandle appParamDesc;
        private OdbcDescHandle appParamDescDefault;
        private OdbcDescHandle appRowDesc;
        private OdbcDescHandle appRowDescDefault;
        /// <summary>
        /// Statement attributes reported by SQLGetStmtAttr. SQLSetStmtAttr pins several of them
        /// (async, concurrency, scrollability, sensitivity, cursor type, keyset size, query
        /// timeout, noscan, simulate cursor, bookmarks) to one fixed value whatever value is
        /// passed, so reading them back returns the pinned value rather than the requested one.
        /// </summary>
        private int asyncEnable;
        private int concurrency;
        private int cursorScrollable;
        private int cursorSensitivity;
        private int cursorType;
        private int enableAutoIpd;
        private IntPtr fetchBookmarkPtr;
        private OdbcDescHandle impParamDesc;
        private OdbcDescHandle impParamDescDefault;
        private OdbcDescHandle impRowDesc;
        private OdbcDescHandle impRowDescDefault;
        private int keysetSize;
        /// <summary>
        /// Passed to every CTypeWriter as its first argument when values are written to application
        /// buffers; 0 after Init.
        /// </summary>
        private int maxLength;
        /// <summary>
        /// Caps the rows one fetch call writes: 0 means the full row array size, anything else the
        /// smaller of the two.
        /// </summary>
        private int maxRows;
        /// <summary>
        /// While 0, catalog name arguments are search patterns: DecodeField strips pattern escapes
        /// and FieldMatch uses PatternMatch. Any other value makes both treat names literally.
        /// </summary>
        private int metadataId;
        /// <summary>
        /// InitSql translates escape sequences only while this is 0; SQLSetStmtAttr pins it to 2,
        /// which turns that translation off.
        /// </summary>
        private int noscan;
        private int queryTimeout;
        private int retrieveData;
        private int rowNumber;
        private int simulateCursor;
        private int useBookmarks;
        /// <summary>
        /// Column indices that HideValueForTrial leaves unmasked, built once per result from the
        /// schema table and dropped by ClearDataResult.
        /// </summary>
        private List<int> discoveredKeyIndex;
        private int rowSetSize;
        /// <summary>
        /// ODBC version of the environment, read once in Init and passed to every .NET-to-SQL type
        /// mapping.
        /// </summary>
        private int envOdbcVer;
        /// <summary>
        /// Rows fetched from the current result across all fetch calls; compared with rowsLimit and
        /// reset to 0 when the result is cleared.
        /// </summary>
        private int fetchedRowTotal;
        /// <summary>
        /// Row count after which HideValueForTrial masks character values; -1 disables masking.
        /// ExecuteStatement sets it from Conn.RowsLimit only when the statement yields a
        /// SelectDefinition.
        /// </summary>
        private int rowsLimit;
        /// <summary>
        /// Culture named by the ClientCulture setting, used when values are formatted as text; null
        /// when the setting is empty or names an unknown culture.
        /// </summary>
        private IFormatProvider __formatProvider;

        /// <summary>
        /// Init allocates four descriptors through conn and reads its environment and settings, so
        /// the connection must already be usable when a statement is created.
        /// </summary>
        public OdbcStmtHandle(OdbcConnHandle conn)
        {
            Init(conn);
        }

        internal OdbcConnHandle Conn
        {
            get
            {
                return conn;
            }
        }

        #region API: basic functions & parameters

        /// <summary>
        /// Reads the statement text with the given code page, parses it through InitSql without
        /// fetching schema, and runs it with ExecuteStatement. Any InitSql outcome other than
        /// SUCCESS or SUCCESS_WITH_INFO is returned without executing; Result turns a null error
        /// into SUCCESS.
        /// </summary>
        public int SQLExecDirect(IntPtr statementText, int textLength, int codepage)
        {
            Log(LOG_LEVEL_FUNCTION, "SQLExecDirect", "statementText: {0}, textLength: {1}, codepage: {2}", statementText, textLength, codepage);
            ClearError();

            ClearError();
            // Closes any previous cursor and prepared schema and clears a pending cancel before
            // the new statement replaces sqlParser.
            ResetStatement();
            OdbcError error = null;
            String sql;
            if ((error = OdbcMarshal.ReadMemory(statementText, textLength, out sql, codepage)) != null)
            {
                return Result(error);
            }

            int result = Result(InitSql(sql, false, codepage));
            if (result != (int)SqlReturn.SUCCESS && result != (int)SqlReturn.SUCCESS_WITH_INFO)
            {
                return result;
            }

            return Result(ExecuteStatement());
        }

        /// <summary>
        /// Executes the statement left by SQLPrepare without reparsing; parameter values are read
        /// from the bound buffers only now. Clearing cancel keeps an earlier SQLCancel from
        /// aborting the fetches of the new result.
        /// </summary>
        public int SQLExecute()
        {
            Log(LOG_LEVEL_FUNCTION, "SQLExecute", "");
            ClearError();
            cancel = false;

            return Result(ExecuteStatement());
        }

        /// <summary>
        /// Records the C-side description of parameter number parameter in appParamDesc and the
        /// SQL-side description in impParamDesc; nothing is read from ptr until ExecuteStatement.
        /// Numbers start at 1, output parameters are refused with HY105, and unknown or unsupported
        /// C or SQL types give HY003.
        /// </summary>
        public int SQLBindParameter(UInt16 parameter, Int16 type, Int16 cType, Int16 sqlType, UInt64 precision, Int16 scale, IntPtr ptr, Int64 bufferLength, IntPtr length)
        {
            Log(LOG_LEVEL_FUNCTION, "SQLBindParameter", "parameter: {0}, type: {1}, cType: {2}, sqlType: {3}, precision: {4}, scale: {5}, ptr: {6}, bufferLength: {7}, length: {8}", parameter, type, cType, sqlType, precision, scale, ptr, bufferLength, length);
            ClearError();

            if (parameter <= 0)
            {
                return Result(OdbcErrors._07009);
            }
            // An unknown SQL type is bound as SQL_CHAR rather than rejected.
            if (sqlType == (int)SQL_Type.UNKNOWN_TYPE)
            {
                sqlType = (int)SQL_Type.CHAR;
            }
            if (type == SqlNative.SQL_PARAM_OUTPUT)
            {
                return Result(OdbcErrors.HY105);
            }

            // SQL_C_DEFAULT is replaced by the C type that TypeSqlToC pairs with the SQL type; a
            // -30000 result from it means no pairing and fails the bind with HY004.
            if (cType == (Int16)C_Type.SQL_C_DEFAULT)
            {
                if ((cType = (Int16)TypeIdentity.TypeSqlToC(sqlType, false)) == -30000)
                {
                    return Result(OdbcErrors.HY004);
                }
            }

            TypeIdentityItem<C_Type> ctid = TypeIdentity.FindCTypeIdentity((C_Type)cType);
            if (ctid == null)
            {
                return Result(OdbcErrors.HY003);
            }
            if (!ctid.IsSupported)
            {
                return Result(OdbcErrors.HY003);
            }
            TypeIdentityItem<SQL_Type> stid = TypeIdentity.FindSQLTypeIdentity((SQL_Type)sqlType);
            if (stid == null)
            {
                return Result(OdbcErrors.HY003);
            }
            if (!stid.IsSupported)
            {
                return Result(OdbcErrors.HY003);
            }

            // Passing true makes GetRecord create the record when this parameter number has not
            // been bound yet; an existing record is overwritten field by field.
            OdbcDescRecord appDescRecord = appParamDesc.GetRecord(parameter, true);
            switch (ctid.Verbose)
            {
                case SqlNative.SQL_DATETIME:
                case SqlNative.SQL_INTERVAL:
                    // Datetime and interval C types keep their interval code as the subcode; every
                    // other type gets 0.
                    appDescRecord.SetType(ctid.Verbose, (Int16)ctid.ConciseType, ctid.IntervalCode);
                    break;
                default:
                    appDescRecord.SetType(ctid.Verbose, (Int16)ctid.ConciseType, 0);
                    break;
            }
            appDescRecord.DataPtr = ptr;
            appDescRecord.OctetLength = (int)bufferLength;
            // One caller pointer serves as both octet-length buffer and indicator, matching the
            // single StrLen_or_IndPtr argument of the ODBC call.
            appDescRecord.OctetLengthPtr = length;
            appDescRecord.IndicatorPtr = length;
            // For numeric C types the record's scale and precision come from the type info's
            // minimum_scale and maximum_scale, not from the caller's precision and scale
            // arguments.
            if (ctid.Verbose == (Int16)Param_Type.SQL_NUMERIC && ctid.TypeInfo != null)
            {
                if (ctid.TypeInfo.minimum_scale != null)
                {
                    appDescRecord.Scale = (Int16)ctid.TypeInfo.minimum_scale;
                }
                if (ctid.TypeInfo.maximum_scale != null)
                {
                    appDescRecord.Precision = (Int16)ctid.TypeInfo.maximum_scale;
                }
            }

            OdbcDescRecord impParamRecord = impParamDesc.GetRecord(parameter, true);
            // Dropping execData discards bytes an earlier SQLPutData supplied, so a rebound
            // data-at-exec parameter asks for fresh data on the next execution.
            impParamRecord.execData = null;
            impParamRecord.ParameterType = type;

            // The concise type of the implementation record comes from the SQL type; for datetime
            // and interval SQL types its interval code is kept as the subcode.
            switch (stid.Verbose)
            {
                case SqlNative.SQL_DATETIME:
                case SqlNative.SQL_INTERVAL:
                    impParamRecord.SetType(ctid.Verbose, (Int16)stid.ConciseType, stid.IntervalCode);
                    break;
                default:
                    impParamRecord.SetType(ctid.Verbose, (Int16)stid.ConciseType, 0);
                    break;
            }
            // The caller's precision is the column size: character and binary types store it in
            // Length, numeric and floating types (and code 1005) in Precision, and other types do
            // not keep it.
            switch (stid.Verbose)
            {
                case SqlNative.SQL_WLONGVARCHAR:
                case SqlNative.SQL_WVARCHAR:
                case SqlNative.SQL_WCHAR:
                case SqlNative.SQL_LONGVARBINARY:
                case SqlNative.SQL_VARBINARY:
                case SqlNative.SQL_BINARY:
                case SqlNative.SQL_LONGVARCHAR:
                case SqlNative.SQL_CHAR:
                case SqlNative.SQL_VARCHAR:
                    impParamRecord.Length = (Int32)precision;
                    break;
                case SqlNative.SQL_NUMERIC:
                case SqlNative.SQL_DECIMAL:
                case SqlNative.SQL_FLOAT:
                case SqlNative.SQL_REAL:
                case SqlNative.SQL_DOUBLE:
                case 1005:
                    impParamRecord.Precision = (Int16)precision;
                    break;
            }
            // Decimal digits go to Scale for numeric and decimal types, but to Precision for time,
            // timestamp and interval types with seconds, where they count fractional-second
            // digits.
            switch ((int)stid.ConciseType)
            {
                case SqlNative.SQL_NUMERIC:
                case SqlNative.SQL_DECIMAL:
                    impParamRecord.Scale = scale;
                    break;
                case SqlNative.SQL_TYPE_TIME:
                case SqlNative.SQL_TYPE_TIMESTAMP:
                case SqlNative.SQL_INTERVAL_SECOND:
                case SqlNative.SQL_INTERVAL_DAY_TO_SECOND:
                case SqlNative.SQL_INTERVAL_HOUR_TO_SECOND:
                case SqlNative.SQL_INTERVAL_MINUTE_TO_SECOND:
                    impParamRecord.Precision = scale;
                    break;
            }

            return Result(null);
        }

        /// <summary>
        /// Binds an application buffer to a result column in appRowDesc; FetchInRow or
        /// FetchInColumn later write each fetched value there. Unknown or unsupported C types give
        /// HY003.
        /// </summary>
        public int SQLBindCol(UInt16 columnNumber, Int16 targetType, IntPtr targetValue, Int64 bufferLength, IntPtr strLen_or_Ind)
        {
            Log(LOG_LEVEL_FUNCTION, "SQLBindCol", "columnNumber: {0}, targetType: {1}, targetValue: {2}, bufferLength: {3}, strLen_or_Ind: {4}", columnNumber, targetType, targetValue, bufferLength, strLen_or_Ind);
            ClearError();

            if (columnNumber < 0)
            {
                return Result(OdbcErrors._07009);
            }

            TypeIdentityItem<C_Type> ctid = TypeIdentity.FindCTypeIdentity((C_Type)targetType);
            if (ctid == null)
            {
                return Result(OdbcErrors.HY003);
            }
            if (!ctid.IsSupported)
            {
                return Result(OdbcErrors.HY003);
            }

            // Default type with null pointers and zero length removes the binding of that column
            // instead of creating one.
            if (targetType == (Int16)C_Type.SQL_C_DEFAULT
                && targetValue == IntPtr.Zero
                && bufferLength == 0
                && strLen_or_Ind == IntPtr.Zero)
            {
                appRowDesc.UnbindRecord(columnNumber);
                return Result(null);
            }

            OdbcDescRecord appDescRecord = appRowDesc.GetRecord(columnNumber, true);
            appDescRecord.ParameterType = (Int16)SqlNative.SQL_PARAM_OUTPUT;

            // Type and ConciseType both keep targetType, so a column bound as SQL_C_DEFAULT stays
            // that way here and FetchInColumn works out the real C type from the first non-null
            // fetched value.
            appDescRecord.Type = targetType;
            appDescRecord.ConciseType = targetType;
            appDescRecord.DataPtr = targetValue;
            // The buffer length goes into Length, which the fetch writers use as the capacity;
            // indicator and octet length share the caller's single pointer.
            appDescRecord.Length = (Int32)bufferLength;
            appDescRecord.IndicatorPtr = strLen_or_Ind;
            appDescRecord.OctetLengthPtr = strLen_or_Ind;

            return Result(null);
        }

        /// <summary>
        /// Only SQL_ADD is carried out; the three bookmark operations return IM001. A throwaway
        /// statement on the same connection receives copies of this statement's row descriptors as
        /// its parameter descriptors, so the buffers bound for fetching become the parameters of
        /// the INSERT that BulkInsert builds.
        /// </summary>
        public int SQLBulkOperations(Int16 operation)
        {
            Log(LOG_LEVEL_FUNCTION, "SQLBulkOperations", "operation: {0}", operation);
            ClearError();

            OdbcError error = null;

            // A cursor must be open because BulkInsert takes the table and column names from the
            // current result's schema.
            if (dataResult == null)
            {
                return Result(OdbcErrors._24000);
            }

            OdbcStmtHandle bulkOpDataStmtHandle = new OdbcStmtHandle(this.conn);
            OdbcDescHandle.Copy(appRowDesc, bulkOpDataStmtHandle.appParamDesc);
            OdbcDescHandle.Copy(impRowDesc, bulkOpDataStmtHandle.impParamDesc);
            switch (operation)
            {
                case (Int16)BulkOperations.SQL_ADD:
                    error = bulkOpDataStmtHandle.BulkInsert(dataResult, sqlCodePage);
                    break;
                case (Int16)BulkOperations.SQL_DELETE_BY_BOOKMARK:
                case (Int16)BulkOperations.SQL_FETCH_BY_BOOKMARK:
                case (Int16)BulkOperations.SQL_UPDATE_BY_BOOKMARK:
                    return Result(OdbcErrors.IM001);
            }

            return Result(error);
        }

        /// <summary>
        /// Only raises a flag; nothing running is interrupted, and the next fetch call is what
        /// closes the result and reports S1008.
        /// </summary>
        public int SQLCancel()
        {
            Log(LOG_LEVEL_FUNCTION, "SQLCancel", "");
            ClearError();

            cancel = true;

            return Result(null);
        }

        /// <summary>
        /// Closes the result and prepared schema and clears the implementation row descriptor,
        /// while column bindings in appRowDesc stay for the next result.
        /// </summary>
        public int SQLCloseCursor()
        {
            Log(LOG_LEVEL_FUNCTION, "SQLCloseCursor", "");
            ClearError();

            ClearDataResult();

            return Result(null);
        }

        /// <summary>
        /// Clears the current result and reports the function as not supported with IM001.
        /// </summary>
        public int SQLColumnPrivileges(IntPtr szCatalogName, Int16 cbCatalogName, IntPtr szSchemaName, Int16 cbSchemaName, IntPtr szTableName, Int16 cbTableName, IntPtr szColumnName, Int16 cbColumnName, int codepage)
        {
            Log(LOG_LEVEL_FUNCTION, "SQLColumnPrivileges", "szCatalogName: {0}, cbCatalogName: {1}, szSchemaName: {2}, cbSchemaName: {3}, szTableName: {4}, cbTableName: {5}, szColumnName: {6}, cbColumnName: {7}, codepage: {8}", szCatalogName, cbCatalogName, szSchemaName, cbSchemaName, szTableName, cbTableName, szColumnName, cbColumnName, codepage);
            ClearError();

            ResetStatement();

            return Result(OdbcErrors.IM001);
        }

        /// <summary>
        /// Answers one attribute of a result column by building a fresh descriptor record from the
        /// schema row of dataResult, or of schemaResult after a prepare, rather than reading
        /// impRowDesc. Numeric answers go to numericAttribute as an SQLLEN, string answers to
        /// characterAttribute with truncation reported as 01004, and an unknown identifier gives
        /// HY091.
        /// </summary>
        public int SQLColAttribute(UInt16 columnNumber, UInt16 fieldIdentifier, IntPtr characterAttribute, Int16 bufferLength, IntPtr stringLength, IntPtr numericAttribute, int codepage)
        {
            Log(LOG_LEVEL_FUNCTION, "SQLColAttribute", "columnNumber: {0}, fieldIdentifier: {1}, characterAttribute: {2}, bufferLength: {3}, stringLength: {4}, numericAttribute: {5}, codepage: {6}", columnNumber, fieldIdentifier, characterAttribute, bufferLength, stringLength, numericAttribute, codepage);
            ClearError();

            OdbcError error = null;

            DataTable schemaTable = null;
            if (dataResult != null)
            {
                schemaTable = dataResult.GetScriptSchema();
            }
            else if (schemaResult != null)
            {
                schemaTable = schemaResult.GetScriptSchema();
            }

            if (schemaTable != null)
            {
                // Column numbers start at 1; column 0 or a number past the last column finds no
                // row, and the call then succeeds without writing anything.
                int i = columnNumber - 1;

                DataRow schemaRow = (i > -1 && i < schemaTable.Rows.Count) ? schemaTable.Rows[i] : null;
                OdbcDescRecord record = new OdbcDescRecord(null, columnNumber);
                if (schemaRow != null)
                {
                    UpdateDescRecord(record, schemaRow);

                    int? numAttr = null;
                    string strAttr = null;
                    if (record != null)
                    {
                        switch (fieldIdentifier)
                        {
                            case (Int16)ColAttribute.AUTO_UNIQUE_VALUE:
                                numAttr = record.AutoUniqueValue;
                                break;
                            case (Int16)ColAttribute.BASE_COLUMN_NAME:
                                strAttr = record.BaseColumnName;
                                break;
                            case (Int16)ColAttribute.BASE_TABLE_NAME:
                                strAttr = record.BaseTableName;
                                break;
                            case (Int16)ColAttribute.CASE_SENSITIVE:
                                numAttr = record.CaseSensitive;
                                break;
                            case (Int16)ColAttribute.CATALOG_NAME:
                                strAttr = record.CatalogName;
                                break;
                            case (Int16)ColAttribute.TYPE:
                                numAttr = record.ConciseType;
                                break;
                            case (Int16)ColAttribute.COUNT:
                            case (Int16)ColAttribute.COUNT_3:
                                // The column count is taken from impRowDesc, not from the schema
                                // table used for every other attribute.
                                numAttr = impRowDesc.Count;
                                break;
                            case (Int16)ColAttribute.DISPLAY_SIZE:
                                numAttr = record.DisplaySize;
                                break;
                            case (Int16)ColAttribute.FIXED_PREC_SCALE:
                                numAttr = record.FixedPrecScale;
                                break;
                            case (Int16)ColAttribute.LABEL:
                                strAttr = record.Label;
                                break;
                            case (Int16)ColAttribute.LENGTH:
                            case (Int16)ColAttribute.LENGTH_3:
                                numAttr = record.Length;
                                break;
                            case (Int16)ColAttribute.LITERAL_PREFIX:
                                strAttr = record.LiteralPrefix;
                                break;
                            case (Int16)ColAttribute.LITERAL_SUFFIX:
                                strAttr = record.LiteralSuffix;
                                break;
                            case (Int16)ColAttribute.LOCAL_TYPE_NAME:
                                strAttr = record.LocalTypeName;
                                break;
                            case (Int16)ColAttribute.NAME:
                            case (Int16)ColAttribute.NAME_3:
                                strAttr = record.Name;
                                break;
                            case (Int16)ColAttribute.NULLABLE:
                            case (Int16)ColAttribute.NULLABLE_3:
                                numAttr = record.Nullable;
                                break;
                            case (Int16)ColAttribute.NUM_PREC_RADIX:
                                numAttr = record.NumPrecRadix;
                                break;
                            case (Int16)ColAttribute.OCTET_LENGTH:
                                numAttr = record.OctetLength;
                                break;
                            case (Int16)ColAttribute.PRECISION:
                            case (Int16)ColAttribute.PRECISION_3:
                                numAttr = record.Precision;
                                break;
                            case (Int16)ColAttribute.SCALE:
                            case (Int16)ColAttribute.SCALE_3:
                                numAttr = record.Scale;
                                break;
                            case (Int16)ColAttribute.SCHEMA_NAME:
                                strAttr = record.SchemaName;
                                break;
                            case (Int16)ColAttribute.SEARCHABLE:
                                numAttr = record.Searchable;
                                break;
                            case (Int16)ColAttribute.TABLE_NAME:
                                strAttr = record.TableName;
                                break;
                            // CONCISE_TYPE reads Type and TYPE reads ConciseType; UpdateDescRecord
                            // sets both to the same SQL type, so the two answer alike.
                            case (Int16)ColAttribute.CONCISE_TYPE:
                                numAttr = record.Type;
                                break;
                            case (Int16)ColAttribute.TYPE_NAME:
                                strAttr = record.TypeName;
                                break;
                            case (Int16)ColAttribute.UNNAMED:
                                numAttr = record.Unnamed;
                                break;
                            case (Int16)ColAttribute.UNSIGNED:
                                numAttr = record.Unsigned;
                                break;
                            case (Int16)ColAttribute.UPDATABLE:
                                numAttr = record.Updatable;
                                break;
                            default:
                                return Result(OdbcErrors.HY091);
                        }
                    }

                    // A numeric answer is written only when the caller supplied numericAttribute;
                    // a string answer goes to characterAttribute with bufferLength as its
                    // capacity.
                    if (numAttr != null && numericAttribute != IntPtr.Zero)
                    {
                        Log(LOG_LEVEL_DEBUG, null, "Value: {0}", (int)numAttr);
                        error = OdbcMarshal.WriteSQLLen((int)numAttr, numericAttribute, 0);

                        if (error == null && stringLength != IntPtr.Zero)
                        {
                            // The reported length is the size of the SQLLEN just written: 8 bytes
                            // in a 64-bit process, 4 in a 32-bit one.
                            OdbcMarshal.WriteMemory_short((short)(IntPtr.Size == 8 ? 8 : 4), stringLength);
                        }
                    }
                    else if (strAttr != null)
                    {
                        Log(LOG_LEVEL_DEBUG, null, "Value: {0}", strAttr);
                        error = OdbcMarshal.WriteMemory(strAttr, characterAttribute, (int)bufferLength, stringLength, typeof(short), true, codepage);

                        // Truncation of a string attribute is turned into SUCCESS_WITH_INFO
                        // carrying 01004.
                        if (error == OdbcErrors._01004)
                        {
                            return Result(OdbcErrors.SuccessWithInfo(OdbcErrors._01004));
                        }
                    }
                }
            }
            return Result(error);
        }

        /// <summary>
        /// The ODBC 2 entry point is forwarded as is; its descriptor codes are handed to
        /// SQLColAttribute as field identifiers.
        /// </summary>
        public int SQLColAttributes(UInt16 icol, UInt16 fDescType, IntPtr rgbDesc, Int16 cbDescMax, IntPtr pcbDesc, IntPtr pfDesc, int codepage)
        {
            Log(LOG_LEVEL_FUNCTION, "SQLColAttributes", "icol: {0}, fDescType: {1}, rgbDesc: {2}, cbDescMax: {3}, pcbDesc: {4}, pfDesc: {5}, codepage: {6}", icol, fDescType, rgbDesc, cbDescMax, pcbDesc, pfDesc, codepage);
            return SQLColAttribute(icol, fDescType, rgbDesc, cbDescMax, pcbDesc, pfDesc, codepage);
        }

        /// <summary>
        /// Value passed alongside the debug memory dumps of name arguments: a null-terminated
        /// length together with the Unicode code page becomes -1003, anything else passes through
        /// unchanged.
        /// </summary>
        int GetIndicatorForDump(int indicator, int codepage)
        {
            if (indicator == SqlNative.SQL_NTS && codepage == OdbcHandle.UNICOD_CODEPAGE)
            {
                return -1003;
            }
            else
            {
                return indicator;
            }
        }

        /// <summary>
        /// Builds a columns result by querying each table's column list and keeping entries whose
        /// catalog, schema and table match the arguments. A null name pointer leaves that filter
        /// null, which FieldMatch treats as matching everything. Failures while querying are
        /// swallowed, so the caller gets whatever was collected before the exception.
        /// </summary>
        public int SQLColumns(IntPtr catalogName, Int16 nameLength1, IntPtr schemaName, Int16 nameLength2, IntPtr tableName, Int16 nameLength3, IntPtr columnName, Int16 nameLength4, int codepage)
        {
            Log(LOG_LEVEL_FUNCTION, "SQLColumns", "catalogName: {0}, nameLength1: {1}, schemaName: {2}, nameLength2: {3}, tableName: {4}, nameLength3: {5}, columnName: {6}, nameLength4: {7}, codepage: {8}", catalogName, nameLength1, schemaName, nameLength2, tableName, nameLength3, columnName, nameLength4, codepage);
            ClearError();

            OdbcError error = null;

            ResetStatement();

            String catalogNameFromParameter = null;
            String schemaNameFromParameter = null;
            String tableNameFromParameter = null;
            String columnNameFromParameter = null;

            if (catalogName != IntPtr.Zero &&
                (error = OdbcMarshal.ReadMemory(catalogName, (int)nameLength1, out catalogNameFromParameter, codepage)) != null)
            {
                return Result(error);
            }
            if (schemaName != IntPtr.Zero &&
                (error = OdbcMarshal.ReadMemory(schemaName, (int)nameLength2, out schemaNameFromParameter, codepage)) != null)
            {
                return Result(error);
            }
            if (tableName != IntPtr.Zero &&
                (error = OdbcMarshal.ReadMemory(tableName, (int)nameLength3, out tableNameFromParameter, codepage)) != null)
            {
                return Result(error);
            }
            if (columnName != IntPtr.Zero &&
                (error = OdbcMarshal.ReadMemory(columnName, (int)nameLength4, out columnNameFromParameter, codepage)) != null)
            {
                return Result(error);
            }

            // A schema argument equal to the driver's catalog name with no catalog given is
            // replaced by the connection's real catalog and schema.
            BuildCatalogName(ref catalogNameFromParameter, ref schemaNameFromParameter);

            Log(LOG_LEVEL_DEBUG, null, "Memory Dump(catalogName): {0}", catalogName, GetIndicatorForDump((int)nameLength1, codepage));
            Log(LOG_LEVEL_DEBUG, null, "Memory Dump(schemaName): {0}", schemaName, GetIndicatorForDump((int)nameLength2, codepage));
            Log(LOG_LEVEL_DEBUG, null, "Memory Dump(tableName): {0}", tableName, GetIndicatorForDump((int)nameLength3, codepage));
            Log(LOG_LEVEL_DEBUG, null, "Memory Dump(columnName): {0}", columnName, GetIndicatorForDump((int)nameLength4, codepage));

            // Pattern escapes are removed only from the table name; with the default backslash
            // escape, my\_table becomes my_table before it is used to pick tables and to match
            // BaseTableName.
            tableNameFromParameter = DecodeField(tableNameFromParameter);

            if (conn != null)
            {
                OdbcColumnsResult result;
                result = new OdbcColumnsResult(Conn.BehaviorSettings.LimitKeySize, Conn.BehaviorSettings.MaximumColumnSize, Conn.BehaviorSettings.MapToLongVarchar, Conn.BehaviorSettings.MapToWVarchar, conn.BehaviorSettings.MapToInt, envOdbcVer);
                result.Initialize();
                DataConnection dataConnection = conn.DataConnection;
                QueryContext context = new QueryContext(dataConnection);
                try
                {
                    ValueList<string> tableNames = new ValueList<string>();
                    // With no table name, the TableName attribute of every item in
                    // DataConnection.NS("") is collected, so the columns of all those tables are
                    // listed.
                    if (string.IsNullOrEmpty(tableNameFromParameter))
                    {
                        ItemList<AttributeItemBase> connectionTables;
                        connectionTables = Conn.DataConnection.NS("");
                        for (int j = 0; j < connectionTables.B(); j++)
                        {
                            tableNames.Add((String)connectionTables[j].GetAttr("TableName"));
                        }
                    }
                    else
                    {
                        tableNames.Add(tableNameFromParameter);
                    }
                    for (int i = 0; i < tableNames.A(); i++)
                    {
                        // Each table name is wrapped in brackets inside a SELECT * and handed to
                        // context.d; each returned item is then filtered by its BaseCatalogName,
                        // BaseSchemaName and BaseTableName attributes.
                        List<AttributeItemBase> columns = (List<AttributeItemBase>)context.d(SqlParser.F(string.Format("SELECT * FROM [{0}]", tableNames.j(i))));
                        foreach (AttributeItemBase column in columns)
                        {
                            if (FieldMatch(catalogNameFromParameter, column.GetAttr("BaseCatalogName"), true) &&
                                FieldMatch(schemaNameFromParameter, column.GetAttr("BaseSchemaName"), false) &&
                                FieldMatch(tableNameFromParameter, column.GetAttr("BaseTableName"), false))
                            {
                                result.AddResult(column);
                            }
                        }
                    }
                }
                catch
                {
                }
                // Any exception above ends collection quietly; the partly filled result is still
                // published here.
                Conn.SaveOAuthPersist();
                // Publishing the result and running UpdateIRD on its schema lets SQLDescribeCol,
                // SQLColAttribute and the fetch calls treat catalog output like a query result.
                dataResult = result;
                UpdateIRD(dataResult.GetScriptSchema());
            }
            else
            {
                // Without a connection the call fails with HY009 and no result is published.
                error = OdbcErrors.HY009;
            }

            return Result(error);
        }

        /// <summary>
        /// Describes one result column. After execution it reads the implementation row record
        /// filled by UpdateIRD; after only a prepare it builds a record from the prepared schema
        /// row. No result at all gives 07005, and a prepared column number outside 1 to the column
        /// count gives 07009.
        /// </summary>
        public int SQLDescribeCol(UInt16 columnNumber, IntPtr columnName, Int16 bufferLength, IntPtr nameLength, IntPtr dataType, IntPtr columnSize, IntPtr decimalDigits, IntPtr nullable, int codepage)
        {
            Log(LOG_LEVEL_FUNCTION, "SQLDescribeCol", "columnNumber: {0}, columnName: {1}, bufferLength: {2}, nameLength: {3}, dataType: {4}, columnSize: {5}, decimalDigits: {6}, nullable: {7}, codepage: {8}", columnNumber, columnName, bufferLength, nameLength, dataType, columnSize, decimalDigits, nullable, codepage);
            ClearError();

            OdbcError error = null;

            OdbcDescRecord record = null;

            if (dataResult == null && schemaResult == null)
            {
                error = OdbcErrors._07005;
            }
            else
            {
                if (dataResult != null)
                {
                    record = impRowDesc.GetRecord(columnNumber, true);
                }
                else if (schemaResult != null)
                {
                    DataTable schema = schemaResult.GetScriptSchema();
                    DataRow row = (schema != null && columnNumber > 0 && columnNumber <= schema.Rows.Count) ? schema.Rows[columnNumber - 1] : null;
                    if (row != null)
                    {
                        record = new OdbcDescRecord(null, columnNumber);
                        UpdateDescRecord(record, row);
                    }
                }

                if (record != null)
                {
                    string fullname = record.Name;
                    int fullnameLength = record.Name == null ? 0 : record.Name.Length;
                    OdbcError truncationError;
                    int reportLength;
                    // TryTruncateStr shortens fullname to what bufferLength holds in this code
                    // page and returns the length to write; a non-null result marks that
                    // truncation happened.
                    truncationError = TryTruncateStr(ref fullname, bufferLength, codepage, out reportLength);
                    error = OdbcMarshal.WriteMemory(fullname, columnName, reportLength, nameLength, typeof(short), false, codepage);
                    if (nameLength != IntPtr.Zero)
                    {
                        // The name length is overwritten with the full untruncated character count
                        // so a caller can size a second attempt: a 10-character name in a
                        // 6-character buffer still reports 10.
                        OdbcMarshal.WriteMemory_short((short)(fullnameLength), nameLength, 0);
                    }

                    // Each remaining output is optional; a write failure on one returns at once
                    // and leaves the later outputs unwritten.
                    if (dataType != IntPtr.Zero && (error = OdbcMarshal.WriteMemory_short(record.Type, dataType)) != null)
                    {
                        return Result(error);
                    }
                    if (columnSize != IntPtr.Zero && (error = OdbcMarshal.WriteSQLLen(record.Length, columnSize, 0)) != null)
                    {
                        return Result(error);
                    }
                    if (decimalDigits != IntPtr.Zero && (error = OdbcMarshal.WriteMemory_short(record.Scale, decimalDigits)) != null)
                    {
                        return Result(error);
                    }
                    if (nullable != IntPtr.Zero && (error = OdbcMarshal.WriteMemory_short(record.Nullable, nullable)) != null)
                    {
                        return Result(error);
                    }

                    // Truncation yields 01004 unless the caller passed neither a name buffer nor a
                    // buffer length, a pure length query that succeeds plainly.
                    if (error == OdbcErrors._01004 || truncationError != null)
                    {
                        if (!(columnName == IntPtr.Zero && bufferLength == 0))
                        {
                            return Result(OdbcErrors.SuccessWithInfo(OdbcErrors._01004));
                        }
                    }

                    // The debug summary of the described column is built only when logging is
                    // enabled.
                    if (!disableLogs)
                    {
                        StringBuilder infoMessage = new StringBuilder();
                        infoMessage.Append(string.Format("columnName: {0}, ", record.Name));
                        infoMessage.Append(string.Format("dataType: {0}, ", record.Type));
                        infoMessage.Append(string.Format("columnSize: {0}, ", record.Length));
                        infoMessage.Append(string.Format("decimalDigits: {0}, ", record.Scale));
                        infoMessage.Append(string.Format("nullable: {0}, ", record.Nullable));
                        Log(LOG_LEVEL_DEBUG, null, infoMessage.ToString());
                    }
                }
                else
                {
                    error = OdbcErrors._07009;
                }
            }

            return Result(error);
        }

        /// <summary>
        /// Reports type, size and scale for parameter ipar. A column name is looked up only when
        /// sqlParser.h is a SelectQuery, by counting its items whose X passes X.x(); the schema row
        /// is then taken by position ipar-1, not by that name. Any exception is logged and the call
        /// still succeeds.
        /// </summary>
        public int SQLDescribeParam(UInt16 ipar, IntPtr pfSqlType, IntPtr pcbParamDef, IntPtr pibScale, IntPtr pfNullable)
        {
            Log(LOG_LEVEL_FUNCTION, "SQLDescribeParam", "ipar: {0}, pfSqlType: {1}, pcbParamDef: {2}, pibScale: {3}, pfNullable: {4}", ipar, pfSqlType, pcbParamDef, pibScale, pfNullable);
            ClearError();

            try
            {
                string columnName = null;
                TableSource dml = sqlParser != null ? sqlParser.h : null;
                if (dml is SelectQuery)
                {
                    SelectQuery insert = dml as SelectQuery;
                    if (insert != null)
                    {
                        UInt16 loop = 0;
                        foreach (ColumnRef item in insert.v)
                        {
                            if (item.X != null && item.X.x())
                            {
                                loop++;
                                if (loop == ipar)
                                {
                                    columnName = item.d;
                                    break;
                                }
                            }
                        }
                    }
                }

                Log(LOG_LEVEL_DEBUG, "Info", "columnName: {0}", columnName);

                DataRow schema = null;
                if (schemaResult != null && columnName != null)
                {
                    DataTable schemaTable = schemaResult.GetScriptSchema();
                    if (schemaTable != null && ipar > 0 && ipar <= schemaTable.Rows.Count)
                    {
                        schema = schemaTable.Rows[ipar - 1];
                    }
                }

                // Answer used when no schema row is found: wide characters for the Unicode code
                // page and narrow ones otherwise, size 2000, scale 0.
                short sqlType = sqlCodePage == OdbcHandle.UNICOD_CODEPAGE ? (short)SqlNative.SQL_WCHAR : (short)SqlNative.SQL_CHAR;
                int size = 2000;
                short scale = 0;

                if (schema != null)
                {
                    // With a schema row the type comes from the column's .NET DataType, following
                    // the connection's MapToInt setting.
                    sqlType = Convert.ToInt16(TypeIdentity.TypeNETToSql(schema["DataType"] as Type, envOdbcVer, sqlCodePage == OdbcHandle.UNICOD_CODEPAGE, Conn.BehaviorSettings.MapToInt));
                    try
                    {
                        // Integer types report NumericPrecision as their size; decimal, real and
                        // double report NumericPrecision and NumericScale; every other type
                        // reports ColumnSize.
                        switch (sqlType)
                        {
                            case SqlNative.SQL_TINYINT:
                            case SqlNative.SQL_BIGINT:
                            case SqlNative.SQL_INTEGER:
                            case SqlNative.SQL_SMALLINT:
                                size = Convert.ToInt32(schema["NumericPrecision"]);
                                break;
                            case SqlNative.SQL_DECIMAL:
                            case SqlNative.SQL_REAL:
                            case SqlNative.SQL_DOUBLE:
                                size = Convert.ToInt32(schema["NumericPrecision"]);
                                scale = Convert.ToInt16(schema["NumericScale"]);
                                break;
                            default:
                                size = Convert.ToInt32(schema["ColumnSize"]);
                                break;
                        }
                    }
                    catch (Exception)
                    {
                        // If a schema value cannot be converted (a DBNull, for instance), sqlType
                        // keeps the mapped type while size and scale keep whatever was already
                        // set; the raw values are logged.
                        Log(LOG_LEVEL_INFO, "Error", "NumericPrecision: {0}, NumericScale: {1}, ColumnSize: {2}", schema["NumericPrecision"], schema["NumericScale"], schema["ColumnSize"]);
                    }
                }

                Log(LOG_LEVEL_DEBUG, "Info", "sqlType: {0}, size: {1}, scale: {2}", sqlType, size, scale);

                OdbcError writeError;
                // Each output is written at offset 0; the first failure is returned and later
                // outputs stay unwritten.
                if ((writeError = OdbcMarshal.WriteMemory_short(sqlType, pfSqlType, 0)) != null)
                {
                    return Result(writeError);
                }
                if ((writeError = OdbcMarshal.WriteSQLLen(size, pcbParamDef, 0)) != null)
                {
                    return Result(writeError);
                }
                if ((writeError = OdbcMarshal.WriteMemory_short(scale, pibScale, 0)) != null)
                {
                    return Result(writeError);
                }
            }
            catch (Exception ex)
            {
                Log(LOG_LEVEL_INFO, "Error:", ex.Message);
            }

            return Result(null);
        }

        /// <summary>
        /// ODBC 2 fetch: it checks cursor and cancel state like SQLFetch and then fetches one
        /// rowset, filling the caller's pcrow and rgfRowStatus in addition to any descriptor
        /// pointers. Every accepted orientation reads the next rowset.
        /// </summary>
        public int SQLExtendedFetch(UInt16 fFetchType, Int64 irow, IntPtr pcrow, IntPtr rgfRowStatus)
        {
            Log(LOG_LEVEL_FUNCTION, "SQLExtendedFetch", "fFetchType: {0}, irow: {1}, pcrow: {2}, rgfRowStatus: {3}", fFetchType, irow, pcrow, rgfRowStatus);
            ClearError();

            if (dataResult == null)
            {
                return Result(OdbcErrors._24000);
            }
            // A cancel request closes the result here, so a following fetch reports 24000 rather
            // than S1008 again.
            if (cancel)
            {
                ClearDataResult();
                return Result(OdbcErrors.S1008);
            }
            // A forward-only cursor accepts only SQL_FETCH_NEXT; any other orientation gives
            // HY106.
            if (cursorType == SqlNative.SQL_CURSOR_FORWARD_ONLY && fFetchType != SqlNative.SQL_FETCH_NEXT)
            {
                return Result(OdbcErrors.HY106);
            }

            return Result(Fetch(pcrow, rgfRowStatus));
        }

        /// <summary>
        /// Lists foreign keys from the primary-key and foreign-key table names. With only a
        /// primary-key table it searches all tables for columns referencing it; with a foreign-key
        /// table it lists that table's referencing columns, limited to one primary-key table when
        /// that is given too. With neither the result is empty. Without a connection the call gives
        /// 08003.
        /// </summary>
        public int SQLForeignKeys(IntPtr szPkCatalogName, Int16 cbPkCatalogName, IntPtr szPkSchemaName, Int16 cbPkSchemaName, IntPtr szPkTableName, Int16 cbPkTableName, IntPtr szFkCatalogName, Int16 cbFkCatalogName, IntPtr szFkSchemaName, Int16 cbFkSchemaName, IntPtr szFkTableName, Int16 cbFkTableName, int codepage)
        {
            Log(LOG_LEVEL_FUNCTION, "SQLForeignKeys", "szPkCatalogName: {0}, cbPkCatalogName: {1}, szPkSchemaName: {2}, cbPkSchemaName: {3}, szPkTableName: {4}, cbPkTableName: {5}, szFkCatalogName: {6}, cbFkCatalogName: {7}, szFkSchemaName: {8}, cbFkSchemaName: {9}, szFkTableName: {10}, cbFkTableName: {11}, codepage{12}", szPkCatalogName, cbPkCatalogName, szPkSchemaName, cbPkSchemaName, szPkTableName, cbPkTableName, szFkCatalogName, cbFkCatalogName, szFkSchemaName, cbFkSchemaName, szFkTableName, cbFkTableName, codepage);
            ClearError();

            OdbcError error = null;

            ResetStatement();

            // referenced table (pk table name) and referencing table (fk table name) are the conditions of the result
            string pkTable = null;
            string fkTable = null;

            if (szPkTableName != IntPtr.Zero && (error = OdbcMarshal.ReadMemory(szPkTableName, (int)cbPkTableName, out pkTable, codepage)) != null)
            {
                return Result(error);
            }
            if (szFkTableName != IntPtr.Zero && (error = OdbcMarshal.ReadMemory(szFkTableName, (int)cbFkTableName, out fkTable, codepage)) != null)
            {
                return Result(error);
            }

            if (!Conn.Connected)
            {
                return Result(OdbcErrors._08003);
            }
            else
            {
                // TrimTableName drops a catalog prefix, so `cal`.`Events` is matched as Events.
                pkTable = TrimTableName(pkTable);
                fkTable = TrimTableName(fkTable);

                OdbcForeignKeysResult result = new OdbcForeignKeysResult();
                result.Initialize();
                // The Foreign Key name
                Int32 pk_count_num = 1;

                // get all foreignkeys
                if (string.IsNullOrEmpty(fkTable))
                {
                    if (!string.IsNullOrEmpty(pkTable))
                    {
                        // Columns of every table are gathered first through DataConnection.ak per
                        // TableName; each column flagged IsForeignKey that references pkTable is
                        // then paired with the pkTable key column named by its
                        // ReferencedColumnName.
                        var connectionTables = Conn.DataConnection.NS("");
                        var foreignKeyColumns = new ItemList<AttributeItemBase>();
                        ItemList<AttributeItemBase> pkColumnInfos = Conn.DataConnection.ar(pkTable, 0);
                        foreach (AttributeItemBase connectionTable in connectionTables)
                        {
                            var columns = Conn.DataConnection.ak(connectionTable.GetAttr("TableName"), 0);
                            for (int g = 0; g < columns.B(); g++)
                            {
                                foreignKeyColumns.Add(columns.L(g));
                            }
                        }

                        foreach (AttributeItemBase foreignKeyColumn in foreignKeyColumns)
                        {
                            if (StringUtil2.NT("true", foreignKeyColumn.GetAttr("IsForeignKey")) && StringUtil2.NT(pkTable, foreignKeyColumn.GetAttr("ReferencedTableName")))
                            {
                                foreach (AttributeItemBase pkColumnInfo in pkColumnInfos)
                                {
                                    if (StringUtil2.NT("true", pkColumnInfo.GetAttr("IsKey")) && StringUtil2.NT(foreignKeyColumn.GetAttr("ReferencedColumnName"), pkColumnInfo.GetAttr("ColumnName")))
                                    {
                                        AttributeItemBase item = RecordFactory.CreateDefault();
                                        item.SetAttr("PKTABLE_CAT", pkColumnInfo.GetAttr("BaseCatalogName"));
                                        item.SetAttr("PKTABLE_SCHEM", pkColumnInfo.GetAttr("BaseSchemaName"));
                                        item.SetAttr("PKTABLE_NAME", pkColumnInfo.GetAttr("TableName"));
                                        item.SetAttr("PKCOLUMN_NAME", pkColumnInfo.GetAttr("ColumnName"));
                                        // The foreign-key catalog and schema are copied from the
                                        // primary-key column, so both sides report the same
                                        // catalog and schema.
                                        item.SetAttr("FKTABLE_CAT", pkColumnInfo.GetAttr("BaseCatalogName"));
                                        item.SetAttr("FKTABLE_SCHEM", pkColumnInfo.GetAttr("BaseSchemaName"));
                                        item.SetAttr("FKTABLE_NAME", foreignKeyColumn.GetAttr("TableName"));
                                        item.SetAttr("FKCOLUMN_NAME", foreignKeyColumn.GetAttr("ColumnName"));
                                        // KEY_SEQ is fixed at 1 and PK_NAME at PRIMARY, so each
                                        // referencing column appears as its own one-column key,
                                        // while FK_NAME numbers the rows FK_1, FK_2 and so on from
                                        // a counter starting at 1.
                                        item.SetAttr("KEY_SEQ", "1");
                                        item.SetAttr("FK_NAME", "FK_" + pk_count_num);
                                        item.SetAttr("PK_NAME", "PRIMARY");
                                        result.AddResult(item);
                                        pk_count_num++;
                                    }
                                }
                            }
                        }
                    }
                }
                else // get the specific foreignkeys by fkTable 
                {
                    // Only columns of fkTable flagged IsForeignKey become rows, each described
                    // from its own Referenced attributes.
                    var fkColumnInfos = Conn.DataConnection.ak(fkTable, 0);
                    foreach (AttributeItemBase fkColumn in fkColumnInfos)
                    {
                        if (StringUtil2.NT("true", fkColumn.GetAttr("IsForeignKey")))
                        {
                            // exact matching for pktable
                            if (!string.IsNullOrEmpty(pkTable) && !StringUtil2.NT(pkTable, fkColumn.GetAttr("ReferencedTableName")))
                            {
                                continue;
                            }
                            AttributeItemBase item = RecordFactory.CreateDefault();
                            item.SetAttr("PKTABLE_CAT", fkColumn.GetAttr("BaseCatalogName"));
                            item.SetAttr("PKTABLE_SCHEM", fkColumn.GetAttr("BaseSchemaName"));
                            item.SetAttr("PKTABLE_NAME", fkColumn.GetAttr("ReferencedTableName"));
                            item.SetAttr("PKCOLUMN_NAME", fkColumn.GetAttr("ReferencedColumnName"));
                            item.SetAttr("FKTABLE_CAT", fkColumn.GetAttr("BaseCatalogName"));
                            item.SetAttr("FKTABLE_SCHEM", fkColumn.GetAttr("BaseSchemaName"));
                            item.SetAttr("FKTABLE_NAME", fkColumn.GetAttr("TableName"));
                            item.SetAttr("FKCOLUMN_NAME", fkColumn.GetAttr("ColumnName"));
                            item.SetAttr("KEY_SEQ", "1");
                            item.SetAttr("FK_NAME", "FK_" + pk_count_num);
                            item.SetAttr("PK_NAME", "PRIMARY");
                            result.AddResult(item);
                            pk_count_num++;

                            // get one ForeignKey by pkTable at most.
                            if (!string.IsNullOrEmpty(pkTable) && pk_count_num > 1)
                            {
                                // With pkTable given, the first added row raises the counter from
                                // 1 to 2 and ends the loop, so at most one row is returned.
                                break;
                            }
                        }
                    }
                }
                // The result is published and described through UpdateIRD like any other result.
                dataResult = result;
                UpdateIRD(dataResult.GetScriptSchema());
            }
            return Result(error);
        }

        /// <summary>
        /// Closes the current result, ignoring any error from Close, forgets the command, then
        /// releases the handle through FreeHandle.
        /// </summary>
        public int SQLFreeHandle()
        {
            Log(LOG_LEVEL_FUNCTION, "SQLFreeHandle", "");
            ClearError();

            try
            {
                if (dataResult != null)
                {
                    dataResult.Close();
                }
            }
            catch
            {
            }
            finally
            {
                dataResult = null;
            }
            if (dataCommand != null)
            {
                dataCommand = null;
            }

            return FreeHandle();
        }

        /// <summary>
        /// SQL_CLOSE closes the cursor, SQL_UNBIND clears the column bindings, SQL_RESET_PARAMS is
        /// accepted with no effect on parameter bindings, and SQL_DROP releases the handle; any
        /// other option gives HY092.
        /// </summary>
        public int SQLFreeStmt(UInt16 option)
        {
            Log(LOG_LEVEL_FUNCTION, "SQLFreeStmt", "option: {0}", option);
            ClearError();

            OdbcError error = null;

            switch (option)
            {
                case (UInt16)FreeStatementOption.SQL_CLOSE:
                    return SQLCloseCursor();
                case (UInt16)FreeStatementOption.SQL_UNBIND:
                    appRowDesc.Clear();
                    break;
                case (UInt16)FreeStatementOption.SQL_RESET_PARAMS:
                    break;
                case (UInt16)FreeStatementOption.SQL_DROP:
                    return FreeHandle();
                default:
                    error = OdbcErrors.HY092;
                    break;
            }

            return Result(error);
        }

        /// <summary>
        /// Fetches one rowset into the buffers bound in appRowDesc, reporting row counts and
        /// statuses only through the descriptors' own pointers.
        /// </summary>
        public int SQLFetch()
        {
            Log(LOG_LEVEL_FUNCTION, "SQLFetch", "");
            ClearError();


            if (dataResult == null)
            {
                return Result(OdbcErrors._24000);
            }
            // A pending cancel closes the result and reports S1008 instead of fetching.
            if (cancel)
            {
                ClearDataResult();
                return Result(OdbcErrors.S1008);
            }

            return Result(Fetch());
        }

        /// <summary>
        /// After the cursor, cancel and forward-only checks, every orientation fetches the next
        /// rowset whatever fetchOffset holds.
        /// </summary>
        public int SQLFetchScroll(Int16 fetchOrientation, Int64 fetchOffset)
        {
            Log(LOG_LEVEL_FUNCTION, "SQLFetchScroll", "fetchOrientation: {0}, fetchOffset: {1}", fetchOrientation, fetchOffset);
            ClearError();


            if (dataResult == null)
            {
                return Result(OdbcErrors._24000);
            }
            if (cancel)
            {
                ClearDataResult();
                return Result(OdbcErrors.S1008);
            }
            if (cursorType == SqlNative.SQL_CURSOR_FORWARD_ONLY && fetchOrientation != SqlNative.SQL_FETCH_NEXT)
            {
                return Result(OdbcErrors.HY106);
            }

            return Result(Fetch());
        }

        /// <summary>
        /// The name is allocated from the connection on the first request and kept for later calls.
        /// Unlike SQLDescribeCol, truncation reports 01004 even when the caller passed no buffer.
        /// </summary>
        public int SQLGetCursorName(IntPtr cursorName, Int16 bufferLength, IntPtr nameLength, int codepage)
        {
            Log(LOG_LEVEL_FUNCTION, "SQLGetCursorName", "cursorName: {0}, bufferLength: {1}, nameLength: {2}, codepage: {3}", cursorName, bufferLength, nameLength, codepage);
            ClearError();

            OdbcError error = null;

            if (string.IsNullOrEmpty(this.cursorName))
            {
                this.cursorName = Conn.AllocCursorName();
            }
            String fullname = this.cursorName;
            int fullnameLength = this.cursorName.Length;
            OdbcError truncationError;
            int reportLength;
            truncationError = TryTruncateStr(ref fullname, bufferLength, codepage, out reportLength);
            Log(LOG_LEVEL_FUNCTION, null, "cursorName: {0}", this.cursorName);
            error = OdbcMarshal.WriteMemory(fullname, cursorName, reportLength, nameLength, typeof(short), false, codepage);
            if (nameLength != IntPtr.Zero)
            {
                // nameLength receives the full name length, not the truncated one, so a caller can
                // size a retry.
                OdbcMarshal.WriteMemory_short((short)(fullnameLength), nameLength, 0);
            }
            if (error == OdbcErrors._01004 || truncationError != null)
            {
                return Result(OdbcErrors.SuccessWithInfo(OdbcErrors._01004));
            }

            return Result(error);
        }

        /// <summary>
        /// Returns one column of the current row, possibly in pieces. Character and wide values are
        /// formatted to text; when the buffer is too small the bytes not yet sent go to
        /// getDataCached and 01004 is returned, each later call for the same column returns the
        /// next chunk, and one more call after the last chunk answers SQL_NO_DATA. Binary values
        /// always go through the cache; other types are converted in one CTypeWriter call.
        /// </summary>
        public int SQLGetData(UInt16 columnNumber, Int16 targetType, IntPtr targetValue, Int64 bufferLength, IntPtr strLen_or_Ind, int codepage)
        {
            if (!disableLogs)
            {
                Log(LOG_LEVEL_FUNCTION, "SQLGetData", "columnNumber: {0}, targetType: {1}, targetValue: {2}, bufferLength: {3}, strLen_or_Ind: {4}, codepage: {5}", columnNumber, targetType, targetValue, bufferLength, strLen_or_Ind, codepage);
            }
            ClearError();

            if (dataResult == null)
            {
                return Result(OdbcErrors._24000);
            }

            // The column was fully returned by earlier calls: this request writes length 0 and
            // reports SQL_NO_DATA, and progress is reset so a further call starts the column over.
            if (getDataCached == null && progressColumnNumber == columnNumber)
            {
                progressColumnNumber = -1;
                if (strLen_or_Ind != IntPtr.Zero)
                {
                    OdbcMarshal.WriteSQLLen(0, strLen_or_Ind, 0);
                }
                return Result(OdbcErrors.NoData);
            }
            // Asking for a different column drops the progress marker; the cache is matched by
            // column number below, so the new column starts from its beginning.
            if (progressColumnNumber != columnNumber)
            {
                progressColumnNumber = -1;
            }

            StringBuilder log = null;
            if (!disableLogs)
            {
                log = new StringBuilder();
            }

            object value = null;
            try
            {
                // Column numbers start at 1 while the reader is zero-based; a read failure leaves
                // value null, and it is then returned as NULL.
                value = dataResult.GetValue(columnNumber - 1);

                if (!disableLogs)
                {
                    log.Append(string.Format("targetValue: {0}, ", value));
                }
            }
            catch
            { }

            // SQL_C_DEFAULT resolves from the implementation row record, or from the value's .NET
            // type when no record exists.
            if (targetType == (Int16)C_Type.SQL_C_DEFAULT)
            {
                // Get ird record
                targetType = (Int16)GuessColumnCType(columnNumber, targetType, value);
            }

            // Once the row limit is passed, character values may be replaced by the placeholder
            // text before conversion.
            value = HideValueForTrial(value, (C_Type)targetType, columnNumber - 1);

            short toTypePrecision = 0;
            short toTypeScale = 0;
            // For SQL_C_NUMERIC the precision and scale come from the bound column record, or the
            // type's default precision with scale 0 when the column is not bound.
            if (targetType == (Int16)C_Type.SQL_C_NUMERIC)
            {
                TypeIdentityItem<C_Type> toType = TypeIdentity.FindCTypeIdentity((C_Type)targetType);
                if (toType == null)
                {
                    return Result(OdbcErrors.HY003);
                }

                OdbcDescRecord descRecord = appRowDesc.GetRecord(columnNumber, false);
                if (descRecord == null)
                {
                    toTypePrecision = OdbcDescRecord.GetPrecision(toType.Verbose);
                }
                else
                {
                    toTypePrecision = descRecord.Precision;
                    toTypeScale = descRecord.Scale;
                }
            }

            OdbcError error = null;

            GetDataCached cached = null;
            // A cache left by an earlier call for this same column continues where it stopped; a
            // cache for another column is ignored.
            if (getDataCached != null && getDataCached.ColumnNumber == columnNumber)
            {
                cached = getDataCached;
            }

            if (cached == null)
            {
                //SQL_C_BINARY and SQL_C_CHAR both are treat as NTS, required to write all local format data at one time
                if (targetType == (Int16)C_Type.SQL_C_CHAR)
                {
                    // Values become text through the client culture, so number and date formats
                    // follow ClientCulture.
                    String formatted_value = CTypeWriter.ToString(value, null, __formatProvider);

                    int returnSize = 0;
                    byte[] nts = null;
                    try
                    {
                        // The writer fills as much of targetValue as fits and returns the length
                        // to report; the code treats a non-null nts as the encoded bytes still
                        // owed to the caller.
                        returnSize = OdbcMarshal.WriteAnsiString(formatted_value, targetValue, (int)bufferLength, codepage, out nts);
                    }
                    catch (Exception ex)
                    {
                        if (!disableLogs)
                        {
                            log.Append(string.Format("Internal Error: {0} ", ex.Message));
                        }
                        nts = null;
                        return Result(OdbcErrors.HY000);
                    }

                    OdbcMarshal.WriteSQLLen(returnSize, strLen_or_Ind, 0);

                    if (nts != null)
                    {
                        // The third argument becomes the terminator width reserved in every later
                        // chunk: 1 byte here, 2 for wide text and 0 for binary.
                        getDataCached = new GetDataCached(columnNumber, nts, 1, value == null);
                        progressColumnNumber = columnNumber;

                        if (!disableLogs)
                        {
                            log.Append(string.Format("Continue: 01004, columnNumber: {0}, ", columnNumber));
                            log.Append(string.Format("Memory(targetValue): {0}, ", OdbcHandle.GenerateMemoryDumpString(targetValue, (int)bufferLength)));
                            log.Append(string.Format("Memory(strLen_or_Ind): {0}, ", OdbcHandle.GenerateMemoryDumpString(strLen_or_Ind, IntPtr.Size)));
                        }
                        // The first piece is in the buffer; SUCCESS_WITH_INFO with 01004 tells the
                        // caller to call again for the rest.
                        return Result(OdbcErrors.SuccessWithInfo(OdbcErrors._01004));
                    }
                    else
                    {
                        // Everything fit, so no cache is kept and the call succeeds.
                        getDataCached = null;
                        return Result(error);
                    }
                }
                else if (targetType == (Int16)C_Type.SQL_C_WCHAR)
                {
                    String formatted_value = CTypeWriter.ToString(value, null, __formatProvider);

                    int returnSize = 0;
                    byte[] nts = null;
                    try
                    {
                        returnSize = OdbcMarshal.WriteUniString(formatted_value, targetValue, (int)bufferLength, out nts);
                    }
                    catch (Exception ex)
                    {
                        if (!disableLogs)
                        {
                            log.Append(string.Format("Internal Error: {0} ", ex.Message));
                        }
                        nts = null;
                        return Result(OdbcErrors.HY000);
                    }

                    OdbcMarshal.WriteSQLLen(returnSize, strLen_or_Ind, 0);

                    if (nts != null)
                    {
                        getDataCached = new GetDataCached(columnNumber, nts, 2, value == null);
                        progressColumnNumber = columnNumber;

                        if (!disableLogs)
                        {
                            log.Append(string.Format("Continue: 01004, columnNumber: {0}, ", columnNumber));
                            log.Append(string.Format("Memory(targetValue): {0}, ", OdbcHandle.GenerateMemoryDumpString(targetValue, (int)bufferLength)));
                            log.Append(string.Format("Memory(strLen_or_Ind): {0}, ", OdbcHandle.GenerateMemoryDumpString(strLen_or_Ind, IntPtr.Size)));
                        }
                        return Result(OdbcErrors.SuccessWithInfo(OdbcErrors._01004));
                    }
                    else
                    {
                        getDataCached = null;
                        return Result(error);
                    }
                }
                else if (targetType == (Int16)C_Type.SQL_C_BINARY)
                {
                    // Binary output is converted in full and cached without a terminator, then
                    // delivered by the chunk logic below, even on the first call.
                    byte[] binary = CTypeWriter.ToBinary(value, codepage);
                    cached = new GetDataCached(columnNumber, binary, 0, value == null);
                    if (!disableLogs)
                    {
                        log.Append(string.Format("RAW: {0}, ", cached.data));
                    }
                }
            }

            // Built per call; maxLength and the numeric precision and scale chosen above shape the
            // conversion.
            CTypeWriter writer = new CTypeWriter(maxLength, toTypePrecision, toTypeScale, 0, __formatProvider);
            IntPtr dataPtr;
            IntPtr indicatorPtr;
            if (cached != null)
            {
                // progress = total(cached.data.Length) - remained(cached.RemainedLength)
                // new remained = total - (progress + newly returned)
                // newly returned = remained - newly remained
                // remained = total - progress

                int newlyReadFromStream = (int)bufferLength - cached.NTSLen;
                // Each chunk is the buffer size minus room for the terminator: a 10-byte buffer
                // for wide text carries 8 bytes of data, and a buffer smaller than the terminator
                // carries none, hence the clamp to 0.
                if (newlyReadFromStream < 0)
                {
                    newlyReadFromStream = 0;
                }
                byte[] newlyReturned = null;
                // For a null value the fallback is null, otherwise an empty array, so a NULL
                // column keeps its NULL indicator when nothing remains.
                newlyReturned = cached.GetData(newlyReadFromStream, value == null ? null : new byte[0]);

                bool smallerBufferSupplied = false;
                // An empty chunk still writes an empty terminated string when the terminator fits;
                // when it does not, smallerBufferSupplied keeps the cache and the call reports
                // 01004.
                if ((newlyReturned == null || newlyReturned.Length == 0))
                {
                    if (bufferLength >= cached.NTSLen)
                    {
                        newlyReturned = new byte[cached.NTSLen];
                        for (int i = 0; i < cached.NTSLen; i++)
                        {
                            newlyReturned[i] = 0;
                        }
                    }
                    else
                    {
                        smallerBufferSupplied = true;
                    }
                }

                if (!disableLogs)
                {
                    log.Append(string.Format("Output: {0}, length: {1}, cp: {2}, nts: {3}, ", newlyReturned, newlyReadFromStream, codepage, cached.NTSLen));
                }
                // Chunks are already encoded bytes, so they are copied as SQL_C_BINARY whatever
                // type the caller requested.
                error = writer.WriteValueOffset(newlyReturned, C_Type.SQL_C_BINARY, targetValue, 0, (int)bufferLength, out dataPtr, strLen_or_Ind, 0, out indicatorPtr, codepage);

                if (error == OdbcErrors.HY000NullLengthIndicatorPtr)
                {
                    // Don't return NULL Pointer error for GetLength request.
                    error = null;
                }
                // The remaining length is written before Progress advances, so it includes the
                // chunk just returned: with 30 bytes cached and nothing sent yet, the first call
                // reports 30.
                if (newlyReturned != null)
                {
                    // The real length remained for current column
                    OdbcMarshal.WriteSQLLen(cached.RemainedLength, strLen_or_Ind, 0);
                }

                // Progress advances by the chunk size requested rather than by the bytes actually
                // copied, and RemainedLength and IsFinished follow from it.
                cached.Progress += newlyReadFromStream;

                if (!disableLogs)
                {
                    log.Append(string.Format("Remainded: {0}, Progress: {1}, Total: {2}, ", cached.RemainedLength, cached.Progress, cached.data == null ? "N/A" : cached.data.Length.ToString()));
                }

                // More bytes remain, or the buffer could not even hold a terminator: keep the
                // cache and the progress marker and report 01004.
                if (!cached.IsFinished || smallerBufferSupplied)
                {
                    getDataCached = cached;
                    progressColumnNumber = columnNumber;

                    if (!disableLogs)
                    {
                        log.Append(string.Format("Continue: 01004, columnNumber: {0}, ", columnNumber));
                        log.Append(string.Format("Memory(targetValue): {0}, ", OdbcHandle.GenerateMemoryDumpString(dataPtr, (int)bufferLength)));
                        log.Append(string.Format("Memory(strLen_or_Ind): {0}, ", OdbcHandle.GenerateMemoryDumpString(indicatorPtr, IntPtr.Size)));
                    }
                    return Result(OdbcErrors.SuccessWithInfo(OdbcErrors._01004));
                }
                else
                {
                    // The last piece was delivered; progressColumnNumber still names the column,
                    // which makes the next call for it return SQL_NO_DATA.
                    getDataCached = null;

                    if (!disableLogs)
                    {
                        log.Append(string.Format("Continue: 01004, columnNumber: {0}, ", columnNumber));
                        log.Append(string.Format("Memory(targetValue): {0}, ", OdbcHandle.GenerateMemoryDumpString(targetValue, (int)bufferLength)));
                        log.Append(string.Format("Memory(strLen_or_Ind): {0}, ", OdbcHandle.GenerateMemoryDumpString(strLen_or_Ind, IntPtr.Size)));
                    }

                    // Not SUCCESS_WITH_INFO
                    if (!cached.IsFinished)
                    {
                        getDataCached = cached;
                    }
                }
            }
            else
            {
                if (!disableLogs)
                {
                    log.Append(string.Format("Output: {0}", value));
                }
                // Types other than text and binary are converted straight into the caller's buffer
                // in a single call, and no cache is kept.
                error = writer.WriteValueOffset(value, (C_Type)targetType, targetValue, 0, (int)bufferLength, out dataPtr, strLen_or_Ind, 0, out indicatorPtr, codepage);

                if (!disableLogs)
                {
                    log.Append(string.Format("Memory(targetValue): {0}, ", OdbcHandle.GenerateMemoryDumpString(dataPtr, (int)bufferLength)));
                    log.Append(string.Format("Memory(strLen_or_Ind): {0}, ", OdbcHandle.GenerateMemoryDumpString(indicatorPtr, IntPtr.Size)));
                }
                getDataCached = null;
            }

            if (!disableLogs)
            {
                Log(LOG_LEVEL_DEBUG, null, log.ToString());
            }

            if (error != null)
            {
                return Result(error);
            }

            return Result(null);
        }

        /// <summary>
        /// Reports one statement attribute: descriptor attributes return the handle of the active
        /// descriptor, pointer attributes return stored pointers, and the rest return stored
        /// integers, several of which SQLSetStmtAttr pinned. Unknown attributes give HY092.
        /// </summary>
        public int SQLGetStmtAttr(int attribute, IntPtr value, int bufferLength, IntPtr stringLength, int codepage)
        {
            Log(LOG_LEVEL_FUNCTION, "SQLGetStmtAttr", "attribute: {0}, value: {1}, bufferLength: {2}, stringLength: {3}, codepage: {4}", attribute, value, bufferLength, stringLength, codepage);
            ClearError();

            OdbcError error = null;

            OdbcAttribute attr = null;

            switch (attribute)
            {
                case SqlNative.SQL_ATTR_APP_PARAM_DESC:
                    attr = new OdbcAttribute(attribute, AttrValType.Pointer, appParamDesc.Handle);
                    break;
                case SqlNative.SQL_ATTR_APP_ROW_DESC:
                    attr = new OdbcAttribute(attribute, AttrValType.Pointer, appRowDesc.Handle);
                    break;
                case SqlNative.SQL_ATTR_ASYNC_ENABLE:
                    attr = new OdbcAttribute(attribute, AttrValType.Long, asyncEnable);
                    break;
                case SqlNative.SQL_ATTR_CONCURRENCY:
                    attr = new OdbcAttribute(attribute, AttrValType.Long, concurrency);
                    break;
                case SqlNative.SQL_ATTR_CURSOR_SCROLLABLE:
                    attr = new OdbcAttribute(attribute, AttrValType.Long, cursorScrollable);
                    break;
                case SqlNative.SQL_ATTR_CURSOR_SENSITIVITY:
                    attr = new OdbcAttribute(attribute, AttrValType.Long, cursorSensitivity);
                    break;
                case SqlNative.SQL_ATTR_CURSOR_TYPE:
                    attr = new OdbcAttribute(attribute, AttrValType.Long, cursorType);
                    break;
                case SqlNative.SQL_ATTR_ENABLE_AUTO_IPD:
                    attr = new OdbcAttribute(attribute, AttrValType.Long, enableAutoIpd);
                    break;
                case SqlNative.SQL_ATTR_FETCH_BOOKMARK_PTR:
                    attr = new OdbcAttribute(attribute, AttrValType.Pointer, fetchBookmarkPtr);
                    break;
                case SqlNative.SQL_ATTR_IMP_PARAM_DESC:
                    attr = new OdbcAttribute(attribute, AttrValType.Pointer, impParamDesc.Handle);
                    break;
                case SqlNative.SQL_ATTR_IMP_ROW_DESC:
                    attr = new OdbcAttribute(attribute, AttrValType.Pointer, impRowDesc.Handle);
                    break;
                case SqlNative.SQL_ATTR_KEYSET_SIZE:
                    attr = new OdbcAttribute(attribute, AttrValType.Long, keysetSize);
                    break;
                case SqlNative.SQL_ATTR_MAX_LENGTH:
                    attr = new OdbcAttribute(attribute, AttrValType.Long, maxLength);
                    break;
                case SqlNative.SQL_ATTR_MAX_ROWS:
                    attr = new OdbcAttribute(attribute, AttrValType.Long, maxRows);
                    break;
                case SqlNative.SQL_ATTR_METADATA_ID:
                    attr = new OdbcAttribute(attribute, AttrValType.Long, metadataId);
                    break;
                case SqlNative.SQL_ATTR_NOSCAN:
                    attr = new OdbcAttribute(attribute, AttrValType.Long, noscan);
                    break;
                case SqlNative.SQL_ATTR_PARAM_BIND_OFFSET_PTR:
                    attr = new OdbcAttribute(attribute, AttrValType.Pointer, appParamDesc.BindOffsetPtr);
                    break;
                case SqlNative.SQL_ATTR_PARAM_BIND_TYPE:
                    attr = new OdbcAttribute(attribute, AttrValType.Long, appParamDesc.BindType);
                    break;
                case SqlNative.SQL_ATTR_PARAM_OPERATION_PTR:
                    attr = new OdbcAttribute(attribute, AttrValType.Pointer, appParamDesc.ArrayStatusPtr);
                    break;
                case SqlNative.SQL_ATTR_PARAM_STATUS_PTR:
                    attr = new OdbcAttribute(attribute, AttrValType.Pointer, impParamDesc.ArrayStatusPtr);
                    break;
                case SqlNative.SQL_ATTR_PARAMS_PROCESSED_PTR:
                    attr = new OdbcAttribute(attribute, AttrValType.Pointer, impParamDesc.RowsProcessedPtr);
                    break;
                case SqlNative.SQL_ATTR_PARAMSET_SIZE:
                    attr = new OdbcAttribute(attribute, AttrValType.Long, appParamDesc.ArraySize);
                    break;
                case SqlNative.SQL_ATTR_QUERY_TIMEOUT:
                    attr = new OdbcAttribute(attribute, AttrValType.Long, queryTimeout);
                    break;
                case SqlNative.SQL_ATTR_RETRIEVE_DATA:
                    attr = new OdbcAttribute(attribute, AttrValType.Long, retrieveData);
                    break;
                case SqlNative.SQL_ATTR_ROW_ARRAY_SIZE:
                    attr = new OdbcAttribute(attribute, AttrValType.Long, appRowDesc.ArraySize);
                    break;
                case SqlNative.SQL_ATTR_ROW_BIND_OFFSET_PTR:
                    attr = new OdbcAttribute(attribute, AttrValType.Pointer, appRowDesc.BindOffsetPtr);
                    break;
                case SqlNative.SQL_ATTR_ROW_BIND_TYPE:
                    attr = new OdbcAttribute(attribute, AttrValType.Long, appRowDesc.BindType);
                    break;
                case SqlNative.SQL_ATTR_ROW_NUMBER:
                    attr = new OdbcAttribute(attribute, AttrValType.Long, rowNumber);
                    break;
                case SqlNative.SQL_ATTR_ROW_OPERATION_PTR:
                    attr = new OdbcAttribute(attribute, AttrValType.Pointer, appRowDesc.ArrayStatusPtr);
                    break;
                case SqlNative.SQL_ATTR_ROW_STATUS_PTR:
                    attr = new OdbcAttribute(attribute, AttrValType.Pointer, impRowDesc.ArrayStatusPtr);
                    break;
                case SqlNative.SQL_ATTR_ROWS_FETCHED_PTR:
                    attr = new OdbcAttribute(attribute, AttrValType.Pointer, impRowDesc.RowsProcessedPtr);
                    break;
                case SqlNative.SQL_ATTR_SIMULATE_CURSOR:
                    attr = new OdbcAttribute(attribute, AttrValType.Long, simulateCursor);
                    break;
                case SqlNative.SQL_ATTR_USE_BOOKMARKS:
                    attr = new OdbcAttribute(attribute, AttrValType.Long, useBookmarks);
                    break;
                case SqlNative.SQL_ROWSET_SIZE:
                    attr = new OdbcAttribute(attribute, AttrValType.Long, rowSetSize);
                    break;
                default:
                    error = OdbcErrors.HY092;
                    break;
            }

            if (error != null)
            {
                return Result(error);
            }

            Log(LOG_LEVEL_DEBUG, null, "Value:{0}", attr != null && attr.Value != null ? attr.Value.ToString() : "<NULL>");
            if (attr != null)
            {
                // WriteMemory writes according to the attribute's value kind; bufferLength is
                // narrowed to a short on the way.
                error = OdbcMarshal.WriteMemory(attr, value, (short)bufferLength, stringLength, typeof(Int32), codepage);
            }

            return Result(error);
        }

        /// <summary>
        /// Lists driver types, filtered by dataType inside Fill, and publishes them as the result;
        /// the code page is stored after ResetStatement cleared it.
        /// </summary>
        public int SQLGetTypeInfo(Int16 dataType, int codepage)
        {
            Log(LOG_LEVEL_FUNCTION, "SQLGetTypeInfo", "dataType: {0}, codepage:{1}", dataType, codepage);
            ClearError();

            ResetStatement();

            OdbcTypeInfoResult result;
            result = new OdbcTypeInfoResult();
            result.Initialize();
            string typeFiltered = result.Fill((short)dataType);
            dataResult = result;
            sqlCodePage = codepage;
            UpdateIRD(dataResult.GetScriptSchema());

            return Result(null);
        }

        /// <summary>
        /// Always returns SQL_NO_DATA directly, without going through Result, so a statement offers
        /// exactly one result set.
        /// </summary>
        public int SQLMoreResults()
        {
            Log(LOG_LEVEL_FUNCTION, "SQLMoreResults", "");
            ClearError();

            Log(LOG_LEVEL_DEBUG, null, "SQL_NO_DATA");
            const int SQL_NO_DATA = (int)SqlReturn.NO_DATA;
            return SQL_NO_DATA;
        }

        /// <summary>
        /// Reports the column count. After execution it counts the rows of the result's schema
        /// table, one row per column; otherwise it uses the prepared schema, then the item count of
        /// sqlParser.j().v, and finally 0.
        /// </summary>
        public int SQLNumResultCols(IntPtr columnCount)
        {
            //columnCount - Number of columns in the result data
            Log(LOG_LEVEL_FUNCTION, "SQLNumResultCols", "columnCount: {0}", columnCount);
            ClearError();

            OdbcError error = null;

            if (dataResult == null)
            {
                Int32 count = 0;
                if (schemaResult != null && schemaResult.GetScriptSchema() != null)
                {
                    count = schemaResult.GetScriptSchema().Rows.Count;
                }
                else if (sqlParser != null && sqlParser.j() != null)
                {
                    count = sqlParser.j().v.Count;
                }

                Log(LOG_LEVEL_DEBUG, null, "columnCount: {0}", count);
                OdbcMarshal.WriteMemory_short((Int16)count, columnCount);
            }
            else
            {
                DataTable schema = dataResult.GetScriptSchema();
                if (schema == null)
                {
                    // A result without a schema table gives HY000NoSchema.
                    error = OdbcErrors.HY000NoSchema;
                }
                else
                {
                    error = OdbcMarshal.WriteMemory_short((Int16)schema.Rows.Count, columnCount, 0);
                }
            }

            return Result(error);
        }

        /// <summary>
        /// Counts the items returned by sqlParser.h.s(); without a parsed statement exposing h the
        /// call is out of sequence and gives HY010.
        /// </summary>
        public int SQLNumParams(IntPtr pcpar)
        {
            Log(LOG_LEVEL_FUNCTION, "SQLNumParams", "pcpar: {0}", pcpar);
            ClearError();

            int num = 0;
            if (sqlParser != null && sqlParser.h != null)
            {
                num = sqlParser.h.s().Count;
                Log(LOG_LEVEL_DEBUG, null, "pcpar: {0}", num);
            }
            else
            {
                return Result(OdbcErrors.HY010);
            }

            return Result(OdbcMarshal.WriteMemory_int(num, pcpar));
        }

        /// <summary>
        /// Drives the data-at-exec exchange. After SQLPutData has supplied a value,
        /// needDataIpdColumnNumber is -1 and the statement is executed again; if that run stops on
        /// another parameter, PrepareParam has recorded which one, and the DataPtr bound to it is
        /// written to value so the application knows what to send next.
        /// </summary>
        public int SQLParamData(IntPtr value)
        {
            Log(LOG_LEVEL_FUNCTION, "SQLParamData", "value: {0}", value);
            ClearError();

            // In result of SQLPutData() call
            if (needDataIpdColumnNumber == -1)
            {
                OdbcError executeError = ExecuteStatement();
                if (executeError == null)
                {
                    // Every parameter now has data and the statement ran, so its success is
                    // reported.
                    return Result(executeError);
                }
                // A real execution error ends the exchange; only NEED_DATA moves on to the next
                // parameter.
                if (executeError.Code != (int)SqlReturn.NEED_DATA)
                {
                    return Result(executeError);
                }
            }

            int ipdRecNum = needDataIpdColumnNumber;
            OdbcError error = null;

            OdbcDescRecord rec;
            rec = appParamDesc.GetRecord(ipdRecNum, true);

            OdbcDescRecord impRec;
            impRec = impParamDesc.GetRecord(ipdRecNum, true);

            // The recorded parameter still lacks data: hand back its bound pointer and ask for
            // data again.
            if (rec.IsDataAtExec(needDataIpdParamSetIndex) && impRec.execData == null)
            {
                if (rec.DataPtr != IntPtr.Zero)
                {
                    error = OdbcMarshal.WriteMemory(rec.DataPtr, value, 0);
                }
                if (error == null)
                {
                    error = OdbcErrors.NeedData;
                }
                return Result(error);
            }

            // The recorded parameter already has data, so the statement is executed again.
            return Result(ExecuteStatement());
        }

        /// <summary>
        /// Parses the statement and, through InitSql with initSchema true, fetches result metadata
        /// into schemaResult so columns can be described before SQLExecute. For a procedure call
        /// this can execute the procedure, subject to ExecuteSPSchema.
        /// </summary>
        public int SQLPrepare(IntPtr statementText, int textLength, int codepage)
        {
            Log(LOG_LEVEL_FUNCTION, "SQLPrepare", "statementText: {0}, textLength: {1}, codepage: {2}", statementText, textLength, codepage);
            ClearError();

            ResetStatement();

            OdbcError error = null;

            String sql;
            if ((error = OdbcMarshal.ReadMemory(statementText, textLength, out sql, codepage)) != null)
            {
                return Result(error);
            }

            return Result(InitSql(sql, true, codepage));
        }

        /// <summary>
        /// Lists the key columns of one table in the order DataConnection.ar returns them, keeping
        /// those whose IsKey attribute is true. Without a connection the call gives 08003.
        /// </summary>
        public int SQLPrimaryKeys(IntPtr szCatalogName, Int16 cbCatalogName, IntPtr szSchemaName, Int16 cbSchemaName, IntPtr szTableName, Int16 cbTableName, int codepage)
        {
            Log(LOG_LEVEL_FUNCTION, "SQLPrimaryKeys", "szCatalogName: {0}, cbCatalogName: {1}, szSchemaName: {2}, cbSchemaName: {3}, szTableName: {4}, cbTableName: {5}, codepage: {6}", szCatalogName, cbCatalogName, szSchemaName, cbSchemaName, szTableName, cbTableName, codepage);
            ClearError();

            String tableName = null;

            ResetStatement();

            OdbcError error = null;

            if ((error = OdbcMarshal.ReadMemory(szTableName, (int)cbTableName, out tableName, codepage)) != null)
            {
                return Result(error);
            }

            if (!Conn.Connected)
            {
                return Result(OdbcErrors._08003);
            }
            else
            {
                tableName = TrimTableName(tableName);
                OdbcPrimaryKeysResult result;
                result = new OdbcPrimaryKeysResult();
                result.Initialize();
                ItemList<AttributeItemBase> pkInfos = Conn.DataConnection.ar(tableName, 0);
                int k_seq = 1;
                foreach (AttributeItemBase pkInfo in pkInfos)
                {
                    if (StringUtil2.NT("true", pkInfo.GetAttr("IsKey")))
                    {
                        AttributeItemBase item = RecordFactory.CreateDefault();
                        item.CopyFrom(pkInfo);
                        // KEY_SEQ counts only key columns: keys Id and Day listed after a non-key
                        // Title get 1 and 2.
                        item.SetAttr("KEY_SEQ", k_seq + "");
                        result.AddResult(item);
                        k_seq++;
                    }
                }
                Conn.SaveOAuthPersist();
                dataResult = result;
                UpdateIRD(dataResult.GetScriptSchema());
            }
            return Result(error);
        }

        /// <summary>
        /// Lists every procedure returned by DataConnection.Tl(null), with the connection's catalog
        /// and schema given to the result. Without a connection the call gives 08003.
        /// </summary>
        public int SQLProcedures(IntPtr szCatalogName, Int16 cbCatalogName, IntPtr szSchemaName, Int16 cbSchemaName, IntPtr szProcName, Int16 cbProcName, int codepage)
        {
            Log(LOG_LEVEL_FUNCTION, "SQLProcedures", "szCatalogName: {0}, cbCatalogName: {1}, szSchemaName: {2}, cbSchemaName: {3}, szProcName: {4}, cbProcName: {5}, codepage: {6}", szCatalogName, cbCatalogName, szSchemaName, cbSchemaName, szProcName, cbProcName, codepage);
            ClearError();

            ResetStatement();

            OdbcError error = null;

            if (!Conn.Connected)
            {
                return Result(OdbcErrors._08003);
            }

            OdbcProceduresResult result;
            result = new OdbcProceduresResult(Conn.GetCatalogName(), Conn.GetSchemaName());
            result.Initialize();
            ItemList<AttributeItemBase> procedures;
            procedures = Conn.DataConnection.Tl(null);

            foreach (AttributeItemBase procedure in procedures)
            {
                result.AddResult(procedure);
            }
            Conn.SaveOAuthPersist();
            dataResult = result;
            UpdateIRD(dataResult.GetScriptSchema());

            return Result(error);
        }

        /// <summary>
        /// Lists the parameters of one procedure, keeping those whose name without a leading @
        /// matches the column-name pattern; a null column name keeps them all.
        /// </summary>
        public int SQLProcedureColumns(IntPtr szCatalogName, Int16 cbCatalogName, IntPtr szSchemaName, Int16 cbSchemaName, IntPtr szProcName, Int16 cbProcName, IntPtr szColumnName, Int16 cbColumnName, int codepage)
        {
            Log(LOG_LEVEL_FUNCTION, "SQLProcedureColumns", "szCatalogName: {0}, cbCatalogName: {1}, szSchemaName: {2}, cbSchemaName: {3}, szProcName: {4}, cbProcName: {5}, szColumnName: {6}, cbColumnName: {7}, codepage: {8}", szCatalogName, cbCatalogName, szSchemaName, cbSchemaName, szProcName, cbProcName, szColumnName, cbColumnName, codepage);
            ClearError();

            ResetStatement();

            OdbcError error = null;

            String procName = null;
            String columnName = null;

            if (szProcName != IntPtr.Zero && (error = OdbcMarshal.ReadMemory(szProcName, (int)cbProcName, out procName, codepage)) != null)
            {
                return Result(error);
            }
            if (szColumnName != IntPtr.Zero && (error = OdbcMarshal.ReadMemory(szColumnName, (int)cbColumnName, out columnName, codepage)) != null)
            {
                return Result(error);
            }

            if (!Conn.Connected)
            {
                return Result(OdbcErrors._08003);
            }

            OdbcProcedureColumnsResult result;
            result = new OdbcProcedureColumnsResult(envOdbcVer, conn.BehaviorSettings.MapToWVarchar, conn.BehaviorSettings.MapToInt, Conn.GetCatalogName(), Conn.GetSchemaName(), procName);
            result.Initialize();

            ItemList<AttributeItemBase> procedureParameters;
            procedureParameters = GetProcedureParameters(procName);

            foreach (AttributeItemBase procedureParameter in procedureParameters)
            {
                string parameterName = TrimProcedureParameterName(procedureParameter.GetAttr("ParameterName"));
                if (FieldMatch(columnName, parameterName, false))
                {
                    result.AddResult(procedureParameter);
                }
            }
            Conn.SaveOAuthPersist();
            dataResult = result;
            UpdateIRD(dataResult.GetScriptSchema());

            return Result(error);
        }

        /// <summary>
        /// Accepts data for the parameter that SQLParamData announced, storing it in that
        /// parameter's implementation record. needDataIpdColumnNumber then returns to -1, which
        /// makes the next SQLParamData execute the statement again; with no parameter pending the
        /// call gives HY010.
        /// </summary>
        public int SQLPutData(IntPtr data, Int64 strLen_or_Ind)
        {
            Log(LOG_LEVEL_FUNCTION, "SQLPutData", "data: {0}, strLen_or_Ind: {1}", data, strLen_or_Ind);
            ClearError();

            if (needDataIpdColumnNumber == -1)
            {
                return Result(OdbcErrors.HY010);
            }

            OdbcDescRecord record = impParamDesc.GetRecord(needDataIpdColumnNumber, true);
            record.Input(data, (int)strLen_or_Ind);
            needDataIpdColumnNumber = -1;

            return Result(null);
        }

        /// <summary>
        /// A reader reporting -1 while holding rows counts as 1, and any remaining negative becomes
        /// 0: a SELECT result with rows reports 1, an empty one 0.
        /// </summary>
        public int SQLRowCount(IntPtr rowCount)
        {
            Log(LOG_LEVEL_FUNCTION, "SQLRowCount", "rowCount: {0}", rowCount);
            ClearError();

            Int32 num = dataResult == null ? 0 : dataResult.GetRecordsAffected();
            if (num == -1 && dataResult.GetHasRows())
            {
                num = 1;
            }

            Log(LOG_LEVEL_DEBUG, null, "rowCount: {0}", num);
            return Result(OdbcMarshal.WriteSQLLen(num > -1 ? num : 0, rowCount, 0));
        }

        /// <summary>
        /// Stores the name as given, replacing any name allocated earlier.
        /// </summary>
        public int SQLSetCursorName(IntPtr cursorName, Int16 nameLength, int codepage)
        {
            Log(LOG_LEVEL_FUNCTION, "SQLSetCursorName", "cursorName: {0}, nameLength: {1}, codepage: {2}", cursorName, nameLength, codepage);
            ClearError();

            OdbcError error = null;

            String newCursorName = null;
            if ((error = OdbcMarshal.ReadMemory(cursorName, (int)nameLength, out newCursorName, codepage)) != null)
            {
                return Result(error);
            }

            this.cursorName = newCursorName;

            return Result(error);
        }

        /// <summary>
        /// Positioning is accepted and does nothing for forward-only cursors; any other cursor type
        /// gives IM001.
        /// </summary>
        public int SQLSetPos(UInt64 irow, UInt16 fOption, UInt16 fLock)
        {
            Log(LOG_LEVEL_FUNCTION, "SQLSetPos", "irow: {0}, fOption: {1}, fLock: {2}", irow, fOption, fLock);
            ClearError();

            if (cursorType != SqlNative.SQL_CURSOR_FORWARD_ONLY)
            {
                return Result(OdbcErrors.IM001);
            }

            return Result(null);
        }

        /// <summary>
        /// Sets one statement attribute. Descriptor handles go through SetDesc, pointer attributes
        /// are stored on the matching descriptor, and several attributes are pinned to a fixed
        /// value whatever value is passed. SQL_ROWSET_SIZE sets both rowSetSize and the row
        /// descriptor's array size. Unknown attributes give HY092.
        /// </summary>
        public int SQLSetStmtAttr(int attribute, IntPtr value, int stringLength, int codepage)
        {
            Log(LOG_LEVEL_FUNCTION, "SQLSetStmtAttr", "attribute: {0}, value: {1}, stringLength: {2}, codepage: {3}", attribute, value, stringLength, codepage);
            ClearError();

            OdbcError error = null;

            switch (attribute)
            {
                case SqlNative.SQL_ATTR_APP_PARAM_DESC:
                    // Application descriptors are type-checked by SetDesc; the implementation
                    // descriptors further down are not.
                    error = SetDesc(ref appParamDesc, appParamDescDefault, value, true);
                    break;
                case SqlNative.SQL_ATTR_APP_ROW_DESC:
                    error = SetDesc(ref appRowDesc, appRowDescDefault, value, true);
                    break;
                case SqlNative.SQL_ATTR_ASYNC_ENABLE:
                    asyncEnable = SqlNative.SQL_ASYNC_ENABLE_OFF;
                    break;
                case SqlNative.SQL_ATTR_CONCURRENCY:
                    concurrency = SqlNative.SQL_CONCUR_READ_ONLY;
                    break;
                case SqlNative.SQL_ATTR_CURSOR_SCROLLABLE:
                    cursorScrollable = SqlNative.SQL_NONSCROLLABLE;
                    break;
                case SqlNative.SQL_ATTR_CURSOR_SENSITIVITY:
                    cursorSensitivity = -2;
                    break;
                case SqlNative.SQL_ATTR_CURSOR_TYPE:
                    cursorType = SqlNative.SQL_CURSOR_FORWARD_ONLY;
                    break;
                case SqlNative.SQL_ATTR_ENABLE_AUTO_IPD:
                    // Taken from the pointer value itself; 1 makes InitSql create one
                    // implementation parameter record per parsed parameter.
                    enableAutoIpd = value.ToInt32();
                    break;
                case SqlNative.SQL_ATTR_FETCH_BOOKMARK_PTR:
                    fetchBookmarkPtr = IntPtr.Zero;
                    break;
                case SqlNative.SQL_ATTR_IMP_PARAM_DESC:
                    error = SetDesc(ref impParamDesc, impParamDescDefault, value, false);
                    break;
                case SqlNative.SQL_ATTR_IMP_ROW_DESC:
                    error = SetDesc(ref impRowDesc, impRowDescDefault, value, false);
                    break;
                case SqlNative.SQL_ATTR_KEYSET_SIZE:
                    keysetSize = 0;
                    break;
                case SqlNative.SQL_ATTR_MAX_LENGTH:
                    // Integer attributes arrive as the pointer value and are read with PtrToInt32.
                    maxLength = OdbcMarshal.PtrToInt32(value);
                    break;
                case SqlNative.SQL_ATTR_MAX_ROWS:
                    maxRows = OdbcMarshal.PtrToInt32(value);
                    break;
                case SqlNative.SQL_ATTR_METADATA_ID:
                    metadataId = OdbcMarshal.PtrToInt32(value);
                    break;
                case SqlNative.SQL_ATTR_NOSCAN:
                    noscan = 2;
                    break;
                case SqlNative.SQL_ATTR_PARAM_BIND_OFFSET_PTR:
                    appParamDesc.BindOffsetPtr = value;
                    break;
                case SqlNative.SQL_ATTR_PARAM_BIND_TYPE:
                    appParamDesc.BindType = OdbcMarshal.PtrToInt32(value);
                    break;
                case SqlNative.SQL_ATTR_PARAM_OPERATION_PTR:
                    appParamDesc.ArrayStatusPtr = value;
                    break;
                case SqlNative.SQL_ATTR_PARAM_STATUS_PTR:
                    impParamDesc.ArrayStatusPtr = value;
                    break;
                case SqlNative.SQL_ATTR_PARAMS_PROCESSED_PTR:
                    impParamDesc.RowsProcessedPtr = value;
                    break;
                case SqlNative.SQL_ATTR_PARAMSET_SIZE:
                    appParamDesc.ArraySize = OdbcMarshal.PtrToInt32(value);
                    break;
                case SqlNative.SQL_ATTR_QUERY_TIMEOUT:
                    queryTimeout = 0;
                    break;
                case SqlNative.SQL_ATTR_RETRIEVE_DATA:
                    retrieveData = OdbcMarshal.PtrToInt32(value);
                    break;
                case SqlNative.SQL_ATTR_ROW_ARRAY_SIZE:
                    appRowDesc.ArraySize = OdbcMarshal.PtrToInt32(value);
                    break;
                case SqlNative.SQL_ATTR_ROW_BIND_OFFSET_PTR:
                    appRowDesc.BindOffsetPtr = value;
                    break;
                case SqlNative.SQL_ATTR_ROW_BIND_TYPE:
                    appRowDesc.BindType = OdbcMarshal.PtrToInt32(value);
                    break;
                case SqlNative.SQL_ATTR_ROW_NUMBER:
                    rowNumber = OdbcMarshal.PtrToInt32(value);
                    break;
                case SqlNative.SQL_ATTR_ROW_OPERATION_PTR:
                    appRowDesc.ArrayStatusPtr = value;
                    break;
                case SqlNative.SQL_ATTR_ROW_STATUS_PTR:
                    impRowDesc.ArrayStatusPtr = value;
                    break;
                case SqlNative.SQL_ATTR_ROWS_FETCHED_PTR:
                    impRowDesc.RowsProcessedPtr = value;
                    break;
                case SqlNative.SQL_ATTR_SIMULATE_CURSOR:
                    simulateCursor = SqlNative.SQL_SC_NON_UNIQUE;
                    break;
                case SqlNative.SQL_ATTR_USE_BOOKMARKS:
                    useBookmarks = SqlNative.SQL_UB_OFF;
                    break;
                case SqlNative.SQL_ROWSET_SIZE:
                    rowSetSize = OdbcMarshal.PtrToInt32(value);
                    appRowDesc.ArraySize = OdbcMarshal.PtrToInt32(value);
                    break;
                // These three attribute codes are accepted and ignored.
                case 1226:
                case 1227:
                case 1228:
                    break;
                default:
                    error = OdbcErrors.HY092;
                    break;
            }

            return Result(error);
        }

        /// <summary>
        /// Translates ODBC 2 scroll options into ODBC 3 attributes: crowKeyset picks the
        /// cursor-attributes info type, the connection's SQLGetInfo answer is checked for the
        /// requested concurrency, and cursor type, concurrency, keyset size and rowset size are
        /// then set through SQLSetStmtAttr.
        /// </summary>
        public int SQLSetScrollOptions(UInt16 fConcurrency, Int64 crowKeyset, UInt16 crowRowset, int codepage)
        {
            Log(LOG_LEVEL_FUNCTION, "SQLSetScrollOptions", "fConcurrency: {0}, crowKeyset: {1}, crowRowset: {2}, codepage: {3}", fConcurrency, crowKeyset, crowRowset, codepage);
            ClearError();

            int ret = (int)SqlReturn.SUCCESS;
            UInt16 option;
            IntPtr value = IntPtr.Zero;

            // crowKeyset 0 selects the forward-only info type, -3 static, -2 dynamic, and -1 or
            // any value larger than crowRowset keyset-driven; 5 with a rowset of 10 gives S1107.
            if (crowKeyset == 0)
            {
                option = (UInt16)ConnInfoType.SQL_FORWARD_ONLY_CURSOR_ATTRIBUTES2;
            }
            else if (crowKeyset == -3)
            {
                option = (UInt16)ConnInfoType.SQL_STATIC_CURSOR_ATTRIBUTES2;
            }
            else if (crowKeyset == -1)
            {
                option = (UInt16)ConnInfoType.SQL_KEYSET_CURSOR_ATTRIBUTES2;
            }
            else if (crowKeyset == -2)
            {
                option = (UInt16)ConnInfoType.SQL_DYNAMIC_CURSOR_ATTRIBUTES2;
            }
            else if (crowKeyset > (Int64)crowRowset)
            {
                option = (UInt16)ConnInfoType.SQL_KEYSET_CURSOR_ATTRIBUTES2;
            }
            else
            {
                return Result(OdbcErrors.S1107);
            }

            UInt16 attribute;
            // A four-byte buffer receives the info bitmask, zeroed first and freed even when
            // SQLGetInfo fails.
            value = Marshal.AllocHGlobal(4);
            try
            {
                Marshal.WriteInt32(value, 0);
                if ((ret = conn.SQLGetInfo(option, value, 0, IntPtr.Zero, 0)) < 0)
                {
                    return ret;
                }
                attribute = (UInt16)Marshal.ReadInt32(value);
            }
            finally
            {
                Marshal.FreeHGlobal(value);
            }

            // The requested concurrency must have its bit set in the returned mask, otherwise
            // S1C00; an unknown concurrency gives S1108.
            if (fConcurrency == SqlNative.SQL_CONCUR_READ_ONLY)
            {
                if ((attribute & (UInt16)SupportAttribute.SQL_CA2_READ_ONLY_CONCURRENCY) == 0)
                {
                    return Result(OdbcErrors.S1C00);
                }
            }
            else if (fConcurrency == SqlNative.SQL_CONCUR_LOCK)
            {
                if ((attribute & (UInt16)SupportAttribute.SQL_CA2_LOCK_CONCURRENCY) == 0)
                {
                    return Result(OdbcErrors.S1C00);
                }
            }
            else if (fConcurrency == SqlNative.SQL_CONCUR_ROWVER)
            {
                if ((attribute & (UInt16)SupportAttribute.SQL_CA2_OPT_ROWVER_CONCURRENCY) == 0)
                {
                    return Result(OdbcErrors.S1C00);
                }
            }
            else if (fConcurrency == SqlNative.SQL_CONCUR_VALUES)
            {
                if ((attribute & (UInt16)SupportAttribute.SQL_CA2_OPT_VALUES_CONCURRENCY) == 0)
                {
                    return Result(OdbcErrors.S1C00);
                }
            }
            else
            {
                return Result(OdbcErrors.S1108);
            }

            // The cursor type follows the stored keysetSize field, not crowKeyset.
            if (keysetSize == 0)
            {
                if ((ret = SQLSetStmtAttr(SqlNative.SQL_ATTR_CURSOR_TYPE, new IntPtr(SqlNative.SQL_CURSOR_FORWARD_ONLY), 0, codepage)) < 0)
                {
                    return ret;
                }
            }
            else if (keysetSize == -3)
            {
                if ((ret = SQLSetStmtAttr(SqlNative.SQL_ATTR_CURSOR_TYPE, new IntPtr(-3), 0, codepage)) < 0)
                {
                    return ret;
                }
            }
            else if (keysetSize == -1)
            {
                if ((ret = SQLSetStmtAttr(SqlNative.SQL_ATTR_CURSOR_TYPE, new IntPtr(SqlNative.SQL_CURSOR_KEYSET_DRIVEN), 0, codepage)) < 0)
                {
                    return ret;
                }
            }
            else if (keysetSize == -2)
            {
                if ((ret = SQLSetStmtAttr(SqlNative.SQL_ATTR_CURSOR_TYPE, new IntPtr(SqlNative.SQL_CURSOR_DYNAMIC), 0, codepage)) < 0)
                {
                    return ret;
                }
            }
            else
            {
                if (crowKeyset > (Int64)crowRowset)
                {
                    if ((ret = SQLSetStmtAttr(SqlNative.SQL_ATTR_CURSOR_TYPE, new IntPtr(SqlNative.SQL_CURSOR_KEYSET_DRIVEN), 0, codepage)) < 0)
                    {
                        return ret;
                    }
                }
            }

            // Concurrency and keyset size go through SQLSetStmtAttr, which pins both; only the
            // rowset size is stored as given.
            if ((ret = SQLSetStmtAttr(SqlNative.SQL_ATTR_CONCURRENCY, new IntPtr(fConcurrency), 0, codepage)) < 0)
            {
                return ret;
            }
            if ((ret = SQLSetStmtAttr(SqlNative.SQL_ATTR_KEYSET_SIZE, new IntPtr(keysetSize), 0, codepage)) < 0)
            {
                return ret;
            }
            if ((ret = SQLSetStmtAttr(SqlNative.SQL_ROWSET_SIZE, new IntPtr(crowRowset), 0, codepage)) < 0)
            {
                return ret;
            }

            return SqlNative.SQL_SUCCESS;
        }

        /// <summary>
        /// Finds row-identifying columns of one table. SQL_ROWVER keeps columns flagged
        /// IsRowVersion, SQL_BEST_ROWID keeps unique or key columns, and any other identifier keeps
        /// every column; with SQL_NO_NULLS only columns whose IsNullable is false remain. Catalog,
        /// table and, unless IgnoreSchema is set, schema must match too, and query failures are
        /// swallowed.
        /// </summary>
        public int SQLSpecialColumns(UInt16 identifierType, IntPtr catalogName, Int16 nameLength1, IntPtr schemaName, Int16 nameLength2, IntPtr tableName, Int16 nameLength3, UInt16 scope, UInt16 nullable, int codepage)
        {
            Log(LOG_LEVEL_FUNCTION, "SQLSpecialColumns", "identifierType: {0}, catalogName: {1}, nameLength1: {2}, schemaName: {3}, nameLength2: {4}, tableName: {5}, nameLength3: {6}, scope: {7}, nullable: {8}, codepage: {9}", identifierType, catalogName, nameLength1, schemaName, nameLength2, tableName, nameLength3, scope, nullable, codepage);
            ClearError();

            OdbcError error = null;

            ResetStatement();

            String catalogNameFromParameter = null;
            String schemaNameFromParameter = null;
            String tableNameFromParameter = null;

            if (catalogName != IntPtr.Zero && (error = OdbcMarshal.ReadMemory(catalogName, (int)nameLength1, out catalogNameFromParameter, codepage)) != null)
            {
                return Result(error);
            }
            if (schemaName != IntPtr.Zero && (error = OdbcMarshal.ReadMemory(schemaName, (int)nameLength2, out schemaNameFromParameter, codepage)) != null)
            {
                return Result(error);
            }
            if (tableName != IntPtr.Zero && (error = OdbcMarshal.ReadMemory(tableName, (int)nameLength3, out tableNameFromParameter, codepage)) != null)
            {
                return Result(error);
            }

            BuildCatalogName(ref catalogNameFromParameter, ref schemaNameFromParameter);

            Log(LOG_LEVEL_DEBUG, null, "Memory(catalogName): {0}", catalogName, GetIndicatorForDump((int)nameLength1, codepage));
            Log(LOG_LEVEL_DEBUG, null, "Memory(schemaName): {0}", schemaName, GetIndicatorForDump((int)nameLength2, codepage));
            Log(LOG_LEVEL_DEBUG, null, "Memory(tableName): {0}", tableName, GetIndicatorForDump((int)nameLength3, codepage));

            if (conn != null)
            {
                OdbcRSBResult result;
                result = new OdbcSpecialColumnsResult(Conn.BehaviorSettings.LimitKeySize, Conn.BehaviorSettings.MaximumColumnSize, Conn.BehaviorSettings.MapToLongVarchar, Conn.BehaviorSettings.MapToWVarchar, Conn.BehaviorSettings.MapToInt, envOdbcVer);
                result.Initialize();
                DataConnection dataConnection = conn.DataConnection;
                QueryContext context = new QueryContext(dataConnection);
                try
                {
                    // The table name is pattern-decoded, bracketed into a SELECT * and handed to
                    // context.d; each returned item is then checked as one column.
                    List<AttributeItemBase> columns = (List<AttributeItemBase>)context.d(SqlParser.F(string.Format("SELECT * FROM [{0}]", DecodeField(tableNameFromParameter))));
                    foreach (AttributeItemBase column in columns)
                    {
                        bool isRetrieved = false;
                        bool isSatisfied = true;
                        bool isNullable = false;
                        if (identifierType == SqlNative.SQL_ROWVER)
                        {
                            isRetrieved = isRetrieved || StringUtil2.NT("true", column.GetAttr("IsRowVersion"));
                        }
                        else if (identifierType == SqlNative.SQL_BEST_ROWID)
                        {
                            isRetrieved = isRetrieved || StringUtil2.NT("true", column.GetAttr("IsUnique"));
                            // is key as is unique
                            isRetrieved = isRetrieved || StringUtil2.NT("true", column.GetAttr("IsKey"));
                        }
                        else
                        {
                            isRetrieved = true;
                        }

                        if (nullable == SqlNative.SQL_NO_NULLS)
                        {
                            isNullable = isNullable || StringUtil2.NT("false", column.GetAttr("IsNullable"));
                        }
                        else
                        {
                            isNullable = true;
                        }

                        if (isRetrieved && isSatisfied && isNullable && FieldMatch(catalogNameFromParameter, column.GetAttr("BaseCatalogName"), true) && (Conn.BehaviorSettings.IgnoreSchema || FieldMatch(schemaNameFromParameter, column.GetAttr("BaseSchemaName"), false)) && FieldMatch(tableNameFromParameter, column.GetAttr("BaseTableName"), false))
                        {
                            result.AddResult(column);
                            if (identifierType == SqlNative.SQL_BEST_ROWID)
                            {
                                // SCOPE is set on the item after it was added, so the added row
                                // carries session scope.
                                column.SetAttr("SCOPE", SqlNative.SQL_SCOPE_SESSION + "");
                            }
                        }
                    }
                }
                catch
                {
                }
                Conn.SaveOAuthPersist();
                dataResult = result;
                UpdateIRD(dataResult.GetScriptSchema());
                sqlCodePage = codepage;
            }
            else
            {
                error = OdbcErrors.HY009;
            }

            return Result(error);
        }

        /// <summary>
        /// Lists key columns of one table, keeping with SQL_INDEX_UNIQUE only those also flagged
        /// IsUnique, then sorts the result; query failures leave whatever was collected.
        /// </summary>
        public int SQLStatistics(IntPtr catalogName, Int16 nameLength1, IntPtr schemaName, Int16 nameLength2, IntPtr tableName, Int16 nameLength3, UInt16 unique, UInt16 reserved, int codepage)
        {
            Log(LOG_LEVEL_FUNCTION, "SQLStatistics", "catalogName: {0}, nameLength1: {1}, schemaName: {2}, nameLength2: {3}, tableName: {4}, nameLength3: {5}, unique: {6}, reserved: {7}, codepage: {8}", catalogName, nameLength1, schemaName, nameLength2, tableName, nameLength3, unique, reserved, codepage);
            ClearError();

            OdbcError error = null;

            ResetStatement();

            String catalogNameFromParameter = null;
            String schemaNameFromParameter = null;
            String tableNameFromParameter = null;

            if (catalogName != IntPtr.Zero && (error = OdbcMarshal.ReadMemory(catalogName, (int)nameLength1, out catalogNameFromParameter, codepage)) != null)
            {
                return Result(error);
            }
            if (schemaName != IntPtr.Zero && (error = OdbcMarshal.ReadMemory(schemaName, (int)nameLength2, out schemaNameFromParameter, codepage)) != null)
            {
                return Result(error);
            }
            if (tableName != IntPtr.Zero && (error = OdbcMarshal.ReadMemory(tableName, (int)nameLength3, out tableNameFromParameter, codepage)) != null)
            {
                return Result(error);
            }

            BuildCatalogName(ref catalogNameFromParameter, ref schemaNameFromParameter);


            Log(LOG_LEVEL_DEBUG, null, "Memory(catalogName): {0}", catalogNameFromParameter, GetIndicatorForDump((int)nameLength1, codepage));
            Log(LOG_LEVEL_DEBUG, null, "Memory(schemaName): {0}", schemaNameFromParameter, GetIndicatorForDump((int)nameLength2, codepage));
            Log(LOG_LEVEL_DEBUG, null, "Memory(tableName): {0}", tableNameFromParameter, GetIndicatorForDump((int)nameLength3, codepage));

            if (conn != null)
            {
                OdbcStatisticsResult result;
                result = new OdbcStatisticsResult();
                result.Initialize();
                DataConnection dataConnection = conn.DataConnection;
                QueryContext context = new QueryContext(dataConnection);
                try
                {
                    List<AttributeItemBase> columns = (List<AttributeItemBase>)context.d(SqlParser.F(string.Format("SELECT * FROM [{0}]", DecodeField(tableNameFromParameter))));
                    foreach (AttributeItemBase column in columns)
                    {
                        bool isRetrieved = false;
                        isRetrieved = StringUtil2.NT("true", column.GetAttr("IsKey"));
                        bool isSatisfied = false;
                        if (unique == SqlNative.SQL_INDEX_UNIQUE)
                        {
                            isSatisfied = isSatisfied || StringUtil2.NT("true", column.GetAttr("IsUnique"));
                        }
                        else
                        {
                            isSatisfied = true;
                        }

                        if (isRetrieved && isSatisfied && FieldMatch(catalogNameFromParameter, column.GetAttr("BaseCatalogName"), true) && FieldMatch(schemaNameFromParameter, column.GetAttr("BaseSchemaName"), false) && FieldMatch(tableNameFromParameter, column.GetAttr("BaseTableName"), false))
                        {
                            result.AddResult(column);
                        }
                    }
                    // Sorting runs inside the try, so a failure before it leaves the collected
                    // rows unsorted.
                    result.Sort();
                }
                catch
                {
                }
                Conn.SaveOAuthPersist();
                dataResult = result;

                UpdateIRD(dataResult.GetScriptSchema());
                sqlCodePage = codepage;
            }
            else
            {
                error = OdbcErrors.HY009;
            }

            return Result(error);
        }

        public int SQLTablePrivileges(IntPtr szCatalogName, Int16 cbCatalogName, IntPtr szSchemaName, Int16 cbSchemaName, IntPtr szTableName, Int16 cbTableName, int codepage)
        {
            Log(LOG_LEVEL_FUNCTION, "SQLTablePrivileges", "szCatalogName: {0}, cbCatalogName: {1}, szSchemaName: {2}, cbSchemaName: {3}, szTableName: {4}, cbTableName: {5}, codepage: {6}", szCatalogName, cbCatalogName, szSchemaName, cbSchemaName, szTableName, cbTableName, codepage);
            ClearError();

            ResetStatement();

            return Result(OdbcErrors.IM001);
        }

        /// <summary>
        /// Lists tables and views. Three special argument combinations come first: all catalogs
        /// gives one row with the connection catalog, all schemas one row with catalog and schema,
        /// and the all-table-types value in the table name fetches every table and view. Otherwise
        /// tables and views are fetched by decoded name and filtered by catalog and schema.
        /// </summary>
        public int SQLTables(IntPtr catalogName, Int16 nameLength1, IntPtr schemaName, Int16 nameLength2, IntPtr tableName, Int16 nameLength3, IntPtr tableType, Int16 nameLength4, int codepage)
        {
            Log(LOG_LEVEL_FUNCTION, "SQLTables", "catalogName: {0}, nameLength1: {1}, schemaName: {2}, nameLength2: {3}, tableName: {4}, nameLength3: {5}, tableType: {6}, nameLength4: {7}, codepage: {8}", catalogName, nameLength1, schemaName, nameLength2, tableName, nameLength3, tableType, nameLength4, codepage);

            OdbcError error = null;
            ClearError();

            ResetStatement();

            String catalogNameFromParameter = null;
            String schemaNameFromParameter = null;
            String tableNameFromParameter = null;
            String tableTypeFromParameter = null;

            if (catalogName != IntPtr.Zero && (error = OdbcMarshal.ReadMemory(catalogName, (int)nameLength1, out catalogNameFromParameter, codepage)) != null)
            {
                return Result(error);
            }
            if (schemaName != IntPtr.Zero && (error = OdbcMarshal.ReadMemory(schemaName, (int)nameLength2, out schemaNameFromParameter, codepage)) != null)
            {
                return Result(error);
            }
            if (tableName != IntPtr.Zero && (error = OdbcMarshal.ReadMemory(tableName, (int)nameLength3, out tableNameFromParameter, codepage)) != null)
            {
                return Result(error);
            }
            if (tableType != IntPtr.Zero && (error = OdbcMarshal.ReadMemory(tableType, (int)nameLength4, out tableTypeFromParameter, codepage)) != null)
            {
                return Result(error);
            }

            BuildCatalogName(ref catalogNameFromParameter, ref schemaNameFromParameter);


            Log(LOG_LEVEL_DEBUG, null, "Memory(catalogName): {0}", catalogName, GetIndicatorForDump((int)nameLength1, codepage));
            Log(LOG_LEVEL_DEBUG, null, "Memory(schemaName): {0}", schemaName, GetIndicatorForDump((int)nameLength2, codepage));
            Log(LOG_LEVEL_DEBUG, null, "Memory(tableName): {0}", tableName, GetIndicatorForDump((int)nameLength3, codepage));
            Log(LOG_LEVEL_DEBUG, null, "Memory(tableType): {0}", tableType, GetIndicatorForDump((int)nameLength4, codepage));

            if (conn != null)
            {
                DataConnection dataConnection = conn.DataConnection;
                OdbcRSBResult result;
                result = new OdbcTablesResult();
                result.Initialize();

                // The all-tables value becomes a null name, asking DataConnection.ae for
                // everything; other names lose their pattern escapes.
                string decoded = SqlNative.SQL_ALL_TABLES.Equals(tableNameFromParameter) ? null : DecodeField(tableNameFromParameter);
                List<AttributeItemBase> tables = null;
                List<AttributeItemBase> views = null;
                try
                {
                    // SQL_CATALOG_NAME
                    if (SqlNative.SQL_ALL_CATALOGS.Equals(catalogNameFromParameter) && string.IsNullOrEmpty(schemaNameFromParameter) && string.IsNullOrEmpty(tableNameFromParameter))
                    {
                        OdbcRSBItem tableInfo = new OdbcRSBItem();
                        tableInfo.SetAttr("catalogname", Conn.GetCatalogName());
                        tableInfo.SetAttr("schemaname", "");
                        tableInfo.SetAttr("tablename", "");
                        tableInfo.SetAttr(OdbcTablesResult.ODBC_TABLE_TYPE, "");
                        result.AddResult(tableInfo);
                    }
                    // SQL_SCHEMA_NAME
                    else if (SqlNative.SQL_ALL_SCHEMAS.Equals(schemaNameFromParameter) && string.IsNullOrEmpty(catalogNameFromParameter) && string.IsNullOrEmpty(tableNameFromParameter))
                    {
                        OdbcRSBItem tableInfo = new OdbcRSBItem();
                        tableInfo.SetAttr("catalogname", Conn.GetCatalogName());
                        tableInfo.SetAttr("schemaname", Conn.GetSchemaName());
                        tableInfo.SetAttr("tablename", "");
                        tableInfo.SetAttr(OdbcTablesResult.ODBC_TABLE_TYPE, "");
                        result.AddResult(tableInfo);
                    }
                    // SQL_TABLE_TYPE
                    else if (SqlNative.SQL_ALL_TABLE_TYPES.Equals(tableNameFromParameter) && string.IsNullOrEmpty(catalogNameFromParameter) && string.IsNullOrEmpty(schemaNameFromParameter) && string.IsNullOrEmpty(tableTypeFromParameter))
                    {
                        tables = (List<AttributeItemBase>)dataConnection.ae(SchemaKind.TABLE, (string)null);
                        views = (List<AttributeItemBase>)dataConnection.ae(SchemaKind.VIEW, (string)null);
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(tableTypeFromParameter))
                        {
                            // Table types are matched by substring, so 'TABLE','VIEW' fetches
                            // both, SYSTEM TABLE also fetches tables, and a list containing
                            // neither word fetches nothing.
                            if (tableTypeFromParameter.IndexOf("TABLE") > -1)
                            {
                                tables = (List<AttributeItemBase>)dataConnection.ae(SchemaKind.TABLE, decoded);
                            }
                            if (tableTypeFromParameter.IndexOf("VIEW") > -1)
                            {
                                views = (List<AttributeItemBase>)dataConnection.ae(SchemaKind.VIEW, decoded);
                            }
                        }
                        else
                        {
                            if (string.IsNullOrEmpty(tableTypeFromParameter))
                            {
                                tables = (List<AttributeItemBase>)dataConnection.ae(SchemaKind.TABLE, decoded);
                                views = (List<AttributeItemBase>)dataConnection.ae(SchemaKind.VIEW, decoded);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Unlike the other catalog functions, a failure here is returned as HY000 with
                    // the exception message.
                    Log(LOG_LEVEL_INFO, "Error", ex.Message);

                    return Result(new OdbcError((int)SqlReturn.ERROR, "HY000", ex.Message));
                }
                if (tables != null)
                {
                    foreach (AttributeItemBase table in tables)
                    {
                        // table name length cannot be greater than 127
                        if (table.GetAttr("tablename").Length > 127)
                        {
                            // A single table name over 127 characters fails the whole call with
                            // HY000.
                            string err = "SQLTables The length of tablename " + table.GetAttr("tablename") + " is greater than 127.";
                            return Result(new OdbcError((int)SqlReturn.ERROR, "HY000", err));
                        }

                        if (FieldMatch(catalogNameFromParameter, table.GetAttr("catalogname"), true) &&
                            FieldMatch(schemaNameFromParameter, table.GetAttr("schemaname"), false))
                        {
                            // Tables are copied into a new DataRecordItem before the type is set,
                            // while views get the type set on the returned item itself.
                            AttributeItemBase item = new DataRecordItem(DataRecordHelper.H(((DataRecordItem)table).T(), false), true);
                            item.SetAttr(OdbcTablesResult.ODBC_TABLE_TYPE, OdbcTablesResult.ODBC_TABLE_TYPE_TABLE);
                            result.AddResult(item);
                        }
                        else
                        {
                            // Non-matching names are logged at info level, with null parts shown
                            // as empty strings.
                            string tbName = table.GetAttr("tablename");
                            string catName = table.GetAttr("catalogname");
                            string schName = table.GetAttr("schemaname");
                            tbName = (tbName == null ? "" : tbName);
                            catName = (catName == null ? "" : catName);
                            schName = (schName == null ? "" : schName);
                            Log(LOG_LEVEL_INFO, "Error", OdbcErrors.ERRMSG_NOT_MATCHED, tbName, catName, schName);
                        }
                    }
                }
                if (views != null)
                {
                    foreach (AttributeItemBase view in views)
                    {
                        if (FieldMatch(catalogNameFromParameter, view.GetAttr("catalogname"), true) &&
                            FieldMatch(schemaNameFromParameter, view.GetAttr("schemaname"), false))
                        {
                            view.SetAttr(OdbcTablesResult.ODBC_TABLE_TYPE, OdbcTablesResult.ODBC_TABLE_TYPE_VIEW);
                            result.AddResult(view);
                        }
                        else
                        {
                            string tbName = view.GetAttr("tablename");
                            string catName = view.GetAttr("catalogname");
                            string schName = view.GetAttr("schemaname");
                            tbName = (tbName == null ? "" : tbName);
                            catName = (catName == null ? "" : catName);
                            schName = (schName == null ? "" : schName);
                            Log(LOG_LEVEL_INFO, "Error", OdbcErrors.ERRMSG_NOT_MATCHED, tbName, catName, schName);
                        }
                    }
                }
                Conn.SaveOAuthPersist();
                dataResult = result;
                UpdateIRD(dataResult.GetScriptSchema());
                sqlCodePage = codepage;
            }
            else
            {
                error = OdbcErrors.HY009;
            }

            return Result(error);
        }
        #endregion

        /// <summary>
        /// -1 when no result is open, otherwise the reader's affected-record count.
        /// </summary>
        internal int GetRowsAffected()
        {
            if (dataResult != null)
            {
                return dataResult.GetRecordsAffected();
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// Messages go through the connection, which receives this statement as their source;
        /// without a connection they are dropped.
        /// </summary>
        internal void Log(int verbose, string title, string format, params object[] args)
        {
            if (conn != null)
            {
                conn.Log(this, verbose, title, format, args);
            }
        }

        /// <summary>
        /// Called when a descriptor is freed; a slot that was using it falls back to this
        /// statement's own default descriptor.
        /// </summary>
        internal void OnDescDeleted(OdbcDescHandle desc)
        {
            if (desc == appParamDesc)
            {
                appParamDesc = appParamDescDefault;
            }
            else if (desc == appRowDesc)
            {
                appRowDesc = appRowDescDefault;
            }
            else if (desc == impParamDesc)
            {
                impParamDesc = impParamDescDefault;
            }
            else if (desc == impRowDesc)
            {
                impRowDesc = impRowDescDefault;
            }
        }

        // Simple bulk operation only support insert right now
        OdbcError BulkInsert(ReaderBase curResult, int codepage)
        {
            // Runs on the temporary statement from SQLBulkOperations. The table comes from
            // BaseTableName of the first schema row; every column whose indicator for row 0 is not
            // SQL_IGNORE gets a name and a placeholder, so Id, Title, Start with Title ignored
            // gives INSERT INTO Events (Id, Start) VALUES (?, ?). Execution uses autoParamName
            // false, so names come from the parsed parameter tokens.
            OdbcError error = null;
            DataTable schemaTable = curResult.GetScriptSchema();
            // An empty schema leaves the error null and inserts nothing.
            if (schemaTable.Rows.Count > 0)
            {
                string tableName = schemaTable.Rows[0]["BaseTableName"] as string;

                StringBuilder insert_sql = new StringBuilder();

                insert_sql.Append("INSERT INTO ").Append(tableName).Append(" (");

                StringBuilder paras = new StringBuilder();

                for (int i = 0; i < schemaTable.Rows.Count; i++)
                {
                    OdbcDescRecord para = appParamDesc.GetRecord(i + 1, true);
                    string columnName = schemaTable.Rows[i]["ColumnName"] as string;
                    int indicator = para.GetIndicator(0);
                    if (indicator == SqlNative.SQL_IGNORE)
                    {
                        continue;
                    }
                    if (paras.Length > 0)
                    {
                        insert_sql.Append(", ");
                        paras.Append(", ");
                    }
                    insert_sql.Append(columnName);
                    paras.Append("?");
                }

                insert_sql.Append(") VALUES (").Append(paras.ToString()).Append(")");

                OdbcError initError = InitSql(insert_sql.ToString(), false, codepage);
                error = initError;

                // Execution proceeds when parsing succeeded outright or only with info.
                if (initError == null || error.Code == (int)SqlReturn.SUCCESS_WITH_INFO)
                {
                    error = ExecuteStatement(false);
                }
            }

            return error;
        }

        /// <summary>
        /// Removes search-pattern escapes while metadataId is 0, using the first character of the
        /// connection's SQL_SEARCH_PATTERN_ESCAPE or a backslash. An escape before _ or % is
        /// dropped and before anything else kept, so a\_b\c becomes a_b\c, and a lone trailing
        /// escape disappears. Null, empty or literal-mode input is returned unchanged.
        /// </summary>
        private String DecodeField(String field)
        {
            Char escape = '\\';
            bool searchPatternEscaped = false;
            StringBuilder decoded = new StringBuilder();
            // Search patterns may escape "_" and "%" with the driver's search pattern escape character
            if (!string.IsNullOrEmpty(field) && metadataId == 0)
            {
                OdbcAttribute sqlSearchPatternEscape = conn.findInfo(ConnInfoType.SQL_SEARCH_PATTERN_ESCAPE);
                if (sqlSearchPatternEscape != null && sqlSearchPatternEscape.Value is String)
                {
                    if (sqlSearchPatternEscape.Value.ToString().Length > 0)
                    {
                        escape = sqlSearchPatternEscape.Value.ToString().ToCharArray()[0];
                    }
                }
                for (int i = 0; i < field.Length; i++)
                {
                    char c = field[i];
                    if (c == escape && !searchPatternEscaped)
                    {
                        searchPatternEscaped = true;
                    }
                    else
                    {
                        if (searchPatternEscaped && c != '_' && c != '%')
                        {
                            decoded.Append(escape);
                        }
                        searchPatternEscaped = false;
                        decoded.Append(c);
                    }
                }
                return decoded.ToString();
            }
            return field;
        }

        /// <summary>
        /// Compares a filter with a catalog value. A null filter matches anything, single quotes
        /// are trimmed from both ends of both sides, and a null value counts as empty. In pattern
        /// mode PatternMatch decides, except that catalogs use it only when SQL_ODBC_VERSION is
        /// ODBC 3; otherwise the two go through StringUtil2.NT.
        /// </summary>
        bool FieldMatch(String expected, String actual, bool isCatalog)
        {
            if (expected == null)
            {
                return true;
            }
            else
            {
                expected = expected.Trim(new Char[] { '\'' });
                actual = actual == null ? string.Empty : actual.Trim(new Char[] { '\'' });

                // ODBC v3 ignores SQL_ATTR_METADATA_ID for matching catalog names.
                // https://msdn.microsoft.com/en-us/library/ms711683(v=vs.85).aspx

                bool three = false;
                if (metadataId == 0)
                {
                    if (isCatalog)
                    {
                        three = (SQL_ODBC_VERSION == SqlNative.SQL_OV_ODBC3);
                    }
                    else
                    {
                        three = true;
                    }
                }
                return three ? PatternMatch(expected, actual) : StringUtil2.NT(expected, actual);
            }
        }

        /// <summary>
        /// Resolves a descriptor handle for a descriptor attribute. A null pointer or an exception
        /// gives HY024; a pointer that is not a descriptor resets the slot to its default but still
        /// reports HY024. With checkType only a descriptor whose AllocType is 1, or the default
        /// itself, is accepted, otherwise HY017.
        /// </summary>
        private OdbcError SetDesc(ref OdbcDescHandle desc, OdbcDescHandle descDefault, IntPtr value, bool checkType)
        {
            OdbcError error = OdbcErrors.HY024;
            if (value != IntPtr.Zero)
            {
                try
                {
                    OdbcDescHandle newDesc = OdbcMarshal.PtrToObject(value) as OdbcDescHandle;
                    if (newDesc != null)
                    {
                        if (checkType && newDesc.AllocType != 1 && descDefault != newDesc)
                        {
                            error = OdbcErrors.HY017;
                        }
                        else
                        {
                            desc = newDesc;
                            error = null;
                        }
                    }
                    else
                    {
                        desc = descDefault;
                    }
                }
                catch
                {
                }
            }

            return error;
        }

        private String DecodeParamName(ParamToken token)
        {
            if (token != null && token.m == 0 && !string.IsNullOrEmpty(token.s))
            {
                string param = token.s;
                if (token.l)
                {
                    param = param.Trim(new Char[] { '"' });
                }
                if (param.StartsWith("@"))
                {
                    return param.TrimStart(new Char[] { '@' });
                }
            }
            return null;
        }

        /// <summary>
        /// Executes the parsed statement for one parameter set. Implementation parameter records
        /// from ipdRecContinue on are paired with parsed parameter tokens by position, their values
        /// read from call-escape literals, data-at-exec bytes or bound buffers, and turned into
        /// named query parameters. The command then runs against the connection or through the
        /// local table cache, the reader comes back in result, and failures come back as HY000.
        /// </summary>
        private OdbcError ExecuteStatement(SqlParser sqlParser, int paramSetIndex, int behavior, bool autoParamName, out ReaderBase result, ref int ipdRecContinue)
        {
            result = null;
            OdbcError error = null;

            // A parameter still waiting for data stops execution with NeedData before any value is
            // read.
            if ((error = PrepareParam(paramSetIndex)) != null)
            {
                return error;
            }

            ItemList<QueryParameter> parsedParams = new ItemList<QueryParameter>();
            ItemList<ParamToken> parsedStoredProcedureParams = null;

            int num = ipdRecContinue;
            IEnumerator enumerator = impParamDesc.Records.GetEnumerator();
            try
            {
                // bound parameters
                while (enumerator.MoveNext())
                {
                    OdbcDescRecord impParamRecord = (OdbcDescRecord)enumerator.Current;
                    if (parsedStoredProcedureParams == null)
                    {
                        // Tokens are loaded on the first record: from sqlParser.h.s(), or, when h
                        // is null, from the procedure's own parameter list through
                        // GetProcedureColumns(sqlParser.V()).
                        parsedStoredProcedureParams = sqlParser.h == null ? GetProcedureColumns(sqlParser.V()) : sqlParser.h.s();
                    }
                    if (impParamRecord == null)
                    {
                        continue;
                    }

                    // ipdRecContinue is the first record number considered and paramIndex counts
                    // from it: with it at 1, record 3 pairs with token index 2.
                    if (impParamRecord.ColumnNumber < num)
                    {
                        continue;
                    }

                    int paramIndex = impParamRecord.ColumnNumber - num;

                    // To get local param name
                    String finalParamName = null;
                    // With autoParamName a named record supplies its own name minus @; otherwise
                    // the token's decoded name is used, and a record with no usable name is
                    // skipped entirely.
                    if (autoParamName && impParamRecord.Unnamed == 0)
                    {
                        finalParamName = impParamRecord.Name.TrimStart(new Char[] { '@' });
                    }
                    else if (paramIndex > -1 && paramIndex < parsedStoredProcedureParams.Count)
                    {
                        ParamToken spToken = parsedStoredProcedureParams[paramIndex];
                        string spDecoded = DecodeParamName(spToken);
                        if (string.IsNullOrEmpty(spDecoded))
                        {
                            continue;

                        }
                        finalParamName = spDecoded;
                    }
                    else
                    {
                        continue;
                    }

                    OdbcDescRecord descRecord = appParamDesc.GetRecord(impParamRecord.ColumnNumber, false);
                    int readIndex = 0;
                    // A bind offset, when set, is read as an Int32 and passed to ReadData as the
                    // read index.
                    if (appParamDesc.BindOffsetPtr != IntPtr.Zero)
                    {
                        OdbcMarshal.ReadMemory<Int32>(appParamDesc.BindOffsetPtr, 0, out readIndex, 0);
                    }

                    object readValue = null;
                    // A literal argument from a call escape wins over the bound buffer at the same
                    // position; a null entry, standing for a ? placeholder, falls through to the
                    // bound value.
                    if (parsedSPParameters != null && paramIndex < parsedSPParameters.Count)
                    {
                        readValue = parsedSPParameters[paramIndex];
                    }
                    // the values of defined sp parameters replace the bound ones
                    if (readValue == null)
                    {
                        // Data-at-exec parameters take their value from the bytes collected by
                        // SQLPutData; if none have arrived the whole execution stops with
                        // NeedData.
                        if (descRecord.IsDataAtExec(paramSetIndex))
                        {
                            if (impParamRecord.execData == null)
                            {
                                return OdbcErrors.NeedData;
                            }

                            switch (descRecord.Type)
                            {
                                case (Int16)C_Type.SQL_C_WCHAR:
                                    // Wide text is decoded as UTF-16, narrow text with the
                                    // statement code page (a negative one treated as 0), and every
                                    // other type is read by CTypeReader from the pinned bytes.
                                    readValue = Encoding.Unicode.GetString(impParamRecord.execData.ToArray());
                                    break;
                                case (Int16)C_Type.SQL_C_CHAR:
                                    readValue = OdbcMarshal.GetEncoding(Math.Max(0, sqlCodePage)).GetString(impParamRecord.execData.ToArray());
                                    break;
                                case (Int16)C_Type.SQL_C_BINARY:
                                default:
                                    unsafe
                                    {
                                        byte[] bytes = impParamRecord.execData.ToArray();
                                        fixed (byte* pByte = bytes)
                                        {
                                            error = new CTypeReader().ReadValue((C_Type)descRecord.Type, new IntPtr(pByte), 0, bytes.Length, out readValue, sqlCodePage);
                                        }
                                    }
                                    break;
                            }
                        }
                        else
                        {
                            int lengthOffset = 0;
                            if (descRecord.Type == (Int16)C_Type.SQL_C_WCHAR)
                            {
                                lengthOffset = -1;
                            }
                            if (descRecord != null && (error = descRecord.ReadData(appParamDesc.BindType, paramSetIndex, readIndex, out readValue, lengthOffset)) != null)
                            {
                                // A read error is recorded as info and execution continues with
                                // whatever readValue holds.
                                Info(error);
                            }
                        }
                    }

                    // Convert the ODBC date/time and numeric structures into .NET values
                    if (readValue is TIMESTAMP_STRUCT)
                    {
                        // Fractions of a second are dropped when a timestamp becomes a DateTime.
                        TIMESTAMP_STRUCT timestampStruct = (TIMESTAMP_STRUCT)readValue;
                        readValue = new DateTime(timestampStruct.year, timestampStruct.month, timestampStruct.day,
                                                timestampStruct.hour, timestampStruct.minute, timestampStruct.second);
                    }
                    else if (readValue is DATE_STRUCT)
                    {
                        DATE_STRUCT dateStruct = (DATE_STRUCT)readValue;
                        readValue = new DateTime(dateStruct.year, dateStruct.month, dateStruct.day);
                    }
                    else if (readValue is TIME_STRUCT)
                    {
                        TIME_STRUCT timeStruct = (TIME_STRUCT)readValue;
                        // A time gets the local date at execution, so 14:30:00 sent on some day
                        // becomes 14:30 on that day.
                        readValue = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day,
                                                        timeStruct.hour, timeStruct.minute, timeStruct.second);
                    }
                    else if (readValue is SQL_NUMERIC_STRUCT)
                    {
                        // convert SQL_NUMERIC_STRUCT to Double
                        readValue = CTypeWriter.ToDouble((SQL_NUMERIC_STRUCT)readValue, descRecord.Scale);
                    }

                    QueryParameter parameter = new QueryParameter(finalParamName, readValue);
                    // The direction goes to parameter.blb as input 0, output 1 and input/output 2;
                    // any other direction leaves it as constructed.
                    switch (impParamRecord.ParameterType)
                    {
                        case SqlNative.SQL_PARAM_INPUT:
                            parameter.blb = 0;
                            break;
                        case SqlNative.SQL_PARAM_INPUT_OUTPUT:
                            parameter.blb = 2;
                            break;
                        case SqlNative.SQL_PARAM_OUTPUT:
                            parameter.blb = 1;
                            break;
                    }
                    // parameter.X receives TypeSqlToName of the bound C type, or string when no
                    // application record exists.
                    parameter.X = descRecord == null ? "string" : TypeIdentity.TypeSqlToName(descRecord.Type);
                    parsedParams.Add(parameter);
                }
            }
            finally
            {
                IDisposable disposable = enumerator as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            // The start then grows by the number of parsed tokens, or by 1 when no record caused
            // them to be loaded.
            ipdRecContinue = ipdRecContinue + (parsedStoredProcedureParams == null ? 1 : parsedStoredProcedureParams.Count);

            // unbound/unnamed parameters
            if (parsedSPParameters != null)
            {
                if (parsedStoredProcedureParams == null)
                {
                    parsedStoredProcedureParams = sqlParser.h == null ? GetProcedureColumns(sqlParser.V())
                        : sqlParser.h.s();
                }
                // Literal call arguments beyond the ones already added are appended by position:
                // with one parameter added and three tokens and literals, positions 1 and 2 become
                // input parameters named from their tokens.
                for (int i = parsedParams.Count; i < Math.Min(parsedStoredProcedureParams.Count, parsedSPParameters.Count); i++)
                {
                    string unboundParamName = DecodeParamName(parsedStoredProcedureParams[i]);
                    QueryParameter parameter = new QueryParameter(unboundParamName, parsedSPParameters[i]);
                    parameter.blb = 0;
                    parsedParams.Add(parameter);
                }
            }

            dataCommand = new DataCommandBuilder();
            dataCommand.u(Conn.DataConnection);
            dataCommand.r(sqlParser);
            // dataCommand.j gets 4 when there is no sqlParser.h and p() reports SQLStoredProc,
            // otherwise 1.
            if (sqlParser.h == null && sqlParser.p() == SqlParser.StatementKind.SQLStoredProc)
            {
                dataCommand.j(4);
            }
            else
            {
                dataCommand.j(1);
            }

            QueryContext context = new QueryContext(Conn.DataConnection);
            context.t = dataCommand;
            context.y(parsedParams);
            context.bnp = dataCommand.A();
            // Normal execution passes -1, which becomes bnq 0; InitSql's schema pass passes 2.
            if (behavior >= 0)
            {
                context.bnq = behavior;
            }
            else
            {
                context.bnq = 0;
            }

            // The local cache is used only when the cache setting is set and true and the
            // linked-mode setting is set and true.
            bool isLocalCached = Conn.BehaviorSettings.MSAccessLinkedModeCache.HasValue && Conn.BehaviorSettings.MSAccessLinkedModeCache.Value && Conn.BehaviorSettings.MSAccessLinkedMode.HasValue ? Conn.BehaviorSettings.MSAccessLinkedMode.Value : false;
            try
            {
                SelectDefinition select = sqlParser.j();
                if (isLocalCached)
                {
                    if (select != null)
                    {
                        bool isLoaded = Conn.IsLocalCached(((TableSource)select).m);

                        // A cached table is reused only for key lookups recognised by IsIDSelect
                        // or IsSelectPrimaryKEYWithCriteria; any other select on it, or a select
                        // on an uncached table, reloads the table into the cache first.
                        if (!(isLoaded && (IsIDSelect(context, select) || IsSelectPrimaryKEYWithCriteria(context, select))))
                        {
                            // The " SELECT * FROM TABLE WHERE primarykey = "" " is frequently used by 3rd party solutions to get the table schema,
                            // in such a case it is better to refresh all records instead of checking primary key criteria because it will also help
                            // to apply the key uniqueness constraints.
                            Log(LOG_LEVEL_2, null, "Preparing cache for SELECT: {0}", select.c());
                            Conn.LocalCache_Refresh(((TableSource)select).m);
                        }

                        // When the table is now cached the query runs on a copy of the parser
                        // against the cache; otherwise it goes to the source with bnq 2, and a
                        // failure message names the table.
                        if (Conn.IsLocalCached(((TableSource)select).m))
                        {
                            context.bnm = sqlParser.XL();
                            result = Conn.ExecuteFromLocalCache(context);
                        }
                        else
                        {
                            context.bnq = 2;
                            try
                            {
                                result = context.u(sqlParser);
                            }
                            catch (Exception ex)
                            {
                                throw new Exception("Could not get data for table: " + ((TableSource)select).m + " " + ex.Message);
                            }
                        }
                    }
                    else
                    {
                        // Without a SelectDefinition, the table named by sqlParser.s() has its
                        // cached rows removed through LocalCache_Delete.
                        if (sqlParser.s() != null)
                        {
                            Conn.LocalCache_Delete(sqlParser.s().m, sqlParser.s().bre, context.W());
                        }
                    }
                }

                // Any statement not answered from the cache runs against the source here.
                if (result == null)
                {
                    result = context.u(sqlParser);
                }

                // Remove table from cache. Next SELECT will read it again
                if (isLocalCached && (sqlParser.W() != null || sqlParser.T() != null))
                {
                    // When sqlParser.W() or T() is present, the table it names is upserted into
                    // the cache after the statement; if that fails the table is invalidated
                    // instead.
                    string tableName = null;
                    if (sqlParser.W() != null)
                    {
                        tableName = ((TableSource)sqlParser.W()).m;
                    }
                    else if (sqlParser.T() != null)
                    {
                        tableName = sqlParser.T().m;
                    }
                    if (!string.IsNullOrEmpty(tableName))
                    {
                        try
                        {
                            Conn.LocalCache_Upsert(tableName);
                        }
                        catch
                        {
                            // In this case some remote tables could not be read
                            // The table has been added to invalidate list
                            Conn.LocalCache_Invalidate(tableName);
                        }
                    }
                }

                Conn.SaveOAuthPersist();
                // The row limit applies only to statements that yield a SelectDefinition; others
                // reset it to -1.
                rowsLimit = -1;
                if (select != null && Conn.RowsLimit > -1)
                {
                    rowsLimit = Conn.RowsLimit;
                }
            }
            catch (Exception ex)
            {
                // On failure the table named by sqlParser.s() is invalidated in the cache and the
                // exception message becomes an HY000 error.
                if (sqlParser.s() != null)
                {
                    Conn.LocalCache_Invalidate(sqlParser.s().m);
                }
                error = new OdbcError((int)SqlReturn.ERROR, "HY000", ex.Message);
            }

            return error;
        }

        /// <summary>
        /// True only for a select with criteria whose selected columns are exactly the table's key
        /// columns.
        /// </summary>
        private bool IsSelectPrimaryKEYWithCriteria(QueryContext ctx, SelectDefinition select)
        {
            return select.bre != null && IsSelectPrimaryKEY(ctx, select);
        }

        /// <summary>
        /// Removes each selected column from the table's key set, case-insensitively; the select
        /// qualifies when its column count equals the key count and every column removes a key.
        /// Keys {ID} with SELECT ID qualify, SELECT ID, Title does not, and a table without keys
        /// never does.
        /// </summary>
        private bool IsSelectPrimaryKEY(QueryContext ctx, SelectDefinition select)
        {
            Dictionary<string, string> primarykeys = Conn.GetPrimaryKeys(((TableSource)select).m);
            if (primarykeys.Count > 0)
            {
                if (select.v != null && select.v.Count == primarykeys.Count)
                {
                    foreach (ColumnRef token in select.v)
                    {
                        string field = token.d != null ? token.d.ToUpper() : null;
                        if (field != null && primarykeys.ContainsKey(token.d.ToUpper()))
                        {
                            primarykeys.Remove(field);
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
            }
            else
            {
                return false;
            }
            return primarykeys.Count == 0;
        }

        /// <summary>
        /// True when the table name is msysconf in any case and exactly two columns are selected,
        /// each named config or nvalue; InitSql rejects such queries.
        /// </summary>
        private bool IsAccessConfQuery(SelectDefinition select)
        {
            bool isMsysConf = false;
            bool isConfQuery = false;

            // table name is msysconf
            if (((TableSource)select).m.ToLowerInvariant().Equals("msysconf"))
            {
                isMsysConf = true;
            }

            // number of fields is 2
            if (select.v.B() == 2)
            {
                isConfQuery = true;
            }

            // fields names are config and nValue
            if (isMsysConf && isConfQuery)
            {
                foreach (ColumnRef token in select.v)
                {
                    string field = token.d.ToLowerInvariant();
                    if (!field.Equals("config") &&
                        !field.Equals("nvalue"))
                    {
                        isConfQuery = false;
                    }
                }
            }

            return isMsysConf && isConfQuery;
        }

        /// <summary>
        /// Walks a composite condition tree and is true when any comparison uses IS NULL, with IS
        /// compared case-insensitively and NULL exactly.
        /// </summary>
        private bool IsWhereIsNullSelect(Condition criteria)
        {
            // ex: WHERE "t1"."c1" IS NULL
            if (criteria is ComparisonCondition)
            {
                ComparisonCondition comparison = criteria as ComparisonCondition;
                if (comparison != null && comparison.X != null)
                {
                    if ("IS".Equals(comparison.t, StringComparison.InvariantCultureIgnoreCase) && "NULL".Equals(comparison.X.s))
                    {
                        return true;
                    }
                }
            }
            // ex: WHERE "t1"."c1" IS NULL AND "t1"."c2" = ?
            // or: WHERE "t1"."c2" = ? AND "t1"."c1" IS NULL
            else if (criteria is CompositeCriteria)
            {
                CompositeCriteria composite = criteria as CompositeCriteria;
                return IsWhereIsNullSelect(composite.t) || IsWhereIsNullSelect(composite.d);
            }
            return false;
        }

        /// <summary>
        /// True when the select's criteria mention at least one key column and no other column:
        /// WHERE ID = ? qualifies, WHERE ID = ? AND Title = ? does not. Key columns come from a
        /// SELECT * schema query, and any failure there gives false.
        /// </summary>
        private bool IsIDSelect(QueryContext ctx, SelectDefinition select)
        {
            bool returnValue = false;

            // Get key columns
            List<String> keyColumnNames = new List<string>();
            if (!string.IsNullOrEmpty(((TableSource)select).m))
            {
                try
                {
                    List<AttributeItemBase> getColumns = (List<AttributeItemBase>)ctx.d(SqlParser.F(string.Format("SELECT * FROM [{0}]", ((TableSource)select).m)));
                    foreach (AttributeItemBase columnStructure in getColumns)
                    {
                        string strPrimaryKey = columnStructure.GetAttr("IsKey");
                        if (StringUtil2.NT(strPrimaryKey, "true"))
                        {
                            string columnItem = columnStructure.GetAttr("ColumnName");
                            if (columnItem != null)
                            {
                                keyColumnNames.Add(columnItem.ToUpper());
                            }
                        }
                    }
                }
                catch
                {
                    return false;
                }
            }

            // Count the number of key columns and non-key columns in the WHERE criteria.
            if (keyColumnNames.Count > 0 && select.bre != null)
            {
                ColumnsInWhere count = new ColumnsInWhere();
                CountIDInCriteria(select.bre, keyColumnNames, count);
                if (count.keyColumns > 0 && count.nonKeyColumns == 0)
                {
                    returnValue = true;
                }
            }
            return returnValue;
        }

        // Count the number of ID property columns and non-ID property columns.
        private void CountIDInCriteria(Condition condition, List<string> keyColumnNames, ColumnsInWhere count)
        {
            // Recurses through composite conditions; every other node is treated as a
            // ComparisonCondition and its H.s name, upper-cased, is counted as key or non-key.
            if (condition is CompositeCriteria)
            {
                CompositeCriteria binaryCondition = (CompositeCriteria)condition;
                CountIDInCriteria(binaryCondition.t, keyColumnNames, count);
                CountIDInCriteria(binaryCondition.d, keyColumnNames, count);
            }
            else
            {
                ComparisonCondition unaryCondition = (ComparisonCondition)condition;
                string columnName = unaryCondition.H.s.ToUpper();
                if (keyColumnNames.Contains(columnName))
                {
                    count.keyColumns++;
                }
                else
                {
                    count.nonKeyColumns++;
                }
            }
        }

        private OdbcError ExecuteStatement()
        {
            return ExecuteStatement(true);
        }

        /// <summary>
        /// Runs the statement once per set of the application parameter array.
        /// ClearDataResult(false) clears schema, row descriptor and fetch state without closing
        /// dataResult, which each run then replaces, so the last set's reader remains. Per-set
        /// outcomes go to the status array when one is bound, and only the first set's error is
        /// returned.
        /// </summary>
        private OdbcError ExecuteStatement(bool autoParamName)
        {
            ClearDataResult(false);
            dataCommand = null;

            OdbcError[] errors = new OdbcError[appParamDesc.ArraySize];
            if (appParamDesc.ArraySize > 0 && sqlParser != null)
            {
                // count carries the starting record number from one set to the next, advanced by
                // each run.
                int count = 1;

                // loop parameters
                int paramSetIndex;
                for (paramSetIndex = 0; paramSetIndex < appParamDesc.ArraySize; paramSetIndex++)
                {
                    errors[paramSetIndex] = ExecuteStatement(sqlParser, paramSetIndex, -1, autoParamName, out dataResult, ref count);
                }
                if (dataResult != null)
                {
                    // The implementation row descriptor is rebuilt from the reader's schema so
                    // describe calls and SQL_C_DEFAULT bindings see the new columns.
                    UpdateIRD(dataResult.GetScriptSchema());
                }

                if (impParamDesc.ArrayStatusPtr != IntPtr.Zero)
                {
                    for (int i = 0; i < errors.Length; i++)
                    {
                        // Each status is a 16-bit value at offset i*2: SQL_PARAM_SUCCESS when that
                        // set returned no error, SQL_PARAM_ERROR otherwise, NeedData included.
                        Int16 status = errors[i] == null ? (Int16)SqlNative.SQL_PARAM_SUCCESS : (Int16)SqlNative.SQL_PARAM_ERROR;
                        OdbcMarshal.WriteMemory_short(status, impParamDesc.ArrayStatusPtr, i * 2);
                    }
                }
                if (impParamDesc.RowsProcessedPtr != IntPtr.Zero)
                {
                    // The whole array size is reported as processed.
                    OdbcMarshal.WriteSQLLen(appParamDesc.ArraySize, impParamDesc.RowsProcessedPtr, 0);
                }
            }

            return errors[0];
        }

        /// <summary>
        /// Sets every attribute to its starting value and allocates the four descriptors, each
        /// slot's active and default fields pointing at the same new descriptor. Logging is
        /// disabled when the connection's verbosity is below the info level, and an unknown
        /// ClientCulture leaves the format provider null.
        /// </summary>
        private void Init(OdbcConnHandle conn)
        {
            this.conn = conn;

            dataCommand = null;
            dataResult = null;
            sqlParser = null;
            sqlCodePage = 0;

            cancel = false;
            needDataIpdColumnNumber = -1;

            needDataIpdParamSetIndex = -1;

            getDataCached = null;
            progressColumnNumber = -1;

            parsedSPParameters = null;

            cursorName = null;
            appParamDesc = appParamDescDefault = conn.AllocateDesc();
            appRowDesc = appRowDescDefault = conn.AllocateDesc();
            asyncEnable = 0;
            cursorScrollable = 0;
            cursorSensitivity = -2;
            cursorType = 0;
            enableAutoIpd = 0;
            fetchBookmarkPtr = IntPtr.Zero;

            impParamDesc = impParamDescDefault = conn.AllocateDesc();
            impRowDesc = impRowDescDefault = conn.AllocateDesc();
            keysetSize = 0;
            maxLength = 0;
            maxRows = 0;
            metadataId = 0;
            noscan = 0;
            queryTimeout = 0;
            retrieveData = 1;
            simulateCursor = 0;
            useBookmarks = 0;

            rowSetSize = 0;

            envOdbcVer = this.conn.Env.SqlAttrOdbcVersion;
            fetchedRowTotal = 0;
            rowsLimit = -1;

            disableLogs = (this.conn.verbosity < LOG_LEVEL_INFO);

            discoveredKeyIndex = null;

            try
            {
                if (!string.IsNullOrEmpty(this.conn.BehaviorSettings.ClientCulture))
                {
                    __formatProvider = System.Globalization.CultureInfo.GetCultureInfo(this.conn.BehaviorSettings.ClientCulture);
                }
            }
            catch (Exception)
            {
                __formatProvider = null;
            }
        }

        /// <summary>
        /// Placeholder text that HideValueForTrial substitutes for masked character values.
        /// </summary>
        public static String VALUE_HIDDEN_FOR_TRIAL = "N/A-Trial Version";

        /// <summary>
        /// Once more rows were fetched than rowsLimit allows, character and wide-character values
        /// outside discoveredKeyIndex become the placeholder, cut to the column's octet length,
        /// halved into characters for wide text. With rowsLimit 100 the 101st row is masked, and a
        /// wide column of octet length 10 gets the first 5 characters. Other types, and limit -1,
        /// pass through.
        /// </summary>
        private object HideValueForTrial(object value, C_Type type, int columnIndex)
        {
            if (rowsLimit > -1 && fetchedRowTotal > rowsLimit)
            {
                if (discoveredKeyIndex == null)
                {
                    discoveredKeyIndex = new List<int>();
                    try
                    {
                        // Key indices are collected once per result from the Unique flags of the
                        // schema table's columns; any failure leaves the list empty.
                        DataTable schema = dataResult.GetScriptSchema();
                        int i = 0;
                        foreach (DataColumn column in schema.Columns)
                        {
                            if (column.Unique)
                            {
                                discoveredKeyIndex.Add(i++);
                            }
                        }
                    }
                    catch
                    {
                    }
                }

                if (type == C_Type.SQL_C_CHAR || type == C_Type.SQL_C_WCHAR)
                {
                    bool unique = discoveredKeyIndex.Contains(columnIndex);
                    if (!unique)
                    {
                        string hidden = VALUE_HIDDEN_FOR_TRIAL;

                        // Without an implementation record for the column the whole placeholder is
                        // used.
                        OdbcDescRecord record = impRowDesc.GetRecord(columnIndex + 1, false);
                        if (record != null)
                        {
                            int length = Math.Min(hidden.Length, type == C_Type.SQL_C_WCHAR ? record.OctetLength / 2 : record.OctetLength);
                            if (length < 0)
                            {
                                length = 0;
                            }
                            hidden = hidden.Substring(0, length);
                        }
                        object result = hidden;
                        return result;
                    }
                }
            }
            return value;
        }

        private OdbcError Fetch()
        {
            return Fetch(IntPtr.Zero, IntPtr.Zero);
        }

        /// <summary>
        /// Starts a new rowset by discarding any piecewise SQLGetData state, then uses the
        /// column-wise writer when BindType is 0 and the row-wise writer otherwise. The extra
        /// pointers come from SQLExtendedFetch and are zero for the other fetch calls.
        /// </summary>
        private OdbcError Fetch(IntPtr RowsProcessedPtr2, IntPtr ArrayStatusPtr2)
        {
            ClearFetchingState();
            if (appRowDesc.BindType == 0)
            {
                return FetchInColumn(RowsProcessedPtr2, ArrayStatusPtr2);
            }
            else
            {
                return FetchInRow(RowsProcessedPtr2, ArrayStatusPtr2);
            }
        }

        /// <summary>
        /// Row-wise binding: BindType is the size of one row structure, so row n's buffers start
        /// n*BindType bytes after each bound address. Each row written gets SQL_ROW_SUCCESS, each
        /// position past the last row SQL_ROW_NOROW, and SQL_NO_DATA is returned only when not even
        /// the first row exists.
        /// </summary>
        private OdbcError FetchInRow(IntPtr RowsProcessedPtr2, IntPtr ArrayStatusPtr2)
        {
            if (dataResult == null)
            {
                return OdbcErrors.NoData;
            }

            OdbcError error = null;

            int RowsProcessed = 0;

            int loop;
            OdbcDescRecord record;
            object value;

            int dataOffset;
            UInt64 bindshift;

            // With ArraySize 10 and maxRows 3 each call writes at most 3 rows; the cap is per
            // call, not per result.
            int limit = maxRows == 0 ? appRowDesc.ArraySize : Math.Min(appRowDesc.ArraySize, maxRows);
            StringBuilder rowoffsetMessage = null;
            for (loop = 0; loop < limit; loop++)
            {
                dataOffset = loop * appRowDesc.BindType;

                bool hasData = false;
                try
                {
                    hasData = dataResult.MoveNext();
                }
                catch (Exception ex)
                {
                    // A reader failure ends the call with HY000 before any row count is written.
                    return OdbcErrors.HY000.Create(ex.Message);
                }

                if (hasData)
                {
                    fetchedRowTotal++;
                    RowsProcessed++;
                    // Only bound columns are written; unbound slots are null entries in the record
                    // list.
                    foreach (OdbcDescRecord rec in appRowDesc.Records)
                    {
                        if (rec == null)
                        {
                            continue;
                        }

                        record = rec;

                        value = null;
                        try
                        {
                            value = dataResult.GetValue(record.Index);
                        }
                        catch
                        {
                        }

                        bindshift = 0;
                        // The bind offset is read again for every column, so a change the
                        // application makes between calls is picked up.
                        if (appRowDesc.BindOffsetPtr != IntPtr.Zero)
                        {
                            OdbcError bindError = OdbcMarshal.ReadSQLULen(appRowDesc.BindOffsetPtr, out bindshift);
                            if (bindError != null)
                            {
                                Info(bindError);
                            }
                        }
                        value = HideValueForTrial(value, (C_Type)record.ConciseType, record.Index);

                        CTypeWriter writer = new CTypeWriter(maxLength, record.Precision, record.Scale, bindshift, __formatProvider);

                        IntPtr out_DataPtr;
                        IntPtr out_IndicatorPtr;
                        // Write errors such as truncation are recorded as info, and the row still
                        // counts as fetched.
                        OdbcError writeError = writer.WriteValueOffset(value, (C_Type)record.ConciseType, record.DataPtr, dataOffset, record.Length, out out_DataPtr, record.IndicatorPtr, dataOffset, out out_IndicatorPtr, 0);
                        if (writeError != null)
                        {
                            Info(writeError);
                        }

                        if (!disableLogs)
                        {
                            if (rowoffsetMessage == null)
                            {
                                rowoffsetMessage = new StringBuilder();
                            }
                            UInt64 returnSize = 0;
                            OdbcMarshal.ReadSQLULen(out_IndicatorPtr, out returnSize);
                            rowoffsetMessage.Append(string.Format("Memory({0}):{1}", returnSize, OdbcHandle.GenerateMemoryDumpString(out_DataPtr, (int)returnSize)));
                        }
                    }

                    if (impRowDesc.ArrayStatusPtr != IntPtr.Zero)
                    {
                        // Status entries are 16-bit, one per row position.
                        OdbcMarshal.WriteMemory_short((short)SqlNative.SQL_ROW_SUCCESS, impRowDesc.ArrayStatusPtr, loop * sizeof(Int16));
                    }
                    if (ArrayStatusPtr2 != IntPtr.Zero)
                    {
                        OdbcMarshal.WriteMemory_short((short)SqlNative.SQL_ROW_SUCCESS, ArrayStatusPtr2, loop * sizeof(Int16));
                    }
                }
                else
                {
                    if (loop == 0)
                    {
                        error = OdbcErrors.NoData;
                    }
                    if (impRowDesc.ArrayStatusPtr != IntPtr.Zero)
                    {
                        OdbcMarshal.WriteMemory_short((short)SqlNative.SQL_ROW_NOROW, impRowDesc.ArrayStatusPtr, loop * sizeof(Int16));
                    }
                    if (ArrayStatusPtr2 != IntPtr.Zero)
                    {
                        OdbcMarshal.WriteMemory_short((short)SqlNative.SQL_ROW_NOROW, ArrayStatusPtr2, loop * sizeof(Int16));
                    }
                }
            }

            if (rowoffsetMessage != null)
            {
                Log(LOG_LEVEL_DEBUG, null, rowoffsetMessage.ToString());
            }

            if (impRowDesc.RowsProcessedPtr != IntPtr.Zero)
            {
                // The processed count is written whether or not any row arrived, so an exhausted
                // result reports 0.
                OdbcMarshal.WriteSQLLen(RowsProcessed, impRowDesc.RowsProcessedPtr, 0);
            }
            if (RowsProcessedPtr2 != IntPtr.Zero)
            {
                OdbcMarshal.WriteSQLLen(RowsProcessed, RowsProcessedPtr2, 0);
            }

            return error;
        }

        /// <summary>
        /// Column-wise binding: each bound buffer is an array and row n goes to element n, with the
        /// indicator array indexed the same way. Row limits, statuses and SQL_NO_DATA work as in
        /// FetchInRow.
        /// </summary>
        private OdbcError FetchInColumn(IntPtr RowsProcessedPtr2, IntPtr ArrayStatusPtr2)
        {
            if (dataResult == null)
            {
                return OdbcErrors.NoData;
            }
            OdbcError error = null;

            int RowsProcessed = 0;

            int loop;
            bool mappingWithBindcolFailed;
            OdbcDescRecord record;
            object value;

            UInt64 bindshift;

            // reduce CPU calculation
            bool isMapToVarChar = conn.BehaviorSettings.MapToWVarchar;
            bool isMapToInt = conn.BehaviorSettings.MapToInt;

            int limit = maxRows == 0 ? appRowDesc.ArraySize : Math.Min(appRowDesc.ArraySize, maxRows);
            StringBuilder rowoffsetMessage = null;
            for (loop = 0; loop < limit; loop++)
            {
                bool hasData = false;
                try
                {
                    hasData = dataResult.MoveNext();
                }
                catch (Exception ex)
                {
                    return OdbcErrors.HY000.Create(ex.Message);
                }
                if (hasData)
                {
                    fetchedRowTotal++;
                    RowsProcessed++;
                    mappingWithBindcolFailed = false;
                    foreach (OdbcDescRecord rec in appRowDesc.Records)
                    {
                        if (rec == null)
                        {
                            continue;
                        }

                        // Set as soon as one bound record exists; it stays false only for a row
                        // with no bound columns, which adds the NO ARD bind warning to the log.
                        mappingWithBindcolFailed = true;

                        record = rec;

                        value = null;
                        try
                        {
                            value = dataResult.GetValue(record.Index);
                        }
                        catch (Exception ex)
                        {
                            Log(LOG_LEVEL_INFO, "Error:", ex.Message);
                        }

                        if (!disableLogs)
                        {
                            if (rowoffsetMessage == null)
                            {
                                rowoffsetMessage = new StringBuilder();
                            }
                            rowoffsetMessage.Append(string.Format(":{0}", value == null ? "<nul>" : value));
                        }

                        bindshift = 0;
                        if (appRowDesc.BindOffsetPtr != IntPtr.Zero)
                        {
                            OdbcError bindError = OdbcMarshal.ReadSQLULen(appRowDesc.BindOffsetPtr, out bindshift);
                            if (bindError != null)
                            {
                                Info(bindError);
                            }
                        }

                        C_Type type = (C_Type)record.ConciseType;

                        // change the type base on the MapToInt and MapToWVarchar properties
                        if (record.CachedType != null)
                        {
                            // A C type resolved on an earlier row is reused.
                            type = (C_Type)record.CachedType.Value;
                        }
                        else
                        {
                            // A column bound as SQL_C_DEFAULT takes the C type of its first
                            // non-null value's .NET type, cached in CachedType for later rows;
                            // until such a value appears the default type is passed to the writer.
                            if (record.ConciseType == (int)C_Type.SQL_C_DEFAULT)
                            {
                                if (value != null)
                                {
                                    int conciseType = TypeIdentity.TypeNETToSql(value.GetType(), envOdbcVer, isMapToVarChar, isMapToInt);
                                    record.CachedType = TypeIdentity.TypeSqlToC(conciseType, true);

                                    type = (C_Type)record.CachedType.Value;
                                }

                            }
                        }

                        // The masking check uses the bound concise type, not the type resolved
                        // above.
                        value = HideValueForTrial(value, (C_Type)record.ConciseType, record.Index);

                        CTypeWriter writer = new CTypeWriter(maxLength, record.Precision, record.Scale, bindshift, __formatProvider);

                        IntPtr out_DataPtr;
                        IntPtr out_IndicatorPtr;
                        // loop is the array index for both the data and the indicator buffers.
                        OdbcError writeError = writer.WriteValueIndex(value, type, record.DataPtr, loop, record.Length, out out_DataPtr, record.IndicatorPtr, loop, out out_IndicatorPtr, 0);
                        if (writeError != null)
                        {
                            Info(writeError);
                        }

                        if (!disableLogs)
                        {
                            if (rowoffsetMessage == null)
                            {
                                rowoffsetMessage = new StringBuilder();
                            }
                            UInt64 returnSize = 0;
                            OdbcMarshal.ReadSQLULen(out_IndicatorPtr, out returnSize);
                            rowoffsetMessage.Append(string.Format("Memory({0}):{1}", returnSize, OdbcHandle.GenerateMemoryDumpString(out_DataPtr, (int)returnSize)));
                        }
                    }

                    if (!mappingWithBindcolFailed && !disableLogs)
                    {
                        if (rowoffsetMessage == null)
                        {
                            rowoffsetMessage = new StringBuilder();
                        }
                        rowoffsetMessage.Append("Warning: (NO ARD bind)");
                    }

                    if (impRowDesc.ArrayStatusPtr != IntPtr.Zero)
                    {
                        OdbcMarshal.WriteMemory_short((short)SqlNative.SQL_ROW_SUCCESS, impRowDesc.ArrayStatusPtr, loop * sizeof(Int16));
                    }
                    if (ArrayStatusPtr2 != IntPtr.Zero)
                    {
                        OdbcMarshal.WriteMemory_short((short)SqlNative.SQL_ROW_SUCCESS, ArrayStatusPtr2, loop * sizeof(Int16));
                    }
                }
                else
                {
                    if (loop == 0)
                    {
                        error = OdbcErrors.NoData;
                    }
                    if (impRowDesc.ArrayStatusPtr != IntPtr.Zero)
                    {
                        OdbcMarshal.WriteMemory_short((short)SqlNative.SQL_ROW_NOROW, impRowDesc.ArrayStatusPtr, loop * sizeof(Int16));
                    }
                    if (ArrayStatusPtr2 != IntPtr.Zero)
                    {
                        OdbcMarshal.WriteMemory_short((short)SqlNative.SQL_ROW_NOROW, ArrayStatusPtr2, loop * sizeof(Int16));
                    }
                }
            }

            if (rowoffsetMessage != null)
            {
                Log(LOG_LEVEL_DEBUG, null, rowoffsetMessage.ToString());
            }

            if (impRowDesc.RowsProcessedPtr != IntPtr.Zero)
            {
                OdbcMarshal.WriteSQLLen(RowsProcessed, impRowDesc.RowsProcessedPtr, 0);
            }
            if (RowsProcessedPtr2 != IntPtr.Zero)
            {
                OdbcMarshal.WriteSQLLen(RowsProcessed, RowsProcessedPtr2, 0);
            }

            return error;
        }

        /// <summary>
        /// Creates or refreshes one implementation row record per schema row; the int in column
        /// SchemaColumnNames.l plus one gives the record number, so 0 fills record 1.
        /// </summary>
        private void UpdateIRD(DataTable schemaTable)
        {
            if (schemaTable != null)
            {
                foreach (DataRow row in schemaTable.Rows)
                {
                    int ColumnIndex = (int)row[SchemaColumnNames.l] + 1;
                    OdbcDescRecord record = impRowDesc.GetRecord(ColumnIndex, true);

                    UpdateDescRecord(record, row);
                }
            }
        }

        /// <summary>
        /// Derives every descriptor field of one column from a schema row; a row without a .NET
        /// type in SchemaColumnNames.O leaves the record unchanged. The SQL type follows the
        /// MapToWVarchar and MapToInt settings, and size and precision come from the schema with
        /// the fallbacks below.
        /// </summary>
        private void UpdateDescRecord(OdbcDescRecord record, DataRow schema)
        {
            Type dataType = schema[SchemaColumnNames.O] as Type;
            if (dataType != null)
            {
                int odbcType = TypeIdentity.TypeNETToSql(dataType, envOdbcVer, conn.BehaviorSettings.MapToWVarchar, conn.BehaviorSettings.MapToInt);
                TypeIdentityItem<SQL_Type> odbcItem = TypeIdentity.FindSQLTypeIdentity((SQL_Type)odbcType);

                record.ConciseType = (Int16)odbcType;
                record.DatetimeIntervalPrecision = odbcItem == null ? (Int16)0 : odbcItem.IntervalCode;
                int displayLength = (int)schema[SchemaColumnNames.s];
                // A zero size in the schema is replaced by the default size of the matching C
                // type.
                if (displayLength == 0)
                {
                    displayLength = TypeIdentity.GetDefaultTypeSize((C_Type)TypeIdentity.TypeSqlToC((int)odbcItem.ConciseType, true));
                }
                Int16 precision = 0;
                try
                {
                    // A NumericPrecision that is not a boxed int, such as DBNull, falls back to
                    // the type info's num_prec_radix, or 0.
                    precision = (Int16)(int)schema["NumericPrecision"];
                }
                catch
                {
                    if (odbcItem != null && odbcItem.TypeInfo != null && odbcItem.TypeInfo.num_prec_radix != null)
                    {
                        precision = (Int16)odbcItem.TypeInfo.num_prec_radix;
                    }
                    else
                    {
                        precision = 0;
                    }
                }

                // Non-long wide varchar sizes are doubled, so a 100-character column reports 200;
                // decimals report their precision as size.
                if (SqlNative.SQL_WVARCHAR == odbcType)
                {
                    bool isLong = false;
                    try
                    {
                        isLong = (bool)schema[SchemaColumnNames.u];
                    }
                    catch
                    {
                    }
                    if (!isLong)
                    {
                        displayLength = displayLength * 2;
                    }
                }
                else if (SqlNative.SQL_DECIMAL == odbcType)
                {
                    displayLength = precision;
                }

                // Sizes are capped by MaximumColumnSize and, for key columns, also by
                // LimitKeySize: 200 with a cap of 150 becomes 150, and for a key with LimitKeySize
                // 128 it becomes 128; 0 turns either cap off.
                int limitColumnSize = Conn.BehaviorSettings.MaximumColumnSize;
                if (limitColumnSize > 0 && displayLength > limitColumnSize)
                {
                    displayLength = limitColumnSize;
                }

                bool isKey = false;
                try
                {
                    isKey = (bool)schema[SchemaColumnNames.I];
                }
                catch
                {
                }

                int limitKeySize = Conn.BehaviorSettings.LimitKeySize;
                if (isKey && limitKeySize > 0 && displayLength > limitKeySize)
                {
                    displayLength = limitKeySize;
                }

                // DisplaySize, Length and OctetLength all receive the same adjusted size.
                record.DisplaySize = displayLength;
                record.FixedPrecScale = 0;
                record.Label = schema[SchemaColumnNames.v] as string;
                record.Length = displayLength;
                record.LiteralPrefix = string.Empty;
                record.LiteralSuffix = string.Empty;
                record.LocalTypeName = string.Empty;
                record.Name = schema["ColumnName"] as string;
                record.BaseColumnName = schema["BaseColumnName"] as string;
                // Nullability is the boolean in SchemaColumnNames.X, reported as 1 or 0.
                record.Nullable = (Int16)((bool)schema[SchemaColumnNames.X] ? 1 : 0);
                record.NumPrecRadix = OdbcDescRecord.GetNumPrecRadix(odbcType);
                record.OctetLength = displayLength;
                record.OctetLengthPtr = IntPtr.Zero;
                record.Precision = precision;
                try
                {
                    // A NumericScale that is not a boxed int gives scale 0.
                    record.Scale = (Int16)(int)schema["NumericScale"];
                }
                catch
                {
                    record.Scale = 0;
                }
                record.RowVer = 0;
                record.SchemaName = schema[SchemaColumnNames.c] as string;
                // Searchable and Updatable are fixed at 2 for every column.
                record.Searchable = (Int16)2;

                String tableName = null;
                try
                {
                    tableName = schema[SchemaColumnNames.g] as String;
                }
                catch
                {
                }

                String baseTableName = null;
                try
                {
                    baseTableName = schema[SchemaColumnNames.f] as String;
                }
                catch
                {
                }

                // An empty table name falls back to the base table name.
                if (string.IsNullOrEmpty(tableName))
                {
                    tableName = baseTableName;
                }
                record.TableName = tableName;
                record.BaseTableName = baseTableName;

                record.Type = (Int16)odbcType;

                // TypeName prefers the driver's type info and otherwise uses the .NET type name.
                if (odbcItem != null && odbcItem.TypeInfo != null)
                {
                    record.TypeName = odbcItem.TypeInfo.type_name;
                }
                else
                {
                    record.TypeName = dataType.Name;
                }
                record.Updatable = (Int16)2;
                // Unnamed is 1 exactly when the column has no name.
                if (string.IsNullOrEmpty(record.Name))
                {
                    record.Unnamed = (Int16)1;
                }
                else
                {
                    record.Unnamed = (Int16)0;
                }
            }
        }

        // Reset every field not staying same between two continuous consumer accesses
        private void ClearFetchingState()
        {
            progressColumnNumber = -1;
            getDataCached = null;
        }

        private void ClearDataResult()
        {
            ClearDataResult(true);
        }

        /// <summary>
        /// With forceClearDataSource the reader is closed and the counters used for masking are
        /// reset; in every case the prepared schema is closed, the code page reset, the
        /// implementation row descriptor cleared and GetData and key state dropped.
        /// ExecuteStatement passes false because it replaces dataResult itself.
        /// </summary>
        private void ClearDataResult(bool forceClearDataSource)
        {
            if (forceClearDataSource)
            {
                if (dataResult != null)
                {
                    dataResult.Close();
                }
                dataResult = null;
                fetchedRowTotal = 0;
                rowsLimit = -1;
            }

            if (schemaResult != null)
            {
                schemaResult.Close();
            }
            schemaResult = null;

            sqlCodePage = 0;

            impRowDesc.Clear();

            ClearFetchingState();

            discoveredKeyIndex = null;
        }

        /// <summary>
        /// Used by every call that starts a new statement or catalog result: closes everything open
        /// and clears a pending cancel.
        /// </summary>
        private void ResetStatement()
        {
            ClearDataResult();

            cancel = false;
        }

        /// <summary>
        /// Checks every implementation parameter record before execution, copying them to a list
        /// first. A record with no application record returns NeedData without recording which one;
        /// a data-at-exec parameter whose data has not arrived records its number and set index for
        /// SQLParamData and returns NeedData. The first such record in order decides.
        /// </summary>
        private OdbcError PrepareParam(int paramSetIndex)
        {
            List<OdbcDescRecord> items = new List<OdbcDescRecord>();
            foreach (OdbcDescRecord item in impParamDesc.Records)
            {
                items.Add(item);
            }

            // Check need data
            foreach (OdbcDescRecord param in items)
            {
                if (param == null)
                {
                    continue;
                }

                OdbcDescRecord pParam = appParamDesc.GetRecord(param.ColumnNumber, false);
                OdbcDescRecord pParam2 = impParamDesc.GetRecord(param.ColumnNumber, false);
                if (pParam2 != null && pParam == null)
                {
                    return OdbcErrors.NeedData;
                }

                if (pParam != null && pParam.IsDataAtExec(paramSetIndex) && pParam2 != null && pParam2.execData == null)
                {
                    needDataIpdColumnNumber = param.ColumnNumber;
                    needDataIpdParamSetIndex = paramSetIndex;

                    return OdbcErrors.NeedData;
                }
            }

            return null;
        }

        /// <summary>
        /// Picks a C type for SQL_C_DEFAULT: the implementation row record's SQL type when one
        /// exists, otherwise the value's .NET type, keeping the original type when the value is
        /// null or its type maps to 0.
        /// </summary>
        private int GuessColumnCType(int columnNumber, int originalType, Object value)
        {
            OdbcDescRecord record = impRowDesc.GetRecord(columnNumber, false);
            int dataType;
            int cType;
            if (record != null)
            {
                dataType = record.ConciseType;
                cType = TypeIdentity.TypeSqlToC(dataType, false);
            }
            else if (value != null)
            {
                dataType = TypeIdentity.TypeNETToSql(value.GetType(), envOdbcVer, conn.BehaviorSettings.MapToWVarchar, conn.BehaviorSettings.MapToInt);
                if (dataType != 0)
                {
                    cType = TypeIdentity.TypeSqlToC(dataType, false);
                }
                else
                {
                    cType = originalType;
                }
            }
            else
            {
                cType = originalType;
            }
            return cType;
        }

        /// <summary>
        /// Prepares sqlParser and optional metadata for a statement. Escape sequences are
        /// translated while noscan is 0, parse failures become 42000, and with initSchema the
        /// result columns go into schemaResult: from a copy of a select run with bnq 2, from a
        /// SELECT of the target columns for T() statements, or by executing a procedure call when
        /// ExecuteSPSchema allows it.
        /// </summary>
        private OdbcError InitSql(string sqlText, bool initSchema, int codepage)
        {
            OdbcError error = null;

            if (noscan == 0)
            {
                try
                {
                    // A failed translation keeps the original text.
                    sqlText = SqlNative.ToNativeSql(sqlText);
                }
                catch
                {
                }
            }

            string proc = null;
            try
            {
                AnalyzeSQL(sqlText, out proc, codepage);

                // With automatic parameter description on, one implementation record is created
                // per parsed parameter, numbered from 1.
                if (enableAutoIpd == 1)
                {
                    if (sqlParser != null)
                    {
                        int j = 0;
                        ItemList<ParamToken> columnInfos = sqlParser.h.s();
                        for (int i = 0; i < columnInfos.Count; i++)
                        {
                            impParamDesc.GetRecord(j + 1, true);

                            j++;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The parse error is kept, but the schema step below still runs with whatever
                // parser exists.
                error = OdbcErrors._42000.Create(ex.Message);
            }

            try
            {
                if (sqlParser != null && sqlParser.j() != null)
                {
                    // Hide MSysConf that does not exist in this database from MS AccessLinked mode
                    if (IsAccessConfQuery(sqlParser.j()))
                    {
                        // A two-column config query on msysconf turns on the connection's linked
                        // mode, and its cache unless the provider registry is configured while the
                        // connection property for caching in linked mode is false, then fails the
                        // statement with 42000.
                        Conn.BehaviorSettings.MSAccessLinkedMode = StringUtil2.Nx(conn.DataConnection.c("SupportAccessLinkedMode"), true);
                        if (!(GoogleProviderRegistry.IsConfigured && !StringUtil2.Nx(conn.DataConnection.c("UseCacheInAccessLinkedMode"), false)))
                        {
                            Conn.BehaviorSettings.MSAccessLinkedModeCache = true;
                        }
                        throw new Exception("The MSysConf table is not supported by this ODBC driver.");
                    }
                }

                if (initSchema)
                {
                    if (sqlParser != null)
                    {
                        if (sqlParser.j() != null)
                        {
                            DataCommandBuilder context = new DataCommandBuilder();
                            context.u(Conn.DataConnection);
                            context.r(sqlParser);

                            QueryContext context2 = new QueryContext(Conn.DataConnection);
                            context2.t = context;
                            context2.bnp = context.A();
                            context2.bnq = 2;
                            SqlParser sqlParserRun = sqlParser.XL();
                            schemaResult = context2.u(sqlParserRun);
                        }

                        // For statements exposing sqlParser.T(), a SELECT of the columns listed in
                        // sqlParser.h.v from table sqlParser.h.m supplies the schema; with no
                        // listed columns none is fetched.
                        if (sqlParser.T() != null)
                        {
                            DataCommandBuilder context = new DataCommandBuilder();
                            context.u(Conn.DataConnection);

                            StringBuilder columns = new StringBuilder();
                            foreach (ColumnRef item in sqlParser.h.v)
                            {
                                if (columns.Length == 0)
                                {
                                    columns.Append("SELECT ").Append(item.d).Append(" ");
                                }
                                else
                                {
                                    columns.Append(", ").Append(item.d).Append(" ");
                                }
                            }
                            if (columns.Length > 0)
                            {
                                columns.Append(" FROM ").Append(sqlParser.h.m);

                                QueryContext context2 = new QueryContext(Conn.DataConnection);
                                context2.t = context;
                                context2.bnp = context.A();
                                context2.bnq = 2;
                                schemaResult = context2.u(SqlParser.F(columns.ToString()));
                            }
                        }
                        else { // If query for Stored Procedure
                            if (sqlParser.h == null)
                            { // is not Script
                                // StoredProcedure, try Executing it!
                                // Getting SchemaResult (columns)
                                bool enableProcedureSchema = true;

                                // When AnalyzeSQL identified a procedure name, the procedure runs
                                // for its schema only if ExecuteSPSchema is on; with no name
                                // identified it runs regardless.
                                if (proc != null && !Conn.BehaviorSettings.ExecuteSPSchema)
                                {
                                    enableProcedureSchema = false;
                                }

                                if (enableProcedureSchema)
                                {
                                    // column dont need ordinalPosition at this stage
                                    int ocurrence = 1;
                                    // The schema pass uses behavior 2 and automatic parameter
                                    // names, starting the record walk at 1.
                                    error = ExecuteStatement(sqlParser, 0, 2, true, out schemaResult, ref ocurrence);
                                }
                            }
                        }

                        Conn.SaveOAuthPersist();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure drops schemaResult; a ServiceException keeps the 42000 built from
                // its message, other exceptions get a 42000 with their message or the default one.
                schemaResult = null;
                error = OdbcErrors._42000.Create(ex.Message);
                if (!(ex is ServiceException))
                {
                    error = new OdbcError(OdbcErrors._42000.Code, OdbcErrors._42000.State, ex.Message == null ? OdbcErrors._42000.Message : ex.Message);
                }
            }

            return error;
        }

        /// <summary>
        /// Builds the parameter token list of a procedure in ordinal order: each parameter is
        /// placed at the zero-based index given by its ordinal attribute, so ordinals returned as 1
        /// then 0 still put parameter 0 first. An unparsable ordinal leaves a null slot, which
        /// ExecuteStatement skips.
        /// </summary>
        private ItemList<ParamToken> GetProcedureColumns(string procName)
        {
            ItemList<AttributeItemBase> procedureInfoParameters = GetProcedureParameters(procName);

            // Order matters
            ParamToken[] procedureParameters = new ParamToken[procedureInfoParameters == null ? 0 : procedureInfoParameters.Count];
            foreach (AttributeItemBase procedureInfoParameter in procedureInfoParameters)
            {
                string name = procedureInfoParameter.GetAttr("parametername");
                int ordinal;
                if (int.TryParse(procedureInfoParameter.GetAttr("ordinal"), out ordinal))
                {
                    procedureParameters[ordinal] = new ParamToken(name, false, 0);
                }
            }

            ItemList<ParamToken> procedureColumns = new ItemList<ParamToken>();
            foreach (ParamToken par in procedureParameters)
            {
                procedureColumns.Add(par);
            }
            return procedureColumns;
        }

        /// <summary>
        /// Separates call-escape text from ordinary SQL. Braced text must read as an optional ? =
        /// then call, a name with optional dotted parts and an optional parenthesised argument
        /// list; the parser is built from the trimmed name and each argument is stored as text, or
        /// null for ?. Other text is parsed directly, and when sqlParser.L() is true its first
        /// token is looked up among the tablename attributes of DataConnection.ag() to find a
        /// procedure.
        /// </summary>
        private void AnalyzeSQL(String sqlText, out string proc, int codepage)
        {
            proc = null;

            // For example, {? = call AddEvent(?, 'x')} gives proc AddEvent and arguments null and
            // the text of the 'x' token.
            if (sqlText.TrimStart(new char[] { ' ' }).StartsWith("{"))
            {
                string subSQL = sqlText.Trim(new char[] { ' ', '{', '}' });
                SqlTokenizer tokenizer = new SqlTokenizer(subSQL);
                ParamToken tokenResult = tokenizer.y();
                if (tokenResult.Equals("?"))
                {
                    tokenResult = tokenizer.y();
                    if (!tokenResult.Equals("="))
                    {
                        tokenizer.Z("Invalid Procedure SQL.");
                    }
                    tokenResult = tokenizer.y();
                    if (!tokenResult.Equals("call"))
                    {
                        tokenizer.Z("Invalid Procedure SQL.");
                    }
                }
                else
                {
                    if (!tokenResult.Equals("call"))
                    {
                        tokenizer.Z("Invalid Procedure SQL.");
                    }
                }

                tokenResult = tokenizer.y();
                proc = tokenResult.s;

                StringBuilder proc2 = new StringBuilder();
                while (!tokenizer.sd())
                {
                    ParamToken token = tokenizer.i();
                    if (token.Equals("."))
                    {
                        tokenResult = tokenizer.y();
                        tokenResult = tokenizer.y();
                        proc2.Append(".");
                        proc2.Append(tokenResult.s);
                        continue;
                    }
                    break;
                }

                proc = proc + proc2.ToString();

                if (string.IsNullOrEmpty(proc))
                {
                    tokenizer.Z("Invalid Procedure SQL.");
                }
                // The driver catalog prefix is dropped before parsing, so the parser sees the bare
                // procedure name.
                sqlParser = SqlParser.F(TrimProcedureName(proc));

                // Store sp parameters in parsedSPParameters
                tokenResult = tokenizer.y();
                // parsedSPParameters stays null when no argument list follows, so ExecuteStatement
                // uses bound values only.
                parsedSPParameters = null;
                if (tokenResult.Equals("("))
                {
                    parsedSPParameters = new List<String>();
                    while (!tokenResult.T())
                    {
                        tokenResult = tokenizer.y();

                        // skip ','
                        if (tokenResult.Equals(","))
                        {
                            continue;
                        }

                        // skip ')'
                        if (tokenResult.Equals(")"))
                        {
                            break;
                        }

                        // Add to parameters
                        if (tokenResult.m == 0 && tokenResult.Equals("?"))
                        {
                            parsedSPParameters.Add(null);
                        }
                        else
                        {
                            parsedSPParameters.Add(tokenResult.s);
                        }
                    }
                }
            }
            else
            {
                QueryContext context = new QueryContext(Conn.DataConnection);
                this.sqlParser = SqlParser.F(sqlText);

                parsedSPParameters = null;
                if (this.sqlParser.L())
                {
                    SqlTokenizer tokenizer = new SqlTokenizer(sqlText.Trim(new char[] { ' ' }));
                    ParamToken tokenResult = tokenizer.y();
                    string tableNameTobeQueried = tokenResult.s;

                    ItemList<AttributeItemBase> tables = Conn.DataConnection.ag();
                    foreach (AttributeItemBase table in tables)
                    {
                        string tableName = table.GetAttr("tablename");
                        // Each tablename attribute is compared through StringUtil2.NT, and the
                        // first match becomes the procedure name.
                        if (StringUtil2.NT(tableNameTobeQueried, tableName))
                        {
                            proc = tableName;
                            break;
                        }
                    }

                    if (proc != null)
                    {
                        this.sqlParser = SqlParser.F(TrimProcedureName(proc));
                    }
                }
            }

            // The code page is recorded last, on both paths.
            sqlCodePage = codepage;
        }

        /// <summary>
        /// A lookup failure is logged and an empty list returned, so callers see a procedure
        /// without parameters rather than an error.
        /// </summary>
        private ItemList<AttributeItemBase> GetProcedureParameters(String procedure)
        {
            ItemList<AttributeItemBase> parameters;
            try
            {
                parameters = Conn.DataConnection.TR(TrimProcedureName(procedure));
            }
            catch (Exception ex)
            {
                Log(LOG_LEVEL_INFO, null, "Error: GetProcedureParameters, '{0}' ", ex.Message);
                parameters = new ItemList<AttributeItemBase>();
            }
            return parameters;
        }

        /// <summary>
        /// Drops a leading driver catalog.schema. or driver catalog. prefix, ignoring case, with
        /// the longer prefix tried first; other names are returned unchanged.
        /// </summary>
        private String TrimProcedureName(String procedure)
        {
            String prefix;
            if (procedure != null)
            {
                prefix = string.Format("{0}.{1}.", OdbcConfig.DRIVER_CATALOG_NAME, OdbcConfig.DRIVER_SCHEMA_NAME);
                if (procedure.StartsWith(prefix, StringComparison.InvariantCultureIgnoreCase))
                {
                    return procedure.Substring(prefix.Length);
                }
                prefix = string.Format("{0}.", OdbcConfig.DRIVER_CATALOG_NAME);
                if (procedure.StartsWith(prefix, StringComparison.InvariantCultureIgnoreCase))
                {
                    return procedure.Substring(prefix.Length);
                }
            }

            return procedure;
        }

        /// <summary>
        /// Only when no catalog was given and the schema equals the driver catalog name are both
        /// replaced by the connection's catalog and schema.
        /// </summary>
        private void BuildCatalogName(ref string catalog, ref string schema)
        {
            if (catalog == null && OdbcConfig.DRIVER_CATALOG_NAME.Equals(schema))
            {
                catalog = Conn.GetCatalogName();
                schema = Conn.GetSchemaName();
            }
        }

        /// <summary>
        /// Keeps the part after the dot when removing backticks leaves exactly two dot-separated
        /// parts: `cal`.`Events` becomes Events, while a.b.c keeps its original text, backticks
        /// included.
        /// </summary>
        private String TrimTableName(String tableName)
        {
            if (tableName != null && tableName.IndexOf('.') > -1)
            {
                // the original string might be a quoted `catalog`.`table` pair
                string[] tableNames = tableName.Replace("`","").Split(new char[] { '.' });
                if (tableNames != null && tableNames.Length == 2)
                {
                    tableName = tableNames[1];
                }
            }
            return tableName;
        }

        private String TrimProcedureParameterName(String name)
        {
            if (name != null && name.StartsWith("@"))
            {
                return name.Substring(1);
            }
            return name;
        }
    }
}
