/*
 * Wraps the native RFC libraries (ANSI librfc32, Unicode librfc32u and sapnwrfc) behind one client
 * class. GetConnectionSettings must run first. It may point the DLL search directory at the
 * configured path, then binds every static delegate field to its P/Invoke entry point. Until then,
 * each wrapper finds a null delegate and returns a failure value without touching native code. The
 * librfc32 wrappers pick the ANSI or Unicode delegate by unicodeFlag and pass records through
 * temporary unmanaged buffers. The sapnwrfc wrappers pass ErrorInfo by reference and may log
 * values. Per-instance state is configuration, logging switches and one pending exception guarded
 * by syncRoot.
 */
namespace QueryRewriting {
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Text;

    internal partial class RfcClient
    {
        /// <summary>
        /// Callback delegate slots kept in static fields, so a single value is shared by every
        /// RfcClient instance. Each starts null. Their types match the callbacks that the
        /// transaction-control and function-install entry points accept.
        /// </summary>
        protected static TransactionControlDelegate transactionControlCallback = null;
        protected static TransactionCreateDelegate transactionCreateCallback = null;
        protected static TransactionResultHandler transactionResultCallback = null;
        protected static TransactionControlHandler transactionControlHandlerCallback = null;
        protected static RfcFunctionHandler functionCallback = null;
        protected static TransactionBeginHandler transactionBeginCallback = null;
        protected static TransactionCommitHandler transactionCommitCallback = null;
        protected static TransactionRollbackHandler transactionRollbackCallback = null;
        protected static TransactionCreateHandler transactionCreateHandlerCallback = null;
        protected static ServerFunctionHandler serverFunctionCallback = null;
        /// <summary>
        /// OpenEx locks one of these two objects according to unicodeFlag. Opens through the same
        /// library variant therefore run one at a time across all instances, while an ANSI open and
        /// a Unicode open can overlap.
        /// </summary>
        private static readonly object ansiOpenLock = new object();
        private static readonly object unicodeOpenLock = new object();
        /// <summary>
        /// GetFunctionHandle holds this lock around the sapnwrfc open-connection call, so
        /// connection opens through that library are serialized across all instances of the class.
        /// </summary>
        private static readonly object openConnectionLock = new object();
        /// <summary>
        /// Lock object supplied by whoever creates the client. SetLastException, GetCount and
        /// SetGuiAvailable lock on it, and SelectIndex passes it to StringUtil2.PumpWait. A null
        /// value makes those lock statements throw ArgumentNullException.
        /// </summary>
        protected internal object syncRoot;
        /// <summary>
        /// Set only when the constructor's host argument really is an RfcHost. Otherwise it stays
        /// null, and AddSourcePath and HandleData do nothing.
        /// </summary>
        private RfcHost host;
        /// <summary>
        /// Static entry points for the ANSI librfc32 library, bound in GetConnectionSettings and
        /// shared by all instances. Each has a Unicode twin with a U suffix further down. Every
        /// wrapper chooses between the pair by reading unicodeFlag at call time, so changing the
        /// flag takes effect on the next call.
        /// </summary>
        private static RfcInvokeWithIdDelegate isValidHandle;
        private static RfcAbortDelegate abort;
        private static RfcCloseDelegate close;
        private static RfcGetAttributesDelegate getAttributes;
        private static RfcLastErrorDelegate lastErrorEx;
        private static RfcOpenDelegate openEx;
        private static RfcCallReceiveDelegate callReceive;
        /// <summary>
        /// Go by what GetConnectionSettings binds, not by the type names. convertBcdToChar holds
        /// RfcConvertBcdToChar, which takes decimals by value. convertCharToBcd holds
        /// RfcConvertCharToBcd, which takes decimals by reference.
        /// </summary>
        private static RfcConvertCharToBcdDelegate convertBcdToChar;
        private static RfcConvertBcdToCharDelegate convertCharToBcd;
        private static RfcAcceptDelegate acceptExt;
        private static RfcListenDelegate listen;
        private static TransactionControlInstaller installTransactionControl;
        private static ItLengthRowDelegate itLengthRow;
        private static ItUpdateRowDelegate itUpdateRow;
        private static ItDeleteRowDelegate itDeleteRow;
        private static ItAppendRowDelegate itAppendRow;
        private static RfcGetCallInfoDelegate getCallInfo;
        private static RfcGetTicketDelegate getTicket;
        private static RfcDispatchDelegate dispatch;
        private static RfcGetDataDelegate getData;
        private static RfcInstallFunctionDelegate installFunction;
        private static RfcRaiseDelegate raise;
        private static RfcSendDataDelegate sendData;
        private static RfcSetSystemTimeoutDelegate setSystemTimeout;
        private static RfcGetTicketResolver createTransId;
        private static RfcIndirectCallDelegate indirectCallEx;
        private static RfcConfirmTransIdDelegate confirmTransId;
        private static ItAppLineDelegate itAppLine;
        private static ItCreateDelegate itCreate;
        private static ItFillDelegate itFill;
        private static ItDeleteDelegate itDelete;
        private static ItGetLineDelegate itGetLine;
        private static ItLengDelegate itLeng;
        private static ItPutLineDelegate itPutLine;
        private static RfcResizeStringDelegate resizeXString;
        /// <summary>
        /// Unicode counterparts of the fields above, bound to librfc32u entry points. They are used
        /// whenever unicodeFlag is true at the moment a wrapper runs.
        /// </summary>
        private static RfcInvokeWithIdDelegate isValidHandleU;
        private static RfcAbortDelegate abortU;
        private static RfcCloseDelegate closeU;
        private static RfcGetAttributesDelegate getAttributesU;
        private static RfcLastErrorDelegate lastErrorExU;
        private static RfcOpenDelegate openExU;
        private static RfcCallReceiveDelegate callReceiveU;
        private static RfcConvertCharToBcdDelegate convertBcdToCharU;
        private static RfcConvertBcdToCharDelegate convertCharToBcdU;
        private static RfcAcceptDelegate acceptExtU;
        private static RfcListenDelegate listenU;
        private static TransactionControlInstaller installTransactionControlU;
        private static ItLengthRowDelegate itLengthRowU;
        private static ItUpdateRowDelegate itUpdateRowU;
        private static ItDeleteRowDelegate itDeleteRowU;
        private static ItAppendRowDelegate itAppendRowU;
        private static RfcGetCallInfoDelegate getCallInfoU;
        private static RfcGetTicketDelegate getTicketU;
        private static RfcDispatchDelegate dispatchU;
        private static RfcGetDataDelegate getDataU;
        private static RfcInstallFunctionDelegate installFunctionU;
        private static RfcRaiseDelegate raiseU;
        private static RfcSendDataDelegate sendDataU;
        private static RfcSetSystemTimeoutDelegate setSystemTimeoutU;
        private static RfcGetTicketResolver createTransIdU;
        private static RfcIndirectCallDelegate indirectCallExU;
        private static RfcConfirmTransIdDelegate confirmTransIdU;
        private static ItAppLineDelegate itAppLineU;
        private static ItCreateDelegate itCreateU;
        private static ItFillDelegate itFillU;
        private static ItDeleteDelegate itDeleteU;
        private static ItGetLineDelegate itGetLineU;
        private static ItLengDelegate itLengU;
        private static ItPutLineDelegate itPutLineU;
        private static RfcResizeStringDelegate resizeXStringU;
        /// <summary>
        /// Entry points into sapnwrfc. They have no ANSI or Unicode pair. Each wrapper that uses
        /// one of them fills its ErrorInfo through SetNullHandlerError when the field is still
        /// null, and then returns NullHandler or IntPtr.Zero.
        /// </summary>
        private static RfcOpenConnectionDelegate openConnection;
        private static RfcRegisterServerDelegate registerServer;
        private static RfcStartServerDelegate startServer;
        private static RfcCloseConnectionDelegate closeConnection;
        private static RfcResetServerContextDelegate resetServerContext;
        private static RfcGetConnectionAttributesDelegate getConnectionAttributes;
        private static RfcListenAndDispatchDelegate listenAndDispatch;
        private static RfcInvokeDelegate invoke;
        private static RfcGetTransactionIdDelegate getTransactionId;
        private static RfcCreateTransactionDelegate createTransaction;
        private static RfcInvokeInTransactionDelegate invokeInTransaction;
        private static RfcSubmitTransactionDelegate submitTransaction;
        private static RfcConfirmTransactionDelegate confirmTransaction;
        private static RfcDestroyTransactionDelegate destroyTransaction;
        private static RfcCreateFunctionDelegate createFunction;
        private static RfcDestroyFunctionDelegate destroyFunction;
        private static RfcCreateStructureDelegate createStructure;
        private static RfcCloneStructureDelegate cloneStructure;
        private static RfcDestroyStructureDelegate destroyStructure;
        private static RfcInstallServerFunctionDelegate installServerFunction;
        private static RfcInstallTransactionHandlersDelegate installTransactionHandlers;
        private static RfcCreateTableDelegate createTable;
        private static RfcCloneTableDelegate cloneTable;
        private static RfcDestroyTableDelegate destroyTable;
        private static RfcGetCurrentRowDelegate getCurrentRow;
        private static RfcAppendNewRowDelegate appendNewRow;
        private static RfcInsertNewRowDelegate insertNewRow;
        private static RfcAppendRowDelegate appendRow;
        private static RfcInsertRowDelegate insertRow;
        private static RfcDeleteAllRowsDelegate deleteAllRows;
        private static RfcMoveToFirstRowDelegate moveToFirstRow;
        private static RfcMoveToNextRowDelegate moveToNextRow;
        private static RfcGetRowCountDelegate getRowCount;
        private static RfcGetCharsDelegate getChars;
        private static RfcGetNumDelegate getNum;
        private static RfcGetDateDelegate getDate;
        private static RfcGetTimeDelegate getTime;
        private static RfcGetStringDelegate getString;
        private static RfcGetBytesDelegate getBytes;
        private static RfcGetXStringDelegate getXString;
        private static RfcGetIntDelegate getInt;
        private static RfcGetInt1Delegate getInt1;
        private static RfcGetInt2Delegate getInt2;
        private static RfcGetFloatDelegate getFloat;
        private static RfcGetDecF16Delegate getDecF16;
        private static RfcGetDecF34Delegate getDecF34;
        private static RfcGetStructureDelegate getStructure;
        private static RfcGetTableDelegate getTable;
        private static RfcGetStringLengthDelegate getStringLength;
        private static RfcSetCharsDelegate setChars;
        private static RfcSetNumDelegate setNum;
        private static RfcSetStringDelegate setString;
        private static RfcSetDateDelegate setDate;
        private static RfcSetTimeDelegate setTime;
        private static RfcSetBytesDelegate setBytes;
        private static RfcSetXStringDelegate setXString;
        private static RfcSetIntDelegate setInt;
        private static RfcSetInt1Delegate setInt1;
        private static RfcSetInt2Delegate setInt2;
        private static RfcSetFloatDelegate setFloat;
        private static RfcSetDecF16Delegate setDecF16;
        private static RfcSetDecF34Delegate setDecF34;
        private static RfcSetStructureDelegate setStructure;
        private static RfcSetTableDelegate setTable;
        private static RfcGetFunctionDescDelegate getFunctionDesc;
        private static RfcGetFunctionNameDelegate getFunctionName;
        private static RfcGetFieldCountDelegate getFieldCount;
        private static RfcGetFieldDescByIndexDelegate getFieldDescByIndex;
        private static RfcGetFieldDescByNameDelegate getFieldDescByName;
        private static RfcOpenHandle getTypeDesc;
        private static RfcCreateStructureHandle describeType;
        private static RfcDescribeFunctionHandler describeFunction;
        private static RfcGetTypeLengthHandler getTypeLength;
        private static RfcGetTypeNameHandler getTypeName;
        private static RfcCreateFunctionDescHandler createFunctionDesc;
        private static RfcGetFieldCountHandler getParameterCount;
        private static RfcGetParameterDescByIndexHandler getParameterDescByIndex;
        private static RfcGetParameterDescHandler getParameterDescByName;
        private static RfcDestroyFunctionHandler destroyFunctionDesc;
        /// <summary>
        /// Holds the first error recorded by SetLastException since it was last cleared. GetCount
        /// throws it and resets it to null. Reads and writes happen under syncRoot.
        /// </summary>
        protected internal RfcException LastException = null;
        /// <summary>
        /// Passed by SelectIndex to the wait pump. SetGuiAvailable keeps it false whenever an HTTP
        /// context is current.
        /// </summary>
        private bool guiAvailable = false;
        /// <summary>
        /// Selects the librfc32u delegates over the librfc32 ones. It also makes ToByteLength
        /// double lengths and makes the BCD conversions halve their character-side length.
        /// </summary>
        protected internal bool unicodeFlag = false;
        /// <summary>
        /// When true, which is the default, GetCurrentRowCount probes sapnwrfc.dll. When false, it
        /// probes librfc32u.dll or librfc32.dll according to unicodeFlag.
        /// </summary>
        protected internal bool legacyLibraryFlag = true;
        /// <summary>
        /// Read and written through the LibrfcPath configuration property. GetConnectionSettings
        /// consults it each time it runs, and an empty value leaves the DLL search directory
        /// untouched.
        /// </summary>
        private string librfcPath = "";
        /// <summary>
        /// Logging switches, each set through GetConfigValue. This one gates LogCall. The next
        /// three gate LogPerformance, LogStructureParse and FindSegmentPath. All are off by
        /// default.
        /// </summary>
        protected internal bool logRawData = false;
        protected internal bool logPerfFlag = false;
        protected internal bool logStructureFlag = false;
        protected internal bool logProcess = false;

        /// <summary>
        /// Takes host as a plain object and keeps it only if it is an RfcHost. Any other value,
        /// including null, leaves host null without raising an error. syncRoot is stored exactly as
        /// given.
        /// </summary>
        public RfcClient(object host, object syncRoot)
        {
            if (host is RfcHost)
            {
                this.host = (RfcHost)host;
            }
            this.syncRoot = syncRoot;
        }

        /// <summary>
        /// Reads or writes one configuration property. A bare attribute (a name with no value)
        /// returns the current value, with booleans written as "True" or "False". An attribute
        /// carrying a value sets the property and returns an empty string. For example, a bare
        /// LogProcess gives "False" by default, while LogProcess with a true value sets logProcess
        /// and returns "". A name matching none of the six properties throws RfcException with code
        /// 202, quoting the name.
        /// </summary>
        protected internal virtual string GetConfigValue(AttributeExpression attribute)
        {
            if (attribute.NameEquals("LibrfcPath"))
            {
                if (attribute.IsBare())
                {
                    return librfcPath;
                }
                // The path is only stored here. It affects library loading the next time
                // GetConnectionSettings runs, not any bindings already made.
                librfcPath = attribute.GetValue();
                return "";
            }
            if (attribute.NameEquals("LogRawData"))
            {
                if (attribute.IsBare())
                {
                    return logRawData ? "True" : "False";
                }
                logRawData = attribute.GetBool();
                return "";
            }
            if (attribute.NameEquals("LogPerformanceData"))
            {
                if (attribute.IsBare())
                {
                    return logPerfFlag ? "True" : "False";
                }
                logPerfFlag = attribute.GetBool();
                return "";
            }
            if (attribute.NameEquals("LogStructureParse"))
            {
                if (attribute.IsBare())
                {
                    return logStructureFlag ? "True" : "False";
                }
                logStructureFlag = attribute.GetBool();
                return "";
            }
            if (attribute.NameEquals("LogProcess"))
            {
                if (attribute.IsBare())
                {
                    return logProcess ? "True" : "False";
                }
                logProcess = attribute.GetBool();
                return "";
            }
            // Reading returns guiAvailable through GetIncludeTableRows, whose bool ToString gives
            // the same "True"/"False" form as the other switches. Writing goes through
            // SetGuiAvailable, so asking for true can still leave the flag false when an HTTP
            // context is present.
            if (attribute.NameEquals("GuiAvailable"))
            {
                if (attribute.IsBare())
                {
                    return GetIncludeTableRows().ToString();
                }
                SetGuiAvailable(attribute.GetBool());
                return "";
            }
            throw new RfcException(202, "Unknown config property name \"" + attribute.GetName() + "\".");
        }

        /// <summary>
        /// DateTime ticks are 100 nanoseconds, so dividing by 10000 gives milliseconds. For
        /// example, two readings 150000 ticks apart differ by 15. The value follows the local
        /// clock, so only differences between readings made close together are meaningful.
        /// </summary>
        public static long CurrentMillis()
        {
            return DateTime.Now.Ticks / 10000L;
        }

        /// <summary>
        /// Every log line built in this class ends here. The method does nothing in this class, so
        /// turning on a logging switch produces no output unless a subclass overrides it.
        /// </summary>
        public virtual void WriteLog(string message)
        {
        }

        /// <summary>
        /// Receives the code and message chosen by ReportError. The body is empty here, so the
        /// messages only surface through an override.
        /// </summary>
        public virtual void OnLogMessage(int code, string message)
        {
        }

        /// <summary>
        /// A null error is reported as code 0 with the text "OK". A real error passes its own
        /// GetCode and GetMessage values to OnLogMessage.
        /// </summary>
        public virtual void ReportError(RfcException error)
        {
            if (error == null)
            {
                OnLogMessage(0, "OK");
            }
            else
            {
                OnLogMessage(error.GetCode(), error.GetMessage());
            }
        }

        /// <summary>
        /// Forwards to the host when the constructor received an RfcHost. Without one, the path is
        /// dropped silently.
        /// </summary>
        public void AddSourcePath(string path)
        {
            if (host != null)
            {
                host.AddSourcePath(path);
            }
        }

