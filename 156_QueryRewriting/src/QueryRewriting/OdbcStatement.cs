using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;

namespace QueryRewriting
{
  /// <summary>
  /// Statement handle holding four descriptor slots, APD, ARD, IPD and IRD, each paired with an
  /// implicit descriptor from the connection so SwapDescriptor and SetDescriptor can fall back to
  /// it; as an IHandleTable it creates and caches the ColumnBinding objects that Fetch and
  /// SQLGetData read through.
  /// </summary>
  internal sealed class OdbcStatement : OdbcHandle, IHandleTable
  {
    /// <summary>
    /// Owning connection, fixed in Initialize; descriptors come from its SS(), settings and
    /// execution from its c(), and tracing from its dQL().
    /// </summary>
    private IConnection connection;
    /// <summary>
    /// Executor of the statement most recently run; ExecuteSingle releases any previous one before
    /// it creates a new one or adopts preparedExecutor, and SQLCancel forwards its cancel to it.
    /// </summary>
    private QueryExecutor2 executor;
    /// <summary>
    /// Executor created by PrepareMetadata when AllowPreparedStatement and the SupportsPrepare
    /// option allow it; ExecuteSingle takes it over once and sets this field to null, so a second
    /// SQLExecute creates a fresh executor from the command text.
    /// </summary>
    private QueryExecutor2 preparedExecutor;
    /// <summary>
    /// Rows of the current cursor, whether from execution or from a catalog call; null means no
    /// cursor, which Fetch, SQLGetData, SQLSetPos and SQLBulkOperations reject before doing any
    /// work.
    /// </summary>
    private IItemCollection resultSet;
    /// <summary>
    /// Column description built by SQLPrepare; SQLDescribeCol, SQLColAttribute and SQLNumResultCols
    /// fall back to it while resultSet is null, and SQLDescribeParam reads parameter types from it.
    /// ResetCursor sets it to null.
    /// </summary>
    private ResultMetadata metadata;
    /// <summary>
    /// Set in Initialize only when SupportNativeDataType is on; DescribeColumn takes native type
    /// names from it and SQLGetTypeInfo passes its items to the type builder.
    /// </summary>
    private IRecordResolver typeResolver;
    /// <summary>
    /// Parsed form of the current statement text; ParseStatement replaces it and
    /// RewriteProcedureCall may replace it again with a reprinted procedure call.
    /// </summary>
    private ICommandText command;
    /// <summary>
    /// Codepage given with the last parsed statement or with some catalog calls; ResetCursor puts
    /// it back to 0, and MwU.dj in BuildParameters and InsertRow through SQLBulkOperations receive
    /// it.
    /// </summary>
    private int statementCodepage;
    /// <summary>
    /// Set by SQLCancel and cleared by SQLExecute and ResetStatement; volatile so a write made on
    /// another thread is seen by Fetch and SQLPutData, which check it before working.
    /// </summary>
    private volatile bool cancelled;
    /// <summary>
    /// Data-at-execution state: -1 means no parameter is waiting, a positive value is the parameter
    /// number CheckDataAtExecution stopped on, and SQLPutData may store the encoded form -(n +
    /// 100), so parameter 3 becomes -103.
    /// </summary>
    private int pendingParameter;
    /// <summary>
    /// Parameter row that held the pending parameter, 0 for a single execution; SQLPutData passes
    /// it when reading that parameter's length indicator.
    /// </summary>
    private int pendingRow;
    /// <summary>
    /// Name from SQLSetCursorName, or the name SQLGetCursorName took from Connection().Si() the
    /// first time it found none.
    /// </summary>
    private string cursorName;
    /// <summary>
    /// Application parameter descriptor in use and the implicit one it starts as; SQLBindParameter,
    /// BuildParameters and InsertRow read and write parameter buffers through it.
    /// </summary>
    private IDescriptor apd, implicitApd;
    /// <summary>
    /// Application row descriptor in use and its implicit default; SQLBindCol fills it and Fetch
    /// walks its records to find the bound column buffers.
    /// </summary>
    private IDescriptor ard, implicitArd;
    /// <summary>
    /// Stored as 0 by SQLSetStmtAttr whatever value is requested.
    /// </summary>
    private int asyncEnable;
    /// <summary>
    /// Reported by SQLGetStmtAttr; SQLSetStmtAttr sets them to 1, 0 and -2 regardless of the
    /// request.
    /// </summary>
    private int concurrency, cursorScrollable, cursorSensitivity;
    /// <summary>
    /// cursorType stays 0 (forward only), which SQLExtendedFetch, SQLFetchScroll and SQLSetPos
    /// check; enableAutoIpd is stored as given and ParseStatement creates IPD records when it is 1.
    /// </summary>
    private int cursorType, enableAutoIpd;
    /// <summary>
    /// Always IntPtr.Zero; SQLSetStmtAttr clears it instead of storing the pointer.
    /// </summary>
    private IntPtr fetchBookmarkPtr;
    /// <summary>
    /// Implementation parameter descriptor: SQLBindParameter stores SQL type, size and direction
    /// here, and SQLPutData hands incoming data to its records.
    /// </summary>
    private IDescriptor ipd, implicitIpd;
    /// <summary>
    /// Implementation row descriptor: BindResultColumns describes each result column into it, and
    /// SQLDescribeCol and Fetch read those records.
    /// </summary>
    private IDescriptor ird, implicitIrd;
    /// <summary>
    /// Lazily filled cache indexed by column number minus one; null makes GetHandleAt size it again
    /// from resultSet, and BindResultColumns sets it to null whenever a new result is described.
    /// </summary>
    private ColumnBinding[] columnBindings;
    /// <summary>
    /// keysetSize and noscan are set to fixed values by SQLSetStmtAttr; maxLength, maxRows and
    /// metadataId are stored as given, and metadataId 1 switches catalog arguments from pattern to
    /// identifier handling.
    /// </summary>
    private int keysetSize, maxLength, maxRows, metadataId, noscan;
    /// <summary>
    /// queryTimeout is set to 0 whatever is requested; retrieveData starts at 1 and is stored as
    /// given.
    /// </summary>
    private int queryTimeout, retrieveData;
    /// <summary>
    /// rowNumber is stored from SQLSetStmtAttr; simulateCursor and useBookmarks are set to 0
    /// whatever is requested.
    /// </summary>
    private int rowNumber, simulateCursor, useBookmarks;
    /// <summary>
    /// rowsetSize comes from attribute 9; odbcVersion is read from the connection in Initialize and
    /// chooses between ODBC 2 and ODBC 3 results across the class.
    /// </summary>
    private int rowsetSize, odbcVersion;
    /// <summary>
    /// Culture named by the connection's X().O(), used when converting values; null when no name is
    /// set or the name is not a known culture.
    /// </summary>
    private IFormatProvider formatProvider;
    /// <summary>
    /// QcK cursor over resultSet, created by RunStatement after an execution returns rows;
    /// SQLSetPos needs it, and Fetch calls its I() as each row is read.
    /// </summary>
    private QcK rowCursor;
    /// <summary>
    /// Converts procedure-parameter default values in BuildParameters.
    /// </summary>
    private ValueConverter3 valueConverter;
    /// <summary>
    /// Cached by GetEncoder and shared by Fetch and SQLGetData, which each reconfigure it before
    /// use.
    /// </summary>
    private ValueEncoder encoder;
    /// <summary>
    /// Set when advancing the result throws; every later Fetch then ends at its first row with CO
    /// until ResetCursor clears it.
    /// </summary>
    private bool fetchFailed;
    /// <summary>
    /// Connection flags read once in Initialize: C bit values become booleans in BuildParameters,
    /// time parameters become TimeOfDay, and caseSensitive feeds the case-sensitivity field in
    /// DescribeColumn.
    /// </summary>
    private bool normalizeBitAsBool, useTimeOfDay, caseSensitive;

    /// <summary>
    /// All setup happens in Initialize, which needs a non-null owner able to supply four
    /// descriptors through SS().
    /// </summary>
    public OdbcStatement(IConnection owner)
    {
      Initialize(owner);
    }

    internal IConnection Connection()
    {
      return connection;
    }

    /// <summary>
    /// Direct execution: clears the previous cursor and executors, decodes the text, parses it
    /// (rewriting call syntax where needed) and runs it with parameters bound by descriptor name.
    /// </summary>
    public int SQLExecDirect(IntPtr statementText, int textLength, int codepage)
    {
      string text;
      OdbcResult error;
      int status, result;

      if (connection.dQL() != null) connection.dQL().S(LogLevel.mnm, "SQLExecDirect", "Handler: {0}, statementText: {1}, textLength: {2}, codepage: {3}", I(), statementText, textLength, codepage);
      if (connection.dQL() != null) connection.dQL().X(LogLevel.K, null, "Memory Dump(statementText): {0}", statementText, textLength, codepage);

      V();
      V();
      // Runs before decoding, so even a failed decode leaves no rows, metadata or executor from
      // the previous statement.
      ResetStatement();

      // Decodes textLength units of native text in the given codepage; a non-null result means the
      // text could not be read, and nothing is parsed.
      error = NativeMemory.X(statementText, textLength, out text, codepage);
      if (error != null)
      {
        result = S(error);
      }
      else
      {
        if (connection.dQL() != null) connection.dQL().S(LogLevel.K, "SQLExecDirect", "statementText: {0}", text);
        text = NativeMemory.I(text);
        // ParseStatement's result is turned into a return code; 0 and 1, the ODBC success and
        // success-with-information codes, let execution go ahead, so a parse warning does not stop
        // the statement, while any other code is returned unchanged.
        status = S(ParseStatement(text, codepage));
        if (status == 0 || status == 1)
          result = S(Execute());
        else
          result = status;
      }
      return result;
    }

    /// <summary>
    /// Runs the statement prepared by SQLPrepare; unlike SQLExecDirect it keeps command and
    /// preparedExecutor, so ExecuteSingle can reuse the prepared executor.
    /// </summary>
    public int SQLExecute()
    {
      int result;

      if (connection.dQL() != null) connection.dQL().S(LogLevel.mnm, "SQLExecute", "Handler: {0}", I());
      V();
      // Without this, a cancel left over from an earlier execution would make Fetch and SQLPutData
      // report cancellation for the new run.
      cancelled = false;

      result = S(Execute());
      return result;
    }

    /// <summary>
    /// Records one parameter binding: the APD record gets the C type, value pointer, buffer length
    /// and indicator pointer, and the IPD record gets the direction, SQL type, size and digits;
    /// nothing is read from the buffers until execution.
    /// </summary>
    public int SQLBindParameter(ushort parameterNumber, short inputOutputType, short valueType, short parameterType, ulong columnSize, short decimalDigits, IntPtr parameterValue, long bufferLength, IntPtr strLenOrInd)
    {
      int sqlType;
      MwK<Mww> cType;
      MwK<MwF> sqlTypeInfo;
      DescriptorRecord appRecord, implRecord;

      if (connection.dQL() != null) connection.dQL().e(LogLevel.mnm, "SQLBindParameter", "Handler: {0}, parameter: {1}, type: {2}, cType: {3}, sqlType: {4}, precision: {5}, scale: {6}, ptr: {7}, bufferLength: {8}, length: {9}", I(), parameterNumber, inputOutputType, valueType, parameterType, columnSize, decimalDigits, parameterValue, bufferLength, strLenOrInd);
      V();
      // Parameter numbers start at 1, so 0 fails with Cl before any descriptor is touched.
      if (parameterNumber <= 0)
      {
        return S(ReturnCodes.Cl);
      }
      // An SQL type of 0 is treated as 1 (SQL_CHAR).
      if (parameterType == 0)
      {
        parameterType = 1;
      }
      // 99 is SQL_C_DEFAULT: the C type is derived by mapping the SQL type through SqlTypeMap for
      // this ODBC version, and when no C type results the call fails with mnk.
      if (valueType == 99)
      {
        sqlType = SqlTypeMap.N(parameterType, odbcVersion, 0, Connection().X());
        valueType = (short)SqlTypeMap.A(MUL.Sql, MUL.CType, sqlType, 0);
        if (valueType == 0)
        {
          return S(ReturnCodes.mnk);
        }
      }
      // Both the C type and the SQL type must be known to MwM and pass the D() check; otherwise F
      // is returned before any descriptor record is requested.
      cType = MwM.p((Mww)valueType);
      if (cType == null)
      {
        return S(ReturnCodes.F);
      }
      if (!cType.D())
      {
        return S(ReturnCodes.F);
      }

      sqlTypeInfo = MwM.U((MwF)parameterType);
      if (sqlTypeInfo == null)
      {
        return S(ReturnCodes.F);
      }
      if (!sqlTypeInfo.D())
      {
        return S(ReturnCodes.F);
      }

      appRecord = apd.c(parameterNumber, true);
      // Codes 9 and 10 (the ODBC datetime and interval codes) give the record a third value from
      // cType.N(); every other code passes 0.
      switch (cType.A())
      {
        case 9:
        case 10:
          appRecord.R(cType.A(), (short)(int)cType.J(), cType.N());
          break;
        default:
          appRecord.R(cType.A(), (short)(int)cType.J(), (short)0);
          break;
      }
      // Buffer address, buffer length narrowed to int and the length/indicator pointer are stored
      // as given; the application owns that memory and it must stay valid until execution reads
      // it.
      appRecord.mns = parameterValue;
      appRecord.mob = (int)bufferLength;
      appRecord.moc = strLenOrInd;
      appRecord.X(strLenOrInd);
      // For C type 2 (SQL_C_NUMERIC) the decimal digits and the column size are also stored in the
      // APD record, with the size narrowed to short.
      if (cType.A() == 2)
      {
        appRecord.V = decimalDigits;
        appRecord.J((short)columnSize);
      }

      implRecord = ipd.c(parameterNumber, true);
      // The direction lands in q; BuildParameters sends no value when q is 4 (output) and picks
      // the BindParameter form from it, and ReadOutputParameters copies results back only for q 4.
      implRecord.q = inputOutputType;
      switch (sqlTypeInfo.A())
      {
        case 9:
        case 10:
          implRecord.R(sqlTypeInfo.A(), (short)(int)sqlTypeInfo.J(), sqlTypeInfo.N());
          break;
        default:
          implRecord.R(sqlTypeInfo.A(), (short)(int)sqlTypeInfo.J(), (short)0);
          break;
      }
      // Character and binary SQL types (-10 through -1, 1 and 12) keep columnSize in mnz; numeric
      // and floating types (2, 3, 6, 7, 8) and 1005 pass it, narrowed to short, to J.
      switch (sqlTypeInfo.A())
      {
        case -10:
        case -9:
        case -8:
        case -4:
        case -3:
        case -2:
        case -1:
        case 1:
        case 12:
          implRecord.mnz = (int)columnSize;
          break;
        case 2:
        case 3:
        case 6:
        case 7:
        case 8:
        case 1005:
          implRecord.J((short)columnSize);
          break;
      }
      // This switch keys on sqlTypeInfo.J(): for 2 and 3 decimalDigits is the scale, and for 92,
      // 93 and the interval codes 106, 110, 112 and 113, which carry fractional seconds in ODBC,
      // it goes to J instead.
      switch ((int)sqlTypeInfo.J())
      {
        case 2:
        case 3:
          implRecord.V = decimalDigits;
          break;
        case 92:
        case 93:
        case 106:
        case 110:
        case 112:
        case 113:
          implRecord.J(decimalDigits);
          break;
      }
      return S((OdbcResult)null);
    }

    /// <summary>
    /// Binds one result column into the ARD, or drops its binding when the target pointer is null.
    /// </summary>
    public int SQLBindCol(ushort columnNumber, short targetType, IntPtr targetValue, long bufferLength, IntPtr strLenOrInd)
    {
      MwK<Mww> cType;
      DescriptorRecord record;

      if (connection.dQL() != null) connection.dQL().X(LogLevel.mnm, "SQLBindCol", "Handler: {0}, columnNumber: {1}, targetType: {2}, targetValue: {3}, bufferLength: {4}, strLen_or_Ind: {5}", I(), columnNumber, targetType, targetValue, bufferLength, strLenOrInd);
      V();
      if (columnNumber < 0)
      {
        return S(ReturnCodes.Cl);
      }
      // A null target pointer is handled by ard.U for that column, as ODBC specifies for
      // unbinding, and succeeds without checking targetType.
      if (targetValue == IntPtr.Zero)
      {
        ard.U(columnNumber);
        return S((OdbcResult)null);
      }

      // Unknown or unsupported C types fail with F before the ARD is changed.
      cType = MwM.p((Mww)targetType);
      if (cType == null)
      {
        return S(ReturnCodes.F);
      }
      if (!cType.D())
      {
        return S(ReturnCodes.F);
      }

      // targetType is stored in both mof and A, and the buffer, its length and the indicator
      // pointer are kept for Fetch, which writes each fetched row into them.
      record = ard.c(columnNumber, true);
      record.q = 4;
      record.mof = targetType;
      record.A = targetType;
      record.mns = targetValue;
      record.mob = (int)bufferLength;
      record.X(strLenOrInd);
      record.moc = strLenOrInd;
      return S((OdbcResult)null);
    }

    /// <summary>
    /// Handles only SQL_ADD (4): a temporary statement on the same connection is set up from this
    /// statement's descriptors, and InsertRow builds and runs an INSERT for the table of the
    /// result's first column.
    /// </summary>
    public int SQLBulkOperations(short operation)
    {
      OdbcResult result;
      OdbcStatement bulk;

      if (connection.dQL() != null) connection.dQL().t(LogLevel.mnm, "SQLBulkOperations", "Handler: {0}, operation: {1}", I(), operation);
      V();

      result = null;
      // A result must be open, since its columns supply the table and column names for the INSERT.
      if (resultSet == null)
      {
        return S(ReturnCodes.CD);
      }
      // IDescriptor.S is called with this ARD and the new statement's APD, then with this IRD and
      // its IPD, before InsertRow runs on the new statement, which takes its parameter records
      // from its own APD and IPD.
      bulk = new OdbcStatement(connection);
      IDescriptor.S(ard, bulk.apd);
      IDescriptor.S(ird, bulk.ipd);

      switch (operation)
      {
        case 4:
          result = bulk.InsertRow(resultSet, statementCodepage);
          break;
        // Update, delete and fetch by bookmark (5, 6, 7) return Cs; any other code skips the
        // switch and reports S of a null result.
        case 5:
        case 6:
        case 7:
          return S(ReturnCodes.Cs);
      }

      return S(result);
    }

    /// <summary>
    /// Cancels the running statement: the flag is set first so Fetch and SQLPutData see it even
    /// when no executor exists, then the executor is asked to cancel.
    /// </summary>
    public int SQLCancel()
    {
      if (connection.dQL() != null) connection.dQL().S(LogLevel.mnm, "SQLCancel", "Handler: {0}", I());
      V();

      cancelled = true;
      if (executor != null)
      {
        try
        {
          executor.Cancel();
        }
        catch (Exception ex)
        {
          // A failing Cancel is traced and returns -1 (SQL_ERROR) directly, without going through
          // S, while the cancelled flag stays set.
          if (connection.dQL() != null) connection.dQL().S(LogLevel.K, "SQLCancel", "Cancel statement failed: {0}", ex.ToString());
          return -1;
        }
      }
      return 0;
    }

    /// <summary>
    /// Closes the cursor through ResetCursor, which drops rows, metadata and partial reads; unlike
    /// SQLFreeStmt with option 0 it leaves the executors in place.
    /// </summary>
    public int SQLCloseCursor()
    {
      int result;

      if (connection.dQL() != null) connection.dQL().S(LogLevel.mnm, "SQLCloseCursor", "Handler: {0}", I());
      V();

      CloseCursor();
      result = S((OdbcResult)null);
      return result;
    }

    /// <summary>
    /// Clears the statement and returns Cs, the same result SQLBulkOperations gives for codes 5 to
    /// 7; no result set is created, so a following fetch fails with CD.
    /// </summary>
    public int SQLColumnPrivileges(IntPtr catalogName, short catalogLength, IntPtr schemaName, short schemaLength, IntPtr tableName, short tableLength, IntPtr columnName, short columnLength, int codepage)
    {
      int result;

      if (connection.dQL() != null) connection.dQL().e(LogLevel.mnm, "SQLColumnPrivileges", "Handler: {0}, szCatalogName: {1}, cbCatalogName: {2}, szSchemaName: {3}, cbSchemaName: {4}, szTableName: {5}, cbTableName: {6}, szColumnName: {7}, cbColumnName: {8}, codepage: {9}", I(), catalogName, catalogLength, schemaName, schemaLength, tableName, tableLength, columnName, columnLength, codepage);
      V();

      ResetStatement();
      result = S(ReturnCodes.Cs);

      return result;
    }

