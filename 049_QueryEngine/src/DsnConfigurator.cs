/*
 * Reads ODBC profile strings and gets or sets the installer configuration mode through a ConfigApi
 * chosen at construction. The constructor always selects AutocommitMode.Native, and Native is the
 * only mode CreateConfigApi maps to an implementation. ConfigureWithRetry calls ReadProfileString
 * with a growing buffer until the result leaves some slack. ReadProfileString copies each managed
 * string to unmanaged UTF-16, zero-fills a result buffer and calls GetPrivateProfileString. It
 * then recounts the length when the API reports zero and frees every allocation in a finally
 * block.
 */
using System;
using System.Runtime.InteropServices;

namespace QueryEngine
{
    internal sealed class DsnConfigurator
    {

        // Methods
        public DsnConfigurator()
        {
            this.mode = AutocommitMode.Native;
            this.configApi = CreateConfigApi(this.mode);
        }

        public void ApplyMode(AutocommitMode newMode)
        {
        }

        /// <summary>
        /// Starts at 2048 characters and doubles the size while the returned length comes within 2
        /// of it. A 2046-character result at 2048 retries at 4096, while 2045 is accepted. Each
        /// attempt allocates and frees its own native strings.
        /// </summary>
        public int ConfigureWithRetry(string section, string key, string defaultValue, out string value, string fileName)
        {
            int bufferSize = 0x800;
            int length = 0;
            while (true)
            {
                length = this.ReadProfileString(section, key, defaultValue, out value, fileName, bufferSize);
                if ((bufferSize - length) > 2)
                {
                    break;
                }
                bufferSize = bufferSize + bufferSize;
            }
            return length;
        }

        public unsafe int ReadProfileString(string section, string key, string defaultValue, out string value, string fileName, int bufferSize)
        {
            value = string.Empty;
            IntPtr sectionPtr = ToNativeString(section);
            IntPtr keyPtr = ToNativeString(key);
            IntPtr defaultPtr = ToNativeString(defaultValue);
            // The result buffer is bufferSize * 3 * 2 bytes, six times what bufferSize UTF-16
            // characters need: 2048 gives 12288 zeroed bytes. The API is still told it may use
            // only bufferSize characters.
            int num = bufferSize * 3;
            num *= 2;
            IntPtr bufferPtr = AllocZeroed(num);
            IntPtr filePtr = ToNativeString(fileName);
            int length = 0;
            try
            {
                length = this.configApi.GetPrivateProfileString(sectionPtr, keyPtr, defaultPtr, bufferPtr, bufferSize, filePtr);
                // When the API returns 0 for a named key, the length is recounted from the buffer.
                // One leading NUL that is followed by text is stepped over, then characters are
                // counted up to the next NUL, stopping once the count passes bufferSize.
                if ((length == 0) && (key != null))
                {
                    char* pointer = (char*)((void*)bufferPtr);
                    if ((pointer[0] == '\0') && (bufferSize > 1) && (pointer[1] != '\0'))
                    {
                        length++;
                        pointer++;
                    }
                    while ((length <= bufferSize) && (pointer[0] != '\0'))
                    {
                        length++;
                        pointer++;
                    }
                }
                // The string is read from the start of the buffer, so a stepped-over leading NUL
                // stays as its first character: a buffer holding NUL, A, B, NUL gives length 3 and
                // the value "\0AB".
                value = Marshal.PtrToStringUni(bufferPtr, length);
            }
            finally
            {
                // ToNativeString returns IntPtr.Zero for null inputs, so all five pointers can go
                // to FreeIfAllocated without tracking which were allocated.
                FreeIfAllocated(sectionPtr);
                FreeIfAllocated(keyPtr);
                FreeIfAllocated(defaultPtr);
                FreeIfAllocated(bufferPtr);
                FreeIfAllocated(filePtr);
            }
            return length;
        }

        public bool TrySetConfigMode(short configMode)
        {
            bool flag = this.configApi.SetConfigMode(configMode);
            return flag;
        }

        public short GetConfigMode()
        {
            short configMode = -1;
            if (!this.configApi.GetConfigMode(ref configMode))
            {
                // A failed native call returns 1, not the -1 placeholder.
                return 1;
            }
            return configMode;
        }

        // Fields
        public static readonly string DataSourcesName = "ODBC Data Sources";
        public static readonly string OdbcIniFile = "ODBC.INI";
        public static readonly string DriversName = "ODBC Drivers";
        public static readonly string InstallerIniFile = "ODBCINST.INI";
        public static readonly string OdbcIniRegistryPath = @"Software\ODBC\ODBC.INI\";

        private AutocommitMode mode;
        private ConfigApi configApi;

        private static ConfigApi CreateConfigApi(AutocommitMode apiMode)
        {
            if (apiMode == AutocommitMode.Native)
            {
                return new NativeConfigApi();
            }
            return null;
        }

        /// <summary>
        /// Clears every byte, so the profile buffer holds NULs past whatever the API writes, and
        /// the recount loop in ReadProfileString stops on them.
        /// </summary>
        private static unsafe IntPtr AllocZeroed(int size)
        {
            IntPtr ptr = Marshal.AllocHGlobal(size);
            byte* current = (byte*)((void*)ptr);
            byte* end = current + size;
            while (current < end)
            {
                current[0] = 0;
                current = current + 1;
            }
            return ptr;
        }

        private static void FreeIfAllocated(IntPtr ptr)
        {
            if (ptr != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(ptr);
            }
        }

        private static IntPtr ToNativeString(string text)
        {
            if (text == null)
            {
                return IntPtr.Zero;
            }
            return Marshal.StringToHGlobalUni(text);
        }
    }
}