        /// <summary>
        /// Passes all five arguments unchanged to the host when one exists. Without a host, the
        /// data is discarded without notice.
        /// </summary>
        public void HandleData(byte[] data, string first, string second, string third, bool[] flags)
        {
            if (host != null)
            {
                host.HandleData(data, first, second, third, flags);
            }
        }

        /// <summary>
        /// Wraps the raw name string in an AttributeExpression and hands it to GetConfigValue.
        /// Whether the call reads or writes therefore depends on how AttributeExpression interprets
        /// the string.
        /// </summary>
        public string GetConfig(string name)
        {
            return GetConfigValue(new AttributeExpression(name));
        }

        /// <summary>
        /// Converts a character count to a byte count for the active library. The count is
        /// unchanged in ANSI mode and doubled in Unicode mode, so 10 becomes 20. The multiplication
        /// is not range-checked.
        /// </summary>
        protected internal int ToByteLength(int length)
        {
            if (unicodeFlag)
            {
                length *= 2;
            }
            return length;
        }

        /// <summary>
        /// Reports the raw-data logging switch. LogCall tests this again even though its callers
        /// already checked logRawData.
        /// </summary>
        public bool GetControlFields()
        {
            return logRawData;
        }

        /// <summary>
        /// Reports the performance logging switch that LogPerformance tests.
        /// </summary>
        public bool GetSelectedRow()
        {
            return logPerfFlag;
        }

        /// <summary>
        /// Writes one line only while performance logging is on. prefix and operation are joined
        /// with no separator. For example, prefix "Q1 ", operation "Open" and elapsed 42 give "Q1
        /// Open time cost: 42 milliseconds."
        /// </summary>
        public void LogPerformance(string prefix, string operation, long elapsed)
        {
            if (GetSelectedRow())
            {
                TextBuffer buffer = new TextBuffer();
                buffer.Append(prefix);
                buffer.Append(operation);
                buffer.Append(" time cost: ");
                buffer.AppendLong(elapsed);
                buffer.Append(" milliseconds.");
                WriteLog(buffer.GetText());
            }
        }

        /// <summary>
        /// Reports the structure-parse logging switch that LogStructureParse tests.
        /// </summary>
        public bool GetTimeout()
        {
            return logStructureFlag;
        }

        /// <summary>
        /// When structure-parse logging is on, writes one tab-separated line with a label before
        /// each value. For example, offset 4, length 10, decimals 0 and exid 'C' appear as "offset:
        /// 4", "length: 10", "decimals: 0" and "exid: C" after the type and column name.
        /// </summary>
        public void LogStructureParse(string structureType, string columnName, int offset, int length, int decimals, char exid)
        {
            if (GetTimeout())
            {
                TextBuffer buffer = new TextBuffer();
                buffer.Append("StructureParse\tstructure type: ");
                buffer.Append(structureType);
                buffer.Append("\tcolumn name: ");
                buffer.Append(columnName);
                buffer.Append("\toffset: ");
                buffer.AppendInt(offset);
                buffer.Append("\tlength: ");
                buffer.AppendInt(length);
                buffer.Append("\tdecimals: ");
                buffer.AppendInt(decimals);
                buffer.Append("\texid: ");
                buffer.AppendChar(exid);
                WriteLog(buffer.GetText());
            }
        }

        /// <summary>
        /// Reports the process logging switch that FindSegmentPath tests.
        /// </summary>
        public bool IsProcessLogged()
        {
            return logProcess;
        }

        /// <summary>
        /// Only writes a log line. When process logging is on, the line is "Process:" followed by a
        /// tab and the message. Otherwise the method has no effect.
        /// </summary>
        public void FindSegmentPath(string message)
        {
            if (IsProcessLogged())
            {
                TextBuffer buffer = new TextBuffer();
                buffer.Append("Process:\t");
                buffer.Append(message);
                WriteLog(buffer.GetText());
            }
        }

        /// <summary>
        /// Passing null clears the pending error. A non-null exception is stored only if nothing is
        /// pending, so the first error wins and later ones are discarded until GetCount consumes
        /// it. An exception that is not already an RfcException is wrapped in a new one.
        /// </summary>
        public virtual void SetLastException(Exception exception)
        {
            lock (syncRoot)
            {
                if (exception == null)
                {
                    LastException = null;
                }
                else if (LastException == null)
                {
                    LastException = exception as RfcException ?? new RfcException(exception);
                }
            }
        }

        /// <summary>
        /// Under the lock, takes the pending error, clears the slot and throws the error. Each
        /// stored error is therefore thrown exactly once. When nothing is pending, the method
        /// simply returns.
        /// </summary>
        protected internal void GetCount()
        {
            lock (syncRoot)
            {
                if (LastException != null)
                {
                    RfcException error = LastException;
                    LastException = null;
                    throw error;
                }
            }
        }

        /// <summary>
        /// Returns the guiAvailable flag as last set through SetGuiAvailable.
        /// </summary>
        public virtual bool GetIncludeTableRows()
        {
            return guiAvailable;
        }

        /// <summary>
        /// Setting false always sticks. Setting true results in true only when TryGetHttpContext
        /// finds no current HTTP context, so inside a web request the flag stays false. The check
        /// and the write both happen under syncRoot.
        /// </summary>
        public virtual void SetGuiAvailable(bool available)
        {
            lock (syncRoot)
            {
                guiAvailable = available;
                if (available)
                {
                    guiAvailable = TryGetHttpContext() == null;
                }
            }
        }

        /// <summary>
        /// Calls SelectIndex with the fixed value 20, which therefore also rethrows any pending
        /// error afterwards.
        /// </summary>
        public virtual void GetParseTables()
        {
            SelectIndex(20);
        }

        /// <summary>
        /// Calls StringUtil2.PumpWait with syncRoot, the given timeout and guiAvailable. A
        /// LogException raised there becomes an RfcException with code -1 and the same message.
        /// After a normal return, GetCount throws any error stored meanwhile through
        /// SetLastException, so errors recorded by other code during the wait reach this caller.
        /// </summary>
        public virtual void SelectIndex(int timeout)
        {
            try
            {
                StringUtil2.PumpWait(syncRoot, timeout, guiAvailable);
            }
            catch (LogException ex)
            {
                throw new RfcException(-1, ex.GetMessage());
            }
            GetCount();
        }

        /// <summary>
        /// Locates System.Web.HttpContext by reflection, so no compile-time reference to System.Web
        /// is needed. The assembly-qualified name is built from the running runtime's major and
        /// minor version. The method returns the value of the static Current property, or null when
        /// the type or the property cannot be found.
        /// </summary>
        private object GetHttpContext()
        {
            Version version = Environment.Version;
            // Only the Version part of the name varies. For runtime version 4.0, the name carries
            // Version=4.0.0.0.
            string typeName = "System.Web.HttpContext, System.Web, Version=" + version.Major + "." + version.Minor + ".0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a";
            Type type = Type.GetType(typeName);
            if (type != null)
            {
                PropertyInfo current = type.GetProperty("Current");
                if (current != null)
                {
                    return current.GetValue(null, null);
                }
            }
            return null;
        }

