namespace ZenraRa {
    public class OdbcAdapter {
        public OdbcAdapter() {
        }
    }
}

namespace DataProviderSettings {
    using System.Diagnostics;
    using System.Runtime.InteropServices;
    using System.Text;
    using ZenraRa;

    using ODBC32_SQLWCHAR = System.Char;
    using ODBC32_SQLWCHAR_PTR = System.IntPtr;
    using ODBC32_SQLCHAR_PTR = System.IntPtr;
    using ODBC32_SQLPOINTER = System.IntPtr;
    using ODBC32_SQLWCHAR_CPTR = System.String;
    using ODBC32_SQLSMALLINT = System.Int16;
    using ODBC32_SQLINTEGER = System.Int32;

    internal sealed class ParameterBinding {
        private int position;
        private AttributeKind parameterType;
        private object value;

        public ParameterBinding(int pos, AttributeKind type, object destination) {
            this.position = pos;
            this.parameterType = type;
            this.value = destination;
        }

        public int Position { get { return this.position; } }
        public AttributeKind ParameterType { get { return this.parameterType; } }
        public object Value { get { return this.value; } }
    }

    /// <summary>
    /// Base class of the ODBC handles.
    /// It holds the diagnostic records of the handle and answers the diagnostic calls.
    /// </summary>
    internal abstract class OdbcHandle {
        public static readonly int LogNone = 0;
        public static readonly int LogCritical = 1;
        public static readonly int LogWarning = 2;
        public static readonly int LogDetail = 3;
        public static readonly int LogApiCall = 9999;
        public static readonly int LogMinimal = 1;
        public static readonly int LogVerbose = 2;
        public static readonly int LogDebug = 3;
        public static readonly int LogError = 4;
        public static readonly int LogDataDump = 5;

        private System.IntPtr gcHandle = System.IntPtr.Zero;

        /// <summary>
        /// The list that holds the diagnostic records.
        /// </summary>
        private System.Collections.Generic.List<DiagnosticRecord> errors;

        /// <summary>
        /// The flag that suppresses the logging of return codes.
        /// </summary>
        protected bool diagnosticsSuppressed;

        /// <summary>
        /// The log messages kept until they can be written by another handle.
        /// </summary>
        protected System.Collections.ArrayList deferredMessages;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public OdbcHandle() {
            // create the GC handle to protect the instance.
            this.gcHandle = System.Runtime.InteropServices.GCHandle.ToIntPtr(
                System.Runtime.InteropServices.GCHandle.Alloc(this));

            this.errors = new System.Collections.Generic.List<DiagnosticRecord>();
            this.diagnosticsSuppressed = false;
        }

        public nint GcHandle { get { return this.gcHandle; } }

        /// <summary>
        /// Get the first diagnostic record of the handle and remove it.
        /// </summary>
        /// <param name="sqlState">The five characters standard code.( 5 + 1)</param>
        /// <param name="nativeError">Native error code.</param>
        /// <param name="messageText">Error message</param>
        /// <param name="bufferLength">messageText buffer length.</param>
        /// <param name="textLength">number of message size.</param>
        /// <param name="encodingType">The encoding of the strings.</param>
        /// <returns>Return status code.</returns>
        public int PopFirstError(ODBC32_SQLPOINTER sqlState, ODBC32_SQLPOINTER nativeError, ODBC32_SQLPOINTER messageText, System.Int16 bufferLength, ODBC32_SQLPOINTER textLength, System.Int32 encodingType) {
            // Serves the older single-record error call: it returns the oldest record and then
            // removes it, so repeated calls drain the queue. 100 is SQL_NO_DATA.
            this.LogDiagnostic(OdbcHandle.LogApiCall, "SQLError", "sqlstate: {0}, nativeError: {1}, messageText: {2}, bufferLength: {3}, textLength: {4}", sqlState, nativeError, messageText, bufferLength, textLength);
            if (this.errors.Count > 0) {
                int result = this.GetDiagnosticRecord(1, sqlState, nativeError, messageText, bufferLength, textLength, encodingType);
                this.errors.RemoveAt(0);
                return result;
            } else {
                this.LogDiagnostic(OdbcHandle.LogError, null, "SQL_NO_DATA");
                return 100;
            }
        }

