/*
 * Exposes the native ODBC installer API through four interchangeable subclasses of qWj that differ
 * only in the shared library each binds to. Each override passes its arguments unchanged to one
 * P/Invoke entry point and returns the native result as is. No state is kept, so a caller holding
 * a qWj can switch between the classes without other changes. Strings travel as IntPtr, so the
 * caller must place null-terminated ANSI text in unmanaged memory and free it afterwards. A
 * library that cannot be loaded surfaces only on the first call, as DllNotFoundException, not when
 * the object is constructed.
 */
namespace rso200w
{
    using System;
    using System.Data.Common;
    using rsoCabinetSupport;
    using System.Runtime.InteropServices;
    using rso9F7qB;
    
    /// <summary>
    ///     Internal class wrapping the ODBC installer API of the
    ///     iODBC installer library.
    /// </summary>
    internal class qWF : qWj
    {
        /// <summary>
        ///     Create the installer API wrapper for the iODBC installer library.
        /// </summary>
        public qWF()
        {
        }
        
        /// <summary>
        /// The bare name "libiodbcinst" has no suffix, so the runtime's library probing supplies
        /// the platform prefix and extension. qWC below names the versioned file directly for
        /// systems where the bare name does not resolve.
        /// </summary>
        [DllImport("libiodbcinst", EntryPoint="SQLGetPrivateProfileString", CharSet=CharSet.Ansi)]
        private static extern int GetPrivateProfileString(IntPtr section, IntPtr entry, IntPtr defaultValue, IntPtr buffer, int bufferLength, IntPtr fileName);
        
        /// <summary>
        ///     Retrieves a value from the configuration.
        /// </summary>
        ///
        /// <param name="section">Section name</param>
        /// <param name="entry">Entry name</param>
        /// <param name="defaultValue">Default to return if not found</param>
        /// <param name="buffer">Return buffer</param>
        /// <param name="bufferLength">length of buffer</param>
        /// <param name="fileName">Filename to search</param>
        public override int t(IntPtr section, IntPtr entry, IntPtr defaultValue, IntPtr buffer, int bufferLength, IntPtr fileName)
        {
            // The caller owns the buffer and must pass its real size in bufferLength, because the
            // native code writes up to that many bytes there. The ODBC installer API returns the
            // number of characters written, which this method hands back unchanged.
            int result = GetPrivateProfileString(section,entry,defaultValue,buffer,bufferLength,fileName);
            return result;
        }
        
        /// <summary>
        /// With default marshalling the bool return is read as a 4-byte integer, which matches the
        /// ODBC installer BOOL. False means failure; details are then available through bI.
        /// </summary>
        [DllImport("libiodbcinst", EntryPoint="SQLWritePrivateProfileString", CharSet=CharSet.Ansi)]
        private static extern bool WritePrivateProfileString(IntPtr section, IntPtr entry, IntPtr value, IntPtr fileName);
        
        /// <summary>
        ///     Writes a value to the configuration.
        /// </summary>
        ///
        /// <param name="section">Section name</param>
        /// <param name="entry">Entry name</param>
        /// <param name="value">String to write</param>
        /// <param name="fileName">Filename to search</param>
        public override bool bD(IntPtr section, IntPtr entry, IntPtr value, IntPtr fileName)
        {
            // Section, entry and value are all unmanaged string pointers built by the caller. The
            // native library chooses which ini file is written according to fileName and the
            // current configuration mode set through zE.
            bool result = WritePrivateProfileString(section,entry,value,fileName);
            return result;
        }
        
        /// <summary>
        /// valueLength is a pointer rather than a ref parameter. The caller must supply writable
        /// unmanaged memory for the native side to store the value length in.
        /// </summary>
        [DllImport("libiodbcinst", EntryPoint="SQLReadFileDSN", CharSet=CharSet.Ansi)]
        private static extern bool ReadFileDSN(IntPtr fileName, IntPtr appName, IntPtr keyName, IntPtr buffer, int bufferLength, IntPtr valueLength);
        