        /// <summary>
        /// Any exception from the reflection lookup, such as a failed assembly load, is treated as
        /// having no HTTP context and yields null.
        /// </summary>
        private object TryGetHttpContext()
        {
            try
            {
                return GetHttpContext();
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Ordinal comparison of UTF-16 code units, so "B" sorts before "a". The method is virtual,
        /// and CompareIgnoreCase goes through it, so an override changes both.
        /// </summary>
        public virtual int CompareStrings(string first, string second)
        {
            return string.Compare(first, second, StringComparison.Ordinal);
        }

        /// <summary>
        /// Counts UTF-16 code units. A null argument throws NullReferenceException.
        /// </summary>
        public int GetLength(string text)
        {
            return text.Length;
        }

        /// <summary>
        /// Lowercases both strings using the current culture and then calls the overridable
        /// CompareStrings. A null argument throws before any comparison happens.
        /// </summary>
        public virtual int CompareIgnoreCase(string first, string second)
        {
            return CompareStrings(first.ToLower(), second.ToLower());
        }

        /// <summary>
        /// Lenient parse. It accepts an optional leading minus, then reads digits until the first
        /// non-digit and ignores the rest. Examples: "-12a3" gives -12, "42" gives 42, and null, ""
        /// or "-" give 0. "+5" and " 7" also give 0, because their first character is not a digit.
        /// No overflow check is made on long digit runs.
        /// </summary>
        public static int ParseInt(string text)
        {
            if (text == null || text.Length == 0)
            {
                return 0;
            }
            int sign = 1;
            int index = 0;
            if (text[0] == '-')
            {
                sign = -1;
                index++;
            }
            int value = 0;
            for (; index < text.Length; index++)
            {
                char digit = text[index];
                if (digit < '0' || digit > '9')
                {
                    break;
                }
                // Accumulates from left to right. For "123", value goes 1, then 12, then 123.
                value = 10 * value + (digit - '0');
            }
            return sign * value;
        }

        /// <summary>
        /// Binds every static delegate field to its P/Invoke method. This must run before any
        /// wrapper here can reach native code; until then, wrappers return their failure values.
        /// Because the fields are static, one instance calling this rebinds them for every
        /// instance.
        /// </summary>
        protected void GetConnectionSettings()
        {
            // When a path is configured, its directory is registered with SetDllDirectory before
            // any bound entry point is first called, so the native libraries are looked up there.
            // A directory path is used as is, and a file path gives its parent;
            // C:\rfc\librfc32.dll gives C:\rfc. A bare file name yields an empty directory, and
            // the call is skipped. File.GetAttributes throws if the path does not exist.
            if (librfcPath.Length > 0)
            {
                string directory;
                if ((File.GetAttributes(librfcPath) & FileAttributes.Directory) == FileAttributes.Directory)
                {
                    directory = librfcPath;
                }
                else
                {
                    directory = Path.GetDirectoryName(librfcPath);
                }
                if (directory.Length > 0)
                {
                    RfcNative.SetDllDirectory(directory);
                }
            }
            // ANSI librfc32 bindings. acceptExt receives IndexOfSegment, the extern whose entry
            // point is RfcAcceptExt. The two BCD fields are bound by direction of conversion, as
            // noted at their declarations.
            getTicket = new RfcGetTicketDelegate(RfcGetTicket);
            abort = new RfcAbortDelegate(RfcAbort);
            close = new RfcCloseDelegate(RfcClose);
            getAttributes = new RfcGetAttributesDelegate(RfcGetAttributes);
            lastErrorEx = new RfcLastErrorDelegate(RfcLastErrorEx);
            openEx = new RfcOpenDelegate(RfcOpenEx);
            isValidHandle = new RfcInvokeWithIdDelegate(RfcIsValidHandle);
            setSystemTimeout = new RfcSetSystemTimeoutDelegate(RfcSetSystemTimeout);
            convertBcdToChar = new RfcConvertCharToBcdDelegate(RfcConvertBcdToChar);
            convertCharToBcd = new RfcConvertBcdToCharDelegate(RfcConvertCharToBcd);
            resizeXString = new RfcResizeStringDelegate(RfcResizeXString);
            callReceive = new RfcCallReceiveDelegate(RfcCallReceive);
            createTransId = new RfcGetTicketResolver(RfcCreateTransID);
            indirectCallEx = new RfcIndirectCallDelegate(RfcIndirectCallEx);
            confirmTransId = new RfcConfirmTransIdDelegate(RfcConfirmTransID);
            acceptExt = new RfcAcceptDelegate(IndexOfSegment);
            listen = new RfcListenDelegate(RfcListen);
            installTransactionControl = new TransactionControlInstaller(RfcInstallTransactionControl2);
            getCallInfo = new RfcGetCallInfoDelegate(RfcGetCallInfo);
            dispatch = new RfcDispatchDelegate(RfcDispatch);
            getData = new RfcGetDataDelegate(RfcGetData);
            installFunction = new RfcInstallFunctionDelegate(RfcInstallFunction);
            raise = new RfcRaiseDelegate(RfcRaise);
            sendData = new RfcSendDataDelegate(RfcSendData);
            itAppLine = new ItAppLineDelegate(ItAppLine);
            itCreate = new ItCreateDelegate(ItCreate);
            itFill = new ItFillDelegate(ItFill);
            itDelete = new ItDeleteDelegate(ItDelete);
            itGetLine = new ItGetLineDelegate(ItGetLine);
            itLeng = new ItLengDelegate(ItLeng);
            itPutLine = new ItPutLineDelegate(ItPutLine);
            itLengthRow = new ItLengthRowDelegate(ItLengthRow);
            itUpdateRow = new ItUpdateRowDelegate(ItUpdateRow);
            itDeleteRow = new ItDeleteRowDelegate(ItDeleteRow);
            itAppendRow = new ItAppendRowDelegate(ItAppendRow);
            // Unicode librfc32u bindings. Each ANSI field above gets its U-suffixed counterpart
            // here, bound to the extern of the same name with a U suffix.
            getTicketU = new RfcGetTicketDelegate(RfcGetTicketU);
            abortU = new RfcAbortDelegate(RfcAbortU);
            closeU = new RfcCloseDelegate(RfcCloseU);
            getAttributesU = new RfcGetAttributesDelegate(RfcGetAttributesU);
            lastErrorExU = new RfcLastErrorDelegate(RfcLastErrorExU);
            openExU = new RfcOpenDelegate(RfcOpenExU);
            isValidHandleU = new RfcInvokeWithIdDelegate(RfcIsValidHandleU);
            setSystemTimeoutU = new RfcSetSystemTimeoutDelegate(RfcSetSystemTimeoutU);
            convertBcdToCharU = new RfcConvertCharToBcdDelegate(RfcConvertBcdToCharU);
            convertCharToBcdU = new RfcConvertBcdToCharDelegate(RfcConvertCharToBcdU);
            resizeXStringU = new RfcResizeStringDelegate(RfcResizeXStringU);
            callReceiveU = new RfcCallReceiveDelegate(RfcCallReceiveU);
            createTransIdU = new RfcGetTicketResolver(RfcCreateTransIDU);
            indirectCallExU = new RfcIndirectCallDelegate(RfcIndirectCallExU);
            confirmTransIdU = new RfcConfirmTransIdDelegate(RfcConfirmTransIDU);
            acceptExtU = new RfcAcceptDelegate(RfcAcceptExtU);
            listenU = new RfcListenDelegate(RfcListenU);
            installTransactionControlU = new TransactionControlInstaller(RfcInstallTransactionControl2U);
            getCallInfoU = new RfcGetCallInfoDelegate(RfcGetCallInfoU);
            dispatchU = new RfcDispatchDelegate(RfcDispatchU);
            getDataU = new RfcGetDataDelegate(RfcGetDataU);
            installFunctionU = new RfcInstallFunctionDelegate(RfcInstallFunctionU);
            raiseU = new RfcRaiseDelegate(RfcRaiseU);
            sendDataU = new RfcSendDataDelegate(RfcSendDataU);
            itAppLineU = new ItAppLineDelegate(ItAppLineU);
            itCreateU = new ItCreateDelegate(ItCreateU);
            itFillU = new ItFillDelegate(ItFillU);
            itDeleteU = new ItDeleteDelegate(ItDeleteU);
            itGetLineU = new ItGetLineDelegate(ItGetLineU);
            itLengU = new ItLengDelegate(ItLengU);
            itPutLineU = new ItPutLineDelegate(ItPutLineU);
            itLengthRowU = new ItLengthRowDelegate(ItLengthRowU);
            itUpdateRowU = new ItUpdateRowDelegate(ItUpdateRowU);
            itDeleteRowU = new ItDeleteRowDelegate(ItDeleteRowU);
            itAppendRowU = new ItAppendRowDelegate(ItAppendRowU);
            // sapnwrfc bindings. These need no Unicode twin, because their extern declarations
            // already use CharSet.Unicode.
            openConnection = new RfcOpenConnectionDelegate(RfcOpenConnection);
            registerServer = new RfcRegisterServerDelegate(RfcRegisterServer);
            startServer = new RfcStartServerDelegate(RfcStartServer);
            closeConnection = new RfcCloseConnectionDelegate(RfcCloseConnection);
            resetServerContext = new RfcResetServerContextDelegate(RfcResetServerContext);
            getConnectionAttributes = new RfcGetConnectionAttributesDelegate(RfcGetConnectionAttributes);
            listenAndDispatch = new RfcListenAndDispatchDelegate(RfcListenAndDispatch);
            invoke = new RfcInvokeDelegate(RfcInvoke);
            getTransactionId = new RfcGetTransactionIdDelegate(RfcGetTransactionID);
            createTransaction = new RfcCreateTransactionDelegate(RfcCreateTransaction);
            invokeInTransaction = new RfcInvokeInTransactionDelegate(RfcInvokeInTransaction);
            submitTransaction = new RfcSubmitTransactionDelegate(RfcSubmitTransaction);
            confirmTransaction = new RfcConfirmTransactionDelegate(RfcConfirmTransaction);
            destroyTransaction = new RfcDestroyTransactionDelegate(RfcDestroyTransaction);
            createFunction = new RfcCreateFunctionDelegate(RfcCreateFunction);
            destroyFunction = new RfcDestroyFunctionDelegate(RfcDestroyFunction);
            createStructure = new RfcCreateStructureDelegate(RfcCreateStructure);
            cloneStructure = new RfcCloneStructureDelegate(RfcCloneStructure);
            destroyStructure = new RfcDestroyStructureDelegate(RfcDestroyStructure);
            createTable = new RfcCreateTableDelegate(RfcCreateTable);
            cloneTable = new RfcCloneTableDelegate(RfcCloneTable);
            destroyTable = new RfcDestroyTableDelegate(RfcDestroyTable);
            getCurrentRow = new RfcGetCurrentRowDelegate(RfcGetCurrentRow);
            appendNewRow = new RfcAppendNewRowDelegate(RfcAppendNewRow);
            insertNewRow = new RfcInsertNewRowDelegate(RfcInsertNewRow);
            appendRow = new RfcAppendRowDelegate(RfcAppendRow);
            insertRow = new RfcInsertRowDelegate(RfcInsertRow);
            deleteAllRows = new RfcDeleteAllRowsDelegate(RfcDeleteAllRows);
            moveToFirstRow = new RfcMoveToFirstRowDelegate(RfcMoveToFirstRow);
            moveToNextRow = new RfcMoveToNextRowDelegate(RfcMoveToNextRow);
            getRowCount = new RfcGetRowCountDelegate(RfcGetRowCount);
            getChars = new RfcGetCharsDelegate(RfcGetChars);
            getNum = new RfcGetNumDelegate(RfcGetNum);
            getDate = new RfcGetDateDelegate(RfcGetDate);
            getTime = new RfcGetTimeDelegate(RfcGetTime);
            getString = new RfcGetStringDelegate(RfcGetString);
            getBytes = new RfcGetBytesDelegate(RfcGetBytes);
            getXString = new RfcGetXStringDelegate(RfcGetXString);
            getInt = new RfcGetIntDelegate(RfcGetInt);
            getInt1 = new RfcGetInt1Delegate(RfcGetInt1);
            getInt2 = new RfcGetInt2Delegate(RfcGetInt2);
            getFloat = new RfcGetFloatDelegate(RfcGetFloat);
            getDecF16 = new RfcGetDecF16Delegate(RfcGetDecF16);
            getDecF34 = new RfcGetDecF34Delegate(RfcGetDecF34);
            getStructure = new RfcGetStructureDelegate(RfcGetStructure);
            getTable = new RfcGetTableDelegate(RfcGetTable);
            getStringLength = new RfcGetStringLengthDelegate(RfcGetStringLength);
            setChars = new RfcSetCharsDelegate(RfcSetChars);
            setNum = new RfcSetNumDelegate(RfcSetNum);
            setString = new RfcSetStringDelegate(RfcSetString);
            setDate = new RfcSetDateDelegate(RfcSetDate);
            setTime = new RfcSetTimeDelegate(RfcSetTime);
            setBytes = new RfcSetBytesDelegate(RfcSetBytes);
            setXString = new RfcSetXStringDelegate(RfcSetXString);
            setInt = new RfcSetIntDelegate(RfcSetInt);
            setInt1 = new RfcSetInt1Delegate(RfcSetInt1);
            setInt2 = new RfcSetInt2Delegate(RfcSetInt2);
            setFloat = new RfcSetFloatDelegate(RfcSetFloat);
            setDecF16 = new RfcSetDecF16Delegate(RfcSetDecF16);
            setDecF34 = new RfcSetDecF34Delegate(RfcSetDecF34);
            setStructure = new RfcSetStructureDelegate(RfcSetStructure);
            setTable = new RfcSetTableDelegate(RfcSetTable);
            getFunctionDesc = new RfcGetFunctionDescDelegate(RfcGetFunctionDesc);
            getFunctionName = new RfcGetFunctionNameDelegate(RfcGetFunctionName);
            getFieldCount = new RfcGetFieldCountDelegate(RfcGetFieldCount);
            getFieldDescByIndex = new RfcGetFieldDescByIndexDelegate(RfcGetFieldDescByIndex);
            getFieldDescByName = new RfcGetFieldDescByNameDelegate(RfcGetFieldDescByName);
            getTypeDesc = new RfcOpenHandle(RfcGetTypeDesc);
            describeType = new RfcCreateStructureHandle(RfcDescribeType);
            describeFunction = new RfcDescribeFunctionHandler(RfcDescribeFunction);
            getTypeLength = new RfcGetTypeLengthHandler(RfcGetTypeLength);
            getTypeName = new RfcGetTypeNameHandler(RfcGetTypeName);
            createFunctionDesc = new RfcCreateFunctionDescHandler(RfcCreateFunctionDesc);
            getParameterCount = new RfcGetFieldCountHandler(RfcGetParameterCount);
            getParameterDescByIndex = new RfcGetParameterDescByIndexHandler(RfcGetParameterDescByIndex);
            getParameterDescByName = new RfcGetParameterDescHandler(RfcGetParameterDescByName);
            destroyFunctionDesc = new RfcDestroyFunctionHandler(RfcDestroyFunctionDesc);
            installServerFunction = new RfcInstallServerFunctionDelegate(RfcInstallServerFunction);
            installTransactionHandlers = new RfcInstallTransactionHandlersDelegate(RfcInstallTransactionHandlers);
        }

        /// <summary>
        /// Calls the isValidHandle entry point with a record header that travels through unmanaged
        /// memory. The header is serialized to bytes in the active character width, then copied
        /// into a fresh HGlobal block and passed by pointer. The bytes are then copied back, the
        /// block is freed, and the bytes are deserialized into header, so native changes reach the
        /// caller. Returns SysException without any native call when the delegate is unbound.
        /// </summary>
        protected RfcResult InvokeNativeCall(nint handle, ref RfcNative.RecordHeader header)
        {
            RfcInvokeWithIdDelegate function = unicodeFlag ? isValidHandleU : isValidHandle;
            if (function == null)
            {
                return RfcResult.SysException;
            }
            byte[] buffer = RecordSerializer.SerializeHeader(header, unicodeFlag);
            nint memory = Marshal.AllocHGlobal(buffer.Length);
            Marshal.Copy(buffer, 0, memory, buffer.Length);
            RfcResult result = function(handle, memory);
            // Copying back must come before FreeHGlobal, because the block's contents cannot be
            // read once it is freed.
            Marshal.Copy(memory, buffer, 0, buffer.Length);
            Marshal.FreeHGlobal(memory);
            RecordSerializer.DeserializeHeader(buffer, ref header, unicodeFlag);
            return result;
        }

        protected void Abort(nint handle, string message)
        {
            RfcAbortDelegate function = unicodeFlag ? abortU : abort;
            if (function != null)
            {
                function(handle, message);
            }
        }

        protected void Close(nint handle)
        {
            RfcCloseDelegate function = unicodeFlag ? closeU : close;
            if (function != null)
            {
                function(handle);
            }
        }

        /// <summary>
        /// Uses the same round trip as InvokeNativeCall, but for a DataRecord through
        /// SerializeRecord and DeserializeRecord. Returns 1 when the delegate is unbound. Any other
        /// result comes straight from native code.
        /// </summary>
        protected int GetAttributes(nint handle, ref RfcNative.DataRecord record)
        {
            RfcGetAttributesDelegate function = unicodeFlag ? getAttributesU : getAttributes;
            if (function == null)
            {
                return 1;
            }
            byte[] buffer = RecordSerializer.SerializeRecord(record, unicodeFlag);
            nint memory = Marshal.AllocHGlobal(buffer.Length);
            Marshal.Copy(buffer, 0, memory, buffer.Length);
            int result = function(handle, memory);
            Marshal.Copy(memory, buffer, 0, buffer.Length);
            Marshal.FreeHGlobal(memory);
            RecordSerializer.DeserializeRecord(buffer, ref record, unicodeFlag);
            return result;
        }

        /// <summary>
        /// Fills header with the library's last error through the same sequence: serialize, copy,
        /// call, copy back, deserialize. No handle is involved. Returns 0 when unbound, so the
        /// return value alone cannot distinguish an unbound library from a native result of 0.
        /// </summary>
        protected int GetLastError(ref RfcNative.RecordHeader header)
        {
            RfcLastErrorDelegate function = unicodeFlag ? lastErrorExU : lastErrorEx;
            if (function == null)
            {
                return 0;
            }
            byte[] buffer = RecordSerializer.SerializeHeader(header, unicodeFlag);
            nint memory = Marshal.AllocHGlobal(buffer.Length);
            Marshal.Copy(buffer, 0, memory, buffer.Length);
            int result = function(memory);
            Marshal.Copy(memory, buffer, 0, buffer.Length);
            Marshal.FreeHGlobal(memory);
            RecordSerializer.DeserializeHeader(buffer, ref header, unicodeFlag);
            return result;
        }

        /// <summary>
        /// Opens a connection from a connect string and returns the native handle, or IntPtr.Zero
        /// when unbound. The header round trip and the call run inside a lock chosen by
        /// unicodeFlag. Opens through one library variant are therefore serialized across all
        /// instances.
        /// </summary>
        protected nint OpenEx(string connectString, ref RfcNative.RecordHeader header)
        {
            RfcOpenDelegate function = unicodeFlag ? openExU : openEx;
            if (function == null)
            {
                return IntPtr.Zero;
            }
            lock (unicodeFlag ? unicodeOpenLock : ansiOpenLock)
            {
                byte[] buffer = RecordSerializer.SerializeHeader(header, unicodeFlag);
                nint memory = Marshal.AllocHGlobal(buffer.Length);
                Marshal.Copy(buffer, 0, memory, buffer.Length);
                nint handle = function(connectString, memory);
                Marshal.Copy(memory, buffer, 0, buffer.Length);
                Marshal.FreeHGlobal(memory);
                RecordSerializer.DeserializeHeader(buffer, ref header, unicodeFlag);
                return handle;
            }
        }

        /// <summary>
        /// Passes the StringBuilder straight through, and the native side writes into its buffer.
        /// The caller must give it enough capacity for the text. Returns SysException when unbound.
        /// </summary>
        protected RfcResult GetTicket(nint handle, StringBuilder ticket)
        {
            RfcGetTicketDelegate function = unicodeFlag ? getTicketU : getTicket;
            if (function == null)
            {
                return RfcResult.SysException;
            }
            return function(handle, ticket);
        }

        /// <summary>
        /// Calls the entry point held in convertBcdToChar, or its Unicode twin. In Unicode mode
        /// targetLength is halved before the call, so a 40-byte target is passed as 20.
        /// sourceLength and decimals pass unchanged. Returns -1 when unbound.
        /// </summary>
        public int ConvertBcdToChar(byte[] source, int sourceLength, int decimals, byte[] target, int targetLength)
        {
            RfcConvertCharToBcdDelegate function = convertBcdToChar;
            if (unicodeFlag)
            {
                function = convertBcdToCharU;
                targetLength /= 2;
            }
            if (function == null)
            {
                return -1;
            }
            return function(source, sourceLength, decimals, target, targetLength);
        }

        /// <summary>
        /// Calls the entry point held in convertCharToBcd, or its Unicode twin. In Unicode mode
        /// sourceLength is halved, so a 20-byte source is passed as 10, while targetLength is
        /// unchanged. decimals is by reference, so native changes to it reach the caller. Returns
        /// -1 when unbound.
        /// </summary>
        public int ConvertCharToBcd(byte[] source, int sourceLength, ref int decimals, byte[] target, int targetLength)
        {
            RfcConvertBcdToCharDelegate function = convertCharToBcd;
            if (unicodeFlag)
            {
                function = convertCharToBcdU;
                sourceLength /= 2;
            }
            if (function == null)
            {
                return -1;
            }
            return function(source, sourceLength, ref decimals, target, targetLength);
        }

        /// <summary>
        /// The large buffer is passed by reference, so changes the native side makes to it are
        /// visible to the caller. Returns SysException when unbound.
        /// </summary>
        public RfcResult ResizeXString(ref RfcNative.RfcLargeBuffer buffer, int size)
        {
            RfcResizeStringDelegate function = unicodeFlag ? resizeXStringU : resizeXString;
            if (function == null)
            {
                return RfcResult.SysException;
            }
            return function(ref buffer, size);
        }

        /// <summary>
        /// Synchronous call carrying three parameter arrays. Each array is serialized, copied into
        /// its own HGlobal block, passed by pointer and copied back. All three blocks are freed
        /// before the arrays are rebuilt. The exception pointer starts at zero. Afterwards it is
        /// read as a Unicode or ANSI string to match the library, giving null if the native side
        /// left it zero. Returns SysException when unbound.
        /// </summary>
        protected RfcResult CallReceive(nint handle, string functionName, ref RfcNative.EntryHeader[] exporting, ref RfcNative.EntryHeader[] importing, ref RfcNative.BlockHeader[] tables, ref string exception)
        {
            RfcCallReceiveDelegate function = unicodeFlag ? callReceiveU : callReceive;
            if (function == null)
            {
                return RfcResult.SysException;
            }
            byte[] exportingBuffer = RecordSerializer.SerializeEntries(exporting);
            byte[] importingBuffer = RecordSerializer.SerializeEntries(importing);
            byte[] tablesBuffer = RecordSerializer.SerializeBlocks(tables);
            nint exportingMemory = Marshal.AllocHGlobal(exportingBuffer.Length);
            nint importingMemory = Marshal.AllocHGlobal(importingBuffer.Length);
            nint tablesMemory = Marshal.AllocHGlobal(tablesBuffer.Length);
            Marshal.Copy(exportingBuffer, 0, exportingMemory, exportingBuffer.Length);
            Marshal.Copy(importingBuffer, 0, importingMemory, importingBuffer.Length);
            Marshal.Copy(tablesBuffer, 0, tablesMemory, tablesBuffer.Length);
            nint exceptionMemory = IntPtr.Zero;
            RfcResult result = function(handle, functionName, exportingMemory, importingMemory, tablesMemory, ref exceptionMemory);
            Marshal.Copy(exportingMemory, exportingBuffer, 0, exportingBuffer.Length);
            Marshal.Copy(importingMemory, importingBuffer, 0, importingBuffer.Length);
            Marshal.Copy(tablesMemory, tablesBuffer, 0, tablesBuffer.Length);
            Marshal.FreeHGlobal(exportingMemory);
            Marshal.FreeHGlobal(importingMemory);
            Marshal.FreeHGlobal(tablesMemory);
            RecordSerializer.DeserializeEntries(exportingBuffer, ref exporting);
            RecordSerializer.DeserializeEntries(importingBuffer, ref importing);
            RecordSerializer.DeserializeBlocks(tablesBuffer, ref tables);
            if (unicodeFlag)
            {
                exception = Marshal.PtrToStringUni(exceptionMemory);
            }
            else
            {
                exception = Marshal.PtrToStringAnsi(exceptionMemory);
            }
            return result;
        }

        /// <summary>
        /// Passes the timeout straight to the active library. Returns SysException when unbound.
        /// </summary>
        protected RfcResult SetSystemTimeout(int timeout)
        {
            RfcSetSystemTimeoutDelegate function = unicodeFlag ? setSystemTimeoutU : setSystemTimeout;
            if (function == null)
            {
                return RfcResult.SysException;
            }
            return function(timeout);
        }

        /// <summary>
        /// Round-trips a fixed-length character array. The array becomes a string, which is copied
        /// to CoTaskMem in the active width with a terminator. The native side writes into that
        /// block, and exactly transactionId.Length characters are read back and copied over the
        /// array; a 4-char array receives the first 4 characters. Freeing before the final copy is
        /// fine, because text is by then a managed string.
        /// </summary>
        protected RfcResult CreateTransId(nint handle, ref char[] transactionId)
        {
            RfcGetTicketResolver function = unicodeFlag ? createTransIdU : createTransId;
            if (function == null)
            {
                return RfcResult.SysException;
            }
            string text = new string(transactionId);
            nint memory = unicodeFlag ? Marshal.StringToCoTaskMemUni(text) : Marshal.StringToCoTaskMemAnsi(text);
            RfcResult result = function(handle, memory);
            if (unicodeFlag)
            {
                text = Marshal.PtrToStringUni(memory, transactionId.Length);
            }
            else
            {
                text = Marshal.PtrToStringAnsi(memory, transactionId.Length);
            }
            Marshal.FreeCoTaskMem(memory);
            text.CopyTo(0, transactionId, 0, text.Length);
            return result;
        }

        /// <summary>
        /// Combines the CallReceive round trip, for the exporting entries and tables, with the
        /// CreateTransId round trip, for the transaction ID. The ID is read back before its block
        /// is freed. The two arrays are rebuilt only after every native block has been released.
        /// Returns SysException when unbound.
        /// </summary>
        protected RfcResult IndirectCallEx(nint handle, string functionName, ref RfcNative.EntryHeader[] exporting, ref RfcNative.BlockHeader[] tables, ref char[] transactionId)
        {
            RfcIndirectCallDelegate function = unicodeFlag ? indirectCallExU : indirectCallEx;
            if (function == null)
            {
                return RfcResult.SysException;
            }
            byte[] exportingBuffer = RecordSerializer.SerializeEntries(exporting);
            byte[] tablesBuffer = RecordSerializer.SerializeBlocks(tables);
            nint exportingMemory = Marshal.AllocHGlobal(exportingBuffer.Length);
            nint tablesMemory = Marshal.AllocHGlobal(tablesBuffer.Length);
            Marshal.Copy(exportingBuffer, 0, exportingMemory, exportingBuffer.Length);
            Marshal.Copy(tablesBuffer, 0, tablesMemory, tablesBuffer.Length);
            string text = new string(transactionId);
            nint idMemory = unicodeFlag ? Marshal.StringToCoTaskMemUni(text) : Marshal.StringToCoTaskMemAnsi(text);
            RfcResult result = function(handle, functionName, exportingMemory, tablesMemory, idMemory);
            Marshal.Copy(exportingMemory, exportingBuffer, 0, exportingBuffer.Length);
            Marshal.Copy(tablesMemory, tablesBuffer, 0, tablesBuffer.Length);
            if (unicodeFlag)
            {
                text = Marshal.PtrToStringUni(idMemory, transactionId.Length);
            }
            else
            {
                text = Marshal.PtrToStringAnsi(idMemory, transactionId.Length);
            }
            Marshal.FreeHGlobal(exportingMemory);
            Marshal.FreeHGlobal(tablesMemory);
            Marshal.FreeCoTaskMem(idMemory);
            text.CopyTo(0, transactionId, 0, text.Length);
            RecordSerializer.DeserializeEntries(exportingBuffer, ref exporting);
            RecordSerializer.DeserializeBlocks(tablesBuffer, ref tables);
            return result;
        }

        /// <summary>
        /// Performs the same ID round trip as CreateTransId, but against the confirm entry point.
        /// The caller's array ends up holding whatever the native side left in the block.
        /// </summary>
        protected RfcResult ConfirmTransId(nint handle, ref char[] transactionId)
        {
            RfcConfirmTransIdDelegate function = unicodeFlag ? confirmTransIdU : confirmTransId;
            if (function == null)
            {
                return RfcResult.SysException;
            }
            string text = new string(transactionId);
            nint memory = unicodeFlag ? Marshal.StringToCoTaskMemUni(text) : Marshal.StringToCoTaskMemAnsi(text);
            RfcResult result = function(handle, memory);
            if (unicodeFlag)
            {
                text = Marshal.PtrToStringUni(memory, transactionId.Length);
            }
            else
            {
                text = Marshal.PtrToStringAnsi(memory, transactionId.Length);
            }
            Marshal.FreeCoTaskMem(memory);
            text.CopyTo(0, transactionId, 0, text.Length);
            return result;
        }

        /// <summary>
        /// Returns the pointer produced by the library's line-append call on the given table.
        /// IntPtr.Zero is returned when unbound.
        /// </summary>
        protected nint AppendLine(nint table)
        {
            ItAppLineDelegate function = unicodeFlag ? itAppLineU : itAppLine;
            if (function == null)
            {
                return IntPtr.Zero;
            }
            return function(table);
        }

        /// <summary>
        /// Creates a native table with the given name, line length and occurs value. The fourth
        /// native argument is always 0. IntPtr.Zero is returned when unbound.
        /// </summary>
        protected nint CreateItab(string name, uint lineLength, uint occurs)
        {
            ItCreateDelegate function = unicodeFlag ? itCreateU : itCreate;
            if (function == null)
            {
                return IntPtr.Zero;
            }
            return function(name, lineLength, occurs, 0U);
        }

        /// <summary>
        /// The native unsigned result is cast to int for the caller. -1 is returned when unbound.
        /// </summary>
        protected int DeleteItab(nint table)
        {
            ItDeleteDelegate function = unicodeFlag ? itDeleteU : itDelete;
            if (function == null)
            {
                return -1;
            }
            return (int)function(table);
        }

        /// <summary>
        /// Returns the native pointer for the given line number of the table, or IntPtr.Zero when
        /// unbound.
        /// </summary>
        protected nint GetLine(nint table, uint line)
        {
            ItGetLineDelegate function = unicodeFlag ? itGetLineU : itGetLine;
            if (function == null)
            {
                return IntPtr.Zero;
            }
            return function(table, line);
        }

        /// <summary>
        /// Hands the data pointer to the native put-line call for the given line. Returns -1 when
        /// unbound, otherwise the native result.
        /// </summary>
        protected int PutLine(nint table, uint line, nint data)
        {
            ItPutLineDelegate function = unicodeFlag ? itPutLineU : itPutLine;
            if (function == null)
            {
                return -1;
            }
            return function(table, line, data);
        }

        /// <summary>
        /// Opens a connection through RfcOpenConnection, using the first count entries of
        /// parameters. The call is serialized across all instances by openConnectionLock. When the
        /// binding is missing, error is filled with a NullHandler error and IntPtr.Zero is
        /// returned, so error.Code tells the two failure paths apart.
        /// </summary>
        public nint GetFunctionHandle(ref RfcNative.RfcConnectionParam[] parameters, uint count, ref RfcNative.ErrorInfo error)
        {
            if (openConnection == null)
            {
                SetNullHandlerError(ref error);
                return IntPtr.Zero;
            }
            lock (openConnectionLock)
            {
                return openConnection(parameters, count, ref error);
            }
        }

        /// <summary>
        /// Calls the closeConnection binding, RfcCloseConnection, on the handle and returns its
        /// code. When unbound, returns NullHandler with error filled by SetNullHandlerError.
        /// </summary>
        public RfcReturnCode InvokeFunction(nint handle, ref RfcNative.ErrorInfo error)
        {
            if (closeConnection == null)
            {
                SetNullHandlerError(ref error);
                return RfcReturnCode.NullHandler;
            }
            return closeConnection(handle, ref error);
        }

        /// <summary>
        /// Reads the connection's attributes into the referenced struct through
        /// RfcGetConnectionAttributes. NullHandler is returned when unbound.
        /// </summary>
        public RfcReturnCode InvokeConnectionCall(nint handle, ref RfcNative.RfcAttributesStruct attributes, ref RfcNative.ErrorInfo error)
        {
            if (getConnectionAttributes == null)
            {
                SetNullHandlerError(ref error);
                return RfcReturnCode.NullHandler;
            }
            return getConnectionAttributes(handle, ref attributes, ref error);
        }

        /// <summary>
        /// Runs a function handle on a connection through RfcInvoke. The native side reports
        /// failures through both the return code and error.
        /// </summary>
        public RfcReturnCode InvokeBySession(nint connection, nint function, ref RfcNative.ErrorInfo error)
        {
            if (invoke == null)
            {
                SetNullHandlerError(ref error);
                return RfcReturnCode.NullHandler;
            }
            return invoke(connection, function, ref error);
        }

        /// <summary>
        /// Passes the caller's array directly to RfcGetTransactionID, which writes the ID into it.
        /// NullHandler is returned when unbound.
        /// </summary>
        public RfcReturnCode InvokeWithChars(nint connection, char[] transactionId, ref RfcNative.ErrorInfo error)
        {
            if (getTransactionId == null)
            {
                SetNullHandlerError(ref error);
                return RfcReturnCode.NullHandler;
            }
            return getTransactionId(connection, transactionId, ref error);
        }

        /// <summary>
        /// Creates a transaction on the connection for the given ID, with queueName passed by
        /// reference. Returns the transaction handle, or IntPtr.Zero with a NullHandler error when
        /// unbound.
        /// </summary>
        public nint GetTransactionHandle(nint connection, char[] transactionId, ref string queueName, ref RfcNative.ErrorInfo error)
        {
            if (createTransaction == null)
            {
                SetNullHandlerError(ref error);
                return IntPtr.Zero;
            }
            return createTransaction(connection, transactionId, ref queueName, ref error);
        }

        /// <summary>
        /// Adds a function call to a transaction through RfcInvokeInTransaction. The next three
        /// methods submit, confirm and destroy the same transaction handle.
        /// </summary>
        public RfcReturnCode InvokeTransaction(nint transaction, nint function, ref RfcNative.ErrorInfo error)
        {
            if (invokeInTransaction == null)
            {
                SetNullHandlerError(ref error);
                return RfcReturnCode.NullHandler;
            }
            return invokeInTransaction(transaction, function, ref error);
        }

        /// <summary>
        /// Forwards to RfcSubmitTransaction. NullHandler is returned when unbound.
        /// </summary>
        public RfcReturnCode SubmitTransactionCall(nint transaction, ref RfcNative.ErrorInfo error)
        {
            if (submitTransaction == null)
            {
                SetNullHandlerError(ref error);
                return RfcReturnCode.NullHandler;
            }
            return submitTransaction(transaction, ref error);
        }

        /// <summary>
        /// Forwards to RfcConfirmTransaction. NullHandler is returned when unbound.
        /// </summary>
        public RfcReturnCode ConfirmTransactionCall(nint transaction, ref RfcNative.ErrorInfo error)
        {
            if (confirmTransaction == null)
            {
                SetNullHandlerError(ref error);
                return RfcReturnCode.NullHandler;
            }
            return confirmTransaction(transaction, ref error);
        }

        /// <summary>
        /// Forwards to RfcDestroyTransaction. NullHandler is returned when unbound.
        /// </summary>
        public RfcReturnCode DestroyTransactionCall(nint transaction, ref RfcNative.ErrorInfo error)
        {
            if (destroyTransaction == null)
            {
                SetNullHandlerError(ref error);
                return RfcReturnCode.NullHandler;
            }
            return destroyTransaction(transaction, ref error);
        }

        /// <summary>
        /// Creates a function container from a function description through RfcCreateFunction.
        /// IntPtr.Zero with a NullHandler error is returned when unbound.
        /// </summary>
        public nint CreateFunctionCall(nint functionDesc, ref RfcNative.ErrorInfo error)
        {
            if (createFunction == null)
            {
                SetNullHandlerError(ref error);
                return IntPtr.Zero;
            }
            return createFunction(functionDesc, ref error);
        }

        /// <summary>
        /// Releases a function container through RfcDestroyFunction.
        /// </summary>
        public RfcReturnCode DestroyFunctionCall(nint function, ref RfcNative.ErrorInfo error)
        {
            if (destroyFunction == null)
            {
                SetNullHandlerError(ref error);
                return RfcReturnCode.NullHandler;
            }
            return destroyFunction(function, ref error);
        }

        /// <summary>
        /// Creates a structure from a type description through RfcCreateStructure.
        /// </summary>
        public nint CreateStructureCall(nint typeDesc, ref RfcNative.ErrorInfo error)
        {
            if (createStructure == null)
            {
                SetNullHandlerError(ref error);
                return IntPtr.Zero;
            }
            return createStructure(typeDesc, ref error);
        }

        /// <summary>
        /// Goes to the createTable binding, RfcCreateTable, treating its argument as a type
        /// description and returning the new handle. IntPtr.Zero with a NullHandler error is
        /// returned when createTable is unbound.
        /// </summary>
        public nint CloneStructureCall(nint typeDesc, ref RfcNative.ErrorInfo error)
        {
            if (createTable == null)
            {
                SetNullHandlerError(ref error);
                return IntPtr.Zero;
            }
            return createTable(typeDesc, ref error);
        }

        /// <summary>
        /// Goes to the getCurrentRow binding, RfcGetCurrentRow, on the table argument and returns
        /// that row handle. IntPtr.Zero with a NullHandler error is returned when unbound.
        /// </summary>
        public nint DestroyStructureCall(nint table, ref RfcNative.ErrorInfo error)
        {
            if (getCurrentRow == null)
            {
                SetNullHandlerError(ref error);
                return IntPtr.Zero;
            }
            return getCurrentRow(table, ref error);
        }

        /// <summary>
        /// Appends a row through RfcAppendNewRow and returns its handle. Because the native result
        /// is a handle, success for logging is judged by error.Code alone.
        /// </summary>
        public nint AppendNewRowCall(string prefix, string target, nint table, ref RfcNative.ErrorInfo error)
        {
            if (appendNewRow == null)
            {
                SetNullHandlerError(ref error);
                return IntPtr.Zero;
            }
            nint row = appendNewRow(table, ref error);
            if (logRawData && error.Code == RfcReturnCode.Ok)
            {
                LogCall(prefix, "RfcAppendNewRow", target, "", "Append New Row.");
            }
            return row;
        }

        /// <summary>
        /// Logs only when both the return code and error.Code are Ok, so a failed delete leaves no
        /// raw-data line. The getter-style calls below follow the same rule.
        /// </summary>
        public RfcReturnCode DeleteAllRowsCall(string prefix, string target, nint table, ref RfcNative.ErrorInfo error)
        {
            if (deleteAllRows == null)
            {
                SetNullHandlerError(ref error);
                return RfcReturnCode.NullHandler;
            }
            RfcReturnCode result = deleteAllRows(table, ref error);
            if (logRawData && result == RfcReturnCode.Ok && error.Code == RfcReturnCode.Ok)
            {
                LogCall(prefix, "RfcDeleteAllRows", target, "", "Delete all Rows.");
            }
            return result;
        }

        /// <summary>
        /// Moves the table cursor to its first row. Logs only after success.
        /// </summary>
        public RfcReturnCode MoveToFirstRowCall(string prefix, string target, nint table, ref RfcNative.ErrorInfo error)
        {
            if (moveToFirstRow == null)
            {
                SetNullHandlerError(ref error);
                return RfcReturnCode.NullHandler;
            }
            RfcReturnCode result = moveToFirstRow(table, ref error);
            if (logRawData && result == RfcReturnCode.Ok && error.Code == RfcReturnCode.Ok)
            {
                LogCall(prefix, "RfcMoveToFirstRow", target, "", "Move to First Row.");
            }
            return result;
        }

        /// <summary>
        /// Takes no prefix or target and never logs, unlike its neighbouring row calls.
        /// </summary>
        public RfcReturnCode MoveToNextRowCall(nint table, ref RfcNative.ErrorInfo error)
        {
            if (moveToNextRow == null)
            {
                SetNullHandlerError(ref error);
                return RfcReturnCode.NullHandler;
            }
            return moveToNextRow(table, ref error);
        }

        /// <summary>
        /// Logs the count with target in both the target and name columns. For example, target
        /// "ITAB" with 3 rows gives a line holding ITAB, RfcGetRowCount, name ITAB and value 3.
        /// </summary>
        public RfcReturnCode GetRowCountCall(string prefix, string target, nint table, ref uint rowCount, ref RfcNative.ErrorInfo error)
        {
            if (getRowCount == null)
            {
                SetNullHandlerError(ref error);
                return RfcReturnCode.NullHandler;
            }
            RfcReturnCode result = getRowCount(table, ref rowCount, ref error);
            if (logRawData && result == RfcReturnCode.Ok && error.Code == RfcReturnCode.Ok)
            {
                LogCall(prefix, "RfcGetRowCount", target, target, rowCount.ToString());
            }
            return result;
        }

        /// <summary>
        /// Reads a string field into the caller's char buffer, and stringLength receives the length
        /// reported natively. With logging on, the first stringLength characters form the logged
        /// value. stringLength must therefore not exceed buffer.Length, or building the log string
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        public RfcReturnCode GetStringCall(string prefix, string target, nint container, string name, char[] buffer, uint bufferLength, ref uint stringLength, ref RfcNative.ErrorInfo error)
        {
            if (getString == null)
            {
                SetNullHandlerError(ref error);
                return RfcReturnCode.NullHandler;
            }
            RfcReturnCode result = getString(container, name, buffer, bufferLength, ref stringLength, ref error);
            if (logRawData && result == RfcReturnCode.Ok && error.Code == RfcReturnCode.Ok)
            {
                LogCall(prefix, "RfcGetString", target, name, new string(buffer, 0, (int)stringLength));
            }
            return result;
        }

        /// <summary>
        /// Logs the first length bytes, each written by AppendByteValue and followed by a space.
        /// length must not exceed buffer.Length when logging is on, or indexing throws.
        /// </summary>
        public RfcReturnCode GetXStringCall(string prefix, string target, nint container, string name, byte[] buffer, uint bufferLength, ref uint length, ref RfcNative.ErrorInfo error)
        {
            if (getXString == null)
            {
                SetNullHandlerError(ref error);
                return RfcReturnCode.NullHandler;
            }
            RfcReturnCode result = getXString(container, name, buffer, bufferLength, ref length, ref error);
            if (logRawData && result == RfcReturnCode.Ok && error.Code == RfcReturnCode.Ok)
            {
                TextBuffer text = new TextBuffer();
                for (int index = 0; index < length; index++)
                {
                    text.AppendByteValue(buffer[index]);
                    text.AppendChar(' ');
                }
                LogCall(prefix, "RfcGetXString", target, name, text.GetText());
            }
            return result;
        }

        /// <summary>
        /// value is by reference, so the field's content reaches the caller. It is logged with
        /// ToString only after success.
        /// </summary>
        public RfcReturnCode GetIntCall(string prefix, string target, nint container, string name, ref int value, ref RfcNative.ErrorInfo error)
        {
            if (getInt == null)
            {
                SetNullHandlerError(ref error);
                return RfcReturnCode.NullHandler;
            }
            RfcReturnCode result = getInt(container, name, ref value, ref error);
            if (logRawData && result == RfcReturnCode.Ok && error.Code == RfcReturnCode.Ok)
            {
                LogCall(prefix, "RfcGetInt", target, name, value.ToString());
            }
            return result;
        }

        /// <summary>
        /// Same shape as GetIntCall for a single byte field.
        /// </summary>
        public RfcReturnCode GetInt1Call(string prefix, string target, nint container, string name, ref byte value, ref RfcNative.ErrorInfo error)
        {
            if (getInt1 == null)
            {
                SetNullHandlerError(ref error);
                return RfcReturnCode.NullHandler;
            }
            RfcReturnCode result = getInt1(container, name, ref value, ref error);
            if (logRawData && result == RfcReturnCode.Ok && error.Code == RfcReturnCode.Ok)
            {
                LogCall(prefix, "RfcGetInt1", target, name, value.ToString());
            }
            return result;
        }

        /// <summary>
        /// Same shape as GetIntCall for a 16-bit field.
        /// </summary>
        public RfcReturnCode GetInt2Call(string prefix, string target, nint container, string name, ref short value, ref RfcNative.ErrorInfo error)
        {
            if (getInt2 == null)
            {
                SetNullHandlerError(ref error);
                return RfcReturnCode.NullHandler;
            }
            RfcReturnCode result = getInt2(container, name, ref value, ref error);
            if (logRawData && result == RfcReturnCode.Ok && error.Code == RfcReturnCode.Ok)
            {
                LogCall(prefix, "RfcGetInt2", target, name, value.ToString());
            }
            return result;
        }

        /// <summary>
        /// The logged text uses double.ToString with the current culture, so the decimal separator
        /// in the log depends on the machine's settings.
        /// </summary>
        public RfcReturnCode GetFloatCall(string prefix, string target, nint container, string name, ref double value, ref RfcNative.ErrorInfo error)
        {
            if (getFloat == null)
            {
                SetNullHandlerError(ref error);
                return RfcReturnCode.NullHandler;
            }
            RfcReturnCode result = getFloat(container, name, ref value, ref error);
            if (logRawData && result == RfcReturnCode.Ok && error.Code == RfcReturnCode.Ok)
            {
                LogCall(prefix, "RfcGetFloat", target, name, value.ToString());
            }
            return result;
        }

        /// <summary>
        /// Fills the caller's byte array, whose size the caller chooses. Every byte of the array is
        /// logged, not just those the native call wrote.
        /// </summary>
        public RfcReturnCode GetDecF16Call(string prefix, string target, nint container, string name, byte[] value, ref RfcNative.ErrorInfo error)
        {
            if (getDecF16 == null)
            {
                SetNullHandlerError(ref error);
                return RfcReturnCode.NullHandler;
            }
            RfcReturnCode result = getDecF16(container, name, value, ref error);
            if (logRawData && result == RfcReturnCode.Ok && error.Code == RfcReturnCode.Ok)
            {
                TextBuffer text = new TextBuffer();
                for (int index = 0; index < value.Length; index++)
                {
                    text.AppendByteValue(value[index]);
                    text.AppendChar(' ');
                }
                LogCall(prefix, "RfcGetDecF16", target, name, text.GetText());
            }
            return result;
        }

        /// <summary>
        /// Same shape as GetDecF16Call. The caller's array length again decides how many bytes are
        /// logged.
        /// </summary>
        public RfcReturnCode GetDecF34Call(string prefix, string target, nint container, string name, byte[] value, ref RfcNative.ErrorInfo error)
        {
            if (getDecF34 == null)
            {
                SetNullHandlerError(ref error);
                return RfcReturnCode.NullHandler;
            }
            RfcReturnCode result = getDecF34(container, name, value, ref error);
            if (logRawData && result == RfcReturnCode.Ok && error.Code == RfcReturnCode.Ok)
            {
                TextBuffer text = new TextBuffer();
                for (int index = 0; index < value.Length; index++)
                {
                    text.AppendByteValue(value[index]);
                    text.AppendChar(' ');
                }
                LogCall(prefix, "RfcGetDecF34", target, name, text.GetText());
            }
            return result;
        }

        /// <summary>
        /// Returns the structure handle through ref. structureName only appears in the log line and
        /// is never passed to native code.
        /// </summary>
        public RfcReturnCode GetStructureCall(string prefix, string target, string structureName, nint container, string name, ref nint structure, ref RfcNative.ErrorInfo error)
        {
            if (getStructure == null)
            {
                SetNullHandlerError(ref error);
                return RfcReturnCode.NullHandler;
            }
            RfcReturnCode result = getStructure(container, name, ref structure, ref error);
            if (logRawData && result == RfcReturnCode.Ok && error.Code == RfcReturnCode.Ok)
            {
                LogCall(prefix, "RfcGetStructure", target, name, "structureName: " + structureName);
            }
            return result;
        }

        /// <summary>
        /// Returns the table handle through ref. tableName is used only for logging.
        /// </summary>
        public RfcReturnCode GetTableCall(string prefix, string target, string tableName, nint container, string name, ref nint table, ref RfcNative.ErrorInfo error)
        {
            if (getTable == null)
            {
                SetNullHandlerError(ref error);
                return RfcReturnCode.NullHandler;
            }
            RfcReturnCode result = getTable(container, name, ref table, ref error);
            if (logRawData && result == RfcReturnCode.Ok && error.Code == RfcReturnCode.Ok)
            {
                LogCall(prefix, "RfcGetTable", target, name, "tableName: " + tableName);
            }
            return result;
        }

        /// <summary>
        /// Reports the length of the named field through ref, with no logging.
        /// </summary>
        public RfcReturnCode GetStringLengthCall(nint container, string name, ref uint length, ref RfcNative.ErrorInfo error)
        {
            if (getStringLength == null)
            {
                SetNullHandlerError(ref error);
                return RfcReturnCode.NullHandler;
            }
            return getStringLength(container, name, ref length, ref error);
        }

        /// <summary>
        /// Setters log before the native call and regardless of its outcome, so a log line does not
        /// prove the value was accepted. The whole array is logged even when length is shorter than
        /// it.
        /// </summary>
        public RfcReturnCode SetCharsCall(string prefix, string target, nint container, string name, char[] value, uint length, ref RfcNative.ErrorInfo error)
        {
            if (setChars == null)
            {
                SetNullHandlerError(ref error);
                return RfcReturnCode.NullHandler;
            }
            if (logRawData)
            {
                LogCall(prefix, "RfcSetChars", target, name, new string(value));
            }
            return setChars(container, name, value, length, ref error);
        }

        /// <summary>
        /// All value.Length bytes are logged, whatever the length argument passed to the native
        /// call.
        /// </summary>
        public RfcReturnCode SetBytesCall(string prefix, string target, nint container, string name, byte[] value, uint length, ref RfcNative.ErrorInfo error)
        {
            if (setBytes == null)
            {
                SetNullHandlerError(ref error);
                return RfcReturnCode.NullHandler;
            }
            if (logRawData)
            {
                TextBuffer text = new TextBuffer();
                for (int index = 0; index < value.Length; index++)
                {
                    text.AppendByteValue(value[index]);
                    text.AppendChar(' ');
                }
                LogCall(prefix, "RfcSetBytes", target, name, text.GetText());
            }
            return setBytes(container, name, value, length, ref error);
        }

        /// <summary>
        /// Logs the value and then sets it. The native return code is passed back unchanged.
        /// </summary>
        public RfcReturnCode SetIntCall(string prefix, string target, nint container, string name, int value, ref RfcNative.ErrorInfo error)
        {
            if (setInt == null)
            {
                SetNullHandlerError(ref error);
                return RfcReturnCode.NullHandler;
            }
            if (logRawData)
            {
                LogCall(prefix, "RfcSetInt", target, name, value.ToString());
            }
            return setInt(container, name, value, ref error);
        }

        /// <summary>
        /// Same shape as SetIntCall for a single byte.
        /// </summary>
        public RfcReturnCode SetInt1Call(string prefix, string target, nint container, string name, byte value, ref RfcNative.ErrorInfo error)
        {
            if (setInt1 == null)
            {
                SetNullHandlerError(ref error);
                return RfcReturnCode.NullHandler;
            }
            if (logRawData)
            {
                LogCall(prefix, "RfcSetInt1", target, name, value.ToString());
            }
            return setInt1(container, name, value, ref error);
        }

        /// <summary>
        /// Same shape as SetIntCall for a 16-bit value.
        /// </summary>
        public RfcReturnCode SetInt2Call(string prefix, string target, nint container, string name, short value, ref RfcNative.ErrorInfo error)
        {
            if (setInt2 == null)
            {
                SetNullHandlerError(ref error);
                return RfcReturnCode.NullHandler;
            }
            if (logRawData)
            {
                LogCall(prefix, "RfcSetInt2", target, name, value.ToString());
            }
            return setInt2(container, name, value, ref error);
        }

        /// <summary>
        /// Logging uses double.ToString with the current culture, while the native call receives
        /// the raw double.
        /// </summary>
        public RfcReturnCode SetFloatCall(string prefix, string target, nint container, string name, double value, ref RfcNative.ErrorInfo error)
        {
            if (setFloat == null)
            {
                SetNullHandlerError(ref error);
                return RfcReturnCode.NullHandler;
            }
            if (logRawData)
            {
                LogCall(prefix, "RfcSetFloat", target, name, value.ToString());
            }
            return setFloat(container, name, value, ref error);
        }

        /// <summary>
        /// An empty array is replaced by 8 zero bytes before logging and before the native call.
        /// Any other length is passed through as is.
        /// </summary>
        public RfcReturnCode SetDecF16Call(string prefix, string target, nint container, string name, byte[] value, ref RfcNative.ErrorInfo error)
        {
            if (setDecF16 == null)
            {
                SetNullHandlerError(ref error);
                return RfcReturnCode.NullHandler;
            }
            if (value.Length == 0)
            {
                value = new byte[8];
            }
            if (logRawData)
            {
                TextBuffer text = new TextBuffer();
                for (int index = 0; index < value.Length; index++)
                {
                    text.AppendByteValue(value[index]);
                    text.AppendChar(' ');
                }
                LogCall(prefix, "RfcSetDecF16", target, name, text.GetText());
            }
            return setDecF16(container, name, value, ref error);
        }

        /// <summary>
        /// An empty array is replaced by 16 zero bytes before logging and the call. Other lengths
        /// are passed through unchanged.
        /// </summary>
        public RfcReturnCode SetDecF34Call(string prefix, string target, nint container, string name, byte[] value, ref RfcNative.ErrorInfo error)
        {
            if (setDecF34 == null)
            {
                SetNullHandlerError(ref error);
                return RfcReturnCode.NullHandler;
            }
            if (value.Length == 0)
            {
                value = new byte[16];
            }
            if (logRawData)
            {
                TextBuffer text = new TextBuffer();
                for (int index = 0; index < value.Length; index++)
                {
                    text.AppendByteValue(value[index]);
                    text.AppendChar(' ');
                }
                LogCall(prefix, "RfcSetDecF34", target, name, text.GetText());
            }
            return setDecF34(container, name, value, ref error);
        }

        /// <summary>
        /// Assigns a structure handle to the named field. structureName is used only in the log
        /// line.
        /// </summary>
        public RfcReturnCode SetStructureCall(string prefix, string target, string structureName, nint container, string name, nint structure, ref RfcNative.ErrorInfo error)
        {
            if (setStructure == null)
            {
                SetNullHandlerError(ref error);
                return RfcReturnCode.NullHandler;
            }
            if (logRawData)
            {
                LogCall(prefix, "RfcSetStructure", target, name, "structureName: " + structureName);
            }
            return setStructure(container, name, structure, ref error);
        }

        /// <summary>
        /// Assigns a table handle to the named field. tableName is used only in the log line.
        /// </summary>
        public RfcReturnCode SetTableCall(string prefix, string target, string tableName, nint container, string name, nint table, ref RfcNative.ErrorInfo error)
        {
            if (setTable == null)
            {
                SetNullHandlerError(ref error);
                return RfcReturnCode.NullHandler;
            }
            if (logRawData)
            {
                LogCall(prefix, "RfcSetTable", target, name, "tableName: " + tableName);
            }
            return setTable(container, name, table, ref error);
        }

        /// <summary>
        /// Looks up a function description by name on a connection. IntPtr.Zero with a NullHandler
        /// error is returned when unbound.
        /// </summary>
        public nint GetFunctionDescCall(nint connection, string functionName, ref RfcNative.ErrorInfo error)
        {
            if (getFunctionDesc == null)
            {
                SetNullHandlerError(ref error);
                return IntPtr.Zero;
            }
            return getFunctionDesc(connection, functionName, ref error);
        }

        /// <summary>
        /// Reports how many fields a type description has. Indexes for GetFieldDescByIndexCall then
        /// run from 0 up to one less than this count, as is usual for the library.
        /// </summary>
        public RfcReturnCode GetFieldCountCall(nint typeDesc, ref uint count, ref RfcNative.ErrorInfo error)
        {
            if (getFieldCount == null)
            {
                SetNullHandlerError(ref error);
                return RfcReturnCode.NullHandler;
            }
            return getFieldCount(typeDesc, ref count, ref error);
        }

        /// <summary>
        /// Fills field with the description at the given index through RfcGetFieldDescByIndex.
        /// </summary>
        public RfcReturnCode GetFieldDescByIndexCall(nint typeDesc, uint index, ref RfcNative.RfcFieldInfo field, ref RfcNative.ErrorInfo error)
        {
            if (getFieldDescByIndex == null)
            {
                SetNullHandlerError(ref error);
                return RfcReturnCode.NullHandler;
            }
            return getFieldDescByIndex(typeDesc, index, ref field, ref error);
        }

        /// <summary>
        /// Looks up a type description by name. After success, judged by error.Code, it logs with
        /// empty target and name columns.
        /// </summary>
        public nint GetTypeDescCall(string prefix, nint connection, string typeName, ref RfcNative.ErrorInfo error)
        {
            if (getTypeDesc == null)
            {
                SetNullHandlerError(ref error);
                return IntPtr.Zero;
            }
            nint typeDesc = getTypeDesc(connection, typeName, ref error);
            if (logRawData && error.Code == RfcReturnCode.Ok)
            {
                LogCall(prefix, "RfcGetTypeDesc", "", "", "typeName: " + typeName);
            }
            return typeDesc;
        }

        /// <summary>
        /// Gets the type description of a container through RfcDescribeType. It logs only when
        /// error.Code is Ok.
        /// </summary>
        public nint DescribeTypeCall(string prefix, string target, nint container, ref RfcNative.ErrorInfo error)
        {
            if (describeType == null)
            {
                SetNullHandlerError(ref error);
                return IntPtr.Zero;
            }
            nint typeDesc = describeType(container, ref error);
            if (logRawData && error.Code == RfcReturnCode.Ok)
            {
                LogCall(prefix, "RfcDescribeType", target, "", "Describe Type.");
            }
            return typeDesc;
        }

        /// <summary>
        /// Both lengths come back through ref, but only byteLength is written to the log.
        /// </summary>
        public RfcReturnCode GetTypeLengthCall(string prefix, string target, nint typeDesc, ref uint byteLength, ref uint unicodeByteLength, ref RfcNative.ErrorInfo error)
        {
            if (getTypeLength == null)
            {
                SetNullHandlerError(ref error);
                return RfcReturnCode.NullHandler;
            }
            RfcReturnCode result = getTypeLength(typeDesc, ref byteLength, ref unicodeByteLength, ref error);
            if (logRawData && result == RfcReturnCode.Ok && error.Code == RfcReturnCode.Ok)
            {
                LogCall(prefix, "RfcGetTypeLength", target, "", byteLength.ToString());
            }
            return result;
        }

        /// <summary>
        /// typeName is passed to the native call as a managed string. NullHandler is returned when
        /// unbound.
        /// </summary>
        public RfcReturnCode GetTypeNameCall(nint typeDesc, string typeName, ref RfcNative.ErrorInfo error)
        {
            if (getTypeName == null)
            {
                SetNullHandlerError(ref error);
                return RfcReturnCode.NullHandler;
            }
            return getTypeName(typeDesc, typeName, ref error);
        }

        /// <summary>
        /// Reports the parameter count of a function description through ref.
        /// </summary>
        public RfcReturnCode GetParameterCountCall(nint functionDesc, ref uint count, ref RfcNative.ErrorInfo error)
        {
            if (getParameterCount == null)
            {
                SetNullHandlerError(ref error);
                return RfcReturnCode.NullHandler;
            }
            return getParameterCount(functionDesc, ref count, ref error);
        }

        /// <summary>
        /// Fills parameter with the description at the given index through
        /// RfcGetParameterDescByIndex.
        /// </summary>
        public RfcReturnCode GetParameterDescByIndexCall(nint functionDesc, uint index, ref RfcNative.RfcFieldDesc parameter, ref RfcNative.ErrorInfo error)
        {
            if (getParameterDescByIndex == null)
            {
                SetNullHandlerError(ref error);
                return RfcReturnCode.NullHandler;
            }
            return getParameterDescByIndex(functionDesc, index, ref parameter, ref error);
        }

        /// <summary>
        /// Builds the error that every sapnwrfc wrapper reports when its delegate is unbound. The
        /// code is NullHandler and the group is ExternalRuntimeFailure. The message "Null function
        /// handler" is placed at the start of the 512-char Message buffer, and every other char
        /// stays zero.
        /// </summary>
        private void SetNullHandlerError(ref RfcNative.ErrorInfo error)
        {
            RfcNative.RfcErrorStruct info = default(RfcNative.RfcErrorStruct);
            info.Code = RfcReturnCode.NullHandler;
            info.Group = RfcNative.RfcErrorGroup.ExternalRuntimeFailure;
            info.Key = new char[128];
            info.Message = new char[512];
            info.AbapMsgClass = new char[21];
            info.AbapMsgType = new char[2];
            info.AbapMsgNumber = new char[4];
            info.AbapMsgV1 = new char[51];
            info.AbapMsgV2 = new char[51];
            info.AbapMsgV3 = new char[51];
            info.AbapMsgV4 = new char[51];
            char[] text = "Null function handler".ToCharArray();
            Array.Copy(text, 0, info.Message, 0, text.Length);
            nint memory = IntPtr.Zero;
            try
            {
                // The error struct is written to unmanaged memory and read back as ErrorInfo. This
                // converts between the two managed types through their shared native layout.
                memory = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(RfcNative.RfcErrorStruct)));
                Marshal.StructureToPtr((object)info, memory, true);
                error = (RfcNative.ErrorInfo)Marshal.PtrToStructure(memory, typeof(RfcNative.ErrorInfo));
            }
            finally
            {
                // Freed in finally, so the block is released even if marshaling throws.
                if (memory != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(memory);
                }
            }
        }

