using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace App.Records
{
    /// <summary>
    /// Instances own native resources between calls: the connection handle and, on the classic
    /// path, CoTaskMem blocks and table handles referenced from the three descriptor arrays; the
    /// finalizer releases whatever is still held.
    /// </summary>
    internal class RfcConnection : RfcBase
    {
        /// <summary>
        /// The constructor first puts the object in its reset state without disconnecting, since no
        /// handle exists yet. It then zeroes the name and handle pointers of the first 256 table
        /// descriptors, so FreeInternalTables and the logging loops find the table list terminated
        /// at entry 0.
        /// </summary>
        public RfcConnection(object owner, object context)
            : base(owner, context)
        {
            // Passing false skips Disconnect. ResetState also frees the descriptor arrays and
            // internal tables, which finds nothing to release here because every pointer is still
            // zero.
            this.ResetState(false);
            this.TransactionMode = 0;
            this.NonUnicodeMode = false;
            this.ConnectionHandle = IntPtr.Zero;
            for (int i = 0; i < 256; i++)
            {
                this.TableDescriptors[i].r = IntPtr.Zero;
                this.TableDescriptors[i].p = IntPtr.Zero;
            }
        }
        /// <summary>
        /// Runs on the finalizer thread when the object is collected. On the classic path the
        /// descriptor arrays can still own CoTaskMem blocks and native table handles, for example
        /// when a Build method threw before the call was made, so these are freed before the handle
        /// is passed to Jw. In aec mode only the handle is passed to wR, together with a fresh
        /// error record.
        /// </summary>
        ~RfcConnection()
        {
            if (!this.aec)
            {
                this.FreeInternalTables();
                this.FreeDescriptors(ref this.ExportDescriptors);
                this.FreeDescriptors(ref this.ImportDescriptors);
                if (this.ConnectionHandle != IntPtr.Zero)
                {
                    Jw(this.ConnectionHandle);
                }
                // Zeroing the field afterwards means a later check of ConnectionHandle sees no
                // connection instead of a released handle.
                this.ConnectionHandle = IntPtr.Zero;
                return;
            }
            RfcNative.NativeErrorInfo errorInfo = default(RfcNative.NativeErrorInfo);
            if (this.ConnectionHandle != IntPtr.Zero)
            {
                wR(this.ConnectionHandle, ref errorInfo);
            }
            this.ConnectionHandle = IntPtr.Zero;
        }
        public ConnectionParameters GetConnectionParams()
        {
            ConnectionParameters parameters = this.ConnectionParams;
            return parameters;
        }
        /// <summary>
        /// Returns the collection that PrepareFunction clears and refills with the function's
        /// import parameters, so its contents change on every PrepareFunction call.
        /// </summary>
        public RowCollection GetImportParams()
        {
            RowCollection parameters = this.ImportParameters;
            return parameters;
        }
        public RowCollection GetExportParams()
        {
            RowCollection parameters = this.ExportParameters;
            return parameters;
        }
        /// <summary>
        /// The native timeout is only changed on the classic path, and only when force is set or
        /// IsConnected reports a handle; the second operand reduces to force || IsConnected().
        /// Seconds are converted to milliseconds for Jd, so 60 becomes 60000. The stored Timeout is
        /// updated in every case except a failed Jd, because the throw skips the assignment.
        /// ConnectClassic calls this with force true and the stored value before it opens the
        /// handle.
        /// </summary>
        public void SetTimeout(int seconds, bool force)
        {
            if (!this.aec && (force || (!force && this.IsConnected())))
            {
                base.y();
                RfcBase.ReturnCode rc = base.Jd(seconds * 1000);
                if (rc != RfcBase.ReturnCode.RFC_OK)
                {
                    throw this.BuildException(802, "Failed to set the timeout on the RFC system.");
                }
            }
            this.Timeout = seconds;
        }
        public int GetTimeout()
        {
            int seconds = this.Timeout;
            return seconds;
        }
        /// <summary>
        /// Only 0 and 1 are accepted; any other value throws 804 and leaves the mode unchanged.
        /// Mode 0 makes InvokeClassicFunction take the direct call and InvokeNetWeaverFunction the
        /// plain invoke, while mode 1 sends both through their transaction-id paths.
        /// </summary>
        public int SetTransactionMode(int mode)
        {
            int result;
            if (mode == 0 || mode == 1)
            {
                this.TransactionMode = mode;
                result = 0;
                return result;
            }
            throw new RfcException(804, "Invalid TransactionMode.");
        }
        public int GetTransactionMode()
        {
            int mode = this.TransactionMode;
            return mode;
        }
        /// <summary>
        /// An empty string passes the check. Any other id must be exactly 25 characters, the length
        /// CreateTransactionId produces, so a 24-character id throws 812 here. Both invoke paths
        /// later create a new id when TransactionId.v() is 0, and throw when v() is neither 0 nor
        /// 25. The value returned is whatever TransactionId.Ac returns.
        /// </summary>
        public int SetTransactionId(string transactionId)
        {
            int result;
            if (!transactionId.Equals("") && transactionId.Length != 25)
            {
                throw new RfcException(812, "Invalid transaction id, the length of transaction id must be " + 25 + ".");
            }
            result = this.TransactionId.Ac(transactionId);
            return result;
        }
        public bool GetIncludeColumnStrings() => this.IncludeColumnStrings;
        public void SetIncludeColumnStrings(bool include)
        {
            this.IncludeColumnStrings = include;
        }
        /// <summary>
        /// Looks up the table at CurrentTableIndex through Tables.y. CurrentTableIndex is -1 when
        /// no table is selected, so callers run CheckTableSelected first.
        /// </summary>
        protected internal AbapTable GetCurrentTable()
        {
            AbapTable table = (AbapTable)this.Tables.y(this.CurrentTableIndex);
            return table;
        }
        /// <summary>
        /// Applies CheckTableIndex's bounds rule to CurrentTableIndex, so the value -1 used for "no
        /// selection" always fails.
        /// </summary>
        protected internal bool CheckTableSelected(bool silent) => this.CheckTableIndex(this.CurrentTableIndex, silent);
        /// <summary>
        /// Valid indexes run from 0 to Tables.x() - 1; with three tables, both 3 and -1 fail. In
        /// silent mode the method returns false instead of throwing 432, which lets
        /// GetCurrentTableName and GetCurrentRowCount fall back to empty results.
        /// </summary>
        protected internal bool CheckTableIndex(int index, bool silent)
        {
            bool valid;
            if (index < 0 || index >= this.Tables.x())
            {
                if (!silent)
                {
                    throw new RfcException(432, "Invalid Table Index (out of bounds).");
                }
                valid = false;
            }
            else
            {
                valid = true;
            }
            return valid;
        }
        /// <summary>
        /// Counts every table in Tables: the TABLES-class tables counted by TableParamCount and
        /// also the tables linked to structure and table-type parameters after them.
        /// </summary>
        public int GetTableCount()
        {
            int count = this.Tables.x();
            return count;
        }
        /// <summary>
        /// Returns an empty string rather than throwing when no table is selected.
        /// </summary>
        public string GetCurrentTableName()
        {
            string name;
            if (this.CheckTableSelected(true))
            {
                name = this.GetCurrentTable().U();
            }
            else
            {
                name = "";
            }
            return name;
        }
        /// <summary>
        /// Rejects an index at or past GetTableCount with 432. FillParamValue, ReadParamValue and
        /// the handle writers pass indexes recorded when the table was appended, such as a
        /// parameter's asb.
        /// </summary>
        public AbapTable GetTable(int index)
        {
            AbapTable table;
            if (index >= this.GetTableCount())
            {
                throw new RfcException(432, "Invalid Table Index (out of bounds).");
            }
            table = (AbapTable)this.Tables.K(index);
            return table;
        }
        /// <summary>
        /// Delegates to AppendTables with flag false. LoadClassicFunctionInfo calls it with 0 right
        /// after reading the interface rows.
        /// </summary>
        public void ResizeTables(int count)
        {
            this.AppendTables(count, false);
        }
        /// <summary>
        /// When count is not above the current size, count is handed to Tables.O and no table is
        /// created. Otherwise the missing tables are appended, each given aeb, IntType and flag
        /// before insertion: with 2 tables and count 5, three new tables land at indexes 2, 3 and
        /// 4.
        /// </summary>
        protected internal void AppendTables(int count, bool flag)
        {
            if (count <= this.Tables.x())
            {
                this.Tables.O(count);
                return;
            }
            int missing = count - this.Tables.x();
            // The post-decrement in the test runs the body exactly `missing` times: 3, 2 and 1
            // pass and 0 stops.
            while (missing-- > 0)
            {
                AbapTable table = new AbapTable();
                table.GG(this.aeb);
                table.Gb(this.IntType);
                table.G(flag);
                this.Tables.M(table);
            }
        }
        /// <summary>
        /// CheckTableIndex is called in non-silent mode, so a bad index throws before
        /// CurrentTableIndex changes. The row cursor moves to row 0 when the new table has rows and
        /// to -1 when it is empty.
        /// </summary>
        public void SelectTable(int index)
        {
            this.CheckTableIndex(index, false);
            this.CurrentTableIndex = index;
            this.CurrentRow = ((this.GetCurrentRowCount() > 0) ? 0 : (-1));
        }
        /// <summary>
        /// Throws 432 when no table is selected. The row number is passed to the current table's Gs
        /// without a check here.
        /// </summary>
        public void SelectRow(int row)
        {
            this.CheckTableSelected(false);
            this.GetCurrentTable().Gs(row);
        }
        public void SetTableFlag(int flag)
        {
            this.CheckTableSelected(false);
            this.GetCurrentTable().L(flag);
        }
        /// <summary>
        /// -1 clears the row cursor without calling SelectRow, so it works even when no table is
        /// selected. Any other value is applied to the current table first and stored only
        /// afterwards, so a throw leaves CurrentRow unchanged.
        /// </summary>
        public void SetCurrentRow(int row)
        {
            if (row != -1)
            {
                this.SelectRow(row);
            }
            this.CurrentRow = row;
        }
        /// <summary>
        /// Returns 0 instead of throwing when no table is selected. SelectTable, ReadInternalTables
        /// and WriteOutputParams use the count to set CurrentRow to 0 or -1.
        /// </summary>
        public int GetCurrentRowCount()
        {
            int count;
            if (this.CheckTableSelected(true))
            {
                count = this.GetCurrentTable().d();
                return count;
            }
            count = 0;
            return count;
        }
        /// <summary>
        /// There are two sources. With a current row, SelectRow re-applies the cursor and the row's
        /// own q() collection is returned. With CurrentRow at -1, a new collection is built with
        /// one FieldMetadata per index below table.N(), taken from the table's U, W, q, y and j
        /// values at that index plus IntType and aeb. With neither a row nor a table, the result is
        /// an empty collection.
        /// </summary>
        public RowCollection GetFieldMetadata()
        {
            RowCollection fields;
            if (this.CurrentRow != -1)
            {
                this.SelectRow(this.CurrentRow);
                return this.GetCurrentTable().GH(this.CurrentRow).q();
            }
            fields = new RowCollection();
            if (this.CheckTableSelected(true))
            {
                AbapTable table = this.GetCurrentTable();
                for (int i = 0; i < table.N(); i++)
                {
                    fields.Add(new FieldMetadata(table.U(i), table.W(i), table.q(i), this.IntType, table.y(i), table.j(i), this.aeb));
                }
            }
            return fields;
        }
        /// <summary>
        /// Hands each raw row that ReadInternalTables copies out to OnLogData. This happens before
        /// any parsing and whatever the value of ParseTables.
        /// </summary>
        private void NotifyRowData(string tableName, byte[] data, int length)
        {
            this.OnLogData(tableName, data);
        }
        /// <summary>
        /// Empty virtual hook. An override receives every row byte array that ReadInternalTables
        /// copies out of a native table, together with the table name decoded from the descriptor.
        /// </summary>
        public virtual void OnLogData(string tableName, byte[] data)
        {
        }
        /// <summary>
        /// A zero handle reports false in both modes. In aec mode a non-zero handle counts as
        /// connected with no native check. On the classic path the handle is also passed to mA with
        /// a cleared error record, and any non-zero result reports false.
        /// </summary>
        public bool IsConnected()
        {
            if (this.aec)
            {
                if (this.ConnectionHandle == IntPtr.Zero)
                {
                    return false;
                }
            }
            else
            {
                if (this.ConnectionHandle == IntPtr.Zero)
                {
                    return false;
                }
                RfcNative.ErrorDetail error = default(RfcNative.ErrorDetail);
                error.K = null;
                error.x = null;
                error.U = default(RfcNative.ErrorCode);
                int connected;
                if (this.mA(this.ConnectionHandle, ref error) != 0)
                {
                    connected = 0;
                }
                else
                {
                    connected = 1;
                }
                return connected != 0;
            }
            return true;
        }
        /// <summary>
        /// DetectConnectionType must run first: it sets aec and aeb from the connection parameters,
        /// and both the branch below and every later call depend on them. Type 4 is rejected before
        /// any native call. Types other than 0, 1 and 2 leave aec and aeb as they were, so a type-3
        /// connection takes whichever path the earlier settings select.
        /// </summary>
        public virtual void Connect()
        {
            this.DetectConnectionType();
            int connectionType = this.ConnectionParams.L();
            if (connectionType == 4)
            {
                throw new RfcException(-1, "Invalid connection type. Java Connector is not supported in this edition.");
            }
            if (!this.aec)
            {
                this.ConnectClassic();
                return;
            }
            this.ConnectNetWeaver();
        }
        /// <summary>
        /// Returns at once when there is no handle, so a repeated call or a call before Connect
        /// does nothing. Otherwise base.y() runs before the handle is released in either mode. The
        /// handle is then zeroed, so IsConnected and the invoke paths see the closed state.
        /// </summary>
        public virtual void Disconnect()
        {
            RfcNative.NativeErrorInfo errorInfo;
            if (this.ConnectionHandle == IntPtr.Zero)
            {
                return;
            }
            base.y();
            if (this.aec)
            {
                this.M("Start disconnecting from server using NetWeaver SDK.");
                errorInfo = default(RfcNative.NativeErrorInfo);
                wR(this.ConnectionHandle, ref errorInfo);
                this.ConnectionHandle = IntPtr.Zero;
                this.M("Server disconnected using NetWeaver SDK.");
                return;
            }
            this.M("Start disconnecting from server using Classic RFC SDK.");
            Jw(this.ConnectionHandle);
            this.ConnectionHandle = IntPtr.Zero;
            this.M("Server disconnected using Classic RFC SDK.");
        }
        /// <summary>
        /// Works on the classic path only. The message is passed to mJ with the handle, which is
        /// then zeroed without going through Jw, so a later Disconnect returns at once. In aec mode
        /// r(815, ...) is called instead and the handle is left as it is.
        /// </summary>
        public virtual void Abort(string message)
        {
            if (!this.aec)
            {
                if (this.ConnectionHandle == IntPtr.Zero)
                {
                    return;
                }
                this.M("Start aborting from server using Classic RFC SDK.");
                mJ(this.ConnectionHandle, message);
                this.ConnectionHandle = IntPtr.Zero;
                this.M("Server aborted using Classic RFC SDK.");
                return;
            }
            this.r(815, "This function can only be used with the Classic RFC SDK.");
        }
        /// <summary>
        /// Dispatches on aec. Both variants throw 0x327 when no handle is open and rebuild
        /// ConnectionAttributes from scratch.
        /// </summary>
        public virtual int GetAttributes()
        {
            int result;
            if (this.aec)
            {
                result = this.GetNetWeaverAttributes();
                return result;
            }
            result = this.GetClassicAttributes();
            return result;
        }
        /// <summary>
        /// Disconnects, then restores every default that ResetState covers, including a 60-second
        /// Timeout and ParseTables set to true.
        /// </summary>
        public virtual int Reset()
        {
            int result = this.ResetState(true);
            return result;
        }
        /// <summary>
        /// Disconnect runs first so the handle is released before anything else is cleared; then
        /// the collections are emptied, selection is set to -1, and descriptor memory and internal
        /// tables are freed. IntType, NonUnicodeMode, IncludeColumnStrings, TransactionMode, aec
        /// and aeb are not touched here, so they survive Reset. The constructor sets
        /// TransactionMode and NonUnicodeMode itself.
        /// </summary>
        private int ResetState(bool disconnect)
        {
            if (disconnect)
            {
                this.Disconnect();
            }
            this.ConnectionParams.mb();
            this.ConnectionAttributes.L();
            this.Tables.Clear();
            this.ExportParameters.Clear();
            this.ImportParameters.Clear();
            this.CurrentTableIndex = -1;
            this.CurrentRow = -1;
            this.TransactionId.U();
            this.FreeDescriptors(ref this.ImportDescriptors);
            this.FreeDescriptors(ref this.ExportDescriptors);
            this.FreeInternalTables();
            this.ParseTables = true;
            this.Timeout = 60;
            this.TableParamCount = 0;
            int result = 0;
            return result;
        }
        /// <summary>
        /// Overrides the base member with an empty body. Native memory is released through
        /// Disconnect, the Free methods and the finalizer instead.
        /// </summary>
        public override void ReleaseResources()
        {
        }
        /// <summary>
        /// Appends to the collection, so the order of calls sets the order in which
        /// BuildImportDescriptors fills slots. LoadClassicFunctionInfo relies on this for its
        /// FUNCNAME and NONE_UNICODE_LENGTH request entries.
        /// </summary>
        protected internal void AddImportParam(string name, string value, int type)
        {
            this.ImportParameters.M(new ParamInfo(name, value, type));
        }
        /// <summary>
        /// The new entry's index is ImportParameters.x() - 1. The interface loaders record that
        /// index to link structure and table-type parameters to their tables; AddExportTableParam
        /// below works the same way for ExportParameters.
        /// </summary>
        protected internal void AddImportTableParam(string name, string value, string tableName, int type, int decimals, int length, string text)
        {
            this.ImportParameters.M(new ParamInfo(name, value, tableName, type, decimals, length, text));
        }
        protected internal void AddExportTableParam(string name, string value, string tableName, int type, int decimals, int length, string text)
        {
            this.ExportParameters.M(new ParamInfo(name, value, tableName, type, decimals, length, text));
        }
        /// <summary>
        /// In aec mode without includeTableTypes, the interface comes from a function-description
        /// handle, which is also kept as the FunctionDescHandle that InvokeNetWeaverFunction
        /// requires. Every other case, including aec mode with includeTableTypes, runs the classic
        /// lookup through RFC_GET_FUNCTION_INTERFACE with keepDirection true. Either way
        /// ImportParameters, ExportParameters and Tables are rebuilt, so values set before this
        /// call are lost.
        /// </summary>
        public void PrepareFunction(string functionName, bool includeTableTypes, bool reconnectOnFailure)
        {
            if (this.aec && !includeTableTypes)
            {
                this.LoadNetWeaverFunctionDescription(functionName);
                return;
            }
            this.LoadClassicFunctionInfo(functionName, true, includeTableTypes, reconnectOnFailure);
        }
        /// <summary>
        /// directCall and reconnectOnFailure only reach the classic path. The aec path ignores
        /// both, and after a failed call it always disconnects and connects again.
        /// </summary>
        public virtual int CallFunction(string functionName, bool directCall, bool reconnectOnFailure)
        {
            int result;
            if (this.aec)
            {
                result = this.InvokeNetWeaverFunction(functionName);
                return result;
            }
            result = this.InvokeClassicFunction(functionName, directCall, reconnectOnFailure);
            return result;
        }
        /// <summary>
        /// Each recognised name is matched through item.x. When item.S() is true, the current value
        /// is returned as text; otherwise the item's value is stored and an empty string is
        /// returned. A name that matches none of the checks below is passed to the base
        /// implementation.
        /// </summary>
        protected internal override string SetConfigParameter(ConfigItem item)
        {
            if (item.x("ParseTables"))
            {
                string value;
                if (item.S())
                {
                    if (!this.ParseTables)
                    {
                        value = "False";
                    }
                    else
                    {
                        value = "True";
                    }
                    return value;
                }
                // ParseTables decides whether ReadInternalTables appends each returned row to its
                // table or only hands it to OnLogData.
                this.ParseTables = item.M();
                value = "";
                return value;
            }
            // Only 0 and 1 can be stored; any other value throws 816. The field starts at -1, and
            // ConnectClassic probes the server with TREX_GET_ENDIAN whenever the value is neither
            // 0 nor 1, so setting it here before Connect skips that probe.
            if (item.x("IntType"))
            {
                string value;
                int intType;
                if (item.S())
                {
                    value = this.IntType + "";
                    return value;
                }
                intType = item.N();
                if (intType != 0 && intType != 1)
                {
                    throw new RfcException(816, "Invalid int type value.");
                }
                this.IntType = intType;
                value = "";
                return value;
            }
            // This name and the ones up to SncLibPath read and write ConnectionParams.
            // ConnectNetWeaver sends the same values by name: MessageServer as mshost, SystemID as
            // r3name, Group as group, SncName as snc_myname, SncPartnerName as snc_partnername and
            // SncLibPath as snc_lib.
            if (item.x("MessageServer"))
            {
                string value;
                if (item.S())
                {
                    value = this.ConnectionParams.t();
                }
                else
                {
                    this.ConnectionParams.a(item.y());
                    value = "";
                }
                return value;
            }
            if (item.x("SystemID"))
            {
                string value;
                if (item.S())
                {
                    value = this.ConnectionParams.mP();
                }
                else
                {
                    this.ConnectionParams.z(item.y());
                    value = "";
                }
                return value;
            }
            if (item.x("Group"))
            {
                string value;
                if (item.S())
                {
                    value = this.ConnectionParams.mw();
                }
                else
                {
                    this.ConnectionParams.v(item.y());
                    value = "";
                }
                return value;
            }
            if (item.x("SncName"))
            {
                string value;
                if (item.S())
                {
                    value = this.ConnectionParams.mR();
                }
                else
                {
                    this.ConnectionParams.OM(item.y());
                    value = "";
                }
                return value;
            }
            // Read back as the number from mE() turned into text. ConnectNetWeaver only adds an
            // snc_qop entry when this value is not -1.
            if (item.x("SncQop"))
            {
                string value;
                if (item.S())
                {
                    value = this.ConnectionParams.mE() + "";
                }
                else
                {
                    this.ConnectionParams.OO(item.N());
                    value = "";
                }
                return value;
            }
            // The boolean read through mv() decides whether ConnectNetWeaver sends the four SNC
            // entries at all.
            if (item.x("SncMode"))
            {
                string value;
                if (item.S())
                {
                    value = this.ConnectionParams.mv() + "";
                }
                else
                {
                    this.ConnectionParams.OT(item.M());
                    value = "";
                }
                return value;
            }
            // Unlike the other connection getters, this one turns a null partner name into an
            // empty string.
            if (item.x("SncPartnerName"))
            {
                string value;
                if (item.S())
                {
                    value = ((this.ConnectionParams.mS() == null) ? "" : this.ConnectionParams.mS());
                }
                else
                {
                    this.ConnectionParams.Os(item.y());
                    value = "";
                }
                return value;
            }
            if (item.x("SncLibPath"))
            {
                string value;
                if (item.S())
                {
                    value = this.ConnectionParams.mF();
                }
                else
                {
                    this.ConnectionParams.Oj(item.y());
                    value = "";
                }
                return value;
            }
            // Read-only: a set request returns an empty string and changes nothing. The index
            // comes from item.I(). An index greater than ImportParameters.x() yields an empty
            // string; any other index is looked up through ImportParameters.y, and that entry's
            // v() text is returned.
            if (item.x("RequestParamText"))
            {
                string value;
                int index = item.I();
                if (item.S())
                {
                    if (index > this.ImportParameters.x())
                    {
                        value = "";
                        return value;
                    }
                    ParamInfo param = (ParamInfo)this.ImportParameters.y(index);
                    value = param.v();
                    return value;
                }
                else
                {
                    value = "";
                }
                return value;
            }
            // Same read-only lookup as RequestParamText, but over ExportParameters.
            if (item.x("ResponseParamText"))
            {
                string value;
                int index = item.I();
                if (item.S())
                {
                    if (index > this.ExportParameters.x())
                    {
                        value = "";
                        return value;
                    }
                    ParamInfo param = (ParamInfo)this.ExportParameters.y(index);
                    value = param.v();
                    return value;
                }
                else
                {
                    value = "";
                }
                return value;
            }
            // When NonUnicodeMode is set, AddParamRow takes the table layout from
            // RFC_GET_STRUCTURE_DEFINITION inside CheckTableStructureIsLineType and does not call
            // RetrieveTableStructure.
            if (item.x("NonUnicodeMode"))
            {
                string value;
                if (item.S())
                {
                    value = this.NonUnicodeMode + "";
                    return value;
                }
                this.NonUnicodeMode = item.M();
                value = "";
                return value;
            }
            if (item.x("IncludeColumnStr"))
            {
                string value;
                if (item.S())
                {
                    value = this.GetIncludeColumnStrings() + "";
                    return value;
                }
                this.SetIncludeColumnStrings(item.M());
                value = "";
                return value;
            }
            // Read-only, like the parameter-text names. An index outside 0 to count - 1 of
            // GetFieldMetadata, and every set request, returns an empty string. A valid get
            // returns the K() text of the field at that index, for the current row or the selected
            // table.
            if (item.x("ColumnStr"))
            {
                int index = item.I();
                string value;
                if (index < 0 || index >= this.GetFieldMetadata().x())
                {
                    value = "";
                    return value;
                }
                FieldMetadata field = (FieldMetadata)this.GetFieldMetadata().y(index);
                if (item.S())
                {
                    value = field.K();
                    return value;
                }
                value = "";
                return value;
            }
            return base.SetConfigParameter(item);
        }
        /// <summary>
        /// Maps the connection type from ConnectionParams.L() onto the two mode flags: 1 clears
        /// both, 2 sets only aeb, and 0 sets only aec. aec picks the native path. aeb is passed to
        /// every NativeMarshal call; it also selects the doubled column widths in
        /// LoadClassicFunctionInfo and the server check in ConnectClassic. Any other type, such as
        /// 3 or 4, leaves both flags unchanged.
        /// </summary>
        protected internal void DetectConnectionType()
        {
            int connectionType = this.ConnectionParams.L();
            if (connectionType == 1)
            {
                this.aec = false;
                this.aeb = false;
                return;
            }
            if (connectionType == 2)
            {
                this.aec = false;
                this.aeb = true;
                return;
            }
            if (connectionType == 0)
            {
                this.aec = true;
                this.aeb = false;
            }
        }
        /// <summary>
        /// Requires an open handle; without one it throws 807 before anything is allocated. A
        /// 25-character buffer is filled by wm on the classic path or by Su in aec mode, and then
        /// stored into TransactionId with length 25, the length SetTransactionId and both invoke
        /// paths demand. The aec branch fails when either the return code or errorInfo.m is not
        /// RFC_OK.
        /// </summary>
        protected internal int CreateTransactionId()
        {
            if (this.ConnectionHandle == IntPtr.Zero)
            {
                throw new RfcException(807, "Not connected to SAP system.");
            }
            char[] transactionId = new char[25];
            if (!this.aec)
            {
                this.M("Start create transaction id using Classic RFC SDK.");
                RfcBase.ReturnCode rc = wm(this.ConnectionHandle, ref transactionId);
                if (rc != RfcBase.ReturnCode.RFC_OK)
                {
                    throw this.BuildException(802, "Error in creating transaction id.");
                }
                this.M("Transaction id created using Classic RFC SDK.");
            }
            else
            {
                this.M("Start create transaction id using NetWeaver SDK.");
                RfcNative.NativeErrorInfo errorInfo = default(RfcNative.NativeErrorInfo);
                RfcBase.ReturnCodeEx rcEx = Su(this.ConnectionHandle, transactionId, ref errorInfo);
                if (rcEx != RfcBase.ReturnCodeEx.RFC_OK || errorInfo.m != RfcBase.ReturnCodeEx.RFC_OK)
                {
                    throw this.CreateErrorWithInfo(802, "Error in creating transaction id.", ref errorInfo);
                }
                this.M("Transaction id created using NetWeaver SDK.");
            }
            this.TransactionId.q(new string(transactionId), 25);
            int result = 0;
            return result;
        }
        /// <summary>
        /// Turns a one-character type code into the numeric type that the parameter switches in
        /// this class use. ParseFieldInfo treats -1 as "no match".
        /// </summary>
        internal int GetParamTypeCode(char code)
        {
            int type = AbapTable.b(code);
            return type;
        }
        /// <summary>
        /// Asks the server for a function's interface over this connection's own call path, then
        /// rebuilds ImportParameters, ExportParameters and Tables from the returned PARAMS rows.
        /// With keepDirection true, PARAMCLASS 'E' rows become export parameters and 'I' rows
        /// import parameters; false swaps the two. includeTableTypes also links a table to every
        /// type-5 parameter, not only to type-0x11 ones. The resulting Tables list holds the
        /// TABLES-class tables first, counted by TableParamCount, followed by the linked tables.
        /// </summary>
        protected internal void LoadClassicFunctionInfo(string functionName, bool keepDirection, bool includeTableTypes, bool reconnectOnFailure)
        {
            int index = 0;
            this.M("Start get function info using Classic RFC SDK.");
            this.ExportParameters.Clear();
            this.ImportParameters.Clear();
            this.Tables.Clear();
            // These two entries are the request's import parameters; FUNCNAME carries the name of
            // the function being described.
            this.AddImportParam("FUNCNAME", functionName, 0);
            this.AddImportParam("NONE_UNICODE_LENGTH", "X", 0);
            // PARAMS gets an explicit column layout instead of going through AddParamRow. In the
            // narrow layout each column starts where the one before it ends: PARAMETER at 1 for 30
            // bytes puts TABNAME at 31, FIELDNAME at 61 and EXID at 91, and so on up to PARAMTEXT
            // at 0x81.
            AbapTable paramsTable = new AbapTable();
            paramsTable.G(false);
            paramsTable.GG(this.aeb);
            paramsTable.Gb(this.IntType);
            paramsTable.N("PARAMS");
            if (!this.aeb)
            {
                paramsTable.H(0xD4);
                paramsTable.y("PARAMCLASS", 0, 1, 'C');
                paramsTable.y("PARAMETER", 1, 30, 'C');
                paramsTable.y("TABNAME", 31, 30, 'C');
                paramsTable.y("FIELDNAME", 61, 30, 'C');
                paramsTable.y("EXID", 91, 1, 'C');
                paramsTable.y("POSITION", 92, 4, 'I');
                paramsTable.y("OFFSET", 0x60, 4, 'I');
                paramsTable.y("INTLENGTH", 0x64, 4, 'I');
                paramsTable.y("DECIMALS", 0x68, 4, 'I');
                paramsTable.y("DEFAULT", 0x6C, 0x15, 'C');
                paramsTable.y("PARAMTEXT", 0x81, 0x4F, 'C');
            }
            else
            {
                // With aeb set, every character column doubles in width (1 to 2, 30 to 60, 0x15 to
                // 42, 0x4F to 0x9E), while the four-byte 'I' columns keep their size. Every later
                // offset shifts as a result: FIELDNAME moves from 61 to 122, and DEFAULT from 0x6C
                // to 200.
                paramsTable.H(0x194);
                paramsTable.y("PARAMCLASS", 0, 2, 'C');
                paramsTable.y("PARAMETER", 2, 60, 'C');
                paramsTable.y("TABNAME", 62, 60, 'C');
                paramsTable.y("FIELDNAME", 122, 60, 'C');
                paramsTable.y("EXID", 182, 2, 'C');
                paramsTable.y("POSITION", 184, 4, 'I');
                paramsTable.y("OFFSET", 0xBC, 4, 'I');
                paramsTable.y("INTLENGTH", 0xC0, 4, 'I');
                paramsTable.y("DECIMALS", 0xC4, 4, 'I');
                paramsTable.y("DEFAULT", 200, 42, 'C');
                paramsTable.y("PARAMTEXT", 0xF2, 0x9E, 'C');
            }
            // Setting TableParamCount to 1 makes BuildInternalTables send PARAMS and
            // ReadInternalTables read it back. Selecting table 0 puts the cursor on it for the
            // call.
            this.TableParamCount = 1;
            this.Tables.M(paramsTable);
            this.SelectTable(0);
            try
            {
                // directCall true keeps this lookup on the non-transactional branch of
                // InvokeClassicFunction even when TransactionMode is 1.
                this.CallFunction("RFC_GET_FUNCTION_INTERFACE", true, reconnectOnFailure);
            }
            catch (RfcException ex)
            {
                // The new exception keeps the original code from ex.W(); its text adds the
                // function name and the original ex.b() text.
                throw new RfcException(ex.W(), "Error retrieving function interface: " + functionName + ". (" + ex.b() + ").");
            }
            // When ParseTables is true, ReadInternalTables has just refilled table 0 with the
            // returned interface rows; with ParseTables false, table 0 holds none of them and the
            // scan below finds no rows.
            AbapTable resultTable = (AbapTable)this.Tables.K(0);
            if (resultTable == null)
            {
                throw new RfcException(0x1fc, "Error retrieving function interface.");
            }
            // The request's FUNCNAME and NONE_UNICODE_LENGTH entries are dropped before the
            // interface is rebuilt in the same collections.
            this.ExportParameters.Clear();
            this.ImportParameters.Clear();
            // TABLES-class parameters are only collected during the scan. Their tables are created
            // after it, so they take indexes 0 to n - 1, ahead of every linked table.
            RowCollection tableNames = new RowCollection();
            RowCollection tableTypes = new RowCollection();
            IndexList importTableIndexes = new IndexList();
            IndexList exportTableIndexes = new IndexList();
            for (index = 0; index < resultTable.d(); index++)
            {
                TableRow row = resultTable.GH(index);
                if (row == null)
                {
                    throw new RfcException(0x1fc, "Error extracting rows from table.");
                }
                char paramClass = row.e("PARAMCLASS")[0];
                if (paramClass == 'X')
                {
                    break;
                }
                int type = this.GetParamTypeCode(row.e("EXID")[0]);
                string name = row.e("PARAMETER").Trim();
                string tableName = row.e("TABNAME").Trim();
                int decimals = this.L(row.e("DECIMALS"));
                int length = this.L(row.e("INTLENGTH"));
                string text = row.e("PARAMTEXT").Trim();
                switch (paramClass)
                {
                    case 'E':
                        {
                            if (keepDirection)
                            {
                                this.AddExportTableParam(name, "", tableName, type, decimals, length, text);
                                // The index recorded is the entry just appended,
                                // ExportParameters.x() - 1, so the loops after the scan can find
                                // the parameter again.
                                if ((type == 0x11) || ((type == 5) && includeTableTypes))
                                {
                                    exportTableIndexes.q(this.ExportParameters.x() - 1);
                                }
                                break;
                            }
                            this.AddImportTableParam(name, "", tableName, type, decimals, length, text);
                            if ((type == 0x11) || ((type == 5) && includeTableTypes))
                            {
                                importTableIndexes.q(this.ImportParameters.x() - 1);
                            }
                            break;
                        }
                    case 'I':
                        {
                            if (keepDirection)
                            {
                                this.AddImportTableParam(name, "", tableName, type, decimals, length, text);
                                if ((type == 0x11) || ((type == 5) && includeTableTypes))
                                {
                                    importTableIndexes.q(this.ImportParameters.x() - 1);
                                }
                                break;
                            }
                            this.AddExportTableParam(name, "", tableName, type, decimals, length, text);
                            if ((type == 0x11) || ((type == 5) && includeTableTypes))
                            {
                                exportTableIndexes.q(this.ExportParameters.x() - 1);
                            }
                            break;
                        }
                    // TABNAME gives the structure name that AddParamRow uses to look up the
                    // table's layout.
                    case 'T':
                        {
                            tableNames.M(name);
                            tableTypes.M(tableName);
                            break;
                        }
                }
            }
            // 0 is never above the current count, so this reaches Tables.O(0) and creates no
            // tables. AddParamRow then appends each TABLES-class table in the order collected.
            this.ResizeTables(0);
            for (index = 0; index < tableNames.x(); index++)
            {
                this.AddParamRow((string)tableNames.K(index), (string)tableTypes.K(index), -1);
            }
            // Each recorded export of type 0x11 or 5 gets its own table, appended after the
            // TABLES-class ones. Type-0x11 tables also receive L(1). The new table index is kept
            // in the parameter's asb, which FillParamValue and ReadParamValue read.
            for (index = 0; index < exportTableIndexes.S(); index++)
            {
                ParamInfo param = (ParamInfo)this.ExportParameters.K(exportTableIndexes.W(index));
                if ((param.L() == 0x11) || (param.L() == 5))
                {
                    this.AddParamRow(param.U(), param.N(), -1);
                    int tableIndex = this.Tables.x() - 1;
                    AbapTable table = (AbapTable)this.Tables.K(tableIndex);
                    if (param.L() == 0x11)
                    {
                        table.L(1);
                    }
                    param.asb = tableIndex;
                }
            }
            // Links the recorded imports the same way. Exports are linked first, so their tables
            // sit at lower indexes than the imports' tables.
            for (index = 0; index < importTableIndexes.S(); index++)
            {
                ParamInfo param = (ParamInfo)this.ImportParameters.K(importTableIndexes.W(index));
                if ((param.L() == 0x11) || (param.L() == 5))
                {
                    this.AddParamRow(param.U(), param.N(), -1);
                    int tableIndex = this.Tables.x() - 1;
                    AbapTable table = (AbapTable)this.Tables.K(tableIndex);
                    if (param.L() == 0x11)
                    {
                        table.L(1);
                    }
                    param.asb = tableIndex;
                }
            }
            // Only the TABLES-class tables are counted, so BuildInternalTables and
            // ReadInternalTables skip the linked tables. FillParamValue sends those tables'
            // contents inside the parameter value instead.
            this.TableParamCount = tableNames.x();
            if (this.GetTableCount() == 0)
            {
                this.CurrentTableIndex = -1;
            }
            else
            {
                this.CurrentTableIndex = 0;
            }
            this.M("Get function info done using Classic RFC SDK.");
        }
        /// <summary>
        /// Sets up a table named tableName whose layout comes from the server's description of
        /// structureName. With index -1 a new table is created and appended; any other index reuses
        /// Tables[index], which first requires a selected table or CheckTableSelected throws 432.
        /// CheckTableStructureIsLineType always runs first. Unless NonUnicodeMode is set,
        /// RetrieveTableStructure then loads the columns; in NonUnicodeMode the columns were
        /// already added by CheckTableStructureIsLineType. Always returns 0.
        /// </summary>
        protected internal virtual int AddParamRow(string tableName, string structureName, int index)
        {
            if (index != -1)
            {
                this.CheckTableSelected(false);
            }
            AbapTable table = null;
            if (index == -1)
            {
                table = new AbapTable();
            }
            else
            {
                table = (AbapTable)this.Tables.K(index);
            }
            table.G(false);
            table.GG(this.aeb);
            table.Gb(this.IntType);
            table.N(tableName);
            table.M(structureName);
            // The structure name is copied into a buffer because CheckTableStructureIsLineType can
            // replace it with the name of a line type before the layout lookup.
            TextBuffer structure = new TextBuffer();
            structure.Ac(structureName);
            this.CheckTableStructureIsLineType(structureName, structure, table);
            if (!this.NonUnicodeMode)
            {
                try
                {
                    this.RetrieveTableStructure(structure.I(), table);
                }
                catch (RfcException ex)
                {
                    // Code 0x322 is what RetrieveTableStructure throws when the
                    // RFC_GET_UNICODE_STRUCTURE call itself fails, so only that case retries
                    // through DDIF_FIELDINFO_GET. An exception with any other code ends the
                    // attempt without being rethrown.
                    if (ex.W() == 0x322)
                    {
                        this.RetrieveTableStructureEx(structure.I(), table);
                    }
                }
            }
            if (index == -1)
            {
                this.Tables.M(table);
            }
            int result = 0;
            return result;
        }
        /// <summary>
        /// Walks all 257 entries rather than stopping at a terminator. It frees the CoTaskMem
        /// pointers e, alh and ali wherever they are set and zeroes every field. Because every e
        /// ends up zero, the next Build method's list is terminated right after the last slot it
        /// fills.
        /// </summary>
        protected internal void FreeDescriptors(ref RfcNative.ParamDescriptor[] descriptors)
        {
            for (int i = 0; i < descriptors.Length; i++)
            {
                if (descriptors[i].e != IntPtr.Zero)
                {
                    RfcConnection.FreeMemory(descriptors[i].e);
                }
                if (descriptors[i].alh != IntPtr.Zero)
                {
                    RfcConnection.FreeMemory(descriptors[i].alh);
                }
                if (descriptors[i].ali != IntPtr.Zero)
                {
                    RfcConnection.FreeMemory(descriptors[i].ali);
                }
                descriptors[i].e = IntPtr.Zero;
                descriptors[i].alg = 0;
                descriptors[i].alh = IntPtr.Zero;
                descriptors[i].ali = IntPtr.Zero;
                descriptors[i].O = 0;
                descriptors[i].q = 0u;
            }
        }
        /// <summary>
        /// Throws 804 once there are 256 or more parameters, which keeps at least one entry of the
        /// 257-entry array zero as the terminator. Parameters with an empty name are skipped
        /// without using a slot, so the slots stay packed: for parameters A, "" and B, A goes to
        /// slot 0 and B to slot 1. Values are marshalled in input mode (output false).
        /// </summary>
        protected internal void BuildImportDescriptors()
        {
            if (this.ImportParameters.x() >= 256)
            {
                throw new RfcException(804, "Maximum number of allowable parameters exceeded.");
            }
            this.FreeDescriptors(ref this.ImportDescriptors);
            int slot = 0;
            for (int i = 0; i < this.ImportParameters.x(); i++)
            {
                ParamInfo param = (ParamInfo)this.ImportParameters.K(i);
                if (param.U().Length == 0)
                {
                    continue;
                }
                this.FillParamValue(param, ref this.ImportDescriptors[slot++], false, this.aeb);
            }
        }
        /// <summary>
        /// Packs slots the same way as BuildImportDescriptors, but in output mode, so
        /// FillParamValue only sizes and allocates buffers for the call to fill.
        /// </summary>
        protected internal void BuildExportDescriptors()
        {
            if (this.ExportParameters.x() >= 256)
            {
                throw new RfcException(804, "Maximum number of allowable parameters exceeded.");
            }
            this.FreeDescriptors(ref this.ExportDescriptors);
            int slot = 0;
            for (int i = 0; i < this.ExportParameters.x(); i++)
            {
                ParamInfo param = (ParamInfo)this.ExportParameters.K(i);
                if (param.U().Length == 0)
                {
                    continue;
                }
                this.FillParamValue(param, ref this.ExportDescriptors[slot++], true, this.aeb);
            }
        }
        /// <summary>
        /// Creates one native table for each table parameter, copies every row into it, and records
        /// it in TableDescriptors. Only the first TableParamCount tables take part, and null or
        /// unnamed ones are skipped without using a slot. Each entry written also zeroes the next
        /// slot's name pointer, so with three tables the list ends at slot 3. The check on
        /// Tables.x() keeps slot + 1 inside the 257-entry array.
        /// </summary>
        protected internal void BuildInternalTables()
        {
            if (this.Tables.x() >= 256)
            {
                throw new RfcException(804, "Maximum number of tables exceeded (" + 0x100 + ").");
            }
            // Handles left from an earlier build are released first, so rows from a previous call
            // are not sent again.
            this.FreeInternalTables();
            uint slot = 0;
            for (int i = 0; i < this.TableParamCount; i++)
            {
                int rowLength;
                AbapTable table = (AbapTable)this.Tables.K(i);
                if (table == null)
                {
                    continue;
                }
                if (table.U().Length == 0)
                {
                    continue;
                }
                rowLength = table.I();
                // SA gets the table name, rowLength from table.I() and the row count d(); a zero
                // handle throws 0x329.
                IntPtr tableHandle = SA(table.U(), (uint)rowLength, (uint)table.d());
                if (tableHandle == IntPtr.Zero)
                {
                    throw this.BuildException(0x329, "Unable to create internal table");
                }
                for (int row = 0; row < table.d(); row++)
                {
                    // Each row that table.U(row, this) produces must be exactly rowLength bytes. A
                    // mismatch throws 0x1fc before anything is inserted for that row.
                    byte[] rowData = table.U(row, this);
                    if (rowData.Length != rowLength)
                    {
                        throw new RfcException(0x1fc, "Error creating row when loading internal tables.");
                    }
                    // The row is copied into a temporary CoTaskMem block, which is freed as soon
                    // as SM returns.
                    IntPtr buffer = Marshal.AllocCoTaskMem(rowData.Length);
                    Marshal.Copy(rowData, 0, buffer, rowData.Length);
                    Jb(tableHandle);
                    // Rows go to 1-based positions: managed row 0 becomes position 1.
                    int rc = SM(tableHandle, (uint)(row + 1), buffer);
                    Marshal.FreeCoTaskMem(buffer);
                    buffer = IntPtr.Zero;
                    if (rc != 0)
                    {
                        throw this.BuildException(0x329, "Unable to add lines to internal table");
                    }
                }
                // The name pointer comes from NativeMarshal.M and is released later by
                // FreeInternalTables through FreeMemory.
                this.TableDescriptors[slot].r = NativeMarshal.M(table.U(), this.aeb);
                this.TableDescriptors[slot].i = (uint)table.U().Length;
                this.TableDescriptors[slot].W = 0u;
                this.TableDescriptors[slot].t = (uint)rowLength;
                this.TableDescriptors[slot].p = tableHandle;
                this.TableDescriptors[slot].alj = default(RfcNative.ByteFlag);
                this.TableDescriptors[slot].o = 0;
                this.TableDescriptors[slot + 1].r = IntPtr.Zero;
                slot += 1u;
            }
        }
        /// <summary>
        /// Stops at the first entry with a zero name pointer, the terminator that
        /// BuildInternalTables and the structure lookups write. For each entry, the table handle is
        /// passed to JP. An RfcException from JP is wrapped by BuildException and passed to G
        /// instead of being thrown. The finally block clears the entry either way, so the next
        /// build starts from an empty list.
        /// </summary>
        protected internal void FreeInternalTables()
        {
            for (int i = 0; i < 256; i++)
            {
                if (this.TableDescriptors[i].r == IntPtr.Zero)
                {
                    break;
                }
                try
                {
                    JP(this.TableDescriptors[i].p);
                }
                catch (RfcException)
                {
                    this.G(this.BuildException(0x329, "Error deleting internal table handle at index " + i));
                }
                finally
                {
                    this.TableDescriptors[i].p = IntPtr.Zero;
                    if (this.TableDescriptors[i].r != IntPtr.Zero)
                    {
                        RfcConnection.FreeMemory(this.TableDescriptors[i].r);
                    }
                    this.TableDescriptors[i].r = IntPtr.Zero;
                    this.TableDescriptors[i].i = 0u;
                    this.TableDescriptors[i].t = 0u;
                    this.TableDescriptors[i].W = 0u;
                    this.TableDescriptors[i].o = 0;
                    this.TableDescriptors[i].alj = default(RfcNative.ByteFlag);
                    this.TableDescriptors[i].t = 0u;
                }
            }
        }
        /// <summary>
        /// Reads result rows back from the native tables after a classic call. The name in
        /// descriptor i must match Tables[i], or 0x1fc is thrown. Each table gets L(0) before
        /// reading; rows are then fetched from position 1 upward until wP returns zero. Every row
        /// goes to OnLogData, and also into the table through y when ParseTables is set. Finally
        /// the selection moves to table 0 (row 0 if it has rows) and the native tables are freed.
        /// </summary>
        protected internal void ReadInternalTables()
        {
            this.l(1);
            for (int i = 0; i < this.TableParamCount; i++)
            {
                AbapTable table;
                string tableName;
                int rowLength;
                uint row;
                // The loop ends at the list terminator or at the first index without a table,
                // whichever comes first.
                if (this.TableDescriptors[i].r == IntPtr.Zero)
                {
                    break;
                }
                table = (AbapTable)this.Tables.K(i);
                if (table == null)
                {
                    break;
                }
                tableName = NativeMarshal.V(this.TableDescriptors[i].r, (int)this.TableDescriptors[i].i, this.aeb);
                rowLength = (int)this.TableDescriptors[i].t;
                if (!table.U().Equals(tableName))
                {
                    throw new RfcException(0x1fc, "Internal table mapping error.");
                }
                table.L(0);
                row = 1u;
                while (true)
                {
                    IntPtr rowPointer = wP(this.TableDescriptors[i].p, row);
                    if (rowPointer == IntPtr.Zero)
                    {
                        break;
                    }
                    // Each row is copied at the width recorded in the descriptor, not at a width
                    // worked out again from the table.
                    byte[] rowData = new byte[rowLength];
                    Marshal.Copy(rowPointer, rowData, 0, rowData.Length);
                    this.NotifyRowData(tableName, rowData, rowLength);
                    if (this.ParseTables)
                    {
                        table.y(rowData, this);
                    }
                    row++;
                }
            }
            if (this.GetTableCount() == 0)
            {
                this.CurrentTableIndex = -1;
                this.CurrentRow = -1;
            }
            else
            {
                this.CurrentTableIndex = 0;
                this.CurrentRow = ((this.GetCurrentRowCount() > 0) ? 0 : (-1));
            }
            // The native tables are released only after every row has been copied into managed
            // arrays.
            this.FreeInternalTables();
        }
        /// <summary>
        /// Fills a fresh error record through JU and formats it with CreateError. Callers build the
        /// exception right after a failed native call, as InvokeClassicFunction does before it
        /// frees any descriptors.
        /// </summary>
        protected internal RfcException BuildException(int code, string message)
        {
            RfcNative.ErrorDetail error = default(RfcNative.ErrorDetail);
            error.U = default(RfcNative.ErrorCode);
            error.K = null;
            error.x = null;
            int rc = JU(ref error);
            RfcException exception = this.CreateError(code, message, ref error);
            return exception;
        }
        /// <summary>
        /// Walks ExportParameters in order and the descriptors from slot 0, and stops at the first
        /// descriptor without a name pointer. ReadParamValue frees each descriptor's name and value
        /// and zeroes both pointers, so a second pass would stop at slot 0.
        /// </summary>
        protected internal void ApplyExportDescriptors()
        {
            int slot = 0;
            for (int i = 0; i < this.ExportParameters.x(); i++)
            {
                if (this.ExportDescriptors[slot].e == IntPtr.Zero)
                {
                    break;
                }
                ParamInfo param = (ParamInfo)this.ExportParameters.K(i);
                this.ReadParamValue(param, ref this.ExportDescriptors[slot++], this.aeb);
            }
        }
        /// <summary>
        /// Writes nothing unless aee is set. Direction 0 is logged as Send and any other value as
        /// Receive. Callers log 0 before the native call and 1 after it, so the same descriptors
        /// are shown on both sides of the call.
        /// </summary>
        protected internal void LogCallEvent(string eventName, string functionName, int direction)
        {
            if (!this.aee)
            {
                return;
            }
            this.LogImportParams(eventName, functionName, direction);
            this.LogExportParams(eventName, functionName, direction);
            this.LogTableParams(eventName, functionName, direction);
        }
        /// <summary>
        /// Stops at the first zero name pointer, so only the slots filled by the last build are
        /// logged.
        /// </summary>
        protected internal void LogImportParams(string eventName, string functionName, int direction)
        {
            for (int i = 0; i < this.ImportDescriptors.Length; i++)
            {
                RfcNative.ParamDescriptor descriptor = this.ImportDescriptors[i];
                if (descriptor.e == IntPtr.Zero)
                {
                    break;
                }
                this.LogParam(eventName, functionName, direction, true, ref descriptor);
            }
        }
        protected internal void LogExportParams(string eventName, string functionName, int direction)
        {
            for (int i = 0; i < this.ExportDescriptors.Length; i++)
            {
                RfcNative.ParamDescriptor descriptor = this.ExportDescriptors[i];
                if (descriptor.e == IntPtr.Zero)
                {
                    break;
                }
                this.LogParam(eventName, functionName, direction, false, ref descriptor);
            }
        }
        /// <summary>
        /// Logs rows from position 1 of each table descriptor, up to the list terminator, until
        /// LogTableRow finds no row.
        /// </summary>
        protected internal void LogTableParams(string eventName, string functionName, int direction)
        {
            for (int i = 0; i < this.TableDescriptors.Length; i++)
            {
                RfcNative.TableDescriptor descriptor = this.TableDescriptors[i];
                if (descriptor.r == IntPtr.Zero)
                {
                    break;
                }
                string tableName = NativeMarshal.V(descriptor.r, (int)descriptor.i, this.aeb);
                int rowLength = (int)descriptor.t;
                int row = 1;
                while (this.LogTableRow(eventName, functionName, direction, ref descriptor, tableName, rowLength, row))
                {
                    row++;
                }
            }
        }
        /// <summary>
        /// Runs one call through the classic descriptor arrays. It checks the handle, prepares a
        /// transaction id when one is needed, builds import, export and table descriptors, and
        /// makes either the direct call or the transactional pair. It then reads the results back
        /// and frees the native memory. With directCall false, TransactionMode 1 and a
        /// TransactionId.v() other than 25, a v() of 0 gets a new id and any other value throws
        /// 812. Returns 0 on success.
        /// </summary>
        private int InvokeClassicFunction(string functionName, bool directCall, bool reconnectOnFailure)
        {
            int status = 0;
            if (this.ConnectionHandle == ZeroHandle)
            {
                throw new RfcException(0x327, "Not connected to SAP system.");
            }
            this.M("Start call function using Classic RFC SDK.");
            if (!directCall && this.TransactionId.v() != 25 && this.TransactionMode == 1)
            {
                if (this.TransactionId.v() == 0)
                {
                    this.CreateTransactionId();
                }
                else
                {
                    TextBuffer message = new TextBuffer();
                    message.iQ("Invalid transaction id, the length of transaction id must be ");
                    message.iT(25);
                    message.iQ(".");
                    throw new RfcException(812, message.I());
                }
            }
            // Each Build method frees its previous contents first, so every call starts from
            // freshly allocated descriptors.
            this.BuildImportDescriptors();
            this.BuildExportDescriptors();
            this.BuildInternalTables();
            // G fills this with the server's exception text, which goes into the error message if
            // the call fails.
            string exceptionText = null;
            RfcBase.ReturnCode rc = RfcBase.ReturnCode.RFC_OK;
            // directCall true takes this branch even in mode 1, as the interface lookup in
            // LoadClassicFunctionInfo does. The probes in ConnectClassic reach it by switching to
            // mode 0 instead.
            if (directCall || this.TransactionMode == 0)
            {
                this.LogCallEvent("CallFunction", functionName, 0);
                long elapsed = 0L;
                if (this.S())
                {
                    elapsed = RfcBase.M();
                }
                // ExportDescriptors is passed only in this branch. The transactional call below
                // sends the import and table descriptors together with the id.
                rc = this.G(this.ConnectionHandle, functionName, ref this.ImportDescriptors, ref this.ExportDescriptors, ref this.TableDescriptors, ref exceptionText);
                if (this.S())
                {
                    elapsed = (RfcBase.M() - elapsed);
                    this.H("Classic RFC Invoke Function ", functionName, elapsed);
                }
                this.LogCallEvent("CallFunction", functionName, 1);
                this.M("RfcCallReceive is done using Classic RFC SDK.");
            }
            else
            {
                char[] transactionId = this.TransactionId.I().ToCharArray();
                this.LogCallEvent("IndirectCallFunction", functionName, 0);
                long elapsed = 0L;
                if (this.S())
                {
                    elapsed = RfcBase.M();
                }
                // The id is passed as a char array, and ww runs only when B returned RFC_OK.
                rc = B(this.ConnectionHandle, functionName, ref this.ImportDescriptors, ref this.TableDescriptors, ref transactionId);
                if (rc == RfcBase.ReturnCode.RFC_OK)
                {
                    rc = ww(this.ConnectionHandle, ref transactionId);
                }
                if (this.S())
                {
                    elapsed = (RfcBase.M() - elapsed);
                    this.H("Classic RFC Invoke Function ", functionName, elapsed);
                }
                this.M("RfcIndirectCallFunction is done using Classic RFC SDK.");
            }
            // The exception is built before any cleanup, so it uses the error record from the
            // failed call. Then all descriptor memory and internal tables are freed.
            if (rc != RfcBase.ReturnCode.RFC_OK)
            {
                TextBuffer message = new TextBuffer();
                message.Ac("Error calling function '");
                message.iQ(functionName);
                message.iQ("'");
                if (exceptionText != null)
                {
                    message.iQ(" (SAP exception: ");
                    message.iQ(exceptionText);
                    message.iQ(")");
                }
                RfcException exception = this.BuildException(0x322, message.I());
                this.FreeDescriptors(ref this.ImportDescriptors);
                this.FreeDescriptors(ref this.ExportDescriptors);
                this.FreeInternalTables();
                this.M("Rfc function invoking failed.");
                // Reconnects only when reconnectOnFailure is set and the connection type is not 3.
                // The exception from the failed call is thrown in either case, even after a
                // successful reconnect; only an exception from Connect itself would replace it.
                if (!((this.ConnectionParams.L() == 3) || !reconnectOnFailure))
                {
                    this.M("Rfc function invoking failed, reconnect: close connection.");
                    this.Disconnect();
                    this.M("Rfc function invoking failed, reconnect: open connection.");
                    this.Connect();
                }
                throw exception;
            }
            // Order matters here. Imports are freed first. ApplyExportDescriptors copies the
            // export values out, and ReadParamValue frees their names and values. The tables are
            // then read and freed. FreeDescriptors finally clears what remains of the exports,
            // such as the ali blocks.
            this.FreeDescriptors(ref this.ImportDescriptors);
            this.ApplyExportDescriptors();
            this.ReadInternalTables();
            this.FreeDescriptors(ref this.ExportDescriptors);
            this.M("Call function done using Classic RFC SDK.");
            int result = status;
            return result;
        }
        /// <summary>
        /// Runs one call through the function-handle path. It needs an open handle and the
        /// FunctionDescHandle that PrepareFunction stores in aec mode. A function handle is created
        /// from the description, loaded from the parameter collections by ReadOutputParams, and
        /// invoked directly in mode 0 or as a transaction in mode 1. WriteOutputParams then reads
        /// it back, and it is passed to wE. Failures in the transaction steps and in the call
        /// itself pass the function handle to wE before throwing.
        /// </summary>
        protected internal int InvokeNetWeaverFunction(string functionName)
        {
            RfcNative.NativeErrorInfo errorInfo = default(RfcNative.NativeErrorInfo);
            RfcBase.ReturnCodeEx rc = RfcBase.ReturnCodeEx.RFC_OK;
            if (this.ConnectionHandle == IntPtr.Zero)
            {
                throw this.CreateErrorWithInfo(0x327, "Not connected to SAP system.", ref errorInfo);
            }
            if (this.FunctionDescHandle == IntPtr.Zero)
            {
                throw this.CreateErrorWithInfo(0x328, "Null function description handler, please invoke GetFunctionInfo first.", ref errorInfo);
            }
            this.M("Start call function using NetWeaver SDK.");
            this.FunctionHandle = wv(this.FunctionDescHandle, ref errorInfo);
            if ((errorInfo.m != RfcBase.ReturnCodeEx.RFC_OK) || (this.FunctionHandle == IntPtr.Zero))
            {
                throw this.CreateErrorWithInfo(0x328, "Error creating function.", ref errorInfo);
            }
            // Values go into the function handle before the call. Export values are written
            // through SetParameterValue with fill true, import parameters only get param.b.L()
            // because fill is false, and the first TableParamCount tables are handed to their D
            // method.
            this.ReadOutputParams(functionName, this.FunctionHandle, true);
            // Mode 1 needs a 25-character id: when TransactionId.v() is 0 a new id is created
            // here, and any other length throws 0x32c.
            if (this.TransactionMode == 1)
            {
                if (this.TransactionId.v() == 0)
                {
                    this.CreateTransactionId();
                }
                else if (this.TransactionId.v() != 0x19)
                {
                    TextBuffer message = new TextBuffer();
                    message.iQ("Invalid transaction id, the length of transaction id must be ");
                    message.iT(0x19);
                    message.iQ(".");
                    throw new RfcException(0x32c, message.I());
                }
                string queueName = null;
                long elapsed = 0L;
                if (this.S())
                {
                    elapsed = RfcBase.M();
                }
                // The steps follow the order that their failure messages name: Ex creates the
                // transaction handler, then Sx, wS, wk and wF run. Each step is checked on both
                // its return code and errorInfo.m, and each failure passes the function handle to
                // wE before throwing.
                IntPtr transactionHandle = this.Ex(this.ConnectionHandle, this.TransactionId.I().ToCharArray(), ref queueName, ref errorInfo);
                if ((errorInfo.m != RfcBase.ReturnCodeEx.RFC_OK) || (transactionHandle == IntPtr.Zero))
                {
                    RfcException exception = this.CreateErrorWithInfo(0x328, "Error creating transaction handler.", ref errorInfo);
                    wE(this.FunctionHandle, ref errorInfo);
                    throw exception;
                }
                rc = Sx(transactionHandle, this.FunctionHandle, ref errorInfo);
                if ((rc != RfcBase.ReturnCodeEx.RFC_OK) || (errorInfo.m != RfcBase.ReturnCodeEx.RFC_OK))
                {
                    RfcException exception = this.CreateErrorWithInfo(0x322, "Error invoking transaction function.", ref errorInfo);
                    wE(this.FunctionHandle, ref errorInfo);
                    throw exception;
                }
                rc = wS(transactionHandle, ref errorInfo);
                if ((rc != RfcBase.ReturnCodeEx.RFC_OK) || (errorInfo.m != RfcBase.ReturnCodeEx.RFC_OK))
                {
                    RfcException exception = this.CreateErrorWithInfo(0x322, "Error submitting transaction function.", ref errorInfo);
                    wE(this.FunctionHandle, ref errorInfo);
                    throw exception;
                }
                rc = wk(transactionHandle, ref errorInfo);
                if ((rc != RfcBase.ReturnCodeEx.RFC_OK) || (errorInfo.m != RfcBase.ReturnCodeEx.RFC_OK))
                {
                    RfcException exception = this.CreateErrorWithInfo(0x322, "Error confirming transaction.", ref errorInfo);
                    wE(this.FunctionHandle, ref errorInfo);
                    throw exception;
                }
                rc = wF(transactionHandle, ref errorInfo);
                if ((rc != RfcBase.ReturnCodeEx.RFC_OK) || (errorInfo.m != RfcBase.ReturnCodeEx.RFC_OK))
                {
                    RfcException exception = this.CreateErrorWithInfo(0x322, "Destroying transaction handle failed.", ref errorInfo);
                    wE(this.FunctionHandle, ref errorInfo);
                    throw exception;
                }
                if (this.S())
                {
                    elapsed = (RfcBase.M() - elapsed);
                    this.H("NetWeaver RFC Invoke Function ", functionName, elapsed);
                }
            }
            else
            {
                long elapsed = 0L;
                if (this.S())
                {
                    elapsed = RfcBase.M();
                }
                rc = Sy(this.ConnectionHandle, this.FunctionHandle, ref errorInfo);
                if (this.S())
                {
                    elapsed = (RfcBase.M() - elapsed);
                    this.H("NetWeaver RFC Invoke Function ", functionName, elapsed);
                }
            }
            // Checked for both branches; in mode 1 this only repeats the check on the last step's
            // result. Unlike the classic path, a failed call here always disconnects and connects
            // again, with no reconnectOnFailure or connection-type test, before throwing the error
            // built from the failed call.
            if ((rc != RfcBase.ReturnCodeEx.RFC_OK) || (errorInfo.m != RfcBase.ReturnCodeEx.RFC_OK))
            {
                this.M("Call function failed using NetWeaver SDK.");
                RfcException exception = this.CreateErrorWithInfo(0x322, ("Error calling function " + functionName + "."), ref errorInfo);
                wE(this.FunctionHandle, ref errorInfo);
                this.Disconnect();
                this.Connect();
                throw exception;
            }
            // Results are copied from the function handle into the collections before the handle
            // is passed to wE. WriteOutputParams also resets the table and row selection.
            this.WriteOutputParams(functionName, this.FunctionHandle);
            rc = wE(this.FunctionHandle, ref errorInfo);
            if ((rc != RfcBase.ReturnCodeEx.RFC_OK) || (errorInfo.m != RfcBase.ReturnCodeEx.RFC_OK))
            {
                throw this.CreateErrorWithInfo(0x322, ("Error destroying function " + functionName + "."), ref errorInfo);
            }
            this.M("Call function done using NetWeaver SDK.");
            int result = 0;
            return result;
        }
        /// <summary>
        /// Pointers allocated by Marshal.AllocCoTaskMem, and those from NativeMarshal.M, are all
        /// released through this single CoTaskMem free.
        /// </summary>
        private static void FreeMemory(IntPtr pointer)
        {
            Marshal.FreeCoTaskMem(pointer);
        }
        /// <summary>
        /// When either text array in the record starts with a non-zero character, the message is
        /// extended to "message: [U] x-text (K-text).", where x-text and K-text are the two arrays
        /// with trailing NULs trimmed. Without that detail, a period is added only when the text
        /// does not already end with one, so "Unable to connect to SAP system" becomes "Unable to
        /// connect to SAP system.".
        /// </summary>
        public RfcException CreateError(int code, string message, ref RfcNative.ErrorDetail error)
        {
            string text = message;
            if ((error.K[0] != 0) || (error.x[0] != 0))
            {
                object prefix = text;
                object[] parts = new object[] { prefix, ": [", error.U, "] ", new string(error.x).TrimEnd(new char[1]), " (", new string(error.K).TrimEnd(new char[1]), ")." };
                text = string.Concat(parts);
            }
            else if (!text.EndsWith("."))
            {
                text = text + ".";
            }
            RfcException exception = new RfcException(code, text);
            return exception;
        }
        /// <summary>
        /// Formats the extended error record the same way: d in brackets, then the V text, then the
        /// L text in parentheses.
        /// </summary>
        public RfcException CreateErrorWithInfo(int code, string message, ref RfcNative.NativeErrorInfo errorInfo)
        {
            string text = message;
            if ((errorInfo.L[0] != 0) || (errorInfo.V[0] != 0))
            {
                object prefix = text;
                object[] parts = new object[] { prefix, ": [", errorInfo.d, "] ", new string(errorInfo.V).TrimEnd(new char[1]), " (", new string(errorInfo.L).TrimEnd(new char[1]), ")." };
                text = string.Concat(parts);
            }
            else if (!text.EndsWith("."))
            {
                text = text + ".";
            }
            RfcException exception = new RfcException(code, text);
            return exception;
        }
        /// <summary>
        /// Sets nine of the buffer's array fields to null before GetClassicAttributes passes the
        /// buffer to mu.
        /// </summary>
        protected void ClearAttributes(ref RfcNative.AttributesBuffer attributes)
        {
            attributes.I = null;
            attributes.M = null;
            attributes.t = null;
            attributes.a = null;
            attributes.N = null;
            attributes.X = null;
            attributes.p = null;
            attributes.g = null;
            attributes.H = null;
        }
        /// <summary>
        /// Returns false when position row holds no line, which ends the caller's loop. Otherwise
        /// one tab-separated line goes to Z: the event name, Send or Receive, the function name,
        /// the table name, and then every byte of the row followed by a space.
        /// </summary>
        private bool LogTableRow(string eventName, string functionName, int direction, ref RfcNative.TableDescriptor descriptor, string tableName, int rowLength, int row)
        {
            IntPtr rowPointer = wP(descriptor.p, (uint)row);
            if (rowPointer == IntPtr.Zero)
            {
                return false;
            }
            TextBuffer text = new TextBuffer();
            text.iQ(eventName);
            if (direction == 0)
            {
                text.iQ("\tSend\t");
            }
            else
            {
                text.iQ("\tReceive\t");
            }
            text.iQ(functionName);
            text.iQ("\tTable Parameter\t");
            text.iQ(tableName);
            text.iQ("\t");
            byte[] rowData = new byte[rowLength];
            Marshal.Copy(rowPointer, rowData, 0, rowData.Length);
            for (int i = 0; i < rowData.Length; i++)
            {
                text.il(rowData[i]);
                text.Ak(' ');
            }
            this.Z(text.I());
            return true;
        }
        /// <summary>
        /// Logs one descriptor as a tab-separated line: name, name length, type, value length and
        /// value. The direction label is the reverse of the array's name: import descriptors are
        /// written as "Export Parameter" and export descriptors as "Import Parameter".
        /// </summary>
        private void LogParam(string eventName, string functionName, int direction, bool isImport, ref RfcNative.ParamDescriptor descriptor)
        {
            TextBuffer text = new TextBuffer();
            text.iQ(eventName);
            if (direction == 0)
            {
                text.iQ("\tSend\t");
            }
            else
            {
                text.iQ("\tReceive\t");
            }
            text.iQ(functionName);
            if (isImport)
            {
                text.iQ("\tExport Parameter\t");
            }
            else
            {
                text.iQ("\tImport Parameter\t");
            }
            string name = NativeMarshal.V(descriptor.e, (int)descriptor.alg, this.aeb);
            text.iQ("name : " + name + "\t");
            text.iQ("nlen : " + descriptor.alg + "\t");
            text.iQ("type : " + descriptor.q + "\t");
            text.iQ("leng : " + descriptor.O + "\t");
            text.iQ("addr : ");
            this.AppendParamValue(text, ref descriptor);
            this.Z(text.I());
        }
        /// <summary>
        /// The value is read according to the descriptor type: 8 as a 32-bit int, 9 as a 16-bit
        /// int, 10 as one byte and 7 as a double. Every other type, 0 included, is written as its
        /// first O bytes, each followed by a space.
        /// </summary>
        private void AppendParamValue(TextBuffer text, ref RfcNative.ParamDescriptor descriptor)
        {
            byte[] bytes;
            switch (descriptor.q)
            {
                case 8:
                    {
                        int intValue = Marshal.ReadInt32(descriptor.alh);
                        text.iT(intValue);
                        return;
                    }
                case 9:
                    {
                        short shortValue = Marshal.ReadInt16(descriptor.alh);
                        text.iT((int)shortValue);
                        return;
                    }
                case 10:
                    {
                        int byteValue = Marshal.ReadByte(descriptor.alh);
                        text.iT(byteValue);
                        return;
                    }
                case 7:
                    {
                        double[] doubleValue = new double[1];
                        Marshal.Copy(descriptor.alh, doubleValue, 0, 1);
                        text.iQ(doubleValue[0].ToString());
                        return;
                    }
                case 0:
                    {
                        bytes = new byte[descriptor.O];
                        Marshal.Copy(descriptor.alh, bytes, 0, (int)descriptor.O);
                        for (int i = 0; i < bytes.Length; i++)
                        {
                            text.il(bytes[i]);
                            text.Ak(' ');
                        }
                        return;
                    }
                default:
                    {
                        bytes = new byte[descriptor.O];
                        Marshal.Copy(descriptor.alh, bytes, 0, (int)descriptor.O);
                        for (int i = 0; i < bytes.Length; i++)
                        {
                            text.il(bytes[i]);
                            text.Ak(' ');
                        }
                        return;
                    }
            }
        }
        /// <summary>
        /// Calls RFC_GET_STRUCTURE_DEFINITION for structureName, using slot 0 of each descriptor
        /// array as scratch: TABNAME goes in, TABLENGTH comes out, and FIELDS is a table with I(80)
        /// bytes per row. Outside NonUnicodeMode only the first FIELDS row is inspected: when its
        /// type character is 'L', the name read from that row replaces lineType's contents and true
        /// is returned. In NonUnicodeMode, TABLENGTH goes to table.H and every FIELDS row not typed
        /// 'L' becomes a column. The finally block frees the scratch buffers on every exit.
        /// </summary>
        private bool CheckTableStructureIsLineType(string structureName, TextBuffer lineType, AbapTable table)
        {
            bool isLineType = false;
            try
            {
                this.ImportDescriptors[0].e = NativeMarshal.M("TABNAME", this.aeb);
                this.ImportDescriptors[0].alg = (uint)"TABNAME".Length;
                this.ImportDescriptors[0].q = 0;
                this.ImportDescriptors[0].alh = NativeMarshal.M(structureName, this.aeb);
                this.ImportDescriptors[0].O = (uint)NativeMarshal.t(structureName, this.aeb);
                // Zeroing slot 1's name pointer ends the import list after one entry; the export
                // and table lists are terminated the same way below.
                this.ImportDescriptors[1].e = IntPtr.Zero;
                this.ExportDescriptors[0].e = NativeMarshal.M("TABLENGTH", this.aeb);
                this.ExportDescriptors[0].alg = (uint)"TABLENGTH".Length;
                this.ExportDescriptors[0].q = 8u;
                this.ExportDescriptors[0].alh = Marshal.AllocCoTaskMem(4);
                this.ExportDescriptors[0].O = 4u;
                this.ExportDescriptors[1].e = IntPtr.Zero;
                IntPtr fieldsTable = SA("FIELDS", (uint)this.I(80), 0u);
                if (fieldsTable == IntPtr.Zero)
                {
                    throw this.BuildException(0x329, "Unable to create internal table");
                }
                this.TableDescriptors[0].r = NativeMarshal.M("FIELDS", this.aeb);
                this.TableDescriptors[0].i = (uint)"FIELDS".Length;
                this.TableDescriptors[0].W = 0u;
                this.TableDescriptors[0].t = (uint)this.I(80);
                this.TableDescriptors[0].p = fieldsTable;
                this.TableDescriptors[0].alj = default(RfcNative.ByteFlag);
                this.TableDescriptors[0].o = 0;
                this.TableDescriptors[1].r = IntPtr.Zero;
                string exceptionText = null;
                this.LogCallEvent("CheckTableStructureIsLineType", "RFC_GET_STRUCTURE_DEFINITION", 0);
                long elapsed = 0L;
                if (this.S())
                {
                    elapsed = RfcBase.M();
                }
                RfcBase.ReturnCode rc = this.G(this.ConnectionHandle, "RFC_GET_STRUCTURE_DEFINITION", ref this.ImportDescriptors, ref this.ExportDescriptors, ref this.TableDescriptors, ref exceptionText);
                if (this.S())
                {
                    elapsed = (RfcBase.M() - elapsed);
                    this.H("Classic RFC Invoke Function ", "RFC_GET_STRUCTURE_DEFINITION", elapsed);
                }
                this.LogCallEvent("CheckTableStructureIsLineType", "RFC_GET_STRUCTURE_DEFINITION", 1);
                if (rc != RfcBase.ReturnCode.RFC_OK)
                {
                    TextBuffer message = new TextBuffer();
                    message.Ac("Error retrieving table structure: ");
                    message.iQ(exceptionText);
                    throw this.BuildException(0x322, message.I());
                }
                if (!this.NonUnicodeMode)
                {
                    // Only row 1 is examined. An empty FIELDS table returns false and leaves
                    // lineType unchanged.
                    IntPtr firstRow = wP(this.TableDescriptors[0].p, 1u);
                    if (firstRow == IntPtr.Zero)
                    {
                        return false;
                    }
                    char typeCode;
                    if (!this.aeb)
                    {
                        typeCode = NativeMarshal.B(firstRow, 0x4C, false);
                    }
                    else
                    {
                        typeCode = NativeMarshal.B(firstRow, 0x88, false);
                    }
                    if (typeCode != 'L')
                    {
                        return false;
                    }
                    int offset = this.I(30);
                    int length = this.I(30);
                    byte[] nameBytes = new byte[length];
                    for (int i = 0; i < length; i++)
                    {
                        nameBytes[i] = Marshal.ReadByte(firstRow, i + offset);
                    }
                    lineType.Ac(NativeMarshal.t(nameBytes, 0, nameBytes.Length, this.aeb));
                    lineType.W();
                    isLineType = true;
                }
                else
                {
                    int tableLength = Marshal.ReadInt32(this.ExportDescriptors[0].alh);
                    table.H(tableLength);
                    for (uint row = 1u; ; row++)
                    {
                        IntPtr fieldRow = wP(this.TableDescriptors[0].p, row);
                        if (fieldRow == IntPtr.Zero)
                        {
                            break;
                        }
                        TextBuffer fieldName = new TextBuffer();
                        fieldName.Ac(NativeMarshal.P(fieldRow, this.I(30), this.I(30), this.aeb));
                        fieldName.W();
                        int offset = NativeMarshal.Y(fieldRow, 0x40, this.IntType, false);
                        int length = NativeMarshal.Y(fieldRow, 0x44, this.IntType, false);
                        int decimals = NativeMarshal.Y(fieldRow, 0x48, this.IntType, false);
                        char fieldType = NativeMarshal.B(fieldRow, 0x4C, false);
                        // Rows typed 'L' are skipped. Every other row is reported to b with the
                        // structure name and added as a column with an empty prefix.
                        if (fieldType == 'L')
                        {
                            continue;
                        }
                        this.b(structureName, fieldName.I(), offset, length, decimals, fieldType);
                        table.b(fieldName.I(), offset, length, decimals, fieldType, "");
                    }
                }
            }
            finally
            {
                // Only slot 0 of each array is freed here. The FIELDS handle and its name pointer
                // in TableDescriptors[0] are released directly, not through FreeInternalTables.
                if (this.ImportDescriptors[0].alh != IntPtr.Zero)
                {
                    Marshal.FreeCoTaskMem(this.ImportDescriptors[0].alh);
                }
                if (this.ImportDescriptors[0].e != IntPtr.Zero)
                {
                    Marshal.FreeCoTaskMem(this.ImportDescriptors[0].e);
                }
                if (this.ExportDescriptors[0].alh != IntPtr.Zero)
                {
                    Marshal.FreeCoTaskMem(this.ExportDescriptors[0].alh);
                }
                if (this.ExportDescriptors[0].e != IntPtr.Zero)
                {
                    Marshal.FreeCoTaskMem(this.ExportDescriptors[0].e);
                }
                this.ExportDescriptors[0].alh = IntPtr.Zero;
                this.ExportDescriptors[0].e = IntPtr.Zero;
                this.ImportDescriptors[0].alh = IntPtr.Zero;
                this.ImportDescriptors[0].e = IntPtr.Zero;
                JP(this.TableDescriptors[0].p);
                this.TableDescriptors[0].p = IntPtr.Zero;
                Marshal.FreeCoTaskMem(this.TableDescriptors[0].r);
                this.TableDescriptors[0].r = IntPtr.Zero;
            }
            return isLineType;
        }
        /// <summary>
        /// Opens the classic handle from the connect string that ConnectionParams.Og writes, after
        /// d(), base.y() and a forced SetTimeout with the stored value. A second Connect while a
        /// handle exists throws 806 after the timeout step. Up to two probe calls then run on the
        /// new handle: SLDAG_CHECK_FOR_UNICODE when aeb is set, and TREX_GET_ENDIAN when IntType is
        /// neither 0 nor 1. Each probe calls PrepareFunction and CallFunction in mode 0, then
        /// restores the caller's transaction mode once the call has succeeded.
        /// </summary>
        private void ConnectClassic()
        {
            TextBuffer connectString = new TextBuffer();
            this.d();
            base.y();
            this.SetTimeout(this.Timeout, true);
            if (this.ConnectionHandle != IntPtr.Zero)
            {
                throw new RfcException(806, "Already connected.");
            }
            this.M("Start connecting to server using Classic RFC SDK.");
            this.ConnectionParams.Og(connectString);
            RfcNative.ErrorDetail error = default(RfcNative.ErrorDetail);
            error.K = null;
            error.x = null;
            error.U = default(RfcNative.ErrorCode);
            this.ConnectionHandle = mZ(connectString.I(), ref error);
            if (this.ConnectionHandle == IntPtr.Zero)
            {
                throw this.CreateError(0x325, "Unable to connect to SAP system", ref error);
            }
            this.M("RfcOpenEx is done.");
            int transactionMode = this.GetTransactionMode();
            if (this.aeb)
            {
                this.M("Start checking if server is unicode.");
                bool isUnicode = false;
                try
                {
                    // The probe uses the public call path on the connection just opened:
                    // PrepareFunction takes the classic lookup, and the first export parameter is
                    // given W(1) before the call.
                    this.PrepareFunction("SLDAG_CHECK_FOR_UNICODE", false, false);
                    if (this.ExportParameters.x() > 0)
                    {
                        ParamInfo param = (ParamInfo)this.ExportParameters.K(0);
                        param.W(1);
                    }
                    this.SetTransactionMode(0);
                    this.CallFunction("SLDAG_CHECK_FOR_UNICODE", false, false);
                    this.M("Invoking SLDAG_CHECK_FOR_UNICODE function done.");
                }
                catch (Exception ex)
                {
                    // Any failure closes the new handle before the exception is rethrown, so the
                    // object is left disconnected.
                    Exception error2 = ex;
                    this.Disconnect();
                    throw error2;
                }
                this.SetTransactionMode(transactionMode);
                if (this.ExportParameters.x() > 0)
                {
                    ParamInfo param = (ParamInfo)this.ExportParameters.K(0);
                    // The check counts as passed only when the first export's value text is
                    // exactly "1". The collections are then cleared, so the probe leaves no
                    // parameters behind.
                    if (param.b.G().Equals("1"))
                    {
                        isUnicode = true;
                    }
                    else
                    {
                        isUnicode = false;
                    }
                    this.ExportParameters.Clear();
                    this.ImportParameters.Clear();
                    this.Tables.Clear();
                    // aeb is always set inside this block, so the test comes down to isUnicode:
                    // false closes the connection and throws 0x32D.
                    if (!isUnicode && this.aeb)
                    {
                        this.Disconnect();
                        throw new RfcException(0x32D, "The target server does not support Unicode, please use a non-Unicode library instead.");
                    }
                    this.M("Checking if server is unicode done.");
                }
            }
            // IntType starts at -1, so the first Connect on an object without a configured IntType
            // probes the server and stores the answer. Reset does not put -1 back, so later
            // Connects skip the probe.
            if ((this.IntType != 0) && (this.IntType != 1))
            {
                this.M("Start getting server endian type.");
                try
                {
                    this.PrepareFunction("TREX_GET_ENDIAN", false, false);
                    if (this.ExportParameters.x() > 0)
                    {
                        ParamInfo param = (ParamInfo)this.ExportParameters.K(0);
                        param.W(1);
                    }
                    this.SetTransactionMode(0);
                    this.CallFunction("TREX_GET_ENDIAN", false, false);
                    this.M("Invoking function module TREX_GET_ENDIAN done.");
                }
                catch (Exception)
                {
                    this.Disconnect();
                    throw new RfcException(0x330, "Can't get the target server int type, please set the IntType config manually.");
                }
                this.SetTransactionMode(transactionMode);
                if (this.ExportParameters.x() > 0)
                {
                    ParamInfo param = (ParamInfo)this.ExportParameters.K(0);
                    // A value text containing "L" anywhere sets IntType to 0, and any other text
                    // sets 1. A call that returns no export parameter at all is treated as a
                    // failure.
                    if (param.b.O("L") != -1)
                    {
                        this.IntType = 0;
                    }
                    else
                    {
                        this.IntType = 1;
                    }
                }
                else
                {
                    this.Disconnect();
                    throw new RfcException(0x330, "Can't get the target server int type, please set the IntType config manually.");
                }
                this.M("Get server endian type done.");
                this.ExportParameters.Clear();
                this.ImportParameters.Clear();
                this.Tables.Clear();
            }
        }
        /// <summary>
        /// Requires an open handle. ConnectionAttributes is refilled from the buffer that mu fills:
        /// text fields are copied one by one, and single-character codes are mapped to small
        /// numbers. rc is checked only after the copy, so the attribute set is already overwritten
        /// when 802 is thrown.
        /// </summary>
        private int GetClassicAttributes()
        {
            if (this.ConnectionHandle == IntPtr.Zero)
            {
                throw new RfcException(0x327, "Not connected to SAP system.");
            }
            this.M("Start getting attributes using Classic RFC SDK.");
            this.ConnectionAttributes.L();
            RfcNative.AttributesBuffer attributes = default(RfcNative.AttributesBuffer);
            this.ClearAttributes(ref attributes);
            int rc = mu(this.ConnectionHandle, ref attributes);
            // A one-element char array holds '\0', so each TrimEnd strips the trailing NUL padding
            // of a fixed-size native field.
            char[] trimChars = new char[1];
            this.ConnectionAttributes.M(new string(attributes.I).TrimEnd(trimChars));
            this.ConnectionAttributes.j(new string(attributes.M).TrimEnd(trimChars));
            this.ConnectionAttributes.S(new string(attributes.t).TrimEnd(trimChars));
            this.ConnectionAttributes.K(new string(attributes.a).TrimEnd(trimChars));
            this.ConnectionAttributes.N(new string(attributes.N).TrimEnd(trimChars));
            this.ConnectionAttributes.d(this.L(new string(attributes.X).TrimEnd(trimChars)));
            this.ConnectionAttributes.y(new string(attributes.p).TrimEnd(trimChars));
            ConnectionAttributeSet attributeSet = this.ConnectionAttributes;
            int flag;
            // The flag is true only when U is 'X' or '1'; any other character gives false.
            if ((attributes.U != 'X') && (attributes.U != '1'))
            {
                flag = 0;
            }
            else
            {
                flag = 1;
            }
            attributeSet.v(flag != 0);
            this.ConnectionAttributes.AM(new string(attributes.H).TrimEnd(trimChars));
            this.ConnectionAttributes.Aj(new string(attributes.v).TrimEnd(trimChars));
            this.ConnectionAttributes.Ar(new string(attributes.o).TrimEnd(trimChars));
            this.ConnectionAttributes.AS(new string(attributes.W).TrimEnd(trimChars));
            this.ConnectionAttributes.AK(new string(attributes.J).TrimEnd(trimChars));
            this.ConnectionAttributes.AN(new string(attributes.S).TrimEnd(trimChars));
            this.ConnectionAttributes.Ai(new string(attributes.r).TrimEnd(trimChars));
            this.ConnectionAttributes.Ah(new string(attributes.k).TrimEnd(trimChars));
            this.ConnectionAttributes.AF(new string(attributes.alf).TrimEnd(trimChars));
            this.ConnectionAttributes.AB(this.L(new string(attributes.Y).TrimEnd(trimChars)));
            this.ConnectionAttributes.AT(new string(attributes.C).TrimEnd(trimChars));
            this.ConnectionAttributes.Ad(new string(attributes.D).TrimEnd(trimChars));
            this.ConnectionAttributes.Ay(new string(attributes.g).TrimEnd(trimChars));
            // 'C' maps to 1, 'S' to 2, and anything else to 0.
            switch (attributes.b)
            {
                case 'C':
                    {
                        this.ConnectionAttributes.Ap(1);
                        break;
                    }
                case 'S':
                    {
                        this.ConnectionAttributes.Ap(2);
                        break;
                    }
                default:
                    {
                        this.ConnectionAttributes.Ap(0);
                        break;
                    }
            }
            // ale and, in the next switch, G share one mapping: '2' to 1, '3' to 2, 'E' to 3, 'R'
            // to 4, 'F' to 5, and anything else to 0.
            switch (attributes.ale)
            {
                case '2':
                    {
                        this.ConnectionAttributes.Aw(1);
                        break;
                    }
                case '3':
                    {
                        this.ConnectionAttributes.Aw(2);
                        break;
                    }
                case 'E':
                    {
                        this.ConnectionAttributes.Aw(3);
                        break;
                    }
                case 'R':
                    {
                        this.ConnectionAttributes.Aw(4);
                        break;
                    }
                case 'F':
                    {
                        this.ConnectionAttributes.Aw(5);
                        break;
                    }
                default:
                    {
                        this.ConnectionAttributes.Aw(0);
                        break;
                    }
            }
            switch (attributes.G)
            {
                case '2':
                    {
                        this.ConnectionAttributes.Ag(1);
                        break;
                    }
                case '3':
                    {
                        this.ConnectionAttributes.Ag(2);
                        break;
                    }
                case 'E':
                    {
                        this.ConnectionAttributes.Ag(3);
                        break;
                    }
                case 'R':
                    {
                        this.ConnectionAttributes.Ag(4);
                        break;
                    }
                case 'F':
                    {
                        this.ConnectionAttributes.Ag(5);
                        break;
                    }
                default:
                    {
                        this.ConnectionAttributes.Ag(0);
                        break;
                    }
            }
            // 'O' maps to 1, 'M' to 2, 'N' to 3, and anything else to 0.
            switch (attributes.F)
            {
                case 'O':
                    {
                        this.ConnectionAttributes.AA(1);
                        break;
                    }
                case 'M':
                    {
                        this.ConnectionAttributes.AA(2);
                        break;
                    }
                case 'N':
                    {
                        this.ConnectionAttributes.AA(3);
                        break;
                    }
                default:
                    {
                        this.ConnectionAttributes.AA(0);
                        break;
                    }
            }
            if (rc != 0)
            {
                throw this.BuildException(802, "Error retrieving attributes");
            }
            this.M("Getting attributes done using Classic RFC SDK.");
            return 0;
        }
        /// <summary>
        /// Pushes the collections into a function handle before the call. Each export parameter
        /// goes through SetParameterValue, which writes its value when fillExports is set. Each
        /// import parameter goes through it with fill false, so only param.b.L() runs. Then each of
        /// the first TableParamCount tables is handed to its D method with the handle.
        /// </summary>
        protected void ReadOutputParams(string functionName, IntPtr functionHandle, bool fillExports)
        {
            int index = 0;
            while (index < this.ExportParameters.x())
            {
                ParamInfo param = (ParamInfo)this.ExportParameters.K(index);
                this.SetParameterValue(param, functionName, "Export", functionHandle, fillExports);
                index++;
            }
            index = 0;
            while (index < this.ImportParameters.x())
            {
                ParamInfo param = (ParamInfo)this.ImportParameters.K(index);
                this.SetParameterValue(param, functionName, "Import", functionHandle, false);
                index++;
            }
            index = 0;
            while (index < this.TableParamCount)
            {
                AbapTable table = (AbapTable)this.Tables.K(index);
                table.D(functionName, "Table", this, functionHandle, false, null, true);
                index++;
            }
        }
        /// <summary>
        /// Works in the opposite direction to ReadOutputParams: export and import values are read
        /// back from the function handle through GetParameterValue, then the first TableParamCount
        /// tables are read through s. Afterwards every such table whose P() is non-zero gets
        /// e(IntPtr.Zero). The selection is reset to table 0 and its first row, or to -1 when there
        /// is no table or no row.
        /// </summary>
        protected void WriteOutputParams(string functionName, IntPtr functionHandle)
        {
            int index = 0;
            while (index < this.ExportParameters.x())
            {
                ParamInfo param = (ParamInfo)this.ExportParameters.K(index);
                this.GetParameterValue(param, functionName, "Export", functionHandle, true);
                index++;
            }
            index = 0;
            while (index < this.ImportParameters.x())
            {
                ParamInfo param = (ParamInfo)this.ImportParameters.K(index);
                this.GetParameterValue(param, functionName, "Import", functionHandle, false);
                index++;
            }
            index = 0;
            while (index < this.TableParamCount)
            {
                AbapTable table = (AbapTable)this.Tables.K(index);
                table.s(functionName, "Table", this, functionHandle, false, true);
                index++;
            }
            index = 0;
            while (index < this.TableParamCount)
            {
                AbapTable table = (AbapTable)this.Tables.K(index);
                if (table.P() != IntPtr.Zero)
                {
                    table.e(IntPtr.Zero);
                }
                index++;
            }
            if (this.GetTableCount() > 0)
            {
                this.CurrentTableIndex = 0;
                this.CurrentRow = ((this.GetCurrentRowCount() > 0) ? 0 : (-1));
                return;
            }
            this.CurrentTableIndex = -1;
            this.CurrentRow = -1;
        }
        /// <summary>
        /// The entry count grows with the SNC settings. There are 13 base entries; SNC mode adds
        /// snc_mode, snc_myname, snc_partnername and snc_lib for 17; and a QoP other than -1 adds
        /// snc_qop for 18. With SNC off, the array stops at group.
        /// </summary>
        private void ConnectNetWeaver()
        {
            this.d();
            base.y();
            this.M("Start connecting to server using NetWeaver SDK.");
            int paramCount = 13;
            if (this.ConnectionParams.mv())
            {
                paramCount = 17;
                if (this.ConnectionParams.mE() != -1)
                {
                    paramCount = 18;
                }
            }
            RfcNative.ConnectParam[] parameters = new RfcNative.ConnectParam[paramCount];
            // type is always sent as "3". The other base entries come straight from
            // ConnectionParams, and none is left out because of its value.
            parameters[0].A = "type";
            parameters[0].s = "3";
            parameters[1].A = "client";
            parameters[1].s = this.ConnectionParams.P();
            parameters[2].A = "user";
            parameters[2].s = this.ConnectionParams.H();
            parameters[3].A = "passwd";
            parameters[3].s = this.ConnectionParams.O();
            parameters[4].A = "lang";
            parameters[4].s = this.ConnectionParams.y();
            parameters[5].A = "dest";
            parameters[5].s = this.ConnectionParams.R();
            parameters[6].A = "gwhost";
            parameters[6].s = this.ConnectionParams.S();
            parameters[7].A = "gwserv";
            parameters[7].s = this.ConnectionParams.v();
            parameters[8].A = "ashost";
            parameters[8].s = this.ConnectionParams.b();
            parameters[9].A = "sysnr";
            parameters[9].s = this.ConnectionParams.q().ToString();
            parameters[10].A = "mshost";
            parameters[10].s = this.ConnectionParams.t().ToString();
            parameters[11].A = "r3name";
            parameters[11].s = this.ConnectionParams.mP().ToString();
            parameters[12].A = "group";
            parameters[12].s = this.ConnectionParams.mw().ToString();
            if (this.ConnectionParams.mv())
            {
                parameters[13].A = "snc_mode";
                parameters[13].s = "1";
                parameters[14].A = "snc_myname";
                parameters[14].s = this.ConnectionParams.mR().ToString();
                parameters[15].A = "snc_partnername";
                parameters[15].s = this.ConnectionParams.mS().ToString();
                parameters[16].A = "snc_lib";
                parameters[16].s = this.ConnectionParams.mF().ToString();
                if (this.ConnectionParams.mE() != -1)
                {
                    parameters[17].A = "snc_qop";
                    parameters[17].s = this.ConnectionParams.mE() + "";
                }
            }
            RfcNative.NativeErrorInfo errorInfo = default(RfcNative.NativeErrorInfo);
            this.ConnectionHandle = Sn(ref parameters, (uint)paramCount, ref errorInfo);
            // Success is judged by errorInfo.m alone.
            if (errorInfo.m != RfcBase.ReturnCodeEx.RFC_OK)
            {
                throw this.CreateErrorWithInfo(0x325, "Unable to connect to SAP system", ref errorInfo);
            }
            this.M("Connected to server using NetWeaver SDK.");
        }
        /// <summary>
        /// Requires an open handle; without one it throws 0x327. Sg returns the description handle,
        /// which is stored in FunctionDescHandle. LoadNetWeaverFunctionInfo then rebuilds the
        /// collections from it.
        /// </summary>
        private void LoadNetWeaverFunctionDescription(string functionName)
        {
            RfcNative.NativeErrorInfo errorInfo = default(RfcNative.NativeErrorInfo);
            long elapsed;
            if (this.ConnectionHandle == ZeroHandle)
            {
                throw new RfcException(0x327, "Not connected to SAP system.");
            }
            this.M("Start to get function info using NetWeaver SDK.");
            elapsed = 0L;
            if (this.S())
            {
                elapsed = RfcBase.M();
            }
            // This is the only place shown that sets FunctionDescHandle. InvokeNetWeaverFunction
            // refuses to run while it is zero.
            this.FunctionDescHandle = Sg(this.ConnectionHandle, functionName, ref errorInfo);
            if (this.S())
            {
                elapsed = (RfcBase.M() - elapsed);
                this.H("NetWeaver RFC Get Function Info ", functionName, elapsed);
            }
            this.M("Get function info done using NetWeaver SDK.");
            if (errorInfo.m != RfcBase.ReturnCodeEx.RFC_OK)
            {
                throw this.CreateErrorWithInfo(0x322, "Error retrieving function interface.", ref errorInfo);
            }
            this.LoadNetWeaverFunctionInfo(this.FunctionDescHandle);
        }
        /// <summary>
        /// Rebuilds ImportParameters, ExportParameters and Tables from a function description.
        /// Every parameter description is fetched by index through ER: TABLES parameters become
        /// tables straight away, and import and export parameters become entries. Changing
        /// parameters and any other kind throw. Structure- and table-typed parameters get their
        /// tables only after the scan, through BindTableParams.
        /// </summary>
        protected void LoadNetWeaverFunctionInfo(IntPtr functionDesc)
        {
            this.ImportParameters.Clear();
            this.ExportParameters.Clear();
            this.Tables.Clear();
            this.TableParamCount = 0;
            uint paramCount = 0;
            RfcBase.ReturnCodeEx rc = RfcBase.ReturnCodeEx.RFC_OK;
            RfcNative.NativeErrorInfo errorInfo = default(RfcNative.NativeErrorInfo);
            rc = SO(functionDesc, ref paramCount, ref errorInfo);
            if ((rc != RfcBase.ReturnCodeEx.RFC_OK) || (errorInfo.m != RfcBase.ReturnCodeEx.RFC_OK))
            {
                throw this.CreateErrorWithInfo(0x322, "Error retrieving function interface.", ref errorInfo);
            }
            Dictionary<int, uint> exportTableTypes = new Dictionary<int, uint>();
            Dictionary<int, uint> importTableTypes = new Dictionary<int, uint>();
            Dictionary<int, uint> exportStructures = new Dictionary<int, uint>();
            Dictionary<int, uint> importStructures = new Dictionary<int, uint>();
            // Indexes run from 0 to paramCount - 1; a count of 0 leaves all collections empty.
            for (uint i = 0; i < paramCount; i++)
            {
                RfcNative.ParamDescription description = default(RfcNative.ParamDescription);
                rc = ER(functionDesc, i, ref description, ref errorInfo);
                if ((rc != RfcBase.ReturnCodeEx.RFC_OK) || (errorInfo.m != RfcBase.ReturnCodeEx.RFC_OK))
                {
                    throw this.CreateErrorWithInfo(0x322, "Error retrieving function interface.", ref errorInfo);
                }
                string name = new string(description.M).Trim(new char[1]);
                string text = new string(description.a).Trim(new char[1]);
                uint decimals = description.R;
                uint length = description.X;
                int type = (int)description.K;
                // TABLES parameters are appended to Tables as they are met and counted, so they
                // occupy indexes 0 to TableParamCount - 1 before BindTableParams adds any linked
                // table.
                if (description.r == RfcNative.ParamKind.RFC_TABLES)
                {
                    this.AddTableParam(description, true);
                    this.TableParamCount += 1;
                }
                else
                {
                    if (description.r == RfcNative.ParamKind.RFC_IMPORT)
                    {
                        this.AddImportTableParam(name, "", "", type, (int)decimals, (int)length, text);
                    }
                    else if (description.r == RfcNative.ParamKind.RFC_EXPORT)
                    {
                        this.AddExportTableParam(name, "", "", type, (int)decimals, (int)length, text);
                    }
                    else if (description.r == RfcNative.ParamKind.RFC_CHANGING)
                    {
                        throw new RfcException(-1, "Changing parameter is not supported.");
                    }
                    else
                    {
                        throw new RfcException(-1, "Got a non-table type parameter in the table parameter.");
                    }
                    // In the four maps, the key is the parameter's index in its collection and the
                    // value is the description index, so BindTableParams can fetch the description
                    // again after all entries exist.
                    if (description.K == RfcNative.FieldType.RFCTYPE_STRUCTURE)
                    {
                        if (description.r == RfcNative.ParamKind.RFC_IMPORT)
                        {
                            importStructures.Add(this.ImportParameters.x() - 1, i);
                        }
                        else if (description.r == RfcNative.ParamKind.RFC_EXPORT)
                        {
                            exportStructures.Add(this.ExportParameters.x() - 1, i);
                        }
                        else if (description.r == RfcNative.ParamKind.RFC_CHANGING)
                        {
                            throw new RfcException(-1, "Changing parameter is not supported.");
                        }
                        else
                        {
                            throw new RfcException(-1, "Got a structure type parameter in the table parameter.");
                        }
                    }
                    if (description.K == RfcNative.FieldType.RFCTYPE_TABLE)
                    {
                        if (description.r == RfcNative.ParamKind.RFC_IMPORT)
                        {
                            importTableTypes.Add(this.ImportParameters.x() - 1, i);
                        }
                        else if (description.r == RfcNative.ParamKind.RFC_EXPORT)
                        {
                            exportTableTypes.Add(this.ExportParameters.x() - 1, i);
                        }
                        else if (description.r == RfcNative.ParamKind.RFC_CHANGING)
                        {
                            throw new RfcException(-1, "Changing parameter is not supported.");
                        }
                        else
                        {
                            throw new RfcException(-1, "Table type parameter parsing error.");
                        }
                    }
                }
            }
            // The binding order fixes the table indexes after the TABLES block: export structures,
            // then import structures, export table types and import table types. Structures pass
            // false, so their tables get L(1).
            this.BindTableParams(functionDesc, exportStructures, this.ExportParameters, false);
            this.BindTableParams(functionDesc, importStructures, this.ImportParameters, false);
            this.BindTableParams(functionDesc, exportTableTypes, this.ExportParameters, true);
            this.BindTableParams(functionDesc, importTableTypes, this.ImportParameters, true);
        }
        private void BindTableParams(IntPtr functionDesc, Dictionary<int, uint> paramIndexes, RowCollection parameters, bool tableType)
        {
            RfcNative.NativeErrorInfo errorInfo = default(RfcNative.NativeErrorInfo);
            foreach (KeyValuePair<int, uint> entry in paramIndexes)
            {
                int paramIndex = entry.Key;
                uint descriptionIndex = entry.Value;
                RfcNative.ParamDescription description = default(RfcNative.ParamDescription);
                RfcBase.ReturnCodeEx rc = ER(functionDesc, descriptionIndex, ref description, ref errorInfo);
                if ((rc != RfcBase.ReturnCodeEx.RFC_OK) || (errorInfo.m != RfcBase.ReturnCodeEx.RFC_OK))
                {
                    throw this.CreateErrorWithInfo(0x322, "Error retrieving function interface.", ref errorInfo);
                }
                this.AddTableParam(description, tableType);
                int tableIndex = this.Tables.x() - 1;
                ParamInfo param = (ParamInfo)parameters.K(paramIndex);
                AbapTable table = (AbapTable)this.Tables.K(tableIndex);
                param.I(tableIndex);
                param.N(table.f());
            }
        }
        /// <summary>
        /// Trims the NUL padding from the description's name, then passes the X length and the Y
        /// type handle on.
        /// </summary>
        private void AddTableParam(RfcNative.ParamDescription description, bool tableType)
        {
            this.AddTableTypeParam(new string(description.M).Trim(new char[1]), (int)description.X, description.Y, tableType);
        }
        /// <summary>
        /// Builds a table with the given name and row length, names its structure from the type
        /// handle, loads its fields, and appends it to Tables. A table created with tableType false
        /// also gets L(1).
        /// </summary>
        public void AddTableTypeParam(string name, int rowLength, IntPtr typeHandle, bool tableType)
        {
            AbapTable table = new AbapTable();
            table.G(false);
            table.N(name);
            table.H(rowLength);
            // typeName starts as 31 NUL characters and is passed to Sq. NUL padding is trimmed
            // before the result is handed to table.M.
            string typeName = new string(new char[31]);
            RfcNative.NativeErrorInfo errorInfo = default(RfcNative.NativeErrorInfo);
            RfcBase.ReturnCodeEx rc = Sq(typeHandle, typeName, ref errorInfo);
            if (rc != RfcBase.ReturnCodeEx.RFC_OK || errorInfo.m != RfcBase.ReturnCodeEx.RFC_OK)
            {
                throw this.CreateErrorWithInfo(802, "Error retrieving table type name.", ref errorInfo);
            }
            table.M(typeName.Trim(new char[1]));
            this.LoadTableFields(table, typeHandle);
            if (!tableType)
            {
                table.L(1);
            }
            this.Tables.M(table);
        }
        /// <summary>
        /// SR gives the field count. Each field description is then fetched by index with Ev, and
        /// its name (NUL-trimmed), offset, length, decimals and type go to table.v with an empty
        /// prefix. Any failure throws 802.
        /// </summary>
        private void LoadTableFields(AbapTable table, IntPtr typeHandle)
        {
            uint fieldCount = 0;
            RfcNative.NativeErrorInfo errorInfo = default(RfcNative.NativeErrorInfo);
            RfcBase.ReturnCodeEx rc = SR(typeHandle, ref fieldCount, ref errorInfo);
            if (rc != RfcBase.ReturnCodeEx.RFC_OK || errorInfo.m != RfcBase.ReturnCodeEx.RFC_OK)
            {
                throw this.CreateErrorWithInfo(802, "Error retrieving table field count.", ref errorInfo);
            }
            for (uint i = 0; i < fieldCount; i++)
            {
                RfcNative.FieldDescription field = default(RfcNative.FieldDescription);
                rc = Ev(typeHandle, i, ref field, ref errorInfo);
                if (rc != RfcBase.ReturnCodeEx.RFC_OK || errorInfo.m != RfcBase.ReturnCodeEx.RFC_OK)
                {
                    throw this.CreateErrorWithInfo(802, "Error retrieving function interface.", ref errorInfo);
                }
                string fieldName = new string(field.Y).Trim(new char[1]);
                int fieldType = (int)field.L;
                int length = (int)field.p;
                int decimals = (int)field.g;
                int offset = (int)field.A;
                table.v(fieldName, offset, length, decimals, fieldType, "");
            }
        }
        /// <summary>
        /// Requires an open handle. The extended attribute record is fetched through Sf and checked
        /// before anything is copied, so on failure ConnectionAttributes keeps only what L() left.
        /// Text fields are NUL-trimmed into ConnectionAttributes, and single-character codes use
        /// the same mappings as GetClassicAttributes.
        /// </summary>
        private int GetNetWeaverAttributes()
        {
            if (this.ConnectionHandle == IntPtr.Zero)
            {
                throw new RfcException(0x327, "Not connected to SAP system.");
            }
            this.M("Start get attributes using NetWeaver SDK.");
            this.ConnectionAttributes.L();
            RfcNative.ConnectionAttributesEx attributes = default(RfcNative.ConnectionAttributesEx);
            RfcNative.NativeErrorInfo errorInfo = default(RfcNative.NativeErrorInfo);
            RfcBase.ReturnCodeEx rc = RfcBase.ReturnCodeEx.RFC_OK;
            rc = Sf(this.ConnectionHandle, ref attributes, ref errorInfo);
            if ((rc != RfcBase.ReturnCodeEx.RFC_OK) || (errorInfo.m != RfcBase.ReturnCodeEx.RFC_OK))
            {
                throw this.CreateErrorWithInfo(802, "Error retrieving attributes.", ref errorInfo);
            }
            char[] trimChars = new char[1];
            this.ConnectionAttributes.M(new string(attributes.p).TrimEnd(trimChars));
            this.ConnectionAttributes.j(new string(attributes.w).TrimEnd(trimChars));
            this.ConnectionAttributes.S(new string(attributes.J).TrimEnd(trimChars));
            this.ConnectionAttributes.K(new string(attributes.S).TrimEnd(trimChars));
            this.ConnectionAttributes.N(new string(attributes.n).TrimEnd(trimChars));
            this.ConnectionAttributes.d(this.L(new string(attributes.K).TrimEnd(trimChars)));
            this.ConnectionAttributes.y(new string(attributes.M).TrimEnd(trimChars));
            ConnectionAttributeSet attributeSet = this.ConnectionAttributes;
            int flag;
            // The flag is false only when the first character of f is '0'.
            if (attributes.f[0] == '0')
            {
                flag = 0;
            }
            else
            {
                flag = 1;
            }
            attributeSet.v(flag != 0);
            this.ConnectionAttributes.AM(new string(attributes.g).TrimEnd(trimChars));
            this.ConnectionAttributes.Aj(new string(attributes.D).TrimEnd(trimChars));
            this.ConnectionAttributes.Ar(new string(attributes.u).TrimEnd(trimChars));
            this.ConnectionAttributes.AS(new string(attributes.v).TrimEnd(trimChars));
            this.ConnectionAttributes.AK(new string(attributes.l).TrimEnd(trimChars));
            this.ConnectionAttributes.AN(new string(attributes.X).TrimEnd(trimChars));
            this.ConnectionAttributes.Ai(new string(attributes.C).TrimEnd(trimChars));
            this.ConnectionAttributes.Ah(new string(attributes.O).TrimEnd(trimChars));
            this.ConnectionAttributes.Ad(new string(attributes.A).TrimEnd(trimChars));
            this.ConnectionAttributes.Ay(new string(attributes.t).TrimEnd(trimChars));
            switch (attributes.H[0])
            {
                case 'C':
                    {
                        this.ConnectionAttributes.Ap(1);
                        break;
                    }
                case 'S':
                    {
                        this.ConnectionAttributes.Ap(2);
                        break;
                    }
                default:
                    {
                        this.ConnectionAttributes.Ap(0);
                        break;
                    }
            }
            switch (attributes.y[0])
            {
                case '2':
                    {
                        this.ConnectionAttributes.Aw(1);
                        break;
                    }
                case '3':
                    {
                        this.ConnectionAttributes.Aw(2);
                        break;
                    }
                case 'E':
                    {
                        this.ConnectionAttributes.Aw(3);
                        break;
                    }
                case 'R':
                    {
                        this.ConnectionAttributes.Aw(4);
                        break;
                    }
                case 'F':
                    {
                        this.ConnectionAttributes.Aw(5);
                        break;
                    }
                default:
                    {
                        this.ConnectionAttributes.Aw(0);
                        break;
                    }
            }
            switch (attributes.Q[0])
            {
                case '2':
                    {
                        this.ConnectionAttributes.Ag(1);
                        break;
                    }
                case '3':
                    {
                        this.ConnectionAttributes.Ag(2);
                        break;
                    }
                case 'E':
                    {
                        this.ConnectionAttributes.Ag(3);
                        break;
                    }
                case 'R':
                    {
                        this.ConnectionAttributes.Ag(4);
                        break;
                    }
                case 'F':
                    {
                        this.ConnectionAttributes.Ag(5);
                        break;
                    }
                default:
                    {
                        this.ConnectionAttributes.Ag(0);
                        break;
                    }
            }
            // On this path the value set through AA is always 0.
            this.ConnectionAttributes.AA(0);
            this.M("Get attributes is done using NetWeaver SDK.");
            int result = 0;
            return result;
        }
        /// <summary>
        /// Fills one descriptor from a parameter. Any existing e and alh blocks are freed first. In
        /// output mode only a receive buffer of the right size is prepared. In input mode the value
        /// is encoded by type into freshly allocated CoTaskMem. Some types use ali as well, either
        /// as the data block behind a pointer cell in alh or as a TableRowData's data pointer;
        /// FreeDescriptors releases it later.
        /// </summary>
        public void FillParamValue(ParamInfo param, ref RfcNative.ParamDescriptor descriptor, bool output, bool unicode)
        {
            if (descriptor.e != IntPtr.Zero)
            {
                Marshal.FreeCoTaskMem(descriptor.e);
            }
            if (descriptor.alh != IntPtr.Zero)
            {
                Marshal.FreeCoTaskMem(descriptor.alh);
            }
            // The name is encoded with the unicode flag, and its length is recorded in characters,
            // not bytes.
            descriptor.e = NativeMarshal.M(param.ary, unicode);
            descriptor.alg = (uint)param.ary.Length;
            // Type 0x11 goes out as descriptor type 4; every other type keeps its own code.
            if (param.arz == 0x11)
            {
                descriptor.q = 0x4u;
            }
            else
            {
                descriptor.q = (uint)param.arz;
            }
            if (output)
            {
                param.b.L();
                // bufferSize is the allocation and O is the length reported to the call.
                // bufferSize stays at 1024 unless a case changes it, so a fixed-size type such as
                // 8 reports O = 4 but still gets a 1024-byte buffer. In the default case, asa 100
                // gives 1024 for both, while asa 2000 gives 2000 for both.
                int bufferSize = 1024;
                int length;
                switch (param.arz)
                {
                    case 1:
                        {
                            descriptor.O = 8u;
                            break;
                        }
                    case 3:
                        {
                            descriptor.O = 6u;
                            break;
                        }
                    case 8:
                        {
                            descriptor.O = 4u;
                            break;
                        }
                    case 9:
                        {
                            descriptor.O = 2u;
                            break;
                        }
                    case 10:
                        {
                            descriptor.O = 1u;
                            break;
                        }
                    case 7:
                        {
                            descriptor.O = 8u;
                            break;
                        }
                    case 2:
                        {
                            descriptor.O = 0x10u;
                            break;
                        }
                    case 0:
                    case 6:
                    case 0x11:
                        {
                            // Types 0, 6 and 0x11 take asa characters, doubled when unicode is
                            // set: asa 10 gives 20 bytes with unicode and 10 bytes without.
                            length = unicode ? (param.asa * 2) : param.asa;
                            descriptor.O = (uint)length;
                            bufferSize = length;
                            break;
                        }
                    // These types receive through a pointer cell: alh is a pointer-sized block
                    // holding a zero pointer for the call to fill, and O starts at 0. Type 5 is
                    // sent as 0x1c.
                    case 5:
                    case 0x1c:
                    case 0x1d:
                        {
                            if (param.arz == 5)
                            {
                                descriptor.q = 0x1cu;
                            }
                            descriptor.O = 0u;
                            descriptor.ali = IntPtr.Zero;
                            descriptor.alh = Marshal.AllocCoTaskMem((int)IntPtr.Size);
                            Marshal.WriteIntPtr(descriptor.alh, descriptor.ali);
                            break;
                        }
                    // Type 30 gets a TableRowData with length 0 and no data pointer. wg prepares
                    // it, and it is copied into a block of its own size.
                    case 30:
                        {
                            RfcNative.TableRowData rowData = new RfcNative.TableRowData();
                            rowData.K = 0;
                            rowData.X = IntPtr.Zero;
                            wg(ref rowData, 0);
                            descriptor.ali = IntPtr.Zero;
                            descriptor.O = (uint)Marshal.SizeOf(typeof(RfcNative.TableRowData));
                            descriptor.alh = Marshal.AllocCoTaskMem((int)descriptor.O);
                            Marshal.StructureToPtr(rowData, descriptor.alh, true);
                            break;
                        }
                    default:
                        {
                            if (param.asa > 1024)
                            {
                                descriptor.O = (uint)param.asa;
                                bufferSize = param.asa;
                            }
                            else
                            {
                                descriptor.O = 1024u;
                            }
                            break;
                        }
                }
                // The generic allocation is skipped for the four types that set alh themselves
                // above.
                if (((param.arz != 0x1d) && (param.arz != 0x1c)) && (param.arz != 5) && (param.arz != 0x1e))
                {
                    descriptor.alh = Marshal.AllocCoTaskMem(bufferSize);
                }
                return;
            }
            // In input mode, values of types 1, 3 and 2 whose P() is larger than 8, 6 and 16 are
            // passed to Jw with that limit. These are the same sizes the output branch reports for
            // those types.
            if ((param.arz == 1) && (param.b.P() > 8))
            {
                param.b.Jw(8);
            }
            if ((param.arz == 3) && (param.b.P() > 6))
            {
                param.b.Jw(6);
            }
            if ((param.arz == 2) && (param.b.P() > 0x10))
            {
                param.b.Jw(0x10);
            }
            switch (param.arz)
            {
                case 9:
                    {
                        descriptor.alh = Marshal.AllocCoTaskMem(2);
                        Marshal.WriteInt16(descriptor.alh, (short)param.b.K());
                        descriptor.O = 2u;
                        break;
                    }
                case 10:
                    {
                        descriptor.alh = Marshal.AllocCoTaskMem(1);
                        Marshal.WriteByte(descriptor.alh, (byte)param.b.K());
                        descriptor.O = 1u;
                        break;
                    }
                case 8:
                    {
                        descriptor.alh = Marshal.AllocCoTaskMem(4);
                        Marshal.WriteInt32(descriptor.alh, param.b.K());
                        descriptor.O = 4u;
                        break;
                    }
                case 7:
                    {
                        descriptor.alh = Marshal.AllocCoTaskMem(8);
                        double[] doubleValue = new double[1];
                        try
                        {
                            // Text that cannot be parsed, such as "abc" or an empty value, is sent
                            // as 0.0 instead of causing a failure.
                            doubleValue[0] = double.Parse(param.b.G());
                        }
                        catch (Exception)
                        {
                            doubleValue[0] = 0d;
                        }
                        Marshal.Copy(doubleValue, 0, descriptor.alh, 1);
                        descriptor.O = 8u;
                        break;
                    }
                case 2:
                    {
                        // An empty value is sent as "0". The text bytes, param.E and a 16-byte
                        // array go to E, and that 16-byte array is what gets sent, matching the 16
                        // bytes the output branch sets for type 2.
                        if (param.b.P() == 0)
                        {
                            param.b.M("0");
                        }
                        byte[] packed = new byte[0x10];
                        byte[] source = NativeMarshal.y(param.b.G(), unicode);
                        this.E(source, source.Length, ref param.E, packed, 0x10);
                        descriptor.alh = Marshal.AllocCoTaskMem(0x10);
                        descriptor.O = 0x10u;
                        Marshal.Copy(packed, 0, descriptor.alh, 0x10);
                        break;
                    }
                case 0:
                case 0x1c:
                case 0x1d:
                    {
                        // The text to send comes from ValueCodec.qY. For types 0x1c and 0x1d the
                        // data pointer then moves into ali, and alh becomes a pointer-sized cell
                        // holding it; ReadParamValue reads this double indirection back through
                        // Marshal.ReadIntPtr.
                        string text = ValueCodec.qY(param.b.U());
                        byte[] bytes = NativeMarshal.y(text, unicode);
                        descriptor.alh = Marshal.AllocCoTaskMem(bytes.Length);
                        Marshal.Copy(bytes, 0, descriptor.alh, bytes.Length);
                        descriptor.O = (uint)bytes.Length;
                        if ((param.arz == 0x1d) || (param.arz == 0x1c))
                        {
                            descriptor.ali = descriptor.alh;
                            descriptor.alh = Marshal.AllocCoTaskMem(IntPtr.Size);
                            Marshal.WriteIntPtr(descriptor.alh, descriptor.ali);
                        }
                        break;
                    }
                case 6:
                    {
                        // The digits are fitted to exactly asa characters. With asa 5, "42" is
                        // left-padded to "00042", and "1234567" keeps its last five characters,
                        // "34567".
                        string digits = ValueCodec.qY(param.b.U());
                        int padding = param.asa - digits.Length;
                        if (padding < 0)
                        {
                            digits = digits.Substring(digits.Length - param.asa);
                        }
                        else
                        {
                            while (padding-- > 0)
                            {
                                digits = "0" + digits;
                            }
                        }
                        byte[] bytes = NativeMarshal.y(digits, unicode);
                        descriptor.alh = Marshal.AllocCoTaskMem(bytes.Length);
                        Marshal.Copy(bytes, 0, descriptor.alh, bytes.Length);
                        descriptor.O = (uint)bytes.Length;
                        break;
                    }
                case 0x11:
                    {
                        // A type-0x11 parameter linked to a table (asb not -1) is sent as the
                        // table's contents, written through H into a buffer. An unlinked one is
                        // sent as its raw value bytes.
                        if (param.asb != -1)
                        {
                            AbapTable table = this.GetTable(param.asb);
                            TextBuffer buffer = new TextBuffer();
                            table.H(0, buffer, this);
                            byte[] bytes = buffer.N();
                            descriptor.alh = Marshal.AllocCoTaskMem(bytes.Length);
                            Marshal.Copy(bytes, 0, descriptor.alh, bytes.Length);
                            descriptor.O = (uint)bytes.Length;
                        }
                        else
                        {
                            byte[] bytes = param.b.U();
                            descriptor.alh = Marshal.AllocCoTaskMem(bytes.Length);
                            Marshal.Copy(bytes, 0, descriptor.alh, bytes.Length);
                            descriptor.O = (uint)bytes.Length;
                        }
                        break;
                    }
                case 5:
                    {
                        // The table is found through param.j(), not asb. Its s output is turned
                        // into bytes by NativeMarshal.e and stored in ali, which alh reaches
                        // through a pointer cell, just as for type 0x1c.
                        descriptor.q = 0x1cu;
                        AbapTable table = this.GetTable(param.j());
                        TextBuffer buffer = new TextBuffer();
                        table.s(buffer, this);
                        byte[] bytes = NativeMarshal.e(buffer);
                        descriptor.ali = Marshal.AllocCoTaskMem(bytes.Length);
                        Marshal.Copy(bytes, 0, descriptor.ali, bytes.Length);
                        descriptor.O = (uint)bytes.Length;
                        descriptor.alh = Marshal.AllocCoTaskMem(IntPtr.Size);
                        Marshal.WriteIntPtr(descriptor.alh, descriptor.ali);
                        break;
                    }
                case 30:
                    {
                        string text = ValueCodec.qY(param.b.U());
                        byte[] bytes = NativeMarshal.y(text, unicode);
                        // An empty value leaves ali zero instead of allocating a zero-length
                        // block. The TableRowData records the data pointer and the byte count, and
                        // is copied into alh.
                        if (bytes.Length == 0)
                        {
                            descriptor.ali = IntPtr.Zero;
                        }
                        else
                        {
                            descriptor.ali = Marshal.AllocCoTaskMem(bytes.Length);
                            Marshal.Copy(bytes, 0, descriptor.ali, bytes.Length);
                        }
                        RfcNative.TableRowData rowData = new RfcNative.TableRowData();
                        rowData.X = descriptor.ali;
                        rowData.K = bytes.Length;
                        wg(ref rowData, bytes.Length);
                        descriptor.O = (uint)Marshal.SizeOf(typeof(RfcNative.TableRowData));
                        descriptor.alh = Marshal.AllocCoTaskMem((int)descriptor.O);
                        Marshal.StructureToPtr(rowData, descriptor.alh, true);
                        break;
                    }
                case 1:
                case 3:
                case 4:
                default:
                    {
                        // Types 1, 3, 4 and any type without its own case are sent as the value's
                        // raw bytes, after the caps above for types 1 and 3.
                        byte[] bytes = param.b.U();
                        descriptor.alh = Marshal.AllocCoTaskMem(bytes.Length);
                        Marshal.Copy(bytes, 0, descriptor.alh, bytes.Length);
                        descriptor.O = (uint)bytes.Length;
                        break;
                    }
            }
        }
        /// <summary>
        /// Copies a returned value from a descriptor into param, then frees the name and value
        /// blocks and zeroes both pointers; ali is left for FreeDescriptors. A descriptor without a
        /// name pointer is skipped. A named descriptor without a value block throws, because there
        /// is nothing to copy from. param.b.L() runs before the type switch.
        /// </summary>
        public void ReadParamValue(ParamInfo param, ref RfcNative.ParamDescriptor descriptor, bool unicode)
        {
            if (descriptor.e == IntPtr.Zero)
            {
                return;
            }
            if (descriptor.alh == IntPtr.Zero)
            {
                throw new RfcException(-1, "Parameter update error. Null value returned from DLL call.");
            }
            param.b.L();
            switch (param.arz)
            {
                case 8:
                    {
                        int intValue = Marshal.ReadInt32(descriptor.alh);
                        param.b.K(intValue);
                        break;
                    }
                case 9:
                    {
                        short shortValue = Marshal.ReadInt16(descriptor.alh);
                        param.b.K((int)shortValue);
                        break;
                    }
                case 10:
                    {
                        int byteValue = Marshal.ReadByte(descriptor.alh);
                        param.b.K(byteValue);
                        break;
                    }
                case 7:
                    {
                        double[] doubleValue = new double[1];
                        Marshal.Copy(descriptor.alh, doubleValue, 0, 1);
                        param.b.M(doubleValue[0].ToString());
                        break;
                    }
                case 0:
                case 1:
                case 3:
                    {
                        byte[] bytes = new byte[descriptor.O];
                        Marshal.Copy(descriptor.alh, bytes, 0, (int)descriptor.O);
                        string text = NativeMarshal.t(bytes, 0, (int)descriptor.O, unicode);
                        // TrimEnd with an empty array removes trailing white space, so
                        // fixed-length text loses its padding blanks before it goes to
                        // ValueCodec.qm.
                        param.b.f(ValueCodec.qm(text.TrimEnd(new char[0])));
                        break;
                    }
                case 2:
                    {
                        byte[] bytes = new byte[descriptor.O];
                        Marshal.Copy(descriptor.alh, bytes, 0, (int)descriptor.O);
                        byte[] unpacked = new byte[0x80];
                        // L is given the received bytes, param.E and a 128-byte array. That array
                        // is then decoded as text, stored, and followed by t().
                        this.L(bytes, bytes.Length, param.E, unpacked, 0x80);
                        param.b.M(NativeMarshal.t(unpacked, 0, 0x80, unicode));
                        param.b.t();
                        break;
                    }
                case 6:
                    {
                        // A zero-length value becomes "0". Otherwise leading zeros are removed
                        // while more than one character remains, so "00042" becomes "42" and
                        // "0000" becomes "0".
                        if (descriptor.O == 0)
                        {
                            param.b.M("0");
                            break;
                        }
                        byte[] bytes = new byte[descriptor.O];
                        Marshal.Copy(descriptor.alh, bytes, 0, (int)descriptor.O);
                        string digits = NativeMarshal.t(bytes, 0, (int)descriptor.O, unicode);
                        while (digits.StartsWith("0") && (digits.Length > 1))
                        {
                            digits = digits.Substring(1);
                        }
                        param.b.M(digits);
                        break;
                    }
                case 0x11:
                    {
                        // A linked table gets L(0) and then the whole returned byte block through
                        // y. An unlinked parameter keeps the bytes as its value.
                        if (param.asb != -1)
                        {
                            AbapTable table = this.GetTable(param.asb);
                            byte[] bytes = new byte[descriptor.O];
                            Marshal.Copy(descriptor.alh, bytes, 0, (int)descriptor.O);
                            table.L(0);
                            table.y(bytes, this);
                        }
                        else
                        {
                            byte[] bytes = new byte[descriptor.O];
                            Marshal.Copy(descriptor.alh, bytes, 0, (int)descriptor.O);
                            param.b.f(bytes);
                        }
                        break;
                    }
                case 0x1c:
                case 0x1d:
                    {
                        byte[] bytes = new byte[descriptor.O];
                        // alh holds a pointer cell that is followed to the data the call returned.
                        // With unicode set the bytes are decoded and trimmed as text; otherwise
                        // they are stored through NativeMarshal.L.
                        IntPtr data = Marshal.ReadIntPtr(descriptor.alh);
                        Marshal.Copy(data, bytes, 0, (int)descriptor.O);
                        if (unicode)
                        {
                            string text = NativeMarshal.n(bytes, 0, (int)descriptor.O, unicode);
                            param.b.f(ValueCodec.qm(text.TrimEnd(new char[0])));
                            break;
                        }
                        param.b.f(NativeMarshal.L(bytes));
                        break;
                    }
                case 5:
                    {
                        // The data is read through the pointer cell, turned into text by
                        // NativeMarshal.a, and handed to the table at param.j() through GD.
                        byte[] bytes = new byte[descriptor.O];
                        IntPtr data = Marshal.ReadIntPtr(descriptor.alh);
                        Marshal.Copy(data, bytes, 0, (int)descriptor.O);
                        TextBuffer buffer = new TextBuffer();
                        buffer.Ac(NativeMarshal.a(bytes));
                        AbapTable table = this.GetTable(param.j());
                        table.GD(buffer);
                        break;
                    }
                case 30:
                    {
                        RfcNative.TableRowData rowData = new RfcNative.TableRowData();
                        // The TableRowData copied back from alh supplies both the data pointer and
                        // the byte count to read.
                        rowData = (RfcNative.TableRowData)Marshal.PtrToStructure(descriptor.alh, typeof(RfcNative.TableRowData));
                        byte[] bytes = new byte[rowData.K];
                        Marshal.Copy(rowData.X, bytes, 0, rowData.K);
                        if (unicode)
                        {
                            string text = NativeMarshal.n(bytes, 0, rowData.K, unicode);
                            param.b.f(ValueCodec.qm(text.TrimEnd(new char[0])));
                            break;
                        }
                        param.b.f(NativeMarshal.L(bytes));
                        break;
                    }
                default:
                    {
                        byte[] bytes = new byte[descriptor.O];
                        Marshal.Copy(descriptor.alh, bytes, 0, (int)descriptor.O);
                        param.b.f(bytes);
                        break;
                    }
            }
            // Only e and alh are freed here, and both are zeroed so FreeDescriptors skips them
            // later.
            Marshal.FreeCoTaskMem(descriptor.e);
            Marshal.FreeCoTaskMem(descriptor.alh);
            descriptor.e = IntPtr.Zero;
            descriptor.alh = IntPtr.Zero;
        }
        /// <summary>
        /// Writes one parameter into a function handle by type, throwing 802 with the parameter
        /// name when either the return code or errorInfo.m is not RFC_OK. Types 2 and 7 both go as
        /// doubles, parsed from text with the same 0.0 fallback as FillParamValue. Linked type-5
        /// and type-0x11 parameters are written by their table's D method, with the last argument
        /// true and false respectively. Type 14 is skipped, character types go as char arrays, and
        /// all other types as raw bytes of length P().
        /// </summary>
        public void SetParameterValue(ParamInfo param, string functionName, string category, IntPtr functionHandle, bool fill)
        {
            if (!fill)
            {
                // With fill false, nothing is sent: only param.b.L() runs, which is how
                // ReadOutputParams treats import parameters.
                param.b.L();
                return;
            }
            RfcNative.NativeErrorInfo errorInfo = default(RfcNative.NativeErrorInfo);
            RfcBase.ReturnCodeEx rc = RfcBase.ReturnCodeEx.RFC_OK;
            switch (param.arz)
            {
                case 9:
                    {
                        rc = this.f(functionName, category, functionHandle, param.ary, (short)param.b.K(), ref errorInfo);
                        if (rc != RfcBase.ReturnCodeEx.RFC_OK || errorInfo.m != RfcBase.ReturnCodeEx.RFC_OK)
                        {
                            throw this.CreateErrorWithInfo(802, "Fill type ptInt2 parameter value error, parameter name: " + param.ary + ".", ref errorInfo);
                        }
                        break;
                    }
                case 10:
                    {
                        rc = this.x(functionName, category, functionHandle, param.ary, (byte)param.b.K(), ref errorInfo);
                        if (rc != RfcBase.ReturnCodeEx.RFC_OK || errorInfo.m != RfcBase.ReturnCodeEx.RFC_OK)
                        {
                            throw this.CreateErrorWithInfo(802, "Fill type ptInt1 parameter value error, parameter name: " + param.ary + ".", ref errorInfo);
                        }
                        break;
                    }
                case 8:
                    {
                        rc = this.N(functionName, category, functionHandle, param.ary, param.b.K(), ref errorInfo);
                        if (rc != RfcBase.ReturnCodeEx.RFC_OK || errorInfo.m != RfcBase.ReturnCodeEx.RFC_OK)
                        {
                            throw this.CreateErrorWithInfo(802, "Fill type ptInt parameter value error, parameter name: " + param.ary + ".", ref errorInfo);
                        }
                        break;
                    }
                case 2:
                case 7:
                    {
                        // Any parse failure, an empty value included, sends 0.0.
                        double doubleValue = 0.0;
                        try
                        {
                            doubleValue = double.Parse(param.b.G());
                        }
                        catch (Exception)
                        {
                            doubleValue = 0d;
                        }
                        rc = this.O(functionName, category, functionHandle, param.ary, doubleValue, ref errorInfo);
                        if (rc != RfcBase.ReturnCodeEx.RFC_OK || errorInfo.m != RfcBase.ReturnCodeEx.RFC_OK)
                        {
                            throw this.CreateErrorWithInfo(802, "Fill parameter value error, parameter name: " + param.ary + ".", ref errorInfo);
                        }
                        break;
                    }
                case 0x17:
                    {
                        rc = this.L(functionName, category, functionHandle, param.ary, param.b.U(), ref errorInfo);
                        if (rc != RfcBase.ReturnCodeEx.RFC_OK || errorInfo.m != RfcBase.ReturnCodeEx.RFC_OK)
                        {
                            throw this.CreateErrorWithInfo(802, "Fill type ptDecF16 parameter value error, parameter name: " + param.ary + ".", ref errorInfo);
                        }
                        break;
                    }
                case 0x18:
                    {
                        rc = this.r(functionName, category, functionHandle, param.ary, param.b.U(), ref errorInfo);
                        if (rc != RfcBase.ReturnCodeEx.RFC_OK || errorInfo.m != RfcBase.ReturnCodeEx.RFC_OK)
                        {
                            throw this.CreateErrorWithInfo(802, "Fill type ptDecF34 parameter value error, parameter name: " + param.ary + ".", ref errorInfo);
                        }
                        break;
                    }
                case 5:
                    {
                        // Parameters without a linked table (asb -1) are silently skipped, here
                        // and for type 0x11 below.
                        if (param.asb != -1)
                        {
                            AbapTable table = this.GetTable(param.asb);
                            table.D(functionName, category, this, functionHandle, false, null, true);
                        }
                        break;
                    }
                case 0x11:
                    {
                        if (param.asb != -1)
                        {
                            AbapTable table = this.GetTable(param.asb);
                            table.D(functionName, category, this, functionHandle, false, null, false);
                        }
                        break;
                    }
                case 14:
                    {
                        break;
                    }
                case 0:
                case 1:
                case 3:
                case 6:
                case 0x1d:
                case 30:
                    {
                        // The whole value text goes as a char array together with its character
                        // count.
                        char[] chars = param.b.G().ToCharArray();
                        rc = this.F(functionName, category, functionHandle, param.ary, chars, (uint)chars.Length, ref errorInfo);
                        if (rc != RfcBase.ReturnCodeEx.RFC_OK || errorInfo.m != RfcBase.ReturnCodeEx.RFC_OK)
                        {
                            throw this.CreateErrorWithInfo(802, "Fill parameter value error, parameter name: " + param.ary + ".", ref errorInfo);
                        }
                        break;
                    }
                default:
                    {
                        rc = this.y(functionName, category, functionHandle, param.ary, param.b.U(), (uint)param.b.P(), ref errorInfo);
                        if ((rc != RfcBase.ReturnCodeEx.RFC_OK) || (errorInfo.m != RfcBase.ReturnCodeEx.RFC_OK))
                        {
                            throw this.CreateErrorWithInfo(802, "Fill parameter value error, parameter name: " + param.ary + ".", ref errorInfo);
                        }
                        break;
                    }
            }
        }
        /// <summary>
        /// Reads one parameter back from a function handle by type; param.b.L() runs before the
        /// read. Each failure throws 802 with the parameter name. Type 0x17 is read into 8 bytes
        /// and 0x18 into 16. Linked type-5 and type-0x11 parameters are read by their table's s
        /// method, and type 14 is skipped. Types without their own case read up to asa raw bytes
        /// and keep the length the call reports.
        /// </summary>
        public void GetParameterValue(ParamInfo param, string functionName, string category, IntPtr functionHandle, bool isExport)
        {
            RfcNative.NativeErrorInfo errorInfo = default(RfcNative.NativeErrorInfo);
            RfcBase.ReturnCodeEx rc = RfcBase.ReturnCodeEx.RFC_OK;
            param.b.L();
            switch (param.arz)
            {
                case 8:
                    {
                        int intValue = 0;
                        rc = this.e(functionName, category, functionHandle, param.ary, ref intValue, ref errorInfo);
                        if (rc != RfcBase.ReturnCodeEx.RFC_OK || errorInfo.m != RfcBase.ReturnCodeEx.RFC_OK)
                        {
                            throw this.CreateErrorWithInfo(802, "Get type ptInt parameter value error, parameter name: " + param.ary + ".", ref errorInfo);
                        }
                        param.b.K(intValue);
                        break;
                    }
                case 9:
                    {
                        short shortValue = 0;
                        rc = this.p(functionName, category, functionHandle, param.ary, ref shortValue, ref errorInfo);
                        if (rc != RfcBase.ReturnCodeEx.RFC_OK || errorInfo.m != RfcBase.ReturnCodeEx.RFC_OK)
                        {
                            throw this.CreateErrorWithInfo(802, "Get type ptInt2 parameter value error, parameter name: " + param.ary + ".", ref errorInfo);
                        }
                        param.b.K((int)shortValue);
                        break;
                    }
                case 10:
                    {
                        byte byteValue = 0;
                        rc = this.A(functionName, category, functionHandle, param.ary, ref byteValue, ref errorInfo);
                        if (rc != RfcBase.ReturnCodeEx.RFC_OK || errorInfo.m != RfcBase.ReturnCodeEx.RFC_OK)
                        {
                            throw this.CreateErrorWithInfo(802, "Get type ptInt1 parameter value error, parameter name: " + param.ary + ".", ref errorInfo);
                        }
                        param.b.K((int)byteValue);
                        break;
                    }
                case 2:
                case 7:
                    {
                        double doubleValue = 0.0;
                        rc = this.Q(functionName, category, functionHandle, param.ary, ref doubleValue, ref errorInfo);
                        if (rc != RfcBase.ReturnCodeEx.RFC_OK || errorInfo.m != RfcBase.ReturnCodeEx.RFC_OK)
                        {
                            throw this.CreateErrorWithInfo(802, "Get parameter value error, parameter name: " + param.ary + ".", ref errorInfo);
                        }
                        param.b.M(doubleValue.ToString());
                        break;
                    }
                case 0x17:
                    {
                        byte[] decimalBytes = new byte[8];
                        rc = this.j(functionName, category, functionHandle, param.ary, decimalBytes, ref errorInfo);
                        if (rc != RfcBase.ReturnCodeEx.RFC_OK || errorInfo.m != RfcBase.ReturnCodeEx.RFC_OK)
                        {
                            throw this.CreateErrorWithInfo(802, "Get parameter value error, parameter name: " + param.ary + ".", ref errorInfo);
                        }
                        param.b.f(decimalBytes);
                        break;
                    }
                case 0x18:
                    {
                        byte[] decimalBytes = new byte[0x10];
                        rc = this.I(functionName, category, functionHandle, param.ary, decimalBytes, ref errorInfo);
                        if (rc != RfcBase.ReturnCodeEx.RFC_OK || errorInfo.m != RfcBase.ReturnCodeEx.RFC_OK)
                        {
                            throw this.CreateErrorWithInfo(802, "Get parameter value error, parameter name: " + param.ary + ".", ref errorInfo);
                        }
                        param.b.f(decimalBytes);
                        break;
                    }
                case 5:
                    {
                        if (param.asb != -1)
                        {
                            AbapTable table = this.GetTable(param.asb);
                            table.s(functionName, category, this, functionHandle, false, true);
                        }
                        break;
                    }
                case 0x11:
                    {
                        if (param.asb != -1)
                        {
                            AbapTable table = this.GetTable(param.asb);
                            table.s(functionName, category, this, functionHandle, false, false);
                        }
                        break;
                    }
                case 14:
                    {
                        break;
                    }
                case 0:
                case 1:
                case 3:
                case 6:
                case 0x1d:
                case 30:
                    {
                        // The char buffer holds asa * 2 + 1 characters, so asa 10 allows 21. Only
                        // the length the call reports is kept.
                        string buffer = new string(new char[(param.asa * 2) + 1]);
                        uint length = 0;
                        rc = this.o(functionName, category, functionHandle, param.ary, buffer, (uint)buffer.Length, ref length, ref errorInfo);
                        if (rc != RfcBase.ReturnCodeEx.RFC_OK || errorInfo.m != RfcBase.ReturnCodeEx.RFC_OK)
                        {
                            throw this.CreateErrorWithInfo(802, "Get parameter value error, parameter name: " + param.ary + ".", ref errorInfo);
                        }
                        param.b.H(buffer, (int)length);
                        if (param.arz == 6)
                        {
                            // Uses the same zero stripping as ReadParamValue's type-6 case,
                            // comparing z(0) with '0' while P() is above 1.
                            while ((param.b.z(0) == '0') && (param.b.P() > 1))
                            {
                                param.b.H(1);
                            }
                        }
                        break;
                    }
                default:
                    {
                        byte[] buffer = new byte[param.asa];
                        uint length = 0;
                        rc = this.I(functionName, category, functionHandle, param.ary, buffer, (uint)param.asa, ref length, ref errorInfo);
                        if ((rc != RfcBase.ReturnCodeEx.RFC_OK) || (errorInfo.m != RfcBase.ReturnCodeEx.RFC_OK))
                        {
                            throw this.CreateErrorWithInfo(802, "Get parameter value error, parameter name: " + param.ary + ".", ref errorInfo);
                        }
                        param.b.S(buffer, (int)length);
                        break;
                    }
            }
        }
        /// <summary>
        /// Loads a table's columns from RFC_GET_UNICODE_STRUCTURE. TABNAME and SKIP_UCS_4_INFO =
        /// "X" are sent, two 4-byte lengths B1_TABLENGTH and B2_TABLENGTH come back, and FIELDS
        /// arrives with I(0x60) bytes per row. A failed call throws 0x322, which AddParamRow
        /// answers by falling back to RetrieveTableStructureEx. Field offset, length, decimals and
        /// type are read from fixed positions in each row, and the positions depend on aeb.
        /// </summary>
        private void RetrieveTableStructure(string structureName, AbapTable table)
        {
            try
            {
                this.ImportDescriptors[0].e = NativeMarshal.M("TABNAME", this.aeb);
                this.ImportDescriptors[0].alg = (uint)"TABNAME".Length;
                this.ImportDescriptors[0].q = 0u;
                this.ImportDescriptors[0].alh = NativeMarshal.M(structureName, this.aeb);
                this.ImportDescriptors[0].O = (uint)NativeMarshal.t(structureName, this.aeb);
                this.ImportDescriptors[1].e = NativeMarshal.M("SKIP_UCS_4_INFO", this.aeb);
                this.ImportDescriptors[1].alg = (uint)"SKIP_UCS_4_INFO".Length;
                this.ImportDescriptors[1].q = 0u;
                this.ImportDescriptors[1].alh = NativeMarshal.M("X", this.aeb);
                this.ImportDescriptors[1].O = (uint)NativeMarshal.t("X", this.aeb);
                this.ImportDescriptors[2].e = IntPtr.Zero;
                this.ExportDescriptors[0].e = NativeMarshal.M("B1_TABLENGTH", this.aeb);
                this.ExportDescriptors[0].alg = (uint)"B1_TABLENGTH".Length;
                this.ExportDescriptors[0].q = 8u;
                this.ExportDescriptors[0].alh = Marshal.AllocCoTaskMem(4);
                this.ExportDescriptors[0].O = 4u;
                this.ExportDescriptors[1].e = NativeMarshal.M("B2_TABLENGTH", this.aeb);
                this.ExportDescriptors[1].alg = (uint)"B2_TABLENGTH".Length;
                this.ExportDescriptors[1].q = 8u;
                this.ExportDescriptors[1].alh = Marshal.AllocCoTaskMem(4);
                this.ExportDescriptors[1].O = 4u;
                this.ExportDescriptors[2].e = IntPtr.Zero;
                IntPtr fieldsTable = SA("FIELDS", (uint)this.I(0x60), 0u);
                if (fieldsTable == IntPtr.Zero)
                {
                    throw this.BuildException(0x329, "Unable to create internal table");
                }
                this.TableDescriptors[0].r = NativeMarshal.M("FIELDS", this.aeb);
                this.TableDescriptors[0].i = (uint)"FIELDS".Length;
                this.TableDescriptors[0].W = 0u;
                this.TableDescriptors[0].t = (uint)this.I(0x60);
                this.TableDescriptors[0].p = fieldsTable;
                this.TableDescriptors[0].alj = default(RfcNative.ByteFlag);
                this.TableDescriptors[0].o = 0;
                this.TableDescriptors[1].r = IntPtr.Zero;
                string exceptionText = null;
                this.LogCallEvent("RetrieveTableStructure", "RFC_GET_UNICODE_STRUCTURE", 0);
                long elapsed = 0L;
                if (this.S())
                {
                    elapsed = RfcBase.M();
                }
                RfcBase.ReturnCode rc = this.G(this.ConnectionHandle, "RFC_GET_UNICODE_STRUCTURE", ref this.ImportDescriptors, ref this.ExportDescriptors, ref this.TableDescriptors, ref exceptionText);
                if (this.S())
                {
                    elapsed = (RfcBase.M() - elapsed);
                    this.H("Classic RFC Invoke Function ", "RFC_GET_UNICODE_STRUCTURE", elapsed);
                }
                this.LogCallEvent("RetrieveTableStructure", "RFC_GET_UNICODE_STRUCTURE", 1);
                if (rc != RfcBase.ReturnCode.RFC_OK)
                {
                    TextBuffer message = new TextBuffer();
                    message.Ac("Error retrieving table structure: ");
                    message.iQ(exceptionText);
                    throw this.BuildException(0x322, message.I());
                }
                // B1_TABLENGTH is used by default and replaced by B2_TABLENGTH when aeb is set,
                // matching the wider row layout read below.
                int tableLength = Marshal.ReadInt32(this.ExportDescriptors[0].alh);
                if (this.aeb)
                {
                    tableLength = Marshal.ReadInt32(this.ExportDescriptors[1].alh);
                }
                table.H(tableLength);
                for (uint row = 1; ; row++)
                {
                    IntPtr fieldRow = wP(this.TableDescriptors[0].p, row);
                    if (fieldRow == IntPtr.Zero)
                    {
                        break;
                    }
                    TextBuffer fieldName = new TextBuffer();
                    fieldName.Ac(NativeMarshal.P(fieldRow, this.I(30), this.I(30), this.aeb));
                    fieldName.W();
                    int offset;
                    int length;
                    int decimals;
                    char fieldType;
                    if (!this.aeb)
                    {
                        offset = NativeMarshal.Y(fieldRow, 0x48, this.IntType, false);
                        length = NativeMarshal.Y(fieldRow, 0x4C, this.IntType, false);
                        decimals = NativeMarshal.Y(fieldRow, 0x44, this.IntType, false);
                        fieldType = NativeMarshal.B(fieldRow, 0x40, false);
                    }
                    else
                    {
                        offset = NativeMarshal.Y(fieldRow, 140, this.IntType, true);
                        length = NativeMarshal.Y(fieldRow, 0x90, this.IntType, true);
                        decimals = NativeMarshal.Y(fieldRow, 0x80, this.IntType, true);
                        fieldType = NativeMarshal.B(fieldRow, 0x7C, true);
                    }
                    // Each field is reported to b with the structure name and added as a column
                    // with an empty prefix.
                    this.b(structureName, fieldName.I(), offset, length, decimals, fieldType);
                    table.b(fieldName.I(), offset, length, decimals, fieldType, "");
                }
            }
            finally
            {
                // The general FreeDescriptors and FreeInternalTables clear every slot, so this
                // lookup leaves all descriptor arrays and internal tables empty whether it
                // succeeded or threw.
                this.FreeDescriptors(ref this.ExportDescriptors);
                this.FreeDescriptors(ref this.ImportDescriptors);
                this.FreeInternalTables();
            }
        }
        /// <summary>
        /// Loads a table's columns from DDIF_FIELDINFO_GET. TABNAME, ALL_TYPES = "X" and a one-byte
        /// UCLEN are sent. The exports are three fixed-size work areas plus LINES_DESCR behind a
        /// pointer cell, and the tables are DFIES_TAB and FIXED_VALUES. The row length is read from
        /// the X030L_WA work area, and the field rows are handed to ParseFieldInfo. A failure to
        /// create either table throws 809, and a failed call throws 802.
        /// </summary>
        private void RetrieveTableStructureEx(string structureName, AbapTable table)
        {
            try
            {
                this.ImportDescriptors[0].e = NativeMarshal.M("TABNAME", this.aeb);
                this.ImportDescriptors[0].alg = (uint)"TABNAME".Length;
                this.ImportDescriptors[0].q = 0;
                this.ImportDescriptors[0].alh = NativeMarshal.M(structureName, this.aeb);
                this.ImportDescriptors[0].O = (uint)NativeMarshal.t(structureName, this.aeb);
                this.ImportDescriptors[1].e = NativeMarshal.M("ALL_TYPES", this.aeb);
                this.ImportDescriptors[1].alg = (uint)"ALL_TYPES".Length;
                this.ImportDescriptors[1].q = 0;
                this.ImportDescriptors[1].alh = NativeMarshal.M("X", this.aeb);
                this.ImportDescriptors[1].O = (uint)NativeMarshal.t("X", this.aeb);
                this.ImportDescriptors[2].e = NativeMarshal.M("UCLEN", this.aeb);
                this.ImportDescriptors[2].alg = (uint)"UCLEN".Length;
                this.ImportDescriptors[2].q = 4;
                // UCLEN is a single byte, sent as type 4, holding 2 when aeb is set and 1
                // otherwise.
                this.ImportDescriptors[2].alh = NativeMarshal.M(this.aeb ? ("\u0002") : ("\u0001"), false);
                this.ImportDescriptors[2].O = 1;
                this.ImportDescriptors[3].e = IntPtr.Zero;
                this.ExportDescriptors[0].e = NativeMarshal.M("X030L_WA", this.aeb);
                this.ExportDescriptors[0].alg = (uint)"X030L_WA".Length;
                this.ExportDescriptors[0].q = 0u;
                this.ExportDescriptors[0].alh = Marshal.AllocCoTaskMem(this.I(147));
                this.ExportDescriptors[0].O = (uint)this.I(147);
                this.ExportDescriptors[1].e = NativeMarshal.M("DDOBJTYPE", this.aeb);
                this.ExportDescriptors[1].alg = (uint)"DDOBJTYPE".Length;
                this.ExportDescriptors[1].q = 0u;
                this.ExportDescriptors[1].alh = Marshal.AllocCoTaskMem(this.I(31));
                this.ExportDescriptors[1].O = (uint)this.I(31);
                this.ExportDescriptors[2].e = NativeMarshal.M("DFIES_WA", this.aeb);
                this.ExportDescriptors[2].alg = (uint)"DFIES_WA".Length;
                this.ExportDescriptors[2].q = 0u;
                this.ExportDescriptors[2].alh = Marshal.AllocCoTaskMem(this.I(671));
                this.ExportDescriptors[2].O = (uint)this.I(671);
                this.ExportDescriptors[3].e = NativeMarshal.M("LINES_DESCR", this.aeb);
                this.ExportDescriptors[3].alg = (uint)"LINES_DESCR".Length;
                // LINES_DESCR is type 28 (0x1c) and uses the same pointer-cell layout
                // FillParamValue builds for that type: alh holds a zero pointer and O starts at 0.
                this.ExportDescriptors[3].q = 28u;
                IntPtr linesPointer = IntPtr.Zero;
                this.ExportDescriptors[3].alh = Marshal.AllocCoTaskMem((int)IntPtr.Size);
                Marshal.WriteIntPtr(this.ExportDescriptors[3].alh, linesPointer);
                this.ExportDescriptors[3].O = 0u;
                this.ExportDescriptors[4].e = IntPtr.Zero;
                IntPtr fieldInfoTable = SA("DFIES_TAB", (uint)this.I(671), 0u);
                if (fieldInfoTable == IntPtr.Zero)
                {
                    throw this.BuildException(809, "Unable to create internal table");
                }
                this.TableDescriptors[0].r = NativeMarshal.M("DFIES_TAB", this.aeb);
                this.TableDescriptors[0].i = (uint)"DFIES_TAB".Length;
                this.TableDescriptors[0].W = 0u;
                this.TableDescriptors[0].t = (uint)this.I(671);
                this.TableDescriptors[0].p = fieldInfoTable;
                this.TableDescriptors[0].alj = default(RfcNative.ByteFlag);
                this.TableDescriptors[0].o = 0;
                IntPtr fixedValuesTable = SA("FIXED_VALUES", (uint)this.I(83), 0u);
                if (fixedValuesTable == IntPtr.Zero)
                {
                    throw this.BuildException(809, "Unable to create internal table");
                }
                this.TableDescriptors[1].r = NativeMarshal.M("FIXED_VALUES", this.aeb);
                this.TableDescriptors[1].i = (uint)"FIXED_VALUES".Length;
                this.TableDescriptors[1].W = 0u;
                this.TableDescriptors[1].t = (uint)this.I(83);
                this.TableDescriptors[1].p = fixedValuesTable;
                this.TableDescriptors[1].alj = default(RfcNative.ByteFlag);
                this.TableDescriptors[1].o = 0;
                this.TableDescriptors[2].r = IntPtr.Zero;
                string exceptionText = null;
                this.LogCallEvent("RetrieveTableStructureEx", "DDIF_FIELDINFO_GET", 0);
                long elapsed = 0L;
                if (this.S())
                {
                    elapsed = RfcBase.M();
                }
                RfcBase.ReturnCode rc = this.G(this.ConnectionHandle, "DDIF_FIELDINFO_GET", ref this.ImportDescriptors, ref this.ExportDescriptors, ref this.TableDescriptors, ref exceptionText);
                if (this.S())
                {
                    elapsed = (RfcBase.M() - elapsed);
                    this.H("Classic RFC Invoke Function ", "DDIF_FIELDINFO_GET", elapsed);
                }
                this.LogCallEvent("RetrieveTableStructureEx", "DDIF_FIELDINFO_GET", 1);
                if (rc != RfcBase.ReturnCode.RFC_OK)
                {
                    TextBuffer message = new TextBuffer();
                    message.Ac("Error retrieving table structure: ");
                    message.iQ(exceptionText);
                    throw this.BuildException(802, message.I());
                }
                List<IntPtr> fieldRows = new List<IntPtr>();
                List<IntPtr> nestedRows = new List<IntPtr>();
                int startIndex = 0;
                int nestedIndex = 0;
                bool isLineType = NativeMarshal.B(this.ExportDescriptors[0].alh, this.aeb ? 172 : 99, false) == 'L';
                // The row length is read from X030L_WA at offset 164 or 91, depending on aeb, and
                // is always read with 1 in the IntType position rather than this.IntType.
                int tableLength = NativeMarshal.Y(this.ExportDescriptors[0].alh, this.aeb ? 164 : 91, 1, false);
                table.H(tableLength);
                for (uint row = 1; ; row++)
                {
                    IntPtr fieldRow = wP(this.TableDescriptors[0].p, row);
                    if (fieldRow == IntPtr.Zero)
                    {
                        break;
                    }
                    fieldRows.Add(fieldRow);
                }
                // When DFIES_TAB returns no rows, the single DFIES_WA work area is parsed as the
                // only field.
                if (fieldRows.Count <= 0)
                {
                    fieldRows.Add(this.ExportDescriptors[2].alh);
                }
                // Parsing starts at row 0 with no prefix.
                this.ParseFieldInfo(fieldRows, startIndex, nestedRows, nestedIndex, table, null, 0, 1);
            }
            finally
            {
                this.FreeDescriptors(ref this.ExportDescriptors);
                this.FreeDescriptors(ref this.ImportDescriptors);
                this.FreeInternalTables();
            }
        }
        /// <summary>
        /// Adds one column per field row, from index to the end of fieldRows. Numbers are stored as
        /// text in the row and converted with ValueCodec.qo. A structure component ('S') of type
        /// 0x11 adds no column itself: it only sets the prefix and the end offset for the fields
        /// inside it. An empty list or an index past the end returns without change.
        /// </summary>
        private void ParseFieldInfo(List<IntPtr> fieldRows, int index, List<IntPtr> nestedRows, int nestedIndex, AbapTable table, string prefix, int level, int depth)
        {
            if (fieldRows.Count <= 0 || index >= fieldRows.Count)
            {
                return;
            }
            TextBuffer structurePrefix = new TextBuffer();
            int structureEnd = 0;
            do
            {
                IntPtr fieldRow = fieldRows[index];
                TextBuffer fieldName = new TextBuffer();
                fieldName.Ac(NativeMarshal.P(fieldRow, this.aeb ? 0x3C : 30, this.I(30), this.aeb));
                fieldName.W();
                // The component type, data type, name and numeric fields are all read at fixed
                // positions, and each position depends on aeb.
                char componentType = this.aeb ? NativeMarshal.B(fieldRow, 0x430, false) : NativeMarshal.B(fieldRow, 0x218, false);
                char dataType = NativeMarshal.B(fieldRow, this.aeb ? 378 : 189, false);
                int typeCode = this.GetParamTypeCode(dataType);
                // A data type that GetParamTypeCode cannot map is checked against the row's object
                // type: "STRU" becomes 'u' with code 17, "TTYP" becomes 'h' with code 5, and
                // anything else stays at -1.
                if (typeCode == -1)
                {
                    TextBuffer objectType = new TextBuffer();
                    objectType.Ac(NativeMarshal.P(fieldRow, this.aeb ? 370 : 185, this.I(4), this.aeb));
                    objectType.W();
                    if (objectType.Ai("STRU"))
                    {
                        dataType = 'u';
                        typeCode = 17;
                    }
                    else if (objectType.Ai("TTYP"))
                    {
                        dataType = 'h';
                        typeCode = 5;
                    }
                }
                TextBuffer number = new TextBuffer();
                number.Ac(NativeMarshal.P(fieldRow, this.aeb ? 130 : 65, this.I(6), this.aeb));
                number.W();
                int offset = (int)ValueCodec.qo(number.I());
                number.Ac(NativeMarshal.P(fieldRow, this.aeb ? 322 : 161, this.I(6), this.aeb));
                number.W();
                int length = (int)ValueCodec.qo(number.I());
                number.Ac(NativeMarshal.P(fieldRow, this.aeb ? 334 : 167, this.I(6), this.aeb));
                number.W();
                int internalLength = (int)ValueCodec.qo(number.I());
                number.Ac(NativeMarshal.P(fieldRow, this.aeb ? 358 : 179, this.I(6), this.aeb));
                number.W();
                int decimals = (int)ValueCodec.qo(number.I());
                // For example, structure ADDR at offset 10 with an internal length of 20 sets
                // structureEnd to 30. Fields at offsets 10 to 29 then carry the prefix ADDR.
                if (typeCode == 0x11)
                {
                    if (componentType == 'S')
                    {
                        structurePrefix.AD(fieldName);
                        structureEnd = offset + internalLength;
                        // continue inside a do-while jumps to the loop condition, so ++index still
                        // moves past the structure row.
                        continue;
                    }
                }
                else if (typeCode != 5)
                {
                    // Under aeb, fields that are neither structures nor type 5 use the internal
                    // length in place of the length column.
                    if (this.aeb)
                    {
                        length = internalLength;
                    }
                }
                // The first field at or past structureEnd ends the structure, so in the ADDR
                // example a field at offset 30 clears the prefix before it is added.
                if (offset >= structureEnd)
                {
                    structurePrefix.U();
                }
                table.b(fieldName.I(), offset, length, decimals, dataType, structurePrefix.I());
            }
            while ((++index) < fieldRows.Count);
        }

        /// <summary>
        /// -1 means "no row". The constructor's ResetState sets it to -1. SelectTable,
        /// ReadInternalTables and WriteOutputParams set it to 0 or -1 from the selected table's row
        /// count.
        /// </summary>
        protected internal int CurrentRow;

        /// <summary>
        /// When false, ReadInternalTables still hands every row to OnLogData but does not append
        /// any to its table.
        /// </summary>
        private bool ParseTables = true;

        /// <summary>
        /// -1 means "no table selected", which CheckTableSelected treats as out of range.
        /// </summary>
        protected internal int CurrentTableIndex = -1;

        /// <summary>
        /// Held in seconds; SetTimeout converts it to milliseconds for Jd.
        /// </summary>
        private int Timeout = 60;
        protected internal ConnectionParameters ConnectionParams = new ConnectionParameters();
        protected internal ConnectionAttributeSet ConnectionAttributes = new ConnectionAttributeSet();
        /// <summary>
        /// The first TableParamCount entries are the function's TABLES parameters. Tables linked to
        /// structure and table-type parameters follow them, reached through the index stored in the
        /// parameter.
        /// </summary>
        protected internal RowCollection Tables = new RowCollection();
        protected internal RowCollection ImportParameters = new RowCollection();
        protected internal RowCollection ExportParameters = new RowCollection();
        /// <summary>
        /// 0 selects the direct call and 1 the transaction-id path; SetTransactionMode accepts
        /// nothing else.
        /// </summary>
        protected internal int TransactionMode = 0;
        /// <summary>
        /// Either empty or 25 characters long, the only lengths both invoke paths accept.
        /// </summary>
        protected internal TextBuffer TransactionId = new TextBuffer();
        /// <summary>
        /// -1 until it is set to 0 or 1 through SetConfigParameter or by ConnectClassic's
        /// TREX_GET_ENDIAN probe.
        /// </summary>
        protected internal int IntType = -1;
        protected internal bool NonUnicodeMode = false;
        protected internal bool IncludeColumnStrings = false;
        /// <summary>
        /// The number of leading entries in Tables that BuildInternalTables, ReadInternalTables and
        /// the handle readers and writers walk.
        /// </summary>
        protected internal int TableParamCount = 0;

        /// <summary>
        /// Static zero handle that InvokeClassicFunction and LoadNetWeaverFunctionDescription
        /// compare ConnectionHandle against. It is never assigned in this class.
        /// </summary>
        protected internal static IntPtr ZeroHandle = IntPtr.Zero;
        /// <summary>
        /// Zero means "not connected" to every check in this class. Disconnect, Abort and the
        /// finalizer zero it after releasing the handle.
        /// </summary>
        public IntPtr ConnectionHandle = ZeroHandle;

        /// <summary>
        /// The Build methods reject 256 or more entries, so with 257 slots a zeroed terminator
        /// always fits after the last filled slot.
        /// </summary>
        protected RfcNative.ParamDescriptor[] ImportDescriptors = new RfcNative.ParamDescriptor[257];
        protected RfcNative.ParamDescriptor[] ExportDescriptors = new RfcNative.ParamDescriptor[257];
        protected RfcNative.TableDescriptor[] TableDescriptors = new RfcNative.TableDescriptor[257];

        /// <summary>
        /// Set by LoadNetWeaverFunctionDescription. InvokeNetWeaverFunction refuses to run while it
        /// is zero.
        /// </summary>
        protected IntPtr FunctionDescHandle = IntPtr.Zero;
        /// <summary>
        /// A per-call handle created in InvokeNetWeaverFunction from FunctionDescHandle and passed
        /// to wE when the call ends or fails.
        /// </summary>
        protected IntPtr FunctionHandle = IntPtr.Zero;
    }
}
