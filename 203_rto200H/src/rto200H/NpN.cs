/*
 * Implements the statement side of an ODBC driver. Public methods generally log their arguments,
 * call U(), work on the shared connection and cursor state, and turn an NCG outcome into a return
 * code through E. Query text goes through PrepareQuery (parsing, procedure-call rewriting, access
 * checks) and then ExecuteQuery, which builds parameters from the four descriptors and stores a
 * result set (rq). Fetch and SQLGetData convert that result set into application buffers. Catalog
 * functions instead build rows in memory and store them as the result set, and most entry points
 * first discard the previous cursor through ResetStatement.
 */
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

namespace rto200H {
  /// <summary>
  /// Statement handle. Each of the four descriptor fields points either at an implicit descriptor
  /// created in Initialize or at an explicit one set through SQLSetStmtAttr, and b(NCh) switches
  /// back to the implicit one. resultSet, columnData and rowCursor describe the open cursor. query,
  /// preparedCommand and preparedMetadata describe the prepared text.
  /// </summary>
  internal sealed class NpN : NCJ,
                               NpJ {
    private NCN connection;
    /// <summary>
    /// Last command that ran. SQLCancel calls a() on it, ResetStatement calls PL(), and
    /// ApplyRowUpdate passes its xD() to the row cursor.
    /// </summary>
    private BG command;
    /// <summary>
    /// Command built at prepare time when the provider allows prepared statements. ExecuteSingle
    /// uses it for one run and then sets this field back to null.
    /// </summary>
    private BG preparedCommand;
    private rq resultSet;
    /// <summary>
    /// Result column metadata obtained by GetPreparedMetadata at prepare time. ResetResults clears
    /// it, so every execution and every cursor close drops it.
    /// </summary>
    private EGA preparedMetadata;
    private EpF query;
    /// <summary>
    /// Codepage of the text that produced the current query or catalog result. SQLDescribeParam
    /// checks it for Unicode, and BuildParameters passes it to the value reader.
    /// </summary>
    private int resultCodepage;
    /// <summary>
    /// Volatile because SQLCancel may set it while another call runs. Fetch and SQLPutData return a
    /// cancellation error when it is set. SQLExecute and ResetStatement clear it.
    /// </summary>
    private volatile bool cancelled;
    /// <summary>
    /// -1 means no data-at-execution parameter is pending. A positive value is the parameter number
    /// that FindDataAtExecParameter found without data. SQLPutData stores -n - 100 when more array
    /// pieces are expected for parameter n, so parameter 3 becomes -103.
    /// </summary>
    private int pendingParameter;
    /// <summary>
    /// Parameter-array row in which the pending data-at-execution parameter was found. SQLParamData
    /// and SQLPutData pass it to the APD record's h and f.
    /// </summary>
    private int pendingRecord;
    private string statementCursorName;
    private NCh appParamDesc;
    private NCh implicitAppParamDesc;
    private NCh appRowDesc;
    private NCh implicitAppRowDesc;
    private int asyncEnable;
    private int concurrencyMode;
    private int cursorScrollable;
    private int cursorSensitivity;
    private int cursorType;
    private int enableAutoIpd;
    private IntPtr fetchBookmarkPtr;
    private NCh impParamDesc;
    private NCh implicitImpParamDesc;
    private NCh impRowDesc;
    private NCh implicitImpRowDesc;
    /// <summary>
    /// Per-column read state for the current cursor, indexed by column number minus one. NpJ.t
    /// creates entries lazily, and DescribeColumns drops the whole array whenever columns are
    /// described again.
    /// </summary>
    private Npi[] columnData;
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
    private int odbcVersion;
    /// <summary>
    /// Culture used when formatting converted values. Initialize sets it from the connection's
    /// culture name and leaves it null when that name is empty or invalid.
    /// </summary>
    private IFormatProvider formatProvider;
    private EKZ rowCursor;
    /// <summary>
    /// Created on first use by GetDataConverter and then reused. Its encodings, ODBC version and
    /// length limit therefore come from the first call.
    /// </summary>
    private NpK dataConverter;

    public NpN(NCN nativeConnection) {
      Initialize(nativeConnection);
    }

    /// <summary>
    /// Returns the owning connection. Provider settings are read through f().Q() and connection
    /// options through f().o().
    /// </summary>
    internal NCN f() { return this.connection; }

    /// <summary>
    /// Runs text directly. ResetStatement drops any open cursor and stops prepared commands, then
    /// the text is decoded with the codepage, passed through NCu.c, prepared and executed.
    /// Execution follows only when preparation returns 0 or 1. Any other code is returned
    /// unchanged, so nothing runs after a parse or access failure.
    /// </summary>
    public int j(System.IntPtr statementText, int textLength, int codepage) {
      int logLevel = NCJ.D;
      string methodName = "SQLExecDirect";
      string formattedMessage = "statementText: {0}, textLength: {1}, codepage: {2}";
      string cmdTxt;
      NCG result;
      int ret;
      a(logLevel, methodName, formattedMessage, new object[] { statementText, textLength, codepage });
      a(NCJ.G, null, "Memory Dump(statementText): {0}", new object[] { statementText, textLength, codepage });
      U(); U(); ResetStatement();
      result = null;
      if ((result = NCu.b(statementText, textLength, out cmdTxt, codepage)) != null) { return E(result); }
      a(NCJ.G, "SQLExecDirect", "statementText: {0}", new object[] { cmdTxt });
      cmdTxt = NCu.c(cmdTxt);
      ret = E(PrepareQuery(cmdTxt, codepage));
      if (ret != 0 && ret != 1) return ret;
      return E(Execute());
    }

    /// <summary>
    /// Runs the query left by SQLPrepare without parsing it again. The cancel flag is cleared first
    /// so that an earlier SQLCancel does not abort this run.
    /// </summary>
    public int x() {
      a(NCJ.D, "SQLExecute", "", new object[0]);
      U();
      cancelled = false;
      int ret = E(Execute());
      return ret;
    }

    /// <summary>
    /// Fills record `parameter` in the APD (C side: type, buffer, buffer length, length pointer)
    /// and in the IPD (SQL side: direction, type, size, scale). Both type codes are checked against
    /// the Nrq tables first. An unknown or unusable type returns NCT.R before either record is
    /// created or changed.
    /// </summary>
    public int f(ushort parameter, short type, short cType, short sqlType, ulong precision, short scale, System.IntPtr ptr, long bufferLength, System.IntPtr length) {
      int logLevel = NCJ.D;
      string methodName = "SQLBindParameter";
      string formattedMessage = "parameter: {0}, type: {1}, cType: {2}, sqlType: {3}, precision: {4}, scale: {5}, ptr: {6}, bufferLength: {7}, length: {8}";
      int validType;
      NrN<Nrd> cTypeInfo;
      NrN<NrJ> sqlTypeInfo;
      NCZ par, prd;
      int result;
      a(logLevel, methodName, formattedMessage, new object[] { parameter, type, cType, sqlType, precision, scale, ptr, bufferLength, length });
      U();
      // Parameter numbers start at 1, so 0 is rejected with NCT.vs.
      if (parameter <= 0) { return E(NCT.vs); }
      // A SQL type of 0 is treated as type 1.
      if (sqlType == 0) { sqlType = 1; }
      // C type 99 asks for the default C type. The SQL type is first turned into a valid type for
      // this ODBC version and the connection options, then mapped to its C counterpart. A result
      // of 0 means there is no default, and NCT.K is returned.
      if (cType == 99) {
        validType = NCS.j(sqlType, odbcVersion, 0, f().o());
        cType = (short)NCS.r(NCp.Sql, NCp.C, validType, 0);
        if (cType == 0) { return E(NCT.K); }
      }
      cTypeInfo = Nrq.r((Nrd)cType);
      if (cTypeInfo == null) { return E(NCT.R); }
      if (!cTypeInfo.r()) { return E(NCT.R); }
      sqlTypeInfo = Nrq.j((NrJ)sqlType);
      if (sqlTypeInfo == null) { return E(NCT.R); }
      if (!sqlTypeInfo.r()) { return E(NCT.R); }
      par = appParamDesc.h(parameter, true);
      // For verbose types 9 and 10 the subtype code from i() is stored together with the concise
      // type. Every other type stores 0 as its subcode.
      switch (cTypeInfo.Q()) {
        case 9:
        case 10:
          par.a(cTypeInfo.Q(), (short)(int)cTypeInfo.s(), cTypeInfo.i());
          break;
        default:
          par.a(cTypeInfo.Q(), (short)(int)cTypeInfo.s(), (short)0);
          break;
      }
      // The record keeps the application's own pointers and copies nothing. The buffer, length and
      // indicator must therefore stay valid until execution reads them.
      par.ftn = ptr;
      par.ftv = (int)bufferLength;
      par.ftw = length;
      par.c(length);
      // For C verbose type 2, the defaults from x() fill the scale (B) and the precision (b) when
      // they are present.
      if (cTypeInfo.Q() == 2 && cTypeInfo.x() != null) {
        if (cTypeInfo.x().w.HasValue) { par.B = cTypeInfo.x().w.Value; }
        if (cTypeInfo.x().fvv.HasValue) { par.b(cTypeInfo.x().fvv.Value); }
      }
      prd = impParamDesc.h(parameter, true);
      prd.ftx = type;
      switch (sqlTypeInfo.Q()) {
        case 9:
        case 10:
          prd.a(cTypeInfo.Q(), (short)(int)sqlTypeInfo.s(), sqlTypeInfo.i());
          break;
        default:
          prd.a(cTypeInfo.Q(), (short)(int)sqlTypeInfo.s(), (short)0);
          break;
      }
      // For the character and binary group of SQL types the column size goes to ftr, and for the
      // numeric group it goes to the precision setter b. Other types ignore it. Example: sqlType
      // 12 with precision 50 stores ftr = 50.
      switch (sqlTypeInfo.Q()) {
        case -10:
        case -9:
        case -8:
        case -4:
        case -3:
        case -2:
        case -1:
        case 1:
        case 12: prd.ftr = (int)precision; break;
        case 2:
        case 3:
        case 6:
        case 7:
        case 8:
        case 1005: prd.b((short)precision); break;
      }
      // Scale goes to B for concise types 2 and 3, and to b for codes 92, 93, 106, 110, 112 and
      // 113. Every other type drops it.
      switch ((int)sqlTypeInfo.s()) {
        case 2:
        case 3: prd.B = scale; break;
        case 92:
        case 93:
        case 106:
        case 110:
        case 112:
        case 113: prd.b(scale); break;
      }
      result = E((NCG)null);
      return result;
    }

    /// <summary>
    /// Binds result column `parameter` in the ARD. Column 0 is accepted, and only negative numbers
    /// are rejected. A null target pointer unbinds the column through Xs and succeeds without
    /// checking the type.
    /// </summary>
    public int t(ushort parameter, short type, System.IntPtr ptr, long bufferLength, System.IntPtr length) {
      int logLevel = NCJ.D;
      string methodName = "SQLBindCol";
      string formattedMessage = "columnNumber: {0}, targetType: {1}, targetValue: {2}, bufferLength: {3}, strLen_or_Ind: {4}";
      NrN<Nrd> realType;
      NCZ res;
      int result;
      a(logLevel, methodName, formattedMessage, new object[] { parameter, type, ptr, bufferLength, length });
      U();
      if (parameter < 0) { return E(NCT.vs); }
      if (ptr == IntPtr.Zero) { appRowDesc.Xs(parameter); result = E((NCG)null); return result; }
      realType = Nrq.r((Nrd)type);
      if (realType == null) { return E(NCT.R); }
      if (!realType.r()) { return E(NCT.R); }
      res = appRowDesc.h(parameter, true);
      res.ftx = 4;
      // The target type is stored in both fuc and e. Fetch reads e and falls back to the column's
      // default C type when e is 99.
      res.fuc = type;
      res.e = type;
      res.ftn = ptr;
      res.ftv = (int)bufferLength;
      res.c(length);
      res.ftw = length;
      result = E((NCG)null);
      return result;
    }

    /// <summary>
    /// Needs an open result set. Only operation 4 does work: a new statement on the same connection
    /// gets a copy of this ARD as its APD and of this IRD as its IPD, so the bound row buffers
    /// become insert parameters. Operations 5 to 7 return NCT.vN. Any other value leaves res null,
    /// giving the same code the success paths return.
    /// </summary>
    public int f(short operation) {
      int logLevel = NCJ.D;
      string methodName = "SQLBulkOperations";
      string formattedMessage = "operation: {0}";
      NCG res;
      NpN statement;
      int result;
      a(logLevel, methodName, formattedMessage, new object[] { operation });
      U();
      res = null;
      if (resultSet == null) { return E(NCT.ve); }
      statement = new NpN(connection);
      NCh.f(appRowDesc, statement.appParamDesc);
      NCh.f(impRowDesc, statement.impParamDesc);
      switch (operation) {
        case 4:
          res = statement.InsertRow(resultSet, resultCodepage);
          break;
        case 5:
        case 6:
        case 7:
          return E(NCT.vN);
      }
      result = E(res);
      return result;
    }

    /// <summary>
    /// Sets the volatile flag before asking the running command to stop. An exception from
    /// command.a() is logged and returns -1. Without an active command the call still returns 0.
    /// Later fetches and SQLPutData see the flag.
    /// </summary>
    public int j() {
      a(NCJ.D, "SQLCancel", "", new object[0]);
      U();
      cancelled = true;
      if (command != null) {
        try {
          command.a();
        } catch (System.Exception ex) {
          a(NCJ.G, "SQLCancel", "Cancel statement failed: {0}", new object[] { ex.Message });
          return -1;
        }
      }
      return 0;
    }

    /// <summary>
    /// Closes the cursor through ResetResults(true): the result set is closed and dropped, prepared
    /// metadata and IRD records are cleared, and per-column read state is reset.
    /// </summary>
    public int c() {
      a(NCJ.D, "SQLCloseCursor", "", new object[0]);
      U();
      CloseCursor();
      return E((NCG)null);
    }

    /// <summary>
    /// Resets the statement and returns NCT.vN without decoding any of the name arguments.
    /// </summary>
    public int x(System.IntPtr catalogName, short catalogNameLen, System.IntPtr schemaName, short schemaNameLen, System.IntPtr tableName, short tableNameLen, System.IntPtr columnName, short columnNameLen, int codepage) {
      int logLevel = NCJ.D;
      string methodName = "SQLColumnPrivileges";
      string formattedMessage = "szCatalogName: {0}, cbCatalogName: {1}, szSchemaName: {2}, cbSchemaName: {3}, szTableName: {4}, cbTableName: {5}, szColumnName: {6}, cbColumnName: {7}, codepage: {8}";
      int retCode;
      a(logLevel, methodName, formattedMessage, new object[] { catalogName, catalogNameLen, schemaName, schemaNameLen, tableName, tableNameLen, columnName, columnNameLen, codepage });
      U(); ResetStatement();
      retCode = E(NCT.vN);
      return retCode;
    }

    /// <summary>
    /// Metadata comes from the open result set or, when there is none, from the prepared metadata.
    /// A temporary NCZ is described from that source rather than read from the IRD. Numeric answers
    /// go to numericAttribute and string answers to characterAttribute. A cut string returns
    /// NCT.l(NCT.vi). With neither source present, nothing is written and null is passed to E.
    /// </summary>
    public int L(ushort parameter, ushort fieldIdentifier, System.IntPtr characterAttribute, short bufferLength, System.IntPtr stringLength, System.IntPtr numericAttribute, int codepage) {
      int logLevel = NCJ.D;
      string methodName = "SQLColAttribute";
      string formattedMessage = "columnNumber: {0}, fieldIdentifier: {1}, characterAttribute: {2}, bufferLength: {3}, stringLength: {4}, numericAttribute: {5}, codepage: {6}";
      NCG res;
      EGN[] resultColumns;
      NCZ column;
      long? returnValueInt;
      string returnValueStr;
      int result;
      a(logLevel, methodName, formattedMessage, new object[] { parameter, fieldIdentifier, characterAttribute, bufferLength, stringLength, numericAttribute, codepage });
      U();
      res = null;
      resultColumns = null;
      if (resultSet != null) {
        resultColumns = resultSet.Yu();
      } else {
        if (preparedMetadata != null) { resultColumns = preparedMetadata.m; }
      }
      if (resultColumns != null) {
        // Column numbers start at 1. Number 0, or any number past the last column, fails with
        // NCT.vs under ODBC 3 and NCT.vx otherwise. Example: with 4 result columns, column 5
        // fails.
        if (parameter > 0 && parameter <= resultColumns.Length) {
          column = new NCZ(null, parameter - 1);
          DescribeColumn(column, resultColumns[parameter - 1]);
          returnValueInt = null;
          returnValueStr = null;
          if (column != null) {
            switch (fieldIdentifier) {
              case 11: returnValueInt = new long?((long)column.J); break;
              case 22: returnValueStr = column.g; break;
              case 23: returnValueStr = column.A; break;
              case 12: returnValueInt = new long?((long)column.H); break;
              case 17: returnValueStr = column.q; break;
              case 2: returnValueInt = new long?((long)column.e); break;
              case 1001:
              // Identifiers 0 and 1001 return the IRD record count from impRowDesc.U(), not a
              // value of this column.
              case 0: returnValueInt = new long?((long)impRowDesc.U()); break;
              case 6: returnValueInt = new long?(column.ftp); break;
              case 9: returnValueInt = new long?((long)column.k); break;
              case 18: returnValueStr = column.O; break;
              case 1003:
              case 3: returnValueInt = new long?(column.ftr); break;
              case 27: returnValueStr = column.fts; break;
              case 28: returnValueStr = column.ftt; break;
              case 29: returnValueStr = column.w; break;
              case 1011:
              case 1: returnValueStr = column.y; break;
              case 1008:
              case 7: returnValueInt = new long?((long)column.P); break;
              case 32: returnValueInt = new long?((long)column.Q()); break;
              case 1013: returnValueInt = new long?(column.ftv); break;
              case 1005:
              case 4: returnValueInt = new long?((long)column.p()); break;
              case 1006:
              case 5: returnValueInt = new long?((long)column.B); break;
              case 16: returnValueStr = column.ftz; break;
              case 13: returnValueInt = new long?((long)column.fua); break;
              case 15: returnValueStr = column.fub; break;
              case 1002: returnValueInt = new long?((long)column.fuc); break;
              case 14: returnValueStr = column.fud; break;
              case 1012: returnValueInt = new long?((long)column.fue); break;
              case 8: returnValueInt = new long?((long)column.K()); break;
              case 10: returnValueInt = new long?((long)column.fuf); break;
              case 35: returnValueInt = new long?((long)column.t); break;
              // An identifier not listed returns NCT.h and writes nothing.
              default:
                result = E(NCT.h);
                return result;
            }
          }
          // A numeric answer is written only when numericAttribute is set. If that succeeds,
          // stringLength receives the integer's size: 8 in a 64-bit process and 4 in a 32-bit one.
          if (returnValueInt.HasValue && numericAttribute != IntPtr.Zero) {
            a(NCJ.G, null, "Value: {0}", new object[] { returnValueInt.Value });
            res = NCu.w(returnValueInt.Value, numericAttribute, 0);
            if (res == null && stringLength != IntPtr.Zero) {
              NCu.h((IntPtr.Size == 8) ? (short)8 : (short)4, stringLength);
            }
          } else {
            if (returnValueStr != null) {
              a(NCJ.G, null, "Value: {0}", new object[] { returnValueStr });
              res = NCu.W(returnValueStr, characterAttribute, bufferLength, stringLength, typeof(short), true, codepage);
              // A cut string is reported as NCT.l(NCT.vi). Other write errors fall through to E at
              // the end.
              if ((object)res == (object)NCT.vi) { result = E(NCT.l(NCT.vi)); return result; }
            }
          }
        } else {
          result = E(odbcVersion == 3 ? NCT.vs : NCT.vx);
          return result;
        }
      }
      result = E(res);
      return result;
    }

    /// <summary>
    /// Passes fDescType straight through as the field identifier, so the older entry point shares
    /// SQLColAttribute's switch, where codes such as 1001 and 1003 sit beside 0 and 3.
    /// </summary>
    public int n(ushort icol, ushort fDescType, System.IntPtr rgbDesc, short cbDescMax, System.IntPtr pcbDesc, System.IntPtr pfDesc, int codepage) {
      int logLevel = NCJ.D;
      string methodName = "SQLColAttributes";
      string formattedMessage = "icol: {0}, fDescType: {1}, rgbDesc: {2}, cbDescMax: {3}, pcbDesc: {4}, pfDesc: {5}, codepage: {6}";
      int retCode;
      a(logLevel, methodName, formattedMessage, new object[] { icol, fDescType, rgbDesc, cbDescMax, pcbDesc, pfDesc, codepage });
      retCode = L(icol, fDescType, rgbDesc, cbDescMax, pcbDesc, pfDesc, codepage);
      return retCode;
    }

    /// <summary>
    /// Builds the column catalog. The name arguments are decoded, catalog and schema are adjusted
    /// by ResolveCurrentSchema and dropped when unsupported, and the columns of each matching table
    /// are fed into an NpB table. The NpB table becomes the result set.
    /// </summary>
    public int j(System.IntPtr catalogName, short catalogNameLen, System.IntPtr schemaName, short schemaNameLen, System.IntPtr tableName, short tableNameLen, System.IntPtr columnName, short columnNameLen, int codepage) {
      int logLevel = NCJ.D;
      string methodName = "SQLColumns";
      string formattedMessage = "catalogName: {0}, nameLength1: {1}, schemaName: {2}, nameLength2: {3}, tableName: {4}, nameLength3: {5}, columnName: {6}, nameLength4: {7}, codepage: {8}";
      NCG res;
      string catalog, schema, table, column;
      NpB columnsTable;
      bool catalogSupported, schemaSupported;
      dBT<string> tableNames;
      int result;
      a(logLevel, methodName, formattedMessage, new object[] { catalogName, catalogNameLen, schemaName, schemaNameLen, tableName, tableNameLen, columnName, columnNameLen, codepage });
      U();
      res = null;
      ResetStatement();
      catalog = null;
      schema = null;
      table = null;
      column = null;
      // Each name is decoded only when its pointer is set, and then passed through NCu.c. A decode
      // failure returns at once.
      if (catalogName != IntPtr.Zero && (res = NCu.b(catalogName, (int)catalogNameLen, out catalog, codepage)) != null) { return E(res); }
      catalog = NCu.c(catalog);
      if (schemaName != IntPtr.Zero && (res = NCu.b(schemaName, (int)schemaNameLen, out schema, codepage)) != null) { return E(res); }
      schema = NCu.c(schema);
      if (tableName != IntPtr.Zero && (res = NCu.b(tableName, (int)tableNameLen, out table, codepage)) != null) { return E(res); }
      table = NCu.c(table);
      if (columnName != IntPtr.Zero && (res = NCu.b(columnName, (int)columnNameLen, out column, codepage)) != null) { return E(res); }
      column = NCu.c(column);
      a(NCJ.G, null, "Memory Dump(catalogName): {0}", new object[] { catalogName, catalogNameLen, codepage });
      a(NCJ.G, null, "Memory Dump(schemaName): {0}", new object[] { schemaName, schemaNameLen, codepage });
      a(NCJ.G, null, "Memory Dump(tableName): {0}", new object[] { tableName, tableNameLen, codepage });
      a(NCJ.G, null, "Memory Dump(columnName): {0}", new object[] { columnName, columnNameLen, codepage });
      a(NCJ.G, null, "CatalogName: {0} , SchemaName: {1} , TableName: {2} , ColumnName: {3}", new object[] { catalog, schema, table, column });
      ResolveCurrentSchema(ref catalog, ref schema);
      if (connection != null) {
        columnsTable = new NpB(f().o(), odbcVersion, metadataId);
        columnsTable.x(f().Q());
        columnsTable.Ou();
        try {
          // Bit 1 of Jo() and Jr() tells whether catalogs and schemas are supported. When the bit
          // is clear, the matching filter becomes null so that the queries do not filter on it.
          catalogSupported = (f().Jo() & 1) > 0;
          schemaSupported = (f().Jr() & 1) > 0;
          catalog = catalogSupported ? catalog : null;
          schema = schemaSupported ? schema : null;
          tableNames = new dBT<string>();
          // With no table name, all tables matching catalog and schema are listed first, and each
          // name (column 2) is queried on its own. Otherwise only the named table is queried.
          // Example: tables T1 and T2 give two QueryTableColumns calls.
          if (string.IsNullOrEmpty(table)) {
            rq tables = QueryTables(catalog, schema, string.Empty, null);
            while (tables.YP()) {
              tableNames.Add(tables.Bk(2));
            }
          } else {
            tableNames.Add((object)table);
          }
          for (int i = 0; i < tableNames.s(); i++) {
            rq tableColumns = QueryTableColumns(catalog, schema, tableNames.N(i), column);
            columnsTable.f(tableColumns, catalog, schema, table, catalogSupported, schemaSupported);
          }
        } catch (System.Exception ex) {
          a(NCJ.R, null, "GetColumns is failed. Error:{0}.", new object[] { ex.Message });
          res = NCT.v;
        }
        resultSet = columnsTable.K(f().Q());
        DescribeColumns(resultSet.Yu());
      } else {
        // Without a connection no result set is built, and NCT.s is returned.
        res = NCT.s;
      }
      result = E(res);
      return result;
    }

    /// <summary>
    /// Describes one result column. The IRD record is used when a result set is open. Otherwise a
    /// temporary record is built from the prepared metadata. Each output pointer is optional.
    /// </summary>
    public int I(ushort columnNumber, System.IntPtr columnName, short bufferLength, System.IntPtr nameLength, System.IntPtr dataType, System.IntPtr columnSize, System.IntPtr decimalDigits, System.IntPtr nullable, int codepage) {
      int logLevel = NCJ.D;
      string methodName = "SQLDescribeCol";
      string formattedMessage = "columnNumber: {0}, columnName: {1}, bufferLength: {2}, nameLength: {3}, dataType: {4}, columnSize: {5}, decimalDigits: {6}, nullable: {7}, codepage: {8}";
      NCG res;
      NCZ column;
      EGN[] resultColumns;
      EGN describedColumn;
      NCG truncation;
      string name;
      int nameLen, truncatedLen;
      System.Text.StringBuilder log;
      int result;
      a(logLevel, methodName, formattedMessage, new object[] { columnNumber, columnName, bufferLength, nameLength, dataType, columnSize, decimalDigits, nullable, codepage });
      U();
      res = null;
      column = null;
      // With neither a result set nor prepared metadata, NCT.vA is returned.
      if (resultSet == null && preparedMetadata == null) {
        res = NCT.vA;
      } else {
        if (resultSet != null) {
          // With an open result set, the IRD record filled by DescribeColumns is read directly. A
          // missing record gives NCT.vs further down.
          column = impRowDesc.h(columnNumber, false);
        } else {
          if (preparedMetadata != null) {
            resultColumns = preparedMetadata.m;
            describedColumn = (resultColumns != null && columnNumber > 0 && columnNumber <= resultColumns.Length) ? resultColumns[columnNumber - 1] : null;
            if (describedColumn != null) {
              column = new NCZ(null, columnNumber);
              DescribeColumn(column, describedColumn);
            }
          }
        }
        if (column != null) {
          truncation = null;
          name = column.y;
          nameLen = (column.y == null) ? 0 : column.y.Length;
          if (columnName != IntPtr.Zero) {
            // v cuts the name to fit bufferLength for the codepage and returns non-null when it
            // had to cut. nameLength still receives the full length, so the caller can tell how
            // large a buffer it needs.
            truncation = v(ref name, bufferLength, codepage, out truncatedLen);
            res = NCu.W(name, columnName, truncatedLen, nameLength, typeof(short), false, codepage);
          }
          if (nameLength != IntPtr.Zero) { NCu.a((short)nameLen, nameLength, 0); }
          // Each remaining output is written only when its pointer is set. The first write error
          // returns at once and skips the outputs after it.
          if (dataType != IntPtr.Zero && (res = NCu.h(column.fuc, dataType)) != null) { return E(res); }
          if (columnSize != IntPtr.Zero && (res = NCu.w((int)column.ftr, columnSize, 0)) != null) { return E(res); }
          if (decimalDigits != IntPtr.Zero && (res = NCu.h(column.B, decimalDigits)) != null) { return E(res); }
          if (nullable != IntPtr.Zero && (res = NCu.h(column.P, nullable)) != null) { return E(res); }
          // A cut name yields NCT.l(NCT.vi), but only after all the other outputs have been
          // written.
          if ((object)res == (object)NCT.vi || truncation != null) { return E(NCT.l(NCT.vi)); }
          // fri, set in Initialize from the connection's log level, turns off building the detail
          // log line.
          if (!fri) {
            log = new System.Text.StringBuilder();
            log.Append(String.Format("columnName: {0}, ", column.y));
            log.Append(String.Format("dataType: {0}, ", column.fuc));
            log.Append(String.Format("columnSize: {0}, ", column.ftr));
            log.Append(String.Format("decimalDigits: {0}, ", column.B));
            log.Append(String.Format("nullable: {0}, ", column.P));
            a(NCJ.G, null, log.ToString(), new object[0]);
          }
        } else {
          res = NCT.vs;
        }
      }
      result = E(res);
      return result;
    }

    /// <summary>
    /// Requires prepared metadata and returns NCT.f otherwise. The description is taken from the
    /// prepared metadata column at the parameter's position. Without such a column it reports type
    /// -8 when the result codepage is Unicode (1 otherwise), size 2000 and scale 0.
    /// </summary>
    public int v(ushort parameter, System.IntPtr sqlType, System.IntPtr precision, System.IntPtr scale, System.IntPtr nullable) {
      int logLevel = NCJ.D;
      string methodName = "SQLDescribeParam";
      string formattedMessage = "ipar: {0}, pfSqlType: {1}, pcbParamDef: {2}, pibScale: {3}, pfNullable: {4}";
      a(logLevel, methodName, formattedMessage, new object[] { parameter, sqlType, precision, scale, nullable });
      U();
      if (preparedMetadata == null) { return E(NCT.f); }
      try {
        EGN describedColumn = null;
        EGN[] resultColumns = preparedMetadata.m;
        if (resultColumns != null && resultColumns.Length > 0) {
          if (parameter > 0 && parameter <= resultColumns.Length) {
            describedColumn = resultColumns[parameter - 1];
          }
        }
        a(NCJ.G, "Info", "columnName: {0}", new object[] { describedColumn == null ? null : describedColumn.w() });
        short describedType = ZenraRa.OdbcEncoding.IsUnicode(resultCodepage) ? (short)(-8) : (short)1;
        int describedSize = 2000;
        short describedScale = 0;
        if (describedColumn != null) {
          describedType = (short)Nrq.s(describedColumn.K(), odbcVersion, ZenraRa.OdbcEncoding.IsUnicode(resultCodepage), f().o().t());
          try {
            // Types -6, -5, 4 and 5 take their size from j(). Types 3, 7 and 8 take size from j()
            // and scale from i(). Every other type uses D(). A conversion failure is logged and
            // leaves the defaults in place.
            switch (describedType) {
              case -6:
              case -5:
              case 4:
              case 5: describedSize = System.Convert.ToInt32(describedColumn.j()); break;
              case 3:
              case 7:
              case 8: describedSize = System.Convert.ToInt32(describedColumn.j()); describedScale = System.Convert.ToInt16(describedColumn.i()); break;
              default: describedSize = System.Convert.ToInt32(describedColumn.D()); break;
            }
          } catch (System.Exception) {
            a(NCJ.R, "Error", "NumericPrecision: {0}, NumericScale: {1}, ColumnSize: {2}", new object[] { describedColumn.j(), describedColumn.i(), describedColumn.D() });
          }
        }
        a(NCJ.G, "Info", "sqlType: {0}, size: {1}, scale: {2}", new object[] { describedType, describedSize, describedScale });
        NCG res = null;
        if ((res = NCu.a(describedType, sqlType, 0)) != null) { return E(res); }
        if ((res = NCu.w(describedSize, precision, 0)) != null) { return E(res); }
        if ((res = NCu.a(describedScale, scale, 0)) != null) { return E(res); }
      } catch (System.Exception ex) {
        a(NCJ.R, "Error:", ex.Message, new object[0]);
      }
      return E((NCG)null);
    }

    /// <summary>
    /// With cursorType 0, only fetch type 1 is accepted. Fetch always reads the next rowset, so
    /// irow and the fetch type have no effect beyond this check. pcrow and rgfRowStatus receive the
    /// processed row count and the per-row statuses.
    /// </summary>
    public unsafe int w(ushort fFetchType, long irow, System.IntPtr pcrow, System.IntPtr rgfRowStatus) {
      int logLevel = NCJ.D;
      string methodName = "SQLExtendedFetch";
      string formattedMessage = "fFetchType: {0}, irow: {1}, pcrow: {2}, rgfRowStatus: {3}";
      int result;
      a(logLevel, methodName, formattedMessage, new object[] { fFetchType, irow, pcrow, rgfRowStatus });
      U();
      if (cursorType == 0 && fFetchType != 1) {
        result = E(NCT.W);
        return result;
      }
      result = Fetch((byte*)(void*)pcrow, (byte*)(void*)rgfRowStatus);
      return result;
    }

    /// <summary>
    /// Builds the foreign-key result set from key-column metadata. The six names are decoded, then
    /// catalogs and schemas are dropped when unsupported. One of three matching modes is chosen
    /// depending on which of the PK and FK tables were given.
    /// </summary>
    public int d(System.IntPtr szPkCatalogName, short cbPkCatalogName, System.IntPtr szPkSchemaName, short cbPkSchemaName, System.IntPtr szPkTableName, short cbPkTableName, System.IntPtr szFkCatalogName, short cbFkCatalogName, System.IntPtr szFkSchemaName, short cbFkSchemaName, System.IntPtr szFkTableName, short cbFkTableName, int codepage) {
      int logLevel = NCJ.D;
      string methodName = "SQLForeignKeys";
      string formattedMessage = "szPkCatalogName: {0}, cbPkCatalogName: {1}, szPkSchemaName: {2}, cbPkSchemaName: {3}, szPkTableName: {4}, cbPkTableName: {5}, szFkCatalogName: {6}, cbFkCatalogName: {7}, szFkSchemaName: {8}, cbFkSchemaName: {9}, szFkTableName: {10}, cbFkTableName: {11}, codepage{12}";
      NCG res;
      string pkCatalog, fkCatalog, pkSchema, fkSchema, pkTable, fkTable;
      a(logLevel, methodName, formattedMessage, new object[] { szPkCatalogName, cbPkCatalogName, szPkSchemaName, cbPkSchemaName, szPkTableName, cbPkTableName, szFkCatalogName, cbFkCatalogName, szFkSchemaName, cbFkSchemaName, szFkTableName, cbFkTableName, codepage });
      U();
      res = null;
      ResetStatement();
      pkCatalog = null;
      fkCatalog = null;
      pkSchema = null;
      fkSchema = null;
      pkTable = null;
      fkTable = null;
      if (szPkCatalogName != IntPtr.Zero && (res = NCu.b(szPkCatalogName, (int)cbPkCatalogName, out pkCatalog, codepage)) != null) { return E(res); }
      if (szFkCatalogName != IntPtr.Zero && (res = NCu.b(szFkCatalogName, (int)cbFkCatalogName, out fkCatalog, codepage)) != null) { return E(res); }
      if (szPkSchemaName != IntPtr.Zero && (res = NCu.b(szPkSchemaName, (int)cbPkSchemaName, out pkSchema, codepage)) != null) { return E(res); }
      if (szFkSchemaName != IntPtr.Zero && (res = NCu.b(szFkSchemaName, (int)cbFkSchemaName, out fkSchema, codepage)) != null) { return E(res); }
      if (szPkTableName != IntPtr.Zero && (res = NCu.b(szPkTableName, (int)cbPkTableName, out pkTable, codepage)) != null) { return E(res); }
      if (szFkTableName != IntPtr.Zero && (res = NCu.b(szFkTableName, (int)cbFkTableName, out fkTable, codepage)) != null) { return E(res); }
      a(NCJ.G, null, "szPkCatalogName: {0}", new object[] { szPkCatalogName, cbPkCatalogName, codepage });
      a(NCJ.G, null, "szPkSchemaName: {0}", new object[] { szPkSchemaName, cbPkSchemaName, codepage });
      a(NCJ.G, null, "szPkTableName: {0}", new object[] { szPkTableName, cbPkTableName, codepage });
      a(NCJ.G, null, "szFkCatalogName: {0}", new object[] { szFkCatalogName, cbFkCatalogName, codepage });
      a(NCJ.G, null, "szFkSchemaName: {0}", new object[] { szFkSchemaName, cbFkSchemaName, codepage });
      a(NCJ.G, null, "szFkTableName: {0}", new object[] { szFkTableName, cbFkTableName, codepage });
      a(NCJ.G, null, "PkCatalogName: {0}, PkSchemaName: {1}, PkTableName: {2}, FkCatalogName: {3}, FkSchemaName: {4}, FkTableName: {5}", new object[] { pkCatalog, pkSchema, pkTable, fkCatalog, fkSchema, fkTable });
      // f().U() must be true. Otherwise NCT.vg is returned and no result set is built.
      if (!f().U()) { return E(NCT.vg); }
      bool catalogSupported = (f().Jo() & 1) > 0;
      bool schemaSupported = (f().Jr() & 1) > 0;
      pkCatalog = catalogSupported ? pkCatalog : null;
      fkCatalog = catalogSupported ? fkCatalog : null;
      pkSchema = schemaSupported ? pkSchema : null;
      fkSchema = schemaSupported ? fkSchema : null;
      NpS foreignKeys = new NpS();
      foreignKeys.x(f().Q());
      foreignKeys.Ou();
      // Rows are produced only when the enableforeignkeydetection setting is on. Otherwise an
      // empty foreign-key result set is stored.
      if (f().Q().FO("enableforeignkeydetection", false)) {
        // Both tables given: the foreign-key columns of the FK table are matched against the key
        // columns of the PK table on referenced column, table, schema and catalog. keySeq counts
        // every match across the whole PK table, so a two-column key gives 1 and 2.
        if (!string.IsNullOrEmpty(fkTable) && !string.IsNullOrEmpty(pkTable)) {
          rq pkColumns = QueryTableColumns(pkCatalog, pkSchema, pkTable, null);
          Tp pkIndex = new Tp(pkColumns.Yu());
          rq fkColumns = QueryKeyColumns(fkCatalog, fkSchema, fkTable);
          List<dYB> keyRows = new List<dYB>();
          while (fkColumns.YP()) {
            dYB keyRow = ENq.f();
            keyRow.uq("TABLE_CAT", fkColumns.CY(0, 16) as string);
            keyRow.uq("TABLE_SCHEM", fkColumns.CY(1, 16) as string);
            keyRow.uq("TABLE_NAME", fkColumns.CY(2, 16) as string);
            keyRow.uq("COLUMN_NAME", fkColumns.CY(3, 16) as string);
            keyRow.uq("IS_FOREIGNKEY", fkColumns.CY(5, 16) as string);
            keyRow.uq("REF_TABLE_CAT", fkColumns.CY(6, 16) as string);
            keyRow.uq("REF_TABLE_SCHEM", fkColumns.CY(7, 16) as string);
            keyRow.uq("REF_TABLE_NAME", fkColumns.CY(8, 16) as string);
            keyRow.uq("REF_COLUMN_NAME", fkColumns.CY(9, 16) as string);
            keyRows.Add(keyRow);
          }
          int keySeq = 1;
          while (pkColumns.YP()) {
            bool isKey = oA.PP(pkColumns.CY(pkIndex.N("IsKey", null), 16) as string, false);
            if (!isKey) continue;
            foreach (dYB keyRow in keyRows) {
              if (!oA.PP(keyRow.IB("IS_FOREIGNKEY"), false)) continue;
              string primaryKeyCatalogName = (string)pkColumns.Bk(pkIndex.N("CatalogName", null));
              string primaryKeySchemaName = (string)pkColumns.Bk(pkIndex.N("SchemaName", null));
              string primaryKeyTableName = (string)pkColumns.Bk(pkIndex.N("TableName", null));
              string primaryKeyColumnName = (string)pkColumns.Bk(pkIndex.N("ColumnName", null));
              if (!oA.PS(primaryKeyColumnName, keyRow.IB("REF_COLUMN_NAME")) || !oA.PS(primaryKeyTableName, keyRow.IB("REF_TABLE_NAME")) || !oA.PS(primaryKeySchemaName, keyRow.IB("REF_TABLE_SCHEM")) || !oA.PS(primaryKeyCatalogName, keyRow.IB("REF_TABLE_CAT"))) continue;
              string foreignKeyCatalogName = keyRow.IB("TABLE_CAT");
              string foreignKeySchemaName = keyRow.IB("TABLE_SCHEM");
              string foreignKeyTableName = keyRow.IB("TABLE_NAME");
              string foreignKeyColumnName = keyRow.IB("COLUMN_NAME");
              foreignKeys.D(ForeignKeyRow(primaryKeyCatalogName, primaryKeySchemaName, primaryKeyTableName, primaryKeyColumnName, foreignKeyCatalogName, foreignKeySchemaName, foreignKeyTableName, foreignKeyColumnName, keySeq));
              keySeq++;
            }
          }
        } else if (!string.IsNullOrEmpty(pkTable)) {
          rq pkColumns = QueryTableColumns(pkCatalog, pkSchema, pkTable, null);
          Tp pkIndex = new Tp(pkColumns.Yu());
          List<dYB> pkRows = new List<dYB>();
          while (pkColumns.YP()) {
            dYB pkRow = ENq.f();
            pkRow.uq("TABLE_CAT", pkColumns.CY(pkIndex.N("CatalogName", null), 16) as string);
            pkRow.uq("TABLE_SCHEM", pkColumns.CY(pkIndex.N("SchemaName", null), 16) as string);
            pkRow.uq("TABLE_NAME", pkColumns.CY(pkIndex.N("TableName", null), 16) as string);
            pkRow.uq("COLUMN_NAME", pkColumns.CY(pkIndex.N("ColumnName", null), 16) as string);
            pkRow.uq("IS_KEY", pkColumns.CY(pkIndex.N("IsKey", null), 16) as string);
            pkRows.Add(pkRow);
          }
          rq keyColumns = QueryKeyColumns(pkCatalog, pkSchema, null);
          while (keyColumns.YP()) {
            string refCatalog = (string)keyColumns.Bk(6);
            string refSchema = (string)keyColumns.Bk(7);
            string refTable = (string)keyColumns.Bk(8);
            string refColumn = (string)keyColumns.Bk(9);
            bool isForeignKey = oA.PP(keyColumns.CY(5, 16) as string, false);
            bool matches = isForeignKey && oA.PS(pkTable, refTable)
                           && (oA.GK(pkCatalog) || oA.PS(pkCatalog, refCatalog))
                           && (oA.GK(pkSchema) || oA.PS(pkSchema, refSchema));
            if (!matches) continue;
            // keySeq restarts at 1 for each referencing column, so separate foreign keys each
            // start from 1.
            int keySeq = 1;
            string foreignKeyCatalogName = (string)keyColumns.Bk(0);
            string foreignKeySchemaName = (string)keyColumns.Bk(1);
            string foreignKeyTableName = (string)keyColumns.Bk(2);
            string foreignKeyColumnName = (string)keyColumns.Bk(3);
            foreach (dYB pkRow in pkRows) {
              string primaryKeyCatalogName = pkRow.IB("TABLE_CAT");
              string primaryKeySchemaName = pkRow.IB("TABLE_SCHEM");
              string primaryKeyTableName = pkRow.IB("TABLE_NAME");
              string primaryKeyColumnName = pkRow.IB("COLUMN_NAME");
              bool isKey = oA.PP(pkRow.IB("IS_KEY"), false);
              if (!isKey || !oA.PS(refColumn, primaryKeyColumnName)) continue;
              foreignKeys.D(ForeignKeyRow(primaryKeyCatalogName, primaryKeySchemaName, primaryKeyTableName, primaryKeyColumnName, foreignKeyCatalogName, foreignKeySchemaName, foreignKeyTableName, foreignKeyColumnName, keySeq));
              keySeq++;
            }
          }
        } else if (!string.IsNullOrEmpty(fkTable)) {
          Hashtable columnsByTable = new Hashtable();
          rq keyColumns = QueryKeyColumns(fkCatalog, fkSchema, fkTable);
          while (keyColumns.YP()) {
            bool isForeignKey = false;
            object foreignKeyFlag = keyColumns.Bk(5);
            // Here column 5 is cast directly to bool, while the other two modes parse it with
            // oA.PP.
            if (foreignKeyFlag != null) { isForeignKey = (bool)foreignKeyFlag; }
            if (!isForeignKey) continue;
            string primaryKeyCatalogName = (string)keyColumns.Bk(6);
            string primaryKeySchemaName = (string)keyColumns.Bk(7);
            string primaryKeyTableName = (string)keyColumns.Bk(8);
            string primaryKeyColumnName = (string)keyColumns.Bk(9);
            string foreignKeyCatalogName = (string)keyColumns.Bk(0);
            string foreignKeySchemaName = (string)keyColumns.Bk(1);
            string foreignKeyTableName = (string)keyColumns.Bk(2);
            string foreignKeyColumnName = (string)keyColumns.Bk(3);
            int keySeq = 1;
            if (!oA.GK(primaryKeyTableName)) {
              string tableKey = primaryKeyTableName.ToUpper();
              if (columnsByTable.ContainsKey(tableKey)) {
                ArrayList tableColumns = (ArrayList)columnsByTable[tableKey];
                bool found = false;
                for (int i = 0; i < tableColumns.Count; i++) {
                  if (oA.PO(primaryKeyColumnName, (string)tableColumns[i])) {
                    found = true;
                    break;
                  }
                }
                if (!found) { tableColumns.Add(primaryKeyColumnName); }
                keySeq = tableColumns.Count;
              } else {
                ArrayList tableColumns = new ArrayList();
                tableColumns.Add(primaryKeyColumnName);
                columnsByTable.Add(tableKey, tableColumns);
              }
            }
            foreignKeys.D(ForeignKeyRow(primaryKeyCatalogName, primaryKeySchemaName, primaryKeyTableName, primaryKeyColumnName, foreignKeyCatalogName, foreignKeySchemaName, foreignKeyTableName, foreignKeyColumnName, keySeq));
          }
        }
      }
      // The result set is stored even when detection was off or found nothing, and its columns are
      // described for SQLDescribeCol.
      resultSet = foreignKeys.K(f().Q());
      DescribeColumns(resultSet.Yu());
      return E(res);
    }

    /// <summary>
    /// Builds one 14-value row in result-set order: the four PK names, the four FK names, the key
    /// sequence, two zeros, a made-up FK name, a made-up PK name and a final zero. Example: PK
    /// table ORDERS with column ID and FK table LINES gives FK_ORDERS_LINES and
    /// ORDERS_PRIMARYKEY_ID.
    /// </summary>
    private static dBG ForeignKeyRow(string primaryKeyCatalogName, string primaryKeySchemaName, string primaryKeyTableName, string primaryKeyColumnName, string foreignKeyCatalogName, string foreignKeySchemaName, string foreignKeyTableName, string foreignKeyColumnName, int keySeq) {
      dBG row = new dBG();
      row.Add((object)primaryKeyCatalogName);
      row.Add((object)primaryKeySchemaName);
      row.Add((object)primaryKeyTableName);
      row.Add((object)primaryKeyColumnName);
      row.Add((object)foreignKeyCatalogName);
      row.Add((object)foreignKeySchemaName);
      row.Add((object)foreignKeyTableName);
      row.Add((object)foreignKeyColumnName);
      row.Add((object)keySeq);
      row.Add((object)0);
      row.Add((object)0);
      row.Add((object)("FK_" + primaryKeyTableName + "_" + foreignKeyTableName));
      row.Add((object)(primaryKeyTableName + "_PRIMARYKEY_" + primaryKeyColumnName));
      row.Add((object)0);
      return row;
    }

    /// <summary>
    /// Frees the handle through OP, which closes the result set and unlinks the row descriptors
    /// before the base class releases the handle.
    /// </summary>
    public int Q() {
      a(NCJ.D, "SQLFreeHandle", "handleType: SQL_HANDLE_STMT(3)", new object[0]);
      int result = OP();
      return result;
    }

    /// <summary>
    /// Option 0 closes the cursor and stops commands, 2 clears the ARD bindings, 3 is accepted
    /// without action, and 1 frees the statement as SQLFreeHandle does. Any other option gives
    /// NCT.N.
    /// </summary>
    public int x(ushort option) {
      int logLevel = NCJ.D;
      string methodName = "SQLFreeStmt";
      string formattedMessage = "option: {0}";
      NCG res;
      int result;
      a(logLevel, methodName, formattedMessage, new object[] { option });
      U();
      res = null;
      switch (option) {
        case 0: ResetStatement(); break;
        case 2: appRowDesc.Xv(); break;
        case 3: break;
        case 1: result = OP(); return result;
        default: res = NCT.N; break;
      }
      result = E(res);
      return result;
    }

    /// <summary>
    /// Reads the next rowset without row-count or status array arguments. The IRD's status and
    /// processed-count pointers are still filled when they are set.
    /// </summary>
    public unsafe int K() {
      a(NCJ.D, "SQLFetch", "", new object[0]);
      U();
      int result = Fetch(null, null);
      return result;
    }

    /// <summary>
    /// As with SQLExtendedFetch, cursorType 0 only allows orientation 1. Fetch always moves
    /// forward, so fetchOffset is not used.
    /// </summary>
    public unsafe int t(short fetchOrientation, long fetchOffset) {
      int logLevel = NCJ.D;
      string methodName = "SQLFetchScroll";
      string formattedMessage = "fetchOrientation: {0}, fetchOffset: {1}";
      int result;
      a(logLevel, methodName, formattedMessage, new object[] { fetchOrientation, fetchOffset });
      U();
      if (cursorType == 0 && fetchOrientation != 1) {
        result = E(NCT.W);
        return result;
      }
      result = Fetch(null, null);
      return result;
    }

    /// <summary>
    /// A name is taken from the connection (f().Z()) the first time one is asked for, and then
    /// kept. Later calls return the same name until SQLSetCursorName replaces it.
    /// </summary>
    public int m(System.IntPtr cursorNameBuffer, short bufferLength, System.IntPtr nameLength, int codepage) {
      int logLevel = NCJ.D;
      string methodName = "SQLGetCursorName";
      string formattedMessage = "cursorName: {0}, bufferLength: {1}, nameLength: {2}, codepage: {3}";
      NCG res;
      string cursorName;
      int cursorNameLen;
      NCG truncation;
      int truncatedLen;
      int result;
      a(logLevel, methodName, formattedMessage, new object[] { cursorNameBuffer, bufferLength, nameLength, codepage });
      U();
      res = null;
      if (string.IsNullOrEmpty(statementCursorName)) { statementCursorName = f().Z(); }
      cursorName = statementCursorName;
      cursorNameLen = statementCursorName.Length;
      truncation = v(ref cursorName, bufferLength, codepage, out truncatedLen);
      a(NCJ.D, null, "cursorName: {0}", new object[] { statementCursorName });
      res = NCu.W(cursorName, cursorNameBuffer, truncatedLen, nameLength, typeof(short), false, codepage);
      // nameLength gets the full name length even when the copy was cut.
      if (nameLength != IntPtr.Zero) { NCu.a((short)cursorNameLen, nameLength, 0); }
      if ((object)res == (object)NCT.vi || truncation != null) {
        result = E(NCT.l(NCT.vi));
      } else {
        result = E(res);
      }
      return result;
    }

    /// <summary>
    /// Returns one column of the current row, possibly over several calls. Leftover bytes of a long
    /// value are kept in the column's Npi state (fvp with offset Y). Each call continues from where
    /// the last one stopped, and NCT.l(NCT.vi) is returned while bytes remain.
    /// </summary>
    public unsafe int v(ushort columnNumber, short targetType, System.IntPtr targetValue, long bufferLength, System.IntPtr strLen_or_Ind, int codepage) {
      System.Text.StringBuilder log;
      if (fri) {
        log = null;
      } else {
        log = new System.Text.StringBuilder();
        int logLevel = NCJ.D;
        string methodName = "SQLGetData";
        string formattedMessage = "columnNumber: {0}, targetType: {1}, targetValue: {2}, bufferLength: {3}, strLen_or_Ind: {4}, codepage: {5}";
        a(logLevel, methodName, formattedMessage, new object[] { columnNumber, targetType, targetValue, bufferLength, strLen_or_Ind, codepage });
      }
      U();
      // Column numbers start at 1, and a result set must be open.
      if (columnNumber <= 0) {
        return E(NCT.vs);
      }
      if (resultSet == null) {
        return E(NCT.ve);
      }
      Npi data = ((NpJ)this).t(columnNumber);
      if (data == null) {
        return E(NCT.vs);
      }
      // Target type 99 means the column's default C type, which NpJ.t derived from the IRD type.
      if (targetType == 99) { targetType = data.P; }
      // The shared converter gets a zero bind offset and bind type, because this call writes one
      // value straight to targetValue.
      NpK converter = GetDataConverter(odbcVersion, maxLength, formatProvider);
      converter.c(log);
      converter.s(0UL);
      converter.E(0UL);
      NCG res = null;
      byte* target = (byte*)(void*)targetValue;
      int written = 0;
      int totalLength = 0;
      // On the first call for a column, fvp is null and the value is converted. If nothing is left
      // over, fvp becomes the Npi.X marker so that a repeat call takes the second branch. If bytes
      // remain, the total reported is this part plus the rest. Example: 30 bytes written with 70
      // left gives totalLength 100.
      if (data.fvp == null) {
        written = converter.j(resultSet, data, targetType, 0, target, bufferLength, appRowDesc.h(columnNumber, false), impRowDesc.h(columnNumber, false));
        if (data.fvp == null) {
          data.fvp = Npi.X;
          totalLength = written;
        } else {
          data.Y = 0;
          totalLength = written + data.fvp.Length;
        }
      } else {
        // A repeat call continues from offset Y in the leftover bytes while data.c() is true.
        // Otherwise the value was already returned, and the call reports NCT.vT.
        if (data.c()) {
          totalLength = data.fvp.Length - data.Y;
          fixed (byte* remaining = data.fvp) {
            written = converter.o(remaining + data.Y, totalLength, targetType, target, bufferLength);
            data.Y += written;
          }
        } else {
          data.fvp = Npi.X;
          res = NCT.vT;
        }
      }
      if (res == null) {
        // NpK.e from the converter marks a conversion failure, and the error is read from
        // converter.U().
        if (written == NpK.e) {
          res = converter.U();
          if (log != null) { log.Append("Internal Error:").Append(res.U()); }
        }
      }
      if (res == null) {
        // Without an indicator pointer a null value (written == -1) cannot be reported, so NCT.vJ
        // is returned. With one, totalLength is stored there.
        if (strLen_or_Ind == IntPtr.Zero) {
          if (written == -1) { res = NCT.vJ; }
        } else {
          try {
            NCu.c(totalLength, (byte*)(void*)strLen_or_Ind, 0);
          } catch {
            res = NCT.u.U("The memory of strLen_or_Ind can't be written");
          }
        }
      }
      if (res == null) {
        // When bytes remain after this call, the result becomes NCT.l(NCT.vi) (logged as 01004),
        // telling the caller to call again for the rest.
        if (data.c()) {
          res = NCT.l(NCT.vi);
          if (log != null) {
            log.Append(String.Format("Continue: 01004, columnNumber: {0}, ", columnNumber));
          }
        }
      }
      if (log != null) {
        log.Append(String.Format("Memory(targetValue): {0}, ", NCJ.w(targetValue, (int)bufferLength)));
        log.Append(String.Format("Memory(strLen_or_Ind): {0}, ", NCJ.w(strLen_or_Ind, IntPtr.Size)));
        a(NCJ.G, null, log.ToString(), new object[0]);
      }
      return E(res);
    }

    /// <summary>
    /// Each known attribute is wrapped in an NCE marked as a pointer or an integer and written to
    /// value through NCu.s. Descriptor attributes return the current descriptors' l() handles.
    /// Array, offset and status attributes are read from the descriptors rather than from fields.
    /// An unknown attribute gives NCT.N.
    /// </summary>
    public int E(int attribute, System.IntPtr value, int bufferLength, System.IntPtr stringLength, int codepage) {
      int logLevel = NCJ.D;
      string methodName = "SQLGetStmtAttr";
      string formattedMessage = "attribute: {0}, value: {1}, bufferLength: {2}, stringLength: {3}, codepage: {4}";
      NCG res;
      NCE attributeValue;
      int result;
      a(logLevel, methodName, formattedMessage, new object[] { attribute, value, bufferLength, stringLength, codepage });
      U();
      res = null;
      attributeValue = null;
      switch (attribute) {
        case 10011: attributeValue = new NCE(attribute, NCW.Pointer, (object)appParamDesc.l()); break;
        case 10010: attributeValue = new NCE(attribute, NCW.Pointer, (object)appRowDesc.l()); break;
        case 4: attributeValue = new NCE(attribute, NCW.Integer, (object)asyncEnable); break;
        case 7: attributeValue = new NCE(attribute, NCW.Integer, (object)concurrencyMode); break;
        case -1: attributeValue = new NCE(attribute, NCW.Integer, (object)cursorScrollable); break;
        case -2: attributeValue = new NCE(attribute, NCW.Integer, (object)cursorSensitivity); break;
        case 6: attributeValue = new NCE(attribute, NCW.Integer, (object)cursorType); break;
        case 15: attributeValue = new NCE(attribute, NCW.Integer, (object)enableAutoIpd); break;
        case 16: attributeValue = new NCE(attribute, NCW.Pointer, (object)fetchBookmarkPtr); break;
        case 10013: attributeValue = new NCE(attribute, NCW.Pointer, (object)impParamDesc.l()); break;
        case 10012: attributeValue = new NCE(attribute, NCW.Pointer, (object)impRowDesc.l()); break;
        case 8: attributeValue = new NCE(attribute, NCW.Integer, (object)keysetSize); break;
        case 3: attributeValue = new NCE(attribute, NCW.Integer, (object)maxLength); break;
        case 1: attributeValue = new NCE(attribute, NCW.Integer, (object)maxRows); break;
        case 10014: attributeValue = new NCE(attribute, NCW.Integer, (object)metadataId); break;
        case 2: attributeValue = new NCE(attribute, NCW.Integer, (object)noScan); break;
        case 17: attributeValue = new NCE(attribute, NCW.Pointer, (object)appParamDesc.Xr()); break;
        case 18: attributeValue = new NCE(attribute, NCW.Integer, (object)appParamDesc.w()); break;
        case 19: attributeValue = new NCE(attribute, NCW.Pointer, (object)appParamDesc.v()); break;
        case 20: attributeValue = new NCE(attribute, NCW.Pointer, (object)impParamDesc.v()); break;
        case 21: attributeValue = new NCE(attribute, NCW.Pointer, (object)impParamDesc.Xj()); break;
        case 22: attributeValue = new NCE(attribute, NCW.Integer, (object)appParamDesc.j()); break;
        case 0: attributeValue = new NCE(attribute, NCW.Integer, (object)queryTimeout); break;
        case 11: attributeValue = new NCE(attribute, NCW.Integer, (object)retrieveData); break;
        case 27: attributeValue = new NCE(attribute, NCW.Integer, (object)appRowDesc.j()); break;
        case 23: attributeValue = new NCE(attribute, NCW.Pointer, (object)appRowDesc.Xr()); break;
        case 5: attributeValue = new NCE(attribute, NCW.Integer, (object)appRowDesc.w()); break;
        case 14: attributeValue = new NCE(attribute, NCW.Integer, (object)rowNumber); break;
        case 24: attributeValue = new NCE(attribute, NCW.Pointer, (object)appRowDesc.v()); break;
        case 25: attributeValue = new NCE(attribute, NCW.Pointer, (object)impRowDesc.v()); break;
        case 26: attributeValue = new NCE(attribute, NCW.Pointer, (object)impRowDesc.Xj()); break;
        case 10: attributeValue = new NCE(attribute, NCW.Integer, (object)simulateCursor); break;
        case 12: attributeValue = new NCE(attribute, NCW.Integer, (object)useBookmarks); break;
        case 9: attributeValue = new NCE(attribute, NCW.Integer, (object)rowsetSize); break;
        default: res = NCT.N; break;
      }
      if (res != null) {
        result = E(res);
        return result;
      }
      a(NCJ.G, null, "Value:{0}", new object[] { attributeValue != null && attributeValue.h() != null ? attributeValue.h().ToString() : "<NULL>" });
      if (attributeValue != null) {
        res = NCu.s(attributeValue, value, (int)(short)bufferLength, stringLength, typeof(int), codepage);
      }
      result = E(res);
      return result;
    }

    /// <summary>
    /// Builds the type list from the connection options, filtered by dataType through r, and stores
    /// it as the result set. The codepage is kept for later string output.
    /// </summary>
    public int b(short dataType, int codepage) {
      int logLevel = NCJ.D;
      string methodName = "SQLGetTypeInfo";
      string formattedMessage = "dataType: {0}, codepage:{1}";
      NpG typeInfo;
      int result;
      a(logLevel, methodName, formattedMessage, new object[] { dataType, codepage });
      U();
      ResetStatement();
      typeInfo = new NpG(connection.o());
      typeInfo.x(f().Q());
      typeInfo.Ou();
      typeInfo.r(dataType);
      resultSet = typeInfo.K(f().Q());
      resultCodepage = codepage;
      DescribeColumns(resultSet.Yu());
      result = E((NCG)null);
      return result;
    }

    /// <summary>
    /// Always returns 100, logged as SQL_NO_DATA: there is never a second result set, and the
    /// current cursor is left open.
    /// </summary>
    public int b() {
      a(NCJ.D, "SQLMoreResults", "", new object[0]);
      U();
      a(NCJ.G, null, "SQL_NO_DATA", new object[0]);
      return 100;
    }

    /// <summary>
    /// Counts columns from the open result set, else from the prepared metadata, else from the
    /// select list of the parsed query. With none of these the count is 0.
    /// </summary>
    public int j(System.IntPtr columnCount) {
      int logLevel = NCJ.D;
      string methodName = "SQLNumResultCols";
      string formattedMessage = "columnCount: {0}";
      NCG res;
      int count;
      EGN[] resultColumns;
      int result;
      a(logLevel, methodName, formattedMessage, new object[] { columnCount });
      U();
      res = null;
      count = 0;
      if (resultSet == null) {
        if (preparedMetadata != null && preparedMetadata.m != null) {
          count = preparedMetadata.m.Length;
        } else {
          if (query != null && query.w() != null) { count = query.w().JS().get_Count(); }
        }
      } else {
        resultColumns = resultSet.Yu();
        count = (resultColumns == null) ? 0 : resultColumns.Length;
      }
      a(NCJ.G, null, "columnCount: {0}", new object[] { count });
      res = NCu.h((short)count, columnCount);
      result = E(res);
      return result;
    }

    /// <summary>
    /// The count is the number of parameter markers in the parsed statement. Without a parsed
    /// statement the call fails with NCT.A instead of reporting 0.
    /// </summary>
    public int c(System.IntPtr pcpar) {
      int logLevel = NCJ.D;
      string methodName = "SQLNumParams";
      string formattedMessage = "pcpar: {0}";
      int parameterCount, result;
      a(logLevel, methodName, formattedMessage, new object[] { pcpar });
      U();
      parameterCount = 0;
      if (query != null && query.m() != null) {
        parameterCount = query.m().v().get_Count();
        a(NCJ.G, null, "pcpar: {0}", new object[] { parameterCount });
      } else {
        result = E(NCT.A);
        return result;
      }
      result = E(NCu.f(parameterCount, pcpar));
      return result;
    }

    /// <summary>
    /// Drives data-at-execution. The first call executes, which stops at the first parameter
    /// lacking data. Later calls either point the caller at the parameter still waiting, or execute
    /// again once its data has arrived.
    /// </summary>
    public int Q(System.IntPtr value) {
      int logLevel = NCJ.D;
      string methodName = "SQLParamData";
      string formattedMessage = "value: {0}";
      NCG executeResult;
      int parameterNumber;
      NCG res;
      NCZ par, prd;
      int result;
      a(logLevel, methodName, formattedMessage, new object[] { value });
      U();
      // A negative pendingParameter means execution has not yet stopped for data. Execute runs,
      // and unless it returns code 99 its result ends the call. A null result is passed to E like
      // any success.
      if (pendingParameter < 0) {
        pendingParameter = -1;
        executeResult = Execute();
        if (executeResult == null) { result = E(executeResult); return result; }
        if (executeResult.h() != 99) { result = E(executeResult); return result; }
      }
      parameterNumber = pendingParameter;
      res = null;
      par = appParamDesc.h(parameterNumber, true);
      prd = impParamDesc.h(parameterNumber, true);
      // If the pending record still has no data (ftl null), the parameter's bound pointer is
      // written to value so the caller can tell which parameter is wanted, and NCT.vY asks for
      // data. Once data was sent, Execute runs again and either stops at the next parameter or
      // executes the statement.
      if (par.h(pendingRecord) && prd.ftl == null) {
        if (par.ftn != IntPtr.Zero) { res = NCu.Z(par.ftn, value, 0); }
        if (res == null) { res = NCT.vY; }
        result = E(res);
      } else {
        result = E(Execute());
      }
      return result;
    }

    /// <summary>
    /// Parses the text and, on success, gets result metadata up front so that column description
    /// works before execution. On a metadata failure preparedMetadata is cleared and an NCT.vR
    /// error is returned. A Kr exception keeps vR's default text; any other exception carries its
    /// own message with vR's codes.
    /// </summary>
    public int Q(System.IntPtr statementText, int textLength, int codepage) {
      int logLevel = NCJ.D;
      string methodName = "SQLPrepare";
      string formattedMessage = "statementText: {0}, textLength: {1}, codepage: {2}";
      string cmdTxt;
      NCG res;
      int result;
      a(logLevel, methodName, formattedMessage, new object[] { statementText, textLength, codepage });
      U();
      ResetStatement();
      res = null;
      if ((res = NCu.b(statementText, textLength, out cmdTxt, codepage)) != null) { return E(res); }
      a(NCJ.G, "SQLPrepare", "statementText: {0}", new object[] { cmdTxt });
      res = PrepareQuery(cmdTxt, codepage);
      if (res == null) {
        try { preparedMetadata = GetPreparedMetadata(query); }
        catch (System.Exception ex) {
          preparedMetadata = null;
          res = NCT.vR.U(ex.Message);
          if (!(ex is Kr)) { res = new NCG(NCT.vR.h(), NCT.vR.f(), ex.Message ?? NCT.vR.U()); }
        }
      }
      result = E(res);
      return result;
    }

    /// <summary>
    /// Builds the primary-key result set. Names are decoded, key metadata must be available through
    /// f().U(), and every key column of the matching tables becomes a row.
    /// </summary>
    public int j(System.IntPtr szCatalogName, short cbCatalogName, System.IntPtr szSchemaName, short cbSchemaName, System.IntPtr szTableName, short cbTableName, int codepage) {
      int logLevel = NCJ.D;
      string methodName = "SQLPrimaryKeys";
      string formattedMessage = "szCatalogName: {0}, cbCatalogName: {1}, szSchemaName: {2}, cbSchemaName: {3}, szTableName: {4}, cbTableName: {5}, codepage: {6}";
      NCG res;
      string catalog, schema, table;
      NpY primaryKeys;
      bool catalogSupported, schemaSupported;
      a(logLevel, methodName, formattedMessage, new object[] { szCatalogName, cbCatalogName, szSchemaName, cbSchemaName, szTableName, cbTableName, codepage });
      U(); ResetStatement();
      catalog = null;
      schema = null;
      table = null;
      res = null;
      if ((szCatalogName != IntPtr.Zero) && (res = NCu.b(szCatalogName, (int)cbCatalogName, out catalog, codepage)) != null) { return E(res); }
      if ((szSchemaName != IntPtr.Zero) && (res = NCu.b(szSchemaName, (int)cbSchemaName, out schema, codepage)) != null) { return E(res); }
      if ((szTableName != IntPtr.Zero) && (res = NCu.b(szTableName, (int)cbTableName, out table, codepage)) != null) { return E(res); }
      if (!f().U()) { return E(NCT.vg); }
      a(NCJ.G, null, "szCatalogName: {0}", new object[] { szCatalogName, cbCatalogName, codepage });
      a(NCJ.G, null, "szSchemaName: {0}", new object[] { szSchemaName, cbSchemaName, codepage });
      a(NCJ.G, null, "szTableName: {0}", new object[] { szTableName, cbTableName, codepage });
      a(NCJ.G, null, "CatalogName: {0}, SchemaName: {1}, TableName: {2}", new object[] { catalog, schema, table });
      primaryKeys = new NpY();
      primaryKeys.x(f().Q());
      primaryKeys.Ou();
      rq keyColumns = null;
      catalogSupported = (f().Jo() & 1) > 0;
      schemaSupported = (f().Jr() & 1) > 0;
      try {
        // Catalog and schema are dropped when unsupported (bit 1 of Jo and Jr). A query failure
        // returns NCT.f with the exception text.
        keyColumns = QueryKeyColumns(catalogSupported ? catalog : null, schemaSupported ? schema : null, table);
      } catch (System.Exception ex) { return E(NCT.f.U(ex.Message)); }
      int keySeq = 1;
      // Only rows whose column 4 casts to true are kept, and a value that cannot be cast counts as
      // not a key. keySeq runs 1, 2, 3 over all key columns in read order, across tables when the
      // filter matches several.
      while (keyColumns.YP()) {
        bool isKey = false;
        try { isKey = (bool)keyColumns.Bk(4); } catch { }
        if (isKey) {
          string keyTableName = (string)keyColumns.Bk(2);
          string keyColumnName = (string)keyColumns.Bk(3);
          dBG row = new dBG();
          row.Add(catalogSupported ? keyColumns.Bk(0) : null);
          row.Add(schemaSupported ? keyColumns.Bk(1) : null);
          row.Add((object)keyTableName);
          row.Add((object)keyColumnName);
          row.Add((object)keySeq);
          row.Add((object)string.Format("{0}_PRIMARYKEY_{1}", keyTableName, keyColumnName));
          primaryKeys.D(row);
          keySeq++;
        }
      }
      resultSet = primaryKeys.K(connection.Q());
      DescribeColumns(resultSet.Yu());
      return E(res);
    }

    /// <summary>
    /// Lists procedures. Bit 2 of Jo and Jr, not bit 1 as in the table functions, decides whether
    /// catalog and schema are supported. Each row carries empty strings in the four middle columns
    /// and 1 in the last.
    /// </summary>
    public int O(System.IntPtr szCatalogName, short cbCatalogName, System.IntPtr szSchemaName, short cbSchemaName, System.IntPtr szProcName, short cbProcName, int codepage) {
      int logLevel = NCJ.D;
      string methodName = "SQLProcedures";
      string formattedMessage = "szCatalogName: {0}, cbCatalogName: {1}, szSchemaName: {2}, cbSchemaName: {3}, szProcName: {4}, cbProcName: {5}, codepage: {6}";
      NCG res;
      string catalog, schema;
      Npr procedures;
      bool catalogSupported, schemaSupported;
      a(logLevel, methodName, formattedMessage, new object[] { szCatalogName, cbCatalogName, szSchemaName, cbSchemaName, szProcName, cbProcName, codepage });
      U(); ResetStatement();
      res = null;
      catalog = null;
      schema = null;
      string procedure = null;
      if (szCatalogName != IntPtr.Zero && (res = NCu.b(szCatalogName, (int)cbCatalogName, out catalog, codepage)) != null) { return E(res); }
      if (szSchemaName != IntPtr.Zero && (res = NCu.b(szSchemaName, (int)cbSchemaName, out schema, codepage)) != null) { return E(res); }
      if (szProcName != IntPtr.Zero && (res = NCu.b(szProcName, (int)cbProcName, out procedure, codepage)) != null) { return E(res); }
      if (!f().U()) { return E(NCT.vg); }
      procedures = new Npr();
      procedures.x(f().Q());
      procedures.Ou();
      catalogSupported = (f().Jo() & 2) > 0;
      schemaSupported = (f().Jr() & 2) > 0;
      rq procedureRows = QueryProcedures(catalogSupported ? catalog : null, schemaSupported ? schema : null, procedure);
      while (procedureRows.YP()) {
        dBG row = new dBG();
        row.Add(catalogSupported ? procedureRows.Bk(0) : null);
        row.Add(schemaSupported ? procedureRows.Bk(1) : null);
        row.Add(procedureRows.Bk(2));
        row.Add((object)string.Empty);
        row.Add((object)string.Empty);
        row.Add((object)string.Empty);
        row.Add((object)string.Empty);
        row.Add((object)1);
        procedures.D(row);
      }
      resultSet = procedures.K(f().Q());
      DescribeColumns(resultSet.Yu());
      return E(res);
    }

    /// <summary>
    /// Lists procedure parameters from sys_procedureparameters, filtered by catalog, schema and
    /// procedure in the query and by parameter name in memory. Types are mapped through Nrq.t for
    /// this ODBC version and the connection options.
    /// </summary>
    public int S(System.IntPtr szCatalogName, short cbCatalogName, System.IntPtr szSchemaName, short cbSchemaName, System.IntPtr szProcName, short cbProcName, System.IntPtr szColumnName, short cbColumnName, int codepage) {
      int logLevel = NCJ.D;
      string methodName = "SQLProcedureColumns";
      string formattedMessage = "szCatalogName: {0}, cbCatalogName: {1}, szSchemaName: {2}, cbSchemaName: {3}, szProcName: {4}, cbProcName: {5}, szColumnName: {6}, cbColumnName: {7}, codepage: {8}";
      NCG res;
      string catalog, schema, procedure, column;
      a(logLevel, methodName, formattedMessage, new object[] { szCatalogName, cbCatalogName, szSchemaName, cbSchemaName, szProcName, cbProcName, szColumnName, cbColumnName, codepage });
      U(); ResetStatement();
      res = null;
      catalog = null;
      schema = null;
      procedure = null;
      column = null;
      if (szCatalogName != IntPtr.Zero && (res = NCu.b(szCatalogName, (int)cbCatalogName, out catalog, codepage)) != null) { return E(res); }
      if (szSchemaName != IntPtr.Zero && (res = NCu.b(szSchemaName, (int)cbSchemaName, out schema, codepage)) != null) { return E(res); }
      if (szProcName != IntPtr.Zero && (res = NCu.b(szProcName, (int)cbProcName, out procedure, codepage)) != null) { return E(res); }
      if (szColumnName != IntPtr.Zero && (res = NCu.b(szColumnName, (int)cbColumnName, out column, codepage)) != null) { return E(res); }
      if (!f().U()) { return E(NCT.vg); }
      YT provider = connection.Q();
      Nph procedureColumns = new Nph();
      procedureColumns.x(provider);
      procedureColumns.Ou();
      string sql = "SELECT CatalogName AS PROCEDURE_CAT, SchemaName AS PROCEDURE_SCHEM, ProcedureName AS PROCEDURE_NAME, ColumnName AS COLUMN_NAME, Direction AS COLUMN_TYPE, DataType AS DATA_TYPE, DataTypeName AS TYPE_NAME, NumericPrecision AS PRECISION, Length AS LENGTH, NumbericScale AS SCALE, 10 AS RADIX, IsNullable AS NULLABLE, Description AS REMARKS, NULL AS COLUMN_DEF, NULL AS SQL_DATA_TYPE, NULL AS SQL_DATETIME_SUB, NULL AS CHAR_OCTET_LENGTH, Ordinal AS ORDINAL_POSITION, CASE WHEN IsNullable = TRUE THEN 'YES' ELSE 'NO' END AS IS_NULLABLE FROM sys_procedureparameters";
      // An empty catalog or schema defaults to the provider's current catalog (Bu) or schema (BX),
      // so the query always filters on both.
      if (oA.GK(catalog)) { catalog = provider.Bu(); }
      if (oA.GK(schema)) { schema = provider.BX(); }
      // With metadataId 1, the characters %, _ and backslash are escaped too, so names match
      // literally. Otherwise only ^, [ and ] are escaped, and % and _ keep their pattern meaning.
      // QueryTables and the other query helpers use the same two sets.
      char[] escapeChars = metadataId == 1 ? new char[] { '%', '_', '^', '[', ']', '\\' } : new char[] { '^', '[', ']' };
      string catalogFilter = oA.xF(catalog, escapeChars);
      string schemaFilter = oA.xF(schema, escapeChars);
      string procedureFilter = oA.xF(procedure, escapeChars);
      BG parameterQuery = Npl.t(provider, sql, new string[] { "CatalogName", "SchemaName", "ProcedureName" }, new string[] { catalogFilter, schemaFilter, procedureFilter });
      rq parameters = parameterQuery.YS(parameterQuery.E());
      bool catalogSupported = (f().Jo() & 2) > 0;
      bool schemaSupported = (f().Jr() & 2) > 0;
      while (parameters.YP()) {
        // The leading @ is removed from the name before the column filter is applied and before
        // output.
        string parameterName = TrimParameterPrefix((string)parameters.Bk(3));
        if (!MatchesFilter(column, parameterName, false)) { continue; }
        dBG row = new dBG();
        row.Add(catalogSupported ? parameters.Bk(0) : null);
        row.Add(schemaSupported ? parameters.Bk(1) : null);
        row.Add(parameters.Bk(2));
        row.Add((object)parameterName);
        int direction = (int)parameters.Bk(4);
        int columnType = 0;
        // Direction codes 0, 1, 2 and 4 pass through unchanged, and any other code is reported as
        // 0.
        switch (direction) {
          case 0: columnType = 0; break;
          case 1: columnType = 1; break;
          case 4: columnType = 4; break;
          case 2: columnType = 2; break;
          default: columnType = 0; break;
        }
        row.Add((object)columnType);
        int dataType = (int)parameters.Bk(5);
        string typeName = System.Convert.ToString(parameters.Bk(6));
        Nrq.t(ref dataType, ref typeName, odbcVersion, connection.o().w(), connection.o().t());
        row.Add((object)dataType);
        row.Add((object)typeName);
        int length = (int)parameters.Bk(8);
        row.Add((object)length);
        // When o().w() is true, the octet length is twice the length; for example, 50 becomes 100.
        if (connection.o().w()) { row.Add((object)(length * 2)); } else { row.Add((object)length); }
        row.Add(parameters.Bk(9));
        row.Add(parameters.Bk(10));
        row.Add(parameters.Bk(11));
        row.Add(parameters.Bk(12));
        row.Add(parameters.Bk(13));
        // Column 14 repeats the mapped data type instead of the source value at index 14.
        row.Add((object)dataType);
        row.Add(parameters.Bk(15));
        row.Add(parameters.Bk(16));
        row.Add(parameters.Bk(17));
        row.Add(parameters.Bk(18));
        procedureColumns.D(row);
      }
      resultSet = procedureColumns.K(provider);
      DescribeColumns(resultSet.Yu());
      return E(res);
    }

    /// <summary>
    /// Appends one piece of data to the pending parameter's IPD record through r. A pending
    /// parameter is required, or NCT.A is returned. After SQLCancel, the cursor is closed and a
    /// cancellation error returned.
    /// </summary>
    public int x(System.IntPtr rowCount, long value) {
      int logLevel = NCJ.D;
      string methodName = "SQLPutData";
      string formattedMessage = "data: {0}, strLen_or_Ind: {1}";
      NCZ parameter, prd;
      int parameterNumber;
      int arrayPos;
      int result;
      a(logLevel, methodName, formattedMessage, new object[] { rowCount, value });
      U();
      if (pendingParameter == -1) { result = E(NCT.A); return result; }
      if (cancelled) { CloseCursor(); result = E((odbcVersion == 3) ? NCT.vu : NCT.M); return result; }
      // Decodes pendingParameter. A positive value is the number itself, and a value below -100
      // encodes -n - 100. Example: -103 gives parameter 3.
      parameterNumber = (pendingParameter > 0) ? pendingParameter : -pendingParameter + -100;
      parameter = impParamDesc.h(parameterNumber, true);
      prd = appParamDesc.h(parameterNumber, true);
      parameter.r(rowCount, (int)value);
      if (parameter.ftl != null) {
        // With a length pointer on the APD record, arrayPos = -(f(pendingRecord) + 100). Example:
        // -100 gives 0, so the parameter stays pending in encoded form. -110 gives 10, and once 10
        // pieces are held, pendingParameter becomes -1 and the next SQLParamData executes.
        if (prd.E() != System.IntPtr.Zero) {
          arrayPos = -(prd.f(pendingRecord) - -100);
          if (arrayPos == 0) { pendingParameter = -parameterNumber + -100; } else { if (parameter.ftl.Count >= arrayPos) { pendingParameter = -1; } }
        } else {
          // Without a length pointer, the piece count is compared with the IPD's size field ftr
          // instead.
          if (parameter.ftl.Count >= parameter.ftr) { pendingParameter = -1; }
        }
      }
      result = E((NCG)null);
      return result;
    }

    /// <summary>
    /// Returns -1 when nothing is prepared or the query has none of its Xw, Xt and Xj parts.
    /// Otherwise it returns the result set's YJ count. A missing result set or a negative count is
    /// reported as 0.
    /// </summary>
    public int K(System.IntPtr rowCount) {
      int logLevel = NCJ.D;
      string methodName = "SQLRowCount";
      string formattedMessage = "rowCount: {0}";
      int count;
      int result;
      a(logLevel, methodName, formattedMessage, new object[] { rowCount });
      U();
      if (query == null || (query.Xw() == null && query.Xt() == null && query.Xj() == null)) {
        count = -1;
      } else {
        count = resultSet == null ? 0 : resultSet.YJ();
        count = count > -1 ? count : 0;
      }
      a(NCJ.G, null, "rowCount: {0}", new object[] { count });
      result = E(NCu.w(count, rowCount, 0));
      return result;
    }

    /// <summary>
    /// Stores the decoded name as given. SQLGetCursorName then returns it instead of making one.
    /// </summary>
    public int E(System.IntPtr cursorName, short nameLength, int codepage) {
      int logLevel = NCJ.D;
      string methodName = "SQLSetCursorName";
      string formattedMessage = "cursorName: {0}, nameLength: {1}, codepage: {2}";
      NCG res;
      string str;
      int result;
      a(logLevel, methodName, formattedMessage, new object[] { cursorName, nameLength, codepage });
      U();
      res = null;
      str = null;
      if ((res = NCu.b(cursorName, (int)nameLength, out str, codepage)) != null) { return E(res); }
      statementCursorName = str;
      result = E(res);
      return result;
    }

    /// <summary>
    /// Needs an open result set with a row cursor and works only with cursorType 0. Other types
    /// give NCT.vN.
    /// </summary>
    public int y(ulong rowNumber, ushort fOption, ushort fLock) {
      int logLevel = NCJ.D;
      string methodName = "SQLSetPos";
      string formattedMessage = "irow: {0}, fOption: {1}, fLock: {2}";
      int result;
      a(logLevel, methodName, formattedMessage, new object[] { rowNumber, fOption, fLock });
      U();
      if (resultSet == null || rowCursor == null) { result = E(NCT.ve); return result; }
      if (cursorType != 0) { result = E(NCT.vN); return result; }
      switch ((short)fOption) {
        // Only option 1 (SQL_REFRESH) is carried out. Options 0, 2 and 3 return NCT.O, and
        // anything else is reported as not implemented.
        case 1: result = E(RefreshRow(rowNumber, fOption)); return result;
        case 0:
        case 2:
        case 3: result = E(NCT.O); return result;
        default: result = E(NCT.vN); return result;
      }
    }

    /// <summary>
    /// Works only when appRowDesc.j() is 1 and rowNumber is not 0. Rows are 1-based: the cursor
    /// steps back with YY until it reaches rowNumber - 1, rowCursor.x places it there, and
    /// ApplyRowUpdate writes the bound values. Example: current row 5 and rowNumber 3 step back
    /// three times. A target past the current row gives NCT.vO.
    /// </summary>
    private NCG RefreshRow(ulong rowNumber, ushort fOption) {
      NCG res = null;
      if (1 == appRowDesc.j() && rowNumber != 0) {
        int currentRow = rowCursor.D();
        if (currentRow < 0) { res = NCT.b; } else {
          if ((int)rowNumber - 1 > currentRow) { res = NCT.vO; } else {
            --rowNumber;
            while (currentRow != (int)rowNumber) {
              if (resultSet.YY()) currentRow--; else {
                res = NCT.b;
                break; } }
            rowCursor.x(currentRow);
            if (res == null) { res = ApplyRowUpdate(); }
          } }
      } else {
        res = NCT.O; }
      return res;
    }

    /// <summary>
    /// For each bound ARD column, reads the application's value using the bind offset and a
    /// codepage chosen from the C type, then stores it in the row cursor at the zero-based column
    /// index. A read error returns at once, and a store error becomes NCT.v. Finally rowCursor.D
    /// receives command.xD() when a command exists.
    /// </summary>
    private NCG ApplyRowUpdate() {
      NCG result = null;
      foreach (NCZ column in appRowDesc.Xw()) {
        if (column == null) continue;
        int columnCodepage = 0;
        if (column.e == -8) {
          columnCodepage = NCB.k;
        }
        if (column.e == 1) {
          columnCodepage = NCB.B;
        }
        ulong bindOffset = 0;
        if (appRowDesc.Xr() != IntPtr.Zero) {
          // A failure to read the bind offset is posted through Q, and the loop goes on with
          // offset 0.
          NCG offsetError = NCu.l(appRowDesc.Xr(), out bindOffset);
          if (offsetError != null)
            Q(offsetError);
        }
        int columnIndex = column.a() - 1;
        object value = null;
        result = column.i(columnIndex, (int)bindOffset, odbcVersion, out value, columnCodepage);
        if (result != null) {
          return result;
        }
        try { rowCursor.m(columnIndex, value);
        } catch (System.Exception ex) { return NCT.v.U(ex.Message); }
      }
      try {
        if (command != null) rowCursor.D(command.xD());
      } catch (System.Exception ex) {
        result = NCT.v.U(ex.Message); }
      return result;
    }

    /// <summary>
    /// Descriptor attributes swap in explicit descriptors through SetDescriptor, with the IRD's Xm
    /// link cleared during the swap and restored after it. The fields asyncEnable, concurrencyMode,
    /// cursorScrollable, cursorSensitivity, cursorType, keysetSize, noScan, queryTimeout,
    /// simulateCursor, useBookmarks and fetchBookmarkPtr are set to fixed values whatever value
    /// holds. SQLGetStmtAttr therefore returns those fixed values.
    /// </summary>
    public int f(int attribute, System.IntPtr value, int stringLength, int codepage) {
      int logLevel = NCJ.D;
      string methodName = "SQLSetStmtAttr";
      string formattedMessage = "attribute: {0}, value: {1}, stringLength: {2}, codepage: {3}";
      NCG res;
      int result;
      a(logLevel, methodName, formattedMessage, new object[] { attribute, value, stringLength, codepage });
      U();
      res = null;
      switch (attribute) {
        case 10011:
          res = SetDescriptor(ref appParamDesc, implicitAppParamDesc, value, true);
          // A newly set application descriptor gets j(1) and an implementation descriptor gets
          // j(2), the same values Initialize gives the implicit ones.
          if (res == null && appParamDesc != null) { appParamDesc.j(1); }
          break;
        case 10010:
          impRowDesc.Xm(null);
          res = SetDescriptor(ref appRowDesc, implicitAppRowDesc, value, true);
          impRowDesc.Xm(this);
          if (res == null && appRowDesc != null) { appRowDesc.j(1); }
          break;
        case 4: asyncEnable = 0; break;
        case 7: concurrencyMode = 1; break;
        case -1: cursorScrollable = 0; break;
        case -2: cursorSensitivity = -2; break;
        case 6: cursorType = 0; break;
        case 15: enableAutoIpd = value.ToInt32(); break;
        case 16: fetchBookmarkPtr = IntPtr.Zero; break;
        case 10013:
          res = SetDescriptor(ref impParamDesc, implicitImpParamDesc, value, false);
          if (res == null && impParamDesc != null) { impParamDesc.j(2); }
          break;
        case 10012:
          impRowDesc.Xm(null);
          res = SetDescriptor(ref impRowDesc, implicitImpRowDesc, value, false);
          impRowDesc.Xm(this);
          if (res == null && impRowDesc != null) { impRowDesc.j(2); }
          break;
        case 8: keysetSize = 0; break;
        case 3: maxLength = NCu.h(value); break;
        case 1: maxRows = NCu.h(value); break;
        case 10014: metadataId = NCu.h(value); break;
        case 2: noScan = 2; break;
        case 17: appParamDesc.a(value); break;
        case 18: appParamDesc.v(NCu.h(value)); break;
        case 19: appParamDesc.t(value); break;
        case 20: impParamDesc.t(value); break;
        case 21: impParamDesc.w(value); break;
        case 22: appParamDesc.m(NCu.h(value)); break;
        case 0: queryTimeout = 0; break;
        case 11: retrieveData = NCu.h(value); break;
        case 27: appRowDesc.m(NCu.h(value)); break;
        case 23: appRowDesc.a(value); break;
        case 5: appRowDesc.v(NCu.h(value)); break;
        case 14: rowNumber = NCu.h(value); break;
        case 24: appRowDesc.t(value); break;
        case 25: impRowDesc.t(value); break;
        case 26: impRowDesc.w(value); break;
        case 10: simulateCursor = 0; break;
        case 12: useBookmarks = 0; break;
        // Rowset size updates both the field and appRowDesc.m, the same setter attribute 27 uses.
        case 9: rowsetSize = NCu.h(value); appRowDesc.m(NCu.h(value)); break;
        // Attributes 1226 to 1228 are accepted without storing anything.
        case 1226:
        case 1227:
        case 1228:
          break;
        default: res = NCT.N; break;
      }
      result = E(res);
      return result;
    }

    /// <summary>
    /// Maps the older scroll-option call onto statement attributes. The keyset argument chooses an
    /// info type, the connection's answer must allow the requested concurrency, and cursor type,
    /// concurrency, keyset size and rowset size are then set through SQLSetStmtAttr.
    /// </summary>
    public int K(ushort concurrency, long keyset, ushort rowset, int codepage) {
      int logLevel = NCJ.D;
      string methodName = "SQLSetScrollOptions";
      string formattedMessage = "fConcurrency: {0}, crowKeyset: {1}, crowRowset: {2}, codepage: {3}";
      int result;
      ushort infoType;
      IntPtr value;
      int ret;
      ushort concurValues;
      a(logLevel, methodName, formattedMessage, new object[] { concurrency, keyset, rowset, codepage });
      U();
      value = IntPtr.Zero;
      // Keyset 0, -3, -1 and -2 each pick their own info type, and any keyset larger than rowset
      // uses 151 (for example, keyset 100 with rowset 10). A keyset from 1 up to rowset returns
      // NCT.vO.
      if (keyset == 0L) {
        infoType = 147;
      } else if (keyset == -3L) {
        infoType = 168;
      } else if (keyset == -1L) {
        infoType = 151;
      } else if (keyset == -2L) {
        infoType = 145;
      } else if (keyset > (long)((ulong)rowset)) {
        infoType = 151;
      } else {
        result = E(NCT.vO);
        return result;
      }
      // A 4-byte native buffer receives the info value and is freed in finally even when the query
      // fails.
      value = Marshal.AllocHGlobal(4);
      try {
        Marshal.WriteInt32(value, 0);
        if ((ret = connection.c(infoType, value, (short)0, IntPtr.Zero, 0)) < 0) { result = ret; return result; }
        concurValues = (ushort)Marshal.ReadInt32(value);
      } finally {
        Marshal.FreeHGlobal(value);
      }
      // Concurrency values 1 to 4 each need their own bit (1, 2, 4, 8) in the returned mask. A
      // clear bit gives NCT.vq, and any other concurrency gives NCT.vv.
      if (concurrency == 1) {
        if ((concurValues & 1) == 0) { result = E(NCT.vq); return result; }
      } else if (concurrency == 2) {
        if ((concurValues & 2) == 0) { result = E(NCT.vq); return result; }
      } else if (concurrency == 3) {
        if ((concurValues & 4) == 0) { result = E(NCT.vq); return result; }
      } else if (concurrency == 4) {
        if ((concurValues & 8) == 0) { result = E(NCT.vq); return result; }
      } else {
        result = E(NCT.vv);
        return result;
      }
      // The cursor type to set is chosen from the stored keysetSize field. The first negative
      // return code from SQLSetStmtAttr is passed back unchanged, and 0 is returned when every
      // attribute was set.
      if (keysetSize == 0) {
        if ((ret = f(6, new System.IntPtr(0), 0, codepage)) < 0) { result = ret; return result; }
      } else if (keysetSize == -3) {
        if ((ret = f(6, new System.IntPtr(-3), 0, codepage)) < 0) { result = ret; return result; }
      } else if (keysetSize == -1) {
        if ((ret = f(6, new System.IntPtr(1), 0, codepage)) < 0) { result = ret; return result; }
      } else if (keysetSize == -2) {
        if ((ret = f(6, new System.IntPtr(2), 0, codepage)) < 0) { result = ret; return result; }
      } else if (keyset > (long)((ulong)rowset)) {
        if ((ret = f(6, new System.IntPtr(1), 0, codepage)) < 0) { result = ret; return result; }
      }
      if ((ret = f(7, new System.IntPtr((int)concurrency), 0, codepage)) < 0) { result = ret; return result; }
      if ((ret = f(8, new System.IntPtr(keysetSize), 0, codepage)) < 0) { result = ret; return result; }
      if ((ret = f(9, new System.IntPtr((int)rowset), 0, codepage)) < 0) { result = ret; return result; }
      return 0;
    }

    /// <summary>
    /// Builds the special-columns result set from table column metadata. Rows are chosen by
    /// identifier type and nullability, filtered in memory by catalog, schema and table, and given
    /// a type, size and buffer length adjusted by the connection options.
    /// </summary>
    public int T(ushort identifierType, System.IntPtr szCatalogName, short cbCatalogName, System.IntPtr szSchemaName, short cbSchemaName, System.IntPtr szTableName, short cbTableName, ushort scope, ushort nullable, int codepage) {
      int logLevel = NCJ.D;
      string methodName = "SQLSpecialColumns";
      string formattedMessage = "identifierType: {0}, catalogName: {1}, nameLength1: {2}, schemaName: {3}, nameLength2: {4}, tableName: {5}, nameLength3: {6}, scope: {7}, nullable: {8}, codepage: {9}";
      NCG res;
      string catalog, schema, table;
      int result;
      a(logLevel, methodName, formattedMessage, new object[] { identifierType, szCatalogName, cbCatalogName, szSchemaName, cbSchemaName, szTableName, cbTableName, scope, nullable, codepage });
      U();
      res = null;
      ResetStatement();
      catalog = null;
      schema = null;
      table = null;
      if (szCatalogName != IntPtr.Zero && (res = NCu.b(szCatalogName, (int)cbCatalogName, out catalog, codepage)) != null) { return E(res); }
      if (szSchemaName != IntPtr.Zero && (res = NCu.b(szSchemaName, (int)cbSchemaName, out schema, codepage)) != null) { return E(res); }
      if (szTableName != IntPtr.Zero && (res = NCu.b(szTableName, (int)cbTableName, out table, codepage)) != null) { return E(res); }
      a(NCJ.G, null, "Memory(catalogName): {0}", new object[] { szCatalogName, cbCatalogName, codepage });
      a(NCJ.G, null, "Memory(schemaName): {0}", new object[] { szSchemaName, cbSchemaName, codepage });
      a(NCJ.G, null, "Memory(tableName): {0}", new object[] { szTableName, cbTableName, codepage });
      ResolveCurrentSchema(ref catalog, ref schema);
      if (connection != null) {
        Npp specialColumns = new Npp();
        specialColumns.x(f().Q());
        specialColumns.Ou();
        try {
          bool catalogSupported = (f().Jo() & 1) > 0;
          bool schemaSupported = (f().Jr() & 1) > 0;
          rq tableColumns = QueryTableColumns(catalogSupported ? catalog : null, schemaSupported ? schema : null, table, null);
          Tp index = new Tp(tableColumns.Yu());
          while (tableColumns.YP()) {
            bool identifies = false;
            bool nullableMatches = false;
            // identifierType 2 selects nothing, 1 selects key columns, and any other value selects
            // every column.
            if (identifierType == 2) {
            } else if (identifierType == 1) {
              identifies |= (bool)tableColumns.Bk(index.N("IsKey", null));
            } else {
              identifies = true;
            }
            // Nullable 0 (SQL_NO_NULLS) keeps only non-nullable rows, and a value that cannot be
            // read counts as nullable. Any other value keeps every row.
            if (nullable == 0) {
              bool isNullable = true;
              try {
                isNullable = System.Convert.ToBoolean(tableColumns.Bk(index.N("IsNullable", null)));
              } catch { }
              nullableMatches |= !isNullable;
            } else {
              nullableMatches = true;
            }
            string rowCatalog = catalogSupported ? (string)tableColumns.Bk(index.N("CatalogName", null)) : null;
            string rowSchema = schemaSupported ? (string)tableColumns.Bk(index.N("SchemaName", null)) : null;
            string rowTable = (string)tableColumns.Bk(index.N("TableName", null));
            // Catalog, schema and table are filtered again in memory. Schema filtering is skipped
            // when o().m() is true.
            if (!identifies || !nullableMatches || !MatchesFilter(catalog, rowCatalog, true) || (!f().o().m() && !MatchesFilter(schema, rowSchema, false)) || !MatchesFilter(table, rowTable, false)) continue;
            short rowScope = 0;
            // Key-column rows for identifierType 1 get scope 2, and all other rows get 0.
            if (identifierType == 1) { rowScope = 2; }
            dBG row = new dBG();
            row.Add((object)rowScope);
            row.Add(tableColumns.Bk(index.N("ColumnName", null)));
            int dataType = (int)tableColumns.Bk(index.N("DataType", null));
            string typeName = System.Convert.ToString(tableColumns.Bk(index.N("DataTypeName", null)));
            Nrq.t(ref dataType, ref typeName, odbcVersion, f().o().w(), f().o().t());
            // Size comes from the type's fixed size when known, else from the Length column, else
            // 2000. It is then capped by o().i() and, for key columns, by o().Q(). A type 12
            // column whose size exceeds o().x() becomes type -1 named text. Example: Length 8000
            // with o().x() 4000 turns type 12 into -1.
            uint columnSize = 0u;
            int typeSize = 0;
            NrN<NrJ> typeInfo = Nrq.j((NrJ)dataType);
            if (typeInfo != null) { typeSize = Nrq.w(typeInfo.s()); }
            columnSize = (uint)typeSize;
            if (typeSize <= 0) {
              try {
                columnSize = System.Convert.ToUInt32(tableColumns.Bk(index.N("Length", null)));
              } catch {
                columnSize = 2000u;
              }
            }
            if (f().o().i() > 0 && (long)columnSize > f().o().i()) { columnSize = (uint)f().o().i(); }
            bool isKey = (bool)tableColumns.Bk(index.N("IsKey", null));
            if (isKey && f().o().Q() > 0 && (long)columnSize > f().o().Q()) { columnSize = (uint)f().o().Q(); }
            if (f().o().x() >= 0 && (long)columnSize > f().o().x()) {
              if (dataType == 12) {
                dataType = -1;
                typeName = "text";
              }
            }
            int decimalDigits = 0;
            uint bufferLength = Nrq.m(dataType, columnSize);
            // For types -8, -9 and -10 the buffer length is multiplied by 2 when NCB.k is -1, by 4
            // when it is -2, and by 3 when it is -4. Other NCB.k values leave it unchanged.
            // Example: 100 with NCB.k -1 gives 200.
            if (dataType == -8 || dataType == -9 || dataType == -10) {
              if (NCB.k == -1) {
                bufferLength *= 2u;
              } else if (NCB.k == -2) {
                bufferLength *= 4u;
              } else if (NCB.k == -4) {
                bufferLength *= 3u;
              }
            }
            // Type 3 may widen its size to the numeric precision, and it takes decimal digits from
            // NumericScale.
            if (dataType == 3) {
              uint numericPrecision = (uint)tableColumns.Bk(index.N("NumericPrecision", null));
              if (numericPrecision > columnSize) { columnSize = numericPrecision; }
              decimalDigits = (int)tableColumns.Bk(index.N("NumericScale", null));
            }
            row.Add((object)dataType);
            row.Add((object)typeName);
            // Masking with int.MaxValue clears the sign bit, so a size above int.MaxValue never
            // shows as negative after the uint-to-int cast.
            row.Add((object)(int.MaxValue & (int)columnSize));
            row.Add((object)(int.MaxValue & (int)bufferLength));
            row.Add((object)decimalDigits);
            row.Add((object)0);
            specialColumns.D(row);
          }
        } catch (System.Exception ex) {
          res = NCT.v.U(ex.Message); }
        resultSet = specialColumns.K(connection.Q());
        DescribeColumns(resultSet.Yu());
        resultCodepage = codepage;
      } else {
        res = NCT.s;
      }
      result = E(res);
      return result;
    }

    /// <summary>
    /// Builds index statistics from table column metadata. Each key column is reported as a
    /// single-column unique index. No separate table-statistics row is added.
    /// </summary>
    public int c(System.IntPtr szCatalogName, short cbCatalogName, System.IntPtr szSchemaName, short cbSchemaName, System.IntPtr szTableName, short cbTableName, ushort unique, ushort reserved, int codepage) {
      int logLevel = NCJ.D;
      string methodName = "SQLStatistics";
      string formattedMessage = "catalogName: {0}, nameLength1: {1}, schemaName: {2}, nameLength2: {3}, tableName: {4}, nameLength3: {5}, unique: {6}, reserved: {7}, codepage: {8}";
      NCG res;
      string catalog, schema, table;
      YT provider;
      int result;
      a(logLevel, methodName, formattedMessage, new object[] { szCatalogName, cbCatalogName, szSchemaName, cbSchemaName, szTableName, cbTableName, unique, reserved, codepage });
      U();
      res = null;
      ResetStatement();
      catalog = null;
      schema = null;
      table = null;
      if (szCatalogName != IntPtr.Zero && (res = NCu.b(szCatalogName, (int)cbCatalogName, out catalog, codepage)) != null) { return E(res); }
      if (szSchemaName != IntPtr.Zero && (res = NCu.b(szSchemaName, (int)cbSchemaName, out schema, codepage)) != null) { return E(res); }
      if (szTableName != IntPtr.Zero && (res = NCu.b(szTableName, (int)cbTableName, out table, codepage)) != null) { return E(res); }
      a(NCJ.G, null, "Memory(catalogName): {0}", new object[] { catalog, cbCatalogName, codepage });
      a(NCJ.G, null, "Memory(schemaName): {0}", new object[] { schema, cbSchemaName, codepage });
      a(NCJ.G, null, "Memory(tableName): {0}", new object[] { table, cbTableName, codepage });
      ResolveCurrentSchema(ref catalog, ref schema);
      if (connection == null) {
        res = NCT.s;
        result = E(res);
        return result;
      }
      NpC statistics = new NpC();
      ((Npo)statistics).x(f().Q());
      statistics.Ou();
      provider = connection.Q();
      bool catalogSupported = (f().Jo() & 1) > 0;
      bool schemaSupported = (f().Jr() & 1) > 0;
      try {
        rq tableColumns = QueryTableColumns(catalogSupported ? catalog : null, schemaSupported ? schema : null, table, null);
        Tp index = new Tp(tableColumns.Yu());
        while (tableColumns.YP()) {
          string rowCatalog = catalogSupported ? (string)tableColumns.Bk(index.N("CatalogName", null)) : null;
          string rowSchema = schemaSupported ? (string)tableColumns.Bk(index.N("SchemaName", null)) : null;
          string rowTable = (string)tableColumns.Bk(index.N("TableName", null));
          bool isKey = true;
          try { isKey = System.Convert.ToBoolean(tableColumns.Bk(index.N("IsKey", null))); } catch { }
          // When unique is 0 no rows are produced. Otherwise each key column becomes an index
          // named after it, with type 3 and position Ordinal + 1. Example: key column ID at
          // ordinal 0 gives index ID_UNIQUE at position 1. A key flag that cannot be read counts
          // as a key.
          bool included = unique != 0;
          if (!isKey || !included || !MatchesFilter(catalog, rowCatalog, true) || !MatchesFilter(schema, rowSchema, false) || !MatchesFilter(table, rowTable, false)) continue;
          string keyColumnName = (string)tableColumns.Bk(index.N("ColumnName", null));
          string indexName = keyColumnName + "_UNIQUE";
          int ordinal = 1;
          try { ordinal = System.Convert.ToInt32(tableColumns.Bk(index.N("Ordinal", null))) + 1; } catch { }
          dBG row = new dBG();
          row.Add((object)rowCatalog);
          row.Add((object)rowSchema);
          row.Add((object)rowTable);
          row.Add((object)0);
          row.Add((object)string.Empty);
          row.Add((object)indexName);
          row.Add((object)3);
          row.Add((object)ordinal);
          row.Add((object)keyColumnName);
          row.Add((object)string.Empty);
          row.Add((object)0);
          row.Add((object)0);
          row.Add((object)string.Empty);
          statistics.x(row);
        }
        statistics.l();
        statistics.t();
      } catch { }
      resultSet = statistics.K(provider);
      DescribeColumns(resultSet.Yu());
      resultCodepage = codepage;
      result = E(res);
      return result;
    }

    /// <summary>
    /// Resets the statement and returns NCT.vN without decoding any of the name arguments.
    /// </summary>
    public int w(System.IntPtr szCatalogName, short cbCatalogName, System.IntPtr szSchemaName, short cbSchemaName, System.IntPtr szTableName, short cbTableName, int codepage) {
      int logLevel = NCJ.D;
      string methodName = "SQLTablePrivileges";
      string formattedMessage = "szCatalogName: {0}, cbCatalogName: {1}, szSchemaName: {2}, cbSchemaName: {3}, szTableName: {4}, cbTableName: {5}, codepage: {6}";
      int result;
      a(logLevel, methodName, formattedMessage, new object[] { szCatalogName, cbCatalogName, szSchemaName, cbSchemaName, szTableName, cbTableName, codepage });
      U(); ResetStatement();
      result = E(NCT.vN);
      return result;
    }

    /// <summary>
    /// Decodes the four arguments, logs them, and leaves the choice between catalog, schema, type
    /// and table listings to GetTables.
    /// </summary>
    public int W(System.IntPtr catalogName, short nameLength1, System.IntPtr schemaName, short nameLength2, System.IntPtr tableName, short nameLength3, System.IntPtr tableType, short nameLength4, int codepage) {
      int logLevel = NCJ.D;
      string methodName = "SQLTables";
      string formattedMessage = "catalogName: {0}, nameLength1: {1}, schemaName: {2}, nameLength2: {3}, tableName: {4}, nameLength3: {5}, tableType: {6}, nameLength4: {7}, codepage: {8}";
      NCG res;
      string catalog, schema, table, type;
      int result;
      a(logLevel, methodName, formattedMessage, new object[] { catalogName, nameLength1, schemaName, nameLength2, tableName, nameLength3, tableType, nameLength4, codepage });
      res = null;
      U(); ResetStatement();
      catalog = null;
      schema = null;
      table = null;
      type = null;
      if (catalogName != IntPtr.Zero && (res = NCu.b(catalogName, (int)nameLength1, out catalog, codepage)) != null) { return E(res); }
      if (schemaName != IntPtr.Zero && (res = NCu.b(schemaName, (int)nameLength2, out schema, codepage)) != null) { return E(res); }
      if (tableName != IntPtr.Zero && (res = NCu.b(tableName, (int)nameLength3, out table, codepage)) != null) { return E(res); }
      if (tableType != IntPtr.Zero && (res = NCu.b(tableType, (int)nameLength4, out type, codepage)) != null) { return E(res); }
      a(NCJ.G, null, "Memory(catalogName): {0}", new object[] { catalogName, nameLength1, codepage });
      a(NCJ.G, null, "Memory(schemaName): {0}", new object[] { schemaName, nameLength2, codepage });
      a(NCJ.G, null, "Memory(tableName): {0}", new object[] { tableName, nameLength3, codepage });
      a(NCJ.G, null, "Memory(tableType): {0}", new object[] { tableType, nameLength4, codepage });
      a(NCJ.G, null, "CatalogName: {0}, SchemaName: {1}, TableName: {2}, TableType: {3}", new object[] { catalog, schema, table, type });
      result = GetTables(catalog, schema, table, type);
      return result;
    }

    /// <summary>
    /// Handles the special enumeration requests first. A catalog equal to NrE.W with empty schema
    /// and table lists catalogs. A schema equal to NrE.E with empty catalog and table lists
    /// schemas. A type equal to NrE.J with everything else empty lists table types. The exact-empty
    /// and the null-or-empty variants take the same route. Any other request queries sys_tables.
    /// </summary>
    private int GetTables(string catalogName, string schemaName, string tableName, string tableType) {
      NCG res = null;
      try {
        if (NrE.W.Equals(catalogName) && string.Empty.Equals(schemaName) && string.Empty.Equals(tableName)) {
          resultSet = GetCatalogs();
        } else if (NrE.W.Equals(catalogName) && string.IsNullOrEmpty(schemaName) && string.IsNullOrEmpty(tableName) && string.IsNullOrEmpty(tableType)) {
          resultSet = GetCatalogs();
        } else if (NrE.E.Equals(schemaName) && string.Empty.Equals(catalogName) && string.Empty.Equals(tableName)) {
          resultSet = GetSchemas(null);
        } else if (NrE.E.Equals(schemaName) && string.IsNullOrEmpty(catalogName) && string.IsNullOrEmpty(tableName)) {
          resultSet = GetSchemas(null);
        } else if (NrE.J.Equals(tableType) && string.Empty.Equals(catalogName) && string.Empty.Equals(schemaName) && string.Empty.Equals(tableName)) {
          resultSet = GetTableTypes();
        } else {
          List<rq> tableLists = new List<rq>();
          // A type list is split on commas. An empty list or NrE.J means no type filter.
          string[] tableTypes = string.IsNullOrEmpty(tableType) || NrE.J.Equals(tableType) ? null : oA.v(tableType, true, ',', false, true);
          tableLists.Add(QueryTables(catalogName, schemaName, tableName, tableTypes));
          bool catalogSupported = (f().Jo() & 1) > 0;
          bool schemaSupported = (f().Jr() & 1) > 0;
          int maxTableNameLen = f().Jl();
          // When catalogs and schemas are both supported and no name length limit applies, the
          // query's own rows are used directly. Otherwise the rows are copied so that unsupported
          // columns can be set to null and long names skipped.
          if (tableLists.Count == 1 && catalogSupported && schemaSupported && maxTableNameLen == 0) {
            resultSet = tableLists[0];
          } else {
            Npq tables = new Npq();
            tables.x(f().Q());
            tables.Ou();
            foreach (rq tableList in tableLists) {
              while (tableList.YP()) {
                string catalog = (string)tableList.Bk(0);
                string schema = (string)tableList.Bk(1);
                string table = (string)tableList.Bk(2);
                string type = (string)tableList.Bk(3);
                string description = (string)tableList.Bk(4);
                if (!catalogSupported)
                  catalog = null;
                if (!schemaSupported)
                  schema = null;
                // A name longer than maxTableNameLen is skipped with a warning that names the
                // SqlMaxTableNameLen setting.
                if (maxTableNameLen > 0 && table != null && table.Length > maxTableNameLen) {
                  string str = string.Format("SQLTables The length of table name '{0}' is greater than {1}. Skipping table. Set SqlMaxTableNameLen to a higher value to include the table.", table, maxTableNameLen);
                  a(NCJ.R, "Warning", str, new object[0]);
                } else {
                  dBG row = new dBG();
                  row.Add((object)catalog);
                  row.Add((object)schema);
                  row.Add((object)table);
                  row.Add((object)type);
                  row.Add((object)description);
                  tables.D(row);
                }
              }
            }
            resultSet = tables.K(connection.Q());
          }
        }
        // Any exception is logged and turned into NCT.v, and the result set is left as it was set
        // before the failure.
        DescribeColumns(resultSet.Yu());
      } catch (System.Exception ex) {
        a(NCJ.R, "Error", ex.Message, new object[0]);
        res = NCT.v.U(ex.Message); }
      return E(res); }

    /// <summary>
    /// Returns the result set's YJ count, or -1 when no result set is open.
    /// </summary>
    internal int y() {
      if (resultSet != null) { return resultSet.YJ(); }
      return -1; }

    /// <summary>
    /// Logging goes through the connection, and with no connection the call does nothing.
    /// </summary>
    internal void a(int logLevel, string methodName, string formattedMessage, params object[] formattedMessageParams) {
      if (connection == null) { return; }
      this.connection.o((NCJ)this, logLevel, methodName, formattedMessage, formattedMessageParams); }

    /// <summary>
    /// When the given descriptor is one currently in use, the statement goes back to the matching
    /// implicit descriptor created in Initialize.
    /// </summary>
    internal void b(NCh record) {
      if ((object)record == (object)appParamDesc) { appParamDesc = implicitAppParamDesc; return; }
      if ((object)record == (object)appRowDesc) { appRowDesc = implicitAppRowDesc; return; }
      if ((object)record == (object)impParamDesc) { impParamDesc = implicitImpParamDesc; return; }
      if ((object)record == (object)impRowDesc) { impRowDesc = implicitImpRowDesc; } }

    /// <summary>
    /// Closes the result set and ignores close errors. The field is cleared in finally in any case.
    /// Both row descriptors are unlinked from this statement (Xm(null)) before the base class frees
    /// the handle.
    /// </summary>
    internal override int OP() {
      this.U();
      int result;
      try {
        try {
          if (resultSet != null) {
            resultSet.YT();
          }
        } catch { }
      } finally {
        resultSet = null;
      }
      if (impRowDesc != null) { impRowDesc.Xm(null); }
      if (appRowDesc != null) { appRowDesc.Xm(null); }
      result = base.OP();
      return result; }

    /// <summary>
    /// Returns cached read state for 1-based column paramPos and builds it on first request. The
    /// array is sized from the result columns. Each entry holds the column, its internal type, a
    /// default C type from the IRD type, and length and scale from the ARD, or NCZ.Q(2) and 0 when
    /// unbound. A missing IRD record gives null.
    /// </summary>
    Npi NpJ.t(int paramPos) {
      EGN[] resultColumns;
      if (columnData == null) {
        resultColumns = resultSet.Yu();
        if (resultColumns == null) { return null; }
        columnData = new Npi[resultColumns.Length];
      }
      if (paramPos > columnData.Length) { return null; }
      Npi data = columnData[paramPos - 1];
      if (data == null) {
        resultColumns = resultSet.Yu();
        if (resultColumns == null) { return null; }
        if (paramPos > resultColumns.Length) { return null; }
        EGN describedColumn = resultColumns[paramPos - 1];
        data = new Npi();
        data.W = paramPos;
        data.G = describedColumn.K();
        data.fvq = describedColumn;
        NCZ impColumn = impRowDesc.h(paramPos, false);
        if (impColumn == null)
          return null;
        data.P = (short)Nrq.v(impColumn.e, odbcVersion);
        NCZ appColumn = appRowDesc.h(paramPos, false);
        if (appColumn == null) {
          data.M = NCZ.Q(2);
          data.T = 0;
        } else {
          data.M = appColumn.p();
          data.T = appColumn.B; }
        columnData[paramPos - 1] = data; }
      return data; }

    /// <summary>
    /// Drops the cached state for one column so that the next NpJ.t call rebuilds it.
    /// </summary>
    void NpJ.b(int paramPos) {
      if (columnData == null) return;
      if (paramPos <= -1) { return; }
      if (paramPos > columnData.Length) { return; }
      columnData[paramPos - 1] = null; }

    /// <summary>
    /// Builds and runs an INSERT into the base table of the first source column. There is one ?
    /// marker per column, and the bound row buffers in this APD supply the values. Columns whose
    /// row-0 indicator is -6 are left out. Example: columns A, B, C of T with B left out gives
    /// INSERT INTO T (A, C) VALUES (?, ?).
    /// </summary>
    private NCG InsertRow(rq source, int codepage) {
      NCG result = null;
      EGN[] sourceColumns = source.Yu();
      if (sourceColumns.Length > 0) {
        string tableName = sourceColumns[0].s();
        var sb1 = new System.Text.StringBuilder();
        sb1.Append("INSERT INTO ").Append(tableName).Append(" (");
        var sb2 = new System.Text.StringBuilder();
        for (int i = 0; i < sourceColumns.Length; i++) {
          NCZ par = appParamDesc.h(i + 1, true);
          String columnName = sourceColumns[i].w();
          int indicator = par.f(0);
          if (indicator == -6) continue;
          if (sb2.Length > 0) {
            sb1.Append(", ");
            sb2.Append(", ");
          }
          sb1.Append(columnName);
          sb2.Append("?");
        }
        sb1.Append(") VALUES (").Append(sb2).Append(")");
        NCG prepareResult = PrepareQuery(sb1.ToString(), codepage);
        result = prepareResult;
        // Execution goes ahead when preparation returned null or an NCG whose h() is 1.
        if (prepareResult == null || result.h() == 1) {
          result = ExecuteQuery(false);
        }
      }
      return result; }

    /// <summary>
    /// A null filter matches everything. Single quotes are stripped from both strings. With
    /// metadataId 0 the filter is matched as a pattern by Npl.t, except that with hasToBeTrimmed
    /// the pattern match applies only when g() is 3. Otherwise oA.PS compares the two strings
    /// directly.
    /// </summary>
    private bool MatchesFilter(string filter, string pattern, bool hasToBeTrimmed) {
      if (filter == null) { return true; }
      filter = filter.Trim(new char[] { '\'' });
      pattern = (pattern != null) ? pattern.Trim(new char[] { '\'' }) : string.Empty;
      bool usePattern = false;
      if (metadataId == 0) {
        usePattern = hasToBeTrimmed ? (g() == 3) : true;
      }
      return usePattern ? Npl.t(filter, pattern) : oA.PS(filter, pattern); }

    /// <summary>
    /// Returns null only when handle resolves through NCu.f to an NCh that is accepted. A zero
    /// handle or an exception leaves NCT.g as the result. A handle that is not an NCh also resets
    /// descriptor to the implicit one and still returns NCT.g. With restrictToBindings set, an
    /// explicit descriptor whose r() is 1 and that is not the implicit one is refused with NCT.P.
    /// </summary>
    private NCG SetDescriptor(ref NCh descriptor, NCh implicitDescriptor, System.IntPtr handle, bool restrictToBindings) {
      NCG result = NCT.g;
      if (handle != System.IntPtr.Zero) {
        try {
          NCh explicitDescriptor = NCu.f(handle) as NCh;
          if (explicitDescriptor != null) {
            if (restrictToBindings && explicitDescriptor.r() == 1 && (object)implicitDescriptor != (object)explicitDescriptor) {
              result = NCT.P;
            } else {
              descriptor = explicitDescriptor;
              result = null; }
          } else {
            descriptor = implicitDescriptor; }
        } catch { }
      }
      return result; }

    private string GetParameterName(Err token) {
      bool unnamed = token == null || (token.P != ESd.Identifier && token.P != ESd.Parameter) || String.IsNullOrEmpty(token.bon);
      if (!unnamed) {
        string name = token.bon;
        if (token.X) {
          name = name.Trim(new char[] { '"' }); }
        string trimmed = name.StartsWith("@") ? name.TrimStart(new char[] { '@' }) : name;
        return trimmed; } else {
        return null; } }

    /// <summary>
    /// Discards data collected by SQLPutData for parameters that were supplied at execution, so the
    /// next execution asks for them again.
    /// </summary>
    private void ClearPutData() {
      foreach (NCZ appParam in appParamDesc.Xw()) {
        if (appParam == null) continue;
        NCZ impParam = impParamDesc.h(appParam.a(), false);
        if (impParam == null) continue;
        if (appParam.h(appParam.a()) && impParam.ftl != null)
          impParam.ftl = null; } }

    /// <summary>
    /// Builds the provider parameter list for one parameter-array row. It names each IPD record,
    /// reads its value from PutData bytes or from the bound buffer, converts date and time structs
    /// to KY, and sets direction and type.
    /// </summary>
    private unsafe NCG BuildParameters(EpF statementQuery, int startRecord, int realParams, bool resetCursor, out ETW parameters) {
      parameters = null;
      NCG result = null;
      ENX<Err> parameterNames = null;
      // If a parameter still needs data, pendingParameter is set and NCT.vY is returned before
      // anything is built.
      if ((result = FindDataAtExecParameter(startRecord)) != null) { return result; }
      ENh procedureParameters = null;
      if (statementQuery.t() && statementQuery.m() != null) {
        procedureParameters = new ENh(GetProcedureParameters(statementQuery.m().JH()));
      }
      parameters = new ETW();
      foreach (NCZ impParam in impParamDesc.Xw()) {
        if (parameterNames == null) {
          Eqp statement = statementQuery.m();
          parameterNames = new ENX<Err>();
          if (statement != null) {
            EqX<ErX> markers = statement.v().U();
            try {
              while (markers.MoveNext()) {
                ErX marker = markers.get_Current();
                parameterNames.Add(new Err(marker.U(), false, null, null, ESd.Identifier));
              }
            } finally {
              if (markers != null) { ((IDisposable)markers).Dispose(); }
            }
          }
        }
        if (impParam == null) continue;
        // Records numbered below realParams are skipped, and nameIndex maps record realParams to
        // marker 0. Example: realParams 1 and record 3 use marker 2.
        if (impParam.a() < realParams) continue;
        int nameIndex = impParam.a() - realParams;
        string parameterName = null;
        // The name is chosen in order: the descriptor name y without @ when resetCursor is set and
        // fue is 0; else the marker's token name; else the record number when the QueryPassthrough
        // setting is on. When none applies the record is skipped.
        if (resetCursor && impParam.fue == 0) {
          parameterName = impParam.y.TrimStart(new char[] { '@' });
        } else if (nameIndex > -1 && nameIndex < parameterNames.get_Count()) {
          string name = GetParameterName(parameterNames.get_Item(nameIndex));
          if (string.IsNullOrEmpty(name)) { continue; }
          parameterName = name;
        } else if (f().Q().FO("QueryPassthrough", false)) {
          parameterName = string.Format("{0}", impParam.a());
        } else {
          continue; }
        NCZ appParam = appParamDesc.h(impParam.a(), false);
        int bindOffset = 0;
        if (appParamDesc.Xr() != System.IntPtr.Zero) {
          NCu.s<int>(appParamDesc.Xr(), 0, out bindOffset, 0); }
        object value = null;
        if (impParam.ftx != 4) {
          // A value supplied at execution is decoded from the bytes collected by SQLPutData. Types
          // -8 and 1 use the NCB.k and NCB.B encodings, and other types go through NrW. No
          // collected bytes gives NCT.vY.
          if (appParam.h(startRecord)) {
            if (impParam.ftl == null) { return NCT.vY; }
            switch (appParam.fuc) {
              case -8: value = NCu.b(NCB.k).GetString(impParam.ftl.ToArray()); break;
              case 1: value = NCu.b(System.Math.Max(0, NCB.B)).GetString(impParam.ftl.ToArray()); break;
              default:
                byte[] data = impParam.ftl.ToArray();
                fixed (byte* dataPtr = data) {
                  result = new NrW().H((Nrd)appParam.fuc, new IntPtr(dataPtr), 0, data.Length, odbcVersion, out value, resultCodepage); }
                break; }
          } else {
            // A bound value is read from the application buffer for this array row, taking the
            // bind offset into account. Read errors are posted through Q, and the loop goes on.
            int valueCodepage = 0;
            if (appParam.fuc == -8) {
              valueCodepage = NCB.k;
            } else if (appParam.fuc == 1) {
              valueCodepage = NCB.B; }
            if (appParam != null && (result = appParam.I(appParamDesc.w(), startRecord, bindOffset, odbcVersion, out value, valueCodepage)) != null) { Q(result); } } }
        // Timestamp, date and time structs are turned into KY values, and Npv and NpA values are
        // converted by NpZ. For a timestamp, the fraction O divided by 100 is passed to x; for
        // example, 500000000 becomes 5000000.
        if (value is NpF) {
          NpF timestamp = (NpF)value;
          value = new KY((int)timestamp.m, (int)timestamp.W, (int)timestamp.G, (int)timestamp.Y, (int)timestamp.M, (int)timestamp.T);
          ((KY)value).x((long)(timestamp.O / 100u));
        } else if (value is NpX) {
          NpX date = (NpX)value;
          value = new KY((int)date.P, (int)date.t, (int)date.N);
        } else if (value is Npu) {
          Npu time = (Npu)value;
          // Example: 1:02:03 gives (3600 + 120 + 3) × 10,000,000 = 37,230,000,000 ticks, plus
          // ZY.bgz.
          long ticks = time.t * 10000000L * 3600L + time.N * 10000000L * 60L + time.h * 10000000L + ZY.bgz;
          value = new KY(ticks, false);
        } else if (value is Npv) {
          value = (object)NpZ.Uc((Npv)value, appParam.B);
        } else if (value is NpA) {
          value = NpZ.K((NpA)value); }
        EGZ parameter = null;
        // ftx 1 builds the parameter with flags (16, 0), ftx 2 and 4 with (16, 1), and any other
        // ftx uses the plain constructor.
        switch (impParam.ftx) {
          case 1: parameter = new EGZ(parameterName, 16, 0, value); break;
          case 2: parameter = new EGZ(parameterName, 16, 1, value); break;
          case 4: parameter = new EGZ(parameterName, 16, 1, value); break;
          default: parameter = new EGZ(parameterName, value); break; }
        // The parameter type comes from the APD's C type, verbose type and u. When there is no APD
        // record, 16 is used.
        parameter.h(appParam == null ? 16 : Nrq.x(appParam.fuc, appParam.e, appParam.u));
        parameters.Add(parameter); }
      return result; }

    /// <summary>
    /// Copies procedure output values back into bound buffers. Only IPD records with ftx 4 are
    /// used, each matched by name to a result column. The first row is read and converted into each
    /// record's APD buffer. Conversion errors are posted through Q, and the last one is returned.
    /// </summary>
    private NCG ApplyOutputParameters(EpF statementQuery, ref rq results) {
      NCG res = null;
      if (statementQuery.t() && statementQuery.m() != null) {
        if (results != null && results.Yu() != null) {
          Eql<ErX> markers = statementQuery.m().v();
          List<int> positions = new List<int>();
          Tp index = new Tp(results.Yu());
          // positions gets one entry per IPD record, -1 unless the record's name is a column of
          // the results. The name is the descriptor name y when fue is 0, otherwise the marker at
          // record number - 1, with @ removed.
          foreach (NCZ impParam in impParamDesc.Xw()) {
            int pos = -1;
            if (impParam != null && impParam.ftx == 4) {
              string name;
              if (impParam.fue == 0) {
                name = impParam.y;
              } else {
                int markerIndex = impParam.a() - 1;
                if (markerIndex >= 0 && markerIndex < markers.get_Count()) {
                  name = markers.h(markerIndex).U();
                } else {
                  name = null; } }
              if (name != null) {
                name = name.TrimStart(new char[] { '@' });
                if (index.f(name)) { pos = index.N(name, null); }
              }
            }
            positions.Add(pos); }
          // Results are wrapped in NpT before the first row is read. Bd(-1) is called afterwards
          // on the wrapper, which the caller then keeps as resultSet.
          results = new NpT(results);
          if (results.YP()) {
            foreach (NCZ impParam in impParamDesc.Xw()) {
              int position = positions[impParam == null ? 0 : impParam.a()];
              if (position != -1) {
                object val = results.Bk(position);
                NCZ appParam = appParamDesc.h(impParam.a(), false);
                int bindOffset = 0;
                if (appParamDesc.Xr() != System.IntPtr.Zero) {
                  NCu.s<int>(appParamDesc.Xr(), 0, out bindOffset, 0);
                }
                NpZ converter = new NpZ(maxLength, (ulong)bindOffset, formatProvider, odbcVersion, NCB.k);
                IntPtr lengthPtr, indicatorPtr;
                res = converter.t(val, (NrJ)impParam.e, (Nrd)appParam.e, appParam.p(), appParam.B, appParam.ftn, 0, (int)appParam.ftv, out lengthPtr, appParam.E(), 0, out indicatorPtr, 0);
                if (res != null) { Q(res); } } }
            results.Bd(-1);
          } } }
      return res; }

    /// <summary>
    /// Runs one parameter set. It builds parameters, clears PutData bytes, takes the prepared
    /// command or builds a new one, and runs it directly or through the cache. A run failure
    /// becomes NCG(-1, "HY000", message). If command.h() is true afterwards, the cursor is closed
    /// and a cancellation error returned.
    /// </summary>
    private NCG ExecuteSingle(EpF statementQuery, int startRecord, int executionMode, bool resetCursor, out rq results, ref int realParams) {
      results = null;
      NCG res = null;
      int firstParam = realParams;
      ETW parameters;
      if ((res = BuildParameters(statementQuery, startRecord, firstParam, resetCursor, out parameters)) != null) {
        return res; }
      ClearPutData();
      // A prepared command is used for one run only and then released. The next execution builds a
      // fresh command through the factory.
      if (preparedCommand == null) {
        hm commandFactory = f().Q().Bd();
        try {
          command = commandFactory.Fz(f().Q(), 1, statementQuery.v());
        } catch (System.Exception ex) {
          return NCT.vR.U(ex.Message); }
      } else {
        command = preparedCommand; preparedCommand = null; }
      Eqp statement = statementQuery.m();
      command.v(executionMode >= 0 ? executionMode : 0);
      command.K(parameters);
      bool offline = f().Q().FO("offline", false);
      // When the cache option o().y() is true and the offline setting is off, ErJ statements try
      // the cache first and fall back to the command when the cache fails or returns null. ECF,
      // Erh and ECh statements run on the command and are then applied to the cache. A cache
      // failure invalidates the table through Jm().i.
      bool useCache = f().o().y().HasValue && f().o().y().Value;
      try {
        if (!useCache || offline) {
          results = command.YS(command.E());
        } else if ((object)statement is ErJ) {
          try {
            a(NCJ.I, null, "Executing MSCache query: {0}", new object[] { statementQuery.v() });
            results = f().Jm().i((object)statement as ErJ, parameters);
            if (results != null) {
              a(NCJ.I, null, "Executed MSCache query success.", new object[0]); }
          } catch (System.Exception ex) {
            a(NCJ.I, null, "Executed MSCache query failed: {0}", new object[] { ex.Message }); }
          if (results == null) {
            results = command.YS(command.E()); }
        } else if ((object)statement is ECF || (object)statement is Erh || (object)statement is ECh) {
          results = command.YS(command.E());
          try {
            rq cacheResult = null;
            a(NCJ.I, null, "Executing MSCache update: {0}", new object[] { statementQuery.v() });
            if ((object)statement is ECF)
              cacheResult = f().Jm().K((object)statement as ECF, parameters);
            else if ((object)statement is Erh)
              cacheResult = f().Jm().E((object)statement as Erh, parameters);
            else if ((object)statement is ECh)
              cacheResult = f().Jm().U((object)statement as ECh, parameters);
            if (cacheResult != null && cacheResult.YJ() > 0) {
              a(NCJ.I, null, "Executed MSCache update success.", new object[0]); }
          } catch (System.Exception ex) {
            a(NCJ.I, null, "Executed MSCache update failed: {0}", new object[] { ex.Message });
            f().Jm().i(statement.JH()); } }
        else {
          results = command.YS(command.E()); }
      }
      catch (System.Exception ex) {
        res = new NCG(-1, "HY000", ex.Message); }
      if (command != null && command.h()) {
        CloseCursor();
        return odbcVersion == 3 ? NCT.vu : NCT.M; }
      return res; }

    /// <summary>
    /// Runs every parameter-array row from startRecord as one batch. Rows are added with FT and run
    /// together by FH, and their update counts are summed into a one-value result. Per-row errors
    /// are read back with CY. All but the last are posted through E, and the last is returned.
    /// Example: counts 1, 1, 0 give 2.
    /// </summary>
    private NCG ExecuteBatch(EpF statementQuery, int startRecord, int executionMode, bool resetCursor, out rq results, ref int realParams) {
      results = null;
      NCG res = null;
      NCG lastError = null;
      int totalCount = 0;
      qZ batch = connection.Q().r(statementQuery.m());
      if ((object)batch is vB) {
        try {
          ((vB)(object)batch).uT(statementQuery);
        } catch (System.Exception ex) { return new NCG(-1, "HY000", ex.Message); } }
      try {
        int count = appParamDesc.j();
        for (; startRecord < count; startRecord++) {
          ETW parameters;
          if ((res = BuildParameters(statementQuery, startRecord, realParams, resetCursor, out parameters)) != null)
            return res;
          try {
            batch.FT(query, parameters);
          } catch (System.Exception ex) {
            return new NCG(-1, "HY000", ex.Message); } }
        ClearPutData();
        try {
          int[] counts = batch.FH();
          foreach (int updated in counts) { totalCount += updated; }
        } catch (System.Exception ex) {
          return new NCG(-1, "HY000", ex.Message); }
        count = appParamDesc.j();
        for (int i = 0; i < count; i++) {
          System.Exception error = batch.CY(i);
          res = error == null ? null : NCT.v.U(error.Message);
          if (res != null) {
            if (lastError != null) { E(lastError); }
            lastError = res; } }
      } finally {
        // When the batch is a vB, it gets uT before any rows and Xq in finally. An Xq failure
        // becomes an NCG with code 1 only when no row error was seen.
        if ((object)batch is vB) {
          try {
            ((vB)(object)batch).Xq();
          } catch (System.Exception ex) {
            if (lastError == null) { lastError = new NCG(1, "HY000", ex.Message); } } } }
      results = new EJr(connection == null ? null : connection.Q(), null).j(totalCount).p();
      return lastError; }

    /// <summary>
    /// True only when the table is msysconf (any case) and the select list has exactly two entries,
    /// each named config or nvalue. Example: SELECT Config, nValue FROM MSysConf gives true, and
    /// SELECT Config, Other gives false.
    /// </summary>
    private bool IsMSysConfQuery(ErW select) {
      bool isMSysConf = false,
           isConfigSelect = false;
      string tableName = select.r();
      if (tableName != null && tableName.ToLowerInvariant().Equals("msysconf")) { isMSysConf = true; }
      Eql<Eqv> selectColumns = select.JS();
      if (selectColumns.p() == 2) { isConfigSelect = true; }
      if (isMSysConf && isConfigSelect) {
        EqX<Eqv> enumerator = selectColumns.U();
        try {
          while (enumerator.MoveNext()) {
            Eqv selectColumn = enumerator.get_Current();
            string columnName = selectColumn.f().ToLowerInvariant();
            if (columnName.Equals("config") || columnName.Equals("nvalue")) {
              continue; }
            isConfigSelect = false; }
        } finally {
          if (enumerator != null) { ((IDisposable)enumerator).Dispose(); } } }
      return isMSysConf ? isConfigSelect : false; }

    private NCG Execute() {
      var result = ExecuteQuery(true);
      return result; }

    /// <summary>
    /// Clears prior metadata without closing the result set. resultSet is passed as the out
    /// argument, so it is replaced, and it is null after a failed run. One parameter row runs
    /// through ExecuteSingle and several through ExecuteBatch. Output parameters are then applied,
    /// a row cursor is created, and the columns are described.
    /// </summary>
    private NCG ExecuteQuery(bool resetCursor) {
      ResetResults(false);
      NCG[] results = new NCG[appParamDesc.j()];
      if (appParamDesc.j() > 0 && query != null) {
        int realParams = 1;
        if (appParamDesc.j() == 1) {
          results[0] = ExecuteSingle(query, 0, 0, resetCursor, out resultSet, ref realParams);
        } else {
          results[0] = ExecuteBatch(query, 0, 0, resetCursor, out resultSet, ref realParams); }
        if (resultSet != null) {
          ApplyOutputParameters(query, ref resultSet);
          rowCursor = new EKZ(f().Q(), resultSet);
          DescribeColumns(resultSet.Yu()); }
        // The IPD status array gets one short per parameter row: 0 when that entry of results is
        // null, 5 otherwise. Only results[0] is filled in this method.
        if (impParamDesc.v() != System.IntPtr.Zero) {
          for (int i = 0; i < results.Length; i++) {
            short status = (results[i] == null) ? (short)0 : (short)5;
            NCu.a(status, impParamDesc.v(), i * 2); } }
        if (impParamDesc.Xj() != System.IntPtr.Zero) {
          NCu.w(appParamDesc.j(), impParamDesc.Xj(), 0); } }
      return results[0]; }

    /// <summary>
    /// Creates four implicit descriptors from the connection. The row descriptors are linked back
    /// to this statement with Xm(this). Application descriptors get j(1) and implementation
    /// descriptors j(2). retrieveData starts at 1, cursorSensitivity at -2, and the other options
    /// at 0.
    /// </summary>
    private void Initialize(NCN nativeConnection) {
      connection = nativeConnection;
      command = null;
      resultSet = null;
      query = null;
      resultCodepage = 0;
      cancelled = false;
      pendingParameter = -1;
      pendingRecord = -1;
      statementCursorName = null;
      appParamDesc = implicitAppParamDesc = nativeConnection.JU();
      appParamDesc.j(1);
      appRowDesc = implicitAppRowDesc = nativeConnection.JU();
      appRowDesc.Xm(this);
      appRowDesc.j(1);
      asyncEnable = 0;
      cursorScrollable = 0;
      cursorSensitivity = -2;
      cursorType = 0;
      enableAutoIpd = 0;
      fetchBookmarkPtr = System.IntPtr.Zero;
      impParamDesc = implicitImpParamDesc = nativeConnection.JU();
      impParamDesc.j(2);
      impRowDesc = implicitImpRowDesc = nativeConnection.JU();
      impRowDesc.Xm(this);
      impRowDesc.j(2);
      keysetSize = 0;
      maxLength = 0;
      maxRows = 0;
      metadataId = 0;
      noScan = 0;
      queryTimeout = 0;
      retrieveData = 1; simulateCursor = 0; useBookmarks = 0; rowsetSize = 0;
      // The ODBC version is read from the connection. fri turns off detailed logging when the
      // connection's frz level is below NCJ.R.
      odbcVersion = connection.E().t(); fri = connection.frz < NCJ.R;
      try {
        if (!string.IsNullOrEmpty(connection.o().D()))
          formatProvider = CultureInfo.GetCultureInfo(connection.o().D());
      }
      catch (System.Exception) { formatProvider = null; } }

    /// <summary>
    /// Reads up to a rowset of rows into the ARD buffers. It writes per-row status and the
    /// processed count, then turns error counts into a return code. Leftover GetData state is reset
    /// first.
    /// </summary>
    private unsafe int Fetch(byte* rowsFetched, byte* rowStatus) {
      ResetColumnData();
      if (resultSet == null) {
        return E(NCT.ve); }
      if (cancelled) {
        return E(odbcVersion == 3 ? NCT.vu : NCT.M); }
      NpK converter = null;
      System.Text.StringBuilder log = null;
      ulong bindOffset = 0UL;
      int bindType = appRowDesc.w();
      // The row count is appRowDesc.j(), limited by maxRows when that is not 0. Example: j() 10
      // and maxRows 3 gives 3.
      int rowCount = maxRows == 0 ? appRowDesc.j() : System.Math.Min(appRowDesc.j(), maxRows);
      int errorRows = 0, processedRows = 0;
      for (int row = 0; row < rowCount; row++) {
        NCG rowError = null, columnError = null;
        if (!fri) {
          log = new System.Text.StringBuilder();
          if (converter != null) { converter.c(log); } }
        try {
          // Running out of rows on the first row returns NCT.vT at once. On a later row the status
          // is 3, and that row counts neither as processed nor as an error.
          if (!resultSet.YP()) {
            rowError = NCT.vT;
            if (row == 0) {
              return E(rowError); } }
        } catch (System.Exception ex) {
          rowError = NCT.v.U(ex.Message);
          if (log != null) { log.Append("Fetching Next Row Error:").Append(ex.Message); } }
        if (rowError == null) {
          if (rowCursor != null) { rowCursor.x(); }
          int resultColumns = resultSet.YX();
          // Column 0 is skipped, and the loop stops at the first column numbered beyond the result
          // set's column count.
          foreach (NCZ column in appRowDesc.Xw()) {
            NCG error = null;
            if (column == null) continue;
            if (column.a() == 0) continue;
            if (column.a() > resultColumns) break;
            NCZ impColumn = impRowDesc.h(column.a(), false);
            if (converter == null) {
              // The converter is set up once per call, on the first column, with the bind type and
              // the bind offset read from Xr(). An unreadable offset becomes that column's error.
              if (appRowDesc.Xr() != System.IntPtr.Zero) {
                try {
                  bindOffset = NCu.l((byte*)(void*)appRowDesc.Xr());
                } catch { error = NCT.v.U("The memory of SQL_ATTR_ROW_BIND_OFFSET_PTR could not be 'read'"); } }
              converter = GetDataConverter(odbcVersion, maxLength, formatProvider);
              converter.E((ulong)(uint)bindType);
              converter.s(bindOffset);
              converter.c(log); }
            if (error == null) {
              Npi data = ((NpJ)this).t(column.a());
              if (data == null) {
                error = NCT.vs; }
              if (error == null) {
                // Target type 99 means the column's default C type.
                int targetType = column.e == 99 ? data.P : column.e;
                int length = converter.j(resultSet, data, targetType, row, (byte*)(void*)column.ftn, column.ftv, column, impColumn);
                if (length == NpK.e) {
                  error = converter.U();
                } else if (data.fvp != null) {
                  error = NCT.vi; }
                // Leftover bytes (fvp set) give NCT.vi, which is posted, but the row still
                // succeeds. Only errors whose h() is -1 fail the row. A null value with no
                // indicator pointer gives NCT.vJ and stops that row's columns.
                if (error == null || error.h() != -1) {
                  if (column.E() == System.IntPtr.Zero) {
                    if (length == -1) {
                      error = NCT.vJ;
                      Q(error);
                      columnError = error;
                      break; }
                  } else {
                    try {
                      // The indicator stride is bindType for row-wise binding and pointer size
                      // otherwise. Example: bindType 0 in a 64-bit process puts row 3 at byte 24,
                      // and bindType 40 puts it at byte 120.
                      NCu.c(length, (byte*)(void*)column.E() + bindOffset, row * (bindType > 0 ? bindType : System.IntPtr.Size));
                    } catch {
                      error = NCT.u.U("The memory of strLen_or_Ind can't be written");
                      Q(error);
                      columnError = error;
                      break; } } } } }
            if (error != null) {
              Q(error);
              if (error.h() == -1) {
                columnError = error; } } } }
        // Status 0 marks a good row, 3 a row past the end, and 5 a failed row. Each status takes
        // two bytes per row in both status arrays.
        short status = 0;
        if (rowError == null && columnError == null) {
          status = 0;
          processedRows++; } else if (NCT.vT.Equals(rowError)) {
          status = 3; } else {
          if (rowError != null) {
            Q(rowError); }
          status = 5; processedRows++; errorRows++; }
        if (rowStatus != null) { try { NCu.f(status, rowStatus, row * 2); } catch { if (log != null) { log.AppendLine("Internal Warning: Unable to write the ptrArrayStatus"); } } }
        if (impRowDesc.v() != System.IntPtr.Zero) { try { NCu.a(status, impRowDesc.v(), row * 2); } catch { if (log != null) { log.AppendLine("Internal Warning: Unable to write the SQL_ATTR_ROW_STATUS_PTR"); } } }
        if (log != null) { if (rowError != null) { log.AppendLine(rowError.U()); } a(NCJ.G, null, log.ToString(), new object[0]); } }
      if (rowsFetched != null) { try { NCu.c(processedRows, rowsFetched, 0); } catch { if (log != null) { log.AppendLine("Internal Warning: Unable to write the ptrRowsProcessed"); } } }
      if (impRowDesc.Xj() != System.IntPtr.Zero) { try { NCu.w(processedRows, impRowDesc.Xj(), 0); } catch { if (log != null) { log.AppendLine("Internal Warning: Unable to write the SQL_ATTR_ROW_PROCESSED_PTR"); } } }
      int resultCode = 0;
      // With a one-row rowset, any error gives -1. With larger rowsets, no errors give 0, all
      // processed rows failing gives -1, and a mix gives 1. Example: 10 processed rows with 2
      // errors return 1.
      if (rowCount == 1) {
        if (errorRows == 0) {
          resultCode = 0;
        } else {
          resultCode = -1; }
      } else {
        if (errorRows == 0) {
          resultCode = 0;
        } else {
          if (errorRows == processedRows) {
            resultCode = -1;
          } else {
            resultCode = 1; } } }
      return resultCode; }

    /// <summary>
    /// Writes IRD records from result columns. Ordinals are treated as zero-based unless the first
    /// column's ordinal is above 0. Example: ordinals 0, 1, 2 fill records 1, 2, 3. Cached column
    /// state is dropped in every case.
    /// </summary>
    private void DescribeColumns(EGN[] resultColumns) {
      if (resultColumns != null) {
        bool zeroBased = true;
        if (resultColumns != null && resultColumns.Length > 0) {
          int firstOrdinal = resultColumns[0].f();
          if (firstOrdinal > 0) {
            zeroBased = false; } }
        foreach (EGN describedColumn in resultColumns) {
          int ordinal = describedColumn.f();
          if (zeroBased) { ordinal++; }
          NCZ record = impRowDesc.h(ordinal, true);
          DescribeColumn(record, describedColumn); } }
      columnData = null;
    }

    /// <summary>
    /// Maps the internal type to an SQL type and then to a type valid for this ODBC version and the
    /// connection options. A type with no valid mapping throws. Size is computed through NCS for
    /// the source type, the valid type and the column's TQ() in turn. Precision, scale, display
    /// size and octet length are derived from it in that order, each feeding the next.
    /// </summary>
    private void DescribeColumn(NCZ record, EGN describedColumn) {
      if (describedColumn != null) {
        int sqlType = NCS.r(NCp.Internal, NCp.Sql, describedColumn.K(), 12);
        int validType = NCS.j(sqlType, odbcVersion, describedColumn.D(), f().o());
        if (0 == validType) {
          throw new System.SystemException(iY.i("Invalid data type", new object[0])); }
        var typeInfo = new NCY();
        NCS.s(validType, ref typeInfo);
        long columnSize = NCS.m(sqlType, (long)describedColumn.D(), describedColumn.j());
        if (validType != sqlType) {
          columnSize = NCS.f(NCr.ColumnSize, sqlType, columnSize, -1, -1); }
        columnSize = NCS.f(NCr.ColumnSize, validType, columnSize, -1, -1);
        columnSize = NCS.w(validType, columnSize, describedColumn.TQ(), f().o());
        short precision = (short)NCS.f(NCr.Precision, validType, columnSize, describedColumn.j(), -1);
        short scale = (short)NCS.f(NCr.Scale, validType, columnSize, (int)precision, describedColumn.i());
        long displaySize = NCS.f(NCr.DisplaySize, validType, columnSize, (int)precision, (int)scale);
        long octetLength = NCS.f(NCr.OctetLength, validType, columnSize, (int)precision, (int)scale);
        octetLength = NCS.Q(validType, octetLength);
        string baseColumnName = describedColumn.w();
        string label = describedColumn.Lq();
        if (string.IsNullOrEmpty(label))
          label = baseColumnName;
        string baseTableName = describedColumn.s();
        string tableName = describedColumn.Lk();
        if (string.IsNullOrEmpty(tableName))
          tableName = baseTableName;
        record.e = (short)validType;
        record.K((short)typeInfo.E());
        record.ftp = displaySize;
        record.k = typeInfo.K();
        record.O = label;
        record.ftr = columnSize;
        record.fts = typeInfo.l();
        record.ftt = typeInfo.a();
        record.w = typeInfo.c();
        record.y = label;
        record.g = baseColumnName;
        record.P = (short)(describedColumn.Z() ? 1 : 0);
        record.l(typeInfo.N());
        record.ftv = octetLength;
        record.ftw = System.IntPtr.Zero;
        record.b(precision);
        record.B = scale;
        record.t = 0;
        record.ftz = describedColumn.U();
        record.fua = typeInfo.s();
        record.fub = tableName;
        record.A = baseTableName;
        record.fuc = (short)validType;
        record.fud = typeInfo.r();
        record.fuf = (short)(describedColumn.Tf() ? 0 : 1);
        // fue is 1 when the column has no label. BuildParameters and ApplyOutputParameters use a
        // descriptor's own name only when fue is 0.
        record.fue = (short)(string.IsNullOrEmpty(record.y) ? 1 : 0);
      }
    }

    /// <summary>
    /// Clears the leftover bytes and offsets of every cached column, so that a new row or a new
    /// fetch starts each value from the beginning.
    /// </summary>
    private void ResetColumnData() {
      if (columnData != null) {
        for (int i = 0; i < columnData.Length; i++) {
          Npi data = columnData[i];
          if (data != null && data.fvp != null) {
            data.Y = 0;
            data.fvp = null;
          }
        }
      }
    }

    private void CloseCursor() { ResetResults(true); }

    /// <summary>
    /// Only closeResultSet closes and drops the result set. Prepared metadata, codepage, IRD
    /// records and GetData state are cleared either way.
    /// </summary>
    private void ResetResults(bool closeResultSet) {
      if (closeResultSet) {
        if (resultSet != null) {
          try {
            resultSet.YT();
          } catch (System.Exception) {
          } }
        resultSet = null;
      }
      preparedMetadata = null;
      resultCodepage = 0;
      impRowDesc.Xv();
      ResetColumnData(); }

    /// <summary>
    /// Used before each new query or catalog call. It closes the cursor, clears the cancel flag,
    /// and calls PL on both commands, ignoring their exceptions.
    /// </summary>
    private void ResetStatement() {
      CloseCursor();
      cancelled = false;
      if (command != null) {
        try { command.PL(); } catch { }
      }
      if (this.preparedCommand != null) {
        try { this.preparedCommand.PL(); } catch { } } }

    /// <summary>
    /// Finds the first IPD record whose APD record wants data for recordNumber (h is true) but has
    /// no collected bytes, and records it in pendingParameter and pendingRecord. An IPD record
    /// without an APD record also returns NCT.vY. Null means every parameter is ready.
    /// </summary>
    private NCG FindDataAtExecParameter(int recordNumber) {
      List<NCZ> impParams = new List<NCZ>();
      foreach (NCZ impParam in impParamDesc.Xw()) { impParams.Add(impParam); }
      foreach (NCZ impParam in impParams) {
        if (impParam == null) continue;
        NCZ appParam = appParamDesc.h(impParam.a(), false);
        NCZ ipd = impParamDesc.h(impParam.a(), false);
        if (ipd != null && appParam == null) { return NCT.vY; }
        if (appParam != null && appParam.h(recordNumber)) {
          if (ipd != null && ipd.ftl == null) {
            pendingParameter = impParam.a();
            pendingRecord = recordNumber;
            return NCT.vY; }
        }
      }
      return null; }

    /// <summary>
    /// Tries three sources in order. First comes the provider's prepared command when the
    /// AllowPreparedStatement setting and provider support allow it. Next, for Exec queries when
    /// o().N() is true, the statement runs through ExecuteSingle in mode 2. Otherwise a metadata
    /// query is built from the statement, run in mode 2, and its columns returned.
    /// </summary>
    private EGA GetPreparedMetadata(EpF statementQuery) {
      if (statementQuery == null) { return null; }
      YT provider = f().Q();
      hm commandFactory = provider.Bd();
      if (provider.FO("AllowPreparedStatement", false) && provider.CF(EGS.SupportsPreparedStatements, true)) {
        this.preparedCommand = commandFactory.Fz(provider, 1, statementQuery.v());
        this.preparedCommand.PJ();
        if (this.preparedCommand.x() == null) { this.preparedCommand = null; } else { return this.preparedCommand.x(); } }
      if (query.j() == ErA.Exec && f().o().N()) {
        int realParams = 1;
        rq results;
        this.ExecuteSingle(query, 0, 2, true, out results, ref realParams);
        return new EGA(EGi.m(results.Yu()), null); }
      string metadataSql = null;
      if (statementQuery.w() != null) {
        metadataSql = statementQuery.v();
      } else if (statementQuery.Xt() != null) {
        // Builds SELECT [c1], [c2] FROM the table written by JH().E('[', ']'). Example: columns
        // Name and Qty give SELECT [Name], [Qty] FROM followed by that table text.
        System.Text.StringBuilder select = new System.Text.StringBuilder();
        EqX<Eqv> enumerator = query.m().JS().U();
        try {
          while (enumerator.MoveNext()) {
            Eqv column = enumerator.get_Current();
            if (select.Length == 0) {
              select.Append("SELECT [").Append(column.f()).Append("]");
            } else {
              select.Append(", [").Append(column.f()).Append("]");
            }
          }
        } finally {
          if (enumerator != null) { ((IDisposable)enumerator).Dispose(); }
        }
        if (select.Length > 0) {
          select.Append(" FROM ").Append(query.m().JH().E('[', ']'));
          metadataSql = select.ToString(); }
      } else if (statementQuery.Xw() != null) {
        // Selects the statement's own columns plus every column named in its condition, as
        // collected by CollectColumns, from the same table.
        ENX<Eqv> conditionColumns = new ENX<Eqv>();
        CollectColumns(query.m().Jn(), conditionColumns);
        ErJ selectStatement = new ErJ((rF)null);
        selectStatement.XI(query.m().JH());
        selectStatement.JS().f(query.m().JS());
        selectStatement.JS().f(conditionColumns);
        if (selectStatement.JS().get_Count() > 0) {
          metadataSql = EqY.r().UD(selectStatement); } }
      if (string.IsNullOrEmpty(metadataSql)) { return null; }
      BG metadataCommand = new EdY();
      metadataCommand.r(provider);
      metadataCommand.c(1); metadataCommand.Yn(EpF.s(metadataSql)); metadataCommand.v(2);
      metadataCommand.PW();
      var metadataResults = metadataCommand.YS(metadataCommand.E());
      return new EGA(EGi.m(metadataResults.Yu()), null); }

    /// <summary>
    /// Parses the text with the dialect from the SqlDialect setting, or the default dialect. Unless
    /// the provider passes text through, procedure calls are rewritten, and with enableAutoIpd 1
    /// one IPD record is created per marker. An error there becomes NCT.vR but does not stop the
    /// access check. A query on msysconf config entries ends with an error.
    /// </summary>
    private NCG PrepareQuery(string sql, int codepage) {
      NCG res = null;
      object dialect = JJT.C.l(EGS.SqlDialect);
      rF sqlDialect = dialect is rF ? (rF)dialect : EpF.s();
      query = EpF.Q(sql, sqlDialect);
      bool passthrough = connection.Q().UH();
      resultCodepage = codepage;
      if (!passthrough) {
        try {
          this.PrepareProcedureCall(sql, codepage);
          if (enableAutoIpd == 1 && query != null) {
            Eql<ErX> markers = query.m().v();
            for (int i = 0; i < markers.get_Count(); i++) {
              impParamDesc.h(i + 1, true);
            }
          } }
        catch (System.Exception ex) {
          res = NCT.vR.U(ex.Message); }
      }
      // Access check through bH. A failure here returns at once and replaces any earlier
      // preparation error.
      NCG accessError = bH(f(), query);
      if (accessError != null) { return accessError; }
      try {
        if (query != null) {
          // For an msysconf config query, o().s(false) is called. If o().y() is still unset, it is
          // set to false, then to true when SupportAccessLinkedMode is on (the default) and the
          // UseCache setting is not on with UseCacheInAccessLinkedMode off. The call then returns
          // NCT.vK for ODBC 3 and later, or NCT.z for older versions.
          if (query.w() != null && IsMSysConfQuery(query.w())) {
            f().o().s(false);
            if (!f().o().y().HasValue) {
              f().o().Q(new bool?(false));
              if (oA.PP(connection.Q().BY("SupportAccessLinkedMode"), true)) {
                if (!(JJT.C.K(EGS.UseCache) && !oA.PP(connection.Q().BY("UseCacheInAccessLinkedMode"), false))) {
                  f().o().Q(new bool?(true)); } } }
            string message = "The MSysConf table is not supported by this ODBC driver.";
            return (odbcVersion >= 3) ? NCT.vK.U(message) : NCT.z.U(message); } }
      } catch (System.Exception ex) {
        preparedMetadata = null;
        res = NCT.vR.U(ex.Message);
        if (!(ex is Kr)) { res = new NCG(NCT.vR.h(), NCT.vR.f(), ex.Message == null ? NCT.vR.U() : ex.Message); } }
      return res; }

    /// <summary>
    /// Rewrites Exec, Call and unknown statements into an EXEC with named arguments. Unknown text
    /// loses its braces and leading "? =", gets an EXEC prefix when it names a known procedure, and
    /// is parsed again. Each marker or literal is then paired with the procedure's parameter at the
    /// same position.
    /// </summary>
    private void PrepareProcedureCall(string sql, int codepage) {
      ErA statementKind = query.j();
      if (!((statementKind == ErA.Unknown) || (statementKind == ErA.Exec) || (statementKind == ErA.Call))) { return; }
      object dialect = JJT.C.l(EGS.SqlDialect);
      rF sqlDialect = dialect is rF ? (rF)dialect : EpF.s();
      if (connection.Q().UH()) { return; }
      // Example: {? = call P(?)} is trimmed to " call P(?)". Its next token is call, so no prefix
      // is added.
      if (query.j() == ErA.Unknown) {
        ErS tokenizer = new ErS(sql);
        Err token = tokenizer.E();
        String callText = sql;
        if (token.bon.Equals("{")) {
          callText = callText.Trim().Trim(new char[] { '{', '}' });
          token = tokenizer.E();
          if (token.N("?")) {
            token = tokenizer.E();
            if (token.N("=")) {
              callText = callText.Trim().Trim(new char[] { '?' }).Trim().Trim(new char[] { '=' });
              token = tokenizer.E(); }
          } }
        // Without call, exec or execute as the leading keyword, EXEC is added only when the
        // provider's x(null, null, null) list reports the text through f.
        if (!(token.N("call") || token.N("exec") || token.N("execute"))) {
          if (f().Q().x(null, null, null).f(callText)) {
            callText = "EXEC " + callText; } }
        query = EpF.Q(callText, sqlDialect);
      }
      Exception error = query.a();
      if (error != null) {
        throw error; }
      ErA kind = query.j();
      if (kind != ErA.Exec && kind != ErA.Call) { return; }
      Eqp statement = query.m();
      // Argument i is assigned to procedure parameter i. A marker becomes @name, and any other
      // value keeps its literal text. Arguments beyond either list are dropped.
      ENh procedureParameters = new ENh(GetProcedureParameters(statement.JH()));
      Eql<Eqv> assignments = new Eql<Eqv>();
      for (int i = 0; i < procedureParameters.U(); i++) {
        string parameterName = null;
        ErX value = null;
        if ((object)statement is EqT) {
          Eql<ErX> markers = statement.v();
          if (i < markers.get_Count()) {
            parameterName = ((Gh<ETK>)procedureParameters).y(i).w();
            if (markers.h(i).c()) {
              value = new ErX("@" + parameterName, (Erm)null);
            } else {
              value = new ErX(markers.h(i).LF()); } }
        } else if ((object)statement is ECG) {
          Eql<Eqv> columns = statement.JS();
          if (i < columns.get_Count()) {
            parameterName = columns.h(i).f().TrimStart(new char[] { '@' });
            if (((object)columns.h(i).LB() as ErX).c()) {
              value = new ErX("@" + parameterName, (Erm)null);
            } else {
              value = new ErX(columns.h(i).LB().LF()); } } }
        if (parameterName != null && value != null) {
          assignments.Add(new ECm(parameterName, (EqF)value)); }
      }
      ECG execStatement = new ECG(statement.JH(), assignments, (rF)null);
      EqY writer = EqY.r();
      string execSql = writer.UD(execStatement);
      query = EpF.Q(execSql, sqlDialect);
    }

    /// <summary>
    /// Reads the procedure's parameters from the provider. A failure is logged and treated as a
    /// procedure with no parameters.
    /// </summary>
    private ETK[] GetProcedureParameters(ErC procedure) {
      ETK[] parameters;
      try {
        parameters = f().Q().FS(procedure.i(), procedure.K(), procedure.E());
      } catch (Exception ex) {
        a(NCJ.R, null, "Error: GetProcedureParameters, '{0}' ", new object[] { ex.Message });
        parameters = new ETK[0];
      }
      return parameters;
    }

    /// <summary>
    /// When the catalog is null and the schema equals Y.l, both are replaced by the connection's
    /// current catalog (K) and schema (r).
    /// </summary>
    private void ResolveCurrentSchema(ref string catalogName, ref string schemaName) {
      if (catalogName == null && rto200H.Y.l.Equals(schemaName)) {
        catalogName = f().K();
        schemaName = f().r();
      }
    }

    /// <summary>
    /// Removes one leading @, and leaves null or unprefixed names unchanged.
    /// </summary>
    private string TrimParameterPrefix(string columnName) {
      if (columnName != null && columnName.StartsWith("@")) {
        return columnName.Substring(1);
      }
      return columnName;
    }

    /// <summary>
    /// Lists catalogs in the five-column SQLTables shape: the catalog name and four nulls. No rows
    /// are added when catalogs are unsupported (bit 1 of Jo).
    /// </summary>
    private rq GetCatalogs() {
      var catalogs = new Npq();
      catalogs.x(f().Q());
      catalogs.Ou();
      if ((f().Jo() & 1) > 0) {
        EGJ[] providerCatalogs = f().Q().BL();
        foreach (EGJ catalog in providerCatalogs) {
          dBG row = new dBG();
          row.Add((object)catalog.v());
          row.Add((object)null);
          row.Add((object)null);
          row.Add((object)null);
          row.Add((object)null);
          catalogs.D(row);
        }
      }
      return catalogs.K(connection.Q()); }

    /// <summary>
    /// Lists schemas in the same five-column shape with the name in column 1. The schemaName
    /// argument is not used, and the provider is asked with BP(null).
    /// </summary>
    private rq GetSchemas(string schemaName) {
      var schemas = new Npq();
      schemas.x(f().Q());
      schemas.Ou();
      if ((f().Jr() & 1) > 0) {
        ETd[] providerSchemas = f().Q().BP(null);
        foreach (ETd schema in providerSchemas) {
          dBG row = new dBG();
          row.Add((object)null);
          row.Add((object)schema.Q());
          row.Add((object)null);
          row.Add((object)null);
          row.Add((object)null);
          schemas.D(row);
        }
      }
      return schemas.K(connection.Q()); }

    /// <summary>
    /// Lists the JI() type names and then the Jd() names, each as a row with only the TABLE_TYPE
    /// column set.
    /// </summary>
    private rq GetTableTypes() {
      var tableTypes = new Npq();
      tableTypes.x(f().Q());
      tableTypes.Ou();
      EKW typeNames = f().Q().Up();
      foreach (string typeName in typeNames.JI()) {
        dBG row = new dBG();
        row.Add((object)null);
        row.Add((object)null);
        row.Add((object)null);
        row.Add((object)typeName);
        row.Add((object)null);
        tableTypes.D(row);
      }
      foreach (string typeName in typeNames.Jd()) {
        dBG row = new dBG();
        row.Add((object)null);
        row.Add((object)null);
        row.Add((object)null);
        row.Add((object)typeName);
        row.Add((object)null);
        tableTypes.D(row);
      }
      return tableTypes.K(connection.Q()); }

    /// <summary>
    /// Queries sys_tables for the five SQLTables columns. Catalog, schema and table become LIKE
    /// conditions only when their escaped filters are non-empty. Table types become equality
    /// conditions joined by OR. All conditions are joined by AND.
    /// </summary>
    private rq QueryTables(string catalogName, string schemaName, string tableName, string[] tableTypes) {
      char[] escapeChars = (metadataId == 1) ? new char[] { '%', '_', '^', '[', ']', '\\' } : new char[] { '^', '[', ']' };
      string catalogFilter = oA.xF(catalogName, escapeChars);
      string schemaFilter = oA.xF(schemaName, escapeChars);
      string tableFilter = oA.xF(tableName, escapeChars);
      Eql<Eqv> selectColumns = new Eql<Eqv>();
      selectColumns.Add(new ECm("CatalogName", "TABLE_CAT"));
      selectColumns.Add(new ECm("SchemaName", "TABLE_SCHEM"));
      selectColumns.Add(new ECm("TableName", "TABLE_NAME"));
      selectColumns.Add(new ECm("TableType", "TABLE_TYPE"));
      selectColumns.Add(new ECm("Description", "REMARKS"));
      List<ECd> conditions = (List<ECd>)new ENX<ECd>();
      if (!oA.GK(catalogFilter)) { conditions.Add((ECd)ErG.j("CatalogName", EoY.Like, catalogFilter)); }
      if (!oA.GK(schemaFilter)) { conditions.Add((ECd)ErG.j("SchemaName", EoY.Like, schemaFilter)); }
      if (!oA.GK(tableFilter)) { conditions.Add((ECd)ErG.j("TableName", EoY.Like, tableFilter)); }
      if (tableTypes != null && (tableTypes.Length > 0)) {
        ENX<ECd> typeConditions = new ENX<ECd>();
        foreach (string type in tableTypes) { typeConditions.Add(ErG.j("TableType", EoY.Equal, type.Trim(new char[] { '\'' }))); }
        conditions.Add(ErG.t(typeConditions, EpK.Or));
      }
      var condition = ErG.t(conditions, EpK.And);
      var tablesQuery = Npl.m(f().Q(), new ErC("sys_tables"), selectColumns, condition);
      var tables = tablesQuery.YS(ETW.O);
      return tables; }

    /// <summary>
    /// Queries sys_tablecolumns with a filter per name column. The catalog is passed as given,
    /// while schema, table and column are escaped by oA.xF first. Callers look up the result
    /// columns by name through Tp.
    /// </summary>
    private rq QueryTableColumns(string catalogName, string schemaName, string tableName, string columnName) {
      char[] escapeChars = (metadataId == 1) ? new char[] { '%', '_', '^', '[', ']', '\\' } : new char[] { '^', '[', ']' };
      string schemaFilter = oA.xF(schemaName, escapeChars);
      string tableFilter = oA.xF(tableName, escapeChars);
      string columnFilter = oA.xF(columnName, escapeChars);
      ENX<string> names = new ENX<string>();
      names.Add("CatalogName");
      names.Add("SchemaName");
      names.Add("TableName");
      names.Add("ColumnName");
      ENX<string> values = new ENX<string>();
      values.Add(catalogName);
      values.Add(schemaFilter);
      values.Add(tableFilter);
      values.Add(columnFilter);
      var columnsQuery = Npl.t(connection.Q(), "SELECT * FROM sys_tablecolumns", names.Q(), values.Q());
      var columns = columnsQuery.YS(columnsQuery.E());
      return columns; }

    private rq QueryProcedures(string catalogName, string schemaName, string procedureName) {
      var escapeChars = (metadataId == 1) ? new Char[] { '%', '_', '^', '[', ']', '\\' } : new Char[] { '^', '[', ']' };
      string catalogFilter = oA.xF(catalogName, escapeChars);
      string schemaFilter = oA.xF(schemaName, escapeChars);
      string procedureFilter = oA.xF(procedureName, escapeChars);
      ENX<string> names = new ENX<string>();
      names.Add("CatalogName");
      names.Add("SchemaName");
      names.Add("ProcedureName");
      ENX<string> values = new ENX<string>();
      values.Add(catalogFilter);
      values.Add(schemaFilter);
      values.Add(procedureFilter);
      var proceduresQuery = Npl.t(connection.Q(), @"SELECT CatalogName AS PROCEDURE_CAT, SchemaName AS PROCEDURE_SCHEM, ProcedureName AS PROCEDURE_NAME FROM sys_procedures", names.Q(), values.Q());
      var procedures = proceduresQuery.YS(proceduresQuery.E());
      return procedures; }

    /// <summary>
    /// The aliases fix the column positions that SQLPrimaryKeys and SQLForeignKeys read by index: 0
    /// to 3 are the table and column names, 4 is IS_KEY, 5 is IS_FOREIGNKEY, and 6 to 9 name the
    /// referenced column.
    /// </summary>
    private rq QueryKeyColumns(string catalogName, string schemaName, string tableName) {
      var escapeChars = (metadataId == 1) ? new Char[] { '%', '_', '^', '[', ']', '\\' } : new Char[] { '^', '[', ']' };
      string catalogFilter = oA.xF(catalogName, escapeChars);
      string schemaFilter = oA.xF(schemaName, escapeChars);
      string tableFilter = oA.xF(tableName, escapeChars);
      ENX<string> names = new ENX<string>();
      names.Add("CatalogName");
      names.Add("SchemaName");
      names.Add("TableName");
      ENX<string> values = new ENX<string>();
      values.Add(catalogFilter);
      values.Add(schemaFilter);
      values.Add(tableFilter);
      var keysQuery = Npl.t(f().Q(), @"SELECT CatalogName AS TABLE_CAT, SchemaName AS TABLE_SCHEM, TableName AS TABLE_NAME, ColumnName AS COLUMN_NAME, IsKey AS IS_KEY, IsForeignKey AS IS_FOREIGNKEY, ReferencedCatalogName AS REFERENCED_CATALOG_NAME, ReferencedSchemaName AS REFERENCED_SCHEMA_NAME, ReferencedTableName AS REFERENCED_TABLE_NAME, ReferencedColumnName AS REFERENCED_COLUMN_NAME FROM sys_keycolumns",
                            names.Q(), values.Q());
      var keys = keysQuery.YS(keysQuery.E());
      return keys; }

    /// <summary>
    /// Walks a condition tree. A comparison (ECK) adds each side that is a column reference (Eqv),
    /// an ECJ node recurses into both sides, and an ECq node recurses into its single operand.
    /// Other nodes add nothing.
    /// </summary>
    private void CollectColumns(EqF expression, ENX<Eqv> columns)
    {
      if (expression != null) {
        if ((object)expression is ECK) {
          ECK comparison = (object)expression as ECK;
          EqF left = comparison.p();
          EqF right = comparison.y();
          if ((object)left is Eqv) {
            columns.Add((Eqv)(object)left); }
          if ((object)right is Eqv) {
            columns.Add((Eqv)(object)right); }
        } else if ((object)expression is ECJ) {
          EqF leftExpression = ((ECJ)(object)expression).Q();
          EqF rightExpression = ((ECJ)(object)expression).N();
          CollectColumns(leftExpression, columns);
          CollectColumns(rightExpression, columns);
        } else if ((object)expression is ECq) {
          CollectColumns(((ECq)(object)expression).f(), columns); } } }

    /// <summary>
    /// Text that is empty or starts with { after spaces, and text that does not parse to a
    /// statement, is returned unchanged. Otherwise the statement is written back by a writer chosen
    /// from the SqlDialect setting: an rF dialect, a dialect name, or a default writer. The default
    /// writer's format wraps {0} in the IdentifierQuoteOpenChar and IdentifierQuoteCloseChar
    /// settings, both defaulting to a double quote.
    /// </summary>
    public static string bI(NCN native, string cmdTxt) {
      if (string.IsNullOrEmpty(cmdTxt)) { return cmdTxt; }
      if (cmdTxt.TrimStart(new char[] { ' ' }).StartsWith("{")) { return cmdTxt; }
      object dialect = JJT.C.l(EGS.SqlDialect);
      rF sqlDialect = dialect is rF ? (rF)dialect : EpF.s();
      EpF parsed = EpF.Q(cmdTxt, sqlDialect);
      Eqp statement = parsed.m();
      if (statement == null) { return cmdTxt; }
      EqY writer = null;
      if (dialect is rF) {
        writer = EqY.U((rF)dialect);
      } else if (dialect is string) {
        writer = EqY.c((string)dialect);
      } else {
        writer = EqY.r();
        Eqd format = writer.c();
        string openQuote = JJT.C.j(EGS.IdentifierQuoteOpenChar, "\"");
        string closeQuote = JJT.C.j(EGS.IdentifierQuoteCloseChar, "\"");
        format.D(openQuote + "{0}" + closeQuote);
        writer.US(format);
      }
      return writer.UD(statement); }

    /// <summary>
    /// Without native.m() nothing is checked. Otherwise hX builds a check command for the query. A
    /// missing command, including one skipped for a null query, or a command whose PM() has bit 4
    /// set, yields NCT.v with native.m().U() as its text.
    /// </summary>
    internal static NCG bH(NCN native, EpF mtkQuery) {
        if (native.m() == null) {
          return null;
        }
        BG check = null;
        if (mtkQuery != null) {
          check = new hX().f(native.Q(), mtkQuery);
        }
        if (check == null || (check.PM() & 4) > 0) {
          return NCT.v.U(native.m().U());
        } else {
          return null;
        }
    }

    /// <summary>
    /// Only the first call builds the converter, using the NCB.B encoding for narrow text and the
    /// NCB.k encoding for wide text. Later calls return it and ignore their arguments.
    /// </summary>
    private NpK GetDataConverter(int version, int maxDataLength, System.IFormatProvider provider) {
      if (dataConverter == null) {
        System.Text.Encoding narrowEncoding = System.Text.Encoding.GetEncoding(NCB.B),
                             wideEncoding = NCu.b(NCB.k);
        dataConverter = new NpK(narrowEncoding, wideEncoding, version, maxDataLength, provider);
      }
      return dataConverter; }

    public static string fuh = "N/A-Trial Version";
  }
}