        /// <summary>
        /// Skips all work unless raw-data logging is on. The line is prefix, target, function,
        /// "name:", name, "value:" and value, all tab-separated. For example, prefix Q, target T,
        /// function RfcGetInt, name N and value 5 give Q, T, RfcGetInt, name:, N, value:, 5 with a
        /// tab between each.
        /// </summary>
        private void LogCall(string prefix, string function, string target, string name, string value)
        {
            if (GetControlFields())
            {
                StringBuilder builder = new StringBuilder();
                builder.Append(prefix);
                builder.Append("\t");
                builder.Append(target);
                builder.Append("\t");
                builder.Append(function);
                builder.Append("\tname:\t");
                builder.Append(name);
                builder.Append("\tvalue:\t");
                builder.Append(value);
                WriteLog(builder.ToString());
            }
        }

        /// <summary>
        /// Probes whether the library chosen by the two flags can be loaded. It loads the library
        /// and immediately frees it, so nothing stays loaded. A zero module handle means the load
        /// failed, and RfcException 500 is thrown with the file name and a hint about matching
        /// platform targets.
        /// </summary>
        protected void GetCurrentRowCount()
        {
            string library;
            if (legacyLibraryFlag)
            {
                library = "sapnwrfc.dll";
            }
            else
            {
                library = unicodeFlag ? "librfc32u.dll" : "librfc32.dll";
            }
            nint module = RfcNative.LoadLibrary(library);
            if (module == IntPtr.Zero)
            {
                throw new RfcException(500, "Unable to load file \"" + library + "\". Verify the file exists and that both the project and dll were compiled with the same platform target (x86 or x64).");
            }
            RfcNative.FreeLibrary(module);
        }