        /// <summary>
        ///     Reads a File DSN structure.
        /// </summary>
        ///
        /// <param name="fileName">Filename</param>
        /// <param name="appName">Section name</param>
        /// <param name="keyName">Key name</param>
        /// <param name="buffer">Buffer to retrieve and store value</param>
        /// <param name="bufferLength">Length of buffer</param>
        /// <param name="valueLength">Receives the length of the value</param>
        public override bool D(IntPtr fileName, IntPtr appName, IntPtr keyName, IntPtr buffer, int bufferLength, IntPtr valueLength)
        {
            // buffer and bufferLength follow the same ownership rule as in t: the caller allocates
            // the buffer and states its size.
            bool result = ReadFileDSN(fileName,appName,keyName,buffer,bufferLength,valueLength);
            return result;
        }
        
        /// <summary>
        /// The short parameter matches the 16-bit mode argument of SQLSetConfigMode.
        /// </summary>
        [DllImport("libiodbcinst", EntryPoint="SQLSetConfigMode", CharSet=CharSet.Ansi)]
        private static extern bool SetConfigMode(short mode);
        
        /// <summary>
        ///     Set the mode for configuration.
        /// </summary>
        ///
        /// <param name="mode">Mode for configuration</param>
        public override bool zE(short mode)
        {
            // In the ODBC installer API, mode 0 targets both user and system data sources, 1 only
            // user sources and 2 only system sources. The setting then governs later profile and
            // DSN calls made through this library.
            bool result = SetConfigMode(mode);
            return result;
        }
        
        [DllImport("libiodbcinst", EntryPoint="SQLGetConfigMode", CharSet=CharSet.Ansi)]
        private static extern bool GetConfigMode(ref short mode);
        
        /// <summary>
        ///     Retrieves the mode for configuration.
        /// </summary>
        ///
        /// <param name="mode">Mode for configuration</param>
        public override bool zK(ref short mode)
        {
            // mode is passed by reference, so on success the native call overwrites the caller's
            // variable with the current configuration mode.
            bool result = GetConfigMode(ref mode);
            return result;
        }
        
        [DllImport("libiodbcinst", EntryPoint="SQLWriteDSNToIni", CharSet=CharSet.Ansi)]
        private static extern bool WriteDSNToIni(IntPtr dsn, IntPtr driver);
        
        /// <summary>
        ///     Write a DSN to the configuration file.
        /// </summary>
        ///
        /// <param name="dsn">Name of datasource.</param>
        /// <param name="driver">Driver name.</param>
        public override bool lx(IntPtr dsn, IntPtr driver)
        {
            // Both arguments are unmanaged string pointers: the data source name and the name of
            // the driver it is registered against.
            bool result = WriteDSNToIni(dsn,driver);
            return result;
        }
        
        [DllImport("libiodbcinst", EntryPoint="SQLWriteFileDSN", CharSet=CharSet.Ansi)]
        private static extern bool WriteFileDSN(IntPtr fileName, IntPtr appName, IntPtr keyName, IntPtr value);
        
        /// <summary>
        ///     Write a value to a File DSN.
        /// </summary>
        ///
        /// <param name="fileName">DSN file name.</param>
        /// <param name="appName">Section name.</param>
        /// <param name="keyName">Key name.</param>
        /// <param name="value">String to write.</param>
        public override bool bE(IntPtr fileName, IntPtr appName, IntPtr keyName, IntPtr value)
        {
            // Writes a single key/value pair into one section of a file DSN. Each call writes one
            // key, so a full file DSN takes one call per key.
            bool result = WriteFileDSN(fileName,appName,keyName,value);
            return result;
        }
        
        [DllImport("libiodbcinst", EntryPoint="SQLValidDSN", CharSet=CharSet.Ansi)]
        private static extern bool ValidDSN(IntPtr dsn);
        
        /// <summary>
        ///     Verifies a data source name is valid.
        /// </summary>
        ///
        /// <param name="dsn">Data source name</param>
        public override bool zn(IntPtr dsn)
        {
            // Returns false for a name the native library rejects. It does not check whether that
            // data source actually exists.
            bool result = ValidDSN(dsn);
            return result;
        }
        
        [DllImport("libiodbcinst", EntryPoint="SQLRemoveDSNFromIni", CharSet=CharSet.Ansi)]
        private static extern bool RemoveDSNFromIni(IntPtr dsn);
        
