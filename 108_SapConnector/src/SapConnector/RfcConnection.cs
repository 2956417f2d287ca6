/*
 * Wraps one native remote-function-call connection and drives it through one of two bindings that
 * UpdateConnectionType picks from the connection type. The classic binding works through fixed
 * arrays of import, export and table descriptors; the NetWeaver binding works through function and
 * type handles. A caller connects, loads a function's interface into ImportParameters,
 * ExportParameters and Tables, fills values, calls, then reads results back from those same lists.
 * The descriptor arrays are shared scratch state: calls and metadata lookups fill them, end each
 * list with a zero Name and free them afterwards, so calls must not overlap. Table and row cursors
 * choose what GetRows returns.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;
using System.Runtime.InteropServices;


namespace SapConnector {
#region Connection

    /// <summary>
    /// Gets the native entry points (the Invoke* calls), the inherited useSapnwrfc and
    /// libraryUnicode flags, logging and timing from RfcNativeBinding. The class decides which
    /// entry points to call and in what order, and converts values between ParameterDescriptor or
    /// DataTable2 objects and native memory. Most public methods throw RfcException with a numeric
    /// code, such as 807 when not connected or 802 when a native call fails.
    /// </summary>
    internal class RfcConnection : RfcNativeBinding {

        /// <summary>
        /// Row cursor inside the selected table. -1 means no row is selected, and then GetRows
        /// returns the table's column metadata instead of a row's values. SelectTable,
        /// ExtractOutputTables and ReceiveParameters put it on row 0 when the selected table has
        /// rows, else on -1.
        /// </summary>
        protected internal int CurrentRowIndex;

        /// <summary>
        /// When false, ExtractOutputTables still passes every received row to HandleReceivedData
        /// but does not load it into the DataTable2, so the tables stay empty after the call. It is
        /// read and written through the ParseTables property, and ResetState sets it back to true.
        /// </summary>
        private bool parseTables = true;

        /// <summary>
        /// Index into Tables of the selected table, or -1 when there is none. Methods that read
        /// through it check it with ValidateCurrentTable or IsValidTableIndex first, because
        /// GetCurrentTable does no bounds check of its own.
        /// </summary>
        protected internal int CurrentTableIndex = -1;

        /// <summary>
        /// Timeout in seconds. It is 60 until changed, and ResetState restores 60. ConnectClassic
        /// pushes it to the classic library with force before it opens the connection.
        /// </summary>
        private int timeout = 60;

        /// <summary>
        /// Logon values. ConnectClassic turns them into one logon string and ConnectNetWeaver into
        /// a name/value array. UpdateConnectionType reads the connection type from them to choose
        /// the binding.
        /// </summary>
        protected internal ConnectionParameters ConnectionSettings = new ConnectionParameters();

        /// <summary>
        /// Filled by GetAttributesClassic or GetAttributesNetWeaver, and each of them clears it
        /// first.
        /// </summary>
        protected internal ConnectionAttributes2 ConnectionAttributes = new ConnectionAttributes2();

        /// <summary>
        /// DataTable2 items in a fixed order. The first TableCount entries are table parameters.
        /// After them come the tables built for structure and nested-table parameters, and each
        /// ParameterDescriptor keeps its table's position in Scale. Reordering or removing entries
        /// breaks those links.
        /// </summary>
        protected internal ObjectList Tables = new ObjectList();

        /// <summary>
        /// Input values for the next call, as ParameterDescriptor items in interface order. The
        /// classic path turns them into ImportDescriptors; the NetWeaver path sets them on the
        /// function handle through FillParameter.
        /// </summary>
        protected internal ObjectList ImportParameters = new ObjectList();

        /// <summary>
        /// Output values in the same form. On the classic path PrepareExportParameters sizes
        /// receive buffers for them before the call, and ExtractExportParameters fills them after
        /// it.
        /// </summary>
        protected internal ObjectList ExportParameters = new ObjectList();

        /// <summary>
        /// 0 sends calls straight through. 1 routes them through a transaction named by
        /// TransactionId, which is created on demand when it is empty. SetTransactionMode accepts
        /// only these two values.
        /// </summary>
        protected internal int TransactionMode = 0;

        /// <summary>
        /// Either empty or exactly 25 characters. SetTransactionId and both call paths enforce that
        /// length before a transactional call.
        /// </summary>
        protected internal TextBuffer3 TransactionId = new TextBuffer3();

        /// <summary>
        /// -1 until set. The IntType property accepts only 0 or 1, and ConnectClassic detects a
        /// value through TREX_GET_ENDIAN while it is outside that range. It goes to the DataTable2
        /// objects built by ResizeTables, GetFunctionInfo and AddParameterRow as their decimal
        /// places, and to the integer readers used on metadata rows.
        /// </summary>
        protected internal int IntType = -1;

        /// <summary>
        /// When true, AddParameterRow skips the structure lookups. CheckTableStructureIsLineType
        /// then builds the columns itself from the FIELDS rows of RFC_GET_STRUCTURE_DEFINITION.
        /// </summary>
        protected internal bool NonUnicodeMode = false;

        /// <summary>
        /// Only read and written through its accessors and the IncludeColumnStr property.
        /// </summary>
        protected internal bool IncludeColumnStr = false;

        /// <summary>
        /// How many leading entries of Tables are table parameters. PrepareTables,
        /// ExtractOutputTables, SendParameters and ReceiveParameters loop only up to this count, so
        /// structure tables appended after them are not sent or received as table parameters.
        /// </summary>
        protected internal int TableCount = 0;

        /// <summary>
        /// Native connection handle, where zero means not connected. The call, function-load,
        /// transaction-id and attribute paths throw 807 when it is zero. Disconnect and Abort set
        /// it back to zero after closing.
        /// </summary>
        public nint ConnectionHandle = NullHandle;

        /// <summary>
        /// Classic-path import slots, 257 long. A slot with a zero Name ends the list, both for the
        /// native call and for the loops here. The Prepare methods refuse 256 or more entries, so a
        /// zero slot always remains. Metadata lookups borrow the first slots for their own native
        /// calls.
        /// </summary>
        protected NativeTypes.NativeParameterDescriptor[] ImportDescriptors = new NativeTypes.NativeParameterDescriptor[257];

        /// <summary>
        /// Export slots under the same rules. After a call, ExtractExportParameters reads values
        /// back from them in order.
        /// </summary>
        protected NativeTypes.NativeParameterDescriptor[] ExportDescriptors = new NativeTypes.NativeParameterDescriptor[257];

        /// <summary>
        /// Table slots. PrepareTables writes a zero Name after each slot it fills, and FreeTables
        /// stops at the first zero Name.
        /// </summary>
        protected NativeTypes.NativeTableDescriptor[] TableDescriptors = new NativeTypes.NativeTableDescriptor[257];

        /// <summary>
        /// Function description set by LoadFunctionNetWeaver. InvokeNetWeaverFunction creates a
        /// fresh function handle from it on each call and refuses to run while it is zero.
        /// </summary>
        protected nint FunctionDescription = System.IntPtr.Zero;

        /// <summary>
        /// Handle for the NetWeaver call in progress. It is created at the start of
        /// InvokeNetWeaverFunction, and destroyed after a successful call and after each failed
        /// native step that follows its creation.
        /// </summary>
        protected nint FunctionHandle = System.IntPtr.Zero;

        /// <summary>
        /// Builds an empty, unconnected instance. ResetState is called with false because there is
        /// no connection to close yet.
        /// </summary>
        public RfcConnection(object parent, object context) : base(parent, context) {
            ResetState(false);
            TransactionMode = 0;
            NonUnicodeMode = false;
            ConnectionHandle = IntPtr.Zero;
            // Clears table slots 0 to 255, so FreeTables, which stops at the first zero Name,
            // finds nothing to free.
            for (int index = 0; index < 256; index++) {
                TableDescriptors[index].Name = IntPtr.Zero;
                TableDescriptors[index].Handle = IntPtr.Zero;
            }
        }
        /// <summary>
        /// Releases native resources when the object is collected. The classic branch frees table
        /// handles and descriptor memory before closing the connection, because both were made
        /// through the classic library. The NetWeaver branch only closes the connection. Both
        /// branches leave the handle at zero.
        /// </summary>
        ~RfcConnection() {
            if (!useSapnwrfc) {
                FreeTables();
                FreeDescriptors(ref ExportDescriptors);
                FreeDescriptors(ref ImportDescriptors);
                if (ConnectionHandle != IntPtr.Zero) {
                    this.InvokeClose(ConnectionHandle);
                }
                ConnectionHandle = IntPtr.Zero;
            } else {
                NativeTypes.NativeErrorInfo errorInfo = new NativeTypes.NativeErrorInfo();
                if (ConnectionHandle != IntPtr.Zero) {
                    InvokeCloseConnection(ConnectionHandle, ref errorInfo);
                }
                ConnectionHandle = IntPtr.Zero;
            }
        }

        public ConnectionParameters GetConnectionSettings() {
            ConnectionParameters settings = ConnectionSettings;
            return settings;
        }

        public ObjectList GetImportParameters() {
            ObjectList parameters = ImportParameters;
            return parameters;
        }

        public ObjectList GetExportParameters() {
            ObjectList parameters = ExportParameters;
            return parameters;
        }

        /// <summary>
        /// The classic branch sends the value to the library whenever force is true or IsConnected
        /// reports a live connection; otherwise it only stores it. The NetWeaver branch always only
        /// stores it. A library refusal throws 802 with the last classic error attached, and in
        /// that case the stored value is not updated.
        /// </summary>
        public void SetTimeout(int seconds, bool force) {
            RfcNativeBinding.RfcResult result;
            if (!useSapnwrfc) {
                if (force || (!force && IsConnected())) {
                    base.GetTimeout();
                    // The classic library takes milliseconds, so 30 seconds becomes 30000.
                    result = InvokeAcceptExt(seconds * 1000);
                    if (result != RfcNativeBinding.RfcResult.rfcOK) {
                        throw CreateException(802, "Failed to set the timeout on the RFC system.");
                    }
                }
            }
            // Stored in every successful case, so a value set while disconnected takes effect when
            // ConnectClassic applies it with force.
            timeout = seconds;
        }

        public int GetTimeout() {
            int seconds = timeout;
            return seconds;
        }

        /// <summary>
        /// Returns 0 on success. Any mode other than 0 or 1 throws 804 and leaves the current mode
        /// unchanged.
        /// </summary>
        public int SetTransactionMode(int mode) {
            int result;
            if (mode == 0 || mode == 1) {
                TransactionMode = mode;
            }
            else {
                throw new RfcException(804, "Invalid TransactionMode.");
            }
            result = 0;
            return result;
        }

        public int GetTransactionMode() {
            int mode = TransactionMode;
            return mode;
        }

        /// <summary>
        /// An empty id clears the stored one, so the next transactional call creates a fresh id.
        /// Any other length than 25 throws 812: "ABC" fails, while a 25-character id is stored as
        /// given. Returns whatever TextBuffer3.SetText returns.
        /// </summary>
        public int SetTransactionId(string id) {
            int result;
            if (!id.Equals("") && id.Length != 25) {
                throw new RfcException(812, "Invalid transaction id, the length of transaction id must be " + 25 + ".");
            }
            result = TransactionId.SetText(id);
            return result;
        }

        public bool GetIncludeColumnStr() {
            bool include = IncludeColumnStr;
            return include;
        }

        public void SetIncludeColumnStr(bool include) {
            IncludeColumnStr = include;
        }

        /// <summary>
        /// Casts the selected entry without any bounds check, so callers check CurrentTableIndex
        /// first.
        /// </summary>
        protected internal DataTable2 GetCurrentTable() {
            DataTable2 table = (DataTable2)Tables.ItemAt(CurrentTableIndex);
            return table;
        }

        /// <summary>
        /// With quiet true an invalid index gives false; with quiet false it throws 432.
        /// </summary>
        protected internal bool ValidateCurrentTable(bool quiet) {
            bool valid = IsValidTableIndex(CurrentTableIndex, quiet);
            return valid;
        }

        /// <summary>
        /// Valid indexes run from 0 to Tables.GetCount() - 1. With no tables every index fails, -1
        /// included.
        /// </summary>
        protected internal bool IsValidTableIndex(int index, bool quiet) {
            bool valid;
            if (index < 0 || index >= Tables.GetCount()) {
                if (!quiet) {
                    throw new RfcException(432, "Invalid Table Index (out of bounds).");
                }
                valid = false;
            }
            else {
                valid = true;
            }
            return valid;
        }

        public int GetTableCount() {
            int count = Tables.GetCount();
            return count;
        }

        /// <summary>
        /// Returns an empty string when no table is selected, instead of throwing.
        /// </summary>
        public string GetCurrentTableName() {
            string name;
            if (ValidateCurrentTable(true)) {
                name = GetCurrentTable().GetTableName();
            }
            else {
                name = "";
            }
            return name;
        }

        /// <summary>
        /// Throws 432 when index is at or past the table count.
        /// </summary>
        public DataTable2 GetTable(int index) {
            DataTable2 table;
            if (index < GetTableCount()) {
                table = (DataTable2)Tables.GetItem(index);
            }
            else {
                throw new RfcException(432, "Invalid Table Index (out of bounds).");
            }
            return table;
        }

        /// <summary>
        /// Tables added this way get direct set to false.
        /// </summary>
        public void SetTableCount(int count) {
            ResizeTables(count, false);
        }

        /// <summary>
        /// Shrinks the list through SetSize when count is not larger than the current size.
        /// Otherwise it appends new tables that take the current libraryUnicode as padding, IntType
        /// as decimal places and the given direct flag. Tables already in the list keep their
        /// settings and rows.
        /// </summary>
        protected internal void ResizeTables(int count, bool direct) {
            int missing;
            if (count <= Tables.GetCount()) {
                Tables.SetSize(count);
            }
            else {
                // The post-decrement runs the body exactly count - GetCount() times. With count 3
                // and one existing table, two tables are appended.
                for (missing = count - Tables.GetCount(); missing-- > 0;) {
                    DataTable2 table = new DataTable2();
                    table.SetPadded(libraryUnicode);
                    table.SetDecimalPlaces(IntType);
                    table.SetDirect(direct);
                    Tables.Append(table);
                }
            }
        }

        /// <summary>
        /// Moves both cursors: the table cursor to index, and the row cursor to row 0 when that
        /// table has rows, else to -1.
        /// </summary>
        public void SelectTable(int index) {
            // Throws on a bad index before either cursor changes.
            IsValidTableIndex(index, false);
            CurrentTableIndex = index;
            CurrentRowIndex = GetRowCount() > 0 ? 0 : -1;
        }

        /// <summary>
        /// Checks that the row exists in the selected table without moving CurrentRowIndex;
        /// SetCurrentRow is the method that moves it.
        /// </summary>
        public void SelectRow(int row) {
            ValidateCurrentTable(false);
            GetCurrentTable().CheckRowIndex(row);
        }

        /// <summary>
        /// Passes count to EnsureRowCount on the selected table. ExtractOutputTables and
        /// ReadExportParameter call EnsureRowCount(0) before loading rows, and structure tables get
        /// EnsureRowCount(1).
        /// </summary>
        public void SetRowSelection(int count) {
            ValidateCurrentTable(false);
            GetCurrentTable().EnsureRowCount(count);
        }

        /// <summary>
        /// -1 skips validation so the row cursor can always be cleared. Any other value must pass
        /// SelectRow first.
        /// </summary>
        public void SetCurrentRow(int row) {
            if (row != -1) {
                SelectRow(row);
            }
            CurrentRowIndex = row;
        }

        /// <summary>
        /// Returns 0 when no table is selected.
        /// </summary>
        public int GetRowCount() {
            int count;
            if (ValidateCurrentTable(true)) {
                count = GetCurrentTable().GetRowCount();
            }
            else {
                count = 0;
            }
            return count;
        }

        /// <summary>
        /// Answers in one of two ways depending on the row cursor. With a row selected it returns
        /// that row's field list from the DataTable2. With no row selected it returns column
        /// descriptions instead, which the ColumnStr property also indexes into.
        /// </summary>
        public ObjectList GetRows() {
            ObjectList rows;
            // Builds one RfcField per column from the table's name, scale, type code, flags and
            // precision, using the current IntType and libraryUnicode. When no table is selected
            // the list is empty.
            if (CurrentRowIndex == -1) {
                rows = new ObjectList();
                if (ValidateCurrentTable(true)) {
                    DataTable2 table = GetCurrentTable();
                    for (int column = 0; column < table.GetColumnCount(); column++) {
                        rows.Add(new RfcField(table.ReadColumnName(column), table.GetColumnScale(column), table.GetColumnTypeCode(column), IntType, table.GetColumnFlags(column), table.GetColumnPrecision(column), libraryUnicode));
                    }
                }
                return rows;
            }
            // Validates the stored row again, because rows may have been removed since the cursor
            // was set.
            SelectRow(CurrentRowIndex);
            ObjectList currentRows = GetCurrentTable().GetRow(CurrentRowIndex).GetRows();
            return currentRows;
        }

        /// <summary>
        /// Only forwards the name and bytes. length equals the array length, since
        /// ExtractOutputTables builds the array with that size.
        /// </summary>
        private void HandleTableRow(string tableName, byte[] row, int length) {
            HandleReceivedData(tableName, row);
        }

        /// <summary>
        /// Empty hook called once per received table row with the raw bytes, before the row is
        /// parsed. It is still called when ParseTables is false.
        /// </summary>
        public virtual void HandleReceivedData(string tableName, byte[] data) {
        }

        /// <summary>
        /// The answer depends on the binding. The classic branch asks the library about the open
        /// handle; the NetWeaver branch treats any non-zero handle as connected.
        /// </summary>
        public bool IsConnected() {
            NativeTypes.NativeErrorDetail errorDetail;
            bool connected;
            if (!useSapnwrfc) {
                if (ConnectionHandle == NullHandle) {
                    connected = false;
                }
                else {
                    errorDetail = default(NativeTypes.NativeErrorDetail);
                    errorDetail.Message = null;
                    errorDetail.Key = null;
                    errorDetail.Group = 0;
                    // The classic library is asked through InvokeConnect with a zeroed error
                    // detail, and a 0 return counts as connected.
                    connected = InvokeConnect(ConnectionHandle, ref errorDetail) == 0;
                }
            }
            else {
                if (ConnectionHandle == NullHandle) {
                    connected = false;
                }
                else {
                    // The NetWeaver branch relies on the handle alone.
                    connected = true;
                }
            }
            return connected;
        }

        /// <summary>
        /// Chooses the binding from the settings, then opens the connection through
        /// ConnectNetWeaver or ConnectClassic. The Java connection type is rejected before anything
        /// native is touched.
        /// </summary>
        public virtual void Connect() {
            // Must run first: it sets useSapnwrfc and libraryUnicode, which pick the branch below
            // and the string encoding of every later native call.
            UpdateConnectionType();
            if (ConnectionSettings.GetConnectionType() == ConnectionParameters.ConnectionType.Java) {
                throw new RfcException(-1, "Invalid connection type. Java Connector is not supported in this edition.");
            }
            if (useSapnwrfc) {
                ConnectNetWeaver();
            }
            else {
                ConnectClassic();
            }
        }

        /// <summary>
        /// Closes the connection through whichever library opened it, logging before and after.
        /// With no handle it does nothing.
        /// </summary>
        public virtual void Disconnect() {
            NativeTypes.NativeErrorInfo errorInfo;
            if (ConnectionHandle == NullHandle) {
            } else {
                base.GetTimeout();
                // Both branches zero the handle after closing, so a second Disconnect finds
                // NullHandle and does nothing.
                if (useSapnwrfc) {
                    LogMessage("Start disconnecting from server using NetWeaver SDK.");
                    errorInfo = new NativeTypes.NativeErrorInfo();
                    InvokeCloseConnection(ConnectionHandle, ref errorInfo);
                    ConnectionHandle = IntPtr.Zero;
                    LogMessage("Server disconnected using NetWeaver SDK.");
                } else {
                    LogMessage("Start disconnecting from server using Classic RFC SDK.");
                    this.InvokeClose(ConnectionHandle);
                    ConnectionHandle = IntPtr.Zero;
                    LogMessage("Server disconnected using Classic RFC SDK.");
                }
            }
        }

        /// <summary>
        /// Classic branch only: sends message with the abort and zeroes the handle, which skips the
        /// normal close. With no handle it does nothing.
        /// </summary>
        public virtual void Abort(string message) {
            if (!useSapnwrfc) {
                if (ConnectionHandle != IntPtr.Zero) {
                    LogMessage("Start aborting from server using Classic RFC SDK.");
                    InvokeAbort(ConnectionHandle, message);
                    ConnectionHandle = IntPtr.Zero;
                    LogMessage("Server aborted using Classic RFC SDK.");
                }
            }
            else {
                // The NetWeaver branch has no abort here. The call is reported through ReportError
                // with 815, and the handle is left as it was.
                ReportError(815, "This function can only be used with the Classic RFC SDK.");
            }
        }

        /// <summary>
        /// Fills ConnectionAttributes through the binding in use and returns 0 on success.
        /// </summary>
        public virtual int GetAttributes() {
            int result;
            if (useSapnwrfc) {
                result = GetAttributesNetWeaver();
            }
            else {
                result = GetAttributesClassic();
            }
            return result;
        }

        /// <summary>
        /// Disconnects and clears every list, cursor, transaction id, setting and native buffer;
        /// returns 0.
        /// </summary>
        public virtual int Reset() {
            int result = ResetState(true);
            return result;
        }

        /// <summary>
        /// Puts the object back into its initial state. The constructor calls it with false; Reset
        /// calls it with true so an open connection is closed first.
        /// </summary>
        private int ResetState(bool disconnect) {
            int result;
            if (disconnect) {
                // Closing first means the connection handle is gone before the descriptor memory
                // and table handles are freed below.
                Disconnect();
            }
            // The settings are cleared too, so after Reset the logon values must be set again
            // before Connect.
            ConnectionSettings.ResetParameters();
            ConnectionAttributes.Clear();
            Tables.Clear();
            ExportParameters.Clear();
            ImportParameters.Clear();
            CurrentTableIndex = -1;
            CurrentRowIndex = -1;
            TransactionId.Clear();
            // Descriptor and table memory is released after the lists that describe it are
            // emptied.
            FreeDescriptors(ref ImportDescriptors);
            FreeDescriptors(ref ExportDescriptors);
            FreeTables();
            parseTables = true;
            timeout = 60;
            TableCount = 0;
            result = 0;
            return result;
        }

        public override void ReleaseResources() {}

        /// <summary>
        /// Name, value and type only; GetFunctionInfo uses it for the inputs of
        /// RFC_GET_FUNCTION_INTERFACE.
        /// </summary>
        protected internal void AddImport(string name, string value, int type) {
            ImportParameters.Append(new ParameterDescriptor(name, value, type));
        }

        /// <summary>
        /// Full form used when an interface is parsed: tableName is the type name from the
        /// interface, kind the numeric type code, decimals and length the sizes reported for the
        /// parameter, and text its description.
        /// </summary>
        protected internal void AddImportParameter(string name, string value, string tableName, int kind, int decimals, int length, string text) {
            ImportParameters.Append(new ParameterDescriptor(name, value, tableName, kind, decimals, length, text));
        }

        /// <summary>
        /// Takes the same arguments as AddImportParameter and appends to ExportParameters instead.
        /// </summary>
        protected internal void AddExportParameter(string name, string value, string tableName, int kind, int decimals, int length, string text) {
            ExportParameters.Append(new ParameterDescriptor(name, value, tableName, kind, decimals, length, text));
        }

        /// <summary>
        /// Loads the interface of functionName into the parameter lists and Tables. The NetWeaver
        /// binding without expandTableTypes reads the function description directly. Every other
        /// case goes through GetFunctionInfo, which itself calls RFC_GET_FUNCTION_INTERFACE through
        /// CallFunction, so the connection must already be open.
        /// </summary>
        public void LoadFunction(string functionName, bool expandTableTypes, bool reconnect) {
            if (useSapnwrfc && !expandTableTypes) {
               LoadFunctionNetWeaver(functionName);
            }else{
               GetFunctionInfo(functionName, true, expandTableTypes, reconnect);
            }
        }

        /// <summary>
        /// Dispatches by binding. direct and reconnect reach only the classic path;
        /// InvokeNetWeaverFunction takes neither.
        /// </summary>
        public virtual int CallFunction(string functionName, bool direct, bool reconnect) {
            int result;
            if (useSapnwrfc) {
                result = InvokeNetWeaverFunction(functionName);
            } else {
                result = CallFunctionClassic(functionName, direct, reconnect);
            }
            return result;
        }

        /// <summary>
        /// Serves every property this class adds and passes other names to the base class. Each
        /// branch handles both directions: a get returns the value as text, and a set stores the
        /// value from context and returns an empty string. Settings such as the message server,
        /// system id, group and the SNC values go straight into ConnectionSettings, so they apply
        /// on the next Connect.
        /// </summary>
        protected internal override string GetProperty(RfcMetadataContext context) {
            int intValue, index;
            ParameterDescriptor parameter;
            RfcField field;
            string result;
            if (context.IsProperty("ParseTables")) {
                if (context.IsGet()) {
                    // Returns "True" or "False".
                    result = parseTables ? "True" : "False";
                }
                else {
                    parseTables = context.GetBool();
                    result = "";
                }
            }
            else if (context.IsProperty("IntType")) {
                if (context.IsGet()) {
                    result = "" + IntType;
                }
                else {
                    intValue = context.GetInt();
                    // Only 0 and 1 can be stored; -1 only ever appears as the initial value.
                    if (intValue != 0 && intValue != 1) {
                        throw new RfcException(816, "Invalid int type value.");
                    }
                    IntType = intValue;
                    result = "";
                }
            }
            else if (context.IsProperty("MessageServer")) {
                if (context.IsGet()) {
                    // Reads and writes go straight to ConnectionSettings, so a change applies on
                    // the next Connect.
                    result = ConnectionSettings.GetMessageServerHost();
                }
                else {
                    ConnectionSettings.SetMessageServerHost(context.GetString());
                    result = "";
                }
            }
            else if (context.IsProperty("SystemID")) {
                if (context.IsGet()) {
                    result = ConnectionSettings.GetR3Name();
                }
                else {
                    ConnectionSettings.SetR3Name(context.GetString());
                    result = "";
                }
            }
            else if (context.IsProperty("Group")) {
                if (context.IsGet()) {
                    result = ConnectionSettings.GetGroup();
                }
                else {
                    ConnectionSettings.SetGroup(context.GetString());
                    result = "";
                }
            }
            else if (context.IsProperty("SncName")) {
                if (context.IsGet()) {
                    result = ConnectionSettings.GetSncMyName();
                }
                else {
                    ConnectionSettings.SetSncMyName(context.GetString());
                    result = "";
                }
            }
            else if (context.IsProperty("SncQop")) {
                if (context.IsGet()) {
                    result = "" + ConnectionSettings.GetSncQop();
                }
                else {
                    ConnectionSettings.SetSncQop(context.GetInt());
                    result = "";
                }
            }
            else if (context.IsProperty("SncMode")) {
                if (context.IsGet()) {
                    // String concatenation turns the bool into "True" or "False".
                    result = "" + ConnectionSettings.UseSnc();
                }
                else {
                    ConnectionSettings.SetUseSnc(context.GetBool());
                    result = "";
                }
            }
            else if (context.IsProperty("SncPartnerName")) {
                if (context.IsGet()) {
                    // A null partner name comes back as an empty string.
                    result = ConnectionSettings.GetSncPartnerName() ?? "";
                }
                else {
                    ConnectionSettings.SetSncPartnerName(context.GetString());
                    result = "";
                }
            }
            else if (context.IsProperty("SncLibPath")) {
                if (context.IsGet()) {
                    result = ConnectionSettings.GetSncLibrary();
                }
                else {
                    ConnectionSettings.SetSncLibrary(context.GetString());
                    result = "";
                }
            }
            else if (context.IsProperty("RequestParamText")) {
                // The index is read for both directions. A set leaves the alias unchanged and
                // returns an empty string.
                index = context.GetIndex();
                if (context.IsGet()) {
                    if (index > ImportParameters.GetCount()) {
                        result = "";
                    }
                    else {
                        parameter = (ParameterDescriptor)ImportParameters.ItemAt(index);
                        result = parameter.GetAlias();
                    }
                }
                else {
                    result = "";
                }
            }
            else if (context.IsProperty("ResponseParamText")) {
                index = context.GetIndex();
                if (context.IsGet()) {
                    if (index > ExportParameters.GetCount()) {
                        result = "";
                    }
                    else {
                        parameter = (ParameterDescriptor)ExportParameters.ItemAt(index);
                        result = parameter.GetAlias();
                    }
                }
                else {
                    result = "";
                }
            }
            else if (context.IsProperty("NonUnicodeMode")) {
                if (context.IsGet()) {
                    result = "" + NonUnicodeMode;
                }
                else {
                    NonUnicodeMode = context.GetBool();
                    result = "";
                }
            }
            else if (context.IsProperty("IncludeColumnStr")) {
                if (context.IsGet()) {
                    result = "" + GetIncludeColumnStr();
                }
                else {
                    this.SetIncludeColumnStr(context.GetBool());
                    result = "";
                }
            }
            else if (context.IsProperty("ColumnStr")) {
                index = context.GetIndex();
                // GetRows decides what the index means: with a row selected it picks that row's
                // field, and with no row selected it picks a column description. Out-of-range
                // indexes give an empty string, and a set is ignored.
                if (index < 0 || index >= GetRows().GetCount()) {
                    result = "";
                } else {
                    field = (RfcField)GetRows().ItemAt(index);
                    if (context.IsGet()) {
                        result = field.GetStringValue();
                    } else {
                        result = "";
                    }
                }
            }
            else {
                // Unknown property names go to the base class.
                result = base.GetProperty(context);
            }
            return result;
        }

        /// <summary>
        /// Turns the configured connection type into the two inherited flags. Native uses the
        /// classic binding without Unicode, NWRFCSDK_NonUnicode uses the classic binding with
        /// libraryUnicode on, and NWRFCSDK uses the NetWeaver binding. Any other type leaves both
        /// flags as they were.
        /// </summary>
        protected internal void UpdateConnectionType() {
            if (ConnectionSettings.GetConnectionType() == ConnectionParameters.ConnectionType.Native) {
                useSapnwrfc = false;
                libraryUnicode = false;
            }
            else if (ConnectionSettings.GetConnectionType() == ConnectionParameters.ConnectionType.NWRFCSDK_NonUnicode) {
                useSapnwrfc = false;
                libraryUnicode = true;
            }
            else if (ConnectionSettings.GetConnectionType() == ConnectionParameters.ConnectionType.NWRFCSDK) {
                useSapnwrfc = true;
                libraryUnicode = false;
            }
        }

        /// <summary>
        /// Asks the open connection for a new transaction id and stores it in TransactionId;
        /// returns 0. Each library reports failure its own way, and both throw 802. Without a
        /// connection it throws 807.
        /// </summary>
        protected internal int CreateTransactionId() {
            char[] transactionId;
            RfcNativeBinding.RfcResult rfcResult;
            NativeTypes.NativeErrorInfo errorInfo;
            RfcNativeBinding.SapResult sapResult;
            int result;
            if (ConnectionHandle == IntPtr.Zero) {
                throw new RfcException(807, "Not connected to SAP system.");
            }
            // Both libraries write the id into this 25-character buffer, which is then stored with
            // length 25.
            transactionId = new char[25];
            if (!useSapnwrfc) {
                LogMessage("Start create transaction id using Classic RFC SDK.");
                rfcResult = InvokeRaise(ConnectionHandle, ref transactionId);
                if (rfcResult != RfcNativeBinding.RfcResult.rfcOK) {
                    throw CreateException(802, "Error in creating transaction id.");
                }
                LogMessage("Transaction id created using Classic RFC SDK.");
            } else {
                LogMessage("Start create transaction id using NetWeaver SDK.");
                errorInfo = new NativeTypes.NativeErrorInfo();
                sapResult = InvokeGetTransactionId(ConnectionHandle, transactionId, ref errorInfo);
                // Both the return value and errorInfo.Code must be OK.
                if (sapResult != RfcNativeBinding.SapResult.rfcOK || errorInfo.Code != RfcNativeBinding.SapResult.rfcOK) {
                    throw BuildNetWeaverException(802, "Error in creating transaction id.", ref errorInfo);
                }
                LogMessage("Transaction id created using NetWeaver SDK.");
            }
            TransactionId.SetText(new string(transactionId), 25);
            result = 0;
            return result;
        }

        /// <summary>
        /// Maps a one-character type code to the numeric kind through
        /// DataTable2.ColumnTypeFromCode. ParseFieldInfo treats -1 as an unknown code.
        /// </summary>
        internal int GetCharCode(char code) {
            int type = DataTable2.ColumnTypeFromCode(code);
            return type;
        }

        /// <summary>
        /// Loads a function interface by calling RFC_GET_FUNCTION_INTERFACE through the normal call
        /// path, with a hand-built PARAMS table as its only table parameter. The returned rows are
        /// parsed into the parameter lists. Table parameters then get tables of their own, and
        /// structure-like parameters get linked tables. With sapPerspective false, imports and
        /// exports swap sides.
        /// </summary>
        protected internal void GetFunctionInfo(string functionName, bool sapPerspective, bool expandTableTypes, bool reconnect) {
            int index = 0;
            LogMessage("Start get function info using Classic RFC SDK.");
            // The lists are cleared first because the remote call itself travels through these
            // same ImportParameters, ExportParameters and Tables.
            ExportParameters.Clear();
            ImportParameters.Clear();
            Tables.Clear();
            // These two entries are the only inputs of RFC_GET_FUNCTION_INTERFACE; the value "X"
            // is passed as given.
            AddImport("FUNCNAME", functionName, 0);
            AddImport("NONE_UNICODE_LENGTH", "X", 0);
            DataTable2 paramsTable = new DataTable2();
            paramsTable.SetDirect(false);
            paramsTable.SetPadded(libraryUnicode);
            paramsTable.SetDecimalPlaces(IntType);
            paramsTable.SetTableName("PARAMS");
            // The same row in two layouts. Under libraryUnicode every character column is twice as
            // wide and later offsets shift: PARAMETER is 60 bytes at offset 2 instead of 30 bytes
            // at offset 1. The four 'I' columns stay 4 bytes each. Row lengths are 404 and 212.
            if (libraryUnicode) {
                paramsTable.SetRowLength(404);
                paramsTable.AddColumn("PARAMCLASS", 0, 2, 'C');
                paramsTable.AddColumn("PARAMETER", 2, 60, 'C');
                paramsTable.AddColumn("TABNAME", 62, 60, 'C');
                paramsTable.AddColumn("FIELDNAME", 122, 60, 'C');
                paramsTable.AddColumn("EXID", 182, 2, 'C');
                paramsTable.AddColumn("POSITION", 184, 4, 'I');
                paramsTable.AddColumn("OFFSET", 188, 4, 'I');
                paramsTable.AddColumn("INTLENGTH", 192, 4, 'I');
                paramsTable.AddColumn("DECIMALS", 196, 4, 'I');
                paramsTable.AddColumn("DEFAULT", 200, 42, 'C');
                paramsTable.AddColumn("PARAMTEXT", 242, 158, 'C');
            } else {
                paramsTable.SetRowLength(212);
                paramsTable.AddColumn("PARAMCLASS", 0, 1, 'C');
                paramsTable.AddColumn("PARAMETER", 1, 30, 'C');
                paramsTable.AddColumn("TABNAME", 31, 30, 'C');
                paramsTable.AddColumn("FIELDNAME", 61, 30, 'C');
                paramsTable.AddColumn("EXID", 91, 1, 'C');
                paramsTable.AddColumn("POSITION", 92, 4, 'I');
                paramsTable.AddColumn("OFFSET", 96, 4, 'I');
                paramsTable.AddColumn("INTLENGTH", 100, 4, 'I');
                paramsTable.AddColumn("DECIMALS", 104, 4, 'I');
                paramsTable.AddColumn("DEFAULT", 108, 21, 'C');
                paramsTable.AddColumn("PARAMTEXT", 129, 79, 'C');
            }
            // Marks PARAMS as the only table parameter, so PrepareTables sends it and
            // ExtractOutputTables fills it.
            TableCount = 1;
            Tables.Append(paramsTable);
            SelectTable(0);
            try {
                // direct is true, so this lookup ignores TransactionMode and never needs a
                // transaction id.
                CallFunction("RFC_GET_FUNCTION_INTERFACE", true, reconnect);
            }
            catch (RfcException error) {
                // Keeps the remote error code but puts the function name in the message.
                throw new RfcException(error.GetCode(), "Error retrieving function interface: " + functionName + ". (" + error.GetMessageText() + ").");
            }
            DataTable2 resultTable = (DataTable2)Tables.GetItem(0);
            if (resultTable == null) {
                throw new RfcException(508, "Error retrieving function interface.");
            }
            // The call's own FUNCNAME and NONE_UNICODE_LENGTH entries are dropped, so only the
            // loaded interface remains.
            ExportParameters.Clear();
            ImportParameters.Clear();
            ObjectList tableNames = new ObjectList();
            ObjectList tableTypes = new ObjectList();
            IndexList importIndexes = new IndexList();
            IndexList exportIndexes = new IndexList();
            // Each PARAMS row describes one parameter. The walk stops early at the first row whose
            // PARAMCLASS starts with 'X'.
            for (index = 0; index < resultTable.GetRowCount(); index++) {
                QueryResult row = resultTable.GetRow(index);
                if (row == null) {
                    throw new RfcException(508, "Error extracting rows from table.");
                }
                char paramClass = row.FindColumn("PARAMCLASS")[0];
                if (paramClass == 'X') {
                    break;
                }
                // Only the first character of EXID is used, mapped to a numeric kind through
                // GetCharCode.
                int kind = GetCharCode(row.FindColumn("EXID")[0]);
                string name = row.FindColumn("PARAMETER").Trim();
                string tableName = row.FindColumn("TABNAME").Trim();
                int decimals = ((ValueConverter)this).ParseInt(row.FindColumn("DECIMALS"));
                int length = ((ValueConverter)this).ParseInt(row.FindColumn("INTLENGTH"));
                string text = row.FindColumn("PARAMTEXT").Trim();
                // With sapPerspective true, 'E' rows become exports and 'I' rows imports; false
                // swaps them. Kind 17 rows, and kind 5 rows when expandTableTypes is set, have
                // their list position remembered so a table can be attached later. 'T' rows become
                // table parameters, and rows with any other class are skipped.
                switch (paramClass) {
                    case 'E':
                        if (sapPerspective) {
                            AddExportParameter(name, "", tableName, kind, decimals, length, text);
                            if (kind == 17 || (kind == 5 && expandTableTypes)) {
                                exportIndexes.Append(ExportParameters.GetCount() - 1);
                            }
                        } else {
                            AddImportParameter(name, "", tableName, kind, decimals, length, text);
                            if (kind == 17 || (kind == 5 && expandTableTypes)) {
                                importIndexes.Append(ImportParameters.GetCount() - 1);
                            }
                        }
                        continue;
                    case 'I':
                        if (sapPerspective) {
                            AddImportParameter(name, "", tableName, kind, decimals, length, text);
                            if (kind == 17 || (kind == 5 && expandTableTypes)) {
                                importIndexes.Append(ImportParameters.GetCount() - 1);
                            }
                        } else {
                            AddExportParameter(name, "", tableName, kind, decimals, length, text);
                            if (kind == 17 || (kind == 5 && expandTableTypes)) {
                                exportIndexes.Append(ExportParameters.GetCount() - 1);
                            }
                        }
                        continue;
                    // 'T' rows are collected by name and type name. The break here leaves only the
                    // switch, not the loop.
                    case 'T':
                        tableNames.Append(name);
                        tableTypes.Append(tableName);
                        break;
                }
            }
            // Drops the PARAMS table, so the function's own tables start at index 0.
            SetTableCount(0);
            // Table parameters are added first, which keeps them at positions 0 to TableCount - 1.
            for (index = 0; index < tableNames.GetCount(); index++) {
                AddParameterRow((string)tableNames.GetItem(index), (string)tableTypes.GetItem(index), -1);
            }
            // Remembered exports, then imports, get their own tables after the table parameters.
            // Scale stores the new table's index so FillImportParameter and ReadExportParameter
            // can find it, and kind 17 gets one row. Two table parameters and one kind 17 export
            // give that export Scale 2.
            for (index = 0; index < exportIndexes.GetCount(); index++) {
                ParameterDescriptor parameter = (ParameterDescriptor)ExportParameters.GetItem(exportIndexes.GetAt(index));
                if (parameter.GetKind() == 17 || parameter.GetKind() == 5) {
                    AddParameterRow(parameter.GetName(), parameter.GetDescription(), -1);
                    int tableIndex = Tables.GetCount() - 1;
                    DataTable2 table = (DataTable2)Tables.GetItem(tableIndex);
                    if (parameter.GetKind() == 17) {
                        table.EnsureRowCount(1);
                    }
                    parameter.Scale = tableIndex;
                }
            }
            for (index = 0; index < importIndexes.GetCount(); index++) {
                ParameterDescriptor parameter = (ParameterDescriptor)ImportParameters.GetItem(importIndexes.GetAt(index));
                if (parameter.GetKind() == 17 || parameter.GetKind() == 5) {
                    AddParameterRow(parameter.GetName(), parameter.GetDescription(), -1);
                    int tableIndex = Tables.GetCount() - 1;
                    DataTable2 table = (DataTable2)Tables.GetItem(tableIndex);
                    if (parameter.GetKind() == 17) {
                        table.EnsureRowCount(1);
                    }
                    parameter.Scale = tableIndex;
                }
            }
            // Counts only table parameters, so the structure tables added above stay out of
            // PrepareTables and ExtractOutputTables.
            TableCount = tableNames.GetCount();
            if (GetTableCount() == 0) {
                CurrentTableIndex = -1;
            } else {
                CurrentTableIndex = 0;
            }
            LogMessage("Get function info done using Classic RFC SDK.");
            return;
        }

        /// <summary>
        /// Configures a table for a table parameter and loads its columns from the server's
        /// dictionary. index -1 creates a new table and appends it; any other index reconfigures
        /// that existing entry in place. Returns 0.
        /// </summary>
        protected internal virtual int AddParameterRow(string tableName, string typeName, int index) {
            DataTable2 table;
            TextBuffer3 lineTypeName;
            if (index != -1) {
                ValidateCurrentTable(false);
            }
            table = null;
            if (index == -1) {
                table = new DataTable2();
            } else {
                table = (DataTable2)Tables.GetItem(index);
            }
            table.SetDirect(false);
            table.SetPadded(libraryUnicode);
            table.SetDecimalPlaces(IntType);
            table.SetTableName(tableName);
            table.SetTypeName(typeName);
            lineTypeName = new TextBuffer3();
            lineTypeName.SetText(typeName);
            // May replace lineTypeName with the line type found in the structure definition, so
            // the lookups below use that name instead of typeName.
            CheckTableStructureIsLineType(typeName, lineTypeName, table);
            if (!NonUnicodeMode) {
                try {
                    // Tries RFC_GET_UNICODE_STRUCTURE first, and retries with DDIF_FIELDINFO_GET
                    // through RetrieveTableStructureEx on an 802 error.
                    RetrieveTableStructure(lineTypeName.GetText(), table);
                } catch (RfcException error) {
                    if (error.GetCode() == 802) {
                        RetrieveTableStructureEx(lineTypeName.GetText(), table);
                    }
                }
            }
            if (index == -1) {
                Tables.Append(table);
            }
            return 0;
        }

        /// <summary>
        /// Frees the name, value and extra memory of every slot and zeroes all its fields, so the
        /// whole array ends up as terminators.
        /// </summary>
        protected internal void FreeDescriptors(ref NativeTypes.NativeParameterDescriptor[] descriptors) {
            // Walks the whole array instead of stopping at a terminator, so a second call finds
            // only zero pointers and frees nothing.
            for (int index = 0; index < descriptors.Length; index++) {
                if (descriptors[index].Name != IntPtr.Zero) {
                    FreeMemory(descriptors[index].Name);
                }
                if (descriptors[index].Address != IntPtr.Zero) {
                    FreeMemory(descriptors[index].Address);
                }
                if (descriptors[index].ExtraAddress != IntPtr.Zero) {
                    FreeMemory(descriptors[index].ExtraAddress);
                }
                descriptors[index].Name = IntPtr.Zero;
                descriptors[index].NameLength = 0u;
                descriptors[index].Address = IntPtr.Zero;
                descriptors[index].ExtraAddress = IntPtr.Zero;
                descriptors[index].Length = 0u;
                descriptors[index].Type = 0u;
            }
        }

        /// <summary>
        /// Fills ImportDescriptors from ImportParameters as input values, after freeing what the
        /// slots held. More than 255 entries throws 804, which keeps at least one zero slot as the
        /// terminator.
        /// </summary>
        protected internal void PrepareImportParameters() {
            int descriptorIndex;
            ParameterDescriptor parameter;
            if (ImportParameters.GetCount() >= 256) {
                throw new RfcException(804, "Maximum number of allowable parameters exceeded.");
            }
            FreeDescriptors(ref ImportDescriptors);
            descriptorIndex = 0;
            for (int index = 0; index < ImportParameters.GetCount(); index++) {
                parameter = (ParameterDescriptor)ImportParameters.GetItem(index);
                // Parameters with an empty name take no slot, so slot i need not match list
                // position i.
                if (parameter.GetName().Length != 0) {
                    this.FillImportParameter(parameter, ref ImportDescriptors[descriptorIndex++], false, libraryUnicode);
                }
            }
        }

        /// <summary>
        /// Same as PrepareImportParameters, but isOutput true makes FillImportParameter allocate
        /// receive buffers sized by kind instead of copying values in.
        /// </summary>
        protected internal void PrepareExportParameters() {
            int descriptorIndex;
            ParameterDescriptor parameter;
            if (ExportParameters.GetCount() >= 256) {
                throw new RfcException(804, "Maximum number of allowable parameters exceeded.");
            }
            FreeDescriptors(ref ExportDescriptors);
            descriptorIndex = 0;
            for (int index = 0; index < ExportParameters.GetCount(); index++) {
                parameter = (ParameterDescriptor)ExportParameters.GetItem(index);
                if (parameter.GetName().Length != 0) {
                    this.FillImportParameter(parameter, ref ExportDescriptors[descriptorIndex++], true, libraryUnicode);
                }
            }
        }

        /// <summary>
        /// Builds one native table per table parameter, copies every row into it and records it in
        /// TableDescriptors. More than 255 tables throws 804. Old slots are freed first. A row
        /// whose encoded size differs from the row width throws 508, and a library refusal throws
        /// 809.
        /// </summary>
        protected internal void PrepareTables() {
            uint descriptorIndex;
            DataTable2 table;
            int rowLength;
            nint tableHandle;
            int result;
            byte[] rowData;
            nint rowPointer;
            if (Tables.GetCount() >= 256) {
                throw new RfcException(804, "Maximum number of tables exceeded (" + 256 + ").");
            }
            FreeTables();
            descriptorIndex = 0u;
            // Loops over the first TableCount tables. Null or nameless tables are skipped without
            // using a slot.
            for (int index = 0; index < TableCount; index++) {
                table = (DataTable2)Tables.GetItem(index);
                if (table == null) {
                    continue;
                }
                if (table.GetTableName().Length == 0) {
                    continue;
                }
                rowLength = table.GetRowLength();
                // The native table is created with the row width and the number of rows to expect.
                tableHandle = InvokeCreateIt(table.GetTableName(), (uint)rowLength, (uint)table.GetRowCount());
                if (tableHandle == IntPtr.Zero) {
                    throw CreateException(809, "Unable to create internal table");
                }
                for (int row = 0; row < table.GetRowCount(); row++) {
                    result = 0;
                    rowData = table.BuildRowData(row, this);
                    // Each row must encode to exactly the row width; a mismatch stops with 508
                    // before anything is copied.
                    if (rowData.Length != rowLength) {
                        throw new RfcException(508, "Error creating row when loading internal tables.");
                    }
                    // The row lives in task memory only for the put call and is freed right after,
                    // before the result is checked.
                    rowPointer = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(rowData.Length);
                    System.Runtime.InteropServices.Marshal.Copy(rowData, 0, rowPointer, rowData.Length);
                    InvokeAppLine(tableHandle);
                    result = InvokePutLine(tableHandle, (uint)(row + 1), rowPointer);
                    System.Runtime.InteropServices.Marshal.FreeCoTaskMem(rowPointer);
                    rowPointer = IntPtr.Zero;
                    if (result != 0) {
                        throw CreateException(809, "Unable to add lines to internal table");
                    }
                }
                TableDescriptors[descriptorIndex].Name = NativeConvert.AllocStringPointer(table.GetTableName(), libraryUnicode);
                TableDescriptors[descriptorIndex].NameLength = (uint)table.GetTableName().Length;
                TableDescriptors[descriptorIndex].Type = 0u;
                TableDescriptors[descriptorIndex].Length = (uint)rowLength;
                TableDescriptors[descriptorIndex].Handle = tableHandle;
                TableDescriptors[descriptorIndex].Mode = 0;
                TableDescriptors[descriptorIndex].NewTable = 0;
                // Writes a terminator after each filled slot. Tables are limited to 255, so
                // descriptorIndex + 1 stays inside the 257-slot array.
                TableDescriptors[descriptorIndex + 1u].Name = IntPtr.Zero;
                descriptorIndex++;
            }
        }

        /// <summary>
        /// Releases every filled table slot in order up to the first zero Name, handing each handle
        /// back to the library and freeing the name copy.
        /// </summary>
        protected internal void FreeTables() {
            for (int index = 0; index < 256; index++) {
                if (TableDescriptors[index].Name == IntPtr.Zero) {
                    break;
                }
                try {
                    try {
                        this.InvokeItLength(TableDescriptors[index].Handle);
                    } catch (RfcException) {
                        // A failure on one handle is logged and the loop continues; the finally
                        // block clears the slot either way.
                        this.LogError(CreateException(809, "Error deleting internal table handle at index " + index));
                    }
                } finally {
                    TableDescriptors[index].Handle = IntPtr.Zero;
                    if (TableDescriptors[index].Name != IntPtr.Zero) {
                        FreeMemory(TableDescriptors[index].Name);
                    }
                    TableDescriptors[index].Name = IntPtr.Zero;
                    TableDescriptors[index].NameLength = 0u;
                    TableDescriptors[index].Length = 0u;
                    TableDescriptors[index].Type = 0u;
                    TableDescriptors[index].NewTable = 0;
                    TableDescriptors[index].Mode = 0;
                }
            }
        }

        /// <summary>
        /// Copies every returned table from the native table handles into the DataTable2 objects,
        /// gives each raw row to HandleTableRow, then frees the handles. Afterwards the first table
        /// is selected, with its first row selected when it has rows.
        /// </summary>
        protected internal void ExtractOutputTables() {
            SetCallState(1);
            for (int index = 0; index < TableCount; index++) {
                // Slots and Tables are read with the same index. That holds when PrepareTables
                // skipped no table; the name check below throws 508 when they do not match.
                if (TableDescriptors[index].Name == IntPtr.Zero) {
                    break;
                }
                DataTable2 table = (DataTable2)Tables.GetItem(index);
                if (table == null) {
                    break;
                }
                string tableName = NativeConvert.ReadPointerString(TableDescriptors[index].Name, (int)TableDescriptors[index].NameLength, libraryUnicode);
                int rowLength = (int)TableDescriptors[index].Length;
                if (!table.GetTableName().Equals(tableName)) {
                    throw new RfcException(508, "Internal table mapping error.");
                }
                // Rows from before the call are dropped, so the table holds only what came back.
                table.EnsureRowCount(0);
                for (uint line = 1u; true; line++) {
                    nint linePointer = InvokeGetLine(TableDescriptors[index].Handle, line);
                    if (linePointer == IntPtr.Zero) {
                        break;
                    }
                    byte[] rowData = new byte[rowLength];
                    System.Runtime.InteropServices.Marshal.Copy(linePointer, rowData, 0, rowData.Length);
                    this.HandleTableRow(tableName, rowData, rowLength);
                    if (parseTables) {
                        table.LoadRow(rowData, this);
                    }
                }
            }
            // Leaves the first table and its first row selected, or -1 where there is nothing to
            // select.
            if (GetTableCount() == 0) {
                CurrentTableIndex = -1;
                CurrentRowIndex = -1;
            } else {
                CurrentTableIndex = 0;
                CurrentRowIndex = GetRowCount() > 0 ? 0 : -1;
            }
            // Table handles are freed once all rows have been copied out.
            FreeTables();
        }

        /// <summary>
        /// Builds an RfcException with code and message, adding the classic library's last error
        /// detail through BuildClassicException.
        /// </summary>
        protected internal RfcException CreateException(int code, string message) {
            NativeTypes.NativeErrorDetail errorDetail;
            errorDetail = default(NativeTypes.NativeErrorDetail);
            errorDetail.Group = 0;
            errorDetail.Message = null;
            errorDetail.Key = null;
            InvokeLastError(ref errorDetail);
            RfcException exception = BuildClassicException(code, message, ref errorDetail);
            return exception;
        }

        /// <summary>
        /// Reads each export slot back into its ParameterDescriptor in list order, stopping at the
        /// first zero Name.
        /// </summary>
        protected internal void ExtractExportParameters() {
            int descriptorIndex = 0;
            for (int index = 0; index < ExportParameters.GetCount(); index++) {
                if (ExportDescriptors[descriptorIndex].Name == IntPtr.Zero) {
                    break;
                }
                ParameterDescriptor parameter = (ParameterDescriptor)ExportParameters.GetItem(index);
                this.ReadExportParameter(parameter, ref ExportDescriptors[descriptorIndex++], libraryUnicode);
            }
        }

        /// <summary>
        /// Does nothing unless logRawData is set. Direction 0 logs the values before a call and 1
        /// after it.
        /// </summary>
        protected internal void TraceCall(string operation, string functionName, int direction) {
            if (logRawData) {
                this.TraceImports(operation, functionName, direction);
                this.TraceExports(operation, functionName, direction);
                TraceTables(operation, functionName, direction);
            }
        }

        /// <summary>
        /// Logs each filled import slot up to the first zero Name.
        /// </summary>
        protected internal void TraceImports(string operation, string functionName, int direction) {
            for (int index = 0; index < ImportDescriptors.Length; index++) {
                NativeTypes.NativeParameterDescriptor descriptor = ImportDescriptors[index];
                if (descriptor.Name == IntPtr.Zero) {
                    break;
                }
                this.TraceParameter(operation, functionName, direction, true, ref descriptor);
            }
        }

        /// <summary>
        /// Logs each filled export slot up to the first zero Name.
        /// </summary>
        protected internal void TraceExports(string operation, string functionName, int direction) {
            for (int index = 0; index < ExportDescriptors.Length; index++) {
                NativeTypes.NativeParameterDescriptor descriptor = ExportDescriptors[index];
                if (descriptor.Name == IntPtr.Zero) {
                    break;
                }
                this.TraceParameter(operation, functionName, direction, false, ref descriptor);
            }
        }

        /// <summary>
        /// Logs every row of every filled table slot. TraceTableRow returns false at the first
        /// missing line, which ends that table.
        /// </summary>
        protected internal void TraceTables(string operation, string functionName, int direction) {
            for (int index = 0; index < TableDescriptors.Length; index++) {
                NativeTypes.NativeTableDescriptor descriptor = TableDescriptors[index];
                if (descriptor.Name == IntPtr.Zero) {
                    break;
                }
                string tableName = NativeConvert.ReadPointerString(descriptor.Name, (int)descriptor.NameLength, libraryUnicode);
                int rowLength = (int)descriptor.Length;
                int line = 1;
                while (TraceTableRow(operation, functionName, direction, ref descriptor, tableName, rowLength, line)) {
                    line++;
                }
            }
        }

        /// <summary>
        /// Performs a classic call. It checks the connection and transaction id, fills all three
        /// descriptor arrays, and calls directly or through an indirect call with confirmation. On
        /// success it copies outputs back and releases memory; on failure it frees everything,
        /// optionally reconnects and throws 802. Returns 0.
        /// </summary>
        private int CallFunctionClassic(string functionName, bool direct, bool reconnect) {
            int result = 0;
            TextBuffer3 message;
            string sapException;
            RfcNativeBinding.RfcResult rfcResult;
            long ticks;
            char[] transactionId;
            TextBuffer3 errorText;
            RfcException error;
            if (ConnectionHandle == NullHandle) {
                throw new RfcException(807, "Not connected to SAP system.");
            }
            LogMessage("Start call function using Classic RFC SDK.");
            // Only indirect calls need an id. When direct is false and the mode is 1, an empty id
            // is created here, and an id of any other wrong length throws 812.
            if (!direct && TransactionId.GetLength() != 25 && TransactionMode == 1) {
                if (TransactionId.GetLength() == 0) {
                    CreateTransactionId();
                } else {
                    message = new TextBuffer3();
                    message.Append("Invalid transaction id, the length of transaction id must be ");
                    message.AppendInt(25);
                    message.Append(".");
                    throw new RfcException(812, message.GetText());
                }
            }
            // All three arrays must be filled before the native call, which reads each as a
            // zero-terminated list.
            PrepareImportParameters();
            PrepareExportParameters();
            PrepareTables();
            sapException = null;
            rfcResult = 0;
            // direct or mode 0 makes one call that sends imports and tables and receives exports.
            // The transactional branch passes only imports and tables, then confirms the id;
            // ExportDescriptors are not passed to it.
            if (direct || TransactionMode == 0) {
                TraceCall("CallFunction", functionName, 0);
                ticks = 0L;
                if (base.IsTimingEnabled()) {
                    ticks = RfcNativeBinding.GetTicks();
                }
                rfcResult = InvokeCallReceive(ConnectionHandle, functionName, ref ImportDescriptors, ref ExportDescriptors, ref TableDescriptors, ref sapException);
                if (base.IsTimingEnabled()) {
                    ticks = RfcNativeBinding.GetTicks() - ticks;
                    base.LogTiming("Classic RFC Invoke Function ", functionName, ticks);
                }
                TraceCall("CallFunction", functionName, 1);
                LogMessage("RfcCallReceive is done using Classic RFC SDK.");
            } else {
                transactionId = TransactionId.GetText().ToCharArray();
                TraceCall("IndirectCallFunction", functionName, 0);
                ticks = 0L;
                if (base.IsTimingEnabled()) {
                    ticks = RfcNativeBinding.GetTicks();
                }
                rfcResult = InvokeIndirectCall(ConnectionHandle, functionName, ref ImportDescriptors, ref TableDescriptors, ref transactionId);
                // The id is confirmed only when the indirect call itself succeeded.
                if (rfcResult == RfcNativeBinding.RfcResult.rfcOK) {
                    rfcResult = InvokeConfirmTransId(ConnectionHandle, ref transactionId);
                }
                if (base.IsTimingEnabled()) {
                    ticks = RfcNativeBinding.GetTicks() - ticks;
                    base.LogTiming("Classic RFC Invoke Function ", functionName, ticks);
                }
                LogMessage("RfcIndirectCallFunction is done using Classic RFC SDK.");
            }
            // The error is captured through CreateException before cleanup and the optional
            // reconnect, and thrown after them.
            if (rfcResult != RfcNativeBinding.RfcResult.rfcOK) {
                errorText = new TextBuffer3();
                errorText.SetText("Error calling function '");
                errorText.Append(functionName);
                errorText.Append("'");
                if (sapException != null) {
                    errorText.Append(" (SAP exception: ");
                    errorText.Append(sapException);
                    errorText.Append(")");
                }
                error = CreateException(802, errorText.GetText());
                FreeDescriptors(ref ImportDescriptors);
                FreeDescriptors(ref ExportDescriptors);
                FreeTables();
                LogMessage("Rfc function invoking failed.");
                // Reconnect reopens the connection for every connection type except Soap when
                // reconnect is set; the original error is still thrown afterwards.
                if (ConnectionSettings.GetConnectionType() != ConnectionParameters.ConnectionType.Soap && reconnect) {
                    LogMessage("Rfc function invoking failed, reconnect: close connection.");
                    Disconnect();
                    LogMessage("Rfc function invoking failed, reconnect: open connection.");
                    Connect();
                }
                throw error;
            }
            // On success the imports are released first. Exports are read before their slots are
            // freed, and ExtractOutputTables frees the table handles itself.
            FreeDescriptors(ref ImportDescriptors);
            ExtractExportParameters();
            ExtractOutputTables();
            FreeDescriptors(ref ExportDescriptors);
            LogMessage("Call function done using Classic RFC SDK.");
            return result;
        }

        /// <summary>
        /// Performs a NetWeaver call on a new function handle made from FunctionDescription. It
        /// writes the inputs, runs the call directly or through a transaction handle, reads the
        /// outputs back and destroys the handle; returns 0. It needs an open connection (807) and a
        /// loaded description (808).
        /// </summary>
        protected internal int InvokeNetWeaverFunction(string functionName) {
            NativeTypes.NativeErrorInfo errorInfo;
            errorInfo = default(NativeTypes.NativeErrorInfo);
            RfcNativeBinding.SapResult result = 0;
            TextBuffer3 message;
            string sapException;
            long ticks;
            nint transactionHandle;
            RfcException error;
            if (ConnectionHandle == IntPtr.Zero) {
                throw BuildNetWeaverException(807, "Not connected to SAP system.", ref errorInfo);
            }
            if (FunctionDescription == IntPtr.Zero) {
                throw BuildNetWeaverException(808, "Null function description handler, please invoke GetFunctionInfo first.", ref errorInfo);
            }
            LogMessage("Start call function using NetWeaver SDK.");
            // A new function handle is created from the description on every call.
            FunctionHandle = InvokeCreateFunction(FunctionDescription, ref errorInfo);
            if (errorInfo.Code != RfcNativeBinding.SapResult.rfcOK || FunctionHandle == IntPtr.Zero) {
                throw BuildNetWeaverException(808, "Error creating function.", ref errorInfo);
            }
            // clearExports true only trims export buffers; imports and table parameters are
            // written onto the handle.
            this.SendParameters(functionName, FunctionHandle, true);
            // Mode 1 runs the call as create, invoke, submit, confirm and destroy on a transaction
            // handle. A failed step destroys the function handle and throws 808 or 802.
            if (TransactionMode == 1) {
                if (TransactionId.GetLength() == 0) {
                    CreateTransactionId();
                } else if (TransactionId.GetLength() != 25) {
                    message = new TextBuffer3();
                    message.Append("Invalid transaction id, the length of transaction id must be ");
                    message.AppendInt(25);
                    message.Append(".");
                    throw new RfcException(812, message.GetText());
                }
                sapException = null;
                ticks = 0L;
                if (base.IsTimingEnabled()) {
                    ticks = RfcNativeBinding.GetTicks();
                }
                transactionHandle = InvokeCreateTransaction(ConnectionHandle, TransactionId.GetText().ToCharArray(), ref sapException, ref errorInfo);
                if (errorInfo.Code != RfcNativeBinding.SapResult.rfcOK || transactionHandle == IntPtr.Zero) {
                    // Each failure builds its exception before InvokeDestroyFunction reuses
                    // errorInfo, so the message keeps the original error.
                    error = BuildNetWeaverException(808, "Error creating transaction handler.", ref errorInfo);
                    InvokeDestroyFunction(FunctionHandle, ref errorInfo);
                    throw error;
                }
                result = InvokeInvokeInTransaction(transactionHandle, FunctionHandle, ref errorInfo);
                if (result != RfcNativeBinding.SapResult.rfcOK || errorInfo.Code != RfcNativeBinding.SapResult.rfcOK) {
                    error = BuildNetWeaverException(802, "Error invoking transaction function.", ref errorInfo);
                    InvokeDestroyFunction(FunctionHandle, ref errorInfo);
                    throw error;
                }
                result = InvokeSubmitTransaction(transactionHandle, ref errorInfo);
                if (result != RfcNativeBinding.SapResult.rfcOK || errorInfo.Code != RfcNativeBinding.SapResult.rfcOK) {
                    error = BuildNetWeaverException(802, "Error submitting transaction function.", ref errorInfo);
                    InvokeDestroyFunction(FunctionHandle, ref errorInfo);
                    throw error;
                }
                result = InvokeConfirmTransaction(transactionHandle, ref errorInfo);
                if (result != RfcNativeBinding.SapResult.rfcOK || errorInfo.Code != RfcNativeBinding.SapResult.rfcOK) {
                    error = BuildNetWeaverException(802, "Error confirming transaction.", ref errorInfo);
                    InvokeDestroyFunction(FunctionHandle, ref errorInfo);
                    throw error;
                }
                result = InvokeDestroyTransaction(transactionHandle, ref errorInfo);
                if (result != RfcNativeBinding.SapResult.rfcOK || errorInfo.Code != RfcNativeBinding.SapResult.rfcOK) {
                    error = BuildNetWeaverException(802, "Destroying transaction handle failed.", ref errorInfo);
                    InvokeDestroyFunction(FunctionHandle, ref errorInfo);
                    throw error;
                }
                if (base.IsTimingEnabled()) {
                    ticks = RfcNativeBinding.GetTicks() - ticks;
                    base.LogTiming("NetWeaver RFC Invoke Function ", functionName, ticks);
                }
            } else {
                ticks = 0L;
                if (base.IsTimingEnabled()) {
                    ticks = RfcNativeBinding.GetTicks();
                }
                // Mode 0 runs the call through InvokeListenAndDispatch.
                result = InvokeListenAndDispatch(ConnectionHandle, FunctionHandle, ref errorInfo);
                if (base.IsTimingEnabled()) {
                    ticks = RfcNativeBinding.GetTicks() - ticks;
                    base.LogTiming("NetWeaver RFC Invoke Function ", functionName, ticks);
                }
            }
            // A failure that reaches this check destroys the function, disconnects and reconnects
            // before throwing, with no flag to turn that off. The transaction steps above throw
            // without reconnecting.
            if (result != RfcNativeBinding.SapResult.rfcOK || errorInfo.Code != RfcNativeBinding.SapResult.rfcOK) {
                LogMessage("Call function failed using NetWeaver SDK.");
                error = BuildNetWeaverException(802, "Error calling function " + functionName + ".", ref errorInfo);
                InvokeDestroyFunction(FunctionHandle, ref errorInfo);
                Disconnect();
                Connect();
                throw error;
            }
            // Outputs are read back before the function handle is destroyed.
            this.ReceiveParameters(functionName, FunctionHandle);
            result = InvokeDestroyFunction(FunctionHandle, ref errorInfo);
            if (result != RfcNativeBinding.SapResult.rfcOK || errorInfo.Code != RfcNativeBinding.SapResult.rfcOK) {
                throw BuildNetWeaverException(802, "Error destroying function " + functionName + ".", ref errorInfo);
            }
            LogMessage("Call function done using NetWeaver SDK.");
            return 0;
        }

        private static void FreeMemory(nint pointer) {
            System.Runtime.InteropServices.Marshal.FreeCoTaskMem(pointer);
        }

        /// <summary>
        /// Appends the library's error detail when either key or message has content, trimming
        /// trailing NULs: "Error" with group 3 becomes "Error: [3] KEY (text).". With no detail it
        /// only makes sure the text ends with a period.
        /// </summary>
        public RfcException BuildClassicException(int code, string message, ref NativeTypes.NativeErrorDetail errorDetail) {
            string text = message;
            if (errorDetail.Message[0] != 0 || errorDetail.Key[0] != 0) {
                text = text + ": [" + errorDetail.Group + "] " + new string(errorDetail.Key).TrimEnd(new char[1]) + " (" + new string(errorDetail.Message).TrimEnd(new char[1]) + ").";
            } else if (!text.EndsWith(".")) {
                text += ".";
            }
            return new RfcException(code, text);
        }

        /// <summary>
        /// Same format as BuildClassicException, but a null Message or Key counts as empty, so an
        /// errorInfo that was never filled gives just the message with a period added.
        /// </summary>
        public RfcException BuildNetWeaverException(int code, string message, ref NativeTypes.NativeErrorInfo errorInfo) {
            string text = message;
            if ((errorInfo.Message != null && errorInfo.Message[0] != 0) || (errorInfo.Key != null && errorInfo.Key[0] != 0)) {
                text = text + ": [" + errorInfo.Group + "] " + new string(errorInfo.Key).TrimEnd(new char[1]) + " (" + new string(errorInfo.Message).TrimEnd(new char[1]) + ").";
            } else if (!text.EndsWith(".")) {
                text += ".";
            }
            return new RfcException(code, text);
        }

        /// <summary>
        /// Sets the listed character fields to null before the attribute structure is handed to the
        /// classic library.
        /// </summary>
        protected void ClearAttributes(ref NativeTypes.NativeAttributes attributes) {
            attributes.Destination = null;
            attributes.OwnHost = null;
            attributes.PartnerHost = null;
            attributes.SystemNumber = null;
            attributes.SystemId = null;
            attributes.Client = null;
            attributes.User = null;
            attributes.PartnerBytesPerChar = null;
            attributes.Language = null;
        }

        /// <summary>
        /// Logs one table row as a tab-separated line with the operation, direction, function,
        /// table name and a hex dump of the row. It returns false when the line does not exist,
        /// which tells TraceTables to move on.
        /// </summary>
        private bool TraceTableRow(string operation, string functionName, int direction, ref NativeTypes.NativeTableDescriptor descriptor, string tableName, int rowLength, int line) {
            nint linePointer = InvokeGetLine(descriptor.Handle, (uint)line);
            if (linePointer == IntPtr.Zero) {
                return false;
            }
            TextBuffer3 text = new TextBuffer3();
            text.Append(operation);
            if (direction == 0) {
                text.Append("\tSend\t");
            } else {
                text.Append("\tReceive\t");
            }
            text.Append(functionName);
            text.Append("\tTable Parameter\t");
            text.Append(tableName);
            text.Append("\t");
            byte[] rowData = new byte[rowLength];
            System.Runtime.InteropServices.Marshal.Copy(linePointer, rowData, 0, rowData.Length);
            // Each byte is written as hex followed by a space.
            for (int index = 0; index < rowData.Length; index++) {
                text.AppendHex((int)rowData[index]);
                text.AppendChar(' ');
            }
            this.WriteLog(text.GetText());
            return true;
        }

        /// <summary>
        /// Logs one descriptor as a tab-separated line with operation, direction, function, name,
        /// name length, type, length and value.
        /// </summary>
        private void TraceParameter(string operation, string functionName, int direction, bool isExport, ref NativeTypes.NativeParameterDescriptor descriptor) {
            TextBuffer3 text = new TextBuffer3();
            text.Append(operation);
            string name;
            if (direction == 0) {
                text.Append("\tSend\t");
            } else {
                text.Append("\tReceive\t");
            }
            text.Append(functionName);
            if (isExport) {
                text.Append("\tExport Parameter\t");
            } else {
                text.Append("\tImport Parameter\t");
            }
            name = NativeConvert.ReadPointerString(descriptor.Name, (int)descriptor.NameLength, libraryUnicode);
            text.Append("name : " + name + "\t");
            text.Append("nlen : " + descriptor.NameLength + "\t");
            text.Append("type : " + descriptor.Type + "\t");
            text.Append("leng : " + descriptor.Length + "\t");
            text.Append("addr : ");
            this.AppendParameterValue(text, ref descriptor);
            this.WriteLog(text.GetText());
        }

        /// <summary>
        /// Types 8, 9, 10 and 7 are read from Address as a 32-bit int, a 16-bit int, a byte and a
        /// double. Any other type is dumped as Length hex bytes.
        /// </summary>
        private void AppendParameterValue(TextBuffer3 text, ref NativeTypes.NativeParameterDescriptor descriptor) {
            byte[] rawBytes;
            switch (descriptor.Type) {
                case 8:
                    int intValue = System.Runtime.InteropServices.Marshal.ReadInt32(descriptor.Address);
                    text.AppendInt(intValue);
                    break;
                case 9:
                    short shortValue = System.Runtime.InteropServices.Marshal.ReadInt16(descriptor.Address);
                    text.AppendInt((int)shortValue);
                    break;
                case 10:
                    int byteValue = System.Runtime.InteropServices.Marshal.ReadByte(descriptor.Address);
                    text.AppendInt(byteValue);
                    break;
                case 7:
                    double[] doubleValue = new double[1];
                    System.Runtime.InteropServices.Marshal.Copy(descriptor.Address, doubleValue, 0, 1);
                    text.Append(doubleValue[0].ToString());
                    break;
                default:
                    rawBytes = new byte[descriptor.Length];
                    System.Runtime.InteropServices.Marshal.Copy(descriptor.Address, rawBytes, 0, (int)descriptor.Length);
                    for (int index = 0; index < rawBytes.Length; index++) {
                        text.AppendHex((int)rawBytes[index]);
                        text.AppendChar(' ');
                    }
                    break;
            }
        }

        /// <summary>
        /// Calls RFC_GET_STRUCTURE_DEFINITION for typeName with the shared slots. In normal mode it
        /// reports whether the first field is typed 'L', and if so writes that field's name into
        /// lineTypeName. In NonUnicodeMode it instead adds every non-'L' field to table as a
        /// column. All borrowed memory is released in the finally block.
        /// </summary>
        private bool CheckTableStructureIsLineType(string typeName, TextBuffer3 lineTypeName, DataTable2 table) {
            bool isLineType = false;
            nint fieldsHandle;
            string sapException;
            long ticks;
            RfcNativeBinding.RfcResult result;
            TextBuffer3 message;
            nint line;
            char fieldType;
            int nameOffset, nameLength;
            byte[] nameBytes;
            int byteIndex, rowLength;
            uint lineIndex;
            TextBuffer3 fieldName;
            int offset, length, decimals;
            try {
                // Borrows slot 0 of each shared array and ends each list at slot 1, so it must not
                // run between the Prepare methods and their call.
                ImportDescriptors[0].Name = NativeConvert.AllocStringPointer("TABNAME", libraryUnicode);
                ImportDescriptors[0].NameLength = (uint)"TABNAME".Length;
                ImportDescriptors[0].Type = 0u;
                ImportDescriptors[0].Address = NativeConvert.AllocStringPointer(typeName, libraryUnicode);
                ImportDescriptors[0].Length = (uint)NativeConvert.GetStringByteSize(typeName, libraryUnicode);
                ImportDescriptors[1].Name = IntPtr.Zero;
                ExportDescriptors[0].Name = NativeConvert.AllocStringPointer("TABLENGTH", libraryUnicode);
                ExportDescriptors[0].NameLength = (uint)"TABLENGTH".Length;
                ExportDescriptors[0].Type = 8u;
                ExportDescriptors[0].Address = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(4);
                ExportDescriptors[0].Length = 4u;
                ExportDescriptors[1].Name = IntPtr.Zero;
                // FIELDS rows are base.GetTable(80) bytes wide here.
                fieldsHandle = InvokeCreateIt("FIELDS", (uint)base.GetTable(80), 0u);
                if (fieldsHandle == IntPtr.Zero) {
                    throw CreateException(809, "Unable to create internal table");
                }
                TableDescriptors[0].Name = NativeConvert.AllocStringPointer("FIELDS", libraryUnicode);
                TableDescriptors[0].NameLength = (uint)"FIELDS".Length;
                TableDescriptors[0].Type = 0u;
                TableDescriptors[0].Length = (uint)base.GetTable(80);
                TableDescriptors[0].Handle = fieldsHandle;
                TableDescriptors[0].Mode = 0;
                TableDescriptors[0].NewTable = 0;
                TableDescriptors[1].Name = IntPtr.Zero;
                sapException = null;
                TraceCall("CheckTableStructureIsLineType", "RFC_GET_STRUCTURE_DEFINITION", 0);
                ticks = 0L;
                if (base.IsTimingEnabled()) {
                    ticks = RfcNativeBinding.GetTicks();
                }
                result = InvokeCallReceive(ConnectionHandle, "RFC_GET_STRUCTURE_DEFINITION", ref ImportDescriptors, ref ExportDescriptors, ref TableDescriptors, ref sapException);
                if (base.IsTimingEnabled()) {
                    ticks = RfcNativeBinding.GetTicks() - ticks;
                    base.LogTiming("Classic RFC Invoke Function ", "RFC_GET_STRUCTURE_DEFINITION", ticks);
                }
                TraceCall("CheckTableStructureIsLineType", "RFC_GET_STRUCTURE_DEFINITION", 1);
                if (result != RfcNativeBinding.RfcResult.rfcOK) {
                    message = new TextBuffer3();
                    message.SetText("Error retrieving table structure: ");
                    message.Append(sapException);
                    throw CreateException(802, message.GetText());
                }
                // Normal mode inspects only the first FIELDS row. If its type character is 'L',
                // the name read from it becomes the line type, and the caller then looks up that
                // name instead of typeName.
                if (!NonUnicodeMode) {
                    line = InvokeGetLine(TableDescriptors[0].Handle, 1u);
                    if (line == IntPtr.Zero) {
                        // Returns false for an empty result; the finally block still runs and
                        // frees the borrowed slots.
                        return isLineType;
                    }
                    // The type character sits at offset 76 in a non-Unicode row and at 136 in a
                    // Unicode row.
                    if (!libraryUnicode) {
                        fieldType = NativeConvert.ReadCharFromPointer(line, 76, false);
                    } else {
                        fieldType = NativeConvert.ReadCharFromPointer(line, 136, false);
                    }
                    if (fieldType != 'L') {
                        return isLineType;
                    }
                    // Reads base.GetTable(30) bytes starting at offset base.GetTable(30), decodes
                    // them and trims the result.
                    nameOffset = base.GetTable(30);
                    nameLength = base.GetTable(30);
                    nameBytes = new byte[nameLength];
                    for (byteIndex = 0; byteIndex < nameLength; byteIndex++) {
                        nameBytes[byteIndex] = System.Runtime.InteropServices.Marshal.ReadByte(line, byteIndex + nameOffset);
                    }
                    lineTypeName.SetText(NativeConvert.DecodeString(nameBytes, 0, nameBytes.Length, libraryUnicode));
                    lineTypeName.Trim();
                    isLineType = true;
                } else {
                    // NonUnicodeMode builds columns directly: the row width comes from TABLENGTH,
                    // then one column per FIELDS row.
                    rowLength = System.Runtime.InteropServices.Marshal.ReadInt32(ExportDescriptors[0].Address);
                    table.SetRowLength(rowLength);
                    for (lineIndex = 1u; true; lineIndex++) {
                        {
                            line = InvokeGetLine(TableDescriptors[0].Handle, lineIndex);
                            if (line == IntPtr.Zero) {
                                break;
                            }
                            fieldName = new TextBuffer3();
                            fieldName.SetText(NativeConvert.ReadByteStringFromPointer(line, base.GetTable(30), base.GetTable(30), libraryUnicode));
                            fieldName.Trim();
                            offset = NativeConvert.ReadInt32FromPointer(line, 64, IntType, false);
                            length = NativeConvert.ReadInt32FromPointer(line, 68, IntType, false);
                            decimals = NativeConvert.ReadInt32FromPointer(line, 72, IntType, false);
                            fieldType = NativeConvert.ReadCharFromPointer(line, 76, false);
                            // A row typed 'L' adds no column.
                            if (fieldType == 'L') {
                                continue;
                            }
                            LogField(typeName, fieldName.GetText(), offset, length, decimals, fieldType);
                            table.AddColumnWithFlags(fieldName.GetText(), offset, length, decimals, fieldType, "");
                        }
                    }
                }
            } finally {
                // Frees only what this method allocated in slot 0 and releases the FIELDS table,
                // on every exit, including exceptions and the early returns.
                if (ImportDescriptors[0].Address != IntPtr.Zero) {
                    System.Runtime.InteropServices.Marshal.FreeCoTaskMem(ImportDescriptors[0].Address);
                }
                if (ImportDescriptors[0].Name != IntPtr.Zero) {
                    System.Runtime.InteropServices.Marshal.FreeCoTaskMem(ImportDescriptors[0].Name);
                }
                if (ExportDescriptors[0].Address != IntPtr.Zero) {
                    System.Runtime.InteropServices.Marshal.FreeCoTaskMem(ExportDescriptors[0].Address);
                }
                if (ExportDescriptors[0].Name != IntPtr.Zero) {
                    System.Runtime.InteropServices.Marshal.FreeCoTaskMem(ExportDescriptors[0].Name);
                }
                ExportDescriptors[0].Address = IntPtr.Zero;
                ExportDescriptors[0].Name = IntPtr.Zero;
                ImportDescriptors[0].Address = IntPtr.Zero;
                ImportDescriptors[0].Name = IntPtr.Zero;
                this.InvokeItLength(TableDescriptors[0].Handle);
                TableDescriptors[0].Handle = IntPtr.Zero;
                System.Runtime.InteropServices.Marshal.FreeCoTaskMem(TableDescriptors[0].Name);
                TableDescriptors[0].Name = IntPtr.Zero;
            }
            return isLineType;
        }

        /// <summary>
        /// Opens a classic connection from the logon string. With a Unicode library it then
        /// verifies the server reports Unicode. When IntType is still unknown it detects it with
        /// TREX_GET_ENDIAN. Each check loads and calls a helper function through the normal paths,
        /// and a failed check disconnects before throwing.
        /// </summary>
        private void ConnectClassic() {
            TextBuffer3 logonString = new TextBuffer3();
            InitializeLibrary();
            base.GetTimeout();
            // Applied with force because no connection exists yet; this happens before the
            // already-connected check.
            SetTimeout(timeout, true);
            NativeTypes.NativeErrorDetail errorDetail;
            int transactionMode;
            bool serverIsUnicode;
            ParameterDescriptor parameter;
            Exception error;
            // Connect while a handle is open throws 806.
            if (ConnectionHandle != NullHandle) {
                throw new RfcException(806, "Already connected.");
            }
            LogMessage("Start connecting to server using Classic RFC SDK.");
            ConnectionSettings.BuildLogonString(logonString);
            errorDetail = new NativeTypes.NativeErrorDetail();
            errorDetail.Message = null;
            errorDetail.Key = null;
            errorDetail.Group = 0;
            // A zero handle throws 805 with the library's error detail.
            ConnectionHandle = InvokeOpenConnection(logonString.GetText(), ref errorDetail);
            if (ConnectionHandle == IntPtr.Zero) {
                throw BuildClassicException(805, "Unable to connect to SAP system", ref errorDetail);
            }
            LogMessage("RfcOpenEx is done.");
            // Saved because both checks below force mode 0 for their own calls and restore this
            // value when they succeed.
            transactionMode = GetTransactionMode();
            // With a Unicode library the server must report Unicode, and a first export of
            // SLDAG_CHECK_FOR_UNICODE equal to "1" counts as yes.
            if (libraryUnicode) {
                LogMessage("Start checking if server is unicode.");
                serverIsUnicode = false;
                try {
                    LoadFunction("SLDAG_CHECK_FOR_UNICODE", false, false);
                    if (ExportParameters.GetCount() > 0) {
                        parameter = (ParameterDescriptor)ExportParameters.GetItem(0);
                        // For character kinds, FillImportParameter sizes the receive buffer from
                        // Decimals, so 1 leaves room for one character.
                        parameter.SetDecimals(1);
                    }
                    SetTransactionMode(0);
                    CallFunction("SLDAG_CHECK_FOR_UNICODE", false, false);
                    LogMessage("Invoking SLDAG_CHECK_FOR_UNICODE function done.");
                } catch (Exception checkError) {
                    error = checkError;
                    Disconnect();
                    throw error;
                }
                SetTransactionMode(transactionMode);
                if (ExportParameters.GetCount() > 0) {
                    parameter = (ParameterDescriptor)ExportParameters.GetItem(0);
                    if (parameter.Buffer.GetString().Equals("1")) {
                        serverIsUnicode = true;
                    } else {
                        serverIsUnicode = false;
                    }
                    // The helper's interface is discarded, so the caller starts with empty lists.
                    ExportParameters.Clear();
                    ImportParameters.Clear();
                    Tables.Clear();
                    if (!serverIsUnicode && libraryUnicode) {
                        Disconnect();
                        throw new RfcException(813, "The target server does not support Unicode, please use a non-Unicode library instead.");
                    }
                    LogMessage("Checking if server is unicode done.");
                }
            }
            // Skipped when IntType is already 0 or 1. Otherwise the first export of
            // TREX_GET_ENDIAN decides: an "L" anywhere in it gives 0, any other value gives 1.
            if (IntType != 0 && IntType != 1) {
                LogMessage("Start getting server endian type.");
                try {
                    LoadFunction("TREX_GET_ENDIAN", false, false);
                    if (ExportParameters.GetCount() > 0) {
                        parameter = (ParameterDescriptor)ExportParameters.GetItem(0);
                        parameter.SetDecimals(1);
                    }
                    SetTransactionMode(0);
                    CallFunction("TREX_GET_ENDIAN", false, false);
                    LogMessage("Invoking function module TREX_GET_ENDIAN done.");
                } catch (Exception endianError) {
                    // The original error is replaced by 816, which asks for IntType to be set by
                    // hand.
                    error = endianError;
                    Disconnect();
                    throw new RfcException(816, "Can't get the target server int type, please set the IntType config manually.");
                }
                SetTransactionMode(transactionMode);
                if (ExportParameters.GetCount() > 0) {
                    parameter = (ParameterDescriptor)ExportParameters.GetItem(0);
                    if (parameter.Buffer.IndexOf("L") != -1) {
                        IntType = 0;
                    } else {
                        IntType = 1;
                    }
                } else {
                    // An interface with no exports also ends in 816 after disconnecting.
                    Disconnect();
                    throw new RfcException(816, "Can't get the target server int type, please set the IntType config manually.");
                }
                LogMessage("Get server endian type done.");
                ExportParameters.Clear();
                ImportParameters.Clear();
                Tables.Clear();
            }
        }

        /// <summary>
        /// Copies the classic connection attributes into ConnectionAttributes as trimmed strings
        /// and mapped codes; returns 0. Without a connection it throws 807.
        /// </summary>
        private int GetAttributesClassic() {
            NativeTypes.NativeAttributes attributes;
            int result;
            if (ConnectionHandle == 0) {
                throw new RfcException(807, "Not connected to SAP system.");
            }
            LogMessage("Start getting attributes using Classic RFC SDK.");
            ConnectionAttributes.Clear();
            attributes = new NativeTypes.NativeAttributes();
            ClearAttributes(ref attributes);
            // The result is checked only after all fields are copied, so ConnectionAttributes is
            // filled even when 802 is thrown.
            result = InvokeGetAttributes(ConnectionHandle, ref attributes);
            char[] nullChars = new char[1];
            ConnectionAttributes.SetDestination(new string(attributes.Destination).TrimEnd(nullChars));
            ConnectionAttributes.SetOwnHost(new string(attributes.OwnHost).TrimEnd(nullChars));
            ConnectionAttributes.SetPartnerHost(new string(attributes.PartnerHost).TrimEnd(nullChars));
            ConnectionAttributes.SetSystemNumber(new string(attributes.SystemNumber).TrimEnd(nullChars));
            ConnectionAttributes.SetSystemId(new string(attributes.SystemId).TrimEnd(nullChars));
            ConnectionAttributes.SetClient(((ValueConverter)this).ParseInt(new string(attributes.Client).TrimEnd(nullChars)));
            ConnectionAttributes.SetUser(new string(attributes.User).TrimEnd(nullChars));
            // Trace counts as on for 'X' or '1'.
            ConnectionAttributes.SetTrace(((attributes.Trace == 'X') || (attributes.Trace == '1')) ? true : false);
            ConnectionAttributes.SetLanguage(new string(attributes.Language).TrimEnd(nullChars));
            ConnectionAttributes.SetIsoLanguage(new string(attributes.IsoLanguage).TrimEnd(nullChars));
            ConnectionAttributes.SetOwnCodepage(new string(attributes.OwnCodepage).TrimEnd(nullChars));
            ConnectionAttributes.SetPartnerCodepage(new string(attributes.PartnerCodepage).TrimEnd(nullChars));
            ConnectionAttributes.SetOwnRelease(new string(attributes.OwnRelease).TrimEnd(nullChars));
            ConnectionAttributes.SetPartnerRelease(new string(attributes.PartnerRelease).TrimEnd(nullChars));
            ConnectionAttributes.SetKernelRelease(new string(attributes.KernelRelease).TrimEnd(nullChars));
            ConnectionAttributes.SetCpicConvId(new string(attributes.CpicConvId).TrimEnd(nullChars));
            ConnectionAttributes.SetOwnCodepagePcs(new string(attributes.OwnCodepagePcs).TrimEnd(nullChars));
            ConnectionAttributes.SetPcs(((ValueConverter)this).ParseInt(new string(attributes.Pcs).TrimEnd(nullChars)));
            ConnectionAttributes.SetRealPartnerCodepage(new string(attributes.RealPartnerCodepage).TrimEnd(nullChars));
            ConnectionAttributes.SetProgramName(new string(attributes.ProgramName).TrimEnd(nullChars));
            ConnectionAttributes.SetPartnerBytesPerChar(new string(attributes.PartnerBytesPerChar).TrimEnd(nullChars));
            // Role 'C' maps to 1 and 'S' to 2. Own and partner types map '2', '3', 'E', 'R', 'F'
            // to 1 through 5. Password state 'O', 'M', 'N' maps to 1, 2, 3. Anything else gives 0.
            switch (attributes.RfcRole) {
                case 'C':
                    ConnectionAttributes.SetRfcRole(1);
                    break;
                case 'S':
                    ConnectionAttributes.SetRfcRole(2);
                    break;
                default:
                    ConnectionAttributes.SetRfcRole(0);
                    break;
            }
            switch (attributes.OwnType) {
                case '2':
                    ConnectionAttributes.SetOwnType(1);
                    break;
                case '3':
                    ConnectionAttributes.SetOwnType(2);
                    break;
                case 'E':
                    ConnectionAttributes.SetOwnType(3);
                    break;
                case 'R':
                    ConnectionAttributes.SetOwnType(4);
                    break;
                case 'F':
                    ConnectionAttributes.SetOwnType(5);
                    break;
                default:
                    ConnectionAttributes.SetOwnType(0);
                    break;
            }
            switch (attributes.PartnerType) {
                case '2':
                    ConnectionAttributes.SetPartnerType(1);
                    break;
                case '3':
                    ConnectionAttributes.SetPartnerType(2);
                    break;
                case 'E':
                    ConnectionAttributes.SetPartnerType(3);
                    break;
                case 'R':
                    ConnectionAttributes.SetPartnerType(4);
                    break;
                case 'F':
                    ConnectionAttributes.SetPartnerType(5);
                    break;
                default:
                    ConnectionAttributes.SetPartnerType(0);
                    break;
            }
            switch (attributes.PasswordState) {
                case 'O':
                    ConnectionAttributes.SetPasswordState(1);
                    break;
                case 'M':
                    ConnectionAttributes.SetPasswordState(2);
                    break;
                case 'N':
                    ConnectionAttributes.SetPasswordState(3);
                    break;
                case ' ':
                default:
                    ConnectionAttributes.SetPasswordState(0);
                    break;
            }
            if (result != 0) {
                throw CreateException(802, "Error retrieving attributes");
            }
            LogMessage("Getting attributes done using Classic RFC SDK.");
            int status = 0;
            return status;
        }

        /// <summary>
        /// Writes the current values onto a NetWeaver function handle. Exports come first, imports
        /// next, then the first TableCount tables. With clearExports true, exports are only
        /// trimmed, not sent.
        /// </summary>
        protected void SendParameters(string functionName, nint functionHandle, bool clearExports) {
            for (int index = 0; index < ExportParameters.GetCount(); index++) {
                ParameterDescriptor parameter = (ParameterDescriptor)ExportParameters.GetItem(index);
                FillParameter(parameter, functionName, "Export", functionHandle, clearExports);
            }
            for (int index = 0; index < ImportParameters.GetCount(); index++) {
                ParameterDescriptor parameter = (ParameterDescriptor)ImportParameters.GetItem(index);
                FillParameter(parameter, functionName, "Import", functionHandle, false);
            }
            for (int index = 0; index < TableCount; index++) {
                DataTable2 table = (DataTable2)Tables.GetItem(index);
                table.BindTableParameter(functionName, "Table", this, functionHandle, false, null, true);
            }
        }

        /// <summary>
        /// Reads the call's results from a NetWeaver function handle back into the lists and
        /// tables. Imports are read back too. Afterwards it resets each table's handle and both
        /// cursors.
        /// </summary>
        protected void ReceiveParameters(string functionName, nint functionHandle) {
            for (int index = 0; index < ExportParameters.GetCount(); index++) {
                ParameterDescriptor parameter = (ParameterDescriptor)ExportParameters.GetItem(index);
                ReadParameter(parameter, functionName, "Export", functionHandle, true);
            }
            for (int index = 0; index < ImportParameters.GetCount(); index++) {
                ParameterDescriptor parameter = (ParameterDescriptor)ImportParameters.GetItem(index);
                ReadParameter(parameter, functionName, "Import", functionHandle, false);
            }
            for (int index = 0; index < TableCount; index++) {
                DataTable2 table = (DataTable2)Tables.GetItem(index);
                table.FetchTableParameter(functionName, "Table", this, functionHandle, false, true);
            }
            for (int index = 0; index < TableCount; index++) {
                DataTable2 table = (DataTable2)Tables.GetItem(index);
                // Each table's handle is reset to zero here; InvokeNetWeaverFunction destroys the
                // function handle right after this method returns.
                if (table.GetHandle() != IntPtr.Zero) {
                    table.SetHandle(IntPtr.Zero);
                }
            }
            // Same cursor rule as ExtractOutputTables: the first table and its first row, or -1.
            if (GetTableCount() > 0) {
                CurrentTableIndex = 0;
                CurrentRowIndex = GetRowCount() > 0 ? 0 : -1;
            } else {
                CurrentTableIndex = -1;
                CurrentRowIndex = -1;
            }
        }

        /// <summary>
        /// Opens a NetWeaver connection from a name/value array built from ConnectionSettings. The
        /// SNC entries are added only when SNC is on.
        /// </summary>
        private void ConnectNetWeaver() {
            InitializeLibrary();
            base.GetTimeout();
            LogMessage("Start connecting to server using NetWeaver SDK.");
            // There are 13 base entries. SNC adds four, and a quality of protection other than -1
            // adds a fifth: no SNC gives 13, SNC with qop -1 gives 17, and any other qop gives 18.
            // count also goes to the open call, so it must match the filled entries.
            int count = 13;
            if (ConnectionSettings.UseSnc()) {
                count = 17;
                if (ConnectionSettings.GetSncQop() != -1) {
                    count = 18;
                }
            }
            NativeTypes.NativeConnectionParam[] parameters = new NativeTypes.NativeConnectionParam[count];
            parameters[0].Name = "type";
            // type is always "3".
            parameters[0].Value = "3";
            parameters[1].Name = "client";
            parameters[1].Value = ConnectionSettings.GetClient();
            parameters[2].Name = "user";
            parameters[2].Value = ConnectionSettings.GetUser();
            parameters[3].Name = "passwd";
            parameters[3].Value = ConnectionSettings.GetPassword();
            parameters[4].Name = "lang";
            parameters[4].Value = ConnectionSettings.GetLanguage();
            parameters[5].Name = "dest";
            parameters[5].Value = ConnectionSettings.GetDestination();
            parameters[6].Name = "gwhost";
            parameters[6].Value = ConnectionSettings.GetGatewayHost();
            parameters[7].Name = "gwserv";
            parameters[7].Value = ConnectionSettings.GetGatewayService();
            parameters[8].Name = "ashost";
            parameters[8].Value = ConnectionSettings.GetAppServerHost();
            parameters[9].Name = "sysnr";
            parameters[9].Value = ConnectionSettings.GetSystemNumber().ToString();
            parameters[10].Name = "mshost";
            parameters[10].Value = ConnectionSettings.GetMessageServerHost().ToString();
            parameters[11].Name = "r3name";
            parameters[11].Value = ConnectionSettings.GetR3Name().ToString();
            parameters[12].Name = "group";
            parameters[12].Value = ConnectionSettings.GetGroup().ToString();
            if (ConnectionSettings.UseSnc()) {
                parameters[13].Name = "snc_mode";
                parameters[13].Value = "1";
                parameters[14].Name = "snc_myname";
                parameters[14].Value = ConnectionSettings.GetSncMyName().ToString();
                parameters[15].Name = "snc_partnername";
                parameters[15].Value = ConnectionSettings.GetSncPartnerName().ToString();
                parameters[16].Name = "snc_lib";
                parameters[16].Value = ConnectionSettings.GetSncLibrary().ToString();
                if (ConnectionSettings.GetSncQop() != -1) {
                    parameters[17].Name = "snc_qop";
                    parameters[17].Value = "" + ConnectionSettings.GetSncQop();
                }
            }
            NativeTypes.NativeErrorInfo errorInfo = new NativeTypes.NativeErrorInfo();
            ConnectionHandle = InvokeOpenConnectionEx(ref parameters, (uint)count, ref errorInfo);
            // Only errorInfo.Code is checked, and a failure throws 805.
            if (errorInfo.Code != RfcNativeBinding.SapResult.rfcOK) {
                throw BuildNetWeaverException(805, "Unable to connect to SAP system", ref errorInfo);
            }
            LogMessage("Connected to server using NetWeaver SDK.");
        }

        /// <summary>
        /// Fetches the NetWeaver description of functionName into FunctionDescription and rebuilds
        /// the parameter lists and tables from it. Without a connection it throws 807; a lookup
        /// error throws 802.
        /// </summary>
        private void LoadFunctionNetWeaver(string functionName) {
            NativeTypes.NativeErrorInfo errorInfo;
            long ticks;
            if (ConnectionHandle == NullHandle) {
                throw new RfcException(807, "Not connected to SAP system.");
            }
            LogMessage("Start to get function info using NetWeaver SDK.");
            errorInfo = new NativeTypes.NativeErrorInfo();
            ticks = 0L;
            if (base.IsTimingEnabled()) {
                ticks = RfcNativeBinding.GetTicks();
            }
            FunctionDescription = InvokeGetFunctionDesc(ConnectionHandle, functionName, ref errorInfo);
            // Timing covers only the description lookup.
            if (base.IsTimingEnabled()) {
                ticks = RfcNativeBinding.GetTicks() - ticks;
                base.LogTiming("NetWeaver RFC Get Function Info ", functionName, ticks);
            }
            LogMessage("Get function info done using NetWeaver SDK.");
            if (errorInfo.Code != RfcNativeBinding.SapResult.rfcOK) {
                throw BuildNetWeaverException(802, "Error retrieving function interface.", ref errorInfo);
            }
            LoadFunctionInterface(FunctionDescription);
        }

        /// <summary>
        /// Rebuilds ImportParameters, ExportParameters, Tables and TableCount from a NetWeaver
        /// function description. Plain parameters are appended as they come. Structure and
        /// table-typed parameters also get linked tables once the loop ends. Changing parameters
        /// throw.
        /// </summary>
        protected void LoadFunctionInterface(nint functionDescription) {
            ImportParameters.Clear();
            ExportParameters.Clear();
            Tables.Clear();
            TableCount = 0;
            uint parameterCount = 0u;
            RfcNativeBinding.SapResult result = 0;
            NativeTypes.NativeErrorInfo errorInfo = new NativeTypes.NativeErrorInfo();
            result = InvokeGetParameterCount(functionDescription, ref parameterCount, ref errorInfo);
            if (result != RfcNativeBinding.SapResult.rfcOK || errorInfo.Code != RfcNativeBinding.SapResult.rfcOK) {
                throw BuildNetWeaverException(802, "Error retrieving function interface.", ref errorInfo);
            }
            System.Collections.Generic.Dictionary<int, uint> exportTables = new System.Collections.Generic.Dictionary<int, uint>();
            System.Collections.Generic.Dictionary<int, uint> importTables = new System.Collections.Generic.Dictionary<int, uint>();
            System.Collections.Generic.Dictionary<int, uint> exportStructures = new System.Collections.Generic.Dictionary<int, uint>();
            System.Collections.Generic.Dictionary<int, uint> importStructures = new System.Collections.Generic.Dictionary<int, uint>();
            for (uint index = 0u; index < parameterCount; index++) {
                NativeTypes.NativeFunctionParam parameter = new NativeTypes.NativeFunctionParam();
                result = InvokeGetParameterDescByIndex(functionDescription, index, ref parameter, ref errorInfo);
                if (result != RfcNativeBinding.SapResult.rfcOK || errorInfo.Code != RfcNativeBinding.SapResult.rfcOK) {
                    throw BuildNetWeaverException(802, "Error retrieving function interface.", ref errorInfo);
                }
                string name = new string(parameter.Name).Trim(new char[] { '\0' });
                string text = new string(parameter.Text).Trim(new char[] { '\0' });
                uint decimals = parameter.Decimals;
                uint length = parameter.Length;
                int kind = (int)parameter.Type;
                // Table parameters get their table immediately and raise TableCount, so they
                // occupy the first positions in Tables before any structure table.
                if (parameter.Direction == NativeTypes.ParameterDirection.rfcTables) {
                    AddTableTypeFromParam(parameter, true);
                    TableCount++;
                } else {
                    if (parameter.Direction == NativeTypes.ParameterDirection.rfcImport) {
                        AddImportParameter(name, "", "", kind, (int)decimals, (int)length, text);
                    } else if (parameter.Direction == NativeTypes.ParameterDirection.rfcExport) {
                        AddExportParameter(name, "", "", kind, (int)decimals, (int)length, text);
                    } else if (parameter.Direction == NativeTypes.ParameterDirection.rfcChanging) {
                        // Changing parameters, and any direction not listed, throw.
                        throw new RfcException(-1, "Changing parameter is not supported.");
                    } else {
                        throw new RfcException(-1, "Got a non-table type parameter in the table parameter.");
                    }
                    // Structure and table-typed parameters map their list position to their
                    // description index; their tables are built after the loop.
                    if (parameter.Type == NativeTypes.RfcType.RFCTYPE_STRUCTURE) {
                        if (parameter.Direction == NativeTypes.ParameterDirection.rfcImport) {
                            importStructures.Add(ImportParameters.GetCount() - 1, index);
                        } else if (parameter.Direction == NativeTypes.ParameterDirection.rfcExport) {
                            exportStructures.Add(ExportParameters.GetCount() - 1, index);
                        } else if (parameter.Direction == NativeTypes.ParameterDirection.rfcChanging) {
                            throw new RfcException(-1, "Changing parameter is not supported.");
                        } else {
                            throw new RfcException(-1, "Got a structure type parameter in the table parameter.");
                        }
                    }
                    if (parameter.Type == NativeTypes.RfcType.RFCTYPE_TABLE) {
                        if (parameter.Direction == NativeTypes.ParameterDirection.rfcImport) {
                            importTables.Add(ImportParameters.GetCount() - 1, index);
                        } else if (parameter.Direction == NativeTypes.ParameterDirection.rfcExport) {
                            exportTables.Add(ExportParameters.GetCount() - 1, index);
                        } else if (parameter.Direction == NativeTypes.ParameterDirection.rfcChanging) {
                            throw new RfcException(-1, "Changing parameter is not supported.");
                        } else {
                            throw new RfcException(-1, "Table type parameter parsing error.");
                        }
                    }
                }
            }
            // Tables are appended in this order: export structures, import structures, export
            // tables, import tables.
            LoadComplexParameters(functionDescription, exportStructures, ExportParameters, false);
            LoadComplexParameters(functionDescription, importStructures, ImportParameters, false);
            LoadComplexParameters(functionDescription, exportTables, ExportParameters, true);
            LoadComplexParameters(functionDescription, importTables, ImportParameters, true);
        }

        /// <summary>
        /// For each remembered parameter, fetches its description again, appends a table of its
        /// type and links the parameter to it.
        /// </summary>
        private void LoadComplexParameters(nint functionDescription, System.Collections.Generic.Dictionary<int, uint> positions, ObjectList parameters, bool isTable) {
            NativeTypes.NativeErrorInfo errorInfo;
            errorInfo = new NativeTypes.NativeErrorInfo();
            foreach (System.Collections.Generic.KeyValuePair<int, uint> entry in positions) {
                int parameterIndex = entry.Key;
                uint descriptionIndex = entry.Value;
                NativeTypes.NativeFunctionParam description = new NativeTypes.NativeFunctionParam();
                RfcNativeBinding.SapResult result = InvokeGetParameterDescByIndex(functionDescription, descriptionIndex, ref description, ref errorInfo);
                if (result != RfcNativeBinding.SapResult.rfcOK || errorInfo.Code != RfcNativeBinding.SapResult.rfcOK) {
                    throw BuildNetWeaverException(802, "Error retrieving function interface.", ref errorInfo);
                }
                // isTable false gives a structure a single row; true leaves the table empty.
                AddTableTypeFromParam(description, isTable);
                int tableIndex = Tables.GetCount() - 1;
                ParameterDescriptor parameter = (ParameterDescriptor)parameters.GetItem(parameterIndex);
                DataTable2 table = (DataTable2)Tables.GetItem(tableIndex);
                // Scale is the link that FillParameter and ReadParameter follow to this table, and
                // Description carries its type name.
                parameter.SetScale(tableIndex);
                parameter.SetDescription(table.GetTypeName());
            }
        }

        /// <summary>
        /// Strips trailing NUL characters from the fixed-size name before building the table.
        /// </summary>
        private void AddTableTypeFromParam(NativeTypes.NativeFunctionParam parameter, bool isTable) {
            string name = new string(parameter.Name);
            char[] nullChars = new char[1] { '\0' };
            AddTableType(name.Trim(nullChars), (int)parameter.Length, parameter.TypeDescHandle, isTable);
        }

        /// <summary>
        /// Appends a DataTable2 built from a NetWeaver type handle, with the type name and every
        /// field as a column. Non-table types get one row. Errors from the type calls throw 802.
        /// </summary>
        public void AddTableType(string name, int rowLength, nint typeHandle, bool isTable) {
            DataTable2 table = new DataTable2();
            table.SetDirect(false);
            table.SetTableName(name);
            table.SetRowLength(rowLength);
            // A 31-character buffer that InvokeGetTypeName fills; trailing NULs are trimmed below.
            string typeName = new string(new char[31]);
            NativeTypes.NativeErrorInfo errorInfo;
            errorInfo = new NativeTypes.NativeErrorInfo();
            RfcNativeBinding.SapResult result = InvokeGetTypeName(typeHandle, typeName, ref errorInfo);
            if (result != RfcNativeBinding.SapResult.rfcOK || errorInfo.Code != RfcNativeBinding.SapResult.rfcOK) {
                throw BuildNetWeaverException(802, "Error retrieving table type name.", ref errorInfo);
            }
            table.SetTypeName(typeName.Trim(new char[1] { '\0' }));
            LoadTableFields(table, typeHandle);
            if (!isTable) {
                table.EnsureRowCount(1);
            }
            Tables.Append(table);
        }

        /// <summary>
        /// Adds one column per field of the type handle, using the field's name, offset, length,
        /// decimals and numeric type.
        /// </summary>
        private void LoadTableFields(DataTable2 table, nint typeHandle) {
            uint fieldCount = 0u;
            NativeTypes.NativeErrorInfo errorInfo;
            errorInfo = new NativeTypes.NativeErrorInfo();
            RfcNativeBinding.SapResult result = InvokeGetFieldCount(typeHandle, ref fieldCount, ref errorInfo);
            if (result != RfcNativeBinding.SapResult.rfcOK || errorInfo.Code != RfcNativeBinding.SapResult.rfcOK) {
                throw BuildNetWeaverException(802, "Error retrieving table field count.", ref errorInfo);
            }
            for (uint index = 0u; index < fieldCount; index++) {
                NativeTypes.NativeFieldInfo field = new NativeTypes.NativeFieldInfo();
                result = InvokeGetFieldDescByIndex(typeHandle, index, ref field, ref errorInfo);
                if (result != RfcNativeBinding.SapResult.rfcOK || errorInfo.Code != RfcNativeBinding.SapResult.rfcOK) {
                    throw BuildNetWeaverException(802, "Error retrieving function interface.", ref errorInfo);
                }
                string name = new string(field.Name).Trim(new char[1] { '\0' });
                int type = (int)field.Type;
                int length = (int)field.Length;
                int decimals = (int)field.Decimals;
                int offset = (int)field.Offset;
                table.AddColumnRaw(name, offset, length, decimals, type, "");
            }
        }

        /// <summary>
        /// Copies NetWeaver connection attributes into ConnectionAttributes and returns 0. Without
        /// a connection it throws 807.
        /// </summary>
        private int GetAttributesNetWeaver() {
            NativeTypes.NativeAttributesEx attributes;
            NativeTypes.NativeErrorInfo errorInfo;
            RfcNativeBinding.SapResult result;
            int status;
            if (ConnectionHandle == NullHandle) {
                throw new RfcException(807, "Not connected to SAP system.");
            }
            LogMessage("Start get attributes using NetWeaver SDK.");
            ConnectionAttributes.Clear();
            attributes = new NativeTypes.NativeAttributesEx();
            errorInfo = new NativeTypes.NativeErrorInfo();
            result = RfcNativeBinding.SapResult.rfcOK;
            result = InvokeGetConnectionAttributes(ConnectionHandle, ref attributes, ref errorInfo);
            if (result != RfcNativeBinding.SapResult.rfcOK || errorInfo.Code != RfcNativeBinding.SapResult.rfcOK) {
                // Unlike the classic path, an error throws before any field is copied.
                throw BuildNetWeaverException(802, "Error retrieving attributes.", ref errorInfo);
            }
            char[] nullChars = new char[1] { '\0' };
            ConnectionAttributes.SetDestination(new string(attributes.Destination).TrimEnd(nullChars));
            ConnectionAttributes.SetOwnHost(new string(attributes.Host).TrimEnd(nullChars));
            ConnectionAttributes.SetPartnerHost(new string(attributes.PartnerHost).TrimEnd(nullChars));
            ConnectionAttributes.SetSystemNumber(new string(attributes.SystemNumber).TrimEnd(nullChars));
            ConnectionAttributes.SetSystemId(new string(attributes.SystemId).TrimEnd(nullChars));
            ConnectionAttributes.SetClient(((ValueConverter)this).ParseInt(new string(attributes.Client).TrimEnd(nullChars)));
            ConnectionAttributes.SetUser(new string(attributes.User).TrimEnd(nullChars));
            // Any first character other than '0' counts as tracing on.
            ConnectionAttributes.SetTrace(attributes.Trace[0] == '0' ? false : true);
            ConnectionAttributes.SetLanguage(new string(attributes.Language).TrimEnd(nullChars));
            ConnectionAttributes.SetIsoLanguage(new string(attributes.IsoLanguage).TrimEnd(nullChars));
            ConnectionAttributes.SetOwnCodepage(new string(attributes.Codepage).TrimEnd(nullChars));
            ConnectionAttributes.SetPartnerCodepage(new string(attributes.PartnerCodepage).TrimEnd(nullChars));
            ConnectionAttributes.SetOwnRelease(new string(attributes.Release).TrimEnd(nullChars));
            ConnectionAttributes.SetPartnerRelease(new string(attributes.PartnerRelease).TrimEnd(nullChars));
            ConnectionAttributes.SetKernelRelease(new string(attributes.KernelRelease).TrimEnd(nullChars));
            ConnectionAttributes.SetCpicConvId(new string(attributes.CpicConvId).TrimEnd(nullChars));
            ConnectionAttributes.SetProgramName(new string(attributes.ProgramName).TrimEnd(nullChars));
            ConnectionAttributes.SetPartnerBytesPerChar(new string(attributes.PartnerBytesPerChar).TrimEnd(nullChars));
            switch (attributes.RfcRole[0]) {
                case 'C':
                    ConnectionAttributes.SetRfcRole(1);
                    break;
                case 'S':
                    ConnectionAttributes.SetRfcRole(2);
                    break;
                default:
                    ConnectionAttributes.SetRfcRole(0);
                    break;
            }
            switch (attributes.Type[0]) {
                case '2':
                    ConnectionAttributes.SetOwnType(1);
                    break;
                case '3':
                    ConnectionAttributes.SetOwnType(2);
                    break;
                case 'E':
                    ConnectionAttributes.SetOwnType(3);
                    break;
                case 'R':
                    ConnectionAttributes.SetOwnType(4);
                    break;
                case 'F':
                    ConnectionAttributes.SetOwnType(5);
                    break;
                default:
                    ConnectionAttributes.SetOwnType(0);
                    break;
            }
            switch (attributes.PartnerType[0]) {
                case '2':
                    ConnectionAttributes.SetPartnerType(1);
                    break;
                case '3':
                    ConnectionAttributes.SetPartnerType(2);
                    break;
                case 'E':
                    ConnectionAttributes.SetPartnerType(3);
                    break;
                case 'R':
                    ConnectionAttributes.SetPartnerType(4);
                    break;
                case 'F':
                    ConnectionAttributes.SetPartnerType(5);
                    break;
                default:
                    ConnectionAttributes.SetPartnerType(0);
                    break;
            }
            // Password state is always 0 on this path.
            ConnectionAttributes.SetPasswordState(0);
            LogMessage("Get attributes is done using NetWeaver SDK.");
            status = 0;
            return status;
        }

        /// <summary>
        /// Turns one ParameterDescriptor into a classic descriptor slot. With isOutput true it sets
        /// the name and type and allocates a receive buffer sized by kind. With isOutput false it
        /// also encodes the value into newly allocated task memory. The slot owns all memory it
        /// points to until FreeDescriptors or ReadExportParameter releases it.
        /// </summary>
        public void FillImportParameter(ParameterDescriptor parameter, ref NativeTypes.NativeParameterDescriptor descriptor, bool isOutput, bool unicode) {
            int bufferSize, charLength;
            // Earlier memory in the slot is freed first, so a slot can be refilled; ExtraAddress
            // is not touched here.
            if (descriptor.Name != IntPtr.Zero) {
                System.Runtime.InteropServices.Marshal.FreeCoTaskMem(descriptor.Name);
            }
            if (descriptor.Address != IntPtr.Zero) {
                System.Runtime.InteropServices.Marshal.FreeCoTaskMem(descriptor.Address);
            }
            descriptor.Name = NativeConvert.AllocStringPointer(parameter.Name, unicode);
            descriptor.NameLength = (uint)parameter.Name.Length;
            // Kind 17 is passed as native type 4. Every other kind is passed as its own number,
            // except kind 5, which the branches below send as 28.
            if (parameter.Kind == 17) {
                descriptor.Type = 4u;
            } else {
                descriptor.Type = (uint)parameter.Kind;
            }
            if (isOutput) {
                parameter.Buffer.Trim();
                bufferSize = 1024;
                // Fixed kinds get set byte lengths (8, 6, 4, 2, 1, 8, 16), but bufferSize stays
                // 1024, so the buffer is larger than Length. Character kinds 6, 0 and 17 use
                // Decimals as a character count, doubled under Unicode: Decimals 10 gives 20
                // bytes.
                switch (parameter.Kind) {
                    case 1:
                        descriptor.Length = 8;
                        break;
                    case 3:
                        descriptor.Length = 6;
                        break;
                    case 8:
                        descriptor.Length = 4;
                        break;
                    case 9:
                        descriptor.Length = 2;
                        break;
                    case 10:
                        descriptor.Length = 1;
                        break;
                    case 7:
                        descriptor.Length = 8u;
                        break;
                    case 2:
                        descriptor.Length = 16u;
                        break;
                    case 6:
                    case 0:
                    case 17:
                        charLength = unicode ? parameter.Decimals * 2 : parameter.Decimals;
                        descriptor.Length = (uint)charLength;
                        bufferSize = charLength;
                        break;
                    // These kinds receive through a pointer-sized cell that starts out holding a
                    // null pointer; ReadExportParameter later reads the data at the pointer the
                    // cell holds.
                    case 5:
                    case 28:
                    case 29:
                        if (parameter.Kind == 5) {
                            descriptor.Type = 28u;
                        }
                        descriptor.Length = 0u;
                        descriptor.ExtraAddress = IntPtr.Zero;
                        descriptor.Address = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(IntPtr.Size);
                        System.Runtime.InteropServices.Marshal.WriteIntPtr(descriptor.Address, descriptor.ExtraAddress);
                        break;
                    // Kind 30 receives into an empty NativeStructureValue laid out in task memory.
                    case 30:
                        NativeTypes.NativeStructureValue emptyValue = new NativeTypes.NativeStructureValue();
                        emptyValue.Length = 0;
                        emptyValue.Data = IntPtr.Zero;
                        InitStructureValue(ref emptyValue, 0);
                        descriptor.ExtraAddress = IntPtr.Zero;
                        descriptor.Length = (uint)System.Runtime.InteropServices.Marshal.SizeOf(typeof(NativeTypes.NativeStructureValue));
                        descriptor.Address = System.Runtime.InteropServices.Marshal.AllocCoTaskMem((int)descriptor.Length);
                        System.Runtime.InteropServices.Marshal.StructureToPtr(emptyValue, descriptor.Address, true);
                        break;
                    default:
                        // Other kinds get 1024 bytes, or Decimals bytes when that is larger:
                        // Decimals 2000 gives 2000 bytes.
                        if (parameter.Decimals > 1024) {
                            descriptor.Length = (uint)parameter.Decimals;
                            bufferSize = parameter.Decimals;
                        } else {
                            descriptor.Length = 1024u;
                        }
                        break;
                }
                // Kinds 5, 28, 29 and 30 already have Address set above.
                if (parameter.Kind != 29 && parameter.Kind != 28 && parameter.Kind != 5 && parameter.Kind != 30) {
                    descriptor.Address = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(bufferSize);
                }
            }
            else {
                // Input branch: values for kinds 1, 3 and 2 are cut to 8, 6 and 16 bytes first.
                if (parameter.Kind == 1 && parameter.Buffer.GetLength() > 8) {
                    parameter.Buffer.SetLength(8);
                }
                if (parameter.Kind == 3 && parameter.Buffer.GetLength() > 6) {
                    parameter.Buffer.SetLength(6);
                }
                if (parameter.Kind == 2 && parameter.Buffer.GetLength() > 16) {
                    parameter.Buffer.SetLength(16);
                }
                switch (parameter.Kind) {
                    case 9:
                        descriptor.Address = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(2);
                        // Integer kinds are written in native width from Buffer.ToInt(); the casts
                        // truncate larger values.
                        System.Runtime.InteropServices.Marshal.WriteInt16(descriptor.Address, (short)parameter.Buffer.ToInt());
                        descriptor.Length = 2u;
                        return;
                    case 10:
                        descriptor.Address = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(1);
                        System.Runtime.InteropServices.Marshal.WriteByte(descriptor.Address, (byte)parameter.Buffer.ToInt());
                        descriptor.Length = 1u;
                        return;
                    case 8:
                        descriptor.Address = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(4);
                        System.Runtime.InteropServices.Marshal.WriteInt32(descriptor.Address, parameter.Buffer.ToInt());
                        descriptor.Length = 4u;
                        return;
                    case 7: {
                            descriptor.Address = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(8);
                            double[] doubleValue = new double[1];
                            try {
                                // Text that does not parse as a double is sent as 0.0.
                                doubleValue[0] = double.Parse(parameter.Buffer.GetString());
                            } catch (Exception) {
                                doubleValue[0] = 0.0;
                            }
                            System.Runtime.InteropServices.Marshal.Copy(doubleValue, 0, descriptor.Address, 1);
                            descriptor.Length = 8u;
                            return;
                        }
                    case 2: {
                            // An empty packed value is sent as "0".
                            if (parameter.Buffer.GetLength() == 0) {
                                parameter.Buffer.SetString("0");
                            }
                            byte[] bcdBytes = new byte[16];
                            byte[] textBytes = NativeConvert.EncodeString(parameter.Buffer.GetString(), unicode);
                            // ConvertCharToBcd packs the text into 16 bytes and may update
                            // parameter.Start.
                            ConvertCharToBcd(textBytes, textBytes.Length, ref parameter.Start, bcdBytes, 16);
                            descriptor.Address = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(16);
                            descriptor.Length = 16u;
                            System.Runtime.InteropServices.Marshal.Copy(bcdBytes, 0, descriptor.Address, 16);
                            return;
                        }
                    case 0:
                    case 28:
                    case 29: {
                            string text = BufferHelper.ToText(parameter.Buffer.GetBytes());
                            byte[] textBytes = NativeConvert.EncodeString(text, unicode);
                            descriptor.Address = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(textBytes.Length);
                            System.Runtime.InteropServices.Marshal.Copy(textBytes, 0, descriptor.Address, textBytes.Length);
                            descriptor.Length = (uint)textBytes.Length;
                            // Kinds 28 and 29 keep the data in ExtraAddress and send Address as a
                            // cell that holds that pointer; FreeDescriptors frees both.
                            if (parameter.Kind == 29 || parameter.Kind == 28) {
                                descriptor.ExtraAddress = descriptor.Address;
                                descriptor.Address = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(IntPtr.Size);
                                System.Runtime.InteropServices.Marshal.WriteIntPtr(descriptor.Address, descriptor.ExtraAddress);
                            }
                            return;
                        }
                    case 6: {
                            string digits = BufferHelper.ToText(parameter.Buffer.GetBytes());
                            // Kind 6 is left-padded with zeros to Decimals digits, so with
                            // Decimals 5, "42" becomes "00042". Longer input keeps its last
                            // Decimals characters.
                            int padding = parameter.Decimals - digits.Length;
                            if (padding < 0) {
                                digits = digits.Substring(digits.Length - parameter.Decimals);
                            } else {
                                while (padding-- > 0) {
                                    digits = "0" + digits;
                                }
                            }
                            byte[] digitBytes = NativeConvert.EncodeString(digits, unicode);
                            descriptor.Address = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(digitBytes.Length);
                            System.Runtime.InteropServices.Marshal.Copy(digitBytes, 0, descriptor.Address, digitBytes.Length);
                            descriptor.Length = (uint)digitBytes.Length;
                            return;
                        }
                    case 17: {
                            // Scale -1 means no table is linked, so the buffer's bytes go as they
                            // are. Otherwise row 0 of the linked structure table is encoded and
                            // sent.
                            if (parameter.Scale == -1) {
                                byte[] rawValue = parameter.Buffer.GetBytes();
                                descriptor.Address = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(rawValue.Length);
                                System.Runtime.InteropServices.Marshal.Copy(rawValue, 0, descriptor.Address, rawValue.Length);
                                descriptor.Length = (uint)rawValue.Length;
                                return;
                            }
                            DataTable2 structure = GetTable(parameter.Scale);
                            TextBuffer3 rowText = new TextBuffer3();
                            structure.WriteRowValue(0, rowText, this);
                            byte[] rowBytes = rowText.ToArray();
                            descriptor.Address = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(rowBytes.Length);
                            System.Runtime.InteropServices.Marshal.Copy(rowBytes, 0, descriptor.Address, rowBytes.Length);
                            descriptor.Length = (uint)rowBytes.Length;
                            return;
                        }
                    case 5: {
                            // Kind 5 goes out as type 28: the linked table is written as XML and
                            // sent through a pointer cell, like kinds 28 and 29.
                            descriptor.Type = 28u;
                            DataTable2 nestedTable = GetTable(parameter.GetScale());
                            TextBuffer3 xml = new TextBuffer3();
                            nestedTable.WriteXmlElement(xml, this);
                            byte[] xmlBytes = NativeConvert.ToBytesFromValue(xml);
                            descriptor.ExtraAddress = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(xmlBytes.Length);
                            System.Runtime.InteropServices.Marshal.Copy(xmlBytes, 0, descriptor.ExtraAddress, xmlBytes.Length);
                            descriptor.Length = (uint)xmlBytes.Length;
                            descriptor.Address = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(IntPtr.Size);
                            System.Runtime.InteropServices.Marshal.WriteIntPtr(descriptor.Address, descriptor.ExtraAddress);
                            return;
                        }
                    case 30: {
                            string text = BufferHelper.ToText(parameter.Buffer.GetBytes());
                            byte[] textBytes = NativeConvert.EncodeString(text, unicode);
                            // An empty value sends a null data pointer with length 0.
                            if (textBytes.Length == 0) {
                                descriptor.ExtraAddress = System.IntPtr.Zero;
                            } else {
                                descriptor.ExtraAddress = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(textBytes.Length);
                                System.Runtime.InteropServices.Marshal.Copy(textBytes, 0, descriptor.ExtraAddress, textBytes.Length);
                            }
                            NativeTypes.NativeStructureValue value = new NativeTypes.NativeStructureValue();
                            value.Data = descriptor.ExtraAddress;
                            value.Length = textBytes.Length;
                            InitStructureValue(ref value, textBytes.Length);
                            descriptor.Length = (uint)System.Runtime.InteropServices.Marshal.SizeOf(typeof(NativeTypes.NativeStructureValue));
                            descriptor.Address = System.Runtime.InteropServices.Marshal.AllocCoTaskMem((int)descriptor.Length);
                            System.Runtime.InteropServices.Marshal.StructureToPtr(value, descriptor.Address, true);
                            return;
                        }
                    // Kinds 1, 3 and 4, and any kind not listed, fall through to a raw copy of the
                    // buffer bytes.
                    case 1:
                    case 3:
                    case 4:
                        break;
                }
                byte[] rawBytes = parameter.Buffer.GetBytes();
                descriptor.Address = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(rawBytes.Length);
                System.Runtime.InteropServices.Marshal.Copy(rawBytes, 0, descriptor.Address, rawBytes.Length);
                descriptor.Length = (uint)rawBytes.Length;
            }
        }

        /// <summary>
        /// Copies one returned export slot back into its ParameterDescriptor, decoding by kind,
        /// then frees the slot's name and value memory. Kinds 17 and 5 with a linked table write
        /// into that table instead of the buffer.
        /// </summary>
        public void ReadExportParameter(ParameterDescriptor parameter, ref NativeTypes.NativeParameterDescriptor descriptor, bool unicode) {
            byte[] rawBytes;
            int intValue, shortValue;
            if (descriptor.Name == IntPtr.Zero) {
                return;
            }
            // Slots that were never filled are skipped above; a filled slot without an Address
            // throws.
            if (descriptor.Address == IntPtr.Zero) {
                throw new RfcException(-1, "Parameter update error. Null value returned from DLL call.");
            }

            parameter.Buffer.Trim();
            switch (parameter.Kind) {
                case 8:
                    intValue = System.Runtime.InteropServices.Marshal.ReadInt32(descriptor.Address);
                    parameter.Buffer.SetInt(intValue);
                    break;
                case 9:
                    shortValue = System.Runtime.InteropServices.Marshal.ReadInt16(descriptor.Address);
                    parameter.Buffer.SetInt(shortValue);
                    break;
                case 10:
                    int byteValue = System.Runtime.InteropServices.Marshal.ReadByte(descriptor.Address);
                    parameter.Buffer.SetInt(byteValue);
                    break;
                case 7: {
                        double[] doubleValue = new double[1];
                        System.Runtime.InteropServices.Marshal.Copy(descriptor.Address, doubleValue, 0, 1);
                        parameter.Buffer.SetString(doubleValue[0].ToString());
                        break;
                    }
                case 0:
                case 1:
                case 3: {
                        rawBytes = new byte[descriptor.Length];
                        System.Runtime.InteropServices.Marshal.Copy(descriptor.Address, rawBytes, 0, (int)descriptor.Length);
                        string text = NativeConvert.DecodeString(rawBytes, 0, (int)descriptor.Length, unicode);
                        // TrimEnd with an empty array trims trailing white space.
                        parameter.Buffer.SetBytes(BufferHelper.ToBytes(text.TrimEnd(new char[0])));
                        break;
                    }
                case 2: {
                        rawBytes = new byte[descriptor.Length];
                        System.Runtime.InteropServices.Marshal.Copy(descriptor.Address, rawBytes, 0, (int)descriptor.Length);
                        byte[] textBytes = new byte[128];
                        // The packed bytes are unpacked into a 128-byte text buffer using
                        // parameter.Start, then normalized.
                        this.ConvertBcdToChar(rawBytes, rawBytes.Length, parameter.Start, textBytes, 128);
                        parameter.Buffer.SetString(NativeConvert.DecodeString(textBytes, 0, 128, unicode));
                        parameter.Buffer.Normalize();
                        break;
                    }
                case 6:
                    // An empty value reads as "0".
                    if (descriptor.Length == 0u) {
                        parameter.Buffer.SetString("0");
                    } else {
                        rawBytes = new byte[descriptor.Length];
                        System.Runtime.InteropServices.Marshal.Copy(descriptor.Address, rawBytes, 0, (int)descriptor.Length);
                        string digits = NativeConvert.DecodeString(rawBytes, 0, (int)descriptor.Length, unicode);
                        // Leading zeros are stripped but one digit is kept: "00042" becomes "42"
                        // and "000" becomes "0".
                        while (digits.StartsWith("0") && digits.Length > 1) {
                            digits = digits.Substring(1);
                        }
                        parameter.Buffer.SetString(digits);
                    }
                    break;
                case 17:
                    // A linked structure table is emptied and the bytes loaded as its only row;
                    // without a link the bytes stay in the buffer.
                    if (parameter.Scale != -1) {
                        DataTable2 structure = GetTable(parameter.Scale);
                        rawBytes = new byte[descriptor.Length];
                        System.Runtime.InteropServices.Marshal.Copy(descriptor.Address, rawBytes, 0, (int)descriptor.Length);
                        structure.EnsureRowCount(0);
                        structure.LoadRow(rawBytes, this);
                    } else {
                        rawBytes = new byte[descriptor.Length];
                        System.Runtime.InteropServices.Marshal.Copy(descriptor.Address, rawBytes, 0, (int)descriptor.Length);
                        parameter.Buffer.SetBytes(rawBytes);
                    }
                    break;
                case 28:
                case 29: {
                        rawBytes = new byte[descriptor.Length];
                        // Address is a cell, and the data sits at the pointer it holds, Length
                        // bytes long.
                        IntPtr valuePointer = (IntPtr)System.Runtime.InteropServices.Marshal.ReadIntPtr(descriptor.Address);
                        System.Runtime.InteropServices.Marshal.Copy(valuePointer, rawBytes, 0, (int)descriptor.Length);
                        // Under Unicode the text is decoded and trimmed; otherwise only trailing
                        // space bytes are removed.
                        if (unicode) {
                            string text = NativeConvert.DecodeTrimmedString(rawBytes, 0, (int)descriptor.Length, unicode);
                            parameter.Buffer.SetBytes(BufferHelper.ToBytes(text.TrimEnd(new char[0])));
                        }
                        else {
                            parameter.Buffer.SetBytes(NativeConvert.TrimTrailingSpaceBytes(rawBytes));
                        }
                        break;
                    }
                case 5: {
                        rawBytes = new byte[descriptor.Length];
                        IntPtr valuePointer = (IntPtr)System.Runtime.InteropServices.Marshal.ReadIntPtr(descriptor.Address);
                        System.Runtime.InteropServices.Marshal.Copy(valuePointer, rawBytes, 0, (int)descriptor.Length);
                        TextBuffer3 xml = new TextBuffer3();
                        // The received XML is loaded into the linked nested table.
                        xml.SetText(NativeConvert.DecodeTrimmedText(rawBytes));
                        DataTable2 nestedTable = GetTable(parameter.GetScale());
                        nestedTable.WriteXmlDocument(xml);
                        break;
                    }
                case 30: {
                        NativeTypes.NativeStructureValue value = new NativeTypes.NativeStructureValue();
                        // The structure supplies the data pointer and length.
                        value = (NativeTypes.NativeStructureValue)System.Runtime.InteropServices.Marshal.PtrToStructure(descriptor.Address, typeof(NativeTypes.NativeStructureValue));
                        rawBytes = new byte[value.Length];
                        System.Runtime.InteropServices.Marshal.Copy(value.Data, rawBytes, 0, value.Length);
                        if (unicode) {
                            string text = NativeConvert.DecodeTrimmedString(rawBytes, 0, value.Length, unicode);
                            parameter.Buffer.SetBytes(BufferHelper.ToBytes(text.TrimEnd(new char[0])));
                        } else {
                            parameter.Buffer.SetBytes(NativeConvert.TrimTrailingSpaceBytes(rawBytes));
                        }
                        break;
                    }
                default:
                    rawBytes = new byte[descriptor.Length];
                    System.Runtime.InteropServices.Marshal.Copy(descriptor.Address, rawBytes, 0, (int)descriptor.Length);
                    parameter.Buffer.SetBytes(rawBytes);
                    break;
            }
            // Name and Address are freed and zeroed here. ExtraAddress is left for
            // FreeDescriptors, which CallFunctionClassic runs on the export slots after the tables
            // are read.
            System.Runtime.InteropServices.Marshal.FreeCoTaskMem(descriptor.Name);
            System.Runtime.InteropServices.Marshal.FreeCoTaskMem(descriptor.Address);
            descriptor.Name = IntPtr.Zero;
            descriptor.Address = IntPtr.Zero;
        }

        /// <summary>
        /// Writes one parameter value onto a NetWeaver function handle, using the setter that
        /// matches its kind. Any setter failure throws 802 naming the parameter.
        /// </summary>
        public void FillParameter(ParameterDescriptor parameter, string functionName, string direction, nint functionHandle, bool clearOnly) {
            NativeTypes.NativeErrorInfo errorInfo;
            RfcNativeBinding.SapResult result;
            double doubleValue;
            DataTable2 table;
            char[] chars;
            // clearOnly, used for exports before a NetWeaver call, only trims the buffer and sends
            // nothing.
            if (clearOnly) {
                parameter.Buffer.Trim();
            } else {
                errorInfo = new NativeTypes.NativeErrorInfo();
                result = 0;
                switch (parameter.Kind) {
                    case 9:
                        result = SetInt2Value(functionName, direction, functionHandle, parameter.Name, (short)parameter.Buffer.ToInt(), ref errorInfo);
                        if (result != RfcNativeBinding.SapResult.rfcOK || errorInfo.Code != RfcNativeBinding.SapResult.rfcOK) {
                            throw BuildNetWeaverException(802, "Fill type ptInt2 parameter value error, parameter name: " + parameter.Name + ".", ref errorInfo);
                        }
                        break;
                    case 10:
                        result = SetInt1Value(functionName, direction, functionHandle, parameter.Name, (byte)parameter.Buffer.ToInt(), ref errorInfo);
                        if (result != RfcNativeBinding.SapResult.rfcOK || errorInfo.Code != RfcNativeBinding.SapResult.rfcOK) {
                            throw BuildNetWeaverException(802, "Fill type ptInt1 parameter value error, parameter name: " + parameter.Name + ".", ref errorInfo);
                        }
                        break;
                    case 8:
                        result = SetIntValue(functionName, direction, functionHandle, parameter.Name, parameter.Buffer.ToInt(), ref errorInfo);
                        if (result != RfcNativeBinding.SapResult.rfcOK || errorInfo.Code != RfcNativeBinding.SapResult.rfcOK) {
                            throw BuildNetWeaverException(802, "Fill type ptInt parameter value error, parameter name: " + parameter.Name + ".", ref errorInfo);
                        }
                        break;
                    // Kinds 7 and 2 are both sent as doubles, and unparseable text becomes 0.0.
                    case 7:
                    case 2:
                        doubleValue = 0.0;
                        try {
                            doubleValue = double.Parse(parameter.Buffer.GetString());
                        } catch (Exception) {
                            doubleValue = 0.0;
                        }
                        result = SetFloatValue(functionName, direction, functionHandle, parameter.Name, doubleValue, ref errorInfo);
                        if (result != RfcNativeBinding.SapResult.rfcOK || errorInfo.Code != RfcNativeBinding.SapResult.rfcOK) {
                            throw BuildNetWeaverException(802, "Fill parameter value error, parameter name: " + parameter.Name + ".", ref errorInfo);
                        }
                        break;
                    case 23:
                        result = SetDecF16Value(functionName, direction, functionHandle, parameter.Name, parameter.Buffer.GetBytes(), ref errorInfo);
                        if (result != RfcNativeBinding.SapResult.rfcOK || errorInfo.Code != RfcNativeBinding.SapResult.rfcOK) {
                            throw BuildNetWeaverException(802, "Fill type ptDecF16 parameter value error, parameter name: " + parameter.Name + ".", ref errorInfo);
                        }
                        break;
                    case 24:
                        result = SetDecF34Value(functionName, direction, functionHandle, parameter.Name, parameter.Buffer.GetBytes(), ref errorInfo);
                        if (result != RfcNativeBinding.SapResult.rfcOK || errorInfo.Code != RfcNativeBinding.SapResult.rfcOK) {
                            throw BuildNetWeaverException(802, "Fill type ptDecF34 parameter value error, parameter name: " + parameter.Name + ".", ref errorInfo);
                        }
                        break;
                    // Kind 5 and 17 parameters are written through their linked table, with the
                    // last argument true for 5 and false for 17; without a link they are skipped.
                    case 5:
                        if (parameter.Scale != -1) {
                            table = GetTable(parameter.Scale);
                            table.BindTableParameter(functionName, direction, this, functionHandle, false, null, true);
                        }
                        break;
                    case 17:
                        if (parameter.Scale != -1) {
                            table = GetTable(parameter.Scale);
                            table.BindTableParameter(functionName, direction, this, functionHandle, false, null, false);
                        }
                        break;
                    // Kind 14 is skipped.
                    case 14:
                        break;
                    case 0:
                    case 1:
                    case 3:
                    case 6:
                    case 29:
                    case 30:
                        chars = parameter.Buffer.GetString().ToCharArray();
                        result = SetCharsValue(functionName, direction, functionHandle, parameter.Name, chars, (uint)chars.Length, ref errorInfo);
                        if (result != RfcNativeBinding.SapResult.rfcOK || errorInfo.Code != RfcNativeBinding.SapResult.rfcOK) {
                            throw BuildNetWeaverException(802, "Fill parameter value error, parameter name: " + parameter.Name + ".", ref errorInfo);
                        }
                        break;
                    default:
                        result = SetBytesValue(functionName, direction, functionHandle, parameter.Name, parameter.Buffer.GetBytes(), (uint)parameter.Buffer.GetLength(), ref errorInfo);
                        if (result != RfcNativeBinding.SapResult.rfcOK || errorInfo.Code != RfcNativeBinding.SapResult.rfcOK) {
                            throw BuildNetWeaverException(802, "Fill parameter value error, parameter name: " + parameter.Name + ".", ref errorInfo);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Reads one parameter value from a NetWeaver function handle into its buffer, using the
        /// getter that matches its kind. Kinds 5 and 17 with a linked table are fetched into that
        /// table. Any getter failure throws 802 naming the parameter.
        /// </summary>
        public void ReadParameter(ParameterDescriptor parameter, string functionName, string direction, nint functionHandle, bool isExport) {
            NativeTypes.NativeErrorInfo errorInfo;
            errorInfo = new NativeTypes.NativeErrorInfo();
            RfcNativeBinding.SapResult result = 0;
            parameter.Buffer.Trim();
            switch (parameter.Kind) {
                case 8: {
                        int value = 0;
                        result = GetIntValue(functionName, direction, functionHandle, parameter.Name, ref value, ref errorInfo);
                        if (result != RfcNativeBinding.SapResult.rfcOK || errorInfo.Code != RfcNativeBinding.SapResult.rfcOK) {
                            throw BuildNetWeaverException(802, "Get type ptInt parameter value error, parameter name: " + parameter.Name + ".", ref errorInfo);
                        }
                        parameter.Buffer.SetInt(value);
                        break;
                    }
                case 9: {
                        short value = 0;
                        result = GetInt2Value(functionName, direction, functionHandle, parameter.Name, ref value, ref errorInfo);
                        if (result != RfcNativeBinding.SapResult.rfcOK || errorInfo.Code != RfcNativeBinding.SapResult.rfcOK) {
                            throw BuildNetWeaverException(802, "Get type ptInt2 parameter value error, parameter name: " + parameter.Name + ".", ref errorInfo);
                        }
                        parameter.Buffer.SetInt(value);
                        break;
                    }
                case 10: {
                        byte value = 0;
                        result = GetInt1Value(functionName, direction, functionHandle, parameter.Name, ref value, ref errorInfo);
                        if (result != RfcNativeBinding.SapResult.rfcOK || errorInfo.Code != RfcNativeBinding.SapResult.rfcOK) {
                            throw BuildNetWeaverException(802, "Get type ptInt1 parameter value error, parameter name: " + parameter.Name + ".", ref errorInfo);
                        }
                        parameter.Buffer.SetInt(value);
                        break;
                    }
                case 7:
                case 2: {
                        double value = 0.0;
                        result = GetFloatValue(functionName, direction, functionHandle, parameter.Name, ref value, ref errorInfo);
                        if (result != RfcNativeBinding.SapResult.rfcOK || errorInfo.Code != RfcNativeBinding.SapResult.rfcOK) {
                            throw BuildNetWeaverException(802, "Get parameter value error, parameter name: " + parameter.Name + ".", ref errorInfo);
                        }
                        parameter.Buffer.SetString(value.ToString());
                        break;
                    }
                case 23: {
                        // Kind 23 reads 8 bytes and kind 24 reads 16.
                        byte[] value = new byte[8];
                        result = GetDecF16Value(functionName, direction, functionHandle, parameter.Name, value, ref errorInfo);
                        if (result != RfcNativeBinding.SapResult.rfcOK || errorInfo.Code != RfcNativeBinding.SapResult.rfcOK) {
                            throw BuildNetWeaverException(802, "Get parameter value error, parameter name: " + parameter.Name + ".", ref errorInfo);
                        }
                        parameter.Buffer.SetBytes(value);
                        break;
                    }
                case 24: {
                        byte[] value = new byte[16];
                        result = GetDecF34Value(functionName, direction, functionHandle, parameter.Name, value, ref errorInfo);
                        if (result != RfcNativeBinding.SapResult.rfcOK || errorInfo.Code != RfcNativeBinding.SapResult.rfcOK) {
                            throw BuildNetWeaverException(802, "Get parameter value error, parameter name: " + parameter.Name + ".", ref errorInfo);
                        }
                        parameter.Buffer.SetBytes(value);
                        break;
                    }
                case 5:
                    if (parameter.Scale != -1) {
                        DataTable2 table = GetTable(parameter.Scale);
                        table.FetchTableParameter(functionName, direction, this, functionHandle, false, true);
                    }
                    break;
                case 17:
                    if (parameter.Scale != -1) {
                        DataTable2 table = GetTable(parameter.Scale);
                        table.FetchTableParameter(functionName, direction, this, functionHandle, false, false);
                    }
                    break;
                case 14:
                    break;
                case 0:
                case 1:
                case 3:
                case 6:
                case 29:
                case 30: {
                        // The receive buffer holds Decimals * 2 + 1 characters, so Decimals 10
                        // gives 21; only textLength characters are kept.
                        string text = new string(new char[parameter.Decimals * 2 + 1]);
                        uint textLength = 0u;
                        result = InvokeGetString(functionName, direction, functionHandle, parameter.Name, text, (uint)text.Length, ref textLength, ref errorInfo);
                        if (result != RfcNativeBinding.SapResult.rfcOK || errorInfo.Code != RfcNativeBinding.SapResult.rfcOK) {
                            throw BuildNetWeaverException(802, "Get parameter value error, parameter name: " + parameter.Name + ".", ref errorInfo);
                        }
                        parameter.Buffer.LoadChars(text, (int)textLength);
                        // Kind 6 drops leading zeros but keeps one digit.
                        if (parameter.Kind == 6) {
                            while (parameter.Buffer.CharAt(0) == '0' && parameter.Buffer.GetLength() > 1) {
                                parameter.Buffer.Remove(1);
                            }
                        }
                        break;
                    }
                default: {
                        // Other kinds read at most Decimals bytes and keep only the returned
                        // length.
                        byte[] rawBytes = new byte[parameter.Decimals];
                        uint byteLength = 0u;
                        result = GetBytesValue(functionName, direction, functionHandle, parameter.Name, rawBytes, (uint)parameter.Decimals, ref byteLength, ref errorInfo);
                        if (result != RfcNativeBinding.SapResult.rfcOK || errorInfo.Code != RfcNativeBinding.SapResult.rfcOK) {
                            throw BuildNetWeaverException(802, "Get parameter value error, parameter name: " + parameter.Name + ".", ref errorInfo);
                        }
                        parameter.Buffer.SetBytes(rawBytes, (int)byteLength);
                        break;
                    }
            }
        }

        /// <summary>
        /// Loads the columns and row width of typeName into table through
        /// RFC_GET_UNICODE_STRUCTURE, using the shared slots. Failures throw 802 or 809, and
        /// AddParameterRow retries 802 with RetrieveTableStructureEx.
        /// </summary>
        private void RetrieveTableStructure(string typeName, DataTable2 table) {
            try {
                ImportDescriptors[0].Name = NativeConvert.AllocStringPointer("TABNAME", libraryUnicode);
                ImportDescriptors[0].NameLength = (uint)"TABNAME".Length;
                ImportDescriptors[0].Type = 0u;
                ImportDescriptors[0].Address = NativeConvert.AllocStringPointer(typeName, libraryUnicode);
                ImportDescriptors[0].Length = (uint)NativeConvert.GetStringByteSize(typeName, libraryUnicode);
                // SKIP_UCS_4_INFO is passed as "X".
                ImportDescriptors[1].Name = NativeConvert.AllocStringPointer("SKIP_UCS_4_INFO", libraryUnicode);
                ImportDescriptors[1].NameLength = (uint)"SKIP_UCS_4_INFO".Length;
                ImportDescriptors[1].Type = 0u;
                ImportDescriptors[1].Address = NativeConvert.AllocStringPointer("X", libraryUnicode);
                ImportDescriptors[1].Length = (uint)NativeConvert.GetStringByteSize("X", libraryUnicode);
                ImportDescriptors[2].Name = IntPtr.Zero;
                ExportDescriptors[0].Name = NativeConvert.AllocStringPointer("B1_TABLENGTH", libraryUnicode);
                ExportDescriptors[0].NameLength = (uint)"B1_TABLENGTH".Length;
                ExportDescriptors[0].Type = 8u;
                ExportDescriptors[0].Address = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(4);
                ExportDescriptors[0].Length = 4u;
                ExportDescriptors[1].Name = NativeConvert.AllocStringPointer("B2_TABLENGTH", libraryUnicode);
                ExportDescriptors[1].NameLength = (uint)"B2_TABLENGTH".Length;
                ExportDescriptors[1].Type = 8u;
                ExportDescriptors[1].Address = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(4);
                ExportDescriptors[1].Length = 4u;
                ExportDescriptors[2].Name = IntPtr.Zero;
                // FIELDS rows are base.GetTable(96) bytes wide here.
                nint fieldsHandle = InvokeCreateIt("FIELDS", (uint)base.GetTable(96), 0u);
                if (fieldsHandle == IntPtr.Zero) {
                    throw CreateException(809, "Unable to create internal table");
                }
                TableDescriptors[0].Name = NativeConvert.AllocStringPointer("FIELDS", libraryUnicode);
                TableDescriptors[0].NameLength = (uint)"FIELDS".Length;
                TableDescriptors[0].Type = 0u;
                TableDescriptors[0].Length = (uint)base.GetTable(96);
                TableDescriptors[0].Handle = fieldsHandle;
                TableDescriptors[0].Mode = 0;
                TableDescriptors[0].NewTable = 0;
                TableDescriptors[1].Name = IntPtr.Zero;
                string sapException = null;
                TraceCall("RetrieveTableStructure", "RFC_GET_UNICODE_STRUCTURE", 0);
                long ticks = 0L;
                if (base.IsTimingEnabled()) {
                    ticks = RfcNativeBinding.GetTicks();
                }
                RfcNativeBinding.RfcResult result = InvokeCallReceive(ConnectionHandle, "RFC_GET_UNICODE_STRUCTURE", ref ImportDescriptors, ref ExportDescriptors, ref TableDescriptors, ref sapException);
                if (base.IsTimingEnabled()) {
                    ticks = RfcNativeBinding.GetTicks() - ticks;
                    base.LogTiming("Classic RFC Invoke Function ", "RFC_GET_UNICODE_STRUCTURE", ticks);
                }
                TraceCall("RetrieveTableStructure", "RFC_GET_UNICODE_STRUCTURE", 1);
                if (result != RfcNativeBinding.RfcResult.rfcOK) {
                    TextBuffer3 message = new TextBuffer3();
                    message.SetText("Error retrieving table structure: ");
                    message.Append(sapException);
                    throw CreateException(802, message.GetText());
                }
                // B1_TABLENGTH gives the row width, replaced by B2_TABLENGTH under Unicode.
                int rowLength = System.Runtime.InteropServices.Marshal.ReadInt32(ExportDescriptors[0].Address);
                if (libraryUnicode) {
                    rowLength = System.Runtime.InteropServices.Marshal.ReadInt32(ExportDescriptors[1].Address);
                }
                table.SetRowLength(rowLength);
                for (uint lineIndex = 1u; true; lineIndex++) {
                    {
                        nint line = InvokeGetLine(TableDescriptors[0].Handle, lineIndex);
                        if (line == IntPtr.Zero) {
                            break;
                        }
                        TextBuffer3 fieldName = new TextBuffer3();
                        fieldName.SetText(NativeConvert.ReadByteStringFromPointer(line, base.GetTable(30), base.GetTable(30), libraryUnicode));
                        fieldName.Trim();
                        // The two row layouts differ: the non-Unicode branch reads offsets 72, 76,
                        // 68 and 64, the Unicode branch reads 140, 144, 128 and 124, and only the
                        // Unicode branch passes true to the readers.
                        if (!libraryUnicode) {
                            int offset = NativeConvert.ReadInt32FromPointer(line, 72, IntType, false);
                            int length = NativeConvert.ReadInt32FromPointer(line, 76, IntType, false);
                            int decimals = NativeConvert.ReadInt32FromPointer(line, 68, IntType, false);
                            char fieldType = NativeConvert.ReadCharFromPointer(line, 64, false);
                            LogField(typeName, fieldName.GetText(), offset, length, decimals, fieldType);
                            table.AddColumnWithFlags(fieldName.GetText(), offset, length, decimals, fieldType, "");
                        } else {
                            int offset = NativeConvert.ReadInt32FromPointer(line, 140, IntType, true);
                            int length = NativeConvert.ReadInt32FromPointer(line, 144, IntType, true);
                            int decimals = NativeConvert.ReadInt32FromPointer(line, 128, IntType, true);
                            char fieldType = NativeConvert.ReadCharFromPointer(line, 124, true);
                            LogField(typeName, fieldName.GetText(), offset, length, decimals, fieldType);
                            table.AddColumnWithFlags(fieldName.GetText(), offset, length, decimals, fieldType, "");
                        }
                    }
                }
            } finally {
                // Frees the whole arrays, not only the slots filled here, so anything already in
                // them is released as well.
                FreeDescriptors(ref ExportDescriptors);
                FreeDescriptors(ref ImportDescriptors);
                FreeTables();
            }
        }

        /// <summary>
        /// Loads the columns and row width of typeName into table through DDIF_FIELDINFO_GET. It
        /// uses four export slots and two table slots, and hands the field lines to ParseFieldInfo.
        /// </summary>
        private void RetrieveTableStructureEx(string typeName, DataTable2 table) {
            try {
                ImportDescriptors[0].Name = NativeConvert.AllocStringPointer("TABNAME", libraryUnicode);
                ImportDescriptors[0].NameLength = (uint)"TABNAME".Length;
                ImportDescriptors[0].Type = 0u;
                ImportDescriptors[0].Address = NativeConvert.AllocStringPointer(typeName, libraryUnicode);
                ImportDescriptors[0].Length = (uint)NativeConvert.GetStringByteSize(typeName, libraryUnicode);
                ImportDescriptors[1].Name = NativeConvert.AllocStringPointer("ALL_TYPES", libraryUnicode);
                ImportDescriptors[1].NameLength = (uint)"ALL_TYPES".Length;
                ImportDescriptors[1].Type = 0u;
                ImportDescriptors[1].Address = NativeConvert.AllocStringPointer("X", libraryUnicode);
                ImportDescriptors[1].Length = (uint)NativeConvert.GetStringByteSize("X", libraryUnicode);
                ImportDescriptors[2].Name = NativeConvert.AllocStringPointer("UCLEN", libraryUnicode);
                ImportDescriptors[2].NameLength = (uint)"UCLEN".Length;
                ImportDescriptors[2].Type = 4u;
                // UCLEN is one raw byte, 2 under a Unicode library and 1 otherwise, written
                // without Unicode encoding.
                ImportDescriptors[2].Address = NativeConvert.AllocStringPointer(libraryUnicode ? "\u0002" : "\u0001", false);
                ImportDescriptors[2].Length = 1u;
                ImportDescriptors[3].Name = IntPtr.Zero;
                ExportDescriptors[0].Name = NativeConvert.AllocStringPointer("X030L_WA", libraryUnicode);
                ExportDescriptors[0].NameLength = (uint)"X030L_WA".Length;
                ExportDescriptors[0].Type = 0u;
                ExportDescriptors[0].Address = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(base.GetTable(147));
                ExportDescriptors[0].Length = (uint)base.GetTable(147);
                ExportDescriptors[1].Name = NativeConvert.AllocStringPointer("DDOBJTYPE", libraryUnicode);
                ExportDescriptors[1].NameLength = (uint)"DDOBJTYPE".Length;
                ExportDescriptors[1].Type = 0u;
                ExportDescriptors[1].Address = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(base.GetTable(31));
                ExportDescriptors[1].Length = (uint)base.GetTable(31);
                ExportDescriptors[2].Name = NativeConvert.AllocStringPointer("DFIES_WA", libraryUnicode);
                ExportDescriptors[2].NameLength = (uint)"DFIES_WA".Length;
                ExportDescriptors[2].Type = 0u;
                ExportDescriptors[2].Address = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(base.GetTable(671));
                ExportDescriptors[2].Length = (uint)base.GetTable(671);
                ExportDescriptors[3].Name = NativeConvert.AllocStringPointer("LINES_DESCR", libraryUnicode);
                ExportDescriptors[3].NameLength = (uint)"LINES_DESCR".Length;
                // LINES_DESCR receives through a pointer cell, like kind 28 outputs.
                ExportDescriptors[3].Type = 28u;
                nint nullPointer = System.IntPtr.Zero;
                ExportDescriptors[3].Address = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(IntPtr.Size);
                System.Runtime.InteropServices.Marshal.WriteIntPtr(ExportDescriptors[3].Address, nullPointer);
                ExportDescriptors[3].Length = 0u;
                ExportDescriptors[4].Name = IntPtr.Zero;
                nint fieldInfoHandle = InvokeCreateIt("DFIES_TAB", (uint)base.GetTable(671), 0u);
                if (fieldInfoHandle == IntPtr.Zero) {
                    throw CreateException(809, "Unable to create internal table");
                }
                TableDescriptors[0].Name = NativeConvert.AllocStringPointer("DFIES_TAB", libraryUnicode);
                TableDescriptors[0].NameLength = (uint)"DFIES_TAB".Length;
                TableDescriptors[0].Type = 0u;
                TableDescriptors[0].Length = (uint)base.GetTable(671);
                TableDescriptors[0].Handle = fieldInfoHandle;
                TableDescriptors[0].Mode = 0;
                TableDescriptors[0].NewTable = 0;
                nint fixedValuesHandle = InvokeCreateIt("FIXED_VALUES", (uint)base.GetTable(83), 0u);
                if (fixedValuesHandle == IntPtr.Zero) {
                    throw CreateException(809, "Unable to create internal table");
                }
                TableDescriptors[1].Name = NativeConvert.AllocStringPointer("FIXED_VALUES", libraryUnicode);
                TableDescriptors[1].NameLength = (uint)"FIXED_VALUES".Length;
                TableDescriptors[1].Type = 0u;
                TableDescriptors[1].Length = (uint)base.GetTable(83);
                TableDescriptors[1].Handle = fixedValuesHandle;
                TableDescriptors[1].Mode = 0;
                TableDescriptors[1].NewTable = 0;
                TableDescriptors[2].Name = IntPtr.Zero;
                string sapException = null;
                TraceCall("RetrieveTableStructureEx", "DDIF_FIELDINFO_GET", 0);
                long ticks = 0L;
                if (base.IsTimingEnabled()) {
                    ticks = RfcNativeBinding.GetTicks();
                }
                RfcNativeBinding.RfcResult result = InvokeCallReceive(ConnectionHandle, "DDIF_FIELDINFO_GET", ref ImportDescriptors, ref ExportDescriptors, ref TableDescriptors, ref sapException);
                if (base.IsTimingEnabled()) {
                    ticks = RfcNativeBinding.GetTicks() - ticks;
                    base.LogTiming("Classic RFC Invoke Function ", "DDIF_FIELDINFO_GET", ticks);
                }
                TraceCall("RetrieveTableStructureEx", "DDIF_FIELDINFO_GET", 1);
                if (result != RfcNativeBinding.RfcResult.rfcOK) {
                    TextBuffer3 message = new TextBuffer3();
                    message.SetText("Error retrieving table structure: ");
                    message.Append(sapException);
                    throw CreateException(802, message.GetText());
                }
                System.Collections.Generic.List<nint> fieldLines = new System.Collections.Generic.List<nint>();
                System.Collections.Generic.List<nint> nestedLines = new System.Collections.Generic.List<nint>();
                int fieldStart = 0, nestedStart = 0;
                bool isLineType = NativeConvert.ReadCharFromPointer(ExportDescriptors[0].Address, libraryUnicode ? 172 : 99, false) == 'L';
                // Row width is read from X030L_WA at offset 164 or 91, with integer mode fixed at
                // 1 instead of IntType.
                int rowLength = NativeConvert.ReadInt32FromPointer(ExportDescriptors[0].Address, libraryUnicode ? 164 : 91, 1, false);
                table.SetRowLength(rowLength);
                // Line pointers are gathered first and parsed inside the try, before the finally
                // frees the tables that own them.
                for (uint lineIndex = 1u; true; lineIndex++) {
                    {
                        nint line = InvokeGetLine(TableDescriptors[0].Handle, lineIndex);
                        if (line == IntPtr.Zero) {
                            break;
                        }
                        fieldLines.Add(line);
                    }
                }
                // With no DFIES_TAB rows, the single DFIES_WA export is parsed as the only field
                // line.
                if (fieldLines.Count <= 0) {
                    fieldLines.Add(ExportDescriptors[2].Address);
                }
                ParseFieldInfo(fieldLines, fieldStart, nestedLines, nestedStart, table, null, 0, 1);
            }
            finally {
                FreeDescriptors(ref ExportDescriptors);
                FreeDescriptors(ref ImportDescriptors);
                FreeTables();
            }
        }

        /// <summary>
        /// Adds one column per field line from index onward, reading name, type, offset, length,
        /// Unicode length and decimals from fixed offsets that double under Unicode. Structure
        /// header lines add no column but tag the columns that fall inside them.
        /// </summary>
        private void ParseFieldInfo(System.Collections.Generic.List<nint> fieldLines, int index, System.Collections.Generic.List<nint> nestedLines, int nestedIndex, DataTable2 table, string prefix, int baseOffset, int level) {
            TextBuffer3 structureName;
            int structureEnd;
            nint line;
            TextBuffer3 fieldName;
            char componentType, typeCode;
            int kind;
            TextBuffer3 typeKind, numberText;
            int offset, length, unicodeLength, decimals;
            // Returns without changes for an empty list or a start index past its end.
            if (fieldLines.Count <= 0 || index >= fieldLines.Count) {
                return;
            }
            structureName = new TextBuffer3();
            structureEnd = 0;
            do {
                line = fieldLines[index];
                fieldName = new TextBuffer3();
                // Offsets inside a line double under Unicode: the name is at 60 instead of 30, the
                // type code at 378 instead of 189, and so on.
                fieldName.SetText(NativeConvert.ReadByteStringFromPointer(line, (libraryUnicode ? 60 : 30), base.GetTable(30), libraryUnicode));
                fieldName.Trim();
                componentType = NativeConvert.ReadCharFromPointer(line, (libraryUnicode ? 1072 : 536), false);
                typeCode = NativeConvert.ReadCharFromPointer(line, (libraryUnicode ? 378 : 189), false);
                kind = GetCharCode(typeCode);
                if (kind == -1) {
                    typeKind = new TextBuffer3();
                    typeKind.SetText(NativeConvert.ReadByteStringFromPointer(line, (libraryUnicode ? 370 : 185), base.GetTable(4), libraryUnicode));
                    typeKind.Trim();
                    if (typeKind.SetString("STRU")) {
                        typeCode = 'u';
                        kind = 17;
                    } else if (typeKind.SetString("TTYP")) {
                        typeCode = 'h';
                        kind = 5;
                    }
                }
                numberText = new TextBuffer3();
                numberText.SetText(NativeConvert.ReadByteStringFromPointer(line, (libraryUnicode ? 130 : 65), base.GetTable(6), libraryUnicode));
                numberText.Trim();
                // Offset, length, Unicode length and decimals are stored as text and parsed as
                // numbers.
                offset = (int)BufferHelper.ParseNumber(numberText.GetText());
                numberText.SetText(NativeConvert.ReadByteStringFromPointer(line, (libraryUnicode ? 322 : 161), base.GetTable(6), libraryUnicode));
                numberText.Trim();
                length = (int)BufferHelper.ParseNumber(numberText.GetText());
                numberText.SetText(NativeConvert.ReadByteStringFromPointer(line, (libraryUnicode ? 334 : 167), base.GetTable(6), libraryUnicode));
                numberText.Trim();
                unicodeLength = (int)BufferHelper.ParseNumber(numberText.GetText());
                numberText.SetText(NativeConvert.ReadByteStringFromPointer(line, (libraryUnicode ? 358 : 179), base.GetTable(6), libraryUnicode));
                numberText.Trim();
                decimals = (int)BufferHelper.ParseNumber(numberText.GetText());
                // A structure header line (kind 17, component type 'S') adds no column. Its name
                // tags the following columns until their offset reaches offset + unicodeLength: a
                // header at offset 10 with Unicode length 20 tags columns at 10 to 29, and a
                // column at 30 clears the tag.
                if (kind == 17) {
                    if (componentType == 'S') {
                        structureName.AppendBuffer(fieldName);
                        structureEnd = offset + unicodeLength;
                        // In a do-while, continue jumps to the condition, so index still advances.
                        continue;
                    }
                } else if (kind != 5 && libraryUnicode) {
                    // Under Unicode, columns other than kind 5 take the Unicode length.
                    length = unicodeLength;
                }
                if (offset >= structureEnd) {
                    structureName.Clear();
                }
                table.AddColumnWithFlags(fieldName.GetText(), offset, length, decimals, typeCode, structureName.GetText());
            } while ((index = index + 1) < fieldLines.Count);
        }

        /// <summary>
        /// Zero handle that ConnectionHandle is compared against.
        /// </summary>
        protected internal static nint NullHandle = new System.IntPtr(0);
    }

#endregion

}
