/*
 * Declares, as abstract methods over raw native pointers, the ODBC installer operations that
 * DsnConfigurator calls, and NativeConfigApi implements each one through P/Invoke. Strings cross
 * as IntPtr values, so the caller allocates and frees them, and results come back as native counts
 * or success flags.
 */
using System;

namespace QueryEngine
{
    internal abstract class ConfigApi
    {
        // Methods
        public abstract int GetPrivateProfileString(IntPtr p0, IntPtr p1, IntPtr p2, IntPtr p3, int p4, IntPtr p5);

        public abstract bool WritePrivateProfileString(IntPtr p0, IntPtr p1, IntPtr p2, IntPtr p3);
        public abstract bool ReadFileDsn(IntPtr p0, IntPtr p1, IntPtr p2, IntPtr p3, int p4, IntPtr p5);

        public abstract bool SetConfigMode(short p0);

        public abstract bool GetConfigMode(ref short p0);

        public abstract bool WriteDsnToIni(IntPtr p0, IntPtr p1);

        public abstract bool WriteFileDsn(IntPtr p0, IntPtr p1, IntPtr p2, IntPtr p3);

        public abstract bool ValidDsn(IntPtr p0);

        public abstract bool RemoveDsnFromIni(IntPtr p0);

        public abstract int InstallerError(int p0, ref int p1, IntPtr p2, int p3, ref int p4);
    }
}