        /// <summary>
        /// Virtual. The base version returns Failure for any handle, so a real status only comes
        /// from an override.
        /// </summary>
        public virtual RfcResult GetStatus(nint handle)
        {
            return RfcResult.Failure;
        }

        /// <summary>
        /// ANSI librfc32 entry points. Declared without CharSet, they take the DllImport default,
        /// ANSI, for string and StringBuilder parameters. Wrappers reach them through the delegate
        /// fields bound in GetConnectionSettings.
        /// </summary>
        [DllImport("librfc32", EntryPoint = "RfcGetTicket")]
        internal static extern RfcResult RfcGetTicket(nint handle, [Out] StringBuilder ticket);

        [DllImport("librfc32", EntryPoint = "RfcIsValidHandle")]
        internal static extern RfcResult RfcIsValidHandle(nint handle, nint header);

        [DllImport("librfc32", EntryPoint = "RfcAbort")]
        internal static extern void RfcAbort(nint handle, string message);

        [DllImport("librfc32", EntryPoint = "RfcClose")]
        internal static extern void RfcClose(nint handle);

        [DllImport("librfc32", EntryPoint = "RfcGetAttributes")]
        internal static extern int RfcGetAttributes(nint handle, nint attributes);

        [DllImport("librfc32", EntryPoint = "RfcLastErrorEx")]
        internal static extern int RfcLastErrorEx(nint errorInfo);