        /// <summary>
        ///     Removes a DSN from the configuration.
        /// </summary>
        ///
        /// <param name="dsn">Data source name</param>
        public override bool zj(IntPtr dsn)
        {
            // Removes the named data source from the ini store that the current configuration mode
            // selects, so call zE first when a specific scope is needed.
            bool result = RemoveDSNFromIni(dsn);
            return result;
        }
        
        /// <summary>
        /// errorCode and messageLength are ref ints that the native side fills in. message is a
        /// caller-owned buffer of messageMax bytes.
        /// </summary>
        [DllImport("libiodbcinst", EntryPoint="SQLInstallerError", CharSet=CharSet.Ansi)]
        private static extern int InstallerError(int errorIndex, ref int errorCode, IntPtr message, int messageMax, ref int messageLength);
        
        /// <summary>
        ///     Retrieves error information for installer methods.
        /// </summary>
        public override int bI(int errorIndex, ref int errorCode, IntPtr message, int messageMax, ref int messageLength)
        {
            // In the ODBC installer API errorIndex starts at 1, and a returned status of no data
            // means no error is recorded at that index. Call this after a bool method returns
            // false to read why it failed.
            int result = InstallerError(errorIndex,ref errorCode,message,messageMax,ref messageLength);
            return result;
        }
    }
    
    
    /// <summary>
    /// Same wrapper as qWF with the same overrides and pass-through behaviour. Only the bound file
    /// differs: this class loads the versioned iODBC installer library.
    /// </summary>
    internal class qWC : qWj
    {
        /// <summary>
        /// An explicit ".so.2" file name skips suffix probing and loads that exact versioned shared
        /// object, so this class works only where that file is on the loader path.
        /// </summary>
        [DllImport("libiodbcinst.so.2", EntryPoint="SQLGetPrivateProfileString", CharSet=CharSet.Ansi)]
        private static extern int GetPrivateProfileString(IntPtr section, IntPtr entry, IntPtr defaultValue, IntPtr buffer, int bufferLength, IntPtr fileName);
        
        public override int t(IntPtr section, IntPtr entry, IntPtr defaultValue, IntPtr buffer, int bufferLength, IntPtr fileName)
        {
            // The buffer size rule and the returned character count are the same as in qWF.t.
            int result = GetPrivateProfileString(section,entry,defaultValue,buffer,bufferLength,fileName);
            return result;
        }
        
        [DllImport("libiodbcinst.so.2", EntryPoint="SQLWritePrivateProfileString", CharSet=CharSet.Ansi)]
        private static extern bool WritePrivateProfileString(IntPtr section, IntPtr entry, IntPtr value, IntPtr fileName);
        
        public override bool bD(IntPtr section, IntPtr entry, IntPtr value, IntPtr fileName)
        {
            bool result = WritePrivateProfileString(section,entry,value,fileName);
            return result;
        }
        
        [DllImport("libiodbcinst.so.2", EntryPoint="SQLReadFileDSN", CharSet=CharSet.Ansi)]
        private static extern bool ReadFileDSN(IntPtr fileName, IntPtr appName, IntPtr keyName, IntPtr buffer, int bufferLength, IntPtr valueLength);
        
        public override bool D(IntPtr fileName, IntPtr appName, IntPtr keyName, IntPtr buffer, int bufferLength, IntPtr valueLength)
        {
            bool result = ReadFileDSN(fileName,appName,keyName,buffer,bufferLength,valueLength);
            return result;
        }
        
        [DllImport("libiodbcinst.so.2", EntryPoint="SQLSetConfigMode", CharSet=CharSet.Ansi)]
        private static extern bool SetConfigMode(short mode);
        
        /// <summary>
        /// Mode values are the same as described for qWF.zE.
        /// </summary>
        public override bool zE(short mode)
        {
            bool result = SetConfigMode(mode);
            return result;
        }
        
        [DllImport("libiodbcinst.so.2", EntryPoint="SQLGetConfigMode", CharSet=CharSet.Ansi)]
        private static extern bool GetConfigMode(ref short mode);
        
