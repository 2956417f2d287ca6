/*
 * Base class for ODBC-style handles. Each handle keeps its own queue of diagnostic records and
 * exposes it through SQLError, SQLGetDiagField and SQLGetDiagRec. Derived handles report outcomes
 * through Result, which logs the error, stamps it with the owning connection's DSN and server
 * name, queues it and returns its code. Info queues an error without logging or stamping. Records
 * build up until ClearError empties the queue, or until SQLError removes them one at a time from
 * the front. Each instance publishes a GCHandle to itself as Handle, and that handle stays valid
 * until FreeHandle releases it.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Data;
using System.Data.SqlTypes;
using System.Text.RegularExpressions;
using System.Collections.Generic;

namespace TorreDex
{
    #region OdbcHandle

    internal abstract class OdbcHandle
    {
        // Datatype
        public static readonly int TYPE_UNKNOW = 0;
        public static readonly int TYPE_UINT32 = 1;
        public static readonly int TYPE_STRING = 2;
        public static readonly int TYPE_PTR = 3;
        /// <summary>
        /// Verbosity passed to Log on entry to each public ODBC method. The other levels are used
        /// for results and detail.
        /// </summary>
        public static readonly int LOG_LEVEL_FUNCTION = 9999;
        public static readonly int LOG_LEVEL_2 = 2;
        public static readonly int LOG_LEVEL_INFO = 4;
        public static readonly int LOG_LEVEL_DEBUG = 5;
        /// <summary>
        /// GCHandle to this object, converted to an IntPtr. It is IntPtr.Zero once FreeHandle has
        /// run.
        /// </summary>
        private IntPtr handle = IntPtr.Zero;
        /// <summary>
        /// Diagnostic queue. ODBC record number n maps to errors[n - 1], so record 1 is the oldest
        /// entry still queued.
        /// </summary>
        private List<OdbcError> errors;
        /// <summary>
        /// When set, Result stops writing its outcome to the log but still queues errors.
        /// </summary>
        protected bool disableLogs;

        //
        // Constructor
        //
        public OdbcHandle()
        {
            // Allocating a GCHandle keeps this object reachable while the IntPtr is held outside
            // managed code. FreeHandle must be called to release it.
            handle = GCHandle.ToIntPtr(GCHandle.Alloc(this));
            errors = new List<OdbcError>();
            disableLogs = false;
        }

        //
        // Property
        //
        public IntPtr Handle
        {
            get { return handle; }
        }

        #region ODBC standard methods
        //
        // SQLError
        //
        public int SQLError(IntPtr sqlstate, IntPtr nativeError, IntPtr messageText, short bufferLength, IntPtr textLength, int codepage)
        {
            Log(LOG_LEVEL_FUNCTION, "SQLError", "sqlstate: {0}, nativeError: {1}, messageText: {2}, bufferLength: {3}, textLength: {4}", sqlstate, nativeError, messageText, bufferLength, textLength);
            // The oldest record is written out as record 1 through SQLGetDiagRec and then removed.
            // Repeated calls therefore walk through the queue and end with SQL_NO_DATA.
            if (errors.Count > 0)
            {
                OdbcError error = errors[0];
                int ret = SQLGetDiagRec(1, sqlstate, nativeError, messageText, bufferLength, textLength, codepage);
                errors.RemoveAt(0);
                return ret;
            }
            Log(LOG_LEVEL_INFO, null, "SQL_NO_DATA");
            return OdbcReturn.SQL_NO_DATA;
        }
        //
        // SQLGetDiagField
        //
        public int SQLGetDiagField(short recNumber, short diagIdentifier, IntPtr diagInfo, short bufferLength, IntPtr stringLength, int codepage)
        {

            Log(LOG_LEVEL_FUNCTION, "SQLGetDiagField", "recNumber: {0}, diagIdentifier: {1}, diagInfo: {2}, bufferLength: {3}, stringLength: {4}", recNumber, diagIdentifier, diagInfo, bufferLength, stringLength);

            // specifiedError defaults to an empty record. Header fields still have something to
            // read even when no record is selected.
            OdbcError lastError = null, specifiedError = new OdbcError(0, "", "");
            bool isComHeadField = false;

            // These identifiers describe the handle as a whole rather than one record, so they are
            // answered without a valid recNumber.
            switch (diagIdentifier)
            {
                case OdbcDiag.SQL_DIAG_DYNAMIC_FUNCTION:
                case OdbcDiag.SQL_DIAG_DYNAMIC_FUNCTION_CODE:
                case OdbcDiag.SQL_DIAG_ROW_COUNT:
                case OdbcDiag.SQL_DIAG_NUMBER:
                case OdbcDiag.SQL_DIAG_CURSOR_ROW_COUNT:
                    isComHeadField = true;
                    break;
            }

            if (!isComHeadField)
            {
                // For any other field, recNumber must fall in 1..errors.Count. For example, with 2
                // queued errors, recNumber 3 returns SQL_NO_DATA.
                if (recNumber > 0 && recNumber <= errors.Count)
                    specifiedError = errors[recNumber - 1];
                else
                {
                    Log(LOG_LEVEL_INFO, null, "SQL_NO_DATA");
                    return OdbcReturn.SQL_NO_DATA;
                }
            }
            Log(LOG_LEVEL_DEBUG, null, "recNumber : {0} diagIdentifier : {1}", recNumber, diagIdentifier);

            switch (diagIdentifier)
            {
                case OdbcDiag.SQL_DIAG_CURSOR_ROW_COUNT:
                    lastError = OdbcMarshal.WriteSQLLen(0, diagInfo, 0);
                    break;
                case OdbcDiag.SQL_DIAG_DYNAMIC_FUNCTION:
                    lastError = OdbcMarshal.WriteMemory("", diagInfo, (int)bufferLength, stringLength, typeof(short), true, codepage);
                    break;
                case OdbcDiag.SQL_DIAG_DYNAMIC_FUNCTION_CODE:
                    lastError = OdbcMarshal.WriteMemory_int(0, diagInfo);
                    break;
                case OdbcDiag.SQL_DIAG_NUMBER:
                    int numberOfErr = errors.Count;
                    lastError = OdbcMarshal.WriteMemory_int(numberOfErr, diagInfo);
                    break;
                case OdbcDiag.SQL_DIAG_ROW_COUNT:
                    // -1 is kept for handles that are not statements, since only OdbcStmtHandle
                    // can report rows affected.
                    int rowCount = -1;
                    if (this is OdbcStmtHandle)
                        rowCount = ((OdbcStmtHandle)this).GetRowsAffected();
                    lastError = OdbcMarshal.WriteMemory_int(rowCount, diagInfo);
                    break;
                case OdbcDiag.SQL_DIAG_CLASS_ORIGIN:
                    lastError = OdbcMarshal.WriteMemory(specifiedError.Origin, diagInfo, (int)bufferLength, stringLength, typeof(short), true, codepage);
                    break;
                case OdbcDiag.SQL_DIAG_COLUMN_NUMBER: // ODBC3.x
                    lastError = OdbcMarshal.WriteMemory_int(-2, diagInfo);
                    break;
                case OdbcDiag.SQL_DIAG_CONNECTION_NAME:
                    lastError = OdbcMarshal.WriteMemory(specifiedError.DSN, diagInfo, (int)bufferLength, stringLength, typeof(short), true, codepage);
                    break;
                case OdbcDiag.SQL_DIAG_MESSAGE_TEXT:
                    lastError = OdbcMarshal.WriteMemory(specifiedError.Message, diagInfo, (int)bufferLength, stringLength, typeof(short), true, codepage);
                    break;
                case OdbcDiag.SQL_DIAG_NATIVE:
                    lastError = OdbcMarshal.WriteMemory_int(specifiedError.Code, diagInfo);
                    break;
                case OdbcDiag.SQL_DIAG_ROW_NUMBER: // ODBC3.x
                    lastError = OdbcMarshal.WriteSQLLen(-2, diagInfo, 0);
                    break;
                case OdbcDiag.SQL_DIAG_SERVER_NAME:
                    lastError = OdbcMarshal.WriteMemory(specifiedError.ServerName, diagInfo, (int)bufferLength, stringLength, typeof(short), true, codepage);
                    break;
                case OdbcDiag.SQL_DIAG_SQLSTATE:
                    lastError = OdbcMarshal.WriteMemory(specifiedError.State, diagInfo, (int)bufferLength, stringLength, typeof(short), true, codepage);
                    break;
                case OdbcDiag.SQL_DIAG_SUBCLASS_ORIGIN:
                    lastError = OdbcMarshal.WriteMemory(specifiedError.SubOrigin, diagInfo, (int)bufferLength, stringLength, typeof(short), true, codepage);
                    break;
                default:
                    break;
            }

            // Result(null) logs and returns SQL_SUCCESS. It does not add anything to the queue.
            return Result(null);
        }
        //
        // SQLGetDiagRec
        //
        public int SQLGetDiagRec(short recNumber, IntPtr sqlstate, IntPtr nativeError, IntPtr messageText, short bufferLength, IntPtr textLength, int codepage)
        {
            Log(LOG_LEVEL_FUNCTION, "SQLGetDiagRec", "recNumber: {0}, sqlstate: {1}, nativeError: {2}, messageText: {3}, bufferLength: {4}, textLength: {5}", recNumber, sqlstate, nativeError, messageText, bufferLength, textLength);

            // Converts the 1-based ODBC record number to a list index. recNumber 0 or below gives
            // an index under zero and falls through to the not-found path.
            int index = recNumber - 1;
            try
            {
                if (index > -1 && index < errors.Count)
                {
                    OdbcError error = errors[index];
                    if (error != null)
                    {
                        Log(LOG_LEVEL_DEBUG, null, "recNumber: {0} state: {1} code:{2} message: {3}", recNumber, error.State, error.Code, error.Message);

                        // SQLSTATE
                        Encoding encoding = OdbcMarshal.GetEncoding(codepage);
                        // The terminator is encoded with the state so the copied bytes end in a
                        // null. The copy is capped at 6 bytes, which fits a five-character
                        // SQLSTATE and its terminator. Codepage -1 gets twice that, 12 bytes.
                        byte[] sqlbyte = encoding.GetBytes(error.State + "\0");
                        if (sqlstate != IntPtr.Zero)
                            OdbcMarshal.WriteMemory(sqlbyte, sqlstate, 0, (codepage == -1 ? 12 : 6), IntPtr.Zero, 0);

                        // NativeError
                        if (nativeError != IntPtr.Zero)
                            OdbcMarshal.WriteMemory_int(error.Code, nativeError);

                        // MessageText
                        string str = error.Message;
                        // This is a character count of the message, later reported through
                        // textLength as its full length even when the text is cut.
                        short strByteCount = (short)(error.Message == null ? 0 : error.Message.Length);
                        if (bufferLength > 0)
                        {
                            // Space for the terminator is taken out only when the message is
                            // longer than the buffer. For example, a 13-character message with
                            // bufferLength 10 and a one-byte terminator gives 9 here.
                            int bufferByteCount = bufferLength;
                            if (strByteCount > bufferLength)
                                bufferByteCount = bufferLength - encoding.GetByteCount("\0");
                            // Continuing that example, 13 > 9 - 1, so the text is cut to its first
                            // 8 characters and 01004 is returned. That makes the call return
                            // SQL_SUCCESS_WITH_INFO, and textLength still says 13.
                            OdbcError truncated = TryTruncateStr(ref str, bufferByteCount, codepage, out bufferByteCount);
                            OdbcMarshal.WriteMemory(str, messageText, bufferByteCount, textLength, typeof(short), false, codepage);
                            if (textLength != IntPtr.Zero)
                                OdbcMarshal.WriteMemory_short(strByteCount, textLength, 0);
                            if (truncated != null) return OdbcReturn.SQL_SUCCESS_WITH_INFO;
                        }
                        else
                        { // TextLength pointer must be filled
                            if (textLength != IntPtr.Zero)
                                OdbcMarshal.WriteMemory_short(strByteCount, textLength, 0);
                        }

                        return OdbcReturn.SQL_SUCCESS;
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception is only logged. Control then falls through to the not-found path,
                // which blanks the outputs and returns SQL_NO_DATA.
                Log(LOG_LEVEL_INFO, "Error", e.Message);
            }

            // Error not found
            if (sqlstate != IntPtr.Zero)
                Marshal.WriteByte(sqlstate, 0, 0);
            // Every non-null output is zeroed so callers never read stale buffer contents as a
            // diagnostic.
            if (nativeError != IntPtr.Zero)
                OdbcMarshal.WriteMemory_int(0, nativeError, 0);
            if (messageText != IntPtr.Zero)
                Marshal.WriteByte(messageText, 0, 0);
            if (textLength != IntPtr.Zero)
                OdbcMarshal.WriteMemory_short(0, textLength, 0);
            Log(LOG_LEVEL_INFO, null, "SQL_NO_DATA");
            return OdbcReturn.SQL_NO_DATA;
        }
        #endregion

        //
        // Protected method
        //
        protected void Info(OdbcError error)
        {
            if (error != null)
                errors.Add(error);
        }
        protected int Result(OdbcError error)
        {

            // A non-null error is both logged and queued, so a later SQLGetDiagRec can read it
            // back. Its code becomes the return value.
            if (error != null)
            {
                if (!disableLogs)
                {
                    if (error != OdbcErrors.NoData)
                    {
                        if (error.Code == OdbcReturn.SQL_NEED_DATA)
                            Log(LOG_LEVEL_INFO, null, "SQL_NEED_DATA: {0}", error.Message);
                        else
                            Log(LOG_LEVEL_INFO, null, "SQL_ERROR[{0}]: {1}", error.State, error.Message);
                    }
                    else
                        Log(LOG_LEVEL_INFO, null, "SQL_NO_DATA");
                }

                // Handles without a connection, such as environment handles, get empty DSN and
                // server names.
                string dsn = string.Empty, servername = string.Empty;
                OdbcConnHandle ch = FindConn();
                if (ch != null)
                {
                    dsn = ch.DSN;
                    servername = ch.ServerName;
                }
                // GetInstance attaches the connection details to a queued instance rather than
                // changing the shared error objects such as OdbcErrors.NoData.
                errors.Add(error.GetInstance(dsn, servername));
                return error.Code;
            }
            else
            {
                if (!disableLogs)
                    Log(LOG_LEVEL_INFO, null, "SQL_SUCCESS");
                return OdbcReturn.SQL_SUCCESS;
            }
        }
        protected OdbcConnHandle FindConn()
        {
            // Uses exact type checks, so an instance of a class derived from one of these handle
            // types gets null. Statement and descriptor handles resolve through their Conn.
            if (GetType() == typeof(OdbcEnvHandle))
                return null;
            else if (GetType() == typeof(OdbcConnHandle))
                return this as OdbcConnHandle;
            else if (GetType() == typeof(OdbcStmtHandle))
                return ((OdbcStmtHandle)this).Conn;
            else if (GetType() == typeof(OdbcDescHandle))
                return ((OdbcDescHandle)this).Conn;
            return null;
        }
        protected OdbcEnvHandle FindEnv()
        {
            // Walks up the same chain: statement or descriptor to connection, then connection to
            // environment.
            if (GetType() == typeof(OdbcEnvHandle))
                return this as OdbcEnvHandle;
            else if (GetType() == typeof(OdbcConnHandle))
                return ((OdbcConnHandle)this).Env;
            else if (GetType() == typeof(OdbcStmtHandle))
                return ((OdbcStmtHandle)this).Conn.FindEnv();
            else if (GetType() == typeof(OdbcDescHandle))
                return ((OdbcDescHandle)this).Conn.FindEnv();
            return null;
        }
        protected int SQL_ODBC_VERSION
        {
            get
            {
                OdbcEnvHandle env = FindEnv();
                // Gives 0 when no environment can be found.
                if (env != null) return env.SqlAttrOdbcVersion;
                return 0;
            }
        }
        protected bool PatternMatch(string pattern, string value)
        {
            // These characters are escaped so they match literally in the built regex.
            char[] mask = new char[] { '-', '$', '^', '[', ']', '(', ')', '?' };

            char escape = '\\';
            bool wasEscape = false;
            StringBuilder sb = new StringBuilder();
            sb.Append("^"); // Match the beginning.
            for (int i = 0; i < pattern.Length; i++)
            {
                char ch = pattern[i];
                bool prevEscape = wasEscape;
                // A backslash escapes the next character and is itself dropped. A backslash after
                // another backslash is kept as a literal character. For example, EMP\_% becomes
                // ^EMP_.*$: the escaped _ stays literal and % becomes .*, so it matches emp_name
                // without regard to case.
                wasEscape = (!prevEscape && ch == escape);

                if (wasEscape)
                    continue;
                else if (prevEscape == false && ch == '%')
                    sb.Append(".*");
                else if (prevEscape == false && ch == '_')
                    sb.Append(".");
                else
                {
                    // Escaped and unescaped characters both reach this branch, so an escaped % or
                    // _ is appended as a literal character.
                    if (Array.IndexOf(mask, ch) > -1)
                        sb.Append('\\');
                    sb.Append(ch);
                }
            }
            sb.Append("$"); // Match the end.

            try
            {
                // A pattern that builds an invalid regex gives false rather than an exception.
                return new Regex(sb.ToString(), RegexOptions.IgnoreCase).IsMatch(value);
            }
            catch
            {
                return false;
            }
        }
        protected void ClearError()
        {
            errors.Clear();
        }
        protected static string GenerateMemoryDumpString(IntPtr ptr, int length)
        {
            try
            {
                byte[] buffer = null;
                OdbcMarshal.ReadMemory(ptr, length, out buffer, -2);
                StringBuilder sb = new StringBuilder("0x");
                bool wasZero = false;
                // A null buffer after the read gives "..." instead of a hex string.
                if (buffer == null) return "...";
                foreach (byte b in buffer)
                {
                    // Output stops at the second zero byte in a row. For example, bytes 41 00 00
                    // 42 give 0x4100..., and the second zero is not printed.
                    if (b == 0 && wasZero) { sb.Append("..."); break; }
                    sb.Append(string.Format("{0:x2}", b));
                    wasZero = (b == 0);
                }
                return sb.ToString();
            }
            catch
            {
                return "(Reading memory failure)";
            }
        }
        protected OdbcError TryTruncateStr(ref string str, int maxCharCount, int codepage, out int maxByteCount)
        {
            // With no byte-based encoding in play, the byte limit is just the character limit.
            maxByteCount = maxCharCount;
            OdbcError ret = null;
            // One character is kept for the terminator. With maxCharCount 5, "abcdef" is cut to
            // "abcd" and the truncation error 01004 is returned.
            if (str.Length > maxCharCount - 1)
            {
                str = (maxCharCount <= 0 ? "" : str.Substring(0, maxCharCount - 1));
                ret = OdbcErrors._01004;
            }
            // For codepage -1, the byte limit is raised to at least the encoded size of the result
            // plus terminator, but never when maxCharCount is zero or below.
            if (codepage == -1)
            {
                Encoding encoding = OdbcMarshal.GetEncoding(codepage);
                if (encoding != null)
                    maxByteCount = (maxCharCount <= 0 ? 0 : Math.Max(maxByteCount, encoding.GetByteCount(str + "\0")));
            }
            return ret;
        }
        //
        // Internal method
        //
        internal int FreeHandle()
        {
            // Safe to call more than once. After the first call the handle is zero and only
            // SQL_SUCCESS is returned.
            if (handle != IntPtr.Zero)
            {
                try
                {
                    GCHandle h = GCHandle.FromIntPtr(handle);
                    h.Free();
                }
                catch { }
                // Cleared even if Free threw, so no later call tries to free the same GCHandle
                // again.
                handle = IntPtr.Zero;
            }
            return OdbcReturn.SQL_SUCCESS;
        }
        internal void Log(int verbose, string title, string format, params object[] args)
        {
            // Logging goes through the owning connection. Handles with no connection found, such
            // as environment handles, log nothing.
            OdbcConnHandle ch = FindConn();
            if (ch != null)
                ch.Log(verbose, title, format, args);
        }
    }

    #endregion
}