    /// <summary>
    /// Answers one column attribute by building a temporary DescriptorRecord through DescribeColumn
    /// and returning either a numeric or a text field of it, chosen by fieldIdentifier; nothing in
    /// the IRD is changed.
    /// </summary>
    public int SQLColAttribute(ushort columnNumber, ushort fieldIdentifier, IntPtr characterAttribute, short bufferLength, IntPtr stringLength, IntPtr numericAttribute, int codepage)
    {
      OdbcResult result;
      ColumnInfo2[] columns;
      DescriptorRecord record;
      long? numeric;
      string text;

      if (connection.dQL() != null) connection.dQL().L(LogLevel.mnm, "SQLColAttribute", "Handler: {0}, columnNumber: {1}, fieldIdentifier: {2}, characterAttribute: {3}, bufferLength: {4}, stringLength: {5}, numericAttribute: {6}, codepage: {7}", I(), columnNumber, fieldIdentifier, characterAttribute, bufferLength, stringLength, numericAttribute, codepage);
      V();

      result = null;
      columns = null;
      // Executed rows take priority over SQLPrepare metadata; with neither, the call reports S of
      // a null result and writes nothing.
      if (resultSet != null)
      {
        columns = resultSet.GetAllItems();
      }
      else if (metadata != null)
      {
        columns = metadata.GetColumns();
      }
      if (columns != null)
      {
        if (columnNumber > 0 && columnNumber <= columns.Length)
        {
          record = new DescriptorRecord(null, columnNumber - 1);
          DescribeColumn(record, columns[columnNumber - 1]);

          numeric = null;
          text = null;
          if (record != null)
          {
            switch (fieldIdentifier)
            {
              case 11:
                numeric = record.Q;
                break;
              case 22:
                text = record.mnr;
                break;
              case 23:
                text = record.M;
                break;
              case 12:
                numeric = record.w;
                break;
              case 17:
                text = record.D;
                break;
              case 2:
                numeric = record.A;
                break;
              case 0:
              case 1001:
                numeric = ird.N();
                break;
              case 6:
                numeric = record.mnv;
                break;
              case 9:
                numeric = record.mnw;
                break;
              case 18:
                text = record.mny;
                break;
              case 3:
              case 1003:
                numeric = record.mnz;
                break;
              case 27:
                text = record.n;
                break;
              case 28:
                text = record.b;
                break;
              case 29:
                text = record.moa;
                break;
              case 1:
              case 1011:
                text = record.j;
                break;
              case 7:
              case 1008:
                numeric = record.g;
                break;
              case 32:
                numeric = record.m();
                break;
              case 1013:
                numeric = record.mob;
                break;
              case 4:
              case 1005:
                numeric = record.R();
                break;
              case 5:
              case 1006:
                numeric = record.V;
                break;
              case 16:
                text = record.K;
                break;
              case 13:
                numeric = record.B;
                break;
              case 15:
                text = record.moe;
                break;
              case 1002:
                numeric = record.mof;
                break;
              case 14:
                text = record.mog;
                break;
              case 1012:
                numeric = record.moh;
                break;
              case 8:
                numeric = record.X(record.moi, (short)0);
                break;
              case 10:
                numeric = record.C;
                break;
              case 35:
                numeric = record.mod;
                break;
              default:
                return S(ReturnCodes.w);
            }
          }

          if (numeric.HasValue && numericAttribute != IntPtr.Zero)
          {
            if (connection.dQL() != null) connection.dQL().S(LogLevel.K, null, "Value: {0}", numeric.Value);
            result = NativeMemory.bC(numeric.Value, numericAttribute, 0);
            if (result == null && stringLength != IntPtr.Zero)
              NativeMemory.U(IntPtr.Size == 8 ? (short)8 : (short)4, stringLength);
          }
          else if (text != null)
          {
            if (connection.dQL() != null) connection.dQL().S(LogLevel.K, null, "Value: {0}", text);
            result = NativeMemory.k(text, characterAttribute, (int)bufferLength, stringLength, typeof(short), true, codepage);
            if ((object)result == (object)ReturnCodes.CF)
            {
              return S(ReturnCodes.D(ReturnCodes.CF));
            }
          }
        }
        else
        {
          return S(odbcVersion == 3 ? ReturnCodes.Cl : ReturnCodes.CE);
        }
      }

      return S(result);
    }

    public int SQLColAttributes(ushort column, ushort descType, IntPtr desc, short descMax, IntPtr descLength, IntPtr numericDesc, int codepage)
    {
      int result;

      if (connection.dQL() != null) connection.dQL().L(LogLevel.mnm, "SQLColAttributes", "Handler: {0}, icol: {1}, fDescType: {2}, rgbDesc: {3}, cbDescMax: {4}, pcbDesc: {5}, pfDesc: {6}, codepage: {7}", I(), column, descType, desc, descMax, descLength, numericDesc, codepage);
      result = SQLColAttribute(column, descType, desc, descMax, descLength, numericDesc, codepage);
      return result;
    }

    public int SQLColumns(IntPtr catalogName, short nameLength1, IntPtr schemaName, short nameLength2, IntPtr tableName, short nameLength3, IntPtr columnName, short nameLength4, int codepage)
    {
      OdbcResult error;
      string catalog, schema, table, column;
      MQE builder;
      bool catalogs, schemas, nativeTypes;
      int maxNameLength;
      ColumnList<string> tables;
      IItemCollection tableRows;
      int index;
      IItemCollection columnRows;
      ColumnList2 columnList;
      MUO typeInfo;
      string name, message;

      if (connection.dQL() != null) connection.dQL().e(LogLevel.mnm, "SQLColumns", "Handler: {0}, catalogName: {1}, nameLength1: {2}, schemaName: {3}, nameLength2: {4}, tableName: {5}, nameLength3: {6}, columnName: {7}, nameLength4: {8}, codepage: {9}", I(), catalogName, nameLength1, schemaName, nameLength2, tableName, nameLength3, columnName, nameLength4, codepage);
      V();

      error = null;
      ResetStatement();
      catalog = null;
      schema = null;
      table = null;
      column = null;
      if (catalogName != IntPtr.Zero && (error = NativeMemory.X(catalogName, nameLength1, out catalog, codepage)) != null)
      {
        return S(error);
      }
      catalog = NativeMemory.I(catalog);
      if (schemaName != IntPtr.Zero && (error = NativeMemory.X(schemaName, nameLength2, out schema, codepage)) != null)
      {
        return S(error);
      }
      schema = NativeMemory.I(schema);
      if (tableName != IntPtr.Zero && (error = NativeMemory.X(tableName, nameLength3, out table, codepage)) != null)
      {
        return S(error);
      }
      table = NativeMemory.I(table);
      if (columnName != IntPtr.Zero && (error = NativeMemory.X(columnName, nameLength4, out column, codepage)) != null)
      {
        return S(error);
      }
      column = NativeMemory.I(column);

      if (connection.dQL() != null) connection.dQL().X(LogLevel.K, null, "Memory Dump(catalogName): {0}", catalogName, nameLength1, codepage);
      if (connection.dQL() != null) connection.dQL().X(LogLevel.K, null, "Memory Dump(schemaName): {0}", schemaName, nameLength2, codepage);
      if (connection.dQL() != null) connection.dQL().X(LogLevel.K, null, "Memory Dump(tableName): {0}", tableName, nameLength3, codepage);
      if (connection.dQL() != null) connection.dQL().X(LogLevel.K, null, "Memory Dump(columnName): {0}", columnName, nameLength4, codepage);
      if (connection.dQL() != null) connection.dQL().S(LogLevel.K, null, "CatalogName: {0} , SchemaName: {1} , TableName: {2} , ColumnName: {3}", catalog, schema, table, column);
      ApplyDefaultCatalog(ref catalog, ref schema);

      if (connection != null)
      {
        builder = new MQE(Connection().X(), odbcVersion, metadataId);
        builder.D(Connection().c());
        builder.dQi();
        try
        {
          catalogs = (Connection().Sn() & 1) > 0;
          schemas = (Connection().Sm() & 1) > 0;
          nativeTypes = Connection().c().GetSettingBool("SupportNativeDataType", false);
          maxNameLength = Connection().Sl();

          catalog = catalogs ? catalog : null;
          schema = schemas ? schema : null;

          tables = new ColumnList<string>();
          if (string.IsNullOrEmpty(table))
          {
            tableRows = QueryTables(catalog, schema, string.Empty, (string[])null);
            while (tableRows.IsReadOnly())
            {
              tables.Add(tableRows.GetItemAt(2));
            }
          }
          else
          {
            tables.Add((object)table);
          }
          for (index = 0; index < tables.U(); index++)
          {
            columnRows = QueryColumns(catalog, schema, tables.k(index), column);
            columnList = new ColumnList2(columnRows.GetAllItems());

            typeInfo = new MUO();
            while (columnRows.IsReadOnly())
            {
              name = (string)columnRows.GetItemAt(columnList.FindColumnIndex("ColumnName", null));
              if (maxNameLength > 0 && name != null && name.Length > maxNameLength)
              {
                message = String.Format("SQLColumns The length of column name '{0}' is greater than {1}. Skipping column. Set SqlMaxColumnNameLen to a higher value to include the column.", name, maxNameLength);
                if (connection.dQL() != null) connection.dQL().l(LogLevel.mnn, "Warning", message);
                continue;
              }
              builder.D(columnRows, catalog, schema, table, catalogs, schemas, nativeTypes, columnList, typeInfo);
            }
          }
        }
        catch (Exception ex)
        {
          if (connection.dQL() != null) connection.dQL().S(LogLevel.mnn, null, "GetColumns is failed. Error:{0}.", ex.ToString());
          error = ReturnCodes.C;
        }
        resultSet = builder.A(Connection().c());
        BindResultColumns(resultSet.GetAllItems());
      }
      else
      {
        error = ReturnCodes.V;
      }
      return S(error);
    }

    public int SQLDescribeCol(ushort columnNumber, IntPtr columnName, short bufferLength, IntPtr nameLength, IntPtr dataType, IntPtr columnSize, IntPtr decimalDigits, IntPtr nullable, int codepage)
    {
      OdbcResult error;
      DescriptorRecord record;
      ColumnInfo2[] columns;
      ColumnInfo2 column;
      OdbcResult truncated;
      string name;
      int length, written;

      if (connection.dQL() != null) connection.dQL().e(LogLevel.mnm, "SQLDescribeCol", "Handler: {0}, columnNumber: {1}, columnName: {2}, bufferLength: {3}, nameLength: {4}, dataType: {5}, columnSize: {6}, decimalDigits: {7}, nullable: {8}, codepage: {9}", I(), columnNumber, columnName, bufferLength, nameLength, dataType, columnSize, decimalDigits, nullable, codepage);
      V();

      error = null;
      record = null;
      if (resultSet == null && metadata == null)
      {
        error = ReturnCodes.Ca;
        return S(error);
      }
      if (resultSet != null)
      {
        record = ird.c(columnNumber, false);
      }
      else if (metadata != null)
      {
        columns = metadata.GetColumns();
        column = (columns != null && columnNumber > 0 && columnNumber <= columns.Length) ? columns[columnNumber - 1] : null;
        if (column != null)
        {
          record = new DescriptorRecord(null, columnNumber);
          DescribeColumn(record, column);
        }
      }
      if (record != null)
      {
        truncated = null;
        name = record.j;
        length = (record.j == null) ? 0 : record.j.Length;
        if (columnName != IntPtr.Zero)
        {
          truncated = k(ref name, bufferLength, codepage, out written);
          error = NativeMemory.k(name, columnName, written, nameLength, typeof(short), false, codepage);
        }
        if (nameLength != IntPtr.Zero)
        {
          NativeMemory.k((short)length, nameLength, 0);
        }
        if (dataType != IntPtr.Zero && (error = NativeMemory.U(record.mof, dataType)) != null)
        {
          return S(error);
        }
        if (columnSize != IntPtr.Zero && (error = NativeMemory.bC((int)record.mnz, columnSize, 0)) != null)
        {
          return S(error);
        }
        if (decimalDigits != IntPtr.Zero && (error = NativeMemory.U(record.V, decimalDigits)) != null)
        {
          return S(error);
        }
        if (nullable != IntPtr.Zero && (error = NativeMemory.U(record.g, nullable)) != null)
        {
          return S(error);
        }
        if ((object)error == (object)ReturnCodes.CF || truncated != null)
        {
          return S(ReturnCodes.D(ReturnCodes.CF));
        }

        if (!mkz)
        {
          StringBuilder builder = new StringBuilder();
          builder.Append(string.Format("columnName: {0}, ", record.j));
          builder.Append(string.Format("dataType: {0}, ", record.mof));
          builder.Append(string.Format("columnSize: {0}, ", record.mnz));
          builder.Append(string.Format("decimalDigits: {0}, ", record.V));
          builder.Append(string.Format("nullable: {0}, ", record.g));
          if (connection.dQL() != null) connection.dQL().l(LogLevel.K, null, builder.ToString());
        }
      }
      else
      {
        error = ReturnCodes.Cl;
      }
      return S(error);
    }

    public int SQLDescribeParam(ushort parameterNumber, IntPtr sqlTypePtr, IntPtr parameterSizePtr, IntPtr scalePtr, IntPtr nullablePtr)
    {
      ColumnInfo2 column;
      ColumnInfo2[] columns;
      short sqlType;
      int size;
      short scale;
      OdbcResult error;

      if (connection.dQL() != null) connection.dQL().X(LogLevel.mnm, "SQLDescribeParam", "Handler: {0}, ipar: {1}, pfSqlType: {2}, pcbParamDef: {3}, pibScale: {4}, pfNullable: {5}", I(), parameterNumber, sqlTypePtr, parameterSizePtr, scalePtr, nullablePtr);
      V();
      if (metadata == null)
      {
        return S(ReturnCodes.H);
      }
      try
      {
        column = null;
        columns = metadata.GetColumns();
        if (columns != null && columns.Length > 0)
        {
          if (parameterNumber > 0 && parameterNumber <= columns.Length)
          {
            column = columns[parameterNumber - 1];
          }
        }
        if (connection.dQL() != null) connection.dQL().S(LogLevel.K, "Info", "columnName: {0}", (column == null) ? null : column.J());
        sqlType = ZenraRa.OdbcEncoding.IsUnicode(statementCodepage) ? (short)(-8) : (short)1;
        size = 2000;
        scale = 0;
        if (column != null)
        {
          sqlType = (short)MwM.t(column.m(), odbcVersion, ZenraRa.OdbcEncoding.IsUnicode(statementCodepage), Connection().X().H());
          try
          {
            switch (sqlType)
            {
              case -6:
              case -5:
              case 4:
              case 5:
                size = Convert.ToInt32(column.H());
                break;
              case 3:
              case 7:
              case 8:
                size = Convert.ToInt32(column.H());
                scale = Convert.ToInt16(column.U());
                break;
              default:
                size = Convert.ToInt32(column.l());
                break;
            }
          }
          catch (Exception)
          {
            if (connection.dQL() != null) connection.dQL().X(LogLevel.mnn, "Error", "NumericPrecision: {0}, NumericScale: {1}, ColumnSize: {2}", column.H(), column.U(), column.l());
          }
        }
        if (connection.dQL() != null) connection.dQL().X(LogLevel.K, "Info", "sqlType: {0}, size: {1}, scale: {2}", sqlType, size, scale);
        if ((error = NativeMemory.k(sqlType, sqlTypePtr, 0)) != null)
        {
          return S(error);
        }
        if ((error = NativeMemory.bC(size, parameterSizePtr, 0)) != null)
        {
          return S(error);
        }
        if ((error = NativeMemory.k(scale, scalePtr, 0)) != null)
        {
          return S(error);
        }
      }
      catch (Exception ex)
      {
        if (connection.dQL() != null) connection.dQL().l(LogLevel.mnn, "Error:", ex.ToString());
      }
      return S((OdbcResult)null);
    }

    public unsafe int SQLExtendedFetch(ushort fetchType, long row, IntPtr rowCount, IntPtr rowStatus)
    {
      if (connection.dQL() != null) connection.dQL().c(LogLevel.mnm, "SQLExtendedFetch", "Handler: {0}, fFetchType: {1}, irow: {2}, pcrow: {3}, rgfRowStatus: {4}", I(), fetchType, row, rowCount, rowStatus);
      V();

      if (cursorType == 0 && fetchType != 1)
      {
        return S(ReturnCodes.O);
      }

      return Fetch((byte*)(void*)rowCount, (byte*)(void*)rowStatus);
    }

    public int SQLForeignKeys(IntPtr pkCatalogName, short pkCatalogLength, IntPtr pkSchemaName, short pkSchemaLength, IntPtr pkTableName, short pkTableLength, IntPtr fkCatalogName, short fkCatalogLength, IntPtr fkSchemaName, short fkSchemaLength, IntPtr fkTableName, short fkTableLength, int codepage)
    {
      OdbcResult error;
      string pkCatalog, fkCatalog, pkSchema, fkSchema, pkTable, fkTable;
      bool catalogs, schemas;
      MQO builder;
      IItemCollection rows;
      bool filterByPrimary;
      string catalogValue, schemaValue, tableValue, columnValue, pkName, fkName, refCatalog, refSchema, refTable, refColumn;
      short keySeq;
      RowValues row;

      if (connection.dQL() != null) connection.dQL().W(LogLevel.mnm, "SQLForeignKeys", "Handler: {0}, szPkCatalogName: {1}, cbPkCatalogName: {2}, szPkSchemaName: {3}, cbPkSchemaName: {4}, szPkTableName: {5}, cbPkTableName: {6}, szFkCatalogName: {7}, cbFkCatalogName: {8}, szFkSchemaName: {9}, cbFkSchemaName: {10}, szFkTableName: {11}, cbFkTableName: {12}, codepage: {13}", I(), pkCatalogName, pkCatalogLength, pkSchemaName, pkSchemaLength, pkTableName, pkTableLength, fkCatalogName, fkCatalogLength, fkSchemaName, fkSchemaLength, fkTableName, fkTableLength, codepage);
      V();

      error = null;
      ResetStatement();
      pkCatalog = null;
      fkCatalog = null;
      pkSchema = null;
      fkSchema = null;
      pkTable = null;
      fkTable = null;
      if (pkCatalogName != IntPtr.Zero && (error = NativeMemory.X(pkCatalogName, pkCatalogLength, out pkCatalog, codepage)) != null)
      {
        return S(error);
      }
      if (fkCatalogName != IntPtr.Zero && (error = NativeMemory.X(fkCatalogName, fkCatalogLength, out fkCatalog, codepage)) != null)
      {
        return S(error);
      }
      if (pkSchemaName != IntPtr.Zero && (error = NativeMemory.X(pkSchemaName, pkSchemaLength, out pkSchema, codepage)) != null)
      {
        return S(error);
      }
      if (fkSchemaName != IntPtr.Zero && (error = NativeMemory.X(fkSchemaName, fkSchemaLength, out fkSchema, codepage)) != null)
      {
        return S(error);
      }
      if (pkTableName != IntPtr.Zero && (error = NativeMemory.X(pkTableName, pkTableLength, out pkTable, codepage)) != null)
      {
        return S(error);
      }
      if (fkTableName != IntPtr.Zero && (error = NativeMemory.X(fkTableName, fkTableLength, out fkTable, codepage)) != null)
      {
        return S(error);
      }

      if (connection.dQL() != null) connection.dQL().X(LogLevel.K, null, "szPkCatalogName: {0}", pkCatalogName, pkCatalogLength, codepage);
      if (connection.dQL() != null) connection.dQL().X(LogLevel.K, null, "szPkSchemaName: {0}", pkSchemaName, pkSchemaLength, codepage);
      if (connection.dQL() != null) connection.dQL().X(LogLevel.K, null, "szPkTableName: {0}", pkTableName, pkTableLength, codepage);
      if (connection.dQL() != null) connection.dQL().X(LogLevel.K, null, "szFkCatalogName: {0}", fkCatalogName, fkCatalogLength, codepage);
      if (connection.dQL() != null) connection.dQL().X(LogLevel.K, null, "szFkSchemaName: {0}", fkSchemaName, fkSchemaLength, codepage);
      if (connection.dQL() != null) connection.dQL().X(LogLevel.K, null, "szFkTableName: {0}", fkTableName, fkTableLength, codepage);
      if (connection.dQL() != null) connection.dQL().X(LogLevel.K, null, "PkCatalogName: {0}, PkSchemaName: {1}, PkTableName: {2}, FkCatalogName: {3}, FkSchemaName: {4}, FkTableName: {5}", pkCatalog, pkSchema, pkTable, fkCatalog, fkSchema, fkTable);

      if (!Connection().S())
      {
        return S(ReturnCodes.Cy);
      }

      catalogs = (Connection().Sn() & 1) > 0;
      schemas = (Connection().Sm() & 1) > 0;

      pkCatalog = catalogs ? pkCatalog : null;
      fkCatalog = catalogs ? fkCatalog : null;
      pkSchema = schemas ? pkSchema : null;
      fkSchema = schemas ? fkSchema : null;

      builder = new MQO();
      builder.D(Connection().c());
      builder.dQi();

      rows = null;
      filterByPrimary = false;
      if (Connection().c().GetSettingBool("enableforeignkeydetection", false))
      {
        if (!StringUtil2.CZ(fkTable) && !StringUtil2.CZ(pkTable))
        {
          try
          {
            filterByPrimary = true;
            rows = QueryForeignKeys(fkCatalog, fkSchema, fkTable, 1);
          }
          catch (Exception ex)
          {
            return S(ReturnCodes.C.p(ex.ToString()));
          }
        }
        else if (!StringUtil2.CZ(pkTable))
        {
          try
          {
            rows = QueryForeignKeys(pkCatalog, pkSchema, pkTable, 2);
          }
          catch (Exception ex)
          {
            return S(ReturnCodes.C.p(ex.ToString()));
          }
        }
        else if (!StringUtil2.CZ(fkTable))
        {
          try
          {
            rows = QueryForeignKeys(fkCatalog, fkSchema, fkTable, 1);
          }
          catch (Exception ex)
          {
            return S(ReturnCodes.C.p(ex.ToString()));
          }
        }
      }

      if (rows != null)
      {
        while (rows.IsReadOnly())
        {
          catalogValue = (string)rows.GetItemPair(0, 16);
          schemaValue = (string)rows.GetItemPair(1, 16);
          tableValue = (string)rows.GetItemPair(2, 16);
          columnValue = (string)rows.GetItemPair(3, 16);
          pkName = (string)rows.GetItemPair(4, 16);
          fkName = (string)rows.GetItemPair(5, 16);
          refCatalog = (string)rows.GetItemPair(6, 16);
          refSchema = (string)rows.GetItemPair(7, 16);
          refTable = (string)rows.GetItemPair(8, 16);
          refColumn = (string)rows.GetItemPair(9, 16);
          keySeq = (short)rows.GetItemPair(10, 10);

          short? updateRule = null, deleteRule = null, deferrability = null;

          if (filterByPrimary && !(StringUtil2.uQ(refTable, pkTable) && (!schemas || StringUtil2.CZ(pkSchema) || StringUtil2.uQ(refSchema, pkSchema)) && (!catalogs || StringUtil2.CZ(pkCatalog) || StringUtil2.uQ(refCatalog, pkCatalog))))
          {
            continue;
          }

          row = new RowValues();
          row.Add(refCatalog);
          row.Add(refSchema);
          row.Add(refTable);
          row.Add(refColumn);
          row.Add(catalogValue);
          row.Add(schemaValue);
          row.Add(tableValue);
          row.Add(columnValue);
          row.Add(keySeq);
          row.Add(updateRule);
          row.Add(deleteRule);
          row.Add(fkName);
          row.Add(pkName);
          row.Add(deferrability);
          builder.I(row);
        }
      }

      resultSet = builder.A(Connection().c());
      BindResultColumns(resultSet.GetAllItems());
      return S(error);
    }