        /// <summary>
        /// Get the diag field within the handle.
        /// </summary>
        /// <param name="recNumber">
        /// Indicates the status record from which the application seeks information.
        /// </param>
        /// <param name="diagIdentifier">
        /// Indicates the field of the diagnostic data structure to be returned
        /// in the memory address specified by the diagInfo argument.
        /// </param>
        /// <param name="diagInfo">
        /// Pointer to a buffer in which to return the diagnostic information.
        /// </param>
        /// <param name="bufferLength">Buffer length</param>
        /// <param name="stringLength">stringLength</param>
        /// <param name="encodingType">The encoding of the strings.</param>
        public int GetDiagnosticField(ODBC32_SQLSMALLINT recNumber, ODBC32_SQLSMALLINT diagIdentifier, ODBC32_SQLPOINTER diagInfo, ODBC32_SQLSMALLINT bufferLength, ODBC32_SQLPOINTER stringLength, ODBC32_SQLINTEGER encodingType) {
            this.LogDiagnostic(OdbcHandle.LogApiCall, "SQLGetDiagField", "recNumber: {0}, diagIdentifier: {1}, diagInfo: {2}, bufferLength: {3}, stringLength: {4}", recNumber, diagIdentifier, diagInfo, bufferLength, stringLength);

            // The placeholder record is only read by the header-field cases, which never use its
            // contents.
            DiagnosticRecord cur = new DiagnosticRecord(0, "", "");
            // Header fields need no record
            bool isDreamInfo = false;
            switch (diagIdentifier) {
            case -1249: // SQL_DIAG_CURSOR_ROW_COUNT
            case 2:     // SQL_DIAG_NUMBER
            case 3:     // SQL_DIAG_ROW_COUNT
            case 7:     // SQL_DIAG_DYNAMIC_FUNCTION
            case 12:    // SQL_DIAG_DYNAMIC_FUNCTION_CODE
                isDreamInfo = true;
                break;
            }

            if (!isDreamInfo) {
                // check range
                if ((recNumber > 0) && (recNumber <= this.errors.Count)) {
                    cur = this.errors[recNumber - 1];
                } else {
                    this.LogDiagnostic(OdbcHandle.LogError, null, "SQL_NO_DATA");
                    return 100;
                }
            }

            this.LogDiagnostic(OdbcHandle.LogDataDump, null, "recNumber : {0} diagIdentifier : {1}", recNumber, diagIdentifier);
            switch (diagIdentifier) {
            case -1249: // SQL_DIAG_CURSOR_ROW_COUNT
                HandleInvoker.se(0L, diagInfo, 0);
                break;
            case 7: // SQL_DIAG_DYNAMIC_FUNCTION
                HandleInvoker.G("", diagInfo, bufferLength, stringLength, typeof(System.Int16), true, encodingType);
                break;
            case 12: // SQL_DIAG_DYNAMIC_FUNCTION_CODE
                HandleInvoker.M(0, diagInfo);
                break;
            case 2: // SQL_DIAG_NUMBER
                int nCnt = this.errors.Count;
                HandleInvoker.M(nCnt, diagInfo);
                break;
            case 3: // SQL_DIAG_ROW_COUNT
                // -1 is reported when no statement row count applies.
                int COUNT = -1;
                if (this is OdbcStatement) {
                    COUNT = ((OdbcStatement)this).FindDiagnosticRoot();
                }
                HandleInvoker.M(COUNT, diagInfo);
                break;
            case 8: // SQL_DIAG_CLASS_ORIGIN
                HandleInvoker.G(cur.Standard(), diagInfo, bufferLength, stringLength, typeof(System.Int16), true, encodingType);
                break;
            case -1247: // SQL_DIAG_COLUMN_NUMBER
                // -2 is returned for the column and row numbers because this driver tracks no
                // position for its records.
                HandleInvoker.M(-2, diagInfo);
                break;
            case 10: // SQL_DIAG_CONNECTION_NAME
                HandleInvoker.G(cur.Source(), diagInfo, bufferLength, stringLength, typeof(System.Int16), true, encodingType);
                break;
            case 6: // SQL_DIAG_MESSAGE_TEXT
                HandleInvoker.G(cur.Message(), diagInfo, bufferLength, stringLength, typeof(System.Int16), true, encodingType);
                break;
            case 5: // SQL_DIAG_NATIVE
                HandleInvoker.M(cur.NativeErrorCode(), diagInfo);
                break;
            case -1248: // SQL_DIAG_ROW_NUMBER
                HandleInvoker.se(-2L, diagInfo, 0);
                break;
            case 11: // SQL_DIAG_SERVER_NAME
                HandleInvoker.G(cur.Origin(), diagInfo, bufferLength, stringLength, typeof(System.Int16), true, encodingType);
                break;
            case 4: // SQL_DIAG_SQLSTATE
                HandleInvoker.G(cur.SqlState(), diagInfo, bufferLength, stringLength, typeof(System.Int16), true, encodingType);
                break;
            case 9: // SQL_DIAG_SUBCLASS_ORIGIN
                HandleInvoker.G(cur.SqlStateStandard(), diagInfo, bufferLength, stringLength, typeof(System.Int16), true, encodingType);
                break;
            }
            // Passing null records no new diagnostic and returns 0, SQL_SUCCESS.
            return this.RecordReturnCode(null);
        }