        /// <summary>
        /// Like qWF.zK, the caller's variable is overwritten with the current mode.
        /// </summary>
        public override bool zK(ref short mode)
        {
            bool result = GetConfigMode(ref mode);
            return result;
        }
        
        [DllImport("libiodbcinst.so.2", EntryPoint="SQLWriteDSNToIni", CharSet=CharSet.Ansi)]
        private static extern bool WriteDSNToIni(IntPtr dsn, IntPtr driver);
        
        public override bool lx(IntPtr dsn, IntPtr driver)
        {
            bool result = WriteDSNToIni(dsn,driver);
            return result;
        }
        
        [DllImport("libiodbcinst.so.2", EntryPoint="SQLWriteFileDSN", CharSet=CharSet.Ansi)]
        private static extern bool WriteFileDSN(IntPtr fileName, IntPtr appName, IntPtr keyName, IntPtr value);
        
        public override bool bE(IntPtr fileName, IntPtr appName, IntPtr keyName, IntPtr value)
        {
            bool result = WriteFileDSN(fileName,appName,keyName,value);
            return result;
        }
        
        [DllImport("libiodbcinst.so.2", EntryPoint="SQLValidDSN", CharSet=CharSet.Ansi)]
        private static extern bool ValidDSN(IntPtr dsn);
        
        public override bool zn(IntPtr dsn)
        {
            bool result = ValidDSN(dsn);
            return result;
        }
        
        [DllImport("libiodbcinst.so.2", EntryPoint="SQLRemoveDSNFromIni", CharSet=CharSet.Ansi)]
        private static extern bool RemoveDSNFromIni(IntPtr dsn);
        
        public override bool zj(IntPtr dsn)
        {
            bool result = RemoveDSNFromIni(dsn);
            return result;
        }
        
        [DllImport("libiodbcinst.so.2", EntryPoint="SQLInstallerError", CharSet=CharSet.Ansi)]
        private static extern int InstallerError(int errorIndex, ref int errorCode, IntPtr message, int messageMax, ref int messageLength);
        
        /// <summary>
        /// Error retrieval follows the qWF.bI rules; only the library queried differs.
        /// </summary>
        public override int bI(int errorIndex, ref int errorCode, IntPtr message, int messageMax, ref int messageLength)
        {
            int result = InstallerError(errorIndex,ref errorCode,message,messageMax,ref messageLength);
            return result;
        }
        
        /// <summary>
        /// The constructor is empty because each method binds to its native entry point through
        /// static DllImport declarations, so there is no instance state to set up.
        /// </summary>
        public qWC()
        {
        }
    }
    
    
    /// <summary>
    /// Provides the same qWj overrides as qWF, bound to the unixODBC installer library
    /// ("libodbcinst") instead of iODBC. Argument order, pointer ownership and return values are
    /// identical, so callers need no changes when switching to it.
    /// </summary>
    internal class qWW : qWj
    {
        /// <summary>
        /// As in qWF, the unversioned name leaves the prefix and extension to the runtime's library
        /// probing.
        /// </summary>
        [DllImport("libodbcinst", EntryPoint="SQLGetPrivateProfileString", CharSet=CharSet.Ansi)]
        private static extern int GetPrivateProfileString(IntPtr section, IntPtr entry, IntPtr defaultValue, IntPtr buffer, int bufferLength, IntPtr fileName);
        
        public override int t(IntPtr section, IntPtr entry, IntPtr defaultValue, IntPtr buffer, int bufferLength, IntPtr fileName)
        {
            int result = GetPrivateProfileString(section,entry,defaultValue,buffer,bufferLength,fileName);
            return result;
        }
        
        [DllImport("libodbcinst", EntryPoint="SQLWritePrivateProfileString", CharSet=CharSet.Ansi)]
        private static extern bool WritePrivateProfileString(IntPtr section, IntPtr entry, IntPtr value, IntPtr fileName);
        
        public override bool bD(IntPtr section, IntPtr entry, IntPtr value, IntPtr fileName)
        {
            bool result = WritePrivateProfileString(section,entry,value,fileName);
            return result;
        }
        