    public int SQLFreeHandle()
    {
      int result;

      if (connection.dQL() != null) connection.dQL().S(LogLevel.mnm, "SQLFreeHandle", "Handler: {0}, handleType: SQL_HANDLE_STMT(3)", I());
      result = FreeStatement();
      return result;
    }

    public int SQLFreeStmt(ushort option)
    {
      OdbcResult error;

      if (connection.dQL() != null) connection.dQL().t(LogLevel.mnm, "SQLFreeStmt", "Handler: {0}, option: {1}", I(), option);
      V();

      error = null;
      switch (option)
      {
        case 0: // SQL_CLOSE
          ResetStatement();
          break;
        case 2: // SQL_UNBIND
          ard.uk();
          break;
        case 3: // SQL_RESET_PARAMS
          break;
        case 1: // SQL_DROP
          return FreeStatement();
        default:
          error = ReturnCodes.y;
          break;
      }

      return S(error);
    }

    public unsafe int SQLFetch()
    {
      int result;

      if (connection.dQL() != null) connection.dQL().S(LogLevel.mnm, "SQLFetch", "Handler: {0}", I());
      V();

      result = Fetch(null, null);
      return result;
    }

    public unsafe int SQLFetchScroll(short fetchOrientation, long fetchOffset)
    {
      if (connection.dQL() != null) connection.dQL().X(LogLevel.mnm, "SQLFetchScroll", "Handler: {0}, fetchOrientation: {1}, fetchOffset: {2}", I(), fetchOrientation, fetchOffset);
      V();

      if (cursorType == 0 && fetchOrientation != 1)
      {
        return S(ReturnCodes.O);
      }

      return Fetch(null, null);
    }

    public int SQLGetCursorName(IntPtr cursorNameBuffer, short bufferLength, IntPtr nameLength, int codepage)
    {
      OdbcResult error;
      string name;
      int length, written;
      OdbcResult truncated;
      int result;

      if (connection.dQL() != null) connection.dQL().c(LogLevel.mnm, "SQLGetCursorName", "Handler: {0}, cursorName: {1}, bufferLength: {2}, nameLength: {3}, codepage: {4}", I(), cursorNameBuffer, bufferLength, nameLength, codepage);

      V();
      error = null;

      if (string.IsNullOrEmpty(cursorName))
        cursorName = Connection().Si();

      name = cursorName;
      length = cursorName.Length;
      truncated = k(ref name, bufferLength, codepage, out written);
      if (connection.dQL() != null) connection.dQL().S(LogLevel.K, null, "cursorName: {1}", cursorName);
      error = NativeMemory.k(name, cursorNameBuffer, written, nameLength, typeof(short), false, codepage);
      if (nameLength != IntPtr.Zero)
        NativeMemory.k((short)length, nameLength, 0);

      if ((object)error == (object)ReturnCodes.CF || truncated != null)
        result = S(ReturnCodes.D(ReturnCodes.CF));
      else
        result = S(error);

      return result;
    }

    public unsafe int SQLGetData(ushort columnNumber, short targetType, IntPtr targetValue, long bufferLength, IntPtr strLenOrInd, int codepage)
    {
      StringBuilder trace;
      ColumnBinding binding;
      ValueEncoder valueEncoder;
      OdbcResult error;
      byte* target;
      int written, total;

      if (mkz)
      {
        trace = null;
      }
      else
      {
        trace = new StringBuilder();
        if (connection.dQL() != null) connection.dQL().U(LogLevel.mnm, "SQLGetData", "Handler: {0}, columnNumber: {1}, targetType: {2}, targetValue: {3}, bufferLength: {4}, strLen_or_Ind: {5}, codepage: {6}", I(), columnNumber, targetType, targetValue, bufferLength, strLenOrInd, codepage);
      }

      V();
      if (columnNumber <= 0)
      {
        return S(ReturnCodes.Cl);
      }
      if (resultSet == null)
      {
        return S(ReturnCodes.CD);
      }
      binding = ((IHandleTable)this).GetHandleAt(columnNumber);
      if (binding == null)
      {
        return S(ReturnCodes.Cl);
      }
      if (targetType == 99)
      {
        targetType = binding.D;
      }

      valueEncoder = GetEncoder(odbcVersion, maxLength, formatProvider);
      valueEncoder.S(trace);
      valueEncoder.I(0ul);
      valueEncoder.k(0ul);

      error = null;
      target = (byte*)(void*)targetValue;
      written = 0;
      total = 0;
      if (binding.C == null)
      {
        written = valueEncoder.g(resultSet, binding, targetType, 0, target, bufferLength, ard.c(columnNumber, false), ird.c(columnNumber, false));
        if (binding.C == null)
        {
          binding.C = ColumnBinding.g;
          total = written;
        }
        else
        {
          binding.F = 0;
          total = written + binding.C.Length;
        }
      }
      else if (binding.V())
      {
        total = binding.C.Length - binding.F;
        fixed (byte* data = binding.C)
        {
          written = valueEncoder.W(data + binding.F, total, targetType, target, bufferLength);
          binding.F += written;
        }
      }
      else
      {
        binding.C = ColumnBinding.g;
        error = ReturnCodes.CO;
      }
      if (error == null)
      {
        if (written == ValueEncoder.t)
        {
          error = valueEncoder.Y();
          if (trace != null)
          {
            trace.Append("Internal Error:").Append(error.D());
          }
        }
      }

      if (error == null)
      {
        if (strLenOrInd == IntPtr.Zero)
        {
          if (written == -1)
          {
            error = ReturnCodes.CG;
          }
        }
        else
        {
          try
          {
            NativeMemory.bb(total, (byte*)(void*)strLenOrInd, 0);
          }
          catch
          {
            error = ReturnCodes.E.p("The memory of strLen_or_Ind can't be written");
          }
        }
      }
      if (error == null)
      {
        if (binding.V())
        {
          error = ReturnCodes.D(ReturnCodes.CF);
          if (trace != null)
          {
            trace.Append(string.Format("Continue: 01004, columnNumber: {0}, ", columnNumber));
          }
        }
      }
      if (trace != null)
      {
        trace.Append(string.Format("Memory(targetValue): {0}, ", OdbcHandle.S(targetValue, (int)bufferLength)));
        trace.Append(string.Format("Memory(strLen_or_Ind): {0}, ", OdbcHandle.S(strLenOrInd, IntPtr.Size)));
        if (connection.dQL() != null) connection.dQL().l(LogLevel.K, null, trace.ToString());
      }
      return S(error);
    }

    public int SQLGetStmtAttr(int attribute, IntPtr value, int bufferLength, IntPtr stringLength, int codepage)
    {
      OdbcResult error;
      MUU attributeValue;
      int result;

      if (connection.dQL() != null) connection.dQL().X(LogLevel.mnm, "SQLGetStmtAttr", "Handler: {0}, attribute: {1}, value: {2}, bufferLength: {3}, stringLength: {4}, codepage: {5}", I(), attribute, value, bufferLength, stringLength, codepage);
      V();

      error = null;
      attributeValue = null;

      switch (attribute)
      {
        case 10011:
          attributeValue = new MUU(attribute, Gzz.Pointer, apd.I());
          break;
        case 10010:
          attributeValue = new MUU(attribute, Gzz.Pointer, ard.I());
          break;
        case 4:
          attributeValue = new MUU(attribute, Gzz.Integer, asyncEnable);
          break;
        case 7:
          attributeValue = new MUU(attribute, Gzz.Integer, concurrency);
          break;
        case -1:
          attributeValue = new MUU(attribute, Gzz.Integer, cursorScrollable);
          break;
        case -2:
          attributeValue = new MUU(attribute, Gzz.Integer, cursorSensitivity);
          break;
        case 6:
          attributeValue = new MUU(attribute, Gzz.Integer, cursorType);
          break;
        case 15:
          attributeValue = new MUU(attribute, Gzz.Integer, enableAutoIpd);
          break;
        case 16:
          attributeValue = new MUU(attribute, Gzz.Pointer, fetchBookmarkPtr);
          break;
        case 10013:
          attributeValue = new MUU(attribute, Gzz.Pointer, ipd.I());
          break;
        case 10012:
          attributeValue = new MUU(attribute, Gzz.Pointer, ird.I());
          break;
        case 8:
          attributeValue = new MUU(attribute, Gzz.Integer, keysetSize);
          break;
        case 3:
          attributeValue = new MUU(attribute, Gzz.Integer, maxLength);
          break;
        case 1:
          attributeValue = new MUU(attribute, Gzz.Integer, maxRows);
          break;
        case 10014:
          attributeValue = new MUU(attribute, Gzz.Integer, metadataId);
          break;
        case 2:
          attributeValue = new MUU(attribute, Gzz.Integer, noscan);
          break;
        case 17:
          attributeValue = new MUU(attribute, Gzz.Pointer, apd.X());
          break;
        case 18:
          attributeValue = new MUU(attribute, Gzz.Integer, apd.c());
          break;
        case 19:
          attributeValue = new MUU(attribute, Gzz.Pointer, apd.D());
          break;
        case 20:
          attributeValue = new MUU(attribute, Gzz.Pointer, ipd.D());
          break;
        case 21:
          attributeValue = new MUU(attribute, Gzz.Pointer, ipd.W());
          break;
        case 22:
          attributeValue = new MUU(attribute, Gzz.Integer, apd.k());
          break;
        case 0:
          attributeValue = new MUU(attribute, Gzz.Integer, queryTimeout);
          break;
        case 11:
          attributeValue = new MUU(attribute, Gzz.Integer, retrieveData);
          break;
        case 27:
          attributeValue = new MUU(attribute, Gzz.Integer, ard.k());
          break;
        case 23:
          attributeValue = new MUU(attribute, Gzz.Pointer, ard.X());
          break;
        case 5:
          attributeValue = new MUU(attribute, Gzz.Integer, ard.c());
          break;
        case 14:
          attributeValue = new MUU(attribute, Gzz.Integer, rowNumber);
          break;
        case 24:
          attributeValue = new MUU(attribute, Gzz.Pointer, ard.D());
          break;
        case 25:
          attributeValue = new MUU(attribute, Gzz.Pointer, ird.D());
          break;
        case 26:
          attributeValue = new MUU(attribute, Gzz.Pointer, ird.W());
          break;
        case 10:
          attributeValue = new MUU(attribute, Gzz.Integer, simulateCursor);
          break;
        case 12:
          attributeValue = new MUU(attribute, Gzz.Integer, useBookmarks);
          break;
        case 9:
          attributeValue = new MUU(attribute, Gzz.Integer, rowsetSize);
          break;
        default:
          error = ReturnCodes.y;
          break;
      }

      if (error != null)
      {
        result = S(error);
      }
      else
      {
        if (connection.dQL() != null) connection.dQL().S(LogLevel.K, null, "Value:{0}", attributeValue != null && attributeValue.A() != null ? attributeValue.A().ToString() : "<NULL>");
        if (attributeValue != null)
        {
          error = NativeMemory.U(attributeValue, value, (short)bufferLength, stringLength, typeof(int), codepage);
        }
        result = S(error);
      }

      return result;
    }

    public int SQLGetTypeInfo(short dataType, int codepage)
    {
      MQn builder;
      int result;

      if (connection.dQL() != null) connection.dQL().X(LogLevel.mnm, "SQLGetTypeInfo", "Handler: {0}, dataType: {1}, codepage:{2}", I(), dataType, codepage);
      V();
      ResetStatement();

      builder = new MQn(connection.X());
      builder.D(Connection().c());
      builder.dQi();
      if (this.typeResolver != null && this.typeResolver.GetItems() != null)
      {
        builder.D((int)dataType, this.typeResolver.GetItems(), odbcVersion, Connection().X());
      }
      else
      {
        builder.D((int)dataType);
      }

      resultSet = builder.A(Connection().c());
      statementCodepage = codepage;
      BindResultColumns(resultSet.GetAllItems());

      result = S((OdbcResult)null);
      return result;
    }

    public int SQLMoreResults()
    {
      int result;

      if (connection.dQL() != null) connection.dQL().S(LogLevel.mnm, "SQLMoreResults", "Handler: {0}", I());
      V();

      if (connection.dQL() != null) connection.dQL().l(LogLevel.K, null, "SQL_NO_DATA");
      result = 100;

      return result;
    }

    public int SQLNumResultCols(IntPtr columnCount)
    {
      OdbcResult error;
      int count;

      if (connection.dQL() != null) connection.dQL().t(LogLevel.mnm, "SQLNumResultCols", "Handler: {0}, columnCount: {1}", I(), columnCount);
      V();
      error = null;
      count = 0;
      if (resultSet != null)
      {
        ColumnInfo2[] columns = resultSet.GetAllItems();
        count = columns == null ? 0 : columns.Length;
      }
      else if (metadata != null && metadata.GetColumns() != null)
      {
        count = metadata.GetColumns().Length;
      }
      else if (command != null && command.l() != null)
      {
        count = command.l().Th().Count;
      }
      if (connection.dQL() != null) connection.dQL().S(LogLevel.K, null, "columnCount: {0}", count);
      error = NativeMemory.U((short)count, columnCount);

      return S(error);
    }

    public int SQLNumParams(IntPtr parameterCount)
    {
      int count;

      if (connection.dQL() != null) connection.dQL().t(LogLevel.mnm, "SQLNumParams", "Handler: {0}, pcpar: {1}", I(), parameterCount);
      V();

      count = 0;
      if (command != null && command.c() != null)
      {
        count = command.c().D().Count;
        if (connection.dQL() != null) connection.dQL().S(LogLevel.K, null, "pcpar: {0}", count);
      }
      else
      {
        return S(ReturnCodes.K);
      }

      return S(NativeMemory.U((short)count, parameterCount));
    }

    public int SQLParamData(IntPtr value)
    {
      OdbcResult result;
      OdbcResult written;
      int index;
      DescriptorRecord record;

      if (connection.dQL() != null) connection.dQL().t(LogLevel.mnm, "SQLParamData", "Handler: {0}, value: {1}", I(), value);
      V();
      pendingParameter = -1;
      result = Execute();
      if (result == null)
      {
        return S(result);
      }
      if (result.U() != 99)
      {
        return S(result);
      }

      index = pendingParameter;
      record = apd.c(index, true);
      if (record.mns != IntPtr.Zero)
      {
        written = NativeMemory.bV(record.mns, value, 0);
        result = written != null ? written : result;
      }

      return S(result);
    }

    public int SQLPrepare(IntPtr statementText, int textLength, int codepage)
    {
      string text;
      OdbcResult error;

      if (connection.dQL() != null) connection.dQL().S(LogLevel.mnm, "SQLPrepare", "Handler: {0}, statementText: {1}, textLength: {2}, codepage: {3}", I(), statementText, textLength, codepage);
      V();
      ResetStatement();

      error = NativeMemory.X(statementText, textLength, out text, codepage);
      if (error != null)
      {
        return S(error);
      }
      if (connection.dQL() != null) connection.dQL().S(LogLevel.K, "SQLPrepare", "statementText: {0}", text);
      error = ParseStatement(text, codepage);
      if (error == null)
      {
        try
        {
          metadata = PrepareMetadata(command);
        }
        catch (Exception ex)
        {
          metadata = null;
          error = ReturnCodes.CV.p(ex.ToString());
          if (!(ex is LogException))
          {
            error = new OdbcResult(ReturnCodes.CV.U(), ReturnCodes.CV.m(), ex.ToString() == null ? ReturnCodes.CV.D() : ex.ToString());
          }
        }
      }

      return S(error);
    }

    public int SQLPrimaryKeys(IntPtr catalogName, short catalogLength, IntPtr schemaName, short schemaLength, IntPtr tableName, short tableLength, int codepage)
    {
      string catalog, schema, table;
      OdbcResult error;
      MQb builder;
      bool catalogs, schemas;
      IItemCollection rows;
      string catalogValue, schemaValue, tableValue, columnValue;
      short keySeq;
      RowValues row;

      if (connection.dQL() != null) connection.dQL().L(LogLevel.mnm, "SQLPrimaryKeys", "Handler: {0}, szCatalogName: {1}, cbCatalogName: {2}, szSchemaName: {3}, cbSchemaName: {4}, szTableName: {5}, cbTableName: {6}, codepage: {7}", I(), catalogName, catalogLength, schemaName, schemaLength, tableName, tableLength, codepage);
      V();

      ResetStatement();
      catalog = null;
      schema = null;
      table = null;
      error = null;
      if (catalogName != IntPtr.Zero && (error = NativeMemory.X(catalogName, catalogLength, out catalog, codepage)) != null)
      {
        return S(error);
      }
      if (schemaName != IntPtr.Zero && (error = NativeMemory.X(schemaName, schemaLength, out schema, codepage)) != null)
      {
        return S(error);
      }
      if (tableName != IntPtr.Zero && (error = NativeMemory.X(tableName, tableLength, out table, codepage)) != null)
      {
        return S(error);
      }

      if (!Connection().S())
      {
        return S(ReturnCodes.Cy);
      }

      if (connection.dQL() != null) connection.dQL().X(LogLevel.K, null, "szCatalogName: {0}", catalogName, catalogLength, codepage);
      if (connection.dQL() != null) connection.dQL().X(LogLevel.K, null, "szSchemaName: {0}", schemaName, schemaLength, codepage);
      if (connection.dQL() != null) connection.dQL().X(LogLevel.K, null, "szTableName: {0}", tableName, tableLength, codepage);
      if (connection.dQL() != null) connection.dQL().X(LogLevel.K, null, "CatalogName: {0}, SchemaName: {1}, TableName: {2}", catalog, schema, table);

      builder = new MQb();
      builder.D(Connection().c());
      builder.dQi();

      catalogs = (Connection().Sn() & 1) > 0;
      schemas = (Connection().Sm() & 1) > 0;

      catalog = catalogs ? catalog : null;
      schema = schemas ? schema : null;

      try
      {
        rows = QueryPrimaryKeys(catalog, schema, table);
      }
      catch (Exception ex)
      {
        return S(ReturnCodes.C.p(ex.ToString()));
      }

      while (rows.IsReadOnly())
      {
        catalogValue = (string)rows.GetItemPair(0, 16);
        schemaValue = (string)rows.GetItemPair(1, 16);
        tableValue = (string)rows.GetItemPair(2, 16);
        columnValue = (string)rows.GetItemPair(3, 16);
        keySeq = (short)rows.GetItemPair(4, 10);
        string keyName = (string)rows.GetItemPair(5, 16);

        row = new RowValues();
        row.Add(catalogs ? catalogValue : null);
        row.Add(schemas ? schemaValue : null);
        row.Add(tableValue);
        row.Add(columnValue);
        row.Add(keySeq);
        row.Add(keyName);

        builder.I(row);
      }

      resultSet = builder.A(connection.c());
      BindResultColumns(resultSet.GetAllItems());
      return S(error);
    }