        /// <summary>
        /// Get a diagnostic record of the handle.
        /// </summary>
        /// <param name="recNumber">One of the error record ( 1..N msg).</param>
        /// <param name="sqlState">The five characters standard code.( 5 + 1)</param>
        /// <param name="nativeError">Native error code.</param>
        /// <param name="messageText">Error message</param>
        /// <param name="bufferLength">messageText buffer length.</param>
        /// <param name="textLength">number of message size.</param>
        /// <param name="encodingType">The encoding of the strings.</param>
        /// <returns>Return status code.</returns>
        public int GetDiagnosticRecord(ODBC32_SQLSMALLINT recNumber, ODBC32_SQLPOINTER sqlState, ODBC32_SQLPOINTER nativeError, ODBC32_SQLPOINTER messageText, ODBC32_SQLSMALLINT bufferLength, ODBC32_SQLPOINTER textLength, System.Int32 encodingType) {
            this.LogDiagnostic(OdbcHandle.LogApiCall, "SQLGetDiagRec", "recNumber: {0}, sqlstate: {1}, nativeError: {2}, messageText: {3}, bufferLength: {4}, textLength: {5}", recNumber, sqlState, nativeError, messageText, bufferLength, textLength);
            System.Int32 index = recNumber - 1;
            try {
                if ((index > -1) && (index < this.errors.Count)) {
                    DiagnosticRecord data = this.errors[index];
                    if (data != null) {
                        this.LogDiagnostic(OdbcHandle.LogDataDump, null, "recNumber: {0} state: {1} code:{2} message: {3}", recNumber, data.SqlState(), data.NativeErrorCode(), data.Message());

                        System.Text.Encoding encoding = HandleInvoker.S(encodingType);
                        byte[] hint = encoding.GetBytes(data.SqlState() + "\0");
                        if (sqlState != System.IntPtr.Zero) {
                            // Five SQLSTATE characters plus the terminator is 6 units. In the wide
                            // encodings marked -1 and -2 this becomes 12 and 24 bytes.
                            System.Int32 size = 6;
                            if (encodingType == -1) {
                                size *= 2;
                            } else if (encodingType == -2) {
                                size *= 4;
                            }

                            HandleInvoker.h(hint, sqlState, 0, size, System.IntPtr.Zero, 0);
                        }
                        if (nativeError != System.IntPtr.Zero) {
                            HandleInvoker.M(data.NativeErrorCode(), nativeError);
                        }

                        System.String input = data.Message();
                        System.Int16 len = (System.Int16)((data.Message() == null) ? 0 : data.Message().Length);
                        if (bufferLength > 0) {
                            System.Int32 length = bufferLength;
                            if (len > bufferLength) {
                                // Room is kept for the terminator in the current encoding when the
                                // message does not fit.
                                length = bufferLength - encoding.GetByteCount("\0");
                            }

                            // trims the string buffer length to receive truly.
                            DiagnosticRecord last = this.TruncateForBuffer(ref input, length, encodingType, out length);
                            HandleInvoker.G(input, messageText, length, textLength, typeof(System.Int16), false, encodingType);

                            if (textLength != System.IntPtr.Zero) {
                                // The length reported is that of the full message, not the
                                // possibly shortened text.
                                HandleInvoker.L(len, textLength, 0);
                            }

                            if (last != null) {
                                // A truncated message is still returned, but with
                                // SQL_SUCCESS_WITH_INFO.
                                return 1; // SQL_SUCCESS_WITH_INFO
                            }
                        } else if (textLength != System.IntPtr.Zero) {
                            HandleInvoker.L(len, textLength, 0);
                        }

                        return 0; // SQL_SUCCESS
                    }
                }
            } catch (System.Exception e1) {
                this.LogDiagnostic(OdbcHandle.LogError, "Error", e1.Message);
            }

            // No record was returned.
            // nullify all out arguments
            if (sqlState != System.IntPtr.Zero) {
                // Out buffers are cleared so the caller never reads stale data when SQL_NO_DATA is
                // returned.
                System.Runtime.InteropServices.Marshal.WriteByte(sqlState, (byte)0); // SQLCHAR
            }

            if (nativeError != System.IntPtr.Zero) {
                HandleInvoker.R(0, nativeError, 0); // SQLINTEGER
            }

            if (messageText != System.IntPtr.Zero) {
                System.Runtime.InteropServices.Marshal.WriteByte(messageText, (byte)0); // SQLCHAR
            }

            if (textLength != System.IntPtr.Zero) {
                HandleInvoker.L((System.Int16)0, textLength, 0); // SQLSMALLINT
            }

            this.LogDiagnostic(OdbcHandle.LogError, null, "SQL_NO_DATA");
            return 100; // SQL_NO_DATA
        }

