/*
 * Runs remote function calls through one of two native SDKs. When useRfc32Library is set, it takes
 * the NetWeaver SDK path, which works with function, description and transaction handles.
 * Otherwise it takes the Classic RFC SDK path, which marshals parameters and tables into the fixed
 * ImportParamBuffers, ExportParamBuffers and TableBuffers arrays. Callers must Connect, then
 * InvokeFunction to load a function's interface into ImportParams, ExportParams and Tables, then
 * set values, then CallFunction, which sends them, runs the call and reads results back into the
 * same lists. CurrentTable and CurrentRow form a table cursor that each call resets and that
 * SelectTable, GetRowCount and GetFieldDescriptions read. Native blocks come from CoTaskMem and
 * are released and zeroed by the Free methods, ResetCore and the finalizer.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using SapConnector;

namespace SapConnector
{
    /// <summary>
    /// Extends RfcConnection2, which supplies useRfc32Library, useUnicode, logRawData, logging and
    /// the native entry points called here without a receiver. This class adds the parameter and
    /// table bookkeeping, the marshalling for both SDKs, the two connect paths and the two call
    /// paths.
    /// </summary>
    internal class RfcConnection : RfcConnection2
    {
        /// <summary>
        /// Releases native state for an instance dropped without Disconnect or Reset. The NetWeaver
        /// branch only closes the connection handle. The Classic branch first frees the marshalled
        /// tables and both parameter arrays, then closes the handle.
        /// </summary>
        ~RfcConnection()
        {
            ErrorTypes.ErrorInfo rfcError;

            if (useRfc32Library)
            {
                rfcError = new ErrorTypes.ErrorInfo();
                // CloseConnection fills rfcError, but the finalizer does not read it, so a failed
                // close goes unreported.
                if (ConnectionHandle != System.IntPtr.Zero)
                {
                    CloseConnection(ConnectionHandle, ref rfcError);
                }
                ConnectionHandle = System.IntPtr.Zero;
            }
            else
            {
                // FreeInternalTables stops at the first TableBuffers slot whose Y pointer is zero,
                // so only slots left by an unfinished Classic call are touched here.
                FreeInternalTables();
                FreeNativeParams(ref ExportParamBuffers);
                FreeNativeParams(ref ImportParamBuffers);
                if (ConnectionHandle != (System.IntPtr.Zero))
                    CloseHandle(ConnectionHandle);
                ConnectionHandle = System.IntPtr.Zero;
            }
        }

        // --------------------
        // Public
        // --------------------

        public new ConnectionParameters IsProcessLogEnabled()
        {
            // Hides a base member of the same name (new) and returns the ConnectionParams object.
            // Both connect paths read their logon values from it, so changes made by the caller
            // affect the next Connect.
            ConnectionParameters attrs = ConnectionParams;
            return attrs;
        }

        public ObjectList GetImportParams()
        {
            // Returns the list that InvokeFunction fills from the function interface. On the
            // Classic path BuildImportParams sends it; on the NetWeaver path ExecuteImportExport
            // sends it.
            ObjectList rfmParams = ImportParams;
            return rfmParams;
        }

        public ObjectList GetExportParams()
        {
            // Returns the list that receives results. ReadExportParams (Classic) and
            // ReadBackParams (NetWeaver) write into these descriptors after a call.
            ObjectList rfmParams = ExportParams;
            return rfmParams;
        }

        /// <summary>
        /// The timeout is given in seconds and multiplied by 1000 for SetSystemTimeout, so 60
        /// becomes 60000. The native call is made only on the Classic path, and there only when
        /// bServer is true or IsConnected reports a live handle. If the native call fails, 802 is
        /// thrown before Timeout is stored. In every other case, the NetWeaver path included, the
        /// value is stored.
        /// </summary>
        public void SetTimeout(int nTimeoutSec, bool bServer)
        {
            RfcResult retCode;

            if (!useRfc32Library)
            {
                // This test reduces to bServer || IsConnected(). ConnectClassic passes bServer
                // true because no handle exists yet at that point.
                if ((bServer) || (!bServer && IsConnected()))
                {
                    // LoadNativeLibrary precedes the native call here, as it does in Disconnect
                    // and the connect paths.
                    LoadNativeLibrary();
                    retCode = SetSystemTimeout(nTimeoutSec * 1000);

                    if (retCode != RfcResult.RFC_OK)
                    {
                        throw CreateException(802, "Failed to set the timeout on the RFC system.");
                    }
                }
            }

            // ResetCore puts this back to 60. ConnectClassic reads it to push the timeout again on
            // each connect.
            Timeout = nTimeoutSec;
        }

        public new int CurrentMillis()
        {
            // Hides a base member (new) and returns the stored Timeout in seconds, not a time
            // stamp. The timing code in this class calls RfcConnection2.CurrentMillis() by type
            // name, so it reaches the static base member, never this one.
            int timeout = Timeout;
            return timeout;
        }

        public int SetTransactionMode(int nMode)
        {
            // Only 0 and 1 are accepted. Mode 1 makes both call paths run under a transaction id,
            // mode 0 calls directly. Any other value throws 804 and leaves the mode unchanged.
            if ((nMode == 0) || (nMode == 1))
                TransactionMode = nMode;
            else
                throw new RfcException2(804, "Invalid TransactionMode.");

            return 0;
        }

        public int GetTransactionMode()
        {
            int mode = TransactionMode;
            return mode;
        }

        public int SetTransactionId(string strId)
        {
            int lRet = 0;

            // An empty string passes, and any other value must be exactly 25 characters, or 812 is
            // thrown. Example: "" is accepted, a 25-character id is accepted, a 24-character id is
            // rejected. A null strId throws NullReferenceException at Equals.
            if (!strId.Equals("") && (strId.Length != 25))
            {
                throw new RfcException2(812, "Invalid transaction id, the length of transaction id must be " + 25 + ".");
            }
            // The value goes to TransactionIdBuilder.p and that call's result is returned. Before
            // a transactional call, both call paths check TransactionIdBuilder.d() against 0 and
            // 25.
            lRet = TransactionIdBuilder.p(strId);
            return lRet;
        }

        public bool GetIncludeColumnStr()
        {
            // The same flag can be read and written through GetConfigValue's IncludeColumnStr key,
            // which calls this getter and the setter below.
            bool include = IncludeColumnStr;
            return include;
        }

        public void SetIncludeColumnStr(bool b)
        {
            IncludeColumnStr = b;
        }

        protected internal TableParameter GetCurrentTable()
        {
            // There is no bounds check here. Callers first run EnsureCurrentTable or
            // CheckTableIndex, as SetCurrentRow, SetRowCount and GetRowCount do, so CurrentTable
            // -1 never reaches the cast.
            TableParameter table = (TableParameter)Tables.d(CurrentTable);
            return table;
        }

        protected internal bool EnsureCurrentTable(bool bFailIfOutOfRange)
        {
            // Checks CurrentTable through CheckTableIndex. With true, an out-of-range table gives
            // false. With false, it throws 432. CurrentTable is -1 after ResetCore and after a
            // call that leaves no tables, so those are the states that fail here.
            bool ret = CheckTableIndex(CurrentTable, bFailIfOutOfRange);
            return ret;
        }

        protected internal bool CheckTableIndex(int nTable, bool bFailIfOutOfRange)
        {
            // Valid indices run from 0 up to, but not including, Tables.Y(). Example: with
            // Tables.Y() at 3, indices 0, 1 and 2 pass, while -1 and 3 fail.
            if ((nTable < 0) || (nTable >= Tables.Y()))
            {
                // When bFailIfOutOfRange is false the method throws 432. When it is true the
                // method returns false instead. Callers choose by the flag they pass, for example
                // SelectTable passes false and GetRowCount passes true.
                if (!bFailIfOutOfRange)
                    throw new RfcException2(432, "Invalid Table Index (out of bounds).");
                else
                    return false;
            }
            return true;
        }

        public new int IsRawLogEnabled()
        {
            // Hides a base member (new) and returns Tables.Y(), the bound that CheckTableIndex
            // uses. GetTable, GetFunctionInfo, ReadInternalTables and ReadBackParams compare it
            // with 0 to decide whether a current table exists.
            int count = Tables.Y();
            return count;
        }

        public new string InitializeDelegates()
        {
            // Hides a base member (new) and returns the current table's name, or an empty string
            // when CurrentTable is out of range. ConnectClassic and ConnectNetWeaver call
            // base.InitializeDelegates explicitly, so they do not reach this method.
            if (EnsureCurrentTable(true))
            {
                return GetCurrentTable().GetTableName();
            }
            return "";
        }

        public TableParameter GetTable(int nIndex)
        {
            // The index is compared only with IsRawLogEnabled(). Any index not below it throws
            // 432. FillNativeParam, ReadNativeParam, FillParamValue and ReadParamValue use this
            // method to reach the table that a descriptor's Index links to.
            if (nIndex < this.IsRawLogEnabled())
            {
                return (TableParameter)Tables.M(nIndex);
            }
            throw new RfcException2(432, "Invalid Table Index (out of bounds).");
        }

        public void ReserveTables(int nCount)
        {
            // Always calls GrowTables with bRow false. GetFunctionInfo calls this with 0 before it
            // appends the tables for the new interface.
            GrowTables(nCount, false);
        }

        protected internal void GrowTables(int nCount, bool bRow)
        {
            // When nCount does not exceed Tables.Y(), only Tables.x(nCount) is called. Otherwise
            // one TableParameter is appended for each missing slot, and each one gets the
            // connection's useUnicode, IntType and bRow as its streaming flag.
            if (nCount <= Tables.Y())
            {
                Tables.x(nCount);
            }
            else
            {
                // The start value nCount - Tables.Y() is computed once, before any append, so
                // adding tables does not change the number of passes. Example: Tables.Y() of 2 and
                // nCount 5 start i at 3 and append three tables.
                for (int i = nCount - Tables.Y(); i-- > 0; )
                {
                    TableParameter table = new TableParameter();
                    table.SetBigEndian(useUnicode);
                    table.SetEncoding(IntType);
                    table.SetStreaming(bRow);
                    Tables.g(table);
                }
            }
        }

        public void SelectTable(int nTable)
        {
            // CheckTableIndex with false throws 432 for a bad index before CurrentTable is
            // changed, so a failed select leaves the cursor where it was.
            CheckTableIndex(nTable, false);
            CurrentTable = nTable;

            // The row cursor moves to the first row, or to -1 when the new table is empty.
            // GetFieldDescriptions treats -1 as a request for column definitions.
            CurrentRow = GetRowCount() > 0 ? 0 : -1;
        }

        public void SetCurrentRow(int nRow)
        {
            // Throws 432 when no current table is in range.
            EnsureCurrentTable(false);

            // The row index is only passed to ValidateRowIndex. Despite the method's name,
            // CurrentRow is not stored here; SetCurrentRowIndex does that after this check.
            GetCurrentTable().ValidateRowIndex(nRow);
        }

        public void SetRowCount(int nField)
        {
            EnsureCurrentTable(false);

            // Throws 432 without a current table. Otherwise nField is passed to EnsureRowCount of
            // the current table.
            GetCurrentTable().EnsureRowCount(nField);
        }

        public void SetCurrentRowIndex(int nRow)
        {
            // -1 skips validation, so it can always be set, even when no table is selected. It
            // puts GetFieldDescriptions into column-definition mode.
            if (nRow != -1)
            {
                SetCurrentRow(nRow);
            }
            CurrentRow = nRow;
        }

        public int GetRowCount()
        {
            int rowCount;
            // With true, an out-of-range CurrentTable makes this return 0 rather than throw.
            // SelectTable, ReadInternalTables and ReadBackParams rely on that to choose 0 or -1
            // for CurrentRow.
            if (EnsureCurrentTable(true))
            {
                rowCount = GetCurrentTable().GetRowCount();
                return rowCount;
            }
            rowCount = 0;
            return rowCount;
        }

        public ObjectList GetFieldDescriptions()
        {
            // With no row selected, the method builds a new list of RfcField column definitions
            // from the current table. The list is empty when CurrentTable is out of range. With a
            // row selected it returns the row's q() result instead. GetConfigValue's ColumnStr key
            // indexes into whatever this returns.
            if (CurrentRow == -1)
            {
                ObjectList fields = new ObjectList();
                if (EnsureCurrentTable(true))
                {
                    TableParameter table = GetCurrentTable();
                    for (int i = 0; i < table.GetColumnCount(); i++)
                    {
                        // Each field gets the column's name, scale, type, flags and size, plus the
                        // connection-wide IntType and useUnicode values.
                        fields.Add(new RfcField(table.GetColumnName(i),
                            table.GetColumnScale(i),
                            table.GetColumnType(i),
                            this.IntType,
                            table.GetColumnFlags(i),
                            table.GetColumnSize(i),
                            this.useUnicode));
                    }
                }
                return fields;
            }

            // Called for its checks only: it throws when no table is selected or when the table
            // rejects CurrentRow, before GetRow is reached.
            SetCurrentRow(CurrentRow);
            return (GetCurrentTable().GetRow(CurrentRow)).q();
        }

        private void HandleTableData(string strTableName, Byte[] bTableData, int nLineSize)
        {
            // nLineSize is not forwarded. ReadInternalTables sends every row it copies through
            // here before deciding whether to parse it.
            this.OnTableDataReceived(strTableName, bTableData);
        }

        /// <summary>
        /// Empty by default. An override receives every raw row of every returned table, as copied
        /// from native memory, whether or not ParseTables is set.
        /// </summary>
        public virtual void OnTableDataReceived(string strTableName, Byte[] bTableData)
        {
        }

        public bool IsConnected()
        {
            if (!useRfc32Library)
            {
                // A zero handle means not connected on both paths.
                if (ConnectionHandle == System.IntPtr.Zero)
                    return false;

                // The error struct is prepared the same way as in CreateException and
                // ConnectClassic, with both character fields set to null and f defaulted, before
                // it is passed by ref.
                ErrorTypes.ph rfcErrorInfo = new ErrorTypes.ph();
                rfcErrorInfo.D = null;
                rfcErrorInfo.q = null;
                rfcErrorInfo.f = default(ErrorTypes.Wl);

                // On the Classic path a non-zero handle counts as connected only when
                // InvokeWithBuffer on it returns 0.
                return ((int)InvokeWithBuffer(ConnectionHandle, ref rfcErrorInfo) == 0);
            }
            else
            {
                if (ConnectionHandle == System.IntPtr.Zero)
                    return false;

                // On the NetWeaver path a non-zero handle is taken as connected without asking the
                // library.
                return true;
            }
        }

        public virtual void Connect()
        {
            // This must run first. It sets useRfc32Library and useUnicode from the connection
            // type, and the branch below depends on them.
            ApplyConnectionType();

            int nConnection = ConnectionParams.GetConnectionType();
            // Connection type 4 is refused with code -1 before any native library is touched.
            if (nConnection == 4)
            {
                throw new RfcException2(-1, "Invalid connection type. Java Connector is not supported in this edition.");
            }

            if (useRfc32Library)
            {
                ConnectNetWeaver();
            }
            else
            {
                ConnectClassic();
            }
        }

        public virtual void Disconnect()
        {
            ErrorTypes.ErrorInfo rfcError;

            // With no handle, the method does nothing, which makes repeated Disconnect calls and
            // the call in ResetCore harmless.
            if (ConnectionHandle == System.IntPtr.Zero)
                return;

            // The library is loaded before the close call, as in every other path that calls the
            // native SDK here.
            LoadNativeLibrary();

            if (useRfc32Library)
            {
                this.LogProcess("Start disconnecting from server using NetWeaver SDK.");

                rfcError = new ErrorTypes.ErrorInfo();
                CloseConnection(ConnectionHandle, ref rfcError);
                // Zeroing the handle makes IsConnected report false and makes the call paths throw
                // 807 until Connect runs again.
                ConnectionHandle = System.IntPtr.Zero;

                this.LogProcess("Server disconnected using NetWeaver SDK.");
            }
            else
            {
                this.LogProcess("Start disconnecting from server using Classic RFC SDK.");

                // Both call paths call Disconnect and then Connect after a failed call, so this
                // branch is part of that reconnect sequence on the Classic path.
                CloseHandle(ConnectionHandle);
                ConnectionHandle = System.IntPtr.Zero;

                this.LogProcess("Server disconnected using Classic RFC SDK.");
            }
        }

        public virtual void Abort(string strReason)
        {
            if (useRfc32Library)
            {
                // On the NetWeaver path, only h is called, with 815 and the message. The handle is
                // left untouched.
                h(815, "This function can only be used with the Classic RFC SDK.");
            }
            else
            {
                // With no handle there is nothing to abort, and the method returns quietly.
                if (ConnectionHandle == System.IntPtr.Zero)
                    return;

                this.LogProcess("Start aborting from server using Classic RFC SDK.");

                // strReason goes to the library with the abort. Unlike Disconnect, CloseHandle is
                // not called on this path before the handle is dropped.
                AbortWithMessage(ConnectionHandle, strReason);
                ConnectionHandle = System.IntPtr.Zero;

                this.LogProcess("Server aborted using Classic RFC SDK.");
            }
        }

        public virtual int GetAttributes()
        {

            int ret;
            // Both variants throw 807 when no handle is held. Both call ConnectionAttributes.j()
            // before copying the library's attribute values into ConnectionAttributes.
            if (useRfc32Library)
            {
                ret = GetAttributesNetWeaver();
            }
            else
            {
                ret = GetAttributesClassic();
            }
            return ret;
        }

        public virtual int Reset()
        {
            // Full reset with a disconnect. The constructor calls ResetCore(false) instead,
            // because no connection exists while the object is being built.
            int ret = ResetCore(true);
            return ret;
        }

        private int ResetCore(bool isBisResetServer)
        {

            // Disconnect runs before the native arrays are freed below, so the connection is
            // closed before its parameter and table memory is released.
            if (isBisResetServer)
            {
                Disconnect();
            }
            //  Functions.
            ConnectionParams.ResetParameters();
            // Clears the connection parameters and passes ConnectionAttributes through j() so that
            // no values remain from the last connection.
            ConnectionAttributes.j();

            //  Parameters.
            Tables.Clear();
            // Both parameter lists and Tables are emptied. A new InvokeFunction is then needed
            // before CallFunction can send anything.
            ExportParams.Clear();
            ImportParams.Clear();

            //  Table pointer.
            CurrentTable = -1;
            // -1 for both cursors means no table and no row are selected.
            CurrentRow = -1;
            TransactionIdBuilder.B();

            //  Clean up the import parameters array.
            this.FreeNativeParams(ref ImportParamBuffers);

            //  Clean up the export parameters array.
            this.FreeNativeParams(ref ExportParamBuffers);

            //  Clean up the tables array.
            FreeInternalTables();

            // TransactionMode, IntType and NonUnicodeMode are not reset here, so a detected
            // IntType survives a Reset.
            ParseTables = true;
            // Timeout returns to 60 seconds, which ConnectClassic then pushes to the library on
            // the next connect.
            Timeout = 60;

            this.TableCount = 0;

            return 0;
        }

        public override void Eh()
        {
            // noop
        }

        protected internal void AddImportParam(string strName, string value, int iSize)
        {
            // A minimal descriptor with only a name, value and size. GetFunctionInfo uses it for
            // the FUNCNAME and NONE_UNICODE_LENGTH inputs of its interface query.
            ParameterDescriptor parameter = new ParameterDescriptor(strName, value, iSize);
            this.ImportParams.g(parameter);
        }

        protected internal void AddImportParamDetailed(string strName, string strValue, string strTable, int nType, int nDecimals, int nLength, string ParamText)
        {
            // GetFunctionInfo and ReadFunctionInterface both add import parameters through here,
            // with an empty value and the interface's type, decimals, length and text.
            ParameterDescriptor parameter = new ParameterDescriptor(strName, strValue, strTable, nType, nDecimals, nLength, ParamText);
            this.ImportParams.g(parameter);
        }

        protected internal void AddExportParamDetailed(string strName, string strValue, string strTable, int nType, int nDecimals, int nLength, string ParamText)
        {

            // Mirrors AddImportParamDetailed for ExportParams. GetFunctionInfo swaps which of the
            // two it calls for 'E' and 'I' rows when bPrefix is false.
            ParameterDescriptor parameter = new ParameterDescriptor(strName, strValue, strTable, nType, nDecimals, nLength, ParamText);
            this.ExportParams.g(parameter);
        }

        public void InvokeFunction(string strFunction, bool bSkipPrefix, bool bUseCurrentParaValue)
        {
            // The NetWeaver lookup is used only when bSkipPrefix is false. With bSkipPrefix true,
            // or on the Classic path, the interface is read by GetFunctionInfo through an
            // RFC_GET_FUNCTION_INTERFACE call.
            if (useRfc32Library && bSkipPrefix == false)
            {
                GetFunctionInfoNetWeaver(strFunction);
            }
            else
            {
                // bPrefix is always true from here, so 'E' rows become ExportParams and 'I' rows
                // become ImportParams.
                GetFunctionInfo(strFunction, true, bSkipPrefix, bUseCurrentParaValue);
            }
        }

        public virtual int CallFunction(string strFunction, bool bHsKeepConnect, bool bStruture)
        {
            int ret;

            // bHsKeepConnect and bStruture are used only on the Classic path. The NetWeaver path
            // chooses between a direct and a transactional call by TransactionMode alone.
            if (useRfc32Library)
            {
                ret = CallFunctionNetWeaver(strFunction);
            }
            else
            {
                ret = CallFunctionClassic(strFunction, bHsKeepConnect, bStruture);
            }
            return ret;
        }

        protected internal override string GetConfigValue(ColumnContext param)
        {
            string ret;
            // Each key works both ways. When param.hG() is true, the current value is returned as
            // text. Otherwise the value from param is stored and an empty string is returned. Keys
            // are tested with param.f in this fixed order.
            if (param.f("ParseTables"))
            {
                if (param.hG())
                {
                    // ParseTables is written out as the literal "True" or "False". The other
                    // boolean keys use bool + "", which gives the same two words.
                    ret = ParseTables ? "True" : "False";
                }
                else
                {
                    ParseTables = param.hW();
                    ret = "";
                }
            }
            else if (param.f("IntType"))
            {
                if (param.hG())
                {
                    ret = IntType + "";
                }
                else
                {
                    int iIntType;
                    iIntType = param.hD();
                    // Only 0 or 1 can be stored. ConnectClassic treats any other value, such as
                    // the -1 set at construction, as unknown and asks the server through
                    // TREX_GET_ENDIAN.
                    if (iIntType != 0 && iIntType != 1)
                    {
                        throw new RfcException2(816, "Invalid int type value.");
                    }
                    IntType = iIntType;
                    ret = "";
                }
            }
            else if (param.f("MessageServer"))
            {
                if (param.hG())
                {
                    // The message host is also sent as mshost by ConnectNetWeaver.
                    ret = ConnectionParams.GetMessageHost();
                }
                else
                {
                    ConnectionParams.SetMessageHost(param.hS());
                    ret = "";
                }
            }
            else if (param.f("SystemID"))
            {
                if (param.hG())
                {
                    ret = ConnectionParams.GetSystemName();
                }
                else
                {
                    ConnectionParams.SetSystemName(param.hS());
                    ret = "";
                }
            }
            else if (param.f("Group"))
            {
                if (param.hG())
                {
                    ret = ConnectionParams.GetGroup();
                }
                else
                {
                    ConnectionParams.SetGroup(param.hS());
                    ret = "";
                }
            }
            else if (param.f("SncName"))
            {
                if (param.hG())
                {
                    ret = ConnectionParams.GetSncMyName();
                }
                else
                {
                    ConnectionParams.SetSncMyName(param.hS());
                    ret = "";
                }
            }
            else if (param.f("SncQop"))
            {
                if (param.hG())
                {
                    // The integer becomes its decimal text. ConnectNetWeaver sends snc_qop only
                    // when this value is not -1, so -1 leaves it out of the logon arguments.
                    ret = ConnectionParams.GetSncQop() + "";
                }
                else
                {
                    ConnectionParams.SetSncQop(param.hD());
                    ret = "";
                }
            }
            else if (param.f("SncMode"))
            {
                if (param.hG())
                {
                    // The getter returns the text of a bool. The setter's value decides in
                    // ConnectNetWeaver whether the snc entries are added.
                    ret = ConnectionParams.IsSncEnabled() + "";
                }
                else
                {
                    ConnectionParams.SetSncEnabled(param.hW());
                    ret = "";
                }
            }
            else if (param.f("SncPartnerName"))
            {
                if (param.hG())
                {
                    // A null partner name is returned as an empty string. The other string getters
                    // here return whatever ConnectionParams holds.
                    ret = ConnectionParams.GetSncPartnerName() ?? "";
                }
                else
                {
                    ConnectionParams.SetSncPartnerName(param.hS());
                    ret = "";
                }
            }
            else if (param.f("SncLibPath"))
            {
                if (param.hG())
                {
                    ret = ConnectionParams.GetSncLibrary();
                }
                else
                {
                    ConnectionParams.SetSncLibrary(param.hS());
                    ret = "";
                }
            }
            else if (param.f("RequestParamText"))
            {
                // Only the getter does anything. param.hX() picks an ImportParams entry, and its
                // description is returned. An index greater than ImportParams.Y() gives an empty
                // string.
                int index = param.hX();
                if (param.hG())
                {
                    if (index > ImportParams.Y())
                    {
                        ret = "";
                    }
                    else
                    {
                        ParameterDescriptor rfmParamRow = (ParameterDescriptor)(ImportParams.d(index));
                        ret = rfmParamRow.GetDescription();
                    }
                }
                else
                {
                    ret = "";
                }
            }
            else if (param.f("ResponseParamText"))
            {
                // Same as RequestParamText but against ExportParams. The setter form returns an
                // empty string and stores nothing.
                int index = param.hX();
                if (param.hG())
                {
                    if (index > ExportParams.Y())
                    {
                        ret = "";
                    }
                    else
                    {
                        ParameterDescriptor rfmParamRow = (ParameterDescriptor)(ExportParams.d(index));
                        ret = rfmParamRow.GetDescription();
                    }
                }
                else
                {
                    ret = "";
                }
            }
            else if (param.f("NonUnicodeMode"))
            {
                if (param.hG())
                {
                    // NonUnicodeMode decides whether AddTableParam calls
                    // RFC_GET_UNICODE_STRUCTURE. It also decides which result layout
                    // CheckTableStructureIsLineType reads.
                    ret = NonUnicodeMode + "";
                }
                else
                {
                    NonUnicodeMode = param.hW();
                    ret = "";
                }
            }
            else if (param.f("IncludeColumnStr"))
            {
                if (param.hG())
                {
                    ret = GetIncludeColumnStr() + "";
                }
                else
                {
                    SetIncludeColumnStr(param.hW());
                    ret = "";
                }
            }
            else if (param.f("ColumnStr"))
            {
                int index = param.hX();
                // GetFieldDescriptions is called once for the range check and again to fetch the
                // field, so the current table and row at that moment decide what is read. The
                // setter form stores nothing.
                if ((index < 0) || (index >= GetFieldDescriptions().Y()))
                {
                    ret = "";
                }
                else
                {
                    RfcField field = (RfcField)(GetFieldDescriptions().d(index));
                    if (param.hG())
                    {
                        ret = field.GetStringValue();
                    }
                    else
                    {
                        ret = "";
                    }
                }
            }
            else
            {
                // Keys not listed above are resolved by RfcConnection2.
                ret = base.GetConfigValue(param);
            }
            return ret;
        }

        // --------------------
        // Protected
        // --------------------

        protected internal int CurrentRow;
        /// <summary>
        /// When false, ReadInternalTables still passes each raw row to OnTableDataReceived but does
        /// not call ReadRow, so the TableParameter gets no parsed rows.
        /// </summary>
        private bool ParseTables = true;

        /// <summary>
        /// -1 means no table is selected. Every current-table lookup passes this value through
        /// CheckTableIndex first.
        /// </summary>
        protected internal int CurrentTable = -1;
        private int Timeout = 60; // Timeout in seconds.
        /// <summary>
        /// Holds the connection type and logon values that both connect paths read. ResetCore calls
        /// ResetParameters on it.
        /// </summary>
        protected internal ConnectionParameters ConnectionParams = new ConnectionParameters();
        /// <summary>
        /// Filled by GetAttributesClassic or GetAttributesNetWeaver after ConnectionAttributes.j()
        /// has been called on it.
        /// </summary>
        protected internal iF ConnectionAttributes = new iF();
        /// <summary>
        /// Holds TableParameter objects. Entries 0 to TableCount-1 are the table parameters that
        /// the call paths send and read. Tables appended for structure-typed or table-typed
        /// parameters follow them and are reached through a descriptor's Index.
        /// </summary>
        protected internal ObjectList Tables = new ObjectList(); // Tables in an association member list list.
        /// <summary>
        /// BuildImportParams turns each named entry into a consecutive slot of ImportParamBuffers.
        /// </summary>
        protected internal ObjectList ImportParams = new ObjectList(); // Function call import parameters.
        /// <summary>
        /// BuildExportParams gives each named entry a receive slot, and ReadExportParams pairs the
        /// entries with those slots in order.
        /// </summary>
        protected internal ObjectList ExportParams = new ObjectList(); //  Function call export parameters.

        /// <summary>
        /// 0 for direct calls, 1 for calls under a transaction id. SetTransactionMode rejects any
        /// other value.
        /// </summary>
        protected internal int TransactionMode = 0;

        /// <summary>
        /// CreateTransactionId passes each new id to o and SetTransactionId passes the caller's id
        /// to p. The call paths test d() against 0 and 25 and send w() as the id.
        /// </summary>
        protected internal SapConnector.RfcTraceBuilder TransactionIdBuilder = new SapConnector.RfcTraceBuilder();
        /// <summary>
        /// The value is handed to every TableParameter and RfcField built here, and used as the
        /// IntType argument of MarshalHelper.ReadInt32Native. ConnectClassic replaces -1 or any
        /// value other than 0 or 1 with 0 or 1 from the server.
        /// </summary>
        protected internal int IntType = -1; // Integer type for importing and exporting parameters.
        /// <summary>
        /// When true, AddTableParam skips the structure lookups. CheckTableStructureIsLineType then
        /// builds columns itself from its FIELDS rows.
        /// </summary>
        protected internal bool NonUnicodeMode = false; // Run in non unicode mode.
        protected internal bool IncludeColumnStr = false; // Include column header in the field list.

        /// <summary>
        /// BuildInternalTables, ReadInternalTables, ExecuteImportExport and ReadBackParams loop
        /// only up to this value, not over all Tables entries.
        /// </summary>
        protected internal int TableCount = 0; // the count of imported tables.

        protected internal static nint NullHandle = System.IntPtr.Zero;
        /// <summary>
        /// Zero means not connected. The call, transaction-id and attribute methods check it first.
        /// Disconnect, Abort and the finalizer set it back to zero.
        /// </summary>
        public nint ConnectionHandle = NullHandle;

        // Holds data structures passed to DLL functions (import parameters).
        protected ErrorTypes.pj[] ImportParamBuffers = new ErrorTypes.pj[257];

        // Holds data structures passed to DLL functions (export parameters).
        protected ErrorTypes.pj[] ExportParamBuffers = new ErrorTypes.pj[257];

        // Holds data structures passed to DLL functions (tables);
        protected ErrorTypes.pz[] TableBuffers = new ErrorTypes.pz[257];

        /// <summary>
        /// Set by GetFunctionInfoNetWeaver. CallFunctionNetWeaver throws 808 while it is still
        /// zero.
        /// </summary>
        protected nint FunctionDescHandle = System.IntPtr.Zero;
        /// <summary>
        /// CallFunctionNetWeaver creates this from FunctionDescHandle for each call. It destroys it
        /// after reading the results, or before throwing when the call or a transaction step fails.
        /// </summary>
        protected nint FunctionHandle = System.IntPtr.Zero;

        // --------------------

        // the constructor with config param.
        public RfcConnection(object config, object pathInfo)
            : base(config, pathInfo)
        {
            // Runs the reset without a disconnect. It empties the lists, sets both cursors to -1,
            // TableCount to 0 and Timeout to 60, and frees the newly allocated native arrays.
            this.ResetCore(false);
            this.TransactionMode = 0;

            this.NonUnicodeMode = false;

            this.ConnectionHandle = System.IntPtr.Zero;

            // Each used table slot must have zero Y and T pointers, because FreeInternalTables,
            // ReadInternalTables and WriteTableParams treat a zero Y as the end of the used slots.
            for (int i = 0; i < 256; i++)
            {
                TableBuffers[i].Y = System.IntPtr.Zero;
                TableBuffers[i].T = System.IntPtr.Zero;
            }
        }

        protected internal void ApplyConnectionType()
        {
            // Type 1 selects Classic without Unicode, 2 selects Classic with Unicode and 0 selects
            // NetWeaver. Type 3 or any other value leaves both flags as they were.
            int nConnection = ConnectionParams.GetConnectionType();
            if (nConnection == 1)
            {
                useRfc32Library = false;
                useUnicode = false;
            }
            else if (nConnection == 2)
            {
                useRfc32Library = false;
                useUnicode = true;
            }
            else if (nConnection == 0)
            {
                useRfc32Library = true;
                useUnicode = false;
            }
        }

        protected internal int CreateTransactionId()
        {
            // The id buffer is 25 characters, the length the call paths require before a
            // transactional call.
            char[] id = new char[25];

            // Throws 807 without a handle, before any library call.
            if (ConnectionHandle == System.IntPtr.Zero)
            {
                throw new RfcException2(807, "Not connected to SAP system.");
            }

            if (!useRfc32Library)
            {
                this.LogProcess("Start create transaction id using Classic RFC SDK.");

                // start Classic RFC SDK
                RfcResult nRet = CreateTransactionId(ConnectionHandle, ref id);
                // On the Classic path only the RfcResult is checked. CreateException then pulls
                // the library's last error into the message.
                if (nRet != RfcResult.RFC_OK)
                {
                    throw CreateException(802, "Error in creating transaction id.");
                }

                this.LogProcess("Transaction id created using Classic RFC SDK.");
            }
            else
            {
                this.LogProcess("Start create transaction id using NetWeaver SDK.");

                // start NetWeaver SDK
                ErrorTypes.ErrorInfo rfcError = new ErrorTypes.ErrorInfo();
                RfcReturnCode nRet = GetTransactionId(ConnectionHandle, id, ref rfcError);
                // On the NetWeaver path, both the return code and the error struct's Q must be
                // RFC_OK, or 802 is thrown with the library's error text.
                if ((nRet != RfcReturnCode.RFC_OK) || (rfcError.Q != RfcReturnCode.RFC_OK))
                {
                    throw BuildNetWeaverException(802, "Error in creating transaction id.", ref rfcError);
                }
                this.LogProcess("Transaction id created using NetWeaver SDK.");
            }

            // Both call paths call this method when TransactionIdBuilder.d() is 0 in transaction
            // mode, so the new id is then sent by the same call.
            TransactionIdBuilder.o(new string(id), id.Length);

            return 0;
        }

        internal int GetIntTypeFromChar(char c)
        {
            // AddStructureFields treats a -1 result from this as an unrecognised type, then falls
            // back to the field's kind text.
            return TableParameter.GetTypeCode(c);
        }

        protected internal void GetFunctionInfo(string strFunction, bool bPrefix, bool bSkipPrefix, bool bUseCurrentParaValue)
        {
            // Reads a function interface by calling RFC_GET_FUNCTION_INTERFACE with FUNCNAME and a
            // PARAMS table laid out here, then rebuilds ImportParams, ExportParams and Tables from
            // the returned rows. 'E' and 'I' rows become parameters, with their directions swapped
            // when bPrefix is false, and 'T' rows become tables. Parameters whose type code is 17,
            // or 5 when bSkipPrefix is false, also get their own TableParameter through Index.
            this.LogProcess("Start get function info using Classic RFC SDK.");

            // Get the function description
            // Function name.
            this.ExportParams.Clear();
            this.ImportParams.Clear();
            this.Tables.Clear();

            AddImportParam("FUNCNAME", strFunction, 0);

            AddImportParam("NONE_UNICODE_LENGTH", "X", 0);

            // Define the table structure item.
            TableParameter tab_ptab = new TableParameter();
            tab_ptab.SetStreaming(false);
            tab_ptab.SetBigEndian(useUnicode);
            tab_ptab.SetEncoding(IntType);
            tab_ptab.SetTableName("PARAMS");

            // The Unicode layout doubles every character column and keeps the four-byte integer
            // columns. Example: PARAMETER is 30 bytes at offset 1 in the narrow layout and 60
            // bytes at offset 2 in the Unicode one. The narrow columns end at 208 inside a
            // 212-byte line, the Unicode ones at 400 inside 404.
            if (useUnicode)
            {
                tab_ptab.SetLineLength(404);
                tab_ptab.AddColumn("PARAMCLASS", 0, 2, 'C');
                tab_ptab.AddColumn("PARAMETER", 2, 60, 'C');
                tab_ptab.AddColumn("TABNAME", 62, 60, 'C');
                tab_ptab.AddColumn("FIELDNAME", 122, 60, 'C');
                tab_ptab.AddColumn("EXID", 182, 2, 'C');
                tab_ptab.AddColumn("POSITION", 184, 4, 'I');
                tab_ptab.AddColumn("OFFSET", 188, 4, 'I');
                tab_ptab.AddColumn("INTLENGTH", 192, 4, 'I');
                tab_ptab.AddColumn("DECIMALS", 196, 4, 'I');
                tab_ptab.AddColumn("DEFAULT", 200, 42, 'C');
                tab_ptab.AddColumn("PARAMTEXT", 242, 158, 'C');
            }
            else
            {
                tab_ptab.SetLineLength(212);
                tab_ptab.AddColumn("PARAMCLASS", 0, 1, 'C');
                tab_ptab.AddColumn("PARAMETER", 1, 30, 'C');
                tab_ptab.AddColumn("TABNAME", 31, 30, 'C');
                tab_ptab.AddColumn("FIELDNAME", 61, 30, 'C');
                tab_ptab.AddColumn("EXID", 91, 1, 'C');
                tab_ptab.AddColumn("POSITION", 92, 4, 'I');
                tab_ptab.AddColumn("OFFSET", 96, 4, 'I');
                tab_ptab.AddColumn("INTLENGTH", 100, 4, 'I');
                tab_ptab.AddColumn("DECIMALS", 104, 4, 'I');
                tab_ptab.AddColumn("DEFAULT", 108, 21, 'C');
                tab_ptab.AddColumn("PARAMTEXT", 129, 79, 'C');
            }

            // TableCount 1 makes BuildInternalTables and ReadInternalTables handle only the PARAMS
            // table during the interface query.
            this.TableCount = 1;
            this.Tables.g(tab_ptab);

            // SelectTable(0) needs PARAMS already appended. Otherwise CheckTableIndex would throw
            // 432.
            this.SelectTable(0);
            try
            {
                // bHsKeepConnect is true, so on the Classic path this query is a direct call
                // without a transaction id, whatever TransactionMode holds. bUseCurrentParaValue
                // decides whether a failure triggers a reconnect.
                this.CallFunction("RFC_GET_FUNCTION_INTERFACE", true, bUseCurrentParaValue);
            }
            catch (RfcException2 e)
            {
                // Only RfcException2 is rewrapped. The new exception keeps e.N() as its code and
                // adds the function name and e.B() to the text.
                throw new RfcException2(e.N(), "Error retrieving function interface: " + strFunction + ". (" + e.B() + ").");
            }

            // ReadInternalTables has read the returned rows back into the PARAMS table at position
            // 0.
            TableParameter pTable = (TableParameter)Tables.M(0);
            if (pTable == null)
            {
                throw new RfcException2(508, "Error retrieving function interface.");
            }

            // Emptied again so that only the interface of strFunction remains. Tables is not
            // cleared here; ReserveTables(0) below calls Tables.x(0) before the new tables are
            // appended.
            this.ExportParams.Clear();
            this.ImportParams.Clear();
            ObjectList tNames = new ObjectList();
            ObjectList pNames = new ObjectList();

            // Positions of parameters that need their own TableParameter are recorded here. They
            // are handled after all rows are read, when every parameter position is known.
            ColumnList TabExportList = new ColumnList();
            ColumnList TabImportList = new ColumnList();

            for (int i = 0; i < pTable.GetRowCount(); i++)
            {
                ResultRowEntry pRow = pTable.GetRow(i);
                if (pRow == null)
                {
                    throw new RfcException2(508, "Error extracting rows from table.");
                }
                // Only the first character of PARAMCLASS is used. A row whose class starts with
                // 'X' ends the scan, and later rows are ignored.
                char cClass = pRow.a("PARAMCLASS")[0];
                if (cClass == 'X') /* end of import/export block */
                {
                    break;
                }

                // The EXID character becomes a numeric type code. The values 17 and 5 are tested
                // below and again through GetSize() when the linked tables are created.
                int nexId = GetIntTypeFromChar(pRow.a("EXID")[0]);

                string sParam = pRow.a("PARAMETER").Trim();
                string sTable = pRow.a("TABNAME").Trim();
                int nDecimals = this.v(pRow.a("DECIMALS"));

                int nIntLength = this.v(pRow.a("INTLENGTH"));

                string sParamText = pRow.a("PARAMTEXT").Trim();


                // Classes other than 'E', 'I' and 'T' fall through the switch without effect.
                switch (cClass)
                {
                    case 'E':
                        if (bPrefix)
                        {
                            AddExportParamDetailed(sParam, "", sTable, nexId, nDecimals, nIntLength, sParamText);

                            // Code 17 always qualifies for a linked table, code 5 only when
                            // bSkipPrefix is false. ExportParams.Y() - 1 is recorded right after
                            // the append.
                            if ((nexId == 17) || (nexId == 5 && !bSkipPrefix))
                            {
                                TabExportList.M((ExportParams.Y() - 1));
                            }
                        }
                        else
                        {
                            AddImportParamDetailed(sParam, "", sTable, nexId, nDecimals, nIntLength, sParamText);

                            if ((nexId == 17) || (nexId == 5 && !bSkipPrefix))
                            {
                                TabImportList.M((ImportParams.Y() - 1));
                            }
                        }
                        break;
                    case 'I':
                        if (bPrefix)
                        {
                            AddImportParamDetailed(sParam, "", sTable, nexId, nDecimals, nIntLength, sParamText);

                            if ((nexId == 17) || (nexId == 5 && !bSkipPrefix))
                            {
                                TabImportList.M((ImportParams.Y() - 1));
                            }
                        }
                        else
                        {
                            AddExportParamDetailed(sParam, "", sTable, nexId, nDecimals, nIntLength, sParamText);

                            if ((nexId == 17) || (nexId == 5 && !bSkipPrefix))
                            {
                                TabExportList.M((ExportParams.Y() - 1));
                            }
                        }
                        break;
                    case 'T':
                        // Name and type go into two lists in step, so tNames.M(i) always pairs
                        // with pNames.M(i) in the loop below.
                        tNames.g(sParam);
                        pNames.g(sTable);
                        break;
                }
            }
            ReserveTables(0);
            for (int i = 0; i < tNames.Y(); i++)
            {
                // AddTableParam with -1 creates a new table, sets its layout from the server and
                // appends it, in the order of the 'T' rows.
                AddTableParam((string)tNames.M(i), (string)pNames.M(i), -1);
            }

            // Each recorded export position gets a table appended after the 'T' tables. A code-17
            // table is given one row through EnsureRowCount(1). attr.Index keeps the new table's
            // position for FillNativeParam and ReadNativeParam.
            for (int i = 0; i < TabExportList.w(); ++i)
            {
                ParameterDescriptor attr = (ParameterDescriptor)ExportParams.M(TabExportList.j(i));
                if (attr.GetSize() == 17 || attr.GetSize() == 5)
                {
                    AddTableParam(attr.GetName(), attr.GetText(), -1);
                    int nIndex = Tables.Y() - 1;
                    TableParameter table = (TableParameter)Tables.M(nIndex);
                    if (attr.GetSize() == 17)
                    {
                        table.EnsureRowCount(1);
                    }
                    attr.Index = nIndex;
                }
            }

            // Same as the export loop, for recorded import positions, so import-linked tables come
            // after export-linked ones.
            for (int i = 0; i < TabImportList.w(); ++i)
            {
                ParameterDescriptor attr = (ParameterDescriptor)ImportParams.M(TabImportList.j(i));
                if (attr.GetSize() == 17 || attr.GetSize() == 5)
                {
                    AddTableParam(attr.GetName(), attr.GetText(), -1);
                    int nIndex = Tables.Y() - 1;
                    TableParameter table = (TableParameter)Tables.M(nIndex);
                    if (attr.GetSize() == 17)
                    {
                        table.EnsureRowCount(1);
                    }
                    attr.Index = nIndex;
                }
            }

            // TableCount covers only the 'T' tables. Tables appended for parameters are therefore
            // not sent as table parameters but reached through each parameter's Index.
            this.TableCount = tNames.Y();
            // CurrentTable becomes 0 when any table exists, otherwise -1. CurrentRow is not reset
            // here.
            if (this.IsRawLogEnabled() == 0)
            {
                this.CurrentTable = -1;
            }
            else
            {
                this.CurrentTable = 0;
            }

            this.LogProcess("Get function info done using Classic RFC SDK.");
        }

        protected internal virtual int AddTableParam(string strTableName, string strParamName, int nReCallParaIndex)
        {
            TableParameter TableName;

            // When an existing table is reconfigured, this call throws 432 if no current table is
            // in range.
            if (nReCallParaIndex != -1)
            {
                EnsureCurrentTable(false);
            }
            TableName = null;
            if (nReCallParaIndex == -1)
            {
                // With -1 a new TableParameter is created here and appended only at the end, after
                // its layout is filled. Any other index reconfigures Tables.M(nReCallParaIndex) in
                // place.
                TableName = new TableParameter();
            }
            else
            {
                TableName = (TableParameter)Tables.M(nReCallParaIndex);
            }
            TableName.SetStreaming(false);
            TableName.SetBigEndian(useUnicode);
            TableName.SetEncoding(IntType);
            // The parameter name becomes the table name and the type name is kept separately
            // through SetTypeName.
            TableName.SetTableName(strTableName);

            TableName.SetTypeName(strParamName);

            SapConnector.RfcTraceBuilder lineType = new SapConnector.RfcTraceBuilder();
            // lineType starts from the type name. CheckTableStructureIsLineType may call p on it
            // with a line type read from the server, and lineType.w() is what the lookups below
            // receive.
            lineType.p(strParamName);

            this.CheckTableStructureIsLineType(strParamName, lineType, TableName);


            if (!NonUnicodeMode)
            {
                try
                {
                    // RetrieveUnicodeStructure sets the line length and columns. When it throws
                    // 802, RetrieveFieldInfo is tried with the same name.
                    this.RetrieveUnicodeStructure(lineType.w(), TableName);
                }
                catch (RfcException2 e)
                {
                    // RfcException2 with any other code is caught and not rethrown, so the table
                    // keeps whatever columns it had before.
                    if (e.N() == 802)
                    {
                        this.RetrieveFieldInfo(lineType.w(), TableName);
                    }
                }
            }

            if (nReCallParaIndex == -1)
            {
                Tables.g(TableName);
            }
            return 0;
        }

        protected internal void FreeNativeParams(ref ErrorTypes.pj[] pPara)
        {

            // Every slot of the array is visited, not only up to the first empty one. Non-zero G,
            // d and s pointers are freed, and every field is zeroed, so a later pass or the
            // finalizer skips the slot instead of freeing it again.
            for (int i = 0; i < pPara.Length; i++)
            {
                if (pPara[i].G != System.IntPtr.Zero)
                {
                    FreeMemory(pPara[i].G);
                }

                if (pPara[i].d != System.IntPtr.Zero)
                {
                    FreeMemory(pPara[i].d);
                }

                if (pPara[i].s != System.IntPtr.Zero)
                {
                    FreeMemory(pPara[i].s);
                }

                pPara[i].G = System.IntPtr.Zero;
                pPara[i].j = 0;
                pPara[i].d = System.IntPtr.Zero;
                pPara[i].s = System.IntPtr.Zero;
                pPara[i].P = 0;
                pPara[i].D = 0;
            }
        }

        protected internal void BuildImportParams()
        {
            // 256 or more entries throw 804 before anything is freed. This keeps at least one zero
            // slot after the last filled one in the 257-slot array.
            if (ImportParams.Y() >= 256)
            {
                throw new RfcException2(804, "Maximum number of allowable parameters exceeded.");
            }

            // Clean up the import parameters array.
            this.FreeNativeParams(ref ImportParamBuffers);

            int index = 0;
            for (int i = 0; i < ImportParams.Y(); i++)
            {
                ParameterDescriptor parameter = (ParameterDescriptor)ImportParams.M(i);

                // A skipped parameter takes no slot, so later slots shift down, and buffer
                // positions can differ from ImportParams positions.
                if (parameter.GetName().Length == 0) // Unnamed parameters are not sended
                {
                    continue;
                }

                // Import slots receive the encoded value. bExport false makes FillNativeParam
                // allocate and fill the value block.
                this.FillNativeParam(parameter, ref ImportParamBuffers[index++], false, useUnicode);
            }
        }

        protected internal void BuildExportParams()
        {
            if (ExportParams.Y() >= 256)
            {
                throw new RfcException2(804, "Maximum number of allowable parameters exceeded.");
            }

            // Clean up the export parameters array.
            this.FreeNativeParams(ref ExportParamBuffers);

            int index = 0;
            for (int i = 0; i < ExportParams.Y(); i++)
            {
                ParameterDescriptor parameter = (ParameterDescriptor)ExportParams.M(i);

                if (parameter.GetName().Length == 0) // Unnamed parameters are not sended
                {
                    continue;
                }

                // Export slots get empty receive buffers sized by type code, because bExport is
                // true.
                this.FillNativeParam(parameter, ref ExportParamBuffers[index++], true, useUnicode);
            }
        }

        protected internal void BuildInternalTables()
        {

            // Creates a native table for each of the first TableCount tables with a non-empty name
            // and copies its rows in. Each table goes into the next free TableBuffers slot, and
            // null or unnamed tables use no slot.
            if (Tables.Y() >= 256)
            {
                throw new RfcException2(804, "Maximum number of tables exceeded (" + 256 + ").");
            }

            // Clean up the tables array.
            FreeInternalTables();

            uint index = 0;
            for (int i = 0; i < this.TableCount; ++i)
            {
                TableParameter pTable = (TableParameter)Tables.M(i);

                if (pTable == null)
                {
                    continue;
                }

                if (pTable.GetTableName().Length == 0) // Unnamed tables don't send at all.
                {
                    continue;
                }

                int pTabLineSize = pTable.GetLineLength();

                // The table is created with the declared line length and row count, so every row
                // must later match that length exactly.
                nint tableHandle = CreateItabRow(pTable.GetTableName(), (uint)pTabLineSize, (uint)pTable.GetRowCount());

                if (tableHandle == System.IntPtr.Zero)
                {
                    throw CreateException(809, "Unable to create internal table");
                }

                for (int j = 0; j < pTable.GetRowCount(); j++)
                {
                    int retCode = 0;
                    Byte[] aRowData = pTable.GetRowBytes(j, this);
                    // Each row from GetRowBytes must be exactly the line length, or 508 is thrown.
                    // Example: a narrow-layout PARAMS row must be 212 bytes.
                    if (aRowData.Length != pTabLineSize)
                    {
                        throw new RfcException2(508, "Error creating row when loading internal tables.");
                    }
                    // Each row is copied into a temporary CoTaskMem block for PutItabLine and
                    // freed right after. Line numbers passed to PutItabLine start at 1.
                    nint rowDataPt = Marshal.AllocCoTaskMem(aRowData.Length);
                    Marshal.Copy(aRowData, 0, rowDataPt, aRowData.Length);

                    GetCallInfoHandle(tableHandle);
                    retCode = PutItabLine(tableHandle, (uint)(j + 1), rowDataPt);

                    Marshal.FreeCoTaskMem(rowDataPt);
                    rowDataPt = System.IntPtr.Zero;

                    // Any non-zero code from PutItabLine throws 809 with the library's last error.
                    // The table already recorded in earlier slots stays there for
                    // FreeInternalTables.
                    if (retCode != 0)
                    {
                        throw CreateException(809, "Unable to add lines to internal table");
                    }
                }

                // The name is allocated in the connection's encoding. Its length in characters
                // goes into m, which ReadInternalTables and WriteTableParams pass back to
                // ReadString.
                this.TableBuffers[index].Y = MarshalHelper.AllocString(pTable.GetTableName(), this.useUnicode);
                this.TableBuffers[index].m = (uint)pTable.GetTableName().Length;
                this.TableBuffers[index].d = 0;
                this.TableBuffers[index].y = (uint)pTabLineSize;
                this.TableBuffers[index].T = tableHandle;
                this.TableBuffers[index].h = default(ErrorTypes.Wo);
                this.TableBuffers[index].f = 0;

                // A zero Y in the next slot marks the end for FreeInternalTables,
                // ReadInternalTables and WriteTableParams. With Tables.Y() below 256, index + 1
                // stays inside the 257-slot array.
                this.TableBuffers[index + 1].Y = System.IntPtr.Zero;

                ++index;
            }
        }

        protected internal void FreeInternalTables()
        {
            int i = 0;
            // Stops at the first slot with a zero Y, so this relies on BuildInternalTables or the
            // structure lookups having marked the end. Each used slot has ItabLength called on its
            // T handle and is then cleared in finally.
            for (i = 0; i < 256; ++i)
            {
                if (TableBuffers[i].Y == System.IntPtr.Zero)
                {
                    break;
                }

                try
                {
                    ItabLength(TableBuffers[i].T);

                }
                catch (RfcException2)
                {
                    // An RfcException2 from the handle release is not rethrown. A new 809
                    // exception naming the slot index is passed to I, and the loop continues.
                    I(CreateException(809, "Error deleting internal table handle at index " + i));
                }
                finally
                {
                    // The finally block runs whether or not the release threw. It frees the name
                    // and zeroes the slot, so the slot counts as unused afterwards.
                    TableBuffers[i].T = System.IntPtr.Zero;

                    if (TableBuffers[i].Y != System.IntPtr.Zero)
                    {
                        FreeMemory(TableBuffers[i].Y);
                    }
                    TableBuffers[i].Y = System.IntPtr.Zero;
                    TableBuffers[i].m = 0;
                    TableBuffers[i].y = 0;
                    TableBuffers[i].d = 0;
                    TableBuffers[i].f = 0;
                    TableBuffers[i].h = default(ErrorTypes.Wo);
                    TableBuffers[i].y = 0;
                }
            }
        }

        protected internal void ReadInternalTables()
        {
            P(1);
            // Pairs TableBuffers slot i with Tables.M(i) for the first TableCount tables. It stops
            // at the first slot with a zero Y or a null table.
            for (int i = 0; i < this.TableCount; ++i)
            {
                if (TableBuffers[i].Y == System.IntPtr.Zero)
                {
                    break;
                }

                TableParameter pTable = (TableParameter)Tables.M(i);
                if (pTable == null)
                {
                    break;
                }

                string strTableName = MarshalHelper.ReadString(TableBuffers[i].Y, (int)TableBuffers[i].m, useUnicode);
                int nExternalTabLineSize = (int)TableBuffers[i].y;
                // The name in the slot must match the TableParameter at the same position.
                // Otherwise 508 is thrown before any row is read.
                if (!pTable.GetTableName().Equals(strTableName))
                {
                    throw new RfcException2(508, "Internal table mapping error.");
                }
                // EnsureRowCount(0) is called on the table before any returned row is read into
                // it.
                pTable.EnsureRowCount(0);
                uint j = 1;

                for (; true; j++)
                {

                    nint pRow = this.GetItabLine(TableBuffers[i].T, j);
                    if (pRow == (System.IntPtr.Zero))
                    {
                        break;
                    }

                    // The row buffer size comes from the slot's y value recorded at build time, so
                    // every row copied is one full line.
                    byte[] temp = new Byte[nExternalTabLineSize];
                    Marshal.Copy(pRow, temp, 0, temp.Length);
                    this.HandleTableData(strTableName, temp, nExternalTabLineSize);

                    if (ParseTables)
                    {
                        pTable.ReadRow(temp, this);
                    }
                }
            }
            // The cursor is reset after every Classic call: first table and first row when any
            // exist, otherwise -1 for both.
            if (this.IsRawLogEnabled() == 0)
            {
                CurrentTable = -1;
                CurrentRow = -1;
            }
            else
            {
                CurrentTable = 0;
                CurrentRow = GetRowCount() > 0 ? 0 : -1;
            }
            // Frees the native tables, so they exist only between BuildInternalTables and the end
            // of this method.
            FreeInternalTables();
        }

        protected internal RfcException2 CreateException(int nCode, string strDefaultText)
        {

            // The struct is prepared as in ConnectClassic and then filled by LastErrorBuffer.
            // BuildClassicException uses it for the text.
            ErrorTypes.ph rfcErrorInfo = new ErrorTypes.ph();
            rfcErrorInfo.f = default(ErrorTypes.Wl);
            rfcErrorInfo.D = null;
            rfcErrorInfo.q = null;
            int rc = LastErrorBuffer(ref rfcErrorInfo);
            RfcException2 e = BuildClassicException(nCode, strDefaultText, ref rfcErrorInfo);
            return e;
        }


        protected internal void ReadExportParams()
        {
            int index = 0;
            // Walks ExportParams and ExportParamBuffers in order and stops at the first slot with
            // a zero G. ReadNativeParam frees and zeroes each slot's G and d once it has decoded
            // them.
            for (int i = 0; i < ExportParams.Y(); ++i)
            {
                if (ExportParamBuffers[index].G == System.IntPtr.Zero)
                {
                    break;
                }

                ParameterDescriptor parameter = (ParameterDescriptor)ExportParams.M(i);

                ReadNativeParam(parameter, ref ExportParamBuffers[index++], useUnicode);
            }
        }

        protected internal void NotifyCallStart(string strFunction, string strAct, int istart)
        {
            // Does nothing unless logRawData is set. istart 0 labels the lines Send and any other
            // value Receive.
            if (!logRawData)
            {
                return;
            }

            // The Classic call paths and the structure lookups call this with 0 before a call and
            // 1 after it. The transactional branch of CallFunctionClassic writes only the 0 trace.
            this.WriteImportParams(strFunction, strAct, istart);
            this.WriteExportParams(strFunction, strAct, istart);
            this.WriteTableParams(strFunction, strAct, istart);
        }

        protected internal void WriteImportParams(string strFunction, string strAct, int istart)
        {
            // Stops at the first slot with a zero G, the end that BuildImportParams leaves after
            // the last filled slot.
            for (int j = 0; j < ImportParamBuffers.Length; ++j)
            {
                ErrorTypes.pj pInfo = ImportParamBuffers[j];
                if (pInfo.G == System.IntPtr.Zero)
                {
                    break;
                }

                TraceParameter(strFunction, strAct, istart, true, ref pInfo);
            }
        }

        protected internal void WriteExportParams(string strFunction, string strAct, int istart)
        {
            for (int j = 0; j < ExportParamBuffers.Length; ++j)
            {
                ErrorTypes.pj pInfo = ExportParamBuffers[j];
                if (pInfo.G == System.IntPtr.Zero)
                {
                    break;
                }

                TraceParameter(strFunction, strAct, istart, false, ref pInfo);
            }
        }

        protected internal void WriteTableParams(string strFunction, string strAct, int istart)
        {
            // For each used slot, TraceTableRow in the loop condition writes rows 1, 2, and so on.
            // The loop body is empty, and the first false return ends it.
            for (int j = 0; j < TableBuffers.Length; ++j)
            {
                ErrorTypes.pz pInfo = TableBuffers[j];
                if (pInfo.Y == System.IntPtr.Zero)
                {
                    break;
                }

                string strTable = MarshalHelper.ReadString(pInfo.Y, (int)pInfo.m, useUnicode);
                int nLineSize = (int)pInfo.y;
                for (int i = 1; (TraceTableRow(strFunction, strAct, istart, ref pInfo, strTable, nLineSize, i)); i++)
                {
                    ;
                }
            }
        }

        /// <summary>
        /// Runs one Classic call. It validates the handle and the transaction id, marshals imports,
        /// exports and tables, then calls. On success it reads exports and tables back and frees
        /// the native memory. On failure it frees the buffers, reconnects when bStrucure is true
        /// and the connection type is not 3, and throws.
        /// </summary>
        private int CallFunctionClassic(string strFunction, bool bHsKeepConnect, bool bStrucure)
        {
            int lRet = 0;

            if ((System.IntPtr)ConnectionHandle == NullHandle)
            {
                throw new RfcException2(807, "Not connected to SAP system.");
            }

            this.LogProcess("Start call function using Classic RFC SDK.");


            // In transaction mode an id of length 0 is created on demand, and any length other
            // than 25 throws 812. bHsKeepConnect skips this check entirely. Example: length 0
            // calls CreateTransactionId, length 25 passes, length 10 throws.
            if (!bHsKeepConnect && TransactionIdBuilder.d() != 25 && TransactionMode == 1)
            {
                if (TransactionIdBuilder.d() == 0)
                {
                    CreateTransactionId();
                }
                else
                {
                    SapConnector.RfcTraceBuilder ex = new SapConnector.RfcTraceBuilder();
                    ex.e("Invalid transaction id, the length of transaction id must be ");
                    ex.w(25);
                    ex.e(".");
                    throw new RfcException2(812, ex.w());
                }
            }

            // All three arrays must be built before the call, because the library receives the
            // import, export and table arrays by ref.
            BuildImportParams();

            BuildExportParams();

            BuildInternalTables();

            String exception = null;
            RfcResult nRet = RfcResult.RFC_OK;
            // A direct CallReceive is made when bHsKeepConnect is set or TransactionMode is 0. The
            // other branch sends the call under the transaction id.
            if ((bHsKeepConnect) || (TransactionMode == 0))
            {
                this.NotifyCallStart("CallFunction", strFunction, 0);

                long ticks = 0;
                if (IsPerformanceLogEnabled())
                {
                    // The static base timer is read before and after, and the difference is logged
                    // only when performance logging is on.
                    ticks = RfcConnection2.CurrentMillis();
                }
                // exception is filled by CallReceive and is added to the error message below when
                // it is not null.
                nRet = CallReceive(ConnectionHandle, strFunction, ref ImportParamBuffers, ref ExportParamBuffers, ref TableBuffers, ref exception);

                if (IsPerformanceLogEnabled())
                {
                    ticks = RfcConnection2.CurrentMillis() - ticks;
                    LogPerformance("Classic RFC Invoke Function ", strFunction, ticks);
                }

                this.NotifyCallStart("CallFunction", strFunction, 1);
                this.LogProcess("RfcCallReceive is done using Classic RFC SDK.");
            }
            else
            {
                // The transaction id text is passed as a char array that IndirectCallEx and
                // ConfirmTransactionId receive by ref.
                char[] tid = TransactionIdBuilder.w().ToCharArray();

                this.NotifyCallStart("IndirectCallFunction", strFunction, 0);

                long ticks = 0;
                if (IsPerformanceLogEnabled())
                {
                    ticks = RfcConnection2.CurrentMillis();
                }
                // Only import and table buffers go to the transactional call. The export slots
                // built above are not passed to it.
                nRet = IndirectCallEx(ConnectionHandle, strFunction, ref ImportParamBuffers, ref TableBuffers, ref tid);

                // Confirmation runs only after a successful indirect call, and its result replaces
                // nRet for the check below.
                if (nRet == RfcResult.RFC_OK)
                {
                    nRet = ConfirmTransactionId(ConnectionHandle, ref tid);
                }

                if (IsPerformanceLogEnabled())
                {
                    ticks = RfcConnection2.CurrentMillis() - ticks;
                    LogPerformance("Classic RFC Invoke Function ", strFunction, ticks);
                }

                this.LogProcess("RfcIndirectCallFunction is done using Classic RFC SDK.");
            }

            if (nRet != RfcResult.RFC_OK)
            {
                SapConnector.RfcTraceBuilder msg = new SapConnector.RfcTraceBuilder();
                msg.p("Error calling function '");
                msg.e(strFunction);
                msg.e("'");
                if (exception != null)
                {
                    msg.e(" (SAP exception: ");
                    msg.e(exception);
                    msg.e(")");
                }

                // The exception is built before the buffers are freed and before any reconnect, so
                // CreateException reads the library's last error from this call.
                RfcException2 e = CreateException(802, msg.w());

                FreeNativeParams(ref ImportParamBuffers);
                FreeNativeParams(ref ExportParamBuffers);
                FreeInternalTables();

                this.LogProcess("Rfc function invoking failed.");

                // Reconnecting happens only when bStrucure is true and the connection type is not
                // 3. GetFunctionInfo passes its bUseCurrentParaValue here, and the probes in
                // ConnectClassic pass false.
                if (ConnectionParams.GetConnectionType() != 3 && bStrucure)
                {
                    this.LogProcess("Rfc function invoking failed, reconnect: close connection.");
                    this.Disconnect();
                    this.LogProcess("Rfc function invoking failed, reconnect: open connection.");
                    this.Connect();
                }

                throw e;
            }

            // Import buffers are released first. Export buffers are freed only after
            // ReadExportParams and ReadInternalTables have copied the results out.
            FreeNativeParams(ref ImportParamBuffers); /* Free any required memory. */

            ReadExportParams();
            ReadInternalTables();

            FreeNativeParams(ref ExportParamBuffers);

            this.LogProcess("Call function done using Classic RFC SDK.");
            return lRet;
        }

        protected internal int CallFunctionNetWeaver(string strFunction)
        {
            // Requires a handle and the FunctionDescHandle set by GetFunctionInfoNetWeaver. It
            // creates a function object, fills it through ExecuteImportExport, and then either
            // invokes it directly (mode 0) or runs create, invoke, submit, confirm and destroy on
            // a transaction. Results are read through ReadBackParams before the function object is
            // destroyed.
            ErrorTypes.ErrorInfo rfcError = new ErrorTypes.ErrorInfo();

            if (ConnectionHandle == System.IntPtr.Zero)
            {
                throw BuildNetWeaverException(807, "Not connected to SAP system.", ref rfcError);
            }

            if (FunctionDescHandle == System.IntPtr.Zero)
            {
                throw BuildNetWeaverException(808, "Null function description handler, please invoke GetFunctionInfo first.", ref rfcError);
            }

            this.LogProcess("Start call function using NetWeaver SDK.");

            // A new function object is made for each call from the stored description, so the
            // description can be reused across calls.
            FunctionHandle = CreateFunction(FunctionDescHandle, ref rfcError);

            if ((rfcError.Q != RfcReturnCode.RFC_OK) || (FunctionHandle == System.IntPtr.Zero))
            {
                throw BuildNetWeaverException(808, "Error creating function.", ref rfcError);
            }

            // With bFirst true, ExportParams only get Value.I() called. Only ImportParams and the
            // first TableCount tables are pushed into the function.
            ExecuteImportExport(strFunction, FunctionHandle, true); // Imports.

            RfcReturnCode nRet = RfcReturnCode.RFC_OK;
            if (TransactionMode == 1)
            {
                // Same id rule as the Classic path: length 0 creates an id, and any other length
                // except 25 throws 812.
                if (TransactionIdBuilder.d() == 0)
                {
                    CreateTransactionId();
                }
                else
                {
                    if (TransactionIdBuilder.d() != 25)
                    {
                        SapConnector.RfcTraceBuilder ex = new SapConnector.RfcTraceBuilder();
                        ex.e("Invalid transaction id, the length of transaction id must be ");
                        ex.w(25);
                        ex.e(".");
                        throw new RfcException2(812, ex.w());
                    }
                }

                String tranUnumber = null;

                long ticks = 0;
                if (IsPerformanceLogEnabled())
                {
                    ticks = RfcConnection2.CurrentMillis();
                }
                // The current id text goes to CreateTransaction, and the transaction handle it
                // returns drives the four steps below.
                nint currTid = this.CreateTransaction(ConnectionHandle, TransactionIdBuilder.w().ToCharArray(), ref tranUnumber, ref rfcError);

                // From here on, every failing transaction step destroys FunctionHandle before
                // throwing its 808 or 802 exception.
                if ((rfcError.Q != RfcReturnCode.RFC_OK) || (currTid == System.IntPtr.Zero))
                {
                    RfcException2 excpNet = BuildNetWeaverException(808, "Error creating transaction handler.", ref rfcError);
                    this.DestroyFunction(FunctionHandle, ref rfcError);
                    throw excpNet;
                }
                // The function runs inside the transaction and is then submitted, confirmed and
                // destroyed, each step checked against both the return code and rfcError.Q.
                nRet = this.InvokeInTransaction(currTid, FunctionHandle, ref rfcError);

                if ((nRet != RfcReturnCode.RFC_OK) || (rfcError.Q != RfcReturnCode.RFC_OK))
                {
                    RfcException2 excpNet = BuildNetWeaverException(802, "Error invoking transaction function.", ref rfcError);
                    this.DestroyFunction(FunctionHandle, ref rfcError);
                    throw excpNet;
                }
                nRet = SubmitTransaction(currTid, ref rfcError);
                if ((nRet != RfcReturnCode.RFC_OK) || (rfcError.Q != RfcReturnCode.RFC_OK))
                {
                    RfcException2 excpNet = BuildNetWeaverException(802, "Error submitting transaction function.", ref rfcError);
                    this.DestroyFunction(FunctionHandle, ref rfcError);
                    throw excpNet;
                }
                nRet = ConfirmTransaction(currTid, ref rfcError);
                if ((nRet != RfcReturnCode.RFC_OK) || (rfcError.Q != RfcReturnCode.RFC_OK))
                {
                    RfcException2 excpNet = BuildNetWeaverException(802, "Error confirming transaction.", ref rfcError);
                    this.DestroyFunction(FunctionHandle, ref rfcError);
                    throw excpNet;
                }
                nRet = DestroyTransaction(currTid, ref rfcError);
                if ((nRet != RfcReturnCode.RFC_OK) || (rfcError.Q != RfcReturnCode.RFC_OK))
                {
                    RfcException2 excpNet = BuildNetWeaverException(802, "Destroying transaction handle failed.", ref rfcError);
                    this.DestroyFunction(FunctionHandle, ref rfcError);
                    throw excpNet;
                }

                if (IsPerformanceLogEnabled())
                {
                    ticks = RfcConnection2.CurrentMillis() - ticks;
                    LogPerformance("NetWeaver RFC Invoke Function ", strFunction, ticks);
                }
            }
            else
            {
                long ticks = 0;

                if (IsPerformanceLogEnabled())
                {
                    ticks = RfcConnection2.CurrentMillis();
                }
                // Mode 0 invokes the function directly on the connection. Performance timing wraps
                // only this call.
                nRet = this.InvokeFunction(ConnectionHandle, FunctionHandle, ref rfcError);
                if (IsPerformanceLogEnabled())
                {
                    ticks = RfcConnection2.CurrentMillis() - ticks;
                    LogPerformance("NetWeaver RFC Invoke Function ", strFunction, ticks);
                }
            }

            // On the transactional branch each step was already checked, so this test acts on the
            // result of the direct invoke.
            if ((nRet != RfcReturnCode.RFC_OK) || (rfcError.Q != RfcReturnCode.RFC_OK))
            {

                this.LogProcess("Call function failed using NetWeaver SDK.");

                RfcException2 excpNet = BuildNetWeaverException(802, "Error calling function " + strFunction + ".", ref rfcError);

                this.DestroyFunction(FunctionHandle, ref rfcError);

                // Unlike the Classic path, a failed invoke here always reconnects, whatever the
                // connection type, before the exception is thrown.
                this.Disconnect();
                this.Connect();

                throw excpNet;
            }

            // ReadBackParams also moves CurrentTable and CurrentRow to the first table, or -1 when
            // there is none.
            this.ReadBackParams(strFunction, FunctionHandle); // Exports.

            // The function object is destroyed only after results have been read from it. A
            // failure here throws 802 even though the results are already in the lists.
            RfcReturnCode lRet = this.DestroyFunction(FunctionHandle, ref rfcError);
            if ((lRet != RfcReturnCode.RFC_OK) || (rfcError.Q != RfcReturnCode.RFC_OK))
            {
                throw BuildNetWeaverException(802, "Error destroying function " + strFunction + ".", ref rfcError);
            }
            this.LogProcess("Call function done using NetWeaver SDK.");
            return 0;
        }

        private static void FreeMemory(nint p)
        {
            // Used for blocks from MarshalHelper.AllocString as well as AllocCoTaskMem, since
            // FreeNativeParams and FreeInternalTables release both kinds through here.
            Marshal.FreeCoTaskMem(p);
        }

        public RfcException2 BuildClassicException(int nCode, string strDefaultText, ref ErrorTypes.ph errorInfo)
        {
            string strText = strDefaultText;

            // When the first character of both D and q is zero, the default text only gets a
            // trailing period. Otherwise it becomes "text: [f] q (D)." with trailing NUL
            // characters trimmed. Example: "Error retrieving attributes" with empty buffers
            // becomes "Error retrieving attributes.".
            if (errorInfo.D[0] == 0 && errorInfo.q[0] == 0)
            {
                if (!strText.EndsWith("."))
                {
                    strText += ".";
                }
            }
            else
            {
                strText = strText + ": " + "[" + errorInfo.f + "] " + new String(errorInfo.q).TrimEnd('\0') + " (" + new String(errorInfo.D).TrimEnd('\0') + ").";
            }
            RfcException2 e = new RfcException2(nCode, strText);

            return e;
        }

        public RfcException2 BuildNetWeaverException(int nCode, string strDefaultText, ref ErrorTypes.ErrorInfo errorInfo)
        {
            string strText = strDefaultText;

            // Same rule as the Classic builder, using T and i for the check and x, i and T for the
            // formatted text.
            if (errorInfo.T[0] == 0 && errorInfo.i[0] == 0)
            {
                if (!strText.EndsWith("."))
                {
                    strText += ".";
                }
            }
            else
            {
                strText = strText + ": " + "[" + errorInfo.x + "] " + new String(errorInfo.i).TrimEnd('\0') + " (" + new String(errorInfo.T).TrimEnd('\0') + ").";
            }

            RfcException2 e = new RfcException2(nCode, strText);
            return e;
        }

        protected void ClearAttributeStruct(ref ErrorTypes.pM pSAPAttr)
        {
            // Nulls nine fields of the struct before GetAttributesBuffer fills it by ref.
            pSAPAttr.C = null;
            pSAPAttr.Y = null;
            pSAPAttr.v = null;
            pSAPAttr.h = null;
            pSAPAttr.G = null;
            pSAPAttr.U = null;
            pSAPAttr.L = null;
            pSAPAttr.R = null;
            pSAPAttr.w = null;
        }

        private bool TraceTableRow(string strFunction, string strAct, int istart, ref ErrorTypes.pz itab, string strName, int nLen, int nRow)
        {
            // Returns false when the native table has no row nRow. That is how WriteTableParams
            // knows the table has ended.
            nint rowPtr = this.GetItabLine(itab.T, (uint)nRow);

            if (rowPtr == System.IntPtr.Zero)
            {
                return false;
            }

            // The line holds the caller label, Send or Receive, the function, the table name and
            // then the row's nLen bytes, each passed to q and followed by a space.
            SapConnector.RfcTraceBuilder ret = new SapConnector.RfcTraceBuilder();
            ret.e(strFunction);
            if (istart == 0)
            {
                ret.e("\tSend\t");
            }
            else
            {
                ret.e("\tReceive\t");
            }

            ret.e(strAct);
            ret.e("\tTable Parameter\t");
            ret.e(strName);
            ret.e("\t");

            Byte[] temp = new Byte[nLen];
            Marshal.Copy(rowPtr, temp, 0, temp.Length);

            for (int k = 0; k < temp.Length; k++)
            {
                ret.q(temp[k]);
                ret.f(' ');
            }
            WriteLog(ret.w());

            return true;
        }

        /// <summary>
        /// Builds one tab-separated log line for a parameter slot. It holds the caller label, Send
        /// or Receive, the function and a direction label, then name, nlen, type and leng, and the
        /// value via AppendParamValue.
        /// </summary>
        private void TraceParameter(string strFunction, string strAct, int istart, bool bImport, ref ErrorTypes.pj RFCParameter)
        {
            SapConnector.RfcTraceBuilder ret = new SapConnector.RfcTraceBuilder();
            ret.e(strFunction);

            if (istart == 0)
            {
                ret.e("\tSend\t");
            }
            else
            {
                ret.e("\tReceive\t");
            }

            ret.e(strAct);

            // Import slots (bImport true) are labelled "Export Parameter" and export slots "Import
            // Parameter".
            if (bImport)
            {
                ret.e("\tExport Parameter\t");
            }
            else
            {
                ret.e("\tImport Parameter\t");
            }

            string name = MarshalHelper.ReadString(RFCParameter.G, (int)RFCParameter.j, useUnicode);

            ret.e("name : " + name + "\t");
            ret.e("nlen : " + RFCParameter.j + "\t");
            ret.e("type : " + RFCParameter.D + "\t");
            ret.e("leng : " + RFCParameter.P + "\t");
            ret.e("addr : ");
            AppendParamValue(ret, ref RFCParameter);
            WriteLog(ret.w());
        }

        private void AppendParamValue(SapConnector.RfcTraceBuilder ps, ref ErrorTypes.pj MELDANIXData)
        {
            // Types 8, 9 and 10 read a 4-, 2- and 1-byte integer from d, and 7 reads a double.
            // Type 0 and all others dump P bytes. These sizes match what FillNativeParam writes
            // for the same codes.
            switch (MELDANIXData.D)
            {
                case 8:
                    {
                        Int32 nValue = Marshal.ReadInt32(MELDANIXData.d);
                        ps.w(nValue);
                        break;
                    }
                case 9:
                    {
                        Int16 nValue = Marshal.ReadInt16(MELDANIXData.d);
                        ps.w((int)nValue);
                        break;
                    }
                case 10:
                    {
                        int nValue = Marshal.ReadByte(MELDANIXData.d);
                        ps.w(nValue);
                        break;
                    }
                case 7:
                    {
                        Double[] temp = new Double[1];
                        Marshal.Copy(MELDANIXData.d, temp, 0, 1);
                        ps.e(temp[0].ToString());
                        break;
                    }
                case 0:
                    {
                        Byte[] temp = new Byte[MELDANIXData.P];
                        Marshal.Copy(MELDANIXData.d, temp, 0, (int)MELDANIXData.P);
                        int nIndex;
                        for (nIndex = 0; nIndex < temp.Length; nIndex++)
                        {
                            ps.q(temp[nIndex]);
                            ps.f(' ');
                        }
                        break;
                    }
                default:
                    {
                        Byte[] temp = new Byte[MELDANIXData.P];
                        Marshal.Copy(MELDANIXData.d, temp, 0, (int)MELDANIXData.P);
                        int nIndex;
                        for (nIndex = 0; nIndex < temp.Length; nIndex++)
                        {
                            ps.q(temp[nIndex]);
                            ps.f(' ');
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Calls RFC_GET_STRUCTURE_DEFINITION for strTable through slot 0 of each buffer array and
        /// a FIELDS table. Without NonUnicodeMode it reads only the first FIELDS row: if the
        /// character at offset 76 (136 with Unicode) is 'L', it reads the text at ScaleTimeout(30)
        /// into lineType and returns true. In NonUnicodeMode it sets the line length from TABLENGTH
        /// and adds a column for each non-'L' row.
        /// </summary>
        private bool CheckTableStructureIsLineType(string strTable, SapConnector.RfcTraceBuilder lineType, TableParameter RFCTable)
        {
            bool bRet = false;

            nint structTable = System.IntPtr.Zero;
            try
            {

                // Slot 0 of each array is filled by hand, outside BuildImportParams. These are the
                // only import and export parameters of this query.
                ImportParamBuffers[0].G = MarshalHelper.AllocString("TABNAME", useUnicode);
                ImportParamBuffers[0].j = (uint)"TABNAME".Length;
                ImportParamBuffers[0].D = 0;
                ImportParamBuffers[0].d = MarshalHelper.AllocString(strTable, useUnicode);
                ImportParamBuffers[0].P = (uint)MarshalHelper.GetStringLength(strTable, useUnicode);

                // A zero G in slot 1 ends both parameter lists after their single entry.
                ImportParamBuffers[1].G = System.IntPtr.Zero;

                ExportParamBuffers[0].G = MarshalHelper.AllocString("TABLENGTH", useUnicode);
                ExportParamBuffers[0].j = (uint)"TABLENGTH".Length;
                ExportParamBuffers[0].D = 8;
                // TABLENGTH is received into a 4-byte block that the NonUnicodeMode branch reads
                // with ReadInt32.
                ExportParamBuffers[0].d = Marshal.AllocCoTaskMem(4);
                ExportParamBuffers[0].P = 4;

                ExportParamBuffers[1].G = System.IntPtr.Zero;

                structTable = CreateItabRow("FIELDS", (uint)ScaleTimeout(80), 0);

                if (structTable == System.IntPtr.Zero)
                {
                    throw CreateException(809, "Unable to create internal table");
                }

                TableBuffers[0].Y = MarshalHelper.AllocString("FIELDS", useUnicode);
                TableBuffers[0].m = (uint)"FIELDS".Length;
                TableBuffers[0].d = 0;
                TableBuffers[0].y = (uint)ScaleTimeout(80);
                TableBuffers[0].T = structTable;
                TableBuffers[0].h = default(ErrorTypes.Wo);
                TableBuffers[0].f = 0;

                // A zero Y in slot 1 makes FIELDS the only table sent with the query.
                TableBuffers[1].Y = System.IntPtr.Zero;

                String exception = null;
                this.NotifyCallStart("CheckTableStructureIsLineType", "RFC_GET_STRUCTURE_DEFINITION", 0);
                long ticks = 0;
                if (IsPerformanceLogEnabled())
                {
                    ticks = RfcConnection2.CurrentMillis();
                }
                RfcResult nRet = this.CallReceive(ConnectionHandle, "RFC_GET_STRUCTURE_DEFINITION", ref ImportParamBuffers, ref ExportParamBuffers, ref TableBuffers, ref exception);

                if (IsPerformanceLogEnabled())
                {
                    ticks = RfcConnection2.CurrentMillis() - ticks;
                    LogPerformance("Classic RFC Invoke Function ", "RFC_GET_STRUCTURE_DEFINITION", ticks);
                }
                this.NotifyCallStart("CheckTableStructureIsLineType", "RFC_GET_STRUCTURE_DEFINITION", 1);

                // A failed query throws 802 with the library's exception text. The finally block
                // still releases everything allocated above.
                if (nRet != RfcResult.RFC_OK)
                {
                    SapConnector.RfcTraceBuilder msg = new SapConnector.RfcTraceBuilder();
                    msg.p("Error retrieving table structure: ");
                    msg.e(exception);
                    throw CreateException(802, msg.w());
                }

                if (!NonUnicodeMode)
                {
                    nint temp = this.GetItabLine(TableBuffers[0].T, 1);
                    if (temp == System.IntPtr.Zero)
                    {
                        // Returning inside try still runs the finally block, so the buffers are
                        // freed on this path too.
                        return false;
                    }

                    char roleBit;

                    if (!useUnicode)
                        roleBit = MarshalHelper.ReadChar(temp, 76, false);
                    else
                        roleBit = MarshalHelper.ReadChar(temp, 136, false);
                    // Only when the character at that offset is 'L' is the line type read and true
                    // returned.
                    if (roleBit != 'L')
                    {
                        return false;
                    }
                    int pos_firld, lent_firld;
                    pos_firld = ScaleTimeout(30);
                    lent_firld = ScaleTimeout(30);

                    Byte[] data = new Byte[lent_firld];
                    for (int i = 0; i < lent_firld; i++)
                    {
                        data[i] = Marshal.ReadByte(temp, pos_firld + i);
                    }

                    // The decoded bytes are passed to lineType.p, and lineType.j() is called after
                    // it. AddTableParam then calls lineType.w() for the structure lookups.
                    lineType.p(MarshalHelper.DecodeString(data, 0, data.Length, useUnicode));
                    lineType.j();
                    bRet = true;
                }
                else
                {
                    // Despite the variable name, this is the TABLENGTH value, and it is used as
                    // the line length.
                    int nRowCount = Marshal.ReadInt32(ExportParamBuffers[0].d);
                    RFCTable.SetLineLength(nRowCount);
                    for (uint i = 1; ; ++i)
                    {

                        nint rowPtr = this.GetItabLine(TableBuffers[0].T, i);
                        if (rowPtr == System.IntPtr.Zero)
                        {
                            break;
                        }

                        SapConnector.RfcTraceBuilder name = new SapConnector.RfcTraceBuilder();
                        name.p(MarshalHelper.ReadUnicodeString(rowPtr, ScaleTimeout(30), ScaleTimeout(30), useUnicode));
                        name.j();

                        // This branch reads position, length and decimals at offsets 64, 68 and 72
                        // and the type at 76, whatever useUnicode holds.
                        int nPos = MarshalHelper.ReadInt32Native(rowPtr, 64, IntType, false);
                        int nLeng = MarshalHelper.ReadInt32Native(rowPtr, 68, IntType, false);
                        int nDecl = MarshalHelper.ReadInt32Native(rowPtr, 72, IntType, false);
                        char type = MarshalHelper.ReadChar(rowPtr, 76, false);

                        // Rows typed 'L' add no column.
                        if (type == 'L')
                        {
                            continue;
                        }

                        LogStructureParse(strTable, name.w(), nPos, nLeng, nDecl, type);

                        RFCTable.AddTypedColumn(name.w(), nPos, nLeng, nDecl, type, "");
                    }
                }
            }
            finally
            {
                // Only slot 0 of the two parameter arrays and TableBuffers[0] are released here,
                // matching what the try block allocated.
                if (ImportParamBuffers[0].d != System.IntPtr.Zero)
                {
                    Marshal.FreeCoTaskMem(ImportParamBuffers[0].d);
                }

                if (ImportParamBuffers[0].G != System.IntPtr.Zero)
                {
                    Marshal.FreeCoTaskMem(ImportParamBuffers[0].G);
                }

                if (ExportParamBuffers[0].d != System.IntPtr.Zero)
                {
                    Marshal.FreeCoTaskMem(ExportParamBuffers[0].d);
                }

                if (ExportParamBuffers[0].G != System.IntPtr.Zero)
                {
                    Marshal.FreeCoTaskMem(ExportParamBuffers[0].G);
                }

                ExportParamBuffers[0].d = System.IntPtr.Zero;
                ExportParamBuffers[0].G = System.IntPtr.Zero;

                ImportParamBuffers[0].d = System.IntPtr.Zero;
                ImportParamBuffers[0].G = System.IntPtr.Zero;

                ItabLength(TableBuffers[0].T);
                TableBuffers[0].T = System.IntPtr.Zero;

                Marshal.FreeCoTaskMem(TableBuffers[0].Y);
                TableBuffers[0].Y = System.IntPtr.Zero;
            }

            return bRet;
        }

        private void ConnectClassic()
        {
            SapConnector.RfcTraceBuilder serv = new SapConnector.RfcTraceBuilder();

            // Opens a Classic connection from ConnectionParams' connection string. With useUnicode
            // it then calls SLDAG_CHECK_FOR_UNICODE and disconnects with 813 unless the first
            // export is "1". When IntType is neither 0 nor 1, it calls TREX_GET_ENDIAN to set it.
            // Both probes run with TransactionMode forced to 0 and restored afterwards.
            base.InitializeDelegates();


            LoadNativeLibrary();

            // bServer true pushes the timeout to the library even though no handle exists yet.
            SetTimeout(Timeout, true);

            // This check comes after the timeout is pushed, so a second Connect updates the
            // timeout before it throws 806.
            if (ConnectionHandle != System.IntPtr.Zero)
            {
                throw new RfcException2(806, "Already connected.");
            }

            this.LogProcess("Start connecting to server using Classic RFC SDK.");

            ConnectionParams.BuildConnectionString(serv);
            ErrorTypes.ph rfcIRetInfo;
            rfcIRetInfo = new ErrorTypes.ph();
            rfcIRetInfo.D = null;
            rfcIRetInfo.q = null;
            rfcIRetInfo.f = default(ErrorTypes.Wl);
            // OpenBuffer fills rfcIRetInfo on failure, and BuildClassicException turns it into the
            // 805 message.
            ConnectionHandle = OpenBuffer(serv.w(), ref rfcIRetInfo);
            if (ConnectionHandle == System.IntPtr.Zero)
            {
                throw BuildClassicException(805, "Unable to connect to SAP system", ref rfcIRetInfo);
            }

            this.LogProcess("RfcOpenEx is done.");

            // Despite its name, curIntType saves TransactionMode, so the probes can force mode 0
            // and restore the caller's mode afterwards.
            int curIntType = GetTransactionMode();

            if (useUnicode)
            {
                this.LogProcess("Start checking if server is unicode.");

                bool isUnicode = false;
                try
                {
                    // On the Classic path InvokeFunction always goes through GetFunctionInfo. This
                    // loads the probe's interface into the same lists a later user call would use.
                    InvokeFunction("SLDAG_CHECK_FOR_UNICODE", false, false);
                    if (ExportParams.Y() > 0)
                    {
                        ParameterDescriptor parameter = (ParameterDescriptor)ExportParams.M(0);
                        // SetPosition(1) on the first export sets the Position that
                        // FillNativeParam uses to size the receive buffer for several type codes.
                        parameter.SetPosition(1);
                    }

                    SetTransactionMode(0);
                    // bStruture false stops a failing probe from reconnecting inside
                    // CallFunctionClassic. The catch below disconnects instead.
                    this.CallFunction("SLDAG_CHECK_FOR_UNICODE", false, false);
                    this.LogProcess("Invoking SLDAG_CHECK_FOR_UNICODE function done.");

                }
                catch (System.Exception e)
                {
                    this.Disconnect();
                    // throw e rethrows the same exception object but restarts its stack trace at
                    // this line.
                    throw e;
                }
                SetTransactionMode(curIntType);

                if (ExportParams.Y() > 0)
                {
                    ParameterDescriptor parameter = (ParameterDescriptor)ExportParams.M(0);
                    if (parameter.Value.o().Equals("1"))
                    {
                        isUnicode = true;
                    }
                    else
                    {
                        isUnicode = false;
                    }
                    // The probe's parameters and tables are removed, so the caller starts from
                    // empty lists after Connect.
                    this.ExportParams.Clear();
                    this.ImportParams.Clear();
                    this.Tables.Clear();
                    if (!isUnicode && useUnicode)
                    {
                        this.Disconnect();
                        throw new RfcException2(813, "The target server does not support Unicode, please use a non-Unicode library instead.");
                    }

                    this.LogProcess("Checking if server is unicode done.");
                }
            }

            // Endianism determination.
            if (IntType != 0 && IntType != 1)
            {
                // Runs when IntType is still -1 from construction or holds any value other than 0
                // or 1. Setting 0 or 1 through GetConfigValue skips this probe.
                this.LogProcess("Start getting server endian type.");

                try
                {
                    this.InvokeFunction("TREX_GET_ENDIAN", false, false);

                    if (ExportParams.Y() > 0)
                    {
                        ParameterDescriptor parameter = (ParameterDescriptor)ExportParams.M(0);
                        parameter.SetPosition(1);
                    }

                    this.SetTransactionMode(0);
                    this.CallFunction("TREX_GET_ENDIAN", false, false);
                    this.LogProcess("Invoking function module TREX_GET_ENDIAN done.");
                }
                catch (System.Exception)
                {
                    // Any failure in the probe disconnects and is reported as 816, asking the
                    // caller to set IntType manually.
                    this.Disconnect();
                    throw new RfcException2(816, "Can't get the target server int type, please set the IntType config manually.");
                }
                this.SetTransactionMode(curIntType);

                if (ExportParams.Y() > 0)
                {
                    ParameterDescriptor parameter = (ParameterDescriptor)ExportParams.M(0);
                    // IntType becomes 0 when Value.t("L") is not -1, and 1 otherwise. A reply with
                    // no export parameter disconnects and throws 816 instead.
                    if (parameter.Value.t("L") != -1)
                        IntType = 0;
                    else
                        IntType = 1;
                }
                else
                {
                    this.Disconnect();
                    throw new RfcException2(816, "Can't get the target server int type, please set the IntType config manually.");
                }

                this.LogProcess("Get server endian type done.");

                // As with the Unicode probe, the lists are cleared so the caller starts with
                // nothing from TREX_GET_ENDIAN.
                this.ExportParams.Clear();
                this.ImportParams.Clear();
                this.Tables.Clear();
            }
        }

        private int GetAttributesClassic()
        {
            // Fills the native attribute struct through GetAttributesBuffer and copies each field,
            // NUL-trimmed, into ConnectionAttributes. Character codes are mapped to small integers
            // by the switches below.
            ErrorTypes.pM SAPAttr = new ErrorTypes.pM();

            if (ConnectionHandle == System.IntPtr.Zero)
            {
                throw new RfcException2(807, "Not connected to SAP system.");
            }

            this.LogProcess("Start getting attributes using Classic RFC SDK.");

            ConnectionAttributes.j();

            ClearAttributeStruct(ref SAPAttr);
            // The return code is checked only at the end, after ConnectionAttributes has been
            // overwritten from the struct.
            int lRet = GetAttributesBuffer(
                ConnectionHandle,
                ref SAPAttr);

            char[] atrim = { '\0' };
            ConnectionAttributes.d(new string(SAPAttr.C).TrimEnd(atrim));
            ConnectionAttributes.s(new string(SAPAttr.Y).TrimEnd(atrim));
            ConnectionAttributes.w(new string(SAPAttr.v).TrimEnd(atrim));
            ConnectionAttributes.u(new string(SAPAttr.h).TrimEnd(atrim));
            ConnectionAttributes.H(new string(SAPAttr.G).TrimEnd(atrim));
            ConnectionAttributes.o(this.v(new string(SAPAttr.U).TrimEnd(atrim)));
            ConnectionAttributes.c(new string(SAPAttr.L).TrimEnd(atrim));
            // 'X' or '1' counts as true, and any other character as false.
            ConnectionAttributes.p((SAPAttr.H == 'X' || SAPAttr.H == '1') ? true : false);
            ConnectionAttributes.dG(new string(SAPAttr.w).TrimEnd(atrim));
            ConnectionAttributes.dd(new string(SAPAttr.P).TrimEnd(atrim));
            ConnectionAttributes.ds(new string(SAPAttr.F).TrimEnd(atrim));
            ConnectionAttributes.dE(new string(SAPAttr.i).TrimEnd(atrim));
            ConnectionAttributes.dw(new string(SAPAttr.X).TrimEnd(atrim));
            ConnectionAttributes.di(new string(SAPAttr.j).TrimEnd(atrim));
            ConnectionAttributes.db(new string(SAPAttr.T).TrimEnd(atrim));
            ConnectionAttributes.du(new string(SAPAttr.n).TrimEnd(atrim));
            ConnectionAttributes.dH(new string(SAPAttr.e).TrimEnd(atrim));
            ConnectionAttributes.t(this.v(new string(SAPAttr.O).TrimEnd(atrim)));
            ConnectionAttributes.dm(new string(SAPAttr.q).TrimEnd(atrim));
            ConnectionAttributes.@do(new string(SAPAttr.K).TrimEnd(atrim));
            ConnectionAttributes.dn(new string(SAPAttr.R).TrimEnd(atrim));

            // 'C' maps to 1, 'S' to 2 and anything else to 0. GetAttributesNetWeaver uses the same
            // mapping.
            switch (SAPAttr.aiu)
            {
                case 'C':
                    ConnectionAttributes.Y(1);
                    break;
                case 'S':
                    ConnectionAttributes.Y(2);
                    break;
                default:
                    ConnectionAttributes.Y(0);
                    break;
            }

            // '2', '3', 'E', 'R' and 'F' map to 1 through 5 and everything else to 0. The next
            // switch applies the same table to another field.
            switch (SAPAttr.b)
            {
                case '2':
                    ConnectionAttributes.j(1);
                    break;
                case '3':
                    ConnectionAttributes.j(2);
                    break;
                case 'E':
                    ConnectionAttributes.j(3);
                    break;
                case 'R':
                    ConnectionAttributes.j(4);
                    break;
                case 'F':
                    ConnectionAttributes.j(5);
                    break;
                default:
                    ConnectionAttributes.j(0);
                    break;
            }

            switch (SAPAttr.p)
            {
                case '2':
                    ConnectionAttributes.R(1);
                    break;
                case '3':
                    ConnectionAttributes.R(2);
                    break;
                case 'E':
                    ConnectionAttributes.R(3);
                    break;
                case 'R':
                    ConnectionAttributes.R(4);
                    break;
                case 'F':
                    ConnectionAttributes.R(5);
                    break;
                default:
                    ConnectionAttributes.R(0);
                    break;
            }

            // 'O', 'M' and 'N' map to 1, 2 and 3. The explicit ' ' case falls into default and
            // gives 0 like any other character.
            switch (SAPAttr.aiv)
            {
                case 'O':
                    ConnectionAttributes.v(1);
                    break;
                case 'M':
                    ConnectionAttributes.v(2);
                    break;
                case 'N':
                    ConnectionAttributes.v(3);
                    break;
                case ' ':
                default:
                    ConnectionAttributes.v(0);
                    break;
            }

            if (lRet != 0)
            {
                throw CreateException(802, "Error retrieving attributes");
            }

            this.LogProcess("Getting attributes done using Classic RFC SDK.");
            return 0;
        }

        protected void ExecuteImportExport(string strFunction, nint Fu, bool bFirst)
        {

            // Export values are only cleared through Value.I() when bFirst is true, which is how
            // CallFunctionNetWeaver calls this. Otherwise they are sent like imports.
            for (int k = 0; k < ExportParams.Y(); k++)
            {
                ParameterDescriptor parameter = (ParameterDescriptor)ExportParams.M(k);
                this.FillParamValue(parameter, strFunction, "Export", Fu, bFirst);
            }

            // Import values are always written into the function handle, each with the setter for
            // its type code.
            for (int k = 0; k < ImportParams.Y(); k++)
            {
                ParameterDescriptor parameter = (ParameterDescriptor)ImportParams.M(k);
                this.FillParamValue(parameter, strFunction, "Import", Fu, false);
            }

            // Only the first TableCount tables are bound here. Tables linked to parameters are
            // bound through FillParamValue's 5 and 17 cases.
            for (int k = 0; k < TableCount; ++k)
            {
                TableParameter table = (TableParameter)Tables.M(k);
                table.BindTableParameter(strFunction, "Table", this, Fu, false, null, true);
            }
        }

        protected void ReadBackParams(string strFunction, nint Fu)
        {

            // Reads every export and import parameter back after the call, extracts the first
            // TableCount tables, clears any table handle left set, and resets the table cursor.
            for (int k = 0; k < ExportParams.Y(); k++)
            {
                ParameterDescriptor parameter = (ParameterDescriptor)ExportParams.M(k);
                ReadParamValue(parameter, strFunction, "Export", Fu, true);
            }

            for (int k = 0; k < ImportParams.Y(); k++)
            {
                ParameterDescriptor parameter = (ParameterDescriptor)ImportParams.M(k);
                ReadParamValue(parameter, strFunction, "Import", Fu, false);
            }

            for (int k = 0; k < TableCount; ++k)
            {
                TableParameter table = (TableParameter)Tables.M(k);
                table.ExtractTableParameter(strFunction, "Table", this, Fu, false, true);
            }

            for (int k = 0; k < TableCount; ++k)
            {
                TableParameter table = (TableParameter)Tables.M(k);
                // Table handles belong to the function object destroyed next in
                // CallFunctionNetWeaver, so they are zeroed here and not kept.
                if (table.GetHandle() != System.IntPtr.Zero)
                {
                    table.SetHandle(System.IntPtr.Zero);
                }
            }
            if (this.IsRawLogEnabled() > 0)
            {
                CurrentTable = 0;
                CurrentRow = GetRowCount() > 0 ? 0 : -1;
            }
            else
            {
                CurrentTable = -1;
                CurrentRow = -1;
            }
        }

        private void ConnectNetWeaver()
        {
            // Builds the logon arguments as name/value pairs and opens the connection with
            // OpenConnection. Success is judged by rfcError.Q alone, not by the returned handle.
            base.InitializeDelegates();

            LoadNativeLibrary();

            this.LogProcess("Start connecting to server using NetWeaver SDK.");

            // Thirteen base entries, 17 with snc enabled and 18 when GetSncQop() is not -1.
            // Example: snc enabled with quality 3 gives 18 entries, and iRArgs[17] carries
            // snc_qop.
            int nCount = 13;

            if (ConnectionParams.IsSncEnabled())
            {
                nCount = 17;
                if (ConnectionParams.GetSncQop() != -1)
                {
                    nCount = 18;
                }
            }
            ErrorTypes.Wk[] iRArgs = new ErrorTypes.Wk[nCount];

            iRArgs[0].A = "type";
            // Entry 0 always sends type 3, whatever connection type ConnectionParams holds.
            iRArgs[0].E = "3";
            iRArgs[1].A = "client";
            iRArgs[1].E = ConnectionParams.GetClient();
            iRArgs[2].A = "user";
            iRArgs[2].E = ConnectionParams.GetUser();
            iRArgs[3].A = "passwd";
            iRArgs[3].E = ConnectionParams.GetPassword();
            iRArgs[4].A = "lang";
            iRArgs[4].E = ConnectionParams.GetLanguage();
            iRArgs[5].A = "dest";
            iRArgs[5].E = ConnectionParams.GetDestination();
            iRArgs[6].A = "gwhost";
            iRArgs[6].E = ConnectionParams.GetGatewayHost();
            iRArgs[7].A = "gwserv";
            iRArgs[7].E = ConnectionParams.GetGatewayService();
            iRArgs[8].A = "ashost";
            iRArgs[8].E = ConnectionParams.GetAppServerHost();
            iRArgs[9].A = "sysnr";
            // Appending "" turns numbers into text and null strings into empty text for the
            // name/value pairs.
            iRArgs[9].E = ConnectionParams.GetSystemNumber() + "";
            iRArgs[10].A = "mshost";
            iRArgs[10].E = ConnectionParams.GetMessageHost() + "";
            iRArgs[11].A = "r3name";
            iRArgs[11].E = ConnectionParams.GetSystemName() + "";
            iRArgs[12].A = "group";
            iRArgs[12].E = ConnectionParams.GetGroup() + "";

            if (ConnectionParams.IsSncEnabled())
            {
                iRArgs[13].A = "snc_mode";
                iRArgs[13].E = "1";
                iRArgs[14].A = "snc_myname";
                iRArgs[14].E = ConnectionParams.GetSncMyName() + "";
                iRArgs[15].A = "snc_partnername";
                iRArgs[15].E = ConnectionParams.GetSncPartnerName() + "";
                iRArgs[16].A = "snc_lib";
                iRArgs[16].E = ConnectionParams.GetSncLibrary() + "";
                if (ConnectionParams.GetSncQop() != -1)
                {
                    iRArgs[17].A = "snc_qop";
                    iRArgs[17].E = ConnectionParams.GetSncQop() + "";
                }
            }

            ErrorTypes.ErrorInfo rfcError = new ErrorTypes.ErrorInfo();

            ConnectionHandle = this.OpenConnection(
                ref iRArgs,
                (uint)nCount,
                ref rfcError);



            // A connection failure throws 805 with the library's error text.
            if (rfcError.Q != RfcReturnCode.RFC_OK)
            {
                throw BuildNetWeaverException(805, "Unable to connect to SAP system", ref rfcError);
            }

            this.LogProcess("Connected to server using NetWeaver SDK.");
        }

        private void GetFunctionInfoNetWeaver(string strFunction)
        {
            // Fetches the function description into FunctionDescHandle, timing it when performance
            // logging is on, then rebuilds the parameter lists from it through
            // ReadFunctionInterface.
            ErrorTypes.ErrorInfo rfcError;
            rfcError = new ErrorTypes.ErrorInfo();

            if ((System.IntPtr)ConnectionHandle == NullHandle)
            {
                throw new RfcException2(807, "Not connected to SAP system.");
            }

            this.LogProcess("Start to get function info using NetWeaver SDK.");

            long ticks = 0;
            if (IsPerformanceLogEnabled())
            {
                ticks = RfcConnection2.CurrentMillis();
            }
            // The handle is stored before the error check, so a failed lookup still replaces the
            // previous description.
            FunctionDescHandle = GetFunctionDesc(ConnectionHandle, strFunction, ref rfcError);
            if (IsPerformanceLogEnabled())
            {
                ticks = RfcConnection2.CurrentMillis() - ticks;
                LogPerformance("NetWeaver RFC Get Function Info ", strFunction, ticks);
            }

            this.LogProcess("Get function info done using NetWeaver SDK.");

            if (rfcError.Q != RfcReturnCode.RFC_OK)
            {
                throw BuildNetWeaverException(802, "Error retrieving function interface.", ref rfcError);
            }

            ReadFunctionInterface(FunctionDescHandle);
        }

        protected void ReadFunctionInterface(nint pFunInfo)
        {
            // Walks the description's parameters by index. Tables-kind parameters become
            // TableParameters at once and count toward TableCount. Import and export parameters
            // become descriptors, and those of type at_STRUCTURE or at_TABLE are remembered for a
            // linked table. Changing parameters and unexpected kinds throw -1.
            this.ImportParams.Clear();
            ExportParams.Clear();
            Tables.Clear();

            TableCount = 0;

            uint nParamCount = 0;

            ErrorTypes.ErrorInfo rfcError;
            rfcError = new ErrorTypes.ErrorInfo();

            RfcReturnCode nRC = this.GetParameterCount(
                pFunInfo,
                ref nParamCount,
                ref rfcError);

            // Both the return code and rfcError.Q must be RFC_OK. The same pair is checked after
            // every description call below.
            if ((nRC != RfcReturnCode.RFC_OK) || (rfcError.Q != RfcReturnCode.RFC_OK))
            {
                throw BuildNetWeaverException(802, "Error retrieving function interface.", ref rfcError);
            }

            // Keys are positions in ExportParams or ImportParams, and values are the description
            // indexes used to fetch each parameter's description again in AddTableParams.
            Dictionary<int, uint> TabExportList = new Dictionary<int, uint>();
            Dictionary<int, uint> StruExportList = new Dictionary<int, uint>();

            Dictionary<int, uint> TabImportList = new Dictionary<int, uint>();
            Dictionary<int, uint> StruImportList = new Dictionary<int, uint>();

            for (uint i = 0; i < nParamCount; ++i)
            {
                ErrorTypes.Wv paraDesc = new ErrorTypes.Wv();

                nRC = this.GetParameterDescByIndex(
                        pFunInfo,
                        i,
                        ref paraDesc,
                        ref rfcError);

                if ((nRC != RfcReturnCode.RFC_OK) || (rfcError.Q != RfcReturnCode.RFC_OK))
                {
                    throw BuildNetWeaverException(802, "Error retrieving function interface.", ref rfcError);
                }

                // Name and type text come from fixed char arrays, and NUL characters are trimmed
                // from both ends.
                string sParam = new string(paraDesc.i).Trim('\0');

                string sTable = new string(paraDesc.G).Trim('\0');

                uint nDecimals = paraDesc.n;
                uint nIntLength = paraDesc.g;
                int nexID = (int)(paraDesc.v);

                // Tables-kind parameters take the first TableCount positions in Tables, before any
                // table added for a structure or table-typed parameter.
                if (paraDesc.T == ErrorTypes.Wp.RFC_TABLES)
                {
                    AddTableFromDesc(paraDesc, true);
                    ++this.TableCount;
                }
                else
                {
                    if (paraDesc.T == ErrorTypes.Wp.RFC_IMPORT)
                    {
                        // The type name sTable is stored as ParamText. The table-name argument is
                        // left empty for NetWeaver parameters.
                        AddImportParamDetailed(sParam, "", "", nexID, (int)nDecimals, (int)nIntLength, sTable);
                    }
                    else if (paraDesc.T == ErrorTypes.Wp.RFC_EXPORT)
                    {
                        AddExportParamDetailed(sParam, "", "", nexID, (int)nDecimals, (int)nIntLength, sTable);
                    }
                    else if (paraDesc.T == ErrorTypes.Wp.RFC_CHANGING)
                    {
                        throw new RfcException2(-1, "Changing parameter is not supported.");
                    }
                    else
                    {
                        throw new RfcException2(-1, "Got a non-table type parameter in the table parameter.");
                    }

                    if (paraDesc.v == ErrorTypes.Wx.at_STRUCTURE)
                    {
                        if (paraDesc.T == ErrorTypes.Wp.RFC_IMPORT)
                        {
                            // ImportParams.Y() - 1 taken right after the append becomes the key,
                            // and AddTableParams passes it back to rfmParams.M.
                            StruImportList.Add((this.ImportParams.Y() - 1), i);
                        }
                        else if (paraDesc.T == ErrorTypes.Wp.RFC_EXPORT)
                        {
                            StruExportList.Add((this.ExportParams.Y() - 1), i);
                        }
                        else if (paraDesc.T == ErrorTypes.Wp.RFC_CHANGING)
                        {
                            throw new RfcException2(-1, "Changing parameter is not supported.");
                        }
                        else
                        {
                            throw new RfcException2(-1, "Got a structure type parameter in the table parameter.");
                        }
                    }

                    if (paraDesc.v == ErrorTypes.Wx.at_TABLE)
                    {
                        if (paraDesc.T == ErrorTypes.Wp.RFC_IMPORT)
                        {
                            TabImportList.Add((this.ImportParams.Y() - 1), i);
                        }
                        else if (paraDesc.T == ErrorTypes.Wp.RFC_EXPORT)
                        {
                            TabExportList.Add((this.ExportParams.Y() - 1), i);
                        }
                        else if (paraDesc.T == ErrorTypes.Wp.RFC_CHANGING)
                        {
                            throw new RfcException2(-1, "Changing parameter is not supported.");
                        }
                        else
                        {
                            throw new RfcException2(-1, "Table type parameter parsing error.");
                        }
                    }
                }
            }

            // Structure-linked tables are added before table-linked ones, and in each group
            // exports before imports.
            this.AddTableParams(pFunInfo, StruExportList, ExportParams, false);
            this.AddTableParams(pFunInfo, StruImportList, ImportParams, false);

            this.AddTableParams(pFunInfo, TabExportList, ExportParams, true);
            this.AddTableParams(pFunInfo, TabImportList, ImportParams, true);
        }

        private void AddTableParams(nint pFunInfo, Dictionary<int, uint> paramMapList, ObjectList rfmParams, bool bIsTableParam)
        {
            ErrorTypes.ErrorInfo rfcError;
            rfcError = new ErrorTypes.ErrorInfo();

            // For each remembered parameter, the description is fetched again, a table is appended
            // from it, and the parameter is linked by index and type name.
            foreach (KeyValuePair<int, uint> pair in paramMapList)
            {
                int rmfParamID = pair.Key;
                uint nTablParameterID = pair.Value;

                ErrorTypes.Wv paraDesc = new ErrorTypes.Wv();

                RfcReturnCode nRC = this.GetParameterDescByIndex(
                        pFunInfo,
                        nTablParameterID,
                        ref paraDesc,
                        ref rfcError);

                if ((nRC != RfcReturnCode.RFC_OK) || (rfcError.Q != RfcReturnCode.RFC_OK))
                {
                    throw BuildNetWeaverException(802, "Error retrieving function interface.", ref rfcError);
                }

                // bIsTableParam false, used for the structure lists, gives the new table one row
                // in AddTableType.
                AddTableFromDesc(paraDesc, bIsTableParam);

                int rmfTableID = Tables.Y() - 1;
                ParameterDescriptor attributeInfo = (ParameterDescriptor)(rfmParams.M(rmfParamID));
                TableParameter table = (TableParameter)(Tables.M(rmfTableID));

                // The parameter's index becomes the new table's position, Tables.Y() - 1.
                // FillParamValue and ReadParamValue then reach the table through GetTable.
                attributeInfo.SetIndex(rmfTableID);
                attributeInfo.SetText(table.GetTypeName());
            }
        }

        private void AddTableFromDesc(ErrorTypes.Wv paraDesc, bool bIsTableParam)
        {
            // The parameter name becomes the table name. paraDesc.g is passed as the line size and
            // paraDesc.f as the description handle for the type lookup.
            string strTableName = new string(paraDesc.i).Trim('\0');
            AddTableType(strTableName, (int)paraDesc.g, paraDesc.f, bIsTableParam);
        }

        public void AddTableType(string strTableName, int nLineSize, nint pFuncInfo, bool isTableParameter)
        {
            // Creates a table with the given name and line length, fetches its type name, adds its
            // fields from the description handle and appends it. Unlike Classic tables, no
            // useUnicode or IntType settings are applied here.
            TableParameter table = new TableParameter();
            table.SetStreaming(false);
            table.SetTableName(strTableName);
            table.SetLineLength(nLineSize);

            // The string passed to GetTypeName starts as 31 NUL characters. Whatever it holds
            // after the call is trimmed of NULs.
            string tableType = new String(new char[31]);

            ErrorTypes.ErrorInfo rfcError;
            rfcError = new ErrorTypes.ErrorInfo();

            RfcReturnCode nRC = this.GetTypeName(
                    pFuncInfo,
                    tableType,
                    ref rfcError);

            if ((nRC != RfcReturnCode.RFC_OK) || (rfcError.Q != RfcReturnCode.RFC_OK))
            {
                throw BuildNetWeaverException(802, "Error retrieving table type name.", ref rfcError);
            }

            table.SetTypeName(tableType.Trim('\0'));

            AddTableFields(table, pFuncInfo);

            // isTableParameter false, which AddTableParams passes for at_STRUCTURE parameters,
            // gives the table one row through EnsureRowCount(1).
            if (isTableParameter == false)
            {
                table.EnsureRowCount(1);
            }
            this.Tables.g(table);
        }

        private void AddTableFields(TableParameter table, nint tableDesc)
        {
            uint numRows = 0;


            ErrorTypes.ErrorInfo rfcError;
            rfcError = new ErrorTypes.ErrorInfo();

            // Adds one column for each field reported by GetFieldCount, each from its own field
            // descriptor fetched by index.
            RfcReturnCode nRC = this.GetFieldCount(
                    tableDesc,
                    ref numRows,
                    ref rfcError);

            if ((nRC != RfcReturnCode.RFC_OK) || (rfcError.Q != RfcReturnCode.RFC_OK))
            {
                throw BuildNetWeaverException(802, "Error retrieving table field count.", ref rfcError);
            }

            for (uint i = 0; i < numRows; ++i)
            {
                ErrorTypes.WT fieldDesc;
                fieldDesc = new ErrorTypes.WT();

                nRC = this.GetFieldDescByIndex(
                        tableDesc,
                        i,
                        ref fieldDesc,
                        ref rfcError);

                if ((nRC != RfcReturnCode.RFC_OK) || (rfcError.Q != RfcReturnCode.RFC_OK))
                {
                    throw BuildNetWeaverException(802, "Error retrieving function interface.", ref rfcError);
                }

                string strFieldName = new string(fieldDesc.m).Trim('\0');

                int nLength = (int)fieldDesc.I;
                int nOffset = (int)fieldDesc.g;
                int nType = (int)fieldDesc.D;
                int nDecimals = (int)fieldDesc.l;
                // Decimals, offset, type code and length are passed in that order to
                // AddColumnDefinition, which is a different order from AddTypedColumn on the
                // Classic path.
                table.AddColumnDefinition(strFieldName, nDecimals, nOffset, nType, nLength, "");
            }
        }

        private int GetAttributesNetWeaver()
        {
            int nRet = 0;
            // Same shape as GetAttributesClassic, but the error is checked before any field is
            // copied.
            ErrorTypes.WN ri = new ErrorTypes.WN();

            if (ConnectionHandle == System.IntPtr.Zero)
            {
                throw new RfcException2(807, "Not connected to SAP system.");
            }

            this.LogProcess("Start get attributes using NetWeaver SDK.");

            ConnectionAttributes.j(); // Initialize attributes.

            ErrorTypes.ErrorInfo rfcError;
            rfcError = new ErrorTypes.ErrorInfo();

            RfcReturnCode nRC = GetConnectionAttributes(
                    ConnectionHandle,
                    ref ri,
                    ref rfcError);

            if ((nRC != RfcReturnCode.RFC_OK) || (rfcError.Q != RfcReturnCode.RFC_OK))
            {
                throw BuildNetWeaverException(802, "Error retrieving attributes.", ref rfcError);
            }

            char[] atrim = { '\0' };
            ConnectionAttributes.d(new string(ri.P).TrimEnd(atrim));
            ConnectionAttributes.s(new string(ri.v).TrimEnd(atrim));
            ConnectionAttributes.w(new string(ri.L).TrimEnd(atrim));
            ConnectionAttributes.u(new string(ri.Q).TrimEnd(atrim));
            ConnectionAttributes.H(new string(ri.A).TrimEnd(atrim));
            ConnectionAttributes.o(this.v(new string(ri.K).TrimEnd(atrim)));
            ConnectionAttributes.c(new string(ri.f).TrimEnd(atrim));
            // Only '0' counts as false here. The Classic variant treats 'X' or '1' as true
            // instead.
            ConnectionAttributes.p((ri.B[0] == '0') ? false : true);
            ConnectionAttributes.dG(new string(ri.x).TrimEnd(atrim));
            ConnectionAttributes.dd(new string(ri.c).TrimEnd(atrim));
            ConnectionAttributes.ds(new string(ri.E).TrimEnd(atrim));
            ConnectionAttributes.dE(new string(ri.h).TrimEnd(atrim));
            ConnectionAttributes.dw(new string(ri.j).TrimEnd(atrim));
            ConnectionAttributes.di(new string(ri.m).TrimEnd(atrim));
            ConnectionAttributes.db(new string(ri.o).TrimEnd(atrim));
            ConnectionAttributes.du(new string(ri.i).TrimEnd(atrim));
            ConnectionAttributes.@do(new string(ri.Y).TrimEnd(atrim));
            ConnectionAttributes.dn(new string(ri.G).TrimEnd(atrim));

            switch (ri.r[0])
            {
                case 'C':
                    ConnectionAttributes.Y(1);
                    break;
                case 'S':
                    ConnectionAttributes.Y(2);
                    break;
                default:
                    ConnectionAttributes.Y(0);
                    break;
            }

            switch (ri.S[0])
            {
                case '2':
                    ConnectionAttributes.j(1);
                    break;
                case '3':
                    ConnectionAttributes.j(2);
                    break;
                case 'E':
                    ConnectionAttributes.j(3);
                    break;
                case 'R':
                    ConnectionAttributes.j(4);
                    break;
                case 'F':
                    ConnectionAttributes.j(5);
                    break;
                default:
                    ConnectionAttributes.j(0);
                    break;
            }

            switch (ri.U[0])
            {
                case '2':
                    ConnectionAttributes.R(1);
                    break;
                case '3':
                    ConnectionAttributes.R(2);
                    break;
                case 'E':
                    ConnectionAttributes.R(3);
                    break;
                case 'R':
                    ConnectionAttributes.R(4);
                    break;
                case 'F':
                    ConnectionAttributes.R(5);
                    break;
                default:
                    ConnectionAttributes.R(0);
                    break;
            }

            // This last attribute is always set to 0 on the NetWeaver path, whereas the Classic
            // path maps it from a character.
            ConnectionAttributes.v(0);

            this.LogProcess("Get attributes is done using NetWeaver SDK.");
            return nRet;
        }

        public void FillNativeParam(ParameterDescriptor parameter, ref ErrorTypes.pj nativeParam, bool bExport, bool bUnicode)
        {
            // Prepares one Classic parameter slot from a descriptor. It frees the previous name
            // and value blocks, stores the name, and takes the slot type from parameter.Size, with
            // 17 becoming 4 and 5 becoming 28. With bExport the slot gets an empty receive buffer
            // sized by type. Otherwise the value is encoded into a new block and P set to its byte
            // length.
            if (nativeParam.G != System.IntPtr.Zero)
            {
                Marshal.FreeCoTaskMem(nativeParam.G);
            }

            if (nativeParam.d != System.IntPtr.Zero)
            {
                Marshal.FreeCoTaskMem(nativeParam.d);
            }

            nativeParam.G = MarshalHelper.AllocString(parameter.Name, bUnicode);
            nativeParam.j = (uint)parameter.Name.Length;
            if (parameter.Size == 17)
            {
                nativeParam.D = 4;
            }
            else
            {
                nativeParam.D = (uint)parameter.Size;
            }

            if (bExport)
            {
                parameter.Value.I();
                // 1024 bytes is the default receive block. The switch sets P, but changes
                // nBufferSize only for Position-sized types. Example: code 8 gets P 4 but still a
                // 1024-byte block.
                int nBufferSize = 1024;
                switch (parameter.Size)
                {
                    case 1:
                        nativeParam.P = 8;
                        break;
                    case 3:
                        nativeParam.P = 6;
                        break;
                    case 8:
                        nativeParam.P = 4;
                        break;
                    case 9:
                        nativeParam.P = 2;
                        break;
                    case 10:
                        nativeParam.P = 1;
                        break;
                    case 7:
                        nativeParam.P = 8;
                        break;
                    case 2:
                        nativeParam.P = 16;
                        break;
                    case 0:
                    case 6:
                    case 17:
                        {
                            // Position counts characters and is doubled with Unicode. Example:
                            // Position 10 gives a 20-byte block, or 10 bytes without Unicode.
                            int nLength = bUnicode ? parameter.Position * 2 : parameter.Position;
                            nativeParam.P = (uint)nLength;
                            nBufferSize = nLength;
                            break;
                        }
                    case 5:
                    case 28:
                    case 29:
                        // These types receive through a pointer: d is a pointer-sized block
                        // holding s, which starts at zero. ReadNativeParam later follows the
                        // pointer stored in d.
                        if (parameter.Size == 5)
                        {
                            nativeParam.D = 28;
                        }
                        nativeParam.P = 0;
                        nativeParam.s = System.IntPtr.Zero;
                        nativeParam.d = Marshal.AllocCoTaskMem(System.IntPtr.Size);
                        Marshal.WriteIntPtr(nativeParam.d, nativeParam.s);
                        break;
                    case 30:
                        {
                            // Type 30 receives into a Wy struct copied into d, started with a zero
                            // pointer and resized to 0.
                            ErrorTypes.Wy xString = new ErrorTypes.Wy();
                            xString.i = 0;
                            xString.n = System.IntPtr.Zero;
                            ResizeXString(ref xString, 0);
                            nativeParam.s = System.IntPtr.Zero;
                            nativeParam.P = (uint)Marshal.SizeOf(typeof(ErrorTypes.Wy));
                            nativeParam.d = Marshal.AllocCoTaskMem((int)nativeParam.P);
                            Marshal.StructureToPtr(xString, nativeParam.d, true);
                            break;
                        }
                    default:
                        // Other types use the larger of Position and 1024. Example: Position 4000
                        // gives 4000 bytes, Position 200 gives 1024.
                        if (parameter.Position > 1024)
                        {
                            nativeParam.P = (uint)parameter.Position;
                            nBufferSize = parameter.Position;
                        }
                        else
                        {
                            nativeParam.P = 1024;
                        }
                        break;
                }

                // The pointer-style types already set d above, so only the rest get the buffer
                // allocated here.
                if (parameter.Size != 29 && parameter.Size != 28 && parameter.Size != 5 && parameter.Size != 30)
                {
                    nativeParam.d = Marshal.AllocCoTaskMem(nBufferSize);
                }
            }
            else
            {
                // For types 1, 3 and 2, a value whose e() exceeds 8, 6 or 16 is passed to Value.Yq
                // with that number. These match the receive sizes the export branch gives those
                // types.
                if (parameter.Size == 1 && parameter.Value.e() > 8)
                {
                    parameter.Value.Yq(8);
                }
                if (parameter.Size == 3 && parameter.Value.e() > 6)
                {
                    parameter.Value.Yq(6);
                }
                if (parameter.Size == 2 && parameter.Value.e() > 16)
                {
                    parameter.Value.Yq(16);
                }

                switch (parameter.Size)
                {
                    case 9:
                        nativeParam.d = Marshal.AllocCoTaskMem(2);
                        // Marshal.WriteInt16, WriteByte and WriteInt32 write in the process's
                        // native byte order.
                        Marshal.WriteInt16(nativeParam.d, (short)parameter.Value.f());
                        nativeParam.P = 2;
                        break;
                    case 10:
                        nativeParam.d = Marshal.AllocCoTaskMem(1);
                        Marshal.WriteByte(nativeParam.d, (byte)parameter.Value.f());
                        nativeParam.P = 1;
                        break;
                    case 8:
                        nativeParam.d = Marshal.AllocCoTaskMem(4);
                        Marshal.WriteInt32(nativeParam.d, parameter.Value.f());
                        nativeParam.P = 4;
                        break;
                    case 7:
                        {
                            nativeParam.d = Marshal.AllocCoTaskMem(8);
                            Double[] value = new Double[1];
                            try
                            {
                                // double.Parse uses the current culture. Text it rejects is sent
                                // as 0.0 instead of failing the call.
                                value[0] = double.Parse(parameter.Value.o());
                            }
                            catch (System.Exception)
                            {
                                value[0] = 0d;
                            }
                            Marshal.Copy(value, 0, nativeParam.d, 1);
                            nativeParam.P = 8;
                            break;
                        }
                    case 2:
                        {
                            // When Value.e() is 0, the value is set to "0" before conversion.
                            // ConvertBcdToChar then fills 16 bytes and receives parameter.Offset
                            // by ref.
                            if (parameter.Value.e() == 0)
                            {
                                parameter.Value.H("0");
                            }
                            Byte[] bcd = new Byte[16];
                            Byte[] source = MarshalHelper.GetStringBytes(parameter.Value.o(), bUnicode);
                            this.ConvertBcdToChar(source, source.Length, ref parameter.Offset, bcd, 16);
                            nativeParam.d = Marshal.AllocCoTaskMem(16);
                            nativeParam.P = 16;
                            Marshal.Copy(bcd, 0, nativeParam.d, 16);
                            break;
                        }
                    case 0:
                    case 28:
                    case 29:
                        {
                            // The value bytes go through CertificateEncoder.vG before encoding.
                            // For 28 and 29 the data moves to s and d becomes a pointer to it, the
                            // same indirection the receive side follows.
                            string strText = CertificateEncoder.vG(parameter.Value.R());
                            Byte[] data = MarshalHelper.GetStringBytes(strText, bUnicode);
                            nativeParam.d = Marshal.AllocCoTaskMem(data.Length);
                            Marshal.Copy(data, 0, nativeParam.d, data.Length);
                            nativeParam.P = (uint)data.Length;
                            if (parameter.Size == 29 || parameter.Size == 28)
                            {
                                nativeParam.s = nativeParam.d;
                                nativeParam.d = Marshal.AllocCoTaskMem(System.IntPtr.Size);
                                Marshal.WriteIntPtr(nativeParam.d, nativeParam.s);
                            }
                            break;
                        }
                    case 6:
                        {
                            string strText = CertificateEncoder.vG(parameter.Value.R());
                            // The text is fitted to exactly Position characters. Longer text keeps
                            // its rightmost characters, and shorter text is left-padded with '0'.
                            // Example: Position 5 turns "42" into "00042" and "1234567" into
                            // "34567".
                            int nPad = parameter.Position - strText.Length;
                            if (nPad < 0)
                            {
                                strText = strText.Substring(strText.Length - parameter.Position);
                            }
                            else
                            {
                                while (nPad-- > 0)
                                {
                                    strText = "0" + strText;
                                }
                            }
                            Byte[] data = MarshalHelper.GetStringBytes(strText, bUnicode);
                            nativeParam.d = Marshal.AllocCoTaskMem(data.Length);
                            Marshal.Copy(data, 0, nativeParam.d, data.Length);
                            nativeParam.P = (uint)data.Length;
                            break;
                        }
                    case 17:
                        {
                            Byte[] data;
                            // Without a linked table (Index -1) the raw value bytes are sent.
                            // Otherwise row 0 of the linked table is serialised through
                            // WriteRowTo.
                            if (parameter.Index == -1)
                            {
                                data = parameter.Value.R();
                            }
                            else
                            {
                                TableParameter table = GetTable(parameter.Index);
                                SapConnector.RfcTraceBuilder rowData = new SapConnector.RfcTraceBuilder();
                                table.WriteRowTo(0, rowData, this);
                                data = rowData.v();
                            }
                            nativeParam.d = Marshal.AllocCoTaskMem(data.Length);
                            Marshal.Copy(data, 0, nativeParam.d, data.Length);
                            nativeParam.P = (uint)data.Length;
                            break;
                        }
                    case 5:
                        {
                            // The linked table is written out through WriteElement, and the bytes
                            // are placed behind a pointer in d as in the 28/29 case. P holds the
                            // data length.
                            nativeParam.D = 28;
                            TableParameter table = GetTable(parameter.GetIndex());
                            SapConnector.RfcTraceBuilder document = new SapConnector.RfcTraceBuilder();
                            table.WriteElement(document, this);
                            Byte[] data = MarshalHelper.ToBytes(document);
                            nativeParam.s = Marshal.AllocCoTaskMem(data.Length);
                            Marshal.Copy(data, 0, nativeParam.s, data.Length);
                            nativeParam.P = (uint)data.Length;
                            nativeParam.d = Marshal.AllocCoTaskMem(System.IntPtr.Size);
                            Marshal.WriteIntPtr(nativeParam.d, nativeParam.s);
                            break;
                        }
                    case 30:
                        {
                            string strText = CertificateEncoder.vG(parameter.Value.R());
                            Byte[] data = MarshalHelper.GetStringBytes(strText, bUnicode);
                            // Empty text leaves s zero. The Wy struct gets s and the byte count,
                            // and d holds a marshalled copy of it.
                            if (data.Length == 0)
                            {
                                nativeParam.s = System.IntPtr.Zero;
                            }
                            else
                            {
                                nativeParam.s = Marshal.AllocCoTaskMem(data.Length);
                                Marshal.Copy(data, 0, nativeParam.s, data.Length);
                            }
                            ErrorTypes.Wy xString = new ErrorTypes.Wy();
                            xString.n = nativeParam.s;
                            xString.i = data.Length;
                            ResizeXString(ref xString, data.Length);
                            nativeParam.P = (uint)Marshal.SizeOf(typeof(ErrorTypes.Wy));
                            nativeParam.d = Marshal.AllocCoTaskMem((int)nativeParam.P);
                            Marshal.StructureToPtr(xString, nativeParam.d, true);
                            break;
                        }
                    case 1:
                    case 3:
                    case 4:
                    default:
                        {
                            // Types 1, 3, 4 and every unlisted code send the Value.R() bytes as
                            // they are.
                            Byte[] data = parameter.Value.R();
                            nativeParam.d = Marshal.AllocCoTaskMem(data.Length);
                            Marshal.Copy(data, 0, nativeParam.d, data.Length);
                            nativeParam.P = (uint)data.Length;
                            break;
                        }
                }
            }
        }

        public void ReadNativeParam(ParameterDescriptor parameter, ref ErrorTypes.pj nativeParam, bool bUnicode)
        {
            // Decodes a filled slot back into the descriptor according to parameter.Size, then
            // frees and zeroes the slot's G and d. A slot with no name is skipped, and a named
            // slot with no value block throws -1.
            if (nativeParam.G == System.IntPtr.Zero)
            {
                return;
            }

            if (nativeParam.d == System.IntPtr.Zero)
            {
                throw new RfcException2(-1, "Parameter update error. Null value returned from DLL call.");
            }

            parameter.Value.I();
            switch (parameter.Size)
            {
                case 8:
                    {
                        int nValue = Marshal.ReadInt32(nativeParam.d);
                        parameter.Value.q(nValue);
                        break;
                    }
                case 9:
                    {
                        short nValue = Marshal.ReadInt16(nativeParam.d);
                        parameter.Value.q(nValue);
                        break;
                    }
                case 10:
                    {
                        int nValue = Marshal.ReadByte(nativeParam.d);
                        parameter.Value.q(nValue);
                        break;
                    }
                case 7:
                    {
                        Double[] value = new Double[1];
                        Marshal.Copy(nativeParam.d, value, 0, 1);
                        parameter.Value.H(value[0].ToString());
                        break;
                    }
                case 0:
                case 1:
                case 3:
                    {
                        // Types 0, 1 and 3 are decoded as text in the connection's encoding,
                        // right-trimmed and passed through CertificateEncoder.vw before they are
                        // stored.
                        Byte[] data = new Byte[nativeParam.P];
                        Marshal.Copy(nativeParam.d, data, 0, (int)nativeParam.P);
                        string strText = MarshalHelper.DecodeString(data, 0, (int)nativeParam.P, bUnicode);
                        parameter.Value.j(CertificateEncoder.vw(strText.TrimEnd()));
                        break;
                    }
                case 2:
                    {
                        Byte[] data = new Byte[nativeParam.P];
                        Marshal.Copy(nativeParam.d, data, 0, (int)nativeParam.P);
                        Byte[] text = new Byte[128];
                        // ConvertCharToBcd turns the P received bytes into up to 128 bytes of
                        // text, using the parameter.Offset that ConvertBcdToChar received by ref
                        // on the send side.
                        ConvertCharToBcd(data, data.Length, parameter.Offset, text, 128);
                        parameter.Value.H(MarshalHelper.DecodeString(text, 0, 128, bUnicode));
                        parameter.Value.w();
                        break;
                    }
                case 6:
                    {
                        if (nativeParam.P == 0)
                        {
                            parameter.Value.H("0");
                        }
                        else
                        {
                            Byte[] data = new Byte[nativeParam.P];
                            Marshal.Copy(nativeParam.d, data, 0, (int)nativeParam.P);
                            string strText = MarshalHelper.DecodeString(data, 0, (int)nativeParam.P, bUnicode);
                            // Leading zeros are removed, but at least one character always
                            // remains. Example: "00042" becomes "42" and "000" becomes "0". An
                            // empty slot becomes "0".
                            while (strText.StartsWith("0") && strText.Length > 1)
                            {
                                strText = strText.Substring(1);
                            }
                            parameter.Value.H(strText);
                        }
                        break;
                    }
                case 17:
                    {
                        // With a linked table, the bytes are read as one row of that table after
                        // EnsureRowCount(0). Otherwise they stay raw in the value.
                        if (parameter.Index != -1)
                        {
                            TableParameter table = GetTable(parameter.Index);
                            Byte[] data = new Byte[nativeParam.P];
                            Marshal.Copy(nativeParam.d, data, 0, (int)nativeParam.P);
                            table.EnsureRowCount(0);
                            table.ReadRow(data, this);
                        }
                        else
                        {
                            Byte[] data = new Byte[nativeParam.P];
                            Marshal.Copy(nativeParam.d, data, 0, (int)nativeParam.P);
                            parameter.Value.j(data);
                        }
                        break;
                    }
                case 28:
                case 29:
                    {
                        Byte[] data = new Byte[nativeParam.P];
                        // d holds a pointer to the data and is dereferenced first. P bytes are
                        // copied from that address.
                        nint dataPtr = Marshal.ReadIntPtr(nativeParam.d);
                        Marshal.Copy(dataPtr, data, 0, (int)nativeParam.P);
                        if (bUnicode)
                        {
                            string strText = MarshalHelper.DecodeTrimmedString(data, 0, (int)nativeParam.P, bUnicode);
                            parameter.Value.j(CertificateEncoder.vw(strText.TrimEnd()));
                        }
                        else
                        {
                            parameter.Value.j(MarshalHelper.TrimTrailingBlanks(data));
                        }
                        break;
                    }
                case 5:
                    {
                        Byte[] data = new Byte[nativeParam.P];
                        nint dataPtr = Marshal.ReadIntPtr(nativeParam.d);
                        Marshal.Copy(dataPtr, data, 0, (int)nativeParam.P);
                        SapConnector.RfcTraceBuilder document = new SapConnector.RfcTraceBuilder();
                        // The trimmed text goes into a builder through p, and the builder is
                        // handed to the linked table's ExportToDocument.
                        document.p(MarshalHelper.ReadTrimmedString(data));
                        TableParameter table = GetTable(parameter.GetIndex());
                        table.ExportToDocument(document);
                        break;
                    }
                case 30:
                    {
                        // The Wy struct is read back from d. Its n pointer and i length locate the
                        // data, as FillNativeParam set them.
                        ErrorTypes.Wy xString = (ErrorTypes.Wy)Marshal.PtrToStructure(nativeParam.d, typeof(ErrorTypes.Wy));
                        Byte[] data = new Byte[xString.i];
                        Marshal.Copy(xString.n, data, 0, xString.i);
                        if (bUnicode)
                        {
                            string strText = MarshalHelper.DecodeTrimmedString(data, 0, xString.i, bUnicode);
                            parameter.Value.j(CertificateEncoder.vw(strText.TrimEnd()));
                        }
                        else
                        {
                            parameter.Value.j(MarshalHelper.TrimTrailingBlanks(data));
                        }
                        break;
                    }
                default:
                    {
                        Byte[] data = new Byte[nativeParam.P];
                        Marshal.Copy(nativeParam.d, data, 0, (int)nativeParam.P);
                        parameter.Value.j(data);
                        break;
                    }
            }

            // Only G and d are released here. FreeNativeParams later handles s and the remaining
            // fields.
            Marshal.FreeCoTaskMem(nativeParam.G);
            Marshal.FreeCoTaskMem(nativeParam.d);
            nativeParam.G = System.IntPtr.Zero;
            nativeParam.d = System.IntPtr.Zero;
        }

        public void FillParamValue(ParameterDescriptor parameter, string strFunction, string strDirection, nint functionHandle, bool bClearOnly)
        {
            // Pushes one descriptor's value into the NetWeaver function handle with the setter for
            // its type code. With bClearOnly, only Value.I() is called and nothing is sent.
            if (bClearOnly)
            {
                parameter.Value.I();
                return;
            }

            ErrorTypes.ErrorInfo rfcError = new ErrorTypes.ErrorInfo();
            RfcReturnCode nRet = RfcReturnCode.RFC_OK;
            switch (parameter.Size)
            {
                case 9:
                    nRet = SetInt2(strFunction, strDirection, functionHandle, parameter.Name, (short)parameter.Value.f(), ref rfcError);
                    // Each setter's return code and rfcError.Q are both checked. A failure throws
                    // 802 naming the parameter.
                    if ((nRet != RfcReturnCode.RFC_OK) || (rfcError.Q != RfcReturnCode.RFC_OK))
                    {
                        throw BuildNetWeaverException(802, "Fill type ptInt2 parameter value error, parameter name: " + parameter.Name + ".", ref rfcError);
                    }
                    break;
                case 10:
                    nRet = SetInt1(strFunction, strDirection, functionHandle, parameter.Name, (byte)parameter.Value.f(), ref rfcError);
                    if ((nRet != RfcReturnCode.RFC_OK) || (rfcError.Q != RfcReturnCode.RFC_OK))
                    {
                        throw BuildNetWeaverException(802, "Fill type ptInt1 parameter value error, parameter name: " + parameter.Name + ".", ref rfcError);
                    }
                    break;
                case 8:
                    nRet = SetInt(strFunction, strDirection, functionHandle, parameter.Name, parameter.Value.f(), ref rfcError);
                    if ((nRet != RfcReturnCode.RFC_OK) || (rfcError.Q != RfcReturnCode.RFC_OK))
                    {
                        throw BuildNetWeaverException(802, "Fill type ptInt parameter value error, parameter name: " + parameter.Name + ".", ref rfcError);
                    }
                    break;
                case 2:
                // Types 2 and 7 both go through SetFloat with the text parsed as a double. Text
                // double.Parse rejects is sent as 0.
                case 7:
                    {
                        double dValue = 0d;
                        try
                        {
                            dValue = double.Parse(parameter.Value.o());
                        }
                        catch (System.Exception)
                        {
                            dValue = 0d;
                        }
                        nRet = this.SetFloat(strFunction, strDirection, functionHandle, parameter.Name, dValue, ref rfcError);
                        if ((nRet != RfcReturnCode.RFC_OK) || (rfcError.Q != RfcReturnCode.RFC_OK))
                        {
                            throw BuildNetWeaverException(802, "Fill parameter value error, parameter name: " + parameter.Name + ".", ref rfcError);
                        }
                        break;
                    }
                case 23:
                    nRet = SetDecF16(strFunction, strDirection, functionHandle, parameter.Name, parameter.Value.R(), ref rfcError);
                    if ((nRet != RfcReturnCode.RFC_OK) || (rfcError.Q != RfcReturnCode.RFC_OK))
                    {
                        throw BuildNetWeaverException(802, "Fill type ptDecF16 parameter value error, parameter name: " + parameter.Name + ".", ref rfcError);
                    }
                    break;
                case 24:
                    nRet = SetDecF34(strFunction, strDirection, functionHandle, parameter.Name, parameter.Value.R(), ref rfcError);
                    if ((nRet != RfcReturnCode.RFC_OK) || (rfcError.Q != RfcReturnCode.RFC_OK))
                    {
                        throw BuildNetWeaverException(802, "Fill type ptDecF34 parameter value error, parameter name: " + parameter.Name + ".", ref rfcError);
                    }
                    break;
                case 5:
                    // Without a linked table (Index -1) nothing is sent for this parameter.
                    if (parameter.Index != -1)
                    {
                        TableParameter table = GetTable(parameter.Index);
                        table.BindTableParameter(strFunction, strDirection, this, functionHandle, false, null, true);
                    }
                    break;
                case 17:
                    if (parameter.Index != -1)
                    {
                        TableParameter table = GetTable(parameter.Index);
                        // Same as case 5, except the last BindTableParameter argument is false
                        // here and true there.
                        table.BindTableParameter(strFunction, strDirection, this, functionHandle, false, null, false);
                    }
                    break;
                case 14:
                    break;
                case 0:
                case 1:
                case 3:
                case 6:
                case 29:
                case 30:
                    {
                        // Character-like types are sent as the value's text through SetChars,
                        // together with its character count.
                        char[] chars = parameter.Value.o().ToCharArray();
                        nRet = this.SetChars(strFunction, strDirection, functionHandle, parameter.Name, chars, (uint)chars.Length, ref rfcError);
                        if ((nRet != RfcReturnCode.RFC_OK) || (rfcError.Q != RfcReturnCode.RFC_OK))
                        {
                            throw BuildNetWeaverException(802, "Fill parameter value error, parameter name: " + parameter.Name + ".", ref rfcError);
                        }
                        break;
                    }
                default:
                    // All other codes are sent as raw bytes from Value.R(), with Value.e() as the
                    // length.
                    nRet = this.SetBytes(strFunction, strDirection, functionHandle, parameter.Name, parameter.Value.R(), (uint)parameter.Value.e(), ref rfcError);
                    if ((nRet != RfcReturnCode.RFC_OK) || (rfcError.Q != RfcReturnCode.RFC_OK))
                    {
                        throw BuildNetWeaverException(802, "Fill parameter value error, parameter name: " + parameter.Name + ".", ref rfcError);
                    }
                    break;
            }
        }

        public void ReadParamValue(ParameterDescriptor parameter, string strFunction, string strDirection, nint functionHandle, bool bExport)
        {
            ErrorTypes.ErrorInfo rfcError = new ErrorTypes.ErrorInfo();
            RfcReturnCode nRet = RfcReturnCode.RFC_OK;
            // Reads one parameter back from the function handle, grouping type codes as
            // FillParamValue does. Value.I() is called before any case runs.
            parameter.Value.I();

            switch (parameter.Size)
            {
                case 8:
                    {
                        int nValue = 0;
                        nRet = GetInt(strFunction, strDirection, functionHandle, parameter.Name, ref nValue, ref rfcError);
                        if ((nRet != RfcReturnCode.RFC_OK) || (rfcError.Q != RfcReturnCode.RFC_OK))
                        {
                            throw BuildNetWeaverException(802, "Get type ptInt parameter value error, parameter name: " + parameter.Name + ".", ref rfcError);
                        }
                        parameter.Value.q(nValue);
                        break;
                    }
                case 9:
                    {
                        short nValue = 0;
                        nRet = GetInt2(strFunction, strDirection, functionHandle, parameter.Name, ref nValue, ref rfcError);
                        if ((nRet != RfcReturnCode.RFC_OK) || (rfcError.Q != RfcReturnCode.RFC_OK))
                        {
                            throw BuildNetWeaverException(802, "Get type ptInt2 parameter value error, parameter name: " + parameter.Name + ".", ref rfcError);
                        }
                        parameter.Value.q(nValue);
                        break;
                    }
                case 10:
                    {
                        byte nValue = 0;
                        nRet = GetInt1(strFunction, strDirection, functionHandle, parameter.Name, ref nValue, ref rfcError);
                        if ((nRet != RfcReturnCode.RFC_OK) || (rfcError.Q != RfcReturnCode.RFC_OK))
                        {
                            throw BuildNetWeaverException(802, "Get type ptInt1 parameter value error, parameter name: " + parameter.Name + ".", ref rfcError);
                        }
                        parameter.Value.q(nValue);
                        break;
                    }
                case 2:
                case 7:
                    {
                        double dValue = 0d;
                        nRet = GetFloat(strFunction, strDirection, functionHandle, parameter.Name, ref dValue, ref rfcError);
                        if ((nRet != RfcReturnCode.RFC_OK) || (rfcError.Q != RfcReturnCode.RFC_OK))
                        {
                            throw BuildNetWeaverException(802, "Get parameter value error, parameter name: " + parameter.Name + ".", ref rfcError);
                        }
                        parameter.Value.H(dValue.ToString());
                        break;
                    }
                case 23:
                    {
                        // Fixed buffers are used: 8 bytes for type 23 and 16 bytes for type 24.
                        Byte[] data = new Byte[8];
                        nRet = GetDecF16(strFunction, strDirection, functionHandle, parameter.Name, data, ref rfcError);
                        if ((nRet != RfcReturnCode.RFC_OK) || (rfcError.Q != RfcReturnCode.RFC_OK))
                        {
                            throw BuildNetWeaverException(802, "Get parameter value error, parameter name: " + parameter.Name + ".", ref rfcError);
                        }
                        parameter.Value.j(data);
                        break;
                    }
                case 24:
                    {
                        Byte[] data = new Byte[16];
                        nRet = GetDecF34(strFunction, strDirection, functionHandle, parameter.Name, data, ref rfcError);
                        if ((nRet != RfcReturnCode.RFC_OK) || (rfcError.Q != RfcReturnCode.RFC_OK))
                        {
                            throw BuildNetWeaverException(802, "Get parameter value error, parameter name: " + parameter.Name + ".", ref rfcError);
                        }
                        parameter.Value.j(data);
                        break;
                    }
                case 5:
                    if (parameter.Index != -1)
                    {
                        TableParameter table = GetTable(parameter.Index);
                        table.ExtractTableParameter(strFunction, strDirection, this, functionHandle, false, true);
                    }
                    break;
                case 17:
                    if (parameter.Index != -1)
                    {
                        TableParameter table = GetTable(parameter.Index);
                        table.ExtractTableParameter(strFunction, strDirection, this, functionHandle, false, false);
                    }
                    break;
                case 14:
                    break;
                case 0:
                case 1:
                case 3:
                case 6:
                case 29:
                case 30:
                    {
                        // The receive string has room for Position * 2 + 1 characters, so Position
                        // 10 gives 21. nLength is then passed to Value.u together with the buffer.
                        string buffer = new string(new char[parameter.Position * 2 + 1]);
                        uint nLength = 0;
                        nRet = this.GetString(strFunction, strDirection, functionHandle, parameter.Name, buffer, (uint)buffer.Length, ref nLength, ref rfcError);
                        if ((nRet != RfcReturnCode.RFC_OK) || (rfcError.Q != RfcReturnCode.RFC_OK))
                        {
                            throw BuildNetWeaverException(802, "Get parameter value error, parameter name: " + parameter.Name + ".", ref rfcError);
                        }
                        parameter.Value.u(buffer, (int)nLength);
                        // For type 6, leading '0' characters are removed while more than one
                        // character remains, as in the Classic ReadNativeParam.
                        if (parameter.Size == 6)
                        {
                            while (parameter.Value.YY(0) == '0' && parameter.Value.e() > 1)
                            {
                                parameter.Value.w(1);
                            }
                        }
                        break;
                    }
                default:
                    {
                        // Other codes receive raw bytes into a Position-sized buffer through
                        // GetXString, and nLength is passed to Value.l.
                        Byte[] data = new Byte[parameter.Position];
                        uint nLength = 0;
                        nRet = this.GetXString(strFunction, strDirection, functionHandle, parameter.Name, data, (uint)parameter.Position, ref nLength, ref rfcError);
                        if ((nRet != RfcReturnCode.RFC_OK) || (rfcError.Q != RfcReturnCode.RFC_OK))
                        {
                            throw BuildNetWeaverException(802, "Get parameter value error, parameter name: " + parameter.Name + ".", ref rfcError);
                        }
                        parameter.Value.l(data, (int)nLength);
                        break;
                    }
            }
        }

        private void RetrieveUnicodeStructure(string strTable, TableParameter RFCTable)
        {
            // Calls RFC_GET_UNICODE_STRUCTURE for strTable with SKIP_UCS_4_INFO set to X,
            // receiving B1_TABLENGTH, B2_TABLENGTH and a FIELDS table, and adds one typed column
            // per FIELDS row. A failure throws 802, which makes AddTableParam fall back to
            // RetrieveFieldInfo.
            try
            {
                ImportParamBuffers[0].G = MarshalHelper.AllocString("TABNAME", useUnicode);
                ImportParamBuffers[0].j = (uint)"TABNAME".Length;
                ImportParamBuffers[0].D = 0;
                ImportParamBuffers[0].d = MarshalHelper.AllocString(strTable, useUnicode);
                ImportParamBuffers[0].P = (uint)MarshalHelper.GetStringLength(strTable, useUnicode);

                ImportParamBuffers[1].G = MarshalHelper.AllocString("SKIP_UCS_4_INFO", useUnicode);
                ImportParamBuffers[1].j = (uint)"SKIP_UCS_4_INFO".Length;
                ImportParamBuffers[1].D = 0;
                ImportParamBuffers[1].d = MarshalHelper.AllocString("X", useUnicode);
                ImportParamBuffers[1].P = (uint)MarshalHelper.GetStringLength("X", useUnicode);

                // Zero G pointers in slot 2 end both parameter lists after two entries each.
                ImportParamBuffers[2].G = System.IntPtr.Zero;

                ExportParamBuffers[0].G = MarshalHelper.AllocString("B1_TABLENGTH", useUnicode);
                ExportParamBuffers[0].j = (uint)"B1_TABLENGTH".Length;
                ExportParamBuffers[0].D = 8;
                ExportParamBuffers[0].d = Marshal.AllocCoTaskMem(4);
                ExportParamBuffers[0].P = 4;

                ExportParamBuffers[1].G = MarshalHelper.AllocString("B2_TABLENGTH", useUnicode);
                ExportParamBuffers[1].j = (uint)"B2_TABLENGTH".Length;
                ExportParamBuffers[1].D = 8;
                ExportParamBuffers[1].d = Marshal.AllocCoTaskMem(4);
                ExportParamBuffers[1].P = 4;

                ExportParamBuffers[2].G = System.IntPtr.Zero;

                nint fieldsTable = CreateItabRow("FIELDS", (uint)ScaleTimeout(96), 0);

                if (fieldsTable == System.IntPtr.Zero)
                {
                    throw CreateException(809, "Unable to create internal table");
                }

                TableBuffers[0].Y = MarshalHelper.AllocString("FIELDS", useUnicode);
                TableBuffers[0].m = (uint)"FIELDS".Length;
                TableBuffers[0].d = 0;
                TableBuffers[0].y = (uint)ScaleTimeout(96);
                TableBuffers[0].T = fieldsTable;
                TableBuffers[0].h = default(ErrorTypes.Wo);
                TableBuffers[0].f = 0;

                TableBuffers[1].Y = System.IntPtr.Zero;

                String exception = null;
                this.NotifyCallStart("RetrieveTableStructure", "RFC_GET_UNICODE_STRUCTURE", 0);
                long ticks = 0;
                if (IsPerformanceLogEnabled())
                {
                    ticks = RfcConnection2.CurrentMillis();
                }
                RfcResult nRet = this.CallReceive(ConnectionHandle, "RFC_GET_UNICODE_STRUCTURE", ref ImportParamBuffers, ref ExportParamBuffers, ref TableBuffers, ref exception);
                if (IsPerformanceLogEnabled())
                {
                    ticks = RfcConnection2.CurrentMillis() - ticks;
                    LogPerformance("Classic RFC Invoke Function ", "RFC_GET_UNICODE_STRUCTURE", ticks);
                }
                this.NotifyCallStart("RetrieveTableStructure", "RFC_GET_UNICODE_STRUCTURE", 1);

                if (nRet != RfcResult.RFC_OK)
                {
                    SapConnector.RfcTraceBuilder msg = new SapConnector.RfcTraceBuilder();
                    msg.p("Error retrieving table structure: ");
                    msg.e(exception);
                    throw CreateException(802, msg.w());
                }

                // The line length is B1_TABLENGTH, or B2_TABLENGTH when useUnicode is set.
                int nLineLength = Marshal.ReadInt32(ExportParamBuffers[0].d);
                if (useUnicode)
                {
                    nLineLength = Marshal.ReadInt32(ExportParamBuffers[1].d);
                }
                RFCTable.SetLineLength(nLineLength);

                for (uint i = 1; ; ++i)
                {
                    nint rowPtr = this.GetItabLine(TableBuffers[0].T, i);
                    if (rowPtr == System.IntPtr.Zero)
                    {
                        break;
                    }

                    SapConnector.RfcTraceBuilder name = new SapConnector.RfcTraceBuilder();
                    name.p(MarshalHelper.ReadUnicodeString(rowPtr, ScaleTimeout(30), ScaleTimeout(30), useUnicode));
                    name.j();

                    int nPos, nLeng, nDecl;
                    char type;
                    // Without Unicode, the type is read at 64, decimals at 68, position at 72 and
                    // length at 76. With Unicode they are read at 124, 128, 140 and 144, with the
                    // last argument true.
                    if (!useUnicode)
                    {
                        nPos = MarshalHelper.ReadInt32Native(rowPtr, 72, IntType, false);
                        nLeng = MarshalHelper.ReadInt32Native(rowPtr, 76, IntType, false);
                        nDecl = MarshalHelper.ReadInt32Native(rowPtr, 68, IntType, false);
                        type = MarshalHelper.ReadChar(rowPtr, 64, false);
                    }
                    else
                    {
                        nPos = MarshalHelper.ReadInt32Native(rowPtr, 140, IntType, true);
                        nLeng = MarshalHelper.ReadInt32Native(rowPtr, 144, IntType, true);
                        nDecl = MarshalHelper.ReadInt32Native(rowPtr, 128, IntType, true);
                        type = MarshalHelper.ReadChar(rowPtr, 124, true);
                    }

                    LogStructureParse(strTable, name.w(), nPos, nLeng, nDecl, type);

                    RFCTable.AddTypedColumn(name.w(), nPos, nLeng, nDecl, type, "");
                }
            }
            finally
            {
                // All three arrays are freed completely on every exit, so the caller's next
                // BuildImportParams starts from zeroed slots.
                FreeNativeParams(ref ExportParamBuffers);
                FreeNativeParams(ref ImportParamBuffers);
                FreeInternalTables();
            }
        }

        private void RetrieveFieldInfo(string strTable, TableParameter RFCTable)
        {
            // Calls DDIF_FIELDINFO_GET for strTable with ALL_TYPES and UCLEN. It receives three
            // fixed-size work areas, a pointer-style LINES_DESCR, and the DFIES_TAB and
            // FIXED_VALUES tables, then passes the DFIES_TAB rows to AddStructureFields.
            try
            {
                ImportParamBuffers[0].G = MarshalHelper.AllocString("TABNAME", useUnicode);
                ImportParamBuffers[0].j = (uint)"TABNAME".Length;
                ImportParamBuffers[0].D = 0;
                ImportParamBuffers[0].d = MarshalHelper.AllocString(strTable, useUnicode);
                ImportParamBuffers[0].P = (uint)MarshalHelper.GetStringLength(strTable, useUnicode);

                ImportParamBuffers[1].G = MarshalHelper.AllocString("ALL_TYPES", useUnicode);
                ImportParamBuffers[1].j = (uint)"ALL_TYPES".Length;
                ImportParamBuffers[1].D = 0;
                ImportParamBuffers[1].d = MarshalHelper.AllocString("X", useUnicode);
                ImportParamBuffers[1].P = (uint)MarshalHelper.GetStringLength("X", useUnicode);

                ImportParamBuffers[2].G = MarshalHelper.AllocString("UCLEN", useUnicode);
                ImportParamBuffers[2].j = (uint)"UCLEN".Length;
                ImportParamBuffers[2].D = 4;
                // UCLEN is the only slot given type 4. Its single character is allocated with the
                // Unicode flag false, whatever the connection uses, and P is 1.
                ImportParamBuffers[2].d = MarshalHelper.AllocString(useUnicode ? "\u0002" : "\u0001", false);
                ImportParamBuffers[2].P = 1;

                ImportParamBuffers[3].G = System.IntPtr.Zero;

                ExportParamBuffers[0].G = MarshalHelper.AllocString("X030L_WA", useUnicode);
                ExportParamBuffers[0].j = (uint)"X030L_WA".Length;
                ExportParamBuffers[0].D = 0;
                ExportParamBuffers[0].d = Marshal.AllocCoTaskMem(ScaleTimeout(147));
                ExportParamBuffers[0].P = (uint)ScaleTimeout(147);

                ExportParamBuffers[1].G = MarshalHelper.AllocString("DDOBJTYPE", useUnicode);
                ExportParamBuffers[1].j = (uint)"DDOBJTYPE".Length;
                ExportParamBuffers[1].D = 0;
                ExportParamBuffers[1].d = Marshal.AllocCoTaskMem(ScaleTimeout(31));
                ExportParamBuffers[1].P = (uint)ScaleTimeout(31);

                ExportParamBuffers[2].G = MarshalHelper.AllocString("DFIES_WA", useUnicode);
                ExportParamBuffers[2].j = (uint)"DFIES_WA".Length;
                ExportParamBuffers[2].D = 0;
                ExportParamBuffers[2].d = Marshal.AllocCoTaskMem(ScaleTimeout(671));
                ExportParamBuffers[2].P = (uint)ScaleTimeout(671);

                ExportParamBuffers[3].G = MarshalHelper.AllocString("LINES_DESCR", useUnicode);
                ExportParamBuffers[3].j = (uint)"LINES_DESCR".Length;
                ExportParamBuffers[3].D = 28;
                nint linesDescr = System.IntPtr.Zero;
                // LINES_DESCR receives through a pointer-sized block holding zero, the same
                // pattern FillNativeParam uses for types 28 and 29.
                ExportParamBuffers[3].d = Marshal.AllocCoTaskMem(System.IntPtr.Size);
                Marshal.WriteIntPtr(ExportParamBuffers[3].d, linesDescr);
                ExportParamBuffers[3].P = 0;

                ExportParamBuffers[4].G = System.IntPtr.Zero;

                nint fieldsTable = CreateItabRow("DFIES_TAB", (uint)ScaleTimeout(671), 0);
                if (fieldsTable == System.IntPtr.Zero)
                {
                    throw CreateException(809, "Unable to create internal table");
                }

                TableBuffers[0].Y = MarshalHelper.AllocString("DFIES_TAB", useUnicode);
                TableBuffers[0].m = (uint)"DFIES_TAB".Length;
                TableBuffers[0].d = 0;
                TableBuffers[0].y = (uint)ScaleTimeout(671);
                TableBuffers[0].T = fieldsTable;
                TableBuffers[0].h = default(ErrorTypes.Wo);
                TableBuffers[0].f = 0;

                nint fixedValuesTable = CreateItabRow("FIXED_VALUES", (uint)ScaleTimeout(83), 0);
                if (fixedValuesTable == System.IntPtr.Zero)
                {
                    throw CreateException(809, "Unable to create internal table");
                }

                TableBuffers[1].Y = MarshalHelper.AllocString("FIXED_VALUES", useUnicode);
                TableBuffers[1].m = (uint)"FIXED_VALUES".Length;
                TableBuffers[1].d = 0;
                TableBuffers[1].y = (uint)ScaleTimeout(83);
                TableBuffers[1].T = fixedValuesTable;
                TableBuffers[1].h = default(ErrorTypes.Wo);
                TableBuffers[1].f = 0;

                // A zero Y in slot 2 ends the table list after DFIES_TAB and FIXED_VALUES.
                TableBuffers[2].Y = System.IntPtr.Zero;

                String exception = null;
                this.NotifyCallStart("RetrieveTableStructureEx", "DDIF_FIELDINFO_GET", 0);
                long ticks = 0;
                if (IsPerformanceLogEnabled())
                {
                    ticks = RfcConnection2.CurrentMillis();
                }
                RfcResult nRet = this.CallReceive(ConnectionHandle, "DDIF_FIELDINFO_GET", ref ImportParamBuffers, ref ExportParamBuffers, ref TableBuffers, ref exception);
                if (IsPerformanceLogEnabled())
                {
                    ticks = RfcConnection2.CurrentMillis() - ticks;
                    LogPerformance("Classic RFC Invoke Function ", "DDIF_FIELDINFO_GET", ticks);
                }
                this.NotifyCallStart("RetrieveTableStructureEx", "DDIF_FIELDINFO_GET", 1);

                if (nRet != RfcResult.RFC_OK)
                {
                    SapConnector.RfcTraceBuilder msg = new SapConnector.RfcTraceBuilder();
                    msg.p("Error retrieving table structure: ");
                    msg.e(exception);
                    throw CreateException(802, msg.w());
                }

                // Row pointers are collected first, so AddStructureFields can walk them by index
                // before the finally block releases the native tables.
                List<nint> rows = new List<nint>();
                List<nint> nestedRows = new List<nint>();
                int nRowIndex = 0;
                int nNestedIndex = 0;

                // The line length is read from the X030L_WA block at offset 164, or 91 without
                // Unicode, with IntType forced to 1.
                int nLineLength = MarshalHelper.ReadInt32Native(ExportParamBuffers[0].d, useUnicode ? 164 : 91, 1, false);
                RFCTable.SetLineLength(nLineLength);

                for (uint i = 1; ; ++i)
                {
                    nint rowPtr = this.GetItabLine(TableBuffers[0].T, i);
                    if (rowPtr == System.IntPtr.Zero)
                    {
                        break;
                    }
                    rows.Add(rowPtr);
                }

                // When DFIES_TAB returns no rows, the DFIES_WA work area is used as the single
                // row.
                if (rows.Count == 0)
                {
                    rows.Add(ExportParamBuffers[2].d);
                }

                this.AddStructureFields(rows, nRowIndex, nestedRows, nNestedIndex, RFCTable, null, 0, 1);
            }
            finally
            {
                FreeNativeParams(ref ExportParamBuffers);
                FreeNativeParams(ref ImportParamBuffers);
                FreeInternalTables();
            }
        }

        private void AddStructureFields(List<nint> rows, int nIndex, List<nint> nestedRows, int nNestedIndex, TableParameter RFCTable, string strPrefix, int nDepth, int nLevel)
        {
            // Walks rows from nIndex to the end and adds one typed column per field. Every offset
            // used with Unicode is twice the narrow one, for example 60 and 30 for the name. An
            // empty list or a start index past the end adds nothing.
            if (rows.Count > 0 && nIndex < rows.Count)
            {
                SapConnector.RfcTraceBuilder structName = new SapConnector.RfcTraceBuilder();
                int nStructEnd = 0;
                do
                {
                    nint rowPtr = rows[nIndex];

                    SapConnector.RfcTraceBuilder fieldName = new SapConnector.RfcTraceBuilder();
                    fieldName.p(MarshalHelper.ReadUnicodeString(rowPtr, useUnicode ? 60 : 30, ScaleTimeout(30), useUnicode));
                    fieldName.j();

                    char cCompType = MarshalHelper.ReadChar(rowPtr, useUnicode ? 1072 : 536, false);
                    char evdeFenType = MarshalHelper.ReadChar(rowPtr, useUnicode ? 378 : 189, false);
                    int nType = this.GetIntTypeFromChar(evdeFenType);

                    // When the type character is not recognised, the kind text decides: a match
                    // for STRU gives 'u' and 17, a match for TTYP gives 'h' and 5, and any other
                    // kind keeps -1.
                    if (nType == -1)
                    {
                        SapConnector.RfcTraceBuilder kind = new SapConnector.RfcTraceBuilder();
                        kind.p(MarshalHelper.ReadUnicodeString(rowPtr, useUnicode ? 370 : 185, ScaleTimeout(4), useUnicode));
                        kind.j();
                        if (kind.g("STRU"))
                        {
                            evdeFenType = 'u';
                            nType = 17;
                        }
                        else if (kind.g("TTYP"))
                        {
                            evdeFenType = 'h';
                            nType = 5;
                        }
                    }

                    SapConnector.RfcTraceBuilder number = new SapConnector.RfcTraceBuilder();
                    number.p(MarshalHelper.ReadUnicodeString(rowPtr, useUnicode ? 130 : 65, ScaleTimeout(6), useUnicode));
                    number.j();
                    // Offset, length, internal length and decimals are each read as text at a
                    // fixed offset and converted with CertificateEncoder.vh.
                    int nOffset = (int)CertificateEncoder.vh(number.w());
                    number.p(MarshalHelper.ReadUnicodeString(rowPtr, useUnicode ? 322 : 161, ScaleTimeout(6), useUnicode));
                    number.j();
                    int nLength = (int)CertificateEncoder.vh(number.w());
                    number.p(MarshalHelper.ReadUnicodeString(rowPtr, useUnicode ? 334 : 167, ScaleTimeout(6), useUnicode));
                    number.j();
                    int nIntLength = (int)CertificateEncoder.vh(number.w());
                    number.p(MarshalHelper.ReadUnicodeString(rowPtr, useUnicode ? 358 : 179, ScaleTimeout(6), useUnicode));
                    number.j();
                    int nDecimals = (int)CertificateEncoder.vh(number.w());

                    bool bAddColumn = true;
                    if (nType == 17)
                    {
                        if (cCompType == 'S')
                        {
                            structName.Ie(fieldName);
                            // A type-17 field with component type 'S' adds no column. It passes
                            // its name to structName.Ie and sets nStructEnd. Example: offset 40
                            // and internal length 24 give 64, so columns at offsets 40 to 63 are
                            // added without structName.B() being called first.
                            nStructEnd = nOffset + nIntLength;
                            bAddColumn = false;
                        }
                    }
                    else if (nType != 5 && useUnicode)
                    {
                        // With Unicode, fields that are neither type 17 nor 5 take their column
                        // length from the internal length instead of the length field.
                        nLength = nIntLength;
                    }

                    if (bAddColumn)
                    {
                        // A column at or beyond nStructEnd calls structName.B() before it is
                        // added. Every column gets structName.w() as its last argument.
                        if (nOffset >= nStructEnd)
                        {
                            structName.B();
                        }
                        RFCTable.AddTypedColumn(fieldName.w(), nOffset, nLength, nDecimals, evdeFenType, structName.w());
                    }
                } while (++nIndex < rows.Count);
            }
        }
    }
}