    /// <summary>
    /// Lists procedures. Bit 2 of the capability masks applies to procedure calls, unlike bit 1
    /// used by table functions. The procedure name argument is used as a filter.
    /// </summary>
    public int SQLProcedures(IntPtr catalogName, short catalogLength, IntPtr schemaName, short schemaLength, IntPtr procName, short procLength, int codepage)
    {
      OdbcResult error;
      string catalog, schema, procedure;
      MQP builder;
      bool catalogs, schemas;
      IItemCollection rows;
      RowValues row;

      if (connection.dQL() != null) connection.dQL().L(LogLevel.mnm, "SQLProcedures", "Handler: {0}, szCatalogName: {1}, cbCatalogName: {2}, szSchemaName: {3}, cbSchemaName: {4}, szProcName: {5}, cbProcName: {6}, codepage: {7}", I(), catalogName, catalogLength, schemaName, schemaLength, procName, procLength, codepage);
      V();

      ResetStatement();
      error = null;

      catalog = null;
      schema = null;
      procedure = null;
      if (catalogName != IntPtr.Zero && (error = NativeMemory.X(catalogName, catalogLength, out catalog, codepage)) != null)
        return S(error);
      if (schemaName != IntPtr.Zero && (error = NativeMemory.X(schemaName, schemaLength, out schema, codepage)) != null)
        return S(error);
      if (procName != IntPtr.Zero && (error = NativeMemory.X(procName, procLength, out procedure, codepage)) != null)
        return S(error);

      if (!Connection().S())
      {
        return S(ReturnCodes.Cy);
      }

      builder = new MQP();
      builder.D(Connection().c());
      builder.dQi();
      catalogs = (Connection().Sn() & 2) > 0;
      schemas = (Connection().Sm() & 2) > 0;

      for (rows = QueryProcedures(catalogs ? catalog : null, schemas ? schema : null, procedure); rows.IsReadOnly(); )
      {
        row = new RowValues();
        row.Add(catalogs ? rows.GetItemAt(0) : null);
        row.Add(schemas ? rows.GetItemAt(1) : null);
        row.Add(rows.GetItemAt(2));
        row.Add(string.Empty);
        row.Add(string.Empty);
        row.Add(string.Empty);
        row.Add(string.Empty);
        row.Add(1);
        builder.I(row);
      }

      resultSet = builder.A(Connection().c());
      BindResultColumns(resultSet.GetAllItems());
      return S(error);
    }

