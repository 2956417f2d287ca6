/*
 * Wraps the Windows ODBC installer library in static methods that read and write DSN
 * configuration: private profile strings, file DSNs, DSN creation, validation and removal, and the
 * user or system configuration mode. Each string-taking wrapper follows the same pattern. It
 * converts each string argument to unmanaged memory, passing a zero pointer for null, calls the
 * native entry point, and frees every allocation in a finally block, so memory is released even
 * when the call throws. Wide-character entry points receive UTF-16 copies, while SQLReadFileDSN
 * and SQLWriteFileDSN receive ANSI copies. SQLGetPrivateProfileString retries through
 * __SQLGetPrivateProfileString with growing buffers, and SQLWriteDSNToIni gathers queued installer
 * errors into a readable message.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace TorreDex
{
    internal static class OdbcInstaller
    {
        //http://msdn.microsoft.com/en-us/library/ms713600%28VS.85%29.aspx
        #region Constants
        public static readonly string REGISTRY_DNS = "ODBC Data Sources";
        /// <summary>
        /// Pairs of a list section name and the configuration file it belongs to: data sources with
        /// ODBC.INI and drivers with ODBCINST.INI.
        /// </summary>
        public static readonly string REGISTRY_DNS_FILE = "ODBC.INI";
        public static readonly string REGISTRY_DRIVER = "ODBC Drivers";
        public static readonly string REGISTRY_DRIVER_FILE = "ODBCINST.INI";

        #region nasty stuff

        /// <summary>
        /// P/Invoke declarations for ODBCCP32.DLL. Entry points ending in W take UTF-16 string
        /// pointers. SQLReadFileDSN and SQLWriteFileDSN are bound by their plain names and receive
        /// ANSI strings from the wrappers.
        /// </summary>
        private static class OdbcInstallerNative
        {
            /* ODBCINST.H Values
            * http://msdn.microsoft.com/library/default.asp?url=/library/en-us/odbc/htm/odsqlcfg.asp
            * * * * * * * * * * *
            * ODBCCP32.dll = ODBCINST.dll on Win9x OS
            */
            public const string ODBCINSTLIB = "ODBCCP32.DLL";
            /// <summary>
            /// Returns the number of characters placed in RetBuffer; the wrapper passes a character
            /// count as cbRetBuffer and allocates two bytes per character.
            /// </summary>
            [DllImport(ODBCINSTLIB, EntryPoint = "SQLGetPrivateProfileStringW")]
            public static extern int SQLGetPrivateProfileStringW(IntPtr lpszSection, IntPtr lpszEntry, IntPtr lpszDefault, IntPtr RetBuffer, int cbRetBuffer, IntPtr lpszFilename);

            [DllImport(ODBCINSTLIB, EntryPoint = "SQLWritePrivateProfileStringW")]
            public static extern bool SQLWritePrivateProfileStringW(IntPtr lpszSection, IntPtr lpszEntry, IntPtr lpszString, IntPtr lpszFilename);

            [DllImport(ODBCINSTLIB, EntryPoint = "SQLReadFileDSN")]
            public static extern bool SQLReadFileDSN(IntPtr lpszFileName, IntPtr lpszAppName, IntPtr lpszKeyName, IntPtr lpszString, int cbString, IntPtr pcbString);

            [DllImport(ODBCINSTLIB, EntryPoint = "SQLSetConfigMode")]
            public static extern bool SQLSetConfigMode(short wConfigMode);

            [DllImport(ODBCINSTLIB, EntryPoint = "SQLGetConfigMode")]
            public static extern bool SQLGetConfigMode(ref short pwConfigMode);

            [DllImport(ODBCINSTLIB, EntryPoint = "SQLWriteDSNToIniW")]
            public static extern bool SQLWriteDSNToIniW(IntPtr lpszDSN, IntPtr lpszDriver);

            [DllImport(ODBCINSTLIB, EntryPoint = "SQLWriteFileDSN")]
            public static extern bool SQLWriteFileDSN(IntPtr lpszFileName, IntPtr lpszAppName, IntPtr lpszKeyName, IntPtr lpszString);

            [DllImport(ODBCINSTLIB, EntryPoint = "SQLValidDSNW")]
            public static extern bool SQLValidDSNW(IntPtr lpszDSN);

            [DllImport(ODBCINSTLIB, EntryPoint = "SQLRemoveDSNFromIniW")]
            public static extern bool SQLRemoveDSNFromIniW(IntPtr lpszDSN);

            /// <summary>
            /// The return value is an ODBC return code, while pfErrorCode receives one of the
            /// ODBC_ERROR_ values declared below.
            /// </summary>
            [DllImport(ODBCINSTLIB, EntryPoint = "SQLInstallerErrorW")]
            public static extern int SQLInstallerErrorW(int iError, ref int pfErrorCode, IntPtr lpszErrorMsg, int cbErrorMsgMax, ref int pcbErrorMsg);

        }

        /// <summary>
        /// Values for SQLSetConfigMode; SQLGetConfigMode also falls back to CONFIG_MODE_USER_DSN
        /// when the native query fails.
        /// </summary>
        public const short CONFIG_MODE_USER_DSN = 1;
        public const short CONFIG_MODE_SYSTEM_DSN = 2;

        /// <summary>
        /// Installer error codes that InstallerErrorCode turns into names; codes outside 1 to 22
        /// are shown as plain numbers.
        /// </summary>
        private const int ODBC_ERROR_GENERAL_ERR = 1;
        private const int ODBC_ERROR_INVALID_BUFF_LEN = 2;
        private const int ODBC_ERROR_INVALID_HWND = 3;
        private const int ODBC_ERROR_INVALID_STR = 4;
        private const int ODBC_ERROR_INVALID_REQUEST_TYPE = 5;
        private const int ODBC_ERROR_COMPONENT_NOT_FOUND = 6;
        private const int ODBC_ERROR_INVALID_NAME = 7;
        private const int ODBC_ERROR_INVALID_KEYWORD_VALUE = 8;
        private const int ODBC_ERROR_INVALID_DSN = 9;
        private const int ODBC_ERROR_INVALID_INF = 10;
        private const int ODBC_ERROR_REQUEST_FAILED = 11;
        private const int ODBC_ERROR_INVALID_PATH = 12;
        private const int ODBC_ERROR_LOAD_LIB_FAILED = 13;
        private const int ODBC_ERROR_INVALID_PARAM_SEQUENCE = 14;
        private const int ODBC_ERROR_INVALID_LOG_FILE = 15;
        private const int ODBC_ERROR_USER_CANCELED = 16;
        private const int ODBC_ERROR_USAGE_UPDATE_FAILED = 17;
        private const int ODBC_ERROR_CREATE_DSN_FAILED = 18;
        private const int ODBC_ERROR_WRITING_SYSINFO_FAILED = 19;
        private const int ODBC_ERROR_REMOVE_DSN_FAILED = 20;
        private const int ODBC_ERROR_OUT_OF_MEM = 21;
        private const int ODBC_ERROR_OUTPUT_STRING_TRUNCATED = 22;

        #endregion

        #endregion

        /// <summary>
        /// Writes the specified string to the system information for the installed DBMS, replacing any existing string having the specified name
        ///     sub keyword: <b>lpszSection</b>: work only for system DSN (pass NULL for user's DSN) 
        ///     sub keyword: <b>lpszEntry</b>:   Set it with 'NULL' to removes all keywords for that section 
        /// </summary>
        /// <param name="lpszSection"></param>
        /// <param name="lpszEntry"></param>
        /// <param name="lpszString"></param>
        public static bool SQLWritePrivateProfileString(string lpszSection, string lpszEntry, string lpszString, string lpszFilename)
        {
            // Each non-null argument is copied into its own UTF-16 HGlobal block; a null argument
            // stays a zero pointer, so the native function receives NULL.
            IntPtr nsection = (lpszSection == null) ? IntPtr.Zero : Marshal.StringToHGlobalUni(lpszSection);
            IntPtr nentry = (lpszEntry == null) ? IntPtr.Zero : Marshal.StringToHGlobalUni(lpszEntry);
            IntPtr nstring = (lpszString == null) ? IntPtr.Zero : Marshal.StringToHGlobalUni(lpszString);
            IntPtr nfilename = (lpszFilename == null) ? IntPtr.Zero : Marshal.StringToHGlobalUni(lpszFilename);

            try
            {
                return OdbcInstallerNative.SQLWritePrivateProfileStringW(nsection, nentry, nstring, nfilename);
            }
            finally
            {
                // The zero checks skip arguments that were null, so only blocks actually allocated
                // are freed.
                if (nsection != IntPtr.Zero) { Marshal.FreeHGlobal(nsection); }
                if (nentry != IntPtr.Zero) { Marshal.FreeHGlobal(nentry); }
                if (nstring != IntPtr.Zero) { Marshal.FreeHGlobal(nstring); }
                if (nfilename != IntPtr.Zero) { Marshal.FreeHGlobal(nfilename); }
            }
        }

        /// <summary>
        /// Returns a string from a file-based DSN. Fails if the file has not yet been configured
        /// using SQLWriteFileDSN.
        /// Can be used for both user and system DSNs. 
        /// </summary>
        /// <param name="lpszFileName"></param>
        /// <param name="lpszAppName"></param>
        /// <param name="lpszKeyName"></param>
        /// <param name="lpszString"></param>
        public static bool SQLReadFileDSN(string lpszFileName, string lpszAppName, string lpszKeyName, out string lpszString)
        {
            // File, section and key go in as ANSI copies, matching the non-W entry point.
            IntPtr nfile = lpszFileName == null ? IntPtr.Zero : Marshal.StringToHGlobalAnsi(lpszFileName);
            IntPtr napp = lpszAppName == null ? IntPtr.Zero : Marshal.StringToHGlobalAnsi(lpszAppName);
            IntPtr nkey = lpszKeyName == null ? IntPtr.Zero : Marshal.StringToHGlobalAnsi(lpszKeyName);

            IntPtr nstr = Marshal.AllocHGlobal(2048);
            // alloc 2kbytes to receive connection string (this must be in ANSI[Ascii] format !)

            lpszString = string.Empty;

            try
            {
                // cbString is passed as 512 and the returned-length pointer as zero, so no length
                // comes back and the result is read as a null-terminated ANSI string.
                bool success = OdbcInstallerNative.SQLReadFileDSN(nfile, napp, nkey, nstr, 512, IntPtr.Zero);
                if (success)
                {
                    // The buffer is read only on success; on failure lpszString stays empty.
                    lpszString = Marshal.PtrToStringAnsi(nstr);
                }

                return success;
            }
            finally
            {
                if (nfile != IntPtr.Zero) { Marshal.FreeHGlobal(nfile); }
                if (napp != IntPtr.Zero) { Marshal.FreeHGlobal(napp); }
                if (nkey != IntPtr.Zero) { Marshal.FreeHGlobal(nkey); }
                if (nstr != IntPtr.Zero) { Marshal.FreeHGlobal(nstr); }
            }
        }

        /// <summary>
        /// Writes a string to a file-based data source name (DSN)
        /// This will create the file if it does not already exist.
        /// Can be used for both user and system DSNs.
        /// </summary>
        /// <param name="lpszFileName"></param>
        /// <param name="lpszAppName"></param>
        /// <param name="lpszKeyName"></param>
        /// <param name="lpszString"></param>
        public static bool SQLWriteFileDSN(string lpszFileName, string lpszAppName, string lpszKeyName, string lpszString)
        {
            // All four arguments become ANSI copies; a null lpszString passes a NULL string
            // pointer to the native call.
            IntPtr nfile = lpszFileName == null ? IntPtr.Zero : Marshal.StringToHGlobalAnsi(lpszFileName);
            IntPtr napp = lpszAppName == null ? IntPtr.Zero : Marshal.StringToHGlobalAnsi(lpszAppName);
            IntPtr nkey = lpszKeyName == null ? IntPtr.Zero : Marshal.StringToHGlobalAnsi(lpszKeyName);
            IntPtr nstr = lpszString == null ? IntPtr.Zero : Marshal.StringToHGlobalAnsi(lpszString);

            try
            {
                return OdbcInstallerNative.SQLWriteFileDSN(nfile, napp, nkey, nstr);
            }
            finally
            {
                if (nfile != IntPtr.Zero) { Marshal.FreeHGlobal(nfile); }
                if (napp != IntPtr.Zero) { Marshal.FreeHGlobal(napp); }
                if (nkey != IntPtr.Zero) { Marshal.FreeHGlobal(nkey); }
                if (nstr != IntPtr.Zero) { Marshal.FreeHGlobal(nstr); }
            }
        }

        /// <summary>
        /// Returns a character string from the system information for the installed DBMS
        ///     sub keyword: <b>lpszSection</b>: work only for system DSN (pass NULL for user's DSN) 
        ///     sub keyword: <b>lpszEntry</b>:   Set it with 'NULL' to remove/get all keywords for that section 
        /// </summary>
        /// <param name="lpszSection"></param>
        /// <param name="lpszEntry"></param>
        /// <param name="retBuffer"></param>
        public static int SQLGetPrivateProfileString(string lpszSection, string lpszEntry, string lpszDefault, out string retBuffer, string lpszFilename)
        {
            // a way to dynamically increase the buffer to read only one key at a time
            int bufSize = 1024;
            // Starts at 1024 characters and grows in steps of 1024 while the returned length comes
            // within 2 characters of the buffer size, taken as a sign the text may have been cut
            // off. For example, a return of 1022 with a size of 1024 leaves 2, so the call repeats
            // with 2048; a return of 1500 then leaves 548 and the loop ends.
            int strLenRet = __SQLGetPrivateProfileString(lpszSection, lpszEntry, lpszDefault, out retBuffer, lpszFilename, bufSize);
            while ((bufSize - strLenRet) <= 2)
            {
                bufSize += 1024;
                // Each retry reads from the start and replaces retBuffer, so only the last,
                // largest read is returned. A failed read returns 0, which ends the loop.
                strLenRet = __SQLGetPrivateProfileString(lpszSection, lpszEntry, lpszDefault, out retBuffer, lpszFilename, bufSize);
            }
            return strLenRet;
        }

        public static int __SQLGetPrivateProfileString(string lpszSection, string lpszEntry, string lpszDefault, out string retBuffer, string lpszFilename, int bufferSize)
        {
            // Starts empty, so retBuffer stays empty when the native call throws.
            retBuffer = string.Empty;

            IntPtr nsection = lpszSection == null ? IntPtr.Zero : Marshal.StringToHGlobalUni(lpszSection);
            IntPtr nentry = lpszEntry == null ? IntPtr.Zero : Marshal.StringToHGlobalUni(lpszEntry);
            IntPtr ndefault = lpszDefault == null ? IntPtr.Zero : Marshal.StringToHGlobalUni(lpszDefault);

            // bufferSize counts UTF-16 characters, so the block takes two bytes per character.
            IntPtr nret = Marshal.AllocHGlobal(bufferSize * 2);
            IntPtr nfilen = lpszFilename == null ? IntPtr.Zero : Marshal.StringToHGlobalUni(lpszFilename);

            try
            {
                int strNeeded = OdbcInstallerNative.SQLGetPrivateProfileStringW(nsection, nentry, ndefault, nret, bufferSize, nfilen);

                // Reads exactly the returned number of characters rather than stopping at the
                // first null, so embedded null characters are kept in the string.
                retBuffer = Marshal.PtrToStringAuto(nret, strNeeded);
                return strNeeded;
            }
            catch
            {
                // Any exception is reported as length 0, which the caller's retry loop treats as
                // complete.
                return 0;
            }
            finally
            {
                if (nsection != IntPtr.Zero) { Marshal.FreeHGlobal(nsection); }
                if (nentry != IntPtr.Zero) { Marshal.FreeHGlobal(nentry); }
                if (ndefault != IntPtr.Zero) { Marshal.FreeHGlobal(ndefault); }
                if (nret != IntPtr.Zero) { Marshal.FreeHGlobal(nret); }
                if (nfilen != IntPtr.Zero) { Marshal.FreeHGlobal(nfilen); }
            }
        }

        public static bool SQLSetConfigMode(short wConfigMode)
        {
            return OdbcInstallerNative.SQLSetConfigMode(wConfigMode);
        }

        public static short SQLGetConfigMode()
        {
            // Starts at -1 and is returned only when the native call succeeds and fills it; on
            // failure the user-DSN mode is reported instead.
            short pwConfigMode = -1;

            if (OdbcInstallerNative.SQLGetConfigMode(ref pwConfigMode))
            {
                return pwConfigMode;
            }
            else
            {
                return CONFIG_MODE_USER_DSN;
            }
        }

        /// <summary>
        /// Creates a new data source name or modifies the information for an existing data source name.
        /// http://msdn2.microsoft.com/en-us/library/ms710403.aspx
        /// </summary>
        /// <param name="lpszDSN">Pointer to a data source name.</param>
        /// <param name="lpszDriver">Pointer to an ODBC driver description.</param>
        /// <param name="errMsg">output error message</param>
        public static bool SQLWriteDSNToIni(string lpszDSN, string lpszDriver, out string errMsg)
        {
            // Failure details are collected into sb. Buffer stays zero unless the call fails, so
            // the finally block frees it only in that case.
            IntPtr npszDSN = lpszDSN == null ? IntPtr.Zero : Marshal.StringToHGlobalUni(lpszDSN);
            IntPtr npszDriver = lpszDriver == null ? IntPtr.Zero : Marshal.StringToHGlobalUni(lpszDriver);

            int errCode = 0, StringLengthPtr = 0;
            IntPtr Buffer = IntPtr.Zero;
            StringBuilder sb = new StringBuilder();

            bool resBool = false;
            try
            {
                resBool = OdbcInstallerNative.SQLWriteDSNToIniW(npszDSN, npszDriver);
                if (!resBool)
                {
                    // throw installer error(s)
                    Buffer = Marshal.AllocHGlobal(2048);
                    // One 2048-byte block is reused for every error message and passed with 2048
                    // as its size.
                    try
                    {
                        for (int i = 1; i <= 8; i++) // maximum of 8 errors
                        {
                            // Error i is appended when the call returns 0, or returns 1 with a
                            // positive length; any other result, such as the no-data code after
                            // the last queued error, ends the loop. For example, two queued errors
                            // give two lines, and the third call stops the loop.
                            int ret = OdbcInstallerNative.SQLInstallerErrorW(i, ref errCode, Buffer, 2048, ref StringLengthPtr);
                            if (ret != 0 && (ret != 1 || StringLengthPtr <= 0))
                            {
                                break;
                            }
                            else
                            {
                                // Each line pairs the ODBC_ERROR_ name, or the number for an
                                // unknown code, with the message text read for StringLengthPtr
                                // characters.
                                sb.AppendLine(string.Format("{0}: {1}", InstallerErrorCode(errCode), Marshal.PtrToStringAuto(Buffer, StringLengthPtr)));
                            }
                        }
                    }
                    catch (Exception x)
                    {
                        // An exception while gathering errors becomes part of the message instead
                        // of escaping, so the false result still reaches the caller.
                        sb.AppendLine(x.Message);
                    }
                }
                return resBool;
            }
            finally
            {
                if (npszDSN != IntPtr.Zero) { Marshal.FreeHGlobal(npszDSN); }
                if (npszDriver != IntPtr.Zero) { Marshal.FreeHGlobal(npszDriver); }
                if (Buffer != IntPtr.Zero) { Marshal.FreeHGlobal(Buffer); }

                // errMsg is assigned here so that it is set on every exit path; on success sb is
                // empty and errMsg is an empty string.
                errMsg = sb.ToString();

                // A failure with no collected text still produces a message that names the
                // requested driver.
                if (!resBool && string.IsNullOrEmpty(errMsg))
                {
                    errMsg = "The driver '" + lpszDriver + "' can't be installed.";
                }
            }
        }

        /// <summary>
        /// Verifies that a data source name (DSN) is valid. 
        /// https://msdn.microsoft.com/zh-cn/library/ms710399.aspx
        /// </summary>
        /// <param name="lpszDSN">Specifies a data source name string</param>
        /// <returns></returns>
        public static bool SQLValidDSN(string lpszDSN)
        {
            // Null becomes a zero pointer, and the native result is returned unchanged.
            IntPtr npszDSN = lpszDSN == null ? IntPtr.Zero : Marshal.StringToHGlobalUni(lpszDSN);

            try
            {
                return OdbcInstallerNative.SQLValidDSNW(npszDSN);
            }
            finally
            {

                if (npszDSN != IntPtr.Zero) { Marshal.FreeHGlobal(npszDSN); }

            }

        }
        /// <summary>
        /// Removes an ODBC data source name (DSN).
        /// </summary>
        /// <param name="lpszDSN">Specifies the data source name string</param>
        /// <returns></returns>
        public static bool SQLRemoveDSNFromIni(string lpszDSN)
        {
            // Same conversion and cleanup pattern as SQLValidDSN; the boolean from the native call
            // is returned as-is.
            IntPtr npszDSN = lpszDSN == null ? IntPtr.Zero : Marshal.StringToHGlobalUni(lpszDSN);

            try
            {
                return OdbcInstallerNative.SQLRemoveDSNFromIniW(npszDSN);
            }
            finally
            {
                if (npszDSN != IntPtr.Zero) { Marshal.FreeHGlobal(npszDSN); }
            }
        }

        /// <summary>
        /// Error code for SQLInstallerError
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        private static string InstallerErrorCode(int code)
        {
            // Maps installer error codes 1 to 22 to their constant names for messages; any other
            // code falls back to its decimal text, so 23 yields "23".
            switch (code)
            {
                case ODBC_ERROR_GENERAL_ERR: return "ODBC_ERROR_GENERAL_ERR";
                case ODBC_ERROR_INVALID_BUFF_LEN: return "ODBC_ERROR_INVALID_BUFF_LEN";
                case ODBC_ERROR_INVALID_HWND: return "ODBC_ERROR_INVALID_HWND";
                case ODBC_ERROR_INVALID_STR: return "ODBC_ERROR_INVALID_STR";
                case ODBC_ERROR_INVALID_REQUEST_TYPE: return "ODBC_ERROR_INVALID_REQUEST_TYPE";
                case ODBC_ERROR_COMPONENT_NOT_FOUND: return "ODBC_ERROR_COMPONENT_NOT_FOUND";
                case ODBC_ERROR_INVALID_NAME: return "ODBC_ERROR_INVALID_NAME";
                case ODBC_ERROR_INVALID_KEYWORD_VALUE: return "ODBC_ERROR_INVALID_KEYWORD_VALUE";
                case ODBC_ERROR_INVALID_DSN: return "ODBC_ERROR_INVALID_DSN";
                case ODBC_ERROR_INVALID_INF: return "ODBC_ERROR_INVALID_INF";
                case ODBC_ERROR_REQUEST_FAILED: return "ODBC_ERROR_REQUEST_FAILED";
                case ODBC_ERROR_INVALID_PATH: return "ODBC_ERROR_INVALID_PATH";
                case ODBC_ERROR_LOAD_LIB_FAILED: return "ODBC_ERROR_LOAD_LIB_FAILED";
                case ODBC_ERROR_INVALID_PARAM_SEQUENCE: return "ODBC_ERROR_INVALID_PARAM_SEQUENCE";
                case ODBC_ERROR_INVALID_LOG_FILE: return "ODBC_ERROR_INVALID_LOG_FILE";
                case ODBC_ERROR_USER_CANCELED: return "ODBC_ERROR_USER_CANCELED";
                case ODBC_ERROR_USAGE_UPDATE_FAILED: return "ODBC_ERROR_USAGE_UPDATE_FAILED";
                case ODBC_ERROR_CREATE_DSN_FAILED: return "ODBC_ERROR_CREATE_DSN_FAILED";
                case ODBC_ERROR_WRITING_SYSINFO_FAILED: return "ODBC_ERROR_WRITING_SYSINFO_FAILED";
                case ODBC_ERROR_REMOVE_DSN_FAILED: return "ODBC_ERROR_REMOVE_DSN_FAILED";
                case ODBC_ERROR_OUT_OF_MEM: return "ODBC_ERROR_OUT_OF_MEM";
                case ODBC_ERROR_OUTPUT_STRING_TRUNCATED: return "ODBC_ERROR_OUTPUT_STRING_TRUNCATED";
                default: return code.ToString();
            }
        }
    }
}