        /// <summary>
        /// Writes the held messages through the target handle's log and then drops them, so each
        /// message is written at most once.
        /// </summary>
        internal void ReplayDeferredMessages(OdbcHandle target) {
            if (this.deferredMessages != null) {
                foreach (TraceEntry pit in this.deferredMessages) {
                    target.LogDiagnostic(pit.Code, pit.Function, pit.Format, pit.Arguments);
                }
                this.deferredMessages = null;
            }
        }

        internal void DeferMessage(int level, string function, string format, params object[] args) {
            if (this.deferredMessages == null) {
                this.deferredMessages = new System.Collections.ArrayList();
            }
            this.deferredMessages.Add(new TraceEntry { Code = level, Function = function, Format = format, Arguments = args });
        }

        /// <summary>
        /// Formats raw memory as hex for logging. Output stops with "..." at the second zero byte
        /// in a row, and a read failure gives a fixed text instead of an exception.
        /// </summary>
        internal static string ReadMemoryHex(System.IntPtr pointer, int length) {
            byte[] messageTextBytes = null;
            try {
                HandleInvoker.R(pointer, length, out messageTextBytes, -3);
                StringBuilder s = new StringBuilder();
                s.Append("0x");
                bool f = false;
                if (messageTextBytes != null) {
                    foreach (byte c in messageTextBytes) {
                        if (c == 0 && f) {
                            s.Append("...");
                            break;
                        } else {
                            s.Append(string.Format("{0:x2}", c));
                            f = (c == 0);
                        }
                    }
                } else {
                    return "...";
                }

                return s.ToString();
            } catch {
                return "(Reading memory failure)";
            }
        }

        /// <summary>
        /// Put the error object in the handle.
        /// </summary>
        /// <param name="record">The error object.</param>
        protected void AddDiagnosticRecord(DiagnosticRecord record) {
            if (record != null) {
                this.errors.Add(record);
            }
        }

        /// <summary>
        /// Stores a failure record, tagged with the connection's DSN and server, and returns its
        /// native code. The suppression flag only silences logging; the record is stored either
        /// way. Native code 99 is logged as the need-data case.
        /// </summary>
        internal int RecordReturnCode(DiagnosticRecord cppResult) {
            if (cppResult != null) {
                if (!this.diagnosticsSuppressed) {
                    if (cppResult != OdbcErrors.NoDataFound) {
                        if (cppResult.NativeErrorCode() != 99) {
                            this.LogDiagnostic(OdbcHandle.LogError, null, "SQL_ERROR[{0}]: {1}", cppResult.SqlState(), cppResult.Message());
                        } else {
                            this.LogDiagnostic(OdbcHandle.LogError, null, "SQL_NEED_DATA: {0}", cppResult.Message());
                        }
                    } else {
                        this.LogDiagnostic(OdbcHandle.LogError, null, "SQL_NO_DATA");
                    }
                }

                System.String dsn = System.String.Empty;
                System.String server = System.String.Empty;
                DriverConnection connection = this.FindDiagnosticHost();
                if (connection != null) {
                    dsn = connection.GetDsn();
                    server = connection.GetServerAddress();
                }

                this.errors.Add(cppResult.WithContext(dsn, server));
                return cppResult.NativeErrorCode();
            } else if (!this.diagnosticsSuppressed) {
                this.LogDiagnostic(OdbcHandle.LogError, null, "SQL_SUCCESS");
            }
            return 0;
        }