        [DllImport("libodbcinst", EntryPoint="SQLReadFileDSN", CharSet=CharSet.Ansi)]
        private static extern bool ReadFileDSN(IntPtr fileName, IntPtr appName, IntPtr keyName, IntPtr buffer, int bufferLength, IntPtr valueLength);
        
        public override bool D(IntPtr fileName, IntPtr appName, IntPtr keyName, IntPtr buffer, int bufferLength, IntPtr valueLength)
        {
            bool result = ReadFileDSN(fileName,appName,keyName,buffer,bufferLength,valueLength);
            return result;
        }
        
        [DllImport("libodbcinst", EntryPoint="SQLSetConfigMode", CharSet=CharSet.Ansi)]
        private static extern bool SetConfigMode(short mode);
        
        /// <summary>
        /// The configuration mode is held by the loaded native library, so a mode set through this
        /// class has no effect on the iODBC classes.
        /// </summary>
        public override bool zE(short mode)
        {
            bool result = SetConfigMode(mode);
            return result;
        }
        
        [DllImport("libodbcinst", EntryPoint="SQLGetConfigMode", CharSet=CharSet.Ansi)]
        private static extern bool GetConfigMode(ref short mode);
        
        public override bool zK(ref short mode)
        {
            bool result = GetConfigMode(ref mode);
            return result;
        }
        
        [DllImport("libodbcinst", EntryPoint="SQLWriteDSNToIni", CharSet=CharSet.Ansi)]
        private static extern bool WriteDSNToIni(IntPtr dsn, IntPtr driver);
        
        public override bool lx(IntPtr dsn, IntPtr driver)
        {
            bool result = WriteDSNToIni(dsn,driver);
            return result;
        }
        
        [DllImport("libodbcinst", EntryPoint="SQLWriteFileDSN", CharSet=CharSet.Ansi)]
        private static extern bool WriteFileDSN(IntPtr fileName, IntPtr appName, IntPtr keyName, IntPtr value);
        
        public override bool bE(IntPtr fileName, IntPtr appName, IntPtr keyName, IntPtr value)
        {
            bool result = WriteFileDSN(fileName,appName,keyName,value);
            return result;
        }
        
        [DllImport("libodbcinst", EntryPoint="SQLValidDSN", CharSet=CharSet.Ansi)]
        private static extern bool ValidDSN(IntPtr dsn);
        
        public override bool zn(IntPtr dsn)
        {
            bool result = ValidDSN(dsn);
            return result;
        }
        
        [DllImport("libodbcinst", EntryPoint="SQLRemoveDSNFromIni", CharSet=CharSet.Ansi)]
        private static extern bool RemoveDSNFromIni(IntPtr dsn);
        
        public override bool zj(IntPtr dsn)
        {
            bool result = RemoveDSNFromIni(dsn);
            return result;
        }
        
        [DllImport("libodbcinst", EntryPoint="SQLInstallerError", CharSet=CharSet.Ansi)]
        private static extern int InstallerError(int errorIndex, ref int errorCode, IntPtr message, int messageMax, ref int messageLength);
        
        /// <summary>
        /// Reports errors only from calls made into the unixODBC library. Errors raised by the
        /// iODBC classes are not visible here.
        /// </summary>
        public override int bI(int errorIndex, ref int errorCode, IntPtr message, int messageMax, ref int messageLength)
        {
            int result = InstallerError(errorIndex,ref errorCode,message,messageMax,ref messageLength);
            return result;
        }
    }
    
    
    /// <summary>
    /// Binds to the versioned unixODBC installer file, in the same way qWC does for iODBC. It
    /// covers systems where the unversioned unixODBC name cannot be found.
    /// </summary>
    internal class qWz : qWj
    {
        /// <summary>
        /// The exact file name "libodbcinst.so.2" is loaded without probing, so the class fails on
        /// the first call where that file is absent.
        /// </summary>
        [DllImport("libodbcinst.so.2", EntryPoint="SQLGetPrivateProfileString", CharSet=CharSet.Ansi)]
        private static extern int GetPrivateProfileString(IntPtr section, IntPtr entry, IntPtr defaultValue, IntPtr buffer, int bufferLength, IntPtr fileName);
        