        [DllImport("librfc32", EntryPoint = "RfcOpenEx")]
        internal static extern nint RfcOpenEx(string connectString, nint errorInfo);

        /// <summary>
        /// The three nint arguments point to serialized parameter arrays in unmanaged memory. The
        /// ref nint receives a pointer to a native exception string, which CallReceive reads.
        /// </summary>
        [DllImport("librfc32", EntryPoint = "RfcCallReceive")]
        internal static extern RfcResult RfcCallReceive(nint handle, string function, nint exporting, nint importing, nint tables, ref nint exception);

        [DllImport("librfc32", EntryPoint = "RfcConvertCharToBcd")]
        internal static extern int RfcConvertCharToBcd(byte[] source, int sourceLength, ref int decimals, byte[] target, int targetLength);

        [DllImport("librfc32", EntryPoint = "RfcConvertBcdToChar")]
        internal static extern int RfcConvertBcdToChar(byte[] source, int sourceLength, int decimals, byte[] target, int targetLength);

        /// <summary>
        /// The method named IndexOfSegment is bound to the RfcAcceptExt entry point, and acceptExt
        /// holds it.
        /// </summary>
        [DllImport("librfc32", EntryPoint = "RfcAcceptExt")]
        internal static extern nint IndexOfSegment(string commandLine);

        [DllImport("librfc32", EntryPoint = "RfcListen")]
        internal static extern RfcResult RfcListen(nint handle);

        /// <summary>
        /// The four callbacks are marshaled as native function pointers. The delegates passed in
        /// must remain reachable for as long as native code may call them, or the garbage collector
        /// can reclaim them.
        /// </summary>
        [DllImport("librfc32", EntryPoint = "RfcInstallTransactionControl2")]
        internal static extern void RfcInstallTransactionControl2(TransactionControlDelegate onCheck, TransactionCreateDelegate onCommit, TransactionResultHandler onRollback, TransactionControlHandler onConfirm);

        [DllImport("librfc32", EntryPoint = "ItLengthRow")]
        internal static extern uint ItLengthRow(nint table);

        [DllImport("librfc32", EntryPoint = "ItUpdateRow")]
        internal static extern int ItUpdateRow(nint table, uint line, nint data, uint length);

        [DllImport("librfc32", EntryPoint = "ItDeleteRow")]
        internal static extern int ItDeleteRow(nint table, uint line);

        [DllImport("librfc32", EntryPoint = "ItAppendRow")]
        internal static extern int ItAppendRow(nint table, nint data, uint length);

        [DllImport("librfc32", EntryPoint = "RfcGetCallInfo")]
        internal static extern RfcResult RfcGetCallInfo(nint handle, nint callInfo);

        [DllImport("librfc32", EntryPoint = "RfcDispatch")]
        internal static extern RfcResult RfcDispatch(nint handle);

        [DllImport("librfc32", EntryPoint = "RfcGetData")]
        internal static extern RfcResult RfcGetData(nint handle, nint parameters, nint tables);

        /// <summary>
        /// name is passed as a char array, and the handler delegate is marshaled as a function
        /// pointer. The same lifetime rule as for the transaction callbacks applies.
        /// </summary>
        [DllImport("librfc32", EntryPoint = "RfcInstallFunction")]
        internal static extern RfcResult RfcInstallFunction(char[] name, RfcFunctionHandler handler, string documentation);

        [DllImport("librfc32", EntryPoint = "RfcRaise")]
        internal static extern RfcResult RfcRaise(nint handle, string exception);

        [DllImport("librfc32", EntryPoint = "RfcSendData")]
        internal static extern RfcResult RfcSendData(nint handle, nint parameters, nint tables);

        [DllImport("librfc32", EntryPoint = "RfcCreateTransID")]
        internal static extern RfcResult RfcCreateTransID(nint handle, nint transactionId);

        [DllImport("librfc32", EntryPoint = "RfcIndirectCallEx")]
        internal static extern RfcResult RfcIndirectCallEx(nint handle, string function, nint exporting, nint tables, nint transactionId);

        [DllImport("librfc32", EntryPoint = "RfcConfirmTransID")]
        internal static extern RfcResult RfcConfirmTransID(nint handle, nint transactionId);

        [DllImport("librfc32", EntryPoint = "RfcSetSystemTimeout")]
        internal static extern RfcResult RfcSetSystemTimeout(int timeout);

        [DllImport("librfc32", EntryPoint = "ItAppLine")]
        internal static extern nint ItAppLine(nint table);

        [DllImport("librfc32", EntryPoint = "ItCreate")]
        internal static extern nint ItCreate(string name, uint lineLength, uint occurs, uint memory);

        [DllImport("librfc32", EntryPoint = "ItFill")]
        internal static extern uint ItFill(nint table);

        [DllImport("librfc32", EntryPoint = "ItDelete")]
        internal static extern uint ItDelete(nint table);

        [DllImport("librfc32", EntryPoint = "ItGetLine")]
        internal static extern nint ItGetLine(nint table, uint line);

        [DllImport("librfc32", EntryPoint = "ItLeng")]
        internal static extern uint ItLeng(nint table);

        [DllImport("librfc32", EntryPoint = "ItPutLine")]
        internal static extern int ItPutLine(nint table, uint line, nint data);

        [DllImport("librfc32", EntryPoint = "RfcResizeXString")]
        internal static extern RfcResult RfcResizeXString(ref RfcNative.RfcLargeBuffer buffer, int size);

        /// <summary>
        /// Unicode librfc32u entry points. CharSet.Unicode marshals strings and StringBuilder as
        /// UTF-16, and each entry-point name ends in U.
        /// </summary>
        [DllImport("librfc32u", EntryPoint = "RfcGetTicketU", CharSet = CharSet.Unicode)]
        internal static extern RfcResult RfcGetTicketU(nint handle, [Out] StringBuilder ticket);

        [DllImport("librfc32u", EntryPoint = "RfcIsValidHandleU", CharSet = CharSet.Unicode)]
        internal static extern RfcResult RfcIsValidHandleU(nint handle, nint header);

        [DllImport("librfc32u", EntryPoint = "RfcAbortU", CharSet = CharSet.Unicode)]
        internal static extern void RfcAbortU(nint handle, string message);

        [DllImport("librfc32u", EntryPoint = "RfcCloseU", CharSet = CharSet.Unicode)]
        internal static extern void RfcCloseU(nint handle);

        [DllImport("librfc32u", EntryPoint = "RfcGetAttributesU", CharSet = CharSet.Unicode)]
        internal static extern int RfcGetAttributesU(nint handle, nint attributes);

        [DllImport("librfc32u", EntryPoint = "RfcLastErrorExU", CharSet = CharSet.Unicode)]
        internal static extern int RfcLastErrorExU(nint errorInfo);

        [DllImport("librfc32u", EntryPoint = "RfcOpenExU", CharSet = CharSet.Unicode)]
        internal static extern nint RfcOpenExU(string connectString, nint errorInfo);

        [DllImport("librfc32u", EntryPoint = "RfcCallReceiveU", CharSet = CharSet.Unicode)]
        internal static extern RfcResult RfcCallReceiveU(nint handle, string function, nint exporting, nint importing, nint tables, ref nint exception);

        [DllImport("librfc32u", EntryPoint = "RfcConvertCharToBcdU", CharSet = CharSet.Unicode)]
        internal static extern int RfcConvertCharToBcdU(byte[] source, int sourceLength, ref int decimals, byte[] target, int targetLength);

        [DllImport("librfc32u", EntryPoint = "RfcConvertBcdToCharU", CharSet = CharSet.Unicode)]
        internal static extern int RfcConvertBcdToCharU(byte[] source, int sourceLength, int decimals, byte[] target, int targetLength);

        [DllImport("librfc32u", EntryPoint = "RfcAcceptExtU", CharSet = CharSet.Unicode)]
        internal static extern nint RfcAcceptExtU(string commandLine);

        [DllImport("librfc32u", EntryPoint = "RfcListenU", CharSet = CharSet.Unicode)]
        internal static extern RfcResult RfcListenU(nint handle);

        [DllImport("librfc32u", EntryPoint = "RfcInstallTransactionControl2U", CharSet = CharSet.Unicode)]
        internal static extern void RfcInstallTransactionControl2U(TransactionControlDelegate onCheck, TransactionCreateDelegate onCommit, TransactionResultHandler onRollback, TransactionControlHandler onConfirm);

        [DllImport("librfc32u", EntryPoint = "ItLengthRowU", CharSet = CharSet.Unicode)]
        internal static extern uint ItLengthRowU(nint table);

        [DllImport("librfc32u", EntryPoint = "ItUpdateRowU", CharSet = CharSet.Unicode)]
        internal static extern int ItUpdateRowU(nint table, uint line, nint data, uint length);

        [DllImport("librfc32u", EntryPoint = "ItDeleteRowU", CharSet = CharSet.Unicode)]
        internal static extern int ItDeleteRowU(nint table, uint line);

        [DllImport("librfc32u", EntryPoint = "ItAppendRowU", CharSet = CharSet.Unicode)]
        internal static extern int ItAppendRowU(nint table, nint data, uint length);

        [DllImport("librfc32u", EntryPoint = "RfcGetCallInfoU", CharSet = CharSet.Unicode)]
        internal static extern RfcResult RfcGetCallInfoU(nint handle, nint callInfo);

        [DllImport("librfc32u", EntryPoint = "RfcDispatchU", CharSet = CharSet.Unicode)]
        internal static extern RfcResult RfcDispatchU(nint handle);

        [DllImport("librfc32u", EntryPoint = "RfcGetDataU", CharSet = CharSet.Unicode)]
        internal static extern RfcResult RfcGetDataU(nint handle, nint parameters, nint tables);

        [DllImport("librfc32u", EntryPoint = "RfcInstallFunctionU", CharSet = CharSet.Unicode)]
        internal static extern RfcResult RfcInstallFunctionU(char[] name, RfcFunctionHandler handler, string documentation);

        [DllImport("librfc32u", EntryPoint = "RfcRaiseU", CharSet = CharSet.Unicode)]
        internal static extern RfcResult RfcRaiseU(nint handle, string exception);

        [DllImport("librfc32u", EntryPoint = "RfcSendDataU", CharSet = CharSet.Unicode)]
        internal static extern RfcResult RfcSendDataU(nint handle, nint parameters, nint tables);

        [DllImport("librfc32u", EntryPoint = "RfcCreateTransIDU", CharSet = CharSet.Unicode)]
        internal static extern RfcResult RfcCreateTransIDU(nint handle, nint transactionId);

        [DllImport("librfc32u", EntryPoint = "RfcIndirectCallExU", CharSet = CharSet.Unicode)]
        internal static extern RfcResult RfcIndirectCallExU(nint handle, string function, nint exporting, nint tables, nint transactionId);

        [DllImport("librfc32u", EntryPoint = "RfcConfirmTransIDU", CharSet = CharSet.Unicode)]
        internal static extern RfcResult RfcConfirmTransIDU(nint handle, nint transactionId);

        [DllImport("librfc32u", EntryPoint = "RfcSetSystemTimeoutU", CharSet = CharSet.Unicode)]
        internal static extern RfcResult RfcSetSystemTimeoutU(int timeout);

        [DllImport("librfc32u", EntryPoint = "ItAppLineU", CharSet = CharSet.Unicode)]
        internal static extern nint ItAppLineU(nint table);

        [DllImport("librfc32u", EntryPoint = "ItCreateU", CharSet = CharSet.Unicode)]
        internal static extern nint ItCreateU(string name, uint lineLength, uint occurs, uint memory);

        [DllImport("librfc32u", EntryPoint = "ItFillU", CharSet = CharSet.Unicode)]
        internal static extern uint ItFillU(nint table);

        [DllImport("librfc32u", EntryPoint = "ItDeleteU", CharSet = CharSet.Unicode)]
        internal static extern uint ItDeleteU(nint table);

        [DllImport("librfc32u", EntryPoint = "ItGetLineU", CharSet = CharSet.Unicode)]
        internal static extern nint ItGetLineU(nint table, uint line);

        [DllImport("librfc32u", EntryPoint = "ItLengU", CharSet = CharSet.Unicode)]
        internal static extern uint ItLengU(nint table);

        [DllImport("librfc32u", EntryPoint = "ItPutLineU", CharSet = CharSet.Unicode)]
        internal static extern int ItPutLineU(nint table, uint line, nint data);

        /// <summary>
        /// Declares no CharSet, but its parameters include no strings, so character marshaling does
        /// not come into play.
        /// </summary>
        [DllImport("librfc32u", EntryPoint = "RfcResizeXStringU")]
        internal static extern RfcResult RfcResizeXStringU(ref RfcNative.RfcLargeBuffer buffer, int size);

        /// <summary>
        /// sapnwrfc entry points, always Unicode. Connection parameters are marshaled as a C array,
        /// with count giving its length.
        /// </summary>
        [DllImport("sapnwrfc", EntryPoint = "RfcOpenConnection", CharSet = CharSet.Unicode)]
        internal static extern nint RfcOpenConnection([MarshalAs(UnmanagedType.LPArray)] RfcNative.RfcConnectionParam[] parameters, uint count, ref RfcNative.ErrorInfo error);

        [DllImport("sapnwrfc", EntryPoint = "RfcRegisterServer", CharSet = CharSet.Unicode)]
        internal static extern nint RfcRegisterServer([MarshalAs(UnmanagedType.LPArray)] RfcNative.RfcConnectionParam[] parameters, uint count, ref RfcNative.ErrorInfo error);

        /// <summary>
        /// argv is a single string passed by reference as a UTF-16 pointer, alongside argc.
        /// </summary>
        [DllImport("sapnwrfc", EntryPoint = "RfcStartServer", CharSet = CharSet.Unicode)]
        internal static extern nint RfcStartServer(int argc, [MarshalAs(UnmanagedType.LPWStr)] ref string argv, [MarshalAs(UnmanagedType.LPArray)] RfcNative.RfcConnectionParam[] parameters, uint count, ref RfcNative.ErrorInfo error);

        [DllImport("sapnwrfc", EntryPoint = "RfcCloseConnection", CharSet = CharSet.Unicode)]
        internal static extern RfcReturnCode RfcCloseConnection(nint connection, ref RfcNative.ErrorInfo error);

        [DllImport("sapnwrfc", EntryPoint = "RfcResetServerContext", CharSet = CharSet.Unicode)]
        internal static extern RfcReturnCode RfcResetServerContext(nint connection, ref RfcNative.ErrorInfo error);

        [DllImport("sapnwrfc", EntryPoint = "RfcGetConnectionAttributes", CharSet = CharSet.Unicode)]
        internal static extern RfcReturnCode RfcGetConnectionAttributes(nint connection, ref RfcNative.RfcAttributesStruct attributes, ref RfcNative.ErrorInfo error);

        [DllImport("sapnwrfc", EntryPoint = "RfcListenAndDispatch", CharSet = CharSet.Unicode)]
        internal static extern RfcReturnCode RfcListenAndDispatch(nint connection, int timeout, ref RfcNative.ErrorInfo error);

        [DllImport("sapnwrfc", EntryPoint = "RfcInvoke", CharSet = CharSet.Unicode)]
        internal static extern RfcReturnCode RfcInvoke(nint connection, nint function, ref RfcNative.ErrorInfo error);