    public int SQLProcedureColumns(IntPtr catalogName, short catalogLength, IntPtr schemaName, short schemaLength, IntPtr procName, short procLength, IntPtr columnName, short columnLength, int codepage)
    {
      OdbcResult error;
      string catalog, schema, procedure, column;
      Connection conn;
      MQY builder;
      string sql, catalogPattern, schemaPattern, procedurePattern;
      QueryExecutor2 query;
      IItemCollection rows;
      bool catalogs, schemas, nativeTypes;
      string parameterName;
      RowValues row;
      int direction, columnType, dataType;
      string typeName, odbcTypeName;
      int length;

      if (connection.dQL() != null) connection.dQL().e(LogLevel.mnm, "SQLProcedureColumns", "Handler: {0}, szCatalogName: {1}, cbCatalogName: {2}, szSchemaName: {3}, cbSchemaName: {4}, szProcName: {5}, cbProcName: {6}, szColumnName: {7}, cbColumnName: {8}, codepage: {9}", I(), catalogName, catalogLength, schemaName, schemaLength, procName, procLength, columnName, columnLength, codepage);
      V();

      ResetStatement();
      error = null;
      catalog = null;
      schema = null;
      procedure = null;
      column = null;

      if (catalogName != IntPtr.Zero && ((error = NativeMemory.X(catalogName, catalogLength, out catalog, codepage)) != null))
        return S(error);
      if (schemaName != IntPtr.Zero && ((error = NativeMemory.X(schemaName, schemaLength, out schema, codepage)) != null))
        return S(error);
      if (procName != IntPtr.Zero && ((error = NativeMemory.X(procName, procLength, out procedure, codepage)) != null))
        return S(error);
      if (columnName != IntPtr.Zero && ((error = NativeMemory.X(columnName, columnLength, out column, codepage)) != null))
        return S(error);

      if (!Connection().S())
      {
        return S(ReturnCodes.Cy);
      }

      conn = connection.c();
      builder = new MQY();
      builder.D(conn);
      builder.dQi();

      sql = "SELECT CatalogName AS PROCEDURE_CAT, SchemaName AS PROCEDURE_SCHEM, ProcedureName AS PROCEDURE_NAME, ColumnName AS COLUMN_NAME, Direction AS COLUMN_TYPE, DataType AS DATA_TYPE, DataTypeName AS TYPE_NAME, NumericPrecision AS PRECISION, Length AS LENGTH, NumericScale AS SCALE, 10 AS RADIX, IsNullable AS NULLABLE, Description AS REMARKS, NULL AS COLUMN_DEF, NULL AS SQL_DATA_TYPE, NULL AS SQL_DATETIME_SUB, NULL AS CHAR_OCTET_LENGTH, Ordinal AS ORDINAL_POSITION, CASE WHEN IsNullable = TRUE THEN 'YES' ELSE 'NO' END AS IS_NULLABLE FROM sys_procedureparameters";
      if (StringUtil2.CZ(catalog))
      {
        catalog = conn.GetDefaultCatalog();
      }
      if (StringUtil2.CZ(schema))
      {
        schema = conn.GetDefaultSchema();
      }
      catalogPattern = metadataId == 1 ? StringUtil2.xG(catalog) : StringUtil2.xH(catalog);
      schemaPattern = metadataId == 1 ? StringUtil2.xG(schema) : StringUtil2.xH(schema);
      procedurePattern = metadataId == 1 ? StringUtil2.xG(procedure) : StringUtil2.xH(procedure);

      query = MQS.F(conn, sql, new string[] { "CatalogName", "SchemaName", "ProcedureName" }, new string[] { catalogPattern, schemaPattern, procedurePattern });
      rows = query.ExecuteStatement(query.GetParameters());

      catalogs = (Connection().Sn() & 2) > 0;
      schemas = (Connection().Sm() & 2) > 0;
      nativeTypes = Connection().c().GetSettingBool("SupportNativeDataType", false);

      while (rows.IsReadOnly())
      {
        parameterName = TrimParameterPrefix((string)rows.GetItemAt(3));
        if (!MatchesPattern(column, parameterName, false))
        {
          continue;
        }

        row = new RowValues();
        row.Add(catalogs ? rows.GetItemAt(0) : null);
        row.Add(schemas ? rows.GetItemAt(1) : null);
        row.Add(rows.GetItemAt(2));
        row.Add(parameterName);

        direction = (int)rows.GetItemAt(4);
        switch (direction)
        {
          case 0:
            columnType = 0;
            break;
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

        dataType = (int)rows.GetItemAt(5);
        typeName = Convert.ToString(rows.GetItemAt(6));
        odbcTypeName = null;
        MwM.S(ref dataType, ref odbcTypeName, odbcVersion, connection.X().V(), connection.X().H());
        row.Add(dataType);
        row.Add(nativeTypes ? typeName : odbcTypeName);

        length = (int)rows.GetItemAt(8);
        row.Add(length);
        if (connection.X().V())
        {
          row.Add(length * 2);
        }
        else
        {
          row.Add(length);
        }
        row.Add(rows.GetItemAt(9));
        row.Add(rows.GetItemAt(10));
        row.Add(rows.GetItemAt(11));
        row.Add(rows.GetItemAt(12));
        row.Add(rows.GetItemAt(13));
        row.Add(dataType);
        row.Add(rows.GetItemAt(15));
        row.Add(rows.GetItemAt(16));
        row.Add(rows.GetItemAt(17));
        row.Add(rows.GetItemAt(18));
        builder.I(row);
      }

      resultSet = builder.A(conn);
      BindResultColumns(resultSet.GetAllItems());
      return S(error);
    }

    public int SQLPutData(IntPtr data, long strLenOrInd)
    {
      int index;
      DescriptorRecord implRecord, appRecord;
      long length;

      if (connection.dQL() != null) connection.dQL().X(LogLevel.mnm, "SQLPutData", "Handler: {0}, data: {1}, strLen_or_Ind: {2}", I(), data, strLenOrInd);
      V();

      if (pendingParameter == -1)
      {
        return S(ReturnCodes.K);
      }
      if (cancelled)
      {
        CloseCursor();
        return S(odbcVersion == 3 ? ReturnCodes.Cm : ReturnCodes.G);
      }

      index = pendingParameter > 0 ? pendingParameter : -pendingParameter + -100;

      implRecord = ipd.c(index, true);
      appRecord = apd.c(index, true);
      implRecord.I(data, (int)strLenOrInd);
      if (implRecord.p != null && appRecord.c() != IntPtr.Zero)
      {
        length = appRecord.S(pendingRow);
        if (length != -2L)
        {
          length = -(length - -100L);
          if (length == 0L)
          {
            pendingParameter = -index + -100;
          }
          else
          {
            if (implRecord.p.Count >= length)
            {
              pendingParameter = -1;
            }
          }
        }
      }

      return S((OdbcResult)null);
    }

    public int SQLRowCount(IntPtr rowCount)
    {
      int count, result;

      if (connection.dQL() != null) connection.dQL().t(LogLevel.mnm, "SQLRowCount", "Handler: {0}, rowCount: {1}", I(), rowCount);
      V();

      if (command != null && (command.SY() != null || command.Sc() != null || command.SS() != null))
      {
        count = resultSet == null ? 0 : resultSet.GetItemCapacity();
        count = count > -1 ? count : 0;
      }
      else
      {
        count = -1;
      }
      if (connection.dQL() != null) connection.dQL().S(LogLevel.K, null, "rowCount: {0}", count);
      result = S(NativeMemory.bC(count, rowCount, 0));

      return result;
    }

    public int SQLSetCursorName(IntPtr cursorNameText, short nameLength, int codepage)
    {
      OdbcResult error;
      string name;

      if (connection.dQL() != null) connection.dQL().S(LogLevel.mnm, "SQLSetCursorName", "Handler: {0}, cursorName: {1}, nameLength: {2}, codepage: {3}", I(), cursorNameText, nameLength, codepage);
      V();
      error = null;
      name = null;
      error = NativeMemory.X(cursorNameText, nameLength, out name, codepage);
      if (error != null)
      {
        return S(error);
      }

      cursorName = name;
      return S(error);
    }

    /// <summary>
    /// Positioned operations. Only SQL_REFRESH (1), SQL_POSITION (0) on row 1, and forward-only
    /// cursors are handled. Update (2) and delete (3) are rejected.
    /// </summary>
    public int SQLSetPos(ulong rowNumber, ushort operation, ushort lockType)
    {
      if (connection.dQL() != null) connection.dQL().S(LogLevel.mnm, "SQLSetPos", "Handler: {0}, irow: {1}, fOption: {2}, fLock: {3}", I(), rowNumber, operation, lockType);
      V();
      if (resultSet == null || rowCursor == null)
      {
        return S(ReturnCodes.CD);
      }

      if (cursorType != 0)
      {
        return S(ReturnCodes.Cs);
      }

      switch ((short)operation)
      {
        case 1:
          return S(PositionCursor(rowNumber, operation));
        case 0:
          if (rowNumber == 1)
          {
            return S((OdbcResult)null);
          }
          return S(ReturnCodes.X);
        case 2:
        case 3:
          return S(ReturnCodes.X);
      }
      return S(ReturnCodes.Cs);
    }

    OdbcResult PositionCursor(ulong rowNumber, ushort operation)
    {
      OdbcResult error = null;
      int current;

      if (1 != ard.k() || rowNumber == 0)
      {
        return ReturnCodes.X;
      }
      current = rowCursor.A();
      if (current < 0)
      {
        return ReturnCodes.Z;
      }
      if ((int)rowNumber - 1 > current)
      {
        return ReturnCodes.CC;
      }

      rowNumber--;
      while (current != (int)rowNumber)
      {
        if (resultSet.IsEmpty())
        {
          current--;
        }
        else
        {
          error = ReturnCodes.Z;
          break;
        }
      }
      rowCursor.D(current);
      if (error == null)
      {
        error = UpdateRowFromBindings();
      }

      return error;
    }

    OdbcResult UpdateRowFromBindings()
    {
      OdbcResult error = null;
      DescriptorRecord record;
      int encodingCodepage;
      ulong offset;
      OdbcResult readError;
      int index;
      object value;

      foreach (object item in ard.E())
      {
        record = (DescriptorRecord)item;
        if (record == null) continue;

        encodingCodepage = 0;
        if (record.A == -8)
        {
          encodingCodepage = DriverDefaults.r;
        }
        if (record.A == 1)
        {
          encodingCodepage = DriverDefaults.mnj;
        }
        offset = 0;
        if (ard.X() != IntPtr.Zero && (readError = NativeMemory.D(ard.X(), out offset)) != null)
        {
          Y(readError);
        }
        index = record.t() - 1;
        value = null;
        error = record.t(index, (int)offset, odbcVersion, out value, encodingCodepage);
        if (error != null)
        {
          return error;
        }
        try
        {
          rowCursor.D(index, value);
        }
        catch (Exception ex)
        {
          return ReturnCodes.C.p(ex.ToString());
        }
      }
      try
      {
        if (executor != null) rowCursor.I(executor.GetObjectNameValue());
      }
      catch (Exception ex)
      {
        error = ReturnCodes.C.p(ex.ToString());
      }

      return error;
    }

    public int SQLSetStmtAttr(int attribute, IntPtr value, int stringLength, int codepage)
    {
      OdbcResult error;
      long requested;
      int result;

      if (connection.dQL() != null) connection.dQL().c(LogLevel.mnm, "SQLSetStmtAttr", "Handler: {0}, attribute: {1}, value: {2}, stringLength: {3}, codepage: {4}", I(), attribute, value, stringLength, codepage);
      V();

      error = null;
      switch (attribute)
      {
        case 10011:
          error = SetDescriptor(ref apd, implicitApd, value, true);
          if (error == null && apd != null)
          {
            apd.Y(1);
          }
          break;
        case 10010:
          ird.D((IHandleTable)null);
          error = SetDescriptor(ref ard, implicitArd, value, true);
          ird.D((IHandleTable)this);
          if (error == null && ard != null)
          {
            ard.Y(1);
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
          requested = NativeMemory.W(value);
          if (requested != 0L)
          {
            error = ReturnCodes.CI;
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
          error = SetDescriptor(ref ipd, implicitIpd, value, false);
          if (error == null && ipd != null)
          {
            ipd.Y(2);
          }
          break;
        case 10012:
          ird.D((IHandleTable)null);
          error = SetDescriptor(ref ird, implicitIrd, value, false);
          ird.D((IHandleTable)this);
          if (error == null && ird != null)
          {
            ird.Y(2);
          }
          break;
        case 8:
          keysetSize = 0;
          break;
        case 3:
          maxLength = NativeMemory.G(value);
          break;
        case 1:
          maxRows = NativeMemory.G(value);
          break;
        case 10014:
          metadataId = NativeMemory.G(value);
          break;
        case 2:
          noscan = 2;
          break;
        case 17:
          apd.m(value);
          break;
        case 18:
          apd.k(NativeMemory.G(value));
          break;
        case 19:
          apd.J(value);
          break;
        case 20:
          ipd.J(value);
          break;
        case 21:
          ipd.X(value);
          break;
        case 22:
          apd.c(NativeMemory.G(value));
          break;
        case 0:
          queryTimeout = 0;
          break;
        case 11:
          retrieveData = NativeMemory.G(value);
          break;
        case 27:
          ard.c(NativeMemory.G(value));
          break;
        case 23:
          ard.m(value);
          break;
        case 5:
          ard.k(NativeMemory.G(value));
          break;
        case 14:
          rowNumber = NativeMemory.G(value);
          break;
        case 24:
          ard.J(value);
          break;
        case 25:
          ird.J(value);
          break;
        case 26:
          ird.X(value);
          break;
        case 10:
          simulateCursor = 0;
          break;
        case 12:
          useBookmarks = 0;
          break;
        case 9:
          rowsetSize = NativeMemory.G(value);
          ard.c(NativeMemory.G(value));
          break;
        case 1226:
        case 1227:
        case 1228:
          break;
        default:
          error = ReturnCodes.y;
          break;
      }

      result = S(error);
      return result;
    }

    public int SQLSetScrollOptions(ushort concurrencyOption, long keysetRows, ushort rowsetRows, int codepage)
    {
      int result;
      ushort infoType, options;
      IntPtr info;

      if (connection.dQL() != null) connection.dQL().c(LogLevel.mnm, "SQLSetScrollOptions", "Handler: {0}, fConcurrency: {1}, crowKeyset: {2}, crowRowset: {3}, codepage: {4}", I(), concurrencyOption, keysetRows, rowsetRows, codepage);
      V();

      info = IntPtr.Zero;

      if (keysetRows == 0)
      {
        infoType = 147;
      }
      else if (keysetRows == -3)
      {
        infoType = 168;
      }
      else if (keysetRows == -1)
      {
        infoType = 151;
      }
      else if (keysetRows == -2)
      {
        infoType = 145;
      }
      else if (keysetRows > rowsetRows)
      {
        infoType = 151;
      }
      else
      {
        return S(ReturnCodes.CC);
      }

      // A negative result from GetInfo is an error, and it is passed through unchanged. The
      // capability mask is read from the 4-byte buffer that GetInfo fills.
      info = Marshal.AllocHGlobal(4);
      try
      {
        Marshal.WriteInt32(info, 0);
        if ((result = connection.N(infoType, info, (short)0, IntPtr.Zero, 0)) < 0)
        {
          return result;
        }
        options = (ushort)Marshal.ReadInt32(info);
      }
      finally
      {
        Marshal.FreeHGlobal(info);
      }

      if (concurrencyOption == 1)
      {
        if ((options & 1) == 0)
        {
          return S(ReturnCodes.CH);
        }
      }
      else if (concurrencyOption == 2)
      {
        if ((options & 2) == 0)
        {
          return S(ReturnCodes.CH);
        }
      }
      else if (concurrencyOption == 3)
      {
        if ((options & 4) == 0)
        {
          return S(ReturnCodes.CH);
        }
      }
      else if (concurrencyOption == 4)
      {
        if ((options & 8) == 0)
        {
          return S(ReturnCodes.CH);
        }
      }
      else
      {
        return S(ReturnCodes.Ct);
      }

      if (keysetSize == 0)
      {
        if ((result = SQLSetStmtAttr(6, new IntPtr(0), 0, codepage)) < 0)
        {
          return result;
        }
      }
      else if (keysetSize == -3)
      {
        if ((result = SQLSetStmtAttr(6, new IntPtr(-3), 0, codepage)) < 0)
        {
          return result;
        }
      }
      else if (keysetSize == -1)
      {
        if ((result = SQLSetStmtAttr(6, new IntPtr(1), 0, codepage)) < 0)
        {
          return result;
        }
      }
      else if (keysetSize == -2)
      {
        if ((result = SQLSetStmtAttr(6, new IntPtr(2), 0, codepage)) < 0)
        {
          return result;
        }
      }
      else if (keysetRows > rowsetRows)
      {
        if ((result = SQLSetStmtAttr(6, new IntPtr(1), 0, codepage)) < 0)
        {
          return result;
        }
      }

      if ((result = SQLSetStmtAttr(7, new IntPtr((int)concurrencyOption), 0, codepage)) < 0)
      {
        return result;
      }
      if ((result = SQLSetStmtAttr(8, new IntPtr(keysetSize), 0, codepage)) < 0)
      {
        return result;
      }
      if ((result = SQLSetStmtAttr(9, new IntPtr((int)rowsetRows), 0, codepage)) < 0)
      {
        return result;
      }
      return 0;
    }

    public int SQLSpecialColumns(ushort identifierType, IntPtr catalogName, short nameLength1, IntPtr schemaName, short nameLength2, IntPtr tableName, short nameLength3, ushort scope, ushort nullable, int codepage)
    {
      OdbcResult error;
      string catalog, schema, table;
      bool nativeTypes;
      MQr builder;
      bool catalogs, schemas;
      IItemCollection rows;
      ColumnList2 columns;
      bool included, scoped, nullableOk, isNullable;
      string catalogValue, schemaValue, tableValue;
      short pseudoColumn;
      RowValues row;
      int dataType;
      string typeName, odbcTypeName;
      uint precision;
      int bitLength;
      MwK<MwF> typeInfo;
      bool isKey;
      int scale;
      uint columnSize, numericPrecision;

      if (connection.dQL() != null) connection.dQL().d(LogLevel.mnm, "SQLSpecialColumns", "Handler: {0}, identifierType: {1}, catalogName: {2}, nameLength1: {3}, schemaName: {4}, nameLength2: {5}, tableName: {6}, nameLength3: {7}, scope: {8}, nullable: {9}, codepage: {10}", I(), identifierType, catalogName, nameLength1, schemaName, nameLength2, tableName, nameLength3, scope, nullable, codepage);
      V();

      error = null;
      ResetStatement();
      catalog = null;
      schema = null;
      table = null;
      if (catalogName != IntPtr.Zero && (error = NativeMemory.X(catalogName, nameLength1, out catalog, codepage)) != null)
      {
        return S(error);
      }
      if (schemaName != IntPtr.Zero && (error = NativeMemory.X(schemaName, nameLength2, out schema, codepage)) != null)
      {
        return S(error);
      }
      if (tableName != IntPtr.Zero && (error = NativeMemory.X(tableName, nameLength3, out table, codepage)) != null)
      {
        return S(error);
      }

      if (connection.dQL() != null) connection.dQL().X(LogLevel.K, null, "Memory(catalogName): {0}", catalogName, nameLength1, codepage);
      if (connection.dQL() != null) connection.dQL().X(LogLevel.K, null, "Memory(schemaName): {0}", schemaName, nameLength2, codepage);
      if (connection.dQL() != null) connection.dQL().X(LogLevel.K, null, "Memory(tableName): {0}", tableName, nameLength3, codepage);

      nativeTypes = Connection().c().GetSettingBool("SupportNativeDataType", false);

      ApplyDefaultCatalog(ref catalog, ref schema);

      if (connection != null)
      {
        builder = new MQr();
        builder.D(Connection().c());
        builder.dQi();

        try
        {
          catalogs = (Connection().Sn() & 1) > 0;
          schemas = (Connection().Sm() & 1) > 0;

          rows = QueryColumns(catalogs ? catalog : null, schemas ? schema : null, table, null);
          columns = new ColumnList2(rows.GetAllItems());

          while (rows.IsReadOnly())
          {
            included = false;
            scoped = true;
            nullableOk = false;

            if (identifierType == 2)
            {
              // SQL_ROWVER
            }
            else if (identifierType == 1)
            {
              included |= (bool)rows.GetItemAt(columns.FindColumnIndex("IsKey", null));
            }
            else
            {
              included = true;
            }

            // For SQL_NO_NULLS (0), the IsNullable value is read and defaults to true when
            // unreadable; only columns that are not nullable are kept.
            if (nullable == 0)
            {
              isNullable = true;
              try
              {
                isNullable = Convert.ToBoolean(rows.GetItemAt(columns.FindColumnIndex("IsNullable", null)));
              }
              catch
              {
              }
              nullableOk |= !isNullable;
            }
            else
            {
              nullableOk = true;
            }

            catalogValue = (catalogs ? (string)rows.GetItemAt(columns.FindColumnIndex("CatalogName", null)) : null);
            schemaValue = (schemas ? (string)rows.GetItemAt(columns.FindColumnIndex("SchemaName", null)) : null);
            tableValue = (string)rows.GetItemAt(columns.FindColumnIndex("TableName", null));

            if (!included || !scoped || !nullableOk
              || !MatchesPattern(catalog, catalogValue, true)
              || (!Connection().X().W() && !MatchesPattern(schema, schemaValue, false))
              || !MatchesPattern(table, tableValue, false))
              continue;

            pseudoColumn = 0;
            if (identifierType == 1)
            {
              pseudoColumn = 2; // SQL_PC_PSEUDO
            }
            row = new RowValues();
            row.Add(pseudoColumn);
            row.Add(rows.GetItemAt(columns.FindColumnIndex("ColumnName", null)));
            dataType = (int)rows.GetItemAt(columns.FindColumnIndex("DataType", null));
            typeName = Convert.ToString(rows.GetItemAt(columns.FindColumnIndex("DataTypeName", null)));
            odbcTypeName = null;
            MwM.S(ref dataType, ref odbcTypeName, odbcVersion, Connection().X().V(), Connection().X().H());
            precision = 0;
            bitLength = 0;
            typeInfo = MwM.U((MwF)dataType);
            if (typeInfo != null)
            {
              bitLength = MwM.V(typeInfo.J());
            }
            precision = (uint)bitLength;

            if (bitLength <= 0)
            {
              try
              {
                precision = Convert.ToUInt32(rows.GetItemAt(columns.FindColumnIndex("Length", null)));
              }
              catch
              {
                precision = 2000;
              }
            }

            if (Connection().X().R() > 0 && precision > Connection().X().R()) precision = (uint)Connection().X().R();

            isKey = (bool)rows.GetItemAt(columns.FindColumnIndex("IsKey", null));
            if (isKey && Connection().X().p() > 0 && precision > Connection().X().p()) precision = (uint)Connection().X().p();

            if (Connection().X().D() >= 0 && precision > Connection().X().D())
            {
              if (dataType == 12)
              {
                dataType = -1;
                odbcTypeName = "text";
              }
            }

            scale = 0;
            columnSize = MwM.F(dataType, precision);
            if (dataType == -8 || dataType == -9 || dataType == -10)
            {
              if (DriverDefaults.r == -1)
              {
                columnSize *= 2u;
              }
              else if (DriverDefaults.r == -2)
              {
                columnSize *= 4u;
              }
              else if (DriverDefaults.r == -4)
              {
                columnSize *= 3u;
              }
            }

            if (dataType == 3)
            {
              numericPrecision = (uint)rows.GetItemAt(columns.FindColumnIndex("NumericPrecision", null));
              if (numericPrecision > precision)
              {
                precision = numericPrecision;
              }
              scale = (int)rows.GetItemAt(columns.FindColumnIndex("NumericScale", null));
            }

            row.Add(dataType);
            row.Add(nativeTypes ? typeName : odbcTypeName);
            row.Add(int.MaxValue & (int)precision);
            row.Add(int.MaxValue & (int)columnSize);
            row.Add(scale);
            row.Add(0);
            builder.I(row);
          }
        }
        catch (Exception ex)
        {
          error = ReturnCodes.C.p(ex.ToString());
        }

        resultSet = builder.A(connection.c());
        BindResultColumns(resultSet.GetAllItems());

        statementCodepage = codepage;
      }
      else
      {
        error = ReturnCodes.V;
      }

      return S(error);
    }

    public int SQLStatistics(IntPtr catalogName, short nameLength1, IntPtr schemaName, short nameLength2, IntPtr tableName, short nameLength3, ushort unique, ushort reserved, int codepage)
    {
      OdbcResult error;
      string catalog, schema, table;
      MQL builder;
      Connection conn;
      bool catalogs, schemas;
      IItemCollection rows;
      int primaryIndex;
      string catalogValue, schemaValue, tableValue, indexName, columnValue;
      bool isUnique, isPrimary;
      short indexType;
      string sortOrder;
      short ordinal, nonUnique;
      RowValues row;

      if (connection.dQL() != null) connection.dQL().e(LogLevel.mnm, "SQLStatistics", "Handler: {0}, catalogName: {1}, nameLength1: {2}, schemaName: {3}, nameLength2: {4}, tableName: {5}, nameLength3: {6}, unique: {7}, reserved: {8}, codepage: {9}", I(), catalogName, nameLength1, schemaName, nameLength2, tableName, nameLength3, unique, reserved, codepage);
      V();

      error = null;
      ResetStatement();
      catalog = null;
      schema = null;
      table = null;
      if (catalogName != IntPtr.Zero && (error = NativeMemory.X(catalogName, nameLength1, out catalog, codepage)) != null)
      {
        return S(error);
      }
      if (schemaName != IntPtr.Zero && (error = NativeMemory.X(schemaName, nameLength2, out schema, codepage)) != null)
      {
        return S(error);
      }
      if (tableName != IntPtr.Zero && (error = NativeMemory.X(tableName, nameLength3, out table, codepage)) != null)
      {
        return S(error);
      }

      if (connection.dQL() != null) connection.dQL().X(LogLevel.K, null, "Memory(catalogName): {0}", catalog, nameLength1, codepage);
      if (connection.dQL() != null) connection.dQL().X(LogLevel.K, null, "Memory(schemaName): {0}", schema, nameLength2, codepage);
      if (connection.dQL() != null) connection.dQL().X(LogLevel.K, null, "Memory(tableName): {0}", table, nameLength3, codepage);

      ApplyDefaultCatalog(ref catalog, ref schema);

      if (connection != null)
      {
        builder = new MQL();
        builder.D(Connection().c());
        builder.dQi();
        conn = connection.c();
        catalogs = (Connection().Sn() & 1) > 0;
        schemas = (Connection().Sm() & 1) > 0;

        try
        {
          rows = QueryIndexes(catalogs ? catalog : null, schemas ? schema : null, table);
          primaryIndex = 0;

          while (rows.IsReadOnly())
          {
            catalogValue = (string)rows.GetItemAt(0);
            schemaValue = (string)rows.GetItemAt(1);
            tableValue = (string)rows.GetItemAt(2);
            indexName = (string)rows.GetItemAt(3);
            columnValue = (string)rows.GetItemAt(4);
            isUnique = (bool)rows.GetItemAt(5);
            isPrimary = (bool)rows.GetItemAt(6);
            indexType = (short)rows.GetItemAt(7);
            sortOrder = (string)rows.GetItemAt(8);
            ordinal = (short)rows.GetItemAt(9);

            if (!(unique != 0 || isUnique)) continue;

            switch (indexType)
            {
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

            catalogValue = catalogs ? catalogValue : null;
            schemaValue = schemas ? schemaValue : null;

            ordinal++;
            nonUnique = (short)(isUnique ? 0 : 1);
            row = new RowValues();
            row.Add(catalogValue);
            row.Add(schemaValue);
            row.Add(tableValue);
            row.Add(nonUnique);
            row.Add(null); //IndexQualifier
            row.Add(indexName);
            row.Add(indexType);
            row.Add(ordinal);
            row.Add(columnValue);
            row.Add(sortOrder);
            row.Add(0);
            row.Add(0);
            row.Add(null);

            if (isPrimary)
            {
              builder.D(row, primaryIndex++);
            }
            else
            {
              builder.I(row);
            }
          }
        }
        catch (Exception ex)
        {
          error = ReturnCodes.C.p(ex.ToString());
        }
        resultSet = builder.A(conn);
        BindResultColumns(resultSet.GetAllItems());
        statementCodepage = codepage;
      }
      else
      {
        error = ReturnCodes.V;
      }

      return S(error);
    }

    public int SQLTablePrivileges(IntPtr catalogName, short catalogLength, IntPtr schemaName, short schemaLength, IntPtr tableName, short tableLength, int codepage)
    {
      int result;

      if (connection.dQL() != null) connection.dQL().L(LogLevel.mnm, "SQLTablePrivileges", "Handler: {0}, szCatalogName: {1}, cbCatalogName: {2}, szSchemaName: {3}, cbSchemaName: {4}, szTableName: {5}, cbTableName: {6}, codepage: {7}", I(), catalogName, catalogLength, schemaName, schemaLength, tableName, tableLength, codepage);
      V();

      ResetStatement();
      result = S(ReturnCodes.Cs);

      return result;
    }

    public int SQLTables(IntPtr catalogName, short nameLength1, IntPtr schemaName, short nameLength2, IntPtr tableName, short nameLength3, IntPtr tableType, short nameLength4, int codepage)
    {
      OdbcResult error;
      string catalog, schema, table, type;

      if (connection.dQL() != null) connection.dQL().e(LogLevel.mnm, "SQLTables", "Handler: {0}, catalogName: {1}, nameLength1: {2}, schemaName: {3}, nameLength2: {4}, tableName: {5}, nameLength3: {6}, tableType: {7}, nameLength4: {8}, codepage: {9}", I(), catalogName, nameLength1, schemaName, nameLength2, tableName, nameLength3, tableType, nameLength4, codepage);
      error = null;
      V();

      ResetStatement();
      catalog = null;
      schema = null;
      table = null;
      type = null;
      if (catalogName != IntPtr.Zero && (error = NativeMemory.X(catalogName, nameLength1, out catalog, codepage)) != null)
      {
        return S(error);
      }
      if (schemaName != IntPtr.Zero && (error = NativeMemory.X(schemaName, nameLength2, out schema, codepage)) != null)
      {
        return S(error);
      }
      if (tableName != IntPtr.Zero && (error = NativeMemory.X(tableName, nameLength3, out table, codepage)) != null)
      {
        return S(error);
      }
      if (tableType != IntPtr.Zero && (error = NativeMemory.X(tableType, nameLength4, out type, codepage)) != null)
      {
        return S(error);
      }

      if (connection.dQL() != null) connection.dQL().X(LogLevel.K, null, "Memory(catalogName): {0}", catalogName, nameLength1, codepage);
      if (connection.dQL() != null) connection.dQL().X(LogLevel.K, null, "Memory(schemaName): {0}", schemaName, nameLength2, codepage);
      if (connection.dQL() != null) connection.dQL().X(LogLevel.K, null, "Memory(tableName): {0}", tableName, nameLength3, codepage);
      if (connection.dQL() != null) connection.dQL().X(LogLevel.K, null, "Memory(tableType): {0}", tableType, nameLength4, codepage);
      if (connection.dQL() != null) connection.dQL().S(LogLevel.K, null, "CatalogName: {0}, SchemaName: {1}, TableName: {2}, TableType: {3}", catalog, schema, table, type);

      return GetTables(catalog, schema, table, type);
    }

    int GetTables(string catalog, string schema, string table, string tableType)
    {
      OdbcResult error = null;
      string[] types;
      List<IItemCollection> results;
      bool catalogs, schemas;
      int maxNameLength;
      MQM builder;
      string catalogValue, schemaValue, tableValue, typeValue, remarks, message;
      RowValues row;

      try
      {
        if (MwQ.d.Equals(catalog) && string.Empty.Equals(schema) && string.Empty.Equals(table))
        {
          resultSet = ListCatalogs();
        }
        else if (MwQ.d.Equals(catalog) && string.IsNullOrEmpty(schema) && string.IsNullOrEmpty(table) && string.IsNullOrEmpty(tableType))
        {
          resultSet = ListCatalogs();
        }
        else if (MwQ.B.Equals(schema) && string.Empty.Equals(catalog) && string.Empty.Equals(table))
        {
          resultSet = ListSchemas(null);
        }
        else if (MwQ.B.Equals(schema) && string.IsNullOrEmpty(catalog) && string.IsNullOrEmpty(table))
        {
          resultSet = ListSchemas(null);
        }
        else if (MwQ.Q.Equals(tableType) && string.Empty.Equals(catalog) && string.Empty.Equals(schema) && string.Empty.Equals(table))
        {
          resultSet = ListTableTypes();
        }
        else
        {
          if (StringUtil2.CZ(tableType) || MwQ.Q.Equals(tableType))
          {
            types = null;
          }
          else
          {
            if (MUd.u)
            {
              types = StringUtil2.W(tableType + ", BASE TABLE", true, ',', false, true);
            }
            else
            {
              types = StringUtil2.W(tableType, true, ',', false, true);
            }
          }

          results = new List<IItemCollection>();
          results.Add(QueryTables(catalog, schema, table, types));

          catalogs = (Connection().Sn() & 1) > 0;
          schemas = (Connection().Sm() & 1) > 0;
          maxNameLength = Connection().SX();

          if (results.Count == 1 && catalogs && schemas && maxNameLength == 0 && !MUd.u)
          {
            resultSet = results[0];
          }
          else
          {
            builder = new MQM();
            builder.D(Connection().c());
            builder.dQi();

            foreach (IItemCollection rows in results)
            {
              while (rows.IsReadOnly())
              {
                catalogValue = (string)rows.GetItemAt(0);
                schemaValue = (string)rows.GetItemAt(1);
                tableValue = (string)rows.GetItemAt(2);
                typeValue = (string)rows.GetItemAt(3);
                remarks = (string)rows.GetItemAt(4);

                if (catalogs == false) catalogValue = null;
                if (schemas == false) schemaValue = null;
                if (maxNameLength > 0 && tableValue != null && tableValue.Length > maxNameLength)
                {
                  message = String.Format("SQLTables The length of table name '{0}' is greater than {1}. Skipping table. Set SqlMaxTableNameLen to a higher value to include the table.", tableValue, maxNameLength);
                  if (connection.dQL() != null) connection.dQL().l(LogLevel.mnn, "Warning", message);
                  continue;
                }
                if (MUd.u)
                {
                  if (StringUtil2.uQ("BASE TABLE", typeValue))
                  {
                    typeValue = "TABLE";
                  }
                }

                row = new RowValues();
                row.Add(catalogValue);
                row.Add(schemaValue);
                row.Add(tableValue);
                row.Add(typeValue);
                row.Add(remarks);

                builder.I(row);
              }
            }

            resultSet = builder.A(connection.c());
          }
        }
        BindResultColumns(resultSet.GetAllItems());
      }
      catch (Exception ex)
      {
        if (connection.dQL() != null) connection.dQL().l(LogLevel.mnn, "Error", ex.ToString());
        error = ReturnCodes.C.p(ex.ToString());
      }

      return S(error);
    }

    internal int CurrentRowCount()
    {
      if (resultSet != null)
      {
        return resultSet.GetItemCapacity();
      }

      return -1;
    }

    internal override LogLevel Logger()
    {
      if (connection != null)
        return connection.dQL();
      return null;
    }

    internal void SwapDescriptor(IDescriptor descriptor)
    {
      if (descriptor == apd) apd = implicitApd;
      else if (descriptor == ard) ard = implicitArd;
      else if (descriptor == ipd) ipd = implicitIpd;
      else if (descriptor == ird) ird = implicitIrd;
    }

    internal override int FreeStatement()
    {
      V();
      try
      {
        if (resultSet != null)
          resultSet.ClearItems();
      }
      catch
      {
      }
      finally
      {
        resultSet = null;
      }
      if (rowCursor != null)
        rowCursor.D();
      if (ird != null)
        ird.D((IHandleTable)null);
      if (ard != null)
        ard.D((IHandleTable)null);
      if (executor != null)
      {
        try
        {
          executor.ReleaseNode();
        }
        catch
        {
        }
        finally
        {
          executor = null;
        }
      }
      if (preparedExecutor != null)
      {
        try
        {
          preparedExecutor.ReleaseNode();
        }
        catch
        {
        }
        finally
        {
          preparedExecutor = null;
        }
      }

      int result;
      result = base.FreeStatement();
      return result;
    }

    ColumnBinding IHandleTable.GetHandleAt(int column)
    {
      ColumnInfo2[] columns;
      ColumnBinding binding;
      ColumnInfo2 info;
      DescriptorRecord rowRecord, appRecord;

      if (columnBindings == null)
      {
        columns = resultSet.GetAllItems();
        if (columns == null)
        {
          return null;
        }

        columnBindings = new ColumnBinding[columns.Length];
      }

      if (column > columnBindings.Length)
      {
        return null;
      }
      binding = columnBindings[column - 1];
      if (binding == null)
      {
        columns = resultSet.GetAllItems();
        if (columns == null)
        {
          return null;
        }
        if (column > columns.Length)
        {
          return null;
        }

        info = columns[column - 1];
        binding = new ColumnBinding();
        binding.mpy = column;
        binding.e = info.m();
        binding.mpz = info;

        rowRecord = ird.c(column, false);
        if (rowRecord == null)
        {
          return null;
        }
        binding.D = (short)MwM.G(rowRecord.A, odbcVersion);

        appRecord = ard.c(column, false);
        if (appRecord == null)
        {
          binding.h = DescriptorRecord.U(2);
          binding.n = 0;
        }
        else
        {
          binding.h = appRecord.R();
          binding.n = appRecord.V;
        }
        columnBindings[column - 1] = binding;
      }

      return binding;
    }

    void IHandleTable.ReleaseHandle(int column)
    {
      if (columnBindings == null)
      {
        return;
      }
      if (column <= -1)
      {
        return;
      }
      if (column > columnBindings.Length)
      {
        return;
      }

      columnBindings[column - 1] = null;
    }

    private OdbcResult InsertRow(IItemCollection rows, int codepage)
    {
      OdbcResult result = null;
      ColumnInfo2[] columns = rows.GetAllItems();
      string table;
      StringBuilder sql, values;
      int index;
      DescriptorRecord record;
      string name;
      int indicator;

      if (columns.Length > 0)
      {
        table = columns[0].Y();
        sql = new StringBuilder();
        sql.Append("INSERT INTO ").Append(table).Append(" (");
        values = new StringBuilder();

        for (index = 0; index < columns.Length; index++)
        {
          record = apd.c(index + 1, true);
          name = columns[index].J();
          indicator = record.S(0);
          if (indicator == -6)
            continue;

          // The separator is written only after an earlier column, so ignored columns leave no
          // stray ", ".
          if (values.Length > 0)
          {
            sql.Append(", ");
            values.Append(", ");
          }
          sql.Append(name);
          values.Append("?");
        }

        sql.Append(") VALUES (").Append(values.ToString()).Append(")");
        OdbcResult parsed = ParseStatement(sql.ToString(), codepage);
        result = parsed;
        if (parsed != null && result.U() != 1)
        {
          return result;
        }

        return RunStatement(false);
      }

      return result;
    }

    private bool MatchesPattern(string pattern, string value, bool isCatalog)
    {
      bool identifierMatch;

      if (pattern == null)
      {
        return true;
      }

      pattern = pattern.Trim('\'');
      value = value == null ? string.Empty : value.Trim('\'');

      identifierMatch = false;
      if (metadataId == 0)
      {
        if (isCatalog)
        {
          identifierMatch = O() == 3;
        }
        else
        {
          identifierMatch = true;
        }
      }

      return identifierMatch ? MQS.N(pattern, value) : StringUtil2.uQ(pattern, value);
    }

    private OdbcResult SetDescriptor(ref IDescriptor target, IDescriptor implicitDescriptor, IntPtr value, bool isApplicationDescriptor)
    {
      OdbcResult result = ReturnCodes.u;
      IDescriptor descriptor;

      if (value != IntPtr.Zero)
      {
        try
        {
          descriptor = NativeMemory.Y(value) as IDescriptor;
          if (descriptor != null)
          {
            if (isApplicationDescriptor && descriptor.t() == 1 && (object)implicitDescriptor != (object)descriptor)
            {
              result = ReturnCodes.l;
            }
            else
            {
              target = descriptor;
              result = null;
            }
          }
          else
          {
            target = implicitDescriptor;
          }
        }
        catch
        {
        }
      }

      return result;
    }

    private string GetParameterName(Token token)
    {
      string name;

      if (token == null || token.Kind != TokenKind.Identifier && token.Kind != TokenKind.Parameter || string.IsNullOrEmpty(token.Text))
      {
        return null;
      }

      name = token.Text;

      if (token.IsQuoted)
      {
        name = name.Trim('"');
      }

      if (name.StartsWith("@"))
      {
        return name.TrimStart('@');
      }
      return name;
    }

    private void ClearParameterData()
    {
      DescriptorRecord record, implRecord;

      foreach (object item in apd.E())
      {
        record = (DescriptorRecord)item;
        if (record == null) continue;

        implRecord = ipd.c(record.t(), false);
        if (implRecord != null)
        {
          if (record.c(record.t()) && implRecord.p != null)
          {
            implRecord.p = null;
          }
        }
      }
    }

    private unsafe OdbcResult BuildParameters(ICommandText statement, int row, int firstParameter, bool byName, out BindParameterList parameters)
    {
      parameters = null;
      OdbcResult error = null;
      ResultList<Token> tokens = null;
      ParameterList procedureParameters;
      DescriptorRecord record;
      QueryNode node;
      int index;
      string name;
      Token token;
      string tokenName;
      DescriptorRecord appRecord;
      int offset;
      object value;
      byte[] bytes;
      string defaultValue;
      int dataType, scale, encodingCodepage;
      ExtendedHeader timestamp;
      ShortTriple date;
      WordTriple time;
      long ticks;
      BindParameter parameter;
      bool variableLength;
      int dbType;

      if ((error = CheckDataAtExecution(row)) != null)
      {
        return error;
      }

      procedureParameters = null;
      parameters = new BindParameterList();

      foreach (object item in ipd.E())
      {
        record = (DescriptorRecord)item;
        if (tokens == null)
        {
          node = statement.c();
          tokens = new ResultList<Token>();
          if (node != null)
          {
            ListEnumerator<VariableExpression> variables = node.D().c();
            try
            {
              while (variables.MoveNext())
              {
                VariableExpression variable = variables.Current;
                tokens.Add(new Token(variable.GetName(), false, (string)null, (string)null, TokenKind.Identifier));
              }
            }
            finally
            {
              if (variables != null)
              {
                ((IDisposable)variables).Dispose();
              }
            }
          }
        }
        if (record == null) continue;

        if (record.t() < firstParameter)
          continue;

        index = record.t() - firstParameter;
        name = null;
        if (byName && record.moh == 0)
        {
          name = record.j.TrimStart('@');
        }
        else if (index > -1 && index < tokens.Count)
        {
          token = tokens[index];
          tokenName = GetParameterName(token);
          if (string.IsNullOrEmpty(tokenName))
          {
            continue;
          }
          name = tokenName;
        }
        else if (Connection().c().GetSettingBool("QueryPassthrough", false))
        {
          name = String.Format("{0}", record.t());
        }
        else
        {
          continue;
        }

        appRecord = apd.c(record.t(), false);
        offset = 0;
        if (apd.X() != IntPtr.Zero)
        {
          NativeMemory.J<int>(apd.X(), 0, out offset, 0);
        }
        value = null;
        if (record.q != 4)
        {
          if (appRecord.c(row))
          {
            if (record.p == null)
            {
              return ReturnCodes.CZ;
            }

            if (appRecord.mof == -8)
            {
              value = NativeMemory.N(DriverDefaults.r).GetString(record.p.ToArray());
            }
            else if (appRecord.mof == 1)
            {
              value = NativeMemory.N(Math.Max(0, DriverDefaults.mnj)).GetString(record.p.ToArray());
            }
            else
            {
              bytes = record.p.ToArray();
              fixed (byte* data = bytes)
              {
                error = new MwU().dj((Mww)appRecord.mof, new IntPtr((void*)data), 0, bytes.Length, odbcVersion, out value, statementCodepage);
              }
            }
          }
          else if (appRecord.k(row))
          {
            if (statement.J() && statement.c() != null)
            {
              if (procedureParameters == null)
              {
                procedureParameters = new ParameterList(GetProcedureParameters(statement.c().Tv(), true));
              }
              try
              {
                defaultValue = procedureParameters.GetExtraInfoAt(record.t() - 1, "DefaultValue");
                dataType = procedureParameters.GetItemAt(record.t() - 1);
                scale = procedureParameters.GetOrdinal(record.t() - 1);
                value = valueConverter.ConvertWithDefault(defaultValue, dataType, scale, null);
              }
              catch (Exception ex)
              {
                error = ReturnCodes.C.p(ex.ToString());
              }
            }
          }
          else
          {
            encodingCodepage = 0;
            if (appRecord.mof == -8)
            {
              encodingCodepage = DriverDefaults.r;
            }
            else if (appRecord.mof == 1)
            {
              encodingCodepage = DriverDefaults.mnj;
            }
            if (appRecord != null
              && (error = appRecord.W(apd.c(), row, offset, odbcVersion, out value, encodingCodepage)) != null)
            {
              Y(error);
            }
          }
        }
        if (value is ExtendedHeader)
        {
          timestamp = (ExtendedHeader)value;
          value = new DateValue((int)timestamp.Bias, (int)timestamp.Flags, (int)timestamp.Reserved, (int)timestamp.Left, (int)timestamp.Top, (int)timestamp.Right);
          ((DateValue)value).eg(timestamp.Bottom / 100u);
          ((DateValue)value).eB(0);
        }
        else if (value is ShortTriple)
        {
          date = (ShortTriple)value;
          value = new DateValue((int)date.Offset, (int)date.Width, (int)date.Height);
          ((DateValue)value).eB(1);
        }
        else if (value is WordTriple)
        {
          time = (WordTriple)value;
          if (useTimeOfDay)
          {
            value = TimeOfDay.FromHmsMilli((int)time.Hours, (int)time.Minutes, (int)time.Seconds, 0);
          }
          else
          {
            ticks = time.Hours * 10000000L * 3600L + time.Minutes * 10000000L * 60L + time.Seconds * 10000000L + TypeMapper.bpv;
            value = new DateValue(ticks, false);
            ((DateValue)value).eB(2);
          }
        }
        else if (value is ColorBlock)
        {
          value = MQz.H((ColorBlock)value, appRecord.V);
        }
        else if (value is SecurityHeader)
        {
          value = MQz.V((SecurityHeader)value);
        }
        else if (normalizeBitAsBool && appRecord.A == -7 && value != null)
        {
          value = Convert.ToInt32(value) != 0;
        }
        else if (value is byte[])
        {
          value = new ByteArraySource((byte[])value);
        }

        parameter = null;
        variableLength = !SqlTypeMap.H((int)appRecord.A);
        switch (record.q)
        {
          case 1:
            parameter = new BindParameter(name, 16, 0, value, variableLength);
            break;
          case 2:
            parameter = new BindParameter(name, 16, 1, value, variableLength);
            break;
          case 4:
            parameter = new BindParameter(name, 16, 1, value, variableLength);
            break;
          default:
            parameter = new BindParameter(name, value);
            break;
        }
        dbType = 16;
        if (appRecord != null)
        {
          int sqlType = SqlTypeMap.A(MUL.CType, MUL.Sql, appRecord.A, 12);
          dbType = SqlTypeMap.A(MUL.Sql, MUL.Native, sqlType, 16);
        }
        parameter.SetSize(dbType);
        parameter.SetFormats(Connection().c().GetServerOptions());
        parameters.Add(parameter);
      }

      return error;
    }

    private OdbcResult ReadOutputParameters(ICommandText statement, ref IItemCollection rows)
    {
      OdbcResult error = null;
      ParameterList procedureParameters;
      DescriptorRecord record;
      string name;
      int ordinal;
      object value;
      DescriptorRecord appRecord;
      int offset;
      IntPtr outLength, outIndicator;
      MQz converter;
      ExpressionList<VariableExpression> variables;
      List<int> ordinals;
      ColumnList2 columns;
      int columnIndex, position;

      if (statement.J() && statement.c() != null)
      {
        if (((object)executor is ProcedureParameterCollection) && ((object)rows is IObjectReader))
        {
          procedureParameters = ((ProcedureParameterCollection)(object)executor).k();
          foreach (object item in ipd.E())
          {
            record = (DescriptorRecord)item;
            if (record == null || record.q != 4)
              continue;

            name = procedureParameters.GetColumnName(record.t() - 1);
            ordinal = procedureParameters.GetItemAt(record.t() - 1);
            value = ((IObjectReader)(object)rows).ReadObjectByName(name, ordinal);

            appRecord = apd.c(record.t(), false);
            offset = 0;
            if (apd.X() != IntPtr.Zero)
            {
              NativeMemory.J<int>(apd.X(), 0, out offset, 0);
            }
            converter = new MQz(maxLength, (ulong)offset, formatProvider, odbcVersion, DriverDefaults.r);
            error = converter.H(value, (MwF)record.A, (Mww)appRecord.A, appRecord.R(), appRecord.V, appRecord.mns, 0, (int)appRecord.mob, out outLength, appRecord.c(), 0, out outIndicator, 0);
            if (error != null)
            {
              Y(error);
            }
          }
          return error;
        }
        if (rows != null && rows.GetAllItems() != null)
        {
          variables = statement.c().D();
          ordinals = new List<int>();
          columns = new ColumnList2(rows.GetAllItems());
          foreach (object item in ipd.E())
          {
            record = (DescriptorRecord)item;
            columnIndex = -1;
            if (record != null && record.q == 4)
            {
              if (record.moh == 0)
              {
                name = record.j;
              }
              else
              {
                position = record.t() - 1;
                if (position >= 0 && position < variables.Count)
                {
                  name = variables.t(position).GetName();
                }
                else
                {
                  name = null;
                }
              }
              if (name != null)
              {
                name = name.TrimStart('@');
                if (columns.Y(name))
                {
                  columnIndex = columns.FindColumnIndex(name, null);
                }
              }
            }
            ordinals.Add(columnIndex);
          }

          rows = new MQX(rows);
          if (rows.IsReadOnly())
          {
            foreach (object item in ipd.E())
            {
              record = (DescriptorRecord)item;
              columnIndex = ordinals[record == null ? 0 : record.t()];
              if (columnIndex != -1)
              {
                value = rows.GetItemAt(columnIndex);
                appRecord = apd.c(record.t(), false);
                offset = 0;
                if (apd.X() != IntPtr.Zero)
                {
                  NativeMemory.J<int>(apd.X(), 0, out offset, 0);
                }
                converter = new MQz(maxLength, (ulong)offset, formatProvider, odbcVersion, DriverDefaults.r);
                error = converter.H(value, (MwF)record.A, (Mww)appRecord.A, appRecord.R(), appRecord.V, appRecord.mns, 0, (int)appRecord.mob, out outLength, appRecord.c(), 0, out outIndicator, 0);
                if (error != null)
                {
                  Y(error);
                }
              }
            }
            rows.ContainsIndex(-1);
          }
        }
      }

      return error;
    }

    private OdbcResult ExecuteSingle(ICommandText statement, int row, int flags, bool byName, out IItemCollection rows, ref int firstParameter)
    {
      rows = null;
      OdbcResult error = null;
      int first = firstParameter;
      BindParameterList parameters;
      INodeFactory factory;
      QueryNode node;
      bool offline, cacheEnabled;

      if ((error = BuildParameters(statement, row, first, byName, out parameters)) != null)
      {
        return error;
      }
      ClearParameterData();

      if (executor != null)
      {
        try
        {
          executor.ReleaseNode();
        }
        catch
        {
        }
        finally
        {
          executor = null;
        }
      }

      if (preparedExecutor == null)
      {
        factory = Connection().c().CreateStatus();
        try
        {
          executor = factory.CreateNamed(Connection().c(), 1, statement.k());
        }
        catch (Exception ex)
        {
          return ReturnCodes.CV.p(ex.ToString());
        }
      }
      else
      {
        executor = preparedExecutor;
        preparedExecutor = null;
      }

      node = statement.c();
      executor.SetFlags(flags >= 0 ? flags : 0);
      executor.SetParameters(parameters);

      if (!connection.c().ReadLeadingFlag())
        ReleaseCommand(Connection(), executor.GetQuery());

      offline = Connection().c().GetSettingBool("offline", false);
      cacheEnabled = Connection().X().N().HasValue && Connection().X().N().Value;
      try
      {
        if (cacheEnabled && !offline)
        {
          if ((object)node is SelectNode)
          {
            try
            {
              if (Logger() != null) Logger().S(LogLevel.v, null, "Executing MSCache query: {0}", statement.k());
              rows = Connection().Sf().R((object)node as SelectNode, parameters);
              if (rows != null)
              {
                if (Logger() != null) Logger().l(LogLevel.v, null, "Executed MSCache query success.");
              }
            }
            catch (Exception ex)
            {
              if (Logger() != null) Logger().S(LogLevel.v, null, "Executed MSCache query failed: {0}", ex.ToString());
            }
            if (rows == null)
            {
              rows = executor.ExecuteStatement(executor.GetParameters());
            }
          }
          else if ((object)node is UpdateQuery || (object)node is UpdateStatement || (object)node is SimpleSelect)
          {
            rows = executor.ExecuteStatement(executor.GetParameters());
            try
            {
              IItemCollection changes = null;
              if (Logger() != null) Logger().S(LogLevel.v, null, "Executing MSCache update: {0}", statement.k());
              if ((object)node is UpdateQuery)
              {
                changes = Connection().Sf().p((object)node as UpdateQuery, parameters);
              }
              else if ((object)node is UpdateStatement)
              {
                changes = Connection().Sf().W((object)node as UpdateStatement, parameters);
              }
              else if ((object)node is SimpleSelect)
              {
                changes = Connection().Sf().F((object)node as SimpleSelect, parameters);
              }
              if (changes != null && changes.GetItemCapacity() > 0)
              {
                if (Logger() != null) Logger().l(LogLevel.v, null, "Executed MSCache update success.");
              }
            }
            catch (Exception ex)
            {
              if (Logger() != null) Logger().S(LogLevel.v, null, "Executed MSCache update failed: {0}", ex.ToString());
              Connection().Sf().S(node.Tv());
            }
          }
          else
          {
            rows = executor.ExecuteStatement(executor.GetParameters());
          }
        }
        else
        {
          rows = executor.ExecuteStatement(executor.GetParameters());
        }
      }
      catch (Exception ex)
      {
        error = new OdbcResult(-1, "HY000", ex.ToString());
      }
      if (executor != null && executor.IsCancelled())
      {
        CloseCursor();

        return odbcVersion == 3 ? ReturnCodes.Cm : ReturnCodes.G;
      }

      return error;
    }

    private OdbcResult ExecuteBatch(ICommandText statement, int row, int flags, bool byName, out IItemCollection rows, ref int firstParameter)
    {
      rows = null;
      OdbcResult error = null;
      OdbcResult firstError = null;
      int total = 0;
      IBatchWriter writer = null;
      int batchSize = connection.c().GetSettingInt("BatchSize", 0);
      int count;

      if ((error = OpenBatch(ref writer)) != null)
      {
        return error;
      }
      try
      {
        count = apd.k();
        while (row < count)
        {
          if (batchSize > 0)
          {
            if (row != 0 && row % batchSize == 0)
            {
              if ((error = CollectBatchResults(writer, ref total)) != null && firstError == null)
              {
                firstError = error;
              }
              if ((error = CloseBatch(ref writer)) != null && firstError == null)
              {
                firstError = error;
              }
              if ((error = OpenBatch(ref writer)) != null && firstError == null)
              {
                firstError = error;
              }
            }
          }
          if ((error = AddBatchRow(writer, row, firstParameter, byName)) != null)
          {
            return error;
          }

          row++;
        }

        ClearParameterData();
        if ((error = CollectBatchResults(writer, ref total)) != null && firstError == null)
        {
          firstError = error;
        }
      }
      finally
      {
        if ((error = CloseBatch(ref writer)) != null && firstError == null)
        {
          firstError = error;
        }
        writer = null;
      }
      if ((error = CreateRowCountResult(ref rows, total)) != null && firstError == null)
      {
        firstError = error;
      }

      return firstError;
    }

    private OdbcResult OpenBatch(ref IBatchWriter writer)
    {
      OdbcResult error = null;

      try
      {
        if (writer == null)
        {
          writer = connection.c().CreateOperation(command.c());
        }
        if (writer is ICursor)
        {
          ((ICursor)writer).Seek(command);
        }
      }
      catch (Exception ex)
      {
        error = new OdbcResult(-1, "HY000", ex.ToString());
      }

      return error;
    }

    private OdbcResult AddBatchRow(IBatchWriter writer, int row, int firstParameter, bool byName)
    {
      OdbcResult error;
      BindParameterList parameters;

      if ((error = BuildParameters(command, row, firstParameter, byName, out parameters)) != null)
      {
        return error;
      }

      try
      {
        writer.WriteBatchWithOptions(null, command, parameters);
      }
      catch (Exception ex)
      {
        error = new OdbcResult(-1, "HY000", ex.ToString());
      }

      return error;
    }

    private OdbcResult CollectBatchResults(IBatchWriter writer, ref int total)
    {
      int count;
      int[] counts;
      Exception failure;
      OdbcResult current, last;
      int index;

      try
      {
        counts = writer.GetCounts();
        foreach (int rowCount in counts)
        {
          total = total + rowCount;
        }

        count = counts.Length;
      }
      catch (Exception ex)
      {
        return new OdbcResult(-1, "HY000", ex.ToString());
      }

      last = null;

      for (index = 0; index < count; index++)
      {
        failure = writer.GetError(index);
        current = failure == null ? null : ReturnCodes.C.p(failure.ToString());
        if (current != null)
        {
          if (last != null)
          {
            S(last);
          }
          last = current;
        }
      }

      return last;
    }

    private OdbcResult CloseBatch(ref IBatchWriter writer)
    {
      OdbcResult error = null;

      try
      {
        writer.Flush();
      }
      catch (Exception ex)
      {
        error = new OdbcResult(1, "HY000", ex.ToString());
      }

      if (writer is ICursor)
      {
        try
        {
          ((ICursor)writer).Close();
        }
        catch (Exception ex)
        {
          if (error == null)
          {
            error = new OdbcResult(1, "HY000", ex.ToString());
          }
        }
      }

      return error;
    }

    private OdbcResult CreateRowCountResult(ref IItemCollection rows, int count)
    {
      OdbcResult error = null;
      try
      {
        rows = new ResultSetBuilder(connection.c(), null).CreateSizedResult(count).GetResult();
      }
      catch (Exception ex)
      {
        error = new OdbcResult(1, "HY000", ex.ToString());
      }
      return error;
    }

    private bool IsMSysConfQuery(ColumnSetNode node)
    {
      bool isConfigTable = false;
      bool columnsMatch = false;

      string table = ((QueryNode)node).W();
      if (table != null && table.ToLowerInvariant().Equals("msysconf"))
      {
        isConfigTable = true;
      }

      ExpressionList<Expression2> columns = node.Th();

      if (columns.l() == 2)
      {
        columnsMatch = true;
      }

      if (isConfigTable && columnsMatch)
      {
        ListEnumerator<Expression2> enumerator = columns.c();
        try
        {
          while (enumerator.MoveNext())
          {
            Expression2 column = enumerator.Current;
            string name = column.F().ToLowerInvariant();
            if (!(name.Equals("config") || name.Equals("nvalue")))
            {
              columnsMatch = false;
            }
          }
        }
        finally
        {
          if (enumerator != null)
          {
            ((IDisposable)enumerator).Dispose();
          }
        }
      }
      return isConfigTable ? columnsMatch : false;
    }

    private OdbcResult Execute()
    {
      OdbcResult result = RunStatement(true);
      return result;
    }

    private OdbcResult RunStatement(bool byName)
    {
      ResetCursor(false);
      OdbcResult[] results = new OdbcResult[apd.k()];
      int index;
      short status;

      if (apd.k() > 0)
      {
        if (command != null)
        {
          int first = 1;
          if (apd.k() == 1)
          {
            results[0] = ExecuteSingle(command, 0, 0, byName, out resultSet, ref first);
          }
          else
          {
            results[0] = ExecuteBatch(command, 0, 0, byName, out resultSet, ref first);
          }
          if (resultSet != null)
          {
            ReadOutputParameters(command, ref resultSet);
            rowCursor = new QcK(Connection().c(), resultSet);
            BindResultColumns(resultSet.GetAllItems());
          }
          if (ipd.D() != IntPtr.Zero)
          {
            for (index = 0; index < results.Length; index++)
            {
              status = results[index] == null ? (short)0 : (short)5;
              NativeMemory.k(status, ipd.D(), index * 2);
            }
          }
          if (ipd.W() != IntPtr.Zero)
          {
            NativeMemory.bC(apd.k(), ipd.W(), 0);
          }
        }
      }
      return results[0];
    }

    private void Initialize(IConnection owner)
    {
      connection = owner;

      executor = null;

      resultSet = null;
      typeResolver = null;
      command = null;

      statementCodepage = 0;
      cancelled = false;
      pendingParameter = -1;
      pendingRow = -1;
      cursorName = null;

      apd = implicitApd = owner.SS();
      apd.Y(1);

      ard = implicitArd = owner.SS();
      ard.D((IHandleTable)this);
      ard.Y(1);

      asyncEnable = 0;
      cursorScrollable = 0;
      cursorSensitivity = -2;
      cursorType = 0;
      enableAutoIpd = 0;
      fetchBookmarkPtr = IntPtr.Zero;

      ipd = implicitIpd = owner.SS();
      ipd.Y(2);

      ird = implicitIrd = owner.SS();
      ird.D((IHandleTable)this);
      ird.Y(2);

      keysetSize = 0;
      maxLength = 0;
      maxRows = 0;
      metadataId = 0;
      noscan = 0;

      queryTimeout = 0;
      retrieveData = 1;

      simulateCursor = 0;
      useBookmarks = 0;

      rowsetSize = 0;

      odbcVersion = connection.k().W();
      mkz = (connection.F < LogLevel.mnn);
      valueConverter = new ValueConverter3();

      try
      {
        if (!string.IsNullOrEmpty(connection.X().O()))
        {
          formatProvider = CultureInfo.GetCultureInfo(connection.X().O());
        }
      }
      catch (Exception)
      {
        formatProvider = null;
      }

      if (Connection().c() != null)
      {
        if (Connection().c().GetSettingBool("SupportNativeDataType", false))
        {
          typeResolver = Connection().c().GetPrimaryService();
        }
        if (Connection().c().GetSettingBool("AllowNormalizeBitAsBool", false))
        {
          normalizeBitAsBool = true;
        }
        if (Connection().c().GetBoolOptionOr(OptionKey.TimeAsTimeOfDay, false))
        {
          useTimeOfDay = true;
        }

        if (Connection().c().GetSettingsCache().Y)
        {
          caseSensitive = true;
        }
      }
    }

    private unsafe int Fetch(byte* rowsProcessed, byte* rowStatus)
    {
      ResetColumnBindings();
      OdbcResult status, columnError, rowError;
      ValueEncoder valueEncoder;
      StringBuilder trace;
      ulong offset;
      int bindType, rowCount, errorRows, fetched, rowIndex, columnCount;
      DescriptorRecord record, rowRecord;
      ColumnBinding binding;
      int targetType, written;
      short statusValue;
      string label;
      OdbcResult last, result;

      if (resultSet == null)
      {
        return S(ReturnCodes.CD);
      }
      if (cancelled)
      {
        return S(odbcVersion == 3 ? ReturnCodes.Cm : ReturnCodes.G);
      }

      valueEncoder = null;
      trace = null;
      offset = 0ul;
      bindType = ard.c();
      rowCount = maxRows == 0 ? ard.k() : Math.Min(ard.k(), maxRows);

      errorRows = 0;
      fetched = 0;
      for (rowIndex = 0; rowIndex < rowCount; rowIndex++)
      {
        status = null;
        rowError = null;
        if (!mkz)
        {
          trace = new StringBuilder();
          if (valueEncoder != null)
          {
            valueEncoder.S(trace);
          }
        }
        try
        {
          if (fetchFailed || !resultSet.IsReadOnly())
          {
            status = ReturnCodes.CO;
            if (rowIndex == 0)
            {
              if (ird.W() != IntPtr.Zero)
              {
                try
                {
                  NativeMemory.bC(fetched, ird.W(), 0);
                }
                catch
                {
                  if (trace != null)
                  {
                    trace.AppendLine("Internal Warning: Unable to write the SQL_ATTR_ROWS_FETCHED_PTR");
                  }
                }
              }
              return S(status);
            }
          }
        }
        catch (Exception ex)
        {
          fetchFailed = true;
          status = ReturnCodes.C.p(ex.ToString());
          if (trace != null)
          {
            trace.Append("Fetching Next Row Error:").Append(status.D());
          }
        }
        if (status == null)
        {
          if (rowCursor != null)
          {
            rowCursor.I();
          }
          columnCount = resultSet.GetItemCount();
          foreach (object item in ard.E())
          {
            record = (DescriptorRecord)item;
            columnError = null;
            if (record == null)
            {
              continue;
            }

            if (record.mns == IntPtr.Zero)
            {
              continue;
            }

            if (record.t() == 0)
            {
              continue;
            }

            if (record.t() > columnCount)
            {
              break;
            }

            rowRecord = ird.c(record.t(), false);
            if (valueEncoder == null)
            {
              if (ard.X() != IntPtr.Zero)
              {
                try
                {
                  offset = NativeMemory.c((byte*)(void*)ard.X());
                }
                catch
                {
                  columnError = ReturnCodes.C.p("The memory of SQL_ATTR_ROW_BIND_OFFSET_PTR could not be 'read'");
                }
              }
              valueEncoder = GetEncoder(odbcVersion, maxLength, formatProvider);
              valueEncoder.k((uint)bindType);
              valueEncoder.I(offset);
              valueEncoder.S(trace);
            }
            if (columnError == null)
            {
              binding = ((IHandleTable)this).GetHandleAt(record.t());
              if (binding == null)
              {
                columnError = ReturnCodes.Cl;
              }
              if (columnError == null)
              {
                targetType = record.A == 99 ? binding.D : record.A;
                written = valueEncoder.g(resultSet, binding, targetType, rowIndex, (byte*)(void*)record.mns, record.mob, record, rowRecord);
                if (written == ValueEncoder.t)
                {
                  columnError = valueEncoder.Y();
                }
                else if (binding.C != null)
                {
                  columnError = ReturnCodes.CF;
                }
                if (columnError == null || columnError.U() != -1)
                {
                  if (record.c() == IntPtr.Zero)
                  {
                    if (written == -1)
                    {
                      columnError = ReturnCodes.CG;
                      Y(columnError);
                      rowError = columnError;
                      break;
                    }
                  }
                  else
                  {
                    try
                    {
                      NativeMemory.bb(written, (byte*)(void*)record.c() + offset, rowIndex * (bindType > 0 ? bindType : IntPtr.Size));
                    }
                    catch
                    {
                      columnError = ReturnCodes.E.p("The memory of strLen_or_Ind can't be written");
                      Y(columnError);
                      rowError = columnError;
                      break;
                    }
                  }
                }
              }
            }
            if (columnError != null)
            {
              Y(columnError);
              if (columnError.U() == -1)
              {
                rowError = columnError;
              }
            }
          }
        }
        else
        {
          if (!ReturnCodes.CO.Equals(status))
          {
            Y(status);
          }
        }

        if (status == null && rowError == null)
        {
          statusValue = 0; // SQL_ROW_SUCCESS = 0,
          fetched++;
        }
        else if (ReturnCodes.CO.Equals(status))
        {
          statusValue = 3; // SQL_ROW_NOROW = 0x03,
        }
        else
        {
          statusValue = 5; // SQL_ROW_ERROR = 0x05,
          fetched++;
          errorRows++;
        }

        if (rowStatus != null)
        {
          try
          {
            NativeMemory.Y(statusValue, rowStatus, rowIndex * 2);
          }
          catch
          {
            if (trace != null)
            {
              trace.AppendLine("Internal Warning: Unable to write the ptrArrayStatus");
            }
          }
        }

        if (ird.D() != IntPtr.Zero)
        {
          try
          {
            NativeMemory.k(statusValue, ird.D(), rowIndex * 2);
          }
          catch
          {
            if (trace != null)
            {
              trace.AppendLine("Internal Warning: Unable to write the SQL_ATTR_ROW_STATUS_PTR");
            }
          }
        }

        if (trace != null)
        {
          if (status != null)
          {
            trace.AppendLine(status.D());
          }
          label = "SQL_ROW_SUCCESS";
          if (5 == statusValue)
          {
            label = "SQL_ROW_ERROR";
          }
          if (3 == statusValue)
          {
            label = "SQL_ROW_NOROW";
          }
          if (connection.dQL() != null) connection.dQL().l(LogLevel.K, null, label + ", " + trace.ToString());
        }

        if (status != null) // jump out loop
        {
          break;
        }
      }

      if (rowsProcessed != null)
      {
        try
        {
          NativeMemory.bb(fetched, rowsProcessed, 0);
        }
        catch
        {
          if (trace != null)
          {
            trace.AppendLine("Internal Warning: Unable to write the ptrRowsProcessed");
          }
        }
      }
      if (ird.W() != IntPtr.Zero)
      {
        try
        {
          NativeMemory.bC(fetched, ird.W(), 0);
        }
        catch
        {
          if (trace != null)
          {
            trace.AppendLine("Internal Warning: Unable to write the SQL_ATTR_ROW_PROCESSED_PTR");
          }
        }
      }
      if (rowCount == 1)
      {
        if (errorRows == 0)
        {
          result = null;
        }
        else
        {
          last = i[i.Count - 1];
          i.RemoveAt(i.Count - 1);
          result = new OdbcResult(-1, last.m(), last.D());
        }
      }
      else
      {
        if (errorRows == 0)
        {
          result = null;
        }
        else if (errorRows == fetched)
        {
          last = i[i.Count - 1];
          i.RemoveAt(i.Count - 1);
          result = new OdbcResult(-1, last.m(), last.D());
        }
        else
        {
          last = i[i.Count - 1];
          i.RemoveAt(i.Count - 1);
          result = new OdbcResult(1, last.m(), last.D());
        }
      }

      return S(result);
    }

    private void BindResultColumns(ColumnInfo2[] columns)
    {
      bool zeroBased;

      if (columns != null)
      {
        zeroBased = true;
        if (columns != null && columns.Length > 0)
        {
          int first = columns[0].S();
          if (first > 0)
          {
            zeroBased = false;
          }
        }
        foreach (ColumnInfo2 column in columns)
        {
          int ordinal = column.S();
          if (zeroBased)
          {
            ordinal++;
          }
          DescriptorRecord record = ird.c(ordinal, true);
          DescribeColumn(record, column);
        }
      }

      columnBindings = null;
    }

    private void DescribeColumn(DescriptorRecord record, ColumnInfo2 column)
    {
      int nativeType, sqlType;

      if (column != null)
      {
        nativeType = SqlTypeMap.A(MUL.Native, MUL.Sql, column.m(), 12);
        sqlType = SqlTypeMap.N(nativeType, odbcVersion, column.l(), Connection().X());

        if (0 == sqlType)
        {
          throw new SystemException(MessageFormatter2.I("Invalid data type", new object[0]));
        }

        MUO typeInfo = new MUO();
        SqlTypeMap.H(sqlType, ref typeInfo);

        long size = SqlTypeMap.l(nativeType, column.l(), column.H());

        if (sqlType != nativeType)
        {
          size = SqlTypeMap.b(MUr.ColumnSize, nativeType, size, -1, -1);
        }
        size = SqlTypeMap.b(MUr.ColumnSize, sqlType, size, -1, -1);
        size = SqlTypeMap.t(sqlType, size, column.SS(), Connection().X());

        short precision = (short)SqlTypeMap.b(MUr.Precision, sqlType, size, column.H(), -1);
        short scale = (short)SqlTypeMap.b(MUr.Scale, sqlType, size, precision, column.U());
        long displaySize = SqlTypeMap.b(MUr.DisplaySize, sqlType, size, precision, scale);
        long octetLength = SqlTypeMap.b(MUr.OctetLength, sqlType, size, precision, scale);
        octetLength = SqlTypeMap.W(sqlType, octetLength);

        string name = column.J();
        string label = column.GetDisplayName();
        if (string.IsNullOrEmpty(label))
        {
          label = name;
        }
        string table = column.Y();
        string baseTable = column.GetTypeName();
        if (string.IsNullOrEmpty(baseTable))
        {
          baseTable = table;
        }
        string localTypeName = typeInfo.l();
        string typeName = typeInfo.wO();

        if (this.typeResolver != null)
        {
          string resolved = this.typeResolver.Resolve(column);
          if (resolved != null)
          {
            typeName = localTypeName = resolved;
          }
        }

        short? unsigned = null;

        if (typeInfo.wl().HasValue)
        {
          string flag = column.ResolveText("IsUnsigned");

          if (flag != null)
          {
            unsigned = (short)((StringUtil2.uQ("false", flag)) ? 0 : 1);
          }
        }

        int caseFlag = (SqlTypeMap.t(sqlType) || SqlTypeMap.X(sqlType)) ? (caseSensitive ? 1 : 0) : 0;

        record.A = (short)sqlType;
        record.w = caseFlag;
        record.Y(typeInfo.la());
        record.mnv = displaySize;
        record.mnw = typeInfo.wN();
        record.mny = label;
        record.mnz = size;
        record.n = typeInfo.O();
        record.b = typeInfo.c();
        record.moa = typeName;
        record.j = label;
        record.mnr = name;
        record.g = (short)(column.Z() ? 1 : 0);
        record.m(typeInfo.wG());
        record.mob = octetLength;
        record.moc = IntPtr.Zero;
        record.J(precision);
        record.V = scale;
        record.mod = 0;
        record.K = column.k();
        record.B = typeInfo.G();
        record.moe = baseTable;
        record.M = table;
        record.mof = (short)(sqlType);
        record.mog = localTypeName;
        record.C = (short)((column.Si()) ? 0 : 1);
        record.moh = (short)(string.IsNullOrEmpty(record.j) ? 1 : 0);
        record.moi = unsigned;
      }
    }

    private void ResetColumnBindings()
    {
      int index;

      if (columnBindings != null)
      {
        for (index = 0; index < columnBindings.Length; index++)
        {
          ColumnBinding binding = columnBindings[index];
          if (binding != null)
          {
            if (binding.C != null)
            {
              binding.F = 0;
              binding.C = null;
            }
          }
        }
      }
    }

    private void CloseCursor()
    {
      ResetCursor(true);
    }

    private void ResetCursor(bool closeResult)
    {
      if (closeResult)
      {
        if (resultSet != null)
        {
          try
          {
            resultSet.ClearItems();
          }
          catch (Exception)
          {
          }
        }
        resultSet = null;
      }

      metadata = null;
      statementCodepage = 0;
      ird.uk();
      ResetColumnBindings();

      fetchFailed = false;
    }

    private void ResetStatement()
    {
      CloseCursor();

      cancelled = false;
      if (executor != null)
      {
        try
        {
          executor.ReleaseNode();
        }
        catch
        {
        }
        finally
        {
          executor = null;
        }
      }

      if (preparedExecutor != null)
      {
        try
        {
          preparedExecutor.ReleaseNode();
        }
        catch
        {
        }
        finally
        {
          preparedExecutor = null;
        }
      }
    }

    private OdbcResult CheckDataAtExecution(int row)
    {
      List<DescriptorRecord> records = new List<DescriptorRecord>();
      DescriptorRecord appRecord, implRecord;

      foreach (object item in ipd.E())
      {
        records.Add((DescriptorRecord)item);
      }

      foreach (DescriptorRecord record in records)
      {
        if (record != null)
        {
          appRecord = apd.c(record.t(), false);
          implRecord = ipd.c(record.t(), false);

          if (implRecord != null && appRecord == null)
          {
            return ReturnCodes.CZ;
          }

          if (appRecord != null && appRecord.c(row) && implRecord != null && implRecord.p == null)
          {
            pendingParameter = record.t();
            pendingRow = row;
            return ReturnCodes.CZ;
          }
        }
      }

      return null;
    }

    private ResultMetadata PrepareMetadata(ICommandText statement)
    {
      Connection conn;
      INodeFactory factory;
      ConnectionOptions options;
      IItemCollection rows;
      string sql;
      ExpressionList<Expression2> columns;
      SelectNode selectNode;
      List<Expression2> conditions;
      QueryExecutor2 query;

      if (statement == null)
      {
        return null;
      }
      conn = Connection().c();
      factory = conn.CreateStatus();
      options = connection.c().GetConnectionState();
      if (conn.GetSettingBool("AllowPreparedStatement", false) && conn.GetBoolOptionOr(OptionKey.SupportsPrepare, true))
      {
        preparedExecutor = factory.CreateNamed(conn, 1, statement.k());
        preparedExecutor.GetPreparedStatement();

        if (preparedExecutor.GetCursor() == null)
        {
          preparedExecutor = null;
        }
        else
        {
          return preparedExecutor.GetCursor();
        }
      }

      if (command.Y() == ChangeOperation.Exec && Connection().X().k())
      {
        int first = 1;
        ExecuteSingle(command, 0, 2, true, out rows, ref first);
        try
        {
          return new ResultMetadata(PropertyListHelper.ConvertColumns(rows.GetAllItems()), null);
        }
        finally
        {
          try
          {
            rows.ClearItems();
          }
          catch (Exception)
          {
          }
        }
      }

      sql = null;
      if (statement.l() != null)
      {
        sql = statement.k();
      }
      else if (statement.Sc() != null)
      {
        columns = new ExpressionList<Expression2>();
        columns.X((ICollection<Expression2>)command.c().Th());
        selectNode = new SelectNode(options);
        selectNode.iM(command.c().Tv());
        selectNode.ix((ExpressionList<Expression2>)columns.TT());
        if (selectNode.Th().l() > 0)
        {
          sql = Printer.R(options).CU(selectNode);
        }
      }
      else if (statement.SY() != null)
      {
        conditions = (List<Expression2>)new ResultList<Expression2>();
        NameNormalizer.I(command.c().Tf(), conditions);
        columns = new ExpressionList<Expression2>();
        columns.X((ICollection<Expression2>)command.c().Th());
        columns.X((ICollection<Expression2>)conditions);
        selectNode = new SelectNode(options);
        selectNode.iM(command.c().Tv());
        selectNode.ix((ExpressionList<Expression2>)columns.TT());
        if (selectNode.Th().l() > 0)
        {
          sql = Printer.R(options).CU(selectNode);
        }
      }
      else if (statement.SS() != null)
      {
        conditions = (List<Expression2>)new ResultList<Expression2>();
        NameNormalizer.I(command.c().Tf(), conditions);
        columns = new ExpressionList<Expression2>();
        columns.X((ICollection<Expression2>)conditions);
        selectNode = new SelectNode(options);
        selectNode.iM(command.c().Tv());
        selectNode.ix((ExpressionList<Expression2>)columns.TT());
        if (selectNode.Th().l() > 0)
        {
          sql = Printer.R(options).CU(selectNode);
        }
      }
      else if (statement.c() != null)
      {
        sql = null;
      }
      else if (Connection().c().GetBoolOption(OptionKey.PrepareUnparsedStatements))
      {
        sql = statement.k();
      }

      if (StringUtil2.CZ(sql))
      {
        if (Logger() != null) Logger().S(LogLevel.K, "SQLPrepare", "Unable to prepare for the statement: {0}", command.k());
        return null;
      }

      query = factory.CreateNamed(conn, 1, sql);
      query.SetFlags(2);
      rows = query.ExecuteStatement(query.GetParameters());
      try
      {
        return new ResultMetadata(PropertyListHelper.ConvertColumns(rows.GetAllItems()), null);
      }
      finally
      {
        try
        {
          rows.ClearItems();
        }
        catch (Exception)
        {
        }
      }
    }

    private OdbcResult ParseStatement(string text, int codepage)
    {
      OdbcResult error = null;
      ConnectionOptions options = Connection().c().GetConnectionState();
      command = ICommandText.N(text, options);
      bool raw = connection.c().ReadLeadingFlag();
      statementCodepage = codepage;
      OdbcResult validation;
      string message;

      if (raw == false)
      {
        try
        {
          RewriteProcedureCall(text);

          if (enableAutoIpd == 1)
          {
            if (command != null)
            {
              int index = 0;
              ExpressionList<VariableExpression> variables = command.c().D();
              for (int position = 0; position < variables.Count; position++)
              {
                ipd.c(index + 1, true);
                index++;
              }
            }
          }
        }
        catch (Exception ex)
        {
          error = ReturnCodes.CV.p(ex.ToString());
        }
      }

      validation = ValidateStatement(Connection(), command);
      if (validation != null)
      {
        return validation;
      }

      try
      {
        if (command != null && command.l() != null)
        {
          if (IsMSysConfQuery(command.l()))
          {
            MUd.mmo = true;
            if (!Connection().X().N().HasValue)
            {
              Connection().X().b(false);
              if (StringUtil2.uD(connection.c().GetSettingString("SupportAccessLinkedMode"), true))
              {
                if (SapCommandRegistry.ConfigurationOptions.D(OptionKey.AutoCache) && !StringUtil2.uD(connection.c().GetSettingString("UseCacheInAccessLinkedMode"), false))
                {
                  Connection().X().b(true);
                }
              }
            }
            message = "The MSysConf table is not supported by this ODBC driver.";
            error = odbcVersion >= 3 ? ReturnCodes.CK.p(message) : ReturnCodes.CX.p(message);
          }
        }
      }
      catch (Exception ex)
      {
        metadata = null;
        error = ReturnCodes.CV.p(ex.ToString());
        if (!(ex is LogException))
        {
          error = new OdbcResult(ReturnCodes.CV.U(), ReturnCodes.CV.m(), ex.ToString() == null ? ReturnCodes.CV.D() : ex.ToString());
        }
      }

      return error;
    }

    private void RewriteProcedureCall(string text)
    {
      TokenCursor cursor;
      Token first;
      string sql;
      Token[] tokens;
      ChangeOperation operation;
      QueryNode node;
      ExpressionList<Expression2> assignments;
      ExpressionList<VariableExpression> variables;
      ProcedureParameterInfo[] parameters;
      int index;
      VariableExpression variable;
      string name;
      ProcedureBase call;
      Printer printer;

      if (!Connection().c().ReadLeadingFlag())
      {
        if (command.Y() == ChangeOperation.Unknown)
        {
          cursor = new TokenCursor(text);
          first = cursor.NextToken();
          sql = text;

          if (first.Text.Equals("{"))
          {
            sql = MQS.c(MQS.O(sql.Trim(), "{"), "}");
            tokens = cursor.PeekTokens(2);

            if (tokens[0].Matches("?") && tokens[1].Matches("="))
            {
              sql = MQS.O(MQS.O(sql.Trim(), "?").Trim(), "=").Trim();
            }
            command = ICommandText.N(sql, Connection().c().GetConnectionState());
          }
        }

        operation = command.Y();
        if (operation == ChangeOperation.Exec || operation == ChangeOperation.Call)
        {
          node = command.c();
          assignments = new ExpressionList<Expression2>();
          if ((object)node is TableBase)
          {
            variables = node.D();
            parameters = GetProcedureParameters(node.Tv(), false);

            if (parameters == null)
            {
              throw SqlExceptionFactory.CreateException("The procedure '{0}' does not exist.", new object[] { node.Tv() });
            }

            for (index = 0; index < parameters.Length; index++)
            {
              variable = index < variables.l() ? variables.t(index) : null;
              if (variable != null)
              {
                name = parameters[index].X();
                if (variable.HasName())
                {
                  assignments.Add(new ColumnReference(name, (Expression)new VariableExpression("@" + name)));
                }
                else
                {
                  assignments.Add(new ColumnReference(name, (Expression)new VariableExpression(variable.GetScope())));
                }
              }
            }
          }
          else if ((object)node is ProcedureBase)
          {
            parameters = GetProcedureParameters(node.Tv(), false);
            if (parameters == null)
            {
              throw SqlExceptionFactory.CreateException("The procedure '{0}' does not exist.", new object[] { node.Tv() });
            }

            ListEnumerator<Expression2> enumerator = node.Th().c();
            try
            {
              while (enumerator.MoveNext())
              {
                Expression2 item = enumerator.Current;
                variable = (VariableExpression)(object)item.TM();
                name = item.F();
                if (variable.HasName())
                {
                  assignments.Add(new ColumnReference(name, (Expression)new VariableExpression("@" + name)));
                }
                else
                {
                  assignments.Add(new ColumnReference(name, (Expression)new VariableExpression(variable.GetScope())));
                }
              }
            }
            finally
            {
              if (enumerator != null)
              {
                ((IDisposable)enumerator).Dispose();
              }
            }
          }
          else
          {
            throw command.X();
          }

          call = new ProcedureBase(node.Tv(), assignments, Connection().c().GetConnectionState());
          printer = Printer.b();
          sql = printer.CU(call);
          command = ICommandText.N(sql, Connection().c().GetConnectionState());
        }
      }
    }

    private ProcedureParameterInfo[] GetProcedureParameters(SelectQuery procedure, bool emptyOnError)
    {
      try
      {
        return Connection().c().GetUniqueKeys(procedure.GetCatalog(), procedure.GetSchema(), procedure.GetName());
      }
      catch (Exception ex)
      {
        if (Logger() != null) Logger().S(LogLevel.mnn, null, "Error: GetProcedureParameters, '{0}' ", ex.ToString());
      }
      return emptyOnError ? new ProcedureParameterInfo[0] : null;
    }

    private void ApplyDefaultCatalog(ref string catalog, ref string schema)
    {
      if (catalog == null && DriverInfo.VendorAlias.Equals(schema))
      {
        catalog = Connection().H();
        schema = Connection().l();
      }
    }

    private string TrimParameterPrefix(string name)
    {
      string result;
      if (name != null && name.StartsWith("@"))
      {
        result = name.Substring(1);
      }
      else
      {
        result = name;
      }

      return result;
    }

    private IItemCollection ListCatalogs()
    {
      MQM builder = new MQM();
      builder.D(Connection().c());
      builder.dQi();

      if (((Connection().Sn() & 1) > 0)) // catalogs
      {
        CatalogInfo[] catalogs = Connection().c().GetVisibleViews();
        foreach (CatalogInfo catalog in catalogs)
        {
          var row = new RowValues();
          row.Add(catalog.E());
          row.Add(null);
          row.Add(null);
          row.Add(null);
          row.Add(null);
          builder.I(row);
        }
      }

      var result = builder.A(connection.c());
      return result;
    }

    private IItemCollection ListSchemas(string catalog)
    {
      MQM builder = new MQM();
      builder.D(Connection().c());
      builder.dQi();

      if (((Connection().Sm() & 1) > 0)) // schemas
      {
        SessionInfo[] schemas = Connection().c().GetTables(null);

        foreach (var schema in schemas)
        {
          RowValues row = new RowValues();
          row.Add(null);
          row.Add(schema.GetValue());
          row.Add(null);
          row.Add(null);
          row.Add(null);
          builder.I(row);
        }
      }

      var result = builder.A(connection.c());
      return result;
    }

    private IItemCollection ListTableTypes()
    {
      MQM builder = new MQM();
      builder.D(Connection().c());
      builder.dQi();

      IPathProvider provider = Connection().c().GetDataTypeMap();
      string[] types = provider.GetIncludePaths();

      foreach (string type in types)
      {
        RowValues row = new RowValues();
        row.Add(null);
        row.Add(null);
        row.Add(null);
        row.Add(type); // TABLE_TYPE
        row.Add(null);
        builder.I(row);
      }
      types = provider.GetExcludePaths();

      foreach (string type in types)
      {
        var row = new RowValues();
        row.Add(null);
        row.Add(null);
        row.Add(null);
        row.Add(type); // TABLE_TYPE
        row.Add(null);
        builder.I(row);
      }

      IItemCollection result = builder.A(connection.c());
      return result;
    }

    private IItemCollection QueryTables(string catalog, string schema, string table, string[] types)
    {
      string catalogPattern = metadataId == 1 ? StringUtil2.xG(catalog) : StringUtil2.xH(catalog);
      string schemaPattern = metadataId == 1 ? StringUtil2.xG(schema) : StringUtil2.xH(schema);
      string tablePattern = metadataId == 1 ? StringUtil2.xG(table) : StringUtil2.xH(table);

      ExpressionList<Expression2> columns = new ExpressionList<Expression2>();
      columns.Add(new ColumnReference("CatalogName", "TABLE_CAT"));
      columns.Add(new ColumnReference("SchemaName", "TABLE_SCHEM"));
      columns.Add(new ColumnReference("TableName", "TABLE_NAME"));
      columns.Add(new ColumnReference("TableType", "TABLE_TYPE"));
      columns.Add(new ColumnReference("Description", "REMARKS"));

      List<PredicateNode> conditions = (List<PredicateNode>)new ResultList<PredicateNode>();

      if (!StringUtil2.CZ(catalogPattern))
      {
        conditions.Add((PredicateNode)NameNormalizer.k("CatalogName", ConditionOperator.Like, catalogPattern));
      }
      if (!StringUtil2.CZ(schemaPattern))
      {
        conditions.Add((PredicateNode)NameNormalizer.k("SchemaName", ConditionOperator.Like, schemaPattern));
      }
      if (!StringUtil2.CZ(tablePattern))
      {
        conditions.Add((PredicateNode)NameNormalizer.k("TableName", ConditionOperator.Like, tablePattern));
      }
      if (types != null && types.Length > 0)
      {
        if (types.Length == 1)
        {
          conditions.Add((PredicateNode)NameNormalizer.k("TableType", ConditionOperator.Equal, types[0].Trim('\'')));
        }
        else
        {
          conditions.Add((PredicateNode)NameNormalizer.c("TableType", types, '\''));
        }
      }
      PredicateNode where = NameNormalizer.E(conditions, LogicalOperator.And);

      QueryExecutor2 query = MQS.t(Connection().c(), SelectQuery.StartBuilder("sys_tables").Render(), columns, where);
      IItemCollection result = query.ExecuteStatement(BindParameterList.Default);
      return result;
    }

    private IItemCollection QueryColumns(string catalog, string schema, string table, string column)
    {
      string catalogPattern = metadataId == 1 ? StringUtil2.xG(catalog) : StringUtil2.xH(catalog);
      string schemaPattern = metadataId == 1 ? StringUtil2.xG(schema) : StringUtil2.xH(schema);
      string tablePattern = metadataId == 1 ? StringUtil2.xG(table) : StringUtil2.xH(table);
      string columnPattern = metadataId == 1 ? StringUtil2.xG(column) : StringUtil2.xH(column);

      ResultList<string> names = new ResultList<string>();
      names.Add("CatalogName");
      names.Add("SchemaName");
      names.Add("TableName");
      names.Add("ColumnName");

      ResultList<string> values = new ResultList<string>();
      values.Add(catalogPattern);
      values.Add(schemaPattern);
      values.Add(tablePattern);
      values.Add(columnPattern);

      QueryExecutor2 query = MQS.F(connection.c(), "SELECT * FROM sys_tablecolumns", names.J(), values.J());
      IItemCollection result = query.ExecuteStatement(query.GetParameters());

      return result;
    }

    private IItemCollection QueryProcedures(string catalog, string schema, string procedure)
    {
      string catalogPattern = metadataId == 1 ? StringUtil2.xG(catalog) : StringUtil2.xH(catalog);
      string schemaPattern = metadataId == 1 ? StringUtil2.xG(schema) : StringUtil2.xH(schema);
      string procedurePattern = metadataId == 1 ? StringUtil2.xG(procedure) : StringUtil2.xH(procedure);

      string sql;

      ResultList<string> names = new ResultList<string>();
      names.Add("CatalogName");
      names.Add("SchemaName");
      names.Add("ProcedureName");

      ResultList<string> values = new ResultList<string>();
      values.Add(catalogPattern);
      values.Add(schemaPattern);
      values.Add(procedurePattern);

      sql = "SELECT CatalogName AS PROCEDURE_CAT, SchemaName AS PROCEDURE_SCHEM, ProcedureName AS PROCEDURE_NAME FROM sys_procedures";

      QueryExecutor2 query = MQS.F(connection.c(), sql, names.J(), values.J());
      IItemCollection result = query.ExecuteStatement(query.GetParameters());

      return result;
    }

    private IItemCollection QueryPrimaryKeys(string catalog, string schema, string table)
    {
      ExpressionList<Expression2> columns = new ExpressionList<Expression2>();
      columns.Add(new ColumnReference("CatalogName"));
      columns.Add(new ColumnReference("SchemaName"));
      columns.Add(new ColumnReference("TableName"));
      columns.Add(new ColumnReference("ColumnName"));
      columns.Add(new ColumnReference("KeySeq"));
      columns.Add(new ColumnReference("KeyName"));

      List<PredicateNode> conditions = (List<PredicateNode>)new ResultList<PredicateNode>();
      if (!StringUtil2.CZ(catalog))
      {
        conditions.Add((PredicateNode)NameNormalizer.k("CatalogName", ConditionOperator.Equal, catalog));
      }
      if (!StringUtil2.CZ(schema))
      {
        conditions.Add((PredicateNode)NameNormalizer.k("SchemaName", ConditionOperator.Equal, schema));
      }
      if (!StringUtil2.CZ(table))
      {
        conditions.Add((PredicateNode)NameNormalizer.k("TableName", ConditionOperator.Equal, table));
      }

      PredicateNode where = NameNormalizer.E(conditions, LogicalOperator.And);

      QueryExecutor2 query = MQS.t(connection.c(), SelectQuery.StartBuilder("sys_primarykeys").Render(), columns, where);
      IItemCollection result = query.ExecuteStatement(BindParameterList.Default);
      return result;
    }

    private IItemCollection QueryForeignKeys(string catalog, string schema, string table, int keyType)
    {
      ExpressionList<Expression2> columns = new ExpressionList<Expression2>();
      columns.Add(new ColumnReference("CatalogName"));
      columns.Add(new ColumnReference("SchemaName"));
      columns.Add(new ColumnReference("TableName"));
      columns.Add(new ColumnReference("ColumnName"));
      columns.Add(new ColumnReference("PrimaryKeyName"));
      columns.Add(new ColumnReference("ForeignKeyName"));
      columns.Add(new ColumnReference("ReferencedCatalogName"));
      columns.Add(new ColumnReference("ReferencedSchemaName"));
      columns.Add(new ColumnReference("ReferencedTableName"));
      columns.Add(new ColumnReference("ReferencedColumnName"));
      columns.Add(new ColumnReference("KeySeq"));

      List<PredicateNode> conditions = (List<PredicateNode>)new ResultList<PredicateNode>();
      if ((2 == keyType))
      {
        if (!StringUtil2.CZ(catalog))
        {
          conditions.Add((PredicateNode)NameNormalizer.k("ReferencedCatalogName", ConditionOperator.Equal, catalog));
        }
        if (!StringUtil2.CZ(schema))
        {
          conditions.Add((PredicateNode)NameNormalizer.k("ReferencedSchemaName", ConditionOperator.Equal, schema));
        }
        if (!StringUtil2.CZ(table))
        {
          conditions.Add((PredicateNode)NameNormalizer.k("ReferencedTableName", ConditionOperator.Equal, table));
        }

        conditions.Add((PredicateNode)NameNormalizer.k("ForeignKeyType", ConditionOperator.Equal, "FOREIGNKEY_TYPE_EXPORT"));
      }
      else
      {
        if (!StringUtil2.CZ(catalog))
        {
          conditions.Add((PredicateNode)NameNormalizer.k("CatalogName", ConditionOperator.Equal, catalog));
        }
        if (!StringUtil2.CZ(schema))
        {
          conditions.Add((PredicateNode)NameNormalizer.k("SchemaName", ConditionOperator.Equal, schema));
        }
        if (!StringUtil2.CZ(table))
        {
          conditions.Add((PredicateNode)NameNormalizer.k("TableName", ConditionOperator.Equal, table));
        }

        conditions.Add((PredicateNode)NameNormalizer.k("ForeignKeyType", ConditionOperator.Equal, "FOREIGNKEY_TYPE_IMPORT"));
      }

      PredicateNode where = NameNormalizer.E(conditions, LogicalOperator.And);

      QueryExecutor2 query = MQS.t(connection.c(), SelectQuery.StartBuilder("sys_foreignkeys").Render(), columns, where);
      IItemCollection result = query.ExecuteStatement(BindParameterList.Default);
      return result;
    }

    private IItemCollection QueryIndexes(string catalog, string schema, string table)
    {
      string catalogPattern = metadataId == 1 ? StringUtil2.xG(catalog) : StringUtil2.xH(catalog);
      string schemaPattern = metadataId == 1 ? StringUtil2.xG(schema) : StringUtil2.xH(schema);
      string tablePattern = metadataId == 1 ? StringUtil2.xG(table) : StringUtil2.xH(table);

      ExpressionList<Expression2> columns = new ExpressionList<Expression2>();
      columns.Add(new ColumnReference("CatalogName"));
      columns.Add(new ColumnReference("SchemaName"));
      columns.Add(new ColumnReference("TableName"));
      columns.Add(new ColumnReference("IndexName"));
      columns.Add(new ColumnReference("ColumnName"));
      columns.Add(new ColumnReference("IsUnique"));
      columns.Add(new ColumnReference("IsPrimary"));
      columns.Add(new ColumnReference("Type"));
      columns.Add(new ColumnReference("SortOrder"));
      columns.Add(new ColumnReference("Ordinal_Position"));

      List<PredicateNode> conditions = (List<PredicateNode>)new ResultList<PredicateNode>();

      if (!StringUtil2.CZ(catalogPattern))
      {
        conditions.Add((PredicateNode)NameNormalizer.k("CatalogName", ConditionOperator.Like, catalogPattern));
      }
      if (!StringUtil2.CZ(schemaPattern))
      {
        conditions.Add((PredicateNode)NameNormalizer.k("SchemaName", ConditionOperator.Like, schemaPattern));
      }
      if (!StringUtil2.CZ(tablePattern))
      {
        conditions.Add((PredicateNode)NameNormalizer.k("TableName", ConditionOperator.Like, tablePattern));
      }

      PredicateNode where = NameNormalizer.E(conditions, LogicalOperator.And);

      QueryExecutor2 query = MQS.t(Connection().c(), SelectQuery.StartBuilder("sys_indexes").Render(), columns, where);
      IItemCollection result = query.ExecuteStatement(BindParameterList.Default);
      return result;
    }

    public static void ReleaseCommand(IConnection owner, ICommandText statement)
    {
    }

    public static string ProcessCallEscape(IConnection owner, string sql, ConnectionOptions options)
    {
      ICommandText parsed;
      QueryNode node;
      Printer printer;
      ParameterBuilder builder;
      string open, close;

      if (!string.IsNullOrEmpty(sql))
      {
        if (sql.TrimStart(new char[] { ' ' }).StartsWith("{"))
        {
          return sql;
        }

        parsed = ICommandText.N(sql, options);
        node = parsed.c();
        if (node != null)
        {
          printer = Printer.R(options);
          if (options == null)
          {
            builder = printer.m();
            open = SapCommandRegistry.ConfigurationOptions.U(OptionKey.IdentifierQuoteOpenChar, "\"");
            close = SapCommandRegistry.ConfigurationOptions.U(OptionKey.IdentifierQuoteCloseChar, "\"");
            builder.Y(open + "{0}" + close);
            printer.CR(builder);
          }

          ReleaseCommand(owner, parsed);
          return printer.CU(node);
        }
      }
      return sql;
    }

    internal static OdbcResult ValidateStatement(IConnection owner, ICommandText statement)
    {
      QueryExecutor2 query;

      if (owner.m() == null)
      {
        return null;
      }

      query = null;
      if (statement != null)
      {
        query = new DefaultConnectionResult().oM(owner.c(), statement);
      }

      if (query == null || (query.GetDefaultFetchSize() & 4) > 0)
      {
        return ReturnCodes.C.p(owner.m().D());
      }
      return null;
    }

    private ValueEncoder GetEncoder(int version, int maxValueLength, IFormatProvider provider)
    {
      Encoding ansi, wide;

      if (encoder == null)
      {
        ansi = Encoding.GetEncoding(DriverDefaults.mnj);
        wide = NativeMemory.N(DriverDefaults.r);

        encoder = new ValueEncoder(ansi, wide, version, maxValueLength, provider);
      }

      return encoder;
    }

    public static string TrialVersionLabel = "N/A-Trial Version";
  }
}
