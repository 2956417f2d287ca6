/*
 * Implements the statement side of an ODBC-style call interface. Each public entry point traces
 * its arguments through the QQX tracer and calls base.j(). It then turns the caller's native
 * pointers and lengths into .NET strings and values, works on the shared fields of this statement,
 * and writes answers back into the caller's memory. SQL text is parsed into `statement` by
 * ParseStatement, and execution builds parameter sets from the four descriptors before running one
 * command or a batch, leaving rows in `resultSet`. Catalog calls query sys_* views and copy rows
 * through a builder into a new `resultSet`, then DescribeColumns refills the implementation row
 * descriptor. Fetch and SQLGetData read that result set through per-column XDH states and one
 * shared XVV converter.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;

namespace EvdeFen.ODBCm.SQL
{
    internal sealed class XVb : Xbi, XVa
    {
        private Xba connection;
        private cl command;
        /// <summary>
        /// Command created by PrepareSchema when prepared statements are allowed; ExecuteSingle
        /// uses it once, moving it into `command` and clearing this field, so a second SQLExecute
        /// builds a fresh command from the factory.
        /// </summary>
        private cl preparedCommand;
        /// <summary>
        /// Current result rows. Execution, every catalog call and SQLGetTypeInfo replace it;
        /// ResetResults(true), ResetStatement and QQc close it and set it to null.
        /// </summary>
        private Hc resultSet;
        /// <summary>
        /// Schema captured by SQLPrepare. SQLDescribeCol, SQLColAttribute and SQLNumResultCols fall
        /// back to it while no result set exists, and SQLDescribeParam reads its entries as the
        /// parameter list.
        /// </summary>
        private Rbn preparedSchema;
        private RjM nativeTypes;
        private ROH statement;
        private int codepage;
        /// <summary>
        /// Volatile, so a write made by SQLCancel on one thread is seen by fetch and SQLPutData
        /// running on another.
        /// </summary>
        private volatile bool cancelled;
        /// <summary>
        /// -1 means no data-at-execution parameter is waiting. A positive value is the parameter
        /// SQLParamData is asking for. SQLPutData stores a finished-but-open parameter n as
        /// -(n)-100, e.g. parameter 3 becomes -103 and decodes back as -(-103)-100 = 3.
        /// </summary>
        private int pendingParameter;
        /// <summary>
        /// Paramset row of the pending parameter, set together with pendingParameter by
        /// FindPendingParameter and used by SQLParamData and SQLPutData to read that row's
        /// indicator.
        /// </summary>
        private int pendingRow;
        private string cursorName;
        /// <summary>
        /// Each of the four descriptor slots has an implicit twin made in Initialize;
        /// SQLSetStmtAttr may put an explicit descriptor in the slot, and h(XVX) restores the twin.
        /// </summary>
        private XVX appParamDesc;
        private XVX implicitAppParamDesc;
        private XVX appRowDesc;
        private XVX implicitAppRowDesc;
        private int asyncEnable;
        private int concurrency;
        private int cursorScrollable;
        private int cursorSensitivity;
        private int cursorType;
        private int enableAutoIpd;
        private IntPtr fetchBookmarkPtr;
        private XVX implParamDesc;
        private XVX implicitImplParamDesc;
        private XVX implRowDesc;
        private XVX implicitImplRowDesc;
        /// <summary>
        /// Per-column state for fetch and SQLGetData, indexed by column number minus one and filled
        /// lazily by XVa.r; DescribeColumns sets it to null so the next lookup sizes it for the new
        /// result.
        /// </summary>
        private XDH[] columnStates;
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
        private System.IFormatProvider culture;
        /// <summary>
        /// Created after each execution that yields a result set; SQLSetPos refuses to run without
        /// it.
        /// </summary>
        private Ree rowUpdater;
        /// <summary>
        /// Built once by GetConverter and reused for the life of the statement, so the version,
        /// maxLength and culture passed on the first call stay in effect for all later calls.
        /// </summary>
        private XVV converter;
        /// <summary>
        /// Set when advancing the result set throws; FetchRows then reports XVS.BO for every later
        /// row until ResetResults clears it.
        /// </summary>
        private bool fetchFailed;
        /// <summary>
        /// Set from the AllowNormalizeBitAsBool connection option; BuildParameters then sends
        /// non-zero bit values as true.
        /// </summary>
        private bool normalizeBitAsBool;

        /// <summary>
        /// All fields, including the four implicit descriptors, are filled by Initialize from the
        /// connection.
        /// </summary>
        public XVb(Xba n)
        {
            this.Initialize(n);
        }
        [System.Runtime.CompilerServices.SpecialName]
        internal Xba Y()
        {
            return this.connection;
        }
        /// <summary>
        /// Runs SQL text in one step: the text is read from the caller's buffer with the given
        /// codepage, passed through XVY.h, parsed into `statement` and then run by Execute, which
        /// looks parameters up by name.
        /// </summary>
        public int C(IntPtr statementText, int textLength, int codepage)
        {
            string text;
            XVQ error;
            int result;
            if (this.QQX() != null)
            {
                this.QQX().m(XVM.G, "SQLExecDirect", "statementText: {0}, textLength: {1}, codepage: {2}", new object[]
                {
                    statementText,
                    textLength,
                    codepage
                });
            }
            if (this.QQX() != null)
            {
                this.QQX().m(XVM.q, null, "Memory Dump(statementText): {0}", statementText, textLength, codepage);
            }
            base.j();
            base.j();
            // Drops the previous cursor, cancel flag and both commands before the new text is
            // parsed, so nothing from a former execution reaches this one.
            this.ResetStatement();
            error = null;
            // A conversion error ends the call here without parsing or running anything.
            if ((error = XVY.q(statementText, textLength, out text, codepage)) != null)
            {
                result = this.L(error);
            }
            else
            {
                if (this.QQX() != null)
                {
                    this.QQX().m(XVM.q, "SQLExecDirect", "statementText: {0}", new object[]
                    {
                        text
                    });
                }
                text = XVY.h(text);
                // Only parse return codes 0 and 1 let execution go on; any other code from parsing
                // is returned as it is.
                int returnCode = this.L(this.ParseStatement(text, codepage));
                if (returnCode != 0 && returnCode != 1)
                {
                    result = returnCode;
                }
                else
                {
                    result = this.L(this.Execute());
                }
            }
            return result;
        }
        /// <summary>
        /// Runs what SQLPrepare left in `statement`. Unlike SQLExecDirect it does not reset the
        /// statement, so bindings and any preparedCommand from PrepareSchema are reused.
        /// </summary>
        public int R()
        {
            int result;
            if (this.QQX() != null)
            {
                this.QQX().m(XVM.G, "SQLExecute", "");
            }
            base.j();
            // Clearing the cancel flag here is what lets a statement stopped by SQLCancel be
            // executed again; FetchRows and SQLPutData keep failing until this or a reset runs.
            this.cancelled = false;
            result = this.L(this.Execute());
            return result;
        }
        /// <summary>
        /// Records one parameter binding: the C side goes into the application parameter descriptor
        /// and the SQL side into the implementation parameter descriptor, each record created on
        /// demand for parameterNumber.
        /// </summary>
        public int J(ushort parameterNumber, short inputOutputType, short valueType, short parameterType, ulong columnSize, short decimalDigits, IntPtr parameterValue, long bufferLength, IntPtr lengthOrIndicator)
        {
            int result;
            if (this.QQX() != null)
            {
                this.QQX().s(XVM.G, "SQLBindParameter", "parameter: {0}, type: {1}, cType: {2}, sqlType: {3}, precision: {4}, scale: {5}, ptr: {6}, bufferLength: {7}, length: {8}", new object[]
                {
                    parameterNumber,
                    inputOutputType,
                    valueType,
                    parameterType,
                    columnSize,
                    decimalDigits,
                    parameterValue,
                    bufferLength,
                    lengthOrIndicator
                });
            }
            base.j();
            // The parameter number is unsigned, so this rejects only 0; numbering starts at 1.
            if (parameterNumber <= 0)
            {
                return this.L(XVS.BE);
            }
            // A parameterType of 0 is replaced by 1 before the SQL-type lookup.
            if (parameterType == 0)
            {
                parameterType = 1;
            }
            // 99 asks for the default C type: the SQL type is mapped through XVn for the ODBC
            // version and connection, then looked up in the gmq-to-gmr table. A result of 0 means
            // no default exists and the call fails with XVS.D.
            if (valueType == 99)
            {
                int sqlType = XVn.h((int)parameterType, this.odbcVersion, 0, this.Y().B());
                valueType = (short)XVn.B(XVj.gmq, XVj.gmr, sqlType, 0);
                if (valueType == 0)
                {
                    return this.L(XVS.D);
                }
            }
            // The C type and the SQL type both need a binding from XDz whose R() is true;
            // otherwise XVS.q is returned before any descriptor record is created or changed.
            XDb<XDi> cBinding = XDz.Y((XDi)valueType);
            if (cBinding == null)
            {
                result = this.L(XVS.q);
            }
            else if (!cBinding.R())
            {
                result = this.L(XVS.q);
            }
            else
            {
                XDb<XDa> sqlBinding = XDz.R((XDa)parameterType);
                if (sqlBinding == null)
                {
                    result = this.L(XVS.q);
                }
                else if (!sqlBinding.R())
                {
                    result = this.L(XVS.q);
                }
                else
                {
                    XVg appRecord = this.appParamDesc.R((int)parameterNumber, true);
                    switch (cBinding.Y())
                    {
                        case 9:
                        case 10:
                            appRecord.E(cBinding.Y(), (short)(int)cBinding.w(), cBinding.j());
                            break;
                        default:
                            appRecord.E(cBinding.Y(), (short)(int)cBinding.w(), 0);
                            break;
                    }
                    // The data pointer, buffer length and length/indicator pointer are kept so
                    // BuildParameters can read the value for each paramset row at execution time.
                    appRecord.gng = parameterValue;
                    appRecord.O = (int)bufferLength;
                    appRecord.c = lengthOrIndicator;
                    appRecord.m(lengthOrIndicator);
                    // For a C binding of kind 2 that carries t() data, its optional values
                    // override the record's gnr and its R field; missing values leave them as set
                    // by E.
                    if (cBinding.Y() == 2 && cBinding.t() != null)
                    {
                        if (cBinding.t().h.HasValue)
                        {
                            appRecord.gnr = cBinding.t().h.Value;
                        }
                        if (cBinding.t().o.HasValue)
                        {
                            appRecord.R(cBinding.t().o.Value);
                        }
                    }
                    // The implementation record takes the SQL side; V keeps the input/output type,
                    // which BuildParameters reads to choose the direction and ReadOutputParameters
                    // reads to find values returned in the result set (V == 4).
                    XVg implRecord = this.implParamDesc.R((int)parameterNumber, true);
                    implRecord.V = inputOutputType;
                    switch (sqlBinding.Y())
                    {
                        case 9:
                        case 10:
                            implRecord.E(cBinding.Y(), (short)(int)sqlBinding.w(), sqlBinding.j());
                            break;
                        default:
                            implRecord.E(cBinding.Y(), (short)(int)sqlBinding.w(), 0);
                            break;
                    }
                    // Character and binary SQL type codes (1, 12, -1 to -4, -8 to -10) store
                    // columnSize as the length gnk, which SQLPutData uses as the completion size;
                    // numeric codes store it through R instead; other types drop it.
                    switch (sqlBinding.Y())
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
                            implRecord.gnk = (int)columnSize;
                            break;
                        case 2:
                        case 3:
                        case 6:
                        case 7:
                        case 8:
                        case 1005:
                            implRecord.R((short)columnSize);
                            break;
                    }
                    // decimalDigits is kept as the scale gnr for types 2 and 3 and through R for
                    // the time, timestamp and seconds-interval codes; for every other type it is
                    // ignored.
                    switch ((int)sqlBinding.w())
                    {
                        case 2:
                        case 3:
                            implRecord.gnr = decimalDigits;
                            break;
                        case 92:
                        case 93:
                        case 106:
                        case 110:
                        case 112:
                        case 113:
                            implRecord.R(decimalDigits);
                            break;
                    }
                    result = base.L((XVQ)null);
                }
            }
            return result;
        }
        /// <summary>
        /// Binds or unbinds one result column in the application row descriptor; FetchRows later
        /// converts each fetched value into the pointer, length and indicator stored here.
        /// </summary>
        public int a(ushort columnNumber, short targetType, IntPtr targetValue, long bufferLength, IntPtr lengthOrIndicator)
        {
            int result;
            if (this.QQX() != null)
            {
                this.QQX().T(XVM.G, "SQLBindCol", "columnNumber: {0}, targetType: {1}, targetValue: {2}, bufferLength: {3}, strLen_or_Ind: {4}", new object[]
                {
                    columnNumber,
                    targetType,
                    targetValue,
                    bufferLength,
                    lengthOrIndicator
                });
            }
            base.j();
            if (columnNumber < 0)
            {
                result = this.L(XVS.BE);
            }
            else if (!(targetValue != IntPtr.Zero))
            {
                this.appRowDesc.lD((int)columnNumber);
                result = base.L((XVQ)null);
            }
            else
            {
                XDb<XDi> binding = XDz.Y((XDi)targetType);
                if (binding == null)
                {
                    result = this.L(XVS.q);
                }
                else if (!binding.R())
                {
                    result = this.L(XVS.q);
                }
                else
                {
                    // Binding column 0 is accepted here; FetchRows skips records numbered 0.
                    XVg record = this.appRowDesc.R((int)columnNumber, true);
                    // Both A and gne get the target type; FetchRows reads gne and, when it is 99,
                    // takes the column's default C type from its XDH state instead.
                    record.V = 4;
                    record.A = targetType;
                    record.gne = targetType;
                    record.gng = targetValue;
                    record.O = (int)bufferLength;
                    record.m(lengthOrIndicator);
                    record.c = lengthOrIndicator;
                    result = base.L((XVQ)null);
                }
            }
            return result;
        }
        /// <summary>
        /// Needs an open result set. Only operation 4 does work: a new statement on the same
        /// connection takes this statement's row descriptors as its parameter descriptors and runs
        /// InsertRows with them.
        /// </summary>
        public int N(short operation)
        {
            XVQ error;
            int result;
            if (this.QQX() != null)
            {
                this.QQX().m(XVM.G, "SQLBulkOperations", "operation: {0}", new object[]
                {
                    operation
                });
            }
            base.j();
            error = null;
            if (this.resultSet == null)
            {
                result = this.L(XVS.BD);
            }
            else
            {
                XVb bulkStatement = new XVb(this.connection);
                // Copying the row descriptors into the helper's parameter descriptors makes every
                // bound rowset column a bound parameter of the generated INSERT, with the rowset
                // array as the paramset.
                XVX.j(this.appRowDesc, bulkStatement.appParamDesc);
                XVX.j(this.implRowDesc, bulkStatement.implParamDesc);
                // Operations 5, 6 and 7 return XVS.BY; any other code leaves error null and the
                // call reports success.
                switch (operation)
                {
                    case 4:
                        error = bulkStatement.InsertRows(this.resultSet, this.codepage);
                        break;
                    case 5:
                    case 6:
                    case 7:
                        return this.L(XVS.BY);
                }
                result = this.L(error);
            }
            return result;
        }
        /// <summary>
        /// Sets the cancel flag and asks the running command, if any, to stop through AS.
        /// </summary>
        public int s()
        {
            int result;
            if (this.QQX() != null)
            {
                this.QQX().m(XVM.G, "SQLCancel", "");
            }
            base.j();
            // The cancel flag stays set until the next reset or SQLExecute and makes later
            // fetches and SQLPutData fail.
            this.cancelled = true;
            if (this.command != null)
            {
                try
                {
                    // An exception from AS makes SQLCancel return -1 without a diagnostic,
                    // although the cancel flag is already set.
                    this.command.AS();
                }
                catch (Exception ex)
                {
                    if (this.QQX() != null)
                    {
                        this.QQX().m(XVM.q, "SQLCancel", "Cancel statement failed: {0}", new object[]
                        {
                            ex.Message
                        });
                    }
                    result = -1;
                    return result;
                }
            }
            result = 0;
            return result;
        }
        /// <summary>
        /// Closes the result set and clears the prepared schema, codepage and implementation row
        /// records through CloseCursor; bindings and the parsed statement remain.
        /// </summary>
        public int h()
        {
            int result;
            if (this.QQX() != null)
            {
                this.QQX().m(XVM.G, "SQLCloseCursor", "");
            }
            base.j();
            this.CloseCursor();
            result = base.L((XVQ)null);
            return result;
        }
        /// <summary>
        /// Resets the statement and always ends with the XVS.BY outcome, leaving no result set.
        /// </summary>
        public int w(IntPtr catalogName, short catalogLength, IntPtr schemaName, short schemaLength, IntPtr tableName, short tableLength, IntPtr columnName, short columnLength, int codepage)
        {
            if (this.QQX() != null)
            {
                this.QQX().s(XVM.G, "SQLColumnPrivileges", "szCatalogName: {0}, cbCatalogName: {1}, szSchemaName: {2}, cbSchemaName: {3}, szTableName: {4}, cbTableName: {5}, szColumnName: {6}, cbColumnName: {7}, codepage: {8}", new object[]
                {
                    catalogName,
                    catalogLength,
                    schemaName,
                    schemaLength,
                    tableName,
                    tableLength,
                    columnName,
                    columnLength,
                    codepage
                });
            }
            base.j();
            this.ResetStatement();
            return this.L(XVS.BY);
        }
        /// <summary>
        /// Answers one column attribute by building a temporary descriptor record for the column
        /// and returning a single field as a number or a string.
        /// </summary>
        public int I(ushort columnNumber, ushort fieldIdentifier, IntPtr characterAttribute, short bufferLength, IntPtr stringLength, IntPtr numericAttribute, int codepage)
        {
            if (this.QQX() != null)
            {
                this.QQX().m(XVM.G, "SQLColAttribute", "columnNumber: {0}, fieldIdentifier: {1}, characterAttribute: {2}, bufferLength: {3}, stringLength: {4}, numericAttribute: {5}, codepage: {6}", new object[]
                {
                    columnNumber,
                    fieldIdentifier,
                    characterAttribute,
                    bufferLength,
                    stringLength,
                    numericAttribute,
                    codepage
                });
            }
            base.j();
            XVQ error = null;
            RaS[] columns = null;
            // The live result set takes precedence; the schema kept by SQLPrepare is used only
            // when no result set exists. With neither, no column is examined and the call succeeds
            // with nothing written.
            if (this.resultSet != null)
            {
                columns = this.resultSet.JV();
            }
            else if (this.preparedSchema != null)
            {
                columns = this.preparedSchema.m();
            }
            if (columns != null)
            {
                // Column numbers are 1-based; 0 or a number past the last column fails with XVS.BE
                // under ODBC 3 and XVS.Bu otherwise.
                if ((int)columnNumber > 0 && (int)columnNumber <= columns.Length)
                {
                    // The record is filled fresh by FillColumnDescriptor, so the statement's
                    // implementation row descriptor is neither read nor changed, except for
                    // identifiers 0 and 1001, which read its x() count.
                    XVg record = new XVg(null, (int)columnNumber - 1);
                    this.FillColumnDescriptor(record, columns[(int)columnNumber - 1]);
                    long? numericValue = default(long?);
                    string text = null;
                    if (record != null)
                    {
                        // Paired identifiers such as 1 and 1011, 3 and 1003, 4 and 1005, 5 and
                        // 1006, 7 and 1008 read the same field; an unknown identifier returns
                        // XVS.S before anything is written.
                        switch (fieldIdentifier)
                        {
                            case 11:
                                numericValue = new long?((long)record.p);
                                break;
                            case 22:
                                text = record.y;
                                break;
                            case 23:
                                text = record.gnc;
                                break;
                            case 12:
                                numericValue = new long?((long)record.gnd);
                                break;
                            case 17:
                                text = record.I;
                                break;
                            case 2:
                                numericValue = new long?((long)record.gne);
                                break;
                            case 0:
                            case 1001:
                                numericValue = new long?((long)this.implRowDesc.x());
                                break;
                            case 6:
                                numericValue = new long?(record.a);
                                break;
                            case 9:
                                numericValue = new long?((long)record.h);
                                break;
                            case 18:
                                text = record.gnj;
                                break;
                            case 3:
                            case 1003:
                                numericValue = new long?(record.gnk);
                                break;
                            case 27:
                                text = record.gnl;
                                break;
                            case 28:
                                text = record.W;
                                break;
                            case 29:
                                text = record.gnm;
                                break;
                            case 1:
                            case 1011:
                                text = record.gnn;
                                break;
                            case 7:
                            case 1008:
                                numericValue = new long?((long)record.gno);
                                break;
                            case 32:
                            {
                                // Identifier 32 can have no value; then neither output is written
                                // and the call succeeds.
                                int? unsignedValue = record.i();
                                numericValue = unsignedValue.HasValue ? new long?((long)unsignedValue.GetValueOrDefault()) : default(long?);
                                break;
                            }
                            case 1013:
                                numericValue = new long?(record.O);
                                break;
                            case 4:
                            case 1005:
                                numericValue = new long?((long)record.t());
                                break;
                            case 5:
                            case 1006:
                                numericValue = new long?((long)record.gnr);
                                break;
                            case 16:
                                text = record.x;
                                break;
                            case 13:
                                numericValue = new long?((long)record.S);
                                break;
                            case 15:
                                text = record.n;
                                break;
                            case 1002:
                                numericValue = new long?((long)record.A);
                                break;
                            case 14:
                                text = record.gns;
                                break;
                            case 1012:
                                numericValue = new long?((long)record.gnt);
                                break;
                            case 8:
                                numericValue = new long?((long)record.R(record.gnv, (short)0));
                                break;
                            case 10:
                                numericValue = new long?((long)record.gnu);
                                break;
                            case 35:
                                numericValue = new long?((long)record.X);
                                break;
                            default:
                                return this.L(XVS.S);
                        }
                    }
                    // A number is written only when numericAttribute is given; its length goes to
                    // stringLength as 8 in a 64-bit process and 4 in a 32-bit one.
                    if (numericValue.HasValue && numericAttribute != IntPtr.Zero)
                    {
                        if (this.QQX() != null)
                        {
                            this.QQX().m(XVM.q, null, "Value: {0}", new object[]
                            {
                                numericValue.Value
                            });
                        }
                        error = XVY.Jq(numericValue.Value, numericAttribute, 0);
                        if (error == null && stringLength != IntPtr.Zero)
                        {
                            XVY.C((IntPtr.Size == 8) ? (short)8 : (short)4, stringLength);
                        }
                    }
                    else if (text != null)
                    {
                        if (this.QQX() != null)
                        {
                            this.QQX().m(XVM.q, null, "Value: {0}", new object[]
                            {
                                text
                            });
                        }
                        // Strings are copied into characterAttribute within bufferLength with the
                        // call's codepage; a truncation result is passed through XVS.zO before
                        // returning.
                        error = XVY.V(text, characterAttribute, (int)bufferLength, stringLength, typeof(short), true, codepage);
                        if (error == XVS.Bq)
                        {
                            return this.L(XVS.zO(XVS.Bq));
                        }
                    }
                }
                else
                {
                    return this.L((this.odbcVersion == 3) ? XVS.BE : XVS.Bu);
                }
            }
            return this.L(error);
        }
        /// <summary>
        /// Older entry point; after its own trace it passes every argument unchanged to
        /// SQLColAttribute (I), so the two calls give the same results.
        /// </summary>
        public int k(ushort n, ushort p, IntPtr y, short z, IntPtr af, IntPtr ar, int @as)
        {
            if (this.QQX() != null)
            {
                this.QQX().m(XVM.G, "SQLColAttributes", "icol: {0}, fDescType: {1}, rgbDesc: {2}, cbDescMax: {3}, pcbDesc: {4}, pfDesc: {5}, codepage: {6}", new object[]
                {
                    n,
                    p,
                    y,
                    z,
                    af,
                    ar,
                    @as
                });
            }
            return this.I(n, p, y, z, af, ar, @as);
        }
        /// <summary>
        /// Builds the SQLColumns result: converts up to four name patterns, lists matching tables
        /// when no table name is given, then queries sys_tablecolumns per table and adds each
        /// column through the XDQ builder.
        /// </summary>
        public int a(IntPtr catalogName, short catalogLength, IntPtr schemaName, short schemaLength, IntPtr tableName, short tableLength, IntPtr columnName, short columnLength, int codepage)
        {
            if (this.QQX() != null)
            {
                this.QQX().s(XVM.G, "SQLColumns", "catalogName: {0}, nameLength1: {1}, schemaName: {2}, nameLength2: {3}, tableName: {4}, nameLength3: {5}, columnName: {6}, nameLength4: {7}, codepage: {8}", new object[]
                {
                    catalogName,
                    catalogLength,
                    schemaName,
                    schemaLength,
                    tableName,
                    tableLength,
                    columnName,
                    columnLength,
                    codepage
                });
            }
            base.j();
            XVQ error = null;
            this.ResetStatement();
            string catalog = null;
            string schema = null;
            string table = null;
            string column = null;
            // Each name is read only when its pointer is non-null and is passed through XVY.h
            // afterwards; the first conversion error ends the call before any query runs.
            if (catalogName != IntPtr.Zero && (error = XVY.q(catalogName, (int)catalogLength, out catalog, codepage)) != null)
            {
                return this.L(error);
            }
            catalog = XVY.h(catalog);
            if (schemaName != IntPtr.Zero && (error = XVY.q(schemaName, (int)schemaLength, out schema, codepage)) != null)
            {
                return this.L(error);
            }
            schema = XVY.h(schema);
            if (tableName != IntPtr.Zero && (error = XVY.q(tableName, (int)tableLength, out table, codepage)) != null)
            {
                return this.L(error);
            }
            table = XVY.h(table);
            if (columnName != IntPtr.Zero && (error = XVY.q(columnName, (int)columnLength, out column, codepage)) != null)
            {
                return this.L(error);
            }
            column = XVY.h(column);
            if (this.QQX() != null)
            {
                this.QQX().m(XVM.q, null, "Memory Dump(catalogName): {0}", catalogName, catalogLength, codepage);
            }
            if (this.QQX() != null)
            {
                this.QQX().m(XVM.q, null, "Memory Dump(schemaName): {0}", schemaName, schemaLength, codepage);
            }
            if (this.QQX() != null)
            {
                this.QQX().m(XVM.q, null, "Memory Dump(tableName): {0}", tableName, tableLength, codepage);
            }
            if (this.QQX() != null)
            {
                this.QQX().m(XVM.q, null, "Memory Dump(columnName): {0}", columnName, columnLength, codepage);
            }
            if (this.QQX() != null)
            {
                this.QQX().m(XVM.q, null, "CatalogName: {0} , SchemaName: {1} , TableName: {2} , ColumnName: {3}", new object[]
                {
                    catalog,
                    schema,
                    table,
                    column
                });
            }
            // When catalog is null and schema equals F.aae, ApplyDefaultCatalog replaces both with
            // the connection's v() and a() values.
            this.ApplyDefaultCatalog(ref catalog, ref schema);
            if (this.connection == null)
            {
                error = XVS.x;
            }
            else
            {
                XDQ builder = new XDQ(this.Y().B(), this.odbcVersion, this.metadataId);
                builder.C(this.Y().x());
                builder.QQz();
                try
                {
                    // Bit 1 of the na() and nv() masks decides whether catalog and schema names
                    // are used; when a bit is clear that filter is set to null.
                    bool useCatalog = (this.Y().na() & 1) > 0;
                    bool useSchema = (this.Y().nv() & 1) > 0;
                    // The SupportNativeDataType connection option is passed to the builder along
                    // with the catalog and schema flags.
                    bool supportNativeDataType = this.Y().x().pQ("SupportNativeDataType", false);
                    int maxColumnNameLength = this.Y().nL();
                    if (!useCatalog)
                    {
                        catalog = null;
                    }
                    if (!useSchema)
                    {
                        schema = null;
                    }
                    nVQ<string> tableNames = new nVQ<string>();
                    // With no table name, GetTables runs with an empty table pattern and no type
                    // filter, and column 2 of each returned row becomes one table name to scan.
                    if (string.IsNullOrEmpty(table))
                    {
                        Hc tables = this.GetTables(catalog, schema, string.Empty, null);
                        while (tables.JO())
                        {
                            tableNames.Add(tables.JD(2));
                        }
                    }
                    else
                    {
                        tableNames.Add(table);
                    }
                    // Each table gets its own sys_tablecolumns query with the same column pattern;
                    // the iD map resolves result columns by name such as ColumnName.
                    for (int i = 0; i < tableNames.L(); i++)
                    {
                        Hc columns = this.GetColumns(catalog, schema, tableNames.U(i), column);
                        iD map = new iD(columns.JV());
                        XVU typeInfo = new XVU();
                        while (columns.JO())
                        {
                            string name = (string)columns.JD(map.U("ColumnName", null));
                            // A positive nL() is a limit on column name length; longer names are
                            // traced as a warning and left out. With a limit of 30, a 31-character
                            // name is skipped.
                            if (maxColumnNameLength > 0 && name != null && name.Length > maxColumnNameLength)
                            {
                                string message = string.Format("SQLColumns The length of column name '{0}' is greater than {1}. Skipping column. Set SqlMaxColumnNameLen to a higher value to include the column.", name, maxColumnNameLength);
                                if (this.QQX() != null)
                                {
                                    this.QQX().m(XVM.D, "Warning", message);
                                }
                            }
                            else
                            {
                                builder.H(columns, catalog, schema, table, useCatalog, useSchema, supportNativeDataType, map, typeInfo);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An exception during the scan becomes XVS.B, but the rows added before it are
                    // still published as the result below.
                    if (this.QQX() != null)
                    {
                        this.QQX().m(XVM.D, null, "GetColumns is failed. Error:{0}.", new object[]
                        {
                            ex.Message
                        });
                    }
                    error = XVS.B;
                }
                // The result set is replaced even after an error, and DescribeColumns refills the
                // implementation row descriptor for it.
                this.resultSet = builder.U(this.Y().x());
                this.DescribeColumns(this.resultSet.JV());
            }
            return this.L(error);
        }
        /// <summary>
        /// Describes one result column, either from the implementation row record of the live
        /// result set or from a temporary record built from the prepared schema.
        /// </summary>
        public int D(ushort columnNumber, IntPtr columnName, short bufferLength, IntPtr nameLength, IntPtr dataType, IntPtr columnSize, IntPtr decimalDigits, IntPtr nullable, int codepage)
        {
            if (this.QQX() != null)
            {
                this.QQX().s(XVM.G, "SQLDescribeCol", "columnNumber: {0}, columnName: {1}, bufferLength: {2}, nameLength: {3}, dataType: {4}, columnSize: {5}, decimalDigits: {6}, nullable: {7}, codepage: {8}", new object[]
                {
                    columnNumber,
                    columnName,
                    bufferLength,
                    nameLength,
                    dataType,
                    columnSize,
                    decimalDigits,
                    nullable,
                    codepage
                });
            }
            base.j();
            XVQ error = null;
            XVg record = null;
            // With neither a result set nor a prepared schema the call fails with XVS.Bn.
            if (this.resultSet == null && this.preparedSchema == null)
            {
                error = XVS.Bn;
            }
            else
            {
                // For a live result set the existing record is used, so its values are those
                // DescribeColumns stored, not a fresh mapping.
                if (this.resultSet != null)
                {
                    record = this.implRowDesc.R((int)columnNumber, false);
                }
                else if (this.preparedSchema != null)
                {
                    RaS[] columns = this.preparedSchema.m();
                    RaS column = (columns != null && (int)columnNumber > 0 && (int)columnNumber <= columns.Length) ? columns[(int)columnNumber - 1] : null;
                    if (column != null)
                    {
                        record = new XVg(null, (int)columnNumber);
                        this.FillColumnDescriptor(record, column);
                    }
                }
                if (record != null)
                {
                    XVQ truncation = null;
                    string name = record.gnn;
                    // fullLength is the untruncated name length and is written to nameLength even
                    // when the copied name is cut short.
                    int fullLength = record.gnn == null ? 0 : record.gnn.Length;
                    if (columnName != IntPtr.Zero)
                    {
                        int length;
                        // A non-null result from v, or XVS.Bq from the copy, later turns the
                        // outcome into zO(Bq).
                        truncation = this.v(ref name, bufferLength, codepage, out length);
                        error = XVY.V(name, columnName, length, nameLength, typeof(short), false, codepage);
                    }
                    if (nameLength != IntPtr.Zero)
                    {
                        XVY.E((short)fullLength, nameLength, 0);
                    }
                    // Each remaining output is written only when its pointer is non-null; the
                    // first write error returns at once and skips the later outputs.
                    if (dataType != IntPtr.Zero && (error = XVY.C(record.A, dataType)) != null)
                    {
                        return this.L(error);
                    }
                    if (columnSize != IntPtr.Zero && (error = XVY.Jq((int)record.gnk, columnSize, 0)) != null)
                    {
                        return this.L(error);
                    }
                    if (decimalDigits != IntPtr.Zero && (error = XVY.C(record.gnr, decimalDigits)) != null)
                    {
                        return this.L(error);
                    }
                    if (nullable != IntPtr.Zero && (error = XVY.C(record.gno, nullable)) != null)
                    {
                        return this.L(error);
                    }
                    // The truncation check comes after all outputs are written, so the caller
                    // still receives type, size, digits and nullability with the shortened name.
                    if (error == XVS.Bq || truncation != null)
                    {
                        return this.L(XVS.zO(XVS.Bq));
                    }
                    // gkb is set in Initialize when the connection's gky is below XVM.D; the
                    // detail trace line is built only when gkb is false.
                    if (!this.gkb)
                    {
                        StringBuilder stringBuilder = new StringBuilder();
                        stringBuilder.Append(string.Format("columnName: {0}, ", record.gnn));
                        stringBuilder.Append(string.Format("dataType: {0}, ", record.A));
                        stringBuilder.Append(string.Format("columnSize: {0}, ", record.gnk));
                        stringBuilder.Append(string.Format("decimalDigits: {0}, ", record.gnr));
                        stringBuilder.Append(string.Format("nullable: {0}, ", record.gno));
                        if (this.QQX() != null)
                        {
                            this.QQX().m(XVM.q, null, stringBuilder.ToString());
                        }
                    }
                }
                else
                {
                    // A column number with no descriptor record gives XVS.BE.
                    error = XVS.BE;
                }
            }
            return this.L(error);
        }
        /// <summary>
        /// Describes one parameter from the prepared schema's m() entries; without a prepared
        /// schema the call fails with XVS.v.
        /// </summary>
        public int Y(ushort parameterNumber, IntPtr dataType, IntPtr parameterSize, IntPtr decimalDigits, IntPtr nullable)
        {
            if (this.QQX() != null)
            {
                this.QQX().T(XVM.G, "SQLDescribeParam", "ipar: {0}, pfSqlType: {1}, pcbParamDef: {2}, pibScale: {3}, pfNullable: {4}", new object[]
                {
                    parameterNumber,
                    dataType,
                    parameterSize,
                    decimalDigits,
                    nullable
                });
            }
            base.j();
            if (this.preparedSchema == null)
            {
                return this.L(XVS.v);
            }
            try
            {
                RaS parameter = null;
                RaS[] parameters = this.preparedSchema.m();
                if (parameters != null && parameters.Length > 0 && parameterNumber > 0 && (int)parameterNumber <= parameters.Length)
                {
                    parameter = parameters[(int)parameterNumber - 1];
                }
                if (this.QQX() != null)
                {
                    this.QQX().m(XVM.q, "Info", "columnName: {0}", new object[]
                    {
                        (parameter == null) ? null : parameter.w()
                    });
                }
                // Defaults used when the parameter is not found: type -8 for a Unicode codepage or
                // 1 otherwise, size 2000 and scale 0.
                short sqlType = ZenraRa.OdbcEncoding.IsUnicode(this.codepage) ? (short)(-8) : (short)1;
                int size = 2000;
                short scale = 0;
                if (parameter != null)
                {
                    sqlType = (short)XDz.f(parameter.f(), this.odbcVersion, ZenraRa.OdbcEncoding.IsUnicode(this.codepage), this.Y().B().t());
                    try
                    {
                        // Types -6, -5, 4 and 5 take size from v(); types 3, 7 and 8 also take
                        // scale from Y(); all others take size from d(). A conversion failure is
                        // traced and leaves size and scale at the values they held.
                        switch (sqlType)
                        {
                            case -6:
                            case -5:
                            case 4:
                            case 5:
                                size = Convert.ToInt32(parameter.v());
                                break;
                            case 3:
                            case 7:
                            case 8:
                                size = Convert.ToInt32(parameter.v());
                                scale = Convert.ToInt16(parameter.Y());
                                break;
                            default:
                                size = Convert.ToInt32(parameter.d());
                                break;
                        }
                    }
                    catch (Exception)
                    {
                        if (this.QQX() != null)
                        {
                            this.QQX().m(XVM.D, "Error", "NumericPrecision: {0}, NumericScale: {1}, ColumnSize: {2}", new object[]
                            {
                                parameter.v(),
                                parameter.Y(),
                                parameter.d()
                            });
                        }
                    }
                }
                if (this.QQX() != null)
                {
                    this.QQX().m(XVM.q, "Info", "sqlType: {0}, size: {1}, scale: {2}", new object[]
                    {
                        sqlType,
                        size,
                        scale
                    });
                }
                XVQ error = null;
                // Outputs are written in order; the first failing write returns its error and the
                // later outputs are left unwritten.
                if ((error = XVY.E(sqlType, dataType, 0)) != null || (error = XVY.Jq(size, parameterSize, 0)) != null || (error = XVY.E(scale, decimalDigits, 0)) != null)
                {
                    return this.L(error);
                }
            }
            catch (Exception ex)
            {
                if (this.QQX() != null)
                {
                    this.QQX().m(XVM.D, "Error:", ex.Message);
                }
            }
            // Other exceptions inside the lookup are traced and the call still reports success.
            return base.L((XVQ)null);
        }
        /// <summary>
        /// Older block fetch: the caller's row-count and row-status pointers are passed to
        /// FetchRows.
        /// </summary>
        public unsafe int f(ushort fetchType, long rowNumber, IntPtr rowCount, IntPtr rowStatus)
        {
            if (this.QQX() != null)
            {
                this.QQX().m(XVM.G, "SQLExtendedFetch", "fFetchType: {0}, irow: {1}, pcrow: {2}, rgfRowStatus: {3}", new object[]
                {
                    fetchType,
                    rowNumber,
                    rowCount,
                    rowStatus
                });
            }
            base.j();
            // With cursorType 0 only fetch type 1 is accepted; any other type fails with XVS.O
            // before anything is fetched.
            if (this.cursorType == 0 && fetchType != 1)
            {
                return this.L(XVS.O);
            }
            return this.FetchRows((byte*)(void*)rowCount, (byte*)(void*)rowStatus);
        }
        /// <summary>
        /// Builds the SQLForeignKeys result from sys_foreignkeys; unless the
        /// enableforeignkeydetection connection option is true, no query runs and an empty result
        /// is published.
        /// </summary>
        public int Q(IntPtr pkCatalogName, short pkCatalogLength, IntPtr pkSchemaName, short pkSchemaLength, IntPtr pkTableName, short pkTableLength, IntPtr fkCatalogName, short fkCatalogLength, IntPtr fkSchemaName, short fkSchemaLength, IntPtr fkTableName, short fkTableLength, int codepage)
        {
            if (this.QQX() != null)
            {
                this.QQX().f(XVM.G, "SQLForeignKeys", "szPkCatalogName: {0}, cbPkCatalogName: {1}, szPkSchemaName: {2}, cbPkSchemaName: {3}, szPkTableName: {4}, cbPkTableName: {5}, szFkCatalogName: {6}, cbFkCatalogName: {7}, szFkSchemaName: {8}, cbFkSchemaName: {9}, szFkTableName: {10}, cbFkTableName: {11}, codepage{12}", new object[]
                {
                    pkCatalogName,
                    pkCatalogLength,
                    pkSchemaName,
                    pkSchemaLength,
                    pkTableName,
                    pkTableLength,
                    fkCatalogName,
                    fkCatalogLength,
                    fkSchemaName,
                    fkSchemaLength,
                    fkTableName,
                    fkTableLength,
                    codepage
                });
            }
            base.j();
            XVQ error = null;
            this.ResetStatement();
            string pkCatalog = null;
            string fkCatalog = null;
            string pkSchema = null;
            string fkSchema = null;
            string pkTable = null;
            string fkTable = null;
            // Each name is read only when its pointer is non-null; the first conversion error ends
            // the call.
            if (pkCatalogName != IntPtr.Zero && (error = XVY.q(pkCatalogName, (int)pkCatalogLength, out pkCatalog, codepage)) != null)
            {
                return this.L(error);
            }
            if (fkCatalogName != IntPtr.Zero && (error = XVY.q(fkCatalogName, (int)fkCatalogLength, out fkCatalog, codepage)) != null)
            {
                return this.L(error);
            }
            if (pkSchemaName != IntPtr.Zero && (error = XVY.q(pkSchemaName, (int)pkSchemaLength, out pkSchema, codepage)) != null)
            {
                return this.L(error);
            }
            if (fkSchemaName != IntPtr.Zero && (error = XVY.q(fkSchemaName, (int)fkSchemaLength, out fkSchema, codepage)) != null)
            {
                return this.L(error);
            }
            if (pkTableName != IntPtr.Zero && (error = XVY.q(pkTableName, (int)pkTableLength, out pkTable, codepage)) != null)
            {
                return this.L(error);
            }
            if (fkTableName != IntPtr.Zero && (error = XVY.q(fkTableName, (int)fkTableLength, out fkTable, codepage)) != null)
            {
                return this.L(error);
            }
            if (this.QQX() != null)
            {
                this.QQX().m(XVM.q, null, "szPkCatalogName: {0}", pkCatalogName, pkCatalogLength, codepage);
            }
            if (this.QQX() != null)
            {
                this.QQX().m(XVM.q, null, "szPkSchemaName: {0}", pkSchemaName, pkSchemaLength, codepage);
            }
            if (this.QQX() != null)
            {
                this.QQX().m(XVM.q, null, "szPkTableName: {0}", pkTableName, pkTableLength, codepage);
            }
            if (this.QQX() != null)
            {
                this.QQX().m(XVM.q, null, "szFkCatalogName: {0}", fkCatalogName, fkCatalogLength, codepage);
            }
            if (this.QQX() != null)
            {
                this.QQX().m(XVM.q, null, "szFkSchemaName: {0}", fkSchemaName, fkSchemaLength, codepage);
            }
            if (this.QQX() != null)
            {
                this.QQX().m(XVM.q, null, "szFkTableName: {0}", fkTableName, fkTableLength, codepage);
            }
            if (this.QQX() != null)
            {
                this.QQX().I(XVM.q, null, "PkCatalogName: {0}, PkSchemaName: {1}, PkTableName: {2}, FkCatalogName: {3}, FkSchemaName: {4}, FkTableName: {5}", new object[]
                {
                    pkCatalog,
                    pkSchema,
                    pkTable,
                    fkCatalog,
                    fkSchema,
                    fkTable
                });
            }
            // When Y().i() is false the call fails with XVS.BR after the names were converted and
            // traced.
            if (!this.Y().i())
            {
                return this.L(XVS.BR);
            }
            // When catalogs or schemas are not in use (bit 1 of na() or nv()), both the primary
            // and foreign catalog or schema filters are dropped.
            bool useCatalog = (this.Y().na() & 1) > 0;
            bool useSchema = (this.Y().nv() & 1) > 0;
            if (!useCatalog)
            {
                pkCatalog = null;
                fkCatalog = null;
            }
            if (!useSchema)
            {
                pkSchema = null;
                fkSchema = null;
            }
            XDU builder = new XDU();
            builder.C(this.Y().x());
            builder.QQz();
            Hc rows = null;
            bool filterByPrimaryTable = false;
            if (this.Y().x().pQ("enableforeignkeydetection", false))
            {
                // Sc.Cu false for both table names: the foreign-key table's imported keys
                // (direction 1) are read and later filtered to those that reference the primary
                // table. Only the primary table: its exported keys (direction 2). Only the
                // foreign-key table: its imported keys.
                if (!Sc.Cu(fkTable) && !Sc.Cu(pkTable))
                {
                    try
                    {
                        filterByPrimaryTable = true;
                        rows = this.GetForeignKeys(fkCatalog, fkSchema, fkTable, 1);
                    }
                    catch (Exception ex)
                    {
                        return this.L(XVS.B.N(ex.Message));
                    }
                }
                else if (!Sc.Cu(pkTable))
                {
                    try
                    {
                        rows = this.GetForeignKeys(pkCatalog, pkSchema, pkTable, 2);
                    }
                    catch (Exception ex)
                    {
                        return this.L(XVS.B.N(ex.Message));
                    }
                }
                else if (!Sc.Cu(fkTable))
                {
                    try
                    {
                        rows = this.GetForeignKeys(fkCatalog, fkSchema, fkTable, 1);
                    }
                    catch (Exception ex)
                    {
                        return this.L(XVS.B.N(ex.Message));
                    }
                }
            }
            // Query exceptions return XVS.B with the message at once; rows is null only when
            // detection is off or no table name passed the checks.
            if (rows != null)
            {
                while (rows.JO())
                {
                    string rowCatalog = (string)rows.QX(0, 16);
                    string rowSchema = (string)rows.QX(1, 16);
                    string rowTable = (string)rows.QX(2, 16);
                    string rowColumn = (string)rows.QX(3, 16);
                    string primaryKeyName = (string)rows.QX(4, 16);
                    string foreignKeyName = (string)rows.QX(5, 16);
                    string referencedCatalog = (string)rows.QX(6, 16);
                    string referencedSchema = (string)rows.QX(7, 16);
                    string referencedTable = (string)rows.QX(8, 16);
                    string referencedColumn = (string)rows.QX(9, 16);
                    short keySeq = (short)rows.QX(10, 10);
                    short? updateRule = null;
                    short? deleteRule = null;
                    short? deferrability = null;
                    if (filterByPrimaryTable)
                    {
                        // Referenced schema and catalog are compared only when in use and when the
                        // given value is not empty under Sc.Cu; a null pkSchema accepts any
                        // referenced schema.
                        bool matches = Sc.Cf(referencedTable, pkTable)
                            && (!useSchema || Sc.Cu(pkSchema) || Sc.Cf(referencedSchema, pkSchema))
                            && (!useCatalog || Sc.Cu(pkCatalog) || Sc.Cf(referencedCatalog, pkCatalog));
                        if (!matches)
                        {
                            continue;
                        }
                    }
                    // Output order puts the referenced side first, then the referencing side, then
                    // the key sequence; update rule, delete rule and deferrability are always
                    // null.
                    nVt nvt = new nVt();
                    nvt.Add(referencedCatalog);
                    nvt.Add(referencedSchema);
                    nvt.Add(referencedTable);
                    nvt.Add(referencedColumn);
                    nvt.Add(rowCatalog);
                    nvt.Add(rowSchema);
                    nvt.Add(rowTable);
                    nvt.Add(rowColumn);
                    nvt.Add(keySeq);
                    nvt.Add(updateRule);
                    nvt.Add(deleteRule);
                    nvt.Add(foreignKeyName);
                    nvt.Add(primaryKeyName);
                    nvt.Add(deferrability);
                    builder.a(nvt);
                }
            }
            // DescribeColumns refills the implementation row descriptor for the new result.
            this.resultSet = builder.U(this.Y().x());
            this.DescribeColumns(this.resultSet.JV());
            return this.L(error);
        }
        /// <summary>
        /// Frees the statement through QQc, which closes the result set, calls d() on the row
        /// updater and passes null to ll on both row descriptors before the base cleanup.
        /// </summary>
        public int L()
        {
            if (this.QQX() != null)
            {
                this.QQX().m(XVM.G, "SQLFreeHandle", "handleType: SQL_HANDLE_STMT(3)");
            }
            return this.QQc();
        }
        public int w(ushort option)
        {
            if (this.QQX() != null)
            {
                this.QQX().m(XVM.G, "SQLFreeStmt", "option: {0}", new object[]
                {
                    option
                });
            }
            base.j();
            XVQ error = null;
            // Option 0 resets the statement, 1 frees it like SQLFreeHandle, 2 calls Z on the
            // application row descriptor, 3 succeeds with no change, and any other option gives
            // XVS.R.
            switch (option)
            {
                case 0:
                    this.ResetStatement();
                    break;
                case 1:
                    return this.QQc();
                case 2:
                    this.appRowDesc.Z();
                    break;
                case 3:
                    break;
                default:
                    error = XVS.R;
                    break;
            }
            return this.L(error);
        }
        /// <summary>
        /// Plain fetch passes no caller pointers; FetchRows still writes the row-status and
        /// rows-processed pointers held in the implementation row descriptor when they are set.
        /// </summary>
        public unsafe int w()
        {
            if (this.QQX() != null)
            {
                this.QQX().m(XVM.G, "SQLFetch", "");
            }
            base.j();
            return this.FetchRows(null, null);
        }
        /// <summary>
        /// fetchOffset is not read, so every accepted call fetches the next rowset the same way
        /// SQLFetch does.
        /// </summary>
        public unsafe int E(short fetchOrientation, long fetchOffset)
        {
            if (this.QQX() != null)
            {
                this.QQX().m(XVM.G, "SQLFetchScroll", "fetchOrientation: {0}, fetchOffset: {1}", new object[]
                {
                    fetchOrientation,
                    fetchOffset
                });
            }
            base.j();
            // With cursorType 0, orientations other than 1 fail with XVS.O.
            if (this.cursorType == 0 && fetchOrientation != 1)
            {
                return this.L(XVS.O);
            }
            return this.FetchRows(null, null);
        }
        public int x(IntPtr cursorNameBuffer, short bufferLength, IntPtr nameLength, int codepage)
        {
            if (this.QQX() != null)
            {
                this.QQX().m(XVM.G, "SQLGetCursorName", "cursorName: {0}, bufferLength: {1}, nameLength: {2}, codepage: {3}", new object[]
                {
                    cursorNameBuffer,
                    bufferLength,
                    nameLength,
                    codepage
                });
            }
            base.j();
            XVQ error = null;
            // A name is made on first request from the connection's s() and kept, so later calls
            // return the same name until SQLSetCursorName replaces it.
            if (string.IsNullOrEmpty(this.cursorName))
            {
                this.cursorName = this.Y().s();
            }
            string text = this.cursorName;
            // length is the full name length, written to nameLength even when v shortens the
            // copied text.
            int length = this.cursorName.Length;
            int writtenLength;
            XVQ truncation = this.v(ref text, bufferLength, codepage, out writtenLength);
            if (this.QQX() != null)
            {
                this.QQX().m(XVM.G, null, "cursorName: {0}", new object[]
                {
                    this.cursorName
                });
            }
            error = XVY.V(text, cursorNameBuffer, writtenLength, nameLength, typeof(short), false, codepage);
            if (nameLength != IntPtr.Zero)
            {
                XVY.E((short)length, nameLength, 0);
            }
            // Either a copy result of XVS.Bq or a non-null result from v turns the outcome into
            // zO(Bq).
            if (error == XVS.Bq || truncation != null)
            {
                return this.L(XVS.zO(XVS.Bq));
            }
            return this.L(error);
        }
        /// <summary>
        /// Returns one column of the current row, possibly in pieces over several calls. The
        /// column's XDH state keeps bytes in M and a read offset in A between calls;
        /// ResetColumnStates clears both at the next fetch.
        /// </summary>
        public unsafe int F(ushort columnNumber, short targetType, IntPtr targetValue, long bufferLength, IntPtr lengthOrIndicator, int codepage)
        {
            StringBuilder stringBuilder;
            // The trace builder exists only when gkb is false; every later trace step checks it
            // for null.
            if (this.gkb)
            {
                stringBuilder = null;
            }
            else
            {
                stringBuilder = new StringBuilder();
                if (this.QQX() != null)
                {
                    this.QQX().I(XVM.G, "SQLGetData", "columnNumber: {0}, targetType: {1}, targetValue: {2}, bufferLength: {3}, strLen_or_Ind: {4}, codepage: {5}", new object[]
                    {
                        columnNumber,
                        targetType,
                        targetValue,
                        bufferLength,
                        lengthOrIndicator,
                        codepage
                    });
                }
            }
            base.j();
            if (columnNumber <= 0)
            {
                return this.L(XVS.BE);
            }
            if (this.resultSet == null)
            {
                return this.L(XVS.BD);
            }
            XDH state = ((XVa)this).r((int)columnNumber);
            if (state == null)
            {
                return this.L(XVS.BE);
            }
            // 99 takes the column's default C type held in its XDH state (gpn), which XVa.r
            // derived from the implementation record.
            if (targetType == 99)
            {
                targetType = state.gpn;
            }
            // The shared converter is prepared for a single value: the trace builder is set, and i
            // and E are both given 0, replacing the bind offset and bind type FetchRows passes
            // through the same calls.
            XVV valueConverter = this.GetConverter(this.odbcVersion, this.maxLength, this.culture);
            valueConverter.w(stringBuilder);
            valueConverter.i(0UL);
            valueConverter.E(0UL);
            XVQ error = null;
            byte* buffer = (byte*)(void*)targetValue;
            int written = 0;
            int totalLength = 0;
            // First call for this column: the converter reads from the result set. If state.M is
            // still null afterwards it becomes XDH.J and the total length is what was written;
            // otherwise A restarts at 0 and the total is the bytes written plus state.M.Length.
            if (state.M == null)
            {
                written = valueConverter.M(this.resultSet, state, targetType, 0, buffer, bufferLength, this.appRowDesc.R((int)columnNumber, false), this.implRowDesc.R((int)columnNumber, false));
                if (state.M == null)
                {
                    state.M = XDH.J;
                    totalLength = written;
                }
                else
                {
                    state.A = 0;
                    totalLength = written + state.M.Length;
                }
            }
            else if (state.w())
            {
                totalLength = state.M.Length - state.A;
                fixed (byte* remaining = state.M)
                {
                    written = valueConverter.a(remaining + state.A, totalLength, (int)targetType, buffer, bufferLength);
                    state.A += written;
                }
            }
            else
            {
                state.M = XDH.J;
                error = XVS.BO;
            }
            // A written count equal to XVV.A means conversion failed; the error comes from the
            // converter's QQM.
            if (error == null && written == XVV.A)
            {
                error = valueConverter.QQM();
                if (stringBuilder != null)
                {
                    stringBuilder.Append("Internal Error:").Append(error.C());
                }
            }
            if (error == null)
            {
                // Without a length/indicator pointer, a written count of -1 gives XVS.BW; with a
                // pointer, totalLength is written there, and a write fault becomes XVS.u with its
                // own message.
                if (lengthOrIndicator == IntPtr.Zero)
                {
                    if (written == -1)
                    {
                        error = XVS.BW;
                    }
                }
                else
                {
                    try
                    {
                        XVY.JU(totalLength, (byte*)(void*)lengthOrIndicator, 0);
                    }
                    catch
                    {
                        error = XVS.u.N("The memory of strLen_or_Ind can't be written");
                    }
                }
            }
            // While state.w() is true after a successful piece, the outcome becomes zO(Bq) and the
            // trace records 01004 with the column number.
            if (error == null && state.w())
            {
                error = XVS.zO(XVS.Bq);
                if (stringBuilder != null)
                {
                    stringBuilder.Append(string.Format("Continue: 01004, columnNumber: {0}, ", columnNumber));
                }
            }
            // The trace dumps the target buffer and the indicator memory after the write, so it
            // shows what the caller receives.
            if (stringBuilder != null)
            {
                stringBuilder.Append(string.Format("Memory(targetValue): {0}, ", Xbi.i(targetValue, (int)bufferLength)));
                stringBuilder.Append(string.Format("Memory(strLen_or_Ind): {0}, ", Xbi.i(lengthOrIndicator, IntPtr.Size)));
                if (this.QQX() != null)
                {
                    this.QQX().m(XVM.q, null, stringBuilder.ToString());
                }
            }
            return this.L(error);
        }
        /// <summary>
        /// Reads back one statement attribute. Descriptor handles and pointers are wrapped as
        /// Xbg.QQb values and integer fields as Xbg.QQa values, then copied into the caller's
        /// buffer.
        /// </summary>
        public int K(int attribute, IntPtr value, int bufferLength, IntPtr stringLength, int codepage)
        {
            if (this.QQX() != null)
            {
                this.QQX().T(XVM.G, "SQLGetStmtAttr", "attribute: {0}, value: {1}, bufferLength: {2}, stringLength: {3}, codepage: {4}", new object[]
                {
                    attribute,
                    value,
                    bufferLength,
                    stringLength,
                    codepage
                });
            }
            base.j();
            XVQ error = null;
            Xbc attributeValue = null;
            // Several fields read here are ones SQLSetStmtAttr always sets to a fixed value
            // whatever was passed, so those attributes return that value.
            switch (attribute)
            {
                case 10011:
                    attributeValue = new Xbc(attribute, Xbg.QQb, this.appParamDesc.G());
                    break;
                case 10010:
                    attributeValue = new Xbc(attribute, Xbg.QQb, this.appRowDesc.G());
                    break;
                case 4:
                    attributeValue = new Xbc(attribute, Xbg.QQa, this.asyncEnable);
                    break;
                case 7:
                    attributeValue = new Xbc(attribute, Xbg.QQa, this.concurrency);
                    break;
                case -1:
                    attributeValue = new Xbc(attribute, Xbg.QQa, this.cursorScrollable);
                    break;
                case -2:
                    attributeValue = new Xbc(attribute, Xbg.QQa, this.cursorSensitivity);
                    break;
                case 6:
                    attributeValue = new Xbc(attribute, Xbg.QQa, this.cursorType);
                    break;
                case 15:
                    attributeValue = new Xbc(attribute, Xbg.QQa, this.enableAutoIpd);
                    break;
                case 16:
                    attributeValue = new Xbc(attribute, Xbg.QQb, this.fetchBookmarkPtr);
                    break;
                case 10013:
                    attributeValue = new Xbc(attribute, Xbg.QQb, this.implParamDesc.G());
                    break;
                case 10012:
                    attributeValue = new Xbc(attribute, Xbg.QQb, this.implRowDesc.G());
                    break;
                case 8:
                    attributeValue = new Xbc(attribute, Xbg.QQa, this.keysetSize);
                    break;
                case 3:
                    attributeValue = new Xbc(attribute, Xbg.QQa, this.maxLength);
                    break;
                case 1:
                    attributeValue = new Xbc(attribute, Xbg.QQa, this.maxRows);
                    break;
                case 10014:
                    attributeValue = new Xbc(attribute, Xbg.QQa, this.metadataId);
                    break;
                case 2:
                    attributeValue = new Xbc(attribute, Xbg.QQa, this.noScan);
                    break;
                case 17:
                    attributeValue = new Xbc(attribute, Xbg.QQb, this.appParamDesc.B());
                    break;
                case 18:
                    attributeValue = new Xbc(attribute, Xbg.QQa, this.appParamDesc.j());
                    break;
                case 19:
                    attributeValue = new Xbc(attribute, Xbg.QQb, this.appParamDesc.R());
                    break;
                case 20:
                    attributeValue = new Xbc(attribute, Xbg.QQb, this.implParamDesc.R());
                    break;
                case 21:
                    attributeValue = new Xbc(attribute, Xbg.QQb, this.implParamDesc.s());
                    break;
                case 22:
                    attributeValue = new Xbc(attribute, Xbg.QQa, this.appParamDesc.t());
                    break;
                case 0:
                    attributeValue = new Xbc(attribute, Xbg.QQa, this.queryTimeout);
                    break;
                case 11:
                    attributeValue = new Xbc(attribute, Xbg.QQa, this.retrieveData);
                    break;
                case 27:
                    attributeValue = new Xbc(attribute, Xbg.QQa, this.appRowDesc.t());
                    break;
                case 23:
                    attributeValue = new Xbc(attribute, Xbg.QQb, this.appRowDesc.B());
                    break;
                case 5:
                    attributeValue = new Xbc(attribute, Xbg.QQa, this.appRowDesc.j());
                    break;
                case 14:
                    attributeValue = new Xbc(attribute, Xbg.QQa, this.rowNumber);
                    break;
                case 24:
                    attributeValue = new Xbc(attribute, Xbg.QQb, this.appRowDesc.R());
                    break;
                case 25:
                    attributeValue = new Xbc(attribute, Xbg.QQb, this.implRowDesc.R());
                    break;
                case 26:
                    attributeValue = new Xbc(attribute, Xbg.QQb, this.implRowDesc.s());
                    break;
                case 10:
                    attributeValue = new Xbc(attribute, Xbg.QQa, this.simulateCursor);
                    break;
                case 12:
                    attributeValue = new Xbc(attribute, Xbg.QQa, this.useBookmarks);
                    break;
                case 9:
                    attributeValue = new Xbc(attribute, Xbg.QQa, this.rowsetSize);
                    break;
                default:
                    error = XVS.R;
                    break;
            }
            int result;
            if (error != null)
            {
                result = this.L(error);
            }
            else
            {
                if (this.QQX() != null)
                {
                    this.QQX().m(XVM.q, null, "Value:{0}", new object[]
                    {
                        (attributeValue != null && attributeValue.m() != null) ? attributeValue.m().ToString() : "<NULL>"
                    });
                }
                // Every recognised attribute yields a wrapper, so this copy runs whenever error is
                // null.
                if (attributeValue != null)
                {
                    // bufferLength is cast to short first, keeping only its low 16 bits: 70000
                    // becomes 4464.
                    error = XVY.V(attributeValue, value, (int)((short)bufferLength), stringLength, typeof(int), codepage);
                }
                result = this.L(error);
            }
            return result;
        }
        /// <summary>
        /// Builds the type list for dataType. With native types loaded in Initialize
        /// (SupportNativeDataType) the builder receives them through U; otherwise it uses i.
        /// </summary>
        public int d(short dataType, int codepage)
        {
            if (this.QQX() != null)
            {
                this.QQX().m(XVM.G, "SQLGetTypeInfo", "dataType: {0}, codepage:{1}", new object[]
                {
                    dataType,
                    codepage
                });
            }
            base.j();
            this.ResetStatement();
            XDS builder = new XDS(this.connection.B());
            builder.C(this.Y().x());
            builder.QQz();
            // nativeTypes is null unless the SupportNativeDataType option was true when the
            // statement was created.
            if (this.nativeTypes == null || this.nativeTypes.Db() == null)
            {
                builder.i(dataType);
            }
            else
            {
                builder.U(dataType, this.nativeTypes.Db(), this.odbcVersion, this.Y().B());
            }
            this.resultSet = builder.U(this.Y().x());
            // The codepage is stored only after the result is built; the next ResetResults sets it
            // back to 0.
            this.codepage = codepage;
            this.DescribeColumns(this.resultSet.JV());
            return base.L((XVQ)null);
        }
        /// <summary>
        /// Always returns 100, traced as SQL_NO_DATA, and leaves the current result set open.
        /// </summary>
        public int j()
        {
            if (this.QQX() != null)
            {
                this.QQX().m(XVM.G, "SQLMoreResults", "");
            }
            base.j();
            if (this.QQX() != null)
            {
                this.QQX().m(XVM.q, null, "SQL_NO_DATA");
            }
            return 100;
        }
        /// <summary>
        /// Counts result columns from the live result set first, then the prepared schema, then
        /// statement.v().Sc(); with none of them the count is 0.
        /// </summary>
        public int U(IntPtr columnCount)
        {
            if (this.QQX() != null)
            {
                this.QQX().m(XVM.G, "SQLNumResultCols", "columnCount: {0}", new object[]
                {
                    columnCount
                });
            }
            base.j();
            XVQ error = null;
            int count = 0;
            if (this.resultSet != null)
            {
                RaS[] columns = this.resultSet.JV();
                count = (columns == null) ? 0 : columns.Length;
            }
            else if (this.preparedSchema != null && this.preparedSchema.m() != null)
            {
                count = this.preparedSchema.m().Length;
            }
            else if (this.statement != null && this.statement.v() != null)
            {
                count = this.statement.v().Sc().get_Count();
            }
            if (this.QQX() != null)
            {
                this.QQX().m(XVM.q, null, "columnCount: {0}", new object[]
                {
                    count
                });
            }
            // The count is written to columnCount as a short.
            error = XVY.C((short)count, columnCount);
            return this.L(error);
        }
        public int v(IntPtr parameterCount)
        {
            if (this.QQX() != null)
            {
                this.QQX().m(XVM.G, "SQLNumParams", "pcpar: {0}", new object[]
                {
                    parameterCount
                });
            }
            base.j();
            int count = 0;
            // Before the first prepare or execute statement is null, and the call fails with a
            // sequence error.
            if (this.statement != null && this.statement.t() != null)
            {
                // The count is the number of markers in statement.t().N(), the same list
                // ParseStatement and BuildParameters walk.
                count = this.statement.t().N().get_Count();
                if (this.QQX() != null)
                {
                    this.QQX().m(XVM.q, null, "pcpar: {0}", new object[]
                    {
                        count
                    });
                }
            }
            else
            {
                return this.L(XVS.c);
            }
            return this.L(XVY.m(count, parameterCount));
        }
        /// <summary>
        /// Steps the data-at-execution loop. With no parameter pending, execution starts; a result
        /// with code 99 means FindPendingParameter stopped it at a parameter and set
        /// pendingParameter and pendingRow.
        /// </summary>
        public int G(IntPtr value)
        {
            if (this.QQX() != null)
            {
                this.QQX().m(XVM.G, "SQLParamData", "value: {0}", new object[]
                {
                    value
                });
            }
            base.j();
            // Any negative pendingParameter, including the -(n)-100 form left by SQLPutData,
            // resets it to -1 and starts execution.
            if (this.pendingParameter < 0)
            {
                this.pendingParameter = -1;
                XVQ executeResult = this.Execute();
                if (executeResult == null)
                {
                    return this.L(executeResult);
                }
                // Success and errors other than code 99 end the loop and are returned as they are.
                if (executeResult.f() != 99)
                {
                    return this.L(executeResult);
                }
            }
            int parameterNumber = this.pendingParameter;
            XVQ error = null;
            XVg appRecord = this.appParamDesc.R(parameterNumber, true);
            XVg implRecord = this.implParamDesc.R(parameterNumber, true);
            // If the pending parameter still has no collected bytes (gnb null), the value stored
            // at its bound data pointer is written to value, and XVS.Bz is returned so the caller
            // sends data with SQLPutData.
            if (appRecord.Y(this.pendingRow) && implRecord.gnb == null)
            {
                if (appRecord.gng != IntPtr.Zero)
                {
                    error = XVY.Jm(appRecord.gng, value, 0);
                }
                if (error == null)
                {
                    error = XVS.Bz;
                }
                return this.L(error);
            }
            // Once data was put, execution is tried again; it either finishes or stops at the next
            // parameter that needs data.
            return this.L(this.Execute());
        }
        /// <summary>
        /// Parses the text into `statement` and captures its column schema in preparedSchema for
        /// later describe calls, without running a normal execution.
        /// </summary>
        public int w(IntPtr statementText, int textLength, int codepage)
        {
            if (this.QQX() != null)
            {
                this.QQX().m(XVM.G, "SQLPrepare", "statementText: {0}, textLength: {1}, codepage: {2}", new object[]
                {
                    statementText,
                    textLength,
                    codepage
                });
            }
            base.j();
            this.ResetStatement();
            string text = null;
            XVQ error = null;
            if ((error = XVY.q(statementText, textLength, out text, codepage)) != null)
            {
                return this.L(error);
            }
            if (this.QQX() != null)
            {
                this.QQX().m(XVM.q, "SQLPrepare", "statementText: {0}", new object[]
                {
                    text
                });
            }
            // Schema capture runs only when parsing gave no error.
            error = this.ParseStatement(text, codepage);
            if (error == null)
            {
                try
                {
                    // PrepareSchema may also keep a prepared command in preparedCommand for
                    // SQLExecute to use.
                    this.preparedSchema = this.PrepareSchema(this.statement);
                }
                catch (Exception ex)
                {
                    this.preparedSchema = null;
                    error = XVS.Bx.N(ex.Message);
                    // Exceptions other than tg get a new XVQ built from XVS.Bx's code and state
                    // with the raw message, or Bx's own message when the exception has none.
                    if (!(ex is tg))
                    {
                        error = new XVQ(XVS.Bx.f(), XVS.Bx.x(), (ex.Message == null) ? XVS.Bx.C() : ex.Message);
                    }
                }
            }
            return this.L(error);
        }
        /// <summary>
        /// Builds the SQLPrimaryKeys result from sys_primarykeys through the XDX builder.
        /// </summary>
        public int E(IntPtr catalogName, short catalogLength, IntPtr schemaName, short schemaLength, IntPtr tableName, short tableLength, int codepage)
        {
            if (this.QQX() != null)
            {
                this.QQX().m(XVM.G, "SQLPrimaryKeys", "szCatalogName: {0}, cbCatalogName: {1}, szSchemaName: {2}, cbSchemaName: {3}, szTableName: {4}, cbTableName: {5}, codepage: {6}", new object[]
                {
                    catalogName,
                    catalogLength,
                    schemaName,
                    schemaLength,
                    tableName,
                    tableLength,
                    codepage
                });
            }
            base.j();
            this.ResetStatement();
            string catalog = null;
            string schema = null;
            string table = null;
            XVQ error = null;
            // Names are read in order, each only when its pointer is non-null; the first
            // conversion error stops the rest.
            if ((catalogName != IntPtr.Zero && (error = XVY.q(catalogName, (int)catalogLength, out catalog, codepage)) != null) || (schemaName != IntPtr.Zero && (error = XVY.q(schemaName, (int)schemaLength, out schema, codepage)) != null) || (tableName != IntPtr.Zero && (error = XVY.q(tableName, (int)tableLength, out table, codepage)) != null))
            {
                return this.L(error);
            }
            // When Y().i() is false the call fails with XVS.BR before any query.
            if (!this.Y().i())
            {
                return this.L(XVS.BR);
            }
            if (this.QQX() != null)
            {
                this.QQX().m(XVM.q, null, "szCatalogName: {0}", catalogName, catalogLength, codepage);
            }
            if (this.QQX() != null)
            {
                this.QQX().m(XVM.q, null, "szSchemaName: {0}", schemaName, schemaLength, codepage);
            }
            if (this.QQX() != null)
            {
                this.QQX().m(XVM.q, null, "szTableName: {0}", tableName, tableLength, codepage);
            }
            if (this.QQX() != null)
            {
                this.QQX().m(XVM.q, null, "CatalogName: {0}, SchemaName: {1}, TableName: {2}", new object[]
                {
                    catalog,
                    schema,
                    table
                });
            }
            XDX builder = new XDX();
            builder.C(this.Y().x());
            builder.QQz();
            bool useCatalog = (this.Y().na() & 1) > 0;
            bool useSchema = (this.Y().nv() & 1) > 0;
            if (!useCatalog)
            {
                catalog = null;
            }
            if (!useSchema)
            {
                schema = null;
            }
            Hc keys;
            try
            {
                // Unlike the table and index queries, GetPrimaryKeys compares names with Equal,
                // not Like. A query exception returns XVS.B carrying Sc.jH's text.
                keys = this.GetPrimaryKeys(catalog, schema, table);
            }
            catch (Exception ex)
            {
                return this.L(XVS.B.N(Sc.jH(ex)));
            }
            while (keys.JO())
            {
                string keyCatalog = (string)keys.QX(0, 16);
                string keySchema = (string)keys.QX(1, 16);
                string keyTable = (string)keys.QX(2, 16);
                string keyColumn = (string)keys.QX(3, 16);
                short keySeq = (short)keys.QX(4, 10);
                string keyName = (string)keys.QX(5, 16);
                nVt nvt = new nVt();
                // Catalog and schema of each row are blanked when the connection does not use
                // them, even if the view returned values.
                nvt.Add(useCatalog ? keyCatalog : null);
                nvt.Add(useSchema ? keySchema : null);
                nvt.Add(keyTable);
                nvt.Add(keyColumn);
                nvt.Add(keySeq);
                nvt.Add(keyName);
                builder.a(nvt);
            }
            this.resultSet = builder.U(this.connection.x());
            this.DescribeColumns(this.resultSet.JV());
            return this.L(error);
        }
        /// <summary>
        /// Builds the SQLProcedures result from sys_procedures through the XDn builder.
        /// </summary>
        public int M(IntPtr catalogName, short catalogLength, IntPtr schemaName, short schemaLength, IntPtr procedureName, short procedureLength, int codepage)
        {
            if (this.QQX() != null)
            {
                this.QQX().m(XVM.G, "SQLProcedures", "szCatalogName: {0}, cbCatalogName: {1}, szSchemaName: {2}, cbSchemaName: {3}, szProcName: {4}, cbProcName: {5}, codepage: {6}", new object[]
                {
                    catalogName,
                    catalogLength,
                    schemaName,
                    schemaLength,
                    procedureName,
                    procedureLength,
                    codepage
                });
            }
            base.j();
            this.ResetStatement();
            XVQ error = null;
            string catalog = null;
            string schema = null;
            string procedure = null;
            if (catalogName != IntPtr.Zero && (error = XVY.q(catalogName, (int)catalogLength, out catalog, codepage)) != null)
            {
                return this.L(error);
            }
            if (schemaName != IntPtr.Zero && (error = XVY.q(schemaName, (int)schemaLength, out schema, codepage)) != null)
            {
                return this.L(error);
            }
            if (procedureName != IntPtr.Zero
                && (error = XVY.q(procedureName, (int)procedureLength, out procedure, codepage)) != null)
            {
                return this.L(error);
            }
            if (!this.Y().i())
            {
                return this.L(XVS.BR);
            }
            XDn builder = new XDn();
            builder.C(this.Y().x());
            builder.QQz();
            // Procedure calls test bit 2 of the na() and nv() masks, where table calls test bit 1.
            bool useCatalog = (this.Y().na() & 2) > 0;
            bool useSchema = (this.Y().nv() & 2) > 0;
            Hc procedures = this.GetProcedures(useCatalog ? catalog : null, useSchema ? schema : null, procedure);
            while (procedures.JO())
            {
                nVt nvt = new nVt();
                // Only catalog, schema and name come from the query; the next four values are
                // empty strings and the last is 1 for every procedure.
                nvt.Add(useCatalog ? procedures.JD(0) : null);
                nvt.Add(useSchema ? procedures.JD(1) : null);
                nvt.Add(procedures.JD(2));
                nvt.Add(string.Empty);
                nvt.Add(string.Empty);
                nvt.Add(string.Empty);
                nvt.Add(string.Empty);
                nvt.Add(1);
                builder.a(nvt);
            }
            this.resultSet = builder.U(this.Y().x());
            this.DescribeColumns(this.resultSet.JV());
            return this.L(error);
        }
        /// <summary>
        /// Builds the SQLProcedureColumns result from sys_procedureparameters; the column pattern
        /// is matched in code with NameMatches after each row is read.
        /// </summary>
        public int h(IntPtr catalogName, short catalogLength, IntPtr schemaName, short schemaLength, IntPtr procedureName, short procedureLength, IntPtr columnName, short columnLength, int codepage)
        {
            if (this.QQX() != null)
            {
                this.QQX().s(XVM.G, "SQLProcedureColumns", "szCatalogName: {0}, cbCatalogName: {1}, szSchemaName: {2}, cbSchemaName: {3}, szProcName: {4}, cbProcName: {5}, szColumnName: {6}, cbColumnName: {7}, codepage: {8}", new object[]
                {
                    catalogName,
                    catalogLength,
                    schemaName,
                    schemaLength,
                    procedureName,
                    procedureLength,
                    columnName,
                    columnLength,
                    codepage
                });
            }
            base.j();
            this.ResetStatement();
            XVQ error = null;
            string catalog = null;
            string schema = null;
            string procedure = null;
            string column = null;
            if (catalogName != IntPtr.Zero && (error = XVY.q(catalogName, (int)catalogLength, out catalog, codepage)) != null)
            {
                return this.L(error);
            }
            if (schemaName != IntPtr.Zero && (error = XVY.q(schemaName, (int)schemaLength, out schema, codepage)) != null)
            {
                return this.L(error);
            }
            if (procedureName != IntPtr.Zero && (error = XVY.q(procedureName, (int)procedureLength, out procedure, codepage)) != null)
            {
                return this.L(error);
            }
            if (columnName != IntPtr.Zero && (error = XVY.q(columnName, (int)columnLength, out column, codepage)) != null)
            {
                return this.L(error);
            }
            if (!this.Y().i())
            {
                return this.L(XVS.BR);
            }
            kU settings = this.connection.x();
            XDt builder = new XDt();
            builder.C(settings);
            builder.QQz();
            string query = "SELECT CatalogName AS PROCEDURE_CAT, SchemaName AS PROCEDURE_SCHEM, ProcedureName AS PROCEDURE_NAME, ColumnName AS COLUMN_NAME, Direction AS COLUMN_TYPE, DataType AS DATA_TYPE, DataTypeName AS TYPE_NAME, NumericPrecision AS PRECISION, Length AS LENGTH, NumericScale AS SCALE, 10 AS RADIX, IsNullable AS NULLABLE, Description AS REMARKS, NULL AS COLUMN_DEF, NULL AS SQL_DATA_TYPE, NULL AS SQL_DATETIME_SUB, NULL AS CHAR_OCTET_LENGTH, Ordinal AS ORDINAL_POSITION, CASE WHEN IsNullable = TRUE THEN 'YES' ELSE 'NO' END AS IS_NULLABLE FROM sys_procedureparameters";
            // When Sc.Cu holds for catalog or schema, it is replaced by the settings' gQ() or gp()
            // value.
            if (Sc.Cu(catalog))
            {
                catalog = settings.gQ();
            }
            if (Sc.Cu(schema))
            {
                schema = settings.gp();
            }
            // With metadataId 1 the set passed to Sc.ko also holds %, _ and the backslash;
            // otherwise only ^, [ and ].
            char[] escapeChars = (this.metadataId == 1) ? new char[]
            {
                '%',
                '_',
                '^',
                '[',
                ']',
                '\\'
            } : new char[]
            {
                '^',
                '[',
                ']'
            };
            string escapedCatalog = Sc.ko(catalog, escapeChars);
            string escapedSchema = Sc.ko(schema, escapeChars);
            string escapedProcedure = Sc.ko(procedure, escapeChars);
            string[] filterNames = new string[]
            {
                "CatalogName",
                "SchemaName",
                "ProcedureName"
            };
            string[] filterValues = new string[]
            {
                escapedCatalog,
                escapedSchema,
                escapedProcedure
            };
            // The three escaped values are passed with their column names to XDM.s together with
            // the base query.
            cl query​Command = XDM.s(settings, query, filterNames, filterValues);
            Hc parameters = query​Command.uH(query​Command.Wp());
            bool useCatalog = (this.Y().na() & 2) > 0;
            bool useSchema = (this.Y().nv() & 2) > 0;
            bool supportNativeDataType = this.Y().x().pQ("SupportNativeDataType", false);
            while (parameters.JO())
            {
                // A leading @ is removed from the parameter name before matching and before it is
                // output.
                string parameterName = this.TrimParameterPrefix((string)parameters.JD(3));
                // A null column pattern accepts every parameter; otherwise NameMatches compares
                // with isCatalog false.
                if (this.NameMatches(column, parameterName, false))
                {
                    nVt nvt = new nVt();
                    nvt.Add(useCatalog ? parameters.JD(0) : null);
                    nvt.Add(useSchema ? parameters.JD(1) : null);
                    nvt.Add(parameters.JD(2));
                    nvt.Add(parameterName);
                    int direction = (int)parameters.JD(4);
                    int columnType;
                    // Direction values 0, 1, 2 and 4 pass through; any other becomes 0.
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
                    nvt.Add(columnType);
                    int dataType = (int)parameters.JD(5);
                    string nativeTypeName = Convert.ToString(parameters.JD(6));
                    string typeName = null;
                    // XDz.U maps the provider data type for the ODBC version and connection
                    // options and fills the type name used unless SupportNativeDataType asks for
                    // the native name.
                    XDz.U(ref dataType, ref typeName, this.odbcVersion, this.connection.B().f(), this.connection.B().t());
                    nvt.Add(dataType);
                    nvt.Add(supportNativeDataType ? nativeTypeName : typeName);
                    // The source LENGTH (index 8) fills both the precision and length slots; the
                    // source column at index 7 is not copied. When B().f() is true the second slot
                    // is doubled, e.g. 50 becomes 100.
                    int length = (int)parameters.JD(8);
                    nvt.Add(length);
                    if (this.connection.B().f())
                    {
                        nvt.Add(length * 2);
                    }
                    else
                    {
                        nvt.Add(length);
                    }
                    nvt.Add(parameters.JD(9));
                    nvt.Add(parameters.JD(10));
                    nvt.Add(parameters.JD(11));
                    nvt.Add(parameters.JD(12));
                    nvt.Add(parameters.JD(13));
                    // The mapped data type is repeated in the SQL_DATA_TYPE slot; the other slots
                    // copy source columns 9 to 13 and 15 to 18 unchanged.
                    nvt.Add(dataType);
                    nvt.Add(parameters.JD(15));
                    nvt.Add(parameters.JD(16));
                    nvt.Add(parameters.JD(17));
                    nvt.Add(parameters.JD(18));
                    builder.a(nvt);
                }
            }
            this.resultSet = builder.U(settings);
            this.DescribeColumns(this.resultSet.JV());
            return this.L(error);
        }
        /// <summary>
        /// Adds one chunk of data for the pending parameter to implRecord.gnb through j and decides
        /// whether that parameter has all its data.
        /// </summary>
        public int L(IntPtr data, long lengthOrIndicator)
        {
            if (this.QQX() != null)
            {
                this.QQX().m(XVM.G, "SQLPutData", "data: {0}, strLen_or_Ind: {1}", new object[]
                {
                    data,
                    lengthOrIndicator
                });
            }
            base.j();
            // -1 means SQLParamData is not waiting for data, so the call fails with XVS.c.
            if (this.pendingParameter == -1)
            {
                return this.L(XVS.c);
            }
            // After a cancel the cursor is closed and the call fails with XVS.Bk under ODBC 3 or
            // XVS.W otherwise.
            if (this.cancelled)
            {
                this.CloseCursor();
                return this.L((this.odbcVersion == 3) ? XVS.Bk : XVS.W);
            }
            // Decodes the -(n)-100 form, so chunks sent after a parameter was marked still reach
            // the same parameter.
            int parameterNumber = (this.pendingParameter > 0) ? this.pendingParameter : (-this.pendingParameter - 100);
            XVg implRecord = this.implParamDesc.R(parameterNumber, true);
            XVg appRecord = this.appParamDesc.R(parameterNumber, true);
            implRecord.j(data, (int)lengthOrIndicator);
            if (implRecord.gnb != null)
            {
                // With an indicator pointer, the indicator for pendingRow gives the expected
                // length as -(indicator + 100): -110 gives 10. An indicator of -100 gives 0, no
                // declared length, and the parameter is marked with -(n)-100 so SQLParamData moves
                // on while further chunks still append.
                if (appRecord.G() != IntPtr.Zero)
                {
                    // Once the collected byte count reaches the expected length, pendingParameter
                    // becomes -1.
                    int expectedLength = -(appRecord.w(this.pendingRow) - -100);
                    if (expectedLength == 0)
                    {
                        this.pendingParameter = -parameterNumber - 100;
                    }
                    else if (implRecord.gnb.Count >= expectedLength)
                    {
                        this.pendingParameter = -1;
                    }
                }
                else if (implRecord.gnb.Count >= implRecord.gnk)
                {
                    this.pendingParameter = -1;
                }
            }
            return base.L((XVQ)null);
        }
        /// <summary>
        /// Reports the affected row count for the last execution.
        /// </summary>
        public int R(IntPtr rowCount)
        {
            if (this.QQX() != null)
            {
                this.QQX().m(XVM.G, "SQLRowCount", "rowCount: {0}", new object[]
                {
                    rowCount
                });
            }
            base.j();
            int count;
            // Only when statement has tK(), a() or G() set is the result set's JX() used, with
            // negative values raised to 0 (-1 becomes 0); for other statements, or none, -1 is
            // written.
            if (this.statement != null && (this.statement.tK() != null || this.statement.a() != null || this.statement.G() != null))
            {
                count = ((this.resultSet == null) ? 0 : this.resultSet.JX());
                count = ((count > -1) ? count : 0);
            }
            else
            {
                count = -1;
            }
            if (this.QQX() != null)
            {
                this.QQX().m(XVM.q, null, "rowCount: {0}", new object[]
                {
                    count
                });
            }
            return this.L(XVY.Jq(count, rowCount, 0));
        }
        public int q(IntPtr cursorNameText, short nameLength, int codepage)
        {
            if (this.QQX() != null)
            {
                this.QQX().m(XVM.G, "SQLSetCursorName", "cursorName: {0}, nameLength: {1}, codepage: {2}", new object[]
                {
                    cursorNameText,
                    nameLength,
                    codepage
                });
            }
            base.j();
            XVQ error = null;
            string text = null;
            if ((error = XVY.q(cursorNameText, (int)nameLength, out text, codepage)) != null)
            {
                return this.L(error);
            }
            // The converted name replaces any generated one, so SQLGetCursorName returns it
            // afterwards.
            this.cursorName = text;
            return this.L(error);
        }
        /// <summary>
        /// Row positioning on the current rowset; works only after an execution that created the
        /// row updater.
        /// </summary>
        public int m(ulong rowNumber, ushort operation, ushort lockType)
        {
            if (this.QQX() != null)
            {
                this.QQX().m(XVM.G, "SQLSetPos", "irow: {0}, fOption: {1}, fLock: {2}", new object[]
                {
                    rowNumber,
                    operation,
                    lockType
                });
            }
            base.j();
            if (this.resultSet == null || this.rowUpdater == null)
            {
                return this.L(XVS.BD);
            }
            // Only cursorType 0 is handled; any other value gives XVS.BY.
            if (this.cursorType != 0)
            {
                return this.L(XVS.BY);
            }
            // Operation 1 goes through PositionRow and UpdateBoundRow; operation 0 succeeds only
            // for row 1 and does nothing; operations 2 and 3 give XVS.J; all others XVS.BY.
            switch ((short)operation)
            {
                case 1:
                    return this.L(this.PositionRow(rowNumber, operation));
                case 0:
                    if (rowNumber != 1UL)
                    {
                        return this.L(XVS.J);
                    }
                    return base.L((XVQ)null);
                case 2:
                case 3:
                    return this.L(XVS.J);
                default:
                    return this.L(XVS.BY);
            }
        }
        /// <summary>
        /// Moves the result set back to a row of the current single-row rowset and writes the bound
        /// values there through the row updater.
        /// </summary>
        private XVQ PositionRow(ulong rowNumber, ushort operation)
        {
            XVQ error = null;
            // Requires appRowDesc.t() to be 1 and a non-zero row number; otherwise XVS.J.
            if (1 == this.appRowDesc.t() && rowNumber != 0UL)
            {
                int currentRow = this.rowUpdater.m();
                if (currentRow < 0)
                {
                    error = XVS.z;
                }
                else
                {
                    // A target past the updater's current row gives XVS.BB. Otherwise each
                    // successful Jr call lowers currentRow until it equals rowNumber - 1; current
                    // 4 and rowNumber 3 takes two steps to 2. A failed Jr gives XVS.z.
                    if ((int)rowNumber - 1 > currentRow)
                    {
                        error = XVS.BB;
                    }
                    else
                    {
                        rowNumber -= 1UL;
                        while (currentRow != (int)rowNumber)
                        {
                            if (this.resultSet.Jr())
                            {
                                currentRow--;
                            }
                            else
                            {
                                error = XVS.z;
                                break;
                            }
                        }
                        // The updater gets the row reached even when stepping stopped early; the
                        // bound values are written only when no error occurred.
                        this.rowUpdater.j(currentRow);
                        if (error == null)
                        {
                            error = this.UpdateBoundRow();
                        }
                    }
                }
            }
            else
            {
                error = XVS.J;
            }
            return error;
        }
        /// <summary>
        /// Reads every bound column's value for this row from the application buffers, hands it to
        /// the row updater under index N()-1, and then calls rowUpdater.R with the command's WS().
        /// </summary>
        private XVQ UpdateBoundRow()
        {
            XVQ error = null;
            foreach (XVg column in this.appRowDesc.m())
            {
                if (column == null)
                {
                    continue;
                }
                int encoding = 0;
                // Target types -8 and 1 read with the wide (gmv) and narrow (Q) encodings; other
                // types pass 0.
                if (column.gne == -8)
                {
                    encoding = XVt.gmv;
                }
                if (column.gne == 1)
                {
                    encoding = XVt.Q;
                }
                ulong offset = 0UL;
                // A failure reading the bind offset is passed to P and the column is still read
                // with the offset left at 0.
                if (this.appRowDesc.B() != IntPtr.Zero)
                {
                    XVQ offsetError;
                    if ((offsetError = XVY.w(this.appRowDesc.B(), out offset)) != null)
                    {
                        this.P(offsetError);
                    }
                }
                // The first read or updater failure returns at once, so columns after it are not
                // staged.
                int index = column.N() - 1;
                object value;
                error = column.j(index, (int)offset, this.odbcVersion, out value, encoding);
                if (error != null)
                {
                    return error;
                }
                try
                {
                    this.rowUpdater.w(index, value);
                }
                catch (Exception ex)
                {
                    return XVS.B.N(ex.Message);
                }
            }
            // The last step runs only when a command exists; an exception from it becomes XVS.B
            // with its message.
            try
            {
                if (this.command != null)
                {
                    this.rowUpdater.R(this.command.WS());
                }
            }
            catch (Exception ex)
            {
                error = XVS.B.N(ex.Message);
            }
            return error;
        }
        /// <summary>
        /// Stores statement attributes. Many cases ignore value and store a fixed setting, so
        /// SQLGetStmtAttr later reports that setting, not the requested one.
        /// </summary>
        public int C(int attribute, IntPtr value, int stringLength, int codepage)
        {
            if (this.QQX() != null)
            {
                this.QQX().m(XVM.G, "SQLSetStmtAttr", "attribute: {0}, value: {1}, stringLength: {2}, codepage: {3}", new object[]
                {
                    attribute,
                    value,
                    stringLength,
                    codepage
                });
            }
            base.j();
            XVQ error = null;
            switch (attribute)
            {
                // If SetDescriptor fails and a descriptor remains in the slot, R(1) is applied to
                // it, the call Initialize makes on application descriptors; implementation
                // descriptors get R(2).
                case 10011:
                    error = this.SetDescriptor(ref this.appParamDesc, this.implicitAppParamDesc, value, true);
                    if (error != null && this.appParamDesc != null)
                    {
                        this.appParamDesc.R(1);
                    }
                    break;
                case 10010:
                    // ll is called with null before the swap and with this statement after it, the
                    // same pair Initialize and QQc use on the row descriptors.
                    this.implRowDesc.ll(null);
                    error = this.SetDescriptor(ref this.appRowDesc, this.implicitAppRowDesc, value, true);
                    this.implRowDesc.ll(this);
                    if (error != null && this.appRowDesc != null)
                    {
                        this.appRowDesc.R(1);
                    }
                    break;
                // Cases such as 4, 7, -1, -2, 8, 2, 0, 10, 12 and 16 do not read value; they store
                // one fixed value.
                case 4:
                    this.asyncEnable = 0;
                    break;
                case 7:
                    this.concurrency = 1;
                    break;
                case -1:
                    this.cursorScrollable = 0;
                    break;
                case -2:
                    this.cursorSensitivity = -2;
                    break;
                case 6:
                {
                    // Only a requested type of 0 is accepted; any other gives XVS.Bh while
                    // cursorType is still set to 0.
                    long requestedType = XVY.x(value);
                    if (requestedType != 0L)
                    {
                        error = XVS.Bh;
                    }
                    this.cursorType = 0;
                    break;
                }
                case 15:
                    // The pointer value itself is the setting; with 1, ParseStatement creates one
                    // implementation parameter record per marker.
                    this.enableAutoIpd = value.ToInt32();
                    break;
                case 16:
                    this.fetchBookmarkPtr = IntPtr.Zero;
                    break;
                case 10013:
                    error = this.SetDescriptor(ref this.implParamDesc, this.implicitImplParamDesc, value, false);
                    if (error != null && this.implParamDesc != null)
                    {
                        this.implParamDesc.R(2);
                    }
                    break;
                case 10012:
                    this.implRowDesc.ll(null);
                    error = this.SetDescriptor(ref this.implRowDesc, this.implicitImplRowDesc, value, false);
                    this.implRowDesc.ll(this);
                    if (error != null && this.implRowDesc != null)
                    {
                        this.implRowDesc.R(2);
                    }
                    break;
                case 8:
                    this.keysetSize = 0;
                    break;
                // maxLength is stored here but is used only when GetConverter first builds the
                // converter.
                case 3:
                    this.maxLength = XVY.w(value);
                    break;
                case 1:
                    this.maxRows = XVY.w(value);
                    break;
                // metadataId decides the escape set for catalog patterns and, in NameMatches,
                // which comparison runs.
                case 10014:
                    this.metadataId = XVY.w(value);
                    break;
                case 2:
                    this.noScan = 2;
                    break;
                case 17:
                    this.appParamDesc.m(value);
                    break;
                case 18:
                    this.appParamDesc.j(XVY.w(value));
                    break;
                case 19:
                    this.appParamDesc.t(value);
                    break;
                case 20:
                    this.implParamDesc.t(value);
                    break;
                case 21:
                    this.implParamDesc.f(value);
                    break;
                case 22:
                    this.appParamDesc.Y(XVY.w(value));
                    break;
                case 0:
                    this.queryTimeout = 0;
                    break;
                case 11:
                    this.retrieveData = XVY.w(value);
                    break;
                case 27:
                    this.appRowDesc.Y(XVY.w(value));
                    break;
                case 23:
                    this.appRowDesc.m(value);
                    break;
                case 5:
                    this.appRowDesc.j(XVY.w(value));
                    break;
                case 14:
                    this.rowNumber = XVY.w(value);
                    break;
                case 24:
                    this.appRowDesc.t(value);
                    break;
                case 25:
                    this.implRowDesc.t(value);
                    break;
                case 26:
                    this.implRowDesc.f(value);
                    break;
                case 10:
                    this.simulateCursor = 0;
                    break;
                case 12:
                    this.useBookmarks = 0;
                    break;
                // The rowset size is also stored through appRowDesc.Y, the same call attribute 27
                // makes, so FetchRows, which reads appRowDesc.t() as rows per fetch, follows it.
                case 9:
                    this.rowsetSize = XVY.w(value);
                    this.appRowDesc.Y(XVY.w(value));
                    break;
                // Attributes 1226 to 1228 are accepted and ignored.
                case 1226:
                case 1227:
                case 1228:
                    break;
                default:
                    error = XVS.R;
                    break;
            }
            return this.L(error);
        }
        /// <summary>
        /// Converts the older scroll options into statement attributes: the keyset argument selects
        /// an info type, the connection reports which concurrency bits that type supports, and
        /// cursor type, concurrency, keyset size and rowset size are then set through
        /// SQLSetStmtAttr.
        /// </summary>
        public int B(ushort concurrencyOption, long keysetOption, ushort rowsetOption, int codepage)
        {
            if (this.QQX() != null)
            {
                this.QQX().m(XVM.G, "SQLSetScrollOptions", "fConcurrency: {0}, crowKeyset: {1}, crowRowset: {2}, codepage: {3}", new object[]
                {
                    concurrencyOption,
                    keysetOption,
                    rowsetOption,
                    codepage
                });
            }
            base.j();
            IntPtr infoValue = IntPtr.Zero;
            ushort infoType;
            // Keyset values 0, -3, -1 and -2 each choose their own info type; a larger positive
            // keyset than the rowset chooses the same one as -1; a keyset not larger than the
            // rowset (10 against 20) gives XVS.BB.
            if (keysetOption == 0L)
            {
                infoType = 147;
            }
            else if (keysetOption == -3L)
            {
                infoType = 168;
            }
            else if (keysetOption == -1L)
            {
                infoType = 151;
            }
            else if (keysetOption == -2L)
            {
                infoType = 145;
            }
            else
            {
                if (keysetOption > (long)((ulong)rowsetOption))
                {
                    infoType = 151;
                }
                else
                {
                    return this.L(XVS.BB);
                }
            }
            int returnCode;
            ushort supported;
            // A 4-byte unmanaged buffer receives the info value; finally frees it even when the
            // info call fails or returns early.
            infoValue = Marshal.AllocHGlobal(4);
            try
            {
                Marshal.WriteInt32(infoValue, 0);
                // A negative return code from the connection is returned directly without a
                // diagnostic from this statement.
                returnCode = this.connection.B(infoType, infoValue, (short)0, IntPtr.Zero, 0);
                if (returnCode < 0)
                {
                    return returnCode;
                }
                supported = (ushort)Marshal.ReadInt32(infoValue);
            }
            finally
            {
                Marshal.FreeHGlobal(infoValue);
            }
            // Concurrency 1 to 4 needs bit 1, 2, 4 or 8 of the reported value; a missing bit gives
            // XVS.Bv and any other concurrency gives XVS.BM.
            if (concurrencyOption == 1)
            {
                if ((supported & 1) == 0)
                {
                    return this.L(XVS.Bv);
                }
            }
            else if (concurrencyOption == 2)
            {
                if ((supported & 2) == 0)
                {
                    return this.L(XVS.Bv);
                }
            }
            else if (concurrencyOption == 3)
            {
                if ((supported & 4) == 0)
                {
                    return this.L(XVS.Bv);
                }
            }
            else if (concurrencyOption == 4)
            {
                if ((supported & 8) == 0)
                {
                    return this.L(XVS.Bv);
                }
            }
            else
            {
                return this.L(XVS.BM);
            }
            // The chain tests the stored keysetSize field, not the keyset argument; this class
            // only ever stores 0 there, so cursor type 0 is requested.
            if (this.keysetSize == 0)
            {
                returnCode = this.C(6, new IntPtr(0), 0, codepage);
                if (returnCode < 0)
                {
                    return returnCode;
                }
            }
            else if (this.keysetSize == -3)
            {
                returnCode = this.C(6, new IntPtr(-3), 0, codepage);
                if (returnCode < 0)
                {
                    return returnCode;
                }
            }
            else if (this.keysetSize == -1)
            {
                returnCode = this.C(6, new IntPtr(1), 0, codepage);
                if (returnCode < 0)
                {
                    return returnCode;
                }
            }
            else if (this.keysetSize == -2)
            {
                returnCode = this.C(6, new IntPtr(2), 0, codepage);
                if (returnCode < 0)
                {
                    return returnCode;
                }
            }
            else if (keysetOption > (long)((ulong)rowsetOption))
            {
                returnCode = this.C(6, new IntPtr(1), 0, codepage);
                if (returnCode < 0)
                {
                    return returnCode;
                }
            }
            // Each set call that fails returns its code at once, leaving later attributes
            // unchanged.
            returnCode = this.C(7, new IntPtr((int)concurrencyOption), 0, codepage);
            if (returnCode < 0)
            {
                return returnCode;
            }
            returnCode = this.C(8, new IntPtr(this.keysetSize), 0, codepage);
            if (returnCode < 0)
            {
                return returnCode;
            }
            returnCode = this.C(9, new IntPtr((int)rowsetOption), 0, codepage);
            if (returnCode < 0)
            {
                return returnCode;
            }
            return 0;
        }
        /// <summary>
        /// Builds the SQLSpecialColumns result by filtering sys_tablecolumns rows for key
        /// membership and nullability and computing ODBC sizes for each kept column.
        /// </summary>
        public int q(ushort identifierType, IntPtr catalogName, short catalogLength, IntPtr schemaName, short schemaLength, IntPtr tableName, short tableLength, ushort scope, ushort nullable, int codepage)
        {
            if (this.QQX() != null)
            {
                this.QQX().L(XVM.G, "SQLSpecialColumns", "identifierType: {0}, catalogName: {1}, nameLength1: {2}, schemaName: {3}, nameLength2: {4}, tableName: {5}, nameLength3: {6}, scope: {7}, nullable: {8}, codepage: {9}", new object[]
                {
                    identifierType,
                    catalogName,
                    catalogLength,
                    schemaName,
                    schemaLength,
                    tableName,
                    tableLength,
                    scope,
                    nullable,
                    codepage
                });
            }
            base.j();
            XVQ error = null;
            this.ResetStatement();
            string catalog = null;
            string schema = null;
            string table = null;
            if (catalogName != IntPtr.Zero && (error = XVY.q(catalogName, (int)catalogLength, out catalog, codepage)) != null)
            {
                return this.L(error);
            }
            if (schemaName != IntPtr.Zero && (error = XVY.q(schemaName, (int)schemaLength, out schema, codepage)) != null)
            {
                return this.L(error);
            }
            if (tableName != IntPtr.Zero && (error = XVY.q(tableName, (int)tableLength, out table, codepage)) != null)
            {
                return this.L(error);
            }
            if (this.QQX() != null)
            {
                this.QQX().m(XVM.q, null, "Memory(catalogName): {0}", catalogName, catalogLength, codepage);
            }
            if (this.QQX() != null)
            {
                this.QQX().m(XVM.q, null, "Memory(schemaName): {0}", schemaName, schemaLength, codepage);
            }
            if (this.QQX() != null)
            {
                this.QQX().m(XVM.q, null, "Memory(tableName): {0}", tableName, tableLength, codepage);
            }
            // Read before ApplyDefaultCatalog so the native-name choice is the same for every row.
            bool supportNativeDataType = this.Y().x().pQ("SupportNativeDataType", false);
            this.ApplyDefaultCatalog(ref catalog, ref schema);
            if (this.connection == null)
            {
                error = XVS.x;
            }
            else
            {
                XDR builder = new XDR();
                builder.C(this.Y().x());
                builder.QQz();
                try
                {
                    bool useCatalog = (this.Y().na() & 1) > 0;
                    bool useSchema = (this.Y().nv() & 1) > 0;
                    // The table name is passed as given; catalog and schema are dropped when their
                    // use bits are clear.
                    Hc columns = this.GetColumns(useCatalog ? catalog : null, useSchema ? schema : null, table, null);
                    iD map = new iD(columns.JV());
                    while (columns.JO())
                    {
                        bool identifierMatches = false;
                        bool scopeMatches = true;
                        bool nullableMatches = false;
                        // Identifier type 1 keeps only rows whose IsKey is true, type 2 keeps
                        // none, and any other type keeps all.
                        if (identifierType == 1)
                        {
                            identifierMatches |= (bool)columns.JD(map.U("IsKey", null));
                        }
                        else if (identifierType != 2)
                        {
                            identifierMatches = true;
                        }
                        // A nullable argument of 0 keeps only non-nullable columns. If the
                        // column's nullability cannot be read, it is treated as nullable.
                        if (nullable == 0)
                        {
                            bool isNullable = true;
                            try
                            {
                                isNullable = Convert.ToBoolean(columns.JD(map.U("IsNullable", null)));
                            }
                            catch
                            {
                            }
                            nullableMatches |= !isNullable;
                        }
                        else
                        {
                            nullableMatches = true;
                        }
                        string rowCatalog = useCatalog ? ((string)columns.JD(map.U("CatalogName", null))) : null;
                        string rowSchema = useSchema ? ((string)columns.JD(map.U("SchemaName", null))) : null;
                        string rowTable = (string)columns.JD(map.U("TableName", null));
                        // Catalog matching uses isCatalog true; the schema test is skipped when
                        // B().Y() is true; table matching uses isCatalog false.
                        if (identifierMatches && scopeMatches && nullableMatches && this.NameMatches(catalog, rowCatalog, true) && (this.Y().B().Y() || this.NameMatches(schema, rowSchema, false)) && this.NameMatches(table, rowTable, false))
                        {
                            short rowScope = 0;
                            // Rows for identifier type 1 get scope 2; others scope 0.
                            if (identifierType == 1)
                            {
                                rowScope = 2;
                            }
                            nVt nvt = new nVt();
                            nvt.Add(rowScope);
                            nvt.Add(columns.JD(map.U("ColumnName", null)));
                            int dataType = (int)columns.JD(map.U("DataType", null));
                            string nativeTypeName = Convert.ToString(columns.JD(map.U("DataTypeName", null)));
                            string typeName = null;
                            XDz.U(ref dataType, ref typeName, this.odbcVersion, this.Y().B().f(), this.Y().B().t());
                            int typeLength = 0;
                            // The size comes from XDz.s for the mapped type; when that is 0 or
                            // less, the row's Length is used, or 2000 when it cannot be converted.
                            XDb<XDa> typeBinding = XDz.R((XDa)dataType);
                            if (typeBinding != null)
                            {
                                typeLength = XDz.s(typeBinding.w());
                            }
                            uint columnSize = (uint)typeLength;
                            if (typeLength <= 0)
                            {
                                try
                                {
                                    columnSize = Convert.ToUInt32(columns.JD(map.U("Length", null)));
                                }
                                catch
                                {
                                    columnSize = 2000U;
                                }
                            }
                            // A positive B().j() caps every size and a positive B().C() caps key
                            // columns: Length 8000 with j() at 4000 becomes 4000.
                            if (this.Y().B().j() > 0L && (long)(ulong)columnSize > this.Y().B().j())
                            {
                                columnSize = (uint)this.Y().B().j();
                            }
                            bool isKey = (bool)columns.JD(map.U("IsKey", null));
                            if (isKey && this.Y().B().C() > 0L && (long)(ulong)columnSize > this.Y().B().C())
                            {
                                columnSize = (uint)this.Y().B().C();
                            }
                            // A type-12 column whose size exceeds a non-negative B().w() is
                            // reported as type -1 with the name text.
                            if (this.Y().B().w() >= 0L && (long)(ulong)columnSize > this.Y().B().w())
                            {
                                if (dataType == 12)
                                {
                                    dataType = -1;
                                    typeName = "text";
                                }
                            }
                            int decimalDigits = 0;
                            // For types -8, -9 and -10 the buffer length is multiplied by 2, 4 or
                            // 3 when XVt.gmv is -1, -2 or -4; other values leave it.
                            uint bufferLength = XDz.h(dataType, columnSize);
                            if (dataType == -8 || dataType == -9 || dataType == -10)
                            {
                                if (XVt.gmv == -1)
                                {
                                    bufferLength *= 2U;
                                }
                                else if (XVt.gmv == -2)
                                {
                                    bufferLength *= 4U;
                                }
                                else if (XVt.gmv == -4)
                                {
                                    bufferLength *= 3U;
                                }
                            }
                            // For type 3 a NumericPrecision larger than the size replaces it, and
                            // NumericScale becomes the decimal digits; other types report 0
                            // digits.
                            if (dataType == 3)
                            {
                                uint precision = (uint)columns.JD(map.U("NumericPrecision", null));
                                if (precision > columnSize)
                                {
                                    columnSize = precision;
                                }
                                decimalDigits = (int)columns.JD(map.U("NumericScale", null));
                            }
                            nvt.Add(dataType);
                            nvt.Add(supportNativeDataType ? nativeTypeName : typeName);
                            // Masking with int.MaxValue clears the sign bit when the unsigned
                            // sizes are stored as int: 0x80000005 becomes 5.
                            nvt.Add(int.MaxValue & (int)columnSize);
                            nvt.Add(int.MaxValue & (int)bufferLength);
                            nvt.Add(decimalDigits);
                            nvt.Add(0);
                            builder.a(nvt);
                        }
                    }
                }
                catch (Exception ex)
                {
                    error = XVS.B.N(ex.Message);
                }
                // The result is published and described even after an exception, holding the rows
                // added before it.
                this.resultSet = builder.U(this.connection.x());
                this.DescribeColumns(this.resultSet.JV());
                this.codepage = codepage;
            }
            return this.L(error);
        }
        /// <summary>
        /// Builds the SQLStatistics result from sys_indexes through the XDj builder.
        /// </summary>
        public int P(IntPtr catalogName, short catalogLength, IntPtr schemaName, short schemaLength, IntPtr tableName, short tableLength, ushort unique, ushort reserved, int codepage)
        {
            if (this.QQX() != null)
            {
                this.QQX().s(XVM.G, "SQLStatistics", "catalogName: {0}, nameLength1: {1}, schemaName: {2}, nameLength2: {3}, tableName: {4}, nameLength3: {5}, unique: {6}, reserved: {7}, codepage: {8}", new object[]
                {
                    catalogName,
                    catalogLength,
                    schemaName,
                    schemaLength,
                    tableName,
                    tableLength,
                    unique,
                    reserved,
                    codepage
                });
            }
            base.j();
            XVQ error = null;
            this.ResetStatement();
            string catalog = null;
            string schema = null;
            string table = null;
            if ((catalogName != IntPtr.Zero && (error = XVY.q(catalogName, (int)catalogLength, out catalog, codepage)) != null) || (schemaName != IntPtr.Zero && (error = XVY.q(schemaName, (int)schemaLength, out schema, codepage)) != null) || (tableName != IntPtr.Zero && (error = XVY.q(tableName, (int)tableLength, out table, codepage)) != null))
            {
                return this.L(error);
            }
            if (this.QQX() != null)
            {
                this.QQX().m(XVM.q, null, "Memory(catalogName): {0}", new object[]
                {
                    catalog,
                    catalogLength,
                    codepage
                });
            }
            if (this.QQX() != null)
            {
                this.QQX().m(XVM.q, null, "Memory(schemaName): {0}", new object[]
                {
                    schema,
                    schemaLength,
                    codepage
                });
            }
            if (this.QQX() != null)
            {
                this.QQX().m(XVM.q, null, "Memory(tableName): {0}", new object[]
                {
                    table,
                    tableLength,
                    codepage
                });
            }
            // Same default-catalog rule as SQLColumns.
            this.ApplyDefaultCatalog(ref catalog, ref schema);
            if (this.connection == null)
            {
                error = XVS.x;
            }
            else
            {
                XDj builder = new XDj();
                builder.C(this.Y().x());
                builder.QQz();
                kU settings = this.connection.x();
                bool useCatalog = (this.Y().na() & 1) > 0;
                bool useSchema = (this.Y().nv() & 1) > 0;
                try
                {
                    // Catalog and schema are dropped when not in use; the values go through Sc.ko
                    // inside GetIndexes and are matched with Like.
                    Hc indexes = this.GetIndexes(useCatalog ? catalog : null, useSchema ? schema : null, table);
                    int primaryPosition = 0;
                    while (indexes.JO())
                    {
                        string indexCatalog = (string)indexes.JD(0);
                        string indexSchema = (string)indexes.JD(1);
                        string indexTable = (string)indexes.JD(2);
                        string indexName = (string)indexes.JD(3);
                        string indexColumn = (string)indexes.JD(4);
                        bool isUnique = (bool)indexes.JD(5);
                        bool isPrimaryKey = (bool)indexes.JD(6);
                        short indexType = (short)indexes.JD(7);
                        string sortOrder = (string)indexes.JD(8);
                        short ordinalPosition = (short)indexes.JD(9);
                        // A unique argument of 0 keeps only unique indexes; any other value keeps
                        // every index row.
                        if (unique != 0 || isUnique)
                        {
                            // Index types 1 and 2 pass through; all others become 3.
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
                            indexCatalog = (useCatalog ? indexCatalog : null);
                            indexSchema = (useSchema ? indexSchema : null);
                            // Ordinal positions from sys_indexes are raised by one, so 0 becomes
                            // 1.
                            ordinalPosition += 1;
                            // NON_UNIQUE is 0 for unique indexes and 1 otherwise.
                            short nonUnique = (short)(isUnique ? 0 : 1);
                            nVt nvt = new nVt();
                            nvt.Add(indexCatalog);
                            nvt.Add(indexSchema);
                            nvt.Add(indexTable);
                            nvt.Add(nonUnique);
                            nvt.Add(null);
                            nvt.Add(indexName);
                            nvt.Add(indexType);
                            nvt.Add(ordinalPosition);
                            nvt.Add(indexColumn);
                            nvt.Add(sortOrder);
                            nvt.Add(0);
                            nvt.Add(0);
                            nvt.Add(null);
                            // Primary-key rows go to builder.f with a running position 0, 1, 2 and
                            // so on; other rows go to builder.a.
                            if (isPrimaryKey)
                            {
                                builder.f(nvt, primaryPosition++);
                            }
                            else
                            {
                                builder.a(nvt);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    error = XVS.B.N(ex.Message);
                }
                this.resultSet = builder.U(settings);
                this.DescribeColumns(this.resultSet.JV());
                this.codepage = codepage;
            }
            return this.L(error);
        }
        /// <summary>
        /// Resets the statement and ends with XVS.BY, the same outcome as SQLColumnPrivileges.
        /// </summary>
        public int v(IntPtr catalogName, short catalogLength, IntPtr schemaName, short schemaLength, IntPtr tableName, short tableLength, int codepage)
        {
            if (this.QQX() != null)
            {
                this.QQX().m(XVM.G, "SQLTablePrivileges", "szCatalogName: {0}, cbCatalogName: {1}, szSchemaName: {2}, cbSchemaName: {3}, szTableName: {4}, cbTableName: {5}, codepage: {6}", new object[]
                {
                    catalogName,
                    catalogLength,
                    schemaName,
                    schemaLength,
                    tableName,
                    tableLength,
                    codepage
                });
            }
            base.j();
            this.ResetStatement();
            return this.L(XVS.BY);
        }
        /// <summary>
        /// Converts up to four arguments, traces them, then lets ListTables choose between catalog,
        /// schema, type and table listings.
        /// </summary>
        public int B(IntPtr catalogName, short catalogLength, IntPtr schemaName, short schemaLength, IntPtr tableName, short tableLength, IntPtr tableType, short tableTypeLength, int codepage)
        {
            if (this.QQX() != null)
            {
                this.QQX().s(XVM.G, "SQLTables", "catalogName: {0}, nameLength1: {1}, schemaName: {2}, nameLength2: {3}, tableName: {4}, nameLength3: {5}, tableType: {6}, nameLength4: {7}, codepage: {8}", new object[]
                {
                    catalogName,
                    catalogLength,
                    schemaName,
                    schemaLength,
                    tableName,
                    tableLength,
                    tableType,
                    tableTypeLength,
                    codepage
                });
            }
            XVQ error = null;
            base.j();
            this.ResetStatement();
            string catalog = null;
            string schema = null;
            string table = null;
            string types = null;
            if (catalogName != IntPtr.Zero && (error = XVY.q(catalogName, (int)catalogLength, out catalog, codepage)) != null)
            {
                return this.L(error);
            }
            if (schemaName != IntPtr.Zero && (error = XVY.q(schemaName, (int)schemaLength, out schema, codepage)) != null)
            {
                return this.L(error);
            }
            if (tableName != IntPtr.Zero && (error = XVY.q(tableName, (int)tableLength, out table, codepage)) != null)
            {
                return this.L(error);
            }
            if (tableType != IntPtr.Zero && (error = XVY.q(tableType, (int)tableTypeLength, out types, codepage)) != null)
            {
                return this.L(error);
            }
            if (this.QQX() != null)
            {
                this.QQX().m(XVM.q, null, "Memory(catalogName): {0}", new object[]
                {
                    catalogName,
                    catalogLength,
                    codepage
                });
            }
            if (this.QQX() != null)
            {
                this.QQX().m(XVM.q, null, "Memory(schemaName): {0}", new object[]
                {
                    schemaName,
                    schemaLength,
                    codepage
                });
            }
            if (this.QQX() != null)
            {
                this.QQX().m(XVM.q, null, "Memory(tableName): {0}", new object[]
                {
                    tableName,
                    tableLength,
                    codepage
                });
            }
            if (this.QQX() != null)
            {
                this.QQX().m(XVM.q, null, "Memory(tableType): {0}", new object[]
                {
                    tableType,
                    tableTypeLength,
                    codepage
                });
            }
            if (this.QQX() != null)
            {
                this.QQX().m(XVM.q, null, "CatalogName: {0}, SchemaName: {1}, TableName: {2}, TableType: {3}", new object[]
                {
                    catalog,
                    schema,
                    table,
                    types
                });
            }
            // ListTables also publishes the result and describes its columns.
            return this.ListTables(catalog, schema, table, types);
        }
        /// <summary>
        /// Chooses the listing from argument patterns: XDp.m as catalog with empty schema and table
        /// lists catalogs; XDp.C as schema with empty catalog and table lists schemas; XDp.j as
        /// type with all names empty lists table types; anything else lists tables.
        /// </summary>
        private int ListTables(string catalog, string schema, string table, string tableTypes)
        {
            XVQ error = null;
            try
            {
                // The first form needs schema and table to be empty strings; the second also
                // accepts null for them but then needs no table types.
                if (XDp.m.Equals(catalog) && string.Empty.Equals(schema) && string.Empty.Equals(table))
                {
                    this.resultSet = this.GetCatalogs();
                }
                else if (XDp.m.Equals(catalog) && string.IsNullOrEmpty(schema) && string.IsNullOrEmpty(table) && string.IsNullOrEmpty(tableTypes))
                {
                    this.resultSet = this.GetCatalogs();
                }
                else if (XDp.C.Equals(schema) && string.Empty.Equals(catalog) && string.Empty.Equals(table))
                {
                    this.resultSet = this.GetSchemas(null);
                }
                else if (XDp.C.Equals(schema) && string.IsNullOrEmpty(catalog) && string.IsNullOrEmpty(table))
                {
                    this.resultSet = this.GetSchemas(null);
                }
                else if (XDp.j.Equals(tableTypes) && string.Empty.Equals(catalog) && string.Empty.Equals(schema) && string.Empty.Equals(table))
                {
                    this.resultSet = this.GetTableTypes();
                }
                else
                {
                    string[] typeList;
                    // An empty type list or XDp.j means no type filter; otherwise the list is
                    // split on commas. When XbV.T is set, BASE TABLE is added to the requested
                    // types.
                    if (Sc.Cu(tableTypes) || XDp.j.Equals(tableTypes))
                    {
                        typeList = null;
                    }
                    else if (XbV.T)
                    {
                        typeList = Sc.C(tableTypes + ", BASE TABLE", true, ',', false, true);
                    }
                    else
                    {
                        typeList = Sc.C(tableTypes, true, ',', false, true);
                    }
                    List<Hc> list = new List<Hc>();
                    list.Add(this.GetTables(catalog, schema, table, typeList));
                    bool useCatalog = (this.Y().na() & 1) > 0;
                    bool useSchema = (this.Y().nv() & 1) > 0;
                    int maxTableNameLength = this.Y().nw();
                    // The query result is used directly only when catalogs and schemas are both in
                    // use, no name limit applies and XbV.T is false; otherwise rows are copied so
                    // these rules can be applied per row.
                    if (list.Count == 1 && useCatalog && useSchema && maxTableNameLength == 0 && !XbV.T)
                    {
                        this.resultSet = list[0];
                    }
                    else
                    {
                        XVz builder = new XVz();
                        builder.C(this.Y().x());
                        builder.QQz();
                        foreach (Hc current in list)
                        {
                            while (current.JO())
                            {
                                string rowCatalog = (string)current.JD(0);
                                string rowSchema = (string)current.JD(1);
                                string rowTable = (string)current.JD(2);
                                string rowType = (string)current.JD(3);
                                string remarks = (string)current.JD(4);
                                if (!useCatalog)
                                {
                                    rowCatalog = null;
                                }
                                if (!useSchema)
                                {
                                    rowSchema = null;
                                }
                                // A positive nw() is a limit on table name length; longer names
                                // are traced as a warning and left out.
                                if (maxTableNameLength > 0 && rowTable != null && rowTable.Length > maxTableNameLength)
                                {
                                    string message = string.Format("SQLTables The length of table name '{0}' is greater than {1}. Skipping table. Set SqlMaxTableNameLen to a higher value to include the table.", rowTable, maxTableNameLength);
                                    if (this.QQX() != null)
                                    {
                                        this.QQX().m(XVM.D, "Warning", message);
                                    }
                                }
                                else
                                {
                                    // With XbV.T set, rows of type BASE TABLE are reported as
                                    // TABLE.
                                    if (XbV.T && Sc.Cf("BASE TABLE", rowType))
                                    {
                                        rowType = "TABLE";
                                    }
                                    nVt nvt = new nVt();
                                    nvt.Add(rowCatalog);
                                    nvt.Add(rowSchema);
                                    nvt.Add(rowTable);
                                    nvt.Add(rowType);
                                    nvt.Add(remarks);
                                    builder.a(nvt);
                                }
                            }
                        }
                        this.resultSet = builder.U(this.connection.x());
                    }
                }
                // Any exception in the listing is traced and returned as XVS.B; resultSet may then
                // still hold an earlier value.
                this.DescribeColumns(this.resultSet.JV());
            }
            catch (Exception ex)
            {
                if (this.QQX() != null)
                {
                    this.QQX().m(XVM.D, "Error", ex.Message);
                }
                error = XVS.B.N(ex.Message);
            }
            return this.L(error);
        }
        /// <summary>
        /// Row count of the current result set from JX(), or -1 with no result set.
        /// </summary>
        internal int i()
        {
            if (this.resultSet != null)
            {
                return this.resultSet.JX();
            }
            return -1;
        }
        /// <summary>
        /// The tracer comes from the connection; with no connection it is null, which is why every
        /// trace call is guarded.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        internal override XVM QQX()
        {
            if (this.connection != null)
            {
                return this.connection.QQX();
            }
            return null;
        }
        /// <summary>
        /// Puts the implicit twin back into whichever descriptor slot holds n; only the first
        /// matching slot changes.
        /// </summary>
        internal void h(XVX n)
        {
            if (n == this.appParamDesc)
            {
                this.appParamDesc = this.implicitAppParamDesc;
                return;
            }
            if (n == this.appRowDesc)
            {
                this.appRowDesc = this.implicitAppRowDesc;
                return;
            }
            if (n == this.implParamDesc)
            {
                this.implParamDesc = this.implicitImplParamDesc;
                return;
            }
            if (n == this.implRowDesc)
            {
                this.implRowDesc = this.implicitImplRowDesc;
            }
        }
        /// <summary>
        /// Closes the result set, ignoring errors, and always sets it to null; the row updater gets
        /// d() and both row descriptors get ll(null) before the base cleanup.
        /// </summary>
        internal override int QQc()
        {
            base.j();
            int result;
            try
            {
                if (this.resultSet != null)
                {
                    this.resultSet.Je();
                }
            }
            catch
            {
            }
            finally
            {
                this.resultSet = null;
            }
            if (this.rowUpdater != null)
            {
                this.rowUpdater.d();
            }
            if (this.implRowDesc != null)
            {
                this.implRowDesc.ll(null);
            }
            if (this.appRowDesc != null)
            {
                this.appRowDesc.ll(null);
            }
            result = base.QQc();
            return result;
        }
        /// <summary>
        /// Returns the XDH state for column n (1-based), building it on first use from the result
        /// set column, the implementation record's type and the bound application record.
        /// </summary>
        XDH XVa.r(int n)
        {
            // The array is sized from the result set's column count the first time and set back to
            // null by DescribeColumns.
            if (this.columnStates == null)
            {
                RaS[] columns = this.resultSet.JV();
                if (columns == null)
                {
                    return null;
                }
                this.columnStates = new XDH[columns.Length];
            }
            // Callers exclude 0: SQLGetData rejects it and FetchRows skips records numbered 0.
            if (n > this.columnStates.Length)
            {
                return null;
            }
            XDH state = this.columnStates[n - 1];
            if (state == null)
            {
                RaS[] columns = this.resultSet.JV();
                if (columns == null)
                {
                    return null;
                }
                if (n > columns.Length)
                {
                    return null;
                }
                RaS column = columns[n - 1];
                state = new XDH();
                state.y = n;
                state.N = column.f();
                state.C = column;
                XVg implRecord = this.implRowDesc.R(n, false);
                // With no implementation record nothing is cached, so the lookup fails again on
                // every call.
                if (implRecord == null)
                {
                    return null;
                }
                state.gpn = (short)XDz.L(implRecord.gne, this.odbcVersion);
                XVg appRecord = this.appRowDesc.R(n, false);
                // An unbound column gets XVg.U(2) as k and 0 as d; a bound one copies its record's
                // t() and scale gnr.
                if (appRecord == null)
                {
                    state.k = XVg.U(2);
                    state.d = 0;
                }
                else
                {
                    state.k = appRecord.t();
                    state.d = appRecord.gnr;
                }
                this.columnStates[n - 1] = state;
            }
            return state;
        }
        /// <summary>
        /// Drops the cached state of column n so the next XVa.r call rebuilds it; negative numbers
        /// and a missing array are ignored.
        /// </summary>
        void XVa.U(int n)
        {
            if (this.columnStates == null)
            {
                return;
            }
            if (n <= -1)
            {
                return;
            }
            if (n <= this.columnStates.Length)
            {
                this.columnStates[n - 1] = null;
            }
        }
        /// <summary>
        /// Builds an INSERT from the rowset's columns on this helper statement: table name from the
        /// first column's R(), one column and one ? marker per column, skipping columns whose row-0
        /// indicator is -6. Columns A, B, C with B at -6 give INSERT INTO T (A, C) VALUES (?, ?).
        /// </summary>
        private XVQ InsertRows(Hc source, int codepage)
        {
            XVQ error = null;
            RaS[] columns = source.JV();
            if (columns.Length > 0)
            {
                string tableName = columns[0].R();
                StringBuilder stringBuilder = new StringBuilder();
                stringBuilder.Append("INSERT INTO ").Append(tableName).Append(" (");
                StringBuilder stringBuilder2 = new StringBuilder();
                for (int i = 0; i < columns.Length; i++)
                {
                    XVg record = this.appParamDesc.R(i + 1, true);
                    string columnName = columns[i].w();
                    if ((int)record.w(0) != -6)
                    {
                        if (stringBuilder2.Length > 0)
                        {
                            stringBuilder.Append(", ");
                            stringBuilder2.Append(", ");
                        }
                        stringBuilder.Append(columnName);
                        stringBuilder2.Append("?");
                    }
                }
                stringBuilder.Append(") VALUES (").Append(stringBuilder2).Append(")");
                // The parse result is also kept in error so it is returned when parsing fails.
                XVQ parseError = error = this.ParseStatement(stringBuilder.ToString(), codepage);
                // Execution goes ahead when parsing gave no error or a code-1 result, and uses
                // positional parameters (byName false).
                if (parseError == null || error.f() == 1)
                {
                    return this.ExecuteStatement(false);
                }
            }
            return error;
        }
        /// <summary>
        /// A null pattern matches everything. Single quotes are trimmed from both sides and a null
        /// value compares as empty. With metadataId 0, XDM.q compares names, except catalogs when
        /// base.B() is not 3; otherwise Sc.Cf is used.
        /// </summary>
        private bool NameMatches(string pattern, string value, bool isCatalog)
        {
            bool result;
            if (pattern == null)
            {
                result = true;
            }
            else
            {
                string text = pattern.Trim(new char[]
                {
                    '\''
                });
                string trimmedValue;
                if (value != null)
                {
                    trimmedValue = value.Trim(new char[]
                    {
                        '\''
                    });
                }
                else
                {
                    trimmedValue = string.Empty;
                }
                value = trimmedValue;
                bool useCaseSensitive = false;
                if (this.metadataId == 0)
                {
                    if (isCatalog)
                    {
                        if (base.B() == 3)
                        {
                            useCaseSensitive = true;
                        }
                    }
                    else
                    {
                        useCaseSensitive = true;
                    }
                }
                result = useCaseSensitive ? XDM.q(text, value) : Sc.Cf(text, value);
            }
            return result;
        }
        /// <summary>
        /// Starts with XVS.I, which a zero handle returns unchanged. A handle resolving to an XVX
        /// becomes the descriptor, unless requireExplicit is set and it has f() 1 without being the
        /// implicit one (XVS.E).
        /// </summary>
        private XVQ SetDescriptor(ref XVX descriptor, XVX implicitDescriptor, IntPtr handle, bool requireExplicit)
        {
            XVQ error = XVS.I;
            if (handle != IntPtr.Zero)
            {
                try
                {
                    XVX explicitDescriptor = XVY.E(handle) as XVX;
                    if (explicitDescriptor != null)
                    {
                        if (requireExplicit && explicitDescriptor.f() == 1 && explicitDescriptor != implicitDescriptor)
                        {
                            error = XVS.E;
                        }
                        else
                        {
                            descriptor = explicitDescriptor;
                            error = null;
                        }
                    }
                    else
                    {
                        // A handle that does not resolve to an XVX puts the implicit descriptor
                        // back but still returns XVS.I; an exception leaves the slot unchanged
                        // with XVS.I.
                        descriptor = implicitDescriptor;
                    }
                }
                catch
                {
                }
            }
            return error;
        }
        private string GetParameterName(ROz token)
        {
            string result;
            if (token != null && (token.r == Rkc.Identifier || token.r == Rkc.Parameter) && !string.IsNullOrEmpty(token.O))
            {
                string text = token.O;
                if (token.F)
                {
                    text = text.Trim(new char[]
                    {
                        '"'
                    });
                }
                if (text.StartsWith("@"))
                {
                    result = text.TrimStart(new char[]
                    {
                        '@'
                    });
                }
                else
                {
                    result = text;
                }
            }
            else
            {
                result = null;
            }
            return result;
        }
        /// <summary>
        /// Clears the collected put-data bytes (gnb) of parameters that pass the Y check, so
        /// FindPendingParameter asks for their data again at the next execution.
        /// </summary>
        private void ClearPutData()
        {
            foreach (XVg appRecord in this.appParamDesc.m())
            {
                if (appRecord != null)
                {
                    XVg implRecord = this.implParamDesc.R(appRecord.N(), false);
                    if (implRecord != null && appRecord.Y(appRecord.N()) && implRecord.gnb != null)
                    {
                        implRecord.gnb = null;
                    }
                }
            }
        }
        /// <summary>
        /// Builds the parameter list for one paramset row. It first checks for a data-at-execution
        /// parameter still without data and stops with that error; otherwise each implementation
        /// record numbered at or above firstParameter becomes one RbX.
        /// </summary>
        private unsafe XVQ BuildParameters(ROH rootStatement, int row, int firstParameter, bool byName, out Rbt parameters)
        {
            parameters = null;
            XVQ error = null;
            RMS<ROz> parameterTokens = null;
            // FindPendingParameter also sets pendingParameter and pendingRow, which SQLParamData
            // reads next.
            if ((error = this.FindPendingParameter(row)) != null)
            {
                return error;
            }
            parameters = new Rbt();
            foreach (XVg implRecord in this.implParamDesc.m())
            {
                // Marker tokens are built once, when the first record is reached, and indexed by
                // parameter number minus firstParameter.
                if (parameterTokens == null)
                {
                    RFb body = rootStatement.t();
                    parameterTokens = new RMS<ROz>();
                    if (body != null)
                    {
                        RYt<RkM> markers = body.N();
                        RYS<RkM> enumerator = markers.C();
                        try
                        {
                            while (enumerator.MoveNext())
                            {
                                RkM marker = enumerator.get_Current();
                                parameterTokens.Add(new ROz(marker.B(), false, null, null, Rkc.Identifier));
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
                }
                if (implRecord == null)
                {
                    continue;
                }
                if (implRecord.N() < firstParameter)
                {
                    continue;
                }
                int index = implRecord.N() - firstParameter;
                string name = null;
                // Name choice: with byName and gnt 0, the record's gnn without leading @; else the
                // marker token at that position, skipped when it gives no name; else, with the
                // QueryPassthrough option, the parameter number as text such as 3; otherwise the
                // parameter is left out.
                if (byName && implRecord.gnt == 0)
                {
                    name = implRecord.gnn.TrimStart(new char[]
                    {
                        '@'
                    });
                }
                else if (index > -1 && index < parameterTokens.get_Count())
                {
                    ROz token = parameterTokens.get_Item(index);
                    string tokenName = this.GetParameterName(token);
                    if (string.IsNullOrEmpty(tokenName))
                    {
                        continue;
                    }
                    name = tokenName;
                }
                else
                {
                    if (!this.Y().x().pQ("QueryPassthrough", false))
                    {
                        continue;
                    }
                    name = string.Format("{0}", implRecord.N());
                }
                XVg appRecord = this.appParamDesc.R(implRecord.N(), false);
                int bindOffset = 0;
                // The bind offset is read as an int from the offset pointer when one is set, and
                // applied to every bound read for this row.
                if (this.appParamDesc.B() != IntPtr.Zero)
                {
                    XVY.Y<int>(this.appParamDesc.B(), 0, out bindOffset, 0);
                }
                object value = null;
                // Records with V 4 get no input value and are sent with null.
                if (implRecord.V != 4)
                {
                    // Data-at-execution parameters take their bytes from gnb: wide (-8) and narrow
                    // (1) C types are decoded with the matching encoding, other types go through
                    // XDc. Missing bytes return XVS.Bz at once.
                    if (appRecord.Y(row))
                    {
                        if (implRecord.gnb == null)
                        {
                            return XVS.Bz;
                        }
                        switch (appRecord.A)
                        {
                            case -8:
                                value = XVY.j(XVt.gmv).GetString(implRecord.gnb.ToArray());
                                break;
                            case 1:
                                value = XVY.j(Math.Max(0, XVt.Q)).GetString(implRecord.gnb.ToArray());
                                break;
                            default:
                            {
                                byte[] data = implRecord.gnb.ToArray();
                                fixed (byte* ptr = data)
                                {
                                    error = new XDc().m((XDi)appRecord.A, new IntPtr((void*)ptr), 0, data.Length, this.odbcVersion, out value, this.codepage);
                                }
                                break;
                            }
                        }
                    }
                    else
                    {
                        int encoding = 0;
                        if (appRecord.A == -8)
                        {
                            encoding = XVt.gmv;
                        }
                        else if (appRecord.A == 1)
                        {
                            encoding = XVt.Q;
                        }
                        // Bound parameters are read from the application buffer for this row using
                        // the descriptor's bind type j() and the bind offset; a read error is
                        // passed to P and the parameter is still added with whatever value was
                        // returned.
                        if (appRecord != null && (error = appRecord.r(this.appParamDesc.j(), row, bindOffset, this.odbcVersion, out value, encoding)) != null)
                        {
                            this.P(error);
                        }
                    }
                }
                // Timestamp values become tp with kind 0 and the fraction field divided by 100.
                if (value is XDw)
                {
                    XDw timestamp = (XDw)value;
                    value = new tp((int)timestamp.P, (int)timestamp.m, (int)timestamp.C, (int)timestamp.k, (int)timestamp.j, (int)timestamp.R);
                    ((tp)value).m((long)(timestamp.gpo / 100u));
                    ((tp)value).PP(0);
                }
                else if (value is XDF)
                {
                    // Date values become tp with kind 1.
                    XDF date = (XDF)value;
                    value = new tp((int)date.l, (int)date.H, (int)date.V);
                    ((tp)value).PP(1);
                }
                else if (value is XDY)
                {
                    XDY time = (XDY)value;
                    // Times become ticks at 10,000,000 per second plus RXp.E: 01:02:03 gives
                    // 3,600e7 + 120e7 + 3e7 = 37,230,000,000 before the offset.
                    long ticks = time.u * 10000000L * 3600L + time.A * 10000000L * 60L + time.e * 10000000L + RXp.E;
                    value = new tp(ticks, false);
                    ((tp)value).PP(2);
                }
                else if (value is XDO)
                {
                    // XDO values use the bound scale gnr in the XDg conversion; XDk values need no
                    // scale.
                    value = XDg.yy((XDO)value, appRecord.gnr);
                }
                else if (value is XDk)
                {
                    value = XDg.Y((XDk)value);
                }
                else if (this.normalizeBitAsBool && appRecord.gne == -7 && value != null)
                {
                    // When bit normalisation is enabled, a SQL_C_BIT value is sent as a boolean;
                    // any non-zero value is true.
                    value = Convert.ToInt32(value) != 0;
                }
                else if (value is byte[])
                {
                    // Byte arrays are wrapped in ngV.
                    value = new ngV((byte[])value);
                }
                // typeFlag is the negation of XVn.L for the C type and is passed to the RbX
                // constructor.
                bool typeFlag = !XVn.L((int)appRecord.gne);
                RbX parameter;
                // V 1 gives direction 0; 2 and 4 give direction 1, both with type 16; other values
                // use the two-argument RbX constructor.
                switch (implRecord.V)
                {
                    case 1:
                        parameter = new RbX(name, 16, 0, value, typeFlag);
                        break;
                    case 2:
                        parameter = new RbX(name, 16, 1, value, typeFlag);
                        break;
                    case 4:
                        parameter = new RbX(name, 16, 1, value, typeFlag);
                        break;
                    default:
                        parameter = new RbX(name, value);
                        break;
                }
                // The data type defaults to 16; with an application record the C type is mapped to
                // a SQL type (default 12) and then to a provider type (default 16).
                int dataType = 16;
                if (appRecord != null)
                {
                    int sqlType = XVn.B(XVj.gmr, XVj.gmq, appRecord.gne, 12);
                    int providerType = XVn.B(XVj.gmq, XVj.gmp, sqlType, 16);
                    dataType = providerType;
                }
                parameter.h(dataType);
                parameters.Add(parameter);
            }
            return error;
        }
        /// <summary>
        /// Copies values back for parameters with V 4 from the first row of the results, writing
        /// each into its bound application buffer through XDg.J.
        /// </summary>
        private XVQ ReadOutputParameters(ROH rootStatement, ref Hc results)
        {
            XVQ error = null;
            // Runs only when rootStatement.Y() is true, a body exists and the results carry column
            // metadata.
            if (rootStatement.Y() && rootStatement.t() != null)
            {
                if (results != null && results.JV() != null)
                {
                    RYt<RkM> markers = rootStatement.t().N();
                    List<int> columnIndexes = new List<int>();
                    iD map = new iD(results.JV());
                    // Column positions are found by name before the rows are read: gnn when gnt is
                    // 0, else the marker at position N()-1; leading @ is trimmed and names missing
                    // from the results give -1.
                    foreach (XVg implRecord in this.implParamDesc.m())
                    {
                        int columnIndex = -1;
                        if (implRecord != null && implRecord.V == 4)
                        {
                            string name;
                            if (implRecord.gnt == 0)
                            {
                                name = implRecord.gnn;
                            }
                            else
                            {
                                int index = implRecord.N() - 1;
                                if (index >= 0 && index < markers.get_Count())
                                {
                                    RkM marker = markers.h(index);
                                    name = marker.B();
                                }
                                else
                                {
                                    name = null;
                                }
                            }
                            if (name != null)
                            {
                                name = name.TrimStart(new char[]
                                {
                                    '@'
                                });
                                if (((pY<RaS>)map).j(name))
                                {
                                    columnIndex = map.U(name, null);
                                }
                            }
                        }
                        columnIndexes.Add(columnIndex);
                    }
                    // The results are wrapped in XDl, and the wrapper replaces the caller's
                    // reference.
                    results = new XDl(results);
                    if (results.JO())
                    {
                        foreach (XVg implRecord in this.implParamDesc.m())
                        {
                            int columnIndex = columnIndexes[(implRecord == null) ? 0 : implRecord.N()];
                            if (columnIndex != -1)
                            {
                                object value = results.JD(columnIndex);
                                XVg appRecord = this.appParamDesc.R(implRecord.N(), false);
                                int bindOffset = 0;
                                if (this.appParamDesc.B() != IntPtr.Zero)
                                {
                                    XVY.Y<int>(this.appParamDesc.B(), 0, out bindOffset, 0);
                                }
                                // A new writer is made per value with maxLength, the bind offset,
                                // the culture, the ODBC version and the wide encoding.
                                XDg valueWriter = new XDg(this.maxLength, (ulong)bindOffset, this.culture, this.odbcVersion, XVt.gmv);
                                IntPtr dataPtr;
                                IntPtr lengthPtr;
                                error = valueWriter.J(value, (XDa)implRecord.gne, (XDi)appRecord.gne, appRecord.t(), appRecord.gnr, appRecord.gng, 0, (int)appRecord.O, out dataPtr, appRecord.G(), 0, out lengthPtr, 0);
                                if (error != null)
                                {
                                    this.P(error);
                                }
                            }
                        }
                        // JW(-1) is called after the values are copied, and only when the first
                        // JO() call returned true.
                        results.JW(-1);
                    }
                }
            }
            return error;
        }
        /// <summary>
        /// Runs one parameter set: builds the parameters, clears put-data bytes, takes a command
        /// and runs it, through the connection's nm() object for some statement bodies when B().L()
        /// is true and the offline option is false.
        /// </summary>
        private XVQ ExecuteSingle(ROH rootStatement, int row, int maxRows, bool byName, out Hc results, ref int firstParameter)
        {
            results = null;
            XVQ error = null;
            int parameterStart = firstParameter;
            Rbt parameters;
            if ((error = this.BuildParameters(rootStatement, row, parameterStart, byName, out parameters)) != null)
            {
                return error;
            }
            this.ClearPutData();
            // A command kept by SQLPrepare is used once and then released; otherwise the settings'
            // factory makes one from the statement text, and a factory failure returns XVS.Bx.
            if (this.preparedCommand == null)
            {
                gQ factory = this.Y().x().gn();
                try
                {
                    this.command = factory.pA(this.Y().x(), 1, rootStatement.f());
                }
                catch (Exception ex)
                {
                    return XVS.Bx.N(ex.Message);
                }
            }
            else
            {
                this.command = this.preparedCommand;
                this.preparedCommand = null;
            }
            RFb body = rootStatement.t();
            // A negative maxRows is passed as 0.
            this.command.L((maxRows >= 0) ? maxRows : 0);
            this.command.w(parameters);
            if (!this.connection.x().PB())
            {
                Z(this.Y(), this.command.AM());
            }
            // The offline option and B().L() together decide whether the nm() path is tried at
            // all.
            bool offline = this.Y().x().pQ("offline", false);
            bool useCache = this.Y().B().L().HasValue && this.Y().B().L().Value;
            try
            {
                if (useCache && !offline)
                {
                    // For ROg bodies nm().q is tried first; when it fails or returns null the
                    // command runs instead.
                    if (body is ROg)
                    {
                        try
                        {
                            if (this.QQX() != null)
                            {
                                this.QQX().m(XVM.h, null, "Executing MSCache query: {0}", new object[]
                                {
                                    rootStatement.f()
                                });
                            }
                            results = this.Y().nm().q(body as ROg, parameters);
                            if (results != null && this.QQX() != null)
                            {
                                this.QQX().m(XVM.h, null, "Executed MSCache query success.");
                            }
                        }
                        catch (Exception ex)
                        {
                            if (this.QQX() != null)
                            {
                                this.QQX().m(XVM.h, null, "Executed MSCache query failed: {0}", new object[]
                                {
                                    ex.Message
                                });
                            }
                        }
                        if (results == null)
                        {
                            results = this.command.uH(this.command.Wp());
                        }
                    }
                    else if (body is RwH || body is Rkn || body is Rwj)
                    {
                        // For RwH, Rkn and Rwj bodies the command always runs first and then the
                        // matching nm() call is made with the same parameters; a failure there is
                        // traced and nm().w receives the body's SV().
                        results = this.command.uH(this.command.Wp());
                        try
                        {
                            Hc cacheResult = null;
                            if (this.QQX() != null)
                            {
                                this.QQX().m(XVM.h, null, "Executing MSCache update: {0}", new object[]
                                {
                                    rootStatement.f()
                                });
                            }
                            if (body is RwH)
                            {
                                cacheResult = this.Y().nm().t(body as RwH, parameters);
                            }
                            else if (body is Rkn)
                            {
                                cacheResult = this.Y().nm().m(body as Rkn, parameters);
                            }
                            else if (body is Rwj)
                            {
                                cacheResult = this.Y().nm().i(body as Rwj, parameters);
                            }
                            if (cacheResult != null && cacheResult.JX() > 0 && this.QQX() != null)
                            {
                                this.QQX().m(XVM.h, null, "Executed MSCache update success.");
                            }
                        }
                        catch (Exception ex)
                        {
                            if (this.QQX() != null)
                            {
                                this.QQX().m(XVM.h, null, "Executed MSCache update failed: {0}", new object[]
                                {
                                    ex.Message
                                });
                            }
                            this.Y().nm().w(body.SV());
                        }
                    }
                    else
                    {
                        results = this.command.uH(this.command.Wp());
                    }
                }
                else
                {
                    results = this.command.uH(this.command.Wp());
                }
            }
            catch (Exception ex)
            {
                // Any exception while running becomes an XVQ with code -1 and state HY000.
                error = new XVQ(-1, "HY000", ex.Message);
            }
            // If command.Wu() is true after running, the cursor is closed and the cancel error (Bk
            // under ODBC 3, W otherwise) replaces the result.
            if (this.command != null && this.command.Wu())
            {
                this.CloseCursor();
                return (this.odbcVersion == 3) ? XVS.Bk : XVS.W;
            }
            return error;
        }
        /// <summary>
        /// Runs a paramset larger than one row as batches. With a positive BatchSize option the
        /// batch is run, closed and reopened every BatchSize rows: 10 rows with size 4 run at rows
        /// 4 and 8 and once at the end.
        /// </summary>
        private XVQ ExecuteBatch(ROH rootStatement, int row, int maxRows, bool byName, out Hc results, ref int firstParameter)
        {
            results = null;
            XVQ error = null;
            XVQ firstError = null;
            int rowCount = 0;
            ll batch = null;
            // A BatchSize of 0, the default, puts every row into one batch.
            int batchSize = this.connection.x().pp("BatchSize", 0);
            if ((error = this.OpenBatch(ref batch)) != null)
            {
                return error;
            }
            try
            {
                // Loop starts at the given row and ends at the application parameter descriptor's
                // t() size.
                int paramsetSize = this.appParamDesc.t();
                while (row < paramsetSize)
                {
                    // A failure while cycling the batch keeps only the first error, and rows keep
                    // being added.
                    if (batchSize > 0 && row != 0 && row % batchSize == 0)
                    {
                        if ((error = this.ExecuteBatchCommands(batch, ref rowCount)) != null && firstError == null)
                        {
                            firstError = error;
                        }
                        if ((error = this.CloseBatch(ref batch)) != null && firstError == null)
                        {
                            firstError = error;
                        }
                        if ((error = this.OpenBatch(ref batch)) != null && firstError == null)
                        {
                            firstError = error;
                        }
                    }
                    // A row that cannot be built returns its error at once; finally still closes
                    // the batch, and the row count result is not created.
                    if ((error = this.AddBatchRow(batch, row, firstParameter, byName)) != null)
                    {
                        return error;
                    }
                    row++;
                }
                this.ClearPutData();
                if ((error = this.ExecuteBatchCommands(batch, ref rowCount)) != null && firstError == null)
                {
                    firstError = error;
                }
            }
            finally
            {
                // Closing always runs, so the batch object is released after any exception or
                // early return.
                if ((error = this.CloseBatch(ref batch)) != null && firstError == null)
                {
                    firstError = error;
                }
            }
            // Counts from every run are summed into one row-count result set.
            if ((error = this.CreateRowCountResult(ref results, rowCount)) != null && firstError == null)
            {
                firstError = error;
            }
            return firstError;
        }
        /// <summary>
        /// Gets a batch from the connection settings for the statement body; an RnY batch also
        /// receives the whole statement through WV.
        /// </summary>
        private XVQ OpenBatch(ref ll batch)
        {
            XVQ error = null;
            try
            {
                batch = this.connection.x().MV(this.statement.t());
                if (batch is RnY)
                {
                    ((RnY)batch).WV(this.statement);
                }
            }
            catch (Exception ex)
            {
                error = new XVQ(-1, "HY000", Sc.jH(ex));
            }
            return error;
        }
        /// <summary>
        /// Builds this row's parameters the same way single execution does and adds them with the
        /// statement to the batch.
        /// </summary>
        private XVQ AddBatchRow(ll batch, int row, int firstParameter, bool byName)
        {
            XVQ error;
            Rbt parameters;
            if ((error = this.BuildParameters(this.statement, row, firstParameter, byName, out parameters)) != null)
            {
                return error;
            }
            try
            {
                batch.QA(this.statement, parameters);
            }
            catch (Exception ex)
            {
                error = new XVQ(-1, "HY000", Sc.jH(ex));
            }
            return error;
        }
        /// <summary>
        /// Adds the per-command counts from pp() to rowCount, then checks pW(i) for each command.
        /// With several failures the earlier ones are passed to L and the last is returned.
        /// </summary>
        private XVQ ExecuteBatchCommands(ll batch, ref int rowCount)
        {
            int commandCount;
            try
            {
                int[] counts = batch.pp();
                for (int i = 0; i < counts.Length; i++)
                {
                    rowCount += counts[i];
                }
                commandCount = counts.Length;
            }
            catch (Exception ex)
            {
                return new XVQ(-1, "HY000", Sc.jH(ex));
            }
            XVQ error = null;
            for (int i = 0; i < commandCount; i++)
            {
                Exception commandError = batch.pW(i);
                XVQ current = (commandError == null) ? null : XVS.B.N(Sc.jH(commandError));
                if (current != null)
                {
                    if (error != null)
                    {
                        this.L(error);
                    }
                    error = current;
                }
            }
            return error;
        }
        /// <summary>
        /// Close errors use code 1, unlike the code -1 of open, add and run failures; an RnY batch
        /// also gets nF(). batch is set to null in every case.
        /// </summary>
        private XVQ CloseBatch(ref ll batch)
        {
            XVQ error = null;
            try
            {
                batch.pQ();
            }
            catch (Exception ex)
            {
                error = new XVQ(1, "HY000", Sc.jH(ex));
            }
            if (batch is RnY)
            {
                try
                {
                    ((RnY)batch).nF();
                }
                catch (Exception ex)
                {
                    if (error == null)
                    {
                        error = new XVQ(1, "HY000", Sc.jH(ex));
                    }
                }
            }
            batch = null;
            return error;
        }
        /// <summary>
        /// Wraps the summed row count in a new result built from the connection settings.
        /// </summary>
        private XVQ CreateRowCountResult(ref Hc results, int rowCount)
        {
            XVQ error = null;
            try
            {
                results = new Rlc(this.connection.x(), null).m(rowCount).m();
            }
            catch (Exception ex)
            {
                error = new XVQ(1, "HY000", Sc.jH(ex));
            }
            return error;
        }
        /// <summary>
        /// True only when the table name is msysconf in any case and exactly two columns are
        /// selected, both named config or nvalue in any case.
        /// </summary>
        private bool IsMSysConfQuery(ROw query)
        {
            bool isMSysConf = false;
            bool hasConfigColumns = false;
            string tableName = query.L();
            if (tableName != null && tableName.ToLowerInvariant().Equals("msysconf"))
            {
                isMSysConf = true;
            }
            RYt<RYM> columns = query.Sc();
            if (columns.P() == 2)
            {
                hasConfigColumns = true;
            }
            if (isMSysConf && hasConfigColumns)
            {
                RYS<RYM> enumerator = columns.C();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        string columnName = enumerator.get_Current().G().ToLowerInvariant();
                        if (!columnName.Equals("config") && !columnName.Equals("nvalue"))
                        {
                            hasConfigColumns = false;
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
            return isMSysConf && hasConfigColumns;
        }
        /// <summary>
        /// Normal execution looks parameters up by name; InsertRows calls ExecuteStatement directly
        /// with false.
        /// </summary>
        private XVQ Execute()
        {
            return this.ExecuteStatement(true);
        }
        /// <summary>
        /// Runs the parsed statement with the bound parameters and sets up the result set, output
        /// parameters and status arrays.
        /// </summary>
        private XVQ ExecuteStatement(bool byName)
        {
            // The old result set is not closed here; the out argument below replaces the
            // reference.
            this.ResetResults(false);
            // One slot per paramset row, but only slot 0 receives a result, so status entries
            // after the first are written as 0.
            XVQ[] rowErrors = new XVQ[this.appParamDesc.t()];
            if (this.appParamDesc.t() > 0 && this.statement != null)
            {
                int firstParameter = 1;
                // A paramset of 1 runs one command; a larger one runs as batches.
                if (this.appParamDesc.t() == 1)
                {
                    rowErrors[0] = this.ExecuteSingle(this.statement, 0, 0, byName, out this.resultSet, ref firstParameter);
                }
                else
                {
                    rowErrors[0] = this.ExecuteBatch(this.statement, 0, 0, byName, out this.resultSet, ref firstParameter);
                }
                // With a result set, output parameters are copied back, a new row updater is made
                // over the final result set, and the implementation row descriptor is refilled.
                if (this.resultSet != null)
                {
                    this.ReadOutputParameters(this.statement, ref this.resultSet);
                    this.rowUpdater = new Ree(this.Y().x(), this.resultSet);
                    this.DescribeColumns(this.resultSet.JV());
                }
                // Row status entries are 2 bytes each, hence the j * 2 offset; 0 marks success and
                // 5 an error.
                if (this.implParamDesc.R() != IntPtr.Zero)
                {
                    for (int j = 0; j < rowErrors.Length; j++)
                    {
                        short status = (rowErrors[j] == null) ? (short)0 : (short)5;
                        XVY.E(status, this.implParamDesc.R(), j * 2);
                    }
                }
                // The processed-count pointer receives the paramset size.
                if (this.implParamDesc.s() != IntPtr.Zero)
                {
                    XVY.Jq(this.appParamDesc.t(), this.implParamDesc.s(), 0);
                }
            }
            return rowErrors[0];
        }
        /// <summary>
        /// Sets every field to its starting value and creates the four descriptors from the
        /// connection.
        /// </summary>
        private void Initialize(Xba n)
        {
            this.connection = n;
            this.command = null;
            this.resultSet = null;
            this.nativeTypes = null;
            this.statement = null;
            this.codepage = 0;
            this.cancelled = false;
            this.pendingParameter = -1;
            this.pendingRow = -1;
            this.cursorName = null;
            // Each descriptor slot and its implicit twin start as the same object; application
            // descriptors get R(1), implementation ones R(2), and both row descriptors get
            // ll(this).
            this.implicitAppParamDesc = (this.appParamDesc = n.Z());
            this.appParamDesc.R(1);
            this.implicitAppRowDesc = (this.appRowDesc = n.Z());
            this.appRowDesc.ll(this);
            this.appRowDesc.R(1);
            this.asyncEnable = 0;
            this.cursorScrollable = 0;
            this.cursorSensitivity = -2;
            this.cursorType = 0;
            this.enableAutoIpd = 0;
            this.fetchBookmarkPtr = IntPtr.Zero;
            this.implicitImplParamDesc = (this.implParamDesc = n.Z());
            this.implParamDesc.R(2);
            this.implicitImplRowDesc = (this.implRowDesc = n.Z());
            this.implRowDesc.ll(this);
            this.implRowDesc.R(2);
            this.keysetSize = 0;
            this.maxLength = 0;
            this.maxRows = 0;
            this.metadataId = 0;
            this.noScan = 0;
            this.queryTimeout = 0;
            // retrieveData starts at 1 while the other attribute fields start at 0, except
            // cursorSensitivity at -2.
            this.retrieveData = 1;
            this.simulateCursor = 0;
            this.useBookmarks = 0;
            this.rowsetSize = 0;
            // The ODBC version is read once here and guides type mapping and error choice for the
            // life of the statement.
            this.odbcVersion = this.connection.Y().U();
            this.gkb = (this.connection.gky < XVM.D);
            try
            {
                // An unknown culture name leaves culture null instead of failing construction.
                if (!string.IsNullOrEmpty(this.connection.B().q()))
                {
                    this.culture = CultureInfo.GetCultureInfo(this.connection.B().q());
                }
            }
            catch (Exception)
            {
                this.culture = null;
            }
            if (this.Y().x() != null)
            {
                // Native type lookups and bit normalisation are read from the settings once, at
                // construction.
                if (this.Y().x().pQ("SupportNativeDataType", false))
                {
                    this.nativeTypes = this.Y().x().Pm();
                }
                if (this.Y().x().pQ("AllowNormalizeBitAsBool", false))
                {
                    this.normalizeBitAsBool = true;
                }
            }
        }
        /// <summary>
        /// Fetches one rowset into the bound buffers and writes row statuses and the processed
        /// count. With maxRows 0 the row count is the rowset size, otherwise the smaller of the
        /// two: rowset 10 with maxRows 3 fetches 3 rows.
        /// </summary>
        private unsafe int FetchRows(byte* rowsFetched, byte* rowStatus)
        {
            // Leftover SQLGetData pieces from the previous row are dropped before moving on.
            this.ResetColumnStates();
            if (this.resultSet == null)
            {
                return this.L(XVS.BD);
            }
            // After SQLCancel every fetch fails with the cancel error until SQLExecute or a reset
            // clears the flag.
            if (this.cancelled)
            {
                return this.L((this.odbcVersion == 3) ? XVS.Bk : XVS.W);
            }
            XVV valueConverter = null;
            StringBuilder stringBuilder = null;
            ulong bindOffset = 0UL;
            int bindType = this.appRowDesc.j();
            int rowCount = (this.maxRows == 0) ? this.appRowDesc.t() : Math.Min(this.appRowDesc.t(), this.maxRows);
            int errorRows = 0;
            int processedRows = 0;
            for (int row = 0; row < rowCount; row++)
            {
                XVQ rowError = null;
                XVQ columnError = null;
                // A fresh trace builder is made per row and handed to the converter if it already
                // exists.
                if (!this.gkb)
                {
                    stringBuilder = new StringBuilder();
                    if (valueConverter != null)
                    {
                        valueConverter.w(stringBuilder);
                    }
                }
                try
                {
                    // A failed earlier advance or no further row gives XVS.BO; on the first row
                    // that ends the call at once without writing statuses or counts.
                    if (this.fetchFailed || !this.resultSet.JO())
                    {
                        rowError = XVS.BO;
                        if (row == 0)
                        {
                            return this.L(rowError);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An exception from the result set sets fetchFailed, so later rows and later
                    // calls report XVS.BO.
                    this.fetchFailed = true;
                    rowError = XVS.B.N(ex.Message);
                    if (stringBuilder != null)
                    {
                        stringBuilder.Append("Fetching Next Row Error:").Append(rowError.C());
                    }
                }
                if (rowError == null)
                {
                    // The row updater's f() runs for each row fetched, before any column is
                    // converted.
                    if (this.rowUpdater != null)
                    {
                        this.rowUpdater.f();
                    }
                    int columnCount = this.resultSet.Jc();
                    foreach (XVg appRecord in this.appRowDesc.m())
                    {
                        XVQ error = null;
                        if (appRecord == null)
                        {
                            continue;
                        }
                        // Records numbered 0 are skipped, and the first record past the result's
                        // column count ends the column loop for this row.
                        if (appRecord.N() == 0)
                        {
                            continue;
                        }
                        if (appRecord.N() > columnCount)
                        {
                            break;
                        }
                        XVg implRecord = this.implRowDesc.R(appRecord.N(), false);
                        // The converter is set up once per call, at the first bound column: it
                        // gets the bind type and the offset read from the bind offset pointer,
                        // which is reused for every later row.
                        if (valueConverter == null)
                        {
                            if (this.appRowDesc.B() != IntPtr.Zero)
                            {
                                try
                                {
                                    bindOffset = XVY.f((byte*)(void*)this.appRowDesc.B());
                                }
                                catch
                                {
                                    error = XVS.B.N("The memory of SQL_ATTR_ROW_BIND_OFFSET_PTR could not be 'read'");
                                }
                            }
                            valueConverter = this.GetConverter(this.odbcVersion, this.maxLength, this.culture);
                            valueConverter.E((uint)bindType);
                            valueConverter.i(bindOffset);
                            valueConverter.w(stringBuilder);
                        }
                        if (error == null)
                        {
                            XDH state = ((XVa)this).r(appRecord.N());
                            if (state == null)
                            {
                                error = XVS.BE;
                            }
                            if (error == null)
                            {
                                // A target type of 99 takes the column's default C type from its
                                // state.
                                int targetType = (appRecord.gne == 99) ? state.gpn : appRecord.gne;
                                // The row index is passed with the base buffer so the converter
                                // can address this row's slot.
                                int written = valueConverter.M(this.resultSet, state, targetType, row, (byte*)(void*)appRecord.gng, appRecord.O, appRecord, implRecord);
                                if (written == XVV.A)
                                {
                                    error = valueConverter.QQM();
                                }
                                else if (state.M != null)
                                {
                                    error = XVS.Bq;
                                }
                                if (error == null || error.f() != -1)
                                {
                                    if (appRecord.G() == IntPtr.Zero)
                                    {
                                        // Without an indicator buffer a NULL value (written == -1)
                                        // cannot be reported, so the row fails and the remaining
                                        // columns of the row are skipped.
                                        if (written == -1)
                                        {
                                            error = XVS.BW;
                                            this.P(error);
                                            columnError = error;
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        try
                                        {
                                            // The indicator address is the base plus bind offset
                                            // plus row times stride, the stride being the bind
                                            // type when positive or the pointer size otherwise:
                                            // bind type 24, row 2 gives 48; on 64-bit column-wise,
                                            // row 2 gives 16.
                                            XVY.JU(written, (byte*)(void*)appRecord.G() + bindOffset, row * ((bindType > 0) ? bindType : IntPtr.Size));
                                        }
                                        catch
                                        {
                                            error = XVS.u.N("The memory of strLen_or_Ind can't be written");
                                            this.P(error);
                                            columnError = error;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        if (error != null)
                        {
                            this.P(error);
                            // Errors with code -1 fail the row; others are only passed to P and
                            // the row stays successful.
                            if (error.f() == -1)
                            {
                                columnError = error;
                            }
                        }
                    }
                }
                else
                {
                    this.P(rowError);
                }
                short status;
                // Row status is 0 for success, 3 for no data and 5 for an error; success and error
                // rows count as processed, no-data rows do not.
                if (rowError == null && columnError == null)
                {
                    status = 0;
                    processedRows++;
                }
                else if (XVS.BO.Equals(rowError))
                {
                    status = 3;
                }
                else
                {
                    status = 5;
                    processedRows++;
                    errorRows++;
                }
                // Status entries are 2 bytes, written at row * 2; a write fault is only noted in
                // the trace.
                if (rowStatus != null)
                {
                    try
                    {
                        XVY.h(status, rowStatus, row * 2);
                    }
                    catch
                    {
                        if (stringBuilder != null)
                        {
                            stringBuilder.AppendLine("Internal Warning: Unable to write the ptrArrayStatus");
                        }
                    }
                }
                // The descriptor's status array gets the same value as the caller's array.
                if (this.implRowDesc.R() != IntPtr.Zero)
                {
                    try
                    {
                        XVY.E(status, this.implRowDesc.R(), row * 2);
                    }
                    catch
                    {
                        if (stringBuilder != null)
                        {
                            stringBuilder.AppendLine("Internal Warning: Unable to write the SQL_ATTR_ROW_STATUS_PTR");
                        }
                    }
                }
                if (stringBuilder != null)
                {
                    if (rowError != null)
                    {
                        stringBuilder.AppendLine(rowError.C());
                    }
                    string statusText = "SQL_ROW_SUCCESS";
                    if (5 == status)
                    {
                        statusText = "SQL_ROW_ERROR";
                    }
                    if (3 == status)
                    {
                        statusText = "SQL_ROW_NOROW";
                    }
                    if (this.QQX() != null)
                    {
                        this.QQX().m(XVM.q, null, statusText + ", " + stringBuilder.ToString());
                    }
                }
                // Any row-level error, including running out of rows, stops the rowset after its
                // status is written.
                if (rowError != null)
                {
                    break;
                }
            }
            // Processed rows are written to the caller's pointer and to the descriptor's
            // rows-processed pointer; faults are only noted in the trace.
            if (rowsFetched != null)
            {
                try
                {
                    XVY.JU(processedRows, rowsFetched, 0);
                }
                catch
                {
                    if (stringBuilder != null)
                    {
                        stringBuilder.AppendLine("Internal Warning: Unable to write the ptrRowsProcessed");
                    }
                }
            }
            if (this.implRowDesc.s() != IntPtr.Zero)
            {
                try
                {
                    XVY.Jq(processedRows, this.implRowDesc.s(), 0);
                }
                catch
                {
                    if (stringBuilder != null)
                    {
                        stringBuilder.AppendLine("Internal Warning: Unable to write the SQL_ATTR_ROW_PROCESSED_PTR");
                    }
                }
            }
            XVQ result;
            // With one row, a failed row turns the last diagnostic in base.U into code -1. With
            // more rows: no errors give success, all processed rows failing gives -1, and some
            // failing gives code 1, e.g. 2 errors out of 5 rows.
            if (rowCount == 1)
            {
                if (errorRows == 0)
                {
                    result = null;
                }
                else
                {
                    result = base.U[base.U.Count - 1];
                    base.U.RemoveAt(base.U.Count - 1);
                    result = new XVQ(-1, result.x(), result.C());
                }
            }
            else if (errorRows == 0)
            {
                result = null;
            }
            else if (errorRows == processedRows)
            {
                // The last diagnostic is taken out of base.U and issued again with the new code,
                // so it is reported once.
                result = base.U[base.U.Count - 1];
                base.U.RemoveAt(base.U.Count - 1);
                result = new XVQ(-1, result.x(), result.C());
            }
            else
            {
                result = base.U[base.U.Count - 1];
                base.U.RemoveAt(base.U.Count - 1);
                result = new XVQ(1, result.x(), result.C());
            }
            return this.L(result);
        }
        /// <summary>
        /// Fills the implementation row descriptor with one record per result column.
        /// </summary>
        private void DescribeColumns(RaS[] columns)
        {
            if (columns != null)
            {
                // Ordinals may start at 0 or at 1: when the first column's m() is 0 or less, every
                // ordinal is raised by one, so 0, 1, 2 become 1, 2, 3.
                bool zeroBased = true;
                if (columns != null && columns.Length > 0)
                {
                    int firstOrdinal = columns[0].m();
                    if (firstOrdinal > 0)
                    {
                        zeroBased = false;
                    }
                }
                for (int i = 0; i < columns.Length; i++)
                {
                    RaS column = columns[i];
                    int ordinal = column.m();
                    if (zeroBased)
                    {
                        ordinal++;
                    }
                    XVg record = this.implRowDesc.R(ordinal, true);
                    this.FillColumnDescriptor(record, column);
                }
            }
            // Column states are dropped even when columns is null, so the next fetch rebuilds them
            // for the new result.
            this.columnStates = null;
        }
        /// <summary>
        /// Maps one provider column to ODBC descriptor fields. The provider type becomes a SQL
        /// type, and size, precision, scale, display size and octet length are derived in turn
        /// through XVn.Y, each step feeding the next.
        /// </summary>
        private void FillColumnDescriptor(XVg record, RaS column)
        {
            if (column != null)
            {
                // Provider types without a mapping fall back to 12.
                int providerType = XVn.B(XVj.gmp, XVj.gmq, column.f(), 12);
                int sqlType = XVn.h(providerType, this.odbcVersion, column.d(), this.Y().B());
                // A SQL type of 0 throws SystemException, which ends SQLColAttribute,
                // SQLDescribeCol or the catalog call that triggered it.
                if (sqlType == 0)
                {
                    throw new SystemException(az.R("Invalid data type", new object[0]));
                }
                XVU typeInfo = new XVU();
                XVn.N(sqlType, ref typeInfo);
                // The starting size comes from the provider type, the column's d() and v().
                long columnSize = XVn.f(providerType, (long)column.d(), column.v());
                // When the SQL type differs from the provider type the size first goes through Y
                // with the provider type, then always with the SQL type, and then through XVn.L
                // with CC() and the connection.
                if (sqlType != providerType)
                {
                    columnSize = XVn.Y(XVR.gne, providerType, columnSize, -1, -1);
                }
                columnSize = XVn.Y(XVR.gne, sqlType, columnSize, -1, -1);
                columnSize = XVn.L(sqlType, columnSize, column.CC(), this.Y().B());
                short precision = (short)XVn.Y(XVR.gnf, sqlType, columnSize, column.v(), -1);
                short scale = (short)XVn.Y(XVR.gng, sqlType, columnSize, (int)precision, column.Y());
                long displaySize = XVn.Y(XVR.gnh, sqlType, columnSize, (int)precision, (int)scale);
                long octetLength = XVn.Y(XVR.gni, sqlType, columnSize, (int)precision, (int)scale);
                octetLength = XVn.P(sqlType, octetLength);
                string baseColumnName = column.w();
                string label = column.bO();
                // The label falls back to the base column name and the table name to the base
                // table name.
                if (string.IsNullOrEmpty(label))
                {
                    label = baseColumnName;
                }
                string baseTableName = column.R();
                string tableName = column.br();
                if (string.IsNullOrEmpty(tableName))
                {
                    tableName = baseTableName;
                }
                string localTypeName = typeInfo.L();
                string typeName = typeInfo.AG();
                // A native type name, when configured and found, replaces both the type name and
                // the local type name.
                if (this.nativeTypes != null)
                {
                    string nativeTypeName = this.nativeTypes.WJ(column);
                    if (nativeTypeName != null)
                    {
                        localTypeName = (typeName = nativeTypeName);
                    }
                }
                short? unsignedValue = null;
                short? typeUnsigned = typeInfo.E();
                int? typeUnsignedValue = typeUnsigned.HasValue ? new int?((int)typeUnsigned.GetValueOrDefault()) : null;
                // The unsigned flag is set only when the type info defines one and the column has
                // IsUnsigned; false (compared by Sc.Cf) gives 0 and any other text 1.
                if (typeUnsignedValue.HasValue)
                {
                    string isUnsigned = column.ny("IsUnsigned");
                    if (isUnsigned != null)
                    {
                        unsignedValue = new short?((short)(Sc.Cf("false", isUnsigned) ? 0 : 1));
                    }
                }
                record.gne = (short)sqlType;
                record.j(typeInfo.Af());
                record.a = displaySize;
                record.h = typeInfo.Z();
                record.gnj = label;
                record.gnk = columnSize;
                record.gnl = typeInfo.s();
                record.W = typeInfo.d();
                record.gnm = typeName;
                record.gnn = label;
                record.y = baseColumnName;
                // Nullability is 1 when the column's Z() is true, otherwise 0.
                record.gno = (short)(column.Z() ? 1 : 0);
                short? autoUnique = typeInfo.Ah();
                record.t(autoUnique.HasValue ? new int?((int)autoUnique.GetValueOrDefault()) : null);
                record.O = octetLength;
                record.c = IntPtr.Zero;
                record.R(precision);
                record.gnr = scale;
                record.X = 0;
                record.x = column.j();
                record.S = typeInfo.t();
                record.n = tableName;
                record.gnc = baseTableName;
                record.A = (short)sqlType;
                record.gns = localTypeName;
                record.gnu = (short)(column.Cm() ? 0 : 1);
                // gnt is 1 when the label is empty; BuildParameters and ReadOutputParameters use
                // gnn as a name only when gnt is 0.
                record.gnt = (short)(string.IsNullOrEmpty(record.gnn) ? 1 : 0);
                record.gnv = unsignedValue;
            }
        }
        /// <summary>
        /// Clears the GetData progress (M and A) of every cached column state without dropping the
        /// states.
        /// </summary>
        private void ResetColumnStates()
        {
            if (this.columnStates != null)
            {
                for (int i = 0; i < this.columnStates.Length; i++)
                {
                    XDH state = this.columnStates[i];
                    if (state != null && state.M != null)
                    {
                        state.A = 0;
                        state.M = null;
                    }
                }
            }
        }
        /// <summary>
        /// Closes the result set and clears the per-execution fields.
        /// </summary>
        private void CloseCursor()
        {
            this.ResetResults(true);
        }
        /// <summary>
        /// With false the result set stays open; ExecuteStatement uses that before replacing it.
        /// Either way the prepared schema, codepage, implementation row records, column progress
        /// and fetchFailed are cleared.
        /// </summary>
        private void ResetResults(bool closeResultSet)
        {
            if (closeResultSet)
            {
                if (this.resultSet != null)
                {
                    try
                    {
                        this.resultSet.Je();
                    }
                    catch (Exception)
                    {
                    }
                }
                this.resultSet = null;
            }
            // Clearing preparedSchema here means a reset or a new execution discards what
            // SQLPrepare captured.
            this.preparedSchema = null;
            this.codepage = 0;
            this.implRowDesc.Z();
            this.ResetColumnStates();
            this.fetchFailed = false;
        }
        /// <summary>
        /// Full reset: closes the cursor, clears the cancel flag, and releases both commands
        /// through Ab, ignoring errors and nulling each field in finally.
        /// </summary>
        private void ResetStatement()
        {
            this.CloseCursor();
            this.cancelled = false;
            if (this.command != null)
            {
                try
                {
                    this.command.Ab();
                }
                catch
                {
                }
                finally
                {
                    this.command = null;
                }
            }
            if (this.preparedCommand != null)
            {
                try
                {
                    this.preparedCommand.Ab();
                }
                catch
                {
                }
                finally
                {
                    this.preparedCommand = null;
                }
            }
        }
        /// <summary>
        /// Returns XVS.Bz for the first implementation record that has no application record, or
        /// for the first whose application record passes Y(row) while it has no collected bytes;
        /// the second case also records pendingParameter and pendingRow.
        /// </summary>
        private XVQ FindPendingParameter(int row)
        {
            // The records are copied into a list first, and the loop then looks each one up again
            // by number.
            List<XVg> list = new List<XVg>();
            foreach (XVg item in this.implParamDesc.m())
            {
                list.Add(item);
            }
            foreach (XVg current in list)
            {
                if (current != null)
                {
                    XVg appRecord = this.appParamDesc.R(current.N(), false);
                    XVg implRecord = this.implParamDesc.R(current.N(), false);
                    if (implRecord != null && appRecord == null)
                    {
                        return XVS.Bz;
                    }
                    if (appRecord != null && appRecord.Y(row) && implRecord != null && implRecord.gnb == null)
                    {
                        this.pendingParameter = current.N();
                        this.pendingRow = row;
                        return XVS.Bz;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Finds the column schema without a normal execution, trying in order: a provider-prepared
        /// command, a limited execution, a schema-only query built from the statement, and finally
        /// nothing.
        /// </summary>
        private Rbn PrepareSchema(ROH rootStatement)
        {
            if (rootStatement == null)
            {
                return null;
            }
            kU settings = this.Y().x();
            gQ factory = settings.gn();
            YQ dialect = this.connection.x().a();
            // With the AllowPreparedStatement option and provider support, the command is prepared
            // with An and its Ac() schema returned; the command is kept for ExecuteSingle.
            if (settings.pQ("AllowPreparedStatement", false) && settings.pu(Raw.SupportsPreparedStatement, true))
            {
                this.preparedCommand = factory.pA(settings, 1, rootStatement.f());
                this.preparedCommand.An();
                if (this.preparedCommand.Ac() != null)
                {
                    return this.preparedCommand.Ac();
                }
                this.preparedCommand = null;
            }
            // For fSA statements when B().o() is true, the statement itself runs here during
            // SQLPrepare with maxRows 2, and the schema is taken from its result.
            if (this.statement.h() == Rkw.fSA && this.Y().B().o())
            {
                int firstParameter = 1;
                Hc results;
                this.ExecuteSingle(this.statement, 0, 2, true, out results, ref firstParameter);
                Rbn result;
                try
                {
                    result = new Rbn(Rai.x(results.JV()), null);
                }
                finally
                {
                    try
                    {
                        results.Je();
                    }
                    catch (Exception)
                    {
                    }
                }
                return result;
            }
            string text = null;
            // With v() set the statement text runs as the schema query.
            if (rootStatement.v() != null)
            {
                text = rootStatement.f();
            }
            else if (rootStatement.a() != null)
            {
                // With a() set, a select of the body's columns from its table is built with the
                // dialect's formatter.
                RYt<RYM> columns = new RYt<RYM>();
                columns.G(this.statement.t().Sc());
                ROg query = new ROg(dialect);
                query.ng(this.statement.t().SV());
                query.nl((RYt<RYM>)columns.Se());
                if (query.Sc().P() > 0)
                {
                    text = RFz.C(dialect).Cp(query);
                }
            }
            else if (rootStatement.tK() != null)
            {
                // With tK() set, the key columns found in SX() are added to the body's columns.
                List<RYM> keyColumns = new RMS<RYM>();
                Rkt.R(this.statement.t().SX(), keyColumns);
                RYt<RYM> columns = new RYt<RYM>();
                columns.G(this.statement.t().Sc());
                columns.G(keyColumns);
                ROg query = new ROg(dialect);
                query.ng(this.statement.t().SV());
                query.nl((RYt<RYM>)columns.Se());
                if (query.Sc().P() > 0)
                {
                    text = RFz.C(dialect).Cp(query);
                }
            }
            else if (rootStatement.G() != null)
            {
                // With G() set, only the key columns from SX() are selected.
                List<RYM> keyColumns = new RMS<RYM>();
                Rkt.R(this.statement.t().SX(), keyColumns);
                RYt<RYM> columns = new RYt<RYM>();
                columns.G(keyColumns);
                ROg query = new ROg(dialect);
                query.ng(this.statement.t().SV());
                query.nl((RYt<RYM>)columns.Se());
                if (query.Sc().P() > 0)
                {
                    text = RFz.C(dialect).Cp(query);
                }
            }
            else if (rootStatement.t() == null && settings.Ms(Raw.SupportsSchemaOnlyQuery))
            {
                // With no body and provider support for schema-only queries, the text is used as
                // it is.
                text = rootStatement.f();
            }
            if (!Sc.Cu(text))
            {
                cl schemaCommand = factory.pA(settings, 1, text);
                // Schema queries run with maxRows 2; their result is always closed in finally,
                // with errors ignored.
                schemaCommand.L(2);
                Hc results = schemaCommand.uH(schemaCommand.Wp());
                Rbn result;
                try
                {
                    result = new Rbn(Rai.x(results.JV()), null);
                }
                finally
                {
                    try
                    {
                        results.Je();
                    }
                    catch (Exception)
                    {
                    }
                }
                return result;
            }
            // No usable query: the statement is traced and null returned, so describe calls find
            // no prepared schema.
            if (this.QQX() != null)
            {
                this.QQX().m(XVM.q, "SQLPrepare", "Unable to prepare for the statement: {0}", new object[]
                {
                    this.statement.f()
                });
            }
            return null;
        }
        /// <summary>
        /// Parses text with the connection's dialect into `statement` and stores the codepage;
        /// unless passthrough is on, procedure calls are rewritten and auto parameter records made,
        /// then HE validates the statement and the msysconf check runs.
        /// </summary>
        private XVQ ParseStatement(string text, int codepage)
        {
            XVQ error = null;
            YQ dialect = this.Y().x().a();
            this.statement = ROH.Y(text, dialect);
            bool passthrough = this.connection.x().PB();
            this.codepage = codepage;
            if (!passthrough)
            {
                try
                {
                    this.RewriteProcedureCall(text);
                    // With enableAutoIpd 1, one implementation parameter record is created per
                    // marker, numbered from 1.
                    if (this.enableAutoIpd == 1 && this.statement != null)
                    {
                        int parameterNumber = 0;
                        RYt<RkM> markers = this.statement.t().N();
                        for (int i = 0; i < markers.get_Count(); i++)
                        {
                            this.implParamDesc.R(parameterNumber + 1, true);
                            parameterNumber++;
                        }
                    }
                }
                catch (Exception ex)
                {
                    error = XVS.Bx.N(ex.Message);
                }
            }
            XVQ validationError;
            // A validation failure from HE returns at once, ahead of any rewrite error found
            // above.
            if ((validationError = HE(this.Y(), this.statement)) != null)
            {
                return validationError;
            }
            try
            {
                if (this.statement != null && this.statement.v() != null)
                {
                    if (this.IsMSysConfQuery(this.statement.v()))
                    {
                        // XbV.V is a static, so once set it affects every statement in the
                        // process.
                        XbV.V = new bool?(true);
                        // When B().L() has no value yet it becomes false, or true when the
                        // linked-mode option is on and the cache condition allows.
                        if (!this.Y().B().L().HasValue)
                        {
                            this.Y().B().j(new bool?(false));
                            if (Sc.Ck(this.connection.x().Jy("SupportAccessLinkedMode"), true))
                            {
                                if (!(UlO.r.U(Raw.AccessLinkedModeCache) && !Sc.Ck(this.connection.x().Jy("UseCacheInAccessLinkedMode"), false)))
                                {
                                    this.Y().B().j(new bool?(true));
                                }
                            }
                        }
                        // The msysconf query is still parsed, but the call returns Bc under ODBC 3
                        // or BJ otherwise.
                        string message = "The MSysConf table is not supported by this ODBC driver.";
                        error = ((this.odbcVersion >= 3) ? XVS.Bc.N(message) : XVS.BJ.N(message));
                    }
                }
                // While XbV.V is true, every parse calls B().m(false) and B().C(true).
                if (XbV.V.HasValue && XbV.V.Value)
                {
                    this.Y().B().m(false);
                    this.Y().B().C(true);
                }
            }
            catch (Exception ex)
            {
                // Exceptions here clear preparedSchema and are turned into XVS.Bx errors the same
                // way SQLPrepare does.
                this.preparedSchema = null;
                error = XVS.Bx.N(ex.Message);
                if (!(ex is tg))
                {
                    error = new XVQ(XVS.Bx.f(), XVS.Bx.x(), (ex.Message == null) ? XVS.Bx.C() : ex.Message);
                }
            }
            return error;
        }
        /// <summary>
        /// Rewrites procedure-call statements into one Rwn form so parameters can be passed by
        /// name.
        /// </summary>
        private void RewriteProcedureCall(string text)
        {
            if (this.Y().x().PB())
            {
                return;
            }
            // For fSE statements starting with a { token, the text goes through XDM.E and XDM.x
            // with { and }, and when the next two tokens are ? and =, through XDM.E with ? and =
            // as well; the result is reparsed.
            if (this.statement.h() == Rkw.fSE)
            {
                Rkj tokenizer = new Rkj(text);
                ROz firstToken = tokenizer.U();
                string callText = text;
                if (firstToken.O.Equals("{"))
                {
                    callText = XDM.x(XDM.E(callText.Trim(), "{"), "}");
                    ROz[] tokens = tokenizer.q(2);
                    if (tokens[0].h("?") && tokens[1].h("="))
                    {
                        callText = XDM.E(XDM.E(callText.Trim(), "?").Trim(), "=").Trim();
                    }
                    this.statement = ROH.Y(callText, this.Y().x().a());
                }
            }
            Rkw kind = this.statement.h();
            // For kinds fSA and fSC the arguments are rebuilt; other kinds keep the statement as
            // parsed.
            if (kind == Rkw.fSA || kind == Rkw.fSC)
            {
                RFb body = this.statement.t();
                RYt<RYM> arguments = new RYt<RYM>();
                // An RYU body pairs each declared procedure parameter with the marker at the same
                // position; a marker with i() true becomes @name, any other a copy of the marker.
                if (body is RYU)
                {
                    RMj procedureParameters = new RMj(this.GetProcedureParameters(body.SV()));
                    for (int i = 0; i < ((pY<RbM>)procedureParameters).m(); i++)
                    {
                        string name = null;
                        RkM argument = null;
                        RYt<RkM> markers = body.N();
                        // Declared parameters past the last marker are left out of the rewritten
                        // call.
                        RkM marker = (i < markers.P()) ? markers.h(i) : null;
                        if (marker != null)
                        {
                            name = procedureParameters.G(i).f();
                            if (marker.i())
                            {
                                argument = new RkM("@" + name, (RkH)null);
                            }
                            else
                            {
                                argument = new RkM(marker.bJ());
                            }
                        }
                        if (name != null && argument != null)
                        {
                            arguments.Add(new RwQ(name, argument));
                        }
                    }
                }
                else if (body is Rwn)
                {
                    // An Rwn body takes names from its columns, without leading @, and applies the
                    // same marker rule.
                    RYt<RYM> columns = body.Sc();
                    for (int j = 0; j < columns.P(); j++)
                    {
                        string name = null;
                        RkM argument = null;
                        RkM marker = (RkM)columns.h(j).bu();
                        if (marker != null)
                        {
                            name = columns.h(j).G().TrimStart(new char[]
                            {
                                '@'
                            });
                            if (marker.i())
                            {
                                argument = new RkM("@" + name, (RkH)null);
                            }
                            else
                            {
                                argument = new RkM(marker.bJ());
                            }
                        }
                        if (name != null && argument != null)
                        {
                            arguments.Add(new RwQ(name, argument));
                        }
                    }
                }
                else
                {
                    // Any other body kind throws the statement's R() exception, which
                    // ParseStatement turns into XVS.Bx.
                    throw this.statement.R();
                }
                // The arguments are formatted into a new Rwn statement and reparsed, replacing
                // `statement`.
                Rwn execStatement = new Rwn(body.SV(), arguments, this.Y().x().a());
                RFz formatter = RFz.m();
                string rewritten = formatter.Cp(execStatement);
                this.statement = ROH.Y(rewritten, this.Y().x().a());
            }
        }
        /// <summary>
        /// Reads the declared parameters of a procedure from the connection settings using its
        /// three name parts.
        /// </summary>
        private RbM[] GetProcedureParameters(ROb procedure)
        {
            RbM[] result;
            try
            {
                result = this.Y().x().pQ(procedure.j(), procedure.R(), procedure.U());
            }
            catch (Exception ex)
            {
                if (this.QQX() != null)
                {
                    this.QQX().m(XVM.D, null, "Error: GetProcedureParameters, '{0}' ", new object[]
                    {
                        ex.Message
                    });
                }
                // On failure the error is traced and an empty array returned, so no named
                // arguments are built.
                result = new RbM[0];
            }
            return result;
        }
        /// <summary>
        /// When catalog is null and schema equals F.aae, both are replaced by the connection's v()
        /// and a() values.
        /// </summary>
        private void ApplyDefaultCatalog(ref string catalog, ref string schema)
        {
            if (catalog == null && EvdeFen.ODBCm.SQL.F.aae.Equals(schema))
            {
                catalog = this.Y().v();
                schema = this.Y().a();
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
        /// <summary>
        /// Lists catalogs from the settings' gg(), one row each with only the first column set;
        /// empty when bit 1 of na() is clear.
        /// </summary>
        private Hc GetCatalogs()
        {
            XVz builder = new XVz();
            builder.C(this.Y().x());
            builder.QQz();
            if ((this.Y().na() & 1) > 0)
            {
                RaQ[] catalogs = this.Y().x().gg();
                for (int i = 0; i < catalogs.Length; i++)
                {
                    RaQ catalog = catalogs[i];
                    nVt nvt = new nVt();
                    nvt.Add(catalog.f());
                    nvt.Add(null);
                    nvt.Add(null);
                    nvt.Add(null);
                    nvt.Add(null);
                    builder.a(nvt);
                }
            }
            return builder.U(this.connection.x());
        }
        private Hc GetSchemas(string catalog)
        {
            XVz builder = new XVz();
            builder.C(this.Y().x());
            builder.QQz();
            if ((this.Y().nv() & 1) > 0)
            {
                // The catalog argument is not read; JF is always called with null.
                RbS[] schemas = this.Y().x().JF(null);
                for (int i = 0; i < schemas.Length; i++)
                {
                    RbS schema = schemas[i];
                    nVt nvt = new nVt();
                    nvt.Add(null);
                    nvt.Add(schema.C());
                    nvt.Add(null);
                    nvt.Add(null);
                    nvt.Add(null);
                    builder.a(nvt);
                }
            }
            return builder.U(this.connection.x());
        }
        /// <summary>
        /// Lists table types from two lists of the settings' PP(): names from SF() first, then
        /// those from Sr().
        /// </summary>
        private Hc GetTableTypes()
        {
            XVz builder = new XVz();
            builder.C(this.Y().x());
            builder.QQz();
            RMY tableTypes = this.Y().x().PP();
            string[] names = tableTypes.SF();
            for (int i = 0; i < names.Length; i++)
            {
                string text = names[i];
                nVt nvt = new nVt();
                nvt.Add(null);
                nvt.Add(null);
                nvt.Add(null);
                nvt.Add(text);
                nvt.Add(null);
                builder.a(nvt);
            }
            names = tableTypes.Sr();
            for (int i = 0; i < names.Length; i++)
            {
                string text = names[i];
                nVt nvt = new nVt();
                nvt.Add(null);
                nvt.Add(null);
                nvt.Add(null);
                nvt.Add(text);
                nvt.Add(null);
                builder.a(nvt);
            }
            return builder.U(this.connection.x());
        }
        /// <summary>
        /// Queries sys_tables for five columns: non-empty catalog, schema and table values are
        /// matched with Like, and table types are joined into one OR of Equal tests.
        /// </summary>
        private Hc GetTables(string catalog, string schema, string table, string[] tableTypes)
        {
            char[] escapeChars = (this.metadataId == 1) ? new char[]
            {
                '%',
                '_',
                '^',
                '[',
                ']',
                '\\'
            } : new char[]
            {
                '^',
                '[',
                ']'
            };
            // The escape set depends on metadataId as in the other catalog queries.
            string value = Sc.ko(catalog, escapeChars);
            string value2 = Sc.ko(schema, escapeChars);
            string value3 = Sc.ko(table, escapeChars);
            RYt<RYM> columns = new RYt<RYM>();
            columns.Add(new RwQ("CatalogName", "TABLE_CAT"));
            columns.Add(new RwQ("SchemaName", "TABLE_SCHEM"));
            columns.Add(new RwQ("TableName", "TABLE_NAME"));
            columns.Add(new RwQ("TableType", "TABLE_TYPE"));
            columns.Add(new RwQ("Description", "REMARKS"));
            List<RYO> list = new RMS<RYO>();
            if (!Sc.Cu(value))
            {
                list.Add(Rkt.C("CatalogName", ReD.Like, value));
            }
            if (!Sc.Cu(value2))
            {
                list.Add(Rkt.C("SchemaName", ReD.Like, value2));
            }
            if (!Sc.Cu(value3))
            {
                list.Add(Rkt.C("TableName", ReD.Like, value3));
            }
            // Each type has its single quotes trimmed, so 'TABLE', VIEW gives TableType = TABLE OR
            // TableType = VIEW.
            if (tableTypes != null && tableTypes.Length > 0)
            {
                RMS<RYO> typeConditions = new RMS<RYO>();
                for (int i = 0; i < tableTypes.Length; i++)
                {
                    string text = tableTypes[i];
                    typeConditions.Add(Rkt.C("TableType", ReD.Equal, text.Trim(new char[]
                    {
                        '\''
                    })));
                }
                list.Add(Rkt.w(typeConditions, Rwc.Or));
            }
            // All conditions are joined with And.
            RYO condition = Rkt.w(list, Rwc.And);
            cl query = XDM.C(this.Y().x(), new ROb("sys_tables"), columns, condition);
            return query.uH(Rbt.m);
        }
        /// <summary>
        /// Queries sys_tablecolumns for every column, passing four name filters to XDM.s.
        /// </summary>
        private Hc GetColumns(string catalog, string schema, string table, string column)
        {
            char[] escapeChars = (this.metadataId == 1) ? new char[]
            {
                '%',
                '_',
                '^',
                '[',
                ']',
                '\\'
            } : new char[]
            {
                '^',
                '[',
                ']'
            };
            // Schema, table and column go through Sc.ko; the catalog value is passed as given.
            string value = Sc.ko(schema, escapeChars);
            string value2 = Sc.ko(table, escapeChars);
            string value3 = Sc.ko(column, escapeChars);
            RMS<string> filterNames = new RMS<string>();
            filterNames.Add("CatalogName");
            filterNames.Add("SchemaName");
            filterNames.Add("TableName");
            filterNames.Add("ColumnName");
            RMS<string> filterValues = new RMS<string>();
            filterValues.Add(catalog);
            filterValues.Add(value);
            filterValues.Add(value2);
            filterValues.Add(value3);
            cl query = XDM.s(this.connection.x(), "SELECT * FROM sys_tablecolumns", filterNames.q(), filterValues.q());
            return query.uH(query.Wp());
        }
        /// <summary>
        /// Queries sys_procedures for catalog, schema and procedure name, each value passed through
        /// Sc.ko first.
        /// </summary>
        private Hc GetProcedures(string catalog, string schema, string procedure)
        {
            char[] escapeChars = (this.metadataId == 1) ? new char[]
            {
                '%',
                '_',
                '^',
                '[',
                ']',
                '\\'
            } : new char[]
            {
                '^',
                '[',
                ']'
            };
            string value = Sc.ko(catalog, escapeChars);
            string value2 = Sc.ko(schema, escapeChars);
            string value3 = Sc.ko(procedure, escapeChars);
            RMS<string> filterNames = new RMS<string>();
            filterNames.Add("CatalogName");
            filterNames.Add("SchemaName");
            filterNames.Add("ProcedureName");
            RMS<string> filterValues = new RMS<string>();
            filterValues.Add(value);
            filterValues.Add(value2);
            filterValues.Add(value3);
            string text = "SELECT CatalogName AS PROCEDURE_CAT, SchemaName AS PROCEDURE_SCHEM, ProcedureName AS PROCEDURE_NAME FROM sys_procedures";
            cl query = XDM.s(this.connection.x(), text, filterNames.q(), filterValues.q());
            return query.uH(query.Wp());
        }
        /// <summary>
        /// Queries sys_primarykeys with Equal tests on catalog, schema and table for each value
        /// Sc.Cu does not reject.
        /// </summary>
        private Hc GetPrimaryKeys(string catalog, string schema, string table)
        {
            RYt<RYM> columns = new RYt<RYM>();
            columns.Add(new RwQ("CatalogName"));
            columns.Add(new RwQ("SchemaName"));
            columns.Add(new RwQ("TableName"));
            columns.Add(new RwQ("ColumnName"));
            columns.Add(new RwQ("KeySeq"));
            columns.Add(new RwQ("KeyName"));
            List<RYO> list = new RMS<RYO>();
            if (!Sc.Cu(catalog))
            {
                list.Add(Rkt.C("CatalogName", ReD.Equal, catalog));
            }
            if (!Sc.Cu(schema))
            {
                list.Add(Rkt.C("SchemaName", ReD.Equal, schema));
            }
            if (!Sc.Cu(table))
            {
                list.Add(Rkt.C("TableName", ReD.Equal, table));
            }
            RYO condition = Rkt.w(list, Rwc.And);
            cl query = XDM.C(this.connection.x(), new ROb("sys_primarykeys"), columns, condition);
            return query.uH(Rbt.m);
        }
        /// <summary>
        /// Direction 2 matches on the referenced columns and FOREIGNKEY_TYPE_EXPORT; any other
        /// direction matches on the owning table's columns and FOREIGNKEY_TYPE_IMPORT.
        /// </summary>
        private Hc GetForeignKeys(string catalog, string schema, string table, int direction)
        {
            RYt<RYM> columns = new RYt<RYM>();
            columns.Add(new RwQ("CatalogName"));
            columns.Add(new RwQ("SchemaName"));
            columns.Add(new RwQ("TableName"));
            columns.Add(new RwQ("ColumnName"));
            columns.Add(new RwQ("PrimaryKeyName"));
            columns.Add(new RwQ("ForeignKeyName"));
            columns.Add(new RwQ("ReferencedCatalogName"));
            columns.Add(new RwQ("ReferencedSchemaName"));
            columns.Add(new RwQ("ReferencedTableName"));
            columns.Add(new RwQ("ReferencedColumnName"));
            columns.Add(new RwQ("KeySeq"));
            List<RYO> list = new RMS<RYO>();
            if (2 == direction)
            {
                if (!Sc.Cu(catalog))
                {
                    list.Add(Rkt.C("ReferencedCatalogName", ReD.Equal, catalog));
                }
                if (!Sc.Cu(schema))
                {
                    list.Add(Rkt.C("ReferencedSchemaName", ReD.Equal, schema));
                }
                if (!Sc.Cu(table))
                {
                    list.Add(Rkt.C("ReferencedTableName", ReD.Equal, table));
                }
                list.Add(Rkt.C("ForeignKeyType", ReD.Equal, "FOREIGNKEY_TYPE_EXPORT"));
            }
            else
            {
                if (!Sc.Cu(catalog))
                {
                    list.Add(Rkt.C("CatalogName", ReD.Equal, catalog));
                }
                if (!Sc.Cu(schema))
                {
                    list.Add(Rkt.C("SchemaName", ReD.Equal, schema));
                }
                if (!Sc.Cu(table))
                {
                    list.Add(Rkt.C("TableName", ReD.Equal, table));
                }
                list.Add(Rkt.C("ForeignKeyType", ReD.Equal, "FOREIGNKEY_TYPE_IMPORT"));
            }
            RYO condition = Rkt.w(list, Rwc.And);
            cl query = XDM.C(this.connection.x(), new ROb("sys_foreignkeys"), columns, condition);
            return query.uH(Rbt.m);
        }
        /// <summary>
        /// Queries sys_indexes for ten columns, matching catalog, schema and table with Like after
        /// Sc.ko.
        /// </summary>
        private Hc GetIndexes(string catalog, string schema, string table)
        {
            char[] escapeChars = (this.metadataId == 1) ? new char[]
            {
                '%',
                '_',
                '^',
                '[',
                ']',
                '\\'
            } : new char[]
            {
                '^',
                '[',
                ']'
            };
            string value = Sc.ko(catalog, escapeChars);
            string value2 = Sc.ko(schema, escapeChars);
            string value3 = Sc.ko(table, escapeChars);
            RYt<RYM> columns = new RYt<RYM>();
            columns.Add(new RwQ("CatalogName"));
            columns.Add(new RwQ("SchemaName"));
            columns.Add(new RwQ("TableName"));
            columns.Add(new RwQ("IndexName"));
            columns.Add(new RwQ("ColumnName"));
            columns.Add(new RwQ("IsUnique"));
            columns.Add(new RwQ("IsPrimary"));
            columns.Add(new RwQ("Type"));
            columns.Add(new RwQ("SortOrder"));
            columns.Add(new RwQ("Ordinal_Position"));
            List<RYO> list = new RMS<RYO>();
            if (!Sc.Cu(value))
            {
                list.Add(Rkt.C("CatalogName", ReD.Like, value));
            }
            if (!Sc.Cu(value2))
            {
                list.Add(Rkt.C("SchemaName", ReD.Like, value2));
            }
            if (!Sc.Cu(value3))
            {
                list.Add(Rkt.C("TableName", ReD.Like, value3));
            }
            RYO condition = Rkt.w(list, Rwc.And);
            cl query = XDM.C(this.Y().x(), new ROb("sys_indexes"), columns, condition);
            return query.uH(Rbt.m);
        }
        public static void Z(Xba n, ROH p)
        {
        }
        /// <summary>
        /// Reformats SQL text: empty text, or text starting with { after leading spaces, is
        /// returned unchanged; otherwise it is parsed and its body formatted again, and text
        /// without a body is returned as given.
        /// </summary>
        public static string Z(Xba n, string p, YQ y)
        {
            if (!string.IsNullOrEmpty(p) && !p.TrimStart(new char[]
            {
                ' '
            }).StartsWith("{"))
            {
                ROH rootStatement = ROH.Y(p, y);
                RFb body = rootStatement.t();
                if (body != null)
                {
                    RFz formatter = RFz.C(y);
                    // Without a dialect, identifier quotes come from the provider settings,
                    // defaulting to a double quote on both sides.
                    if (y == null)
                    {
                        RFO options = formatter.C();
                        string quoteOpen = UlO.r.i(Raw.IdentifierQuoteOpen, "\"");
                        string quoteClose = UlO.r.i(Raw.IdentifierQuoteClose, "\"");
                        options.U(quoteOpen + "{0}" + quoteClose);
                        formatter.L(options);
                    }
                    Z(n, rootStatement);
                    return formatter.Cp(body);
                }
            }
            return p;
        }
        /// <summary>
        /// Returns null when n.m() is null. Otherwise a query object is made from the statement;
        /// when none can be made, or its AH() flags have bit 4 set, the result is XVS.B with
        /// n.m().C() as its text.
        /// </summary>
        internal static XVQ HE(Xba n, ROH p)
        {
            cl query = null;
            if (n.m() == null)
            {
                return null;
            }
            if (p != null)
            {
                query = new gS().pT(n.x(), p);
            }
            if (query == null || (query.AH() & 4) > 0)
            {
                return XVS.B.N(n.m().C());
            }
            return null;
        }
        /// <summary>
        /// Returns the one shared converter, built with the narrow XVt.Q and wide XVt.gmv encodings
        /// on first use; later arguments are ignored.
        /// </summary>
        private XVV GetConverter(int odbcVersion, int maxLength, System.IFormatProvider formatProvider)
        {
            XVV result;
            if (this.converter != null)
            {
                result = this.converter;
            }
            else
            {
                Encoding encoding = Encoding.GetEncoding(XVt.Q);
                Encoding wideEncoding = XVY.j(XVt.gmv);
                this.converter = new XVV(encoding, wideEncoding, odbcVersion, maxLength, formatProvider);
                result = this.converter;
            }
            return result;
        }
        public static string e = "N/A-Trial Version";
    }
}