        [DllImport("sapnwrfc", EntryPoint = "RfcGetTransactionID", CharSet = CharSet.Unicode)]
        internal static extern RfcReturnCode RfcGetTransactionID(nint connection, char[] transactionId, ref RfcNative.ErrorInfo error);

        /// <summary>
        /// queueName is marshaled by reference in both directions as a Unicode string.
        /// </summary>
        [DllImport("sapnwrfc", EntryPoint = "RfcCreateTransaction", CharSet = CharSet.Unicode)]
        internal static extern nint RfcCreateTransaction(nint connection, char[] transactionId, ref string queueName, ref RfcNative.ErrorInfo error);

        [DllImport("sapnwrfc", EntryPoint = "RfcInvokeInTransaction", CharSet = CharSet.Unicode)]
        internal static extern RfcReturnCode RfcInvokeInTransaction(nint transaction, nint function, ref RfcNative.ErrorInfo error);

        [DllImport("sapnwrfc", EntryPoint = "RfcSubmitTransaction", CharSet = CharSet.Unicode)]
        internal static extern RfcReturnCode RfcSubmitTransaction(nint transaction, ref RfcNative.ErrorInfo error);

        [DllImport("sapnwrfc", EntryPoint = "RfcConfirmTransaction", CharSet = CharSet.Unicode)]
        internal static extern RfcReturnCode RfcConfirmTransaction(nint transaction, ref RfcNative.ErrorInfo error);

        [DllImport("sapnwrfc", EntryPoint = "RfcDestroyTransaction", CharSet = CharSet.Unicode)]
        internal static extern RfcReturnCode RfcDestroyTransaction(nint transaction, ref RfcNative.ErrorInfo error);

        /// <summary>
        /// The handler is marshaled as a function pointer, so the delegate must stay reachable
        /// while the native side may call it.
        /// </summary>
        [DllImport("sapnwrfc", EntryPoint = "RfcInstallServerFunction", CharSet = CharSet.Unicode)]
        internal static extern RfcReturnCode RfcInstallServerFunction(char[] systemId, nint functionDesc, ServerFunctionHandler handler, ref RfcNative.ErrorInfo error);

        /// <summary>
        /// Installs four transaction callbacks for a system ID. The same delegate lifetime rule
        /// applies to each of them.
        /// </summary>
        [DllImport("sapnwrfc", EntryPoint = "RfcInstallTransactionHandlers", CharSet = CharSet.Unicode)]
        internal static extern RfcReturnCode RfcInstallTransactionHandlers(char[] systemId, TransactionBeginHandler onCheck, TransactionCommitHandler onCommit, TransactionRollbackHandler onRollback, TransactionCreateHandler onConfirm, ref RfcNative.ErrorInfo error);

        [DllImport("sapnwrfc", EntryPoint = "RfcCreateFunction", CharSet = CharSet.Unicode)]
        internal static extern nint RfcCreateFunction(nint functionDesc, ref RfcNative.ErrorInfo error);

        [DllImport("sapnwrfc", EntryPoint = "RfcDestroyFunction", CharSet = CharSet.Unicode)]
        internal static extern RfcReturnCode RfcDestroyFunction(nint function, ref RfcNative.ErrorInfo error);

        [DllImport("sapnwrfc", EntryPoint = "RfcCreateStructure", CharSet = CharSet.Unicode)]
        internal static extern nint RfcCreateStructure(nint typeDesc, ref RfcNative.ErrorInfo error);

        [DllImport("sapnwrfc", EntryPoint = "RfcCloneStructure", CharSet = CharSet.Unicode)]
        internal static extern nint RfcCloneStructure(nint structure, ref RfcNative.ErrorInfo error);

        [DllImport("sapnwrfc", EntryPoint = "RfcDestroyStructure", CharSet = CharSet.Unicode)]
        internal static extern RfcReturnCode RfcDestroyStructure(nint structure, ref RfcNative.ErrorInfo error);

        [DllImport("sapnwrfc", EntryPoint = "RfcCreateTable", CharSet = CharSet.Unicode)]
        internal static extern nint RfcCreateTable(nint typeDesc, ref RfcNative.ErrorInfo error);

        [DllImport("sapnwrfc", EntryPoint = "RfcCloneTable", CharSet = CharSet.Unicode)]
        internal static extern nint RfcCloneTable(nint table, ref RfcNative.ErrorInfo error);

        [DllImport("sapnwrfc", EntryPoint = "RfcDestroyTable", CharSet = CharSet.Unicode)]
        internal static extern RfcReturnCode RfcDestroyTable(nint table, ref RfcNative.ErrorInfo error);

        [DllImport("sapnwrfc", EntryPoint = "RfcGetCurrentRow", CharSet = CharSet.Unicode)]
        internal static extern nint RfcGetCurrentRow(nint table, ref RfcNative.ErrorInfo error);

        [DllImport("sapnwrfc", EntryPoint = "RfcAppendNewRow", CharSet = CharSet.Unicode)]
        internal static extern nint RfcAppendNewRow(nint table, ref RfcNative.ErrorInfo error);

        [DllImport("sapnwrfc", EntryPoint = "RfcInsertNewRow", CharSet = CharSet.Unicode)]
        internal static extern nint RfcInsertNewRow(nint table, ref RfcNative.ErrorInfo error);

        [DllImport("sapnwrfc", EntryPoint = "RfcAppendRow", CharSet = CharSet.Unicode)]
        internal static extern RfcReturnCode RfcAppendRow(nint table, nint structure, ref RfcNative.ErrorInfo error);

        [DllImport("sapnwrfc", EntryPoint = "RfcInsertRow", CharSet = CharSet.Unicode)]
        internal static extern RfcReturnCode RfcInsertRow(nint table, nint structure, ref RfcNative.ErrorInfo error);

        [DllImport("sapnwrfc", EntryPoint = "RfcDeleteAllRows", CharSet = CharSet.Unicode)]
        internal static extern RfcReturnCode RfcDeleteAllRows(nint table, ref RfcNative.ErrorInfo error);

        [DllImport("sapnwrfc", EntryPoint = "RfcMoveToFirstRow", CharSet = CharSet.Unicode)]
        internal static extern RfcReturnCode RfcMoveToFirstRow(nint table, ref RfcNative.ErrorInfo error);

        [DllImport("sapnwrfc", EntryPoint = "RfcMoveToNextRow", CharSet = CharSet.Unicode)]
        internal static extern RfcReturnCode RfcMoveToNextRow(nint table, ref RfcNative.ErrorInfo error);

        [DllImport("sapnwrfc", EntryPoint = "RfcGetRowCount", CharSet = CharSet.Unicode)]
        internal static extern RfcReturnCode RfcGetRowCount(nint table, ref uint rowCount, ref RfcNative.ErrorInfo error);

        [DllImport("sapnwrfc", EntryPoint = "RfcGetChars", CharSet = CharSet.Unicode)]
        internal static extern RfcReturnCode RfcGetChars(nint container, string name, char[] buffer, uint length, ref RfcNative.ErrorInfo error);

        [DllImport("sapnwrfc", EntryPoint = "RfcGetNum", CharSet = CharSet.Unicode)]
        internal static extern RfcReturnCode RfcGetNum(nint container, string name, char[] buffer, uint length, ref RfcNative.ErrorInfo error);

        [DllImport("sapnwrfc", EntryPoint = "RfcGetDate", CharSet = CharSet.Unicode)]
        internal static extern RfcReturnCode RfcGetDate(nint container, string name, string value, ref RfcNative.ErrorInfo error);

        [DllImport("sapnwrfc", EntryPoint = "RfcGetTime", CharSet = CharSet.Unicode)]
        internal static extern RfcReturnCode RfcGetTime(nint container, string name, string value, ref RfcNative.ErrorInfo error);

        [DllImport("sapnwrfc", EntryPoint = "RfcGetString", CharSet = CharSet.Unicode)]
        internal static extern RfcReturnCode RfcGetString(nint container, string name, char[] buffer, uint bufferLength, ref uint stringLength, ref RfcNative.ErrorInfo error);

        [DllImport("sapnwrfc", EntryPoint = "RfcGetBytes", CharSet = CharSet.Unicode)]
        internal static extern RfcReturnCode RfcGetBytes(nint container, string name, byte[] buffer, uint length, ref RfcNative.ErrorInfo error);

        [DllImport("sapnwrfc", EntryPoint = "RfcGetXString", CharSet = CharSet.Unicode)]
        internal static extern RfcReturnCode RfcGetXString(nint container, string name, byte[] buffer, uint bufferLength, ref uint length, ref RfcNative.ErrorInfo error);

        [DllImport("sapnwrfc", EntryPoint = "RfcGetInt", CharSet = CharSet.Unicode)]
        internal static extern RfcReturnCode RfcGetInt(nint container, string name, ref int value, ref RfcNative.ErrorInfo error);

        [DllImport("sapnwrfc", EntryPoint = "RfcGetInt1", CharSet = CharSet.Unicode)]
        internal static extern RfcReturnCode RfcGetInt1(nint container, string name, ref byte value, ref RfcNative.ErrorInfo error);

        [DllImport("sapnwrfc", EntryPoint = "RfcGetInt2", CharSet = CharSet.Unicode)]
        internal static extern RfcReturnCode RfcGetInt2(nint container, string name, ref short value, ref RfcNative.ErrorInfo error);

        [DllImport("sapnwrfc", EntryPoint = "RfcGetFloat", CharSet = CharSet.Unicode)]
        internal static extern RfcReturnCode RfcGetFloat(nint container, string name, ref double value, ref RfcNative.ErrorInfo error);

        [DllImport("sapnwrfc", EntryPoint = "RfcGetDecF16", CharSet = CharSet.Unicode)]
        internal static extern RfcReturnCode RfcGetDecF16(nint container, string name, byte[] value, ref RfcNative.ErrorInfo error);

        [DllImport("sapnwrfc", EntryPoint = "RfcGetDecF34", CharSet = CharSet.Unicode)]
        internal static extern RfcReturnCode RfcGetDecF34(nint container, string name, byte[] value, ref RfcNative.ErrorInfo error);

        [DllImport("sapnwrfc", EntryPoint = "RfcGetStructure", CharSet = CharSet.Unicode)]
        internal static extern RfcReturnCode RfcGetStructure(nint container, string name, ref nint structure, ref RfcNative.ErrorInfo error);

        [DllImport("sapnwrfc", EntryPoint = "RfcGetTable", CharSet = CharSet.Unicode)]
        internal static extern RfcReturnCode RfcGetTable(nint container, string name, ref nint table, ref RfcNative.ErrorInfo error);

        [DllImport("sapnwrfc", EntryPoint = "RfcGetStringLength", CharSet = CharSet.Unicode)]
        internal static extern RfcReturnCode RfcGetStringLength(nint container, string name, ref uint length, ref RfcNative.ErrorInfo error);

        [DllImport("sapnwrfc", EntryPoint = "RfcSetChars", CharSet = CharSet.Unicode)]
        internal static extern RfcReturnCode RfcSetChars(nint container, string name, char[] value, uint length, ref RfcNative.ErrorInfo error);

        [DllImport("sapnwrfc", EntryPoint = "RfcSetNum", CharSet = CharSet.Unicode)]
        internal static extern RfcReturnCode RfcSetNum(nint container, string name, char[] value, uint length, ref RfcNative.ErrorInfo error);

        [DllImport("sapnwrfc", EntryPoint = "RfcSetString", CharSet = CharSet.Unicode)]
        internal static extern RfcReturnCode RfcSetString(nint container, string name, string value, uint length, ref RfcNative.ErrorInfo error);

        [DllImport("sapnwrfc", EntryPoint = "RfcSetDate", CharSet = CharSet.Unicode)]
        internal static extern RfcReturnCode RfcSetDate(nint container, string name, string value, ref RfcNative.ErrorInfo error);

        [DllImport("sapnwrfc", EntryPoint = "RfcSetTime", CharSet = CharSet.Unicode)]
        internal static extern RfcReturnCode RfcSetTime(nint container, string name, string value, ref RfcNative.ErrorInfo error);

        [DllImport("sapnwrfc", EntryPoint = "RfcSetBytes", CharSet = CharSet.Unicode)]
        internal static extern RfcReturnCode RfcSetBytes(nint container, string name, byte[] value, uint length, ref RfcNative.ErrorInfo error);

        [DllImport("sapnwrfc", EntryPoint = "RfcSetXString", CharSet = CharSet.Unicode)]
        internal static extern RfcReturnCode RfcSetXString(nint container, string name, byte[] value, uint length, ref RfcNative.ErrorInfo error);

        [DllImport("sapnwrfc", EntryPoint = "RfcSetInt", CharSet = CharSet.Unicode)]
        internal static extern RfcReturnCode RfcSetInt(nint container, string name, int value, ref RfcNative.ErrorInfo error);

        [DllImport("sapnwrfc", EntryPoint = "RfcSetInt1", CharSet = CharSet.Unicode)]
        internal static extern RfcReturnCode RfcSetInt1(nint container, string name, byte value, ref RfcNative.ErrorInfo error);

        [DllImport("sapnwrfc", EntryPoint = "RfcSetInt2", CharSet = CharSet.Unicode)]
        internal static extern RfcReturnCode RfcSetInt2(nint container, string name, short value, ref RfcNative.ErrorInfo error);

        [DllImport("sapnwrfc", EntryPoint = "RfcSetFloat", CharSet = CharSet.Unicode)]
        internal static extern RfcReturnCode RfcSetFloat(nint container, string name, double value, ref RfcNative.ErrorInfo error);

        [DllImport("sapnwrfc", EntryPoint = "RfcSetDecF16", CharSet = CharSet.Unicode)]
        internal static extern RfcReturnCode RfcSetDecF16(nint container, string name, byte[] value, ref RfcNative.ErrorInfo error);

        [DllImport("sapnwrfc", EntryPoint = "RfcSetDecF34", CharSet = CharSet.Unicode)]
        internal static extern RfcReturnCode RfcSetDecF34(nint container, string name, byte[] value, ref RfcNative.ErrorInfo error);

        [DllImport("sapnwrfc", EntryPoint = "RfcSetStructure", CharSet = CharSet.Unicode)]
        internal static extern RfcReturnCode RfcSetStructure(nint container, string name, nint structure, ref RfcNative.ErrorInfo error);

        [DllImport("sapnwrfc", EntryPoint = "RfcSetTable", CharSet = CharSet.Unicode)]
        internal static extern RfcReturnCode RfcSetTable(nint container, string name, nint table, ref RfcNative.ErrorInfo error);

        [DllImport("sapnwrfc", EntryPoint = "RfcGetFunctionDesc", CharSet = CharSet.Unicode)]
        internal static extern nint RfcGetFunctionDesc(nint connection, string functionName, ref RfcNative.ErrorInfo error);

        [DllImport("sapnwrfc", EntryPoint = "RfcGetFunctionName", CharSet = CharSet.Unicode)]
        internal static extern RfcReturnCode RfcGetFunctionName(nint functionDesc, char[] name, ref RfcNative.ErrorInfo error);

        [DllImport("sapnwrfc", EntryPoint = "RfcGetFieldCount", CharSet = CharSet.Unicode)]
        internal static extern RfcReturnCode RfcGetFieldCount(nint typeDesc, ref uint count, ref RfcNative.ErrorInfo error);

        [DllImport("sapnwrfc", EntryPoint = "RfcGetFieldDescByIndex", CharSet = CharSet.Unicode)]
        internal static extern RfcReturnCode RfcGetFieldDescByIndex(nint typeDesc, uint index, ref RfcNative.RfcFieldInfo field, ref RfcNative.ErrorInfo error);

        [DllImport("sapnwrfc", EntryPoint = "RfcGetFieldDescByName", CharSet = CharSet.Unicode)]
        internal static extern RfcReturnCode RfcGetFieldDescByName(nint typeDesc, string name, ref RfcNative.RfcFieldInfo field, ref RfcNative.ErrorInfo error);

        [DllImport("sapnwrfc", EntryPoint = "RfcGetTypeDesc", CharSet = CharSet.Unicode)]
        internal static extern nint RfcGetTypeDesc(nint connection, string typeName, ref RfcNative.ErrorInfo error);

        [DllImport("sapnwrfc", EntryPoint = "RfcDescribeType", CharSet = CharSet.Unicode)]
        internal static extern nint RfcDescribeType(nint container, ref RfcNative.ErrorInfo error);

        [DllImport("sapnwrfc", EntryPoint = "RfcDescribeFunction", CharSet = CharSet.Unicode)]
        internal static extern nint RfcDescribeFunction(nint function, ref RfcNative.ErrorInfo error);

        [DllImport("sapnwrfc", EntryPoint = "RfcGetTypeLength", CharSet = CharSet.Unicode)]
        internal static extern RfcReturnCode RfcGetTypeLength(nint typeDesc, ref uint byteLength, ref uint unicodeByteLength, ref RfcNative.ErrorInfo error);

        [DllImport("sapnwrfc", EntryPoint = "RfcGetTypeName", CharSet = CharSet.Unicode)]
        internal static extern RfcReturnCode RfcGetTypeName(nint typeDesc, string typeName, ref RfcNative.ErrorInfo error);

        [DllImport("sapnwrfc", EntryPoint = "RfcCreateFunctionDesc", CharSet = CharSet.Unicode)]
        internal static extern nint RfcCreateFunctionDesc(string name, ref RfcNative.ErrorInfo error);

        [DllImport("sapnwrfc", EntryPoint = "RfcGetParameterCount", CharSet = CharSet.Unicode)]
        internal static extern RfcReturnCode RfcGetParameterCount(nint functionDesc, ref uint count, ref RfcNative.ErrorInfo error);

