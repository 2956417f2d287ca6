/*
 * Implements the statement side of an ODBC driver on top of a provider connection. The public
 * methods are the SQL entry points: each traces its arguments, clears diagnostics and mostly
 * returns a code through Complete. Statement text goes through ParseStatement, which may rewrite
 * procedure calls. ExecuteStatement then turns the four descriptor handles' bindings into typed
 * values and runs one row with ExecuteSingle or a parameter array with ExecuteBatch. The result
 * lands in resultSet, is described into implRowDesc by DescribeColumns, and is read by FetchRows
 * and GetData through per-column ByteCursor caches. Catalog calls query system tables, copy rows
 * into rowsets and replace resultSet the same way.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace DataProvider {

/// <summary>
/// Holds all per-statement state: the current result, the provider statement and an optional
/// prepared one, the parsed text, data-at-execution progress, cached column cursors, and four
/// descriptor handles that each keep a default to fall back to. IColumnCache is implemented through
/// explicit interface methods that hand out and drop one ByteCursor per result column.
/// </summary>
internal sealed class OdbcStatement : OdbcHandleBase, IColumnCache {
    public static string VersionLabel = "N/A-Trial Version";

    /// <summary>
    /// Owning connection, supplying the tracer, settings, provider context, descriptor handles and
    /// capability masks; Tracer() returns null while this is null.
    /// </summary>
    private DriverConnection connection;
    /// <summary>
    /// Provider statement of the most recent execution; Cancel forwards to it, UpdateCurrentRow
    /// asks it for a schema, and ExecuteSingle releases it before the next run.
    /// </summary>
    private DataStatement statement;
    /// <summary>
    /// Server-side prepared statement created by DescribeStatement; ExecuteSingle moves it into
    /// statement and clears this field, so it serves a single execution.
    /// </summary>
    private DataStatement preparedStatement;
    /// <summary>
    /// Current result read by FetchRows, GetData and the describe calls; every catalog function
    /// replaces it with the rowset it builds.
    /// </summary>
    private ResultSet resultSet;
    /// <summary>
    /// Column or parameter description produced by Prepare. ColAttribute, DescribeCol and
    /// NumResultCols fall back to it when resultSet is null; DescribeParam reads it directly;
    /// ResetResults clears it.
    /// </summary>
    private DescriptorSet preparedDescriptors;
    /// <summary>
    /// Set by Initialize only when SupportNativeDataType is on; when present it supplies type rows
    /// for GetTypeInfo and overriding type names in FillDescriptor.
    /// </summary>
    private IColumnMapper columnMapper;
    /// <summary>
    /// Result of the last ParseStatement, possibly replaced by RewriteProcedureCall; execution,
    /// NumParams, NumResultCols, RowCount and DescribeStatement all read it.
    /// </summary>
    private ParsedStatement parsedStatement;
    private int statementCodePage;
    /// <summary>
    /// Set by Cancel and cleared by Execute and ResetStatement; volatile, so a value set by Cancel
    /// on one thread is seen by FetchRows or PutData running on another.
    /// </summary>
    private volatile bool cancelled;
    /// <summary>
    /// Data-at-execution state: -1 means nothing pending, a positive value is the parameter number
    /// waiting for data, and parameter p can also be held as -p-100, which PutData decodes and
    /// ParamData treats as ready to execute.
    /// </summary>
    private int dataAtExecParameter;
    /// <summary>
    /// Parameter-array row whose data-at-execution value is being collected;
    /// FindDataAtExecParameter sets it and PutData and ParamData pass it to the binding record.
    /// </summary>
    private int dataAtExecRow;
    /// <summary>
    /// Null until SetCursorName stores a name or GetCursorName asks the connection for the next
    /// generated one.
    /// </summary>
    private string cursorName;
    /// <summary>
    /// Current and default application parameter descriptors; BindParameter writes the C type,
    /// value buffer, buffer length and length/indicator pointer into this one.
    /// </summary>
    private DescriptorHandle appParamDesc;
    private DescriptorHandle defaultAppParamDesc;
    /// <summary>
    /// Application row descriptor holding BindCol bindings; FetchRows walks its records to fill the
    /// caller's buffers and UpdateCurrentRow reads them back.
    /// </summary>
    private DescriptorHandle appRowDesc;
    private DescriptorHandle defaultAppRowDesc;
    /// <summary>
    /// Statement attributes reported by GetStmtAttr; SetStmtAttr stores fixed values for many of
    /// them regardless of the value passed in.
    /// </summary>
    private int asyncEnable;
    private int concurrency;
    private int cursorScrollable;
    private int cursorSensitivity;
    /// <summary>
    /// Kept at 0 because SetStmtAttr always resets it; with 0, FetchScroll and ExtendedFetch accept
    /// only orientation 1, and SetPos works only in this mode.
    /// </summary>
    private int cursorType;
    private int enableAutoIpd;
    private IntPtr fetchBookmarkPtr;
    /// <summary>
    /// Implementation parameter descriptor holding SQL type, size, digits, direction (in Ordinal)
    /// and collected data-at-execution bytes (in ResultBuffer) per parameter.
    /// </summary>
    private DescriptorHandle implParamDesc;
    private DescriptorHandle defaultImplParamDesc;
    /// <summary>
    /// Implementation row descriptor that DescribeColumns fills from the result's column metadata;
    /// ResetResults clears it for each new result.
    /// </summary>
    private DescriptorHandle implRowDesc;
    private DescriptorHandle defaultImplRowDesc;
    /// <summary>
    /// One ByteCursor per result column, created lazily by GetColumnCursor; DescribeColumns sets
    /// the array to null so it is rebuilt for the next result's column count.
    /// </summary>
    private ByteCursor[] columnCursors;
    private int keysetSize;
    private int maxLength;
    private int maxRows;
    private int metadataId;
    private int noScan;
    private int queryTimeout;
    private int retrieveData;
    private int rowNumber;
    private int simulateCursor;
    private int useBookmarks;
    private int rowsetSize;
    /// <summary>
    /// ODBC version read from the environment at construction; 3 selects version-3 error codes and
    /// catalog matching rules in several places.
    /// </summary>
    private int odbcVersion;
    /// <summary>
    /// Culture from the connection's CultureName, or null when the name is empty or unknown; handed
    /// to output binders and value writers for formatting.
    /// </summary>
    private IFormatProvider formatProvider;
    /// <summary>
    /// Wrapper over resultSet created after each execution that returns a result; SetPos and
    /// PositionRow use it to move and update the current row.
    /// </summary>
    private UpdatableResultSet updatableResults;
    /// <summary>
    /// Binder cached by GetOutputBinder on first use; the version, length and culture passed then
    /// stay in effect for every later fetch or GetData.
    /// </summary>
    private OutputBinder outputBinder;
    /// <summary>
    /// Set when MoveNext throws; later FetchRows calls then report no data without touching the
    /// result until ResetResults clears it.
    /// </summary>
    private bool fetchFailed;
    /// <summary>
    /// From AllowNormalizeBitAsBool: parameters bound with C type -7 are sent as bool instead of
    /// their integer value.
    /// </summary>
    private bool normalizeBitAsBool;
    /// <summary>
    /// From the MapTimeToTimeOfDay option: time parameters become TimeOfDay values instead of
    /// tick-based DateTimeParser values.
    /// </summary>
    private bool mapTimeToTimeOfDay;

    /// <summary>
    /// All setup is delegated to Initialize, which needs a connection that can hand out descriptor
    /// handles and report an environment.
    /// </summary>
    public OdbcStatement(DriverConnection connection)
    {
        this.Initialize(connection);
    }

    internal DriverConnection Connection() {
        return connection;
    }

    /// <summary>
    /// Reads the statement text in the given code page, normalizes and parses it, and executes at
    /// once through ExecutePrepared. A read failure completes immediately with that error, and any
    /// parse result other than success or success-with-info is returned without executing.
    /// </summary>
    public int ExecDirect(IntPtr statementText, int textLength, int codePage) {
        string text;
        OdbcErrorInfo error;
        int parseResult, result;

        if (Tracer() != null) {
            Tracer().Log(OdbcLogger.Unconditional, "SQLExecDirect", "statementText: {0}, textLength: {1}, codepage: {2}", statementText, textLength, codePage);
        }

        if (Tracer() != null) {
            Tracer().Log(OdbcLogger.Debug, null, "Memory Dump(statementText): {0}", statementText, textLength, codePage);
        }

        base.ClearDiagnostics();
        base.ClearDiagnostics();
        // Closes any previous result and releases both provider statements so the new text starts
        // from a clean statement.
        this.ResetStatement();

        if ((error = HandleOps.ReadString(statementText, textLength, out text, codePage)) != null) {
            result = this.Complete(error);
        } else {
            if (Tracer() != null) {
                Tracer().Log(OdbcLogger.Debug, "SQLExecDirect", "statementText: {0}", text);
            }

            text = HandleOps.NormalizeString(text);
            parseResult = this.Complete(this.ParseStatement(text, codePage));

            // 0 and 1 are the success codes Complete returns; only these let execution go ahead.
            if (parseResult == 0 || parseResult == 1) {
                result = this.Complete(this.ExecutePrepared());
            } else {
                result = parseResult;
            }
        }

        return result;
    }

    /// <summary>
    /// Runs the statement prepared earlier; the cancel flag is cleared first so a Cancel from a
    /// previous run does not abort this one.
    /// </summary>
    public int Execute()
    {
        if (Tracer() != null) {
            Tracer().Log(OdbcLogger.Unconditional, "SQLExecute", "");
        }

        base.ClearDiagnostics();
        cancelled = false;
        return this.Complete(this.ExecutePrepared());
    }

    /// <summary>
    /// Records one parameter binding without reading any data: the C type, value pointer, buffer
    /// length and length/indicator pointer go into the application parameter descriptor, and the
    /// SQL type, direction, size and digits into the implementation one. ExecuteStatement reads the
    /// caller's buffers through these records later.
    /// </summary>
    public int BindParameter(ushort parameterNumber, short inputOutputType, short valueType, short parameterType, ulong columnSize, short decimalDigits, IntPtr parameterValue, long bufferLength, IntPtr lengthOrIndicator) {
        TypedParameter<CValueType> cType;
        TypedParameter<SqlValueType> sqlType;
        ColumnDescriptor appRecord, implRecord;

        if (Tracer() != null) {
            Tracer().Log(OdbcLogger.Unconditional, "SQLBindParameter", "parameter: {0}, type: {1}, cType: {2}, sqlType: {3}, precision: {4}, scale: {5}, ptr: {6}, bufferLength: {7}, length: {8}", parameterNumber, inputOutputType, valueType, parameterType, columnSize, decimalDigits, parameterValue, bufferLength, lengthOrIndicator);
        }

        base.ClearDiagnostics();

        // Parameter numbers are 1-based; because the argument is unsigned, this rejects only 0.
        if (parameterNumber <= 0) {
            return this.Complete(ReturnCodes.InvalidDescriptorIndex);
        }

        // A SQL type of 0 is replaced by 1 before any lookup.
        if (parameterType == 0) {
            parameterType = 1;
        }

        // C type 99 requests a default: the SQL type is resolved for this ODBC version and
        // connection settings and converted to its C counterpart; a conversion result of 0 means
        // no default exists and the call fails.
        if (valueType == 99) {
            int resolvedType = TypeMapper.ResolveSqlType((int)parameterType, odbcVersion, 0, this.Connection().GetConnectionSettings());
            valueType = (short)TypeMapper.Convert(TypeSystem.Sql, TypeSystem.C, resolvedType, 0);

            if (valueType == 0) {
                return this.Complete(ReturnCodes.UnsupportedDefaultType);
            }
        }

        cType = TypeConversions.GetCTypeInfo((CValueType)valueType);

        if (cType == null || !cType.GetIsAssigned()) {
            return this.Complete(ReturnCodes.InvalidType);
        }

        sqlType = TypeConversions.GetSqlTypeInfo((SqlValueType)parameterType);

        if (sqlType == null || !sqlType.GetIsAssigned()) {
            return this.Complete(ReturnCodes.InvalidType);
        }

        appRecord = appParamDesc.GetRecord(parameterNumber, true);
        // Only major types 9 and 10 carry the minor subtype into the record; every other major
        // type stores 0 there.
        switch (cType.GetMajor()) {
            case 9:
            case 10:
                appRecord.SetTypeInfo(cType.GetMajor(), (short)cType.GetValue(), cType.GetMinor());
                break;
            default:
                appRecord.SetTypeInfo(cType.GetMajor(), (short)cType.GetValue(), 0);
                break;
        }

        // Only the caller's pointers are stored, so those buffers must stay valid until execution
        // reads them.
        appRecord.BufferPointer = parameterValue;
        appRecord.ElementSize = (int)bufferLength;
        appRecord.ValuePointer = lengthOrIndicator;
        appRecord.SetHandle(lengthOrIndicator);

        // For major type 2, optional scale and precision settings on the C type info override the
        // record's Format and type override.
        if (cType.GetMajor() == 2 && cType.GetSettings() != null) {
            if (cType.GetSettings().Scale.HasValue) {
                appRecord.Format = cType.GetSettings().Scale.Value;
            }

            if (cType.GetSettings().Precision.HasValue) {
                appRecord.SetTypeOverride(cType.GetSettings().Precision.Value);
            }
        }

        implRecord = implParamDesc.GetRecord(parameterNumber, true);
        // Ordinal keeps the input/output type. Later code treats 4 specially: BuildParameterValues
        // sends no value for it and ApplyOutputParameters writes results back into its buffer.
        implRecord.Ordinal = inputOutputType;

        switch (sqlType.GetMajor()) {
            case 9:
            case 10:
                implRecord.SetTypeInfo(sqlType.GetMajor(), (short)sqlType.GetValue(), sqlType.GetMinor());
                break;
            default:
                implRecord.SetTypeInfo(sqlType.GetMajor(), (short)sqlType.GetValue(), 0);
                break;
        }

        // For the first group of SQL major types columnSize becomes the record Size; for the
        // second it becomes the precision through SetTypeOverride; other types ignore columnSize.
        switch (sqlType.GetMajor()) {
            case -10:
            case -9:
            case -8:
            case -4:
            case -3:
            case -2:
            case -1:
            case 1:
            case 12:
                implRecord.Size = (int)columnSize;
                break;
            case 2:
            case 3:
            case 6:
            case 7:
            case 8:
            case 1005:
                implRecord.SetTypeOverride((short)columnSize);
                break;
        }

        // decimalDigits is keyed on the concrete type value: 2 and 3 store it as scale in Format,
        // while the listed others store it through SetTypeOverride.
        switch ((int)sqlType.GetValue()) {
            case 2:
            case 3:
                implRecord.Format = decimalDigits;
                break;
            case 92:
            case 93:
            case 106:
            case 110:
            case 112:
            case 113:
                implRecord.SetTypeOverride(decimalDigits);
                break;
        }

        return this.Complete(null);
    }

    /// <summary>
    /// Binds a result column to a caller buffer in the application row descriptor; FetchRows later
    /// writes each fetched row's value and length through these pointers.
    /// </summary>
    public int BindCol(ushort columnNumber, short targetType, IntPtr targetValue, long bufferLength, IntPtr lengthOrIndicator) {
        TypedParameter<CValueType> cType;
        ColumnDescriptor record;

        if (Tracer() != null) {
            Tracer().Log(OdbcLogger.Unconditional, "SQLBindCol", "columnNumber: {0}, targetType: {1}, targetValue: {2}, bufferLength: {3}, strLen_or_Ind: {4}", columnNumber, targetType, targetValue, bufferLength, lengthOrIndicator);
        }

        base.ClearDiagnostics();

        // A null target buffer unbinds the column and succeeds without checking the type.
        if (targetValue == IntPtr.Zero) {
            appRowDesc.Unbind(columnNumber);
            return this.Complete(null);
        }

        cType = TypeConversions.GetCTypeInfo((CValueType)targetType);

        if (cType == null || !cType.GetIsAssigned()) {
            return this.Complete(ReturnCodes.InvalidType);
        }

        record = appRowDesc.GetRecord(columnNumber, true);
        // Ordinal 4 is set on every row binding; ColumnType and TypeCode both receive the C type,
        // and FetchRows reads TypeCode, where 99 means use the column's default C type.
        record.Ordinal = 4;
        record.ColumnType = targetType;
        record.TypeCode = targetType;
        record.BufferPointer = targetValue;
        record.ElementSize = (int)bufferLength;
        record.SetHandle(lengthOrIndicator);
        record.ValuePointer = lengthOrIndicator;
        return this.Complete(null);
    }

    /// <summary>
    /// Only operation 4 does work: a fresh statement on the same connection receives this
    /// statement's row bindings as its parameter bindings and runs an INSERT built from the current
    /// result's columns. Operations 5 to 7 report not implemented, and any other value completes
    /// with no error.
    /// </summary>
    public int BulkOperations(short operation) {
        OdbcErrorInfo error;
        OdbcStatement insertStatement;

        if (Tracer() != null) {
            Tracer().Log(OdbcLogger.Unconditional, "SQLBulkOperations", "operation: {0}", operation);
        }

        base.ClearDiagnostics();
        error = null;

        if (resultSet == null) {
            return this.Complete(ReturnCodes.InvalidCursorState);
        }

        insertStatement = new OdbcStatement(connection);
        // Row descriptors are copied onto the helper's parameter descriptors, so each bound column
        // becomes the parameter at the same position in the generated INSERT.
        DescriptorHandle.CopyRecords(appRowDesc, insertStatement.appParamDesc);
        DescriptorHandle.CopyRecords(implRowDesc, insertStatement.implParamDesc);

        switch (operation) {
            case 4:
                error = insertStatement.BulkInsert(resultSet, statementCodePage);
                break;
            case 5:
            case 6:
            case 7:
                return this.Complete(ReturnCodes.NotImplemented);
        }

        return this.Complete(error);
    }

    /// <summary>
    /// Sets the cancel flag and asks the running provider statement to stop. It returns -1 or 0
    /// directly rather than through Complete, so a provider failure is only traced and not passed
    /// to Complete.
    /// </summary>
    public int Cancel() {
        if (Tracer() != null) {
            Tracer().Log(OdbcLogger.Unconditional, "SQLCancel", "");
        }

        base.ClearDiagnostics();
        cancelled = true;

        if (statement != null) {
            try {
                statement.Cancel();
            } catch (Exception ex) {
                if (Tracer() != null) {
                    Tracer().Log(OdbcLogger.Debug, "SQLCancel", "Cancel statement failed: {0}", ex.Message);
                }

                return -1;
            }
        }

        return 0;
    }

    /// <summary>
    /// Closes the result and clears its prepared descriptions, column records and cursor buffers,
    /// but keeps parsedStatement and the statement objects, so Execute can run the same text again.
    /// </summary>
    public int CloseCursor() {
        if (Tracer() != null) {
            Tracer().Log(OdbcLogger.Unconditional, "SQLCloseCursor", "");
        }

        base.ClearDiagnostics();
        this.CloseResults();
        return this.Complete(null);
    }

    /// <summary>
    /// Resets the statement and then reports not implemented, so any previous result is discarded
    /// with nothing replacing it.
    /// </summary>
    public int ColumnPrivileges(IntPtr catalogName, short catalogLength, IntPtr schemaName, short schemaLength, IntPtr tableName, short tableLength, IntPtr columnName, short columnLength, int codePage) {
        if (Tracer() != null) {
            Tracer().Log(OdbcLogger.Unconditional, "SQLColumnPrivileges", "szCatalogName: {0}, cbCatalogName: {1}, szSchemaName: {2}, cbSchemaName: {3}, szTableName: {4}, cbTableName: {5}, szColumnName: {6}, cbColumnName: {7}, codepage: {8}", catalogName, catalogLength, schemaName, schemaLength, tableName, tableLength, columnName, columnLength, codePage);
        }

        base.ClearDiagnostics();
        this.ResetStatement();
        return this.Complete(ReturnCodes.NotImplemented);
    }

    /// <summary>
    /// Answers one descriptor field for a result column. Metadata comes from the current result or,
    /// before execution, from the prepared description; FillDescriptor fills a temporary record and
    /// the field identifier picks a numeric or a string value to write back. With neither source
    /// present the call succeeds and writes nothing.
    /// </summary>
    public int ColAttribute(ushort columnNumber, ushort fieldIdentifier, IntPtr characterAttribute, short bufferLength, IntPtr stringLength, IntPtr numericAttribute, int codePage) {
        OdbcErrorInfo error;
        ConnectionSettings5[] columns;
        ColumnDescriptor record;
        long? numericValue;
        string textValue;

        if (Tracer() != null) {
            Tracer().Log(OdbcLogger.Unconditional, "SQLColAttribute", "columnNumber: {0}, fieldIdentifier: {1}, characterAttribute: {2}, bufferLength: {3}, stringLength: {4}, numericAttribute: {5}, codepage: {6}", columnNumber, fieldIdentifier, characterAttribute, bufferLength, stringLength, numericAttribute, codePage);
        }

        base.ClearDiagnostics();
        error = null;
        columns = null;

        if (resultSet != null) {
            columns = resultSet.GetColumns();
        } else if (preparedDescriptors != null) {
            columns = preparedDescriptors.GetSettings();
        }

        if (columns != null) {
            // Out-of-range column numbers report invalid descriptor index under ODBC 3 and invalid
            // column number under earlier versions.
            if (columnNumber <= 0 || columnNumber > columns.Length) {
                return this.Complete(odbcVersion == 3 ? ReturnCodes.InvalidDescriptorIndex : ReturnCodes.InvalidColumnNumber);
            }

            // A throwaway record is filled from the column metadata on every call, so the answer
            // does not depend on what implRowDesc currently holds.
            record = new ColumnDescriptor(null, columnNumber - 1);
            FillDescriptor(record, columns[columnNumber - 1]);

            numericValue = null;
            textValue = null;

            // Pairs of identifiers share a branch, for example 3 and 1003 both return Size; an
            // identifier not listed fails with invalid field identifier before anything is
            // written.
            switch (fieldIdentifier) {
                case 11:
                    numericValue = (long)record.Mode;
                    break;
                case 22:
                    textValue = record.Catalog;
                    break;
                case 23:
                    textValue = record.SchemaName;
                    break;
                case 12:
                    numericValue = (long)record.Multiplicity;
                    break;
                case 17:
                    textValue = record.Comment;
                    break;
                case 2:
                    numericValue = (long)record.TypeCode;
                    break;
                // Identifiers 0 and 1001 return the implementation row descriptor's record count
                // rather than a per-column value.
                case 0:
                case 1001:
                    numericValue = (long)implRowDesc.GetRecordCount();
                    break;
                case 6:
                    numericValue = record.Offset;
                    break;
                case 9:
                    numericValue = (long)record.Direction;
                    break;
                case 18:
                    textValue = record.Name;
                    break;
                case 3:
                case 1003:
                    numericValue = record.Size;
                    break;
                case 27:
                    textValue = record.Remarks;
                    break;
                case 28:
                    textValue = record.Alias;
                    break;
                case 29:
                    textValue = record.Label;
                    break;
                case 1:
                case 1011:
                    textValue = record.Pattern;
                    break;
                case 7:
                case 1008:
                    numericValue = (long)record.Kind;
                    break;
                case 32:
                    // A missing digit count leaves numericValue null; with no text value either,
                    // nothing is written and the call still succeeds.
                    int? digits = record.GetDigits();
                    numericValue = digits.HasValue ? (long?)digits.Value : null;
                    break;
                case 1013:
                    numericValue = record.ElementSize;
                    break;
                case 4:
                case 1005:
                    numericValue = (long)record.GetTypeOverride();
                    break;
                case 5:
                case 1006:
                    numericValue = (long)record.Format;
                    break;
                case 16:
                    textValue = record.Prefix;
                    break;
                case 13:
                    numericValue = (long)record.Role;
                    break;
                case 15:
                    textValue = record.Suffix;
                    break;
                case 1002:
                    numericValue = (long)record.ColumnType;
                    break;
                case 14:
                    textValue = record.Tag;
                    break;
                case 1012:
                    numericValue = (long)record.Nullability;
                    break;
                case 8:
                    // DefaultValue holds the unsigned flag FillDescriptor derived; 0 is reported
                    // when the column did not provide one.
                    numericValue = (long)record.ValueOrDefault(record.DefaultValue, (short)0);
                    break;
                case 10:
                    numericValue = (long)record.Category;
                    break;
                case 35:
                    numericValue = (long)record.Position;
                    break;
                default:
                    return this.Complete(ReturnCodes.InvalidFieldIdentifier);
            }

            // Numeric answers are written as an integer and their length is reported as 8 in
            // 64-bit processes and 4 otherwise; without a numeric pointer a numeric answer is not
            // written at all.
            if (numericValue.HasValue && numericAttribute != IntPtr.Zero) {
                if (Tracer() != null) {
                    Tracer().Log(OdbcLogger.Debug, null, "Value: {0}", numericValue.Value);
                }

                error = HandleOps.WriteInteger(numericValue.Value, numericAttribute, 0);

                if (error == null && stringLength != IntPtr.Zero) {
                    HandleOps.WriteShort(IntPtr.Size == 8 ? (short)8 : (short)4, stringLength);
                }
            } else if (textValue != null) {
                if (Tracer() != null) {
                    Tracer().Log(OdbcLogger.Debug, null, "Value: {0}", textValue);
                }

                error = HandleOps.WriteString(textValue, characterAttribute, (int)bufferLength, stringLength, typeof(short), true, codePage);

                // Truncation is detected by reference to the shared Truncated object and returned
                // as a warning instead of an error.
                if ((object)error == (object)ReturnCodes.Truncated) {
                    return this.Complete(ReturnCodes.AsWarning(ReturnCodes.Truncated));
                }
            }
        }

        return this.Complete(error);
    }

    /// <summary>
    /// Older-style entry that traces its own arguments and forwards unchanged to ColAttribute, so
    /// descriptor types are interpreted as ColAttribute field identifiers.
    /// </summary>
    public int ColAttributes(ushort columnNumber, ushort descriptorType, IntPtr descriptor, short descriptorMax, IntPtr descriptorLength, IntPtr numericDescriptor, int codePage) {
        if (Tracer() != null) {
            Tracer().Log(OdbcLogger.Unconditional, "SQLColAttributes", "icol: {0}, fDescType: {1}, rgbDesc: {2}, cbDescMax: {3}, pcbDesc: {4}, pfDesc: {5}, codepage: {6}", columnNumber, descriptorType, descriptor, descriptorMax, descriptorLength, numericDescriptor, codePage);
        }

        return this.ColAttribute(columnNumber, descriptorType, descriptor, descriptorMax, descriptorLength, numericDescriptor, codePage);
    }

    /// <summary>
    /// Builds the column-list result. Four name filters are read and normalized, catalog and schema
    /// may take connection defaults, and when no table is named every matching table is listed
    /// first. Each table's columns are queried and added to the rowset. Names longer than the
    /// connection maximum are skipped with a trace warning, and a failure inside the loop becomes a
    /// general error while the partial rowset is still executed and described.
    /// </summary>
    public int Columns(IntPtr catalogName, short catalogLength, IntPtr schemaName, short schemaLength, IntPtr tableName, short tableLength, IntPtr columnName, short columnLength, int codePage)
    {
        OdbcErrorInfo error;
        string catalog, schema, table, column;
        ColumnsRowset rowset;
        bool catalogSupported, schemaSupported, nativeTypes;
        int maxColumnNameLength;
        ResultList<string> tables;
        ResultSet tableResults;
        ResultSet columnResults;
        ColumnInfoCollection columnInfo;
        SqlTypeInfo typeInfo;
        string name, message;

        if (Tracer() != null) {
            Tracer().Log(OdbcLogger.Unconditional, "SQLColumns", "catalogName: {0}, nameLength1: {1}, schemaName: {2}, nameLength2: {3}, tableName: {4}, nameLength3: {5}, columnName: {6}, nameLength4: {7}, codepage: {8}", catalogName, catalogLength, schemaName, schemaLength, tableName, tableLength, columnName, columnLength, codePage);
        }

        base.ClearDiagnostics();

        error = null;
        this.ResetStatement();
        catalog = null;
        schema = null;
        table = null;
        column = null;

        // A null pointer leaves that filter null, meaning no restriction; a read error ends the
        // call before any query runs.
        if ((catalogName != IntPtr.Zero) && ((error = HandleOps.ReadString(catalogName, catalogLength, out catalog, codePage)) != null)) {
            return this.Complete(error);
        }

        catalog = HandleOps.NormalizeString(catalog);

        if ((schemaName != IntPtr.Zero) && ((error = HandleOps.ReadString(schemaName, schemaLength, out schema, codePage)) != null)) {
            return this.Complete(error);
        }

        schema = HandleOps.NormalizeString(schema);

        if ((tableName != IntPtr.Zero) && ((error = HandleOps.ReadString(tableName, tableLength, out table, codePage)) != null)) {
            return this.Complete(error);
        }

        table = HandleOps.NormalizeString(table);

        if ((columnName != IntPtr.Zero) && ((error = HandleOps.ReadString(columnName, columnLength, out column, codePage)) != null)) {
            return this.Complete(error);
        }

        column = HandleOps.NormalizeString(column);

        if (Tracer() != null) {
            Tracer().Log(OdbcLogger.Debug, null, "Memory Dump(catalogName): {0}", catalogName, catalogLength, codePage);
        }

        if (Tracer() != null) {
            Tracer().Log(OdbcLogger.Debug, null, "Memory Dump(schemaName): {0}", schemaName, schemaLength, codePage);
        }

        if (Tracer() != null) {
            Tracer().Log(OdbcLogger.Debug, null, "Memory Dump(tableName): {0}", tableName, tableLength, codePage);
        }

        if (Tracer() != null) {
            Tracer().Log(OdbcLogger.Debug, null, "Memory Dump(columnName): {0}", columnName, columnLength, codePage);
        }

        if (Tracer() != null) {
            Tracer().Log(OdbcLogger.Debug, null, "CatalogName: {0} , SchemaName: {1} , TableName: {2} , ColumnName: {3}", catalog, schema, table, column);
        }

        // May replace catalog and schema with connection-derived values; see ApplyDefaultCatalog
        // for the exact condition.
        ApplyDefaultCatalog(ref catalog, ref schema);

        if (connection != null) {
            rowset = new ColumnsRowset(this.Connection().GetConnectionSettings(), odbcVersion, metadataId);
            rowset.SetConnection(this.Connection().GetProviderConnection());
            rowset.DefineColumns();
            try {
                // Bit 1 of each support mask decides whether catalog and schema filters apply;
                // unsupported parts are set to null so they do not restrict the query.
                catalogSupported = (this.Connection().GetCatalogSupport() & 1) > 0;
                schemaSupported = (this.Connection().GetSchemaSupport() & 1) > 0;
                nativeTypes = this.Connection().GetProviderConnection().GetBoolValue("SupportNativeDataType", false);
                maxColumnNameLength = this.Connection().GetMaxColumnNameLength();
                catalog = catalogSupported ? catalog : null;
                schema = schemaSupported ? schema : null;
                tables = new ResultList<string>();

                // With no table name, every table matching catalog and schema is collected first
                // so the loop below queries each one.
                if (string.IsNullOrEmpty(table))
                {
                    tableResults = QueryTables(catalog, schema, string.Empty, null);
                    while (tableResults.MoveNext())
                    {
                        // Index 2 is TABLE_NAME in the column list QueryTables selects.
                        tables.Add(tableResults.GetValue(2));
                    }
                }
                else
                {
                    tables.Add(table);
                }

                for (int i = 0; i < tables.GetCount(); i++)
                {
                    columnResults = QueryColumns(catalog, schema, tables.GetAt(i), column);
                    columnInfo = new ColumnInfoCollection(columnResults.GetColumns());
                    typeInfo = new SqlTypeInfo();

                    while (columnResults.MoveNext())
                    {
                        name = (string)columnResults.GetValue(columnInfo.FindOrdinal("ColumnName", null));

                        // A maximum of 0 or less turns the length check off; a null name is never
                        // skipped.
                        if ((maxColumnNameLength > 0) && (name != null) && (name.Length > maxColumnNameLength))
                        {
                            message = string.Format("SQLColumns The length of column name '{0}' is greater than {1}. Skipping column. Set SqlMaxColumnNameLen to a higher value to include the column.", name, maxColumnNameLength);

                            if (Tracer() != null)
                            {
                                Tracer().Log(OdbcLogger.Info, "Warning", message);
                            }

                            continue;
                        }

                        rowset.AddColumnRow(columnResults, catalog, schema, table, catalogSupported, schemaSupported, nativeTypes, columnInfo, typeInfo);
                    }
                }

            } catch (Exception ex) {
                if (Tracer() != null)
                {
                    Tracer().Log(OdbcLogger.Info, null, "GetColumns is failed. Error:{0}.", ex.Message);
                }
                error = ReturnCodes.GeneralError;
            }

            // Runs even after a caught failure, so the caller receives whatever rows were added
            // together with a general error.
            resultSet = rowset.Execute(this.Connection().GetProviderConnection());
            this.DescribeColumns(resultSet.GetColumns());
        } else {
            error = ReturnCodes.ConnectionMissing;
        }

        return this.Complete(error);
    }

    /// <summary>
    /// Reports name, SQL type, size, decimal digits and nullability for one column. With a result
    /// the record comes from implRowDesc; before execution a temporary record is filled from the
    /// prepared description. Each output pointer may be null and is then skipped.
    /// </summary>
    public int DescribeCol(ushort columnNumber, IntPtr columnName, short bufferLength, IntPtr nameLength, IntPtr dataType, IntPtr columnSize, IntPtr decimalDigits, IntPtr nullable, int codePage)
    {
        OdbcErrorInfo error;
        ColumnDescriptor record;
        ConnectionSettings5[] columns;
        ConnectionSettings5 column;
        OdbcErrorInfo truncation;
        string name;
        int fullLength, fittedLength;
        StringBuilder details;

        if (Tracer() != null) {
            Tracer().Log(OdbcLogger.Unconditional, "SQLDescribeCol", "columnNumber: {0}, columnName: {1}, bufferLength: {2}, nameLength: {3}, dataType: {4}, columnSize: {5}, decimalDigits: {6}, nullable: {7}, codepage: {8}", columnNumber, columnName, bufferLength, nameLength, dataType, columnSize, decimalDigits, nullable, codePage);
        }

        base.ClearDiagnostics();

        error = null;
        record = null;

        // With neither an executed result nor a prepared description there is nothing to describe.
        if (resultSet == null && preparedDescriptors == null) {
            error = ReturnCodes.NoResultDescription;
        } else {
            if (resultSet != null) {
                // The lookup does not create records; an unknown column leaves record null and
                // produces invalid descriptor index below.
                record = implRowDesc.GetRecord(columnNumber, false);
            } else if (preparedDescriptors != null) {
                columns = preparedDescriptors.GetSettings();
                column = ((columns != null) && (columnNumber > 0) && (columnNumber <= columns.Length)) ? columns[columnNumber - 1] : null;

                if (column != null) {
                    record = new ColumnDescriptor(null, columnNumber);
                    FillDescriptor(record, column);
                }
            }

            if (record != null) {
                truncation = null;
                // Pattern holds the column label that FillDescriptor stored.
                name = record.Pattern;
                fullLength = (record.Pattern == null) ? 0 : record.Pattern.Length;

                if (columnName != IntPtr.Zero) {
                    // FitString trims the name to bufferLength in this code page and returns a
                    // separate truncation marker; WriteString then receives the fitted length.
                    truncation = FitString(ref name, (int)bufferLength, codePage, out fittedLength);
                    error = HandleOps.WriteString(name, columnName, fittedLength, nameLength, typeof(short), false, codePage);
                }

                // The full label length is written last, replacing any length WriteString stored,
                // so the caller sees the untruncated size.
                if (nameLength != IntPtr.Zero) {
                    HandleOps.WriteShort((short)fullLength, nameLength, 0);
                }

                if ((dataType != IntPtr.Zero) && ((error = HandleOps.WriteShort(record.ColumnType, dataType)) != null)) {
                    return this.Complete(error);
                }

                if ((columnSize != IntPtr.Zero) && ((error = HandleOps.WriteInteger((int)record.Size, columnSize, 0)) != null)) {
                    return this.Complete(error);
                }

                if ((decimalDigits != IntPtr.Zero) && ((error = HandleOps.WriteShort(record.Format, decimalDigits)) != null)) {
                    return this.Complete(error);
                }

                if ((nullable != IntPtr.Zero) && ((error = HandleOps.WriteShort(record.Kind, nullable)) != null)) {
                    return this.Complete(error);
                }

                // Truncation from either WriteString or FitString returns a warning, which skips
                // the detailed trace below.
                if (!((object)error != (object)ReturnCodes.Truncated && truncation == null)) {
                    return this.Complete(ReturnCodes.AsWarning(ReturnCodes.Truncated));
                }

                // Detailed trace text is only built when the connection verbosity is Info or
                // higher, as set up in Initialize.
                if (!lowVerbosity) {
                    details = new StringBuilder();
                    details.Append(string.Format("columnName: {0}, ", record.Pattern));
                    details.Append(string.Format("dataType: {0}, ", record.ColumnType));
                    details.Append(string.Format("columnSize: {0}, ", record.Size));
                    details.Append(string.Format("decimalDigits: {0}, ", record.Format));
                    details.Append(string.Format("nullable: {0}, ", record.Kind));

                    if (Tracer() != null) {
                        Tracer().Log(OdbcLogger.Debug, null, details.ToString());
                    }
                }

            } else {
                error = ReturnCodes.InvalidDescriptorIndex;
            }
        }

        return this.Complete(error);
    }

    /// <summary>
    /// Describes one parameter of a prepared statement from the prepared description. Without a
    /// matching entry it still reports a default: a character type chosen by the statement code
    /// page, size 2000 and scale 0. Exceptions anywhere are traced and swallowed, so the call
    /// completes without error unless a write fails.
    /// </summary>
    public int DescribeParam(ushort parameterNumber, IntPtr sqlTypePtr, IntPtr parameterSizePtr, IntPtr scalePtr, IntPtr nullablePtr) {
        ConnectionSettings5 parameter;
        ConnectionSettings5[] parameters;
        short sqlType;
        int size;
        short scale;
        OdbcErrorInfo error;

        if (Tracer() != null) {
            Tracer().Log(OdbcLogger.Unconditional, "SQLDescribeParam", "ipar: {0}, pfSqlType: {1}, pcbParamDef: {2}, pibScale: {3}, pfNullable: {4}", parameterNumber, sqlTypePtr, parameterSizePtr, scalePtr, nullablePtr);
        }

        base.ClearDiagnostics();

        if (preparedDescriptors == null) {
            return this.Complete(ReturnCodes.NoPreparedStatement);
        }

        try {
            parameter = null;
            parameters = preparedDescriptors.GetSettings();

            if ((parameters != null) && (parameters.Length > 0)) {
                if ((parameterNumber > 0) && (parameterNumber <= parameters.Length)) {
                    parameter = parameters[parameterNumber - 1];
                }
            }

            if (Tracer() != null) {
                Tracer().Log(OdbcLogger.Debug, "Info", "columnName: {0}", (parameter == null) ? null : parameter.GetPassword());
            }

            // The default SQL type is -8 when the statement code page is Unicode and 1 otherwise.
            sqlType = ZenraRa.OdbcEncoding.IsUnicode(statementCodePage) ? (short)(-8) : (short)1;
            size = 2000;
            scale = 0;

            if (parameter != null) {
                // GetPort supplies the provider type, the same value FillDescriptor maps to an SQL
                // type.
                sqlType = (short)TypeConversions.ToSqlType(parameter.GetPort(), odbcVersion, ZenraRa.OdbcEncoding.IsUnicode(statementCodePage), this.Connection().GetConnectionSettings().UseUnicodeTypes());

                try {
                    // The first group takes size from GetRetryDelay, the second also takes scale
                    // from GetPoolSize, and all other types take size from GetRetryCount; the
                    // trace below labels these precision, scale and column size.
                    switch (sqlType) {
                        case -6:
                        case -5:
                        case 4:
                        case 5:
                            size = Convert.ToInt32(parameter.GetRetryDelay());
                            break;

                        case 3:
                        case 7:
                        case 8:
                            size = Convert.ToInt32(parameter.GetRetryDelay());
                            scale = Convert.ToInt16(parameter.GetPoolSize());
                            break;

                        default:
                            size = Convert.ToInt32(parameter.GetRetryCount());
                            break;
                    }
                } catch (Exception) {
                    if (Tracer() != null) {
                        Tracer().Log(OdbcLogger.Info, "Error", "NumericPrecision: {0}, NumericScale: {1}, ColumnSize: {2}", parameter.GetRetryDelay(), parameter.GetPoolSize(), parameter.GetRetryCount());
                    }
                }
            }

            if (Tracer() != null) {
                Tracer().Log(OdbcLogger.Debug, "Info", "sqlType: {0}, size: {1}, scale: {2}", sqlType, size, scale);
            }

            if ((error = HandleOps.WriteShort(sqlType, sqlTypePtr, 0)) != null) {
                return this.Complete(error);
            }

            if ((error = HandleOps.WriteInteger(size, parameterSizePtr, 0)) != null) {
                return this.Complete(error);
            }

            if ((error = HandleOps.WriteShort(scale, scalePtr, 0)) != null) {
                return this.Complete(error);
            }
        } catch (Exception ex) {
            if (Tracer() != null) {
                Tracer().Log(OdbcLogger.Info, "Error:", ex.Message);
            }
        }

        return this.Complete(null);
    }

    /// <summary>
    /// With cursorType 0 only fetch type 1 is accepted; the row count and row status pointers go to
    /// FetchRows, which writes the processed count and one two-byte status per row into them.
    /// </summary>
    public unsafe int ExtendedFetch(ushort fetchType, long row, IntPtr rowCountPtr, IntPtr rowStatusArray) {
        if (Tracer() != null) {
            Tracer().Log(OdbcLogger.Unconditional, "SQLExtendedFetch", "fFetchType: {0}, irow: {1}, pcrow: {2}, rgfRowStatus: {3}", fetchType, row, rowCountPtr, rowStatusArray);
        }

        base.ClearDiagnostics();

        if ((cursorType == 0) && (fetchType != 1)) {
            return this.Complete(ReturnCodes.FetchTypeOutOfRange);
        }

        return FetchRows((byte*)rowCountPtr.ToPointer(), (byte*)rowStatusArray.ToPointer());
    }

    /// <summary>
    /// Builds the foreign-key result. Keys are read only when the provider option
    /// enableforeignkeydetection is on; otherwise the result has its columns but no rows. With both
    /// tables named, the foreign table's imported keys are read and filtered to the primary table;
    /// with one name, exported keys of the primary table or imported keys of the foreign table are
    /// read.
    /// </summary>
    public int ForeignKeys(IntPtr pkCatalogName, short pkCatalogLength, IntPtr pkSchemaName, short pkSchemaLength, IntPtr pkTableName, short pkTableLength, IntPtr fkCatalogName, short fkCatalogLength, IntPtr fkSchemaName, short fkSchemaLength, IntPtr fkTableName, short fkTableLength, int codePage) {
        OdbcErrorInfo error;
        string pkCatalog, fkCatalog, pkSchema, fkSchema, pkTable, fkTable;
        bool catalogSupported, schemaSupported;
        ForeignKeysRowset rowset;
        ResultSet keys;
        bool filterByPrimaryTable;
        string catalog, schema, table, column, primaryKeyName, foreignKeyName, refCatalog, refSchema, refTable, refColumn;
        short keySequence;
        TypeMappingList row;

        if (Tracer() != null) {
            Tracer().Log(OdbcLogger.Unconditional, "SQLForeignKeys", "szPkCatalogName: {0}, cbPkCatalogName: {1}, szPkSchemaName: {2}, cbPkSchemaName: {3}, szPkTableName: {4}, cbPkTableName: {5}, szFkCatalogName: {6}, cbFkCatalogName: {7}, szFkSchemaName: {8}, cbFkSchemaName: {9}, szFkTableName: {10}, cbFkTableName: {11}, codepage{12}", pkCatalogName, pkCatalogLength, pkSchemaName, pkSchemaLength, pkTableName, pkTableLength, fkCatalogName, fkCatalogLength, fkSchemaName, fkSchemaLength, fkTableName, fkTableLength, codePage);
        }

        base.ClearDiagnostics();

        error = null;
        this.ResetStatement();
        pkCatalog = null;
        fkCatalog = null;
        pkSchema = null;
        fkSchema = null;
        pkTable = null;
        fkTable = null;

        if ((pkCatalogName != IntPtr.Zero) && ((error = HandleOps.ReadString(pkCatalogName, pkCatalogLength, out pkCatalog, codePage)) != null)) {
            return this.Complete(error);
        }

        if ((fkCatalogName != IntPtr.Zero) && ((error = HandleOps.ReadString(fkCatalogName, fkCatalogLength, out fkCatalog, codePage)) != null)) {
            return this.Complete(error);
        }

        if ((pkSchemaName != IntPtr.Zero) && ((error = HandleOps.ReadString(pkSchemaName, pkSchemaLength, out pkSchema, codePage)) != null)) {
            return this.Complete(error);
        }

        if ((fkSchemaName != IntPtr.Zero) && ((error = HandleOps.ReadString(fkSchemaName, fkSchemaLength, out fkSchema, codePage)) != null)) {
            return this.Complete(error);
        }

        if ((pkTableName != IntPtr.Zero) && ((error = HandleOps.ReadString(pkTableName, pkTableLength, out pkTable, codePage)) != null)) {
            return this.Complete(error);
        }

        if ((fkTableName != IntPtr.Zero) && ((error = HandleOps.ReadString(fkTableName, fkTableLength, out fkTable, codePage)) != null)) {
            return this.Complete(error);
        }

        if (Tracer() != null) {
            Tracer().Log(OdbcLogger.Debug, null, "szPkCatalogName: {0}", pkCatalogName, pkCatalogLength, codePage);
        }

        if (Tracer() != null) {
            Tracer().Log(OdbcLogger.Debug, null, "szPkSchemaName: {0}", pkSchemaName, pkSchemaLength, codePage);
        }

        if (Tracer() != null) {
            Tracer().Log(OdbcLogger.Debug, null, "szPkTableName: {0}", pkTableName, pkTableLength, codePage);
        }

        if (Tracer() != null) {
            Tracer().Log(OdbcLogger.Debug, null, "szFkCatalogName: {0}", fkCatalogName, fkCatalogLength, codePage);
        }

        if (Tracer() != null) {
            Tracer().Log(OdbcLogger.Debug, null, "szFkSchemaName: {0}", fkSchemaName, fkSchemaLength, codePage);
        }

        if (Tracer() != null) {
            Tracer().Log(OdbcLogger.Debug, null, "szFkTableName: {0}", fkTableName, fkTableLength, codePage);
        }

        if (Tracer() != null) {
            Tracer().Log(OdbcLogger.Debug, null, "PkCatalogName: {0}, PkSchemaName: {1}, PkTableName: {2}, FkCatalogName: {3}, FkSchemaName: {4}, FkTableName: {5}", pkCatalog, pkSchema, pkTable, fkCatalog, fkSchema, fkTable);
        }

        // Checked only after every name is read, so a bad name pointer is reported ahead of a
        // closed connection.
        if (this.Connection().ReadIsOpen() == false) {
            return this.Complete(ReturnCodes.ConnectionClosed);
        }

        catalogSupported = (this.Connection().GetCatalogSupport() & 1) > 0;
        schemaSupported = (this.Connection().GetSchemaSupport() & 1) > 0;
        pkCatalog = catalogSupported ? pkCatalog : null;
        fkCatalog = catalogSupported ? fkCatalog : null;
        pkSchema = schemaSupported ? pkSchema : null;
        fkSchema = schemaSupported ? fkSchema : null;

        rowset = new ForeignKeysRowset();
        rowset.SetConnection(this.Connection().GetProviderConnection());
        rowset.DefineColumns();

        keys = null;
        filterByPrimaryTable = false;

        if (this.Connection().GetProviderConnection().GetBoolValue("enableforeignkeydetection", false)) {
            try {
                // Direction 1 filters on the table's own names with imported keys; 2 filters on
                // referenced names with exported keys (see QueryForeignKeys).
                if (!StringUtil.IsNullOrEmpty(fkTable) && !StringUtil.IsNullOrEmpty(pkTable)) {
                    filterByPrimaryTable = true;
                    keys = QueryForeignKeys(fkCatalog, fkSchema, fkTable, 1);
                } else if (!StringUtil.IsNullOrEmpty(pkTable)) {
                    keys = QueryForeignKeys(pkCatalog, pkSchema, pkTable, 2);
                } else if (!StringUtil.IsNullOrEmpty(fkTable)) {
                    keys = QueryForeignKeys(fkCatalog, fkSchema, fkTable, 1);
                }
            } catch (Exception ex) {
                return this.Complete(ReturnCodes.GeneralError.WithMessage(ex.Message));
            }
        }

        if (keys != null) {
            while (keys.MoveNext()) {
                catalog = (string)keys.GetTypedValue(0, 16);
                schema = (string)keys.GetTypedValue(1, 16);
                table = (string)keys.GetTypedValue(2, 16);
                column = (string)keys.GetTypedValue(3, 16);
                primaryKeyName = (string)keys.GetTypedValue(4, 16);
                foreignKeyName = (string)keys.GetTypedValue(5, 16);
                refCatalog = (string)keys.GetTypedValue(6, 16);
                refSchema = (string)keys.GetTypedValue(7, 16);
                refTable = (string)keys.GetTypedValue(8, 16);
                refColumn = (string)keys.GetTypedValue(9, 16);
                keySequence = (short)keys.GetTypedValue(10, 10);

                if (filterByPrimaryTable) {
                    // The referenced table must match ignoring case; schema and catalog are
                    // compared only when supported and given.
                    bool matches = StringUtil.EqualsIgnoreCase(refTable, pkTable)
                        && (!schemaSupported || StringUtil.IsNullOrEmpty(pkSchema) || StringUtil.EqualsIgnoreCase(refSchema, pkSchema))
                        && (!catalogSupported || StringUtil.IsNullOrEmpty(pkCatalog) || StringUtil.EqualsIgnoreCase(refCatalog, pkCatalog));

                    if (!matches) {
                        continue;
                    }
                }

                // Row order puts the referenced side first, then the referencing side, then the
                // key sequence, two nulls, the foreign key name, the primary key name and a final
                // null.
                row = new TypeMappingList();
                row.Add(refCatalog);
                row.Add(refSchema);
                row.Add(refTable);
                row.Add(refColumn);
                row.Add(catalog);
                row.Add(schema);
                row.Add(table);
                row.Add(column);
                row.Add(keySequence);
                row.Add(null);
                row.Add(null);
                row.Add(foreignKeyName);
                row.Add(primaryKeyName);
                row.Add(null);
                rowset.AddRow(row);
            }
        }

        resultSet = rowset.Execute(this.Connection().GetProviderConnection());
        this.DescribeColumns(resultSet.GetColumns());
        return this.Complete(error);
    }

    /// <summary>
    /// Releases the result and both statements through ReleaseResources; the trace records the
    /// statement handle type.
    /// </summary>
    public int FreeHandle() {
        if (Tracer() != null) {
            Tracer().Log(OdbcLogger.Unconditional, "SQLFreeHandle", "handleType: SQL_HANDLE_STMT(3)");
        }

        return ReleaseResources();
    }

    /// <summary>
    /// Option 0 resets the statement, 2 clears row bindings, 3 is accepted with no effect, and 1
    /// releases everything and returns that result directly; any other option is rejected as an
    /// invalid attribute.
    /// </summary>
    public int FreeStmt(ushort option) {
        OdbcErrorInfo error;

        if (Tracer() != null) {
            Tracer().Log(OdbcLogger.Unconditional, "SQLFreeStmt", "option: {0}", option);
        }

        base.ClearDiagnostics();
        error = null;

        switch (option) {
            case 0:
                this.ResetStatement();
                break;

            case 2:
                appRowDesc.Clear();
                break;

            case 3:
                break;

            case 1:
                return ReleaseResources();

            default:
                error = ReturnCodes.InvalidAttribute;
                break;
        }

        return this.Complete(error);
    }

    /// <summary>
    /// Fetches the next rowset into the bound buffers with no extra row-count or status outputs
    /// beyond those set as attributes.
    /// </summary>
    public unsafe int Fetch() {
        if (Tracer() != null) {
            Tracer().Log(OdbcLogger.Unconditional, "SQLFetch", "");
        }

        base.ClearDiagnostics();
        return FetchRows(null, null);
    }

    /// <summary>
    /// Only orientation 1 is allowed with cursorType 0; any accepted call fetches forward through
    /// FetchRows exactly like Fetch.
    /// </summary>
    public unsafe int FetchScroll(short fetchOrientation, long fetchOffset) {
        if (Tracer() != null) {
            Tracer().Log(OdbcLogger.Unconditional, "SQLFetchScroll", "fetchOrientation: {0}, fetchOffset: {1}", fetchOrientation, fetchOffset);
        }

        base.ClearDiagnostics();

        if ((cursorType == 0) && (fetchOrientation != 1)) {
            return this.Complete(ReturnCodes.FetchTypeOutOfRange);
        }

        return FetchRows(null, null);
    }

    /// <summary>
    /// Returns the cursor name, generating one from the connection on first request so later calls
    /// return the same name. As in DescribeCol, the full length is written and a truncation warning
    /// is returned when the buffer is too short.
    /// </summary>
    public int GetCursorName(IntPtr cursorNamePtr, short bufferLength, IntPtr nameLength, int codePage) {
        OdbcErrorInfo error;
        string name;
        int fullLength, fittedLength;
        OdbcErrorInfo truncation;

        if (Tracer() != null) {
            Tracer().Log(OdbcLogger.Unconditional, "SQLGetCursorName", "cursorName: {0}, bufferLength: {1}, nameLength: {2}, codepage: {3}", cursorNamePtr, bufferLength, nameLength, codePage);
        }

        base.ClearDiagnostics();

        // An empty name counts as unset, so an empty name from SetCursorName is replaced here.
        if (string.IsNullOrEmpty(cursorName)) {
            cursorName = this.Connection().NextCursorName();
        }

        name = cursorName;
        fullLength = cursorName.Length;
        truncation = FitString(ref name, (int)bufferLength, codePage, out fittedLength);

        if (Tracer() != null) {
            Tracer().Log(OdbcLogger.Unconditional, null, "cursorName: {0}", cursorName);
        }

        error = HandleOps.WriteString(name, cursorNamePtr, fittedLength, nameLength, typeof(short), false, codePage);

        if (nameLength != IntPtr.Zero) {
            HandleOps.WriteShort((short)fullLength, nameLength, 0);
        }

        if (!((object)error != (object)ReturnCodes.Truncated && truncation == null)) {
            return this.Complete(ReturnCodes.AsWarning(ReturnCodes.Truncated));
        }

        return this.Complete(error);
    }

    /// <summary>
    /// Reads one column of the current row in parts. The first call asks the binder to convert the
    /// value into the target; any part that does not fit stays in the column's ByteCursor buffer.
    /// Later calls copy from that buffer at Position, and once it is used up the next call returns
    /// no data. Each call reports the remaining total and a truncation warning while bytes remain.
    /// </summary>
    public unsafe int GetData(ushort columnNumber, short targetType, IntPtr targetValue, long bufferLength, IntPtr lengthOrIndicator, int codePage) {
        StringBuilder log;
        ByteCursor cursor;
        OutputBinder binder;
        OdbcErrorInfo error;
        byte* target;
        int read, totalLength;

        // Memory dumps and per-call trace text are built only at higher verbosity; log stays null
        // otherwise.
        if (lowVerbosity) {
            log = null;
        } else {
            log = new StringBuilder();

            if (Tracer() != null) {
                Tracer().Log(OdbcLogger.Unconditional, "SQLGetData", "columnNumber: {0}, targetType: {1}, targetValue: {2}, bufferLength: {3}, strLen_or_Ind: {4}, codepage: {5}", columnNumber, targetType, targetValue, bufferLength, lengthOrIndicator, codePage);
            }
        }

        base.ClearDiagnostics();

        if (columnNumber <= 0) {
            return this.Complete(ReturnCodes.InvalidDescriptorIndex);
        }

        if (resultSet == null) {
            return this.Complete(ReturnCodes.InvalidCursorState);
        }

        // The cursor for a column survives across GetData calls on the same row; FetchRows empties
        // its buffer at the next fetch.
        cursor = ((IColumnCache)this).GetColumnCursor(columnNumber);

        if (cursor == null) {
            return this.Complete(ReturnCodes.InvalidDescriptorIndex);
        }

        // 99 means the column's default C type, which GetColumnCursor derived from the SQL type.
        if (targetType == 99) {
            targetType = cursor.Variant;
        }

        binder = this.GetOutputBinder(odbcVersion, maxLength, formatProvider);
        binder.SetOutputBuilder(log);
        // The binder is shared with FetchRows, which sets a bind offset and row stride; both are
        // reset so this single-value read starts at the target itself.
        binder.SetCharOffset(0ul);
        binder.SetLengthLimit(0ul);

        error = null;
        target = (byte*)targetValue.ToPointer();
        read = 0;
        totalLength = 0;

        // A null buffer means the column has not been read for the current row yet.
        if (cursor.Buffer == null) {
            read = binder.ReadColumn(resultSet, cursor, (int)targetType, 0, target, bufferLength, appRowDesc.GetRecord(columnNumber, false), implRowDesc.GetRecord(columnNumber, false));

            // If everything fit, the cursor gets the empty buffer so the next call returns no
            // data; otherwise the leftover bytes start at position 0 and the total is what was
            // read plus what remains. Example: read 40 with 60 bytes held back reports 100.
            if (cursor.Buffer == null) {
                cursor.Buffer = ByteCursor.EmptyBuffer;
                totalLength = read;
            } else {
                cursor.Position = 0;
                totalLength = read + cursor.Buffer.Length;
            }
        } else {
            // HasData means bytes remain past Position; the copy advances Position by the amount
            // read and reports what remained before this call.
            if (cursor.HasData()) {
                totalLength = cursor.Buffer.Length - cursor.Position;

                fixed (byte* data = cursor.Buffer) {
                    read = binder.GetData(data + cursor.Position, totalLength, (int)targetType, target, bufferLength);
                    cursor.Position += read;
                }
            } else {
                // The empty buffer marks the column as consumed, so this and later calls for the
                // row return no data.
                cursor.Buffer = ByteCursor.EmptyBuffer;
                error = ReturnCodes.NoData;
            }
        }

        // NoTotalValue from the binder signals a failed conversion whose details come from
        // GetStatus.
        if (error == null && read == OutputBinder.NoTotalValue) {
            error = binder.GetStatus();

            if (log != null) {
                log.Append("Internal Error:").Append(error.GetMessage());
            }
        }

        if (error == null) {
            if (lengthOrIndicator == IntPtr.Zero) {
                // Without an indicator pointer a null value, reported as -1, cannot be expressed
                // and becomes an error.
                if (read == -1) {
                    error = ReturnCodes.IndicatorRequired;
                }
            } else {
                try {
                    // A write fault through the caller's indicator pointer is caught and reported
                    // as a memory error.
                    HandleOps.WriteInt(totalLength, (byte*)lengthOrIndicator.ToPointer(), 0);
                } catch {
                    error = ReturnCodes.MemoryError.WithMessage("The memory of strLen_or_Ind can't be written");
                }
            }
        }

        // Bytes still buffered after this part make the call return a truncation warning so the
        // caller calls again for the rest.
        if (error == null && cursor.HasData()) {
            error = ReturnCodes.AsWarning(ReturnCodes.Truncated);

            if (log != null) {
                log.Append(string.Format("Continue: 01004, columnNumber: {0}, ", columnNumber));
            }
        }

        if (log != null) {
            log.Append(string.Format("Memory(targetValue): {0}, ", OdbcHandleBase.DumpMemory(targetValue, (int)bufferLength)));
            log.Append(string.Format("Memory(strLen_or_Ind): {0}, ", OdbcHandleBase.DumpMemory(lengthOrIndicator, IntPtr.Size)));

            if (Tracer() != null) {
                Tracer().Log(OdbcLogger.Debug, null, log.ToString());
            }
        }

        return this.Complete(error);
    }

    /// <summary>
    /// Maps each supported attribute number to a stored field, a descriptor handle or a descriptor
    /// property, tagged as integer or pointer, and writes it with WriteInfoValue. Unknown
    /// attributes fail with invalid attribute before anything is written.
    /// </summary>
    public int GetStmtAttr(int attribute, IntPtr value, int bufferLength, IntPtr stringLength, int codePage) {
        OdbcErrorInfo error;
        InfoValue info;

        if (Tracer() != null) {
            Tracer().Log(OdbcLogger.Unconditional, "SQLGetStmtAttr", "attribute: {0}, value: {1}, bufferLength: {2}, stringLength: {3}, codepage: {4}", attribute, value, bufferLength, stringLength, codePage);
        }

        base.ClearDiagnostics();
        error = null;
        info = null;

        switch (attribute) {
            case 10011:
                // Descriptor attributes return the handle of whichever descriptor currently fills
                // the slot, which may be one assigned through SetStmtAttr.
                info = new InfoValue(attribute, InfoValueKind.Pointer, ((OdbcHandleBase)appParamDesc).GetHandle());
                break;
            case 10010:
                info = new InfoValue(attribute, InfoValueKind.Pointer, ((OdbcHandleBase)appRowDesc).GetHandle());
                break;
            case 4:
                info = new InfoValue(attribute, InfoValueKind.Integer, asyncEnable);
                break;
            case 7:
                info = new InfoValue(attribute, InfoValueKind.Integer, concurrency);
                break;
            case -1:
                info = new InfoValue(attribute, InfoValueKind.Integer, cursorScrollable);
                break;
            case -2:
                info = new InfoValue(attribute, InfoValueKind.Integer, cursorSensitivity);
                break;
            case 6:
                info = new InfoValue(attribute, InfoValueKind.Integer, cursorType);
                break;
            case 15:
                info = new InfoValue(attribute, InfoValueKind.Integer, enableAutoIpd);
                break;
            case 16:
                info = new InfoValue(attribute, InfoValueKind.Pointer, fetchBookmarkPtr);
                break;
            case 10013:
                info = new InfoValue(attribute, InfoValueKind.Pointer, ((OdbcHandleBase)implParamDesc).GetHandle());
                break;
            case 10012:
                info = new InfoValue(attribute, InfoValueKind.Pointer, ((OdbcHandleBase)implRowDesc).GetHandle());
                break;
            case 8:
                info = new InfoValue(attribute, InfoValueKind.Integer, keysetSize);
                break;
            case 3:
                info = new InfoValue(attribute, InfoValueKind.Integer, maxLength);
                break;
            case 1:
                info = new InfoValue(attribute, InfoValueKind.Integer, maxRows);
                break;
            case 10014:
                info = new InfoValue(attribute, InfoValueKind.Integer, metadataId);
                break;
            case 2:
                info = new InfoValue(attribute, InfoValueKind.Integer, noScan);
                break;
            case 17:
                info = new InfoValue(attribute, InfoValueKind.Pointer, appParamDesc.GetBindOffsetPtr());
                break;
            case 18:
                info = new InfoValue(attribute, InfoValueKind.Integer, appParamDesc.GetBindType());
                break;
            case 19:
                info = new InfoValue(attribute, InfoValueKind.Pointer, appParamDesc.GetArrayStatusPtr());
                break;
            case 20:
                info = new InfoValue(attribute, InfoValueKind.Pointer, implParamDesc.GetArrayStatusPtr());
                break;
            case 21:
                info = new InfoValue(attribute, InfoValueKind.Pointer, implParamDesc.GetRowsProcessedPtr());
                break;
            case 22:
                info = new InfoValue(attribute, InfoValueKind.Integer, appParamDesc.GetArraySize());
                break;
            case 0:
                info = new InfoValue(attribute, InfoValueKind.Integer, queryTimeout);
                break;
            case 11:
                info = new InfoValue(attribute, InfoValueKind.Integer, retrieveData);
                break;
            case 27:
                info = new InfoValue(attribute, InfoValueKind.Integer, appRowDesc.GetArraySize());
                break;
            case 23:
                info = new InfoValue(attribute, InfoValueKind.Pointer, appRowDesc.GetBindOffsetPtr());
                break;
            case 5:
                info = new InfoValue(attribute, InfoValueKind.Integer, appRowDesc.GetBindType());
                break;
            case 14:
                info = new InfoValue(attribute, InfoValueKind.Integer, rowNumber);
                break;
            case 24:
                info = new InfoValue(attribute, InfoValueKind.Pointer, appRowDesc.GetArrayStatusPtr());
                break;
            case 25:
                info = new InfoValue(attribute, InfoValueKind.Pointer, implRowDesc.GetArrayStatusPtr());
                break;
            case 26:
                info = new InfoValue(attribute, InfoValueKind.Pointer, implRowDesc.GetRowsProcessedPtr());
                break;
            case 10:
                info = new InfoValue(attribute, InfoValueKind.Integer, simulateCursor);
                break;
            case 12:
                info = new InfoValue(attribute, InfoValueKind.Integer, useBookmarks);
                break;
            case 9:
                info = new InfoValue(attribute, InfoValueKind.Integer, rowsetSize);
                break;
            default:
                error = ReturnCodes.InvalidAttribute;
                break;
        }

        if (error != null) {
            return this.Complete(error);
        }

        if (Tracer() != null) {
            Tracer().Log(OdbcLogger.Debug, null, "Value:{0}", (info != null && info.GetValue() != null) ? info.GetValue().ToString() : "<NULL>");
        }

        if (info != null) {
            error = HandleOps.WriteInfoValue(info, value, (short)bufferLength, stringLength, typeof(int), codePage);
        }

        return this.Complete(error);
    }

    /// <summary>
    /// Produces the type-information result: when a column mapper with type info is configured its
    /// types are added, otherwise the rowset describes the requested type itself.
    /// </summary>
    public int GetTypeInfo(short dataType, int codePage) {
        TypeInfoRowset rowset;

        if (Tracer() != null) {
            Tracer().Log(OdbcLogger.Unconditional, "SQLGetTypeInfo", "dataType: {0}, codepage:{1}", dataType, codePage);
        }

        base.ClearDiagnostics();
        this.ResetStatement();
        rowset = new TypeInfoRowset(connection.GetConnectionSettings());
        rowset.SetConnection(this.Connection().GetProviderConnection());
        rowset.DefineColumns();

        if (columnMapper != null && columnMapper.GetTypeInfo() != null)
        {
            rowset.AddTypeRows(dataType, columnMapper.GetTypeInfo(), odbcVersion, this.Connection().GetConnectionSettings());
        }
        else
        {
            rowset.DescribeType(dataType);
        }

        resultSet = rowset.Execute(this.Connection().GetProviderConnection());
        // Set after the rowset runs because ResetStatement at the start had set it back to 0.
        statementCodePage = codePage;
        this.DescribeColumns(resultSet.GetColumns());

        return this.Complete(null);
    }

    /// <summary>
    /// Always returns 100 without touching the current result, so callers never advance to another
    /// result set.
    /// </summary>
    public int MoreResults() {
        if (Tracer() != null) {
            Tracer().Log(OdbcLogger.Unconditional, "SQLMoreResults", "");
        }

        base.ClearDiagnostics();

        if (Tracer() != null) {
            Tracer().Log(OdbcLogger.Debug, null, "SQL_NO_DATA");
        }

        return 100;
    }

    /// <summary>
    /// Takes the count from the executed result, else the prepared description, else the select
    /// list of the parsed statement, and reports 0 when none of these exist.
    /// </summary>
    public int NumResultCols(IntPtr columnCountPtr) {
        int columnCount;
        ConnectionSettings5[] columns;

        if (Tracer() != null) {
            Tracer().Log(OdbcLogger.Unconditional, "SQLNumResultCols", "columnCount: {0}", columnCountPtr);
        }

        base.ClearDiagnostics();
        columnCount = 0;

        if (resultSet != null) {
            columns = resultSet.GetColumns();
            columnCount = (columns == null) ? 0 : columns.Length;
        } else if (preparedDescriptors != null && preparedDescriptors.GetSettings() != null) {
            columnCount = preparedDescriptors.GetSettings().Length;
        } else if (parsedStatement != null && parsedStatement.AsSelect() != null) {
            columnCount = parsedStatement.AsSelect().GetColumns().Count;
        }

        if (Tracer() != null) {
            Tracer().Log(OdbcLogger.Debug, null, "columnCount: {0}", columnCount);
        }

        return this.Complete(HandleOps.WriteShort((short)columnCount, columnCountPtr));
    }

    /// <summary>
    /// Counts parameter markers in the parsed node; without a parsed statement or node the call is
    /// a sequence error.
    /// </summary>
    public int NumParams(IntPtr parameterCountPtr) {
        int parameterCount;

        if (Tracer() != null) {
            Tracer().Log(OdbcLogger.Unconditional, "SQLNumParams", "pcpar: {0}", parameterCountPtr);
        }

        base.ClearDiagnostics();

        if (parsedStatement == null || parsedStatement.GetNode() == null) {
            return this.Complete(ReturnCodes.SequenceError);
        }

        parameterCount = parsedStatement.GetNode().GetParameters().Count;

        if (Tracer() != null) {
            Tracer().Log(OdbcLogger.Debug, null, "pcpar: {0}", parameterCount);
        }

        return this.Complete(HandleOps.WriteShort((short)parameterCount, parameterCountPtr));
    }

    /// <summary>
    /// Drives data-at-execution. When no parameter is waiting it tries to execute; an error with
    /// native code 99 continues, any other result ends the call. If the waiting parameter still has
    /// no collected bytes, its bound value pointer is returned through valuePtr with NeedData so
    /// the caller knows what to send; otherwise the statement runs again.
    /// </summary>
    public int ParamData(IntPtr valuePtr) {
        OdbcErrorInfo error;
        int parameter;
        ColumnDescriptor appRecord, implRecord;

        if (Tracer() != null) {
            Tracer().Log(OdbcLogger.Unconditional, "SQLParamData", "value: {0}", valuePtr);
        }

        base.ClearDiagnostics();

        // A negative state means nothing is pending or PutData finished a parameter; the attempt
        // either completes or stops at the next parameter that still lacks data.
        if (dataAtExecParameter < 0) {
            dataAtExecParameter = -1;

            error = ExecutePrepared();

            if (error == null) {
                return this.Complete(error);
            }

            if (error.GetNativeError() != 99) {
                return this.Complete(error);
            }
        }

        parameter = dataAtExecParameter;
        error = null;
        appRecord = appParamDesc.GetRecord(parameter, true);
        implRecord = implParamDesc.GetRecord(parameter, true);

        // IsTransientError(row) is this class's test for a data-at-execution binding; ResultBuffer
        // stays null until PutData supplies bytes.
        if (appRecord.IsTransientError(dataAtExecRow) && (implRecord.ResultBuffer == null)) {
            if (appRecord.BufferPointer != IntPtr.Zero) {
                // The caller's own value pointer identifies which parameter the next PutData
                // should supply.
                error = HandleOps.WritePointer(appRecord.BufferPointer, valuePtr, 0);
            }

            if (error == null) {
                error = ReturnCodes.NeedData;
            }

            return this.Complete(error);
        }

        return this.Complete(ExecutePrepared());
    }

    /// <summary>
    /// Parses the text and describes its result columns ahead of execution, possibly creating a
    /// server-side prepared statement. A describe failure clears the description and becomes a
    /// syntax error carrying the exception message.
    /// </summary>
    public int Prepare(IntPtr statementText, int textLength, int codePage) {
        string text;
        OdbcErrorInfo error;

        if (Tracer() != null) {
            Tracer().Log(OdbcLogger.Unconditional, "SQLPrepare", "statementText: {0}, textLength: {1}, codepage: {2}", statementText, textLength, codePage);
        }

        base.ClearDiagnostics();
        this.ResetStatement();

        if ((error = HandleOps.ReadString(statementText, textLength, out text, codePage)) != null) {
            return this.Complete(error);
        }

        if (Tracer() != null) {
            Tracer().Log(OdbcLogger.Debug, "SQLPrepare", "statementText: {0}", text);
        }

        error = ParseStatement(text, codePage);

        if (error == null) {
            try {
                preparedDescriptors = this.DescribeStatement(parsedStatement);
            } catch (Exception ex) {
                preparedDescriptors = null;

                error = ReturnCodes.SyntaxError.WithMessage(ex.Message);

                // An exception that is not a DetailedException gets a new syntax error with its
                // own message, or the default message when its message is null.
                if ((ex is DetailedException) == false) {
                    error = new OdbcErrorInfo(ReturnCodes.SyntaxError.GetNativeError(), ReturnCodes.SyntaxError.GetSqlState(), (ex.Message == null) ? ReturnCodes.SyntaxError.GetMessage() : ex.Message);
                }
            }
        }

        return this.Complete(error);
    }

    /// <summary>
    /// Lists primary-key columns using exact catalog, schema and table names, not patterns;
    /// unsupported catalog and schema are nulled in both the filter and the output rows.
    /// </summary>
    public int PrimaryKeys(IntPtr catalogName, short catalogLength, IntPtr schemaName, short schemaLength, IntPtr tableName, short tableLength, int codePage) {
        string catalog, schema, table;
        OdbcErrorInfo error;
        PrimaryKeysRowset rowset;
        bool catalogSupported, schemaSupported;
        ResultSet keys;
        TypeMappingList row;

        if (Tracer() != null) {
            Tracer().Log(OdbcLogger.Unconditional, "SQLPrimaryKeys", "szCatalogName: {0}, cbCatalogName: {1}, szSchemaName: {2}, cbSchemaName: {3}, szTableName: {4}, cbTableName: {5}, codepage: {6}", catalogName, catalogLength, schemaName, schemaLength, tableName, tableLength, codePage);
        }

        base.ClearDiagnostics();
        this.ResetStatement();
        catalog = null;
        schema = null;
        table = null;
        error = null;

        if ((catalogName != IntPtr.Zero) && ((error = HandleOps.ReadString(catalogName, catalogLength, out catalog, codePage)) != null)) {
            return this.Complete(error);
        }

        if ((schemaName != IntPtr.Zero) && ((error = HandleOps.ReadString(schemaName, schemaLength, out schema, codePage)) != null)) {
            return this.Complete(error);
        }

        if ((tableName != IntPtr.Zero) && ((error = HandleOps.ReadString(tableName, tableLength, out table, codePage)) != null)) {
            return this.Complete(error);
        }

        if (this.Connection().ReadIsOpen() == false) {
            return this.Complete(ReturnCodes.ConnectionClosed);
        }

        if (Tracer() != null) {
            Tracer().Log(OdbcLogger.Debug, null, "szCatalogName: {0}", catalogName, catalogLength, codePage);
        }

        if (Tracer() != null) {
            Tracer().Log(OdbcLogger.Debug, null, "szSchemaName: {0}", schemaName, schemaLength, codePage);
        }

        if (Tracer() != null) {
            Tracer().Log(OdbcLogger.Debug, null, "szTableName: {0}", tableName, tableLength, codePage);
        }

        if (Tracer() != null) {
            Tracer().Log(OdbcLogger.Debug, null, "CatalogName: {0}, SchemaName: {1}, TableName: {2}", catalog, schema, table);
        }

        rowset = new PrimaryKeysRowset();
        rowset.SetConnection(this.Connection().GetProviderConnection());
        rowset.DefineColumns();

        catalogSupported = (this.Connection().GetCatalogSupport() & 1) > 0;
        schemaSupported = (this.Connection().GetSchemaSupport() & 1) > 0;
        catalog = catalogSupported ? catalog : null;
        schema = schemaSupported ? schema : null;

        try {
            // A failed query ends the call with a general error and no result set.
            keys = this.QueryPrimaryKeys(catalog, schema, table);
        } catch (Exception ex) {
            return this.Complete(ReturnCodes.GeneralError.WithMessage(StringUtil.DescribeException(ex)));
        }

        while (keys.MoveNext()) {
            string keyCatalog = (string)keys.GetTypedValue(0, 16);
            string keySchema = (string)keys.GetTypedValue(1, 16);
            string keyTable = (string)keys.GetTypedValue(2, 16);
            string keyColumn = (string)keys.GetTypedValue(3, 16);
            short keySequence = (short)keys.GetTypedValue(4, 10);
            string keyName = (string)keys.GetTypedValue(5, 16);

            row = new TypeMappingList();
            row.Add(catalogSupported ? keyCatalog : null);
            row.Add(schemaSupported ? keySchema : null);
            row.Add(keyTable);
            row.Add(keyColumn);
            row.Add(keySequence);
            row.Add(keyName);
            rowset.AddRow(row);
        }

        resultSet = rowset.Execute(connection.GetProviderConnection());
        this.DescribeColumns(resultSet.GetColumns());
        return this.Complete(error);
    }

    /// <summary>
    /// Lists procedures, gating catalog and schema on bit 2 of the support masks rather than bit 1;
    /// each row gets empty strings in its four middle columns and 1 in the last.
    /// </summary>
    public int Procedures(IntPtr catalogName, short catalogLength, IntPtr schemaName, short schemaLength, IntPtr procedureName, short procedureLength, int codePage) {
        OdbcErrorInfo error;
        string catalog, schema, procedure;
        ProceduresRowset rowset;
        bool catalogSupported, schemaSupported;
        ResultSet procedures;
        TypeMappingList row;

        if (Tracer() != null) {
            Tracer().Log(OdbcLogger.Unconditional, "SQLProcedures", "szCatalogName: {0}, cbCatalogName: {1}, szSchemaName: {2}, cbSchemaName: {3}, szProcName: {4}, cbProcName: {5}, codepage: {6}", catalogName, catalogLength, schemaName, schemaLength, procedureName, procedureLength, codePage);
        }

        base.ClearDiagnostics();
        this.ResetStatement();
        error = null;
        catalog = null;
        schema = null;

        if ((catalogName != IntPtr.Zero) && ((error = HandleOps.ReadString(catalogName, catalogLength, out catalog, codePage)) != null)) {
            return this.Complete(error);
        }

        if ((schemaName != IntPtr.Zero) && ((error = HandleOps.ReadString(schemaName, schemaLength, out schema, codePage)) != null)) {
            return this.Complete(error);
        }

        procedure = null;

        if ((procedureName != IntPtr.Zero)
                && ((error = HandleOps.ReadString(procedureName, procedureLength, out procedure, codePage)) != null)) {
            return this.Complete(error);
        }

        if (this.Connection().ReadIsOpen() == false) {
            return this.Complete(ReturnCodes.ConnectionClosed);
        }

        rowset = new ProceduresRowset();
        rowset.SetConnection(this.Connection().GetProviderConnection());
        rowset.DefineColumns();

        catalogSupported = (this.Connection().GetCatalogSupport() & 2) > 0;
        schemaSupported = (this.Connection().GetSchemaSupport() & 2) > 0;

        procedures = this.QueryProcedures(catalogSupported ? catalog : null, schemaSupported ? schema : null,
            procedure);

        while (procedures.MoveNext()) {
            row = new TypeMappingList();
            row.Add(catalogSupported ? procedures.GetValue(0) : null);
            row.Add(schemaSupported ? procedures.GetValue(1) : null);
            row.Add(procedures.GetValue(2));
            row.Add(string.Empty);
            row.Add(string.Empty);
            row.Add(string.Empty);
            row.Add(string.Empty);
            row.Add(1);
            rowset.AddRow(row);
        }

        resultSet = rowset.Execute(this.Connection().GetProviderConnection());
        this.DescribeColumns(resultSet.GetColumns());
        return this.Complete(error);
    }

    /// <summary>
    /// Lists procedure parameters from sys_procedureparameters, filtered by catalog, schema and
    /// procedure in the query and by parameter name in code with the @ prefix removed. Each row is
    /// rebuilt: direction is mapped, the SQL type is adjusted for the ODBC version and character
    /// settings, and the octet length is doubled when wide characters are on.
    /// </summary>
    public int ProcedureColumns(IntPtr catalogName, short catalogLength, IntPtr schemaName, short schemaLength, IntPtr procedureName, short procedureLength, IntPtr columnName, short columnLength, int codePage) {
        OdbcErrorInfo error;
        string catalog, schema, procedure, column;
        ConnectionContext context;
        ProcedureColumnsRowset rowset;
        string sql, catalogFilter, schemaFilter, procedureFilter;
        DataStatement command;
        ResultSet parameters;
        bool catalogSupported, schemaSupported, nativeTypes;
        string parameterName;
        TypeMappingList row;
        int direction, columnType, dataType;
        string nativeTypeName, typeName;
        int length;

        if (Tracer() != null) {
            Tracer().Log(OdbcLogger.Unconditional, "SQLProcedureColumns", "szCatalogName: {0}, cbCatalogName: {1}, szSchemaName: {2}, cbSchemaName: {3}, szProcName: {4}, cbProcName: {5}, szColumnName: {6}, cbColumnName: {7}, codepage: {8}", catalogName, catalogLength, schemaName, schemaLength, procedureName, procedureLength, columnName, columnLength, codePage);
        }

        base.ClearDiagnostics();
        this.ResetStatement();
        error = null;
        catalog = null;
        schema = null;
        procedure = null;
        column = null;

        if ((catalogName != IntPtr.Zero) && ((error = HandleOps.ReadString(catalogName, catalogLength, out catalog, codePage)) != null)) {
            return this.Complete(error);
        }

        if ((schemaName != IntPtr.Zero) && ((error = HandleOps.ReadString(schemaName, schemaLength, out schema, codePage)) != null)) {
            return this.Complete(error);
        }

        if ((procedureName != IntPtr.Zero) && ((error = HandleOps.ReadString(procedureName, procedureLength, out procedure, codePage)) != null)) {
            return this.Complete(error);
        }

        if ((columnName != IntPtr.Zero) && ((error = HandleOps.ReadString(columnName, columnLength, out column, codePage)) != null)) {
            return this.Complete(error);
        }

        if (this.Connection().ReadIsOpen() == false) {
            return this.Complete(ReturnCodes.ConnectionClosed);
        }

        context = connection.GetProviderConnection();
        rowset = new ProcedureColumnsRowset();
        rowset.SetConnection(context);
        rowset.DefineColumns();

        sql = "SELECT CatalogName AS PROCEDURE_CAT, SchemaName AS PROCEDURE_SCHEM, ProcedureName AS PROCEDURE_NAME, ColumnName AS COLUMN_NAME, Direction AS COLUMN_TYPE, " +
            "DataType AS DATA_TYPE, DataTypeName AS TYPE_NAME, NumericPrecision AS PRECISION, Length AS LENGTH, NumericScale AS SCALE, " +
            "10 AS RADIX, IsNullable AS NULLABLE, Description AS REMARKS, NULL AS COLUMN_DEF, NULL AS SQL_DATA_TYPE, NULL AS SQL_DATETIME_SUB, " +
            "NULL AS CHAR_OCTET_LENGTH, Ordinal AS ORDINAL_POSITION, CASE WHEN IsNullable = TRUE THEN 'YES' ELSE 'NO' END AS IS_NULLABLE " +
            "FROM sys_procedureparameters";

        if (StringUtil.IsNullOrEmpty(catalog)) {
            // An empty catalog takes the server name and an empty schema the database name before
            // the filters are built.
            catalog = context.GetServerName();
        }

        if (StringUtil.IsNullOrEmpty(schema)) {
            schema = context.GetDatabaseName();
        }

        // metadataId 1 treats names as identifiers; any other value normalizes them as search
        // patterns.
        catalogFilter = metadataId == 1 ? StringUtil.NormalizeIdentifier(catalog) : StringUtil.NormalizePattern(catalog);
        schemaFilter = metadataId == 1 ? StringUtil.NormalizeIdentifier(schema) : StringUtil.NormalizePattern(schema);
        procedureFilter = metadataId == 1 ? StringUtil.NormalizeIdentifier(procedure) : StringUtil.NormalizePattern(procedure);

        command = CommandFactory.CreateFiltered(context, sql, new string[] { "CatalogName", "SchemaName", "ProcedureName" }, new string[] { catalogFilter, schemaFilter, procedureFilter });
        parameters = command.Execute(command.GetParameters());
        catalogSupported = (this.Connection().GetCatalogSupport() & 2) > 0;
        schemaSupported = (this.Connection().GetSchemaSupport() & 2) > 0;
        nativeTypes = this.Connection().GetProviderConnection().GetBoolValue("SupportNativeDataType", false);

        while (parameters.MoveNext()) {
            parameterName = StripParameterPrefix((string)parameters.GetValue(3));

            // The column filter is applied here rather than in the query; a null filter matches
            // every parameter.
            if (this.MatchesName(column, parameterName, false) == false) {
                continue;
            }

            row = new TypeMappingList();
            row.Add(catalogSupported ? parameters.GetValue(0) : null);
            row.Add(schemaSupported ? parameters.GetValue(1) : null);
            row.Add(parameters.GetValue(2));
            row.Add(parameterName);

            direction = (int)parameters.GetValue(4);
            // Directions 1, 2 and 4 pass through unchanged and any other value becomes 0.
            switch (direction) {
                case 1:
                    columnType = 1;
                    break;

                case 4:
                    columnType = 4;
                    break;

                case 2:
                    columnType = 2;
                    break;

                default:
                    columnType = 0;
                    break;
            }

            row.Add(columnType);

            dataType = (int)parameters.GetValue(5);
            nativeTypeName = Convert.ToString(parameters.GetValue(6));
            typeName = null;
            // AdjustType rewrites dataType and fills typeName; when SupportNativeDataType is set,
            // the server's own type name is reported instead.
            TypeConversions.AdjustType(ref dataType, ref typeName, odbcVersion, connection.GetConnectionSettings().UseWideCharacters(), connection.GetConnectionSettings().UseUnicodeTypes());

            row.Add(dataType);
            row.Add(nativeTypes ? nativeTypeName : typeName);

            length = (int)parameters.GetValue(8);
            row.Add(length);

            // With wide characters on, the octet length is twice the length, so length 50 reports
            // 100.
            if (connection.GetConnectionSettings().UseWideCharacters()) {
                row.Add(length * 2);
            } else {
                row.Add(length);
            }

            row.Add(parameters.GetValue(9));
            row.Add(parameters.GetValue(10));
            row.Add(parameters.GetValue(11));
            row.Add(parameters.GetValue(12));
            row.Add(parameters.GetValue(13));
            // The adjusted SQL type is repeated here in place of the query's column 14.
            row.Add(dataType);
            row.Add(parameters.GetValue(15));
            row.Add(parameters.GetValue(16));
            row.Add(parameters.GetValue(17));
            row.Add(parameters.GetValue(18));
            rowset.AddRow(row);
        }

        resultSet = rowset.Execute(context);
        this.DescribeColumns(resultSet.GetColumns());

        return this.Complete(error);
    }

    /// <summary>
    /// Appends one chunk for the waiting parameter to its implementation record's ResultBuffer.
    /// When the collected bytes reach the expected amount, the state becomes -1 so the next
    /// ParamData executes; until then the state keeps the parameter. Example: a binding whose
    /// ComputeBufferSize is -150 expects -(-150 + 100) = 50 bytes.
    /// </summary>
    public int PutData(IntPtr data, long lengthOrIndicator) {
        int parameter;
        ColumnDescriptor implRecord, appRecord;
        int expected;

        if (Tracer() != null) {
            Tracer().Log(OdbcLogger.Unconditional, "SQLPutData", "data: {0}, strLen_or_Ind: {1}", data, lengthOrIndicator);
        }

        base.ClearDiagnostics();

        // -1 means no parameter is waiting, so PutData is out of sequence.
        if (dataAtExecParameter == -1) {
            return this.Complete(ReturnCodes.SequenceError);
        }

        // A cancel between PutData calls closes the results and reports the cancel error for this
        // ODBC version.
        if (cancelled) {
            this.CloseResults();
            return this.Complete(odbcVersion == 3 ? ReturnCodes.OperationCanceled : ReturnCodes.OperationCanceledV2);
        }

        // A positive state is the parameter number; a negative one is decoded from -p-100, so -103
        // gives parameter 3.
        parameter = dataAtExecParameter > 0 ? dataAtExecParameter : -dataAtExecParameter - 100;
        implRecord = implParamDesc.GetRecord(parameter, true);
        appRecord = appParamDesc.GetRecord(parameter, true);
        implRecord.ReadBuffer(data, (int)lengthOrIndicator);

        if (implRecord.ResultBuffer != null) {
            if (appRecord.GetHandle() != IntPtr.Zero) {
                expected = -(appRecord.ComputeBufferSize(dataAtExecRow) + 100);

                // An expected size of 0 stores the parameter as -p-100, which ParamData treats as
                // ready to execute.
                if (expected == 0) {
                    dataAtExecParameter = -parameter - 100;
                } else if (implRecord.ResultBuffer.Count >= expected) {
                    dataAtExecParameter = -1;
                }
            } else if (implRecord.ResultBuffer.Count >= implRecord.Size) {
                dataAtExecParameter = -1;
            }
        }

        return this.Complete(null);
    }

    /// <summary>
    /// Reports a count only when the parsed statement has an AsCase, AsWhere or AsFrom form, using
    /// the result's ColumnCount with negatives clamped to 0; other statements report -1.
    /// </summary>
    public int RowCount(IntPtr rowCountPtr) {
        int rows;

        if (Tracer() != null) {
            Tracer().Log(OdbcLogger.Unconditional, "SQLRowCount", "rowCount: {0}", rowCountPtr);
        }

        base.ClearDiagnostics();

        if ((parsedStatement != null) && ((parsedStatement.AsCase() != null) || (parsedStatement.AsWhere() != null) || (parsedStatement.AsFrom() != null))) {
            rows = (resultSet == null) ? 0 : resultSet.ColumnCount();
            rows = (rows > -1) ? rows : 0;
        } else {
            rows = -1;
        }

        if (Tracer() != null) {
            Tracer().Log(OdbcLogger.Debug, null, "rowCount: {0}", rows);
        }

        return this.Complete(HandleOps.WriteInteger(rows, rowCountPtr, 0));
    }

    /// <summary>
    /// Stores the name only when ReadString succeeds; on failure the previous name stays.
    /// </summary>
    public int SetCursorName(IntPtr cursorNamePtr, short nameLength, int codePage) {
        OdbcErrorInfo error;
        string name;

        if (Tracer() != null) {
            Tracer().Log(OdbcLogger.Unconditional, "SQLSetCursorName", "cursorName: {0}, nameLength: {1}, codepage: {2}", cursorNamePtr, nameLength, codePage);
        }

        base.ClearDiagnostics();
        name = null;

        if ((error = HandleOps.ReadString(cursorNamePtr, nameLength, out name, codePage)) == null) {
            cursorName = name;
        }

        return this.Complete(error);
    }

    /// <summary>
    /// Requires an executed result with its updatable wrapper and cursorType 0. Operation 1
    /// repositions and writes bound values back through PositionRow, 0 succeeds only for row 1, 2
    /// and 3 are invalid row operations, and anything else is not implemented.
    /// </summary>
    public int SetPos(ulong row, ushort operation, ushort lockType) {
        if (Tracer() != null) {
            Tracer().Log(OdbcLogger.Unconditional, "SQLSetPos", "irow: {0}, fOption: {1}, fLock: {2}", row, operation, lockType);
        }

        base.ClearDiagnostics();

        if ((resultSet == null) || (updatableResults == null)) {
            return this.Complete(ReturnCodes.InvalidCursorState);
        }

        if (cursorType != 0) {
            return this.Complete(ReturnCodes.NotImplemented);
        }

        switch ((short)operation) {
            case 1:
                return this.Complete(PositionRow(row, operation));

            case 0:
                if (row == 1) {
                    return this.Complete(null);
                }

                return this.Complete(ReturnCodes.InvalidRowOperation);

            case 2:
            case 3:
                return this.Complete(ReturnCodes.InvalidRowOperation);
        }

        return this.Complete(ReturnCodes.NotImplemented);
    }

    /// <summary>
    /// Moves backward from the wrapper's current row to the requested 1-based row, then applies the
    /// bound values. Only a one-row rowset and a nonzero row are allowed, and the target cannot lie
    /// ahead of the current row because only MovePrevious is used. Example: current index 4 and row
    /// 2 give target index 1, reached after three MovePrevious calls.
    /// </summary>
    private OdbcErrorInfo PositionRow(ulong row, ushort operation) {
        OdbcErrorInfo error = null;
        int current;

        if ((1 == appRowDesc.GetArraySize()) && (row != 0)) {
            current = updatableResults.GetCursor();

            if (current < 0) {
                error = ReturnCodes.InvalidCursorPosition;
            } else if ((int)row - 1 > current) {
                error = ReturnCodes.RowOutOfRange;
            } else {
                row--;

                while (current != (int)row) {
                    if (resultSet.MovePrevious()) {
                        current--;
                    } else {
                        error = ReturnCodes.InvalidCursorPosition;
                        break;
                    }
                }

                // The wrapper's cursor is set even when a step failed, so it records where the
                // result actually stopped.
                updatableResults.SetCursor(current);

                if (error == null) {
                    error = UpdateCurrentRow();
                }
            }
        } else {
            error = ReturnCodes.InvalidRowOperation;
        }

        return error;
    }

    /// <summary>
    /// Converts every bound column's buffer for the current row into a value, stores it in the
    /// updatable wrapper, then applies the change using the statement's schema. The first
    /// conversion or store failure stops the loop and is returned, and earlier columns' values stay
    /// in the wrapper.
    /// </summary>
    private OdbcErrorInfo UpdateCurrentRow() {
        OdbcErrorInfo error = null;
        int codePage;
        ulong bindOffset;
        OdbcErrorInfo readError;
        int columnIndex;
        object value;

        foreach (ColumnDescriptor record in appRowDesc.GetRecords()) {
            if (record == null) {
                continue;
            }

            codePage = 0;

            // C type -8 is converted with the wide encoding and 1 with the ANSI code page; every
            // other type passes 0.
            if (record.TypeCode == -8) {
                codePage = DriverEnvironment.WideEncoding;
            }

            if (record.TypeCode == 1) {
                codePage = DriverEnvironment.AnsiCodePage;
            }

            bindOffset = 0;

            if (appRowDesc.GetBindOffsetPtr() != IntPtr.Zero) {
                // A failed read of the bind offset is recorded as a diagnostic, and conversion
                // continues with whatever bindOffset then holds.
                readError = HandleOps.TryReadUInt64(appRowDesc.GetBindOffsetPtr(), out bindOffset);

                if (readError != null) {
                    this.AddDiagnostic(readError);
                }
            }

            // GetStatementId is the 1-based column number; the wrapper and ConvertValue take a
            // 0-based index.
            columnIndex = record.GetStatementId() - 1;
            value = null;
            error = record.ConvertValue(columnIndex, (int)bindOffset, odbcVersion, out value, codePage);

            if (error != null) {
                return error;
            }

            try {
                updatableResults.SetColumnValue(columnIndex, value);
            } catch (Exception ex) {
                return ReturnCodes.GeneralError.WithMessage(ex.Message);
            }
        }

        try {
            // Without a provider statement the values are stored in the wrapper but not applied.
            if (statement != null) {
                updatableResults.ApplyUpdate(statement.CreateSchema());
            }
        } catch (Exception ex) {
            error = ReturnCodes.GeneralError.WithMessage(ex.Message);
        }

        return error;
    }

    /// <summary>
    /// Updates one statement attribute. Descriptor attributes swap in an external handle or the
    /// default; many others ignore the value and store a fixed setting; attribute 6 reports any
    /// nonzero request as a changed option. Attributes 1226 to 1228 are accepted and ignored, and
    /// unknown ones fail with invalid attribute.
    /// </summary>
    public int SetStmtAttr(int attribute, IntPtr value, int stringLength, int codePage) {
        OdbcErrorInfo error;

        if (Tracer() != null) {
            Tracer().Log(OdbcLogger.Unconditional, "SQLSetStmtAttr", "attribute: {0}, value: {1}, stringLength: {2}, codepage: {3}", attribute, value, stringLength, codePage);
        }

        base.ClearDiagnostics();
        error = null;

        switch (attribute) {
            case 10011:
                // AssignDescriptor leaves the slot unchanged on most failures; on success the new
                // descriptor is marked kind 1, as Initialize marks application descriptors.
                error = AssignDescriptor(ref appParamDesc, defaultAppParamDesc, value, true);

                if ((error == null) && (appParamDesc != null)) {
                    appParamDesc.SetKind(1);
                }

                break;

            case 10010:
                implRowDesc.SetOwner(null);
                error = AssignDescriptor(ref appRowDesc, defaultAppRowDesc, value, true);
                implRowDesc.SetOwner(this);

                if ((error == null) && (appRowDesc != null)) {
                    appRowDesc.SetKind(1);
                }

                break;

            case 4:
                asyncEnable = 0;
                break;

            case 7:
                concurrency = 1;
                break;

            case -1:
                cursorScrollable = 0;
                break;

            case -2:
                cursorSensitivity = -2;
                break;

            case 6:
                // A nonzero cursor type is refused with an option-changed result and the type
                // stays 0.
                if (HandleOps.ToInt64(value) != 0L) {
                    error = ReturnCodes.OptionValueChanged;
                }

                cursorType = 0;
                break;

            case 15:
                enableAutoIpd = value.ToInt32();
                break;

            case 16:
                fetchBookmarkPtr = IntPtr.Zero;
                break;

            case 10013:
                error = AssignDescriptor(ref implParamDesc, defaultImplParamDesc, value, false);

                if ((error == null) && (implParamDesc != null)) {
                    implParamDesc.SetKind(2);
                }

                break;

            case 10012:
                // The old implementation row descriptor is detached, the slot is reassigned, and
                // whichever descriptor now fills it is attached to this statement; the application
                // row branch above does the same around its own change.
                implRowDesc.SetOwner(null);
                error = AssignDescriptor(ref implRowDesc, defaultImplRowDesc, value, false);
                implRowDesc.SetOwner(this);

                if ((error == null) && (implRowDesc != null)) {
                    implRowDesc.SetKind(2);
                }

                break;

            case 8:
                keysetSize = 0;
                break;

            case 3:
                maxLength = HandleOps.ToInt32(value);
                break;

            case 1:
                maxRows = HandleOps.ToInt32(value);
                break;

            case 10014:
                metadataId = HandleOps.ToInt32(value);
                break;

            case 2:
                noScan = 2;
                break;

            case 17:
                appParamDesc.SetBindOffsetPtr(value);
                break;

            case 18:
                appParamDesc.SetBindType(HandleOps.ToInt32(value));
                break;

            case 19:
                appParamDesc.SetArrayStatusPtr(value);
                break;

            case 20:
                implParamDesc.SetArrayStatusPtr(value);
                break;

            case 21:
                implParamDesc.SetRowsProcessedPtr(value);
                break;

            case 22:
                appParamDesc.SetArraySize(HandleOps.ToInt32(value));
                break;

            case 0:
                queryTimeout = 0;
                break;

            case 11:
                retrieveData = HandleOps.ToInt32(value);
                break;

            case 27:
                appRowDesc.SetArraySize(HandleOps.ToInt32(value));
                break;

            case 23:
                appRowDesc.SetBindOffsetPtr(value);
                break;

            case 5:
                appRowDesc.SetBindType(HandleOps.ToInt32(value));
                break;

            case 14:
                rowNumber = HandleOps.ToInt32(value);
                break;

            case 24:
                appRowDesc.SetArrayStatusPtr(value);
                break;

            case 25:
                implRowDesc.SetArrayStatusPtr(value);
                break;

            case 26:
                implRowDesc.SetRowsProcessedPtr(value);
                break;

            case 10:
                simulateCursor = 0;
                break;

            case 12:
                useBookmarks = 0;
                break;

            // Rowset size also becomes the row descriptor's array size, which FetchRows uses as
            // the number of rows per call.
            case 9:
                rowsetSize = HandleOps.ToInt32(value);
                appRowDesc.SetArraySize(HandleOps.ToInt32(value));
                break;

            case 1226:
            case 1227:
            case 1228:
                break;

            default:
                error = ReturnCodes.InvalidAttribute;
                break;
        }

        return this.Complete(error);
    }

    /// <summary>
    /// Maps old-style scroll options onto statement attributes. keysetOption chooses which
    /// capability GetInfo reports into a 4-byte buffer, and the requested concurrency must have its
    /// bit set there. Cursor type, concurrency, keyset size and rowset size are then set through
    /// SetStmtAttr, and the first negative result is returned; otherwise the method returns 0.
    /// </summary>
    public int SetScrollOptions(ushort concurrencyOption, long keysetOption, ushort rowsetOption, int codePage) {
        int result;
        ushort infoType;
        ushort capabilities;
        IntPtr info;

        if (Tracer() != null) {
            Tracer().Log(OdbcLogger.Unconditional, "SQLSetScrollOptions", "fConcurrency: {0}, crowKeyset: {1}, crowRowset: {2}, codepage: {3}", concurrencyOption, keysetOption, rowsetOption, codePage);
        }

        base.ClearDiagnostics();
        info = IntPtr.Zero;

        // Keyset values 0, -3, -1 and -2 pick fixed info types; a positive keyset larger than the
        // rowset picks the same type as -1; anything else is out of range. Example: keyset 20 with
        // rowset 10 queries info type 151.
        if (keysetOption == 0L) {
            infoType = 147;
        } else if (keysetOption == -3L) {
            infoType = 168;
        } else if (keysetOption == -1L) {
            infoType = 151;
        } else if (keysetOption == -2L) {
            infoType = 145;
        } else if (keysetOption > rowsetOption) {
            infoType = 151;
        } else {
            return this.Complete(ReturnCodes.RowOutOfRange);
        }

        // An error GetInfo result is passed back unchanged. The capability mask is then read
        // from the 4-byte buffer that GetInfo fills.
        info = Marshal.AllocHGlobal(4);
        try {
            Marshal.WriteInt32(info, 0);
            if ((result = connection.GetInfo(infoType, info, 0, IntPtr.Zero, 0)) < 0) {
                return result;
            }

            capabilities = (ushort)Marshal.ReadInt32(info);
        } finally {
            Marshal.FreeHGlobal(info);
        }

        // Concurrency values 1 to 4 test mask bits 1, 2, 4 and 8 in turn; any other value is an
        // invalid concurrency.
        if (concurrencyOption == 1) {
            if ((capabilities & 1) == 0) {
                return this.Complete(ReturnCodes.DriverNotCapable);
            }
        } else if (concurrencyOption == 2) {
            if ((capabilities & 2) == 0) {
                return this.Complete(ReturnCodes.DriverNotCapable);
            }
        } else if (concurrencyOption == 3) {
            if ((capabilities & 4) == 0) {
                return this.Complete(ReturnCodes.DriverNotCapable);
            }
        } else if (concurrencyOption == 4) {
            if ((capabilities & 8) == 0) {
                return this.Complete(ReturnCodes.DriverNotCapable);
            }
        } else {
            return this.Complete(ReturnCodes.InvalidConcurrency);
        }

        // Only a negative SetStmtAttr result stops this sequence; warnings from these calls are
        // not passed on.
        if (keysetSize == 0) {
            if ((result = this.SetStmtAttr(6, new IntPtr(0), 0, codePage)) < 0) {
                return result;
            }
        } else if (keysetSize == -3) {
            if ((result = this.SetStmtAttr(6, new IntPtr(-3), 0, codePage)) < 0) {
                return result;
            }
        } else if (keysetSize == -1) {
            if ((result = this.SetStmtAttr(6, new IntPtr(1), 0, codePage)) < 0) {
                return result;
            }
        } else if (keysetSize == -2) {
            if ((result = this.SetStmtAttr(6, new IntPtr(2), 0, codePage)) < 0) {
                return result;
            }
        } else if (keysetOption > rowsetOption) {
            if ((result = this.SetStmtAttr(6, new IntPtr(1), 0, codePage)) < 0) {
                return result;
            }
        }

        if ((result = this.SetStmtAttr(7, new IntPtr((int)concurrencyOption), 0, codePage)) < 0) {
            return result;
        }

        if ((result = this.SetStmtAttr(8, new IntPtr(keysetSize), 0, codePage)) < 0) {
            return result;
        }

        if ((result = this.SetStmtAttr(9, new IntPtr((int)rowsetOption), 0, codePage)) < 0) {
            return result;
        }

        return 0;
    }

    /// <summary>
    /// Builds the special-columns result from the table's column list. identifierType 1 keeps key
    /// columns with scope 2, 2 keeps none, and other values keep every column with scope 0;
    /// nullable 0 keeps only non-nullable columns. Each kept row gets a size from fixed type sizes,
    /// the Length column and connection caps, plus a buffer length scaled by the wide encoding
    /// setting.
    /// </summary>
    public int SpecialColumns(ushort identifierType, IntPtr catalogName, short catalogLength, IntPtr schemaName, short schemaLength, IntPtr tableName, short tableLength, ushort scope, ushort nullable, int codePage) {
        OdbcErrorInfo error;
        string catalog, schema, table;
        bool nativeTypes;
        SpecialColumnsRowset rowset;
        bool catalogSupported, schemaSupported;
        ResultSet columns;
        ColumnInfoCollection columnInfo;

        if (Tracer() != null) {
            Tracer().Log(OdbcLogger.Unconditional, "SQLSpecialColumns", "identifierType: {0}, catalogName: {1}, nameLength1: {2}, schemaName: {3}, nameLength2: {4}, tableName: {5}, nameLength3: {6}, scope: {7}, nullable: {8}, codepage: {9}", identifierType, catalogName, catalogLength, schemaName, schemaLength, tableName, tableLength, scope, nullable, codePage);
        }

        base.ClearDiagnostics();

        error = null;
        this.ResetStatement();
        catalog = null;
        schema = null;
        table = null;

        if ((catalogName != IntPtr.Zero) && ((error = HandleOps.ReadString(catalogName, catalogLength, out catalog, codePage)) != null)) {
            return this.Complete(error);
        }

        if ((schemaName != IntPtr.Zero) && ((error = HandleOps.ReadString(schemaName, schemaLength, out schema, codePage)) != null)) {
            return this.Complete(error);
        }

        if ((tableName != IntPtr.Zero) && ((error = HandleOps.ReadString(tableName, tableLength, out table, codePage)) != null)) {
            return this.Complete(error);
        }

        if (Tracer() != null) {
            Tracer().Log(OdbcLogger.Debug, null, "Memory(catalogName): {0}", catalogName, catalogLength, codePage);
        }

        if (Tracer() != null) {
            Tracer().Log(OdbcLogger.Debug, null, "Memory(schemaName): {0}", schemaName, schemaLength, codePage);
        }

        if (Tracer() != null) {
            Tracer().Log(OdbcLogger.Debug, null, "Memory(tableName): {0}", tableName, tableLength, codePage);
        }

        nativeTypes = this.Connection().GetProviderConnection().GetBoolValue("SupportNativeDataType", false);

        ApplyDefaultCatalog(ref catalog, ref schema);

        if (connection == null) {
            return this.Complete(ReturnCodes.ConnectionMissing);
        }

        rowset = new SpecialColumnsRowset();
        rowset.SetConnection(this.Connection().GetProviderConnection());
        rowset.DefineColumns();

        try {
            catalogSupported = (this.Connection().GetCatalogSupport() & 1) > 0;
            schemaSupported = (this.Connection().GetSchemaSupport() & 1) > 0;
            columns = QueryColumns(catalogSupported ? catalog : null, schemaSupported ? schema : null, table, null);
            columnInfo = new ColumnInfoCollection(columns.GetColumns());

            while (columns.MoveNext()) {
                bool keyMatch = false;
                bool included = true;
                bool nullMatch = false;

                if (identifierType != 2) {
                    if (identifierType == 1) {
                        keyMatch |= (bool)columns.GetValue(columnInfo.FindOrdinal("IsKey", null));
                    } else {
                        keyMatch = true;
                    }
                }

                if (nullable == 0) {
                    bool isNullable = true;

                    try {
                        // An unreadable IsNullable keeps the default true, so such a column is
                        // dropped when only non-nullable columns are requested.
                        isNullable = Convert.ToBoolean(columns.GetValue(columnInfo.FindOrdinal("IsNullable", null)));
                    } catch {
                    }

                    nullMatch |= !isNullable;
                } else {
                    nullMatch = true;
                }

                string columnCatalog = catalogSupported ? (string)columns.GetValue(columnInfo.FindOrdinal("CatalogName", null)) : null;
                string columnSchema = schemaSupported ? (string)columns.GetValue(columnInfo.FindOrdinal("SchemaName", null)) : null;
                string columnTable = (string)columns.GetValue(columnInfo.FindOrdinal("TableName", null));

                // Catalog matching uses the catalog rules in MatchesName; the schema test is
                // skipped when the connection ignores schema filters.
                if (keyMatch && included && nullMatch && this.MatchesName(catalog, columnCatalog, true) && (this.Connection().GetConnectionSettings().IgnoreSchemaFilter() || this.MatchesName(schema, columnSchema, false)) && this.MatchesName(table, columnTable, false)) {
                    short columnScope = 0;

                    if (identifierType == 1) {
                        columnScope = 2;
                    }

                    TypeMappingList row = new TypeMappingList();
                    row.Add(columnScope);
                    row.Add(columns.GetValue(columnInfo.FindOrdinal("ColumnName", null)));

                    int dataType = (int)columns.GetValue(columnInfo.FindOrdinal("DataType", null));
                    string nativeTypeName = Convert.ToString(columns.GetValue(columnInfo.FindOrdinal("DataTypeName", null)));
                    string typeName = null;

                    TypeConversions.AdjustType(ref dataType, ref typeName, odbcVersion, this.Connection().GetConnectionSettings().UseWideCharacters(), this.Connection().GetConnectionSettings().UseUnicodeTypes());

                    uint columnSize;
                    int fixedSize = 0;
                    TypedParameter<SqlValueType> sqlType = TypeConversions.GetSqlTypeInfo((SqlValueType)dataType);

                    if (sqlType != null) {
                        fixedSize = TypeConversions.GetFixedSize(sqlType.GetValue());
                    }

                    // A positive fixed size wins; otherwise the Length column is used, falling
                    // back to 2000 when it cannot be converted.
                    columnSize = (uint)fixedSize;

                    if (fixedSize <= 0) {
                        try {
                            columnSize = Convert.ToUInt32(columns.GetValue(columnInfo.FindOrdinal("Length", null)));
                        } catch {
                            columnSize = 2000u;
                        }
                    }

                    // Caps apply in order, general first and then key-specific: Length 8000 with
                    // MaxColumnSize 4000 and MaxKeyColumnSize 900 gives 900 for a key column and
                    // 4000 for others.
                    if (this.Connection().GetConnectionSettings().MaxColumnSize() > 0 && (columnSize > this.Connection().GetConnectionSettings().MaxColumnSize())) {
                        columnSize = (uint)this.Connection().GetConnectionSettings().MaxColumnSize();
                    }

                    bool isKey = (bool)columns.GetValue(columnInfo.FindOrdinal("IsKey", null));

                    if (isKey && this.Connection().GetConnectionSettings().MaxKeyColumnSize() > 0 && (columnSize > this.Connection().GetConnectionSettings().MaxKeyColumnSize())) {
                        columnSize = (uint)this.Connection().GetConnectionSettings().MaxKeyColumnSize();
                    }

                    // Above the long-varchar threshold, type 12 becomes -1 with type name text; a
                    // negative threshold turns this off.
                    if (this.Connection().GetConnectionSettings().LongVarcharThreshold() >= 0 && (columnSize > this.Connection().GetConnectionSettings().LongVarcharThreshold())) {
                        if (dataType == 12) {
                            dataType = -1;
                            typeName = "text";
                        }
                    }

                    int decimalDigits = 0;
                    uint bufferLength = TypeConversions.GetOctetLength(dataType, columnSize);

                    // For these three types the octet length is multiplied by 2, 4 or 3 depending
                    // on the wide encoding setting; other settings leave it as is.
                    if ((dataType == -8) || (dataType == -9) || (dataType == -10)) {
                        if (DriverEnvironment.WideEncoding == -1) {
                            bufferLength *= 2u;
                        } else if (DriverEnvironment.WideEncoding == -2) {
                            bufferLength *= 4u;
                        } else if (DriverEnvironment.WideEncoding == -4) {
                            bufferLength *= 3u;
                        }
                    }

                    // For type 3, a NumericPrecision larger than the size replaces it and
                    // NumericScale supplies the decimal digits.
                    if (dataType == 3) {
                        uint precision = (uint)columns.GetValue(columnInfo.FindOrdinal("NumericPrecision", null));

                        if (precision > columnSize) {
                            columnSize = precision;
                        }

                        decimalDigits = (int)columns.GetValue(columnInfo.FindOrdinal("NumericScale", null));
                    }

                    row.Add(dataType);
                    row.Add(nativeTypes ? nativeTypeName : typeName);
                    // Masking with int.MaxValue clears the sign bit so the unsigned value always
                    // lands as a non-negative int.
                    row.Add(int.MaxValue & (int)columnSize);
                    row.Add(int.MaxValue & (int)bufferLength);
                    row.Add(decimalDigits);
                    row.Add(0);
                    rowset.AddRow(row);
                }
            }
        } catch (Exception ex) {
            error = ReturnCodes.GeneralError.WithMessage(ex.Message);
        }

        resultSet = rowset.Execute(connection.GetProviderConnection());
        this.DescribeColumns(resultSet.GetColumns());
        statementCodePage = codePage;

        return this.Complete(error);
    }

    /// <summary>
    /// Builds the index statistics result. With unique 0 only unique indexes are kept. Index types
    /// other than 1 and 2 become 3, ordinals move from 0-based to 1-based, and rows from primary
    /// indexes are placed ahead of the others while keeping their own order.
    /// </summary>
    public int Statistics(IntPtr catalogName, short catalogLength, IntPtr schemaName, short schemaLength, IntPtr tableName, short tableLength, ushort unique, ushort reserved, int codePage) {
        OdbcErrorInfo error;
        string catalog, schema, table;
        StatisticsRowset rowset;
        ConnectionContext context;
        bool catalogSupported, schemaSupported;
        ResultSet indexes;
        int primaryPosition;

        if (Tracer() != null) {
            Tracer().Log(OdbcLogger.Unconditional, "SQLStatistics", "catalogName: {0}, nameLength1: {1}, schemaName: {2}, nameLength2: {3}, tableName: {4}, nameLength3: {5}, unique: {6}, reserved: {7}, codepage: {8}", catalogName, catalogLength, schemaName, schemaLength, tableName, tableLength, unique, reserved, codePage);
        }

        base.ClearDiagnostics();

        error = null;
        this.ResetStatement();
        catalog = null;
        schema = null;
        table = null;

        if ((catalogName != IntPtr.Zero) && ((error = HandleOps.ReadString(catalogName, catalogLength, out catalog, codePage)) != null)) {
            return this.Complete(error);
        }

        if ((schemaName != IntPtr.Zero) && ((error = HandleOps.ReadString(schemaName, schemaLength, out schema, codePage)) != null)) {
            return this.Complete(error);
        }

        if ((tableName != IntPtr.Zero) && ((error = HandleOps.ReadString(tableName, tableLength, out table, codePage)) != null)) {
            return this.Complete(error);
        }

        if (Tracer() != null) {
            Tracer().Log(OdbcLogger.Debug, null, "Memory(catalogName): {0}", catalog, catalogLength, codePage);
        }

        if (Tracer() != null) {
            Tracer().Log(OdbcLogger.Debug, null, "Memory(schemaName): {0}", schema, schemaLength, codePage);
        }

        if (Tracer() != null) {
            Tracer().Log(OdbcLogger.Debug, null, "Memory(tableName): {0}", table, tableLength, codePage);
        }

        ApplyDefaultCatalog(ref catalog, ref schema);

        if (connection == null) {
            return this.Complete(ReturnCodes.ConnectionMissing);
        }

        rowset = new StatisticsRowset();
        rowset.SetConnection(this.Connection().GetProviderConnection());
        rowset.DefineColumns();
        context = connection.GetProviderConnection();

        catalogSupported = (this.Connection().GetCatalogSupport() & 1) > 0;
        schemaSupported = (this.Connection().GetSchemaSupport() & 1) > 0;
        try {
            indexes = this.QueryIndexes(catalogSupported ? catalog : null, schemaSupported ? schema : null, table);

            primaryPosition = 0;

            while (indexes.MoveNext()) {
                string indexCatalog = (string)indexes.GetValue(0);
                string indexSchema = (string)indexes.GetValue(1);
                string indexTable = (string)indexes.GetValue(2);
                string indexName = (string)indexes.GetValue(3);
                string columnName = (string)indexes.GetValue(4);
                bool isUnique = (bool)indexes.GetValue(5);
                bool isPrimary = (bool)indexes.GetValue(6);
                short indexType = (short)indexes.GetValue(7);
                string sortOrder = (string)indexes.GetValue(8);
                short ordinal = (short)indexes.GetValue(9);

                // unique 0 drops rows from non-unique indexes; any other value keeps all rows.
                if (unique == 0 && !isUnique) {
                    continue;
                }

                switch (indexType) {
                    case 1:
                        indexType = 1;
                        break;

                    case 2:
                        indexType = 2;
                        break;

                    default:
                        indexType = 3;
                        break;
                }

                indexCatalog = catalogSupported ? indexCatalog : null;
                indexSchema = schemaSupported ? indexSchema : null;
                // The source ordinal is taken as 0-based, so 0 is reported as position 1.
                ordinal++;
                short nonUnique = (short)(isUnique ? 0 : 1);

                TypeMappingList row = new TypeMappingList();
                row.Add(indexCatalog);
                row.Add(indexSchema);
                row.Add(indexTable);
                row.Add(nonUnique);
                row.Add(null);
                row.Add(indexName);
                row.Add(indexType);
                row.Add(ordinal);
                row.Add(columnName);
                row.Add(sortOrder);
                row.Add(0);
                row.Add(0);
                row.Add(null);

                // primaryPosition grows with each primary row, so primary rows stay in arrival
                // order at the front: the first goes to 0, the next to 1.
                if (isPrimary) {
                    rowset.InsertRow(row, primaryPosition++);
                } else {
                    rowset.AddRow(row);
                }
            }
        }
        catch (Exception ex) {
            error = ReturnCodes.GeneralError.WithMessage(ex.Message);
        }

        resultSet = rowset.Execute(context);

        this.DescribeColumns(resultSet.GetColumns());

        statementCodePage = codePage;
        return this.Complete(error);
    }

    /// <summary>
    /// Like ColumnPrivileges: discards the previous result and reports not implemented.
    /// </summary>
    public int TablePrivileges(IntPtr catalogName, short catalogLength, IntPtr schemaName, short schemaLength, IntPtr tableName, short tableLength, int codePage) {
        if (Tracer() != null) {
            Tracer().Log(OdbcLogger.Unconditional, "SQLTablePrivileges", "szCatalogName: {0}, cbCatalogName: {1}, szSchemaName: {2}, cbSchemaName: {3}, szTableName: {4}, cbTableName: {5}, codepage: {6}", catalogName, catalogLength, schemaName, schemaLength, tableName, tableLength, codePage);
        }

        base.ClearDiagnostics();
        this.ResetStatement();
        return this.Complete(ReturnCodes.NotImplemented);
    }

    /// <summary>
    /// Reads the four filters and hands them to ListTables; unlike Columns, the strings are not
    /// normalized and no default catalog is applied.
    /// </summary>
    public int Tables(IntPtr catalogName, short catalogLength, IntPtr schemaName, short schemaLength, IntPtr tableName, short tableLength, IntPtr tableType, short tableTypeLength, int codePage) {
        OdbcErrorInfo error;
        string catalog, schema, table, type;

        if (Tracer() != null) {
            Tracer().Log(OdbcLogger.Unconditional, "SQLTables", "catalogName: {0}, nameLength1: {1}, schemaName: {2}, nameLength2: {3}, tableName: {4}, nameLength3: {5}, tableType: {6}, nameLength4: {7}, codepage: {8}", catalogName, catalogLength, schemaName, schemaLength, tableName, tableLength, tableType, tableTypeLength, codePage);
        }

        error = null;
        base.ClearDiagnostics();
        this.ResetStatement();
        catalog = null;
        schema = null;
        table = null;
        type = null;

        if ((catalogName != IntPtr.Zero) && ((error = HandleOps.ReadString(catalogName, catalogLength, out catalog, codePage)) != null)) {
            return this.Complete(error);
        }

        if ((schemaName != IntPtr.Zero) && ((error = HandleOps.ReadString(schemaName, schemaLength, out schema, codePage)) != null)) {
            return this.Complete(error);
        }

        if ((tableName != IntPtr.Zero) && ((error = HandleOps.ReadString(tableName, tableLength, out table, codePage)) != null)) {
            return this.Complete(error);
        }

        if ((tableType != IntPtr.Zero) && ((error = HandleOps.ReadString(tableType, tableTypeLength, out type, codePage)) != null)) {
            return this.Complete(error);
        }

        if (Tracer() != null) {
            Tracer().Log(OdbcLogger.Debug, null, "Memory(catalogName): {0}", catalogName, catalogLength, codePage);
        }

        if (Tracer() != null) {
            Tracer().Log(OdbcLogger.Debug, null, "Memory(schemaName): {0}", schemaName, schemaLength, codePage);
        }

        if (Tracer() != null) {
            Tracer().Log(OdbcLogger.Debug, null, "Memory(tableName): {0}", tableName, tableLength, codePage);
        }

        if (Tracer() != null) {
            Tracer().Log(OdbcLogger.Debug, null, "Memory(tableType): {0}", tableType, tableTypeLength, codePage);
        }

        if (Tracer() != null) {
            Tracer().Log(OdbcLogger.Debug, null, "CatalogName: {0}, SchemaName: {1}, TableName: {2}, TableType: {3}", catalog, schema, table, type);
        }

        return ListTables(catalog, schema, table, type);
    }

    /// <summary>
    /// Recognizes special enumerations first: the catalog wildcard with empty other names lists
    /// catalogs, the schema placeholder with empty catalog and table lists schemas, and the
    /// delimiter as table type with all names empty lists table types. Otherwise sys_tables is
    /// queried; the raw result is used when nothing needs rewriting, else rows are copied with
    /// unsupported parts nulled, long names skipped and BASE TABLE renamed TABLE.
    /// </summary>
    private int ListTables(string catalog, string schema, string table, string tableType) {
        OdbcErrorInfo error = null;
        string[] tableTypes;
        List<ResultSet> results;
        bool catalogSupported, schemaSupported;
        int maxTableNameLength;
        TablesRowset rowset;

        try {
            if (WildcardDefaults.Wildcard.Equals(catalog) && string.Empty.Equals(schema) && string.Empty.Equals(table)) {
                resultSet = this.ListCatalogs();
            } else if (WildcardDefaults.Wildcard.Equals(catalog) && string.IsNullOrEmpty(schema) && string.IsNullOrEmpty(table) && string.IsNullOrEmpty(tableType)) {
                resultSet = this.ListCatalogs();
            } else if (WildcardDefaults.Placeholder.Equals(schema) && string.Empty.Equals(catalog) && string.Empty.Equals(table)) {
                resultSet = ListSchemas(null);
            } else if (WildcardDefaults.Placeholder.Equals(schema) && string.IsNullOrEmpty(catalog) && string.IsNullOrEmpty(table)) {
                resultSet = ListSchemas(null);
            } else if (WildcardDefaults.Delimiter.Equals(tableType) && string.Empty.Equals(catalog) && string.Empty.Equals(schema) && string.Empty.Equals(table)) {
                resultSet = ListTableTypes();
            } else {
                // An empty table type or the delimiter means all types. With IncludeBaseTableType
                // on, BASE TABLE is appended before splitting, so those rows are found and later
                // reported as TABLE.
                if (StringUtil.IsNullOrEmpty(tableType) || WildcardDefaults.Delimiter.Equals(tableType)) {
                    tableTypes = null;
                } else if (ConnectionSettings3.IncludeBaseTableType) {
                    tableTypes = StringUtil.Split(tableType + ", BASE TABLE", true, ',', false, true);
                } else {
                    tableTypes = StringUtil.Split(tableType, true, ',', false, true);
                }

                results = new List<ResultSet>();
                results.Add(QueryTables(catalog, schema, table, tableTypes));

                catalogSupported = (this.Connection().GetCatalogSupport() & 1) > 0;
                schemaSupported = (this.Connection().GetSchemaSupport() & 1) > 0;
                maxTableNameLength = this.Connection().GetMaxTableNameLength();

                // The query result is used directly only when catalogs and schemas are both
                // supported, no name length limit applies and no BASE TABLE renaming is needed.
                if ((results.Count == 1) && catalogSupported && schemaSupported && maxTableNameLength == 0 && ConnectionSettings3.IncludeBaseTableType == false) {
                    resultSet = results[0];
                } else {
                    rowset = new TablesRowset();
                    rowset.SetConnection(this.Connection().GetProviderConnection());
                    rowset.DefineColumns();

                    foreach (ResultSet tables in results)
                    {
                        while (tables.MoveNext())
                        {
                            string tableCatalog = (string)tables.GetValue(0);
                            string tableSchema = (string)tables.GetValue(1);
                            string tableName = (string)tables.GetValue(2);
                            string type = (string)tables.GetValue(3);
                            string remarks = (string)tables.GetValue(4);

                            if (catalogSupported == false) {
                                tableCatalog = null;
                            }

                            if (schemaSupported == false) {
                                tableSchema = null;
                            }

                            if ((maxTableNameLength > 0) && (tableName != null) && (tableName.Length > maxTableNameLength)) {
                                string message = string.Format("SQLTables The length of table name '{0}' is greater than {1}. Skipping table. Set SqlMaxTableNameLen to a higher value to include the table.", tableName, maxTableNameLength);

                                if (Tracer() != null) {
                                    Tracer().Log(OdbcLogger.Info, "Warning", message);
                                }

                                continue;
                            }

                            if (ConnectionSettings3.IncludeBaseTableType) {
                                if (StringUtil.EqualsIgnoreCase("BASE TABLE", type)) {
                                    type = "TABLE";
                                }
                            }

                            TypeMappingList row = new TypeMappingList();
                            row.Add(tableCatalog);
                            row.Add(tableSchema);
                            row.Add(tableName);
                            row.Add(type);
                            row.Add(remarks);

                            rowset.AddRow(row);
                        }
                    }

                    resultSet = rowset.Execute(connection.GetProviderConnection());
                }
            }

            this.DescribeColumns(resultSet.GetColumns());
        } catch (Exception ex) {
            if (Tracer() != null) {
                Tracer().Log(OdbcLogger.Info, "Error", ex.Message);
            }

            error = ReturnCodes.GeneralError.WithMessage(ex.Message);
        }

        return this.Complete(error);
    }

    /// <summary>
    /// Returns the current result's ColumnCount, or -1 when there is no result.
    /// </summary>
    internal int ResultRowCount() {
        if (resultSet != null) {
            return resultSet.ColumnCount();
        }

        return -1;
    }

    /// <summary>
    /// Every trace call in this class goes through here and is skipped when the connection or its
    /// logger is null.
    /// </summary>
    internal override OdbcLogger Tracer() {
        if (connection != null) {
            return connection.GetTraceLogger();
        }

        return null;
    }

    /// <summary>
    /// Puts the default back into whichever slot holds this exact descriptor object; a descriptor
    /// in none of the slots is ignored.
    /// </summary>
    internal void SwapDescriptor(DescriptorHandle descriptor) {
        if ((object)descriptor == (object)appParamDesc) {
            appParamDesc = defaultAppParamDesc;
        } else if ((object)descriptor == (object)appRowDesc) {
            appRowDesc = defaultAppRowDesc;
        } else if ((object)descriptor == (object)implParamDesc) {
            implParamDesc = defaultImplParamDesc;
        } else if ((object)descriptor == (object)implRowDesc) {
            implRowDesc = defaultImplRowDesc;
        }
    }

    /// <summary>
    /// Closes the result, resets the updatable wrapper, detaches both row descriptors from this
    /// statement and releases both provider statements, ignoring errors at each step, before the
    /// base class releases its own part.
    /// </summary>
    internal override int ReleaseResources() {
        base.ClearDiagnostics();

        try {
            if (resultSet != null) {
                resultSet.Close();
            }
        } catch {
        } finally {
            resultSet = null;
        }

        if (updatableResults != null) {
            updatableResults.Reset();
        }

        if (implRowDesc != null) {
            implRowDesc.SetOwner(null);
        }

        if (appRowDesc != null) {
            appRowDesc.SetOwner(null);
        }

        if (statement != null) {
            try {
                statement.Release();
            } catch {
            } finally {
                statement = null;
            }
        }

        if (preparedStatement != null) {
            try {
                preparedStatement.Release();
            } catch {
            } finally {
                preparedStatement = null;
            }
        }

        return base.ReleaseResources();
    }

    /// <summary>
    /// Lazily creates the cursor array sized to the result's columns, then a cursor for the
    /// requested column holding its number, provider type, column metadata, a default C type from
    /// the implementation record, and limit and offset from the application binding or a default.
    /// Returns null for numbers past the result or when the column has no implementation record.
    /// </summary>
    ByteCursor IColumnCache.GetColumnCursor(int columnNumber) {
        ConnectionSettings5[] columns;
        ByteCursor cursor;
        ConnectionSettings5 column;
        ColumnDescriptor implRecord, appRecord;

        // resultSet must be non-null here; GetData and FetchRows check that before calling.
        if (columnCursors == null) {
            columns = resultSet.GetColumns();

            if (columns == null) {
                return null;
            }

            columnCursors = new ByteCursor[columns.Length];
        }

        if (columnNumber > columnCursors.Length) {
            return null;
        }
        cursor = columnCursors[columnNumber - 1];

        if (cursor == null) {
            columns = resultSet.GetColumns();

            if (columns == null) {
                return null;
            }

            if (columnNumber > columns.Length) {
                return null;
            }

            column = columns[columnNumber - 1];

            cursor = new ByteCursor();
            cursor.Flags = columnNumber;
            cursor.Digits = column.GetPort();
            cursor.Column = column;

            implRecord = implRowDesc.GetRecord(columnNumber, false);

            if (implRecord == null) {
                return null;
            }

            // Variant is the default C type that GetData and FetchRows use when the caller asked
            // for type 99.
            cursor.Variant = (short)TypeConversions.ToCType((int)implRecord.TypeCode, odbcVersion);

            appRecord = appRowDesc.GetRecord(columnNumber, false);

            if (appRecord == null) {
                // Without a binding, the limit comes from MapDefaultType(2) and the offset is 0.
                cursor.Limit = ColumnDescriptor.MapDefaultType(2);
                cursor.Offset = 0;
            } else {
                cursor.Limit = appRecord.GetTypeOverride();
                cursor.Offset = appRecord.Format;
            }

            columnCursors[columnNumber - 1] = cursor;
        }

        return cursor;
    }

    /// <summary>
    /// Clears one cached cursor so it is rebuilt on next use; negative numbers and numbers past the
    /// array are ignored.
    /// </summary>
    void IColumnCache.ReleaseColumnCursor(int columnNumber) {
        if (columnCursors == null) {
            return;
        }

        if (columnNumber <= -1) {
            return;
        }

        if (columnNumber > columnCursors.Length) {
            return;
        }

        columnCursors[columnNumber - 1] = null;
    }

    /// <summary>
    /// Runs on the helper statement that BulkOperations creates. The table name comes from the
    /// first column's metadata, and each column whose binding reports buffer size -6 is left out.
    /// For example, columns A, B and C with B left out give INSERT INTO t (A, C) VALUES (?, ?). The
    /// text is parsed and executed with positional parameter naming.
    /// </summary>
    private OdbcErrorInfo BulkInsert(ResultSet source, int codePage) {
        OdbcErrorInfo error = null;
        ConnectionSettings5[] columns = source.GetColumns();
        string tableName;
        StringBuilder insert, valueList;
        ColumnDescriptor appRecord;
        string columnName;

        if (columns.Length > 0) {
            tableName = columns[0].GetUsername();

            insert = new StringBuilder();
            insert.Append("INSERT INTO ").Append(tableName).Append(" (");

            valueList = new StringBuilder();

            for (int i = 0; i < columns.Length; i++) {
                appRecord = appParamDesc.GetRecord(i + 1, true);

                columnName = columns[i].GetPassword();

                if (appRecord.ComputeBufferSize(0) == -6) {
                    continue;
                }

                if (valueList.Length > 0) {
                    insert.Append(", ");
                    valueList.Append(", ");
                }

                insert.Append(columnName);
                valueList.Append("?");
            }

            insert.Append(") VALUES (").Append(valueList).Append(")");

            error = ParseStatement(insert.ToString(), codePage);
            // A parse result with native code 1 is still executed; any other error is returned
            // without executing.
            if (error == null || error.GetNativeError() == 1)
            {
                return this.ExecuteStatement(false);
            }
        }

        return error;
    }

    /// <summary>
    /// A null pattern matches anything, and surrounding single quotes are stripped from both sides.
    /// With metadataId 0, names are LIKE patterns, except that a catalog is a pattern only under
    /// ODBC 3; in every other case the test is case-insensitive equality.
    /// </summary>
    private bool MatchesName(string pattern, string value, bool isCatalog) {
        bool useLike;

        if (pattern == null) {
            return true;
        }

        pattern = pattern.Trim('\'');
        value = (value != null) ? value.Trim('\'') : string.Empty;

        useLike = false;

        if (metadataId == 0) {
            if (isCatalog) {
                useLike = base.GetOdbcVersion() == 3;
            } else {
                useLike = true;
            }
        }

        return useLike ? CommandFactory.LikeMatch(pattern, value) : StringUtil.EqualsIgnoreCase(pattern, value);
    }

    /// <summary>
    /// Resolves a caller-supplied descriptor handle. A null pointer or a lookup exception returns
    /// invalid handle and leaves the slot unchanged. An object that is not a descriptor resets the
    /// slot to its default but still returns invalid handle. For application slots, a descriptor
    /// with allocation type 1 other than the slot's default is refused with invalid descriptor use.
    /// </summary>
    private OdbcErrorInfo AssignDescriptor(ref DescriptorHandle target, DescriptorHandle defaultDescriptor, IntPtr handle, bool isApplication) {
        OdbcErrorInfo error = ReturnCodes.InvalidHandle;
        DescriptorHandle candidate;

        if (handle != IntPtr.Zero) {
            try {
                candidate = HandleOps.GetObject(handle) as DescriptorHandle;

                if (candidate != null) {
                    if (isApplication && (candidate.GetAllocationType() == 1) && ((object)defaultDescriptor != (object)candidate)) {
                        error = ReturnCodes.InvalidDescriptorUse;
                    } else {
                        target = candidate;
                        error = null;
                    }
                } else {
                    target = defaultDescriptor;
                }
            } catch {
            }
        }

        return error;
    }

    private string GetParameterName(Token token) {
        string name;

        if (token == null || (token.Kind != TokenKind.Identifier && token.Kind != TokenKind.Variable) || string.IsNullOrEmpty(token.Text)) {
            return null;
        }

        name = token.Text;

        if (token.IsDelimited) {
            name = name.Trim('"');
        }

        if (name.StartsWith("@")) {
            return name.TrimStart('@');
        }

        return name;
    }

    /// <summary>
    /// Drops collected data-at-execution bytes after they have been used, so the next execution
    /// asks for those values again.
    /// </summary>
    private void ClearDataAtExecBuffers() {
        ColumnDescriptor implRecord;

        foreach (ColumnDescriptor appRecord in appParamDesc.GetRecords()) {
            if (appRecord == null) {
                continue;
            }

            implRecord = implParamDesc.GetRecord(appRecord.GetStatementId(), false);

            if (implRecord == null) {
                continue;
            }

            if (appRecord.IsTransientError(appRecord.GetStatementId()) && implRecord.ResultBuffer != null) {
                implRecord.ResultBuffer = null;
            }
        }
    }

    /// <summary>
    /// Turns the bound parameters of one array row into named typed values. It stops with NeedData
    /// if a data-at-execution parameter still lacks data, then walks the implementation records
    /// from parameterOffset. Each record gets a name, a value from the caller's buffer or the
    /// collected bytes, a conversion of ODBC structs into provider types, and a direction from
    /// Ordinal.
    /// </summary>
    private unsafe OdbcErrorInfo BuildParameterValues(ParsedStatement parsed, int row, int parameterOffset, bool namedOnly, out TypedValueList values) {
        values = null;
        OdbcErrorInfo error = null;
        RecordList2<Token> parameterTokens = null;
        ParameterCollection procedureParameters = null;

        if ((error = this.FindDataAtExecParameter(row)) != null) {
            return error;
        }

        if (parsed.IsFatal() && parsed.GetNode() != null) {
            procedureParameters = new ParameterCollection(GetProcedureParameters(parsed.GetNode().GetTarget(), true));
        }

        values = new TypedValueList();

        foreach (ColumnDescriptor record in implParamDesc.GetRecords()) {
            // The marker tokens are built once, on the first record, from the parsed node's
            // parameters in order.
            if (parameterTokens == null) {
                ColumnSchemaRow node = parsed.GetNode();
                parameterTokens = new RecordList2<Token>();

                if (node != null) {
                    foreach (ValueExpression parameter in node.GetParameters()) {
                        parameterTokens.Add(new Token(parameter.GetName(), false, null, null, TokenKind.Identifier));
                    }
                }
            }

            if (record == null) {
                continue;
            }

            if (record.GetStatementId() < parameterOffset) {
                continue;
            }

            int index = record.GetStatementId() - parameterOffset;
            string name = null;

            // With namedOnly, a record whose Nullability is 0 uses its own name, so such bindings
            // bypass position matching.
            if (namedOnly && record.Nullability == 0) {
                name = record.Pattern.TrimStart('@');
            } else if ((index > -1) && (index < parameterTokens.Count)) {
                name = GetParameterName(parameterTokens[index]);

                // A marker with no usable name makes the record be skipped rather than fail.
                if (string.IsNullOrEmpty(name)) {
                    continue;
                }
            } else if (this.Connection().GetProviderConnection().GetBoolValue("QueryPassthrough", false)) {
                name = string.Format("{0}", record.GetStatementId());
            } else {
                continue;
            }

            ColumnDescriptor appRecord = appParamDesc.GetRecord(record.GetStatementId(), false);

            int bindOffset = 0;

            if (appParamDesc.GetBindOffsetPtr() != IntPtr.Zero) {
                // The offset pointer is read as an int and applies to every parameter read in this
                // row.
                HandleOps.Read<int>(appParamDesc.GetBindOffsetPtr(), 0, out bindOffset, 0);
            }

            object value = null;

            // Records with Ordinal 4 send a null value, since nothing is read from their buffers.
            if (record.Ordinal != 4) {
                if (appRecord.IsTransientError(row)) {
                    if (record.ResultBuffer == null) {
                        return ReturnCodes.NeedData;
                    }

                    // Collected bytes are decoded as text for C types -8 and 1; every other C type
                    // goes through ValueReader in the statement code page.
                    switch (appRecord.ColumnType) {
                        case -8:
                            value = HandleOps.GetEncoding(DriverEnvironment.WideEncoding).GetString(record.ResultBuffer.ToArray());
                            break;

                        case 1:
                            // Math.Max turns a negative ANSI code page setting into 0 before the
                            // encoding is looked up.
                            value = HandleOps.GetEncoding(Math.Max(0, DriverEnvironment.AnsiCodePage)).GetString(record.ResultBuffer.ToArray());
                            break;

                        default:
                            byte[] bytes = record.ResultBuffer.ToArray();

                            fixed (byte* data = bytes) {
                                error = new ValueReader().Read((CValueType)appRecord.ColumnType, new IntPtr((void*)data), 0, bytes.Length, odbcVersion, out value, statementCodePage);
                            }
                            break;
                    }
                } else {
                    int codePage = 0;

                    if (appRecord.ColumnType == -8) {
                        codePage = DriverEnvironment.WideEncoding;
                    } else if (appRecord.ColumnType == 1) {
                        codePage = DriverEnvironment.AnsiCodePage;
                    }

                    // A read failure is recorded as a diagnostic and the loop goes on; error holds
                    // the most recent read result when the method returns.
                    if (appRecord != null && (error = appRecord.ExecuteFetch(appParamDesc.GetBindType(), row, bindOffset, odbcVersion, out value, codePage)) != null) {
                        this.AddDiagnostic(error);
                    }
                }
            }

            // ODBC timestamp fractions are nanoseconds, so dividing by 100 gives .NET ticks: a
            // fraction of 500000000 becomes 5000000 ticks, half a second.
            if (value is TimestampStruct) {
                TimestampStruct timestamp = (TimestampStruct)value;
                DateTimeParser dateTime = new DateTimeParser((int)timestamp.Year, (int)timestamp.Month, (int)timestamp.Day, (int)timestamp.Hour, (int)timestamp.Minute, (int)timestamp.Second);
                dateTime.SetFractionTicks((long)(timestamp.Fraction / 100u));
                dateTime.SetKind(0);
                value = dateTime;
            } else if (value is DateStruct) {
                DateStruct date = (DateStruct)value;
                DateTimeParser dateValue = new DateTimeParser((int)date.Year, (int)date.Month, (int)date.Day);
                dateValue.SetKind(1);
                value = dateValue;
            } else if (value is TimeStruct) {
                TimeStruct time = (TimeStruct)value;

                if (mapTimeToTimeOfDay) {
                    value = TimeOfDay.FromHmsMilliseconds(time.Hour, time.Minute, time.Second, 0);
                } else {
                    // A time becomes ticks since midnight plus DataTypeNames.UtcTicks, tagged kind
                    // 2; 01:30:00 gives 54,000,000,000 ticks before that base is added.
                    long ticks = time.Hour * TimeSpan.TicksPerHour + time.Minute * TimeSpan.TicksPerMinute + time.Second * TimeSpan.TicksPerSecond + DataTypeNames.UtcTicks;
                    DateTimeParser timeValue = new DateTimeParser(ticks, false);
                    timeValue.SetKind(2);
                    value = timeValue;
                }
            } else if (value is NumericStruct) {
                // Numeric structs use the binding's Format as the scale.
                value = ValueWriter.ToDecimal((NumericStruct)value, appRecord.Format);
            } else if (value is GuidStruct) {
                value = ValueWriter.ToGuid((GuidStruct)value);
            } else if (normalizeBitAsBool && appRecord.TypeCode == -7 && value != null) {
                value = Convert.ToInt32(value) != 0;
            } else if (value is byte[]) {
                value = new DataStream((byte[])value);
            }

            TypedValue typedValue;
            bool nonCharacter = !TypeMapper.IsCharacterType(appRecord.TypeCode);

            // Ordinal 1 gives direction flag 0, 2 and 4 give flag 1, and other values use the
            // constructor without a direction.
            switch (record.Ordinal) {
                case 1:
                    typedValue = new TypedValue(name, 16, 0, value, nonCharacter);
                    break;
                case 2:
                    typedValue = new TypedValue(name, 16, 1, value, nonCharacter);
                    break;
                case 4:
                    typedValue = new TypedValue(name, 16, 1, value, nonCharacter);
                    break;
                default:
                    typedValue = new TypedValue(name, value);
                    break;
            }

            int internalType = 16;

            if (appRecord != null) {
                // The C type maps to an SQL type (default 12), then to an internal type (default
                // 16), and that code is passed to SetSize.
                int sqlType = TypeMapper.Convert(TypeSystem.C, TypeSystem.Sql, (int)appRecord.TypeCode, 12);
                internalType = TypeMapper.Convert(TypeSystem.Sql, TypeSystem.Internal, sqlType, 16);
            }

            typedValue.SetSize(internalType);
            typedValue.SetFormats(this.Connection().GetProviderConnection().GetTypeInfo());
            values.Add(typedValue);
        }

        return error;
    }

    /// <summary>
    /// For parsed statements where IsFatal is true, finds each Ordinal 4 parameter by name among
    /// the result columns, reads the first result row and writes those values into the caller's
    /// buffers with ValueWriter. The caller's result is replaced by a CursorWrapper, and
    /// SeekRow(-1) is called after the read.
    /// </summary>
    private OdbcErrorInfo ApplyOutputParameters(ParsedStatement parsed, ref ResultSet results)
    {
        OdbcErrorInfo error = null;
        ItemList2<ValueExpression> parameters;
        List<int> ordinals;
        ColumnInfoCollection columns;

        if (!parsed.IsFatal() || parsed.GetNode() == null)
        {
            return error;
        }

        if (results == null || results.GetColumns() == null)
        {
            return error;
        }

        parameters = parsed.GetNode().GetParameters();
        ordinals = new List<int>();
        columns = new ColumnInfoCollection(results.GetColumns());

        foreach (ColumnDescriptor record in implParamDesc.GetRecords())
        {
            int ordinal = -1;

            if (record != null && record.Ordinal == 4)
            {
                string name;

                // Records with Nullability 0 use their own name; the others take the name of the
                // parsed parameter at the same position.
                if (record.Nullability == 0)
                {
                    name = record.Pattern;
                }
                else
                {
                    int index = record.GetStatementId() - 1;

                    if ((index >= 0) && (index < parameters.Count))
                    {
                        name = parameters.GetAt(index).GetName();
                    }
                    else
                    {
                        name = null;
                    }
                }

                if (name != null)
                {
                    // The leading @ is stripped before matching result column names.
                    name = name.TrimStart('@');

                    if (columns.Contains(name))
                    {
                        ordinal = columns.FindOrdinal(name, null);
                    }
                }
            }

            ordinals.Add(ordinal);
        }

        // The wrapper replaces the caller's result before the first row is read, and SeekRow(-1)
        // below is called on the wrapper.
        results = new CursorWrapper(results);

        if (results.MoveNext())
        {
            foreach (ColumnDescriptor record in implParamDesc.GetRecords())
            {
                int ordinal = ordinals[record == null ? 0 : record.GetStatementId()];

                if (ordinal != -1)
                {
                    object value = results.GetValue(ordinal);
                    ColumnDescriptor appRecord = appParamDesc.GetRecord(record.GetStatementId(), false);
                    int bindOffset = 0;
                    IntPtr lengthPointer, indicatorPointer;

                    if (appParamDesc.GetBindOffsetPtr() != IntPtr.Zero)
                    {
                        HandleOps.Read<int>(appParamDesc.GetBindOffsetPtr(), 0, out bindOffset, 0);
                    }

                    ValueWriter writer = new ValueWriter(maxLength, (ulong)bindOffset, formatProvider, odbcVersion, DriverEnvironment.WideEncoding);
                    error = writer.Write(value, (SqlValueType)record.TypeCode, (CValueType)appRecord.TypeCode, appRecord.GetTypeOverride(), appRecord.Format, appRecord.BufferPointer, 0, (int)appRecord.ElementSize, out lengthPointer, appRecord.GetHandle(), 0, out indicatorPointer, 0);

                    if (error != null)
                    {
                        this.AddDiagnostic(error);
                    }
                }
            }

            results.SeekRow(-1);
        }

        return error;
    }

    /// <summary>
    /// Executes one parameter row. After the values are built it clears collected data-at-execution
    /// bytes, releases the previous provider statement, and takes the prepared statement if one
    /// exists or creates a new one from the parsed text. With the connection cache on and not
    /// offline, selects try the schema reader first, and inserts, updates and deletes run on the
    /// server and are then mirrored into the cache, which invalidates the target if mirroring
    /// fails.
    /// </summary>
    private OdbcErrorInfo ExecuteSingle(ParsedStatement parsed, int row, int executionMode, bool namedOnly, out ResultSet results, ref int parameterOffset) {
        results = null;
        OdbcErrorInfo error = null;
        TypedValueList values;
        ISessionFactory factory;
        ColumnSchemaRow node;
        bool offline, useCache;
        ResultSet cacheResult;

        if ((error = BuildParameterValues(parsed, row, parameterOffset, namedOnly, out values)) != null) {
            return error;
        }

        // Cleared after the values are built, so a later execution asks for data-at-execution
        // values again.
        this.ClearDataAtExecBuffers();

        if (statement != null) {
            try {
                statement.Release();
            } catch {
            } finally {
                statement = null;
            }
        }

        if (preparedStatement == null) {
            factory = this.Connection().GetProviderConnection().GetTransaction();
            try {
                statement = factory.CreateStatement(this.Connection().GetProviderConnection(), 1, parsed.GetText());
            } catch (Exception ex) {
                return ReturnCodes.SyntaxError.WithMessage(ex.Message);
            }
        } else {
            // The prepared statement is used once; the next execution creates a fresh statement
            // from the text.
            statement = preparedStatement;
            preparedStatement = null;
        }

        node = parsed.GetNode();

        // A negative mode falls back to 0; DescribeStatement passes mode 2 through this method.
        statement.ExecutionMode(executionMode >= 0 ? executionMode : 0);
        statement.FormatDateParameters(values);

        if (connection.GetProviderConnection().IsPassthroughEnabled() == false)
        {
            ApplyConnectionRewrites(this.Connection(), statement.GetQuery());
        }

        offline = this.Connection().GetProviderConnection().GetBoolValue("offline", false);
        useCache = this.Connection().GetConnectionSettings().UseCache().HasValue && this.Connection().GetConnectionSettings().UseCache().Value;
        try {
            // The cache path applies only when UseCache is set to true and the provider option
            // offline is off.
            if (useCache && offline == false) {
                if (node is DerivedTable) {
                    try {
                        if (Tracer() != null) {
                            Tracer().Log(OdbcLogger.Error, null, "Executing MSCache query: {0}", parsed.GetText());
                        }

                        results = this.Connection().GetSchemaReader().QuerySelect(node as DerivedTable, values);

                        if (results != null) {
                            if (Tracer() != null) {
                                Tracer().Log(OdbcLogger.Error, null, "Executed MSCache query success.");
                            }
                        }
                    } catch (Exception ex) {
                        if (Tracer() != null) {
                            Tracer().Log(OdbcLogger.Error, null, "Executed MSCache query failed: {0}", ex.Message);
                        }
                    }

                    // A null or failed cached select falls back to executing on the server.
                    if (results == null) {
                        results = statement.Execute(statement.GetParameters());
                    }
                } else if (node is SqlLiteralValue || node is UpdateStatement2 || node is ParameterNode) {
                    // Server execution comes first; failures in the cache update after it are
                    // traced and never change the results or error returned.
                    results = statement.Execute(statement.GetParameters());
                    try {
                        cacheResult = null;

                        if (Tracer() != null) {
                            Tracer().Log(OdbcLogger.Error, null, "Executing MSCache update: {0}", parsed.GetText());
                        }

                        if (node is SqlLiteralValue) {
                            cacheResult = this.Connection().GetSchemaReader().ApplyInsert(node as SqlLiteralValue, values);
                        } else if (node is UpdateStatement2) {
                            cacheResult = this.Connection().GetSchemaReader().ApplyUpdate(node as UpdateStatement2, values);
                        } else if (node is ParameterNode) {
                            cacheResult = this.Connection().GetSchemaReader().ApplyDelete(node as ParameterNode, values);
                        }

                        if (cacheResult != null && cacheResult.ColumnCount() > 0) {
                            if (Tracer() != null) {
                                Tracer().Log(OdbcLogger.Error, null, "Executed MSCache update success.");
                            }
                        }
                    } catch (Exception ex) {
                        if (Tracer() != null) {
                            Tracer().Log(OdbcLogger.Error, null, "Executed MSCache update failed: {0}", ex.Message);
                        }

                        this.Connection().GetSchemaReader().Invalidate(node.GetTarget());
                    }
                } else {
                    results = statement.Execute(statement.GetParameters());
                }
            } else {
                results = statement.Execute(statement.GetParameters());
            }
        } catch (Exception ex) {
            error = new OdbcErrorInfo(-1, "HY000", ex.Message);
        }

        // A cancel seen on the statement closes the results and replaces any other error with the
        // cancel error.
        if (statement != null && statement.IsCancelled()) {
            this.CloseResults();

            return odbcVersion == 3 ? ReturnCodes.OperationCanceled : ReturnCodes.OperationCanceledV2;
        }

        return error;
    }

    /// <summary>
    /// Executes a parameter array as a batch. Rows from row up to the array size are added one by
    /// one, and when BatchSize is positive the batch is run, closed and passed back through
    /// EnsureBatch every BatchSize rows. Affected counts are summed and returned as an update-count
    /// result, and the first run or close error is the one returned.
    /// </summary>
    private OdbcErrorInfo ExecuteBatch(ParsedStatement parsed, int row, int executionMode, bool namedOnly, out ResultSet results, ref int parameterOffset) {
        results = null;
        OdbcErrorInfo error = null;
        OdbcErrorInfo firstError = null;
        int affectedRows = 0;
        BatchState batch = null;
        int batchSize = connection.GetProviderConnection().GetIntValue("BatchSize", 0);
        int rowCount;

        if ((error = EnsureBatch(ref batch)) != null)
        {
            return error;
        }

        try
        {
            rowCount = appParamDesc.GetArraySize();

            for (; row < rowCount; row++)
            {
                // With 10 rows and BatchSize 4, runs happen before rows 4 and 8 and once after the
                // loop, covering 4, 4 and 2 rows.
                if (batchSize > 0 && row != 0 && row % batchSize == 0)
                {
                    if ((error = RunBatch(batch, ref affectedRows)) != null && firstError == null)
                    {
                        firstError = error;
                    }

                    if ((error = CloseBatch(ref batch)) != null && firstError == null)
                    {
                        firstError = error;
                    }

                    if ((error = EnsureBatch(ref batch)) != null && firstError == null)
                    {
                        firstError = error;
                    }
                }

                // A row failure, including NeedData, returns at once; the finally block still
                // closes the batch.
                if ((error = this.AddBatchRow(batch, row, parameterOffset, namedOnly)) != null)
                {
                    return error;
                }
            }

            this.ClearDataAtExecBuffers();

            if ((error = RunBatch(batch, ref affectedRows)) != null && firstError == null)
            {
                firstError = error;
            }
        }
        finally
        {
            if ((error = CloseBatch(ref batch)) != null && firstError == null)
            {
                firstError = error;
            }

            batch = null;
        }

        // Reached only when every row was added, so the count covers all runs even if some of them
        // failed.
        if ((error = CreateUpdateCountResult(ref results, affectedRows)) != null && firstError == null)
        {
            firstError = error;
        }

        return firstError;
    }

    /// <summary>
    /// Creates the provider command handler only while batch is null; for an ISlotHandler it calls
    /// OnOperationAdded on every call, including after a close.
    /// </summary>
    private OdbcErrorInfo EnsureBatch(ref BatchState batch) {
        OdbcErrorInfo error = null;

        try {
            if (batch == null) {
                batch = connection.GetProviderConnection().CreateCommandHandler(parsedStatement.GetNode());
            }

            if (batch is ISlotHandler) {
                ((ISlotHandler)batch).OnOperationAdded(parsedStatement);
            }
        } catch (Exception ex) {
            error = new OdbcErrorInfo(-1, "HY000", StringUtil.DescribeException(ex));
        }

        return error;
    }

    /// <summary>
    /// Builds one row's typed values and appends them to the batch; builder errors return unchanged
    /// and batch exceptions become HY000 errors with native code -1.
    /// </summary>
    private OdbcErrorInfo AddBatchRow(BatchState batch, int row, int parameterOffset, bool namedOnly) {
        OdbcErrorInfo error;
        TypedValueList values;

        if ((error = BuildParameterValues(parsedStatement, row, parameterOffset, namedOnly, out values)) != null) {
            return error;
        }

        try {
            batch.AddRow(null, parsedStatement, values);
        } catch (Exception ex) {
            error = new OdbcErrorInfo(-1, "HY000", StringUtil.DescribeException(ex));
        }

        return error;
    }

    /// <summary>
    /// Executes the queued rows and adds every returned count to affectedRows. Each row exception
    /// becomes a general error; each is passed to Complete once a later one is found, and the last
    /// is returned. With errors on rows 1 and 3, row 1's goes to Complete and row 3's is returned.
    /// </summary>
    private OdbcErrorInfo RunBatch(BatchState batch, ref int affectedRows)
    {
        int count;
        int[] counts;
        Exception rowException;
        OdbcErrorInfo rowError, lastError;

        try
        {
            counts = batch.ExecuteAll();

            foreach (int rowCount in counts)
            {
                affectedRows = affectedRows + rowCount;
            }

            count = counts.Length;
        }
        catch (Exception ex)
        {
            return new OdbcErrorInfo(-1, "HY000", StringUtil.DescribeException(ex));
        }

        lastError = null;

        for (int i = 0; i < count; i++)
        {
            rowException = batch.GetRowError(i);
            rowError = rowException == null ? null : ReturnCodes.GeneralError.WithMessage(StringUtil.DescribeException(rowException));

            if (rowError != null)
            {
                if (lastError != null)
                {
                    this.Complete(lastError);
                }

                lastError = rowError;
            }
        }

        return lastError;
    }

    /// <summary>
    /// Closes the batch and, for an ISlotHandler, clears its slots; the first failure is kept as an
    /// HY000 error with native code 1.
    /// </summary>
    private OdbcErrorInfo CloseBatch(ref BatchState batch) {
        OdbcErrorInfo error = null;

        try {
            batch.Close();
        } catch (Exception ex) {
            error = new OdbcErrorInfo(1, "HY000", StringUtil.DescribeException(ex));
        }

        if (batch is ISlotHandler) {
            try {
                ((ISlotHandler)batch).Clear2();
            } catch (Exception ex) {
                if (error == null) {
                    error = new OdbcErrorInfo(1, "HY000", StringUtil.DescribeException(ex));
                }
            }
        }

        return error;
    }

    /// <summary>
    /// Builds a result that carries only the affected-row total; a failure becomes an HY000 error
    /// with native code 1.
    /// </summary>
    private OdbcErrorInfo CreateUpdateCountResult(ref ResultSet results, int affectedRows) {
        OdbcErrorInfo error = null;

        try {
            results = new QueryBuilder(connection.GetProviderConnection(), null).SetAffectedRows(affectedRows).Build();
        } catch (Exception ex) {
            error = new OdbcErrorInfo(1, "HY000", StringUtil.DescribeException(ex));
        }

        return error;
    }

    /// <summary>
    /// True only for a select from a table named msysconf in any case, with exactly two columns
    /// each named config or nvalue in any case.
    /// </summary>
    private bool IsMSysConfQuery(SelectStatement select) {
        bool tableMatches = false;
        bool columnsMatch = false;
        string tableName = ((ColumnSchemaRow)select).GetTableName();
        ItemList2<SqlNode> columns;
        string columnName;

        if (tableName != null && tableName.ToLowerInvariant().Equals("msysconf")) {
            tableMatches = true;
        }

        columns = select.GetColumns();

        if (columns.GetCount() == 2) {
            columnsMatch = true;
        }

        if (tableMatches && columnsMatch) {
            foreach (SqlNode column in columns) {
                columnName = column.GetName().ToLowerInvariant();

                if (!(columnName.Equals("config") || columnName.Equals("nvalue"))) {
                    columnsMatch = false;
                }
            }
        }

        return tableMatches && columnsMatch;
    }

    /// <summary>
    /// Executes with named bindings honored; BulkInsert calls ExecuteStatement with positional
    /// naming instead.
    /// </summary>
    private OdbcErrorInfo ExecutePrepared() {
        return this.ExecuteStatement(true);
    }

    /// <summary>
    /// Drops the previous result's descriptions, then runs one row through ExecuteSingle or the
    /// whole parameter array through ExecuteBatch. A new result gets output parameters applied, an
    /// updatable wrapper and a fresh column description, and the per-row status and processed count
    /// are written when those pointers are set. Nothing runs unless the array size is positive and
    /// text has been parsed.
    /// </summary>
    private OdbcErrorInfo ExecuteStatement(bool namedOnly) {
        // false clears descriptions and cursor buffers but does not close resultSet; the out
        // argument below replaces it.
        ResetResults(false);

        // Only errors[0] is assigned below, and it is also the return value.
        OdbcErrorInfo[] errors = new OdbcErrorInfo[appParamDesc.GetArraySize()];
        int parameterOffset;
        short status;

        if (appParamDesc.GetArraySize() > 0 && parsedStatement != null) {
            parameterOffset = 1;

            if (appParamDesc.GetArraySize() == 1) {
                errors[0] = ExecuteSingle(parsedStatement, 0, 0, namedOnly, out resultSet, ref parameterOffset);
            } else {
                errors[0] = this.ExecuteBatch(parsedStatement, 0, 0, namedOnly, out resultSet, ref parameterOffset);
            }

            if (resultSet != null) {
                this.ApplyOutputParameters(parsedStatement, ref resultSet);
                updatableResults = new UpdatableResultSet(this.Connection().GetProviderConnection(), resultSet);
                this.DescribeColumns(resultSet.GetColumns());
            }

            if (implParamDesc.GetArrayStatusPtr() != IntPtr.Zero) {
                for (int i = 0; i < errors.Length; i++) {
                    // Each row gets a two-byte status: 0 without an error and 5 with one.
                    status = errors[i] == null ? (short)0 : (short)5;
                    HandleOps.WriteShort(status, implParamDesc.GetArrayStatusPtr(), i * 2);
                }
            }

            if (implParamDesc.GetRowsProcessedPtr() != IntPtr.Zero) {
                HandleOps.WriteInteger(appParamDesc.GetArraySize(), implParamDesc.GetRowsProcessedPtr(), 0);
            }
        }

        return errors[0];
    }

    /// <summary>
    /// Sets the statement to its defaults: four descriptor handles from the connection, both row
    /// descriptors owned by this statement, application descriptors marked kind 1 and
    /// implementation ones kind 2, and fixed attribute values. It then reads the ODBC version,
    /// verbosity, culture and the provider options that enable the column mapper, bit normalization
    /// and time-of-day mapping.
    /// </summary>
    private void Initialize(DriverConnection owner) {
        connection = owner;

        statement = null;
        resultSet = null;
        columnMapper = null;

        parsedStatement = null;
        statementCodePage = 0;
        cancelled = false;

        // -1 marks that no data-at-execution parameter or row is pending.
        dataAtExecParameter = -1;
        dataAtExecRow = -1;
        cursorName = null;

        appParamDesc = defaultAppParamDesc = owner.GetDescriptorHandle();
        appParamDesc.SetKind(1);
        appRowDesc = defaultAppRowDesc = owner.GetDescriptorHandle();
        appRowDesc.SetOwner(this);
        appRowDesc.SetKind(1);

        asyncEnable = 0;
        cursorScrollable = 0;
        cursorSensitivity = -2;
        cursorType = 0;
        enableAutoIpd = 0;
        fetchBookmarkPtr = IntPtr.Zero;
        implParamDesc = defaultImplParamDesc = owner.GetDescriptorHandle();
        implParamDesc.SetKind(2);
        implRowDesc = defaultImplRowDesc = owner.GetDescriptorHandle();
        implRowDesc.SetOwner(this);
        implRowDesc.SetKind(2);
        keysetSize = 0;
        maxLength = 0;
        maxRows = 0;
        metadataId = 0;
        noScan = 0;
        queryTimeout = 0;
        retrieveData = 1;
        simulateCursor = 0;
        useBookmarks = 0;
        rowsetSize = 0;

        odbcVersion = connection.GetEnvironment().GetOdbcVersion();
        lowVerbosity = connection.verbosity < OdbcLogger.Info;

        try {
            if (!string.IsNullOrEmpty(connection.GetConnectionSettings().CultureName()))
            {
                // An unknown culture name throws here, is caught, and leaves formatProvider null.
                formatProvider = System.Globalization.CultureInfo.GetCultureInfo(connection.GetConnectionSettings().CultureName());
            }
        }
        catch (Exception)
        {
            formatProvider = null;
        }

        if (this.Connection().GetProviderConnection() != null)
        {
            if (this.Connection().GetProviderConnection().GetBoolValue("SupportNativeDataType", false))
            {
                columnMapper = this.Connection().GetProviderConnection().GetPrimaryOverride();
            }

            if (this.Connection().GetProviderConnection().GetBoolValue("AllowNormalizeBitAsBool", false))
            {
                normalizeBitAsBool = true;
            }

            if (this.Connection().GetProviderConnection().GetBoolSetting(ConnectionOption.MapTimeToTimeOfDay, false))
            {
                mapTimeToTimeOfDay = true;
            }
        }
    }

    /// <summary>
    /// Fetches up to the rowset size, capped by maxRows, into bound buffers. For each row it
    /// advances the result, reads every bound column through the shared binder at the bind offset
    /// and row stride, writes the length or indicator, and derives a row status. Statuses go to the
    /// caller's array and the descriptor's, and the processed count to both count pointers. No data
    /// on the first row returns at once.
    /// </summary>
    private unsafe int FetchRows(byte* rowsProcessedPtr, byte* rowStatusArray) {
        // Leftover GetData parts from the previous row are dropped before moving on.
        ResetColumnCursors();

        OutputBinder binder;
        StringBuilder log;
        ulong bindOffset;
        int bindType, rowCount, errorRows, processedRows, row;
        OdbcErrorInfo rowError, columnFailure, result;
        short status;
        string statusText;

        if (resultSet == null) {
            return this.Complete(ReturnCodes.InvalidCursorState);
        }

        if (cancelled) {
            return this.Complete(odbcVersion == 3 ? ReturnCodes.OperationCanceled : ReturnCodes.OperationCanceledV2);
        }

        binder = null;
        log = null;
        bindOffset = 0;

        bindType = appRowDesc.GetBindType();
        // Array size 50 with maxRows 20 fetches at most 20 rows; maxRows 0 means no cap.
        rowCount = maxRows == 0 ? appRowDesc.GetArraySize() : Math.Min(appRowDesc.GetArraySize(), maxRows);

        errorRows = 0;
        processedRows = 0;

        for (row = 0; row < rowCount; row++) {
            rowError = null;
            columnFailure = null;

            if (lowVerbosity == false) {
                log = new StringBuilder();

                if (binder != null) {
                    binder.SetOutputBuilder(log);
                }
            }

            try {
                // After one MoveNext exception, fetchFailed makes every later row, and later
                // calls, report no data.
                if (fetchFailed || (resultSet.MoveNext() == false))
                {
                    rowError = ReturnCodes.NoData;

                    // With no row at all, the processed count is written as 0 and the call returns
                    // no data without writing any status.
                    if (row == 0)
                    {
                        if (implRowDesc.GetRowsProcessedPtr() != IntPtr.Zero)
                        {
                            try
                            {
                                HandleOps.WriteInteger(processedRows, implRowDesc.GetRowsProcessedPtr(), 0);
                            }
                            catch
                            {
                                if (log != null)
                                {
                                    log.AppendLine("Internal Warning: Unable to write the SQL_ATTR_ROWS_FETCHED_PTR");
                                }
                            }
                        }

                        return this.Complete(rowError);
                    }
                }
            } catch (Exception ex) {
                fetchFailed = true;
                rowError = ReturnCodes.GeneralError.WithMessage(ex.Message);

                if (log != null) {
                    log.Append("Fetching Next Row Error:").Append(rowError.GetMessage());
                }
            }

            if (rowError != null) {
                this.AddDiagnostic(rowError);
            } else {
                if (updatableResults != null)
                {
                    updatableResults.MoveNext();
                }

                // The result's RowCount is used as the number of columns; a binding beyond it ends
                // the column loop.
                int columnCount = resultSet.RowCount();

                foreach (ColumnDescriptor record in appRowDesc.GetRecords()) {
                    OdbcErrorInfo columnError = null;

                    if (record == null) {
                        continue;
                    }

                    if (record.BufferPointer == IntPtr.Zero) {
                        continue;
                    }

                    // Records numbered 0 are skipped.
                    if (record.GetStatementId() == 0) {
                        continue;
                    }

                    if (record.GetStatementId() > columnCount) {
                        break;
                    }

                    ColumnDescriptor implRecord = implRowDesc.GetRecord(record.GetStatementId(), false);

                    // The binder is set up once per call, on the first bound column: bindType is
                    // passed to SetLengthLimit and the offset read from the offset pointer to
                    // SetCharOffset.
                    if (binder == null) {
                        if (appRowDesc.GetBindOffsetPtr() != IntPtr.Zero) {
                            try {
                                bindOffset = HandleOps.ReadUInt64((byte*)appRowDesc.GetBindOffsetPtr().ToPointer());
                            } catch {
                                columnError = ReturnCodes.GeneralError.WithMessage("The memory of SQL_ATTR_ROW_BIND_OFFSET_PTR could not be 'read'");
                            }
                        }

                        binder = this.GetOutputBinder(odbcVersion, maxLength, formatProvider);
                        binder.SetLengthLimit((uint)bindType);
                        binder.SetCharOffset(bindOffset);
                        binder.SetOutputBuilder(log);
                    }

                    if (columnError == null) {
                        ByteCursor cursor = ((IColumnCache)this).GetColumnCursor(record.GetStatementId());

                        if (cursor == null) {
                            columnError = ReturnCodes.InvalidDescriptorIndex;
                        }

                        if (columnError == null) {
                            // Type 99 uses the column's default C type held by the cursor.
                            int targetType = record.TypeCode == 99 ? cursor.Variant : record.TypeCode;
                            int length = binder.ReadColumn(resultSet, cursor, targetType, row, (byte*)record.BufferPointer.ToPointer(), record.ElementSize, record, implRecord);

                            if (length == OutputBinder.NoTotalValue) {
                                columnError = binder.GetStatus();
                            } else if (cursor.Buffer != null) {
                                columnError = ReturnCodes.Truncated;
                            }

                            // Lengths are written unless the error has native code -1; a -1 length
                            // without an indicator pointer is an error that ends this row's
                            // columns.
                            if (columnError == null || columnError.GetNativeError() != -1) {
                                if (record.GetHandle() == IntPtr.Zero) {
                                    if (length == -1) {
                                        columnError = ReturnCodes.IndicatorRequired;
                                        this.AddDiagnostic(columnError);
                                        columnFailure = columnError;
                                        break;
                                    }
                                } else {
                                    try
                                    {
                                        // The indicator address is offset by the bind offset, then
                                        // by row times bindType when positive or times the pointer
                                        // size otherwise: with bindType 0 on 64-bit, row 3 writes
                                        // 24 bytes past the start.
                                        HandleOps.WriteInt(length, (byte*)record.GetHandle().ToPointer() + bindOffset, row * (bindType > 0 ? bindType : IntPtr.Size));
                                    }
                                    catch
                                    {
                                        columnError = ReturnCodes.MemoryError.WithMessage("The memory of strLen_or_Ind can't be written");
                                        this.AddDiagnostic(columnError);
                                        columnFailure = columnError;
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    if (columnError != null) {
                        this.AddDiagnostic(columnError);

                        // Only native code -1 marks the row as failed; other column errors, such
                        // as truncation, are only recorded as diagnostics.
                        if (columnError.GetNativeError() == -1) {
                            columnFailure = columnError;
                        }
                    }
                }
            }

            // Failed rows still count as processed and add to errorRows; status 3 marks a row past
            // the end.
            if (rowError == null && columnFailure == null) {
                status = 0;
                processedRows++;
            } else if (ReturnCodes.NoData.Equals(rowError)) {
                status = 3;
            } else {
                status = 5;
                processedRows++;
                errorRows++;
            }

            if (rowStatusArray != null) {
                try
                {
                    HandleOps.WriteShort(status, rowStatusArray, row * 2);
                }
                catch
                {
                    if (log != null)
                    {
                        log.AppendLine("Internal Warning: Unable to write the ptrArrayStatus");
                    }
                }
            }

            if (implRowDesc.GetArrayStatusPtr() != IntPtr.Zero) {
                try
                {
                    HandleOps.WriteShort(status, implRowDesc.GetArrayStatusPtr(), row * 2);
                }
                catch
                {
                    if (log != null)
                    {
                        log.AppendLine("Internal Warning: Unable to write the SQL_ATTR_ROW_STATUS_PTR");
                    }
                }
            }

            if (log != null) {
                if (rowError != null)
                {
                    log.AppendLine(rowError.GetMessage());
                }

                statusText = "SQL_ROW_SUCCESS";

                if (status == 5) {
                    statusText = "SQL_ROW_ERROR";
                }

                if (status == 3) {
                    statusText = "SQL_ROW_NOROW";
                }

                if (Tracer() != null) {
                    Tracer().Log(OdbcLogger.Debug, null, statusText + ", " + log.ToString());
                }
            }

            // Any row-level error, including end of data, ends the rowset early.
            if (rowError != null) {
                break;
            }
        }

        if (rowsProcessedPtr != null) {
            try
            {
                HandleOps.WriteInt(processedRows, rowsProcessedPtr, 0);
            }
            catch
            {
                if (log != null)
                {
                    log.AppendLine("Internal Warning: Unable to write the ptrRowsProcessed");
                }
            }
        }

        if (implRowDesc.GetRowsProcessedPtr() != IntPtr.Zero) {
            try
            {
                HandleOps.WriteInteger(processedRows, implRowDesc.GetRowsProcessedPtr(), 0);
            }
            catch
            {
                if (log != null)
                {
                    log.AppendLine("Internal Warning: Unable to write the SQL_ATTR_ROW_PROCESSED_PTR");
                }
            }
        }

        // With failed rows, the last diagnostic is removed and returned with first argument -1
        // when one row was requested or every processed row failed, otherwise 1; 2 failures among
        // 5 processed rows gives 1.
        if (errorRows == 0) {
            result = null;
        } else {
            result = diagnostics[diagnostics.Count - 1];
            diagnostics.RemoveAt(diagnostics.Count - 1);

            if (rowCount == 1 || errorRows == processedRows) {
                result = new OdbcErrorInfo(-1, result.GetSqlState(), result.GetMessage());
            } else {
                result = new OdbcErrorInfo(1, result.GetSqlState(), result.GetMessage());
            }
        }

        return this.Complete(result);
    }

    /// <summary>
    /// Fills the implementation row descriptor from result column metadata. When the first id is 0
    /// or less, ids are taken as 0-based and 1 is added, so ids 0, 1 and 2 become records 1, 2 and
    /// 3; otherwise ids are used as given. The cursor cache is dropped either way.
    /// </summary>
    private void DescribeColumns(ConnectionSettings5[] columns) {
        bool zeroBased;
        int ordinal;
        ColumnDescriptor record;

        if (columns != null) {
            zeroBased = true;

            if (columns.Length > 0) {
                if (columns[0].GetId() > 0) {
                    zeroBased = false;
                }
            }

            foreach (ConnectionSettings5 column in columns) {
                ordinal = column.GetId();

                if (zeroBased) {
                    ordinal++;
                }

                record = implRowDesc.GetRecord(ordinal, true);

                FillDescriptor(record, column);
            }
        }

        columnCursors = null;
    }

    /// <summary>
    /// Derives one column's descriptor fields: the provider type is mapped to an SQL type, length,
    /// precision, scale, display size and octet length come from TypeMapper, names fall back when
    /// empty, and literal prefix, suffix, radix and searchability come from the SQL type info. A
    /// mapped type name from the column mapper replaces both type names.
    /// </summary>
    private void FillDescriptor(ColumnDescriptor record, ConnectionSettings5 column) {
        int providerType, sqlType;
        SqlTypeInfo typeInfo;
        long length;
        short precision, scale;
        long displaySize, octetLength;
        string columnName, label, tableName, baseTableName, typeName, localTypeName, mappedTypeName;
        short? unsigned;
        string unsignedText;

        if (column == null) {
            return;
        }

        providerType = TypeMapper.Convert(TypeSystem.Internal, TypeSystem.Sql, column.GetPort(), 12);
        sqlType = TypeMapper.ResolveSqlType(providerType, odbcVersion, column.GetRetryCount(), this.Connection().GetConnectionSettings());

        // 0 means the provider type has no SQL mapping; this throws rather than returning an
        // error.
        if (0 == sqlType) {
            throw new SystemException(ErrorFactory5.FormatMessage("Invalid data type"));
        }

        typeInfo = new SqlTypeInfo();
        TypeMapper.Describe(sqlType, ref typeInfo);

        length = TypeMapper.ComputeLength(providerType, (long)column.GetRetryCount(), column.GetRetryDelay());

        // When mapping changed the type, the length is first normalized for the provider type,
        // then for the SQL type, and finally adjusted by connection settings.
        if (sqlType != providerType) {
            length = TypeMapper.GetAttribute(TypeAttribute.Length, providerType, length, -1, -1);
        }

        length = TypeMapper.GetAttribute(TypeAttribute.Length, sqlType, length, -1, -1);
        length = TypeMapper.AdjustLength(sqlType, length, column.AllowBatch(), this.Connection().GetConnectionSettings());

        precision = (short)TypeMapper.GetAttribute(TypeAttribute.Precision, sqlType, length, column.GetRetryDelay(), -1);
        scale = (short)TypeMapper.GetAttribute(TypeAttribute.Scale, sqlType, length, (int)precision, column.GetPoolSize());
        displaySize = TypeMapper.GetAttribute(TypeAttribute.DisplaySize, sqlType, length, (int)precision, (int)scale);
        octetLength = TypeMapper.GetAttribute(TypeAttribute.OctetLength, sqlType, length, (int)precision, (int)scale);
        octetLength = TypeMapper.AdjustOctetLength(sqlType, octetLength);

        columnName = column.GetPassword();
        label = column.GetUnitName();

        // The label falls back to the column name, and the base table name to the table name, when
        // empty.
        if (string.IsNullOrEmpty(label)) {
            label = columnName;
        }

        tableName = column.GetUsername();
        baseTableName = column.GetDisplayName();

        if (string.IsNullOrEmpty(baseTableName)) {
            baseTableName = tableName;
        }

        typeName = typeInfo.GetTypeName();
        localTypeName = typeInfo.GetLocalTypeName();

        if (columnMapper != null) {
            mappedTypeName = columnMapper.GetColumnDefault(column);

            if (mappedTypeName != null) {
                localTypeName = typeName = mappedTypeName;
            }
        }

        unsigned = null;

        // The unsigned flag is looked up only for types that define one; the text false gives 0
        // and any other text gives 1.
        if (typeInfo.GetUnsignedFlag().HasValue) {
            unsignedText = column.ResolveName("IsUnsigned");

            if (unsignedText != null) {
                unsigned = (short)(StringUtil.EqualsIgnoreCase("false", unsignedText) ? 0 : 1);
            }
        }

        record.TypeCode = (short)sqlType;
        record.SetScaleOverride(typeInfo.GetMinimumScale());
        record.Offset = displaySize;
        record.Direction = typeInfo.GetFixedPrecScale();
        record.Name = label;
        record.Size = length;
        record.Remarks = typeInfo.GetLiteralPrefix();
        record.Alias = typeInfo.GetLiteralSuffix();
        record.Label = localTypeName;
        // Pattern holds the label, which DescribeCol and ColAttribute report as the column name.
        record.Pattern = label;
        record.Catalog = columnName;
        record.Kind = (short)(column.TrackChanges() ? 1 : 0);

        short? radix = typeInfo.GetRadix();
        record.SetDigits(radix.HasValue ? (int?)radix.Value : null);
        record.ElementSize = octetLength;
        record.ValuePointer = IntPtr.Zero;
        record.SetTypeOverride(precision);
        record.Format = scale;
        record.Position = 0;
        record.Prefix = column.GetDatabase();
        record.Role = typeInfo.GetSearchable();
        record.Suffix = baseTableName;
        record.SchemaName = tableName;
        record.ColumnType = (short)sqlType;
        record.Tag = typeName;
        record.Category = (short)(column.ForceEncryption() ? 0 : 1);
        // Nullability is 1 when the label is empty and 0 otherwise.
        record.Nullability = (short)(string.IsNullOrEmpty(record.Pattern) ? 1 : 0);
        record.DefaultValue = unsigned;
    }

    /// <summary>
    /// Keeps the cursor objects but empties their buffers, so the next GetData on each column reads
    /// from the result again.
    /// </summary>
    private void ResetColumnCursors() {
        ByteCursor cursor;

        if (columnCursors == null) {
            return;
        }

        for (int i = 0; i < columnCursors.Length; i++) {
            cursor = columnCursors[i];

            if (cursor != null && cursor.Buffer != null)
            {
                cursor.Position = 0;
                cursor.Buffer = null;
            }
        }
    }

    private void CloseResults() {
        ResetResults(true);
    }

    /// <summary>
    /// Clears per-result state: an optional close of resultSet with errors ignored, the prepared
    /// descriptions, the code page, the implementation row records, cursor buffers and the fetch
    /// failure flag.
    /// </summary>
    private void ResetResults(bool closeResults) {
        if (closeResults) {
            if (resultSet != null) {
                try {
                    resultSet.Close();
                }
                catch (Exception)
                {
                }
            }

            resultSet = null;
        }

        preparedDescriptors = null;
        statementCodePage = 0;

        implRowDesc.Clear();
        ResetColumnCursors();
        fetchFailed = false;
    }

    /// <summary>
    /// Full reset before new text or a catalog call: closes results, clears the cancel flag and
    /// releases both provider statements, ignoring release errors; parsedStatement and bindings are
    /// kept.
    /// </summary>
    private void ResetStatement() {
        this.CloseResults();
        cancelled = false;

        if (statement != null) {
            try {
                statement.Release();
            } catch {
            } finally {
                statement = null;
            }
        }

        if (preparedStatement != null) {
            try {
                preparedStatement.Release();
            } catch {
            } finally {
                preparedStatement = null;
            }
        }
    }

    /// <summary>
    /// Scans parameter records for a data-at-execution binding in this row that has no data yet,
    /// records it as pending and returns NeedData. An implementation record without a matching
    /// application record also returns NeedData without recording anything.
    /// </summary>
    private OdbcErrorInfo FindDataAtExecParameter(int row) {
        List<ColumnDescriptor> records = new List<ColumnDescriptor>();
        ColumnDescriptor appRecord, implRecord;

        foreach (ColumnDescriptor record in implParamDesc.GetRecords()) {
            records.Add(record);
        }

        foreach (ColumnDescriptor record in records) {
            if (record == null) {
                continue;
            }

            appRecord = appParamDesc.GetRecord(record.GetStatementId(), false);
            implRecord = implParamDesc.GetRecord(record.GetStatementId(), false);

            if (implRecord != null && appRecord == null) {
                return ReturnCodes.NeedData;
            }

            if (appRecord != null && appRecord.IsTransientError(row) && implRecord != null && implRecord.ResultBuffer == null) {
                dataAtExecParameter = record.GetStatementId();
                dataAtExecRow = row;

                return ReturnCodes.NeedData;
            }
        }

        return null;
    }

    /// <summary>
    /// Finds result column descriptions without fetching data. It prefers a server-side prepared
    /// statement when the provider allows one; next, for Execute statements with DescribeByExecute
    /// on, it runs the call in mode 2; otherwise it builds a select in mode 2. AsWhere selects the
    /// statement's columns, AsCase adds where-clause columns, and AsFrom uses where-clause columns
    /// only. Returns null when no query can be formed.
    /// </summary>
    private DescriptorSet DescribeStatement(ParsedStatement parsed) {
        ConnectionContext context;
        ISessionFactory factory;
        SqlDialect dialect;
        ResultSet results;
        int parameterOffset;
        string sql;
        ItemList2<SqlNode> columns;
        DerivedTable select;
        List<SqlNode> whereColumns;
        DataStatement describeStatement;
        ResultSet described;

        if (parsed == null) {
            return null;
        }

        context = this.Connection().GetProviderConnection();
        factory = context.GetTransaction();
        dialect = connection.GetProviderConnection().GetSession();

        if (context.GetBoolValue("AllowPreparedStatement", false) && context.GetBoolSetting(ConnectionOption.ServerSidePrepare, true)) {
            preparedStatement = factory.CreateStatement(context, 1, parsed.GetText());
            preparedStatement.Prepare();

            // A prepare that yields no handle clears preparedStatement and falls through to the
            // other strategies.
            if (preparedStatement.GetHandle() == null) {
                preparedStatement = null;
            } else {
                return preparedStatement.GetHandle();
            }
        }

        if (parsedStatement.GetKind() == CommandKind.Execute && this.Connection().GetConnectionSettings().DescribeByExecute()) {
            parameterOffset = 1;
            ExecuteSingle(parsedStatement, 0, 2, true, out results, ref parameterOffset);

            try {
                return new DescriptorSet(OptionListHelpers.ToDescriptors(results.GetColumns()), null);
            }
            finally {
                try {
                    results.Close();
                }
                catch (Exception) {
                }
            }
        }

        sql = null;

        if (parsed.AsSelect() != null) {
            sql = parsed.GetText();
        }
        else if (parsed.AsWhere() != null)
        {
            columns = new ItemList2<SqlNode>();
            columns.AddRange(parsedStatement.GetNode().GetColumns());

            select = new DerivedTable(dialect);
            select.SetSource(parsedStatement.GetNode().GetTarget());
            select.SetColumns((ItemList2<SqlNode>)columns.Clone2());

            if (select.GetColumns().GetCount() > 0)
            {
                sql = IdentifierFormatter.ForDialect(dialect).Format(select);
            }
        }
        else if (parsed.AsCase() != null)
        {
            whereColumns = (List<SqlNode>)new RecordList2<SqlNode>();

            SqlTypeMapper.CollectLeaves(parsedStatement.GetNode().GetWhere(), whereColumns);

            columns = new ItemList2<SqlNode>();
            columns.AddRange(parsedStatement.GetNode().GetColumns());
            columns.AddRange(whereColumns);

            select = new DerivedTable(dialect);
            select.SetSource(parsedStatement.GetNode().GetTarget());
            select.SetColumns((ItemList2<SqlNode>)columns.Clone2());

            if (select.GetColumns().GetCount() > 0)
            {
                sql = IdentifierFormatter.ForDialect(dialect).Format(select);
            }
        }
        else if (parsed.AsFrom() != null)
        {
            whereColumns = (List<SqlNode>)new RecordList2<SqlNode>();

            SqlTypeMapper.CollectLeaves(parsedStatement.GetNode().GetWhere(), whereColumns);

            columns = new ItemList2<SqlNode>();
            columns.AddRange(whereColumns);

            select = new DerivedTable(dialect);
            select.SetSource(parsedStatement.GetNode().GetTarget());
            select.SetColumns((ItemList2<SqlNode>)columns.Clone2());

            if (select.GetColumns().GetCount() > 0)
            {
                sql = IdentifierFormatter.ForDialect(dialect).Format(select);
            }
        }
        else if (parsed.GetNode() == null)
        {
            // A statement without a node is described by its own text only when
            // PrepareAnyStatement is set.
            if (this.Connection().GetProviderConnection().GetBoolSetting(ConnectionOption.PrepareAnyStatement)) {
                sql = parsed.GetText();
            }
        }

        if (StringUtil.IsNullOrEmpty(sql)) {
            if (Tracer() != null) {
                Tracer().Log(OdbcLogger.Debug, "SQLPrepare", "Unable to prepare for the statement: {0}", parsedStatement.GetText());
            }

            return null;
        }

        describeStatement = factory.CreateStatement(context, 1, sql);
        describeStatement.ExecutionMode(2);

        described = describeStatement.Execute(describeStatement.GetParameters());

        // The describing result is always closed, and close errors are ignored.
        try {
            return new DescriptorSet(OptionListHelpers.ToDescriptors(described.GetColumns()), null);
        }
        finally {
            try {
                described.Close();
            }
            catch (Exception) {
            }
        }
    }

    /// <summary>
    /// Parses text into parsedStatement and records the code page. Without passthrough it rewrites
    /// procedure calls and, when automatic parameter description is on, creates one implementation
    /// parameter record per marker. A pending connection error then takes precedence. A select from
    /// msysconf is refused as not supported and sets a static flag that makes the connection
    /// read-only, possibly turning on the cache.
    /// </summary>
    private OdbcErrorInfo ParseStatement(string text, int codePage) {
        OdbcErrorInfo error = null;
        SqlDialect dialect = this.Connection().GetProviderConnection().GetSession();
        parsedStatement = ParsedStatement.ParseSingleWithEnvironment(text, dialect);

        bool passthrough = connection.GetProviderConnection().IsPassthroughEnabled();
        statementCodePage = codePage;

        OdbcErrorInfo pendingError;
        string message;

        if (passthrough == false)
        {
            try
            {
                RewriteProcedureCall(text);

                if (enableAutoIpd == 1 && parsedStatement != null)
                {
                    int parameterCount = parsedStatement.GetNode().GetParameters().Count;

                    for (int i = 0; i < parameterCount; i++)
                    {
                        implParamDesc.GetRecord(i + 1, true);
                    }
                }
            }
            catch (Exception ex)
            {
                error = ReturnCodes.SyntaxError.WithMessage(ex.Message);
            }
        }

        // Checked even after a rewrite error, and replaces it when a pending error applies.
        pendingError = CheckPendingError(this.Connection(), parsedStatement);

        if (pendingError != null)
        {
            return pendingError;
        }

        try
        {
            if (parsedStatement != null && parsedStatement.AsSelect() != null)
            {
                if (IsMSysConfQuery(parsedStatement.AsSelect()))
                {
                    ConnectionSettings3.MSysConfDetected = true;

                    if (!this.Connection().GetConnectionSettings().UseCache().HasValue)
                    {
                        this.Connection().GetConnectionSettings().SetUseCache(false);

                        if (StringUtil.ToBool(connection.GetProviderConnection().GetConnectionOption("SupportAccessLinkedMode"), true))
                        {
                            // The cache is turned back on when linked mode is supported, unless
                            // the global UseCacheInLinkedMode option is on while
                            // UseCacheInAccessLinkedMode is off.
                            if (!(OperationRegistry.FormatOptions.GetBool(ConnectionOption.UseCacheInLinkedMode) && !StringUtil.ToBool(connection.GetProviderConnection().GetConnectionOption("UseCacheInAccessLinkedMode"), false)))
                            {
                                this.Connection().GetConnectionSettings().SetUseCache(true);
                            }
                        }
                    }

                    message = "The MSysConf table is not supported by this ODBC driver.";

                    error = odbcVersion >= 3 ? ReturnCodes.NotSupported.WithMessage(message) : ReturnCodes.NotSupportedV2.WithMessage(message);
                }
            }

            // The flag is static, so once any statement sees this query, every later parse in the
            // process turns browse mode off and read-only on.
            if (ConnectionSettings3.MSysConfDetected.HasValue && ConnectionSettings3.MSysConfDetected.Value)
            {
                this.Connection().GetConnectionSettings().SetBrowseMode(false);
                this.Connection().GetConnectionSettings().SetReadOnly(true);
            }
        }
        catch (Exception ex)
        {
            preparedDescriptors = null;

            error = ReturnCodes.SyntaxError.WithMessage(ex.Message);

            if ((ex is DetailedException) == false)
            {
                error = new OdbcErrorInfo(ReturnCodes.SyntaxError.GetNativeError(), ReturnCodes.SyntaxError.GetSqlState(), (ex.Message == null) ? ReturnCodes.SyntaxError.GetMessage() : ex.Message);
            }
        }

        return error;
    }

    private void RewriteProcedureCall(string text) {
        TokenStream tokens;
        Token first;
        string callText;
        Token[] lookAhead;
        CommandKind kind;
        ColumnSchemaRow node;
        ItemList2<SqlNode> arguments;
        bool validate;
        ItemList2<ValueExpression> values;
        ColumnInfo2[] parameters;
        ColumnInfo2 parameter;
        ValueExpression value;
        string name;
        CookieJar remaining;
        string parameterName;
        bool found;
        ConnectionStringEnumerator remainingNames;
        NamedProcedureCall call;
        IdentifierFormatter formatter;
        string rewritten;

        if (this.Connection().GetProviderConnection().IsPassthroughEnabled())
        {
            return;
        }

        if (parsedStatement.GetKind() == CommandKind.Escape)
        {
            tokens = new TokenStream(text);
            first = tokens.NextToken();
            callText = text;

            if (first.Text.Equals("{"))
            {
                callText = CommandFactory.TrimEndText(CommandFactory.TrimStartText(callText.Trim(), "{"), "}");
                lookAhead = tokens.PeekTokens(2);

                // For example {? = call p(?)} becomes call p(?) before it is reparsed.
                if (lookAhead[0].MatchesText("?") && lookAhead[1].MatchesText("="))
                {
                    callText = CommandFactory.TrimStartText(CommandFactory.TrimStartText(callText.Trim(), "?").Trim(), "=").Trim();
                }

                parsedStatement = ParsedStatement.ParseSingleWithEnvironment(callText, this.Connection().GetProviderConnection().GetSession());
            }
        }

        kind = parsedStatement.GetKind();

        if (kind != CommandKind.Execute && kind != CommandKind.Call)
        {
            return;
        }

        node = parsedStatement.GetNode();
        arguments = new ItemList2<SqlNode>();

        validate = this.Connection().GetProviderConnection().GetBoolSetting(ConnectionOption.ValidateProcedureParameters, this.Connection().GetProviderConnection().GetBoolValue("ValidateStoredProcedureParameters", false));

        if (node is ProcedureInvocation)
        {
            values = node.GetParameters();
            parameters = GetProcedureParameters(node.GetTarget(), false);

            // Null means the parameter lookup failed, which is reported as a missing procedure.
            if (parameters == null)
            {
                throw ErrorFactory5.CreateException("", "The procedure '{0}' does not exist.", node.GetTarget());
            }

            for (int i = 0; i < parameters.Length; i++)
            {
                parameter = parameters[i];
                value = i < values.GetCount() ? values.GetAt(i) : null;

                if (value == null)
                {
                    // An omitted argument is an error only under validation, and only for a
                    // parameter with length 1 or 2, read-only, and no default.
                    if ((parameter.GetLength() == 1 || parameter.GetLength() == 2) && parameter.IsReadOnly() && parameter.ResolveName("default") == null && validate)
                    {
                        throw ErrorFactory5.CreateException("", "No parameter named [{0}] was found.", parameter.GetDataTypeName());
                    }
                }
                else
                {
                    name = parameter.GetDataTypeName();

                    // An argument where HasName is true becomes a reference to @ plus the
                    // procedure's parameter name; any other argument carries its value.
                    if (value.HasName())
                    {
                        arguments.Add(new ColumnExpression(name, new ValueExpression("@" + name)));
                    }
                    else
                    {
                        arguments.Add(new ColumnExpression(name, new ValueExpression(value.GetValue())));
                    }
                }
            }
        }
        else if (node is NamedProcedureCall)
        {
            parameters = GetProcedureParameters(node.GetTarget(), false);

            if (parameters == null)
            {
                throw ErrorFactory5.CreateException("", "The procedure '{0}' does not exist.", node.GetTarget());
            }

            remaining = null;

            // remaining starts with every parameter and loses each one an argument names; the
            // leftovers are checked for required ones after the loop.
            if (validate)
            {
                remaining = new CookieJar();

                foreach (ColumnInfo2 item in parameters)
                {
                    remaining.Set(item.GetDataTypeName(), item);
                }
            }

            foreach (SqlNode argument in node.GetColumns())
            {
                value = (ValueExpression)argument.GetExpression();

                if (validate)
                {
                    parameterName = SqlTypeMapper.StripAliasSuffix(argument.GetName());
                    found = false;

                    foreach (ColumnInfo2 item in parameters) {
                        if (StringUtil.EqualsIgnoreCase(parameterName, item.GetDataTypeName())) {
                            remaining.Remove(item.GetDataTypeName());
                            found = true;
                            break;
                        }
                    }

                    if (found == false) {
                        throw ErrorFactory5.CreateException("", "No parameter named [{0}] was found.", parameterName);
                    }
                }

                name = argument.GetName();

                if (value.HasName()) {
                    arguments.Add(new ColumnExpression(name, new ValueExpression("@" + name)));
                } else {
                    arguments.Add(new ColumnExpression(name, new ValueExpression(value.GetValue())));
                }
            }

            if (validate) {
                remainingNames = remaining.GetEnumerator();

                while (remainingNames.MoveNext()) {
                    parameterName = remainingNames.CurrentKey() as string;
                    parameter = (ColumnInfo2)remaining.Get(parameterName);

                    if ((parameter.GetLength() == 1 || parameter.GetLength() == 2) && parameter.IsReadOnly() && parameter.ResolveName("default") == null) {
                        throw ErrorFactory5.CreateException("", "No parameter named [{0}] was found.", parameterName);
                    }
                }
            }
        } else {
            // Any other node kind surfaces the parser's error.
            throw parsedStatement.GetError();
        }

        // Formatting with the default formatter and reparsing makes parsedStatement describe the
        // rewritten named call.
        call = new NamedProcedureCall(node.GetTarget(), arguments, this.Connection().GetProviderConnection().GetSession());
        formatter = IdentifierFormatter.Default();
        rewritten = formatter.Format(call);
        parsedStatement = ParsedStatement.ParseSingleWithEnvironment(rewritten, this.Connection().GetProviderConnection().GetSession());
    }

    /// <summary>
    /// Looks up procedure parameters through the provider's GetPrimaryKeys; on failure the error is
    /// traced and an empty array or null is returned depending on emptyOnError.
    /// </summary>
    private ColumnInfo2[] GetProcedureParameters(QualifiedName procedure, bool emptyOnError) {
        try {
            return this.Connection().GetProviderConnection().GetPrimaryKeys(procedure.GetCatalog(), procedure.GetSchema(), procedure.GetName());
        } catch (Exception ex) {
            if (Tracer() != null) {
                Tracer().Log(OdbcLogger.Info, null, "Error: GetProcedureParameters, '{0}' ", ex.Message);
            }

            return emptyOnError ? new ColumnInfo2[0] : null;
        }
    }

    /// <summary>
    /// Only when catalog is null and schema equals ProductInfo.VendorName are both replaced:
    /// catalog with the database name and schema with the server version. Any other input is left
    /// alone.
    /// </summary>
    private void ApplyDefaultCatalog(ref string catalog, ref string schema) {
        bool explicitName = (catalog != null) || (ProductInfo.VendorName.Equals(schema) == false);

        if (explicitName == false) {
            catalog = this.Connection().GetDatabaseName();
            schema = this.Connection().GetServerVersion();
        }
    }

    private string StripParameterPrefix(string name) {
        if (name != null && name.StartsWith("@")) {
            return name.Substring(1);
        }

        return name;
    }

    /// <summary>
    /// One row per provider catalog with only the first column filled; no rows when catalogs are
    /// unsupported.
    /// </summary>
    private ResultSet ListCatalogs() {
        TablesRowset rowset = new TablesRowset();
        rowset.SetConnection(this.Connection().GetProviderConnection());
        rowset.DefineColumns();

        if ((this.Connection().GetCatalogSupport() & 1) > 0) {
            ProviderEntry[] catalogs = this.Connection().GetProviderConnection().GetColumnDescriptors();

            foreach (ProviderEntry catalog in catalogs) {
                TypeMappingList row = new TypeMappingList();
                row.Add(catalog.GetName());
                row.Add(null);
                row.Add(null);
                row.Add(null);
                row.Add(null);

                rowset.AddRow(row);
            }
        }

        return rowset.Execute(connection.GetProviderConnection());
    }

    /// <summary>
    /// One row per schema with only the second column filled; no rows when schemas are unsupported.
    /// </summary>
    private ResultSet ListSchemas(string catalog) {
        TablesRowset rowset = new TablesRowset();
        rowset.SetConnection(this.Connection().GetProviderConnection());
        rowset.DefineColumns();

        if ((this.Connection().GetSchemaSupport() & 1) > 0)
        {
            FieldGroup[] schemas = this.Connection().GetProviderConnection().GetTableColumns(null);

            foreach (FieldGroup schema in schemas)
            {
                TypeMappingList row = new TypeMappingList();
                row.Add(null);
                row.Add(schema.GetAlias());
                row.Add(null);
                row.Add(null);
                row.Add(null);

                rowset.AddRow(row);
            }
        }

        return rowset.Execute(connection.GetProviderConnection());
    }

    /// <summary>
    /// Table types and then view types, one row each with only the fourth column filled.
    /// </summary>
    private ResultSet ListTableTypes()
    {
        TablesRowset rowset = new TablesRowset();
        rowset.SetConnection(this.Connection().GetProviderConnection());
        rowset.DefineColumns();

        IStringSource types = this.Connection().GetProviderConnection().GetServiceLocator();

        foreach (string type in types.GetTableTypes()) {
            TypeMappingList row = new TypeMappingList();
            row.Add(null);
            row.Add(null);
            row.Add(null);
            row.Add(type);
            row.Add(null);

            rowset.AddRow(row);
        }

        foreach (string type in types.GetViewTypes()) {
            TypeMappingList row = new TypeMappingList();
            row.Add(null);
            row.Add(null);
            row.Add(null);
            row.Add(type);
            row.Add(null);

            rowset.AddRow(row);
        }

        return rowset.Execute(connection.GetProviderConnection());
    }

    /// <summary>
    /// Selects from sys_tables with columns aliased TABLE_CAT through REMARKS. Non-empty name
    /// filters become LIKE conditions joined with AND.
    /// </summary>
    private ResultSet QueryTables(string catalog, string schema, string table, string[] tableTypes) {
        string catalogFilter = metadataId == 1 ? StringUtil.NormalizeIdentifier(catalog) : StringUtil.NormalizePattern(catalog);
        string schemaFilter = metadataId == 1 ? StringUtil.NormalizeIdentifier(schema) : StringUtil.NormalizePattern(schema);
        string tableFilter = metadataId == 1 ? StringUtil.NormalizeIdentifier(table) : StringUtil.NormalizePattern(table);

        ItemList2<SqlNode> columns = new ItemList2<SqlNode>();
        columns.Add(new ColumnExpression("CatalogName", "TABLE_CAT"));
        columns.Add(new ColumnExpression("SchemaName", "TABLE_SCHEM"));
        columns.Add(new ColumnExpression("TableName", "TABLE_NAME"));
        columns.Add(new ColumnExpression("TableType", "TABLE_TYPE"));
        columns.Add(new ColumnExpression("Description", "REMARKS"));

        List<Predicate> conditions = (List<Predicate>)new RecordList2<Predicate>();

        if (StringUtil.IsNullOrEmpty(catalogFilter) == false) {
            conditions.Add((Predicate)SqlTypeMapper.MakeCondition("CatalogName", ComparisonKind.Like, catalogFilter));
        }

        if (StringUtil.IsNullOrEmpty(schemaFilter) == false) {
            conditions.Add((Predicate)SqlTypeMapper.MakeCondition("SchemaName", ComparisonKind.Like, schemaFilter));
        }

        if (StringUtil.IsNullOrEmpty(tableFilter) == false) {
            conditions.Add((Predicate)SqlTypeMapper.MakeCondition("TableName", ComparisonKind.Like, tableFilter));
        }

        // A single table type is an equality test with single quotes trimmed; several go through
        // MakeTrimmedCondition with the quote as trim character.
        if (tableTypes != null && tableTypes.Length > 0)
        {
            if (tableTypes.Length == 1)
            {
                conditions.Add((Predicate)SqlTypeMapper.MakeCondition("TableType", ComparisonKind.Equal, tableTypes[0].Trim('\'')));
            }
            else
            {
                conditions.Add((Predicate)SqlTypeMapper.MakeTrimmedCondition("TableType", tableTypes, '\''));
            }
        }

        Predicate filter = SqlTypeMapper.JoinAll(conditions, CompareOperator.And);

        DataStatement command = CommandFactory.CreateSelect(this.Connection().GetProviderConnection(), QualifiedName.Begin("sys_tables").GetAlias(), columns, filter);

        return command.Execute(TypedValueList.Default);
    }

    /// <summary>
    /// Selects every column of sys_tablecolumns, filtered through CreateFiltered by the four
    /// normalized names.
    /// </summary>
    private ResultSet QueryColumns(string catalog, string schema, string table, string column) {
        string catalogFilter = metadataId == 1 ? StringUtil.NormalizeIdentifier(catalog) : StringUtil.NormalizePattern(catalog);
        string schemaFilter = metadataId == 1 ? StringUtil.NormalizeIdentifier(schema) : StringUtil.NormalizePattern(schema);
        string tableFilter = metadataId == 1 ? StringUtil.NormalizeIdentifier(table) : StringUtil.NormalizePattern(table);
        string columnFilter = metadataId == 1 ? StringUtil.NormalizeIdentifier(column) : StringUtil.NormalizePattern(column);

        RecordList2<string> names = new RecordList2<string>();
        names.Add("CatalogName");
        names.Add("SchemaName");
        names.Add("TableName");
        names.Add("ColumnName");

        RecordList2<string> values = new RecordList2<string>();
        values.Add(catalogFilter);
        values.Add(schemaFilter);
        values.Add(tableFilter);
        values.Add(columnFilter);

        DataStatement command = CommandFactory.CreateFiltered(connection.GetProviderConnection(), "SELECT * FROM sys_tablecolumns", names.ToArray(), values.ToArray());

        return command.Execute(command.GetParameters());
    }

    /// <summary>
    /// Same filtering as QueryColumns against sys_procedures, returning only the three name
    /// columns.
    /// </summary>
    private ResultSet QueryProcedures(string catalog, string schema, string procedure) {
        string catalogFilter = metadataId == 1 ? StringUtil.NormalizeIdentifier(catalog) : StringUtil.NormalizePattern(catalog);
        string schemaFilter = metadataId == 1 ? StringUtil.NormalizeIdentifier(schema) : StringUtil.NormalizePattern(schema);
        string procedureFilter = metadataId == 1 ? StringUtil.NormalizeIdentifier(procedure) : StringUtil.NormalizePattern(procedure);

        RecordList2<string> names = new RecordList2<string>();
        names.Add("CatalogName");
        names.Add("SchemaName");
        names.Add("ProcedureName");

        RecordList2<string> values = new RecordList2<string>();
        values.Add(catalogFilter);
        values.Add(schemaFilter);
        values.Add(procedureFilter);

        string sql = "SELECT CatalogName AS PROCEDURE_CAT, SchemaName AS PROCEDURE_SCHEM, ProcedureName AS PROCEDURE_NAME FROM sys_procedures";

        DataStatement command = CommandFactory.CreateFiltered(connection.GetProviderConnection(), sql, names.ToArray(), values.ToArray());

        return command.Execute(command.GetParameters());
    }

    /// <summary>
    /// Exact-match filters on sys_primarykeys; an empty name adds no condition.
    /// </summary>
    private ResultSet QueryPrimaryKeys(string catalog, string schema, string table) {
        ItemList2<SqlNode> columns = new ItemList2<SqlNode>();
        columns.Add(new ColumnExpression("CatalogName"));
        columns.Add(new ColumnExpression("SchemaName"));
        columns.Add(new ColumnExpression("TableName"));
        columns.Add(new ColumnExpression("ColumnName"));
        columns.Add(new ColumnExpression("KeySeq"));
        columns.Add(new ColumnExpression("KeyName"));

        List<Predicate> conditions = (List<Predicate>)new RecordList2<Predicate>();

        if (StringUtil.IsNullOrEmpty(catalog) == false)
        {
            conditions.Add((Predicate)SqlTypeMapper.MakeCondition("CatalogName", ComparisonKind.Equal, catalog));
        }

        if (StringUtil.IsNullOrEmpty(schema) == false)
        {
            conditions.Add((Predicate)SqlTypeMapper.MakeCondition("SchemaName", ComparisonKind.Equal, schema));
        }

        if (StringUtil.IsNullOrEmpty(table) == false)
        {
            conditions.Add((Predicate)SqlTypeMapper.MakeCondition("TableName", ComparisonKind.Equal, table));
        }

        Predicate filter = SqlTypeMapper.JoinAll(conditions, CompareOperator.And);

        DataStatement command = CommandFactory.CreateSelect(connection.GetProviderConnection(), QualifiedName.Begin("sys_primarykeys").GetAlias(), columns, filter);

        return command.Execute(TypedValueList.Default);
    }

    /// <summary>
    /// Direction 2 filters on referenced names and exported keys, any other direction on the
    /// table's own names and imported keys; the key-type condition is always added, so even with no
    /// names the rows are restricted by type.
    /// </summary>
    private ResultSet QueryForeignKeys(string catalog, string schema, string table, int direction) {
        ItemList2<SqlNode> columns = new ItemList2<SqlNode>();
        columns.Add(new ColumnExpression("CatalogName"));
        columns.Add(new ColumnExpression("SchemaName"));
        columns.Add(new ColumnExpression("TableName"));
        columns.Add(new ColumnExpression("ColumnName"));
        columns.Add(new ColumnExpression("PrimaryKeyName"));
        columns.Add(new ColumnExpression("ForeignKeyName"));
        columns.Add(new ColumnExpression("ReferencedCatalogName"));
        columns.Add(new ColumnExpression("ReferencedSchemaName"));
        columns.Add(new ColumnExpression("ReferencedTableName"));
        columns.Add(new ColumnExpression("ReferencedColumnName"));
        columns.Add(new ColumnExpression("KeySeq"));

        List<Predicate> conditions = (List<Predicate>)new RecordList2<Predicate>();

        if (2 == direction) {
            if (StringUtil.IsNullOrEmpty(catalog) == false) {
                conditions.Add((Predicate)SqlTypeMapper.MakeCondition("ReferencedCatalogName", ComparisonKind.Equal, catalog));
            }

            if (StringUtil.IsNullOrEmpty(schema) == false) {
                conditions.Add((Predicate)SqlTypeMapper.MakeCondition("ReferencedSchemaName", ComparisonKind.Equal, schema));
            }

            if (StringUtil.IsNullOrEmpty(table) == false) {
                conditions.Add((Predicate)SqlTypeMapper.MakeCondition("ReferencedTableName", ComparisonKind.Equal, table));
            }

            conditions.Add((Predicate)SqlTypeMapper.MakeCondition("ForeignKeyType", ComparisonKind.Equal, "FOREIGNKEY_TYPE_EXPORT"));
        } else {
            if (StringUtil.IsNullOrEmpty(catalog) == false) {
                conditions.Add((Predicate)SqlTypeMapper.MakeCondition("CatalogName", ComparisonKind.Equal, catalog));
            }

            if (StringUtil.IsNullOrEmpty(schema) == false) {
                conditions.Add((Predicate)SqlTypeMapper.MakeCondition("SchemaName", ComparisonKind.Equal, schema));
            }

            if (StringUtil.IsNullOrEmpty(table) == false) {
                conditions.Add((Predicate)SqlTypeMapper.MakeCondition("TableName", ComparisonKind.Equal, table));
            }

            conditions.Add((Predicate)SqlTypeMapper.MakeCondition("ForeignKeyType", ComparisonKind.Equal, "FOREIGNKEY_TYPE_IMPORT"));
        }

        Predicate filter = SqlTypeMapper.JoinAll(conditions, CompareOperator.And);

        DataStatement command = CommandFactory.CreateSelect(connection.GetProviderConnection(), QualifiedName.Begin("sys_foreignkeys").GetAlias(), columns, filter);

        return command.Execute(TypedValueList.Default);
    }

    /// <summary>
    /// Index query on sys_indexes with LIKE filters built from the normalized names.
    /// </summary>
    private ResultSet QueryIndexes(string catalog, string schema, string table) {
        string catalogFilter = metadataId == 1 ? StringUtil.NormalizeIdentifier(catalog) : StringUtil.NormalizePattern(catalog);
        string schemaFilter = metadataId == 1 ? StringUtil.NormalizeIdentifier(schema) : StringUtil.NormalizePattern(schema);
        string tableFilter = metadataId == 1 ? StringUtil.NormalizeIdentifier(table) : StringUtil.NormalizePattern(table);

        ItemList2<SqlNode> columns = new ItemList2<SqlNode>();
        columns.Add(new ColumnExpression("CatalogName"));
        columns.Add(new ColumnExpression("SchemaName"));
        columns.Add(new ColumnExpression("TableName"));
        columns.Add(new ColumnExpression("IndexName"));
        columns.Add(new ColumnExpression("ColumnName"));
        columns.Add(new ColumnExpression("IsUnique"));
        columns.Add(new ColumnExpression("IsPrimary"));
        columns.Add(new ColumnExpression("Type"));
        columns.Add(new ColumnExpression("SortOrder"));
        columns.Add(new ColumnExpression("Ordinal_Position"));

        List<Predicate> conditions = (List<Predicate>)new RecordList2<Predicate>();

        if (StringUtil.IsNullOrEmpty(catalogFilter) == false) {
            conditions.Add((Predicate)SqlTypeMapper.MakeCondition("CatalogName", ComparisonKind.Like, catalogFilter));
        }

        if (StringUtil.IsNullOrEmpty(schemaFilter) == false) {
            conditions.Add((Predicate)SqlTypeMapper.MakeCondition("SchemaName", ComparisonKind.Like, schemaFilter));
        }

        if (StringUtil.IsNullOrEmpty(tableFilter) == false) {
            conditions.Add((Predicate)SqlTypeMapper.MakeCondition("TableName", ComparisonKind.Like, tableFilter));
        }

        Predicate filter = SqlTypeMapper.JoinAll(conditions, CompareOperator.And);

        DataStatement command = CommandFactory.CreateSelect(this.Connection().GetProviderConnection(), QualifiedName.Begin("sys_indexes").GetAlias(), columns, filter);

        return command.Execute(TypedValueList.Default);
    }

    public static void ApplyConnectionRewrites(DriverConnection owner, ParsedStatement parsed) {
    }

    /// <summary>
    /// Re-formats statement text with the dialect's identifier quoting. Empty text, text starting
    /// with { after leading spaces, and text that parses without a node come back unchanged.
    /// Without a dialect, the quote characters come from the global format options and default to
    /// double quotes.
    /// </summary>
    public static string QuoteIdentifier(DriverConnection owner, string text, SqlDialect dialect) {
        ParsedStatement parsed;
        ColumnSchemaRow node;
        IdentifierFormatter formatter;
        NameCaseOptions options;
        string openQuote, closeQuote;

        if (string.IsNullOrEmpty(text)) {
            return text;
        }

        if (text.TrimStart(' ').StartsWith("{")) {
            return text;
        }

        parsed = ParsedStatement.ParseSingleWithEnvironment(text, dialect);
        node = parsed.GetNode();

        if (node == null) {
            return text;
        }

        formatter = IdentifierFormatter.ForDialect(dialect);

        if (dialect == null) {
            options = formatter.GetOptions();
            openQuote = OperationRegistry.FormatOptions.GetString(ConnectionOption.IdentifierQuoteOpen, "\"");
            closeQuote = OperationRegistry.FormatOptions.GetString(ConnectionOption.IdentifierQuoteClose, "\"");
            options.SetQuotePattern(openQuote + "{0}" + closeQuote);
            formatter.SetOptions(options);
        }

        ApplyConnectionRewrites(owner, parsed);
        return formatter.Format(node);
    }

    /// <summary>
    /// Returns the connection's pending error as a general error unless a parsed statement yields a
    /// command whose GetDefaultTimeout lacks bit 4, in which case it returns null. With no parsed
    /// statement the pending error always applies.
    /// </summary>
    internal static OdbcErrorInfo CheckPendingError(DriverConnection owner, ParsedStatement parsed) {
        DataStatement command;

        if (owner.GetPendingError() == null) {
            return null;
        }

        command = null;

        if (parsed != null) {
            command = new StatementFactory().CreateSimpleStatement(owner.GetProviderConnection(), parsed);
        }

        if (command != null && (command.GetDefaultTimeout() & 4) <= 0) {
            return null;
        }

        return ReturnCodes.GeneralError.WithMessage(owner.GetPendingError().GetMessage());
    }

    /// <summary>
    /// Builds the binder once with the ANSI and wide encodings; later calls return that binder and
    /// ignore their arguments.
    /// </summary>
    private OutputBinder GetOutputBinder(int version, int maximumLength, IFormatProvider provider) {
        Encoding ansiEncoding, wideEncoding;

        if (outputBinder == null) {
            ansiEncoding = Encoding.GetEncoding(DriverEnvironment.AnsiCodePage);
            wideEncoding = HandleOps.GetEncoding(DriverEnvironment.WideEncoding);
            outputBinder = new OutputBinder(ansiEncoding, wideEncoding, version, maximumLength, provider);
        }

        return outputBinder;
    }
}
}