        /// <summary>
        /// Try to get the connection object beneath the handle.
        /// </summary>
        /// <returns>Get a connection object.</returns>
        protected DriverConnection FindDiagnosticHost() {
            // Exact type comparisons are used, so a subclass of these handle types falls through
            // and gets null.
            if (this.GetType() != typeof(OdbcEnvironment)) {
                if (this.GetType() != typeof(DriverConnection)) {
                    if (this.GetType() != typeof(OdbcStatement)) {
                        if (this.GetType() != typeof(DescriptorHandle)) {
                            return null;
                        }

                        // This is a descriptor.
                        return (this as DescriptorHandle).GetParentHandle();
                    }

                    // This is a statement object.
                    return (this as OdbcStatement).ClearDiagnostics();
                }
                // This is a connection object.
                return (this as DriverConnection);
            }

            // This is an environment.
            return null;
        }

        /// <summary>
        /// Try to get the environment object beneath the handle.
        /// </summary>
        /// <returns>Get an environment object.</returns>
        protected OdbcEnvironment FindDiagnosticRoot() {
            if (this.GetType() == typeof(OdbcEnvironment)) {
                // This is an environment.
                return (this as OdbcEnvironment);
            }

            if (this.GetType() != typeof(DriverConnection)) {
                if (this.GetType() != typeof(OdbcStatement)) {
                    if (this.GetType() != typeof(DescriptorHandle)) {
                        return null;
                    }

                    // This is a descriptor.
                    return (this as DescriptorHandle).GetParentHandle().FindDiagnosticRoot();
                }

                // This is a statement object.
                return (this as OdbcStatement).ClearDiagnostics().FindDiagnosticRoot();
            }
            // This is a connection object.
            return (this as DriverConnection).GetContext();
        }

        /// <summary>
        /// Gives the ODBC version of the owning environment, or 0 when no environment can be
        /// reached.
        /// </summary>
        protected int ResultCount {
            get {
                OdbcEnvironment environment = this.FindDiagnosticRoot();
                if (environment != null) {
                    return environment.OdbcVersion();
                }
                return 0;
            }
        }

        /// <summary>
        /// Frees the GC handle that keeps this instance alive while native code holds it. Clearing
        /// the field makes repeated calls harmless.
        /// </summary>
        internal virtual int ReleaseHandle() {
            if (this.gcHandle != System.IntPtr.Zero) {
                try {
                    System.Runtime.InteropServices.GCHandle h = System.Runtime.InteropServices.GCHandle.FromIntPtr(this.gcHandle);
                    h.Free();
                } catch { }
                this.gcHandle = System.IntPtr.Zero;
            }

            return 0;
        }

        /// <summary>
        /// Clear messages in the handle.
        /// </summary>
        protected void ClearDiagnostics() {
            if (this.errors.Count > 0) {
                this.errors.Clear();
            }
        }

        /// <summary>
        /// Trim the string to fit to receivable size.
        /// </summary>
        /// <param name="text">string to trim.</param>
        /// <param name="bufferLength">The buffersize of receiver.</param>
        /// <param name="encodingType">The encoding of string.</param>
        /// <param name="size">The size of string buffer.</param>
        /// <returns>The truncation status, or null.</returns>
        protected DiagnosticRecord TruncateForBuffer(ref string text, int bufferLength, int encodingType, out int size) {
            size = bufferLength;
            DiagnosticRecord ret = null;
            // One unit is kept for the terminator. With a buffer of 0 or less the text becomes
            // empty.
            if (text.Length > (bufferLength - 1)) {
                text = (bufferLength > 0) ? text.Substring(0, (bufferLength - 1)) : "";
                ret = OdbcErrors.StringDataRightTruncated;
            }

            if (ZenraRa.OdbcEncoding.IsUnicode(encodingType)) {
                System.Text.Encoding encoding = HandleInvoker.S(encodingType); // Get required length
                if (encoding != null) {
                    // For Unicode encodings the size grows to the byte count the text and
                    // terminator actually need, but it is never made smaller than the buffer
                    // length.
                    size = ((bufferLength > 0) ? (System.Math.Max(size, encoding.GetByteCount(text + "\0"))) : 0);
                }
            }
            return ret;
        }

        /// <summary>
        /// Print log.
        /// </summary>
        /// <param name="level">The log level.</param>
        /// <param name="function">The function being logged.</param>
        /// <param name="format">The pattern of logging.</param>
        /// <param name="args">The arguments of logging.</param>
        internal void LogDiagnostic(int level, string function, string format, params object[] args) {
            // Handles with no connection, such as the environment, write no log.
            DriverConnection connection = this.FindDiagnosticHost();
            if (connection != null) {
                connection.Trace(level, function, format, args);
            }
        }
    }
}
