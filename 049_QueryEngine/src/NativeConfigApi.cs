/*
 * Implements ConfigApi by binding each abstract operation to the matching export of ODBCCP32.DLL,
 * the Windows ODBC installer library, through DllImport. Every override passes its arguments
 * unchanged to a private extern and returns the native result, with no checks, conversion or error
 * mapping of its own. Operations that carry strings bind to the wide (W) entry points, so their
 * pointers must reference NUL-terminated UTF-16 text, which is what the StringToHGlobalUni copies
 * in DsnConfigurator provide. SQLSetConfigMode and SQLGetConfigMode have no wide variant and take
 * the mode as a 16-bit value. Native BOOL results become bool under the default interop rules.
 */
using System;
using System.Runtime.InteropServices;

namespace QueryEngine
{
    internal class NativeConfigApi : ConfigApi
    {

        // Methods
        [DllImport("ODBCCP32.DLL", EntryPoint = "SQLGetPrivateProfileStringW")]
        private static extern int NativeGetPrivateProfileString(IntPtr p0, IntPtr p1, IntPtr p2, IntPtr p3, int p4, IntPtr p5);
        /// <summary>
        /// bufferSize counts UTF-16 characters for this wide entry point, and the returned count is
        /// what DsnConfigurator compares against that size to decide whether to retry.
        /// </summary>
        public override int GetPrivateProfileString(IntPtr section, IntPtr key, IntPtr defaultValue, IntPtr buffer, int bufferSize, IntPtr fileName)
        {
            return NativeGetPrivateProfileString(section, key, defaultValue, buffer, bufferSize, fileName);
        }

        [DllImport("ODBCCP32.DLL", EntryPoint = "SQLWritePrivateProfileStringW")]
        private static extern bool NativeWritePrivateProfileString(IntPtr p0, IntPtr p1, IntPtr p2, IntPtr p3);
        public override bool WritePrivateProfileString(IntPtr section, IntPtr key, IntPtr value, IntPtr fileName)
        {
            return NativeWritePrivateProfileString(section, key, value, fileName);
        }

        [DllImport("ODBCCP32.DLL", EntryPoint = "SQLReadFileDSNW")]
        private static extern bool NativeReadFileDsn(IntPtr p0, IntPtr p1, IntPtr p2, IntPtr p3, int p4, IntPtr p5);
        public override bool ReadFileDsn(IntPtr fileName, IntPtr appName, IntPtr keyName, IntPtr buffer, int bufferSize, IntPtr length)
        {
            return NativeReadFileDsn(fileName, appName, keyName, buffer, bufferSize, length);
        }

        [DllImport("ODBCCP32.DLL", EntryPoint = "SQLSetConfigMode")]
        private static extern bool NativeSetConfigMode(short p0);
        public override bool SetConfigMode(short configMode)
        {
            return NativeSetConfigMode(configMode);
        }

        [DllImport("ODBCCP32.DLL", EntryPoint = "SQLGetConfigMode")]
        private static extern bool NativeGetConfigMode(ref short p0);
        /// <summary>
        /// configMode is passed by reference, so the native call writes the current mode into the
        /// caller's variable. The bool result says whether that write happened.
        /// </summary>
        public override bool GetConfigMode(ref short configMode)
        {
            return NativeGetConfigMode(ref configMode);
        }

        [DllImport("ODBCCP32.DLL", EntryPoint = "SQLWriteDSNToIniW")]
        private static extern bool NativeWriteDsnToIni(IntPtr p0, IntPtr p1);
        public override bool WriteDsnToIni(IntPtr dsn, IntPtr driver)
        {
            return NativeWriteDsnToIni(dsn, driver);
        }

        [DllImport("ODBCCP32.DLL", EntryPoint = "SQLWriteFileDSNW")]
        private static extern bool NativeWriteFileDsn(IntPtr p0, IntPtr p1, IntPtr p2, IntPtr p3);
        public override bool WriteFileDsn(IntPtr fileName, IntPtr appName, IntPtr keyName, IntPtr value)
        {
            return NativeWriteFileDsn(fileName, appName, keyName, value);
        }

        [DllImport("ODBCCP32.DLL", EntryPoint = "SQLValidDSNW")]
        private static extern bool NativeValidDsn(IntPtr p0);
        public override bool ValidDsn(IntPtr dsn)
        {
            return NativeValidDsn(dsn);
        }

        [DllImport("ODBCCP32.DLL", EntryPoint = "SQLRemoveDSNFromIniW")]
        private static extern bool NativeRemoveDsnFromIni(IntPtr p0);
        public override bool RemoveDsnFromIni(IntPtr dsn)
        {
            return NativeRemoveDsnFromIni(dsn);
        }

        [DllImport("ODBCCP32.DLL", EntryPoint = "SQLInstallerErrorW")]
        private static extern int NativeInstallerError(int p0, ref int p1, IntPtr p2, int p3, ref int p4);
        /// <summary>
        /// errorIndex selects which queued installer error to fetch. The code and message length
        /// come back through the ref parameters, and the text goes into the caller's message buffer
        /// of messageMax size.
        /// </summary>
        public override int InstallerError(int errorIndex, ref int errorCode, IntPtr message, int messageMax, ref int messageLength)
        {
            return NativeInstallerError(errorIndex, ref errorCode, message, messageMax, ref messageLength);
        }
    }
}