        public override int t(IntPtr section, IntPtr entry, IntPtr defaultValue, IntPtr buffer, int bufferLength, IntPtr fileName)
        {
            int result = GetPrivateProfileString(section,entry,defaultValue,buffer,bufferLength,fileName);
            return result;
        }
        
        [DllImport("libodbcinst.so.2", EntryPoint="SQLWritePrivateProfileString", CharSet=CharSet.Ansi)]
        private static extern bool WritePrivateProfileString(IntPtr section, IntPtr entry, IntPtr value, IntPtr fileName);
        
        public override bool bD(IntPtr section, IntPtr entry, IntPtr value, IntPtr fileName)
        {
            bool result = WritePrivateProfileString(section,entry,value,fileName);
            return result;
        }
        
        [DllImport("libodbcinst.so.2", EntryPoint="SQLReadFileDSN", CharSet=CharSet.Ansi)]
        private static extern bool ReadFileDSN(IntPtr fileName, IntPtr appName, IntPtr keyName, IntPtr buffer, int bufferLength, IntPtr valueLength);
        
        public override bool D(IntPtr fileName, IntPtr appName, IntPtr keyName, IntPtr buffer, int bufferLength, IntPtr valueLength)
        {
            bool result = ReadFileDSN(fileName,appName,keyName,buffer,bufferLength,valueLength);
            return result;
        }
        
        [DllImport("libodbcinst.so.2", EntryPoint="SQLSetConfigMode", CharSet=CharSet.Ansi)]
        private static extern bool SetConfigMode(short mode);
        
        public override bool zE(short mode)
        {
            bool result = SetConfigMode(mode);
            return result;
        }
        
        [DllImport("libodbcinst.so.2", EntryPoint="SQLGetConfigMode", CharSet=CharSet.Ansi)]
        private static extern bool GetConfigMode(ref short mode);
        
        public override bool zK(ref short mode)
        {
            bool result = GetConfigMode(ref mode);
            return result;
        }
        
        [DllImport("libodbcinst.so.2", EntryPoint="SQLWriteDSNToIni", CharSet=CharSet.Ansi)]
        private static extern bool WriteDSNToIni(IntPtr dsn, IntPtr driver);
        
        public override bool lx(IntPtr dsn, IntPtr driver)
        {
            bool result = WriteDSNToIni(dsn,driver);
            return result;
        }
        
        [DllImport("libodbcinst.so.2", EntryPoint="SQLWriteFileDSN", CharSet=CharSet.Ansi)]
        private static extern bool WriteFileDSN(IntPtr fileName, IntPtr appName, IntPtr keyName, IntPtr value);
        
        public override bool bE(IntPtr fileName, IntPtr appName, IntPtr keyName, IntPtr value)
        {
            bool result = WriteFileDSN(fileName,appName,keyName,value);
            return result;
        }
        
        [DllImport("libodbcinst.so.2", EntryPoint="SQLValidDSN", CharSet=CharSet.Ansi)]
        private static extern bool ValidDSN(IntPtr dsn);
        
        public override bool zn(IntPtr dsn)
        {
            bool result = ValidDSN(dsn);
            return result;
        }
        
        [DllImport("libodbcinst.so.2", EntryPoint="SQLRemoveDSNFromIni", CharSet=CharSet.Ansi)]
        private static extern bool RemoveDSNFromIni(IntPtr dsn);
        
        public override bool zj(IntPtr dsn)
        {
            bool result = RemoveDSNFromIni(dsn);
            return result;
        }
        
        [DllImport("libodbcinst.so.2", EntryPoint="SQLInstallerError", CharSet=CharSet.Ansi)]
        private static extern int InstallerError(int errorIndex, ref int errorCode, IntPtr message, int messageMax, ref int messageLength);
        
        /// <summary>
        /// Follows the same error index and buffer rules as qWF.bI, applied to the versioned
        /// unixODBC library.
        /// </summary>
        public override int bI(int errorIndex, ref int errorCode, IntPtr message, int messageMax, ref int messageLength)
        {
            int result = InstallerError(errorIndex,ref errorCode,message,messageMax,ref messageLength);
            return result;
        }
    }
}