        [DllImport("sapnwrfc", EntryPoint = "RfcGetParameterDescByIndex", CharSet = CharSet.Unicode)]
        internal static extern RfcReturnCode RfcGetParameterDescByIndex(nint functionDesc, uint index, ref RfcNative.RfcFieldDesc parameter, ref RfcNative.ErrorInfo error);

        [DllImport("sapnwrfc", EntryPoint = "RfcGetParameterDescByName", CharSet = CharSet.Unicode)]
        internal static extern RfcReturnCode RfcGetParameterDescByName(nint functionDesc, string name, ref RfcNative.RfcFieldDesc parameter, ref RfcNative.ErrorInfo error);

        [DllImport("sapnwrfc", EntryPoint = "RfcDestroyFunctionDesc", CharSet = CharSet.Unicode)]
        internal static extern RfcReturnCode RfcDestroyFunctionDesc(nint functionDesc, ref RfcNative.ErrorInfo error);

        /// <summary>
        /// Delegate types for the sapnwrfc entry points. Each one mirrors its extern's signature so
        /// the bound field can be invoked in its place.
        /// </summary>
        public delegate nint RfcOpenHandle(nint connection, string typeName, ref RfcNative.ErrorInfo error);

        public delegate RfcReturnCode RfcGetParameterDescHandler(nint functionDesc, string name, ref RfcNative.RfcFieldDesc parameter, ref RfcNative.ErrorInfo error);

        public delegate nint RfcCreateStructureHandle(nint container, ref RfcNative.ErrorInfo error);

        public delegate RfcReturnCode RfcGetParameterDescByIndexHandler(nint functionDesc, uint index, ref RfcNative.RfcFieldDesc parameter, ref RfcNative.ErrorInfo error);

        public delegate RfcReturnCode RfcDestroyFunctionHandler(nint functionDesc, ref RfcNative.ErrorInfo error);

        public delegate nint RfcCreateFunctionDescHandler(string name, ref RfcNative.ErrorInfo error);

        public delegate RfcReturnCode RfcGetFieldCountHandler(nint functionDesc, ref uint count, ref RfcNative.ErrorInfo error);

        public delegate RfcReturnCode RfcGetTypeNameHandler(nint typeDesc, string typeName, ref RfcNative.ErrorInfo error);

        public delegate nint RfcDescribeFunctionHandler(nint function, ref RfcNative.ErrorInfo error);

        public delegate RfcReturnCode RfcGetTypeLengthHandler(nint typeDesc, ref uint byteLength, ref uint unicodeByteLength, ref RfcNative.ErrorInfo error);

        /// <summary>
        /// Private delegate types for the librfc32 pair. A single type serves both the ANSI and
        /// Unicode fields, because the twin externs share a signature.
        /// </summary>
        private delegate void TransactionControlInstaller(TransactionControlDelegate onCheck, TransactionCreateDelegate onCommit, TransactionResultHandler onRollback, TransactionControlHandler onConfirm);

        private delegate RfcResult RfcConfirmTransIdDelegate(nint handle, nint transactionId);

        private delegate RfcResult RfcInstallFunctionDelegate(char[] name, RfcFunctionHandler handler, string documentation);

        private delegate uint ItFillDelegate(nint table);

        private delegate nint ItGetLineDelegate(nint table, uint line);

        private delegate nint ItAppLineDelegate(nint table);

        private delegate uint ItLengthRowDelegate(nint table);

        private delegate RfcResult RfcGetDataDelegate(nint handle, nint parameters, nint tables);

        private delegate RfcResult RfcRaiseDelegate(nint handle, string exception);

        private delegate nint ItCreateDelegate(string name, uint lineLength, uint occurs, uint memory);

        private delegate RfcResult RfcIndirectCallDelegate(nint handle, string function, nint exporting, nint tables, nint transactionId);

        private delegate int ItPutLineDelegate(nint table, uint line, nint data);

        private delegate RfcResult RfcResizeStringDelegate(ref RfcNative.RfcLargeBuffer buffer, int size);

        private delegate uint ItDeleteDelegate(nint table);

        private delegate int RfcConvertCharToBcdDelegate(byte[] source, int sourceLength, int decimals, byte[] target, int targetLength);

        /// <summary>
        /// Callback types handed to native code through RfcInstallTransactionControl2. Each
        /// receives a handle and a pointer to the transaction ID.
        /// </summary>
        public delegate int TransactionControlDelegate(nint handle, nint transactionId);

        public delegate int TransactionCreateDelegate(nint handle, nint transactionId);

        private delegate RfcResult RfcGetCallInfoDelegate(nint handle, nint callInfo);

        private delegate RfcResult RfcDispatchDelegate(nint handle);

        private delegate int ItAppendRowDelegate(nint table, nint data, uint length);

        private delegate int ItUpdateRowDelegate(nint table, uint line, nint data, uint length);

        private delegate int ItDeleteRowDelegate(nint table, uint line);

        private delegate RfcResult RfcSendDataDelegate(nint handle, nint parameters, nint tables);

        private delegate RfcResult RfcGetTicketResolver(nint handle, nint transactionId);

        private delegate int RfcConvertBcdToCharDelegate(byte[] source, int sourceLength, ref int decimals, byte[] target, int targetLength);

        private delegate uint ItLengDelegate(nint table);

        /// <summary>
        /// Also receives an int result from the native side along with the handle and ID pointer.
        /// </summary>
        public delegate void TransactionResultHandler(nint handle, nint transactionId, int result);

        public delegate nint RfcCreateTransactionDelegate(nint connection, char[] transactionId, ref string queueName, ref RfcNative.ErrorInfo error);

        public delegate RfcReturnCode RfcResetServerContextDelegate(nint connection, ref RfcNative.ErrorInfo error);

        /// <summary>
        /// Callback types for the sapnwrfc transaction handlers. Each returns an RfcReturnCode to
        /// the library.
        /// </summary>
        public delegate RfcReturnCode TransactionBeginHandler(nint handle, nint transactionId);

        public delegate RfcReturnCode TransactionRollbackHandler(nint handle, nint transactionId);

        public delegate RfcReturnCode RfcConfirmTransactionDelegate(nint transaction, ref RfcNative.ErrorInfo error);

        public delegate void TransactionControlHandler(nint handle, nint transactionId);

        public delegate RfcReturnCode RfcCloseConnectionDelegate(nint connection, ref RfcNative.ErrorInfo error);

        public delegate RfcReturnCode RfcGetConnectionAttributesDelegate(nint connection, ref RfcNative.RfcAttributesStruct attributes, ref RfcNative.ErrorInfo error);

        public delegate RfcReturnCode RfcDestroyTransactionDelegate(nint transaction, ref RfcNative.ErrorInfo error);

        public delegate RfcReturnCode RfcGetTransactionIdDelegate(nint connection, char[] transactionId, ref RfcNative.ErrorInfo error);

        /// <summary>
        /// Signature that RfcInstallServerFunction expects for a server-side function: the
        /// connection, the function handle and an error struct to fill.
        /// </summary>
        public delegate RfcReturnCode ServerFunctionHandler(nint connection, nint function, ref RfcNative.ErrorInfo error);

        public delegate RfcReturnCode RfcInstallServerFunctionDelegate(char[] systemId, nint functionDesc, ServerFunctionHandler handler, ref RfcNative.ErrorInfo error);

        public delegate RfcReturnCode TransactionCommitHandler(nint handle, nint transactionId);

        public delegate RfcReturnCode RfcInvokeInTransactionDelegate(nint transaction, nint function, ref RfcNative.ErrorInfo error);

        public delegate RfcReturnCode RfcInstallTransactionHandlersDelegate(char[] systemId, TransactionBeginHandler onCheck, TransactionCommitHandler onCommit, TransactionRollbackHandler onRollback, TransactionCreateHandler onConfirm, ref RfcNative.ErrorInfo error);

        public delegate nint RfcCreateFunctionDelegate(nint functionDesc, ref RfcNative.ErrorInfo error);

        public delegate nint RfcRegisterServerDelegate([MarshalAs(UnmanagedType.LPArray)] RfcNative.RfcConnectionParam[] parameters, uint count, ref RfcNative.ErrorInfo error);

        public delegate nint RfcStartServerDelegate(int argc, [MarshalAs(UnmanagedType.LPWStr)] ref string argv, [MarshalAs(UnmanagedType.LPArray)] RfcNative.RfcConnectionParam[] parameters, uint count, ref RfcNative.ErrorInfo error);

        public delegate nint RfcOpenConnectionDelegate([MarshalAs(UnmanagedType.LPArray)] RfcNative.RfcConnectionParam[] parameters, uint count, ref RfcNative.ErrorInfo error);

        /// <summary>
        /// Callback type that RfcInstallFunction registers. It receives the call handle and returns
        /// an RfcResult.
        /// </summary>
        public delegate RfcResult RfcFunctionHandler(nint handle);

        public delegate RfcResult RfcSetSystemTimeoutDelegate(int timeout);

        public delegate RfcReturnCode RfcListenAndDispatchDelegate(nint connection, int timeout, ref RfcNative.ErrorInfo error);

        public delegate RfcReturnCode RfcInvokeDelegate(nint connection, nint function, ref RfcNative.ErrorInfo error);

        public delegate RfcReturnCode RfcSubmitTransactionDelegate(nint transaction, ref RfcNative.ErrorInfo error);

        public delegate RfcReturnCode TransactionCreateHandler(nint handle, nint transactionId);

        public delegate RfcReturnCode RfcDestroyFunctionDelegate(nint function, ref RfcNative.ErrorInfo error);

        public delegate RfcReturnCode RfcMoveToFirstRowDelegate(nint table, ref RfcNative.ErrorInfo error);

        public delegate nint RfcAppendNewRowDelegate(nint table, ref RfcNative.ErrorInfo error);

        public delegate RfcReturnCode RfcGetDateDelegate(nint container, string name, string value, ref RfcNative.ErrorInfo error);

        /// <summary>
        /// [Out] on buffer tells the marshaler to copy the native contents back into the caller's
        /// char array after the call.
        /// </summary>
        public delegate RfcReturnCode RfcGetStringDelegate(nint container, string name, [Out] char[] buffer, uint bufferLength, ref uint stringLength, ref RfcNative.ErrorInfo error);

        public delegate RfcReturnCode RfcGetCharsDelegate(nint container, string name, char[] buffer, uint length, ref RfcNative.ErrorInfo error);

        public delegate nint RfcCreateStructureDelegate(nint typeDesc, ref RfcNative.ErrorInfo error);

        public delegate nint RfcGetCurrentRowDelegate(nint table, ref RfcNative.ErrorInfo error);

        public delegate nint RfcInsertNewRowDelegate(nint table, ref RfcNative.ErrorInfo error);

        public delegate RfcReturnCode RfcGetNumDelegate(nint container, string name, char[] buffer, uint length, ref RfcNative.ErrorInfo error);

        public delegate RfcReturnCode RfcDeleteAllRowsDelegate(nint table, ref RfcNative.ErrorInfo error);

        public delegate RfcReturnCode RfcGetXStringDelegate(nint container, string name, byte[] buffer, uint bufferLength, ref uint length, ref RfcNative.ErrorInfo error);

        public delegate RfcReturnCode RfcGetIntDelegate(nint container, string name, ref int value, ref RfcNative.ErrorInfo error);

        public delegate RfcReturnCode RfcGetTimeDelegate(nint container, string name, string value, ref RfcNative.ErrorInfo error);

        public delegate RfcReturnCode RfcMoveToNextRowDelegate(nint table, ref RfcNative.ErrorInfo error);

        public delegate RfcReturnCode RfcGetInt1Delegate(nint container, string name, ref byte value, ref RfcNative.ErrorInfo error);

        public delegate RfcReturnCode RfcGetInt2Delegate(nint container, string name, ref short value, ref RfcNative.ErrorInfo error);

        public delegate nint RfcCloneTableDelegate(nint table, ref RfcNative.ErrorInfo error);

        public delegate RfcReturnCode RfcDestroyTableDelegate(nint table, ref RfcNative.ErrorInfo error);

        public delegate nint RfcCreateTableDelegate(nint typeDesc, ref RfcNative.ErrorInfo error);

        public delegate nint RfcCloneStructureDelegate(nint structure, ref RfcNative.ErrorInfo error);

        public delegate RfcReturnCode RfcDestroyStructureDelegate(nint structure, ref RfcNative.ErrorInfo error);

        public delegate RfcReturnCode RfcAppendRowDelegate(nint table, nint structure, ref RfcNative.ErrorInfo error);

        public delegate RfcReturnCode RfcInsertRowDelegate(nint table, nint structure, ref RfcNative.ErrorInfo error);

        public delegate RfcReturnCode RfcGetRowCountDelegate(nint table, ref uint rowCount, ref RfcNative.ErrorInfo error);

        public delegate RfcReturnCode RfcGetBytesDelegate(nint container, string name, byte[] buffer, uint length, ref RfcNative.ErrorInfo error);

        public delegate RfcReturnCode RfcGetFloatDelegate(nint container, string name, ref double value, ref RfcNative.ErrorInfo error);

        public delegate RfcReturnCode RfcSetIntDelegate(nint container, string name, int value, ref RfcNative.ErrorInfo error);

        public delegate RfcReturnCode RfcSetStringDelegate(nint container, string name, string value, uint length, ref RfcNative.ErrorInfo error);

        public delegate RfcReturnCode RfcSetDecF34Delegate(nint container, string name, byte[] value, ref RfcNative.ErrorInfo error);

        public delegate RfcReturnCode RfcSetTableDelegate(nint container, string name, nint table, ref RfcNative.ErrorInfo error);

        public delegate RfcReturnCode RfcSetFloatDelegate(nint container, string name, double value, ref RfcNative.ErrorInfo error);

        public delegate RfcReturnCode RfcGetDecF16Delegate(nint container, string name, byte[] value, ref RfcNative.ErrorInfo error);

        public delegate RfcReturnCode RfcSetNumDelegate(nint container, string name, char[] value, uint length, ref RfcNative.ErrorInfo error);

        public delegate RfcReturnCode RfcSetDateDelegate(nint container, string name, string value, ref RfcNative.ErrorInfo error);

        public delegate RfcReturnCode RfcSetDecF16Delegate(nint container, string name, byte[] value, ref RfcNative.ErrorInfo error);

        public delegate RfcReturnCode RfcSetXStringDelegate(nint container, string name, byte[] value, uint length, ref RfcNative.ErrorInfo error);

        public delegate RfcReturnCode RfcGetFunctionNameDelegate(nint functionDesc, char[] name, ref RfcNative.ErrorInfo error);

        public delegate RfcReturnCode RfcGetFieldCountDelegate(nint typeDesc, ref uint count, ref RfcNative.ErrorInfo error);

        public delegate RfcReturnCode RfcSetStructureDelegate(nint container, string name, nint structure, ref RfcNative.ErrorInfo error);

        public delegate RfcReturnCode RfcSetInt1Delegate(nint container, string name, byte value, ref RfcNative.ErrorInfo error);

        public delegate RfcReturnCode RfcGetFieldDescByIndexDelegate(nint typeDesc, uint index, ref RfcNative.RfcFieldInfo field, ref RfcNative.ErrorInfo error);

        public delegate RfcReturnCode RfcGetFieldDescByNameDelegate(nint typeDesc, string name, ref RfcNative.RfcFieldInfo field, ref RfcNative.ErrorInfo error);

        public delegate RfcReturnCode RfcGetStringLengthDelegate(nint container, string name, ref uint length, ref RfcNative.ErrorInfo error);

        public delegate RfcReturnCode RfcSetCharsDelegate(nint container, string name, char[] value, uint length, ref RfcNative.ErrorInfo error);

        public delegate RfcReturnCode RfcGetTableDelegate(nint container, string name, ref nint table, ref RfcNative.ErrorInfo error);

        public delegate RfcReturnCode RfcGetDecF34Delegate(nint container, string name, byte[] value, ref RfcNative.ErrorInfo error);

        public delegate RfcReturnCode RfcGetStructureDelegate(nint container, string name, ref nint structure, ref RfcNative.ErrorInfo error);

        public delegate RfcReturnCode RfcSetTimeDelegate(nint container, string name, string value, ref RfcNative.ErrorInfo error);

        public delegate RfcReturnCode RfcSetBytesDelegate(nint container, string name, byte[] value, uint length, ref RfcNative.ErrorInfo error);

        public delegate RfcReturnCode RfcSetInt2Delegate(nint container, string name, short value, ref RfcNative.ErrorInfo error);

        public delegate nint RfcGetFunctionDescDelegate(nint connection, string functionName, ref RfcNative.ErrorInfo error);

        /// <summary>
        /// Remaining private delegate types for the librfc32 pair. RfcInvokeWithIdDelegate is the
        /// type held by isValidHandle.
        /// </summary>
        private delegate void RfcCloseDelegate(nint handle);

        private delegate int RfcLastErrorDelegate(nint errorInfo);

        private delegate RfcResult RfcInvokeWithIdDelegate(nint handle, nint header);

        private delegate void RfcAbortDelegate(nint handle, string message);

        private delegate RfcResult RfcCallReceiveDelegate(nint handle, string function, nint exporting, nint importing, nint tables, ref nint exception);

        private delegate RfcResult RfcGetTicketDelegate(nint handle, StringBuilder ticket);

        private delegate int RfcGetAttributesDelegate(nint handle, nint attributes);

        private delegate nint RfcAcceptDelegate(string commandLine);

        private delegate RfcResult RfcListenDelegate(nint handle);

        /// <summary>
        /// Returns the native connection handle. errorInfo points to the serialized header that
        /// OpenEx copies back afterwards.
        /// </summary>
        private delegate nint RfcOpenDelegate(string connectString, nint errorInfo);
    }
}
