/*
 * Implements the statement handle of an ODBC driver: each public method serves one ODBC call, logs
 * its arguments through the connection's logger, calls base K() and turns its maX outcome (null
 * meaning success) into a status code through R. Execution decodes the SQL text, parses it in
 * PrepareStatement (rewriting procedure calls), then RunStatement builds parameters from the
 * parameter descriptors and runs one parameter set or a batch. The result lands in resultSet,
 * which DescribeColumns mirrors into the implementation row descriptor. Fetch and SQLGetData then
 * copy row values into application buffers through a shared mal converter. Catalog functions start
 * with FreeStatement, fill a cursor builder from queries on sys_* tables and expose the built
 * cursor as resultSet. SQLExecute, SQLDescribeParam and SQLNumParams rely on the state left by
 * SQLPrepare.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;

namespace ralvetro {
    /// <summary>The executer for an ODBC statement handle.</summary>
    internal sealed class maS : mgk, mak {
        /// <summary>The parent ODBC connection.</summary>
        private mgS connection;
        /// <summary>The query currently being executed.</summary>
        private UgX executingQuery;
        /// <summary>The query created while preparing the statement.</summary>
        private UgX preparedQuery;
        /// <summary>The result set of the query.</summary>
        private UoD resultSet;
        /// <summary>The result schema known after SQLPrepare.</summary>
        private fYa preparedSchema;
        /// <summary>Provides native data type names.</summary>
        private fwm nativeTypes;
        /// <summary>The parsed statement.</summary>
        private fBf statement;
        /// <summary>The codepage of the statement strings.</summary>
        private int codepage;
        /// <summary>Stores if the cancel function is called.</summary>
        private volatile bool cancelled;
        /// <summary>The parameter that is to be input next by SQLPutData.</summary>
        private int dataAtExecParameter;
        /// <summary>The parameter row that is to be input next by SQLPutData.</summary>
        private int dataAtExecRow;
        /// <summary>The cursor name defined by SQLSetCursorName.</summary>
        private string cursorName;
        /// <summary>Application parameter descriptor.</summary>
        private mgY paramDescriptor;
        /// <summary>Implicitly allocated application parameter descriptor.</summary>
        private mgY defaultParamDescriptor;
        /// <summary>Application row descriptor.</summary>
        private mgY rowDescriptor;
        /// <summary>Implicitly allocated application row descriptor.</summary>
        private mgY defaultRowDescriptor;
        /// <summary>SQL_ATTR_ASYNC_ENABLE.</summary>
        private int asyncEnable;
        /// <summary>SQL_ATTR_CONCURRENCY.</summary>
        private int concurrency;
        /// <summary>SQL_ATTR_CURSOR_SCROLLABLE.</summary>
        private int cursorScrollable;
        /// <summary>SQL_ATTR_CURSOR_SENSITIVITY.</summary>
        private int cursorSensitivity;
        /// <summary>SQL_ATTR_CURSOR_TYPE.</summary>
        private int cursorType;
        /// <summary>SQL_ATTR_ENABLE_AUTO_IPD.</summary>
        private int autoIpd;
        /// <summary>SQL_ATTR_FETCH_BOOKMARK_PTR.</summary>
        private IntPtr fetchBookmarkPtr;
        /// <summary>Implementation parameter descriptor.</summary>
        private mgY implParamDescriptor;
        /// <summary>Implicitly allocated implementation parameter descriptor.</summary>
        private mgY defaultImplParamDescriptor;
        /// <summary>Implementation row descriptor.</summary>
        private mgY implRowDescriptor;
        /// <summary>Implicitly allocated implementation row descriptor.</summary>
        private mgY defaultImplRowDescriptor;
        /// <summary>The state of the bound columns used by SQLGetData.</summary>
        private mjw[] boundColumns;
        /// <summary>SQL_ATTR_KEYSET_SIZE.</summary>
        private int keysetSize;
        /// <summary>SQL_ATTR_MAX_LENGTH.</summary>
        private int maxLength;
        /// <summary>SQL_ATTR_MAX_ROWS.</summary>
        private int maxRows;
        /// <summary>SQL_ATTR_METADATA_ID.</summary>
        private int metadataId;
        /// <summary>SQL_ATTR_NOSCAN.</summary>
        private int noScan;
        /// <summary>SQL_ATTR_QUERY_TIMEOUT.</summary>
        private int queryTimeout;
        /// <summary>SQL_ATTR_RETRIEVE_DATA.</summary>
        private int retrieveData;
        /// <summary>SQL_ATTR_ROW_NUMBER.</summary>
        private int rowNumber;
        /// <summary>SQL_ATTR_SIMULATE_CURSOR.</summary>
        private int simulateCursor;
        /// <summary>SQL_ATTR_USE_BOOKMARKS.</summary>
        private int useBookmarks;
        /// <summary>SQL_ROWSET_SIZE.</summary>
        private int rowsetSize;
        /// <summary>The ODBC version of the application.</summary>
        private int odbcVersion;
        /// <summary>The format provider of the configured locale.</summary>
        private IFormatProvider formatProvider;
        /// <summary>Keeps the position of the cursor.</summary>
        private fpm positioner;
        /// <summary>Converts values into application buffers.</summary>
        private mal dataConverter;
        /// <summary>Set when fetching the next row has failed.</summary>
        private bool fetchFailed;
        /// <summary>Normalize bit column as Bool type.</summary>
        private bool normalizeBitAsBool;

        /// <summary>
        /// Internal constructor.
        /// </summary>
        /// <param name="conn">The parent connection.</param>
        public maS(mgS conn) {
            // All setup is in Initialize, which calls conn.yck() straight away to allocate the
            // four implicit descriptors, so conn must not be null.
            Initialize(conn);
        }

        /// <summary>Returns the parent ODBC connection.</summary>
        [System.Runtime.CompilerServices.SpecialName]
        internal mgS U() {
            // Most methods reach connection settings and properties through this accessor
            // (U().ycI(), U().ycs()), so it relies on the field set in Initialize.
            mgS conn = connection;
            return conn;
        }

        /// <summary>Executes an SQL string.</summary>
        public int F(IntPtr statementText, int textLength, int cp) {
            string text;
            maX error;
            int status;

            // Two trace lines are written when a logger exists: the call arguments, then a dump of
            // the raw statement memory for the given length and codepage.
            bool flag = ycu() == null;
            if(!flag) { ycu().f(mam.i, "SQLExecDirect", "statementText: {0}, textLength: {1}, codepage: {2}", statementText, textLength, cp); }
            flag = ycu() == null;
            if(!flag) { ycu().f(mam.O, (string)null, "Memory Dump(statementText): {0}", statementText, textLength, cp); }

            // FreeStatement runs before the new text is decoded, so the result set, executing
            // query and prepared query of any earlier statement are released even if decoding
            // fails.
            base.K();
            base.K();
            this.FreeStatement();

            error = null;
            // The native text is decoded with the caller's codepage; a decoding failure is
            // returned straight away as a status without parsing anything.
            if((error = mah.Y(statementText, textLength, out text, cp)) != null) {
                return this.R(error);
            }

            flag = ycu() == null;
            if(!flag) { ycu().K(mam.O, "SQLExecDirect", "statementText: {0}", text); }

            text = mah.K(text);
            // PrepareStatement's error is turned into a status first; 0 and 1 (success and success
            // with information) continue to execution, and any other status is returned without
            // running the statement.
            status = this.R(this.PrepareStatement(text, cp));
            if(status != 0 && status != 1) {
                return status;
            }

            // RunStatement() is the named-parameter form, so parameters bound with names are
            // matched by name rather than by position.
            return this.R(RunStatement());
        }

        /// <summary>This function executes a prepared SQL statement.</summary>
        public int q() {
            bool flag = ycu() == null;
            if(!flag) { ycu().M(mam.i, "SQLExecute", ""); }

            base.K();
            // The cancel flag is cleared so that a SQLCancel from an earlier run does not make
            // this run's fetches or SQLPutData calls fail. The statement and any preparedQuery
            // left by SQLPrepare are reused; ExecuteSingle consumes preparedQuery once.
            cancelled = false;
            int status = this.R(RunStatement());
            return status;
        }

        /// <summary>Binds a buffer to a statement parameter.</summary>
        public int C(ushort parameterNumber, short inputOutputType, short valueType, short parameterType, ulong columnSize, short decimalDigits, IntPtr parameterValue, long bufferLength, IntPtr strLenOrInd) {
            int defaultType;
            mjl<mjk> cTypeInfo;
            mjl<mjS> sqlTypeInfo;
            mae appDescriptor, implDescriptor;

            bool flag = ycu() == null;
            if(!flag) { ycu().d(mam.i, "SQLBindParameter", "parameter: {0}, type: {1}, cType: {2}, sqlType: {3}, precision: {4}, scale: {5}, ptr: {6}, bufferLength: {7}, length: {8}", parameterNumber, inputOutputType, valueType, parameterType, columnSize, decimalDigits, parameterValue, bufferLength, strLenOrInd); }

            base.K();

            // Parameter numbers are 1-based; 0 is rejected before any descriptor record is
            // created.
            flag = parameterNumber > 0;
            if(!flag) {
                return this.R(maU.US);
            }

            // A zero SQL type is replaced by type 1 before any lookup, so the type tables below
            // never see 0.
            flag = !(parameterType == 0);
            if(!flag) {
                parameterType = 1;
            }

            // SQL_C_DEFAULT: use the C type that matches the SQL type.
            flag = !(valueType == 99);
            // For SQL_C_DEFAULT the C type is derived from the SQL type: mga.R gives the concise
            // type for this ODBC version and connection settings, and mga.W maps it from the SQL
            // domain to the C domain. A mapping result of 0 means no C type exists, and maU.e is
            // returned.
            if(!flag) {
                defaultType = mga.R(parameterType, odbcVersion, 0, U().ycs());
                valueType = (short)mga.W(mgR.Sql, mgR.C, defaultType, 0);
                flag = !(valueType == 0);
                if(!flag) {
                    return this.R(maU.e);
                }
            }

            // Both the C type and the SQL type must be found in the type tables and pass h();
            // otherwise maU.n is returned and neither descriptor is touched.
            cTypeInfo = mjR.M((mjk)valueType);
            if(cTypeInfo == null || !cTypeInfo.h()) {
                return this.R(maU.n);
            }

            sqlTypeInfo = mjR.X((mjS)parameterType);
            if(sqlTypeInfo == null || !sqlTypeInfo.h()) {
                return this.R(maU.n);
            }

            // Bind the APD
            appDescriptor = paramDescriptor.F((int)parameterNumber, true);
            // Types whose verbose code is 9 or 10 (date and time per the case comments) also pass
            // the D() subcode; every other type passes 0.
            switch(cTypeInfo.U()) {
                case 9:     // date
                case 10:    // time
                    appDescriptor.X(cTypeInfo.U(), (short)cTypeInfo.X(), cTypeInfo.D());
                    break;

                default:
                    appDescriptor.X(cTypeInfo.U(), (short)cTypeInfo.X(), (short)0);
                    break;
            }

            // The APD keeps the raw data pointer, buffer length and indicator pointer;
            // BuildParameters later reads values through them and SQLParamData returns hnp as the
            // data-at-exec token.
            appDescriptor.hnp = parameterValue;
            appDescriptor.m = (int)bufferLength;
            appDescriptor.hnw = strLenOrInd;
            appDescriptor.e(strLenOrInd);
            // Only for C type code 2 with default settings from n() are scale (A) and precision
            // (h) copied in, and each only when that default has a value.
            flag = cTypeInfo.U() != 2 || cTypeInfo.n() == null;
            if(!flag) {
                if(cTypeInfo.n().hqd.HasValue) { appDescriptor.A = cTypeInfo.n().hqd.Value; }
                if(cTypeInfo.n().w.HasValue) { appDescriptor.h(cTypeInfo.n().w.Value); }
            }

            // Bind the IPD
            implDescriptor = implParamDescriptor.F((int)parameterNumber, true);
            implDescriptor.x = inputOutputType;

            switch(sqlTypeInfo.U()) {
                case 9:     // date
                case 10:    // time
                    implDescriptor.X(cTypeInfo.U(), (short)sqlTypeInfo.X(), sqlTypeInfo.D());
                    break;

                default:
                    implDescriptor.X(cTypeInfo.U(), (short)sqlTypeInfo.X(), (short)0);
                    break;
            }

            // Character and binary SQL types store columnSize as the length P, the numeric family
            // stores it as precision via h(), and fixed-size types ignore it.
            switch(sqlTypeInfo.U()) {
                case -10: case -9: case -8:
                case -4: case -3: case -2: case -1:
                case 1: case 12:
                    implDescriptor.P = (int)columnSize;     // column size
                    break;

                case 2: case 3: case 6: case 7: case 8: case 1005:
                    implDescriptor.h((short)columnSize);    // precision
                    break;

                default:
                    // Fixed size types.
                    break;
            }

            // decimalDigits is stored as scale for types 2 and 3, and as precision for the
            // datetime and interval types listed; for all other types it is ignored.
            int sqlType = (int)sqlTypeInfo.X();
            switch(sqlType) {
                case 2: case 3:
                    implDescriptor.A = decimalDigits;
                    break;
                case 92: case 93:
                case 106: case 110: case 112: case 113:
                    implDescriptor.h(decimalDigits);
                    break;
            }

            return this.R((maX)null);
        }

        /// <summary>Binds an application buffer to a column of the result set.</summary>
        public int G(ushort columnNumber, short targetType, IntPtr targetValue, long bufferLength, IntPtr strLenOrInd) {
            mjl<mjk> typeInfo;
            mae descriptor;

            bool flag = ycu() == null;
            if(!flag) { ycu().J(mam.i, "SQLBindCol", "columnNumber: {0}, targetType: {1}, targetValue: {2}, bufferLength: {3}, strLen_or_Ind: {4}", columnNumber, targetType, targetValue, bufferLength, strLenOrInd); }

            base.K();

            flag = columnNumber >= 0;
            if(!flag) {
                return this.R(maU.US);
            }

            // A null buffer unbinds the column.
            flag = targetValue != IntPtr.Zero;
            // A zero buffer pointer means unbind: the ARD record for the column is removed and
            // success returned without checking the C type.
            if(!flag) {
                rowDescriptor.Y(columnNumber);
                return this.R((maX)null);
            }

            typeInfo = mjR.M((mjk)targetType);
            if(typeInfo == null || !typeInfo.h()) {
                return this.R(maU.n);  // Invalid C type
            }

            // The ARD record holds the C type in both hob and d, plus pointer, length and
            // indicator; FetchRowset writes each fetched value through these fields.
            descriptor = rowDescriptor.F((int)columnNumber, true);
            descriptor.x = 4;
            descriptor.hob = targetType;
            descriptor.d = targetType;
            descriptor.hnp = targetValue;
            descriptor.m = (int)bufferLength;
            descriptor.e(strLenOrInd);
            descriptor.hnw = strLenOrInd;
            return this.R((maX)null);
        }

        /// <summary>Performs bulk insertions and bookmark operations.</summary>
        public int F(short operation) {
            maX error;
            maS bulk;

            bool flag = ycu() == null;
            if(!flag) { ycu().K(mam.i, "SQLBulkOperations", "operation: {0}", operation); }

            base.K();
            error = null;

            // Bulk operations need an open result set on this statement; otherwise maU.Ue is
            // returned.
            flag = !(resultSet == null);
            if(!flag) {
                return this.R(maU.Ue);
            }

            // A second statement on the same connection does the insert. This statement's row
            // bindings (ARD and IRD) are copied into its parameter descriptors (APD and IPD), so
            // the buffers bound for fetching become the INSERT parameters.
            bulk = new maS(connection);

            // Copy the bindings of this statement to the new one.
            mgY.p(rowDescriptor, bulk.paramDescriptor);
            mgY.p(implRowDescriptor, bulk.implParamDescriptor);

            // Only SQL_ADD does any work; the bookmark operations return maU.Ua.
            switch(operation) {
                case 4:     // SQL_ADD
                    error = bulk.InsertRow(resultSet, codepage);
                    break;

                case 5:     // SQL_UPDATE_BY_BOOKMARK
                case 6:     // SQL_DELETE_BY_BOOKMARK
                case 7:     // SQL_FETCH_BY_BOOKMARK
                    return this.R(maU.Ua);
            }
            return this.R(error);
        }

        /// <summary>Cancels the processing on a statement.</summary>
        public int M() {
            bool flag = ycu() == null;
            if(!flag) { ycu().M(mam.i, "SQLCancel", ""); }

            base.K();
            // The flag is set before the query is told to cancel; FetchRowset and SQLPutData test
            // it. It is volatile, so a write made on another thread is seen by the thread that is
            // fetching.
            cancelled = true;

            flag = executingQuery == null;
            if(!flag) {
                try {
                    // If the executing query throws while cancelling, the message is only logged
                    // and -1 is returned directly, without going through R.
                    executingQuery.Vw();
                }
                catch(Exception ex) {
                    flag = ycu() == null;
                    if(!flag) { ycu().K(mam.O, "SQLCancel", "Cancel statement failed: {0}", ex.Message); }
                    return -1;
                }
            }

            return 0;
        }

        /// <summary>Closes a cursor that has been opened on a statement and discards pending results.</summary>
        public int R() {
            bool flag = ycu() == null;
            if(!flag) { ycu().M(mam.i, "SQLCloseCursor", ""); }
            base.K();
            // CloseResults closes the result set and resets the IRD, but the parsed statement
            // stays, so SQLExecute can run it again.
            this.CloseResults();
            return this.R((maX)null);
        }

        /// <summary>SQLColumnPrivileges is not supported.</summary>
        public int D(IntPtr catalogName, short nameLength1, IntPtr schemaName, short nameLength2, IntPtr tableName, short nameLength3, IntPtr columnName, short nameLength4, int cp) {
            bool flag = ycu() == null;
            if(!flag) { ycu().d(mam.i, "SQLColumnPrivileges", "szCatalogName: {0}, cbCatalogName: {1}, szSchemaName: {2}, cbSchemaName: {3}, szTableName: {4}, cbTableName: {5}, szColumnName: {6}, cbColumnName: {7}, codepage: {8}", catalogName, nameLength1, schemaName, nameLength2, tableName, nameLength3, columnName, nameLength4, cp); }

            base.K();
            // FreeStatement runs before the unsupported status, so any earlier result set is
            // released even though nothing new is produced.
            this.FreeStatement();
            int status = this.R(maU.Ua);
            return status;
        }

        /// <summary>Returns descriptor information for a column in a result set.</summary>
        public int M(ushort columnNumber, ushort fieldIdentifier, IntPtr characterAttribute, short bufferLength, IntPtr stringLength, IntPtr numericAttribute, int cp) {
            maX error; fYU[] columns; mae descriptor;
            long? numeric;
            string text;

            bool flag = ycu() == null;
            if(!flag) { ycu().f(mam.i, "SQLColAttribute", "columnNumber: {0}, fieldIdentifier: {1}, characterAttribute: {2}, bufferLength: {3}, stringLength: {4}, numericAttribute: {5}, codepage: {6}", columnNumber, fieldIdentifier, characterAttribute, bufferLength, stringLength, numericAttribute, cp); }

            base.K();

            error = null;
            columns = null;

            // Metadata comes from the open result set if there is one, else from the schema found
            // by SQLPrepare; with neither, columns stays null and success is returned with nothing
            // written.
            if(resultSet != null) {
                columns = resultSet.AT();
            }
            else if(preparedSchema != null) {
                columns = preparedSchema.i();
            }

            if(columns != null) {
                // Column numbers run from 1 to the column count; out of range gives maU.US under
                // ODBC 3 and maU.Uw under earlier versions.
                flag = columnNumber > 0 && columnNumber <= columns.Length;
                if(!flag) {
                    return this.R(odbcVersion == 3 ? maU.US : maU.Uw);
                }

                // Load the column metadata
                descriptor = new mae(null, columnNumber - 1);
                FillColumnDescriptor(descriptor, columns[columnNumber - 1]);

                numeric = null;
                text = null;
                if(descriptor != null) {
                    switch(fieldIdentifier) {
                        case 11:    // SQL_DESC_AUTO_UNIQUE_VALUE
                            numeric = (long)descriptor.a;
                            break;
                        case 22:    // SQL_DESC_BASE_COLUMN_NAME
                            text = descriptor.hnm;
                            break;
                        case 23:    // SQL_DESC_BASE_TABLE_NAME
                            text = descriptor.hnn;
                            break;
                        case 12:    // SQL_DESC_CASE_SENSITIVE
                            numeric = (long)descriptor.r;
                            break;
                        case 17:    // SQL_DESC_CATALOG_NAME
                            text = descriptor.hno;
                            break;
                        case 2:     // SQL_DESC_CONCISE_TYPE
                            numeric = (long)descriptor.d;
                            break;
                        // Both count identifiers read the IRD record count, not the length of the
                        // columns array used for the other fields.
                        case 0:     // SQL_COLUMN_COUNT
                        case 1001:  // SQL_DESC_COUNT
                            numeric = (long)implRowDescriptor.ycN();
                            break;
                        case 6:     // SQL_DESC_DISPLAY_SIZE
                            numeric = descriptor.hnr;
                            break;
                        case 9:     // SQL_DESC_FIXED_PREC_SCALE
                            numeric = (long)descriptor.hns;
                            break;
                        case 18:    // SQL_DESC_LABEL
                            text = descriptor.s;
                            break;
                        case 3:     // SQL_COLUMN_LENGTH
                        case 1003:  // SQL_DESC_LENGTH
                            numeric = descriptor.P;
                            break;
                        case 27:    // SQL_DESC_LITERAL_PREFIX
                            text = descriptor.o;
                            break;
                        case 28:    // SQL_DESC_LITERAL_SUFFIX
                            text = descriptor.v;
                            break;
                        case 29:    // SQL_DESC_LOCAL_TYPE_NAME
                            text = descriptor.i;
                            break;
                        case 1:     // SQL_COLUMN_NAME
                        case 1011:  // SQL_DESC_NAME
                            text = descriptor.hnt;
                            break;
                        case 7:     // SQL_COLUMN_NULLABLE
                        case 1008:  // SQL_DESC_NULLABLE
                            numeric = (long)descriptor.hnu;
                            break;
                        case 32:    // SQL_DESC_NUM_PREC_RADIX
                            numeric = descriptor.q();
                            break;
                        case 1013:  // SQL_DESC_OCTET_LENGTH
                            numeric = descriptor.m;
                            break;
                        case 4:     // SQL_COLUMN_PRECISION
                        case 1005:  // SQL_DESC_PRECISION
                            numeric = (long)descriptor.Y();
                            break;
                        case 5:     // SQL_COLUMN_SCALE
                        case 1006:  // SQL_DESC_SCALE
                            numeric = (long)descriptor.A;
                            break;
                        case 16:    // SQL_DESC_SCHEMA_NAME
                            text = descriptor.j;
                            break;
                        case 13:    // SQL_DESC_SEARCHABLE
                            numeric = (long)descriptor.hnz;
                            break;
                        case 15:    // SQL_DESC_TABLE_NAME
                            text = descriptor.hoa;
                            break;
                        case 1002:  // SQL_DESC_TYPE
                            numeric = (long)descriptor.hob;
                            break;
                        case 14:    // SQL_DESC_TYPE_NAME
                            text = descriptor.hoc;
                            break;
                        case 1012:  // SQL_DESC_UNNAMED
                            numeric = (long)descriptor.N;
                            break;
                        case 8:     // SQL_DESC_UNSIGNED
                            // hod holds the unsigned flag when it is known; when it is null, U
                            // falls back to the 0 passed here.
                            numeric = (long)descriptor.U(descriptor.hod, (short)0);
                            break;
                        case 10:    // SQL_DESC_UPDATABLE
                            numeric = (long)descriptor.w;
                            break;
                        case 35:    // SQL_DESC_ROWVER
                            numeric = (long)descriptor.hny;
                            break;

                        // Any identifier not listed gives maU.T, and nothing is written to the
                        // output buffers.
                        default:
                            return this.R(maU.T);
                    }
                }

                // A numeric answer is written only when the caller passed numericAttribute;
                // stringLength then receives the pointer size, 8 or 4 bytes. If the answer is
                // numeric but numericAttribute is null, the text branch runs with text null and
                // nothing is written.
                flag = !numeric.HasValue || !(numericAttribute != IntPtr.Zero);
                if(!flag) {
                    flag = ycu() == null;
                    if(!flag) { ycu().K(mam.O, null, "Value: {0}", numeric.Value); }

                    error = mah.WP(numeric.Value, numericAttribute, 0);
                    if(error == null && stringLength != IntPtr.Zero) {
                        mah.n(IntPtr.Size == 8 ? (short)8 : (short)4, stringLength);
                    }
                } else {
                    flag = text == null;
                    if(!flag) {
                        flag = ycu() == null;
                        if(!flag) { ycu().K(mam.O, null, "Value: {0}", text); }

                        // A text answer is copied with the caller's byte limit and codepage; the
                        // truncation result maU.Un is wrapped by maU.G before being returned.
                        error = mah.n(text, characterAttribute, (int)bufferLength, stringLength, typeof(short), true, cp);
                        if(error == maU.Un) {
                            return this.R(maU.G(maU.Un));
                        }
                    }
                }
            }

            return this.R(error);
        }

        /// <summary>Obsolete by SQLColAttribute.</summary>
        public int X(ushort icol, ushort fDescType, IntPtr rgbDesc, short cbDescMax, IntPtr pcbDesc, IntPtr pfDesc, int cp) {
            bool flag = ycu() == null;
            if(!flag) {
                ycu().f(mam.i, "SQLColAttributes", "icol: {0}, fDescType: {1}, rgbDesc: {2}, cbDescMax: {3}, pcbDesc: {4}, pfDesc: {5}, codepage: {6}", icol, fDescType, rgbDesc, cbDescMax, pcbDesc, pfDesc, cp); }

            // The ODBC 2 identifiers share cases with the ODBC 3 ones in the switch of the
            // SQLColAttribute method, so this only forwards.
            int status = M(icol, fDescType, rgbDesc, cbDescMax, pcbDesc, pfDesc, cp);
            return status;
        }

        /// <summary>Returns the list of columns in the specified tables.</summary>
        public int h(IntPtr catalogName, short nameLength1, IntPtr schemaName, short nameLength2, IntPtr tableName, short nameLength3, IntPtr columnName, short nameLength4, int cp) {
            maX error = null;
            string catalog, schema, table, column;

            bool flag = ycu() == null;
            if(!flag) { ycu().d(mam.i, "SQLColumns", "catalogName: {0}, nameLength1: {1}, schemaName: {2}, nameLength2: {3}, tableName: {4}, nameLength3: {5}, columnName: {6}, nameLength4: {7}, codepage: {8}", catalogName, nameLength1, schemaName, nameLength2, tableName, nameLength3, columnName, nameLength4, cp); }

            base.K();
            this.FreeStatement();

            catalog = null;
            schema = null;
            table = null;
            column = null;

            // Each name is decoded only when its pointer is non-null, so a null pointer leaves
            // that filter null, which means no filter; decoded values then pass through mah.K.
            if(catalogName != IntPtr.Zero && (error = mah.Y(catalogName, (int)nameLength1, out catalog, cp)) != null) {
                return this.R(error);
            }
            catalog = mah.K(catalog);

            if(schemaName != IntPtr.Zero && (error = mah.Y(schemaName, (int)nameLength2, out schema, cp)) != null) {
                return this.R(error);
            }
            schema = mah.K(schema);

            if(tableName != IntPtr.Zero && (error = mah.Y(tableName, (int)nameLength3, out table, cp)) != null) {
                return this.R(error);
            }
            table = mah.K(table);

            if(columnName != IntPtr.Zero && (error = mah.Y(columnName, (int)nameLength4, out column, cp)) != null) {
                return this.R(error);
            }
            column = mah.K(column);

            flag = ycu() == null;
            if(!flag) { ycu().f(mam.O, (string)null, "Memory Dump(catalogName): {0}", catalogName, nameLength1, cp); }
            flag = ycu() == null;
            if(!flag) { ycu().f(mam.O, (string)null, "Memory Dump(schemaName): {0}", schemaName, nameLength2, cp); }
            flag = ycu() == null;
            if(!flag) { ycu().f(mam.O, (string)null, "Memory Dump(tableName): {0}", tableName, nameLength3, cp); }
            flag = ycu() == null;
            if(!flag) { ycu().f(mam.O, (string)null, "Memory Dump(columnName): {0}", columnName, nameLength4, cp); }
            flag = ycu() == null;
            if(!flag) { ycu().q(mam.O, (string)null, "CatalogName: {0} , SchemaName: {1} , TableName: {2} , ColumnName: {3}", catalog, schema, table, column); }

            // When the catalog is null and the schema equals the special keyword, both are
            // replaced by the connection's current catalog and schema.
            ApplyDefaultCatalog(ref catalog, ref schema);

            flag = connection == null;
            if(!flag) {
                // Every catalog cursor is set up the same way: built, given the connection
                // properties with K, then ycI() is called before rows are added.
                mjX cursor = new mjX(U().ycs(), odbcVersion, metadataId);
                cursor.K((UpY)U().ycI());
                cursor.ycI();
                try {
                    // Bit 1 of the connection's catalog and schema flags is tested here; the
                    // procedure functions test bit 2 instead.
                    bool supportsCatalogs = (U().yyc() & 1) > 0;
                    bool supportsSchemas = (U().yyy() & 1) > 0;
                    bool nativeDataType = U().ycI().ud("SupportNativeDataType", false);
                    int maxColumnNameLength = U().yyu();

                    // Names the data source cannot use are dropped so they do not filter the
                    // metadata queries.
                    catalog = supportsCatalogs ? catalog : null;
                    schema = supportsSchemas ? schema : null;

                    // Without a table name all of the tables are listed.
                    mXX<string> tableNames = new mXX<string>();
                    // Without a table name the table list is queried with an empty filter, and
                    // value 2 of each row (TABLE_NAME) is collected, so columns are listed for
                    // every table.
                    if(string.IsNullOrEmpty(table)) {
                        UoD tables = this.QueryTableList(catalog, schema, string.Empty, (string[])null);
                        while(tables.Ay()) {
                            tableNames.Add(tables.NH(2));
                        }
                    } else {
                        tableNames.Add(table);
                    }

                    // One sys_tablecolumns query runs per table; the ordinal map turns column
                    // names such as ColumnName into positions in that result.
                    for(int i = 0; i < tableNames.M(); i++) {
                        UoD columns = this.QueryColumns(catalog, schema, tableNames.p(i), column);
                        Ujk ordinals = new Ujk(columns.AT());
                        mgj typeInfo = new mgj();

                        while(columns.Ay()) {
                            string name = (string)columns.NH(ordinals.R("ColumnName", (string)null));
                            // With a positive limit, a column whose name is longer is logged and
                            // skipped; for example, a 31-character name with a limit of 30 is left
                            // out. A limit of 0 or less disables the check.
                            flag = maxColumnNameLength <= 0 || (name == null || !(name.Length > maxColumnNameLength));
                            if(!flag) {
                                string warning = string.Format("SQLColumns The length of column name '{0}' is greater than {1}. Skipping column. Set SqlMaxColumnNameLen to a higher value to include the column.", name, maxColumnNameLength);
                                flag = ycu() == null;
                                if(!flag) { ycu().M(mam.R, "Warning", warning); }
                            } else {
                                cursor.F(columns, catalog, schema, table, supportsCatalogs, supportsSchemas, nativeDataType, ordinals, typeInfo);
                            }
                        }
                    }
                }
                catch(Exception ex) {
                    flag = ycu() == null;
                    if(!flag) { ycu().K(mam.R, null, "GetColumns is failed. Error:{0}.", ex.Message); }
                    error = maU.U;
                }
                // The built cursor becomes the result set and its columns are copied into the IRD,
                // so later SQLDescribeCol and SQLFetch see them.
                resultSet = cursor.U(U().ycI());
                DescribeColumns(resultSet.AT());
            } else {
                error = maU.Q;
            }

            return this.R(error);
        }

        /// <summary>Returns the result descriptor of one column in the result set.</summary>
        public int s(ushort columnNumber, IntPtr columnName, short bufferLength, IntPtr nameLength, IntPtr dataType, IntPtr columnSize, IntPtr decimalDigits, IntPtr nullable, int cp) {
            maX error;
            mae descriptor;

            bool flag = ycu() == null;
            if(!flag) { ycu().d(mam.i, "SQLDescribeCol", "columnNumber: {0}, columnName: {1}, bufferLength: {2}, nameLength: {3}, dataType: {4}, columnSize: {5}, decimalDigits: {6}, nullable: {7}, codepage: {8}", columnNumber, columnName, bufferLength, nameLength, dataType, columnSize, decimalDigits, nullable, cp); }

            base.K();

            error = null;
            descriptor = null;
            // A result set or a prepared schema is needed; without either, maU.Ul is returned.
            flag = resultSet != null || preparedSchema != null;
            if(!flag) {
                error = maU.Ul;
            }
            else {
                if(resultSet != null) {
                    // With an open result set the IRD record is used; F(number, false) returns
                    // null for an unknown column, which ends in maU.US.
                    descriptor = implRowDescriptor.F((int)columnNumber, false);
                }
                else if(preparedSchema != null) {
                    // With only a prepared schema, a bounds-checked column is described into a new
                    // descriptor, as in SQLColAttribute.
                    fYU[] columns = preparedSchema.i();
                    fYU info = columns != null && columnNumber > 0 && columnNumber <= columns.Length ? columns[columnNumber - 1] : null;
                    if(info != null) {
                        descriptor = new mae(null, columnNumber);
                        FillColumnDescriptor(descriptor, info);
                    }
                }

                flag = descriptor == null;
                if(!flag) {
                    maX truncation = null;
                    string name = descriptor.hnt;
                    int length = descriptor.hnt == null ? 0 : descriptor.hnt.Length;
                    int bytes;

                    // G fits the name to bufferLength in this codepage, passing name by ref and
                    // giving back the byte count to copy and a non-null truncation result when the
                    // name does not fit.
                    if(columnName != IntPtr.Zero) {
                        truncation = G(ref name, bufferLength, cp, out bytes);
                        error = mah.n(name, columnName, bytes, nameLength, typeof(short), false, cp);
                    }
                    // nameLength gets the full character count taken before truncation; for
                    // example, a 12-character name with room for 5 still reports 12, and a
                    // truncation warning follows.
                    if(nameLength != IntPtr.Zero) {
                        mah.b((short)length, nameLength, 0);
                    }
                    // Each output pointer is optional; the first write that fails returns its
                    // error at once.
                    if(dataType != IntPtr.Zero && (error = mah.n(descriptor.hob, dataType)) != null) {
                        return this.R(error);
                    }
                    if(columnSize != IntPtr.Zero && (error = mah.WP((int)descriptor.P, columnSize, 0)) != null) {
                        return this.R(error);
                    }
                    if(decimalDigits != IntPtr.Zero && (error = mah.n(descriptor.A, decimalDigits)) != null) {
                        return this.R(error);
                    }
                    if(nullable != IntPtr.Zero && (error = mah.n(descriptor.hnu, nullable)) != null) {
                        return this.R(error);
                    }

                    // Truncation of the name, whether found by G or by the copy, gives the wrapped
                    // warning instead of plain success.
                    flag = error != maU.Un && truncation == null;
                    if(!flag) {
                        return this.R(maU.G(maU.Un));
                    }

                    // hkl is set in Initialize from the connection's log level; when it is true
                    // this detailed trace is skipped.
                    flag = hkl;
                    if(!flag) {
                        StringBuilder log = new StringBuilder();
                        log.Append(string.Format("columnName: {0}, ", descriptor.hnt));
                        log.Append(string.Format("dataType: {0}, ", descriptor.hob));
                        log.Append(string.Format("columnSize: {0}, ", descriptor.P));
                        log.Append(string.Format("decimalDigits: {0}, ", descriptor.A));
                        log.Append(string.Format("nullable: {0}, ", descriptor.hnu));
                        flag = ycu() == null;
                        if(!flag) { ycu().M(mam.O, (string)null, log.ToString()); }
                    }
                } else {
                    error = maU.US;
                }
            }

            return this.R(error);
        }

        /// <summary>Returns the description of a parameter marker.</summary>
        public int q(ushort parameterNumber, IntPtr sqlTypePtr, IntPtr parameterSizePtr, IntPtr decimalDigitsPtr, IntPtr nullablePtr) {
            bool flag = ycu() == null;
            if(!flag) { ycu().J(mam.i, "SQLDescribeParam", "ipar: {0}, pfSqlType: {1}, pcbParamDef: {2}, pibScale: {3}, pfNullable: {4}", parameterNumber, sqlTypePtr, parameterSizePtr, decimalDigitsPtr, nullablePtr); }

            base.K();
            // Without a schema from SQLPrepare, maU.D is returned.
            flag = !(preparedSchema == null);
            if(!flag) {
                return this.R(maU.D); // Sequence Error
            }

            maX error;
            try {
                fYU column = null;
                // The parameter number indexes the columns of the prepared schema; an empty schema
                // or an out-of-range number leaves column null, and the defaults below are
                // returned.
                fYU[] columns = preparedSchema.i();
                flag = columns == null || !(columns.Length > 0);
                if(!flag) {
                    flag = parameterNumber <= 0 || parameterNumber > columns.Length;
                    if(!flag) { column = columns[parameterNumber - 1]; }
                }
                flag = ycu() == null;
                if(!flag) { ycu().K(mam.O, "Info", "columnName: {0}", column == null ? null : column.p()); }

                // Defaults: wide character type -8 when the statement codepage is Unicode, else
                // type 1, with size 2000 and scale 0.
                short sqlType = ZenraRa.OdbcEncoding.IsUnicode(codepage) ? (short)(-8) : (short)1;
                int size = 2000;
                short scale = 0;

                flag = column == null;
                if(!flag) {
                    sqlType = (short)mjR.C(column.q(), odbcVersion, ZenraRa.OdbcEncoding.IsUnicode(codepage), U().ycs().h());
                    try {
                        switch(sqlType) {
                            // Integer types take the size from the precision S(), decimal and
                            // floating types take precision and scale C(), and other types take
                            // the column size n(). A conversion failure is only logged, and the
                            // defaults stay.
                            case -6: case -5: case 4: case 5:
                                size = Convert.ToInt32(column.S());
                                break;

                            case 3: case 7: case 8:
                                size = Convert.ToInt32(column.S());
                                scale = Convert.ToInt16(column.C());
                                break;

                            default:
                                size = Convert.ToInt32(column.n());
                                break;
                        }
                    }
                    catch(Exception) {
                        flag = ycu() == null;
                        if(!flag) { ycu().f(mam.R, "Error", "NumericPrecision: {0}, NumericScale: {1}, ColumnSize: {2}", column.S(), column.C(), column.n()); }
                    }
                }
                flag = ycu() == null;
                if(!flag) { ycu().f(mam.O, "Info", "sqlType: {0}, size: {1}, scale: {2}", sqlType, size, scale); }

                error = null;
                // Type, size and scale are written in turn, and the first failure returns.
                // nullablePtr is only logged.
                if((error = mah.b(sqlType, sqlTypePtr, 0)) != null) { return this.R(error); }
                if((error = mah.WP(size, parameterSizePtr, 0)) != null) { return this.R(error); }
                if((error = mah.b(scale, decimalDigitsPtr, 0)) != null) { return this.R(error); }
            } catch(Exception exc) {
                flag = ycu() == null;
                if(!flag) { ycu().M(mam.R, "Error:", exc.Message); }
            }

            return this.R((maX)null);
        }

        /// <summary>Fetches the next rowset. Only SQL_FETCH_NEXT is supported for forward only cursors.</summary>
        public unsafe int M(ushort fetchType, long irow, IntPtr pcrow, IntPtr rgfRowStatus) {
            bool flag = ycu() == null;
            if(!flag) { ycu().q(mam.i, "SQLExtendedFetch", "fFetchType: {0}, irow: {1}, pcrow: {2}, rgfRowStatus: {3}", fetchType, irow, pcrow, rgfRowStatus); }

            base.K();
            // A forward-only cursor (type 0) accepts only fetch type 1; SQLSetStmtAttr always
            // stores cursor type 0, so every other type gets maU.Y.
            flag = cursorType != 0 || fetchType == 1;
            if(!flag) {
                return this.R(maU.Y);
            }

            // IntPtr.Zero arguments become null pointers, which FetchRowset skips when writing the
            // row count and status array.
            return FetchRowset((byte*)pcrow.ToPointer(), (byte*)rgfRowStatus.ToPointer());
        }

        /// <summary>
        /// Returns the foreign keys of a table, or the foreign keys in other tables that
        /// refer to the primary key of a table.
        /// </summary>
        public int c(IntPtr pkCatalogName, short nameLength1, IntPtr pkSchemaName, short nameLength2, IntPtr pkTableName, short nameLength3, IntPtr fkCatalogName, short nameLength4, IntPtr fkSchemaName, short nameLength5, IntPtr fkTableName, short nameLength6, int cp) {
            maX error;
            string pkCatalog, fkCatalog, pkSchema, fkSchema, pkTable, fkTable;
            bool supportsCatalogs, supportsSchemas;

            bool flag = ycu() == null;
            if(!flag) { ycu().q(mam.i, "SQLForeignKeys", "szPkCatalogName: {0}, cbPkCatalogName: {1}, szPkSchemaName: {2}, cbPkSchemaName: {3}, szPkTableName: {4}, cbPkTableName: {5}, szFkCatalogName: {6}, cbFkCatalogName: {7}, szFkSchemaName: {8}, cbFkSchemaName: {9}, szFkTableName: {10}, cbFkTableName: {11}, codepage{12}", pkCatalogName, nameLength1, pkSchemaName, nameLength2, pkTableName, nameLength3, fkCatalogName, nameLength4, fkSchemaName, nameLength5, fkTableName, nameLength6, cp); }

            base.K();
            error = null;
            this.FreeStatement();

            pkCatalog = null;
            fkCatalog = null;
            pkSchema = null;
            fkSchema = null;
            pkTable = null;
            fkTable = null;

            // Each of the six names is decoded only when its pointer is non-null; the first
            // decoding error is returned.
            if(pkCatalogName != IntPtr.Zero && (error = mah.Y(pkCatalogName, (int)nameLength1, out pkCatalog, cp)) != null) {
                return this.R(error);
            }
            if(fkCatalogName != IntPtr.Zero && (error = mah.Y(fkCatalogName, (int)nameLength4, out fkCatalog, cp)) != null) {
                return this.R(error);
            }
            if(pkSchemaName != IntPtr.Zero && (error = mah.Y(pkSchemaName, (int)nameLength2, out pkSchema, cp)) != null) {
                return this.R(error);
            }
            if(fkSchemaName != IntPtr.Zero && (error = mah.Y(fkSchemaName, (int)nameLength5, out fkSchema, cp)) != null) {
                return this.R(error);
            }
            if(pkTableName != IntPtr.Zero && (error = mah.Y(pkTableName, (int)nameLength3, out pkTable, cp)) != null) {
                return this.R(error);
            }
            if(fkTableName != IntPtr.Zero && (error = mah.Y(fkTableName, (int)nameLength6, out fkTable, cp)) != null) {
                return this.R(error);
            }

            flag = ycu() == null;
            if(!flag) { ycu().f(mam.O, (string)null, "szPkCatalogName: {0}", pkCatalogName, nameLength1, cp); }
            flag = ycu() == null;
            if(!flag) { ycu().f(mam.O, (string)null, "szPkSchemaName: {0}", pkSchemaName, nameLength2, cp); }
            flag = ycu() == null;
            if(!flag) { ycu().f(mam.O, (string)null, "szPkTableName: {0}", pkTableName, nameLength3, cp); }
            flag = ycu() == null;
            if(!flag) { ycu().f(mam.O, (string)null, "szFkCatalogName: {0}", fkCatalogName, nameLength4, cp); }
            flag = ycu() == null;
            if(!flag) { ycu().f(mam.O, (string)null, "szFkSchemaName: {0}", fkSchemaName, nameLength5, cp); }
            flag = ycu() == null;
            if(!flag) { ycu().f(mam.O, (string)null, "szFkTableName: {0}", fkTableName, nameLength6, cp); }
            flag = ycu() == null;
            if(!flag) { ycu().q(mam.O, (string)null, "PkCatalogName: {0}, PkSchemaName: {1}, PkTableName: {2}, FkCatalogName: {3}, FkSchemaName: {4}, FkTableName: {5}", pkCatalog, pkSchema, pkTable, fkCatalog, fkSchema, fkTable); }

            // When the connection reports that this family of catalog functions is not available,
            // maU.UR is returned.
            flag = U().ycP();
            if(!flag) {
                return this.R(maU.UR); // FunctionNotSupported
            }

            supportsCatalogs = (U().yyc() & 1) > 0;
            supportsSchemas = (U().yyy() & 1) > 0;

            pkCatalog = supportsCatalogs ? pkCatalog : null;
            fkCatalog = supportsCatalogs ? fkCatalog : null;
            pkSchema = supportsSchemas ? pkSchema : null;
            fkSchema = supportsSchemas ? fkSchema : null;

            // An empty cursor is built first, so when detection is off, or neither table is given,
            // the call succeeds with no rows.
            maj cursor = new maj();
            cursor.K((UpY)U().ycI());
            cursor.ycI();

            UoD foreignKeys = null;
            bool bothTablesSpecified = false;

            // Foreign keys are looked up only when the enableforeignkeydetection property is true.
            flag = !U().ycI().ud("enableforeignkeydetection", false);
            if(!flag) {
                // With both tables, the foreign key table's imported keys are read and then
                // filtered by the primary key table. With only the primary key table, the keys
                // exported from it are read (direction 2). With only the foreign key table, its
                // imported keys are read.
                flag = UnV.QF(fkTable) || UnV.QF(pkTable);
                if(!flag) {
                    try {
                        bothTablesSpecified = true;
                        foreignKeys = this.QueryForeignKeys(fkCatalog, fkSchema, fkTable, 1);
                    }
                    catch(Exception ex) {
                        return this.R(maU.U.EN(ex.Message));
                    }
                }
                else {
                    flag = UnV.QF(pkTable);
                    if(!flag) {
                        try {
                            foreignKeys = this.QueryForeignKeys(pkCatalog, pkSchema, pkTable, 2);
                        }
                        catch(Exception ex) {
                            return this.R(maU.U.EN(ex.Message));
                        }
                    }
                    else {
                        flag = UnV.QF(fkTable);
                        if(!flag) {
                            try {
                                foreignKeys = this.QueryForeignKeys(fkCatalog, fkSchema, fkTable, 1);
                            }
                            catch(Exception ex) {
                                return this.R(maU.U.EN(ex.Message));
                            }
                        }
                    }
                }
            }

            flag = foreignKeys == null;
            if(!flag) {
                while(foreignKeys.Ay()) {
                    string fkCatalogValue = (string)foreignKeys.uy(0, 16);
                    string fkSchemaValue = (string)foreignKeys.uy(1, 16);
                    string fkTableValue = (string)foreignKeys.uy(2, 16);
                    string fkColumn = (string)foreignKeys.uy(3, 16);
                    string pkName = (string)foreignKeys.uy(4, 16);
                    string fkName = (string)foreignKeys.uy(5, 16);
                    string pkCatalogValue = (string)foreignKeys.uy(6, 16);
                    string pkSchemaValue = (string)foreignKeys.uy(7, 16);
                    string pkTableValue = (string)foreignKeys.uy(8, 16);
                    string pkColumn = (string)foreignKeys.uy(9, 16);
                    short keySeq = (short)foreignKeys.uy(10, 10);
                    // Update rule, delete rule and deferrability are always reported as null.
                    short? updateRule = null;
                    short? deleteRule = null;
                    short? deferrability = null;

                    // When both tables are given, only keep the keys that reference the primary key table.
                    flag = !bothTablesSpecified;
                    if(!flag) {
                        // The primary key table must match; schema and catalog are compared only
                        // when supported and given.
                        bool matches = UnV.pm(pkTableValue, pkTable) &&
                            (!supportsSchemas || UnV.QF(pkSchema) || UnV.pm(pkSchemaValue, pkSchema)) &&
                            (!supportsCatalogs || UnV.QF(pkCatalog) || UnV.pm(pkCatalogValue, pkCatalog));
                        if(!matches) {
                            continue;
                        }
                    }

                    // Values are reordered into the ODBC SQLForeignKeys column order, primary key
                    // side first, with FK_NAME before PK_NAME.
                    wzz row = new wzz();
                    row.Add(pkCatalogValue);
                    row.Add(pkSchemaValue);
                    row.Add(pkTableValue);
                    row.Add(pkColumn);
                    row.Add(fkCatalogValue);
                    row.Add(fkSchemaValue);
                    row.Add(fkTableValue);
                    row.Add(fkColumn);
                    row.Add(keySeq);
                    row.Add(updateRule);
                    row.Add(deleteRule);
                    row.Add(fkName);
                    row.Add(pkName);
                    row.Add(deferrability);
                    cursor.X(row);
                }
            }

            resultSet = cursor.U(U().ycI());
            DescribeColumns(resultSet.AT());
            return this.R(error);
        }

        /// <summary>Frees resources associated with a statement handle.</summary>
        public int K() {
            bool flag = ycu() == null;
            if(!flag) { ycu().M(mam.i, "SQLFreeHandle", "handleType: SQL_HANDLE_STMT(3)"); }

            // ycT in this class closes the result set, detaches the descriptors and then calls the
            // base release.
            int status = this.ycT();
            return status;
        }

        /// <summary>Stops processing associated with a specific statement.</summary>
        public int a(ushort option) {
            maX error;
            bool flag = ycu() == null;
            if(!flag) { ycu().K(mam.i, "SQLFreeStmt", "option: {0}", option); }

            base.K();
            error = null;

            // SQL_CLOSE releases results and queries, SQL_UNBIND clears the row descriptor's
            // bindings, SQL_RESET_PARAMS does nothing, SQL_DROP releases the statement, and any
            // other option gives maU.R.
            switch(option) {
                case 0:     // SQL_CLOSE
                    this.FreeStatement();
                    break;
                case 2:     // SQL_UNBIND
                    rowDescriptor.ycH();
                    break;
                case 3:     // SQL_RESET_PARAMS
                    break;
                case 1:     // SQL_DROP
                    return this.ycT();

                default:
                    error = maU.R;
                    break;
            }

            return this.R(error);
        }

        /// <summary>Fetches the next rowset of data from the result set.</summary>
        public unsafe int n() {
            bool flag = ycu() == null;
            if(!flag) { ycu().M(mam.i, "SQLFetch", ""); }
            base.K();
            // No rows-fetched or row-status pointers come from the arguments; FetchRowset still
            // writes through the statement attribute pointers when they are set.
            int status = FetchRowset(null, null);
            return status;
        }

        /// <summary>Fetches the specified rowset. Only SQL_FETCH_NEXT is supported for forward only cursors.</summary>
        public unsafe int n(short fetchOrientation, long fetchOffset) {
            int status;
            bool flag = ycu() == null;
            if(!flag) { ycu().M(mam.i, "SQLFetchScroll", "fetchOrientation: {0}, fetchOffset: {1}", fetchOrientation, fetchOffset); }

            base.K();
            // The same forward-only rule as SQLExtendedFetch; fetchOffset is only logged.
            flag = cursorType != 0 || fetchOrientation == 1;
            if(!flag) {
                status = this.R(maU.Y);
            }
            else {
                status = FetchRowset(null, null);
            }

            return status;
        }

        /// <summary>Returns the cursor name of the statement.</summary>
        public int X(IntPtr cursorNamePtr, short bufferLength, IntPtr nameLength, int cp) {
            maX error;

            bool flag = ycu() == null;
            if(!flag) { ycu().q(mam.i, "SQLGetCursorName", "cursorName: {0}, bufferLength: {1}, nameLength: {2}, codepage: {3}", cursorNamePtr, bufferLength, nameLength, cp); }

            base.K();
            error = null;

            // With no name set, one is taken from the connection and stored, so later calls return
            // the same name.
            flag = !string.IsNullOrEmpty(cursorName);
            if(!flag) {
                cursorName = U().ycg();
            }

            // length is taken before G may shorten name, so nameLength reports the full length.
            string name = cursorName;
            int length = cursorName.Length;
            int bytes;
            maX truncation = G(ref name, bufferLength, cp, out bytes);

            flag = ycu() == null;
            if(!flag) { ycu().K(mam.i, null, "cursorName: {0}", cursorName); }

            error = mah.n(name, cursorNamePtr, bytes, nameLength, typeof(short), false, cp);

            flag = !(nameLength != IntPtr.Zero);
            if(!flag) {
                mah.b((short)length, nameLength, 0);
            }

            // Truncation found by G or by the copy gives the wrapped warning.
            flag = error != maU.Un && truncation == null;
            if(!flag) {
                return this.R(maU.G(maU.Un));
            }

            return this.R(error);
        }

        /// <summary>Retrieves the data of a single column of the current row.</summary>
        public unsafe int f(ushort columnNumber, short targetType, IntPtr targetValue, long bufferLength, IntPtr strLenOrInd, int cp) {
            StringBuilder log;
            mjw column;
            mal converter;
            maX error;
            byte* target;
            int copied, total;

            // A log buffer is made only when hkl is false, and the converter writes into it.
            bool flag = !hkl;
            if(!flag) {
                log = null;
            } else {
                log = new StringBuilder();
                flag = ycu() == null;
                if(!flag) { ycu().q(mam.i, "SQLGetData", "columnNumber: {0}, targetType: {1}, targetValue: {2}, bufferLength: {3}, strLen_or_Ind: {4}, codepage: {5}", columnNumber, targetType, targetValue, bufferLength, strLenOrInd, cp); }
            }

            base.K();
            // Column 0 (bookmark) is rejected, like any number without column state.
            flag = columnNumber > 0;
            if(!flag) {
                return this.R(maU.US);
            }

            flag = resultSet != null;
            if(!flag) {
                return this.R(maU.Ue);
            }

            // mak.X returns the cached per-column state, creating it on first use; it is null for
            // a column beyond the result.
            column = ((mak)this).X(columnNumber);
            flag = column != null;
            if(!flag) {
                return this.R(maU.US);
            }

            // SQL_C_DEFAULT
            if(targetType == 99) {
                targetType = column.q;
            }

            // The shared converter is reset with bind type 0 and bind offset 0, since SQLGetData
            // writes one value and not an element of a bound array.
            converter = this.GetConverter(odbcVersion, maxLength, formatProvider);
            converter.S(log);
            converter.U(0ul);
            converter.F(0ul);

            error = null;
            target = (byte*)targetValue.ToPointer();
            copied = 0;
            total = 0;

            // column.U holds bytes still left from an earlier SQLGetData on this column in the
            // current row; null means this is the first call since the last fetch.
            flag = column.U == null;
            if(flag) {
                // The first call for this column.
                copied = converter.Q(resultSet, column, targetType, 0, target, bufferLength, rowDescriptor.F((int)columnNumber, false), implRowDescriptor.F((int)columnNumber, false));

                // If the converter left nothing over, U becomes the mjw.c sentinel so the next
                // call for this column takes the second branch and gets no data; otherwise G is
                // reset to 0 and total is what was copied plus what is left. For example, 100
                // bytes into a 40-byte buffer copies 40, leaves 60, and reports 100.
                flag = column.U == null;
                if(flag) {
                    column.U = mjw.c;
                    total = copied;
                } else {
                    column.G = 0;
                    total = copied + column.U.Length;
                }
            }
            else {
                // Return the next part of the remaining data.
                flag = column.M();
                if(flag) {
                    total = column.U.Length - column.G;
                    fixed(byte* buffer = column.U) {
                        copied = converter.Y(buffer + column.G, total, targetType, target, bufferLength);
                        column.G += copied;
                    }
                }
                else {
                    // Once everything has been returned, a further call gives maU.UY.
                    column.U = mjw.c;
                    error = maU.UY;
                }
            }

            flag = error == null;
            if(flag) {
                // mal.k is the converter's failure result; its error is taken from converter.M().
                flag = copied == mal.k;
                if(flag) {
                    error = converter.M();
                    if(log != null) {
                        log.Append("Internal Error:").Append(error.ycd());
                    }
                }
            }

            flag = error == null;
            if(flag) {
                // Without an indicator pointer, a result of -1 (a null value) gives maU.Uo; a
                // non-null value with no indicator is fine.
                flag = strLenOrInd == IntPtr.Zero;
                if(flag) {
                    if(copied == -1) {
                        error = maU.Uo;
                    }
                }
                else {
                    try {
                        // The indicator receives total, the length still available before this
                        // call, not the count copied; a write fault gives maU.w with a message.
                        mah.Wj(total, (byte*)strLenOrInd.ToPointer(), 0);
                    } catch {
                        error = maU.w.EN("The memory of strLen_or_Ind can't be written");
                    }
                }
            }

            flag = error == null;
            if(flag) {
                // Bytes still left mean the value was truncated, so the 01004 warning is returned
                // and the next call continues from offset G.
                flag = column.M();
                if(flag) {
                    error = maU.G(maU.Un);
                    if(log != null) {
                        log.Append(string.Format("Continue: 01004, columnNumber: {0}, ", columnNumber));
                    }
                }
            }

            flag = log == null;
            if(!flag) {
                // Both buffers are dumped into the trace after the copy, so the log shows what the
                // application received.
                log.Append(string.Format("Memory(targetValue): {0}, ", mgk.Am(targetValue, (int)bufferLength)));
                log.Append(string.Format("Memory(strLen_or_Ind): {0}, ", mgk.Am(strLenOrInd, IntPtr.Size)));

                flag = ycu() == null;
                if(!flag) { ycu().M(mam.O, (string)null, log.ToString()); }
            }

            return this.R(error);
        }

        /// <summary>Returns the current setting of a statement attribute.</summary>
        public int D(int attribute, IntPtr value, int bufferLength, IntPtr stringLength, int cp) {
            maX error;
            mgQ setting;

            bool flag = ycu() == null;
            if(!flag) { ycu().J(mam.i, "SQLGetStmtAttr", "attribute: {0}, value: {1}, bufferLength: {2}, stringLength: {3}, codepage: {4}", attribute, value, bufferLength, stringLength, cp); }

            base.K();
            error = null;
            setting = null;

            // Each value is wrapped with a type tag (Int32 or Pointer); descriptor attributes
            // return the handle from U() on the current descriptor, which may be an explicit one
            // set by SQLSetStmtAttr.
            switch(attribute) {
                case 10011: // SQL_ATTR_APP_PARAM_DESC
                    setting = new mgQ(attribute, mgo.Pointer, paramDescriptor.U());
                    break;
                case 10010: // SQL_ATTR_APP_ROW_DESC
                    setting = new mgQ(attribute, mgo.Pointer, rowDescriptor.U());
                    break;
                case 4:     // SQL_ATTR_ASYNC_ENABLE
                    setting = new mgQ(attribute, mgo.Int32, asyncEnable);
                    break;
                case 7:     // SQL_ATTR_CONCURRENCY
                    setting = new mgQ(attribute, mgo.Int32, concurrency);
                    break;
                case -1:    // SQL_ATTR_CURSOR_SCROLLABLE
                    setting = new mgQ(attribute, mgo.Int32, cursorScrollable);
                    break;
                case -2:    // SQL_ATTR_CURSOR_SENSITIVITY
                    setting = new mgQ(attribute, mgo.Int32, cursorSensitivity);
                    break;
                case 6:     // SQL_ATTR_CURSOR_TYPE
                    setting = new mgQ(attribute, mgo.Int32, cursorType);
                    break;
                case 15:    // SQL_ATTR_ENABLE_AUTO_IPD
                    setting = new mgQ(attribute, mgo.Int32, autoIpd);
                    break;
                case 16:    // SQL_ATTR_FETCH_BOOKMARK_PTR
                    setting = new mgQ(attribute, mgo.Pointer, fetchBookmarkPtr);
                    break;
                case 10013: // SQL_ATTR_IMP_PARAM_DESC
                    setting = new mgQ(attribute, mgo.Pointer, implParamDescriptor.U());
                    break;
                case 10012: // SQL_ATTR_IMP_ROW_DESC
                    setting = new mgQ(attribute, mgo.Pointer, implRowDescriptor.U());
                    break;
                case 8:     // SQL_ATTR_KEYSET_SIZE
                    setting = new mgQ(attribute, mgo.Int32, keysetSize);
                    break;
                case 3:     // SQL_ATTR_MAX_LENGTH
                    setting = new mgQ(attribute, mgo.Int32, maxLength);
                    break;
                case 1:     // SQL_ATTR_MAX_ROWS
                    setting = new mgQ(attribute, mgo.Int32, maxRows);
                    break;
                case 10014: // SQL_ATTR_METADATA_ID
                    setting = new mgQ(attribute, mgo.Int32, metadataId);
                    break;
                case 2:     // SQL_ATTR_NOSCAN
                    setting = new mgQ(attribute, mgo.Int32, noScan);
                    break;
                case 17:    // SQL_ATTR_PARAM_BIND_OFFSET_PTR
                    setting = new mgQ(attribute, mgo.Pointer, paramDescriptor.ycs());
                    break;
                case 18:    // SQL_ATTR_PARAM_BIND_TYPE
                    setting = new mgQ(attribute, mgo.Int32, paramDescriptor.ycd());
                    break;
                case 19:    // SQL_ATTR_PARAM_OPERATION_PTR
                    setting = new mgQ(attribute, mgo.Pointer, paramDescriptor.ycA());
                    break;
                case 20:    // SQL_ATTR_PARAM_STATUS_PTR
                    setting = new mgQ(attribute, mgo.Pointer, implParamDescriptor.ycA());
                    break;
                case 21:    // SQL_ATTR_PARAMS_PROCESSED_PTR
                    setting = new mgQ(attribute, mgo.Pointer, implParamDescriptor.ycV());
                    break;
                case 22:    // SQL_ATTR_PARAMSET_SIZE
                    setting = new mgQ(attribute, mgo.Int32, paramDescriptor.ycI());
                    break;
                case 0:     // SQL_ATTR_QUERY_TIMEOUT
                    setting = new mgQ(attribute, mgo.Int32, queryTimeout);
                    break;
                case 11:    // SQL_ATTR_RETRIEVE_DATA
                    setting = new mgQ(attribute, mgo.Int32, retrieveData);
                    break;
                case 27:    // SQL_ATTR_ROW_ARRAY_SIZE
                    setting = new mgQ(attribute, mgo.Int32, rowDescriptor.ycI());
                    break;
                case 23:    // SQL_ATTR_ROW_BIND_OFFSET_PTR
                    setting = new mgQ(attribute, mgo.Pointer, rowDescriptor.ycs());
                    break;
                case 5:     // SQL_ATTR_ROW_BIND_TYPE
                    setting = new mgQ(attribute, mgo.Int32, rowDescriptor.ycd());
                    break;
                case 14:    // SQL_ATTR_ROW_NUMBER
                    setting = new mgQ(attribute, mgo.Int32, rowNumber);
                    break;
                case 24:    // SQL_ATTR_ROW_OPERATION_PTR
                    setting = new mgQ(attribute, mgo.Pointer, rowDescriptor.ycA());
                    break;
                case 25:    // SQL_ATTR_ROW_STATUS_PTR
                    setting = new mgQ(attribute, mgo.Pointer, implRowDescriptor.ycA());
                    break;
                case 26:    // SQL_ATTR_ROWS_FETCHED_PTR
                    setting = new mgQ(attribute, mgo.Pointer, implRowDescriptor.ycV());
                    break;
                case 10:    // SQL_ATTR_SIMULATE_CURSOR
                    setting = new mgQ(attribute, mgo.Int32, simulateCursor);
                    break;
                case 12:    // SQL_ATTR_USE_BOOKMARKS
                    setting = new mgQ(attribute, mgo.Int32, useBookmarks);
                    break;
                case 9:     // SQL_ROWSET_SIZE
                    setting = new mgQ(attribute, mgo.Int32, rowsetSize);
                    break;

                default:
                    error = maU.R;
                    break;
            }

            flag = error == null;
            if(!flag) {
                return this.R(error);
            } else {
                flag = ycu() == null;
                if(!flag) { ycu().K(mam.O, null, "Value:{0}", (setting != null && setting.D() != null) ? setting.D().ToString() : "<NULL>"); }
                // mah.m writes the value according to its tag, using bufferLength and stringLength
                // for the output.
                flag = setting == null;
                if(!flag) {
                    error = mah.m(setting, value, (short)bufferLength, stringLength, typeof(int), cp);
                }
                return this.R(error);
            }
        }

        /// <summary>Returns information about the data types supported by the data source.</summary>
        public int G(short dataType, int cp) {
            mjU cursor;

            bool flag = ycu() == null;
            if(!flag) { ycu().M(mam.i, "SQLGetTypeInfo", "dataType: {0}, codepage:{1}", dataType, cp); }

            base.K();
            this.FreeStatement();

            // The cursor builder is made from the connection settings and gets the connection
            // properties before rows are added.
            cursor = new mjU(connection.ycs());
            cursor.K((UpY)U().ycI());
            cursor.ycI();

            // With SupportNativeDataType on, Initialize loaded nativeTypes, and native type names
            // are listed; otherwise the standard list is filtered by dataType.
            flag = nativeTypes == null || nativeTypes.ox() == null;
            if(!flag) {
                cursor.C(dataType, nativeTypes.ox(), odbcVersion, U().ycs());
            } else {
                cursor.M(dataType);
            }

            resultSet = cursor.U(U().ycI());
            // The codepage is stored after FreeStatement has reset it to 0, so the built result
            // carries the caller's codepage.
            codepage = cp;
            DescribeColumns(resultSet.AT());
            int status = this.R((maX)null);
            return status;
        }

        /// <summary>There are never more result sets.</summary>
        public int a() {
            bool flag = ycu() == null;
            if(!flag) { ycu().M(mam.i, "SQLMoreResults", ""); }

            base.K();
            flag = ycu() == null;
            if(!flag) {
                ycu().M(mam.O, (string)null, "SQL_NO_DATA");
            }
            // 100 is returned directly, without R, so no diagnostic is recorded; this driver
            // always has at most one result set.
            return 100; // SQL_NO_DATA
        }

        /// <summary>Returns the number of columns in a result set.</summary>
        public int M(IntPtr columnCount) {
            maX error;
            int count;

            bool flag = ycu() == null;
            if(!flag) { ycu().K(mam.i, "SQLNumResultCols", "columnCount: {0}", columnCount); }

            base.K();
            error = null;
            count = 0;
            // The count comes from the open result set; failing that, from the prepared schema;
            // failing that, from the number of items in the parsed statement's select list;
            // otherwise it is 0.
            flag = !(resultSet == null);
            if(!flag) {
                flag = preparedSchema == null || preparedSchema.i() == null;
                if(!flag) {
                    count = preparedSchema.i().Length;
                } else {
                    flag = statement == null || statement.i() == null;
                    if(!flag) {
                        count = statement.i().gI().get_Count();
                    }
                }
            }
            else {
                fYU[] columns = resultSet.AT();
                count = (columns == null) ? 0 : columns.Length;
            }

            flag = ycu() == null;
            if(!flag) { ycu().K(mam.O, null, "columnCount: {0}", count); }

            error = mah.n((short)count, columnCount);
            int status = this.R(error);
            return status;
        }

        /// <summary>Returns the number of parameters in a statement.</summary>
        public int n(IntPtr parameterCount) {
            bool flag = ycu() == null;
            if(!flag) { ycu().K(mam.i, "SQLNumParams", "pcpar: {0}", parameterCount); }

            base.K();
            int count = 0;

            // The count is the number of parameter tokens in the parsed statement; before any
            // statement is parsed, maU.p is returned.
            flag = statement == null || statement.e() == null;
            if(!flag) {
                count = statement.e().gB().get_Count();

                flag = ycu() == null;
                if(!flag) { ycu().K(mam.O, null, "pcpar: {0}", count); }
            }
            else {
                return this.R(maU.p);
            }

            int status = this.R(mah.M(count, parameterCount));
            return status;
        }

        /// <summary>This function is used in conjunction with SQLPutData.</summary>
        public int O(IntPtr value) {
            maX error;

            bool flag = ycu() == null;
            if(!flag) { ycu().K(mam.i, "SQLParamData", "value: {0}", value); }

            base.K();

            // A negative value means no parameter is waiting: -1, or the code -(n + 100) set by
            // SQLPutData. The statement is then run again; FindDataAtExecParameter either finds
            // the next parameter that needs data (status 99) or lets execution finish.
            flag = dataAtExecParameter >= 0;
            if(!flag) {
                dataAtExecParameter = -1;

                // dataAtExecParameter is reset to -1 first so that RunStatement starts a fresh
                // search for data-at-exec parameters.
                error = RunStatement();
                if(error == null) {
                    return this.R(error);
                }
                // Success and any error other than SQL_NEED_DATA end here; on 99 the parameter
                // just found is handled below.
                if(error.ycP() != 99) {   // SQL_NEED_DATA
                    return this.R(error);
                }
            }

            int parameter = dataAtExecParameter;
            error = null;
            mae appDescriptor = paramDescriptor.F(parameter, true);
            mae implDescriptor = implParamDescriptor.F(parameter, true);

            // While the APD marks this row's value as data-at-exec and no bytes have arrived yet,
            // the call returns the parameter's data pointer as its token together with
            // SQL_NEED_DATA (maU.Uz). Otherwise the data is already there and the statement runs.
            flag = !appDescriptor.U(dataAtExecRow) || implDescriptor.C != null;
            if(!flag) {
                // Return the data pointer of the parameter that needs data.
                if(appDescriptor.hnp != IntPtr.Zero) {
                    error = mah.Wr(appDescriptor.hnp, value, 0);
                }

                if(error == null) {
                    error = maU.Uz;
                }

                return this.R(error);
            } else {
                // Running again makes BuildParameters use the bytes gathered by SQLPutData and ask
                // for the next parameter still missing.
                return this.R(RunStatement());
            }
        }

        /// <summary>Prepares an SQL string for execution.</summary>
        public int a(IntPtr statementText, int textLength, int cp) {
            string text;
            maX error;

            bool flag = ycu() == null;
            if(!flag) { ycu().f(mam.i, "SQLPrepare", "statementText: {0}, textLength: {1}, codepage: {2}", statementText, textLength, cp); }

            // FreeStatement releases any earlier prepared query and schema before the new text is
            // parsed.
            base.K();
            this.FreeStatement();

            error = null;
            if((error = mah.Y(statementText, textLength, out text, cp)) != null) {
                return this.R(error);
            }

            flag = ycu() == null;
            if(!flag) { ycu().K(mam.O, "SQLPrepare", "statementText: {0}", text); }

            error = this.PrepareStatement(text, cp);
            if(error == null) {
                try {
                    // The result schema is worked out now so SQLDescribeCol, SQLColAttribute,
                    // SQLNumResultCols and SQLDescribeParam can answer before execution.
                    preparedSchema = DescribePrepared(statement);
                } catch(Exception ex) {
                    // On failure the schema is cleared. Ucw exceptions keep maU.UQ with the
                    // message added; other exceptions get a new error with maU.UQ's code and state
                    // and the exception message, or maU.UQ's own text when there is no message.
                    preparedSchema = null;
                    error = maU.UQ.EN(ex.Message);
                    if(!(ex is Ucw)) {
                        error = new maX(maU.UQ.ycP(), maU.UQ.ycI(), ex.Message == null ? maU.UQ.ycd() : ex.Message);
                    }
                }
            }
            return this.R(error);
        }

        /// <summary>Returns the primary key columns of a table.</summary>
        public int e(IntPtr catalogName, short nameLength1, IntPtr schemaName, short nameLength2, IntPtr tableName, short nameLength3, int cp) {
            string catalog, schema, table;
            maX error;
            maY cursor;
            bool supportsCatalogs, supportsSchemas;
            UoD keys;

            bool flag = ycu() == null;
            if(!flag) { ycu().f(mam.i, "SQLPrimaryKeys", "szCatalogName: {0}, cbCatalogName: {1}, szSchemaName: {2}, cbSchemaName: {3}, szTableName: {4}, cbTableName: {5}, codepage: {6}", catalogName, nameLength1, schemaName, nameLength2, tableName, nameLength3, cp); }

            base.K();
            this.FreeStatement();

            catalog = null;
            schema = null;
            table = null;
            error = null;

            if(catalogName != IntPtr.Zero && (error = mah.Y(catalogName, (int)nameLength1, out catalog, cp)) != null) {
                return this.R(error);
            }
            if(schemaName != IntPtr.Zero && (error = mah.Y(schemaName, (int)nameLength2, out schema, cp)) != null) {
                return this.R(error);
            }
            if(tableName != IntPtr.Zero && (error = mah.Y(tableName, (int)nameLength3, out table, cp)) != null) {
                return this.R(error);
            }

            // The availability check runs after decoding, so bad name buffers are reported before
            // maU.UR.
            flag = U().ycP();
            if(!flag) {
                return this.R(maU.UR);
            }

            flag = ycu() == null;
            if(!flag) { ycu().f(mam.O, (string)null, "szCatalogName: {0}", catalogName, nameLength1, cp); }
            flag = ycu() == null;
            if(!flag) { ycu().f(mam.O, (string)null, "szSchemaName: {0}", schemaName, nameLength2, cp); }
            flag = ycu() == null;
            if(!flag) { ycu().f(mam.O, (string)null, "szTableName: {0}", tableName, nameLength3, cp); }
            flag = ycu() == null;
            if(!flag) { ycu().f(mam.O, (string)null, "CatalogName: {0}, SchemaName: {1}, TableName: {2}", catalog, schema, table); }

            cursor = new maY();
            cursor.K((UpY)U().ycI());
            cursor.ycI();

            // Bit 1 of the catalog and schema flags decides whether those names are used as
            // filters and returned.
            supportsCatalogs = (U().yyc() & 1) > 0;
            supportsSchemas = (U().yyy() & 1) > 0;
            catalog = supportsCatalogs ? catalog : null;
            schema = supportsSchemas ? schema : null;

            try {
                // Primary key names are compared for equality in QueryPrimaryKeys, so no pattern
                // escaping is applied.
                keys = QueryPrimaryKeys(catalog, schema, table);
            } catch(Exception ex) {
                return this.R(maU.U.EN(UnV.wA(ex)));
            }

            // Each key row is copied in the ODBC SQLPrimaryKeys column order, with catalog and
            // schema nulled when they are not supported.
            while(keys.Ay()) {
                string keyCatalog = (string)keys.uy(0, 16);
                string keySchema = (string)keys.uy(1, 16);
                string keyTable = (string)keys.uy(2, 16);
                string keyColumn = (string)keys.uy(3, 16);
                short keySeq = (short)keys.uy(4, 10);
                string keyName = (string)keys.uy(5, 16);

                wzz row = new wzz();
                row.Add(supportsCatalogs ? keyCatalog : null);
                row.Add(supportsSchemas ? keySchema : null);
                row.Add(keyTable);
                row.Add(keyColumn);
                row.Add(keySeq);
                row.Add(keyName);
                cursor.X(row);
            }

            resultSet = cursor.U(connection.ycI());
            DescribeColumns(resultSet.AT());
            return this.R(error);
        }

        /// <summary>Returns the list of procedure names.</summary>
        public int B(IntPtr catalogName, short nameLength1, IntPtr schemaName, short nameLength2, IntPtr procName, short nameLength3, int cp) {
            maX error;
            string catalog, schema;

            bool flag = ycu() == null;
            if(!flag) { ycu().f(mam.i, "SQLProcedures", "szCatalogName: {0}, cbCatalogName: {1}, szSchemaName: {2}, cbSchemaName: {3}, szProcName: {4}, cbProcName: {5}, codepage: {6}", catalogName, nameLength1, schemaName, nameLength2, procName, nameLength3, cp); }

            base.K();
            this.FreeStatement();

            error = null;
            catalog = null;
            schema = null;
            string procedure = null;

            if(catalogName != IntPtr.Zero && (error = mah.Y(catalogName, (int)nameLength1, out catalog, cp)) != null) {
                return this.R(error);
            }
            if(schemaName != IntPtr.Zero && (error = mah.Y(schemaName, (int)nameLength2, out schema, cp)) != null) {
                return this.R(error);
            }
            if(procName != IntPtr.Zero && (error = mah.Y(procName, (int)nameLength3, out procedure, cp)) != null) {
                return this.R(error);
            }

            flag = U().ycP();
            if(!flag) {
                return this.R(maU.UR);
            }

            maa cursor = new maa();
            cursor.K((UpY)U().ycI());
            cursor.ycI();

            // The procedure functions test bit 2 of the catalog and schema flags instead of bit 1.
            bool supportsCatalogs = (U().yyc() & 2) > 0;
            bool supportsSchemas = (U().yyy() & 2) > 0;
            UoD procedures = QueryProcedures(supportsCatalogs ? catalog : null, supportsSchemas ? schema : null, procedure);

            // The four empty strings fill NUM_INPUT_PARAMS, NUM_OUTPUT_PARAMS, NUM_RESULT_SETS and
            // REMARKS, and the closing 1 is PROCEDURE_TYPE.
            while(procedures.Ay()) {
                wzz row = new wzz();
                row.Add(supportsCatalogs ? procedures.NH(0) : null);
                row.Add(supportsSchemas ? procedures.NH(1) : null);
                row.Add(procedures.NH(2));
                row.Add(string.Empty);
                row.Add(string.Empty);
                row.Add(string.Empty);
                row.Add(string.Empty);
                row.Add(1);
                cursor.X(row);
            }

            resultSet = cursor.U(U().ycI());
            DescribeColumns(resultSet.AT());
            return this.R(error);
        }

        /// <summary>Returns the list of input and output parameters of procedures.</summary>
        public int o(IntPtr catalogName, short nameLength1, IntPtr schemaName, short nameLength2, IntPtr procName, short nameLength3, IntPtr columnName, short nameLength4, int cp) {
            maX error;
            string catalog, schema, procedure, column;

            bool flag = ycu() == null;
            if(!flag) { ycu().d(mam.i, "SQLProcedureColumns", "szCatalogName: {0}, cbCatalogName: {1}, szSchemaName: {2}, cbSchemaName: {3}, szProcName: {4}, cbProcName: {5}, szColumnName: {6}, cbColumnName: {7}, codepage: {8}", catalogName, nameLength1, schemaName, nameLength2, procName, nameLength3, columnName, nameLength4, cp); }

            base.K();
            this.FreeStatement();

            error = null;
            catalog = null;
            schema = null;
            procedure = null;
            column = null;

            if(catalogName != IntPtr.Zero && (error = mah.Y(catalogName, (int)nameLength1, out catalog, cp)) != null) {
                return this.R(error);
            }
            if(schemaName != IntPtr.Zero && (error = mah.Y(schemaName, (int)nameLength2, out schema, cp)) != null) {
                return this.R(error);
            }
            if(procName != IntPtr.Zero && (error = mah.Y(procName, (int)nameLength3, out procedure, cp)) != null) {
                return this.R(error);
            }
            if(columnName != IntPtr.Zero && (error = mah.Y(columnName, (int)nameLength4, out column, cp)) != null) {
                return this.R(error);
            }

            flag = U().ycP();
            if(!flag) {
                return this.R(maU.UR);
            }

            UBa properties = connection.ycI();
            maz cursor = new maz();
            cursor.K((UpY)properties);
            cursor.ycI();

            // The query renames sys_procedureparameters columns to the ODBC SQLProcedureColumns
            // names; CASE turns the nullable flag into 'YES' or 'NO'.
            string query = "SELECT CatalogName AS PROCEDURE_CAT, SchemaName AS PROCEDURE_SCHEM, ProcedureName AS PROCEDURE_NAME, ColumnName AS COLUMN_NAME, Direction AS COLUMN_TYPE, DataType AS DATA_TYPE, DataTypeName AS TYPE_NAME, NumericPrecision AS PRECISION, Length AS LENGTH, NumericScale AS SCALE, 10 AS RADIX, IsNullable AS NULLABLE, Description AS REMARKS, NULL AS COLUMN_DEF, NULL AS SQL_DATA_TYPE, NULL AS SQL_DATETIME_SUB, NULL AS CHAR_OCTET_LENGTH, Ordinal AS ORDINAL_POSITION, CASE WHEN IsNullable = TRUE THEN 'YES' ELSE 'NO' END AS IS_NULLABLE FROM sys_procedureparameters";
            // Empty catalog and schema filters fall back to the connection's defaults, so
            // parameters are listed only for that catalog and schema.
            if(UnV.QF(catalog)) {
                catalog = properties.AN();
            }
            if(UnV.QF(schema)) {
                schema = properties.AA();
            }

            // With SQL_ATTR_METADATA_ID 1, names are identifiers, so % and _ are escaped too and
            // match literally; otherwise only ^ [ ] are escaped, keeping % and _ as wildcards.
            char[] escapeChars = metadataId == 1 ? new char[] { '%', '_', '^', '[', ']', '\\' } : new char[] { '^', '[', ']' };
            string catalogFilter = UnV.Cd(catalog, escapeChars);
            string schemaFilter = UnV.Cd(schema, escapeChars);
            string procedureFilter = UnV.Cd(procedure, escapeChars);

            string[] filterNames = new string[] { "CatalogName", "SchemaName", "ProcedureName" };
            string[] filterValues = new string[] { catalogFilter, schemaFilter, procedureFilter };
            UgX metadataQuery = mjm.q(properties, query, filterNames, filterValues);
            UoD parameters = metadataQuery.sf(metadataQuery.p());

            bool supportsCatalogs = (U().yyc() & 2) > 0;
            bool supportsSchemas = (U().yyy() & 2) > 0;
            bool nativeDataType = U().ycI().ud("SupportNativeDataType", false);

            while(parameters.Ay()) {
                // One leading @ is removed, and the column filter is matched with MatchesPattern;
                // a null filter matches every parameter.
                string parameterName = this.TrimParameterPrefix((string)parameters.NH(3));
                flag = !MatchesPattern(column, parameterName, false);
                if(!flag) {
                    wzz row = new wzz();
                    row.Add(supportsCatalogs ? parameters.NH(0) : null);
                    row.Add(supportsSchemas ? parameters.NH(1) : null);
                    row.Add(parameters.NH(2));
                    row.Add(parameterName);

                    // Directions 0, 1, 2 and 4 pass through as COLUMN_TYPE, and any other value
                    // becomes 0.
                    int direction = (int)parameters.NH(4);
                    int columnType = 0;
                    switch(direction) {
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

                    // mjR.M may change dataType and supply nativeTypeName from the connection
                    // settings; TYPE_NAME is the source name when SupportNativeDataType is on.
                    int dataType = (int)parameters.NH(5);
                    string dataTypeName = Convert.ToString(parameters.NH(6));
                    string nativeTypeName = null;
                    mjR.M(ref dataType, ref nativeTypeName, odbcVersion, connection.ycs().X(), connection.ycs().h());
                    row.Add(dataType);
                    row.Add(nativeDataType ? dataTypeName : nativeTypeName);

                    // BUFFER_LENGTH is twice LENGTH when the connection option X() is set, for
                    // example 50 becomes 100; otherwise it equals LENGTH.
                    int length = (int)parameters.NH(8);
                    row.Add(length);
                    flag = !connection.ycs().X();
                    if(!flag) {
                        row.Add(length * 2);
                    } else {
                        row.Add(length);
                    }
                    // The remaining values come straight from the query, except SQL_DATA_TYPE,
                    // which repeats the mapped dataType.
                    row.Add(parameters.NH(9));
                    row.Add(parameters.NH(10));
                    row.Add(parameters.NH(11));
                    row.Add(parameters.NH(12));
                    row.Add(parameters.NH(13));
                    row.Add(dataType);
                    row.Add(parameters.NH(15));
                    row.Add(parameters.NH(16));
                    row.Add(parameters.NH(17));
                    row.Add(parameters.NH(18));
                    cursor.X(row);
                }
            }

            resultSet = cursor.U(properties);
            DescribeColumns(resultSet.AT());
            return this.R(error);
        }

        /// <summary>Supplies parameter data at execution time.</summary>
        public int C(IntPtr data, long strLenOrInd) {
            bool flag = ycu() == null;
            if(!flag) { ycu().M(mam.i, "SQLPutData", "data: {0}, strLen_or_Ind: {1}", data, strLenOrInd); }

            base.K();
            // -1 means no parameter is waiting for data, so maU.p is returned.
            flag = !(dataAtExecParameter == -1);
            if(!flag) {
                return this.R(maU.p);
            }

            // Has the statement been cancelled, if so return error.
            flag = !cancelled;
            if(!flag) {
                this.CloseResults();
                return this.R(odbcVersion == 3 ? maU.Um : maU.o);
            }

            // A negative value encodes parameter n as -(n + 100); for example -103 decodes to 3.
            // Positive values are the parameter number itself.
            int parameter = dataAtExecParameter > 0 ? dataAtExecParameter : -dataAtExecParameter + -100;

            mae implDescriptor = implParamDescriptor.F(parameter, true);
            mae appDescriptor = paramDescriptor.F(parameter, true);

            // X appends this chunk to the IPD's byte buffer C, creating it on the first call, so
            // several SQLPutData calls build one value.
            implDescriptor.X(data, (int)strLenOrInd);

            // Move on to the next parameter once all of the data has been put.
            flag = implDescriptor.C == null;
            if(!flag) {
                flag = !(appDescriptor.p() != IntPtr.Zero);
                if(!flag) {
                    // The indicator holds -100 minus the length, so -150 gives an expected 50
                    // bytes. An expected 0 keeps the parameter encoded as -(n + 100); otherwise -1
                    // is stored once at least that many bytes have arrived, so after 30 of 50
                    // bytes it still waits.
                    int expected = -(appDescriptor.X(dataAtExecRow) - -100);
                    flag = !(expected == 0);
                    if(!flag) {
                        dataAtExecParameter = -parameter + -100;
                    } else {
                        flag = implDescriptor.C.Count < expected;
                        if(!flag) {
                            dataAtExecParameter = -1;
                        }
                    }
                }
                else {
                    // Without an indicator, -1 is stored once the collected byte count reaches the
                    // IPD length.
                    flag = implDescriptor.C.Count < implDescriptor.P;
                    if(!flag) {
                        dataAtExecParameter = -1;
                    }
                }
            }

            return this.R((maX)null);
        }

        /// <summary>Returns the number of rows affected.</summary>
        public int J(IntPtr rowCount) {
            int count;
            bool flag = ycu() == null;
            if(!flag) { ycu().K(mam.i, "SQLRowCount", "rowCount: {0}", rowCount); }

            base.K();
            // A count is reported only for statements whose parsed form has PU(), q() or D(), the
            // three branches DescribePrepared turns into a SELECT; negative counts become 0 and
            // other statements report -1.
            flag = statement == null || statement.PU() == null && statement.q() == null && statement.D() == null;
            if(!flag) {
                count = resultSet == null ? 0 : resultSet.AP();
                count = count > -1 ? count : 0;
            } else {
                count = -1;
            }
            flag = ycu() == null;
            if(!flag) { ycu().K(mam.O, null, "rowCount: {0}", count); }

            int status = this.R(mah.WP(count, rowCount, 0));
            return status;
        }

        /// <summary>Associates a cursor name with the statement.</summary>
        public int M(IntPtr cursorNamePtr, short nameLength, int cp) {
            maX error;
            string name;
            int status;

            bool flag = ycu() == null;
            if(!flag) { ycu().f(mam.i, "SQLSetCursorName", "cursorName: {0}, nameLength: {1}, codepage: {2}", cursorNamePtr, nameLength, cp); }

            base.K();
            error = null;
            name = null;
            // The decoded name is stored as given, replacing any name generated by
            // SQLGetCursorName.
            flag = (error = mah.Y(cursorNamePtr, (int)nameLength, out name, cp)) == null;
            if(!flag) {
                status = this.R(error);
            }
            else {
                cursorName = name;
                status = this.R(error);
            }

            return status;
        }

        /// <summary>Positions a cursor within the fetched block of data.</summary>
        public int n(ulong irow, ushort fOption, ushort fLock) {
            bool flag = ycu() == null;
            if(!flag) { ycu().f(mam.i, "SQLSetPos", "irow: {0}, fOption: {1}, fLock: {2}", irow, fOption, fLock); }

            base.K();
            // Positioning needs the positioner made by RunStatement; catalog result sets have none
            // and get maU.Ue.
            flag = resultSet != null && positioner != null;
            if(!flag) {
                return this.R(maU.Ue);
            }

            // Only the forward-only cursor type 0 is handled.
            flag = cursorType == 0;
            if(!flag) {
                return this.R(maU.Ua);
            }

            // Only SQL_REFRESH (1) does any work. Updates and deletes (2, 3) give an error, and
            // other options are reported as not supported.
            switch((short)fOption) {
                case 1:
                    return this.R(PositionCursor(irow, fOption));

                case 0:
                    // SQL_POSITION only succeeds for row 1, the single row of the current rowset.
                    flag = !(irow == 1ul);
                    if(!flag) {
                        return this.R((maX)null);
                    }
                    return this.R(maU.X);

                case 2:
                case 3:
                    return this.R(maU.X);
            }

            return this.R(maU.Ua);
        }

        /// <summary>Moves the forward only cursor to the requested row and loads the bound values.</summary>
        private maX PositionCursor(ulong row, ushort option) {
            maX error = null;
            int position;
            // Only a one-row rowset with a row number of at least 1 can be refreshed; anything
            // else gives maU.X.
            bool flag = 1 != rowDescriptor.ycI() || row == 0ul;
            if(!flag) {
                // A negative position means no row has been fetched yet, giving maU.z.
                position = positioner.p();
                flag = position >= 0;
                if(!flag) {
                    error = maU.z;
                } else {
                    // The target row (irow - 1) may not be past the current position; moving
                    // forward gives maU.UU.
                    flag = (int)row - 1 <= position;
                    if(!flag) {
                        error = maU.UU;
                    } else {
                        // The cursor steps back one row per Ac() call; for example, position 5 and
                        // irow 3 target index 2 and need three steps. A failed step gives maU.z.
                        row--;
                        while(position != (int)row) {
                            flag = !resultSet.Ac();
                            if(!flag) {
                                position--;
                            }
                            else {
                                error = maU.z;
                                break;
                            }
                        }
                        // The reached position is stored even when a step failed; the bound values
                        // are only reloaded on success.
                        positioner.q(position);
                        flag = !(error == null);
                        if(!flag) {
                            error = this.LoadBoundRow();
                        }
                    }
                }
            } else {
                error = maU.X;
            }

            return error;
        }

        private maX LoadBoundRow() {
            maX error = null;
            bool flag;

            // Each ARD record's current buffer value is read back and given to the positioner, so
            // the row is refreshed from what the application holds.
            foreach(mae descriptor in rowDescriptor.ycB()) {
                flag = !(descriptor == null);
                if(!flag) {
                    continue;
                }

                // Wide (-8) and narrow (1) character buffers are decoded with the configured wide
                // and narrow codepages; other types use 0.
                int cp = 0;
                if(descriptor.d == -8) {
                    cp = mgz.V;
                }
                if(descriptor.d == 1) {
                    cp = mgz.D;
                }

                // A bind offset read failure is only recorded through C, and the record is read
                // with offset 0.
                ulong bindOffset = 0ul;
                flag = !(rowDescriptor.ycs() != IntPtr.Zero);
                if(!flag) {
                    maX offsetError = mah.h(rowDescriptor.ycs(), out bindOffset);
                    if(offsetError != null) {
                        this.C(offsetError);
                    }
                }

                // Records are numbered from 1 while the positioner's columns are indexed from 0.
                int index = descriptor.O() - 1;
                object value = null;
                error = descriptor.X(index, (int)bindOffset, odbcVersion, out value, cp);
                if(error != null) {
                    return error;
                }

                try {
                    positioner.p(index, value);
                } catch(Exception ex) {
                    return maU.U.EN(ex.Message);
                }
            }

            // The positioner receives executingQuery.Uf() when a query exists; exceptions become
            // maU.U.
            try {
                flag = executingQuery == null;
                if(!flag) {
                    positioner.L(executingQuery.Uf());
                }
            }
            catch(Exception ex) {
                error = maU.U.EN(ex.Message);
            }

            return error;
        }

        /// <summary>Sets attributes that are related to a statement.</summary>
        public int e(int attribute, IntPtr value, int stringLength, int cp) {
            maX error;
            long number;

            bool flag = ycu() == null;
            if(!flag) { ycu().q(mam.i, "SQLSetStmtAttr", "attribute: {0}, value: {1}, stringLength: {2}, codepage: {3}", attribute, value, stringLength, cp); }

            base.K();
            error = null;

            switch(attribute) {
                case 10011: // SQL_ATTR_APP_PARAM_DESC
                    // Explicit application descriptors are checked by AssignDescriptor; when it
                    // reports an error and the field is set, F(1) is called on the descriptor, the
                    // value Initialize gives application descriptors.
                    error = AssignDescriptor(ref paramDescriptor, defaultParamDescriptor, value, true);
                    flag = error == null || paramDescriptor == null;
                    if(!flag) {
                        paramDescriptor.F(1);
                    }
                    break;
                case 10010: // SQL_ATTR_APP_ROW_DESC
                    // The IRD is detached with K(null) before the ARD changes and attached again
                    // afterwards, the same pairing used for the IRD case below.
                    implRowDescriptor.K(null);
                    error = AssignDescriptor(ref rowDescriptor, defaultRowDescriptor, value, true);
                    implRowDescriptor.K(this);
                    flag = error == null || rowDescriptor == null;
                    if(!flag) { rowDescriptor.F(1); }
                    break;
                case 4:     // SQL_ATTR_ASYNC_ENABLE
                    // Several attributes store a fixed value and ignore the argument, so
                    // SQLGetStmtAttr reports the fixed value.
                    asyncEnable = 0;
                    break;
                case 7:     // SQL_ATTR_CONCURRENCY
                    concurrency = 1;
                    break;
                case -1:    // SQL_ATTR_CURSOR_SCROLLABLE
                    cursorScrollable = 0;
                    break;
                case -2:    // SQL_ATTR_CURSOR_SENSITIVITY
                    cursorSensitivity = -2;
                    break;
                case 6:     // SQL_ATTR_CURSOR_TYPE, only forward only is supported
                    // Any cursor type other than 0 gives maU.Uc, but cursorType is still set to 0.
                    number = mah.p(value);
                    flag = number == 0L;
                    if(!flag) {
                        error = maU.Uc;
                    }
                    cursorType = 0;
                    break;
                case 15:    // SQL_ATTR_ENABLE_AUTO_IPD
                    // SQL_ATTR_ENABLE_AUTO_IPD is read from the value argument itself, not through
                    // it as a pointer.
                    autoIpd = value.ToInt32();
                    break;
                case 16:    // SQL_ATTR_FETCH_BOOKMARK_PTR
                    fetchBookmarkPtr = IntPtr.Zero;
                    break;
                case 10013: // SQL_ATTR_IMP_PARAM_DESC
                    error = AssignDescriptor(ref implParamDescriptor, defaultImplParamDescriptor, value, false);
                    flag = error == null || implParamDescriptor == null;
                    if(!flag) { implParamDescriptor.F(2); }
                    break;
                case 10012: // SQL_ATTR_IMP_ROW_DESC
                    implRowDescriptor.K(null);
                    error = AssignDescriptor(ref implRowDescriptor, defaultImplRowDescriptor, value, false);
                    implRowDescriptor.K(this);
                    flag = error == null || implRowDescriptor == null;
                    if(!flag) { implRowDescriptor.F(2); }
                    break;
                case 8:     // SQL_ATTR_KEYSET_SIZE
                    keysetSize = 0;
                    break;
                case 3:     // SQL_ATTR_MAX_LENGTH
                    // mah.a reads the integer attribute from value; SQL_ATTR_MAX_LENGTH is passed
                    // to the converter when GetConverter first creates it.
                    maxLength = mah.a(value);
                    break;
                case 1:     // SQL_ATTR_MAX_ROWS
                    maxRows = mah.a(value);
                    break;
                case 10014: // SQL_ATTR_METADATA_ID
                    metadataId = mah.a(value);
                    break;
                case 2:     // SQL_ATTR_NOSCAN
                    noScan = 2;
                    break;
                case 17:    // SQL_ATTR_PARAM_BIND_OFFSET_PTR
                    // Pointer attributes are stored on the descriptor that owns them;
                    // BuildParameters and FetchRowset read them from there.
                    paramDescriptor.b(value);
                    break;
                case 18:    // SQL_ATTR_PARAM_BIND_TYPE
                    paramDescriptor.R(mah.a(value));
                    break;
                case 19:    // SQL_ATTR_PARAM_OPERATION_PTR
                    paramDescriptor.v(value);
                    break;
                case 20:    // SQL_ATTR_PARAM_STATUS_PTR
                    implParamDescriptor.v(value);
                    break;
                case 21:    // SQL_ATTR_PARAMS_PROCESSED_PTR
                    implParamDescriptor.G(value);
                    break;
                case 22:    // SQL_ATTR_PARAMSET_SIZE
                    paramDescriptor.L(mah.a(value));
                    break;
                case 0:     // SQL_ATTR_QUERY_TIMEOUT
                    queryTimeout = 0;
                    break;
                case 11:    // SQL_ATTR_RETRIEVE_DATA
                    retrieveData = mah.a(value);
                    break;
                case 27:    // SQL_ATTR_ROW_ARRAY_SIZE
                    rowDescriptor.L(mah.a(value));
                    break;
                case 23:    // SQL_ATTR_ROW_BIND_OFFSET_PTR
                    rowDescriptor.b(value);
                    break;
                case 5:     // SQL_ATTR_ROW_BIND_TYPE
                    rowDescriptor.R(mah.a(value));
                    break;
                case 14:    // SQL_ATTR_ROW_NUMBER
                    rowNumber = mah.a(value);
                    break;
                case 24:    // SQL_ATTR_ROW_OPERATION_PTR
                    rowDescriptor.v(value);
                    break;
                case 25:    // SQL_ATTR_ROW_STATUS_PTR
                    implRowDescriptor.v(value);
                    break;
                case 26:    // SQL_ATTR_ROWS_FETCHED_PTR
                    implRowDescriptor.G(value);
                    break;
                case 10:    // SQL_ATTR_SIMULATE_CURSOR
                    simulateCursor = 0;
                    break;
                case 12:    // SQL_ATTR_USE_BOOKMARKS
                    useBookmarks = 0;
                    break;
                // SQL_ROWSET_SIZE also sets the ARD array size, which FetchRowset uses as the
                // number of rows per call.
                case 9:     // SQL_ROWSET_SIZE
                    rowsetSize = mah.a(value);
                    rowDescriptor.L(mah.a(value));
                    break;

                // Driver specific attributes are quietly ignored.
                case 1226:
                // These three driver-specific attributes are accepted and dropped.
                case 1227:
                case 1228:
                    break;

                default:
                    error = maU.R;
                    break;
            }

            int status = this.R(error);
            return status;
        }

        /// <summary>Sets options that control cursor behavior. This function has been deprecated.</summary>
        public int F(ushort fConcurrency, long crowKeyset, ushort crowRowset, int cp) {
            int status;
            ushort infoType, supported;
            IntPtr info;

            bool flag = ycu() == null;
            if(!flag) { ycu().q(mam.i, "SQLSetScrollOptions", "fConcurrency: {0}, crowKeyset: {1}, crowRowset: {2}, codepage: {3}", fConcurrency, crowKeyset, crowRowset, cp); }

            base.K();

            info = IntPtr.Zero;

            // Select the cursor attributes information type of the requested cursor.
            if(crowKeyset == 0L) {
                infoType = 147;     // SQL_FORWARD_ONLY_CURSOR_ATTRIBUTES2
            } else if(crowKeyset == -3L) {
                infoType = 168;     // SQL_STATIC_CURSOR_ATTRIBUTES2
            } else if(crowKeyset == -1L) {
                infoType = 151;     // SQL_KEYSET_CURSOR_ATTRIBUTES2
            } else if(crowKeyset == -2L) {
                infoType = 145;     // SQL_DYNAMIC_CURSOR_ATTRIBUTES2
            } else if(crowKeyset > (long)crowRowset) {
                infoType = 151;     // SQL_KEYSET_CURSOR_ATTRIBUTES2
            } else {
                return this.R(maU.UU);
            }

            // A 4-byte unmanaged buffer receives the info value; a negative status from the
            // connection is returned, and the buffer is freed in finally.
            info = Marshal.AllocHGlobal(4);
            try {
                Marshal.WriteInt32(info, 0);
                flag = (status = connection.q(infoType, info, 0, IntPtr.Zero, 0)) >= 0;
                if(!flag) { return status; }

                supported = (ushort)Marshal.ReadInt32(info);
            } finally {
                Marshal.FreeHGlobal(info);
            }
            // Concurrencies 1 to 4 must have bits 1, 2, 4 and 8 set in the reported mask; other
            // values give maU.Uf.
            if(fConcurrency == 1) {
                if((supported & 1) == 0) {
                    return this.R(maU.UD);
                }
            } else if(fConcurrency == 2) {
                if((supported & 2) == 0) {
                    return this.R(maU.UD);
                }
            } else if(fConcurrency == 3) {
                if((supported & 4) == 0) {
                    return this.R(maU.UD);
                }
            } else if(fConcurrency == 4) {
                if((supported & 8) == 0) {
                    return this.R(maU.UD);
                }
            } else {
                return this.R(maU.Uf);
            }

            // Set the cursor type.
            if(keysetSize == 0) {
                flag = (status = this.e(6, new IntPtr(0), 0, cp)) >= 0;
                if(!flag) { return status; }
            } else if(keysetSize == -3) {
                flag = (status = this.e(6, new IntPtr(-3), 0, cp)) >= 0;
                if(!flag) { return status; }
            } else if(keysetSize == -1) {
                flag = (status = this.e(6, new IntPtr(1), 0, cp)) >= 0;
                if(!flag) { return status; }
            } else if(keysetSize == -2) {
                flag = (status = this.e(6, new IntPtr(2), 0, cp)) >= 0;
                if(!flag) { return status; }
            } else if(crowKeyset > (long)crowRowset) {
                flag = (status = this.e(6, new IntPtr(1), 0, cp)) >= 0;
                if(!flag) { return status; }
            }

            // SQL_ATTR_CONCURRENCY, SQL_ATTR_KEYSET_SIZE and SQL_ROWSET_SIZE.
            flag = (status = this.e(7, new IntPtr((int)fConcurrency), 0, cp)) >= 0;
            if(!flag) { return status; }
            flag = (status = this.e(8, new IntPtr(keysetSize), 0, cp)) >= 0;
            if(!flag) { return status; }
            flag = (status = this.e(9, new IntPtr((int)crowRowset), 0, cp)) >= 0;
            if(!flag) { return status; }

            return 0;
        }

        /// <summary>Returns the columns that identify a row of a table.</summary>
        public int C(ushort identifierType, IntPtr catalogName, short nameLength1, IntPtr schemaName, short nameLength2, IntPtr tableName, short nameLength3, ushort scope, ushort nullable, int cp) {
            maX error;
            string catalog, schema, table;

            bool flag = ycu() == null;
            if(!flag) { ycu().F(mam.i, "SQLSpecialColumns", "identifierType: {0}, catalogName: {1}, nameLength1: {2}, schemaName: {3}, nameLength2: {4}, tableName: {5}, nameLength3: {6}, scope: {7}, nullable: {8}, codepage: {9}", identifierType, catalogName, nameLength1, schemaName, nameLength2, tableName, nameLength3, scope, nullable, cp); }

            base.K();
            error = null;
            this.FreeStatement();

            catalog = null;
            schema = null;
            table = null;

            if(catalogName != IntPtr.Zero && (error = mah.Y(catalogName, (int)nameLength1, out catalog, cp)) != null) {
                return this.R(error);
            }
            if(schemaName != IntPtr.Zero && (error = mah.Y(schemaName, (int)nameLength2, out schema, cp)) != null) {
                return this.R(error);
            }
            if(tableName != IntPtr.Zero && (error = mah.Y(tableName, (int)nameLength3, out table, cp)) != null) {
                return this.R(error);
            }

            flag = ycu() == null;
            if(!flag) { ycu().f(mam.O, (string)null, "Memory(catalogName): {0}", catalogName, nameLength1, cp); }
            flag = ycu() == null;
            if(!flag) { ycu().f(mam.O, (string)null, "Memory(schemaName): {0}", schemaName, nameLength2, cp); }
            flag = ycu() == null;
            if(!flag) { ycu().f(mam.O, (string)null, "Memory(tableName): {0}", tableName, nameLength3, cp); }

            bool nativeDataType = U().ycI().ud("SupportNativeDataType", false);

            ApplyDefaultCatalog(ref catalog, ref schema);

            flag = connection == null;
            if(!flag) {
                mag cursor = new mag();
                cursor.K((UpY)U().ycI());
                cursor.ycI();

                try {
                    bool supportsCatalogs = (U().yyc() & 1) > 0;
                    bool supportsSchemas = (U().yyy() & 1) > 0;

                    // The table's columns are read with no column filter; the identifier type and
                    // nullable arguments decide which rows are kept.
                    UoD columns = this.QueryColumns(
                        supportsCatalogs ? catalog : null,
                        supportsSchemas ? schema : null,
                        table, null);

                    Ujk ordinals = new Ujk(columns.AT());

                    while(columns.Ay()) {
                        bool identifies = false;
                        bool inScope = true;
                        bool nullableAllowed = false;

                        // SQL_ROWVER never marks a column, so no rows come back; SQL_BEST_ROWID
                        // keeps key columns; any other identifier type keeps every column.
                        if(identifierType == 2) {
                            // SQL_ROWVER
                        }
                        else if(identifierType == 1) {
                            // SQL_BEST_ROWID
                            identifies |= (bool)columns.NH(ordinals.R("IsKey", (string)null));
                        }
                        else {
                            identifies = true;
                        }

                        // With SQL_NO_NULLS only non-nullable columns stay; if IsNullable cannot
                        // be converted the column counts as nullable and is dropped.
                        if(nullable == 0) {
                            // SQL_NO_NULLS
                            bool isNullable = true;
                            try {
                                isNullable = Convert.ToBoolean(columns.NH(ordinals.R("IsNullable", (string)null)));
                            }
                            catch { }
                            nullableAllowed |= !isNullable;
                        } else {
                            nullableAllowed = true;
                        }

                        string columnCatalog = supportsCatalogs ? (string)columns.NH(ordinals.R("CatalogName", (string)null)) : null;
                        string columnSchema = supportsSchemas ? (string)columns.NH(ordinals.R("SchemaName", (string)null)) : null;
                        string columnTable = (string)columns.NH(ordinals.R("TableName", (string)null));

                        // The schema filter is skipped when the connection option i() is set;
                        // catalog and table must match through MatchesPattern.
                        if(
                            !identifies ||
                            !inScope ||
                            !nullableAllowed ||
                            !MatchesPattern(catalog, columnCatalog, true) ||
                            (!U().ycs().i() && !MatchesPattern(schema, columnSchema, false)) ||
                            !MatchesPattern(table, columnTable, false)) {
                            continue;
                        }

                        short rowScope = 0;
                        if(identifierType == 1) {
                            rowScope = 2;   // SQL_SCOPE_SESSION
                        }

                        wzz row = new wzz();
                        row.Add(rowScope);
                        row.Add(columns.NH(ordinals.R("ColumnName", (string)null)));
                        int dataType = (int)columns.NH(ordinals.R("DataType", (string)null));
                        string dataTypeName = Convert.ToString(columns.NH(ordinals.R("DataTypeName", (string)null)));
                        string nativeTypeName = null;
                        mjR.M(ref dataType, ref nativeTypeName, odbcVersion, U().ycs().X(), U().ycs().h());

                        uint columnSize = 0u;
                        int defaultSize = 0;
                        // A fixed default size from the type table wins; with none, the Length
                        // column is used, and 2000 when it cannot be converted.
                        mjl<mjS> typeInfo = mjR.X((mjS)dataType);
                        if(typeInfo != null) {
                            defaultSize = mjR.e(typeInfo.X());
                        }

                        columnSize = (uint)defaultSize;
                        if(defaultSize <= 0) {
                            try {
                                columnSize = Convert.ToUInt32(columns.NH(ordinals.R("Length", (string)null)));
                            }
                            catch {
                                columnSize = 2000u;
                            }
                        }

                        // The size is capped by the connection limit J(), and for key columns also
                        // by b(); a limit of 0 or less means no cap.
                        flag = U().ycs().J() > 0 && (long)columnSize > U().ycs().J();
                        if(flag) {
                            columnSize = (uint)U().ycs().J();
                        }

                        bool isKey = (bool)columns.NH(ordinals.R("IsKey", (string)null));
                        flag = isKey && U().ycs().b() > 0 && (long)columnSize > U().ycs().b();
                        if(flag) {
                            columnSize = (uint)U().ycs().b();
                        }

                        // Above the limit t(), type 12 is reported as type -1 with the name
                        // "text"; other types keep their type.
                        flag = U().ycs().t() >= 0 && (long)columnSize > U().ycs().t();
                        if(flag) {
                            if(dataType == 12) {
                                dataType = -1;
                                nativeTypeName = "text";
                            }
                        }

                        int decimalDigits = 0;
                        // Buffer length comes from mjR.q and is scaled for types -8, -9 and -10:
                        // times 2 when mgz.V is -1, times 4 when it is -2, times 3 when it is -4.
                        uint bufferLength = mjR.q(dataType, columnSize);
                        flag = dataType == -8 || dataType == -9 || dataType == -10;
                        if(flag) {
                            if(mgz.V == -1) {
                                bufferLength *= 2u;
                            }
                            else if(mgz.V == -2) {
                                bufferLength *= 4u;
                            }
                            else if(mgz.V == -4) {
                                bufferLength *= 3u;
                            }
                        }

                        // For type 3 a larger precision replaces the size, and the scale gives
                        // DECIMAL_DIGITS.
                        flag = dataType == 3;
                        if(flag) {
                            uint precision = (uint)columns.NH(ordinals.R("NumericPrecision", (string)null));
                            if(precision > columnSize) {
                                columnSize = precision;
                            }
                            decimalDigits = (int)columns.NH(ordinals.R("NumericScale", (string)null));
                        }

                        row.Add(dataType);
                        row.Add(nativeDataType ? dataTypeName : nativeTypeName);
                        // Masking with int.MaxValue clears the sign bit: a size of 0xFFFFFFFF
                        // casts to -1 and becomes 2147483647.
                        row.Add(int.MaxValue & (int)columnSize);
                        row.Add(int.MaxValue & (int)bufferLength);
                        row.Add(decimalDigits);
                        row.Add(0);

                        cursor.X(row);
                    }
                } catch(Exception ex) {
                    error = maU.U.EN(ex.Message);
                }

                // The result is built even after an exception, holding the rows added before it.
                resultSet = cursor.U(connection.ycI());
                DescribeColumns(resultSet.AT());
                codepage = cp;
            }
            else {
                error = maU.Q;
            }

            return this.R(error);
        }

        /// <summary>Retrieves a list of statistics about a table and its indexes.</summary>
        public int v(IntPtr catalogName, short nameLength1, IntPtr schemaName, short nameLength2, IntPtr tableName, short nameLength3, ushort unique, ushort reserved, int cp) {
            maX error; string catalog, schema, table;

            bool flag = ycu() == null;
            if(!flag) { ycu().d(mam.i, "SQLStatistics", "catalogName: {0}, nameLength1: {1}, schemaName: {2}, nameLength2: {3}, tableName: {4}, nameLength3: {5}, unique: {6}, reserved: {7}, codepage: {8}", catalogName, nameLength1, schemaName, nameLength2, tableName, nameLength3, unique, reserved, cp); }

            base.K();
            error = null;
            this.FreeStatement();

            catalog = null;
            schema = null;
            table = null;

            if(catalogName != IntPtr.Zero && (error = mah.Y(catalogName, (int)nameLength1, out catalog, cp)) != null) {
                return this.R(error);
            }
            if(schemaName != IntPtr.Zero && (error = mah.Y(schemaName, (int)nameLength2, out schema, cp)) != null) {
                return this.R(error);
            }
            if(tableName != IntPtr.Zero && (error = mah.Y(tableName, (int)nameLength3, out table, cp)) != null) {
                return this.R(error);
            }

            flag = ycu() == null;
            if(!flag) { ycu().f(mam.O, (string)null, "Memory(catalogName): {0}", catalog, nameLength1, cp); }
            flag = ycu() == null;
            if(!flag) { ycu().f(mam.O, (string)null, "Memory(schemaName): {0}", schema, nameLength2, cp); }
            flag = ycu() == null;
            if(!flag) { ycu().f(mam.O, (string)null, "Memory(tableName): {0}", table, nameLength3, cp); }

            // The special schema keyword is resolved before the support flags clear the names.
            ApplyDefaultCatalog(ref catalog, ref schema);

            flag = connection == null;
            if(!flag) {
                maR cursor = new maR();
                cursor.K((UpY)U().ycI());
                cursor.ycI();

                UBa properties = connection.ycI();

                bool supportsCatalogs = (U().yyc() & 1) > 0;
                bool supportsSchemas = (U().yyy() & 1) > 0;

                try {
                    UoD indexes = QueryIndexes(
                        supportsCatalogs ? catalog : null,
                        supportsSchemas ? schema : null,
                        table);

                    // primaryPosition counts the primary key rows already placed at the top.
                    int primaryPosition = 0;

                    while(indexes.Ay()) {
                        string indexCatalog = (string)indexes.NH(0);
                        string indexSchema = (string)indexes.NH(1);
                        string indexTable = (string)indexes.NH(2);
                        string indexName = (string)indexes.NH(3);
                        string indexColumn = (string)indexes.NH(4);
                        bool isUnique = (bool)indexes.NH(5);
                        bool isPrimary = (bool)indexes.NH(6);
                        short indexType = (short)indexes.NH(7);
                        string sortOrder = (string)indexes.NH(8);
                        short ordinalPosition = (short)indexes.NH(9);

                        // SQL_INDEX_UNIQUE only returns the unique indexes.
                        if(unique == 0 && !isUnique) {
                            continue;
                        }

                        // Index types 1 and 2 pass through, and any other type becomes 3.
                        switch(indexType) {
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

                        indexCatalog = supportsCatalogs ? indexCatalog : null;
                        indexSchema = supportsSchemas ? indexSchema : null;

                        // The ordinal from sys_indexes is increased by one, so 0 becomes 1.
                        ordinalPosition++;

                        short nonUnique = (short)(isUnique ? 0 : 1);
                        wzz row = new wzz();

                        // Values follow the ODBC SQLStatistics column order; INDEX_QUALIFIER is
                        // null and cardinality and pages are 0.
                        row.Add(indexCatalog);
                        row.Add(indexSchema);
                        row.Add(indexTable);
                        row.Add(nonUnique);
                        row.Add(null);
                        row.Add(indexName);
                        row.Add(indexType);
                        row.Add(ordinalPosition);
                        row.Add(indexColumn);
                        row.Add(sortOrder);
                        row.Add(0);     // Cardinality
                        row.Add(0);     // Pages
                        row.Add(null);  // Filter condition

                        // Primary key columns are listed first.
                        if(isPrimary) {
                            // Primary key rows are inserted at increasing positions ahead of
                            // earlier rows, keeping them first and in their own order.
                            cursor.n(row, primaryPosition++);
                        }
                        else {
                            cursor.X(row);
                        }
                    }
                } catch(Exception ex) {
                    error = maU.U.EN(ex.Message);
                }

                resultSet = cursor.U(properties);
                DescribeColumns(resultSet.AT());
                codepage = cp;
            }
            else {
                error = maU.Q;
            }

            return this.R(error);
        }

        /// <summary>SQLTablePrivileges is not supported.</summary>
        public int F(IntPtr catalogName, short nameLength1, IntPtr schemaName, short nameLength2, IntPtr tableName, short nameLength3, int cp) {
            bool flag = ycu() == null;
            if(!flag) { ycu().f(mam.i, "SQLTablePrivileges", "szCatalogName: {0}, cbCatalogName: {1}, szSchemaName: {2}, cbSchemaName: {3}, szTableName: {4}, cbTableName: {5}, codepage: {6}", catalogName, nameLength1, schemaName, nameLength2, tableName, nameLength3, cp); }

            base.K();
            this.FreeStatement();

            int status = this.R(maU.Ua);
            return status;
        }

        /// <summary>Returns the list of table, catalog, or schema names, and table types.</summary>
        public int i(IntPtr catalogName, short nameLength1, IntPtr schemaName, short nameLength2, IntPtr tableName, short nameLength3, IntPtr tableType, short nameLength4, int cp) {
            maX error; string catalog, schema, table, type;

            bool flag = ycu() == null;
            if(!flag) { ycu().d(mam.i, "SQLTables", "catalogName: {0}, nameLength1: {1}, schemaName: {2}, nameLength2: {3}, tableName: {4}, nameLength3: {5}, tableType: {6}, nameLength4: {7}, codepage: {8}", catalogName, nameLength1, schemaName, nameLength2, tableName, nameLength3, tableType, nameLength4, cp); }

            error = null;

            base.K();
            this.FreeStatement();

            catalog = null;
            schema = null;
            table = null;
            type = null;

            if(catalogName != IntPtr.Zero && (error = mah.Y(catalogName, (int)nameLength1, out catalog, cp)) != null) {
                return this.R(error);
            }
            if(schemaName != IntPtr.Zero && (error = mah.Y(schemaName, (int)nameLength2, out schema, cp)) != null) {
                return this.R(error);
            }
            if(tableName != IntPtr.Zero && (error = mah.Y(tableName, (int)nameLength3, out table, cp)) != null) {
                return this.R(error);
            }
            if(tableType != IntPtr.Zero && (error = mah.Y(tableType, (int)nameLength4, out type, cp)) != null) {
                return this.R(error);
            }

            flag = ycu() == null;
            if(!flag) { ycu().f(mam.O, (string)null, "Memory(catalogName): {0}", catalogName, nameLength1, cp); }
            flag = ycu() == null;
            if(!flag) { ycu().f(mam.O, (string)null, "Memory(schemaName): {0}", schemaName, nameLength2, cp); }
            flag = ycu() == null;
            if(!flag) { ycu().f(mam.O, (string)null, "Memory(tableName): {0}", tableName, nameLength3, cp); }
            flag = ycu() == null;
            if(!flag) { ycu().f(mam.O, (string)null, "Memory(tableType): {0}", tableType, nameLength4, cp); }
            flag = ycu() == null;
            if(!flag) { ycu().q(mam.O, (string)null, "CatalogName: {0}, SchemaName: {1}, TableName: {2}, TableType: {3}", catalog, schema, table, type); }

            // The special listing cases are chosen in QueryTables, which also builds and describes
            // the result.
            int status = this.QueryTables(catalog, schema, table, type);
            return status;
        }

        private int QueryTables(string catalog, string schema, string table, string tableType) {
            maX error = null;
            bool flag;
            try {
                // Catalog mjp.C with empty schema and table lists catalogs; the next branch also
                // accepts null schema and table but requires no table type. Schema mjp.V lists
                // schemas, and table type mjp.f with the other three empty lists table types.
                if(mjp.C.Equals(catalog) && string.Empty.Equals(schema) && string.Empty.Equals(table)) {
                    resultSet = ListCatalogs();
                }
                else if(mjp.C.Equals(catalog) && string.IsNullOrEmpty(schema) && string.IsNullOrEmpty(table) && string.IsNullOrEmpty(tableType)) {
                    resultSet = ListCatalogs();
                }
                else if(mjp.V.Equals(schema) && string.Empty.Equals(catalog) && string.Empty.Equals(table)) {
                    resultSet = ListSchemas(null);
                }
                else if(mjp.V.Equals(schema) && string.IsNullOrEmpty(catalog) && string.IsNullOrEmpty(table)) {
                    resultSet = ListSchemas(null);
                }
                else if(mjp.f.Equals(tableType) && string.Empty.Equals(catalog) && string.Empty.Equals(schema) && string.Empty.Equals(table)) {
                    resultSet = ListTableTypes();
                }
                else {
                    string[] tableTypes;
                    // A type filter applies only when one is given and it is not mjp.f; UnV.R
                    // splits it at commas.
                    flag = !UnV.QF(tableType) && !mjp.f.Equals(tableType);
                    if(!flag) {
                        tableTypes = null;
                    } else {
                        // With mgB.hlx set, ", BASE TABLE" is added to the type list, so base
                        // tables also match; the copy loop below renames them TABLE.
                        flag = !mgB.hlx;
                        if(!flag) {
                            tableTypes = UnV.R(tableType + ", BASE TABLE", true, ',', false, true);
                        } else {
                            tableTypes = UnV.R(tableType, true, ',', false, true);
                        }
                    }

                    List<UoD> containers = new List<UoD>();
                    containers.Add(this.QueryTableList(catalog, schema, table, tableTypes));

                    bool supportsCatalogs = (U().yyc() & 1) > 0;
                    bool supportsSchemas = (U().yyy() & 1) > 0;
                    int maxTableNameLength = U().yyT();

                    // The query result is used as it is only when catalogs and schemas are
                    // supported, no name length limit is set and mgB.hlx is off; otherwise rows
                    // are copied below.
                    flag = containers.Count != 1 || !supportsCatalogs || !supportsSchemas || maxTableNameLength != 0 || mgB.hlx;
                    if(!flag) {
                        // Return all of the tables as they are.
                        resultSet = containers[0];
                    }
                    else {
                        maT cursor = new maT();
                        cursor.K((UpY)U().ycI());
                        cursor.ycI();

                        foreach(UoD container in containers) {
                            while(container.Ay()) {
                                string tableCatalog = (string)container.NH(0);
                                string tableSchema = (string)container.NH(1);
                                string tableName = (string)container.NH(2);
                                string type = (string)container.NH(3);
                                string remarks = (string)container.NH(4);

                                // Names the data source does not support are nulled in each copied
                                // row.
                                if(!supportsCatalogs) {
                                    tableCatalog = null;
                                }
                                if(!supportsSchemas) {
                                    tableSchema = null;
                                }

                                // Check the length of table name.
                                flag = maxTableNameLength <= 0 || (tableName == null || !(tableName.Length > maxTableNameLength));
                                if(!flag) {
                                    string warning = string.Format("SQLTables The length of table name '{0}' is greater than {1}. Skipping table. Set SqlMaxTableNameLen to a higher value to include the table.", tableName, maxTableNameLength);
                                    flag = ycu() == null;
                                    if(!flag) {
                                        ycu().M(mam.R, "Warning", warning);
                                    }
                                }
                                else {
                                    if(mgB.hlx && UnV.pm("BASE TABLE", type)) {
                                        type = "TABLE";
                                    }

                                    wzz row = new wzz();
                                    row.Add(tableCatalog);
                                    row.Add(tableSchema);
                                    row.Add(tableName);
                                    row.Add(type);
                                    row.Add(remarks);

                                    cursor.X(row);
                                }
                            }
                        }

                        resultSet = cursor.U(connection.ycI());
                    }
                }
                // Any chosen result is described into the IRD; an exception anywhere becomes
                // maU.U.
                DescribeColumns(resultSet.AT());
            } catch(Exception exc) {
                flag = ycu() == null;
                if(!flag) {
                    ycu().M(mam.R, "Error", exc.Message);
                }
                error = maU.U.EN(exc.Message);
            }

            int status = this.R(error);
            return status;
        }

        internal int L() {
            int count;
            // Reports the result set's row count from AP(), or -1 without a result set.
            bool flag = resultSet == null;
            if(!flag) {
                count = resultSet.AP();
            } else {
                count = -1;
            }

            return count;
        }

        [System.Runtime.CompilerServices.SpecialName]
        internal override mam ycu() {
            // The logger belongs to the connection; with no connection it is null, which is why
            // every trace call checks ycu() first.
            mam logger;
            bool flag = connection == null;
            if(!flag) {
                logger = connection.ycu();
            } else {
                logger = null;
            }
            return logger;
        }

        /// <summary>Called when a descriptor is freed; statements that use it return to the implicit descriptor.</summary>
        /// <param name="descriptor">The descriptor that is being freed.</param>
        internal void t(mgY descriptor) {
            // Descriptors are compared by reference, and only the first matching slot falls back
            // to its implicit descriptor.
            if((object)descriptor == (object)paramDescriptor) {
                paramDescriptor = defaultParamDescriptor;
            }
            else if((object)descriptor == (object)rowDescriptor) {
                rowDescriptor = defaultRowDescriptor;
            }
            else if((object)descriptor == (object)implParamDescriptor) {
                implParamDescriptor = defaultImplParamDescriptor;
            }
            else if((object)descriptor == (object)implRowDescriptor) {
                implRowDescriptor = defaultImplRowDescriptor;
            }
        }

        /// <summary>Frees the statement from the connection.</summary>
        internal override int ycT() {
            base.K();
            bool flag;
            try {
                try {
                    // Free the resultset
                    flag = resultSet == null;
                    if(!flag) {
                        resultSet.Al();
                    }
                } catch {
                }
            } finally {
                resultSet = null;
            }

            flag = positioner == null;
            if(!flag) {
                positioner.h();
            }

            // The ARD and IRD were attached to this statement with K(this) in Initialize; K(null)
            // detaches them before the base release.
            flag = implRowDescriptor == null;
            if(!flag) {
                implRowDescriptor.K(null);
            }

            flag = rowDescriptor == null;
            if(!flag) {
                rowDescriptor.K(null);
            }

            int status = base.ycT();
            return status;
        }

        mjw mak.X(int columnNumber) {
            fYU[] columns;
            mjw column;
            // The per-column state array is sized to the result's columns on first use;
            // DescribeColumns sets it back to null for every new result.
            bool flag = !(boundColumns == null);
            if(!flag) {
                columns = resultSet.AT();
                if(columns == null) {
                    return null;
                }

                boundColumns = new mjw[columns.Length];
            }
            if(columnNumber > boundColumns.Length) {
                return null;
            }
            column = boundColumns[columnNumber - 1];
            // State for a column is built once per result: native type, column info, and the
            // default C type derived from the IRD concise type for this ODBC version.
            flag = !(column == null);
            if(!flag) {
                columns = resultSet.AT();
                if(columns == null) {
                    return null;
                }
                if(columnNumber > columns.Length) {
                    return null;
                }

                fYU info = columns[columnNumber - 1];
                column = new mjw();

                column.hpu = columnNumber;
                column.n = info.q();
                column.e = info;
                mae implDescriptor = implRowDescriptor.F(columnNumber, false);
                if(implDescriptor == null) {
                    return null;
                }
                column.q = (short)mjR.D(implDescriptor.d, odbcVersion);

                // Precision and scale come from the ARD binding; an unbound column uses mae.R(2)
                // and scale 0.
                mae appDescriptor = rowDescriptor.F(columnNumber, false);
                flag = !(appDescriptor == null);
                if(!flag) {
                    column.p = mae.R(2);
                    column.h = 0;
                }
                else {
                    column.p = appDescriptor.Y();
                    column.h = appDescriptor.A;
                }
                boundColumns[columnNumber - 1] = column;
            }
            return column;
        }

        void mak.A(int columnNumber) {
            // Clears the cached state of one column so mak.X rebuilds it on the next use.
            bool flag = !(boundColumns == null);
            if(flag) {
                flag = columnNumber > -1;
                if(!flag) {
                    return;
                }

                flag = columnNumber > boundColumns.Length;
                if(!flag) {
                    boundColumns[columnNumber - 1] = null;
                }
            }
        }

        /// <summary>Inserts the bound row into the table of the result set.</summary>
        private maX InsertRow(UoD source, int cp) {
            maX error = null;
            // With no result columns nothing is inserted and null is returned.
            fYU[] columns = source.AT();
            bool flag = columns.Length <= 0;
            if(flag) {
                return error;
            }

            // The target table is the first column's base table, so every column is assumed to
            // come from it.
            string table = columns[0].F();
            StringBuilder sql = new StringBuilder();
            sql.Append("INSERT INTO ").Append(table).Append(" (");
            StringBuilder values = new StringBuilder();
            for(int i = 0; i < columns.Length; i++) {
                // APD record i + 1 holds the bound buffer for result column i, copied from the ARD
                // by SQLBulkOperations.
                mae descriptor = paramDescriptor.F(i + 1, true);
                string name = columns[i].p();
                int length = descriptor.X(0);

                // Skip the columns that are ignored (SQL_COLUMN_IGNORE).
                flag = length == -6;
                // An indicator of -6 (SQL_COLUMN_IGNORE) for row 0 leaves the column out; with
                // three columns and the middle one ignored this gives INSERT INTO T (A, C) VALUES
                // (?, ?).
                if(flag) {
                    continue;
                }

                flag = values.Length > 0;
                if(flag) {
                    sql.Append(", ");
                    values.Append(", ");
                }
                sql.Append(name);
                values.Append("?");
            }

            sql.Append(") VALUES (").Append(values).Append(")");
            maX prepareError = this.PrepareStatement(sql.ToString(), cp);
            error = prepareError;
            // A prepare status of 1 (with information) still lets the insert run; any other error
            // stops it.
            flag = prepareError == null || error.ycP() == 1;
            if(!flag) {
                return error;
            }

            // useNames false makes BuildParameters take names from the parsed parameter markers
            // instead of from descriptor names.
            return this.RunStatement(false);
        }

        private bool MatchesPattern(string pattern, string value, bool isCatalog) {
            bool exact;
            bool matches;
            // A null pattern matches every value. Surrounding single quotes are trimmed from both
            // sides, and a null value compares as empty.
            if(pattern != null) {
                pattern = pattern.Trim('\'');
                value = (value != null) ? value.Trim('\'') : string.Empty;

                // With SQL_ATTR_METADATA_ID 0, non-catalog comparisons, and catalog comparisons
                // when base R() is 3, go through mjm.M; all others use UnV.pm, the comparison used
                // in this file for fixed strings such as "BASE TABLE".
                exact = false;
                if(metadataId == 0) {
                    if(isCatalog) {
                        exact = base.R() == 3;
                    }
                    else {
                        exact = true;
                    }
                }

                matches = exact ? mjm.M(pattern, value) : UnV.pm(pattern, value);
            } else {
                matches = true;
            }

            return matches;
        }

        private maX AssignDescriptor(ref mgY target, mgY implicitDescriptor, IntPtr handle, bool isApplication) {
            // maU.B is the result unless a handle resolves to a descriptor, so a zero handle or an
            // exception leaves the target unchanged and returns maU.B.
            maX error = maU.B;
            bool flag = handle != IntPtr.Zero;
            if(flag) {
                try {
                    mgY descriptor = mah.W(handle) as mgY;
                    flag = descriptor == null;
                    if(!flag) {
                        // An application descriptor whose ycP() is 1 is accepted only when it is
                        // this statement's own implicit one; any other gives maU.S.
                        flag = isApplication && descriptor.ycP() == 1 && (object)implicitDescriptor != (object)descriptor;
                        if(flag) {
                            error = maU.S;
                        } else {
                            target = descriptor;
                            error = null;
                        }
                    }
                    else {
                        // A handle that is not a descriptor resets the target to the implicit
                        // descriptor, but maU.B is still returned.
                        target = implicitDescriptor;
                    }
                }
                catch {
                }
            }

            return error;
        }

        private string GetParameterName(fBB token) {
            string name, result;
            // Only input and input/output markers with text get a name; quoted names lose their
            // double quotes and a leading @ is removed, so "@id" becomes "id".
            bool flag = token == null || (token.I != fTe.Input && token.I != fTe.InputOutput) || string.IsNullOrEmpty(token.q);
            if(!flag) {
                name = token.q;

                if(token.evl) {
                    name = name.Trim('"');
                }

                // Drop the leading @ from the parameter name.
                if(name.StartsWith("@")) {
                    result = name.TrimStart('@');
                }
                else {
                    result = name;
                }
            }
            else {
                result = null;
            }

            return result;
        }

        private void ClearUnboundPutData() {
            // After execution, collected put-data bytes are dropped from parameters marked
            // data-at-exec, so the next execution asks for them again.
            foreach(mae descriptor in paramDescriptor.ycB()) {
                bool flag = descriptor == null;
                if(!flag) {
                    mae implDescriptor = implParamDescriptor.F(descriptor.O(), false);
                    flag = implDescriptor == null;
                    if(!flag) {
                        flag = descriptor.U(descriptor.O()) && implDescriptor.C != null;
                        if(flag) {
                            implDescriptor.C = null;
                        }
                    }
                }
            }
        }

        private unsafe maX BuildParameters(fBf command, int row, int firstParameter, bool useNames, out fYz parameters) {
            parameters = null;
            maX error = null;
            fQU<fBB> declared = null;
            foR procedureParameters;

            // Any parameter still waiting for SQLPutData stops building and returns SQL_NEED_DATA;
            // FindDataAtExecParameter has already recorded which one.
            bool flag = (error = this.FindDataAtExecParameter(row)) == null;
            if(!flag) {
                return error;
            }

            procedureParameters = null;
            flag = !command.a() || command.e() == null;
            if(!flag) {
                procedureParameters = new foR(this.GetProcedureParameters(command.e().gP()));
            }
            parameters = new fYz();

            foreach(mae descriptor in implParamDescriptor.ycB()) {
                // The declared markers are collected once, on the first loop pass, each wrapped as
                // an input token with the marker's name.
                if(declared == null) {
                    fkk node = command.e();
                    declared = new fQU<fBB>();
                    if(node != null) {
                        fkY<fTw> tokens = node.gB();
                        fSX<fTw> enumerator = tokens.b();
                        try {
                            while(enumerator.MoveNext()) {
                                fTw token = enumerator.get_Current();
                                declared.Add(new fBB(token.U(), false, (string)null, (string)null, fTe.Input));
                            }
                        } finally {
                            if(enumerator != null) {
                                ((IDisposable)enumerator).Dispose();
                            }
                        }
                    }
                }

                if(descriptor == null) {
                    continue;
                }
                // Records below firstParameter are skipped, and index is the marker position
                // relative to it.
                if(descriptor.O() < firstParameter) {
                    continue;
                }

                int index = descriptor.O() - firstParameter;
                string name = null;
                // The name comes from a named IPD record when useNames is set, otherwise from the
                // declared marker. With QueryPassthrough the record number is the name, for
                // example "3". Without a name the parameter is skipped.
                if(useNames && descriptor.N == 0) {
                    name = descriptor.hnt.TrimStart('@');
                } else if(index > -1 && index < declared.get_Count()) {
                    string declaredName = this.GetParameterName(declared.get_Item(index));
                    if(string.IsNullOrEmpty(declaredName)) {
                        continue;
                    }
                    name = declaredName;
                } else if(U().ycI().ud("QueryPassthrough", false)) {
                    name = string.Format("{0}", descriptor.O());
                } else {
                    continue;
                }

                mae appDescriptor = paramDescriptor.F(descriptor.O(), false);
                int bindOffset = 0;
                // A bound offset is read as an int from SQL_ATTR_PARAM_BIND_OFFSET_PTR and added
                // when reading each buffer.
                if(paramDescriptor.ycs() != IntPtr.Zero) {
                    mah.X<int>(paramDescriptor.ycs(), 0, out bindOffset, 0);
                }

                object value = null;
                // Output parameters have no value.
                if(descriptor.x != 4) {
                    // Data-at-exec values are rebuilt from the bytes gathered by SQLPutData; a
                    // missing buffer returns SQL_NEED_DATA.
                    if(appDescriptor.U(row)) {
                        // The value was sent by SQLPutData.
                        if(descriptor.C == null) {
                            return maU.Uz;
                        }
                        // Wide (-8) bytes are decoded with the wide codepage and narrow (1) bytes
                        // with the narrow one (at least 0); other C types are converted by mjo
                        // from the byte buffer.
                        short cType = appDescriptor.hob;
                        if(cType == -8) {
                            value = mah.R(mgz.V).GetString(descriptor.C.ToArray());
                        }
                        else if(cType == 1) {
                            value = mah.R(Math.Max(0, mgz.D)).GetString(descriptor.C.ToArray());
                        }
                        else {
                            byte[] bytes = descriptor.C.ToArray();
                            fixed(byte* buffer = bytes) {
                                error = new mjo().M((mjk)appDescriptor.hob, new IntPtr((void*)buffer), 0, bytes.Length, odbcVersion, out value, codepage);
                            }
                        }
                    } else {
                        int cp = 0;
                        if(appDescriptor.hob == -8) {
                            cp = mgz.V;
                        } else if(appDescriptor.hob == 1) {
                            cp = mgz.D;
                        }
                        // Bound values are read for this row using the bind type and offset; a
                        // read failure is recorded through C and building goes on.
                        flag = appDescriptor == null || (error = appDescriptor.X(paramDescriptor.ycd(), row, bindOffset, odbcVersion, out value, cp)) == null;
                        if(!flag) {
                            this.C(error);
                        }
                    }
                }

                // Timestamp structures become UcV values tagged 0; the fraction is divided by 100,
                // so 123456700 becomes 1234567.
                if(value is mjc) {
                    mjc timestamp = (mjc)value;
                    value = new UcV((int)timestamp.m, (int)timestamp.n, (int)timestamp.y, (int)timestamp.g, (int)timestamp.Q, (int)timestamp.hpw);
                    ((UcV)value).jB(timestamp.X / 100u);
                    ((UcV)value).jk(0);
                } else if(value is mjD) {
                    // Date structures become UcV values tagged 1, and time structures UcV values
                    // tagged 2.
                    mjD date = (mjD)value;
                    value = new UcV((int)date.W, (int)date.E, (int)date.hpv);
                    ((UcV)value).jk(1);
                } else if(value is mjh) {
                    mjh time = (mjh)value;
                    // Time ticks add hours, minutes and seconds at 10,000,000 per second plus
                    // fhQ.q; 01:02:03 gives 37,230,000,000 before that addition.
                    long ticks = time.M * 10000000L * 3600L + time.o * 10000000L * 60L + time.p * 10000000L + fhQ.q;
                    value = new UcV(ticks, false);
                    ((UcV)value).jk(2);
                } else if(value is mjI) {
                    // Numeric structures are converted with the APD scale A; interval-like
                    // structures through mje.G.
                    value = mje.oM((mjI)value, appDescriptor.A);
                } else if(value is mjn) {
                    value = mje.G((mjn)value);
                } else if(normalizeBitAsBool && appDescriptor.d == -7 && value != null) {
                    value = Convert.ToInt32(value) != 0;
                } else if(value is byte[]) {
                    value = new wRl((byte[])value);
                }

                fYY parameter = null;
                // Nullability comes from the APD concise C type through mga.K.
                bool isNullable = !mga.K(appDescriptor.d);
                // Direction 1 is passed as mode 0, and directions 2 and 4 as mode 1; other
                // directions use the plain constructor.
                switch(descriptor.x) {
                    case 1:
                        parameter = new fYY(name, 16, 0, value, isNullable);
                        break;
                    case 2:
                        parameter = new fYY(name, 16, 1, value, isNullable);
                        break;
                    case 4:
                        parameter = new fYY(name, 16, 1, value, isNullable);
                        break;
                    default:
                        parameter = new fYY(name, value);
                        break;
                }

                // The native type is derived C to SQL (default 12), then SQL to native (default
                // 16); 16 remains if there is no APD record.
                int dataType = 16;
                if(appDescriptor != null) {
                    int sqlType = mga.W(mgR.C, mgR.Sql, (int)appDescriptor.d, 12);
                    dataType = mga.W(mgR.Sql, mgR.Native, sqlType, 16);
                }
                parameter.e(dataType);
                parameters.Add(parameter);
            }

            return error;
        }

        /// <summary>Writes the values of output parameters into the bound buffers.</summary>
        private maX ApplyOutputParameters(fBf command, ref UoD result) {
            maX error = null;
            // Output parameters are applied only to procedure calls with a parse node and a result
            // that has columns.
            bool flag = !command.a() || command.e() == null;
            if(flag) {
                return error;
            }
            flag = result == null || result.AT() == null;
            if(flag) {
                return error;
            }

            fkY<fTw> tokens = command.e().gB();
            List<int> ordinals = new List<int>();
            Ujk columns = new Ujk(result.AT());

            // For each IPD record the ordinal of the result column holding its output value is
            // found, or -1; named records use their own name, others the marker at their position,
            // with @ removed.
            foreach(mae descriptor in implParamDescriptor.ycB()) {
                int ordinal = -1;
                flag = descriptor != null && descriptor.x == 4;
                if(flag) {
                    string name;
                    if(descriptor.N == 0) {
                        name = descriptor.hnt;
                    }
                    else {
                        int index = descriptor.O() - 1;
                        if(index >= 0 && index < tokens.get_Count()) {
                            fTw token = tokens.F(index);
                            name = token.U();
                        }
                        else {
                            name = null;
                        }
                    }

                    if(name != null) {
                        name = name.TrimStart('@');
                        if(columns.e(name)) {
                            ordinal = columns.R(name, (string)null);
                        }
                    }
                }

                ordinals.Add(ordinal);
            }

            // The result is wrapped in mjf and its first row is read; the caller's reference now
            // points at the wrapper.
            result = new mjf(result);
            flag = result.Ay();
            if(flag) {
                foreach(mae descriptor in implParamDescriptor.ycB()) {
                    int ordinal = ordinals[descriptor == null ? 0 : descriptor.O()];
                    if(ordinal == -1) {
                        continue;
                    }

                    object value = result.NH(ordinal);
                    mae appDescriptor = paramDescriptor.F(descriptor.O(), false);
                    int bindOffset = 0;
                    if(paramDescriptor.ycs() != IntPtr.Zero) {
                        mah.X<int>(paramDescriptor.ycs(), 0, out bindOffset, 0);
                    }

                    // Each output value is written into the APD buffer and indicator with the bind
                    // offset; write errors are recorded through C.
                    mje writer = new mje(maxLength, (ulong)bindOffset, formatProvider, odbcVersion, mgz.V);
                    IntPtr written, indicator;
                    error = writer.t(value, (mjS)descriptor.d, (mjk)appDescriptor.d, appDescriptor.Y(), appDescriptor.A, appDescriptor.hnp, 0, (int)appDescriptor.m, out written, appDescriptor.p(), 0, out indicator, 0);
                    if(error != null) {
                        this.C(error);
                    }
                }

                // NQ(-1) is called on the wrapped result after the output values are taken.
                result.NQ(-1);
            }

            return error;
        }

        private maX ExecuteSingle(fBf command, int row, int behavior, bool useNames, out UoD result, ref int firstParameter) {
            result = null;
            maX error = null;
            fYz parameters;

            // Parameter building comes first, so a data-at-exec parameter returns SQL_NEED_DATA
            // before any query object is made.
            bool flag = (error = BuildParameters(command, row, firstParameter, useNames, out parameters)) == null;
            if(!flag) {
                return error;
            }

            this.ClearUnboundPutData();
            // The query object made during SQLPrepare is used once and then cleared, so a second
            // SQLExecute creates a new one from the statement text.
            if(preparedQuery == null) {
                UTz provider = U().ycI().Ag();
                try {
                    executingQuery = provider.Tg(U().ycI(), 1, command.C());
                } catch(Exception ex) {
                    return maU.UQ.EN(ex.Message);
                }
            } else {
                executingQuery = preparedQuery;
                preparedQuery = null;
            }

            fkk node = command.e();
            // A negative behavior becomes 0; DescribePrepared passes 2 when it only needs the
            // result columns.
            executingQuery.h(behavior >= 0 ? behavior : 0);
            executingQuery.n(parameters);
            flag = connection.ycI().nv();
            if(!flag) {
                X(U(), executingQuery.D());
            }

            // The cache path runs only when the connection's cache option is true and the offline
            // property is false.
            bool offline = U().ycI().ud("offline", false);
            bool cacheEnabled = U().ycs().p().HasValue && U().ycs().p().Value;
            try {
                if(cacheEnabled && !offline) {
                    // SELECT nodes are tried against the cache first; a cache exception or a null
                    // result falls back to the query.
                    if(node is fBn) {
                        try {
                            flag = ycu() == null;
                            if(!flag) { ycu().K(mam.k, null, "Executing MSCache query: {0}", command.C()); }
                            result = U().ycE().O(node as fBn, parameters);
                            if(result != null) {
                                flag = ycu() == null;
                                if(!flag) { ycu().M(mam.k, (string)null, "Executed MSCache query success."); }
                            }
                        } catch(Exception ex) {
                            flag = ycu() == null;
                            if(!flag) { ycu().K(mam.k, null, "Executed MSCache query failed: {0}", ex.Message); }
                        }
                        if(result == null) {
                            result = executingQuery.sf(executingQuery.p());
                        }
                    } else if(node is flf || node is fBg || node is fST) {
                        // Write statements always run on the server first and are then mirrored
                        // into the cache; a cache failure calls L with the statement's table.
                        result = executingQuery.sf(executingQuery.p());
                        try {
                            UoD cached = null;
                            flag = ycu() == null;
                            if(!flag) { ycu().K(mam.k, null, "Executing MSCache update: {0}", command.C()); }
                            if(node is flf) {
                                cached = U().ycE().L(node as flf, parameters);
                            } else if(node is fBg) {
                                cached = U().ycE().n(node as fBg, parameters);
                            } else if(node is fST) {
                                cached = U().ycE().R(node as fST, parameters);
                            }
                            if(cached != null && cached.AP() > 0) {
                                flag = ycu() == null;
                                if(!flag) { ycu().M(mam.k, (string)null, "Executed MSCache update success."); }
                            }
                        } catch(Exception ex) {
                            flag = ycu() == null;
                            if(!flag) { ycu().K(mam.k, null, "Executed MSCache update failed: {0}", ex.Message); }
                            U().ycE().L(node.gP());
                        }
                    } else {
                        result = executingQuery.sf(executingQuery.p());
                    }
                } else {
                    result = executingQuery.sf(executingQuery.p());
                }
            } catch(Exception ex) {
                // Any execution exception becomes an HY000 error with code -1.
                error = new maX(-1, "HY000", ex.Message);
            }

            // If the query reports R() after running, results close and the same version-specific
            // error as a cancelled fetch is returned.
            flag = executingQuery != null && executingQuery.R();
            if(flag) {
                this.CloseResults();
                return odbcVersion == 3 ? maU.Um : maU.o;
            }
            return error;
        }

        private maX ExecuteBatch(fBf command, int row, int behavior, bool useNames, out UoD result, ref int firstParameter) {
            result = null;
            maX error = null;
            maX firstError = null;
            int updated = 0;
            Ung batch = null;
            // BatchSize 0 or less sends all rows in one batch; 250 rows with BatchSize 100 flush
            // before rows 100 and 200 and once at the end, three batches.
            int batchSize = connection.ycI().uj("BatchSize", 0);

            bool flag = (error = OpenBatch(ref batch)) == null;
            if(!flag) {
                return error;
            }

            try {
                int paramsetSize = paramDescriptor.ycI();
                for(; row < paramsetSize; row++) {
                    // Flush, close and reopen errors are kept only if none came earlier, so the
                    // first one is returned.
                    if(batchSize > 0 && row != 0 && row % batchSize == 0) {
                        if((error = FlushBatch(batch, ref updated)) != null && firstError == null) {
                            firstError = error;
                        }
                        if((error = CloseBatch(ref batch)) != null && firstError == null) {
                            firstError = error;
                        }
                        if((error = OpenBatch(ref batch)) != null && firstError == null) {
                            firstError = error;
                        }
                    }

                    // A row whose parameters cannot be built ends the batch at once; finally still
                    // closes it.
                    if((error = AddBatchRow(batch, row, firstParameter, useNames)) != null) {
                        return error;
                    }
                }
                this.ClearUnboundPutData();
                if((error = FlushBatch(batch, ref updated)) != null && firstError == null) {
                    firstError = error;
                }
            } finally {
                if((error = CloseBatch(ref batch)) != null && firstError == null) {
                    firstError = error;
                }
            }

            // The summed update count becomes a one-value result set, so SQLRowCount reports it.
            if((error = this.CreateUpdateCountResult(ref result, updated)) != null && firstError == null) {
                firstError = error;
            }
            return firstError;
        }

        private maX OpenBatch(ref Ung batch) {
            maX error = null;
            try {
                // The batch is made for the statement's parse node, and fVh batches are also given
                // the parsed statement.
                batch = connection.ycI().On(statement.e());
                if(batch is fVh) {
                    ((fVh)(object)batch).oA(statement);
                }
            } catch(Exception ex) {
                error = new maX(-1, "HY000", UnV.wA(ex));
            }
            return error;
        }

        private maX AddBatchRow(Ung batch, int row, int firstParameter, bool useNames) {
            maX error;
            fYz parameters;
            bool flag = (error = BuildParameters(statement, row, firstParameter, useNames, out parameters)) == null;
            if(flag) {
                try {
                    batch.TA(statement, parameters);
                } catch(Exception ex) {
                    error = new maX(-1, "HY000", UnV.wA(ex));
                }
            }
            return error;
        }

        private maX FlushBatch(Ung batch, ref int updated) {
            int count;
            try {
                // jA runs the batch; its per-row counts are summed into updated.
                int[] counts = batch.jA();
                foreach(int rowCount in counts) {
                    updated = updated + rowCount;
                }
                count = counts.Length;
            } catch(Exception ex) {
                return new maX(-1, "HY000", UnV.wA(ex));
            }

            maX lastError = null;
            for(int i = 0; i < count; i++) {
                Exception rowException = batch.jQ(i);
                maX rowError = rowException == null ? null : maU.U.EN(UnV.wA(rowException));
                if(rowError != null) {
                    // When more than one row fails, each earlier error goes through R and only the
                    // last one is returned.
                    if(lastError != null) {
                        this.R(lastError);
                    }
                    lastError = rowError;
                }
            }
            return lastError;
        }

        private maX CloseBatch(ref Ung batch) {
            maX error = null;
            try {
                // Close failures are code 1 errors, and the batch reference is cleared even when
                // closing throws.
                batch.jN();
            } catch(Exception ex) {
                error = new maX(1, "HY000", UnV.wA(ex));
            }

            if(batch is fVh) {
                try {
                    ((fVh)(object)batch).Hy();
                } catch(Exception ex) {
                    if(error == null) {
                        error = new maX(1, "HY000", UnV.wA(ex));
                    }
                }
            }
            batch = null;
            return error;
        }

        private maX CreateUpdateCountResult(ref UoD result, int updated) {
            maX error = null;
            try {
                result = new feo(connection.ycI(), null).O(updated).i();
            } catch(Exception ex) {
                error = new maX(1, "HY000", UnV.wA(ex));
            }
            return error;
        }

        /// <summary>Checks if the query reads the config and nvalue columns of the MSysConf table.</summary>
        private bool IsMSysConfQuery(fBh query) {
            // True only for a query on table msysconf (any case) with exactly two columns, each
            // config or nvalue.
            bool isTable = false;
            bool hasColumns = false;
            string table = query.gQ();
            if(table != null && table.ToLowerInvariant().Equals("msysconf")) {
                isTable = true;
            }

            fkY<fSw> columns = query.gI();
            if(columns.J() == 2) {
                hasColumns = true;
            }

            if(isTable && hasColumns) {
                fSX<fSw> enumerator = columns.b();
                try {
                    while(enumerator.MoveNext()) {
                        fSw column = enumerator.get_Current();
                        string name = column.t().ToLowerInvariant();
                        if(!(name.Equals("config") || name.Equals("nvalue"))) {
                            hasColumns = false;
                        }
                    }
                } finally {
                    if(enumerator != null) {
                        ((IDisposable)enumerator).Dispose();
                    }
                }
            }

            return isTable && hasColumns;
        }

        private maX RunStatement() {
            // Named binding is the default; InsertRow calls the positional form.
            maX error = this.RunStatement(true);
            return error;
        }

        private maX RunStatement(bool useNames) {
            // ResetResults(false) clears the prepared schema, IRD and column state but does not
            // close resultSet, which is replaced below.
            ResetResults(false);
            maX[] errors = new maX[paramDescriptor.ycI()];
            bool flag = paramDescriptor.ycI() <= 0;
            if(!flag) {
                flag = statement == null;
                if(!flag) {
                    int firstParameter = 1;
                    // One parameter set runs once; more go through ExecuteBatch, which walks every
                    // row.
                    if(paramDescriptor.ycI() == 1) {
                        errors[0] = this.ExecuteSingle(statement, 0, 0, useNames, out resultSet, ref firstParameter);
                    } else {
                        errors[0] = ExecuteBatch(statement, 0, 0, useNames, out resultSet, ref firstParameter);
                    }

                    // Output parameters are written, a positioner is made for SQLSetPos, and the
                    // result columns are described.
                    if(resultSet != null) {
                        ApplyOutputParameters(statement, ref resultSet);
                        positioner = new fpm(U().ycI(), resultSet);
                        DescribeColumns(resultSet.AT());
                    }

                    // SQL_PARAM_SUCCESS or SQL_PARAM_ERROR for each parameter set.
                    if(implParamDescriptor.ycA() != IntPtr.Zero) {
                        // Each parameter status is a 2-byte short at offset i * 2: 0 for success
                        // and 5 for an error.
                        for(int i = 0; i < errors.Length; i++) {
                            short status = errors[i] == null ? (short)0 : (short)5;
                            mah.b(status, implParamDescriptor.ycA(), i * 2);
                        }
                    }

                    // The processed count written is the parameter set size.
                    if(implParamDescriptor.ycV() != IntPtr.Zero) {
                        mah.WP(paramDescriptor.ycI(), implParamDescriptor.ycV(), 0);
                    }
                }
            }
            return errors[0];
        }

        private void Initialize(mgS conn) {
            // Every field is set here; dataAtExecParameter and dataAtExecRow start at -1, meaning
            // nothing pending.
            connection = conn;
            executingQuery = null;
            resultSet = null;
            nativeTypes = null;
            statement = null;
            codepage = 0;
            cancelled = false;
            dataAtExecParameter = -1;
            dataAtExecRow = -1;
            cursorName = null;
            // Each descriptor is allocated from the connection and kept as its implicit default
            // for t() and AssignDescriptor; application descriptors get F(1), implementation ones
            // F(2).
            paramDescriptor = defaultParamDescriptor = conn.yck();
            paramDescriptor.F(1);
            rowDescriptor = defaultRowDescriptor = conn.yck();
            // The ARD and IRD are attached with K(this); ycT and the descriptor swaps in
            // SQLSetStmtAttr detach them with K(null).
            rowDescriptor.K(this);
            rowDescriptor.F(1);
            asyncEnable = 0;
            cursorScrollable = 0;
            cursorSensitivity = -2;
            cursorType = 0;
            autoIpd = 0;
            fetchBookmarkPtr = IntPtr.Zero;
            implParamDescriptor = defaultImplParamDescriptor = conn.yck();
            implParamDescriptor.F(2);
            implRowDescriptor = defaultImplRowDescriptor = conn.yck();
            implRowDescriptor.K(this);
            implRowDescriptor.F(2);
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
            // The ODBC version comes from the connection's ycd() and picks version-specific errors
            // and type mapping.
            odbcVersion = connection.ycd().U();
            hkl = connection.hlh < mam.R;

            bool flag;
            try {
                // A locale name from the connection settings becomes a CultureInfo; an unknown
                // name throws and leaves formatProvider null.
                flag = string.IsNullOrEmpty(connection.ycs().W());
                if(!flag) {
                    formatProvider = CultureInfo.GetCultureInfo(connection.ycs().W());
                }
            } catch(Exception) {
                formatProvider = null;
            }

            // Native type names and bit normalization are switched on from connection properties.
            flag = U().ycI() == null;
            if(!flag) {
                if(U().ycI().ud("SupportNativeDataType", false)) {
                    nativeTypes = U().ycI().ni();
                }
                if(U().ycI().ud("AllowNormalizeBitAsBool", false)) {
                    normalizeBitAsBool = true;
                }
            }
        }

        /// <summary>Fetches the next rowset into the bound columns.</summary>
        private unsafe int FetchRowset(byte* rowsFetched, byte* rowStatus) {
            // Leftover SQLGetData bytes are dropped first, so each new row starts with fresh
            // column state.
            ResetColumnData();
            maX rowError, columnError, fatalError;
            mal converter;
            StringBuilder log;
            ulong bindOffset;
            int bindType, rowCount, errorRows, processedRows, row;
            short status;
            maX result;

            bool flag = !(resultSet == null);
            if(!flag) {
                return this.R(maU.Ue);
            }

            flag = !cancelled;
            if(!flag) {
                return this.R(odbcVersion == 3 ? maU.Um : maU.o);
            }

            converter = null;
            log = null;
            bindOffset = 0ul;
            // bindType 0 means column-wise binding; a positive value is the row size in bytes and
            // serves as the stride when writing indicators.
            bindType = rowDescriptor.ycd();
            // A non-zero SQL_ATTR_MAX_ROWS caps the rows per call; an array size of 100 with max
            // rows 10 fetches 10.
            rowCount = maxRows == 0 ? rowDescriptor.ycI() : Math.Min(rowDescriptor.ycI(), maxRows);
            errorRows = 0;
            processedRows = 0;

            for(row = 0; row < rowCount; row++) {
                rowError = null;
                fatalError = null;
                flag = hkl;
                if(!flag) {
                    log = new StringBuilder();
                    if(converter != null) {
                        converter.S(log);
                    }
                }

                try {
                    // Once a fetch has thrown, fetchFailed makes every later call report no data
                    // instead of reading again, until ResetResults.
                    flag = !fetchFailed && resultSet.Ay();
                    if(!flag) {
                        rowError = maU.UY;
                        // No data on the first row returns SQL_NO_DATA at once; on a later row
                        // that row becomes SQL_ROW_NOROW and the loop ends.
                        if(row == 0) {
                            return this.R(rowError);
                        }
                    }
                } catch(Exception ex) {
                    fetchFailed = true;
                    rowError = maU.U.EN(ex.Message);
                    if(log != null) {
                        log.Append("Fetching Next Row Error:").Append(rowError.ycd());
                    }
                }

                flag = !(rowError == null);
                if(!flag) {
                    if(positioner != null) {
                        positioner.v();
                    }
                    // Records are visited in column order, so the first record beyond the result's
                    // column count ends the column loop.
                    int columnCount = resultSet.Au();
                    foreach(mae descriptor in rowDescriptor.ycB()) {
                        columnError = null;
                        if(descriptor == null) {
                            continue;
                        }
                        // The bookmark column is not supported.
                        if(descriptor.O() == 0) {
                            continue;
                        }
                        if(descriptor.O() > columnCount) {
                            break;
                        }

                        mae implDescriptor = implRowDescriptor.F(descriptor.O(), false);
                        // The converter is set up once per call, at the first bound column, with
                        // bind type, bind offset and the log buffer.
                        if(converter == null) {
                            if(rowDescriptor.ycs() != IntPtr.Zero) {
                                try {
                                    bindOffset = mah.t((byte*)rowDescriptor.ycs().ToPointer());
                                } catch {
                                    columnError = maU.U.EN("The memory of SQL_ATTR_ROW_BIND_OFFSET_PTR could not be 'read'");
                                }
                            }
                            converter = this.GetConverter(odbcVersion, maxLength, formatProvider);
                            converter.F((uint)bindType);
                            converter.U(bindOffset);
                            converter.S(log);
                        }

                        if(columnError == null) {
                            mjw column = ((mak)this).X(descriptor.O());
                            if(column == null) {
                                columnError = maU.US;
                            }
                            if(columnError == null) {
                                int targetType = descriptor.d == 99 ? column.q : descriptor.d;
                                // Q writes the value into this row's slot of the bound buffer,
                                // applying bind type and offset, and returns the length for the
                                // indicator.
                                int length = converter.Q(resultSet, column, targetType, row, (byte*)descriptor.hnp.ToPointer(), descriptor.m, descriptor, implDescriptor);
                                if(length == mal.k) {
                                    columnError = converter.M();
                                } else if(column.U != null) {
                                    columnError = maU.Un;
                                }

                                flag = columnError != null && columnError.ycP() == -1;
                                if(!flag) {
                                    // A null value (-1) with no indicator pointer is fatal and
                                    // stops the column loop for this row.
                                    if(descriptor.p() == IntPtr.Zero) {
                                        if(length == -1) {
                                            columnError = maU.Uo;
                                            this.C(columnError);
                                            fatalError = columnError;
                                            break;
                                        }
                                    } else {
                                        try {
                                            // The indicator goes at offset bindOffset + row *
                                            // stride: row-wise with bindType 24 puts row 2 at 48
                                            // bytes, column-wise on 64-bit at 16.
                                            mah.Wj(length, (byte*)descriptor.p().ToPointer() + bindOffset, row * (bindType > 0 ? bindType : IntPtr.Size));
                                        } catch {
                                            columnError = maU.w.EN("The memory of strLen_or_Ind can't be written");
                                            this.C(columnError);
                                            fatalError = columnError;
                                            break;
                                        }
                                    }
                                }
                            }
                        }

                        // Every column error is recorded through C, and only code -1 errors mark
                        // the row as failed.
                        if(columnError != null) {
                            this.C(columnError);
                            if(columnError.ycP() == -1) {
                                fatalError = columnError;
                            }
                        }
                    }
                } else {
                    this.C(rowError);
                }

                // A clean row is SQL_ROW_SUCCESS, no data is SQL_ROW_NOROW, and anything else is
                // SQL_ROW_ERROR; NOROW rows are not counted as processed.
                flag = rowError != null || fatalError != null;
                if(!flag) {
                    status = 0;     // SQL_ROW_SUCCESS
                    processedRows++;
                } else if(maU.UY.Equals(rowError)) {
                    status = 3;     // SQL_ROW_NOROW
                } else {
                    status = 5;     // SQL_ROW_ERROR
                    processedRows++;
                    errorRows++;
                }

                // Row statuses are 2-byte shorts at row * 2, written both to the caller's array
                // and to SQL_ATTR_ROW_STATUS_PTR; write faults are only logged.
                if(rowStatus != null) {
                    try {
                        mah.h(status, rowStatus, row * 2);
                    } catch {
                        if(log != null) {
                            log.AppendLine("Internal Warning: Unable to write the ptrArrayStatus");
                        }
                    }
                }

                if(implRowDescriptor.ycA() != IntPtr.Zero) {
                    try {
                        mah.b(status, implRowDescriptor.ycA(), row * 2);
                    } catch {
                        if(log != null) {
                            log.AppendLine("Internal Warning: Unable to write the SQL_ATTR_ROW_STATUS_PTR");
                        }
                    }
                }

                if(log != null) {
                    if(rowError != null) {
                        log.AppendLine(rowError.ycd());
                    }
                    string statusName = "SQL_ROW_SUCCESS";
                    if(5 == status) {
                        statusName = "SQL_ROW_ERROR";
                    }
                    if(3 == status) {
                        statusName = "SQL_ROW_NOROW";
                    }
                    flag = ycu() == null;
                    if(!flag) {
                        ycu().M(mam.O, (string)null, statusName + ", " + log.ToString());
                    }
                }

                // A row error stops the loop; column errors alone let later rows be fetched.
                if(rowError != null) {
                    break;
                }
            }

            if(rowsFetched != null) {
                try {
                    mah.Wj(processedRows, rowsFetched, 0);
                } catch {
                    if(log != null) {
                        log.AppendLine("Internal Warning: Unable to write the ptrRowsProcessed");
                    }
                }
            }

            if(implRowDescriptor.ycV() != IntPtr.Zero) {
                try {
                    mah.WP(processedRows, implRowDescriptor.ycV(), 0);
                } catch {
                    if(log != null) {
                        log.AppendLine("Internal Warning: Unable to write the SQL_ATTR_ROW_PROCESSED_PTR");
                    }
                }
            }

            // For one row, any error pops the last recorded diagnostic and returns it as an error
            // (-1).
            if(rowCount == 1) {
                if(errorRows == 0) {
                    result = null;
                } else {
                    result = base.x[base.x.Count - 1];
                    base.x.RemoveAt(base.x.Count - 1);
                    result = new maX(-1, result.ycI(), result.ycd());
                }
            } else {
                // For several rows, all failing gives an error (-1) and some failing gives success
                // with information (1); 10 rows with 3 errors returns 1.
                if(errorRows == 0) {
                    result = null;
                } else if(errorRows == processedRows) {
                    result = base.x[base.x.Count - 1];
                    base.x.RemoveAt(base.x.Count - 1);
                    result = new maX(-1, result.ycI(), result.ycd());
                } else {
                    result = base.x[base.x.Count - 1];
                    base.x.RemoveAt(base.x.Count - 1);
                    result = new maX(1, result.ycI(), result.ycd());
                }
            }

            return this.R(result);
        }

        /// <summary>Fills the implementation row descriptor from the columns of the result.</summary>
        private void DescribeColumns(fYU[] columns) {
            if(columns != null) {
                // Ordinals are treated as 1-based when the first column's is positive, otherwise
                // each is increased by one, so 0, 1, 2 fill records 1, 2, 3.
                bool zeroBased = true;
                if(columns.Length > 0 && columns[0].M() > 0) {
                    zeroBased = false;
                }

                foreach(fYU column in columns) {
                    int ordinal = column.M();
                    if(zeroBased) {
                        ordinal++;
                    }
                    mae descriptor = implRowDescriptor.F(ordinal, true);
                    FillColumnDescriptor(descriptor, column);
                }
            }
            // Cached column state belongs to the old result, so it is cleared.
            boundColumns = null;
        }

        private void FillColumnDescriptor(mae descriptor, fYU column) {
            if(column == null) {
                return;
            }

            // The native type is mapped to an SQL base type (default 12), then to a concise type
            // for this ODBC version and size; 0 throws.
            int baseType = mga.W(mgR.Native, mgR.Sql, column.q(), 12);
            int conciseType = mga.R(baseType, odbcVersion, column.n(), U().ycs());
            if(0 == conciseType) {
                throw new SystemException(UYT.X("Invalid data type", new object[0]));
            }

            mgj typeInfo = new mgj();
            mga.S(conciseType, ref typeInfo);
            // The length is derived from size and precision, converted again when the concise type
            // differs, then adjusted with yM() and the connection settings before precision,
            // scale, display size and octet length are derived.
            long length = mga.X(baseType, column.n(), column.S());
            if(conciseType != baseType) {
                length = mga.t(mgg.Length, baseType, length, -1, -1);
            }
            length = mga.t(mgg.Length, conciseType, length, -1, -1);
            length = mga.t(conciseType, length, column.yM(), U().ycs());
            short precision = (short)mga.t(mgg.Precision, conciseType, length, column.S(), -1);
            short scale = (short)mga.t(mgg.Scale, conciseType, length, precision, column.C());
            long displaySize = mga.t(mgg.DisplaySize, conciseType, length, precision, scale);
            long octetLength = mga.t(mgg.OctetLength, conciseType, length, precision, scale);
            octetLength = mga.W(conciseType, octetLength);

            // The label falls back to the base column name and the table name to the base table
            // when empty.
            string baseColumnName = column.p();
            string label = column.kT();
            if(string.IsNullOrEmpty(label)) {
                label = baseColumnName;
            }
            string baseTableName = column.F();
            string tableName = column.kl();
            if(string.IsNullOrEmpty(tableName)) {
                tableName = baseTableName;
            }

            string typeName = typeInfo.C();
            string localTypeName = typeInfo.Vn();
            // A native type name, when present, replaces both the type name and the local type
            // name.
            if(nativeTypes != null) {
                string nativeName = nativeTypes.BV(column);
                if(nativeName != null) {
                    localTypeName = typeName = nativeName;
                }
            }

            // The unsigned flag is set only for types that have an unsigned attribute: "false"
            // gives 0, any other text 1, and no text leaves it null.
            short? unsignedFlag = null;
            int? unsignedAttribute = typeInfo.G();
            if(unsignedAttribute.HasValue) {
                string unsignedText = column.Hl("IsUnsigned");
                if(unsignedText != null) {
                    unsignedFlag = (short)(UnV.pm("false", unsignedText) ? 0 : 1);
                }
            }

            descriptor.d = (short)conciseType;
            descriptor.D(typeInfo.VL());
            descriptor.hnr = displaySize;
            descriptor.hns = typeInfo.Z();
            descriptor.s = label;
            descriptor.P = length;
            descriptor.o = typeInfo.i();
            descriptor.v = typeInfo.X();
            descriptor.i = localTypeName;
            descriptor.hnt = label;
            descriptor.hnm = baseColumnName;
            descriptor.hnu = (short)(column.i() ? 1 : 0);
            descriptor.n(typeInfo.VJ());
            descriptor.m = octetLength;
            descriptor.hnw = IntPtr.Zero;
            descriptor.h(precision);
            descriptor.A = scale;
            descriptor.hny = 0;
            descriptor.j = column.e();
            descriptor.hnz = typeInfo.a();
            descriptor.hoa = tableName;
            descriptor.hnn = baseTableName;
            descriptor.hob = (short)conciseType;
            descriptor.hoc = typeName;
            // A column whose O() is true is reported as not updatable (0), otherwise 1; the
            // unnamed flag is 1 when the label is empty.
            descriptor.w = (short)(column.O() ? 0 : 1);
            descriptor.N = (short)(string.IsNullOrEmpty(descriptor.hnt) ? 1 : 0);
            descriptor.hod = unsignedFlag;
        }

        private void ResetColumnData() {
            // Only columns holding leftover bytes are reset, with offset 0 and buffer null.
            if(boundColumns != null) {
                for(int i = 0; i < boundColumns.Length; i++) {
                    mjw column = boundColumns[i];
                    if(column != null && column.U != null) {
                        column.G = 0;
                        column.U = null;
                    }
                }
            }
        }

        private void CloseResults() {
            ResetResults(true);
        }

        private void ResetResults(bool closeResult) {
            // Closing is optional, so RunStatement can keep the result object while the other
            // state is reset; close errors are ignored.
            if(closeResult) {
                if(resultSet != null) {
                    try {
                        resultSet.Al();
                    } catch(Exception) {
                    }
                }
                resultSet = null;
            }
            // The prepared schema, codepage, IRD records, column state and fetch failure flag are
            // always reset.
            preparedSchema = null;
            codepage = 0;
            implRowDescriptor.ycH();
            ResetColumnData();
            fetchFailed = false;
        }

        private void FreeStatement() {
            // Results close first, then cancellation is cleared and both query objects are closed
            // with exceptions ignored, their fields cleared in finally.
            this.CloseResults();
            cancelled = false;
            if(executingQuery != null) {
                try {
                    executingQuery.Vx();
                } catch {
                } finally {
                    executingQuery = null;
                }
            }
            if(preparedQuery != null) {
                try {
                    preparedQuery.Vx();
                } catch {
                } finally {
                    preparedQuery = null;
                }
            }
        }

        /// <summary>Finds the first parameter whose value is to be sent by SQLPutData.</summary>
        private maX FindDataAtExecParameter(int row) {
            // The IPD records are copied into a list before the loop, so the loop works over a
            // snapshot.
            List<mae> descriptors = new List<mae>();
            foreach(mae descriptor in implParamDescriptor.ycB()) {
                descriptors.Add(descriptor);
            }

            foreach(mae descriptor in descriptors) {
                if(descriptor == null) {
                    continue;
                }
                mae appDescriptor = paramDescriptor.F(descriptor.O(), false);
                mae implDescriptor = implParamDescriptor.F(descriptor.O(), false);
                // An IPD record with no matching APD record returns SQL_NEED_DATA without
                // recording a parameter.
                if(implDescriptor != null && appDescriptor == null) {
                    return maU.Uz;
                }
                // The first parameter marked data-at-exec for this row with no collected bytes is
                // recorded for SQLParamData and SQLPutData.
                if(appDescriptor != null && appDescriptor.U(row) && implDescriptor != null && implDescriptor.C == null) {
                    dataAtExecParameter = descriptor.O();
                    dataAtExecRow = row;
                    return maU.Uz;
                }
            }
            return null;
        }

        /// <summary>Determines the result schema of a prepared statement.</summary>
        private fYa DescribePrepared(fBf command) {
            if(command == null) {
                return null;
            }

            UBa properties = U().ycI();
            UTz provider = properties.Ag();
            Uka dialect = connection.ycI().q();

            // With AllowPreparedStatement set and provider support, the server prepares the query
            // and its schema is used; a null schema drops the query and falls through.
            bool flag = properties.ud("AllowPreparedStatement", false) && properties.us(fYc.SupportsPreparedStatement, true);
            if(flag) {
                preparedQuery = provider.Tg(properties, 1, command.C());
                preparedQuery.Vk();
                if(preparedQuery.X() == null) {
                    preparedQuery = null;
                } else {
                    return preparedQuery.X();
                }
            }

            // Execute statements run once with behavior 2 when the connection option R() is set;
            // the schema is taken from the result, which is then closed.
            flag = statement.O() == fTh.Execute && U().ycs().R();
            if(flag) {
                int firstParameter = 1;
                UoD result;
                this.ExecuteSingle(statement, 0, 2, true, out result, ref firstParameter);
                try {
                    return new fYa(fYp.K(result.AT()), null);
                } finally {
                    try {
                        result.Al();
                    } catch(Exception) {
                    }
                }
            }

            string sql = null;
            // A statement whose i() is set uses its own text. Insert, update and delete are turned
            // into a SELECT of the affected columns from the same table: for update, the SET
            // columns plus those in the WHERE clause, so UPDATE T SET A=? WHERE B=? gives SELECT
            // A, B FROM T.
            if(command.i() != null) {
                sql = command.C();
            } else if(command.q() != null) {
                fkY<fSw> columns = new fkY<fSw>();
                columns.n(statement.e().gI());
                fBn select = new fBn(dialect);
                select.QH(statement.e().gP());
                select.QV((fkY<fSw>)columns.gu());
                if(select.gI().J() > 0) {
                    sql = fkB.G(dialect).Gb(select);
                }
            } else if(command.PU() != null) {
                List<fSw> conditions = (List<fSw>)new fQU<fSw>();
                fBY.X(statement.e().gd(), conditions);
                fkY<fSw> columns = new fkY<fSw>();
                columns.n(statement.e().gI());
                columns.n(conditions);
                fBn select = new fBn(dialect);
                select.QH(statement.e().gP());
                select.QV((fkY<fSw>)columns.gu());
                if(select.gI().J() > 0) {
                    sql = fkB.G(dialect).Gb(select);
                }
            } else if(command.D() != null) {
                List<fSw> conditions = (List<fSw>)new fQU<fSw>();
                fBY.X(statement.e().gd(), conditions);
                fkY<fSw> columns = new fkY<fSw>();
                columns.n(conditions);
                fBn select = new fBn(dialect);
                select.QH(statement.e().gP());
                select.QV((fkY<fSw>)columns.gu());
                if(select.gI().J() > 0) {
                    sql = fkB.G(dialect).Gb(select);
                }
            } else if(command.e() != null) {
                // Other parsed statements get no probe; unparsed text is used only when the
                // connection property PrepareWithQuery is set.
                sql = null;
            } else if(U().ycI().OL(fYc.PrepareWithQuery)) {
                sql = command.C();
            }

            // With no probe SQL, null is returned, so SQLDescribeCol gives maU.Ul until the
            // statement runs.
            if(UnV.QF(sql)) {
                flag = ycu() == null;
                if(!flag) { ycu().K(mam.O, "SQLPrepare", "Unable to prepare for the statement: {0}", statement.C()); }
                return null;
            }

            // The probe runs with behavior 2 and only its column metadata is kept; the result is
            // closed in finally.
            UgX query = provider.Tg(properties, 1, sql);
            query.h(2);
            UoD schema = query.sf(query.p());
            try {
                return new fYa(fYp.K(schema.AT()), null);
            } finally {
                try {
                    schema.Al();
                } catch(Exception) {
                }
            }
        }

        /// <summary>Parses the SQL statement.</summary>
        private maX PrepareStatement(string sql, int cp) {
            maX error = null;
            // The parsed statement replaces the old one before checks, and the codepage is stored
            // for later reads.
            Uka dialect = U().ycI().q();
            statement = fBf.W(sql, dialect);
            bool passthrough = connection.ycI().nv();
            codepage = cp;

            // Outside passthrough mode procedure calls are rewritten; with
            // SQL_ATTR_ENABLE_AUTO_IPD 1, one IPD record is made per parameter marker.
            if(!passthrough) {
                try {
                    this.RewriteProcedureCall(sql);
                    if(autoIpd == 1 && statement != null) {
                        fkY<fTw> tokens = statement.e().gB();
                        for(int i = 0; i < tokens.get_Count(); i++) {
                            implParamDescriptor.F(i + 1, true);
                        }
                    }
                } catch(Exception ex) {
                    error = maU.UQ.EN(ex.Message);
                }
            }

            // The static check i runs on the final statement, and its error is returned before the
            // MSysConf test.
            maX queryError = i(U(), statement);
            if(queryError != null) {
                return queryError;
            }

            try {
                // Reading the two MSysConf columns sets the process-wide mgB.hlw flag and, if the
                // cache option is unset, sets it from the linked-mode properties, then returns an
                // error with a fixed message.
                if(statement != null && statement.i() != null && this.IsMSysConfQuery(statement.i())) {
                    mgB.hlw = true;
                    if(!U().ycs().p().HasValue) {
                        U().ycs().X(false);
                        if(UnV.pH(connection.ycI().NE("SupportAccessLinkedMode"), true)) {
                            if(mpB.N.R(fYc.SupportsCaching) && !UnV.pH(connection.ycI().NE("UseCacheInAccessLinkedMode"), false)) {
                                U().ycs().X(true);
                            }
                        }
                    }
                    string message = "The MSysConf table is not supported by this ODBC driver.";
                    error = odbcVersion >= 3 ? maU.Up.EN(message) : maU.UX.EN(message);
                }

                // Once mgB.hlw is true, every later prepare on any connection calls Y(false) and
                // L(true) on the settings.
                if(mgB.hlw.HasValue && mgB.hlw.Value) {
                    U().ycs().Y(false);
                    U().ycs().L(true);
                }
            } catch(Exception ex) {
                // Exceptions become maU.UQ; non-Ucw ones keep its code and state with the
                // exception message.
                preparedSchema = null;
                error = maU.UQ.EN(ex.Message);
                if(!(ex is Ucw)) {
                    error = new maX(maU.UQ.ycP(), maU.UQ.ycI(), ex.Message == null ? maU.UQ.ycd() : ex.Message);
                }
            }
            return error;
        }

        /// <summary>Rewrites procedure calls so that the arguments are named after the procedure parameters.</summary>
        private void RewriteProcedureCall(string sql) {
            // Passthrough mode leaves the text as written.
            if(U().ycI().nv()) {
                return;
            }

            if(statement.O() == fTh.OdbcCall) {
                fBT tokenizer = new fBT(sql);
                fBB first = tokenizer.D();
                string text = sql;
                // An ODBC call escape is unwrapped: braces are stripped and a leading "? ="
                // removed, then the text is parsed again.
                if(first.q.Equals("{")) {
                    text = mjm.C(mjm.K(text.Trim(), "{"), "}");
                    fBB[] tokens = tokenizer.X(2);
                    if(tokens[0].U("?") && tokens[1].U("=")) {
                        text = mjm.K(mjm.K(text.Trim(), "?").Trim(), "=").Trim();
                    }
                    statement = fBf.W(text, U().ycI().q());
                }
            }

            // Execute and call statements are rebuilt with named arguments, so parameter markers
            // get procedure parameter names.
            fTh kind = statement.O();
            if(kind == fTh.Execute || kind == fTh.Call) {
                fkk node = statement.e();
                fkY<fSw> arguments = new fkY<fSw>();
                if(node is fka) {
                    foR procedureParameters = new foR(this.GetProcedureParameters(node.gP()));
                    // The i-th argument token is paired with the i-th procedure parameter from
                    // metadata; markers become "@name" and other tokens keep their text. Tokens
                    // beyond the parameter count are dropped.
                    for(int i = 0; i < procedureParameters.X(); i++) {
                        string name = null;
                        fTw value = null;
                        fkY<fTw> tokens = node.gB();
                        fTw token = i < tokens.J() ? tokens.F(i) : null;
                        if(token != null) {
                            name = ((UaV<fzm>)procedureParameters).p(i).Z();
                            if(token.X()) {
                                value = new fTw("@" + name, (fTf)null);
                            } else {
                                value = new fTw(token.gB());
                            }
                        }
                        if(name != null && value != null) {
                            arguments.Add(new fSz(name, (fSf)value));
                        }
                    }
                } else if(node is fSg) {
                    // For this node type, names come from each argument's own name without its @,
                    // and values follow the same marker rule.
                    fkY<fSw> columns = node.gI();
                    for(int i = 0; i < columns.J(); i++) {
                        string name = null;
                        fTw value = null;
                        fTw token = (fTw)(object)columns.F(i).gQ();
                        if(token != null) {
                            name = columns.F(i).t().TrimStart('@');
                            if(token.X()) {
                                value = new fTw("@" + name, (fTf)null);
                            } else {
                                value = new fTw(token.gB());
                            }
                        }
                        if(name != null && value != null) {
                            arguments.Add(new fSz(name, (fSf)value));
                        }
                    }
                } else {
                    // Any other node form throws the statement's error, which PrepareStatement
                    // turns into maU.UQ.
                    throw statement.t();
                }

                // The rewritten call is written out as SQL and parsed again, replacing statement.
                fSg call = new fSg(node.gP(), arguments, U().ycI().q());
                fkB writer = fkB.i();
                string rewritten = writer.Gb(call);
                statement = fBf.W(rewritten, U().ycI().q());
            }
        }

        /// <summary>Gets the parameters of a stored procedure.</summary>
        private fzm[] GetProcedureParameters(fBk procedure) {
            // A metadata failure is logged and an empty array returned, so the call is rebuilt
            // without named arguments.
            try {
                return U().ycI().TV(procedure.U(), procedure.Y(), procedure.n());
            } catch(Exception ex) {
                bool flag = ycu() == null;
                if(!flag) {
                    ycu().K(mam.R, null, "Error: GetProcedureParameters, '{0}' ", ex.Message);
                }
            }
            return new fzm[0];
        }

        /// <summary>Uses the current catalog and schema when only the schema keyword is given.</summary>
        private void ApplyDefaultCatalog(ref string catalog, ref string schema) {
            // Only a null catalog together with the Umw.ctx schema keyword is replaced by the
            // connection's current catalog and schema.
            bool flag = catalog != null || !Umw.ctx.Equals(schema);
            if(!flag) {
                catalog = U().ycB();
                schema = U().ycV();
            }
        }

        private string TrimParameterPrefix(string name) {
            // Only one leading @ is removed, so "@@x" gives "@x", unlike the TrimStart calls
            // elsewhere that remove them all.
            bool flag = name == null || !name.StartsWith("@");
            string result;
            if(!flag) {
                result = name.Substring(1);
            }
            else {
                result = name;
            }

            return result;
        }

        private UoD ListCatalogs() {
            maT cursor = new maT();
            cursor.K((UpY)U().ycI());
            cursor.ycI();

            // Without catalog support (bit 1) the result is empty; otherwise each catalog name
            // fills TABLE_CAT and the other four values are null.
            bool flag = (U().yyc() & 1) <= 0;
            if(!flag) {
                fYX[] catalogs = U().ycI().AV();
                for(int i = 0; i < catalogs.Length; i++) {
                    wzz row = new wzz();

                    row.Add(catalogs[i].i());
                    row.Add(null);
                    row.Add(null);
                    row.Add(null);
                    row.Add(null);

                    cursor.X(row);
                }
            }

            return cursor.U(connection.ycI());
        }

        private UoD ListSchemas(string catalog) {
            maT cursor = new maT();
            cursor.K((UpY)U().ycI());
            cursor.ycI();

            // Schema listing follows the same pattern, gated on bit 1 of the schema flags.
            bool flag = (U().yyy() & 1) <= 0;
            if(!flag) {
                fzU[] schemas = U().ycI().Nz(null);
                for(int i = 0; i < schemas.Length; i++) {
                    wzz row = new wzz();

                    row.Add(null);
                    row.Add(schemas[i].q());
                    row.Add(null);
                    row.Add(null);
                    row.Add(null);

                    cursor.X(row);
                }
            }

            return cursor.U(connection.ycI());
        }

        private UoD ListTableTypes() {
            maT cursor = new maT();
            cursor.K((UpY)U().ycI());
            cursor.ycI();

            // Both name lists from the table type set are listed in order, each as a TABLE_TYPE
            // row.
            fQh types = U().ycI().F();
            string[] names = types.gy();

            for(int i = 0; i < names.Length; i++) {
                wzz row = new wzz();

                row.Add(null);
                row.Add(null);
                row.Add(null);
                row.Add(names[i]);
                row.Add(null);

                cursor.X(row);
            }

            names = types.gl();
            for(int i = 0; i < names.Length; i++) {
                wzz row = new wzz();

                row.Add(null);
                row.Add(null);
                row.Add(null);
                row.Add(names[i]);
                row.Add(null);

                cursor.X(row);
            }

            return cursor.U(connection.ycI());
        }

        /// <summary>Queries the table list of the data source.</summary>
        private UoD QueryTableList(string catalog, string schema, string table, string[] tableTypes) {
            // Catalog, schema and table become LIKE filters after escaping; empty filters are left
            // out.
            char[] escapeChars = metadataId == 1 ? new char[] { '%', '_', '^', '[', ']', '\\' } : new char[] { '^', '[', ']' };

            string catalogFilter = UnV.Cd(catalog, escapeChars);
            string schemaFilter = UnV.Cd(schema, escapeChars);
            string tableFilter = UnV.Cd(table, escapeChars);

            fkY<fSw> columns = new fkY<fSw>();
            columns.Add(new fSz("CatalogName", "TABLE_CAT"));
            columns.Add(new fSz("SchemaName", "TABLE_SCHEM"));
            columns.Add(new fSz("TableName", "TABLE_NAME"));
            columns.Add(new fSz("TableType", "TABLE_TYPE"));
            columns.Add(new fSz("Description", "REMARKS"));

            List<fSc> conditions = (List<fSc>)new fQU<fSc>();

            if(!UnV.QF(catalogFilter)) {
                conditions.Add(fBY.e("CatalogName", fpl.Like, catalogFilter));
            }
            if(!UnV.QF(schemaFilter)) {
                conditions.Add(fBY.e("SchemaName", fpl.Like, schemaFilter));
            }
            if(!UnV.QF(tableFilter)) {
                conditions.Add(fBY.e("TableName", fpl.Like, tableFilter));
            }

            // Requested types are combined with OR as equality tests, with quotes trimmed, so
            // 'VIEW' matches VIEW.
            if(tableTypes != null && tableTypes.Length > 0) {
                fQU<fSc> typeConditions = new fQU<fSc>();
                foreach(string tableType in tableTypes) {
                    typeConditions.Add(fBY.e("TableType", fpl.Equal, tableType.Trim('\'')));
                }
                conditions.Add(fBY.e((IList<fSc>)typeConditions, fle.Or));
            }

            fSc where = fBY.e((IList<fSc>)conditions, fle.And);
            // The query reads sys_tables with the five columns renamed to the ODBC SQLTables
            // names.
            UgX query = mjm.b(U().ycI(), new fBk("sys_tables"), columns, where);
            UoD result = query.sf(fYz.X);
            return result;
        }

        /// <summary>Queries the columns of the tables.</summary>
        private UoD QueryColumns(string catalog, string schema, string table, string column) {
            char[] escapeChars = metadataId == 1 ? new char[] { '%', '_', '^', '[', ']', '\\' } : new char[] { '^', '[', ']' };

            string schemaFilter = UnV.Cd(schema, escapeChars);
            string tableFilter = UnV.Cd(table, escapeChars);
            string columnFilter = UnV.Cd(column, escapeChars);

            fQU<string> names = new fQU<string>();
            names.Add("CatalogName");
            names.Add("SchemaName");
            names.Add("TableName");
            names.Add("ColumnName");

            fQU<string> values = new fQU<string>();
            // The catalog is passed unescaped while the other three filters are escaped; mjm.q
            // pairs each name with its value.
            values.Add(catalog);
            values.Add(schemaFilter);
            values.Add(tableFilter);
            values.Add(columnFilter);

            UgX query = mjm.q(connection.ycI(), "SELECT * FROM sys_tablecolumns", names.h(), values.h());
            UoD result = query.sf(query.p());
            return result;
        }

        /// <summary>Queries the procedures of the data source.</summary>
        private UoD QueryProcedures(string catalog, string schema, string procedure) {
            char[] escapeChars = metadataId == 1 ? new char[] { '%', '_', '^', '[', ']', '\\' } : new char[] { '^', '[', ']' };

            string catalogFilter = UnV.Cd(catalog, escapeChars);
            string schemaFilter = UnV.Cd(schema, escapeChars);
            string procedureFilter = UnV.Cd(procedure, escapeChars);

            fQU<string> names = new fQU<string>();
            names.Add("CatalogName");
            names.Add("SchemaName");
            names.Add("ProcedureName");

            fQU<string> values = new fQU<string>();
            values.Add(catalogFilter);
            values.Add(schemaFilter);
            values.Add(procedureFilter);

            // Only the three name columns are selected; SQLProcedures fills the rest with
            // constants.
            string sql = "SELECT CatalogName AS PROCEDURE_CAT, SchemaName AS PROCEDURE_SCHEM, ProcedureName AS PROCEDURE_NAME FROM sys_procedures";

            UgX query = mjm.q(connection.ycI(), sql, names.h(), values.h());
            UoD result = query.sf(query.p());
            return result;
        }

        /// <summary>Queries the primary keys of a table.</summary>
        private UoD QueryPrimaryKeys(string catalog, string schema, string table) {
            fkY<fSw> columns = new fkY<fSw>();
            columns.Add(new fSz("CatalogName"));
            columns.Add(new fSz("SchemaName"));
            columns.Add(new fSz("TableName"));
            columns.Add(new fSz("ColumnName"));
            columns.Add(new fSz("KeySeq"));
            columns.Add(new fSz("KeyName"));
            List<fSc> conditions = (List<fSc>)new fQU<fSc>();

            // Primary key filters are equality tests, and empty values are left out.
            if(!UnV.QF(catalog)) {
                conditions.Add(fBY.e("CatalogName", fpl.Equal, catalog));
            }
            if(!UnV.QF(schema)) {
                conditions.Add(fBY.e("SchemaName", fpl.Equal, schema));
            }
            if(!UnV.QF(table)) {
                conditions.Add(fBY.e("TableName", fpl.Equal, table));
            }

            fSc where = fBY.e((IList<fSc>)conditions, fle.And);
            UgX query = mjm.b(connection.ycI(), new fBk("sys_primarykeys"), columns, where);
            UoD result = query.sf(fYz.X);
            return result;
        }

        /// <summary>Queries the foreign keys; direction 2 returns the keys exported by the table.</summary>
        private UoD QueryForeignKeys(string catalog, string schema, string table, int direction) {
            fkY<fSw> columns = new fkY<fSw>();
            columns.Add(new fSz("CatalogName"));
            columns.Add(new fSz("SchemaName"));
            columns.Add(new fSz("TableName"));
            columns.Add(new fSz("ColumnName"));
            columns.Add(new fSz("PrimaryKeyName"));
            columns.Add(new fSz("ForeignKeyName"));
            columns.Add(new fSz("ReferencedCatalogName"));
            columns.Add(new fSz("ReferencedSchemaName"));
            columns.Add(new fSz("ReferencedTableName"));
            columns.Add(new fSz("ReferencedColumnName"));
            columns.Add(new fSz("KeySeq"));
            List<fSc> conditions = (List<fSc>)new fQU<fSc>();

            // Direction 2 filters on the referenced table and exported keys; any other direction
            // filters on the table and imported keys.
            if(2 == direction) {
                if(!UnV.QF(catalog)) {
                    conditions.Add(fBY.e("ReferencedCatalogName", fpl.Equal, catalog));
                }
                if(!UnV.QF(schema)) {
                    conditions.Add(fBY.e("ReferencedSchemaName", fpl.Equal, schema));
                }
                if(!UnV.QF(table)) {
                    conditions.Add(fBY.e("ReferencedTableName", fpl.Equal, table));
                }
                conditions.Add(fBY.e("ForeignKeyType", fpl.Equal, "FOREIGNKEY_TYPE_EXPORT"));
            } else {
                if(!UnV.QF(catalog)) {
                    conditions.Add(fBY.e("CatalogName", fpl.Equal, catalog));
                }
                if(!UnV.QF(schema)) {
                    conditions.Add(fBY.e("SchemaName", fpl.Equal, schema));
                }
                if(!UnV.QF(table)) {
                    conditions.Add(fBY.e("TableName", fpl.Equal, table));
                }
                conditions.Add(fBY.e("ForeignKeyType", fpl.Equal, "FOREIGNKEY_TYPE_IMPORT"));
            }

            fSc where = fBY.e((IList<fSc>)conditions, fle.And);
            UgX query = mjm.b(connection.ycI(), new fBk("sys_foreignkeys"), columns, where);
            UoD result = query.sf(fYz.X);
            return result;
        }

        /// <summary>Queries the indexes of a table.</summary>
        private UoD QueryIndexes(string catalog, string schema, string table) {
            // Index filters use LIKE with the same escaping rule as the table list.
            char[] escapeChars = metadataId == 1 ? new char[] { '%', '_', '^', '[', ']', '\\' } : new char[] { '^', '[', ']' };

            string catalogFilter = UnV.Cd(catalog, escapeChars);
            string schemaFilter = UnV.Cd(schema, escapeChars);
            string tableFilter = UnV.Cd(table, escapeChars);

            fkY<fSw> columns = new fkY<fSw>();
            columns.Add(new fSz("CatalogName"));
            columns.Add(new fSz("SchemaName"));
            columns.Add(new fSz("TableName"));
            columns.Add(new fSz("IndexName"));
            columns.Add(new fSz("ColumnName"));
            columns.Add(new fSz("IsUnique"));
            columns.Add(new fSz("IsPrimary"));
            columns.Add(new fSz("Type"));
            columns.Add(new fSz("SortOrder"));
            columns.Add(new fSz("Ordinal_Position"));
            List<fSc> conditions = (List<fSc>)new fQU<fSc>();

            if(!UnV.QF(catalogFilter)) {
                conditions.Add(fBY.e("CatalogName", fpl.Like, catalogFilter));
            }
            if(!UnV.QF(schemaFilter)) {
                conditions.Add(fBY.e("SchemaName", fpl.Like, schemaFilter));
            }
            if(!UnV.QF(tableFilter)) {
                conditions.Add(fBY.e("TableName", fpl.Like, tableFilter));
            }

            fSc where = fBY.e((IList<fSc>)conditions, fle.And);
            UgX query = mjm.b(U().ycI(), new fBk("sys_indexes"), columns, where);
            UoD result = query.sf(fYz.X);
            return result;
        }

        public static void X(mgS conn, fBf command) {
        }

        /// <summary>Rewrites an ODBC escape statement into the SQL dialect of the connection.</summary>
        public static string C(mgS conn, string sql, Uka dialect) {
            // Only text that begins with "{" after leading spaces is rewritten; anything else, or
            // text that does not parse to a node, is returned unchanged.
            bool flag = string.IsNullOrEmpty(sql);
            if(flag) {
                return sql;
            }

            flag = !sql.TrimStart(' ').StartsWith("{");
            if(flag) {
                return sql;
            }

            fBf parsed = fBf.W(sql, dialect);
            fkk node = parsed.e();
            flag = node == null;
            if(flag) {
                return sql;
            }

            fkB writer = fkB.G(dialect);

            // Without a dialect, identifiers are quoted with the configured quote strings, double
            // quotes by default, as open + "{0}" + close.
            flag = dialect == null;
            if(flag) {
                fkc options = writer.C();
                string open = mpB.N.n(fYc.IdentifierQuoteOpen, "\"");
                string close = mpB.N.n(fYc.IdentifierQuoteClose, "\"");
                options.h(open + "{0}" + close);

                writer.i(options);
            }

            X(conn, parsed);
            return writer.Gb(node);
        }

        internal static maX i(mgS conn, fBf command) {
            // The check applies only when the connection's ycA() is set; a missing query, or one
            // with bit 4 of Vf() set, returns an error with ycA()'s text, so Vf() 5 fails and 3
            // passes.
            bool flag = !(conn.ycA() == null);
            if(!flag) {
                return null;
            }

            UgX query = null;
            if(command != null) {
                query = new URX().um(conn.ycI(), command);
            }

            flag = query != null && !((query.Vf() & 4) > 0);
            if(!flag) {
                return maU.U.EN(conn.ycA().ycd());
            }
            return null;
        }

        private mal GetConverter(int version, int maximumLength, IFormatProvider provider) {
            // The converter is made once with the narrow and wide encodings and then reused; later
            // calls do not apply their version, maximum length or provider arguments.
            bool flag = !(dataConverter == null);
            if(!flag) {
                Encoding ansiEncoding = Encoding.GetEncoding(mgz.D);
                Encoding wideEncoding = mah.R(mgz.V);

                dataConverter = new mal(ansiEncoding, wideEncoding, version, maximumLength, provider);
            }

            return dataConverter;
        }

        public static string d = "N/A-Trial Version";
    }
}
